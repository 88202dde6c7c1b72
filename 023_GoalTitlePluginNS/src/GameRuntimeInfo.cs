namespace GoalTitlePluginNS
{
    /// <summary>
    /// What the timer's player information last told about each player of both teams (score, fouls
    /// in the period, fouls in total), and the data versions that were read.
    /// </summary>
    public class GameRuntimeInfo
    {
        private int[,] _scores = new int[2, 0];
        private int[,] _fouls = new int[2, 0];
        private int[,] _foulsTotal = new int[2, 0];

        public uint Team1ScoresInfoVersion { get; set; }
        public uint Team2ScoresInfoVersion { get; set; }
        public uint Team1FoulsInfoVersion { get; set; }
        public uint Team2FoulsInfoVersion { get; set; }

        /// <summary>
        /// Sizes the tables for the players of one team; what they held is dropped.
        /// </summary>
        public void SetPlayersNumber(int playersNumber)
        {
            _scores = new int[2, playersNumber];
            _fouls = new int[2, playersNumber];
            _foulsTotal = new int[2, playersNumber];
        }

        private bool IsPlayer(int teamId, int playerId)
        {
            return teamId >= 0 && teamId < 2 && playerId >= 0 && playerId < _scores.GetLength(1);
        }

        /// <summary>
        /// Stores the score; true when it changed.
        /// </summary>
        private bool SetPlayerScore(int teamId, int playerId, int score)
        {
            if (!IsPlayer(teamId, playerId) || _scores[teamId, playerId] == score)
                return false;
            _scores[teamId, playerId] = score;
            return true;
        }

        /// <summary>
        /// Stores the fouls; true when they changed.
        /// </summary>
        private bool SetPlayerFoul(int teamId, int playerId, int fouls, int foulsTotal)
        {
            if (!IsPlayer(teamId, playerId) || (_fouls[teamId, playerId] == fouls && _foulsTotal[teamId, playerId] == foulsTotal))
                return false;
            _fouls[teamId, playerId] = fouls;
            _foulsTotal[teamId, playerId] = foulsTotal;
            return true;
        }

        public bool SetTeam1PlayerScore(int playerId, int score) => SetPlayerScore(0, playerId, score);
        public bool SetTeam2PlayerScore(int playerId, int score) => SetPlayerScore(1, playerId, score);
        public bool SetTeam1PlayerFoul(int playerId, int fouls, int foulsTotal) => SetPlayerFoul(0, playerId, fouls, foulsTotal);
        public bool SetTeam2PlayerFoul(int playerId, int fouls, int foulsTotal) => SetPlayerFoul(1, playerId, fouls, foulsTotal);

        /// <summary>
        /// The player's score, fouls in the period and fouls in total; zeros for an unknown player.
        /// </summary>
        public void GetPlayerInfo(int teamId, int playerId, out int score, out int fouls, out int foulsTotal)
        {
            bool known = IsPlayer(teamId, playerId);
            score = known ? _scores[teamId, playerId] : 0;
            fouls = known ? _fouls[teamId, playerId] : 0;
            foulsTotal = known ? _foulsTotal[teamId, playerId] : 0;
        }
    }
}
