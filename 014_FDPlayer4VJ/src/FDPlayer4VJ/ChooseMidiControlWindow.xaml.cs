/*
 * A chooser window that is hidden rather than closed and reports the pick in Result: true for the
 * take button, false for the stop button, and null for cancel or for dismissal with the close
 * button.
 */
using System.Windows;

namespace FDPlayer4VJ
{
    /// <summary>
    /// Логика взаимодействия для ChooseMidiControlWindow.xaml
    /// </summary>
    public partial class ChooseMidiControlWindow
    {
        public bool? Result = null;

        public ChooseMidiControlWindow()
        {
            InitializeComponent();
        }

        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (Visibility != Visibility.Visible)
            {
                return;
            }

            Result = null;
            // Button captions are copied from the Start and Stop group headers of the button
            // layout dialog on every show, so they follow those headers; Result is reset to null
            // at the same time.
            b_ForTake.Content = MainWindow.w_Main.w_ButtonLayoutDialog.gb_Start.Header;
            b_ForStop.Content = MainWindow.w_Main.w_ButtonLayoutDialog.gb_Stop.Header;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (MainWindow.AbsClosing)
            {
                return;
            }

            // Unless the application is shutting down, closing is cancelled and the window is
            // hidden, so the same instance can be shown again.
            e.Cancel = true;
            Hide();
        }

        private void b_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Result = null;
            Hide();
        }

        private void b_ForTake_Click(object sender, RoutedEventArgs e)
        {
            Result = true;
            Hide();
        }

        private void b_ForStop_Click(object sender, RoutedEventArgs e)
        {
            Result = false;
            Hide();
        }
    }
}
