/*
 * Declares a creatable COM audio stream class with a buffer-pointer call and a size-confirming
 * call.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace RenmeBex
{
    /// <summary>
    /// Members are reached through the implemented interface, so their listing order here does not
    /// matter.
    /// </summary>
    [ComConversionLoss]
    [Guid("D3439A4B-C9EB-4CBC-ABC7-D7B5B2950759")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComImport]
    public class SLAudioStreamClass : SLAudioStream, ISLAudioStream
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void ConfirmBuffer(int lSize);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void GetBufferPointer([Out] IntPtr ppData, [Out] out int plSize);
    }
}
