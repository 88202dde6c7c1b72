/*
 * Starts and arranges several desktop Skype windows side by side. It reads window width or height
 * from Skype's settings.json under the roaming application data folder. Run starts the default
 * profile first, then numbered secondary profiles. Before starting one, it reuses a running
 * process whose command line arguments match exactly. Each window is then shown, resized and moved
 * one width further right.
 */
using FDExtSrvd;
using Forward4Skype.Properties;
using System;
using System.IO;
using System.Windows.Forms;

namespace Forward4Skype
{
    static class SkypesRunner
    {
        const string defProfileFormat = "profile{0}";
        const string paramsFomat = "--secondary --datapath \"{0}\"";
        const string SkypeStr = "Skype";
        const string SkypeExeStr = "Skype.exe";
        const string SkypeLocalPath = @"Microsoft\Skype for Desktop";

        public const int StartLocationY = 10;
        public const int StartLocationX = 10;

        /// <summary>
        /// Returns the saved main window height, or 500 if the file is missing, unreadable or lacks
        /// the key.
        /// </summary>
        public static int GetSkypeHeight()
        {
            try
            {
                string skypePath2loc = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), SkypeLocalPath);
                string skypeSettingsJson = Path.Combine(skypePath2loc, "settings.json");
                var jObj = Serializer.DeserializeJObject(skypeSettingsJson);
                return jObj[@"main-window.position"][@"height"].ToObject<int>();
            }
            catch
            {
                return 500;
            }
        }

        public static void Run()
        {
            try
            {
                // Nothing starts when the count is zero or below, or when starting is turned off.
                if(Settings.Default.SkypesCount <= 0 || Settings.Default.StartSkypes is false)
                {
                    return;
                }
                string skypeExePath = Path.Combine(Environment.GetEnvironmentVariable("ProgramFiles(x86)") ?? Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), SkypeLocalPath, SkypeExeStr);
                string skypePath2loc = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), SkypeLocalPath);
                int Location_Y = StartLocationY;
                int Location_X = StartLocationX;
                // Kept at 20 if settings.json cannot be read, which would pack the windows
                // closely.
                int Skype_Width = 20;
                try
                {
                    string skypeSettingsJson = Path.Combine(skypePath2loc, "settings.json");
                    var jObj = Serializer.DeserializeJObject(skypeSettingsJson);
                    Skype_Width = jObj[@"main-window.position"][@"width"].ToObject<int>();
                }
                catch
                {
                }
                // Keyed by the trimmed arguments of Skype processes whose executable path matches,
                // compared without case.
                var skypes = WindowHelper.GetRunningProcess(SkypeStr, skypeExePath);
                int runCount = Settings.Default.SkypesCount;
                System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo(skypeExePath)
                                            {
                                                UseShellExecute = false,
                                                Arguments = string.Empty
                                            };
                for(int i = 0; i < runCount; i++)
                {
                    // Instance 0 uses empty arguments, the default profile. Instance 1 gets
                    // --secondary --datapath pointing at profile1 under the Skype data folder, and
                    // so on.
                    if(i != 0)
                    {
                        psi.Arguments = string.Format(paramsFomat, Path.Combine(skypePath2loc, string.Format(defProfileFormat, i)));
                    }
                    System.Diagnostics.Process proc = null;
                    if(!skypes.ContainsKey(psi.Arguments))
                    {
                        proc = System.Diagnostics.Process.Start(psi);
                    }
                    else
                    {
                        proc = skypes[psi.Arguments];
                        // A matching process with no main window is killed and started again;
                        // errors from Kill are ignored.
                        if(proc.MainWindowHandle == IntPtr.Zero)
                        {
                            try
                            {
                                proc.Kill();
                            }
                            catch
                            {
                            }
                            proc = System.Diagnostics.Process.Start(psi);
                        }
                    }
                    // The height is fixed at 200. With width 300 the windows go to X = 10, 310 and
                    // 610 at Y = 10, and Restore waits up to 2500 polls of 2 ms for each window.
                    proc.Restore(Location_X, Location_Y, Skype_Width, 200, 5000);
                    Location_X += Skype_Width;
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show($"Skype startup error:\r\n{ex.Message}");
            }
        }
    }
}
