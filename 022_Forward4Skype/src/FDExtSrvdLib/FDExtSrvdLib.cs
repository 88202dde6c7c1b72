/*
 * Declares interop types that mirror a native type library: an enumeration of object kinds and a
 * fixed-layout record describing one object, the board it sits on and its names.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FDExtSrvdLib
{
	/// <summary>
	/// The explicit values are part of the native contract, so members must not be renumbered or
	/// reassigned.
	/// </summary>
	[TypeIdentifier("c03de31d-62ba-4114-ab08-06f493fb98ff", "FDExtSrvdLib.CFDObjType")]
	public enum CFDObjType
	{
		FDObjType_Any = 0,
		FDObjType_Board = 1,
		FDObjType_VideoSrc = 2,
		FDObjType_VideoOut = 3,
		FDObjType_TitleTarget = 4,
		FDObjType_ASISrc = 5,
		FDObjType_RawASISrc = 6,
		FDObjType_ASIOut = 7,
		FDObjType_RawASIOut = 8,
		FDObjType_VideoMixSrc = 9,
		FDObjType_VideoPreviewSrc = 10,
		FDObjType_VideoStereoSrc = 11,
		FDObjType_WatchDog = 12,
		FDObjType_GenlockSrc = 13,
		FDObjType_ColorKeyer = 14,
		FDObjType_AudioSrc = 15,
		FDObjType_AudioMixSrc = 16,
		FDObjType_SoundOut = 17,
		FDObjType_AudioAuxSrc = 18,
		FDObjType_RawSDISrc = 19,
		FDObjType_SyncGen = 20,
		FDObjType_FreeRunVideoSrc = 21,
		FDObjType_FreeRunAudioSrc = 22,
		FDObjType_AudioPreviewSrc = 23,
		FDObjType_Clock = 24,
		/// <summary>
		/// Equals the count of the kinds before it (0 through 24), so it marks the end of the range
		/// rather than naming a real object kind.
		/// </summary>
		FDObjType_Total = 25
	}

	/// <summary>
	/// Sequential layout with 4-byte packing makes field order and alignment match the native
	/// struct; adding, removing or reordering fields shifts every later offset.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	[TypeIdentifier("c03de31d-62ba-4114-ab08-06f493fb98ff", "FDExtSrvdLib.CFDObjectInfo")]
	public struct CFDObjectInfo
	{
		public int m_Valid;

		public CFDObjType m_FDObjType;

		/// <summary>
		/// Each name field is marshalled as an inline array of exactly 128 16-bit units, so arrays
		/// passed to native code need at least 128 elements.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 128, ArraySubType = (UnmanagedType)80)]
		public ushort[] m_FDObjRegName;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 128, ArraySubType = (UnmanagedType)80)]
		public ushort[] m_FDObjName;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 128, ArraySubType = (UnmanagedType)80)]
		public ushort[] m_FDObjFriendlyName;

		public int m_BoardIndex;

		public int m_IndexInBoard;

		public int m_ObjTypeChannel;

		public int m_SoundChannels;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 128, ArraySubType = (UnmanagedType)80)]
		public ushort[] m_BoardName;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 128, ArraySubType = (UnmanagedType)80)]
		public ushort[] m_BoardType;
	}
}
