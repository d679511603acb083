using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace DrawTools
{
    /// <summary>
    /// Holds selected text values under long keys in a ConcurrentDictionary. Only the map itself is
    /// thread-safe; nextid and the dirty flag are updated without locking.
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ToolSelectedConcurrentDictionary : IDisposable, IEnumerable
    {
        /// <summary>
        /// ArrayBag A bag containing the selected values.
        /// </summary>
        /// 
        private ConcurrentDictionary<long, string> ArrayBag = new ConcurrentDictionary<long, string>();
        /// <summary>
        /// The next key used by Add(string). Add(long, string) moves it past the largest explicit
        /// key, so a later automatic Add uses an unused key.
        /// </summary>
        private long nextid = 0;
        /// <summary>
        /// Set by Add and reset by Clear. AddOrUpdate and the removes leave it unchanged.
        /// </summary>
        private bool _isDirty = false;


        /// <summary>
        /// Constructor
        /// </summary>
        public ToolSelectedConcurrentDictionary()
            : base()
        {
        }

        public void Dispose()
        {
            Clear(true);
        }

        /// <summary>
        /// Calls the public Dispose, which clears the map. Nothing else is released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Dispose();
            }
        }

        public bool Dirty
        {
            get { return _isDirty; }
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return ArrayBag.Values.GetEnumerator();
        }

        public int Count
        {
            get
            {
                return ArrayBag.Count;
            }
        }

        /// <summary>
        /// Support for the [] operator. 
        /// </summary>
        /// <param name="index">class index.</param>
        /// <returns>Value at index.</returns>
        public string this[long index]
        {   // Support for the [] operator. 
            get
            {
                return GetItem(index);
            }
            set
            {
                AddOrUpdate(index, value);
            }
        }

        /// <summary>
        /// IEnumerable
        /// </summary>
        public IEnumerable<string> Items
        {
            get
            {
                foreach (string item in this.ArrayBag.Values)
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Compares against every value, not the keys. When the map is empty, ToArray gives three
        /// empty strings, so an empty key matches.
        /// </summary>
        public bool IsKeySelected(string key)
        {
            string[] parts = ToArray();
            if(parts != null)
            {
                foreach(string part in parts)
                {
                    if(part == key)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool ContainsValue(string data)
        {
            return ArrayBag.Values.Contains(data);
        }

        public bool ContainsKey(long key)
        {
            return ArrayBag.Keys.Contains(key);
        }

        public void CopyTo(string[] array, int index)
        {
            ArrayBag.Values.CopyTo(array, index);
        }

        public string[] ToArray()
        {
            // An empty map returns three empty strings rather than an empty array. Callers
            // therefore always see at least three entries.
            if (this.Count == 0)
            {
                return new string[] { "", "", "" };
            }
            try
            {
                string[] list = new string[this.ArrayBag.Values.Count];
                if (this.Count != 0)
                {
                    ArrayBag.Values.CopyTo(list, 0);
                }
                return list;
            }
            catch
            {
            }
            // null is returned only if the copy threw, for example when the map grew between
            // sizing the array and copying into it.
            return null;
        }

        public long[] ToKeysArray()
        {
            if (this.Count == 0)
            {
                // Empty gives three zero keys, the same shape ToArray uses.
                return new long[] { 0, 0, 0 };
            }
            long[] list = new long[this.ArrayBag.Keys.Count];
            ArrayBag.Keys.CopyTo(list, 0);
            return list;
        }

        /// <summary>
        /// Returns the value at index, an indexer substitute
        /// </summary>
        /// <param name="index">Index</param>
        /// <returns></returns>
        public string GetItem(long index)
        {
            string data = "";
            // A missing key returns an empty string, never null.
            if (ArrayBag.Keys.Contains(index))
            {
                ArrayBag.TryGetValue(index, out data);
                return data;
            }
            return data;
        }

        /// <summary>
        /// Adds a value into the list.
        /// </summary>
        /// <param name="item">The item to add</param>
        public void Add(string item)
        {
            Add(nextid++, item);
        }

        /// <summary>
        /// Adds a value into the list.
        /// </summary>
        /// <param name="ix"></param>
        /// <param name="item">The item to add</param>
        public void Add(long ix, string item)
        {
            // A duplicate key keeps the old value but still sets Dirty.
            ArrayBag.TryAdd(ix, item);
            _isDirty = true;
            if (ix >= nextid)
            {
                nextid = ix + 1;
            }
        }

        /// <summary>
        /// Removes all values
        /// </summary>
        public bool Clear()
        {
            return Clear(false);
        }

        /// <summary>
        /// Removes all values
        /// </summary>
        /// <param name="destroy"></param>
        public bool Clear(bool destroy)
        {
            bool cleared = ArrayBag.Count > 0;
            ArrayBag.Clear();
            _isDirty = false;
            return cleared;
        }

        public void AddOrUpdate(long index, string obj)
        {
            // The update delegate ignores the existing value and always stores obj.
            ArrayBag.AddOrUpdate(index, obj, (k, v) => v = obj);
        }
        /// <summary>
        /// Removes the value at the given index
        /// </summary>
        /// <param name="index">Index class index</param>
        public void RemoveAt(long index)
        {
            string result;
            ArrayBag.TryRemove(index, out result);
        }

        /// <summary>
        /// Removes only the first pair found with that value. The order of the scan is not defined,
        /// so with duplicate values which key is removed is arbitrary.
        /// </summary>
        public void Remove(string data)
        {
            foreach (KeyValuePair<long, string> pair in ArrayBag)
            {
                if (pair.Value == data)
                {
                    string result;
                    ArrayBag.TryRemove(pair.Key, out result);
                    break;
                }
            }
        }
    }
}
