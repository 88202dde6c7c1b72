/*
 * COM interface based on IUnknown, with one method that takes five 32-bit ints;
 * IShowAboutDlgDispatch.ShowAboutDlg2 takes the first two as Int64.
 */
using System;
using System.Runtime.InteropServices;

namespace SLAbout
{
	/// <summary>
	/// Definition interface class of SLAbout module dispatch interface.
	/// </summary>
	[Guid("8D578F9B-D703-4377-A3B3-A59CC0991AC7")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible)]
    public interface IShowAboutDlg
	{
        /// <summary>
        /// The DispId is fixed for dispatch callers, while early-bound calls rely on this being the
        /// interface's only method.
        /// </summary>
        [DispId(0x60010000)]
        void ShowAboutDlg([In] int lParentHwnd, [In] int lModuleHandle, [In] int lIconID, [In] int lUserLicenseRequire, [In] int lLocale);
	}
}
