/*
 * Supplies the import status list: ten steps by default, or eleven when lens correction is on,
 * with the lens step placed second.
 */
namespace Common.Progress
{
    public class ImportProgressStatusCollection : BaseProgressStatusCollection
    {
        /// <summary>
        /// This is false when the base constructor first fills the list, so the initial list has no
        /// lens step.
        /// </summary>
        private bool _isUseLensCorrection;
        public override void SetLensCorrectionUsage(bool isUseLensCorrection)
        {
            _isUseLensCorrection = isUseLensCorrection;

            // reinit statuses with new lens correction use setting
            InitializeStatuses();
        }

        protected override void InitializeStatuses()
        {
            // Clearing first lets the list be rebuilt without duplicates. The base cursor is not
            // moved here, so call GetFirstStatus to restart the sequence after changing the
            // setting.
            _progressStatuses.Clear();

            _progressStatuses.Add("Analyzing Image...");
            if (_isUseLensCorrection)
            {
                _progressStatuses.Add("Lens Corrections...");
            }
            _progressStatuses.Add("Detecting Scene Objects...");
            _progressStatuses.Add("Looking for Haze...");
            _progressStatuses.Add("Looking for Skies...");
            _progressStatuses.Add("Adjusting Exposure...");
            _progressStatuses.Add("Recovering Natural Colors...");
            _progressStatuses.Add("Improving Structure...");
            _progressStatuses.Add("Improving Clarity...");
            _progressStatuses.Add("Doing some magic...");
            _progressStatuses.Add("Final touches to make it awesome...");
        }

    }
}
