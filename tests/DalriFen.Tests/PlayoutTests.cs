using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using DalriFen;
using DalriFen.ComWrappers;
using Microsoft.Win32;
using slpostplaysrvdLib;
using Xunit;

namespace DalriFen.Tests
{
    public class PlayoutTests
    {
        // The player's target opens the board's engine, and the registration check that the
        // player's engine check runs on the timer is refused here: play out stops.
        [Fact]
        public void EngineRegistrationIsRefused()
        {
            var target = new SLWorkTarget();
            Assert.True(target.Open(null, null, null, true, false));
            Assert.NotNull(target.Engine);
            Assert.Equal(720, target.Params.Width);

            bool failed = false;
            bool expired = target.RegistrationFailed(ref failed);

            Assert.True(failed);
            Assert.False(expired);
            Assert.Equal(target.RegistrationFailedText().Default, target.ErrText);
            target.Close();
        }

        // A loaded title project puts its objects besides the logotype in title slots 1..8, in
        // file order. (SetProject loads it through a WPF wait, which Mono lacks.)
        [Fact]
        public void ProjectObjectsFillTheTitleSlots()
        {
            string file = Path.Combine(Path.GetTempPath(), "dalrifen-titles.xml");
            File.WriteAllText(file, "<project><object name=\"Score\"/><object name=\"Logo\"/><object name=\"Clock\"/></project>");
            var face = new SLTMTitleFace();
            Assert.True(face.Init());
            var loaded = new Com_ISLTMTitleRunTimeMgr4(face.Manager);
            var board = Guid.Empty;
            loaded.Init(file, 0, ref board, 0);

            Assert.True(face.TakeObjects(loaded, "Logo"));
            Assert.Equal(new[] { "Logo", "Score", "Clock", null }, Enumerable.Range(0, 4).Select(n => face.GetTitleObj(n)?.Name).ToArray());
        }

        // A device category that is not on this machine is not opened.
        [Fact]
        public void UnknownCategoryIsNotOpened()
        {
            var target = new SLWorkTarget();
            Assert.False(target.Open("NoSuchCategory", null, null, true, false));
            Assert.Null(target.Engine);
            Assert.Contains("NoSuchCategory", target.ErrText);
        }

        // An urgent action queued while the back worker is busy and throwing when the task is
        // notified is dropped; the actions after it still run and the notify ends.
        [Fact]
        public void ThrowingUrgentActionIsDroppedAndTheRestRun()
        {
            var worker = new BackWorker();
            Assert.True(worker.SetWorkTask(new BackWorkerTask { Action = "test" }, TimeSpan.Zero));
            bool ran = false;
            worker.SetUrgent(() => throw new InvalidOperationException());
            worker.SetUrgent(() => ran = true);
            Assert.True(worker.WaitFree(TimeSpan.FromSeconds(5)));
            var notify = new Thread(() => typeof(BackWorker).GetMethod("Notify", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(worker, null)) { IsBackground = true };
            notify.Start();
            Assert.True(notify.Join(5000));
            Assert.True(ran);
            worker.Exit();
        }
    }

    public class FragmentTests
    {
        static CPostPlayFragmentData Fragment(string name, uint status, uint flags)
        {
            var now = DateTime.UtcNow;
            return new CPostPlayFragmentData { FragmentID = Guid.NewGuid(), Name = name, Status = status, Flags = flags,
                FiletimeIn = now.ToFileTimeUtc(), FiletimeOut = now.AddSeconds(12).ToFileTimeUtc() };
        }

        // The fragments of a PostPlay server are read through a connection, once per change,
        // and each gets its state from its capture flags and its logo/title use from its flags.
        [Fact]
        public void FragmentsAreReadOnChangeWithTheirStates()
        {
            const string server = "RPMTEST";
            var storage = PostPlayServerClass.StorageOf(server);
            storage.Add(Fragment(@"news\intro", FragmentStorage.FInfo.BEGINCAPTURED | FragmentStorage.FInfo.ENDCAPTURED, FragmentStorage.FInfo.USELOGO));
            storage.Add(Fragment("goal", FragmentStorage.FInfo.BEGINCAPTURED, FragmentStorage.FInfo.NOTUSETITLE));
            storage.Add(Fragment("cut", FragmentStorage.FInfo.BEGINSKIPPED | FragmentStorage.FInfo.BROKEN, 0));

            var connection = FragmentStorage.GetConnection(server, true);
            Assert.True(connection.Valid);
            ulong version = ulong.MaxValue;
            Assert.True(connection.CheckChanges(ref version));
            var infos = connection.GetFragments().Select(f => { var r = new RpmInfo(); r.From(server, true, f, true); return r; }).ToList();
            Assert.False(connection.CheckChanges(ref version));

            Assert.Equal(new[] { RpmState.Ready, RpmState.Capture, RpmState.RedBroken }, infos.Select(i => i.State).ToArray());
            Assert.Equal(server, infos[0].Server);
            Assert.Equal("news", infos[0].Path);
            Assert.Equal("intro", infos[0].Name);
            Assert.Equal(TimeSpan.FromSeconds(12), infos[0].Duration);
            Assert.True(infos[0].Logo);
            Assert.Null(infos[0].Title);
            Assert.False(infos[1].Title);

            storage.Add(Fragment("late", FragmentStorage.FInfo.BEGINSKIPPED, 0));
            Assert.True(connection.CheckChanges(ref version));
            Assert.Equal(RpmState.Broken, (connection.GetFragments().Select(f => { var r = new RpmInfo(); r.From(server, true, f, true); return r; }).Last()).State);
        }
    }

    /// <summary>Jobs kept in the registry; Mono keeps it in files: this run gets its own.</summary>
    public class RegistryTests
    {
        static RegistryTests()
        {
            string dir = Path.Combine(Path.GetTempPath(), "dalrifen-tests-registry");
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", dir);
        }

        // While the program runs with auto restore on, it is entered to start with /restore;
        // the normal exit takes the entry out again.
        [Fact]
        public void AutoRestoreEntryIsSetAndTakenOut()
        {
            using (new RegistryGuard(AutoRestore.RunKey))
            {
                AutoRestore.Set(true);
                using (var key = Registry.CurrentUser.OpenSubKey(AutoRestore.RunKey))
                    Assert.EndsWith("\" /restore", (string)key.GetValue(AutoRestore.EntryName));
                AutoRestore.Set(false);
                using (var key = Registry.CurrentUser.OpenSubKey(AutoRestore.RunKey))
                    Assert.Null(key.GetValue(AutoRestore.EntryName));
            }
        }

        // A MAM profile's clips and playlists come through the link, with the files' paths
        // and marks; a profile that is not there gives an error and nothing to list.
        [Fact]
        public void MamClipsAndPlaylistsComeThroughTheLink()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var host = MetusService.MetusService.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "catalogue.xml"), port);
            try
            {
                var servers = new global::SylaFen.SylaFen().GetMamList();
                var mam = servers.GetNewMamInfo();
                mam.MamType = global::SylaFen.MamTypes.Metus;
                mam.MamName = "Metus";
                mam.Server = "127.0.0.1:" + port;
                mam.PathToStorage = "6f1c2b7e-3d4a-4b8e-9a51-2c7d8e9f0a11";
                mam.User = "editor";
                mam.Password = "air2026";
                servers.Add(mam);
                servers.Save();

                SylaFen.Instance.Init();
                var profile = SylaFen.Instance.GetList().Single(s => s.Name == "Metus");
                string name = null;
                var folder = new SylaFen.Folder(profile.Id, ref name);
                folder.Filter = "";
                folder.GetClips();
                folder.GetPlaylists();

                Assert.Equal("Metus", name);
                Assert.Null(folder.ErrText);
                Assert.Equal(new[] { "/media/news/weather.mxf", "/media/news/sport/goals.mxf" }, folder.Clips.Select(c => c.File).ToArray());
                Assert.Equal((".mxf", 1d, 91d), (folder.Clips[0].Ext, folder.Clips[0].MarkIn, folder.Clips[0].MarkOut));
                Assert.Equal("Evening block", folder.Playlists.Single().Name);
                Assert.Contains("goals.mxf", folder.Playlists[0].Commands);

                string none = null;
                var missing = new SylaFen.Folder(profile.Id + 100, ref none);
                missing.GetClips();
                Assert.NotNull(missing.ErrText);
                Assert.Empty(missing.Clips);
            }
            finally
            {
                host.Close();
            }
        }
    }
}
