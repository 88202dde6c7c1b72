/*
 * Tests a single-SMS monitoring model. Each test puts messages into PhoneMemory under a port name
 * unique to that test instance, starts the model, and then polls the SMS folder or the log file
 * until the expected result appears or the wait runs out. Each instance works in its own temporary
 * directory, the logger writes into its log subfolder, and Dispose deletes the directory. The
 * tests check three things: one file per message across polling passes, an empty port name giving
 * a logged error while Run stays true, and only ten entries kept in SmsModels.
 */
using GsmComm.GsmCommunication;
using GsmComm.PduConverter;
using SelmeVel.Data;
using SelmeVel.Models;
using SLGSM.Common.Log;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Xunit;

namespace SelmeVel.Tests
{
    /// <summary>
    /// Monitoring SMS from the modem
    /// </summary>
    public class MonitoringTests : IDisposable
    {
        /// <summary>
        /// Both the directory and the port name carry a fresh GUID, so tests running side by side
        /// share neither files nor the messages received for a port.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "SelmeVelTests_" + Guid.NewGuid().ToString("N"));
        private readonly string _port = "COMTEST" + Guid.NewGuid().ToString("N");
        private readonly Logger _logger = new Logger();
        private readonly string _logFile;

        static MonitoringTests()
        {
            // A static constructor runs once for the type, before the first test instance is
            // built.
            ConfigurationTests.UseTempDataFolder();
        }

        public MonitoringTests()
        {
            _logFile = Path.Combine(_dir, "log", "test.log");
            _logger.CreateNewLogFile(_logFile);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        private SingleSmsMonitoringModel CreateModel(string port)
        {
            return new SingleSmsMonitoringModel(_logger)
            {
                PhoneNumber = "+79160000000",
                ComPortName = port,
                SmsFileFolder = Path.Combine(_dir, "sms"),
                SmsFileGenerator = new SmsFileGenerator(),
                ProgramSettings = new ProgramSettingsModel()
            };
        }

        private void Receive(string text, int minute)
        {
            // Every message gets the same fixed date with the minute from the argument. The minute
            // must lie in 0 to 59 or DateTimeOffset throws; the loop in
            // OnlyTheLastNMessagesAreShown uses 0 to 11.
            PhoneMemory.Receive(_port, PhoneStorageType.Sim, new SmsPdu(text, new SmsTimestamp(new DateTimeOffset(2026, 3, 14, 9, minute, 0, TimeSpan.Zero))));
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Polls at most 300 times at 100 ms, about 30 seconds, and returns quietly on timeout,
            // so any failure shows up in the assertions that follow.
            for (int i = 0; i < 300 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
        }

        private string[] SmsFiles()
        {
            string folder = Path.Combine(_dir, "sms");
            // The folder may not exist before the model writes its first file, so an empty array
            // keeps the wait conditions from throwing.
            return Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];
        }

        [Fact]
        public void EachNewSmsIsWrittenToOneFileAndLogged()
        {
            SingleSmsMonitoringModel model = CreateModel(_port);
            Receive("first", 1);
            Receive("second", 2);
            model.Start();
            WaitFor(() => SmsFiles().Length == 2);
            // a later pass reads only the new message
            Receive("third", 3);
            WaitFor(() => SmsFiles().Length == 3);
            // Leaves time for more polling passes, so a message written twice would appear as a
            // fourth file and break the three-text comparison below.
            Thread.Sleep(1500);
            model.Stop();

            Assert.False(model.Run);
            Assert.Equal(new[] { "first", "second", "third" }, SmsFiles().Select(File.ReadAllText).OrderBy(t => t).ToArray());
            string log = File.ReadAllText(_logFile);
            Assert.Contains("first", log);
            Assert.Contains("second", log);
            Assert.Contains("third", log);
        }

        [Fact]
        public void ModemErrorIsLoggedAndMonitoringGoesOn()
        {
            // With an empty port name, the test expects a log entry containing "Error" and expects
            // Run to still be true; Run is read before Stop.
            SingleSmsMonitoringModel model = CreateModel(String.Empty);
            model.Start();
            WaitFor(() => File.ReadAllText(_logFile).Contains("Error"));
            bool running = model.Run;
            model.Stop();

            Assert.Contains("Error", File.ReadAllText(_logFile));
            Assert.True(running);
        }

        [Fact]
        public void OnlyTheLastNMessagesAreShown()
        {
            SingleSmsMonitoringModel model = CreateModel(_port);
            for (int i = 0; i < 12; i++)
            {
                // Twelve messages at minutes 0 to 11, so sms11 is the newest.
                Receive("sms" + i, i);
            }
            model.Start();
            WaitFor(() => SmsFiles().Length == 12);
            model.Stop();
            // run the inserts queued to the dispatcher
            DispatcherFrame frame = new DispatcherFrame();
            // PushFrame pumps this thread's dispatcher until the Background item clears Continue,
            // and items queued earlier at the same or higher priority run first.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => frame.Continue = false));
            Dispatcher.PushFrame(frame);

            // Twelve messages arrived but only ten are kept, with the newest, sms11, at index 0.
            Assert.Equal(10, model.SmsModels.Count);
            Assert.Equal("sms11", model.SmsModels[0].Text);
        }
    }
}
