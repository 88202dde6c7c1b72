/*
 * Creates the about-dialog COM object and wraps that same instance in three interface wrappers:
 * one for extra info, one for strings and one for showing the dialog.
 */
using System;
using DrateBex;

namespace DrateBex.ComWrappers
{
    public class Com_ShowAboutDlg : ErrInfo
    {
        RaldaRex.ShowAboutDlg Com;
        public Com_ISLAboutAddInfo AddInfo;
        public Com_ISLAboutSetString SetString;
        public Com_IShowAboutDlgDispatch Show;

        public Com_ShowAboutDlg() : base("ShowAboutDlg")
        {
            ECreate(() => Com = new RaldaRex.ShowAboutDlg());
            // If creation failed, Com is null, so each ECast returns false and the three wrappers
            // stay invalid. Their calls then do nothing.
            AddInfo = new Com_ISLAboutAddInfo(Com);
            SetString = new Com_ISLAboutSetString(Com);
            Show = new Com_IShowAboutDlgDispatch(Com);
        }

        // Special methods

        public void ShowAboutDlg(Int64 lParentHwnd, Int64 lModuleHandle, int lIconID, int lUserLicenseRequire, int locale)
        {
            // Any failure is recorded on Show, so read Show.LastError, not this object's.
            Show.ShowAboutDlg2(lParentHwnd, lModuleHandle, lIconID, lUserLicenseRequire, locale);
        }
    }
}
