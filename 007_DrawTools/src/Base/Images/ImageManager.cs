/*
 * Keeps named ImageList collections, starting with one called "base", and pushes one pair of
 * console scale factors to every list so they stay in step. Lookups without a key go to the
 * default list, ReleaseBitmaps sums the counts reported by each list, and Dispose clears every
 * list with disposal before emptying the dictionary.
 */
using System;
using System.Collections.Generic;
using Base;
using Base.Drawing;
using Base.Images;


namespace Base.Images
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ImageManager : IDisposable
	{
		protected Dictionary<string, ImageList> imageLists = new Dictionary<string, ImageList>();
				
		private const string defaultlist = "base";

		public float ConsoleScaleX = 1;
		public float ConsoleScaleY = 1;

		public ImageManager(string cachePath)
		{
			AddList(defaultlist, cachePath);
		}

		public virtual void Dispose()
		{
			foreach (string id in this.imageLists.Keys)
			{
				// Set the argument of the Clear method to true to dispose of all image objects
				this.imageLists[id].Clear(true);
			}
			this.imageLists.Clear();
		}

		public virtual void AddList(string key)
		{
			AddList(key, "");
		}

		public virtual bool ContainsList(string key)
		{
			if (this.imageLists.ContainsKey(key))
				return true;
			return false;
		}

		/// <summary>
		/// An existing key is left untouched. The cachePath argument is not passed on, so the new
		/// list is created without a file cache, and the current scale is re-applied so the new
		/// list gets it.
		/// </summary>
		public virtual void AddList(string key, string cachePath)
		{
			if (this.imageLists.ContainsKey(key))
				return;
			this.imageLists.Add(key, new ImageList());
			this.SetScale(this.ConsoleScaleX, this.ConsoleScaleY);
		}

		public virtual ImageList Items()
		{
			return this.Items(defaultlist);
		}

		public virtual ImageList Items(string listKey)
		{
			// Lookup tries the key as stored by AddList first, then its lowercase form.
			ImageList list;
			if (this.imageLists.TryGetValue(listKey, out list))
				return list;
			return this.imageLists[listKey.ToLower()];
		} 

		public int ReleaseBitmaps()
		{
			int tot = 0;
			foreach (string id in this.imageLists.Keys)
			{
				ImageList list = this.imageLists[id];
				tot += list.ReleaseBitmaps();
			}
			return tot;
		}

		public void SetScale(float x, float y)
		{
			ConsoleScaleX = x;
			ConsoleScaleY = y;
			foreach (string id in this.imageLists.Keys)
			{
				ImageList list = this.imageLists[id];
				list.ConsoleScaleX = x;
				list.ConsoleScaleY = y;
			}
		}
	}
}
