/*
 * Represents a directory and its owning ProcessingFolder, and answers containment questions
 * through FSPath.IsChildOf. The Exists property also acts as a change detector: it remembers the
 * last seen state in bit 0 of _status and calls the virtual OnExistsChanged when the disk state
 * differs. Refresh and GetFileSystemInfos lock the same DirectoryInfo, so they never overlap on
 * one instance. markAsDeleted clears the owner, which makes IsAlive false.
 */
using System.Diagnostics;
using System.IO;
using @internal.@private;

namespace BelleNex
{
    [DebuggerDisplay("Alive={IsAlive}, {FullName}")]
    public class FSFolder : IFSEntry, IFSEntryHelper
    {
        private ProcessingFolder _owner;
        private readonly DirectoryInfo _directoryInfo;
        /// <summary>
        /// Bit 0 holds the existence state last reported by Exists. It starts as 0 (not existing).
        /// </summary>
        private int _status;

        public FSFolder(ProcessingFolder owner, DirectoryInfo directoryInfo)
        {
            // A null owner makes the folder its own owner. The cast then throws
            // InvalidCastException unless this instance is a ProcessingFolder.
            _owner = owner ?? (ProcessingFolder)this;
            _directoryInfo = directoryInfo;
        }

        public FSFolder(ProcessingFolder owner, string fullPathName)
            : this(owner, new DirectoryInfo(FSPath.CreateFolderPath(fullPathName).Value))
        {
        }

        public ProcessingFolder Owner => _owner;

        internal virtual FolderProcessingMode ProcessingMode => _owner.ProcessingMode;

        public FSPath Path => FSPath.CreateFolderPath(_directoryInfo.FullName);

        public bool IsAlive => _owner != null;

        public virtual void markAsDeleted()
        {
            _owner = null;
        }

        public bool Exists
        {
            get
            {
                var currentState = (_status & 1) != 0;
                var newState = Directory.Exists(_directoryInfo.FullName);
                // Because the cached bit starts at 0, the first read of an existing directory
                // fires OnExistsChanged.
                if (currentState != newState)
                {
                    if (newState)
                        _status |= 1;
                    else
                        _status &= ~1;
                    OnExistsChanged();
                }
                return newState;
            }
        }

        protected virtual void OnExistsChanged()
        {
        }

        public string FullName => _directoryInfo.FullName;

        public bool Contains(string fullName)
        {
            // True when fullName lies under this folder, as FSPath.IsChildOf decides.
            return FSPath.Create(fullName).IsChildOf(Path);
        }

        public bool Contains(FileInfo fileInfo)
        {
            return FSPath.CreateFilePath(fileInfo.FullName).IsChildOf(Path);
        }

        public bool Contains(DirectoryInfo di)
        {
            return FSPath.CreateFolderPath(di.FullName).IsChildOf(Path);
        }

        public void Refresh()
        {
            lock (_directoryInfo)
            {
                _directoryInfo.Refresh();
            }
        }

        internal FileSystemInfo[] GetFileSystemInfos()
        {
            lock (_directoryInfo)
            {
                try
                {
                    return _directoryInfo.GetFileSystemInfos();
                }
                catch
                {
                    // Any exception from the enumeration yields an empty array instead.
                    return new FileSystemInfo[0];
                }
            }
        }
    }
}
