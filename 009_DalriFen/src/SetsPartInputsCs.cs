/*
 * This page edits the input settings in Settings.Instance.Inputs. Eight InputLineSettings controls
 * are each bound to one SetsInputLine and a line number, and each gets this page's Show as its
 * ShowParent callback, so any line can refresh the whole page. Show refreshes every line, disables
 * Reset for an FD300 configuration category, and shows the input-locked state. The two buttons
 * only forward to AirPlayerSets.
 */
using Common;
using EvveVex;
using DrateBex;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace DalriFen
{
    /// <summary>
    /// Логика взаимодействия для SetsPartInputs.xaml
    /// </summary>
    public partial class SetsPartInputs : UserControl
    {
        SetsInputs Inputs;
        /// <summary>
        /// Show and ShowHandles iterate this array. It is assigned before the constructor first
        /// calls Show.
        /// </summary>
        InputLineSettings[] Lines;
        public SetsPartInputs()
        {
            InitializeComponent();
            Inputs = Settings.Instance.Inputs;
            linePlayback.SetPlayback();

            lineInput1.checkEnable.Content = "#Input 1";
            lineInput2.checkEnable.Content = "#Input 2";
            lineInput3.checkEnable.Content = "#Input 3";
            lineInput4.checkEnable.Content = "#Input 4";
            lineInput5.checkEnable.Content = "#Input 5";
            lineInput6.checkEnable.Content = "#Input 6";
            lineAux.checkEnable.Content = "#Auxiliary audio";
            
            SetLine(lineInput1, 1, Inputs.Input1);
            SetLine(lineInput2, 2, Inputs.Input2);
            SetLine(lineInput3, 3, Inputs.Input3);
            SetLine(lineInput4, 4, Inputs.Input4);
            SetLine(lineInput5, 5, Inputs.Input5);
            SetLine(lineInput6, 6, Inputs.Input6);
            SetLine(lineAux, 7, Inputs.Aux);
            SetLine(linePlayback, 0, Inputs.Playback);

            Lines = new InputLineSettings[] { lineInput1, lineInput2, lineInput3, lineInput4, lineInput5, lineInput6, lineAux, linePlayback };
            
            Show();
        }

        void SetLine(InputLineSettings ctl, int line, SetsInputLine sets)
        {
            ctl.Line = line;
            ctl.Sets = sets;
            // The callback lets a line control refresh the whole page, including the lock label
            // and the button states.
            ctl.ShowParent = Show;
        }

        public void Show()
        {
            var config=Settings.Instance.Configuration;
            bool isFd300 = config.Category.Str.IsFD300();
            buttonReset.IsEnabled = !isFd300;
            
            foreach (var ctl in Lines) ctl.Show();

            var player = AirPlayer.Instance;
            // The lock label and the Refresh button come into play only when the player reports
            // both DeclInput and InputLocked. Hidden, unlike Collapsed, keeps the label's layout
            // space, so the page does not shift when it appears.
            bool ll = player.DeclInput && player.InputLocked;
            labelLocked.Visibility = ll ? Visibility.Visible : Visibility.Hidden;
            buttonRefresh.IsEnabled = ll;
        }

        public void ShowHandles()
        {
            foreach (var ctl in Lines) ctl.ShowHandle();
        }

        private void buttonReset_Click(object sender, RoutedEventArgs e)
        {
            AirPlayerSets.Instance.ResetInputs();
        }

        private void buttonRefresh_Click(object sender, RoutedEventArgs e)
        {
            AirPlayerSets.Instance.InputsChanged();
        }

    }
}
