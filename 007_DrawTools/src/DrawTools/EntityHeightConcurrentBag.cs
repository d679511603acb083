/*
 * Keeps float values keyed by integer index in a concurrent dictionary, so callers can add,
 * replace, read and remove by index. Add without an index uses the current count as the key, while
 * the indexer setter and AddOrUpdate overwrite any value at that key. Each Add raises the Dirty
 * flag, and Clear lowers it; Dispose runs Clear. Reading a missing index gives 0 rather than
 * throwing.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace DrawTools
{
    [Serializable()]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class EntityHeightConcurrentBag : IDisposable, IEnumerable
    {
        ConcurrentDictionary<int, float> ArrayBag = new ConcurrentDictionary<int, float>();
        private Boolean _isDirty;

        public void Dispose()
        {
            Clear(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Dispose(true) forwards to Dispose(), which clears the dictionary; false does
            // nothing.
            if (disposing) this.Dispose();
        }

        public Boolean Dirty
        {
            get { return _isDirty; }
        }

        /// <summary>
        /// Yields values only, not keys, in the dictionary's own order, which need not follow index
        /// order.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return ArrayBag.Values.GetEnumerator();
        }

        public int Count
        {
            get { return ArrayBag.Count; }
        }
        public float this[int index]
        {
            get { return GetPoint(index); }
            set { AddOrUpdate(index, value); }
        }

        public IEnumerable<float> Items
        {
            get
            {
                foreach (float p in ArrayBag.Values)
                {
                    yield return p;
                }
            }
        }

        public void CopyTo(float[] array, int index)
        {
            ArrayBag.Values.CopyTo(array, index);
        }

        public float[] ToArray()
        {
            // An empty bag gives three zeros rather than an empty array; a bag holding one or two
            // values gives one or two.
            if (Count == 0) return new float[]{0,0,0};
            float[] p1 = new float[ArrayBag.Values.Count];
            ArrayBag.Values.CopyTo(p1, 0);
            return p1;
        }

        public float GetPoint(int index)
        {
            float data = 0;

            // A missing index falls through to the default 0, so a stored 0 and an absent index
            // look the same to callers.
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

        public void Add(float item)
        {
            // The key is the current count: with keys 0, 1 and 2 stored, the new value goes to key
            // 3.
            this.Add(ArrayBag.Count, item);
        }

        public void Add(int ix, float item)
        {
            // If ix is taken, TryAdd keeps the existing value and drops item, yet the bag is still
            // marked dirty.
            ArrayBag.TryAdd(ix, item);
            this._isDirty = true;
        }

        public Boolean Clear()
        {
            return Clear(false);
        }

        public Boolean Clear(bool destroy)
        {
            // Returns true only when something was there to remove; Dirty is reset either way.
            Boolean status = ArrayBag.Count > 0;
            ArrayBag.Clear();
            _isDirty = false;
            return status;
        }

        /// <summary>
        /// The update lambda's assignment evaluates to obj, so an existing value is replaced by
        /// obj; this path leaves Dirty unchanged.
        /// </summary>
        public void AddOrUpdate(int index, float obj)
        { ArrayBag.AddOrUpdate(index, obj, (k, v) => v = obj); }

        public void RemoveAt(int index)
        {
            float p1;
            // A missing index is ignored, and removal leaves Dirty as it was.
            ArrayBag.TryRemove(index, out p1);
        }
    }
}
