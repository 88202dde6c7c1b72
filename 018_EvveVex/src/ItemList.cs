using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace EvveVex
{
    /// <summary>
    /// An item that is also a list of items; the entries are saved as members named "Item".
    /// </summary>
    public class ItemList<T> : Item, IList<T> where T : IItem, new()
    {
        public const string EntryName = "Item";
        private readonly List<T> _list = new List<T>();

        public override IEnumerable<MemberName<IItem>> GetMembers()
        {
            // Base members come first, then the entries in list order, each under the name "Item".
            return base.GetMembers().Concat(_list.Select(t => new MemberName<IItem>(EntryName, t)));
        }

        protected override void SetMembersFrom(IItem item)
        {
            // The entries are cleared before the base reads the members, so loading replaces them
            // instead of appending.
            _list.Clear();
            base.SetMembersFrom(item);
        }

        protected override bool SetMemberFrom(string name, IItem item)
        {
            if (name != EntryName)
                return base.SetMemberFrom(name, item);
            // Each "Item" member becomes a new T. Any other name goes to the base.
            var entry = new T();
            entry.SetFrom(item);
            _list.Add(entry);
            return true;
        }

        // The first entry of the name, or null
        public T Find(string name)
        {
            // The comparison is exact and case-sensitive.
            return _list.FirstOrDefault(t => t.Str == name);
        }

        /// <summary>
        /// The name where no entry has it yet, else the name with the next free number: "Group1"
        /// gives "Group2", "Clip" gives "Clip1".
        /// </summary>
        public string FreeName(string name, Incrementor incrementor)
        {
            if (Find(name) == null)
                return name;
            // digits ends as the index where the trailing digits begin.
            int digits = name.Length;
            while (digits > 0 && char.IsDigit(name[digits - 1]))
                digits--;
            string prefix = name.Substring(0, digits);
            // "Group09" gives prefix "Group" and number 9, so the result is "Group10". A name of
            // only digits, such as "12", gives "13". A digit run too long for an int throws
            // OverflowException.
            int number = digits < name.Length ? int.Parse(name.Substring(digits)) : 0;
            string free;
            // Counts up until no entry has the name.
            do
                free = prefix + ++number;
            while (Find(free) != null);
            return free;
        }

        public T this[int index]
        {
            get { return _list[index]; }
            set { _list[index] = value; }
        }

        public int Count
        {
            get { return _list.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void Add(T item)
        {
            _list.Add(item);
        }

        public void Clear()
        {
            _list.Clear();
        }

        public bool Contains(T item)
        {
            return _list.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            _list.CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        public int IndexOf(T item)
        {
            return _list.IndexOf(item);
        }

        public void Insert(int index, T item)
        {
            _list.Insert(index, item);
        }

        public bool Remove(T item)
        {
            return _list.Remove(item);
        }

        public void RemoveAt(int index)
        {
            _list.RemoveAt(index);
        }
    }
}
