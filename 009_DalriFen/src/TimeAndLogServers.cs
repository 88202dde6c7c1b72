using System;
using DalriFen.ComWrappers;
using EvveVex;

namespace DalriFen
{
	/// <summary>
	/// The time server: the time of the time client, with the tick count it was read at. Before
	/// Init, or where the client fails, this machine's clock.
	/// </summary>
	public class SLTimeServer
	{
		public static readonly SLTimeServer Instance = new SLTimeServer();

		Com_SLTimeReader Reader;

		public void Init()
		{
			if (Reader == null) Reader = new Com_SLTimeReader();
		}

		public void Close()
		{
			Reader?.ComClose();
			Reader = null;
		}

		public void GetTime(out DateTimeOffset time, out int ticks)
		{
			if (Reader != null && Reader.Valid)
			{
				Reader.GetRefTime(out uint lo, out uint hi, out uint tick);
				if (!Reader.LastError)
				{
					ticks = unchecked((int)tick);
					time = DateTimeOffset.FromFileTime(((long)hi << 32) | lo);
					return;
				}
			}
			ticks = Environment.TickCount;
			time = DateTimeOffset.Now;
		}
	}

	/// <summary>The log service's folder and the on/off state of its log types.</summary>
	public class SLLogConfigure
	{
		public static readonly SLLogConfigure Instance = new SLLogConfigure();

		readonly Com_SLLSConfigure Com = new Com_SLLSConfigure();

		public string Folder
		{
			get
			{
				Com.GetLogFolder(out string folder);
				return folder;
			}
			set { Com.SetLogFolder(value); }
		}

		public void SetTypeStatus(string type, bool on) => Com.SetTypeStatus(type, on ? 1 : 0);
	}

	/// <summary>Browsing for a computer of the network through the shell.</summary>
	public static class Shell32
	{
		const int BIF_BROWSEFORCOMPUTER = 0x1000;
		static TransString mTitle = "#Select computer";

		/// <summary>The chosen computer's name, or null where the user cancels.</summary>
		public static string BrowseForComputer(System.Windows.Window owner)
		{
			var shell = new Com_Shell32();
			var folder = shell.BrowseForFolder(WindowHandle.GetHandle(owner).ToInt32(), mTitle, BIF_BROWSEFORCOMPUTER, null);
			return folder == null ? null : new Com_Folder(folder).Title;
		}
	}
}
