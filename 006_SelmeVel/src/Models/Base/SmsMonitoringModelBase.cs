using SLGSM.Common.Helpers;
using SLGSM.Common.ViewModels.Base;
using System;
using System.ComponentModel;
using System.Threading;

namespace SelmeVel.Models.Base
{
    /// <summary>
    /// Базовый класс мониторинга СМС
    /// </summary>
    internal abstract partial class SmsMonitoringModelBase : ViewModelBase, ICloneable
    {
        /// <summary>
        /// Количество вариантов
        /// </summary>
        protected static readonly int VariantsCount = 8;

        /// <summary>
        /// Событие изменения папки с файлами СМС
        /// </summary>
        private static readonly PropertyChangedEventArgs _pcea_smsFileFolder = new PropertyChangedEventArgs(nameof(SmsFileFolder));
        /// <summary>
        /// Событие изменения таймаута обновления
        /// </summary>
        private static readonly PropertyChangedEventArgs _pcea_refreshTimeout = new PropertyChangedEventArgs(nameof(RefreshTimeout));
        /// <summary>
        /// Событие изменения заголовка
        /// </summary>
        private static readonly PropertyChangedEventArgs _pcea_title = new PropertyChangedEventArgs(nameof(Title));
        /// <summary>
        /// Событие изменения валидности
        /// </summary>
        private static readonly PropertyChangedEventArgs _pcea_valid = new PropertyChangedEventArgs(nameof(Valid));

        /// <summary>
        /// Таймаут ожидания в рабочей функции
        /// </summary>
        private static readonly int WorkingTimeout = 500;


        /// <summary>
        /// Валидность конфигурации
        /// </summary>
        private bool _bValid;
        /// <summary>
        /// Папка с файлами СМС
        /// </summary>
        private string _smsFileFolder = DirectoryPathHelper.GetDirectoryForData();
        /// <summary>
        /// Таймаут обновления задачи, сек
        /// </summary>
        private int _refreshTimeout;
        /// <summary>
        /// Таймаут обновления задачи, TimeSpan
        /// </summary>
        private TimeSpan _refreshTimeoutTS;
        /// <summary>
        /// Заголовок задачи
        /// </summary>
        private string _title = String.Empty;
        /// <summary>
        /// Поток для мониторинга СМС
        /// </summary>
        private Thread _thread;
        /// <summary>
        /// Запрос на остановку работы потока
        /// </summary>
        private bool _bRequestTermination;
        /// <summary>
        /// Событие Stop
        /// </summary>
        private ManualResetEvent _threadStopEvent = new ManualResetEvent(false);
        
        /// <summary>
        /// Валидность конфигурации
        /// </summary>
        public bool Valid
        {
            get
            {
                return _bValid;
            }
            // Only derived classes set this, after a validation pass, so the UI always sees Valid
            // from one of the checks.
            protected set
            {
                if (_bValid != value)
                {
                    _bValid = value;
                    OnPropertyChanged(_pcea_valid);
                }
            }
        }

        /// <summary>
        /// Папка с файлами СМС
        /// </summary>
        public string SmsFileFolder
        {
            get
            {
                return _smsFileFolder;
            }
            set
            {
                if (_smsFileFolder != value)
                {
                    _smsFileFolder = value;
                    //
                    ValidateSmsFileFolder();
                    //
                    OnPropertyChanged(_pcea_smsFileFolder);
                }
            }
        }

        /// <summary>
        /// Таймаут обновления задачи, сек
        /// </summary>
        public int RefreshTimeout
        {
            get
            {
                return _refreshTimeout;
            }
            set
            {
                if (_refreshTimeout != value)
                {
                    _refreshTimeout = value;
                    // The TimeSpan is updated before validation, so even an out-of-range value
                    // takes effect as the interval.
                    SetRefreshTimoutTS(value);
                    ValidateRefreshTimeout();
                    //
                    OnPropertyChanged(_pcea_refreshTimeout);
                }
            }
        }

        /// <summary>
        /// Регулярное выражение для TextBox
        /// </summary>
        public string RefreshTimeoutRegExString { get { return @"[^0-9]"; } }
        /// <summary>
        /// Количество цифер для textbox
        /// </summary>
        public int RefreshTimeoutMaxLength { get { return ((int)Math.Log10(RefreshTimeoutMax)) + 1; } }
        /// <summary>
        /// Минимальное значение таймаута
        /// </summary>
        public int RefreshTimeoutMin { get { return 1; } }
        /// <summary>
        /// Максимальное значение таймаута
        /// </summary>
        public int RefreshTimeoutMax { get { return 10; } }

        /// <summary>
        /// Время последнего обновления
        /// </summary>
        public DateTime LastRefreshTime { get; protected set; }
        /// <summary>
        /// Таймаут обновления задачи, TimeSpan
        /// </summary>
        public TimeSpan RefreshTimeoutTS
        {
            get
            {
                return _refreshTimeoutTS;
            }
            private set
            {
                _refreshTimeoutTS = value;
            }
        }

        /// <summary>
        /// Заголовок задачи
        /// </summary>
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged(_pcea_title);
                }
            }
        }

        /// <summary>
        /// Logger
        /// </summary>
        public SLGSM.Common.Log.Logger Logger { get; private set; }

        /// <summary>
        /// Генератор файлов
        /// </summary>
        public Data.SmsFileGenerator SmsFileGenerator { get; set; }

        /// <summary>
        /// Модель настроек программы
        /// </summary>
        public ProgramSettingsModel ProgramSettings { get; set; }

        /// <summary>
        /// Поток
        /// </summary>
        public bool Run { get { return _thread != null; } }

        /// <summary>
        /// Событие Stop
        /// </summary>
        public ManualResetEvent ThreadStopEvent
        {
            get
            {
                return _threadStopEvent;
            }
            set
            {
                _threadStopEvent = value;
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public SmsMonitoringModelBase(SLGSM.Common.Log.Logger logger)
        {
            // Going through the property sets the TimeSpan too, and starts the interval at the
            // 1-second minimum.
            RefreshTimeout = RefreshTimeoutMin;
            Logger = logger;
        }


        #region События

        /// <summary>
        /// Событие запуска
        /// </summary>
        public event EventHandler Started;
        /// <summary>
        /// Событие остановки
        /// </summary>
        public event EventHandler Stopped;

        /// <summary>
        /// Вызов события Started
        /// </summary>
        protected void OnStarted()
        {
            //
            EventHandler handler = Started;
            //
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Вызов события Stopped
        /// </summary>
        protected void OnStopped()
        {
            //
            EventHandler handler = Stopped;
            //
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Методы Run/Stop

        /// <summary>
        /// Запуск 
        /// </summary>
        public void Start()
        {
            // A second Start while the thread exists does nothing, so only one worker ever runs
            // per model.
            if (Run)
            {
                return;
            }
            //
            OnStart();
            //
            _bRequestTermination = false;
            ThreadStopEvent.Reset();
            _thread = new Thread(() => ThreadFunc())
            {
                Name = "SMS monitoring Thread",
                IsBackground = true
            };
            _thread.Start();
        }
        /// <summary>
        /// Запуск 
        /// </summary>
        internal abstract void OnStart();

        /// <summary>
        /// Остановка
        /// </summary>
        public void Stop()
        {
            if (!Run)
            {
                return;
            }
            //
            _bRequestTermination = true;
            // Setting the event wakes the thread from its 500 ms wait, so Join returns without
            // waiting out the timeout.
            ThreadStopEvent.Set();
            // Join waits for the current pass of WorkingFunc to finish, including a slow modem
            // read, so this blocks the caller for that long.
            _thread.Join();
            _thread = null;
            //
            OnStop();
            OnStopped();
        }

        internal abstract void OnStop();

        /// <summary>
        /// Изменение таймаута
        /// </summary>
        private void SetRefreshTimoutTS(int seconds)
        {
            try
            {
                // Uses the field, not the argument; both hold the same value when called from the
                // RefreshTimeout setter.
                RefreshTimeoutTS = TimeSpan.FromSeconds(_refreshTimeout);
            }
            catch (Exception)
            {
                // An out-of-range value keeps the last good TimeSpan rather than throwing from the
                // setter.
                return;
            }
        }

        /// <summary>
        /// Остановка мониторинга
        /// </summary>
        private void StopInternal()
        {
            // Called from the worker thread itself after a failure, so it must not Join; it only
            // clears the handle and raises Stopped.
            if (_thread != null)
            {
                _bRequestTermination = true;
                ThreadStopEvent.Set();
                _thread = null;
                //
                OnStopInternal();
                OnStopped();
            }
        }

        internal abstract void OnStopInternal();

        /// <summary>
        /// Работа потока мониторинга СМС
        /// </summary>
        private void ThreadFunc()
        {
            try
            {
                // Started is raised on the worker thread, so handlers that touch the UI must
                // marshal to it themselves.
                OnStarted();
                //
                while (!_bRequestTermination)
                {
                    WorkingFunc();
                    //
                    if (ThreadStopEvent.WaitOne(WorkingTimeout))
                    {
                        break;
                    }
                }
            }
            catch (ThreadAbortException)
            { }                         // просто выполняется команда Abort
            catch (Exception exc)
            {
                // Only exceptions escaping WorkingFunc reach here; after logging, monitoring stops
                // and Stopped is raised.
                Logger.LogException(exc, null, false);
                //
                StopInternal();
            }
        }

        internal abstract void WorkingFunc();

        #endregion 

        /// <summary>
        /// Уведомление о смене языка
        /// </summary>
        public abstract void OnLanguageChanged();

        #region Методы Валидации
        /// <summary>
        /// Проверка таймаута обновления.
        /// </summary>
        private void ValidateRefreshTimeout()
        {
            ClearErrors(_pcea_refreshTimeout.PropertyName);
            // The range is inclusive at both ends, 1 to 10 seconds.
            if ((_refreshTimeout < RefreshTimeoutMin) || (_refreshTimeout > RefreshTimeoutMax))
            {
                AddError(_pcea_refreshTimeout.PropertyName, Localization.Helper.ResolveString("Validation_Err_RefreshTimeout_Invalid"));
            }
            //
            Valid = !HasErrors;
        }

        /// <summary>
        /// Проверка папки с файлами СМС.
        /// </summary>
        private void ValidateSmsFileFolder()
        {
            ClearErrors(_pcea_smsFileFolder.PropertyName);
            //
            if (String.IsNullOrWhiteSpace(_smsFileFolder))
            {
                AddError(_pcea_smsFileFolder.PropertyName, Localization.Helper.ResolveString("Validation_Err_SmsFileFolder_Empty"));
            }
            //
            Valid = !HasErrors;
        }

        #endregion

        /// <summary>
        /// Проверка значений
        /// </summary>
        public override void ValidateProperties()
        {
            ValidateRefreshTimeout();
            ValidateSmsFileFolder();
        }
    }
}
