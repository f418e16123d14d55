/*
 * Runs ImageLoaderModel's thumbnail, sharing and screen-fit work on the thread pool and turns the
 * outcome into a result plus an ErrorMessage. Every public load goes through Load, which resets
 * ErrorMessage first, so the property describes only the most recent call and should be read after
 * awaiting it. The model reads the step count from SetProgressStepsCount when it builds a
 * processed image, so the count has to be set before that load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Common.ImageLoader.Helpers;
using Common.ImageLoader.Models;
using Common.ImageLogic.DataModels;
using Common.ImageLogic.ImageLogics.ImageContainer;
using Prism.Events;
using Air.UI.Helpers;
using System.Threading.Tasks;
using Common.Core;
using Common.Core.MiplModels;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.CommonEvents.ProgressOperationEvents;
using Common.Infrastructure.Helpers;
using Common.Infrastructure.Interfaces;
using Common.Localization;
using Common.Logger;
using Common.MessageDialog;
using Common.Plugin;
using Common.Progress;
using Common.Settings;
using Common.Tracking.Interfaces;
using Common.Tracking.Trackers;
using MiplWrapper;
using Microsoft.Win32;
using MessageBox = System.Windows.MessageBox;

namespace Common.ImageLoader
{
	public class Loader
	{
		private ImageLoaderModel _imageLoaderModel;

		public string ErrorMessage { get; set; }

		public Loader()
		{
			Init();
		}

		public void SetProgressStepsCount( int progressStepsCount )
		{
			_imageLoaderModel.SetProgressStepsCount( progressStepsCount );
		}

		public async Task<FullImage> GetPreviewImage( string filePath )
		{
			return await Load( () => _imageLoaderModel.GetThumbnail( filePath ) );
		}

		public async Task<FullImage> GetSharingImage( IFullImage fullImage, CancellationToken token, double amount )
		{
			return await Load( () => _imageLoaderModel.GetSharingImage( fullImage, token, amount ) );
		}

		public async Task<FullImage> GetFitToScreenImage( IFullImage fullImage, CancellationToken token, int width, int height, double amount = 1.0, bool isOnlyThumbnail = false )
		{
			return await Load( () => _imageLoaderModel.GetProcessedImage( fullImage, token, width, height, amount, isOnlyThumbnail ) );
		}

		public string GenerateErrorForNotLoadedFiles( IEnumerable<string> pathes )
		{
			// Any non-empty list gets one generic message rather than one per path; an empty list
			// gives an empty string.
			return !pathes.Any() ? string.Empty : _imageLoaderModel.GetDefaultErrorText();
		}

		private void Init()
		{
			_imageLoaderModel = new ImageLoaderModel();
		}

		/// <summary>
		/// There are three outcomes. Cancellation gives null with ErrorMessage left null. An
		/// exception gives null with the exception's message. A null result without an exception
		/// gives null with the model's default text; this happens when the model has already shown
		/// its own dialog for a too-small or unreadable image.
		/// </summary>
		private async Task<TResult> Load<TResult>( Func<TResult> loadingTask ) where TResult : class
		{
			TResult result = null;
			ErrorMessage = null;

			try
			{
				result = await Task.Run( () => loadingTask() );
			}
			catch( OperationCanceledException )
			{
				// Returning here skips the default-text step below, so a cancelled load is not
				// reported as an error.
				return null;
			}
			catch( Exception ex )
			{
				ErrorMessage = ex.Message;
			}

			if( result == null && string.IsNullOrEmpty( ErrorMessage ) )
			{
				ErrorMessage = _imageLoaderModel.GetDefaultErrorText();
			}

			return result;
		}
	}
}
