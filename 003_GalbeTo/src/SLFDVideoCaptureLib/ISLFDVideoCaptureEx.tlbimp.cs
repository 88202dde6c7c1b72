/*
 * Declares an extension interface whose affinity mask is a ulong, 64 bits against the base
 * interface's 32-bit uint, plus a separate-audio setting that pairs a device ID BSTR with an int
 * switch.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SLFDVideoCaptureLib
{
    [Guid("E06263C8-C7E5-43C4-ADE6-DCC5AB121ED9")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface ISLFDVideoCaptureEx
    {
        /// <summary>
        /// Reaching these methods requires a cast of the capture object to this interface, which
        /// performs QueryInterface for this Guid.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetCPUAffinity64([In] ulong dwCPUmask);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetCPUAffinity64([Out] out ulong pdwCPUmask);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetSeparateAudioCapture([In][MarshalAs(UnmanagedType.BStr)] string strDevID, [In] int nUseSeparateAudio);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetSeparateAudioCapture([Out][MarshalAs(UnmanagedType.BStr)] out string pstrDevID, [Out] out int pnUseSeparateAudio);
    }
}
