/*
 * Wraps the SylaFen COM server and its folder interface. GetMamList lists servers, CreateFolder
 * opens a folder for a MamInfo, and Com_ISylaFenFolder wraps that folder to filter it and read its
 * clips and playlists. Each call runs through Do with its name as context.
 */
using System;
using DrateBex.ComWrappers;
using SylaFen;

namespace DalriFen.ComWrappers
{
    class Com_SylaFen : ErrInfo
    {
        /// <summary>
        /// global:: is needed because SylaFen names both the imported namespace and the class
        /// inside it.
        /// </summary>
        global::SylaFen.SylaFen Com;
        public Com_SylaFen() : base("SylaFen") { ECreate(() => Com = new global::SylaFen.SylaFen()); }
        public override object ComObject { get { return Com; } }
 
        public ISylaFenFolder CreateFolder(MamInfo mi)
        {
            var ret = (ISylaFenFolder)null;
            // mi.MamName is read before Do runs, so mi must not be null.
            Do(() => ret = Com.CreateFolder(mi), "CreateFolder", mi.MamName);
            return ret;
        }

        public ServerList GetMamList()
        {
            var ret = (ServerList)null;
            Do(() => ret = Com.GetMamList(), "GetMamList");
            return ret;
        }
    }

    class Com_ISylaFenFolder : ErrInfo
    {
        ISylaFenFolder Com;
        public Com_ISylaFenFolder(object obj) : base("ISylaFenFolder") { ECast(obj, () => Com = (ISylaFenFolder)obj); }
        public override object ComObject { get { return Com; } }

        public string Filter
        {
            get
            {
                var ret = (string)null;
                Do(() => ret = Com.Filter, "get_Filter");
                return ret;
            }
            // The setter passes only its own name to Do as context, not the new filter value.
            set { Do(() => Com.Filter = value, "set_Filter"); }
        }

        public void Close()
        {
            Do(() => Com.Close(), "Close");
        }

        public ClipCollection GetClips()
        {
            var col = (ClipCollection)null;
            Do(() => col = Com.GetClips(), "GetClips");
            return col;
        }

        public PlayListCollection GetPlayLists()
        {
            var col = (PlayListCollection)null;
            Do(() => col = Com.GetPlayLists(), "GetPlayLists");
            return col;
        }

        public void ShowSettingsForm(IntPtr Owner)
        {
            Do(() => Com.ShowSettingsForm(Owner), "ShowSettingsForm");
        }
    }
}
