using SLGetVHLInfoNS;

namespace GoalTitlePluginNS
{
    /// <summary>
    /// How the penalty boxes are shown: none, one penalty (of the own or the guest team), or all
    /// penalties of both teams.
    /// </summary>
    public enum ShowPenaltyType
    {
        NoPenalty,
        OnePenalty_4Own,
        OnePenalty_4Gst,
        AllPenalty_NxN
    }

    /// <summary>
    /// The notice shown beside the score.
    /// </summary>
    public enum ShowSideInfoType
    {
        NoSideInfo,
        EmptyNet_4Own,
        EmptyNet_4Gst,
        DelayedPenalty_4Own,
        DelayedPenalty_4Gst,
        NonStopPlay
    }

    /// <summary>
    /// Penalties of both teams as read from the timer: the counts, players added by a pulled
    /// goalkeeper, and the rest times (ascending) with the players' numbers.
    /// </summary>
    public class PenaltiesInfo
    {
        /// <summary>
        /// Most penalties of one team at a time.
        /// </summary>
        public const int s_maxPenalties = 16;

        public ShowPenaltyType ShowType;
        public ShowSideInfoType SideInfoType;
        public uint OwnPenCount;
        public uint GstPenCount;
        public uint OwnPlusPlayer;
        public uint GstPlusPlayer;
        public readonly double[] OwnTeamTimes = new double[s_maxPenalties];
        public readonly double[] GstTeamTimes = new double[s_maxPenalties];
        public readonly int[] OwnTeamNumber = new int[s_maxPenalties];
        public readonly int[] GstTeamNumber = new int[s_maxPenalties];
        public enumGoalkeeperUsage GoalkeeperUsage;
    }
}
