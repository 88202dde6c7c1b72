using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace EvveVex
{
    /// <summary>
    /// An item that holds a typed value; Str is the value as text.
    /// </summary>
    public abstract class ItemValueBase<T> : Item
    {
        private T _val;

        public virtual T Val
        {
            get { return _val; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(_val, value))
                    return;
                _val = value;
                OnChanged();
            }
        }

        public abstract T StringToValue(string value);

        public abstract string ValueToString(T value);

        public override string Str
        {
            get { return ValueToString(Val); }
            set { Val = value == null ? default(T) : StringToValue(value); }
        }

        public static implicit operator T(ItemValueBase<T> item)
        {
            return item.Val;
        }
    }

    /// <summary>
    /// A value saved as its invariant text.
    /// </summary>
    public class Item<T> : ItemValueBase<T>
    {
        public override T StringToValue(string value)
        {
            return (T)ItemConvert.FromString(typeof(T), value);
        }

        public override string ValueToString(T value)
        {
            return ItemConvert.ToString(value);
        }
    }

    internal static class ItemConvert
    {
        public static TypeConverter Converter(Type type)
        {
            return TypeDescriptor.GetConverter(type);
        }

        public static object FromString(Type type, string value)
        {
            return Converter(type).ConvertFromString(null, CultureInfo.InvariantCulture, value);
        }

        public static string ToString(object value)
        {
            return value == null ? null : Converter(value.GetType()).ConvertToString(null, CultureInfo.InvariantCulture, value);
        }
    }

    public class ItemEnum<T> : Item<T> where T : struct
    {
    }

    /// <summary>
    /// A value kept within a range; values out of it are moved to its nearest end.
    /// </summary>
    public class ItemRange<T> : Item<T> where T : IComparable<T>
    {
        public T Min;
        public T Max;
        private bool _limited;

        // Default value and range
        public void SetRange(T def, T min, T max)
        {
            SetRange(min, max);
            Val = def;
        }

        public void SetRange(T min, T max)
        {
            Min = min;
            Max = max;
            _limited = true;
            Val = Val;
        }

        public override T Val
        {
            get { return base.Val; }
            set
            {
                if (_limited && value.CompareTo(Min) < 0)
                    value = Min;
                else if (_limited && value.CompareTo(Max) > 0)
                    value = Max;
                base.Val = value;
            }
        }
    }

    /// <summary>
    /// The values an ItemValues may take, and the index of its default one.
    /// </summary>
    public class ValueList<T>
    {
        public T[] Values;
        public int DefaultIndex;
    }

    /// <summary>
    /// A value chosen from a list; Index is its place in the list, -1 for a value not in it.
    /// </summary>
    public class ItemValues<T> : Item<T>
    {
        public readonly ValueList<T> List;

        public ItemValues(ValueList<T> list)
        {
            List = list;
            Val = list.Values[list.DefaultIndex];
        }

        public int Index
        {
            get { return Array.IndexOf(List.Values, Val); }
            set { Val = List.Values[value]; }
        }
    }

    /// <summary>
    /// A struct or class value saved field by field, each public field as a member.
    /// </summary>
    public class ItemFields<T> : ItemValueBase<T>
    {
        private static FieldInfo[] ValueFields
        {
            get { return typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public); }
        }

        public override T StringToValue(string value)
        {
            return Val;
        }

        public override string ValueToString(T value)
        {
            return null;
        }

        // The value has no text of its own: its fields are its members
        public override string Str
        {
            get { return null; }
            set { }
        }

        public override IEnumerable<MemberName<IItem>> GetMembers()
        {
            object val = Val;
            var fields = val == null ? Enumerable.Empty<MemberName<IItem>>()
                : ValueFields.Select(f => new MemberName<IItem>(f.Name, new Item { Str = ItemConvert.ToString(f.GetValue(val)) }));
            return fields.Concat(base.GetMembers());
        }

        protected override bool SetMemberFrom(string name, IItem item)
        {
            FieldInfo field = ValueFields.FirstOrDefault(f => f.Name == name);
            if (field == null)
                return base.SetMemberFrom(name, item);
            object val = Val;
            if (val == null)
                val = Activator.CreateInstance<T>();
            field.SetValue(val, item.Str == null ? null : ItemConvert.FromString(field.FieldType, item.Str));
            Val = (T)val;
            return true;
        }
    }

    public class ItemBase64 : ItemValueBase<byte[]>
    {
        public override byte[] StringToValue(string value)
        {
            return Convert.FromBase64String(value);
        }

        public override string ValueToString(byte[] value)
        {
            return value == null ? null : Convert.ToBase64String(value);
        }
    }

    public class ItemLongHex : ItemValueBase<long>
    {
        public override long StringToValue(string value)
        {
            return long.Parse(value, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
        }

        public override string ValueToString(long value)
        {
            return value.ToString("X", CultureInfo.InvariantCulture);
        }
    }
}
