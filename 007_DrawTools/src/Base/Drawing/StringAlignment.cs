namespace Base.Drawing
{
	/// <summary>
	/// Text alignment of a StringFormat, with the values of System.Drawing.StringAlignment.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum StringAlignment
	{
		Near = 0,
		Center = 1,
		Far = 2
	}
}
