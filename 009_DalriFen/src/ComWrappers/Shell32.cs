/*
 * Wraps the Windows Shell automation object and its Folder result. BrowseForFolder goes through Do
 * and returns a Folder that Com_Folder can wrap to read its Title.
 */
using System;
using Shell32;
using DrateBex.ComWrappers;

namespace DalriFen.ComWrappers
{
    public class Com_Shell32 : ErrInfo
    {
        Shell Com;
        public Com_Shell32() : base("Shell32") { ECreate(() => Com = new Shell()); }
        public override object ComObject { get { return Com; } }

        public Folder BrowseForFolder(int Hwnd, string Title, int Options, object RootFolder)
        {
            var ret = (Folder)null;
            // BrowseForFolder is reached through a cast of the Shell object to IShellDispatch6.
            // The shell returns null when the dialog is cancelled, and ret also stays null if the
            // call does not assign it.
            Do(() => ret = ((IShellDispatch6)Com).BrowseForFolder(Hwnd, Title, Options, RootFolder), "BrowseForFolder");
            return ret;
        }
    }

    public class Com_Folder : ErrInfo
    {
        Folder Com;
        public Com_Folder(object obj) : base("Folder") { ECast(obj, () => Com = (Folder)obj); }
        public override object ComObject { get { return Com; } }

        public string Title
        {
            get
            {
                var ret = (string)null;
                Do(() => ret = Com.Title, "get_Title");
                return ret;
            }
        }
    }
}
