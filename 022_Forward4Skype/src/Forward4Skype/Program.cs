/*
 * Keeps the application to a single instance. The first launch takes a named mutex and runs Form1;
 * any later launch finds another process with the same name and brings its window forward.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace Forward4Skype
{
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            // forRun is true only when this call created the mutex. The using block holds it until
            // Form1 closes, so later launches see it as taken.
            using(Mutex mutex = new Mutex(true, "Forward4Skype-{981C4DE1-DE3F-4D4A-8E5D-0620804120F7}", out bool forRun))
            {
                if(forRun)
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new Form1());
                }
                else
                {
                    // попытаться активировать основной процесс приложения
                    foreach(Process process in Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName))
                    {
                        if(process.Id != Process.GetCurrentProcess().Id)
                        {
                            // Zero position and size make Restore skip the move and resize. A 1000
                            // timeout becomes up to 500 polls of 2 ms. Only the first other
                            // process found is activated.
                            process.Restore(0, 0, 0, 0, 1000);
                            return;
                        }
                    }
                }
            }
        }
    }
}
