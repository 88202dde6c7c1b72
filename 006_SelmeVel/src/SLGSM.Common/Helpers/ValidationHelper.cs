using System.Collections.Generic;
using System.Linq;

namespace SLGSM.Common.Helpers
{
    /// <summary>
    /// Правила проверки ввода
    /// </summary>
    public static class ValidationHelper
    {
        /// <summary>
        /// Номер телефона: цифры, возможно с '+' в начале
        /// </summary>
        public static readonly string PhoneNumberPattern = @"^\+?[0-9]+$";

        /// <summary>
        /// Скорости COM порта
        /// </summary>
        public static IEnumerable<int> ComPortBaudRates
        {
            get { return new[] { 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200, 230400, 460800, 921600 }; }
        }

        /// <summary>
        /// Проверка скорости порта
        /// </summary>
        public static bool ValidateBaudRate(int baudRate)
        {
            return ComPortBaudRates.Contains(baudRate);
        }
    }
}
