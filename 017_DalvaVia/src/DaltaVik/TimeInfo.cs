/*
 * Reads the state of a game clock and scoreboard from the object created from
 * DalvaVia.RalleNiaTime, queried through several COM interfaces, and exposes it as read-only
 * properties, mostly as tab-separated text ready for display. Init or InitNoDB must run first:
 * InitLocal can read team names, logos and rosters from a WCF database service, then creates the
 * informer object that every later call reads from. Without the database it takes names and a
 * numbered roster from the informer instead. UpdateNow then refreshes times, play state, scores,
 * timeouts, fouls, attack time, penalties and per-player score and foul lists through UpdateInfo.
 * The two roster lists are shared by all these steps and supply the number and name printed next
 * to penalties, scores and fouls. Failures from the service or the informer are caught, and most
 * are written to Trace.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DaltaVik
{
    public class TimeInfo
    {
        public  string HomeName { get; private set; } = "";
        public  string GuestName { get; private set; } = "";
        public  string HomeLogo { get; private set; } = "";
        public  string GuestLogo { get; private set; } = "";
        public  string HomePlayers { get; private set; } = "";
        public  string GuestPlayers { get; private set; } = "";
        public  string HomePenalty { get; private set; } = "";
        public  string GuestPenalty { get; private set; } = "";
        /// <summary>
        /// Five spaces is the same blank value UpdateInfo writes back whenever no shootout score
        /// could be read.
        /// </summary>
        public  string HomeShootouts { get; private set; } = "     ";
        public  string GuestShootouts { get; private set; } = "     ";
        /// <summary>
        /// Stays true until the attack-time interface reports a team.
        /// </summary>
        public bool   IsAtackByHome { get; private set; } = true;

        /// <summary>
        /// One roster entry. Id is the shirt number as text, taken from the database Number column
        /// or from the informer, or index plus one when none is readable. Name is the display name
        /// and may be empty.
        /// </summary>
        private class PlayerInfo
        {
            public string Id { get; set; } = "0";
            public string Name { get; set; } = "";
        }

        /// <summary>
        /// Position i in each list is used as player index i in the per-player score and foul text,
        /// and as player number i + 1 for penalties. The order therefore has to match the
        /// informer's player indexes.
        /// </summary>
        List<PlayerInfo> _homePlayersInfo = new List<PlayerInfo>();
        List<PlayerInfo> _guestPlayersInfo = new List<PlayerInfo>();

        /// <summary>
        /// Text built by UpdatePlayerScore as lines of "index, score, name". It is rebuilt only
        /// when the informer reports a new score version.
        /// </summary>
        private string _homePlayerScore = "";
        public  string HomePlayerScore => _homePlayerScore;

        private string _guestPlayerScore = "";
        public  string GuestPlayerScore => _guestPlayerScore;

        /// <summary>
        /// Same layout as the score text, but with total fouls, rebuilt by UpdatePlayerFouls on a
        /// new fouls version.
        /// </summary>
        private string _homePlayerFouls = "";
        public  string HomePlayerFouls => _homePlayerFouls;

        private string _guestPlayerFouls = "";
        public  string GuestPlayerFouls => _guestPlayerFouls;

        /// <summary>
        /// Endpoint of the database service that InitLocal opens only when database names are in
        /// use.
        /// </summary>
        const string _cRalleNiaDataBaseURI = "net.tcp://localhost:4765/RalleNiaDataBase/";
        const string _cTeamNameColumn = "Name";
        const string _cTeamLogoColumn = "Logo";
        /// <summary>
        /// Players are matched to a team by this column. The team ids themselves come from the
        /// first column of the Teams rows, not from a named column.
        /// </summary>
        const string _cTeamIDColumn = "TeamID";
        const string _cPlayerNumberColumn = "Number";

        /// <summary>
        /// Starts one second in the past so the first UpdateInfo without a database polls names at
        /// once. After that it is pushed three seconds ahead, so names are polled at most every
        /// three seconds.
        /// </summary>
        DateTime _nextUpdateTime = DateTime.UtcNow.AddSeconds(-1);

        /// <summary>
        /// All four versions start at 0. If the informer also reports 0 at first, the matching text
        /// stays empty until the version changes.
        /// </summary>
        uint _nLastHomeScoreVersion;
        uint _nLastGuestScoreVersion;
        uint _nLastHomeFoulsVersion;
        uint _nLastGuestFoulsVersion;

        /// <summary>
        /// Assigned only in InitLocal. Calling UpdateNow before Init reaches _informer.GetAnyTime
        /// on null; the resulting exception is caught and traced by UpdateNow.
        /// </summary>
        DalvaVia.IRalleNiaTime _informer;
        /// <summary>
        /// True when team and player names came from the database, which turns off name polling
        /// from the informer in UpdateInfo.
        /// </summary>
        bool                        _useSportDB;

        public int HomeScore { get; private set; }
        public int GuestScore { get; private set; }

        public int HomeTimeout { get; private set; }
        public int GuestTimeout { get; private set; }

        public int HomeFouls { get; private set; }
        public int GuestFouls { get; private set; }

        public int Period { get; private set; }
        public double AnyTime { get; private set; }
        public double PlayTime { get; private set; }
        /// <summary>
        /// Set from the clockRef2 value of GetPlayTime, not from the running flag of GetAnyTime.
        /// </summary>
        public bool IsRunning { get; private set; }
        public bool IsPlaying { get; private set; }
        public bool IsTimeout { get; private set; }
        public bool IsHomeTimeout { get; private set; }
        public bool IsGuestTimeout { get; private set; }
        public bool IsShootout { get; private set; }

        public bool ShowAtackTimer { get; private set; }
        /// <summary>
        /// Negative values from the informer are clamped to 0.
        /// </summary>
        public double AtackTime { get; private set; }

        
        /// <summary>
        /// name1 also serves as the Players column read as each player's name, and name2, when not
        /// empty, as a second column appended after a space. For example, with name1 "First" and
        /// name2 "Last", a row gives "First Last".
        /// </summary>
        public void Init(string name1, string name2)
        {
            bool bUseDB = !string.IsNullOrEmpty(name1); //  если имя не пустое используем имена из БД (даже если кнопку сказали use Players from Terminal)

            InitLocal(bUseDB, name1, name2);
        }

        /// <summary>
        /// Names and the roster come only from the informer, never from the database.
        /// </summary>
        public void InitNoDB()
        {
            InitLocal(false, "", "");
        }

        /// <summary>
        /// Any exception from UpdateInfo is traced here. Properties keep the values UpdateInfo had
        /// set before the throw.
        /// </summary>
        public void UpdateNow()
        {
            try
            {
                UpdateInfo();
            }
            catch 
            {
                System.Diagnostics.Trace.WriteLine("RalleNiaTimer4Script::UpdateNow() : Error on UpdateInfo");
            }
        }

        /// <summary>
        /// Order matters. The database read fills names and rosters, then the informer is created,
        /// its interfaces are traced, and, without the database, names and an empty-named roster
        /// are taken from it. The first UpdateInfo call then fills those names in.
        /// </summary>
        private void InitLocal(bool useDB, string name1, string name2)
        {
            _useSportDB = useDB;

            if (useDB)
            {
                try
                {
                    var address = new Uri(_cRalleNiaDataBaseURI);
                    // The 1,000,000 limits on string content, received message and buffer size let
                    // the large XML results of whole-table SELECT commands pass the binding.
                    var faultedChannelFactory =
                        new System.ServiceModel.ChannelFactory<FensaZo.IDataBaseManager>(
                                        new System.ServiceModel.NetTcpBinding
                                        {
                                            ReaderQuotas = { MaxStringContentLength = 1000000 },
                                            MaxReceivedMessageSize = 1000000, MaxBufferSize = 1000000
                                        },
                                        new System.ServiceModel.EndpointAddress(address)
                                        );

                    faultedChannelFactory.Open();

                    var dateBaseManager = faultedChannelFactory.CreateChannel();

                    // Fallback ids used when the Teams result holds no table. LoadTeamInfo
                    // overwrites them otherwise.
                    int teamIDHome =  0;
                    int teamIDGuest = 1;
                    // The service returns the result as XML text, which is loaded into a DataSet.
                    // Only its first table is used.
                    string teamsTextRes = dateBaseManager.executeSelectCommand("SELECT * FROM Teams");
                    var teamTable = new System.Data.DataSet();
                    teamTable.ReadXml(new StringReader(teamsTextRes));
                    if (teamTable.Tables.Count > 0)
                    {
                        LoadTeamInfo(teamTable.Tables[0], out teamIDHome, out teamIDGuest);
                    }

                    string playersTextRes = dateBaseManager.executeSelectCommand("SELECT * FROM Players");
                    var playersTable = new System.Data.DataSet();
                    playersTable.ReadXml(new StringReader(playersTextRes));
                    if (playersTable.Tables.Count > 0)
                    {
                        // Cleared before loading so a repeated Init does not append a second copy.
                        // If the Players result has no table, the lists keep their earlier
                        // contents.
                        _homePlayersInfo.Clear();
                        _guestPlayersInfo.Clear();

                        string homePlayersAsText;
                        // Both calls filter the same table, once by the home team id and once by
                        // the guest team id.
                        LoadPlayerInfo(playersTable.Tables[0], teamIDHome, name1, name2, out homePlayersAsText, ref _homePlayersInfo);

                        string guestPlayersAsText;
                        LoadPlayerInfo(playersTable.Tables[0], teamIDGuest, name1, name2, out guestPlayersAsText, ref _guestPlayersInfo);

                        HomePlayers = homePlayersAsText;
                        GuestPlayers = guestPlayersAsText;
                    }


                    // The channel is closed before its factory. CloseCommunicationObject picks
                    // Close or Abort by state.
                    CloseCommunicationObject(dateBaseManager as System.ServiceModel.ICommunicationObject);
                    CloseCommunicationObject(faultedChannelFactory);
                }
                catch
                {
                    System.Diagnostics.Trace.WriteLine("RalleNiaTimer4Script::Init() : Error on data base reading & parsing");
                }
            }

            _informer = new DalvaVia.RalleNiaTime();

            // Diagnostics only. It traces per-player numbers and changes no state.
            PrintPlayerFoulsAndScore();

            // Collects the names of the interfaces the informer does not implement, so an empty
            // string means all five listed interfaces are present. IRalleNiaPlayerInfo2 is not
            // checked here; InitNamesFromTablo traces its absence.
            string strErr = "";
            if (_informer == null)
            {
                strErr += " Object RalleNiaTime !!!";
            }
            else
            {
                var ex = _informer as DalvaVia.IRalleNiaTimeEx;
                if (ex == null)
                {
                    strErr += " IRalleNiaTimeEx";
                }

                var at = _informer as DalvaVia.IRalleNiaAttackTime;
                if (at == null)
                {
                    strErr += " IRalleNiaAttackTime";
                }

                var ti = _informer as DalvaVia.IRalleNiaTeamInfo;
                if (ti == null)
                {
                    strErr += " IRalleNiaTeamInfo";
                }

                var pe = _informer as DalvaVia.IRalleNiaPenaltyTime;
                if (pe == null)
                {
                    strErr += " IRalleNiaPenaltyTime";
                }

                var pl = _informer as DalvaVia.IRalleNiaPlayerInfo;
                if (pl == null)
                {
                    strErr += " IRalleNiaPlayerInfo";
                }


            }

            if (strErr == "")
            {
                System.Diagnostics.Trace.WriteLine("RalleNiaTimer4Script::Init() All RIGHT !!!!!");
            }
            else
            {
                System.Diagnostics.Trace.WriteLine("RalleNiaTimer4Script::Init() ERROR - No interfaces:" + strErr);
            }

            if (!_useSportDB)
            {
                InitNamesFromTablo();
                // InitNamesFromTablo has just built rosters with empty names. Resetting the time
                // makes the UpdateInfo below call UpdateNamesFromTablo at once, which fills those
                // entries from GetPlayerInfo.
                _nextUpdateTime = DateTime.UtcNow.AddSeconds(-1);
            }

            try
            {
                UpdateInfo();
            }
            catch
            {
                System.Diagnostics.Trace.WriteLine("RalleNiaTimer4Script::Init() : Error on UpdateInfo");
            }

            if (!_useSportDB)
            {
                System.Diagnostics.Trace.WriteLine("RalleNiaTimer4Script::Init HomePlayers: " + HomePlayers);
                System.Diagnostics.Trace.WriteLine("RalleNiaTimer4Script::Init GuestPlayers: " + GuestPlayers);
            }
        }

        /// <summary>
        /// Needs Name and Logo columns and at least two rows. Row 0 is home and row 1 is guest.
        /// Each team id is parsed from the row's first column, and 0 is used if it is not an
        /// integer: rows (5, "A", …) and (7, "B", …) give ids 5 and 7. Otherwise ids become 0 and
        /// 1, names become "NONE" and logos are cleared. The returned flag is not read by
        /// InitLocal.
        /// </summary>
        bool LoadTeamInfo(System.Data.DataTable table, out int idHomeTeam, out int idGuestTeam)
        {
            if (table.Columns.Contains(_cTeamNameColumn) && table.Columns.Contains(_cTeamLogoColumn) &&
                table.Rows.Count >= 2)
            {
                var rowHome = table.Rows[0];
                var rowGuest = table.Rows[1];

                if (!System.Int32.TryParse(rowHome.ItemArray[0].ToString(), out idHomeTeam))
                {
                    idHomeTeam = 0;
                }
                if (!System.Int32.TryParse(rowGuest.ItemArray[0].ToString(), out idGuestTeam))
                {
                    idGuestTeam = 0;
                }

                HomeName = Convert.ToString(rowHome[_cTeamNameColumn]);
                GuestName = Convert.ToString(rowGuest[_cTeamNameColumn]);
                HomeLogo = Convert.ToString(rowHome[_cTeamLogoColumn]);
                GuestLogo = Convert.ToString(rowGuest[_cTeamLogoColumn]);
                return true;
            }
            else
            {
                idHomeTeam = 0;
                idGuestTeam = 1;
                HomeName = "NONE";
                GuestName = "NONE";
                HomeLogo = "";
                GuestLogo = "";
                return false;
            }
        }

        /// <summary>
        /// Returns false with empty text, leaving the list untouched, if the TeamID, Number or
        /// name1 column is missing, or if name2 is given but missing. Rows whose team id or number
        /// does not parse as an integer, or whose team differs, are skipped. Each kept row adds
        /// "Number\tName\n" and an entry in table order. For example, Number 10 with names "A" and
        /// "B" gives "10\tA B\n".
        /// </summary>
        bool LoadPlayerInfo(System.Data.DataTable table, int teamID, string name1, string name2, out string playersAsText, ref List<PlayerInfo> players)
        {
            playersAsText = "";

            if (!table.Columns.Contains(_cTeamIDColumn))
            {
                System.Diagnostics.Trace.WriteLine("Player Info ERROR - there is no column TeamID");
                return false;
            }

            if (!table.Columns.Contains(_cPlayerNumberColumn))
            {
                System.Diagnostics.Trace.WriteLine("Player Info ERROR - there is no column Number");
                return false;
            }

            if (!table.Columns.Contains(name1))
            {
                System.Diagnostics.Trace.WriteLine("Player Info ERROR - there is no column " + name1);
                return false;
            }

            if (!String.IsNullOrEmpty(name2) && !table.Columns.Contains(name2))
            {
                System.Diagnostics.Trace.WriteLine("Player Info ERROR - there is no column " + name2);
                return false;
            }

            foreach (System.Data.DataRow item in table.Rows)
            {
                int nTeamID = -1;
                int nPlayerNumber = 0;

                string strTeamID = Convert.ToString(item[_cTeamIDColumn]);
                string strPlayerNumber = Convert.ToString(item[_cPlayerNumberColumn]);
                if (Int32.TryParse(strTeamID, out nTeamID)
                 && Int32.TryParse(strPlayerNumber, out nPlayerNumber)
                 && teamID == nTeamID)
                {
                    string strName = Convert.ToString(item[name1]);
                    if (!String.IsNullOrEmpty(name2))
                    {
                        strName += " " + Convert.ToString(item[name2]);
                    }

                    playersAsText += strPlayerNumber + "\t" + strName + "\n";
                    players.Add(new PlayerInfo { Id = strPlayerNumber, Name = strName });
                }
            }

            return true;
        }

        /// <summary>
        /// Close is used for Created, Opening, Opened and Closing. Any other state, such as Faulted
        /// or Closed, is aborted instead. Null is accepted because the cast of the channel at the
        /// call site may yield null.
        /// </summary>
        static void CloseCommunicationObject(System.ServiceModel.ICommunicationObject obj)
        {
            if (obj == null)
            {
                return;
            }
            var state = obj.State;
            switch (state)
            {
                case System.ServiceModel.CommunicationState.Created:
                case System.ServiceModel.CommunicationState.Opening:
                case System.ServiceModel.CommunicationState.Opened:
                case System.ServiceModel.CommunicationState.Closing:
                    obj.Close();
                    break;
                default:
                    obj.Abort();
                    break;

            }
        }

        /// <summary>
        /// Reads both team names, then builds both rosters with GetMaxNumPlayers entries numbered
        /// from 1, all with empty names. With 3 players, both HomePlayers and GuestPlayers become
        /// "1\t\n2\t\n3\t\n". Exceptions while reading names are swallowed without a trace.
        /// </summary>
        void InitNamesFromTablo()
        {
            try
            {
                var infExTablo = _informer as DalvaVia.IRalleNiaTimeEx;
                if (infExTablo != null)
                {
                    string strHome = "";
                    // The name-reading code below assigns only on change, but the result is the
                    // same as a plain assignment.
                    infExTablo.GetInfo((int)DalvaVia.RalleNiaInfoType.RalleNiaInfoTypeTeamAHomeName, out strHome);

                    string strGuest = "";
                    infExTablo.GetInfo((int)DalvaVia.RalleNiaInfoType.RalleNiaInfoTypeTeamBGuestName, out strGuest);

                    HomeName = strHome;
                    GuestName = strGuest;
                }
                
            }
            catch
            {
            }

            try
            {
                var infPlayers = _informer as DalvaVia.IRalleNiaPlayerInfo2;
                if (infPlayers != null)
                {
                    {
                        {
                            int n = 0;
                            infPlayers.GetMaxNumPlayers(out n);
                            _homePlayersInfo.Clear();
                            _guestPlayersInfo.Clear();

                            HomePlayers = "";
                            GuestPlayers = "";

                            for (int i = 0; i < n; i++)
                            {
                                const string emptyName = "";

                                int number = i + 1;
                                string id = number.ToString();
                                _homePlayersInfo.Add(new PlayerInfo { Id = id, Name = emptyName });
                                _guestPlayersInfo.Add(new PlayerInfo { Id = id, Name = emptyName });

                                HomePlayers = HomePlayers + id + "\t\n";
                            }
                            GuestPlayers = HomePlayers;
                        }
                    }
                }
                else
                {
                    System.Diagnostics.Trace.WriteLine("RalleNiaTimer4Script::InitNamesFromTablo() - No interface IRalleNiaPlayerInfo2 !!!");
                }
            }
            catch
            {
                System.Diagnostics.Trace.WriteLine("RalleNiaTimer4Script::InitNamesFromTablo() : Exception on IRalleNiaPlayerInfo2.GetMaxNumPlayers()");
            }
        }

        /// <summary>
        /// Called from UpdateInfo at most every three seconds when no database is used. Player text
        /// is replaced only when UpdatePlayersFromTablo reports a change, so unchanged rosters keep
        /// their previous text.
        /// </summary>
        void UpdateNamesFromTablo()
        {
            try
            {
                var infExTablo = _informer as DalvaVia.IRalleNiaTimeEx;
                if (infExTablo != null)
                {
                    string strHome = "";
                    infExTablo.GetInfo((int)DalvaVia.RalleNiaInfoType.RalleNiaInfoTypeTeamAHomeName, out strHome);

                    string strGuest = "";
                    infExTablo.GetInfo((int)DalvaVia.RalleNiaInfoType.RalleNiaInfoTypeTeamBGuestName, out strGuest);

                    if (HomeName != strHome)
                    {
                        HomeName = strHome;
                    }

                    if (GuestName != strGuest)
                    {
                        GuestName = strGuest;
                    }
                }
            }
            catch
            {
            }

            try
            {
                string strHomePlayers;
                // The first argument is the team flag: 0 for home and 1 for guest.
                if (UpdatePlayersFromTablo(0, out strHomePlayers, ref _homePlayersInfo))
                {
                    HomePlayers = strHomePlayers;
                }

                string strGuestPlayers;
                if (UpdatePlayersFromTablo(1, out strGuestPlayers, ref _guestPlayersInfo))
                {
                    GuestPlayers = strGuestPlayers;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Only updates entries that already exist, so the roster length comes from
        /// InitNamesFromTablo. For each index, info type 0 gives the number and info type 1 gives
        /// the name. A number that does not parse becomes index plus one, so index 4 gives "5".
        /// Returns true if any entry changed. After an exception part way through, it returns the
        /// flag and the text reached so far.
        /// </summary>
        bool UpdatePlayersFromTablo(int bGuest, out string playersAsText, ref List<PlayerInfo> players)
        {
            bool bNewNames = false;

            playersAsText = "";
            try
            {
                var askedPlayerInfo = _informer as DalvaVia.IRalleNiaPlayerInfo2;
                if (askedPlayerInfo != null)
                {
                    for (int i = 0; i < players.Count; i++)
                    {
                        string id;
                        askedPlayerInfo.GetPlayerInfo(bGuest, i, 0, out id);

                        string name;
                        askedPlayerInfo.GetPlayerInfo(bGuest, i, 1, out name);

                        int n;
                        if (!Int32.TryParse(id, out n))
                        {
                            n = i+1;
                            id = n.ToString();
                        }

                        if (players[i].Id != id || players[i].Name != name)
                        {
                            players[i].Id = id;
                            players[i].Name = name;
                            bNewNames = true;
                        }

                        playersAsText += id + "\t" + name + "\n";
                    }
                }
            }
            catch
            {
                System.Diagnostics.Trace.WriteLine("RalleNiaTimer4Script::UpdatePlayersFromTablo() : Exception on IRalleNiaPlayerInfo2.GetPlayerInfo()");
            }

            return bNewNames;
        }

        /// <summary>
        /// Runs the whole refresh in a fixed order: names, clocks, play state, shootout score, team
        /// scores and timeouts, team fouls, attack time, penalties, and per-player score and fouls.
        /// The clock calls are outside any try, so their exceptions reach the caller.
        /// </summary>
        void UpdateInfo()
        {
            if (!_useSportDB)
            {
                if (DateTime.UtcNow > _nextUpdateTime)
                {
                    UpdateNamesFromTablo();
                    _nextUpdateTime = DateTime.UtcNow.AddSeconds(3);
                }
            }

            int bIsRunning;
            double timeToZero;
            int   clockRef;
            _informer.GetAnyTime(out bIsRunning, out timeToZero, out clockRef);

            uint   gamePeriod;
            double timeLeftInPeriod;
            int clockRef2;
            _informer.GetPlayTime(out gamePeriod, out timeLeftInPeriod, out clockRef2);

            Period = (int) gamePeriod;
            PlayTime = timeLeftInPeriod;

            AnyTime = timeToZero;
            IsRunning = (clockRef2 != 0);

            // Records whether the timer-work text from IRalleNiaTimeEx decided the play state. If
            // not, the clock-based fallback further down decides it.
            bool bDone = false;
            try
            {
                var tex = _informer as DalvaVia.IRalleNiaTimeEx;
                if (tex != null)
                {
                    string strWork;
                    tex.GetInfo((int)DalvaVia.RalleNiaInfoType.RalleNiaInfoTypeTimerWork, out strWork);

                    if (strWork[0] == 'P' || strWork[0] == 'O' || strWork[0] == 'p' || strWork[0] == 'o')
                    {
                        bDone = true;
                        IsPlaying = true;
                        IsTimeout = false;
                        IsShootout = false;
                    }
                    else if (strWork[0] == 'I' || strWork[0] == 'i')
                    {
                        bDone = true;
                        IsPlaying = false;
                        IsTimeout = false;
                        IsShootout = false;
                    }
                    else if (strWork[0] == 'T' || strWork[0] == 't')
                    {
                        bDone = true;
                        IsPlaying = false;
                        IsTimeout = true;
                        IsHomeTimeout = (strWork[1] == 'H' || strWork[1] == 'h');
                        IsGuestTimeout = (strWork[1] == 'G' || strWork[1] == 'g');
                        IsShootout = false;
                    }
                    else if (strWork[0] == 'S' || strWork[0] == 's')
                    {
                        bDone = true;
                        IsPlaying = false;
                        IsTimeout = false;
                        IsShootout = true;
                    }

                    // Shootout text is split on '_' into home and guest parts, so "3_2" gives "3"
                    // and "2". Without a '_', reading the second part throws and the blank
                    // five-space values are restored.
                    bool bOK = false;
                    if (IsShootout)
                    {
                        try
                        {
                            string strScore;
                            tex.GetInfo((int)DalvaVia.RalleNiaInfoType.RalleNiaInfoTypePenaltyScore, out strScore);

                            string[] shootouts = strScore.Split('_');
                            HomeShootouts = shootouts[0];
                            GuestShootouts = shootouts[1];

                            bOK = true;
                        }
                        catch
                        {
                        }
                    }

                    if (!bOK)
                    {
                        HomeShootouts = "     ";
                        GuestShootouts = "     ";
                    }
                }
            }
            catch
            {
                // ignored
            }

            // Fallback rule. If the play clock reference is nonzero, the game is playing.
            // Otherwise, if the any-time value is above 0.002 and differs from the period time by
            // more than 0.002, it is not playing; anything else counts as playing. Example: 300.0
            // left in the period and 45.0 on the any-time clock gives not playing, while 300.0 and
            // 300.0 gives playing.
            if (!bDone)
            {
                IsTimeout = false;
                IsShootout = false;
                if (clockRef2 != 0)
                {
                    IsPlaying = true;
                }
                else if (timeToZero > 0.002 && Math.Abs(timeLeftInPeriod - timeToZero) > 0.002)
                {
                    IsPlaying = false;
                }
                else
                {
                    IsPlaying = true;
                }
            }

            // The team timeout flags are set only in the T branch. These checks clear them
            // whenever no timeout is in progress, including after the fallback.
            if (IsHomeTimeout && !IsTimeout)
            {
                IsHomeTimeout = false;
            }

            if (IsGuestTimeout && !IsTimeout)
            {
                IsGuestTimeout = false;
            }

            // Reused to record whether IRalleNiaTimeEx answered all four score and timeout queries
            // without an exception. Text that fails to parse keeps the old value but still counts
            // as answered.
            bDone = false;
            try
            {
                var tex = _informer as DalvaVia.IRalleNiaTimeEx;
                if (tex != null)
                {
                    string strScore;
                    tex.GetInfo((int)DalvaVia.RalleNiaInfoType.RalleNiaInfoTypeTeamAScore, out strScore);
                    int nScore;
                    if (Int32.TryParse(strScore, out nScore))
                    {
                        HomeScore = nScore;
                    }

                    tex.GetInfo((int)DalvaVia.RalleNiaInfoType.RalleNiaInfoTypeTeamBScore, out strScore);
                    int nScore2;
                    if (Int32.TryParse(strScore, out nScore2))
                    {
                        GuestScore = nScore2;
                    }

                    string strTimeouts;
                    tex.GetInfo((int)DalvaVia.RalleNiaInfoType.RalleNiaInfoTypeTeamATimeouts, out strTimeouts);
                    int nTimeouts;
                    if (Int32.TryParse(strTimeouts, out nTimeouts))
                    {
                        HomeTimeout = nTimeouts;
                    }

                    tex.GetInfo((int)DalvaVia.RalleNiaInfoType.RalleNiaInfoTypeTeamBTimeouts, out strTimeouts);
                    int nTimeouts2;
                    if (Int32.TryParse(strTimeouts, out nTimeouts2))
                    {
                        GuestTimeout = nTimeouts2;
                    }

                    bDone = true;
                }
            }
            catch
            {
                // ignored
            }

            if (!bDone)
            {
                var infTeam = _informer as DalvaVia.IRalleNiaTeamInfo;
                if (infTeam != null)
                {
                    int teamScoreGame;
                    // The first argument selects the team, 0 for home and 1 for guest, as in
                    // GetTeamTimeouts.
                    infTeam.GetTeamScore(0, 0, out teamScoreGame);

                    int teamScore2Game;
                    infTeam.GetTeamScore(1, 0, out teamScore2Game);

                    int homeTimeouts;
                    infTeam.GetTeamTimeouts(0, out homeTimeouts);

                    int guestTimeouts;
                    infTeam.GetTeamTimeouts(1, out guestTimeouts);

                    HomeScore = teamScoreGame;
                    GuestScore = teamScore2Game;
                    HomeTimeout = homeTimeouts;
                    GuestTimeout = guestTimeouts;
                }
            }

            // Team fouls come only from IRalleNiaTimeEx and have no fallback, so they keep their
            // last values if it is missing.
            try
            {
                var tex = _informer as DalvaVia.IRalleNiaTimeEx;
                if (tex != null)
                {
                    string strFouls;
                    tex.GetInfo((int)DalvaVia.RalleNiaInfoType.RalleNiaInfoTypeTeamAFouls, out strFouls);

                    int nFouls;
                    if (Int32.TryParse(strFouls, out nFouls))
                    {
                        HomeFouls = nFouls;
                    }

                    tex.GetInfo((int)DalvaVia.RalleNiaInfoType.RalleNiaInfoTypeTeamBFouls, out strFouls);

                    int nFouls2;
                    if (Int32.TryParse(strFouls, out nFouls2))
                    {
                        GuestFouls = nFouls2;
                    }
                }
            }
            catch
            {
                // ignored
            }

            var infoAtack = _informer as DalvaVia.IRalleNiaAttackTime;
            if (infoAtack != null)
            {
                int xpIsRunning = 0;
                int xpIsShown = 0;
                int xpOwnTeam = 0;
                double xpfAttackTime = 0;
                infoAtack.GetAttackTimeInfo(out xpIsRunning, out xpIsShown, out xpOwnTeam, out xpfAttackTime);


                AtackTime = xpfAttackTime < 0 ? 0 : xpfAttackTime;
                ShowAtackTimer = xpIsShown != 0;
                // A nonzero owning-team value is read as the home team.
                IsAtackByHome = (xpOwnTeam != 0);
            }

            // Reads six penalty slots per team. bOwnTeam 1 fills the home list and 0 fills the
            // guest list. Only positive remaining time counts. When a roster exists, the player
            // number must be between 1 and its length; with an empty roster any number is kept.
            // When one player holds several slots, the largest remaining time is kept. An
            // exception stops the loop but keeps what was collected.
            List<PenaltyInfo> penaltiesHome = new List<PenaltyInfo>();
            List<PenaltyInfo> penaltiesGuest = new List<PenaltyInfo>();
            var infPenalty = _informer as DalvaVia.IRalleNiaPenaltyTime;
            if (infPenalty != null)
            {
                int nRealN = 0;
                try
                {
                    for (uint i = 0; i < 6; i++)
                    {
                        int nPlayerNumber;
                        double fRestPenaltyTime;

                        infPenalty.GetPenaltyTimeInfo(i, 1, out nPlayerNumber, out fRestPenaltyTime);
                        if (fRestPenaltyTime > 0)
                        {
                            if (_homePlayersInfo.Count == 0 || (nPlayerNumber > 0 && nPlayerNumber <= _homePlayersInfo.Count))
                            {
                                var p = penaltiesHome.Find(p_ => p_.Index == nPlayerNumber);
                                if (p == null)
                                {
                                    penaltiesHome.Add(new PenaltyInfo { Index = nPlayerNumber, Time = fRestPenaltyTime });
                                }
                                else
                                {
                                    //  много штрафов одного игрока - показывать самый большой
                                    if (fRestPenaltyTime > p.Time)
                                    {
                                        p.Time = fRestPenaltyTime;
                                    }
                                }
                            }
                        }
                        nRealN++;

                        infPenalty.GetPenaltyTimeInfo(i, 0, out nPlayerNumber, out fRestPenaltyTime);
                        if (fRestPenaltyTime > 0)
                        {
                            if (_guestPlayersInfo.Count == 0 || (nPlayerNumber > 0 && nPlayerNumber <= _guestPlayersInfo.Count))
                            {
                                var p = penaltiesGuest.Find(p_ => p_.Index == nPlayerNumber);
                                if (p == null)
                                {
                                    penaltiesGuest.Add(new PenaltyInfo { Index = nPlayerNumber, Time = fRestPenaltyTime });
                                }
                                else
                                {
                                    //  много штрафов одного игрока - показывать самый большой
                                    if (fRestPenaltyTime > p.Time)
                                    {
                                        p.Time = fRestPenaltyTime;
                                    }
                                }
                            }
                        }
                        nRealN++;
                    }
                }
                catch
                {
                    
                }
            }

            // Sorting uses PenaltyInfo.CompareTo, so the shortest remaining penalty comes first.
            penaltiesHome.Sort();
            penaltiesGuest.Sort();

            // With a roster, each line is "time\tId\tName\n", using entry Index - 1, so player
            // number 3 prints the third entry. Without a roster, each line is "time\tnumber\t\n".
            // Times use default double formatting in the current culture.
            string penStr = "";
            if (_homePlayersInfo.Count > 0)
            {
                foreach (var p in penaltiesHome)
                {
                    penStr += $"{(p.Time)}\t{(_homePlayersInfo[p.Index - 1].Id)}\t{(_homePlayersInfo[p.Index - 1].Name)}\n";
                }
            }
            else
            {
                foreach (var p in penaltiesHome)
                {
                    penStr += $"{(p.Time)}\t{(p.Index)}\t\n";
                }
            }
            HomePenalty = penStr;

            penStr = "";
            if (_guestPlayersInfo.Count > 0)
            {
                foreach (var p in penaltiesGuest)
                {
                    penStr += $"{(p.Time)}\t{(_guestPlayersInfo[p.Index - 1].Id)}\t{(_guestPlayersInfo[p.Index - 1].Name)}\n";
                }
            }
            else
            {
                foreach (var p in penaltiesGuest)
                {
                    penStr += $"{(p.Time)}\t{(p.Index)}\t\n";
                }
            }
            GuestPenalty = penStr;

            var infPlayer = _informer as DalvaVia.IRalleNiaPlayerInfo;
            if (infPlayer != null)
            {
                // The team flag is 0 for home and 1 for guest. The ref fields keep each team's
                // last seen version and text between calls.
                UpdatePlayerScore(infPlayer, 0, ref _nLastHomeScoreVersion, ref _homePlayerScore, _homePlayersInfo);
                UpdatePlayerScore(infPlayer, 1, ref _nLastGuestScoreVersion, ref _guestPlayerScore, _guestPlayersInfo);

                UpdatePlayerFouls(infPlayer, 0, ref _nLastHomeFoulsVersion, ref _homePlayerFouls, _homePlayersInfo);
                UpdatePlayerFouls(infPlayer, 1, ref _nLastGuestFoulsVersion, ref _guestPlayerFouls, _guestPlayersInfo);
            }

        }

        /// <summary>
        /// Returns without change while the informer's fouls version equals the stored one.
        /// Otherwise it lists each player index below GetMaxNumPlayers with total fouls above 0
        /// that also lies within the roster, as "index\tfouls\tname". Index 0 with 2 fouls and name
        /// "A" gives "0\t2\tA\n". The index is zero-based, not the shirt number. Exceptions are not
        /// caught here; they leave the stored version unchanged, so the next update tries again.
        /// </summary>
        void UpdatePlayerFouls(DalvaVia.IRalleNiaPlayerInfo informer, int bGuest, ref uint nVersion, ref string foulsInfo, List<PlayerInfo> players)
        {
            uint nVersionNew = 0;
            informer.GetFoulsInfoVersion(bGuest, out nVersionNew);
            if (nVersionNew == nVersion)
            {
                // nothing has changed
                return;
            }

            string foulsText = "";
            int playerNum;
            informer.GetMaxNumPlayers(out playerNum);
            for (int i = 0; i < playerNum; i++)
            {
                int foulsTotal;
                informer.GetPlayerFoulsTotal(bGuest, i, out foulsTotal);

                if (foulsTotal > 0 && i >= 0 && i < players.Count)
                {
                    foulsText += String.Format("{0}\t{1}\t{2}\n", i, foulsTotal, players[i].Name);
                }
            }

            foulsInfo = foulsText;
            nVersion = nVersionNew;
        }

        /// <summary>
        /// Same scheme as UpdatePlayerFouls, driven by the score version and GetPlayerScore. Only
        /// players with a positive score inside the roster are listed.
        /// </summary>
        void UpdatePlayerScore(DalvaVia.IRalleNiaPlayerInfo informer, int bGuest, ref uint nVersion, ref string scoreInfo, List<PlayerInfo> players)
        {
            uint nVersionNew = 0;
            informer.GetScoreInfoVersion(bGuest, out nVersionNew);
            if (nVersionNew == nVersion)
            {
                // nothing has changed
                return;
            }

            string scoreText  = "";
            int    player_num;
            informer.GetMaxNumPlayers(out player_num);
            for (int i = 0; i < player_num; i++)
            {
                int playerScore;
                informer.GetPlayerScore(bGuest, i, out playerScore);

                if (playerScore > 0 && i >= 0 && i < players.Count)
                {
                    scoreText += String.Format("{0}\t{1}\t{2}\n", i, playerScore, players[i].Name);
                }
            }

            scoreInfo = scoreText;
            nVersion  = nVersionNew;
        }

        /// <summary>
        /// Traces score, period fouls and total fouls of every player index for both teams, or a
        /// notice when IRalleNiaPlayerInfo is missing.
        /// </summary>
        void PrintPlayerFoulsAndScore()
        {
            var askedPlayerInfo = _informer as DalvaVia.IRalleNiaPlayerInfo;
            if (askedPlayerInfo != null)
            {
                int n = 0;
                askedPlayerInfo.GetMaxNumPlayers(out n);
                for (int i = 0; i < n; i++)
                {

                    int score, score2;
                    askedPlayerInfo.GetPlayerScore(0, i, out score);
                    askedPlayerInfo.GetPlayerScore(1, i, out score2);

                    int fouls, foulstotal, fouls2, fouls2total;
                    askedPlayerInfo.GetPlayerFoulsPeriod(0, i, out fouls);
                    askedPlayerInfo.GetPlayerFoulsTotal(0, i, out foulstotal);

                    askedPlayerInfo.GetPlayerFoulsPeriod(1, i, out fouls2);
                    askedPlayerInfo.GetPlayerFoulsTotal(1, i, out fouls2total);

                    System.Diagnostics.Trace.WriteLine(string.Format("RalleNiaTimer4Script::Player[{0}]  score {1}/{2}  fouls {3}/{4} & {5}/{6}",
                                        i, score, score2, fouls, foulstotal, fouls2, fouls2total));
                }
            }
            else
            {
                System.Diagnostics.Trace.WriteLine("RalleNiaTimer4Script --- NoPlayerInfo !!!!!!!!!!!!!!!!!!!!!!!!!!!!");
            }
        }

        /// <summary>
        /// Index holds the player number reported by the penalty interface. Ordering is by
        /// remaining time only, and List.Sort gives no fixed order for equal times.
        /// </summary>
        private class PenaltyInfo : IComparable<PenaltyInfo>
        {
            public int Index { get; set; }
            public double Time { get; set; }

            public int CompareTo(PenaltyInfo other)
            {
                return Time.CompareTo(other.Time);
            }
        }
    }
}
