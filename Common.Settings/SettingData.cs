/*
 * Plain serializable bag of user settings that SettingLoader persists and SettingsWorker reads and
 * changes; its constructor gives the defaults used when no stored file can be read.
 */
using System;

namespace Common.Settings
{
    [Serializable]
    public class SettingData
    {
        public SettingData()
        {
            IsSoundEnabled = true;
            IsLensCorrectionEnabled = false;
            IsColorTemperatureEnabled = true;
            AverageMegapixelProcessingTimeMsec = 0;
        }

        public bool IsSoundEnabled { get; set; }
        public bool IsLensCorrectionEnabled { get; set; }
        public bool IsColorTemperatureEnabled { get; set; }
        public string Port { get; set; }
        public int AverageMegapixelProcessingTimeMsec { get; set; }
    }
}
