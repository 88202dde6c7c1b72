/*
 * Runs one NDI-to-capture-board receiver. Each instance pairs a board (FDInfo) with an NDI source
 * and a caption, and rebuilds a COM receiver from SL2NDIBridgeLib whenever the source changes.
 * Setting NDISource stops the old receiver and adjusts the caption. Start then picks a pull or
 * normal receiver, applies the crop settings and initializes the receiver against the board's full
 * name and the output region. Caption changes go to the TitleObject that SetTitleObject attaches.
 * GetInfo takes a snapshot for saving, and Dispose releases both the receiver and its creator.
 */
using FDExtSrvd;
using Forward4Skype.Models;
using Forward4Skype.Properties;
using SL2NDIBridgeLib;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Forward4Skype
{
    public class NDIReceiver : IDisposable
    {
        /// <summary>
        /// FDInfo must be set first because the NDISource setter calls Start, which reads
        /// FDInfo.FullName. The setter may take the stream name as caption. The next line then
        /// replaces it with info.Caption, and a null caption becomes empty.
        /// </summary>
        public NDIReceiver(FDExtObjectsEnumerator.FDObjectInfo fdInfo, Info info)
        {
            FDInfo = fdInfo;
            NDISource = info.NDISource ?? new NDISourceImpl();
            Caption = info.Caption;
        }
        public Info GetInfo()
        {
            // Receivers without a usable source produce no snapshot, so callers get null and can
            // skip them.
            if(!NDISource.Valid)
            {
                return null;
            }
            return new Info
            {
                FDFullName = FDInfo.FullName,
                NDISource = NDISource,
                Caption = Caption
            };
        }
        /// <summary>
        /// Snapshot of a receiver for saving. The board is kept by its full name, not by its
        /// object.
        /// </summary>
        public class Info
        {
            public string FDFullName { get; set; }
            public NDISourceImpl NDISource { get; set; }
            public string Caption { get; set; }
        }

        public FDExtObjectsEnumerator.FDObjectInfo FDInfo { get; private set; }        
        private string _caption = string.Empty;
        private NDISourceImpl _ndiSource;
        public NDISourceImpl NDISource
        {
            get
            {
                return _ndiSource;
            }

            set
            {
                // Reference comparison: assigning the same instance again neither stops nor
                // restarts the receiver.
                if(_ndiSource != value)
                {
                    Stop();//остановимся со старым значением
                    // Example: old stream "CAM1" with caption "CAM1" and new stream "CAM2" gives
                    // caption "CAM2", while a caption of "Guest" is kept.
                    if(_ndiSource != null && _ndiSource.StreamName == Caption)
                    {
                        //отказываемся от названия источника, если пользователь его не вводил явно
                        Caption = string.Empty;
                    }
                    // A null value becomes an empty source object, so Start's Valid check always
                    // has an object to test.
                    _ndiSource = value ?? new NDISourceImpl();
                    if(string.IsNullOrEmpty(Caption) && _ndiSource != null)
                    {
                        //если не задан заголовок, берём его от источника
                        Caption = _ndiSource.StreamName;
                    }
                    Start();//запустимся с новым значением
                }
            }
        }
        /// <summary>
        /// Region name and layer are read from settings once, when the instance is built; later
        /// settings changes do not reach this receiver.
        /// </summary>
        private readonly string regionName = Settings.Default.OutRegionName;
        private readonly int regionLayer = Settings.Default.OutRegionLayer;
        public string Caption
        {
            get
            {
                return _caption;
            }
            set
            {
                _caption = value ?? string.Empty;
                // Before a title object is attached, the caption is only stored; SetTitleObject
                // pushes it later.
                if(TObject != null)
                {
                    TObject.SetCaption(_caption, true);
                }
            }
        }
        private ISL2NDICreator _ndiCreator;
        /// <summary>
        /// Created on first use and initialized with the guard event name before any receiver is
        /// made. It lives until Dispose.
        /// </summary>
        private ISL2NDICreator ndiCreator
        {
            get
            {
                if(_ndiCreator == null)
                {
                    _ndiCreator = new SL2NDICreator() as ISL2NDICreator;
                    _ndiCreator.InitGuard(DrateBex.GuardEvent.Name);
                }
                return _ndiCreator;
            }
        }

        private ISL2NDIReceiver ndiReceiver { get; set; }
        private TitleObject TObject { get; set; }

        private void Start()
        {
            // Stopping first keeps at most one receiver alive per instance.
            if(ndiReceiver != null)
            {
                Stop();
            }
            if(!NDISource.Valid)
            {
                return;
            }
            try
            {
                // A pull receiver is used only when OutPrecise is off and the creator supports
                // ISL2NDICreator2; otherwise a normal receiver is created.
                if(Settings.Default.OutPrecise is false && ndiCreator is ISL2NDICreator2 ndiCreator2)
                {
                    ndiReceiver = (ISL2NDIReceiver)ndiCreator2.CreatePullReceiver();
                }
                else
                {
                    ndiReceiver = (ISL2NDIReceiver)ndiCreator.CreateReceiver();
                }
                // Crop is applied before Init. It does nothing if the receiver lacks the crop
                // interface.
                SetCrop(Settings.Default.CropFromLeft, Settings.Default.CropFromTop, Settings.Default.CropFromRight, Settings.Default.CropFromBottom);
                if(ndiReceiver is ISL2NDIReceiver2 ndiReceiver2)
                {
                    // The precise setting is passed as 1 or 0.
                    ndiReceiver2.Init2(NDISource.FullParam, FDInfo.FullName, regionName, regionLayer, Settings.Default.OutPrecise ? 1 : 0);
                }
                else
                {
                    ndiReceiver.Init(NDISource.FullParam, FDInfo.FullName, regionName, regionLayer);
                }
                if(ndiReceiver is ISL2NDIReceiverActivate ndiReceiverActivate)
                {
                    ndiReceiverActivate.Activate(1);
                }
                if(ndiReceiver is ISL2NDIReceiverConfig cfgReceiver)
                {
                    cfgReceiver.SetDebugFlags(Settings.Default.OutDrawDebugCounters ? 1 : 0, Settings.Default.OutTraceDebug ? 1 : 0);
                }
            }
            catch(COMException ex)
            {
                // COM failures are reported in a message box and not rethrown, so the constructor
                // and the NDISource setter return normally.
                MessageBox.Show("Can't start NDI to Forward Receiver\r\n\r\nError: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
        private void Stop()
        {
            // Releasing the runtime wrapper frees the COM receiver right away instead of at
            // garbage collection. Clearing the field makes repeated Stop and Start calls safe.
            if(ndiReceiver != null)
            {
                ndiReceiver.Stop();
                if(Marshal.IsComObject(ndiReceiver)) Marshal.ReleaseComObject(ndiReceiver);
                ndiReceiver = null;
            }
        }

        internal void SetTitleObject(TitleObject titleObject)
        {
            // A null argument leaves any earlier title object in place.
            if(titleObject == null)
            {
                return;
            }
            TObject = titleObject;
            TObject.SetCaption(Caption, false);
            TObject.SetVideoTask(FDInfo.GetVideoTask(), false);
        }

        #region IDisposable Support
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            // The same cleanup runs from Dispose and from the finalizer; disposedValue stops it
            // from running twice.
            if(!disposedValue)
            {
                Stop();
                if(_ndiCreator != null)
                {
                    if(Marshal.IsComObject(_ndiCreator)) Marshal.ReleaseComObject(_ndiCreator);
                    _ndiCreator = null;
                }
                disposedValue = true;
            }
        }

        ~NDIReceiver()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        internal void SetCrop(decimal cropFromLeft, decimal cropFromTop, decimal cropFromRight, decimal cropFromBottom)
        {
            if(ndiReceiver is ISL2NDIReceiverCrop ndiCrop)
            {
                // The decimal settings are converted to double for the COM call.
                ndiCrop.SetCrop((double)cropFromLeft, (double)cropFromTop, (double)cropFromRight, (double)cropFromBottom);
            }
        }
    }
}
