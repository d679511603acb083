/*
 * An integer width and height pair with value equality and a hash that shifts Height into the
 * upper bits.
 */
namespace Base.Drawing
{
	/// <summary>
	/// Platform independent integer size, the counterpart of System.Drawing.Size.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public struct Size
	{
		public static readonly Size Empty = new Size();

		public int Width { get; set; }
		public int Height { get; set; }

		public Size(int width, int height)
		{
			Width = width;
			Height = height;
		}

		public void Copy(int width, int height)
		{
			Width = width;
			Height = height;
		}

		/// <summary>
		/// Both values must be zero, unlike RectangleF.IsEmpty, so (0,5) is not empty.
		/// </summary>
		public bool IsEmpty { get { return Width == 0 && Height == 0; } }

		public static bool operator ==(Size a, Size b) { return a.Width == b.Width && a.Height == b.Height; }
		public static bool operator !=(Size a, Size b) { return !(a == b); }
		public override bool Equals(object obj) { return obj is Size && (Size)obj == this; }
		/// <summary>
		/// For (3,1) the hash is 3 ^ (1 &lt;&lt; 16) = 65539.
		/// </summary>
		public override int GetHashCode() { return Width ^ (Height << 16); }
		public override string ToString() { return "{Width=" + Width + ", Height=" + Height + "}"; }
	}
}
