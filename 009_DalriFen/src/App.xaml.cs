/*
 * Starts the WPF application on a dedicated STA thread, where the App constructor handles the
 * start-up arguments before the common work begins. Any exception that escapes start-up or the
 * message loop is written to a file in the save folder and shown in a message box, and then the
 * process exits.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using Common;
using EvveVex;
using DrateBex;

namespace DalriFen
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App: Application
    {
        public App() 
        {
            // "/restart" to a running copy closes it (Messager), and this start waits to run as it.
            AppInfo.StartMany(true, true, AppInfo.CmdArg(1).EqualsNoCase("/restart"));

            // With "/close" as the first argument, the process ends right after the StartMany
            // call, so CommonWork.Start is not reached.
            if (AppInfo.CmdArg(1).EqualsNoCase("/close"))
                Environment.Exit(0);

            CommonWork.Start();
        }

        static public void Main()
        {
            CoSecurity.Init();
            // WPF user interface code needs a single-threaded apartment thread, and Main waits on
            // Join, so the process lives as long as Main2 runs.
            Thread th = new Thread(Main2);
            th.Name = "MainSTAThread";
            th.SetApartmentState(ApartmentState.STA);
            th.Start();
            th.Join();
        }
        static private void Main2()
        {
            try
            {
                App app = new App();
                app.InitializeComponent();
                app.Run();
            }
            catch (Exception e)
            {
                string errMsg = (string)(SM.New + e.Message + SM.NL + SM.NL + e.StackTrace);
                // The report path is taken from NumberedFile.FreeName, based on Exception.txt in
                // the save folder.
                string path = Common.NumberedFile.FreeName(EvveVex.AppWork.SaveFolder + @"\Exception.txt");
                System.IO.File.WriteAllText(path, errMsg);
                MessageBox.Show(errMsg, "Unhandled exception");
                Environment.Exit(0);
            }
        }
    }
}
