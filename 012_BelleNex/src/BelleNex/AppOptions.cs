/*
 * Keeps the application's user settings in one shared AppOptions object, backed by two custom
 * sections of the executable's configuration file and a registry Run entry for starting at logon.
 * The static constructor builds the list of offered UI cultures, creates the single instance,
 * reads the autostart state, clamps the stored timeouts and pushes the scanning options into
 * FolderScaner.Instance. Each property setter skips unchanged values, writes the new one to
 * AppSettings or LogSettings, forwards scanner values to FolderScaner, raises PropertyChanged and
 * calls Save. AppSettings and LogSettings map the stored attributes, and CurrentLanguageConverter
 * marks the active UI language for bindings.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Configuration;
using System.Windows;
using System.Windows.Data;
using Microsoft.Win32;

namespace BelleNex
{
	#region AppOptions class
	/// <summary>
	/// A singleton reached through Instance, whose private constructor runs from the static
	/// constructor. Most stored values live in the static section objects, while the instance holds
	/// the chosen culture and the autostart flag and raises change events.
	/// </summary>
	public sealed class AppOptions : INotifyPropertyChanging, INotifyPropertyChanged
	{
// Constants
		#region Change Notification
		private static readonly PropertyChangedEventArgs
			_pcea_AutoStartup	= new PropertyChangedEventArgs("AutoStartup"),
			_pcea_RunImmediately = new PropertyChangedEventArgs("RunImmediately"),
			_pcea_RunInSystemTray = new PropertyChangedEventArgs("RunInSystemTray"),
			_pcea_ScanStepTimeout = new PropertyChangedEventArgs("ScanStepTimeout"),
			_pcea_ProcessingTimeout = new PropertyChangedEventArgs("ProcessingTimeout"),
			_pcea_FileSelectionMode = new PropertyChangedEventArgs("FileSelectionMode"),
			_pcea_WindowState	= new PropertyChangedEventArgs("WindowState"),
			_pcea_WindowPosition = new PropertyChangedEventArgs("WindowPosition"),
			_pcea_LogFilePath	= new PropertyChangedEventArgs("LogFilePath"),
			_pcea_LogLimit		= new PropertyChangedEventArgs("LogLimit"),
			_pcea_LogExtendedErrors	= new PropertyChangedEventArgs("LogExtendedErrors"),
			_pcea_CreateSLIniOnFail	= new PropertyChangedEventArgs("CreateSLIniOnFail"),
			_pcea_CheckMediaFileSizeAndTime	= new PropertyChangedEventArgs("CheckMediaFileSizeAndTime"),
			_pcea_NormalizeWAVWithoutAVI = new PropertyChangedEventArgs("NormalizeWAVWithoutAVI");
		#endregion // Change Notification

// State
		#region State
		#region Fields
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static readonly AppOptions _instance;
		/// <summary>
		/// The culture chosen once by the private constructor; no later code in this class
		/// reassigns it.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private CultureInfo _culture;

		/// <summary>
		/// The per-user Run key. A value under it whose data is the executable path makes Windows
		/// start the program at logon.
		/// </summary>
		private const string regkey_wndAutoRun = @"Software\Microsoft\Windows\CurrentVersion\Run";
		private const string regval_ApplicationId = "Privador.AutoNormalizer";
		/// <summary>
		/// Tracks whether that registry value equals startupPath. It is set by the static
		/// constructor and by the AutoStartup setter.
		/// </summary>
		private bool _autoStartup;

		/// <summary>
		/// A shared handle to the executable's configuration. It is opened lazily by the
		/// AppSettings, appSettings and logSettings getters and written out by Save.
		/// </summary>
		private	static Configuration	_configuration;
		private static AppSettings		_appSettings;
		private	static LogSettings		_logSettings;
		/// <summary>
		/// Names of the two custom sections that the AppSettings and LogSettings objects are read
		/// from.
		/// </summary>
		private const string appSectionName = "slfs.app";
		private const string logSectionName = "slfs.log";

		/// <summary>
		/// The fixed list of cultures the UI can use: English (United States, LCID 1033) and
		/// Russian (LCID 1049).
		/// </summary>
		private static readonly ReadOnlyObservableCollection<CultureInfo> _availableTranslations;

		/// <summary>
		/// The start-up UI culture if it is one of the two offered, otherwise English. It is used
		/// when the stored language is not offered.
		/// </summary>
		private static CultureInfo _defaultCulture;
		#endregion // Fields

		static AppOptions()
		{
			ObservableCollection<CultureInfo> translations = new ObservableCollection<CultureInfo>();

			// Worked case: a German UI culture (LCID 1031) matches neither 1033 nor 1049, so the
			// default falls back to English.
			_defaultCulture = Thread.CurrentThread.CurrentUICulture;
			CultureInfo enUS = new CultureInfo(1033);
			CultureInfo ruRU = new CultureInfo(1049);
			if (_defaultCulture.LCID != ruRU.LCID && _defaultCulture.LCID != enUS.LCID)
			{
				_defaultCulture = enUS;
			}
			translations.Add(enUS);
			translations.Add(ruRU);

			_availableTranslations = new ReadOnlyObservableCollection<CultureInfo>(translations);

			// Must come after _availableTranslations and _defaultCulture are set, because the
			// private constructor searches that list and may fall back to the default.
			_instance = new AppOptions();

			RegistryKey ck = null;
			try
			{
				// If the Run key is missing, ck is null and the next line throws, so the catch
				// yields false. If only the value is missing, GetValue returns null and Equals
				// returns false.
				ck = Registry.CurrentUser.OpenSubKey(regkey_wndAutoRun);
				_instance._autoStartup = startupPath.Equals(ck.GetValue(regval_ApplicationId));
			}
			catch
			{
				_instance._autoStartup = false;
			}
			finally
			{
				if (ck != null)
					ck.Dispose();
			}

			// The stored timeout is repaired before it reaches the scanner. Under 1 second it
			// becomes 5 seconds, and over 60 seconds it becomes 60, so 00:02:00 is cut to
			// 00:01:00. These repairs reach disk only when a later Save runs.
			if (appSettings.ProcessingTimeout.TotalSeconds < MinProcessingTimeout)
			{
				appSettings.ProcessingTimeout = TimeSpan.FromSeconds(5);
			}
			if (appSettings.ProcessingTimeout.TotalSeconds > MaxProcessingTimeout)
			{
				appSettings.ProcessingTimeout = TimeSpan.FromSeconds(MaxProcessingTimeout);
			}
			FolderScaner.Instance.FileProcessingTimeout = appSettings.ProcessingTimeout;

			// The scan step is measured in minutes with a floor of 0. Only negative values are
			// raised to 1 minute, so 00:00:30 passes untouched; anything above 60 minutes is cut
			// to 60.
			if (appSettings.ScanStepTimeout.TotalMinutes < MinScanStepTimeout)
			{
				appSettings.ScanStepTimeout = TimeSpan.FromMinutes(1);
			}
			if (appSettings.ScanStepTimeout.TotalMinutes > MaxScanStepTimeout)
			{
				appSettings.ScanStepTimeout = TimeSpan.FromMinutes(MaxScanStepTimeout);
			}
			FolderScaner.Instance.ScanStepTimeout = appSettings.ScanStepTimeout;

			// The remaining scanner options are copied as read. The two always-true options come
			// from getters that return true.
			FolderScaner.Instance.FileSelectionMode = appSettings.FileSelectionMode;
			FolderScaner.Instance.CreateSLIniOnFail = appSettings.CreateSLIniOnFail;
			FolderScaner.Instance.CheckMediaFileSizeAndTime = appSettings.CheckMediaFileSizeAndTime;
			FolderScaner.Instance.NormalizeWAVWithoutAVI = appSettings.NormalizeWAVWithoutAVI;
		}

		/// <summary>
		/// Picks the UI culture from the stored languageCode. A match with an offered culture
		/// builds a new CultureInfo for that LCID. Otherwise the default culture is used and its
		/// LCID is written back and saved, so a file holding 1031 is rewritten as 1033 or 1049.
		/// </summary>
		private AppOptions()
		{
			int lcid = appSettings.GuiLanguage;
			int culturelcid = lcid;
			foreach (CultureInfo culture in _availableTranslations)
			{
				if (culture.LCID == lcid)
				{
					_culture = new CultureInfo(culturelcid);
					return;
				}
			}

			_culture = _defaultCulture;
			appSettings.GuiLanguage = _defaultCulture.LCID;
			Save();
		}
		#endregion // State

// Properties
		#region Properties
		public static AppOptions Instance
		{
			get
			{
				return _instance;
			}
		}

		public CultureInfo Culture
		{
			get
			{
				return _culture;
			}
		}

		/// <summary>
		/// Reads and writes the stored language code. The setter accepts only LCIDs found in
		/// AvailableTranslations and saves only when the value differs; any other value throws
		/// ArgumentOutOfRangeException. It raises no change event and leaves Culture as it is.
		/// </summary>
		public int LCID
		{
			get
			{
				return appSettings.GuiLanguage;
			}
			set
			{
				foreach (CultureInfo culture in _availableTranslations)
				{
					if (culture.LCID == value)
					{
						if (appSettings.GuiLanguage != value)
						{
							appSettings.GuiLanguage = value;
							Save();
						}
						return;
					}
				}

				throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// The native name of the start-up culture, for example English (United States) for 1033.
		/// </summary>
		public static string LanguageDisplayName
		{
			get
			{
				return _instance.Culture.NativeName;
			}
		}

		/// <summary>
		/// The path written to and compared against the Run entry. In the default AppDomain it is
		/// the entry assembly's file. In any other domain it comes from the AppEntryPath data slot,
		/// which yields null if that slot was never set.
		/// </summary>
		static string startupPath
		{
			get
			{
				AppDomain app = AppDomain.CurrentDomain;
				string assemblyLocation;

				if (app.IsDefaultAppDomain())
				{
					// first domain created by CLR host
					assemblyLocation = Assembly.GetEntryAssembly().Location;
				}
				else
				{
					// for second AppDomains we set this at domain setup
					assemblyLocation = (string)app.GetData("AppEntryPath");
				}
				return assemblyLocation;
			}
		}

		public bool AutoStartup
		{
			get
			{
				return _autoStartup;
			}
			// Updates the field and notifies listeners before touching the registry. The Run key
			// is opened writable: true writes startupPath under the application id, and false
			// deletes that value. Any registry error, including a null key or deleting a value
			// that is absent, is swallowed, so the property keeps the new value even when the
			// registry did not change.
			set
			{
				if (_autoStartup == value)
					return;

				_autoStartup = value;
				OnPropertyChanged(_pcea_AutoStartup);

				using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(regkey_wndAutoRun, true))
				{
					try
					{
						if (_autoStartup)
						{
							rk.SetValue(regval_ApplicationId, startupPath);
						}
						else
						{
							rk.DeleteValue(regval_ApplicationId);
						}
					}
					catch (Exception)
					{
					}
				}
			}
		}

		public bool RunImmediately
		{
			get
			{
				return appSettings.RunImmediately;
			}
			// The pattern shared by the plain setters below: return early on an unchanged value,
			// store it in the section, raise PropertyChanged with the cached arguments, then write
			// the whole file.
			set
			{
				if (appSettings.RunImmediately == value)
					return;

				appSettings.RunImmediately = value;
				OnPropertyChanged(_pcea_RunImmediately);
				Save();
			}
		}

		public bool RunInSystemTray
		{
			get
			{
				return appSettings.RunInSystemTray;
			}
			set
			{
				if (appSettings.RunInSystemTray == value)
					return;

				appSettings.RunInSystemTray = value;
				OnPropertyChanged(_pcea_RunInSystemTray);
				Save();
			}
		}

		/// <summary>
		/// Bounds in seconds, used to validate and clamp ProcessingTimeout.
		/// </summary>
		public static int MinProcessingTimeout
		{
			get
			{
				return 1;
			}
		}

		public static int MaxProcessingTimeout
		{
			get
			{
				return 60;
			}
		}

		public int ProcessingTimeout
		{
			get
			{
				// Returns whole seconds, truncated and clamped into 1..60. A stored 00:00:00.5
				// reads as 1, and 00:01:30 reads as 60.
				return Math.Max(MinProcessingTimeout, Math.Min(MaxProcessingTimeout, (int) appSettings.ProcessingTimeout.TotalSeconds));
			}
			set
			{
				// Values outside 1..60 throw. A changed value also goes straight to FolderScaner,
				// so the scanner uses it without a restart.
				if ((MinProcessingTimeout > value) || (value > MaxProcessingTimeout))
				{
					throw new ArgumentOutOfRangeException();
				}

				TimeSpan processingTimeout = TimeSpan.FromSeconds(value);

				if (appSettings.ProcessingTimeout == processingTimeout)
					return;

				appSettings.ProcessingTimeout = processingTimeout;
				FolderScaner.Instance.FileProcessingTimeout = appSettings.ProcessingTimeout;
				OnPropertyChanged(_pcea_ProcessingTimeout);
				Save();
			}
		}

		/// <summary>
		/// Bounds in minutes for ScanStepTimeout; 0 is allowed.
		/// </summary>
		public static int MinScanStepTimeout
		{
			get
			{
				return 0;
			}
		}

		public static int MaxScanStepTimeout
		{
			get
			{
				return 60;
			}
		}

		public int ScanStepTimeout
		{
			get
			{
				// Returns truncated whole minutes, so 00:00:30 reads as 0 and 01:30:00 reads as
				// 60.
				return Math.Max(MinScanStepTimeout, Math.Min(MaxScanStepTimeout, (int)appSettings.ScanStepTimeout.TotalMinutes));
			}
			set
			{
				if ((MinScanStepTimeout > value) || (value > MaxScanStepTimeout))
				{
					throw new ArgumentOutOfRangeException();
				}

				TimeSpan scanStepTimeout = TimeSpan.FromMinutes(value);

				if (appSettings.ScanStepTimeout == scanStepTimeout)
					return;

				appSettings.ScanStepTimeout = scanStepTimeout;
				FolderScaner.Instance.ScanStepTimeout = appSettings.ScanStepTimeout;
				OnPropertyChanged(_pcea_ScanStepTimeout);
				Save();
			}
		}

		public FileSelectionMode FileSelectionMode
		{
			get
			{
				return appSettings.FileSelectionMode;
			}
			set
			{
				// Like the timeouts, this value is kept in step with FolderScaner.Instance on each
				// change.
				if (appSettings.FileSelectionMode == value)
					return;

				appSettings.FileSelectionMode = value;
				FolderScaner.Instance.FileSelectionMode = appSettings.FileSelectionMode;
				OnPropertyChanged(_pcea_FileSelectionMode);
				Save();
			}
		}

		public WindowState WindowState
		{
			get
			{
				return appSettings.WindowState;
			}
			set
			{
				if (appSettings.WindowState == value)
					return;

				appSettings.WindowState = value;
				OnPropertyChanged(_pcea_WindowState);
				Save();
			}
		}

		public Rect WindowPosition
		{
			get
			{
				return appSettings.WindowPosition;
			}
			set
			{
				// Writes of identical bounds are skipped using Rect equality, so redundant writes
				// cause no event or save.
				if (appSettings.WindowPosition == value)
					return;

				appSettings.WindowPosition = value;
				OnPropertyChanged(_pcea_WindowPosition);
				Save();
			}
		}

		public string LogFilePath
		{
			get
			{
				return logSettings.FilePath;
			}
			set
			{
				// The log options live in the second section and follow the same save-on-change
				// pattern.
				if (logSettings.FilePath == value)
					return;

				logSettings.FilePath = value;
				OnPropertyChanged(_pcea_LogFilePath);
				Save();
			}
		}

		public int LogLimit
		{
			get
			{
				return logSettings.Limit;
			}
			set
			{
				// There is no range check here. The section's validator accepts only 10 to 10000,
				// so an out-of-range value throws from the section setter before any event or
				// save.
				if (logSettings.Limit == value)
					return;

				logSettings.Limit = value;
				OnPropertyChanged(_pcea_LogLimit);
				Save();
			}
		}

		public bool LogExtendedErrors
		{
			get
			{
				return logSettings.ExtendedErrors;
			}
			set
			{
				if (logSettings.ExtendedErrors == value)
					return;

				logSettings.ExtendedErrors = value;
				OnPropertyChanged(_pcea_LogExtendedErrors);
				Save();
			}
		}

		public bool CreateSLIniOnFail
		{
			get // this option now is always true!!
			{
				return true;
			}
			set
			{
				// Forcing the value to true makes the comparison with the section, whose getter
				// also returns true, always match. The setter therefore returns at once and raises
				// no event or save.
				value = true; // this option now is always true!!
				if (appSettings.CreateSLIniOnFail == value)
					return;

				appSettings.CreateSLIniOnFail = value;
				FolderScaner.Instance.CreateSLIniOnFail = appSettings.CreateSLIniOnFail;
				OnPropertyChanged(_pcea_CreateSLIniOnFail);
				Save();
			}
		}

		public bool CheckMediaFileSizeAndTime
		{
			get // this option now is always true!!
			{
				return true;
			}
			set
			{
				value = true; // this option now is always true!!
				if (appSettings.CheckMediaFileSizeAndTime == value)
					return;

				appSettings.CheckMediaFileSizeAndTime = value;
				FolderScaner.Instance.CheckMediaFileSizeAndTime = appSettings.CheckMediaFileSizeAndTime;
				OnPropertyChanged(_pcea_CheckMediaFileSizeAndTime);
				Save();
			}
		}

		public bool NormalizeWAVWithoutAVI
		{
			get
			{
				return appSettings.NormalizeWAVWithoutAVI;
			}
			set
			{
				// The stored flag is read directly and forwarded to FolderScaner when it changes.
				if (appSettings.NormalizeWAVWithoutAVI == value)
					return;

				appSettings.NormalizeWAVWithoutAVI = value;
				FolderScaner.Instance.NormalizeWAVWithoutAVI = appSettings.NormalizeWAVWithoutAVI;
				OnPropertyChanged(_pcea_NormalizeWAVWithoutAVI);
				Save();
			}
		}
		#endregion // Properties

// Events
		#region Change Notification Events
		public event PropertyChangingEventHandler PropertyChanging;
		private void OnPropertyChanging(string propertyName)
		{
			// Copies the delegate to a local, so an unsubscribe on another thread between the null
			// check and the call cannot leave it null.
			var pce = PropertyChanging;
			if (pce != null)
			{
				pce(this, new PropertyChangingEventArgs(propertyName));
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		private void OnPropertyChanged(string propertyName)
		{
			var pce = PropertyChanged;
			if (pce != null)
			{
				pce(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// An overload taking prebuilt arguments, used with the cached static instances so no new
		/// arguments object is made per change.
		/// </summary>
		private void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			var pce = PropertyChanged;
			if (pce != null)
			{
				pce(this, e);
			}
		}
		#endregion // Change Notification Events

// Methods
		#region Methods
		#region Properties
		public KeyValueConfigurationCollection AppSettings
		{
			// Exposes the standard key/value settings of the same executable configuration that
			// Save writes, opening it on first use.
			get
			{
				if (_configuration == null)
				{
					_configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
				}

				return _configuration.AppSettings.Settings;
			}
		}


		/// <summary>
		/// Loads the custom section once. GetSection runs first, so a malformed section is shown in
		/// an error message box and rethrown to the caller. The section object is then taken from
		/// the opened configuration; if the file has no such section, a new AppSettings holding the
		/// defaults is used.
		/// </summary>
		private static AppSettings appSettings
		{
			get
			{
				if (_appSettings == null) // try to load custom section
				{
					object section;
					try
					{
						section = ConfigurationManager.GetSection(appSectionName);
					}
					catch (Exception e)
					{
						MessageBox.Show(e.Message, "AppSettings", MessageBoxButton.OK, MessageBoxImage.Error);
						throw;
					}
				}

				if (_configuration == null)
				{
					_configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
				}

				if (_appSettings == null)
				{
					_appSettings = _configuration.Sections[appSectionName] as AppSettings;

					if (_appSettings == null)
					{
						_appSettings = new AppSettings();
					}
				}

				return _appSettings;
			}
		}

		/// <summary>
		/// The same lookup for the log section, except that GetSection runs on every read and has
		/// no message box. Its exceptions go straight to the caller.
		/// </summary>
		private static LogSettings logSettings
		{
			get
			{
				object section = ConfigurationManager.GetSection(logSectionName); // create section if does not exists

				if (_configuration == null)
				{
					_configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
				}

				if (_logSettings == null)
				{
					_logSettings = _configuration.Sections[logSectionName] as LogSettings;

					if (_logSettings == null)
					{
						_logSettings = new LogSettings();
					}
				}

				return _logSettings;
			}
		}
		#endregion // Properties

		/// <summary>
		/// Reading both properties first ensures _configuration is open before Save is called on
		/// it. Full mode writes every property, defaults included. Failures are only traced and
		/// never thrown, so setters cannot tell that a save failed.
		/// </summary>
		public static void Save()
		{
			try
			{
				AppSettings aS = appSettings; // create section if does not exists
				LogSettings lS = logSettings; // create section if does not exists
				_configuration.Save(ConfigurationSaveMode.Full);
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("Save configuration problem! exception: " + e.Message);
			}
		}

		/// <summary>
		/// A read-only wrapper over the two offered cultures, searched by the private constructor
		/// and the LCID setter.
		/// </summary>
		public static ReadOnlyObservableCollection<CultureInfo> AvailableTranslations
		{
			get { return _availableTranslations; }
		}
		#endregion // Methods
	}
	#endregion // AppOptions class

	#region AppSettings class
	/// <summary>
	/// A custom configuration section. Each property reads and writes the attribute named by its
	/// constant through the base indexer, and the declared default applies when the attribute is
	/// absent.
	/// </summary>
	public class AppSettings : ConfigurationSection
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private const string guiLangName = "languageCode";
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private const int guiLangDefault = 1033;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private const string runImmediately = "runImmediately";
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private const string runInSystemTray = "runInSystemTray";

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private const string processingTimeout = "processingTimeout";
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private const string scanStepTimeout = "scanStepTimeout";

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private const string fileSelectionMode = "fileSelectionMode";

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private const string windowState = "windowState";
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private const string windowPosition = "windowPosition";

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private const string createSLIniOnFail = "createSLIniOnFail";
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private const string checkMediaFileSizeAndTime = "checkMediaFileSizeAndTime";
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private const string normalizeWAVWithoutAVI = "normalizeWAVWithoutAVI";

		[ConfigurationProperty(guiLangName, DefaultValue = guiLangDefault)]
		public int GuiLanguage
		{
			get { return (int)this[guiLangName]; }
			set { this[guiLangName] = value;}
		}

		[ConfigurationProperty(runImmediately, DefaultValue = false)]
		public bool RunImmediately
		{
			get { return (bool)this[runImmediately]; }
			set { this[runImmediately] = value; }
		}

		[ConfigurationProperty(runInSystemTray, DefaultValue = false)]
		public bool RunInSystemTray
		{
			get { return (bool)this[runInSystemTray]; }
			set { this[runInSystemTray] = value; }
		}

		/// <summary>
		/// The default strings are parsed as TimeSpan values: five seconds here and one minute for
		/// scanStepTimeout.
		/// </summary>
		[ConfigurationProperty(processingTimeout, DefaultValue = "00:00:05")]
		public TimeSpan ProcessingTimeout
		{
			get { return (TimeSpan) this[processingTimeout]; }
			set { this[processingTimeout] = value; }
		}

		[ConfigurationProperty(scanStepTimeout, DefaultValue = "00:01:00")]
		public TimeSpan ScanStepTimeout
		{
			get { return (TimeSpan)this[scanStepTimeout]; }
			set { this[scanStepTimeout] = value; }
		}

		[ConfigurationProperty(fileSelectionMode, DefaultValue = FileSelectionMode.Folders)]
		public FileSelectionMode FileSelectionMode
		{
			get { return (FileSelectionMode)this[fileSelectionMode]; }
			set { this[fileSelectionMode] = value; }
		}

		[ConfigurationProperty(windowState, DefaultValue = WindowState.Normal)]
		public WindowState WindowState
		{
			get { return (WindowState)this[windowState]; }
			set { this[windowState] = value; }
		}

		/// <summary>
		/// Parsed as x, y, width and height: no position (NaN) with a size of 760 by 560.
		/// </summary>
		[ConfigurationProperty(windowPosition, DefaultValue = "NaN,NaN,760,560")]
		public Rect WindowPosition
		{
			get { return (Rect)this[windowPosition]; }
			set { this[windowPosition] = value; }
		}

		[ConfigurationProperty(createSLIniOnFail, DefaultValue = true)]
		public bool CreateSLIniOnFail
		{
			get // this option now is always true!!
			{
				return true;
			}
			set
			{
				this[createSLIniOnFail] = true; // this option now is always true!!
			}
		}

		[ConfigurationProperty(checkMediaFileSizeAndTime, DefaultValue = true)]
		public bool CheckMediaFileSizeAndTime
		{
			get // this option now is always true!!
			{
				return true;
			}
			set
			{
				this[checkMediaFileSizeAndTime] = true; // this option now is always true!!
			}
		}

		[ConfigurationProperty(normalizeWAVWithoutAVI, DefaultValue = false)]
		public bool NormalizeWAVWithoutAVI
		{
			get { return (bool)this[normalizeWAVWithoutAVI]; }
			set { this[normalizeWAVWithoutAVI] = value; }
		}
	}
	#endregion // AppSettings class

	#region LogSettings class
	/// <summary>
	/// The section holding the file, limit and extendedErrors attributes, with an empty file path
	/// by default.
	/// </summary>
	public class LogSettings : ConfigurationSection
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private const string file = "file";
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private const string limit = "limit";
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private const string extendedErrors = "extendedErrors";

		[ConfigurationProperty(file, DefaultValue = "")]
		public string FilePath
		{
			get { return (string)this[file]; }
			set { this[file] = value; }
		}

		/// <summary>
		/// The validator restricts the value to 10..10000; the default of 100 lies inside that
		/// range.
		/// </summary>
		[ConfigurationProperty(limit, DefaultValue = 100), IntegerValidator(MinValue = 10, MaxValue = 10000)]
		public int Limit
		{
			get { return (int)this[limit]; }
			set { this[limit] = value; }
		}

		[ConfigurationProperty(extendedErrors, DefaultValue = false)]
		public bool ExtendedErrors
		{
			get { return (bool)this[extendedErrors]; }
			set { this[extendedErrors] = value; }
		}
	}
	#endregion // LogSettings

	#region CurrentLanguageConverter class
	[ValueConversion(typeof(Object), typeof(bool))]
	public	sealed class CurrentLanguageConverter : IValueConverter
	{
		/// <summary>
		/// Ignores the bound value and returns true when the current thread's UI culture LCID, as a
		/// decimal string, equals the parameter. With culture 1049 and parameter "1049" the result
		/// is true. An int parameter never matches, because string.Equals(object) requires a
		/// string.
		/// </summary>
		public	object	Convert( object value, System.Type targetType, object parameter, CultureInfo culture )
		{
			CultureInfo currentUiCulture = Thread.CurrentThread.CurrentUICulture;
			bool result = currentUiCulture.LCID.ToString().Equals(parameter);

			return result;
		}

		/// <summary>
		/// Only one-way use is supported; converting back always throws.
		/// </summary>
		public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
	#endregion // CurrentLanguageConverter
}
