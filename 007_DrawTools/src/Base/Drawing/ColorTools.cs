namespace Base.Drawing
{
	/// <summary>
	/// Conversions between the toolkit colour and the platform colour.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public static class ColorTools
	{
		public static System.Drawing.Color FromBaseColor(Color colour)
		{
			return System.Drawing.Color.FromArgb(colour.ToArgb());
		}
	}
}
