/*
 * Declares a creatable COM video stream class exposing the buffer-pointer and confirm calls of
 * ISLVideoStream.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace RenmeBex
{
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ComConversionLoss]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("4DFFE0BD-A8BA-40B5-8A70-ADD7EC5D0210")]
    [ComImport]
    public class SLVideoStreamClass : SLVideoStream, ISLVideoStream
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void ConfirmBuffer(int lSize);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void GetBufferPointer([Out] IntPtr ppData, [Out] out int plSize);
    }
}
