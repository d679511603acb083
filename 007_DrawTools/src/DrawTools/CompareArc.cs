/*
 * Sorts PointListValue objects by their val field in ascending order, returning 0 when the values
 * are equal.
 */
namespace DrawTools
{
	using System;
	using System.Collections;

	[System.Runtime.InteropServices.ComVisible(false)]
	public class CompareArc : IComparer  
	{
		int IComparer.Compare( Object a, Object b )
		{
			// compare bearings
			if (((PointListValue)a).val < ((PointListValue)b).val)
			{ return -1; }
			if (((PointListValue)a).val > ((PointListValue)b).val)
			{ return 1; }
			return 0;
		}
	}
}
