// Stand-in for the log service configuration COM library (coclass SLLSConfigure). The log service
// is not here: its folder, file limit and the on/off state of each log type are kept in a plain
// "name=value" file, SLLogService.cfg in the application data folder, that every instance reads
// and writes, and that the log sender (SLLogDllLib) follows. The folder is SLLS_LOG_DIR (default
// <local application data>/SLLogService) until one is set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace SLLogServiceLib
{
	[ComImport, Guid("5B0B1E83-3D2A-4C7C-8F4E-6C2D9A1B7E31"), CoClass(typeof(SLLSConfigureClass))]
	public interface SLLSConfigure
	{
		void GetLogFolder(out string folder);
		void SetLogFolder(string folder);
		void GetFilesLimit(out int limit);
		void SetFilesLimit(int limit);
		void SetTypeStatus(string type, int on);
		void DeleteType(string type);
	}

	public class SLLSConfigureClass : SLLSConfigure
	{
		/// <summary>The file that holds the configuration.</summary>
		public static string FilePath = Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SLLogService", "SLLogService.cfg");

		const string FolderKey = "Folder", LimitKey = "FilesLimit", TypePrefix = "Type.";

		static Dictionary<string, string> Load()
		{
			var d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			if (File.Exists(FilePath))
				foreach (string line in File.ReadAllLines(FilePath))
				{
					int i = line.IndexOf('=');
					if (i > 0) d[line.Substring(0, i)] = line.Substring(i + 1);
				}
			return d;
		}

		static void Save(Dictionary<string, string> d)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllLines(FilePath, d.Select(p => p.Key + "=" + p.Value));
		}

		static void Change(Action<Dictionary<string, string>> change)
		{
			var d = Load();
			change(d);
			Save(d);
		}

		public void GetLogFolder(out string folder)
		{
			folder = Load().TryGetValue(FolderKey, out string f) ? f : Environment.GetEnvironmentVariable("SLLS_LOG_DIR")
				?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SLLogService");
		}

		public void SetLogFolder(string folder) => Change(d => d[FolderKey] = folder ?? "");

		public void GetFilesLimit(out int limit)
		{
			limit = Load().TryGetValue(LimitKey, out string s) && int.TryParse(s, out int n) ? n : 100;
		}

		public void SetFilesLimit(int limit)
		{
			if (limit < 0) throw new ArgumentOutOfRangeException(nameof(limit));
			Change(d => d[LimitKey] = limit.ToString());
		}

		public void SetTypeStatus(string type, int on) => Change(d => d[TypePrefix + type] = on != 0 ? "1" : "0");

		/// <summary>The log types the configuration holds, each with its state (1 on, 0 off).</summary>
		public static Dictionary<string, int> TypeStates() => Load().Where(p => p.Key.StartsWith(TypePrefix, StringComparison.OrdinalIgnoreCase))
			.ToDictionary(p => p.Key.Substring(TypePrefix.Length), p => p.Value == "0" ? 0 : 1, StringComparer.OrdinalIgnoreCase);

		public void DeleteType(string type) => Change(d => d.Remove(TypePrefix + type));
	}
}
