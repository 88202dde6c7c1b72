// Stand-in for the Forward board driver's COM manager (FDExtSrvd, CLSID 2934125D-8DB2-483F-BCFC-0FEE30F2E533).
// The boards are not here. Each caller's job starts from a board (GalbeTo's channels take a board
// input, DrateBex's preview opens it, Forward4Skype's listing runs its licence check on the
// board's objects), so one board is listed by default: "FD422:2", type FD422 with two video inputs
// and two title targets. The environment variable FDEXTMGR_BOARDS replaces that list
// ("Type:inputs;Type:inputs"; ";" lists none). The inputs are capture sources with no signal
// (FDCaptureInput). It implements no licence interface, so the callers' licence check finds no licence.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FDExtSrvdLib
{
	/// <summary>
	/// The manager's counts as properties, as 022 reads them. The get_X accessor methods that 013's
	/// type library names stand on FDExtMgr: C# lets one class hold only one of the two forms.
	/// </summary>
	public class FDExtMgrProperties
	{
		public int BoardsCount => FDExtMgr.boards;

		public int FDObjectsCount => FDExtMgr.objects.Count;
	}

	public partial class FDExtMgr : FDExtMgrProperties
	{
		internal static readonly List<CFDObjectInfo> objects = new List<CFDObjectInfo>();
		internal static int boards;

		static FDExtMgr()
		{
			foreach(string board in (Environment.GetEnvironmentVariable("FDEXTMGR_BOARDS") ?? "FD422:2").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = board.Split(':');
				AddBoard(parts[0].Trim(), parts.Length > 1 ? int.Parse(parts[1]) : 1);
			}
		}

		/// <summary>
		/// Adds a board with its Board object, the given number of video inputs and one title target
		/// per input. The index counts boards of the same type.
		/// </summary>
		public static void AddBoard(string boardType, int inputs)
		{
			int index = objects.FindAll(o => o.m_FDObjType == CFDObjType.FDObjType_Board && Text(o.m_BoardType) == boardType).Count;
			string boardName = boardType + " #" + index;
			Add(CFDObjType.FDObjType_Board, boardType, index, boardName, 0, "Board");
			for(int i = 0; i < inputs; i++)
				Add(CFDObjType.FDObjType_VideoSrc, boardType, index, boardName, i, "Input " + (i + 1));
			for(int i = 0; i < inputs; i++)
				Add(CFDObjType.FDObjType_TitleTarget, boardType, index, boardName, i, "Title " + (i + 1));
			boards++;
		}

		static void Add(CFDObjType type, string boardType, int boardIndex, string boardName, int indexInBoard, string name)
		{
			objects.Add(new CFDObjectInfo
			{
				m_Valid = 1,
				m_FDObjType = type,
				m_FDObjRegName = Chars(boardType + boardIndex + "." + type + indexInBoard),
				m_FDObjName = Chars(name),
				m_FDObjFriendlyName = Chars(name),
				m_BoardIndex = boardIndex,
				m_IndexInBoard = indexInBoard,
				m_ObjTypeChannel = indexInBoard,
				m_SoundChannels = type == CFDObjType.FDObjType_VideoSrc ? 2 : 0,
				m_BoardName = Chars(boardName),
				m_BoardType = Chars(boardType)
			});
		}

		internal static ushort[] Chars(string text)
		{
			var chars = new ushort[128];
			for(int i = 0; i < text.Length && i < chars.Length - 1; i++)
				chars[i] = text[i];
			return chars;
		}

		internal static string Text(ushort[] chars)
		{
			chars = chars ?? new ushort[0];
			int n = Array.IndexOf(chars, (ushort)0);
			char[] text = new char[n < 0 ? chars.Length : n];
			for(int i = 0; i < text.Length; i++)
				text[i] = (char)chars[i];
			return new string(text);
		}

		public CFDObjectInfo this[int index] => objects[index];

		/// <summary>
		/// The full name is the board name and the object's registry name, e.g. "FD422 #0\FD4220.FDObjType_VideoSrc1".
		/// </summary>
		public void GetObjectFullName(ref CFDObjectInfo pInfo, out string name)
		{
			if(pInfo.m_BoardName == null || pInfo.m_FDObjRegName == null)
				throw new COMException("No such Forward object", unchecked((int)0x80070057));
			name = Text(pInfo.m_BoardName) + "\\" + Text(pInfo.m_FDObjRegName);
		}

		/// <summary>
		/// Returns the object of that full name and type; a device is not here, so it is its description.
		/// </summary>
		public object get_FDRemoteObjectByName(string name, CFDObjType type)
		{
			foreach(CFDObjectInfo info in objects)
			{
				var copy = info;
				GetObjectFullName(ref copy, out string fullName);
				if(fullName == name && (type == CFDObjType.FDObjType_Any || info.m_FDObjType == type))
					return info;
			}
			throw new COMException("No such Forward object: " + name, unchecked((int)0x80070002));
		}
	}
}
