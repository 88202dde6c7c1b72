using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace SelmeVel.Views
{
    /// <summary>
    /// Настройки конфигурации мониторинга
    /// </summary>
    public partial class ProjectSettingsView : Window
    {
        public ProjectSettingsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Ввод символов, не попадающих под выражение из Tag
        /// </summary>
        private void Filtered_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = Regex.IsMatch(e.Text, (string)((FrameworkElement)sender).Tag);
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
