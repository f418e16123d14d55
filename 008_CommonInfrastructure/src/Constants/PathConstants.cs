using System;
using System.IO;
using Common.Infrastructure.Tools;

namespace Common.Infrastructure.Constants
{
    public static class PathConstants
    {
        public static string AppData { get; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppTools.GetName());

        public static string UserStyles { get; } = Directory.CreateDirectory(Path.Combine(AppData, "Styles")).FullName;
    }
}
