/*
 * Shows the restart-channel-on-error option from the shared general settings and writes it back.
 * ShowProps loads the stored value into the checkbox, and each checkbox click stores the new state
 * immediately.
 */
using EvveVex;
using DrateBex;
using System.Windows;
using System.Windows.Controls;

namespace GalbeTo
{
    /// <summary>
    /// Display channel setting
    /// </summary>
    public partial class PropGeneralChannels : UserControl
    {
        /// <summary>
        /// Static, so every instance of this panel edits the same general settings object.
        /// </summary>
        static GeneralSaveInfo Info = SettingsSaveInfo.Instance.General;
        static TransString Title  = "#General channel settings";
        bool CanInput;
        /// <summary>
        /// Constructor
        /// </summary>
        public PropGeneralChannels()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Display the setting values of this control
        /// </summary>
        public void ShowProps()
        {
            CanInput = false;
            // The title is only pushed while this panel is visible.
            if (Visibility == Visibility.Visible) SettingsPropView.Info.Instance.SetTitle(Title);

            checkRestartOnError.IsChecked = Info.RestartChannelOnError.Val;

            CanInput = true;
        }
        private void CheckRestartOnError_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so a null state is stored as false.
            Info.RestartChannelOnError.Val = (checkRestartOnError.IsChecked == true);
        }
    }
}
