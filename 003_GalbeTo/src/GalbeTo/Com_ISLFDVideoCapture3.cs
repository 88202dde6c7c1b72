/*
 * Wraps an ISLFDVideoCapture3 COM interface cast from the constructor argument and forwards
 * per-output-file audio mode calls through Do. Each call is addressed by nOutFileIndex, and out
 * results are staged in locals because lambdas cannot capture out parameters.
 */
using System;


namespace GalbeTo
{
    using SLFDVideoCaptureLib;
    using DrateBex.ComWrappers;
    public class Com_ISLFDVideoCapture3 : ErrInfo
    {
        SLFDVideoCaptureLib.ISLFDVideoCapture3 Com;
        public Com_ISLFDVideoCapture3(object obj) : base(nameof(ISLFDVideoCapture3))
        {
            ECast(obj, new Action(() => Com = (SLFDVideoCaptureLib.ISLFDVideoCapture3)obj));
        }
        public override object ComObject { get { return Com; } }

        public void GetFileAudioMode(int nOutFileIndex, out int pnAudioMode)
        {
            // The staging local starts at 1, not 0, so pnAudioMode is 1 when Do returns without
            // the call assigning it.
            int nn = 1;
            Do(() => Com.GetFileAudioMode(nOutFileIndex, out nn), tag: nameof(GetFileAudioMode));
            pnAudioMode = nn;
        }
        public void GetFileNumAudioModes(int nOutFileIndex, out int pnAudioModes)
        {
            int r = 0;
            Do(() => Com.GetFileNumAudioModes(nOutFileIndex, out r), tag: nameof(GetFileNumAudioModes));
            pnAudioModes = r;
        }
        public void SetFileAudioMode(int nOutFileIndex, int nAudioMode)
        {
            Do(() => Com.SetFileAudioMode(nOutFileIndex, nAudioMode), tag: nameof(SetFileAudioMode));
        }
    }
}
