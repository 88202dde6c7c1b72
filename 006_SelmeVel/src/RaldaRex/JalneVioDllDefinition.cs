/*
 * Declares two COM interfaces for a native component. One passes strings by integer index as
 * BSTRs; the other shows a dialog, given handles, an icon id, a license flag and a locale.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;


namespace RaldaRex
{
  [ComImport, Guid("E3608DE0-A4FC-4B80-B7DE-FF1E84885DA6")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  [TypeIdentifier()]
  public interface ISLAboutSetString
  {
    [MethodImpl(MethodImplOptions.InternalCall)]
    void SetString([In, MarshalAs(UnmanagedType.I4)] int lIndex, [In, MarshalAs(UnmanagedType.BStr)] string bstrString);
  }
  
  [ComImport, Guid("D09CB827-1A1F-46E1-BDFE-92BD8D96D8E1")]
  [TypeIdentifier()]
  public interface IShowAboutDlgDispatch
  {
    /// <summary>
    /// C# long is 64-bit, so both handle parameters are passed as 64-bit values.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(1)]
    void ShowAboutDlg2([In] long lParentHwnd, [In] long lModuleHandle, [In] int lIconID, [In] int lUserLicenseRequire, [In] int lLocale);
  }

}
