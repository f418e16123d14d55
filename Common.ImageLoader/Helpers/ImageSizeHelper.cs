using System;
using System.Drawing;

namespace Common.ImageLoader.Helpers
{
    internal static class ImageSizeHelper
    {
        private const int ThumbnailSide = 400;
        private const int SharingSide = 2048;

        internal static Size GetThumbnailSize(Size originalSize)
        {
            return Fit(originalSize, ThumbnailSide);
        }

        internal static Size GetSharingSize(Size originalSize)
        {
            return Fit(originalSize, SharingSide);
        }

        /// <summary>
        /// The size whose longer side is at most the given one, in the original's proportions.
        /// </summary>
        private static Size Fit(Size size, int longSide)
        {
            double scale = Math.Min(1.0, (double)longSide / Math.Max(size.Width, size.Height));
            return new Size((int)(size.Width * scale), (int)(size.Height * scale));
        }
    }
}
