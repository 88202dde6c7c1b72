/*
 * Declares the COM interface through which TimeInfo reads penalties: for a slot index and team
 * flag it returns the player number and remaining time.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DalvaVia
{
    [ComImport]
    [Guid("e0ba19dd-ddaa-4147-af9f-d25998032386")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IRalleNiaPenaltyTime
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetPenaltyTimeInfo([In] uint dwIndex, [In] int bOwnTeam, out int pnPlayerNumber, out double pfRestPenaltyTime);
    }
}
