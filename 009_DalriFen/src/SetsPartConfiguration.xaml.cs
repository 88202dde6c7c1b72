/*
 * A WPF settings panel for the current configuration. Name, picture, taskbar icon and reconnect
 * are written to Conf as soon as they change, while the device selection, back/fore flags, memory
 * sizes, buffer and separate-process flag are staged in private fields and reach Conf only through
 * Apply. ShowDevice loads the staged fields from Conf, and ShowDeviceCurr draws them into the
 * combos and checkboxes. The Set flag stays raised while controls are filled from code, so change
 * handlers ignore those events. Cancel drops staged edits by reloading them from Conf.
 */
using Common;
using EvveVex;
using DrateBex;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace DalriFen
{
    /// <summary>
    /// Interaction logic for SetsPartConfiguration.xaml
    /// </summary>
    public partial class SetsPartConfiguration : UserControl
    {
        /// <summary>
        /// Set is raised around InitializeComponent so change handlers fired while the XAML loads
        /// return early, because Conf is still null at that point.
        /// </summary>
        public SetsPartConfiguration()
        {
            Set = true;
            InitializeComponent();
            Set = false;
            Conf = Settings.Instance.Configuration;
            Show();
        }

        /// <summary>
        /// Set is cleared only at the end of ShowDeviceCurr, reached through ShowDevice, so the
        /// text assignments here are guarded as well.
        /// </summary>
        public void Show()
        {
            Set = true;
            textConfName.Text = Conf.Name.Str;
            propfilePicture.FilterList = OnAirFileTypes.Instance.Images;
            propfilePicture.Path = Conf.Picture.Str;
            propfileTaskbarIcon.Filter = "*.ico|*.ico";
            propfileTaskbarIcon.Path = Conf.TaskbarIcon.Str;
            ShowDevice();
        }

        /// <summary>
        /// Reloads every staged value from Conf and disables Apply and Cancel, since nothing is
        /// pending afterwards; Apply and Cancel both end here.
        /// </summary>
        public void ShowDevice()
        {
            ShowDevice(Conf.Category.Str);
            buttonApply.IsEnabled = false;
            buttonCancel.IsEnabled = false;
        }

        private void ShowDevice(string category)
        {
            ShowDevice(category, Conf.Device.Str, Conf.DeviceName.Str);
        }

        /// <summary>
        /// Only category, device and name come from the arguments; the flags and sizes are always
        /// reloaded from Conf, so switching category also discards unapplied checkbox and memory
        /// edits.
        /// </summary>
        private void ShowDevice(string category, string device, string devicename)
        {
            Category = category;
            Device = device;
            Username = devicename;
            Back = Conf.UseAsBack.Val;
            Fore = Conf.UseAsFore.Val;
            Backmb = Conf.BackMemory.Val;
            Foremb = Conf.ForeMemory.Val;
            Fifo = Conf.ReadBuffer.Val;
            Separate = Conf.SeparateProcess.Val;
            ShowDeviceCurr();
        }

        /// <summary>
        /// Looks up the staged category and device with SLWorkTarget.Search and shows one of three
        /// states: manager missing or with non-null Status, manager found but target missing, or
        /// both found.
        /// </summary>
        private void ShowDeviceCurr()
        {
            Set = true;
            // The category list is built only once; its SelectedIndex is what
            // comboCategory_SelectionChanged passes to GetMgr.
            if (comboCategory.Items.Count == 0)
            {
                foreach (SLTitleTargets.Mgr mgr in SLTitleTargets.Instance.Managers) comboCategory.Items.Add(mgr.UserName);
            }
            // The device list depends on the manager, so it is rebuilt on every redraw.
            comboVideoDevice.Items.Clear();
            SLWorkTarget tt = new SLWorkTarget();
            tt.Search(Category, Device, Username, false);
            // An editable, read-only combo can display the saved name as plain text even though it
            // is not in the list; orange plus the error tooltip marks the failure, and the device
            // combo is disabled.
            if (tt.Mgr == null || tt.Mgr.Status != null)
            {
                comboCategory.SelectedIndex = -1;
                comboCategory.IsEditable = true;
                comboCategory.IsReadOnly = true;
                comboCategory.Text = Category;
                comboCategory.Trans().ToolTip = tt.ErrText;
                comboCategory.Background = Brushes.Orange;

                comboVideoDevice.IsEditable = true;
                comboVideoDevice.Text = Username;
                comboVideoDevice.Trans().ToolTip = null;
                comboVideoDevice.Background = null;
                comboVideoDevice.IsEnabled = false;
            }
            else
            {
                // A null Category is replaced with the manager that Search resolved, so Apply
                // stores a concrete name.
                if (Category == null) Category = tt.Mgr.Name;          
                comboCategory.IsEditable = false;
                comboCategory.IsReadOnly = false;
                comboCategory.Text = null;
                comboCategory.Trans().ToolTip = null;
                comboCategory.Background = null;
                comboCategory.SelectedIndex = tt.MgrIndex;
                foreach (SLTitleTargets.Target m in tt.Mgr.Targets) comboVideoDevice.Items.Add(m.UserName);

                comboVideoDevice.IsEnabled = true;
                if (tt.Target == null)
                {
                    comboVideoDevice.SelectedIndex = -1;
                    comboVideoDevice.IsEditable = true;
                    comboVideoDevice.IsReadOnly = true;
                    comboVideoDevice.Text = Username;
                    comboVideoDevice.Trans().ToolTip = tt.ErrText;
                    comboVideoDevice.Background = Brushes.Orange;
                }
                else
                {               
                    // Device is null right after a category switch, so the target Search found is
                    // adopted and Apply will save it.
                    if (Device == null)
                    {
                        Device = tt.Target.Name;
                        Username = tt.Target.UserName;
                    }
                    comboVideoDevice.IsEditable = false;
                    comboVideoDevice.IsReadOnly = false;
                    comboVideoDevice.Text = null;
                    comboVideoDevice.Trans().ToolTip = null;
                    comboVideoDevice.Background = null;
                    comboVideoDevice.SelectedIndex = tt.TargetIndex;
                }
            }
            bool vol = (tt.Mgr != null && tt.Mgr.IsFD300);
            // For a target with IsTT, the back checkbox, back memory, buffer and separate-process
            // controls are shown off or disabled; only the display changes, not the staged Back
            // value.
            bool isTT = tt.Target != null && tt.Target.IsTT;
            // Example: Back true and isTT true gives an unchecked, disabled checkbox; Back true
            // and isTT false gives a checked, enabled one.
            checkBack.IsChecked = Back && !isTT;
            checkBack.IsEnabled = !isTT;
            checkFore.IsChecked = Fore;
            textFullMemory.Text = Foremb.ToString();
            // Reconnect is not staged; it is shown straight from Conf because its handler writes
            // Conf directly.
            checkReconnect.IsChecked = Conf.Reconnect.Val;
            textBackMemory.IsEnabled = Back && !isTT;
            textBackMemory.Text = Backmb.ToString();
            textBuffer.IsEnabled = Back && !isTT;
            textBuffer.Text = Fifo.ToString();
            checkSeparateProcess.IsChecked = Separate && Back && !isTT;
            checkSeparateProcess.IsEnabled = Back && !isTT;
            Set = false;
        }

        /// <summary>
        /// Applied immediately, without Apply, and the main window is told the name changed.
        /// </summary>
        private void textConfName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Set) return;
            Conf.Name.Str = textConfName.Text;
            MainWindow.Info.Instance.ConfNameChanged();
        }

        /// <summary>
        /// The picture path goes to Conf at once, outside the Apply/Cancel staging.
        /// </summary>
        private void propfilePicture_Click()
        {
            Conf.Picture.Str = propfilePicture.Path;
            MainWindow.Info.Instance.ConfPictureChanged();
        }

        private void propfileTaskbarIcon_Click()
        {
            Conf.TaskbarIcon.Str = propfileTaskbarIcon.Path;
            MainWindow.Info.Instance.ConfTaskbarIconChanged();
        }

        /// <summary>
        /// A SelectedIndex of -1 gives no manager and is ignored; otherwise device and name are
        /// passed as null so ShowDeviceCurr adopts a target found in the new category.
        /// </summary>
        private void comboCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Set) return;
            SLTitleTargets.Mgr m = SLTitleTargets.Instance.GetMgr(comboCategory.SelectedIndex);
            if (m == null) return;
            ShowDevice(m.Name, null, null);
            buttonApply.IsEnabled = true;
            buttonCancel.IsEnabled = true;
        }

        /// <summary>
        /// Both indices are needed because targets are addressed by manager and position; only the
        /// staged fields change, and the display is not redrawn.
        /// </summary>
        private void comboVideoDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Set) return;
            SLTitleTargets.Target t = SLTitleTargets.Instance.GetTarget(comboCategory.SelectedIndex, comboVideoDevice.SelectedIndex);
            if (t == null) return;
            Device = t.Name;
            Username = t.UserName;
            buttonApply.IsEnabled = true;
            buttonCancel.IsEnabled = true;
        }

        /// <summary>
        /// Written to Conf at once, so Cancel does not undo it.
        /// </summary>
        private void checkReconnect_Click(object sender, RoutedEventArgs e)
        {
            Conf.Reconnect.Val = (checkReconnect.IsChecked == true);
        }

        private void checkSeparateProcess_Click(object sender, RoutedEventArgs e)
        {
            Separate = (checkSeparateProcess .IsChecked == true);
            buttonApply.IsEnabled = true;
            buttonCancel.IsEnabled = true;
        }

        /// <summary>
        /// Redraws because Back controls whether the memory, buffer and separate-process controls
        /// are enabled; ShowDeviceCurr raises Set, so the text it rewrites does not re-enter the
        /// text handlers.
        /// </summary>
        private void checkBack_Click(object sender, RoutedEventArgs e)
        {
            Back = (checkBack.IsChecked == true);
            ShowDeviceCurr();
            buttonApply.IsEnabled = true;
            buttonCancel.IsEnabled = true;
        }

        /// <summary>
        /// Fore is shown unconditionally, but a redraw also reloads the text boxes from the staged
        /// fields.
        /// </summary>
        private void checkFore_Click(object sender, RoutedEventArgs e)
        {
            Fore = (checkFore.IsChecked == true);
            ShowDeviceCurr();
            buttonApply.IsEnabled = true;
            buttonCancel.IsEnabled = true;
        }

        /// <summary>
        /// Each keystroke converts the text with ToIInt(0) into the staged value; Conf is untouched
        /// until Apply.
        /// </summary>
        private void textBackMemory_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Set) return;
            Backmb = textBackMemory.Text.ToIInt(0);
            buttonApply.IsEnabled = true;
            buttonCancel.IsEnabled = true;
        }

        private void textBuffer_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Set) return;
            Fifo = textBuffer.Text.ToIInt(0);
            buttonApply.IsEnabled = true;
            buttonCancel.IsEnabled = true;
        }

        private void textFullMemory_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Set) return;
            Foremb = textFullMemory.Text.ToIInt(0);
            buttonApply.IsEnabled = true;
            buttonCancel.IsEnabled = true;
        }

        /// <summary>
        /// Conf is written before AirPlayerSets.DeviceChanged runs, so that call sees the new
        /// device settings; ShowDevice in between redraws from Conf and disables both buttons.
        /// </summary>
        private void buttonApply_Click(object sender, RoutedEventArgs e)
        {
            Conf.Category.Str = Category;
            Conf.Device.Str = Device;
            Conf.DeviceName.Str = Username;
            Conf.UseAsBack.Val = Back;
            Conf.BackMemory.Val = Backmb;
            Conf.ReadBuffer.Val = Fifo;
            Conf.UseAsFore.Val = Fore;
            Conf.ForeMemory.Val = Foremb;
            Conf.SeparateProcess.Val = Separate;
            ShowDevice();
            AirPlayerSets.Instance.DeviceChanged();
            AirPlayerSets.Instance.SaveVolumes();
            AirPlayerSets.Instance.SaveMutes();
        }

        /// <summary>
        /// Staged edits are discarded by reloading them from Conf.
        /// </summary>
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            ShowDevice();
        }


        SetsConfiguration Conf;

        /// <summary>
        /// Staged copies of the device settings, filled from Conf by ShowDevice and copied back by
        /// buttonApply_Click.
        /// </summary>
        string Category;
        string Device;
        string Username;
        bool Back;
        bool Fore;
        bool Separate;
        int Backmb;
        int Fifo;
        int Foremb;

        /// <summary>
        /// Raised while controls are filled from code; change handlers that check it return early.
        /// </summary>
        bool Set;
    }
}
