// Stand-in for the interop declarations of the sport timer (SLGetVHLInfoNS), which is not here.
// The titling host hands the timer object to the plug-ins through ITimerUser.SetTimerObject; the
// plug-ins ask it for whichever of these interfaces it has. Times are in seconds; a currTime
// argument is the moment of the frame in DateTime ticks.
namespace SLGetVHLInfoNS
{
    public enum enumGoalkeeperUsage
    {
        None,
        Plus1_To_Own,
        Plus1_To_Guest,
        DelayedPenalty_To_Own,
        DelayedPenalty_To_Guest
    }

    public interface ISLVHLSportTime
    {
        void GetPlayTime(out uint pnPeriod, out double pfPlayTimeInSec, out int pnState);
    }

    public interface ISLVHLSportTime2
    {
        void GetPlayTimeExt(long currTime, out uint pnPeriod, out double pfPlayTimeInSec, out int pnState);
    }

    public interface ISLVHLSportTime4
    {
        void GetBackTimerInfo(out bool pbBackTimerSet, out double pfBackTimerTime);
    }

    public interface ISLVHLSportPenaltyTime
    {
        void GetPenaltyCount(out uint pnCount);
        /// <summary>pnTeamId is 1 for the own (home) team.</summary>
        void GetPenaltyTimeInfo(uint nIndex, out int pnTeamId, out int pnPlayerNumber, out double pfRestTime);
    }

    public interface ISLVHLSportPenaltyTime2
    {
        void GetPenaltyTimeInfoExt(long currTime, uint nIndex, out int pnTeamId, out int pnPlayerNumber, out double pfRestTime);
    }

    public interface ISLVHLSportAdditionTime
    {
        void IsAdditionTime(out bool pbIsAdditionTime);
        void GetAdditionTime(long currTime, out double pfAdditionTime, out double pfMaxAdditionTime);
    }

    /// <summary>Named timers ("Time", "AdditionTime", ...) of the timer console.</summary>
    public interface ISLVHLSportTimeExt
    {
        void GetTimeCount(out int pnCount);
        void GetTimeName(int nIndex, out string pstrName);
        void GetTime(int nIndex, long currTime, out double pfTime, out int pnDirection, out int pnState, out int pnType);
        void GetPeriod(out uint pnPeriod, out double pfStartTime, out double pfDuration);
        void GetTimeRange(int nIndex, out double pfMinTime, out double pfMaxTime);
    }

    public interface ISLVHLSportGoalkeeperUsage
    {
        void GetGoalkeeperUsage(out enumGoalkeeperUsage pUsage);
    }

    public interface ISLVHLSportNonStopPlayTime
    {
        void GetNonStopPlayTime(long currTime, out double pfNonStopPlayTime);
    }
}
