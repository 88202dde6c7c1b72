using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

namespace ZenleLor.Common.Tests
{
    /// <summary>The settings kept in the database (GetConfig / SetConfig), on the SQL Server stand-in.</summary>
    public class DatabaseSettingsTests : IDisposable
    {
        readonly string data = Path.Combine(Path.GetTempPath(), "zl-sql-" + Guid.NewGuid().ToString("N"));
        readonly SqlServer.SqlServer server;
        readonly string connection;
        ProgSettings prf = new ProgSettings();

        public DatabaseSettingsTests()
        {
            // The shipped database files are copied to a fresh folder, so each test writes only
            // its own copy.
            string shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(data, file.Substring(shipped.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            // The system picks an unused port, which is freed for the server to bind.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            server = SqlServer.SqlServer.Start(data, port);
            connection = "Data Source=127.0.0.1," + port + ";Initial Catalog=ZenleLor;User ID=zenlelor;Password=archive";
        }

        public void Dispose()
        {
            // ProgSettings is pointed away from the server before the server stops.
            prf.ConnectionString = "";
            server.Stop();
            Directory.Delete(data, true);
        }

        [Fact]
        public void ArchiveNameSavedInTheDatabaseIsReadBack()
        {
            prf.ConnectionString = connection;
            // While a connection is set, the setter writes the name to the database.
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
            // Port 1 with a one-second timeout fails fast, so this false stays in the process
            // only.
            prf.ConnectionString = "Data Source=127.0.0.1,1;Connect Timeout=1";
            prf.arcvd = false;

            // Reconnecting reads the database again, replacing the value kept in the process.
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
                // The saved switches override the dialog's default of video on.
                Assert.False(((CheckBox)dlg.Controls.Find("ArV", true).Single()).Checked);
                Assert.True(((CheckBox)dlg.Controls.Find("ArA", true).Single()).Checked);
            }
        }
    }
}
