// Stand-in for the SLMessageQueue2 COM server: named message queues between the programs of this
// machine. A queue is a folder under SLMS_QUEUES_DIR (default: <temp>/SLMessageQueue2); each message
// is a file in it, read and removed in the order sent. A queue belongs to the connection that
// created it until it is released; its owner is told of new messages by the window message it
// gave (PostMessage, on Windows). A message is delivered only to a queue that a connection holds;
// other machines are not reached. A queue that sends or pings is told how it went by a message of
// its own: an error message (its code; the machine and queue addressed as subject and body) where
// the other queue was not reached, or, where asked, a notify (ReplyTo = MessId) of the delivery.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace SLMessageQueue2Lib
{
	public enum SLMSErrorCode
	{
		mcUnknown = 0,
		mcSuccess = 1,
		mcQueueExist = 2,
		mcNoQueue = 3,
		mcNoMessage = 4,
		mcNoMachine = 5
	}

	public enum SLMSMessageType
	{
		mtIgnore = 0,
		mtMessage = 1,
		mtError = 2,
		mtNotify = 3
	}

	public interface ISLMSConnection
	{
		void GetName(out string Name);
		void CreateQueue(out SLMSErrorCode ErrorCode, out int ResultCode, string Name, int NotifyHwnd, int NotifyCmd, int NotifyWParam, int NotifyLParam, out object retQueue);
		void GetCounts(out int Connections, out int ServerConnections, out int Queues, out int Machines);
		void SendMessage(out SLMSErrorCode ErrorCode, out int ResultCode, int MessId, int ReplyTo, string toMachine, string ToQueue, string Subject, string Body);
	}

	public interface ISLMSQueue
	{
		void GetName(out string Name);
		void GetCounts(out int Count, out int Lost);
		void GetMessage(out SLMSErrorCode ErrorCode, out int ResultCode, out SLMSMessageType MessType, out int MessId, out int ReplyTo, out int SentLo, out int SentHi, out string FromMachine, out string FromQueue, out string Subject, out string Body);
		void SendMessage(out SLMSErrorCode ErrorCode, out int ResultCode, int MessId, int ReplyTo, int Notify, string toMachine, string ToQueue, string Subject, string Body);
		void Ping(out SLMSErrorCode ErrorCode, out int ResultCode, int MessId, string toMachine, string ToQueue);
	}

	/// <summary>Coclass interface: <c>new SLMSConnection()</c> creates a <see cref="SLMSConnectionClass"/>.</summary>
	[ComImport]
	[Guid("6A3D2C51-0E8B-4F7A-9C1D-3B5E7F9A2C64")]
	[CoClass(typeof(SLMSConnectionClass))]
	public interface SLMSConnection : ISLMSConnection
	{
	}

	public class SLMSConnectionClass : SLMSConnection
	{
		static int connections;

		public SLMSConnectionClass()
		{
			Interlocked.Increment(ref connections);
		}

		~SLMSConnectionClass()
		{
			Interlocked.Decrement(ref connections);
		}

		/// <summary>The connection is named after this machine.</summary>
		public void GetName(out string Name)
		{
			Name = Environment.MachineName;
		}

		public void CreateQueue(out SLMSErrorCode ErrorCode, out int ResultCode, string Name, int NotifyHwnd, int NotifyCmd, int NotifyWParam, int NotifyLParam, out object retQueue)
		{
			ResultCode = 0;
			retQueue = SLMSQueueClass.Open(Name, NotifyHwnd, NotifyCmd, NotifyWParam, NotifyLParam);
			ErrorCode = retQueue == null ? SLMSErrorCode.mcQueueExist : SLMSErrorCode.mcSuccess;
		}

		/// <summary>Connections of this program, none to a server, the queues of this machine, one machine.</summary>
		public void GetCounts(out int Connections, out int ServerConnections, out int Queues, out int Machines)
		{
			Connections = connections;
			ServerConnections = 0;
			Queues = Directory.Exists(SLMSQueueClass.Root) ? Directory.GetDirectories(SLMSQueueClass.Root).Length : 0;
			Machines = 1;
		}

		/// <summary>A message sent by the connection itself comes from no queue.</summary>
		public void SendMessage(out SLMSErrorCode ErrorCode, out int ResultCode, int MessId, int ReplyTo, string toMachine, string ToQueue, string Subject, string Body)
		{
			ResultCode = 0;
			ErrorCode = SLMSQueueClass.Post(MessId, ReplyTo, toMachine, ToQueue, "", Subject, Body);
		}
	}

	public class SLMSQueueClass : ISLMSQueue, IDisposable
	{
		const string Ext = ".msg";

		/// <summary>The folder of all queues of this machine.</summary>
		public static string Root
		{
			get { return Environment.GetEnvironmentVariable("SLMS_QUEUES_DIR") ?? Path.Combine(Path.GetTempPath(), "SLMessageQueue2"); }
		}

		static long sequence;

		/// <summary>
		/// The folders of the queues this process holds: their owner files are not opened again here,
		/// as closing a second handle to a file drops the process's lock on it.
		/// </summary>
		static readonly HashSet<string> Held = new HashSet<string>();

		readonly string name;
		readonly string folder;
		readonly FileStream owner;
		readonly FileSystemWatcher watcher;
		int lost;
		bool released;

		SLMSQueueClass(string name, FileStream owner, int hwnd, int cmd, int wparam, int lparam)
		{
			this.name = name;
			this.owner = owner;
			folder = Folder(name);
			if (hwnd == 0)
				return;
			watcher = new FileSystemWatcher(folder, "*" + Ext);
			watcher.Created += (s, e) => Notify(hwnd, cmd, wparam, lparam);
			watcher.Renamed += (s, e) => Notify(hwnd, cmd, wparam, lparam);
			watcher.EnableRaisingEvents = true;
		}

		static string Folder(string name)
		{
			foreach (char c in Path.GetInvalidFileNameChars())
				name = name.Replace(c, '_');
			return Path.Combine(Root, name.ToLowerInvariant());
		}

		static bool IsLocal(string machine)
		{
			return string.IsNullOrEmpty(machine) || machine == "." || string.Equals(machine, Environment.MachineName, StringComparison.OrdinalIgnoreCase)
				|| string.Equals(machine, "localhost", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>The queue of that name, or null while another connection holds it.</summary>
		internal static SLMSQueueClass Open(string name, int hwnd, int cmd, int wparam, int lparam)
		{
			string folder = Folder(name);
			Directory.CreateDirectory(folder);
			FileStream owner;
			lock (Held)
			try
			{
				if (Held.Contains(folder))
					return null;
				owner = new FileStream(Path.Combine(folder, "owner"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
				owner.Lock(0, 1);
				Held.Add(folder);
			}
			catch (IOException)
			{
				return null;
			}
			return new SLMSQueueClass(name, owner, hwnd, cmd, wparam, lparam);
		}

		/// <summary>Whether a queue of this machine is held by a connection (mcSuccess), or why it is not reached.</summary>
		static SLMSErrorCode Reach(string toMachine, string toQueue)
		{
			if (!IsLocal(toMachine))
				return SLMSErrorCode.mcNoMachine;
			string folder = Folder(toQueue ?? "");
			if (string.IsNullOrEmpty(toQueue) || !Directory.Exists(folder))
				return SLMSErrorCode.mcNoQueue;
			lock (Held)
				if (Held.Contains(folder))
					return SLMSErrorCode.mcSuccess;
			try
			{
				using (var probe = new FileStream(Path.Combine(folder, "owner"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
					probe.Lock(0, 1);
				return SLMSErrorCode.mcNoQueue;
			}
			catch (IOException)
			{
				return SLMSErrorCode.mcSuccess;
			}
		}

		/// <summary>Delivers a message to a queue that a connection holds.</summary>
		internal static SLMSErrorCode Post(int messId, int replyTo, string toMachine, string toQueue, string fromQueue, string subject, string body)
		{
			SLMSErrorCode code = Reach(toMachine, toQueue);
			if (code == SLMSErrorCode.mcSuccess)
				Write(Folder(toQueue), SLMSMessageType.mtMessage, SLMSErrorCode.mcSuccess, messId, replyTo, Environment.MachineName, fromQueue, subject, body);
			return code;
		}

		/// <summary>Writes a message into a queue's folder; an error message carries its code.</summary>
		static void Write(string folder, SLMSMessageType type, SLMSErrorCode code, int messId, int replyTo, string fromMachine, string fromQueue, string subject, string body)
		{
			string file = Path.Combine(folder, DateTime.UtcNow.Ticks.ToString("D20") + "_" + Interlocked.Increment(ref sequence).ToString("D10") + "_" + Guid.NewGuid().ToString("N"));
			using (var writer = new BinaryWriter(File.Create(file + ".tmp"), Encoding.UTF8))
			{
				writer.Write((int)type);
				if (type == SLMSMessageType.mtError)
					writer.Write((int)code);
				writer.Write(messId);
				writer.Write(replyTo);
				writer.Write(DateTime.Now.ToFileTime());
				writer.Write(fromMachine ?? "");
				writer.Write(fromQueue ?? "");
				writer.Write(subject ?? "");
				writer.Write(body ?? "");
			}
			File.Move(file + ".tmp", file + Ext);
		}

		/// <summary>
		/// Tells this queue how a message to another went: an error message, from the machine and
		/// queue addressed, that names them as its subject and body; or a notify of the delivery.
		/// </summary>
		void Report(SLMSErrorCode code, int messId, string toMachine, string toQueue, bool notify, string subject)
		{
			if (code != SLMSErrorCode.mcSuccess)
				Write(folder, SLMSMessageType.mtError, code, 0, messId, toMachine, toQueue, toMachine, toQueue);
			else if (notify)
				Write(folder, SLMSMessageType.mtNotify, code, 0, messId, toMachine, toQueue, subject, "");
		}

		[DllImport("user32.dll")]
		static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

		static void Notify(int hwnd, int cmd, int wparam, int lparam)
		{
			try
			{
				PostMessage(new IntPtr(hwnd), cmd, new IntPtr(wparam), new IntPtr(lparam));
			}
			catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
			{
				// No window messages on this system: the owner reads its queue when it polls
			}
		}

		string[] Pending()
		{
			var files = Directory.GetFiles(folder, "*" + Ext);
			Array.Sort(files, StringComparer.Ordinal);
			return files;
		}

		public void GetName(out string Name)
		{
			Name = name;
		}

		public void GetCounts(out int Count, out int Lost)
		{
			Count = Pending().Length;
			Lost = lost;
		}

		/// <summary>
		/// Takes the oldest message (an error message with its code); with none left the message is
		/// an error of code mcNoMessage.
		/// </summary>
		public void GetMessage(out SLMSErrorCode ErrorCode, out int ResultCode, out SLMSMessageType MessType, out int MessId, out int ReplyTo, out int SentLo, out int SentHi, out string FromMachine, out string FromQueue, out string Subject, out string Body)
		{
			ResultCode = 0;
			foreach (string file in Pending())
			{
				try
				{
					using (var reader = new BinaryReader(File.OpenRead(file), Encoding.UTF8))
					{
						MessType = (SLMSMessageType)reader.ReadInt32();
						ErrorCode = MessType == SLMSMessageType.mtError ? (SLMSErrorCode)reader.ReadInt32() : SLMSErrorCode.mcSuccess;
						MessId = reader.ReadInt32();
						ReplyTo = reader.ReadInt32();
						long sent = reader.ReadInt64();
						SentLo = (int)sent;
						SentHi = (int)(sent >> 32);
						FromMachine = reader.ReadString();
						FromQueue = reader.ReadString();
						Subject = reader.ReadString();
						Body = reader.ReadString();
					}
					File.Delete(file);
					return;
				}
				catch (EndOfStreamException)
				{
					// A message that can't be read is lost
					File.Delete(file);
					lost++;
				}
			}
			ErrorCode = SLMSErrorCode.mcNoMessage;
			MessType = SLMSMessageType.mtError;
			MessId = ReplyTo = SentLo = SentHi = 0;
			FromMachine = FromQueue = Subject = Body = null;
		}

		/// <summary>
		/// A queue not named is the one of this queue's name. Where the message is not delivered an
		/// error message comes back; with Notify set, a notify once it is delivered.
		/// </summary>
		public void SendMessage(out SLMSErrorCode ErrorCode, out int ResultCode, int MessId, int ReplyTo, int Notify, string toMachine, string ToQueue, string Subject, string Body)
		{
			ResultCode = 0;
			string queue = string.IsNullOrEmpty(ToQueue) ? name : ToQueue;
			ErrorCode = Post(MessId, ReplyTo, toMachine, queue, name, Subject, Body);
			Report(ErrorCode, MessId, toMachine, queue, Notify != 0, Subject);
		}

		/// <summary>
		/// Succeeds while the queue is held by a connection, and a notify comes back; otherwise an
		/// error message. A queue not named is the one of this queue's name.
		/// </summary>
		public void Ping(out SLMSErrorCode ErrorCode, out int ResultCode, int MessId, string toMachine, string ToQueue)
		{
			ResultCode = 0;
			string queue = string.IsNullOrEmpty(ToQueue) ? name : ToQueue;
			ErrorCode = Reach(toMachine, queue);
			Report(ErrorCode, MessId, toMachine, queue, true, "");
		}

		/// <summary>Releases the queue; messages not read stay until it is created again.</summary>
		public void Dispose()
		{
			if (watcher != null)
				watcher.Dispose();
			Release();
		}

		~SLMSQueueClass()
		{
			Release();
		}

		void Release()
		{
			lock (Held)
			{
				if (!released)
					Held.Remove(folder);
				released = true;
				owner.Dispose();
			}
		}
	}
}
