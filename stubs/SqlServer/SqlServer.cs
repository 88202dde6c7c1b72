// Stand-in for the SQL Server that holds the ZenleLor database, which is not here. It speaks TDS 7.4
// (no encryption, no MARS) on 127.0.0.1:<port> to System.Data.SqlClient and answers from a data folder:
//   <data>/users.tsv                 one login a line: user TAB password
//   <data>/<database>/<table>.tsv    first line the columns as name:type (int, bigint, float, bit,
//                                    datetime as yyyy-MM-dd HH:mm:ss, nvarchar), one a tab; then one row
//                                    a line, fields tab-separated, NULL for null; UTF-8
// It does not evaluate SQL. SELECT @@Version names the stand-in; any other SELECT answers all rows of
// the file of the first table named after FROM (dbo. and [ ] dropped), or, with no FROM, of the
// dbo.<function> it calls; WHERE, joins and column lists are not evaluated, the file holds what the
// statement gives. EXEC GetConfig '<key>', @tp out, @vl out gives that key's type and value from
// config.tsv (columns key, type, value; NULL with no row); EXEC SetConfig '<key>', @tp, @vl stores them
// (tabs and line breaks in a value are stored as spaces). Tables and folders match without regard to case.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SqlServer
{
    public class SqlServer
    {
        public const int DefaultPort = 1433;
        const string Name = "SQL Server stand-in (stubs/SqlServer)";
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };   // SQL_Latin1_General_CP1_CI_AS: LCID 1033, sort id 52
        static readonly Encoding Unicode = Encoding.Unicode;

        readonly string _data;
        readonly TcpListener _listener;
        readonly List<TcpClient> _clients = new List<TcpClient>();
        readonly object _fileLock = new object();

        SqlServer(string dataFolder, int port)
        {
            _data = dataFolder;
            // Listens on the loopback address only, so only clients on this machine can connect;
            // SQL Server listens on the addresses its network configuration names.
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        /// <summary>
        /// Listens on 127.0.0.1:port and serves each connection on its own thread; returns at once.
        /// </summary>
        public static SqlServer Start(string dataFolder, int port)
        {
            var server = new SqlServer(dataFolder, port);
            server._listener.Start();
            new Thread(server.Accept) { IsBackground = true, Name = "SqlServer accept" }.Start();
            return server;
        }

        /// <summary>
        /// Stops listening and closes the open connections.
        /// </summary>
        public void Stop()
        {
            _listener.Stop();
            lock (_clients)
            {
                foreach (var c in _clients)
                    c.Close();
                _clients.Clear();
            }
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    var client = _listener.AcceptTcpClient();
                    client.NoDelay = true;
                    lock (_clients)
                        _clients.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true, Name = "SqlServer connection" }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        class SqlError : Exception
        {
            public readonly int Number;
            public SqlError(int number, string message) : base(message) { Number = number; }
        }

        /// <summary>
        /// One parameter of an RPC: its TYPE_INFO and value as sent (given back as they are in
        /// RETURNVALUE unless the call sets the value), and the value decoded where it is a string.
        /// </summary>
        class Param
        {
            public string Name;
            public bool Output;
            public byte[] TypeInfo, Raw;
            public string Value;
            public bool Set;
            public string NewValue;
        }

        void Serve(TcpClient client)
        {
            string folder = null;
            int packetSize = 4096;
            try
            {
                var stream = client.GetStream();
                while (true)
                {
                    var message = ReadMessage(stream, out byte type);
                    if (message == null)
                        break;
                    var w = new BinaryWriter(new MemoryStream(), Unicode);
                    if (type == 0x12)
                        PreLogin(w);
                    else if (type == 0x10)
                        folder = Login(message, w, ref packetSize);
                    else if (type == 0x06)
                        Done(w, 0xFD, 0x20, 0);
                    else if (type == 0x01 || type == 0x03)
                    {
                        bool rpc = type == 0x03;
                        try
                        {
                            if (folder == null)
                                throw new SqlError(18456, "Not logged in.");
                            if (rpc)
                                Rpc(message, folder, w);
                            else
                            {
                                int headers = BitConverter.ToInt32(message, 0);
                                Execute(Unicode.GetString(message, headers, message.Length - headers), new List<Param>(), folder, w, false);
                            }
                        }
                        catch (Exception e)
                        {
                            w.BaseStream.SetLength(0);
                            Error(w, e is SqlError s ? s.Number : 50000, e.Message);
                            Done(w, rpc ? (byte)0xFE : (byte)0xFD, 0x02, 0);
                        }
                    }
                    else
                        continue;
                    WriteMessage(stream, ((MemoryStream)w.BaseStream).ToArray(), packetSize);
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException) { }
            finally
            {
                lock (_clients)
                    _clients.Remove(client);
                client.Close();
            }
        }

        // ---- Packets ----

        static byte[] ReadExactly(Stream s, int count)
        {
            var buffer = new byte[count];
            for (int done = 0; done < count; )
            {
                int n = s.Read(buffer, done, count - done);
                if (n <= 0)
                    return null;
                done += n;
            }
            return buffer;
        }

        /// <summary>
        /// Reads the packets of one message (status bit 0 marks the last) and returns their data.
        /// </summary>
        static byte[] ReadMessage(Stream s, out byte type)
        {
            var message = new MemoryStream();
            type = 0;
            while (true)
            {
                var header = ReadExactly(s, 8);
                if (header == null)
                    return null;
                type = header[0];
                var data = ReadExactly(s, (header[2] << 8 | header[3]) - 8);
                if (data == null)
                    return null;
                message.Write(data, 0, data.Length);
                if ((header[1] & 0x01) != 0)
                    return message.ToArray();
            }
        }

        static void WriteMessage(Stream s, byte[] data, int packetSize)
        {
            byte id = 1;
            int at = 0;
            do
            {
                int n = Math.Min(packetSize - 8, data.Length - at);
                int length = n + 8;
                var packet = new byte[length];
                packet[0] = 0x04;
                packet[1] = (byte)(at + n == data.Length ? 0x01 : 0x00);
                packet[2] = (byte)(length >> 8);
                packet[3] = (byte)length;
                packet[5] = 0x33;
                packet[6] = id++;
                Buffer.BlockCopy(data, at, packet, 8, n);
                s.Write(packet, 0, length);
                at += n;
            } while (at < data.Length);
            s.Flush();
        }

        // ---- Tokens ----

        static void BVarChar(BinaryWriter w, string s)
        {
            w.Write((byte)s.Length);
            w.Write(Unicode.GetBytes(s));
        }

        static void Token(BinaryWriter w, byte token, Action<BinaryWriter> body)
        {
            var b = new BinaryWriter(new MemoryStream(), Unicode);
            body(b);
            var bytes = ((MemoryStream)b.BaseStream).ToArray();
            w.Write(token);
            w.Write((ushort)bytes.Length);
            w.Write(bytes);
        }

        static void Done(BinaryWriter w, byte token, ushort status, long count)
        {
            w.Write(token);
            w.Write(status);
            w.Write((ushort)0xC1);
            w.Write(count);
        }

        static void Error(BinaryWriter w, int number, string message)
        {
            Token(w, 0xAA, b =>
            {
                b.Write(number);
                b.Write((byte)1);
                b.Write((byte)16);
                b.Write((ushort)message.Length);
                b.Write(Unicode.GetBytes(message));
                BVarChar(b, "SqlServer");
                BVarChar(b, "");
                b.Write(1);
            });
        }

        static void EnvChange(BinaryWriter w, byte type, string newValue, string oldValue)
        {
            Token(w, 0xE3, b => { b.Write(type); BVarChar(b, newValue); BVarChar(b, oldValue); });
        }

        // ---- Pre-login and login ----

        static void PreLogin(BinaryWriter w)
        {
            // VERSION, ENCRYPTION (2 = not supported), INSTOPT, THREADID, MARS (off), TERMINATOR
            var options = new[] { new byte[] { 12, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                w.Write(new[] { (byte)i, (byte)(offset >> 8), (byte)offset, (byte)0, (byte)options[i].Length });
                offset += options[i].Length;
            }
            w.Write((byte)0xFF);
            foreach (var o in options)
                w.Write(o);
        }

        /// <summary>
        /// Checks LOGIN7's user, password and database; returns the database's folder, or null when refused.
        /// </summary>
        string Login(byte[] d, BinaryWriter w, ref int packetSize)
        {
            string Field(int at) => Unicode.GetString(d, BitConverter.ToUInt16(d, at), BitConverter.ToUInt16(d, at + 2) * 2);
            string user = Field(40), database = Field(68);
            var password = new byte[BitConverter.ToUInt16(d, 46) * 2];
            for (int i = 0; i < password.Length; i++)
            {
                int b = d[BitConverter.ToUInt16(d, 44) + i] ^ 0xA5;
                password[i] = (byte)(b << 4 | b >> 4);
            }
            // An empty database in LOGIN7 opens master here; SQL Server opens the login's default
            // database instead.
            if (database == "")
                database = "master";
            string users = Path.Combine(_data, "users.tsv");
            string folder = Find(_data, database, true);
            // Any user and password pair found as a line of users.tsv may open every database that
            // has a folder; SQL Server also checks that the login has access to the database it
            // asks for.
            if (!File.Exists(users) || !File.ReadAllLines(users).Contains(user + "\t" + Unicode.GetString(password)))
                Error(w, 18456, "Login failed for user '" + user + "'.");
            else if (folder == null)
                Error(w, 4060, "Cannot open database \"" + database + "\" requested by the login: the stand-in has no folder for it. The login failed.");
            else
            {
                int asked = BitConverter.ToInt32(d, 8);
                if (asked >= 512 && asked <= 32767)
                    packetSize = asked;
                EnvChange(w, 1, database, "master");
                Token(w, 0xE3, b => { b.Write((byte)7); b.Write((byte)Collation.Length); b.Write(Collation); b.Write((byte)0); });
                EnvChange(w, 4, packetSize.ToString(CultureInfo.InvariantCulture), "4096");
                Token(w, 0xAD, b =>
                {
                    b.Write((byte)1);
                    b.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                    BVarChar(b, Name);
                    b.Write(new byte[] { 12, 0, 0x07, 0xD0 });
                });
                Done(w, 0xFD, 0, 0);
                return folder;
            }
            Done(w, 0xFD, 0x02, 0);
            return null;
        }

        /// <summary>
        /// The file or folder in dir named name (a file: name.tsv), matched without regard to case.
        /// </summary>
        static string Find(string dir, string name, bool folder)
        {
            if (!Directory.Exists(dir))
                return null;
            var entries = folder ? Directory.GetDirectories(dir) : Directory.GetFiles(dir, "*.tsv");
            return entries.FirstOrDefault(e => string.Equals(folder ? Path.GetFileName(e) : Path.GetFileNameWithoutExtension(e), name, StringComparison.OrdinalIgnoreCase));
        }

        // ---- RPC ----

        /// <summary>
        /// An RPC to sp_executesql (id 10): its statement runs with the parameters after the declarations.
        /// </summary>
        void Rpc(byte[] d, string folder, BinaryWriter w)
        {
            int p = BitConverter.ToInt32(d, 0);
            // Only sp_executesql, called by its well-known procedure id, is served; a call by
            // procedure name or by any other id fails with 2812, while SQL Server runs any stored
            // procedure it has.
            if (BitConverter.ToUInt16(d, p) != 0xFFFF || BitConverter.ToUInt16(d, p + 2) != 10)
                throw new SqlError(2812, "The stand-in runs no procedure call but sp_executesql.");
            p += 6;   // 0xFFFF, the id, then option flags
            var all = new List<Param>();
            while (p < d.Length && d[p] < 0x80)   // 0xFF/0x80 would start a further RPC of the batch
                all.Add(ReadParam(d, ref p));
            string statement = all.Count > 0 ? all[0].Value : null;
            var args = all.Skip(2).ToList();
            if (statement == null)
                throw new SqlError(50000, "sp_executesql without a statement.");
            // Only the first RPC of a batch runs, and any later ones in the same message are
            // dropped; SQL Server runs each RPC of the batch.
            Execute(statement, args, folder, w, true);
            w.Write((byte)0x79);   // RETURNSTATUS 0
            w.Write(0);
            for (int i = 0; i < all.Count; i++)
            {
                var a = all[i];
                if (!a.Output)
                    continue;
                w.Write((byte)0xAC);
                w.Write((ushort)i);
                BVarChar(w, a.Name);
                w.Write((byte)0x01);
                w.Write(0);
                w.Write((ushort)0x0001);
                w.Write(a.TypeInfo);
                if (a.Set)
                    WriteString(w, BitConverter.ToUInt16(a.TypeInfo, 1), a.NewValue);
                else
                    w.Write(a.Raw);
            }
            Done(w, 0xFE, 0, 0);
        }

        static Param ReadParam(byte[] d, ref int p)
        {
            var a = new Param();
            int n = d[p++];
            a.Name = Unicode.GetString(d, p, n * 2);
            p += n * 2;
            a.Output = (d[p++] & 0x01) != 0;
            int start = p;
            byte t = d[p++];
            int lengthSize, fixedLength = 0;
            bool plp = false, unicode = t == 0xE7 || t == 0xEF || t == 0x63;
            switch (t)
            {
                case 0x1F: lengthSize = 0; break;
                case 0x30: case 0x32: lengthSize = 0; fixedLength = 1; break;
                case 0x34: lengthSize = 0; fixedLength = 2; break;
                case 0x38: case 0x3A: case 0x3B: case 0x7A: lengthSize = 0; fixedLength = 4; break;
                case 0x3C: case 0x3D: case 0x3E: case 0x7F: lengthSize = 0; fixedLength = 8; break;
                case 0x24: case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: lengthSize = 1; p++; break;
                case 0x6A: case 0x6C: lengthSize = 1; p += 3; break;                 // length, precision, scale
                case 0x28: lengthSize = 1; break;                                     // date
                case 0x29: case 0x2A: case 0x2B: lengthSize = 1; p++; break;          // scale
                case 0xA5: case 0xAD: lengthSize = 2; plp = BitConverter.ToUInt16(d, p) == 0xFFFF; p += 2; break;
                case 0xA7: case 0xAF: case 0xE7: case 0xEF: lengthSize = 2; plp = BitConverter.ToUInt16(d, p) == 0xFFFF; p += 7; break;
                case 0x22: lengthSize = 4; p += 4; break;
                case 0x23: case 0x63: lengthSize = 4; p += 9; break;
                default: throw new SqlError(50000, "The stand-in reads no parameter of type 0x" + t.ToString("X2") + ".");
            }
            a.TypeInfo = d.Skip(start).Take(p - start).ToArray();
            start = p;
            byte[] value = null;
            if (plp)
            {
                ulong total = BitConverter.ToUInt64(d, p);
                p += 8;
                if (total != ulong.MaxValue)
                {
                    var chunks = new MemoryStream();
                    for (int chunk; (chunk = BitConverter.ToInt32(d, p)) != 0; p += 4 + chunk)
                        chunks.Write(d, p + 4, chunk);
                    p += 4;
                    value = chunks.ToArray();
                }
            }
            else
            {
                long length = lengthSize == 0 ? fixedLength : lengthSize == 1 ? d[p] : lengthSize == 2 ? BitConverter.ToUInt16(d, p) : BitConverter.ToUInt32(d, p);
                p += lengthSize;
                bool isNull = lengthSize == 2 ? length == 0xFFFF : lengthSize == 4 && length == 0xFFFFFFFF;
                if (!isNull)
                {
                    value = d.Skip(p).Take((int)length).ToArray();
                    p += (int)length;
                }
            }
            a.Raw = d.Skip(start).Take(p - start).ToArray();
            if (unicode && value != null)
                a.Value = Unicode.GetString(value);
            return a;
        }

        /// <summary>
        /// A string value (or NULL) for an nvarchar of max bytes, as PLP where max is 0xFFFF.
        /// </summary>
        static void WriteString(BinaryWriter w, int max, string value)
        {
            var bytes = value == null ? null : Unicode.GetBytes(max == 0xFFFF ? value : value.Substring(0, Math.Min(value.Length, max / 2)));
            if (max != 0xFFFF)
                w.Write((ushort)(bytes == null ? 0xFFFF : bytes.Length));
            else if (bytes == null)
                w.Write(ulong.MaxValue);
            else
            {
                w.Write((ulong)bytes.Length);
                if (bytes.Length > 0)
                {
                    w.Write(bytes.Length);
                    w.Write(bytes);
                }
                w.Write(0);
            }
            if (bytes != null && max != 0xFFFF)
                w.Write(bytes);
        }

        // ---- Statements ----

        void Execute(string statement, List<Param> args, string folder, BinaryWriter w, bool rpc)
        {
            // The whole text is handled as one statement, so a batch of several statements runs
            // only as far as the patterns below match its start; SQL Server runs each statement in
            // turn.
            string s = statement.Trim().TrimEnd(';').Trim();
            var exec = Regex.Match(s, @"^EXEC(?:UTE)?\s+(?:dbo\.)?\[?(\w+)\]?(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (exec.Success)
            {
                var values = Regex.Matches(exec.Groups[2].Value, @"N?'(?:[^']|'')*'|@\w+|[-\w.]+").Cast<Match>().Select(m => m.Value)
                    .Where(v => !Regex.IsMatch(v, "^OUT(PUT)?$", RegexOptions.IgnoreCase)).ToList();
                Param Arg(int i) => i < values.Count ? args.FirstOrDefault(a => string.Equals(a.Name, values[i], StringComparison.OrdinalIgnoreCase)) : null;
                string Value(int i) => i >= values.Count ? null : values[i].StartsWith("@") ? Arg(i)?.Value
                    : values[i].EndsWith("'") ? values[i].Substring(values[i].IndexOf('\'') + 1).TrimEnd('\'').Replace("''", "'")
                    : values[i].Equals("NULL", StringComparison.OrdinalIgnoreCase) ? null : values[i];
                string file = Path.Combine(folder, "config.tsv");
                switch (exec.Groups[1].Value.ToLowerInvariant())
                {
                    case "getconfig":
                        string[] row;
                        lock (_fileLock)
                            row = ConfigRow(file, Value(0));
                        for (int i = 1; i <= 2; i++)
                            if (Arg(i) != null && Arg(i).Output && Arg(i).TypeInfo[0] is 0xE7 or 0xEF)
                            {
                                Arg(i).Set = true;
                                Arg(i).NewValue = row == null ? null : row[i];
                            }
                        return;
                    case "setconfig":
                        lock (_fileLock)
                            SetConfig(file, Value(0), Value(1), Value(2));
                        return;
                }
                throw new SqlError(2812, "Could not find stored procedure '" + exec.Groups[1].Value + "'.");
            }
            // INSERT, UPDATE, DELETE and every other statement except SELECT and EXEC fail with
            // 50000 here; SQL Server runs them.
            if (!Regex.IsMatch(s, @"^SELECT\b", RegexOptions.IgnoreCase))
                throw new SqlError(50000, "The SQL Server stand-in does not run: " + s);
            if (Regex.IsMatch(s, @"^SELECT\s+@@VERSION$", RegexOptions.IgnoreCase))
            {
                Result(w, new[] { "" }, new[] { "nvarchar" }, new List<object[]> { new object[] { Name + ", TDS 7.4" } }, rpc);
                return;
            }
            string table;
            // Whatever WHERE, JOIN, TOP, ORDER BY or column list the statement has, the whole file
            // of the first table after FROM comes back, in file order; SQL Server filters, sorts
            // and projects the rows.
            var from = Regex.Match(s, @"\bFROM\s+((?:\[[^\]]+\]|[\w#]+)(?:\s*\.\s*(?:\[[^\]]+\]|\w+))*)", RegexOptions.IgnoreCase);
            if (from.Success)
                table = Regex.Replace(from.Groups[1].Value, @"[\[\]\s]", "");
            else
            {
                var function = Regex.Match(s, @"\bdbo\.\[?(\w+)\]?\s*\(", RegexOptions.IgnoreCase);
                // A SELECT without FROM, such as SELECT 1, fails here unless it calls a dbo
                // function; SQL Server evaluates the expressions.
                if (!function.Success)
                    throw new SqlError(50000, "The SQL Server stand-in does not run: " + s);
                table = function.Groups[1].Value;
            }
            if (table.StartsWith("dbo.", StringComparison.OrdinalIgnoreCase))
                table = table.Substring(4);
            string path = Find(folder, table, false);
            if (path == null)
                throw new SqlError(208, "Invalid object name '" + table + "'.");
            string[] lines;
            lock (_fileLock)
                lines = File.ReadAllLines(path, Encoding.UTF8);
            var header = lines[0].Split('\t');
            var names = header.Select(h => h.Split(':')[0]).ToArray();
            var types = header.Select(h => h.Contains(':') ? h.Substring(h.IndexOf(':') + 1).Trim().ToLowerInvariant() : "nvarchar").ToArray();
            var rows = lines.Skip(1).Where(l => l.Length > 0).Select(l =>
            {
                var f = l.Split('\t');
                return types.Select((t, i) => i >= f.Length || f[i] == "NULL" ? null : Parse(t, f[i], path)).ToArray();
            }).ToList();
            Result(w, names, types, rows, rpc);
        }

        static object Parse(string type, string text, string file)
        {
            var c = CultureInfo.InvariantCulture;
            switch (type)
            {
                case "int": return int.Parse(text, c);
                case "bigint": return long.Parse(text, c);
                case "float": return double.Parse(text, c);
                case "bit": return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
                case "datetime": return DateTime.ParseExact(text, new[] { "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss.FFF", "yyyy-MM-dd" }, c, DateTimeStyles.None);
                case "nvarchar": return text;
            }
            throw new SqlError(50000, file + ": no column type " + type + ".");
        }

        /// <summary>
        /// config.tsv's row (key, type, value) for key, or null.
        /// </summary>
        static string[] ConfigRow(string file, string key)
        {
            if (!File.Exists(file))
                return null;
            var lines = File.ReadAllLines(file, Encoding.UTF8);
            var columns = ConfigColumns(lines[0]);
            return lines.Skip(1).Select(l => l.Split('\t')).Where(f => f.Length > columns.Max() && string.Equals(f[columns[0]], key, StringComparison.OrdinalIgnoreCase))
                .Select(f => columns.Select(i => f[i] == "NULL" ? null : f[i]).ToArray()).FirstOrDefault();
        }

        static int[] ConfigColumns(string header)
        {
            var names = header.Split('\t').Select(h => h.Split(':')[0].Trim().ToLowerInvariant()).ToList();
            var columns = new[] { names.IndexOf("key"), names.IndexOf("type"), names.IndexOf("value") };
            if (columns.Min() < 0)
                throw new SqlError(50000, "config.tsv has no key, type and value columns.");
            return columns;
        }

        static void SetConfig(string file, string key, string type, string value)
        {
            var lines = File.Exists(file) ? File.ReadAllLines(file, Encoding.UTF8).ToList() : new List<string> { "key:nvarchar\ttype:nvarchar\tvalue:nvarchar" };
            var columns = ConfigColumns(lines[0]);
            string Field(string v) => v == null ? "NULL" : Regex.Replace(v, "\r\n|[\t\r\n]", " ");
            int at = lines.FindIndex(1, l => { var f = l.Split('\t'); return f.Length > columns[0] && string.Equals(f[columns[0]], key, StringComparison.OrdinalIgnoreCase); });
            var fields = at < 0 ? Enumerable.Repeat("NULL", lines[0].Split('\t').Length).ToArray() : lines[at].Split('\t');
            fields[columns[0]] = Field(key);
            fields[columns[1]] = Field(type);
            fields[columns[2]] = Field(value);
            if (at < 0)
                lines.Add(string.Join("\t", fields));
            else
                lines[at] = string.Join("\t", fields);
            File.WriteAllLines(file, lines, new UTF8Encoding(false));
        }

        // ---- Results ----

        /// <summary>
        /// COLMETADATA, a ROW per row and DONE (DONEINPROC in an RPC, more to follow) with the count.
        /// nvarchar columns go as nvarchar(4000), or as nvarchar(max) (PLP) when a value is longer.
        /// </summary>
        static void Result(BinaryWriter w, string[] names, string[] types, List<object[]> rows, bool rpc)
        {
            // Column types come from the file header, and an nvarchar column is sent as
            // nvarchar(max) only when some value is longer than 4000 characters; SQL Server sends
            // the column's declared type whatever the values.
            var plp = types.Select((t, i) => t == "nvarchar" && rows.Any(r => r[i] is string s && s.Length > 4000)).ToArray();
            w.Write((byte)0x81);
            w.Write((ushort)names.Length);
            for (int i = 0; i < names.Length; i++)
            {
                w.Write(0);
                w.Write((ushort)0x0001);   // nullable
                switch (types[i])
                {
                    case "int": w.Write(new byte[] { 0x26, 4 }); break;
                    case "bigint": w.Write(new byte[] { 0x26, 8 }); break;
                    case "float": w.Write(new byte[] { 0x6D, 8 }); break;
                    case "bit": w.Write(new byte[] { 0x68, 1 }); break;
                    case "datetime": w.Write(new byte[] { 0x6F, 8 }); break;
                    default: w.Write((byte)0xE7); w.Write((ushort)(plp[i] ? 0xFFFF : 8000)); w.Write(Collation); break;
                }
                BVarChar(w, names[i]);
            }
            foreach (var row in rows)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < row.Length; i++)
                {
                    var v = row[i];
                    if (types[i] == "nvarchar")
                        WriteString(w, plp[i] ? 0xFFFF : 8000, (string)v);
                    else if (v == null)
                        w.Write((byte)0);
                    else
                    {
                        w.Write((byte)(v is bool ? 1 : v is int ? 4 : 8));
                        switch (v)
                        {
                            case int n: w.Write(n); break;
                            case long l: w.Write(l); break;
                            case double f: w.Write(f); break;
                            case bool b: w.Write(b); break;
                            case DateTime t:   // days since 1900-01-01, then 1/300 s since midnight
                                w.Write((int)(t.Date - new DateTime(1900, 1, 1)).TotalDays);
                                w.Write((int)Math.Min(Math.Round(t.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond), 300 * 86400 - 1));
                                break;
                        }
                    }
                }
            }
            Done(w, rpc ? (byte)0xFF : (byte)0xFD, (ushort)(rpc ? 0x11 : 0x10), rows.Count);
        }

        static void Main(string[] args)
        {
            string data = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            int port = args.Length > 1 ? int.Parse(args[1]) : DefaultPort;
            var server = Start(data, port);
            Console.WriteLine("SQL Server stand-in on 127.0.0.1," + port + " serving " + data + "; Enter stops it.");
            Console.ReadLine();
            server.Stop();
        }
    }
}
