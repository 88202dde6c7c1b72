/*
 * Declares COM interfaces, all derived from IUnknown, for calling into a native component. Each
 * method fills one vtable slot in the order declared. Because no signature is marked PreserveSig,
 * a failing HRESULT is raised as a .NET exception.
 */
namespace DalvaVia
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.Versioning;

    /// <summary>
    /// TypeIdentifier lets this interface be matched by its GUID across assemblies that embed it.
    /// </summary>
    [ComImport, Guid("1BDE6441-7E7C-4DC0-8D1C-DBB7D3F547C6"), TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IRalleNiaTeamInfo
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetTeamScore([In] int bGuest, [In] int nPeriod, out int pnScore);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetTeamTimeouts([In] int bGuest, out int pnTimeouts);
    }

    [ComImport, Guid("CAFB4B41-0FFA-49D3-99F2-BE88F102C365"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IRalleNiaTime
    {
        /// <summary>
        /// Keep the method order unchanged, since reordering shifts vtable slots and calls the
        /// wrong native method.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetAnyTime(out int pbPlaying, out double pfCurrentTimeInSec, out int pbIsRunning);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetPlayTime(out uint pnPeriod, out double pfPlayTimeInSec, out int pbIsRunning);
    }

    [ComImport, Guid("D1E87791-F6C1-4D84-A04B-CE60E288AD9F"), TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IRalleNiaTimeEx
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetInfo([In] int nInfoType, [MarshalAs(UnmanagedType.BStr)] out string pstrInfo);
    }
}
