/*
 * Backs a menu with an automatic lens correction toggle and an apply-to-all action, and forwards
 * both commands to a MenuModel created in the constructor. Init builds the toggle's title from the
 * model's current state. It also subscribes to the settings change event and to the model's
 * image-processing finish event. Those handlers refresh the title or enable the toggle. The title
 * is rebuilt after each toggle so its check mark follows the model's state.
 */
using Air.ImageView.Models;
using Air.UI.Helpers;
using Common.Infrastructure.Interfaces;
using Common.Localization;
using Common.MVVM;
using Common.Settings;
using Prism.Commands;

namespace Air.ImageView.ViewModels
{
    public class MenuViewModel : ObservableItem
    {
        #region Private fileds

        private readonly MenuModel _model;
        private string _lensCorrectionTitle;

        private bool _isLensCorrectionEnabled;

        #endregion

        #region Private fileds

        private bool _autoLensCorrectionState;

        #endregion

        #region Constructors

        public MenuViewModel()
        {
            _model = new MenuModel();
            Init();
        }

        #endregion

        #region Properties

        public bool IsLensCorrectionEnabled
        {
            get => _isLensCorrectionEnabled;
            set
            {
                _isLensCorrectionEnabled = value;
                RaisePropertyChanged("IsLensCorrectionEnabled");
            }
        }

        public string LensCorrectionTitle
        {
            get => _lensCorrectionTitle;
            set
            {
                _lensCorrectionTitle = value;
                RaisePropertyChanged(() => LensCorrectionTitle);
            }
        }

        /// <summary>
        /// A new command object is created on every read of this property.
        /// </summary>
        public DelegateCommand LensCorrectionCommand => new DelegateCommand(OnLensCorrection);

        public DelegateCommand ApplyToAllCommand => new DelegateCommand(OnApplyToAll);

        #endregion

        #region Private methods

        private void Init()
        {
            SetLensCorrectionTitle();
            _autoLensCorrectionState = _model.IsLensCorrectionEnabled();

            SettingsWorker.Instance.LensCorrectionChanged += OnLensCorrectionChanged;

            _model.ImageProcessFinish += OnImageProcessFinish;
        }

        private void OnImageProcessFinish(IFullImage image)
        {
            // A null image leaves the enabled state unchanged. Otherwise the toggle is enabled
            // exactly when StateHelper.IsRaw accepts the extension of the image's original URI,
            // such as ".jpg" taken from a file path.
            if (image != null)
            {
                var extension = System.IO.Path.GetExtension(image.OriginalUri.OriginalString);
                IsLensCorrectionEnabled = StateHelper.IsRaw(extension);
            }
        }

        #endregion

        #region Commands handlers

        private void OnApplyToAll()
        {
            _model.ApplyToAll();
        }

        private void OnLensCorrection()
        {
            _model.ChangeLensCorrectionState();
            SetLensCorrectionTitle();
        }

        private void SetLensCorrectionTitle()
        {
            var title = "Automatic Lens Correction".Translate();
            // When the model reports the feature on, the title gets a "✔ " prefix. When it is off,
            // the plain translation is used, or an empty string if Translate returns null.
            LensCorrectionTitle = !_model.IsLensCorrectionEnabled() ? title ?? string.Empty : $"✔ {title}";
        }

        private void OnLensCorrectionChanged(bool isEnabled)
        {
            _autoLensCorrectionState = isEnabled;
            SetLensCorrectionTitle();
        }

        #endregion

        private bool _isApplyToAllVisibile;
    }
}
