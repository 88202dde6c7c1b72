/*
 * Sets the date and time from which the player runs a test-time replay, and starts or stops that
 * mode. The start is built from today's date plus the saved time of day. Every change in the
 * pickers is saved at once to the time settings.
 */
using EvveVex;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DalriFen
{
    public partial class TestTimeDialog : Window
    {
        private static SetsTime Sets = Settings.Instance.Time;

        private DateTimeOffset Time;
        private bool CanInput;
        public TestTimeDialog()
        {
            InitializeComponent();
            new WPFTranslation(this);
            SetResourceReference(StyleProperty, typeof(Window));
            ShowSets();
        }

        // static

        public static void Call(Point p)
        {
            // Opens the dialog at the given screen point, modal to the main window, and hands
            // focus back to the main window when it closes.
            TestTimeDialog dialog = new TestTimeDialog { Left = p.X, Top = p.Y, Owner = MainWindow.Info.Instance };
            dialog.ShowDialog();
            MainWindow.Info.Instance.Activate();
        }

        // interface

        private void TestTimeControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!IsVisible) return;
            // Reloads only while Time still holds its default MinValue.
            if (Time == DateTimeOffset.MinValue) ShowSets();
        }

        public void ShowSets()
        {
            CanInput = false;
            // Keeps only the time of day from the saved value; a saved 14:30 becomes today at
            // 14:30, with the local offset.
            Time = DateTimeOffset.Now.Date + Sets.TestTimeStart.Val.TimeOfDay;
            Sets.TestTimeStart.Val = Time;
            datePicker.Date = Time.Date;
            timePicker.Time = Time.TimeOfDay;
            // Stop is offered only while the player is already in test-time mode.
            buttonStop.IsEnabled = AirPlayer.Instance.TestTime;
            CanInput = true;
        }

        private void buttonStart_Click(object sender, RoutedEventArgs e)
        {
            // Keeps the offset of the loaded time and takes the date and time from the pickers.
            Time = new DateTimeOffset(datePicker.Date + timePicker.Time, Time.Offset);
            AirPlayer.Instance.StartTestTime(Time);
            DialogResult = true;
        }

        private void buttonStop_Click(object sender, RoutedEventArgs e)
        {
            AirPlayer.Instance.StopTestTime();
            DialogResult = true;
        }

        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            // A null result still closes the window, without starting or stopping anything.
            DialogResult = null;
        }

        private void datePicker_DateChanged()
        {
            if (!CanInput) return;
            // Same rebuild as Start; the date and time pickers share this logic.
            Time = new DateTimeOffset(datePicker.Date + timePicker.Time, Time.Offset);
            Sets.TestTimeStart.Val = Time;
        }
        private void timePicker_TimeChanged()
        {
            if (!CanInput) return;
            Time = new DateTimeOffset(datePicker.Date + timePicker.Time, Time.Offset);
            Sets.TestTimeStart.Val = Time;
        }
    }
}
