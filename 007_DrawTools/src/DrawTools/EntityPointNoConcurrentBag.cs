/*
 * Keeps unsigned point numbers keyed by integer index in a concurrent dictionary and answers
 * questions about which numbers are present. Contains, FindLineArcEntity and CanPointDelete each
 * scan the stored values, so they match numbers, not indices. A value of 0 is what a missing index
 * reads back, and CountActive leaves it out. Add without an index uses the current count as the
 * key, a keyed Add keeps any value already there, and Dirty is raised by Add and lowered by Clear
 * or Dispose.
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
    public class EntityPointNoConcurrentBag : IDisposable, IEnumerable
    {
        ConcurrentDictionary<int, uint> ArrayBag = new ConcurrentDictionary<int, uint>();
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
                foreach (uint ptno in  ArrayBag.Values)
                {
                    // Zero entries are stored but not counted: values 4, 0 and 9 give Count 3 and
                    // CountActive 2.
                    if (ptno != 0) cnt++;
                }
                return cnt;
            }
        }
        public uint this[int index]
        {
            get { return GetPointNo(index); }
            set { AddOrUpdate(index, value); }
        }

        public IEnumerable<uint> Items
        {
            get
            {
                foreach (uint p in ArrayBag.Values)
                {
                    yield return p;
                }
            }
        }

        public void CopyTo(uint[] array, int index)
        {
            ArrayBag.Values.CopyTo(array, index);
        }

        public uint[] ToArray()
        {
            // An empty bag gives three zeros rather than an empty array.
            if (Count == 0) return new uint[] { 0, 0, 0 };
            uint[] p1 = new uint[ArrayBag.Values.Count];
            ArrayBag.Values.CopyTo(p1, 0);
            return p1;
        }

        public bool Contains(uint ptno)
        {
            foreach (uint p in ArrayBag.Values)
            {
                if (p == ptno) return true;

            }
            return false;
        }
        /// <summary>
        /// Counts every value equal to either number and needs exactly two hits: values 5, 7, 9
        /// with 5 and 7 give true; 5, 5, 7 gives three hits and false; 5, 5 with 5 and 7 also gives
        /// true. If both numbers are equal, each matching value counts once.
        /// </summary>
        public bool FindLineArcEntity(uint ptno, uint ptnoTo)
        {
            int cnt = 0;
            foreach (uint p in ArrayBag.Values)
            {
                if (p == ptno || p == ptnoTo)
                {
                    cnt++;
                }
            }
            return cnt == 2;
        }

        public bool CanPointDelete(uint ptno)
        {
            // True only when no stored value equals ptno, so an empty bag returns true; the scan
            // stops at the first match.
            bool p1 = true;
            foreach (uint p in ArrayBag.Values)
            {
                if (p == ptno)
                {
                    p1 = false;
                    break;

                }
            }
            return p1;
        }

        public uint GetPointNo(int index)
        {
            uint data = 0;

            // A missing index returns 0, which CountActive also treats as an inactive entry.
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

        public void Add(uint item)
        {
            // With keys 0, 1 and 2 stored, the new number goes to key 3.
            this.Add(ArrayBag.Count, item);
        }

        public void Add(int ix, uint item)
        {
            // If ix is taken, the stored number is kept and item is dropped, though Dirty is still
            // set.
            ArrayBag.TryAdd(ix, item);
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

        /// <summary>
        /// The lambda's assignment yields obj, so a stored number is replaced; unlike Add, this
        /// leaves Dirty unchanged.
        /// </summary>
        public void AddOrUpdate(int index, uint obj)
        { ArrayBag.AddOrUpdate(index, obj, (k, v) => v = obj); }

        public void RemoveAt(int index)
        {
            uint p1;
            // A missing index is ignored, and Dirty stays as it was.
            ArrayBag.TryRemove(index, out p1);
        }
    }
}
