using System.IO;
using Common.Infrastructure.Constants;
using Common.Infrastructure.Tools;

namespace Common.Licensing.DataModels
{
    /// <summary>
    /// The user's licence: its code and e-mail, the app it is for, and its hashes.
    /// </summary>
    public class SeldazaUserData
    {
        public string Email { get; set; }

        public string Code { get; set; }

        public string AppName { get; set; }

        /// <summary>
        /// The code and e-mail bound to this machine.
        /// </summary>
        public string Hash { get; set; }

        /// <summary>
        /// The licence host's own hash of the licence.
        /// </summary>
        public string WebHash { get; set; }

        public int HwIdGenerationMethod { get; set; }

        public bool IsValid()
        {
            return !string.IsNullOrEmpty(Code) && !string.IsNullOrEmpty(Email) && !string.IsNullOrEmpty(Hash);
        }

        public void CopyTo(SeldazaUserData target)
        {
            target.Email = Email;
            target.Code = Code;
            target.AppName = AppName;
            target.Hash = Hash;
            target.WebHash = WebHash;
            target.HwIdGenerationMethod = HwIdGenerationMethod;
        }

        public void Reset()
        {
            new SeldazaUserData().CopyTo(this);
        }
    }

    /// <summary>
    /// What the licence part remembers between runs.
    /// </summary>
    public class LoaderSettings
    {
        private static string FilePath => Path.Combine(PathConstants.AppData, "loader.json");

        public bool HardwareSent { get; set; }

        public void Load()
        {
            try
            {
                HardwareSent = File.ReadAllText(FilePath).GetObjectFromJson<LoaderSettings>().HardwareSent;
            }
            catch
            {
            }
        }

        public void Save()
        {
            try
            {
                File.WriteAllText(FilePath, this.GetJsonFromObject());
            }
            catch
            {
            }
        }
    }
}
