/*
 * Provides the default file-cache base whose image members do nothing and report nothing
 * available, while TryGet still returns true with a null bitmap. It also supplies a file timestamp
 * lookup and a stream copy helper.
 */
using System;
using System.IO;
using System.Drawing.Imaging;
using Base;
using Base.Drawing;
using Base.Images;

namespace Base.Files
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class FileCacheBase
	{
		//nothing here - device must implement this
		public FileCacheBase() {}
		public FileCacheBase(object diskCache) {}
		public virtual void Close() {}
		public virtual void ClearAll(string contains) {}
		public virtual void AddOrUpdate(string key, BitmapObject bmp, TimeSpan duration) {}
		public virtual void AddOrUpdate(string key, BitmapObject bmp, TimeSpan duration, bool force) {}
		public virtual void SetFileFromStream(Stream str, string folder) {}
		public virtual bool IsFileAvailable(string key) {return false;}
		public virtual bool IsImageAvailable(string key) {return false;}
		public virtual bool TryGet(string key, out BitmapObject bmp)
		{
			bmp = null;
			return true;
		}

		public virtual DateTime GetLastWriteTimeUTC(string key) 
		{
			// A missing file yields the current UTC time, so ImageList.IsValidLastWriteTimeUtc
			// treats it as at least as new as any earlier file time.
			if (File.Exists(key))
				return File.GetLastWriteTimeUtc(key);
			else
				return DateTime.UtcNow;
		}

		
		/// <summary>
		/// Copy data from one stream to another
		/// </summary>
		public static void CopyStream(Stream input, BufferedStream output)
		{
			byte[] buffer = new byte[32768];
			int count;
			// Reads in 32 KB chunks until Read returns 0 at end of stream; the output is not
			// flushed here.
			while ((count = input.Read(buffer, 0, buffer.Length))>0)
			{
				output.Write(buffer, 0, count);
			}
        }

	}
}
