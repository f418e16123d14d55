/*
 * Contracts for a sequence of progress status texts, read first and then next, and for a progress
 * state given as an iteration out of a total.
 */
namespace Common.Infrastructure.Interfaces
{
    public interface IProgressStatusCollection
    {
        void SetLensCorrectionUsage(bool isUseLensCorrection);

        string GetFirstStatus();

        string GetNextStatus();

        int GetStatusCount();
    }

    public interface IProgressInfoState
    {
        int Itteration { get; }

        int Total { get; }

        void SetState(int itteration, int total);
    }
}
