// Stand-in for the Skype desktop program (a host program that is not here). It takes the same
// arguments ("--secondary --datapath <folder>"), shows a window, and keeps the window position in
// <data folder>\settings.json under "main-window.position", as the launcher reads it. The data
// folder is %AppData%\Microsoft\Skype for Desktop unless --datapath names another.
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace Skype
{
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Microsoft\Skype for Desktop");
            int i = Array.IndexOf(args, "--datapath");
            if (i >= 0 && i + 1 < args.Length)
            {
                dataPath = args[i + 1];
            }
            Directory.CreateDirectory(dataPath);
            string settingsFile = Path.Combine(dataPath, "settings.json");

            var form = new Form { Text = "Skype - " + Path.GetFileName(dataPath), ClientSize = new Size(320, 480), StartPosition = FormStartPosition.Manual };
            form.Controls.Add(new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Text = "Skype stand-in\r\n" + dataPath });
            EventHandler save = (s, e) => File.WriteAllText(settingsFile, string.Format(CultureInfo.InvariantCulture,
                "{{\"main-window.position\":{{\"x\":{0},\"y\":{1},\"width\":{2},\"height\":{3}}}}}", form.Left, form.Top, form.Width, form.Height));
            form.Shown += save;
            form.ResizeEnd += save;
            form.FormClosed += (s, e) => save(s, e);
            Application.Run(form);
        }
    }
}
