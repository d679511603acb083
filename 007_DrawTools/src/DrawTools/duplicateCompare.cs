namespace DrawTools
{
	using System.Collections;

	/// <summary>
	/// Compare two objects by their string values.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class duplicateCompare : IComparer
	{
		int IComparer.Compare(object x, object y)
		{
			// Compares by the ToString text of each item; a null item throws.
			return Utility.StringCompare(x.ToString(), y.ToString());
		}
	}
}
