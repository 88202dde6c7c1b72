/*
 * Wraps a GPI input-handle interface queried from an existing COM object, exposing its bounds,
 * event name and current value. Each getter fills local variables inside a Do call and copies them
 * out afterwards, because a lambda cannot capture out parameters.
 */
using DrateBex;

namespace DrateBex.ComWrappers
{
    public class Com_ISLInputHandleGPI : ErrInfo
    {
        SLGPISERVERDLib.ISLInputHandleGPI Com;

        public Com_ISLInputHandleGPI(object obj) : base("ISLInputHandleGPI")
        {
            ECast(obj, () => Com = (SLGPISERVERDLib.ISLInputHandleGPI)obj);
        }


        #region Wrapper methods

        override public object ComObject { get { return Com; } }

        public void GetInputHandleBounds(out int pMinValue, out int pMaxValue, out int pDefValue)
        {
            // These zeros reach the caller unchanged if the wrapper is invalid or the COM call
            // throws. Check LastError before trusting them.
            int MinValue = 0, MaxValue = 0, DefValue = 0;
            Do(() => { Com.GetInputHandleBounds(out MinValue, out MaxValue, out DefValue); }, "GetInputHandleBounds");
            pMinValue = MinValue;
            pMaxValue = MaxValue;
            pDefValue = DefValue;
        }

        public void GetInputHandleEventName(out string pEventName)
        {
            string EventName = null;
            Do(() => { Com.GetInputHandleEventName(out EventName); }, "GetInputHandleEventName");
            pEventName = EventName;
        }

        public void GetInputHandleValue(out int pCurrentValue)
        {
            int CurrentValue = 0;
            Do(() => { Com.GetInputHandleValue(out CurrentValue); }, "GetInputHandleValue");
            pCurrentValue = CurrentValue;
        }

        #endregion

    }
}
