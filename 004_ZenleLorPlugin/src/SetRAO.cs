/*
 * A settings dialog that reads its values from a current-user registry key, fills a checked list
 * from the stype table, and writes the values back on OK. The constructor loads the saved type ids
 * (Base64 of packed 4-byte integers) and four parameter ids, then checks the list rows whose ids
 * were saved. ok_Click writes the same format back and closes with OK. Cancel closes through its
 * DialogResult and writes nothing.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows.Forms;

using Microsoft.Win32;

namespace ZenleLor.Plugins
{
    /// <summary>
    /// Settings of the RAO report: the clip types that go into the report (table stype) and the
    /// ids of the clip parameters (params.idprm) that hold the studio, country, director and
    /// composer. They are kept under the report's registry key, where RepRAOFrm reads them; -1
    /// means "not set".
    /// </summary>
    public class SetRAO : Form
    {
        /// <summary>
        /// Pairs a stype row id with its name; ToString returns Name so the CheckedListBox shows
        /// the name.
        /// </summary>
        class TypeItem
        {
            public int ID;
            public String Name;
            public override string ToString() { return Name; }
            public TypeItem(int id, String name) { ID = id; Name = name; }
        }

        /// <summary>
        /// Both methods open this key with CreateSubKey, which creates it when absent, so a first
        /// run reads the defaults.
        /// </summary>
        const string KeyPath = @"SOFTWARE\PrivaDor-NSK\ZenleLor\RepRAO";

        public SetRAO(String ConnectionString)
        {
            InitializeComponent();

            var selected = new List<int>();
            using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                // A missing value defaults to "", which decodes to no bytes, so no types are
                // selected.
                var bb = Convert.FromBase64String(regKey.GetValue("Types", "").ToString());
                // The i + 4 <= Length test drops a trailing partial group: 10 bytes give ids at
                // offsets 0 and 4, and the last 2 bytes are ignored.
                for (int i = 0; i + 4 <= bb.Length; i += 4)
                    selected.Add(BitConverter.ToInt32(bb, i));
                // The cast requires a DWORD value, and the value must lie within Minimum -1 and
                // Maximum int.MaxValue set in InitializeComponent.
                stud.Value = (int)regKey.GetValue("Stud", -1);
                cntr.Value = (int)regKey.GetValue("Cntr", -1);
                rezh.Value = (int)regKey.GetValue("Rezh", -1);
                cmpz.Value = (int)regKey.GetValue("Cmpz", -1);
            }

            using (SqlConnection connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (SqlCommand command = new SqlCommand("SELECT id, name FROM stype", connection))
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var item = new TypeItem((int)reader["id"], reader["name"].ToString());
                        // Saved ids with no row in stype are not shown, so the next OK drops them.
                        types.Items.Add(item, selected.Contains(item.ID));
                    }
                }
            }
        }

        private void ok_Click(object sender, EventArgs e)
        {
            // Each checked id becomes 4 bytes, matching the read loop in the constructor.
            var bb = new List<byte>();
            foreach (TypeItem item in types.CheckedItems)
                bb.AddRange(BitConverter.GetBytes(item.ID));
            using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                regKey.SetValue("Types", Convert.ToBase64String(bb.ToArray()), RegistryValueKind.String);
                regKey.SetValue("Stud", (int)stud.Value);
                regKey.SetValue("Cntr", (int)cntr.Value);
                regKey.SetValue("Rezh", (int)rezh.Value);
                regKey.SetValue("Cmpz", (int)cmpz.Value);
            }
            // Set only after every value is written, and setting it closes the modal form.
            DialogResult = DialogResult.OK;
        }

        #region FrmDesigner
        /// <summary>
        /// Stacks the four parameter rows 28 px apart from y = 162, so y ends at 274, the buttons
        /// sit at 282 and the client height is 316.
        /// </summary>
        private void InitializeComponent()
        {
            this.types = new CheckedListBox();
            this.stud = new NumericUpDown();
            this.cntr = new NumericUpDown();
            this.rezh = new NumericUpDown();
            this.cmpz = new NumericUpDown();
            this.ok = new Button();
            this.cancel = new Button();
            var label1 = new Label();
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 9);
            label1.Text = "Типы клипов в отчёте";
            this.types.CheckOnClick = true;
            this.types.Location = new System.Drawing.Point(12, 28);
            this.types.Size = new System.Drawing.Size(360, 124);
            this.types.TabIndex = 0;
            this.Controls.Add(label1);
            this.Controls.Add(this.types);
            int y = 162;
            int tab = 1;
            foreach (var p in new[] { Tuple.Create("Киностудия (id параметра)", this.stud), Tuple.Create("Страна создания (id параметра)", this.cntr),
                                      Tuple.Create("Режиссёр (id параметра)", this.rezh), Tuple.Create("Композитор (id параметра)", this.cmpz) })
            {
                var label = new Label();
                label.AutoSize = true;
                label.Location = new System.Drawing.Point(12, y + 2);
                label.Text = p.Item1;
                p.Item2.Location = new System.Drawing.Point(252, y);
                p.Item2.Size = new System.Drawing.Size(120, 20);
                p.Item2.Minimum = -1;
                p.Item2.Maximum = int.MaxValue;
                p.Item2.TabIndex = tab++;
                this.Controls.Add(label);
                this.Controls.Add(p.Item2);
                y += 28;
            }
            this.ok.Location = new System.Drawing.Point(216, y + 8);
            this.ok.Size = new System.Drawing.Size(75, 23);
            this.ok.TabIndex = tab++;
            this.ok.Text = "OK";
            this.ok.Click += new EventHandler(this.ok_Click);
            this.cancel.DialogResult = DialogResult.Cancel;
            this.cancel.Location = new System.Drawing.Point(297, y + 8);
            this.cancel.Size = new System.Drawing.Size(75, 23);
            this.cancel.TabIndex = tab;
            this.cancel.Text = "Отмена";
            this.Controls.Add(this.ok);
            this.Controls.Add(this.cancel);
            this.AcceptButton = this.ok;
            this.CancelButton = this.cancel;
            this.ClientSize = new System.Drawing.Size(384, y + 42);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "SetRAO";
            this.Text = "Настройки отчёта в РАО";
        }
        #endregion

        private CheckedListBox types;
        private NumericUpDown stud;
        private NumericUpDown cntr;
        private NumericUpDown rezh;
        private NumericUpDown cmpz;
        private Button ok;
        private Button cancel;
    }
}
