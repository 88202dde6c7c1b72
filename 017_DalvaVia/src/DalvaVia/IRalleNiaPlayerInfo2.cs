/*
 * Declares a COM interface that extends IRalleNiaPlayerInfo with GetPlayerInfo, which returns one
 * text field of a player as a BSTR. The inherited methods are redeclared with new so the interop
 * vtable keeps them in base order ahead of the added method.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DalvaVia
{
    [ComImport]
    [Guid("c5877786-f9b9-4636-b7b8-715ddb9285c9")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IRalleNiaPlayerInfo2 : IRalleNiaPlayerInfo
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        new void GetMaxNumPlayers(out int pnMaxPlayers);

        [MethodImpl(MethodImplOptions.InternalCall)]
        new void GetPlayerScore([In] int bGuest, [In] int nPlayer, out int pnScore);

        [MethodImpl(MethodImplOptions.InternalCall)]
        new void GetPlayerFoulsTotal([In] int bGuest, [In] int nPlayer, out int pnFouls);

        [MethodImpl(MethodImplOptions.InternalCall)]
        new void GetPlayerFoulsPeriod([In] int bGuest, [In] int nPlayer, out int pnFouls);

        [MethodImpl(MethodImplOptions.InternalCall)]
        new void GetScoreInfoVersion([In] int bGuest, out uint pnScoreInfoVersion);

        [MethodImpl(MethodImplOptions.InternalCall)]
        new void GetFoulsInfoVersion([In] int bGuest, out uint pnFoulsInfoVersion);

        [MethodImpl(MethodImplOptions.InternalCall)]
        new void GetLastPlayerScore([In] int bGuest, out int pnPlayer, out int pnScore, out uint pnScoreInfoVersion);

        [MethodImpl(MethodImplOptions.InternalCall)]
        new void GetLastPlayerFoulsPeriod([In] int bGuest, out int pnPlayer, out int pnFouls, out uint pnFoulsInfoVersion);

        /// <summary>
        /// TimeInfo passes nInfoType 0 for the player number and 1 for the name, with bGuest 0 for
        /// home and 1 for guest.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetPlayerInfo([In] int bGuest, [In] int nPlayerIndex, [In] int nInfoType, [MarshalAs(UnmanagedType.BStr)] out string pstrInfo);
    }
}
