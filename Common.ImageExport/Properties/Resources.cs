using System.Drawing;

namespace Common.ImageExport.Properties
{
    internal static class Resources
    {
        /// <summary>
        /// The trial watermark, the same picture as Air.UI's.
        /// </summary>
        internal static Bitmap watermark => new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("Common.ImageExport.Properties.watermark.png"));
    }
}
