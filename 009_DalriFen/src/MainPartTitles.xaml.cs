/*
 * Drives the titles panel: it labels and keys eight title-object controls, mirrors the player's
 * titling, logo, fade and full-frame title state into the controls, and turns clicks into text
 * commands for the command singleton. Show fills the controls from AirPlayer.Instance with
 * CanInput off, so slider changes it causes are not sent back as commands. It ends with
 * ShowCounters, which refreshes only the counters. Toggle handlers send the opposite of the
 * player's current flag, so each click flips it.
 */
using System;
using EvveVex;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common;

namespace DalriFen
{
    public partial class MainPartTitles : UserControl
    {
        private AirPlayer Player;
        private AirCommands Cmd;
        /// <summary>
        /// False while Show writes control values; sliderFade_ValueChanged returns early during
        /// that time.
        /// </summary>
        private bool CanInput;


        public MainPartTitles()
        {
            InitializeComponent();

            tobj1.Num = 1;
            tobj2.Num = 2;
            tobj3.Num = 3;
            tobj4.Num = 4;
            tobj5.Num = 5;
            tobj6.Num = 6;
            tobj7.Num = 7;
            tobj8.Num = 8;

            tobj1.buttonBig.ToolTip = "#Title object 1 On/Off";
            tobj2.buttonBig.ToolTip = "#Title object 2 On/Off";
            tobj3.buttonBig.ToolTip = "#Title object 3 On/Off";
            tobj4.buttonBig.ToolTip = "#Title object 4 On/Off";
            tobj5.buttonBig.ToolTip = "#Title object 5 On/Off";
            tobj6.buttonBig.ToolTip = "#Title object 6 On/Off";
            tobj7.buttonBig.ToolTip = "#Title object 7 On/Off";
            tobj8.buttonBig.ToolTip = "#Title object 8 On/Off";

            // F9 to F12 toggle objects 1 to 4; the same keys with Ctrl toggle objects 5 to 8.
            tobj1.buttonBig.SetKeyGesture(new KeyGesture(Key.F9));
            tobj2.buttonBig.SetKeyGesture(new KeyGesture(Key.F10));
            tobj3.buttonBig.SetKeyGesture(new KeyGesture(Key.F11));
            tobj4.buttonBig.SetKeyGesture(new KeyGesture(Key.F12));

            tobj5.buttonBig.SetKeyGesture(new KeyGesture(Key.F9, ModifierKeys.Control));
            tobj6.buttonBig.SetKeyGesture(new KeyGesture(Key.F10, ModifierKeys.Control));
            tobj7.buttonBig.SetKeyGesture(new KeyGesture(Key.F11, ModifierKeys.Control));
            tobj8.buttonBig.SetKeyGesture(new KeyGesture(Key.F12, ModifierKeys.Control));


            // Both singletons must be set before Show, which reads Player.
            Player = AirPlayer.Instance;
            Cmd = AirCommands.Instance;

            Show();
        }

        public void Show()
        {
            CanInput = false;
            buttonTitles.SetIsAltChecked(Player.Titling);
            buttonLogo.SetIsAltChecked(Player.Logo);

            // The slider holds tenths of a second, so a 0.3 s fade shows as 3.
            sliderFade.Slider.Value = Player.LogoFadeDuration.TotalSeconds * 10;

            playFull.Show(Player.Title);
            // Waiting and clearing both follow Player.Title.Play(): the wait button is enabled by
            // its result, and the clear button shows that result as its checked state.
            buttonWaitFull.IsEnabled = Player.Title.Play();
            buttonWaitFull.SetIsAltChecked(Player.Title.WaitDuration);

            buttonClearFull.IsEnabled = Player.EnFore;
            buttonClearFull.SetIsAltChecked(Player.Title.Play());

            tobj1.Show();
            tobj2.Show();
            tobj3.Show();
            tobj4.Show();
            tobj5.Show();
            tobj6.Show();
            tobj7.Show();
            tobj8.Show();
            CanInput = true;

            ShowCounters();
        }

        public void ShowCounters()
        {
            playFull.ShowCounter(Player.Title);
            tobj1.ShowCounter();
            tobj2.ShowCounter();
            tobj3.ShowCounter();
            tobj4.ShowCounter();
            tobj5.ShowCounter();
            tobj6.ShowCounter();
            tobj7.ShowCounter();
            tobj8.ShowCounter();
        }

        private void buttonTitles_Click(object sender, RoutedEventArgs e)
        {
            // Sends SetTitling with the negated current state as an integer, so the click switches
            // titling to the other state.
            Cmd.ButtonCmd(e, (string)(SM.New + "Player.SetTitling" - (!Player.Titling).ToInt()));
        }
        private void buttonLogo_Click(object sender, RoutedEventArgs e)
        {
            Cmd.ButtonCmd(e, (string)(SM.New + "Player.SetLogotip" - (!Player.Logo).ToInt()));
        }

        private void sliderFade_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!CanInput) return;
            // The value goes through Limit(0, 5) and is scaled back to seconds. For example,
            // slider 3 gives 0.3 s, which is sent as 300 ms plus Timecode.MakeFade's text in
            // parentheses.
            var v = TimeSpan.FromSeconds(e.NewValue.Limit(0, 5) * 0.1);
            Cmd.Command("Slider", (string)(SM.New + "Player.SetForeFade" - (int)v.TotalMilliseconds - '(' + Timecode.MakeFade(v) + ')'));
        }

        private void buttonWaitFull_Click(object sender, RoutedEventArgs e)
        {
            Cmd.ButtonCmd(e, (string)(SM.New + "Player.SetWaitTitle" - (!Player.Title.WaitDuration).ToInt()));
        }

        private void buttonClearFull_Click(object sender, RoutedEventArgs e)
        {
            // Stops the foreground title with no argument, whatever the button's state.
            Cmd.ButtonCmd(e, "Player.ForeTitleStop");
        }
    }
}
