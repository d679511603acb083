namespace Base.Drawing
{
	/// <summary>
	/// Line style of a Pen, with the values of System.Drawing.Drawing2D.DashStyle.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum DashStyle
	{
		Solid = 0,
		Dash = 1,
		Custom = 5
	}
}
