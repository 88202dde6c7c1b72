/*
 * Declares a creatable COM encapsulator class implementing ISLEncapsulator, with each call carried
 * out by the native object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace RenmeBex
{
    /// <summary>
    /// FCanCreate marks the class as creatable, so constructing it creates the native object
    /// registered under the Guid below.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [Guid("DA170BDD-4856-46A1-A068-C80D81609B49")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComImport]
    public class SLEncapsulatorPSClass : SLEncapsulatorPS, ISLEncapsulator
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void CreateAudioStream([In] SLAudioEncoderType encoderType, [In][MarshalAs(UnmanagedType.BStr)] string bstrEncoderConfig, [In] int lSize, [In] IntPtr pbformat, [Out][MarshalAs(UnmanagedType.Interface)] out SLAudioStream ppAudioStream);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void CreateVideoStream([In] SLVideoEncoderType encoderType, [In][MarshalAs(UnmanagedType.BStr)] string bstrEncoderConfig, [In] SLFieldOrder fieldOrder, [In] SLAspectRatio aspectRatio, [In] double dFrameRate, [In] int lSize, [In] IntPtr pbformat, [Out][MarshalAs(UnmanagedType.Interface)] out SLVideoStream ppVideoStream);

        /// <summary>
        /// Both folder and file names, here and below, are marshaled as BSTRs.
        /// </summary>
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
