using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using Base.Images;

namespace Base.WindowsOnly
{
	/// <summary>
	/// BitmapObject over a System.Drawing.Bitmap. A pixel format of 0 means the platform's default
	/// (32 bits ARGB).
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class WinBitmapObject : BitmapObject
	{
		private Bitmap _bitmap;
		/// <summary>
		/// A bitmap read from a stream needs that stream for its whole life.
		/// </summary>
		private Stream _stream;

		public WinBitmapObject(int width, int height, int format)
			: base(width, height, format)
		{
			SetBitmap(format == 0 ? new Bitmap(width, height) : new Bitmap(width, height, (PixelFormat)format));
		}

		public WinBitmapObject(Base.Drawing.Size size, int format)
			: this(size.Width, size.Height, format)
		{
		}

		/// <summary>
		/// width and height are in hundredths of an inch (a page of the printer), resolution in
		/// dots per inch, the same for both directions; the bitmap holds that many dots.
		/// </summary>
		public WinBitmapObject(float width, float height, int resolution)
			: base(width, height, resolution)
		{
			SetBitmap(new Bitmap((int)(width * resolution / 100F), (int)(height * resolution / 100F)));
			if (resolution > 0)
				SetResolution(resolution, resolution);
		}

		/// <summary>
		/// format names a System.Drawing.Imaging.PixelFormat, for example "Format24bppRgb".
		/// </summary>
		public WinBitmapObject(int width, int height, string format)
			: this(width, height, (int)(PixelFormat)Enum.Parse(typeof(PixelFormat), format, true))
		{
		}

		/// <summary>
		/// Keeps a Bitmap as given; any other Image is copied into a new Bitmap.
		/// </summary>
		public WinBitmapObject(object bitmap)
			: base(bitmap)
		{
			SetBitmap(bitmap is Bitmap ? (Bitmap)bitmap : new Bitmap((Image)bitmap));
		}

		public WinBitmapObject(object bitmap, string keyIn)
			: this(bitmap)
		{
			this.Key = keyIn;
		}

		public WinBitmapObject(byte[] bitmapData)
			: this(new MemoryStream(bitmapData))
		{
		}

		public WinBitmapObject(Stream stream)
			: base(stream)
		{
			_stream = stream;
			SetBitmap(new Bitmap(stream));
		}

		/// <summary>
		/// The file is read into memory, so it is not held open.
		/// </summary>
		public WinBitmapObject(string fileName)
			: this(new MemoryStream(File.ReadAllBytes(fileName)))
		{
			this.Key = fileName;
		}

		private void SetBitmap(Bitmap bitmap)
		{
			// Mono's GDI+ gives new bitmaps 0 dpi, which SetResolution refuses; Windows gives them 96.
			if (bitmap.HorizontalResolution <= 0 || bitmap.VerticalResolution <= 0)
				bitmap.SetResolution(96f, 96f);
			_bitmap = bitmap;
			Width = bitmap.Width;
			Height = bitmap.Height;
			PixelFormat = (int)bitmap.PixelFormat;
			HorizontalResolution = bitmap.HorizontalResolution;
			VerticalResolution = bitmap.VerticalResolution;
		}

		public override object GetBitmap()
		{
			return _bitmap;
		}

		public override bool IsDrawable()
		{
			return _bitmap != null;
		}

		public override void Save(MemoryStream stream)
		{
			_bitmap.Save(stream, ImageFormat.Png);
		}

		/// <summary>
		/// type is the file extension: jpg, png, bmp, gif or tif; any other is saved as png.
		/// </summary>
		public override void Save(string path, string type)
		{
			_bitmap.Save(path, GetImageFormat(type));
		}

		private static ImageFormat GetImageFormat(string type)
		{
			switch ((type ?? "").TrimStart('.').ToLower())
			{
				case "jpg":
				case "jpeg":
					return ImageFormat.Jpeg;
				case "bmp":
					return ImageFormat.Bmp;
				case "gif":
					return ImageFormat.Gif;
				case "tif":
				case "tiff":
					return ImageFormat.Tiff;
				default:
					return ImageFormat.Png;
			}
		}

		public override void Dispose()
		{
			RemoveObject();
		}

		/// <summary>
		/// Releases the pixels but keeps the size, so the object stays a placeholder.
		/// </summary>
		public override int RemoveObject()
		{
			if (_bitmap == null)
				return 0;
			_bitmap.Dispose();
			_bitmap = null;
			if (_stream != null)
				_stream.Dispose();
			_stream = null;
			return 1;
		}

		public override void MakeTransparent()
		{
			_bitmap.MakeTransparent();
		}

		public override BitmapObject Clone()
		{
			if (_bitmap == null)
				return null;
			WinBitmapObject clone = new WinBitmapObject(new Bitmap(_bitmap), Key);
			clone.Rotated = Rotated;
			return clone;
		}

		public override void Clone(object bitmapin, string filepath)
		{
			Clone(bitmapin, filepath, 0f, new Base.Drawing.RectangleF());
		}

		/// <summary>
		/// Draws the source into this bitmap: stretched to fit when there is no rotation, turned
		/// by rot degrees about the centre otherwise. filepath becomes the Key.
		/// </summary>
		public override void Clone(object bitmapin, string filepath, float rot, Base.Drawing.RectangleF extents)
		{
			Image source = bitmapin is BitmapObject ? (Image)((BitmapObject)bitmapin).GetBitmap() : (Image)bitmapin;
			using (Graphics g = Graphics.FromImage(_bitmap))
			{
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				g.Clear(Color.Transparent);
				if (Tools.IsZero(rot))
					g.DrawImage(source, new Rectangle(0, 0, Width, Height), 0, 0, source.Width, source.Height, System.Drawing.GraphicsUnit.Pixel);
				else
				{
					g.TranslateTransform(Width / 2f, Height / 2f);
					g.RotateTransform(rot);
					g.DrawImage(source, -source.Width / 2f, -source.Height / 2f, source.Width, source.Height);
					Rotated = true;
				}
			}
			if (!string.IsNullOrEmpty(filepath))
				Key = filepath;
		}

		/// <summary>
		/// degrees is 90, 180 or 270 (any other turns nothing); flip mirrors left to right.
		/// </summary>
		public override void RotateFlip(int degrees, bool flip)
		{
			int turn = ((degrees % 360) + 360) % 360 / 90;
			RotateFlip((Base.RotateFlipType)(turn + (flip ? 4 : 0)));
		}

		public override void RotateFlip(Base.RotateFlipType type)
		{
			_bitmap.RotateFlip((System.Drawing.RotateFlipType)(int)type);
			Width = _bitmap.Width;
			Height = _bitmap.Height;
		}

		public override void SetResolution(float hz, float ve)
		{
			_bitmap.SetResolution(hz, ve);
			HorizontalResolution = hz;
			VerticalResolution = ve;
		}

		/// <summary>
		/// brush names the colour (for example "Black"), font the family; emSize is in points.
		/// </summary>
		public override void DrawString(string text, string brush, string font, int emSize, float posX, float posY)
		{
			using (Graphics g = Graphics.FromImage(_bitmap))
			using (Font f = new Font(font, emSize))
			using (SolidBrush b = new SolidBrush(Color.FromName(brush)))
			{
				g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
				g.DrawString(text, f, b, posX, posY);
			}
		}

		public override object GetThumbnailImage(int width, int height)
		{
			return _bitmap.GetThumbnailImage(width, height, null, IntPtr.Zero);
		}
	}
}
