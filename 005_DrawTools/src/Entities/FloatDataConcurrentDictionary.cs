/*
 * Wraps a ConcurrentDictionary of string keys to float values with a small extra API: an indexer
 * that reads through GetItem and writes through AddOrUpdate, value searches, array copies and a
 * Dirty flag. The literal key "null" is never stored in the dictionary. Reads and writes of that
 * key go to a separate default value field, so it is not counted, enumerated or copied. Missing
 * keys read as 0 rather than throwing.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace DrawTools.Entities
{
    public class FloatDataConcurrentDictionary : IDisposable, IEnumerable
    {
        /// <summary>
        /// Set by Add and cleared by Clear; AddOrUpdate, the indexer setter and the remove methods
        /// leave it unchanged.
        /// </summary>
        bool _isDirty;
        ConcurrentDictionary<string, float> ArrayBag = new ConcurrentDictionary<string, float>();
        string _defaultKey = "null";

        /// <summary>
        /// Value for the default key; it starts at 0 and Clear does not reset it.
        /// </summary>
        float _defaultValue;

        public FloatDataConcurrentDictionary(string defKey)
        {
            _defaultKey = "null";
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

        public bool Dirty
        {
            get { return _isDirty; }
        }

        /// <summary>
        /// Enumerates values only, not keys, with no ordering guarantee.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return this.ArrayBag.Values.GetEnumerator();
        }

        public int Count
        {
            get { return this.ArrayBag.Count; }
        }

        public float this[string index]
        {
            get { return GetItem(index); }
            set { AddOrUpdate(index, value); }
        }
        public IEnumerable<float> Items
        {
            get
            {
                foreach (float op in ArrayBag.Values)
                {
                    yield return op;
                }
            }
        }

        /// <summary>
        /// Checks whether the container contains a value.
        /// </summary>
        /// <param name="data">A value.</param>
        /// <returns>true if the value is contained else false.</returns>
        public bool ContainsValue(float data)
        {
            return this.ArrayBag.Values.Contains(data);
        }
        public bool ContainsKey(string key)
        {
            return this.ArrayBag.Keys.Contains(key);
        }

        /// <summary>
        /// Copies the contained objects to an array. The values are copied without any guarantee of order.
        /// </summary>
        /// <param name="array">An array to copy to.</param>
        /// <param name="index">The starting array index.</param>
        public void CopyTo(float[] array, int index)
        {
            this.ArrayBag.Values.CopyTo(array, index);
        }
        /// <summary>
        /// Copies the contained objects to a new array. The values are copied without any guarantee of order.
        /// </summary>
        public float[] ToArray()
        {
            // An empty container yields a three-element array of zeros rather than an empty one; a
            // non-empty one yields exactly Count values, which may be fewer than three.
            if (this.Count == 0)
                return new float[3] { 0, 0, 0 };

            float[] arr = new float[this.ArrayBag.Values.Count];
            this.ArrayBag.Values.CopyTo(arr, 0);
            return arr;
        }
        public string[] ToKeysArray()
        {

            // Same empty case as ToArray, filled with NO_DATA markers instead of zeros.
            if (this.Count == 0)
                return new string[3] { File_MCD.MC_Constants.NO_DATA, File_MCD.MC_Constants.NO_DATA, File_MCD.MC_Constants.NO_DATA };

            string[] arr = new string[this.ArrayBag.Keys.Count];
            this.ArrayBag.Keys.CopyTo(arr, 0);
            return arr;
        }

        public float GetItem(string index)
        {
            if (index == _defaultKey)
            { return _defaultValue; }

            // A key that is absent, or removed by another thread between the two checks, falls
            // through to 0, so a stored 0 and a missing key read the same.
            if (ArrayBag.Keys.Contains(index))
            {
                float itm = 0;
                if (ArrayBag.TryGetValue(index, out itm))
                {
                    return itm;
                }
            }
            return 0;
        }

        public void Add(string ix, float item)
        {
            // TryAdd leaves an existing key's value unchanged; Dirty is set whether or not the
            // pair was added.
            ArrayBag.TryAdd(ix, item);
            _isDirty = true;
        }

        public bool Clear()
        {
            return Clear(false);
        }

        public bool Clear(bool destroy)
        {
            // Returns true only when there was something to remove; the default-key value is kept.
            bool res = (ArrayBag.Count > 0);
            ArrayBag.Clear();
            _isDirty = false;
            return res;
        }

        public void AddOrUpdate(string index, float obj)
        {
            if (index == _defaultKey)
            {
                _defaultValue = obj;
                return;
            }

            // The update delegate returns obj, so an existing key is overwritten: setting "a" to 2
            // and then 5 leaves 5.
            ArrayBag.AddOrUpdate(index, obj, (k, v) => v = obj);
        }
        public void RemoveAt(string index)
        {
            float item;
            // A missing key is ignored.
            ArrayBag.TryRemove(index, out item);
        }
        public void Remove(float data)
        {
            // Removes only the first pair found with an exactly equal value; with duplicate
            // values, which key goes depends on the dictionary's unordered enumeration.
            foreach (KeyValuePair<string, float> pair in ArrayBag)
            {
                if (pair.Value == data)
                {
                    float item;
                    ArrayBag.TryRemove(pair.Key, out item);
                    break;
                }
            }
        }
    }
}
