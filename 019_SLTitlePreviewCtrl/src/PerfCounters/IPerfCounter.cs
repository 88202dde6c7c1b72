/*
 * Timer contract in seconds: Finish returns the time since Start or the previous Finish, which is
 * kept as LastDelta.
 */
namespace SLTitlePreviewCtrl.PerfCounters
{
    public interface IPerfCounter
    {
        double LastDelta { get; }

        void Start();

        double Finish();

        double Current { get; }

        double FromStart { get; }
    }
}
