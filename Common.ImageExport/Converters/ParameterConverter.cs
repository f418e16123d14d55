/*
 * Maps between export formats and file extensions. Convert fills CommonExportParameters with the
 * chosen format, or with the one inferred from the source's extension when none is chosen, plus
 * the quality. GetExtension turns a format back into the extension to write. For example, a
 * ".JPEG" source with a null FileType becomes JPEG and is written as ".jpg".
 */
using System;
using Common.Core.Enums;
using Common.Core.MiplModels;
using Common.ImageExport.DataModels;
using Common.Infrastructure;

namespace Common.ImageExport.Converters
{
    internal static class ParameterConverter
    {
        internal static CommonExportParameters Convert(ExportParameters parameters, string ext)
        {
            return new CommonExportParameters
            {
                Ext = parameters.FileType ?? GetFileType(ext),
                Quality = parameters.Quality
            };
        }

        /// <summary>
        /// The file extension of a format; the original one where the format has none of its own.
        /// </summary>
        internal static string GetExtension(ExportFileTypeEnum fileType, string originalExt)
        {
            switch (fileType)
            {
                case ExportFileTypeEnum.GIF:
                    return ".gif";
                case ExportFileTypeEnum.JPEG:
                    return ".jpg";
                case ExportFileTypeEnum.PNG:
                    return ".png";
                case ExportFileTypeEnum.JPEG_XR:
                    return ".jxr";
                case ExportFileTypeEnum.TIFF:
                    return ".tif";
                // RAW, CUSTOM and any other format without its own case keep the source's
                // extension; for example, a raw photo exported in its own format keeps its raw
                // extension.
                default:
                    return originalExt;
            }
        }

        private static ExportFileTypeEnum GetFileType(string ext)
        {
            // Lower-casing makes ".PNG" and ".png" match alike; extensions not listed here fall
            // through to the TIFF and raw checks.
            switch (ext.ToLowerInvariant())
            {
                case ".gif":
                    return ExportFileTypeEnum.GIF;
                case ".jpg":
                case ".jpeg":
                    return ExportFileTypeEnum.JPEG;
                case ".png":
                    return ExportFileTypeEnum.PNG;
                case ".jxr":
                case ".wdp":
                    return ExportFileTypeEnum.JPEG_XR;
                default:
                    return ImageFileTypes.IsTiff(ext) ? ExportFileTypeEnum.TIFF : ImageFileTypes.IsRaw(ext) ? ExportFileTypeEnum.RAW : ExportFileTypeEnum.CUSTOM;
            }
        }
    }
}
