/*
 * Holds a numbered point with x, y and an integer bin. ToString pads bin to 15 digits, e.g. 42
 * gives "000000000000042".
 */
namespace JaltaRa
{
	public class TrianglePoint
	{
		public uint num;
		public double x;
		public double y;
		public int bin;
		
		public TrianglePoint(uint data, double xin, double yin, int binin)
		{
			num = data;
			x = xin;
			y = yin;
			bin = binin;
		}
		public override string ToString()
		{
			return bin.ToString("000000000000000");
		}
		
		/// <summary>
		/// Both axes must match by SurveyMaths.issamepoint.
		/// </summary>
		public bool IsSameCoordinate(double east, double north)
		{
			if((SurveyMaths.issamepoint(east,x)==true)  && (SurveyMaths.issamepoint(north,y)==true))
			{
				return true;
			}
			return false;
		}
		
	}
}
