/*
 * Provides two Windows-specific FileCacheBase implementations backed by a DiskCache: WinFileCache
 * writes raw streams into the cache folder, and WinBitmapCache stores and reads System.Drawing
 * bitmaps exposed as BitmapObject. Each static factory passes the result of DiskCache.CreateCache
 * to the object constructor, and every operation then forwards to that disk cache or to files
 * under its paths. Close drops the disk cache reference and closes the in-memory LRU cache, so it
 * must be the last call made on an instance.
 */
using System;
using System.IO;
using System.Drawing;
using System.Runtime.InteropServices;
using Base.Files;
using Base.Images;

namespace Base.WindowsOnly
{
    [ComVisible(false)]
    public class WinFileCache : FileCacheBase
    {
        DiskCache diskCache;
        LRUCache<string, object> memCache;

        /// <summary>
        /// Parameterless constructor.
        /// </summary>
        public WinFileCache()
        {
            this.diskCache = null;
            this.memCache = null;
        }
        /// <summary>
        /// Takes an untyped argument so the factory can pass whatever DiskCache.CreateCache
        /// returns; anything that is not a DiskCache, including null, leaves both fields null.
        /// </summary>
        public WinFileCache(object diskCache)
        {
            if (diskCache is DiskCache)
            {
                this.diskCache = (DiskCache)diskCache;
                this.memCache = new LRUCache<string, object>(10);
            }
        }
        public static FileCacheBase CreateFileCache(string path, string cacheName, string version)
        {
            return new WinFileCache(DiskCache.CreateCache(path, cacheName, version));
        }

        public override void Close()
        {
            this.diskCache = null;

            if (this.memCache != null)
            {
                this.memCache.Close();
            }
        }
        
        /// <summary>
        /// Writes the stream to basePath/folderFile only when that file does not exist yet and the
        /// stream is non-null, so an existing cached file is never overwritten.
        /// </summary>
        public override void SetFileFromStream(Stream str, string folderFile)
        {
            if (!File.Exists(Path.Combine(this.diskCache.basePath, folderFile)) && str != null)
            {
                using (BufferedStream bs = new BufferedStream(File.OpenWrite(Path.Combine(this.diskCache.basePath, folderFile))))
                {
                    CopyStream(str, bs);
                    bs.Close();
                }

                // The caller's stream is closed only on this write path; when the write is
                // skipped, the stream stays open and remains the caller's to close.
                str.Close();
            }
        }

        public override bool IsFileAvailable(string key)
        {
            return this.diskCache.IsFileAvailable(key);
        }
    }

    [ComVisible(false)]
    public class WinBitmapCache : FileCacheBase
    {
        DiskCache diskCache;
        LRUCache<string, System.Drawing.Bitmap> memCache;

        /// <summary>
        /// Parameterless constructor.
        /// </summary>
        public WinBitmapCache()
        {
            this.diskCache = null;
            this.memCache = null;
        }
        public WinBitmapCache(object diskCache)
        {
            if (diskCache is DiskCache)
            {
                this.diskCache = (DiskCache)diskCache;
                this.memCache = new LRUCache<string, System.Drawing.Bitmap>(10);
            }
        }
        public static FileCacheBase CreateBitmapCache(string path, string cacheName, string version)
        {
            return new WinBitmapCache(DiskCache.CreateCache(path, cacheName, version));
        }

        public override void Close()
        {
            this.diskCache = null;

            if (this.memCache != null)
            {
                this.memCache.Close();
            }
        }
        public override void ClearAll(string contains)
        {
            this.diskCache.ClearAll(contains);
        }
        public override DateTime GetLastWriteTimeUTC(string key)
        {
            return this.diskCache.GetLastWriteTimeUTC(key);
        }
        /// <summary>
        /// A null bitmap is forwarded to the disk cache as null; otherwise the wrapper is unwrapped
        /// to its System.Drawing.Bitmap first.
        /// </summary>
        public override void AddOrUpdate(string key, BitmapObject bmp, TimeSpan duration, bool force)
        {
            if (bmp == null)
            {
                this.diskCache.AddOrUpdate(key, null, duration, force);
            }
            else
            {
                this.diskCache.AddOrUpdate(key, (System.Drawing.Bitmap)bmp.GetBitmap(), duration, force);
            }
        }
        public override void AddOrUpdate(string key, BitmapObject bmp, TimeSpan duration)
        {
            AddOrUpdate(key, bmp, duration, false);
        }
        public override bool IsImageAvailable(string key)
        {
            return this.diskCache.IsImageAvailable(key);
        }
        /// <summary>
        /// Returns the disk cache's result unchanged, while the out value is wrapped by ImageTools
        /// together with the key only when a bitmap came back, and is null otherwise.
        /// </summary>
        public override bool TryGet(string key, out BitmapObject bmpObject)
        {
            System.Drawing.Bitmap bmpInternal = null;
            
            bool image = this.diskCache.TryGet(key, out bmpInternal);
            if (bmpInternal == null)
            {
                bmpObject = null;
            }
            else
            {
                bmpObject = ImageTools.GetBitmapObject(bmpInternal, key);
            }
            
            return image;
        }

        public override bool IsFileAvailable(string key)
        {
            // Unlike WinFileCache, this checks file existence directly at the sanitized key's full
            // path instead of asking the disk cache.
            return File.Exists(this.diskCache.GetFullPath(this.diskCache.SanitizeKey(key)));
        }
    }
}
