using System.Diagnostics;

namespace Common
{
    /// <summary>
    /// A path split into its parts: drive ("C:", "\\server\share" or a "Name:" prefix), directory
    /// part (up to and with the last separator), file name and extension. Both '\' and '/'
    /// separate.
    /// </summary>
    public class PathInfo
    {
        public readonly string Path;
        public readonly string DrivePart;
        public readonly string DirectoryPart;
        public readonly string FileName;

        public PathInfo(string path)
        {
            Path = path ?? "";
            int drive = 0;
            if (Path.Length >= 2 && IsDirectorySeparator(Path[0]) && IsDirectorySeparator(Path[1]))
            {
                // UNC: the server and the share make the drive
                drive = NextSeparator(Path, 2);
                drive = drive < 0 ? Path.Length : NextSeparator(Path, drive + 1);
                if (drive < 0)
                    drive = Path.Length;
            }
            else
            {
                int colon = Path.IndexOf(':');
                if (colon > 0 && NextSeparator(Path, 0) is int sep && (sep < 0 || colon < sep))
                    drive = colon + 1;
            }
            DrivePart = Path.Substring(0, drive);
            int last = drive;
            for (int i = drive; i < Path.Length; i++)
            {
                if (IsDirectorySeparator(Path[i]))
                    last = i + 1;
            }
            DirectoryPart = Path.Substring(drive, last - drive);
            FileName = Path.Substring(last);
        }

        private static int NextSeparator(string path, int start)
        {
            for (int i = start; i < path.Length; i++)
            {
                if (IsDirectorySeparator(path[i]))
                    return i;
            }
            return -1;
        }

        public static bool IsDirectorySeparator(char c)
        {
            return c == '\\' || c == '/';
        }

        // Drive and directory without the last separator
        public string Directory
        {
            get
            {
                string dir = DrivePart + DirectoryPart;
                return DirectoryPart.Length > 0 ? dir.Substring(0, dir.Length - 1) : dir;
            }
        }

        public bool IsPathRooted
        {
            get { return DirectoryPart.Length > 0 && IsDirectorySeparator(DirectoryPart[0]); }
        }

        // The extension with its dot, "" where the name has none
        public string Extension
        {
            get
            {
                int dot = FileName.LastIndexOf('.');
                return dot < 0 ? "" : FileName.Substring(dot);
            }
        }

        // The extension in lower case
        public string Ext
        {
            get { return Extension.ToLowerInvariant(); }
        }

        public string FileNameOnly
        {
            get { return FileName.Substring(0, FileName.Length - Extension.Length); }
        }

        // Cuts the last directory off a directory without its last separator
        public static void MakeParentDirectory(ref string directory)
        {
            var info = new PathInfo(directory);
            directory = info.Directory;
        }

        public static void OpenFolder(string folder)
        {
            Process.Start("explorer.exe", folder);
        }

        public static implicit operator PathInfo(string path)
        {
            return new PathInfo(path);
        }

        public override string ToString()
        {
            return Path;
        }
    }
}
