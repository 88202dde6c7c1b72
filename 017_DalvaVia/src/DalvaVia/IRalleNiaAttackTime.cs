/*
 * Declares the COM interface TimeInfo queries for the attack timer: whether it runs and is shown,
 * which team owns it, and its time.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DalvaVia
{
    [ComImport]
    [Guid("ffdbed46-1aed-4e83-b77a-479220dd1ac5")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IRalleNiaAttackTime
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetAttackTimeInfo(out int pbIsRunning, out int pbIsShown, out int pbOwnTeam, out double pfAttackTime);
    }
}
