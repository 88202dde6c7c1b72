// Stand-in for the native SLIniFileEdit COM class (the .slini editing server, not here). It
// reads and writes the "key=value" .slini file of one media file: the stock properties below,
// defaults taken over from "default.slini" in the same folder, and every other key of the file as
// a custom string property. The custom keys are one list for all the files opened, in the order
// they were first met, as the editor addresses a custom key by its index in any selected file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace SLIniEditorLib
{
    public class SLIniFileEdit : ISLIniFileEdit
    {
        public const string DefaultFileName = "default.slini";

        class Property
        {
            public string Name, DisplayName, Descr;
            public EPropertyType Type;
            public object Default, Extra;
            public bool FromDirectoryFile;
        }

        static readonly string[] FieldOrders = { "Progressive", "Upper field first", "Lower field first" };
        static readonly string[] AspectNames = { "Source", "4:3", "16:9", "Custom" };
        static readonly object[] AspectValues = { new[] { 0, 0 }, new[] { 4, 3 }, new[] { 16, 9 }, new[] { 0, 0 } };

        static Property[] StockSchema() => new[]
        {
            new Property { Name = "MarkIn", DisplayName = "Mark in", Descr = "Start of the clip (h:m:s)", Type = EPropertyType.ePropertyTypeTimeCode, Default = 0.0 },
            new Property { Name = "MarkOut", DisplayName = "Mark out", Descr = "End of the clip (h:m:s), 0 is the end of the file", Type = EPropertyType.ePropertyTypeTimeCode, Default = 0.0 },
            new Property { Name = "FadeIn", DisplayName = "Fade in", Descr = "Fade in, frames", Type = EPropertyType.ePropertyTypeInt, Default = 0, Extra = new[] { 0, 250 } },
            new Property { Name = "FadeOut", DisplayName = "Fade out", Descr = "Fade out, frames", Type = EPropertyType.ePropertyTypeInt, Default = 0, Extra = new[] { 0, 250 } },
            new Property { Name = "FrameRate", DisplayName = "Frame rate", Descr = "Frames per second", Type = EPropertyType.ePropertyTypeDouble, Default = 25.0, Extra = new[] { 1.0, 120.0 } },
            new Property { Name = "FieldOrder", DisplayName = "Field order", Descr = "Field order of the video", Type = EPropertyType.ePropertyTypeEnum, Default = 0u, Extra = FieldOrders },
            new Property { Name = "AspectRatio", DisplayName = "Aspect ratio", Descr = "Screen aspect ratio", Type = EPropertyType.ePropertyTypeArrayWithEnum, Default = new[] { 0, 0 }, Extra = new object[] { AspectNames, AspectValues } },
            new Property { Name = "Crop", DisplayName = "Crop", Descr = "Crop the picture to the screen", Type = EPropertyType.ePropertyTypeBool, Default = false },
            new Property { Name = "AudioLevel", DisplayName = "Audio level", Descr = "Audio gain, dB", Type = EPropertyType.ePropertyTypeFloat, Default = 0.0f, Extra = new[] { -40.0f, 20.0f } },
            new Property { Name = "Comment", DisplayName = "Comment", Descr = "Free text", Type = EPropertyType.ePropertyTypeString, Default = string.Empty },
        };

        string _file;
        Property[] _stock = new Property[0];
        static readonly List<string> CustomKeys = new List<string>();
        Dictionary<string, string> _defaults = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Property[] _custom
        {
            get
            {
                lock (CustomKeys)
                    return CustomKeys.Select(k => new Property
                    {
                        Name = k, DisplayName = k, Descr = k, Type = EPropertyType.ePropertyTypeString,
                        Default = _defaults.ContainsKey(k) ? _defaults[k] : string.Empty, FromDirectoryFile = _defaults.ContainsKey(k)
                    }).ToArray();
            }
        }
        Dictionary<string, string> _saved = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> _current = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public uint LangId { get; private set; }

        public void Init(string baseFile, uint langId)
        {
            _file = baseFile;
            LangId = langId;
            _saved = ReadFile(baseFile);
            _current = new Dictionary<string, string>(_saved, StringComparer.OrdinalIgnoreCase);

            _stock = StockSchema();
            var defaults = _defaults = ReadFile(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(baseFile)), DefaultFileName));
            foreach (var p in _stock.Where(p => defaults.ContainsKey(p.Name)))
            {
                p.Default = Parse(p, defaults[p.Name]);
                p.FromDirectoryFile = true;
            }
            lock (CustomKeys)
                CustomKeys.AddRange(defaults.Keys.Concat(_saved.Keys)
                    .Where(k => !_stock.Any(p => string.Equals(p.Name, k, StringComparison.OrdinalIgnoreCase)))
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .Where(k => !CustomKeys.Contains(k, StringComparer.OrdinalIgnoreCase)).ToList());
        }

        static Dictionary<string, string> ReadFile(string file)
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (!File.Exists(file))
                return values;
            using (var reader = new StreamReader(file, Encoding.Default, true))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var pos = line.IndexOf('=');
                    if (pos > 0)
                        values[line.Substring(0, pos).Trim()] = line.Substring(pos + 1).Trim();
                }
            }
            return values;
        }

        /// <summary>Writes the values that differ from the defaults; with none left the file is removed.</summary>
        public void Save()
        {
            var lines = _current.Where(kv => !IsDefaultValue(kv.Key, kv.Value)).Select(kv => kv.Key + "=" + kv.Value).ToArray();
            if (lines.Length == 0)
            {
                if (File.Exists(_file))
                    File.Delete(_file);
            }
            else
            {
                File.WriteAllLines(_file, lines, Encoding.Unicode);
            }
            _saved = new Dictionary<string, string>(_current, StringComparer.OrdinalIgnoreCase);
        }

        public void ResetToDefault()
        {
            _current.Clear();
        }

        public void DiscardChanges()
        {
            _current = new Dictionary<string, string>(_saved, StringComparer.OrdinalIgnoreCase);
        }

        public int IsDefault => _current.All(kv => IsDefaultValue(kv.Key, kv.Value)) ? 1 : 0;

        public int IsChanged
        {
            get
            {
                var keys = _current.Keys.Union(_saved.Keys, StringComparer.OrdinalIgnoreCase);
                return keys.Any(k => ValueText(_current, k) != ValueText(_saved, k)) ? 1 : 0;
            }
        }

        string ValueText(Dictionary<string, string> values, string key)
        {
            if (values.TryGetValue(key, out var text))
                return text;
            var p = Find(key);
            return p == null ? null : Format(p, p.Default);
        }

        bool IsDefaultValue(string key, string text)
        {
            var p = Find(key);
            return p != null && Format(p, p.Default) == text;
        }

        Property Find(string key) => _stock.Concat(_custom).FirstOrDefault(p => string.Equals(p.Name, key, StringComparison.OrdinalIgnoreCase));

        Property[] Category(SLIniCategory category)
        {
            switch (category)
            {
                case SLIniCategory.slIniStock:
                case SLIniCategory.slIniStockWithAudio:
                    return _stock;
                case SLIniCategory.slIniCustom:
                    return _custom;
                default:
                    return new Property[0];
            }
        }

        Property Get(SLIniCategory category, uint index)
        {
            var props = Category(category);
            if (index >= props.Length)
                throw new ArgumentOutOfRangeException(nameof(index));
            return props[index];
        }

        public uint this[SLIniCategory category] => (uint)Category(category).Length;

        public SLIniPropertyInfo GetPropertyInfo(SLIniCategory category, uint index)
        {
            var p = Get(category, index);
            return new SLIniPropertyInfo
            {
                index = (int)index,
                type = p.Type,
                category = category,
                name = p.Name,
                displayName = p.DisplayName,
                descr = p.Descr,
                defaultFromDirectoryFile = p.FromDirectoryFile ? 1 : 0,
                attributes = SLIniPropertyFlags.Browsable | SLIniPropertyFlags.Mergable,
                defaultVal = Copy(p.Default),
                extra = p.Extra
            };
        }

        public object get_Value(SLIniCategory category, uint index)
        {
            var p = Get(category, index);
            return _current.TryGetValue(p.Name, out var text) ? Parse(p, text) : Copy(p.Default);
        }

        /// <summary>The value is converted to the property's type; a value out of its range is refused.</summary>
        public void set_Value(SLIniCategory category, uint index, object pVal)
        {
            var p = Get(category, index);
            var value = Convert(p, pVal);
            if (p.Extra is Array range && range.Length == 2 && !(p.Extra is string[]) && p.Type != EPropertyType.ePropertyTypeArrayWithEnum)
            {
                var v = (IComparable)value;
                if (v.CompareTo(range.GetValue(0)) < 0 || v.CompareTo(range.GetValue(1)) > 0)
                    throw new ArgumentOutOfRangeException(p.Name, pVal, "Value out of range");
            }
            _current[p.Name] = Format(p, value);
        }

        static object Copy(object value) => value is int[] a ? a.Clone() : value;

        static object Convert(Property p, object value)
        {
            var inv = CultureInfo.InvariantCulture;
            switch (p.Type)
            {
                case EPropertyType.ePropertyTypeInt: return System.Convert.ToInt32(value, inv);
                case EPropertyType.ePropertyTypeDouble:
                case EPropertyType.ePropertyTypeTimeCode: return System.Convert.ToDouble(value, inv);
                case EPropertyType.ePropertyTypeFloat: return System.Convert.ToSingle(value, inv);
                case EPropertyType.ePropertyTypeBool: return System.Convert.ToBoolean(value, inv);
                case EPropertyType.ePropertyTypeEnum:
                    var names = (string[])p.Extra;
                    var index = value is string s && Array.IndexOf(names, s) >= 0 ? (uint)Array.IndexOf(names, s) : System.Convert.ToUInt32(value, inv);
                    if (index >= names.Length)
                        throw new ArgumentOutOfRangeException(p.Name, value, "Value out of range");
                    return index;
                case EPropertyType.ePropertyTypeArrayWithEnum:
                    if (value is int[] arr && arr.Length == 2)
                        return arr.Clone();
                    var text = System.Convert.ToString(value, inv).Trim();
                    var extra = (object[])p.Extra;
                    var aspectNames = (string[])extra[0];
                    // A name of the list (but its last entry, "Custom") or "x:y"
                    for (int i = 0; i < aspectNames.Length - 1; i++)
                        if (text == aspectNames[i])
                            return ((int[])((object[])extra[1])[i]).Clone();
                    return ParseRatio(text) ?? throw new ArgumentException("Invalid aspect ratio: " + text);
                default: return System.Convert.ToString(value, inv);
            }
        }

        static int[] ParseRatio(string text)
        {
            var xy = text.Split(':', ',', ';');
            return xy.Length == 2 && int.TryParse(xy[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out var x)
                && int.TryParse(xy[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out var y) ? new[] { x, y } : null;
        }

        static object Parse(Property p, string text)
        {
            try
            {
                if (p.Type == EPropertyType.ePropertyTypeBool)
                    return text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
                return Convert(p, text);
            }
            catch (Exception)
            {
                return Copy(p.Default);
            }
        }

        static string Format(Property p, object value)
        {
            switch (value)
            {
                case bool b: return b ? "1" : "0";
                case int[] a: return a[0].ToString(CultureInfo.InvariantCulture) + ":" + a[1].ToString(CultureInfo.InvariantCulture);
                case double d: return d.ToString("R", CultureInfo.InvariantCulture);
                case float f: return f.ToString("R", CultureInfo.InvariantCulture);
                default: return System.Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }
    }
}
