using System;
using System.Diagnostics;
using Microsoft.Win32;
using Common;
using EvveVex;

namespace DalriFen
{
	/// <summary>
	/// Restore after an abnormal end: while the program runs with the setting on, it is entered
	/// to start with the user's session with "/restore"; a normal exit takes the entry out again,
	/// so it is left only where the program did not end normally.
	/// </summary>
	public static class AutoRestore
	{
		public const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

		public static string EntryName => AppInfo.Variant == "1" ? AppInfo.Product : AppInfo.Product + " #" + AppInfo.Variant;

		public static void Set(bool on)
		{
			try
			{
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RunKey))
				{
					if (on)
						key.SetValue(EntryName, "\"" + Process.GetCurrentProcess().MainModule.FileName + "\" /restore");
					else if (key.GetValue(EntryName) != null)
						key.DeleteValue(EntryName);
				}
			}
			catch (Exception e)
			{
				Log.Mess("AutoRestore: " + e.Message);
			}
		}
	}

	/// <summary>
	/// The MPEG indexer writes the .slm index beside each MPEG file of a folder, reading at most
	/// the given rate. The indexer is an outside program that is not here: folders are queued for
	/// it, once each.
	/// </summary>
	public static class AutoMpegIndexer
	{
		public static readonly System.Collections.Generic.List<string> Folders = new System.Collections.Generic.List<string>();

		public static bool AddFolder(string path, int bandwidthKB, out string message)
		{
			bool added = !Folders.Exists(f => f.EqualsNoCase(path));
			if (added) Folders.Add(path);
			message = (added ? "MPEG indexer: folder queued " : "MPEG indexer: folder already queued ") + path + " (" + bandwidthKB + " KB/s)";
			return added;
		}
	}
}
