/*
 * Orders text and image entities by chain value, then within a chain puts a parent first and sorts
 * the rest by rotation. Any pair where either object is not exactly a DrawText or DrawImage
 * compares as equal, and so does a pair of parents.
 */
using System;
using System.Collections;

namespace DrawTools
{
	/// <summary>
	/// Sort text and image entities by chain, parent first, then by rotation.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ChainedEntitiesSort : IComparer  
	{
		int IComparer.Compare( Object x, Object y )
		{
			if (x.GetType() == typeof(DrawText) || x.GetType() == typeof(DrawImage) )
			{
				if (y.GetType() == typeof(DrawText) || y.GetType() == typeof(DrawImage))
				{
					DrawTextBase textEntityX = (DrawTextBase)x;
					DrawTextBase textEntityY = (DrawTextBase)y;

					if (textEntityX != null && textEntityY != null)
					{
						if (textEntityX.Chain == textEntityY.Chain)
						{
							// same chain, so sort along the angle
							if (textEntityX.IsParent && textEntityY.IsParent)
							{
								return 0;
							}
							if (textEntityX.IsParent && textEntityY.IsParent == false)
							{
								return -1;
							}
							if (textEntityY.IsParent)
							{
								return 1;
							}
							else
							{
								// Neither entity is a parent here, so rotations 30 and 90 give -1
								// and the 30 degree entity sorts first.
								return textEntityX.Rotation.CompareTo(textEntityY.Rotation);
							}
						}
						else
						{
							return textEntityX.Chain.CompareTo(textEntityY.Chain);
						}
					}
				}
			}

			return 0;
		} 
	} // end ChainedEntitiesSort
}
