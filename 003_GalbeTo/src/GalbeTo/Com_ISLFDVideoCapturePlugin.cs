/*
 * Wraps an ISLFDVideoCapturePlugin COM interface cast from the constructor argument and exposes
 * GetFileExt through Do.
 */
using System;


namespace GalbeTo
{
    using SLFDVideoCaptureLib;
    using DrateBex.ComWrappers;
    public class Com_ISLFDVideoCapturePlugin : ErrInfo
    {
        SLFDVideoCaptureLib.ISLFDVideoCapturePlugin Com;
        public Com_ISLFDVideoCapturePlugin(object obj) : base(nameof(ISLFDVideoCapturePlugin))
        {
            ECast(obj, new Action(() => Com = (SLFDVideoCaptureLib.ISLFDVideoCapturePlugin)obj));
        }
        public override object ComObject { get { return Com; } }


        #region ISLFDVideoCapturePlugin
        public void GetFileExt(out string pstrExt, out string pstrFileFilter)
        {
            // The two out strings are staged in locals because a lambda cannot capture out
            // parameters; both stay null if Do returns without the call assigning them.
            string v1 = null;
            string v2 = null;
            Do(() => Com.GetFileExt(out v1, out v2), tag: nameof(GetFileExt));
            pstrExt = v1;
            pstrFileFilter = v2;
        }
        #endregion
    }
}
