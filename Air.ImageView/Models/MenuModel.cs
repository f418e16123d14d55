/*
 * Serves menu actions on the selected image: reading and toggling the lens correction setting, and
 * deciding whether the selected file type allows it. It also copies the selected image's style and
 * process amount to every loaded image. ApplyToAll starts a sequential render pass over all images
 * through a private LoadingModel, cancelling any pass still running. Each render finishes with an
 * ImageProcessFinish event, which this model relays as its own ImageProcessFinish action on the
 * publisher's thread. The cancellation source and the finished flag are the state shared between
 * overlapping apply-to-all passes.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Air.UI.Helpers;
using Common.ImageLogic.ImageLogics.ImageContainer;
using Common.Infrastructure;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.CommonEvents.ImageProcessingEvents;
using Common.Infrastructure.Events.CommonEvents.SettingsEvents;
using Common.Infrastructure.Interfaces;
using Common.Settings;

using Prism.Events;

namespace Air.ImageView.Models
{
    internal class MenuModel
    {
        #region Private Fields
        protected readonly SettingsWorker _settingWorker;
        private LoadingModel _imageLoader;
        protected readonly IEventAggregator _eventAggregator;
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// True while no apply-to-all pass is running; ApplyToAll reads it to decide whether to
        /// cancel a running pass first.
        /// </summary>
        private bool _isApplyToAllFinished = true;
        #endregion Private Fields

        #region Internal Events

        public Action<IFullImage> ImageProcessFinish;
        #endregion Internal Events

        #region Constructor
        internal MenuModel()
        {
            _settingWorker = SettingsWorker.Instance;
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
            // Every LoadingModel publishes this event, so the relay also fires for loads started
            // elsewhere, not only for this model's renders.
            _eventAggregator.GetEvent<ImageProcessFinish>()
           .Subscribe(OnImageProcessFinish, ThreadOption.PublisherThread);

            Init();
        }

        private void OnImageProcessFinish(IFullImage image)
        {
            RaiseImageProcessFinish(image);
        }

        private void RaiseImageProcessFinish(IFullImage image)
        {
            ImageProcessFinish?.Invoke(image);
        }

        #endregion Constructor
        #region Internal Methods

        /// <summary>
        /// Gets need to lens correction
        /// </summary>
        /// <returns>need to lens correction</returns>
        internal bool IsLensCorrectionEnabled()
        {
            return _settingWorker.IsLensCorrectionEnabled();
        }

        /// <summary>
        /// Changes lens correction state
        /// </summary>
        public void ChangeLensCorrectionState()
        {
            // Publishes the opposite of the current setting; whoever handles the event changes the
            // setting itself.
            _eventAggregator.GetEvent<AutoLensCorrectionChanged>().Publish(!IsLensCorrectionEnabled());
        }

        /// <summary>
        /// Gets is lens correction enabled
        /// </summary>
        /// <returns>lens correction enabled</returns>
        internal bool GetIsLensCorrectionEnabled()
        {
            // Returns false when no image is selected or the file name has no extension. Otherwise
            // the raw or TIFF check from ImageFileTypes decides.
            bool isEnabled = false;

            IFullImage image = AllImages.InstanceGet.GetSelectedFullImage();
            if (image == null) { return false; }

            string extension = System.IO.Path.GetExtension(image.ImageInfo?.FileName);
            if (!string.IsNullOrEmpty(extension))
            {
                isEnabled = ImageFileTypes.IsRaw(extension) || ImageFileTypes.IsTiff(extension);
            }

            return isEnabled;
        }

        /// <summary>
        /// Set current filter to all images
        /// </summary>
        public void ApplyToAll()
        {
            if (!_isApplyToAllFinished)
            {
                // Cancelling makes the running pass's loop stop after the render it is awaiting.
                // The new pass starts at once and does not wait for the old one to end.
                _cancellationTokenSource.Cancel();
            }

            ApplyToAllImages();
        }

        #endregion Internal Methods

        #region Private Methods
        private async void ApplyToAllImages()
        {
            // With no selected image there is nothing to copy to the others.
            var baseImage = AllImages.InstanceGet.GetSelectedFullImage();
            if (baseImage == null)
            {
                return;
            }

            // Set before any await so that a second ApplyToAll during this pass sees it as
            // running.
            _isApplyToAllFinished = false;
            CancelProcessing();

            _cancellationTokenSource = new CancellationTokenSource();
            CancellationToken token = _cancellationTokenSource.Token;

            // The selected image's style and amount are copied to every image before rendering.
            StyleHelper.ApplySelectedStyleToAllImages();
            // Every image gets the selected image's amount. For instance, an amount of 0.8 on the
            // selected image is stored for each path and then read back by the loader when that
            // image renders.
            var amount = baseImage.ProcessAmount;
            var images = AllImages.InstanceGet.GetAllFullImages().ToList();
            foreach (IFullImage image in images)
            {
                StateHelper.AddProcessAmountForImage(image.OriginalUri.OriginalString, amount);
                // Images render one at a time. The token is checked only after each render
                // returns, so the loop breaks between images.
                await RenderImage(image, amount);
                if (token.IsCancellationRequested)
                {
                    break;
                }
            }
            // Reached both when the loop ends and when it breaks on cancellation.
            _isApplyToAllFinished = true;
        }

        /// <summary>
        /// Render a new image and sets it as a thumbnail in the preview list
        /// </summary>
        private async Task RenderImage(IFullImage fullImage, double amount = 1.0, bool isOnlyThumbnail = true)
        {
            if (fullImage == null)
            {
                return;
            }

            // Uses the token of the current source field rather than a captured one. The render
            // defaults to thumbnail-only, so no image size notice is published.
            await _imageLoader.GetFitToScreenImagesAsync(fullImage, _cancellationTokenSource.Token, amount, isOnlyThumbnail);
        }

        /// <summary>
        /// Cancels the previous processing
        /// </summary>
        private void CancelProcessing()
        {
            CancellationTokenSource tempTokenSource = _cancellationTokenSource;
            if (tempTokenSource != null && !tempTokenSource.IsCancellationRequested)
            {
                tempTokenSource.Cancel();
            }
        }

        private void Init()
        {
            _imageLoader = new LoadingModel();
        }

        #endregion Private Methods
    }
}
