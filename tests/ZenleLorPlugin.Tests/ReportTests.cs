using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using Microsoft.Win32;
using Xunit;
using ZenleLor.Plugins;

namespace ZenleLorPlugin.Tests
{
    /// <summary>The RAO report's period caption and its saved date.</summary>
    public class ReportTests
    {
        // The form keeps the date under HKEY_CURRENT_USER, which Mono shares between test runs;
        // the key here is in this run's own HKEY_LOCAL_MACHINE.
        static ReportTests()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "ZenleLorPluginTests-registry-" + Guid.NewGuid().ToString("N")));
        }

        [Fact]
        public void PeriodCaptionNamesYearHalfQuarterMonthOrRange()
        {
            // The form's constructor reads the channels from SQL Server, which is not here;
            // the caption uses no state of the form.
            var frm = (RepRAOFrm)FormatterServices.GetUninitializedObject(typeof(RepRAOFrm));

            Assert.Equal("за 2024 год", frm.GetPeriodName(new DateTime(2024, 1, 1), new DateTime(2024, 12, 31)));
            Assert.Equal("за II полугодие 2024 года", frm.GetPeriodName(new DateTime(2024, 7, 1), new DateTime(2024, 12, 31)));
            Assert.Equal("за III квартал 2024 года", frm.GetPeriodName(new DateTime(2024, 7, 1), new DateTime(2024, 9, 30)));
            Assert.Equal("c 01.02.2024 по 15.02.2024", frm.GetPeriodName(new DateTime(2024, 2, 1), new DateTime(2024, 2, 15)));
            Assert.Equal("", frm.GetPeriodName(new DateTime(2023, 12, 1), new DateTime(2024, 1, 31)));
        }

        // The report is built with no channel chosen (the channels table is empty).
        [Fact]
        public void ReportIsBuiltWithNoChannelChosen()
        {
            const string key = @"SOFTWARE\PrivaDor-NSK\ZenleLor\RepRAO";
            using (var server = new SqlServerOnCopy())
            using (new RegistryGuard(key))
            {
                using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(key))
                {
                    regKey.SetValue("Types", Convert.ToBase64String(BitConverter.GetBytes(1)));
                    foreach (string role in new[] { "Stud", "Cntr", "Rezh", "Cmpz" })
                        regKey.SetValue(role, 1);
                }
                using (var frm = new RepRAOFrm(1, server.ConnectionString))
                {
                    typeof(RepRAOFrm).GetMethod("toolStripButton2_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(frm, new object[] { null, EventArgs.Empty });
                }
                using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(key))
                    Assert.Null(regKey.GetValue("Channel"));
            }
        }

        // The report's date, saved before a language switch from ru to en, still opens the form.
        [Fact]
        public void DateSavedUnderOneCultureIsReadUnderAnother()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            using (RegistryKey regKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\PrivaDor-NSK\ZenleLor\RepRAO"))
            {
                try
                {
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
                    RepRAOFrm.WriteDate(regKey, new DateTime(2024, 3, 25));
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                    Assert.Equal(new DateTime(2024, 3, 25), RepRAOFrm.ReadDate(regKey));
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = culture;
                }
            }
        }
    }
}
