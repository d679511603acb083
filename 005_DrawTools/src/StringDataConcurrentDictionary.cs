/*
 * Wraps a thread-safe string-to-string dictionary with a Dirty flag, enumeration over values and
 * array snapshots. Add and Clear are the only members that change Dirty. Add sets it even when
 * TryAdd keeps an existing key's value, and Clear resets it. AddOrUpdate, the indexer setter and
 * RemoveAt leave Dirty alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using System.Collections;

namespace DrawTools
{
    /// <summary>
    /// C# wrapper for a concurrent dictionary
    /// </summary>
    [SerializableAttribute()]
    public class StringDataConcurrentDictionary : IDisposable, IEnumerable
    {
        private ConcurrentDictionary<string, string> ArrayBag = new ConcurrentDictionary<string, string>();
        private bool _isDirty = false;

        public void Dispose()
        {
            // clear the dictionary
            Clear(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Dispose();
            }
        }

        public bool Dirty
        {
            get
            {
                return _isDirty;
            }
        }

        /// <summary>
        /// Enumerates the values, not the keys or pairs.
        /// </summary>
        public IEnumerator GetEnumerator()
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

        public string this[string index]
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

        public IEnumerable<String> Items
        {
            get
            {
                foreach (string r in ArrayBag.Values)
                    yield return r;
            }
        }

        public bool IsKeySelected(string key)
        {
            foreach (string k in ToArray())
            {
                if (k == key)
                    return true; 
            }

            return false;
        }

        public bool ContainsValue(string data)
        {
            return ArrayBag.Values.Contains(data);
        }

        public bool ContainsKey(string key)
        {
            return ArrayBag.Keys.Contains(key);
        }

        public void CopyTo(string[] array, int index)
        {
            ArrayBag.Values.CopyTo(array, index);
        }

        /// <summary>
        /// An empty dictionary gives three empty strings rather than an empty array, so callers see
        /// a length of 3. Otherwise the values are copied in the dictionary's enumeration order.
        /// </summary>
        public string[] ToArray()
        {
            if (Count == 0)
                return new string[] { "", "", "" };

            var retVal = new string[ArrayBag.Values.Count];
            ArrayBag.Values.CopyTo(retVal, 0);
            return retVal;
        }

        public string[] ToKeysArray()
        {
            // Follows the same empty rule as ToArray, but copies the keys.
            if (Count == 0)
                return new string[] { "", "", "" };

            var retVal = new string[ArrayBag.Keys.Count];
            ArrayBag.Keys.CopyTo(retVal, 0);
            return retVal;
        }

        /// <summary>
        /// Returns an empty string for a missing key, so a stored empty value and an absent key
        /// look the same to callers.
        /// </summary>
        public string GetItem(string index)
        {
            string retVal = "";
            if (ArrayBag.Keys.Contains(index))
            {
                ArrayBag.TryGetValue(index, out retVal);
                return retVal;
            }
            return retVal;
        }

        public void Add(string ix, string item)
        {
            // If the key already exists, TryAdd keeps its old value and no error is raised.
            ArrayBag.TryAdd(ix,item);
            _isDirty = true;
        }

        public bool Clear()
        {
            return Clear(false);
        }

        public bool Clear(bool destroy)
        {
            bool retVal = ArrayBag.Count > 0;
            ArrayBag.Clear();
            _isDirty = false;
            return retVal;
        }

        public void AddOrUpdate(string index, string obj)
        {
            // Inserts obj, or overwrites the existing value with it; the lambda ignores the old
            // value.
            ArrayBag.AddOrUpdate(index, obj, (k,v) =>  v = obj);
        }

        public void RemoveAt(string index)
        {
            string obj;
            // A missing key is ignored.
            ArrayBag.TryRemove(index, out obj);
        }

        public void Remove(string data)
        {
        }



    }
}
