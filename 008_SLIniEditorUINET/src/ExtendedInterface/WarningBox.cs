/*
 * Shows an exception's message in a message box with an OK button and an icon chosen by severity.
 */
using System;
using System.Windows.Forms;

namespace ExtendedInterface.Windows.Forms
{
    /// <summary>Shows an exception's message to the user.</summary>
    public static class WarningBox
    {
        public enum MessageType
        {
            Error,
            Warning,
            Information
        }

        public static DialogResult Show(Exception ex, string caption, MessageType type)
        {
            // Anything other than Error or Warning, even an undefined enum value, gets the
            // information icon.
            var icon = type == MessageType.Error ? MessageBoxIcon.Error : type == MessageType.Warning ? MessageBoxIcon.Warning : MessageBoxIcon.Information;
            return MessageBox.Show(ex.Message, caption, MessageBoxButtons.OK, icon);
        }
    }
}
