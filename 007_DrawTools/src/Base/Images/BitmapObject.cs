/*
 * Describes a bitmap by its size, pixel format and cache key, and declares the image operations as
 * virtual members. In this class those operations do nothing, report not drawable and return null
 * or 0, so a derived class holds the actual pixels. The constructors that take a source object,
 * stream, byte array or file name keep only the key where one is given and set the format to 0.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Base.Images
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class BitmapObject : IDisposable
	{
		private int _width;
		private int _height;
		/// <summary>
		/// Kept as an int; 0 is what the object, stream, byte array and file name constructors set.
		/// </summary>
		private int _format;
		public string Key;
		public bool Rotated;
		public bool InCache;
        
		public int Width
		{
			get { return _width; }
			set { _width = value; }
		}
		public int Height
		{
			get { return _height ; }
			set { _height = value ; }
		}
		public int PixelFormat
		{
			get { return _format ; }
			set { _format = value ; }
		}
		/// <summary>
		/// Builds a new Size from the stored width and height on each read, so changing the
		/// returned value does not affect this object.
		/// </summary>
		public Base.Drawing.Size Size 
		{
			get { return new Base.Drawing.Size(_width, _height);}
		}
		public float HorizontalResolution { get; set; }
		public float VerticalResolution { get; set; }

		public BitmapObject()
		{
        }

		public BitmapObject(object bitmap)
		{
			_format = 0;
		}

		public BitmapObject(object bitmap, string keyIn)
		{
			_format = 0;
			this.Key = keyIn;
		}
				
		public BitmapObject(string fileName)
		{
			this.Key = fileName;
			_format = 0;
		}

		public BitmapObject(Stream stream)
		{
			_format = 0;
		}

		public BitmapObject(byte[] bitmapData)
		{
			_format = 0;
		}
		
		public BitmapObject(Base.Drawing.Size size, int format)
		{
			_width = size.Width;
			_height = size.Height;
			_format = format;
		}
		
		public BitmapObject(int width, int height, int format)
		{
			_width = width;
			_height = height;
			_format = format;
		}

		/// <summary>
		/// This overload stores nothing, so width, height and format stay 0.
		/// </summary>
		public BitmapObject(float width, float height, int resolution)
		{
		}

		/// <summary>
		/// The format string is not stored; the pixel format stays 0.
		/// </summary>
		public BitmapObject(int width, int height, string format)
		{
			_width = width;
			_height = height;
		}

		public virtual void Save(MemoryStream stream)
		{
		}
		
		public virtual bool IsDrawable()
		{
			return false;
		}
		
		public virtual void Save(string path, string type)
		{
		}

		public virtual void Dispose()
		{
		}

		public virtual int RemoveObject()
		{
			return 0;
		}

		public virtual void MakeTransparent()
		{
		}

		public virtual BitmapObject Clone()
		{
			return null;
		}

		public virtual void Clone(object bitmapin, string filepath)
		{
		}

		public virtual void Clone(object bitmapin, string filepath, float rot, Base.Drawing.RectangleF extents)
		{
		}

		public virtual void RotateFlip(int degrees, bool flip)
		{
		}

		public virtual void RotateFlip(RotateFlipType type)
		{
		}

		public virtual void SetResolution(float hz, float ve)
		{
		}
		
		public virtual void DrawString(string text, string brush, string font, int emSize, float posX, float posY)
		{
		}

		public virtual object GetBitmap()
		{
			return null;
		}

		public virtual object GetThumbnailImage(int width, int height)
		{
			return null;
		}
	}
}
