/*
 * Extension methods that show text on WPF elements through the Trans() accessor. The
 * FrameworkElement form uses a three-state error flag to choose visibility and highlight; the
 * ComboBox and TextBox forms set editing state together with the text.
 */
using EvveVex;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Common;

namespace GalbeTo
{
    public static class ControlsExtensions
    {
        /// <summary>Shows the text, highlighted when error is true, hidden when error is null; returns error</summary>
        public static bool? ShowText(this FrameworkElement elem, bool? error, TransString text = null)
        {
            // Example: error null collapses the element and clears the background; false shows it
            // with no background; true shows it with an orange background. The text is assigned in
            // every case, even when the element is collapsed.
            elem.Visibility = error == null ? Visibility.Collapsed : Visibility.Visible;
            elem.Trans().Background = (error == true ? Brushes.Orange : null);
            elem.Trans().Text = text;
            return error;
        }
        public static void ShowText(this ComboBox cbox, TransString text, bool enabled = false)
        {
            // Editable combined with read-only makes the combo box show the given text in its edit
            // area without letting the user type; enabled defaults to false, so by default the box
            // is also disabled.
            cbox.IsEditable = true;
            cbox.IsReadOnly = true;
            cbox.IsEnabled = enabled;
            cbox.Trans().Text = text;
        }
        public static void ShowText(this TextBox tbox, TransString text, bool rdonly = false)
        {
            // rdonly defaults to false, so a plain call leaves the text box editable.
            tbox.IsReadOnly = rdonly;
            tbox.Trans().Text = text;
        }
    }

}
