namespace ControlBase
{
	/// <summary>
	/// A colour entry. Layer colours are stored as Win32 colour values (red in the low byte, then
	/// green and blue), and the key of the entry is that value.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ListColour : ListEntityBase
	{
		public ListColour(long key)
			: base(key, key.ToString(), key.ToString())
		{
		}

		public Base.Drawing.Color GetColour()
		{
			return GetColour(this.Key);
		}

		public Base.Drawing.Color GetColour(long colour)
		{
			return Base.Drawing.Color.FromWin32((int)colour);
		}
	}
}
