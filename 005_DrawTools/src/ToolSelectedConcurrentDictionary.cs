using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace DrawTools
{

    /// <summary>
    /// A dictionary of selected text items keyed by long, safe to use across threads. Keys come
    /// from an internal counter or are given by the caller.
    /// </summary>
    [Serializable]
    public class ToolSelectedConcurrentDictionary: IDisposable, IEnumerable
    {
        ConcurrentDictionary<long,string> ArrayBag = new ConcurrentDictionary<long,string>();

        long nextid;
        bool _isDirty;

        public ToolSelectedConcurrentDictionary()
        {
        }

        public void Dispose()
        {
            // Clears the contents. The destroy flag has no effect in Clear.
            Clear(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                // free managed resources
                Dispose();
        }

        /// <summary>
        /// data saved has change since it was last read or created
        /// </summary>
        public bool Dirty
        {
            get { return _isDirty; }
        }

        /// <summary>
        /// Gets an enumerator for list of drawing objects.
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetEnumerator()
        {
            return ArrayBag.Values.GetEnumerator();
        }

        /// <summary>
        /// Returns the number of values in the list.
        /// </summary>
        public int Count
        {
            get
            {
                return ArrayBag.Count;
            }
        }

        /// <summary>
        /// Gets or sets the value at the specified index.
        /// </summary>
        public string this[long index]
        {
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
        /// Returns a list of all bags.
        /// </summary>
        public IEnumerable<string> Items
        {
            get
            {
                foreach (string element in ArrayBag.Values)
                {
                    yield return element;
                }
            }
        }


        public bool IsKeySelected(string key)
        {
            // Compares against the values, not the keys. When the store is empty it checks three
            // empty strings, so an empty key then matches.
            string [] keys = ToArray();
            if (keys != null)
                foreach (string select in keys)
                    if (select == key)
                        return true;

            return false;
        }

        public bool ContainsValue(string data)
        {
            return ArrayBag.Values.Contains(data);
        }

        /// <summary>
        /// Return true if the key is in the dictionary
        /// </summary>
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
            if (Count == 0)
                return new string[] { "", "", "" };

            try
            {
                string[] key = new string[ArrayBag.Values.Count];
                if (Count != 0)
                    ArrayBag.Values.CopyTo(key, 0);
                return key;
            }
            catch { }
            // Reached only if copying fails, for example when the count changes during the copy.
            return null;
        }

        public long[] ToKeysArray()
        {
            if (Count == 0)
                return new long[] { 0, 0, 0 };

            long[] key = new long[ArrayBag.Keys.Count];
            ArrayBag.Keys.CopyTo(key, 0);
            return key;
        }

        /// <summary>
        /// Returns the value at the specified index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public string GetItem(long index)
        {
            string drawing = "";

            // A missing key gives an empty string, not null.
            if (ArrayBag.Keys.Contains(index))
            {
                ArrayBag.TryGetValue(index, out drawing);
                return drawing;
            }
            return drawing;
        }
        /// <summary>
        /// store in the next available key index
        /// </summary>
        /// <param name="item"></param>
        public void Add(string item)
        {
            // Uses the counter and then increments it. Add(long, string) moves the counter past
            // any given key that is not below it, so the next automatic key is unused.
            Add(nextid++, item);
        }

        public void Add(long ix, string item)
        {
            {
                // TryAdd leaves an existing key unchanged, yet the store is still marked dirty.
                ArrayBag.TryAdd(ix, item);
            }
            _isDirty = true;
            if (ix >= nextid)
                nextid = ix + 1;
        }

        public bool Clear()
        {
            return Clear(false);
        }
        public bool Clear(bool destroy)
        {
            // The name is inverted: this is true when the store held items before clearing.
            bool wasempty = ArrayBag.Count > 0;
            {
                ArrayBag.Clear();
            }
            // Clearing resets the dirty flag, so an emptied store counts as unchanged.
            _isDirty = false;
            return wasempty;
        }

        public void AddOrUpdate(long index, string obj)
        {
            {
                ArrayBag.AddOrUpdate(index, obj, (k, v) =>  v = obj);
            }
        }

        public void RemoveAt(long index)
        {
            {
                string obj;
                ArrayBag.TryRemove(index, out obj);
            }
        }

        public void Remove(string data)
        {
            {
                foreach (KeyValuePair<long, string> pair in ArrayBag)
                {
                    if (pair.Value == data)
                    {
                        string obj;
                        ArrayBag.TryRemove(pair.Key, out obj);
                        // Removes only the first entry holding this value.
                        break;
                    }
                }
            }
        }
    }
}
