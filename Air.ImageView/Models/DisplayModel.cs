using Air.ExportSetting;
using Air.UI.Controls.StyleSelector.ViewModels;
using Air.UI.Helpers;
using Common.ImageExport;
using Common.ImageLogic.ImageLogics.ImageContainer;
using Common.Infrastructure;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.CommonEvents.ExportEvents;
using Common.Infrastructure.Events.CommonEvents.ImagesListEvents;
using Common.Infrastructure.Events.CommonEvents.NavigationEvents;
using Common.Infrastructure.Events.CommonEvents.ShareImagesEvents;
using Common.Infrastructure.Events.CommonEvents.StyleSelectorEvents;
using Common.Infrastructure.ImageLogics;
using Common.Infrastructure.Interfaces;
using Common.Plugin;
using Common.Settings;
using Prism.Events;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Air.ImageView.Models
{
    /// <summary>
    /// Represents the logic of the viewer
    /// </summary>
    public class DisplayModel
    {
        #region PrivateFields
        /// <summary>
        /// Workflow mode
        /// </summary>
        private bool _isSecondView = false;

        private readonly IEventAggregator _eventAggregator;
        private readonly CacheManager _processedCache;

        private readonly IGetAllImages _getAllImages;

        private readonly IPluginManager _plugin;
        private readonly SettingsWorker _settingsWorker;
        private LoadingModel _imageLoader;

        private CancellationTokenSource _cancellationTokenSource;
        private readonly object _selectionLock = new object();
        private SubscriptionToken _subscriptionToken;
        #endregion
        #region PublicFields
        /// <summary>
        /// Represents output CleanView event 
        /// </summary>
        public Action CleanView;

        /// <summary>
        /// Represents output ThumbnailLoaded event 
        /// </summary>
        public Action<BitmapSource> ThumbnailLoaded;
        /// <summary>
        /// Represents output ProcessedImageLoaded event 
        /// </summary>
        public Action<BitmapSource, BitmapSource, BitmapSource> ProcessedImageLoaded;
        /// <summary>
        /// Represents output ExportDialogModeChanged event 
        /// </summary>
        public Action<bool> ExportDialogModeChanged;
        /// <summary>
        /// Represents output ShowErrorMessage
        /// </summary>
        public Action<string> ShowErrorMessage;
        /// <summary>
        /// Represents output ExportModeChanged event 
        /// </summary>
        public Action<bool> ExportModeChanged;
        /// <summary>
        /// Represents output StartOverRequestedEvent 
        /// </summary>
        public Action StartOverRequested;

        /// <summary>
        ///  Represents output ImageRenderedForNewDpi event 
        /// </summary>
        public Action<BitmapSource> ImageRenderedForNewDpi;
        /// <summary>
        /// Represents output StyleContainerOpen event 
        /// </summary>
        public Action StyleContainerOpen;
        /// <summary>
        ///Represents output StyleContainerClose event 
        /// </summary>
        public Action StyleContainerClose;
        /// <summary>
        ///Represents output CanAplyToAllChanged event 
        /// </summary>
        internal Action<bool> CanAplyToAllChanged;

        /// <summary>
        ///Represents output ImageAddFinished event 
        /// </summary>
        internal Action<IFullImage> ImageAddFinished;
                    
        #endregion

        private ExifToolWrapper _exifToolWrapper;

        /// <summary>
        /// Represents the output LensCorrectionApplyRefresh event
        /// </summary>
        internal Action<bool> LensCorrectionApplyRefresh { get; set; }

        /// <summary>
        /// Represents the output CameraInfoChanged event.
        /// </summary>
        internal Action<string> CameraInfoChanged { get; set; }
        #region PublicConstructors

        /// <summary>
        /// Constructors
        /// </summary>
        public DisplayModel(bool isSecondView = false)
        {
            _isSecondView = isSecondView;
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
            _getAllImages = AllImages.InstanceGet;
            _processedCache = CacheManager.Instance;
            _plugin = PluginManager.Instance;
            _settingsWorker = SettingsWorker.Instance;

            Init();
        }
        #endregion


        /// <summary>
        /// Changes process amount
        /// </summary>
        /// <param name="processAmount">process amount</param>
        public void SetProcessAmount(double processAmount)
        {
            IFullImage fullImage = _getAllImages.GetSelectedFullImage();
            if (fullImage != null)
            {
                fullImage.ProcessAmount = processAmount;
                StateHelper.AddProcessAmountForImage(fullImage.OriginalUri.OriginalString, fullImage.ProcessAmount);
            }

        }

        /// <summary>
        /// Gets process amount
        /// </summary>
        public double GetProcessAmount()
        {
            // 0.65 is returned only when no image is selected.
            double amount = 0.65;
            IFullImage fullImage = _getAllImages.GetSelectedFullImage();
            if (fullImage != null)
            {
                amount = fullImage.ProcessAmount;
            }

            return amount;
        }

        /// <summary>
        /// Publish ShareTwitter event
        /// </summary>
        public void ShowTwitterView()
        {
            _eventAggregator.GetEvent<ShareTwitterEvent>().Publish();
        }

        /// <summary>
        /// Shows the export setting dialog
        /// </summary>
        public void ShowExportDialogEvent()
        {
            ExportSettingDialog.ShowDialog(ImageSelectionEnum.Selected);
        }

        /// <summary>
        /// Publish ShareFacebook event
        /// </summary>
        public void ShowFacebookView()
        {
            _eventAggregator.GetEvent<ShareFacebookEvent>().Publish();
        }

        /// <summary>
        /// async void: exceptions from SelectImage are not returned to callers, and callers cannot
        /// wait for it to finish.
        /// </summary>
        public async void CheckInitialImage()
        {
            IFullImage fullImage = _getAllImages.GetSelectedFullImage();
            if (fullImage != null)
            {
                await SelectImage(fullImage);
            }
        }

        public async void ShowPluginExport()
        {
            await Exporter.Instance.Export(ImageSelectionEnum.Selected, Common.Licensing.Models.LicensingModel.Instance.IsFreeVersion(), null);
        }

        internal void SetProgressStepsCount(int progressStepsCount)
        {
            _imageLoader.SetProgressStepsCount(progressStepsCount);
        }

        #region PrivateMethods



        /// <summary>
        /// Initialize model
        /// </summary>
        private void Init()
        {
            _cancellationTokenSource = null;
            _exifToolWrapper = new ExifToolWrapper();
            _imageLoader = new LoadingModel();
            _imageLoader.ProcessedImageLoaded += OnProcessedImageLoaded;
            _imageLoader.ShowErrorMessage += OnShowErrorMessage;
            _settingsWorker.LensCorrectionChanged += OnSettingChanged;
            _settingsWorker.ColorTemperatureChanged += OnSettingChanged;

            // Delivered on the publisher's thread with a strong reference
            // (keepSubscriberReferenceAlive is false, so the reference is weak), so the handler
            // runs synchronously with the selection change.
            _subscriptionToken = _eventAggregator.GetEvent<SelectedImageChangedEvent>()
                .Subscribe(OnSelectedImageChanged, ThreadOption.PublisherThread, false);

            _eventAggregator.GetEvent<NavigateToModule>().Subscribe(OnNavigateToModule);
            _eventAggregator.GetEvent<HideExportDialogEvent>().Subscribe(OnHideExportDialogEvent);
            _eventAggregator.GetEvent<ShowExportDialogEvent>().Subscribe(OnShowExportDialogEvent);
            _eventAggregator.GetEvent<HideSecondaryWindow>().Subscribe(OnHideSecondaryWindow);
            _eventAggregator.GetEvent<CloseMainWindow>().Subscribe(OnCloseWindowEvent);
            _eventAggregator.GetEvent<ExportStarted>().Subscribe(OnExportStartedEvent);
            _eventAggregator.GetEvent<ExportFinished>().Subscribe(OnExportFinishedEvent);
            _eventAggregator.GetEvent<StyleContainerOpen>().Subscribe(OnStyleContainerOpen);
            _eventAggregator.GetEvent<StyleContainerClose>().Subscribe(OnStyleContainerClose);
            _eventAggregator.GetEvent<StyleApply>().Subscribe(OnStyleApply);
            _eventAggregator.GetEvent<StyleCancel>().Subscribe(OnStyleCancel);
            _eventAggregator.GetEvent<GetNewStyleOpen>().Subscribe(OnGetNewStyle);
            _eventAggregator.GetEvent<ImageAddFinished>().Subscribe(OnImageAddFinished);
            _eventAggregator.GetEvent<ImageRemove>().Subscribe(OnImageRemoveFinished);
        }


        /// <summary>
        /// Event handler of navigate to module
        /// </summary>
        /// <param name="navigateModuleNamesEnum">navigate to module</param>
        private void OnNavigateToModule(NavigateModuleNamesEnum navigateModuleNamesEnum)
        {
            if (navigateModuleNamesEnum == NavigateModuleNamesEnum.StartView)
            {
                CleanView?.Invoke();
                _eventAggregator.GetEvent<ControlVisibilitydChanged>().Publish(false);
            }
        }

        /// <summary>
        /// Fires CanAplyToAllChanged event
        /// </summary>
        private void OnCanAplyToAllChanged()
        {
            bool canAplyToAll = Air.UI.Helpers.StateHelper.CanAplyToAll();
            CanAplyToAllChanged?.Invoke(canAplyToAll);
        }


        /// <summary>
        /// Event handler when image added to collection
        /// </summary>
        /// <param name="image">added image</param>
        private void OnImageAddFinished(IFullImage image)
        {
            if (image?.ImageInfo != null)
            {
                ImageAddFinished?.Invoke(image);
            }

            OnCanAplyToAllChanged();
        }

        /// <summary>
        /// Event handler when image removed from collection
        /// </summary>
        /// <param name="image">removed image</param>
        private void OnImageRemoveFinished(IFullImage image)
        {
            OnCanAplyToAllChanged();
        }

        /// <summary>
        /// Event handler when style is selected
        /// </summary>
        /// <param name="style">style</param>
        private async void OnStyleApply(object style)
        {
            IFullImage fullImage = _getAllImages.GetSelectedFullImage();
            // The style is saved for the image before reloading it, so the reload renders with the
            // new style; useCache false forces a fresh render.
            StyleHelper.SaveSelectedStyleByImage(fullImage, (StyleViewModel)style);
            // hideCameraInfo is true here, so the camera label is cleared while a style is applied
            // or cancelled.
            await SelectImage(fullImage, false, true);
            //Analytics
            if (!_isSecondView)
            {
                Common.Licensing.Models.LicensingModel.Instance.SendImageEditAnalytics(((StyleViewModel)style).OriginalName);
            }
        }

        /// <summary>
        /// Event handler when style declined
        /// </summary>
        /// <param name="styleItem">style</param>
        private async void OnStyleCancel(object styleItem)
        {
            IFullImage fullImage = _getAllImages.GetSelectedFullImage();
            await SelectImage(fullImage, false, true);
        }

        /// <summary>
        /// Event handler when style container opened
        /// </summary>
        private void OnStyleContainerOpen()
        {
            RaiseStyleContainerOpen();
        }
        /// <summary>
        /// Event handler when get new style opened
        /// </summary>
        private void OnGetNewStyle()
        {
            Common.Licensing.Models.LicensingModel.Instance.SendGetNewStyleAnalytics();
        }
        /// <summary>
        /// Fires StyleContainerOpen event
        /// </summary>
        private void RaiseStyleContainerOpen()
        {
            StyleContainerOpen?.Invoke();
        }

        /// <summary>
        /// Event handler when style container closed
        /// </summary>
        private void OnStyleContainerClose()
        {
            RaiseStyleContainerClose();
        }

        /// <summary>
        /// Fires StyleContainerClose event
        /// </summary>
        private void RaiseStyleContainerClose()
        {
            StyleContainerClose?.Invoke();
        }


        /// <summary>
        /// Selects image
        /// </summary>
        /// <param name="fullImage">full image</param>
        /// <param name="useCache">use cache</param>
        /// <param name="hideCameraInfo">hide camera info</param>
        /// <returns>task</returns>
        private Task SelectImage(IFullImage fullImage, bool useCache = true, bool hideCameraInfo = false)
        {
            // The work runs on a thread-pool thread, so UI updates must go through the dispatcher,
            // as the thumbnail does.
            return Task.Run(async () =>
            {
                // In BeforeAfter mode only the second view loads images, and the running load is
                // not cancelled.
                if ((ApplicationState.Instance.CurrentMode == ApplicationModesEnum.BeforeAfter) && !_isSecondView)
                {
                    return;
                }
                // The previous load is cancelled before the null check, so selecting nothing still
                // stops the old work. Cancelling and replacing happen under one lock, so two
                // selections at once cannot both replace a source that neither cancels.
                CancellationTokenSource tokenSource;
                lock (_selectionLock)
                {
                    CancelProcessing();

                    if (fullImage == null)
                    {
                        return;
                    }
                    // Each load gets a new token source; the old one is only cancelled, never
                    // disposed.
                    tokenSource = _cancellationTokenSource = new CancellationTokenSource();
                }

                // Invoke waits, so the thumbnail is shown before the slower full-size load begins.
                Application.Current.Dispatcher.Invoke(() => RaiseThumbnailLoaded(fullImage));

                bool isLensCorrectionApply = IsLensCorrectionApply(fullImage);
                RefreshLensCorrectionApply(isLensCorrectionApply);

                string cameraInfo = hideCameraInfo ? string.Empty : GetCameraInfo(fullImage);
                RaiseCameraInfoChanged(cameraInfo);

                await _imageLoader.GetFitToScreenImagesAsync(fullImage, tokenSource.Token, amount:1d, isOnlyThumbnail: false);
            });
        }



        /// <summary>
        /// True only for raw file extensions while lens correction is turned on in settings.
        /// </summary>
        private bool IsLensCorrectionApply(IFullImage image)
        {
            string extension = System.IO.Path.GetExtension(image.OriginalUri.OriginalString);
            return !string.IsNullOrEmpty(extension) && StateHelper.IsRaw(extension) && SettingsWorker.Instance.IsLensCorrectionEnabled();
        }

        /// <summary>
        /// Gets camera info
        /// </summary>
        /// <param name="fullImage">full image</param>
        /// <returns>camera info</returns>
        private string GetCameraInfo(IFullImage fullImage)
        {
            // The camera text is read once per image and stored on it; a missing exif tool stores
            // an empty string so it is not checked again.
            if (fullImage.CameraInfo == null)
            {
                if (_exifToolWrapper.CheckToolExists())
                {
                    string fileName = fullImage.OriginalUri.OriginalString;
                    string make = _exifToolWrapper.GetTagValue(fileName, "Make");
                    string model = _exifToolWrapper.GetTagValue(fileName, "Model");

                    fullImage.CameraInfo = Common.Core.DataModels.CameraInfo.GetCameraInfo(make, model);
                }
                else
                {
                    fullImage.CameraInfo = string.Empty;
                }
            }

            return fullImage.CameraInfo;
        }

        /// <summary>
        /// Refreshes LensCorrectionApply
        /// </summary>
        /// <param name="isLensCorrectionApply">lens correction apply</param>
        private void RefreshLensCorrectionApply(bool isLensCorrectionApply)
        {
            LensCorrectionApplyRefresh?.Invoke(isLensCorrectionApply);
        }

        /// <summary>
        /// Raises CameraInfoChanged event.
        /// </summary>
        /// <param name="cameraInfo">camera info</param>
        private void RaiseCameraInfoChanged(string cameraInfo)
        {
            CameraInfoChanged?.Invoke(cameraInfo);
        }


        /// <summary>
        /// Event handler when selected image changes in ImageListPreview
        /// </summary>
        /// <param name="fullImage">image</param>
        private async void OnSelectedImageChanged(IFullImage fullImage)
        {
            if (fullImage == null)
            {
                return;
            }

            await SelectImage(fullImage);
        }

        /// <summary>
        /// Cancels the previous processing
        /// </summary>
        private void CancelProcessing()
        {
            // The field is copied first so a new token source set by another load between the
            // check and Cancel is not the one cancelled.
            CancellationTokenSource tempTokenSource = _cancellationTokenSource;
            if (tempTokenSource != null && !tempTokenSource.IsCancellationRequested)
            {
                tempTokenSource.Cancel();
            }
        }

        /// <summary>
        /// Event handler when new image fit to screen is loaded
        /// </summary>
        /// <param name="image">image</param>
        private void OnProcessedImageLoaded(IFullImage image)
        {
            RaiseProcessedImageLoaded(image);
        }

        private void OnShowErrorMessage(string message)
        {
            RaiseShowErrorMessage(message);
        }

        /// <summary>
        /// Event handler when on hide secondary view
        /// </summary>
        private void OnHideSecondaryWindow()
        {
            CancelProcessing();
        }

        /// <summary>
        /// Any lens correction or color temperature change reloads the selected image so it shows
        /// the new setting.
        /// </summary>
        private void OnSettingChanged(bool isEnabled)
        {
            CheckInitialImage();
        }

        /// <summary>
        /// Events handler for CloseMainWindow event
        /// </summary>
        /// <param name="closeWindowEnum">CloseWindowEnum</param>
        private void OnCloseWindowEvent(CloseWindowEnum closeWindowEnum)
        {
            CancelProcessing();
            // ConfirmExit only cancels; StartOver also clears the stored amounts for every image
            // before the view restarts.
            if (closeWindowEnum == CloseWindowEnum.ConfirmExit)
            {
                return;
            }

            if (closeWindowEnum == CloseWindowEnum.StartOver)
            {
                StateHelper.ClearProcessAmountCache();
                StartOverRequested?.Invoke();
            }
        }


        /// <summary>
        /// Fires ThumbnailLoaded event
        /// </summary>
        /// <param name="image">thumbnail</param>
        private void RaiseThumbnailLoaded(IFullImage image)
        {
            ThumbnailLoaded?.Invoke(image.Thumbnail);
        }

        /// <summary>
        /// Fires ProcessedImageLoaded event
        /// </summary>
        /// <param name="image">image</param>
        private void RaiseProcessedImageLoaded(IFullImage image)
        {
            if (image != null)
            {
                // The stored amount for this path is put back on the image so the view shows the
                // amount the render used.
                double amount = StateHelper.GetProcessAmountForImage(image.OriginalUri.OriginalString);
                image.ProcessAmount = amount;
                ProcessedImageLoaded?.Invoke(image.OriginalImage, image.ProcessedImage, image.PreparedImage);
            }
        }

        /// <summary>
        /// Fires ShowErrorMessage event
        /// </summary>
        /// <param name="message">Message</param>
        private void RaiseShowErrorMessage(string message)
        {
            ShowErrorMessage?.Invoke(message);
        }

        /// <summary>
        /// Event handler for HideExportDialog event
        /// </summary>
        /// <param name="isHide">true if HideExportDialog was sended</param>
        private void OnHideExportDialogEvent(bool isHide)
        {
            RaiseExportDialogModeChanged(false);
        }
        private void OnShowExportDialogEvent(ImageSelectionEnum imageSelectionEnum)
        {
            // Only exports of the selected image in the main view, outside BeforeAfter mode, open
            // the dialog here.
            if (ApplicationState.Instance.CurrentMode == ApplicationModesEnum.BeforeAfter || imageSelectionEnum != ImageSelectionEnum.Selected)
            {
                return;
            }

            if (_isSecondView)
            {
                return;
            }

            ExportSettingDialog.ShowDialog(ImageSelectionEnum.Selected);
        }

        /// <summary>
        /// Fires ExportDialogModeChanged event
        /// </summary>
        /// <param name="isVisible">ExportDialog visibility</param>
        private void RaiseExportDialogModeChanged(bool isVisible)
        {
            ExportDialogModeChanged?.Invoke(isVisible);
        }

        /// <summary>
        /// Event handler for ExportFinishedEvent event
        /// </summary>
        private void OnExportFinishedEvent()
        {
            RaiseExportModeChanged(false);
        }

        /// <summary>
        /// Event handler for ExportStarted event
        /// </summary>
        private void OnExportStartedEvent()
        {
            RaiseExportModeChanged(true);
        }

        /// <summary>
        /// Fires ExportModeChanged event
        /// </summary>
        /// <param name="isExporting">isExporting</param>
        private void RaiseExportModeChanged(bool isExporting)
        {
            ExportModeChanged?.Invoke(isExporting);
        }

        /// <summary>
        /// Renders bitmap with corresponding dpi
        /// </summary>
        /// <param name="image">list image</param>
        /// <param name="pixelWidth">image width</param>
        /// <param name="pixelHeight">image height</param>
        public void DpiChanged(Image image, int pixelWidth, int pixelHeight)
        {
            DpiScale dpi = VisualTreeHelper.GetDpi(image);
            // The image is drawn into a bitmap at the screen's pixels per inch before it is passed on.
            RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap(pixelWidth, pixelHeight, dpi.PixelsPerInchX, dpi.PixelsPerInchY, PixelFormats.Default);
            renderTargetBitmap.Render(image);
            ImageRenderedForNewDpi?.Invoke(BitmapFrame.Create(renderTargetBitmap));
        }

        /// <summary>
        /// Set controls enabled
        /// </summary>
        /// <param name="isEnabled"></param>
        public void SetControlsEnabled(bool isEnabled)
        {
            _eventAggregator.GetEvent<ControlEnabledChanged>().Publish(isEnabled);
        }
        #endregion
    }
}
