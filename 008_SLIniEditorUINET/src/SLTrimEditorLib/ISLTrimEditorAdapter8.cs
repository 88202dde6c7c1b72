/*
 * Declares a COM interface that extends the version 7 adapter with window placement, sizing,
 * language selection and a trim-editor call. Calls reach the COM object through these dispatch
 * IDs, since none of the methods has a managed body.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace SLTrimEditorLib
{
	[ComImport]
	[Guid("A8DBFDA2-E73E-4581-9773-E45F74ACE858")]
	[TypeIdentifier]
	public interface ISLTrimEditorAdapter8 : ISLTrimEditorAdapter7
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(4)]
		void SetPosition([In] int x, [In] int y);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(5)]
		void GetPosition(out int px, out int py);

		/// <summary>
		/// Mark-in, mark-out and position are passed in and read back through the same refs, and
		/// the parent window handle travels as an int.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(6)]
		bool ShowTrimEditor5([In] SLTEFileType nType, [In] int hParentHwnd, [In][MarshalAs(UnmanagedType.BStr)] string sFileName, [In][Out] ref double pfMarkIn, [In][Out] ref double pfMarkOut, [In][Out] ref double pfPos, [In][MarshalAs(UnmanagedType.BStr)] string sCaption, [In] int nFlags);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(8)]
		void SetLanguage([In] int lcid);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(9)]
		void SetSize([In] int cx, [In] int cy);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(10)]
		void GetSize(out int pcx, out int pcy);
	}
}
