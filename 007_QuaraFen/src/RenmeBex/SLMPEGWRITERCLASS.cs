/*
 * Declares a third creatable COM class implementing ISLEncapsulator, distinct from the PES and PS
 * classes only by Guid and base type.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace RenmeBex
{
    [Guid("DAA9ED4C-64CA-4212-B1D4-922F70D7254D")]
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ComImport]
    public class SLMPEGWriterClass : SLMPEGWriter, ISLEncapsulator
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void CreateAudioStream([In] SLAudioEncoderType encoderType, [In][MarshalAs(UnmanagedType.BStr)] string bstrEncoderConfig, [In] int lSize, [In] IntPtr pbformat, [Out][MarshalAs(UnmanagedType.Interface)] out SLAudioStream ppAudioStream);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void CreateVideoStream([In] SLVideoEncoderType encoderType, [In][MarshalAs(UnmanagedType.BStr)] string bstrEncoderConfig, [In] SLFieldOrder fieldOrder, [In] SLAspectRatio aspectRatio, [In] double dFrameRate, [In] int lSize, [In] IntPtr pbformat, [Out][MarshalAs(UnmanagedType.Interface)] out SLVideoStream ppVideoStream);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetModuleFolder([In][MarshalAs(UnmanagedType.BStr)] string bstrFolder);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetOutputFile([In][MarshalAs(UnmanagedType.BStr)] string bstrFileName);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Start();

        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Stop();
    }
}
