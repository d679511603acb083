namespace Base.Drawing
{
	/// <summary>
	/// Mouse buttons, with the values of System.Windows.Forms.MouseButtons so that the platform
	/// value converts by a plain cast.
	/// </summary>
	[System.Flags]
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum MouseButtons
	{
		None = 0,
		Left = 0x100000,
		Right = 0x200000,
		Middle = 0x400000
	}
}
