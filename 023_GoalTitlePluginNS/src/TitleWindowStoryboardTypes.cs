namespace GoalTitlePluginNS
{
    /// <summary>
    /// Storyboards of the scorebug layout: appearance, idle and disappearance of the title, goals,
    /// added time, the penalty boxes (one or two penalties for each team, and their changes),
    /// empty net, delayed penalty and non-stop play notices.
    /// </summary>
    public enum TitleWindowStoryboardTypes
    {
        Stopped,
        AppearanceSb,
        DisappearanceSb,
        IdleSb,
        Goal1Sb,
        Goal2Sb,
        AddTimeAppearance,
        AddTimeDisappearance,
        Delete1Team1,
        Delete1Team2,
        Delete2Team1,
        Delete2Team2,
        DisappearanceDelete1Team1,
        DisappearanceDelete1Team2,
        DisappearanceDelete2Team1,
        DisappearanceDelete2Team2,
        DeleteTeam1toTeam2,
        DeleteTeam2toTeam1,
        FullStrengthTeam1,
        FullStrengthTeam2,
        Team1EmptyNetAppearance,
        Team1EmptyNetDisappearance,
        Team2EmptyNetAppearance,
        Team2EmptyNetDisappearance,
        Team1DelayedPenaltyAppearance,
        Team1DelayedPenaltyDisappearance,
        Team2DelayedPenaltyAppearance,
        Team2DelayedPenaltyDisappearance,
        NonStopPlayAppearance,
        NonStopPlayDisappearance
    }

    /// <summary>
    /// Storyboards of the last player pop-up (who scored or fouled last).
    /// </summary>
    public enum TitleWindowStoryboardTypes4LP
    {
        LastPlayerNone,
        LastPlayerIdle,
        LastPlayerScore,
        LastPlayerFouls
    }

    /// <summary>
    /// A queued last player pop-up: the storyboard, the team (0 own, 1 guest) and the player's
    /// index on the timer console.
    /// </summary>
    public class QueuedStoryboard4LP
    {
        public QueuedStoryboard4LP(TitleWindowStoryboardTypes4LP sbType, int teamId, int playerId)
        {
            SbType = sbType;
            TeamId = teamId;
            PlayerId = playerId;
        }

        public TitleWindowStoryboardTypes4LP SbType { get; }
        public int TeamId { get; }
        public int PlayerId { get; }
    }
}
