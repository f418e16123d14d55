/*
 * Overlays a watermark on a bitmap with the same geometry as the watermark step in the export
 * model: a square in the bottom-right corner whose side is the watermark's height after scaling
 * its width to the image's shorter side divided by 3.5. It loads the watermark from an application
 * resource URI instead of a file in the data folder.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Common.ImageExport
{
    public class ExportTools
    {
        /// <summary>
        /// A pack URI that resolves to a resource compiled into the Air.UI assembly.
        /// </summary>
        private const string _watermarkPath = "pack://application:,,,/Air.UI;component/Resources/watermark.png";

        ///<summary>
        /// Add watermark icon to bitmap
        ///</summary>
        public static BitmapSource AddWatermark(BitmapSource bitmapSource)
        {
            DrawingVisual drawingVisual = new DrawingVisual();

            BitmapImage watermarkBitmapImage = new BitmapImage(new Uri(_watermarkPath));
            double minSizeOfImage = bitmapSource.Width > bitmapSource.Height ? bitmapSource.Height : bitmapSource.Width;
            double watermarkWidth = (minSizeOfImage) / 3.5;
            double watermarkHeight = watermarkBitmapImage.Height * (watermarkWidth / watermarkBitmapImage.Width);
            // The height serves as both the offset and the square's side, so the watermark always
            // ends at the image's bottom-right corner.
            double watermarkX = bitmapSource.Width - watermarkHeight;
            double watermarkY = bitmapSource.Height - watermarkHeight;

            Rect rect = new Rect(watermarkX, watermarkY, watermarkHeight, watermarkHeight);

            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                drawingContext.DrawImage(bitmapSource, new Rect(0, 0, bitmapSource.Width, bitmapSource.Height));
                drawingContext.DrawImage(watermarkBitmapImage, rect);
            }
            RenderTargetBitmap watermarkedImage = new RenderTargetBitmap(
                              bitmapSource.PixelWidth, bitmapSource.PixelHeight,
                              bitmapSource.DpiX, bitmapSource.DpiY,
                              PixelFormats.Pbgra32);
            watermarkedImage.Render(drawingVisual);

            return watermarkedImage;
        }
    }
}
