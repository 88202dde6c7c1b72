using System;
using System.Collections.Generic;
using System.IO;
using Common;
using EvveVex;
using DrateBex;
using DrateBex.ComWrappers;
using DalriFen.ComWrappers;

namespace DalriFen
{
	/// <summary>The file types of the file pages and of the schedule, as dialog filters.</summary>
	public class OnAirFileTypes
	{
		public static readonly OnAirFileTypes Instance = new OnAirFileTypes();

		public FilterList Movies, AMovies, Mpegs, Supers, Images, Sounds, Schedules, Spt, ImagesAndSchedules;

		static FilterList New(string name, string filter)
		{
			var f = new FilterList();
			f.AddFilter(name, filter);
			return f;
		}

		public OnAirFileTypes()
		{
			Mpegs = New("MPEG", "*.mpg;*.mpeg;*.m2v;*.ts");
			Supers = new FilterList();
			Movies = New("Movies", "*.avi;*.mov;*.mxf;*.mp4;*.wmv;*.mpg;*.mpeg;*.m2v;*.ts");
			AMovies = New("Movies", "*.avi;*.mov");
			Images = New("Pictures", "*.bmp;*.png;*.jpg;*.jpeg;*.gif;*.tif;*.tiff;*.tga");
			Sounds = New("Sounds", "*.wav");
			Schedules = New("Schedules", "*.airx;*.air;*.csv");
			Spt = New("Title scripts", "*.spt;*.clc");
			ImagesAndSchedules = New("Pictures", "*.bmp;*.png;*.jpg;*.jpeg;*.gif;*.tif;*.tiff;*.tga");
			ImagesAndSchedules.AddFilterList(Schedules);
		}

		/// <summary>Adds the schedule filters to a list; name, where given, heads them.</summary>
		public void AddSchedules(FilterList list, string name)
		{
			if (name != null) list.AddFilter(name, Schedules.AllFilters);
			else list.AddFilterList(Schedules);
		}
	}

	/// <summary>Frame size, rate and aspect of the output device.</summary>
	public struct TargetParams
	{
		public int Width;
		public int Height;
		public double FrameRate;
		public int AspectX;
		public int AspectY;
	}

	/// <summary>A run of rows of a list: the first and how many.</summary>
	public struct Strip
	{
		public int Start;
		public int Count;
		public Strip(int start, int count) { Start = start; Count = count; }
	}

	/// <summary>The info of one file: its failure is recorded as the failed call of a wrapper.</summary>
	public class FileInfoBase : ErrInfo
	{
		public FileInfoBase(string name) : base(name) { }

		protected void Fail(string action, string file, string text)
		{
			ESetText(action, file);
			ESetError(text, false);
			_Valid = false;
		}
	}

	/// <summary>
	/// Media info of one file from the media info server: its duration and tracks. NoServer tells
	/// that the server was not there.
	/// </summary>
	public class MediaInfo : FileInfoBase
	{
		public bool NoServer;
		public TimeSpan Duration;
		public bool HasVideo, HasAudio, HasAlpha;
		const int RPC_S_SERVER_UNAVAILABLE = unchecked((int)0x800706BA), RPC_S_CALL_FAILED = unchecked((int)0x800706BE);

		public MediaInfo(string file) : base("MediaInfo")
		{
			var creator = MediaInfoCreator.Instance;
			if (!creator.Valid)
			{
				// A server that was there and is lost is asked again later.
				NoServer = creator.Creator != null;
				Fail("Create", file, "Media info server is not connected");
				return;
			}
			var info = new Com_ISLMediaInfo(creator.Creator.Create(file));
			if (creator.Creator.LastError)
			{
				NoServer = creator.Creator.Result == RPC_S_SERVER_UNAVAILABLE || creator.Creator.Result == RPC_S_CALL_FAILED;
				From(creator.Creator);
				return;
			}
			Duration = TimeSpan.FromSeconds(info.DurationSec);
			HasVideo = info.VideoPresent != 0;
			HasAudio = info.AudioPresent != 0;
			HasAlpha = info.AlphaPresent != 0;
			if (info.LastError) From(info);
			else _Valid = true;
		}
	}

	/// <summary>
	/// A super clip: a text file that lists its clips, one path a line (relative to the file).
	/// Items1 are the clips with their durations or errors, Items2 their places on the time line.
	/// </summary>
	public class SuperInfo : FileInfoBase
	{
		public class Item1 { public string File; public TimeSpan Duration; public string Error; }
		public class Item2 { public string File; public TimeSpan In, Out, Offset, Duration; public int Mask; }

		public List<Item1> Items1 = new List<Item1>();
		public List<Item2> Items2 = new List<Item2>();
		public TimeSpan Duration;
		public bool IsDurationFixed = true;
		public bool IsListFixed = true;

		public SuperInfo(string file) : base("SuperInfo")
		{
			string[] lines;
			try { lines = System.IO.File.ReadAllLines(file); }
			catch (Exception e) { Fail("Read", file, e.Message); return; }
			string dir = Path.GetDirectoryName(file);
			foreach (string line in lines)
			{
				if (line.Trim().Length == 0) continue;
				string path = Path.Combine(dir, line.Trim());
				var mi = new MediaInfo(path);
				Items1.Add(new Item1 { File = path, Duration = mi.Duration, Error = mi.Valid ? null : mi.ErrorReport(false) });
				if (!mi.Valid) continue;
				Items2.Add(new Item2 { File = path, In = TimeSpan.Zero, Out = mi.Duration, Offset = Duration, Duration = mi.Duration, Mask = -1 });
				Duration += mi.Duration;
			}
			_Valid = true;
		}
	}

	/// <summary>
	/// A title script for an output of the given size and rate: it must be readable; its length
	/// is open (it runs until it is stopped), so Duration stays zero.
	/// </summary>
	public class SptInfo : FileInfoBase
	{
		public TimeSpan Duration;

		public SptInfo(string file, int width, int height, double frameRate) : base("SptInfo")
		{
			try
			{
				using (System.IO.File.OpenRead(file)) { }
				_Valid = width > 0 && height > 0 && frameRate > 0;
				if (!_Valid) Fail("Check", file, "No output parameters");
			}
			catch (Exception e) { Fail("Read", file, e.Message); }
		}
	}
}
