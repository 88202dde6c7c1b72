/*
 * Holds the settings of the goal title plug-in as plain properties. The plug-in fills them before
 * showing the dialog, and Window_Loaded then makes the window its own DataContext so the bindings
 * read those values. The properties raise no change notification, so after a browse button stores
 * a new path the bindings are refreshed by resetting the DataContext. Choosing a layout file also
 * runs the plug-in's layout check and shows which elements are absent. OK sets DialogResult to
 * true.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Win32;
using TitlePluginsInterfaces;

namespace GoalTitlePluginNS
{
    /// <summary>
    /// Settings dialog of the goal title plug-in. The plug-in sets the properties (full paths),
    /// shows the dialog and reads them back after OK; a chosen layout is checked at once.
    /// </summary>
    public partial class GoalTitlePluginConfigDialog : Window
    {
        public string XamlFile { get; set; }
        public bool UseDefaultXaml { get; set; }
        public string DatabaseAddr { get; set; }
        public string GroupsFile { get; set; }
        public string SelectionTitle { get; set; }
        public bool UseGroups { get; set; }
        public bool UsePlayerSelection { get; set; }
        public int MaxPlayersCount { get; set; }
        public bool UseGoalShortCuts { get; set; }
        public int PenaltyShowType { get; set; }
        public bool ShowNonStopTimer { get; set; }
        public int NonStopLimitInMinutes { get; set; }
        public int UpdateTeamInfoSec { get; set; }
        public string ShotsOnGoalName { get; set; }
        public int FifoSize { get; set; }
        public int TimeShift { get; set; }
        public bool AlignTimeAnother { get; set; }
        public bool UseSQL { get; set; }
        public string SQLConfigFile { get; set; }
        /// <summary>
        /// Without a plug-in, a chosen layout is stored but not checked.
        /// </summary>
        public GoalTitlePlugin Plugin { get; set; }

        public GoalTitlePluginConfigDialog()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Bound once the plug-in has set the values.
            DataContext = this;
        }

        /// <summary>
        /// Starts at the current path and returns the chosen full path, or null on cancel; only an
        /// existing file can be chosen.
        /// </summary>
        private string Browse(string filter, string fileName)
        {
            var dialog = new OpenFileDialog { Filter = filter, CheckFileExists = true, FileName = fileName ?? "" };
            return dialog.ShowDialog(this) == true ? dialog.FileName : null;
        }

        private void Rebind()
        {
            // Assigning the same object again would not refresh anything, so the context is
            // cleared first and every binding re-reads the properties.
            DataContext = null;
            DataContext = this;
        }

        private void btnBrowseXaml_Click(object sender, RoutedEventArgs e)
        {
            var fileName = Browse("XAML file|*.xaml", XamlFile);
            if (fileName == null)
                return;
            // The new path is kept even if the check below throws.
            XamlFile = fileName;
            Rebind();
            if (Plugin == null)
                return;
            try
            {
                var elements = new List<AbsentElementDesc>();
                PluginState state;
                // CheckXAML fills the list with the absent elements, which the result window then
                // shows.
                Plugin.CheckXAML(XamlFile, elements, out state);
                new CheckingResultWindow(elements, XamlFile) { Owner = this }.ShowDialog();
            }
            catch (Exception exc)
            {
                // Any failure of the check is shown in full instead of closing the dialog.
                MessageBox.Show(exc.ToString(), Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnBrowseGroups_Click(object sender, RoutedEventArgs e)
        {
            var fileName = Browse("Group configuration|*.xml", GroupsFile);
            if (fileName != null)
            {
                GroupsFile = fileName;
                Rebind();
            }
        }

        private void btnBrowseSQL_Click(object sender, RoutedEventArgs e)
        {
            var fileName = Browse("SQL config file|*.xml", SQLConfigFile);
            if (fileName != null)
            {
                SQLConfigFile = fileName;
                Rebind();
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog, and ShowDialog then
            // returns true.
            DialogResult = true;
        }
    }
}
