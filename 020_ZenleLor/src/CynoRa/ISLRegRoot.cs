/*
 * COM interface, matched by its GUID, whose one method hands the native object an unsigned root
 * value and a key string marshaled as a BSTR.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CynoRa
{
  [TypeIdentifier]
  [Guid("FE921EAB-3AC1-4917-935B-87E96E2327B8")]
  [ComImport]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface ISLRegRoot
  {
    [MethodImpl(MethodImplOptions.InternalCall)]
    void SetRootKey([In] uint hkRoot, [In] [MarshalAs(UnmanagedType.BStr)] string keyRoot);
  }
}
