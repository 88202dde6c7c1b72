/*
 * Presents a modal settings window whose controls bind to a PluginConfigViewModel, which becomes
 * the DataContext when the view is built. Each browse button opens a file dialog filtered to one
 * file type and starts it at the path the view model already holds. On confirmation it writes the
 * chosen path back to the matching view-model property. Choosing the main XAML file also asks the
 * plugin to check it and lists the result in a child window. OK and Cancel close the window and
 * report the choice through DialogResult.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using TitlePluginsInterfaces;

namespace StaticTablePlugin
{
    /// <summary>
    /// Interaction logic for PluginConfigView.xaml
    /// </summary>
	public partial class PluginConfigView : Window
	{
        /// <summary>
        /// Filters use the OpenFileDialog "description|pattern" form, and each browse handler uses
        /// exactly one of them.
        /// </summary>
        private static readonly string s_xamlFileFilter = "XAML file|*.xaml";
        private static readonly string s_groupFileFilter = "Group configuration|*.xml";
        private static readonly string s_csvFileFilter = "CSV file|*.csv";
        private static readonly string s_replacesFileFilter = "Replaces fils|*.xml";
        private static readonly string s_appearanceTypeFileFilter = "Source file|*.cs";
        private static readonly string s_sqlConfigFileFilter = "SQL config file|*.xml";

        /// <summary>
        /// The setter also assigns DataContext, so replacing the view model rebinds every XAML
        /// binding in one step.
        /// </summary>
        private PluginConfigViewModel _viewModel;
        public PluginConfigViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }
            private set
            {
                _viewModel = value;
                this.DataContext = _viewModel;
            }

        }

        /// <summary>
        /// A null view model is rejected first. ViewModel is assigned before InitializeComponent,
        /// so the bindings created while the XAML loads already see it as their DataContext.
        /// </summary>
        public PluginConfigView(PluginConfigViewModel viewModel)
        {
            if (null == viewModel)
            {
                throw new ArgumentNullException("view model must not be null");
            }
            ViewModel = viewModel;
            InitializeComponent();
        }

        /// <summary>
        /// The outer try catches failures from setting up or showing the dialog. The inner try
        /// catches failures from the check itself. Both are shown in a message box titled with this
        /// window's title instead of leaving the handler.
        /// </summary>
        private void btnBrowseMain_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog oDialog;
                oDialog = new OpenFileDialog();
                oDialog.Filter = s_xamlFileFilter;
                oDialog.CheckFileExists = true;
                oDialog.CheckPathExists = true;
                // The previous path pre-fills the dialog. Replace turns '/' into the platform
                // separator so the dialog gets a uniform path.
                if (!string.IsNullOrEmpty(ViewModel.XamlFile4Dialog))
                {
                    oDialog.FileName =
                        ViewModel.XamlFile4Dialog.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
                    // GetFullPath resolves a relative path against the current working directory,
                    // so a bare file name opens the dialog there.
                    oDialog.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(ViewModel.XamlFile4Dialog));
                }
                // ShowDialog returns bool?, and comparing with true treats both Cancel (false) and
                // null as no selection.
                if (true == oDialog.ShowDialog())
                {
                    ViewModel.XamlFile4Dialog = oDialog.FileName;
                    // The check runs only when a plugin is attached. Without one, only the path is
                    // stored.
                    if (null != ViewModel.Plugin)
                    {
                        // A fresh list and a default state are made for every check, so results
                        // from an earlier selection never carry over. CheckXAML fills the list and
                        // takes the state by ref.
                        List<AbsentElementDesc> list = new List<AbsentElementDesc>();
                        PluginState state = default(PluginState);
                        try
                        {
                            ViewModel.Plugin.CheckXAML(ViewModel.XamlFile4Dialog, list, ref state);
                            // Setting Owner keeps the result window above this dialog. ShowDialog
                            // blocks until the user closes it.
                            Window wnd = new CheckingResultWindow(list, ViewModel.XamlFile4Dialog);
                            wnd.Owner = this;
                            wnd.ShowDialog();
                        }
                        catch (System.Exception exc)
                        {
                            MessageBox.Show(exc.ToString(), this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
            }
            catch (System.Exception exc)
            {
                MessageBox.Show(exc.ToString(), this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Uses the same steps as the main XAML browse, but without the plugin check or exception
        /// handling. A confirmed choice only updates the cell template path.
        /// </summary>
        private void btnBrowseCell_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog oDialog;
            oDialog = new OpenFileDialog();
            oDialog.Filter = s_xamlFileFilter;
            oDialog.CheckFileExists = true;
            oDialog.CheckPathExists = true;
            if (!string.IsNullOrEmpty(ViewModel.XamlCellFile4Dialog))
            {
                oDialog.FileName =
                    ViewModel.XamlCellFile4Dialog.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
                oDialog.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(ViewModel.XamlCellFile4Dialog));
            }
            if (true == oDialog.ShowDialog())
            {
                ViewModel.XamlCellFile4Dialog = oDialog.FileName;
            }
        }

        /// <summary>
        /// Picks the group configuration XML and stores the confirmed path in GroupsFile4Dialog.
        /// </summary>
        private void btnBrowseGroups_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog oDialog;
            oDialog = new OpenFileDialog();
            oDialog.Filter = s_groupFileFilter;
            oDialog.CheckFileExists = true;
            oDialog.CheckPathExists = true;
            if (!string.IsNullOrEmpty(ViewModel.GroupsFile4Dialog))
            {
                oDialog.FileName =
                    ViewModel.GroupsFile4Dialog.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
                oDialog.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(ViewModel.GroupsFile4Dialog));
            }
            if (true == oDialog.ShowDialog())
            {
                ViewModel.GroupsFile4Dialog = oDialog.FileName;
            }
        }

        /// <summary>
        /// Picks the replaces XML file. The filter also matches *.xml, so the file type alone does
        /// not tell this apart from the groups or SQL config files.
        /// </summary>
        private void btnBrowseReplaces_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog oDialog;
            oDialog = new OpenFileDialog();
            oDialog.Filter = s_replacesFileFilter;
            oDialog.CheckFileExists = true;
            oDialog.CheckPathExists = true;
            if (!string.IsNullOrEmpty(ViewModel.ReplacesFile4Dialog))
            {
                oDialog.FileName =
                    ViewModel.ReplacesFile4Dialog.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
                oDialog.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(ViewModel.ReplacesFile4Dialog));
            }
            if (true == oDialog.ShowDialog())
            {
                ViewModel.ReplacesFile4Dialog = oDialog.FileName;
            }
        }

        /// <summary>
        /// Picks a C# source file for appearance type selection. Only the path is stored here;
        /// btnRecompile_Click triggers the separate check.
        /// </summary>
        private void btnBrowseAppearanceTypeSelection_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog oDialog;
            oDialog = new OpenFileDialog();
            oDialog.Filter = s_appearanceTypeFileFilter;
            oDialog.CheckFileExists = true;
            oDialog.CheckPathExists = true;
            if (!string.IsNullOrEmpty(ViewModel.AppearanceTypeSelectionFile4Dialog))
            {
                oDialog.FileName =
                    ViewModel.AppearanceTypeSelectionFile4Dialog.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
                oDialog.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(ViewModel.AppearanceTypeSelectionFile4Dialog));
            }
            if (true == oDialog.ShowDialog())
            {
                ViewModel.AppearanceTypeSelectionFile4Dialog = oDialog.FileName;
            }
        }

        /// <summary>
        /// Runs the view model's check of the appearance type selection file on demand, with no
        /// file dialog.
        /// </summary>
        private void btnRecompile_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.CheckAppearanceTypeSelectionFile();
        }

        /// <summary>
        /// Picks the CSV data file and stores the confirmed path in CSVFile4Dialog.
        /// </summary>
        private void btnBrowseCSV_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog oDialog;
            oDialog = new OpenFileDialog();
            oDialog.Filter = s_csvFileFilter;
            oDialog.CheckFileExists = true;
            oDialog.CheckPathExists = true;
            if (!string.IsNullOrEmpty(ViewModel.CSVFile4Dialog))
            {
                oDialog.FileName =
                    ViewModel.CSVFile4Dialog.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
                oDialog.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(ViewModel.CSVFile4Dialog));
            }
            if (true == oDialog.ShowDialog())
            {
                ViewModel.CSVFile4Dialog = oDialog.FileName;
            }
        }

        /// <summary>
        /// Picks the SQL configuration XML and stores the confirmed path in SQLConfigFile4Dialog.
        /// </summary>
        private void btnBrowseSQLConfig_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog oDialog;
            oDialog = new OpenFileDialog();
            oDialog.Filter = s_sqlConfigFileFilter;
            oDialog.CheckFileExists = true;
            oDialog.CheckPathExists = true;
            if (!string.IsNullOrEmpty(ViewModel.SQLConfigFile4Dialog))
            {
                oDialog.FileName =
                    ViewModel.SQLConfigFile4Dialog.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
                oDialog.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(ViewModel.SQLConfigFile4Dialog));
            }
            if (true == oDialog.ShowDialog())
            {
                ViewModel.SQLConfigFile4Dialog = oDialog.FileName;
            }
        }

        /// <summary>
        /// DialogResult becomes the return value of the caller's ShowDialog: true here, false from
        /// Cancel. Setting it is only valid on a window opened with ShowDialog; otherwise WPF
        /// throws InvalidOperationException.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

    }
}
