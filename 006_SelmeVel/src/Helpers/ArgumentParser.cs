using System;
using System.Windows;

namespace SelmeVel.Helpers
{
    /// <summary>
    /// Класс, который парсит аргументы
    /// </summary>
    internal class ArgumentParser
    {
        /// <summary>
        /// Парсинг аргументов
        /// </summary>
        public static void Parse(string[] args, out int instanceNumber, out string configFileName)
        {
            // задаём инстанс по умолчанию
            instanceNumber = 1;
            //
            #region Инстанс
            // инстанс может задаваться первым аргументом (если это число с префиксом '#')
            if ((args.Length > 0) && (args[0].Length > 0))
            {
                // Only an argument starting with '#' is taken as an instance number; "#3" gives 3.
                if (args[0][0] == '#')
                {
                    int instNum = -1;
                    // If the rest is not an integer, the default of 1 stays; "#x" still gives 1.
                    if (Int32.TryParse(args[0].Substring(1), out instNum))
                    {
                        instanceNumber = instNum;
                    }
                }
            }
            #endregion
            //
            #region Файл конфигурации
            // файл конфигурации задаётся вторым аргументом
            //
            configFileName = String.Empty;
            // The config file is always the second argument, even when the first is not an
            // instance number.
            if (args.Length > 1)
            {
                // Surrounding double quotes are removed so a quoted path with spaces still works.
                configFileName = args[1].Trim('"');
            }
            #endregion
        }
    }
}
