/*
 * Wraps a GPI output interface queried from an existing COM object, to read the output state, set
 * it, or pulse it for an interval. Calls go through Do, and each int argument is recorded as the
 * parameter text for traces and error reports.
 */
using DrateBex;

namespace DrateBex.ComWrappers
{
    public class Com_ISLOutputGPI : ErrInfo
    {
        SLGPISERVERDLib.ISLOutputGPI Com;

        public Com_ISLOutputGPI(object obj) : base("ISLOutputGPI")
        {
            ECast(obj, () => Com = (SLGPISERVERDLib.ISLOutputGPI)obj);
        }


        #region Wrapper methods

        override public object ComObject { get { return Com; } }

        public void GetState(out int pIsStateUp)
        {
            int State = 0;
            Do(() => { Com.GetState(out State); }, "GetState");
            pIsStateUp = State;
        }

        public void PulseState(int TimeInterval)
        {
            Do(() => Com.PulseState(TimeInterval), "PulseState", TimeInterval.ToString());
        }

        public void SetState(int StateUp)
        {
            Do(() => Com.SetState(StateUp), "SetState", StateUp.ToString());
        }

        #endregion

    }
}
