/*
 * Declares a second capture interface with its own Guid: a Prepare call, a 64-bit current capture
 * time query, and delayed start and stop that take times of that same ulong type.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SLFDVideoCaptureLib
{
    [Guid("B3653E9E-1B1F-4F41-A518-3A093C352F64")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface ISLFDVideoCapture2
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Prepare();

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetCurrentCaptureTime([Out] out ulong pnTime);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetDelayedStart([In] ulong nTime);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetDelayedStop([In] ulong nTime);
    }
}
