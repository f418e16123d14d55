using System;
using System.IO;
using Common.Infrastructure.Tools;

namespace Common.Infrastructure.Constants
{
    public static class PathConstants
    {
        /// <summary>
        /// The program's per-user folder, made when first asked for.
        /// </summary>
        public static string AppData { get; } = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppTools.GetName())).FullName;

        public static string UserStyles { get; } = Directory.CreateDirectory(Path.Combine(AppData, "Styles")).FullName;
    }
}
