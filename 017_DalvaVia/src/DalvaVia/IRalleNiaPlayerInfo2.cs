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
        void GetPlayerInfo([In] int bGuest, [In] int nPlayerIndex, [In] int nInfoType, [MarshalAs(UnmanagedType.BStr)] out string pstrInfo);
    }
}
