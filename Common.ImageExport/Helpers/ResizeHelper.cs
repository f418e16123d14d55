using System;
using System.Drawing;
using Common.ImageExport.DataModels;

namespace Common.ImageExport.Helpers
{
    internal static class ResizeHelper
    {
        /// <summary>
        /// The original size, or smaller in its proportions where the parameters ask for a
        /// shorter longest side.
        /// </summary>
        internal static Size GetSize(Size originalSize, ExportParameters parameters, bool isTrial)
        {
            int longSide = Math.Max(originalSize.Width, originalSize.Height);
            if (parameters.LongSide <= 0 || parameters.LongSide >= longSide)
            {
                return originalSize;
            }
            double scale = (double)parameters.LongSide / longSide;
            return new Size((int)Math.Round(originalSize.Width * scale), (int)Math.Round(originalSize.Height * scale));
        }
    }
}
