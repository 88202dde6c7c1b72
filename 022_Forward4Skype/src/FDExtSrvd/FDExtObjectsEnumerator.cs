/*
 * Lists the objects exposed by one lazily created FDExtMgr COM manager, turns each native
 * CFDObjectInfo into a managed FDObjectInfo, and filters or groups the results by object type and
 * board. Every enumeration walks indices 0 to FDObjectsCount-1, and only when BoardsCount is
 * positive. Kept objects are named through GetFullDeviceName(ref ...), which can throw
 * COMException and so end the whole enumeration. FDTitleTargetDevices and FDCaptureDevices cache
 * their first result in static fields, falling back to an empty array after an error box.
 * CreateObject maps a device back to a remote object by its full name and type.
 */
using FDExtSrvdLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace FDExtSrvd
{
    public static class FDExtObjectsEnumerator
    {
        #region variables
        /// <summary>
        /// Created on the first read of FDExtMgr and then shared by every method here; nothing in
        /// this class releases or replaces it.
        /// </summary>
        private static FDExtSrvdLib.FDExtMgr _FDExtMgr;
        /// <summary>
        /// Null means not computed yet. After a COMException it holds an empty array, so a failed
        /// enumeration is not retried.
        /// </summary>
        private static FDObjectInfo[] fdTitleTargetDevices;
        private static FDObjectInfo[] fdCaptureDevices;

        /// <summary>
        /// Passed to IFDExtD.Id inside GetFullDeviceName(ref ...).
        /// </summary>
        private const uint id = 0x3142;
        [ComImport(), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("90B40397-8389-44ef-9FBA-46493850D58A")]
        private interface IFDExtD
        {
            /// <summary>
            /// PreserveSig makes the call return its int result directly, so the caller can test it
            /// against zero; members without it turn failure HRESULTs into exceptions.
            /// </summary>
            [PreserveSig]
            int Id(uint id);
            int Method2(uint id, object obj);
            void Method3(uint id, object obj);
        }

        [ComImport(), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("5256F5AC-39F4-4571-909E-F7374B6880CA")]
        private interface IFDExtD1
        {
            void Method1([In] uint EntryIndex, [Out]out uint id, [Out]out uint total, [Out]out uint free);
            void GetIDCnts([In] uint id, [Out] out uint total, [Out] out uint free);
        }

        #endregion variables

        #region public methods

        public static FDExtSrvdLib.FDExtMgr FDExtMgr
        {
            get
            {
                // Lazy creation: no manager exists until a member first needs it.
                if (_FDExtMgr == null)
                {
                    _FDExtMgr = new FDExtSrvdLib.FDExtMgr();
                }
                return _FDExtMgr;
            }
        }

        /// <summary>
        /// CAUTION: <paramref name="chars"/> is read up to the first zero char or to its end
        /// </summary>
        public static string StringFromUShortArray(ushort[] chars)
        {
            // For example, {'A','B',0,'C'} gives "AB", and an array with no zero is read whole. A
            // null array throws at chars.Length.
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < chars.Length; i++)
            {
                char ch = (char)chars[i];
                if (ch == 0)
                    break;
                sb.Append(ch);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Builds a tree of board types, boards and devices in two passes over all objects. The
        /// first pass makes one CFDBoardType per distinct BoardType string, in first-seen order,
        /// and one CFDBoard for each Board object, without looking at Valid. The second pass
        /// attaches each valid object of objType to the board with the same type and index. A
        /// device whose board did not appear as a Board object is dropped. The result is empty when
        /// there are no boards.
        /// </summary>
        public static List<CFDBoardType> FillFDDevicesByBoardTypes(FDExtSrvdLib.CFDObjType objType)
        {
            var resultList = new List<CFDBoardType>();
            int totalObjectCount = 0;
            if (FDExtMgr.BoardsCount > 0)
            {
                totalObjectCount = FDExtMgr.FDObjectsCount;

                for (int i = 0; i < totalObjectCount; i++)
                {
                    FDExtSrvdLib.CFDObjectInfo iter = FDExtMgr[i];
                    FDObjectInfo info = new FDObjectInfo(ref iter, GetFullDeviceName(ref iter));

                    if (info.FDObjType == FDExtSrvdLib.CFDObjType.FDObjType_Board)
                    {
                        CFDBoardType type = null;
                        // type is reset to null at the end of each non-matching pass, so it stays
                        // non-null only after a break. Example with types "A","B" and info "B":
                        // ii=0 sets A, no match, null; ii=1 sets B, matches, break.
                        for(var ii = 0; ii < resultList.Count; ii++)
                        {
                            type = resultList[ii];
                            if (type._boardType == info.BoardType)
                            {
                                break;
                            }

                            type = null;
                        }

                        if (type == null)
                        {
                            type = new CFDBoardType();
                            resultList.Add(type);
                            type._boardType = info.BoardType;
                        }

                        // Each Board object adds its own CFDBoard. If one type and index repeat,
                        // the second pass attaches devices to the first match only.
                        CFDBoard board = new CFDBoard();
                        board._boardType = info.BoardType;
                        board._boardIndex = info.BoardIndex;

                        type._boards.Add(board);
                    }
                }

                for (int i = 0; i < totalObjectCount; i++)
                {
                    FDExtSrvdLib.CFDObjectInfo iter = FDExtMgr[i];
                    FDObjectInfo info = new FDObjectInfo(ref iter, GetFullDeviceName(ref iter));

                    if (info.Valid)
                    {
                        if (info.FDObjType == objType)
                        {
                            CFDBoard board = null;
                            // The board == null test stops the outer loop once a match is found;
                            // the inner break only leaves the board loop.
                            for (int ii = 0; board == null && ii < resultList.Count; ii++)
                            {
                                if (resultList[ii]._boardType == info.BoardType)
                                {
                                    for (int jj = 0; jj < resultList[ii]._boards.Count; jj++)
                                    {
                                        if (resultList[ii]._boards[jj]._boardIndex == info.BoardIndex)
                                        {
                                            board = resultList[ii]._boards[jj];
                                            break;                                            
                                        }
                                    }
                                    
                                }
                            }

                            if (board != null && info.FDObjType == objType)
                            {
                                board._devices.Add(info);
                            }
                        }
                    }
                }                    
            }

            return resultList;
        }

        /// <summary>
        /// Returns a flat list of boards built on demand from the devices themselves. The boards
        /// are keyed by (BoardIndex, BoardType) in first-seen order, so a board with no valid
        /// object of objType does not appear.
        /// </summary>
        public static List<CFDBoard> FillFDDevicesByBoard(FDExtSrvdLib.CFDObjType objType)
        {
            var resultList = new List<CFDBoard>();
            int totalObjectCount = 0;
            if (FDExtMgr.BoardsCount > 0)
            {
                totalObjectCount = FDExtMgr.FDObjectsCount;

                for (int i = 0; i < totalObjectCount; i++)
                {
                    FDExtSrvdLib.CFDObjectInfo iter = FDExtMgr[i];
                    FDObjectInfo info = new FDObjectInfo(ref iter, GetFullDeviceName(ref iter));

                    if (info.Valid)
                    {
                        if (info.FDObjType == objType)
                        {
                            CFDBoard board = null;
                            for (int ii = 0; ii < resultList.Count; ii++)
                            {
                                if (resultList[ii]._boardIndex == info.BoardIndex && resultList[ii]._boardType == info.BoardType)
                                {
                                    board = resultList[ii];                                    
                                    break;
                                }
                            }

                            if (board == null)
                            {
                                board = new CFDBoard();
                                board._boardIndex = info.BoardIndex;
                                board._boardType = info.BoardType;
                                resultList.Add(board);
                            }
                            
                            if (board != null)
                            {
                                board._devices.Add(info);
                            }
                        }
                    }
                }
            }

            return resultList;
        }

        public static FDObjectInfo[] FDTitleTargetDevices
        {
            get
            {
                // Only COMException is caught. Any other exception leaves the cache null, so the
                // next read tries again.
                if (fdTitleTargetDevices == null )
                {
                    try
                    {
                        fdTitleTargetDevices = (FillFDDevices(FDExtSrvdLib.CFDObjType.FDObjType_TitleTarget)).ToArray();
                    }
                    catch (COMException ex)
                    {
                        MessageBox.Show("Can't evaluate Forward Devices.\r\nError:" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
                        fdTitleTargetDevices = new FDObjectInfo[] { };
                    }
                }
                return fdTitleTargetDevices;
            }
        }

        /// <summary>
        /// Reads the raw native fields first, so GetFullDeviceName and its check run only for valid
        /// objects of objType. It numbers each run of consecutive objects on one board: indexInList
        /// counts from 0 within a run, and indexInBoardType counts runs from 1 within a board type.
        /// A new type resets that count. Trace for (T,0),(T,0),(T,1),(U,0):
        /// (1,0),(1,1),(2,0),(1,0). A board index that comes back later under the same type starts
        /// a new, higher-numbered run.
        /// </summary>
        public static List<FDObjectInfo> FillFDDevices(FDExtSrvdLib.CFDObjType objType)
        {
            List<FDObjectInfo> list = new List<FDObjectInfo>();
            int totalObjectCount = 0;
            int boardsCount = FDExtMgr.BoardsCount;
            string currentType = string.Empty;
            int currentBoardIndex = -1;
            int indexInList = 0;
            int indexInBoardType = 0;

            if (boardsCount > 0)
            {
                totalObjectCount = FDExtMgr.FDObjectsCount;

                for (int i = 0; i < totalObjectCount; i++)
                {
                    FDExtSrvdLib.CFDObjectInfo iter = FDExtMgr[i];

                    if (iter.m_Valid != 0)
                    {
                        if (iter.m_FDObjType == objType)
                        {
                            var boardType = StringFromUShortArray(iter.m_BoardType);
                            // The first matching object always differs from the -1 start index, so
                            // the counters are set before the first use.
                            if( currentBoardIndex != iter.m_BoardIndex || currentType != boardType )
                            {
                                indexInList = 0;
                                if (currentType != boardType ) 
                                {
                                    indexInBoardType = 0;

                                }
                                indexInBoardType++;
                                currentType = boardType;
                                currentBoardIndex = iter.m_BoardIndex;
                            }

                            // The post-increment passes the current position, then advances it for
                            // the next object in the same run.
                            FDObjectInfo info = new FDObjectInfo(ref iter, GetFullDeviceName(ref iter), indexInBoardType, indexInList++);
                            
                            list.Add(info);
                        }
                    }
                }
            }
            return list;
        }

        public static FDObjectInfo[] FDCaptureDevices
        {
            get
            {
                // Same caching rule as FDTitleTargetDevices: computed once, with an empty array
                // after a COMException.
                if (fdCaptureDevices == null )
                {
                    try
                    {
                        fdCaptureDevices = (FillCaptureDevices()).ToArray();
                    }
                    catch (COMException ex)
                    {
                        MessageBox.Show("Can't evaluate Forward Devices.\r\nError:" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
                        fdCaptureDevices = new FDObjectInfo[]{};
                    }
                }
                return fdCaptureDevices;
            }
        }


        /// <summary>
        /// Collects valid VideoSrc and VideoMixSrc objects after a placeholder at index 0. The
        /// placeholder has Valid false and shows as "None". A successful call therefore never
        /// returns an empty list, even with no boards. These items keep -1 for ValidIndex and
        /// IndexByBoardType.
        /// </summary>
        public static List<FDObjectInfo> FillCaptureDevices()
        {
            List<FDObjectInfo> list = new List<FDObjectInfo>();

            list.Add(new FDObjectInfo());//Fake empty item

            int totalObjectCount = 0;
            if (FDExtMgr.BoardsCount > 0)
            {
                totalObjectCount = FDExtMgr.FDObjectsCount;

                for (int i = 0; i < totalObjectCount; i++)
                {
                    FDExtSrvdLib.CFDObjectInfo iter = FDExtMgr[i];
                    FDObjectInfo info = new FDObjectInfo(ref iter, GetFullDeviceName( ref iter));

                    if (info.Valid)
                    {
                        if (info.FDObjType == FDExtSrvdLib.CFDObjType.FDObjType_VideoSrc || info.FDObjType == FDExtSrvdLib.CFDObjType.FDObjType_VideoMixSrc )
                        {
                            list.Add(info);
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Looks the name up again from the stored NativeInfo. Unlike the ref overload, it does not
        /// run the IFDExtD check.
        /// </summary>
        public static string GetFullDeviceName(FDObjectInfo info)
        {
            string szFDFriendlyName;
            FDExtMgr.GetObjectFullName(ref info.NativeInfo, out szFDFriendlyName);

            return szFDFriendlyName;
        }

        public static string GetFullDeviceName( ref FDExtSrvdLib.CFDObjectInfo pInfo )
        {
            string szFDFriendlyName;
            FDExtMgr.GetObjectFullName(ref pInfo, out szFDFriendlyName);

            // Runs after the name lookup on every call, so every enumerated object is checked. A
            // zero result, or a manager without the licence interface, aborts the caller's
            // enumeration with COMException.
            if (!((object)FDExtMgr is IFDExtD fdExtD) || fdExtD.Id(id) == 0)
            {
                throw new COMException("License required", -2147024891);
            }

            return szFDFriendlyName;
        }

        public static object CreateObject(FDObjectInfo info)
        {
            // Uses a freshly looked-up name rather than the cached FullName; the result is
            // whatever the manager returns for that name and type.
            var _obj = FDExtMgr.get_FDRemoteObjectByName(GetFullDeviceName(info), info.FDObjType);

            return _obj;
        }
        public static object CreateObject( string name, CFDObjType type)
        {
            var _obj = FDExtMgr.get_FDRemoteObjectByName( name, type);

            return _obj;
        }




        /// <summary>
        /// Holds a snapshot of one native object with its strings converted. NativeInfo is kept for
        /// later calls into the manager but is left out of both binary and XML serialization.
        /// </summary>
        [Serializable]
        public class FDObjectInfo
        {
            private const string emptyName = "None";
            [NonSerialized(), XmlIgnore()]
            public FDExtSrvdLib.CFDObjectInfo NativeInfo;

             /// <summary>
             /// GetVideoTask fills {0} with BoardType, {1} with IndexByBoardType and {2} with
             /// ValidIndex.
             /// </summary>
             private const string VieoTaskTemplate = "BoardType = {0}\r\nBoardNumber = {1}\r\nIsOutput = 1\r\nInputLine = {2}\r\nAudioLine = 1";

            public string FullName { get; private set; } = emptyName;


            /// <summary>
            /// Used for the placeholder item: every property keeps its default, so Valid is false
            /// and FullName is "None".
            /// </summary>
            public FDObjectInfo()
            {

            }

            /// <summary>
            /// The two indices default to -1 unless FillFDDevices supplies them. Valid is true for
            /// any positive m_Valid.
            /// </summary>
            internal FDObjectInfo(ref CFDObjectInfo pInfo, string fullDeviceName, int indexByBoardType = -1, int validIndex = -1 )
            {
               
                BoardIndex = pInfo.m_BoardIndex;
                BoardName = StringFromUShortArray(pInfo.m_BoardName);
                BoardType = StringFromUShortArray(pInfo.m_BoardType);
                FDObjFriendlyName = StringFromUShortArray(pInfo.m_FDObjFriendlyName);
                FDObjName = StringFromUShortArray(pInfo.m_FDObjName);
                FDObjRegName = StringFromUShortArray(pInfo.m_FDObjRegName);
                FDObjType = pInfo.m_FDObjType;
                IndexInBoard = pInfo.m_IndexInBoard;
                ObjTypeChannel = pInfo.m_ObjTypeChannel;
                SoundChannels = pInfo.m_SoundChannels;
                Valid = pInfo.m_Valid > 0;
                FullName = fullDeviceName;
                ValidIndex = validIndex;
                IndexByBoardType = indexByBoardType;

                NativeInfo = pInfo;
            }

            public int BoardIndex { get; }
            public string BoardName { get; }
            public string BoardType { get; }
            public string FDObjFriendlyName { get; }
            public string FDObjName { get; }
            public string FDObjRegName { get; }
            public CFDObjType FDObjType { get; }
            public int IndexInBoard { get; }
            public int ObjTypeChannel { get; }
            public int SoundChannels { get; }
            public bool Valid { get; }
            public int ValidIndex { get; }
            public int IndexByBoardType { get; }

            /// <summary>
            /// Shows "None" for invalid objects, otherwise BoardName and FDObjFriendlyName joined
            /// by a space. ToString returns it, so list controls bound to these objects display
            /// this text.
            /// </summary>
            public string FreandlyName
            {
                get
                {
                    return (Valid == false) ? emptyName:(BoardName + " " + FDObjFriendlyName);
                }
            }

            public override string ToString()
            {
                return FreandlyName;
            }

            public string GetVideoTask()
            {
                // Example: BoardType "X", IndexByBoardType 2 and ValidIndex 0 give "BoardType =
                // X", "BoardNumber = 2", "IsOutput = 1", "InputLine = 0" and "AudioLine = 1" on
                // separate lines.
                return string.Format(VieoTaskTemplate, BoardType, IndexByBoardType, ValidIndex);
            }
        }

        /// <summary>
        /// One board, identified by type and index, with the devices matched to it.
        /// </summary>
        public class CFDBoard
        {
            public string _boardType;
            public int _boardIndex;
            public List<FDObjectInfo> _devices = new List<FDObjectInfo>();
        }

        /// <summary>
        /// Groups the boards that share one BoardType string.
        /// </summary>
        public class CFDBoardType
        {
            public string _boardType;
            public List<CFDBoard> _boards = new List<CFDBoard>();
        }
        #endregion public methods
    }
}
