/*
 * Builds filter strings for file dialogs from the formats that an SLTMMovieCreator object reports,
 * and converts between seconds, frame counts, timecode text, DateTime and TimeSpan. It also models
 * a keyboard shortcut. GetAllMediaFilters calls GetMediaFilters twice, once for films and once for
 * images, and merges the two lists so a combined all-types entry comes first. clHotKey holds a set
 * of keys plus modifier flags. It is filled from a key event or parsed from text, turned back into
 * text through sKeys, and tested against the live keyboard or against another shortcut.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using MovieListLibraryLib;
using System.Reflection;

namespace MivaRia
{
    public class CommonMethods : Window
    {
        static TransString ts_Allfiles = "#All files (*.*) |*.*";
        static TransString ts_Allsupportedimages = "#All supported images |";
        static TransString ts_Allsupportedvideoformats = "#All supported video formats |";
        static TransString ts_Allsupportedtypes = "#All supported types";

        /// <summary>
        /// The film fallback is a single all-files entry, so fil.Count &gt; 1 means film formats
        /// were found. Example: a film entry '... video formats |*.avi;*.mp4' and an image entry
        /// '... images |*.png' give, at index 0, the all-types label followed by
        /// '|*.avi;*.mp4;*.png'. The film combined entry then sits at index 1 and the image
        /// combined entry at index 2. Only the combined image entry is taken. When no film formats
        /// were found, it is appended after all files.
        /// </summary>
        static public List<string> GetAllMediaFilters() // получить все фильтры (например, для OpenFileDialog)
        {
            List<string> fil = GetMediaFilters() ?? new List<string> { ts_Allfiles };
            List<string> filimg = GetMediaFilters(true) ?? new List<string>();

            if (filimg.Count > 1)
            {
                string ItemToInsert = filimg[0];
                if (fil.Count > 1)
                {
                    fil.Insert(1, ItemToInsert);
                    string AllFilesAndImagesFilter = fil[0] + ";" + ItemToInsert.Remove(0, ItemToInsert.IndexOf("|") + 1);
                    // Replaces everything before the first '|' with the all-types label and keeps
                    // the merged pattern list.
                    AllFilesAndImagesFilter = ts_Allsupportedtypes + AllFilesAndImagesFilter.Remove(0, AllFilesAndImagesFilter.IndexOf("|"));
                    fil.Insert(0, AllFilesAndImagesFilter);
                }
                else fil.Add(ItemToInsert);
            }

            return fil;
        }

        /// <summary>
        /// The list it builds starts with a label plus every extension joined by ';', then the
        /// all-files entry, then one 'label|pattern' item per format. Films expect a string array
        /// from GetFilters, and images expect a single string. For films, an exception or a
        /// non-array result returns null.
        /// </summary>
        static public List<string> GetMediaFilters(bool Images = false) // фильтр для OpenFileDialog
        {
            bool isTrueFilter = true;
            SLTMMovieCreator MC = new SLTMMovieCreatorClass();
            ISLTMMovieFilter mc = (ISLTMMovieFilter)MC;

            List<string> fil = new List<string> { ts_Allfiles };
            string[] filter = null;
            string sFilters = "";
            try
            {
                if (Images)
                {
                    sFilters = mc.GetFilters(SLTMMovieType.eMovieType_Image) as string;
                    filter = new string[] { sFilters };
                }
                else
                {
                    filter = mc.GetFilters(SLTMMovieType.eMovieType_Film) as string[];
                }
            }
            catch
            {
                isTrueFilter = false;
            }
            if (filter == null)
            {
                isTrueFilter = false;
            }

            if (isTrueFilter)
            {
                string extAll = "";
                foreach (string s in filter)
                {
                    string f = s;
                    var ff = s.Split(new char[] { '|' });
                    int cf = ff.Count();
                    // Pipe-separated parts are taken two at a time as description and pattern, and
                    // an odd trailing part is dropped.
                    for (int j = 0; j < cf - 1; j += 2)
                    {
                        fil.Add(ff[j] + "|" + ff[j + 1]);
                    }
                    // Collects the text inside each parenthesis pair. For example, 'AVI
                    // (*.avi)|*.avi|MPEG (*.mpg;*.mpeg)|*.mpg;*.mpeg' adds '*.avi;*.mpg;*.mpeg'. A
                    // ';' is added only when extAll does not already end with one, and this holds
                    // across all strings.
                    for (; ; )
                    {
                        int ind1 = f.IndexOf("(");
                        if (ind1 == -1) break;
                        int ind2 = f.IndexOf(")");
                        if (extAll != "" && extAll[extAll.Length - 1] != ';')
                            extAll += ";";
                        extAll += f.Substring(ind1 + 1, ind2 - ind1 - 1);
                        f = f.Substring(ind2 + 1);
                    }
                }
                string ItemToInsert = Images ? ts_Allsupportedimages : ts_Allsupportedvideoformats;
                fil.Insert(0, ItemToInsert + extAll);
            }
            else
            {
                return null;
            }

            return fil;
        }

        /// <summary>
        /// Formats h:mm:ss.ff, where ff is the frame within the second: milliseconds divided by the
        /// frame length, truncated. At 25 fps, 1.52 s gives 520 / 40 = 13, so '0:00:01.13'. A zero
        /// frame rate is treated as 25.
        /// </summary>
        static public string DurationToString(double Duration, double FrameRate) // длительность в строку
        {
            if (FrameRate == 0)  FrameRate = 25;
            TimeSpan ts = TimeSpan.FromSeconds(Duration);
            string str = string.Format("{0}:{1, 2:d2}:{2, 2:d2}.{3, 2:d2}", ts.Hours, ts.Minutes, ts.Seconds, (int)(ts.Milliseconds / (1000/FrameRate)));

            return str;
        }

        public static string DurationShotsToString(int DurationShots, double FrameRate) // to string
        {
            if (FrameRate == 0) FrameRate = 25;
            // Frames are turned into seconds first: 50 frames at 25 fps is 2 s, which gives
            // '0:00:02.00'.
            return DurationToString(DurationShots / FrameRate, FrameRate);
        }

        static public DateTime DurationToDateTime(double Duration) // длительность в DateTime
        {
            TimeSpan ts = TimeSpan.FromSeconds(Duration);
            // Places the hour, minute, second and millisecond parts on 1 January of year 1, and
            // DateTimeToDuration reads them back.
            DateTime dt = new DateTime(1, 1, 1, ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds);

            return dt;
        }

        static public double DateTimeToDuration(DateTime dt) // дата-время в длительность
        {
            double Duration = (double)dt.Hour * 3600 + dt.Minute * 60 + dt.Second * 1d + dt.Millisecond / 1000d;

            return Duration;
        }

        static public double TimeSpanToDuration(TimeSpan ts)
        {
            // Sums the hour, minute, second and millisecond components; for example, 1 h 2 min 3.5
            // s gives 3723.5.
            double Duration = ts.Hours * 3600d + ts.Minutes * 60d + ts.Seconds * 1d + ts.Milliseconds / 1000d;

            return Duration;
        }
    }

    /// <summary>
    /// A shortcut is a list of non-modifier keys plus a ModifierKeys flag set, and it counts as
    /// empty only when both are empty.
    /// </summary>
    public class clHotKey
    {
        public bool IsEmpty { get { return HotKeys.Count == 0 && ModKeys == ModifierKeys.None; } }

        public List<Key> HotKeys = new List<Key>();
        public ModifierKeys ModKeys;

        public clHotKey() { }

        public void CopyFrom(clHotKey Source)
        {
            HotKeys.Clear();
            HotKeys.AddRange(Source.HotKeys);
            ModKeys = Source.ModKeys;
        }

        public clHotKey(clHotKey Source) { CopyFrom(Source); }

        public bool IsPressed
        {
            get
            {
                if (IsEmpty) return false;
                // Modifiers must match exactly, so holding Ctrl+Shift does not satisfy a Ctrl-only
                // shortcut, and every listed key must also be down.
                if (Keyboard.Modifiers != ModKeys) return false;
                foreach (Key K in HotKeys)
                {
                    if (!Keyboard.IsKeyDown(K)) return false;
                }

                return true;
            }
        }

        public string sKeys
        {
            get
            {
                // The enum's ToString gives combined flags as 'Control, Shift', so the commas
                // become '+' and each key is appended. Control|Shift with F5 gives
                // 'Control+Shift+F5'. Without modifiers, the leading '+' is removed.
                string s = (ModKeys != ModifierKeys.None) ? ModKeys.ToString() : "";
                s = s.Replace(", ", "+");
                foreach (Key K in HotKeys) s += "+" + K;
                if (ModKeys == ModifierKeys.None && s != "") s = s.Remove(0, 1);
                return s;
            }
            set
            {
                // Parsing starts from an empty shortcut. Only Control, Alt and Shift are read as
                // modifiers, and every other part is compared exactly, case-sensitively, with Key
                // member names, so unmatched parts are ignored.
                ModKeys = ModifierKeys.None;
                HotKeys.Clear();
                string[] ss = value.Split(new char[] {'+'});
                FieldInfo[] fi = typeof(Key).GetFields();
                foreach (string s in ss)
                {
                    if (s == "Control")
                    {
                        ModKeys |= ModifierKeys.Control;
                        continue;
                    }
                    if (s == "Alt")
                    {
                        ModKeys |= ModifierKeys.Alt;
                        continue;
                    }
                    if (s == "Shift")
                    {
                        ModKeys |= ModifierKeys.Shift;
                        continue;
                    }
                    foreach (FieldInfo f in fi)
                    {
                        // For the static enum members, the argument passed to GetValue is ignored.
                        if (s == f.Name) HotKeys.Add((Key)f.GetValue(Key.Zoom));
                    }
                }
            }
        }

        public void InquireKeyboard(KeyEventArgs e)
        {
            // Replaces the shortcut with the current modifiers and the key just pressed.
            HotKeys.Clear();
            ModKeys = Keyboard.Modifiers;
            Key K = e.Key;
            // With Alt held, WPF reports Key.System and puts the real key in SystemKey. A bare Alt
            // press returns here and leaves only the modifiers.
            if (e.Key == Key.System)
            {
                if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt) return;
                K = e.SystemKey;
            }
            // A modifier or Windows key pressed by itself adds no key, so the shortcut holds only
            // modifier flags, such as 'Control'.
            if (K == Key.RightCtrl || K == Key.LeftCtrl || K == Key.LeftShift || K == Key.RightShift || K == Key.LeftAlt || K == Key.RightAlt || K == Key.LWin || K == Key.RWin) return;
            HotKeys.Add(K);
        }

        internal bool IsEqualTo(clHotKey ExHotKey)
        {
            // Key order is ignored: the modifiers and key counts must match, and each key of this
            // shortcut must be present in the other.
            if (ExHotKey.ModKeys != ModKeys || ExHotKey.HotKeys.Count != HotKeys.Count) return false;
            foreach (Key K in HotKeys)
            {
                if (!ExHotKey.HotKeys.Contains(K)) return false;
            }

            return true;
        }

    }

}
