/*
 * Gives .NET code a typed view of an unmanaged COM key/value interface and of the timestamp struct
 * it returns, so calls go straight to the native object. Both types carry TypeIdentifier, which
 * makes them embedded interop types: they are matched to other assemblies' copies by GUID and name
 * rather than by assembly. No interface method has a managed body. The runtime sends each call
 * through the COM vtable, so slot order follows declaration order, and every string crosses the
 * boundary as a BSTR.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Resources;


namespace CynoRa
{
    /// <summary>
    /// Two uint fields packed at 4 give the 8-byte FILETIME layout, so the native 64-bit time
    /// arrives as two 32-bit halves.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    [TypeIdentifier("62d1d7ca-80c0-479e-8de0-5a0806e3e926", "CynoRa._FILETIME")]
    public struct _FILETIME
    {
        /// <summary>
        /// Low half of the time value. The full value is ((ulong)dwHighDateTime &lt;&lt; 32) |
        /// dwLowDateTime, so high 1 and low 5 give 4294967301.
        /// </summary>
        public uint dwLowDateTime;

        public uint dwHighDateTime;
    }

    /// <summary>
    /// This IID must match one the native object accepts in QueryInterface, or casting a COM object
    /// to this interface fails.
    /// </summary>
    [Guid("936F3622-ED5A-47B4-9D59-CE5DCC2EE1FD")]
    [TypeIdentifier]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLRegKey2 : ISLRegKey
    {
        /// <summary>
        /// Moving, adding or removing a method shifts the vtable slot of every method after it, and
        /// calls would then reach the wrong native function.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Create([In][MarshalAs(UnmanagedType.BStr)] string keyName);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Open([In][MarshalAs(UnmanagedType.BStr)] string keyName, [In] uint samDesired);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Close();

        /// <summary>
        /// The last-write time is written into the _FILETIME layout declared above.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void EnumKey([In] uint iIndex, [Out][MarshalAs(UnmanagedType.BStr)] out string pName, out _FILETIME pftLastWriteTime);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void RecurseDeleteKey([In][MarshalAs(UnmanagedType.BStr)] string key);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Flush();

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void QueryDWORDValue([In][MarshalAs(UnmanagedType.BStr)] string valueName, out uint pValue);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void QueryStringValue([In][MarshalAs(UnmanagedType.BStr)] string valueName, [MarshalAs(UnmanagedType.BStr)] out string pValue);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void SetDWORDValue([In][MarshalAs(UnmanagedType.BStr)] string valueName, [In] uint value);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void SetQWORDValue([In][MarshalAs(UnmanagedType.BStr)] string valueName, [In] ulong value);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void SetStringValue([In][MarshalAs(UnmanagedType.BStr)] string valueName, [In][MarshalAs(UnmanagedType.BStr)] string value, [In] uint type);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void EnumValue([In] uint iIndex, [Out][MarshalAs(UnmanagedType.BStr)] out string pName, out uint pdwType);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void CleanKey();
    }
    
}
