/*
 * Shows the program's settings in a tabbed dialog that closes with OK or Cancel. It covers the SQL
 * Server connection, archive folders and name, the video and audio archive flags, name templates
 * for advertising and announcement blocks with a live sample, the language, and the paths of two
 * external programs that are checked by their file version info. The constructor copies values
 * from the settings object prf into the controls, and the OK handler copies them back and calls
 * SaveToConfig. On a first run the connection group is editable, and OK yields DialogResult.OK
 * only after CheckDB has connected and found all five config keys, whose values it loads into the
 * controls. Both template boxes share one context menu that inserts placeholder tokens into
 * whichever box btn names.
 */
using ZenleLor.Common;
using ZenleLor.Common.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace ZenleLor.Common
{
    public class Preferens : Form
    {
        /// <summary>
        /// Seeded from prf.ConnectionString; CheckDB and the OK handler overwrite its server,
        /// database, user and password from the text boxes, so any other connection-string options
        /// carry over unchanged.
        /// </summary>
        private SqlConnectionStringBuilder cs;
        private ProgSettings prf;
        /// <summary>
        /// Written by CheckDB: true when the last check found all five config keys, false on any
        /// failure.
        /// </summary>
        private bool truedb = true;
        /// <summary>
        /// Caches the last CheckDB result (0, -1 or -2); -10 means no check has run since the form
        /// opened or since the server text last changed.
        /// </summary>
        private int chdb = -10;
        /// <summary>
        /// Holds tmplOfRclm's TabIndex while the context menu is open, so cmbt5_Closed can put it
        /// back.
        /// </summary>
        private int postmpl;
        /// <summary>
        /// Selects the template box that the context menu writes to: 1 targets tmplOfRclm, and any
        /// other value (button6 sets 3) targets tmplOfAnounce.
        /// </summary>
        private int btn = 0;
        /// <summary>
        /// True when the form was opened with second == false; this flag picks which controls are
        /// editable and makes OK test the database first.
        /// </summary>
        private bool beginrun;
        private IContainer components = null;
        private FolderBrowserDialog fbd;
        private ContextMenuStrip cmbt5;
        private ToolStripMenuItem defaultTemplateRBNIDDDMMToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem insertTheNameOfParentBlockBLOCKToolStripMenuItem;
        private ToolStripMenuItem insertTheNumberOfTheBlockInTheParentBlockNIBToolStripMenuItem;
        private ToolStripMenuItem insertTheNumberOfTheBlockInTheDayNIDToolStripMenuItem;
        private ToolStripMenuItem insertTheCurrentDayDDToolStripMenuItem;
        private ToolStripMenuItem insertTheCurrentMonthMMToolStripMenuItem;
        private ToolStripMenuItem insertTheCurrentYearYYToolStripMenuItem;
        public Button tpbtn;
        public Button oabtn;
        private Label label1;
        private TextBox ArNm;
        private CheckBox ArV;
        private CheckBox ArA;
        private TextBox ArPt;
        private Button button1;
        private Label label2;
        private GroupBox groupBox1;
        private Label label3;
        private Button button2;
        private TextBox UsrPsw;
        private Label label6;
        private TextBox UserNm;
        private Label label5;
        private TextBox DataBs;
        private Label label4;
        private TextBox DataSrc;
        private Button button3;
        private Button button4;
        private Label label7;
        private ComboBox Lang;
        private GroupBox groupBox2;
        private Label label8;
        private TextBox pathToTitlePreview;
        private Label label10;
        private Label label9;
        private TextBox pathToOnAir;
        private NumericUpDown exemplarOfOnAir;
        private GroupBox groupBox3;
        private Label label13;
        private Label label12;
        private TextBox tmplOfRclm;
        private Label label11;
        private Label label14;
        private Button button5;
        private Button button6;
        private TextBox tmplOfAnounce;
        private Label label15;
        private Label label16;
        private Label label17;
        private Button button7;
        private TextBox ArPtOA;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private TabPage tabPage3;
        private TabPage tabPage4;
        private TextBox PrefixForName;
        private Label label19;
        private TextBox PrefixForAge;
        private Label label18;
        private Label label20;
        private ToolStripMenuItem insertTheNameOfTemplateOfTheBlockTNToolStripMenuItem;
        private GroupBox groupBox4;
        private TextBox slini_descr;
        private Label label21;
        private CheckBox IncludeBlockNames;

        /// <summary>
        /// The second flag decides the mode: false unlocks the connection group, archive path and
        /// its browse button; true unlocks the name, prefixes, template and description groups
        /// instead.
        /// </summary>
        public Preferens(bool second)
        {
            this.InitializeComponent();
            this.beginrun = !second;
            this.ArNm.Text = this.prf.arcname;
            this.truedb = second;
            // Chained assignment: every control on the left gets the same beginrun value.
            this.groupBox1.Enabled = this.ArPt.Enabled = this.button1.Enabled = this.ArPtOA.Enabled = this.button7.Enabled = this.beginrun;
            this.PrefixForAge.Enabled = this.PrefixForName.Enabled = this.groupBox3.Enabled = this.groupBox4.Enabled = this.ArNm.Enabled = !this.beginrun;
            // With neither flag stored, video is switched on, because ArV_CheckedChanged keeps at
            // least one of the two boxes checked.
            if (!this.prf.arcvd && !this.prf.arcau)
            {
                this.ArV.Checked = true;
                this.ArA.Checked = false;
            }
            else
            {
                // Audio first: video starts checked, and clearing it while audio is off checks it again.
                this.ArA.Checked = this.prf.arcau;
                this.ArV.Checked = this.prf.arcvd;
            }
            this.ArPt.Text = this.prf.arcdir;
            this.ArPtOA.Text = this.prf.arcdirOA;
            this.cs = new SqlConnectionStringBuilder(this.prf.ConnectionString);
            this.DataSrc.Text = this.cs.DataSource;
            this.DataBs.Text = this.cs.InitialCatalog;
            this.UserNm.Text = this.cs.UserID;
            this.UsrPsw.Text = this.cs.Password;
            // Index 1 is Russian and 0 is English, the same mapping the OK handler uses to write
            // culture back; culture must be at least two characters long or Substring throws.
            this.Lang.SelectedIndex = this.prf.culture.Substring(0, 2).Equals("ru") ? 1 : 0;
            this.pathToTitlePreview.Text = this.prf.TitlePreviewPath;
            this.pathToOnAir.Text = this.prf.OnAirPath;
            this.exemplarOfOnAir.Value = this.prf.OnAirExemplar;
            this.tmplOfRclm.Text = this.prf.tmplOfNameRB;
            this.tmplOfAnounce.Text = this.prf.tmplOfNameAB;
            this.PrefixForAge.Text = this.prf.prefixForAge;
            this.PrefixForName.Text = this.prf.prefixForName;
            this.IncludeBlockNames.Checked = this.prf.includeBlockNames;
            this.slini_descr.Text = this.prf.DescrParam;
            // Assigning tmplOfRclm and tmplOfAnounce above has already fired textBox1_TextChanged,
            // so the red sample labels are filled before the form is shown.
            if (Shilding.CanWork != 1)
                this.Text += this.prf.numstrOfOffice;
            // Overrides the value set for these two controls earlier in the constructor, so the
            // on-air archive path and its browse button end up editable only when beginrun is
            // false.
            this.ArPtOA.Enabled = this.button7.Enabled = !this.beginrun;
        }

        /// <summary>
        /// Shared by button1 (archive path ArPt) and button7 (on-air archive path ArPtOA); the
        /// sender picks which box seeds the folder dialog and receives the result.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            if (sender.Equals(this.button1))
                this.fbd.SelectedPath = this.ArPt.Text;
            else
                this.fbd.SelectedPath = this.ArPtOA.Text;
            // On Cancel the text box keeps its old value.
            if (this.fbd.ShowDialog() != DialogResult.OK)
                return;
            if (sender.Equals(this.button1))
                this.ArPt.Text = this.fbd.SelectedPath;
            else
                this.ArPtOA.Text = this.fbd.SelectedPath;
        }

        /// <summary>
        /// Stores the result in chdb so that a following OK press on a first run does not
        /// reconnect.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            this.chdb = this.CheckDB();
            switch (this.chdb)
            {
                // -2: the server answered, but the config query failed or lacked one of the five
                // keys; -1: the connection could not be opened.
                case -2:
                    MessageBox.Show(Resources.CAnotherDB, Resources.ErrorDBHdr);
                    break;
                case -1:
                    MessageBox.Show(Resources.CFldMsg, Resources.ErrorHdr);
                    break;
                default:
                    MessageBox.Show(Resources.CSuccMsg, Resources.CSuccHdr);
                    break;
            }
        }

        /// <summary>
        /// OK handler; the form's AcceptButton, so Enter also runs it.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            if (this.beginrun)
            {
                // Re-checks only when no result is cached; a cached -1 or -2 keeps OK failing
                // until the server text changes or the Check button succeeds.
                if (this.chdb == -10)
                    this.chdb = this.CheckDB();
                // Setting DialogResult on a form shown with ShowDialog closes it, but execution
                // still continues through the saving code below.
                if (this.chdb != 0)
                {
                    this.DialogResult = DialogResult.Cancel;
                }
                else
                {
                    // Builds the connection string that gets stored from the current text boxes,
                    // which the cached check may not have used if only the database, user or
                    // password box changed.
                    this.cs.DataSource = this.DataSrc.Text;
                    this.cs.InitialCatalog = this.DataBs.Text;
                    this.cs.UserID = this.UserNm.Text;
                    this.cs.Password = this.UsrPsw.Text;
                    this.prf.ConnectionString = this.cs.ConnectionString;
                    // The main archive path is stored only here, on a first run with a good
                    // connection; on other runs ArPt is disabled.
                    this.prf.arcdir = this.ArPt.Text;
                    this.ArNm.Text = this.prf.arcname;
                    if (Shilding.CanWork != 1)
                        this.ArPtOA.Text = this.prf.arcdirOA;
                    this.ArA.Checked = this.prf.arcau;
                    this.ArV.Checked = this.prf.arcvd;
                    this.tmplOfAnounce.Text = this.prf.tmplOfNameAB;
                    this.tmplOfRclm.Text = this.prf.tmplOfNameRB;
                    this.DialogResult = DialogResult.OK;
                }
            }
            else
                this.DialogResult = DialogResult.OK;
            // Runs in every branch, including the one that set DialogResult.Cancel, so the
            // remaining fields are always written and saved.
            this.prf.arcname = this.ArNm.Text;
            if (Shilding.CanWork != 1)
                this.prf.arcdirOA = this.ArPtOA.Text;
            this.prf.arcvd = this.ArV.Checked;
            this.prf.arcau = this.ArA.Checked;
            this.prf.prefixForAge = this.PrefixForAge.Text;
            this.prf.prefixForName = this.PrefixForName.Text;
            this.prf.includeBlockNames = this.IncludeBlockNames.Checked;
            this.prf.tmplOfNameRB = this.tmplOfRclm.Text;
            this.prf.tmplOfNameAB = this.tmplOfAnounce.Text;
            // Inverse of the constructor mapping: index 0 gives en-US, anything else gives ru-RU.
            this.prf.culture = this.Lang.SelectedIndex == 0 ? "en-US" : "ru-RU";
            this.prf.OnAirPath = this.pathToOnAir.Text;
            this.prf.TitlePreviewPath = this.pathToTitlePreview.Text;
            // The NumericUpDown range is 1 to 65535 (set in InitializeComponent), so the decimal
            // always fits in an int.
            this.prf.OnAirExemplar = Convert.ToInt32(this.exemplarOfOnAir.Value);
            this.prf.DescrParam = this.slini_descr.Text;
            // The archive directory is created from ArPt and both flags only after the settings
            // have been written.
            this.prf.SaveToConfig();
            Service.CreateArchiveDirectory(this.ArPt.Text, this.ArV.Checked, this.ArA.Checked);
        }

        /// <summary>
        /// Shared by ArV and ArA: if the change leaves both boxes clear, the box just cleared is
        /// checked again, so at least one always stays checked. Re-checking fires this handler once
        /// more, which then returns early.
        /// </summary>
        private void ArV_CheckedChanged(object sender, EventArgs e)
        {
            if (this.ArA.Checked || this.ArV.Checked)
                return;
            (sender as CheckBox).Checked = true;
        }

        /// <summary>
        /// Shared by ArPt and ArPtOA; normalises the path after editing. Example: `\\srv\\share\`
        /// collapses to `\srv\share\`, loses the trailing slash to give `\srv\share`, then gets a
        /// leading backslash back to give `\\srv\share`.
        /// </summary>
        private void ArPt_Validated(object sender, EventArgs e)
        {
            if ((sender as TextBox).Text.Length > 0)
            {
                // One Replace pass only halves a run of backslashes (four become two), so the loop
                // repeats until no pair is left.
                while ((sender as TextBox).Text.IndexOf("\\\\") != -1)
                    (sender as TextBox).Text = (sender as TextBox).Text.Replace("\\\\", "\\");
                (sender as TextBox).Text = (sender as TextBox).Text.Trim();
                // Collapsing leaves at most one trailing backslash, so a single removal is enough.
                if ((sender as TextBox).Text.EndsWith("\\"))
                    (sender as TextBox).Text = (sender as TextBox).Text.Substring(0, (sender as TextBox).Text.Length - 1);
                // Collapsing turns a UNC prefix into a single backslash; this restores the double
                // one.
                if ((sender as TextBox).Text.StartsWith("\\"))
                    (sender as TextBox).Text = "\\" + (sender as TextBox).Text;
            }
            // Empty text, including text that was only whitespace before Trim, falls back to
            // C:\TVARC.
            if (!((sender as TextBox).Text == ""))
                return;
            (sender as TextBox).Text = "C:\\TVARC";
        }

        /// <summary>
        /// Shared by tpbtn (title preview) and oabtn (OnAir). Both path boxes are read-only, so
        /// this dialog is the only way to set them through the UI.
        /// </summary>
        private void tpbtn_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                openFileDialog.Filter = Resources.ExeFiles;
                openFileDialog.Multiselect = false;
                openFileDialog.CheckFileExists = true;
                openFileDialog.CheckPathExists = true;
                if (sender.Equals(this.tpbtn))
                {
                    try
                    {
                        // An empty or invalid current path makes GetFullPath throw, which falls
                        // back to Program Files.
                        openFileDialog.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(this.pathToTitlePreview.Text));
                    }
                    catch
                    {
                        openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                    }
                    if (openFileDialog.ShowDialog() != DialogResult.OK)
                        return;
                    this.pathToTitlePreview.Text = openFileDialog.FileName;
                    // A file whose ProductName is not exactly SLTitlePreview is rejected: a
                    // warning is shown and the path box is cleared.
                    if (!(FileVersionInfo.GetVersionInfo(openFileDialog.FileName).ProductName != "SLTitlePreview"))
                        return;
                    MessageBox.Show("Выбранная программа не является программой \"SL Title Preview\"", "Выбран не SLTitlePreview", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    this.pathToTitlePreview.Text = "";
                }
                else
                {
                    try
                    {
                        openFileDialog.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(this.pathToOnAir.Text));
                    }
                    catch
                    {
                        openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                    }
                    if (openFileDialog.ShowDialog() != DialogResult.OK)
                        return;
                    this.pathToOnAir.Text = openFileDialog.FileName;
                    // The OnAir executable is identified by an InternalName that starts with
                    // "SolreTia", not by its product name.
                    if (!(FileVersionInfo.GetVersionInfo(openFileDialog.FileName).InternalName.StartsWith("SolreTia")))
                    {
                        MessageBox.Show("Выбранная программа не является программой \"SolreTia\"", "Выбран не OnAir", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        this.pathToOnAir.Text = "";
                    }
                }
            }
        }

        /// <summary>
        /// Shared TextChanged handler for both templates; renders a sample name with fixed
        /// arguments and the current time into the red label under the edited box.
        /// </summary>
        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            if (sender.Equals(this.tmplOfRclm))
            {
                // Sample words follow the stored prf.culture, not the Lang combo, so changing the
                // language in the dialog does not change the preview until it is saved and
                // reopened.
                if (this.prf.culture.Substring(0, 2).Equals("ru", StringComparison.CurrentCultureIgnoreCase))
                    this.label13.Text = Service.CreateNameByTemplate(this.tmplOfRclm.Text, "Передача", 3, 12, DateTime.Now, "РКЛМ");
                else
                    this.label13.Text = Service.CreateNameByTemplate(this.tmplOfRclm.Text, "Program", 3, 12, DateTime.Now, "ADVR");
            }
            else if (this.prf.culture.Substring(0, 2).Equals("ru", StringComparison.CurrentCultureIgnoreCase))
                this.label16.Text = Service.CreateNameByTemplate(this.tmplOfAnounce.Text, "Передача", 3, 12, DateTime.Now, "АНС");
            else
                this.label16.Text = Service.CreateNameByTemplate(this.tmplOfAnounce.Text, "Program", 3, 12, DateTime.Now, "ANN");
        }

        /// <summary>
        /// Shared by the seven insert items; each item's Tag holds the token ([BLOCK], [NIB],
        /// [NID], [DD], [MM], [YY], [TN]), which replaces the current selection in the box chosen
        /// by btn.
        /// </summary>
        private void insertTheNameOfParentBlockBLOCKToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int selectionStart;
            if (this.btn == 1)
            {
                // The caret position is saved first because assigning Text resets the selection.
                // Example: text AB with the caret at 1 and tag [DD] gives A[DD]B with the caret at
                // 5.
                selectionStart = this.tmplOfRclm.SelectionStart;
                this.tmplOfRclm.Text = this.tmplOfRclm.Text.Substring(0, this.tmplOfRclm.SelectionStart) + (sender as ToolStripMenuItem).Tag.ToString() + this.tmplOfRclm.Text.Substring(this.tmplOfRclm.SelectionStart + this.tmplOfRclm.SelectionLength);
                this.tmplOfRclm.SelectionLength = 0;
                this.tmplOfRclm.SelectionStart = selectionStart + (sender as ToolStripMenuItem).Tag.ToString().Length;
            }
            else
            {
                selectionStart = this.tmplOfAnounce.SelectionStart;
                this.tmplOfAnounce.Text = this.tmplOfAnounce.Text.Substring(0, this.tmplOfAnounce.SelectionStart) + (sender as ToolStripMenuItem).Tag.ToString() + this.tmplOfAnounce.Text.Substring(this.tmplOfAnounce.SelectionStart + this.tmplOfAnounce.SelectionLength);
                this.tmplOfAnounce.SelectionLength = 0;
                this.tmplOfAnounce.SelectionStart = selectionStart + (sender as ToolStripMenuItem).Tag.ToString().Length;
            }
        }

        /// <summary>
        /// Replaces the whole template with the text between the first parenthesis pair in the menu
        /// item's caption, which comes from resources; the caption must contain "(" before ")".
        /// </summary>
        private void defaultTemplateRBNIDDDMMToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string text = (sender as ToolStripMenuItem).Text;
            // Example: a caption of the form "Default (X)" yields X.
            string str = text.Substring(text.IndexOf("(") + 1, text.IndexOf(")") - text.IndexOf("(") - 1);
            if (this.btn == 1)
                this.tmplOfRclm.Text = str;
            else
                this.tmplOfAnounce.Text = str;
        }

        /// <summary>
        /// Shared by button5 (advertising template) and button6 (announcement template).
        /// </summary>
        private void button5_Click(object sender, EventArgs e)
        {
            // Aligns the menu's right edge with button5's right edge and opens it one pixel below
            // that button's bottom, using the button's parent offset within the form.
            int x = this.button5.Parent.Left + this.button5.Right - this.cmbt5.Width;
            int y = this.button5.Parent.Top + this.button5.Bottom + 1;
            // The value set here decides which box the menu items write to until the next button
            // press.
            this.btn = sender.Equals(this.button5) ? 1 : 3;
            this.cmbt5.Show(this, x, y);
        }

        /// <summary>
        /// Opening and Closed work as a pair: Opening saves the TabIndex in postmpl and sets it to
        /// 0, and Closed restores it.
        /// </summary>
        private void cmbt5_Opening(object sender, CancelEventArgs e)
        {
            this.postmpl = this.tmplOfRclm.TabIndex;
            tmplOfRclm.TabIndex = 0;
        }

        private void cmbt5_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            tmplOfRclm.TabIndex = this.postmpl;
        }

        /// <summary>
        /// Returns 0 when all five config keys are present, -2 when the config query fails or any
        /// key is missing, and -1 when opening the connection throws. As a side effect, the values
        /// read are loaded into the name, flag and template controls.
        /// </summary>
        private int CheckDB()
        {
            this.cs.DataSource = this.DataSrc.Text;
            this.cs.InitialCatalog = this.DataBs.Text;
            this.cs.UserID = this.UserNm.Text;
            this.cs.Password = this.UsrPsw.Text;
            using (SqlConnection sqlConnection = new SqlConnection(this.cs.ConnectionString))
            {
                try
                {
                    // If Open returns without throwing but the state is not Open, the method
                    // returns 0 without reading config.
                    sqlConnection.Open();
                    if (sqlConnection.State != ConnectionState.Open)
                        return 0;
                    using (SqlCommand sqlCommand = new SqlCommand("SELECT * FROM config", sqlConnection))
                    {
                        try
                        {
                            SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
                            // Bit mask of the keys seen: Name 1, AnounceTemplate 2,
                            // ReclameTemplate 4, Video 8, Audio 16; duplicate rows overwrite the
                            // control but leave the bit unchanged.
                            int found = 0;
                            while (sqlDataReader.Read())
                            {
                                switch (sqlDataReader["key"].ToString())
                                {
                                    case "Name":
                                        this.ArNm.Text = sqlDataReader["value"].ToString();
                                        found |= 1;
                                        break;
                                    case "Video":
                                        // True when the value is non-null and non-empty and its
                                        // trimmed upper-case form occurs in the list string, e.g.
                                        // "yes" becomes YES and matches. Setting Checked fires
                                        // ArV_CheckedChanged, which can turn a box back on.
                                        this.ArV.Checked = sqlDataReader["value"] != DBNull.Value && !string.IsNullOrEmpty(sqlDataReader["value"].ToString()) && "ENABLED ON 1 TRUE YES".IndexOf(sqlDataReader["value"].ToString().Trim().ToUpper()) != -1;
                                        found |= 8;
                                        break;
                                    case "Audio":
                                        this.ArA.Checked = sqlDataReader["value"] != DBNull.Value && !string.IsNullOrEmpty(sqlDataReader["value"].ToString()) && "ENABLED ON 1 TRUE YES".IndexOf(sqlDataReader["value"].ToString().Trim().ToUpper()) != -1;
                                        found |= 16;
                                        break;
                                    case "AnounceTemplate":
                                        this.tmplOfAnounce.Text = sqlDataReader["value"].ToString();
                                        found |= 2;
                                        break;
                                    case "ReclameTemplate":
                                        this.tmplOfRclm.Text = sqlDataReader["value"].ToString();
                                        found |= 4;
                                        break;
                                }
                            }
                            // 31 is 1+2+4+8+16, so every key must appear at least once.
                            if (found == 31)
                            {
                                this.truedb = true;
                                return 0;
                            }
                            this.truedb = false;
                            return -2;
                        }
                        catch
                        {
                            // A failing query or read counts as the wrong database (-2), not as a
                            // connection failure.
                            this.truedb = false;
                            return -2;
                        }
                    }
                }
                catch
                {
                    // Open or command creation failed; reported by button2_Click as a connection
                    // error.
                    this.truedb = false;
                    return -1;
                }
            }
        }

        /// <summary>
        /// Wired only to DataSrc.TextChanged; clearing the cache makes the next OK press on a first
        /// run connect again.
        /// </summary>
        private void DataSrc_TextChanged(object sender, EventArgs e)
        {
            this.chdb = -10;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout and connects the shared handlers. ArV and ArA share one CheckedChanged
        /// handler, as do button1 and button7, tpbtn and oabtn, button5 and button6, and the two
        /// template boxes; the seven token items share one Click handler and differ only by Tag.
        /// button4 returns Cancel, and exemplarOfOnAir runs from 1 to 65535 with a default of 1024.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Preferens));
            this.label1 = new Label();
            this.ArNm = new TextBox();
            this.ArV = new CheckBox();
            this.ArA = new CheckBox();
            this.ArPt = new TextBox();
            this.button1 = new Button();
            this.fbd = new FolderBrowserDialog();
            this.label2 = new Label();
            this.groupBox1 = new GroupBox();
            this.button2 = new Button();
            this.UsrPsw = new TextBox();
            this.label6 = new Label();
            this.UserNm = new TextBox();
            this.label5 = new Label();
            this.DataBs = new TextBox();
            this.label4 = new Label();
            this.DataSrc = new TextBox();
            this.label3 = new Label();
            this.button3 = new Button();
            this.button4 = new Button();
            this.label7 = new Label();
            this.Lang = new ComboBox();
            this.groupBox2 = new GroupBox();
            this.exemplarOfOnAir = new NumericUpDown();
            this.label10 = new Label();
            this.oabtn = new Button();
            this.label9 = new Label();
            this.pathToOnAir = new TextBox();
            this.tpbtn = new Button();
            this.label8 = new Label();
            this.pathToTitlePreview = new TextBox();
            this.groupBox3 = new GroupBox();
            this.label20 = new Label();
            this.label16 = new Label();
            this.button6 = new Button();
            this.tmplOfAnounce = new TextBox();
            this.label15 = new Label();
            this.button5 = new Button();
            this.label14 = new Label();
            this.label13 = new Label();
            this.tmplOfRclm = new TextBox();
            this.label12 = new Label();
            this.label11 = new Label();
            this.cmbt5 = new ContextMenuStrip(this.components);
            this.defaultTemplateRBNIDDDMMToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItem1 = new ToolStripSeparator();
            this.insertTheNameOfParentBlockBLOCKToolStripMenuItem = new ToolStripMenuItem();
            this.insertTheNumberOfTheBlockInTheParentBlockNIBToolStripMenuItem = new ToolStripMenuItem();
            this.insertTheNumberOfTheBlockInTheDayNIDToolStripMenuItem = new ToolStripMenuItem();
            this.insertTheCurrentDayDDToolStripMenuItem = new ToolStripMenuItem();
            this.insertTheCurrentMonthMMToolStripMenuItem = new ToolStripMenuItem();
            this.insertTheCurrentYearYYToolStripMenuItem = new ToolStripMenuItem();
            this.insertTheNameOfTemplateOfTheBlockTNToolStripMenuItem = new ToolStripMenuItem();
            this.label17 = new Label();
            this.button7 = new Button();
            this.ArPtOA = new TextBox();
            this.tabControl1 = new TabControl();
            this.tabPage1 = new TabPage();
            this.tabPage2 = new TabPage();
            this.IncludeBlockNames = new CheckBox();
            this.PrefixForName = new TextBox();
            this.label19 = new Label();
            this.PrefixForAge = new TextBox();
            this.label18 = new Label();
            this.tabPage3 = new TabPage();
            this.tabPage4 = new TabPage();
            this.groupBox4 = new GroupBox();
            this.slini_descr = new TextBox();
            this.label21 = new Label();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.exemplarOfOnAir.BeginInit();
            this.groupBox3.SuspendLayout();
            this.cmbt5.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.tabPage4.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            resources.ApplyResources(this.ArNm, "ArNm");
            this.ArNm.Name = "ArNm";
            resources.ApplyResources(this.ArV, "ArV");
            this.ArV.Checked = true;
            this.ArV.CheckState = CheckState.Checked;
            this.ArV.Name = "ArV";
            this.ArV.UseVisualStyleBackColor = true;
            this.ArV.CheckedChanged += new EventHandler(this.ArV_CheckedChanged);
            resources.ApplyResources(this.ArA, "ArA");
            this.ArA.Name = "ArA";
            this.ArA.UseVisualStyleBackColor = true;
            this.ArA.CheckedChanged += new EventHandler(this.ArV_CheckedChanged);
            resources.ApplyResources(this.ArPt, "ArPt");
            this.ArPt.Name = "ArPt";
            this.ArPt.Validated += new EventHandler(this.ArPt_Validated);
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            resources.ApplyResources(this.fbd, "fbd");
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.button2);
            this.groupBox1.Controls.Add(this.UsrPsw);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.UserNm);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.DataBs);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.DataSrc);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new EventHandler(this.button2_Click);
            resources.ApplyResources(this.UsrPsw, "UsrPsw");
            this.UsrPsw.Name = "UsrPsw";
            this.UsrPsw.UseSystemPasswordChar = true;
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            resources.ApplyResources(this.UserNm, "UserNm");
            this.UserNm.Name = "UserNm";
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            resources.ApplyResources(this.DataBs, "DataBs");
            this.DataBs.Name = "DataBs";
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            resources.ApplyResources(this.DataSrc, "DataSrc");
            this.DataSrc.Name = "DataSrc";
            this.DataSrc.TextChanged += new EventHandler(this.DataSrc_TextChanged);
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            resources.ApplyResources(this.button3, "button3");
            this.button3.Name = "button3";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new EventHandler(this.button3_Click);
            resources.ApplyResources(this.button4, "button4");
            this.button4.DialogResult = DialogResult.Cancel;
            this.button4.Name = "button4";
            this.button4.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            resources.ApplyResources(this.Lang, "Lang");
            this.Lang.DropDownStyle = ComboBoxStyle.DropDownList;
            this.Lang.FormattingEnabled = true;
            this.Lang.Items.AddRange(new object[2]
            {
        resources.GetString("Lang.Items"),
        resources.GetString("Lang.Items1")
            });
            this.Lang.Name = "Lang";
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.exemplarOfOnAir);
            this.groupBox2.Controls.Add(this.label10);
            this.groupBox2.Controls.Add(this.oabtn);
            this.groupBox2.Controls.Add(this.label9);
            this.groupBox2.Controls.Add(this.pathToOnAir);
            this.groupBox2.Controls.Add(this.tpbtn);
            this.groupBox2.Controls.Add(this.label8);
            this.groupBox2.Controls.Add(this.pathToTitlePreview);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            resources.ApplyResources(this.exemplarOfOnAir, "exemplarOfOnAir");
            this.exemplarOfOnAir.Maximum = new Decimal(new int[4]
            {
        ushort.MaxValue,
        0,
        0,
        0
            });
            this.exemplarOfOnAir.Minimum = new Decimal(new int[4]
            {
        1,
        0,
        0,
        0
            });
            this.exemplarOfOnAir.Name = "exemplarOfOnAir";
            this.exemplarOfOnAir.Value = new Decimal(new int[4]
            {
        1024,
        0,
        0,
        0
            });
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            resources.ApplyResources(this.oabtn, "oabtn");
            this.oabtn.Name = "oabtn";
            this.oabtn.UseVisualStyleBackColor = true;
            this.oabtn.Click += new EventHandler(this.tpbtn_Click);
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            resources.ApplyResources(this.pathToOnAir, "pathToOnAir");
            this.pathToOnAir.Name = "pathToOnAir";
            this.pathToOnAir.ReadOnly = true;
            resources.ApplyResources(this.tpbtn, "tpbtn");
            this.tpbtn.Name = "tpbtn";
            this.tpbtn.UseVisualStyleBackColor = true;
            this.tpbtn.Click += new EventHandler(this.tpbtn_Click);
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            resources.ApplyResources(this.pathToTitlePreview, "pathToTitlePreview");
            this.pathToTitlePreview.Name = "pathToTitlePreview";
            this.pathToTitlePreview.ReadOnly = true;
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.label20);
            this.groupBox3.Controls.Add(this.label16);
            this.groupBox3.Controls.Add(this.button6);
            this.groupBox3.Controls.Add(this.tmplOfAnounce);
            this.groupBox3.Controls.Add(this.label15);
            this.groupBox3.Controls.Add(this.button5);
            this.groupBox3.Controls.Add(this.label14);
            this.groupBox3.Controls.Add(this.label13);
            this.groupBox3.Controls.Add(this.tmplOfRclm);
            this.groupBox3.Controls.Add(this.label12);
            this.groupBox3.Controls.Add(this.label11);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            resources.ApplyResources(this.label20, "label20");
            this.label20.Name = "label20";
            resources.ApplyResources(this.label16, "label16");
            this.label16.ForeColor = Color.Red;
            this.label16.Name = "label16";
            resources.ApplyResources(this.button6, "button6");
            this.button6.Name = "button6";
            this.button6.UseVisualStyleBackColor = true;
            this.button6.Click += new EventHandler(this.button5_Click);
            resources.ApplyResources(this.tmplOfAnounce, "tmplOfAnounce");
            this.tmplOfAnounce.Name = "tmplOfAnounce";
            this.tmplOfAnounce.TextChanged += new EventHandler(this.textBox1_TextChanged);
            resources.ApplyResources(this.label15, "label15");
            this.label15.Name = "label15";
            resources.ApplyResources(this.button5, "button5");
            this.button5.Name = "button5";
            this.button5.UseVisualStyleBackColor = true;
            this.button5.Click += new EventHandler(this.button5_Click);
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            resources.ApplyResources(this.label13, "label13");
            this.label13.ForeColor = Color.Red;
            this.label13.Name = "label13";
            resources.ApplyResources(this.tmplOfRclm, "tmplOfRclm");
            this.tmplOfRclm.Name = "tmplOfRclm";
            this.tmplOfRclm.TextChanged += new EventHandler(this.textBox1_TextChanged);
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            resources.ApplyResources(this.cmbt5, "cmbt5");
            this.cmbt5.ImageScalingSize = new Size(24, 24);
            this.cmbt5.Items.AddRange(new ToolStripItem[]
            {
        this.defaultTemplateRBNIDDDMMToolStripMenuItem,
        this.toolStripMenuItem1,
        this.insertTheNameOfParentBlockBLOCKToolStripMenuItem,
        this.insertTheNumberOfTheBlockInTheParentBlockNIBToolStripMenuItem,
        this.insertTheNumberOfTheBlockInTheDayNIDToolStripMenuItem,
        this.insertTheCurrentDayDDToolStripMenuItem,
        this.insertTheCurrentMonthMMToolStripMenuItem,
        this.insertTheCurrentYearYYToolStripMenuItem,
        this.insertTheNameOfTemplateOfTheBlockTNToolStripMenuItem
            });
            this.cmbt5.Name = "cmbt5";
            this.cmbt5.Closed += new ToolStripDropDownClosedEventHandler(this.cmbt5_Closed);
            this.cmbt5.Opening += new CancelEventHandler(this.cmbt5_Opening);
            resources.ApplyResources(this.defaultTemplateRBNIDDDMMToolStripMenuItem, "defaultTemplateRBNIDDDMMToolStripMenuItem");
            this.defaultTemplateRBNIDDDMMToolStripMenuItem.Name = "defaultTemplateRBNIDDDMMToolStripMenuItem";
            this.defaultTemplateRBNIDDDMMToolStripMenuItem.Click += new EventHandler(this.defaultTemplateRBNIDDDMMToolStripMenuItem_Click);
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.insertTheNameOfParentBlockBLOCKToolStripMenuItem, "insertTheNameOfParentBlockBLOCKToolStripMenuItem");
            this.insertTheNameOfParentBlockBLOCKToolStripMenuItem.Name = "insertTheNameOfParentBlockBLOCKToolStripMenuItem";
            this.insertTheNameOfParentBlockBLOCKToolStripMenuItem.Tag = "[BLOCK]";
            this.insertTheNameOfParentBlockBLOCKToolStripMenuItem.Click += new EventHandler(this.insertTheNameOfParentBlockBLOCKToolStripMenuItem_Click);
            resources.ApplyResources(this.insertTheNumberOfTheBlockInTheParentBlockNIBToolStripMenuItem, "insertTheNumberOfTheBlockInTheParentBlockNIBToolStripMenuItem");
            this.insertTheNumberOfTheBlockInTheParentBlockNIBToolStripMenuItem.Name = "insertTheNumberOfTheBlockInTheParentBlockNIBToolStripMenuItem";
            this.insertTheNumberOfTheBlockInTheParentBlockNIBToolStripMenuItem.Tag = "[NIB]";
            this.insertTheNumberOfTheBlockInTheParentBlockNIBToolStripMenuItem.Click += new EventHandler(this.insertTheNameOfParentBlockBLOCKToolStripMenuItem_Click);
            resources.ApplyResources(this.insertTheNumberOfTheBlockInTheDayNIDToolStripMenuItem, "insertTheNumberOfTheBlockInTheDayNIDToolStripMenuItem");
            this.insertTheNumberOfTheBlockInTheDayNIDToolStripMenuItem.Name = "insertTheNumberOfTheBlockInTheDayNIDToolStripMenuItem";
            this.insertTheNumberOfTheBlockInTheDayNIDToolStripMenuItem.Tag = "[NID]";
            this.insertTheNumberOfTheBlockInTheDayNIDToolStripMenuItem.Click += new EventHandler(this.insertTheNameOfParentBlockBLOCKToolStripMenuItem_Click);
            resources.ApplyResources(this.insertTheCurrentDayDDToolStripMenuItem, "insertTheCurrentDayDDToolStripMenuItem");
            this.insertTheCurrentDayDDToolStripMenuItem.Name = "insertTheCurrentDayDDToolStripMenuItem";
            this.insertTheCurrentDayDDToolStripMenuItem.Tag = "[DD]";
            this.insertTheCurrentDayDDToolStripMenuItem.Click += new EventHandler(this.insertTheNameOfParentBlockBLOCKToolStripMenuItem_Click);
            resources.ApplyResources(this.insertTheCurrentMonthMMToolStripMenuItem, "insertTheCurrentMonthMMToolStripMenuItem");
            this.insertTheCurrentMonthMMToolStripMenuItem.Name = "insertTheCurrentMonthMMToolStripMenuItem";
            this.insertTheCurrentMonthMMToolStripMenuItem.Tag = "[MM]";
            this.insertTheCurrentMonthMMToolStripMenuItem.Click += new EventHandler(this.insertTheNameOfParentBlockBLOCKToolStripMenuItem_Click);
            resources.ApplyResources(this.insertTheCurrentYearYYToolStripMenuItem, "insertTheCurrentYearYYToolStripMenuItem");
            this.insertTheCurrentYearYYToolStripMenuItem.Name = "insertTheCurrentYearYYToolStripMenuItem";
            this.insertTheCurrentYearYYToolStripMenuItem.Tag = "[YY]";
            this.insertTheCurrentYearYYToolStripMenuItem.Click += new EventHandler(this.insertTheNameOfParentBlockBLOCKToolStripMenuItem_Click);
            resources.ApplyResources(this.insertTheNameOfTemplateOfTheBlockTNToolStripMenuItem, "insertTheNameOfTemplateOfTheBlockTNToolStripMenuItem");
            this.insertTheNameOfTemplateOfTheBlockTNToolStripMenuItem.Name = "insertTheNameOfTemplateOfTheBlockTNToolStripMenuItem";
            this.insertTheNameOfTemplateOfTheBlockTNToolStripMenuItem.Tag = "[TN]";
            this.insertTheNameOfTemplateOfTheBlockTNToolStripMenuItem.Click += new EventHandler(this.insertTheNameOfParentBlockBLOCKToolStripMenuItem_Click);
            resources.ApplyResources(this.label17, "label17");
            this.label17.Name = "label17";
            resources.ApplyResources(this.button7, "button7");
            this.button7.Name = "button7";
            this.button7.UseVisualStyleBackColor = true;
            this.button7.Click += new EventHandler(this.button1_Click);
            resources.ApplyResources(this.ArPtOA, "ArPtOA");
            this.ArPtOA.Name = "ArPtOA";
            this.ArPtOA.Validated += new EventHandler(this.ArPt_Validated);
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Controls.Add(this.tabPage4);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.ArPt);
            this.tabPage1.Controls.Add(this.label17);
            this.tabPage1.Controls.Add(this.button1);
            this.tabPage1.Controls.Add(this.ArPtOA);
            this.tabPage1.Controls.Add(this.groupBox1);
            this.tabPage1.Controls.Add(this.button7);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Controls.Add(this.IncludeBlockNames);
            this.tabPage2.Controls.Add(this.PrefixForName);
            this.tabPage2.Controls.Add(this.label19);
            this.tabPage2.Controls.Add(this.PrefixForAge);
            this.tabPage2.Controls.Add(this.label18);
            this.tabPage2.Controls.Add(this.groupBox3);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.IncludeBlockNames, "IncludeBlockNames");
            this.IncludeBlockNames.Name = "IncludeBlockNames";
            this.IncludeBlockNames.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.PrefixForName, "PrefixForName");
            this.PrefixForName.Name = "PrefixForName";
            resources.ApplyResources(this.label19, "label19");
            this.label19.Name = "label19";
            resources.ApplyResources(this.PrefixForAge, "PrefixForAge");
            this.PrefixForAge.Name = "PrefixForAge";
            resources.ApplyResources(this.label18, "label18");
            this.label18.Name = "label18";
            resources.ApplyResources(this.tabPage3, "tabPage3");
            this.tabPage3.Controls.Add(this.Lang);
            this.tabPage3.Controls.Add(this.label7);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.tabPage4, "tabPage4");
            this.tabPage4.Controls.Add(this.groupBox4);
            this.tabPage4.Controls.Add(this.ArNm);
            this.tabPage4.Controls.Add(this.label1);
            this.tabPage4.Controls.Add(this.groupBox2);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Controls.Add(this.slini_descr);
            this.groupBox4.Controls.Add(this.label21);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            resources.ApplyResources(this.slini_descr, "slini_descr");
            this.slini_descr.Name = "slini_descr";
            resources.ApplyResources(this.label21, "label21");
            this.label21.Name = "label21";
            this.AcceptButton = this.button3;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.button4;
            this.ControlBox = false;
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.button4);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.ArV);
            this.Controls.Add(this.ArA);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = nameof(Preferens);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.exemplarOfOnAir.EndInit();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.cmbt5.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            this.tabPage4.ResumeLayout(false);
            this.tabPage4.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
