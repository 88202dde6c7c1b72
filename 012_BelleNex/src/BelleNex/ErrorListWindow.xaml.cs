/*
 * Shows a list of error strings as one newline-joined text together with its count, and closes
 * from a button.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace BelleNex
{
    /// <summary>
    /// Interaction logic for ErrorListWindow.xaml
    /// </summary>
    public partial class ErrorListWindow : Window
    {
        public string Errors { get; private set; }

        public int ErrorCount { get; private set; }

        public ErrorListWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each item goes on its own line, so Errors ends with a line break; ErrorCount is the
        /// array length, counting empty items too.
        /// </summary>
        public ErrorListWindow(string[] list) : this()
        {
            StringBuilder errorsText = new StringBuilder();
            foreach (string item in list)
            {
                errorsText.AppendLine(item);
            }
            Errors = errorsText.ToString();
            ErrorCount = list.Length;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
