/*
 * Stores an iteration count and a total for progress reporting, keeping both within valid bounds.
 */
namespace Common.ImageLogic.ImageLogics
{
    public class ProgressInfoState : Infrastructure.Interfaces.IProgressInfoState
    {
        public int Itteration { get; private set; }

        public int Total { get; private set; }

        public void SetState(int itteration, int total)
        {
            Total = total < 0 ? 0 : total;
            // Total is clamped first so the iteration can be capped by it: (7, 5) stores 5, and
            // (-3, 5) stores 0.
            Itteration = itteration < 0 ? 0 : itteration > Total ? Total : itteration;
        }
    }
}
