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
			// Groups are ordered by distance, smallest first.
			return ((Annotation.LineGroup)x).distance.CompareTo(((Annotation.LineGroup)y).distance);
		}
	}
}
