/*
 * Holds an ordered list of status strings that derived classes fill, and walks through it with a
 * cursor. GetFirstStatus rewinds to the first entry, and GetNextStatus advances until it reaches
 * the last entry, then keeps returning that entry.
 */
using System.Collections.Generic;
using System.Linq;

namespace Common.Progress
{
    public abstract class BaseProgressStatusCollection : Infrastructure.Interfaces.IProgressStatusCollection
    {
        private int _currentIndex;

        protected readonly List<string> _progressStatuses;

        public abstract void SetLensCorrectionUsage(bool isUseLensCorrection);

        protected BaseProgressStatusCollection()
        {
            _progressStatuses = new List<string>();
            // This runs from the base constructor, before any derived constructor body, so a
            // derived fill cannot rely on state that body sets.
            InitializeStatuses();
        }

        public string GetFirstStatus()
        {
            _currentIndex = 0;
            // Throws if the derived class added no statuses.
            return _progressStatuses.ElementAt(_currentIndex);
        }

        public string GetNextStatus()
        {
            if (_progressStatuses.Count > _currentIndex + 1)
            {
                _currentIndex++;
            }

            return _progressStatuses.ElementAt(_currentIndex);
        }

        public int GetStatusCount()
        {
            return _progressStatuses.Count;
        }

        protected abstract void InitializeStatuses();
    }
}
