/*
 * Keeps file-system entries in a list sorted by FSPath.Compare of their full names, so lookups,
 * inserts and removals all go through List.BinarySearch. The class is its own comparer, which lets
 * a search by path string run without an entry object: the string is parked in _searchKey and a
 * null item stands for it. _fileCount tracks how many entries are FSFile and is adjusted on each
 * insert and removal. Only RemoveAll and Clear report removed entries to the listener; Remove does
 * not.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace BelleNex
{
    /// <summary>
    /// Receives each entry that RemoveAll or Clear has just taken out of the list.
    /// </summary>
    internal interface IFSEListListener
    {
        void OnEntryRemoved(IFSEntry entry);
    }

    internal sealed class FSEList : IComparer<IFSEntry>
    {
        private readonly IFSEListListener _listener;

        /// <summary>
        /// Number of FSFile entries in _list. Append raises it, and every removal path lowers it
        /// for files only.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _fileCount;

        /// <summary>
        /// Non-null only during binarySearch(string). Compare substitutes it for a null argument.
        /// </summary>
        private string _searchKey;

        /// <summary>
        /// Sorted ascending and free of duplicate full names, because Append throws on an existing
        /// name.
        /// </summary>
        private readonly List<IFSEntry> _list;

        internal FSEList(IFSEListListener listener)
        {
            if (listener == null) throw new ArgumentNullException(nameof(listener));
            _listener = listener;
            _list = new List<IFSEntry>(16);
        }

        public int Count => _list.Count;

        public int FileCount => _fileCount;

        private int binarySearch(IFSEntry fse)
        {
            return _list.BinarySearch(fse, this);
        }

        /// <summary>
        /// Returns the index if found, otherwise the bitwise complement of the insertion point. The
        /// finally block clears the key even if the comparison throws.
        /// </summary>
        private int binarySearch(string fullPathName)
        {
            try
            {
                _searchKey = fullPathName;
                return _list.BinarySearch(null, this);
            }
            finally
            {
                _searchKey = null;
            }
        }

        public bool Contains(string fullPathName)
        {
            var index = binarySearch(fullPathName);
            return index >= 0;
        }

        public IFSEntry Find(string fullPathName)
        {
            var index = binarySearch(fullPathName);
            return index < 0 ? null : _list[index];
        }

        public void Append(IFSEntry fse)
        {
            var index = binarySearch(fse);
            if (index >= 0)
            {
                throw new ArgumentException("В хранилище уже уже существует элемент с таким же полным именем.");
            }

            // A miss returns the complement of the insertion point. For example, -3 becomes 2,
            // which keeps the list sorted.
            _list.Insert(~index, fse);

            if (fse is FSFile)
            {
                ++_fileCount;
            }
        }

        private IFSEntry removeAt(int index)
        {
            var temp = _list[index];
            _list.RemoveAt(index);

            if (temp is FSFile)
            {
                --_fileCount;
            }

            return temp;
        }

        public bool Remove(IFSEntry fse)
        {
            var index = binarySearch(fse);
            if (index < 0)
            {
                return false;
            }

            _list.RemoveAt(index);

            if (fse is FSFile)
            {
                --_fileCount;
            }

            return true;
        }

        public IFSEntry Remove(string fullPathName)
        {
            var index = binarySearch(fullPathName);
            return index < 0 ? null : removeAt(index);
        }

        /// <summary>
        /// Returns false only when fullPathName is absent. For a folder it also removes every
        /// descendant, and with childsOnly the folder itself stays. A file entry is simply removed,
        /// or left alone with childsOnly.
        /// </summary>
        public bool RemoveAll(string fullPathName, bool childsOnly)
        {
            var index = binarySearch(fullPathName);
            if (index < 0)
            {
                return false;
            }

            var entry = _list[index];
            if (!childsOnly)
            {
                _list.RemoveAt(index);

                if (entry is FSFile)
                {
                    --_fileCount;
                }

                _listener.OnEntryRemoved(entry);
            }
            else
            {
                // The folder stays in place, so the descendant scan starts just after it.
                ++index;
            }

            if (entry is FSFolder)
            {
                var name = entry.FullName;
                var path = name + Path.DirectorySeparatorChar;
                // Walks forward from the folder's position and stops at the first name not
                // starting with the folder name, ignoring case. For folder C:\a, C:\ab\x is
                // skipped as a sibling, while C:\a\x is removed. After RemoveAt the next entry
                // shifts into index, so index is not advanced.
                while (index < _list.Count)
                {
                    entry = _list[index];
                    if (string.Compare(name, 0,
                                       entry.FullName, 0, name.Length,
                                       StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        break; //past all names sharing the folder prefix
                    }

                    if (string.Compare(path, 0,
                                       entry.FullName, 0, path.Length,
                                       StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        ++index; //sibling sharing the prefix, not child
                        continue;
                    }

                    _list.RemoveAt(index);

                    if (entry is FSFile)
                    {
                        --_fileCount;
                    }

                    _listener.OnEntryRemoved(entry);
                }

                return true;
            }

            return true;
        }

        #region IComparer<FSEntry>

        /// <summary>
        /// A null side means the string key, so BinarySearch(null, this) compares list items
        /// against _searchKey.
        /// </summary>
        public int Compare(IFSEntry x, IFSEntry y)
        {
            var sx = x != null ? x.FullName : _searchKey;
            var sy = y != null ? y.FullName : _searchKey;

            return FSPath.Compare(sx, sy);
        }

        #endregion

        internal void Clear()
        {
            int last;
            // Removes from the end so no RemoveAt shifts later elements, notifying the listener
            // for each entry.
            while ((last = _list.Count - 1) >= 0)
            {
                var entry = _list[last];
                _list.RemoveAt(last);
                _listener.OnEntryRemoved(entry);
            }

            _fileCount = 0;
        }

        internal int GetErrorCount()
        {
            var count = 0;
            foreach (var entry in _list)
            {
                var file = entry as FSFile;
                if (file != null)
                {
                    // Counts only FSFile entries whose Error flag is set. Folders never count.
                    count += file.Error != false ? 1 : 0;
                }
            }

            return count;
        }

        internal string[] GetErrorFileList()
        {
            // Same selection as GetErrorCount, returning the full names in list order.
            var errorEnumerable = from entry in _list where entry is FSFile && ((FSFile)entry).Error select entry.FullName;
            return errorEnumerable.ToArray();
        }
    }
}
