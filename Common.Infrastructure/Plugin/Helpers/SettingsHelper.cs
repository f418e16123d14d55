using System;
using System.IO;
using Common.Infrastructure.Constants;
using Common.Infrastructure.Enums;
using Newtonsoft.Json;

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
