using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DalvaVia
{
    [ComImport]
    [Guid("b87d5201-b61d-4dee-8f79-1102feb272ca")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IRalleNiaPlayerInfo
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetMaxNumPlayers(out int pnMaxPlayers);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetPlayerScore([In] int bGuest, [In] int nPlayer, out int pnScore);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetPlayerFoulsTotal([In] int bGuest, [In] int nPlayer, out int pnFouls);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetPlayerFoulsPeriod([In] int bGuest, [In] int nPlayer, out int pnFouls);

        /// <summary>
        /// Version changes when the data changes; callers rebuild text only when the version
        /// differs from the last stored one.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetScoreInfoVersion([In] int bGuest, out uint pnScoreInfoVersion);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetFoulsInfoVersion([In] int bGuest, out uint pnFoulsInfoVersion);

        /// <summary>
        /// The player whose score changed last, that score, and the version it belongs to.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetLastPlayerScore([In] int bGuest, out int pnPlayer, out int pnScore, out uint pnScoreInfoVersion);

        /// <summary>
        /// The player whose fouls changed last, his fouls in the period, and the version.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetLastPlayerFoulsPeriod([In] int bGuest, out int pnPlayer, out int pnFouls, out uint pnFoulsInfoVersion);

    }
}
