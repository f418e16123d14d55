/*
 * Tests the progress pieces by what they return or report: import and export status sequences, a
 * fake generator that raises one event per step, a helper that writes per-megapixel timing into
 * the shared settings singleton, and a progress state that clamps its numbers. The helper test
 * resets that singleton before each run so the stored value it checks comes only from that run.
 */
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.IO;
using System.Threading;
using Common.ImageLogic.ImageLogics;
using Common.Progress;
using Common.Settings;
using Xunit;

namespace Air.Tests
{
    public class ProgressTests
    {
        [Fact]
        public void ImportStatusesFollowLensCorrection()
        {
            var statuses = new ImportProgressStatusCollection();
            // With lens correction off there are 10 statuses, and the first call to GetNextStatus
            // already moves past the opening status.
            Assert.Equal(10, statuses.GetStatusCount());
            Assert.Equal("Detecting Scene Objects...", statuses.GetNextStatus());

            // Turning lens correction on adds one status (10 to 11) and places "Lens
            // Corrections..." straight after "Analyzing Image...", with GetFirstStatus expected to
            // rewind the sequence.
            statuses.SetLensCorrectionUsage(true);
            Assert.Equal(11, statuses.GetStatusCount());
            Assert.Equal("Analyzing Image...", statuses.GetFirstStatus());
            Assert.Equal("Lens Corrections...", statuses.GetNextStatus());

            string last = null;
            // Twelve more calls run past the eleventh status, so the sequence must stop on its
            // last entry instead of wrapping or throwing.
            for (int i = 0; i < 12; i++)
            {
                last = statuses.GetNextStatus();
            }
            Assert.Equal("Final touches to make it awesome...", last);
            Assert.Equal(last, statuses.GetNextStatus());
        }

        [Fact]
        public void ExportStatusesIgnoreLensCorrection()
        {
            var statuses = new ExportProgressStatusCollection();
            statuses.SetLensCorrectionUsage(true);
            Assert.Equal(8, statuses.GetStatusCount());
            Assert.Equal("Preprocessing", statuses.GetFirstStatus());
        }

        [Fact]
        public void GeneratorNotifiesEachStepOnce()
        {
            int steps = 0;
            using (var generator = new FakeProgressGenerator(3, 60))
            {
                // The event may fire off the test thread, so the count is increased atomically.
                generator.ProgressStepChanged += () => Interlocked.Increment(ref steps);
                generator.Start();
                Thread.Sleep(600);
            }
            // Three steps must give exactly three notifications, none repeated after disposal.
            Assert.Equal(3, steps);
        }

        [Fact]
        public void HelperStoresFirstRunAndAveragesLaterOnes()
        {
            // A stored average of zero counts as no earlier run, so about 200 ms of work on one
            // megapixel must be stored as it is.
            SettingsWorker.Instance.AverageMegapixelProcessingTimeMsec = 0;
            var helper = new FakeProgressHelper(new Size(1000, 1000), 2, () => { });
            helper.Start();
            Thread.Sleep(200);
            helper.Stop();
            int first = SettingsWorker.Instance.AverageMegapixelProcessingTimeMsec;
            Assert.InRange(first, 190, 1000);

            // With 2000 already stored and an almost instant run, the new value is expected near
            // the mean, for example (2000 + 0) / 2 = 1000.
            SettingsWorker.Instance.AverageMegapixelProcessingTimeMsec = 2000;
            helper = new FakeProgressHelper(new Size(1000, 1000), 2, () => { });
            helper.Start();
            helper.Stop();
            Assert.InRange(SettingsWorker.Instance.AverageMegapixelProcessingTimeMsec, 1000, 1100);
        }

        [Fact]
        public void ProgressStateIsClamped()
        {
            var state = new ProgressInfoState();
            // An iteration above the total is cut to the total, and negative values are raised to
            // zero.
            state.SetState(7, 5);
            Assert.Equal(5, state.Itteration);
            state.SetState(-1, -3);
            Assert.Equal(0, state.Total);
            Assert.Equal(0, state.Itteration);
        }

        /// <summary>
        /// CallerFilePath fills in the calling source file's path at compile time, so this returns
        /// that file's folder.
        /// </summary>
        internal static string SourceFolder([CallerFilePath] string source = null)
        {
            return Path.GetDirectoryName(source);
        }
    }
}
