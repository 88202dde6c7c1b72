/*
 * Represents one file by its FileInfo and the ProcessingFolder that owns it. The path relative to
 * the owner is fixed at construction. Clearing the owner through markAsDeleted makes IsAlive
 * false, and changes to Error are reported to the owner.
 */
using System.Diagnostics;
using System.IO;

namespace BelleNex
{
    [DebuggerDisplay("Alive={IsAlive}, {FullName}")]
    internal sealed class FSFile : IFSEntry, @internal.@private.IFSEntryHelper
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ProcessingFolder _owner;

        private readonly FileInfo _fileInfo;
        private bool _error;

        /// <summary>
        /// Stays empty when no owner is given or the owner's FullName is null.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string _relativePath = string.Empty;

        internal FSFile(ProcessingFolder owner, FileInfo fileInfo)
        {
            _owner = owner;
            _fileInfo = fileInfo;
            var ownerFullName = Owner?.FullName;
            if (ownerFullName != null)
            {
                // Owner C:\root and file C:\root\sub\a.wav give ".\sub\a.wav". The file path must
                // be at least as long as the owner path.
                _relativePath = "." + _fileInfo.FullName.Substring(ownerFullName.Length);
            }
        }

        internal FSFile(ProcessingFolder owner, string fullPathName)
            : this(owner, new FileInfo(fullPathName))
        {
        }

        public ProcessingFolder Owner => _owner;

        public FSPath Path => FSPath.CreateFilePath(_fileInfo.FullName);

        public bool IsAlive => _owner != null;

        #region IFSEntryHelper interface

        public void markAsDeleted()
        {
            _owner = null;
        }

        #endregion IFSEntryHelper interface

        /// <summary>
        /// Queries the disk on every call. Nothing is cached.
        /// </summary>
        public bool Exists => File.Exists(_fileInfo.FullName);

        public string FullName => _fileInfo.FullName;

        public string RelativePath => _relativePath;

        public bool Error
        {
            get { return _error; }
            internal set
            {
                // Setting the same value does nothing, so the owner is notified only on a real
                // change.
                if (_error == value)
                {
                    return;
                }

                _error = value;
                Owner?.NotifyErrorCountChanged();
            }
        }

        public override string ToString()
        {
            // Shows just the file name, without its directory.
            return System.IO.Path.GetFileName(FullName);
        }
    }
}
