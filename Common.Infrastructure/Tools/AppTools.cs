using System.Diagnostics;
using System.Reflection;
using System.Windows;

namespace Common.Infrastructure.Tools
{
    public static class AppTools
    {
        private const string AppName = "Air";

        /// <summary>
        /// The program's name, which also names its per-user folder.
        /// </summary>
        public static string GetName()
        {
            return AppName;
        }

        public static string GetFullAppVersion()
        {
            return (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version.ToString();
        }

        /// <summary>
        /// Starts the program again and ends this run.
        /// </summary>
        public static void Restart()
        {
            Process.Start(Assembly.GetEntryAssembly().Location);
            Application.Current.Shutdown();
        }
    }
}
