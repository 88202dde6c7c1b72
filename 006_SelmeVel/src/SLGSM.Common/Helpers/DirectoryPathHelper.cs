using System;
using System.IO;

namespace SLGSM.Common.Helpers
{
    /// <summary>
    /// Папки программы
    /// </summary>
    public static class DirectoryPathHelper
    {
        /// <summary>
        /// Папка для данных по умолчанию (создаётся при необходимости)
        /// </summary>
        public static string GetDirectoryForData()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BelnoTia", "SelmeVel");
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
