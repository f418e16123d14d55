/*
 * Drives the single-image display: it owns a DisplayModel and a ProgressStatusModel, turns their
 * events into bindable images, flags and texts, and routes the view's commands (export, plugin
 * export, slider value, DPI change) back to the model. Images arrive in two steps. A thumbnail is
 * first shown as the prepared image; later the original, processed and prepared images arrive
 * together, which turns the comparer on. CheckControlsVisibility recomputes the slider, export and
 * plugin export buttons from the dialog, exporting, single-mode and plugin-mode flags whenever one
 * of them changes. Progress, camera info and export status handlers marshal onto the UI
 * dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Air.ImageView.Models;
using Air.UI.Controls;
using Air.UI.Controls.DataModels;
using Air.UI.Controls.Enums;
using Air.UI.Helpers;
using Common.ImageExport;
using Common.ImageExport.Enums;
using Common.ImageLogic.ImageLogics;
using ImageContainer = Common.ImageLogic.ImageLogics.ImageContainer;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageLogics;
using Common.Infrastructure.Interfaces;
using Common.Localization;
using Common.MessageDialog;
using Common.MVVM;
using Common.Plugin;
using Common.Settings;
using Prism.Commands;

namespace Air.ImageView.ViewModels
{
    public class SingleImageViewModel : ObservableItem
    {
        #region Private fields

        private readonly IPluginManager _plugin;

        private readonly ApplicationState _applicationState;
        private readonly MessageBoxWorker _messageBoxWorker;

        /// <summary>
        /// Cached by DpiChangedCommand so bindings always get the same instance, unlike the other
        /// command properties, which build a new command on each read.
        /// </summary>
        private DelegateCommand<Image> _dpiChangedCommand;

        #endregion

        #region Constructors

        /// <summary>
        /// The handler hands the model's plugin export to a thread-pool task.
        /// </summary>
        public DelegateCommand PluginExportCommand => new DelegateCommand(OnPluginExportCommand);

        /// <summary>
        /// Receives the selection change of the export button list; OnExportTo acts on the first
        /// added item.
        /// </summary>
        public DelegateCommand<SelectionChangedEventArgs> ExportCommand =>
            new DelegateCommand<SelectionChangedEventArgs>(OnExportTo);

        public DelegateCommand<bool?> ButtonStateChangedCommand =>
            new DelegateCommand<bool?>(OnButtonStateChangedCommand);

        public DelegateCommand ValueChangedCommand =>
            new DelegateCommand(OnValueChangedCommand);

        public DelegateCommand<Image> DpiChangedCommand
        {
            get
            {
                return _dpiChangedCommand ?? (_dpiChangedCommand = new DelegateCommand<Image>(DpiChangedExecute));
            }
        }


    #endregion

    #region Private fields

    private Models.DisplayModel _model;
        private ProgressStatusModel _progressStatusModel;

        /// <summary>
        /// Original, processed result and prepared image. The prepared one is shown before
        /// processing finishes and is replaced when the model re-renders it for a new DPI.
        /// </summary>
        private BitmapSource _originalImage;
        private BitmapSource _preparedImage;
        private BitmapSource _processedImage;

        /// <summary>
        /// Two-way with the slider; OnValueChangedCommand pushes it to the model.
        /// </summary>
        private double _processAmount;

        private bool _isExportDialogMode;
        private bool _isBackgroundCollapsed;
        private bool _isComparerVisible;
        private bool _isComparerAnimationEnabled;
        private bool _isSingleImageMode;
        private bool _isExporting;
        private bool _isExportButtonVisible;
        private bool _isSliderButtonVisible;
        private bool _isPluginExportVisible;
        private bool _isCameraInfoVisible;

        private string _cameraInfoText;
        private string _exportProcessText;
        private string _exportTitle;
        private string _cancelTitle;
        private string _doneTitle;
        private FontFamily _appFontFamily;


        #endregion

        #region Properties

        /// <summary>
        /// Invoked after a thumbnail or processed image has been applied and ProcessAmount
        /// refreshed from the model.
        /// </summary>
        public Action ImageLoaded;

        public bool IsApplyToAllVisibile
        {
            get => _isApplyToAllVisibile;
            set
            {
                _isApplyToAllVisibile = value;
                RaisePropertyChanged("IsApplyToAllVisibile");
            }
        }

        public MenuViewModel MenuViewModel { get; set; }

        public IList<ButtonItem> ExportButtons { get; private set; }

        /// <summary>
        /// The three image setters compare by reference, so assigning the same BitmapSource again
        /// raises no change notification.
        /// </summary>
        public BitmapSource OriginalImage
        {
            get => _originalImage;
            set
            {
                if (_originalImage != value)
                {
                    _originalImage = value;
                    RaisePropertyChanged(() => OriginalImage);
                }
            }
        }

        public BitmapSource PreparedImage
        {
            get => _preparedImage;
            set
            {
                if (_preparedImage != value)
                {
                    _preparedImage = value;
                    RaisePropertyChanged(() => PreparedImage);
                }
            }
        }

        public BitmapSource ProcessedImage
        {
            get => _processedImage;
            set
            {
                if (_processedImage != value)
                {
                    _processedImage = value;
                    RaisePropertyChanged(() => ProcessedImage);
                }
            }
        }

        public double ProcessAmount
        {
            get => _processAmount;
            set
            {
                if (_processAmount != value)
                {
                    _processAmount = value;
                    RaisePropertyChanged(() => ProcessAmount);
                }
            }
        }

        public bool IsExportDialogMode
        {
            get => _isExportDialogMode;
            set
            {
                if (_isExportDialogMode != value)
                {
                    _isExportDialogMode = value;
                    RaisePropertyChanged(() => IsExportDialogMode);
                }
            }
        }

        public bool IsExporting
        {
            get => _isExporting;
            set
            {
                if (_isExporting != value)
                {
                    _isExporting = value;
                    RaisePropertyChanged(() => IsExporting);
                }
            }
        }

        public bool IsBackgroundCollapsed
        {
            get => _isBackgroundCollapsed;
            set
            {
                if (_isBackgroundCollapsed != value)
                {
                    _isBackgroundCollapsed = value;
                    RaisePropertyChanged(() => IsBackgroundCollapsed);
                }
            }
        }

        public bool IsComparerVisible
        {
            get => _isComparerVisible;
            set
            {
                if (value != _isComparerVisible)
                {
                    _isComparerVisible = value;
                    RaisePropertyChanged(() => IsComparerVisible);
                    // Only a real change reaches the model: showing the comparer enables the
                    // model's controls, and hiding it disables them.
                    RaiseControlsEnabled(value);
                }
            }
        }

        public bool IsComparerAnimationEnabled
        {
            get => _isComparerAnimationEnabled;
            set
            {
                if (_isComparerAnimationEnabled != value)
                {
                    _isComparerAnimationEnabled = value;
                    RaisePropertyChanged(() => IsComparerAnimationEnabled);
                }
            }
        }

        public bool IsSingleImageMode
        {
            get => _isSingleImageMode;
            set
            {
                if (_isSingleImageMode != value)
                {
                    _isSingleImageMode = value;
                    RaisePropertyChanged(() => IsSingleImageMode);
                }
            }
        }

        public bool IsExportButtonVisible
        {
            get => _isExportButtonVisible;
            set
            {
                if (_isExportButtonVisible != value)
                {
                    _isExportButtonVisible = value;
                    RaisePropertyChanged(() => IsExportButtonVisible);
                }
            }
        }

        public bool IsSliderButtonVisible
        {
            get => _isSliderButtonVisible;
            set
            {
                if (_isSliderButtonVisible != value)
                {
                    _isSliderButtonVisible = value;
                    RaisePropertyChanged(() => IsSliderButtonVisible);
                }
            }
        }

        public bool IsPluginExportVisible
        {
            get => _isPluginExportVisible;
            set
            {
                if (_isPluginExportVisible != value)
                {
                    _isPluginExportVisible = value;
                    RaisePropertyChanged(() => IsPluginExportVisible);
                }
            }
        }

        public string CameraInfoText
        {
            get => _cameraInfoText;
            set
            {
                _cameraInfoText = value;
                RaisePropertyChanged(() => CameraInfoText);
            }
        }

        public bool IsCameraInfoVisible
        {
            get
            {
                // Visible only when the flag is set and there is text. CameraInfoText's setter
                // does not notify this property, so a text change must raise it separately, as
                // OnCameraInfoChanged does.
                return _isCameraInfoVisible && !string.IsNullOrEmpty(CameraInfoText);
            }
            set
            {
                _isCameraInfoVisible = value;
                RaisePropertyChanged(() => IsCameraInfoVisible);
            }

        }

        public string ExportProcessText
        {
            get => _exportProcessText;
            set
            {
                _exportProcessText = value;
                RaisePropertyChanged(() => ExportProcessText);
            }
        }

        public string ExportTitle
        {
            get => _exportTitle;
            set
            {
                _exportTitle = value;
                RaisePropertyChanged(() => ExportTitle);
            }
        }

        public string CancelTitle
        {
            get => _cancelTitle;
            set
            {
                _cancelTitle = value;
                RaisePropertyChanged(() => CancelTitle);
            }
        }

        public string DoneTitle
        {
            get => _doneTitle;
            set
            {
                _doneTitle = value;
                RaisePropertyChanged(() => DoneTitle);
            }
        }

        public FontFamily AppFontFamily
        {
            get => _appFontFamily;
            set
            {
                _appFontFamily = value;
                RaisePropertyChanged(() => AppFontFamily);
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// _plugin must be assigned before Init, because Init calls CheckControlsVisibility, which
        /// reads its plugin mode.
        /// </summary>
        public SingleImageViewModel(bool isSecondView = false)
        {
            _applicationState = ApplicationState.Instance;
            _messageBoxWorker = MessageBoxWorker.Instance;
            _plugin = PluginManager.Instance;
            MenuViewModel = new MenuViewModel();

            Init(isSecondView);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// CheckInitialImage is called after the image, error, export and camera handlers are
        /// attached, so events it raises while running reach them.
        /// </summary>
        private void Init(bool isSecondView = false)
        {
            // The field already defaults to false, so this raises no change and skips
            // RaiseControlsEnabled, which needs the model that is only created further down.
            IsComparerVisible = false;
            IsBackgroundCollapsed = false;
            IsCameraInfoVisible = false;
            
            ExportProcessText = string.Empty;
            CameraInfoText = string.Empty;

            ExportTitle = "Export".Translate().ToUpper();
            CancelTitle = "Cancel".Translate().ToUpper();
            DoneTitle = "Done".Translate().ToUpper();

            // The list holds a single disk export button, built once here.
            ExportButtons = GetExportButtons();
            var mode = ApplicationState.Instance.CurrentMode;
            IsSingleImageMode = mode == ApplicationModesEnum.SingleMode;
            // CheckControlsVisibility reads IsSingleImageMode, so the mode flag is set just before
            // it.
            CheckControlsVisibility();

            _progressStatusModel = new ProgressStatusModel();
            _progressStatusModel.ExportStatusChanged += OnExportStatusChanged;
            _progressStatusModel.ProgressStartedChanged += OnProgressStartedChanged;
            _progressStatusModel.ResetStatus(true);

            _model = new Models.DisplayModel(isSecondView);
            _model.ThumbnailLoaded += OnThumbnailLoaded;
            _model.ProcessedImageLoaded += OnProcessedImageLoaded;
            _model.ShowErrorMessage += OnShowErrorMessage;
            _model.ExportModeChanged += OnExportModeChanged;
            // These two are assigned rather than subscribed, so each replaces any delegate already
            // set on the model.
            _model.ExportDialogModeChanged = OnExportDialogVisibilityChanged;
            _model.StartOverRequested = OnStartOverRequested;
            _model.ImageRenderedForNewDpi += OnImageRenderedForNewDpi;
            _model.StyleContainerOpen += OnStyleContainerOpen;
            _model.StyleContainerClose += OnStyleContainerClose;
            _model.CleanView += CleanView;
            _model.LensCorrectionApplyRefresh += OnLensCorrectionApplyRefresh;

            // The model is told how many progress steps the status model has.
            // OnLensCorrectionApplyRefresh sends this again when the lens correction setting
            // changes.
            _model.SetProgressStepsCount(_progressStatusModel.GetStatusCount());
            _model.CameraInfoChanged += OnCameraInfoChanged;
            _model.CheckInitialImage();
            // After each added image, and once at the end of Init, apply-to-all visibility is
            // re-read from StateHelper.CanAplyToAll; the added image itself is not used.
            _model.ImageAddFinished += (image) =>
            {
                OnCanAplyToAllChanged(StateHelper.CanAplyToAll());
            };
            _model.CanAplyToAllChanged += OnCanAplyToAllChanged;

            // The slider starts at the model's current amount.
            ProcessAmount = _model.GetProcessAmount();
            OnCanAplyToAllChanged(StateHelper.CanAplyToAll());

            // Null when there is no main window yet.
            AppFontFamily = System.Windows.Application.Current.MainWindow?.FontFamily;
        }

        private void DpiChangedExecute(Image image)
        {
            // Without a prepared image there are no pixel dimensions to pass, so the DPI change is
            // ignored. Otherwise the re-rendered bitmap comes back through
            // OnImageRenderedForNewDpi and replaces PreparedImage.
            if (PreparedImage != null)
            {
                _model.DpiChanged(image, PreparedImage.PixelWidth, PreparedImage.PixelHeight);
            }
        }

        private void OnLensCorrectionApplyRefresh(bool isLensCorrectionApply)
        {
            // Lens correction can change the count the status model reports, so the count is read
            // again and resent to the model.
            _progressStatusModel.SetLensCorrectionApply(isLensCorrectionApply);
            _model.SetProgressStepsCount(_progressStatusModel.GetStatusCount());
        }

        private void OnProgressStartedChanged(bool isStarted)
        {
            // Dispatcher.Invoke runs the update on the UI thread and blocks the raising thread
            // until it finishes.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                IsCameraInfoVisible = isStarted;
                // Ending progress also clears the text, so old camera info does not reappear when
                // the flag is set again.
                if (!isStarted)
                {
                    CameraInfoText = string.Empty;
                }
            });
        }

        private void OnCameraInfoChanged(string cameraInfo)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                CameraInfoText = cameraInfo;
                RaisePropertyChanged(() => IsCameraInfoVisible);
            });
        }

        private void OnCanAplyToAllChanged(bool isApplyToAllVisibile)
        {
            IsApplyToAllVisibile = isApplyToAllVisibile;

        }


        private void OnStyleContainerOpen()
        {
            // Opening the style container hides whichever export control this mode uses, plus the
            // slider button; closing it shows them again.
            if (!PluginManager.Instance.IsPluginMode)
            {
                IsExportButtonVisible = false;
            }
            else
            {
                IsPluginExportVisible = false;
            }

            IsSliderButtonVisible = false;
        }

        private void OnStyleContainerClose()
        {
            if (!PluginManager.Instance.IsPluginMode)
            {
                IsExportButtonVisible = true;
            }
            else
            {
                // On close, plugin export reappears unless the app is in compare mode; the dialog
                // and exporting flags are not consulted here.
                IsPluginExportVisible = ApplicationState.Instance.CurrentMode != ApplicationModesEnum.CompareMode;
            }

            IsSliderButtonVisible = true;
        }

        private void OnImageRenderedForNewDpi(BitmapSource bitmapSource)
        {
            // A DPI re-render replaces only the prepared image; the original and processed images
            // stay as they are.
            PreparedImage = bitmapSource;
        }

        private void OnExportTo(SelectionChangedEventArgs arg)
        {
            // The first added item decides the action, and an empty AddedItems list throws on the
            // index. An item that is not a ButtonItem gives a null type, which falls to the
            // default branch and throws, as does any type other than the three handled.
            var buttonItem = arg.AddedItems[0] as ButtonItem;
            var type = buttonItem?.ButtonType;

            switch (type)
            {
                case ExportButtonsEnum.Export:
                    ExportCommandExecute();
                    break;
                case ExportButtonsEnum.Facebook:
                    ExportToFacebookCommandExecute();
                    break;
                case ExportButtonsEnum.Twitter:
                    ExportToTwitterCommandExecute();
                    break;
                default:
                    throw new ArgumentException("Not implemented type of command");
            }
        }

        private void OnPluginExportCommand()
        {
            // Runs on a thread-pool task so the UI thread is not held while the model shows the
            // plugin export; the task is not awaited.
            Task.Run(() => _model.ShowPluginExport());
        }

        private IList<ButtonItem> GetExportButtons()
        {
            // Each button gets two icon pack URIs from the Air.UI resources, an upper-cased
            // translated caption and its ExportButtonsEnum value.
            var exportButtons = new List<ButtonItem>
            {
                new ButtonItem("pack://application:,,,/Air.UI;component/Resources/disk@32.png", "pack://application:,,,/Air.UI;component/Resources/disk_white@32.png", "disk".Translate().ToUpper(), ExportButtonsEnum.Export)
            };
            return exportButtons;
        }

        private void UpdateProcessAmount()
        {
            // Pulls the model's amount into the slider, then notifies the view through
            // ImageLoaded.
            ProcessAmount = _model.GetProcessAmount();

            ImageLoaded?.Invoke();
        }

        #region Model handlers

        private void OnThumbnailLoaded(BitmapSource thumbnail)
        {
            // A new thumbnail is shown as the prepared image alone. The original and processed
            // images are dropped and the comparer is hidden until the processed result arrives.
            _progressStatusModel.ResetStatus(true);
            PreparedImage = thumbnail;
            ProcessedImage = null;
            OriginalImage = null;
            IsComparerAnimationEnabled = true;
            IsComparerVisible = false;
            IsBackgroundCollapsed = false;
            UpdateProcessAmount();
        }

        private void CleanView()
        {
            // Clears every image and hides the comparer with animation off, without refreshing
            // ProcessAmount or invoking ImageLoaded.
            _progressStatusModel.ResetStatus(false);
            ExportProcessText = string.Empty;
            PreparedImage = null;
            ProcessedImage = null;
            OriginalImage = null;
            IsComparerAnimationEnabled = false;
            IsComparerVisible = false;
            IsBackgroundCollapsed = false;
        }

        private void OnProcessedImageLoaded(BitmapSource original, BitmapSource processed, BitmapSource prepared)
        {
            _progressStatusModel.ResetStatus(false);
            ExportProcessText = string.Empty;
            OriginalImage = original;
            PreparedImage = prepared;
            ProcessedImage = processed;
            IsComparerAnimationEnabled = true;
            // All three images arrive together, so the comparer is shown and the background
            // collapses while it is visible.
            IsComparerVisible = true;
            IsBackgroundCollapsed = true;
            UpdateProcessAmount();
        }

        private void OnShowErrorMessage(string message)
        {
            // The model's message is not displayed; the dialog always shows the same translated
            // title and text.
            var title = "Something went wrong".Translate();
            var text = "No stress. Let’s try again.".Translate();
            _messageBoxWorker.ShowMessage(text, title);
        }

        private void OnExportDialogVisibilityChanged(bool isVisible)
        {
            // Each dialog or export state change re-runs the visibility check, so the buttons
            // follow it.
            IsExportDialogMode = isVisible;
            CheckControlsVisibility();
        }

        private void OnExportModeChanged(bool isExporting)
        {
            IsExporting = isExporting;
            CheckControlsVisibility();
            // The last export status is not left on screen once the export is over.
            if (!isExporting)
            {
                ExportProcessText = string.Empty;
            }
        }

        private void OnStartOverRequested()
        {
            // Both export flags are cleared before the visibility check so it sees the reset
            // state.
            IsExportDialogMode = false;
            IsExporting = false;
            CheckControlsVisibility();
            _progressStatusModel.ResetStatus(true);
        }

        private void OnExportStatusChanged(string status)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // The status string is used as the translation key.
                ExportProcessText = status.Translate();
            });
        }

        #endregion

        private void CheckControlsVisibility()
        {
            IsSliderButtonVisible = !IsExportDialogMode && !IsExporting;
            // && binds tighter than ||. The button therefore shows in single mode with no dialog
            // or export running, or, outside plugin mode, in a non-single mode with more than one
            // image, regardless of dialog and export state. Example: not plugin, compare mode, 3
            // images, exporting; the first part is false and the second true, so the button is
            // visible.
            IsExportButtonVisible = !IsExportDialogMode && !IsExporting && IsSingleImageMode || (!_plugin.IsPluginMode && !IsSingleImageMode && ImageContainer.AllImages.InstanceGet.GetImagesCount() > 1);

            // In plugin mode the check below hides the export button in single mode and in other
            // modes with more than one image. In other modes with one image, the expression above
            // already yields false.
            if (_plugin.IsPluginMode)
            {
                if ((!IsSingleImageMode && ImageContainer.AllImages.InstanceGet.GetImagesCount() > 1) ||
                    IsSingleImageMode)
                {
                    IsExportButtonVisible = false;
                }
            }
            
            // Plugin export shows only in plugin single mode with no export dialog open and no
            // export running.
            IsPluginExportVisible = !IsExportDialogMode && !IsExporting && IsSingleImageMode && _plugin.IsPluginMode;
        }

        #region Command handlers

        private void OnButtonStateChangedCommand(bool? isButtonMode)
        {
            // Ignored for a null state and before any processed image exists.
            if (isButtonMode == null || ProcessedImage == null)
            {
                return;
            }

            IsBackgroundCollapsed = isButtonMode.Value;
        }

        private void ExportCommandExecute()
        {
            _model.ShowExportDialogEvent();
        }

        private void ExportToFacebookCommandExecute()
        {
            // Restore stops here. RestoreAndShare opens the regular export dialog instead, and any
            // other type opens the Facebook view. The Twitter handler below follows the same rule.
            var exportType = Exporter.Instance.CheckExportType(ExportTypeEnum.Facebook);
            switch (exportType)
            {
                case ExportTypeEnum.Restore:
                    return;
                case ExportTypeEnum.RestoreAndShare:
                    ExportCommandExecute();
                    break;
                default:
                    _model.ShowFacebookView();
                    break;
            }
        }

        private void ExportToTwitterCommandExecute()
        {
            var exportType = Exporter.Instance.CheckExportType(ExportTypeEnum.Twitter);
            switch (exportType)
            {
                case ExportTypeEnum.Restore:
                    return;
                case ExportTypeEnum.RestoreAndShare:
                    ExportCommandExecute();
                    break;
                default:
                    _model.ShowTwitterView();
                    break;
            }
        }

        private void OnValueChangedCommand()
        {
            // The slider binding has already written ProcessAmount, and it is sent to the model
            // only when it differs from the model's value. For example, a model value of 0.5 and a
            // slider value of 0.5 send nothing.
            var amount = _model.GetProcessAmount();
            if (ProcessAmount == amount)
            {
                return;
            }
            _model.SetProcessAmount(ProcessAmount);
        }

        #endregion

        private void RaiseControlsEnabled(bool isEnabled)
        {
            _model.SetControlsEnabled(isEnabled);
        }

        #endregion

        /// <summary>
        /// Backs IsApplyToAllVisibile, which OnCanAplyToAllChanged sets from
        /// StateHelper.CanAplyToAll.
        /// </summary>
        private bool _isApplyToAllVisibile;
    }
}
