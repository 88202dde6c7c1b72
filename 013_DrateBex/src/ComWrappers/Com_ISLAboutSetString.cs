/*
 * Wraps a COM object's about-string interface, which takes each string with a numeric index. Each
 * named setter passes one fixed index constant to SetString. SetString forwards through Do, so a
 * failure is recorded on this wrapper rather than thrown. Nothing is sent at all if the interface
 * query in the constructor failed.
 */
using DrateBex;

namespace DrateBex.ComWrappers
{
    public class Com_ISLAboutSetString : ErrInfo
    {
        /// <summary>
        /// Indices 0 to 8 select the string slot. For example, SetVersionNum passes 2 and
        /// SetSoftwareTitle passes 8.
        /// </summary>
        const int ID_ABOUT_DLG_TITLE = 0;
        const int ID_ABOUT_PROGRAM_NAME = 1;
        const int ID_ABOUT_VERSION_NUM = 2;
        const int ID_ABOUT_PROGRAM_DESCR = 3;
        const int ID_ABOUT_COPYRIGHT_STR = 4;
        const int ID_ABOUT_COPYRIGHT_COMPANY = 5;
        const int ID_ABOUT_REGISTERED_TO = 6;
        const int ID_ABOUT_PRODUCTS_LIST = 7;
        const int ID_ABOUT_SOFTWARE_TITLE = 8;

        RaldaRex.ISLAboutSetString Com;

        public Com_ISLAboutSetString(object obj) : base("ISLAboutSetString")
        {
            ECast(obj, () => Com = (RaldaRex.ISLAboutSetString)obj);
        }

        #region Wrapper methods

        /// <summary>
        /// The index goes to the COM object unchanged, so callers may pass any int here. This side
        /// does no range check against 0 to 8.
        /// </summary>
        public void SetString(int lIndex, string bstrString)
        {
            Do(() => Com.SetString(lIndex, bstrString), "SetString");
        }

        #endregion


        #region Properties

        public void SetAboutDlgTitle(string value)
        {
            SetString(ID_ABOUT_DLG_TITLE, value);
        }

        public void SetCopyrightCompany(string value)
        {
            SetString(ID_ABOUT_COPYRIGHT_COMPANY, value);
        }

        public void SetCopyrightStr(string value)
        {
            SetString(ID_ABOUT_COPYRIGHT_STR, value);
        }

        public void SetProductsList(string value)
        {
            SetString(ID_ABOUT_PRODUCTS_LIST, value);
        }

        public void SetProgramDescr(string value)
        {
            SetString(ID_ABOUT_PROGRAM_DESCR, value);
        }

        public void SetProgramName(string value)
        {
            SetString(ID_ABOUT_PROGRAM_NAME, value);
        }

        public void SetRegisteredTo(string value)
        {
            SetString(ID_ABOUT_REGISTERED_TO, value);
        }

        public void SetSoftwareTitle(string value)
        {
            SetString(ID_ABOUT_SOFTWARE_TITLE, value);
        }

        public void SetVersionNum(string value)
        {
            SetString(ID_ABOUT_VERSION_NUM, value);
        }

        #endregion
    }
}
