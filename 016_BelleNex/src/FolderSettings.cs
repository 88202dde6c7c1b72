/*
 * Holds the editable settings of one processing folder for a data-bound editor: path, deep or flat
 * scanning, an optional data rate limit, a priority and target levels for three sound
 * normalization modes. Numeric settings come in pairs: a typed property that throws when out of
 * range, and a string property that parses text and records the parse or range error instead of
 * throwing. Changes raise PropertyChanged, and most also call checkValidChanged, which rebuilds
 * IsValid from the same per-property errors that IDataErrorInfo reports. Disabled changes are
 * passed on to the owning ProcessingFolder.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using BelleNex.Audio;

namespace BelleNex
{
	public class FolderSettings : INotifyPropertyChanged, IDataErrorInfo, IEquatable<FolderSettings>
	{
		/// <summary>
		/// These bounds are static and writable, so changing them affects Priority and
		/// PriorityString on every instance.
		/// </summary>
		public static uint MinPriority = 0;
		public static uint MaxPriority = 10;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ProcessingFolder _owner;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _folderPath;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _disabled;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _scanDeep;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public bool _limitDataRate;
		/// <summary>
		/// _priority is null while the priority text is rejected; the message is then kept in
		/// _priorityError.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public uint? _priority;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public string _priorityString;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _priorityError;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _dataRateLimitString;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _dataRateLimitError;
		/// <summary>
		/// Holds the value 0 while the rate text is rejected, although typed values are accepted
		/// only from 100 to 100000.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private uint _dateRateLimit;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private SoundNormalizationMode _soundNormalizationMode;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _soundLevelString;
		        private string _soundLevelError;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double _soundLevel;
        public static double DefaultSoundLevelRms = 0;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _soundLevelStringRms;
		        private string _soundLevelErrorRms;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double _soundLevelRms;
        public static double DefaultSoundLevelBS1770 = -23;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _soundLevelStringBS1770;
		        private string _soundLevelErrorBS1770;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double _soundLevelBS1770;

		/// <summary>
		/// Assigns fields directly and builds each string from its typed value with ToString. It
		/// then computes IsValid once, while no handler can be attached yet. Error fields start
		/// null, so the initial validity depends only on the folder path.
		/// </summary>
		private FolderSettings(ProcessingFolder owner, string folderPath, bool scanDeep, bool limitDataRate, uint dateRateLimit, SoundNormalizationMode normalizationMode, double soundLevel, double soundLevelRms, double soundLevelBS1770, uint? priority, bool disabled)
		{
			_owner = owner;
            _folderPath = folderPath;
            _scanDeep = scanDeep;
			_limitDataRate = limitDataRate;
			_dateRateLimit = dateRateLimit;
            _dataRateLimitString = _dateRateLimit.ToString();
			_soundNormalizationMode = normalizationMode;
			_soundLevel = soundLevel;
			_soundLevelString = _soundLevel.ToString();
			_soundLevelRms = soundLevelRms;
			_soundLevelStringRms = _soundLevelRms.ToString();
			_soundLevelBS1770 = soundLevelBS1770;
			_soundLevelStringBS1770 = _soundLevelBS1770.ToString();
            _priority = priority;
			_priorityString = _priority.ToString();
			_disabled = disabled;
			checkValidChanged();
		}

		/// <summary>
		/// Copies the typed values and the owner reference. Strings are rebuilt from the source's
		/// typed values, so text the source rejected is not carried over and the copy starts with
		/// no error texts.
		/// </summary>
		public FolderSettings(FolderSettings source)
			: this(source._owner, source._folderPath, source._scanDeep, source._limitDataRate, source._dateRateLimit, source._soundNormalizationMode, source._soundLevel, source._soundLevelRms, source._soundLevelBS1770, source._priority, source._disabled)
		{
		}

        /// <summary>
        /// No owner or path, deep scanning, limit off with 100000 preset, Max mode, levels 0, 0 and
        /// -23, MinPriority, enabled. Because the path is null, a new instance starts with IsValid
        /// false.
        /// </summary>
        public FolderSettings()
            : this(null, null, true, false, 100000, SoundNormalizationMode.Max, 0, 0, -23, MinPriority,false)
        {
        }

		public ProcessingFolder Owner
		{
			get { return _owner; }
			internal set
			{
				// The owner can be assigned only once; a second assignment throws, even with the
				// same value.
				if(_owner != null) throw new InvalidOperationException();
				_owner = value;
				checkValidChanged();
			}
		}

		public string FolderPath
		{
			get { return _folderPath; }
			set
			{
				if (_folderPath == value) return;
				_folderPath = value;
				OnPropertyChanged(_pcea_FolderPath);
			    checkValidChanged();
            }
		}

		public bool Disabled
		{
			get { return _disabled; }
			set
			{
				if (_disabled == value) return;
				_disabled = value;
				OnPropertyChanged(_pcea_Disabled);
				// Disabled takes no part in IsValid; the change is passed to the owner's
				// OnDisabledChanged only when an owner is set.
				if (_owner != null) _owner.OnDisabledChanged();
			}
		}

		public bool ScanDeep
		{
			get { return _scanDeep; }
			set
			{
				if (_scanDeep == value) return;
				_scanDeep = value;
				OnPropertyChanged(_pcea_ScanDeep);
				// ProcessingMode is derived from ScanDeep, so one change raises both names.
				OnPropertyChanged(_pcea_ProcessingMode);
                checkValidChanged();
            }
		}

		public FolderProcessingMode ProcessingMode
		{
			get { return _scanDeep ? FolderProcessingMode.Deep : FolderProcessingMode.Flat; }
			set
			{
				// Goes through ScanDeep so that notification and revalidation happen there; any
				// other enum value throws.
				switch (value)
				{
					case FolderProcessingMode.Deep: ScanDeep = true; break;
					case FolderProcessingMode.Flat: ScanDeep = false; break;
					default: throw new ArgumentOutOfRangeException();
				}
			}
		}

		public bool LimitDataRate
		{
			get {return _limitDataRate;}
			set
			{
				// Revalidates because a data rate error counts only while the limit is on. For
				// example, rejected text "50" makes IsValid false only while LimitDataRate is
				// true.
				if (_limitDataRate == value) return;
				_limitDataRate = value;
				OnPropertyChanged(_pcea_LimitDataRate);
			    checkValidChanged();
            }
		}

		public uint? Priority
		{
			get { return _priority; }
            set
            {
                // A null value passes these checks, because lifted comparisons with null are
                // false, so this setter can clear Priority to null.
                if (value < MinPriority || value > MaxPriority) throw new ArgumentOutOfRangeException();
                if (_priority == value) return;
                _priority = value;
                OnPropertyChanged(_pcea_Priority);
                checkValidChanged();
            }
        }

        public string PriorityString
        {
            get { return _priorityString; }
            set
            {
                if (_priorityString == value) return;
                _priorityString = value;
                OnPropertyChanged(_pcea_PriorityString);
                try
                {
                    // uint.Parse throws on null, empty, non-numeric, negative or overflowing text.
                    // Every failure, including the range check, is caught: the message becomes the
                    // error and the priority is cleared. For example, "12" parses but exceeds
                    // MaxPriority 10.
                    uint v = uint.Parse(value);
                    if (v < MinPriority || v > MaxPriority) throw new ArgumentOutOfRangeException();
                    _priority = v;
                    _priorityError = null;
                }
                catch (Exception ex)
                {
                    _priorityError = ex.Message;
                    _priority = default(uint?);
                }
                // Raised on success and on failure, since either path may change Priority.
                OnPropertyChanged(_pcea_Priority);
                checkValidChanged();
            }
        }

		public string DataRateLimitString
		{
			get { return _dataRateLimitString; }
			set
			{
				if (_dataRateLimitString == value) return;
				_dataRateLimitString = value;
				OnPropertyChanged(_pcea_DataRateLimitString);
				try
				{
					uint v = uint.Parse(value);
					// Accepts 100 to 100000. On failure the text and error are kept and the limit
					// becomes 0. For example, "99" fails the range check, and "1e3" fails parsing
					// because exponents are not allowed.
					if (v < 100 || v > 100000) throw new ArgumentOutOfRangeException();
					_dateRateLimit = v;
					_dataRateLimitError = null;
				}
				catch (Exception ex)
				{
					_dataRateLimitError = ex.Message;
					_dateRateLimit = 0;
				}
				OnPropertyChanged(_pcea_DataRateLimit);
			    checkValidChanged();
			}
		}

		public uint DataRateLimit
		{
			get { return _dateRateLimit; }
			set
			{
				// Rewrites the text and clears the error, raising DataRateLimitString only when
				// the text changes. For example, after "abc" was rejected, setting 500 replaces
				// the text with "500".
				if (value < 100 || value > 100000) throw new ArgumentOutOfRangeException();
				if (_dateRateLimit == value) return;
				_dateRateLimit = value;
				string oldStr = _dataRateLimitString;
				_dataRateLimitString = _dateRateLimit.ToString();
				_dataRateLimitError = null;
				OnPropertyChanged(_pcea_DataRateLimit);
				if (oldStr!=_dataRateLimitString) OnPropertyChanged(_pcea_DataRateLimitString);
                checkValidChanged();
            }
		}

		public SoundNormalizationMode SoundNormalizationMode
		{
			get {return _soundNormalizationMode;}
			set
			{
				if (_soundNormalizationMode == value) return;
				_soundNormalizationMode = value;
				OnPropertyChanged(_pcea_SoundNormalizationMode);
			}
		}

		/// <summary>
		/// Returns the level of the active normalization mode; an unknown mode falls back to the
		/// Max level.
		/// </summary>
		public double CurrentLevel
		{
			get
			{
				switch (_soundNormalizationMode)
				{
					case SoundNormalizationMode.Max: return SoundLevel;
					case SoundNormalizationMode.Rms: return SoundLevelRms;
					case SoundNormalizationMode.BS1770_23: return SoundLevelBS1770;
					default: return SoundLevel;
				}
			}
		}

		public string SoundLevelString
		{
			get { return _soundLevelString; }
			set
			{
				// There is no early return here, so assigning the same text again parses it again
				// and notifies again. On failure the previous level is kept rather than reset, so
				// SoundLevel still holds the last accepted value while the error is set.
				_soundLevelString = value;
				try
				{
					double v = double.Parse(value);
					if (v < -96 || v > 0) throw new ArgumentOutOfRangeException();
					_soundLevel = v;
					_soundLevelError = null;
				}
				catch (Exception ex)
				{
					_soundLevelError = ex.Message;
				}
				OnPropertyChanged(_pcea_SoundLevelString);
				OnPropertyChanged(_pcea_SoundLevel);
                checkValidChanged();
            }
		}

		public double SoundLevel
		{
			get { return _soundLevel; }
			set
			{
				// Throws when out of range instead of recording an error, then rewrites the text
				// and clears any text error.
				if (value < -96 || value > 0) throw new ArgumentOutOfRangeException();
				if (_soundLevel == value) return;
				_soundLevel = value;
				string oldStr = _soundLevelString;
				_soundLevelString = _soundLevel.ToString();
				_soundLevelError = null;
				OnPropertyChanged(_pcea_SoundLevel);
				if (oldStr!=_soundLevelString) OnPropertyChanged(_pcea_SoundLevelString);
                checkValidChanged();
            }
		}

		public string SoundLevelStringRms
		{
			get { return _soundLevelStringRms; }
			set
			{
				// Same parsing and -96 to 0 range as SoundLevelString, applied to the Rms fields.
				_soundLevelStringRms = value;
				try
				{
					double v = double.Parse(value);
					if (v < -96 || v > 0) throw new ArgumentOutOfRangeException();
					_soundLevelRms = v;
					_soundLevelErrorRms = null;
				}
				catch (Exception ex)
				{
					_soundLevelErrorRms = ex.Message;
				}
				OnPropertyChanged(_pcea_SoundLevelStringRms);
				OnPropertyChanged(_pcea_SoundLevelRms);
				checkValidChanged();
			}
		}

		public double SoundLevelRms
		{
			get { return _soundLevelRms; }
			set
			{
				if (value < -96 || value > 0) throw new ArgumentOutOfRangeException();
				if (_soundLevelRms == value) return;
				_soundLevelRms = value;
				string oldStr = _soundLevelStringRms;
				_soundLevelStringRms = _soundLevelRms.ToString();
				_soundLevelErrorRms = null;
				OnPropertyChanged(_pcea_SoundLevelRms);
				if (oldStr!=_soundLevelStringRms) OnPropertyChanged(_pcea_SoundLevelStringRms);
                checkValidChanged();
            }
		}

		public string SoundLevelStringBS1770
		{
			get { return _soundLevelStringBS1770; }
			set
			{
				_soundLevelStringBS1770 = value;
				try
				{
					double v = double.Parse(value);
					// The BS1770 range is -36 to -6, so the default -23 passes, while 0, valid for
					// the other two levels, fails.
					if (v < -36 || v > -6) throw new ArgumentOutOfRangeException();
					_soundLevelBS1770 = v;
					_soundLevelErrorBS1770 = null;
				}
				catch (Exception ex)
				{
					_soundLevelErrorBS1770 = ex.Message;
				}
				OnPropertyChanged(_pcea_SoundLevelStringBS1770);
				OnPropertyChanged(_pcea_SoundLevelBS1770);
				checkValidChanged();
			}
		}

		public double SoundLevelBS1770
		{
			get { return _soundLevelBS1770; }
			set
			{
				if (value < -36 || value > -6) throw new ArgumentOutOfRangeException();
				if (_soundLevelBS1770 == value) return;
				_soundLevelBS1770 = value;
				string oldStr = _soundLevelStringBS1770;
				_soundLevelStringBS1770 = _soundLevelBS1770.ToString();
				_soundLevelErrorBS1770 = null;
				OnPropertyChanged(_pcea_SoundLevelBS1770);
				if (oldStr!=_soundLevelStringBS1770) OnPropertyChanged(_pcea_SoundLevelStringBS1770);
				checkValidChanged();
			}
		}

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Reuses the cached args objects below and does nothing when no handler is attached.
		/// </summary>
		private void OnPropertyChanged(PropertyChangedEventArgs args)
		{
			if (PropertyChanged != null) PropertyChanged(this, args);
		}
		#endregion

		#region Event args definition

		/// <summary>
		/// Their PropertyName strings are also the keys that GetPropertyError matches on.
		/// </summary>
		private static readonly PropertyChangedEventArgs _pcea_FolderPath = new PropertyChangedEventArgs("FolderPath");
		private static readonly PropertyChangedEventArgs _pcea_Disabled = new PropertyChangedEventArgs("Disabled");
		private static readonly PropertyChangedEventArgs _pcea_ProcessingMode = new PropertyChangedEventArgs("ProcessingMode");
		private static readonly PropertyChangedEventArgs _pcea_LimitDataRate = new PropertyChangedEventArgs("LimitDataRate");
		private static readonly PropertyChangedEventArgs _pcea_Priority = new PropertyChangedEventArgs("Priority");
		private static readonly PropertyChangedEventArgs _pcea_PriorityString = new PropertyChangedEventArgs("PriorityString");
		private static readonly PropertyChangedEventArgs _pcea_DataRateLimit = new PropertyChangedEventArgs("DataRateLimit");
		private static readonly PropertyChangedEventArgs _pcea_DataRateLimitString = new PropertyChangedEventArgs("DataRateLimitString");
		private static readonly PropertyChangedEventArgs _pcea_ScanDeep = new PropertyChangedEventArgs("ScanDeep");
		private static readonly PropertyChangedEventArgs _pcea_SoundNormalizationMode = new PropertyChangedEventArgs("SoundNormalizationMode");
		private static readonly PropertyChangedEventArgs _pcea_SoundLevel = new PropertyChangedEventArgs("SoundLevel");
		private static readonly PropertyChangedEventArgs _pcea_SoundLevelString = new PropertyChangedEventArgs("SoundLevelString");
		private static readonly PropertyChangedEventArgs _pcea_SoundLevelRms = new PropertyChangedEventArgs("SoundLevelRms");
		private static readonly PropertyChangedEventArgs _pcea_SoundLevelStringRms = new PropertyChangedEventArgs("SoundLevelStringRms");
		private static readonly PropertyChangedEventArgs _pcea_SoundLevelBS1770 = new PropertyChangedEventArgs("SoundLevelBS1770");
		private static readonly PropertyChangedEventArgs _pcea_SoundLevelStringBS1770 = new PropertyChangedEventArgs("SoundLevelStringBS1770");
		#endregion

		#region Validation

		private static readonly PropertyChangedEventArgs _pcea_IsValid = new PropertyChangedEventArgs("IsValid");

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _valid = false;

		/// <summary>
		/// Names with no branch in GetPropertyError (ProcessingMode, LimitDataRate, ScanDeep)
		/// always give null. Validity therefore rests on the path, the priority, the data rate
		/// while limited, and the three sound levels.
		/// </summary>
		private void checkValidChanged()
		{
			IsValid = GetPropertyError(_pcea_FolderPath.PropertyName)==null &&
				GetPropertyError(_pcea_ProcessingMode.PropertyName)==null &&
				GetPropertyError(_pcea_LimitDataRate.PropertyName)==null &&
				GetPropertyError(_pcea_DataRateLimit.PropertyName)==null &&
				GetPropertyError(_pcea_SoundLevel.PropertyName)==null &&
				GetPropertyError(_pcea_SoundLevelString.PropertyName)==null &&
				GetPropertyError(_pcea_SoundLevelRms.PropertyName)==null &&
				GetPropertyError(_pcea_SoundLevelStringRms.PropertyName)==null &&
				GetPropertyError(_pcea_SoundLevelBS1770.PropertyName)==null &&
				GetPropertyError(_pcea_SoundLevelStringBS1770.PropertyName)==null &&
				GetPropertyError(_pcea_ScanDeep.PropertyName)==null &&
				GetPropertyError(_pcea_Priority.PropertyName) == null;
		}

		/// <summary>
		/// Rechecks before answering, because the folder may have been created or deleted on disk
		/// since the last property change.
		/// </summary>
		public bool EnsureIsValid()
		{
			checkValidChanged();
			return IsValid;
		}

		public bool IsValid
		{
			get { return _valid; }
			// Notifies only when validity actually changes.
			private set
			{
				if(_valid==value)return;
				_valid = value;
				OnPropertyChanged(_pcea_IsValid);
			}
		}

		string IDataErrorInfo.Error
		{
			// There is no object-level error; every error is reported per property.
			get { return null; }
		}

		string IDataErrorInfo.this[string propertyName]
		{
			get { return GetPropertyError(propertyName); }
		}

		/// <summary>
		/// A typed property and its string shares one error text. A data rate error is hidden while
		/// LimitDataRate is false.
		/// </summary>
		private string GetPropertyError(string propertyName)
		{
			if (propertyName == _pcea_FolderPath.PropertyName) return ValidateFolderPath();
			if (propertyName == _pcea_DataRateLimit.PropertyName || propertyName == _pcea_DataRateLimitString.PropertyName) return _limitDataRate ? _dataRateLimitError : null;
            if (propertyName == _pcea_Priority.PropertyName || propertyName == _pcea_PriorityString.PropertyName) return _priorityError;
			if (propertyName == _pcea_SoundLevel.PropertyName || propertyName == _pcea_SoundLevelString.PropertyName) return _soundLevelError;
			if (propertyName == _pcea_SoundLevelRms.PropertyName || propertyName == _pcea_SoundLevelStringRms.PropertyName) return _soundLevelErrorRms;
			if (propertyName == _pcea_SoundLevelBS1770.PropertyName || propertyName == _pcea_SoundLevelStringBS1770.PropertyName) return _soundLevelErrorBS1770;
			return null;
		}

		/// <summary>
		/// Template placeholder {0} is the folder path and {1} the conflicting path. NewFolder,
		/// unknown results, and AlreadyExist once an owner is set all give null. Whenever a
		/// template is chosen, conflictPath must have a value, even for AlreadyExist, which uses
		/// only {0}.
		/// </summary>
		private string FormatFolderError(AddFolderResult result, FSPath folderPath, FSPath? conflictPath)
		{
			string str = string.Empty;
			switch (result)
			{
				case AddFolderResult.ChildExist:
					str = "Selected folder includes folder '{1}',\r\nwhich already exist in the processing list.";
					break;
				case AddFolderResult.ParentExist:
					str = "Selected folder is subfolder of '{1}',\r\nfor which 'Process subfolders' mode is chosen.";
					break;
				case AddFolderResult.AlreadyExist:
					if (_owner==null) str = "Selected folder '{0}' is already in the list.\r\nPlease choose another one."; 
					break;
				case AddFolderResult.NewFolder:
					break;
				default:
					break;
			}
			if (string.IsNullOrEmpty(str)) return null;
			return string.Format(str, folderPath.Value, conflictPath.Value);
		}

		private string ValidateFolderPath()
		{
			try
			{
				// A null or empty path is handed to Directory.GetCreationTime so that the
				// exception it throws supplies the error message.
				if (string.IsNullOrEmpty(_folderPath)) Directory.GetCreationTime(_folderPath);
				string fullPath = Path.GetFullPath(_folderPath);
				// Relative paths resolve against the current directory. A path naming a file
				// rather than a folder also fails here.
				if (!Directory.Exists(fullPath))
				{
					return new DirectoryNotFoundException().Message;
				}
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
			return null;
		}
		#endregion

		#region Equality

		public override bool Equals(object obj)
		{
			// Objects of any other type become null and compare unequal.
			return Equals(obj as FolderSettings);
		}

		/// <summary>
		/// Owners compare by reference. Text and error fields are not compared, so settings that
		/// differ only in rejected text are equal.
		/// </summary>
		public bool Equals(FolderSettings other)
		{
			return (other!=null) && ReferenceEquals(_owner, other._owner) && 
				_folderPath==other._folderPath && _scanDeep==other._scanDeep &&
				_limitDataRate==other._limitDataRate && _dateRateLimit==other._dateRateLimit &&
				_soundNormalizationMode==other._soundNormalizationMode && _soundLevel==other._soundLevel && 
				_soundLevelRms==other._soundLevelRms && _soundLevelBS1770==other._soundLevelBS1770 && _priority == other._priority && _disabled == other._disabled;
		}

		public override int GetHashCode()
		{
			// OR-ing the field hashes keeps equal objects equal in hash, though many values
			// collide. A null folder path counts as zero.
			return
				(_folderPath == null ? 0 : _folderPath.GetHashCode())|
				_scanDeep.GetHashCode()|_limitDataRate.GetHashCode()|_dateRateLimit.GetHashCode()|
				_soundNormalizationMode.GetHashCode()|_soundLevel.GetHashCode()|
				_soundLevelRms.GetHashCode()|_soundLevelBS1770.GetHashCode() | _priority.GetHashCode() | _disabled.GetHashCode();
		}
		#endregion
	}
}
