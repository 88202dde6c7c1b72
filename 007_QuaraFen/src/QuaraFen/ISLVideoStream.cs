/*
 * Declares a COM interface by GUID: one method returns a buffer pointer and size, the other
 * accepts a size.
 */
using System;
using System.Runtime.InteropServices;

namespace QuaraFen
{
    [ComConversionLoss()]
    [Guid("B23BA431-EA11-4B4C-B376-3FB2A4EFA3D2")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLVideoStream
    {
        void GetBufferPointer(out IntPtr ppData, out int plSize);
        void ConfirmBuffer(int lSize);
    }
}
