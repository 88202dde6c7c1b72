/*
 * Declares six calls: PreparePlugins and UnpreparePlugins take no arguments, while Pause and
 * Continue each have a Delayed form taking the same ulong time type used by ISLFDVideoCapture2's
 * delayed start and stop.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SLFDVideoCaptureLib
{
    [Guid("FD6611D1-92D5-46EF-B5AD-250FCD2516CA")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface ISLFDVideoCapturePrepare
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void PreparePlugins();

        [MethodImpl(MethodImplOptions.InternalCall)]
        void Pause();

        [MethodImpl(MethodImplOptions.InternalCall)]
        void DelayedPause([In] ulong nTime);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void Continue();

        [MethodImpl(MethodImplOptions.InternalCall)]
        void DelayedContinue([In] ulong nTime);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void UnpreparePlugins();
    }
}
