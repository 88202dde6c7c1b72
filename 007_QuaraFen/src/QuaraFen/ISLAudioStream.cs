using System;
using System.Runtime.InteropServices;

namespace QuaraFen
{
    /// <summary>
    /// Shares its GUID with the RenmeBex interface, so both name the same COM interface.
    /// </summary>
    [ComConversionLoss()]
    [Guid("17361229-7731-458F-8C91-3005BEAF423B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLAudioStream
    {
        void GetBufferPointer(out IntPtr ppData, out int plSize);
        void ConfirmBuffer(int lSize);
    }
}
