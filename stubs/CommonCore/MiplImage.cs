// Stand-in for the image engine (a renderer that can't be had here): it decodes and encodes with
// WPF's codecs and hands pictures back unprocessed at the asked size.
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MiplWrapper
{
    /// <summary>
    /// A decoded picture.
    /// </summary>
    public class MiplImage
    {
        public MiplImage(BitmapSource bitmap)
        {
            Bitmap = bitmap;
        }

        public BitmapSource Bitmap { get; }

        public int GetWidth()
        {
            return Bitmap.PixelWidth;
        }

        public int GetHeight()
        {
            return Bitmap.PixelHeight;
        }

        public System.Drawing.Size GetSize()
        {
            return new System.Drawing.Size(GetWidth(), GetHeight());
        }

        /// <summary>
        /// The picture fitted into the given pixel size, in its own proportions.
        /// </summary>
        public BitmapSource Scale(System.Drawing.Size size)
        {
            double scale = System.Math.Min((double)size.Width / GetWidth(), (double)size.Height / GetHeight());
            if (scale <= 0 || scale == 1)
            {
                return Bitmap;
            }
            var scaled = new TransformedBitmap(Bitmap, new ScaleTransform(scale, scale));
            scaled.Freeze();
            return scaled;
        }
    }
}
