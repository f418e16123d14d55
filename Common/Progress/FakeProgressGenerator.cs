/*
 * Raises ProgressStepChanged on a timer, independently of any real work. In step mode each tick
 * fires the event and counts down the remaining steps, and each interval is shortened by a random
 * amount of up to 10% of the base step; once no steps remain, the next tick stops the timer. In
 * tip mode the interval is fixed and the count never drops, so the event keeps firing until Stop
 * is called. Invalid arguments leave the instance inert, so Start and Stop do nothing.
 */
using System;
using System.Timers;

namespace Common.Progress
{
    public class FakeProgressGenerator : IDisposable
    {
        private const double StepDurationDecrementCoefficient = 0.1; // 10%
        public event Action ProgressStepChanged;

        private readonly Timer _timer = new Timer();
        private readonly bool _isInitialized;

        private int _baseStepDuration;
        private int _forcedStepDuration;
        private int _stepsCount;
        private int _remainingStepsCount;

        private static Random _random = new Random(); // just one Random instance should be used in single thread!!!

        public FakeProgressGenerator(int stepsCount, int msecDuration)
        {
            // Requires at least one step and at least 1 ms per step, so 5 steps in 4 ms is
            // rejected.
            if (msecDuration < stepsCount || stepsCount < 1)
            {
                _isInitialized = false;
                return;
            }

            _stepsCount = stepsCount;
            _remainingStepsCount = _stepsCount;
            // For example, 8 steps over 4000 ms gives 500 ms per step.
            _baseStepDuration = (int)(msecDuration / (double)stepsCount);

            _timer.Elapsed += TimerOnElapsed;
            _isInitialized = true;
        }

        // special constructor for tips
        public FakeProgressGenerator(int msecStepDuration)
        {
            if(msecStepDuration < 1)
            {
                _isInitialized = false;
                return;
            }

            _stepsCount = 1;
            _remainingStepsCount = _stepsCount;
            _forcedStepDuration = msecStepDuration;

            _timer.Elapsed += TimerOnElapsed;
            _isInitialized = true;
        }

        public void Start(bool doReset = false)
        {
            if (!_isInitialized)
                return;

            if (doReset)
            {
                _remainingStepsCount = _stepsCount;
            }

            NotifyStepChanged();
            SetTimerInterval();
            _timer.Start();
        }

        public void Stop()
        {
            if (!_isInitialized)
                return;

            _remainingStepsCount = 0;
            _timer.Stop();
        }

        private void SetTimerInterval()
        {
            // With a 500 ms base, Next(50) subtracts 0 to 49, giving an interval of 451 to 500 ms.
            int timerInterval = _forcedStepDuration > 0
                ? _forcedStepDuration
                : _baseStepDuration - _random.Next((int)Math.Floor(_baseStepDuration * StepDurationDecrementCoefficient));
            _timer.Interval = timerInterval;
        }

        private void TimerOnElapsed(object sender, EventArgs eventArgs)
        {
            if (_remainingStepsCount > 0)
            {
                // Calling Start again fires the next step and picks a fresh interval.
                Start();
            }
            else
            {
                Stop();
            }
        }

        private void NotifyStepChanged()
        {
            ProgressStepChanged?.Invoke();

            // decrease remaining count only for not forced step durations
            if (_forcedStepDuration == 0)
            {
                _remainingStepsCount--;
            }
        }

        public void Dispose()
        {
            _timer.Elapsed -= TimerOnElapsed;
            _timer.Dispose();
        }
    }
}
