// Stand-in for the RalleNiaTime COM server (the sport timer that reads the scoreboard console),
// which is not here. It holds the timer state that the DalvaVia interfaces read: two clocks that
// count down while running, mode, scores, timeouts, fouls, penalties, attack timer and players.
// The state is static, as there is one timer per machine; the operator's side sets it.
// Compiled into the DalvaVia assembly (017_DalvaVia/DalvaVia.csproj), which declares the interfaces.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace DalvaVia
{
    /// <summary>
    /// Kinds of text that IRalleNiaTimeEx.GetInfo answers.
    /// </summary>
    public enum RalleNiaInfoType
    {
        RalleNiaInfoTypeTeamAHomeName,
        RalleNiaInfoTypeTeamBGuestName,
        RalleNiaInfoTypeTimerWork,
        RalleNiaInfoTypePenaltyScore,
        RalleNiaInfoTypeTeamAScore,
        RalleNiaInfoTypeTeamBScore,
        RalleNiaInfoTypeTeamATimeouts,
        RalleNiaInfoTypeTeamBTimeouts,
        RalleNiaInfoTypeTeamAFouls,
        RalleNiaInfoTypeTeamBFouls
    }

    /// <summary>
    /// Coclass interface: <c>new RalleNiaTime()</c> creates a <see cref="RalleNiaTimeClass"/>.
    /// </summary>
    [ComImport, Guid("CAFB4B41-0FFA-49D3-99F2-BE88F102C365"), CoClass(typeof(RalleNiaTimeClass))]
    public interface RalleNiaTime : IRalleNiaTime
    {
    }

    public class RalleNiaTimeClass : RalleNiaTime, IRalleNiaTimeEx, IRalleNiaTeamInfo, IRalleNiaAttackTime, IRalleNiaPenaltyTime, IRalleNiaPlayerInfo2
    {
        /// <summary>
        /// A clock counting down to zero while it runs.
        /// </summary>
        public class Clock
        {
            readonly Stopwatch _run = new Stopwatch();
            double _seconds;

            public bool Running => _run.IsRunning && Seconds > 0;
            public double Seconds => Math.Max(0, _seconds - _run.Elapsed.TotalSeconds);

            public void Set(double seconds)
            {
                _seconds = seconds;
                _run.Reset();
            }

            public void Start() => _run.Start();

            public void Stop()
            {
                _seconds = Seconds;
                _run.Reset();
            }
        }

        public class Player
        {
            public string Number = "";
            public string Name = "";
            int _score, _foulsTotal;
            // Each change of Score or FoulsTotal is stamped with a running count, as the console
            // knows who changed last.
            public long ScoreChanged, FoulsChanged;
            public int Score { get => _score; set { _score = value; ScoreChanged = Interlocked.Increment(ref _changes); } }
            public int FoulsTotal { get => _foulsTotal; set { _foulsTotal = value; FoulsChanged = Interlocked.Increment(ref _changes); } }
            public int FoulsPeriod;
        }

        static long _changes;

        public class Penalty
        {
            public int PlayerNumber;
            public double Seconds;
        }

        // Index 0 is home (team A), 1 is guest (team B).
        public static readonly Clock PlayClock = new Clock();
        public static readonly Clock AnyClock = new Clock();
        public static uint Period = 1;
        /// <summary>First letter P(lay), I(dle), T(imeout, then H or G for the side) or S(hootout).</summary>
        public static string Mode = "I";
        public static readonly string[] Names = { "", "" };
        public static readonly int[] Score = new int[2];
        public static readonly int[] Shootout = new int[2];
        public static readonly int[] Timeouts = new int[2];
        public static readonly int[] Fouls = new int[2];
        public static readonly List<Penalty>[] Penalties = { new List<Penalty>(), new List<Penalty>() };
        public static readonly List<Player>[] Players = { new List<Player>(), new List<Player>() };
        public static readonly Clock AttackClock = new Clock();
        public static bool AttackShown;
        public static bool AttackByHome = true;

        public void GetAnyTime(out int pbPlaying, out double pfCurrentTimeInSec, out int pbIsRunning)
        {
            pbPlaying = PlayClock.Running ? 1 : 0;
            pfCurrentTimeInSec = AnyClock.Seconds;
            pbIsRunning = AnyClock.Running ? 1 : 0;
        }

        public void GetPlayTime(out uint pnPeriod, out double pfPlayTimeInSec, out int pbIsRunning)
        {
            pnPeriod = Period;
            pfPlayTimeInSec = PlayClock.Seconds;
            pbIsRunning = PlayClock.Running ? 1 : 0;
        }

        public void GetInfo(int nInfoType, out string pstrInfo)
        {
            switch ((RalleNiaInfoType)nInfoType)
            {
                case RalleNiaInfoType.RalleNiaInfoTypeTeamAHomeName: pstrInfo = Names[0]; break;
                case RalleNiaInfoType.RalleNiaInfoTypeTeamBGuestName: pstrInfo = Names[1]; break;
                case RalleNiaInfoType.RalleNiaInfoTypeTimerWork: pstrInfo = Mode; break;
                case RalleNiaInfoType.RalleNiaInfoTypePenaltyScore: pstrInfo = Shootout[0] + "_" + Shootout[1]; break;
                case RalleNiaInfoType.RalleNiaInfoTypeTeamAScore: pstrInfo = Score[0].ToString(); break;
                case RalleNiaInfoType.RalleNiaInfoTypeTeamBScore: pstrInfo = Score[1].ToString(); break;
                case RalleNiaInfoType.RalleNiaInfoTypeTeamATimeouts: pstrInfo = Timeouts[0].ToString(); break;
                case RalleNiaInfoType.RalleNiaInfoTypeTeamBTimeouts: pstrInfo = Timeouts[1].ToString(); break;
                case RalleNiaInfoType.RalleNiaInfoTypeTeamAFouls: pstrInfo = Fouls[0].ToString(); break;
                case RalleNiaInfoType.RalleNiaInfoTypeTeamBFouls: pstrInfo = Fouls[1].ToString(); break;
                default: throw new ArgumentOutOfRangeException(nameof(nInfoType));
            }
        }

        public void GetTeamScore(int bGuest, int nPeriod, out int pnScore) => pnScore = Score[bGuest];

        public void GetTeamTimeouts(int bGuest, out int pnTimeouts) => pnTimeouts = Timeouts[bGuest];

        public void GetAttackTimeInfo(out int pbIsRunning, out int pbIsShown, out int pbOwnTeam, out double pfAttackTime)
        {
            pbIsRunning = AttackClock.Running ? 1 : 0;
            pbIsShown = AttackShown ? 1 : 0;
            pbOwnTeam = AttackByHome ? 1 : 0;
            pfAttackTime = AttackClock.Seconds;
        }

        public void GetPenaltyTimeInfo(uint dwIndex, int bOwnTeam, out int pnPlayerNumber, out double pfRestPenaltyTime)
        {
            var list = Penalties[bOwnTeam != 0 ? 0 : 1];
            pnPlayerNumber = dwIndex < list.Count ? list[(int)dwIndex].PlayerNumber : 0;
            pfRestPenaltyTime = dwIndex < list.Count ? list[(int)dwIndex].Seconds : 0;
        }

        public void GetMaxNumPlayers(out int pnMaxPlayers) => pnMaxPlayers = Math.Max(Players[0].Count, Players[1].Count);

        Player Slot(int bGuest, int nPlayer) => nPlayer < Players[bGuest].Count ? Players[bGuest][nPlayer] : new Player();

        public void GetPlayerScore(int bGuest, int nPlayer, out int pnScore) => pnScore = Slot(bGuest, nPlayer).Score;

        public void GetPlayerFoulsTotal(int bGuest, int nPlayer, out int pnFouls) => pnFouls = Slot(bGuest, nPlayer).FoulsTotal;

        public void GetPlayerFoulsPeriod(int bGuest, int nPlayer, out int pnFouls) => pnFouls = Slot(bGuest, nPlayer).FoulsPeriod;

        // The version follows the data: it changes whenever a score (or foul count) changes.
        public void GetScoreInfoVersion(int bGuest, out uint pnScoreInfoVersion) =>
            pnScoreInfoVersion = Version(Players[bGuest].Select(p => p.Score));

        public void GetFoulsInfoVersion(int bGuest, out uint pnFoulsInfoVersion) =>
            pnFoulsInfoVersion = Version(Players[bGuest].Select(p => p.FoulsTotal));

        // The team's player whose count changed last (the first player where none has changed).
        static int LastChanged(int bGuest, Func<Player, long> changed)
        {
            int last = 0;
            for (int i = 1; i < Players[bGuest].Count; ++i)
                if (changed(Players[bGuest][i]) > changed(Players[bGuest][last]))
                    last = i;
            return last;
        }

        public void GetLastPlayerScore(int bGuest, out int pnPlayer, out int pnScore, out uint pnScoreInfoVersion)
        {
            pnPlayer = LastChanged(bGuest, p => p.ScoreChanged);
            pnScore = Slot(bGuest, pnPlayer).Score;
            GetScoreInfoVersion(bGuest, out pnScoreInfoVersion);
        }

        public void GetLastPlayerFoulsPeriod(int bGuest, out int pnPlayer, out int pnFouls, out uint pnFoulsInfoVersion)
        {
            pnPlayer = LastChanged(bGuest, p => p.FoulsChanged);
            pnFouls = Slot(bGuest, pnPlayer).FoulsPeriod;
            GetFoulsInfoVersion(bGuest, out pnFoulsInfoVersion);
        }

        static uint Version(IEnumerable<int> values) => values.Aggregate(1u, (v, x) => v * 31 + (uint)x + 1);

        /// <summary>
        /// Info type 0 is the player's number, 1 the name.
        /// </summary>
        public void GetPlayerInfo(int bGuest, int nPlayerIndex, int nInfoType, out string pstrInfo)
        {
            var player = Slot(bGuest, nPlayerIndex);
            pstrInfo = nInfoType == 0 ? player.Number : player.Name;
        }
    }
}
