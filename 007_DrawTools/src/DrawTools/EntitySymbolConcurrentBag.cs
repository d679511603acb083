/*
 * Keeps integer values keyed by integer index in a concurrent dictionary, with add, replace,
 * lookup and removal. Add without an index takes one past the largest key, while a keyed Add
 * leaves any existing value at that key untouched. Each Add raises Dirty, and Clear, which Dispose
 * also runs, empties the bag and lowers it. Reading a missing index returns 0.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace DrawTools
{
    [Serializable()]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class EntitySymbolConcurrentBag : IDisposable, IEnumerable
    {
        ConcurrentDictionary<int, int> ArrayBag = new ConcurrentDictionary<int, int>();
        private Boolean _isDirty;

        public void Dispose()
        {
            Clear(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing) this.Dispose();
        }

        public Boolean Dirty
        {
            get { return _isDirty; }
        }

        public IEnumerator GetEnumerator()
        {
            return ArrayBag.Values.GetEnumerator();
        }

        public int Count
        {
            get { return ArrayBag.Count; }
        }
        public int this[int index]
        {
            get { return GetItem(index); }
            set { AddOrUpdate(index, value); }
        }

        public IEnumerable<int> Items
        {
            get
            {
                foreach (int p in ArrayBag.Values)
                {
                    yield return p;
                }
            }
        }

        public void CopyTo(int[] array, int index)
        {
            ArrayBag.Values.CopyTo(array, index);
        }

        public int[] ToArray()
        {
            // An empty bag gives three zeros rather than an empty array.
            if (Count == 0) return new int[] { 0, 0, 0 };
            int[] p1 = new int[ArrayBag.Values.Count];
            ArrayBag.Values.CopyTo(p1, 0);
            return p1;
        }

        public int GetItem(int index)
        {
            int data = 0;

            // A missing index falls back to 0, so it reads the same as a stored 0.
            if (ArrayBag.Keys.Contains(index))
            {
                ArrayBag.TryGetValue(index, out data);
                return data;
            }
            else
            {
                return data;
            }
        }

        /// <summary>
        /// The next key is one past the largest key in use, so it is free after a removal too.
        /// </summary>
        public void Add(int item)
        {
            // With keys 0 and 2 left after removing 1, the new value gets key 3.
            this.Add(ArrayBag.IsEmpty ? 0 : ArrayBag.Keys.Max() + 1, item);
        }

        public void Add(int ix, int item)
        {
            // When ix is taken, TryAdd returns false and the old value stays; Dirty is still set.
            ArrayBag.TryAdd(ix, item);
            this._isDirty = true;
        }

        public Boolean Clear()
        {
            return Clear(false);
        }

        public Boolean Clear(bool destroy)
        {
            // Returns whether anything was stored before clearing; Dirty is reset either way.
            Boolean status = ArrayBag.Count > 0;
            ArrayBag.Clear();
            _isDirty = false;
            return status;
        }

        /// <summary>
        /// The lambda's assignment evaluates to obj, so the stored value is replaced; Dirty is not
        /// touched, so indexer writes do not mark the bag.
        /// </summary>
        public void AddOrUpdate(int index, int obj)
        { ArrayBag.AddOrUpdate(index, obj, (k, v) => v = obj); }

        public void RemoveAt(int index)
        {
            int p1;
            // A missing index is ignored, and Dirty is unchanged.
            ArrayBag.TryRemove(index, out p1);
        }
    }
}
