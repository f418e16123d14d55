using System;
using System.IO;
using Common.Infrastructure.Constants;
using Common.Infrastructure.Enums;
using Newtonsoft.Json;

namespace Common.Plugin
{
    public interface IPluginManager
    {
        bool IsPluginMode { get; }

        string GetPluginName();
    }

    /// <summary>
    /// The program runs as a host's plug-in when it was started with "-plugin HOSTNAME", and
    /// standalone otherwise.
    /// </summary>
    public class PluginManager : IPluginManager
    {
        public static PluginManager Instance { get; } = new PluginManager(Environment.GetCommandLineArgs());

        private readonly string _pluginName = string.Empty;

        private PluginManager(string[] args)
        {
            int index = Array.IndexOf(args, "-plugin");
            if (index >= 0 && index + 1 < args.Length)
            {
                _pluginName = args[index + 1];
            }
        }

        public bool IsPluginMode => !string.IsNullOrEmpty(_pluginName);

        public string GetPluginName()
        {
            return _pluginName;
        }
    }
}

namespace Common.Plugin.Helpers
{
    /// <summary>
    /// Keeps the user's licence data in the per-user folder, in the file format its caller's
    /// cipher gives.
    /// </summary>
    public static class SettingsHelper
    {
        private static string UserDataPath => Path.Combine(PathConstants.AppData, "user.dat");

        /// <summary>
        /// The method that new licences bind their hardware id with.
        /// </summary>
        public static HwIdGenerationMethodEnum UserHwIdGenerationMethod => HwIdGenerationMethodEnum.Hardware;

        public static bool LoadUserData<T>(T data, Func<string, string> decrypt)
        {
            try
            {
                JsonConvert.PopulateObject(decrypt(File.ReadAllText(UserDataPath)), data);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool SaveUserData<T>(T data, Func<string, string> encrypt)
        {
            try
            {
                File.WriteAllText(UserDataPath, encrypt(JsonConvert.SerializeObject(data)));
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
