/*
 * Window that only hides itself on Cancel or close, so one instance can be shown again; it truly
 * closes only once MainWindow.AbsClosing is set.
 */
using System.Windows;
using System.Windows.Controls;

namespace FDPlayer4VJ {
    /// <summary>
    /// Interaction logic for SelectDeviceWindow.xaml
    /// </summary>
    public partial class SelectDeviceWindow : Window {
        public SelectDeviceWindow() {
            InitializeComponent();
        }

        private void b_Cancel_Click(object sender, RoutedEventArgs e) {
            Hide();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            if (MainWindow.AbsClosing) return;
            Hide();
            e.Cancel = true;
        }
    }
}
