/*
 * Pulls rows from an ODBC query on a background loop into a shared queue of string arrays, and
 * hands them to callers one at a time as a current row that can be read by index, by lowercase
 * field name or as an XML record. Init stores the connection string, command text and minimum
 * queue size, and it must run before Start, or the loop exits at once with DBIsNotInitialization.
 * Start launches FillQueue, which opens a new connection on each pass, reruns the command until
 * the queue holds at least the minimum, then sleeps a second. Stop clears the flag that ends the
 * loop. Read dequeues under the queue's lock into the current row that the accessors use.
 */
using System;
using System.Data.Odbc;
using System.Data;
using System.Text;
using System.Collections.Generic;
using System.Collections;

namespace ElbeRex {
    public class ReaderFromSql {
        /// <summary>
        /// Loop flag, checked by FillQueue on each pass; Stop and Init clear it.
        /// </summary>
        bool _running;
        string _cs = "";
        string _cmd = "";
        /// <summary>
        /// Refill target: the loop keeps rerunning the command while fewer than this many rows are
        /// queued.
        /// </summary>
        int _minrd = 10;
        ReaderFromSqlState _state = ReaderFromSqlState.Stoped;
        Queue<string[]> _qu = new Queue<string[]>();
        /// <summary>
        /// Lowercase column names from the first reader opened after Init, reused for later passes
        /// and used as element names by GetXML.
        /// </summary>
        string[] _fldnm;
        /// <summary>
        /// Row most recently taken by Read; the indexers and GetXML read from it.
        /// </summary>
        string[] _crnt;
        delegate void GetFomDB();
        bool inited;
        /// <summary>
        /// Background loop started by Start; its state changes are reported through State.
        /// </summary>
        void FillQueue() {
            if (!inited) {
                _running = false;
                _state = ReaderFromSqlState.Stoped | ReaderFromSqlState.DBIsNotInitialization;
                return;
            }

            try {
                _state = _running ? ReaderFromSqlState.Running : ReaderFromSqlState.Stoped;
                while (_running) {
                    try {
                        using (OdbcConnection cn = new OdbcConnection(_cs)) {
                            try {
                                cn.Open();
                            } catch {
                                // The continue skips the one-second sleep below, so a failed open
                                // is retried straight away.
                                _state = ReaderFromSqlState.Running | ReaderFromSqlState.DBConnectError;
                                continue;
                            }
                            _state = ReaderFromSqlState.Running;
                            if (cn.State == ConnectionState.Open) {
                                using (OdbcCommand cmd = cn.CreateCommand()) {
                                    try {
                                        cmd.CommandText = _cmd;
                                        OdbcDataReader rd = cmd.ExecuteReader();
                                        int i;
                                        // Names are captured only while the array is empty, so the
                                        // first result's columns stay in use until Init resets
                                        // them.
                                        if (_fldnm == null || _fldnm.Length == 0) {
                                            _fldnm = new string[rd.FieldCount];
                                            for (i = 0; i < _fldnm.Length; i++) {
                                                _fldnm[i] = rd.GetName(i).ToLower();
                                            }
                                        }
                                        _state = ReaderFromSqlState.Running | (rd.HasRows ? 0 : ReaderFromSqlState.DBReadEmpty);
                                        // Example: with _minrd 10 and a query returning 4 rows,
                                        // passes queue 4, 8, then 12, and the loop ends. A query
                                        // with no rows ends it at once with DBReadEmpty set.
                                        while (_qu.Count < _minrd && rd.HasRows) {
                                            while (rd.Read()) {
                                                // The array is sized by the stored names; NULL
                                                // columns become empty strings, and any exception
                                                // from GetString is handled by the catch below,
                                                // which sets DBReadError.
                                                string[] vl = new string[_fldnm.Length];
                                                for (i = 0; i < rd.FieldCount; i++) {
                                                    if (rd.IsDBNull(i)) {
                                                        vl[i] = "";
                                                    } else {
                                                        vl[i] = rd.GetString(i);
                                                    }
                                                }
                                                // The lock is needed because Read and Count use the
                                                // queue from other threads.
                                                lock (_qu) {
                                                    _qu.Enqueue(vl);
                                                }
                                            }
                                            // The reader is closed before the command is executed
                                            // again.
                                            rd.Close();
                                            if (_qu.Count < _minrd) {
                                                rd = cmd.ExecuteReader();
                                            }
                                        }
                                    } catch {
                                        _state = ReaderFromSqlState.Running | ReaderFromSqlState.DBReadError;
                                    }
                                }
                            }
                            cn.Close();
                        }
                    } catch {
                    }
                    // Not sleeping after Stop lets the state turn to Stoped without an extra
                    // second's wait.
                    if (_running) {
                        System.Threading.Thread.Sleep(1000);
                    }
                }
                _state = ReaderFromSqlState.Stoped;
            } catch {
            }
        }
        /// <summary>
        /// inited stays false, so Start without a later Init ends at once with
        /// DBIsNotInitialization.
        /// </summary>
        public ReaderFromSql() {
            _cs = "";
            _cmd = "";
            _minrd = 10;
            _running = false;
            inited = false;
            _fldnm = new string[0];
            _crnt = new string[0];

            _state = ReaderFromSqlState.Stoped | ReaderFromSqlState.DBIsNotInitialization;
        }
        public ReaderFromSql(string ConnectionString, string CommandText, int MinRecord) {
            _running = false;
            _state = ReaderFromSqlState.Stoped;
            Init(ConnectionString, CommandText, MinRecord);
        }
        /// <summary>
        /// Finalizer clears the loop flag and empties the queue.
        /// </summary>
        ~ReaderFromSql() {
            this.Stop();
            _qu.Clear();
        }
        /// <summary>
        /// A running loop is stopped first; the queue and field names are reset, so rows and
        /// columns from an earlier command are not mixed with the new ones.
        /// </summary>
        public void Init(string ConnectionString, string CommandText, int MinRecord) {
            if ((_state & ReaderFromSqlState.Running) == ReaderFromSqlState.Running) {
                this.Stop();
            }
            _running = false;

            _cs = ConnectionString;
            _cmd = CommandText;
            _minrd = MinRecord;
            lock (_qu) {
                _qu.Clear();
            }
            _fldnm = new string[0];
            _crnt = new string[0];

            _state = ReaderFromSqlState.Stoped;
            inited = true;
        }

        public void Start() {
            if (!_running) {
                _running = true;
                // Runs FillQueue on a thread-pool thread through the delegate's asynchronous
                // invoke. The queue is shared with caller threads under its lock.
                new GetFomDB(FillQueue).BeginInvoke(null, null);
            }
        }

        /// <summary>
        /// Only clears the flag: the loop ends at its next check, which can come after the current
        /// query and sleep.
        /// </summary>
        public void Stop() {
            _running = false;
            _state = ReaderFromSqlState.Stoped;
        }


        /// <summary>
        /// On an empty queue it returns false and sets the current row to an array of nulls sized
        /// to the known fields, so the indexers return null rather than the stale row.
        /// </summary>
        public bool Read() {
            lock (_qu) {
                if (_qu.Count == 0) {
                    if (_fldnm == null) {
                        _crnt = null;
                    } else {
                        _crnt = new string[_fldnm.Length];
                    }
                    return false;
                }
                _crnt = _qu.Dequeue();
            }
            return true;
        }

        public string GetXML() {
            // Field names are used as element names; values are escaped as XML text.
            // Returns an empty Record element when no fields or no current row are known.
            string rt = "<Record>\r\n";
            if (_fldnm != null && _fldnm.Length != 0 && _crnt != null && _crnt.Length != 0) {
                for (int i = 0; i < _fldnm.Length; i++) {
                    rt += string.Format("\t<{0}>{1}</{0}>\r\n", _fldnm[i], System.Security.SecurityElement.Escape(_crnt[i]));
                }
            }
            rt += "</Record>";
            return rt;
        }

        /// <summary>
        /// Flags value: Running or Stoped, possibly ORed with an error or empty-read bit from the
        /// last pass.
        /// </summary>
        public ReaderFromSqlState State {
            get {
                return _state;
            }
        }

        /// <summary>
        /// Read under the queue's lock because the loop enqueues concurrently.
        /// </summary>
        public int Count {
            get {
                if (_qu != null) {
                    lock (_qu) {
                        return _qu.Count;
                    }
                }
                return 0;
            }
        }


        public int FieldCount {
            get {
                if (_fldnm != null && _fldnm.Length > 0) {
                    return _fldnm.Length;
                }
                return 0;
            }
        }

        /// <summary>
        /// Out-of-range indexes give an empty string rather than an exception.
        /// </summary>
        public string GetFieldName(int index) {
            if (_fldnm == null || index < 0 || index >= _fldnm.Length) {
                return "";
            }
            return _fldnm[index];
        }


        public string GetString(int index) {
            return this[index];
        }

        public string GetString(string FieldName) {
            return this[FieldName];
        }

        public string this[int index] {
            get {
                // Bounds are checked against the field names, not the length of the current row.
                if (index < 0 || index >= _fldnm.Length) {
                    return "";
                }
                return _crnt[index];
            }
        }

        public string this[string FieldName] {
            get {
                // The name is lowercased to match the stored names; IndexOf gives -1 for an
                // unknown name, which the int indexer turns into an empty string.
                return this[Array.IndexOf(_fldnm, FieldName.ToLower())];
            }
        }
    }

    /// <summary>
    /// Low values describe the loop's lifecycle; high values are condition bits ORed onto them.
    /// </summary>
    [FlagsAttribute]
    public enum ReaderFromSqlState {
        None = 0,
        Stoped = 1,
        Running = 2,
        DBConnectError = 256,
        DBReadError = 512,
        DBReadEmpty = 1024,
        DBIsNotInitialization = 2048,
    }
}
