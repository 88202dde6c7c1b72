/*
 * Steps through an array for foreach: the index starts at -1, MoveNext raises it and tells whether
 * it is still inside the array, and Reset returns it to -1. Reading Current before the first
 * MoveNext or past the end throws.
 */
using System.Collections;
using System.Collections.Generic;

namespace SylaFen
{
    /// <summary>
    /// Перечислитель элементов массива коллекции
    /// </summary>
    internal class Enumerator<T> : IEnumerator<T>
    {
        private T[] _items;
        private int _index = -1;

        public Enumerator(T[] items)
        {
            this._items = items;
        }

        public T Current
        {
            get { return this._items[this._index]; }
        }

        object IEnumerator.Current
        {
            get { return this.Current; }
        }

        public bool MoveNext()
        {
            return ++this._index < this._items.Length;
        }

        public void Reset()
        {
            this._index = -1;
        }

        public void Dispose()
        {
        }
    }
}
