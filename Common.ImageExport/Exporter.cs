using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Air.UI.Helpers;
using Common.ImageExport.Converters;
using Common.ImageExport.DataModels;
using Common.ImageExport.Enums;
using Common.ImageLogic.ImageLogics.ImageContainer;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.CommonEvents.ExportEvents;
using Common.Infrastructure.Interfaces;
using Common.Localization;
using Common.MessageDialog;
using Common.Plugin;
using Common.Settings;
using Prism.Events;

namespace Common.ImageExport
{
    /// <summary>
    /// Exports the chosen images, each with its own style, and reports the export.
    /// </summary>
    public class Exporter
    {
        public static Exporter Instance { get; } = new Exporter();

        private readonly IEventAggregator _eventAggregator = EventContainer.EventInstance.EventAggregator;
        private readonly ExportModel _exportModel = new ExportModel();
        private readonly DownloadTrackerModel _downloadTracker = new DownloadTrackerModel();

        /// <summary>
        /// Null parameters write each picture over its original file, in its own format.
        /// </summary>
        public async Task Export(ImageSelectionEnum selection, bool isTrial, ExportParameters parameters)
        {
            IFullImage image = AllImages.InstanceGet.GetSelectedFullImage();
            if (image == null)
            {
                return;
            }

            _eventAggregator.GetEvent<ExportStarted>().Publish();
            string original = image.OriginalUri.LocalPath;
            string filePath = original;
            if (parameters != null)
            {
                string ext = ParameterConverter.GetExtension(ParameterConverter.Convert(parameters, image.GetFileExtention()).Ext, image.GetFileExtention());
                string name = Path.GetFileNameWithoutExtension(original);
                filePath = Path.Combine(parameters.Folder, name + ext);
                // An export to disk never replaces the photo it is made from.
                if (string.Equals(Path.GetFullPath(filePath), Path.GetFullPath(original), StringComparison.OrdinalIgnoreCase))
                {
                    filePath = Path.Combine(parameters.Folder, name + "_export" + ext);
                }
            }

            try
            {
                await _exportModel.ExportAsync(image, parameters ?? new ExportParameters(), filePath, CancellationToken.None, isTrial,
                    PluginManager.Instance.IsPluginMode, StyleHelper.GetSelectedStyleByImage(image));
            }
            catch (Exception)
            {
                // A failed export is neither counted nor sounded as done: the user is told.
                MessageBoxWorker.Instance.ShowMessage("The photo could not be exported. Please try again.".Translate(), "Something went wrong".Translate());
                _eventAggregator.GetEvent<ExportFinished>().Publish();
                return;
            }
            _downloadTracker.AddTrackingData(image);
            _downloadTracker.TrackLoadEvent(ExportTypeEnum.File);
            SoundWorker.Instance.PlayComplete();
            _eventAggregator.GetEvent<ExportFinished>().Publish();
        }

        /// <summary>
        /// Sharing goes on as asked: no export needs restoring first.
        /// </summary>
        public ExportTypeEnum CheckExportType(ExportTypeEnum exportType)
        {
            return exportType;
        }
    }
}
