/*
 * Declares one call taking a ulong time, an output file index and the next file name as a BSTR,
 * all inputs, so nothing comes back but a possible failure exception.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SLFDVideoCaptureLib
{
    [Guid("4C93B1F2-DDD9-4097-8633-90859F30BE77")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface ISLFDVideoCaptureSplit
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SplitAtTime([In] ulong nTime, [In] int nOutFileIndex, [In][MarshalAs(UnmanagedType.BStr)] string strNextFile);
    }
}
