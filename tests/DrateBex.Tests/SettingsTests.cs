/*
 * Tests the storage back ends of the settings tree. GalsaToService keeps typed values in the
 * registry, SaveFileReg keeps a module's data in one registry value, and SaveFileBin writes it to
 * an encrypted file. ReadLog reads an encrypted log file. ChannelSettings is the module saved in
 * both cases, and a module added to a partition receives the data that the file loaded. Registry
 * keys get a random suffix. Under Mono, the machine registry is moved to a temporary folder before
 * it is first used.
 */
using System;
using System.IO;
using System.Text;
using Common;
using DrateBex;
using EvveVex;
using Xunit;

namespace DrateBex.Tests
{
    public class ChannelSettings : AppModule
    {
        /// <summary>
        /// [AutoInit] members are created together with the module, so the tests can set Rate and
        /// Folder right after the module is added.
        /// </summary>
        [AutoInit] public Item<int> Rate;
        [AutoInit] public Item Folder;
    }

    /// <summary>Values in HKEY_LOCAL_MACHINE, kept in a folder of the test (Mono's machine registry).</summary>
    public class RegistryTests
    {
        /// <summary>
        /// One random key is shared by every test of this class and kept apart from other runs.
        /// </summary>
        static readonly string Key = "SOFTWARE\\DrateBexTests\\" + Guid.NewGuid().ToString("N");

        static RegistryTests()
        {
            // The type Mono.Runtime exists only under Mono, so the registry path is changed only
            // there.
            if (Type.GetType("Mono.Runtime") != null)
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "DrateBexTests-registry-" + Guid.NewGuid().ToString("N")));
        }

        [Fact]
        public void ValuesOfEachKindAreReadBackAndOnlyStringsAreListed()
        {
            var guid = Guid.NewGuid();
            GalsaToService.SetString(Key, "Name", "Studio 1");
            GalsaToService.SetBytes(Key, "Blob", new byte[] { 1, 2, 250 });
            // 0xFFFFFFF0 is above int.MaxValue, so reading it back checks that the DWORD keeps its
            // unsigned value.
            GalsaToService.SetDword(Key, "Count", 0xFFFFFFF0);
            GalsaToService.SetGuid(Key, "Id", guid);

            Assert.Equal("Studio 1", GalsaToService.GetString(Key, "Name"));
            Assert.Equal(new byte[] { 1, 2, 250 }, GalsaToService.GetBytes(Key, "Blob"));
            Assert.Equal(0xFFFFFFF0, GalsaToService.GetDword(Key, "Count"));
            Assert.Equal(guid, GalsaToService.GetGuid(Key, "Id"));

            // GetStrings returns string values only; the binary and DWORD values are left out.
            var strings = GalsaToService.GetStrings(Key);
            Assert.Equal("Studio 1", strings["Name"]);
            Assert.False(strings.ContainsKey("Blob"));
            Assert.False(strings.ContainsKey("Count"));
        }

        [Fact]
        public void MissingKeyOrValueGivesEmptyResults()
        {
            string missing = Key + "\\Missing";
            // A missing key gives null and an empty dictionary; a missing value under an existing
            // key gives null, or 0 for a DWORD.
            Assert.Null(GalsaToService.GetString(missing, "Name"));
            Assert.Empty(GalsaToService.GetStrings(missing));
            GalsaToService.SetString(Key, "Other", "x");
            Assert.Null(GalsaToService.GetString(Key, "Nothing"));
            Assert.Equal(0u, GalsaToService.GetDword(Key, "Nothing"));
        }

        [Fact]
        public void SaveFileRegKeepsSettingsInARegistryValue()
        {
            string key = Key + "\\Settings";
            var file = new SaveFileReg(key);
            var saved = new ChannelSettings();
            // The partition is named after the assembly of the settings type, and Add ties the
            // module to it so Save writes its members.
            file.GetPartition(typeof(ChannelSettings).Assembly.GetName().Name).Add(saved);
            saved.Rate.Val = 7;
            saved.Folder.Str = "D:\\Capture";
            file.Save();
            // The whole partition is stored as text in one registry value named SaveData.
            Assert.Contains("D:\\Capture", GalsaToService.GetString(key, "SaveData"));

            // A second SaveFileReg on the same key loads the value, and the module added after
            // Load gets the saved members.
            var again = new SaveFileReg(key);
            Assert.True(again.Load());
            var read = new ChannelSettings();
            again.GetPartition(typeof(ChannelSettings).Assembly.GetName().Name).Add(read);
            Assert.Equal(7, read.Rate.Val);
            Assert.Equal("D:\\Capture", read.Folder.Str);
        }
    }

    public class SaveFileBinTests
    {
        [Fact]
        public void SettingsFileIsEncryptedAndReadBack()
        {
            string name = Path.Combine(Path.GetTempPath(), "DrateBexTests-" + Guid.NewGuid().ToString("N"), "Settings.bin");
            var file = new SaveFileBin(name);
            var saved = new ChannelSettings();
            file.GetPartition(typeof(ChannelSettings).Assembly.GetName().Name).Add(saved);
            saved.Rate.Val = 50;
            saved.Folder.Str = "PlainFolderName";
            file.Save();
            // The plain folder name must not appear anywhere in the file bytes.
            Assert.DoesNotContain("PlainFolderName", Encoding.UTF8.GetString(File.ReadAllBytes(name)));

            var again = new SaveFileBin(name);
            Assert.True(again.Load());
            var read = new ChannelSettings();
            again.GetPartition(typeof(ChannelSettings).Assembly.GetName().Name).Add(read);
            Assert.Equal(50, read.Rate.Val);
            Assert.Equal("PlainFolderName", read.Folder.Str);

            // Three arbitrary bytes are not a settings file, so Load returns false.
            File.WriteAllBytes(name, new byte[] { 1, 2, 3 });
            Assert.False(new SaveFileBin(name).Load());
        }

        [Fact]
        public void LogEntryTimeWithTheLowWordsTopBitSetIsReadExactly()
        {
            // Bit 31 of the file time is set, so a reader that joined two signed 32-bit halves
            // would get a wrong time.
            long ft = new DateTime(2024, 3, 5, 9, 7, 2, DateTimeKind.Utc).ToFileTimeUtc() | 0x80000000L;
            // Each string is preceded by its length as two chars, low then high: 4 for "Info", 3
            // for "App", 1 for "S" and 5 for "Hello".
            string text = "\u0004\0Info\u0003\0App\u0001\0S\u0005\0Hello";
            var chars = new char[6 + text.Length];
            // The 64-bit time fills the first four chars, 16 bits each, low bits first.
            for (int i = 0; i < 4; i++)
                chars[i] = (char)(ft >> (16 * i));
            chars[4] = (char)7;
            text.CopyTo(0, chars, 6, text.Length);
            // The record is passed through DumbCrypt.Decrypt before it is written, and ReadLog
            // must turn it back into the plain record.
            DumbCrypt.Decrypt(chars, 0, chars.Length, 0);
            var bytes = new byte[3 + chars.Length * 2];
            // Three bytes come before the first record.
            bytes[0] = 1; bytes[1] = 2; bytes[2] = 3;
            Buffer.BlockCopy(chars, 0, bytes, 3, chars.Length * 2);
            string name = Path.Combine(Path.GetTempPath(), "DrateBexTests-" + Guid.NewGuid().ToString("N") + ".SLLog");
            File.WriteAllBytes(name, bytes);

            // The file holds exactly one message, and its time must equal the full 64-bit value.
            var message = Assert.Single(ReadLog.Read(name));
            Assert.Equal(DateTime.FromFileTimeUtc(ft), message.Time);
            Assert.Equal("Hello", message.Message);
            File.Delete(name);
        }
    }
}
