/*
 * Holds the program-wide settings: log folder, whether to delete SMS on disconnect, how many
 * recent messages to show, and the interface language. The settings are persisted to an XML
 * element through Load/Save and to the current user's registry through
 * LoadFromRegistry/SaveToRegistry. Both load paths read the plain values first, then rebuild the
 * language list with LoadLanguages, then apply the selection with ChangeLanguage. Applying a
 * language changes the localization engine's culture and the current thread's UI culture, stores
 * the two-letter code in CurrLanguage and raises LanguageChanged. CurrLanguage, not
 * SelectedLanguage, is the value that gets persisted.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using SLGSM.Common.Helpers;
using SLGSM.Common.Log;
using SLGSM.Common.Models;
using SLGSM.Common.ViewModels.Base;
using Microsoft.Win32;
using System.Xml.Linq;
using WPFLocalizeExtension.Engine;
using System.Windows;
using System.Threading;
using System.Globalization;

using SelmeVel.Helpers;
using SelmeVel.Localization;

namespace SelmeVel.Models
{
    class ProgramSettingsModel : ViewModelBase, ICloneable
    {
        #region Constants

        /// <summary>
        /// Each of these args is used for change notification and, through PropertyName, as the
        /// registry value name and the XML attribute name, so changing one of these strings changes
        /// the stored key and settings saved earlier stop loading.
        /// </summary>
        private static readonly PropertyChangedEventArgs _pcea_logFileFolder =
           new PropertyChangedEventArgs("LogFileFolder");

        private static readonly PropertyChangedEventArgs _pcea_removeSmsOnDisconnect =
          new PropertyChangedEventArgs("RemoveSmsOnDisconnect");

        private static readonly PropertyChangedEventArgs _pcea_selectedLanguage =
          new PropertyChangedEventArgs("SelectedLanguage");

        private static readonly PropertyChangedEventArgs _pcea_showLastNMessage =
          new PropertyChangedEventArgs("ShowLastNMessage");

        /// <summary>
        /// A culture whose two-letter name equals this is left out of Languages, and a CurrLanguage
        /// equal to it makes every listed culture match in LoadLanguages, so the last one listed
        /// ends up selected.
        /// </summary>
        private static readonly string DefaultLang = "iv";

        #endregion


        #region Properties

        /// <summary>
        /// Папка для сохранения файлов в журнал программы
        /// </summary>
        private string _logFileFolder = DirectoryPathHelper.GetDirectoryForData();

        /// <summary>
        /// Папка для сохранения файлов в журнал программы
        /// </summary>
        public string LogFileFolder
        {
            get { return this._logFileFolder; }
            set
            {
                // Notification is raised only on a real change, so loading the same path again
                // raises nothing.
                if (this._logFileFolder != value)
                {
                    this._logFileFolder = value;
                    this.OnPropertyChanged(_pcea_logFileFolder);
                }
            }
        }

        /// <summary>
        /// Удалять входящие СМС после отключения
        /// </summary>
        private bool _bRemoveSmsOnDisconnect;

        /// <summary>
        /// Удалять входящие СМС после отключения
        /// </summary>
        public bool RemoveSmsOnDisconnect
        {
            get { return this._bRemoveSmsOnDisconnect; }
            set
            {
                if (this._bRemoveSmsOnDisconnect != value)
                {
                    this._bRemoveSmsOnDisconnect = value;
                    this.OnPropertyChanged(_pcea_removeSmsOnDisconnect);
                }
            }
        }

        /// <summary>
        /// Языки интерфейса
        /// </summary>
        private ObservableCollection<LanguageModel> _languages = new ObservableCollection<LanguageModel>();

        /// <summary>
        /// Языки интерфейса
        /// </summary>
        public ObservableCollection<LanguageModel> Languages
        {
            get { return this._languages; }
            private set
            {
                this._languages = value;
            }
        }
		
		/// <summary>
        /// Текущий выбранный язык
        /// </summary>
        private LanguageModel _selectedLanguage;

        /// <summary>
        /// Текущий выбранный язык
        /// </summary>
        public LanguageModel SelectedLanguage
        {
            get { return this._selectedLanguage; }
            set
            {
                if (this._selectedLanguage != value)
                {
                    this._selectedLanguage = value;
                    this.OnPropertyChanged(_pcea_selectedLanguage);
                }
            }
        }

        /// <summary>
        /// Текущий язок
        /// </summary>
        private string _currLang;

        /// <summary>
        /// Текущий язык
        /// </summary>
        public string CurrLanguage
        {
            get { return this._currLang; }
            // Holds a two-letter language code; it is set by the load paths, LoadLanguages,
            // SetLanguage and Clone.
            private set { this._currLang = value; }
        }

        /// <summary>
        /// Отображать в окне только последние СМС
        /// </summary>
        private int _showLastNMessage = 0;

        /// <summary>
        /// Отображать в окне только последние СМС
        /// </summary>
        public int ShowLastNMessage
        {
            get { return this._showLastNMessage; }
            set
            {
                if (this._showLastNMessage != value)
                {
                    this._showLastNMessage = value;
                    this.OnPropertyChanged(_pcea_showLastNMessage);
                }
            }
        }

        /// <summary>
        /// Регулярное выражение для проверки ввода в ShowLastNMessageControl
        /// </summary>
        public string ShowLastNMessageRegExString { get { return "[^0-9]"; } }

        /// <summary>
        /// Длина ввода в ShowLastNMessageControl
        /// </summary>
        public int ShowLastNMessageLength
        {
            // Digit count of the maximum: with a maximum of 99, Log10 gives about 1.996, truncated
            // to 1, plus 1 gives a length of 2.
            get { return (int)Math.Log10(this.ShowLastNMessageMax) + 1; }
        }

        /// <summary>
        /// Минимальное значение ввода в ShowLastNMessageControl
        /// </summary>
        public int ShowLastNMessageMin
        {
            get { return 10; }
        }

        /// <summary>
        /// Максимальное значение ввода в ShowLastNMessageControl
        /// </summary>
        public int ShowLastNMessageMax
        {
            get { return 99; }
        }

        #endregion

	    #region Events

        /// <summary>
        /// Событие, сигнализирующее о смене языка
        /// </summary>
        public event EventHandler LanguageChanged;

        #endregion
        #region Constructors

        /// <summary>
        /// Конструктор класса
        /// </summary>
        public ProgramSettingsModel()
        {
            // Starts at the minimum of 10 instead of 0, and raises a change notification because
            // the field began at 0.
            this.ShowLastNMessage = this.ShowLastNMessageMin;
        }

        #endregion

        /// <summary>
        /// Does nothing while no language is selected, so a load that found no match leaves the
        /// current culture in place and raises no LanguageChanged.
        /// </summary>
        public void ChangeLanguage()
        {
            if (_selectedLanguage != null)
                SetLanguage(_selectedLanguage.Name);
        }
        #region Public Methods

        /// <summary>
        /// Сохранить данные в реестр
        /// </summary>
        public void SaveToRegistry()
        {
            // CreateSubKey opens the key or creates it if absent, so saving works on first run as
            // well.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryHelper.ProgramSettingsFolder))
            {
                if (key != null)
                {
                    key.SetValue(_pcea_logFileFolder.PropertyName, this.LogFileFolder, RegistryValueKind.String);
                    // The flag is stored as a DWord, and LoadFromRegistry reads any non-zero value
                    // back as true.
                    key.SetValue(_pcea_removeSmsOnDisconnect.PropertyName, this.RemoveSmsOnDisconnect, RegistryValueKind.DWord);
                    // The two-letter code is written under the "SelectedLanguage" name, not the
                    // display name of SelectedLanguage.
                    key.SetValue(_pcea_selectedLanguage.PropertyName, this.CurrLanguage, RegistryValueKind.String);
                    key.SetValue(_pcea_showLastNMessage.PropertyName, this.ShowLastNMessage, RegistryValueKind.DWord);
                }
            }
        }

        /// <summary>
        /// Загрузить данные из реестра
        /// </summary>
        public void LoadFromRegistry()
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryHelper.ProgramSettingsFolder))
                {
                    if (key != null)
                    {
                        int nValue = 0;

                        // Загружаем настройку для удаления СМС после отключения от модема
                        int.TryParse(key.GetValue(_pcea_removeSmsOnDisconnect.PropertyName, 0).ToString(), out nValue);
                        // A value that fails to parse leaves nValue at 0 and therefore reads as
                        // false.
                        this.RemoveSmsOnDisconnect = (nValue == 0) ? false : true;

                        // Загрузка пути сохранения папки
                        this.LogFileFolder = key.GetValue(_pcea_logFileFolder.PropertyName, string.Empty).ToString();

                        // Загрузка языка
                        this.CurrLanguage = key.GetValue(_pcea_selectedLanguage.PropertyName, string.Empty).ToString();

                        // Загружаем количества послених выводимых СМС
                        int.TryParse(key.GetValue(_pcea_showLastNMessage.PropertyName, this.ShowLastNMessageMin).ToString(), out nValue);
                        // A missing value gives the minimum of 10 through the GetValue default,
                        // while an unparsable one gives 0.
                        this.ShowLastNMessage = nValue;

                        // Грузим языки
                        this.LoadLanguages();

                        // Must follow LoadLanguages, because it applies the SelectedLanguage that
                        // LoadLanguages chose from CurrLanguage.
                        ChangeLanguage();
                    }
                }
            }
            catch (Exception exc)
            {
                // Errors are logged and not rethrown, so values read before the failure keep their
                // new contents.
                LogManager.Logger.LogException(exc, null, false);
            }

        }

        
        /// <summary>
        /// Загрузить языки
        /// </summary>
        public void LoadLanguages()
        {
            this.Languages.Clear();

            // With no stored code, the thread's current culture supplies it, for example "de" on a
            // German system.
            if (string.IsNullOrWhiteSpace(this.CurrLanguage))
                this.CurrLanguage = Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName;

            // With one culture or none, Languages stays empty and neither the engine culture nor
            // the thread UI culture is changed.
            if (LocalizeDictionary.Instance.DefaultProvider.AvailableCultures.Count > 1)
            {
                // The first available culture is applied first, so it stays active when no later
                // culture matches CurrLanguage.
                LocalizeDictionary.Instance.Culture = LocalizeDictionary.Instance.DefaultProvider.AvailableCultures[0];
                Thread.CurrentThread.CurrentUICulture = LocalizeDictionary.Instance.DefaultProvider.AvailableCultures[0];

                foreach (CultureInfo info in LocalizeDictionary.Instance.DefaultProvider.AvailableCultures)
                {
                    if (string.Compare(info.TwoLetterISOLanguageName, DefaultLang) != 0)
                    {
                        LanguageModel language = new LanguageModel();
                        // Russian gets fixed display text, matched case-insensitively, while every
                        // other culture shows its NativeName.
                        if (string.Compare(info.TwoLetterISOLanguageName, "ru", true) == 0)
                            language.Name = "Русский (Россия)";
                        else
                            language.Name = info.NativeName;

                        this.Languages.Add(language);

                        // This comparison is case-sensitive, and each match overwrites the
                        // previous one, so the last matching culture wins.
                        if (string.Compare(this.CurrLanguage, DefaultLang) == 0 || string.Compare(info.TwoLetterISOLanguageName, this.CurrLanguage) == 0)
                        {
                            LocalizeDictionary.Instance.Culture = info;
                            Thread.CurrentThread.CurrentUICulture = info;
                            this.SelectedLanguage = language;
                        }
                    }
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Валидация свойства с путем сохранения файлов
        /// </summary>
        private void ValidateLogFileFolder()
        {
            // Old errors are cleared first so that a corrected path stops showing its earlier
            // error.
            this.ClearErrors(_pcea_logFileFolder.PropertyName);

            if (string.IsNullOrWhiteSpace(this.LogFileFolder))
            {
                this.AddError(_pcea_logFileFolder.PropertyName, Helper.ResolveString("Validation_Err_LogFileFolder_Empty", "SelmeVel:Strings"));
            }
        }

        protected void OnLanguageChanged()
        {
            // The handler is copied to a local so that an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            EventHandler handler = this.LanguageChanged;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Overriden Methods

        /// <summary>
        /// LogFileFolder is the only property validated.
        /// </summary>
        public override void ValidateProperties()
        {
            this.ValidateLogFileFolder();
        }

        public override void Load(System.Xml.Linq.XElement customElement)
        {
            if (customElement == null)
            {
                return;
            }

            // Cleared first so that, if LoadLanguages finds no match, ChangeLanguage does nothing
            // instead of reapplying the previous selection.
            this.SelectedLanguage = null;

            this.LogFileFolder = XmlHelper.GetAttributeValue(customElement, System.Xml.Linq.XName.Get(_pcea_logFileFolder.PropertyName));
            this.CurrLanguage = XmlHelper.GetAttributeValue(customElement, System.Xml.Linq.XName.Get(_pcea_selectedLanguage.PropertyName));

            bool bValue = false;
            bool.TryParse(XmlHelper.GetAttributeValue(customElement, System.Xml.Linq.XName.Get(_pcea_removeSmsOnDisconnect.PropertyName)), out bValue);
            this.RemoveSmsOnDisconnect = bValue;

            int nValue = 0;
            int.TryParse(XmlHelper.GetAttributeValue(customElement, System.Xml.Linq.XName.Get(_pcea_showLastNMessage.PropertyName)), out nValue);
            // Only the lower bound is applied: a missing or unparsable attribute gives 0, which is
            // raised to 10, while 50 is kept as 50.
            nValue = (nValue < this.ShowLastNMessageMin) ? this.ShowLastNMessageMin : nValue;
            this.ShowLastNMessage = nValue;

            // Same order as LoadFromRegistry: the list is built from the just-read CurrLanguage,
            // then the selection is applied.
            this.LoadLanguages();

            ChangeLanguage();
        }

        public override void Save(System.Xml.Linq.XElement customElement)
        {
            if (customElement == null)
            {
                return;
            }

            // The element must not already carry these attributes, because XElement.Add throws on
            // a duplicate attribute name.
            customElement.Add(new System.Xml.Linq.XAttribute(System.Xml.Linq.XName.Get(_pcea_logFileFolder.PropertyName), this.LogFileFolder));
            customElement.Add(new System.Xml.Linq.XAttribute(System.Xml.Linq.XName.Get(_pcea_selectedLanguage.PropertyName), this.CurrLanguage));
            customElement.Add(new System.Xml.Linq.XAttribute(System.Xml.Linq.XName.Get(_pcea_removeSmsOnDisconnect.PropertyName), this.RemoveSmsOnDisconnect));
            customElement.Add(new System.Xml.Linq.XAttribute(System.Xml.Linq.XName.Get(_pcea_showLastNMessage.PropertyName), this.ShowLastNMessage));
        }
        #endregion

        private void SetLanguage(string langName)
        {
            foreach (CultureInfo info in LocalizeDictionary.Instance.DefaultProvider.AvailableCultures)
            {
                // Matches a LanguageModel.Name against each culture's NativeName, ignoring case;
                // with no match, nothing changes and no event is raised.
                if (string.Compare(info.NativeName, langName, true) == 0)
                {
                    // CurrLanguage is set before the event, so handlers that save the settings
                    // write the new code.
                    CurrLanguage = info.TwoLetterISOLanguageName;
                    LocalizeDictionary.Instance.Culture = info;
                    Thread.CurrentThread.CurrentUICulture = info;
                    OnLanguageChanged();
                    return;
                }
            }
        }

        public object Clone()
        {
            // The initializer runs after the constructor, so the constructor's ShowLastNMessage of
            // 10 is overwritten by the copied value.
            ProgramSettingsModel clonedModel = new ProgramSettingsModel()
            {
                CurrLanguage = this.CurrLanguage,
                LogFileFolder = this.LogFileFolder,
                RemoveSmsOnDisconnect = this.RemoveSmsOnDisconnect,
                ShowLastNMessage = this.ShowLastNMessage
            };
            // Builds a separate language list for the copy, but it also resets the shared engine
            // culture and thread UI culture, as LoadLanguages does; LanguageChanged subscribers
            // are not carried over.
            clonedModel.LoadLanguages();
            return clonedModel;
        }
    }
}
