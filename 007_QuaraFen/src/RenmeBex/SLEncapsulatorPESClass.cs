/*
 * Declares a creatable COM encapsulator class whose members mirror ISLEncapsulator and run in the
 * native object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace RenmeBex
{
    /// <summary>
    /// Creating this class instantiates the native object registered under this Guid; its members
    /// match those of the PS and MPEG writer classes, and only the Guid and base type differ.
    /// </summary>
    [Guid("55DC9B9A-B025-4A93-884D-7CE7F884920F")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComImport]
    public class SLEncapsulatorPESClass : SLEncapsulatorPES, ISLEncapsulator
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void CreateAudioStream([In] SLAudioEncoderType encoderType, [In][MarshalAs(UnmanagedType.BStr)] string bstrEncoderConfig, [In] int lSize, [In] IntPtr pbformat, [Out][MarshalAs(UnmanagedType.Interface)] out SLAudioStream ppAudioStream);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void CreateVideoStream([In] SLVideoEncoderType encoderType, [In][MarshalAs(UnmanagedType.BStr)] string bstrEncoderConfig, [In] SLFieldOrder fieldOrder, [In] SLAspectRatio aspectRatio, [In] double dFrameRate, [In] int lSize, [In] IntPtr pbformat, [Out][MarshalAs(UnmanagedType.Interface)] out SLVideoStream ppVideoStream);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetModuleFolder([In][MarshalAs(UnmanagedType.BStr)] string bstrFolder);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetOutputFile([In][MarshalAs(UnmanagedType.BStr)] string bstrFileName);

        /// <summary>
        /// Start and Stop return nothing; a failing HRESULT from either is thrown as an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Start();

        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Stop();
    }
}
