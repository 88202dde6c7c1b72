/*
 * Wraps an ISLFDVideoCapturePrepare COM interface cast from the constructor argument. It forwards
 * preparing and unpreparing plugins and pausing and continuing, either immediately or at a given
 * ulong time, through Do. Each call is tagged with its method name, and no state is kept beyond
 * the Com reference.
 */
using System;


namespace GalbeTo
{
    using SLFDVideoCaptureLib;
    using DrateBex.ComWrappers;
    public class Com_ISLFDVideoCapturePrepare : ErrInfo
    {
        SLFDVideoCaptureLib.ISLFDVideoCapturePrepare Com;
        public Com_ISLFDVideoCapturePrepare(object obj) : base(nameof(ISLFDVideoCapturePrepare))
        {
            ECast(obj, new Action(() => Com = (SLFDVideoCaptureLib.ISLFDVideoCapturePrepare)obj));
        }
        public override object ComObject { get { return Com; } }

        #region ISLFDVideoCapturePrepare
        public void PreparePlugins()
        {
            Do(() => Com.PreparePlugins(), tag: nameof(PreparePlugins));
        }
        public void Pause()
        {
            Do(() => Com.Pause(), tag: nameof(Pause));
        }
        /// <summary>
        /// nTime is passed through unchanged, in the same ulong form that DelayedContinue and the
        /// ISLFDVideoCapture2 delayed start and stop take.
        /// </summary>
        public void DelayedPause(ulong nTime)
        {
            Do(() => Com.DelayedPause(nTime), tag: nameof(DelayedPause));
        }
        public void Continue()
        {
            Do(() => Com.Continue(), tag: nameof(Continue));
        }
        public void DelayedContinue(ulong nTime)
        {
            Do(() => Com.DelayedContinue(nTime), tag: nameof(DelayedContinue));
        }
        public void UnpreparePlugins()
        {
            Do(() => Com.UnpreparePlugins(), tag: nameof(UnpreparePlugins));
        }
        #endregion
    }
}
