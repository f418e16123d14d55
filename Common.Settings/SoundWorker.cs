/*
 * Plays the embedded attention, completion and drop sounds through one shared SoundPlayer, as a
 * lazily built process-wide instance. Each play first asks SettingsWorker whether sound is
 * enabled, so toggling the setting takes effect on the next call without any notification.
 * Creating this instance also creates the SettingsWorker instance if none exists yet.
 */
using Common.Settings.Properties;
using System.IO;
using System.Media;

namespace Common.Settings
{
    public class SoundWorker
    {
        #region private fields

        private static readonly object syncRoot = new object();
        private static SoundWorker _instance;

        private readonly SettingsWorker _settingWorker;
        private readonly SoundPlayer _soundPlayer;

        #endregion private fields

        #region constructors

        public SoundWorker()
        {
            _soundPlayer = new SoundPlayer();
            _settingWorker = SettingsWorker.Instance;
        }

        #endregion constructors

        #region public properties

        public static SoundWorker Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (syncRoot)
                    {
                        if (_instance == null)
                        {
                            _instance = new SoundWorker();
                        }
                    }
                }
                return _instance;
            }
        }

        #endregion public properties

        #region public methods

        public void PlayAttention()
        {
            Play(Resources.Attention);
        }

        public void PlayComplete()
        {
            Play(Resources.Complete);
        }

        public void PlayDrop()
        {
            Play(Resources.Drop);
        }

        #endregion public methods

        #region private mothods

        private void Play(UnmanagedMemoryStream soundResource)
        {
            // When sound is disabled, the stream is not assigned, so the player keeps its previous
            // stream.
            if (!_settingWorker.IsSoundEnabled())
            {
                return;
            }

            _soundPlayer.Stream = soundResource;
            // Play starts playback and returns without waiting for the sound to end.
            _soundPlayer.Play();
        }

        #endregion private mothods
    }
}
