/*
 * Edits the settings of one input line, identified by Line, whose stored values live in Sets.
 * Show, and the ShowHandle it calls, fill the checkbox, video button, audio-line combo, GPI handle
 * combo and logo picker from Sets and AirPlayer while CanInput is false, so the change handlers
 * ignore these updates made from code. User edits are written back into Sets and then reported to
 * AirPlayerSets, or to the main window for the logo. The enable checkbox and the video button also
 * call ShowParent to refresh the surrounding view. Changes to the video or audio line pass through
 * CheckMute first.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using Common;
using EvveVex;
using DrateBex;
namespace DalriFen
{
    /// <summary>
    /// Логика взаимодействия для InputLineSettings.xaml
    /// </summary>
    public partial class InputLineSettings : UserControl, IComponentConnector
    {

        /// <summary>
        /// Line and Sets must be assigned before Show is called. ShowParent must be non-null before
        /// the checkbox or video button is clicked, because both invoke it without a check.
        /// </summary>
        public int Line;
        public SetsInputLine Sets;
        public Action ShowParent;

        /// <summary>
        /// False while controls are filled from code, so the SelectionChanged handlers skip those
        /// changes; ShowHandle sets it back to true at its end.
        /// </summary>
        private bool CanInput;

        private static TransString NoSignal = "#Not set";

        public InputLineSettings()
        {
            InitializeComponent();
        }

        public void SetGenlock()
        {
            comboAudioline.Visibility = (comboHandle.Visibility = Visibility.Hidden);
        }

        public void SetPlayback()
        {
            comboAudioline.Visibility = checkEnable.Visibility = buttonVideoline.Visibility = Visibility.Hidden;
            labelPlayback.Visibility = Visibility.Visible;
        }

        public void Show()
        {
            CanInput = false;
            // The logo picker is collapsed for lines outside 1 to 6.
            if (Line < 1 || Line > 6)
                propfileLogo.Visibility = Visibility.Collapsed;
            AirPlayer instance = AirPlayer.Instance;
            bool flag = Sets.Enabled.Val;
            checkEnable.IsChecked = flag;
            buttonVideoline.IsEnabled = flag;
            buttonVideoline.Content = instance.GetVLineName(Line);
            List<string> alines = instance.GetALines(Line);
            // The audio combo is usable only when the line is enabled and at least one audio line
            // exists; with an empty list it stays empty with no selection.
            comboAudioline.IsEnabled = (flag && alines.Count > 0);
            comboAudioline.Items.Clear();
            if (alines.Count > 0)
            {
                foreach (string item in alines)
                    comboAudioline.Items.Add(item);
                // The stored audio-line index from AirPlayer is passed through Limit with bounds 0
                // and Count - 1 before it is selected.
                comboAudioline.SelectedIndex = instance.GetALine(Line).Limit(0, alines.Count - 1);
            }
            // ShowHandle ends by setting CanInput to true, so the logo picker updates below run
            // with input already enabled.
            ShowHandle();
            propfileLogo.IsEnabled = flag;
            propfileLogo.FilterList = OnAirFileTypes.Instance.Images;
            propfileLogo.Path = Sets.Logo.Str;
        }

        public void ShowHandle()
        {
            CanInput = false;
            comboHandle.IsEnabled = (Sets.Enabled.Val || Line == 0);
            comboHandle.Items.Clear();
            // The first entry is the "not set" choice and carries no Tag, so choosing it makes
            // comboHandle_SelectionChanged store a null handle name.
            ComboBoxItem comboBoxItem = new ComboBoxItem();
            comboBoxItem.Trans().Text = NoSignal;
            comboHandle.Items.Add(comboBoxItem);
            foreach (SLGPIFace.GPIInputHandle item in SLGPIFace.Instance.InputHandle)
            {
                // Each GPI input handle is shown by Title, or by Name when Title is null, and its
                // Name is kept in Tag for storing.
                comboHandle.Items.Add(new ComboBoxItem
                {
                    Content = (item.Title ?? item.Name),
                    Tag = item.Name
                });
            }
            if (Sets.VolumeGPI.Str.IsEmpty())
            {
                comboHandle.SelectedIndex = 0;
                comboHandle.Background = null;
                comboHandle.ToolTip = null;
            }
            else
            {
                // With a stored handle no item is selected and the stored display name is written
                // as the text, so the saved name appears even when no listed handle matches it. An
                // invalid binding turns the box orange and shows its error text as the tooltip.
                comboHandle.SelectedIndex = -1;
                comboHandle.Text = Sets.VolumeGPIName.Str;
                GPIInputHandleBindName gPIInputHandleBindName = AirPlayerSets.Instance.InputHandle(Line);
                comboHandle.Background = (gPIInputHandleBindName.Valid ? null : Brushes.Orange);
                comboHandle.ToolTip = (gPIInputHandleBindName.Valid ? null : gPIInputHandleBindName.ErrorText);
            }
            CanInput = true;
        }

        private static TransString AskMute = "#AskMute#You are about to change the active audio line.\nWould you like to mute the current audio line beforehand?";

        private bool CheckMute()
        {
            if (Line != 7)
                return true;
            if (!AirPlayer.Instance.AuxActive)
                return true;
            int x;
            int y;
            // The cursor position is saved and restored around the modal box, so the pointer
            // returns to where it was.
            CursorPos.Get(out x, out y);
            MessageBoxResult messageBoxResult = MessageBox.Show(WindowHandle.ActiveWindow(), AskMute, AppInfo.DefaultTitle, MessageBoxButton.YesNo);
            CursorPos.Set(x, y);
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                AirPlayer.Instance.SetAux(false);
                return true;
            }
            return messageBoxResult == MessageBoxResult.No;
        }

        private void checkEnable_Click(object sender, RoutedEventArgs e)
        {
            Sets.Enabled.Val = (checkEnable.IsChecked == true);
            AirPlayerSets.Instance.InputsChanged();
            ShowParent();
        }


        private void buttonVideoline_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckMute())
                return;
            AirPlayer.Instance.ConfigureVLine(Line, SettingWindow.Info.Instance);
            AirPlayerSets.Instance.InputsChanged();
            ShowParent();
        }

        private void comboAudioline_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!CanInput)
                return;
            // Reselecting the audio line that is already stored does nothing, which avoids a
            // needless mute prompt.
            if (Sets.Audio.Str == (string)comboAudioline.SelectedItem)
                return;
            if (!CheckMute())
                return;
            Sets.Audio.Str = (string)comboAudioline.SelectedItem;
            AirPlayerSets.Instance.InputsChanged();
        }

        private void propfileLogo_Click()
        {
            Sets.Logo.Str = propfileLogo.Path;
            MainWindow.Info.Instance.BackVideoButtonsChanged();
        }

        private void comboHandle_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!CanInput)
                return;
            ComboBoxItem comboBoxItem = comboHandle.SelectedItem as ComboBoxItem;
            if (comboBoxItem == null)
                return;
            // The handle name comes from Tag and the display name from Content; the "not set"
            // entry has no Tag, so the handle name becomes null.
            Sets.VolumeGPI.Str = (string)comboBoxItem.Tag;
            Sets.VolumeGPIName.Str = (string)comboBoxItem.Content;
            AirPlayerSets.Instance.InputHandlesChanged();
        }

    }
}
