namespace Base.Drawing
{
	/// <summary>
	/// Style flags of a font, with the values of System.Drawing.FontStyle.
	/// </summary>
	[System.Flags]
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum FontStyle
	{
		Regular = 0,
		Bold = 1,
		Italic = 2,
		Underline = 4,
		Strikeout = 8
	}
}
