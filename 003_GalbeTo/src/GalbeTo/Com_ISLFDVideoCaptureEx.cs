/*
 * Wraps an ISLFDVideoCaptureEx COM interface cast from the constructor argument, covering a 64-bit
 * CPU affinity mask and a separate audio capture device setting. Each call runs through Do. Out
 * values are staged in locals and copied to the caller after Do returns.
 */
using Common;
using System;


namespace GalbeTo
{
    using SLFDVideoCaptureLib;
    using DrateBex.ComWrappers;
    public class Com_ISLFDVideoCaptureEx : ErrInfo
    {
        SLFDVideoCaptureLib.ISLFDVideoCaptureEx Com;
        public Com_ISLFDVideoCaptureEx(object obj) : base(nameof(ISLFDVideoCaptureEx))
        {
            ECast(obj, new Action(() => Com = (SLFDVideoCaptureLib.ISLFDVideoCaptureEx)obj));
        }
        public override object ComObject { get { return Com; } }

        public void SetCPUAffinity64(UInt64 dwCPUmask)
        {
            // Besides the tag, Do receives a hex text of the mask as an extra argument. The ulong
            // is first cast to long, so in an unchecked context a mask with the top bit set
            // becomes a negative long before ToHexString sees it.
            Do(() => Com.SetCPUAffinity64(dwCPUmask), nameof(SetCPUAffinity64), ((long)dwCPUmask).ToHexString());
        }
        public void GetCPUAffinity64(out UInt64 pdwCPUmask)
        {
            UInt64 r = 0;
            Do(() => Com.GetCPUAffinity64(out r), tag: nameof(GetCPUAffinity64));
            pdwCPUmask = r;
        }
        public void SetSeparateAudioCapture(string strDevID, int nUseSeparateAudio)
        {
            Do(() => Com.SetSeparateAudioCapture(strDevID, nUseSeparateAudio), tag: "SetSeparateAudioCapture");
        }
        public void GetSeparateAudioCapture(out string pstrDevID, out int pnUseSeparateAudio)
        {
            // If Do returns without the call assigning them, the caller gets null for the device
            // ID and 0 for the flag.
            string v1 = null;
            int v2 = 0;
            Do(() => Com.GetSeparateAudioCapture(out v1, out v2), tag: "GetSeparateAudioCapture");
            pstrDevID = v1;
            pnUseSeparateAudio = v2;
        }
    }
}
