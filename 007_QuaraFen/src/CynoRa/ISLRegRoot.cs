/*
 * Declares a COM interface for setting a root key from a handle value and a path string, and for
 * resetting it.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CynoRa
{
    [Guid("FE921EAB-3AC1-4917-935B-87E96E2327B8")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface ISLRegRoot
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetRootKey([In] uint hkRoot, [In] [MarshalAs(UnmanagedType.BStr)] string keyRoot);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void ResetToDefaultRoot();
    }
}
