// Stand-in for the titling host's sports database library (TablesManagerNS), which is not here.
// The database is a DataSet XML file at DataBaseAddress with the tables Game (Name, Value),
// Teams (TeamID, then one column per team value) and Players (TeamID, Number, then one column per
// player value). Team ids are the host's base ids: "0" for team 1 (home), "1" for team 2 (guest).
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace TablesManagerNS
{
    public class TablesManager
    {
        public static readonly string s_databaseAddrDefault = "Database.xml";
        public static readonly string ColumtName4TeamID = "TeamID";
        static readonly string s_number = "Number";
        static readonly string s_goals = "Goals";

        public class PlayerDesc
        {
            public readonly Dictionary<string, string> KeyValueDict = new Dictionary<string, string>();

            public string Number
            {
                get { string n; return KeyValueDict.TryGetValue(s_number, out n) ? n : null; }
            }
        }

        DataSet _data;
        readonly Dictionary<string, string> _gameInfo = new Dictionary<string, string>();
        readonly List<PlayerDesc> _players = new List<PlayerDesc>();
        readonly Dictionary<string, Dictionary<string, string>> _teams = new Dictionary<string, Dictionary<string, string>>();

        public string DataBaseAddress { get; set; } = s_databaseAddrDefault;
        public bool Created => _data != null;
        public Dictionary<string, string> GameInfoDict => _gameInfo;

        public void CreateDatabaseMgr()
        {
            var data = new DataSet();
            data.ReadXml(Path.GetFullPath(DataBaseAddress));
            _data = data;
        }

        public void FreeDatabaseMgr()
        {
            _data = null;
        }

        DataTable Table(string name)
        {
            if (_data == null)
                throw new InvalidOperationException("The database is not opened.");
            return _data.Tables.Contains(name) ? _data.Tables[name] : null;
        }

        static Dictionary<string, string> Row(DataRow row)
        {
            return row.Table.Columns.Cast<DataColumn>().ToDictionary(c => c.ColumnName, c => row[c] == DBNull.Value ? "" : row[c].ToString());
        }

        /// <summary>Reads the Game table; with <paramref name="append"/> false the old values are dropped.</summary>
        public void LoadGameInfo(bool append)
        {
            if (!append)
                _gameInfo.Clear();
            var table = Table("Game");
            if (table == null)
                return;
            foreach (DataRow row in table.Rows)
                _gameInfo[row["Name"].ToString()] = row["Value"].ToString();
        }

        public void LoadPlayersInfo()
        {
            _players.Clear();
            var table = Table("Players");
            if (table != null)
                foreach (DataRow row in table.Rows)
                {
                    var player = new PlayerDesc();
                    foreach (var kvp in Row(row))
                        player.KeyValueDict[kvp.Key] = kvp.Value;
                    _players.Add(player);
                }
        }

        /// <summary>Players of each team, keyed by team id, in database order.</summary>
        public void GetPlayersWithTeamIds(Dictionary<string, List<PlayerDesc>> players)
        {
            players.Clear();
            foreach (var player in _players)
            {
                string teamId;
                if (!player.KeyValueDict.TryGetValue(ColumtName4TeamID, out teamId))
                    continue;
                List<PlayerDesc> list;
                if (!players.TryGetValue(teamId, out list))
                    players.Add(teamId, list = new List<PlayerDesc>());
                list.Add(player);
            }
        }

        /// <summary>Reads the Teams table anew from the file, as scores and statistics change during the game.</summary>
        public void LoadTeamInfo()
        {
            if (Created)
                CreateDatabaseMgr();
            _teams.Clear();
            var table = Table("Teams");
            if (table != null)
                foreach (DataRow row in table.Rows)
                {
                    var values = Row(row);
                    _teams[values[ColumtName4TeamID]] = values;
                }
        }

        /// <summary>Values of each team, keyed by team id.</summary>
        public void GetTeamsInfoWithIDs(Dictionary<string, Dictionary<string, string>> teams)
        {
            LoadTeamInfo();
            teams.Clear();
            foreach (var kvp in _teams)
                teams.Add(kvp.Key, new Dictionary<string, string>(kvp.Value));
        }

        public bool GetValue4BothTeams(string name, out string team1Value, out string team2Value)
        {
            Dictionary<string, string> team1, team2;
            team1Value = team2Value = null;
            if (!_teams.TryGetValue("0", out team1) || !_teams.TryGetValue("1", out team2))
                return false;
            return team1.TryGetValue(name, out team1Value) & team2.TryGetValue(name, out team2Value);
        }

        /// <summary>
        /// Goals of both teams as kept in the Teams table (read anew on each call), e.g. "1_0_2"
        /// for goals by period.
        /// </summary>
        public void GetTeamsGoals(out string team1Goals, out string team2Goals)
        {
            LoadTeamInfo();
            if (!GetValue4BothTeams(s_goals, out team1Goals, out team2Goals))
                team1Goals = team2Goals = "";
        }
    }
}
