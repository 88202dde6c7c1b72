using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using BelleNex.Audio;

namespace BelleNex
{
    public enum FileSelectionMode
    {
        Folders = 0,
        Files = 1,
    }

    public enum ProcessingState
    {
        Inactive = 0,
        Activating = 1,
        Active = 2,
        Deactivating = 3,
    }

    public enum AddFolderResult
    {
        NewFolder = 0,
        ChildExist = 1,
        ParentExist = 2,
        AlreadyExist = 3,
    }

    /// <summary>
    /// Process-wide singleton. One background thread runs scan tasks, then file tasks, and waits on
    /// _stopEvent and _stateChangedEvent between steps.
    /// </summary>
    public sealed class FolderScaner : INotifyPropertyChanged
    {
        public static FolderScaner Instance { get; } = new FolderScaner();

        private static readonly PropertyChangedEventArgs _pcea_FileSelectionMode = new PropertyChangedEventArgs(nameof(FileSelectionMode));
        private static readonly PropertyChangedEventArgs _pceaProcessingStarted = new PropertyChangedEventArgs(nameof(ProcessingStarted));

        private static readonly PropertyChangedEventArgs _pcea_ScanProcessState = new PropertyChangedEventArgs(nameof(ScanProcessState));
        private static readonly PropertyChangedEventArgs _pcea_ScanStepTimeout = new PropertyChangedEventArgs(nameof(ScanStepTimeout));
        private static readonly PropertyChangedEventArgs _pcea_CurrentFolderName = new PropertyChangedEventArgs(nameof(CurrentFolderName));
        private static readonly PropertyChangedEventArgs _pcea_CurrentFileName = new PropertyChangedEventArgs(nameof(CurrentFileName));
        private static readonly PropertyChangedEventArgs _pcea_FileProcessingTimeout = new PropertyChangedEventArgs(nameof(FileProcessingTimeout));

        private static readonly PropertyChangedEventArgs _pcea_CreateSLIniOnFail = new PropertyChangedEventArgs(nameof(CreateSLIniOnFail));
        private static readonly PropertyChangedEventArgs _pcea_CheckMediaFileSizeAndTime = new PropertyChangedEventArgs(nameof(CheckMediaFileSizeAndTime));
        private static readonly PropertyChangedEventArgs _pcea_NormalizeWAVWithoutAVI = new PropertyChangedEventArgs(nameof(NormalizeWAVWithoutAVI));

        /// <summary>
        /// True inside the WPF designer, where the constructor adds a sample folder.
        /// </summary>
        public static bool IsDesignMode { get; } =
#if BELLENEX_ENGINE_ONLY
            false; // engine built without WPF (the tests under Mono)
#else
            (bool)DependencyPropertyDescriptor.FromProperty(DesignerProperties.IsInDesignModeProperty, typeof(FrameworkElement)).Metadata.DefaultValue;
#endif

        /// <summary>
        /// Maps message keys to display text. A key without an entry is logged as the key itself.
        /// </summary>
        private readonly SortedList<string, string> _substitutions = new SortedList<string, string>();

        /// <summary>
        /// _synchronizationLock guards the settings values and _processingLock guards the scan
        /// state. The folder list and the priority order are guarded by locking _foldersList.
        /// </summary>
        private readonly object _synchronizationLock = new object();
        private readonly object _processingLock = new object();

        /// <summary>
        /// Starts signalled, so the worker counts as stopped until StartProcessing resets it.
        /// </summary>
        private readonly ManualResetEvent _stopEvent;
        /// <summary>
        /// Wakes the worker from its current wait when folders, timeouts or watchers change.
        /// </summary>
        private readonly ManualResetEvent _stateChangedEvent;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _checkMediaFileSizeAndTime = true;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _createSLIniOnFail;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _normalizeWAVWithoutAVI;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FileSelectionMode _fileSelectionMode;

        private bool _processingStarted;
        private ProcessingState _scanningState;

        private TimeSpan _nextScanStepTimeout;
        private TimeSpan _fileProcessingTimeout;
        private string _currentFolderName;
        private string _currentFileName;

        private readonly ObservableCollection<ProcessingFolder> _foldersList;
        private readonly ReadOnlyObservableCollection<ProcessingFolder> _all;
        /// <summary>
        /// Holds the same folders as _foldersList, ordered by descending Priority, with a missing
        /// priority counting as 0. It is updated under the _foldersList lock.
        /// </summary>
        private List<ProcessingFolder> _sortedFolders;

        private Thread _processingThread;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static ILogger _logger;

        public const string key_StartingMonitor = "StartingMonitor";
        public const string key_StartingMonitorFailure = "StartingMonitorFailure";

        public const string key_MonitorStarted = "MonitorStarted";
        public const string key_MonitorFinished = "MonitorFinished";
        public const string key_ElapsedTime = "ElapsedTime";

        private FolderScaner()
        {
            _foldersList = new ObservableCollection<ProcessingFolder>();
            _all = new ReadOnlyObservableCollection<ProcessingFolder>(_foldersList);
            _sortedFolders = new List<ProcessingFolder>();
            if (IsDesignMode)
            {
                AddNewFolder(new FolderSettings());
            }

            _stopEvent = new ManualResetEvent(true);
            _stateChangedEvent = new ManualResetEvent(false);
            _processingStarted = false;
            // Defaults: rescan every minute when idle, and wait five seconds before processing a
            // file.
            _nextScanStepTimeout = TimeSpan.FromMinutes(1);
            _fileProcessingTimeout = TimeSpan.FromSeconds(5);
        }

        /// <summary>
        /// Setters change the value under the lock and raise PropertyChanged only after releasing
        /// it, and only when the value actually changed.
        /// </summary>
        public bool CreateSLIniOnFail
        {
            get
            {
                lock (_synchronizationLock)
                {
                    return _createSLIniOnFail;
                }
            }

            set
            {
                lock (_synchronizationLock)
                {
                    if (_createSLIniOnFail == value)
                    {
                        return;
                    }

                    _createSLIniOnFail = value;
                }
                OnPropertyChanged(_pcea_CreateSLIniOnFail);
            }
        }

        public bool CheckMediaFileSizeAndTime
        {
            get
            {
                lock (_synchronizationLock)
                {
                    return _checkMediaFileSizeAndTime;
                }
            }

            set
            {
                lock (_synchronizationLock)
                {
                    if (_checkMediaFileSizeAndTime == value)
                    {
                        return;
                    }

                    _checkMediaFileSizeAndTime = value;
                }
                OnPropertyChanged(_pcea_CheckMediaFileSizeAndTime);
            }
        }

        public bool NormalizeWAVWithoutAVI
        {
            get
            {
                lock (_synchronizationLock)
                {
                    return _normalizeWAVWithoutAVI;
                }
            }

            set
            {
                lock (_synchronizationLock)
                {
                    if (_normalizeWAVWithoutAVI == value)
                    {
                        return;
                    }

                    _normalizeWAVWithoutAVI = value;
                }
                OnPropertyChanged(_pcea_NormalizeWAVWithoutAVI);
            }
        }

        public FileSelectionMode FileSelectionMode
        {
            get
            {
                lock (_synchronizationLock)
                {
                    return _fileSelectionMode;
                }
            }
            set
            {
                lock (_synchronizationLock)
                {
                    if (_fileSelectionMode == value)
                    {
                        return;
                    }

                    _fileSelectionMode = value;
                }
                OnPropertyChanged(_pcea_FileSelectionMode);
            }
        }

        public bool ProcessingStarted
        {
            get { return _processingStarted; }
            private set
            {
                if (_processingStarted == value)
                {
                    return;
                }

                _processingStarted = value;
                OnPropertyChanged(_pceaProcessingStarted);
            }
        }

        /// <summary>
        /// Activating runs from StartProcessing until the worker starts. Active lasts while the
        /// loop runs. Deactivating follows StopProcessing. Inactive is set once the worker exits.
        /// </summary>
        public ProcessingState ScanProcessState
        {
            get
            {
                lock (_processingLock)
                {
                    return _scanningState;
                }
            }

            set
            {
                lock (_processingLock)
                {
                    if (_scanningState == value)
                    {
                        return;
                    }

                    _scanningState = value;
                }
                OnPropertyChanged(_pcea_ScanProcessState);
            }
        }

        public TimeSpan ScanStepTimeout
        {
            get
            {
                lock (_synchronizationLock)
                {
                    return _nextScanStepTimeout;
                }
            }

            set
            {
                lock (_synchronizationLock)
                {
                    // Zero or negative values become one second, so TimeSpan.Zero gives a
                    // one-second rescan interval.
                    value = value.TotalMinutes <= 0 ? TimeSpan.FromSeconds(1) : value;
                    if (_nextScanStepTimeout == value)
                    {
                        return;
                    }

                    _nextScanStepTimeout = value;
                }

                // Restarts the worker's current wait with the new value. A file it was delaying
                // goes back to its queue.
                _stateChangedEvent.Set();
                OnPropertyChanged(_pcea_ScanStepTimeout);
            }
        }

        public TimeSpan FileProcessingTimeout
        {
            get
            {
                lock (_synchronizationLock)
                {
                    return _fileProcessingTimeout;
                }
            }

            set
            {
                // Negative values throw. Zero means a file is processed as soon as it is dequeued,
                // unless an event is already set.
                if (value.TotalMilliseconds < 0d)
                {
                    throw new ArgumentOutOfRangeException();
                }

                lock (_synchronizationLock)
                {
                    if (_fileProcessingTimeout == value)
                    {
                        return;
                    }

                    _fileProcessingTimeout = value;
                }

                _stateChangedEvent.Set();
                OnPropertyChanged(_pcea_FileProcessingTimeout);
            }
        }

        public string CurrentFolderName
        {
            get { return _currentFolderName; }
            private set
            {
                if (_currentFolderName == value)
                {
                    return;
                }

                _currentFolderName = value;
                OnPropertyChanged(_pcea_CurrentFolderName);
            }
        }

        public string CurrentFileName
        {
            get { return _currentFileName; }
            private set
            {
                if (_currentFileName == value)
                {
                    return;
                }

                _currentFileName = value;
                OnPropertyChanged(_pcea_CurrentFileName);
            }
        }

        public ReadOnlyObservableCollection<ProcessingFolder> FoldersList => _all;

        /// <summary>
        /// Checks newPath against each folder in list order and returns the first conflict found.
        /// conflictingFolder is that folder, or null for NewFolder. An existing parent conflicts
        /// only when it is Deep. An existing child conflicts only when the new folder is Deep.
        /// </summary>
        public AddFolderResult CheckAdd(FSPath newPath, FolderProcessingMode processingMode, out ProcessingFolder conflictingFolder)
        {
            lock (_foldersList)
            {
                foreach (var pf in _foldersList)
                {
                    conflictingFolder = pf;

                    var path = pf.Path;
                    if (path.Equals(newPath))
                    {
                        return AddFolderResult.AlreadyExist;
                    }

                    if (pf.ProcessingMode == FolderProcessingMode.Deep && newPath.IsChildOf(path))
                    {
                        return AddFolderResult.ParentExist;
                    }

                    if (processingMode == FolderProcessingMode.Deep && path.IsChildOf(newPath))
                    {
                        return AddFolderResult.ChildExist;
                    }
                }
            }

            conflictingFolder = null;
            return AddFolderResult.NewFolder;
        }

        /// <summary>
        /// The new folder is queued for scanning at once, and its events keep the priority order
        /// and the worker's waits current. List.Sort is not stable, so folders of equal priority
        /// may swap places.
        /// </summary>
        public ProcessingFolder AddNewFolder(FolderSettings folderSettings)
        {
            var pf = new ProcessingFolder(folderSettings);
            lock (_foldersList)
            {
                _foldersList.Add(pf);
                pf.RestartProcessing(ForceProcessing.eFP_None);
                _sortedFolders.Add(pf);
                _sortedFolders.Sort((pf1, pf2) => pf2.Settings.Priority.GetValueOrDefault().CompareTo(pf1.Settings.Priority.GetValueOrDefault()));
                pf.Settings.PropertyChanged += Settings_PropertyChanged;
                pf.PropertyChanged += ProcessingFolder_PropertyChanged;
                _stateChangedEvent.Set();
            }
            return pf;
        }

        /// <summary>
        /// A watcher change wakes the worker, so a wait in progress restarts.
        /// </summary>
        private void ProcessingFolder_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.Compare(e.PropertyName, "FileSystemWatcher", StringComparison.Ordinal) == 0)
            {
                _stateChangedEvent.Set();
            }
        }

        /// <summary>
        /// Priority changes re-sort _sortedFolders under the same lock the worker uses.
        /// </summary>
        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.Compare(e.PropertyName, nameof(FolderSettings.Priority), StringComparison.Ordinal) == 0)
            {
                lock (_foldersList)
                {
                    _sortedFolders.Sort((pf1, pf2) => pf2.Settings.Priority.GetValueOrDefault().CompareTo(pf1.Settings.Priority.GetValueOrDefault()));
                }
            }
        }

        /// <summary>
        /// The folder's entries are cleared and it is marked deleted before it leaves the list.
        /// Tasks the worker already holds then see IsAlive false and are skipped.
        /// </summary>
        public void RemoveFolder(ProcessingFolder processingFolder)
        {
            lock (_foldersList)
            {
                var index = _foldersList.IndexOf(processingFolder);
                if (index < 0)
                {
                    return;
                }
                processingFolder._clearAll();
                processingFolder.markAsDeleted();
                _foldersList.RemoveAt(index);
                processingFolder.Settings.PropertyChanged -= Settings_PropertyChanged;
                processingFolder.PropertyChanged -= ProcessingFolder_PropertyChanged;
                _sortedFolders.Remove(processingFolder);
                _stateChangedEvent.Set();
            }
        }

        /// <summary>
        /// Queues a default rescan of every folder that exists and is not disabled. Runs at worker
        /// start and after each idle timeout.
        /// </summary>
        private void EnqueueAll()
        {
            lock (_foldersList)
            {
                foreach (var pf in _foldersList)
                {
                    if (pf.Exists && !pf.Disabled)
                    {
                        pf.RestartProcessing(ForceProcessing.eFP_None);
                    }
                }
            }
        }

        private ProcessingFolder Get(ref int index, bool incr)
        {
            lock (_foldersList)
            {
                var count = _foldersList.Count;
                if (count == 0) return null;
                var i = index % count;
                if (incr) index = (i + 1) % count;
                return _foldersList[i];
            }
        }

        /// <summary>
        /// Scan tasks always take precedence over files. The first folder in list order that has
        /// one supplies it. Otherwise the result is FSTask.Empty.
        /// </summary>
        private bool dequeueScanTask(out FSTask task)
        {
            lock (_foldersList)
            {
                foreach (var folder in _foldersList)
                {
                    if (folder.DequeueScanTask(out task)) return true;
                }
            }

            task = FSTask.Empty;
            return false;
        }

        /// <summary>
        /// An empty list or a one-folder list counts as a single priority.
        /// </summary>
        private bool isSamePriority()
        {
            lock (_foldersList)
            {
                uint? priority = null;
                foreach (var folder in _foldersList)
                {
                    if (priority.HasValue &&
                        priority.Value != folder.Settings.Priority.GetValueOrDefault())
                        return false;
                    priority = folder.Settings.Priority.GetValueOrDefault();
                }
            }

            return true;
        }

        /// <summary>
        /// After a file from _sortedFolders[index] is handled, rescans every folder of strictly
        /// higher priority, so their new files come before more lower-priority files. Does nothing
        /// when the index is out of range or all priorities are equal.
        /// </summary>
        private void rescanFoldersWithHigherPriority(int index)
        {
            if (index >= _sortedFolders.Count)
            {
                return;
            }

            lock (_foldersList)
            {
                if (isSamePriority())
                {
                    return;
                }

                uint priority = _sortedFolders[index].Settings.Priority.GetValueOrDefault();

                // FindLastIndex searches backwards from index, and with the descending order,
                // every folder from 0 up to the result outranks it. Example: priorities [9, 9, 5,
                // 1] with index 2 give 1, so folders 1 and 0 are rescanned. A result of -1 skips
                // the loop.
                index = _sortedFolders.FindLastIndex(index, pf => pf.Settings.Priority.GetValueOrDefault() > priority);
                for (; index >= 0; --index)
                {
                    _sortedFolders[index].RestartProcessing(ForceProcessing.eFP_None);
                }
            }
        }

        /// <summary>
        /// With equal priorities, folders are served round robin over _foldersList. Files mode
        /// advances the start on each call, so folders alternate file by file. Folders mode stays
        /// on one folder until it is empty. Example: 3 folders, index 1, Files mode tries 2, 0, 1.
        /// With differing priorities, the first folder in _sortedFolders with a file wins, and
        /// index becomes its position there.
        /// </summary>
        private bool dequeueFileTask(out FSFile file, ref int index)
        {
            lock (_foldersList)
            {
                file = null;
                if (isSamePriority())
                {
                    var count = _foldersList.Count;
                    if (count == 0) return false;

                    // An index left over from a longer list restarts at 0.
                    if (index >= count)
                    {
                        index = 0;
                    }
                    else if (_fileSelectionMode == FileSelectionMode.Files)
                    {
                        index = ++index % count;
                    }

                    for (var i = count; i > 0; --i)
                    {
                        var folder = _foldersList[index];
                        if (folder.DequeueFileTask(out file)) return true;
                        index = ++index % count;
                    }
                }
                else
                {
                    for (var i = 0; i < _sortedFolders.Count; ++i)
                    {
                        var folder = _sortedFolders[i];
                        if (folder.DequeueFileTask(out file))
                        {
                            index = i;
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        private bool dequeueFileTask(out FSFile file, ref int index, bool incr)
        {
            lock (_foldersList)
            {
                var count = _foldersList.Count;
                if (count == 0)
                {
                    file = null;
                    return false;
                }

                index = index % count;
                var folder = _foldersList[index];
            }

            file = null;
            return false;
        }

        /// <summary>
        /// Each pass runs one scan task if there is one, otherwise one file task, otherwise idles.
        /// The idle wait ends at ScanStepTimeout, on a state change or on stop. On exit every
        /// folder is stopped.
        /// </summary>
        private void processingThreadWorker()
        {
            try
            {
                Logger.WriteEntry(LogEventType.Information, Substitute(key_MonitorStarted));
                var stopEvents = new WaitHandle[] { _stopEvent, _stateChangedEvent };
                ScanProcessState = ProcessingState.Active;
                ProcessingStarted = true;
                EnqueueAll();

                bool done = false;
                FSFile file;
                FSTask task;

                var fileIndex = 0;
                while(!done)
                {
                    if (dequeueScanTask(out task))
                    {
                        var folder = task.folder.Owner;
                        if (folder != null && folder.IsAlive && task.folder.IsAlive)
                        {
                            try
                            {
                                CurrentFolderName = task.folder.FullName;
                                folder.ExecuteScanTask(task, _stopEvent, 0);
                                // Short pause after each scan. break leaves the loop at once on
                                // stop, and finally still completes the task.
                                if (_stopEvent.WaitOne(100)) break;
                            }
                            finally
                            {
                                CurrentFolderName = null;
                                folder.OnCompleteScanTask();
                            }
                        }
                    }
                    else if (dequeueFileTask(out file, ref fileIndex))
                    {
                        var folder = file.Owner;
                        if (folder != null && folder.IsAlive)
                        {
                            try
                            {
                                CurrentFileName = file.FullName;
                                var fileInfo = new FileInfo(file.FullName);
                                // Reset before the wait, so only a change during this file's delay
                                // counts. The file is processed only if FileProcessingTimeout
                                // passes with no stop and no change.
                                _stateChangedEvent.Reset();
                                switch (WaitHandle.WaitAny(stopEvents, FileProcessingTimeout))
                                {
                                    case 0: //_stopEvent
                                        done = true;
                                        break;
                                    case 1: //_stateChangedEvent
                                        folder.pushFileBack2Queue(file);
                                        break;
                                    case WaitHandle.WaitTimeout:
                                        folder.ProcessFile(file, fileInfo, _stopEvent, 100);
                                        break;
                                }
                            }
                            finally
                            {
                                folder.OnProcessFileComplete();
                                CurrentFileName = null;

                                // fileIndex is a _sortedFolders position only when priorities
                                // differ. Otherwise this call returns early.
                                rescanFoldersWithHigherPriority(fileIndex);
                            }
                        }
                    }
                    else
                    {
                        _stateChangedEvent.Reset();
                        // "..." is shown as the current file while idle.
                        CurrentFileName = "...";
                        switch (WaitHandle.WaitAny(stopEvents, ScanStepTimeout))
                        {
                            case 0: //_stopEvent
                                done = true;
                                break;
                            case 1: //_stateChangedEvent
                                break;
                            case WaitHandle.WaitTimeout:
                                // Nothing was queued for a whole interval, so rescan every folder.
                                EnqueueAll();
                                break;
                        }

                        CurrentFileName = null;
                    }
                }

                lock (_foldersList)
                {
                    // Stops folders from last to first while the list is locked.
                    for (var i = _foldersList.Count; i > 0;)
                    {
                        var pf = _foldersList[--i];
                        pf.StopProcessing();
                    }
                }
            }
            finally
            {
                CurrentFolderName = null;
                CurrentFileName = null;
                ScanProcessState = ProcessingState.Inactive;
                ProcessingStarted = false;

                var s = Substitute(key_MonitorFinished);
                Logger.LogOperation(s);
                Logger.WriteEntry(LogEventType.Information, s);
            }
        }

        /// <summary>
        /// Starts the worker on a new thread that carries the caller's UI culture. On failure the
        /// state returns to Inactive and the error is logged.
        /// </summary>
        public void StartProcessing()
        {
            ProcessingStarted = true;
            try
            {
                var s = Substitute(key_StartingMonitor);
                Logger.LogOperation(s);
                Logger.WriteEntry(LogEventType.Information, s);
                _stopEvent.Reset();
                ScanProcessState = ProcessingState.Activating;
                _processingThread = new Thread(processingThreadWorker) { CurrentUICulture = Thread.CurrentThread.CurrentUICulture };
                _processingThread.Start();
            }
            catch (Exception e)
            {
                ScanProcessState = ProcessingState.Inactive;
                var s = Substitute(key_StartingMonitorFailure);
                Logger.LogOperation(s);
                Logger.WriteEntry(LogEventType.Error, s, e);
            }
        }

        /// <summary>
        /// Returns false when the folder is not in the list. Otherwise it queues a rescan with the
        /// given forcing and wakes the worker.
        /// </summary>
        public bool StartProcessing(ProcessingFolder folder, ForceProcessing forceProcessing)
        {
            lock (_foldersList)
            {
                if (_foldersList.Contains(folder))
                {
                    folder.RestartProcessing(forceProcessing);
                    _stateChangedEvent.Set();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Can be set only once; a second assignment throws InvalidOperationException. The worker
        /// writes to it, so it must be set before StartProcessing.
        /// </summary>
        public static ILogger Logger
        {
            internal get
            {
                return _logger;
            }
            set
            {
                if (_logger != null) throw new InvalidOperationException();
                _logger = value;
            }
        }

        /// <summary>
        /// Does nothing if never started. Blocks the caller until the worker has stopped every
        /// folder and exited.
        /// </summary>
        public void StopProcessing()
        {
            if (_processingThread == null) return;
            ScanProcessState = ProcessingState.Deactivating;
            _stopEvent.Set();
            _processingThread.Join();
            _processingThread = null;
        }

        /// <summary>
        /// Raised on whichever thread changes the property, including the worker thread.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        /// <summary>
        /// SortedList.Add throws ArgumentException for a key that is already present.
        /// </summary>
        public static void AddStringSubstitution(string key, string value)
        {
            Instance._substitutions.Add(key, value);
        }

        internal static string Substitute(string key)
        {
            return Instance._substitutions.ContainsKey(key) ? Instance._substitutions[key] : key;
        }
    }
}
