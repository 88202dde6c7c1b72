using System;
using System.Globalization;
using System.IO;

namespace Common
{
    /// <summary>
    /// A file name with a number before its extension, as "Name_0003.ext". WithNum gives the name
    /// with another number of the same width.
    /// </summary>
    public class NumberedFile
    {
        // The name before the number, the number's digits and the extension with its dot
        public readonly string Base;
        public readonly string Digits;
        public readonly string Extension;

        public NumberedFile(string file)
        {
            var info = new PathInfo(file);
            Extension = info.Extension;
            string name = file.Substring(0, file.Length - Extension.Length);
            int start = name.Length;
            while (start > 0 && char.IsDigit(name[start - 1]) && start > name.Length - info.FileNameOnly.Length)
                start--;
            Base = name.Substring(0, start);
            Digits = name.Substring(start);
        }

        public string WithNum(int number)
        {
            return Base + number.ToString(new string('0', Math.Max(Digits.Length, 1)), CultureInfo.InvariantCulture) + Extension;
        }

        /// <summary>
        /// The file itself where it does not exist yet, else the same name with the next number
        /// that no file has: "Dump.txt" becomes "Dump_1.txt", "Part_0001.avi" becomes "Part_0002.avi".
        /// </summary>
        public static string FreeName(string file)
        {
            if (!File.Exists(file) && !Directory.Exists(file))
                return file;
            var numbered = new NumberedFile(file);
            if (numbered.Digits.Length == 0)
                numbered = new NumberedFile(numbered.Base + "_0" + numbered.Extension);
            for (int i = numbered.Digits.Length == 0 ? 1 : int.Parse(numbered.Digits) + 1; ; i++)
            {
                string name = numbered.WithNum(i);
                if (!File.Exists(name) && !Directory.Exists(name))
                    return name;
            }
        }

        /// <summary>
        /// The highest number of the files named as the pattern with a number before its
        /// extension, as "Log_7.txt" for "Log_.txt"; 0 where there is none.
        /// </summary>
        public static int MaxNumber(string pattern)
        {
            var info = new PathInfo(pattern);
            string dir = info.DrivePart + info.DirectoryPart;
            if (dir.Length == 0)
                dir = ".";
            if (!Directory.Exists(dir))
                return 0;
            string prefix = info.FileNameOnly;
            int max = 0;
            foreach (string path in Directory.GetFiles(dir, prefix + "*" + info.Extension))
            {
                string name = new PathInfo(path).FileNameOnly;
                int number;
                if (name.Length > prefix.Length
                    && int.TryParse(name.Substring(prefix.Length), NumberStyles.None, CultureInfo.InvariantCulture, out number))
                    max = Math.Max(max, number);
            }
            return max;
        }
    }
}
