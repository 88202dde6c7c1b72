/*
 * Writes the registry values of a fake instance 7772 (its encoded connection string, archive
 * folder and Exemplar), then checks the HTML support report that FDOSaveInfoClass builds. The
 * connection points at port 1 on the local machine with a one-second timeout, so the database part
 * of the report shows an exception instead of data. Section cuts out this instance's block, so the
 * assertions do not match text from other instances in the same report.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;
using ZenleLor.Common;

namespace ZenleLorSaveInfo.Tests
{
    /// <summary>The support-info report of an instance from its registry values.</summary>
    public class SupportInfoTests : IDisposable
    {
        const string Key = @"Software\PrivaDor-Nsk\ZenleLor\7772";
        readonly RegistryGuard registry = new RegistryGuard(@"Software\PrivaDor-Nsk\ZenleLor");
        /// <summary>
        /// A fresh, empty archive folder; one test adds a video subfolder to it, and Dispose
        /// deletes it after the registry key.
        /// </summary>
        readonly string arc = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "zl-info-" + Guid.NewGuid().ToString("N"))).FullName;

        public SupportInfoTests()
        {
            using (var k = Registry.CurrentUser.CreateSubKey(Key))
            {
                k.SetValue("Connection string", Shilding.Encode("Data Source=127.0.0.1,1;Initial Catalog=tv;User ID=op;Password=secret;Connect Timeout=1", false));
                k.SetValue("Path to archive", arc);
                k.SetValue("Exemplar", 1024);
            }
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(Key, false);
            registry.Dispose();
            Directory.Delete(arc, true);
        }

        static string Section(string report)
        {
            int from = report.IndexOf("<H2>Instance #7772");
            Assert.True(from >= 0, report);
            // The block ends at the next horizontal rule; if none followed, Substring would get a
            // negative length and throw.
            int to = report.IndexOf("<HR>", from);
            return report.Substring(from, to - from);
        }

        [Fact]
        public void InstanceSectionShowsDecodedSettingsWithoutPassword()
        {
            // Passing this instance's number marks it as both the selected instance and the one
            // executing.
            string report = new FDOSaveInfoClass().GetFDOInfo("#7772");

            Assert.Contains("<H3>Selected instance #7772</H3>", report);
            Assert.Contains("<H2>HASP</H2>\r\nN/A: (Status: KeyNotFound)", report);
            string own = Section(report);
            Assert.StartsWith("<H2>Instance #7772 - Executed instance</H2>", own);
            Assert.Contains("Initial Catalog=tv", own);
            // The password from the decoded connection string is masked, while other parts such as
            // the catalog are shown.
            Assert.Contains("Password=*HIDDEN*", own);
            Assert.DoesNotContain("secret", own);
            Assert.Contains("[Structure not created]", own);
            Assert.Contains("\"Exemplar\":DWord = \"1024\"", own);
            // No server answers here: the database part shows its error.
            Assert.Matches(@"<H3>Information from DataBase:</H3>\r?\nException: ", own);
        }

        [Fact]
        public void ArchiveWithVideoFolderCountsAsCreated()
        {
            Directory.CreateDirectory(Path.Combine(arc, "video"));

            // Asking for instance #1 keeps 7772 in the report, but without the executed-instance
            // tag.
            string own = Section(new FDOSaveInfoClass().GetFDOInfo("#1"));

            Assert.StartsWith("<H2>Instance #7772</H2>", own);
            Assert.DoesNotContain("[Structure not created]", own);
        }
    }
}
