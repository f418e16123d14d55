/*
 * Reads and writes one SettingData in a file under the user's application-data folder, in a
 * subfolder named by AppTools.GetName(). Saving turns the object into text with GetJsonFromObject
 * and Encrypt, and loading reverses this with Decrypt and GetObjectFromJson. Neither direction
 * lets an exception escape: saving reports failure as false, and loading falls back to a default
 * SettingData.
 */
using Common.Infrastructure.Tools;
using System;
using System.IO;

namespace Common.Settings
{
    internal class SettingLoader
    {
        #region private fields

        private const string _settingFileName = "stng.dat";

        private readonly string _settingsDirectory;
        private readonly string _settingFilePath;

        #endregion private fields

        #region constructors

        internal SettingLoader()
        {
            var appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            _settingsDirectory = Path.Combine(appDataPath, AppTools.GetName());
            // Must come after _settingsDirectory is assigned, because GetSettingsFilePath combines
            // the file name with it.
            _settingFilePath = GetSettingsFilePath(_settingFileName);
        }

        #endregion constructors

        #region internal mothods

        internal SettingData GetSetting()
        {
            return GetData();
        }

        internal bool SaveSetting(SettingData setting)
        {
            try
            {
                Directory.CreateDirectory(_settingsDirectory);
                // delete old file
                File.Delete(_settingFilePath);

                // The old file was deleted just above, so if this line or the write throws, no
                // file remains and the next load returns defaults.
                var stringForWrite = setting.GetJsonFromObject().Encrypt();
                File.WriteAllText(_settingFilePath, stringForWrite);

                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion internal mothods

        #region private methods

        private string GetSettingsFilePath(string settingsFileName)
        {
            return Path.Combine(_settingsDirectory, settingsFileName);
        }

        private SettingData GetData()
        {
            var resultSettings = new SettingData();

            if (!File.Exists(_settingFilePath))
            {
                return resultSettings;
            }

            try
            {
                var settingTxt = File.ReadAllText(_settingFilePath).Decrypt();
                resultSettings = settingTxt.GetObjectFromJson<SettingData>();
            }
            catch
            {
            }
            // A missing file, unreadable or undecodable content, and a null result all end in a
            // fresh default SettingData, so this never returns null.
            return resultSettings ?? new SettingData();
        }

        #endregion private methods
    }
}
