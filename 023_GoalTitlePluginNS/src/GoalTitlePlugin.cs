/*
 * Renders an on-air goal and score overlay frame by frame. A polling update thread reads scores
 * from the tables manager, penalty and goalkeeper state from timer interfaces, and per-player
 * score and foul events, and turns each detected change into storyboard requests on two queues.
 * Each animation call takes `_nextLock`, advances the main and last-player storyboard state
 * machines, and claims a free FIFO buffer. It then fills clock, penalty, goal and shot text into
 * that thread's `GoalTitleWindow2`, renders it and copies the pixels into the buffer.
 * `SetTimerObject` must be called before the update thread exists, and `StartDataUpdating` loads
 * groups, dynamic sources, the database and baseline event versions before starting updates.
 * `StartInternal` resets penalty and queue state and seeds the appearance storyboard, and
 * configuration moves through XML attributes, the config dialog and `Clone`.
 */
using SLGetVHLInfoNS;
using DalvaVia;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;
using TablesManagerNS;
using TitlePluginsInterfaces;
using TitlePluginsInterfaces.DynamicInfoSources;
using TitlePluginsInterfaces.Interfaces;
using GroupDesc = StaticTablePlugin.GroupDesc;

namespace GoalTitlePluginNS
{
    /// <summary>
    /// Most fields are shared between the update thread (scores, penalties, runtime events) and the
    /// animation threads (frame stepping and rendering). Storyboard queues and penalty state are
    /// guarded by `_nextLock` and `_penLock`, and the player-info source is guarded by
    /// `_slSportPlayerInfoLock`.
    /// </summary>
    [IsTitlePluginAttribute]
    public class GoalTitlePlugin : TitlePluginBase, ICloneable, IXamlChecker, ITimerUser, ITitleDataObjectUser, ITitlePluginWithShortCut, IDynamicInfoVisitor
    {
        /// <summary>
        /// Column names used to find a player row: `ButtonId` is matched by default, and `Number`
        /// is matched when the player-info source can report a number for the button.
        /// </summary>
        private static readonly string s_playerButtonIdParamName = "ButtonId";
        private static readonly string s_playerNumberParamName = "Number";

        /// <summary>
        /// Attribute names written by `SaveInternal` and read back by `LoadInternal`; renaming any
        /// of them breaks previously saved configurations.
        /// </summary>
        private static readonly string s_xamlFile = "XamlFile";
        private static readonly string s_databaseAddr = "DataBaseAddr";
        private static readonly string s_maxPlayersCount = "MaxPlayersCount";
        private static readonly string s_useGroups = "UseGroups";
        private static readonly string s_groupsFile = "GroupsFile";
        private static readonly string s_usePlayerSelection = "UsePlayerSelection";
        private static readonly string s_title = "Title";
        private static readonly string s_useGoalShortCuts = "UseGoalShortCuts";

        /// <summary>
        /// Root and child element names that `LoadGroups` expects in the groups file; any other
        /// root name makes it throw.
        /// </summary>
        private static readonly string s_groupsRoot = "PlayerGroups";
        private static readonly string s_group = "Group";
        /// <summary>
        /// `ShowPenalty4KHL` is only read by `LoadInternal`, as a fallback when the
        /// `PenaltyShowType` attribute is absent or empty.
        /// </summary>
        private static readonly string s_showPenalty4KHL = "ShowPenalty4KHL";
        private static readonly string s_penaltyShowType = "PenaltyShowType";
        private static readonly string s_nonStopLimitSec = "NonStopLimitSec";
        private static readonly string s_updateTeamInfoSec = "UpdateTeamInfoSec";
        private static readonly string s_shotsOnGoalName = "ShotsOnGoalName";
        private static readonly string s_nFifoSize = "FifoSize";
        private static readonly string s_nTimeShift = "TimeShift";
        private static readonly string s_showOnStart = "ShowOnStart";
        private static readonly string s_alignTimeAnother = "AlignTimeAnother";
        private static readonly string s_useSQL = "UseSQL";
        private static readonly string s_sqlConfigFile = "SQLConfigFile";

        /// <summary>
        /// Text block that receives the back-timer seconds in `SetTimeParams`.
        /// </summary>
        private static readonly string s_backtimer = "BackTimer";
        /// <summary>
        /// Timer names searched for by `GetTimeIndicies` among the extended timer's named timers.
        /// </summary>
        private static readonly string s_timeName = "Time";
        private static readonly string s_addTimeName = "AdditionTime";
        /// <summary>
        /// Parameter name built from team xaml id, slot number and column. For example, team id X,
        /// slot 3 and column Name give `Team_X_Player_3_Name`. `AddDynInfoParam4Team` relies on
        /// this exact shape to address a projected slot.
        /// </summary>
        private static readonly string s_playerParamTemplate = "Team_{0}_Player_{1}_{2}";

        /// <summary>
        /// Milliseconds the update thread waits on its stop event between polling rounds.
        /// </summary>
        private static readonly int s_updateTimeout = 500;
        public const int s_team1Id = 0;
        public const int s_team2Id = 1;

        /// <summary>
        /// FIFO size limits: a configured value is clamped into 4..10 both in the config dialog and
        /// in `InitializeTitleWndInternal`.
        /// </summary>
        private static readonly int s_nMinFifoSize = 4;
        private static readonly int s_nMaxFifoSize = 10;
        private static readonly int s_nDefFifoSize = 4;
        private int _nFifoSize = GoalTitlePlugin.s_nDefFifoSize;
        /// <summary>
        /// Frame offset range -10..10 with default 2. `AnimationThread` subtracts it from the
        /// global frame number when computing the clock time for a frame, so a shift of 2 shows the
        /// clock as it was two frames earlier.
        /// </summary>
        private static readonly int s_nMinTimeShift = (-10);
        private static readonly int s_nMaxTimeShift = 10;
        private static readonly int s_nDefTimeShift = 2;
        private int _nTimeShift = GoalTitlePlugin.s_nDefTimeShift;
        /// <summary>
        /// Enables the F5/F6 shortcuts that add known goals ahead of the database;
        /// `ProcessShortCut` and `GetSupportedShortCuts` do nothing while it is false.
        /// </summary>
        private bool _useGoalShortCuts;
        private int _penaltyShowType;//по каким правилам будем показывать команды с разным числом игроков (см. перечисление PenaltyShowTypeEnum)
        private int _nonStopPlaySec;//лимит игры без остановки
        private bool _bShowOnStart;//отображать заголовок сразу после старта плагина?
        private bool _bStarted; //была ли команда Start?
        /// <summary>
        /// When true, `SetTimeParams` rounds up for direction 0 instead of direction 1, swapping
        /// which count direction uses ceiling and which uses floor.
        /// </summary>
        private bool _bAlignTimeAnother;

        /// <summary>
        /// SQL dynamic info is used only when `_bUseSQL` is set; the config file path is stored
        /// relative to the project path.
        /// </summary>
        private bool _bUseSQL;
        private string _szSQLConfigFile = "";
        private ExtSQLDynamicInfoSource.ExtSQLDynamicInfoSource _sqlInfoSrc;

        /// <summary>
        /// The dialog edits the non-stop limit in minutes; the stored seconds are clamped between
        /// 30 and 86400, and 0 disables the non-stop timer.
        /// </summary>
        private static readonly int s_nNonStopPlayDefSec = 180;//3 минуты
        private static readonly int s_nNonStopPlayMinSec = 30;//30 секунд - минимально допустимое значение
        private static readonly int s_nNonStopPlayMaxSec = 86400;//сутки - максимально допустимое значение

        /// <summary>
        /// Supplies game info strings, team and player tables and goal values; its `GameInfoDict`
        /// also provides the display text for penalty and period keys.
        /// </summary>
        private readonly TablesManager _tableManager = new TablesManager();

        /// <summary>
        /// Main storyboard queue. `UpdateScores`, `ProcessPenalties`, `SetTimeParams` and
        /// `StopInternal` enqueue into it, and `NextFrameParams` dequeues from it. Producers mostly
        /// check `Contains` first so one request is not queued twice.
        /// </summary>
        private readonly Queue<TitleWindowStoryboardTypes> _storyboardsQueue = new Queue<TitleWindowStoryboardTypes>();
        /// <summary>
        /// Last-player storyboard requests, enqueued by `UpdateGameRuntimeInformation` and consumed
        /// one per frame by `NextFrameParams4LP`.
        /// </summary>
        private readonly Queue<QueuedStoryboard4LP> _storyboardsQueue4LP = new Queue<QueuedStoryboard4LP>();
        /// <summary>
        /// An array because batched penalty storyboards play together; a single storyboard is kept
        /// as a one-element array.
        /// </summary>
        private TitleWindowStoryboardTypes[] _currSbType = new TitleWindowStoryboardTypes[1] { TitleWindowStoryboardTypes.AppearanceSb };
        /// <summary>
        /// Goal and shot values written by the update thread and copied into every window on each
        /// rendered frame.
        /// </summary>
        private readonly GoalTitleWindow2.TitleWindowChangingParam _titleWindowParams = new GoalTitleWindow2.TitleWindowChangingParam();

        /// <summary>
        /// Frame counter inside the current main storyboard and that storyboard's duration in
        /// milliseconds; together they decide when `NextFrameParams` switches to the next
        /// storyboard.
        /// </summary>
        private int _currSbFrame;
        private double _currSbDuration;
        /// <summary>
        /// Last-player storyboard state: team, player, storyboard type, current frame and final
        /// frame; a team and player of -1 mean no player is shown.
        /// </summary>
        private int _teamId4LP;
        private int _playerId4LP;
        private TitleWindowStoryboardTypes4LP _currSbType4LP;
        private int _currSbFrame4LP;
        private int _lastSbFrame4LP;
        /// <summary>
        /// Tick anchor for frame timing: frame N is timed at anchor + N × frame duration in ticks.
        /// `StartInternal` sets it and `AnimationThread` moves it forward when the wall clock runs
        /// ahead.
        /// </summary>
        private long _globalShotAncTime;//метка времени 50-го кадра нативной съемки

        /// <summary>
        /// One window per processor, so each animation thread renders into its own window and
        /// control.
        /// </summary>
        private GoalTitleWindow2[] _titleWnds;

        /// <summary>
        /// All of these are cast from the single object passed to `SetTimerObject`; any of them is
        /// null when that object lacks the interface, and the callers check before use.
        /// </summary>
        private ISLVHLSportTime _sportTime;
        private ISLVHLSportTime2 _sportTime2;
        private ISLVHLSportTime4 _sportTime4;
        private ISLVHLSportPenaltyTime _sportTimePenalty;
        private ISLVHLSportPenaltyTime2 _sportTimePenalty2;
        private ISLVHLSportAdditionTime _sportAdditionTime;
        private ISLVHLSportTimeExt _sportTimeExt;
        private ISLVHLSportGoalkeeperUsage _sportGoalkeeperUsage;
        private ISLVHLSportNonStopPlayTime _sportNonStopPlayTime;

        /// <summary>
        /// Penalty state last committed by `ProcessPenalties`. Its counts and show types drive
        /// storyboard decisions, while `SetPenaltyParams` refreshes its times each frame; access
        /// goes through `_penLock`.
        /// </summary>
        private readonly PenaltiesInfo _penInfo = new PenaltiesInfo();
        /// <summary>
        /// Serialises frame stepping in `AnimationThread` with goal enqueueing in `UpdateScores`.
        /// </summary>
        private readonly object _nextLock = new object();
        private readonly object _penLock = new object();
        /// <summary>
        /// Indices of the `Time` and `AdditionTime` named timers in the extended timer; -1 means
        /// not found, and `SetTimeParams` then falls back to the older interfaces.
        /// </summary>
        private int _timeInd = -1;
        private int _addTimeInd = -1;
        /// <summary>
        /// Previous addition-time state, kept so that appearance and disappearance storyboards are
        /// queued once per transition rather than every frame.
        /// </summary>
        private bool _bPrevAdditionTime;
        private double _additionTime;
        private double _maxAdditionTime;
        private int _nFutureGoal4Team1;//количество known goal для отображения по нажатию F5
        private int _nFutureGoal4Team2;//количество known goal для отображения по нажатию F6
        private bool _bInGoalProcessing;//признак обработки события "гол" - нельзя стартовать новое событие в этот момент

        private bool _bStopping;//признак, что заголовок уже в состоянии исчезания

        /// <summary>
        /// Prepares the standard xaml parameters from the tables manager for `LoadDataBase`.
        /// </summary>
        private readonly TitlePluginsInterfaces.StandartXamlParamsSource _paramsSource;

        /// <summary>
        /// Built in `StartInternal`: index 0 is the FIFO's free-buffer event and index 1 is the
        /// animation stop event; `NextBuffer` relies on that order.
        /// </summary>
        private WaitHandle[] _waitHandles;
        private ITitleDataObject _titleDataObject;
        private DynamicInfoSourceManager _dynInfoSrcMgr;
        private bool _bUseGroups;
        private bool _bUsePlayerSelection;
        private IRalleNiaPlayerInfo _slSportPlayerInfo;
        private int _updateTeamInfoSec;
        /// <summary>
        /// Players and team attributes keyed by team id string, filled by `LoadPlayers` and read
        /// when building projections and last-player text.
        /// </summary>
        private readonly Dictionary<String, List<TablesManager.PlayerDesc>> _allPlayers = new Dictionary<String, List<TablesManager.PlayerDesc>>();
        private readonly Dictionary<String, Dictionary<String, String>> _allTeams = new Dictionary<String, Dictionary<String, String>>();
        /// <summary>
        /// Xaml slot number mapped to the player shown in that slot for each team, built by
        /// `CreatePlayersProjection`.
        /// </summary>
        private readonly Dictionary<Int32, TablesManager.PlayerDesc> _team1ProjectedPlayer = new Dictionary<Int32, TablesManager.PlayerDesc>();
        private readonly Dictionary<Int32, TablesManager.PlayerDesc> _team2ProjectedPlayer = new Dictionary<Int32, TablesManager.PlayerDesc>();
        /// <summary>
        /// Accumulated dynamic-info parameters; the visitors write into it, and it is locked while
        /// a full load is pushed to the windows.
        /// </summary>
        private readonly Dictionary<String, String> _dynInfoParams = new Dictionary<String, String>();
        private int _nMaxPlayersCount = 1;
        private string _szTitle = "";
        private string _szGroupsFile = "";
        /// <summary>
        /// Identifies this plug-in's player selection when registering with and querying the title
        /// data object.
        /// </summary>
        private Guid _guidSelectionID = Guid.NewGuid();
        private readonly List<GroupDesc> _groups = new List<GroupDesc>();
        private readonly GameRuntimeInfo _gameRTInfo = new GameRuntimeInfo();
        private readonly object _slSportPlayerInfoLock = new object();
        /// <summary>
        /// Next moment at which the update thread reloads shots on goal.
        /// </summary>
        private DateTime _updateShotsBase = DateTime.Now;

        public GoalTitlePlugin()
        {
            // The params source keeps a reference to this plugin and to the shared tables manager.
            _paramsSource = new TitlePluginsInterfaces.StandartXamlParamsSource(_tableManager, this);
        }

        /// <summary>
        /// Validates a xaml file by loading it into a throwaway window. The state starts at
        /// `Ready`, and the window's check may change it and add missing elements to the list.
        /// </summary>
        public void CheckXAML(String fileName, List<AbsentElementDesc> elements, out PluginState state)
        {
            state = PluginState.Ready;
            if (String.IsNullOrEmpty(fileName))
            {
                throw new ArgumentException();
            }

            if (elements == null)
            {
                throw new ArgumentNullException("elements");
            }
            GoalTitleWindow2 wnd = new GoalTitleWindow2(this);
            wnd.CheckXaml(fileName, elements, ref state);
        }

        /// <summary>
        /// Creates the player-info source lazily and keeps it only if it reports a non-zero maximum
        /// player count. On zero or on any exception it is dropped to null, so every later user
        /// sees no player info.
        /// </summary>
        private void InitSportPlayerInfo()
        {
            try
            {
                lock (_slSportPlayerInfoLock)
                {
                    // `??` keeps an existing instance when `InitializeInternal` runs again; the
                    // `as` cast yields null if the object lacks the interface.
                    _slSportPlayerInfo = _slSportPlayerInfo ?? new RalleNiaTime() as IRalleNiaPlayerInfo;
                    if (_slSportPlayerInfo != null)
                    {
                        int nMaxPlayers = 0;
                        _slSportPlayerInfo.GetMaxNumPlayers(out nMaxPlayers);
                        if (nMaxPlayers == 0)
                        {
                            if (_logger != null)
                            {
                                _logger.LogText("FIBATimePlugin: Unable to initialize SLSportPlayerInfo");
                            }
                            _slSportPlayerInfo = null;
                        }
                    }
                }
            }
            catch
            {
                if (_logger != null)
                {
                    _logger.LogText("FIBATimePlugin: Unable to initialize SLSportPlayerInfo");
                }
                _slSportPlayerInfo = null;
            }
        }

        /// <summary>
        /// Clearing under the same lock keeps a concurrent runtime-info read from using the source
        /// mid-teardown.
        /// </summary>
        private void DeinitSportPlayerInfo()
        {
            lock (_slSportPlayerInfoLock)
            {
                _slSportPlayerInfo = null;
            }
        }

        /// <summary>
        /// Looks up the extended timer's named timers and records where `Time` and `AdditionTime`
        /// live; it is called from `StartInternal`, after `SetTimerObject`.
        /// </summary>
        private void GetTimeIndicies()
        {
            if (_sportTimeExt != null)
            {
                int countTime;
                _sportTimeExt.GetTimeCount(out countTime);
                for (int i = 0; i < countTime; i++)
                {
                    string szName;
                    _sportTimeExt.GetTimeName(i, out szName);
                    // `String.Compare` returns 0 only for an equal, case-sensitive match; with
                    // duplicate names the last index wins.
                    if (String.Compare(s_timeName, szName) == 0)
                    {
                        _timeInd = i;
                    }
                    if (String.Compare(s_addTimeName, szName) == 0)
                    {
                        _addTimeInd = i;
                    }
                }
            }

        }

        /// <summary>
        /// Does nothing unless SQL is enabled. Handlers are attached before `Start` so the first
        /// load is delivered to `_dynInfoSrcMgr_InfoLoaded`.
        /// </summary>
        private void InitializeDynamicSources()
        {
            if (!_bUseSQL)
            {
                return;
            }
            _dynInfoSrcMgr = new DynamicInfoSourceManager();
            _dynInfoSrcMgr.InfoLoaded += _dynInfoSrcMgr_InfoLoaded;
            _dynInfoSrcMgr.InfoChanged += _dynInfoSrcMgr_InfoChanged;
            _sqlInfoSrc = new ExtSQLDynamicInfoSource.ExtSQLDynamicInfoSource();
            _sqlInfoSrc.Init4SQL(GetFullPath(_szSQLConfigFile));
            _dynInfoSrcMgr.RegisterSource(_sqlInfoSrc, false);
            _dynInfoSrcMgr.Start();
        }

        /// <summary>
        /// Tears down in reverse order of `InitializeDynamicSources` and clears collected
        /// parameters so a restart begins empty.
        /// </summary>
        private void DeinitializeDynamicSources()
        {
            if (_dynInfoSrcMgr == null)
            {
                return;
            }
            _dynInfoSrcMgr.Stop();
            _dynInfoSrcMgr.UnregisterAll();
            _dynInfoSrcMgr.InfoLoaded -= _dynInfoSrcMgr_InfoLoaded;
            _dynInfoSrcMgr.InfoChanged -= _dynInfoSrcMgr_InfoChanged;
            lock (_dynInfoParams)
            {
                _dynInfoParams.Clear();
            }
            // Passing null to `Init4SQL` releases the SQL configuration on the source object that
            // is kept for reuse.
            _sqlInfoSrc?.Init4SQL(null);
            _dynInfoSrcMgr = null;
        }

        /// <summary>
        /// Full load: each info visits this plugin, which writes its key into `_dynInfoParams`, and
        /// then the whole dictionary is pushed to every window while the lock is held.
        /// </summary>
        private void _dynInfoSrcMgr_InfoLoaded(object sender, EventArgs e)
        {
            lock (_dynInfoParams)
            {
                IDynamicInfoSource<DynamicInfo> source = sender as IDynamicInfoSource<DynamicInfo>;
                if (source != null)
                {
                    foreach (DynamicInfo info in source.Infos)
                    {
                        info.AcceptVisitor(this);
                    }
                    SetXamlParams(_dynInfoParams);
                }
            }
        }

        /// <summary>
        /// Single change: the visit updates the accumulated dictionary, but only the game-level key
        /// built from the info name is pushed to the windows.
        /// </summary>
        private void _dynInfoSrcMgr_InfoChanged(object sender, DynamicInfoChangedEventArgs<DynamicInfo> e)
        {
            e.Info.AcceptVisitor(this);
            Dictionary<String, String> tmp = new Dictionary<String, string>();
            string szKey = string.Format(StandartXamlParamsSource.s_gameParamTemplate, e.Info.Name);
            tmp[szKey] = e.Info.Value;
            SetXamlParams(tmp);
        }

        /// <summary>
        /// Loads standard parameters using window 0 as the reference, adds player slot parameters
        /// and pushes the result to all windows; `_titleWnds[0]` must already exist.
        /// </summary>
        private void LoadDataBase()
        {
            Dictionary<String, String> xamlParams = new Dictionary<String, string>();
            _paramsSource.LoadAndPrepareParams(_titleWnds[0], String.Empty, xamlParams);
            LoadPlayers(xamlParams);
            SetXamlParams(xamlParams);
        }

        /// <summary>
        /// Builds a fresh penalty snapshot. Penalties are kept sorted by ascending remaining time
        /// per team through insertion: inserting 90, 30 and 60 for one team gives [90], then
        /// [30,90], then [30,60,90]. Team id 1 goes to the own list and every other id to the guest
        /// list.
        /// </summary>
        private void FillPenaltyInfo(Int64 currTime, out PenaltiesInfo info, out Double nonStopPlayTime)//может выполняться отдельным потоком в 25fps (время UpdateThread)
        {
            info = new PenaltiesInfo();
            info.ShowType = ShowPenaltyType.NoPenalty;
            info.SideInfoType = ShowSideInfoType.NoSideInfo;
            info.OwnPenCount = 0;
            info.GstPenCount = 0;
            info.OwnPlusPlayer = 0;
            info.GstPlusPlayer = 0;
            for (uint i = 0; i < info.OwnTeamTimes.Length; i++)
                info.OwnTeamTimes[i] = 0;
            for (uint i = 0; i < info.GstTeamTimes.Length; i++)
                info.GstTeamTimes[i] = 0;
            for (uint i = 0; i < info.OwnTeamNumber.Length; i++)
                info.OwnTeamNumber[i] = 0;
            for (uint i = 0; i < info.GstTeamNumber.Length; i++)
                info.GstTeamNumber[i] = 0;
            info.GoalkeeperUsage = enumGoalkeeperUsage.None;
            if (_sportGoalkeeperUsage != null)
            {
                enumGoalkeeperUsage goalkeeperUsage;
                _sportGoalkeeperUsage.GetGoalkeeperUsage(out goalkeeperUsage);
                info.GoalkeeperUsage = goalkeeperUsage;
                // The extra skater from goalkeeper usage is counted only in `eKHLone` mode; it
                // becomes part of the penalty description key.
                if (_penaltyShowType == (int)PenaltyShowTypeEnum.eKHLone)
                {
                    if (enumGoalkeeperUsage.Plus1_To_Own == goalkeeperUsage)
                    {
                        info.OwnPlusPlayer = 1;
                    }
                    else if (enumGoalkeeperUsage.Plus1_To_Guest == goalkeeperUsage)
                    {
                        info.GstPlusPlayer = 1;
                    }
                }
            }
            if (_sportNonStopPlayTime != null)
            {
                _sportNonStopPlayTime.GetNonStopPlayTime(currTime, out nonStopPlayTime);
            }
            else
            {
                nonStopPlayTime = 0;
            }
            if (_sportTimePenalty != null)
            {
                uint penCount;
                _sportTimePenalty.GetPenaltyCount(out penCount);
                for (uint i = 0; i < penCount; i++)
                {
                    int teamId;
                    int teamNumber;
                    double penaltyTime;
                    // The time-aware variant is used only with a positive frame time;
                    // `ProcessPenalties` passes 0 to read the current state.
                    if (_sportTimePenalty2 != null && currTime > 0)
                    {
                        _sportTimePenalty2.GetPenaltyTimeInfoExt(currTime, i, out teamId, out teamNumber, out penaltyTime);
                    }
                    else
                    {
                        _sportTimePenalty.GetPenaltyTimeInfo(i, out teamId, out teamNumber, out penaltyTime);
                    }
                    if (teamId == 1)
                    {
                        uint j;
                        for (j = 0; j < info.OwnPenCount; j++)
                        {
                            // Finds the first slot holding a longer time; the following loop
                            // shifts the tail right by one so the new penalty fits there.
                            if (penaltyTime < info.OwnTeamTimes[j])
                            {
                                break;
                            }
                        }
                        for (uint k = info.OwnPenCount; k > j; k--)
                        {
                            info.OwnTeamTimes[k] = info.OwnTeamTimes[k - 1];
                        }
                        info.OwnTeamTimes[j] = penaltyTime;
                        info.OwnTeamNumber[j] = teamNumber;
                        info.OwnPenCount++;
                    }
                    else
                    {
                        uint j;
                        for (j = 0; j < info.GstPenCount; j++)
                        {
                            if (penaltyTime < info.GstTeamTimes[j])
                            {
                                break;
                            }
                        }
                        for (uint k = info.GstPenCount; k > j; k--)
                        {
                            info.GstTeamTimes[k] = info.GstTeamTimes[k - 1];
                        }
                        info.GstTeamTimes[j] = penaltyTime;
                        info.GstTeamNumber[j] = teamNumber;
                        info.GstPenCount++;
                    }

                }
            }
        }

        /// <summary>
        /// Runs for every frame. It takes a snapshot at the frame's time to refresh times and
        /// numbers, but which blocks and descriptions are shown comes from the counts and types
        /// that `ProcessPenalties` committed, so text and storyboards stay in step.
        /// </summary>
        private void SetPenaltyParams(GoalTitleWindow2 titleWnd, Int64 currTime)//вызывается для каждого кадра
        {
            if ((ShowPenaltyType.NoPenalty == _penInfo.ShowType) && (ShowSideInfoType.NoSideInfo == _penInfo.SideInfoType))
            {
                return;//4KHL - параметры для показа оставим неизменными
            }
            lock (_penLock)
            {
                PenaltiesInfo info;
                Double nonStopPlayTime;
                FillPenaltyInfo(currTime, out info, out nonStopPlayTime);

                for (UInt32 i = 0; i < info.OwnTeamTimes.Length; i++)
                {

                    _penInfo.OwnTeamTimes[i] = info.OwnTeamTimes[i];
                    _penInfo.OwnTeamNumber[i] = info.OwnTeamNumber[i];
                }
                for (UInt32 i = 0; i < info.GstTeamTimes.Length; i++)
                {
                    _penInfo.GstTeamTimes[i] = info.GstTeamTimes[i];
                    _penInfo.GstTeamNumber[i] = info.GstTeamNumber[i];
                }
                if (_penInfo.ShowType == ShowPenaltyType.OnePenalty_4Own)
                {
                    // Shows the shorter of the two first penalties when the guest one is positive.
                    // Own 95 s and guest 40 s give `0:40`; with no guest penalty (0) the own time
                    // is shown.
                    TimeSpan timeSpan = TimeSpan.FromMilliseconds(((info.GstTeamTimes[0] > 0) && (info.GstTeamTimes[0] < info.OwnTeamTimes[0])) ? info.GstTeamTimes[0] * 1000 : info.OwnTeamTimes[0] * 1000);
                    titleWnd.Team1Delete1Time = String.Format("{0}:{1}", timeSpan.Minutes.ToString("0"), timeSpan.Seconds.ToString("00"));
                    // Description key built from committed counts and extra skaters: two own, one
                    // guest and none extra give `PenDesc2x1_0x0`. The key itself is shown when the
                    // game info has no text for it.
                    String szPenDesc = String.Format("PenDesc{0}x{1}_{2}x{3}", _penInfo.OwnPenCount, _penInfo.GstPenCount, _penInfo.OwnPlusPlayer, _penInfo.GstPlusPlayer);
                    if (_tableManager.GameInfoDict.ContainsKey(szPenDesc))
                    {
                        titleWnd.Team1PenDesc = _tableManager.GameInfoDict[szPenDesc];
                    }
                    else
                    {
                        titleWnd.Team1PenDesc = szPenDesc;
                    }
                }
                else if (_penInfo.ShowType == ShowPenaltyType.OnePenalty_4Gst)
                {
                    TimeSpan timeSpan = TimeSpan.FromMilliseconds(((info.OwnTeamTimes[0] > 0) && (info.OwnTeamTimes[0] < info.GstTeamTimes[0])) ? info.OwnTeamTimes[0] * 1000 : info.GstTeamTimes[0] * 1000);
                    titleWnd.Team2Delete1Time = String.Format("{0}:{1}", timeSpan.Minutes.ToString("0"), timeSpan.Seconds.ToString("00"));
                    String szPenDesc = String.Format("PenDesc{0}x{1}_{2}x{3}", _penInfo.OwnPenCount, _penInfo.GstPenCount, _penInfo.OwnPlusPlayer, _penInfo.GstPlusPlayer);
                    if (_tableManager.GameInfoDict.ContainsKey(szPenDesc))
                    {
                        titleWnd.Team2PenDesc = _tableManager.GameInfoDict[szPenDesc];
                    }
                    else
                    {
                        titleWnd.Team2PenDesc = szPenDesc;
                    }
                }
                else
                {
                    // Separate display: up to the two shortest penalties per team fill slots 1 and
                    // 2, each with the penalised player's details looked up by number.
                    if (_penInfo.OwnPenCount >= 1)
                    {
                        TimeSpan timeSpan = TimeSpan.FromMilliseconds(info.OwnTeamTimes[0] * 1000);
                        titleWnd.Team1Delete1Time = String.Format("{0}:{1}", timeSpan.Minutes.ToString("0"), timeSpan.Seconds.ToString("00"));
                        titleWnd.UpdatePlayerPenaltyInfo(0, 0, info.OwnTeamNumber[0], _allPlayers);
                    }
                    if (_penInfo.OwnPenCount >= 2)
                    {
                        TimeSpan timeSpan = TimeSpan.FromMilliseconds(info.OwnTeamTimes[1] * 1000);
                        titleWnd.Team1Delete2Time = String.Format("{0}:{1}", timeSpan.Minutes.ToString("0"), timeSpan.Seconds.ToString("00"));
                        titleWnd.UpdatePlayerPenaltyInfo(0, 1, info.OwnTeamNumber[1], _allPlayers);
                    }
                    if (_penInfo.GstPenCount >= 1)
                    {
                        TimeSpan timeSpan = TimeSpan.FromMilliseconds(info.GstTeamTimes[0] * 1000);
                        titleWnd.Team2Delete1Time = String.Format("{0}:{1}", timeSpan.Minutes.ToString("0"), timeSpan.Seconds.ToString("00"));
                        titleWnd.UpdatePlayerPenaltyInfo(1, 0, info.GstTeamNumber[0], _allPlayers);
                    }
                    if (_penInfo.GstPenCount >= 2)
                    {
                        TimeSpan timeSpan = TimeSpan.FromMilliseconds(info.GstTeamTimes[1] * 1000);
                        titleWnd.Team2Delete2Time = String.Format("{0}:{1}", timeSpan.Minutes.ToString("0"), timeSpan.Seconds.ToString("00"));
                        titleWnd.UpdatePlayerPenaltyInfo(1, 1, info.GstTeamNumber[1], _allPlayers);
                    }
                }
                // The non-stop timer appears only once the limit is reached; a limit of 180 and
                // 200 s of play give `3:20`, and anything below the limit clears the text.
                if ((_nonStopPlaySec > 0) && (nonStopPlayTime >= _nonStopPlaySec))//если количество секунд игры без остановки больше или равно нормативу
                {
                    TimeSpan timeSpan = TimeSpan.FromMilliseconds(nonStopPlayTime * 1000);
                    titleWnd.NonStopTimer = String.Format("{0}:{1}", timeSpan.Minutes.ToString("0"), timeSpan.Seconds.ToString("00"));
                }
                else
                {
                    titleWnd.NonStopTimer = "";
                }
            }
        }

        /// <summary>
        /// Runs for every frame. It reads the game clock through the best available interface and
        /// fills period, timer, addition-time, back-timer and local-time fields. Direction defaults
        /// to 1 when the source does not report one.
        /// </summary>
        private void SetTimeParams(GoalTitleWindow2 titlewnd, Int64 currTime)//вызывается для каждого кадра
        {
            double time = 0;
            uint nPeriod = 0;
            int nState = 0;
            int nDir = 1;
            if (_timeInd == -1)
            {
                // Without a named `Time` timer, the frame-time variant is preferred and the plain
                // clock is the fallback; `_sportTime` is non-null here because the caller checks
                // it.
                if (_sportTime2 != null)
                {
                    _sportTime2.GetPlayTimeExt(currTime, out nPeriod, out time, out nState);
                }
                else
                {
                    _sportTime.GetPlayTime(out nPeriod, out time, out nState);
                }
            }
            else if (_sportTimeExt != null)
            {
                int typeTimer;
                _sportTimeExt.GetTime(_timeInd, currTime, out time, out nDir, out nState, out typeTimer);
                double stime, dtime;
                _sportTimeExt.GetPeriod(out nPeriod, out stime, out dtime);
            }

            if (_sportTime4 != null)
            {
                double backTimerTime = 0;
                Boolean bBackTimerSet = false;
                _sportTime4.GetBackTimerInfo(out bBackTimerSet, out backTimerTime);

                // A set back timer at zero blanks the field; otherwise the seconds are rounded up,
                // so 4.2 shows `5`.
                if (bBackTimerSet && backTimerTime == 0)
                {
                    titlewnd.SetTextBlockText(s_backtimer, String.Empty);
                }
                else
                {
                    titlewnd.SetTextBlockText(s_backtimer, String.Format("{0}", (int)Math.Ceiling(backTimerTime)));
                }
            }

            if (_addTimeInd == -1)
            {
                if (_sportAdditionTime != null)
                {
                    Boolean isAdditionTime;
                    _sportAdditionTime.IsAdditionTime(out isAdditionTime);
                    // These two checks queue `AddTimeAppearance` or `AddTimeDisappearance` only on
                    // a change from the previous frame's state.
                    if (isAdditionTime && _bPrevAdditionTime != isAdditionTime)
                    {
                        _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.AddTimeAppearance);
                    }
                    if (!isAdditionTime && _bPrevAdditionTime != isAdditionTime)
                    {
                        _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.AddTimeDisappearance);
                    }

                    _sportAdditionTime.GetAdditionTime(currTime, out _additionTime, out _maxAdditionTime);
                    _bPrevAdditionTime = isAdditionTime;

                    TimeSpan addtimeSpan = TimeSpan.FromMilliseconds(_additionTime * 1000);

                    titlewnd.AdditionTime = addtimeSpan.Minutes.ToString("00") + @":" + addtimeSpan.Seconds.ToString("00");
                }
            }
            else
            {
                if (_sportTimeExt != null)
                {
                    int isAdditionTime, dummy;
                    double maxTime, dummyd;
                    _sportTimeExt.GetTimeRange(_addTimeInd, out dummyd, out maxTime);
                    // The range maximum is divided by 60 before `SetAddTime` shows it as `+N`, so
                    // 300 becomes `+5`. The older interface path stores its maximum without this
                    // division.
                    _maxAdditionTime = maxTime / 60;
                    _sportTimeExt.GetTime(_addTimeInd, currTime, out _additionTime, out dummy, out nState, out isAdditionTime);
                    // Here the timer-type output of `GetTime` decides whether addition time is
                    // active; any non-zero value counts.
                    Boolean bOutstandingTime = isAdditionTime != 0;
                    if (bOutstandingTime && _bPrevAdditionTime != bOutstandingTime)
                    {
                        _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.AddTimeAppearance);
                    }
                    if (!bOutstandingTime && _bPrevAdditionTime != bOutstandingTime)
                    {
                        _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.AddTimeDisappearance);
                    }
                    _bPrevAdditionTime = bOutstandingTime;

                    TimeSpan addtimeSpan = TimeSpan.FromMilliseconds(_additionTime * 1000);

                    titlewnd.AdditionTime = addtimeSpan.Minutes.ToString("00") + @":" + addtimeSpan.Seconds.ToString("00");
                }
            }

            titlewnd.PeriodNum = nPeriod.ToString();
            // For period 2 and a period name `Title`, the game info key `Period_2_Title` fills the
            // text block `Period_Title`; names without a key leave their block unchanged.
            foreach (string periodName in titlewnd.PeriodNames)
            {
                string periodTag = String.Format("Period_{0}_{1}", nPeriod, periodName);
                string paramName = String.Format("Period_{0}", periodName);
                if (_tableManager.GameInfoDict.ContainsKey(periodTag))
                {
                    titlewnd.SetTextBlockText(paramName, _tableManager.GameInfoDict[periodTag]);
                }
            }
            // A direction of 1 (or 0 when `_bAlignTimeAnother` is set) rounds up, and any other
            // direction rounds down. With 59.3 s, rounding up gives `01:00` and rounding down
            // gives `00:59`.
            double time_nh = (nDir == (_bAlignTimeAnother ? 0 : 1)) ? Math.Ceiling(time) : Math.Floor(time);
            TimeSpan timeSpan = TimeSpan.FromMilliseconds((time_nh) * 1000);
            // Hours fold into minutes so long clocks stay readable: 3725 s gives `62:05`.
            int totalMinutes = timeSpan.Minutes + (60 * timeSpan.Hours);

            titlewnd.PeriodTimer = String.Format("{0}:{1}", totalMinutes.ToString("00"), timeSpan.Seconds.ToString("00"));
            titlewnd.TimerMM = totalMinutes.ToString("00");
            titlewnd.TimerSS = timeSpan.Seconds.ToString("00");

            // The frame time is in ticks, so it converts directly into a `DateTime` for the
            // clock-of-day field.
            DateTime localTime = new DateTime(currTime);
            titlewnd.LocalTime = localTime.ToString("HH:mm");
        }

        private void SetGoals(GoalTitleWindow2 titleWnd, TitleWindowStoryboardTypes currSbType)
        {
            // Values are copied only when the window's text is empty or differs from the shared
            // value set by `UpdateScores`.
            if (String.IsNullOrEmpty(titleWnd.Team1Goals) || (titleWnd.Team1Goals != _titleWindowParams.Team1Goals))
            {
                titleWnd.Team1Goals = _titleWindowParams.Team1Goals;
            }
            if (String.IsNullOrEmpty(titleWnd.Team2Goals) || (titleWnd.Team2Goals != _titleWindowParams.Team2Goals))
            {
                titleWnd.Team2Goals = _titleWindowParams.Team2Goals;
            }
        }

        private void SetShotsOnGoal(GoalTitleWindow2 titleWnd, TitleWindowStoryboardTypes currSbType)
        {
            titleWnd.SetShotsOnGoal(0, _titleWindowParams.GetShotsOnGoal(0));
            titleWnd.SetShotsOnGoal(1, _titleWindowParams.GetShotsOnGoal(1));
        }

        /// <summary>
        /// The maximum addition time is written only on frame 0 of the appearance storyboard, so
        /// the label stays fixed while that animation plays.
        /// </summary>
        private void SetAddTime(GoalTitleWindow2 titleWnd, TitleWindowStoryboardTypes currSbType, int frameNum)
        {
            if ((frameNum == 0) && (currSbType == TitleWindowStoryboardTypes.AddTimeAppearance))
            {
                titleWnd.MaxAdditionTime = String.Format("+{0}", _maxAdditionTime);
            }
        }

        /// <summary>
        /// Compares a current penalty snapshot with the committed state and, when something
        /// changed, decides side info and show type, queues the transition storyboards and commits
        /// the new state. It does nothing while the title is disappearing.
        /// </summary>
        private void ProcessPenalties()//может выполняться отдельным потоком в 25fps (время UpdateThread)
        {
            if ((_sportTimePenalty != null) && (!_bStopping))
            {
                lock (_penLock)
                {
                    PenaltiesInfo info;
                    Double nonStopPlayTime;
                    FillPenaltyInfo(0, out info, out nonStopPlayTime);

                    // A non-stop event counts only when no goalkeeper or delayed-penalty situation
                    // is active.
                    Boolean bNoStopPlayEvent = (_nonStopPlaySec > 0) && (nonStopPlayTime >= _nonStopPlaySec) && (info.GoalkeeperUsage == enumGoalkeeperUsage.None);

                    // With counts, extra skaters and goalkeeper usage unchanged, separate mode has
                    // nothing to do. Otherwise the pass continues only when a non-stop event
                    // starts with no side info shown, or when a shown non-stop indicator is no
                    // longer justified.
                    if ((info.OwnPenCount == _penInfo.OwnPenCount)
                        && (info.GstPenCount == _penInfo.GstPenCount)
                        && (info.OwnPlusPlayer == _penInfo.OwnPlusPlayer)
                        && (info.GstPlusPlayer == _penInfo.GstPlusPlayer)
                        && (info.GoalkeeperUsage == _penInfo.GoalkeeperUsage))
                    {
                        if (_penaltyShowType == (int)PenaltyShowTypeEnum.eSeparatePenalty)
                            return;

                        if (_penInfo.SideInfoType == ShowSideInfoType.NoSideInfo)
                        {
                            if (!bNoStopPlayEvent)
                            {
                                return;
                            }
                        }
                        else
                        {
                            if ((_penInfo.SideInfoType != ShowSideInfoType.NonStopPlay) || bNoStopPlayEvent)
                            {
                                return;
                            }
                        }
                    }
                    // Goalkeeper usage takes priority over the non-stop indicator; each value maps
                    // to one side-info kind.
                    if (info.GoalkeeperUsage == enumGoalkeeperUsage.Plus1_To_Own)
                    {
                        info.SideInfoType = ShowSideInfoType.EmptyNet_4Own;
                    }
                    else if (info.GoalkeeperUsage == enumGoalkeeperUsage.Plus1_To_Guest)
                    {
                        info.SideInfoType = ShowSideInfoType.EmptyNet_4Gst;
                    }
                    else if (info.GoalkeeperUsage == enumGoalkeeperUsage.DelayedPenalty_To_Own)
                    {
                        info.SideInfoType = ShowSideInfoType.DelayedPenalty_4Own;
                    }
                    else if (info.GoalkeeperUsage == enumGoalkeeperUsage.DelayedPenalty_To_Guest)
                    {
                        info.SideInfoType = ShowSideInfoType.DelayedPenalty_4Gst;
                    }
                    else if (bNoStopPlayEvent)
                    {
                        info.SideInfoType = ShowSideInfoType.NonStopPlay;
                    }
                    else
                    {
                        info.SideInfoType = ShowSideInfoType.NoSideInfo;
                    }

                    ShowSideInfoType oldSideInfoType = _penInfo.SideInfoType;//старый тип показа информации о нападении в безштатной ситуации
                    // Modes above `eSeparatePenalty` show one team's penalty block at a time.
                    if (_penaltyShowType > (int)PenaltyShowTypeEnum.eSeparatePenalty)
                    {
                        if ((info.OwnPenCount == 0) && (info.GstPenCount == 0))
                        {
                            info.ShowType = ShowPenaltyType.NoPenalty;
                        }
                        else if ((info.OwnPenCount > 0) || (info.GstPenCount > 0))
                        {
                            // In `eKHLone` mode any active penalty suppresses side info.
                            if (_penaltyShowType == (int)PenaltyShowTypeEnum.eKHLone)//4kHL
                            {
                                info.SideInfoType = ShowSideInfoType.NoSideInfo;
                            }

                            // The team with more penalties is shown. On equal counts, the longest
                            // times (the last sorted entries) are compared: own [20,70] against
                            // guest [40,100] shows the guest block because 70 < 100.
                            if (info.OwnPenCount == 0)
                            {
                                info.ShowType = ShowPenaltyType.OnePenalty_4Gst;
                            }
                            else if (info.GstPenCount == 0)
                            {
                                info.ShowType = ShowPenaltyType.OnePenalty_4Own;
                            }
                            else if (info.OwnPenCount > info.GstPenCount)
                            {
                                info.ShowType = ShowPenaltyType.OnePenalty_4Own;
                            }
                            else if (info.OwnPenCount < info.GstPenCount)
                            {
                                info.ShowType = ShowPenaltyType.OnePenalty_4Gst;
                            }
                            else if (info.OwnTeamTimes[info.OwnPenCount - 1] < info.GstTeamTimes[info.GstPenCount - 1])
                            {
                                info.ShowType = ShowPenaltyType.OnePenalty_4Gst;
                            }
                            else
                            {
                                info.ShowType = ShowPenaltyType.OnePenalty_4Own;
                            }
                        }

                        // A changed block hides the old side info in `eKHLone` mode. It then
                        // either moves the block across teams in one storyboard, when that
                        // storyboard lasts over 1 ms, or hides the old block and shows the new
                        // one.
                        if (info.ShowType != _penInfo.ShowType)
                        {
                            if (_penaltyShowType == (int)PenaltyShowTypeEnum.eKHLone)//4kHL
                            {
                                HideSideInfo(ref oldSideInfoType);
                            }

                            if ((_titleWnds[0].DeleteTeamToTeamSbDuration.TotalMilliseconds > 1) && (ShowPenaltyType.OnePenalty_4Own == _penInfo.ShowType) && (ShowPenaltyType.OnePenalty_4Gst == info.ShowType))
                            {
                                if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.DeleteTeam1toTeam2))
                                {
                                    _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.DeleteTeam1toTeam2);
                                }
                            }
                            else if ((_titleWnds[0].DeleteTeamToTeamSbDuration.TotalMilliseconds > 1) && (ShowPenaltyType.OnePenalty_4Gst == _penInfo.ShowType) && (ShowPenaltyType.OnePenalty_4Own == info.ShowType))
                            {
                                if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.DeleteTeam2toTeam1))
                                {
                                    _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.DeleteTeam2toTeam1);
                                }
                            }
                            else
                            {
                                if (_penInfo.ShowType == ShowPenaltyType.OnePenalty_4Own)
                                {
                                    if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.DisappearanceDelete1Team1))
                                    {
                                        _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.DisappearanceDelete1Team1);
                                    }
                                    // Going back to no penalty also queues the full-strength
                                    // storyboard for the team whose block disappears.
                                    if ((info.ShowType == ShowPenaltyType.NoPenalty) && (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.FullStrengthTeam1)))
                                    {
                                        _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.FullStrengthTeam1);
                                    }
                                }
                                else if (_penInfo.ShowType == ShowPenaltyType.OnePenalty_4Gst)
                                {
                                    if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.DisappearanceDelete1Team2))
                                    {
                                        _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.DisappearanceDelete1Team2);
                                    }
                                    if ((info.ShowType == ShowPenaltyType.NoPenalty) && (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.FullStrengthTeam2)))
                                    {
                                        _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.FullStrengthTeam2);
                                    }
                                }
                                if (info.ShowType == ShowPenaltyType.OnePenalty_4Own)
                                {
                                    if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.Delete1Team1))
                                    {
                                        _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.Delete1Team1);
                                    }
                                }
                                else if (info.ShowType == ShowPenaltyType.OnePenalty_4Gst)
                                {
                                    if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.Delete1Team2))
                                    {
                                        _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.Delete1Team2);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Separate mode shows all penalties or none; slot storyboards are driven
                        // by count changes per team.
                        info.ShowType = (info.OwnPenCount == 0) && (info.GstPenCount == 0) ? ShowPenaltyType.NoPenalty : ShowPenaltyType.AllPenalty_NxN;

                        //поведение в FIBA NHL (показ штрафного времени по отдельности):
                        if (info.GstPenCount != _penInfo.GstPenCount)
                        {
                            HideSideInfo(ref oldSideInfoType);

                            // A change of one moves a single slot: 0→1 shows slot 1, rising to 2
                            // or more shows slot 2, 1→0 hides slot 1. A drop from 3 to 2 matches
                            // no branch and queues nothing.
                            if (Math.Abs((int)info.GstPenCount - (int)_penInfo.GstPenCount) == 1)
                            {
                                if ((info.GstPenCount > _penInfo.GstPenCount) && (info.GstPenCount == 1))
                                {
                                    if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.Delete1Team2))
                                    {
                                        _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.Delete1Team2);
                                    }
                                }
                                else if ((info.GstPenCount > _penInfo.GstPenCount) && (info.GstPenCount >= 2))
                                {
                                    if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.Delete2Team2))
                                    {
                                        _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.Delete2Team2);
                                    }
                                }
                                else if ((info.GstPenCount < _penInfo.GstPenCount) && (info.GstPenCount == 1))
                                {
                                    if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.DisappearanceDelete2Team2))
                                    {
                                        // Going from two to one hides both slots and shows slot 1
                                        // again so the remaining penalty redraws in the first
                                        // slot. The three are queued together only when the slot-2
                                        // disappearance is not already queued.
                                        _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.DisappearanceDelete2Team2);
                                        _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.DisappearanceDelete1Team2);//сразу
                                        _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.Delete1Team2);
                                    }
                                }
                                else if ((info.GstPenCount < _penInfo.GstPenCount) && (info.GstPenCount == 0))
                                {
                                    if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.DisappearanceDelete1Team2))
                                    {
                                        _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.DisappearanceDelete1Team2);
                                    }
                                }
                            }
                            else if (Math.Abs((int)info.GstPenCount - (int)_penInfo.GstPenCount) >= 2)
                            {
                                if (info.GstPenCount > _penInfo.GstPenCount)
                                {
                                    if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.Delete1Team2))
                                    {
                                        _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.Delete1Team2);
                                    }
                                    if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.Delete2Team2))
                                    {
                                        _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.Delete2Team2);
                                    }
                                }
                                else if (info.GstPenCount < _penInfo.GstPenCount)
                                {
                                    if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.DisappearanceDelete2Team2))
                                    {
                                        _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.DisappearanceDelete2Team2);
                                    }
                                    if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.DisappearanceDelete1Team2))
                                    {
                                        _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.DisappearanceDelete1Team2);
                                    }
                                }
                            }

                        }
                        if (info.OwnPenCount != _penInfo.OwnPenCount)
                        {
                            HideSideInfo(ref oldSideInfoType);

                            if (Math.Abs((int)info.OwnPenCount - (int)_penInfo.OwnPenCount) == 1)
                            {
                                if ((info.OwnPenCount > _penInfo.OwnPenCount) && (info.OwnPenCount == 1))
                                {
                                    if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.Delete1Team1))
                                    {
                                        _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.Delete1Team1);
                                    }
                                }
                                else if ((info.OwnPenCount > _penInfo.OwnPenCount) && (info.OwnPenCount >= 2))
                                {
                                    if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.Delete2Team1))
                                    {
                                        _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.Delete2Team1);
                                    }
                                }
                                else if ((info.OwnPenCount < _penInfo.OwnPenCount) && (info.OwnPenCount == 1))
                                {
                                    if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.DisappearanceDelete2Team1))
                                    {
                                        _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.DisappearanceDelete2Team1);
                                        _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.DisappearanceDelete1Team1);
                                        _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.Delete1Team1);
                                    }
                                }
                                else if ((info.OwnPenCount < _penInfo.OwnPenCount) && (info.OwnPenCount == 0))
                                {
                                    if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.DisappearanceDelete1Team1))
                                    {
                                        _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.DisappearanceDelete1Team1);
                                    }
                                }
                            }
                            else if (Math.Abs((int)info.OwnPenCount - (int)_penInfo.OwnPenCount) >= 2)
                            {
                                if (info.OwnPenCount > _penInfo.OwnPenCount)
                                {
                                    if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.Delete1Team1))
                                    {
                                        _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.Delete1Team1);
                                    }
                                    if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.Delete2Team1))
                                    {
                                        _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.Delete2Team1);
                                    }
                                }
                                else if (info.OwnPenCount < _penInfo.OwnPenCount)
                                {
                                    if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.DisappearanceDelete2Team1))
                                    {
                                        _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.DisappearanceDelete2Team1);
                                    }
                                    if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.DisappearanceDelete1Team1))
                                    {
                                        _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.DisappearanceDelete1Team1);
                                    }
                                }
                            }
                        }
                    }
                    // `HideSideInfo` sets the local old type to `NoSideInfo`, so after an earlier
                    // call in this pass the old indicator's disappearance is not queued a second
                    // time.
                    if (info.SideInfoType != _penInfo.SideInfoType)
                    {
                        HideSideInfo(ref oldSideInfoType);

                        if (info.SideInfoType == ShowSideInfoType.EmptyNet_4Own)
                        {
                            if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.Team1EmptyNetAppearance))
                            {
                                _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.Team1EmptyNetAppearance);
                            }
                        }
                        else if (info.SideInfoType == ShowSideInfoType.EmptyNet_4Gst)
                        {
                            if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.Team2EmptyNetAppearance))
                            {
                                _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.Team2EmptyNetAppearance);
                            }
                        }
                        else if (info.SideInfoType == ShowSideInfoType.DelayedPenalty_4Own)
                        {
                            if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.Team1DelayedPenaltyAppearance))
                            {
                                _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.Team1DelayedPenaltyAppearance);
                            }

                        }
                        else if (info.SideInfoType == ShowSideInfoType.DelayedPenalty_4Gst)
                        {
                            if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.Team2DelayedPenaltyAppearance))
                            {
                                _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.Team2DelayedPenaltyAppearance);
                            }
                        }
                        else if (info.SideInfoType == ShowSideInfoType.NonStopPlay)
                        {
                            if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.NonStopPlayAppearance))
                            {
                                _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.NonStopPlayAppearance);
                            }
                        }
                    }
                    // Only types, counts and extra skaters are committed here; times and numbers
                    // are refreshed per frame by `SetPenaltyParams`.
                    _penInfo.ShowType = info.ShowType;
                    _penInfo.SideInfoType = info.SideInfoType;
                    _penInfo.GstPenCount = info.GstPenCount;
                    _penInfo.OwnPenCount = info.OwnPenCount;
                    _penInfo.GstPlusPlayer = info.GstPlusPlayer;
                    _penInfo.OwnPlusPlayer = info.OwnPlusPlayer;
                    _penInfo.GoalkeeperUsage = info.GoalkeeperUsage;
                }
            }
        }

        /// <summary>
        /// Queues the disappearance storyboard for the given side-info kind, unless one is already
        /// queued, and resets the caller's variable so repeated calls in one pass do nothing more.
        /// </summary>
        private void HideSideInfo(ref ShowSideInfoType old_type)
        {
            if (old_type == ShowSideInfoType.EmptyNet_4Own)
            {
                if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.Team1EmptyNetDisappearance))
                {
                    _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.Team1EmptyNetDisappearance);
                }
            }
            else if (old_type == ShowSideInfoType.EmptyNet_4Gst)
            {
                if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.Team2EmptyNetDisappearance))
                {
                    _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.Team2EmptyNetDisappearance);
                }
            }
            else if (old_type == ShowSideInfoType.DelayedPenalty_4Own)
            {
                if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.Team1DelayedPenaltyDisappearance))
                {
                    _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.Team1DelayedPenaltyDisappearance);
                }
            }
            else if (old_type == ShowSideInfoType.DelayedPenalty_4Gst)
            {
                if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.Team2DelayedPenaltyDisappearance))
                {
                    _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.Team2DelayedPenaltyDisappearance);
                }
            }
            else if (old_type == ShowSideInfoType.NonStopPlay)
            {
                if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.NonStopPlayDisappearance))
                {
                    _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.NonStopPlayDisappearance);
                }
            }
            old_type = ShowSideInfoType.NoSideInfo;//4KHL-параметры будут сброшены в ProcessPenalties
        }

        /// <summary>
        /// Queues disappearances for the penalty blocks still shown when the whole title starts to
        /// disappear. One-penalty modes return right after queuing their block; separate mode hides
        /// slot 2 before slot 1 for each team.
        /// </summary>
        private void ProcessPenaltiesOnDisappearance(Int64 currTime)//описание обработки штрафов при отриcовке команды DisappearanceSb
        {
            if ((!_bStopping) && (_sportTimePenalty != null))
            {
                lock (_penLock)
                {
                    if (_penInfo.ShowType == ShowPenaltyType.OnePenalty_4Own)
                    {
                        if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.DisappearanceDelete1Team1))
                        {
                            _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.DisappearanceDelete1Team1);
                            return;
                        }
                    }
                    else if (_penInfo.ShowType == ShowPenaltyType.OnePenalty_4Gst)
                    {
                        if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.DisappearanceDelete1Team2))
                        {
                            _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.DisappearanceDelete1Team2);
                            return;
                        }
                    }
                    else if (_penInfo.ShowType == ShowPenaltyType.AllPenalty_NxN)
                    {
                        if (_penInfo.GstPenCount == 2)
                        {
                            if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.DisappearanceDelete2Team2))
                            {
                                _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.DisappearanceDelete2Team2);
                            }
                            if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.DisappearanceDelete1Team2))
                            {
                                _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.DisappearanceDelete1Team2);
                            }
                        }
                        else if (_penInfo.GstPenCount == 1)
                        {
                            if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.DisappearanceDelete1Team2))
                            {
                                _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.DisappearanceDelete1Team2);
                            }
                        }

                        if (_penInfo.OwnPenCount == 2)
                        {
                            if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.DisappearanceDelete2Team1))
                            {
                                _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.DisappearanceDelete2Team1);
                            }
                            if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.DisappearanceDelete1Team1))
                            {
                                _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.DisappearanceDelete1Team1);
                            }
                        }
                        else if (_penInfo.OwnPenCount == 1)
                        {
                            if (!_storyboardsQueue.Contains(TitleWindowStoryboardTypes.DisappearanceDelete1Team1))
                            {
                                _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.DisappearanceDelete1Team1);
                            }
                        }
                    }
                }//lock
            }
        }

        /// <summary>
        /// Runs on every step but acts only on frame 0. It rounds the duration up to a multiple of
        /// two frames with a two-frame minimum and raises the matching animation event. With a
        /// hypothetical 40 ms frame, 130 ms becomes 160 ms, because 130 % 80 = 50 and 30 is added.
        /// </summary>
        private void ProcessFirstStoryboardFrame()
        {
            if (_currSbFrame == 0)
            {
                if (_currSbDuration < (2 * TitlePluginsInterfaces.Constants.s_frameDuration))
                {
                    _currSbDuration = 2 * TitlePluginsInterfaces.Constants.s_frameDuration;
                }
                int tmp = ((int)_currSbDuration) % (2 * TitlePluginsInterfaces.Constants.s_frameDuration); //making duration multiple of two frame duration
                if (tmp != 0)
                {
                    _currSbDuration += (2 * TitlePluginsInterfaces.Constants.s_frameDuration) - tmp;
                }
                if (_currSbType[0] == TitleWindowStoryboardTypes.AppearanceSb)
                {
                    this.RaiseTitleAnimationRunning();
                }
                else if (_currSbType[0] == TitleWindowStoryboardTypes.DisappearanceSb)
                {
                    this.RaiseTitleAnimationStopping();
                }
                else if (_currSbType[0] == TitleWindowStoryboardTypes.IdleSb)
                {
                    this.RaiseTitleAnimationRun();
                }
            }
        }

        /// <summary>
        /// Moves leading queue items matching the predicate into the list and stops at the first
        /// mismatch, so queue order is kept and later unrelated items stay queued.
        /// </summary>
        private void DequeueIf(List<TitleWindowStoryboardTypes> sbTypeList, Predicate<TitleWindowStoryboardTypes> pred)
        {
            while (_storyboardsQueue.Count > 0)
            {
                if (pred(_storyboardsQueue.Peek()))
                {
                    sbTypeList.Add(_storyboardsQueue.Dequeue());
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Gathers goals, assists and fouls from the runtime info plus the player row and team
        /// attributes for the window. A player that is not found passes null attributes.
        /// </summary>
        private void UpdateLastPlayerScoreFouls(GoalTitleWindow2 titlewnd, int teamId, int playerId)//основной поток титров
        {
            int nGoals, nAssists, nFouls;
            _gameRTInfo.GetPlayerInfo(teamId, playerId, out nGoals, out nAssists, out nFouls);
            TablesManager.PlayerDesc desc = GetPlayerByTeamIdAndButtonId(teamId, playerId);
            Dictionary<String, String> teamDescDict;
            _allTeams.TryGetValue(teamId.ToString(), out teamDescDict);
            if (titlewnd != null)
            {
                titlewnd.SetLastPlayerParams(teamId, playerId, nGoals, nAssists, nFouls, (desc != null) ? desc.KeyValueDict : null, teamDescDict);
            }
        }

        /// <summary>
        /// Advances the last-player storyboard. A queued request replaces the current one and
        /// starts at the current frame if the animation is before its midpoint, otherwise at the
        /// midpoint: with 50 frames, frame 10 continues at 10 and frame 40 at 25. Without requests
        /// it plays to the end, then `LastPlayerIdle`, then `LastPlayerNone`.
        /// </summary>
        private void NextFrameParams4LP(out TitleWindowStoryboardTypes4LP sbType4LP, out int frameNum4LP, out int teamId4LP, out int playerId4LP, out Boolean bUpdatePayerInfo)
        {
            bUpdatePayerInfo = false;
            if (_bRunning)
            {
                if (_storyboardsQueue4LP.Count > 0)//есть элементы в очереди - запускаем с нужными параметрами
                {
                    QueuedStoryboard4LP item = _storyboardsQueue4LP.Dequeue();
                    int nNewFrameNum4LP = 0;
                    // Starting from `None` or `Idle`, the new storyboard begins at frame 0.
                    if ((TitleWindowStoryboardTypes4LP.LastPlayerNone != _currSbType4LP) && (TitleWindowStoryboardTypes4LP.LastPlayerIdle != _currSbType4LP))
                    {
                        if (_currSbFrame4LP < (_lastSbFrame4LP / 2))//переходим на отрисовку исчезания с той же INT-позиции
                        {
                            nNewFrameNum4LP = _currSbFrame4LP;
                        }
                        else//анимация исчезания уже прошла середину - начинаем с позиции середины
                        {
                            nNewFrameNum4LP = _lastSbFrame4LP / 2;
                        }
                    }
                    _teamId4LP = item.TeamId;
                    _playerId4LP = item.PlayerId;
                    _currSbType4LP = item.SbType;
                    _currSbFrame4LP = nNewFrameNum4LP;
                    // The final frame is the duration divided by the frame length, using integer
                    // division.
                    _lastSbFrame4LP = (int)(_titleWnds[0].GetStoryboardDuration4LP(item.SbType).TotalMilliseconds) / TitlePluginsInterfaces.Constants.s_frameDuration;
                    bUpdatePayerInfo = true;
                }
                else if (TitleWindowStoryboardTypes4LP.LastPlayerNone != _currSbType4LP)//нет элементов в очереди - продолжаем крутить текущий анимационный Storyboard; по достижению конца - запускаем LastPlayerNone-Storyboard (перестает обновляться, крутим только последний кадр)
                {
                    if (_currSbFrame4LP < _lastSbFrame4LP)//продолжаем отыгрывать текущую анимацию
                    {
                        _currSbFrame4LP++;
                    }
                    else//текущая анимация завершена - переходим в анимационный Storyboard LastPlayerIdle
                    {
                        if (TitleWindowStoryboardTypes4LP.LastPlayerIdle != _currSbType4LP)
                        {
                            _teamId4LP = -1;
                            _playerId4LP = -1;
                            _currSbType4LP = TitleWindowStoryboardTypes4LP.LastPlayerIdle;//Idle должна быть непустой
                            _currSbFrame4LP = 0;
                            _lastSbFrame4LP = (int)(_titleWnds[0].GetStoryboardDuration4LP(TitleWindowStoryboardTypes4LP.LastPlayerIdle).TotalMilliseconds) / TitlePluginsInterfaces.Constants.s_frameDuration;
                        }
                        else//Idle закончилась (пустая) - переходим в пустую анимацию
                        {
                            _teamId4LP = -1;
                            _playerId4LP = -1;
                            _currSbType4LP = TitleWindowStoryboardTypes4LP.LastPlayerNone;//None должна быть пустой
                            _currSbFrame4LP = 0;
                            _lastSbFrame4LP = 0;
                        }
                    }
                }
                sbType4LP = _currSbType4LP;
                frameNum4LP = _currSbFrame4LP;
                teamId4LP = _teamId4LP;
                playerId4LP = _playerId4LP;
            }
            else//вышли из состояния _bRunning
            {
                if (_storyboardsQueue4LP.Count > 0)
                {
                    _storyboardsQueue4LP.Dequeue();
                }
                sbType4LP = TitleWindowStoryboardTypes4LP.LastPlayerNone;
                frameNum4LP = 0;
                teamId4LP = -1;
                playerId4LP = -1;
            }
        }

        /// <summary>
        /// Advances the main storyboard: it counts frames until the duration elapses, then chooses
        /// the next storyboard. It returns the current storyboard unchanged while not running or
        /// once stopped.
        /// </summary>
        private void NextFrameParams(out TitleWindowStoryboardTypes[] sbType, out int frameNum)
        {
            if (_bRunning)
            {
                ProcessFirstStoryboardFrame();
                if (_currSbType[0] != TitleWindowStoryboardTypes.Stopped)
                {
                    // A storyboard is finished once its elapsed frames cover its duration.
                    if ((_currSbFrame * TitlePluginsInterfaces.Constants.s_frameDuration) >= _currSbDuration)
                    {
                        // Clearing the flag when a goal storyboard ends lets `UpdateScores` queue
                        // the next goal.
                        if (_bInGoalProcessing)
                        {
                            if ((TitleWindowStoryboardTypes.Goal1Sb == _currSbType[0]) || (TitleWindowStoryboardTypes.Goal2Sb == _currSbType[0]))
                            {
                                _bInGoalProcessing = false;
                            }
                        }

                        if (_currSbType[0] == TitleWindowStoryboardTypes.AppearanceSb)
                        {
                            // The end of the appearance tells the FIFO that output can begin.
                            m_regionFifo.ReadyToGoEvent.Set();
                        }
                        TitleWindowStoryboardTypes tempSb = TitleWindowStoryboardTypes.IdleSb;
                        // An empty queue falls back to idle, a finished disappearance always leads
                        // to `Stopped`, and otherwise the next queued request is taken.
                        if ((_storyboardsQueue.Count == 0) && (_currSbType[0] != TitleWindowStoryboardTypes.DisappearanceSb))
                        {
                            tempSb = TitleWindowStoryboardTypes.IdleSb;
                        }
                        else if (_currSbType[0] == TitleWindowStoryboardTypes.DisappearanceSb)
                        {
                            tempSb = TitleWindowStoryboardTypes.Stopped;
                            if (_fifoPlayer != null)
                            {
                                // The FIFO player stops at an even frame two or three frames back:
                                // a global frame of 100 or 101 both give 98.
                                _fifoPlayer.StopAtFrame((_globalShot % 2) == 0 ? _globalShot - 2 : _globalShot - 3);
                            }
                        }
                        else if (_storyboardsQueue.Count > 0)
                        {
                            tempSb = _storyboardsQueue.Dequeue();
                        }

                        List<TitleWindowStoryboardTypes> sbTypeList = null;
                        switch (tempSb)
                        {
                            case TitleWindowStoryboardTypes.Stopped:
                            case TitleWindowStoryboardTypes.AppearanceSb:
                            case TitleWindowStoryboardTypes.IdleSb:
                            case TitleWindowStoryboardTypes.Goal1Sb:
                            case TitleWindowStoryboardTypes.Goal2Sb:
                            case TitleWindowStoryboardTypes.AddTimeAppearance:
                            case TitleWindowStoryboardTypes.AddTimeDisappearance:
                            case TitleWindowStoryboardTypes.Team1EmptyNetAppearance:
                            case TitleWindowStoryboardTypes.Team2EmptyNetAppearance:
                            case TitleWindowStoryboardTypes.Team1EmptyNetDisappearance:
                            case TitleWindowStoryboardTypes.Team2EmptyNetDisappearance:
                            case TitleWindowStoryboardTypes.Team1DelayedPenaltyAppearance:
                            case TitleWindowStoryboardTypes.Team2DelayedPenaltyAppearance:
                            case TitleWindowStoryboardTypes.Team1DelayedPenaltyDisappearance:
                            case TitleWindowStoryboardTypes.Team2DelayedPenaltyDisappearance:
                            case TitleWindowStoryboardTypes.NonStopPlayAppearance:
                            case TitleWindowStoryboardTypes.NonStopPlayDisappearance:
                                _currSbDuration = _titleWnds[0].GetStoryboardDuration(tempSb).TotalMilliseconds;
                                break;
                            // Disappearance first queues any penalty-block disappearances. If
                            // there are any, `DisappearanceSb` goes behind them and the recursive
                            // call dequeues the first one at once. `_bStopping` keeps that call
                            // from queuing penalty disappearances again.
                            case TitleWindowStoryboardTypes.DisappearanceSb:
                                _storyboardsQueue.Clear();
                                Int64 currTime = _globalShotAncTime + (_globalShot) * (Int64)((_fifoPool.FrameDurationMS * 10000D));
                                ProcessPenaltiesOnDisappearance(currTime);
                                _bStopping = true;
                                if (_storyboardsQueue.Count > 0)
                                {
                                    _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.DisappearanceSb);
                                    NextFrameParams(out sbType, out frameNum);
                                    return;
                                }
                                else
                                {
                                    _currSbDuration = _titleWnds[0].GetStoryboardDuration(tempSb).TotalMilliseconds;
                                }
                                break;
                            // Consecutive slot-appearance storyboards play together as one batch,
                            // timed by the first; a queue of [Delete1Team1, Delete1Team2, Goal1Sb]
                            // plays the first two together and the goal next.
                            case TitleWindowStoryboardTypes.Delete1Team1:
                            case TitleWindowStoryboardTypes.Delete1Team2:
                            case TitleWindowStoryboardTypes.Delete2Team1:
                            case TitleWindowStoryboardTypes.Delete2Team2:
                            case TitleWindowStoryboardTypes.FullStrengthTeam1:
                            case TitleWindowStoryboardTypes.FullStrengthTeam2:
                                _currSbDuration = _titleWnds[0].GetStoryboardDuration(tempSb).TotalMilliseconds;
                                sbTypeList = new List<TitleWindowStoryboardTypes>();
                                sbTypeList.Add(tempSb);
                                DequeueIf(sbTypeList, t => (t == TitleWindowStoryboardTypes.Delete1Team1) || (t == TitleWindowStoryboardTypes.Delete1Team2) || (t == TitleWindowStoryboardTypes.Delete2Team1) || (t == TitleWindowStoryboardTypes.Delete2Team2) || (t == TitleWindowStoryboardTypes.FullStrengthTeam1) || (t == TitleWindowStoryboardTypes.FullStrengthTeam2));
                                break;
                            case TitleWindowStoryboardTypes.DisappearanceDelete1Team1:
                            case TitleWindowStoryboardTypes.DisappearanceDelete1Team2:
                            case TitleWindowStoryboardTypes.DisappearanceDelete2Team1:
                            case TitleWindowStoryboardTypes.DisappearanceDelete2Team2:
                            case TitleWindowStoryboardTypes.DeleteTeam1toTeam2:
                            case TitleWindowStoryboardTypes.DeleteTeam2toTeam1:
                                _currSbDuration = _titleWnds[0].GetStoryboardDuration(tempSb).TotalMilliseconds;
                                sbTypeList = new List<TitleWindowStoryboardTypes>();
                                sbTypeList.Add(tempSb);
                                DequeueIf(sbTypeList, t => (t == TitleWindowStoryboardTypes.DisappearanceDelete1Team1) || (t == TitleWindowStoryboardTypes.DisappearanceDelete1Team2) || (t == TitleWindowStoryboardTypes.DisappearanceDelete2Team1) || (t == TitleWindowStoryboardTypes.DisappearanceDelete2Team2) || (t == TitleWindowStoryboardTypes.DeleteTeam1toTeam2) || (t == TitleWindowStoryboardTypes.DeleteTeam2toTeam1));
                                break;
                        }
                        // A single storyboard reuses or shrinks to a one-element array; a batch
                        // replaces the array.
                        _currSbFrame = 0;
                        if (sbTypeList == null)
                        {
                            if (_currSbType.Length > 1)
                            {
                                _currSbType = new TitleWindowStoryboardTypes[1];
                            }
                            _currSbType[0] = tempSb;
                        }
                        else
                        {
                            _currSbType = sbTypeList.ToArray();
                        }
                    }
                    else
                    {
                        _currSbFrame++;
                    }
                }
            }
            frameNum = _currSbFrame;
            sbType = _currSbType;
        }

        /// <summary>
        /// Claims a free FIFO buffer, waiting on the free event when none is available. A signal on
        /// the stop event (index 1) ends the wait with a null buffer. The global frame number
        /// increases on every call, buffer or not.
        /// </summary>
        private void NextBuffer(out int globalShot, out byte[] buffer)
        {
            lock (m_regionFifo)
            {
                buffer = null;
                while (true)
                {
                    m_regionFifo.GetFreeBuffer(ref buffer);
                    if (buffer == null)
                    {
                        if (WaitHandle.WaitAny(_waitHandles) != 0)
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                _globalShot++;
                globalShot = _globalShot;
            }
        }

        /// <summary>
        /// Reloads tables and team and player data, then builds slot parameters; selected players
        /// are requested only when groups and player selection are both enabled.
        /// </summary>
        private void LoadPlayers(Dictionary<String, String> xamlParams)
        {
            List<TitlePluginsInterfaces.PlayerDesc> selectedPlayers = new List<TitlePluginsInterfaces.PlayerDesc>();
            _tableManager.LoadPlayersInfo();
            _tableManager.GetTeamsInfoWithIDs(_allTeams);
            _tableManager.GetPlayersWithTeamIds(_allPlayers);

            if ((_titleDataObject != null) && _bUseGroups && _bUsePlayerSelection)
            {
                _titleDataObject.GetSelectedPlayers(selectedPlayers, typeof(GoalTitlePlugin), _guidSelectionID);
            }
            PreparePlayersParams4Xaml(_allPlayers, xamlParams, selectedPlayers);
        }

        private void PreparePlayersParams4Xaml(Dictionary<String, List<TablesManager.PlayerDesc>> allPlayers, Dictionary<String, String> xamlPlayersParams, List<TitlePluginsInterfaces.PlayerDesc> selectedPlayers4CurrentPlugin)
        {
            CreatePlayersProjection(allPlayers, selectedPlayers4CurrentPlugin);
            AddPlayerParams4XamlByTeam(TitlePluginsInterfaces.Constants.s_team1XamlId, _team1ProjectedPlayer, xamlPlayersParams);
            AddPlayerParams4XamlByTeam(TitlePluginsInterfaces.Constants.s_team2XamlId, _team2ProjectedPlayer, xamlPlayersParams);
        }

        /// <summary>
        /// Projections are rebuilt only when groups are used; otherwise the slot maps keep their
        /// earlier contents.
        /// </summary>
        private void CreatePlayersProjection(Dictionary<String, List<TablesManager.PlayerDesc>> allPlayers, List<TitlePluginsInterfaces.PlayerDesc> selectedPlayers4CurrentPlugin)
        {
            if (_bUseGroups)
            {
                _team1ProjectedPlayer.Clear();
                _team2ProjectedPlayer.Clear();
                foreach (GroupDesc group in _groups)
                {
                    CreateTeamPlayersProjection4Group(TitlePluginsInterfaces.Constants.s_team1BaseId, group, allPlayers, selectedPlayers4CurrentPlugin, _team1ProjectedPlayer);
                    CreateTeamPlayersProjection4Group(TitlePluginsInterfaces.Constants.s_team2BaseId, group, allPlayers, selectedPlayers4CurrentPlugin, _team2ProjectedPlayer);
                }
            }
        }

        /// <summary>
        /// Assigns a group's players to slots `group.Min` through `group.Max` in order, skipping
        /// `SortedStartPos` players first when sorted. With Min 1 and Max 3, five players fill
        /// slots 1, 2 and 3. A slot already claimed by an earlier group keeps its player, but the
        /// counter still advances.
        /// </summary>
        private void CreateTeamPlayersProjection4Group(String teamBaseId, GroupDesc group, Dictionary<String, List<TablesManager.PlayerDesc>> allPlayers, List<TitlePluginsInterfaces.PlayerDesc> selectedPlayers4CurrentPlugin, Dictionary<Int32, TablesManager.PlayerDesc> projectedPlayers)
        {
            List<TablesManager.PlayerDesc> teamPlayers;
            if (allPlayers.TryGetValue(teamBaseId, out teamPlayers))
            {
                IEnumerable<TablesManager.PlayerDesc> groupTeamPlayers = GetGroupPlayers(teamBaseId, teamPlayers, selectedPlayers4CurrentPlugin, group);
                int currXamlPlayerId = group.Min;
                foreach (TablesManager.PlayerDesc pd in ((group.Sorted == 0) ? groupTeamPlayers : groupTeamPlayers.Skip(group.SortedStartPos)))
                {
                    if (!projectedPlayers.ContainsKey(currXamlPlayerId))
                    {
                        projectedPlayers.Add(currXamlPlayerId, pd);
                    }
                    if (currXamlPlayerId++ >= group.Max)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Sorted groups order players by the integer value of a column, with missing or unparsable
        /// values counting as 0; a positive `Sorted` means ascending and a negative one descending.
        /// Unsorted groups keep players whose column fully matches the regex: `1|2` accepts 1 but
        /// rejects 12. The selection filter is applied on top.
        /// </summary>
        private IEnumerable<TablesManager.PlayerDesc> GetGroupPlayers(String teamBaseId, List<TablesManager.PlayerDesc> teamPlayers, List<TitlePluginsInterfaces.PlayerDesc> selectedPlayers, GroupDesc group)
        {
            IEnumerable<TablesManager.PlayerDesc> groupTeamPlayers;

            if (group.Sorted != 0)
            {
                Func<TablesManager.PlayerDesc, int> orderFn = (pd) =>
                {
                    string value;
                    pd.KeyValueDict.TryGetValue(group.ColumnName, out value);
                    int order;
                    int.TryParse(value, out order);
                    return order;
                };
                groupTeamPlayers = group.Sorted > 0 ? teamPlayers.OrderBy(orderFn) : teamPlayers.OrderByDescending(orderFn);
            }
            else
            {
                groupTeamPlayers = teamPlayers.Where(delegate (TablesManager.PlayerDesc p)
                {
                    String szValue;
                    if (p.KeyValueDict.TryGetValue(group.ColumnName, out szValue))
                    {
                        Regex re = new Regex(group.ColumnValue);
                        Match m = re.Match(szValue);
                        if (m.Success && (m.Value == szValue))
                        {
                            return true;
                        }
                    }
                    return false;
                });
            }
            if (_bUsePlayerSelection)
            {
                // A player survives only if some selected entry has the same team id string and a
                // number equal to the player's `Number` text.
                groupTeamPlayers = groupTeamPlayers.Where(p => selectedPlayers.Find(sp => (sp.TeamId.ToString() == teamBaseId) && (sp.PlayerNumber.ToString() == p.Number)) != null);
            }
            return groupTeamPlayers;
        }

        /// <summary>
        /// Turns every column of each slotted player into a named parameter; a name already present
        /// is left unchanged, so the first value wins.
        /// </summary>
        private void AddPlayerParams4XamlByTeam(String teamXamlId, Dictionary<Int32, TablesManager.PlayerDesc> projectedPlayers, Dictionary<String, String> xamlPlayersParams)
        {
            foreach (KeyValuePair<Int32, TablesManager.PlayerDesc> item in projectedPlayers)
            {
                foreach (KeyValuePair<String, String> attr in item.Value.KeyValueDict)
                {
                    String szParamName = String.Format(s_playerParamTemplate, teamXamlId, item.Key, attr.Key);
                    if (!xamlPlayersParams.ContainsKey(szParamName))
                    {
                        TitleWindowHelper.AddXamlParam(this, _titleWnds[0], xamlPlayersParams, szParamName, attr.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Matches a player by `ButtonId` equal to the button number. When the source offers
        /// `IRalleNiaPlayerInfo2`, it asks for the player's number and matches the `Number` column
        /// instead, falling back to the button if that call throws. Team 1 maps to index 1 and any
        /// other team to 0.
        /// </summary>
        private TablesManager.PlayerDesc GetPlayerByTeamIdAndButtonId(Int32 teamId, Int32 playerId)
        {
            List<TablesManager.PlayerDesc> teamPlayers;
            if (!_allPlayers.TryGetValue(teamId.ToString(), out teamPlayers))
            {
                return null;
            }

            String paramName = s_playerButtonIdParamName;
            String paramValue = playerId.ToString();

            lock (_slSportPlayerInfoLock)//экспериментальный код по получению номера игрока не из БД (по кнопке)
            {
                var ifo2 = _slSportPlayerInfo as IRalleNiaPlayerInfo2;
                if (ifo2 != null)
                {
                    Int32 nTeamId = teamId == 1 ? 1 : 0;

                    try
                    {
                        string strNumber;
                        ifo2.GetPlayerInfo(nTeamId, playerId, 0, out strNumber);
                        paramName = s_playerNumberParamName;
                        paramValue = strNumber;
                    }
                    catch
                    {

                    }
                }
            }

            return teamPlayers.Find(pd => { String szValue; return pd.KeyValueDict.TryGetValue(paramName, out szValue) && (szValue == paramValue); });
        }

        /// <summary>
        /// Adds up underscore-separated numbers and the shortcut goals: `1_2_0` with one extra goal
        /// gives 4. Non-numeric parts are skipped, and empty input returns the extra goals alone.
        /// </summary>
        private Int32 GetTotalScore(String scoreStr, Int32 nFutureGoals)
        {
            Int32 totalScore = nFutureGoals;
            if (String.IsNullOrEmpty(scoreStr))
            {
                return totalScore;
            }
            String[] scoreArray = scoreStr.Split('_');
            foreach (String scoreItem in scoreArray)
            {
                Int32 score = 0;
                if (Int32.TryParse(scoreItem, out score))
                {
                    totalScore += score;
                }
            }
            return totalScore;
        }

        /// <summary>
        /// Compares total goals with the values last shown and updates the shown value and the
        /// frame of change. A goal storyboard is queued only when the old value was non-empty, the
        /// total rose, the same storyboard is not queued and no goal is playing. `2` rising to 3
        /// animates, while the first load or a drop to 2 updates silently.
        /// </summary>
        private void UpdateScores()
        {
            String strTeam1Goals;
            String strTeam2Goals;
            _tableManager.GetTeamsGoals(out strTeam1Goals, out strTeam2Goals);

            Int32 nDBGoals1;
            // An unparsable or empty current value becomes -1, so any total counts as a change.
            if (!Int32.TryParse(_titleWindowParams.Team1Goals, out nDBGoals1))
            {
                nDBGoals1 = -1;
            }
            Int32 nDBGoals2;
            if (!Int32.TryParse(_titleWindowParams.Team2Goals, out nDBGoals2))
            {
                nDBGoals2 = -1;
            }
            Int32 nTotalGoals1 = GetTotalScore(strTeam1Goals, _nFutureGoal4Team1);
            Int32 nTotalGoals2 = GetTotalScore(strTeam2Goals, _nFutureGoal4Team2);

            if (nTotalGoals1 != nDBGoals1)
            {
                Boolean bTmpRes = String.IsNullOrEmpty(_titleWindowParams.Team1Goals);
                _titleWindowParams.Team1Goals = nTotalGoals1.ToString();
                _titleWindowParams.Team1GoalChangedShot = _globalShot;
                lock (_nextLock)
                {
                    if (!bTmpRes && !_storyboardsQueue.Contains(TitleWindowStoryboardTypes.Goal1Sb) && (nTotalGoals1 > nDBGoals1) && !_bInGoalProcessing)
                    {
                        _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.Goal1Sb);
                        _bInGoalProcessing = true;
                    }
                }
            }
            if (nTotalGoals2 != nDBGoals2)
            {
                Boolean bTmpResult = String.IsNullOrEmpty(_titleWindowParams.Team2Goals);
                _titleWindowParams.Team2Goals = nTotalGoals2.ToString();
                _titleWindowParams.Team2GoalChangedShot = _globalShot;
                lock (_nextLock)
                {
                    if (!bTmpResult && !_storyboardsQueue.Contains(TitleWindowStoryboardTypes.Goal2Sb) && (nTotalGoals2 > nDBGoals2) && !_bInGoalProcessing)
                    {
                        _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.Goal2Sb);
                        _bInGoalProcessing = true;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing without a configured column name. Otherwise it reloads team info and stores
        /// each team's value only when it parses as an integer and differs from the stored one.
        /// </summary>
        private void UpdateShotsOnGoal()
        {
            if (_titleWindowParams.ShotsOnGoalName == "")
            {
                return;
            }
            _tableManager.LoadTeamInfo();
            String szShotsOnGoalName1;
            String szShotsOnGoalName2;
            if (!_tableManager.GetValue4BothTeams(_titleWindowParams.ShotsOnGoalName, out szShotsOnGoalName1, out szShotsOnGoalName2))
            {
                return;
            }
            Int32 result;
            if (int.TryParse(szShotsOnGoalName1, out result) && (result != _titleWindowParams.GetShotsOnGoal(0)))
            {
                _titleWindowParams.SetShotsOnGoal(0, result);
            }
            if (int.TryParse(szShotsOnGoalName2, out result) && (result != _titleWindowParams.GetShotsOnGoal(1)))
            {
                _titleWindowParams.SetShotsOnGoal(1, result);
            }
        }

        /// <summary>
        /// Handles at most one changed counter per call, in the order team 1 scores, team 2 scores,
        /// team 1 fouls, team 2 fouls; the update thread calls it until it returns false. The
        /// version stored is the one returned with the event data. A last-player storyboard is
        /// queued only when the runtime info reports a real change.
        /// </summary>
        private Boolean UpdateGameRuntimeInformation()//обновляет GameRuntimeInformation; если обнаружены изменения информации о забивании и фолах: добавляет соотв. Storyboard в очередь; возвращает true, если изменения были
        {
            lock (_slSportPlayerInfoLock)
            {
                if (_slSportPlayerInfo == null)
                {
                    return false;
                }
                Int32 nTeamGamerId = 0;
                Int32 nGamerId = 0;
                Int32 nTotalFouls = 0;
                UInt32 unVersion, unVersion1, unVersion2, unVersion3, unVersion4;
                _slSportPlayerInfo.GetScoreInfoVersion(0, out unVersion1);
                _slSportPlayerInfo.GetScoreInfoVersion(1, out unVersion2);
                _slSportPlayerInfo.GetFoulsInfoVersion(0, out unVersion3);
                _slSportPlayerInfo.GetFoulsInfoVersion(1, out unVersion4);

                enumUpdationType eUpdType = enumUpdationType.None;
                if (_gameRTInfo.Team1ScoresInfoVersion != unVersion1)
                {
                    Int32 nScore;
                    _slSportPlayerInfo.GetLastPlayerScore(0, out nGamerId, out nScore, out unVersion);
                    _gameRTInfo.Team1ScoresInfoVersion = unVersion;
                    nTeamGamerId = 0;
                    if (_gameRTInfo.SetTeam1PlayerScore(nGamerId, nScore))
                    {
                        eUpdType = enumUpdationType.Score;
                    }
                }
                else if (_gameRTInfo.Team2ScoresInfoVersion != unVersion2)
                {
                    Int32 nScore;
                    _slSportPlayerInfo.GetLastPlayerScore(1, out nGamerId, out nScore, out unVersion);
                    _gameRTInfo.Team2ScoresInfoVersion = unVersion;
                    nTeamGamerId = 1;
                    if (_gameRTInfo.SetTeam2PlayerScore(nGamerId, nScore))
                    {
                        eUpdType = enumUpdationType.Score;
                    }
                }
                else if (_gameRTInfo.Team1FoulsInfoVersion != unVersion3)
                {
                    Int32 nPeriod;
                    _slSportPlayerInfo.GetLastPlayerFoulsPeriod(0, out nGamerId, out nPeriod, out unVersion);
                    _slSportPlayerInfo.GetPlayerFoulsTotal(0, nGamerId, out nTotalFouls);
                    _gameRTInfo.Team1FoulsInfoVersion = unVersion;
                    nTeamGamerId = 0;
                    if (_gameRTInfo.SetTeam1PlayerFoul(nGamerId, nPeriod, nTotalFouls))
                    {
                        eUpdType = enumUpdationType.Fouls;
                    }
                }
                else if (_gameRTInfo.Team2FoulsInfoVersion != unVersion4)
                {
                    Int32 nPeriod;
                    _slSportPlayerInfo.GetLastPlayerFoulsPeriod(1, out nGamerId, out nPeriod, out unVersion);
                    _slSportPlayerInfo.GetPlayerFoulsTotal(1, nGamerId, out nTotalFouls);
                    _gameRTInfo.Team2FoulsInfoVersion = unVersion;
                    nTeamGamerId = 1;
                    if (_gameRTInfo.SetTeam2PlayerFoul(nGamerId, nPeriod, nTotalFouls))
                    {
                        eUpdType = enumUpdationType.Fouls;
                    }
                }
                else
                {
                    return false;
                }
                if (enumUpdationType.Fouls == eUpdType)//StoryBoard for LastPlayerFouls
                {
                    _storyboardsQueue4LP.Enqueue(new QueuedStoryboard4LP(TitleWindowStoryboardTypes4LP.LastPlayerFouls, nTeamGamerId, nGamerId));
                }
                else if (enumUpdationType.Score == eUpdType)//StoryBoard for LastPlayerScore
                {
                    _storyboardsQueue4LP.Enqueue(new QueuedStoryboard4LP(TitleWindowStoryboardTypes4LP.LastPlayerScore, nTeamGamerId, nGamerId));
                }
                return true;
            }
        }

        /// <summary>
        /// Records the current versions and player count as a baseline, so events that already
        /// existed at start do not trigger last-player animations.
        /// </summary>
        private void LoadGameRuntimeInformation()
        {
            lock (_slSportPlayerInfoLock)
            {
                if (_slSportPlayerInfo == null)
                {
                    return;
                }
                Int32 nMaxPlayersCount;
                UInt32 unVersion;
                _slSportPlayerInfo.GetMaxNumPlayers(out nMaxPlayersCount);
                _gameRTInfo.SetPlayersNumber(nMaxPlayersCount);
                _slSportPlayerInfo.GetScoreInfoVersion(0, out unVersion);
                _gameRTInfo.Team1ScoresInfoVersion = unVersion;
                _slSportPlayerInfo.GetScoreInfoVersion(1, out unVersion);
                _gameRTInfo.Team2ScoresInfoVersion = unVersion;
                _slSportPlayerInfo.GetFoulsInfoVersion(0, out unVersion);
                _gameRTInfo.Team1FoulsInfoVersion = unVersion;
                _slSportPlayerInfo.GetFoulsInfoVersion(1, out unVersion);
                _gameRTInfo.Team2FoulsInfoVersion = unVersion;
            }
        }

        /// <summary>
        /// Pushes the same parameters to every window that exists; empty slots are skipped.
        /// </summary>
        private void SetXamlParams(Dictionary<String, String> xamlParams)
        {
            foreach (GoalTitleWindow2 goalWnd in _titleWnds)
            {
                if (goalWnd != null)
                {
                    goalWnd.SetSeveralParams(xamlParams);
                }
            }
        }

        /// <summary>
        /// Replaces the list with the groups from the file and throws `TitlePluginException` when
        /// the root element name differs. Exceptions from reading or parsing the document
        /// propagate.
        /// </summary>
        private void LoadGroups(String fileName, List<GroupDesc> groups)
        {
            groups.Clear();
            XDocument doc = XDocument.Load(fileName);
            if (String.Compare(doc.Root.Name.ToString(), s_groupsRoot) != 0)
            {
                throw new TitlePluginException("There is no root element '<{0}>'", s_groupsRoot);
            }
            foreach (XElement groupElement in doc.Root.Elements(s_group))
            {
                GroupDesc group = new GroupDesc();
                group.Load(groupElement);
                groups.Add(group);
            }
        }

        #region Implementation of abstract properties from base class

        public override String Description
        {
            get
            {
                return "This plug-in shows a goal title";
            }
        }

        public override bool FullScreenTitle
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returning true lets the host run several animation threads, one per window created by
        /// `InitializeInternal`.
        /// </summary>
        public override bool SupportedMultithreading
        {
            get
            {
                return true;
            }
        }

        public override bool SupportedRunTimeConfig
        {
            get
            {
                return false;
            }
        }

        public override String Name
        {
            get
            {
                return "Goal title plug-in";
            }
        }

        #endregion

        #region Implementation of abstract methods from base class.

        /// <summary>
        /// Allocates one window slot per processor; `InitializeTitleWndInternal` fills the slots
        /// later.
        /// </summary>
        protected override void InitializeInternal(int processorsNum, int fifoSize)
        {
            _titleWnds = new GoalTitleWindow2[processorsNum];
            InitSportPlayerInfo();
        }

        protected override void DeinitializeInternal()
        {
            _titleWnds = null;
            DeinitSportPlayerInfo();
        }

        /// <summary>
        /// Renders one frame. Under `_nextLock` it advances both storyboard machines and claims a
        /// buffer, then fills and renders this thread's window outside the lock. It reschedules
        /// itself until stopped.
        /// </summary>
        unsafe protected override void AnimationThread(int threadNum)
        {
            byte[] bufferData;
            TitleWindowStoryboardTypes[] sbType;
            TitleWindowStoryboardTypes4LP sbType4LP;
            int frameNum, globalNum, frameNum4LP, teamId4LP, playerId4LP;
            Boolean bNeedUpdate4LP;
            lock (_nextLock)
            {
                NextFrameParams4LP(out sbType4LP, out frameNum4LP, out teamId4LP, out playerId4LP, out bNeedUpdate4LP);
                NextFrameParams(out sbType, out frameNum);
                NextBuffer(out globalNum, out bufferData);
            }
            // A null buffer means the stop event fired while waiting, so nothing is rendered for
            // this step.
            if (bufferData != null)
            {
                m_renderTargerBMPs[threadNum].Clear();

                if (_sportTime != null)//времени секундомера
                {
                    // The frame time is the anchor plus (frame − shift) frame lengths in ticks.
                    // With a 40 ms frame (400000 ticks), frame 100 and shift 2 give anchor + 98 ×
                    // 400000.
                    Int64 currTime = _globalShotAncTime + (globalNum - _nTimeShift) * (Int64)((_fifoPool.FrameDurationMS * 10000D));
                    SetPenaltyParams(_titleWnds[threadNum], currTime);
                    SetTimeParams(_titleWnds[threadNum], currTime);
                }
                SetAddTime(_titleWnds[threadNum], sbType[0], frameNum);
                SetGoals(_titleWnds[threadNum], sbType[0]);
                SetShotsOnGoal(_titleWnds[threadNum], sbType[0]);
                // Player details are refreshed when a new last-player storyboard starts, or when
                // the window shows a different player than requested.
                if (bNeedUpdate4LP || _titleWnds[threadNum].IsAnotherLastPlayer(teamId4LP, playerId4LP))//обновление - основной поток 25fps
                {
                    UpdateLastPlayerScoreFouls(_titleWnds[threadNum], teamId4LP, playerId4LP);
                }
                _titleWnds[threadNum].SetAnimationFrame4LP(sbType4LP, frameNum4LP);
                _titleWnds[threadNum].SetAnimationFrame(sbType, frameNum);
                m_titleWndCtrls[threadNum].UpdateLayout();
                m_renderTargerBMPs[threadNum].Render(m_titleWndCtrls[threadNum]);
                // Pinning the managed buffer lets `CopyPixels` write straight into it; the copied
                // rectangle is one row shorter than the full height.
                fixed (byte* pBufferData = bufferData)
                {
                    m_renderTargerBMPs[threadNum].CopyPixels(new Int32Rect(0, 0, (int)_width, (int)_height - 1), new IntPtr(pBufferData), (int)(_width * _height * _bpps), (int)(_width * _bpps));
                }
                m_regionFifo.AddReadyBuffer(bufferData, globalNum);
                // Every 50th frame (number % 50 == 49), if the wall clock is ahead of the frame
                // clock by more than two frames, the anchor moves forward in whole two-frame
                // steps. With 800000-tick steps and a 2000000-tick lag it moves 1600000; it never
                // moves backward.
                if ((globalNum % 50) == 49)
                {
                    Int64 currentTicks = DateTime.Now.Ticks;
                    Int64 currentNativeTicks = _globalShotAncTime + globalNum * (Int64)((_fifoPool.FrameDurationMS * 10000D));//Если новый кадр (globalNum) придет слишком рано - то, currentNativeTicks будет сильно отставать от currentTicks, получится, что нет синхронизации.
                    Int32 gap = 2 * (int)(_fifoPool.FrameDurationMS * 10000D);
                    if (currentTicks > currentNativeTicks + gap)//время, установленное на 50-м кадре, заметно отстает от текущего системного
                    {
                        _globalShotAncTime += ((currentTicks - currentNativeTicks) / gap) * gap;
                    }
                }
            }
            // Rescheduling through the dispatcher keeps this thread producing frames until the
            // stopped storyboard is reached or running ends.
            if ((sbType[0] != TitleWindowStoryboardTypes.Stopped) && _bRunning)
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => this.AnimationThread(threadNum)));//раз в 25fps, унаследовано
            }
        }

        /// <summary>
        /// Creates and loads the window for one slot and exposes its control. It throws on a bad
        /// index, an unresolvable xaml path or a missing control, and clamps the FIFO size into its
        /// limits.
        /// </summary>
        protected override void InitializeTitleWndInternal(int titleWndNum)
        {
            if ((titleWndNum < 0) || (titleWndNum >= m_titleWndsCount))
            {
                throw new IndexOutOfRangeException(String.Format("GoalTitlePlugin::InitializeTitleWndInternal titleWndNum out of range ({0})", titleWndNum));
            }
            _titleWnds[titleWndNum] = new GoalTitleWindow2(this);
            if (_titleWnds[titleWndNum] == null)
            {
                throw new OutOfMemoryException("GoalTitlePlugin::InitializeTitleWndInternal Unable to allocate title window");
            }
            _titleWnds[titleWndNum].SetLogger(_logger);
            _titleWnds[titleWndNum].SetShotsOnGoalName(_titleWindowParams.ShotsOnGoalName);
            String xamlFileFullPath = GetFullPath(this._xamlFile);
            if (String.IsNullOrEmpty(xamlFileFullPath))
            {
                throw new InvalidOperationException("GoalTitlePlugin::InitializeTitleWndInternal Xaml file isn't selected");//возникает, если невозможно определить имя файла (полный путь) xaml, соотв. титру.
            }
            _titleWnds[titleWndNum].LoadXaml(xamlFileFullPath);
            _titleWnds[titleWndNum].GetUserControl(out m_titleWndCtrls[titleWndNum]);
            if (m_titleWndCtrls[titleWndNum] == null)
            {
                throw new InvalidOperationException("GoalTitlePlugin::InitializeTitleWndInternal Unable to initialize title window in goal title plug-in.");
            }
            // The stored size may come unclamped from `LoadInternal`, where a missing attribute
            // parses as 0, so it is clamped again here: 0 becomes 4 and 12 becomes 10.
            if (_nFifoSize < s_nMinFifoSize)
            {
                _fifoSize = s_nMinFifoSize;
            }
            else if (_nFifoSize > s_nMaxFifoSize)
            {
                _fifoSize = s_nMaxFifoSize;
            }
            else
            {
                _fifoSize = _nFifoSize;
            }
        }

        protected override void DeinitializeTitleWndInternal(int titleWndNum)
        {
            _titleWnds[titleWndNum] = null;
        }

        /// <summary>
        /// Polls scores, penalties and runtime events every 500 ms until the stop event is set. A
        /// `TimeoutException` is ignored and the loop continues, while any other exception
        /// propagates out of the method.
        /// </summary>
        protected override void UpdateThread()
        {
            while (true)
            {
                try
                {
                    UpdateScores();//обновление раздела Scores (Очки) в слоях титров
                    ProcessPenalties();
                    // Drains every pending score and foul event before the next wait.
                    while (UpdateGameRuntimeInformation()) { }//вычитка и обработка событий (гол, фол), необходимых в LastPlayer
                    // Shots are reloaded every `_updateTeamInfoSec` seconds; 0 disables the
                    // refresh.
                    if ((_updateTeamInfoSec > 0) && DateTime.Now > _updateShotsBase)
                    {
                        UpdateShotsOnGoal();
                        _updateShotsBase = DateTime.Now + TimeSpan.FromSeconds(_updateTeamInfoSec);
                    }
                    if (_updateThreadStopEvent.WaitOne(s_updateTimeout))
                    {
                        break;
                    }
                }
                catch (TimeoutException)
                {

                }
            }
        }

        /// <summary>
        /// Ordered start: groups (load errors are logged), dynamic sources, the database manager,
        /// reset of shortcut goals, the database load (needs window 0), baseline event versions and
        /// the shots schedule. A first `UpdateScores` then fills goals without animation, because
        /// the shown values are still empty, before polling starts.
        /// </summary>
        protected override void StartDataUpdating()
        {
            if (!String.IsNullOrEmpty(_szGroupsFile))
            {
                try
                {
                    LoadGroups(GetFullPath(_szGroupsFile), _groups);
                }
                catch (TitlePluginException ex)
                {
                    if (_logger != null)
                    {
                        _logger.LogText("Unable to load group file. File name: " + _szGroupsFile + ".\n Exception: " + ex.ToString());
                    }
                }
            }
            InitializeDynamicSources();
            _tableManager.CreateDatabaseMgr();
            _nFutureGoal4Team1 = 0;
            _nFutureGoal4Team2 = 0;
            _bInGoalProcessing = false;

            LoadDataBase();
            LoadGameRuntimeInformation();

            _updateShotsBase = DateTime.Now + TimeSpan.FromSeconds(_updateTeamInfoSec);
            UpdateScores();
            StartUpdate();

        }

        /// <summary>
        /// Stops polling, then dynamic sources, then the database manager; any exception is
        /// swallowed so shutdown continues.
        /// </summary>
        protected override void StopDataUpdating()
        {
            try
            {
                StopUpdate();
                DeinitializeDynamicSources();
                _tableManager.FreeDatabaseMgr();
            }
            catch { }
        }

        /// <summary>
        /// Resets per-run state before animation begins: the wait handles used by `NextBuffer`, the
        /// named-timer indices, goal and penalty state, both queues and the frame-time anchor. With
        /// window 0 present, it also seeds the appearance storyboard.
        /// </summary>
        protected override void StartInternal()
        {
            _waitHandles = new WaitHandle[] { m_regionFifo.HasFreeEvent, m_animationStopEvent };

            GetTimeIndicies();

            _bInGoalProcessing = false;
            _nFutureGoal4Team1 = 0;
            _nFutureGoal4Team2 = 0;
            _penInfo.ShowType = ShowPenaltyType.NoPenalty;
            _penInfo.SideInfoType = ShowSideInfoType.NoSideInfo;
            _penInfo.GstPenCount = 0;
            _penInfo.OwnPenCount = 0;
            _penInfo.GstPlusPlayer = 0;
            _penInfo.OwnPlusPlayer = 0;
            _storyboardsQueue.Clear();
            _storyboardsQueue4LP.Clear();
            _bStopping = false;

            _globalShotAncTime = DateTime.Now.Ticks;
            if (_titleWnds[0] != null)
            {
                _currSbType = new TitleWindowStoryboardTypes[] { TitleWindowStoryboardTypes.AppearanceSb };
                _currSbFrame = 0;
                _currSbDuration = _titleWnds[0].AppearanceSbDuration.TotalMilliseconds;
            }

            _bStarted = true;
        }

        /// <summary>
        /// Stopping is requested through the queue; `NextFrameParams` reaches `DisappearanceSb`,
        /// hides penalty blocks and then switches to `Stopped`.
        /// </summary>
        protected override bool StopInternal()
        {
            _storyboardsQueue.Enqueue(TitleWindowStoryboardTypes.DisappearanceSb);
            return true;
        }

        protected override void AbortInternal()
        {
            _bStarted = false;
        }

        /// <summary>
        /// The dialog is shown only before `Start`; otherwise `bOK` stays true and nothing changes.
        /// Accepted values are clamped, and paths are stored relative to the project path.
        /// </summary>
        protected override void ShowConfigDialogInternal(Window owner, out bool bOK)
        {
            bOK = true;
            if (!_bStarted)
            {
                GoalTitlePluginConfigDialog gtpcd = new GoalTitlePluginConfigDialog();
                gtpcd.XamlFile = GetFullPath(_xamlFile);
                gtpcd.DatabaseAddr = m_dataBaseAddress;
                gtpcd.GroupsFile = GetFullPath(_szGroupsFile);
                gtpcd.SelectionTitle = _szTitle;
                gtpcd.UseGroups = _bUseGroups;
                gtpcd.UsePlayerSelection = _bUsePlayerSelection;
                gtpcd.MaxPlayersCount = _nMaxPlayersCount;
                gtpcd.UseGoalShortCuts = _useGoalShortCuts;
                gtpcd.PenaltyShowType = _penaltyShowType;
                // The dialog works in whole minutes: 0 seconds means off, and the dialog then
                // offers the 3-minute default.
                if (_nonStopPlaySec > 0)
                {
                    gtpcd.ShowNonStopTimer = true;
                    gtpcd.NonStopLimitInMinutes = _nonStopPlaySec / 60;
                }
                else
                {
                    gtpcd.ShowNonStopTimer = false;
                    gtpcd.NonStopLimitInMinutes = s_nNonStopPlayDefSec / 60;
                }
                gtpcd.UpdateTeamInfoSec = _updateTeamInfoSec;
                gtpcd.ShotsOnGoalName = _titleWindowParams.ShotsOnGoalName;
                gtpcd.FifoSize = _nFifoSize;
                gtpcd.TimeShift = _nTimeShift;
                gtpcd.AlignTimeAnother = _bAlignTimeAnother;
                gtpcd.UseSQL = _bUseSQL;
                gtpcd.SQLConfigFile = GetFullPath(_szSQLConfigFile);

                gtpcd.Plugin = this;
                gtpcd.Owner = owner;
                bOK = gtpcd.ShowDialog().GetValueOrDefault();
                if (bOK)
                {
                    _xamlFile = MakeRelativePath(m_projectPath, gtpcd.XamlFile);
                    m_bUseDefaultFile = gtpcd.UseDefaultXaml;
                    m_dataBaseAddress = gtpcd.DatabaseAddr;
                    _tableManager.DataBaseAddress = m_dataBaseAddress;
                    _szGroupsFile = MakeRelativePath(m_projectPath, gtpcd.GroupsFile);
                    _szTitle = gtpcd.SelectionTitle;
                    _bUseGroups = gtpcd.UseGroups;
                    _bUsePlayerSelection = gtpcd.UsePlayerSelection;
                    _nMaxPlayersCount = gtpcd.MaxPlayersCount;
                    _useGoalShortCuts = gtpcd.UseGoalShortCuts;
                    _penaltyShowType = gtpcd.PenaltyShowType;
                    if (!gtpcd.ShowNonStopTimer)
                    {
                        _nonStopPlaySec = 0;
                    }
                    else
                    {
                        // Minutes become seconds within 30..86400, so 0 minutes stores 30 seconds.
                        _nonStopPlaySec = gtpcd.NonStopLimitInMinutes * 60;
                        if (_nonStopPlaySec < s_nNonStopPlayMinSec)
                        {
                            _nonStopPlaySec = s_nNonStopPlayMinSec;
                        }
                        else if (_nonStopPlaySec > s_nNonStopPlayMaxSec)
                        {
                            _nonStopPlaySec = s_nNonStopPlayMaxSec;
                        }
                    }
                    _updateTeamInfoSec = (gtpcd.UpdateTeamInfoSec < 0) ? 0 : gtpcd.UpdateTeamInfoSec;
                    _titleWindowParams.ShotsOnGoalName = gtpcd.ShotsOnGoalName;
                    if (gtpcd.FifoSize < s_nMinFifoSize)
                    {
                        _nFifoSize = s_nMinFifoSize;
                    }
                    else if (gtpcd.FifoSize > s_nMaxFifoSize)
                    {
                        _nFifoSize = s_nMaxFifoSize;
                    }
                    else
                    {
                        _nFifoSize = gtpcd.FifoSize;
                    }
                    if (gtpcd.TimeShift < s_nMinTimeShift)
                    {
                        _nTimeShift = s_nMinTimeShift;
                    }
                    else if (gtpcd.TimeShift > s_nMaxTimeShift)
                    {
                        _nTimeShift = s_nMaxTimeShift;
                    }
                    else
                    {
                        _nTimeShift = gtpcd.TimeShift;
                    }
                    _bAlignTimeAnother = gtpcd.AlignTimeAnother;
                    _bUseSQL = gtpcd.UseSQL;
                    _szSQLConfigFile = MakeRelativePath(m_projectPath, gtpcd.SQLConfigFile);
                }
            }
        }

        protected override void ShowRunTimeConfigDialogInternal(Window owner, Boolean bOnStart, out bool bOk)
        {
            bOk = true;
        }

        /// <summary>
        /// Writes every setting as a string attribute; `LoadInternal` reads the same names back.
        /// </summary>
        protected override void SaveInternal(XmlElement pluginElement)
        {
            if (pluginElement == null)
            {
                throw new ArgumentNullException("pluginElement");
            }
            pluginElement.SetAttribute(s_xamlFile, _xamlFile);
            pluginElement.SetAttribute(s_databaseAddr, _tableManager.DataBaseAddress);
            pluginElement.SetAttribute(s_groupsFile, _szGroupsFile);
            pluginElement.SetAttribute(s_title, _szTitle);
            pluginElement.SetAttribute(s_useGroups, _bUseGroups.ToString());
            pluginElement.SetAttribute(s_usePlayerSelection, _bUsePlayerSelection.ToString());
            pluginElement.SetAttribute(s_maxPlayersCount, _nMaxPlayersCount.ToString());
            pluginElement.SetAttribute(s_useGoalShortCuts, _useGoalShortCuts.ToString());
            pluginElement.SetAttribute(s_penaltyShowType, _penaltyShowType.ToString());
            pluginElement.SetAttribute(s_nonStopLimitSec, _nonStopPlaySec.ToString());
            pluginElement.SetAttribute(s_updateTeamInfoSec, _updateTeamInfoSec.ToString());
            pluginElement.SetAttribute(s_shotsOnGoalName, _titleWindowParams.ShotsOnGoalName);
            pluginElement.SetAttribute(s_nFifoSize, _nFifoSize.ToString());
            pluginElement.SetAttribute(s_nTimeShift, _nTimeShift.ToString());
            pluginElement.SetAttribute(s_showOnStart, _bShowOnStart.ToString());
            pluginElement.SetAttribute(s_alignTimeAnother, _bAlignTimeAnother.ToString());
            pluginElement.SetAttribute(s_useSQL, _bUseSQL.ToString());
            pluginElement.SetAttribute(s_sqlConfigFile, _szSQLConfigFile);
        }

        /// <summary>
        /// `TryParse` leaves 0 or false when an attribute is missing or invalid. So a missing time
        /// shift becomes 0, not 2, a missing non-stop limit disables the timer, and a missing FIFO
        /// size is clamped to 4 later.
        /// </summary>
        protected override void LoadInternal(XmlElement pluginElement)
        {
            if (pluginElement == null)
            {
                throw new ArgumentNullException("pluginElement");
            }
            _xamlFile = pluginElement.GetAttribute(s_xamlFile);
            m_dataBaseAddress = pluginElement.GetAttribute(s_databaseAddr);
            _tableManager.DataBaseAddress = pluginElement.GetAttribute(s_databaseAddr);
            _szGroupsFile = pluginElement.GetAttribute(s_groupsFile);
            _szTitle = pluginElement.GetAttribute(s_title);
            bool.TryParse(pluginElement.GetAttribute(s_useGroups), out _bUseGroups);
            bool.TryParse(pluginElement.GetAttribute(s_usePlayerSelection), out _bUsePlayerSelection);
            int.TryParse(pluginElement.GetAttribute(s_maxPlayersCount), out _nMaxPlayersCount);
            bool.TryParse(pluginElement.GetAttribute(s_useGoalShortCuts), out _useGoalShortCuts);
            // Older configurations without `PenaltyShowType` are mapped from the boolean
            // `ShowPenalty4KHL` to `eKHLone` or `eSeparatePenalty`.
            String szPenaltyShowType = pluginElement.GetAttribute(s_penaltyShowType);
            if (!String.IsNullOrEmpty(szPenaltyShowType))
            {
                int.TryParse(szPenaltyShowType, out _penaltyShowType);
            }
            else
            {
                Boolean bTmp = false;
                bool.TryParse(pluginElement.GetAttribute(s_showPenalty4KHL), out bTmp);
                _penaltyShowType = bTmp ? ((int)PenaltyShowTypeEnum.eKHLone) : ((int)PenaltyShowTypeEnum.eSeparatePenalty);
            }
            int.TryParse(pluginElement.GetAttribute(s_nonStopLimitSec), out _nonStopPlaySec);
            int.TryParse(pluginElement.GetAttribute(s_updateTeamInfoSec), out _updateTeamInfoSec);
            _titleWindowParams.ShotsOnGoalName = pluginElement.GetAttribute(s_shotsOnGoalName);
            int.TryParse(pluginElement.GetAttribute(s_nFifoSize), out _nFifoSize);
            int.TryParse(pluginElement.GetAttribute(s_nTimeShift), out _nTimeShift);
            bool.TryParse(pluginElement.GetAttribute(s_showOnStart), out _bShowOnStart);
            bool.TryParse(pluginElement.GetAttribute(s_alignTimeAnother), out _bAlignTimeAnother);
            bool.TryParse(pluginElement.GetAttribute(s_useSQL), out _bUseSQL);
            _szSQLConfigFile = pluginElement.GetAttribute(s_sqlConfigFile);

        }

        #endregion

        #region Implementation of ICloneable

        /// <summary>
        /// Copies configuration only; the new instance starts with fresh runtime state. The nested
        /// initializers set properties on the new instance's own tables manager and window
        /// parameters.
        /// </summary>
        public object Clone()
        {
            return new GoalTitlePlugin()
            {
                XamlFile = XamlFile,
                m_dataBaseAddress = m_dataBaseAddress,
                _tableManager = { DataBaseAddress = _tableManager.DataBaseAddress },
                m_projectPath = m_projectPath,
                _szGroupsFile = _szGroupsFile,
                _szTitle = _szTitle,
                _bUseGroups = _bUseGroups,
                _bUsePlayerSelection = _bUsePlayerSelection,
                _nMaxPlayersCount = _nMaxPlayersCount,
                _useGoalShortCuts = _useGoalShortCuts,
                _penaltyShowType = _penaltyShowType,
                _nonStopPlaySec = _nonStopPlaySec,
                _updateTeamInfoSec = _updateTeamInfoSec,
                _nFifoSize = _nFifoSize,
                _nTimeShift = _nTimeShift,
                _bShowOnStart = _bShowOnStart,
                _bAlignTimeAnother = _bAlignTimeAnother,
                _bUseSQL = _bUseSQL,
                _szSQLConfigFile = _szSQLConfigFile,
                _titleWindowParams = { ShotsOnGoalName = _titleWindowParams.ShotsOnGoalName }
            };
        }


        #endregion

        #region Implementation of ITimerUser

        /// <summary>
        /// Must be called before the update thread exists, or it throws. Each timer interface is
        /// taken from the one object, and any interface the object lacks stays null.
        /// </summary>
        public void SetTimerObject([In, MarshalAs(UnmanagedType.IUnknown)] object timerObject)
        {
            if (_updateThread != null)
            {
                throw new InvalidOperationException();
            }
            _sportTime = timerObject as ISLVHLSportTime;
            _sportTime2 = timerObject as ISLVHLSportTime2;
            _sportTime4 = timerObject as ISLVHLSportTime4;
            _sportTimePenalty = timerObject as ISLVHLSportPenaltyTime;
            _sportTimePenalty2 = timerObject as ISLVHLSportPenaltyTime2;
            _sportAdditionTime = timerObject as ISLVHLSportAdditionTime;
            _sportTimeExt = timerObject as ISLVHLSportTimeExt;
            _sportGoalkeeperUsage = timerObject as ISLVHLSportGoalkeeperUsage;
            _sportNonStopPlayTime = timerObject as ISLVHLSportNonStopPlayTime;
        }

        #endregion

        #region ITitleDataObjectUser

        /// <summary>
        /// Registers this plug-in's selection type only when groups and player selection are
        /// enabled, so those settings must be loaded before this call.
        /// </summary>
        public void SetDataObject(ITitleDataObject obj)
        {
            _titleDataObject = obj;
            if (_bUseGroups)
            {
                if (_bUsePlayerSelection && (_titleDataObject != null))
                {
                    _titleDataObject.RegisterType(new TypeDesc()
                    {
                        FriendlyName = _szTitle,
                        Type = typeof(GoalTitlePlugin),
                        MaxSelectedPlayers = _nMaxPlayersCount,
                        TypeId = _guidSelectionID
                    });
                }
            }
        }

        #endregion

        #region Implementation of IXamlChecker

        /// <summary>
        /// Resolves the configured xaml path and validates it through the file-based overload.
        /// </summary>
        public void CheckXAML(List<AbsentElementDesc> elementDescs, out PluginState state)
        {
            String xamlFileFullPath = GetFullPath(_xamlFile);
            CheckXAML(xamlFileFullPath, elementDescs, out state);
        }

        #endregion

        #region Short Cuts

        private readonly String _nameFutureGoal1 = "Add goal for own team";
        private readonly String _nameFutureGoal2 = "Add goal for guest team";
        /// <summary>
        /// F5 and F6 with no modifiers add a known goal for the own or guest team.
        /// </summary>
        private readonly ShortCutKey _showFutureGoal1 = new ShortCutKey(Key.F5, ModifierKeys.None);
        private readonly ShortCutKey _showFutureGoal2 = new ShortCutKey(Key.F6, ModifierKeys.None);

        /// <summary>
        /// Each press raises that team's shortcut goal count, which `UpdateScores` adds to the
        /// database total and so animates like a real goal; the counts reset on start.
        /// </summary>
        public void ProcessShortCut(ShortCutKey key)
        {
            if (_useGoalShortCuts)
            {
                if (key == _showFutureGoal1)
                {
                    _nFutureGoal4Team1++;
                }
                else if (key == _showFutureGoal2)
                {
                    _nFutureGoal4Team2++;
                }
            }
        }

        /// <summary>
        /// Reports both shortcuts only when enabled; when disabled the caller's list is left
        /// untouched.
        /// </summary>
        public void GetSupportedShortCuts(List<Tuple<String, ShortCutKey>> keys)
        {
            if (_useGoalShortCuts)
            {
                keys.Clear();
                keys.Add(new Tuple<String, ShortCutKey>(_nameFutureGoal1, _showFutureGoal1));
                keys.Add(new Tuple<String, ShortCutKey>(_nameFutureGoal2, _showFutureGoal2));
            }
        }

        #endregion
        #region Dynamic info sources

        /// <summary>
        /// Game-level info is stored under the standard game template key, overwriting any earlier
        /// value.
        /// </summary>
        public void Visit(DynamicInfo info)
        {
            String szKey = String.Format(StandartXamlParamsSource.s_gameParamTemplate, info.Name);
            _dynInfoParams[szKey] = info.Value;
        }

        /// <summary>
        /// Team info is stored under the team template key built from team id and name.
        /// </summary>
        public void Visit(TeamDynamicInfo info)
        {
            String szParamKey = String.Format(StandartXamlParamsSource.s_teamParamTemplate, info.TeamId, info.Name);
            _dynInfoParams[szParamKey] = info.Value;
        }

        /// <summary>
        /// The two checks are independent; an id matching neither team base id is ignored.
        /// </summary>
        public void Visit(PlayerDynamicInfo info)
        {
            if (info.TeamId == TitlePluginsInterfaces.Constants.s_team1BaseId)
            {
                AddDynInfoParam4Team(info, TitlePluginsInterfaces.Constants.s_team1XamlId, _team1ProjectedPlayer);
            }
            if (info.TeamId == TitlePluginsInterfaces.Constants.s_team2BaseId)
            {
                AddDynInfoParam4Team(info, TitlePluginsInterfaces.Constants.s_team2XamlId, _team2ProjectedPlayer);
            }
        }

        /// <summary>
        /// Finds the first slotted player whose `ButtonId` equals the info's player id and adds the
        /// value under that slot's parameter name. An existing key is left as it is, and players
        /// without a slot are skipped.
        /// </summary>
        private void AddDynInfoParam4Team(PlayerDynamicInfo info, String teamXamlId, Dictionary<Int32, TablesManager.PlayerDesc> teamProjectedPlayers)
        {
            foreach (KeyValuePair<Int32, TablesManager.PlayerDesc> item in teamProjectedPlayers)//используем знания о том, что в паттерном движке хранятся только такие параметры "Team_{0}_Player_{1}_{2}", потому что нам нужно знать конкретный id (бывают разные даже в одинакового вида шаблонах)
            {
                String szButtonId;
                if (item.Value.KeyValueDict.TryGetValue(s_playerButtonIdParamName, out szButtonId) && (szButtonId == info.PlayerId))
                {
                    String key = String.Format(s_playerParamTemplate, teamXamlId, item.Key, info.Name);
                    if (_dynInfoParams.ContainsKey(key))
                    {
                        break;
                    }
                    _dynInfoParams.Add(key, info.Value);
                    break;
                }
            }
        }
        #endregion

        /// <summary>
        /// Stored as an integer in configuration; `ProcessPenalties` treats every value above
        /// `eSeparatePenalty` as single-block display.
        /// </summary>
        private enum PenaltyShowTypeEnum
        {
            eSeparatePenalty = 0,
            eKHLone = 1,
            eKHLside = 2,
        }

        /// <summary>
        /// Tells `UpdateGameRuntimeInformation` which last-player storyboard to queue; `None`
        /// queues nothing.
        /// </summary>
        private enum enumUpdationType
        {
            None = 0,
            Score = 1,
            Fouls = 2,
        }
    }
}
