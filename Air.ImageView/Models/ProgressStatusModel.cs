/*
 * Turns progress notifications into a sequence of status texts and a started flag for the view.
 * The first ProgressStatusChanged after a reset shows the collection's first status and sets
 * _isStarted to true; later ones advance to the next status. TipChanged sends the next tip through
 * the same status output without touching the started state. ResetStatus returns to the
 * not-started state so the sequence begins again.
 */
using System;
using System.Timers;
using Common.Infrastructure;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.CommonEvents.ProgressOperationEvents;
using Common.Infrastructure.Interfaces;
using Common.Progress;
using Common.Progress.Collections;
using Prism.Events;

namespace Air.ImageView.Models
{
    /// <summary>
    /// Represents logic of progress status
    /// </summary>
    internal class ProgressStatusModel
    {
        #region Private Fields

        protected readonly IEventAggregator _eventAggregator;
        protected readonly IProgressStatusCollection _progressStatusCollection;
        /// <summary>
        /// Tips come from their own collection, kept separate from the status collection.
        /// </summary>
        private readonly TipsCollection _tipsCollection = new TipsCollection();

        private bool _isStarted;
        #endregion Private Fields

        #region Internal Events
        /// <summary>
        /// Represents Export Status 
        /// </summary>
        internal Action<string> ExportStatusChanged;

        /// <summary>
        /// Represents Progress Started 
        /// </summary>
        internal Action<bool> ProgressStartedChanged;
        #endregion Internal Events

        #region Constructor
        internal ProgressStatusModel()
        {
            _eventAggregator = EventContainer.EventInstance.EventAggregator;

            _progressStatusCollection = new ImportProgressStatusCollection();

            _eventAggregator.GetEvent<ProgressStatusChanged>().Subscribe(OnProgressInfoChanged);
            // A tip is shown where the status is.
            _eventAggregator.GetEvent<TipChanged>().Subscribe(() => RaiseExportProgressChanged(_tipsCollection.GetNextTip()));
        }
        #endregion Constructor

        #region Internal Methods
        /// <summary>
        /// Reloads status
        /// </summary>
        /// <param name="doChangeStatus">changes status</param>
        internal void ResetStatus(bool doChangeStatus = true)
        {
            _isStarted = false;
            // Subscribers see false here. With doChangeStatus true, the call below at once shows
            // the first status and raises true again, so one reset raises false and then true.
            RaiseProgressStartedChanged();

            if (doChangeStatus)
            {
                OnProgressInfoChanged();
            }
        }

        /// <summary>
        /// Sets LensCorrectionApply
        /// </summary>
        /// <param name="isLensCorrectionApply">IsLensCorrectionApply</param>
        internal void SetLensCorrectionApply(bool isLensCorrectionApply)
        {
            _progressStatusCollection.SetLensCorrectionUsage(isLensCorrectionApply);
        }

        /// <summary>
        /// Gets status count 
        /// </summary>
        /// <returns>status count</returns>
        internal int GetStatusCount()
        {
            return _progressStatusCollection.GetStatusCount();
        }
        #endregion Internal Methods

        #region Private Methods
        private void OnProgressInfoChanged()
        {
            // The status is chosen before the flag is updated: the first call after a reset takes
            // GetFirstStatus, and every later call takes GetNextStatus.
            string status = _isStarted ? _progressStatusCollection.GetNextStatus() : _progressStatusCollection.GetFirstStatus();
            if (!_isStarted)
            {
                _isStarted = true;
                // Raised only on the change from not started to started, so repeated progress
                // events do not repeat the started notice.
                RaiseProgressStartedChanged();
            }

            RaiseExportProgressChanged(status);
        }

        /// <summary>
        /// Represents Export Progress Changed event  
        /// </summary>
        private void RaiseExportProgressChanged(string status)
        {
            // Carries both progress statuses and tips, so the view shows whichever of the two
            // arrived last.
            ExportStatusChanged?.Invoke(status);
        }

        /// <summary>
        /// Represents Progress Started Changed event
        /// </summary>
        private void RaiseProgressStartedChanged()
        {
            ProgressStartedChanged?.Invoke(_isStarted);
        }
        #endregion Private Methods
    }
}
