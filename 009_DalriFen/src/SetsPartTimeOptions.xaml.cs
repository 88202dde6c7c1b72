/*
 * Backs a settings panel for time options: Show copies the stored time rate, fade rate, lateness,
 * watchdog, date-format and time change/break values into the controls, and the event handlers
 * write edited values back. Text boxes commit on LostFocus and then call Show again, so the field
 * displays the value as stored and reformatted. Radio buttons and the checkbox commit on Click.
 * Many handlers then notify AirPlayerSets.Instance so the player side picks up the change. The
 * CanInput flag is cleared while Show runs and gates the LostFocus handlers.
 */
using Common;
using EvveVex;
using System;
using System.Windows;
namespace DalriFen
{
    public partial class SetsPartTimeOptions
    {
        /// <summary>
        /// Both setting sections are read once, when the type is first used, and are shared by
        /// every instance of this panel.
        /// </summary>
        static SetsTime Sets = Settings.Instance.Time;
        static SetsMisc Misc = Settings.Instance.Misc;
        /// <summary>
        /// False while Show is filling the controls. LostFocus handlers return early then, so a
        /// refresh never writes values back into settings. The Click handlers do not check it.
        /// </summary>
        private bool CanInput;
        public SetsPartTimeOptions()
        {
            // The controls must exist before Show writes to them, and Show runs before the timer
            // starts calling ShowState.
            this.InitializeComponent();
            Show();
            // Registers ShowState with AppTimer.DoForever for repeated calls.
            AppTimer.DoForever(ShowState, 1, 1);
        }
        static TransString mTimeSource = "#Time is taken from NTP (FDExt)";

        /// <summary>
        /// Rereads every setting into the controls. Each text-box handler calls it after storing a
        /// value, so the box shows the normalized result.
        /// </summary>
        public void Show()
        {
            CanInput = false;
            ShowTimeServer();
            // A radio in each group is checked only when the rate is 100, 30 or 25. Any other rate
            // leaves the whole group unchecked.
            radioTime100.IsChecked = Timecode.TimeRate == 100;
            radioTime30.IsChecked = Timecode.TimeRate == 30;
            radioTime25.IsChecked = Timecode.TimeRate == 25;
            radioFade100.IsChecked = Timecode.FadeRate == 100;
            radioFade30.IsChecked = Timecode.FadeRate == 30;
            radioFade25.IsChecked = Timecode.FadeRate == 25;
            textLateHours.Text = (Sets.LateHours.Val.ToIString());
            // Time-like values are formatted with MakeFade at rate 100 and parsed back with
            // ScanFade at the same rate in the matching handler.
            textLateHighliteLimit.Text = Timecode.MakeFade(Sets.LateHighliteLimit.Val, 100);
            textMinimalWatchDogSec.Text = (Misc.MinimalWatchDogTimeoutSec.Val.ToIString());
            radioItemTime.IsChecked = !(Sets.ShowBlockRemains.Val);
            radioBlockTime.IsChecked = Sets.ShowBlockRemains.Val;
            radioSystemDateFormat.IsChecked = (Sets.UseSystemDateFormat.Val);
            radioUniversalDateFormat.IsChecked = !(Sets.UseSystemDateFormat.Val);
            // One DateTime sample feeds both example labels, so they show the same moment: one in
            // the current culture's general short format "g", the other through HmString.
            DateTime dt = DateTime.Now;
            labelSystemDate.Content = (dt.ToString("g"));
            labelUniversalDate.Content = (dt.HmString());
            textTimeChangeLess.Text = (Timecode.MakeFade(Sets.TimeChangeLess.Val, 100));
            textTimeChangeMore.Text = (Timecode.MakeFade(Sets.TimeChangeMore.Val, 100));
            textTimeBreakLess.Text = (Timecode.MakeFade(Sets.TimeBreakLess.Val, 100));
            textTimeBreakMore.Text = (Timecode.MakeFade(Sets.TimeBreakMore.Val, 100));
            ShowState();
            CanInput = true;
        }

        /// <summary>
        /// Reflects the stored time-server flag in the checkbox. It is also called after a click,
        /// so the box matches what was stored.
        /// </summary>
        public void ShowTimeServer()
        {
            bool checkIt = Sets.UseTimeServer.Val;
            bool isSource = (AirPlayer.Instance.Valid && AirPlayer.Instance.Target.IsTimeSource);
            checkTimeServer.IsChecked = checkIt;
        }

        private void ShowState()//Timer
        {
            if (!Sets.UseTimeServer.Val)
            {
            }
        }

        private void textLateHours_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!CanInput)
                return;
            // The text is parsed with ToIInt(0) and stored. Show then replaces the text with the
            // stored value, so whatever ToIInt returns for bad input is visible at once.
            Sets.LateHours.Val = textLateHours.Text.ToIInt(0);
            Show();
        }

        private void textLateHighliteLimit_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!CanInput)
                return;
            // Unlike the other time boxes, this one passes 10 as ScanFade's third argument. The
            // player is told of the change only after the box is refreshed.
            Sets.LateHighliteLimit.Val = Timecode.ScanFade(textLateHighliteLimit.Text, 100, 10);
            Show();
            AirPlayerSets.Instance.TimeOptionsChanged();
        }
        private void textMinimalWatchDogSec_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!CanInput) return;
            Misc.MinimalWatchDogTimeoutSec.Val = textMinimalWatchDogSec.Text.ToIInt(0);
            // The order is: store the value, push it to the player through
            // SetMinimalWatchDogTimeout, then refresh the panel.
            AirPlayerSets.Instance.SetMinimalWatchDogTimeout();
            Show();
        }
        private void radioItemTime_Click(object sender, RoutedEventArgs e)
        {
            // Only stores the flag and sends no notification, unlike the rate radios.
            Sets.ShowBlockRemains.Val = false;
        }

        private void radioBlockTime_Click(object sender, RoutedEventArgs e)
        {
            Sets.ShowBlockRemains.Val = true;
        }

        private void radioTime100_Click(object sender, RoutedEventArgs e)
        {
            // Each of the six rate radios stores a fixed value and notifies the player. Show,
            // however, reads its check states from Timecode's rates rather than from these
            // settings.
            Sets.DurationRate.Val = 100;
            AirPlayerSets.Instance.TimeOptionsChanged();
        }
        private void radioTime30_Click(object sender, RoutedEventArgs e)
        {
            Sets.DurationRate.Val = 30;
            AirPlayerSets.Instance.TimeOptionsChanged();
        }
        private void radioTime25_Click(object sender, RoutedEventArgs e)
        {
            Sets.DurationRate.Val = 25;
            AirPlayerSets.Instance.TimeOptionsChanged();
        }
        private void radioFade100_Click(object sender, RoutedEventArgs e)
        {
            Sets.FadeRate.Val = 100;
            AirPlayerSets.Instance.TimeOptionsChanged();
        }
        private void radioFade30_Click(object sender, RoutedEventArgs e)
        {
            Sets.FadeRate.Val = 30;
            AirPlayerSets.Instance.TimeOptionsChanged();
        }
        private void radioFade25_Click(object sender, RoutedEventArgs e)
        {
            Sets.FadeRate.Val = 25;
            AirPlayerSets.Instance.TimeOptionsChanged();
        }

        private void checkTimeServer_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so comparing it to true maps both false and null to
            // false.
            Sets.UseTimeServer.Val = (checkTimeServer.IsChecked == true);
            ShowTimeServer();
            AirPlayerSets.Instance.TimeOptionsChanged();
        }

        private void radioSystemDateFormat_Click(object sender, RoutedEventArgs e)
        {
            Sets.UseSystemDateFormat.Val = true;
            AirPlayerSets.Instance.TimeOptionsChanged();
        }

        private void radioUniversalDateFormat_Click(object sender, RoutedEventArgs e)
        {
            Sets.UseSystemDateFormat.Val = false;
            AirPlayerSets.Instance.TimeOptionsChanged();
        }
        private void textTimeChangeLess_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!CanInput)
                return;
            // The four time change/break limits are parsed with 100 as ScanFade's third argument.
            // They do not notify AirPlayerSets, so only the settings value changes.
            Sets.TimeChangeLess.Val = Timecode.ScanFade(textTimeChangeLess.Text, 100, 100);
            Show();
        }

        private void textTimeChangeMore_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!CanInput)
                return;
            Sets.TimeChangeMore.Val = Timecode.ScanFade(textTimeChangeMore.Text, 100, 100);
            Show();
        }

        private void textTimeBreakLess_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!CanInput)
                return;
            Sets.TimeBreakLess.Val = Timecode.ScanFade(textTimeBreakLess.Text, 100, 100);
            Show();
        }

        private void textTimeBreakMore_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!CanInput)
                return;
            Sets.TimeBreakMore.Val = Timecode.ScanFade(textTimeBreakMore.Text, 100, 100);
            Show();
        }
    }
}
