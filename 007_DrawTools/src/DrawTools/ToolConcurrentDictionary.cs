/*
 * Wraps a ConcurrentDictionary of Tool objects keyed by integer, adding a dirty flag and a lookup
 * that falls back to the entry stored under key 4 when a key is absent. Reset keeps every key but
 * nulls its value, so Count and CountActive can differ.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace DrawTools
{
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ToolConcurrentDictionary : IDisposable, IEnumerable
    {
        private ConcurrentDictionary<int, Tool> ArrayBag = new ConcurrentDictionary<int, Tool>();
        /// <summary>
        /// Only Add sets this; Clear and Reset clear it, while AddOrUpdate, the indexer setter and
        /// RemoveAt leave it unchanged.
        /// </summary>
        private bool _isDirty;

        public ToolConcurrentDictionary()
        {
        }

        //===============================================
        public void Dispose()
        {
            this.Clear(true);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Dispose();
            }
        }
        public bool Dirty { get { return _isDirty; } }

        public IEnumerator GetEnumerator()
        {
            return this.ArrayBag.Values.GetEnumerator();
        }
        public int Count { get { return this.ArrayBag.Count; } }

        /// <summary>
        /// Counts only non-null values; right after Reset it is 0 while Count still includes every
        /// key.
        /// </summary>
        public int CountActive { get { int count = 0; foreach (Tool item in this.ArrayBag.Values) { if (item != null) count ++; } return count;} }


        public Tool this[int key]
        {
            get
            {
                return GetTool(key);
            }
            set
            {
                AddOrUpdate(key, value);
            }
        }

        public IEnumerable<Tool> Items
        {
            get
            {
                foreach (var value in ArrayBag.Values)
                {
                    yield return value;
                }
            }
        }



        public void CopyTo(Tool[] array, int index)
        {
            ArrayBag.Values.CopyTo(array, index);
        }

        public Tool[] ToArray()
        {
            if (Count == 0)
            {
                // An empty dictionary yields a one-element array holding null, not an empty array.
                return new Tool[1];
            }
            Tool[] result = new Tool[ArrayBag.Values.Count];
            ArrayBag.Values.CopyTo(result, 0);
            return result;
        }

        public Tool GetTool(int key)
        {
            Tool tool = null;
            // A missing key, or one removed between these two checks, falls through to the key 4
            // entry; null is returned only if that entry is absent too, or if the value found is
            // itself null.
            if (ArrayBag.Keys.Contains(key))
            {
                if(ArrayBag.TryGetValue(key, out tool))
                    return tool;
            }
            if (ArrayBag.TryGetValue(4, out tool))
                return tool;
            return null;
        }

        public void Add(int key, Tool item)
        {
            // TryAdd leaves an existing key's value unchanged, yet the dirty flag is still set.
            ArrayBag.TryAdd(key, item);
            this._isDirty = true;
        }

        public bool Clear()
        {
            return Clear(false);
        }
        public bool Clear(bool destroy)
        {
            bool returnValue = (this.ArrayBag.Count > 0);
            this.ArrayBag.Clear();
            this._isDirty = false;
            return returnValue;
        }
        public void Reset()
        {
            // Each existing key stays present with a null value.
            foreach (int key in ArrayBag.Keys)
            {
                this.AddOrUpdate(key, null);
            }
            this._isDirty = false;
        }

        public void AddOrUpdate(int key, Tool obj)
        {
            // New and existing keys alike end up holding obj.
            ArrayBag.AddOrUpdate(key, obj, (k, v) => v = obj);
        }

        public void RemoveAt(int key)
        {
            Tool temp;
            ArrayBag.TryRemove(key, out temp);
        }



    }
}
