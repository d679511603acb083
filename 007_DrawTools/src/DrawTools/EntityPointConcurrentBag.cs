/*
 * Keeps PointD references keyed by integer index in a concurrent dictionary, with add, replace,
 * lookup, removal and search by value. Add without an index takes one past the largest key, and
 * Add with an index replaces whatever is stored there. Null entries may be stored: Count includes
 * them while CountActive skips them. Each Add raises Dirty, and Clear, which Dispose also runs,
 * lowers it. A missing index reads as null.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using JaltaRa;

namespace DrawTools
{
    [Serializable()]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class EntityPointConcurrentBag : IDisposable, IEnumerable
    {
        ConcurrentDictionary<int, PointD> ArrayBag = new ConcurrentDictionary<int, PointD>();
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
        public int CountActive
        {
            get
            {
                int cnt = 0;
                // Walks every value on each call, so the cost grows with the size of the bag.
                foreach (PointD item in ArrayBag.Values)
                {
                    if(item != null) cnt++;
                }
                return cnt;
            }
        }
        public PointD this[int index]
        {
            get { return GetPoint(index); }
            set { AddOrUpdate(index, value); }
        }

        public IEnumerable<PointD> Items
        {
            get
            {
                foreach (PointD p in ArrayBag.Values)
                {
                    yield return p;
                }
            }
        }

        public void CopyTo(PointD[] array, int index)
        {
            ArrayBag.Values.CopyTo(array, index);
        }

        public PointD[] ToArray()
        {
            // An empty bag gives three new default PointD objects instead of an empty array.
            if (Count == 0) return new PointD[] { new PointD(), new PointD(), new PointD() };
            PointD[] p1 = new PointD[ArrayBag.Values.Count];
            ArrayBag.Values.CopyTo(p1, 0);
            return p1;
        }

        public bool Contains(PointD ptno)
        {
            foreach (PointD p in ArrayBag.Values)
            {
                // Matching uses PointD.IsEqual on each stored value rather than reference
                // identity, and stops at the first match.
                if (p.IsEqual(ptno)) return true;

            }
            return false;
        }

        public PointD GetPoint(int index)
        {
            PointD data = null;

            // A missing index returns null, the same result as an index that holds a null entry.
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
        /// The key is one past the highest key, so after a removal no stored point is overwritten.
        /// </summary>
        public void Add(PointD item)
        {
            // With keys 0 and 2 left after removing 1, the new point gets key 3 and key 1 stays
            // free.
            this.Add(ArrayBag.IsEmpty ? 0 : ArrayBag.Keys.Max() + 1, item);
        }

        public void Add(int ix, PointD item)
        {
            // A taken key goes to AddOrUpdate, so the new point replaces the old one instead of
            // being dropped.
            if(!ArrayBag.ContainsKey(ix)) 
                ArrayBag.TryAdd(ix, item);
            else
                AddOrUpdate(ix, item);
            this._isDirty = true;
        }

        public Boolean Clear()
        {
            return Clear(false);
        }

        public Boolean Clear(bool destroy)
        {
            Boolean status = ArrayBag.Count > 0;
            ArrayBag.Clear();
            _isDirty = false;
            return status;
        }

        public void AddOrUpdate(int index, PointD obj)
        { 
            // The lambda's assignment yields obj, so any point stored at index is replaced; Dirty
            // is not raised here, so indexer writes leave it unchanged.
            ArrayBag.AddOrUpdate(index, obj, (k, v) => v = obj);
        }

        public void RemoveAt(int index)
        {
            PointD p1;
            // Removing a missing index does nothing, and removal leaves Dirty unchanged.
            ArrayBag.TryRemove(index, out p1);
        }
    }
}
