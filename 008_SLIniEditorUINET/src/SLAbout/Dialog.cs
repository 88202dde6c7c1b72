/*
 * Shows an about box through a COM component when it is available, handing it text strings, an
 * owner window, a localization module and the UI culture. The constructor picks the COM object or
 * the plain AboutBox; Show pushes whichever strings are set, loads the executable as the resource
 * module, calls ShowAboutDlg2 and frees the module; Dispose releases the COM object. The text
 * properties are read only inside Show, so they must be set before it is called.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Threading;

namespace SLAbout
{
    /// <summary>
    /// Wraps a COM about-box object; where the native component can't be created, the plain
    /// AboutBox stands in. Other failures are swallowed and show up only as Show returning false.
    /// </summary>
    public class Dialog : IDisposable
    {
        public Dialog()
        {
            try
            {
                // When AboutBox.NativeAvailable is false the COM class is not looked up by its
                // CLSID at all.
                _aboutObj = AboutBox.NativeAvailable ? Activator.CreateInstance(Type.GetTypeFromCLSID(CLSID)) : new AboutBox();
            }
            catch(Exception)
            {
                // The class is not registered: the plain about box stands in.
                _aboutObj = new AboutBox();
            }
        }

        /// <summary>
        /// The finalizer also releases the COM object, because Dispose(bool) ignores its disposing
        /// flag.
        /// </summary>
        ~Dialog() => Dispose(false);

        public string AboutDlgTitle { get; set; }
        public string ProgramName { get; set; }
        public string VersionNum { get; set; }
        public string ProgramDescr { get; set; }
        public string CopyrightStr { get; set; }
        public string CopyrightCompany { get; set; }

        /// <summary>
        /// Returns false when the about object lacks IShowAboutDlgDispatch or anything throws, the
        /// dialog call included; true only after ShowAboutDlg2 returns.
        /// </summary>
        public bool Show(IntPtr owner, bool showUserLicense)
        {
            IntPtr hLocModule = IntPtr.Zero;
            try
            {
                var aboutDlg = _aboutObj as IShowAboutDlgDispatch;
                if (aboutDlg == null)
                    return false;

                // テキストが設定されている場合のみ、呼び出す
                var str = _aboutObj as ISLAboutSetString;
                if (str != null)
                {
                    // An empty or null property leaves the component's own text for that slot
                    // untouched.
                    if (!string.IsNullOrEmpty(AboutDlgTitle))
                        str.SetString((ushort)EAboutString.eAboutString_AboutDlgTitle, AboutDlgTitle);

                    if (!string.IsNullOrEmpty(ProgramName))
                        str.SetString((ushort)EAboutString.eAboutString_ProgramName, ProgramName);

                    if (!string.IsNullOrEmpty(VersionNum))
                        str.SetString((ushort)EAboutString.eAboutString_VersionNum, VersionNum);

                    if (!string.IsNullOrEmpty(ProgramDescr))
                        str.SetString((ushort)EAboutString.eAboutString_ProgramDescr, ProgramDescr);

                    if (!string.IsNullOrEmpty(CopyrightStr))
                        str.SetString((ushort)EAboutString.eAboutString_CopyrightStr, CopyrightStr);

                    if (!string.IsNullOrEmpty(CopyrightCompany))
                        str.SetString((ushort)EAboutString.eAboutString_CopyrightCompany, CopyrightCompany);
                }

                var asm = new StackFrame(1).GetMethod().DeclaringType;

                // ローカライズ用のリソースを読み込む
                hLocModule = AboutBox.NativeAvailable ? Win32.LoadLibrary(Application.ExecutablePath) : IntPtr.Zero;

                // In native mode the top-level ancestor of owner is passed instead of owner
                // itself; both handles travel as 64-bit integers, and showUserLicense picks
                // between the two license display modes.
                aboutDlg.ShowAboutDlg2((AboutBox.NativeAvailable ? GetTopLevelWindow(owner) : owner).ToInt64(), hLocModule.ToInt64(), (short)EDlgTemplate.eDlgTemplate_Default, showUserLicense ? (byte)EShowAboutDlgMode.eShowAboutDlgMode_ShowLicense : (byte)EShowAboutDlgMode.eShowAboutDlgMode_ShowLicense_NoUserLic, Thread.CurrentThread.CurrentUICulture.LCID);
            }
            catch(Exception)
            {
                return false;
            }
            finally
            {
                // ローカライズ用のリソースの開放
                if (hLocModule != IntPtr.Zero) {
                    Win32.FreeLibrary(hLocModule);
                    hLocModule = IntPtr.Zero;
                }
            }
            return true;
        }

        /// <summary>
        /// Silently does nothing when the about object does not implement ISLAboutAddInfo.
        /// </summary>
        public void SetAddInfo(string bstrAddInfo, string bstrButton, string bstrCaption)
        {
            ISLAboutAddInfo in_ = _aboutObj as ISLAboutAddInfo;
            if (in_ != null) in_.SetAddInfo(bstrAddInfo, bstrButton, bstrCaption);
        }

        /// <summary>
        /// Climbs from wnd: a window with WS_CHILD moves to its parent, any other to its owner,
        /// until the next handle is zero; the last nonzero handle is returned, e.g. control → its
        /// form → that form's owner, which has no owner and is returned. A zero wnd returns zero.
        /// </summary>
        private IntPtr GetTopLevelWindow(IntPtr wnd)
        {
            IntPtr lastWnd = wnd;
            IntPtr hWndParent = wnd;
            while (hWndParent != IntPtr.Zero)
            {
                lastWnd = hWndParent;
                hWndParent = (Win32.GetWindowLong(lastWnd, Win32.GWL_STYLE) & Win32.WS_CHILD) != 0 ? Win32.GetParent(lastWnd) : Win32.GetWindow(lastWnd, Win32.GW_OWNER);
            }
            return lastWnd;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Repeat calls do nothing once disposed is set; a COM object is released on both the
        /// Dispose and finalizer paths, while a plain AboutBox is just dropped.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (_aboutObj != null)
            {
                if (Marshal.IsComObject(_aboutObj)) Marshal.ReleaseComObject(_aboutObj);
                _aboutObj = null;
            }

            disposed = true;
        }

        private object _aboutObj;
        private bool disposed = false;

        /// <summary>
        /// Class ID from which the COM about-box object is created.
        /// </summary>
        private static readonly Guid CLSID = new Guid("92B01CAD-E832-4516-AE94-EB0BD965EDB6");
    }
}
