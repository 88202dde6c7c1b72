// Stand-in for the Forward board driver's COM manager (FDExtSrvd, CLSID 2934125D-8DB2-483F-BCFC-0FEE30F2E533).
// The boards are not here: this manager lists the boards named in the environment variable
// FDEXTMGR_BOARDS ("Type:inputs;Type:inputs", e.g. "FD422:2"), none by default. It implements no
// licence interface, so the callers' licence check finds no licence.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FDExtSrvdLib
{
	public class FDExtMgr
	{
		static readonly List<CFDObjectInfo> objects = new List<CFDObjectInfo>();
		static int boards;

		static FDExtMgr()
		{
			foreach(string board in (Environment.GetEnvironmentVariable("FDEXTMGR_BOARDS") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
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

		static ushort[] Chars(string text)
		{
			var chars = new ushort[128];
			for(int i = 0; i < text.Length && i < chars.Length - 1; i++)
				chars[i] = text[i];
			return chars;
		}

		static string Text(ushort[] chars)
		{
			int n = Array.IndexOf(chars, (ushort)0);
			char[] text = new char[n < 0 ? chars.Length : n];
			for(int i = 0; i < text.Length; i++)
				text[i] = (char)chars[i];
			return new string(text);
		}

		public int BoardsCount => boards;

		public int FDObjectsCount => objects.Count;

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
