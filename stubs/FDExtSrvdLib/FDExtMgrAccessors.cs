// Stand-in for the FDExtSrvd manager's accessor methods as 013 (DrateBex) calls them: its type
// library version names the manager's properties get_X(...). They reach the same boards and
// objects as FDExtMgr's properties. A source object (video, mix or audio aux source) is handed out
// as its capture input (FDCaptureInput); the other objects have none.
using System;
using System.Runtime.InteropServices;

namespace FDExtSrvdLib
{
	public partial class FDExtMgr
	{
		const int E_INVALIDARG = unchecked((int)0x80070057);
		const int E_FAIL = unchecked((int)0x80004005);

		public int get_BoardsCount() => BoardsCount;

		public int get_FDObjectsCount() => FDObjectsCount;

		public CFDObjectInfo get_FDObjectInfoByIndex(int index)
		{
			if(index < 0 || index >= FDObjectsCount)
				throw new COMException("No Forward object " + index, E_INVALIDARG);
			return this[index];
		}

		/// <summary>The first valid object of the type at or after pNextIndex; pNextIndex moves past it.</summary>
		public CFDObjectInfo get_NextValidFDObjectInfo(ref int pNextIndex, CFDObjType type)
		{
			for(int i = Math.Max(pNextIndex, 0); i < FDObjectsCount; i++)
			{
				CFDObjectInfo info = this[i];
				if(info.m_Valid == 0 || (type != CFDObjType.FDObjType_Any && info.m_FDObjType != type))
					continue;
				pNextIndex = i + 1;
				return info;
			}
			throw new COMException("No more Forward objects", E_FAIL);
		}

		/// <summary>The board's description: the Board object of that index.</summary>
		public object get_BoardByIndex(int index)
		{
			for(int i = 0, n = 0; i < FDObjectsCount; i++)
				if(this[i].m_FDObjType == CFDObjType.FDObjType_Board && n++ == index)
					return this[i];
			throw new COMException("No board " + index, E_INVALIDARG);
		}

		public object get_FDObjectByIndex(int index, CFDObjType type)
		{
			CFDObjectInfo info = get_FDObjectInfoByIndex(index);
			if(info.m_FDObjType != CFDObjType.FDObjType_VideoSrc && info.m_FDObjType != CFDObjType.FDObjType_VideoMixSrc && info.m_FDObjType != CFDObjType.FDObjType_AudioAuxSrc)
				throw new COMException(Text(info.m_FDObjName) + " of " + Text(info.m_BoardName) + " is no capture source", E_INVALIDARG);
			return new FDCaptureInput(info);
		}

		public object get_FDObjectByName(string name, CFDObjType type)
		{
			for(int i = 0; i < FDObjectsCount; i++)
			{
				CFDObjectInfo info = this[i];
				GetObjectFullName(ref info, out string fullName);
				if(fullName == name)
					return get_FDObjectByIndex(i, type);
			}
			throw new COMException("No such Forward object: " + name, E_INVALIDARG);
		}

		public object get_FDRemoteObjectByIndex(int index, CFDObjType type)
		{
			return get_FDObjectByIndex(index, type);
		}

		/// <summary>Remote hosts are reached through their own driver; none is here.</summary>
		public void ConnectRemoteHost(string hostName)
		{
			throw new COMException("Remote host " + hostName + " not reachable", E_FAIL);
		}

		/// <summary>No title engine is installed with these boards.</summary>
		public void GetTitleEngineInfo(ref CFDObjectInfo info, out Guid clsid, out int index)
		{
			throw new COMException("No title engine for " + Text(info.m_FDObjName), E_FAIL);
		}

		/// <summary>The names have no translations here: the info stays as it is.</summary>
		public void TranslateFDObjectInfo(uint localeId, ref CFDObjectInfo info)
		{
		}
	}
}
