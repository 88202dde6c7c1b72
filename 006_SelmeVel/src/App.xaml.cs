/*
 * Starts the program: parses the instance number and configuration file from the arguments, loads
 * program settings from the registry, and builds the main view model with the shared logger and an
 * SMS file generator. The window is shown first, then a configuration is loaded, then the
 * registration is checked.
 */
using SelmeVel.Data;
using SelmeVel.Helpers;
using SelmeVel.Models;
using SelmeVel.ViewModels;
using SelmeVel.Views;
using SLGSM.Common.Log;
using System;
using System.Windows;

namespace SelmeVel
{
    /// <summary>
    /// Запуск: "SelmeVel.exe [#N] [файл конфигурации]"
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            //
            int instanceNumber;
            string configFileName;
            ArgumentParser.Parse(e.Args, out instanceNumber, out configFileName);
            //
            ProgramSettingsModel programSettings = new ProgramSettingsModel();
            programSettings.LoadFromRegistry();
            //
            MainViewModel viewModel = new MainViewModel(instanceNumber, LogManager.Logger, new SmsFileGenerator(), programSettings);
            MainView view = new MainView { DataContext = viewModel };
            // Assigned before any loading, so the view model already has its window when Load
            // runs.
            viewModel.MainWnd = view;
            MainWindow = view;
            // Shown before loading, so the message boxes below have a visible owner window.
            view.Show();
            // Файл из командной строки, иначе последний файл этого экземпляра
            try
            {
                if (String.IsNullOrWhiteSpace(configFileName))
                {
                    viewModel.LoadFromRegistry();
                }
                else
                {
                    viewModel.Load(configFileName);
                }
            }
            catch (Exception exc)
            {
                // A failed load is logged with its stack trace and reported, and startup goes on.
                LogManager.Logger.LogException(exc, true, "Unable to load configuration file.");
                MessageBox.Show(view, Localization.Helper.ResolveString("Message_Err_ConfigFileLoad"), view.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            //
            if (!viewModel.HasRegistration)
            {
                // Runs whether or not the load above succeeded.
                MessageBox.Show(view, Localization.Helper.ResolveString("Message_Err_NoRegistration"), view.Title, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }
}
