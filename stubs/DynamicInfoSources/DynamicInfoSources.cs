// Stand-in for the titling host's dynamic value sources, which are not here. Each reads its values
// anew on Load: the sport timer's period and clock, the players' scores and fouls from the timer's
// player information, the game and team values of the database, and values from SQL queries.
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using DalvaVia;
using SLGetVHLInfoNS;
using TablesManagerNS;
using TitlePluginsInterfaces;
using TitlePluginsInterfaces.DynamicInfoSources;

namespace SLVHLInfoDynamicInfoSource
{
    /// <summary>"Period" and "Time" (mm:ss of play) of the sport timer.</summary>
    public class VHLInfoDynamicInfoSource : IDynamicInfoSource<DynamicInfo>
    {
        ISLVHLSportTime _sportTime;
        List<DynamicInfo> _infos = new List<DynamicInfo>();

        public IEnumerable<DynamicInfo> Infos => _infos;

        public void SetVHLInfoObject(ISLVHLSportTime sportTime)
        {
            _sportTime = sportTime;
        }

        public void Load()
        {
            var infos = new List<DynamicInfo>();
            var sportTime = _sportTime;
            if (sportTime != null)
            {
                uint period;
                double time;
                int state;
                sportTime.GetPlayTime(out period, out time, out state);
                var t = TimeSpan.FromSeconds(time);
                infos.Add(new DynamicInfo("Period", period.ToString()));
                infos.Add(new DynamicInfo("Time", ((int)t.TotalMinutes).ToString("00") + ":" + t.Seconds.ToString("00")));
            }
            _infos = infos;
        }
    }
}

namespace SLSportPlayerDynamicInfoSource
{
    /// <summary>
    /// "Score", "Fouls" and "FoulsTotal" of each player from the sport timer's player information
    /// (the sport timer's stand-in, created as the other programs create it); the player id is the
    /// player's button (index) on the timer console. With no players there are no values.
    /// </summary>
    public class SLSportTimeDynamicInfoSource : IDynamicInfoSource<DynamicInfo>
    {
        IRalleNiaPlayerInfo _playerInfo;
        List<DynamicInfo> _infos = new List<DynamicInfo>();

        public IEnumerable<DynamicInfo> Infos => _infos;

        public void Load()
        {
            var infos = new List<DynamicInfo>();
            try
            {
                _playerInfo = _playerInfo ?? new RalleNiaTime() as IRalleNiaPlayerInfo;
            }
            catch (Exception)
            {
                _playerInfo = null;
            }
            int max = 0;
            _playerInfo?.GetMaxNumPlayers(out max);
            for (int guest = 0; guest < 2; ++guest)
            {
                string teamId = guest == 0 ? Constants.s_team1BaseId : Constants.s_team2BaseId;
                for (int n = 0; n < max; ++n)
                {
                    int score, fouls, foulsTotal;
                    _playerInfo.GetPlayerScore(guest, n, out score);
                    _playerInfo.GetPlayerFoulsPeriod(guest, n, out fouls);
                    _playerInfo.GetPlayerFoulsTotal(guest, n, out foulsTotal);
                    infos.Add(new PlayerDynamicInfo(teamId, n.ToString(), "Score", score.ToString()));
                    infos.Add(new PlayerDynamicInfo(teamId, n.ToString(), "Fouls", fouls.ToString()));
                    infos.Add(new PlayerDynamicInfo(teamId, n.ToString(), "FoulsTotal", foulsTotal.ToString()));
                }
            }
            _infos = infos;
        }
    }
}

namespace TableManagerDynamicInfoSource
{
    /// <summary>Game and team values of the database.</summary>
    public class TableManagerDynamicInfoSource : IDynamicInfoSource<DynamicInfo>
    {
        TablesManager _tablesManager;
        List<DynamicInfo> _infos = new List<DynamicInfo>();

        public IEnumerable<DynamicInfo> Infos => _infos;

        public void SetTableManager(TablesManager tablesManager)
        {
            _tablesManager = tablesManager;
        }

        public void Load()
        {
            var infos = new List<DynamicInfo>();
            var tablesManager = _tablesManager;
            if (tablesManager != null && tablesManager.Created)
            {
                tablesManager.LoadGameInfo(false);
                infos.AddRange(tablesManager.GameInfoDict.Select(kvp => new DynamicInfo(kvp.Key, kvp.Value)));
                var teams = new Dictionary<string, Dictionary<string, string>>();
                tablesManager.GetTeamsInfoWithIDs(teams);
                foreach (var team in teams)
                    infos.AddRange(team.Value.Select(kvp => new TeamDynamicInfo(team.Key, kvp.Key, kvp.Value)));
            }
            _infos = infos;
        }
    }
}

namespace ExtSQLDynamicInfoSource
{
    /// <summary>
    /// Values from SQL queries. The configuration file reads:
    /// &lt;SQL ConnectionString="ODBC connection string"&gt;&lt;Value Name="name"&gt;SELECT ...&lt;/Value&gt;...&lt;/SQL&gt;;
    /// each value is the first column of the first row of its query.
    /// </summary>
    public class ExtSQLDynamicInfoSource : IDynamicInfoSource<DynamicInfo>
    {
        string _connectionString;
        List<KeyValuePair<string, string>> _queries = new List<KeyValuePair<string, string>>();
        List<DynamicInfo> _infos = new List<DynamicInfo>();

        public IEnumerable<DynamicInfo> Infos => _infos;

        /// <summary>Reads the configuration; an empty name turns the source off.</summary>
        public void Init4SQL(string configFile)
        {
            _infos = new List<DynamicInfo>();
            if (string.IsNullOrEmpty(configFile))
            {
                _connectionString = null;
                _queries = new List<KeyValuePair<string, string>>();
                return;
            }
            var root = XDocument.Load(configFile).Root;
            _connectionString = (string)root.Attribute("ConnectionString");
            _queries = root.Elements("Value").Select(e => new KeyValuePair<string, string>((string)e.Attribute("Name"), e.Value)).ToList();
        }

        public void Load()
        {
            var infos = new List<DynamicInfo>();
            if (!string.IsNullOrEmpty(_connectionString) && _queries.Count > 0)
                using (var connection = new OdbcConnection(_connectionString))
                {
                    connection.Open();
                    foreach (var query in _queries)
                        using (var command = new OdbcCommand(query.Value, connection))
                            infos.Add(new DynamicInfo(query.Key, Convert.ToString(command.ExecuteScalar())));
                }
            _infos = infos;
        }
    }
}
