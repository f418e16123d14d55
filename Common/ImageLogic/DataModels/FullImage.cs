/*
 * Holds one loaded picture as a plain settable record behind IFullImage. It keeps the picture's
 * source and sizes, the processing amount and options, and the original, processed and prepared
 * bitmaps with their thumbnails.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Interfaces;

namespace Common.ImageLogic.DataModels
{
    public class FullImage : IFullImage
    {
        public Uri OriginalUri { get; set; }

        public System.Drawing.Size OriginalSize { get; set; }

        /// <summary>
        /// The size the processed images were made at.
        /// </summary>
        public System.Drawing.Size CachedSize { get; set; }

        public double ProcessAmount { get; set; }

        public bool IsSample { get; set; }

        public ImageInfo ImageInfo { get; set; }

        public string CameraInfo { get; set; }

        public BitmapSource Thumbnail { get; set; }

        /// <summary>
        /// The unprocessed thumbnail, kept while Thumbnail follows the processing.
        /// </summary>
        public BitmapSource OriginalThumbnail { get; set; }

        public BitmapSource OriginalImage { get; set; }

        public BitmapSource ProcessedImage { get; set; }

        public BitmapSource PreparedImage { get; set; }

        public bool IsLensCorrection { get; set; }

        public bool IsColorTemperature { get; set; }

        public string GetFileExtention()
        {
            // Path.GetExtension keeps the leading dot, so "C:\photos\a.NEF" gives ".NEF". A path
            // with no extension gives an empty string, and a null OriginalUri throws
            // NullReferenceException.
            return Path.GetExtension(OriginalUri.OriginalString);
        }
    }
}
