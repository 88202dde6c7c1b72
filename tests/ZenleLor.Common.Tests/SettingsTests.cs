/*
 * Exercises ProgSettings loading and saving under the current user's registry key for office 7771,
 * and the Preferens dialog built on it. Before each test, the constructor removes that office key
 * and sets the office number, an empty connection string and the culture. Dispose clears these
 * again and deletes the key, then disposes the guard over the program's key.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenleLor.Common.Tests
{
    /// <summary>The settings store in the registry and the settings dialog.</summary>
    public class SettingsTests : IDisposable
    {
        const int Office = 7771;
        const string Key = @"Software\PrivaDor-Nsk\ZenleLor\7771";
        // The form layout goes to the program's own key, the rest to the office's key.
        readonly RegistryGuard registry = new RegistryGuard(@"Software\PrivaDor-Nsk\ZenleLor");
        ProgSettings prf = new ProgSettings();

        public SettingsTests()
        {
            Registry.CurrentUser.DeleteSubKeyTree(Key, false);
            prf.numberOfOffice = Office;
            prf.ConnectionString = "";
            prf.culture = "en-US";
        }

        public void Dispose()
        {
            prf.numberOfOffice = 1;
            prf.ConnectionString = "";
            Registry.CurrentUser.DeleteSubKeyTree(Key, false);
            registry.Dispose();
        }

        [Fact]
        public void FirstLoadSeedsTheOfficeKeyAndSavedConnectionComesBack()
        {
            // The office key was deleted in the constructor, so this load finds nothing and writes
            // the starting values, including the culture set there.
            prf.LoadFromConfig();
            using (var k = Registry.CurrentUser.OpenSubKey(Key))
            {
                Assert.Equal(prf.arcdir, k.GetValue("Path to archive"));
                Assert.Equal("en-US", k.GetValue("Language"));
                Assert.Equal(1024, k.GetValue("Exemplar"));
            }

            prf.ConnectionString = "Data Source=srv;Initial Catalog=db;User ID=u;Password=p";
            prf.culture = "ru-RU";
            // The connection string is stored in a form where the server name does not appear as
            // plain text.
            prf.SaveToConfig();
            using (var k = Registry.CurrentUser.OpenSubKey(Key))
                Assert.DoesNotContain("srv", k.GetValue("Connection string").ToString());

            // Blanking both values first proves that the next load restores them from the registry
            // and not from memory; loading also switches the current thread's culture to the
            // stored one.
            prf.ConnectionString = "";
            prf.culture = "en-US";
            prf.LoadFromConfig();

            var cs = new SqlConnectionStringBuilder(prf.ConnectionString);
            Assert.Equal("srv", cs.DataSource);
            Assert.Equal("p", cs.Password);
            Assert.Equal("ru-RU", prf.culture);
            Assert.Equal("ru-RU", System.Threading.Thread.CurrentThread.CurrentCulture.Name);
        }

        [Fact]
        public void DialogPreviewsTheNameTemplate()
        {
            Shilding.Start(0);
            using (var dlg = new Preferens(true))
            {
                var tmpl = (TextBox)dlg.Controls.Find("tmplOfRclm", true).Single();
                var preview = (Label)dlg.Controls.Find("label13", true).Single();

                // Editing the template refreshes the preview label, which renders it with the same
                // sample values as the service test, 12 and ADVR.
                tmpl.Text = "[NID]-[TN]";

                Assert.Equal("12-ADVR", preview.Text);
                Assert.False(dlg.Controls.Find("groupBox1", true).Single().Enabled);
                Assert.Equal(new[] { "English", "Русский" }, ((ComboBox)dlg.Controls.Find("Lang", true).Single()).Items.Cast<string>());
            }
        }
    }
}
