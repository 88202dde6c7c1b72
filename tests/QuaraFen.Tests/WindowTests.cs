/*
 * Drives the program's windows through reflection. Private handlers are invoked directly, private
 * controls are read with Field, and resource strings are fetched with Res so that message box
 * captions can be compared. Answering runs an action while a 100 ms WinForms timer closes each
 * message box and records its caption. On ticks with no box open, it passes every open form to a
 * callback, which the first test uses to read the clip list and then close MainForm. Each test
 * gets a fresh temp folder, and the constructor empties the settings key so that tool paths saved
 * by earlier runs do not leak into the checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using QuaraFen;
using Xunit;

namespace QuaraFen.Tests
{
    /// <summary>
    /// The program's windows, run under Xvfb. Message boxes are answered by closing them
    /// (Cancel), and their captions are recorded. The tool-path settings are put back afterwards.
    /// </summary>
    public class WindowTests : IDisposable
    {
        /// <summary>
        /// Key under HKEY_CURRENT_USER that holds the tool paths. The constructor clears it, and
        /// the unsaved-paths test reads it afterwards to prove nothing was written.
        /// </summary>
        const string SettingsKey = @"Software\BelnoTia\QuaraFen\Settings";
        readonly RegistryGuard registry = new RegistryGuard(SettingsKey);
        /// <summary>
        /// The folder is GUID-named, and xUnit builds a new instance for each test, so no two tests
        /// share files even when run again or side by side.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "QuaraFen.Tests." + Guid.NewGuid().ToString("N"));

        public WindowTests()
        {
            Directory.CreateDirectory(dir);
            // Opened writable, with a null check because the key may not exist yet. Every value is
            // deleted so PrgSettings starts from its defaults, which the saved-paths test relies
            // on when it expects "dvdauthor.exe".
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SettingsKey, true))
                if (key != null)
                    foreach (string name in key.GetValueNames())
                        key.DeleteValue(name);
        }

        public void Dispose()
        {
            // The registry is restored first, so the key is put back even if deleting the folder
            // throws.
            registry.Dispose();
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// A misspelled name makes GetField return null and the call throw NullReferenceException,
        /// and a wrong T throws InvalidCastException; either way the test fails at the lookup
        /// rather than at an assertion.
        /// </summary>
        static T Field<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        static string Res(string name)
        {
            // The Resources class exposes its strings as static non-public properties, so expected
            // captions follow whatever text the program's resources hold instead of being written
            // out here.
            return (string)typeof(MainForm).Assembly.GetType("QuaraFen.Properties.Resources").GetProperty(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        }

        static void Click(object form, string handler)
        {
            // Runs a handler as a click would, but with a null sender and EventArgs.Empty.
            form.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { null, EventArgs.Empty });
        }

        /// <summary>
        /// Runs action; each message box it opens is closed and its caption returned. While no
        /// message box is open, onTick sees the open forms. A timer drives it, so a form is
        /// never closed in the middle of its Load.
        /// </summary>
        static List<string> Answering(Action action, Action<Form> onTick = null)
        {
            var captions = new List<string>();
            // A System.Windows.Forms.Timer ticks on the UI thread, and only while a message loop
            // runs, so boxes get closed from inside the modal loop that the action itself starts.
            // Disposing the timer stops it before the next test.
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // Open forms are copied to an array first, because closing a box removes it
                    // from Application.OpenForms while the loop is still running.
                    Form[] forms = Application.OpenForms.Cast<Form>().ToArray();
                    // Boxes are recognised by their form class name MessageBoxForm rather than by
                    // caption, so any caption can be recorded.
                    Form[] boxes = forms.Where(f => f.GetType().Name == "MessageBoxForm").ToArray();
                    foreach (Form box in boxes)
                    {
                        captions.Add(box.Text);
                        box.Close();
                    }
                    // The callback runs only on ticks that found no box. A form is therefore never
                    // inspected or closed while a box is up: in the first test, the load report is
                    // closed on one tick and MainForm is read on a later one.
                    if (boxes.Length == 0 && onTick != null)
                        foreach (Form f in forms)
                            onTick(f);
                };
                timer.Start();
                // Blocks until the action returns; the timer keeps firing inside whatever message
                // loop the action runs.
                action();
            }
            return captions;
        }

        /// <summary>
        /// Builds a BurnDisk input folder. It holds a dvd.iso of 0x100000 * 2 + 5 = 2,097,157
        /// bytes, counting 0..255 over and over, so a copy that drops the 5 bytes past the second
        /// MiB fails the byte compare. It also holds a dvd/VIDEO_TS folder with one IFO and one
        /// VOB.
        /// </summary>
        string WorkFolder()
        {
            string tmp = Path.Combine(dir, "work");
            Directory.CreateDirectory(Path.Combine(tmp, "dvd", "VIDEO_TS"));
            File.WriteAllBytes(Path.Combine(tmp, "dvd.iso"), Enumerable.Range(0, 0x100000 * 2 + 5).Select(i => (byte)i).ToArray());
            File.WriteAllText(Path.Combine(tmp, "dvd", "VIDEO_TS", "VIDEO_TS.IFO"), "ifo");
            File.WriteAllText(Path.Combine(tmp, "dvd", "VIDEO_TS", "VTS_01_1.VOB"), "vob");
            return tmp;
        }

        [Fact]
        public void StartOpensTheMainWindowWithTheClipsOfTheFileArgument()
        {
            // missing_CAM1.avi is not created, so its line is absent from the expected rows.
            foreach (string f in new[] { "g1_CAM1.avi", "g1_CAM2.avi", "g2_CAM1.avi", "p1_CAM1.avi" })
                File.WriteAllText(Path.Combine(dir, f), "");
            string list = Path.Combine(dir, "clips.txt");
            // Each line is period_time, title and file, separated by tabs. A relative file name is
            // resolved in the list's folder, and an absolute one works too. The two "Goal 1:0"
            // lines at 1_05:12 become one row with both files. The non-clip line and the
            // missing-file line give no row.
            File.WriteAllLines(list, new[] {
                "2_01:30\tGoal 1:1\tg2_CAM1.avi",
                "1_05:12\tGoal 1:0\tg1_CAM2.avi",
                "1_12:01\tPenalty\tp1_CAM1.avi",
                "1_05:12\tGoal 1:0\t" + Path.Combine(dir, "g1_CAM1.avi"),
                "1_07:00\tLost\tmissing_CAM1.avi",
                "not a clip line" });

            string[][] rows = null;
            // Main is static and non-public in Program. Its string[] args is wrapped in an
            // object[] because Invoke takes the argument list.
            MethodInfo main = typeof(MainForm).Assembly.GetType("QuaraFen.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            List<string> boxes = Answering(() => main.Invoke(null, new object[] { new[] { list } }), f =>
            {
                if (f is MainForm)
                {
                    // Each row is read as the texts of its sub-items: period and time, title, and
                    // the files joined with ", ".
                    rows = Field<ListView>(f, "clipList").Items.Cast<ListViewItem>()
                        .Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToArray();
                    f.Close();
                }
            });

            // Loading shows exactly one box, even though two lines were skipped.
            Assert.Equal(new[] { Res("LoadOfClipsList") }, boxes);
            // Rows are ordered by period and time, not by file order, so 2_01:30 comes last. The
            // "1_" prefix is shown as "1 п. ", and files of the same moment keep list order:
            // g1_CAM2 comes before g1_CAM1.
            Assert.Equal(new[] {
                new[] { "1 п. 05:12", "Goal 1:0", "g1_CAM2.avi, g1_CAM1.avi" },
                new[] { "1 п. 12:01", "Penalty", "p1_CAM1.avi" },
                new[] { "2 п. 01:30", "Goal 1:1", "g2_CAM1.avi" } }, rows);
        }

        [Fact]
        public void SavedToolPathsAreReadBackBySettingsAndDvdOutput()
        {
            // The program's assembly is an existing file. With it as the Astroburn path, BurnDisk
            // enables DVD burning, which the last block checks.
            string tool = typeof(MainForm).Assembly.Location;
            using (var settings = new PrgSettings())
            {
                Assert.Equal("dvdauthor.exe", Field<TextBox>(settings, "dvdauthorPath").Text);
                Field<TextBox>(settings, "mkisofsPath").Text = "/usr/bin/genisoimage";
                Field<TextBox>(settings, "astroburnPath").Text = tool;
                settings.Show();
                // Saving raises no message box and leaves DialogResult at OK.
                Assert.Empty(Answering(() => Click(settings, "button1_Click")));
                Assert.Equal(DialogResult.OK, settings.DialogResult);
            }
            // A new PrgSettings reads the values saved above back from the registry.
            using (var settings = new PrgSettings())
            {
                Assert.Equal("/usr/bin/genisoimage", Field<TextBox>(settings, "mkisofsPath").Text);
                Assert.Equal(tool, Field<TextBox>(settings, "astroburnPath").Text);
            }
            // BurnDisk enables and selects burning here, while the test without a saved Astroburn
            // path finds it disabled.
            using (var burn = new BurnDisk(dir))
            {
                burn.Show();
                Assert.True(Field<RadioButton>(burn, "DVDBurn").Enabled);
                Assert.True(Field<RadioButton>(burn, "DVDBurn").Checked);
            }
        }

        [Fact]
        public void UnsavedToolPathsAreAskedAboutAndKeptOnCancel()
        {
            using (var settings = new PrgSettings())
            {
                settings.Show();
                Field<TextBox>(settings, "mplexPath").Text = "/usr/bin/mplex";
                // Setting the private change flag makes Close ask about unsaved paths. That box's
                // caption is the literal "Настройки", not a resource string.
                settings.GetType().GetField("change", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(settings, true);
                Assert.Equal(new[] { "Настройки" }, Answering(settings.Close));
                // Cancel keeps the window open.
                Assert.True(settings.Visible);
            }
            // Cancel saved nothing, so mplexPath has no value under the key.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SettingsKey))
                Assert.Null(key.GetValue("mplexPath"));
        }

        [Fact]
        public void DvdOutputSavesTheIsoAndTheVideoTsFolder()
        {
            string tmp = WorkFolder();
            using (var burn = new BurnDisk(tmp))
            {
                burn.Show();
                // No Astroburn here: burning is off and the ISO is offered, in the default folder.
                Assert.False(Field<RadioButton>(burn, "DVDBurn").Enabled);
                Assert.True(Field<RadioButton>(burn, "SaveISO").Checked);
                Assert.Equal("hockey_dvd.iso", Path.GetFileName(Field<TextBox>(burn, "ISOFile").Text));

                // The out folder does not exist yet, so saving must create it before writing the
                // ISO.
                string iso = Path.Combine(dir, "out", "game.iso");
                Field<TextBox>(burn, "ISOFile").Text = iso;
                // button3_Click copies dvd.iso byte for byte to the chosen path and reports with
                // the DvdSaving caption.
                Assert.Equal(new[] { Res("DvdSaving") }, Answering(() => Click(burn, "button3_Click")));
                Assert.Equal(File.ReadAllBytes(Path.Combine(tmp, "dvd.iso")), File.ReadAllBytes(iso));
                // After saving, the window is enabled again and the ISO field is still shown.
                Assert.True(burn.Enabled);
                Assert.True(Field<TextBox>(burn, "ISOFile").Visible);

                string dvd = Path.Combine(dir, "DVD");
                Directory.CreateDirectory(Path.Combine(dvd, "VIDEO_TS"));
                // This stale file must be gone after saving, so the target VIDEO_TS is replaced
                // rather than merged.
                File.WriteAllText(Path.Combine(dvd, "VIDEO_TS", "OLD.VOB"), "old");
                Field<TextBox>(burn, "DVDPath").Text = dvd;
                Field<RadioButton>(burn, "SaveToFolder").Checked = true;
                Assert.Equal(new[] { Res("DvdSaving") }, Answering(() => Click(burn, "button3_Click")));
                // AUDIO_TS is created even though the source has none. VIDEO_TS ends up with only
                // the two source files, and the VOB keeps its content.
                Assert.True(Directory.Exists(Path.Combine(dvd, "AUDIO_TS")));
                Assert.Equal(new[] { "VIDEO_TS.IFO", "VTS_01_1.VOB" }, Directory.GetFiles(Path.Combine(dvd, "VIDEO_TS")).Select(Path.GetFileName).OrderBy(n => n));
                Assert.Equal("vob", File.ReadAllText(Path.Combine(dvd, "VIDEO_TS", "VTS_01_1.VOB")));
            }
        }

        [Fact]
        public void DvdOutputReportsAnIsoFolderThatCannotBeMade()
        {
            string tmp = WorkFolder();
            // A plain file named "file" makes file/sub impossible to create as a folder.
            File.WriteAllText(Path.Combine(dir, "file"), "");
            using (var burn = new BurnDisk(tmp))
            {
                burn.Show();
                Field<TextBox>(burn, "ISOFile").Text = Path.Combine(dir, "file", "sub", "game.iso");
                // The failure shows the SaveOfFileISO box, the window is enabled again, and no ISO
                // is written.
                Assert.Equal(new[] { Res("SaveOfFileISO") }, Answering(() => Click(burn, "button3_Click")));
                Assert.True(burn.Enabled);
                Assert.False(File.Exists(Path.Combine(dir, "file", "sub", "game.iso")));
            }
        }
    }
}
