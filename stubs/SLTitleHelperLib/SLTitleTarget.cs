// Stand-in for the title target helper COM library (coclass SLTitleTarget): the connection to a
// board on this host and the board's output parameters, taken from the board list of the
// SLTMPlaybackLib stand-in.
using System;
using System.Runtime.InteropServices;
using SLTMPlaybackLib;

namespace SLTitleHelperLib
{
	/// <summary>Output parameters of the connected board: frame width and height.</summary>
	public struct CTargetParams
	{
		public uint m_DX;
		public uint m_DY;
	}

	public partial interface ISLTitleTarget
	{
		void ConnectLocalHost(ref Guid boardType, int vpIndex);
		CTargetParams GetTargetParams();
	}

	/// <summary>Coclass interface: <c>new SLTitleTarget()</c> creates a <see cref="SLTitleTargetClass"/>.</summary>
	[ComImport]
	[Guid("A4E1C3B2-7D6F-4E8A-9B0C-1F2E3D4C5B6A")]
	[CoClass(typeof(SLTitleTargetClass))]
	public interface SLTitleTarget : ISLTitleTarget
	{
	}

	public partial class SLTitleTargetClass : SLTitleTarget
	{
		VideoPlayerBoard board;

		/// <summary>Connects to the board of that type and index; an unknown board fails.</summary>
		public virtual void ConnectLocalHost(ref Guid boardType, int vpIndex)
		{
			board = SLTMEnumVideoPlayer4TEClass.Find(boardType, vpIndex);
		}

		public virtual CTargetParams GetTargetParams()
		{
			if (board == null)
				throw new COMException("Not connected", unchecked((int)0x8000FFFF));
			return new CTargetParams { m_DX = (uint)board.Width, m_DY = (uint)board.Height };
		}
	}
}
