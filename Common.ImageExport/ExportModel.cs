/*
 * Renders one image for export and writes it to disk. ExportAsync sizes and loads the picture,
 * then builds a layer stack in a ProcessorWrapper: the image on layer 1, lens correction on layer
 * 2 for raw files, and then the preset and an optional style at the image's process amount as
 * opacity. It writes the result through ImageExporter on a worker thread. Trial exports are then
 * re-encoded with a watermark in the bottom-right corner, and the source metadata is copied onto
 * the final file through ExifToolWrapper when the tool is present. Progress events are published
 * between stages while a FakeProgressHelper raises tip changes until the finally block stops it.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Air.UI.Controls.StyleSelector.ViewModels;
using Air.UI.Helpers;
using Common.Core;
using Common.Core.DataModels;
using Common.Core.Enums;
using Common.Core.MiplModels;
using Common.ImageExport.Converters;
using Common.ImageExport.DataModels;
using Common.ImageExport.Helpers;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.CommonEvents.ProgressOperationEvents;
using Common.Infrastructure.Helpers;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Tools;
using Common.Progress;
using Common.Settings;
using Prism.Events;
using BitmapImage = System.Windows.Media.Imaging.BitmapImage;
using Size = System.Drawing.Size;


namespace Common.ImageExport
{
    internal class ExportModel
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ExifToolWrapper _exifToolWrapper;
        /// <summary>
        /// The per-user application data folder, named after the application, where the watermark
        /// image is stored for reuse.
        /// </summary>
        private string _appData;


        internal ExportModel()
        {
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
            _exifToolWrapper = new ExifToolWrapper();
            string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            _appData = Path.Combine(path, AppTools.GetName());
        }

        /// <summary>
        /// Renders the image with the current settings and writes it to filePath; cancellation ends
        /// the export silently, and any failure reaches the caller.
        /// </summary>
        internal async Task ExportAsync(
            IFullImage fullImage,
            ExportParameters parameters,
            string filePath,
            CancellationToken token,
            bool isTrial,
            bool isPlugin,
            StyleViewModel style)
        {
            _eventAggregator.GetEvent<ProgressStatusChanged>().Publish();
            // The helper is stopped in the finally block, so early returns, cancellations and
            // exceptions all end it.
            FakeProgressHelper progressHelper = new FakeProgressHelper(OnTipChanged, 10000);
            progressHelper.Start();
            try
            {
                if (fullImage is null)
                {
                    throw new ArgumentNullException(nameof(fullImage), "fullImage should not be null in order to export!");
                }

                if (parameters == null)
                {
                    throw new ArgumentNullException(nameof(parameters), "parameters should not be null in order to export!");
                }

                // A request to cancel at this point ends the export with no file touched and no
                // error.
                if (token.IsCancellationRequested)
                {
                    return;
                }

                // The output size comes from the original size, the export parameters and the
                // trial flag.
                Size imageSize = ResizeHelper.GetSize(fullImage.OriginalSize, parameters, isTrial);

                ProcessorWrapper processor = new ProcessorWrapper();
                ImageLoader loader = new ImageLoader(fullImage.OriginalUri.OriginalString, imageSize);
                loader.LoadImage();
                MiplWrapper.MiplImage image = loader.Image;

                _eventAggregator.GetEvent<ProgressStatusChanged>().Publish();

                processor.AddImageLayer(image, 1);
                
                bool useLensCorrection = SettingsWorker.Instance.IsLensCorrectionEnabled();
                bool useColorTemperature = SettingsWorker.Instance.IsColorTemperatureEnabled();

                string ext =
                    Path.GetExtension(fullImage.OriginalUri.OriginalString);

                StateHelper.IsRaw(ext);
                if (useLensCorrection && StateHelper.IsRaw(ext))
                {
                    processor.AddAdjustmentLayer(2);
                    processor.AddEffect(image, 2, 1, "MIPLLensCorrectionEffect");
                    processor.SetParameterValue(2, 1, "DefringeOn", 0);
                    processor.SetParameterValue(2, 1, "ChromaticAberrationOn", 0);
                    processor.SetParameterValue(2, 1, "AutoLensCorrectionOn", 100);
                }

                _eventAggregator.GetEvent<ProgressStatusChanged>().Publish();

                // The preset goes on layer 3 when the lens correction setting is on and on layer 2
                // otherwise.
                uint adjustmentFilterLayer = (uint)(useLensCorrection ? 3 : 2);

                PresetInfo presetInfo = PresetHelper.GetCurrentPresetInfo();
                processor.UsePreset(presetInfo.Path, image, adjustmentFilterLayer, useColorTemperature);

                // One opacity, the stored process amount for this source path, is applied to both
                // the preset layer and the style layer.
                double layerOpacity = StateHelper.GetProcessAmountForImage(fullImage.OriginalUri.OriginalString);
                processor.SetLayerOpacity(adjustmentFilterLayer,
                    (float)layerOpacity);

                if (!(style is null))
                {
                    // The pre-increment puts the style on the layer right after the preset, for
                    // example layer 3 when the preset is on layer 2.
                    processor.UseStyle(style.Preset, image, ++adjustmentFilterLayer, useColorTemperature);
                    processor.SetLayerOpacity(adjustmentFilterLayer,
                        (float)layerOpacity);
                }


                _eventAggregator.GetEvent<ProgressStatusChanged>().Publish();

                // This is the last cancellation check, and after it the existing file is replaced
                // and the export runs to its end.
                if (token.IsCancellationRequested)
                {
                    return;
                }

                // An existing target that cannot be deleted stops the export as a failure.
                if (!DeleteFile(filePath))
                {
                    throw new IOException("The existing file " + filePath + " cannot be replaced.");
                }

                // The encoding runs off the calling thread, and any exception from it comes back
                // through the await to the caller.
                await Task.Run(() =>
                {
                    using (ImageExporter imageExporter = new ImageExporter(processor))
                    {
                        CommonExportParameters commonParams = ParameterConverter.Convert(parameters, ext);

                        isPlugin = false;
                        commonParams.FileName = filePath;
                        commonParams.IsPluginMode = isPlugin;
                        commonParams.OriginalFileName = fullImage.OriginalUri.OriginalString;

                        // The order here matters: the watermark step rewrites the exported file,
                        // and metadata is copied last onto the file in its final state.
                        imageExporter.Export(commonParams, image.GetSize(), imageSize, layerOpacity, useLensCorrection, useColorTemperature);
                        if (isTrial)
                        {
                            AddWatermark(commonParams);
                        }

                        // The tool's backup of the target is removed after the copy, because
                        // SetExifToImage passes true for needToDeleteOriginal.
                        SetExifToImage(commonParams.OriginalFileName, filePath, StateHelper.IsRaw(ext));
                    }
                });
            }
            catch (OperationCanceledException)
            {
                // A cancellation thrown anywhere inside, including in the worker task, ends the
                // export silently.
                return;
            }
            finally
            {
                progressHelper.Stop();
            }
        }

        private void OnTipChanged()
        {
            _eventAggregator.GetEvent<TipChanged>().Publish();
        }

        /// <summary>
        /// Works from a temporary copy of the exported file, so the export can be overwritten with
        /// the watermarked frame in the same format. RAW, CUSTOM, JPEG_XR and unlisted types return
        /// without changing the export.
        /// </summary>
        private void AddWatermark(CommonExportParameters exportParams)
        {
            string tempFileName = GenerateTempPath(exportParams.FileName);
            File.Copy(exportParams.FileName, tempFileName);
            using (FileStream fs = new FileStream(tempFileName, FileMode.Open, FileAccess.Read))
            {
                //original data
                BitmapImage sourceBitmap = new BitmapImage();
                sourceBitmap.BeginInit();
                // OnLoad decodes everything while the stream is open, and Freeze makes the bitmap
                // usable from this worker thread.
                sourceBitmap.CacheOption = BitmapCacheOption.OnLoad;
                sourceBitmap.StreamSource = fs;
                sourceBitmap.EndInit();
                sourceBitmap.Freeze();
                BitmapFrame editedBitmap = BitmapFrame.Create(AddWatermark(sourceBitmap));
                BitmapEncoder encoder;
                switch (exportParams.Ext)
                {
                    case ExportFileTypeEnum.GIF:
                        {
                            encoder = new GifBitmapEncoder();
                            break;
                        }
                    case ExportFileTypeEnum.JPEG:
                        {
                            encoder = new JpegBitmapEncoder();
                            ((JpegBitmapEncoder)encoder).QualityLevel = (int)exportParams.Quality;
                            break;
                        }
                    case ExportFileTypeEnum.RAW:
                    case ExportFileTypeEnum.CUSTOM:
                        {
                            return;
                        }
                    case ExportFileTypeEnum.PNG:
                        {
                            encoder = new PngBitmapEncoder();
                            break;
                        }
                    case ExportFileTypeEnum.JPEG_XR:
                        {
                            return;
                        }
                    case ExportFileTypeEnum.TIFF:
                        {
                            encoder = new TiffBitmapEncoder();
                            break;
                        }
                    default:
                        return;
                }

                encoder.Frames.Add(editedBitmap);

                // File.Create truncates the export, which is safe because the pixels were read
                // from the temporary copy.
                using (var fileStream = File.Create(exportParams.FileName))
                {
                    encoder.Save(fileStream);
                }
            }

            // The temporary copy is removed only on the paths that reach this line.
            File.Delete(tempFileName);
        }

        /// <summary>
        /// JPEG, PNG and TIFF map to their GDI+ formats, and any other type falls back to JPEG.
        /// </summary>
        private ImageFormat GetFormat(ExportFileTypeEnum ext)
        {
            switch (ext)
            {
                case ExportFileTypeEnum.JPEG:
                    return ImageFormat.Jpeg;
                case ExportFileTypeEnum.PNG:
                    return ImageFormat.Png;
                case ExportFileTypeEnum.TIFF:
                    return ImageFormat.Tiff;
                default:
                    return ImageFormat.Jpeg;
            }
        }

        private string GenerateTempPath(string original)
        {
            string directory = Path.GetTempPath();
            // A new GUID name keeps the original extension, so each call gets its own temporary
            // file.
            string filename = Guid.NewGuid() + Path.GetExtension(original);
            return Path.Combine(directory, filename);
        }

        private void SetExifToImage(string sourcePath, string targetPath, bool isRaw = false)
        {
            // Without the tool the metadata step is skipped, and the export still counts as done.
            if (!_exifToolWrapper.CheckToolExists())
            {
                return;
            }

            _exifToolWrapper.CopyExifData(sourcePath, targetPath, true, isRaw);
        }

        /// <summary>
        /// Returns true when the file is absent or was deleted, and false only when the deletion
        /// throws.
        /// </summary>
        private bool DeleteFile(string filePath)
        {
            bool status = true;
            if (File.Exists(filePath))
            {
                try
                {
                    File.Delete(filePath);
                }
                catch
                {
                    status = false;
                }
            }

            return status;
        }


        /// <summary>
        /// Copies every pixel of a WPF source into a new GDI+ bitmap in 32-bit premultiplied ARGB.
        /// The buffer size is the locked height times its stride, and Int32Rect.Empty selects the
        /// whole source.
        /// </summary>
        private Bitmap GetBitmap(BitmapSource source)
        {
            Bitmap bmp = new Bitmap(
                source.PixelWidth,
                source.PixelHeight,
                System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            BitmapData data = bmp.LockBits(
                new System.Drawing.Rectangle(System.Drawing.Point.Empty, bmp.Size),
                ImageLockMode.WriteOnly,
                System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            source.CopyPixels(
                Int32Rect.Empty,
                data.Scan0,
                data.Height * data.Stride,
                data.Stride);
            bmp.UnlockBits(data);
            return bmp;
        }

        ///<summary>
        /// Add watermark icon to bitmap
        ///</summary>
        public BitmapSource AddWatermark(BitmapSource bitmapSource)
        {
            DrawingVisual drawingVisual = new DrawingVisual();

            string watermarkPath = Path.Combine(_appData, "watermark.png");

            // On first use the embedded resource is saved to the data folder, and later calls read
            // that file.
            if (!File.Exists(watermarkPath))
            {
                Common.ImageExport.Properties.Resources.watermark.Save(watermarkPath);
            }

            BitmapImage watermarkBitmapImage = new BitmapImage(new Uri(watermarkPath));
            double minSizeOfImage = bitmapSource.Width > bitmapSource.Height ? bitmapSource.Height : bitmapSource.Width;
            double watermarkWidth = minSizeOfImage / 3.5;
            double watermarkHeight = watermarkBitmapImage.Height * (watermarkWidth / watermarkBitmapImage.Width);
            double watermarkX = bitmapSource.Width - watermarkHeight;
            double watermarkY = bitmapSource.Height - watermarkHeight;

            Rect rect = new Rect(watermarkX, watermarkY, watermarkHeight, watermarkHeight);

            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                drawingContext.DrawImage(bitmapSource, new Rect(0, 0, bitmapSource.Width, bitmapSource.Height));
                drawingContext.DrawImage(watermarkBitmapImage, rect);
            }

            // Width and Height are in device-independent units, and rendering at the source's own
            // DPI and pixel size maps them back onto the original pixel grid.
            RenderTargetBitmap watermarkedImage = new RenderTargetBitmap(
                bitmapSource.PixelWidth, bitmapSource.PixelHeight,
                bitmapSource.DpiX, bitmapSource.DpiY, PixelFormats.Pbgra32);
            watermarkedImage.Render(drawingVisual);

            return watermarkedImage;
        }
    }
}
