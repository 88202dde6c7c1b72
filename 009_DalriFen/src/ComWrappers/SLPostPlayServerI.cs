/*
 * Wraps the post-play server COM objects. The server hands out a fragment storage, and fragment
 * data lands in the static Com_IPostPlayFragmentStorage.Data field, which ReadFragment, ClearData
 * and the cache wrapper's GetCachedFragment all write. Because Data is static, every storage and
 * cache wrapper shares one current fragment, and the last read wins. Methods with ref or out
 * parameters cannot use Do's lambda, so they set the error text, message and _Result themselves.
 */
using System;
using Common;
using slpostplaysrvdLib;
using DrateBex.ComWrappers;

namespace DalriFen.ComWrappers
{
    public class Com_PostPlayServer : ErrInfo
    {
        PostPlayServer Com;
        public Com_PostPlayServer() : base("Com_PostPlayServer") { ECreate(() => Com = new PostPlayServer()); }
        public override object ComObject { get { return Com; } }

        public void ConnectLocalServer()
        {
            Do(() => Com.ConnectLocalServer(), "ConnectLocalServer");
        }

        public void ConnectRemoteServer(string ComputerName)
        {
            Do(() => Com.ConnectRemoteServer(ComputerName), "ConnectRemoteServer", ComputerName);
        }

        public void GetFragmentStorage(out IPostPlayFragmentStorage ppIPostPlayFragmentStorage)
        {
            var st = (IPostPlayFragmentStorage)null;
            Do(() => Com.GetFragmentStorage(out st), "GetFragmentStorage");
            ppIPostPlayFragmentStorage = st;
        }

        public void GetStoragesCount(out int pCount)
        {
            var cnt = 0;
            Do(() => Com.GetStoragesCount(out cnt), "GetStoragesCount");
            pCount = cnt;
        }
    }

    class Com_IPostPlayFragmentStorage : ErrInfo
    {
        IPostPlayFragmentStorage Com;
        /// <summary>
        /// Shared by all instances; it is passed by ref to GetCustomFieldDWORD after ReadFragment
        /// or GetCachedFragment has filled it.
        /// </summary>
        public static CPostPlayFragmentData Data;
        public Com_IPostPlayFragmentStorage(object obj) : base("IPostPlayFragmentStorage") { ECast(obj, () => Com = (IPostPlayFragmentStorage)obj); }
        public override object ComObject { get { return Com; } }

        /// <summary>
        /// A lambda cannot capture the out pVal or the ref pFragment, hence the explicit try block.
        /// On failure, the exception's message and HRESULT are recorded and pVal is set to 0, since
        /// an out parameter must be assigned on every path that returns.
        /// </summary>
        public void GetCustomFieldDWORD(out uint pVal, string Name, ref CPostPlayFragmentData pFragment)
        {
            ESetText("GetCustomFieldDWORD");
            try
            {
                Com.GetCustomFieldDWORD(out pVal, Name, ref pFragment);
            }
            catch (Exception e)
            {
                ESetError(e.Message);
                _Result = e.GetHResult();
                pVal = 0;
            }
        }
        public void MakeFragmentStructEmpty(ref CPostPlayFragmentData pFragment)
        {
            ESetText("MakeFragmentStructEmpty");
            try
            {
                Com.MakeFragmentStructEmpty(ref pFragment);
            }
            catch (Exception e)
            {
                ESetError(e.Message);
                _Result = e.GetHResult();
            }
        }

        /// <summary>
        /// Empties the shared Data through MakeFragmentStructEmpty, so any wrapper that reads it
        /// afterwards sees the emptied fragment.
        /// </summary>
        public void ClearData()
        {
            MakeFragmentStructEmpty(ref Data);
        }

        public void ReadFragment(Guid FragmentID)
        {
            Do(() => Com.ReadFragment(FragmentID, out Data), "ReadFragment");
        }
    }

    class Com_IPostPlayFragmentStorageCache : ErrInfo
    {
        IPostPlayFragmentStorageCache Com;
        public Com_IPostPlayFragmentStorageCache(object obj) : base("IPostPlayFragmentStorageCache") { ECast(obj, () => Com = (IPostPlayFragmentStorageCache)obj); }
        public override object ComObject { get { return Com; } }

        public void GetCachedFragment(uint FragmentIndex)
        {
            // Writes the cached fragment at FragmentIndex into the shared static Data of
            // Com_IPostPlayFragmentStorage instead of returning it.
            Do(() => Com_IPostPlayFragmentStorage.Data = Com.GetCachedFragment(FragmentIndex), "GetCachedFragment");
        }

        public uint GetCachedFragmentCount()
        {
            var ret = (uint)0;
            Do(() => ret = Com.GetCachedFragmentCount(), "GetCachedFragmentCount");
            return ret;
        }
        /// <summary>
        /// Returns the COM call's result and copies the modification version out through a local,
        /// leaving 0 when the call does not assign it.
        /// </summary>
        public uint RefreshFragmentsCache(Guid VideoStorageID, uint ForceRefresh, out ulong pModifVersion)
        {
            var ret = (uint)0;
            var ver = (ulong)0;
            Do(() => ret = Com.RefreshFragmentsCache(VideoStorageID, ForceRefresh, out ver), "RefreshFragmentsCache");
            pModifVersion = ver;
            return ret;
        }
    }
}
