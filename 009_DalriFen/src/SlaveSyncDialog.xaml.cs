/*
 * Lets the user pick one slave program from MirrorFace's send list and restore schedules, settings
 * or both from it. Ok sends a query to the chosen machine and queue, then polls Tick until the
 * answer arrives or five polls fail. On success the restore runs and the window closes. The sync
 * flags and the chosen name are written straight to the mirror settings, so they persist between
 * calls.
 */
using Common;
using EvveVex;
using System.Windows;
using System.Windows.Controls;

namespace DalriFen
{
    public partial class SlaveSyncDialog : Window
    {
        static TransString noMach = "#The slave programs list is empty";
        static TransString erMach = "#The program {0} have error state";
        static TransString askSync = "#AskSyncSlave#Restore state from program {0},\nAre you sure?";
        static TransString mWait = "#Query {0} information...";
        static TransString mFail = "#SyncSlaveFail#Query {0} information failed!\nRepeat query?";
        static TransString mDone = "#Received";

        /// <summary>
        /// Both are read once, when the class is first used, and are shared by every instance of
        /// the dialog.
        /// </summary>
        private static SetsMirror Sets = Settings.Instance.Mirror;
        private static MirrorFace Mirror = MirrorFace.Instance;

        /// <summary>
        /// Cleared while SelectProgram changes the combo itself, so the SelectionChanged it raises
        /// does not call SelectProgram again.
        /// </summary>
        bool CanInput;
        /// <summary>
        /// Count is the number of polls left before the query is reported as failed; Index is the
        /// selected position in SendList.
        /// </summary>
        int Count, Index;

        public SlaveSyncDialog()
        {
            InitializeComponent();
            new WPFTranslation(this);
            Owner = Application.Current.MainWindow;
            Icon = Owner.Icon;
            SetResourceReference(StyleProperty, typeof(Window));
        }

        void CallDialog()
        {
            // setting
            checkSchedules.IsChecked = Sets.SyncSchedules.Val;
            // The boxes start from the saved flags, and their click handlers write changes back at
            // once.
            checkSettings.IsChecked = Sets.SyncSettings.Val;
            // callback list
            if (Mirror.SendList.Count == 0)
            {
                labelText.Content = noMach;
                buttonOk.IsEnabled = false;
                comboProgram.IsEnabled = false;
            }
            else
            {
                foreach (MirrorFace.SendItem item in Mirror.SendList)
                    comboProgram.Items.Add(item.TitleStr());
                SelectProgram(comboProgram.Items.IndexOf(Sets.SyncName.Str));
            }
            ShowDialog();
        }

        void SelectProgram(int index)
        {
            CanInput = false;
            // Clamps the index into the list; IndexOf returns -1 when the saved name is not
            // present, which becomes 0, the first program.
            Index = index.Limit(0, Mirror.SendList.Count - 1);
            comboProgram.SelectedIndex = Index;
            // Saves the chosen title, so the next call preselects it.
            Sets.SyncName.Str = (string)comboProgram.Items[Index];
            labelText.Content = askSync.Format(Sets.SyncName.Str);
            buttonOk.IsEnabled = true;
            CanInput = true;
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            // query states from slave
            labelText.Content = mWait.Format(Sets.SyncName.Str);
            buttonOk.IsEnabled = false;
            // The parameters are locked while a query is running, so the flags that CheckGot uses
            // cannot change partway through.
            panelParams.IsEnabled = false;
            AirCommands.Instance.SetGotQuery(
                Mirror.SendList[Index].Machine,
                Mirror.SendList[Index].Queue);
            Count = 5; // 5 sec
            AppTimer.DoWhile(Tick, 1, 1);
        }

        bool Tick()
        {
            // Zero means the query has finished, failed or been cancelled; returning false ends
            // the repeated calls.
            if (Count == 0) return false;
            if (AirCommands.Instance.CheckGot(Sets.SyncSettings.Val, Sets.SyncSchedules.Val))
            {
                Count = 0;
                labelText.Content = mDone;
                buttonCancel.IsEnabled = false;
                Log.Mess((string)(Common.SM.New + "Restore state from slave program" - Sets.SyncName.Str +
                    ", restore schedules:" - Sets.SyncSchedules.Val +
                    ", restore settings:" - Sets.SyncSettings.Val));
                // perform save/restore
                AirCommands.Instance.MirrSaveRestore(
                    Sets.SyncSettings.Val, Sets.SyncSchedules.Val);
                // Close is scheduled with DoOnce instead of being called here, inside the timer
                // callback.
                AppTimer.DoOnce(Close, 1);
            }
            else
            {
                Count--;
                // On the last failed poll the user can change the parameters and press Ok again,
                // which sets Count back to 5.
                if (Count == 0)
                {
                    labelText.Content = mFail.Format(Sets.SyncName.Str);
                    buttonOk.IsEnabled = true;
                    panelParams.IsEnabled = true;
                }
            }
            return true;
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Zeroing Count makes the next Tick return false, which stops the polling after
            // cancel.
            Count = 0;
            DialogResult = false;
        }

        // Interface Input

        private void comboProgram_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!CanInput) return;
            SelectProgram(comboProgram.SelectedIndex);
        }

        private void checkSchedules_Click(object sender, RoutedEventArgs e)
        {
            Sets.SyncSchedules.Val = checkSchedules.IsChecked == true;
        }

        private void checkSettings_Click(object sender, RoutedEventArgs e)
        {
            Sets.SyncSettings.Val = checkSettings.IsChecked == true;
        }

        // static

        public static void Call()
        {
            new SlaveSyncDialog().CallDialog();
        }

    }
}
