/*
 * Records one entry of file extension, pixel size and rounded process amount for each exported
 * image that is not a sample, then reports them as a batch. TrackLoadEvent groups identical
 * entries into counts and sends one ImagesExported event per distinct entry, with the destination
 * name, the plugin name and a shared action number. After a batch it clears the list and raises
 * the action number, so AddTrackingData calls must come before the TrackLoadEvent that reports
 * them.
 */
using Common.Tracking.Trackers;
using Common.Infrastructure.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Tracking.Interfaces;
using Common.ImageExport.Enums;
using Common.Plugin;

namespace Common.ImageExport
{
    internal class DownloadTrackerModel
    {
        #region Fields

        private readonly IDownloadTracker _downloadTracker;
        private readonly IPluginManager _plugin;
        /// <summary>
        /// Entries gathered since the last TrackLoadEvent; it is replaced by a fresh list after
        /// every report, including the empty case.
        /// </summary>
        private List<Tuple<string, string, float>> _trackingData;
        /// <summary>
        /// Starts at 1 and goes up only after a non-empty batch, so every event of one batch
        /// carries the same number.
        /// </summary>
        private int _actionNumber = 1;

        #endregion

        #region Constructors

        internal DownloadTrackerModel()
        {
            _downloadTracker = new DownloadTracker();
            _plugin = PluginManager.Instance;
            _trackingData = new List<Tuple<string, string, float>>();
        }

        #endregion

        #region Public methods

        internal void TrackLoadEvent(ExportTypeEnum exportTargetEnum)
        {
            // With nothing gathered, no event is sent and the action number stays as it is.
            if (_trackingData == null || _trackingData.Count <= 0)
            {
                _trackingData = new List<Tuple<string, string, float>>();
                return;
            }

            int size = _trackingData.Count;
            string destination = ExportTargetEnumToString(exportTargetEnum);
            // Duplicates of entry i are removed at their index j, so size shrinks and j steps back
            // to re-check the entry that moved into slot j. For (jpg, 4000x3000, 0.5) three times,
            // one event with count 3 is sent.
            for (int i = 0; i < size; i++)
            {
                int count = 1;
                for (int j = i + 1; j < size; j++)
                {
                    if (_trackingData[i].Item1 == _trackingData[j].Item1 && _trackingData[i].Item2 == _trackingData[j].Item2 && _trackingData[i].Item3 == _trackingData[j].Item3)
                    {
                        _trackingData.RemoveAt(j);
                        size--;
                        count++;
                        j--;
                    }
                }

                // One call per distinct entry, after its later duplicates have been removed from
                // the list, so count is the number of identical entries.
                _downloadTracker.ImagesExported(count,
                    _trackingData[i].Item1,
                    _trackingData[i].Item2,
                    _trackingData[i].Item3,
                    destination,
                    _actionNumber,
                    _plugin.GetPluginName());
            }

            _actionNumber++;
            _trackingData = new List<Tuple<string, string, float>>();
        }

        internal void AddTrackingData(IFullImage image)
        {
            if (image.IsSample)
            {
                return;
            }

            // The extension loses its dot, so ".jpg" becomes "jpg" and matches entries written the
            // same way.
            string ext = image.GetFileExtention().Replace(".", "");
            string size = $"{image.OriginalSize.Width}x{image.OriginalSize.Height}";
            // Rounding to two places lets amounts such as 0.499 and 0.504 both become 0.5 and
            // group together in TrackLoadEvent.
            float processValue = (float) Math.Round(image.ProcessAmount, 2);
            Tuple<string, string, float> tuple =
                new Tuple<string, string, float>(ext, size, processValue);

            _trackingData.Add(tuple);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Any export type not listed here is reported as "none".
        /// </summary>
        private string ExportTargetEnumToString(ExportTypeEnum exportTargetEnum)
        {
            switch (exportTargetEnum)
            {
                case ExportTypeEnum.Facebook:
                    return "facebook";
                case ExportTypeEnum.Twitter:
                    return "twitter";
                case ExportTypeEnum.File:
                    return "disk";
                default:
                    return "none";
            }
        }

        #endregion
    }
}
