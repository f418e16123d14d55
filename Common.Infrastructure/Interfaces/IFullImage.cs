/*
 * Contract for one loaded picture: its source URI and size, metadata, WPF bitmaps from thumbnail
 * through prepared and processed stages, a processing amount and per-image correction flags.
 */
using System;
using System.Windows.Media.Imaging;
using Common.Infrastructure.DataModels;

namespace Common.Infrastructure.Interfaces
{
    public interface IFullImage
    {
        Uri OriginalUri { get; set; }

        /// <summary>
        /// This is System.Drawing.Size with integer sides, not the double-based WPF Size that
        /// ImageSizeChanged carries.
        /// </summary>
        System.Drawing.Size OriginalSize { get; set; }

        double ProcessAmount { get; set; }

        bool IsSample { get; set; }

        ImageInfo ImageInfo { get; set; }

        string CameraInfo { get; set; }

        BitmapSource Thumbnail { get; set; }

        BitmapSource OriginalImage { get; set; }

        BitmapSource ProcessedImage { get; set; }

        BitmapSource PreparedImage { get; set; }

        bool IsLensCorrection { get; set; }

        bool IsColorTemperature { get; set; }

        string GetFileExtention();
    }
}
