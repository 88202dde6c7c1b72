/*
 * Asks for a session name in a window that is hidden instead of closed, and leaves the outcome in
 * BoxResult: OK, Cancel, or None when it is dismissed with the close button, because each show
 * resets it to None.
 */
using MivaRia;
using System.Windows;

namespace FDPlayer4VJ
{
    /// <summary>
    /// Логика взаимодействия для EnterSessionNameWindow.xaml
    /// </summary>
    public partial class EnterSessionNameWindow
    {
        public MessageBoxResult BoxResult;

        public EnterSessionNameWindow()
        {
            InitializeComponent();
        }

        private void b_Cancel_Click(object sender, RoutedEventArgs e)
        {
            BoxResult = MessageBoxResult.Cancel;
            this.Hide();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing is turned into hiding, except while the application is shutting down.
            if (MainWindow.AbsClosing) return;

            this.Hide();
            e.Cancel = true;
        }

        private void tb_SessName_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Re-evaluated on every edit, so emptying the box disables OK and typing any text
            // enables it.
            b_OK.IsEnabled = tb_SessName.Text != "";
        }

        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (Visibility == Visibility.Visible)
            {
                BoxResult = MessageBoxResult.None;
                MyApp.RunInSameThread(() => { tb_SessName.Focus(); });
            }
        }

        private void b_OK_Click(object sender, RoutedEventArgs e)
        {
            BoxResult = MessageBoxResult.OK;
            this.Hide();
        }
    }
}
