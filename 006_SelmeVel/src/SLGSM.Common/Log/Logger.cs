using GsmComm.GsmCommunication;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace SLGSM.Common.Log
{
    /// <summary>
    /// Журнал программы: строки с временем в текущий файл журнала и в Trace
    /// </summary>
    public class Logger
    {
        private readonly object _lock = new object();

        /// <summary>
        /// Текущий файл журнала
        /// </summary>
        private string _fileName;

        /// <summary>
        /// Создать новый файл журнала; дальнейшие записи идут в него
        /// </summary>
        public void CreateNewLogFile(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            lock (_lock)
            {
                File.WriteAllText(path, String.Empty, Encoding.UTF8);
                _fileName = path;
            }
        }

        /// <summary>
        /// Запись текста
        /// </summary>
        public void LogText(string text)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + text;
            Trace.WriteLine(line);
            lock (_lock)
            {
                if (_fileName != null)
                {
                    File.AppendAllText(_fileName, line + Environment.NewLine, Encoding.UTF8);
                }
            }
        }

        /// <summary>
        /// Запись принятого СМС
        /// </summary>
        public void LogMessage(DecodedShortMessage message)
        {
            LogText(String.Format("SMS {0}: {1}", message.Data.GetTimestamp().ToDateTime(), message.Data.UserDataText));
        }

        /// <summary>
        /// Запись исключения
        /// </summary>
        /// <param name="context">Где произошло (может быть null)</param>
        /// <param name="bStackTrace">Записать стек вызовов</param>
        public void LogException(Exception exc, string context, bool bStackTrace)
        {
            LogText(String.Format("Error{0}: {1}{2}", String.IsNullOrEmpty(context) ? String.Empty : " in " + context,
                exc.Message, bStackTrace ? Environment.NewLine + exc.StackTrace : String.Empty));
        }

        /// <summary>
        /// Запись исключения с сообщением
        /// </summary>
        public void LogException(Exception exc, bool bStackTrace, string message)
        {
            LogText(String.Format("{0} {1}{2}", message, exc.Message, bStackTrace ? Environment.NewLine + exc.StackTrace : String.Empty));
        }
    }

    /// <summary>
    /// Общий журнал программы
    /// </summary>
    public static class LogManager
    {
        public static Logger Logger { get; } = new Logger();
    }
}
