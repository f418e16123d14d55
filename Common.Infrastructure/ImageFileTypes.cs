/*
 * Sorts file extensions by checking them against fixed lists of raw camera, TIFF and common bitmap
 * types, compared ordinally and without regard to case.
 */
using System;
using System.Linq;

namespace Common.Infrastructure
{
    /// <summary>
    /// The one list of the picture types the program opens.
    /// </summary>
    public static class ImageFileTypes
    {
        /// <summary>
        /// Entries include the leading dot, so callers must pass values shaped like
        /// Path.GetExtension output: ".NEF" matches, "nef" does not.
        /// </summary>
        private static readonly string[] RawExtensions =
        {
            ".3fr", ".arw", ".cr2", ".cr3", ".crw", ".dcr", ".dng", ".erf", ".iiq", ".k25", ".kdc", ".mef", ".mos",
            ".mrw", ".nef", ".nrw", ".orf", ".pef", ".raf", ".raw", ".rw2", ".rwl", ".sr2", ".srf", ".srw", ".x3f"
        };

        private static readonly string[] TiffExtensions = { ".tif", ".tiff" };

        private static readonly string[] OtherExtensions = { ".jpg", ".jpeg", ".png", ".bmp" };

        public static bool IsRaw(string extension)
        {
            return Contains(RawExtensions, extension);
        }

        public static bool IsTiff(string extension)
        {
            return Contains(TiffExtensions, extension);
        }

        /// <summary>
        /// True when the extension is in any of the three lists, so ".JPG" gives true and ".gif"
        /// gives false.
        /// </summary>
        public static bool IsSupported(string extension)
        {
            return IsRaw(extension) || IsTiff(extension) || Contains(OtherExtensions, extension);
        }

        private static bool Contains(string[] extensions, string extension)
        {
            // A null extension is compared like any other value and matches no entry, so the
            // result is false rather than an exception.
            return extensions.Contains(extension, StringComparer.OrdinalIgnoreCase);
        }
    }
}
