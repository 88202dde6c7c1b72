using GsmComm.PduConverter;
using SLGSM.Common.ViewModels.Base;
using System;
using System.ComponentModel;
using System.Xml.Linq;

namespace SelmeVel.Models
{
    /// <summary>
    /// Модель СМС
    /// </summary>
    internal class SMSModel : ViewModelBase
    {
        /// <summary>
        /// Дата/Время приема СМС
        /// </summary>
        public static readonly PropertyChangedEventArgs _pcea_recvTime = new PropertyChangedEventArgs(nameof(RecvTime));
        /// <summary>
        /// Текст СМС
        /// </summary>
        public static readonly PropertyChangedEventArgs _pcea_text = new PropertyChangedEventArgs(nameof(Text));


        /// <summary>
        /// Дата/время приема СМС
        /// </summary>
        private DateTime _recvTime;
        /// <summary>
        /// Текст СМС
        /// </summary>
        private string _text;

        /// <summary>
        /// Дата/Время приема СМС
        /// </summary>
        public DateTime RecvTime
        {
            get
            {
                return _recvTime;
            }
            set
            {
                if (_recvTime != value)
                {
                    _recvTime = value;
                    //
                    OnPropertyChanged(_pcea_recvTime);
                }
            }
        }

        /// <summary>
        /// Текст СМС
        /// </summary>
        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                if (_text != value)
                {
                    _text = value;
                    //
                    OnPropertyChanged(_pcea_text);
                }
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public SMSModel(SmsPdu sms)
        {
            // A null message is rejected here, before any timestamp or text is read.
            if (sms == null)
            {
                throw new ArgumentNullException(nameof(sms));
            }
            DateTime obj = sms.GetTimestamp().ToDateTime();
            // The modem's timestamp carries its own zone offset; pairing the two lets
            // LocalDateTime convert it to this machine's zone. For example, 12:00 at +03:00 reads
            // as 10:00 on a UTC+1 machine.
            DateTimeOffset timeOffset = new DateTimeOffset(obj, sms.GetTimestamp().TimeZoneOffsetSpan);
            RecvTime = timeOffset.LocalDateTime;
            // This holds the decoded user data text as GSMComm gives it, without further
            // processing.
            Text = sms.UserDataText;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public SMSModel()
        { }

        /// <summary>
        /// Проверка значений
        /// </summary>
        public override void ValidateProperties()
        {
        }

        /// <summary>
        /// Загрузка с XML
        /// </summary>
        public override void Load(XElement customElement)
        {
        }

        /// <summary>
        /// Сохранение в XML
        /// </summary>
        public override void Save(XElement customElement)
        {
        }
    }
}
