/*
 * Wraps FakeProgressGenerator with a forecast of how long processing will take, and learns from
 * the time it measures. In step mode the forecast is the image's megapixels times a stored average
 * time per megapixel, or 500 ms per step when no average is stored. Stop divides the measured time
 * by the megapixels and folds the result into that average. In tip mode the generator ticks at a
 * fixed interval and no timing is recorded. In step mode Start must come before Stop, because Stop
 * reads the stopwatch that Start creates.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using Common.Settings;

namespace Common.Progress
{
    public class FakeProgressHelper
    {
        private const double MegapixelCoef = 0.000001;
        private const int DefaultStepDuration = 500;//msec
        private const int DefaultTipDuration = 10000;//msec

        private FakeProgressGenerator _progress;
        private Stopwatch _stopwatch;
        private Action _progressStepChanged;
        private int _forcedStepDuration;
        private double _mpx;

        public FakeProgressHelper(Size processingSize, int stepsCount, Action onProgressStepChanged)
        {
            _progressStepChanged = onProgressStepChanged;

            int processingTime = GetPrognosedProcessingTime(processingSize, stepsCount);
            _progress = new FakeProgressGenerator(stepsCount, processingTime);
        }

        // used for tips initialization
        public FakeProgressHelper(Action onTipChanged, int msecStepDuration = DefaultTipDuration)
        {
            _progressStepChanged = onTipChanged;
            _forcedStepDuration = msecStepDuration;
            _progress = new FakeProgressGenerator(msecStepDuration);
        }

        public void Start()
        {
            if (_forcedStepDuration == 0)
            {
                _stopwatch = Stopwatch.StartNew();
            }
            _progress.ProgressStepChanged += _progressStepChanged;
            _progress.Start();
        }

        public void Stop()
        {
            _progress.Stop();
            _progress.ProgressStepChanged -= _progressStepChanged;

            if (_forcedStepDuration == 0)
            {
                _stopwatch.Stop();
                // For example, 6000 ms on a 12 MP image gives 500 ms per megapixel.
                int timeMsec = (int)(_stopwatch.ElapsedMilliseconds / _mpx);
                if (SettingsWorker.Instance.AverageMegapixelProcessingTimeMsec == 0)
                {
                    SettingsWorker.Instance.AverageMegapixelProcessingTimeMsec = timeMsec;
                }
                else
                {
                    // Averaging with the stored value gives the newest run as much weight as all
                    // earlier runs combined, so 400 and 600 give 500.
                    SettingsWorker.Instance.AverageMegapixelProcessingTimeMsec =
                        (int)((SettingsWorker.Instance.AverageMegapixelProcessingTimeMsec + timeMsec) / 2.0);
                }
            }
        }

        private int GetPrognosedProcessingTime(Size processingSize, int stepsCount)
        {
            // For example, 4000 x 3000 pixels gives 12.0 megapixels.
            _mpx = processingSize.Width * processingSize.Height * MegapixelCoef;
            if (SettingsWorker.Instance.AverageMegapixelProcessingTimeMsec <= 0)
            {
                return stepsCount * DefaultStepDuration;
            }
            else
            {
                // With a 500 ms average, 12 MP forecasts 6000 ms. A forecast shorter than the step
                // count makes the generator inert.
                return (int)(_mpx * SettingsWorker.Instance.AverageMegapixelProcessingTimeMsec);
            }
        }
    }
}
