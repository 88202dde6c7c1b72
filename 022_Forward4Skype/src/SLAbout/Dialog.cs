using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SLAbout;

namespace SLAbout
{
    /// <summary>
    /// Wraps the COM about dialog. If the COM class can't be created, the instance is still
    /// constructed. Show then returns false and SetAddInfo does nothing.
    /// </summary>
    public class Dialog : IDisposable
    {
        private static readonly Guid CLSID = new Guid("92B01CAD-E832-4516-AE94-EB0BD965EDB6");
        private object _aboutObj = null;

        public Dialog()
        {
            // Any failure, including an unregistered class, is swallowed here and leaves _aboutObj
            // null.
            try
            {
                var type = System.Type.GetTypeFromCLSID(CLSID);
                _aboutObj = Activator.CreateInstance(type);
            }
            catch
            {
            }
        }

        public string AboutDlgTitle { get; set; }
        public string ProgramName { get; set; }
        public string VersionNum { get; set; }
        public string ProgramDescr { get; set; }
        public string CopyrightStr { get; set; }
        public string CopyrightCompany { get; set; }

        public bool Show(IntPtr owner, bool showUserLicense)
        {
            var hIns = IntPtr.Zero;
            try
            {
                var sl = _aboutObj as IShowAboutDlgDispatch;
                if (null == sl)
                    return false;

                // Text overrides are optional. They are only sent when the object exposes
                // ISLAboutSetString, and null or empty properties are skipped, so the dialog keeps
                // its own text for those.
                var ss = _aboutObj as ISLAboutSetString;
                if (null != ss)
                {
                    if (!string.IsNullOrEmpty(AboutDlgTitle))
                        ss.SetString(SetStringParamType.SetString_AboutDlgTitle, AboutDlgTitle);

                    if (!string.IsNullOrEmpty(ProgramName))
                        ss.SetString(SetStringParamType.SetString_ProgramName, ProgramName);

                    if (!string.IsNullOrEmpty(VersionNum))
                        ss.SetString(SetStringParamType.SetString_VersionNum, VersionNum);

                    if (!string.IsNullOrEmpty(ProgramDescr))
                        ss.SetString(SetStringParamType.SetString_ProgramDescr, ProgramDescr);

                    if (!string.IsNullOrEmpty(CopyrightStr))
                        ss.SetString(SetStringParamType.SetString_CopyrightStr, CopyrightStr);

                    if (!string.IsNullOrEmpty(CopyrightCompany))
                        ss.SetString(SetStringParamType.SetString_CopyrightCompany, CopyrightCompany);
                }

                // This assembly's module handle goes along with the resource id below, so that id
                // is looked up in this program's resources.
                hIns = Marshal.GetHINSTANCE(this.GetType().Module);
                // The dialog language follows the calling thread's UI culture. Any exception from
                // the COM call makes Show return false.
                sl.ShowAboutDlg2(GetTopLevelWindow(owner).ToInt64(),
                                          hIns.ToInt64(),
                                          32512,
                                          showUserLicense ? SHOW_ABOUT_DLG_MODE_TYPE.SHOW_ABOUT_DLG_LICENSE : SHOW_ABOUT_DLG_MODE_TYPE.SHOW_ABOUT_DLG_MAIN,
                                          System.Threading.Thread.CurrentThread.CurrentUICulture.LCID);
            }
            catch
            {
                return false;
            }
            
            return true;
        }


        /// <summary>
        /// Silently ignored when the dialog object is missing or doesn't expose ISLAboutAddInfo.
        /// </summary>
        public void SetAddInfo(string bstrAddInfo, string bstrButton, string bstrCaption)
        {
            var sl = _aboutObj as ISLAboutAddInfo;
            if (null != sl)
                sl.SetAddInfo(bstrAddInfo, bstrButton, bstrCaption);
        }    


        private IntPtr GetTopLevelWindow(IntPtr wnd)
        {
            return wnd;
        }


        #region IDisposable Members

        /// <summary>
        /// Implementing IDisposable's Dispose method.
        /// </summary>
        /// <see cref="http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpgenref/html/cpconImplementingDisposeMethod.asp"/>
        public void Dispose() 
        {
            Dispose(true);

            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }
                
        
        /// <summary>
        /// Dispose(bool disposing) executes in two distinct scenarios.
        /// If disposing equals true, the method has been called directly
        /// or indirectly by a user's code. Managed and unmanaged resources
        /// can be disposed.
        /// If disposing equals false, the method has been called by the
        /// runtime from inside the finalizer and you should not reference
        /// other objects. Only unmanaged resources can be disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if(!this.disposed)
            {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if( _aboutObj != null )
                {
                  // After this, later Show calls return false and SetAddInfo does nothing.
                  System.Runtime.InteropServices.Marshal.ReleaseComObject( _aboutObj );
                  _aboutObj = null;
                }
                // Note disposing has been done.
                disposed = true;

            }
        }

        /// <summary>
        /// Use C# destructor syntax for finalization code.
        /// This destructor will run only if the Dispose method
        /// does not get called.
        /// It gives your base class the opportunity to finalize.
        /// Do not provide destructors in types derived from this class.
        /// </summary>
        ~Dialog() 
        {      
            Dispose(false);
        }


        #endregion IDisposable Members

        private bool disposed = false;
    }
}
