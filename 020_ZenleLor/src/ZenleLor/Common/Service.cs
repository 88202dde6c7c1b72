/*
 * Static helpers for a media-archive desktop tool. The main group asks the movie library for
 * file-dialog filter strings and file types, and falls back to fixed extension lists when a
 * library call throws. It also groups a main video with its .slm, .slini, .wav and .srt companions
 * so their sizes, free copy space and archive equality can be checked. Other helpers map 64-bit
 * ids to reversed hex file names and back, convert between milliseconds and timecode text, expand
 * bracketed name templates, hash with MD5, put HTML on the clipboard, build a hex-named archive
 * folder tree and write styled text into a RichTextBox. The class keeps no state between calls,
 * and every library-backed method creates its own creator object.
 */
using System;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using MovieListLibraryLib;

namespace ZenleLor.Common
{
    /// <summary>
    /// Represents service functions.
    /// </summary>
    /// 
    public static class Service
    {
        /// <summary>
        /// Возвращает MPEG расширения доступных форматов фильмов
        /// </summary>
        /// 
        const string extmpeg = "*.mpg;*.mpeg;*.mpv;*.m2v;*.m2p;*.mp2";
        /// <summary>
        /// Creates a new movie creator, initialises it with the current culture's LCID and returns
        /// the library's filter string for the film category. It returns an empty string when the
        /// creator does not expose the movie-types interface.
        /// </summary>
        public static string GetAllMovieExt()
        {
            ISLTMMovieCreator mc = (ISLTMMovieCreator)new SLTMMovieCreator();
            // Init runs before any filter query, and only the last argument (the culture) differs
            // between machines. The same call appears in every filter method below.
            mc.Init(25.0, 1, 0, 1, (ushort)Application.CurrentCulture.LCID);

            // The as-cast gives null instead of throwing when the object lacks the interface,
            // which is why the null check follows.
            ISLTMMovieTypes mt = mc as ISLTMMovieTypes;
            if (mt == null)
            {
                return "";
            }

            return mt.GetFilter(SLTMMovieType.eMovieType_Film);
        }
        
        /// <summary>
        /// Возвращает AVI расширения доступных форматов фильмов
        /// </summary>
        const string extavi = "*.avi";
        /// <summary>
        /// Same pattern as GetAllMovieExt, but it asks for the AVI type's filter.
        /// </summary>
        public static string GetAVIExt()
        {
            ISLTMMovieCreator mc = (ISLTMMovieCreator)new SLTMMovieCreator();
            mc.Init(25.0, 1, 0, 1, (ushort)Application.CurrentCulture.LCID);

            ISLTMMovieTypes mt = mc as ISLTMMovieTypes;
            if (mt == null)
            {
                return "";
            }

            return mt.GetFilter(SLTMMovieType.eMovieType_Avi);
        }

        /// <summary>
        /// Возвращает MPEG2  расширения доступных форматов фильмов
        /// </summary>
        /// 
        public static string GetMPEG2Ext()
        {
            // Same creator setup as the other filter methods, here asking for the MPEG-2 type's
            // filter.
            ISLTMMovieCreator mc = (ISLTMMovieCreator)new SLTMMovieCreator();
            mc.Init(25.0, 1, 0, 1, (ushort)Application.CurrentCulture.LCID);

            ISLTMMovieTypes mt = mc as ISLTMMovieTypes;
            if (mt == null)
            {
                return "";
            }

            return mt.GetFilter(SLTMMovieType.eMovieType_Mpeg2);
        }
        /// <summary>
        /// Возвращает WMV расширения доступных форматов фильмов
        /// </summary>
        const string extwmv = "*.wmv;*.asf";
        /// <summary>
        /// Same pattern as the other filter methods, asking for the ASF type, whose filter is
        /// returned for WMV files.
        /// </summary>
        public static string GetWMVExt()
        {
            ISLTMMovieCreator mc = (ISLTMMovieCreator)new SLTMMovieCreator();
            mc.Init(25.0, 1, 0, 1, (ushort)Application.CurrentCulture.LCID);

            ISLTMMovieTypes mt = mc as ISLTMMovieTypes;
            if (mt == null)
            {
                return "";
            }

            return mt.GetFilter(SLTMMovieType.eMovieType_ASF);
        }
        /// <summary>
        /// Возвращает QT расширения доступных форматов фильмов
        /// </summary>
        const string extmov = "*.mov";
        /// <summary>
        /// Same pattern as the other filter methods, asking for the QuickTime type's filter.
        /// </summary>
        public static string GetQTExt()
        {
            ISLTMMovieCreator mc = (ISLTMMovieCreator)new SLTMMovieCreator();
            mc.Init(25.0, 1, 0, 1, (ushort)Application.CurrentCulture.LCID);

            ISLTMMovieTypes mt = mc as ISLTMMovieTypes;
            if (mt == null)
            {
                return "";
            }

            return mt.GetFilter(SLTMMovieType.eMovieType_QT);
        }
        /// <summary>
        /// Возвращает допустимые расширения файлов
        /// </summary>
        const string extpic = "*.tga;*.bmp;*.dib;*.jpg;*.png;*.422";
        /// <summary>
        /// Builds a film filter string with every extension listed in dbo.allow_fourcc (rows of
        /// type 3) removed. The library filter is split on '|' into alternating description and
        /// pattern entries, as in "Video (*.avi;*.mpg)|*.avi;*.mpg". Each database value, prefixed
        /// with '*', is cut out of every entry. The pairs that still have patterns are then joined
        /// again. Any database or parsing exception makes the whole result an empty string.
        /// </summary>
        public static string GetAllAllowExt()
        {
            string retval = "";
            ISLTMMovieCreator mc = (ISLTMMovieCreator)new SLTMMovieCreator();
            mc.Init(25.0, 1, 0, 1, (ushort)Application.CurrentCulture.LCID);
            string[] fltr;
            ISLTMMovieTypes mt = mc as ISLTMMovieTypes;
            // Without the interface the array holds one empty entry, so the pair loop below emits
            // nothing and the result stays "".
            fltr = (mt != null) ? mt.GetFilter(SLTMMovieType.eMovieType_Film).Split('|') : new string[] { "" };

            // The connection string comes from the program settings. Opening the connection or
            // running the query can throw, and the catch below turns that into "".
            ProgSettings set = new ProgSettings();
            try
            {
                using (SqlConnection conn = new SqlConnection(set.ConnectionString))
                {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand("SELECT fourcc FROM dbo.allow_fourcc WHERE type=3", conn))
                    {
                        SqlDataReader reader = cmd.ExecuteReader();
                        while (reader.Read())
                        {
                            // Every entry is scrubbed, descriptions as well as patterns, because
                            // descriptions repeat the patterns inside parentheses.
                            for (int i = 0; i < fltr.Length; i++)
                            {
                                // With a stored value of ".avi" the pattern becomes "*.avi". It is
                                // rebuilt for each entry but is the same for every i.
                                string examplefourcc = "*" + reader[0].ToString();
                                // The four Replace calls cover a pattern in the middle of a list,
                                // first after "(", last before ")", and alone in parentheses. For
                                // example, "Video (*.avi;*.mpg)" becomes "Video (*.mpg)", and "AVI
                                // (*.avi)" loses the parentheses entirely.
                                fltr[i] = fltr[i].Replace(";" + examplefourcc + ";", ";");
                                fltr[i] = fltr[i].Replace("(" + examplefourcc + ";", "(");
                                fltr[i] = fltr[i].Replace(";" + examplefourcc + ")", ")");
                                fltr[i] = fltr[i].Replace("(" + examplefourcc + ")", "");
                                // The next three checks handle bare pattern lists without
                                // parentheses. The pattern is removed at the start ("*.avi;*.mpg"
                                // becomes "*.mpg"), at the end, or, when it is the whole entry,
                                // the entry is cleared.
                                if (fltr[i].StartsWith(examplefourcc + ";"))
                                {
                                    fltr[i] = fltr[i].Substring(examplefourcc.Length + 1);
                                }
                                if (fltr[i].EndsWith(";" + examplefourcc))
                                {
                                    fltr[i] = fltr[i].Substring(0, fltr[i].Length - examplefourcc.Length - 1);
                                }
                                if (fltr[i] == examplefourcc)
                                {
                                    fltr[i] = "";
                                }
                            }
                        }
                        conn.Close();
                    }
                }
                // The pairs are (description at i-1, patterns at i). A pair survives only if its
                // pattern list is non-empty, so a filter whose extensions were all removed
                // disappears. With an odd element count, the last element is ignored.
                for (int i = 1; i < fltr.Length; i += 2)
                {
                    if (!String.IsNullOrEmpty(fltr[i]))
                    {
                        retval += fltr[i - 1] + "|" + fltr[i] + "|";
                    }
                }
                // Each kept pair was appended with a trailing '|', so the last separator is
                // trimmed to leave a valid filter string.
                retval = retval.TrimEnd('|');
            }
            catch
            {
                retval= "";
            }
            return retval;
        }

        /// <summary>
        /// Возвращает расширения доступных форматов фильмов
        /// </summary>
        public static string GetAllExt()
        {
            ISLTMMovieCreator mc = (ISLTMMovieCreator)new SLTMMovieCreator();
            mc.Init(25.0, 1, 0, 1, (ushort)Application.CurrentCulture.LCID);

            ISLTMMovieTypes mt = mc as ISLTMMovieTypes;
            if (mt == null)
            {
                return "";
            }

            return mt.GetFilter(SLTMMovieType.eMovieType_Film);
        }

        /// <summary>
        /// Проверяет существование элемента в массиве
        /// </summary>
        /// <typeparam name="T">Тип элемента</typeparam>
        /// <param name="a">Массив значений</param>
        /// <param name="elem">Значение элемента, существование которого проверяется</param>
        /// <returns></returns>
        public static bool ExistsInArray<T>(ref T[] a, T elem)
        {
            // A linear scan that calls Equals on each array element, so the elements must be
            // non-null. It returns at the first match.
            bool b = false;
            foreach (T i in a) if (i.Equals(elem))
                {
                    b = true;
                    break;
                }
            return b;
        }
        /// <summary>
        /// Вствляет элемент в массив в позицию index
        /// </summary>
        /// <typeparam name="T">Тип элемента</typeparam>
        /// <param name="a">Исходный массив</param>
        /// <param name="newelem">Значение нового элемента</param>
        /// <param name="index">Порядковй номер элемента перед которым будет помещен новый</param>
        public static void InsToArray<T>(ref T[] a, T newelem, int index)
        {
            // The index is clamped to [0, Length], so negative values insert at the front and
            // oversized values append. Example: {x,y,z} with index 1 grows to four slots. Then y
            // and z shift right from the end and the new element lands at 1, giving {x,new,y,z}.
            // Copying from the end avoids overwriting items that have not been moved yet.
            int i = (index <= 0) ? 0 : ((index >= a.Length) ? a.Length : index);
            Array.Resize(ref a, a.Length + 1);
            for (int j = a.Length - 2; j >= i; j--)
            {
                a[j + 1] = a[j];
            }
            a[i] = newelem;
        }
        /// <summary>
        /// Удаляет элемент с позицией index
        /// </summary>
        /// <typeparam name="T">Тип элемента массива</typeparam>
        /// <param name="a">Исходный массив</param>
        /// <param name="index">Номер удаляемого элемента, отсчет начинается с 0</param>
        public static void DelFromArrayInd<T>(ref T[] a, int index)
        {
            // An index at or past the end is clamped to the last element, so an oversized index
            // removes the last item. The elements after the target shift left one place before the
            // array shrinks. Example: {a,b,c} with index 1 gives {a,c}. The array must be
            // non-empty.
            int ti = (index <= 0) ? index : ((index >= a.Length - 1) ? a.Length - 1 : index);
            for (int i = ti + 1; i < a.Length; i++)
            {
                a[i - 1] = a[i];
            }
            Array.Resize(ref a, a.Length - 1);
        }
        /// <summary>
        /// Удаляет элементы равные delelm
        /// </summary>
        /// <typeparam name="T">Тип элемента массива</typeparam>
        /// <param name="a">Исходный массив</param>
        /// <param name="delelm">Удаляемое значение</param>
        public static void DelFromArrElm<T>(ref T[] a, T delelm)
        {
            // j counts the matches skipped so far, and each kept element moves j places left.
            // Example: removing 1 from {1,2,1,3} gives {2,3} with j = 2. The array is resized only
            // when something was removed, and the elements must be non-null for Equals.
            int j = 0;
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i].Equals(delelm)) { ++j; continue; }
                a[i - j] = a[i];
            }
            if (j != 0) Array.Resize(ref a, a.Length - j);
        }

        /// <summary>
        /// Picks black or white text for a background using the weighted brightness 0.3R + 0.59G +
        /// 0.11B. Below 150 it returns white, otherwise black, and the alpha is kept. Example: navy
        /// (0,0,128) scores about 14 and gets white; yellow (255,255,0) scores about 227 and gets
        /// black.
        /// </summary>
        public static Color Contrast(Color cl)
        {
            int cn = (0.3 * cl.R + 0.59 * cl.G + 0.11 * cl.B < 150) ? 255 : 0;
            return Color.FromArgb(cl.A, cn, cn, cn);
        }

        /// <summary>
        /// Cleans the file-name part of a path for saving. It drops the listed reserved characters
        /// (including '+'), trims trailing dots and spaces, and cuts the base name to 100
        /// characters while keeping the extension. It then rejoins the result to the directory with
        /// a backslash. Example: "C:\a\my:file?.txt " becomes "C:\a\myfile.txt".
        /// </summary>
        public static string TestFileName(string path)
        {
            string nameok = "";
            string name = Path.GetFileName(path).TrimEnd('.', ' ');
            string prefix = Path.GetDirectoryName(path);
            for (int i = 0; i < name.Length; i++)
            {
                if ("\\/\"?|<>*:+".IndexOf(name[i]) == -1)
                {
                    nameok += name[i];
                }
            }
            nameok = Path.GetFileNameWithoutExtension(nameok).TrimEnd('.', ' ');
            nameok = ((nameok.Length > 100) ? nameok.Substring(0, 100) : nameok) + Path.GetExtension(name);
            return prefix + @"\" + nameok;
        }
        /// <summary>
        /// Расчитывает MD5 для файла
        /// </summary>
        /// <param name="fn">Полное имя выходного файла, для которого вычисляется MD5</param>
        /// <returns></returns>
        public static string MD5File(string fn)
        {
            // The fully qualified name is needed in expression position because inside this class
            // the simple name MD5 also names the MD5 method below. The file is opened read-only
            // and streamed, and the hash becomes 32 lowercase hex characters.
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            using (FileStream file = System.IO.File.OpenRead(fn))
            {
                byte[] hash = md5.ComputeHash(file);
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hash.Length; i++)
                    sb.Append(hash[i].ToString("x2"));
                return sb.ToString();
            }
        }

        /// <summary>
        /// Расчитывает имя выхоного файла из отчета по шаблону
        /// </summary>
        /// <param name="tmpl">Шаблон имени</param>
        /// <param name="parentName">Имя родительского блока</param>
        /// <param name="numberInBlock">Номер мероприятия в блоке</param>
        /// <param name="numberInDay">Номер мероприятия в сетке вещания</param>
        /// <param name="dateOfAir">Дата ввыпуска в эфир</param>
        /// <returns></returns>
        public static string CreateNameByTemplate(string tmpl, string parentName, int numberInBlock, int numberInDay, DateTime dateOfAir)
        {
            // Plain Replace calls that match only the uppercase placeholders. Numbers are
            // zero-padded to at least two digits, so 3 becomes "03" and 123 stays "123". Date
            // parts are two digits each. Example: "[BLOCK]_[NIB]" with "News" and 3 gives
            // "News_03". The result is trimmed, and any exception returns "".
            try
            {
                return
                    tmpl.Replace("[BLOCK]", parentName).
                    Replace("[NIB]", string.Format("{0:00}", numberInBlock)).
                    Replace("[NID]", string.Format("{0:00}", numberInDay)).
                    Replace("[DD]", dateOfAir.ToString("dd")).
                    Replace("[MM]", dateOfAir.ToString("MM")).
                    Replace("[YY]", dateOfAir.ToString("yy")).Trim();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Расчитывает имя выхоного файла из отчета по шаблону
        /// </summary>
        /// <param name="tmpl">Шаблон имени</param>
        /// <param name="parentName">Имя родительского блока</param>
        /// <param name="numberInBlock">Номер мероприятия в блоке</param>
        /// <param name="numberInDay">Номер мероприятия в сетке вещания</param>
        /// <param name="dateOfAir">Дата ввыпуска в эфир</param>
        /// <returns></returns>
        public static string CreateNameByTemplate(string tmpl, string parentName, int numberInBlock, int numberInDay, DateTime dateOfAir, string templateName)
        {
            // A character-by-character scanner, unlike the overload above. Tokens match
            // case-insensitively, [TN] adds the template name, "[[" writes a literal "[", and the
            // result is not trimmed. Example: "[dd].[mm]" for 5 March gives "05.03", and "a[[b"
            // gives "a[b". ltemplvar marks that a token is open and stemplvar holds its text so
            // far.
            if (String.IsNullOrEmpty(tmpl))
            {
                return "";
            }
            else
            {
                string retval = "";
                string stemplvar = "";
                bool ltemplvar = false;
                for (int i = 0; i < tmpl.Length; i++)
                {
                    // A '[' opens a token. A second '[' arriving while the only buffered text is
                    // "[" is treated as an escape and emits one bracket.
                    if (tmpl[i] == '[')
                    {
                        if (ltemplvar && stemplvar == "[")
                        {
                            retval += "[";
                            stemplvar = "";
                            ltemplvar = false;
                        }
                        else
                        {
                            stemplvar += tmpl[i];
                            ltemplvar = true;
                        }

                    }
                    else
                        if (ltemplvar && tmpl[i] == ']')
                        {
                            // A ']' closes the open token. Uppercasing it makes "[nib]" and
                            // "[NIB]" equivalent before the switch.
                            stemplvar += tmpl[i];
                            stemplvar = stemplvar.ToUpper();
                            switch (stemplvar)
                            {
                                case "[BLOCK]":
                                    retval += parentName;
                                    break;
                                case "[NIB]":
                                    retval += string.Format("{0:00}", numberInBlock);
                                    break;

                                case "[NID]":
                                    retval += string.Format("{0:00}", numberInDay);
                                    break;

                                case "[DD]":
                                    retval += dateOfAir.ToString("dd");
                                    break;

                                case "[MM]":
                                    retval += dateOfAir.ToString("MM");
                                    break;

                                case "[YY]":
                                    retval += dateOfAir.ToString("yy");
                                    break;

                                case "[TN]":
                                    retval += templateName;
                                    break;

                                // Unknown tokens are written back with their brackets but
                                // uppercased, so "[foo]" becomes "[FOO]".
                                default:
                                    retval += stemplvar;
                                    break;
                            }
                            // Clearing the token state sends the following characters straight to
                            // the output again.
                            stemplvar = "";
                            ltemplvar = false;
                        }
                        else
                            if (ltemplvar)
                                stemplvar += tmpl[i];
                            else
                                retval += tmpl[i];
                }

                return retval;
            }
        }

        /// <summary>
        /// The string is encoded with Encoding.Default, the system ANSI code page on .NET
        /// Framework. For non-ASCII input the hash therefore depends on the machine's code page.
        /// The output is 32 lowercase hex characters.
        /// </summary>
        public static string MD5(string input)
        {

            MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] retVal = md5.ComputeHash(Encoding.Default.GetBytes(input));

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < retVal.Length; i++)
            {
                sb.Append(retVal[i].ToString("x2"));
            }
            return sb.ToString();
        }
        /// <summary>
        /// Копировать строку формата HTML в буфер обмена
        /// </summary>
        /// <param name="html">Скопируемая строка</param>
        public static void CopyHtmlToClipBoard(string html)
        {
            // Builds the Windows "HTML Format" clipboard payload. A text header gives the byte
            // offsets of the whole document and of the fragment between the StartFragment and
            // EndFragment markers. All offsets are UTF-8 byte counts, matching the bytes actually
            // stored.
            Encoding enc = Encoding.UTF8;
            string HeaderFormat = "Version:0.9\r\nStartHTML:{0:000000}\r\nEndHTML:{1:000000}\r\nStartFragment:{2:000000}\r\nEndFragment:{3:000000}\r\n";
            string pref = "<html>\r\n<head>\r\n<meta http-equiv=\"Content-Type\" content=\"text/html; charset=" + enc.WebName + "\">\r\n<title>HTML clipboard</title>\r\n</head>\r\n<body>\r\n<!--StartFragment-->";
            string postf = "<!--EndFragment-->\r\n</body>\r\n</html>\r\n";
            // Every offset is padded to six digits, so a header formatted with zeros has the same
            // length as the real one. Its byte count (89 here) is therefore StartHTML. This holds
            // only while every offset stays below 1,000,000 bytes.
            string dummyHeader = string.Format(HeaderFormat, 0, 0, 0, 0);

            int dummyHeaderBytesCount = enc.GetByteCount(dummyHeader);
            int prefBytesCount = enc.GetByteCount(pref);
            int htmlBytesCount = enc.GetByteCount(html);
            int postfBytesCount = enc.GetByteCount(postf);


            // Example: with a 200-byte prefix, StartFragment = 89 + 200 = 289, and EndFragment
            // adds the HTML's byte count. EndHTML further adds the suffix.
            string fullMessage = string.Format(HeaderFormat,
                dummyHeaderBytesCount,
                dummyHeaderBytesCount + prefBytesCount + htmlBytesCount + postfBytesCount,
                dummyHeaderBytesCount + prefBytesCount,
                dummyHeaderBytesCount + prefBytesCount + htmlBytesCount) +
                pref +
                html +
                postf;

            DataObject cbdata = new DataObject();
            // The payload is stored as a stream of the encoded bytes, so the offsets computed
            // above line up exactly with what the clipboard holds.
            cbdata.SetData(DataFormats.Html, new MemoryStream(enc.GetBytes(fullMessage)));
            // The second argument asks Windows Forms to keep the data on the clipboard after the
            // application exits.
            Clipboard.SetDataObject(cbdata, true);
        }

        /// <summary>
        /// Создать в указанной папке структуру папок для архива
        /// </summary>
        /// <param name="path">Путь, по которому создается структура</param>
        /// <param name="video">Создавать папки для видеофайлов</param>
        /// <param name="audio">Создавать папки для аудиофайлов</param>
        /// <returns>true при удачном завершении</returns>
        public static bool CreateArchiveDirectory(string path, bool video, bool audio)
        {
            // Creates the root folder, then a "video" and/or "audio" folder. Inside each goes a
            // two-level tree named 0–F at both levels, 256 leaf folders per type. Existing folders
            // are skipped, so repeated calls succeed. The first creation failure returns false and
            // leaves whatever was already made. With both flags off, only the root is created.
            if (!Directory.Exists(path))
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch
                {
                    return false;
                }
            // The array grows one slot per selected type, so the loop below visits video before
            // audio.
            string[] dirs = new string[0];
            if (video)
            {
                Array.Resize(ref dirs, dirs.Length + 1);
                dirs[dirs.Length - 1] = "video";
            }
            if (audio)
            {
                Array.Resize(ref dirs, dirs.Length + 1);
                dirs[dirs.Length - 1] = "audio";
            }
            string[] letters = { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "A", "B", "C", "D", "E", "F" };
            foreach (string s in dirs)
            {
                if (!Directory.Exists(path + @"\" + s))
                    try
                    {
                        Directory.CreateDirectory(path + @"\" + s);
                    }
                    catch
                    {
                        return false;
                    }
                // Each first-level hex folder gets all 16 second-level folders before the next
                // first-level folder is made.
                foreach (string st in letters)
                {
                    if (!Directory.Exists(path + @"\" + s + @"\" + st))
                        try
                        {
                            Directory.CreateDirectory(path + @"\" + s + @"\" + st);
                        }
                        catch
                        {
                            return false;
                        }

                    foreach (string stf in letters)
                    {
                        if (!Directory.Exists(path + @"\" + s + @"\" + st + @"\" + stf))
                            try
                            {
                                Directory.CreateDirectory(path + @"\" + s + @"\" + st + @"\" + stf);
                            }
                            catch
                            {
                                return false;
                            }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Функция демонстрации преобразований
        /// </summary>
        /// <returns>Строка - результат тестовых преобразований</returns>
        public static string Example()
        {
            // Casting -14 to ulong keeps the same 64 bits, and "x16" on a negative long also
            // prints its two's-complement digits. Both parts therefore read "fffffffffffffff2".
            long id = -14;
            return ((ulong)id).ToString("x16") + "/n" + id.ToString("x16");
        }

        /// <summary>
        /// Преобразует id в имя файла
        /// </summary>
        /// <param name="id"></param>
        /// <returns>16-ти битовый hex string инвертированного id, дополненный ведущими нулями слева</returns>
        public static string Id2Fname(Int64 id)
        {
            // Formats the id as 16 lowercase hex digits with leading zeros, then reverses the
            // characters. Example: 0x1A2B gives "0000000000001a2b", which becomes
            // "b2a1000000000000". The first two characters are then the id's two lowest hex
            // digits. Negative ids come out as their two's-complement digits.
            string s = id.ToString("x16");
            string es = "";
            for (int i = s.Length - 1; i >= 0; i--)
                es += s.Substring(i, 1);
            return es;
        }

        /// <summary>
        /// Извлекает ID из имени файла
        /// </summary>
        /// <param name="fn">Полное имя файла</param>
        /// <returns>16-ти битовое инвертированное имя файла без расширения</returns>
        public static Int64 Fname2Id(string fn)
        {
            // Inverse of Id2Fname. It reads the last 16 characters of the name without extension,
            // reverses them, drops the leading zeros and parses the rest as hex. Example:
            // "clip_b2a1000000000000.mpg" reverses to "0000000000001a2b" and returns 6699. Names
            // shorter than 16 characters, or text that does not parse, return -1.
            Int64 rv = -1;
            string fnm = Path.GetFileNameWithoutExtension(fn);
            if (fnm.Length >= 16)
            {
                string s = "";
                for (int i = fnm.Length - 1; i >= fnm.Length - 16; i--)
                    s += fnm.Substring(i, 1);
                s = s.TrimStart('0');
                try
                {
                    rv = System.Convert.ToInt64(s, 16);
                }
                catch
                {
                    rv = -1;
                }
            }
            return rv;
        }
        /// <summary>
        /// Извлекает ID из имени файла
        /// </summary>
        /// <param name="fn">Полное имя файла</param>
        /// <returns>16-ти битовое инвертированное имя файла без расширения</returns>
        public static string GetFileID(string fn)
        {
            // Unlike Fname2Id, this returns the last 16 characters of the name as they are, not
            // reversed, and only if all are hex digits. Otherwise it returns "". Shorter names
            // also give "".
            string s = Path.GetFileNameWithoutExtension(fn);
            string retval = "";
            if (s.Length >= 16)
            {
                for (int i = s.Length - 16; i < s.Length; i++)
                {
                    if (!"0123456789abcdefABCDEF".Contains(s[i].ToString()))
                    {
                        return "";
                    }
                    retval += s[i].ToString();
                }
            }
            return retval;
        }

        /// <summary>
        /// Возвращает MPEG расширения доступных форматов фильмов
        /// </summary>
        /// <param name="file">Проверяемый файл</param>
        /// <returns></returns>
        public static bool IsMPEG(string file)
        {
            // Asks the library for the file's type; MPEG-2 and FFMpeg types both count as MPEG. If
            // the library throws, the fallback searches the extension, dot included,
            // case-insensitively as a substring of the constant MPEG list.
            bool retval = false;
            try
            {
                // If the creator lacks the types interface, the as-cast yields null, the call
                // throws NullReferenceException, and the catch switches to the extension check.
                SLTMMovieType fi = ((SLTMMovieCreator)new SLTMMovieCreator() as ISLTMMovieTypes).GetFileType(file);
                retval = fi == SLTMMovieType.eMovieType_Mpeg2 || fi == SLTMMovieType.eMovieType_FFMpeg;
            }
            catch
            {
                retval = extmpeg.IndexOf(Path.GetExtension(file), StringComparison.CurrentCultureIgnoreCase) > -1;
            }
            return retval;
        }
        /// <summary>
        /// Возвращает WMV расширения доступных форматов фильмов
        /// </summary>
        public static bool IsWMV(string file)
        {
            // Library check for the ASF type. On any exception it falls back to a substring search
            // in the WMV/ASF extension list.
            bool retval = false;
            try
            {
                retval = ((SLTMMovieCreator)new SLTMMovieCreator() as ISLTMMovieTypes).GetFileType(file) == SLTMMovieType.eMovieType_ASF;
            }
            catch
            {
                retval = extwmv.IndexOf(Path.GetExtension(file), StringComparison.CurrentCultureIgnoreCase) > -1;
            }
            return retval;
        }

        /// <summary>
        /// Возвращает QT расширения доступных форматов фильмов
        /// </summary>
        public static bool IsMOV(string file)
        {
            // Library check for the QuickTime type. On any exception it falls back to a substring
            // search in the .mov list.
            bool retval = false;
            try
            {
                retval = ((SLTMMovieCreator)new SLTMMovieCreator() as ISLTMMovieTypes).GetFileType(file) == SLTMMovieType.eMovieType_QT;
            }
            catch
            {
                retval = extmov.IndexOf(Path.GetExtension(file), StringComparison.CurrentCultureIgnoreCase) > -1;
            }
            return retval;
        }
        /// <summary>
        /// Проверяет является ли файл видеофайлом(фильмом)
        /// </summary>
        /// <param name="file">Проверяемый файл</param>
        /// <returns></returns>
        public static bool IsVideo(string file)
        {
            // A file counts as video when the library's description of its detected type has the
            // film category as its subtype. If any step throws, the extension is searched in
            // extvideo, the AVI list plus the MPEG list, declared further down.
            bool retval = false;
            try
            {
                SLTMMovieCreator mc = (SLTMMovieCreator)new SLTMMovieCreator();
                SLTMMovieType fi = (mc as ISLTMMovieTypes).GetFileType(file);
                retval = (mc as ISLTMMovieTypes).GetTypeDescr(fi)._subtype == SLTMMovieType.eMovieType_Film;
            }
            catch
            {
                retval = extvideo.IndexOf(Path.GetExtension(file), StringComparison.CurrentCultureIgnoreCase) > -1;
            }
            return retval;
        }
        /// <summary>
        /// Проверяет является ли файл графическим изображением
        /// </summary>
        /// <param name="file">Проверяемый файл</param>
        /// <returns></returns>
        public static bool IsPicture(string file)
        {
            // Takes element 1 of the all-images filter, the pattern list of its first
            // description/pattern pair, and searches it for the file's extension. A filter with no
            // '|' makes that index throw, and the catch uses the constant picture list instead.
            bool retval = false;
            try
            {
                ISLTMMovieCreator mc = (ISLTMMovieCreator)new SLTMMovieCreator();
                mc.Init(25.0, 1, 0, 1, (ushort)Application.CurrentCulture.LCID);
                ISLTMMovieTypes mt = mc as ISLTMMovieTypes;
                retval = ((mt != null ? mt.GetFilter(SLTMMovieType.eMovieType_AllImages).Split('|')[1] : "").IndexOf(Path.GetExtension(file), StringComparison.CurrentCultureIgnoreCase) > -1);
            }
            catch
            {
                retval = extpic.IndexOf(Path.GetExtension(file), StringComparison.CurrentCultureIgnoreCase) > -1;
            }
            return retval;
        }
        /// <summary>
        /// Расширения видеофайлов
        /// </summary>
        const string extvideo = extavi + ";" + extmpeg;
        /// <summary>
        /// Расширения аудиофайлов
        /// </summary>
        const string extaudio = "*.wav;*.mp3";
        /// <summary>
        /// Расширения мультимедиа
        /// </summary>
        const string extmmedia = extavi + ";" + extmpeg + ";" + extaudio;
        /// <summary>
        /// Расширения служебных файлов
        /// </summary>
        const string extsrv1 = "*.ini;*.slini;*.xml";

        public static string GetExtension(string from)
        {
            // Treats ".a1.wav" and ".a2.wav" as one extension. Example: "clip.a1.wav" gives
            // ".a1.wav", "clip.a3.wav" gives ".wav" and "clip.mpg" gives ".mpg".
            string retval = Path.GetExtension(from);
            string workroot = Path.GetExtension(Path.GetFileNameWithoutExtension(from));
            if (retval.Equals(".wav", StringComparison.CurrentCultureIgnoreCase))
            {
                if (workroot.Equals(".a1", StringComparison.CurrentCultureIgnoreCase) || workroot.Equals(".a2", StringComparison.CurrentCultureIgnoreCase))
                {
                    retval = workroot + retval;
                }
            }
            return retval;
        }

        public static string GetFileNameWithoutExtension(string from)
        {
            // Unlike Path.GetFileNameWithoutExtension, this keeps the directory and removes the
            // double .aN.wav extension as one unit. Example: "D:\x\clip.a1.wav" gives "D:\x\clip".
            int ind = from.Length - GetExtension(from).Length;
            return from.Substring(0, ind);
        }

        /// <summary>
        /// Finds the video that a given file belongs to. A video returns itself. For "clip.mpg.slm"
        /// it returns "clip.mpg" if that file exists. For .wav, .srt and .slini files, the base
        /// name is found and the first file in the same folder named base.* that IsVideo accepts is
        /// returned. It returns an empty string when nothing matches.
        /// </summary>
        public static string GetMainFile(string fn)
        {
            string file = string.Empty;
            if (IsVideo(fn))
                file = fn;
            else
            {
                if (fn.EndsWith(".slm", StringComparison.CurrentCultureIgnoreCase))
                {
                    string cf = GetFileNameWithoutExtension(fn);
                    if (File.Exists(cf))
                    {
                        file = cf;
                    }
                }
                else
                {
                    string wavOrSrtFileName;
                    if (fn.EndsWith(".wav", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // The named groups are numbered path = 1, name = 2, postfix = 3, so
                        // Groups[2] is the bare name. The lazy name lets the postfix take an
                        // optional "_" + three letters + optional digit and an optional ".a" +
                        // digit. Example: "D:\x\clip_abc1.a2.wav" gives "clip".
                        Regex wavReg = new Regex(@"^(?<path>.*\\)?(?<name>.+?)(?<postfix>(?:(?:_[a-z]{3}\d?)?(?:\.a\d{1})?)?\.wav)$", RegexOptions.IgnoreCase);
                        wavOrSrtFileName = wavReg.Match(fn).Groups[2].Value;

                    }
                    else if (fn.EndsWith(".srt", StringComparison.CurrentCultureIgnoreCase))
                    {
                        Regex srtReg = new Regex(@"^(?<path>.*\\)?(?<name>.+?)(?<postfix>(?:(?:_[a-z]{3}\d?)?)?\.srt)$", RegexOptions.IgnoreCase);
                        wavOrSrtFileName = srtReg.Match(fn).Groups[2].Value;
                    }
                    else if (fn.EndsWith(".slini", StringComparison.CurrentCultureIgnoreCase))
                    {
                        wavOrSrtFileName = Path.GetFileNameWithoutExtension(fn);
                    }
                    else
                    {
                        wavOrSrtFileName = string.Empty;
                    }
                    if (!string.IsNullOrEmpty(wavOrSrtFileName))
                    {
                        // Searches the companion's own folder with a pattern such as "clip.*". The
                        // first file IsVideo accepts wins, in the order Directory.GetFiles returns
                        // them.
                        string[] wavtypes = Directory.GetFiles(Path.GetDirectoryName(fn), Path.GetFileName(wavOrSrtFileName) + ".*");
                        foreach (string wt in wavtypes)
                        {
                            if (IsVideo(wt))
                            {
                                file = wt;
                                break;
                            }
                        }
                    }
                }
            }
            return file;
        }

        public static bool IsValidPostfix(string postfix)
        {
            // A valid postfix is "_" followed by three ASCII letters of either case and an
            // optional trailing digit. Examples: "_abc" and "_abc1" pass; "_ab", "_ab1" and
            // "_abcd" fail.
            bool okPostfix = (postfix != null) && ((postfix.Length == 4) || (postfix.Length == 5)) && postfix[0].Equals('_');
            if (okPostfix)
            {
                if (postfix.Length == 5)
                {
                    okPostfix &= (postfix[4] >= '0') && (postfix[4] <= '9');
                }
                if (okPostfix)
                {
                    var pfLowered = postfix.ToLower();
                    okPostfix &= (pfLowered[1] >= 'a') && (pfLowered[1] <= 'z')
                                 && (pfLowered[2] >= 'a') && (pfLowered[2] <= 'z')
                                 && (pfLowered[3] >= 'a') && (pfLowered[3] <= 'z');
                }
            }
            return okPostfix;
        }

        /// <summary>
        /// For .wav and .srt files the postfix runs from the last underscore to the end, but only
        /// when the text between that underscore and the extension is a valid postfix. Otherwise it
        /// is just the extension. Example: "clip_abc.a1.wav" gives "_abc.a1.wav", while
        /// "my_clip.wav" gives ".wav" because "_clip" is not valid. Other files return
        /// Path.GetExtension.
        /// </summary>
        public static string GetPostfix(string FileName)
        {
            string retval;
            if (FileName.EndsWith(".wav", StringComparison.CurrentCultureIgnoreCase) 
                || FileName.EndsWith(".srt", StringComparison.CurrentCultureIgnoreCase))
            {
                var extension = GetExtension(FileName);
                var lastUnderscore = FileName.LastIndexOf('_');
                retval = (lastUnderscore > -1) 
                    && IsValidPostfix(FileName.Substring(lastUnderscore, FileName.Length - lastUnderscore - extension.Length))
                        ? FileName.Substring(lastUnderscore) : extension;
            }
            else
            {
                retval = Path.GetExtension(FileName);
            }
            return retval;
        }

        /// <summary>
        /// Regex-based variant of GetPostfix. For .slm files it searches backward from just before
        /// ".slm" for the previous dot. Example: "clip.mpg.slm" finds the dot at index 4 and
        /// returns ".mpg.slm"; with no earlier dot it returns ".slm".
        /// </summary>
        [Obsolete("It was created for supporting csharp 2005 environment. Please, use GetPostfix instead")]
        public static string GetPostfix_old(string FileName)
        {
            string retval;
            if (FileName.EndsWith(".wav", StringComparison.CurrentCultureIgnoreCase))
            {
                Regex reg = new Regex(@"^(?<path>.*\\)?(?<name>.+?)(?<postfix>(?:(?:_[a-z]{3}\d?)?(?:\.a\d{1})?)?\.wav)$", RegexOptions.IgnoreCase);
                MatchCollection mc = reg.Matches(FileName);
                if (mc.Count > 0)
                {
                    retval = mc[0].Groups["postfix"].Value;
                }
                else
                    retval = string.Empty;
            }
            else if (FileName.EndsWith(".slm", StringComparison.CurrentCultureIgnoreCase))
            {
                int ind = FileName.LastIndexOf('.', FileName.Length - 5);
                retval = (ind == -1) ? ".slm" : FileName.Substring(ind);
            }
            else if (FileName.Equals(".slini", StringComparison.CurrentCultureIgnoreCase))
            {
                retval = ".slini";
            }
            else if (FileName.EndsWith(".srt", StringComparison.CurrentCultureIgnoreCase))
            {
                Regex reg = new Regex(@"^(?<path>.*\\)?(?<name>.+?)(?<postfix>(?:(?:_[a-z]{3}\d?)?)?\.srt)$", RegexOptions.IgnoreCase);
                MatchCollection mc = reg.Matches(FileName);
                if (mc.Count > 0)
                {
                    retval = mc[0].Groups["postfix"].Value;
                }
                else
                    retval = string.Empty;
            }
            else
            {
                retval = Path.GetExtension(FileName);
            }
            return retval;
        }

        /// <summary>
        /// Cuts the postfix found by GetPostfix off the end. Example: "clip_abc.wav" gives "clip"
        /// and "clip.mpg" gives "clip".
        /// </summary>
        static string GetFileNameWithoutPostfix(string FileName)
        {
            return FileName.Substring(0, FileName.Length - GetPostfix(FileName).Length);
        }

        /// <summary>
        /// Collects the file set for one video, in the order video, .slm, .slini, then .wav/.srt
        /// companions. It returns an empty array if the video is missing or not recognised, if the
        /// folder holds more or fewer than one video with exactly this base name, or if a required
        /// .slm is missing. Example: for "D:\a\clip.mpg" it takes "clip.mpg.slm", "clip.slini",
        /// "clip_abc.wav" and "clip.a1.wav", and leaves out "clip2.wav".
        /// </summary>
        public static string[] GetFiles(string file)
        {
            string[] retval = new string[0];
            if (IsVideo(file) && File.Exists(file))
            {
                string tpath = Path.GetDirectoryName(file);
                string fnwoe = GetFileNameWithoutExtension(file);
                string[] fnames = Directory.GetFiles(tpath, Path.GetFileName(fnwoe) + "*.*");
                string[] wraw = new string[] { };
                // Short-circuit evaluation assigns wraw only after the earlier checks pass. Both
                // "clip.mpg" and "clip.avi" would count as matches here, making the count 2 and
                // the result empty.
                if (fnames == null || fnames.Length == 0 || (wraw = fnames.Where(f => IsVideo(f) && Path.GetFileName(GetFileNameWithoutExtension(f)).Equals(Path.GetFileName(fnwoe), StringComparison.CurrentCultureIgnoreCase)).ToArray()).Length != 1)
                {
                    return new string[] { };
                }
                else
                {
                    Array.Resize(ref retval, retval.Length + 1);
                    retval[retval.Length - 1] = wraw[0];
                    if (MastHaveSlm(file))
                    {
                        // The .slm name is the full video path plus ".slm", e.g.
                        // "D:\a\clip.mpg.slm", and it must appear exactly once.
                        string slm = file + ".slm";
                        if ((wraw = fnames.Where(f => f.Equals(slm, StringComparison.CurrentCultureIgnoreCase)).ToArray()).Length == 1)
                        {
                            Array.Resize(ref retval, retval.Length + 1);
                            retval[retval.Length - 1] = wraw[0];
                        }
                        else
                        {
                            return new string[] { };
                        }
                    }
                    // fnwoe is already a full path, and Path.Combine returns its second argument
                    // unchanged when that argument is rooted. The result is therefore fnwoe +
                    // ".slini".
                    string slini = Path.Combine(tpath, fnwoe + ".slini");
                    if ((wraw = fnames.Where(f => f.Equals(slini, StringComparison.CurrentCultureIgnoreCase)).ToArray()).Length != 0)
                    {
                        Array.Resize(ref retval, retval.Length + 1);
                        retval[retval.Length - 1] = wraw[0];
                    }
                    // Each .wav/.srt name, with its (possibly double) extension removed, must
                    // start with the base name. The rest must be empty or a valid postfix.
                    // "clip.a1.wav" leaves "" and "clip_abc.wav" leaves "_abc", so both are
                    // accepted.
                    wraw = fnames.Where(f => f.EndsWith(".wav", StringComparison.CurrentCultureIgnoreCase) || f.EndsWith(".srt", StringComparison.CurrentCultureIgnoreCase)).ToArray();
                    foreach (string fl in wraw)
                    {
                        string fse = GetFileNameWithoutExtension(fl);
                        if (fse.StartsWith(fnwoe, StringComparison.CurrentCultureIgnoreCase))
                        {
                            string postf = fse.Substring(fnwoe.Length);
                            if (String.IsNullOrEmpty(postf) || IsValidPostfix(postf))
                            {
                                Array.Resize(ref retval, retval.Length + 1);
                                retval[retval.Length - 1] = fl;
                            }
                        }
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// Returns true when the library classifies the file as MPEG-2. There is no catch here, so
        /// a library exception reaches the caller.
        /// </summary>
        public static bool MastHaveSlm(string file)
        {
            return (((ISLTMMovieTypes)new SLTMMovieCreator()) as ISLTMMovieTypes).GetFileType(file) == SLTMMovieType.eMovieType_Mpeg2;
        }

        /// <summary>
        /// Wraps the first path in an SLIni and passes the second path, as an object, to its
        /// Equals. The meaning of equality is whatever SLIni defines.
        /// </summary>
        public static bool EqualsSLIni(string file1, string file2)
        {
            SLIni sli1 = new SLIni(file1);
            return sli1.Equals((object)file2);
        }

        /// <summary>
        /// Compares a local video set with its archived copy. The text after the last '_' is the
        /// archive name, stored under arcdir\video\&lt;first char&gt;\&lt;second char&gt;\.
        /// Example: "D:\in\news_b2a1000000000000.mpg" maps to video\b\2\b2a1000000000000.mpg. Each
        /// archived file needs a local file whose path ends with its name, so extra local files do
        /// not affect the result.
        /// </summary>
        public static bool FileEquals(string file)
        {
            string[] FileNames = GetFiles(file);
            string[] parts = file.Split('_');
            if (parts.Length < 2)
                return false;
            string on = parts[parts.Length - 1];
            ProgSettings set = new ProgSettings();
            // The archive name must have at least two characters for the two folder letters;
            // shorter text makes Substring throw, with no catch here.
            on = Path.Combine(set.arcdir, "video\\" + on.Substring(0, 1) + "\\" + on.Substring(1, 1) + "\\" + on);
            string[] OthFilNames = GetFiles(on);
            // An empty archive set, for example when the archived video is missing or ambiguous,
            // counts as not equal.
            if (OthFilNames.Length == 0)
                return false;
            foreach (string Fn in OthFilNames)
            {
                string fnm = Path.GetFileName(Fn);
                bool found = false;
                for (int i = 0; i < FileNames.Length; i++)
                {
                    if (FileNames[i].EndsWith(fnm, StringComparison.CurrentCultureIgnoreCase))
                    {
                        found = true;
                        // For .slini pairs, SLIni.Equals decides instead of the timestamps, and a
                        // mismatch ends the whole check with false.
                        if (Fn.EndsWith(".slini", StringComparison.CurrentCultureIgnoreCase))
                        {
                            if (SLIni.Equals(Fn, FileNames[i])) { break; }
                            else { return false; }
                        }
                        FileInfo fi1 = new FileInfo(Fn);
                        FileInfo fi2 = new FileInfo(FileNames[i]);
                        // All other files match only when both the last write time and the length
                        // are identical. The check stops at the first local path ending with the
                        // archived name.
                        if (fi1.LastWriteTime == fi2.LastWriteTime && fi1.Length == fi2.Length) { break; }
                        else { return false; }
                    }
                }
                if (!found) { return false; }
            }
            return true;
        }

        /// <summary>
        /// Returns -1 when the file is missing and 0 when it exists.
        /// </summary>
        public static int FileExists(string file)
        {
            if (!File.Exists(file))
                return -1;
            else
                return 0;
        }

        /// <summary>
        /// Sums the lengths of every file in the video's set. It returns -1 when GetFiles yields
        /// nothing, and a video without companions returns just its own length.
        /// </summary>
        public static Int64 FileSize(string file)
        {
            Int64 retval = -1;
            string[] FileNames = GetFiles(file);

            if (FileNames.Length != 0)
            {
                retval = 0;
                foreach (string Fn in FileNames)
                {
                    FileInfo fi = new FileInfo(Fn);
                    retval += fi.Length;
                }
            }
            return retval;
        }

        /// <summary>
        /// Allows the copy only if the target drive root has at least the set's size plus 20% free.
        /// Example: 1,000,000,000 bytes needs 1,200,000,000 free. Any exception from the disk
        /// query, or an empty file set, returns false.
        /// </summary>
        public static bool CanCopyFile(string file, string path)
        {
            if (GetFiles(file).Length > 0)
            {
                try
                {
                    DiskInfo di = new DiskInfo(Path.GetPathRoot(path));
                    decimal TotalFreeBytes = di.TotalFreeBytes;
                    decimal fs = Math.Floor((decimal)(Service.FileSize(file) * 1.2));
                    return TotalFreeBytes >= fs;
                }
                catch { return false; }
            }
            else
                return false;
        }

        /// <summary>
        /// Splits milliseconds of a day into hours, minutes, seconds and milliseconds on a fixed
        /// calendar day. Example: 3,723,004 gives 01:02:03.004. Values the DateTime constructor
        /// rejects, such as 24 hours or more, fall back to 23:59:59.999 on the same day.
        /// </summary>
        public static System.DateTime Smpte2Time(Int64 ms)
        {
            try { return new DateTime(2011, 1, 1, (int)ms / 3600000, (int)(ms % 3600000) / 60000, (int)(ms % 60000) / 1000, (int)(ms % 1000)); }
            catch { return new DateTime(2011, 1, 1, 23, 59, 59, 999); }
        }

        /// <summary>
        /// Inverse of Smpte2Time: it reads only the time of day and ignores the date. Example:
        /// 01:02:03.004 gives 3,723,004.
        /// </summary>
        public static long Time2Smpte(System.DateTime ms)
        {
            return ms.Hour * 3600000L + ms.Minute * 60000L + ms.Second * 1000L + ms.Millisecond;
        }

        /// <summary>
        /// Преобразует int64 в SMPTE
        /// </summary>
        /// <param name="ms">Длительность в мс</param>
        /// <returns>Длительность в SMPTE</returns>
        public static string Ms2Smpte(Int64 ms)
        {
            // An fps of 1000 selects the millisecond form, e.g. "1:02:03.004".
            return Ms2Smpte(ms, 1000);
        }
        /// <summary>
        /// Преобразует int64 в SMPTE
        /// </summary>
        /// <param name="ms">Длительность в мс</param>
        /// <param name="fps">Количество кадров в секунду</param>
        /// <returns>Длительность в SMPTE</returns>
        public static string Ms2Smpte(Int64 ms, float fps)
        {
            // The sign is handled separately and the magnitude is formatted. An fps of 0 or ±1000
            // selects milliseconds after a '.' with three digits; any other rate gives frames
            // after ':' with two digits. Hours are not padded.
            bool rev = ms < 0;
            ms = (ms < 0) ? -ms : ms;
            string f = "D2";
            string d = ":";
            if (Math.Abs(fps) < 0.001 || (Math.Abs(Math.Abs(fps) - 1000) < 0.001))
            {
                fps = 1000;
                f = "D3";
                d = ".";
            }
            // The frame is round(ms % 1000 × fps / 1000), using Math.Round's round-half-to-even.
            // Example: 3,723,500 ms at 25 fps gives 12.5, which rounds to 12, so the result is
            // "1:02:03:12".
            int num = (int)Math.Round((double)((ms % 1000) * fps / 1000));
            // A fraction that rounds up to a full second carries into the seconds. Example: 1,999
            // ms at 25 fps gives 24.975, which rounds to 25, so the time becomes 2,999 ms with
            // frame 0 and reads "0:00:02:00".
            if (Math.Abs(Math.Abs(num) - fps) < 0.001)
            {
                ms += 1000; num = 0;
            }
            string fs = num.ToString(f);
            return ((rev) ? "-" : "") + string.Format("{0:d}:{1:d2}:{2:d2}{3}{4}",
                ms / 3600000L, (ms % 3600000) / 60000, (ms % 60000) / 1000, d, fs);
        }

        /// <summary>
        /// Преобразует SMPTE в int64
        /// </summary>
        /// <param name="ms">Длительность в SMPTE</param>
        /// <param name="fps">Количество кадров в секунду</param>
        /// <returns>Длительность в мс</returns>
        public static Int64 Smpte2Ms(string ms, float fps)
        {
            // Parses "[-]h:m:s:frame" or "h:m:s.ms". Anything after the first space is ignored,
            // fields are read left to right as hours first, and a field that fails to parse
            // becomes 0. The fourth field is converted from frames to milliseconds using fps.
            // Example: "1:02:03:12" at 25 fps gives 12 × 1000 / 25 = 480, so 3,723,480 in total.
            Int64 rv = 0;
            bool rev = ms.Trim().Substring(0, 1) == "-";
            ms = (rev) ? ms.Trim().Substring(1) : ms;
            string[] sa = ms.Trim().Split(' ')[0].Split(':', '.');
            int[] ia = new int[4];
            for (int i = 0; i < sa.Length; i++)
            {
                try
                {
                    ia[i] = System.Convert.ToInt32(sa[i]);
                    // For millisecond strings, fps must be 1000 so the fourth field passes through
                    // unchanged.
                    if (i == 3)
                        ia[i] = System.Convert.ToInt32(Math.Round((double)(ia[i] * 1000f / fps), 0));
                }
                catch
                {
                    ia[i] = 0;
                }
            }
            // ia always has four slots, so every Length check passes. Missing trailing fields
            // simply stay 0, and "5:30" reads as 5 hours 30 minutes, 19,800,000 ms.
            if (ia.Length >= 1)
                rv = ia[0] * (Int64)3600000;
            if (ia.Length >= 2)
                rv += ia[1] * (Int64)60000;
            if (ia.Length >= 3)
                rv += ia[2] * (Int64)1000;
            if (ia.Length >= 4)
                rv += ia[3];
            rv = (rev) ? -rv : rv;
            return rv;
        }

        /// <summary>
        /// Возвращает окончание слова в соответствии с указанным числом
        /// </summary>
        /// <param name="num">Число определяющее окончание</param>
        /// <param name="ip">Окончание именительного падежа</param>
        /// <param name="rp">Окончание родительного падежа</param>
        /// <param name="mn">Окончание множественного числа родительного падежа</param>
        /// <returns></returns>
        public static string Padeg(int num, string ip, string rp, string mn)
        {
            // Chooses the word ending for a count. Remainders 11–19 of 100 take mn; otherwise a
            // last digit of 1 takes ip, 2–4 take rp, and 0 or 5–9 take mn. Examples: 1 and 21 take
            // ip, 3 takes rp, 5, 12 and 112 take mn.
            int z = num % 100;
            if (z > 4 && z < 20) return mn;
            z = z % 10;
            if (z == 0 || z > 4) return mn;
            if (z == 1) return ip;
            return rp;
        }
        /// <summary>
        /// Возвращает VBS value  соответствующее типу Boolean.
        /// </summary>
        /// <param name="DC">Свойство Value соответствующей ячейки таблицы.</param>
        /// <returns></returns>
        public static bool GetBoolean(DataGridViewCell DC)
        {
            // A null cell counts as false; otherwise the cell's value goes to the object overload.
            return (DC != null) && GetBoolean(DC.Value);
        }
        /// <summary>
        /// Возвращает VBS value  соответствующее типу Boolean.
        /// </summary>
        /// <param name="DC">Свойство Value соответствующей ячейки таблицы.</param>
        /// <returns></returns>
        public static bool GetBoolean(object DC)
        {
            // null and DBNull give false. A true bool gives true, and so do the strings TRUE, 1,
            // ENABLE, ENABLED and ON in any case. Numbers count only when boxed as long and
            // non-zero; a boxed int or decimal gives null from the as-cast and so false.
            bool retval = default(bool);
            if (DC != null && DC != DBNull.Value)
            {
                if (DC is bool && (bool)DC)
                    retval = true;
                else if (DC is string && (new string[] { "TRUE", "1", "ENABLE", "ENABLED", "ON" })
                    .Contains((string)DC, StringComparer.CurrentCultureIgnoreCase))
                    retval = true;
                else
                    retval = (DC as long? ?? 0) != 0;
            }
            return retval;
        }
        /// <summary>
        /// Определяет равно ли DBNull или null
        /// </summary>
        /// <param name="DC"></param>
        /// <returns></returns>
        public static bool IsNull(object DC)
        {
            // Treats both null and DBNull.Value as empty.
            return ((DC == null) || (DC == DBNull.Value));
        }
        /// <summary>
        /// Определяет равно ли DBNull или null
        /// </summary>
        /// <param name="DC"></param>
        /// <returns></returns>
        public static bool IsNull(DataGridViewCell DC)
        {
            return ((DC == null) || IsNull(DC.Value));
        }

        /// <summary>
        /// Проверяет допустимость формата для ClipSat
        /// </summary>
        /// <param name="FileFormat">Формат файла</param>
        /// <param name="VideoPresent">Наличие видеопотока</param>
        /// <param name="VideoCodec">Кодек видеопотока</param>
        /// <param name="AudioPresent">Наличие аудиопотока</param>
        /// <param name="AudioCodec">Кодек аудиопотока</param>
        /// <returns>true если формат допустим</returns>
        public static bool ClipAllow(string FileFormat, bool VideoPresent, string VideoCodec, bool AudioPresent, string AudioCodec)
        {
            // WMV and QuickTime formats are rejected before any database call. Other formats are
            // decided by the scalar function dbo.ClipAllow. The flags are passed as 1/0, and a
            // codec is sent as "" when its stream is absent or the codec is null. Any exception,
            // including a non-bool result in the cast, returns false.
            if (FileFormat.Trim().ToUpper() == "WMV")
                return false;		//пока WMV не разрешаем
            if (FileFormat.Trim().ToUpper() == "QT")
                return false;		//пока QuickTimeMovie не разрешаем
            bool retval = false;
            ProgSettings set = new ProgSettings();
            try
            {
                using (SqlConnection conn = new SqlConnection(set.ConnectionString))
                {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand
                        ("SELECT dbo.ClipAllow(@FileFormat, @VideoPresent, @VideoCodec, @AudioPresent, @AudioCodec)",
                        conn)
                        )
                    {
                        cmd.Parameters.AddWithValue("@FileFormat", FileFormat);
                        cmd.Parameters.AddWithValue("@VideoPresent", VideoPresent ? 1 : 0);		//имитация boolean в tsql
                        cmd.Parameters.AddWithValue("@VideoCodec", VideoPresent && VideoCodec != null ? VideoCodec : "");
                        cmd.Parameters.AddWithValue("@AudioPresent", AudioPresent ? 1 : 0);		//имитация boolean в tsql
                        cmd.Parameters.AddWithValue("@AudioCodec", AudioPresent && AudioCodec != null ? AudioCodec : "");
                        retval = (bool)cmd.ExecuteScalar();
                        conn.Close();
                    }
                }
            }
            catch
            {
                retval = false;
            }
            return retval;
        }

        /// <summary>
        /// Добавляет в конец выделеного текста указанный текст
        /// </summary>
        /// <param name="Rtb">Контейнер текста</param>
        /// <param name="Text">Добавляемый текст</param>
        /// <param name="ForeColor">Цвет текста</param>
        /// <param name="Font">Шрифт</param>
        /// <param name="Style">Стиль шрифта</param>
        public static void RtbAppendText(RichTextBox Rtb, string Text, Color ForeColor, Font Font, FontStyle Style = FontStyle.Regular)
        {
            // Moving the caret to the end and setting font and colour on the empty selection makes
            // the inserted SelectedText take that formatting. A null Font falls back to the box's
            // own font with the requested style.
            if (Rtb == null)
                return;
            Rtb.SelectionStart = Rtb.TextLength;
            Rtb.SelectionFont = new Font(Font == null ? Rtb.Font : Font, Style);
            Rtb.SelectionColor = ForeColor;
            Rtb.SelectedText = Text;
        }

        /// <summary>
        /// Добавляет в конец выделеного текста указанный текст с учетом тэгов
        /// </summary>
        /// <param name="Rtb">Контейнер текста</param>
        /// <param name="Text">Добавляемый текст</param>
        public static void RtbAppendText(RichTextBox Rtb, string Text)
        {
            // Writes text with inline style switches. A backslash, then B, I, U or S in either
            // case, then '1' or a space turns that style on; '0' turns it off. Text is buffered
            // and written with the style that was active before each switch, and the styles carry
            // over to later lines. Example: "a\b1bold\b0 c" writes "a" regular, "bold" bold and "
            // c" regular.
            FontStyle fs = FontStyle.Regular;
            FontStyle pfs = FontStyle.Regular;
            bool styleset = false;
            // Removing '\r' first makes "\r\n" and "\n" both split lines. A trailing newline
            // leaves an empty last element, which still appends a line break.
            string[] ss = Text.Replace("\r", "").Split(new char[] { '\n' });
            string accum = "";

            foreach (string s in ss)
            {
                accum = "";
                for (int i = 0; i < s.Length; i++)
                {
                    // A switch needs two more characters, so a backslash in the last two positions
                    // of a line is copied literally.
                    if (s[i] == '\\' && i + 2 < s.Length)
                    {
                        switch (s[i = i + 1])
                        {
                            case 'B':
                            case 'b':
                                // After a style letter, a character other than '1', space or '0'
                                // keeps all three characters as text, e.g. "\bx".
                                if (s[++i] == '1' || s[i] == ' ')
                                { fs |= FontStyle.Bold; styleset = true; }
                                else if (s[i] == '0')
                                { fs &= ~FontStyle.Bold; styleset = true; }
                                else
                                    accum += s.Substring(i - 2, 3);
                                break;
                            case 'I':
                            case 'i':
                                if (s[++i] == '1' || s[i] == ' ')
                                { fs |= FontStyle.Italic; styleset = true; }
                                else if (s[i] == '0')
                                { fs &= ~FontStyle.Italic; styleset = true; }
                                else
                                    accum += s.Substring(i - 2, 3);
                                break;
                            case 'U':
                            case 'u':
                                if (s[++i] == '1' || s[i] == ' ')
                                { fs |= FontStyle.Underline; styleset = true; }
                                else if (s[i] == '0')
                                { fs &= ~FontStyle.Underline; styleset = true; }
                                else
                                    accum += s.Substring(i - 2, 3);
                                break;
                            case 'S':
                            case 's':
                                if (s[++i] == '1' || s[i] == ' ')
                                { fs |= FontStyle.Strikeout; styleset = true; }
                                else if (s[i] == '0')
                                { fs &= ~FontStyle.Strikeout; styleset = true; }
                                else
                                    accum += s.Substring(i - 2, 3);
                                break;
                            default:
                                // For an unknown letter the backslash is dropped and only the
                                // letter is kept, e.g. "\x" becomes "x".
                                accum += s[i];
                                break;
                        }
                        // pfs is the style of the buffered text, so the buffer is written before
                        // pfs takes the new style.
                        if (styleset)
                        {
                            if (accum != "")
                            {
                                Rtb.SelectionFont = new Font(Rtb.Font, pfs);
                                Rtb.SelectedText = accum;
                                accum = "";
                            }
                            pfs = fs;
                            styleset = false;
                        }
                    }
                    else
                        accum += s[i];

                }
                // The rest of the line is written with the current style, then a line break is
                // appended through AppendText.
                if (accum != "")
                {
                    Rtb.SelectionFont = new Font(Rtb.Font, pfs);
                    Rtb.SelectedText = accum;
                    accum = "";
                    pfs = fs;
                    styleset = false;
                }
                Rtb.AppendText(Environment.NewLine);
            }
        }
    }

}
