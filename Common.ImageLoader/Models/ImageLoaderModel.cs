/*
 * Builds the FullImage records the loader hands out: a quick size-checked thumbnail, and processed
 * images rendered through a ProcessorWrapper layer stack. That stack holds the image, optional raw
 * lens correction, the current preset and an optional selected style. The processed paths share a
 * cached Common.Core.ImageLoader and the last original bitmap, which CreateLoader reuses while the
 * path stays the same. GetOriginalImage must follow CreateLoader because it reads that field. Size
 * and load failures are shown to the user here and returned as null, while a fake progress helper
 * publishes ProgressStatusChanged during processing.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Air.UI.Controls;
using Air.UI.Helpers;
using Common.Core;
using Common.Core.MiplModels;
using Common.ImageLoader.Helpers;
using Common.ImageLogic.DataModels;
using Common.Infrastructure.Constants;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.CommonEvents.NavigationEvents;
using Common.Infrastructure.Events.CommonEvents.ProgressOperationEvents;
using Common.Infrastructure.Helpers;
using Common.Infrastructure.Interfaces;
using Common.Localization;
using Common.MessageDialog;
using Common.Plugin;
using Common.Progress;
using Common.Settings;
using Common.Tracking.Interfaces;
using Common.Tracking.Trackers;
using MiplWrapper;
using Prism.Events;
using Rectangle = System.Windows.Shapes.Rectangle;
using Size = System.Drawing.Size;

namespace Common.ImageLoader.Models
{
	internal class ImageLoaderModel
	{
		private readonly IPluginManager _plugin;
		private readonly IErrorTracker _errorTracker;
		private readonly IEventAggregator _eventAggregator;
		private readonly MessageBoxWorker _messageBoxWorker;
		private readonly CustomWindow _mainWindow = Application.Current.MainWindow as CustomWindow;
		private readonly SettingsWorker _settings;

		/// <summary>
		/// Holds the last original bitmap fetched by GetOriginalImage at the processing size;
		/// CreateLoader treats a null value here as a reason to build a new loader.
		/// </summary>
		private BitmapSource _originalImage;
		private Common.Core.ImageLoader _loader;
		/// <summary>
		/// Passed to FakeProgressHelper; it stays zero until SetProgressStepsCount is called.
		/// </summary>
		private int _progressStepsCount;

		internal ImageLoaderModel()
		{
			_eventAggregator = EventContainer.EventInstance.EventAggregator;
			_messageBoxWorker = MessageBoxWorker.Instance;
			_errorTracker = new ErrorTracker();
			_plugin = PluginManager.Instance;
			_settings = SettingsWorker.Instance;
		}

		internal FullImage GetThumbnail( string path )
		{
			// A fresh loader is used here instead of the cached _loader, so building a thumbnail
			// never disturbs the state kept for processed images.
			var loader = new Common.Core.ImageLoader( path, false, true );
			var originalSize = loader.GetOriginalSize();

			if( !IsSizeValid( originalSize ) )
			{
				// The dialog is shown before null is returned, so Loader sees only null and fills
				// in its default error text.
				OnImageSizeError();
				return null;
			}

			var thumbnailSize = ImageSizeHelper.GetThumbnailSize( originalSize );
			loader.OpenThumbnail( thumbnailSize );
			var bitmap = loader.GetImage();

			// Thumbnail and OriginalThumbnail start out as the same bitmap.
			var previewImage = new FullImage
			{
				OriginalUri = new Uri( path ),
				OriginalSize = originalSize,
				Thumbnail = bitmap,
				OriginalThumbnail = bitmap
			};

			return previewImage;
		}

		internal FullImage GetSharingImage( IFullImage fullImage, CancellationToken token, double amount )
		{
			CreateLoader( fullImage.OriginalUri.OriginalString, true );
			// The sharing size is derived from the original size by ImageSizeHelper, unlike the
			// public GetProcessedImage, which takes an explicit width and height.
			var processingSize = ImageSizeHelper.GetSharingSize( _loader.GetOriginalSize() );
			return GetProcessedImage( fullImage, _loader, token, processingSize, amount );
		}

		internal FullImage GetProcessedImage( IFullImage fullImage, CancellationToken token, int imageWidth, int imageHeight, double amount = 1.0, bool isOnlyThumbnail = false )
		{
			var processingSize = new Size( imageWidth, imageHeight );
			CreateLoader( fullImage.OriginalUri.OriginalString, true );
			return GetProcessedImage( fullImage, _loader, token, processingSize, amount, isOnlyThumbnail );
		}

		internal string GetDefaultErrorText()
		{
			return "Possibly it’s never been one, or got corrupted at some point. Please try another file.".Translate();
		}

		internal void SetProgressStepsCount( int progressStepsCount )
		{
			_progressStepsCount = progressStepsCount;
		}

		private FullImage GetProcessedImage( IFullImage fullImage, Common.Core.ImageLoader loader, CancellationToken token,
			Size processingSize, double amount = 1.0, bool isOnlyThumbnail = false )
		{
			// The token is checked only once, on entry; after that the work runs to the end. The
			// progress helper is stopped in finally, so it stops even when loading or processing
			// throws.
			token.ThrowIfCancellationRequested();
			FullImage resultImage = null;
			var progress = new FakeProgressHelper( processingSize, _progressStepsCount, OnProgressStepChanged );
			progress.Start();

			try
			{
				var processor = new ProcessorWrapper();
				var isUseLensCorrection = _settings.IsLensCorrectionEnabled();
				var useColorTemperature = _settings.IsColorTemperatureEnabled();

				// A reused loader already holds its image, so each path is decoded once.
				if( loader.Image == null )
				{
					loader.LoadImage();
				}

				// This reads _loader, not the loader argument; both callers pass _loader, so they
				// are the same object.
				GetOriginalImage( processingSize );

				var image = loader.Image;

				if( image != null )
				{
					var width = image.GetWidth();
					var height = image.GetHeight();

					WindowSizeResolver.Instance.SetImageSize( new System.Windows.Size( width, height ) );
					WindowSizeResolver.Instance.UpdateSingleImageSize( _mainWindow.CurrentScreenSettings.ScaledWorkingArea );

					System.Windows.Size imageViewSize = WindowSizeResolver.Instance.GetSingleImageSize();
					// The requested processing size has only driven the progress helper and the
					// original bitmap up to here. It is now replaced by the single-image view
					// size, which WindowSizeResolver computes from the image size and the main
					// window's scaled working area.
					processingSize = new Size( (int)imageViewSize.Width, (int)imageViewSize.Height );

					var imageSize = image.GetSize();

					processor.AddImageLayer( image, 1u );

					// Lens correction applies only to raw extensions, and only when the setting is
					// on.
					var rawLensCorrectionEnabled = Path.GetExtension( fullImage.OriginalUri.OriginalString ).IsRaw() && isUseLensCorrection;
					var preparedImage = UpdateEffects( processor, imageSize, rawLensCorrectionEnabled, image, processingSize );

					// Layer 1 is the image and layer 2 is lens correction when used, followed by
					// the preset and then the style. With lens correction and a style, the preset
					// is 3 and the style 4. Without either, the preset is 2 and layerId stays 2.
					var layerId = rawLensCorrectionEnabled ? 3u : 2u;
					var currentPreset = PresetHelper.GetCurrentPresetInfo();
					processor.UsePreset( currentPreset.Path, image, layerId, useColorTemperature );

					// A thumbnail-only pass uses the style chosen for this image; a full pass uses
					// the globally selected style.
					var currentStyle = isOnlyThumbnail ? StyleHelper.GetSelectedStyleByImage( fullImage ) : StyleHelper.SelectedStyle;

					if( currentStyle != null )
					{
						processor.UseStyle( currentStyle.Preset, image, ++layerId, useColorTemperature );
					}

					if( isOnlyThumbnail )
					{
						resultImage = ProcessOnlyThumbnail( fullImage.OriginalUri.OriginalString, loader, processingSize, amount, processor, layerId, imageSize, preparedImage, useColorTemperature );
					}
					else
					{
						resultImage = ProcessFullImage( fullImage.OriginalUri.OriginalString, loader, processingSize, amount, processor, layerId, imageSize, preparedImage, rawLensCorrectionEnabled, useColorTemperature  );
					}
				}
				else
				{
					// The error dialog is shown and resultImage stays null.
					OnError();
				}
			}
			finally
			{
				progress.Stop();
			}

			return resultImage;
		}

		private void OnProgressStepChanged()
		{
			_eventAggregator.GetEvent<ProgressStatusChanged>().Publish();
		}

		/// <summary>
		/// Renders twice. The first pass uses a fully opaque top layer at processingSize to get the
		/// processed image. The second sets the top layer and the one under it to amount and
		/// renders at the 400-pixel thumbnail size. With amount 0.5 and layerId 3, layers 2 and 3
		/// are set to 0.5 for the thumbnail only.
		/// </summary>
		private FullImage ProcessFullImage( string correctPath, Common.Core.ImageLoader loader, Size processingSize, double amount, ProcessorWrapper processor, uint nextLayerId, Size imageSize, BitmapSource preparedImage , bool isUseLensCorrection, bool useColorTemperature )
		{
			processor.SetLayerOpacity( nextLayerId, 1f );
			processor.StartProcessing( imageSize, processingSize );
			var thumbSize = GetThumbSize( out BitmapSource processedImage, processor, imageSize );

			processor.SetLayerOpacity( nextLayerId - 1, (float)amount );
			processor.SetLayerOpacity( nextLayerId, (float)amount );
			processor.StartProcessing( imageSize, thumbSize );
			var thumbnail = processor.GetResultImage( thumbSize );

			var fullImage = new FullImage
			{
				OriginalUri = new Uri( correctPath ),
				OriginalImage = _originalImage,
				ProcessedImage = processedImage,
				PreparedImage = preparedImage ?? _originalImage,
				IsLensCorrection = isUseLensCorrection,
				IsColorTemperature = useColorTemperature,
				OriginalSize = imageSize,
				CachedSize = processingSize,
				Thumbnail = thumbnail,
				ProcessAmount = amount
			};

			return fullImage;
		}

		/// <summary>
		/// Differs from ProcessFullImage in order: both opacities are set to amount before the
		/// processed image is read. IsLensCorrection is always false in the result.
		/// </summary>
		private FullImage ProcessOnlyThumbnail( string correctPath, Common.Core.ImageLoader loader, Size processingSize, double amount, ProcessorWrapper processor, uint nextLayerId, Size imageSize, BitmapSource preparedImage, bool useColorTemperature )
		{
			// As for the full image, the processed image is the top layer at full opacity, so it is
			// processed before it is read.
			processor.SetLayerOpacity( nextLayerId, 1f );
			processor.StartProcessing( imageSize, processingSize );
			processor.SetLayerOpacity( nextLayerId - 1, (float)amount );
			processor.SetLayerOpacity( nextLayerId, (float)amount );
			var thumbSize = GetThumbSize( out BitmapSource processedImage, processor, imageSize );
			processor.StartProcessing( imageSize, thumbSize );
			var thumbnail = processor.GetResultImage( thumbSize );

			var fullImage = new FullImage
			{
				OriginalUri = new Uri( correctPath ),
				OriginalImage = _originalImage,
				ProcessedImage = processedImage,
				PreparedImage = preparedImage ?? _originalImage,
				IsLensCorrection = false,
				IsColorTemperature = useColorTemperature,
				OriginalSize = imageSize,
				CachedSize = processingSize,
				Thumbnail = thumbnail,
				ProcessAmount = amount
			};

			return fullImage;
		}

		/// <summary>
		/// The longer side is scaled to 400 and the other side keeps the aspect ratio, truncated.
		/// 6000x4000 gives a ratio of 0.0667 and 400x266; 3000x4500 gives 266x400. A square image
		/// takes the second branch and gives 400x400.
		/// </summary>
		private static Size GetThumbSize( out BitmapSource resultImage, ProcessorWrapper processor, Size imageSize )
		{
			resultImage = processor.GetResultImage();
			Size thumbSize;
			if( (double)imageSize.Width / imageSize.Height > 1.0 )
			{
				var ratio = 400.0 / imageSize.Width;
				var height = (int)( imageSize.Height * ratio );
				thumbSize = new Size( 400, height );
			}
			else
			{
				var ratio = 400.0 / imageSize.Height;
				var width = (int)( imageSize.Width * ratio );
				thumbSize = new Size( width, 400 );
			}

			return thumbSize;
		}
		/// <summary>
		/// Adds lens correction as adjustment layer 2, with defringe and chromatic aberration off
		/// and auto lens correction at 100. It then renders at processingSize before the preset and
		/// style layers exist, so the returned image carries only that correction. Without lens
		/// correction nothing is rendered and null is returned.
		/// </summary>
		private BitmapSource UpdateEffects( ProcessorWrapper processor, Size imageSize, bool useLensCorrection, MiplImage image, Size processingSize )
		{
			var isEffectAdded = false;

			if( useLensCorrection )
			{
				processor.AddAdjustmentLayer( 2 );
				processor.AddEffect( image, 2, 1, "MIPLLensCorrectionEffect", null );
				processor.SetParameterValue( 2, 1, "DefringeOn", 0.0f );
				processor.SetParameterValue( 2, 1, "ChromaticAberrationOn", 0.0f );
				processor.SetParameterValue( 2, 1, "AutoLensCorrectionOn", 100 );
				isEffectAdded = true;
			}

			if( !isEffectAdded )
			{
				return null;
			}

			processor.StartProcessing( imageSize, processingSize );
			return processor.GetResultImage();
		}

		private void OnImageSizeError()
		{
			string messageCaption = "Oh my, this picture is too small to apply my algorithms to.".Translate();
			string messageBody = "Please make sure your photos are at least %lu by %lu pixels, so that I can work with them properly.".Translate();
			// The first %lu becomes {0} and every later one {1}, so string.Format fills in 800 and
			// then 600, the same limits IsSizeValid uses.
			Regex regex = new Regex( Regex.Escape( "%lu" ) );
			messageBody = regex.Replace( messageBody, "{0}", 1 );
			messageBody = regex.Replace( messageBody, "{1}" );
			messageBody = string.Format( messageBody, 800, 600 );
			// Tracking runs on the thread pool and is not awaited, so the message box appears
			// without waiting for it.
			Task.Run( () =>
			{
				_errorTracker.SmallImageError( messageCaption, _plugin.GetPluginName() );
			} );
			_messageBoxWorker.ShowMessage( messageBody, messageCaption );
		}

		private void CreateLoader( string path, bool isRawDevelopApply )
		{
			// A new loader is built when the path changes or when no original bitmap has been
			// fetched yet; otherwise the cached loader and its decoded image are reused.
			if( _loader == null || _loader?.ImagePath != path || _originalImage == null )
			{
				_loader = new Common.Core.ImageLoader( path, isRawDevelopApply, false );
			}
		}

    private void OnError()
		{
			string messageCaption = "Something went wrong".Translate();
			string messageBody = "No stress. Let’s try again.".Translate();
			_messageBoxWorker.ShowMessage( messageBody, messageCaption );
		}

		private bool IsSizeValid( Size imageSize )
		{
			// The shorter side is compared with 600 and the longer with 800, so orientation does
			// not matter: 600x800 passes, while 1000x500 fails.
			var smaller = imageSize.Width < imageSize.Height ? imageSize.Width : imageSize.Height;
			var bigger = imageSize.Width > imageSize.Height ? imageSize.Width : imageSize.Height;
			return bigger >= 800 && smaller >= 600;
		}

		private void StartNewSession()
		{
			_eventAggregator.GetEvent<CloseMainWindow>().Publish( CloseWindowEnum.PreProcessing );
		}

		private void GetOriginalImage( Size processingSize )
		{
			_originalImage = _loader.GetImage( processingSize );
		}
	}
}
