/*
 * Declares a single-method interface that passes one string, marshaled as a BSTR, to the object;
 * nothing comes back but a possible failure exception.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SLFDVideoCaptureLib
{
    [Guid("ADB4BD8A-6194-4F28-A296-08EA29A26FEA")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface ISLFDVideoCaptureMonitor
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetGuardName([In][MarshalAs(UnmanagedType.BStr)] string strGuard);
    }
}
