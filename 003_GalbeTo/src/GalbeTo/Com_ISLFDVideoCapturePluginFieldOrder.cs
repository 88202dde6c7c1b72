/*
 * Wraps an ISLFDVideoCapturePluginFieldOrder COM interface cast from the constructor argument and
 * reads the codec field order through Do. The result is staged in a local that falls back to 0
 * when Do returns without the call assigning it.
 */
using System;


namespace GalbeTo
{
    using SLFDVideoCaptureLib;
    using DrateBex.ComWrappers;
    public class Com_ISLFDVideoCapturePluginFieldOrder : ErrInfo
    {
        SLFDVideoCaptureLib.ISLFDVideoCapturePluginFieldOrder Com;
        public Com_ISLFDVideoCapturePluginFieldOrder(object obj) : base(nameof(ISLFDVideoCapturePluginFieldOrder))
        {
            ECast(obj, new Action(() => Com = (SLFDVideoCaptureLib.ISLFDVideoCapturePluginFieldOrder)obj));
        }
        public override object ComObject { get { return Com; } }

        public void GetCodecFieldOrder(out int pnFieldOrder)
        {
            int r = 0;
            Do(() => Com.GetCodecFieldOrder(out r), tag: nameof(GetCodecFieldOrder));
            pnFieldOrder = r;
        }
    }
}
