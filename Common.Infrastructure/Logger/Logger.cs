/*
 * Appends each crash to crash.log in the per-user folder as a line with a timestamp.
 */
using System;
using System.IO;
using Common.Infrastructure.Constants;

namespace Common.Logger
{
    public static class Logger
    {
        public static void LogCrash(Exception exception)
        {
            try
            {
                // The catch swallows any write failure, so logging a crash cannot throw in turn.
                File.AppendAllText(Path.Combine(PathConstants.AppData, "crash.log"), $"{DateTime.Now:u} {exception}{Environment.NewLine}");
            }
            catch
            {
            }
        }
    }
}
