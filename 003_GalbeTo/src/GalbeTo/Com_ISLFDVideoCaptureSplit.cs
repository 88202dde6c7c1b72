/*
 * Wraps an ISLFDVideoCaptureSplit COM interface cast from the constructor argument and exposes
 * SplitAtTime through Do. Call tracing is switched on for the whole life of the wrapper, and each
 * split is also written to the program log before the COM call.
 */
using System;


namespace GalbeTo
{
    using SLFDVideoCaptureLib;
    using DrateBex.ComWrappers;
    using Common;
    public class Com_ISLFDVideoCaptureSplit : ErrInfo
    {
        SLFDVideoCaptureLib.ISLFDVideoCaptureSplit Com;
        public Com_ISLFDVideoCaptureSplit(object obj) : base(nameof(ISLFDVideoCaptureSplit))
        {
            ECast(obj, new Action(() => Com = (SLFDVideoCaptureLib.ISLFDVideoCaptureSplit)obj));
            // Set once here and never reset in this class, so every Do call made through this
            // wrapper runs with TraceCall on.
            TraceCall = true; 
        }
        public override object ComObject { get { return Com; } }

        #region ISLFDVideoCaptureSplit
        public void SplitAtTime(ulong nTime, int nOutFileIndex, string strNextFile)
        {
            // The log line is written inside the same lambda as the COM call, so it is written
            // only if Do runs the lambda, and always before the split. strNextFile also goes to Do
            // as an extra argument next to the tag.
            Do(() => { DrateBex.DorleBex.Instance.Log("Program", "Log", (string)(SM.New + "ISLFDVideoCaptureSplit.SplitAtTime nTime=" + nTime - "nOutFileIndex=" + nOutFileIndex - "strNextFile=" + strNextFile)); 
                Com.SplitAtTime(nTime, nOutFileIndex, strNextFile);} , nameof(SplitAtTime), strNextFile );
        }
        #endregion
    }
}
