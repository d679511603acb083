using System;
using System.Collections.Generic;
using Base.Files;
using Base.Drawing;

namespace Base.Images
{

	[System.Runtime.InteropServices.ComVisible(false)]
	public class ImageList : IDisposable
	{
		/// <summary>
		/// Keys are case sensitive; aliases map one id to another and are looked up one level only.
		/// </summary>
		private Dictionary<string, BitmapObject> _images = new Dictionary<string, BitmapObject>(512);
		private Dictionary<string, string> _imageAlias = new Dictionary<string, string>(24);
		public float ConsoleScaleX = 1.0f;
        public float ConsoleScaleY = 1.0f;
		private bool _IsFileCacheInUse;
		private FileCacheBase bitmapCache;


		public int Length { get { return _images.Count; } }

		/// <summary>
		/// The disk cache counts only when requested, the folder existed and the cache has not been
		/// closed.
		/// </summary>
		public bool IsFileCacheValid
		{ get { return _IsFileCacheInUse && bitmapCache != null; } }

		public float Scale
		{
			// Uses the larger axis so text scales to match the bigger stretch.
			get 
			{
				float scal = ConsoleScaleX;
				if (ConsoleScaleY > ConsoleScaleX) scal = ConsoleScaleY;
				return scal;
			}
		}

		public Dictionary<string,BitmapObject> Images
		{
			get { return this._images; }
		}

		
		public ImageList()
		{
		}

		public ImageList(bool useFileSystemCache, string cachePath, string key)
		{
			this._IsFileCacheInUse = useFileSystemCache;
			if (useFileSystemCache && System.IO.Directory.Exists(cachePath))
				bitmapCache = Platform.CreateBitmapCache(cachePath, key, "1.0");
			else
				_IsFileCacheInUse = false;
		}

		public void Dispose()
		{
			Clear(true);
		}

		/// <summary>
		/// Only the dispose path closes the disk cache; aliases are kept either way.
		/// </summary>
		public void Clear(bool dispose)
		{
			// Set the dispose argument to true to make sure the objects of BitmapObject class are disposed.
			if (dispose == true)
			{
				foreach (BitmapObject img in this._images.Values)
				{
					if (img != null)
					{
						img.Dispose();
					}
				}
				if (bitmapCache != null)
				{
					this._IsFileCacheInUse = false;
					bitmapCache.Close();
					bitmapCache = null;
				}
			}
			this._images.Clear();
		}

		public int ReleaseBitmaps()
		{
			int tot = 0;
			if (this.IsFileCacheValid)
			{
				foreach (string id in this._images.Keys)
				{
					if (this._images[id] != null)
					{
						tot += this._images[id].RemoveObject();
					}					
				}
			}
			return tot;
		}

		/// <summary>
		/// Matching keys are collected first because the dictionary cannot change during
		/// enumeration.
		/// </summary>
		public void ClearByPrefix(string prefix)
		{
			// Sure fire thisBs Microsoft professionals use to clear a keyed dictionary
			List<string> toDie = new List<string>();
			foreach (string id in _images.Keys)
			{
				if (id.StartsWith(prefix)) toDie.Add(id); 
			}
			foreach (string id in toDie)
			{
			    if (_images.ContainsKey(id))
				{
					if (_images[id] != null) _images[id].Dispose();
					_images[id] = null;
					_images.Remove(id); 
				}
			}
		}

		public bool ContainsKey(string key)
		{
			
			string id = key;
			if (this._imageAlias.ContainsKey(key))
			{
				id = this._imageAlias[key];
			}
			return this._images.ContainsKey(id); 
		}
		public Dictionary<int, object> GetImageObjectsDictionary(string[] data)
		{
			return GetImageObjectsDictionary(data, "");
		}

		/// <summary>
		/// Result keys follow input positions; empty ids map to null. With a prefix, the prefixed
		/// image wins and the plain id is the fallback.
		/// </summary>
		public Dictionary<int, object> GetImageObjectsDictionary(string[] data, string systemPrefix)
		{
			Dictionary<int, object> results= new Dictionary<int, object>();
			int ti = 0;
			foreach (string id in data)
			{
				if (string.IsNullOrEmpty(id))
					results.Add(ti, null);
				else if (string.IsNullOrEmpty(systemPrefix))
					results.Add(ti, this.GetCachedImage(id)); 
				else
				{
					BitmapObject bmp = this.GetCachedImage(systemPrefix + id);
					if (bmp != null)
						results.Add(ti, bmp);
					else
						results.Add(ti, this.GetCachedImage(id)); 
				}
				ti ++;
			}
			return results; 
		}

		public System.Collections.ArrayList GetImagesListByPrefix(string keyPrefix)
		{
			Dictionary<int, object> bitmaps = this.GetImagesDictionaryObjectsByPrefix(keyPrefix);
			System.Collections.ArrayList keys = new System.Collections.ArrayList();
			foreach (int kk in bitmaps.Keys)
			{
				BitmapObject bmp = (BitmapObject)bitmaps[kk];
				if (bmp == null) continue;
				// Width is padded to four digits, so 75 becomes "0075".
				keys.Add(bmp.Key + ":" + string.Format("{0:0000}", bmp.Width));
			}				  
			return keys; 
		}

		public Dictionary<int, object> GetImagesDictionaryObjectsByPrefix(string prefix)
		{
			Dictionary<int, object> results = new Dictionary<int, object>();
			int ti = 0;
			foreach (string id in _images.Keys)
			{
				// The index counts every key, so positions have gaps where the prefix does not
				// match.
				if (id.StartsWith(prefix))
					results.Add(ti, this.GetCachedImage(id)); 
				ti ++;
			}
			return results;
		}

		public BitmapObject GetImageObject(string key, int subkey, char variant)
		{
			// For keys of 12 or more characters the variant is inserted: first 9 chars, variant,
			// ".", next 3 chars, "." and subkey. Variant 'A' or a miss uses key.subkey.
			if (variant != 'A' && key.Length >= 12)
			{
				BitmapObject img = this.GetCachedImage(key.Substring(0,9) + variant.ToString() + "." + key.Substring(9,3) + "." + subkey.ToString());
				if (img != null)
					return img;
			}
			return GetImageObject(key + "." + subkey.ToString());
		}

		public BitmapObject GetImageObject(string key, int subkey)
		{
			return GetImageObject(key + "." + subkey.ToString());
		} 

		public bool IsValidLastWriteTimeUtc(string key, DateTime compareFile)
		{
			if (IsFileCacheValid)
			{
				DateTime cacheFile  = this.bitmapCache.GetLastWriteTimeUTC(key); 
				// A cache entry is valid when not older than the compared time, comparing by
				// ticks.
				return (cacheFile.Ticks >= compareFile.Ticks);
			}
			return false;
		}

		public void ClearAllDiskEntries(string contains)
		{
			if (this.IsFileCacheValid)
				this.bitmapCache.ClearAll(contains);
		}

		public bool IsFileAvailable(string key)
		{
			return (IsFileCacheValid && this.bitmapCache.IsFileAvailable(key));
		}

		public BitmapObject GetImageObject(string key)
		{
			return this.GetCachedImage(key);
		}
		public BitmapObject GetFullCloneImage(string key)
		{
			return GetFullCloneImageObject(key);
		}
		public BitmapObject GetFullCloneImageObject(string key)
		{
			BitmapObject bmp = GetImageObject(key);
			if (bmp != null)
				return bmp.Clone();
			return null; // could be missing image
		}
		public BitmapObject GetFullCloneImageObject(string key, bool scaled)
		{
			BitmapObject bmp = this.GetCachedImage(key);
			if (bmp != null)
			{
				return ImageTools.FullCloneBitmap(bmp.GetBitmap(), "", ConsoleScaleX, ConsoleScaleY);
			}
			return null; // could be missing image
		}

		public void CopyImageWithEdit(string[] keys, string text, string brush, string font, int emSize, float posX, float posY)
		{
			BitmapObject bmp0 = this.GetFullCloneImageObject(keys[0], true);
			if (bmp0 != null)
			{
				bmp0.DrawString(text, brush, font, (int)(emSize * this.Scale), posX * this.ConsoleScaleX, posY * this.ConsoleScaleY);
				this.SetImage(bmp0, keys[1]);
			}
		}

		public void ClearImageAndCache() // clears all fs/memory cached items
		{
			if (this._images.Keys.Count > 0)
			{
				// Ids are copied first because ClearImageAndCache removes entries while looping.
				string[] ids = new string[this._images.Keys.Count];
				this._images.Keys.CopyTo(ids, 0);
				foreach(string key in ids) ClearImageAndCache(key);
			}
			if (IsFileCacheValid)
				this.bitmapCache.ClearAll("");
		}
		public void ClearImageAndCache(string id) // id does not contain any wildcards
		{
			// Ids with "*" are ignored completely.
			if (!id.Contains("*")) // no wildcard is supplied
			{
				this.ClearImage(id);
				if (this.IsFileCacheValid 
				    && this.bitmapCache.IsImageAvailable(id)) // just clear filecache!
					this.bitmapCache.AddOrUpdate(id, null, TimeSpan.FromMinutes(1.0), true);
			}
		}

		public void ClearImage(string id)
		{
			if (this._imageAlias.ContainsKey(id)) this._imageAlias.Remove(id);
			if (this._images.ContainsKey(id)) 
			{ // dispose is still to cleaunup fileStreams. bitmaps are in filesystem
				if (this._images[id] != null) this._images[id].Dispose();
				this._images[id] = null;
				this._images.Remove(id);
			}
		}

		public bool IsImageCacheUsed()
		{
			return this.IsFileCacheValid ;
		}

		public bool IsImageAliasInUse(string id, int subkey)
		{
			return this.IsFileCacheValid && this._imageAlias.ContainsKey(id + "." + subkey);
		}

		public bool IsImageInCache(string id)
		{
			if (IsFileCacheValid)
			{
				if (this._imageAlias.ContainsKey(id)) 
				{
					id = this._imageAlias[id];
				}
				return this.bitmapCache.IsImageAvailable(id);
			}
			return false;
		}

		public void SetImageAlias(string id, string newid)
		{
			if (this._imageAlias.ContainsKey(id)) this._imageAlias[id] = newid; else this._imageAlias.Add(id, newid);
		}

		public void SetImage(string id)
		{
			// just used to touch and keep files in the cache
			this.SetImage(null, id, true);
		}
		
		public void SetImageFromStream(System.IO.Stream input, string id)
		{
			if (input != null)
				this.SetImage(ImageTools.GetBitmapObject(input), id, true);
		}

		public void SetImage(BitmapObject imageObject, string id)
		{
			// clearAndNoMemoryCache == true then just clears cache and does no memonory caching(or cache is not used anyway)
			this.SetImage(imageObject, id, true);
		}
		
		/// <summary>
		/// Any existing entry is disposed before the new one is added.
		/// </summary>
		public void SetImage(BitmapObject image, string id, bool clearAndNoMemoryCache)
		{
			// clearAndNoMemoryCache == true then just clears cache and does no memonory caching(or cache is not used anyway)
			this.RemoveImage(id);
			this.AddCachedImage(id, image, clearAndNoMemoryCache);
		} 

		//
		// special consideration given to preprocessed images for pasting etc
		//
		public BitmapObject SetImage(BitmapObject image, string id, string filepath, ref bool success, bool useAlias)
		{
			return this.SetImage(image, id, filepath, ref success, useAlias, 0, new Base.Drawing.RectangleF());
		}

		public BitmapObject SetImage(BitmapObject image, string id, string filepath, ref bool success, bool useAlias, float rot, RectangleF extents)
		{
			success = true;
			if (image == null)
				return null;
			try
			{
				// With an alias, the image is stored under its own Key and the id passed in
				// becomes an alias to it.
				if (useAlias)
				{
					// alias allow id to retrieve download-cached versions (if they still exist)
					this.SetImageAlias(id, image.Key);
					id = image.Key;
				}
				if (!this._images.ContainsKey(id))
				{ // potential to do work is high
					// An image already on disk with no rotation is stored as is; otherwise it is
					// cloned with rotation and extents, and the clone is returned.
					if (this.IsFileCacheValid 
						&& bitmapCache.IsImageAvailable(id)
						&& Tools.IsZero(rot))
					{
						// always just add (memory efficiency)
						this.AddCachedImage(id, image, false);
					}
					else
					{ // apply filters
						BitmapObject newBmp = ImageTools.FullCloneBitmap(image, filepath, rot, extents);
						// copy 
						AddCachedImage(id, newBmp, false);
						return newBmp;
					}
				}
			}
			catch
			{
				success = false;
			}
			return image;
		}

		public BitmapObject GetCachedImage(string key)
		{
			// allow aliasing
			if (this._imageAlias.ContainsKey(key))
			{
				key = this._imageAlias[key];
			}

			//persists see "AddCachedImage"
			if (this._images.ContainsKey(key))
			{
				if (this.IsFileCacheValid)
				{
					// With a disk cache, memory entries may be size-only placeholders, so
					// non-drawable ones load from disk; a miss gives null.
					if (this._images[key].IsDrawable()) 
						return this._images[key];
					else
					{
						BitmapObject bmp = null;
						bitmapCache.TryGet(key, out bmp);
						return bmp;
					}
				}
				else
				{
					// this is an undefined standalone image not in cache - must have been loaded from file
					return this._images[key];
				}
			}
			return null;
		}

		protected void AddCachedImage(string id, BitmapObject image, bool clearAndNoMemoryCache)
		{
			if (this.IsFileCacheValid)
			{
				// A null image or clear request writes to disk and keeps an empty placeholder in
				// memory; force only applies to a real image.
				if (clearAndNoMemoryCache || image == null)
				{
					this.bitmapCache.AddOrUpdate(id, image, TimeSpan.MinValue, clearAndNoMemoryCache && image != null);
					if (image == null) image = new BitmapObject();
					image.RemoveObject();
					this.RemoveImage(id);
					this._images.Add(id, image);
				}
				else
				{
					//Added to maintain cache integriaty - not this is not neccessary - inherent in the program
					//for item 1.plt, the filter ops : _applyFilters got item 2.plt and called setimage - new id
					//- so the ops are run twice (if you..) so the reverse op will result in a null - so cache this 
					// briefly after use (!) 
					bitmapCache.AddOrUpdate(id, image, TimeSpan.FromMilliseconds(30000.0));
					BitmapObject img = new BitmapObject(image.Width, image.Height, 0);
					img.Key = id;
					this.RemoveImage(id);
					this._images.Add(id, img);
				}
			}
			else
			{
				// With no disk cache the image itself, even null, is stored in memory.
				if (image != null) image.InCache = true;
				this.RemoveImage(id);
				this._images.Add(id, image);
			}
		}

		protected void RemoveImage(string id)
		{
			if (this._images.ContainsKey(id)) 
			{ // dispose deletes file persistance - cache rebelling against efficiency across multiple files
				if (this._images[id] != null) this._images[id].Dispose();
				this._images[id] = null;
				this._images.Remove(id);
			}
		}
	}
}
