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
    }
}
