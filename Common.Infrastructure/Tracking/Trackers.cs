/*
 * Analytics trackers: each turns one call into a JSON post through a shared base, adding the
 * machine's hashed id, UTC time and app version.
 */
using System;
using Common.Infrastructure.Tools;

namespace Common.Tracking.Trackers
{
    using Common.Tracking.Interfaces;

    /// <summary>
    /// Posts one analytics event to the statistics host; a failure is swallowed.
    /// </summary>
    public abstract class BaseTracker
    {
        private const string StatisticEvents = "https://stats.example/app/events";

        /// <summary>
        /// Category, action and label describe the event, pluginName fills From, and appData, when
        /// given, is nested under its own name.
        /// </summary>
        protected void Send(string category, string action, string label, string pluginName, object appData = null)
        {
            // The task is discarded, so callers never wait and never see the outcome; PostRequest
            // also swallows failures. Date is UTC as fourteen digits, from year to second.
            _ = WebTool.PostRequest(StatisticEvents, new
            {
                UID = HardwareTool.GetUserHID(),
                Date = DateTime.UtcNow.ToString("yyyyMMddHHmmss"),
                Category = category,
                Action = action,
                Label = label,
                Version = AppTools.GetFullAppVersion(),
                From = pluginName,
                appData
            }.GetJsonFromObject());
        }
    }

    public class DownloadTracker : BaseTracker, IDownloadTracker
    {
        public void ImagesExported(int count, string ext, string size, float processValue, string destination, int actionNumber, string pluginName)
        {
            // The destination goes in as the label, and the count, type, size and process values
            // travel in appData.
            Send("Export image", "Export", destination, pluginName, new { count, ext, size, processValue, actionNumber });
        }
    }

    public class ErrorTracker : BaseTracker, IErrorTracker
    {
        public void SmallImageError(string caption, string pluginName)
        {
            Send("Error", "Small image", caption, pluginName);
        }
    }

    public class ActionTracker : BaseTracker, IActionTracker
    {
        public void SampleImage()
        {
            // A sample image has no source, so both the label and From are sent empty.
            Send("Load image", "Sample image", string.Empty, string.Empty);
        }

        public void PurchaseOpen(string pluginName)
        {
            Send("Purchase", "Purchase open", string.Empty, pluginName);
        }

        public void WebViewLaunchSucces(string pluginName)
        {
            Send("Activation", "Activation view launched", string.Empty, pluginName);
        }
    }
}
