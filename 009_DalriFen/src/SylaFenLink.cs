using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalriFen.ComWrappers;

namespace DalriFen
{
	/// <summary>A MAM clip as the file pages list it.</summary>
	public class ClipInfo
	{
		public string Name;
		public string File;
		public string Ext;
		public double Duration;
		public double MarkIn;
		public double MarkOut;
	}

	/// <summary>A MAM playlist: its name and its schedule commands.</summary>
	public class PlaylistInfo
	{
		public string Name;
		public string Commands;
	}

	/// <summary>
	/// The link to the MAM library (SylaFen): its profiles, and a folder over one profile that
	/// lists its clips and playlists.
	/// </summary>
	public class SylaFen
	{
		public static SylaFen Instance = new SylaFen();

		public class Server
		{
			public int Id;
			public string Name;
		}

		Com_SylaFen Com;

		public void Init()
		{
			if (Com == null) Com = new Com_SylaFen();
		}

		public void Close()
		{
			Com = null;
		}

		/// <summary>The MAM profiles; empty where the link is not there.</summary>
		public List<Server> GetList()
		{
			var list = Com?.GetMamList();
			return list == null ? new List<Server>()
				: list.Select(m => new Server { Id = m.ID, Name = m.MamName }).ToList();
		}

		/// <summary>
		/// The clips and playlists of one MAM profile, found by its id; name takes the profile's
		/// name. ErrText holds the last failure (null while all is well).
		/// </summary>
		public class Folder
		{
			Com_ISylaFenFolder Com;
			public string ErrText;
			public List<ClipInfo> Clips = new List<ClipInfo>();
			public List<PlaylistInfo> Playlists = new List<PlaylistInfo>();

			public Folder(int mamId, ref string name)
			{
				Instance.Init();
				var link = Instance.Com;
				var mam = link.GetMamList()?.FirstOrDefault(m => m.ID == mamId);
				if (mam == null)
				{
					ErrText = link.LastError ? link.ErrorReport() : "MAM profile " + mamId + " not found";
					return;
				}
				name = mam.MamName;
				Com = new Com_ISylaFenFolder(link.CreateFolder(mam));
				Check();
			}

			void Check()
			{
				ErrText = Com == null ? ErrText : Com.LastError || !Com.Valid ? Com.ErrorReport() : null;
			}

			public string Filter
			{
				get { return Com?.Filter; }
				set { if (Com != null) { Com.Filter = value; Check(); } }
			}

			public void GetClips()
			{
				if (Com == null) return;
				var clips = Com.GetClips();
				Check();
				Clips = clips == null ? new List<ClipInfo>() : clips.Select(c => new ClipInfo { Name = c.Name, File = c.PathToFile,
					Ext = Path.GetExtension(c.PathToFile ?? ""), Duration = c.Duration, MarkIn = c.MarkIn, MarkOut = c.MarkOut }).ToList();
			}

			public void GetPlaylists()
			{
				if (Com == null) return;
				var lists = Com.GetPlayLists();
				Check();
				Playlists = lists == null ? new List<PlaylistInfo>()
					: lists.Select(p => new PlaylistInfo { Name = p.Name, Commands = p.Commands }).ToList();
			}

			public void CallSettings(IntPtr owner)
			{
				Com?.ShowSettingsForm(owner);
				if (Com != null) Check();
			}

			public void Close()
			{
				Com?.Close();
			}
		}
	}
}
