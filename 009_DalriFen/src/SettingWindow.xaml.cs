/*
 * Settings window made of section controls, where ShowAll reloads each section from the stored
 * settings. Closing never destroys the window: Window_Closing cancels the close and hides the
 * window instead, so the same instance and its sections can be shown again. Both hiding paths then
 * activate the owner.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Common;
using EvveVex;

namespace DalriFen
{
    /// <summary>
    /// Логика взаимодействия для SettingWindow.xaml
    /// </summary>
    public partial class SettingWindow: Window
    {
        public static TransString TypeTitle = "#Settings";
        public static WindowSaveInfo<SettingWindow> Info = new WindowSaveInfo<SettingWindow>();

        public SettingWindow()
        {
            InitializeComponent();
            Info.TitleVal = TypeTitle;

            // The main window becomes the owner, which Button_Click and Window_Closing activate
            // after hiding.
            Owner = Application.Current.MainWindow;
        }

        public void ShowAll()
        {
            partConfiguration.Show();
            partInputs.Show();
            partDefaultPictures.Show();
            partLog.Show();
            partTimeOptions.Show();
            partTitles.Show();
            partVideoPreparation.Show();
            partProgramGuide.Show();
            partRpm.Show();
            partGpi.Show();
            partDefParams.Show();
            partCPU.Show();
            partAutoload.Show();
            partMirror.Show();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            // Unlike closing, this button also calls partConfiguration.ShowDevice after hiding.
            partConfiguration.ShowDevice();
            Owner.Activate();
        }

        private void buttonImport_Click(object sender, RoutedEventArgs e)
        {
            SettingsImport wnd = new SettingsImport();
            wnd.ShowDialog();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Cancelling keeps the window object alive for reuse.
            e.Cancel = true;
            // Hide is deferred through BeginInvoke because WPF does not allow changing a window's
            // visibility while its Closing event is still being handled.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Hide();
            Owner.Activate();
            }));
        }
    }
}
