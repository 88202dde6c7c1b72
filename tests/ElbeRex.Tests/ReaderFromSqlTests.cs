/*
 * Runs ReaderFromSql against a SQLite database reached over ODBC. The constructor builds a fresh
 * database file with a two-row table and an empty table. Each test starts readers on it, polls
 * their State and Count through WaitFor, and Dispose deletes the file. The first test checks
 * buffering and the XML form of records. The second checks the state flags for a reader with no
 * connection, a failing query and an empty result.
 */
using System;
using System.Data.Odbc;
using System.IO;
using System.Threading;
using ElbeRex;
using Xunit;

namespace ElbeRex.Tests
{
    // ReaderFromSql over ODBC (unixODBC with the SQLite3 driver) on a database the test makes
    public class ReaderFromSqlTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so the GUID in the name gives every test its
        /// own database file.
        /// </summary>
        readonly string _db = Path.Combine(Path.GetTempPath(), "elberex-" + Guid.NewGuid().ToString("N") + ".db");
        string Cs => "Driver={SQLite3};Database=" + _db;

        /// <summary>
        /// Ids are inserted as numbers into TEXT columns, and the first row's Note is NULL so the
        /// empty-field output can be checked.
        /// </summary>
        public ReaderFromSqlTests()
        {
            using (var cn = new OdbcConnection(Cs))
            {
                cn.Open();
                foreach (var sql in new[] {
                    // Text columns: Mono's OdbcDataReader.GetString does not convert numbers
                    "CREATE TABLE clips (Id TEXT, Name TEXT, Note TEXT)",
                    "CREATE TABLE empty (Id INTEGER)",
                    "INSERT INTO clips VALUES (1, 'goal', NULL)",
                    "INSERT INTO clips VALUES (2, 'save', 'replay <slow> & zoom')" })
                    using (var cmd = new OdbcCommand(sql, cn))
                        cmd.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            File.Delete(_db);
        }

        /// <summary>
        /// Polls up to 100 times, 100 ms apart (about 10 s), then returns the condition's last
        /// value. A timeout therefore shows as a false assertion, not an exception.
        /// </summary>
        static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(100);
            return condition();
        }

        [Fact]
        public void StartFillsTheBufferAndReadGivesRecordsAsXml()
        {
            var reader = new ReaderFromSql(Cs, "SELECT Id, Name, Note FROM clips ORDER BY Id", 3);
            Assert.Equal(ReaderFromSqlState.Stoped, reader.State);
            reader.Start();
            // Two rows a run: the query runs again until at least three rows are buffered
            Assert.True(WaitFor(() => reader.Count >= 4), reader.State + " " + reader.Count);
            reader.Stop();
            // Waits 1.5 s after Stop before the buffer is read.
            Thread.Sleep(1500);

            Assert.Equal(3, reader.FieldCount);
            // Field names come back in lower case ("Name" gives "name"). The indexer still finds
            // "NAME", and an unknown field reads as "".
            Assert.Equal("name", reader.GetFieldName(1));
            Assert.True(reader.Read());
            // The NULL Note becomes an empty element; each field sits on its own tab-indented line
            // ending in \r\n.
            Assert.Equal("<Record>\r\n\t<id>1</id>\r\n\t<name>goal</name>\r\n\t<note></note>\r\n</Record>", reader.GetXML());
            Assert.True(reader.Read());
            Assert.Equal("save", reader["NAME"]);
            Assert.Equal("replay <slow> & zoom", reader.GetString(2));
            // Markup in a value stays text in the record
            Assert.Equal("<Record>\r\n\t<id>2</id>\r\n\t<name>save</name>\r\n\t<note>replay &lt;slow&gt; &amp; zoom</note>\r\n</Record>", reader.GetXML());
            Assert.Equal("", reader["missing"]);
        }

        [Fact]
        public void StateFlagsTellWhatWentWrong()
        {
            var notInitialized = new ReaderFromSql();
            notInitialized.Start();
            // State is a set of flags: a reader built without a connection stops with Stoped and
            // DBIsNotInitialization together.
            Assert.True(WaitFor(() => notInitialized.State == (ReaderFromSqlState.Stoped | ReaderFromSqlState.DBIsNotInitialization)));

            var failing = new ReaderFromSql(Cs, "SELECT * FROM no_such_table", 1);
            failing.Start();
            // A query on a missing table leaves the reader Running with DBReadError rather than
            // stopping it. After Stop there is nothing to read, and GetXML gives an empty Record.
            Assert.True(WaitFor(() => failing.State == (ReaderFromSqlState.Running | ReaderFromSqlState.DBReadError)));
            failing.Stop();
            Assert.False(failing.Read());
            Assert.Equal("<Record>\r\n</Record>", failing.GetXML());

            var empty = new ReaderFromSql(Cs, "SELECT Id FROM empty", 1);
            empty.Start();
            // An empty result sets DBReadEmpty beside Running and buffers no rows.
            Assert.True(WaitFor(() => empty.State == (ReaderFromSqlState.Running | ReaderFromSqlState.DBReadEmpty)));
            empty.Stop();
            Assert.Equal(0, empty.Count);
        }
    }
}
