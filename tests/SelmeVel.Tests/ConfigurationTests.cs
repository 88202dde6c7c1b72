/*
 * Tests SingleSmsMonitoringModel, ProgramSettingsModel and ArgumentParser directly. The static
 * constructor sets XDG_DATA_HOME before any model is made, so on Unix, where LocalApplicationData
 * follows that variable, the default data folder lands under temp. Errors joins a property's
 * validation messages with ";" and returns an empty string when GetErrors gives null, so tests can
 * compare against "" or a single message. Models round-trip through XML attributes, and program
 * settings round-trip through the registry inside a RegistryGuard.
 */
using SelmeVel.Helpers;
using SelmeVel.Models;
using SLGSM.Common.Helpers;
using SLGSM.Common.Log;
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace SelmeVel.Tests
{
    /// <summary>
    /// Configuration file; program settings and validation; start arguments.
    /// (MainViewModel needs PresentationFramework, which Mono lacks: the models are tested as it joins them.)
    /// </summary>
    public class ConfigurationTests
    {
        /// <summary>The models make their default data folder under LocalApplicationData: the tests point it at temp.</summary>
        internal static void UseTempDataFolder()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "SelmeVelTests-data"));
        }

        static ConfigurationTests()
        {
            // Runs once, before this class first creates a model; the variable is process-wide.
            UseTempDataFolder();
        }

        private static SingleSmsMonitoringModel CreateModel()
        {
            return new SingleSmsMonitoringModel(new Logger());
        }

        private static string Errors(SingleSmsMonitoringModel model, string property)
        {
            return String.Join(";", (model.GetErrors(property) ?? new string[0]).Cast<string>());
        }

        [Fact]
        public void SavedConfigurationLoadsBack()
        {
            SingleSmsMonitoringModel saved = CreateModel();
            saved.PhoneNumber = "+79161234567";
            saved.ComPortName = "COM3";
            saved.ComPortBaudRate = 9600;
            saved.SmsFileFolder = "/tmp/sms";
            saved.RefreshTimeout = 5;
            XElement element = new XElement("SingleSmsMonitoringModel");
            saved.Save(element);

            SingleSmsMonitoringModel loaded = CreateModel();
            // Round-trips through text, so what Save wrote must parse back as XML.
            loaded.Load(XElement.Parse(element.ToString()));

            Assert.Equal("+79161234567", loaded.PhoneNumber);
            Assert.Equal("COM3", loaded.ComPortName);
            Assert.Equal(9600, loaded.ComPortBaudRate);
            Assert.Equal("/tmp/sms", loaded.SmsFileFolder);
            Assert.Equal(5, loaded.RefreshTimeout);
            Assert.True(loaded.Valid);
        }

        [Fact]
        public void MissingBaudRateInFileMakesTheConfigurationInvalid()
        {
            SingleSmsMonitoringModel model = CreateModel();
            // There is no ComPortBaudRate attribute, so the rate stays 0 and fails validation. The
            // data directory is a valid SMS folder here.
            model.Load(new XElement("SingleSmsMonitoringModel",
                new XAttribute("PhoneNumber", "+79161234567"),
                new XAttribute("ComPortName", "COM3"),
                new XAttribute("SmsFileFolder", DirectoryPathHelper.GetDirectoryForData()),
                new XAttribute("RefreshTimeout", 1)));

            Assert.Equal(0, model.ComPortBaudRate);
            Assert.NotEqual("", Errors(model, "ComPortBaudRate"));
            Assert.False(model.Valid);
        }

        [Fact]
        public void InputIsValidated()
        {
            SingleSmsMonitoringModel model = CreateModel();
            // A fresh model already reports errors, without any property being set.
            Assert.Equal("Enter the phone number.", Errors(model, "PhoneNumber"));
            Assert.Equal("Choose a COM port.", Errors(model, "ComPortName"));
            Assert.False(model.Valid);

            model.PhoneNumber = "+7 916 ab";
            Assert.Equal("The phone number may hold only digits and a leading '+'.", Errors(model, "PhoneNumber"));
            model.PhoneNumber = "+79161234567";
            model.ComPortName = "COM1";
            Assert.True(model.Valid);

            // The range is 1 to 10 seconds: 11 fails and 10 passes.
            model.RefreshTimeout = 11;
            Assert.Equal("The refresh interval must be 1 to 10 seconds.", Errors(model, "RefreshTimeout"));
            model.RefreshTimeout = 10;
            // A blank folder counts as missing.
            model.SmsFileFolder = " ";
            Assert.Equal("Enter the SMS files folder.", Errors(model, "SmsFileFolder"));
            Assert.False(model.Valid);
            model.SmsFileFolder = "/tmp";
            // Only listed port speeds pass: 12345 is refused, while the 9600 of the first test is
            // accepted.
            model.ComPortBaudRate = 12345;
            Assert.Equal("Unsupported port speed.", Errors(model, "ComPortBaudRate"));
            Assert.False(model.Valid);

            ProgramSettingsModel settings = new ProgramSettingsModel { LogFileFolder = "" };
            // Validation of this model runs when ValidateProperties is called, and an empty log
            // folder is an error.
            settings.ValidateProperties();
            Assert.True(settings.HasErrors);
        }

        [Fact]
        public void ProgramSettingsAreKeptInTheRegistry()
        {
            using (new RegistryGuard(RegistryHelper.ProgramSettingsFolder))
            {
                // as MainViewModel does, languages are loaded before the settings are saved
                ProgramSettingsModel saved = new ProgramSettingsModel { LogFileFolder = "/tmp/selmevel-log", RemoveSmsOnDisconnect = true, ShowLastNMessage = 42 };
                saved.LoadLanguages();
                saved.SaveToRegistry();

                ProgramSettingsModel loaded = new ProgramSettingsModel();
                loaded.LoadFromRegistry();

                Assert.Equal("/tmp/selmevel-log", loaded.LogFileFolder);
                Assert.True(loaded.RemoveSmsOnDisconnect);
                Assert.Equal(42, loaded.ShowLastNMessage);
                // The language chosen by LoadLanguages comes back unchanged.
                Assert.Equal(saved.CurrLanguage, loaded.CurrLanguage);
            }
        }

        [Fact]
        public void ArgumentsGiveInstanceAndConfigFile()
        {
            int instance;
            string file;
            // "#3" gives instance 3, and the quoted path loses its quotes.
            ArgumentParser.Parse(new[] { "#3", "\"/tmp/my config.gmproj\"" }, out instance, out file);
            Assert.Equal(3, instance);
            Assert.Equal("/tmp/my config.gmproj", file);

            // "#x" is not a number, so the instance falls back to 1 and the file to String.Empty.
            ArgumentParser.Parse(new[] { "#x" }, out instance, out file);
            Assert.Equal(1, instance);
            Assert.Equal(String.Empty, file);
        }
    }
}
