/*
 * Value-type float point with exact value equality; IsEmpty is true only at (0, 0).
 */
namespace Base.Drawing
{
	/// <summary>
	/// Platform independent float point, the counterpart of System.Drawing.PointF.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public struct PointF
	{
		public static readonly PointF Empty = new PointF();

		public float X { get; set; }
		public float Y { get; set; }

		public PointF(float x, float y)
		{
			X = x;
			Y = y;
		}

		public void Copy(float x, float y)
		{
			X = x;
			Y = y;
		}

		/// <summary>
		/// Compares exactly against zero, so a tiny value such as 1e-7 is not empty.
		/// </summary>
		public bool IsEmpty { get { return X == 0f && Y == 0f; } }

		/// <summary>
		/// Exact float comparison: points differing by rounding are unequal, and a point holding
		/// NaN is never equal, even to itself.
		/// </summary>
		public static bool operator ==(PointF a, PointF b) { return a.X == b.X && a.Y == b.Y; }
		public static bool operator !=(PointF a, PointF b) { return !(a == b); }
		public override bool Equals(object obj) { return obj is PointF && (PointF)obj == this; }
		/// <summary>
		/// The two coordinate hashes are XORed, so (a, b) and (b, a) share a hash.
		/// </summary>
		public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode(); }
		public override string ToString() { return "{X=" + X + ", Y=" + Y + "}"; }
	}
}
