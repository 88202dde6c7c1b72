using System;
using System.Collections.Generic;
using DrateBex.ComWrappers;
using DalriFen.ComWrappers;
using slpostplaysrvdLib;

namespace DalriFen
{
	/// <summary>
	/// The fragments of a PostPlay server (local or remote): a connection reads them from the
	/// server's fragment cache, and tells when they changed.
	/// </summary>
	public static class FragmentStorage
	{
		/// <summary>One fragment: name, id, in/out file times, capture state and use flags.</summary>
		public class FInfo
		{
			// Status bits
			public const uint BEGINCAPTURED = 1, ENDCAPTURED = 2, BEGINSKIPPED = 4, ENDSKIPPED = 8, BROKEN = 16;
			// Flag bits
			public const uint USELOGO = 1, NOTUSELOGO = 2, USETITLE = 4, NOTUSETITLE = 8, USERLOCKED = 16, APPLOCKED = 32;

			public string Name;
			public Guid Id;
			public long FiletimeIn;
			public long FiletimeOut;
			public uint Status;
			public uint Flags;
			public uint WasPlayed;

			public FInfo(CPostPlayFragmentData d)
			{
				Name = d.Name;
				Id = d.FragmentID;
				FiletimeIn = d.FiletimeIn;
				FiletimeOut = d.FiletimeOut;
				Status = d.Status;
				Flags = d.Flags;
				WasPlayed = d.WasPlayed;
			}

			public TimeSpan Duration => TimeSpan.FromTicks(Math.Max(0, FiletimeOut - FiletimeIn));
			public bool FS_BEGINCAPTURED => (Status & BEGINCAPTURED) != 0;
			public bool FS_ENDCAPTURED => (Status & ENDCAPTURED) != 0;
			public bool FS_BEGINSKIPPED => (Status & BEGINSKIPPED) != 0;
			public bool FS_ENDSKIPPED => (Status & ENDSKIPPED) != 0;
			public bool FS_BROKEN => (Status & BROKEN) != 0;
			public bool FF_USELOGO => (Flags & USELOGO) != 0;
			public bool FF_NOTUSELOGO => (Flags & NOTUSELOGO) != 0;
			public bool FF_USETITLE => (Flags & USETITLE) != 0;
			public bool FF_NOTUSETITLE => (Flags & NOTUSETITLE) != 0;
			public bool FF_USERLOCKED => (Flags & USERLOCKED) != 0;
			public bool FF_APPLOCKED => (Flags & APPLOCKED) != 0;
		}

		public interface IConnection : IErrInfo
		{
			object ComObject { get; }
			/// <summary>True where the server is not installed here.</summary>
			bool NotReg();
			/// <summary>True where the fragments changed since version (which it updates).</summary>
			bool CheckChanges(ref ulong version);
			List<FInfo> GetFragments();
			void Close();
		}

		/// <summary>A connection to a PostPlay 2 server; a null or empty server is this machine.</summary>
		public class Connection2 : ErrInfo, IConnection
		{
			static bool? _NotRegistered;
			/// <summary>The PostPlay server can't be created on this machine.</summary>
			public static bool NotRegistered
			{
				get
				{
					if (_NotRegistered == null) _NotRegistered = !new Com_PostPlayServer().Valid;
					return _NotRegistered.Value;
				}
			}

			Com_PostPlayServer Server;
			Com_IPostPlayFragmentStorage Storage;
			Com_IPostPlayFragmentStorageCache Cache;

			public Connection2(string server) : base("PostPlay2")
			{
				Server = new Com_PostPlayServer();
				if (!Server.Valid) { From(Server); return; }
				if (string.IsNullOrEmpty(server)) Server.ConnectLocalServer();
				else Server.ConnectRemoteServer(server);
				if (Server.LastError) { From(Server); return; }
				Server.GetFragmentStorage(out IPostPlayFragmentStorage st);
				if (Server.LastError) { From(Server); return; }
				Storage = new Com_IPostPlayFragmentStorage(st);
				Cache = new Com_IPostPlayFragmentStorageCache(st);
				_Valid = Storage.Valid && Cache.Valid;
			}

			public override object ComObject => Server?.ComObject;

			public bool NotReg() => NotRegistered;

			public bool CheckChanges(ref ulong version)
			{
				if (Cache == null) return false;
				Cache.RefreshFragmentsCache(Guid.Empty, 0, out ulong v);
				if (Cache.LastError) { From(Cache); return false; }
				bool changed = v != version;
				version = v;
				return changed;
			}

			public List<FInfo> GetFragments()
			{
				if (Cache == null) return null;
				var list = new List<FInfo>();
				uint n = Cache.GetCachedFragmentCount();
				for (uint i = 0; i < n; i++)
				{
					Cache.GetCachedFragment(i);
					if (Cache.LastError) { From(Cache); return null; }
					list.Add(new FInfo(Com_IPostPlayFragmentStorage.Data));
				}
				return list;
			}

			public void Close()
			{
				Storage = null;
				Cache = null;
				Server?.ComClose();
				Server = null;
			}
		}

		/// <summary>A connection to the server: only PostPlay 2 servers are served.</summary>
		public static IConnection GetConnection(string server, bool pp2)
		{
			return new Connection2(server);
		}
	}
}
