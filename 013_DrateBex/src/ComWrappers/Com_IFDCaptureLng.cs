/*
 * Wraps a COM object cast to IFDCaptureLng and reads the count, names and sound format through Do.
 * Each out value is copied through a local, since the lambda cannot capture out parameters.
 */
using EvveVex;
using System;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Windows;
using FDExtSrvdLib;

namespace DrateBex.ComWrappers
{
    public class Com_IFDCaptureLng : ErrInfo
    {
        public Com_IFDCaptureLng(object obj) : base("IFDCaptureLng")
        {
            ECast(obj, () => {
                Com = (FDExtSrvdLib.IFDCaptureLng)obj ;
            });
        }

        FDExtSrvdLib.IFDCaptureLng Com;

        public override object ComObject => Com;

        public void GetLngName(int Index, out string pName)
        {
            // A name left unset comes back as null.
            string pn = null;
            Do(() => Com.GetLngName(Index, out pn));
            pName = pn;
        }
        public void GetLngsCount(out int pLngsCount)
        {
            int cnt = 0;
            Do(() => Com.GetLngsCount(out cnt));
            pLngsCount = cnt;
        }
        public void GetLngSoundFormat(out FDExtSrvdLib.CFDLngSoundFormat pFormat)
        {
            // Stereo is the value the caller gets if the call does not set pf.
            FDExtSrvdLib.CFDLngSoundFormat pf = FDExtSrvdLib.CFDLngSoundFormat.FDLngSoundFormat_Stereo;
            Do(() => Com.GetLngSoundFormat(out pf));
            pFormat = pf;
        }
    }
}
