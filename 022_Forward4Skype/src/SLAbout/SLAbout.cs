/*
 * Declares COM interfaces for showing an about dialog and for filling it with strings and extra
 * information, plus an enumeration of about-info kinds.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SLAbout
{
	[Guid("8D578F9B-D703-4377-A3B3-A59CC0991AC7")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible)]
	public interface IShowAboutDlg
	{
		/// <summary>
		/// The explicit DispId fixes the dispatch identifier under which this member is invoked.
		/// </summary>
		[DispId(1610678272)]
		void ShowAboutDlg(int lParentHwnd, int lModuleHandle, int lIconID, int lUserLicenseRequire, int lLocale);
	}

	[Guid("D09CB827-1A1F-46E1-BDFE-92BD8D96D8E1")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
	public interface IShowAboutDlgDispatch
	{
		/// <summary>
		/// Unlike ShowAboutDlg, which takes the window and module handles as 32-bit ints, this
		/// takes them as 64-bit longs.
		/// </summary>
		[DispId(1)]
		void ShowAboutDlg2(long lParentHwnd, long lModuleHandle, int lIconID, int lUserLicenseRequire, int lLocale);
	}

	[Guid("E3608DE0-A4FC-4B80-B7DE-FF1E84885DA6")]
	[TypeLibType(TypeLibTypeFlags.FNonExtensible)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISLAboutSetString
	{
		void SetString(int lIndex, [MarshalAs(UnmanagedType.BStr)] string bstrString);
	}

	[Guid("424ED810-EE03-4BC1-8058-E882B1C6E330")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[TypeLibType(TypeLibTypeFlags.FNonExtensible)]
	public interface ISLAboutAddInfo
	{
		void SetAddInfo([MarshalAs(UnmanagedType.BStr)] string bstrAddInfo, [MarshalAs(UnmanagedType.BStr)] string bstrButton, [MarshalAs(UnmanagedType.BStr)] string bstrCaption);
	}

	/// <summary>
	/// The values run from 0 to 8 in declaration order; inserting or reordering members renumbers
	/// every member after that point.
	/// </summary>
	public enum eSLAboutInfoType
	{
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
}
