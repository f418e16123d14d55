/*
 * Checks that SettingsWorker writes its values to stng.dat under the roaming AppData "Air" folder,
 * reads them back, falls back to defaults when the file is unreadable, and reacts to an event from
 * the global aggregator. Because these tests share that file and that aggregator, the assembly
 * attribute turns off parallel runs for every test in the assembly.
 */
using System;
using System.IO;
using System.Threading;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.CommonEvents.SettingsEvents;
using Common.Settings;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Air.Tests
{
    public class SettingsTests
    {
        private static readonly string Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Air");
        private static readonly string SettingsFile = Path.Combine(Folder, "stng.dat");

        [Fact]
        public void ValueSetIsReadBackFromTheSavedFileOnAFreshMachine()
        {
            // Removing the whole folder makes the setter create both the folder and the file
            // itself.
            if (Directory.Exists(Folder))
            {
                Directory.Delete(Folder, true);
            }

            new SettingsWorker().SetColorTemperatureState(false);

            Assert.True(File.Exists(SettingsFile));
            // A second instance sees the value only through the saved file.
            Assert.False(new SettingsWorker().IsColorTemperatureEnabled());
        }

        [Fact]
        public void LensCorrectionEventChangesStateAndIsReported()
        {
            var worker = new SettingsWorker();
            bool? reported = null;
            worker.LensCorrectionChanged += value => reported = value;
            // The opposite of the current state is used, so a change shows whatever an earlier
            // test saved.
            bool wanted = !worker.IsLensCorrectionEnabled();

            // The change arrives through the event aggregator rather than through a direct call on
            // the worker.
            EventContainer.EventInstance.EventAggregator.GetEvent<AutoLensCorrectionChanged>().Publish(wanted);
            // Handled on the UI thread: the test's synchronization context stands for it.
            Assert.True(SpinWait.SpinUntil(() => reported.HasValue, 5000));

            Assert.Equal(wanted, worker.IsLensCorrectionEnabled());
            Assert.Equal(wanted, reported);
        }

        [Fact]
        public void DamagedSettingsFileGivesDefaults()
        {
            new SettingsWorker().SetSoundState(false);
            // The file is first made to exist with sound off, then overwritten with text that
            // cannot be parsed.
            File.WriteAllText(SettingsFile, "not a settings file");

            var worker = new SettingsWorker();

            // The saved "sound off" is lost: loading gives sound on, colour temperature on, lens
            // correction off and a zero average.
            Assert.True(worker.IsSoundEnabled());
            Assert.True(worker.IsColorTemperatureEnabled());
            Assert.False(worker.IsLensCorrectionEnabled());
            Assert.Equal(0, worker.AverageMegapixelProcessingTimeMsec);
        }
    }
}
