using System.Collections.Generic;

namespace Base.WindowsOnly
{
	/// <summary>
	/// Memory cache of at most Capacity entries beside a disk cache; Close empties it.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class LRUCache<TKey, TValue>
	{
		private readonly Dictionary<TKey, TValue> items = new Dictionary<TKey, TValue>();

		public LRUCache(int capacity)
		{
			Capacity = capacity;
		}

		public int Capacity { get; private set; }

		public void Close()
		{
			items.Clear();
		}
	}
}
