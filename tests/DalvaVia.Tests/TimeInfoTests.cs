/*
 * Checks that TimeInfo copies the state of the static RalleNiaTimeClass timer into its own
 * properties: names, score, clock, mode, rosters and penalties. It is filled through InitNoDB, or
 * through Init with the database service running or absent. xUnit builds a new instance of the
 * class for each test, so the constructor resets the shared timer every time. Each case therefore
 * starts from a 3 to 1 score, period 2 and a running play clock set to 600.
 */
using System.IO;
using DalvaVia;
using DaltaVik;
using RalleNiaDataBase;
using Xunit;
using Timer = DalvaVia.RalleNiaTimeClass;

namespace DalvaVia.Tests
{
    public class TimeInfoTests
    {
        public TimeInfoTests()
        {
            Timer.Names[0] = "HOME";
            Timer.Names[1] = "GUEST";
            Timer.Mode = "P";
            Timer.Period = 2;
            Timer.PlayClock.Set(600);
            // The clock is started, so the first test sees IsRunning, and it allows PlayTime to
            // drop to 590 for the time that passes before it is read.
            Timer.PlayClock.Start();
            Timer.AnyClock.Set(0);
            Timer.Score[0] = 3;
            Timer.Score[1] = 1;
            Timer.Timeouts[0] = 1;
            Timer.Timeouts[1] = 0;
            Timer.Fouls[0] = 4;
            Timer.Fouls[1] = 2;
            for (int team = 0; team < 2; team++)
            {
                // Penalties and players are lists on the static timer, so they are cleared before
                // refilling; otherwise every test would add three more players.
                Timer.Penalties[team].Clear();
                Timer.Players[team].Clear();
                for (int i = 1; i <= 3; i++)
                {
                    // The number is i * 10 and the name is "P" + team + i, so team 0 gets 10/P01,
                    // 20/P02, 30/P03 and team 1 gets 10/P11, 20/P12, 30/P13.
                    Timer.Players[team].Add(new Timer.Player { Number = (i * 10).ToString(), Name = "P" + team + i });
                }
            }
            // Only list index 1 of the home team (20, P02) and index 2 of the guest team (30, P13)
            // get a value, so each per-player string below has exactly one line.
            Timer.Players[0][1].Score = 2;
            Timer.Players[1][2].FoulsTotal = 3;
        }

        [Fact]
        public void InitNoDBFillsTheSnapshotFromTheTimer()
        {
            var info = new TimeInfo();
            info.InitNoDB();
            info.UpdateNow();

            Assert.Equal(("HOME", "GUEST"), (info.HomeName, info.GuestName));
            Assert.Equal((3, 1, 1, 0, 4, 2), (info.HomeScore, info.GuestScore, info.HomeTimeout, info.GuestTimeout, info.HomeFouls, info.GuestFouls));
            Assert.Equal(2, info.Period);
            Assert.InRange(info.PlayTime, 590, 600);
            Assert.True(info.IsRunning && info.IsPlaying && !info.IsTimeout && !info.IsShootout);
            // One line per player in list order: number, tab, name, newline.
            Assert.Equal("10\tP01\n20\tP02\n30\tP03\n", info.HomePlayers);
            // The line reads 1, 2, P02: the first field matches the player's list index (1), not
            // the shirt number 20, followed by the score and the name; the guest fouls line reads
            // 2, 3, P13 in the same way.
            Assert.Equal("1\t2\tP02\n", info.HomePlayerScore);
            Assert.Equal("2\t3\tP13\n", info.GuestPlayerFouls);
        }

        [Fact]
        public void PenaltiesShowTheLongestOfAPlayerShortestFirst()
        {
            // PlayerNumber matches the 1-based roster position: 1 gives 10/P01 and 3 gives 30/P03.
            // Player 9 matches none of the three and is dropped. Player 3 has 90 and 120, and only
            // the longer 120 is kept. The lines are ordered 30 before 120.
            Timer.Penalties[0].Add(new Timer.Penalty { PlayerNumber = 3, Seconds = 90 });
            Timer.Penalties[0].Add(new Timer.Penalty { PlayerNumber = 1, Seconds = 30 });
            Timer.Penalties[0].Add(new Timer.Penalty { PlayerNumber = 3, Seconds = 120 });
            Timer.Penalties[0].Add(new Timer.Penalty { PlayerNumber = 9, Seconds = 60 });
            var info = new TimeInfo();
            info.InitNoDB();

            Assert.Equal("30\t10\tP01\n120\t30\tP03\n", info.HomePenalty);
            Assert.Equal("", info.GuestPenalty);
        }

        [Fact]
        public void TimeoutModeNamesTheSide()
        {
            // "TG" is expected to read as a timeout on the guest side, and the stopped clock as
            // not running.
            Timer.Mode = "TG";
            Timer.PlayClock.Stop();
            var info = new TimeInfo();
            info.InitNoDB();

            Assert.True(info.IsTimeout && info.IsGuestTimeout && !info.IsHomeTimeout && !info.IsPlaying && !info.IsRunning);
        }

        [Fact]
        public void ShootoutModeReadsTheShootoutScore()
        {
            Timer.Mode = "S";
            // The shootout counts are set as ints but come back from TimeInfo as strings.
            Timer.Shootout[0] = 3;
            Timer.Shootout[1] = 2;
            var info = new TimeInfo();
            info.InitNoDB();

            Assert.True(info.IsShootout);
            Assert.Equal(("3", "2"), (info.HomeShootouts, info.GuestShootouts));
        }

        [Fact]
        public void InitReadsTeamsAndRosterFromTheDataBaseService()
        {
            // The roster file is taken from the test's output folder; the host started from it is
            // what Init reads, and it is closed in finally even when an assertion fails.
            var roster = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "roster.xml");
            var host = DataBaseManager.Start(roster);
            try
            {
                // Guest roster position 2 is the player numbered 9, so the expected line is 45, 9
                // and that player's name.
                Timer.Penalties[1].Add(new Timer.Penalty { PlayerNumber = 2, Seconds = 45 });
                var info = new TimeInfo();
                info.Init("FirstName", "LastName");

                Assert.Equal(("North Falcons", "River Otters"), (info.HomeName, info.GuestName));
                Assert.Equal(@"logos\north.png", info.HomeLogo);
                Assert.Equal("7\tIvan Petrov\n11\tOleg Sokolov\n23\tPavel Orlov\n", info.HomePlayers);
                Assert.Equal("4\tAnton Belov\n9\tDenis Volkov\n", info.GuestPlayers);
                Assert.Equal("45\t9\tDenis Volkov\n", info.GuestPenalty);
                // The score still comes from the timer when the data comes from the service.
                Assert.Equal(3, info.HomeScore);
            }
            finally
            {
                host.Close();
            }
        }

        [Fact]
        public void InitWithoutTheServiceStillReadsTheTimer()
        {
            var info = new TimeInfo();
            // With no service started, Init gives empty strings for names and roster but still
            // copies the scores from the timer.
            info.Init("FirstName", "LastName");

            Assert.Equal(("", ""), (info.HomeName, info.HomePlayers));
            Assert.Equal((3, 1), (info.HomeScore, info.GuestScore));
        }
    }
}
