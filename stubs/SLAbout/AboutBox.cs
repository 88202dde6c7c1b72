// Stand-in for the native about-box COM object (CLSID 92B01CAD-E832-4516-AE94-EB0BD965EDB6) that
// SLAbout.Dialog creates: there is no COM here, so off Windows, or where the native class isn't
// registered, the dialog creates this class. It takes the strings and the extra info and shows
// them in a plain Windows Forms box; a string that isn't set comes from the executable's version
// information, as the dialog hands the native box the executable's module.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace SLAbout
{
    public class AboutBox : IShowAboutDlgDispatch, ISLAboutSetString, ISLAboutAddInfo
    {
        /// <summary>Win32 (COM, kernel32, user32) is there only on Windows.</summary>
        internal static readonly bool NativeAvailable = Environment.OSVersion.Platform == PlatformID.Win32NT;

        private readonly string[] _strings = new string[Enum.GetValues(typeof(eSLAboutInfoType)).Length];
        private string _addInfo, _addButton, _addCaption;

        public string GetString(eSLAboutInfoType index) => _strings[(int)index];

        private static string Text(string set, string fromFile) => string.IsNullOrEmpty(set) ? fromFile : set;

        public void SetString(int lIndex, string bstrString)
        {
            _strings[lIndex] = bstrString;
        }

        public void SetAddInfo(string bstrAddInfo, string bstrButton, string bstrCaption)
        {
            _addInfo = bstrAddInfo;
            _addButton = bstrButton;
            _addCaption = bstrCaption;
        }

        public void ShowAboutDlg2(long lParentHwnd, long lModuleHandle, int lIconID, int lUserLicenseRequire, int lLocale)
        {
            var file = FileVersionInfo.GetVersionInfo(Application.ExecutablePath);
            using (var form = new Form())
            {
                var program = Text(GetString(eSLAboutInfoType.eSLAInfoProgramName), file.ProductName);
                form.Text = GetString(eSLAboutInfoType.eSLAInfoAboutDlgTitle) ?? ("About " + program);
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.MinimizeBox = form.MaximizeBox = form.ShowInTaskbar = false;
                form.StartPosition = FormStartPosition.CenterParent;
                form.ClientSize = new Size(380, 190);

                var copyright = string.Join(" ", new[] { Text(GetString(eSLAboutInfoType.eSLAInfoCopyrightStr), file.LegalCopyright), Text(GetString(eSLAboutInfoType.eSLAInfoCopyrightCompany), file.CompanyName) });
                var text = new Label
                {
                    Location = new Point(12, 12),
                    Size = new Size(356, 130),
                    Text = string.Join(Environment.NewLine, new[] { program, Text(GetString(eSLAboutInfoType.eSLAInfoVersionNum), file.FileVersion), Text(GetString(eSLAboutInfoType.eSLAInfoProgramDescr), file.Comments), copyright.Trim() })
                };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(293, 155) };
                form.Controls.Add(text);
                form.Controls.Add(ok);
                form.AcceptButton = form.CancelButton = ok;

                if (!string.IsNullOrEmpty(_addInfo))
                {
                    var more = new Button { Text = _addButton ?? "...", Location = new Point(12, 155), AutoSize = true };
                    more.Click += (s, e) => MessageBox.Show(form, _addInfo, _addCaption ?? form.Text);
                    form.Controls.Add(more);
                }

                form.ShowDialog(Control.FromHandle(new IntPtr(lParentHwnd)));
            }
        }
    }
}
