/*
 * Runs the application: a static constructor sets the design-mode flag, the default theme name,
 * the thread culture and three named app-domain callbacks. OnStartup loads message texts, starts
 * the sound normalizer, shows MainWindow and rebuilds the folder list from numbered AppSettings
 * keys. OnExit writes that list back and saves the options. SaveConfigurationWithFolderList and
 * the startup loop share one key scheme ("<n>-path", "<n>-scan" and so on), so the two must change
 * together. SetTheme swaps one merged resource dictionary, and the message box helpers all route
 * to one overload that adds the fixed caption.
 */
using H.NotifyIcon;
using BelleNex.Audio;
using System;
using System.ComponentModel;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace BelleNex
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application, INotifyPropertyChanged
    {
        /// <summary>
        /// Read once in the static constructor from the default value of the designer property's
        /// metadata, which is true when running inside a visual designer.
        /// </summary>
        private static readonly bool _isDesignMode;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with this App as sender, and does nothing while no handler is
        /// attached.
        /// </summary>
        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }

        /// <summary>
        /// Name SetTheme falls back to for null or empty input; it also selects the branch that
        /// loads from the PresentationFramework.Classic assembly.
        /// </summary>
        private const string DefaultThemeName = "Classic";
        /// <summary>
        /// Runs before the first use of App, so the culture and the named callbacks are in place
        /// before OnStartup.
        /// </summary>
        static App()
        {
            _isDesignMode = (bool)DependencyPropertyDescriptor.
                FromProperty(DesignerProperties.IsInDesignModeProperty, typeof(FrameworkElement)).
                Metadata.DefaultValue;
            // Only records the name; no resource dictionary is loaded until SetTheme is called.
            Theme = DefaultThemeName;

            Thread currentThread = Thread.CurrentThread;
            // Both cultures come from the saved options, so formatting and resource lookups on
            // this thread follow the chosen language.
            currentThread.CurrentCulture = currentThread.CurrentUICulture = AppOptions.Instance.Culture;

            // Stores each handler in the app domain's data under a string key, from which it can
            // be fetched with GetData and invoked without a reference to App.
            AppDomain.CurrentDomain.SetData("nextInstanceHandler", (CrossAppDomainDelegate)OnNextInstance);
            AppDomain.CurrentDomain.SetData("StartProcessingHandler", (CrossAppDomainDelegate)OnStartProcessing);
            AppDomain.CurrentDomain.SetData("StopProcessingHandler", (CrossAppDomainDelegate)OnStopProcessing);
        }


        public static App Current
        {
            get
            {
                // Null when the running Application is not an App.
                return Application.Current as App;
            }
        }

        public static bool IsDesignMode
        {
            get
            {
                return _isDesignMode;
            }
        }

        /// <summary>
        /// Name of the theme last applied by SetTheme, or the default name before any call.
        /// </summary>
        public static string Theme;

        /// <summary>
        /// Removes the first merged dictionary whose Source contains "Themes/", then adds one for
        /// the new name. For example, "Luna" loads themes/luna.normalcolor.xaml from
        /// PresentationFramework.Luna, "Classic" loads themes/classic.xaml from
        /// PresentationFramework.Classic, and any other name such as "Dark" loads the application's
        /// own Themes/Dark.xaml.
        /// </summary>
        public static void SetTheme(string theme)
        {
            if (string.IsNullOrEmpty(theme))
            {
                theme = DefaultThemeName;
            }
            foreach (ResourceDictionary resource in Current.Resources.MergedDictionaries)
            {
                // Remove themes
                if (resource.Source != null && resource.Source.ToString().Contains("Themes/"))
                {
                    Current.Resources.MergedDictionaries.Remove(resource);
                    // Leaving the loop at once is required, because removing from the collection
                    // being enumerated would make the next iteration throw. As a result, at most
                    // one dictionary is removed per call.
                    break;
                }
            }

            if (theme == DefaultThemeName)
            {
                string rel = string.Format("PresentationFramework.{0};V3.0.0.0;31bf3856ad364e35;component\\themes/{1}.xaml", theme, theme.ToLower());
                Uri uri = new Uri(rel, UriKind.Relative);
                Current.Resources.MergedDictionaries.Add(Application.LoadComponent(uri) as ResourceDictionary);
            }
            else if (theme == "Luna" || theme == "Aero" || theme == "Royale")
            {
                string rel = string.Format("PresentationFramework.{0};V3.0.0.0;31bf3856ad364e35;component\\themes/{1}.normalcolor.xaml", theme, theme.ToLower());
                Uri uri = new Uri(rel, UriKind.Relative);
                Current.Resources.MergedDictionaries.Add(Application.LoadComponent(uri) as ResourceDictionary);
            }
            else
            {
                // Add the new theme
                ResourceDictionary dict = new ResourceDictionary();
                dict.Source = new Uri(string.Format("Themes/{0}.xaml", theme), UriKind.Relative);
                Current.Resources.MergedDictionaries.Add(dict);
            }
            Theme = theme;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            string[] messages = new[]
            {
                "StartingMonitor",
                "StartingMonitorFailure",
                "MonitorStarted",
                "MonitorFinished",
                "ElapsedTime",
                "COMPRESSED",
                "NOINDEX",
                "NOSOUND",
                "NOTSUPPORTED",
                "INVALID",
                "NODECODER",
                "DOUBLE_FILES"
            };


            // Each name is looked up as a resource key with the prefix PROCMSG_, so "NOSOUND"
            // reads PROCMSG_NOSOUND; names with no string resource are skipped and not registered.
            foreach (string msg in messages)
            {
                string text = Resources["PROCMSG_" + msg] as string;
                if (text != null)
                {
                    FolderScaner.AddStringSubstitution(msg, text);
                }
            }
            SoundLevelNormalizer.InitializeProcessor();
            
            // Set before processing may start below, so messages from the first scan reach this
            // logger.
            FolderScaner.Logger = CustomEventLog.Instance;

            if (AppOptions.Instance.RunImmediately)
            {
                FolderScaner.Instance.StartProcessing();
            }
            MainWindow mainWindow = new MainWindow();
            mainWindow.Show();

            // Rebuilds folders from the keys written by SaveConfigurationWithFolderList: a key
            // such as "3-path" gives the prefix "3", and the related settings are read from
            // "3-scan", "3-limit" and so on. Keys whose part before "-path" is not an integer are
            // ignored.
            foreach (KeyValueConfigurationElement element in AppOptions.Instance.AppSettings)
            {
                string key = element.Key;
                if (key.EndsWith("-path"))
                {
                    // Strips the five characters of "-path".
                    string n = key.Substring(0, key.Length - 5);
                    int num;
                    if (int.TryParse(n, out num))
                    {

                        FolderSettings folderSettings = new FolderSettings();
                        folderSettings.FolderPath = element.Value;
                        folderSettings.ProcessingMode = (FolderProcessingMode)Enum.Parse(typeof(FolderProcessingMode), AppOptions.Instance.AppSettings[n + "-scan"].Value);
                        folderSettings.LimitDataRate = bool.Parse(AppOptions.Instance.AppSettings[n + "-limit"].Value);
                        folderSettings.DataRateLimit = uint.Parse(AppOptions.Instance.AppSettings[n + "-datarate"].Value);
                        // Priority is optional: a missing key (null element) or an unparsable
                        // value is swallowed, leaving the default set by FolderSettings.
                        try
                        {
                            folderSettings.Priority = uint.Parse(AppOptions.Instance.AppSettings[n + "-priority"].Value);
                        }
                        catch
                        { }
                        folderSettings.SoundNormalizationMode = (SoundNormalizationMode)Enum.Parse(typeof(SoundNormalizationMode), AppOptions.Instance.AppSettings[n + "-sound-mode"].Value);
                        // Parsed with the invariant culture to match how the value is written,
                        // independent of the culture set in the static constructor.
                        folderSettings.SoundLevel = double.Parse(AppOptions.Instance.AppSettings[n + "-sound-level"].Value, NumberStyles.Float, CultureInfo.InvariantCulture);
                        double soundLevelRms = folderSettings.SoundLevelRms = FolderSettings.DefaultSoundLevelRms;
                        // When this key is absent the indexer returns null, and the default level
                        // assigned above is kept.
                        var v = AppOptions.Instance.AppSettings[n + "-sound-levelRms"];
                        if (v != null)
                        {
                            double.TryParse(v.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out soundLevelRms);
                        }
                        folderSettings.SoundLevelRms = soundLevelRms;

                        double soundLevelBS1770 = folderSettings.SoundLevelBS1770 = FolderSettings.DefaultSoundLevelBS1770;
                        v = AppOptions.Instance.AppSettings[n + "-sound-levelBS1770"];
                        if (v != null)
                        {
                            double.TryParse(v.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out soundLevelBS1770);
                        }
                        folderSettings.SoundLevelBS1770 = soundLevelBS1770;
                        // A missing or malformed flag counts as not disabled.
                        try
                        {
                            folderSettings.Disabled = bool.Parse(AppOptions.Instance.AppSettings[n + "-disabled"].Value);
                        }
                        catch
                        {
                            folderSettings.Disabled = false;
                        }
                        FolderScaner.Instance.AddNewFolder(folderSettings);
                    }
                }
            }

            base.OnStartup(e);
        }

        /// <summary>
        /// Saves the folder list first, which also saves the options, then shuts down the
        /// normalizer and saves the options again.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            SaveConfigurationWithFolderList();
            SoundLevelNormalizer.FinalizeProcessor();
            AppOptions.Save();
            base.OnExit(e);
        }

        /// <summary>
        /// Clears every AppSettings entry, including any not written here, then writes ten keys per
        /// folder, numbered from 1 in FoldersList order, and saves. For example, the second folder
        /// gets "2-path", "2-scan" and so on through "2-disabled". Each folder is cast to FSFolder
        /// to read its path.
        /// </summary>
        public static void SaveConfigurationWithFolderList()
        {
            AppOptions.Instance.AppSettings.Clear();

            int index = 0;
            foreach (ProcessingFolder folder in FolderScaner.Instance.FoldersList)
            {
                string str;
                FolderSettings settings;
                int num;
                // Increments before use, so numbering starts at 1 and matches the prefixes
                // OnStartup parses.
                index = (num = index + 1);
                str = num.ToString();
                settings = folder.Settings;
                AppOptions.Instance.AppSettings.Add(str + "-path", ((FSFolder)folder).Path.Value);
                AppOptions.Instance.AppSettings.Add(str + "-scan", settings.ProcessingMode.ToString());
                AppOptions.Instance.AppSettings.Add(str + "-limit", settings.LimitDataRate.ToString());
                AppOptions.Instance.AppSettings.Add(str + "-datarate", settings.DataRateLimit.ToString());
                AppOptions.Instance.AppSettings.Add(str + "-priority", settings.Priority.ToString());
                AppOptions.Instance.AppSettings.Add(str + "-sound-mode", settings.SoundNormalizationMode.ToString());
                // Doubles are written in the invariant culture, as OnStartup reads them: the current
                // culture follows the UI language, which may change before the next start.
                AppOptions.Instance.AppSettings.Add(str + "-sound-level", settings.SoundLevel.ToString(CultureInfo.InvariantCulture));
                AppOptions.Instance.AppSettings.Add(str + "-sound-levelRms", settings.SoundLevelRms.ToString(CultureInfo.InvariantCulture));
                AppOptions.Instance.AppSettings.Add(str + "-sound-levelBS1770", settings.SoundLevelBS1770.ToString(CultureInfo.InvariantCulture));
                AppOptions.Instance.AppSettings.Add(str + "-disabled", settings.Disabled.ToString());
            }
            AppOptions.Save();
        }

        public static string Title
        {
            get
            {
                return "BelleNexApp";
            }
        }
        public static string MsgBoxTitle
        {
            get
            {
                return "FenteNia";
            }
        }
        /// <summary>
        /// Each overload fills in defaults and ends in the four-argument one, which always uses
        /// MsgBoxTitle as the caption.
        /// </summary>
        internal static MessageBoxResult ShowMessageBox(Window window, string messageText, MessageBoxImage image)
        {
            return ShowMessageBox(window, messageText, MessageBoxButton.OK, image);
        }

        internal static MessageBoxResult ShowMessageBox(string messageText, MessageBoxButton button, MessageBoxImage image)
        {
            // The owner is the application's main window.
            return ShowMessageBox(Application.Current.MainWindow, messageText, button, image);
        }

        internal static MessageBoxResult ShowMessageBox(Window window, string messageText, MessageBoxButton button, MessageBoxImage image)
        {
            return BelnoTia.Windows.MessageBoxForm.Show(window, messageText, MsgBoxTitle, button, image);
        }


        /// <summary>
        /// Brings the main window forward and starts processing; nothing happens if there is no
        /// App, no main window, or the window is not a MainWindow.
        /// </summary>
        private static void OnStartProcessing()
        {
            App current = Current;
            if (current != null && current.MainWindow != null)
            {
                MainWindow main = current.MainWindow as MainWindow;
                if (main != null)
                {
                    main.Show();
                    main.Activate();
                    main.StartProcessing();
                }
            }
        }
        /// <summary>
        /// Same checks as OnStartProcessing, then stops processing instead.
        /// </summary>
        private static void OnStopProcessing()
        {
            App current = Current;
            if (current != null && current.MainWindow != null)
            {
                MainWindow main = current.MainWindow as MainWindow;
                if (main != null)
                {
                    main.Show();
                    main.Activate();
                    main.StopProcessing();
                }
            }
        }

        /// <summary>
        /// Only shows and activates the main window, with no check of its type.
        /// </summary>
        private static void OnNextInstance()
        {
            App current = Current;
            if (current != null && current.MainWindow != null)
            {
                current.MainWindow.Show();
                current.MainWindow.Activate();
            }
        }

        /// <summary>
        /// Leaving Handled false makes WPF treat the exception as unhandled, which normally ends
        /// the application.
        /// </summary>
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Даём событию пройти дальше
            e.Handled = false;
        }
    }

}
