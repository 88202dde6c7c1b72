using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ZenleLor.Common.Tests
{
    /// <summary>The settings kept in the database (GetConfig / SetConfig), on the SQL Server stand-in.</summary>
    public class DatabaseSettingsTests : IDisposable
    {
        readonly SqlServerOnCopy server = new SqlServerOnCopy();
        readonly string connection;
        ProgSettings prf = new ProgSettings();

        public DatabaseSettingsTests()
        {
            connection = server.ConnectionString;
        }

        public void Dispose()
        {
            prf.ConnectionString = "";
            server.Dispose();
        }

        [Fact]
        public void ArchiveNameSavedInTheDatabaseIsReadBack()
        {
            prf.ConnectionString = connection;
            prf.arcname = "Архив студии";
            // With no server, the setter keeps the new name for this process only.
            prf.ConnectionString = "Data Source=127.0.0.1,1;Connect Timeout=1";
            prf.arcname = "Not saved";

            prf.ConnectionString = connection;
            Assert.Equal("Архив студии", prf.arcname);
        }

        [Fact]
        public void VideoSwitchSavedOnInTheDatabaseIsReadBackOn()
        {
            prf.ConnectionString = connection;
            prf.arcvd = true;
            prf.ConnectionString = "Data Source=127.0.0.1,1;Connect Timeout=1";
            prf.arcvd = false;

            prf.ConnectionString = connection;
            Assert.True(prf.arcvd);
        }

        // The dialog opens with video checked: clearing it while audio is still off checks it again.
        [Fact]
        public void DialogShowsVideoOffAudioOnAsSaved()
        {
            prf.ConnectionString = connection;
            prf.arcau = true;
            prf.arcvd = false;
            prf.culture = "en-US";

            Shilding.Start(0);
            using (var dlg = new Preferens(true))
            {
                Assert.False(((CheckBox)dlg.Controls.Find("ArV", true).Single()).Checked);
                Assert.True(((CheckBox)dlg.Controls.Find("ArA", true).Single()).Checked);
            }
        }
    }
}
