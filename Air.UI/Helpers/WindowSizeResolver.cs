using System;
using System.Windows;

namespace Air.UI.Helpers
{
    /// <summary>
    /// Fits the single image into the working area of the main window's screen.
    /// </summary>
    public class WindowSizeResolver
    {
        public static WindowSizeResolver Instance { get; } = new WindowSizeResolver();

        private Size _imageSize;
        private Size _singleImageSize;

        /// <summary>
        /// The size the viewer renders at: the working area, the primary one until a window tells
        /// its own.
        /// </summary>
        public Size RenderSize { get; private set; } = SystemParameters.WorkArea.Size;

        public void SetImageSize(Size imageSize)
        {
            _imageSize = imageSize;
        }

        /// <summary>
        /// The image keeps its proportions and is never enlarged.
        /// </summary>
        public void UpdateSingleImageSize(Rect scaledWorkingArea)
        {
            RenderSize = scaledWorkingArea.Size;
            double scale = Math.Min(1.0, Math.Min(RenderSize.Width / _imageSize.Width, RenderSize.Height / _imageSize.Height));
            _singleImageSize = new Size(Math.Round(_imageSize.Width * scale), Math.Round(_imageSize.Height * scale));
        }

        public Size GetSingleImageSize()
        {
            return _singleImageSize;
        }
    }
}
