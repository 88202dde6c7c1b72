using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Common
{
    /// <summary>
    /// A list that raises Changed after each change.
    /// </summary>
    public class ListNotify<T> : Collection<T>
    {
        public delegate void ChangedHandler(object sender);

        public event ChangedHandler Changed;

        protected virtual void OnChanged()
        {
            // Raised after the base change, so handlers see the changed list.
            Changed?.Invoke(this);
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            OnChanged();
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            OnChanged();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            OnChanged();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            // Clear raises Changed once, not once per item.
            OnChanged();
        }
    }

    /// <summary>
    /// A typed view of an untyped list, such as a panel's children.
    /// </summary>
    public class TypedList<T> : IList<T>
    {
        /// <summary>
        /// The list is kept, not copied, so changes show through both ways.
        /// </summary>
        private readonly IList _list;

        public TypedList(IList list)
        {
            _list = list;
        }

        public T this[int index]
        {
            // Throws InvalidCastException when the element is not a T.
            get { return (T)_list[index]; }
            set { _list[index] = value; }
        }

        public int Count
        {
            get { return _list.Count; }
        }

        public bool IsReadOnly
        {
            get { return _list.IsReadOnly; }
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
            // Each element is cast as it is reached, so a non-T element throws only then.
            foreach (T item in _list)
                yield return item;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            // The untyped enumerator returns the elements uncast.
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
            // IList.Remove returns nothing, so IndexOf tells whether the item was there.
            int index = _list.IndexOf(item);
            if (index < 0)
                return false;
            _list.RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            _list.RemoveAt(index);
        }
    }
}
