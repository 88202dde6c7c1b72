/*
 * Shows a window for copying chosen sections of settings from another source into the current
 * settings. The source list is filled from two places: variant subkeys read through
 * OnAir1Registry, and the SaveData.xml of every other variant folder under the product's settings
 * directory. Each source is held as a separate Settings object in its combo item's Tag. The
 * section check boxes are kept in step with a master tri-state box. On import, each ticked section
 * is copied into Settings.Instance, between calls to MirrSaveIdle(false) and MirrSaveRestore.
 */
using Common;
using EvveVex;
using DrateBex;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace DalriFen
{
    public partial class SettingsImport : Window
    {

        bool CanInput;
        /// <summary>
        /// The 18 section check boxes, so SetAll and GetAll can treat them as one group; each also
        /// has a matching test in buttonImport_Click.
        /// </summary>
        CheckBox[] Checks;

        public SettingsImport()
        {
            InitializeComponent();
            Owner = SettingWindow.Info.Instance;
            new WPFTranslation(this);
            Checks = new CheckBox[]
            {
                checkPages,
                checkGeneral,
                checkConfiguration,
                checkInput,
                checkPictures,
                checkLog,
                checkTitles,
                checkDefParams,
                checkTime,
                checkVideoPrepare,
                checkGuide,
                checkPostPlay,
                checkGPI,
                checkAutoload,
                checkCPU,
                checkMirror,
                checkMain,
                checkSplit
            };
            SetResourceReference(StyleProperty, typeof(Window));
            // The sources are filled before every box is ticked; SetAll never touches
            // buttonImport, so if ShowFrom found no source the button stays disabled.
            ShowFrom();
            SetAll(true);
            CanInput = true;
        }

        void ShowFrom()
        {
            // Stays 0, which selects the first entry, unless a registry key matches the current
            // variant.
            int index = 0;
            // из записи реестра
            try
            {
                // Registry and folder reading each have their own try block, so a failure in one
                // still lets the other add its items.
                OnAir1Registry reg = new OnAir1Registry();
                foreach (KeyValuePair<string, OnAir1Registry.Node> node in reg.Variants.SubKeys)
                {
                    Settings setting = new Settings();
                    reg.Set(setting, node.Value);
                    comboFrom.Items.Add(new ComboBoxItem { Content = $"SolreTia {node.Key}", Tag = setting });
                    // Registry keys carry a "#" prefix, so for Variant "2" the key "#2" marks the
                    // entry to preselect.
                    if (node.Key == "#" + AppInfo.Variant)
                        index = comboFrom.Items.Count - 1;
                }
            }
            catch (Exception e) { Trace.WriteLine(e.Message); }

            // файл из каталога настроек DalriFen
            try
            {
                DirectoryInfo dir = new DirectoryInfo(CommonWork.SettingsDirectory + "\\" + AppInfo.Product);
                foreach (DirectoryInfo d in dir.GetDirectories())
                {
                    // The folder of the running variant is skipped, so the list never offers the
                    // current settings as their own source.
                    if (d.Name == AppInfo.Variant) continue;
                    SaveFileXml fn = new SaveFileXml(d.FullName + "\\SaveData.xml");
                    if (fn.Load())
                    {
                        Settings setting = new Settings();
                        // The copy is first seeded from the current settings, and the file's
                        // partition for its assembly is added after that.
                        setting.InitFrom(Settings.Instance);
                        fn.GetPartition(setting.Assembly).Add(setting);
                        comboFrom.Items.Add(new ComboBoxItem { Content = $"DalriFen #{d.Name}", Tag = setting });
                    }
                }
            }
            catch (Exception e) { Trace.WriteLine(e.Message); }

            // With no source at all, the selectors are hidden, the "none" label is shown and
            // import is disabled.
            if (comboFrom.Items.Count == 0)
            {
                propFrom.Visibility = Visibility.Collapsed;
                propSelect.Visibility = Visibility.Collapsed;
                labelNo.Visibility = Visibility.Visible;
                buttonImport.IsEnabled = false;
            }
            else comboFrom.SelectedIndex = index;
        }

        void SetAll(bool ch)
        {
            checkAll.IsChecked = ch;
            foreach (CheckBox check in Checks) check.IsChecked = ch;
        }

        /// <summary>
        /// Returns true when all boxes are ticked, false when none are, and null when they are
        /// mixed; for example, 3 of the 18 ticked gives null.
        /// </summary>
        bool? GetAll()
        {
            bool hasCheck = false;
            bool hasNoCheck = false;
            foreach (CheckBox check in Checks)
                if (check.IsChecked == true) hasCheck = true; else hasNoCheck = true;
            return hasCheck ? (hasNoCheck ? (bool?)null : true) : false;
        }

        void checkAll_Click(object sender, RoutedEventArgs e)
        {
            // An indeterminate master box counts as unticked, so that click clears every section.
            SetAll(checkAll.IsChecked == true);
            // Import stays enabled while at least one section is ticked.
            buttonImport.IsEnabled = GetAll() != false;
        }

        void checkSelect_Click(object sender, RoutedEventArgs e)
        {
            checkAll.IsChecked = GetAll();
            buttonImport.IsEnabled = GetAll() != false;
        }

        private void buttonImport_Click(object sender, RoutedEventArgs e)
        {
            // Returns before MirrSaveIdle, so an early exit never leaves the idle/restore pair
            // half done.
            if (!(comboFrom.SelectedItem is ComboBoxItem item)) return;
            if (!(item.Tag is Settings setting)) return;
            AirPlayerSets.Instance.MirrSaveIdle(false);
            Settings to = Settings.Instance;
            if (checkPages.IsChecked == true) to.Pages.SetFrom(setting.Pages);
            if (checkGeneral.IsChecked == true) to.General.SetFrom(setting.General);
            if (checkConfiguration.IsChecked == true) to.Configuration.SetFrom(setting.Configuration);
            if (checkInput.IsChecked == true) to.Inputs.SetFrom(setting.Inputs);
            // Pictures copies only the two default pictures from Misc.
            if (checkPictures.IsChecked == true)
            {
                to.Misc.DefPict1.SetFrom(setting.Misc.DefPict1);
                to.Misc.DefPict2.SetFrom(setting.Misc.DefPict2);
            }
            if (checkLog.IsChecked == true) to.Log.SetFrom(setting.Log);
            if (checkTitles.IsChecked == true) to.Titles.SetFrom(setting.Titles);
            if (checkDefParams.IsChecked == true) to.DefParams.SetFrom(setting.DefParams);
            if (checkTime.IsChecked == true) to.Time.SetFrom(setting.Time);
            if (checkVideoPrepare.IsChecked == true) to.Prepare.SetFrom(setting.Prepare);
            if (checkGuide.IsChecked == true) to.ProgGuide.SetFrom(setting.ProgGuide);
            if (checkPostPlay.IsChecked == true) to.RPM.SetFrom(setting.RPM);
            if (checkGPI.IsChecked == true) to.GPI.SetFrom(setting.GPI);
            if (checkAutoload.IsChecked == true) to.Autoloader.SetFrom(setting.Autoloader);
            if (checkCPU.IsChecked == true) to.CPU.SetFrom(setting.CPU);
            if (checkMirror.IsChecked == true) to.Mirror.SetFrom(setting.Mirror);
            // Main copies all of Misc, then puts back the two picture strings it had just before.
            // So pictures change only through checkPictures: if both boxes are ticked, the
            // pictures imported at the step above survive this step.
            if (checkMain.IsChecked == true)
            {
                string ch = to.Misc.DefPict1.Str;
                string cn = to.Misc.DefPict2.Str;
                to.Misc.SetFrom(setting.Misc);
                to.Misc.DefPict1.Str = ch;
                to.Misc.DefPict2.Str = cn;
            }
            if (checkSplit.IsChecked == true) to.SplitEditor.SetFrom(setting.SplitEditor);
            AirPlayerSets.Instance.MirrSaveRestore();
            // Setting DialogResult closes the window and reports success to the caller.
            DialogResult = true;
        }
    }
}
