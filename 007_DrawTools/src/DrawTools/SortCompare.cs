namespace DrawTools
{
	using System;
	using System.Collections;
	using CommonSettings;

	/// <summary>
	/// Compare line groups by distance.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class SortCompare : IComparer  
	{
		int IComparer.Compare( Object x, Object y )
		{
			// The difference is cut to an int, so distances less than 1 apart compare as equal.
			return (int)(((Annotation.LineGroup)x).distance - ((Annotation.LineGroup)y).distance);
		}
	}
}
