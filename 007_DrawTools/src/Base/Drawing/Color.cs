namespace Base.Drawing
{
	/// <summary>
	/// Platform independent ARGB colour, the counterpart of System.Drawing.Color. Two colours are
	/// equal when their ARGB values are.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public struct Color
	{
		private readonly int argb;

		private Color(int argb)
		{
			this.argb = argb;
		}

		public byte A { get { return (byte)((argb >> 24) & 0xFF); } }
		public byte R { get { return (byte)((argb >> 16) & 0xFF); } }
		public byte G { get { return (byte)((argb >> 8) & 0xFF); } }
		public byte B { get { return (byte)(argb & 0xFF); } }

		public int ToArgb()
		{
			return argb;
		}

		public static Color FromArgb(int argb)
		{
			return new Color(argb);
		}

		public static Color FromArgb(int red, int green, int blue)
		{
			return FromArgb(255, red, green, blue);
		}

		public static Color FromArgb(int alpha, int red, int green, int blue)
		{
			return new Color(((alpha & 0xFF) << 24) | ((red & 0xFF) << 16) | ((green & 0xFF) << 8) | (blue & 0xFF));
		}

		/// <summary>
		/// A Win32 colour (COLORREF) holds red in the low byte, then green, then blue, and no
		/// alpha; the result is opaque.
		/// </summary>
		public static Color FromWin32(int win32Color)
		{
			return FromArgb(255, win32Color & 0xFF, (win32Color >> 8) & 0xFF, (win32Color >> 16) & 0xFF);
		}

		public static Color Transparent { get { return FromArgb(0x00FFFFFF); } }
		public static Color Black { get { return FromArgb(unchecked((int)0xFF000000)); } }
		public static Color White { get { return FromArgb(unchecked((int)0xFFFFFFFF)); } }
		public static Color Red { get { return FromArgb(unchecked((int)0xFFFF0000)); } }
		public static Color Blue { get { return FromArgb(unchecked((int)0xFF0000FF)); } }
		public static Color Navy { get { return FromArgb(unchecked((int)0xFF000080)); } }
		public static Color Gray { get { return FromArgb(unchecked((int)0xFF808080)); } }
		public static Color LightBlue { get { return FromArgb(unchecked((int)0xFFADD8E6)); } }
		public static Color Aquamarine { get { return FromArgb(unchecked((int)0xFF7FFFD4)); } }
		public static Color SteelBlue { get { return FromArgb(unchecked((int)0xFF4682B4)); } }

		/// <summary>
		/// True when the colour's brightness (0.299 R + 0.587 G + 0.114 B) is below half, so light
		/// marks show better on it than dark ones.
		/// </summary>
		public bool IsDark()
		{
			return (R * 299 + G * 587 + B * 114) / 1000 < 128;
		}

		public static bool operator ==(Color a, Color b) { return a.argb == b.argb; }
		public static bool operator !=(Color a, Color b) { return a.argb != b.argb; }
		public override bool Equals(object obj) { return obj is Color && ((Color)obj).argb == argb; }
		public override int GetHashCode() { return argb; }
		public override string ToString() { return "Color [A=" + A + ", R=" + R + ", G=" + G + ", B=" + B + "]"; }
	}
}
