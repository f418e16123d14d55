using System;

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
