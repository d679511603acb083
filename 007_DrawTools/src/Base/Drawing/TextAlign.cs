namespace Base.Drawing
{
	/// <summary>
	/// Horizontal alignment named the way text is placed: left, centre or right.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum TextAlign
	{
		Left,
		Center,
		Right
	}
}
