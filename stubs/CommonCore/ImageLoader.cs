// Stand-in for the image engine (a renderer that can't be had here): it decodes and encodes with
// WPF's codecs and hands pictures back unprocessed at the asked size.
using System;
using System.IO;
using System.Windows.Media.Imaging;
using MiplWrapper;
using Size = System.Drawing.Size;

namespace Common.Core
{
    /// <summary>
    /// Decodes a picture file, whole or at a size.
    /// </summary>
    public class ImageLoader
    {
        private readonly Size _size;

        public ImageLoader(string path, bool isRawDevelopApply, bool isThumbnail)
        {
            ImagePath = path;
        }

        public ImageLoader(string path, Size size)
        {
            ImagePath = path;
            _size = size;
        }

        public string ImagePath { get; }

        public MiplImage Image { get; private set; }

        public void LoadImage()
        {
            Image = new MiplImage(Decode(_size));
        }

        public Size GetOriginalSize()
        {
            // The header is read from a stream that is closed on return, so the file is not held.
            using (FileStream stream = File.OpenRead(ImagePath))
            {
                BitmapFrame frame = BitmapDecoder.Create(stream, BitmapCreateOptions.DelayCreation, BitmapCacheOption.None).Frames[0];
                return new Size(frame.PixelWidth, frame.PixelHeight);
            }
        }

        public void OpenThumbnail(Size size)
        {
            Image = new MiplImage(Decode(size));
        }

        public BitmapSource GetImage()
        {
            return Image.Bitmap;
        }

        public BitmapSource GetImage(Size size)
        {
            return Image.Scale(size);
        }

        private BitmapSource Decode(Size size)
        {
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.UriSource = new Uri(ImagePath);
            bitmap.DecodePixelWidth = size.Width;
            bitmap.DecodePixelHeight = size.Height;
            bitmap.EndInit();
            bitmap.Freeze();
            return bitmap;
        }
    }
}
