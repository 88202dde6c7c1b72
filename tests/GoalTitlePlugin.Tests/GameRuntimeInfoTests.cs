/*
 * Setters of GameRuntimeInfo return true only when a stored value changes, and only for player
 * numbers accepted after SetPlayersNumber (12 is refused here). Repeating the same values returns
 * false.
 */
using GoalTitlePluginNS;
using Xunit;

// The last scorer / foul pop-up is queued only when a player's score or fouls changed.
public class GameRuntimeInfoTests
{
    [Fact]
    public void OnlyChangesOfKnownPlayersCount()
    {
        var info = new GameRuntimeInfo();
        info.SetPlayersNumber(12);

        Assert.True(info.SetTeam2PlayerScore(4, 2));
        Assert.False(info.SetTeam2PlayerScore(4, 2));
        Assert.True(info.SetTeam2PlayerFoul(4, 1, 3));
        Assert.False(info.SetTeam2PlayerFoul(4, 1, 3));
        Assert.True(info.SetTeam2PlayerFoul(4, 0, 3));
        Assert.False(info.SetTeam1PlayerScore(12, 1));

        int score, fouls, foulsTotal;
        // Team index 1 is the one set through SetTeam2. Fouls are the last value set (0), and the
        // total stays 3.
        info.GetPlayerInfo(1, 4, out score, out fouls, out foulsTotal);
        Assert.Equal((2, 0, 3), (score, fouls, foulsTotal));
        info.GetPlayerInfo(0, 4, out score, out fouls, out foulsTotal);
        Assert.Equal((0, 0, 0), (score, fouls, foulsTotal));
    }
}
