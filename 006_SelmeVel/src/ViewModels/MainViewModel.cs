using System;
using SLGSM.Common.Commands;
using SLGSM.Common.Log;
using SLGSM.Common.ViewModels.Base;
using Microsoft.Win32;
using SelmeVel.Helpers;
using SelmeVel.Models;
using SelmeVel.Views;

namespace SelmeVel.ViewModels
{
    internal class MainViewModel : ViewModelBase
    {
        #region Constants

        /// <summary>
        /// Имя элемента для сохранения и загрузки единственного мониторинга СМС
        /// </summary>
        private static readonly string SingleSmsMonitoringModelElement = "SingleSmsMonitoringModel";

        /// <summary>
        /// Корневой элемент
        /// </summary>
        private static readonly string RootElement = "SMSConfiguration";

        #endregion

        #region Property Changed Args Constructors

        private static readonly System.ComponentModel.PropertyChangedEventArgs _pcea_instanceNumber =
            new System.ComponentModel.PropertyChangedEventArgs("InstanceNumber");

        private static readonly System.ComponentModel.PropertyChangedEventArgs _pcea_unsaved =
            new System.ComponentModel.PropertyChangedEventArgs("Unsaved");

        private static readonly System.ComponentModel.PropertyChangedEventArgs _pcea_started =
            new System.ComponentModel.PropertyChangedEventArgs("Started");

        private static readonly System.ComponentModel.PropertyChangedEventArgs _pcea_singleSmsMonitoringModel =
            new System.ComponentModel.PropertyChangedEventArgs("SingleSmsMonitoringModel");

        private static readonly System.ComponentModel.PropertyChangedEventArgs _pcea_enableToConfig =
            new System.ComponentModel.PropertyChangedEventArgs("EnableToConfig");

        private static readonly System.ComponentModel.PropertyChangedEventArgs _pcea_configFileName =
            new System.ComponentModel.PropertyChangedEventArgs("ConfigFileName");

        private static readonly System.ComponentModel.PropertyChangedEventArgs _pcea_hasRegistration =
            new System.ComponentModel.PropertyChangedEventArgs("HasRegistration");

        #endregion

        #region Properties

        /// <summary>
        /// Номер экземпляра программы
        /// </summary>
        private int _instanceNumber = 1;

        public bool EnableToConfig => !Started && (SingleSmsMonitoringModel != null);

        /// <summary>
        /// Номер экземпляра программы
        /// </summary>
        public int InstanceNumber
        {
            get { return this._instanceNumber; }
            set
            {
                if (this._instanceNumber != value)
                {
                    this._instanceNumber = value;
                    this.OnPropertyChanged(_pcea_instanceNumber);
                }
            }
        }

        /// <summary>
        /// Модель мониторинга единственного номера
        /// </summary>
        private SingleSmsMonitoringModel _singleSmsMonitoringModel;

        /// <summary>
        /// Модель мониторинга единственного номера
        /// </summary>
        public SingleSmsMonitoringModel SingleSmsMonitoringModel
        {
            get { return this._singleSmsMonitoringModel; }
            set
            {
                // Replacing the model always stops and disconnects the old one before
                // unsubscribing, so a running modem session is never left attached to a model this
                // view model no longer tracks.
                if (this._singleSmsMonitoringModel != value)
                {
                    // Отключить текущий мониторинг если есть
                    if (this.SingleSmsMonitoringModel != null)
                    {
                        // Остановить
                        this.SingleSmsMonitoringModel.Stop();

                        // Отключиться
                        this.SingleSmsMonitoringModel.Disconnect();

                        // Отписаться от событий
                        this._singleSmsMonitoringModel.Started -= this._singleSmsMonitoringModel_Started;
                        this._singleSmsMonitoringModel.Stopped -= this._singleSmsMonitoringModel_Stopped;
                    }

                    // Запомнить 
                    this._singleSmsMonitoringModel = value;
                    

                    if (this._singleSmsMonitoringModel != null)
                    {
                        // Подписаться на собятия
                        this._singleSmsMonitoringModel.Started += this._singleSmsMonitoringModel_Started;
                        this._singleSmsMonitoringModel.Stopped += this._singleSmsMonitoringModel_Stopped;

                        // Если установлены настройки применить к переданной модели
                        if (this.ProgramSettings != null)
                        {
                            // A new model inherits the current global settings; the
                            // ProgramSettings setter does the reverse when settings change after a
                            // model already exists, so the two stay linked whichever is assigned
                            // first.
                            this._singleSmsMonitoringModel.ProgramSettings = this.ProgramSettings;
                        }
                    }

                    OnPropertyChanged(_pcea_singleSmsMonitoringModel);
                    // EnableToConfig depends on whether a model is present, so it must be
                    // re-raised whenever the model reference changes.
                    this.OnPropertyChanged(_pcea_enableToConfig);
                }
            }
        }

        /// <summary>
        /// Указывает, что текущая конфигурация была не сохрана
        /// </summary>
        private bool _bUnsaved;

        /// <summary>
        ///  Указывает, что текущая конфигурация была не сохрана
        /// </summary>
        public bool Unsaved
        {
            get { return this._bUnsaved; }
            set
            {
                if (this._bUnsaved != value)
                {
                    this._bUnsaved = value;
                    this.OnPropertyChanged(_pcea_unsaved);
                }
            }
        }

        /// <summary>
        /// Имя файла конфигурации
        /// </summary>
        private string _configFileName = string.Empty;

        /// <summary>
        ///  Имя файла конфигурации
        /// </summary>
        public string ConfigFileName
        {
            get { return this._configFileName; }
            private set
            {
                if (this._configFileName != value)
                {
                    // An empty or whitespace name marks the configuration as unsaved and is not
                    // written to the registry, so the last remembered file survives a cancelled
                    // "new profile".
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        // Отмена создания нового профиля
                        this._configFileName = value;
                        this.Unsaved = true;
                    }
                    else
                    {
                        // Names differing only in letter case count as the same file, so no
                        // registry write happens for them, though the stored value is not updated
                        // to the new casing either.
                        if (string.Compare(this._configFileName,value,true) != 0)
                        {
                            this._configFileName = value;
                            // Each new non-empty file name is written to the registry at once; a
                            // Save that fails puts the previous name back.
                            this.SaveToRegistry();
                        }
                    }
                    this.OnPropertyChanged(_pcea_configFileName);
                }
            }
        }

        /// <summary>
        /// Регистрация аппаратного ключа
        /// </summary>
        private bool _hasRegistration;

        /// <summary>
        /// Регистрация аппаратного ключа
        /// </summary>
        public bool HasRegistration
        {
            get { return this._hasRegistration; }
            set
            {
                if (this._hasRegistration != value)
                {
                    this._hasRegistration = value;
                    this.OnPropertyChanged(_pcea_hasRegistration);
                }
            }
        }

        /// <summary>
        /// Флаг, указывающий что мониторинг единственного СМС запущен
        /// </summary>
        private bool _bStarted;

        /// <summary>
        /// Флаг, указывающий что мониторинг единственного СМС запущен
        /// </summary>
        public bool Started
        {
            get { return this._bStarted; }
            set
            {
                if (this._bStarted != value)
                {
                    this._bStarted = value;
                    this.OnPropertyChanged(_pcea_started);
                    // EnableToConfig depends on Started, so both notifications are raised
                    // together; the requery makes Start/Stop buttons refresh their CanExecute
                    // without waiting for user input.
                    this.OnPropertyChanged(_pcea_enableToConfig);
                    System.Windows.Input.CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        #endregion

        /// <summary>
        /// Модель глобальных настроек
        /// </summary>
        private ProgramSettingsModel _programSettings;

        /// <summary>
        /// Модель глобальных настроек
        /// </summary>
        public ProgramSettingsModel ProgramSettings
        {
            get
            {
                return this._programSettings;
            }
            set
            {
                bool bNeedToSave = false;

                // A save is needed only when settings replace earlier ones; the first assignment
                // from the constructor writes nothing to the registry.
                if (this._programSettings != null)
                {
                    // Отменить подписку 
                    this._programSettings.LanguageChanged -= this._programSettings_LanguageChanged;
                    bNeedToSave = true;
                }
                
                this._programSettings = value;

                if (this._programSettings != null)
                {
                    // Подписаться на событие  
                    this._programSettings.LanguageChanged += this._programSettings_LanguageChanged;

                    // Если уже есть созданный мониторинг
                    if (this.SingleSmsMonitoringModel != null)
                    {
                        // Установить настройки
                        this.SingleSmsMonitoringModel.ProgramSettings = value;
                    }

                    // Установить язык
                    this._programSettings.ChangeLanguage();

                    if (bNeedToSave)
                    {
                        // Сохранить установленнй язык в реест
                        try
                        {
                            // Registry write failures are swallowed so that changing settings
                            // never fails because of the registry.
                            this._programSettings.SaveToRegistry();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }

        #region Command Properties

        /// <summary>
        /// Команда на запуск мониторинга
        /// </summary>
        public RelayCommand StartCommand { get; private set; }


        /// <summary>
        /// Команда на остановку мониторинга
        /// </summary>
        public RelayCommand StopCommand { get; private set; }

        /// <summary>
        /// Команда для показа окна
        /// </summary>
        public RelayCommand ShowWindowCommand { get; private set; }

        /// <summary>
        /// Команда для скрытия окна
        /// </summary>
        public RelayCommand HideWindowCommand { get; private set; }

        /// <summary>
        /// Команда для закрытия окна
        /// </summary>
        public RelayCommand CloseWindowCommand { get; private set; }

        #endregion

        /// <summary>
        /// Ссылка на логгер
        /// </summary>
        public Logger Logger { get; private set; }

        /// <summary>
        /// Генератор СМС-ок с помощью файлов
        /// </summary>
        public Data.SmsFileGenerator SmsFileGenerator { get; private set; }

        /// <summary>
        /// Ссылка на главное окно
        /// </summary>
        public MainView MainWnd { get; set; }

        /// <summary>
        /// Флаг, указывающий что ресурсы освобождены
        /// </summary>
        private bool _bDisposed;

        #region Constructors

        public MainViewModel(int instanceNumber, Logger logger, Data.SmsFileGenerator smsFileGenerator,ProgramSettingsModel programSettings)
        {
            // Установить данные
            this.InstanceNumber = instanceNumber;
            // ProgramSettings must be assigned before LoadLanguages, since the setter subscribes
            // to LanguageChanged; a null programSettings throws here.
            this.ProgramSettings = programSettings;
            this.ProgramSettings.LoadLanguages();

            this.SmsFileGenerator = smsFileGenerator;

            this.Logger = logger;

            // Установка команд
            this.StartCommand = new RelayCommand(() => this.Start(), () => this.CanStart());
            this.StopCommand = new RelayCommand(() => this.Stop(), () => this.CanStop());

            // Show and Hide are mutually exclusive by visibility; with no MainWnd, Show is enabled
            // but does nothing.
            this.ShowWindowCommand = new RelayCommand(() => this.ShowWindow(), () => !this.IsVisible());
            this.HideWindowCommand = new RelayCommand(() => this.HideWindow(), () => this.IsVisible());
            this.CloseWindowCommand = new RelayCommand(() => this.CloseWindow(), () => true);

            //Регистрация аппаратного ключа
            this.HasRegistration = true;
        }

        /// <summary>
        /// Финализатор класса для разрыва GSM соединения
        /// </summary>
        ~MainViewModel()
        {
            this.Dispose(false);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Получить путь в реестре для сохранения параметров запуска
        /// </summary>
        /// <returns></returns>
        private string GetRegPath()
        {
            // Each program instance keeps its own registry subkey, e.g. instance 2 uses
            // "<RegFolder>\2", so parallel instances remember different configuration files.
            return string.Format("{0}\\{1}",RegistryHelper.RegFolder, this.InstanceNumber);
        }

        #region Commands Handling


        /// <summary>
        /// Обработчик команды запуска мониторинга
        /// </summary>
        private void Start()
        {
            DateTime dtNow = DateTime.Now;

            // A new log file is created on every start, named by local time without the year, e.g.
            // "SelmeVel_03_14_09_05_30.log"; two starts within the same second produce the
            // same name.
            string path = System.IO.Path.Combine(this.ProgramSettings.LogFileFolder,
                                     "SelmeVel_" + dtNow.ToString("MM_dd_HH_mm_ss") + ".log");
            try
            {
                this.Logger.CreateNewLogFile(path);
                this.SingleSmsMonitoringModel.Start();
                this.Logger.LogText("Start SMS monitoring from phone number '" + this.SingleSmsMonitoringModel.PhoneNumber + "'");
            }
            catch (Exception exc)
            {

                // Any failure, including one thrown by the model's Start, is logged with this
                // log-file message.
                this.Logger.LogException(exc,true,"Unable to create new log file.");
            }
        }

        /// <summary>
        /// Обработчик команды остановки мониторинга
        /// </summary>
        private void Stop()
        {
            if (this.SingleSmsMonitoringModel != null)
            {
                // Запись в лог
                if (this.SingleSmsMonitoringModel.Run)
                {
                    this.Logger.LogText(
                        string.Format("Stop SMS monitoring from phone number '{0}'",
                            this.SingleSmsMonitoringModel.PhoneNumber));
                }

                // Останов
                this.SingleSmsMonitoringModel.Stop();
            }
        }

        /// <summary>
        /// Проверки на возможность запуска мониторинга
        /// </summary>
        /// <returns></returns>
        private bool CanStart()
        {
            // Если ключа нет, то запуск невозможен
            if (this.HasRegistration == false)
            {
                // Without registration, starting is never allowed, whatever the model state.
                return false;
            }

            // Если единственный номер сконфигурирован
            return ((this.SingleSmsMonitoringModel != null)  // Проверка наличия модели
                        && (this.SingleSmsMonitoringModel.Run == false)); // Проверка запуска
        }

        /// <summary>
        /// Проверки на возможность останова мониторинга
        /// </summary>
        /// <returns></returns>
        private bool CanStop()
        {
            return ((this.SingleSmsMonitoringModel != null) // Проверка наличия модели
                    && (this.SingleSmsMonitoringModel.Run)); // Проверка запуска
        }

        private void ShowWindow()
        {
            if (this.MainWnd != null)
            {
                this.MainWnd.Show();
            }
        }

        private void HideWindow()
        {
            if (this.MainWnd != null)
            {
                this.MainWnd.Hide();
            }
        }

        /// <summary>
        /// The window is shown before closing, presumably so that CloseWindow can run its close
        /// logic on a visible window when called from the tray.
        /// </summary>
        private void CloseWindow()
        {
            // Отображаем окно
            if (this.MainWnd != null)
            {
                // Показать форму
                this.MainWnd.Show();

                // Закрыть
                this.MainWnd.CloseWindow();
            }
        }

        private bool IsVisible()
        {
            return ((this.MainWnd != null) && (this.MainWnd.IsVisible));
        }

        #endregion

        #endregion

        #region Public Methods

        /// <summary>
        /// Установить модель мониторинга
        /// </summary>
        /// <param name="model">Экземпляр модели</param>
        /// <param name="bResetConfigFileName">Сбросить имя файла сохранения конфигурации</param>
        public void SetSingleSmsMonitoringModel(SingleSmsMonitoringModel model,bool bResetConfigFileName = false)
        {
            // Установка модели
            this.SingleSmsMonitoringModel = model;

            // Установка генератора
            this.SingleSmsMonitoringModel.SmsFileGenerator = this.SmsFileGenerator;

            // Сбрость имя файла ссохранения конфигурации
            if (bResetConfigFileName)
            {
                // Resetting makes the configuration unsaved and keeps the registry's previous file
                // name, because the ConfigFileName setter skips the registry for empty names.
                this.ConfigFileName = string.Empty;
            }

            // Конфигурация не сохранена
            this.Unsaved = true;
        }

        /// <summary>
        /// Разорвать соединение с GSM устройством
        /// </summary>
        public void Disconnect()
        {
            if (this.SingleSmsMonitoringModel != null)
            {
                this.SingleSmsMonitoringModel.Disconnect();
            }
        }

        /// <summary>
        /// Сохранить в файл конфигурации
        /// </summary>
        /// <param name="fileName">Полное имя файла</param>
        public void Save(string fileName)
        {
            // An empty name is rejected before anything changes, so ConfigFileName and Unsaved
            // stay as they were.
            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new ArgumentException();
            }

            // Прежние имя файла и признак, если записать не удастся
            string oldFileName = this.ConfigFileName;
            bool oldUnsaved = this.Unsaved;

            // Имя файла конфигурации должно быть установлено в первую очередь, т.к. для него генерируются ошибки допустимости
            this.ConfigFileName = fileName;

            // Конфигурация сохранена
            this.Unsaved = false;

            try
            {
                // Сохранение
                System.Xml.Linq.XDocument doc = new System.Xml.Linq.XDocument();

                // Корневой элемент
                System.Xml.Linq.XElement rootElement = new System.Xml.Linq.XElement(System.Xml.Linq.XName.Get(RootElement));

                // Дочерние элементы
                System.Xml.Linq.XElement customElement = new System.Xml.Linq.XElement(System.Xml.Linq.XName.Get(SingleSmsMonitoringModelElement));

                // Сохранение настроек в дочерний элемент
                this.SingleSmsMonitoringModel.Save(customElement);

                // Добавление в элемент
                rootElement.Add(customElement);

                // Добавление корневого элемента в документ
                doc.Add(rootElement);

                // Сохранить в файл
                doc.Save(fileName);
            }
            catch
            {
                // Ничего не записано: прежнее имя файла (и в реестре) и признак несохранённой конфигурации
                this.ConfigFileName = oldFileName;
                this.SaveToRegistry();
                this.Unsaved = oldUnsaved;
                throw;
            }

        }

        /// <summary>
        /// Загрузить данные из файла  конфигурации
        /// </summary>
        /// <param name="fileName">Полное имя файла</param>
        public void Load(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new ArgumentException();
            }

            // A missing root element is ignored with no change to state; a root without the model
            // element still adopts the file name and marks the configuration as saved.
            System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Load(fileName);
            System.Xml.Linq.XElement rootElement = doc.Element(System.Xml.Linq.XName.Get(RootElement));

            if (rootElement != null)
            {
                System.Xml.Linq.XElement customElement = rootElement.Element(System.Xml.Linq.XName.Get(SingleSmsMonitoringModelElement));

                if (customElement != null)
                {
                    // Создание модели и ее загрузка
                    SingleSmsMonitoringModel model = new SingleSmsMonitoringModel(this.Logger);
                    model.Load(customElement);

                    // Установка загруженной модели
                    this.SetSingleSmsMonitoringModel(model);
                }

                // Конфигурация загружена
                this.ConfigFileName = fileName;

                // Конфигурация сохранена
                this.Unsaved = false;
            }

        }

        /// <summary>
        /// Загрузка данных из реестра
        /// </summary>
        public void LoadFromRegistry()
        {
            try
            {
                string fileName = string.Empty;

                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(this.GetRegPath()))
                {
                    if (key != null)
                    {
                        // Чтение пути к файлу конфигурации
                        fileName = key.GetValue(_pcea_configFileName.PropertyName,string.Empty) as string;
                    }
                }

                // Конфигурация сохранена
                this.Unsaved = false;

                if (!string.IsNullOrWhiteSpace(fileName))
                {
                    // Загрузка файла
                    this.Load(fileName);
                }
            }
            catch (Exception)
            {
                // Сброс имени файла конфигурации
                this.ConfigFileName = string.Empty;

                // Конфигурация сохранена
                this.Unsaved = false;

                // Записать сброс файла в реестр
                this.SaveToRegistry();
                throw;
            }
        }

        /// <summary>
        /// Сохранение данных в реестр
        /// </summary>
        private void SaveToRegistry()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(this.GetRegPath()))
            {
                if (key != null)
                {
                    // The value is stored under "ConfigFileName", the name LoadFromRegistry reads.
                    key.SetValue(_pcea_configFileName.PropertyName,this.ConfigFileName, RegistryValueKind.String);
                }
            }
        }

        #endregion

        private void _programSettings_LanguageChanged(object sender, EventArgs e)
        {
            if (this.SingleSmsMonitoringModel != null)
            {
                // The model receives the notification only when one exists; language changes with
                // no model are not replayed later.
                this.SingleSmsMonitoringModel.OnLanguageChanged();
            }
        }

        private void _singleSmsMonitoringModel_Stopped(object sender, EventArgs e)
        {
            this.Started = false;
        }

        private void _singleSmsMonitoringModel_Started(object sender, EventArgs e)
        {
            this.Started = true;
        }

        #region Overriden Methods

        /// <summary>
        /// The main view model keeps its state in the registry and in the child model element, so
        /// these base overrides do nothing.
        /// </summary>
        public override void Load(System.Xml.Linq.XElement customElement)
        {
            
        }

        public override void Save(System.Xml.Linq.XElement customElement)
        {
           
        }

        public override void ValidateProperties()
        {
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Освободить ресурсы и разорвать GSM соединение
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Остановить мониторинг и разорвать соединение
        /// </summary>
        /// <param name="bDisposing">Вызов из Dispose</param>
        protected void Dispose(bool bDisposing)
        {
            if (!this._bDisposed)
            {
                this.Stop();
                this.Disconnect();
                this._bDisposed = true;
            }
        }

        #endregion
    }
}
