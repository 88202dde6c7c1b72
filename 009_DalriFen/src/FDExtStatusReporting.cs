using System;
using DrateBex.ComWrappers;

namespace DalriFen
{
	/// <summary>
	/// Reports the player's label, status and alarms to the device manager under the player's
	/// name (Name, set to the output device). Without the manager the calls only record errors.
	/// </summary>
	public class FDExtStatusReporting
	{
		public static readonly FDExtStatusReporting Instance = new FDExtStatusReporting();

		public string Name = "OnAir";
		Com_IFDExtMgrStatusReporting Com;

		public void Init()
		{
			var mgr = new Com_FDExtMgr();
			Com = new Com_IFDExtMgrStatusReporting(mgr.ComObject);
			Com.TraceErrors = false;
		}

		public void SetAlarm(string subCategory, string info, int durationSec)
		{
			Com?.SetAlarm(Name, subCategory, info, (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds, durationSec);
		}

		public void ClearAlarm(string subCategory) => Com?.ClearAlarm(Name, subCategory);

		public void SetLabel(string label) => Com?.SetLabel(Name, label);

		public void SetStatus(string status) => Com?.SetStatus(Name, status);
	}
}
