namespace Base.Drawing
{
	/// <summary>
	/// Platform independent float size, the counterpart of System.Drawing.SizeF.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public struct SizeF
	{
		public static readonly SizeF Empty = new SizeF();

		public float Width { get; set; }
		public float Height { get; set; }

		public SizeF(float width, float height)
		{
			Width = width;
			Height = height;
		}

		/// <summary>
		/// The size as a point, X the width and Y the height.
		/// </summary>
		public PointF ToPointF()
		{
			return new PointF(Width, Height);
		}

		public bool IsEmpty { get { return Width == 0f && Height == 0f; } }

		public static bool operator ==(SizeF a, SizeF b) { return a.Width == b.Width && a.Height == b.Height; }
		public static bool operator !=(SizeF a, SizeF b) { return !(a == b); }
		public override bool Equals(object obj) { return obj is SizeF && (SizeF)obj == this; }
		public override int GetHashCode() { return Width.GetHashCode() ^ Height.GetHashCode(); }
		public override string ToString() { return "{Width=" + Width + ", Height=" + Height + "}"; }
	}
}
