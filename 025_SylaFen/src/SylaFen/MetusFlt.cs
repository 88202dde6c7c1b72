/*
 * A dialog that edits a folder filter kept as a one-element XML string. The constructor parses the
 * filter into a number box for the folder ID and a check box for subfolders. The Filter property
 * builds new XML from those two controls, whichever button closed the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace SylaFen
{
    /// <summary>
    /// Фильтр Metus: папка (ID объекта Bin, 0 - корень проекта) и обход вложенных папок.
    /// Filter - XML вида &lt;Filter Folder="…" WithSubfolders="True|False" /&gt;
    /// </summary>
    public class MetusFlt : Form
    {
        private NumericUpDown nudFolder = new NumericUpDown();
        private CheckBox cbSubfolders = new CheckBox();

        public MetusFlt(string filter, MamInfo mam)
        {
            this.Text = "Фильтр: " + mam.MamName;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MinimizeBox = this.MaximizeBox = false;
            this.ClientSize = new Size(300, 110);
            Label l = new Label { Text = "Папка (ID):", Location = new Point(10, 14), AutoSize = true };
            this.nudFolder.SetBounds(120, 10, 170, 20);
            // Minimum stays at the NumericUpDown default of 0, so the box takes no negative IDs.
            this.nudFolder.Maximum = int.MaxValue;
            this.cbSubfolders.Text = "Включая вложенные папки";
            this.cbSubfolders.SetBounds(10, 40, 280, 20);
            this.cbSubfolders.Checked = true;
            // Any failure here is swallowed and keeps the defaults of folder 0 with subfolders on.
            // Failures include empty or malformed XML, no Filter root, a missing or non-numeric
            // Folder, or a value outside the box's range. Folder is read first, so such a failure
            // also skips WithSubfolders.
            try
            {
                XmlDocument xml = new XmlDocument();
                xml.LoadXml(filter);
                this.nudFolder.Value = Convert.ToInt32(xml["Filter"].GetAttribute("Folder"));
                string sub = xml["Filter"].GetAttribute("WithSubfolders");
                // An absent attribute reads as "" and counts as on. Otherwise only "True" in any
                // letter case turns it on, so "1" or "yes" leave it off.
                this.cbSubfolders.Checked = sub == "" || sub.Equals("True", StringComparison.CurrentCultureIgnoreCase);
            }
            catch { }
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(130, 75) };
            Button cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Location = new Point(215, 75) };
            this.Controls.AddRange(new Control[] { l, this.nudFolder, this.cbSubfolders, ok, cancel });
            this.AcceptButton = ok;
            this.CancelButton = cancel;
        }

        public string Filter
        {
            get
            {
                XmlDocument xml = new XmlDocument();
                XmlElement el = xml.CreateElement("Filter");
                // Written as, for example, Folder="12" WithSubfolders="False", the forms the
                // constructor parses back.
                el.SetAttribute("Folder", ((int)this.nudFolder.Value).ToString());
                el.SetAttribute("WithSubfolders", this.cbSubfolders.Checked.ToString());
                xml.AppendChild(el);
                return xml.OuterXml;
            }
        }
    }
}
