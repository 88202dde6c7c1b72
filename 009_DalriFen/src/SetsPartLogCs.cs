/*
 * This page edits the log settings in Settings.Instance.Log, which are two enable flags with
 * folders, a report-comments flag and a debug-info flag. It also edits a list of check boxes, one
 * per type from DorleBex. Show copies the stored values into the controls and rebuilds the type
 * list. A repeating AppTimer job calls CheckLog, which re-runs Show unless a type box was clicked
 * in the last 10 seconds. Each handler writes one control back into Sets, SLLogConfigure or
 * LogWindow.
 */
using Common;
using EvveVex;
using DrateBex;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace DalriFen
{
    /// <summary>
    /// Логика взаимодействия для SetsPartLog.xaml
    /// </summary>
    public partial class SetsPartLog : UserControl
    {
        SetsLog Sets;
        bool CanInput;
        /// <summary>
        /// The default is DateTime.MinValue, so CheckLog does not hold back refreshes before the
        /// first click.
        /// </summary>
        DateTime ClickTime;

        public SetsPartLog()
        {
            InitializeComponent();
            Sets = Settings.Instance.Log;
            Show();
            AppTimer.DoForever(CheckLog, 1, 1);
        }

        public void Show()
        {
            CanInput = false;

            checkLog.IsChecked = Sets.EnLog.Val;
            propfileLog.Path = Sets.GetLogFolder().With('\\');

            checkReport.IsChecked = Sets.EnReport.Val;
            checkReportComments.IsChecked = Sets.ReportComments.Val;
            propfileReport.Path = Sets.GetReportFolder().With('\\');

            checkDebugInfo.IsChecked = Sets.EnDebugInfo.Val;

            CanInput = true;
            ShowLogPath();
            ShowLogList();
        }

        public void ShowLogPath()
        {
            propfileSLLog.Path = SLLogConfigure.Instance.Folder;
        }

        public void ShowLogList()
        {
            // Existing check boxes are reused in order, extra types get new boxes, and surplus
            // boxes are removed from the end. For example, with 5 boxes and 3 types, boxes 0 to 2
            // are updated, then cnt drops from 5 to 4 to remove index 4 and from 4 to 3 to remove
            // index 3. Only new boxes subscribe to ch_Click, so a reused box is not subscribed
            // twice.
            var types = DorleBex.Instance.TypesList();
            int i = 0;
            int cnt=listTypes.Items.Count;
            foreach (var s in types)
            {
                bool status = DorleBex.Instance.TypeStatus(s);
                if (i < cnt)
                {
                    // The cast expects every item to be a CheckBox like those created below.
                    var c = listTypes.Items[i] as CheckBox;
                    c.Content = s;
                    c.IsChecked = status;
                }
                else
                {
                    CheckBox c = new CheckBox { Content = s, IsChecked = status };
                    c.Click += ch_Click;
                    listTypes.Items.Add(c);
                }
                i++;
            }
            while(i<cnt)
            {
                cnt--;
                listTypes.Items.RemoveAt(cnt);
            }
        }

        void ch_Click(object sender, RoutedEventArgs e)
        {
            var cb = (CheckBox)sender;
            // The box's content is the type name it was created with.
            SLLogConfigure.Instance.SetTypeStatus((string)cb.Content, cb.IsChecked == true);
            ClickTime = DateTime.Now;
        }
        void CheckLog()
        {
            // If a box is clicked at t=0, the ticks up to just before t=10 s return early. From
            // t=10 s on, Show runs again. This keeps a refresh from overwriting the list right
            // after a user click.
            if (ClickTime + TimeSpan.FromSeconds(10) > DateTime.Now) return;
            Show();
        }

        private void checkLog_Click(object sender, RoutedEventArgs e)
        {
            // Save runs while the old flag is still in effect. SetLogFile then chooses the file
            // under the new value.
            LogWindow.Save();
            Sets.EnLog.Val = checkLog.IsChecked == true;
            LogWindow.SetLogFile();
        }

        private void propfileLog_Click()
        {
            // The folder is stored first so that SetLogFile picks up the new path.
            Sets.LogFolder.Str = propfileLog.Path;
            LogWindow.SetLogFile();
        }

        private void checkReport_Click(object sender, RoutedEventArgs e)
        {
            LogWindow.Save();
            Sets.EnReport.Val = checkReport.IsChecked == true;
            LogWindow.SetReportFile();
        }

        private void checkReportComments_Click(object sender, RoutedEventArgs e)
        {
            Sets.ReportComments.Val = checkReportComments.IsChecked == true;
        }

        private void propfileReport_Click()
        {
            Sets.ReportFolder.Str = propfileReport.Path;
            LogWindow.SetReportFile();
        }

        private void propfileSLLog_Click()
        {
            // This folder belongs to SLLogConfigure, not to Sets, and ShowLogPath reads it back
            // from there.
            SLLogConfigure.Instance.Folder = propfileSLLog.Path;
        }

        private void checkDebugInfo_Click(object sender, RoutedEventArgs e)
        {
            LogWindow.Save();
            Sets.EnDebugInfo.Val = checkDebugInfo.IsChecked == true;
        }

        private void buttonTest_Click(object sender, RoutedEventArgs e)
        {
            // Writes a fixed test entry so the log output can be checked.
            DorleBex.Instance.Log("Program","TitleReport","Test");
        }

    }
}
