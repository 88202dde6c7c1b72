/*
 * Interop declarations for an about box: kernel32 and user32 imports with style and window
 * constants, an enumeration of numbered information slots, and four COM interfaces. These
 * interfaces add extra text, set strings by index and show the dialog through a dual interface.
 * Nothing in this file calls them; they only give the signatures and identities that P/Invoke and
 * COM must match.
 */
using System;
using System.Runtime.InteropServices;

namespace SLAbout
{
    internal static class Win32
    {
        #region kernel32
        /// <summary>
        /// Returns IntPtr.Zero on failure. A non-zero module is released with FreeLibrary, which
        /// returns zero on failure.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "LoadLibrary")]
        public static extern IntPtr LoadLibrary(System.String lpLibFileName);

        [DllImport("kernel32", EntryPoint = "FreeLibrary")]
        public static extern int FreeLibrary(IntPtr hLibModule);
        #endregion // kernel32

        #region user32

        public const int GWL_STYLE = (-16);            // sets a new window style

        public const int WS_CHILD = 0x40000000;       // child window
        public const int WS_CHILDWINDOW = 0x40000000; // same as WS_CHILD

        public const int GW_OWNER = 4;

        /// <summary>
        /// Returns the 32-bit window value; with GWL_STYLE, a child window is recognized by (style
        /// &amp; WS_CHILD) != 0.
        /// </summary>
        [DllImport("user32", EntryPoint = "GetWindowLong")]
        public static extern int GetWindowLong(IntPtr hwnd, int nIndex);

        [DllImport("user32", EntryPoint = "GetParent")]
        public static extern IntPtr GetParent(IntPtr hwnd);

        /// <summary>
        /// With GW_OWNER, returns the owner window, or IntPtr.Zero when there is none.
        /// </summary>
        [DllImport("user32", EntryPoint = "GetWindow")]
        public static extern IntPtr GetWindow(IntPtr hwnd, int wCmd);

        #endregion // user32
    }

    /// <summary>
    /// Values are set explicitly from 0 to 8, so they stay the same if members are reordered.
    /// </summary>
    public enum eSLAboutInfoType : int
    {
        eSLAInfoAboutDlgTitle = 0,
        eSLAInfoProgramName = 1,
        eSLAInfoVersionNum = 2,
        eSLAInfoProgramDescr = 3,
        eSLAInfoCopyrightStr = 4,
        eSLAInfoCopyrightCompany = 5,
        eSLAInfoRegisteredTo = 6,
        eSLAInfoProductsList = 7,
        eSLAInfoSoftwareTitle = 8
    }

    [Guid("424ED810-EE03-4BC1-8058-E882B1C6E330")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible)]
    public interface ISLAboutAddInfo
    {
        void SetAddInfo([MarshalAs(UnmanagedType.BStr)] string bstrAddInfo, [MarshalAs(UnmanagedType.BStr)] string bstrButton, [MarshalAs(UnmanagedType.BStr)] string bstrCaption);
    }

    [Guid("E3608DE0-A4FC-4B80-B7DE-FF1E84885DA6")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible)]
    public interface ISLAboutSetString
    {
        void SetString(int lIndex, [MarshalAs(UnmanagedType.BStr)] string bstrString);
    }

    /// <summary>
    /// Definition interface class of SLAbout module dispatch interface.
    /// </summary>
    [GuidAttribute("D09CB827-1A1F-46E1-BDFE-92BD8D96D8E1")]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface IShowAboutDlgDispatch
    {
        /// <summary>
        /// Takes the first two values as Int64, where IShowAboutDlg.ShowAboutDlg takes 32-bit ints.
        /// The interface is dual, so it can be called early-bound or through IDispatch with DispId
        /// 1.
        /// </summary>
        [DispId(1)]
        void ShowAboutDlg2(Int64 lParentHwnd, Int64 lModuleHandle, int lIconID, int lUserLicenseRequire, int lLocale);
    }
}
