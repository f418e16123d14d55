/*
 * Keeps the loaded SettingData in memory as a single process-wide instance and is where other code
 * reads and changes settings. Each setter updates the in-memory copy, then saves the whole object
 * through SettingLoader. Lens-correction and colour-temperature changes also call public callbacks
 * before saving. Lens correction can also be switched by an AutoLensCorrectionChanged event from
 * the Prism event aggregator.
 */
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.CommonEvents.SettingsEvents;
using Prism.Events;
using System;

namespace Common.Settings
{
    public class SettingsWorker
    {
        #region private fields

        private static readonly object syncRoot = new object();
        private static SettingsWorker _instance;

        private readonly SettingLoader _settingLoader;

        private SettingData _currentSettingData;

        private IEventAggregator _eventAggregator;

        #endregion private fields

        #region constructors

        public SettingsWorker()
        {
            _settingLoader = new SettingLoader();
            Init();
        }

        #endregion constructors

        #region public properties

        /// <summary>
        /// Double-checked lock: the outer null test skips locking once the instance exists, and the
        /// inner test stops two threads that both saw null from each building an instance.
        /// </summary>
        public static SettingsWorker Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (syncRoot)
                    {
                        if (_instance == null)
                        {
                            _instance = new SettingsWorker();
                        }
                    }
                }

                return _instance;
            }
        }

        #endregion public properties

        #region public mothods

        public bool IsLensCorrectionEnabled()
        {
            return _currentSettingData.IsLensCorrectionEnabled;
        }

        public bool IsColorTemperatureEnabled()
        {
            return _currentSettingData.IsColorTemperatureEnabled;
        }

        public void SetLensCorrectionState(bool isEnable)
        {
            _currentSettingData.IsLensCorrectionEnabled = isEnable;

            // Subscribers run synchronously before the save, so they see the new value in memory
            // even if the write then fails.
            LensCorrectionChanged?.Invoke(isEnable);

            _settingLoader.SaveSetting(_currentSettingData);
        }

        public void SetColorTemperatureState(bool isEnable)
        {
            _currentSettingData.IsColorTemperatureEnabled = isEnable;

            ColorTemperatureChanged?.Invoke(isEnable);

            _settingLoader.SaveSetting(_currentSettingData);
        }

        public void SetSoundState(bool isEnable)
        {
            _currentSettingData.IsSoundEnabled = isEnable;
            _settingLoader.SaveSetting(_currentSettingData);
        }

        public bool IsSoundEnabled()
        {
            return _currentSettingData.IsSoundEnabled;
        }

        public string GetPort()
        {
            return _currentSettingData.Port;
        }

        /// <summary>
        /// Every assignment rewrites the settings file, even when the value is unchanged.
        /// </summary>
        public int AverageMegapixelProcessingTimeMsec
        {
            get
            {
                return _currentSettingData.AverageMegapixelProcessingTimeMsec;
            }
            set
            {
                _currentSettingData.AverageMegapixelProcessingTimeMsec = value;
                _settingLoader.SaveSetting(_currentSettingData);
            }
        }

        public Action<bool> ColorTemperatureChanged;

        public Action<bool> LensCorrectionChanged;

        #endregion public mothods

        #region private mothods

        private void Init()
        {
            _currentSettingData = _settingLoader.GetSetting();

            _eventAggregator = EventContainer.EventInstance.EventAggregator;

            // The handler runs on the UI thread, and passing false makes Prism hold this
            // subscriber only by a weak reference.
            _eventAggregator.GetEvent<AutoLensCorrectionChanged>().Subscribe(OnAutoLensCorrectionChanged, ThreadOption.UIThread, false);
        }

        private void OnAutoLensCorrectionChanged(bool isEnabled)
        {
            // Routing through SetLensCorrectionState means an event-driven change also fires
            // LensCorrectionChanged and is saved.
            SetLensCorrectionState(isEnabled);
        }

        #endregion private mothods
    }
}
