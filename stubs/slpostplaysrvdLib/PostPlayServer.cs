// Stand-in for the PostPlay fragment server COM library (coclass PostPlayServer). No replay
// server or capture is here: each server (this machine: an empty name) holds one fragment storage
// for as long as the process runs, and it holds the fragments added to it through Add. Reading a fragment the
// storage lacks fails as the server does, with an argument error.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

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

		/// <summary>The fragment storage of a server; an empty name is this machine.</summary>
		public static FragmentStorage StorageOf(string computerName)
		{
			lock (Storages)
			{
				if (!Storages.TryGetValue(computerName ?? "", out FragmentStorage st))
					Storages[computerName ?? ""] = st = new FragmentStorage();
				return st;
			}
		}

		FragmentStorage Storage;

		public void ConnectLocalServer() => Storage = StorageOf("");

		public void ConnectRemoteServer(string computerName)
		{
			if (string.IsNullOrEmpty(computerName)) throw new ArgumentException("No server name");
			Storage = StorageOf(computerName);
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
		readonly List<CPostPlayFragmentData> Fragments = new List<CPostPlayFragmentData>();
		readonly List<CPostPlayFragmentData> Cache = new List<CPostPlayFragmentData>();
		ulong Version;

		public void Add(CPostPlayFragmentData fragment)
		{
			lock (Fragments)
			{
				Fragments.Add(fragment);
				Version++;
			}
		}

		public void ReadFragment(Guid fragmentID, out CPostPlayFragmentData fragment)
		{
			int i = Fragments.FindIndex(f => f.FragmentID == fragmentID);
			if (i < 0) throw new ArgumentException("No fragment " + fragmentID);
			fragment = Fragments[i];
		}

		public void MakeFragmentStructEmpty(ref CPostPlayFragmentData fragment) => fragment = new CPostPlayFragmentData();

		/// <summary>Custom fields are not kept: every one reads 0.</summary>
		public void GetCustomFieldDWORD(out uint val, string name, ref CPostPlayFragmentData fragment) => val = 0;

		public uint RefreshFragmentsCache(Guid videoStorageID, uint forceRefresh, out ulong modifVersion)
		{
			Cache.Clear();
			lock (Fragments)
			{
				Cache.AddRange(Fragments);
				modifVersion = Version;
			}
			return (uint)Cache.Count;
		}

		public uint GetCachedFragmentCount() => (uint)Cache.Count;

		public CPostPlayFragmentData GetCachedFragment(uint fragmentIndex) => Cache[(int)fragmentIndex];
	}
}
