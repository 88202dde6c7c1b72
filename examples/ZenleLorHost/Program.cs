// Example host for the RAO report plug-in (004_ZenleLorPlugin). The ZenleLor program that loads
// IPlugin is not in the repo, so this does its part and no more: the dongle check, the settings
// dialog, a main form with the channel box the plug-in reads (the database's channels), and IPlugin.Execute.
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using ZenleLor.Common;
using ZenleLor.Plugin;

namespace ZenleLorHost
{
    static class Program
    {
        // The program's dongle feature id is not in the repo.
        const int FeatureId = 0;

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Shilding.Start(FeatureId);

            ProgSettings prf = new ProgSettings();
            prf.LoadFromConfig();
            // With no database server set yet, the dialog opens in its first-run mode.
            bool configured = !string.IsNullOrEmpty(new SqlConnectionStringBuilder(prf.ConnectionString).DataSource);
            using (Preferens pref = new Preferens(configured))
                pref.ShowDialog();

            Form host = new Form { Text = "ZenleLor", Width = 640, Height = 120 };
            ToolStrip toolStrip2 = new ToolStrip { Name = "toolStrip2" };
            ToolStripCmbBox chnl = new ToolStripCmbBox { Name = "Chnl" };
            toolStrip2.Items.Add(chnl);
            host.Controls.Add(toolStrip2);
            FillChannels(chnl, prf.ConnectionString);

            IPlugin plugin = new RepRAO();
            host.Shown += (s, e) =>
            {
                try
                {
                    plugin.Execute(host, prf.ConnectionString);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(host, ex.Message, plugin.Name);
                }
            };
            Application.Run(host);
            Shilding.Stop();
        }

        // The database's channels, the first one selected; where the database can't be reached the box stays empty.
        static void FillChannels(ToolStripCmbBox chnl, string connectionString)
        {
            DataTable channels = new DataTable();
            try
            {
                using (SqlConnection connection = new SqlConnection(connectionString))
                using (SqlCommand command = new SqlCommand("SELECT id, name FROM channels", connection))
                {
                    connection.Open();
                    channels.Load(command.ExecuteReader());
                }
            }
            catch (Exception)
            {
                return;
            }
            chnl.DisplayMember = "name";
            chnl.ValueMember = "id";
            chnl.DataSource = channels;
            if (channels.Rows.Count > 0)
                chnl.CmbBoxControl.SelectedIndex = 0;
        }
    }
}
