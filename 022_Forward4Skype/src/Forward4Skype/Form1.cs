/*
 * Runs the main window. At load it places the window, shows the settings in the grid and rebuilds
 * the senders and receivers from their XML in the settings. It then starts the Skype copies and
 * opens the screen form. When that form's title project is ready, each receiver is given the title
 * object at the same index and all objects start. On closing, senders and receivers are written
 * back as XML before they are disposed, and the settings are saved last. Each list is kept
 * index-aligned with its control (sendersList items, receiversGrid rows), and the handlers rely on
 * that.
 */
using FDExtSrvd;
using Forward4Skype.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Forward4Skype
{
    /// <summary>
    /// Main form: starts the Skype copies, opens the composite screen, lists the NDI senders (board
    /// input to NDI) and receivers (NDI to a board title target, one per target), and edits the
    /// settings. Senders and receivers are saved as XML in the settings on exit.
    /// </summary>
    public partial class Form1 : Form
    {
        /// <summary>
        /// Index i here is item i of sendersList, so removing one must remove the other at the same
        /// index.
        /// </summary>
        private readonly List<NDISender> senders = new List<NDISender>();
        /// <summary>
        /// Index i is row i of receiversGrid and also pairs with title object i; it is filled once,
        /// in LoadReceivers.
        /// </summary>
        private readonly List<NDIReceiver> receivers = new List<NDIReceiver>();
        /// <summary>
        /// Created in Form1_Load; screenButton_Click and the closing handler use it afterwards.
        /// </summary>
        private ScreenForm screenForm;

        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// True when any monitor's working area contains the point; a point beyond every monitor
        /// gives false.
        /// </summary>
        public static bool IsOnScreen(Point point)
        {
            return Screen.AllScreens.Any(screen => screen.WorkingArea.Contains(point));
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            Text = Application.ProductName + " " + Application.ProductVersion;
            // The main form sits below the row of Skype windows.
            if (Settings.Default.StartSkypes && Settings.Default.SkypesCount > 0)
            {
                // Done only when Skypes are started and at least one is counted, since otherwise
                // there is no row to sit below.
                DesktopLocation = new Point(SkypesRunner.StartLocationX, SkypesRunner.StartLocationY + SkypesRunner.GetSkypeHeight());
            }
            settingsGrid.SelectedObject = Settings.Default;
            // Both lists are loaded before the screen form exists, so the list is complete when
            // ProjectInitialized pairs receivers with title objects.
            LoadSenders();
            LoadReceivers();
            SkypesRunner.Run();

            screenForm = new ScreenForm(this);
            // Attached before Show, so an initialization raised while the form is shown is still
            // handled.
            screenForm.ProjectInitialized += ScreenForm_ProjectInitialized;
            screenForm.Show();
        }

        private void ScreenForm_ProjectInitialized(object sender, EventArgs e)
        {
            // Receiver i shows in title object i.
            var objects = screenForm.TitleProject.TObjects;
            // Pairs up to the shorter count: with 3 receivers and 2 objects, receivers 0 and 1 get
            // objects and receiver 2 gets none.
            for (int i = 0; i < receivers.Count && i < objects.Count; i++)
            {
                receivers[i].SetTitleObject(objects[i]);
            }
            screenForm.TitleProject.StartAll();
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            Settings.Default.Senders = ToXml(senders);
            // Receivers are stored as their Info; a receiver whose GetInfo returns null is left
            // out of the saved XML.
            Settings.Default.Receivers = ToXml(receivers.Select(receiver => receiver.GetInfo()).Where(info => info != null).ToList());
            screenForm?.Dispose();
            senders.ForEach(ndiSender => ndiSender.Dispose());
            receivers.ForEach(receiver => receiver.Dispose());
            // Save comes after both XML strings are assigned, so the stored file holds the current
            // lists.
            Settings.Default.Save();
        }

        #region Senders

        private void LoadSenders()
        {
            // A blank setting (as on first run) makes FromXml return null, which becomes an empty
            // list.
            foreach (NDISender ndiSender in FromXml<List<NDISender>>(Settings.Default.Senders) ?? new List<NDISender>())
            {
                // A sender whose board input is no longer listed is dropped.
                if (ndiSender.Source == null || !ndiSender.Source.Valid)
                {
                    continue;
                }
                AddSender(ndiSender);
            }
        }

        private void AddSender(NDISender ndiSender)
        {
            // Started before it is listed, so every entry in senders is a started sender.
            ndiSender.Start();
            senders.Add(ndiSender);
            sendersList.Items.Add(ndiSender.NdiName + "  <-  " + ndiSender.Source.FreandlyName);
        }

        private void addSenderButton_Click(object sender, EventArgs e)
        {
            using (var form = new AddSenderForm(senders.Count + 1, senders.Select(ndiSender => ndiSender.NdiName).ToArray()))
            {
                // Only an OK with a created sender adds anything; Cancel or a null sender leaves
                // both lists unchanged.
                if (form.ShowDialog(this) == DialogResult.OK && form.NDISender != null)
                {
                    AddSender(form.NDISender);
                }
            }
        }

        private void removeSenderButton_Click(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected.
            int index = sendersList.SelectedIndex;
            if (index < 0)
            {
                return;
            }
            // Disposed, then removed from senders and sendersList at the same index, keeping them
            // aligned.
            senders[index].Dispose();
            senders.RemoveAt(index);
            sendersList.Items.RemoveAt(index);
        }

        #endregion Senders

        #region Receivers

        private void LoadReceivers()
        {
            // Saved infos are matched to current targets by FDFullName. A target with no match
            // gets a new Info, and a saved info whose target is gone is dropped and not written
            // back on exit.
            var saved = FromXml<List<NDIReceiver.Info>>(Settings.Default.Receivers) ?? new List<NDIReceiver.Info>();
            foreach (FDExtObjectsEnumerator.FDObjectInfo target in FDExtObjectsEnumerator.FDTitleTargetDevices)
            {
                // If two saved infos share a name, the first one wins.
                var receiver = new NDIReceiver(target, saved.FirstOrDefault(info => info.FDFullName == target.FullName) ?? new NDIReceiver.Info());
                receivers.Add(receiver);
                receiversGrid.Rows.Add(target.FreandlyName, receiver.NDISource.Name, receiver.Caption);
            }
        }

        private void receiversGrid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            NDIReceiver receiver = receivers[e.RowIndex];
            // An emptied cell yields a null value, read as an empty string.
            string value = receiversGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value as string ?? string.Empty;
            if (e.ColumnIndex == sourceColumn.Index)
            {
                // Only the trimmed name is set; IpAddress keeps its empty default.
                receiver.NDISource = new NDISourceImpl { Name = value.Trim() };
            }
            else if (e.ColumnIndex == captionColumn.Index)
            {
                receiver.Caption = value;
            }
            // A new source may have given a new caption.
            receiversGrid.Rows[e.RowIndex].Cells[captionColumn.Index].Value = receiver.Caption;
        }

        #endregion Receivers

        private void settingsGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            // A change to any of the four CropFrom* properties sends all four current values to
            // every receiver.
            if (e.ChangedItem.PropertyDescriptor.Name.StartsWith("CropFrom"))
            {
                receivers.ForEach(receiver => receiver.SetCrop(Settings.Default.CropFromLeft, Settings.Default.CropFromTop, Settings.Default.CropFromRight, Settings.Default.CropFromBottom));
            }
        }

        private void startSkypesButton_Click(object sender, EventArgs e)
        {
            SkypesRunner.Run();
        }

        private void screenButton_Click(object sender, EventArgs e)
        {
            screenForm.WindowState = FormWindowState.Normal;
            screenForm.Activate();
        }

        private void aboutButton_Click(object sender, EventArgs e)
        {
            using (var about = new SLAbout.Dialog { ProgramName = Application.ProductName, VersionNum = Application.ProductVersion })
            {
                about.Show(Handle, false);
            }
        }

        internal static string ToXml<T>(T value)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(writer, value);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Returns null for a null or blank string, and also when the XML holds a different type;
        /// malformed XML makes Deserialize throw.
        /// </summary>
        internal static T FromXml<T>(string xml) where T : class
        {
            if (string.IsNullOrWhiteSpace(xml))
            {
                return null;
            }
            using (var reader = new StringReader(xml))
            {
                return new XmlSerializer(typeof(T)).Deserialize(reader) as T;
            }
        }
    }
}
