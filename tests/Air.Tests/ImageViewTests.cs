/*
 * Drives ProgressStatusModel through events on the shared aggregator and records what its two
 * events report.
 */
using System.Collections.Generic;
using System.IO;
using Air.ImageView.Models;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.CommonEvents.ProgressOperationEvents;
using Xunit;

namespace Air.Tests
{
    public class ImageViewTests
    {
        [Fact]
        public void ProgressStartsAtFirstStatusAfterResetAndReportsStartOnce()
        {
            var model = new ProgressStatusModel();
            var statuses = new List<string>();
            var started = new List<bool>();
            model.ExportStatusChanged += statuses.Add;
            model.ProgressStartedChanged += started.Add;
            var progress = EventContainer.EventInstance.EventAggregator.GetEvent<ProgressStatusChanged>();

            // Two publishes, then a reset, then one more publish.
            progress.Publish();
            progress.Publish();
            model.ResetStatus(false);
            progress.Publish();

            // The asserts fix only the order: three statuses and three start reports across these
            // four calls, with the first status coming round again after the reset.
            Assert.Equal(new[] { "Analyzing Image...", "Detecting Scene Objects...", "Analyzing Image..." }, statuses);
            Assert.Equal(new[] { true, false, true }, started);
        }

        [Fact]
        public void ExportTipIsShownWhereTheStatusIs()
        {
            var model = new ProgressStatusModel();
            var statuses = new List<string>();
            model.ExportStatusChanged += statuses.Add;

            // One TipChanged publish is expected to give exactly one status.
            EventContainer.EventInstance.EventAggregator.GetEvent<TipChanged>().Publish();

            // Tips.txt is read from the source tree, relative to the folder
            // ProgressTests.SourceFolder gives, so the sources must sit beside the build. The
            // shown status must be one of its lines.
            var tips = File.ReadAllLines(Path.Combine(ProgressTests.SourceFolder(), "../../Common/Progress/Resources/Tips.txt"));
            Assert.Contains(Assert.Single(statuses), tips);
        }
    }
}
