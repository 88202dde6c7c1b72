using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Xml;
using System.Xml.Linq;
using System.IO;

namespace Common
{
    /// <summary>
    /// A string with its hash kept, so names compare fast.
    /// </summary>
    public class HashString : IHashString
    {
        private string _str;
        private int _hash;

        public HashString()
        {
        }

        public HashString(string str)
        {
            Str = str;
        }

        public virtual string Str
        {
            get { return _str; }
            set
            {
                _str = value;
                _hash = value == null ? 0 : value.GetHashCode();
            }
        }

        public string String
        {
            get { return Str; }
        }

        public int HashCode
        {
            get { return _hash; }
        }

        public override string ToString()
        {
            return Str;
        }
    }

    /// <summary>
    /// Compares names with numbers in them by the numbers' values, so "Clip2" comes before
    /// "Clip10"; letters compare without case.
    /// </summary>
    public class StringWithNumbers : IComparable<StringWithNumbers>, IComparable
    {
        public readonly string Str;
        // Text and number parts in turn
        private readonly List<object> _parts = new List<object>();

        public StringWithNumbers(string str)
        {
            Str = str ?? "";
            int i = 0;
            while (i < Str.Length)
            {
                int start = i;
                bool digits = char.IsDigit(Str[i]);
                while (i < Str.Length && char.IsDigit(Str[i]) == digits)
                    i++;
                string part = Str.Substring(start, i - start);
                _parts.Add(digits ? (object)BigInteger.Parse(part, CultureInfo.InvariantCulture) : part);
            }
        }

        public int CompareTo(StringWithNumbers other)
        {
            for (int i = 0; i < _parts.Count && i < other._parts.Count; i++)
            {
                object a = _parts[i], b = other._parts[i];
                int result = a is BigInteger && b is BigInteger ? ((BigInteger)a).CompareTo((BigInteger)b)
                    : string.Compare(a.ToString(), b.ToString(), StringComparison.OrdinalIgnoreCase);
                if (result != 0)
                    return result;
            }
            int count = _parts.Count.CompareTo(other._parts.Count);
            return count != 0 ? count : string.CompareOrdinal(Str, other.Str);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((StringWithNumbers)obj);
        }

        public override string ToString()
        {
            return Str;
        }
    }

    /// <summary>
    /// How a number is added to a name to make it unique: None adds the digits right after the
    /// name, or counts up the number the name ends with.
    /// </summary>
    public enum Incrementor
    {
        None,
    }

    /// <summary>
    /// Debug output with the time; the program's trace listeners receive it.
    /// </summary>
    public static class Trace
    {
        public static void WriteLine(string message)
        {
            System.Diagnostics.Trace.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + message);
        }

        public static void TraceError(string message)
        {
            System.Diagnostics.Trace.TraceError(DateTime.Now.ToString("HH:mm:ss.fff") + " " + message);
        }
    }

    /// <summary>
    /// A time budget in milliseconds that starts when it is made.
    /// </summary>
    public class TickLimit
    {
        private readonly Stopwatch _watch = Stopwatch.StartNew();
        public readonly int Milliseconds;

        public TickLimit(int milliseconds)
        {
            Milliseconds = milliseconds;
        }

        public bool Expired
        {
            get { return _watch.ElapsedMilliseconds >= Milliseconds; }
        }
    }

    public static class Spin
    {
        // Checks the condition each step until it holds or the timeout passes (seconds)
        public static bool SpinUntil(Func<bool> condition, double timeout, double step)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds >= timeout)
                    return false;
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(step));
            }
            return true;
        }
    }

    /// <summary>
    /// Reads XML text that holds several elements one after another, with no single root.
    /// </summary>
    public static class XmlFragments
    {
        // The elements at the top level; max 0 reads them all
        public static List<XElement> Parse(string text, int max)
        {
            using (var reader = new StringReader(text))
                return Read(reader, max);
        }

        public static List<XElement> Load(string file, int max)
        {
            using (var reader = new StreamReader(file))
                return Read(reader, max);
        }

        private static List<XElement> Read(TextReader text, int max)
        {
            var list = new List<XElement>();
            var settings = new XmlReaderSettings { ConformanceLevel = ConformanceLevel.Fragment };
            using (var reader = XmlReader.Create(text, settings))
            {
                reader.MoveToContent();
                while (!reader.EOF && (max == 0 || list.Count < max))
                {
                    if (reader.NodeType == XmlNodeType.Element)
                        list.Add((XElement)XNode.ReadFrom(reader));
                    else
                        reader.Read();
                }
            }
            return list;
        }
    }
}
