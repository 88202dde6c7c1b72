/*
 * Declares the COM interface that the PES, PS and MPEG writer classes implement: setting an output
 * file and a module folder, creating video and audio streams from a format pointer and size, and
 * starting and stopping.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace RenmeBex
{
    /// <summary>
    /// Because it is IUnknown-based, slots follow declaration order, and reordering members
    /// misroutes every call.
    /// </summary>
    [ComImport]
    [Guid("E58CD9B8-7F7A-4740-92FC-F72A8F7AA94C")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLEncapsulator
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetOutputFile([In] [MarshalAs(UnmanagedType.BStr)] string bstrFileName);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void CreateVideoStream([In] SLVideoEncoderType encoderType, [In] [MarshalAs(UnmanagedType.BStr)] string bstrEncoderConfig, [In] SLFieldOrder fieldOrder, [In] SLAspectRatio aspectRatio, [In] double dFrameRate, [In] int lSize, [In] IntPtr pbformat, [Out] [MarshalAs(UnmanagedType.Interface)] out SLVideoStream ppVideoStream);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void CreateAudioStream([In] SLAudioEncoderType encoderType, [In] [MarshalAs(UnmanagedType.BStr)] string bstrEncoderConfig, [In] int lSize, [In] IntPtr pbformat, [Out] [MarshalAs(UnmanagedType.Interface)] out SLAudioStream ppAudioStream);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void Start();

        [MethodImpl(MethodImplOptions.InternalCall)]
        void Stop();

        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetModuleFolder([In] [MarshalAs(UnmanagedType.BStr)] string bstrFolder);
    }
}
