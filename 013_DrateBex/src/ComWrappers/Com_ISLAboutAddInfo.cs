/*
 * Wraps the about-dialog add-info interface of an existing COM object. The constructor queries the
 * interface, and SetAddInfo forwards its three strings through Do, so a failure is recorded rather
 * than thrown.
 */
using DrateBex;

namespace DrateBex.ComWrappers
{
    public class Com_ISLAboutAddInfo : ErrInfo
    {
        RaldaRex.ISLAboutAddInfo Com;

        public Com_ISLAboutAddInfo(object obj) : base("ISLAboutAddInfo")
        {
            ECast(obj, () => Com = (RaldaRex.ISLAboutAddInfo)obj);
        }

        #region Wrapper methods

        public void SetAddInfo(string bstrAddInfo, string bstrButton, string bstrCaption)
        {
            Do(() => Com.SetAddInfo(bstrAddInfo, bstrButton, bstrCaption), "SetAddInfo");
        }

        #endregion

    }
}
