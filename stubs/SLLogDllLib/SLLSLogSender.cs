// Stand-in for the SLLogDll COM library, the programs' sender to the central log service. The
// service is not here: the sender follows the log service configuration (SLLogServiceLib's
// SLLogService.cfg). Each owner's lines go to the file <log folder>/<owner>.log, one tab-separated
// line each: time, source, type, message. A type logged for the first time is entered in the
// configuration as on; a type switched off there is not written.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace SLLogDllLib
{
	public interface ISLLSLogSender
	{
		void SetOwner(string Owner);
		string GetOwner();
		void Log(string Source, string Type, string Message);
		string GetTypesList();
		int GetTypeStatus(string Type);
	}

	public interface ISLLSLogging
	{
		void SetParent(object ISLLSLogSenderOrISLLSLogging);
		void SetSource(string Source);
		string GetSource();
		string GetAllSources();
		object GetSender();
		void Log(string Type, string Message);
	}

	/// <summary>Coclass interface: <c>new SLLSLogSender()</c> creates a <see cref="SLLSLogSenderClass"/>.</summary>
	[ComImport]
	[Guid("2B7C4E19-5D3A-4F62-8E0B-7A1C9D4F3E25")]
	[CoClass(typeof(SLLSLogSenderClass))]
	public interface SLLSLogSender : ISLLSLogSender
	{
	}

	/// <summary>Coclass interface: <c>new SLLSLogging()</c> creates a <see cref="SLLSLoggingClass"/>.</summary>
	[ComImport]
	[Guid("9E4A1F37-2C6B-4D85-B3E0-5F8D7A2C1B46")]
	[CoClass(typeof(SLLSLoggingClass))]
	public interface SLLSLogging : ISLLSLogging
	{
	}

	public class SLLSLogSenderClass : SLLSLogSender
	{
		static readonly object sync = new object();
		string owner = "Default";

		static readonly SLLogServiceLib.SLLSConfigureClass configure = new SLLogServiceLib.SLLSConfigureClass();

		/// <summary>The log folder of the configuration.</summary>
		public static string Folder
		{
			get
			{
				configure.GetLogFolder(out string folder);
				return folder;
			}
		}

		string FileOf(string ext)
		{
			string name = owner;
			foreach (char c in Path.GetInvalidFileNameChars())
				name = name.Replace(c, '_');
			return Path.Combine(Folder, name + ext);
		}

		public void SetOwner(string Owner)
		{
			owner = string.IsNullOrEmpty(Owner) ? "Default" : Owner;
		}

		public string GetOwner()
		{
			return owner;
		}

		Dictionary<string, int> ReadTypes()
		{
			return SLLogServiceLib.SLLSConfigureClass.TypeStates();
		}

		public void Log(string Source, string Type, string Message)
		{
			lock (sync)
			{
				Directory.CreateDirectory(Folder);
				var types = ReadTypes();
				if (!types.TryGetValue(Type ?? "", out int status))
				{
					configure.SetTypeStatus(Type ?? "", 1);
					status = 1;
				}
				if (status == 0)
					return;
				File.AppendAllText(FileOf(".log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "\t" + Source + "\t" + Type + "\t"
					+ (Message ?? "").Replace("\r", "").Replace("\n", " ") + Environment.NewLine);
			}
		}

		/// <summary>The types of the configuration, each ended by a zero character.</summary>
		public string GetTypesList()
		{
			lock (sync)
				return string.Concat(ReadTypes().Keys.Select(t => t + "\0"));
		}

		public int GetTypeStatus(string Type)
		{
			lock (sync)
				return ReadTypes().TryGetValue(Type ?? "", out int status) ? status : 1;
		}
	}

	public class SLLSLoggingClass : SLLSLogging
	{
		object parent;
		string source = "";

		public void SetParent(object ISLLSLogSenderOrISLLSLogging)
		{
			if (!(ISLLSLogSenderOrISLLSLogging is ISLLSLogSender) && !(ISLLSLogSenderOrISLLSLogging is ISLLSLogging))
				throw new InvalidCastException("The parent is no log sender or logging");
			parent = ISLLSLogSenderOrISLLSLogging;
		}

		public void SetSource(string Source)
		{
			source = Source ?? "";
		}

		public string GetSource()
		{
			return source;
		}

		/// <summary>The sources from the sender down to this one, joined by '/'.</summary>
		public string GetAllSources()
		{
			var up = parent as ISLLSLogging;
			return up == null ? source : up.GetAllSources() + "/" + source;
		}

		public object GetSender()
		{
			var up = parent as ISLLSLogging;
			return up != null ? up.GetSender() : parent;
		}

		public void Log(string Type, string Message)
		{
			var sender = GetSender() as ISLLSLogSender;
			if (sender == null)
				throw new COMException("The logging has no sender", unchecked((int)0x80004005));
			sender.Log(GetAllSources(), Type, Message);
		}
	}
}
