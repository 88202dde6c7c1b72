/*
 * Dialog window for the runtime settings. It takes a required PluginRuntimeConfigViewModel as its
 * DataContext and reports OK or Cancel through DialogResult.
 */
using System;
using System.Windows;

namespace StaticTablePlugin
{

    public partial class PluginRuntimeConfigView : Window
    {
        public PluginRuntimeConfigViewModel ViewModel
        {
            get => _viewModel;
            private set
            {
                _viewModel = value;
                DataContext = _viewModel;
            }
        }
        private PluginRuntimeConfigViewModel _viewModel;

        public PluginRuntimeConfigView(PluginRuntimeConfigViewModel vm)
        {
            if (vm == null)
            {
                throw new ArgumentNullException("View model must not be null");
            }

            // Set before InitializeComponent, so bindings declared in the XAML find the view model
            // as soon as they are created.
            ViewModel = vm;

            InitializeComponent();
        }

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
