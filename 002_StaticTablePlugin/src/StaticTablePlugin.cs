/*
 * Renders a paged, full-screen table of players as a title plugin. Player rows come from the
 * tables database, shaped by groups, player selection, CSV, replace settings and live dynamic-info
 * sources, and are turned into named XAML parameters for the title and preview windows.
 * StartDataUpdating loads all data. StartInternal puts the simple storyboard slot into a waiting
 * state, and TakeInternal fixes the player range and queues appearance plus idle. AnimationThread
 * then picks frame parameters under a lock, refills cells when the page or storyboard changes,
 * renders, and hands each buffer to the FIFO. StopInternal advances one page per call until the
 * last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;

using SLGetVHLInfoNS;
using SLVHLInfoDynamicInfoSource;
using TablesManagerNS;
using TableManagerDynamicInfoSource;
using ExtSQLDynamicInfoSource;
using TitlePluginsInterfaces;
using TitlePluginsInterfaces.DynamicInfoSources;
using TitlePluginsInterfaces.Interfaces;
using TitlePluginsInterfaces.Helpers;

using SLSportPlayerDynamicInfoSource;

namespace StaticTablePlugin
{
    /// <summary>
    /// Uses two storyboard slots. Slot 0 runs the appearance, idle, step and disappearance cycle
    /// over pages. Slot 1 runs optional add storyboards that are composed on top. Frame-stepping
    /// state is advanced inside _nextLock in AnimationThread, while setup methods on the UI side
    /// fill the queues and player data beforehand.
    /// </summary>
    [IsTitlePlugin]
    public class StaticTablePlugin : TitlePluginBaseExt<StaticTableWindow, TitleWindowStoryboardTypes>, ITitlePluginWithGUI, ITitlePluginWithPreview, ITimerUser, ICloneable, ITitleDataObjectUser, IDynamicInfoVisitor
    {
        /// <summary>
        /// Team id used in parameter names for the currently selected team; the builders below
        /// format names with Constants.s_teamNXamlId, not with this field.
        /// </summary>
        public static readonly string s_teamNXamlId = "N";

        /// <summary>
        /// Game-info key built from a period number and a period name, e.g. period "2" and name
        /// "Score" give "Period_2_Score"; the template below gives the XAML name "Period_Score"
        /// that receives the value.
        /// </summary>
        private static readonly string s_basePeriodTemplate = "Period_{0}_{1}"; 
        private static readonly string s_xamlPeriodTemplate = "Period_{0}";

        /// <summary>
        /// Per-slot player parameter name from team id, projected slot number and player field,
        /// e.g. "Team_N_Player_3_Name".
        /// </summary>
        private static readonly string s_playerParamTemplate = "Team_{0}_Player_{1}_{2}";
        /// <summary>
        /// Field of the first selected player, e.g. "Player_Name".
        /// </summary>
        private static readonly string s_selectedPlayerParamTemplate = "Player_{0}";

        /// <summary>
        /// Player field compared with PlayerDynamicInfo.PlayerId to find which database player a
        /// dynamic value belongs to.
        /// </summary>
        private static readonly string s_playerButtonIdParamName = "ButtonId";

        /// <summary>
        /// Names filled from dynamic period info and by LoadTimeParams; TimerBlock and Timer both
        /// receive the same mm:ss game time.
        /// </summary>
        private static readonly string s_periodNum = "PeriodNum";
        private static readonly string s_period = "Period";
        private static readonly string s_time = "Time";
        private static readonly string s_timer1 = "TimerBlock";
        private static readonly string s_timer2 = "Timer";

        /// <summary>
        /// XML names read by LoadGroups: the root element, its UseTeamX attribute (a non-zero
        /// integer enables it) and the Group children. Team is the field set to "1" or "2" on each
        /// player in UseTeamX mode.
        /// </summary>
        private static readonly string s_groupsRoot = "PlayerGroups";
        private static readonly string s_group = "Group";
        private static readonly string s_useTeamX = "UseTeamX";
        private static readonly string s_teamNumber = "Team";

        /// <summary>
        /// Row numbers written into each projected player: PageRow restarts after each page of
        /// _pageSize rows, while TableRow counts across the whole table.
        /// </summary>
        private static readonly string s_pageRow = "PageRow";
        private static readonly string s_tableRow = "TableRow";

        /// <summary>
        /// Element name of each entry in the replace file.
        /// </summary>
        private static readonly string s_replace = "Replace";

        /// <summary>
        /// Integer player field used for the default sort when groups are off.
        /// </summary>
        private static readonly string s_sortName = "Number";
        //0 index is reserved for simple storyboards
        //1 index is reserved for add storyboards
        private static readonly int s_simpleSbIndex = 0;
        private static readonly int s_addSbIndex = 1;

        /// <summary>
        /// Number of storyboard slots handed to the base class; it must cover both slot indices
        /// above.
        /// </summary>
        public const int s_sbTypesCount = 2;

        /// <summary>
        /// Operator control for choosing the player range; Init, Start and Deinit are driven from
        /// StartInternal, TakeInternal and StopInternal/AbortInternal.
        /// </summary>
        private readonly GUIWindow _wndGUI;
        /// <summary>
        /// Preview title window, null until ShowPreview. Parameter lookups try it before
        /// _titleWnds[0].
        /// </summary>
        private StaticTableWindow _previewWnd;
        private UserControl _previewParentWnd;

        private PluginConfigModel _configModel = new PluginConfigModel();

        private ISLVHLSportTime _sportTime;

        private readonly ITextBlockDependencyLoader _txtBlockDepndencyLoader;
        private readonly StandartXamlParamsSource _standartParamsSource;
        private readonly CSVXamlParamsSource _csvParamsSource;
        private ITitleDataObject _titleDataObject;
        /// <summary>
        /// Database row of the first commonly selected player, found by team and number. It is the
        /// source for Player_* parameters, selected-player dynamic info and appearance type
        /// selection.
        /// </summary>
        private TablesManager.PlayerDesc _selectedPlayerFromBase;
        private PlayerDesc _selectedPlayer;
        /// <summary>
        /// First player shown in the preview; ShowPreviewPage moves it and StartInternal resets it
        /// to 0.
        /// </summary>
        private int _previewPlayerIndex;
        /// <summary>
        /// Set once per run by SelectPlayers so the range and the queued storyboards stay fixed;
        /// StartInternal clears it.
        /// </summary>
        private bool _pagesSelected;
        /// <summary>
        /// Half-open range [_firstPlayerIndex, _afterLastPlayerIndex) into _playersInfo that the
        /// run shows.
        /// </summary>
        private int _firstPlayerIndex;
        private int _afterLastPlayerIndex;
        private int _pageCount;
        /// <summary>
        /// Next page the simple slot will schedule; it is advanced each time a page's step
        /// storyboard is started.
        /// </summary>
        private int _pageRenderIndex;
        /// <summary>
        /// Pages already advanced by StopInternal, compared with _pageCount to decide when stopping
        /// really ends.
        /// </summary>
        private int _pageShowIndex;
        /// <summary>
        /// Last page filled into each animation thread's window, one entry per processor.
        /// StartInternal sets -1 so the first frame of each thread always fills its cells.
        /// </summary>
        protected int[] _pageIndex;
        private bool _useTeamX;
        private DynamicInfoSourceManager _dynInfoSrcMgr;
        private VHLInfoDynamicInfoSource _vhlInfoSrc;
        private TableManagerDynamicInfoSource.TableManagerDynamicInfoSource _tableMgrInfoSrc;
        private ExtSQLDynamicInfoSource.ExtSQLDynamicInfoSource _sqlInfoSrc;

        /// <summary>
        /// Serializes frame selection among animation threads, so storyboard state and FIFO offsets
        /// advance once per rendered frame.
        /// </summary>
        private readonly object _nextLock = new object();
        private readonly TablesManager _tableManager = new TablesManager();
        /// <summary>
        /// Team whose players form the table; stays team 1 unless the first common selection names
        /// another team.
        /// </summary>
        private string _selectedTeamId = Constants.s_team1BaseId;
        /// <summary>
        /// Projected players in table order; the GUI range and the preview index refer to positions
        /// in this list.
        /// </summary>
        private List<TablesManager.PlayerDesc> _playersInfo = new List<TablesManager.PlayerDesc>();
        /// <summary>
        /// Rows per page. ShowPreview overwrites it with the preview cell count, and 5 is used
        /// whenever that count is below 1.
        /// </summary>
        private int _pageSize = 5;
        private readonly List<GroupDesc> _groups = new List<GroupDesc>();
        /// <summary>
        /// Parameters collected from dynamic info sources. It is locked on itself because
        /// InfoLoaded and deinitialization both touch it.
        /// </summary>
        private readonly Dictionary<string, string> _dynInfoParams = new Dictionary<string, string>();

        /// <summary>
        /// Assigning a different model instance re-applies the XAML file and database address.
        /// Assigning the same instance does nothing.
        /// </summary>
        private PluginConfigModel ConfigModel
        {
            get { return _configModel; }
            set
            {
                if (_configModel != value)
                {
                    _configModel = value;
                    SetLegacyParamsFromModel();
                }
            }
        }

        /// <summary>
        /// Keeps the VHL info source, once it exists, pointed at the same timer object, including
        /// null.
        /// </summary>
        private ISLVHLSportTime SportTime
        {
            get { return _sportTime; }
            set
            {
                _sportTime = value;
                _vhlInfoSrc?.SetVHLInfoObject(_sportTime);
            }
        }

        /// <summary>
        /// Two storyboard slots are reserved in the base class. The parameter sources share this
        /// plugin's tables manager, so they read whatever it loads later.
        /// </summary>
        public StaticTablePlugin() : base(s_sbTypesCount)
        {
            _wndGUI = new GUIWindow(this);
            _txtBlockDepndencyLoader = new RegexDepndencyLoader();
            _standartParamsSource = new StandartXamlParamsSource(_tableManager, this);
            _csvParamsSource = new CSVXamlParamsSource(this);
        }

        /// <summary>
        /// Clears the list first, so a wrong root name leaves it empty before the exception is
        /// thrown. A missing or non-integer UseTeamX means false. Each Group element is parsed by
        /// GroupDesc.Load in file order, which is also the order in which groups claim table slots.
        /// </summary>
        private void LoadGroups(string fileName, List<GroupDesc> groups, out bool useTeamX)
        {
            groups.Clear();
            var doc = XDocument.Load(fileName);
            if (string.Compare(doc.Root.Name.ToString(), s_groupsRoot) != 0)
                throw new ConfigFormatException("There is no root element '<{0}>'", s_groupsRoot);
            var attr = doc.Root.Attribute(s_useTeamX);
            int val = 0;
            if (attr != null && int.TryParse(attr.Value, out val))
                useTeamX = val != 0;
            else
                useTeamX = false;
            foreach (var e in doc.Root.Elements(s_group))
            {
                var gr = new GroupDesc();
                gr.Load(e);
                groups.Add(gr);
            }
        }

        public void ShowPreviewPage(int indexFirstPlayer)
        {
            // Ignores requests for the page already shown or an index outside _playersInfo.
            // Otherwise the current page is moved into cell A, and then the new range is loaded
            // into cell B and the step animation is started.
            if (_previewWnd != null && _playersInfo != null && _previewPlayerIndex != indexFirstPlayer && indexFirstPlayer >= 0 && indexFirstPlayer < _playersInfo.Count)
            {
                FinishPreviewLocal();
                _previewPlayerIndex = indexFirstPlayer;
                StartPreviewLocal();
            }
        }

        /// <summary>
        /// Takes effect once per run. Example: range 0 to 12 with page size 5 gives (12 - 0 + 5 -
        /// 1) / 5 = 3 pages. An end not above the start is raised to start + 1, so there is always
        /// at least one page.
        /// </summary>
        public void SelectPlayers(int firstPlayerIndex, int afterLastPlayerIndex)
        {
            if (!_pagesSelected)
            {
                _pagesSelected = true;
                if (_pageSize < 1)
                    _pageSize = 5;
                _firstPlayerIndex = firstPlayerIndex;
                _afterLastPlayerIndex = afterLastPlayerIndex > firstPlayerIndex ? afterLastPlayerIndex : firstPlayerIndex + 1;
                _pageCount = (_afterLastPlayerIndex - _firstPlayerIndex + _pageSize - 1) / _pageSize;
                _pageRenderIndex = 0;
                _pageShowIndex = 0;
                //prepare Storyboards queue
                _storyboardsQueues[s_simpleSbIndex].Enqueue(new QueuedStoryboard<TitleWindowStoryboardTypes>(TitleWindowStoryboardTypes.AppearanceSb, _pageRenderIndex));
                _storyboardsQueues[s_simpleSbIndex].Enqueue(new QueuedStoryboard<TitleWindowStoryboardTypes>(TitleWindowStoryboardTypes.IdleSb, _pageRenderIndex));
                ++_pageRenderIndex;
            }
        }

        /// <summary>
        /// Copies the model fields that older code reads through XamlFile and the tables manager.
        /// </summary>
        private void SetLegacyParamsFromModel()
        {
            XamlFile = _configModel.XamlFile;
            _tableManager.DataBaseAddress = _configModel.DatabaseAddr;
        }

        /// <summary>
        /// Fills preview cell B with up to CellsCount players starting at _previewPlayerIndex and
        /// shows cells A and B on those rows. Cell B is hidden on the remaining rows. Errors are
        /// swallowed so preview problems don't reach the caller.
        /// </summary>
        private void StartPreviewLocal()
        {
            try
            {
                if (_previewWnd != null)
                {
                    int paramsCount = _playersInfo.Count - _previewPlayerIndex;
                    if (paramsCount > _previewWnd.CellsCount)
                        paramsCount = _previewWnd.CellsCount;
                    else if (paramsCount < 0)
                        paramsCount = 0;

                    for (int i = 0; i < paramsCount; ++i)
                    {
                        _previewWnd.SetCellBParams(i, _playersInfo[i + _previewPlayerIndex].KeyValueDict);
                        _previewWnd.SetVisibilityCellB(i, Visibility.Visible);
                        _previewWnd.SetVisibilityCellA(i, Visibility.Visible);
                    }
                    for (int i = paramsCount; i < _previewWnd.CellsCount; ++i)
                        _previewWnd.SetVisibilityCellB(i, Visibility.Hidden);

                    _previewWnd.StartNextStepAnimation();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes the current preview range into cell A and hides A on empty rows. Because
        /// ShowPreviewPage calls it before changing the index, the old page stays in A while B
        /// receives the new one.
        /// </summary>
        private void FinishPreviewLocal()
        {
            try
            {
                if (_previewWnd != null)
                {
                    int paramsCount = _playersInfo.Count - _previewPlayerIndex;
                    if (paramsCount > _previewWnd.CellsCount)
                        paramsCount = _previewWnd.CellsCount;
                    else if (paramsCount < 0)
                        paramsCount = 0;

                    for (int i = 0; i < paramsCount; ++i)
                    {
                        _previewWnd.SetCellAParams(i, _playersInfo[i + _previewPlayerIndex].KeyValueDict);
                    }
                    for (int i = paramsCount; i < _previewWnd.CellsCount; ++i)
                        _previewWnd.SetVisibilityCellA(i, Visibility.Hidden);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Loads the page given by the tag into cell B of this thread's window. Example:
        /// _firstPlayerIndex 0, _pageSize 5, page 2 and range end 12 give first index 10 and 2
        /// filled rows, so rows 2 to 4 hide cell B. Errors are logged, not thrown.
        /// </summary>
        private void BeginStep(int threadNum, object tag)
        {
            try
            {
                var wnd = _titleWnds[threadNum];
                // A null tag counts as page 0.
                int pageIndex = tag == null ? 0 : (int)tag;
                int firstPlayerIndex = _firstPlayerIndex + pageIndex * _pageSize;
                int paramsCount = _afterLastPlayerIndex - firstPlayerIndex;
                if (paramsCount > wnd.CellsCount)
                    paramsCount = wnd.CellsCount;
                else if (paramsCount < 0)
                    paramsCount = 0;

                for (int i = 0; i < paramsCount; ++i)
                {
                    wnd.SetCellBParams(i, _playersInfo[i + firstPlayerIndex].KeyValueDict);
                    wnd.SetVisibilityCellB(i, Visibility.Visible);
                    wnd.SetVisibilityCellA(i, Visibility.Visible);
                }
                for (int i = paramsCount; i < wnd.CellsCount; ++i)
                    wnd.SetVisibilityCellB(i, Visibility.Hidden);
            }
            catch (Exception e)
            {
                if (_logger != null)
                    _logger.LogText(String.Format("CutoffTablePlugin: Exception in BeginStep. {0}", e));
            }
        }

        /// <summary>
        /// Uses the same range arithmetic as BeginStep but writes the page into cell A and hides A
        /// on empty rows. AnimationThread calls it before BeginStep when both cells must show the
        /// same page.
        /// </summary>
        private void EndStep(int threadNum, object tag)
        {
            try
            {
                var wnd = _titleWnds[threadNum];
                int pageIndex = tag == null ? 0 : (int)tag;
                int firstPlayerIndex = _firstPlayerIndex + pageIndex * _pageSize;
                int paramsCount = _afterLastPlayerIndex - firstPlayerIndex;
                if (paramsCount > wnd.CellsCount)
                    paramsCount = wnd.CellsCount;
                else if (paramsCount < 0)
                    paramsCount = 0;

                for (int i = 0; i < paramsCount; ++i)
                {
                    wnd.SetCellAParams(i, _playersInfo[i + firstPlayerIndex].KeyValueDict);
                }
                for (int i = paramsCount; i < wnd.CellsCount; ++i)
                    wnd.SetVisibilityCellA(i, Visibility.Hidden);
            }
            catch (Exception e)
            {
                if (_logger != null)
                    _logger.LogText(String.Format("CutoffTablePlugin: Exception in EndStep. {0}", e));
            }
        }

        /// <summary>
        /// Converts storyboard length from milliseconds to frames through
        /// Constants.s_frameDuration. It adds two frames for step and appearance, raises the result
        /// to at least the window count and at least 2, and then rounds up to even. Example: a step
        /// dividing to 25 becomes 27 and then 28; with 4 windows an idle of 1 frame becomes 4.
        /// </summary>
        private int GetSbDuration(TitleWindowStoryboardTypes type)
        {
            int duration = (int)(_titleWnds[0].GetStoryboardDuration(type).TotalMilliseconds / Constants.s_frameDuration);
            if (type == TitleWindowStoryboardTypes.StepSb || type == TitleWindowStoryboardTypes.AppearanceSb)
                duration += 2;
            if (duration < m_titleWndsCount)
                duration = m_titleWndsCount;
            if (duration < 2)
                duration = 2;
            if ((duration & 1) != 0)
                ++duration;
            return duration;
        }

        /// <summary>
        /// Whether the simple slot produced a frame to render on this call.
        /// </summary>
        enum eAnimationState
        {
            eNoFrames,
            eGoodFrame
        }

        /// <summary>
        /// Advances slot 0 by one frame and reports its type, page tag, frame and length. When the
        /// slot is not running or is stopped, it yields no frame, and in WaitSelection it waits for
        /// the queue filled by SelectPlayers. At a storyboard's last frame, disappearance stops the
        /// slot. Any other storyboard hands over to the next queued one, and an idle with an empty
        /// queue either steps to the next page or disappears.
        /// </summary>
        private void NextFrameParamsSimple(out TitleWindowStoryboardTypes sbType, out object tag, out int frameNum, out int frameMax, out eAnimationState state)
        {
            int sbIndex = s_simpleSbIndex;
            if (!_bRunning)
            {
                state = eAnimationState.eNoFrames;
            }
            else
            {
                // Raises the start-of-storyboard events while the current state is still on its
                // first frame, before anything advances it.
                ProcessAfterFirstStoryboardFrame(sbIndex);
                if (_sbStates[sbIndex].SbType == TitleWindowStoryboardTypes.Stopped)
                {
                    state = eAnimationState.eNoFrames;
                }
                else if (_sbStates[sbIndex].SbType == TitleWindowStoryboardTypes.WaitSelection)
                {
                    // Nothing selected yet: stay waiting and render nothing.
                    if (_storyboardsQueues[sbIndex].Count == 0)
                    {
                        state = eAnimationState.eNoFrames;
                    }
                    else
                    {
                        var qsb = _storyboardsQueues[sbIndex].Dequeue();
                        _sbStates[sbIndex].SbType = qsb.SbType;
                        _sbStates[sbIndex].Tag = qsb.Tag;
                        _sbStates[sbIndex].CurrFrame = 0;
                        _sbStates[sbIndex].DurationInFrames = GetSbDuration(_sbStates[sbIndex].SbType);
                        state = eAnimationState.eGoodFrame;
                    }
                }
                else
                {
                    state = eAnimationState.eGoodFrame;
                    // Frames remain in the current storyboard, so only the counter moves.
                    if (_sbStates[sbIndex].CurrFrame + 1 < _sbStates[sbIndex].DurationInFrames)
                        ++_sbStates[sbIndex].CurrFrame;
                    else if (_sbStates[sbIndex].SbType == TitleWindowStoryboardTypes.DisappearanceSb)
                    {
                        state = eAnimationState.eNoFrames;
                        _sbStates[sbIndex].SbType = TitleWindowStoryboardTypes.Stopped;
                        _sbStates[sbIndex].Tag = null;
                        _sbStates[sbIndex].CurrFrame = 0;
                        _sbStates[sbIndex].DurationInFrames = 2;
                        // Stops the FIFO player on an even frame just behind the current shot: 100
                        // gives 98, and 101 also gives 98.
                        if (_fifoPlayer != null)
                            _fifoPlayer.StopAtFrame(_globalShot % 2 == 0 ? _globalShot - 2 : _globalShot - 3);
                    }
                    else
                    {
                        // Leaving the final appearance frame signals the FIFO region that output
                        // may start.
                        if (_sbStates[sbIndex].SbType == TitleWindowStoryboardTypes.AppearanceSb)
                        {
                            m_regionFifo.ReadyToGoEvent.Set();
                            RaiseTitleAnimationRun();
                        }

                        if (_storyboardsQueues[sbIndex].Count > 0)
                        {
                            var qsb = _storyboardsQueues[sbIndex].Dequeue();
                            _sbStates[sbIndex].SbType = qsb.SbType;
                            _sbStates[sbIndex].Tag = qsb.Tag;
                            _sbStates[sbIndex].CurrFrame = 0;
                            _sbStates[sbIndex].DurationInFrames = GetSbDuration(_sbStates[sbIndex].SbType);
                        }
                        else if (_sbStates[sbIndex].SbType == TitleWindowStoryboardTypes.IdleSb)
                        {
                            // Example with 3 pages: after idle 0 comes step 1 with idle 1 queued,
                            // and after idle 1 comes step 2. After idle 2, _pageRenderIndex equals
                            // 3, so disappearance follows.
                            if (_pageRenderIndex < _pageCount)
                            {
                                _sbStates[sbIndex].SbType = TitleWindowStoryboardTypes.StepSb;
                                _sbStates[sbIndex].Tag = _pageRenderIndex;
                                _storyboardsQueues[sbIndex].Enqueue(new QueuedStoryboard<TitleWindowStoryboardTypes>(TitleWindowStoryboardTypes.IdleSb, _pageRenderIndex));
                                ++_pageRenderIndex;
                            }
                            else
                            {
                                _sbStates[sbIndex].SbType = TitleWindowStoryboardTypes.DisappearanceSb;
                                // Disappearance carries the last page, so cell refills keep
                                // showing that page while it plays.
                                _sbStates[sbIndex].Tag = _pageCount - 1;
                            }
                            _sbStates[sbIndex].CurrFrame = 0;
                            _sbStates[sbIndex].DurationInFrames = GetSbDuration(_sbStates[sbIndex].SbType);
                        }
                    }
                }
            }
            // Outputs are read from the state whichever branch ran, so a call while not running
            // reports the state unchanged.
            frameMax = _sbStates[sbIndex].DurationInFrames;
            frameNum = _sbStates[sbIndex].CurrFrame;
            tag = _sbStates[sbIndex].Tag;
            sbType = _sbStates[sbIndex].SbType;
        }

        /// <summary>
        /// Drives slot 1. A null state means no add storyboard is active, so the next queued one
        /// starts at frame 0, or the method returns false. While running, the frame advances, and
        /// after the last frame the slot switches to the next queued storyboard or is cleared with
        /// a false return. Because of the &gt;= test, frames run 0 through DurationInFrames
        /// inclusive; length is taken from the tagged duration without GetSbDuration's adjustments.
        /// </summary>
        private bool NextFrameParamsAdd(out TitleWindowStoryboardTypes sbType, out object tag, out int frameNum)
        {
            sbType = TitleWindowStoryboardTypes.Stopped;
            frameNum = 0;
            tag = null;

            int sbIndex = s_addSbIndex;
            if (_sbStates[sbIndex] == null)
            {
                if (_storyboardsQueues[sbIndex].Count != 0)
                {
                    _sbStates[sbIndex] = new StoryboardState<TitleWindowStoryboardTypes>();
                    var qsb = _storyboardsQueues[sbIndex].Dequeue();
                    _sbStates[sbIndex].SbType = qsb.SbType;
                    _sbStates[sbIndex].Tag = qsb.Tag;
                    _sbStates[sbIndex].CurrFrame = 0;
                    _sbStates[sbIndex].DurationInFrames = (int)(_titleWnds[0].GetStoryboardDuration(_sbStates[sbIndex].SbType, _sbStates[sbIndex].Tag).TotalMilliseconds / Constants.s_frameDuration);
                    frameNum = _sbStates[sbIndex].CurrFrame;
                    sbType = _sbStates[sbIndex].SbType;
                    tag = _sbStates[sbIndex].Tag;
                    return true;
                }
                return false;
            }
            if (_bRunning)
            {
                if (_sbStates[sbIndex].CurrFrame >= _sbStates[sbIndex].DurationInFrames)
                {
                    if (_storyboardsQueues[sbIndex].Count == 0)
                    {
                        _sbStates[sbIndex] = null;
                        return false;
                    }
                    var qsb = _storyboardsQueues[sbIndex].Dequeue();
                    _sbStates[sbIndex].SbType = qsb.SbType;
                    _sbStates[sbIndex].Tag = qsb.Tag;
                    _sbStates[sbIndex].CurrFrame = 0;
                    _sbStates[sbIndex].DurationInFrames = (int)(_titleWnds[0].GetStoryboardDuration(_sbStates[sbIndex].SbType, _sbStates[sbIndex].Tag).TotalMilliseconds / Constants.s_frameDuration);
                }
                else
                {
                    ++_sbStates[sbIndex].CurrFrame;
                }
            }
            frameNum = _sbStates[sbIndex].CurrFrame;
            sbType = _sbStates[sbIndex].SbType;
            tag = _sbStates[sbIndex].Tag;
            return true;
        }

        /// <summary>
        /// Acts only on frame 0 of a state. Appearance raises the running event and disappearance
        /// raises the stopping event. Idle raises the run event and pauses the FIFO at the current
        /// shot rounded down to even, e.g. 101 gives 100.
        /// </summary>
        private void ProcessAfterFirstStoryboardFrame(int index)
        {
            if (_sbStates[index] != null && _sbStates[index].CurrFrame == 0)
            {
                if (_sbStates[index].SbType == TitleWindowStoryboardTypes.AppearanceSb)
                {
                    RaiseTitleAnimationRunning();
                    return;
                }
                if (_sbStates[index].SbType == TitleWindowStoryboardTypes.DisappearanceSb)
                {
                    RaiseTitleAnimationStopping();
                    return;
                }
                if (_sbStates[index].SbType == TitleWindowStoryboardTypes.IdleSb)
                {
                    RaiseTitleAnimationRun();
                    int shot = _globalShot % 2 == 0 ? _globalShot : _globalShot - 1;
                    if (_fifoPlayer != null)
                        _fifoPlayer.PauseAtFrame(shot);
                    return;
                }
            }
        }

        /// <summary>
        /// Stores the raw period as PeriodNum, then copies each per-period game value to its XAML
        /// name. Example: period "2" and name "Score" read "Period_2_Score" into "Period_Score".
        /// Missing keys are left unset.
        /// </summary>
        private void ProcessPeriod(string period, Dictionary<string, string> dynInfoParams)
        {
            dynInfoParams[s_periodNum] = period;
            // Period names come from the preview window if there is one, else from the first title
            // window. With neither, only PeriodNum is set.
            StaticTableWindow window = _previewWnd != null ? _previewWnd : _titleWnds != null ? _titleWnds[0] : null;
            if (window?.PeriodNames == null)
                return;
            foreach (var periodName in window.PeriodNames)
            {
                string basePeriodName = string.Format(s_basePeriodTemplate, period, periodName);
                string xamlPeriodName = string.Format(s_xamlPeriodTemplate, periodName);
                string periodValue;
                if (_tableManager.GameInfoDict.TryGetValue(basePeriodName, out periodValue))
                    dynInfoParams[xamlPeriodName] = periodValue;
            }
        }

        /// <summary>
        /// Time always gets the local wall clock as HH:mm. The game timer values are added only
        /// when a sport time object is present.
        /// </summary>
        private void LoadTimeParams(Dictionary<string, string> xamlParams)
        {
            if (!xamlParams.ContainsKey(s_time))
                xamlParams.Add(s_time, DateTime.Now.ToString("HH:mm"));
            else
                xamlParams[s_time] = DateTime.Now.ToString("HH:mm");

            uint half;
            double time;
            int mode;
            // Without a timer set through SetTimerObject only the wall clock is filled.
            if (_sportTime == null)
                return;

            _sportTime.GetPlayTime(out half, out time, out mode);

            // Game time is in seconds and minutes include whole hours. Example: 3725.4 s is 1 h 2
            // min 5.4 s, giving "62:05" with the fraction dropped.
            TimeSpan t = TimeSpan.FromMilliseconds(time * 1000);
            var min = t.Minutes + 60 * t.Hours;
            string timeStr = min.ToString("00") + ":" + t.Seconds.ToString("00");

            if (!xamlParams.ContainsKey(s_timer1))
                xamlParams.Add(s_timer1, timeStr);
            else
                xamlParams[s_timer1] = timeStr;

            if (!xamlParams.ContainsKey(s_timer2))
                xamlParams.Add(s_timer2, timeStr);
            else
                xamlParams[s_timer2] = timeStr;
        }

        /// <summary>
        /// Builds one parameter dictionary and pushes it to every window. The order is players,
        /// selected player, standard parameters, CSV, replaces and time.
        /// </summary>
        private void LoadDataBase()
        {
            var teamPlayers = new Dictionary<int, TablesManager.PlayerDesc>();
            FillPlayers(teamPlayers);

            _playersInfo.Clear();
            foreach (var player in teamPlayers.Values)
                _playersInfo.Add(player);

            var xamlParams = new Dictionary<string, string>();
            // Player, selected-player and replace entries are added only for names not yet
            // present, so earlier steps win for those. LoadTimeParams overwrites its own names.
            AddPlayerParams4Xaml(teamPlayers, xamlParams);
            AddFirstSelectedPlayerParams4Xaml(_selectedPlayerFromBase, xamlParams);

            PrepareStandartParams(xamlParams);

            //prepare csv      
            PrepareCSV(xamlParams);

            PrepareReplaces(xamlParams);

            LoadTimeParams(xamlParams);

            SetXamlParams(xamlParams);
        }

        /// <summary>
        /// The plugin-specific selection is read only when groups and player selection are both on,
        /// while the common selection is read whenever a data object is set. The database is
        /// reloaded on every call before projecting.
        /// </summary>
        private void FillPlayers(Dictionary<int, TablesManager.PlayerDesc> teamPlayers)
        {
            var selectedPlayers4CurrentPlugin = new List<PlayerDesc>();
            var selectedPlayersCommon = new List<PlayerDesc>();
            if (_titleDataObject != null)
            {
                if (_configModel.UseGroups && _configModel.UsePlayerSelection)
                    _titleDataObject.GetSelectedPlayers(selectedPlayers4CurrentPlugin, typeof(StaticTablePlugin), _configModel.Id);
                _titleDataObject.GetSelectedPlayers(selectedPlayersCommon);
            }

            // The team comes from the first common selection even when plugin-specific selection
            // drives the rows.
            _selectedTeamId = GetSelectedTeamId(selectedPlayersCommon);

            var allPlayers = new Dictionary<string, List<TablesManager.PlayerDesc>>();
            _tableManager.LoadPlayersInfo();
            _tableManager.GetPlayersWithTeamIds(allPlayers);
            CreatePlayersProjection(allPlayers, _selectedTeamId, selectedPlayers4CurrentPlugin, teamPlayers);

            _selectedPlayer = GetFirstSelectedPlayer(selectedPlayersCommon);
            _selectedPlayerFromBase = GetPlayerFromBaseByLocalOne(allPlayers, _selectedPlayer);
        }

        private string GetSelectedTeamId(List<PlayerDesc> selectedPlayers)
        {
            if (selectedPlayers == null)
                return Constants.s_team1BaseId;
            if (selectedPlayers.Count <= 0)
                return Constants.s_team1BaseId;
            return selectedPlayers[0].TeamId.ToString();
        }

        /// <summary>
        /// Fills table slots. With groups, either all teams are mixed (UseTeamX) or only the
        /// selected team is used, group by group. Without groups, a single default group ordered by
        /// Number is used. Row numbers are then written into each projected player.
        /// </summary>
        private void CreatePlayersProjection(
            Dictionary<string, List<TablesManager.PlayerDesc>> allPlayers, string selectedTeamId, 
            List<PlayerDesc> selectedPlayers4CurrentPlugin, Dictionary<int, TablesManager.PlayerDesc> teamPlayers)
        {
            teamPlayers.Clear();
            if (_configModel.UseGroups)
            {
                if (_useTeamX)
                {
                    var templist = new List<TablesManager.PlayerDesc>();
                    foreach (var kvp in allPlayers)
                    {
                        // Any team other than the team 2 base id is labelled "1". The label is
                        // written into the player objects loaded from the database.
                        string teamValue = kvp.Key == Constants.s_team2BaseId ? "2" : "1";
                        foreach (var player in kvp.Value)
                        {
                            player.KeyValueDict[s_teamNumber] = teamValue;
                            templist.Add(player);
                        }
                    }
                    // Groups run in file order; when two groups claim the same slot, the earlier
                    // one keeps it.
                    foreach (var group in _groups)
                        CreateAllPlayersProjection4Group(group, templist, selectedPlayers4CurrentPlugin, teamPlayers);
                }
                else
                {
                    foreach (var group in _groups)
                        CreateTeamPlayersProjection4Group(selectedTeamId, group, allPlayers, selectedPlayers4CurrentPlugin, teamPlayers);
                }
            }
            else
            {
                //by default sorting by Number
                var group = new GroupDesc();
                // Default group: no filter, ascending by integer Number, slots 1 to 99999.
                group.Min = 1;
                group.Max = 99999;
                group.ColumnName = "";
                group.ColumnValue = "";
                group.Sorted = 1;
                group.SortedStartPos = 0;
                group.SortByStr = "";
                group.SortByInt = s_sortName;
                CreateTeamPlayersProjection4Group(selectedTeamId, group, allPlayers, selectedPlayers4CurrentPlugin, teamPlayers);
            }
            // With _pageSize 5, PageRow runs 1,2,3,4,5,1,… and TableRow runs 1,2,3,…, in the
            // dictionary's enumeration order.
            int pageRow = 0;
            int tableRow = 0;
            foreach (var kvPair in teamPlayers)
            {
                ++pageRow;
                ++tableRow;
                kvPair.Value.KeyValueDict[s_pageRow] = pageRow.ToString();
                kvPair.Value.KeyValueDict[s_tableRow] = tableRow.ToString();
                if (pageRow >= _pageSize)
                    pageRow = 0;
            }
        }

        /// <summary>
        /// Places filtered players into slots Min to Max. A taken slot is skipped but still uses up
        /// a player and a slot number. SortedStartPos drops leading players only for sorted groups.
        /// Example: Min 10 and Max 12 place at most three players, in slots 10, 11 and 12.
        /// </summary>
        private void CreateAllPlayersProjection4Group(GroupDesc group, List<TablesManager.PlayerDesc> teamPlayers, List<PlayerDesc> selectedPlayers4CurrentPlugin, Dictionary<int, TablesManager.PlayerDesc> projectedPlayers)
        {
            var filteredPlayers = GetGroupPlayers(teamPlayers, group);
            int index = group.Min;
            foreach (var player in group.Sorted == 0 ? filteredPlayers : filteredPlayers.Skip(group.SortedStartPos))
            {
                if (!projectedPlayers.ContainsKey(index))
                    projectedPlayers.Add(index, player);
                ++index;
                if (index > group.Max)
                    break;
            }
        }

        /// <summary>
        /// A team missing from allPlayers adds nothing. Otherwise it fills slots exactly like the
        /// all-teams variant.
        /// </summary>
        private void CreateTeamPlayersProjection4Group(string teamBaseId, GroupDesc group, Dictionary<string, List<TablesManager.PlayerDesc>> allPlayers, List<PlayerDesc> selectedPlayers4CurrentPlugin, Dictionary<int, TablesManager.PlayerDesc> projectedPlayers)
        {
            List<TablesManager.PlayerDesc> teamPlayers;
            if (allPlayers.TryGetValue(teamBaseId, out teamPlayers))
            {
                var filteredPlayers = GetGroupPlayers(teamPlayers, group);
                if (_configModel.UsePlayerSelection)
                {
                    // Keeps only players whose Number text equals the number of a plugin-specific
                    // selection for this team.
                    filteredPlayers = filteredPlayers.Where(p =>
                        selectedPlayers4CurrentPlugin.Find(sp => sp.TeamId.ToString() == teamBaseId && sp.PlayerNumber.ToString() == p.Number) != null
                        );
                }
                int index = group.Min;
                foreach (var player in group.Sorted == 0 ? filteredPlayers : filteredPlayers.Skip(group.SortedStartPos))
                {
                    if (!projectedPlayers.ContainsKey(index))
                        projectedPlayers.Add(index, player);
                    ++index;
                    if (index > group.Max)
                        break;
                }
            }
        }

        /// <summary>
        /// Turns every field of every projected player into a slot parameter, e.g. slot 3 with
        /// field Name gives "Team_N_Player_3_Name". Names already present are left alone.
        /// </summary>
        private void AddPlayerParams4Xaml(Dictionary<int, TablesManager.PlayerDesc> players, Dictionary<string, string> xamlPlayersParams)
        {
            foreach (var kvpPlayer in players)
            {
                foreach (var kvp in kvpPlayer.Value.KeyValueDict)
                {
                    string paramName = string.Format(s_playerParamTemplate, Constants.s_teamNXamlId, kvpPlayer.Key, kvp.Key);
                    if (!xamlPlayersParams.ContainsKey(paramName))
                        TitleWindowHelper.AddXamlParam(this, _previewWnd ?? _titleWnds?[0], xamlPlayersParams, paramName, kvp.Value);
                }
            }
        }

        private PlayerDesc GetFirstSelectedPlayer(List<PlayerDesc> selectedPlayersCommon)
        {
            if (selectedPlayersCommon != null && selectedPlayersCommon.Count > 0)
                return selectedPlayersCommon[0];
            return null;
        }

        /// <summary>
        /// Returns a lazy query that the projection loop enumerates. With a non-empty ColumnValue,
        /// a player is kept only if its ColumnName value exists and the first regex match equals
        /// the whole value: "1\d" keeps "12" but not "123". An empty ColumnValue keeps every
        /// player.
        /// </summary>
        private IEnumerable<TablesManager.PlayerDesc> GetGroupPlayers(List<TablesManager.PlayerDesc> teamPlayers, GroupDesc group)
        {
            IEnumerable<TablesManager.PlayerDesc> filteredPlayers;
            if (group.ColumnValue != "")
            {
                filteredPlayers = teamPlayers.Where(p =>
                {
                    string str;
                    if (p.KeyValueDict.TryGetValue(group.ColumnName, out str))
                    {
                        var match = (new Regex(group.ColumnValue)).Match(str);
                        if (match.Success && match.Value == str)
                            return true;
                    }
                    return false;
                });
            }
            else
                filteredPlayers = teamPlayers;
            // Positive Sorted means ascending, negative descending, and zero keeps source order.
            // The key is SortByInt, else SortByStr as text, else ColumnName as an integer. Missing
            // or non-integer values sort as 0, and missing text values are null, which sort before
            // any text when ascending.
            if (group.Sorted != 0)
            {
                string sortName;
                bool sortInt;
                if (group.SortByInt != "")
                {
                    sortInt = true;
                    sortName = group.SortByInt;
                }
                else if (group.SortByStr != "")
                {
                    sortInt = false;
                    sortName = group.SortByStr;
                }
                else
                {
                    sortInt = true;
                    sortName = group.ColumnName;
                }
                if (sortInt)
                {
                    Func<TablesManager.PlayerDesc, int> keySelector = (pd) =>
                    {
                        string intStr;
                        pd.KeyValueDict.TryGetValue(sortName, out intStr);
                        int intVal;
                        int.TryParse(intStr, out intVal);
                        return intVal;
                    };
                    filteredPlayers = group.Sorted > 0 ?
                        filteredPlayers.OrderBy(keySelector) : filteredPlayers.OrderByDescending(keySelector);
                }
                else
                {
                    Func<TablesManager.PlayerDesc, string> keySelector = (pd) =>
                    {
                        string valStr;
                        pd.KeyValueDict.TryGetValue(sortName, out valStr);
                        return valStr;
                    };
                    filteredPlayers = group.Sorted > 0 ?
                        filteredPlayers.OrderBy(keySelector) : filteredPlayers.OrderByDescending(keySelector);
                }
            }
            return filteredPlayers;
        }

        /// <summary>
        /// Finds the database row by team id text and number compared as text, taking the first
        /// match; null when the team or player is absent.
        /// </summary>
        private TablesManager.PlayerDesc GetPlayerFromBaseByLocalOne(Dictionary<string, List<TablesManager.PlayerDesc>> allPlayers, PlayerDesc playerDesc)
        {
            if (playerDesc == null)
                return null;
            List<TablesManager.PlayerDesc> teamPlayers;
            if (allPlayers.TryGetValue(playerDesc.TeamId.ToString(), out teamPlayers))
                return teamPlayers.Find(tp => tp.Number == playerDesc.PlayerNumber.ToString());
            return null;
        }

        /// <summary>
        /// Adds each field of the selected player as "Player_{field}", skipping names already
        /// present.
        /// </summary>
        private void AddFirstSelectedPlayerParams4Xaml(TablesManager.PlayerDesc selectedPlayer, Dictionary<string, string> xamlPlayersParams)
        {
            if (selectedPlayer == null)
                return;
            foreach (var kvp in selectedPlayer.KeyValueDict)
            {
                string paramName = string.Format(s_selectedPlayerParamTemplate, kvp.Key);
                if (!xamlPlayersParams.ContainsKey(paramName))
                    TitleWindowHelper.AddXamlParam(this, _previewWnd ?? _titleWnds?[0], xamlPlayersParams, paramName, kvp.Value);
            }
        }

        private void PrepareStandartParams(Dictionary<string, string> xamlParams)
        {
            _standartParamsSource.LoadAndPrepareParams(_previewWnd ?? _titleWnds?[0], _selectedTeamId, xamlParams);
        }

        /// <summary>
        /// The CSV path is resolved through GetFullPath and only the first character of Quote is
        /// used, so Quote must be non-empty when CSV is on.
        /// </summary>
        private void PrepareCSV(Dictionary<string, string> xamlParams)
        {
            if (_configModel.UseCSV)
                _csvParamsSource.LoadAndPrepareParams(GetFullPath(_configModel.CSVFile), _configModel.Delimiter, _configModel.Quote[0], _previewWnd ?? _titleWnds?[0], xamlParams);
        }

        /// <summary>
        /// Replace values are added only for names not yet set by players or earlier sources.
        /// </summary>
        private void PrepareReplaces(Dictionary<string, string> xamlReplaces)
        {
            foreach (var replacePair in _configModel.Replaces)
            {
                if (!xamlReplaces.ContainsKey(replacePair.Key))
                    TitleWindowHelper.AddXamlParam(this, _previewWnd ?? _titleWnds?[0], xamlReplaces, replacePair.Key, replacePair.Value);
            }
        }

        /// <summary>
        /// Pushes the same dictionary to every non-null title window and to the preview.
        /// </summary>
        private void SetXamlParams(Dictionary<string, string> xamlParams)
        {
            foreach (var window in _titleWnds)
                window?.SetSeveralParams(xamlParams);
            _previewWnd?.SetSeveralParams(xamlParams);
        }

        /// <summary>
        /// An empty name returns without clearing the dictionary. Otherwise each Replace element is
        /// loaded and only the first one per non-empty DesignName is kept. The model then drops
        /// replaces absent from the file and applies its selected values to the view models.
        /// </summary>
        private void LoadReplaceFile(string fileName, Dictionary<string, ReplaceViewModel> replacesViewModels, Dictionary<string, string> translations)
        {
            if (string.IsNullOrEmpty(fileName))
                return;
            replacesViewModels.Clear();
            var doc = XDocument.Load(fileName);
            foreach (var e in doc.Root.Elements(s_replace))
            {
                var viewModel = new ReplaceViewModel();
                viewModel.Load(e, translations);
                if(!string.IsNullOrEmpty(viewModel.DesignName) && !replacesViewModels.ContainsKey(viewModel.DesignName))
                    replacesViewModels.Add(viewModel.DesignName, viewModel);
            }

            _configModel.RemoveReplaceIfNotExistIn(replacesViewModels);
            _configModel.SetupSelectedDesignValuesInViewModels(replacesViewModels);
        }

        #region Overriden title plugin functions
        public override string Name
        {
            get { return "Static table title plug-in"; }
        }

        public override string Description
        {
            get { return "This plug-in shows static table"; }
        }

        public override bool FullScreenTitle
        {
            get { return true; }
        }

        public override bool SupportedMultithreading
        {
            get { return true; }
        }


        /// <summary>
        /// Run-time configuration is offered only when replaces are enabled, matching the guard in
        /// ShowRunTimeConfigDialog.
        /// </summary>
        public override bool SupportedRunTimeConfig
        {
            get { return _configModel.UseReplaces; }
        }

        protected override void InitializeInternal(int processorsNum, int fifoSize)
        {
            base.InitializeInternal(processorsNum, fifoSize);
            // One last-page entry per animation thread, indexed by thread number.
            _pageIndex = new int[processorsNum];
        }

        /// <summary>
        /// Every title window needs the cell XAML as well as the main XAML; a missing selection
        /// throws.
        /// </summary>
        protected override void InitializeTitleWndInternal(int wndNum)
        {
            base.InitializeTitleWndInternal(wndNum);
            string xamlCellFile = GetFullPath(ConfigModel.XamlCellFile);
            if (string.IsNullOrEmpty(xamlCellFile))
                throw new ArgumentException("Cell Xaml file isn't selected");
            _titleWnds[wndNum].LoadCellXaml(xamlCellFile);
        }

        /// <summary>
        /// FIFO pause and unpause are reported as stopping and running-again title events.
        /// </summary>
        protected override void OnFifoPlayerPaused()
        {
            RaiseTitleAnimationStopping();
        }

        protected override void OnFifoPlayerUnpaused()
        {
            RaiseTitleAnimationRun();
        }

        /// <summary>
        /// Makes one frame for this thread. Under _nextLock it advances both slots, refills cells
        /// when the storyboard type or page differs from this thread's last one, and copies the
        /// states into this thread's slot array. If a good frame was produced, it reserves a
        /// buffer. Rendering happens outside the lock. The method then schedules itself again until
        /// slot 0 stops or the plugin stops.
        /// </summary>
        protected override unsafe void AnimationThread(int threadNum)
        {
            byte[] buf = null;
            TitleWindowStoryboardTypes sbType; object tag; int sbCurrFrame, dummy;
            int commonOffsetToGo = 0;
            lock (_nextLock)
            {
                bool bAdded = false;
                eAnimationState simpleState = eAnimationState.eNoFrames;
                if (NextFrameParamsAdd(out sbType, out tag, out sbCurrFrame))
                {
                    _sbStatesForAnimationThread[threadNum][s_addSbIndex].SbType = sbType;
                    _sbStatesForAnimationThread[threadNum][s_addSbIndex].CurrFrame = sbCurrFrame;
                    _sbStatesForAnimationThread[threadNum][s_addSbIndex].Tag = tag;
                    _sbStatesForAnimationThread[threadNum][s_addSbIndex].Behavior = HandoffBehavior.Compose;
                    bAdded = true;
                }
                // The frame-length output lands in dummy and is used below only to count the
                // remaining appearance frames.
                NextFrameParamsSimple(out sbType, out tag, out sbCurrFrame, out dummy, out simpleState);

                int index = tag == null ? 0 : (int)tag;
                if (_sbStatesForAnimationThread[threadNum][s_simpleSbIndex].SbType != sbType || _pageIndex[threadNum] != index)
                {
                    // A step keeps the previous page in cell A and loads the new one into B, so
                    // the storyboard moves between them.
                    if (sbType == TitleWindowStoryboardTypes.StepSb)
                        BeginStep(threadNum, index);
                    // For appearance, idle and disappearance, both cells get the same page, so any
                    // cell the storyboard shows has matching content.
                    if (sbType == TitleWindowStoryboardTypes.AppearanceSb || sbType == TitleWindowStoryboardTypes.IdleSb || sbType == TitleWindowStoryboardTypes.DisappearanceSb)
                    {
                        EndStep(threadNum, index);
                        BeginStep(threadNum, index);
                    }
                }
                _pageIndex[threadNum] = index;

                _sbStatesForAnimationThread[threadNum][s_simpleSbIndex].SbType = sbType;
                _sbStatesForAnimationThread[threadNum][s_simpleSbIndex].Tag = null;
                _sbStatesForAnimationThread[threadNum][s_simpleSbIndex].CurrFrame = sbCurrFrame;
                // If an add storyboard is active, both slots compose. Otherwise the simple
                // storyboard replaces what ran before.
                _sbStatesForAnimationThread[threadNum][s_simpleSbIndex].Behavior = bAdded ? HandoffBehavior.Compose : HandoffBehavior.SnapshotAndReplace;
                // During appearance, passes the number of frames still to come (frame 3 of 28
                // gives 25); in all other cases it passes 0.
                if (eAnimationState.eGoodFrame == simpleState)
                    NextBuffer(ref commonOffsetToGo, ref buf, sbType == TitleWindowStoryboardTypes.AppearanceSb && sbCurrFrame < dummy ? dummy - sbCurrFrame : 0);
            }
            // A null buffer means no good frame or no buffer was reserved, so the thread waits 50
            // ms instead of rendering.
            if (buf != null)
            {
                m_renderTargerBMPs[threadNum].Clear();
                _titleWnds[threadNum].SetAnimationFrames(_sbStatesForAnimationThread[threadNum]);
                m_titleWndCtrls[threadNum].UpdateLayout();
                m_renderTargerBMPs[threadNum].Render(m_titleWndCtrls[threadNum]);
                // Copies rendered rows directly into the FIFO buffer through a pinned pointer,
                // with a stride of width times _bpps bytes.
                fixed (byte* pbuf = buf)
                    m_renderTargerBMPs[threadNum].CopyPixels(new Int32Rect(0, 0, (int)_width, (int)_height - 1), new IntPtr((void*)pbuf), (int)(_width * _height * _bpps), (int)(_width * _bpps));
                m_regionFifo.AddReadyBuffer(buf, commonOffsetToGo);
            }
            else
            {
                System.Threading.Thread.Sleep(50);
            }
            // Re-queues itself on the current dispatcher instead of looping, so each frame is one
            // dispatcher callback.
            if (_sbStates[s_simpleSbIndex].SbType != TitleWindowStoryboardTypes.Stopped && _bRunning)
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => { AnimationThread(threadNum); }));
            }
            else
            {
                // StartInternal sets the balloon flag and this branch clears it, so the FIFO-stop
                // event is raised once per start.
                if (_bShowFIFOStopBalloon)
                {
                    _bRunning = false;
                    _bShowFIFOStopBalloon = false;
                    RaiseTitleAnimationFIFOStop(false, 0);
                }
                else
                    _bRunning = false;
            }
        }

        /// <summary>
        /// Registers four sources with one manager, whose InfoLoaded event feeds _dynInfoParams.
        /// The VHL source gets whatever timer is set now; later SetTimerObject calls reach it
        /// through the SportTime setter.
        /// </summary>
        private void InitializeDynamicSources()
        {
            _dynInfoSrcMgr = new DynamicInfoSourceManager();
            _dynInfoSrcMgr.InfoLoaded += _dynInfoSrcMgr_InfoLoaded;

            _dynInfoSrcMgr.RegisterSource(new SLSportTimeDynamicInfoSource(), false);

            _vhlInfoSrc = new VHLInfoDynamicInfoSource();
            _vhlInfoSrc.SetVHLInfoObject(SportTime);
            _dynInfoSrcMgr.RegisterSource(_vhlInfoSrc, false);

            _tableMgrInfoSrc = new TableManagerDynamicInfoSource.TableManagerDynamicInfoSource();
            _tableMgrInfoSrc.SetTableManager(_tableManager);
            _dynInfoSrcMgr.RegisterSource(_tableMgrInfoSrc, false);

            _sqlInfoSrc = new ExtSQLDynamicInfoSource.ExtSQLDynamicInfoSource();
            _sqlInfoSrc.Init4SQL(GetFullPath(ConfigModel.SQLConfigFile));
            _dynInfoSrcMgr.RegisterSource(_sqlInfoSrc, false);
        }

        /// <summary>
        /// Undoes InitializeDynamicSources in roughly reverse order and clears collected values
        /// under their lock. Calling it twice is harmless because the manager is null after the
        /// first call.
        /// </summary>
        private void DeinitializeDynamicSources()
        {
            if (_dynInfoSrcMgr == null)
                return;

            _dynInfoSrcMgr.UnregisterAll();
            _dynInfoSrcMgr.InfoLoaded -= _dynInfoSrcMgr_InfoLoaded;
            lock (_dynInfoParams)
                _dynInfoParams.Clear();

            _vhlInfoSrc?.SetVHLInfoObject(null);
            _vhlInfoSrc = null;

            _tableMgrInfoSrc?.SetTableManager(null);
            _tableMgrInfoSrc = null;

            _sqlInfoSrc?.Init4SQL(null);

            _dynInfoSrcMgr = null;
        }

        /// <summary>
        /// Applies every info of the firing source through the Visit overloads, then pushes the
        /// whole accumulated dictionary, not just the new values, to all windows.
        /// </summary>
        private void _dynInfoSrcMgr_InfoLoaded(object sender, EventArgs e)
        {
            lock (_dynInfoParams)
            {
                var source = sender as IDynamicInfoSource<DynamicInfo>;
                if (source != null)
                {
                    foreach (var info in source.Infos)
                        info.AcceptVisitor(this);
                    SetXamlParams(_dynInfoParams);
                }
            }
        }

        /// <summary>
        /// When enabled and a selected player exists, loads the selection script through
        /// RoslynHelper and asks it for an appearance type from that player's fields. The type is
        /// set on all windows, and a non-empty type also queues an Add storyboard tagged with it.
        /// Script load errors skip the step, and exceptions while selecting are swallowed.
        /// </summary>
        private void SelectAppearanceType()
        {
            if (ConfigModel.UseAppearanceTypeSelection && _selectedPlayerFromBase != null)
            {
                using (var helper = new RoslynHelper())
                {
                    var errors = helper.LoadFile(GetFullPath(ConfigModel.AppearanceTypeSelectionFile));
                    if (errors == null && helper.AppearanceTypeSelector != null)
                    {
                        try
                        {
                            var gameModel = new GameModel(_selectedPlayerFromBase.KeyValueDict, null, null, null);
                            string appearanceType = helper.AppearanceTypeSelector.GetAppearanceType(gameModel);
                            foreach (var wnd in _titleWnds)
                                wnd?.SetAppearanceSbType(appearanceType);
                            _previewWnd?.SetAppearanceSbType(appearanceType);
                            if (!string.IsNullOrEmpty(appearanceType))
                                _storyboardsQueues[s_addSbIndex].Enqueue(new QueuedStoryboard<TitleWindowStoryboardTypes>(TitleWindowStoryboardTypes.Add, appearanceType));
                        }
                        catch { }
                    }
                }
            }
        }
        #endregion

        #region ITitlePluginBase

        /// <summary>
        /// Legacy parameters are refreshed right after loading so XamlFile and the database address
        /// follow the stored model.
        /// </summary>
        public override void Load(XmlElement objElement)
        {
            _configModel.Load(objElement);
            SetLegacyParamsFromModel();
        }

        public override void Save(XmlElement objElement)
        {
            _configModel.Save(objElement);
        }

        /// <summary>
        /// The dialog is skipped while running, and bOk stays true then. Changes reach the model
        /// only when the dialog is confirmed.
        /// </summary>
        public override void ShowConfigDialog(Window owner, out bool bOk)
        {
            bOk = true;
            if (!_bRunning)
            {
                var dialogViewModel = new PluginConfigViewModel(this);
                dialogViewModel.SetFromModel(ConfigModel);
                var dlgView = new PluginConfigView(dialogViewModel);
                dlgView.Owner = owner;
                bOk = dlgView.ShowDialog() == true;
                if (bOk)
                {
                    dialogViewModel.SetToModel(ConfigModel);
                    SetLegacyParamsFromModel();
                }
            }
        }

        /// <summary>
        /// Runs only with replaces enabled. It makes sure the database manager exists and game info
        /// is loaded, because the replace file's translations come from that game info.
        /// </summary>
        public override void ShowRunTimeConfigDialog(Window owner, bool bOnStart, out bool bOk)
        {
            bOk = true;
            if (_configModel.UseReplaces)
            {
                // At start, the dialog appears only if ShowRuntimeConfigurationOnStart is set; on
                // any other call it always appears.
                if ((bOnStart && _configModel.ShowRuntimeConfigurationOnStart) || !bOnStart)
                {
                    if (!_tableManager.Created)
                        _tableManager.CreateDatabaseMgr();
                    _tableManager.LoadGameInfo(false);
                    var viewModels = new Dictionary<string, ReplaceViewModel>();
                    try { LoadReplaceFile(GetFullPath(_configModel.ReplacesFile), viewModels, _tableManager.GameInfoDict); }
                    catch (ConfigFormatException exc) 
                    {
                        // At start, the user's answer becomes bOk, so declining cancels. Otherwise
                        // the error is only shown. Either way the dialog is not opened.
                        if (bOnStart)
                            bOk = MessageBox.Show(string.Format("Error while loading replace configuration file. {0}. " + 
                                "Replace will not be applied. Do you want to continue?", exc.Message), 
                                owner.Title, MessageBoxButton.YesNo, MessageBoxImage.Error) == MessageBoxResult.Yes;
                        else
                            MessageBox.Show(string.Format("Error while loading replace configuration file. {0}.", exc.Message), owner.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    var dataModel = new PluginRuntimeConfigViewModel();
                    dataModel.FromReplacesViewModels(viewModels);
                    dataModel.FromPluginConfigModel(_configModel);
                    var dlgView = new PluginRuntimeConfigView(dataModel);
                    dlgView.Owner = owner;
                    bOk = dlgView.ShowDialog() == true;
                    if (bOk)
                    {
                        dataModel.AppendToReplaces(_configModel.Replaces);
                        dataModel.ToPluginConfigModel(_configModel);
                    }
                }
            }
        }

        /// <summary>
        /// Order matters. Groups and dynamic sources come first, then database and dependencies,
        /// then player data. Sources reload only after LoadDataBase, so the visitors see the team
        /// and player just chosen. The add slot is reset before SelectAppearanceType may queue into
        /// it.
        /// </summary>
        protected override void StartDataUpdating()
        {
            if (!string.IsNullOrEmpty(_configModel.GroupsFile))
            {
                try
                {
                    // Only ConfigFormatException is caught and logged; other errors from reading
                    // the file propagate to the caller.
                    LoadGroups(GetFullPath(_configModel.GroupsFile), _groups, out _useTeamX);
                }
                catch(ConfigFormatException e)
                {
                    _logger?.LogText("Unable to load group file. File name: " + _configModel.GroupsFile + ".\n Exception: " + e);
                }
            }
            InitializeDynamicSources();

            _tableManager.CreateDatabaseMgr();
            _tableManager.LoadGameInfo(false);
            var allWindows = _titleWnds.ToList();
            // The preview window, which may be null, is included with the title windows when
            // loading text dependencies.
            allWindows.Add(_previewWnd);
            _txtBlockDepndencyLoader.LoadDependencies(allWindows.ToArray(), _tableManager.GameInfoDict);
            LoadDataBase();

            _dynInfoSrcMgr.Reload();

            _sbStates[s_addSbIndex] = null;
            _storyboardsQueues[s_addSbIndex].Clear();
            SelectAppearanceType();
        }

        /// <summary>
        /// Database release errors are logged so the rest of the teardown still runs.
        /// </summary>
        protected override void StopDataUpdating()
        {
            try
            {
                _tableManager.FreeDatabaseMgr();
            }
            catch (Exception e)
            {
                _logger?.LogText(String.Format("Exception during stop data updating. {0}", e));
            }

            DeinitializeDynamicSources();
            _playersInfo.Clear();
            _selectedPlayer = null;
            _selectedPlayerFromBase = null;
        }

        /// <summary>
        /// Nothing is polled here; dynamic values arrive through InfoLoaded.
        /// </summary>
        protected override void UpdateThread()
        {
        }

        /// <summary>
        /// Puts slot 0 into WaitSelection with a two-frame length when the first title window
        /// exists, and clears its queue. It then resets per-run flags and shows the preview from
        /// player 0.
        /// </summary>
        protected override void StartInternal()
        {
            _sbStates[s_simpleSbIndex] = null;
            _storyboardsQueues[s_simpleSbIndex].Clear();
            if (_titleWnds[0] != null)
            {
                _sbStates[s_simpleSbIndex] = _sbStates[s_simpleSbIndex] ?? new StoryboardState<TitleWindowStoryboardTypes>();
                _sbStates[s_simpleSbIndex].SbType = TitleWindowStoryboardTypes.WaitSelection;
                _sbStates[s_simpleSbIndex].Tag = null;
                _sbStates[s_simpleSbIndex].CurrFrame = 0;
                _sbStates[s_simpleSbIndex].DurationInFrames = 2;
            }

            for(int i = 0; i < _pageIndex.Length; ++i)
                _pageIndex[i] = -1;

            _bShowFIFOStopBalloon = true;
            _pagesSelected = false;
            _previewPlayerIndex = 0;
            StartPreviewLocal();
            // Needs the preview window, whose cell count is handed to the GUI together with the
            // player count.
            _wndGUI.Init(_playersInfo.Count, _previewWnd.CellsCount);
        }

        /// <summary>
        /// If the range is not chosen yet, the GUI's start range is passed to SelectPlayers, which
        /// queues the first page. The FIFO is then unpaused from frame 0.
        /// </summary>
        protected override void TakeInternal()
        {
            if (!_pagesSelected)
            {
                _wndGUI.Start(out _firstPlayerIndex, out _afterLastPlayerIndex);
                SelectPlayers(_firstPlayerIndex, _afterLastPlayerIndex);
            }

            if (_fifoPlayer != null)
                _fifoPlayer.UnpausedAtFrame(0);
            RaiseTitleAnimationFIFOStop(true, 0);
        }

        /// <summary>
        /// Each call advances one page and returns false until the stops reach _pageCount. Example:
        /// with 3 pages, the first three calls return false and the fourth raises stopping and
        /// returns true. Each call unpauses the FIFO so playback continues past the frame where
        /// idle paused it.
        /// </summary>
        protected override bool StopInternal()
        {
            _wndGUI.Deinit(true);
            if (_pageShowIndex < _pageCount)
            {
                ++_pageShowIndex;
                // The preview advances by the preview cell count rather than _pageSize;
                // ShowPreviewPage ignores indexes beyond the player list.
                if (_previewWnd != null)
                    ShowPreviewPage(_firstPlayerIndex + _pageShowIndex * _previewWnd.CellsCount);

                if (_fifoPlayer != null)
                    _fifoPlayer.UnpausedAtFrame(0);
                return false;
            }
            else if (_pageShowIndex == _pageCount)
            {
                if (_fifoPlayer != null)
                    _fifoPlayer.UnpausedAtFrame(0);
                RaiseTitleAnimationStopping();
                return true;
            }
            return true;
        }

        /// <summary>
        /// GUI errors during abort are swallowed so aborting always completes.
        /// </summary>
        protected override void AbortInternal()
        {
            try
            {
                _wndGUI.Deinit(true);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The CSV source gets the logger too, because it logs on its own.
        /// </summary>
        public override void SetLogger(ILogger logger)
        {
            _csvParamsSource.SetLogger(logger);
            base.SetLogger(logger);
        }
        #endregion

        #region ITitlePluginWithGUI
        public void GetGUIControl(out UserControl guiWnd)
        {
            guiWnd = _wndGUI;
        }
        #endregion

        #region ITitlePluginWithPreview
        /// <summary>
        /// Loads both XAML files, takes the page size from the cell count with a fallback of 5, and
        /// loads all data before showing. The control is attached to the first Viewbox in the
        /// parent's Canvas. Without one, nothing is attached and _previewParentWnd stays null, so
        /// HidePreview skips the detach.
        /// </summary>
        public void ShowPreview(UserControl parent)
        {
            _previewWnd = new StaticTableWindow();
            if (_previewWnd == null)
                throw new OutOfMemoryException("Unable to allocate preview window.");
            string xamlFile = GetFullPath(XamlFile);
            if (string.IsNullOrEmpty(xamlFile))
                throw new TitlePluginException("Preview Xaml file isn't selected");

            _previewWnd.LoadXaml(xamlFile);
            string xamlCellFile = GetFullPath(ConfigModel.XamlCellFile);
            if (string.IsNullOrEmpty(xamlCellFile))
                throw new TitlePluginException("Preview cell Xaml file isn't selected");
            _previewWnd.LoadCellXaml(xamlCellFile);
            _pageSize = _previewWnd.CellsCount;
            if (_pageSize < 1)
                _pageSize = 5;
            UserControl wndCtrl;
            _previewWnd.GetUserControl(out wndCtrl);
            if (wndCtrl == null)
                throw new TitlePluginException("Unable to initialize preview title window in static table plug-in.");
            StartDataUpdating();
            var canvas = parent.Content as Canvas;
            if (canvas != null)
            {
                foreach (var cc in canvas.Children)
                {
                    var viewBox = cc as Viewbox;
                    if (viewBox != null)
                    {
                        _previewParentWnd = parent;
                        viewBox.Child = wndCtrl;
                        _previewWnd.StartPreviewAnimation();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Stops data and the preview animation, then detaches on the parent's dispatcher thread,
        /// queuing the work there when called from another thread.
        /// </summary>
        public void HidePreview()
        {
            if (_previewWnd == null)
                return;
            StopDataUpdating();
            _previewWnd.StopPreviewAnimation();
            if (_previewParentWnd != null)
            {
                if (!_previewParentWnd.Dispatcher.CheckAccess()) // checking the owner
                {
                    Action a = () => { HidePreviewInternal(); };
                    _previewParentWnd.Dispatcher.BeginInvoke(a);
                }
                else
                    HidePreviewInternal();
            }
        }

        /// <summary>
        /// Clears the child of every Viewbox in the canvas and removes the preview control from the
        /// canvas children.
        /// </summary>
        private void HidePreviewInternal()
        {
            UserControl wndCtrl;
            _previewWnd.GetUserControl(out wndCtrl);
            if (_previewParentWnd == null)
                return;
            var canvas = _previewParentWnd.Content as Canvas;
            if (canvas != null)
            {
                foreach (var cc in canvas.Children)
                {
                    var viewBox = cc as Viewbox;
                    if (viewBox != null)
                        viewBox.Child = null;
                }
                canvas.Children.Remove(wndCtrl);
            }
        }
        #endregion

        public bool IsShowPreview()
        {
            return _configModel.ShowPreview;
        }

        /// <summary>
        /// Only the cloned configuration and project path are carried over. The setter applies
        /// legacy parameters, while run state such as players, windows and data objects starts
        /// fresh.
        /// </summary>
        public object Clone()
        {
            StaticTablePlugin newObj = new StaticTablePlugin();
            newObj.ConfigModel = (PluginConfigModel)_configModel.Clone();
            newObj.m_projectPath = this.m_projectPath;

            return newObj;
        }

        /// <summary>
        /// Registers this plugin type for per-plugin player selection only when groups and
        /// selection are both on. The maximum count comes from the config.
        /// </summary>
        public void SetDataObject(ITitleDataObject obj)
        {
            _titleDataObject = obj;
            if (_configModel.UseGroups && _configModel.UsePlayerSelection && _titleDataObject != null)
                _titleDataObject.RegisterType(new TypeDesc() { FriendlyName = _configModel.Title, Type = typeof(StaticTablePlugin), MaxSelectedPlayers = (int)_configModel.MaxPlayersCount, TypeId = _configModel.Id });
        }

        #region IDynamicInfoVisitor
        /// <summary>
        /// Period info is expanded through ProcessPeriod; any other game info is stored under the
        /// game parameter template.
        /// </summary>
        public void Visit(DynamicInfo info)
        {
            if (info.Name == s_period)
                ProcessPeriod(info.Value, _dynInfoParams);
            else
            {
                string xamlName = string.Format(StandartXamlParamsSource.s_gameParamTemplate, info.Name);
                _dynInfoParams[xamlName] = info.Value;
            }
        }

        /// <summary>
        /// Each value is stored under its own team id and also, for the selected team, under the N
        /// id used by the layout.
        /// </summary>
        public void Visit(TeamDynamicInfo info)
        {
            string xamlName = string.Format(StandartXamlParamsSource.s_teamParamTemplate, info.TeamId, info.Name);
            _dynInfoParams[xamlName] = info.Value;
            if (info.TeamId == _selectedTeamId)
            {
                xamlName = string.Format(StandartXamlParamsSource.s_teamParamTemplate, Constants.s_teamNXamlId, info.Name);
                _dynInfoParams[xamlName] = info.Value;
            }
        }

        /// <summary>
        /// Only infos for the selected player's team are considered; AddDynInfoParam4SelectedPlayer
        /// then matches the exact player.
        /// </summary>
        public void Visit(PlayerDynamicInfo info)
        {
            if (_selectedPlayer != null && info.TeamId == _selectedPlayer.TeamId.ToString())
                AddDynInfoParam4SelectedPlayer(info);
        }

        /// <summary>
        /// Writes the value for the first projected player whose ButtonId equals the info's
        /// PlayerId. An existing name is kept, not overwritten.
        /// </summary>
        private void AddDynInfoParam4Team(PlayerDynamicInfo info, string teamXamlId, Dictionary<int, TablesManager.PlayerDesc> teamProjectedPlayers)
        {
            foreach (var player in teamProjectedPlayers)
            {
                string prop;
                if (player.Value.KeyValueDict.TryGetValue(s_playerButtonIdParamName, out prop))
                {
                    if (prop == info.PlayerId)
                    {
                        string xamlName = string.Format(s_playerParamTemplate, teamXamlId, player.Key, info.Name);
                        if (_dynInfoParams.ContainsKey(xamlName))
                            break;
                        _dynInfoParams.Add(xamlName, info.Value);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Matches the selected database player by ButtonId and stores the value as
        /// "Player_{name}", overwriting any previous value.
        /// </summary>
        private void AddDynInfoParam4SelectedPlayer(PlayerDynamicInfo info)
        {
            if (_selectedPlayerFromBase == null)
                return;
            string prop;
            if (_selectedPlayerFromBase.KeyValueDict.TryGetValue(s_playerButtonIdParamName, out prop))
            {
                if (prop == info.PlayerId)
                {
                    string xamlName = string.Format(s_selectedPlayerParamTemplate, info.Name);
                    if (!_dynInfoParams.ContainsKey(xamlName))
                        _dynInfoParams.Add(xamlName, info.Value);
                    else
                        _dynInfoParams[xamlName] = info.Value;
                }
            }
        }
        #endregion
        #region ITimerUser
        /// <summary>
        /// An object that isn't an ISLVHLSportTime clears the timer, so only the wall clock is
        /// filled afterwards.
        /// </summary>
        public void SetTimerObject([In, MarshalAs(UnmanagedType.IUnknown)] object timerObj)
        {
            SportTime = timerObj as ISLVHLSportTime;
        }
        #endregion
    }
}
