/*
 * Keeps key=value settings in a case-insensitive dictionary, loaded from a ".slini" file or parsed
 * from an INI-style string. _src holds a snapshot taken at the last load or save, so SaveFile
 * writes only when _prm differs from it. ReadFile reads a default.slini from the same folder first
 * and then the file itself, and because the Content setter merges, the file's values override the
 * defaults. Saves write UTF-16 text and then restore the stored creation and last-write times onto
 * the file.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace ZenleLor.Common
{
    /// <summary>
    /// Class to processing ini-files
    /// </summary>
    public class SLIni
    {
        string _fname = "";
        /// <summary>
        /// Both dictionaries compare keys ignoring case under the current culture, so "Key" and
        /// "KEY" are one entry.
        /// </summary>
        Dictionary<string, string> _prm = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
        Dictionary<string, string> _src = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
        /// <summary>
        /// Taken from the file when it is loaded (or from the current time otherwise) and written
        /// back after each save, so saving leaves the file's reported timestamps as they were.
        /// </summary>
        DateTime CreationTime;
        DateTime LastWriteTime;
        /// <summary>
        /// Holds the last exception from reading or saving; ReadFile, SaveFile and SaveAs clear it
        /// when they start.
        /// </summary>
        Exception _ex = null;

        /// <summary>
        /// Class constructorn, loading slini-file
        /// </summary>
        /// <param name="SLIniFile">path to slini-file or INI-structured string</param>
        public SLIni(string SLIniFile)
        {
            CreationTime = DateTime.Now;
            LastWriteTime = DateTime.Now;

            _fname = "";
            // Only names ending in ".slini" (any case) are treated as paths. Any other string is
            // parsed as INI text and leaves _fname empty. ReadFile runs even when the file does
            // not exist.
            if (SLIniFile.EndsWith(".slini", StringComparison.CurrentCultureIgnoreCase))
            {
                _fname = SLIniFile;
                if (File.Exists(_fname))
                {
                    FileInfo fi = new FileInfo(_fname);
                    CreationTime = fi.CreationTime;
                    LastWriteTime = fi.LastWriteTime;
                }
                ReadFile();
            }
            else Content = SLIniFile;
        }

        /// <summary>
        /// Загрузка файла
        /// </summary>
        /// <returns></returns>
        public bool ReadFile()
        {

            // rd tracks default.slini and prd tracks the file itself; the method returns true if
            // either one was read.
            bool rd = true, prd = true;
            _ex = null;
            _src.Clear();
            _prm.Clear();

            // Defaults are loaded before the file, so for a shared key the file's value wins,
            // while keys found only in default.slini stay.
            string spath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(_fname), "default.slini");
            if (File.Exists(spath))
            {
                try
                {
                    // With byte-order-mark detection on, files saved as UTF-16 by this class are
                    // read back correctly; text without a BOM uses the system default encoding.
                    using (StreamReader ss = new StreamReader(spath, System.Text.Encoding.Default, true))
                    {
                        Content = ss.ReadToEnd();
                        ss.Close();
                    }
                }
                catch
                {
                    rd = false;
                }
            }
            else
            {
                rd = false;
            }

            if (File.Exists(_fname))
            {
                try
                {
                    using (StreamReader ss = new StreamReader(_fname, System.Text.Encoding.Default, true))
                    {
                        Content = ss.ReadToEnd();
                        ss.Close();
                    }
                }
                catch (Exception ex)
                {
                    _ex = ex;
                    prd = false;
                }
            }
            else
            {
                prd = false;
            }

            // Takes the snapshot after loading, defaults included, so FileChanged reports false
            // until something is edited.
            foreach (string key in _prm.Keys)
                _src.Add(key, _prm[key]);         // duplicate
            return rd|prd;
        }

        /// <summary>
        /// True when the key counts differ, a key is missing from the snapshot, or a value differs
        /// in a case-sensitive, culture-aware comparison.
        /// </summary>
        bool FileChanged()
        {
            {
                if (_prm.Count != _src.Count) return true;
                foreach (string key in _prm.Keys)
                {
                    if (!_src.ContainsKey(key)) return true;
                    if (!_prm[key].Equals(_src[key], StringComparison.CurrentCulture)) return true;
                }
                return false;
            }
        }

        public bool SaveFile()
        {
            bool rd = true;
            _ex = null;
            try
            {
                // When nothing changed, no write happens and the method returns true.
                if (FileChanged())
                {
                    using (StreamWriter ss = new StreamWriter(_fname, false, Encoding.Unicode))
                    {
                        foreach (string key in _prm.Keys)
                            ss.WriteLine("{0}={1}", key, _prm[key]);

                        ss.Close();
                        FileInfo fi = new FileInfo(_fname);
                        // These run after Close, so the restored times are applied to the finished
                        // file.
                        fi.CreationTime = CreationTime;
                        fi.LastWriteTime = LastWriteTime;
                    }
                    // duplicate
                    _src = new Dictionary<string, string>(_prm, StringComparer.CurrentCultureIgnoreCase);
                }
            }
            catch (Exception ex)
            {
                _ex = ex;
                rd = false;
            }
            return rd;
        }

        public string SLIniFile
        {
            set
            {
                // ReadFile clears both dictionaries even when it fails, so the previous name and
                // contents are backed up and restored if neither file could be read. Only
                // CreationTime is refreshed on success.
                string bkfn = _fname;
                Dictionary<string, string> bkprm = new Dictionary<string, string>(_prm, StringComparer.CurrentCultureIgnoreCase);
                Dictionary<string, string> bksrc = new Dictionary<string, string>(_src, StringComparer.CurrentCultureIgnoreCase);
                _fname = value;
                if (ReadFile())
                {
                    FileInfo fi = new FileInfo(_fname);
                    CreationTime = fi.CreationTime;
                }
                else { _fname = bkfn; _prm = bkprm; _src = bksrc; }
            }
            get
            {
                return _fname;
            }
        }

        public string GetValue(string Key)
        {
            if (_prm.ContainsKey(Key))
                return _prm[Key];
            // A missing key returns an empty string.
            return System.String.Empty;
        }

        public string Content
        {
            get
            {
                StringBuilder ss = new StringBuilder();
                foreach (string key in _prm.Keys)
                    ss.AppendLine(String.Format("{0}={1}", key, _prm[key]));
                return ss.ToString();
            }
            set
            {
                // Merges into a copy of the existing values instead of replacing them. Each line
                // is split at its first '=', and key and value are trimmed. Lines without '=' are
                // ignored, and later duplicates win. Example: "a = 1\nb=x=y\nc" adds a="1" and
                // b="x=y".
                Dictionary<string, string> tmpdic = new Dictionary<string, string>(_prm, StringComparer.CurrentCultureIgnoreCase);

                string[] ks = value.Trim().Replace("\r", "").Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string s in ks)
                {
                    string[] ps = s.Split(new char[] { '=' }, 2, StringSplitOptions.None);
                    if (ps.Length == 2)
                    {
                        ps[0] = ps[0].Trim();
                        if (tmpdic.ContainsKey(ps[0])) tmpdic[ps[0]] = ps[1].Trim();
                        else tmpdic.Add(ps[0], ps[1].Trim());
                    }
                }
                // The copy keeps the case-insensitive comparer for keys.
                _prm = new Dictionary<string, string>(tmpdic, StringComparer.CurrentCultureIgnoreCase);
            }
        }

        /// <param name="NewFileName">Path and name of a new slini-file</param>
        /// <returns>File successfully saved</returns>
        public bool SaveAs(string NewFileName)
        {
            // Writes even when nothing changed. On success, it switches _fname to the new path and
            // refreshes the snapshot; on failure, _fname is unchanged.
            bool rd = true;
            _ex = null;
            try
            {
                using (StreamWriter ss = new StreamWriter(NewFileName, false, Encoding.Unicode))
                {
                    foreach (string key in _prm.Keys)
                        ss.WriteLine("{0}={1}", key, _prm[key]);

                    ss.Close();
                    FileInfo fi = new FileInfo(NewFileName);
                    fi.CreationTime = CreationTime;
                    fi.LastWriteTime = LastWriteTime;
                }
                // duplicate
                _src = new Dictionary<string, string>(_prm, StringComparer.CurrentCultureIgnoreCase);
                _fname = NewFileName;
            }
            catch (Exception ex)
            {
                _ex = ex;
                rd = false;
            }
            return rd;
        }

        /// <summary>
        /// Set value by KEY or clear value for KEY if KEY exists
        /// </summary>
        /// <param name="Key">KEY-parameter</param>
        /// <param name="Value">VALUE parameter or null if you need remove KEY</param>
        public void SetValue(string Key, string Value)
        {
            // A null or empty key is ignored, and a null or empty value removes the key.
            if (string.IsNullOrEmpty(Key)) return;
            if (string.IsNullOrEmpty(Value))
            { _prm.Remove(Key); return; }

            if (_prm.ContainsKey(Key))
            {
                if (_prm[Key] != Value) _prm[Key] = Value;
            }
            else _prm.Add(Key, Value);
        }

        public void RemoveKey(string Key)
        {
            if (_prm.ContainsKey(Key)) _prm.Remove(Key);
        }

        /// <summary>
        /// List of keys in INI-file
        /// </summary>
        public Dictionary<string, string>.KeyCollection Keys
        {
            get
            {
                // The returned collection is a live view of the current dictionary; after a
                // Content assignment or a failed file switch replaces _prm, an earlier collection
                // still reflects the old dictionary.
                return _prm.Keys;
            }
        }

        /// <summary>
        /// Value by KEY
        /// </summary>
        /// <param name="Key">Dictionary key</param>
        public string this[string Key]
        {
            get
            {
                return GetValue(Key);
            }
            set
            {
                // Assigning null or an empty string through the indexer removes the key.
                SetValue(Key, value);
            }
        }

        public override bool Equals(object obj)
        {
            // A string argument is loaded as a ".slini" path or parsed as INI text through the
            // constructor; any type other than SLIni or string compares unequal.
            SLIni sini = obj.GetType().Equals(typeof(SLIni))
            ? (SLIni)obj
            : (obj.GetType().Equals(typeof(string))) ? new SLIni((string)obj) : null;

            if (sini == null) return false;
            // Compares key counts, then each value case-sensitively; keys are matched ignoring
            // case.
            if(sini.Keys.Count != this._prm.Count) return false;
            foreach (String key in sini.Keys)
            {
                if (!_prm.ContainsKey(key)) return false;
                if (!sini[key].Equals(_prm[key], StringComparison.CurrentCulture)) return false;
            }
            return true;
        }

        /// <param name="A">SLIni or String file name</param>
        /// <param name="B">SLIni or String file name</param>
        /// <returns>true if contents is same</returns>
        public static bool Equals(object A, object B)
        {
            // Converts A the same way as the instance Equals, then compares it with B through that
            // method.
            SLIni sini = A.GetType().Equals(typeof(SLIni))
            ? (SLIni)A
            : (A.GetType().Equals(typeof(string))) ? new SLIni((string)A) : null;
            if (sini == null) return false;
            return sini.Equals(B);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
