/*
 * Tests storing connection profiles through the ServerList returned by GetMamList. The static
 * constructor points Mono's registry at a temporary folder before any registry use. The tests
 * cover four things: a saved profile loading back with all its fields and a built connection
 * string, the registry holding user and password in some form other than plain text, profiles
 * removed from the list or left without a type being dropped on Save, and a new profile's ID
 * differing from one already added.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

namespace SylaFen.Tests
{
    public class ProfileTests
    {
        static ProfileTests()
        {
            // Mono keeps its registry in files: give this test run its own (read at first use).
            string dir = Path.Combine(Path.GetTempPath(), "sylafen-tests-registry");
            // Deleting the previous run's folder makes each run start from an empty registry.
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", dir);
        }

        static MamInfo Find(string name)
        {
            // Each lookup reads a new list from storage, so it sees only what Save wrote, not the
            // list being edited.
            return new SylaFen().GetMamList().FirstOrDefault(m => m.MamName == name);
        }

        [Fact]
        public void SavedProfileLoadsBackWithEncryptedUserAndPassword()
        {
            ServerList servers = new SylaFen().GetMamList();
            MamInfo mi = servers.GetNewMamInfo();
            mi.MamType = MamTypes.ZenleLor;
            mi.MamName = "Archive";
            mi.Server = "sqlhost";
            mi.Database = "VideoBase";
            mi.PathToStorage = @"\\store\clips";
            mi.User = "operator";
            mi.Password = "s3cret";
            servers.Add(mi);
            servers.Save();

            MamInfo back = Find("Archive");
            // Comparing one tuple checks seven fields in a single assertion and shows all of them
            // on a mismatch.
            Assert.Equal((MamTypes.ZenleLor, "sqlhost", "VideoBase", @"\\store\clips", "operator", "s3cret", MamRecordSatate.Normal),
                (back.MamType, back.Server, back.Database, back.PathToStorage, back.User, back.Password, back.State));
            Assert.Equal("Data Source=sqlhost;Initial Catalog=VideoBase;User ID=operator;Password=s3cret", back.ConnectionString);
            // The stored values must differ from the plain user and password, while the loaded
            // profile above returns the plain ones.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Privador-NSK\SylaFen\Connects\" + back.ID))
            {
                Assert.NotEqual("operator", key.GetValue("User"));
                Assert.NotEqual("s3cret", key.GetValue("Password"));
            }
        }

        [Fact]
        public void RemovedAndUntypedProfilesAreDeletedOnSave()
        {
            ServerList servers = new SylaFen().GetMamList();
            MamInfo gone = servers.GetNewMamInfo();
            gone.MamType = MamTypes.Metus;
            gone.MamName = "Gone";
            servers.Add(gone);
            MamInfo untyped = servers.GetNewMamInfo();
            untyped.MamName = "Untyped";
            servers.Add(untyped);
            servers.Save();
            Assert.NotNull(Find("Gone"));
            // After Save, the profile without a MamType is gone from the in-memory list itself.
            Assert.DoesNotContain(untyped, servers);

            servers = new SylaFen().GetMamList();
            // The profile is removed from a freshly loaded list, and after Save, Find must no
            // longer see it in storage.
            servers.RemoveAt(servers.IndexOf(servers.First(m => m.MamName == "Gone")));
            servers.Save();
            Assert.Null(Find("Gone"));
            Assert.DoesNotContain(servers, m => m.MamName == "Gone");
        }

        [Fact]
        public void NewProfileIdFollowsAnAddedOne()
        {
            ServerList servers = new ServerList();
            MamInfo added = new MamInfo();
            servers.Add(added);
            // The new ID must differ from that of a profile added directly rather than made by
            // GetNewMamInfo.
            Assert.NotEqual(added.ID, servers.GetNewMamInfo().ID);
        }
    }
}
