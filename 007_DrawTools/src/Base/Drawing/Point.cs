/*
 * Value-type integer point with value equality. Copy and Offset change it in place, which affects
 * only the copy being called on.
 */
namespace Base.Drawing
{
	/// <summary>
	/// Platform independent integer point, the counterpart of System.Drawing.Point.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public struct Point
	{
		/// <summary>
		/// Equal to (0, 0), the same point IsEmpty reports as empty.
		/// </summary>
		public static readonly Point Empty = new Point();

		public int X { get; set; }
		public int Y { get; set; }

		public Point(int x, int y)
		{
			X = x;
			Y = y;
		}

		/// <summary>
		/// Any point at the origin counts as empty, including one built as new Point(0, 0).
		/// </summary>
		public bool IsEmpty { get { return X == 0 && Y == 0; } }

		public void Copy(int x, int y)
		{
			X = x;
			Y = y;
		}

		/// <summary>
		/// Because this is a struct, calling Offset on a copy, such as a Location read from a
		/// Rectangle, leaves the original unchanged.
		/// </summary>
		public void Offset(int dx, int dy)
		{
			X += dx;
			Y += dy;
		}

		public static bool operator ==(Point a, Point b) { return a.X == b.X && a.Y == b.Y; }
		public static bool operator !=(Point a, Point b) { return !(a == b); }
		public override bool Equals(object obj) { return obj is Point && (Point)obj == this; }
		/// <summary>
		/// Y is shifted up 16 bits before the XOR. (0, 1) hashes to 65536, while (1, 0) hashes to
		/// 1.
		/// </summary>
		public override int GetHashCode() { return X ^ (Y << 16); }
		public override string ToString() { return "{X=" + X + ",Y=" + Y + "}"; }
	}
}
