/*
 * Wraps an ISLFDVideoCaptureMonitor COM interface cast from the constructor argument and forwards
 * SetGuardName to it through Do.
 */
using System;

namespace GalbeTo
{
    using SLFDVideoCaptureLib; 
    using DrateBex.ComWrappers;
    public class Com_ISLFDVideoCaptureMonitor : ErrInfo
    {
        SLFDVideoCaptureLib.ISLFDVideoCaptureMonitor Com;
        public Com_ISLFDVideoCaptureMonitor(object obj) : base("ISLFDVideoCaptureMonitor")
        {
            ECast(obj, new Action(()=> Com = (SLFDVideoCaptureLib.ISLFDVideoCaptureMonitor)obj));
        }
        public override object ComObject { get { return Com; } }

        public void SetGuardName(string strGuard)
        {
            Do(() => Com.SetGuardName(strGuard), tag: "SetGuardName");
        }
    }
}
