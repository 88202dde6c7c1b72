// Stand-in for the playout board enumeration COM library (coclass SLTMEnumVideoPlayer4TE): the
// video player boards of this machine. No board hardware is here: the list holds the one
// software board that the title runtime stand-in plays to (PAL frame size).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SLTMPlaybackLib
{
	/// <summary>One board: its video player index, names, type and frame size.</summary>
	public class VideoPlayerBoard
	{
		public int Index;
		public string Name;
		public string RegName;
		public Guid Type;
		public int Width;
		public int Height;
	}

	public partial class SLTMEnumVideoPlayer4TEClass
	{
		/// <summary>The boards of this machine.</summary>
		public static readonly List<VideoPlayerBoard> Boards = new List<VideoPlayerBoard>
		{
			new VideoPlayerBoard { Index = 0, Name = "Software board (stand-in)", RegName = "SoftwareBoard",
				Type = new Guid("6C5B1E0A-2F3D-4B7E-9C8A-1D2E3F4A5B6C"), Width = 720, Height = 576 }
		};

		public static VideoPlayerBoard Find(Guid type, int index)
		{
			VideoPlayerBoard board = Boards.Find(b => b.Type == type && b.Index == index);
			if (board == null)
				throw new COMException("No video player " + index + " of type " + type, unchecked((int)0x80070015));
			return board;
		}

		public virtual int Count { get { return Boards.Count; } }
		public virtual int get_index(int i) { return Boards[i].Index; }
		public virtual string get_Name(int i) { return Boards[i].Name; }
		public virtual string get_RegName(int i) { return Boards[i].RegName; }
		public virtual Guid get_type(int i) { return Boards[i].Type; }
	}
}
