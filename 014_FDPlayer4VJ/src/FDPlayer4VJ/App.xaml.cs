/*
 * Clears the text box that a context menu was opened on when that menu's item is clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace FDPlayer4VJ
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        private void mi_MidiClear_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            // The item's parent must be a ContextMenu whose placement target is a TextBox.
            TextBox tb = ((mi.Parent as ContextMenu).PlacementTarget as TextBox);
            tb.Clear();
        }
    }
}
