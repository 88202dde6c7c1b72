/*
 * Declares per-output-file audio mode access: one call reports an int count for a file index, and
 * a Set and Get pair store and read one int mode for that same index.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SLFDVideoCaptureLib
{
    [Guid("70E67CEE-9540-489E-B7A3-4A3643A48760")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface ISLFDVideoCapture3
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetFileNumAudioModes([In] int nOutFileIndex, [Out] out int pnAudioModes);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetFileAudioMode([In] int nOutFileIndex, [In] int nAudioMode);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetFileAudioMode([In] int nOutFileIndex, [Out] out int pnAudioMode);
    }
}
