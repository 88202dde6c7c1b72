using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace SLIniEditorUI_NET
{
    static class Program
    {
        /// <summary>
        /// The UI language chosen in the settings; its value is the LCID handed to the editors.
        /// </summary>
        public static UILanguage currentLanguage = UILanguage.English;

        [STAThread]
        static void Main()
        {
            // Help > Language stores 1033 or 1049; anything else keeps English.
            if (Properties.Settings.Default.Language == (int)UILanguage.Russian)
                currentLanguage = UILanguage.Russian;

            var culture = new CultureInfo((int)currentLanguage);
            Thread.CurrentThread.CurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
