/*
 * Settings dialog code-behind: typed text is filtered by a pattern in each control's Tag, and OK
 * closes with a true result only once the view model validates without errors.
 */
using SLGSM.Common.ViewModels.Base;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace SelmeVel.Views
{
    /// <summary>
    /// Настройки программы
    /// </summary>
    public partial class ProgramSettingsView : Window
    {
        public ProgramSettingsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Ввод символов, не попадающих под выражение из Tag
        /// </summary>
        private void Filtered_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Matching text is swallowed, so Tag names the characters to reject: [^0-9] lets only
            // digits through.
            e.Handled = Regex.IsMatch(e.Text, (string)((FrameworkElement)sender).Tag);
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            ViewModelBase model = (ViewModelBase)DataContext;
            model.ValidateProperties();
            if (!model.HasErrors)
            {
                DialogResult = true;
            }
        }
    }
}
