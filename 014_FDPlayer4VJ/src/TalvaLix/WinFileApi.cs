/*
 * Declares kernel32 file functions for opening, closing, seeking, truncating and sizing files
 * through raw handles. Enums alongside them supply the access, sharing, creation, attribute and
 * seek-origin arguments.
 */
using System;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace TalvaLix
{
    public class WinFileApi
    {
        /// <summary>
        /// SetLastError lets the Win32 error code be read with Marshal.GetLastWin32Error after a
        /// failed call; CreateFile signals failure by returning INVALID_HANDLE_VALUE.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr CreateFile(string lpFileName, Access dwAccess, Share dwShare, IntPtr lpSecurityAttributes, Creation dwCreation, FlagsAndAttributes dwFlagsAndAttributes, IntPtr hTemplateFile);

        /// <summary>
        /// Each handle obtained from CreateFile must be released with CloseHandle.
        /// </summary>
        [DllImport("kernel32", SetLastError = true)]
        public static extern int CloseHandle(IntPtr hObject);

        /// <summary>
        /// Moves the file pointer by a signed distance from the chosen Origin; passing IntPtr.Zero
        /// for the high part limits the move to a 32-bit distance.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern uint SetFilePointer(IntPtr hFile, int cbDistanceToMove, IntPtr pDistanceToMoveHigh, Origin fMoveMethod);

        /// <summary>
        /// Truncates or extends the file to the current file pointer position, so the pointer is
        /// placed with SetFilePointer first.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool SetEndOfFile(IntPtr hFile);

        /// <summary>
        /// Returns the low 32 bits of the size, and writes the high 32 bits through the second
        /// argument when it is not IntPtr.Zero.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern uint GetFileSize(IntPtr hFile, IntPtr pFileSizeHigh);


        public readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);
        public readonly IntPtr INVALID_SET_FILE_POINTER = new IntPtr(-1);

        [Flags]
        public enum Access : uint
        {
            GENERIC_READ = 0x80000000,
            GENERIC_WRITE = 0x40000000
        }

        /// <summary>
        /// Values start at 1 and follow in declaration order, so OPEN_EXISTING is 3.
        /// </summary>
        public enum Creation : uint
        {
            CREATE_NEW = 1,
            CREATE_ALWAYS,
            OPEN_EXISTING,
            OPEN_ALWAYS,
            TRUNCATE_EXSTING,
        }

        /// <summary>
        /// Attribute and flag bits may be OR-ed together into one argument.
        /// </summary>
        [Flags]
        public enum FlagsAndAttributes : uint
        {
            FILE_ATTRIBUTES_ARCHIVE = 0x00000020,
            FILE_ATTRIBUTE_HIDDEN = 0x00000002,
            FILE_ATTRIBUTE_NORMAL = 0x00000080,
            FILE_ATTRIBUTE_OFFLINE = 0x00001000,
            FILE_ATTRIBUTE_READONLY = 0x00000001,
            FILE_ATTRIBUTE_SYSTEM = 0x00000004,
            FILE_ATTRIBUTE_TEMPORARY = 0x00000100,
            FILE_FLAG_WRITE_THROUGH = 0x80000000,
            FILE_FLAG_OVERLAPPED = 0x40000000,
            FILE_FLAG_NO_BUFFERING = 0x20000000,
            FILE_FLAG_RANDOM_ACCESS = 0x10000000,
            FILE_FLAG_SEQUENTIAL_SCAN = 0x08000000,
            FILE_FLAG_DELETE_ON = 0x04000000,
            FILE_FLAG_POSIX_SEMANTICS = 0x01000000,
            FILE_FLAG_OPEN_REPARSE_POINT = 0x00200000,
            FILE_FLAG_OPEN_NO_CALL = 0x00100000
        }

        public enum Origin : uint
        {
            FILE_BEGIN = 0,
            FILE_CURRENT = 1,
            FILE_END = 2
        }

        /// <summary>
        /// Share flags combine, so FILE_SHARE_READ | FILE_SHARE_WRITE is 3, while FILE_SHARE_NONE
        /// asks for exclusive access.
        /// </summary>
        [Flags]
        public enum Share : uint
        {
            FILE_SHARE_NONE = 0,
            FILE_SHARE_READ = 1,
            FILE_SHARE_WRITE = 2,
            FILE_SHARE_DELETE = 4
        }
    }
}
