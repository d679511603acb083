/*
 * Maps point numbers to integer values in a concurrent dictionary and reads a missing number as 0.
 * The indexer reads through GetPointValue and writes through AddOrUpdate, while Add inserts only
 * new keys. Dirty becomes true on Add and false on Clear; other writes leave it unchanged.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace DrawTools
{
	#region class PointNoConcurrentDictionary

	/// <summary>
	/// A container class mapping point numbers to values.
	/// </summary>
	[System.Serializable()]
	[ComVisible(false)]
	public class PointNoConcurrentDictionary: IDisposable, IEnumerable
	{
		private bool _isDirty = false;

		private ConcurrentDictionary<uint, int> ArrayBag = new ConcurrentDictionary<uint, int>();

#region singleton framework

		public PointNoConcurrentDictionary()
		{
		}

        public void Dispose()
		{
			this.Clear(true);
		}

		protected virtual void Dispose(bool disposing)
		{
			if(disposing)
			{
				this.Dispose();
			}
		}

		public bool Dirty { get { return _isDirty; } }

		/// <summary>
		/// Enumerates the stored values, not the point numbers; Keys yields those.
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

		public IEnumerable<uint> Keys
		{
            get
            {
                foreach (var item in ArrayBag.Keys)
                {
                    yield return item;
                }
            }
		}
    
        public int this[uint ptno]
        {
            get
            {
                // Get from hash table
                return this.GetPointValue(ptno);
            }
            set
            {
                //change the value;
                AddOrUpdate(ptno, value);
            }
        }

        public int GetPointValue(uint ptno)
        {
            int x = 0;
			
			if (ArrayBag.Keys.Contains(ptno))
			{
				ArrayBag.TryGetValue(ptno, out x);
				return x;
			}

			return x;

		}

		public void CopyKeysTo(uint[] array, int index)
		{
			ArrayBag.Keys.CopyTo(array, index);
		}

		public bool ContainsKey (uint ptno)
		{
			foreach (uint key in ArrayBag.Keys)
			{
				if (key == ptno)
				{
					return true;
				}
			}
			return false;
		}

		public void Add(uint item)
		{
			Add(item, 0);
		}

		/// <summary>
		/// TryAdd keeps the existing value when the point number is already present, yet Dirty is
		/// still set.
		/// </summary>
		public void Add(uint item, int data)
		{
			ArrayBag.TryAdd(item, data);
			_isDirty = true;
		}

		public bool Clear()
		{
			return Clear(false);
		}

		/// <summary>
		/// The destroy flag has no effect; returns whether anything was stored.
		/// </summary>
		public bool Clear(bool destroy)
		{
			bool rVal = ArrayBag.Count > 0;
			ArrayBag.Clear();
			_isDirty = false;
			return rVal;
		}
         
		public void AddOrUpdate(uint index, int obj)
		{
			// Adds obj for a new key and replaces the old value with obj for an existing key.
			ArrayBag.AddOrUpdate(index, obj, (k, v) => v = obj);
        }

        /// <summary>
        /// Removing an absent point number does nothing.
        /// </summary>
        public void Remove(uint index)
        {
	        int temp = 0;
	        ArrayBag.TryRemove(index, out temp);
        }

#endregion
	}

	#endregion
}
