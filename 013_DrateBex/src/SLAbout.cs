using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Common;
using EvveVex;
using DrateBex.ComWrappers;

namespace DrateBex
{
    /// <summary>
    /// The common About dialog of the programs: product, version, description and copyright of the
    /// program's assembly, with an optional button that shows additional information.
    /// </summary>
    public static class SLAbout
    {
        public class AddInfo
        {
            public TransString Button;
            public TransString Caption;
            public TransString Info;
        }

        public static void Show(int iconid = -1, AddInfo addinfo = null)
        {
            // GetEntryAssembly can return null, for example when the code is hosted by a program
            // that is not managed; the assembly holding this code is used then.
            var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            var dlg = new Com_ShowAboutDlg();
            if (dlg.NotifyWasError()) return;
            dlg.SetString.SetAboutDlgTitle(AppInfo.DefaultTitle);
            dlg.SetString.SetProgramName(AppInfo.Product);
            dlg.SetString.SetVersionNum(assembly.GetName().Version.ToString());
            var descr = assembly.GetCustomAttribute<AssemblyDescriptionAttribute>();
            if (descr != null) dlg.SetString.SetProgramDescr(descr.Description);
            var copyright = assembly.GetCustomAttribute<AssemblyCopyrightAttribute>();
            if (copyright != null) dlg.SetString.SetCopyrightStr(copyright.Copyright);
            dlg.SetString.SetCopyrightCompany(AppInfo.Company);
            if (addinfo != null) dlg.AddInfo.SetAddInfo(addinfo.Info, addinfo.Button, addinfo.Caption);
            var owner = WindowHandle.ActiveWindow();
            // Without an active window the owner handle passed is 0. The handle goes to the dialog
            // as a 64-bit number.
            long hwnd = owner != null ? owner.GetHandle().ToInt64() : 0;
            dlg.ShowAboutDlg(hwnd, 0, iconid, 0, Thread.CurrentThread.CurrentUICulture.LCID);
            // Checked again after the dialog call, so a failure of the show itself is reported
            // too.
            dlg.NotifyWasError();
        }
    }

    /// <summary>
    /// Opens a block file (.slblock) in the block editor, the program SLBlockEditor.exe beside this one.
    /// </summary>
    public static class SLBlockEditor
    {
        static TransString mNoEditor = "#Block editor {0} not found";

        public static string EditorPath
        {
            // BaseDirectory is the program's folder, so the editor is looked for beside the
            // executable and not in the working directory.
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SLBlockEditor.exe"); }
        }

        public static void Run(string file)
        {
            if (!File.Exists(EditorPath))
            {
                NotifyWindow.Error(mNoEditor.Format(EditorPath));
                return;
            }
            // The path is quoted so that a file name with spaces stays one argument. With
            // UseShellExecute false, the exe is started directly.
            Process.Start(new ProcessStartInfo(EditorPath, "\"" + file + "\"") { UseShellExecute = false });
        }
    }
}
