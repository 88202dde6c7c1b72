/*
 * ISylaFen lists servers and creates an ISylaFenFolder for a given MamInfo, and that folder
 * returns clips and playlists.
 */
using System;

namespace SylaFen
{
    public enum MamTypes : uint
    {
        Unknown = 0,
        ZenleLor = 1,
        Metus = 2,
    }

    public interface ISylaFenFolder
    {
        void ShowSettingsForm(IntPtr Owner);
        string Filter { get; set; }

        ClipCollection GetClips();
        PlayListCollection GetPlayLists();
        void Close();
    }

    public interface ISylaFen
    {
        ServerList GetMamList();
        ISylaFenFolder CreateFolder(MamInfo mi);
    }

    /// <summary>
    /// Values combine as bits, so New | Edited is 3; Normal is 0, so test it with equality, because
    /// HasFlag(Normal) is always true.
    /// </summary>
    [Flags]
    public enum MamRecordSatate
    {
        Normal = 0,
        New = 1,
        Edited = 2,
        Deleted = 4,
    }
}
