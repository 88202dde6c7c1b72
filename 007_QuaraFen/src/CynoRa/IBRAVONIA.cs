/*
 * Declares the COM interface through which the two directory getters are reached.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CynoRa
{
    [ComImport]
    [Guid("BE10BA73-F6EB-4C16-B00D-E29FD93146F6")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IBravoNia
    {
        /// <summary>
        /// Slot order follows declaration order, so GetSettingsDirectory must stay first even
        /// though the class lists it second.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetSettingsDirectory();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetDefaultDirectory();
    }
}
