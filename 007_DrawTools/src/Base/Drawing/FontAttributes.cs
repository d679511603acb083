using System;

namespace Base.Drawing
{
	/// <summary>
	/// Platform independent description of a font: family, size, style and unit. FontManager
	/// builds the platform font from it.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class FontAttributes
	{
		public string FontFamilyName { get; set; }
		public float Size { get; set; }
		public FontStyle Style { get; set; }
		public GraphicsUnit GraphicsUnit { get; set; }
		/// <summary>
		/// Horizontal alignment of the text drawn in this font.
		/// </summary>
		public TextAlign TextAlign { get; set; }

		public bool Bold { get { return (Style & FontStyle.Bold) == FontStyle.Bold; } }
		public bool Italic { get { return (Style & FontStyle.Italic) == FontStyle.Italic; } }
		public bool Underline { get { return (Style & FontStyle.Underline) == FontStyle.Underline; } }
		public bool Strikeout { get { return (Style & FontStyle.Strikeout) == FontStyle.Strikeout; } }

		public FontAttributes(string familyName, float size, FontStyle style)
			: this(familyName, size, style, GraphicsUnit.Point)
		{
		}

		public FontAttributes(string familyName, float size, GraphicsUnit units)
			: this(familyName, size, FontStyle.Regular, units)
		{
		}

		public FontAttributes(string familyName, float size, FontStyle style, GraphicsUnit units)
		{
			FontFamilyName = familyName;
			Size = size;
			Style = style;
			GraphicsUnit = units;
		}
	}
}
