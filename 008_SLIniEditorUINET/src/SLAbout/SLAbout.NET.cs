/*
 * Declares COM interfaces for setting text on and showing an about dialog, an enum of its text
 * kinds, and Win32 imports for loading modules and querying windows.
 */
namespace SLAbout
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;

    [Guid("424ED810-EE03-4BC1-8058-E882B1C6E330"), TypeLibType(TypeLibTypeFlags.FNonExtensible), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISLAboutAddInfo
    {
        void SetAddInfo(string bstrAddInfo, string bstrButton, string bstrCaption);
    }

    [Guid("e3608de0-a4fc-4b80-b7de-ff1e84885da6"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FNonExtensible)]
    public interface ISLAboutSetString
    {
        void SetString(int lIndex, string bstrString);
    }

    [Guid("8D578F9B-D703-4377-A3B3-A59CC0991AC7"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible)]
    public interface IShowAboutDlg
    {
        /// <summary>
        /// Window and module handles pass here as 32-bit ints. ShowAboutDlg2 takes them as 64-bit
        /// longs, so a handle from a 64-bit process fits there without truncation.
        /// </summary>
        [DispId(0x60010000)]
        void ShowAboutDlg(int lParentHwnd, int lModuleHandle, int lIconID, int lUserLicenseRequire, int lLocale);
    }

    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible), Guid("D09CB827-1A1F-46E1-BDFE-92BD8D96D8E1"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IShowAboutDlgDispatch
    {
        [DispId(1)]
        void ShowAboutDlg2(long lParentHwnd, long lModuleHandle, int lIconID, int lUserLicenseRequire, int lLocale);
    }

    public enum eSLAboutInfoType
    {
        /// <summary>
        /// Members take implicit values 0 through 8 in declaration order, so reordering them
        /// changes the values.
        /// </summary>
        eSLAInfoAboutDlgTitle,
        eSLAInfoProgramName,
        eSLAInfoVersionNum,
        eSLAInfoProgramDescr,
        eSLAInfoCopyrightStr,
        eSLAInfoCopyrightCompany,
        eSLAInfoRegisteredTo,
        eSLAInfoProductsList,
        eSLAInfoSoftwareTitle
    }

    internal static class Win32
    {
        /// <summary>
        /// GetWindow with GW_OWNER returns the owner window. GetWindowLong with GWL_STYLE returns
        /// the style bits; masking them with WS_CHILD, the same bit as WS_CHILDWINDOW, tells
        /// whether a window is a child.
        /// </summary>
        public const int GW_OWNER = 4;
        public const int GWL_STYLE = -16;
        public const int WS_CHILD = 0x40000000;
        public const int WS_CHILDWINDOW = 0x40000000;

        [DllImport("kernel32", EntryPoint = "FreeLibrary")]
        public static extern int FreeLibrary(IntPtr hLibModule);
        [DllImport("user32", EntryPoint="GetParent")]
        public static extern IntPtr GetParent(IntPtr hwnd);
        [DllImport("user32", EntryPoint="GetWindow")]
        public static extern IntPtr GetWindow(IntPtr hwnd, int wCmd);
        [DllImport("user32", EntryPoint="GetWindowLong")]
        public static extern int GetWindowLong(IntPtr hwnd, int nIndex);
        /// <summary>
        /// The path marshals as ANSI by default, so the call resolves to LoadLibraryA. A zero
        /// handle means failure, and each successful load is balanced by a FreeLibrary call.
        /// </summary>
        [DllImport("kernel32", EntryPoint="LoadLibrary")]
        public static extern IntPtr LoadLibrary(string lpLibFileName);
    }
}
