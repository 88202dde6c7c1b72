// Stand-in for the PostPlay fragment server COM library (coclass PostPlayServer). No replay
// server or capture is here: each server holds the fragments of its file on this machine,
// <POSTPLAY_DIR>/<server>.xml (default folder <local application data>/PostPlay; the name in any
// case; this machine's server is the file named after this machine), read again when the file
// changes, and those added to it through Add while the process runs. A server with neither is not
// there: connecting to it fails. Reading a fragment the storage lacks fails as the server does,
// with an argument error.
//   <Fragments>
//     <Fragment Id="{guid}" Name="news\intro" In="2026-05-04T10:00:00" Out="2026-05-04T10:00:12"
//               Status="3" Flags="1" WasPlayed="0" />
//   </Fragments>
// In and Out are local times; Status and Flags are the server's bits (Status 1 begin captured,
// 2 end captured, 4 begin skipped, 8 end skipped, 16 broken; Flags 1 use logo, 2 no logo, 4 use
// title, 8 no title, 16 locked by the user); Status, Flags and WasPlayed may be left out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace slpostplaysrvdLib
{
	/// <summary>One fragment record: its id, name, in/out file times, flags, status bits and play count.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct CPostPlayFragmentData
	{
		public Guid FragmentID;
		public Guid VideoStorageID;
		[MarshalAs(UnmanagedType.BStr)] public string Name;
		public long FiletimeIn;
		public long FiletimeOut;
		public uint Flags;
		public uint Status;
		public uint WasPlayed;
	}

	public interface IPostPlayFragmentStorage
	{
		void ReadFragment(Guid fragmentID, out CPostPlayFragmentData fragment);
		void MakeFragmentStructEmpty(ref CPostPlayFragmentData fragment);
		void GetCustomFieldDWORD(out uint val, string name, ref CPostPlayFragmentData fragment);
	}

	public interface IPostPlayFragmentStorageCache
	{
		uint RefreshFragmentsCache(Guid videoStorageID, uint forceRefresh, out ulong modifVersion);
		uint GetCachedFragmentCount();
		CPostPlayFragmentData GetCachedFragment(uint fragmentIndex);
	}

	[ComImport, Guid("2F9A7C41-0B6E-4D0B-9E55-3A6C1F8D2B70"), CoClass(typeof(PostPlayServerClass))]
	public interface PostPlayServer
	{
		void ConnectLocalServer();
		void ConnectRemoteServer(string computerName);
		void GetStoragesCount(out int count);
		void GetFragmentStorage(out IPostPlayFragmentStorage storage);
	}

	public class PostPlayServerClass : PostPlayServer
	{
		static readonly Dictionary<string, FragmentStorage> Storages = new Dictionary<string, FragmentStorage>(StringComparer.OrdinalIgnoreCase);

		/// <summary>The folder of the servers' files.</summary>
		public static string Folder => Environment.GetEnvironmentVariable("POSTPLAY_DIR")
			?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PostPlay");

		/// <summary>The fragment storage of a server; an empty name is this machine.</summary>
		public static FragmentStorage StorageOf(string computerName)
		{
			string name = string.IsNullOrEmpty(computerName) ? Environment.MachineName : computerName;
			lock (Storages)
			{
				if (!Storages.TryGetValue(name, out FragmentStorage st))
					Storages[name] = st = new FragmentStorage(FileOf(name));
				return st;
			}
		}

		/// <summary>The server's file, its name in any case (server names are those of machines).</summary>
		static string FileOf(string name)
		{
			string file = Path.Combine(Folder, name + ".xml");
			return !Directory.Exists(Folder) ? file : Directory.GetFiles(Folder, "*.xml")
				.FirstOrDefault(f => Path.GetFileName(f).Equals(name + ".xml", StringComparison.OrdinalIgnoreCase)) ?? file;
		}

		static FragmentStorage Connect(string computerName)
		{
			FragmentStorage st = StorageOf(computerName);
			if (!st.Exists)
				throw new COMException("PostPlay server not found: no " + st.FilePath, unchecked((int)0x800706BA));
			return st;
		}

		FragmentStorage Storage;

		public void ConnectLocalServer() => Storage = Connect("");

		public void ConnectRemoteServer(string computerName)
		{
			if (string.IsNullOrEmpty(computerName)) throw new ArgumentException("No server name");
			Storage = Connect(computerName);
		}

		public void GetStoragesCount(out int count) => count = Storage == null ? 0 : 1;

		public void GetFragmentStorage(out IPostPlayFragmentStorage storage)
		{
			if (Storage == null) throw new InvalidOperationException("Not connected");
			storage = Storage;
		}
	}

	/// <summary>The fragments of one storage; the modification version counts the changes.</summary>
	public class FragmentStorage : IPostPlayFragmentStorage, IPostPlayFragmentStorageCache
	{
		/// <summary>The server's file.</summary>
		public readonly string FilePath;
		readonly List<CPostPlayFragmentData> Added = new List<CPostPlayFragmentData>();
		List<CPostPlayFragmentData> FromFile = new List<CPostPlayFragmentData>();
		DateTime FileTime = DateTime.MinValue;
		readonly List<CPostPlayFragmentData> Cache = new List<CPostPlayFragmentData>();
		ulong Version;

		public FragmentStorage(string filePath) => FilePath = filePath;

		/// <summary>The server is there where its file is, or fragments were added to it.</summary>
		public bool Exists => File.Exists(FilePath) || Added.Count > 0;

		public void Add(CPostPlayFragmentData fragment)
		{
			lock (Added)
			{
				Added.Add(fragment);
				Version++;
			}
		}

		/// <summary>The fragments of the file (read again when it changed), then those added.</summary>
		List<CPostPlayFragmentData> Fragments()
		{
			lock (Added)
			{
				DateTime time = File.Exists(FilePath) ? File.GetLastWriteTimeUtc(FilePath) : DateTime.MinValue;
				if (time != FileTime)
				{
					FromFile = time == DateTime.MinValue ? new List<CPostPlayFragmentData>()
						: XDocument.Load(FilePath).Root.Elements("Fragment").Select(e => new CPostPlayFragmentData
						{
							FragmentID = new Guid((string)e.Attribute("Id")),
							Name = (string)e.Attribute("Name"),
							FiletimeIn = ((DateTime)e.Attribute("In")).ToFileTime(),
							FiletimeOut = ((DateTime)e.Attribute("Out")).ToFileTime(),
							Status = (uint?)e.Attribute("Status") ?? 0,
							Flags = (uint?)e.Attribute("Flags") ?? 0,
							WasPlayed = (uint?)e.Attribute("WasPlayed") ?? 0
						}).ToList();
					FileTime = time;
					Version++;
				}
				return FromFile.Concat(Added).ToList();
			}
		}

		public void ReadFragment(Guid fragmentID, out CPostPlayFragmentData fragment)
		{
			List<CPostPlayFragmentData> list = Fragments();
			int i = list.FindIndex(f => f.FragmentID == fragmentID);
			if (i < 0) throw new ArgumentException("No fragment " + fragmentID);
			fragment = list[i];
		}

		public void MakeFragmentStructEmpty(ref CPostPlayFragmentData fragment) => fragment = new CPostPlayFragmentData();

		/// <summary>Custom fields are not kept: every one reads 0.</summary>
		public void GetCustomFieldDWORD(out uint val, string name, ref CPostPlayFragmentData fragment) => val = 0;

		public uint RefreshFragmentsCache(Guid videoStorageID, uint forceRefresh, out ulong modifVersion)
		{
			Cache.Clear();
			lock (Added)
			{
				Cache.AddRange(Fragments());
				modifVersion = Version;
			}
			return (uint)Cache.Count;
		}

		public uint GetCachedFragmentCount() => (uint)Cache.Count;

		public CPostPlayFragmentData GetCachedFragment(uint fragmentIndex) => Cache[(int)fragmentIndex];
	}
}
