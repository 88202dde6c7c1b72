using System.IO;

namespace ZenleLor.Common
{
    /// <summary>
    /// Free space of the disk that holds a root folder.
    /// </summary>
    public class DiskInfo
    {
        private readonly DriveInfo m_drive;

        public DiskInfo(string root)
        {
            m_drive = new DriveInfo(root);
        }

        /// <summary>
        /// Free bytes on the whole disk.
        /// </summary>
        public long TotalFreeBytes
        {
            get { return m_drive.TotalFreeSpace; }
        }
    }
}
