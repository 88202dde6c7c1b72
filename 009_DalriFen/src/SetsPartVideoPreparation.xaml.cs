/*
 * Binds the video-preparation settings page to the shared Settings.Instance.Prepare object. Show
 * copies the stored values into the checkboxes and text boxes, and each Click or LostFocus handler
 * writes one control back into its setting. The CanInput flag is false while code itself fills
 * controls, and the LostFocus handlers do nothing while it is false. Some changes also call
 * AirListManager or MainPartFiles so that preparation, warnings or file views follow the new
 * value.
 */
using Common;
using EvveVex;
using DrateBex;
using System.Windows;
using System.Windows.Controls;

namespace DalriFen
{
    /// <summary>
    /// Interaction logic for SetsPartVideoPreparation.xaml
    /// </summary>
    public partial class SetsPartVideoPreparation: UserControl
    {
        /// <summary>
        /// Static, so it is read once when the type is first used, and every instance of this page
        /// works on the same settings object.
        /// </summary>
        static SetsPrepare Sets = Settings.Instance.Prepare;
        /// <summary>
        /// Starts false, so no LostFocus handler writes a setting before Show has filled the
        /// controls.
        /// </summary>
        bool CanInput = false;

        public SetsPartVideoPreparation()
        {
            InitializeComponent();
            // Filling the controls in the constructor lets the page show stored values even before
            // the window calls Show again.
            Show();
        }

        /// <summary>
        /// Can be called again, as SettingWindow.ShowAll does, to reload every control from the
        /// settings. While a parent setting is off, its sub-options are disabled and shown
        /// unchecked, but their own stored values are left as they are.
        /// </summary>
        public void Show()
        {
            CanInput = false;
            checkReprepMpeg.IsChecked = Sets.ReprepMpeg.Val;
            checkReprepAvi.IsChecked = Sets.ReprepAvi.Val;
            textLastSeconds.Text = Sets.ReprepGuardSeconds.Val.ToString();
            textRepeatMinutes.Text = Sets.ReprepIntervalMinutes.Val.ToString();
            checkGlue.IsChecked = Sets.GlueFiles.Val;
            // GlueDuration is shown through Timecode.MakeFade with a scale of 100, and
            // textGlueSeconds_LostFocus parses it back with the same scale.
            textGlueSeconds.Text = Timecode.MakeFade(Sets.GlueDuration.Val, 100);
            checkPeriodically.IsChecked = Sets.CheckSchedule.Val;
            checkTObj.IsEnabled = Sets.CheckSchedule.Val;
            checkTObj.IsChecked = Sets.CheckSchedule.Val && Sets.CheckScheduleTitles.Val;
            checkNoUp.IsEnabled = Sets.CheckSchedule.Val;
            checkNoUp.IsChecked = Sets.CheckSchedule.Val && Sets.CheckScheduleNoUp.Val;
            checkCheckLimit.IsEnabled = Sets.CheckSchedule.Val;
            checkCheckLimit.IsChecked = Sets.CheckSchedule.Val && Sets.CheckScheduleLimit.Val;
            textCheckLimitHours.IsEnabled = Sets.CheckSchedule.Val;
            textCheckLimitHours.Text = Sets.CheckScheduleLimitHours.Val.ToString();
            checkAutoMpegIndexer.IsChecked = Sets.RunMpegIndexator.Val;
            textDataRate.Text = Sets.IndexatorBandWidth.Val.ToString();
            checkNoAutoDuration.IsChecked = Sets.NoChangeDuration.Val;
            checkWavDiff.IsChecked = Sets.CheckWavDifference.Val;
            textWavDiff.Text = Timecode.MakeFade(Sets.WavDifference.Val, 100);
            checkLoadReset.IsChecked = Sets.LoadReset.Val;
            textLoadResetSeconds.Text = Sets.LoadResetTimeoutSec.Val.ToString();
            checkAllowChangeExtension.IsChecked = Sets.AllowChangeExtension.Val;
            checkChangeExtensionReport.IsEnabled = Sets.AllowChangeExtension.Val;
            checkChangeExtensionReport.IsChecked = Sets.AllowChangeExtension.Val && Sets.ChangeExtensionReport.Val;

            CanInput = true;
        }

        private void checkReprepMpeg_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so comparing it with true maps both false and null
            // (indeterminate) to false.
            Sets.ReprepMpeg.Val = checkReprepMpeg.IsChecked == true;
        }

        private void checkReprepAvi_Click(object sender, RoutedEventArgs e)
        {
            Sets.ReprepAvi.Val = checkReprepAvi.IsChecked == true;
        }

        private void textLastSeconds_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!CanInput) return;
            // ToIInt gets 0 as its fallback argument. The box is then rewritten from the stored
            // setting with CanInput off, so it shows the value the setting actually holds rather
            // than the raw input.
            Sets.ReprepGuardSeconds.Val = textLastSeconds.Text.ToIInt(0);
            CanInput = false;
            textLastSeconds.Text = Sets.ReprepGuardSeconds.Val.ToString();
            CanInput = true;
        }

        private void textRepeatMinutes_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!CanInput) return;
            // Same parse-and-echo pattern as textLastSeconds_LostFocus, as are the other
            // whole-number boxes below.
            Sets.ReprepIntervalMinutes.Val = textRepeatMinutes.Text.ToIInt(0);
            CanInput = false;
            textRepeatMinutes.Text = Sets.ReprepIntervalMinutes.Val.ToString();
            CanInput = true;
        }

        private void checkGlue_Click(object sender, RoutedEventArgs e)
        {
            Sets.GlueFiles.Val = checkGlue.IsChecked == true;

            // A change of glue mode is passed to the active run's preparation through
            // ReleaseBack(false).
            AirListManager.Instance.ActiveRun.Prep.ReleaseBack(false);
        }

        private void textGlueSeconds_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!CanInput) return;
            // Parsed with the same scale of 100 that MakeFade uses for display; the third argument
            // is 9 here but 10 for the WAV difference box.
            Sets.GlueDuration.Val = Timecode.ScanFade(textGlueSeconds.Text, 100, 9);
            CanInput = false;
            textGlueSeconds.Text = Timecode.MakeFade(Sets.GlueDuration.Val, 100);
            CanInput = true;

            // A new duration is passed to the preparation only while gluing is on; with gluing
            // off, the value is just stored.
            if (Sets.GlueFiles.Val)
                AirListManager.Instance.ActiveRun.Prep.ReleaseBack(false);
        }

        private void checkLoadReset_Click(object sender, RoutedEventArgs e)
        {
            Sets.LoadReset.Val = checkLoadReset.IsChecked == true;
        }

        private void textLoadResetSeconds_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!CanInput) return;
            Sets.LoadResetTimeoutSec.Val = textLoadResetSeconds.Text.ToIInt(0);
            CanInput = false;
            textLoadResetSeconds.Text = Sets.LoadResetTimeoutSec.Val.ToString();
            CanInput = true;
        }

        private void checkPeriodically_Click(object sender, RoutedEventArgs e)
        {
            // Mirrors Show: the three sub-checkboxes and the hours box follow CheckSchedule, and
            // their checked states are recomputed from their own stored values. For example,
            // CheckScheduleTitles stays true while the schedule is off, so switching the schedule
            // back on shows it checked again.
            Sets.CheckSchedule.Val = checkPeriodically.IsChecked == true;
            checkTObj.IsEnabled = Sets.CheckSchedule.Val;
            checkTObj.IsChecked = Sets.CheckSchedule.Val && Sets.CheckScheduleTitles.Val;
            checkNoUp.IsEnabled = Sets.CheckSchedule.Val;
            checkNoUp.IsChecked = Sets.CheckSchedule.Val && Sets.CheckScheduleNoUp.Val;
            checkCheckLimit.IsEnabled = Sets.CheckSchedule.Val;
            checkCheckLimit.IsChecked = Sets.CheckSchedule.Val && Sets.CheckScheduleLimit.Val;
            textCheckLimitHours.IsEnabled = Sets.CheckSchedule.Val;
        }

        private void checkNoUp_Click(object sender, RoutedEventArgs e)
        {
            Sets.CheckScheduleNoUp.Val = checkNoUp.IsChecked == true;
        }

        private void checkCheckLimit_Click(object sender, RoutedEventArgs e)
        {
            Sets.CheckScheduleLimit.Val = checkCheckLimit.IsChecked == true;
        }

        private void textCheckLimitHours_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!CanInput) return;
            // The hours box stays enabled state-wise under CheckSchedule, but its value is stored
            // whatever that setting is.
            Sets.CheckScheduleLimitHours.Val = textCheckLimitHours.Text.ToIInt(0);
            CanInput = false;
            textCheckLimitHours.Text = Sets.CheckScheduleLimitHours.Val.ToString();
            CanInput = true;
        }

        private void checkTObj_Click(object sender, RoutedEventArgs e)
        {
            Sets.CheckScheduleTitles.Val = checkTObj.IsChecked == true;
        }

        private void checkAutoMpegIndexer_Click(object sender, RoutedEventArgs e)
        {
            Sets.RunMpegIndexator.Val = checkAutoMpegIndexer.IsChecked == true;
        }

        private void textDataRate_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!CanInput) return;
            Sets.IndexatorBandWidth.Val = textDataRate.Text.ToIInt(0);
            CanInput = false;
            textDataRate.Text = Sets.IndexatorBandWidth.Val.ToString();
            CanInput = true;
        }

        private void checkNoAutoDuration_Click(object sender, RoutedEventArgs e)
        {
            Sets.NoChangeDuration.Val = checkNoAutoDuration.IsChecked == true;
            // ClearWarnings is called only when automatic duration changes are allowed again, that
            // is, when NoChangeDuration becomes false.
            if (!Sets.NoChangeDuration.Val)
                AirListManager.Instance.ClearWarnings();
        }

        private void checkWavDiff_Click(object sender, RoutedEventArgs e)
        {
            Sets.CheckWavDifference.Val = checkWavDiff.IsChecked == true;
            // The WAV state is recomputed first, and then the file views are refreshed with
            // RefreshAll(false, true).
            AirListManager.Instance.CheckWavState();
            MainPartFiles.Instance.RefreshAll(false, true);
        }

        private void textWavDiff_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!CanInput) return;
            Sets.WavDifference.Val = Timecode.ScanFade(textWavDiff.Text, 100, 10);
            CanInput = false;
            textWavDiff.Text =  Timecode.MakeFade(Sets.WavDifference.Val, 100);
            CanInput = true;
            // A new threshold matters only while the WAV check is on, so the recheck and refresh
            // are skipped otherwise.
            if (Sets.CheckWavDifference.Val)
            {
                AirListManager.Instance.CheckWavState();
                MainPartFiles.Instance.RefreshAll(false, true);
            }
        }

        private void checkAllowChangeExtension_Click(object sender, RoutedEventArgs e)
        {
            Sets.AllowChangeExtension.Val = checkAllowChangeExtension.IsChecked == true;
            // The report checkbox follows the same enable-and-mask pattern as the schedule
            // sub-options.
            checkChangeExtensionReport.IsEnabled = Sets.AllowChangeExtension.Val;
            checkChangeExtensionReport.IsChecked = Sets.AllowChangeExtension.Val && Sets.ChangeExtensionReport.Val;
        }

        private void checkChangeExtensionReport_Click(object sender, RoutedEventArgs e)
        {
            Sets.ChangeExtensionReport.Val = checkChangeExtensionReport.IsChecked == true;
        }
    }
}
