/*
 * Tracks one configured root folder, the folder and file entries under it, and two work queues:
 * folder scan tasks, and files whose sound level needs processing. Scan tasks come from
 * RestartProcessing, from subfolders found while ExecuteScanTask walks a folder, and from
 * FileSystemWatcher events, which are mapped to the folder that holds the changed path.
 * ExecuteScanTask asks the static content processor whether each file is suitable, duplicated or
 * in need of processing, and appendFile queues the files that need it; ProcessFile then runs the
 * processor on one dequeued file and polls its progress. A caller dequeues tasks, runs them, then
 * calls OnCompleteScanTask or OnProcessFileComplete so queue sizes and CurrentStatus are
 * recomputed. Entries and both queues are guarded by synchronizationLock, and most change
 * notifications are raised outside that lock.
 */
using @internal.@private;
using BelleNex.Audio;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace BelleNex
{
    [System.Diagnostics.DebuggerDisplay("{ProcessingMode}, {FullName}")]
    public class ProcessingFolder
        : FSFolder, INotifyPropertyChanged, IFSEListListener
    {
        /// <summary>
        /// The base gets no parent and the configured path. The settings object gets this folder as
        /// its Owner, so the two refer to each other.
        /// </summary>
        internal ProcessingFolder(FolderSettings settings)
            : base(null, settings.FolderPath)
        {
            (this._settings = settings).Owner = this;

            this.synchronizationLock = new object();

            // This folder is passed to the entry list. Through IFSEListListener, OnEntryRemoved
            // marks each entry the list drops as deleted.
            this._entries = new FSEList(this);
            this._scanQueue = new Queue<FSTask>();
            this._fileQueue = new Queue<FSFile>();
        }
  
        #region Private member: System File Watcher
        
        #region Watcher Events
        /// <summary>
        /// Rename handler, with four cases chosen in order. A path that is now a directory drops
        /// the old entry tree and queues a scan of the new folder. A renamed-away .slini file
        /// queues a rescan of its folder, and so does a file renamed to .slm. Otherwise the old and
        /// new names are each checked for suitability. A suitable old name drops its entry and
        /// rescans its folder, and a suitable new name rescans its own folder. Exceptions are
        /// swallowed, and both writers are disposed in finally.
        /// </summary>
        internal void _fileSystemWatcher_Renamed(object sender, RenamedEventArgs e)
        {
            LogWriter oldWriter = null;
            LogWriter newWriter = null;
            try
            {
                var logger = FolderScaner.Logger;

                oldWriter = new LogWriter();
                oldWriter.sourceFileName = e.OldFullPath;

                var oldExtension = System.IO.Path.GetExtension(e.OldFullPath).ToLower();

                newWriter = new LogWriter();
                newWriter.sourceFileName = e.FullPath;

                var newExtention = System.IO.Path.GetExtension(e.FullPath).ToLower();

                // Watcher-driven tasks take the scan depth from the settings: Deep follows
                // subfolders and Flat does not.
                var taskMode = ((_settings.ScanDeep) ? FSTaskMode.Deep : FSTaskMode.Flat);

                // Collects whether any entry was removed or task queued, so the handler raises a
                // single notification at the end.
                bool changed = false;
                if (IsDirectory(e.FullPath))
                {
                    // The old path is dropped with everything beneath it before the new folder is
                    // registered, so no entries are left under the old name.
                    changed |= removeEntry(e.OldFullPath);
                    bool newEntry;
                    var folder = appendSubfolder(e.FullPath, out newEntry);
                    if (folder != null)
                    {
                        changed |= EnqueueScanTask(new FSTask(folder, taskMode));
                    }
                }
                else if (oldExtension == _sliniExt)
                {
                    bool newEntry;
                    var folder = appendSubfolder(System.IO.Path.GetDirectoryName(e.OldFullPath), out newEntry);
                    if (folder != null)
                    {
                        changed |= EnqueueScanTask(new FSTask(folder, taskMode));
                    }
                }
                else if (newExtention == _slmExt)
                {
                    bool newEntry;
                    var folder = appendSubfolder(System.IO.Path.GetDirectoryName(e.FullPath), out newEntry);
                    if (folder != null)
                    {
                        changed |= EnqueueScanTask(new FSTask(folder, taskMode));
                    }
                }
                else
                {
                    FSFolder oldFolder = null;
                    // Both suitability checks pass true for the last two flags, as the other
                    // watcher handler does. ExecuteScanTask passes the scanner's
                    // NormalizeWAVWithoutAVI setting and false instead.
                    if (_fileContentProcessor.IsFileSuitable(oldWriter, e.OldFullPath, oldExtension, logger, e.OldFullPath, true, true))
                    {
                        changed |= removeEntry(e.OldFullPath);
                        bool newEntry;
                        oldFolder = appendSubfolder(System.IO.Path.GetDirectoryName(e.OldFullPath), out newEntry);
                    }

                    FSFolder newFolder = null;
                    if (_fileContentProcessor.IsFileSuitable(newWriter, e.FullPath, newExtention, logger, e.FullPath, true, true))
                    {
                        bool newEntry;
                        newFolder = appendSubfolder(System.IO.Path.GetDirectoryName(e.FullPath), out newEntry);
                    }

                    if (oldFolder != null)
                    {
                        changed |= EnqueueScanTask(new FSTask(oldFolder, taskMode));
                    }

                    // appendSubfolder returns the FSFolder already stored for a path, so renaming
                    // a.wav to b.wav inside one folder yields the same object twice and queues one
                    // task, not two.
                    if ((newFolder != null) && (newFolder != oldFolder))
                    {
                        changed |= EnqueueScanTask(new FSTask(newFolder, taskMode));
                    }
                }

                if (changed)
                {
                    // Raising this event pauses the watcher's thread for 500 ms inside
                    // OnPropertyChanged.
                    OnPropertyChanged(_pcea_FileSystemWatcher);
                }

            }
            catch
            {

            }
            finally
            {
                if (oldWriter  != null) oldWriter.Dispose();
                if (newWriter != null) newWriter.Dispose();
            }
        }

        /// <summary>
        /// A watcher error resets the folder through the eFR_NoneRestart path. Both queues are
        /// cleared, the root entry tree is removed and _stopProcessing is set. If the folder is not
        /// disabled, the root is re-appended and a fresh scan is queued.
        /// </summary>
        internal void _fileSystemWatcher_Error(object sender, ErrorEventArgs e)
        {
            this.RestartProcessing(ForceProcessing.eFR_NoneRestart);
            OnPropertyChanged(_pcea_FileSystemWatcher);
        }

        internal void _fileSystemWatcher_Deleted(object sender, FileSystemEventArgs e)
        {
            FileSystemWatcher_CheckFileChanged(e);
        }

        internal void _fileSystemWatcher_Created(object sender, FileSystemEventArgs e)
        {
            FileSystemWatcher_CheckFileChanged(e);
        }

        internal void _fileSystemWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            FileSystemWatcher_CheckFileChanged(e);
        }

        /// <summary>
        /// Shared by the Deleted, Created and Changed events. A deleted path other than .slini
        /// loses its entry and always marks a rescan. A rescan is also marked for a created
        /// directory, a deleted .slini file, any .slm path, or a file the processor finds suitable.
        /// The rescan targets the path's parent folder. If no task gets queued, for example because
        /// the parent lies outside this root or no longer exists, the thread sleeps 100 ms instead
        /// of notifying.
        /// </summary>
        private void FileSystemWatcher_CheckFileChanged(FileSystemEventArgs e)
        {
            try
            {
                using (var wr = new LogWriter() { sourceFileName = e.FullPath })
                {
                    var logger = FolderScaner.Logger;

                    var extension = System.IO.Path.GetExtension(e.FullPath).ToLower();

                    bool fileSuitable = _fileContentProcessor.IsFileSuitable(wr, e.FullPath, extension, logger, e.FullPath, true, true);

                    bool enqueueScanTask = false;
                    if (e.ChangeType == WatcherChangeTypes.Deleted)
                    {
                        if (extension != _sliniExt)
                        {
                            enqueueScanTask |= removeEntry(e.FullPath);
                            enqueueScanTask = true;
                        }
                    }

                    if ((e.ChangeType == WatcherChangeTypes.Created && IsDirectory(e.FullPath))
                        || (e.ChangeType == WatcherChangeTypes.Deleted && extension == _sliniExt)
                        || (extension == _slmExt)
                        || fileSuitable)
                    {
                        enqueueScanTask = true;
                    }

                    if (enqueueScanTask)
                    {
                        bool newEntry;
                        var folder = appendSubfolder(System.IO.Path.GetDirectoryName(e.FullPath), out newEntry);
                        if (CheckFileQueueAndEnqueueScanTask(e.FullPath, folder, e.ChangeType))
                        {
                            OnPropertyChanged(_pcea_FileSystemWatcher);
                        }
                        else
                        {
                            Thread.Sleep(100);
                        }
                    }
                }
            }
            catch {
            }
        }
        #endregion

        #region Watcher Operations
        /// <summary>
        /// Returns true only when a new task was queued. For a Changed event on a file already
        /// waiting in the file queue (path compared case-insensitively), no scan is queued. Any
        /// other change type, or a file not yet queued, adds a scan task for the folder unless an
        /// equal task is already present.
        /// </summary>
        internal bool CheckFileQueueAndEnqueueScanTask(string fileName, FSFolder folder, WatcherChangeTypes changeType)
        {
            if (folder == null || string.IsNullOrWhiteSpace(fileName)) return false;

            lock (this.synchronizationLock)
            {
                // Linear search over the file queue while the lock is held, so its cost grows with
                // the queue length.
                var fileExists = (from file in _fileQueue
                                  where (string.Compare(file.FullName, fileName, true) == 0)
                                  select file).FirstOrDefault() != null;

                if (changeType != WatcherChangeTypes.Changed || !fileExists)
                {
                    var taskMode = ((_settings.ScanDeep) ? FSTaskMode.Deep : FSTaskMode.Flat);
                    var task = new FSTask(folder, taskMode);

                    if (!_scanQueue.Contains(task))
                    {
                        _scanQueue.Enqueue(task);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Attributes equal to -1 count as unknown, so such a path takes the file branch. A
        /// directory that has already been deleted is therefore handled as a file by the callers.
        /// </summary>
        private bool IsDirectory(string FullPath)
        {
            var fileInfo = new FileInfo(FullPath);
            // if we can't discover the type of file, out slice is file
            return (fileInfo.Attributes != (FileAttributes)(-1)) && ((fileInfo.Attributes & FileAttributes.Directory) == FileAttributes.Directory);
        }
        #endregion

        #endregion

        #region Internal interface of ProcessingFolder

        #region Scanning
        /// <summary>
        /// Empties both queues under the lock. The cached sizes and status are recomputed
        /// afterwards because that step raises events.
        /// </summary>
        internal void StopProcessing()
        {
            lock (synchronizationLock)
            {
                _scanQueue.Clear();
                _fileQueue.Clear();
            }
            this.updateCountsAndState();
        }

        /// <summary>
        /// With eFR_NoneRestart, or when the folder is disabled, the whole root tree is removed and
        /// _stopProcessing makes a running scan or file loop quit at its next poll. Any other mode
        /// except eFP_None first queues a forced root task: eFR_ForceError adds
        /// ForceFileProcessingOnError, and every other value adds ForceFileProcessing. An enabled
        /// folder then gets a plain root scan. For example, eFP_Force with ScanDeep queues
        /// [Deep|ForceFileProcessing root, Deep root].
        /// </summary>
        internal void RestartProcessing(ForceProcessing forceFileProcessing = ForceProcessing.eFP_None)
        {
            lock (synchronizationLock)
            {
                _scanQueue.Clear();
                _fileQueue.Clear();

                var taskMode = ((_settings.ScanDeep) ? FSTaskMode.Deep : FSTaskMode.Flat);

                if (forceFileProcessing == ForceProcessing.eFR_NoneRestart || this.Disabled)
                {
                    removeEntry(this.FullName);
                    _stopProcessing = true;
                }
                else if (forceFileProcessing != ForceProcessing.eFP_None)
                {
                    var forceTaskMode = (forceFileProcessing == ForceProcessing.eFR_ForceError) ? FSTaskMode.ForceFileProcessingOnError : FSTaskMode.ForceFileProcessing;

                    var task = new FSTask(this, taskMode | forceTaskMode);
                    _scanQueue.Enqueue(task);
                }

                if (!this.Disabled)
                {
                    // The root may have been removed just above, so it is re-appended before its
                    // task is queued, which keeps the entry list rooted at this folder.
                    var folder = _entries.Find(FullName) as FSFolder;
                    if (folder == null)
                    {
                        folder = this;
                        _entries.Append(folder);
                    }

                    var task = new FSTask(folder, taskMode);

                    _scanQueue.Enqueue(task);
                }

                // Restarting starts the processed-file count again from zero.
                this.ProcessedFileCount = 0;
            }
            this.updateCountsAndState();
        }

        /// <summary>
        /// On an empty queue, returns false and hands back FSTask.Empty instead of null.
        /// </summary>
        internal bool DequeueScanTask(out FSTask task)
        {
            lock (synchronizationLock)
            {
                if (_scanQueue.Count > 0)
                {
                    task = _scanQueue.Dequeue();
                    return true;
                }
            }
            task = FSTask.Empty;
            return false;
        }

        /// <summary>
        /// Rejects a null task, a task with no folder (appendSubfolder can return null), and any
        /// task equal to one already queued. Returns true only when the task was added.
        /// </summary>
        internal bool EnqueueScanTask(FSTask task)
        {
            lock (synchronizationLock)
            {
                if (task != null && task.folder != null && !_scanQueue.Contains(task))
                {
                    _scanQueue.Enqueue(task);
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region Processing

        /// <summary>
        /// Same behaviour as Dequeue below, but reports success through the return value and hands
        /// out the file through the out parameter.
        /// </summary>
        internal bool DequeueFileTask(out FSFile file)
        {
            lock (synchronizationLock)
            {
                if (_fileQueue.Count > 0)
                {
                    file = _fileQueue.Dequeue();
                    return true;
                }
            }
            file = null;
            return false;
        }

        public FolderSettings Settings
        {
            get { return this._settings; }
        }

        /// <summary>
        /// Copies the values field by field into the existing settings object, so the object whose
        /// Owner is this folder stays in place; FolderPath and ScanDeep are not copied. forceScan
        /// is decided by the != comparison of the two settings objects, and only then is
        /// StartProcessing called with eFR_NoneRestart.
        /// </summary>
        public void ApplySettings(FolderSettings settings)
        {
            bool forceScan = this._settings != settings;
            this._settings.ProcessingMode = settings.ProcessingMode;
            this._settings.LimitDataRate = settings.LimitDataRate;
            this._settings.DataRateLimit = settings.DataRateLimit;
            this._settings.SoundNormalizationMode = settings.SoundNormalizationMode;
            this._settings.SoundLevel = settings.SoundLevel;
            this._settings.SoundLevelRms = settings.SoundLevelRms;
            this._settings.SoundLevelBS1770 = settings.SoundLevelBS1770;
            this._settings.Priority = settings.Priority;

            this._settings.Disabled = settings.Disabled;

            if (forceScan)
            {
                FolderScaner.Instance.StartProcessing(this, ForceProcessing.eFR_NoneRestart);
            }
        }

        public bool Disabled
        {
            get { return Settings.Disabled; }
        }

        /// <summary>
        /// Hides the base member. It is true only when the folder exists on disk and its settings
        /// do not disable it.
        /// </summary>
        new public bool EnabledForProcessing
        {
            get { return this.Exists && !this.Disabled; }
        }

        internal override FolderProcessingMode ProcessingMode
        {
            get { return this._settings.ProcessingMode; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FolderProcessingStatus _currentStatus;
        /// <summary>
        /// Read and written under the lock. The change event fires only when the value really
        /// changes, and it is raised after the lock is released.
        /// </summary>
        public FolderProcessingStatus CurrentStatus {
            get { lock (synchronizationLock) {return this._currentStatus;} }
            private set
            {
                lock (synchronizationLock)
                {
                    if (_currentStatus == value) return;
                    this._currentStatus = value;
                }
                OnPropertyChanged(_pcea_CurrentStatus);
            }
        }

        public int FileCount
        {
            get
            {
                return this._entries.FileCount;
            }
        }

        public const string ErrorFileCountPropertyName = "ErrorFileCount";
        /// <summary>
        /// Zero errors become null. For example, three error entries give 3 and none give null.
        /// </summary>
        public int? ErrorFileCount
        {
            get
            {
                int num = 0;
                lock (synchronizationLock)
                {
                    num = this._entries.GetErrorCount();
                }
                return (num != 0) ? new int?(num) : null;
            }
        }
        
        /// <summary>
        /// Called from outside this class, since entries can change their error flag without going
        /// through this folder.
        /// </summary>
        internal void NotifyErrorCountChanged()
        {
            OnPropertyChanged(_pcea_ErrorFileCount);
        }

        public string[] GetErrorFileList()
        {
            string[] res = null;
            lock (synchronizationLock)
            {
                res = this._entries.GetErrorFileList();
            }
            return res;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _processedFileCount;
        /// <summary>
        /// The setter has no lock of its own. appendFile increments it while holding
        /// synchronizationLock, and the reset paths set it to zero.
        /// </summary>
        public int ProcessedFileCount
        {
            get { return this._processedFileCount; }
            private set 
            {
                if (_processedFileCount == value) return;
                _processedFileCount = value;
                OnPropertyChanged(_pcea_ProcessedFileCount); 
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _processingFileName;
        public string ProcessingFileName
        {
            get { return _processingFileName; }
            private set
            {
                if (_processingFileName == value) return;
                _processingFileName = value;
                OnPropertyChanged(_pcea_ProcessingFileName);
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int? _fileProcessingProgress;
        /// <summary>
        /// Unlike CurrentStatus, the change event here is raised while the lock is still held.
        /// </summary>
        public int? FileProcessingProgress
        {
            get { lock (synchronizationLock) { return this._fileProcessingProgress; } }
            private set
            {
                lock (synchronizationLock)
                {
                    if (_fileProcessingProgress == value) return;
                    this._fileProcessingProgress = value;
                    OnPropertyChanged(_pcea_FileProcessingProgress);
                }
            }
        }
        #endregion

        #region Internal methods

        /// <summary>
        /// Returns null when the file queue is empty.
        /// </summary>
        internal FSFile Dequeue()
        {
            lock (synchronizationLock)
            {
                if (_fileQueue.Count > 0)
                {
                    return _fileQueue.Dequeue();
                }
            }
            return null;
        }

        /// <summary>
        /// Normalizes the path through FSPath. Returns null for a path outside this root. Also
        /// returns null for a directory that no longer exists, and removes its stale entry first.
        /// Otherwise it finds or creates the folder entry under the lock, with this root as owner.
        /// newEntry is true only when a new entry was created.
        /// </summary>
        internal FSFolder appendSubfolder(string fullPathName, out bool newEntry)
        {
            newEntry = false;

            DirectoryInfo info = new DirectoryInfo(FSPath.CreateFolderPath(fullPathName).Value);
            if (!Contains(info)) return null;

            if (!info.Exists)
            {
                removeEntry(fullPathName);
                return null; 
            }

            lock (synchronizationLock)
            {
                var folder = (FSFolder)_entries.Find(info.FullName);
                if (folder == null)
                {
                    folder = new FSFolder(this, info);
                    _entries.Append(folder);
                    newEntry = true;
                }
                return folder;
            }
        }

        /// <summary>
        /// Returns false and drops the entry when the file no longer exists. Otherwise the entry is
        /// found or created, and its Error flag is set only for eNCR_NoNeedOnError. eNCR_Need
        /// queues the file once. Every other result counts it as processed, so eNCR_NoNeed and
        /// eNCR_NoNeedOnError both raise ProcessedFileCount by one.
        /// </summary>
        internal bool appendFile(string fullPathName, NormalizationCheckResult checkResult)
        {
            FileInfo info = new FileInfo(fullPathName);
            if (!info.Exists)
            {
                removeEntry(fullPathName);
                return false;
            }

            int oldFileCount = 0;
            int newFileCount = 0;

            lock (synchronizationLock)
            {
                oldFileCount = _entries.FileCount;

                FSFile file = (FSFile)_entries.Find(info.FullName);
                if (file == null)
                {
                    file = new FSFile(this, info);
                    _entries.Append(file);
                }

                file.Error = (checkResult == NormalizationCheckResult.eNCR_NoNeedOnError);

                if (checkResult == NormalizationCheckResult.eNCR_Need)
                {
                    if (!_fileQueue.Contains(file))
                    {
                        _fileQueue.Enqueue(file);
                    }
                }
                else
                {
                    ProcessedFileCount++;
                }

                newFileCount = _entries.FileCount;
            }

            // FileCount is announced only when the lookup created a new entry, which the before
            // and after counts show.
            if (oldFileCount != newFileCount)
            {
                OnPropertyChanged(_pcea_FileCount); 
            }

            return true;
        }

        /// <summary>
        /// Puts a file back in the queue only when the entry stored at its path is this very
        /// object, it is not already queued and the folder is not disabled. It returns true
        /// whenever the file exists on disk, even if nothing was queued.
        /// </summary>
        internal bool pushFileBack2Queue(FSFile file)
        {
            FileInfo info = new FileInfo(file.FullName);
            if (!info.Exists)
            {
                return false;
            }

            int oldFileCount = 0;
            int newFileCount = 0;

            lock (synchronizationLock)
            {
                oldFileCount = _entries.FileCount;

                var file1 = (FSFile)_entries.Find(info.FullName);
                if (file1 != null)
                {
                    if ((ReferenceEquals(file1, file)) && (!_fileQueue.Contains(file)) && (!Disabled))
                    {
                        _fileQueue.Enqueue(file);
                    }
                }

                newFileCount = _entries.FileCount;
            }

            if (oldFileCount != newFileCount)
            {
                OnPropertyChanged(_pcea_FileCount);
            }

            return true;
        }

        /// <summary>
        /// Ignores paths outside this root. RemoveAll also receives whether the path is the root
        /// folder itself. The error count is announced on every call, since removed entries may
        /// have carried errors. The result of RemoveAll is returned.
        /// </summary>
        protected bool removeEntry(string fullPathName)
        {
            if (!Contains(fullPathName)) return false;
            int oldFileCount = 0;
            int newFileCount = 0;
            bool res = false;

            lock (synchronizationLock)
            {
                oldFileCount = _entries.FileCount;
                var folder = _entries.Find(fullPathName) as FSFolder;
                res = _entries.RemoveAll(fullPathName, (this == folder));
                newFileCount = _entries.FileCount;
            }

            if (oldFileCount != newFileCount)
            {
                OnPropertyChanged(_pcea_FileCount);
            }
            NotifyErrorCountChanged();
            return res;
        }

        #endregion

        #region Overrides
        /// <summary>
        /// A change in existence also changes EnabledForProcessing, so both are raised.
        /// </summary>
        protected override void OnExistsChanged()
        {
            OnPropertyChanged(_pcea_Exists);
            OnPropertyChanged(_pcea_EnabledForProcessing);
        }

        /// <summary>
        /// Disabled feeds into EnabledForProcessing, so both notifications are raised together.
        /// </summary>
        internal void OnDisabledChanged()
        {
            OnPropertyChanged(_pcea_Disabled);
            OnPropertyChanged(_pcea_EnabledForProcessing);
        }

        #endregion

        #region IFSEListListener
        void IFSEListListener.OnEntryRemoved(IFSEntry fse)
        {
            ((IFSEntryHelper)fse).markAsDeleted();
        }
        #endregion

        #region Destructor
        /// <summary>
        /// The watcher is disposed first so a deleted folder stops receiving file system events,
        /// then the base marks the folder itself.
        /// </summary>
        public override void markAsDeleted()
        {
            this.DisposeSystemFileWatсher();
            base.markAsDeleted();
        }
        #endregion
        #endregion
    
        #region Private members
        /// <summary>
        /// Guards _entries, both queues, _currentStatus, _fileProcessingProgress and the cached
        /// queue sizes.
        /// </summary>
        private readonly object synchronizationLock;
        private readonly FSEList _entries;
        private readonly Queue<FSTask> _scanQueue;
        private readonly Queue<FSFile> _fileQueue;
        private readonly FolderSettings _settings;
        /// <summary>
        /// Extensions are compared after ToLower, so .SLINI and .Slm match these constants.
        /// </summary>
        private const string _sliniExt = ".slini";
        private const string _slmExt = ".slm";
        /// <summary>
        /// One processor instance, set by the static constructor, is shared by every
        /// ProcessingFolder.
        /// </summary>
        private static readonly IFileContentProcessorAudio _fileContentProcessor;
        private FileSystemWatcher _fileSystemWatcher;
        /// <summary>
        /// Set by RestartProcessing and cleared at the start of each scan and file loop. Both loops
        /// check it on every iteration.
        /// </summary>
        private bool _stopProcessing;
        #endregion

        #region PropertyChanged data
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The events are compared by reference to the shared static instance. Only
        /// FileSystemWatcher notifications pause the calling thread for 500 ms before the handlers
        /// run.
        /// </summary>
        private void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            if ((object)args == (object)_pcea_FileSystemWatcher)
            {
                Thread.Sleep(500);
            }

            if (PropertyChanged != null) PropertyChanged(this, args);
        }

        /// <summary>
        /// These argument objects are shared by all instances and reused for every notification
        /// instead of being allocated each time.
        /// </summary>
        private static readonly PropertyChangedEventArgs _pcea_Exists = new PropertyChangedEventArgs("Exists");
        private static readonly PropertyChangedEventArgs _pcea_FileCount = new PropertyChangedEventArgs("FileCount");
        private static readonly PropertyChangedEventArgs _pcea_ProcessingFileName = new PropertyChangedEventArgs("ProcessingFileName");
        private static readonly PropertyChangedEventArgs _pcea_ProcessedFileCount = new PropertyChangedEventArgs("ProcessedFileCount");
        private static readonly PropertyChangedEventArgs _pcea_ErrorFileCount = new PropertyChangedEventArgs(ErrorFileCountPropertyName);
        private static readonly PropertyChangedEventArgs _pcea_FileProcessingProgress = new PropertyChangedEventArgs("FileProcessingProgress");
        private static readonly PropertyChangedEventArgs _pcea_ScanQueueSize = new PropertyChangedEventArgs("ScanQueueSize");
        private static readonly PropertyChangedEventArgs _pcea_FileQueueSize = new PropertyChangedEventArgs("FileQueueSize");
        private static readonly PropertyChangedEventArgs _pcea_CurrentStatus = new PropertyChangedEventArgs("CurrentStatus");
        private static readonly PropertyChangedEventArgs _pcea_FileSystemWatcher = new PropertyChangedEventArgs("FileSystemWatcher");
        private static readonly PropertyChangedEventArgs _pcea_EnabledForProcessing = new PropertyChangedEventArgs("EnabledForProcessing");
        private static readonly PropertyChangedEventArgs _pcea_Disabled = new PropertyChangedEventArgs("Disabled");

        #endregion

        #region FolderScaner interface
        static ProcessingFolder()
        {
            _fileContentProcessor = SoundLevelNormalizer.Instance; 
        }
        
        /// <summary>
        /// Clears the entries and the file queue but leaves the scan queue alone. FileCount is
        /// announced without checking whether it changed.
        /// </summary>
        internal void _clearAll()
        {
            lock (synchronizationLock)
            {
                _entries.Clear();
                _fileQueue.Clear();
            }

            OnPropertyChanged(_pcea_FileCount);
            this.ProcessedFileCount = 0;
        }
        #endregion

        #region process scan task
        /// <summary>
        /// Marks the folder as Scanning, which stays until updateCountsAndState runs after the
        /// task. For the root task, the watcher is created or disposed to match existence and
        /// Disabled. A missing folder loses its entry and the scan ends. Each directory entry first
        /// waits up to millisecondsTimeout on stopEvent, which also paces the walk. Subfolders
        /// become tasks with the same mode, so force flags carry down. Files pass through the
        /// suitability, duplicate and processing checks into appendFile.
        /// </summary>
        internal void ExecuteScanTask(FSTask task, EventWaitHandle stopEvent, int millisecondsTimeout)
        {
            this.CurrentStatus = FolderProcessingStatus.Scanning;
            LogWriter logWriter = null;
            try
            {
                var logger = FolderScaner.Logger;
                logWriter = new LogWriter();

                bool exists = task.folder.Exists;

                if (ReferenceEquals(task.folder as ProcessingFolder, this))
                {
                    exists &= !Disabled;
                    if (exists)
                    {
                        this.CreateSystemFileWatсher();
                    }
                    else
                    {
                        this.DisposeSystemFileWatсher();
                    }
                }

                if (!exists)
                {
                    removeEntry(task.folder.FullName);
                    return;
                }

                var doublicatedVideoFiles = new List<String>();
                _stopProcessing = false;
                foreach (var fsEntry in task.folder.GetFileSystemInfos())
                {
                    // WaitOne returns false after the timeout, so with a 50 ms timeout, 200
                    // entries take at least 10 s. A signal or _stopProcessing ends the walk before
                    // the duplicate report.
                    if (stopEvent.WaitOne(millisecondsTimeout) || _stopProcessing) return;

                    if (fsEntry is DirectoryInfo)
                    {
                        if ((task.mode & FSTaskMode.Deep) != 0)
                        {
                            bool newEntry;
                            var folder = appendSubfolder(fsEntry.FullName, out newEntry);
                            this.EnqueueScanTask(new FSTask(folder, task.mode));
                        }
                    }
                    else
                    {
                        logWriter.sourceFileName = fsEntry.FullName;

                        try
                        {
                            // Exceptions thrown for one file are logged below and the walk goes on
                            // with the next entry.
                            if (_fileContentProcessor.IsFileSuitable(logWriter, fsEntry.FullName, fsEntry.Extension, logger, logWriter.sourceFileName, FolderScaner.Instance.NormalizeWAVWithoutAVI, false))
                            {
                                if (_fileContentProcessor.CheckFileDuplicate(logWriter, fsEntry.FullName, fsEntry.Extension, logger, logWriter.sourceFileName))
                                {
                                    doublicatedVideoFiles.Add(fsEntry.FullName);
                                }
                                else
                                {
                                    var forceProcessing = ForceProcessing.eFP_None;
                                    // When both force flags are set, ForceFileProcessing wins over
                                    // ForceFileProcessingOnError.
                                    if ((task.mode & FSTaskMode.ForceFileProcessing) != 0) forceProcessing = ForceProcessing.eFP_Force;
                                    else if ((task.mode & FSTaskMode.ForceFileProcessingOnError) != 0) forceProcessing = ForceProcessing.eFR_ForceError;

                                    var checkResult = _fileContentProcessor.CheckFileForProcessing(logWriter, fsEntry.FullName, logger, logWriter.sourceFileName,
                                        FolderScaner.Instance.CheckMediaFileSizeAndTime, forceProcessing, Settings.SoundNormalizationMode, Settings.CurrentLevel);

                                    this.appendFile(fsEntry.FullName, checkResult);
                                }

                            }
                        }
                        catch (Exception ex)
                        {
                            FolderScaner.Logger.WriteEntry(LogEventType.Error, "Error processing file:" + fsEntry.FullName, ex);
                        }
                    }
                }

                // Reached only when the walk finishes. A stopped or failed scan reports no
                // duplicates.
                this.ReportFileDuplicate(doublicatedVideoFiles);
            }
            catch (Exception ex)
            {
                FolderScaner.Logger.WriteEntry(LogEventType.Error, null, ex);
            }
            finally
            {
                if (logWriter != null)
                {
                    logWriter.Dispose();
                }
            }
        }

        /// <summary>
        /// Handlers are removed with new delegate instances, which works because delegates compare
        /// by target and method. The field is then cleared so CreateSystemFileWatсher can build a
        /// new watcher.
        /// </summary>
        private void DisposeSystemFileWatсher()
        {
            if (_fileSystemWatcher != null)
            {
                _fileSystemWatcher.Changed -= new FileSystemEventHandler(this._fileSystemWatcher_Changed);
                _fileSystemWatcher.Created -= new FileSystemEventHandler(this._fileSystemWatcher_Created);
                _fileSystemWatcher.Deleted -= new FileSystemEventHandler(this._fileSystemWatcher_Deleted);
                _fileSystemWatcher.Error -= new ErrorEventHandler(this._fileSystemWatcher_Error);
                _fileSystemWatcher.Renamed -= new RenamedEventHandler(this._fileSystemWatcher_Renamed);
                _fileSystemWatcher.Dispose();
                _fileSystemWatcher = null;
            }
        }

        /// <summary>
        /// Does nothing when a watcher already exists. It watches the root and includes
        /// subdirectories only when ScanDeep is set. Exceptions are swallowed, so a folder can end
        /// up without live watching and rely on scans alone.
        /// </summary>
        private void CreateSystemFileWatсher()
        {
            if (_fileSystemWatcher == null)
            {
                try
                {
                    _fileSystemWatcher = new FileSystemWatcher(this.FullName)
                    {
                        NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.Size | NotifyFilters.LastWrite | NotifyFilters.CreationTime,
                        IncludeSubdirectories = Settings.ScanDeep,
                    };
                    _fileSystemWatcher.Changed += new FileSystemEventHandler(this._fileSystemWatcher_Changed);
                    _fileSystemWatcher.Created += new FileSystemEventHandler(this._fileSystemWatcher_Created);
                    _fileSystemWatcher.Deleted += new FileSystemEventHandler(this._fileSystemWatcher_Deleted);
                    _fileSystemWatcher.Error += new ErrorEventHandler(this._fileSystemWatcher_Error);
                    _fileSystemWatcher.Renamed += new RenamedEventHandler(this._fileSystemWatcher_Renamed);
                    _fileSystemWatcher.EnableRaisingEvents = true;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Both lists group file paths together with their last report time, and they persist
        /// across scans for the life of the folder.
        /// </summary>
        private readonly List<DoublicateFile> _reportedDoublicateFiles = new List<DoublicateFile>();
        private readonly List<DoublicateFile> _reportedSLIndexFiles = new List<DoublicateFile>();

        /// <summary>
        /// Each duplicate path joins the group that already contains it, or starts a new group.
        /// Every group, not only those touched by this scan, is then logged if it was last reported
        /// more than 30 minutes ago. For example, a group logged at time t is skipped by scans at
        /// t+20 min and logged again by a scan after t+30 min.
        /// </summary>
        private void ReportFileDuplicate(List<String> doublicatedVideoFiles)
        {
            if (doublicatedVideoFiles == null) return;

            if (doublicatedVideoFiles.Count != 0)
            {
                foreach (var file in doublicatedVideoFiles)
                {
                    var df = _reportedDoublicateFiles.Find((df1) => df1.Contains(file));
                    if (df == null)
                    {
                        df = new DoublicateFile();
                        _reportedDoublicateFiles.Add(df);
                    }
                    df.Add(file);
                }

                var now = DateTime.Now;
                var InactivityInterval = new TimeSpan(0, 30, 0);
                foreach (var df in _reportedDoublicateFiles)
                {
                    if ((now - df.LastReportTime) > InactivityInterval)
                    {
                        var builder = new StringBuilder();

                        builder.AppendLine(FolderScaner.Substitute("DOUBLE_FILES"));
                        foreach (var f in df.FileList)
                        {
                            builder.AppendLine(f);
                        }

                        FolderScaner.Logger.WriteEntry(LogEventType.Error, builder.ToString(), null);
                        df.LastReportTime = now;
                    }
                }
            }
        }

        #endregion

        #region Counters

        #region Scan & file queue size properties
        /// <summary>
        /// Returns the size cached by updateCountsAndState, not the live queue count, so it lags
        /// until that method runs.
        /// </summary>
        public int ScanQueueSize 
        {
            get
            {
                lock (_scanQueue)
                {
                    return _scanQueueSize;
                }
            }
        }

        public int FileQueueSize 
        {
            get
            {
                lock (_fileQueue)
                {
                    return _fileQueueSize;
                }
            }
        }
        #endregion

        #region Private helpers
        private int _scanQueueSize;
        private int _fileQueueSize;

        internal void OnCompleteScanTask()
        {
            updateCountsAndState();
        }

        /// <summary>
        /// Snapshots both queue counts under the lock and raises size events after releasing it.
        /// </summary>
        private void updateCountsAndState()
        {
            var scanQueueChanged = false;
            var fileQueueChanged = false;

            lock (synchronizationLock)
            {
                int newScanQueueSize = _scanQueue.Count;
                if (newScanQueueSize != _scanQueueSize)
                {
                    _scanQueueSize = newScanQueueSize;
                    scanQueueChanged = true;
                }

                int newFileQueueSize = _fileQueue.Count;
                if (newFileQueueSize != _fileQueueSize)
                {
                    _fileQueueSize = newFileQueueSize;
                    fileQueueChanged = true;
                }
            }

            if (scanQueueChanged) { this.OnPropertyChanged(_pcea_ScanQueueSize); }
            if (fileQueueChanged) { this.OnPropertyChanged(_pcea_FileQueueSize); }

            // The status is recomputed when a queue size changed or a scan or file run has ended.
            // It is Idle when both queues are empty and Waiting otherwise.
            var currentStatus = this.CurrentStatus;
            // Status is left alone only when nothing changed and it is already Idle or Waiting.
            // For example, queues falling from 0/1 to 0/0 while Scanning give Idle, and 2/0 while
            // ProcessingFile gives Waiting.
            if ((scanQueueChanged | fileQueueChanged) == true
                || currentStatus == FolderProcessingStatus.Scanning
                || currentStatus == FolderProcessingStatus.ProcessingFile)
            {
                if ((_fileQueueSize + _scanQueueSize) == 0)
                {
                    this.CurrentStatus = FolderProcessingStatus.Idle;
                }
                else
                {
                    this.CurrentStatus = FolderProcessingStatus.Waiting;
                }
            }
        }

        #endregion
        #endregion

        #region Process File task
        /// <summary>
        /// fileInfo is the snapshot the caller took. If the file on disk differs from it, the file
        /// is requeued and processing is skipped. The need for processing is then checked again,
        /// and a file that no longer needs it only updates its Error flag. Otherwise the processor
        /// is started and polled until it finishes, a stop is requested, or a periodic recheck
        /// finds it no longer needed. Returns false only on a stop or when the owner has no
        /// settings. Errors are logged rather than returned.
        /// </summary>
        internal bool ProcessFile(FSFile file, FileInfo fileInfo, EventWaitHandle stopEvent, int nextScanStepTimeout)
        {
            var logger = FolderScaner.Logger;
            LogWriter logWriter = null;

            WriteLogMode logResult = WriteLogMode.None;

            var timeStamp = DateTime.Now;

            object processInfo = null;
            try
            {
                logWriter = new LogWriter();

                logWriter.sourceFileName = file.FullName; 

                var testInfo = new FileInfo(file.FullName);
                // Requeuing puts the file at the back of the queue, so a file that is still being
                // written is retried later instead of processed half-finished.
                if (checkFileModified(fileInfo, testInfo))
                {
                    lock (synchronizationLock)
                    {
                        _fileQueue.Enqueue(file);
                    }
                    logWriter.Discard();
                    return true;
                }

                var prevCheckResult = _fileContentProcessor.CheckFileForProcessing(logWriter, file.FullName, logger, logWriter.sourceFileName,
                                        FolderScaner.Instance.CheckMediaFileSizeAndTime, ForceProcessing.eFP_None, Settings.SoundNormalizationMode, Settings.CurrentLevel);

                if (prevCheckResult != NormalizationCheckResult.eNCR_Need)
                {
                    file.Error = (prevCheckResult == NormalizationCheckResult.eNCR_NoNeedOnError);
                    logWriter.Discard();
                    return true;
                }

                logWriter.Write("File: ");
                logWriter.WriteLine(file.Path.Value);

                this.CurrentStatus = FolderProcessingStatus.ProcessingFile;
                this.FileProcessingProgress = 0;
                this.ProcessingFileName = file.RelativePath;

                // When no settings are found, the method returns false before Start, and the
                // finally block still runs with processInfo null.
                var settings = file.Owner?.Settings;
                if (settings == null) return false;

                // The data rate limit is passed only when LimitDataRate is set, and 0 otherwise.
                processInfo = _fileContentProcessor.Start(logWriter, file.FullName, logger, logWriter.sourceFileName,
                    FolderScaner.Instance.CreateSLIniOnFail, settings.SoundNormalizationMode, settings.CurrentLevel, (settings.LimitDataRate) ? ((uint)settings.DataRateLimit) : 0);

                _stopProcessing = false;

                for (var i = 0; ; i++)
                {
                    // Each poll waits up to nextScanStepTimeout. A stop signal or _stopProcessing
                    // stops the processor and discards this file's log.
                    if (stopEvent.WaitOne(nextScanStepTimeout) || _stopProcessing)
                    {
                        _fileContentProcessor.Stop(logWriter, processInfo, logger, logWriter.sourceFileName);
                        logWriter.Discard();
                        return false;
                    }

                    Byte percentage;
                    String errorDescription;
                    try
                    {
                        if (!_fileContentProcessor.GetProgress(logWriter, processInfo, out percentage, out errorDescription, logger, logWriter.sourceFileName)) // percentage == 100
                        {
                            if (errorDescription != null) throw new Exception(errorDescription);
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // With CreateSLIniOnFail, a failure sets the file's default volume before
                        // the exception is rethrown to the handlers below.
                        if (FolderScaner.Instance.CreateSLIniOnFail)
                        {
                            _fileContentProcessor.SetDefaultVolume(logWriter, file.FullName, logger, logWriter.sourceFileName);
                        }

                        System.Diagnostics.Trace.WriteLine("----- error ------");
                        System.Diagnostics.Trace.WriteLine(ex);
                        throw;
                    }

                    this.FileProcessingProgress = percentage;

                    // The check runs at i = 49, 99 and so on, every 50 polls. With a 100 ms step
                    // timeout, that is about every 5 s plus the processor's own time.
                    if (((i + 1) % 50) == 0)
                    {
                        var curCheckResult = _fileContentProcessor.CheckFileForProcessing(logWriter, file.FullName, logger, logWriter.sourceFileName,
                                                FolderScaner.Instance.CheckMediaFileSizeAndTime, ForceProcessing.eFP_None, Settings.SoundNormalizationMode, Settings.CurrentLevel);

                        // Only eNCR_NoNeed ends the loop early. eNCR_NoNeedOnError keeps polling.
                        if (curCheckResult == NormalizationCheckResult.eNCR_NoNeed)
                        {
                            break;
                        }
                    }
                }

                _fileContentProcessor.Stop(logWriter, processInfo, logger, logWriter.sourceFileName);

                logWriter.LogEventType = LogEventType.Information;
                logWriter.WriteLine("Correct '.slini' detected.");

                return true;

            }
            catch (FileProcessingException ex)
            {
                if (logWriter != null)
                {
                    if ((ex.Message != "NOINDEX") && (ex.Message != "NOSOUND"))
                    {
                        file.Error = true;
                    }

                    if (ex.Message == "NOINDEX")
                    {
                        if (CheckIndexFileReport(file.FullName))
                        {
                            logWriter.Discard();
                            return true;
                        }
                    }

                    logWriter.LogEventType = LogEventType.Error;
                    logWriter.Exception = ex.InnerException;
                    logWriter.WriteLine(FolderScaner.Substitute(ex.Message));
                }
                else
                {
                    throw;
                }
            }
            catch (Exception ex)
            {
                if (logWriter != null)
                {
                    file.Error = true;
                    logWriter.LogEventType = LogEventType.Error;
                    logWriter.Exception = ex;
                    // An exception without a message is logged with its HRESULT as eight lowercase
                    // hex digits, for example 0x80004005 becomes "80004005".
                    logWriter.WriteLine(String.IsNullOrEmpty(ex.Message) ? ("File processing was interrupted by internal error. hr = 0x" + Marshal.GetHRForException(ex).ToString("x8")) : ex.Message);
                }
                else throw;
            }
            finally
            {
                // logResult is never changed in this method, so Close always receives
                // WriteLogMode.None here.
                _fileContentProcessor.Close(logWriter, processInfo, logResult, logger, logWriter.sourceFileName);
                var time = DateTime.Now - timeStamp;
                var strTime = time.ToString();
                var dot = strTime.IndexOf('.');
                // TimeSpan text is trimmed to two fraction digits, for example "00:01:05.1234567"
                // becomes "00:01:05.12".
                if (dot > 0)
                {
                    strTime = strTime.Remove(dot + 3);
                }
                logWriter.WriteLine(FolderScaner.Substitute("ElapsedTime") + ": " + strTime);

                this.FileProcessingProgress = null;
                this.ProcessingFileName = null;
                if (logWriter != null) logWriter.Dispose();
            }

            return true;
        }

        /// <summary>
        /// Returns true, meaning the log is suppressed, when the file's group was reported less
        /// than 30 minutes ago. Otherwise it stamps the current time and returns false so the
        /// message is logged. An empty name is always suppressed.
        /// </summary>
        private bool CheckIndexFileReport(string fullName)
        {
            if (String.IsNullOrEmpty(fullName)) return true;

            var df = _reportedSLIndexFiles.Find((df1) => df1.Contains(fullName));
            if (df == null)
            {
                df = new DoublicateFile();
                _reportedSLIndexFiles.Add(df);
            }
            df.Add(fullName);

            var result = false;
            var now = DateTime.Now;
            var InactivityInterval = new TimeSpan(0, 30, 0);
            if ((now - df.LastReportTime) < InactivityInterval)
            {
                result = true;
            }
            else
            {
                df.LastReportTime = now;
            }

            return result;
        }

        /// <summary>
        /// Any difference in length or attributes counts as a change, and so does a gap of more
        /// than 1 ms in any of the three timestamps. Last access time is included, so reading the
        /// file between the snapshot and this check also counts as modified.
        /// </summary>
        private static bool checkFileModified(FileInfo fileInfo, FileInfo testInfo)
        {
            if (fileInfo.Length != testInfo.Length) return true;
            if (Math.Abs((fileInfo.LastWriteTimeUtc - testInfo.LastWriteTimeUtc).TotalMilliseconds) > 1) return true;
            if (Math.Abs((fileInfo.CreationTimeUtc - testInfo.CreationTimeUtc).TotalMilliseconds) > 1) return true;
            if (Math.Abs((fileInfo.LastAccessTimeUtc - testInfo.LastAccessTimeUtc).TotalMilliseconds) > 1) return true;
            if (fileInfo.Attributes != testInfo.Attributes) return true;

            return false;
        }

        /// <summary>
        /// Clears the per-file progress display, then recomputes counts. Because the status is
        /// ProcessingFile, it is always recomputed to Idle or Waiting.
        /// </summary>
        internal void OnProcessFileComplete()
        {
            this.FileProcessingProgress = null;
            this.ProcessingFileName = null;
            this.updateCountsAndState();
        }
        #endregion
    }
}
