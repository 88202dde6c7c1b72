/*
 * The code-behind of the main window, which also owns a tray icon whose menu is rebuilt each time
 * it opens. The New, Open and close paths all pass ConfirmStop and then ConfirmUnsaved, and a No
 * or Cancel in either stops the action. Saving goes through SaveConfig, which reports failure as
 * false so callers do not continue. Every handler casts DataContext to MainViewModel, so it must
 * be set before the window is used. Closed disposes the icon and the view model.
 */
using Microsoft.Win32;
using SelmeVel.Models;
using SelmeVel.ViewModels;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Forms = System.Windows.Forms;

namespace SelmeVel.Views
{
    /// <summary>
    /// Главное окно: меню, старт/стоп, последние СМС; значок в трее
    /// </summary>
    public partial class MainView : Window
    {
        /// <summary>
        /// Значок в трее
        /// </summary>
        private readonly Forms.NotifyIcon _notifyIcon;

        public MainView()
        {
            InitializeComponent();
            //
            _notifyIcon = new Forms.NotifyIcon
            {
                Icon = System.Drawing.SystemIcons.Application,
                ContextMenuStrip = new Forms.ContextMenuStrip(),
                Visible = true
            };
            _notifyIcon.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
            // Goes through Execute, so a double-click does nothing while the command is disabled.
            _notifyIcon.DoubleClick += (s, e) => Execute(ViewModel.ShowWindowCommand);
        }

        private MainViewModel ViewModel
        {
            // Throws InvalidCastException when DataContext holds any other type.
            get { return (MainViewModel)DataContext; }
        }

        /// <summary>
        /// Закрыть окно (с вопросами о запущенном мониторинге и несохранённой конфигурации)
        /// </summary>
        public void CloseWindow()
        {
            // Close raises Closing, so Window_Closing asks its questions and can cancel.
            Close();
        }

        private static string Res(string key)
        {
            return Localization.Helper.ResolveString(key);
        }

        private static void Execute(ICommand command)
        {
            // Always queried with a null parameter, matching how commands are run here.
            if (command.CanExecute(null))
            {
                command.Execute(null);
            }
        }

        private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // Пункты создаются при открытии: текст на текущем языке, доступность по командам
            Forms.ContextMenuStrip menu = _notifyIcon.ContextMenuStrip;
            // Cleared first so items from earlier openings do not pile up.
            menu.Items.Clear();
            foreach (var item in new[] {
                Tuple.Create("CtxMenu_Show", (ICommand)ViewModel.ShowWindowCommand),
                Tuple.Create("CtxMenu_Hide", (ICommand)ViewModel.HideWindowCommand),
                Tuple.Create("CtxMenu_Close", (ICommand)ViewModel.CloseWindowCommand) })
            {
                ICommand command = item.Item2;
                // Enabled is read once, when the menu opens; each item's handler captures its own
                // command.
                menu.Items.Add(new Forms.ToolStripMenuItem(Res(item.Item1), null, (s, a) => Execute(command)) { Enabled = command.CanExecute(null) });
            }
            // WinForms starts Opening cancelled when the strip has no items, as here before the
            // items are added, so this lets the menu show.
            e.Cancel = false;
        }

        private MessageBoxResult Ask(string key, MessageBoxButton buttons)
        {
            return MessageBox.Show(this, Res(key), Title, buttons, MessageBoxImage.Question);
        }

        /// <summary>
        /// Мониторинг будет остановлен: спросить, если он запущен
        /// </summary>
        private bool ConfirmStop()
        {
            // Returns true when monitoring is stopped or the user answers Yes.
            return !ViewModel.Started || (Ask("Message_Qst_Started", MessageBoxButton.YesNo) == MessageBoxResult.Yes);
        }

        /// <summary>
        /// Предложить сохранить изменённую конфигурацию
        /// </summary>
        private bool ConfirmUnsaved()
        {
            // Nothing to save when the configuration is unchanged or there is no model, so the
            // caller proceeds.
            if (!ViewModel.Unsaved || (ViewModel.SingleSmsMonitoringModel == null))
            {
                return true;
            }
            // Yes proceeds only if saving succeeds; Cancel, or closing the box, lands in default
            // and stops the caller.
            switch (Ask("Message_Qst_UnsavedConfig", MessageBoxButton.YesNoCancel))
            {
                case MessageBoxResult.Yes:
                    return SaveConfig(false);
                case MessageBoxResult.No:
                    return true;
                default:
                    return false;
            }
        }

        private bool SaveConfig(bool bSaveAs)
        {
            if (ViewModel.SingleSmsMonitoringModel == null)
            {
                return false;
            }
            string fileName = ViewModel.ConfigFileName;
            // Asks for a name on Save As or when there is no file yet, prefilled with the current
            // name.
            if (bSaveAs || String.IsNullOrWhiteSpace(fileName))
            {
                SaveFileDialog dlg = new SaveFileDialog { Filter = Res("Filter_GMProj"), FileName = fileName };
                // ShowDialog returns bool?, so != true treats both false and null as cancelled.
                if (dlg.ShowDialog(this) != true)
                {
                    return false;
                }
                fileName = dlg.FileName;
            }
            try
            {
                ViewModel.Save(fileName);
                return true;
            }
            catch (Exception exc)
            {
                // The exception text is shown, and false makes ConfirmUnsaved block the close, New
                // or Open.
                ViewModel.Logger.LogException(exc, true, "Unable to save configuration file.");
                MessageBox.Show(this, exc.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        private void New_Click(object sender, RoutedEventArgs e)
        {
            // Short-circuits: a No to stopping skips the unsaved-configuration question.
            if (ConfirmStop() && ConfirmUnsaved())
            {
                ViewModel.SetSingleSmsMonitoringModel(new SingleSmsMonitoringModel(ViewModel.Logger), true);
            }
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            if (!ConfirmStop() || !ConfirmUnsaved())
            {
                return;
            }
            OpenFileDialog dlg = new OpenFileDialog { Filter = Res("Filter_GMProj") };
            if (dlg.ShowDialog(this) != true)
            {
                return;
            }
            try
            {
                // The confirmations have already been accepted when this fails; the error is
                // logged and a fixed message is shown.
                ViewModel.Load(dlg.FileName);
            }
            catch (Exception exc)
            {
                ViewModel.Logger.LogException(exc, true, "Unable to load configuration file.");
                MessageBox.Show(this, Res("Message_Err_ConfigFileLoad"), Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // The result is not needed here, since nothing follows the save.
            SaveConfig(false);
        }

        private void SaveAs_Click(object sender, RoutedEventArgs e)
        {
            SaveConfig(true);
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            // Passes through Window_Closing, so the same confirmations apply.
            Close();
        }

        private void ProgramSettings_Click(object sender, RoutedEventArgs e)
        {
            // Правка копии; принятые настройки применяются и сохраняются в реестр
            ProgramSettingsModel settings = (ProgramSettingsModel)ViewModel.ProgramSettings.Clone();
            // Only true applies the copy; false or null leave the current settings as they were.
            if (new ProgramSettingsView { Owner = this, DataContext = settings }.ShowDialog() == true)
            {
                ViewModel.ProgramSettings = settings;
            }
        }

        private void ProjectSettings_Click(object sender, RoutedEventArgs e)
        {
            // Правка копии; принятая копия заменяет модель мониторинга
            SingleSmsMonitoringModel model = (SingleSmsMonitoringModel)ViewModel.SingleSmsMonitoringModel.Clone();
            if (new ProjectSettingsView { Owner = this, DataContext = model }.ShowDialog() == true)
            {
                ViewModel.SetSingleSmsMonitoringModel(model);
            }
        }

        private void About_Click(object sender, RoutedEventArgs e)
        {
            // Shows the title, a space and the assembly version, then a blank line and the
            // description.
            MessageBox.Show(this, String.Format("{0} {1}{2}{2}{3}", Res("Title_Main"), GetType().Assembly.GetName().Version, Environment.NewLine, Res("ProgramDescription")),
                Res("Menu_About"), MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!ConfirmStop() || !ConfirmUnsaved())
            {
                // Cancelling the event keeps the window open.
                e.Cancel = true;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Disposing the icon removes it from the tray, and then the view model is disposed.
            _notifyIcon.Dispose();
            ViewModel.Dispose();
        }
    }
}
