/*
 * Renders a full-screen XAML title into frame buffers and fills it with data from a database, a
 * groups file, CSV, replaces and live dynamic info sources. StartDataUpdating builds a dictionary
 * of XAML parameters and pushes it to every title window and the preview, and dynamic sources
 * later overlay their values through the Visit methods. StartInternal seeds the appearance
 * storyboard on the "simple" track. Each AnimationThread call then advances that track and the
 * optional "add" track under one lock, renders one frame and re-posts itself to the dispatcher.
 * The simple track runs appearance, idle, one NextSb/NextIdleSb pair per page and disappearance,
 * pausing the FIFO player at each idle. StopInternal either advances one page or ends the title.
 */
namespace StaticInfoPlugin
{
    using SLGetVHLInfoNS;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Xml;
    using System.Xml.Linq;
    using StaticTablePlugin;
    using TitlePluginsInterfaces;
    using TitlePluginsInterfaces.DynamicInfoSources;
    using TitlePluginsInterfaces.Helpers;
    using DynamicInfo = TitlePluginsInterfaces.DynamicInfoSources.DynamicInfo;

    /// <summary>
    /// Title plug-in that drives two storyboard tracks over inherited per-track state and queues,
    /// and acts as the visitor that turns dynamic info into XAML parameters.
    /// </summary>
    [IsTitlePlugin]
    public class StaticInfoPlugin : TitlePluginBaseExt<StaticInfoWindow, TitleWindowStoryboardTypes>
                                  , ITitlePluginWithPreview, TitlePluginsInterfaces.Interfaces.ITimerUser, ICloneable
                                  , ITitleDataObjectUser
                                  , IDynamicInfoVisitor
    {
        /// <summary>
        /// Passed to the base constructor as the number of storyboard tracks; it matches the two
        /// indices s_simpleSbIndex (0) and s_addSbIndex (1).
        /// </summary>
        public const int s_sbTypesCount = 2;

        // Plug-in configuration model.
        private PluginConfigModel ConfigModel
        {
            // Returns the live model; Load and the dialogs mutate this same instance in place
            // rather than replacing it.
            get { return _configModel; }
            // Only an assignment of a different instance reaches SetLegacyParamsFromModel, as in
            // Clone's object initializer; in-place edits must call it themselves.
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
        /// Starts with a default model so SupportedRunTimeConfig and the dialogs can read it before
        /// Load runs.
        /// </summary>
        private PluginConfigModel _configModel = new PluginConfigModel();

        // Animation thread lock.
        private readonly object _nextLock = new object();

        // Indicates if playing is paused.
        private bool _bPaused;

        // Preview window.
        private StaticInfoWindow _previewWnd;
        /// <summary>
        /// Set only when ShowPreview finds a Viewbox to host the preview; HidePreview and
        /// HidePreviewInternal return early while it is null.
        /// </summary>
        private UserControl _previewParentWnd;

        // Items for show into sequence on "next" signal.
        private int _nextSbPrerenderdIndex;
        /// <summary>
        /// Number of pages already advanced by DoNext; StopInternal ends the title once it equals
        /// _nextSbCount.
        /// </summary>
        private int _nextSbIndex;
        /// <summary>
        /// Page count read from the first title window in StartInternal, or 0 when that window is
        /// absent.
        /// </summary>
        private int _nextSbCount;

        // Second page preview shows if true.
        private bool _bSecondPagePreviewShowed;

        /// <summary>
        /// Backing field read directly by LoadTimeParams; null means no game clock is available.
        /// </summary>
        private SLGetVHLInfoNS.ISLVHLSportTime _sportTime;
        /// <summary>
        /// Setting this also hands the object to the VHL source if one exists;
        /// InitializeDynamicSources passes it again, so SetTimerObject may come before or after
        /// data updating starts.
        /// </summary>
        private SLGetVHLInfoNS.ISLVHLSportTime SportTime
        {
            get { return _sportTime; }
            set
            {
                _sportTime = value;
                _vhlInfoSrc?.SetVHLInfoObject(_sportTime);
            }
        }

        // Helper objects for loading parameters.
        private readonly TablesManagerNS.TablesManager _tableManager = new TablesManagerNS.TablesManager();
        /// <summary>
        /// Fills text-block dependencies from game info for all windows, called once per
        /// StartDataUpdating.
        /// </summary>
        private readonly ITextBlockDependencyLoader _txtBlockDepndencyLoader;
        /// <summary>
        /// Supplies the standard game/team parameters and shares _tableManager with this plug-in.
        /// </summary>
        private readonly StandartXamlParamsSource _standartParamsSource;
        /// <summary>
        /// Reads parameters from the configured CSV file; it gets its logger through SetLogger.
        /// </summary>
        private readonly CSVXamlParamsSource _csvParamsSource;

        // Title data object.
        private ITitleDataObject _titleDataObject;

        // Team based on selected team for appearance animation.
        private string _selectedTeamId = Constants.s_team1BaseId;

        // Player selected for appearance animation.
        private TablesManagerNS.TablesManager.PlayerDesc _selectedPlayerFromBase = null;

        // Selected player for preview
        private PlayerDesc _selectedPlayer;

        // All players loaded from database.
        private readonly Dictionary<string, List<TablesManagerNS.TablesManager.PlayerDesc>> _allPlayers = new Dictionary<string, List<TablesManagerNS.TablesManager.PlayerDesc>>();

        // Groups for payers
        private readonly List<GroupDesc> _groups = new List<GroupDesc>();

        // Use groups for payers regardless team structure?
        private bool _useTeamX;

        /// <summary>
        /// Builds the three parameter helpers; the standard source gets the same table manager
        /// whose database address SetLegacyParamsFromModel sets.
        /// </summary>
        public StaticInfoPlugin() : base(s_sbTypesCount)
        {
            _txtBlockDepndencyLoader = new RegexDepndencyLoader();
            _standartParamsSource = new StandartXamlParamsSource(_tableManager, this);
            _csvParamsSource = new CSVXamlParamsSource(this);
        }

        /// <summary>
        /// Replaces the contents of groups with the Group elements of the file and reports the
        /// UseTeamX flag. The list is cleared first, so after an exception it is empty or holds the
        /// groups read so far.
        /// </summary>
        private void LoadGroups(string fileName, List<GroupDesc> groups, out bool useTeamX)
        {
            groups.Clear();
            XDocument document = XDocument.Load(fileName);
            // The root name comparison is case-sensitive; a mismatch raises ConfigFormatException,
            // which StartDataUpdating catches and logs.
            if (string.Compare(document.Root.Name.ToString(), s_groupsRoot) != 0)
                throw new ConfigFormatException("There is no root element '<{0}>'", s_groupsRoot);

            // UseTeamX is true only for an integer other than zero: "2" gives true, while "0",
            // "yes" or a missing attribute give false.
            XAttribute useTeamXAttr = document.Root.Attribute(s_useTeamX);
            int useTeamXInt = 0;
            if (useTeamXAttr != null && int.TryParse(useTeamXAttr.Value, out useTeamXInt))
                useTeamX = useTeamXInt != 0;
            else
                useTeamX = false;

            // Each Group element becomes one GroupDesc in document order, and that order decides
            // which group claims a slot number first during projection.
            foreach (XElement element in document.Root.Elements(s_group))
            {
                GroupDesc gg = new GroupDesc();
                gg.Load(element);
                groups.Add(gg);
            }
        }

        /// <summary>
        /// Accumulates values from all dynamic sources across InfoLoaded events; it is locked on
        /// itself in InfoLoaded and DeinitializeDynamicSources and cleared only by the latter.
        /// </summary>
        private readonly Dictionary<string, string> _dynInfoParams = new Dictionary<string, string>();

        // Projection lists maps sort number to player based on group sorting rule.
        private readonly Dictionary<int, TablesManagerNS.TablesManager.PlayerDesc> _team1ProjectedPlayer = new Dictionary<int, TablesManagerNS.TablesManager.PlayerDesc>();
        /// <summary>
        /// Keys are slot numbers from a group's Min..Max range and the first player assigned to a
        /// slot keeps it; CreatePlayersProjection clears these when groups are used and
        /// StopDataUpdating clears them always.
        /// </summary>
        private readonly Dictionary<int, TablesManagerNS.TablesManager.PlayerDesc> _team2ProjectedPlayer = new Dictionary<int, TablesManagerNS.TablesManager.PlayerDesc>();
        private readonly Dictionary<int, TablesManagerNS.TablesManager.PlayerDesc> _teamXProjectedPlayer = new Dictionary<int, TablesManagerNS.TablesManager.PlayerDesc>();

        // Set legacy parameters to preserve compatibility with previous versions.
        private void SetLegacyParamsFromModel()
        {
            // Pushes the model's XAML path and database address into the base class and table
            // manager, which read them from those places rather than from the model.
            XamlFile = _configModel.XamlFile;
            _tableManager.DataBaseAddress = _configModel.DatabaseAddr;
        }

        /// <summary>
        /// Every (type, tag) pair whose first frame has been processed; CanDoNext uses it to know
        /// that the next page storyboard is already rendered into the FIFO. StartInternal clears
        /// it.
        /// </summary>
        readonly List<TitlePluginsInterfaces.Helpers.QueuedStoryboard<TitleWindowStoryboardTypes>> _renderedStoryboards = new List<TitlePluginsInterfaces.Helpers.QueuedStoryboard<TitleWindowStoryboardTypes>>();

        /// <summary>
        /// Get next animation frame parameters for simple play mode.
        /// 
        /// Used in simple play mode.
        /// </summary>
        /// <param name="sbType">Storyboard type</param>
        /// <param name="tag">Tag object which was specified in <see cref="Start"/> function.</param>
        /// <param name="frameNum">Frame number for storyboard</param>
        /// <param name="frameMax">Max frame for storyboard</param>
        private void NextFrameParamsSimple(out TitleWindowStoryboardTypes sbType, out object tag, out int frameNum, out int frameMax)
        {
            // Advances the simple track by one frame, only while running. When a storyboard
            // reaches its last frame the next one is chosen: Idle if the queue is empty, Stopped
            // after a disappearance, otherwise the queued one. Its duration is then reloaded and
            // the frame reset to 0.
            int index = s_simpleSbIndex;
            if (_bRunning)
            {
                // Handle edge cases.
                ProcessFirstStoryboardFrame(index);

                if (_sbStates[index].SbType != TitleWindowStoryboardTypes.Stopped)
                {
                    if (_sbStates[index].CurrFrame >= _sbStates[index].DurationInFrames)
                    {
                        // Appearance animation is finished.
                        if (_sbStates[index].SbType == TitleWindowStoryboardTypes.AppearanceSb)
                        {
                            // Finishing the appearance releases the FIFO's ready-to-go event and
                            // reports the title as running.
                            m_regionFifo.ReadyToGoEvent.Set();
                            RaiseTitleAnimationRun();
                        }

                        if (_storyboardsQueues[index].Count == 0 && _sbStates[index].SbType != TitleWindowStoryboardTypes.DisappearanceSb)
                        {
                            _sbStates[index].SbType = TitleWindowStoryboardTypes.IdleSb;
                            _sbStates[index].Tag = null;
                        }
                        else if (_sbStates[index].SbType == TitleWindowStoryboardTypes.DisappearanceSb)
                        {
                            // Disappearance sb is done.
                            _sbStates[index].SbType = TitleWindowStoryboardTypes.Stopped;
                            _sbStates[index].Tag = null;

                            // Stops the FIFO player on an even frame at least two below the global
                            // shot: 10 gives 8 and 11 gives 8.
                            _fifoPlayer?.StopAtFrame(_globalShot % 2 == 0 ? _globalShot - 2 : _globalShot - 3);
                        }
                        else if (_storyboardsQueues[index].Count > 0)
                        {
                            QueuedStoryboard<TitleWindowStoryboardTypes> storyboardDesc = _storyboardsQueues[index].Dequeue();
                            _sbStates[index].SbType = storyboardDesc.SbType;
                            _sbStates[index].Tag = storyboardDesc.Tag;
                        }

                        // The duration is truncated to whole frames, and
                        // ProcessFirstStoryboardFrame later raises it to an even value of at least
                        // 2, so a storyboard that divides to 25 frames plays 26.
                        _sbStates[index].DurationInFrames = (int)(_titleWnds[0].GetStoryboardDuration(_sbStates[index].SbType, _sbStates[index].Tag).TotalMilliseconds / Constants.s_frameDuration);
                        _sbStates[index].CurrFrame = 0;
                    }
                    else
                    {
                        _sbStates[index].CurrFrame++;
                    }
                }
            }

            // The current state is reported even when not running, so a paused or stopped track
            // repeats its last frame.
            frameMax = _sbStates[index].DurationInFrames;
            frameNum = _sbStates[index].CurrFrame;
            tag = _sbStates[index].Tag;
            sbType = _sbStates[index].SbType;
        }

        /// <summary>
        /// Get next animation frame parameters for AddMe mode play mode.
        /// </summary>
        /// <param name="sbType">Storyboard type</param>
        /// <param name="tag">Tag object which was specified in <see cref="Start"/> function.</param>
        /// <param name="frameNum">Frame number for storyboard</param>
        /// <returns>True if new storyboard is running.</returns>
        private bool NextFrameParamsAdd(out TitleWindowStoryboardTypes sbType, out object tag, out int frameNum)
        {
            // Default outputs for the case where the add track has nothing to play.
            sbType = TitleWindowStoryboardTypes.Stopped;
            frameNum = 0;
            tag = null;

            // The add track's state is null while idle, and a non-null state means an add
            // storyboard is in progress.
            int index = s_addSbIndex;
            if (_sbStates[index] == null)
            {
                // Starts the next queued add storyboard at frame 0 and reports it, without
                // advancing a frame in this call.
                if (_storyboardsQueues[index].Count > 0)
                {
                    _sbStates[index] = new TitlePluginsInterfaces.StoryboardState<TitleWindowStoryboardTypes>();

                    QueuedStoryboard<TitleWindowStoryboardTypes> storyboardDesc = _storyboardsQueues[index].Dequeue();
                    _sbStates[index].SbType = storyboardDesc.SbType;
                    _sbStates[index].Tag = storyboardDesc.Tag;
                    _sbStates[index].DurationInFrames = (int)_titleWnds[0].GetStoryboardDuration(_sbStates[index].SbType, _sbStates[index].Tag).TotalMilliseconds / Constants.s_frameDuration;
                    _sbStates[index].CurrFrame = 0;

                    frameNum = _sbStates[index].CurrFrame;
                    sbType = _sbStates[index].SbType;
                    tag = _sbStates[index].Tag;
                    return true;
                }

                return false;
            }

            // While not running, an active add storyboard keeps its current frame and is still
            // reported with true.
            if (_bRunning)
            {
                if (_sbStates[index].CurrFrame >= _sbStates[index].DurationInFrames)
                {
                    // With nothing queued the finished add storyboard is dropped and false is
                    // returned, so the simple track goes back to SnapshotAndReplace on this frame.
                    if (_storyboardsQueues[index].Count == 0)
                    {
                        _sbStates[index] = null;
                        return false;
                    }

                    QueuedStoryboard<TitleWindowStoryboardTypes> storyboardDesc = _storyboardsQueues[index].Dequeue();
                    _sbStates[index].SbType = storyboardDesc.SbType;
                    _sbStates[index].Tag = storyboardDesc.Tag;
                    _sbStates[index].DurationInFrames = (int)(_titleWnds[0].GetStoryboardDuration(_sbStates[index].SbType, _sbStates[index].Tag).TotalMilliseconds / Constants.s_frameDuration);
                    _sbStates[index].CurrFrame = 0;
                }
                else
                {
                    _sbStates[index].CurrFrame++;
                }
            }

            frameNum = _sbStates[index].CurrFrame;
            sbType = _sbStates[index].SbType;
            tag = _sbStates[index].Tag;
            return true;
        }

        /// <summary>
        /// Do next preview.
        /// </summary>
        private void DoNext()
        {
            // The index moves first, so the preview shows the step for the new index while the
            // FIFO resumes playback from its paused position.
            _nextSbIndex++;
            _previewWnd?.StartPreviewNextStepAnimation(_nextSbIndex);
            _fifoPlayer?.UnpausedAtFrame(0);
        }

        /// <summary>
        /// Check if next preview can be done.
        /// </summary>
        /// <returns>True if next preview can be done.</returns>
        private bool CanDoNext()
        {
            // A page can advance only if the window has page storyboards, pages remain, the NextSb
            // for the current index has been rendered and the FIFO is paused at an idle. The int
            // cast is reached only for NextSb entries, whose tag is the page index enqueued by
            // EnqueueNextStoryboardOnIdle.
            return _titleWnds?[0]?.HasNextSb == true &&
                   _nextSbIndex < _nextSbCount &&
                   _renderedStoryboards.Find(sb => sb.SbType == TitleWindowStoryboardTypes.NextSb && (int)sb.Tag == _nextSbIndex) != null &&
                   _bPaused;
        }

        /// <summary>
        /// Runs once per storyboard on its frame 0: it fixes the duration, records the storyboard
        /// as rendered and raises the matching title event. For idle storyboards it also queues
        /// what comes next and pauses the FIFO.
        /// </summary>
        private void ProcessFirstStoryboardFrame(int index)
        {
            if (_sbStates[index] != null && _sbStates[index].CurrFrame == 0)
            {
                // Duration can't be equal as 0, 1
                if (_sbStates[index].DurationInFrames < 2)
                    _sbStates[index].DurationInFrames = 2;

                // Odd durations are rounded up to even: 0 or 1 become 2, 5 becomes 6 and 4 stays
                // 4.
                int remainder = _sbStates[index].DurationInFrames % 2;
                if (remainder != 0)
                    _sbStates[index].DurationInFrames += 2 - remainder;

                // A duplicate (type, tag) is not added again, so replaying a page leaves one
                // entry.
                if (_renderedStoryboards.Find(s => s.Tag == _sbStates[index].Tag && s.SbType == _sbStates[index].SbType) == null)
                    _renderedStoryboards.Add(new QueuedStoryboard<TitleWindowStoryboardTypes>(_sbStates[index].SbType, _sbStates[index].Tag));

                if (_sbStates[index].SbType == TitleWindowStoryboardTypes.AppearanceSb)
                {
                    RaiseTitleAnimationRunning();
                }
                else if (_sbStates[index].SbType == TitleWindowStoryboardTypes.DisappearanceSb)
                {
                    RaiseTitleAnimationStopping();
                }
                else if (_sbStates[index].SbType == TitleWindowStoryboardTypes.IdleSb ||
                         _sbStates[index].SbType == TitleWindowStoryboardTypes.NextIdleSb)
                {
                    RaiseTitleAnimationRun();

                    // The preview's first step animation is started only on the first idle after
                    // StartInternal resets the flag.
                    if (!_bSecondPagePreviewShowed && _titleWnds?[0]?.HasNextSb == true)
                    {
                        _previewWnd?.StartPreviewNextStepAnimation(0);
                        _bSecondPagePreviewShowed = true;
                    }

                    // Jumping to the last frame makes the idle itself render no frames. The caller
                    // then dequeues the storyboard queued just below, so the next page is
                    // prerendered while the FIFO holds at _globalShot.
                    _sbStates[index].CurrFrame = _sbStates[index].DurationInFrames;
                    EnqueueNextStoryboardOnIdle();
                    _fifoPlayer?.PauseAtFrame(_globalShot);
                }
            }
        }

        /// <summary>
        /// Queues one NextSb/NextIdleSb pair tagged with the next page index, or the disappearance
        /// once all pages are queued. With two pages the idles queue pair 0, then pair 1, then
        /// DisappearanceSb.
        /// </summary>
        private void EnqueueNextStoryboardOnIdle()
        {
            if (_nextSbPrerenderdIndex < _nextSbCount)
            {
                _storyboardsQueues[s_simpleSbIndex].Enqueue(new QueuedStoryboard<TitleWindowStoryboardTypes>(TitleWindowStoryboardTypes.NextSb, _nextSbPrerenderdIndex));
                _storyboardsQueues[s_simpleSbIndex].Enqueue(new QueuedStoryboard<TitleWindowStoryboardTypes>(TitleWindowStoryboardTypes.NextIdleSb, _nextSbPrerenderdIndex));

                _nextSbPrerenderdIndex++;
            }
            else
            {
               _storyboardsQueues[s_simpleSbIndex].Enqueue(new QueuedStoryboard<TitleWindowStoryboardTypes>(TitleWindowStoryboardTypes.DisappearanceSb, null));
            }
        }

        /// <summary>
        /// The paused flag is one of the conditions CanDoNext requires before a page may advance.
        /// </summary>
        protected override void OnFifoPlayerPaused()
        {
            _bPaused = true;
            RaiseTitleAnimationStopping();
        }

        protected override void OnFifoPlayerUnpaused()
        {
            _bPaused = false;
            RaiseTitleAnimationRun();
        }

        /// <summary>
        /// Source key in game info, for example period "2" and name "Title" give "Period_2_Title".
        /// </summary>
        private static readonly string s_basePeriodTemplate = "Period_{0}_{1}";
        /// <summary>
        /// Target XAML key, for example "Period_Title", that is overwritten as the period changes.
        /// </summary>
        private static readonly string s_xamlPeriodTemplate = "Period_{0}";

        /// <summary>
        /// Slot parameter key built from team XAML id, slot number and column name, for example
        /// "Team_&lt;id&gt;_Player_3_Name".
        /// </summary>
        private static readonly string s_playerParamTemplate = "Team_{0}_Player_{1}_{2}";
        /// <summary>
        /// Key for the first selected player's columns, for example "Player_Name".
        /// </summary>
        private static readonly string s_selectedPlayerParamTemplate = "Player_{0}";
        /// <summary>
        /// Column whose value is compared with PlayerDynamicInfo.PlayerId to find a player for live
        /// updates.
        /// </summary>
        private static readonly string s_playerButtonIdParamName = "ButtonId";

        /// <summary>
        /// Holds the raw period value written by ProcessPeriod.
        /// </summary>
        private static readonly string s_periodNum = "PeriodNum";
        /// <summary>
        /// Dynamic info name that gets period handling instead of the generic game template.
        /// </summary>
        private static readonly string s_period = "Period";

        /// <summary>
        /// Team XAML id that mirrors whichever team is selected, in addition to its own team id.
        /// </summary>
        public static readonly string s_teamNXamlId = "N";

        /// <summary>
        /// Key for the wall-clock time in "HH:mm" form.
        /// </summary>
        private static readonly string s_time = "Time";
        /// <summary>
        /// Both timer keys receive the same game-clock text.
        /// </summary>
        private static readonly string s_timer1 = "TimerBlock";
        private static readonly string s_timer2 = "Timer";

        /// <summary>
        /// Required name of the groups file root element.
        /// </summary>
        private static readonly string s_groupsRoot = "PlayerGroups";
        private static readonly string s_group = "Group";
        /// <summary>
        /// Root attribute that turns on projecting all players together regardless of team.
        /// </summary>
        private static readonly string s_useTeamX = "UseTeamX";

        /// <summary>
        /// Column added to each player in team X mode, holding "1" or "2".
        /// </summary>
        private static readonly string s_teamNumber = "Team";

        // Storyboard types based on which storyboards should be played.
        private static readonly int s_simpleSbIndex = 0;
        /// <summary>
        /// Index of the add track in the state, queue and per-thread state arrays; s_simpleSbIndex
        /// is the other.
        /// </summary>
        private static readonly int s_addSbIndex = 1;

        /// <summary>
        /// See base class for details.
        /// </summary>
        protected override unsafe void AnimationThread(int threadNum)
        {
            // Produces one frame per call: it advances both tracks, renders the window into a
            // buffer from NextBuffer, queues the buffer in the FIFO and then re-posts itself.
            byte[] sourceData = null;
            TitleWindowStoryboardTypes sbTypeSimple, sbTypeAdd;
            object tagSimple, tagAdd;
            int simpleSbFrameNum, addSbFrameNum, simpleSbFrameMax;
            int dirtyRect = 0;

            // Advancing both tracks and taking the buffer happen under one lock, so with several
            // animation threads each call takes one step of shared state together with its own
            // buffer.
            lock (_nextLock)
            {
                bool useCompose = false;
                // While an add storyboard plays, both tracks use Compose so the add animation
                // layers over the simple one; otherwise the simple track uses SnapshotAndReplace.
                if (NextFrameParamsAdd(out sbTypeAdd, out tagAdd, out addSbFrameNum))
                {
                    _sbStatesForAnimationThread[threadNum][s_addSbIndex].SbType = sbTypeAdd;
                    _sbStatesForAnimationThread[threadNum][s_addSbIndex].CurrFrame = addSbFrameNum;
                    _sbStatesForAnimationThread[threadNum][s_addSbIndex].Tag = tagAdd;
                    _sbStatesForAnimationThread[threadNum][s_addSbIndex].Behavior = HandoffBehavior.Compose;
                    useCompose = true;
                }

                NextFrameParamsSimple(out sbTypeSimple, out tagSimple, out simpleSbFrameNum, out simpleSbFrameMax);
                _sbStatesForAnimationThread[threadNum][s_simpleSbIndex].SbType = sbTypeSimple;
                _sbStatesForAnimationThread[threadNum][s_simpleSbIndex].CurrFrame = simpleSbFrameNum;
                _sbStatesForAnimationThread[threadNum][s_simpleSbIndex].Tag = tagSimple;
                _sbStatesForAnimationThread[threadNum][s_simpleSbIndex].Behavior = useCompose ? HandoffBehavior.Compose : HandoffBehavior.SnapshotAndReplace;

                // The last argument is the number of appearance frames still to come, and 0
                // outside the appearance: with 26 frames at frame 20 it passes 6.
                NextBuffer(ref dirtyRect, ref sourceData,
                           sbTypeSimple == TitleWindowStoryboardTypes.AppearanceSb && simpleSbFrameNum < simpleSbFrameMax ? (simpleSbFrameMax - simpleSbFrameNum) : 0);
            }

            // No buffer means nothing is rendered this turn, but the loop below still continues.
            if (sourceData != null)
            {
                // Rendering works on this thread's own bitmap, window and control, using the
                // states copied under the lock.
                m_renderTargerBMPs[threadNum].Clear();

                _titleWnds[threadNum].SetAnimationFrames(_sbStatesForAnimationThread[threadNum]);
                m_titleWndCtrls[threadNum].UpdateLayout();

                m_renderTargerBMPs[threadNum].Render(m_titleWndCtrls[threadNum]);
                // The array is pinned so CopyPixels can write into it through a raw pointer, with
                // a row stride of width times bytes per pixel.
                fixed (byte* src = sourceData)
                {
                    m_renderTargerBMPs[threadNum].CopyPixels(new Int32Rect(0, 0, (int)_width, (int)(_height-1)), new IntPtr(src), (int)(_width * _height * _bpps), (int)(_width * _bpps));
                }

                m_regionFifo.AddReadyBuffer(sourceData, dirtyRect);
            }
            
            // The call repeats itself through the current thread's dispatcher until the simple
            // track is Stopped or running ends.
            if (_sbStates[s_simpleSbIndex].SbType != TitleWindowStoryboardTypes.Stopped && _bRunning)
            {
                var disp = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                disp.BeginInvoke(new Action(() => AnimationThread(threadNum)));
            }
            else
            {
                // The FIFO stop notice is raised once per start, because StartInternal sets the
                // flag and this clears it.
                if (_bShowFIFOStopBalloon)
                {
                    _bShowFIFOStopBalloon = false;
                    RaiseTitleAnimationFIFOStop(false, 0);
                }
            }
        }

        public override string Name
        {
            get { return "Static info title plug-in"; }
        }

        public override string Description
        {
            get { return "This plug-in shows static information"; }
        }

        public override bool FullScreenTitle
        {
            get { return true; }
        }

        public override bool SupportedMultithreading
        {
            get { return true; }
        }

        public override bool SupportedRunTimeConfig
        {
            // Run-time configuration is offered only when replaces are enabled, matching the check
            // in ShowRunTimeConfigDialog.
            get { return _configModel.UseReplaces; }
        }

        // Signal messenger for updating dynamic info.
        private DynamicInfoSourceManager _dynInfoSrcMgr;

        // Variable source
        private SLVHLInfoDynamicInfoSource.VHLInfoDynamicInfoSource _vhlInfoSrc;

        // Processed dynamic info source
        private TableManagerDynamicInfoSource.TableManagerDynamicInfoSource _tableMgrInfoSrc;

        // Dynamic info source based on SQL statements
        private ExtSQLDynamicInfoSource.ExtSQLDynamicInfoSource _sqlInfoSrc;

        /// <summary>
        /// Creates the source manager and registers the sport time, VHL, table manager and SQL
        /// sources, all sending results to _dynInfoSrcMgr_InfoLoaded. StartDataUpdating calls this
        /// before LoadDataBase and calls Reload only after the static parameters are set.
        /// </summary>
        private void InitializeDynamicSources()
        {
            _dynInfoSrcMgr = new DynamicInfoSourceManager();
            _dynInfoSrcMgr.InfoLoaded += _dynInfoSrcMgr_InfoLoaded;

            // Register sport time signal.
            _dynInfoSrcMgr.RegisterSource(new SLSportPlayerDynamicInfoSource.SLSportTimeDynamicInfoSource(), false);

            // Register VHL signal.
            _vhlInfoSrc = new SLVHLInfoDynamicInfoSource.VHLInfoDynamicInfoSource();
            _vhlInfoSrc.SetVHLInfoObject(SportTime);
            _dynInfoSrcMgr.RegisterSource(_vhlInfoSrc, false);

            // Register VHL with processing.
            _tableMgrInfoSrc = new TableManagerDynamicInfoSource.TableManagerDynamicInfoSource();
            _tableMgrInfoSrc.SetTableManager(_tableManager);
            _dynInfoSrcMgr.RegisterSource(_tableMgrInfoSrc, false);
            
            _sqlInfoSrc = new ExtSQLDynamicInfoSource.ExtSQLDynamicInfoSource();
            // The SQL source is set up from the configured file, resolved against the project
            // path.
            _sqlInfoSrc.Init4SQL(GetFullPath(ConfigModel.SQLConfigFile));
            _dynInfoSrcMgr.RegisterSource(_sqlInfoSrc, false);
        }

        /// <summary>
        /// Undoes InitializeDynamicSources and returns at once if it never ran; the collected
        /// dynamic values are dropped, so the next start rebuilds them from scratch.
        /// </summary>
        private void DeinitializeDynamicSources()
        {
            if (_dynInfoSrcMgr == null)
                return;

            _dynInfoSrcMgr.UnregisterAll();
            _dynInfoSrcMgr.InfoLoaded -= _dynInfoSrcMgr_InfoLoaded;

            // Cleared under the same lock InfoLoaded holds, so no handler can be merging values at
            // the same time.
            lock (_dynInfoParams)
                _dynInfoParams.Clear();

            if (_vhlInfoSrc != null)
            {
                _vhlInfoSrc.SetVHLInfoObject(null);
                _vhlInfoSrc = null;
            }

            if (_tableMgrInfoSrc != null)
            {
                _tableMgrInfoSrc.SetTableManager(null);
                _tableMgrInfoSrc = null;
            }

            if (_sqlInfoSrc != null)
            {
                // The SQL source is reset with a null path, and the next InitializeDynamicSources
                // replaces the instance.
                _sqlInfoSrc.Init4SQL(null);
            }

            _dynInfoSrcMgr = null;
        }

        /// <summary>
        /// Handles results from any registered source: each info calls back the matching Visit
        /// overload, and the whole accumulated dictionary, not just the new values, is pushed to
        /// all windows. Senders of any other type are ignored.
        /// </summary>
        private void _dynInfoSrcMgr_InfoLoaded(object sender, EventArgs e)
        {
            lock (_dynInfoParams)
            {
                IDynamicInfoSource<DynamicInfo> src = sender as IDynamicInfoSource<DynamicInfo>;
                if (src != null)
                {
                    foreach (DynamicInfo info in src.Infos)
                    {
                        info.AcceptVisitor(this);
                    }

                    SetXamlParams(_dynInfoParams);
                }
            }
        }

        /// <summary>
        /// Choose appearance storyboard type for appearance animation.
        /// </summary>
        private void SelectAppearanceType()
        {
            // Does nothing unless the option is on and a selected player was found in the database
            // by LoadDataBase.
            if (ConfigModel.UseAppearanceTypeSelection == false || _selectedPlayerFromBase == null)
                return;

            using (RoslynHelper roslynHelper = new RoslynHelper())
            {
                // Continues only when LoadFile returns null and the script provides a selector.
                if (roslynHelper.LoadFile(GetFullPath(ConfigModel.AppearanceTypeSelectionFile)) == null && roslynHelper.AppearanceTypeSelector != null)
                {
                    try
                    {
                        // The selector sees only the selected player's column values.
                        string appearanceType = roslynHelper.AppearanceTypeSelector.GetAppearanceType(new GameModel(_selectedPlayerFromBase.KeyValueDict, null, null, null));
                        foreach (StaticInfoWindow wnd in _titleWnds)
                            wnd?.SetAppearanceSbType(appearanceType);

                        _previewWnd?.SetAppearanceSbType(appearanceType);

                        // Windows receive the chosen type even when it is empty, but only a
                        // non-empty type queues an Add storyboard on the add track, tagged with
                        // the type name.
                        if (!string.IsNullOrEmpty(appearanceType))
                            _storyboardsQueues[s_addSbIndex].Enqueue(new QueuedStoryboard<TitleWindowStoryboardTypes>(TitleWindowStoryboardTypes.Add, appearanceType));
                    }
                    catch
                    { }
                }
            }
        }

        #region ITitlePlugin Members

        /// <summary>
        /// The model is loaded in place, which does not trigger the ConfigModel setter, so legacy
        /// parameters are applied explicitly.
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
        /// No dialog is shown while running and bOk stays true; edits reach the model only when the
        /// dialog returns true.
        /// </summary>
        public override void ShowConfigDialog(Window owner, out bool bOk)
        {
            bOk = true;
            if (!_bRunning)
            {
                PluginConfigViewModel pluginConfigViewModel = new PluginConfigViewModel(this);
                pluginConfigViewModel.SetFromModel(ConfigModel);
                PluginConfigView view = new PluginConfigView(pluginConfigViewModel);

                view.Owner = owner;
                bOk = view.ShowDialog().GetValueOrDefault();
                if (bOk)
                {
                    pluginConfigViewModel.SetToModel(ConfigModel);
                    SetLegacyParamsFromModel();
                }
            }
        }

        /// <summary>
        /// The dialog shows when called outside start, or at start when
        /// ShowRuntimeConfigurationOnStart is set, since &amp;&amp; binds tighter than ||. Game
        /// info is loaded first because it supplies translations for the replace entries.
        /// </summary>
        public override void ShowRunTimeConfigDialog(Window owner, bool bOnStart, out bool bOk)
        {
            bOk = true;
            if (_configModel.UseReplaces == true)
            {
                if (bOnStart == true && _configModel.ShowRuntimeConfigurationOnStart == true || bOnStart == false)
                {
                    if (!_tableManager.Created)
                        _tableManager.CreateDatabaseMgr();
                    _tableManager.LoadGameInfo(false);

                    Dictionary<string, ReplaceViewModel> viewModels = new Dictionary<string, ReplaceViewModel>();
                    try
                    {
                        LoadReplaceFile(GetFullPath(_configModel.ReplacesFile), viewModels, _tableManager.GameInfoDict);
                    }
                    catch (ConfigFormatException e)
                    {
                        // On a bad replace file at start the user chooses whether to continue (Yes
                        // keeps bOk true); outside start only an error is shown and bOk stays
                        // true.
                        if (bOnStart == true)
                            bOk = MessageBox.Show(string.Format("Error while loading replace configuration file. {0}. Replace will not be applied. Do you want to continue?", e.Message),
                                                   owner.Title, MessageBoxButton.YesNo, MessageBoxImage.Error) == MessageBoxResult.Yes;
                        else
                            MessageBox.Show(string.Format("Error while loading replace configuration file. {0}.", e.Message),
                                            owner.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    PluginRuntimeConfigViewModel cfgViewModel = new PluginRuntimeConfigViewModel();

                    cfgViewModel.FromReplacesViewModels(viewModels);
                    cfgViewModel.FromPluginConfigModel(_configModel);

                    PluginRuntimeConfigView view = new PluginRuntimeConfigView(cfgViewModel);
                    view.Owner = owner;
                    bOk = view.ShowDialog().GetValueOrDefault();
                    if (bOk)
                    {
                        // On OK the chosen replaces are appended to the model's replace collection
                        // and the remaining settings are written back.
                        cfgViewModel.AppendToReplaces(_configModel.Replaces);
                        cfgViewModel.ToPluginConfigModel(_configModel);
                    }
                }
            }
        }

        /// <summary>
        /// Builds all static parameters in a fixed order into one dictionary and pushes it once.
        /// Player, selected-player and replace steps skip keys already present, so for those the
        /// earlier source wins, while time values always overwrite.
        /// </summary>
        private void LoadDataBase()
        {
            Dictionary<string, string> xamlParams = new Dictionary<string, string>();
            LoadAndPreparePlayersParams(xamlParams);
            PrepareStandartParams(xamlParams);
            PrepareCSV(xamlParams);
            PrepareReplaces(xamlParams);
            LoadTimeParams(xamlParams);
            SetXamlParams(xamlParams);
        }

        /// <summary>
        /// The per-plugin selection is fetched only when groups and player selection are both on;
        /// the common selection is fetched whenever a data object is set. Players are reloaded from
        /// the database on every call.
        /// </summary>
        private void LoadAndPreparePlayersParams(Dictionary<string, string> xamlParams)
        {
            List<PlayerDesc> selectedPlayers4CurrentPlugin = new List<PlayerDesc>();
            List<PlayerDesc> selectedPlayersCommon = new List<PlayerDesc>();

            if (_titleDataObject != null)
            {
                if (_configModel.UseGroups && _configModel.UsePlayerSelection)
                    _titleDataObject.GetSelectedPlayers(selectedPlayers4CurrentPlugin, typeof(StaticInfoPlugin), _configModel.Id);
                _titleDataObject.GetSelectedPlayers(selectedPlayersCommon);
            }

            // Must run before projection, because AddPlayersParams4Xaml uses it to pick the team
            // mirrored as "N".
            _selectedTeamId = GetSelectedTeamId(selectedPlayersCommon);

            _allPlayers.Clear();
            _tableManager.LoadPlayersInfo();
            _tableManager.GetPlayersWithTeamIds(_allPlayers);

            PreparePlayersParams4Xaml(_allPlayers, xamlParams, selectedPlayers4CurrentPlugin, selectedPlayersCommon);
        }

        /// <summary>
        /// With no selection team 1 is used; otherwise the first selected player's team id, as a
        /// string, decides.
        /// </summary>
        private string GetSelectedTeamId(List<PlayerDesc> selectedPlayers)
        {
            if (selectedPlayers == null || selectedPlayers.Count <= 0)
                return Constants.s_team1BaseId;

            return selectedPlayers[0].TeamId.ToString();
        }

        /// <summary>
        /// Fills the slot projections, writes their parameters, then resolves the first common
        /// selection to its database record for "Player_" keys and for appearance selection.
        /// </summary>
        private void PreparePlayersParams4Xaml(Dictionary<string, List<TablesManagerNS.TablesManager.PlayerDesc>> allPlayers, Dictionary<string, string> xamlPlayersParams, List<PlayerDesc> selectedPlayers4CurrentPlugin, List<PlayerDesc> selectedPlayersCommon)
        {
            bool useTeamX = false;
            CreatePlayersProjection(allPlayers, selectedPlayers4CurrentPlugin, out useTeamX);

            AddPlayersParams4Xaml(xamlPlayersParams, useTeamX);

            _selectedPlayer = GetFirstSelectedPlayer(selectedPlayersCommon);

            _selectedPlayerFromBase = GetPlayerFromBaseByLocalOne(allPlayers, _selectedPlayer);
            AddFirstSelectedPlayerParams4Xaml(_selectedPlayerFromBase, xamlPlayersParams);
        }

        /// <summary>
        /// In team X mode both projections share the team X id; their slot numbers come from one
        /// projection split by team, so they do not collide. Otherwise each team gets its own id
        /// and "N" repeats the selected team.
        /// </summary>
        private void AddPlayersParams4Xaml(Dictionary<string, string> xamlPlayersParams, bool useTeamX)
        {
            if (useTeamX == true)
            {
                AddPlayerParams4XamlByTeam(Constants.s_teamXXamlId, _team1ProjectedPlayer, xamlPlayersParams);
                AddPlayerParams4XamlByTeam(Constants.s_teamXXamlId, _team2ProjectedPlayer, xamlPlayersParams);
            }
            else
            {
                AddPlayerParams4XamlByTeam(Constants.s_team1XamlId, _team1ProjectedPlayer, xamlPlayersParams);
                AddPlayerParams4XamlByTeam(Constants.s_team2XamlId, _team2ProjectedPlayer, xamlPlayersParams);
                AddPlayerParams4XamlByTeam(Constants.s_teamNXamlId, _selectedTeamId == Constants.s_team1BaseId ? _team1ProjectedPlayer : _team2ProjectedPlayer, xamlPlayersParams);
            }
        }

        /// <summary>
        /// Writes one key per slot and column, keeping any key already present. The preview window
        /// is used in preference to the first title window when adding.
        /// </summary>
        private void AddPlayerParams4XamlByTeam(string teamXamlId, Dictionary<int, TablesManagerNS.TablesManager.PlayerDesc> projectedPlayers, Dictionary<string, string> xamlPlayersParams)
        {
            foreach (var playerNumPlayerDesc in projectedPlayers)
            {
                foreach (var paramValue in playerNumPlayerDesc.Value.KeyValueDict)
                {
                    string key = string.Format(s_playerParamTemplate, teamXamlId, playerNumPlayerDesc.Key, paramValue.Key);
                    if (!xamlPlayersParams.ContainsKey(key))
                        TitleWindowHelper.AddXamlParam(this, _previewWnd ?? _titleWnds?[0], xamlPlayersParams, key, paramValue.Value);
                }
            }
        }

        /// <summary>
        /// Rebuilds the team projections only when groups are used; otherwise they keep their
        /// contents and useTeamX stays false. Groups are applied in file order, so earlier groups
        /// claim slot numbers first.
        /// </summary>
        private void CreatePlayersProjection(Dictionary<string, List<TablesManagerNS.TablesManager.PlayerDesc>> allPlayers, List<PlayerDesc> selectedPlayers4CurrentPlugin, out bool useTeamX)
        {
            useTeamX = false;
            if (_configModel.UseGroups)
            {
                _team1ProjectedPlayer.Clear();
                _team2ProjectedPlayer.Clear();

                if (_useTeamX)
                {
                    useTeamX = true;
                    // In team X mode all teams are flattened into one list so group slots are
                    // numbered across teams.
                    List<TablesManagerNS.TablesManager.PlayerDesc> allPlayersFomBase = new List<TablesManagerNS.TablesManager.PlayerDesc>();
                    foreach (KeyValuePair<string, List<TablesManagerNS.TablesManager.PlayerDesc>> teamIdPlayersPair in allPlayers)
                    {
                        foreach (TablesManagerNS.TablesManager.PlayerDesc player in teamIdPlayersPair.Value)
                        {
                            allPlayersFomBase.Add(player);
                        }
                    }

                    Dictionary<int, TablesManagerNS.TablesManager.PlayerDesc> teamXProjectedPlayer = new Dictionary<int, TablesManagerNS.TablesManager.PlayerDesc>();
                    foreach (GroupDesc groupDesc in _groups)
                    {
                        CreateAllPlayersProjection4Group(groupDesc, allPlayersFomBase, selectedPlayers4CurrentPlugin, teamXProjectedPlayer);
                    }

                    foreach (var kvp in teamXProjectedPlayer)
                    {
                        // Players whose team id is team 1 go to team 1 and every other id goes to
                        // team 2. The player's own dictionary gets a "Team" column, which then
                        // shows up in its generated parameters.
                        if (kvp.Value.KeyValueDict[TablesManagerNS.TablesManager.ColumtName4TeamID] == Constants.s_team1BaseId)
                        {
                            kvp.Value.KeyValueDict[s_teamNumber] = "1";
                            _team1ProjectedPlayer[kvp.Key] = kvp.Value;
                        }
                        else
                        {
                            kvp.Value.KeyValueDict[s_teamNumber] = "2";
                            _team2ProjectedPlayer[kvp.Key] = kvp.Value;
                        }
                    }
                }
                else
                {
                    List<TablesManagerNS.TablesManager.PlayerDesc> team1Players;
                    // A team missing from the database leaves its list null, which
                    // CreateTeamPlayersProjection4Group skips.
                    allPlayers.TryGetValue(Constants.s_team1BaseId, out team1Players);
                    List<TablesManagerNS.TablesManager.PlayerDesc> team2Players;
                    allPlayers.TryGetValue(Constants.s_team2BaseId, out team2Players);

                    foreach (GroupDesc groupDesc in _groups)
                    {
                        CreateTeamPlayersProjection4Group(Constants.s_team1BaseId, groupDesc, team1Players, selectedPlayers4CurrentPlugin, _team1ProjectedPlayer);
                        CreateTeamPlayersProjection4Group(Constants.s_team2BaseId, groupDesc, team2Players, selectedPlayers4CurrentPlugin, _team2ProjectedPlayer);
                    }
                }
            }
        }

        /// <summary>
        /// Assigns the group's players to slots from Min upward, skipping SortedStartPos players
        /// first when the group is sorted. The comparison uses the index before it is incremented,
        /// so Min=1, Max=3 fills slots 1, 2 and 3 and then stops. A slot already taken keeps its
        /// player, but the slot number still advances.
        /// </summary>
        private void CreateAllPlayersProjection4Group(GroupDesc group, List<TablesManagerNS.TablesManager.PlayerDesc> teamPlayers, List<PlayerDesc> selectedPlayers4CurrentPlugin, Dictionary<int, TablesManagerNS.TablesManager.PlayerDesc> projectedPlayers)
        {
            IEnumerable<TablesManagerNS.TablesManager.PlayerDesc> players = GetGroupPlayers(teamPlayers, group);

            int index = group.Min;
            foreach (TablesManagerNS.TablesManager.PlayerDesc player in group.Sorted != 0 ? players.Skip(group.SortedStartPos) : players)
            {
                if (!projectedPlayers.ContainsKey(index))
                    projectedPlayers.Add(index, player);

                if (index++ >= group.Max)
                    break;
            }
        }

        /// <summary>
        /// Same slot assignment as CreateAllPlayersProjection4Group, for one team; with player
        /// selection on, only players whose number matches a selected entry for this team id are
        /// kept.
        /// </summary>
        private void CreateTeamPlayersProjection4Group(string teamBaseId, GroupDesc group, List<TablesManagerNS.TablesManager.PlayerDesc> teamPlayers, List<PlayerDesc> selectedPlayers4CurrentPlugin, Dictionary<int, TablesManagerNS.TablesManager.PlayerDesc> projectedPlayers)
        {
            if (teamPlayers != null)
            {
                IEnumerable<TablesManagerNS.TablesManager.PlayerDesc> players = GetGroupPlayers(teamPlayers, group);
                if (_configModel.UsePlayerSelection)
                    players = players.Where(p => selectedPlayers4CurrentPlugin.Find(sp => sp.TeamId.ToString() == teamBaseId && sp.PlayerNumber.ToString() == p.Number) != null);

                int index = group.Min;
                foreach (TablesManagerNS.TablesManager.PlayerDesc player in group.Sorted != 0 ? players.Skip(group.SortedStartPos) : players)
                {
                    if (!projectedPlayers.ContainsKey(index))
                        projectedPlayers.Add(index, player);

                    if (index++ >= group.Max)
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the first common selection, or null for a null or empty list.
        /// </summary>
        private PlayerDesc GetFirstSelectedPlayer(List<PlayerDesc> selectedPlayersCommon)
        {
            if (selectedPlayersCommon != null && selectedPlayersCommon.Count > 0)
                return selectedPlayersCommon[0];

            return null;
        }

        /// <summary>
        /// Returns a lazy query that runs when the caller enumerates it. With a ColumnValue, a
        /// player is kept only if the column exists and the regex's first match is the whole value:
        /// pattern "G" keeps "G" but not "GK". An empty ColumnValue keeps everyone.
        /// </summary>
        private IEnumerable<TablesManagerNS.TablesManager.PlayerDesc> GetGroupPlayers(List<TablesManagerNS.TablesManager.PlayerDesc> teamPlayers, GroupDesc group)
        {
            IEnumerable<TablesManagerNS.TablesManager.PlayerDesc> players;
            if (group.ColumnValue != "")
            {
                players = teamPlayers.Where(p =>
                                            {
                                                string paramVal;
                                                if (p.KeyValueDict.TryGetValue(group.ColumnName, out paramVal))
                                                {
                                                    Regex regex = new Regex(group.ColumnValue);
                                                    Match match = regex.Match(paramVal);
                                                    if (match.Success && match.Value == paramVal)
                                                        return true;
                                                }

                                                return false;
                                            });
            }
            else
            {
                players = teamPlayers;
            }

            // Sorted 0 keeps database order, a positive value sorts ascending and a negative one
            // descending.
            if (group.Sorted != 0)
            {
                string sortoutColName;
                bool isInt;
                // The key is SortByInt as a number if set, else SortByStr as text, else the filter
                // column as a number.
                if (group.SortByInt != "")
                {
                    isInt = true;
                    sortoutColName = group.SortByInt;
                }
                else if (group.SortByStr != "")
                {
                    isInt = false;
                    sortoutColName = group.SortByStr;
                }
                else
                {
                    isInt = true;
                    sortoutColName = group.ColumnName;
                }

                if (isInt)
                {
                    // A missing or unparsable value sorts as 0, so ascending order of "10", "9",
                    // "x" is "x", "9", "10".
                    Func<TablesManagerNS.TablesManager.PlayerDesc, int> orderPredicate = pd =>
                                                                                         {
                                                                                             string siStr;
                                                                                             pd.KeyValueDict.TryGetValue(sortoutColName, out siStr);
                                                                                             int siVal;
                                                                                             Int32.TryParse(siStr, out siVal);
                                                                                             return siVal;
                                                                                         };
                    players = group.Sorted > 0 ? players.OrderBy(orderPredicate) : players.OrderByDescending(orderPredicate);
                }
                else
                {
                    // Text sorting uses the default string comparer, so "10" comes before "9".
                    Func<TablesManagerNS.TablesManager.PlayerDesc, string> orderPredicate = pd =>
                                                                                         {
                                                                                             string siStr;
                                                                                             pd.KeyValueDict.TryGetValue(sortoutColName, out siStr);
                                                                                             return siStr;
                                                                                         };
                    players = group.Sorted > 0 ? players.OrderBy(orderPredicate) : players.OrderByDescending(orderPredicate);
                }
            }

            return players;
        }

        /// <summary>
        /// Finds the database record for a selected player by team id and number, both compared as
        /// strings; the result is null if no player is selected, the team is absent or no number
        /// matches.
        /// </summary>
        private TablesManagerNS.TablesManager.PlayerDesc GetPlayerFromBaseByLocalOne(Dictionary<string, List<TablesManagerNS.TablesManager.PlayerDesc>> allPlayers, PlayerDesc playerDesc)
        {
            if (playerDesc == null)
                return null;

            List<TablesManagerNS.TablesManager.PlayerDesc> teamPlayersFromBase;
            if (allPlayers.TryGetValue(playerDesc.TeamId.ToString(), out teamPlayersFromBase))
            {
                return teamPlayersFromBase.Find(tp => tp.Number == playerDesc.PlayerNumber.ToString());
            }

            return null;
        }

        /// <summary>
        /// Adds a "Player_&lt;column&gt;" key for each column of the selected player, keeping keys
        /// already present.
        /// </summary>
        private void AddFirstSelectedPlayerParams4Xaml(TablesManagerNS.TablesManager.PlayerDesc selectedPlayer, Dictionary<string, string> xamlPlayersParams)
        {
            if (selectedPlayer == null)
                return;

            foreach (var paramValue in selectedPlayer.KeyValueDict)
            {
                string key = string.Format(s_selectedPlayerParamTemplate, paramValue.Key);
                if (!xamlPlayersParams.ContainsKey(key))
                    TitleWindowHelper.AddXamlParam(this, _previewWnd ?? _titleWnds?[0], xamlPlayersParams, key, paramValue.Value);
            }
        }

        private void PrepareStandartParams(Dictionary<string, string> xamlParams)
        {
            // The standard source gets the selected team id, presumably so it can fill
            // team-relative values.
            _standartParamsSource.LoadAndPrepareParams(_previewWnd ?? _titleWnds?[0], _selectedTeamId, xamlParams);
        }

        private void PrepareCSV(Dictionary<string, string> xamlParams)
        {
            if (_configModel.UseCSV)
            {
                // Runs only with CSV enabled; the Quote setting must hold at least one character,
                // and only its first character is used.
                _csvParamsSource.LoadAndPrepareParams(GetFullPath(_configModel.CSVFile), _configModel.Delimiter, _configModel.Quote[0], _previewWnd ?? _titleWnds?[0], xamlParams);
            }
        }

        /// <summary>
        /// Adds each configured replace under its own key, unless an earlier step already set that
        /// key.
        /// </summary>
        private void PrepareReplaces(Dictionary<string, string> xamlReplaces)
        {
            foreach (var replace in _configModel.Replaces)
            {
                if (!xamlReplaces.ContainsKey(replace.Key))
                    TitleWindowHelper.AddXamlParam(this, _previewWnd ?? _titleWnds?[0], xamlReplaces, replace.Key, replace.Value);
            }
        }

        private static readonly string s_replace = "Replace";

        /// <summary>
        /// Pushes the same dictionary to every existing title window and to the preview.
        /// </summary>
        private void SetXamlParams(Dictionary<string, string> xamlParams)
        {
            foreach (StaticInfoWindow wnd in _titleWnds)
                wnd?.SetSeveralParams(xamlParams);
            _previewWnd?.SetSeveralParams(xamlParams);
        }

        /// <summary>
        /// An empty path returns without clearing, leaving replacesViewModels as it was. Otherwise
        /// the dictionary is rebuilt from the Replace elements: entries without a design name are
        /// dropped and for duplicates the first wins. The model's replaces are then pruned and
        /// synced to it.
        /// </summary>
        private void LoadReplaceFile(string fileName, Dictionary<string, ReplaceViewModel> replacesViewModels, Dictionary<string, string> translations)
        {
            if (string.IsNullOrEmpty(fileName))
                return;

            replacesViewModels.Clear();
            XDocument document = XDocument.Load(fileName);
            foreach (var el in document.Root.Elements(s_replace))
            {
                ReplaceViewModel viewModel = new ReplaceViewModel();
                viewModel.Load(el, translations);
                if (!string.IsNullOrEmpty(viewModel.DesignName) && !replacesViewModels.ContainsKey(viewModel.DesignName))
                    replacesViewModels.Add(viewModel.DesignName, viewModel);
            }

            // Remove outdated replaces.
            _configModel.RemoveReplaceIfNotExistIn(replacesViewModels);
            _configModel.SetupSelectedDesignValuesInViewModels(replacesViewModels);
        }

        /// <summary>
        /// Prepares all data before playback, in order: groups, dynamic sources, database and game
        /// info, text-block dependencies, static parameters, then a dynamic reload that overlays
        /// live values. The add track is cleared before SelectAppearanceType so the Add storyboard
        /// it queues survives.
        /// </summary>
        protected override void StartDataUpdating()
        {
            if (!string.IsNullOrEmpty(_configModel.GroupsFile))
            {
                try
                {
                    // A malformed groups file is logged and loading continues with whatever
                    // LoadGroups left in the list.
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

            // The preview is included with the title windows so text-block dependencies also apply
            // to it.
            List<StaticInfoWindow> titleWindows = _titleWnds.ToList();
            titleWindows.Add(_previewWnd);
            _txtBlockDepndencyLoader.LoadDependencies(titleWindows.ToArray(), _tableManager.GameInfoDict);

            LoadDataBase();

            _dynInfoSrcMgr.Reload();

            _sbStates[s_addSbIndex] = null;
            _storyboardsQueues[s_addSbIndex].Clear();

            SelectAppearanceType();
        }

        /// <summary>
        /// Errors from freeing the database are logged, not rethrown, so the remaining cleanup
        /// always runs. HidePreview also calls this.
        /// </summary>
        protected override void StopDataUpdating()
        {
            try
            {
                _tableManager.FreeDatabaseMgr();
            }
            catch (Exception e)
            {
                _logger?.LogText($"Exception during stop data updating. {e}");
            }

            DeinitializeDynamicSources();

            _team1ProjectedPlayer.Clear();
            _team2ProjectedPlayer.Clear();

            _allPlayers.Clear();

            _selectedPlayer = null;
            _selectedPlayerFromBase = null;
        }

        /// <summary>
        /// Resets the simple track and, when the first window exists, starts it on the appearance
        /// storyboard at frame 0 with page counters and rendered records cleared. Without a window
        /// the state stays null.
        /// </summary>
        protected override void StartInternal()
        {
            _sbStates[s_simpleSbIndex] = null;
            _storyboardsQueues[s_simpleSbIndex].Clear();

            if (_titleWnds[0] != null)
            {
                _bSecondPagePreviewShowed = false;

                _sbStates[s_simpleSbIndex] = _sbStates[s_simpleSbIndex] ?? new StoryboardState<TitleWindowStoryboardTypes>();
                _sbStates[s_simpleSbIndex].SbType = TitleWindowStoryboardTypes.AppearanceSb;
                _sbStates[s_simpleSbIndex].Tag = null;
                _sbStates[s_simpleSbIndex].CurrFrame = 0;
                _sbStates[s_simpleSbIndex].DurationInFrames = (int)(_titleWnds[0].GetStoryboardDuration(TitleWindowStoryboardTypes.AppearanceSb).TotalMilliseconds / Constants.s_frameDuration);

                _nextSbIndex = 0;
                _nextSbPrerenderdIndex = 0;
                _renderedStoryboards.Clear();
                // Page count is read here, so a window loaded after start is not counted until the
                // next start.
                _nextSbCount = _titleWnds?[0]?.NextSbCount ?? 0;
            }
            _bShowFIFOStopBalloon = true;
        }

        protected override void TakeInternal()
        {
            // Taking the title reports the FIFO stop with true and a 0 argument.
            RaiseTitleAnimationFIFOStop(true, 0);
        }

        /// <summary>
        /// Each stop request either advances one page and returns false, or, once every page has
        /// been advanced, resumes the FIFO (which plays the prerendered disappearance) and returns
        /// true. With two pages: stop 1 moves to page 1, stop 2 to page 2, stop 3 ends. A request
        /// that arrives before the FIFO is paused or the page is rendered changes nothing.
        /// </summary>
        protected override bool StopInternal()
        {
            if (CanDoNext())
            {
                DoNext();
                return false;
            }
            else
            {
                if (_nextSbIndex == _nextSbCount)
                {
                    _fifoPlayer?.UnpausedAtFrame(0);
                    RaiseTitleAnimationStopping();
                    return true;
                }
            }

            return false;
        }

        protected override void AbortInternal()
        {}

        /// <summary>
        /// Writes the wall clock as "HH:mm", and when a game clock exists also its current time as
        /// minutes and seconds under both timer keys.
        /// </summary>
        private void LoadTimeParams(Dictionary<string, string> xamlParams)
        {
            if (!xamlParams.ContainsKey(s_time))
                xamlParams.Add(s_time, DateTime.Now.ToString("HH:mm"));
            else
                xamlParams[s_time] = DateTime.Now.ToString("HH:mm");

            if (_sportTime == null)
                return;

            _sportTime.GetPlayTime(out _, out double currentTime, out _);

            // Seconds are turned into whole minutes including hours: 3725.4 s is 1 h 2 min 5 s,
            // which gives "62:05"; beyond 99 minutes the minutes grow to three digits.
            TimeSpan tmCur = TimeSpan.FromMilliseconds(currentTime * 1000);
            int ident = tmCur.Minutes + 60 * tmCur.Hours;

            string curTime = ident.ToString("00") + ":" + tmCur.Seconds.ToString("00");

            if (!xamlParams.ContainsKey(s_timer1))
                xamlParams.Add(s_timer1, curTime);
            else
                xamlParams[s_timer1] = curTime;

            if (!xamlParams.ContainsKey(s_timer2))
            {
                xamlParams.Add(s_timer2, curTime);
            }
            else
                xamlParams[s_timer2] = curTime;
        }
        #endregion

        public override void SetLogger(ILogger logger)
        {
            // The CSV source logs its own load problems, so it needs the same logger as the base
            // class.
            _csvParamsSource.SetLogger(logger);
            base.SetLogger(logger);
        }

        #region ITitlePluginWithPreview Members

        /// <summary>
        /// Loads the configured XAML into a new preview window and places it in the first Viewbox
        /// directly inside the parent's Canvas. If there is no Canvas or Viewbox, the preview is
        /// built but not shown and _previewParentWnd keeps its old value.
        /// </summary>
        public void ShowPreview(UserControl parent)
        {
            _previewWnd = new StaticInfoWindow();
            if (_previewWnd == null)
                throw new OutOfMemoryException("Unable to allocate preview window.");

            string xamlFile = GetFullPath(XamlFile);
            if (string.IsNullOrEmpty(xamlFile))
                throw new TitlePluginException("Preview Xaml file isn't selected");

            _previewWnd.LoadXaml(xamlFile);

            UserControl wndControl;
            _previewWnd.GetUserControl(out wndControl);
            if (wndControl == null)
                throw new TitlePluginException("Unable to initialize preview title window in five info plug-in.");

            if (parent.Content is Canvas canvas)
            {
                foreach (var child in canvas.Children)
                {
                    if (child is Viewbox viewBox)
                    {
                        _previewParentWnd = parent;
                        viewBox.Child = wndControl;
                        _previewWnd.StartPreviewAnimation();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Stops data updating and the preview animation, then detaches the preview on the parent's
        /// dispatcher thread, marshalling there when called from another thread.
        /// </summary>
        public void HidePreview()
        {
            if (_previewWnd == null)
                return;

            StopDataUpdating();

            _previewWnd.StopPreviewAnimation();

            if (_previewParentWnd == null)
                return;

            if (_previewParentWnd.Dispatcher.CheckAccess() == false)
            {
                _previewParentWnd.Dispatcher.BeginInvoke(new Action(() => HidePreviewInternal()));
                return;
            }

            HidePreviewInternal();
        }

        /// <summary>
        /// Clears the child of every Viewbox in the canvas, not only the one used by ShowPreview,
        /// then also tries removing the control from the canvas directly.
        /// </summary>
        private void HidePreviewInternal()
        {
            UserControl wndControl;

            _previewWnd.GetUserControl(out wndControl);

            if (_previewParentWnd == null)
                return;

            Canvas canvas = _previewParentWnd.Content as Canvas;
            if (canvas != null)
            {
                foreach (var child in canvas.Children)
                {
                    Viewbox viewBox = child as Viewbox;
                    if (viewBox != null)
                    {
                        viewBox.Child = null;
                    }
                }

                canvas.Children.Remove(wndControl);
            }
        }

        /// <summary>
        /// Whether a preview is wanted comes only from configuration.
        /// </summary>
        public bool IsShowPreview()
        {
            return _configModel.ShowPreview;
        }
        #endregion

        #region ICloneable

        public object Clone()
        {
            // The new instance gets a copy of the model and the project path; going through the
            // ConfigModel setter applies the legacy parameters to it.
            return new StaticInfoPlugin() { ConfigModel = (PluginConfigModel)_configModel.Clone(), m_projectPath = m_projectPath };
        }

        #endregion

        #region ITitleDataObjectUser Members

        /// <summary>
        /// Stores the data object and, when groups and player selection are both on, registers this
        /// plug-in type so players can be selected for it, up to MaxPlayersCount.
        /// </summary>
        public void SetDataObject(ITitleDataObject obj)
        {
            _titleDataObject = obj;
            if (_configModel.UseGroups && _configModel.UsePlayerSelection && _titleDataObject != null)
            {
                _titleDataObject.RegisterType(new TypeDesc()
                {
                    FriendlyName = _configModel.Title,
                    Type = typeof(StaticInfoPlugin),
                    MaxSelectedPlayers = (int)_configModel.MaxPlayersCount,
                    TypeId = _configModel.Id
                });
            }
        }

        #endregion

        #region IDynamicInfoVisitor Members

        /// <summary>
        /// The period gets special handling; every other game-level value is stored under the
        /// standard game parameter key and overwrites the earlier value.
        /// </summary>
        public void Visit(DynamicInfo info)
        {
            if (info.Name == s_period)
            {
                ProcessPeriod(info.Value, _dynInfoParams);
            }
            else
            {
                string paramName = string.Format(StandartXamlParamsSource.s_gameParamTemplate, info.Name);
                _dynInfoParams[paramName] = info.Value;
            }
        }

        /// <summary>
        /// Stores the raw period, then copies each period-specific game info value to its generic
        /// key: period "2" and name "Title" read "Period_2_Title" into "Period_Title". Names
        /// missing from game info keep their old value, and nothing is copied without a window that
        /// lists period names.
        /// </summary>
        private void ProcessPeriod(string period, Dictionary<string, string> dynInfoParams)
        {
            dynInfoParams[s_periodNum] = period;

            StaticInfoWindow srcWnd = _previewWnd != null ? _previewWnd : _titleWnds?[0];
            if (srcWnd?.PeriodNames == null)
                return;

            foreach (string periodParam in srcWnd.PeriodNames)
            {
                string periodSourceName = string.Format(s_basePeriodTemplate, period, periodParam);
                string periodTargetName = string.Format(s_xamlPeriodTemplate, periodParam);

                string periodVal;
                if (_tableManager.GameInfoDict.TryGetValue(periodSourceName, out periodVal))
                    dynInfoParams[periodTargetName] = periodVal;
            }
        }

        public void Visit(TeamDynamicInfo info)
        {
            // Each team value is stored under its own team id and, for the selected team, again
            // under "N".
            string paramName = string.Format(StandartXamlParamsSource.s_teamParamTemplate, info.TeamId, info.Name);
            _dynInfoParams[paramName] = info.Value;

            if (info.TeamId == _selectedTeamId)
            {
                paramName = string.Format(StandartXamlParamsSource.s_teamParamTemplate, Constants.s_teamNXamlId, info.Name);
                _dynInfoParams[paramName] = info.Value;
            }
        }

        /// <summary>
        /// A player update goes to the selected player's keys when the team matches, and to the
        /// slot keys of team 1 or team 2 (plus "N" for the selected team). Other team ids reach
        /// only the selected-player keys.
        /// </summary>
        public void Visit(PlayerDynamicInfo info)
        {
            if (_selectedPlayer != null)
            {
                if (info.TeamId == _selectedPlayer.TeamId.ToString())
                    AddDynInfoParam4SelectedPlayer(info);
            }

            if (info.TeamId == Constants.s_team1BaseId)
            {
                AddDynInfoParam4Team(info, Constants.s_team1XamlId, _team1ProjectedPlayer);

                if (_selectedTeamId == Constants.s_team1BaseId)
                    AddDynInfoParam4Team(info, Constants.s_teamNXamlId, _team1ProjectedPlayer);
            }
            if (info.TeamId == Constants.s_team2BaseId)
            {
                AddDynInfoParam4Team(info, Constants.s_team2XamlId, _team2ProjectedPlayer);

                if (_selectedTeamId == Constants.s_team2BaseId)
                    AddDynInfoParam4Team(info, Constants.s_teamNXamlId, _team2ProjectedPlayer);
            }
        }

        /// <summary>
        /// Finds the first slot whose ButtonId equals the update's player id and adds the key only
        /// if it is absent; an existing key is left as it is, and the search stops at that slot
        /// either way.
        /// </summary>
        private void AddDynInfoParam4Team(PlayerDynamicInfo info, string teamXamlId, Dictionary<int, TablesManagerNS.TablesManager.PlayerDesc> teamProjectedPlayers)
        {
            foreach (KeyValuePair<int, TablesManagerNS.TablesManager.PlayerDesc> pair in teamProjectedPlayers)
            {
                string playerBtnId;
                if (pair.Value.KeyValueDict.TryGetValue(s_playerButtonIdParamName, out playerBtnId) && playerBtnId == info.PlayerId)
                {
                    string paramName = string.Format(s_playerParamTemplate, teamXamlId, pair.Key, info.Name);
                    if (!_dynInfoParams.ContainsKey(paramName))
                    {
                        _dynInfoParams.Add(paramName, info.Value);
                        return;
                    }
                    else
                        break;
                }
            }
        }

        /// <summary>
        /// Unlike slot values, the selected player's value is added or overwritten on every
        /// matching update.
        /// </summary>
        private void AddDynInfoParam4SelectedPlayer(PlayerDynamicInfo info)
        {
            if (_selectedPlayerFromBase == null)
                return;

            string playerBtnId;
            if (_selectedPlayerFromBase.KeyValueDict.TryGetValue(s_playerButtonIdParamName, out playerBtnId) && playerBtnId == info.PlayerId)
            {
                string paramName = string.Format(s_selectedPlayerParamTemplate, info.Name);
                if (!_dynInfoParams.ContainsKey(paramName))
                    _dynInfoParams.Add(paramName, info.Value);
                else
                    _dynInfoParams[paramName] = info.Value;
            }
        }
        #endregion

        #region ITimerUser Members

        public void SetTimerObject([In, MarshalAs(UnmanagedType.IUnknown)] object timerObj)
        {
            // An object that is not an ISLVHLSportTime sets the clock to null, which turns off the
            // timer keys and clears the VHL source's object.
            SportTime = timerObj as ISLVHLSportTime;
        }
        #endregion
    }
}
