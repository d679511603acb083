/*
 * Represents a triangle edge by two point numbers, by two coordinate pairs, or by both plus a
 * surface name. Edges match by point numbers or by coordinates in either direction.
 * SurveyMaths.issamepoint decides coordinate equality for matching and for IsValid.
 */
using System.Diagnostics;
namespace JaltaRa
{
	public class TriangleLine
	{
		
		public uint from;
		public uint topt;
		public double 	freast;
		public double 	frnorth;
		public double 	toeast;
		public double 	tonorth;
				
		public bool SkipLine;
		
		
		public string surfaceName;
		
		public TriangleLine(uint fr, uint to)
		{
			from = fr;
			topt = to;
		}
		public TriangleLine( double fr_east, double fr_north, double to_east, double to_north)
		{
			freast = fr_east;
			frnorth= fr_north;
			toeast = to_east;
			tonorth = to_north;
		}
		/// <summary>
		/// Stores the end with the smaller easting as the from coordinates, e.g. fr_east 10 and
		/// to_east 5 are swapped. from and topt stay as given, so after a swap the number in from
		/// belongs to the coordinates held in toeast and tonorth.
		/// </summary>
		public TriangleLine( uint fr, uint to, double fr_east, double fr_north, double to_east, double to_north, string surf)
		{
			from = fr;
			topt = to;
			surfaceName = surf;
			if(to_east<fr_east)
			{
				freast = to_east;
				frnorth = to_north;
				toeast = fr_east;
				tonorth = fr_north;
			}
			else
			{
				freast = fr_east;
				frnorth= fr_north;
				toeast = to_east;
				tonorth = to_north;
			}
		}
		
		public bool SamePoints(uint frin, uint toin)
		{
			if(from == frin && toin == topt)
			{
				return true;
			}
			if(frin == topt && toin == from)
			{
				return true;	
			}
			return false;
		}
		
		public void Dump()
		{
			Debug.WriteLine(freast);
			Debug.WriteLine(frnorth);
			Debug.WriteLine("-");
		}
	
		/// <summary>
		/// Returns false when both ends match on each axis by issamepoint.
		/// </summary>
		public bool IsValid()
		{
			if((SurveyMaths.issamepoint(freast,toeast)==true) && (SurveyMaths.issamepoint(frnorth,tonorth)==true))
			{
				return false;	
			}
			return true;
		}
		/// <summary>
		/// Easting in thousandths, truncated toward zero and padded to 15 digits, e.g. 123.4567
		/// gives "000000000123456".
		/// </summary>
		public override string ToString()
		{
			double temp = (freast * 1000.0);
			return ((long)temp).ToString("000000000000000");
		}

		public bool SamePoints(double x1, double y1, double x2, double y2)
		{
			if(IsSameFromPointCoords(x1,y1) && IsSameToPointCoords(x2,y2))return true;
			if(IsSameFromPointCoords(x2,y2) && IsSameToPointCoords(x1,y1))return true;
			return false;
		}
		
		public bool IsSameFromPointCoords(double x, double y)
		{
			if(SurveyMaths.issamepoint(freast, x) && SurveyMaths.issamepoint(frnorth, y))
			{
				return true;
			}
			return false;
		}
		public bool IsSameToPointCoords(double x, double y)
		{
			if(SurveyMaths.issamepoint(toeast, x) && SurveyMaths.issamepoint(tonorth, y))
			{
				return true;
			}
			return false;
		}
		
		public static void Swap (ref double x, ref double y)
		{
			double t;
			t = x;
			x = y;
			y = t;
		}
		/// <summary>
		/// A zero in either argument does nothing. Only the first matching end is renamed, so an
		/// edge with both ends equal to olddata changes only from.
		/// </summary>
		public void RenamePoint(uint olddata, uint newdata)
		{
			if(olddata == 0 || newdata == 0)return;
			if(from == olddata)
			{
				from = newdata;
				return;
			}
			if(topt == olddata)
			{
				topt = newdata;
				return;
			}
		}
	}
}
