/*
 * Polls boolean GPI inputs exposed by a COM GPI manager and reports which ones have just gone up.
 * InitGPIObjects enumerates every input-type GPI into GPIObjects and enables each one.
 * RescanButtonsGPIs then keeps enabled only those named by a smart button or the Take button.
 * StartListen runs a 50 ms timer whose tick compares each object's up/down counters with the last
 * values it saw. It passes the objects whose counters moved and whose current state is up to
 * OnChangeGPIState.
 */
using System;
using System.Collections.Generic;
using SLGPISERVERDLib;
using System.Windows.Threading;

namespace MivaRia
{
    public class SLGPILibrary
    {
        /// <summary>
        /// Static, so every instance and every clGPIObject's IsEnabled setter share this one
        /// manager.
        /// </summary>
        private static SLGPIMgr GPIMgr = new SLGPIMgrClass();
        /// <summary>
        /// Invoked only with a non-empty list, and only for objects that changed and are currently
        /// up.
        /// </summary>
        public Action<List<clGPIObject>> OnChangeGPIState;
        public DispatcherTimer dt_QueryGPIState = new DispatcherTimer();
        public List<clGPIObject> GPIObjects = new List<clGPIObject>();
        private bool _IsInitialized;
        public Exception LastException;

        public SLGPILibrary()
        {
            // DispatcherTimer raises Tick on the dispatcher of the thread that created it, so the
            // callback runs there too.
            dt_QueryGPIState.Interval = TimeSpan.FromMilliseconds(50.0);
            dt_QueryGPIState.Tick += dt_QueryGPIState_Tick;
        }

        void dt_QueryGPIState_Tick(object sender, EventArgs e)
        {
            List<clGPIObject> l = new List<clGPIObject>();

            foreach (var i in GPIObjects)
            {
                // IsStateChanged must run first: it refreshes CurrentStateUp. Example: CountUp 3
                // becoming 4 with state 1 is reported, while a release that only moves CountDown
                // with state 0 is skipped.
                if (i.IsStateChanged && i.CurrentStateUp == 1) l.Add(i);
            }

            if (OnChangeGPIState != null && l.Count > 0)
                OnChangeGPIState(l);
        }

        public void RescanButtonsGPIs()
        {
            List<clGPIObject> lstEnabled = new List<clGPIObject>();

            List<FDPlayer4VJ.clSmartButton> lstButtons = new List<FDPlayer4VJ.clSmartButton>(FDPlayer4VJ.MainWindow.ButtonsCollection.Buttons);
            // The Take button is scanned alongside the collection's buttons.
            lstButtons.Add(FDPlayer4VJ.MainWindow.w_Main.b_Take);

            foreach (var b in lstButtons)
            {
                if (b.GPIObjName != "")
                {
                    clGPIObject fgo = GetGPIObjectByName(b.GPIObjName);
                    if (fgo == null)
                    {
                        MyApp.ShowDebug(MyApp.DbgType.AppOperation, "RescanButtonsGPIs: can't find GPI signal", 2, b.GPIObjName, b.Name);
                        continue;
                    }
                    // An object that is already enabled keeps its existing GPI. It is added to
                    // lstEnabled even if creating the GPI failed.
                    fgo.IsEnabled = true;
                    lstEnabled.Add(fgo);
                }
            }

            // Any GPI that no button names loses its GPI reference and is no longer polled.
            foreach (var g in GPIObjects)
            {
                if (g.IsEnabled == true && lstEnabled.IndexOf(g) == -1)  //Снятие с прослушивания
                {
                    g.IsEnabled = false;
                }
            }
        }

        private clGPIObject GetGPIObjectByName(string Name)
        {
            foreach (var g in GPIObjects)
            {
                // Exact, case-sensitive match; the first object with that name wins.
                if (g.Name == Name) return g;
            }
            return null;
        }

        public bool IsInitialized
        {
            get { return _IsInitialized; }
        }

        public bool InitGPIObjects()
        {
            int iTotalGPIs = 0;
            _IsInitialized = false;
            // Reset first, so a failed run leaves IsInitialized false with the cause in
            // LastException.
            LastException = null;
            GPIObjects.Clear();

            int nLastIndex, nCurrentId;
            int nGPIDevs = 0;

            try
            {
                GPIMgr.GetCountOfGPIs(out iTotalGPIs);
                nLastIndex = 0;

                while (true)
                {
                    nCurrentId = nLastIndex;
                    clGPIObject gpiObject = new clGPIObject();
                    
                    GPIMgr.GetCountOfGPIs(out nGPIDevs);

                    // The manager moves nLastIndex past the next valid entry. If the index does
                    // not advance, enumeration has ended.
                    GPIMgr.GetNextValidGPIInfo(ref nLastIndex, out gpiObject.Name, out gpiObject.Type);

                    if (nLastIndex == nCurrentId) 
                        break;

                    if (gpiObject.Type == CGPITypes.GPIT_InputBool)
                    {
                        // Cursor moving from 0 to 1 gives Index 0.
                        gpiObject.Index = nLastIndex - 1;
                        GPIObjects.Add(gpiObject);
                        // Added before enabling. If GPI creation throws, the object stays listed
                        // but disabled.
                        gpiObject.IsEnabled = true;
                    }

                }   
            }
            catch (Exception ex) 
            {
                LastException = ex;
                return false;
            }
            _IsInitialized = true;
            return true;
        }

        public void StartListen()
        {
            dt_QueryGPIState.Start();
        }

        public void StopListen()
        {
            dt_QueryGPIState.Stop();
        }

        public void CloseGPIObjects()
        {
            StopListen();
            foreach (var g in GPIObjects)
                g.GPI = null;

            GPIObjects.Clear();
            // Clears the shared static manager used by every instance.
            GPIMgr = null;
            GC.Collect();
        }
        public class clGPIObject
        {
            public int Index;
            private bool _IsEnabled;
            public string Name;
            public CGPITypes Type = CGPITypes.GPIT_TotalTypes;
            public SLGPI GPI;
            public int CountUp;
            public int CountDown;
            public int CurrentStateUp;


            public bool IsEnabled
            {
                get { return _IsEnabled; }
                set
                {
                    if (value)
                    {
                        // Repeated enables are no-ops, so the GPI is not recreated.
                        if (_IsEnabled) 
                            return;
                        try
                        {
                            object obj;
                            GPIMgr.CreateGPIByName(Name, out obj);
                            GPI = obj as SLGPI;
                            // Takes baseline counters, so the first IsStateChanged compares
                            // against the counts at creation.
                            GetStats();
                        }
                        catch (Exception )
                        {
                            _IsEnabled = false;
                            return;
                        }
                    }
                    else
                    {
                        GPI = null;
                    }
                    
                    _IsEnabled = value;
                }
            }

            public void GetStats()
            {
                if (GPI == null) return;
                GPI.GetStats(ref CountUp, ref CountDown, ref CurrentStateUp);
            }

            public bool IsStateChanged
            {
                get
                {
                    // Disabled objects never report a change.
                    if (GPI == null) return false;

                    int UpCount = 0, DownCount = 0;
                    
                    GPI.GetStats(ref UpCount, ref DownCount, ref CurrentStateUp);
                    bool res = false;
                    // Several transitions between two polls still yield a single change.
                    if (UpCount != CountUp || DownCount != CountDown) res = true;
                    CountUp = UpCount;
                    CountDown = DownCount;
                    return res;
                }
            }

           
        }
    }
}
