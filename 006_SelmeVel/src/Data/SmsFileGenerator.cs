using SelmeVel.Models;
using System;
using System.IO;
using System.Text;

namespace SelmeVel.Data
{
    /// <summary>
    /// Запись СМС в файлы: один текстовый файл на СМС, с именем по времени приёма
    /// </summary>
    internal class SmsFileGenerator
    {
        /// <summary>
        /// Записать СМС в папку, например "SMS_20260314_090530.txt" (при совпадении имени "..._1.txt")
        /// </summary>
        public void GenerateFile(string folder, SMSModel sms)
        {
            Directory.CreateDirectory(folder);
            string name = "SMS_" + sms.RecvTime.ToString("yyyyMMdd_HHmmss");
            string path = Path.Combine(folder, name + ".txt");
            for (int i = 1; File.Exists(path); i++)
            {
                path = Path.Combine(folder, String.Format("{0}_{1}.txt", name, i));
            }
            File.WriteAllText(path, sms.Text, Encoding.UTF8);
        }
    }
}
