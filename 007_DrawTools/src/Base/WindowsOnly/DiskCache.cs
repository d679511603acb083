using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Base.WindowsOnly
{
	/// <summary>
	/// Files and images kept in a folder. An image is stored as a png under its key made safe
	/// for a file name; other files keep the relative name they were written under.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class DiskCache
	{
		public readonly string basePath;
		public readonly string version;

		private DiskCache(string basePath, string version)
		{
			this.basePath = basePath;
			this.version = version;
		}

		/// <summary>
		/// The cache folder is path\cacheName (path itself for an empty name); it is created when
		/// missing.
		/// </summary>
		public static DiskCache CreateCache(string path, string cacheName, string version)
		{
			string folder = string.IsNullOrEmpty(cacheName) ? path : Path.Combine(path, cacheName);
			Directory.CreateDirectory(folder);
			return new DiskCache(folder, version);
		}

		public string SanitizeKey(string key)
		{
			foreach (char c in Path.GetInvalidFileNameChars())
				key = key.Replace(c, '_');
			return key;
		}

		public string GetFullPath(string name)
		{
			return Path.Combine(basePath, name);
		}

		private string GetImagePath(string key)
		{
			return GetFullPath(SanitizeKey(key));
		}

		public bool IsFileAvailable(string key)
		{
			return File.Exists(GetFullPath(key));
		}

		public bool IsImageAvailable(string key)
		{
			return File.Exists(GetImagePath(key));
		}

		/// <summary>
		/// A missing image reads as written at DateTime.MinValue.
		/// </summary>
		public DateTime GetLastWriteTimeUTC(string key)
		{
			string file = GetImagePath(key);
			return File.Exists(file) ? File.GetLastWriteTimeUtc(file) : DateTime.MinValue;
		}

		/// <summary>
		/// A null bitmap removes the entry. An existing entry is replaced only with force. The
		/// entry stays on disk until it is removed or cleared, whatever duration is asked for.
		/// </summary>
		public void AddOrUpdate(string key, Bitmap bmp, TimeSpan duration, bool force)
		{
			string file = GetImagePath(key);
			if (bmp == null)
			{
				if (File.Exists(file))
					File.Delete(file);
				return;
			}
			if (force || !File.Exists(file))
				bmp.Save(file, ImageFormat.Png);
		}

		/// <summary>
		/// The image is read into memory, so the file is not held open.
		/// </summary>
		public bool TryGet(string key, out Bitmap bmp)
		{
			bmp = null;
			string file = GetImagePath(key);
			if (!File.Exists(file))
				return false;
			using (MemoryStream stream = new MemoryStream(File.ReadAllBytes(file)))
			using (Image image = Image.FromStream(stream))
				bmp = new Bitmap(image);
			return true;
		}

		/// <summary>
		/// Deletes every file whose name contains the text; an empty text deletes them all.
		/// </summary>
		public void ClearAll(string contains)
		{
			foreach (string file in Directory.GetFiles(basePath))
			{
				if (string.IsNullOrEmpty(contains) || Path.GetFileName(file).Contains(contains))
					File.Delete(file);
			}
		}
	}
}
