/*
 * Stores float values under string keys in a thread-safe dictionary, with one configurable key
 * whose value is kept in a separate field rather than in the dictionary. The indexer routes reads
 * to GetItem and writes to AddOrUpdate, and both check that key first. So its value is never
 * counted, enumerated, copied or removed with the other entries.
 */
namespace DrawTools.Entities
{
    using System;
    using System.Collections;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;

    [System.Runtime.InteropServices.ComVisible(false)]
    public class FloatDataConcurrentDictionary : IDisposable, IEnumerable
    {
        private readonly ConcurrentDictionary<string, float>  ArrayBag = new ConcurrentDictionary<string, float>();
        /// <summary>
        /// Becomes true after any Add call and false after Clear. AddOrUpdate and the removal
        /// methods leave it unchanged.
        /// </summary>
        private    bool _isDirty;
        /// <summary>
        /// Reads and writes of this key use _defaultValue and never touch ArrayBag.
        /// </summary>
        private    string _defaultKey = "null";
        private float _defaultValue;
        public FloatDataConcurrentDictionary(string defKey)

        {
            _defaultKey = defKey;
        }

         public void Dispose()
         {
              Clear(true);
         }
         protected virtual void Dispose(bool disposing)
         {
              if (disposing)
              {
                      Dispose();
              }
         }

        public bool Dirty => _isDirty;

        public IEnumerator GetEnumerator()
        {
            return ArrayBag.Values.GetEnumerator();
        }

        public     int Count => ArrayBag.Count;

        public float this[string index]
        {
            get { return GetItem(index); }
            set { AddOrUpdate(index, value); }
        }

        public IEnumerable<float> Items
        {
            get
            {
                foreach (var k in ArrayBag.Values)
                {
                    yield return k;
                }
            }
        }


        public bool ContainsValue(float data) => ArrayBag.Values.Contains(data);

        public bool ContainsKey(string key)
        {
            return ArrayBag.Keys.Contains(key);
        }


        public void CopyTo(float[] array, int index)
        {
            ArrayBag.Values.CopyTo(array, index);
        }

        public float[] ToArray()
        {
            // An empty collection yields three zeros rather than an empty array, so callers never
            // see a zero-length result.
            if (Count == 0) return new float[3];
            var recs = new float[ArrayBag.Values.Count];
            ArrayBag.Values.CopyTo(recs, 0);
            return recs;
        }

        public string[] ToKeysArray()
        {
            // Like ToArray, an empty collection gives a fixed three-element array instead of an
            // empty one.
            if (Count == 0) return new string[] {"", "", ""};
            var recs = new string[ArrayBag.Keys.Count];
            ArrayBag.Keys.CopyTo(recs, 0);
            return recs;
        }

        public float GetItem(string index)
        {
            // A key that is missing, or that is removed between the Contains check and
            // TryGetValue, falls through to 0. For example, GetItem("x") on an empty bag returns
            // 0.
            if (index == _defaultKey) return _defaultValue;
            if (ArrayBag.Keys.Contains(index))
            {
                float fv = 0;
                if (ArrayBag.TryGetValue(index, out fv)) return fv;
            }
            return 0;
        }


        public void Add(string ix, float item)
        {
            // TryAdd leaves an existing key's value unchanged, yet Dirty is still set.
            ArrayBag.TryAdd(ix, item);
            _isDirty = true;
        }

        public bool Clear()
        {
            return Clear(false);
        }

        public bool Clear(bool destroy)
        {
            // Returns whether any entries existed before clearing. The separately stored default
            // value survives the clear.
            var any = ArrayBag.Count > 0;
            ArrayBag.Clear();
            _isDirty = false;
            return any;
        }

        public void AddOrUpdate(string index, float obj)
        {
            if (index == _defaultKey)
            {
                _defaultValue = (float) obj;
                return;
            }
            // Inserts obj for a new key, or replaces the current value with obj for an existing
            // one.
            ArrayBag.AddOrUpdate(index, obj, (k, v) => v = obj);
        }

       

        public void RemoveAt(string index)
        {
            float r;
            ArrayBag.TryRemove(index, out r);
        }

        public void Remove(float data)
        {
            // Only the first entry found with an equal value is removed. A default pair with a
            // null Key means no match was found.
            var match = ArrayBag.FirstOrDefault(p => p.Value.Equals(data));
            float r;
            if (match.Key != null) ArrayBag.TryRemove(match.Key, out r);
        }
    }
}
