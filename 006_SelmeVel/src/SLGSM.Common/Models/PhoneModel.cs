using GsmComm.GsmCommunication;
using System.Collections.Generic;
using System.Linq;

namespace SLGSM.Common.Models
{
    /// <summary>
    /// GSM модем на COM порту
    /// </summary>
    public class PhoneModel
    {
        /// <summary>
        /// Скорость порта по умолчанию
        /// </summary>
        public const int DefaultBaudRate = 115200;

        /// <summary>
        /// Соединение с модемом
        /// </summary>
        private GsmCommMain _comm;

        /// <summary>
        /// Номер телефона
        /// </summary>
        public string PhoneNumber { get; set; }

        /// <summary>
        /// Название порта
        /// </summary>
        public string ComPortName { get; set; }

        /// <summary>
        /// Скорость порта
        /// </summary>
        public int ComPortBaudRate { get; set; } = DefaultBaudRate;

        /// <summary>
        /// Удалять прочитанные СМС при отключении
        /// </summary>
        public bool RemoveSmsOnDisconnect { get; set; }

        /// <summary>
        /// Новые (непрочитанные) СМС модема; подключается при необходимости
        /// </summary>
        public List<DecodedShortMessage> GetAllMessages()
        {
            if ((_comm == null) || !_comm.IsOpen())
            {
                GsmCommMain comm = new GsmCommMain(ComPortName, ComPortBaudRate);
                comm.Open();
                _comm = comm;
            }
            return _comm.ReadMessages(PhoneMessageStatus.ReceivedUnread, PhoneStorageType.Sim).ToList();
        }

        /// <summary>
        /// Отключение от модема (с удалением прочитанных СМС, если задано)
        /// </summary>
        public void Disconnect()
        {
            if (_comm == null)
            {
                return;
            }
            try
            {
                if (RemoveSmsOnDisconnect && _comm.IsOpen())
                {
                    _comm.DeleteMessages(DeleteScope.Read, PhoneStorageType.Sim);
                }
            }
            finally
            {
                _comm.Close();
                _comm = null;
            }
        }
    }
}
