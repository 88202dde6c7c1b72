/*
 * Declares a COM interface with a buffer-pointer call that returns a size through plSize and a
 * call that passes a size back.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace RenmeBex
{
    [ComConversionLoss]
    [Guid("B23BA431-EA11-4B4C-B376-3FB2A4EFA3D2")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface ISLVideoStream
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetBufferPointer([Out] IntPtr ppData, out int plSize);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void ConfirmBuffer(int lSize);
    }
}
