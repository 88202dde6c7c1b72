/*
 * Declares a single query returning one int; a COM object is reached through it by a cast that
 * performs QueryInterface and throws InvalidCastException if the interface is unsupported.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SLFDVideoCaptureLib
{
    [Guid("078F0B4E-6488-41C0-92EB-733676060972")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface ISLFDVideoCapturePluginFieldOrder
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetCodecFieldOrder([Out] out int pnFieldOrder);
    }
}
