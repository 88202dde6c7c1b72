/*
 * Monitors one GSM device for incoming SMS. Connection settings are validated and mirrored into a
 * PhoneModel, and the base class's background thread calls WorkingFunc about every 500 ms. Once
 * the refresh interval has passed, WorkingFunc reads all messages from the phone. It queues each
 * message onto the dispatcher captured at construction, so the newest appears first in SmsModels,
 * and writes it to the SMS folder through SmsFileGenerator. The constructor sets neither
 * ProgramSettings nor SmsFileGenerator, so both must be assigned before they are used.
 */
using GsmComm.GsmCommunication;
using GsmComm.PduConverter;
using SLGSM.Common.Helpers;
using SLGSM.Common.Models;
using SelmeVel.Localization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Windows.Threading;
using static SLGSM.Common.Helpers.ValidationHelper;

namespace SelmeVel.Models
{
    /// <summary>
    /// Модель монитоинга SMS с одного устройства
    /// </summary>
    internal partial class SingleSmsMonitoringModel : Base.SmsMonitoringModelBase
    {
        /// <summary>
        /// Событие изменения номера телефона
        /// </summary>
        private static readonly PropertyChangedEventArgs _pcea_phoneNumber = new PropertyChangedEventArgs(nameof(PhoneNumber));
        /// <summary>
        /// Событие изменения названия порта
        /// </summary>
        private static readonly PropertyChangedEventArgs _pcea_comPortName = new PropertyChangedEventArgs(nameof(ComPortName));
        /// <summary>
        /// Событие изменения скорости порта
        /// </summary>
        private static readonly PropertyChangedEventArgs _pcea_comPortBaudRate = new PropertyChangedEventArgs(nameof(ComPortBaudRate));

        /// <summary>
        /// Время для переподключения
        /// </summary>
        private static readonly TimeSpan ReconnectTimeout = new TimeSpan(0, 0, 10);

        /// <summary>
        /// Номер телефона
        /// </summary>
        private string _phoneNumber = String.Empty;
        /// <summary>
        /// Название порта
        /// </summary>
        private string _comPortName = String.Empty;
        /// <summary>
        /// Скорость порта
        /// </summary>
        private int _comPortBaudRate = PhoneModel.DefaultBaudRate;

        /// <summary>
        /// Список с COM портами
        /// </summary>
        private readonly List<string> _comPorts;
        /// <summary>
        /// Номер телефона
        /// </summary>
        public string PhoneNumber
        {
            get
            {
                return _phoneNumber;
            }
            set
            {
                // Equal values are ignored. Otherwise the value is stored, pushed into PhoneModel,
                // revalidated and only then announced, so listeners see the updated error state.
                if (_phoneNumber != value)
                {
                    _phoneNumber = value;
                    //
                    PhoneModel.PhoneNumber = value;
                    //
                    ValidatePhoneNumber();
                    OnPropertyChanged(_pcea_phoneNumber);
                }
            }
        }

        /// <summary>
        /// Название порта
        /// </summary>
        public string ComPortName
        {
            get
            {
                return _comPortName;
            }
            set
            {
                // Same sequence as PhoneNumber: store, mirror into PhoneModel, check for
                // non-empty, then notify.
                if (_comPortName != value)
                {
                    _comPortName = value;
                    //
                    PhoneModel.ComPortName = value;

                    //
                    ValidateComPortName();
                    OnPropertyChanged(_pcea_comPortName);
                }
            }
        }

        /// <summary>
        /// Скорость порта
        /// </summary>
        public int ComPortBaudRate
        {
            get
            {
                return _comPortBaudRate;
            }
            set
            {
                if (_comPortBaudRate != value)
                {
                    _comPortBaudRate = value;
                    //
                    PhoneModel.ComPortBaudRate = value;

                    //
                    ValidateComPortBaudRate();
                    OnPropertyChanged(_pcea_comPortBaudRate);
                }
            }
        }

        /// <summary>
        /// Список с COM портами
        /// </summary>
        public List<string> ComPorts { get { return _comPorts; } }

        /// <summary>
        /// Список скоростей порта
        /// </summary>
        public List<int> BaudRates { get { return ComPortBaudRates.ToList(); } }


        /// <summary>
        /// Модели СМС
        /// </summary>
        private ObservableCollection<SMSModel> _smsModels = new ObservableCollection<SMSModel>();

        /// <summary>
        /// Модели СМС
        /// </summary>
        public ObservableCollection<SMSModel> SmsModels
        {
            get
            {
                return _smsModels;
            }
            // This setter exists for Clone, which gives the clone this same collection instance.
            private set
            {
                _smsModels = value;
            }
        }

        /// <summary>
        /// Максимальное количество цифер в номере телефона
        /// </summary>
        public int PhoneNumberMaxLength
        {
            get
            {
                return 20;
            }
        }

        /// <summary>
        /// Модель телефона
        /// </summary>
        public PhoneModel PhoneModel
        {
            // Values reach the phone model only through the three setters above. Assigning a new
            // PhoneModel does not carry the current number, port or baud rate into it.
            get;
            set;
        }

        /// <summary>
        /// Проверка номера Num
        /// </summary>
        private void ValidatePhoneNumber()
        {
            // Errors for this property are cleared first, and at most one is added; the empty
            // check takes precedence over the PhoneNumberPattern regex. Valid reflects errors
            // across all properties, not only this one.
            ClearErrors(_pcea_phoneNumber.PropertyName);
            //
            if (String.IsNullOrWhiteSpace(_phoneNumber))
            {
                AddError(_pcea_phoneNumber.PropertyName, Localization.Helper.ResolveString("Validation_Err_PhoneNumber_Empty"));
            }
            else if (!System.Text.RegularExpressions.Regex.IsMatch(_phoneNumber, PhoneNumberPattern))
            {
                AddError(_pcea_phoneNumber.PropertyName, Localization.Helper.ResolveString("Validation_Err_PhoneNumber_WrongFormat"));
            }
            //
            Valid = !HasErrors;
        }

        /// <summary>
        /// Проверка названия порта
        /// </summary>
        private void ValidateComPortName()
        {
            ClearErrors(_pcea_comPortName.PropertyName);
            //
            if (String.IsNullOrWhiteSpace(_comPortName))
            {
                AddError(_pcea_comPortName.PropertyName, Localization.Helper.ResolveString("Validation_Err_ComPortName_Empty"));
            }
            //
            Valid = !HasErrors;
        }

        /// <summary>
        /// Проверка скорости порта
        /// </summary>
        private void ValidateComPortBaudRate()
        {
            ClearErrors(_pcea_comPortBaudRate.PropertyName);
            //
            if (!ValidateBaudRate(_comPortBaudRate))
            {
                AddError(_pcea_comPortBaudRate.PropertyName, Localization.Helper.ResolveString("Validation_Err_ComPortBaudRate_WrongNumber"));
            }
            //
            Valid = !HasErrors;
        }

        /// <summary>
        /// Dispatcher для таймера
        /// </summary>
        public Dispatcher Disp
        {
            get; private set;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public SingleSmsMonitoringModel(SLGSM.Common.Log.Logger logger)
            : base(logger)
        {
            // CurrentDispatcher belongs to whichever thread runs the constructor. WorkingFunc
            // posts SmsModels changes to it, so build the model on the UI thread that shows the
            // list.
            Disp = Dispatcher.CurrentDispatcher;
            // The title is resolved only once, here. OnLanguageChanged is empty, so the title
            // keeps the language that was active at construction.
            Title = SelmeVel.Localization.Helper.ResolveString("Title_SingleSmsMonitoringModel");
            // A snapshot taken at construction; Distinct drops any port name reported more than
            // once.
            _comPorts = SerialPort.GetPortNames().Distinct().ToList();
            // PhoneModel is created before any setter can run, because the setters write through
            // to it. The base constructor has already set RefreshTimeout to 1 by this point.
            PhoneModel = new PhoneModel();
            //
            ValidateProperties();
        }

        /// <summary>
        /// Закрытие
        /// </summary>
        public void Disconnect()
        {
            // Copies the removal option from ProgramSettings just before disconnecting, so
            // ProgramSettings must be assigned first.
            PhoneModel.RemoveSmsOnDisconnect = ProgramSettings.RemoveSmsOnDisconnect;
            PhoneModel.Disconnect();
        }

        /// <summary>
        /// Проверка количества сообщений
        /// </summary>
        private void CheckSmsModelsCount()
        {
            //
            if (SmsModels.Count > ProgramSettings.ShowLastNMessage)
            {
                // New messages are inserted at index 0, so the last item is the oldest. Only one
                // item is removed per call. With a limit of 3 and 3 items, an insert makes 4 and
                // trims back to 3. If the limit drops from 10 to 3, the list shrinks by one per
                // new message.
                SmsModels.RemoveAt(SmsModels.Count - 1);
            }

        }

        /// <summary>
        /// Проверка значений
        /// </summary>
        public override void ValidateProperties()
        {
            ValidatePhoneNumber();
            ValidateComPortName();
            ValidateComPortBaudRate();
            //
            base.ValidateProperties();
        }

        /// <summary>
        /// Уведомление о смене языка
        /// </summary>
        public override void OnLanguageChanged()
        {
        }

        /// <summary>
        /// Запуск
        /// </summary>
        internal override void OnStart()
        {
        }

        /// <summary>
        /// Остановка
        /// </summary>
        internal override void OnStop()
        {
        }

        /// <summary>
        /// Внутренняя остановка
        /// </summary>
        internal override void OnStopInternal()
        {
        }

        /// <summary>
        /// Рабочая функция потока: чтение СМС с устройства
        /// </summary>
        internal override void WorkingFunc()
        {
            // Exceptions are caught here so they never reach the base thread loop, which would
            // stop monitoring. LastRefreshTime is then left unchanged, so the next 500 ms tick
            // retries.
            try
            {
                // LastRefreshTime starts at DateTime's default, so the first tick reads
                // immediately. Example: RefreshTimeout 5 gives a 5 s span checked every 500 ms, so
                // reads happen roughly every 5 to 5.5 s after the previous read ends.
                if (DateTime.Now - LastRefreshTime > RefreshTimeoutTS)
                {
                    // Null means there is nothing to process; the refresh time is still advanced.
                    List<DecodedShortMessage> messages = PhoneModel.GetAllMessages();
                    if (messages != null)
                    {
                        foreach (DecodedShortMessage message in messages)
                        {
                            // The PDU, including its timestamp converted to local time, is
                            // processed on this worker thread before anything touches the UI.
                            SMSModel smsModel = new SMSModel(message.Data);
                            // BeginInvoke only queues the update and does not wait for it to run.
                            Disp.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                SmsModels.Insert(0, smsModel);
                                CheckSmsModelsCount();
                            }));
                            //
                            try
                            {
                                // A failure for one message is logged under "GenerateFile" and the
                                // loop moves on to the next message. That message still appears in
                                // the list, because its display update was already queued.
                                // LogMessage runs only after the file is generated.
                                SmsFileGenerator.GenerateFile(SmsFileFolder, smsModel);
                                Logger.LogMessage(message);
                            }
                            catch (Exception exc)
                            {
                                Logger.LogException(exc, "GenerateFile", true);
                            }
                        }
                    }
                    //
                    LastRefreshTime = DateTime.Now;
                }
            }
            catch (Exception exc)
            {
                Logger.LogException(exc, null, false);
            }
        }

        /// <summary>
        /// Клонирование
        /// </summary>
        public override object Clone()
        {
            // The clone gets its own dispatcher, PhoneModel and fresh port list from the
            // constructor. Settings are copied through the setters, which revalidate them and push
            // them into the new PhoneModel. ProgramSettings is not copied, and SmsModels is shared
            // with this model rather than duplicated.
            SingleSmsMonitoringModel model = new SingleSmsMonitoringModel(Logger)
            {
                SmsFileFolder = SmsFileFolder,
                RefreshTimeout = RefreshTimeout,
                SmsFileGenerator = SmsFileGenerator,
                PhoneNumber = PhoneNumber,
                ComPortName = ComPortName,
                ComPortBaudRate = ComPortBaudRate,
                SmsModels = SmsModels
            };
            //
            model.ValidateProperties();
            return model;
        }
    }
}
