/*
 * Exercises the main form and its screen form, the title preview, the sender settings XML, the
 * height read from a settings file, the board device listing and the receiver caption. A static
 * constructor sets environment variables before any test in the class runs, so that no board is
 * listed and saved settings go to temp. Pump runs the WinForms message loop while a test waits for
 * work the forms do later. Tests that change process-wide settings or variables restore them in
 * finally blocks, and parallel runs are off because that state is shared.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using FDExtSrvd;
using Forward4Skype;
using Forward4Skype.Models;
using Forward4Skype.Properties;
using SLTitlePreviewCtrl;
using SLTMTitleRunTime;
using Xunit;

// The board stand-in and the settings are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Forward4Skype.Tests
{
    public class Forward4SkypeTests
    {
        /// <summary>
        /// A static constructor runs once, before the first instance xUnit creates, so these
        /// variables are in place before any form or device list is touched.
        /// </summary>
        static Forward4SkypeTests()
        {
            // A machine without boards (the board stand-in lists one by default): a listing with a
            // board is refused by the licence check, and the form would report it in a message box
            Environment.SetEnvironmentVariable("FDEXTMGR_BOARDS", ";");
            // The form saves its settings on closing: under Mono into XDG_DATA_HOME, kept in temp
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "Forward4SkypeTests-data"));
        }

        /// <summary>
        /// Calls Application.DoEvents until done returns true or the limit passes, so queued UI
        /// work runs on the test's thread. Each round sleeps at least 5 ms, so the default 5000 ms
        /// allows about a thousand rounds at most. A timeout returns silently, and the asserts that
        /// follow are what fail.
        /// </summary>
        private static void Pump(Func<bool> done, int milliseconds = 5000)
        {
            var clock = Stopwatch.StartNew();
            while (!done() && clock.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(5);
            }
        }

        [Fact]
        public void MainFormOpensTheScreenAndStartsItsTitleObjects()
        {
            using (var form = new Form1())
            {
                form.Show();
                ScreenForm screen = null;
                // Form1 opens the screen itself, so the screen is found through
                // Application.OpenForms. The assignment inside the lambda keeps the last form
                // found for the asserts. Waiting on TitleProject also waits until the screen has
                // built its project.
                Pump(() => (screen = Application.OpenForms.OfType<ScreenForm>().FirstOrDefault())?.TitleProject != null);
                Assert.NotNull(screen);
                // Passing true searches nested controls too. Single fails if the name is missing
                // or found twice.
                var preview = (SLTitlePreviewControl)screen.Controls.Find("slTitlePreviewControl1", true).Single();
                Pump(() => preview.Running);

                Assert.True(preview.Running);
                // The object count depends on the SkypesCount setting in effect:
                // TitleProjectPicksTheTemplateBySkypeCount shows that five gives six.
                Assert.Equal(2, screen.TitleProject.TObjects.Count);
                // Each index from 0 to NumObjects - 1 is checked, so every runtime the manager
                // reports must be playing, not only the first.
                Assert.All(Enumerable.Range(0, screen.TitleProject.TitleMgr.NumObjects),
                    i => Assert.Equal(SLTMRunTimeStatus.SLTM_ITitleRTime4_Playing, ((ISLTMTitleRunTime4)screen.TitleProject.TitleMgr.GetRunTimeInterface(i)).Status));
                form.Close();
            }
        }

        [Fact]
        public void SkypeHeightComesFromItsSettingsFile()
        {
            string config = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string old = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            try
            {
                // With XDG_CONFIG_HOME pointing at a folder that doesn't exist yet, no settings
                // file is found and the default of 500 comes back.
                Assert.Equal(500, SkypesRunner.GetSkypeHeight());

                // Under Mono, ApplicationData resolves from XDG_CONFIG_HOME, so this folder lands
                // inside the temporary config folder that finally deletes.
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Microsoft\Skype for Desktop");
                Directory.CreateDirectory(folder);
                // Only the height of main-window.position is expected back, so the result is 610
                // and not the width of 400.
                File.WriteAllText(Path.Combine(folder, "settings.json"), "{\"main-window.position\":{\"x\":10,\"y\":10,\"width\":400,\"height\":610}}");
                Assert.Equal(610, SkypesRunner.GetSkypeHeight());
            }
            finally
            {
                // The variable is restored before the folder is deleted, so later tests don't see
                // a path that no longer exists.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", old);
                Directory.Delete(config, true);
            }
        }

        [Fact]
        public void SenderSettingsRoundTripAsXml()
        {
            // With no boards listed, the cached capture list holds a single entry.
            // BoardDeviceListIsRefusedWithoutALicence asserts the same.
            var input = FDExtObjectsEnumerator.FDCaptureDevices[0];
            var saved = new List<NDISender> { new NDISender { NdiName = "Studio A", NdiGroup = "news", Alpha = "key", Source = input } };

            string xml = Form1.ToXml(saved);
            var read = Form1.FromXml<List<NDISender>>(xml).Single();

            // The source is written as its full name in an FDFullName element, not as its own
            // fields.
            Assert.Contains("<FDFullName>None</FDFullName>", xml);
            // NdiSession was never set, yet it reads back as an empty string, not null.
            Assert.Equal(new[] { "Studio A", "news", "key", "" }, new[] { read.NdiName, read.NdiGroup, read.Alpha, read.NdiSession });
            // The source comes back as the same cached device instance, not as a copy built from
            // the XML.
            Assert.Same(input, read.Source);
        }

        [Fact]
        public void TitleProjectPicksTheTemplateBySkypeCount()
        {
            using (var form = new Form())
            using (var preview = new SLTitlePreviewControl())
            {
                form.Controls.Add(preview);
                form.Show();
                // SkypesCount is process-wide, so its value is kept here and put back in finally
                // for the tests that follow.
                int count = Settings.Default.SkypesCount;
                Settings.Default.SkypesCount = 5;
                try
                {
                    using (var project = new TitleProject(preview))
                    {
                        project.InitializeTitleProject();
                        Pump(() => preview.Running);

                        // With the count at five, the chosen template has six title objects.
                        Assert.Equal(6, project.TObjects.Count);
                        Assert.Equal(new Size(1920, 1080), preview.ScreenSize);
                        // A project built from a template has no file name.
                        Assert.Null(project.ProjectFileName);
                        Assert.Same(preview.GetTitleEngine(), ((SLTitleProjectMgr)project.TitleMgr).TitleEngine);
                        // The manager uses the preview's own engine and the guard event name from
                        // DrateBex.
                        Assert.Equal(DrateBex.GuardEvent.Name, ((SLTitleProjectMgr)project.TitleMgr).GuardEventName);
                    }
                }
                finally
                {
                    Settings.Default.SkypesCount = count;
                }
            }
        }

        [Fact]
        public void PreviewRendersFramesThroughTheTargetIntoItsFifo()
        {
            using (var form = new Form())
            using (var preview = new SLTitlePreviewControl())
            {
                form.Controls.Add(preview);
                form.Show();
                var frames = new List<SLTitlePreviewControl.FramesChangedArgs>();
                preview.FramesChangedEvent += (s, e) => { lock (frames) frames.Add(e); };

                // A small 64x36 target at 25 fps is set up before Running is turned on.
                // InitTargetRefusesSizesAndRatesOutOfRange shows the limits.
                preview.InitTarget(64, 36, 25, FieldOrder.Progressive);
                preview.Running = true;
                // The handler and this check share the list under one lock, since the event may be
                // raised off the test's thread.
                Pump(() => { lock (frames) return frames.Count >= 5; });
                preview.Running = false;

                SLTitlePreviewControl.FramesChangedArgs last;
                // Last with a predicate skips early events whose curr is still 0. It throws if no
                // event carried a frame.
                lock (frames) last = frames.Last(e => e.curr > 0);
                Assert.True(last.curr >= 1);
                // ToString begins with "Current: " followed by the same curr value.
                Assert.StartsWith("Current: " + last.curr, last.ToString());
                preview.UninitTarget();
            }
        }

        [Theory]
        [InlineData(7, 36, 25, "lWidth")]
        [InlineData(64, 7, 25, "lHeight")]
        [InlineData(64, 36, 201, "dFps")]
        public void InitTargetRefusesSizesAndRatesOutOfRange(int width, int height, double fps, string parameter)
        {
            using (var preview = new SLTitlePreviewControl())
            {
                // Each row breaks exactly one limit (width 7, height 7 or rate 201), and ParamName
                // names the parameter that was refused.
                var error = Assert.Throws<ArgumentException>(() => preview.InitTarget(width, height, fps, FieldOrder.Progressive));
                Assert.Equal(parameter, error.ParamName);
                // A refused target leaves the preview without an engine.
                Assert.Null(preview.GetTitleEngine());
            }
        }

        [Fact]
        public void BoardDeviceListIsRefusedWithoutALicence()
        {
            // The cached lists are taken before there is a board; a listing with a board runs
            // the licence check on its objects.
            Assert.Single(FDExtObjectsEnumerator.FDCaptureDevices);
            Assert.Empty(FDExtObjectsEnumerator.FDTitleTargetDevices);
            // The board is added after the cached lists were read, so those lists stay as they
            // were.
            FDExtSrvdLib.FDExtMgr.AddBoard("FD422", 2);

            // FillCaptureDevices lists again, now with the board, and the licence check throws.
            var error = Assert.Throws<COMException>(() => FDExtObjectsEnumerator.FillCaptureDevices());
            Assert.Equal("License required", error.Message);
            // unchecked is needed because the value is above int.MaxValue, so its int form is
            // negative.
            Assert.Equal(unchecked((int)0x80070005), error.ErrorCode);
        }

        [Fact]
        public void ReceiverCaptionFollowsItsSourceUntilTypedAndReachesItsTitleObject()
        {
            var runTime = new SLTitleRunTime("Skype1");
            var title = new TitleObject(runTime);
            using (var receiver = new NDIReceiver(new FDExtObjectsEnumerator.FDObjectInfo(), new NDIReceiver.Info()))
            {
                receiver.NDISource = new NDISourceImpl { Name = "PC1 (Skype 1)" };
                // While no caption has been typed, the caption is the text inside the parentheses
                // of the source name, and it follows each new source.
                Assert.Equal("Skype 1", receiver.Caption);
                receiver.NDISource = new NDISourceImpl { Name = "PC2 (Skype 2)" };
                Assert.Equal("Skype 2", receiver.Caption);

                receiver.SetTitleObject(title);
                title.Start(0, 0);
                // A caption set by hand sticks: the source set on the next line no longer changes
                // it.
                receiver.Caption = "Host";
                receiver.NDISource = new NDISourceImpl { Name = "PC3 (Skype 3)" };

                Assert.Equal("Host", receiver.Caption);
                // The runtime's Task text begins with the board type and ends with the caption, so
                // the typed caption reached the title object after Start.
                Assert.EndsWith("Caption = Host", runTime.Task);
                Assert.StartsWith("BoardType = ", runTime.Task);
                Assert.Equal(SLTMRunTimeStatus.SLTM_ITitleRTime4_Playing, runTime.Status);
            }
        }
    }
}
