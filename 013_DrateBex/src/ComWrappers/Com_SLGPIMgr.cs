/*
 * Wraps a GPI manager COM object and four interfaces that GPI-related objects may expose.
 * Com_SLGPIMgr creates its own COM instance through ECreate, while the other classes cast an
 * object passed to their constructor through ECast. Each method makes one native call inside Do,
 * passing an index or name as extra text where one exists. Out values are copied from locals
 * afterwards, because out parameters cannot be captured by the lambda. CreateGPIByIndex and
 * CreateGPIByName return untyped objects, and the interface wrappers below take an untyped object
 * in their constructor.
 */
using System;
using System.Runtime.InteropServices;

namespace DrateBex.ComWrappers
{
    public class Com_SLGPIMgr : ErrInfo
    {
        private SLGPISERVERDLib.SLGPIMgr Com;
        public Com_SLGPIMgr() : base("SLGPIMgr")
        {
            // Unlike the interface wrappers, this class instantiates the manager itself, so each
            // Com_SLGPIMgr holds a reference to a newly created COM object.
            ECreate(() => { Com = new SLGPISERVERDLib.SLGPIMgr(); });
        }
        public override Object ComObject { get { return Com; } }

        public void CreateGPIByIndex(int Index, out Object ppIUnkGPI)
        {
            object ret = null;
            // The created object is returned untyped, and stays null if the call does not
            // complete.
            Do(() => { Com.CreateGPIByIndex(Index, out ret); }, "CreateGPIByIndex", Index.ToString());
            ppIUnkGPI = ret;
        }
        public void CreateGPIByName(string GPIName, out Object ppIUnkGPI)
        {
            object ret = null;
            Do(() => { Com.CreateGPIByName(GPIName, out ret); }, "CreateGPIByName", GPIName);
            ppIUnkGPI = ret;
        }
        public void CreateGPIPropertyLinkByIndex(int Index, out Object ppIUnkPropertyLink)
        {
            object ret = null;
            Do(() => { Com.CreateGPIPropertyLinkByIndex(Index, out ret); }, "CreateGPIPropertyLinkByIndex", Index.ToString());
            ppIUnkPropertyLink = ret;
        }
        public void GetCountOfGPIs(out int pCountOfGPIs)
        {
            int ret = 0;
            Do(() => { Com.GetCountOfGPIs(out ret); }, "GetCountOfGPIs");
            pCountOfGPIs = ret;
        }
        public void GetGPIIndexByName(string GPIName, out int pIndex)
        {
            int ret = 0;
            Do(() => { Com.GetGPIIndexByName(GPIName, out ret); }, "GetGPIIndexByName", GPIName);
            pIndex = ret;
        }
        public void GetGPIInfoByIndex(int Index, out string pGPIName, out SLGPISERVERDLib.CGPITypes pGPIType, out int pIsValid)
        {
            string name = null;
            // GPIT_TotalTypes is only the local's starting value, and it is what the caller sees
            // if the call leaves it unassigned; GetGPIInfoByName and GetNextValidGPIInfo use the
            // same default.
            SLGPISERVERDLib.CGPITypes type = SLGPISERVERDLib.CGPITypes.GPIT_TotalTypes;
            int valid = 0;
            Do(() => { Com.GetGPIInfoByIndex(Index, out name, out type, out valid); }, "GetGPIInfoByIndex", Index.ToString());
            pGPIName = name;
            pGPIType = type;
            pIsValid = valid;
        }
        public void GetGPIInfoByName(string GPIName, out SLGPISERVERDLib.CGPITypes pGPIType, out int pIsValid)
        {
            SLGPISERVERDLib.CGPITypes type = SLGPISERVERDLib.CGPITypes.GPIT_TotalTypes;
            int valid = 0;
            Do(() => { Com.GetGPIInfoByName(GPIName, out type, out valid); }, "GetGPIInfoByName", GPIName);
            pGPIType = type;
            pIsValid = valid;
        }
        public void GetNextValidGPIInfo(ref int pNextIndex, out string pGPIName, out SLGPISERVERDLib.CGPITypes pGPIType)
        {
            string name = null;
            SLGPISERVERDLib.CGPITypes type = SLGPISERVERDLib.CGPITypes.GPIT_TotalTypes;
            int index = pNextIndex;
            // index is read from pNextIndex, updated by the native call and written back. The text
            // given to Do records the value before the call, because arguments are evaluated
            // before the lambda runs.
            Do(() => { Com.GetNextValidGPIInfo(ref index, out name, out type); }, "GetNextValidGPIInfo", index.ToString());
            pGPIName = name;
            pGPIType = type;
            pNextIndex = index;
        }
        public void GetPropertyPageCLSIDByIndex(int GPIIndex, int PageIndex, out Guid pclsid)
        {
            Guid ret = Guid.Empty;
            // The CLSID stays Guid.Empty if the call does not assign it; only the GPI index, not
            // the page index, goes to Do as text.
            Do(() => { Com.GetPropertyPageCLSIDByIndex(GPIIndex, PageIndex, out ret); }, "GetPropertyPageCLSIDByIndex", GPIIndex.ToString());
            pclsid = ret;
        }
        public void GetPropertyPagesCountByIndex(int Index, out int pCount)
        {
            int ret = 0;
            Do(() => { Com.GetPropertyPagesCountByIndex(Index, out ret); }, "GetPropertyPagesCountByIndex", Index.ToString());
            pCount = ret;
        }
        public void Rescan(int GPITypes_Mask)
        {
            // The mask is passed through unchanged; the wrapper does not check its bits.
            Do(() => { Com.Rescan(GPITypes_Mask); }, "Rescan", GPITypes_Mask.ToString());
        }

    }
    public class Com_ISLGPIMgr2 : ErrInfo
    {
        public Com_ISLGPIMgr2(object obj) : base("ISLGPIMgr2")
        {
            // The given object must implement ISLGPIMgr2; Com is assigned only if the cast inside
            // ECast succeeds.
            ECast(obj, () => { Com = (SLGPISERVERDLib.ISLGPIMgr2)obj; });
        }
        private SLGPISERVERDLib.ISLGPIMgr2 Com;
        public override object ComObject { get { return Com; } }

        /// <summary>
        /// Вызывает на экран страницы свойств GPI, расположенного под индексом Index в списке доступных GPI. 
        /// Модальность диалога определяется конкретным GPI. 
        /// </summary>
        public void ShowConfigPagesByIndex2(int Index, UInt64 hwnd)
        {
            // The window handle travels as a 64-bit unsigned integer, so a handle value has to be
            // converted to UInt64 before the call.
            Do(() => { Com.ShowConfigPagesByIndex2(Index, hwnd); }, "ShowConfigPagesByIndex2", Index.ToString());
        }
        /// <summary>
        /// Вызывает на экран страницы свойств GPI, расположенного под именем GPIName в списке доступных GPI. 
        /// Модальность диалога определяется конкретным GPI. 
        /// </summary>
        public void ShowConfigPagesByName2(string GPIName, UInt64 hwnd)
        {
            Do(() => { Com.ShowConfigPagesByName2(GPIName, hwnd); }, "ShowConfigPagesByName2", GPIName);
        }
    }
    public class Com_ISLGPIMgrAddInfo : ErrInfo
    {
        public Com_ISLGPIMgrAddInfo(object obj) : base("ISLGPIMgrAddInfo")
        {
            ECast(obj, () => { Com = (SLGPISERVERDLib.ISLGPIMgrAddInfo)obj; });
        }
        private SLGPISERVERDLib.ISLGPIMgrAddInfo Com;
        public override object ComObject { get { return Com; } }

        /// <summary>
        /// Запрашиваемое свойство
        /// </summary>
        public void GetAddInfo(int GPIIndex, SLGPISERVERDLib.CGPIAddInfoType AddInfoIndex, out String pVal)
        {
            string ret = null;
            // AddInfoIndex selects which piece of information is returned as text; null comes back
            // if the call does not complete.
            Do(() => { Com.GetAddInfo(GPIIndex, AddInfoIndex, out ret); }, "GetAddInfo", GPIIndex.ToString());
            pVal = ret;
        }
        /// <summary>
        /// Запрашиваемое свойство
        /// </summary>
        public void GetAddInfoByName(string GPIName, SLGPISERVERDLib.CGPIAddInfoType AddInfoIndex, out String pVal)
        {
            string ret = null;
            Do(() => { Com.GetAddInfoByName(GPIName, AddInfoIndex, out ret); }, "GetAddInfoByName", GPIName);
            pVal = ret;
        }
    }
    public class Com_ISLInputGPI : ErrInfo
    {
        public Com_ISLInputGPI(object obj) : base("ISLInputGPI") { ECast(obj, () => { Com = (SLGPISERVERDLib.ISLInputGPI)obj; }); }
        private SLGPISERVERDLib.ISLInputGPI Com;
        public override object ComObject { get { return Com; } }
        /// <summary>
        /// Получение событий, предоставляемых данным GPI
        /// </summary>
        public void GetEventsNames(out string pUpEventName, out string pDownEventName)
        {
            string up = null;
            string down = null;
            // Both names come from one native call; each stays null if the call does not complete.
            Do(() => { Com.GetEventsNames(out up, out down); }, "GetEventsNames");
            pUpEventName = up;
            pDownEventName = down;
        }
        /// <summary>
        /// получение статистики по "фронтам" - количеству срабатываний, текущем состоянии сигнала
        /// </summary>
        public void GetStats(out int pCountUp, out int pCountDown, out int pCurrentStateUp)
        {
            int up = 0;
            int down = 0;
            int state = 0;
            // All three values come from one native call and are copied out together; each is 0 if
            // the call does not complete.
            Do(() => { Com.GetStats(out up, out down, out state); }, "GetStats");
            pCountUp = up;
            pCountDown = down;
            pCurrentStateUp = state;
        }
    }
    public class Com_ISLInputGPITime : ErrInfo
    {
        public Com_ISLInputGPITime(object obj) : base("ISLInputGPITime") { ECast(obj, () => { Com = (SLGPISERVERDLib.ISLInputGPITime)obj; }); }
        private SLGPISERVERDLib.ISLInputGPITime Com;
        public override object ComObject { get { return Com; } }
        
        /// <summary>
        /// Возвращает время последнего срабатывания "фронтов" в миллисекундах. Время указывается в стандартном формате счетчика тиков - 
        /// времени, когда Windows была запущена,  в миллисекундах
        /// </summary>
        public void GetLastChangeTime(out UInt32 pTimeInMsUp, out UInt32 pTimeInMsDown)
        {
            UInt32 up = 0;
            UInt32 down = 0;
            // As UInt32 milliseconds these times wrap to 0 after 2^32 ms, about 49.7 days, so an
            // earlier time can be numerically larger than a later one.
            Do(() => { Com.GetLastChangeTime(out up, out down); }, "GetLastChangeTime");
            pTimeInMsUp = up;
            pTimeInMsDown = down;
        }
    }

}
