/*
 * Wraps a COM object cast to IFDExtMgrStatusReporting and forwards the alarm, label and status
 * calls for a named object through Do.
 */
using EvveVex;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Windows;
using FDExtSrvdLib;

namespace DrateBex.ComWrappers
{
    public class Com_IFDExtMgrStatusReporting : ErrInfo
    {
        public Com_IFDExtMgrStatusReporting(object obj) : base("IFDExtMgrStatusReporting")
        {
            ECast(obj, () => {
                Com = (FDExtSrvdLib.IFDExtMgrStatusReporting)obj ;
            });
        }

        FDExtSrvdLib.IFDExtMgrStatusReporting Com;

        public override object ComObject => Com;

        /// <summary>
        /// Returns nothing, so the only outcome the caller sees is whatever Do does with a failure.
        /// </summary>
        public void ClearAlarm(string ObjectName, string SubCategory)
        {
            Do(() => Com.ClearAlarm(ObjectName, SubCategory));
        }
        /// <summary>
        /// All five arguments pass through unchanged, and no range check is made on the two
        /// integers.
        /// </summary>
        public void SetAlarm(string ObjectName, string SubCategory, string Info, int EventStartTimeInSec, int TimeDurationInSec)
        {
            Do(() => Com.SetAlarm(ObjectName, SubCategory, Info, EventStartTimeInSec, TimeDurationInSec));
        }
        public void SetLabel(string ObjectName, string Label)
        {
            Do(() => Com.SetLabel(ObjectName, Label));
        }
        public void SetStatus(string ObjectName, string StatusID)
        {
            Do(() => Com.SetStatus(ObjectName, StatusID));
        }
    }
}
