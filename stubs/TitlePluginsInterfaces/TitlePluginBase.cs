// Stand-in for the titling host's plug-in base classes. The host (not here) creates a plug-in by its
// parameterless constructor, calls Load, hands it a logger, timer and data object, then Initialize
// (one render thread with its own dispatcher per processor), Start, Take, Stop (until it returns
// true) or Abort, and Deinitialize. It reads the rendered frames from the region FIFO.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml;

namespace TitlePluginsInterfaces
{
    /// <summary>The host's output player of the FIFO: frames are numbered by the global shot.</summary>
    public interface IFifoPlayer
    {
        void StopAtFrame(int frame);
        void PauseAtFrame(int frame);
        void UnpausedAtFrame(int frame);
    }

    public class FifoPool
    {
        public double FrameDurationMS { get; set; } = Constants.s_frameDuration;
    }

    /// <summary>Ring of frame buffers: render threads take free ones and hand them back filled.</summary>
    public class RegionFifo
    {
        readonly Queue<byte[]> _free = new Queue<byte[]>();
        readonly Queue<Tuple<byte[], int>> _ready = new Queue<Tuple<byte[], int>>();

        public RegionFifo(int size, int bufferSize)
        {
            for (int i = 0; i < size; ++i)
                _free.Enqueue(new byte[bufferSize]);
            HasFreeEvent.Set();
        }

        public AutoResetEvent HasFreeEvent { get; } = new AutoResetEvent(false);
        /// <summary>Set when the output may start (the appearance has been rendered).</summary>
        public ManualResetEvent ReadyToGoEvent { get; } = new ManualResetEvent(false);

        public void GetFreeBuffer(ref byte[] buffer)
        {
            lock (_free)
                buffer = _free.Count > 0 ? _free.Dequeue() : null;
        }

        public void AddReadyBuffer(byte[] buffer, int frame)
        {
            lock (_ready)
                _ready.Enqueue(Tuple.Create(buffer, frame));
        }

        /// <summary>The host takes the next rendered frame, or null.</summary>
        public byte[] GetReadyBuffer(out int frame)
        {
            lock (_ready)
            {
                frame = _ready.Count > 0 ? _ready.Peek().Item2 : -1;
                return _ready.Count > 0 ? _ready.Dequeue().Item1 : null;
            }
        }

        /// <summary>The host gives back a buffer it has shown.</summary>
        public void ReleaseBuffer(byte[] buffer)
        {
            lock (_free)
                _free.Enqueue(buffer);
            HasFreeEvent.Set();
        }
    }

    public abstract class TitlePluginBase
    {
        protected ILogger _logger;
        protected string _xamlFile = "";
        protected string m_dataBaseAddress;
        protected bool m_bUseDefaultFile;
        protected string m_projectPath = "";

        protected uint _width = 1920;
        protected uint _height = 1080;
        protected uint _bpps = 4;
        protected int _fifoSize;
        protected readonly FifoPool _fifoPool = new FifoPool();
        protected RegionFifo m_regionFifo;
        protected IFifoPlayer _fifoPlayer;
        protected int _globalShot;
        protected volatile bool _bRunning;
        protected bool _bShowFIFOStopBalloon;
        protected readonly ManualResetEvent m_animationStopEvent = new ManualResetEvent(false);

        protected int m_titleWndsCount;
        protected UserControl[] m_titleWndCtrls;
        protected RenderTargetBitmap[] m_renderTargerBMPs;
        Dispatcher[] _renderDispatchers;
        bool _started;

        protected Thread _updateThread;
        protected readonly ManualResetEvent _updateThreadStopEvent = new ManualResetEvent(false);

        public event EventHandler TitleAnimationRunning;
        public event EventHandler TitleAnimationRun;
        public event EventHandler TitleAnimationStopping;
        /// <summary>The FIFO output stopped; the flag tells whether it goes on (Take).</summary>
        public event EventHandler<Tuple<bool, int>> TitleAnimationFIFOStop;

        public abstract string Name { get; }
        public abstract string Description { get; }
        public abstract bool FullScreenTitle { get; }
        public abstract bool SupportedMultithreading { get; }
        public abstract bool SupportedRunTimeConfig { get; }

        public string XamlFile
        {
            get { return _xamlFile; }
            set { _xamlFile = value; }
        }

        /// <summary>Folder of the host's project; plug-in files are kept relative to it.</summary>
        public string ProjectPath
        {
            get { return m_projectPath; }
            set { m_projectPath = value ?? ""; }
        }

        public int FifoSize => _fifoSize;
        public RegionFifo Fifo => m_regionFifo;

        public static string MakeRelativePath(string basePath, string fullPath)
        {
            if (string.IsNullOrEmpty(fullPath) || string.IsNullOrEmpty(basePath) || !Path.IsPathRooted(fullPath))
                return fullPath;
            var baseUri = new Uri(Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar);
            var fileUri = new Uri(Path.GetFullPath(fullPath));
            if (baseUri.Scheme != fileUri.Scheme)
                return fullPath;
            var relative = Uri.UnescapeDataString(baseUri.MakeRelativeUri(fileUri).ToString());
            return relative.Replace('/', Path.DirectorySeparatorChar);
        }

        /// <summary>Full path of a project-relative file; an empty name stays empty.</summary>
        public string GetFullPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return path;
            if (Path.IsPathRooted(path))
                return path;
            return Path.GetFullPath(Path.Combine(string.IsNullOrEmpty(m_projectPath) ? Directory.GetCurrentDirectory() : m_projectPath, path));
        }

        public virtual void SetLogger(ILogger logger)
        {
            _logger = logger;
        }

        public void SetFifoPlayer(IFifoPlayer player)
        {
            _fifoPlayer = player;
        }

        /// <summary>The host's FIFO player reports that it paused or went on.</summary>
        public void FifoPlayerStateChanged(bool paused)
        {
            if (paused)
                OnFifoPlayerPaused();
            else
                OnFifoPlayerUnpaused();
        }

        public virtual void Load(XmlElement objElement)
        {
            LoadInternal(objElement);
        }

        public virtual void Save(XmlElement objElement)
        {
            SaveInternal(objElement);
        }

        public virtual void ShowConfigDialog(Window owner, out bool bOk)
        {
            ShowConfigDialogInternal(owner, out bOk);
        }

        public virtual void ShowRunTimeConfigDialog(Window owner, bool bOnStart, out bool bOk)
        {
            ShowRunTimeConfigDialogInternal(owner, bOnStart, out bOk);
        }

        public void Initialize(int processorsNum, int fifoSize, uint width, uint height)
        {
            if (!SupportedMultithreading)
                processorsNum = 1;
            _width = width;
            _height = height;
            _fifoSize = fifoSize;
            m_titleWndsCount = processorsNum;
            m_titleWndCtrls = new UserControl[processorsNum];
            m_renderTargerBMPs = new RenderTargetBitmap[processorsNum];
            _renderDispatchers = new Dispatcher[processorsNum];
            InitializeInternal(processorsNum, fifoSize);
            for (int i = 0; i < processorsNum; ++i)
            {
                int wndNum = i;
                _renderDispatchers[i] = StartRenderThread();
                _renderDispatchers[i].Invoke(new Action(() =>
                {
                    InitializeTitleWndInternal(wndNum);
                    m_renderTargerBMPs[wndNum] = new RenderTargetBitmap((int)_width, (int)_height, 96, 96, PixelFormats.Pbgra32);
                }));
            }
            // Made after the windows, as a plug-in may set its FIFO size while it sets them up.
            m_regionFifo = new RegionFifo(_fifoSize, (int)(_width * _height * _bpps));
        }

        static Dispatcher StartRenderThread()
        {
            Dispatcher dispatcher = null;
            using (var started = new ManualResetEvent(false))
            {
                var thread = new Thread(() =>
                {
                    dispatcher = Dispatcher.CurrentDispatcher;
                    started.Set();
                    Dispatcher.Run();
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
                started.WaitOne();
            }
            return dispatcher;
        }

        public void Deinitialize()
        {
            Abort();
            if (_renderDispatchers != null)
                for (int i = 0; i < _renderDispatchers.Length; ++i)
                {
                    int wndNum = i;
                    _renderDispatchers[i].Invoke(new Action(() => DeinitializeTitleWndInternal(wndNum)));
                    _renderDispatchers[i].InvokeShutdown();
                }
            DeinitializeInternal();
            _renderDispatchers = null;
        }

        public void Start()
        {
            _started = true;
            StartDataUpdating();
            _globalShot = 0;
            m_animationStopEvent.Reset();
            m_regionFifo.ReadyToGoEvent.Reset();
            _bShowFIFOStopBalloon = true;
            _bRunning = true;
            StartInternal();
            for (int i = 0; i < _renderDispatchers.Length; ++i)
            {
                int threadNum = i;
                _renderDispatchers[i].BeginInvoke(new Action(() => AnimationThread(threadNum)));
            }
        }

        public void Take()
        {
            TakeInternal();
        }

        /// <summary>False: the plug-in goes on (e.g. to its next page); true: it is stopping.</summary>
        public bool Stop()
        {
            return StopInternal();
        }

        /// <summary>
        /// Ends the title: cuts a running animation and stops the data updating. The host calls it
        /// after TitleAnimationFIFOStop (the title ended) or to cut the title off.
        /// </summary>
        public void Abort()
        {
            _bRunning = false;
            m_animationStopEvent.Set();
            if (!_started)
                return;
            _started = false;
            AbortInternal();
            StopDataUpdating();
        }

        protected void StartUpdate()
        {
            _updateThreadStopEvent.Reset();
            _updateThread = new Thread(UpdateThread) { IsBackground = true };
            _updateThread.Start();
        }

        protected void StopUpdate()
        {
            if (_updateThread == null)
                return;
            _updateThreadStopEvent.Set();
            _updateThread.Join();
            _updateThread = null;
        }

        protected void RaiseTitleAnimationRunning() => TitleAnimationRunning?.Invoke(this, EventArgs.Empty);
        protected void RaiseTitleAnimationRun() => TitleAnimationRun?.Invoke(this, EventArgs.Empty);
        protected void RaiseTitleAnimationStopping() => TitleAnimationStopping?.Invoke(this, EventArgs.Empty);
        protected void RaiseTitleAnimationFIFOStop(bool goesOn, int frame) => TitleAnimationFIFOStop?.Invoke(this, Tuple.Create(goesOn, frame));

        protected virtual void LoadInternal(XmlElement objElement) { }
        protected virtual void SaveInternal(XmlElement objElement) { }
        protected virtual void ShowConfigDialogInternal(Window owner, out bool bOk) { bOk = true; }
        protected virtual void ShowRunTimeConfigDialogInternal(Window owner, bool bOnStart, out bool bOk) { bOk = true; }
        protected virtual void InitializeInternal(int processorsNum, int fifoSize) { }
        protected virtual void DeinitializeInternal() { }
        protected virtual void InitializeTitleWndInternal(int wndNum) { }
        protected virtual void DeinitializeTitleWndInternal(int wndNum) { }
        protected virtual void StartDataUpdating() { }
        protected virtual void StopDataUpdating() { }
        protected virtual void UpdateThread() { }
        protected virtual void StartInternal() { }
        protected virtual void TakeInternal() { }
        protected virtual bool StopInternal() { return true; }
        protected virtual void AbortInternal() { }
        protected virtual void OnFifoPlayerPaused() { }
        protected virtual void OnFifoPlayerUnpaused() { }
        /// <summary>Renders one frame on render thread <paramref name="threadNum"/> into the FIFO.</summary>
        protected abstract void AnimationThread(int threadNum);
    }

    /// <summary>Base of the newer plug-ins as their settings dialogs see it.</summary>
    public abstract class TitlePluginBaseExt : TitlePluginBase
    {
        /// <summary>Lists what the layout lacks; the state is Closed when it lacks a required part.</summary>
        public abstract void CheckXAML(string fileName, List<AbsentElementDesc> elements, ref PluginState state);
    }

    /// <summary>
    /// Base of the newer plug-ins: title windows of type TWindow, and a storyboard state and queue for
    /// each of sbTypesCount storyboard slots that play together.
    /// </summary>
    public abstract class TitlePluginBaseExt<TWindow, TSb> : TitlePluginBaseExt
        where TWindow : TitleWindowBaseExt<TSb>, new()
    {
        protected readonly int _sbTypesCount;
        protected readonly StoryboardState<TSb>[] _sbStates;
        protected readonly Queue<Helpers.QueuedStoryboard<TSb>>[] _storyboardsQueues;
        protected StoryboardState<TSb>[][] _sbStatesForAnimationThread;
        protected TWindow[] _titleWnds;
        readonly object _bufferLock = new object();

        protected TitlePluginBaseExt(int sbTypesCount)
        {
            _sbTypesCount = sbTypesCount;
            _sbStates = new StoryboardState<TSb>[sbTypesCount];
            _storyboardsQueues = new Queue<Helpers.QueuedStoryboard<TSb>>[sbTypesCount];
            for (int i = 0; i < sbTypesCount; ++i)
                _storyboardsQueues[i] = new Queue<Helpers.QueuedStoryboard<TSb>>();
        }

        public override void CheckXAML(string fileName, List<AbsentElementDesc> elements, ref PluginState state)
        {
            new TWindow().CheckXaml(fileName, elements, ref state);
        }

        protected override void InitializeInternal(int processorsNum, int fifoSize)
        {
            _titleWnds = new TWindow[processorsNum];
            _sbStatesForAnimationThread = new StoryboardState<TSb>[processorsNum][];
            for (int i = 0; i < processorsNum; ++i)
            {
                _sbStatesForAnimationThread[i] = new StoryboardState<TSb>[_sbTypesCount];
                for (int j = 0; j < _sbTypesCount; ++j)
                    _sbStatesForAnimationThread[i][j] = new StoryboardState<TSb>();
            }
        }

        protected override void DeinitializeInternal()
        {
            _titleWnds = null;
            _sbStatesForAnimationThread = null;
        }

        protected override void InitializeTitleWndInternal(int wndNum)
        {
            var wnd = new TWindow();
            wnd.LoadXaml(GetFullPath(XamlFile));
            wnd.GetUserControl(out m_titleWndCtrls[wndNum]);
            _titleWnds[wndNum] = wnd;
        }

        protected override void DeinitializeTitleWndInternal(int wndNum)
        {
            _titleWnds[wndNum] = null;
        }

        /// <summary>
        /// Takes a free FIFO buffer for the next frame (waiting while the FIFO is full, giving null
        /// once stopped) and numbers the frame. appearanceFramesLeft counts the appearance frames
        /// still to render (the plug-in itself sets ReadyToGoEvent when the appearance is done).
        /// </summary>
        protected void NextBuffer(ref int frame, ref byte[] buffer, int appearanceFramesLeft)
        {
            lock (_bufferLock)
            {
                buffer = null;
                while (_bRunning)
                {
                    m_regionFifo.GetFreeBuffer(ref buffer);
                    if (buffer != null || WaitHandle.WaitAny(new WaitHandle[] { m_regionFifo.HasFreeEvent, m_animationStopEvent }) != 0)
                        break;
                }
                frame = ++_globalShot;
            }
        }
    }
}
