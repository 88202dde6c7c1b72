/*
 * Reports whether a directory has changed since the previous poll. Check reduces the path to its
 * directory. When no watcher exists or the directory differs, it replaces the FileSystemWatcher
 * and returns true. Otherwise it returns true only if the event handlers have raised ChangeCount
 * since the last Check, which then copies ChangeCount into CheckCount.
 */
namespace DalriFen
{
    using System.IO;
    using Common;

    public class FolderWatcher
    {
        private string Path;
        private FileSystemWatcher Watcher;
        private long ChangeCount;
        private long CheckCount;

        public FolderWatcher()
        {
        }

        public void Close()
        {
            if (Watcher != null)
            {
                Watcher.Dispose();
                Watcher = null;
            }
        }

        public bool Check(string path)
        {
            path = new PathInfo(path).Directory;
            if (Watcher == null || Path != path)
            {
                Close();
                Path = path;
                try
                {
                    Watcher = new FileSystemWatcher(Path);
                    Watcher.Changed+= Watcher_Changed;
                    Watcher.Created+= Watcher_Changed;
                    Watcher.Deleted+= Watcher_Changed;
                    Watcher.Renamed+= Watcher_Renamed;
                    Watcher.EnableRaisingEvents = true;
                }
                catch
                {
                }
                // If the FileSystemWatcher constructor throws, Watcher stays null, so the next
                // Check builds it again and again returns true.
                CheckCount = ChangeCount;
                return true;
            }
            if (CheckCount == ChangeCount)
                return false;
            CheckCount = ChangeCount;
            return true;
        }

        private void Watcher_Renamed(object sender, RenamedEventArgs e)
        {
            ChangeCount++;
        }

        private void Watcher_Changed(object sender, FileSystemEventArgs e)
        {
            ChangeCount ++;
        }
    }
}
