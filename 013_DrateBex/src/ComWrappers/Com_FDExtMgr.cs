/*
 * Creates the FDExtMgr COM object and exposes its calls for connecting to a remote host, finding
 * boards and indexed or named objects, local or remote, and reading and translating object info.
 * Most methods run their call inside Do and return a preset default (null, 0 or an empty struct)
 * when the call leaves their local unassigned. The last three methods take ref or out arguments,
 * so they check CanDo and catch exceptions themselves, passing the message to ESetError.
 */
using EvveVex;
using System;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Windows;
using FDExtSrvdLib;

namespace DrateBex.ComWrappers
{
    public class Com_FDExtMgr : ErrInfo
    {
        public Com_FDExtMgr() : base("FDExtMgr")
        {
            // Constructing the coclass starts the COM object; Com stays null unless this lambda
            // completes.
            ECreate(() => {
                Com = new FDExtMgr();
            });
        }

        FDExtSrvdLib.FDExtMgr Com;

        /// <summary>
        /// Exposes the raw object, which is null if creation did not complete.
        /// </summary>
        public override object ComObject => Com;

        public void ConnectRemoteHost(string HostName)
        {
            Do(() => Com.ConnectRemoteHost(HostName));
        }
        public object get_BoardByIndex(int Index)
        {
            object ret = null;
            Do(() => ret = Com.get_BoardByIndex(Index));
            return ret;
        }
        public int get_BoardsCount()
        {
            int ret = 0;
            Do(() => ret = Com.get_BoardsCount());
            return ret;
        }
        public object get_FDObjectByIndex(int Index, FDExtSrvdLib.CFDObjType FDObjType)
        {
            object ret = null;
            Do(() => ret = Com.get_FDObjectByIndex(Index, FDObjType));
            return ret;
        }
        public object get_FDObjectByName(string Name, FDExtSrvdLib.CFDObjType FDObjType)
        {
            object ret = null;
            Do(() => ret = Com.get_FDObjectByName(Name, FDObjType));
            return ret;
        }
        public FDExtSrvdLib.CFDObjectInfo get_FDObjectInfoByIndex(int Index)
        {
            // Starts as a default struct, which is what the caller gets if the call does not
            // assign ret.
            FDExtSrvdLib.CFDObjectInfo ret = new FDExtSrvdLib.CFDObjectInfo();
            Do(() => ret = Com.get_FDObjectInfoByIndex(Index));
            return ret;
        }
        public int get_FDObjectsCount()
        {
            int ret = 0;
            Do(() => ret = Com.get_FDObjectsCount());
            return ret;
        }
        public object get_FDRemoteObjectByIndex(int Index, FDExtSrvdLib.CFDObjType FDObjType)
        {
            object ret = null;
            Do(() => ret = Com.get_FDRemoteObjectByIndex(Index, FDObjType));
            return ret;
        }
        public object get_FDRemoteObjectByName(string Name, FDExtSrvdLib.CFDObjType FDObjType)
        {
            object ret = null;
            Do(() => ret = Com.get_FDRemoteObjectByName(Name, FDObjType));
            return ret;
        }
        public FDExtSrvdLib.CFDObjectInfo get_NextValidFDObjectInfo(ref int pNextIndex, FDExtSrvdLib.CFDObjType FDObjType)
        {
            FDExtSrvdLib.CFDObjectInfo ret = new FDExtSrvdLib.CFDObjectInfo();
            // A lambda cannot capture a ref parameter, so the index travels through a local: a
            // caller's 5 goes in, the call may change it, and the local is written back
            // afterwards, so it is still 5 if the call did not run.
            int index = pNextIndex;
            Do(() => ret = Com.get_NextValidFDObjectInfo(ref index, FDObjType));
            pNextIndex = index;
            return ret;
        }
        /// <summary>
        /// Its ref and out parameters cannot be used inside a lambda, so the call is made directly:
        /// only when CanDo is true, with any exception's message passed to ESetError instead of
        /// thrown; if CanDo is false, pName is null.
        /// </summary>
        public void GetObjectFullName(ref FDExtSrvdLib.CFDObjectInfo pFDObjectInfo, out string pName)
        {
            pName = null;
            if (CanDo()) {
                try {
                    Com.GetObjectFullName(ref pFDObjectInfo, out pName);
                } catch (Exception eee) { ESetError(eee.Message); }
            }
        }
        public void GetTitleEngineInfo(ref FDExtSrvdLib.CFDObjectInfo pFDObjectInfo, out System.Guid pTitleEngineClsid, out int pTitleEngineIndex)
        {
            // These are what the caller sees when CanDo is false: Guid.Empty and index -1.
            pTitleEngineClsid = System.Guid.Empty;
            pTitleEngineIndex = -1;
            if (CanDo()) {
                try {
                    Com.GetTitleEngineInfo(ref pFDObjectInfo, out pTitleEngineClsid, out pTitleEngineIndex);
                } catch (Exception eee) { ESetError(eee.Message); }
            }
        }
        /// <summary>
        /// The struct is updated in place by the call; when CanDo is false it comes back unchanged.
        /// </summary>
        public void TranslateFDObjectInfo(UInt32 LocaleID, ref FDExtSrvdLib.CFDObjectInfo pFDObjectInfo)
        {
            if (CanDo()) {
                try {
                    Com.TranslateFDObjectInfo(LocaleID, ref pFDObjectInfo);
                } catch (Exception eee) { ESetError(eee.Message); }
            }
        }
    }
}
