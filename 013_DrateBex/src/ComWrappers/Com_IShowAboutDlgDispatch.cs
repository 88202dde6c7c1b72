/*
 * Wraps the dialog-display interface of an existing COM object. ShowAboutDlg2 forwards two 64-bit
 * handles, the icon id, the license flag and the locale through Do, so failures are recorded on
 * this wrapper.
 */
using System;
using EvveVex;


namespace DrateBex.ComWrappers
{
    public class Com_IShowAboutDlgDispatch : ErrInfo
    {
        RaldaRex.IShowAboutDlgDispatch Com;

        public Com_IShowAboutDlgDispatch(object obj) : base("IShowAboutDlgDispatch")
        {
            ECast(obj, () => Com = (RaldaRex.IShowAboutDlgDispatch)obj);
        }

        #region Wrapper methods

        public void ShowAboutDlg2(Int64 lParentHwnd, Int64 lModuleHandle, int lIconID, int lUserLicenseRequire, int locale)
        {
            Do(() => Com.ShowAboutDlg2(lParentHwnd, lModuleHandle, lIconID, lUserLicenseRequire, locale), "ShowAboutDlg2");
        }

        #endregion
    }
}
