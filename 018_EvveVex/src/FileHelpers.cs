using System.IO;
using System.Runtime.InteropServices;

namespace Common
{
    /// <summary>
    /// Whole-file reads and writes that hold the file locked, so no other writer mixes in.
    /// </summary>
    public static class LockedFile
    {
        public static byte[] ReadAllBytes(string file)
        {
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                var data = new byte[stream.Length];
                int read = 0;
                while (read < data.Length)
                    read += stream.Read(data, read, data.Length - read);
                return data;
            }
        }

        public static void WriteAllBytes(string file, byte[] data)
        {
            using (var stream = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.None))
                stream.Write(data, 0, data.Length);
        }
    }

    /// <summary>
    /// Free and total bytes of the drive that holds a folder; Valid is false where it can't be read.
    /// </summary>
    public class DiskFreeSpace
    {
        public readonly bool Valid;
        public readonly long Available;
        public readonly long Total;

        public DiskFreeSpace(string folder)
        {
            try
            {
                var drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(folder)));
                Available = drive.AvailableFreeSpace;
                Total = drive.TotalSize;
                Valid = true;
            }
            catch (System.Exception)
            {
                Valid = false;
            }
        }
    }

    public static class HRESULT_ToString
    {
        public static string HRESULT_String(int hr)
        {
            var e = Marshal.GetExceptionForHR(hr);
            return e == null ? "" : e.Message;
        }

        public static string HRESULT_String(uint hr)
        {
            return HRESULT_String(unchecked((int)hr));
        }
    }

    /// <summary>
    /// Native declarations of the project; its callers name it only in an alias.
    /// </summary>
    public static class NativProject
    {
    }
}
