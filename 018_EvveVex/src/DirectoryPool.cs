using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace Common
{
    /// <summary>
    /// Shared, watched file lists of directories. A directory is read when it is first used and
    /// again after the system reports a change in it; each read counts up its LastUpdate, and
    /// Change tells the program (on the thread that first used the pool) which directory changed.
    /// </summary>
    public static class DirectoryPool
    {
        public static event Action<Directory> Change;
        public static event Action<string> Log;

        private static readonly Dictionary<string, Directory> Pool = new Dictionary<string, Directory>(StringComparer.OrdinalIgnoreCase);
        private static SynchronizationContext _context;

        public static Directory Get(string path)
        {
            lock (Pool)
            {
                if (_context == null)
                    _context = SynchronizationContext.Current;
                Directory dir;
                if (!Pool.TryGetValue(path, out dir))
                    Pool[path] = dir = new Directory(path);
                return dir;
            }
        }

        // Stops watching and forgets all directories
        public static void Close()
        {
            lock (Pool)
            {
                foreach (Directory dir in Pool.Values)
                    dir.Close();
                Pool.Clear();
            }
        }

        private static void Post(Action action)
        {
            if (_context == null)
                action();
            else
                _context.Post(state => action(), null);
        }

        public class Directory
        {
            public readonly string Path;
            private FileSystemWatcher _watcher;
            private volatile bool _changed = true;
            private int _lastUpdate;
            private string _error;
            private FileList _files = new FileList(new List<File>());

            internal Directory(string path)
            {
                Path = path;
            }

            private void Refresh()
            {
                lock (this)
                {
                    if (!_changed && _error == null)
                        return;
                    _changed = false;
                    try
                    {
                        var dir = new DirectoryInfo(Path);
                        _files = new FileList(dir.GetFiles().Select(f => new File(f)).OrderBy(f => f).ToList());
                        if (_error != null)
                            Log?.Invoke("Directory " + Path + " connected");
                        _error = null;
                        Watch();
                    }
                    catch (Exception e)
                    {
                        // Tried again on each use; counted as a change only when it starts
                        if (_error != null)
                            return;
                        Log?.Invoke("Directory " + Path + ": " + e.Message);
                        _error = e.Message;
                        _files = new FileList(new List<File>());
                    }
                    _lastUpdate++;
                }
            }

            private void Watch()
            {
                if (_watcher != null)
                    return;
                _watcher = new FileSystemWatcher(Path) { IncludeSubdirectories = false };
                FileSystemEventHandler changed = (sender, e) => Changed();
                _watcher.Changed += changed;
                _watcher.Created += changed;
                _watcher.Deleted += changed;
                _watcher.Renamed += (sender, e) => Changed();
                _watcher.Error += (sender, e) => Changed();
                _watcher.EnableRaisingEvents = true;
            }

            private void Changed()
            {
                bool first = !_changed;
                _changed = true;
                if (first)
                    Post(() => Change?.Invoke(this));
            }

            internal void Close()
            {
                if (_watcher != null)
                    _watcher.Dispose();
                _watcher = null;
            }

            // Counts the reads of the directory
            public int LastUpdate
            {
                get
                {
                    Refresh();
                    return _lastUpdate;
                }
            }

            public FileList Files
            {
                get
                {
                    Refresh();
                    return _files;
                }
            }

            public bool IsError
            {
                get
                {
                    Refresh();
                    return _error != null;
                }
            }

            public bool IsValid
            {
                get { return !IsError; }
            }

            public string ErrorText
            {
                get
                {
                    Refresh();
                    return _error;
                }
            }

            // True where the info is of this directory
            public bool CheckUse(object info)
            {
                return info == this;
            }
        }

        /// <summary>
        /// A file of a directory's list, ordered by name without case.
        /// </summary>
        public class File : IComparable<File>
        {
            public readonly FileInfo Info;

            public File(FileInfo info)
            {
                Info = info;
            }

            public string NameWithExt
            {
                get { return Info.Name; }
            }

            public string NameOnly
            {
                get { return System.IO.Path.GetFileNameWithoutExtension(Info.Name); }
            }

            public int CompareTo(File other)
            {
                return string.Compare(NameWithExt, other.NameWithExt, StringComparison.OrdinalIgnoreCase);
            }

            // The same file, as it was when listed
            internal bool Same(File other)
            {
                return CompareTo(other) == 0 && Info.Length == other.Info.Length && Info.LastWriteTimeUtc == other.Info.LastWriteTimeUtc;
            }
        }

        public class FileList
        {
            private readonly List<File> _files;

            internal FileList(List<File> files)
            {
                _files = files;
            }

            public File Find(string name)
            {
                return _files.FirstOrDefault(f => string.Equals(f.NameWithExt, name, StringComparison.OrdinalIgnoreCase));
            }

            // Files matching any of the patterns, such as "*.avi;*.mov"; all for an empty filter
            public IEnumerable<File> GetFiles(string filter)
            {
                if (string.IsNullOrEmpty(filter))
                    return _files;
                var patterns = filter.Split(';').Where(p => p.Trim().Length > 0)
                    .Select(p => new Regex("^" + Regex.Escape(p.Trim()).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase))
                    .ToList();
                return _files.Where(f => patterns.Any(p => p.IsMatch(f.NameWithExt)));
            }

            // Files that go with a main file, matching the filter, without the main file
            public IEnumerable<File> GetSatellites(File main, string filter)
            {
                return GetFiles(filter).Where(f => main == null || f.CompareTo(main) != 0);
            }

            // The first file with the name before its extension
            public File GetFileNamesake(string nameOnly)
            {
                return _files.FirstOrDefault(f => string.Equals(f.NameOnly, nameOnly, StringComparison.OrdinalIgnoreCase));
            }

            // Files with the same name before the extension, with or without the file itself
            public IEnumerable<File> GetNamesakes(File file, bool self)
            {
                return _files.Where(f => string.Equals(f.NameOnly, file.NameOnly, StringComparison.OrdinalIgnoreCase)
                    && (self || f.CompareTo(file) != 0));
            }
        }
    }

    /// <summary>
    /// The pool directory of a path, kept by a user of its files.
    /// </summary>
    public struct DirectoryPoolInfo
    {
        public DirectoryPool.Directory Info;

        // Takes the directory of the path from the pool; true where it can be read
        public bool IsConnected(PathInfo path)
        {
            string dir = path.Directory;
            if (Info == null || !string.Equals(Info.Path, dir, StringComparison.OrdinalIgnoreCase))
                Info = DirectoryPool.Get(dir);
            return Info.IsValid;
        }

        public DirectoryPool.FileList Files
        {
            get { return Info.Files; }
        }
    }

    /// <summary>
    /// One file of a pool directory, by name, as it was when last read.
    /// </summary>
    public struct FilePoolInfo
    {
        public string Name;
        public DirectoryPool.File Info;
        // The directory's LastUpdate when the file was read; 0 where it was not
        public int LastUpdate;

        public bool Exist
        {
            get { return Info != null; }
        }

        public FileInfo FileInfo
        {
            get { return Info == null ? null : Info.Info; }
        }

        public void SetFile(string name)
        {
            Name = name;
            Info = null;
            LastUpdate = 0;
        }

        public void SetInfo(DirectoryPool.File file)
        {
            Name = file.NameWithExt;
            Info = file;
        }

        public string FullName(ref DirectoryPoolInfo dir)
        {
            return System.IO.Path.Combine(dir.Info.Path, Name);
        }

        public void GetInfo(ref DirectoryPoolInfo dir)
        {
            Info = dir.Files.Find(Name);
            LastUpdate = dir.Info.LastUpdate;
        }

        // True, with the reason ("+name" made, "-name" gone, "*name" changed), where the file
        // differs from when it was read
        public bool IsChangedWhy(ref DirectoryPoolInfo dir, ref string why)
        {
            if (LastUpdate != 0 && LastUpdate == dir.Info.LastUpdate)
                return false;
            DirectoryPool.File now = dir.Files.Find(Name);
            if (now == null && Info == null)
            {
                LastUpdate = dir.Info.LastUpdate;
                return false;
            }
            if (now == null || Info == null)
            {
                why = (now == null ? "-" : "+") + Name;
                return true;
            }
            if (!now.Same(Info))
            {
                why = "*" + Name;
                return true;
            }
            LastUpdate = dir.Info.LastUpdate;
            return false;
        }
    }
}
