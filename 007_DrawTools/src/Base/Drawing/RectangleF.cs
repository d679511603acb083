/*
 * A mutable float rectangle kept as X, Y, Width and Height. The edges, Location and Size are
 * worked out from those four values on every read. Contains, IntersectsWith and the equality
 * members read the same values, and Inflate and Offset change the rectangle in place.
 */
namespace Base.Drawing
{
	/// <summary>
	/// Platform independent float rectangle, the counterpart of System.Drawing.RectangleF.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public struct RectangleF
	{
		public static readonly RectangleF Empty = new RectangleF();

		public float X { get; set; }
		public float Y { get; set; }
		public float Width { get; set; }
		public float Height { get; set; }

		public RectangleF(float x, float y, float width, float height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		public RectangleF(PointF location, SizeF size) : this(location.X, location.Y, size.Width, size.Height)
		{
		}

		/// <summary>
		/// Width and height are differences, so left 5 and right 2 give Width -3, which IsEmpty
		/// reports as empty.
		/// </summary>
		public static RectangleF FromLTRB(float left, float top, float right, float bottom)
		{
			return new RectangleF(left, top, right - left, bottom - top);
		}

		public float Left { get { return X; } }
		public float Top { get { return Y; } }
		public float Right { get { return X + Width; } }
		public float Bottom { get { return Y + Height; } }

		public PointF Location
		{
			get { return new PointF(X, Y); }
			set { X = value.X; Y = value.Y; }
		}

		public SizeF Size
		{
			get { return new SizeF(Width, Height); }
			set { Width = value.Width; Height = value.Height; }
		}

		public bool IsEmpty { get { return Width <= 0 || Height <= 0; } }

		/// <summary>
		/// The test is half-open: for (0,0,10,5) the point (9.5,4) is inside, but (10,0) is not,
		/// because the right and bottom edges are excluded.
		/// </summary>
		public bool Contains(float x, float y)
		{
			return X <= x && x < X + Width && Y <= y && y < Y + Height;
		}

		public bool Contains(PointF pt)
		{
			return Contains(pt.X, pt.Y);
		}

		/// <summary>
		/// Edges may coincide here, so a rectangle contains an equal copy of itself.
		/// </summary>
		public bool Contains(RectangleF rect)
		{
			return X <= rect.X && rect.X + rect.Width <= X + Width && Y <= rect.Y && rect.Y + rect.Height <= Y + Height;
		}

		/// <summary>
		/// The comparisons are strict: (0,0,10,10) and (10,0,5,5) only touch, 10 &lt; 10 fails, and
		/// they do not intersect.
		/// </summary>
		public bool IntersectsWith(RectangleF rect)
		{
			return rect.X < X + Width && X < rect.X + rect.Width && rect.Y < Y + Height && Y < rect.Y + rect.Height;
		}

		/// <summary>
		/// The rectangle grows on every side: Inflate(2,1) on (5,5,10,10) gives (3,4,14,12).
		/// </summary>
		public void Inflate(float x, float y)
		{
			X -= x;
			Y -= y;
			Width += 2 * x;
			Height += 2 * y;
		}

		public void Offset(float x, float y)
		{
			X += x;
			Y += y;
		}

		public static bool operator ==(RectangleF a, RectangleF b) { return a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height; }
		public static bool operator !=(RectangleF a, RectangleF b) { return !(a == b); }
		public override bool Equals(object obj) { return obj is RectangleF && (RectangleF)obj == this; }
		public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode() ^ Width.GetHashCode() ^ Height.GetHashCode(); }
		public override string ToString() { return "{X=" + X + ",Y=" + Y + ",Width=" + Width + ",Height=" + Height + "}"; }
	}
}
