/*
 * Wraps a COM object cast to IFDCaptureState and reads the input state, the last valid frame time
 * and the selected input name. Each out value is copied through a zero or null local.
 */
using EvveVex;
using System;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Windows;
using FDExtSrvdLib;

namespace DrateBex.ComWrappers
{
    public class Com_IFDCaptureState : ErrInfo
    {
        public Com_IFDCaptureState(object obj) : base("IFDCaptureState")
        {
            ECast(obj, () => {
                Com = (FDExtSrvdLib.IFDCaptureState)obj ;
            });
        }

        FDExtSrvdLib.IFDCaptureState Com;

        public override object ComObject => Com;

        public void GetInputState(out int pSignalExist, out int pDataExist, out Double pFrameRate, out int pHasWSS)
        {
            // The four locals go to the call in the same order as the wrapper's own parameters; a
            // call that does not run reports 0 for all four.
            int sig = 0; int data = 0; int wss = 0; double rate = 0;
            Do(() => Com.GetInputState(out sig, out data, out rate, out wss));
            pSignalExist = sig; pDataExist = data; pFrameRate = rate; pHasWSS = wss;
        }
        public void GetLastValidFrameInfo(out Int64 pSystemTime)
        {
            Int64 time = 0;
            Do(() => Com.GetLastValidFrameInfo(out time));
            pSystemTime = time;
        }
        public void GetSelectedInputName(out string pCurrentInputName)
        {
            string name = null;
            Do(() => Com.GetSelectedInputName(out name));
            pCurrentInputName = name;
        }
    }
}
