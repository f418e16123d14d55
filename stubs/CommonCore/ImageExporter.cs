// Stand-in for the image engine (a renderer that can't be had here): it decodes and encodes with
// WPF's codecs and hands pictures back unprocessed at the asked size.
using System;
using System.IO;
using System.Windows.Media.Imaging;
using Common.Core.Enums;
using Size = System.Drawing.Size;

namespace Common.Core.Enums
{
    public enum ExportFileTypeEnum
    {
        GIF,
        JPEG,
        RAW,
        CUSTOM,
        PNG,
        JPEG_XR,
        TIFF
    }
}

namespace Common.Core.MiplModels
{
    public class CommonExportParameters
    {
        public string FileName { get; set; }

        public string OriginalFileName { get; set; }

        public bool IsPluginMode { get; set; }

        public ExportFileTypeEnum Ext { get; set; }

        public int Quality { get; set; }
    }

    /// <summary>
    /// Writes the processor's result to a file.
    /// </summary>
    public class ImageExporter : IDisposable
    {
        private readonly ProcessorWrapper _processor;

        public ImageExporter(ProcessorWrapper processor)
        {
            _processor = processor;
        }

        public void Export(CommonExportParameters parameters, Size imageSize, Size exportSize, double opacity, bool useLensCorrection, bool useColorTemperature)
        {
            _processor.StartProcessing(imageSize, exportSize);
            BitmapEncoder encoder;
            switch (parameters.Ext)
            {
                case ExportFileTypeEnum.GIF:
                    encoder = new GifBitmapEncoder();
                    break;
                case ExportFileTypeEnum.JPEG:
                    encoder = new JpegBitmapEncoder { QualityLevel = parameters.Quality };
                    break;
                case ExportFileTypeEnum.PNG:
                    encoder = new PngBitmapEncoder();
                    break;
                case ExportFileTypeEnum.JPEG_XR:
                    encoder = new WmpBitmapEncoder();
                    break;
                default:
                    // WPF writes no RAW: RAW and custom exports are written as TIFF.
                    encoder = new TiffBitmapEncoder();
                    break;
            }
            encoder.Frames.Add(BitmapFrame.Create(_processor.GetResultImage()));
            using (FileStream stream = File.Create(parameters.FileName))
            {
                encoder.Save(stream);
            }
        }

        public void Dispose()
        {
        }
    }
}
