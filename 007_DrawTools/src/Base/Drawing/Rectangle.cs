/*
 * Value-type integer rectangle held as corner and size. Right and Bottom are derived from them,
 * and the containment tests treat those edges as outside. Inflate and Offset change it in place.
 */
namespace Base.Drawing
{
	/// <summary>
	/// Platform independent integer rectangle, the counterpart of System.Drawing.Rectangle.
	/// Right and Bottom lie just outside the rectangle, as in System.Drawing.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public struct Rectangle
	{
		public static readonly Rectangle Empty = new Rectangle();

		public int X { get; set; }
		public int Y { get; set; }
		public int Width { get; set; }
		public int Height { get; set; }

		public Rectangle(int x, int y, int width, int height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		public Rectangle(Point location, Size size) : this(location.X, location.Y, size.Width, size.Height)
		{
		}

		public static Rectangle FromLTRB(int left, int top, int right, int bottom)
		{
			// left 2, top 3, right 10, bottom 8 gives width 8 and height 5. If right is less than
			// left, the width comes out negative.
			return new Rectangle(left, top, right - left, bottom - top);
		}

		/// <summary>
		/// The rectangle with each value cut to a whole number.
		/// </summary>
		public static Rectangle Truncate(RectangleF rect)
		{
			// Casting to int cuts toward zero, so 2.7 becomes 2 and -1.5 becomes -1; the far edge
			// may move by up to one unit.
			return new Rectangle((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
		}

		public int Left { get { return X; } }
		public int Top { get { return Y; } }
		public int Right { get { return X + Width; } }
		public int Bottom { get { return Y + Height; } }

		public Point Location
		{
			get { return new Point(X, Y); }
			set { X = value.X; Y = value.Y; }
		}

		public Size Size
		{
			get { return new Size(Width, Height); }
			set { Width = value.Width; Height = value.Height; }
		}

		/// <summary>
		/// Only all four values at zero count as empty; a zero-size rectangle at (5, 5) does not.
		/// </summary>
		public bool IsEmpty { get { return X == 0 && Y == 0 && Width == 0 && Height == 0; } }

		public bool Contains(int x, int y)
		{
			// The right and bottom edges are exclusive. With X 0 and Width 10, x = 9 is inside and
			// x = 10 is outside.
			return X <= x && x < X + Width && Y <= y && y < Y + Height;
		}

		public bool Contains(Point pt)
		{
			return Contains(pt.X, pt.Y);
		}

		public bool Contains(Rectangle rect)
		{
			// The inner rectangle may touch or share every edge and still count as contained.
			return X <= rect.X && rect.X + rect.Width <= X + Width && Y <= rect.Y && rect.Y + rect.Height <= Y + Height;
		}

		public bool IntersectsWith(Rectangle rect)
		{
			// The test is strict, so two rectangles that only share an edge do not intersect.
			return rect.X < X + Width && X < rect.X + rect.Width && rect.Y < Y + Height && Y < rect.Y + rect.Height;
		}

		public void Inflate(int width, int height)
		{
			// Each side moves out by the amount given. (5, 5, 10, 10) inflated by (2, 1) becomes
			// (3, 4, 14, 12). Negative amounts shrink it.
			X -= width;
			Y -= height;
			Width += 2 * width;
			Height += 2 * height;
		}

		public void Offset(int x, int y)
		{
			X += x;
			Y += y;
		}

		public static bool operator ==(Rectangle a, Rectangle b) { return a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height; }
		public static bool operator !=(Rectangle a, Rectangle b) { return !(a == b); }
		public override bool Equals(object obj) { return obj is Rectangle && (Rectangle)obj == this; }
		/// <summary>
		/// Y, Width and Height are rotated by different bit counts before the XOR, so swapping two
		/// values usually changes the hash.
		/// </summary>
		public override int GetHashCode() { return X ^ ((Y << 13) | (Y >> 19)) ^ ((Width << 26) | (Width >> 6)) ^ ((Height << 7) | (Height >> 25)); }
		public override string ToString() { return "{X=" + X + ",Y=" + Y + ",Width=" + Width + ",Height=" + Height + "}"; }
	}
}
