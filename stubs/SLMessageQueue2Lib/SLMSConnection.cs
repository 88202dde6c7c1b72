// Stand-in for the SLMessageQueue2 COM server: named message queues between the programs of this
// machine. A queue is a folder under SLMS_QUEUES_DIR (default: <temp>/SLMessageQueue2); each message
// is a file in it, read and removed in the order sent. A queue belongs to the connection that
// created it until it is released; its owner is told of new messages by the window message it
// gave (PostMessage, on Windows). Other machines are not reached: a message to one fails.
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
			ErrorCode = SLMSQueueClass.Post(SLMSMessageType.mtMessage, MessId, ReplyTo, toMachine, ToQueue, "", Subject, Body);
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

		readonly string name;
		readonly string folder;
		readonly FileStream owner;
		readonly FileSystemWatcher watcher;
		int lost;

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
			try
			{
				owner = new FileStream(Path.Combine(folder, "owner"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
				owner.Lock(0, 1);
			}
			catch (IOException)
			{
				return null;
			}
			return new SLMSQueueClass(name, owner, hwnd, cmd, wparam, lparam);
		}

		/// <summary>Writes a message into the queue's folder; the queue must exist (have been created once).</summary>
		internal static SLMSErrorCode Post(SLMSMessageType type, int messId, int replyTo, string toMachine, string toQueue, string fromQueue, string subject, string body)
		{
			if (!IsLocal(toMachine))
				return SLMSErrorCode.mcNoMachine;
			string folder = Folder(toQueue ?? "");
			if (string.IsNullOrEmpty(toQueue) || !Directory.Exists(folder))
				return SLMSErrorCode.mcNoQueue;
			string file = Path.Combine(folder, DateTime.UtcNow.Ticks.ToString("D20") + "_" + Interlocked.Increment(ref sequence).ToString("D10") + "_" + Guid.NewGuid().ToString("N"));
			using (var writer = new BinaryWriter(File.Create(file + ".tmp"), Encoding.UTF8))
			{
				writer.Write((int)type);
				writer.Write(messId);
				writer.Write(replyTo);
				writer.Write(DateTime.Now.ToFileTime());
				writer.Write(Environment.MachineName);
				writer.Write(fromQueue ?? "");
				writer.Write(subject ?? "");
				writer.Write(body ?? "");
			}
			File.Move(file + ".tmp", file + Ext);
			return SLMSErrorCode.mcSuccess;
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

		/// <summary>Takes the oldest message; with none left the message is an error of code mcNoMessage.</summary>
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
					ErrorCode = SLMSErrorCode.mcSuccess;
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

		/// <summary>With Notify set, the sender's queue gets a notify message (ReplyTo = MessId) once the message is delivered.</summary>
		public void SendMessage(out SLMSErrorCode ErrorCode, out int ResultCode, int MessId, int ReplyTo, int Notify, string toMachine, string ToQueue, string Subject, string Body)
		{
			ResultCode = 0;
			ErrorCode = Post(SLMSMessageType.mtMessage, MessId, ReplyTo, toMachine, ToQueue, name, Subject, Body);
			if (ErrorCode == SLMSErrorCode.mcSuccess && Notify != 0)
				Post(SLMSMessageType.mtNotify, 0, MessId, null, name, ToQueue, Subject, "");
		}

		/// <summary>Succeeds while the queue is held by a connection.</summary>
		public void Ping(out SLMSErrorCode ErrorCode, out int ResultCode, int MessId, string toMachine, string ToQueue)
		{
			ResultCode = 0;
			if (!IsLocal(toMachine))
			{
				ErrorCode = SLMSErrorCode.mcNoMachine;
				return;
			}
			string folder = Folder(ToQueue ?? "");
			if (string.IsNullOrEmpty(ToQueue) || !Directory.Exists(folder))
			{
				ErrorCode = SLMSErrorCode.mcNoQueue;
				return;
			}
			try
			{
				using (var probe = new FileStream(Path.Combine(folder, "owner"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
					probe.Lock(0, 1);
				ErrorCode = SLMSErrorCode.mcNoQueue;
			}
			catch (IOException)
			{
				ErrorCode = SLMSErrorCode.mcSuccess;
			}
		}

		/// <summary>Releases the queue; messages sent to it stay until it is created again.</summary>
		public void Dispose()
		{
			if (watcher != null)
				watcher.Dispose();
			owner.Dispose();
		}

		~SLMSQueueClass()
		{
			owner.Dispose();
		}
	}
}
