/*
 * Supplies a fixed list of eight export statuses, which the lens correction setting does not
 * change.
 */
namespace Common.Progress
{
    public class ExportProgressStatusCollection : BaseProgressStatusCollection
    {
        /// <summary>
        /// Left empty because the export list has no lens correction step, so calling it leaves the
        /// statuses unchanged.
        /// </summary>
        public override void SetLensCorrectionUsage(bool isUseLensCorrection)
        {
        }

        protected override void InitializeStatuses()
        {
            _progressStatuses.Add("Preprocessing");
            _progressStatuses.Add("Enhancing colors");
            _progressStatuses.Add("Defining shadows");
            _progressStatuses.Add("Reducing noise");
            _progressStatuses.Add("Adjusting contrast");
            _progressStatuses.Add("Doing magic");
            _progressStatuses.Add("Detailing");
            _progressStatuses.Add("Saving");
        }
    }
}
