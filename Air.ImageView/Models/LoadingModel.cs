/*
 * Loads a fit-to-window rendering of an image through its own Loader and hands the result back to
 * the owner. GetFitToScreenImagesAsync looks up the stored process amount and calls GetImage. It
 * raises ProcessedImageLoaded only when a result arrived and the token is still not cancelled.
 * GetImage asks the Loader for images sized to the current render size and publishes
 * ImageProcessFinish for every completed request. It then reports any Loader error message and
 * copies the rendered bitmaps onto the caller's image object. SetProgressStepsCount forwards to
 * the same Loader.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Air.UI.Helpers;
using Common.ImageLoader;
using Common.Infrastructure;
using Common.Infrastructure.Events;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.CommonEvents.ImageProcessingEvents;
using Common.Infrastructure.Interfaces;
using Common.ImageLogic.DataModels;
using Prism.Events;

namespace Air.ImageView.Models
{
    /// <summary>
    /// Represents the logic of the image loading
    /// </summary>
    internal class LoadingModel
    {
        #region PrivateFields

        private readonly IEventAggregator _eventAggregator;
        private readonly CacheManager _processedCache;

        /// <summary>
        /// Created once per LoadingModel, so its ErrorMessage is shared by every load made through
        /// this instance.
        /// </summary>
        private readonly Loader _loaderModel;

        #endregion

        #region PublicEvents

        /// <summary>
        /// Processed image loaded event
        /// </summary>
        internal Action<IFullImage> ProcessedImageLoaded;

        /// <summary>
        /// Show error message event
        /// </summary>
        internal Action<string> ShowErrorMessage;
        #endregion

        #region PublicConstructors
        /// <summary>
        /// Constructors
        /// </summary>
        internal LoadingModel()
        {
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
            _processedCache = CacheManager.Instance;

            _loaderModel = new Loader();
        }

        #endregion
        internal void SetProgressStepsCount(int progressStepsCount)
        {
            _loaderModel.SetProgressStepsCount(progressStepsCount);
        }
        /// <summary>
        /// Get fit to screen image
        /// </summary>
        /// <param name="fullImage">full image</param>
        /// <param name="token">CancellationToken</param>
        /// <returns>return task</returns>
        internal async Task GetFitToScreenImagesAsync(IFullImage fullImage, CancellationToken token, double amount = 1.0, bool isOnlyThumbnail = false)
        {
            string imageUrl = fullImage.OriginalUri.OriginalString;
            // The amount argument is replaced by the amount stored for this image's path. A caller
            // that wants a particular amount stores it with StateHelper first, as MenuModel does
            // before rendering.
            amount = StateHelper.GetProcessAmountForImage(imageUrl);
            IFullImage fitToScreenImage = await GetImage(fullImage, token, amount, isOnlyThumbnail);         
           
            // A null result or a cancelled token ends the call without raising
            // ProcessedImageLoaded. The token is checked again here because cancellation can
            // happen after GetImage returns.
            if (fitToScreenImage == null) return;
            if (token.IsCancellationRequested) return;

            RaiseFitToScreenImagesLoaded(fitToScreenImage);
        }


        /// <summary>
        /// Gets image
        /// </summary>
        /// <param name="fullImage">full image</param>
        /// <param name="token">CancellationToken</param>
        /// <param name="amount">Image process amount</param>
        /// <param name="isOnlyThumbnail">if true only thumbnail will load</param>
        /// <returns>return fullImage</returns>
        private async Task<IFullImage> GetImage(IFullImage fullImage, CancellationToken token, double amount = 1.0, bool isOnlyThumbnail = false)
        {
            string imageUrl = fullImage.OriginalUri.OriginalString;
            // Cleared before each load so that only a message set by this request is reported
            // below.
            _loaderModel.ErrorMessage = null;

            // The render size is truncated to whole pixels; for example, 1280.6 by 720.4 becomes
            // 1280 by 720.
            Size size = WindowSizeResolver.Instance.RenderSize;
            FullImage imageResult = await _loaderModel.GetFitToScreenImage(fullImage, token, (int)size.Width, (int)size.Height, amount, isOnlyThumbnail);
            // Published before the null and cancellation checks, so subscribers also hear about
            // loads whose result is null or is later discarded.
            _eventAggregator.GetEvent<ImageProcessFinish>().Publish(imageResult);

            if (imageResult == null || token.IsCancellationRequested)
            {
                return null;
            }

            if (!string.IsNullOrEmpty(_loaderModel.ErrorMessage))
            {
                RaiseShowErrorMessage(_loaderModel.ErrorMessage);
            }

            // Checked once more so that a load cancelled while the error was being reported does
            // not overwrite the image's bitmaps.
            if (token.IsCancellationRequested) return null;

            // The results are written onto the caller's image object, which is what
            // ProcessedImageLoaded subscribers then read.
            fullImage.OriginalImage = imageResult.OriginalImage;
            fullImage.ProcessedImage = imageResult.ProcessedImage;
            fullImage.PreparedImage = imageResult.PreparedImage;
            fullImage.IsLensCorrection = imageResult.IsLensCorrection;
            fullImage.IsColorTemperature = imageResult.IsColorTemperature;

            // Only full loads publish the image size; thumbnail-only renders, as used by
            // apply-to-all, publish nothing here.
            if (!isOnlyThumbnail)
            {
                NotifyImageSizeChanged(fullImage);
            }

            return fullImage;
        }

        private void NotifyImageSizeChanged(IFullImage fullImage)
        {
            // The size is taken from the original image's Width and Height, not from the
            // fit-to-window render.
            Size size = new Size(fullImage.OriginalImage.Width, fullImage.OriginalImage.Height);
            _eventAggregator.GetEvent<Common.Infrastructure.Events.CommonEvents.NavigationEvents.ImageSizeChanged>().Publish(size);
        }

        /// <summary>
        /// Fires ProcessedImageLoaded event when image is ready
        /// </summary>
        /// <param name="fitToScreenImage">fitToScreen image</param>
        private void RaiseFitToScreenImagesLoaded(IFullImage fitToScreenImage)
        {
            ProcessedImageLoaded?.Invoke(fitToScreenImage);
        }

        /// <summary>
        /// Fires ShowErrorMessage event when image can not loaded
        /// </summary>
        private void RaiseShowErrorMessage(string message)
        {
            ShowErrorMessage?.Invoke(message);
        }
    }
}
