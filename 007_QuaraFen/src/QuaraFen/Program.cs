/*
 * Runs the application as a single instance in a language taken from a registry setting. A named
 * mutex detects an earlier instance; if one exists, its window is restored or brought forward and
 * this process returns at once. Otherwise the culture is set, the main form receives the first
 * argument when it names an existing file, and an exception escaping startup is shown in a message
 * box.
 */
using System;
using System.Windows.Forms;
using System.Globalization;
using System.Diagnostics;
using System.Threading;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Linq;

namespace QuaraFen
{
	static class Program
	{
		private const int SW_RESTORE = 9;

		/// <summary>
		/// Kept in a static field so the mutex stays referenced for the whole run.
		/// </summary>
		private static Mutex mutex;

		[DllImport("User32.dll")]
		private static extern bool SetForegroundWindow(IntPtr hWnd);

		[DllImport("User32.dll")]
		private static extern bool IsIconic(IntPtr hWnd);

		[DllImport("User32.dll")]
		private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

		/// <summary>
		/// Активирует найденный экземпляр приложения
		/// </summary>
		/// <returns>Возвращает FALSE, если текующий экземпляр приложения запущен первым, иначе возвращает TRUE</returns>
		static bool InstanceExists()
		{
			bool created;
			// created is false when another process already owns a mutex with this name.
			mutex = new Mutex(false, "QuaraFen", out created);

			if (!created)
			{
				string processName = Process.GetCurrentProcess().MainModule.ModuleName;
				// Process names are looked up without the extension, so "QuaraFen.exe" becomes
				// "QuaraFen".
				processName = processName.Substring(0, processName.IndexOf(".exe"));

				Process currentProcess = Process.GetCurrentProcess();	// Текущий процесс

				foreach (Process p in Process.GetProcessesByName(processName))
				{
					// Comparing full module paths skips this process and same-named programs from
					// other folders.
					if ((p.Id != currentProcess.Id) && (p.MainModule.FileName == currentProcess.MainModule.FileName))
					{
						// A minimized window is restored with SW_RESTORE; otherwise it is only
						// brought to the foreground.
						if (IsIconic(p.MainWindowHandle))
						{
							ShowWindow(p.MainWindowHandle, SW_RESTORE);
						}
						else
						{
							SetForegroundWindow(p.MainWindowHandle);
						}

						break;
					}
				}

				return true;
			}
			return false;
		}

		/// <summary>
		/// Устанавливает язык приложения по значению Легокации игрока ReplayMachine
		/// </summary>
		private static void SetLocale()
        {
            RegistryKey regAuthor = Registry.CurrentUser.OpenSubKey(@"Software\BelnoTia\ReplayMachine\Settings", false);

            if (regAuthor == null || !regAuthor.GetValueNames().Contains("Locale"))
            {
                Application.CurrentCulture = (CultureInfo)CultureInfo.CurrentUICulture.Clone();				
            }
            else
            {
                int locale = (int)regAuthor.GetValue("Locale", CultureInfo.CurrentUICulture.LCID);
                // Any stored value other than 1049 maps to 1033, so 1031 becomes 1033.
                locale = (locale == 1049) ? 1049 : 1033;            // 1033 - en-US, 1049 - ru-RU				
                Application.CurrentCulture = new CultureInfo(locale);
            }
            // Application.CurrentCulture sets the thread culture, so copying it here makes
            // resources load in the same language.
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;

            if (regAuthor != null)
                regAuthor.Close();
        }

		
		/// <summary>
		/// Главная точка входа для приложения.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			if (InstanceExists())
				return;

			try
			{
				Application.EnableVisualStyles();
				Application.SetCompatibleTextRenderingDefault(false);

				bool restart;	// Перезапустить приложение после смены языка
				do
				{
					SetLocale();

					using (MainForm form = new MainForm())
					{
						if (args.Length > 0 && File.Exists(args[0]))
						{
							form.Argument = args[0];
						}
						Application.Run(form);
						restart = false;
					}

				}
				while (restart);

			     
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}
	}
}
