/*
 * Starts the Metus service once on a free loopback port and shares it with every test in
 * MetusTests through the xUnit class fixture. Each test builds a folder through SylaFen from a
 * MamInfo profile aimed at that port, sets its filter text and reads clips or playlists back. The
 * profile's password and port choose between a working connection, a refused login and a port with
 * nothing listening. Two tests open the filter dialogs: one directly, and one through
 * ShowSettingsForm, closed by a timer.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using Xunit;

namespace SylaFen.Tests
{
    /// <summary>
    /// Starts the Metus stand-in on a free loopback port with its catalogue.
    /// </summary>
    public sealed class MetusFixture : IDisposable
    {
        /// <summary>
        /// Passed as the profile's PathToStorage, so it names the project whose clips and playlists
        /// are read.
        /// </summary>
        public const string ProjectGuid = "6f1c2b7e-3d4a-4b8e-9a51-2c7d8e9f0a11";
        public readonly int Port = FreePort();
        readonly ServiceHost _host;

        public MetusFixture()
        {
            _host = MetusService.MetusService.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "catalogue.xml"), Port);
        }

        /// <summary>
        /// Binding port 0 makes the system pick an unused loopback port; the listener is stopped at
        /// once so the service or a test can take that port.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Callers pass a different password to get a refused login; the default is the one that
        /// connects.
        /// </summary>
        public static MamInfo Profile(int port, string password = "air2026")
        {
            return new MamInfo { MamType = MamTypes.Metus, MamName = "Metus", Server = "127.0.0.1:" + port, PathToStorage = ProjectGuid, User = "editor", Password = password };
        }

        public void Dispose()
        {
            _host.Close();
        }
    }

    public class MetusTests : IClassFixture<MetusFixture>
    {
        readonly MetusFixture _service;

        public MetusTests(MetusFixture service)
        {
            _service = service;
        }

        ISylaFenFolder Folder(string filter)
        {
            // Each call makes a new folder, so a filter set by one assertion does not carry into
            // the next.
            ISylaFenFolder folder = new SylaFen().CreateFolder(MetusFixture.Profile(_service.Port));
            folder.Filter = filter;
            return folder;
        }

        [Fact]
        public void ClipsOfTheProjectComeWithTheirTimesInSeconds()
        {
            // The service writes the frame rate with a point, whatever this machine's culture
            var culture = Thread.CurrentThread.CurrentCulture;
            // ru-RU uses a comma as its decimal separator, so parsing the service's "29.97" under
            // it checks that the culture is not used.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
            ClipCollection clips;
            try
            {
                clips = Folder("").GetClips();
            }
            finally
            {
                // Restored in finally so a failing call does not leave the thread's culture
                // changed for later tests.
                Thread.CurrentThread.CurrentCulture = culture;
            }

            Assert.Equal(new[] { "Weather", "Goals" }, clips.Select(c => c.Name));
            Clip goals = clips[1];
            Assert.Equal(("Goals", "/media/news/sport/goals.mxf", 25d, 0d, 45.48d, 45.48d),
                (goals.SrcFileName, goals.PathToFile, goals.FrameRate, goals.MarkIn, goals.MarkOut, goals.Duration));
            // Weather is the 29.97 fps clip whose mark-in is 1 s, which the playlist writes as
            // markin 00:00:01.00.
            Assert.Equal((29.97d, 1d), (clips[0].FrameRate, clips[0].MarkIn));
        }

        [Fact]
        public void FilterChoosesTheFolderAndWhetherSubfoldersCount()
        {
            // With WithSubfolders False only folder 1's own clip is returned; with the attribute
            // left out, Goals from below it is included.
            Assert.Equal(new[] { "Weather" }, Folder("<Filter Folder=\"1\" WithSubfolders=\"False\" />").GetClips().Select(c => c.Name));
            Assert.Equal(new[] { "Weather", "Goals" }, Folder("<Filter Folder=\"1\" />").GetClips().Select(c => c.Name));
            Assert.Empty(Folder("<Filter Folder=\"1\" />").GetPlayLists());
        }

        [Fact]
        public void PlaylistBecomesMovieCommands()
        {
            var playlists = Folder("").GetPlayLists();

            PlayList evening = Assert.Single(playlists);
            Assert.Equal(("Evening block", 5), (evening.Name, evening.PlayListID));
            Assert.Equal(
                "<movie file=\"/media/news/weather.mxf\" markin=\"00:00:01.00\" duration=\"00:01:30.00\" actual_duration_from_file=\"0\" title=\"Weather\" />\r\n" +
                "<movie file=\"/media/news/sport/goals.mxf\" markin=\"00:00:00.00\" duration=\"00:00:45.48\" actual_duration_from_file=\"0\" title=\"Goals\" />\r\n",
                evening.Commands);
        }

        [Fact]
        public void UnreachableServiceAndWrongPasswordThrow()
        {
            // A fresh free port has no service behind it, so the call cannot reach an endpoint.
            ISylaFenFolder nowhere = new SylaFen().CreateFolder(MetusFixture.Profile(MetusFixture.FreePort()));
            Assert.Throws<EndpointNotFoundException>(() => nowhere.GetClips());

            ISylaFenFolder refused = new SylaFen().CreateFolder(MetusFixture.Profile(_service.Port, "wrong"));
            // ThrowsAny also accepts typed faults that derive from FaultException.
            Assert.ThrowsAny<FaultException>(() => refused.GetPlayLists());
        }

        [Fact]
        public void MetusFilterDialogKeepsFolderAndSubfolderChoice()
        {
            // A form would install its synchronization context on this thread, where Mono's WCF client then waits for a pump.
            System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = false;
            // Folder 3 with subfolders off must survive a round trip through the dialog and still
            // select only Goals.
            using (var dialog = new MetusFlt("<Filter Folder=\"3\" WithSubfolders=\"False\" />", MetusFixture.Profile(_service.Port)))
            {
                Assert.Equal("<Filter Folder=\"3\" WithSubfolders=\"False\" />", dialog.Filter);
                Assert.Equal(new[] { "Goals" }, Folder(dialog.Filter).GetClips().Select(c => c.Name));
            }
        }

        [Fact]
        public void CancelledFilterDialogKeepsTheFilter()
        {
            ISylaFenFolder folder = new SylaFen().CreateFolder(new MamInfo { MamType = MamTypes.ZenleLor, MamName = "ZenleLor" });
            folder.Filter = "type=2";
            // ShowSettingsForm blocks in a modal dialog; this WinForms timer ticks on that
            // dialog's message loop and cancels every open form.
            using (var cancel = new System.Windows.Forms.Timer { Interval = 200 })
            {
                cancel.Tick += (s, e) =>
                {
                    foreach (var form in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToList())
                        form.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                };
                cancel.Start();
                folder.ShowSettingsForm(IntPtr.Zero);
            }
            Assert.Equal("type=2", folder.Filter);
        }
    }
}
