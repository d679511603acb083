//      NAME
//		    SetoutData.CS - 
//  Data structures used to contain setout points and associated fields for sorting                   
//
using System;
namespace DrawTools
{
	/// <summary>
	/// This class is used to sort setout points.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class SetoutData : IComparable
	{
		// key is created from a double value to keep tree in distance order
		public long SortKey;
		public uint Point;

		// implementation
		public int CompareTo(object obj)
		{
			if(obj is SetoutData)
			{
				SetoutData temp = (SetoutData)obj;
				return this.SortKey.CompareTo(temp.SortKey);
			}
			// Comparing with anything other than SetoutData reports equal rather than throwing.
			return 0;
		}
	}
}
