/*
 * Keeps a process-wide, size-limited list of log records that the UI can observe, and rewrites the
 * whole list to a text file after each added record and each settings change. WriteEntry hands
 * each record to the dispatcher thread, where it is numbered, appended, trimmed to MaxRecords and
 * the file rewritten. Two locks are shared: _eventList guards the list, the limit and the
 * extended-info flag, and _fileLock guards the file path. Initial values come from AppOptions, and
 * any that fail to load are replaced by defaults written back there. Settings is the editable copy
 * GetSettings hands out and ApplySettings reads back, while ILogger calls go to a separate Logger.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.ComponentModel;
using System.IO;
using System.Runtime.Remoting.Messaging;
using BelnoTia.Interop;
using System.Windows.Threading;

namespace BelleNex
{
	internal sealed class CustomEventLog : ILogger
	{
		#region Поля
		private static readonly CustomEventLog _instance;
		private readonly object _fileLock;      /* синхронизация файловых операций */
		/// <summary>
		/// Last number given to a record. It is pre-incremented, so the first record gets 1, and
		/// neither trimming nor Clear resets it.
		/// </summary>
		private uint _currentIndex;
		/// <summary>
		/// Also serves as the lock for the list, _maxRecords and _writeExtendedErrorInfo.
		/// </summary>
		private readonly EventList _eventList;  /* не пустая. */
		/// <summary>
		/// Read-only view of _eventList, exposed as Entries so bindings see changes but cannot edit
		/// the list.
		/// </summary>
		private readonly ReadOnlyObservableCollection<LogRecord> _events;
		private FSPath _logFilePath;

		private int _maxRecords;
		private bool _writeExtendedErrorInfo;

		private delegate void WriteEntryDelegate(LogEventType eventType, string message, Exception exception);
		private static readonly WriteEntryDelegate _writeEntryDelegate;     /* необходим для Dispatcher.BeginInvoke */ 

		/// <summary>
		/// Receives the ILogger calls; it is separate from the record list and from the file
		/// written by SaveLogFile.
		/// </summary>
		private static readonly BelnoTia.Interop.Logger _logger;


		#endregion

		#region Свойства
		public static CustomEventLog Instance => _instance;

		public ReadOnlyObservableCollection<LogRecord> Entries => _events;
		#endregion

		#region Методы
		static CustomEventLog()
		{
			// The instance is built while _writeEntryDelegate and _logger are still null, so
			// nothing the instance constructor calls may write an entry or use the logger.
			_instance = new CustomEventLog();
			_writeEntryDelegate = new WriteEntryDelegate(writeEntryDelegate);

			string logFilePath = AppDomain.CurrentDomain.FriendlyName;
			
			_logger = new Logger(logFilePath);
		}

		private CustomEventLog()
		{
			_fileLock = new object();
			_eventList = new EventList();
			_events = new ReadOnlyObservableCollection<LogRecord>(_eventList);

			// Определение пути к файлу журнала.
			try
			{
				// The setter rejects directory paths and files whose folder is missing. Either
				// exception, or a failure reading the option, leads to a folder taken from the app
				// domain.
				LogFilePath = FSPath.CreateFilePath(AppOptions.Instance.LogFilePath);
			}
			catch
			{
				// Candidates are tried in order, each only if the previous lookup gave no string;
				// the configuration file path is the last resort.
				string tempPath = AppDomain.CurrentDomain.GetData("ApplicationPrivatesFolder") as string;
				if(tempPath == null)
				{
					tempPath = AppDomain.CurrentDomain.GetData("DataDirectory") as string;
				}
				if(tempPath == null)
				{
					tempPath = AppDomain.CurrentDomain.GetData("ApplicationSettingsFolder") as string;
				}
				if(tempPath == null)
				{
					tempPath = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
				}
				// Applied to every fallback: the folders end with a separator, the configuration
				// file with its name.
				tempPath = Path.GetDirectoryName(tempPath); /* обрезать имя запускаемого файла */
				// The result is assigned to the field directly, skipping the setter's checks, and
				// is written back to AppOptions.LogFilePath.
				tempPath += $"{Path.DirectorySeparatorChar}FenteNia.LANBEVOLog"; /* присоединить имя файла журнала */
				_logFilePath = FSPath.CreateFilePath(tempPath);
				AppOptions.Instance.LogFilePath = _logFilePath.Value;
			}

			// Определение Дополнительных настроек
			try
			{
				// Going through the setter rewrites the file, which empties it whenever the loaded
				// limit differs from 0. If loading or saving throws, the limit becomes 100 and is
				// stored back.
				MaxRecords = AppOptions.Instance.LogLimit;
			}
			catch
			{
				AppOptions.Instance.LogLimit = _maxRecords = 100;
			}
			try
			{
				_writeExtendedErrorInfo = AppOptions.Instance.LogExtendedErrors;
			}
			catch
			{
				AppOptions.Instance.LogExtendedErrors = _writeExtendedErrorInfo = false;
			}
		}
		#endregion

		#region Свойства
		public FSPath LogFilePath
		{
			get
			{
				return _logFilePath;
			}
			set
			{
				// The folder check runs outside the lock. Assigning the path does not rewrite
				// anything; the new file is first written by the next SaveLogFile.
				if(value.IsDirectory)
					throw new ArgumentException();
				if(!Directory.Exists(Path.GetDirectoryName(value.Value)))
					throw new DirectoryNotFoundException();
				lock(_fileLock)
				{
					if(_logFilePath.Equals(value))
						return;
					_logFilePath = value;
				}
			}
		}

		public int MaxRecords
		{
			get
			{
				lock(_eventList)
				{
					return _maxRecords;
				}
			}
			set
			{
				lock(_eventList)
				{
					if(_maxRecords == value)
						return;
					// Trimming and the rewrite run under the list lock, so no entry is added
					// between them. Example: 120 records with a new limit of 100 lose the 20
					// oldest, and the file then holds 100.
					_maxRecords = value;
					fixCount();
					SaveLogFile();
				}
			}
		}

		public bool WriteExtendedErrorInfo
		{
			get
			{
				lock(_eventList)
				{
					return _writeExtendedErrorInfo;
				}
			}
			set
			{
				lock(_eventList)
				{
					if(_writeExtendedErrorInfo == value)
						return;
					// Rewriting re-emits every stored record with or without stack traces to match
					// the new flag.
					_writeExtendedErrorInfo = value;
					SaveLogFile();
				}
			}
		}
		#endregion

		#region Определение
		private class EventList : ObservableCollection<LogRecord>
		{
			#region Конструкторы и деструкторы
			public EventList()
			{
			}
			#endregion
		}
		#endregion

		#region Методы
		/// <summary>
		/// Removes from the front, where the oldest records sit because records are only appended.
		/// Example: 103 records with a limit of 100 remove index 0 three times; a limit of 0
		/// empties the list right after each add. Callers hold the _eventList lock.
		/// </summary>
		private void fixCount()
		{
			for(int count = _eventList.Count; count > _maxRecords; count--)
			{
				_eventList.RemoveAt(0);
			}
		}
		#endregion

		#region Методы
		/// <summary>
		/// The file is not rewritten, so it keeps the old records until the next save, and
		/// numbering continues from _currentIndex.
		/// </summary>
		public void Clear()
		{
			lock(_eventList)
			{
				_eventList.Clear();
			}
		}
		#endregion

		#region Методы
		/// <summary>
		/// Off the dispatcher thread, BeginInvoke queues the append and returns before the record
		/// exists, so failures inside it are not caught here. Failures that are caught show a
		/// message box and are rethrown.
		/// </summary>
		public void WriteEntry(LogEventType eventType, string message, Exception exception)
		{
			try
			{
				// LogRecord rejects empty text, so a fallback message is used.
				if(string.IsNullOrEmpty(message))
					message = "Unknown Error";

				Dispatcher currentDispatcher = Application.Current.Dispatcher;
				if(currentDispatcher.CheckAccess())
				{
					_writeEntryDelegate(eventType, message, exception);
				}
				else
				{
					currentDispatcher.BeginInvoke(_writeEntryDelegate, eventType, message, exception);
				}
			}
			catch(Exception eEventLog)
			{
				MessageBox.Show("Can not write to the log file:\n" + eEventLog.Message);
				throw;
			}
		}

		public void WriteEntry(LogEventType eventType, string message)
		{
			WriteEntry(eventType, message, (Exception)null);
		}

		/// <summary>
		/// Static, so a single delegate instance serves BeginInvoke; it works on _instance. Each
		/// record triggers a full rewrite of the file.
		/// </summary>
		private static void writeEntryDelegate(LogEventType eventType, string message, Exception exception)
		{
			lock(_instance._eventList)
			{
				LogRecord rec = new LogRecord(++_instance._currentIndex, eventType, message, exception);
				_instance._eventList.Add(rec);
				_instance.fixCount();
				_instance.SaveLogFile();
			}
		}
		#endregion

		#region Методы
		/// <summary>
		/// Only the path is read under _fileLock; the records are read without taking _eventList
		/// here, so callers must hold it. File.CreateText overwrites the file, which afterwards
		/// holds exactly the current records, each followed by the separator line.
		/// </summary>
		private void SaveLogFile()
		{
			Dispatcher dispatcher = Application.Current.Dispatcher;
			string logFilePath;

			lock(_fileLock)
			{
				logFilePath = _logFilePath.Value;
			}
			using(TextWriter writer = File.CreateText(logFilePath))
			{
				foreach(LogRecord rec in _eventList)
				{
					rec.Write(writer, _writeExtendedErrorInfo);
					writer.WriteLine("==========================");		/* разделитель */
				}
			}
		}
		#endregion

		#region Определение
		/// <summary>
		/// Editable copy of the log options for the settings dialog. It starts from AppOptions,
		/// raises PropertyChanged for bindings and reports errors through IDataErrorInfo; only the
		/// record limit is ever validated.
		/// </summary>
		private class Settings : IEventLogSettings, INotifyPropertyChanged, IDataErrorInfo
		{
			#region Ограничители для ввода MaxRecords
			/// <summary>Нижняя граница для ограничителя на кол-во записей в журнале событий (10).</summary>
			public const int MinRecordsValue = 10;

			/// <summary>Верхняя граница для ограничителя на кол-во записей в журнале событий (10000).</summary>
			public const int MaxRecordsValue = 10000;
			#endregion

			#region Конструкторы
			public Settings(CustomEventLog eventLog)
			{
				_filePath = AppOptions.Instance.LogFilePath;
				_writeExtendedErrors = AppOptions.Instance.LogExtendedErrors;
				_maxRecords = AppOptions.Instance.LogLimit;
				_maxRecordsString = _maxRecords.ToString();
				checkValidChanged();
			}
			#endregion

			#region Поля
			private string _filePath;
			private bool _writeExtendedErrors;
			private string _maxRecordsString;
			private string _maxRecordsError;
			private int _maxRecords;
			#endregion

			#region Свойства
			public string FilePath
			{
				get
				{
					return _filePath;
				}
				set
				{
					if(_filePath == value)
						return;

					_filePath = value;
					OnPropertyChanged(_pcea_FilePath);
					checkValidChanged();
				}
			}

			public bool WriteExtendedErrors
			{
				get
				{
					return _writeExtendedErrors;
				}
				set
				{
					if(_writeExtendedErrors == value)
						return;

					_writeExtendedErrors = value;
					OnPropertyChanged(_pcea_WriteExtendedErrors);
					checkValidChanged();
				}
			}


			#region MaxRecordsString
			/// <summary>
			/// Text that parses to a number in 10..10000 updates MaxRecords; anything else keeps
			/// the last valid limit and stores the exception message as the error. Example: "5" is
			/// out of range and "abc" fails in int.Parse; both leave the limit unchanged.
			/// </summary>
			public string MaxRecordsValueString
			{
				get
				{
					return _maxRecordsString;
				}
				set
				{
					if(_maxRecordsString == value)
						return;
					_maxRecordsString = value;
					OnPropertyChanged(_pcea_MaxRecordsValueString);

					try
					{
						int val = int.Parse(value);
						if((MinRecordsValue > val) || (val > MaxRecordsValue))
							throw new ArgumentOutOfRangeException();

						_maxRecords = val;
						_maxRecordsError = null;
					}
					catch(Exception ex)
					{
						_maxRecordsError = ex.Message;
					}
					OnPropertyChanged(_pcea_MaxRecords);
					checkValidChanged();
				}
			}
			#endregion

			#region MaxRecords
			/// <summary>
			/// Unlike the text form, an out-of-range value throws instead of becoming an error. A
			/// valid value clears the error and resyncs the text, raising the text's change only if
			/// the text differs.
			/// </summary>
			public int MaxRecords
			{
				get
				{
					return _maxRecords;
				}
				set
				{
					if((MinRecordsValue > value) || (value > MaxRecordsValue))
						throw new ArgumentOutOfRangeException();

					if(_maxRecords == value)
						return;

					_maxRecords = value;

					string oldValueString = _maxRecordsString;
					_maxRecordsString = _maxRecords.ToString();
					_maxRecordsError = null;
					OnPropertyChanged(_pcea_MaxRecords);

					if(oldValueString != _maxRecordsString)
					{
						OnPropertyChanged(_pcea_MaxRecordsValueString);
					}
					checkValidChanged();
				}
			}
			#endregion

			#endregion

			#region Property-changed event

			public event PropertyChangedEventHandler PropertyChanged;
			private void OnPropertyChanged(PropertyChangedEventArgs args)
			{
				PropertyChangedEventHandler handlers = PropertyChanged;
				if(handlers != null)
				{
					handlers(this, args);
				}
			}
			private static readonly PropertyChangedEventArgs _pcea_FilePath = new PropertyChangedEventArgs("FilePath");
			private static readonly PropertyChangedEventArgs _pcea_WriteExtendedErrors = new PropertyChangedEventArgs("WriteExtendedErrors");
			private static readonly PropertyChangedEventArgs _pcea_MaxRecords = new PropertyChangedEventArgs("MaxRecords");
			private static readonly PropertyChangedEventArgs _pcea_MaxRecordsValueString = new PropertyChangedEventArgs("MaxRecordsValueString");
			private static readonly PropertyChangedEventArgs _pcea_IsValid = new PropertyChangedEventArgs("IsValid");
			#endregion
			#region Методы
			/// <summary>
			/// GetPropertyError returns null for FilePath and WriteExtendedErrors, so only the
			/// limit's error can make IsValid false.
			/// </summary>
			private void checkValidChanged()
			{
				this.IsValid = (GetPropertyError(_pcea_FilePath.PropertyName) == null)
					&& (GetPropertyError(_pcea_MaxRecords.PropertyName) == null)
					&& (GetPropertyError(_pcea_WriteExtendedErrors.PropertyName) == null);
			}

			/// <summary>Проверить валидность свойств.</summary>
			/// <returns>false, если есть ошибки валидации.</returns>
			public bool EnsureIsValid()
			{
				checkValidChanged();
				return this.IsValid;
			}
			#endregion
			#region Свойства
			#region IsValid
			public bool IsValid
			{
				get
				{
					return _valid;
				}
				private set
				{
					if(_valid != value)
					{
						_valid = value;
						OnPropertyChanged(_pcea_IsValid);
					}
				}
			}
			private bool _valid;
			#endregion
			#endregion

			#region IDataErrorInfo Members

			string System.ComponentModel.IDataErrorInfo.Error
			{
				get
				{
					return null;	// ничего путного здесь не возвращают, так что обойдемся без реализации.
				}
			}

			string System.ComponentModel.IDataErrorInfo.this[string propertyName]
			{
				get
				{
					return GetPropertyError(propertyName);
				}
			}
			#endregion
			#region Методы
			/// <summary>
			/// Both limit property names share one error, so the number and its text box show the
			/// same message.
			/// </summary>
			private string GetPropertyError(string propertyName)
			{
				if((propertyName == _pcea_MaxRecords.PropertyName)
				|| (propertyName == _pcea_MaxRecordsValueString.PropertyName))
				{
					return _maxRecordsError;
				}
				else
					return null;
			}
			#endregion
		}

		/// <summary>
		/// Fills the copy from the live fields, taking each lock separately. Assigning MaxRecords
		/// throws if the current limit lies outside 10..10000.
		/// </summary>
		internal IEventLogSettings GetSettings()
		{
			CustomEventLog.Settings settings = new CustomEventLog.Settings(this);
			lock(_fileLock)
			{
				settings.FilePath = _logFilePath.Value;
			}
			lock(_eventList)
			{
				settings.MaxRecords = _maxRecords;
				settings.WriteExtendedErrors = _writeExtendedErrorInfo;
			}
			return settings;
		}

		/// <summary>
		/// Stores the options in AppOptions first, then swaps the path, flag and limit and rewrites
		/// the file at the new path. The list is not trimmed here; the next added record trims it
		/// to the new limit.
		/// </summary>
		internal void ApplySettings(IEventLogSettings settings)
		{
			AppOptions.Instance.LogFilePath = settings.FilePath;
			AppOptions.Instance.LogExtendedErrors = settings.WriteExtendedErrors;
			AppOptions.Instance.LogLimit = settings.MaxRecords;

			lock(_fileLock)                         /* новое имя File может оказаться недоступным для записи. */
			{
				_logFilePath = FSPath.CreateFilePath(settings.FilePath);
			}

			lock(_eventList)
			{
				_writeExtendedErrorInfo = settings.WriteExtendedErrors;
				_maxRecords = settings.MaxRecords;
				SaveLogFile();
			}
		}
		#endregion
		#region ILogger Members

		void ILogger.LogOperation(string text)
		{
			_logger.WriteOperationInfo(null, text); 
		}

		/// <summary>
		/// Example: text "Write failed" with source "a.wav" becomes "Write failed (a.wav)"; traces
		/// use the same format.
		/// </summary>
		void ILogger.LogWriteError(string sourceFileName, string text)
		{
			_logger.WriteError(null, string.Format("{0} ({1})", text, sourceFileName));
		}

		void ILogger.LogWriteTrace(string sourceFileName, string text)
		{
			_logger.WriteTrace(null, string.Format("{0} ({1})", text, sourceFileName));
		}
		#endregion
	}

}
