/*
 * Wraps an ISLFDVideoCapture2 COM interface, which it gets by casting the object handed to the
 * constructor. Each method forwards to Com inside the inherited Do helper and tags the call with
 * its own name; the time arguments are passed through unchanged.
 */
using System;

namespace GalbeTo
{
    using SLFDVideoCaptureLib; 
    using DrateBex.ComWrappers;
    public class Com_ISLFDVideoCapture2 : ErrInfo
    {
        SLFDVideoCaptureLib.ISLFDVideoCapture2 Com;
        public Com_ISLFDVideoCapture2(object obj):base( nameof(ISLFDVideoCapture2) )
        {
            ECast(obj, new Action(()=> Com = (SLFDVideoCaptureLib.ISLFDVideoCapture2)obj));
        }
        public override object ComObject { get { return Com; } }

        public void GetCurrentCaptureTime(out ulong pnTime)
        {
            // A lambda cannot capture an out parameter, so the value lands in r and is copied
            // afterwards; if Do returns without the call assigning r, pnTime is 0.
            ulong r = 0;
            Do(() => Com.GetCurrentCaptureTime(out r), tag: nameof(GetCurrentCaptureTime));
            pnTime = r;
        }
        public void Prepare()
        {
            Do(() => Com.Prepare(), tag: nameof(Prepare));
        }
        public void SetDelayedStart(ulong nTime)
        {
            Do(() => Com.SetDelayedStart(nTime), tag: nameof(SetDelayedStart));
        }
        public void SetDelayedStop(ulong nTime)
        {
            Do(() => Com.SetDelayedStop(nTime), tag: nameof(SetDelayedStop));
        }
    }
}
