using System;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using SLTrimEditorLib;

namespace SLTrimEditor
{
	/// <summary>Position and size of the trim editor window, kept in the settings.</summary>
	public struct CWindowPosition
	{
		public int X;
		public int Y;
		public int CX;
		public int CY;
	}
}

namespace DalriFen
{
	/// <summary>
	/// The trim editor over its COM adapter: marks and play position in seconds, whether the marks
	/// may move, the schedule start time of the item (-1: none) and the window position.
	/// </summary>
	public class SLTrimEditor
	{
		public double MarkIn;
		public double MarkOut;
		public double Position;
		public double Start = -1;
		public bool FixedMarkIn;
		public bool FixedMarkOut;
		public global::SLTrimEditor.CWindowPosition WPosition;

		/// <summary>Shows the editor; true, with the new marks, where the user accepts.</summary>
		public bool Show(Window owner, string file)
		{
			var adapter = new SLTrimEditorAdapterClass();
			if (WPosition.CX > 0 && WPosition.CY > 0)
			{
				adapter.SetPosition(WPosition.X, WPosition.Y);
				adapter.SetSize(WPosition.CX, WPosition.CY);
			}
			string ext = Path.GetExtension(file).ToLowerInvariant();
			var type = ext == ".wav" ? SLTEFileType.SLTEFileType_WAV
				: ext == ".mpg" || ext == ".mpeg" || ext == ".m2v" ? SLTEFileType.SLTEFileType_MPEG2 : SLTEFileType.SLTEFileType_AVI;
			double markIn = MarkIn, markOut = MarkOut, pos = Position;
			string caption = Start < 0 ? null : Path.GetFileName(file) + " " + TimeSpan.FromSeconds(Start).ToString(@"hh\:mm\:ss");
			int hwnd = owner == null ? 0 : new WindowInteropHelper(owner).Handle.ToInt32();
			bool ok = adapter.ShowTrimEditor5(type, hwnd, file, ref markIn, ref markOut, ref pos, caption,
				(FixedMarkIn ? 1 : 0) | (FixedMarkOut ? 2 : 0));
			adapter.GetPosition(out WPosition.X, out WPosition.Y);
			adapter.GetSize(out WPosition.CX, out WPosition.CY);
			if (!ok) return false;
			MarkIn = FixedMarkIn ? MarkIn : markIn;
			MarkOut = FixedMarkOut ? MarkOut : markOut;
			Position = pos;
			return true;
		}
	}
}
