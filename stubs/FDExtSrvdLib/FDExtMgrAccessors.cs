// Stand-in for the FDExtSrvd manager's accessor methods as 013 (DrateBex) calls them: its type
// library version names the manager's properties get_X(...). They reach the same boards and
// objects as FDExtMgr's properties. The boards' capture devices are not here, so asking for an
// object's device interface fails as for a board that is not present.
using System;
using System.Runtime.InteropServices;

namespace FDExtSrvdLib
{
	public static class FDExtMgrAccessors
	{
		const int E_INVALIDARG = unchecked((int)0x80070057);
		const int E_FAIL = unchecked((int)0x80004005);

		public static int get_BoardsCount(this FDExtMgr mgr) => mgr.BoardsCount;

		public static int get_FDObjectsCount(this FDExtMgr mgr) => mgr.FDObjectsCount;

		public static CFDObjectInfo get_FDObjectInfoByIndex(this FDExtMgr mgr, int index)
		{
			if(index < 0 || index >= mgr.FDObjectsCount)
				throw new COMException("No Forward object " + index, E_INVALIDARG);
			return mgr[index];
		}

		/// <summary>The first valid object of the type at or after pNextIndex; pNextIndex moves past it.</summary>
		public static CFDObjectInfo get_NextValidFDObjectInfo(this FDExtMgr mgr, ref int pNextIndex, CFDObjType type)
		{
			for(int i = Math.Max(pNextIndex, 0); i < mgr.FDObjectsCount; i++)
			{
				CFDObjectInfo info = mgr[i];
				if(info.m_Valid == 0 || (type != CFDObjType.FDObjType_Any && info.m_FDObjType != type))
					continue;
				pNextIndex = i + 1;
				return info;
			}
			throw new COMException("No more Forward objects", E_FAIL);
		}

		/// <summary>The board's description: the Board object of that index.</summary>
		public static object get_BoardByIndex(this FDExtMgr mgr, int index)
		{
			for(int i = 0, n = 0; i < mgr.FDObjectsCount; i++)
				if(mgr[i].m_FDObjType == CFDObjType.FDObjType_Board && n++ == index)
					return mgr[i];
			throw new COMException("No board " + index, E_INVALIDARG);
		}

		public static object get_FDObjectByIndex(this FDExtMgr mgr, int index, CFDObjType type)
		{
			CFDObjectInfo info = mgr.get_FDObjectInfoByIndex(index);
			throw new COMException("The device of " + FDExtMgrText(info.m_BoardName) + " is not present", E_FAIL);
		}

		public static object get_FDObjectByName(this FDExtMgr mgr, string name, CFDObjType type)
		{
			throw new COMException("The device " + name + " is not present", E_FAIL);
		}

		public static object get_FDRemoteObjectByIndex(this FDExtMgr mgr, int index, CFDObjType type)
		{
			return mgr.get_FDObjectByIndex(index, type);
		}

		/// <summary>Remote hosts are reached through their own driver; none is here.</summary>
		public static void ConnectRemoteHost(this FDExtMgr mgr, string hostName)
		{
			throw new COMException("Remote host " + hostName + " not reachable", E_FAIL);
		}

		/// <summary>No title engine is installed with these boards.</summary>
		public static void GetTitleEngineInfo(this FDExtMgr mgr, ref CFDObjectInfo info, out Guid clsid, out int index)
		{
			throw new COMException("No title engine for " + FDExtMgrText(info.m_FDObjName), E_FAIL);
		}

		/// <summary>The names have no translations here: the info stays as it is.</summary>
		public static void TranslateFDObjectInfo(this FDExtMgr mgr, uint localeId, ref CFDObjectInfo info)
		{
		}

		static string FDExtMgrText(ushort[] chars)
		{
			if(chars == null)
				return "";
			var text = new System.Text.StringBuilder();
			foreach(ushort c in chars)
			{
				if(c == 0)
					break;
				text.Append((char)c);
			}
			return text.ToString();
		}
	}
}
