/*
 * Publishes one capture board's output as an NDI stream through a COM sender. Name, group, session
 * and alpha are plain settable properties. Source is excluded from XML and is rebuilt by setting
 * FDFullName, which looks up the board in the capture device list. Changing Source stops the
 * sender, and only instances built with autoStart true start it again. Start turns the four
 * properties into a parameter text and initializes the sender in sync with the board.
 */
using FDExtSrvd;
using SL2NDIBridgeLib;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Forward4Skype
{
    [Serializable]
    public class NDISender : IDisposable
    {
        /// <summary>
        /// These defaults apply unless the values are overwritten after construction.
        /// </summary>
        public string NdiName { get; set; } = "Forward4Skype";
        public string NdiGroup { get; set; } = "";

        public string Alpha { get; set; } = "none";

        public string NdiSession { get; set; } = "";
        /// <summary>
        /// This stays false with the parameterless constructor, so setting FDFullName on such an
        /// instance selects a board without starting a sender.
        /// </summary>
        private bool autoStart;

        private FDExtObjectsEnumerator.FDObjectInfo _source = new FDExtObjectsEnumerator.FDObjectInfo();
        private ISL2NDICreator _ndiCreator;

        public NDISender()
        {
        }
        public NDISender(bool autoStart_)
        {
            autoStart = autoStart_;
        }
        [XmlIgnore]
        public FDExtObjectsEnumerator.FDObjectInfo Source
        {
            get
            {
                return _source;
            }

            set
            {
                // The running sender is stopped before the swap, so it never stays tied to the
                // previous board.
                if(_source != value)
                {
                    Stop();
                    _source = value;
                    if(autoStart)
                    {
                        Start();
                    }
                }
            }
        }
        public string FDFullName
        {
            get
            {
                return Source.FullName;
            }
            set
            {
                // A blank name keeps the current source unchanged.
                if(string.IsNullOrWhiteSpace(value))
                {
                    return;
                }
                // Takes the first device whose FullName matches exactly, or an empty source if none matches.
                Source = FDExtObjectsEnumerator.FDCaptureDevices.FirstOrDefault(fdDev => fdDev.FullName == value)
                    ?? new FDExtObjectsEnumerator.FDObjectInfo();
            }
        }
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
        [XmlIgnore]
        private ISL2NDISender ndiSender { get; set; }

        public bool Start()
        {
            // Any existing sender is stopped first, so at most one exists per instance.
            if(ndiSender != null)
            {
                Stop();
            }
            if(!Source.Valid)
            {
                return false;
            }
            // With the defaults this gives four lines separated by '\n' and no trailing newline:
            // ndi_name='Forward4Skype', ndi_group='', ndi_session='' and alpha='none'.
            string Param = "ndi_name='" + NdiName + "'\n"
                            + "ndi_group='" + NdiGroup + "'\n"
                            + "ndi_session='" + NdiSession + "'\n"
                            + "alpha='" + Alpha + "'";
            try
            {
                ndiSender = (ISL2NDISender)ndiCreator.CreateSender();
                ndiSender.Init(Param, Source.FullName, ESyncOptions.sync2Board);
            }
            catch(COMException ex)
            {
                // The message lists the board and the full parameter text next to the COM error.
                StringBuilder msgSb = new StringBuilder();
                msgSb
                    .AppendLine("Can't start Forward to NDI Sender")
                    .AppendLine()
                    .AppendLine("Forward capture board: ")
                    .AppendLine(Source.FreandlyName)
                    .AppendLine()
                    .AppendLine("NDI Sender parameters: ")
                    .AppendLine(Param)
                    .AppendLine()
                    .Append("Error: ")
                    .AppendLine(ex.Message);
                MessageBox.Show(msgSb.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            // Returns true only after Init succeeds; an invalid source or a COM failure returns
            // false.
            return true;
        }
        public void Stop()
        {
            // Safe to call repeatedly; after the first call the sender field is null.
            if(ndiSender != null)
            {
                ndiSender.Stop();
                if(Marshal.IsComObject(ndiSender)) Marshal.ReleaseComObject(ndiSender);
                ndiSender = null;
            }
        }

        #region IDisposable Support
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            // Runs the same cleanup from Dispose and from the finalizer, only once, and releases
            // the lazily created creator as well.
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

        ~NDISender()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
