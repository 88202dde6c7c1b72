using Microsoft.Win32;
using SelmeVel.Localization;
using System.Windows;

namespace SelmeVel.Helpers
{
    /// <summary>
    /// All three keys share the same root, so the two sub-keys sit under RegFolder.
    /// </summary>
    internal class RegistryHelper
    {
        /// <summary>
        /// Папка настроек программы
        /// </summary>
        public static readonly string RegFolder = @"Software\BelnoTia\SelmeVel";
        /// <summary>
        /// Папка данных главного окна
        /// </summary>
        public static readonly string MainViewFolder = @"Software\BelnoTia\SelmeVel\MainView";
        /// <summary>
        /// Папка настроек программы
        /// </summary>
        public static readonly string ProgramSettingsFolder = @"Software\BelnoTia\SelmeVel\ProgramSettings";
    }
}
