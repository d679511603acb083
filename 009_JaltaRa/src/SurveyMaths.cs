/*
 * Provides plane-survey geometry with bearings in degrees clockwise from north and coordinates as
 * east/north pairs. Most comparisons go through the tolerance helpers (iszero, isequal,
 * issamepoint, issamebearing), so the constants near the top decide when values count as equal.
 * polar, bearing, coord and traverse convert between bearing-distance legs and east/north offsets.
 * perpoffs, brgint and the arc routines build on those to give perpendicular offsets, arc lengths,
 * arc points and intersections. Intersection routines report through return codes and fill unused
 * output slots with 999999999, which IsValidCoord rejects.
 */
using System;
using System.Collections;
using Base;
using Base.Drawing;

namespace JaltaRa;

public static class SurveyMaths
{
	/// <summary>
	/// Numbered 1 to 4 clockwise from north; North, East and West are aliases that share the values
	/// of N, E and W.
	/// </summary>
	public enum CompassPoint
	{
		N = 1,
		E,
		S,
		W,
		North = N,
		East = E,
		West = W
	}

	/// <summary>
	/// Side codes returned by det: LEFT for a positive determinant, RITE for a negative one and ON
	/// within 1E-10 of zero; the signs run opposite to isLeft, which returns 1 for the left side.
	/// </summary>
	public class TRI
	{
		public static int ON = 0;

		public static int RITE = 1;

		public static int LEFT = -1;
	}

	/// <summary>
	/// Half of pi to ten places; polar and bearing use it as the angle for a due east or due west
	/// offset when the north difference is zero.
	/// </summary>
	public const double M_PI_2 = 1.5707963268;

	public const double M_PI = 3.141592653589793;

	public const double PI_DIV_180 = Math.PI / 180.0;

	public const double EqualityTolerenceMinus = -1E-07;

	/// <summary>
	/// Tolerance for iszero, isequal and the other plain comparisons; a value strictly inside plus
	/// or minus 1E-07 counts as zero.
	/// </summary>
	public const double EqualityTolerence = 1E-07;

	/// <summary>
	/// Point tolerance behind issamepoint, iszerodistance and the ispoint comparisons; coordinates
	/// 0.00099 apart still count as the same.
	/// </summary>
	public const double PointEqualityTolerence = 0.00099;

	public const double PointContoursEqualityTolerence = 0.0099;

	public const double PointMoveTolerence = 0.001;

	/// <summary>
	/// Bearing tolerance in degrees used by issamebearing and the other bearing comparisons.
	/// </summary>
	public const double BearingEqualityTolerence = 9.9E-05;

	/// <summary>
	/// These side codes share the signs of isLeft, where a point left of the line gives 1.
	/// </summary>
	public const int RightHandSide = -1;

	public const int LeftHandSide = 1;

	public const int CollinearOrientation = 0;

	/// <summary>
	/// Height limit used by IsValidCoord.
	/// </summary>
	public const double DOUBLE_HEIGHT_HIGH_VALUE = 9999999.0;

	/// <summary>
	/// East and north limit used by IsValidCoord, and the placeholder that the intersection
	/// routines write into unused output slots.
	/// </summary>
	public const double DOUBLE_HIGH_VALUE = 999999999.0;

	public const double DOUBLE_LOW_VALUE = -999999999.0;

	/// <summary>
	/// Segment type codes. IsArcCW treats CW and PATHCW as clockwise, arc_segment treats CCW as
	/// anticlockwise, and GetClosePoint treats LINE as straight and any other code as an arc whose
	/// centre is at index 2.
	/// </summary>
	public const char LINE = '1';

	public const char CCW = '2';

	public const char CW = '3';

	public const char STARTCCW = '4';

	public const char STARTCW = '5';

	public const char PATHCCW = 'A';

	public const char PATHCW = 'C';

	/// <summary>
	/// The scans in GetOrthoBearing and GetNearestOrthoSnapBearing take the first entry within 45
	/// degrees, and delta_brg folds gaps across north, so a bearing such as 350 matches the 0
	/// entry.
	/// </summary>
	public static float[] SnapBrgConstants = new float[5] { 0f, 90f, 180f, 270f, 360f };

	private class CheckObf
	{
	}

	/// <summary>
	/// Returns part of the runtime name of the nested CheckObf type with "... " appended. A name
	/// over 32 characters gives the eight characters from index 16, a name of 17 to 32 characters
	/// gives its first eight, and a shorter name is returned whole; an empty name gives "Error".
	/// </summary>
	public static string GetObsString()
	{
		string text = typeof(CheckObf).ToString();
		if (!string.IsNullOrEmpty(text))
		{
			if (text.Length > 32)
			{
				return text.Substring(16, 8) + "... ";
			}
			if (text.Length > 16)
			{
				return text.Substring(0, 8) + "... ";
			}
			return text + "... ";
		}
		return "Error";
	}

	/// <summary>
	/// Rejects any coordinate whose magnitude reaches 999999999, the value the intersection
	/// routines write into unused slots, so those placeholders fail this check.
	/// </summary>
	public static bool IsValidCoord(double a, double b)
	{
		if (Math.Abs(a) >= 999999999.0 || Math.Abs(b) >= 999999999.0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Same as the two-value form, with the height limited to below 9999999.
	/// </summary>
	public static bool IsValidCoord(double a, double b, double z)
	{
		if (Math.Abs(a) >= 999999999.0 || Math.Abs(b) >= 999999999.0 || Math.Abs(z) >= 9999999.0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Open interval: exactly plus or minus 1E-07 is not zero, while isequal, which uses &lt;=,
	/// treats a difference of exactly 1E-07 as equal.
	/// </summary>
	public static bool iszero(double a)
	{
		return a is > -1E-07 and < 1E-07;
	}

	public static bool iszerodistance(double a)
	{
		return a is > -0.00099 and < 0.00099;
	}

	public static bool iszero(decimal a)
	{
		return a is > -0.0000001m and < 0.0000001m;
	}

	public static bool isgreaterthanzero(double a)
	{
		return a > 1E-07;
	}

	public static bool islessthanzero(double a)
	{
		return a < -1E-07;
	}

	/// <summary>
	/// True only when a exceeds b by more than the point tolerance; ispointgreaterthanorequalto
	/// widens this to any a no more than 0.00099 below b.
	/// </summary>
	public static bool ispointgreaterthan(double a, double b)
	{
		return a > b + 0.00099;
	}

	public static bool ispointgreaterthanorequalto(double a, double b)
	{
		if (a > b + 0.00099)
		{
			return true;
		}
		return issamepoint(a, b);
	}

	/// <summary>
	/// Holds whenever a is less than b + 0.00099, so equal values also pass; e.g. a = 5.0005 and b
	/// = 5 give true.
	/// </summary>
	public static bool ispointlessthan(double a, double b)
	{
		return a - 0.00099 < b;
	}

	public static bool ispointlessthanorequalto(double a, double b)
	{
		if (a - 0.00099 < b)
		{
			return true;
		}
		return issamepoint(a, b);
	}

	/// <summary>
	/// Uses 0.0099, ten times the point tolerance, and includes the boundary.
	/// </summary>
	public static bool isontriangleedge(double a, double b)
	{
		return Math.Abs(a - b) <= 0.0099;
	}

	/// <summary>
	/// a must exceed b by more than the tolerance: isgreaterthan(1.00000005, 1) is false.
	/// </summary>
	public static bool isgreaterthan(double a, double b)
	{
		return a > b + 1E-07;
	}

	/// <summary>
	/// Holds for any a below b + 1E-07, so equal values also pass; IsPointOnLine uses this to
	/// accept an offset equal to its tolerance.
	/// </summary>
	public static bool islessthan(double a, double b)
	{
		return a - 1E-07 < b;
	}

	/// <summary>
	/// a must exceed b by more than 1E-07, so values within tolerance count as neither greater nor
	/// unequal.
	/// </summary>
	public static bool isgreaterthanandnotequal(double a, double b)
	{
		if (a > b)
		{
			return !isequal(a, b);
		}
		return false;
	}

	public static bool islessthanandnotequal(double a, double b)
	{
		if (a < b)
		{
			return !isequal(a, b);
		}
		return false;
	}

	public static bool isequal(double a, double b)
	{
		return Math.Abs(a - b) <= 1E-07;
	}

	/// <summary>
	/// Fixed tolerance of 0.003, between the point tolerance and the contour point tolerance.
	/// </summary>
	public static bool iscontourequal(double a, double b)
	{
		return Math.Abs(a - b) <= 0.003;
	}

	public static bool isequal(double a, double b, double delta)
	{
		return Math.Abs(a - b) <= delta;
	}

	public static bool issamepoint(double a, double b)
	{
		return isequal(a, b, 0.00099);
	}

	/// <summary>
	/// Compares through delta_brg, so the test works across north: 359.99995 and 0.00001 differ by
	/// 0.00006, inside 9.9E-05.
	/// </summary>
	public static bool issamebearing(double a, double b)
	{
		return delta_brg(a, b) <= 9.9E-05;
	}

	public static bool issamebearing(double a, double b, double range)
	{
		return delta_brg(a, b) <= range;
	}

	/// <summary>
	/// Uses a tolerance of 0.01 degrees.
	/// </summary>
	public static bool issamebearingbothdirectionsDgs(double bearing, double tomatchbothways)
	{
		return issamebearingbothdirections(bearing, tomatchbothways, 0.01);
	}

	/// <summary>
	/// Matches the bearing or its reverse; e.g. 45 and 225 match because degrees(225 + 180) gives
	/// 45.
	/// </summary>
	public static bool issamebearingbothdirections(double bearing, double tomatchbothways)
	{
		if (delta_brg(bearing, tomatchbothways) <= 9.9E-05)
		{
			return true;
		}
		if (delta_brg(bearing, degrees(tomatchbothways + 180.0)) <= 9.9E-05)
		{
			return true;
		}
		return false;
	}

	public static bool issamebearingbothdirections(double bearing, double tomatchbothways, double range)
	{
		if (delta_brg(bearing, tomatchbothways) <= range)
		{
			return true;
		}
		if (delta_brg(bearing, degrees(tomatchbothways + 180.0)) <= range)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Both axes must agree within 1E-07.
	/// </summary>
	public static bool isequal(PointF a, PointF b)
	{
		if (Math.Abs(a.X - b.X) <= 1E-07)
		{
			return Math.Abs(a.Y - b.Y) <= 1E-07;
		}
		return false;
	}

	public static bool isequal(double ax, double ay, double bx, double by)
	{
		if (Math.Abs(ax - bx) <= 1E-07)
		{
			return Math.Abs(ay - by) <= 1E-07;
		}
		return false;
	}

	/// <summary>
	/// True when either axis has shifted by more than 0.001; a shift of exactly 0.001 does not
	/// count as moving.
	/// </summary>
	public static bool IsPointMoving(double x, double y, double east, double north)
	{
		if (!(Math.Abs(x - east) > 0.001))
		{
			return Math.Abs(y - north) > 0.001;
		}
		return true;
	}

	/// <summary>
	/// True when every bearing differs from the first by a multiple of 90 degrees within 1E-07;
	/// e.g. 10, 100 and 190 are square, while 10 and 55 are not. One entry is square by itself. The
	/// list must hold boxed doubles, and an empty list makes data[0] throw.
	/// </summary>
	public static bool BearingsAreSquare(ArrayList data)
	{
		if (data.Count == 1)
		{
			return true;
		}
		double a = (double)data[0];
		foreach (double datum in data)
		{
			double a2 = degrees(datum - a);
			if (!isequal(a2, 0.0) && !isequal(a2, 360.0) && !isequal(a2, 90.0) && !isequal(a2, 180.0) && !isequal(a2, 270.0))
			{
				return false;
			}
		}
		return true;
	}

	public static double distance(int x1, int y1, int x2, int y2)
	{
		return distance(x1 - x2, y1 - y2);
	}

	public static double distance(double x1, double y1, double x2, double y2)
	{
		return distance(x1 - x2, y1 - y2);
	}

	public static double distance(decimal x1, decimal y1, decimal x2, decimal y2)
	{
		return distance((double)(x1 - x2), (double)(y1 - y2));
	}

	/// <summary>
	/// Works in int arithmetic and truncates the root, so points one unit apart on each axis give 1
	/// rather than 1.414.
	/// </summary>
	public static int distance(PointI from, PointI to)
	{
		return (int)Math.Sqrt((from.X - to.X) * (from.X - to.X) + (from.Y - to.Y) * (from.Y - to.Y));
	}

	/// <summary>
	/// Length of an offset vector; every other distance overload reduces to this one.
	/// </summary>
	public static double distance(double e, double n)
	{
		return Math.Sqrt(Math.Pow(e, 2.0) + Math.Pow(n, 2.0));
	}

	public static double distance(PointD from, PointD to)
	{
		return distance(from.X - to.X, from.Y - to.Y);
	}

	public static double distance(PointD from, double x2, double y2)
	{
		return distance(from.X - x2, from.Y - y2);
	}

	public static double distance(PointW from, PointW to)
	{
		return distance(from.e - to.e, from.n - to.n);
	}

	/// <summary>
	/// Each polar overload subtracts the start from the target and passes the offset to polar(e, n)
	/// or polarF, so b is the bearing from the start to the target and d is the distance between
	/// them.
	/// </summary>
	public static void polar(PointD pointTo, PointD pointStart, ref double b, ref double d)
	{
		polar(pointTo.X - pointStart.X, pointTo.Y - pointStart.Y, ref b, ref d);
	}

	public static void polar(PointW pointTo, PointW pointStart, ref double b, ref double d)
	{
		polar(pointTo.e - pointStart.e, pointTo.n - pointStart.n, ref b, ref d);
	}

	public static void polar(double toe, double ton, double starte, double startn, ref double b, ref double d)
	{
		polar(toe - starte, ton - startn, ref b, ref d);
	}

	public static void polar(PointD pointTo, PointD pointStart, ref float b, ref double d)
	{
		polarF(pointTo.X - pointStart.X, pointTo.Y - pointStart.Y, ref b, ref d);
	}

	public static void polar(PointF pointTo, PointF pointStart, ref float b, ref double d)
	{
		polarF(pointTo.X - pointStart.X, pointTo.Y - pointStart.Y, ref b, ref d);
	}

	public static void polar(PointW pointTo, PointW pointStart, ref float b, ref double d)
	{
		polarF(pointTo.e - pointStart.e, pointTo.n - pointStart.n, ref b, ref d);
	}

	public static void polar(double toe, double ton, double starte, double startn, ref float b, ref double d)
	{
		polarF(toe - starte, ton - startn, ref b, ref d);
	}

	/// <summary>
	/// Bearing of the offset clockwise from north, in the range 0 to 360. atan(e/n) gives -90 to
	/// 90; adding 180 when n is negative moves southern offsets round, and adding 360 lifts the
	/// remaining negatives. e.g. e = -1, n = -1: atan(1) = 45, plus 180 gives 225. When n is within
	/// 1E-07 of zero the angle is 90 for positive e and 270 otherwise, so a zero offset gives
	/// bearing 270 and distance 0.
	/// </summary>
	public static void polar(double e, double n, ref double b, ref double d)
	{
		d = Math.Sqrt(Math.Pow(e, 2.0) + Math.Pow(n, 2.0));
		double bearingRad = ((!iszero(n)) ? Math.Atan(e / n) : ((!isgreaterthanzero(e)) ? (-1.5707963268) : 1.5707963268));
		b = radtodeg(bearingRad);
		if (islessthanzero(n))
		{
			b += 180.0;
		}
		if (islessthanzero(b))
		{
			b += 360.0;
		}
	}

	/// <summary>
	/// Same steps as polar(e, n), with the bearing returned as float; the distance stays double.
	/// </summary>
	public static void polarF(double e, double n, ref float b, ref double d)
	{
		d = Math.Sqrt(Math.Pow(e, 2.0) + Math.Pow(n, 2.0));
		double bearingRad = ((!iszero(n)) ? Math.Atan(e / n) : ((!isgreaterthanzero(e)) ? (-1.5707963268) : 1.5707963268));
		b = (float)radtodeg(bearingRad);
		if (islessthanzero(n))
		{
			b += 180f;
		}
		if (islessthanzero(b))
		{
			b += 360f;
		}
	}

	/// <summary>
	/// Subtracts to from from, so the result is the bearing from to toward from; e.g. from (0, 10)
	/// and to (0, 0) gives 0. The overloads below follow the same order.
	/// </summary>
	public static double bearing(PointW from, PointW to)
	{
		return bearing(from.e - to.e, from.n - to.n);
	}

	public static double bearing(PointD from, PointD to)
	{
		return bearing(from.X - to.X, from.Y - to.Y);
	}

	public static double bearing(double fe, double fn, double te, double tn)
	{
		return bearing(fe - te, fn - tn);
	}

	/// <summary>
	/// Same calculation as polar(e, n), without the distance.
	/// </summary>
	public static double bearing(double e, double n)
	{
		double bearingRad = 0.0;
		bearingRad = ((!iszero(n)) ? Math.Atan(e / n) : ((!isgreaterthanzero(e)) ? (-1.5707963268) : 1.5707963268));
		double bearingDeg = radtodeg(bearingRad);
		if (islessthanzero(n))
		{
			bearingDeg += 180.0;
		}
		if (islessthanzero(bearingDeg))
		{
			bearingDeg += 360.0;
		}
		return bearingDeg;
	}

	/// <summary>
	/// Adds the east and north parts of the leg to eastin and northin. A leg shorter than 1E-07 is
	/// skipped and reported with false, leaving both inputs untouched.
	/// </summary>
	public static bool traverse(double bearing, double distance, ref double eastin, ref double northin)
	{
		if (iszero(distance))
		{
			return false;
		}
		double east = 0.0;
		double north = 0.0;
		coord(bearing, distance, ref east, ref north);
		eastin += east;
		northin += north;
		return true;
	}

	/// <summary>
	/// Bearings run clockwise from north, so east uses sine and north uses cosine: 90 degrees and
	/// 10 give east 10 and north about 0. The outputs are overwritten, while coordAddition and
	/// traverse add to theirs.
	/// </summary>
	public static void coord(double deg, double dst, ref double east, ref double north)
	{
		double bearingRad = deg * PI_DIV_180;
		east = dst * Math.Sin(bearingRad);
		north = dst * Math.Cos(bearingRad);
	}

	public static bool coordAddition(double deg, double dst, ref double east, ref double north)
	{
		if (iszero(dst))
		{
			return false;
		}
		double bearingRad = deg * PI_DIV_180;
		east += dst * Math.Sin(bearingRad);
		north += dst * Math.Cos(bearingRad);
		return true;
	}

	/// <summary>
	/// Moves the passed point by the leg, following the same rule as coordAddition; a zero leg
	/// returns false.
	/// </summary>
	public static bool traverse(double deg, double dst, PointD coord)
	{
		if (iszero(dst))
		{
			return false;
		}
		double bearingRad = deg * PI_DIV_180;
		coord.X += dst * Math.Sin(bearingRad);
		coord.Y += dst * Math.Cos(bearingRad);
		return true;
	}

	public static bool traverse(double deg, double dst, PointW coord)
	{
		if (iszero(dst))
		{
			return false;
		}
		double bearingRad = deg * PI_DIV_180;
		coord.e += dst * Math.Sin(bearingRad);
		coord.n += dst * Math.Cos(bearingRad);
		return true;
	}

	public static bool traverse(double deg, double dst, PointF coord)
	{
		if (iszero(dst))
		{
			return false;
		}
		double bearingRad = deg * PI_DIV_180;
		coord.X += (float)(dst * Math.Sin(bearingRad));
		coord.Y += (float)(dst * Math.Cos(bearingRad));
		return true;
	}

	/// <summary>
	/// Picks whichever option is nearer to from, with a tie going to option2. If any option
	/// coordinate is NaN, nothing is written and e and n keep their values.
	/// </summary>
	public static void FindClosestPoint(PointW from, PointW option1, PointW option2, ref double e, ref double n)
	{
		if (!double.IsNaN(option1.e) && !double.IsNaN(option1.n) && !double.IsNaN(option2.e) && !double.IsNaN(option2.n))
		{
			if (distance(from.e - option1.e, from.n - option1.n) < distance(from.e - option2.e, from.n - option2.n))
			{
				e = option1.e;
				n = option1.n;
			}
			else
			{
				e = option2.e;
				n = option2.n;
			}
		}
	}

	/// <summary>
	/// Adds a slide of offset / ratio * directionShift along habrg, signed by offsetLeftOrRight, to
	/// slideEast and slideNorth. An offset of 0.0015 or less leaves them unchanged. e.g. offset 2,
	/// ratio 4, shift 1 and sign -1 move 0.5 along the reverse of habrg.
	/// </summary>
	public static void CalculateOffsetPoint(double habrg, double offset, double offsetLeftOrRight, double directionShift, double ratio, ref double slideEast, ref double slideNorth)
	{
		if (offset > 0.0015000000000000001)
		{
			double slideDistance = offset / ratio * directionShift;
			traverse(habrg, slideDistance * offsetLeftOrRight, ref slideEast, ref slideNorth);
		}
	}

	public static bool IsPointOnLine(double fe, double fn, double te, double tn, double e, double n)
	{
		return IsPointOnLine(fe, fn, te, tn, e, n, 0.001, extendLine: false);
	}

	/// <summary>
	/// A point within tolerance of either end is accepted at once. Otherwise perpoffs gives the
	/// offset and how far along the line the foot lies. With extendLine the offset alone decides;
	/// without it, the foot must also lie between 0 and the line length, each end allowing 1E-07.
	/// e.g. line (0,0)-(0,10) and point (0.0005, 12): the offset passes, but the foot at 12 is past
	/// the end.
	/// </summary>
	public static bool IsPointOnLine(double fe, double fn, double te, double tn, double e, double n, double tolerance, bool extendLine)
	{
		if (distance(fe, fn, e, n) < tolerance)
		{
			return true;
		}
		if (distance(te, tn, e, n) < tolerance)
		{
			return true;
		}
		double dstFromStart = 0.0;
		double dstLength = 0.0;
		double lineBrg = 0.0;
		if (islessthan(Math.Abs(perpoffs(e, n, fe, fn, te, tn, ref dstFromStart, ref dstLength, ref lineBrg)), tolerance))
		{
			if (extendLine)
			{
				return true;
			}
			if ((iszero(dstFromStart) || dstFromStart > 0.0) && (dstFromStart < dstLength || isequal(dstFromStart, dstLength)))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Heron's formula from the three side lengths; e.g. sides 3, 4 and 5 give s = 6 and 6*3*2*1 =
	/// 36, so the area is 6. Rounding on near-collinear points can leave the product slightly
	/// negative, so anything within 1E-07 of zero returns 0 without taking a root.
	/// </summary>
	public static double AreaTriangle(double e1, double n1, double e2, double n2, double e3, double n3)
	{
		double side12 = Math.Sqrt((e2 - e1) * (e2 - e1) + (n2 - n1) * (n2 - n1));
		double side13 = Math.Sqrt((e3 - e1) * (e3 - e1) + (n3 - n1) * (n3 - n1));
		double side23 = Math.Sqrt((e2 - e3) * (e2 - e3) + (n2 - n3) * (n2 - n3));
		double semiPerimeter = (side12 + side13 + side23) / 2.0;
		double areaSquared = semiPerimeter * (semiPerimeter - side12) * (semiPerimeter - side13) * (semiPerimeter - side23);
		if (iszero(areaSquared))
		{
			return 0.0;
		}
		return Math.Sqrt(areaSquared);
	}

	/// <summary>
	/// Rotates about the pivot with the standard matrix, a positive angle turning +X toward +Y, and
	/// rounds each result to the nearest integer; e.g. (10, 0) turned 90 degrees about the origin
	/// gives (0, 10).
	/// </summary>
	public static void RotatePoint(ref PointI point, PointI pivot, double angleDegree)
	{
		double angleRad = angleDegree * Math.PI / 180.0;
		double cosAngle = Math.Cos(angleRad);
		double sinAngle = Math.Sin(angleRad);
		int offsetX = point.X - pivot.X;
		int offsetY = point.Y - pivot.Y;
		point.X = (int)Math.Round(cosAngle * offsetX - sinAngle * offsetY + pivot.X);
		point.Y = (int)Math.Round(sinAngle * offsetX + cosAngle * offsetY + pivot.Y);
	}

	/// <summary>
	/// Converts decimal degrees to the packed D.MMSS form, working on the magnitude and restoring
	/// the sign afterwards; e.g. 12.5 becomes 12.30 and -12.5 becomes -12.30.
	/// </summary>
	public static double dmsdg(double decdeg)
	{
		double wholeDegrees = 0.0;
		double minutes = 0.0;
		double seconds = 0.0;
		bool isNegative = false;
		if (islessthanzero(decdeg))
		{
			decdeg = 0.0 - decdeg;
			isNegative = true;
		}
		dms(decdeg, ref wholeDegrees, ref minutes, ref seconds);
		decdeg = dmsjoin(wholeDegrees, minutes, seconds);
		if (isNegative)
		{
			decdeg = 0.0 - decdeg;
		}
		return decdeg;
	}

	/// <summary>
	/// Inverse of dmsdg, turning packed D.MMSS into decimal degrees with the sign handled the same
	/// way; e.g. 12.3015 gives 12 + 30/60 + 15/3600 = 12.50417.
	/// </summary>
	public static double decdg(double dms)
	{
		bool isNegative = false;
		double deg = 0.0;
		double minutes = 0.0;
		double seconds = 0.0;
		if (islessthanzero(dms))
		{
			dms = 0.0 - dms;
			isNegative = true;
		}
		dmssplit(dms, ref deg, ref minutes, ref seconds);
		dms = decdeg(deg, minutes, seconds);
		if (isNegative)
		{
			dms = 0.0 - dms;
		}
		return dms;
	}

	/// <summary>
	/// Takes tobrg plus half the sweep from frbrg back to tobrg; e.g. 90 and 30 give 60, while 30
	/// and 90 give a sweep of 300 and a result of 240. The result is not wrapped, so 10 and 350
	/// give 360.
	/// </summary>
	public static double arc_mid_bearing(double frbrg, double tobrg)
	{
		double sweep = 0.0;
		sweep = ((!(frbrg > tobrg)) ? (360.0 - Math.Abs(frbrg - tobrg)) : (frbrg - tobrg));
		return tobrg + sweep / 2.0;
	}

	/// <summary>
	/// e.g. frbrg 0 and tobrg 90 give degrees(90) = 90; frbrg 90 and tobrg 0 give degrees(270) =
	/// 270.
	/// </summary>
	public static double delta_angle_less_180(double frbrg, double tobrg)
	{
		return degrees(180.0 - (tobrg - frbrg));
	}

	public static float delta_brg(float frbrg, float tobrg)
	{
		float delta = Math.Abs(tobrg - frbrg);
		if (delta > 180f && !isequal(degrees(delta), 180.0))
		{
			return Math.Abs(360f - delta);
		}
		return delta;
	}

	/// <summary>
	/// Unsigned gap between two bearings, folded into 0 to 180 across north; e.g. 350 and 10 give
	/// 340, which folds to 20.
	/// </summary>
	public static double delta_brg(double frbrg, double tobrg)
	{
		double delta = Math.Abs(tobrg - frbrg);
		if (delta > 180.0 && !isequal(degrees(delta), 180.0))
		{
			return Math.Abs(360.0 - delta);
		}
		return delta;
	}

	public static float delta_brg_signed(float frbrg, float tobrg)
	{
		float[] wrappedBrgs = new float[2]
		{
			degrees(frbrg),
			degrees(tobrg)
		};
		float delta = delta_brg(wrappedBrgs[0], wrappedBrgs[1]);
		if (!isequal(degrees(frbrg + delta), wrappedBrgs[1]))
		{
			return delta * -1f;
		}
		return delta;
	}

	/// <summary>
	/// Signed gap, positive when turning clockwise from frbrg by the gap lands on tobrg. e.g. 350
	/// to 10: the gap is 20 and degrees(370) = 10, so the result is +20. From 10 to 350,
	/// degrees(30) is not 350, so the result is -20.
	/// </summary>
	public static double delta_brg_signed(double frbrg, double tobrg)
	{
		double[] wrappedBrgs = new double[2]
		{
			degrees(frbrg),
			degrees(tobrg)
		};
		double delta = delta_brg(wrappedBrgs[0], wrappedBrgs[1]);
		if (!isequal(degrees(frbrg + delta), tobrg))
		{
			return delta * -1.0;
		}
		return delta;
	}

	public static double degtorad(double deg)
	{
		return deg * (Math.PI / 180.0);
	}

	public static bool WithinToleranceDegrees(float tol, float degCentre, float deg2)
	{
		if (included_angle(degrees(degCentre + tol), degrees(degCentre - tol), deg2) == 1)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// True when deg2 lies within tol of degCentre on either side. included_angle is given the
	/// window from degCentre + tol down to degCentre - tol; e.g. centre 5 and tol 10 accept 0,
	/// because the window from 15 down to 355 crosses north.
	/// </summary>
	public static bool WithinToleranceDegrees(double tol, double degCentre, double deg2)
	{
		if (included_angle(degrees(degCentre + tol), degrees(degCentre - tol), deg2) == 1)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns 1 when ptbrg lies on the sweep from frbrg down through decreasing bearings to tobrg,
	/// and 0 otherwise; a point matching either limit counts. When tobrg is larger the sweep
	/// crosses north, so all three are rebased on frbrg and frbrg becomes 360; e.g. 10, 350 and 5
	/// become 360, 340 and 355, which is inside. For 90, 30 and 60 a plain range check applies.
	/// </summary>
	public static int included_angle(double frbrg, double tobrg, double ptbrg)
	{
		if (issamebearing(frbrg, ptbrg) || issamebearing(tobrg, ptbrg))
		{
			return 1;
		}
		int result = 0;
		if (tobrg > frbrg && !issamebearing(tobrg, frbrg))
		{
			tobrg -= frbrg;
			ptbrg -= frbrg;
			if (islessthanzero(ptbrg))
			{
				ptbrg += 360.0;
			}
			frbrg = 360.0;
		}
		if (ptbrg + 1E-07 <= frbrg && ptbrg - 1E-07 >= tobrg)
		{
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Sorts the limits so that brga is the smaller, then returns 1 when brgc lies on the shorter
	/// side between them. That is inside the plain range when they are under 180 apart and outside
	/// it when they are over 180 apart. e.g. 10 and 100 include 50; 10 and 300 include 350 and 5
	/// but not 50.
	/// </summary>
	public static int included_brg(double brga, double brgb, double brgc)
	{
		int result = 0;
		if (brga > brgb + 1E-07)
		{
			double smallerBrg = brgb;
			brgb = brga;
			brga = smallerBrg;
		}
		if ((islessthan(brgb - brga, 180.0) && islessthan(brga, brgc) && isgreaterthan(brgb, brgc)) || (isgreaterthan(brgb - brga, 180.0) && (islessthan(brgb, brgc) || isgreaterthan(brga, brgc))))
		{
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Wraps by a single turn only: values at or above 360 lose 360 and values below 0 gain 360, so
	/// 370 gives 10, -30 gives 330 and 725 gives 365. A result within 1E-07 of 360, such as from 0
	/// or -0.00000005, is returned as 0.
	/// </summary>
	public static double degrees(double d)
	{
		double wrapped = 0.0;
		wrapped = ((isequal(d, 360.0) || isgreaterthan(d, 360.0)) ? (d - 360.0) : (((isequal(d, 360.0) || islessthan(d, 0.0)) ? (360.0 - d * -1.0) : d)));
		if (!isequal(wrapped, 360.0))
		{
			return wrapped;
		}
		return 0.0;
	}

	public static float degrees(float d)
	{
		float wrapped = 0f;
		wrapped = ((isequal(d, 360.0) || isgreaterthan(d, 360.0)) ? (d - 360f) : (((isequal(d, 360.0) || islessthan(d, 0.0)) ? (360f - d * -1f) : d)));
		if (!isequal(wrapped, 360.0))
		{
			return wrapped;
		}
		return 0f;
	}

	/// <summary>
	/// The whole part gives degrees, its fraction times 60 gives minutes, and that fraction times
	/// 60 gives seconds. Seconds over 59.99 round into the next minute, and a minute carried past
	/// 59 rolls into the degrees, which wrap at 360. e.g. 12.5 gives 12, 30, 0 and 12.999999 gives
	/// 13, 0, 0.
	/// </summary>
	public static void dms(double decdeg, ref double d, ref double m, ref double s)
	{
		s = modf(decdeg, ref d);
		decdeg = s * 60.0;
		s = modf(decdeg, ref m);
		s *= 60.0;
		if (isgreaterthan(s, 59.99))
		{
			s = 0.0;
			m += 1.0;
			if (isgreaterthan(m, 59.0))
			{
				m = 0.0;
				d += 1.0;
				d = modf(d, 360.0);
			}
		}
	}

	public static double radtodeg(double rad)
	{
		return rad * 180.0 / Math.PI;
	}

	/// <summary>
	/// Joins separate degrees, minutes and seconds into decimal degrees; 12, 30 and 15 give
	/// 12.504167.
	/// </summary>
	public static double decdeg(double d, double m, double s)
	{
		return d + m / 60.0 + s / 3600.0;
	}

	/// <summary>
	/// Splits a packed D.MMSS value: the fraction times 100 gives minutes, and the remaining
	/// fraction times 100 gives seconds. So 12.3015 gives 12, 30 and about 15, subject to
	/// floating-point rounding. Seconds or minutes of 60 or more carry into the next unit.
	/// </summary>
	public static void dmssplit(double deg, ref double d, ref double m, ref double s)
	{
		deg = modf(deg, ref d);
		deg *= 100.0;
		s = modf(deg, ref m);
		s *= 100.0;
		if (isgreaterthan(s, 60.0) || isequal(s, 60.0))
		{
			s = 0.0;
			m += 1.0;
		}
		if (isgreaterthan(m, 60.0) || isequal(m, 60.0))
		{
			m = 0.0;
			d += 1.0;
		}
	}

	/// <summary>
	/// Packs degrees, minutes and seconds as D.MMSS. Seconds of 59.5 or more round into the next
	/// minute, and exactly 60 minutes round into the next degree, so 12, 59 and 59.7 pack as
	/// 13.0000. Smaller fractional seconds stay in the trailing digits.
	/// </summary>
	public static double dmsjoin(double d, double m, double s)
	{
		if (isgreaterthan(s, 59.5) || isequal(s, 59.5))
		{
			s = 0.0;
			m += 1.0;
		}
		if (isequal(m, 60.0))
		{
			m = 0.0;
			d += 1.0;
		}
		return d + m / 100.0 + s / 10000.0;
	}

	/// <summary>
	/// Returns targetBrg once brg is the same bearing, or within twice minStep of it either way.
	/// Otherwise brg moves by 1/steps of the signed gap toward targetBrg. e.g. brg 10, target 50
	/// and steps 4: signedDelta is -40 and addStep is false, so brg becomes 10 - (-40)/4 = 20. The
	/// flag is flipped when the target is under 90 and brg is over 270, where the plain difference
	/// runs across north.
	/// </summary>
	public static double swingBearing(double brg, double targetBrg, double minStep, int steps)
	{
		if (issamebearing(brg, targetBrg) || WithinToleranceDegrees(minStep * 2.0, targetBrg, brg) || WithinToleranceDegrees(minStep * 2.0, brg, targetBrg))
		{
			return targetBrg;
		}
		double signedDelta = delta_brg_signed(targetBrg, brg);
		bool addStep = (targetBrg > brg ? issamebearing(signedDelta, targetBrg - brg) : (!issamebearing(signedDelta, brg - targetBrg)));
		if (targetBrg < 90.0 && brg > 270.0)
		{
			addStep = !addStep;
		}
		if (addStep)
		{
			return degrees(brg + signedDelta / steps);
		}
		return degrees(brg - signedDelta / steps);
	}

	/// <summary>
	/// The overloads from here to perpoffsF convert their inputs and call the double core; the
	/// forms that return a float bearing go through perpoffsF.
	/// </summary>
	public static double perpoffs(PointF cur, PointF f, PointF t, ref double dstFromStart, ref double dstl, ref double brga)
	{
		return perpoffs(cur.X, cur.Y, f.X, f.Y, t.X, t.Y, ref dstFromStart, ref dstl, ref brga);
	}

	public static float perpoffs(float cure, float curn, float fe, float fn, float te, float tn, ref double dstFromStart, ref double dstl, ref double brga)
	{
		return (float)perpoffs((double)cure, (double)curn, (double)fe, (double)fn, (double)te, (double)tn, ref dstFromStart, ref dstl, ref brga);
	}

	public static double perpoffs(PointW currentPoint, PointW from, PointW to, ref double dstFromStart, ref double dstl, ref double brga)
	{
		return perpoffs(currentPoint.e, currentPoint.n, from.e, from.n, to.e, to.n, ref dstFromStart, ref dstl, ref brga);
	}

	public static double perpoffs(PointD currentPoint, PointD from, PointD to, ref double dstFromStart, ref double dstl, ref double brga)
	{
		return perpoffs(currentPoint.X, currentPoint.Y, from.X, from.Y, to.X, to.Y, ref dstFromStart, ref dstl, ref brga);
	}

	/// <summary>
	/// Distance from the point to the segment. When the foot falls within 0.001 of the segment's
	/// span this is the perpendicular offset; otherwise it is the distance to the nearer end, with
	/// a tie going to the to end.
	/// </summary>
	public static double perpoffs_or_point2point_distance(PointD currentPoint, PointD from, PointD to)
	{
		double dstFromStart = 999999999.0;
		double dstl = 0.0;
		double brga = 0.0;
		double perpOffset = perpoffs(currentPoint.X, currentPoint.Y, from.X, from.Y, to.X, to.Y, ref dstFromStart, ref dstl, ref brga);
		if (dstFromStart > -0.001 && dstFromStart < dstl + 0.001)
		{
			return Math.Abs(perpOffset);
		}
		if (currentPoint.Length(from) < currentPoint.Length(to))
		{
			return currentPoint.Length(from);
		}
		return currentPoint.Length(to);
	}

	/// <summary>
	/// Signed perpendicular offset of the current point from the line through the start and end.
	/// polar gives the bearing and distance from the current point to the start, and also the
	/// line's own bearing and length. brgint then splits the current-to-start leg into a part along
	/// the line (dstFromStart, the foot's distance from the start) and a part at the line bearing
	/// plus 90 (the offset, positive to the right looking from start to end). e.g. start (0,0), end
	/// (0,10), current (2,5): dstFromStart 5, offset 2, dstLength 10.
	/// </summary>
	public static double perpoffs(double cure, double curn, double fe, double fn, double te, double tn, ref double dstFromStart, ref double dstLength, ref double lineBrg)
	{
		double brgToStart = 0.0;
		double perpBrg = 0.0;
		double offset = 0.0;
		double dstToStart = 0.0;
		polar(fe - cure, fn - curn, ref brgToStart, ref dstToStart);
		polar(te - fe, tn - fn, ref lineBrg, ref dstLength);
		// perpBrg is always exactly 90 degrees from lineBrg, so brgint never meets its parallel
		// case here.
		perpBrg = lineBrg + 90.0;
		brgint(lineBrg, perpBrg, brgToStart, dstToStart, ref dstFromStart, ref offset);
		return offset;
	}

	public static double perpoffs(PointF cur, PointF f, PointF t, ref double dstFromStart, ref double dstl, ref float brga)
	{
		return perpoffsF(cur.X, cur.Y, f.X, f.Y, t.X, t.Y, ref dstFromStart, ref dstl, ref brga);
	}

	public static float perpoffs(float cure, float curn, float fe, float fn, float te, float tn, ref double dstFromStart, ref double dstl, ref float brga)
	{
		return (float)perpoffsF(cure, curn, fe, fn, te, tn, ref dstFromStart, ref dstl, ref brga);
	}

	public static double perpoffs(PointW currentPoint, PointW from, PointW to, ref double dstFromStart, ref double dstl, ref float brga)
	{
		return perpoffsF(currentPoint.e, currentPoint.n, from.e, from.n, to.e, to.n, ref dstFromStart, ref dstl, ref brga);
	}

	public static double perpoffs(PointD currentPoint, PointD from, PointD to, ref double dstFromStart, ref double dstl, ref float brga)
	{
		return perpoffsF(currentPoint.X, currentPoint.Y, from.X, from.Y, to.X, to.Y, ref dstFromStart, ref dstl, ref brga);
	}

	/// <summary>
	/// Float-bearing twin of the double perpoffs; only the bearings are float, while the distances
	/// and the offset stay double.
	/// </summary>
	public static double perpoffsF(double cure, double curn, double fe, double fn, double te, double tn, ref double dstFromStart, ref double dstLength, ref float lineBrg)
	{
		float perpBrg = 0f;
		float brgToStart = 0f;
		double offset = 0.0;
		double dstToStart = 0.0;
		polarF(fe - cure, fn - curn, ref brgToStart, ref dstToStart);
		polarF(te - fe, tn - fn, ref lineBrg, ref dstLength);
		perpBrg = lineBrg + 90f;
		brgint(lineBrg, perpBrg, brgToStart, dstToStart, ref dstFromStart, ref offset);
		return offset;
	}

	/// <summary>
	/// With r, s and t from line_formula, gives the signed distance of (x, y) from that line,
	/// because r and s are scaled to unit length.
	/// </summary>
	public static double perp_offset(double r, double s, double t, double x, double y)
	{
		return r * x + s * y + t;
	}

	/// <summary>
	/// Gives a point on the arc from fpt to topt about cpt, which sweeps toward decreasing bearings
	/// (fromBrg - toBrg, plus 360 when that is not positive). Index 0 gives the arc's midpoint.
	/// Index k gives the point k steps of 1/72 of the circle (5 degrees) past fpt, or null once
	/// that passes the end. e.g. fpt at bearing 90, topt at 0, radius 10: index 0 gives bearing 45,
	/// index 3 gives 75 and index 19 (95 degrees) gives null. The radius used is the distance from
	/// cpt to topt.
	/// </summary>
	public static PointD GetArcHandle(int index, PointD fpt, PointD cpt, PointD topt)
	{
		double handleBrg = 0.0;
		double fromBrg = 0.0;
		double toBrg = 0.0;
		double radius = 0.0;
		double angleDeg = 0.0;
		PointD result = new PointD();
		polar(fpt.X - cpt.X, fpt.Y - cpt.Y, ref fromBrg, ref radius);
		polar(topt.X - cpt.X, topt.Y - cpt.Y, ref toBrg, ref radius);
		angleDeg = fromBrg - toBrg;
		if (angleDeg <= 0.0)
		{
			angleDeg += 360.0;
		}
		double circumference = Math.PI * 2.0 * radius;
		double arcLength = angleDeg * 2.0 * Math.PI * radius / 360.0;
		double lengthAlongArc = arcLength / 2.0;
		double stepLength = circumference / 72.0;
		double fe = cpt.X;
		double fn = cpt.Y;
		if (index == 0)
		{
			angleDeg = lengthAlongArc / radius * (180.0 / Math.PI);
			handleBrg = fromBrg - angleDeg;
		}
		else
		{
			lengthAlongArc = stepLength;
			angleDeg = lengthAlongArc / radius * (180.0 / Math.PI);
			handleBrg = fromBrg - angleDeg;
			// The loop adds one step for each index before index is reached, so the first step set
			// above plus index - 1 more make index steps in all.
			for (int i = 1; i < 72; i++)
			{
				if (i == index)
				{
					break;
				}
				lengthAlongArc += stepLength;
				if (lengthAlongArc > arcLength)
				{
					return null;
				}
				angleDeg = lengthAlongArc / radius * (180.0 / Math.PI);
				handleBrg = fromBrg - angleDeg;
			}
		}
		// A zero radius makes traverse fail, and the returned point keeps its default coordinates.
		if (traverse(handleBrg, radius, ref fe, ref fn))
		{
			result.X = fe;
			result.Y = fn;
		}
		return result;
	}

	public static bool IsPointOnArc(PointD from, PointD to, PointD cen, PointD point, bool arcCW)
	{
		return IsPointOnArc(from, to, cen, point.X, point.Y, arcCW);
	}

	/// <summary>
	/// A clockwise arc is tested as the anticlockwise arc from to back to from, so the core check
	/// only handles decreasing bearings; the tolerance is the point tolerance.
	/// </summary>
	public static bool IsPointOnArc(PointD from, PointD to, PointD cen, double pointX, double pointY, bool arcCW)
	{
		double x = 0.0;
		double y = 0.0;
		if (arcCW)
		{
			return IsPointOnArc(to, from, cen, pointX, pointY, 0.00099, ref x, ref y);
		}
		return IsPointOnArc(from, to, cen, pointX, pointY, 0.00099, ref x, ref y);
	}

	/// <summary>
	/// Uses the direction and the centre stored on nodeTo; a clockwise node has its ends swapped in
	/// the same way.
	/// </summary>
	public static bool IsPointOnArc(DrawPathNode nodeFrom, DrawPathNode nodeTo, double pointX, double pointY, double offset, ref double resX, ref double resY)
	{
		if (nodeTo.IsCW)
		{
			return IsPointOnArc(nodeTo.GetPointD(), nodeFrom.GetPointD(), nodeTo.GetCentrePointD(), pointX, pointY, offset, ref resX, ref resY);
		}
		return IsPointOnArc(nodeFrom.GetPointD(), nodeTo.GetPointD(), nodeTo.GetCentrePointD(), pointX, pointY, offset, ref resX, ref resY);
	}

	public static bool IsPointOnArc(PointW from, PointW to, PointW cen, double e, double n)
	{
		return IsPointOnArc(from, to, cen, e, n, 0.001);
	}

	public static bool IsPointOnArc(PointW from, PointW to, PointW cen, double e, double n, double tolerance)
	{
		// A point that fails Tools.InRange is rejected before any geometry is done.
		if (!Tools.InRange(e, n))
		{
			return false;
		}
		double resX = 0.0;
		double resY = 0.0;
		return IsPointOnArc(from.ToPointD(), to.ToPointD(), cen.ToPointD(), e, n, tolerance, ref resX, ref resY);
	}

	/// <summary>
	/// A point matching either end returns itself. Otherwise PerpendicularOffsetArc gives the
	/// radial offset and the arc length from from to the point. The point is accepted when the
	/// offset is within tolerance and that length is no less than the negated offset, since a point
	/// outside the sweep has been pushed negative there. Coincident ends, a full circle, skip the
	/// length test. An accepted point is projected onto the circle along its bearing from cen, at
	/// the radius of the to end, and written to resX and resY.
	/// </summary>
	public static bool IsPointOnArc(PointD from, PointD to, PointD cen, double e, double n, double tolerance, ref double resX, ref double resY)
	{
		if (from.IsEqual(e, n) || to.IsEqual(e, n))
		{
			resX = e;
			resY = n;
			return true;
		}
		bool endsEqual = from.IsEqual(to);
		double lengthFromPt = 0.0;
		double fb = 0.0;
		resX = 0.0;
		resY = 0.0;
		double radialOffset = PerpendicularOffsetArc(e, n, from, to, cen, ref lengthFromPt, ref fb, ref resX, ref resY);
		if (islessthan(Math.Abs(radialOffset), tolerance) && ((iszero(lengthFromPt) || lengthFromPt > 0.0 - radialOffset) | endsEqual))
		{
			double brgcin = 0.0;
			polar(e, n, cen.X, cen.Y, ref brgcin, ref fb);
			fb = distance(to, cen);
			resX = cen.X;
			resY = cen.Y;
			traverse(brgcin, fb, ref resX, ref resY);
			return true;
		}
		return false;
	}

	public static double PerpendicularOffsetArc(PointD point, PointD fpt, PointD topt, PointD cpt, ref double lengthFromPt, ref double lengthToPt, ref double newe, ref double newn)
	{
		return PerpendicularOffsetArc(point.X, point.Y, fpt, topt, cpt, ref lengthFromPt, ref lengthToPt, ref newe, ref newn);
	}

	/// <summary>
	/// The radial offset is the point's distance from cpt minus the radius at fpt, so a positive
	/// value means outside the circle. lengthFromPt runs from fpt toward decreasing bearings to the
	/// point, and lengthToPt runs on from there to topt. A point inside the sweep gives two lengths
	/// summing to the arc length. A point outside gives a sum over one circumference, and both
	/// lengths then lose a circumference. e.g. radius 10, fpt at 90, topt at 0: a point at 45 gives
	/// 7.85 and 7.85, while one at 180 gives 47.1 and 31.4, which become -15.7 and -31.4.
	/// </summary>
	public static double PerpendicularOffsetArc(double pteast, double ptnorth, PointD fpt, PointD topt, PointD cpt, ref double lengthFromPt, ref double lengthToPt, ref double newe, ref double newn)
	{
		double radialOffset = 0.0;
		double fromBrg = 0.0;
		double toBrg = 0.0;
		double radius = 0.0;
		double brgcin = 0.0;
		polar(pteast - cpt.X, ptnorth - cpt.Y, ref brgcin, ref radialOffset);
		polar(fpt.X - cpt.X, fpt.Y - cpt.Y, ref fromBrg, ref radius);
		radialOffset -= radius;
		iszero(radialOffset);
		double angleDeg = degrees(fromBrg - brgcin);
		lengthFromPt = angleDeg * 2.0 * Math.PI * radius / 360.0;
		polar(topt.X - cpt.X, topt.Y - cpt.Y, ref toBrg, ref radius);
		angleDeg = degrees(brgcin - toBrg);
		// A point less than 0.00099 degrees short of a full turn from topt counts as being at
		// topt; this branch sets no projection, so newe and newn keep what the caller passed.
		if (issamepoint(angleDeg, 360.0))
		{
			lengthToPt = 0.0;
		}
		else
		{
			lengthToPt = angleDeg * 2.0 * Math.PI * radius / 360.0;
			// coord overwrites newe and newn with the offset from the centre, not with the
			// absolute position.
			coord(brgcin, radius, ref newe, ref newn);
			double circumference = Math.PI * 2.0 * radius;
			if (lengthFromPt + lengthToPt > circumference)
			{
				lengthFromPt -= circumference;
				lengthToPt -= circumference;
			}
		}
		return radialOffset;
	}

	/// <summary>
	/// Clockwise when the code is CW ('3') or PATHCW ('C').
	/// </summary>
	public static bool IsArcCW(char arctype)
	{
		if (arctype != '3')
		{
			return arctype == 'C';
		}
		return true;
	}

	/// <summary>
	/// False only for the path arc codes 'A' and 'C'; every other code, including '2' and '3',
	/// counts as a line here.
	/// </summary>
	public static bool IsLine(char arctype)
	{
		if (arctype != 'A')
		{
			return arctype != 'C';
		}
		return false;
	}

	public static ArrayList arc_segment(int segments, PointW apt, PointW bpt, PointW cpt, char typeCode)
	{
		return arc_segment(segments, 0.0, apt, bpt, cpt, typeCode);
	}

	/// <summary>
	/// Returns points along the arc about cpt as PointW values, with the start first and the end
	/// last. The sweep is always the one from apt's bearing down to bpt's. CCW ('2') walks it from
	/// apt through decreasing bearings, and any other code walks it backwards from bpt. segments =
	/// 72 means steps of 1/72 of the circle plus one extra step, other segment counts split the arc
	/// evenly, and a non-zero smoothEdgeLength sets the count to the arc length divided by it.
	/// </summary>
	public static ArrayList arc_segment(int segments, double smoothEdgeLength, PointW apt, PointW bpt, PointW cpt, char typeCode)
	{
		ArrayList points = new ArrayList();
		double rad = 0.0;
		double angleDeg = 0.0;
		double frbrg = 0.0;
		double hab = 0.0;
		double tobrg = 0.0;
		double lengthAlongArc = 0.0;
		double direction = 1.0;
		int stepCount = 1;
		double east = 0.0;
		double north = 0.0;
		double startE = apt.e;
		double startN = apt.n;
		double endE = bpt.e;
		double endN = bpt.n;
		polar(apt.e - cpt.e, apt.n - cpt.n, ref frbrg, ref rad);
		polar(bpt.e - cpt.e, bpt.n - cpt.n, ref tobrg, ref rad);
		east = cpt.e;
		north = cpt.n;
		// Equal from and to bearings make arc_length add a full turn, so this gives the whole
		// circumference.
		double circumference = arc_length(rad, frbrg, frbrg);
		double arcLength = arc_length(rad, frbrg, tobrg);
		hab = frbrg;
		if (typeCode == '2')
		{
			direction = -1.0;
		}
		else
		{
			startE = bpt.e;
			startN = bpt.n;
			endE = apt.e;
			endN = apt.n;
			hab = tobrg;
		}
		points.Add(new PointW(startE, startN));
		double stepLength = 0.0;
		if (iszero(smoothEdgeLength))
		{
			// e.g. radius 10 and a 92 degree sweep: 5 degree steps of 0.8727 fit 18.4 times,
			// giving 19 steps.
			if (segments == 72)
			{
				stepLength = Math.Abs(circumference / segments);
				stepCount = (int)Math.Abs(arcLength / stepLength) + 1;
			}
			else
			{
				stepLength = Math.Abs(arcLength / segments);
				stepCount = segments;
			}
		}
		else
		{
			stepCount = (int)Math.Abs(arcLength / smoothEdgeLength);
		}
		// The step is recomputed so that stepCount equal steps cover the arc exactly; in the
		// example each step becomes 16.057 / 19 = 0.845.
		stepLength = arcLength / stepCount;
		for (int i = 0; i < stepCount; i++)
		{
			lengthAlongArc += stepLength;
			angleDeg = lengthAlongArc / rad * (180.0 / Math.PI);
			coord(degrees(hab + angleDeg * direction), rad, ref east, ref north);
			east += cpt.e;
			north += cpt.n;
			// Once the walk reaches the arc length the loop stops without adding that point,
			// because the end point is appended below.
			if (!(lengthAlongArc < arcLength))
			{
				break;
			}
			points.Add(new PointW(east, north));
		}
		PointW lastPoint = (PointW)points[points.Count - 1];
		// The end is appended unless the last generated point already lies within the point
		// tolerance of it.
		if (!iszerodistance(distance(lastPoint.e, lastPoint.n, endE, endN)))
		{
			points.Add(new PointW(endE, endN));
		}
		return points;
	}

	/// <summary>
	/// Finds the point a given arc distance from frbrg, turning toward decreasing bearings, or from
	/// tobrg toward increasing bearings when reverse is set. The radial leg is added to coord,
	/// which must hold the centre beforehand. Returns false when rad is within 1E-07 of zero.
	/// </summary>
	public static bool arcSegmentPoint(double distance, double rad, double frbrg, double tobrg, PointD coord, bool reverse)
	{
		double angleDeg = distance / rad * (180.0 / Math.PI);
		return traverse((!reverse) ? (frbrg - angleDeg) : (tobrg + angleDeg), rad, coord);
	}

	/// <summary>
	/// Same as above, adding the leg to east and north instead.
	/// </summary>
	public static bool arcSegmentPoint(double distance, double rad, double frbrg, double tobrg, ref double east, ref double north, bool reverse)
	{
		double angleDeg = distance / rad * (180.0 / Math.PI);
		return coordAddition((!reverse) ? (frbrg - angleDeg) : (tobrg + angleDeg), rad, ref east, ref north);
	}

	public static bool ValidDecimal(double data)
	{
		return true;
	}

	public static bool ValidDecimal(PointD data)
	{
		return true;
	}

	/// <summary>
	/// Finds the circle through three points, solved in decimal. The centre is copied into the
	/// centre argument and the radius is returned; collinear points give radius 0 and copy 0, 0.
	/// </summary>
	public static double centre(PointD from, PointD mid, PointD to, PointD centre)
	{
		double r = 0.0;
		if (ValidDecimal(from) && ValidDecimal(mid) && ValidDecimal(to))
		{
			decimal[] x = new decimal[3]
			{
				(decimal)from.X,
				(decimal)mid.X,
				(decimal)to.X
			};
			decimal[] y = new decimal[3]
			{
				(decimal)from.Y,
				(decimal)mid.Y,
				(decimal)to.Y
			};
			decimal xc = default(decimal);
			decimal yc = default(decimal);
			SurveyMaths.centre(x, y, ref xc, ref yc, ref r);
			centre.Copy((double)xc, (double)yc);
		}
		return r;
	}

	/// <summary>
	/// Same as above, with the centre written to xc and yc. These are passed into the solver, so on
	/// collinear input xc keeps its incoming value and yc becomes 0.
	/// </summary>
	public static void centre(PointD from, PointD mid, PointD to, ref double xc, ref double yc, ref double r)
	{
		if (ValidDecimal(from) && ValidDecimal(mid) && ValidDecimal(to))
		{
			decimal[] x = new decimal[3]
			{
				(decimal)from.X,
				(decimal)mid.X,
				(decimal)to.X
			};
			decimal[] y = new decimal[3]
			{
				(decimal)from.Y,
				(decimal)mid.Y,
				(decimal)to.Y
			};
			decimal xcDecimal = (decimal)xc;
			decimal ycDecimal = (decimal)yc;
			centre(x, y, ref xcDecimal, ref ycDecimal, ref r);
			xc = (double)xcDecimal;
			yc = (double)ycDecimal;
		}
	}

	public static void centre(double fromx, double fromy, double midx, double midy, double tox, double toy, ref double xc, ref double yc, ref double r)
	{
		if (ValidDecimal(fromx) && ValidDecimal(fromy) && ValidDecimal(midx) && ValidDecimal(midy) && ValidDecimal(tox) && ValidDecimal(toy))
		{
			decimal[] x = new decimal[3]
			{
				(decimal)fromx,
				(decimal)midx,
				(decimal)tox
			};
			decimal[] y = new decimal[3]
			{
				(decimal)fromy,
				(decimal)midy,
				(decimal)toy
			};
			decimal xcDecimal = (decimal)xc;
			decimal ycDecimal = (decimal)yc;
			centre(x, y, ref xcDecimal, ref ycDecimal, ref r);
			xc = (double)xcDecimal;
			yc = (double)ycDecimal;
		}
	}

	/// <summary>
	/// Solves the two perpendicular-bisector equations 2(x0-x1)xc + 2(y0-y1)yc = x0²-x1²+y0²-y1²,
	/// and the same for points 1 and 2, in decimal. Each equation is scaled by the other's x
	/// coefficient, so subtracting them cancels xc and leaves yc. xc then comes from the first
	/// equation, and r is the distance to point 0. e.g. (0,10), (10,0) and (0,-10) give yc 0, xc 0
	/// and r 10.
	/// </summary>
	public static void centre(decimal[] x, decimal[] y, ref decimal xc, ref decimal yc, ref double r)
	{
		// Any exception, such as decimal overflow or division by zero, ends the solve silently
		// with the outputs as last set.
		try
		{
			decimal[] xSquareDiffs = new decimal[2]
			{
				new decimal(0, 0, 0, isNegative: false, 1),
				new decimal(0, 0, 0, isNegative: false, 1)
			};
			decimal[] xCoeffs = new decimal[2]
			{
				new decimal(0, 0, 0, isNegative: false, 1),
				new decimal(0, 0, 0, isNegative: false, 1)
			};
			decimal[] ySquareDiffs = new decimal[2]
			{
				new decimal(0, 0, 0, isNegative: false, 1),
				new decimal(0, 0, 0, isNegative: false, 1)
			};
			decimal[] yCoeffs = new decimal[2]
			{
				new decimal(0, 0, 0, isNegative: false, 1),
				new decimal(0, 0, 0, isNegative: false, 1)
			};
			decimal[] constants = new decimal[2]
			{
				new decimal(0, 0, 0, isNegative: false, 1),
				new decimal(0, 0, 0, isNegative: false, 1)
			};
			decimal num = x[0];
			decimal num2 = y[0];
			int pointsSwapped = 0;
			xCoeffs[0] = 2.0m * x[0] - 2.0m * x[1];
			// If points 0 and 1 share an x value, the first equation cannot give xc. Points 0 and
			// 2 are then swapped for the solve and swapped back at the end, leaving the caller's
			// arrays as passed.
			if (iszero(xCoeffs[0]))
			{
				num = x[2];
				num2 = y[2];
				x[2] = x[0];
				y[2] = y[0];
				x[0] = num;
				y[0] = num2;
				xCoeffs[0] = 2.0m * x[0] - 2.0m * x[1];
				pointsSwapped = 1;
			}
			xSquareDiffs[0] = x[0] * x[0] - x[1] * x[1];
			ySquareDiffs[0] = y[0] * y[0] - y[1] * y[1];
			yCoeffs[0] = 2.0m * y[0] - 2.0m * y[1];
			xSquareDiffs[1] = x[1] * x[1] - x[2] * x[2];
			xCoeffs[1] = 2.0m * x[1] - 2.0m * x[2];
			ySquareDiffs[1] = y[1] * y[1] - y[2] * y[2];
			yCoeffs[1] = 2.0m * y[1] - 2.0m * y[2];
			constants[0] = xSquareDiffs[0] + ySquareDiffs[0];
			constants[1] = xSquareDiffs[1] + ySquareDiffs[1];
			decimal firstConstant = constants[0];
			decimal firstYCoeff = yCoeffs[0];
			constants[0] *= xCoeffs[1];
			yCoeffs[0] *= xCoeffs[1];
			constants[1] *= xCoeffs[0];
			yCoeffs[1] *= xCoeffs[0];
			// Equal scaled y coefficients mean the points are collinear or two of them coincide;
			// yc and r are then zeroed and xc is left as passed.
			if (iszero(yCoeffs[0] - yCoeffs[1]))
			{
				yc = default(decimal);
				r = 0.0;
				return;
			}
			yc = (constants[0] - constants[1]) / (yCoeffs[0] - yCoeffs[1]);
			xc = (firstConstant - yc * firstYCoeff) / xCoeffs[0];
			num = num - xc;
			num2 = num2 - yc;
			double dx = (double)num;
			double dy = (double)num2;
			r = Math.Sqrt(dx * dx + dy * dy);
			if (pointsSwapped > 0)
			{
				num = x[2];
				num2 = y[2];
				x[2] = x[0];
				y[2] = y[0];
				x[0] = num;
				y[0] = num2;
			}
		}
		catch
		{
		}
	}

	/// <summary>
	/// Arc length from the from point round to the to point about the centre; the radius is the
	/// centre's distance to the to point.
	/// </summary>
	public static double arc_length(double fe, double fn, double te, double tn, double ce, double cn)
	{
		double distance = 0.0;
		double toBearing = 0.0;
		double bearing = 0.0;
		polar(fe - ce, fn - cn, ref bearing, ref distance);
		polar(te - ce, tn - cn, ref toBearing, ref distance);
		return arc_length(distance, bearing, toBearing);
	}

	/// <summary>
	/// The sweep runs from frbrg down to tobrg: e.g. radius 10 from 90 to 0 gives 15.708, while 0
	/// to 90 gives -90 + 360 = 270 degrees, or 47.12. Equal bearings give a full circle.
	/// </summary>
	public static double arc_length(double rad, double frbrg, double tobrg)
	{
		double sweepDeg = frbrg - tobrg;
		if (issamebearing(sweepDeg, 0.0) || sweepDeg < 0.0)
		{
			sweepDeg += 360.0;
		}
		return sweepDeg * 2.0 * Math.PI * rad / 360.0;
	}

	/// <summary>
	/// Each arcs_intersect call returns one crossing of the two circles, and swapping the roles of
	/// the centres and radii gives the other. A miss, or two identical circles (code 2), returns
	/// false.
	/// </summary>
	public static bool arc_arc_intersection(double radiusB, double radiusA, double ea, double na, double eb, double nb, ref double e1, ref double n1, ref double e2, ref double n2)
	{
		if (arcs_intersect(radiusB, radiusA, ea, na, eb, nb, ref e1, ref n1) != 1)
		{
			return false;
		}
		if (arcs_intersect(radiusA, radiusB, eb, nb, ea, na, ref e2, ref n2) != 1)
		{
			return false;
		}
		return true;
	}

	public static int arcs_intersect(double d2, double d3, PointD a, PointD b, ref double ec, ref double nc)
	{
		return arcs_intersect(d2, d3, a.X, a.Y, b.X, b.Y, ref ec, ref nc);
	}

	/// <summary>
	/// Finds a point at distance d3 from A and d2 from B. The law of cosines gives the angle at A
	/// between AB and AC. The A-to-B offset, scaled to length d3, is then rotated anticlockwise in
	/// east/north by that angle. Returns 2 for identical circles, 0 when the circles are too far
	/// apart or one lies inside the other, and 1 otherwise. e.g. A (0,0), B (10,0), both radii 10:
	/// cos is 0.5, the angle is 60 degrees and the point is (5, 8.66).
	/// </summary>
	public static int arcs_intersect(double d2, double d3, double ea, double na, double eb, double nb, ref double ec, ref double nc)
	{
		double dx = eb - ea;
		double dy = nb - na;
		if (iszero(Math.Abs(d2 - d3)) && iszero(dx) && iszero(dy))
		{
			return 2;
		}
		double centreDist = distance(dx, dy);
		if (islessthan(d2 + d3, centreDist) || isgreaterthan(Math.Abs(d2 - d3), centreDist))
		{
			return 0;
		}
		double angleRad = Math.Acos((d3 * d3 - d2 * d2 + centreDist * centreDist) / (2.0 * d3 * centreDist));
		ec = ea + d3 / centreDist * (dx * Math.Cos(angleRad) - dy * Math.Sin(angleRad));
		nc = na + d3 / centreDist * (dx * Math.Sin(angleRad) + dy * Math.Cos(angleRad));
		return 1;
	}

	public static int arc_line_intersects(double brgcin, double rad, double centerEast, double centreNorth, double ea, double na, ref double e1, ref double n1, ref double e2, ref double n2)
	{
		return arc_line_intersects(brgcin, rad, centerEast, centreNorth, ea, na, ref e1, ref n1, ref e2, ref n2, allowTangents: true);
	}

	/// <summary>
	/// The line passes through (ea, na) at bearing brgcin. alongDist is the distance along the line to
	/// the foot of the perpendicular from the centre, and perpDist is the perpendicular distance.
	/// Tangency is judged within 0.0005. With allowTangents false, a tangent counts as no
	/// intersection.
	/// </summary>
	public static int arc_line_intersects(double brgcin, double rad, double centerEast, double centreNorth, double ea, double na, ref double e1, ref double n1, ref double e2, ref double n2, bool allowTangents)
	{
		double alongDist = 0.0;
		double perpDist = 0.0;
		double dn = 0.0;
		double brgRad = degtorad(brgcin);
		double de = centerEast - ea;
		dn = centreNorth - na;
		// alongDist projects the centre offset onto the line's unit direction (the sine and cosine
		// of the bearing), and perpDist projects it onto the direction a quarter turn from that.
		alongDist = de * Math.Sin(brgRad) + dn * Math.Cos(brgRad);
		perpDist = de * Math.Cos(brgRad) - dn * Math.Sin(brgRad);
		if (!allowTangents)
		{
			if (isequal(rad, Math.Abs(perpDist), 0.0005) || islessthan(rad, Math.Abs(perpDist)))
			{
				return 0;
			}
		}
		else if (!isequal(rad, Math.Abs(perpDist), 0.0005) && islessthan(rad, Math.Abs(perpDist)))
		{
			return 0;
		}
		// Clamping at zero stops a near tangent, where rad may be just below the perpendicular
		// distance, from taking the root of a negative; both points then coincide.
		double halfChord = Math.Sqrt(Math.Max(0.0, rad * rad - perpDist * perpDist));
		e1 = ea + (alongDist - halfChord) * Math.Sin(brgRad);
		n1 = na + (alongDist - halfChord) * Math.Cos(brgRad);
		e2 = ea + (alongDist + halfChord) * Math.Sin(brgRad);
		n2 = na + (alongDist + halfChord) * Math.Cos(brgRad);
		return 1;
	}

	/// <summary>
	/// Coincident ends count as a full circle and accept any point. Bearings are taken from each
	/// point toward the centre, each a half turn from the centre-outward bearing, and all three are
	/// turned alike before included_angle tests the point.
	/// </summary>
	public static bool arc_point_is_within_included_angle(PointW from, PointW to, PointW centre, PointW point)
	{
		if (issamepoint(from.e, to.e) && issamepoint(from.n, to.n))
		{
			return true;
		}
		double dist = 0.0;
		double fromBrg = 0.0;
		double toBrg = 0.0;
		double pointBrg = 0.0;
		polar(centre.e - from.e, centre.n - from.n, ref fromBrg, ref dist);
		polar(centre.e - to.e, centre.n - to.n, ref toBrg, ref dist);
		polar(centre.e - point.e, centre.n - point.n, ref pointBrg, ref dist);
		return included_angle(fromBrg, toBrg, pointBrg) != 0;
	}

	/// <summary>
	/// polar here takes the second point of each pair as the start, so each bearing runs from the
	/// second point to the first. The lines count as parallel when the bearings match within the
	/// bearing tolerance either way round; the distances go into a discarded variable.
	/// </summary>
	public static bool ParallelLines(double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4)
	{
		double brg = 0.0;
		double firstBrg = 0.0;
		double secondBrg = 0.0;
		polar(x1, y1, x2, y2, ref firstBrg, ref brg);
		polar(x3, y3, x4, y4, ref secondBrg, ref brg);
		if (issamebearing(firstBrg, secondBrg) || issamebearing(firstBrg, degrees(secondBrg - 180.0)))
		{
			return true;
		}
		return false;
	}

	public static PointD midpoint(double startX, double startY, double endX, double endY)
	{
		return new PointD((endX - startX) / 2.0 + startX, (endY - startY) / 2.0 + startY);
	}

	public static void midpoint(double startX, double startY, double endX, double endY, ref double mide, ref double midn)
	{
		mide = (endX - startX) / 2.0 + startX;
		midn = (endY - startY) / 2.0 + startY;
	}

	/// <summary>
	/// Integer division truncates toward zero, so (0,0) and (3,3) give (1,1).
	/// </summary>
	public static PointI midpoint(PointI start, PointI end)
	{
		return new PointI((end.X - start.X) / 2 + start.X, (end.Y - start.Y) / 2 + start.Y);
	}

	public static PointD midpoint(PointD start, PointD end)
	{
		return new PointD((end.X - start.X) / 2.0 + start.X, (end.Y - start.Y) / 2.0 + start.Y);
	}

	public static PointW midpoint(PointW start, PointW end)
	{
		return new PointW((end.e - start.e) / 2.0 + start.e, (end.n - start.n) / 2.0 + start.n);
	}

	/// <summary>
	/// Splits a leg of length dstc on bearing brgc into amounts dsta along brga and dstb along
	/// brgb, such that the two together with the leg close to zero; they describe the leg's
	/// reverse. Returns -1 and leaves the outputs untouched when brga and brgb are the same or
	/// opposite.
	/// </summary>
	public static int brgint(double brga, double brgb, double brgc, double dstc, ref double dsta, ref double dstb)
	{
		int result = 0;
		if (!iszero(brgb - brga) && !isequal(Math.Abs(brgb - brga), 360.0) && !isequal(Math.Abs(brgb - brga), 180.0))
		{
			brga = degtorad(brga);
			brgb = degtorad(brgb);
			brgc = degtorad(brgc);
			dstb = (0.0 - dstc) * Math.Sin(brgc - brga) / Math.Sin(brgb - brga);
			dsta = 0.0 - dstb * Math.Cos(brgb - brga) - dstc * Math.Cos(brgc - brga);
		}
		else
		{
			result = -1;
		}
		return result;
	}

	public static double line_formula(PointW p1, PointW p2, ref double r, ref double s)
	{
		return line_formula(p1.e, p1.n, p2.e, p2.n, ref r, ref s);
	}

	/// <summary>
	/// r and s form the unit normal of the line, and the returned t completes r x + s y + t = 0, so
	/// perp_offset gives a signed distance. e.g. (0,0) to (10,0) gives r 0, s -1 and t 0. A
	/// zero-length line is divided by 1E-14 instead of zero.
	/// </summary>
	public static double line_formula(double x1, double y1, double x2, double y2, ref double r, ref double s)
	{
		double lineLength = 0.0;
		r = y2 - y1;
		s = x1 - x2;
		lineLength = Math.Sqrt(r * r + s * s);
		if (iszero(lineLength))
		{
			lineLength = 1E-14;
		}
		s /= lineLength;
		r /= lineLength;
		return (y1 * x2 - x1 * y2) / lineLength;
	}

	/// <summary>
	/// Solves r1 x + s1 y + t1 = 0 and r2 x + s2 y + t2 = 0 by Cramer's rule. Returns 0 and leaves
	/// x and y alone when the determinant is under about 2E-07 in size, which means the lines are
	/// parallel.
	/// </summary>
	public static int intersection(double r1, double s1, double t1, double r2, double s2, double t2, ref double x, ref double y)
	{
		double determinant = s2 * r1 - s1 * r2;
		if (islessthan(Math.Abs(determinant), 1E-07))
		{
			return 0;
		}
		x = (s1 * t2 - s2 * t1) / determinant;
		y = (t1 * r2 - t2 * r1) / determinant;
		return 1;
	}

	/// <summary>
	/// lines holds the first segment at indexes 0 and 1 and the second at 2 and 3. The solved point
	/// is copied into returnPointW whether or not an intersection was found.
	/// </summary>
	public static bool linesIntersect(PointW[] lines, PointW returnPointW, bool returnpoint, bool extendA, bool extendB)
	{
		double x = 0.0;
		double y = 0.0;
		bool result = linesIntersect(lines[0].e, lines[0].n, lines[1].e, lines[1].n, lines[2].e, lines[2].n, lines[3].e, lines[3].n, ref x, ref y, returnpoint, extendA, extendB);
		returnPointW.Copy(x, y);
		return result;
	}

	/// <summary>
	/// A first line of three points is taken from its first point to its third.
	/// </summary>
	public static bool linesIntersect(Base.Drawing.PointF[] line1, Base.Drawing.PointF[] line2)
	{
		double x = 0.0;
		double y = 0.0;
		if (line1.Length == 3)
		{
			return linesIntersect(line1[0].X, line1[0].Y, line1[2].X, line1[2].Y, line2[0].X, line2[0].Y, line2[1].X, line2[1].Y, ref x, ref y, returnpoint: false, extendA: false, extendB: false);
		}
		return linesIntersect(line1[0].X, line1[0].Y, line1[1].X, line1[1].Y, line2[0].X, line2[0].Y, line2[1].X, line2[1].Y, ref x, ref y, returnpoint: false, extendA: false, extendB: false);
	}

	public static bool linesIntersectExtendBoth(PointD[] lines, ref double x, ref double y)
	{
		return linesIntersect(lines, ref x, ref y, returnpoint: true, extendA: true, extendB: true);
	}

	public static bool linesIntersectExtendNeither(PointD[] lines, ref double x, ref double y)
	{
		return linesIntersect(lines, ref x, ref y, returnpoint: true, extendA: false, extendB: false);
	}

	public static bool linesIntersect(PointD[] lines, ref double x, ref double y, bool returnpoint, bool extendA, bool extendB)
	{
		x = (y = 0.0);
		return linesIntersect(lines[0].X, lines[0].Y, lines[1].X, lines[1].Y, lines[2].X, lines[2].Y, lines[3].X, lines[3].Y, ref x, ref y, returnpoint, extendA, extendB);
	}

	/// <summary>
	/// Copies the crossing into crossPoint only when the closed segments meet.
	/// </summary>
	public static bool linesIntersectAndCross(PointD fromA, PointD toA, PointD fromB, PointD toB, PointD crossPoint)
	{
		double x = 0.0;
		double y = 0.0;
		if (linesIntersect(fromA.X, fromA.Y, toA.X, toA.Y, fromB.X, fromB.Y, toB.X, toB.Y, ref x, ref y, returnpoint: true, extendA: false, extendB: false))
		{
			crossPoint.Copy(x, y);
			return true;
		}
		return false;
	}

	public static bool linesIntersectAndCross(double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4)
	{
		double crossX = 0.0;
		double crossY = 0.0;
		return linesIntersectAndCross(x1, y1, x2, y2, x3, y3, x4, y4, ref crossX, ref crossY);
	}

	/// <summary>
	/// A meeting at any segment end, within the point tolerance, is rejected, so only interior
	/// crossings count; x and y still hold the point that was found.
	/// </summary>
	public static bool linesIntersectAndCross(double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4, ref double x, ref double y)
	{
		x = (y = 0.0);
		if (linesIntersect(x1, y1, x2, y2, x3, y3, x4, y4, ref x, ref y, returnpoint: true, extendA: false, extendB: false))
		{
			if ((issamepoint(x1, x) && issamepoint(y1, y)) || (issamepoint(x2, x) && issamepoint(y2, y)) || (issamepoint(x3, x) && issamepoint(y3, y)) || (issamepoint(x4, x) && issamepoint(y4, y)))
			{
				return false;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// With inter null no point is requested, and the result only reports whether the segments
	/// meet.
	/// </summary>
	public static bool linesIntersect(double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4, PointD inter)
	{
		double x = 0.0;
		double y = 0.0;
		bool intersects = linesIntersect(x1, y1, x2, y2, x3, y3, x4, y4, ref x, ref y, inter != null, extendA: false, extendB: false);
		if (inter != null)
		{
			inter.Copy(x, y);
		}
		return intersects;
	}

	/// <summary>
	/// paramA and paramB are the parameters along A and B, where 0 is the start and 1 is the end, each
	/// with 1E-07 of slack. Only an exact zero determinant counts as parallel. When either line may
	/// be extended, the point on A is always written.
	/// </summary>
	public static bool linesIntersect(double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4, ref double x, ref double y, bool returnpoint, bool extendA, bool extendB)
	{
		double denominator = (y4 - y3) * (x2 - x1) - (x4 - x3) * (y2 - y1);
		if (denominator == 0.0)
		{
			return false;
		}
		double numeratorA = (x4 - x3) * (y1 - y3) - (y4 - y3) * (x1 - x3);
		double numeratorB = (x2 - x1) * (y1 - y3) - (y2 - y1) * (x1 - x3);
		double paramA = numeratorA / denominator;
		double paramB = numeratorB / denominator;
		if (!extendA && !isequal(paramA, 0.0) && !isequal(paramA, 1.0) && (paramA < 0.0 || paramA > 1.0))
		{
			return false;
		}
		if (!extendB && !isequal(paramB, 0.0) && !isequal(paramB, 1.0) && (paramB < 0.0 || paramB > 1.0))
		{
			return false;
		}
		// With extension the point on A is computed even when only B may extend; an unextended A
		// has already had its range checked above.
		if (extendA || extendB)
		{
			x = x1 + paramA * (x2 - x1);
			y = y1 + paramA * (y2 - y1);
			return Tools.InRange(x, y);
		}
		if ((isequal(paramA, 0.0) || paramA > 0.0) && (isequal(paramA, 1.0) || paramA < 1.0) && (isequal(paramB, 0.0) || paramB > 0.0) && (isequal(paramB, 1.0) || paramB < 1.0))
		{
			if (returnpoint)
			{
				x = x1 + paramA * (x2 - x1);
				y = y1 + paramA * (y2 - y1);
				return Tools.InRange(x, y);
			}
			return Tools.InRange(x1 + paramA * (x2 - x1), y1 + paramA * (y2 - y1));
		}
		return false;
	}

	/// <summary>
	/// Returns 1 when the edge crosses the point's northing going upward (frn at or below y, ton
	/// above) with the point on its left. Returns -1 when the edge crosses downward with the point
	/// on its right, and 0 otherwise. These are the per-edge steps of a winding-number count.
	/// </summary>
	public static int isLeft_On_Right_of_line(double fre, double frn, double toe, double ton, double x, double y)
	{
		if (frn <= y)
		{
			if (ton > y && isLeft(fre, frn, toe, ton, x, y) > 0)
			{
				return 1;
			}
		}
		else if (ton <= y && isLeft(fre, frn, toe, ton, x, y) < 0)
		{
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// Sign of the cross product of from-to with from-point: 1 for left, -1 for right, 0 within
	/// 1E-07. e.g. from (0,0), to (0,10) and point (-1,5) give 10, so the result is 1.
	/// </summary>
	public static int isLeft(double frome, double fromn, double toe, double ton, double p2e, double p2n)
	{
		double cross = (toe - frome) * (p2n - fromn) - (p2e - frome) * (ton - fromn);
		if (iszero(cross))
		{
			return 0;
		}
		if (cross > 0.0)
		{
			return 1;
		}
		return -1;
	}

	/// <summary>
	/// Collinearity check with a 0.005 tolerance.
	/// </summary>
	public static bool is_ColinearDgs(PointD midpoint, PointD from, PointD to)
	{
		return is_point_on_line(midpoint.X, midpoint.Y, from.X, from.Y, to.X, to.Y, 0.005);
	}

	public static bool is_point_on_line(PointD cur, PointD f, PointD t)
	{
		return is_point_on_line(cur.X, cur.Y, f.X, f.Y, t.X, t.Y, 0.00099);
	}

	public static bool is_point_on_line(double cure, double curn, double fe, double fn, double te, double tn)
	{
		return is_point_on_line(cure, curn, fe, fn, te, tn, 0.00099);
	}

	/// <summary>
	/// A point within tolerance of either end is accepted. Otherwise the perpendicular offset must
	/// be within tolerance, and the foot's distance from the start must lie strictly between
	/// -tolerance and the length plus tolerance.
	/// </summary>
	public static bool is_point_on_line(double cure, double curn, double fe, double fn, double te, double tn, double tolerance)
	{
		if (isequal(distance(fe, fn, cure, curn), 0.0, tolerance))
		{
			return true;
		}
		if (isequal(distance(te, tn, cure, curn), 0.0, tolerance))
		{
			return true;
		}
		double dstFromStart = 0.0;
		double dstl = 0.0;
		double brga = 0.0;
		if (isequal(perpoffs(cure, curn, fe, fn, te, tn, ref dstFromStart, ref dstl, ref brga), 0.0, tolerance) && dstFromStart > 0.0 - tolerance && dstFromStart < dstl + tolerance)
		{
			return true;
		}
		return false;
	}

	public static bool lineSegmentIntersectsRectangleEdge(Rectangle rect, PointI from, PointI to)
	{
		// The rectangle's Top is passed as the minimum y and its Bottom as the maximum.
		return lineSegmentIntersectsRectangleEdge(rect.Left, rect.Top, rect.Right, rect.Bottom, from.X, from.Y, to.X, to.Y);
	}

	/// <summary>
	/// Clips the segment's x span to the rectangle, finds the segment's y at the clipped ends, and
	/// clips that span to the rectangle's y range. Any overlap left means part of the segment lies
	/// in the rectangle, including a segment wholly inside it. Near-vertical segments keep their
	/// own y span.
	/// </summary>
	public static bool lineSegmentIntersectsRectangleEdge(double rectangleMinX, double rectangleMinY, double rectangleMaxX, double rectangleMaxY, double p1X, double p1Y, double p2X, double p2Y)
	{
		double minX = p1X;
		double maxX = p2X;
		if (p1X > p2X)
		{
			minX = p2X;
			maxX = p1X;
		}
		if (maxX > rectangleMaxX)
		{
			maxX = rectangleMaxX;
		}
		if (minX < rectangleMinX)
		{
			minX = rectangleMinX;
		}
		if (minX > maxX)
		{
			return false;
		}
		double minY = p1Y;
		double maxY = p2Y;
		double dx = p2X - p1X;
		if (Math.Abs(dx) > 1E-07)
		{
			double slope = (p2Y - p1Y) / dx;
			double intercept = p1Y - slope * p1X;
			minY = slope * minX + intercept;
			maxY = slope * maxX + intercept;
		}
		if (minY > maxY)
		{
			double formerMaxY = maxY;
			maxY = minY;
			minY = formerMaxY;
		}
		if (maxY > rectangleMaxY)
		{
			maxY = rectangleMaxY;
		}
		if (minY < rectangleMinY)
		{
			minY = rectangleMinY;
		}
		if (minY > maxY)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Each array holds the two ends of a line or arc at indexes 0 and 1, and an arc's centre at 2;
	/// an arc's radius is the distance from index 0 to the centre. Two lines meet at their extended
	/// intersection. Two arcs take the circle crossing nearer A's start when the closest end pair
	/// involves A[0], and nearer A's end otherwise. A line and an arc take the choice of
	/// line_arc_intersection_nearest_point_extend_line. interPoint is seeded with a line end first,
	/// so on failure it keeps that end.
	/// </summary>
	public static bool GetClosePoint(PointD interPoint, PointD[] lineArcPointsA, char ItemTypeA, PointD[] lineArcPointsB, char ItemTypeB)
	{
		double x = 0.0;
		double y = 0.0;
		double ax = 0.0;
		double ay = 0.0;
		if (ItemTypeA == ItemTypeB && ItemTypeA == '1')
		{
			if (linesIntersectExtendBoth(new PointD[4] { lineArcPointsA[0], lineArcPointsA[1], lineArcPointsB[0], lineArcPointsB[1] }, ref x, ref y))
			{
				interPoint.Copy(x, y);
				return true;
			}
		}
		else if (ItemTypeA != '1' && ItemTypeB != '1')
		{
			double radiusA = distance(lineArcPointsA[0], lineArcPointsA[2]);
			double radiusB = distance(lineArcPointsB[0], lineArcPointsB[2]);
			if (arcs_Intersect(lineArcPointsA[2], lineArcPointsB[2], radiusA, radiusB, ref x, ref y, ref ax, ref ay))
			{
				int closestPoints = GetClosestPoints(lineArcPointsA, lineArcPointsB);
				if (closestPoints == 0 || closestPoints == 1)
				{
					if (distance(lineArcPointsA[0], x, y) < distance(lineArcPointsA[0], ax, ay))
					{
						interPoint.Copy(x, y);
					}
					else
					{
						interPoint.Copy(ax, ay);
					}
				}
				else if (distance(lineArcPointsA[1], x, y) < distance(lineArcPointsA[1], ax, ay))
				{
					interPoint.Copy(x, y);
				}
				else
				{
					interPoint.Copy(ax, ay);
				}
				return true;
			}
		}
		else if (ItemTypeA == '1' && ItemTypeB != '1')
		{
			double radiusB = distance(lineArcPointsB[0], lineArcPointsB[2]);
			interPoint.Copy(lineArcPointsA[0]);
			if (line_arc_intersection_nearest_point_extend_line(lineArcPointsA[0], lineArcPointsA[1], lineArcPointsB[2], radiusB, interPoint))
			{
				return true;
			}
		}
		else if (ItemTypeB == '1' && ItemTypeA != '1')
		{
			double radiusA = distance(lineArcPointsA[0], lineArcPointsA[2]);
			interPoint.Copy(lineArcPointsB[1]);
			if (line_arc_intersection_nearest_point_extend_line(lineArcPointsB[0], lineArcPointsB[1], lineArcPointsA[2], radiusA, interPoint))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns which end pair is closest: 0 for A0-B0, 1 for A0-B1, 2 for A1-B0 and 3 for A1-B1.
	/// The best distance is padded by 0.0005 on each win, so a later pair must be more than 0.0005
	/// shorter to replace an earlier one.
	/// </summary>
	public static int GetClosestPoints(PointD[] lineArcPointsA, PointD[] lineArcPointsB)
	{
		double[] pairDistances = new double[4];
		double bestDistance = 9999999.999;
		int bestPair = 0;
		for (int i = 0; i < 4; i++)
		{
			switch (i)
			{
			case 0:
				pairDistances[0] = distance(lineArcPointsA[0], lineArcPointsB[0]);
				break;
			case 1:
				pairDistances[1] = distance(lineArcPointsA[0], lineArcPointsB[1]);
				break;
			case 2:
				pairDistances[2] = distance(lineArcPointsA[1], lineArcPointsB[0]);
				break;
			case 3:
				pairDistances[3] = distance(lineArcPointsA[1], lineArcPointsB[1]);
				break;
			}
			if (pairDistances[i] < bestDistance)
			{
				bestPair = i;
				bestDistance = pairDistances[i] + 0.0005;
			}
		}
		return bestPair;
	}

	/// <summary>
	/// True when the bearing is within one degree of the nearest of 0, 90, 180 and 270.
	/// </summary>
	public static bool IsBearingOrtho(float brg)
	{
		return (float)delta_brg(GetOrthoBearing(brg), brg) < 1f;
	}

	public static bool IsBearingOrtho(double brg)
	{
		return IsBearingOrtho((float)brg);
	}

	/// <summary>
	/// Returns the signed turn to the first snap bearing within 45 degrees rather than a bearing:
	/// e.g. 85 gives +5, since 85 + 5 lands on 90, and 95 gives -5. If no entry matches, the
	/// wrapped input is returned.
	/// </summary>
	public static float GetNearestOrthoSnapBearing(float brg)
	{
		float result = degrees(brg);
		for (int i = 0; i < SnapBrgConstants.Length; i++)
		{
			float delta = (float)delta_brg(brg, SnapBrgConstants[i]);
			if (delta <= 45f)
			{
				if (isequal(degrees(brg + delta), SnapBrgConstants[i]))
				{
					result = delta;
				}
				else
				{
					result = delta * -1f;
				}
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// e.g. 350 snaps to 0, since delta_brg folds that gap to 10; a bearing exactly 45 from two
	/// entries takes the earlier one.
	/// </summary>
	public static float GetOrthoBearing(float brg)
	{
		float result = degrees(brg);
		for (int i = 0; i < SnapBrgConstants.Length; i++)
		{
			if ((float)delta_brg(brg, SnapBrgConstants[i]) <= 45f)
			{
				result = SnapBrgConstants[i];
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Same cross product as isLeft, with a 1E-10 band; a positive value (p left of a to b) maps to
	/// TRI.LEFT, which is -1.
	/// </summary>
	public static int det(double ax, double ay, double bx, double by, double px, double py)
	{
		double determinant = ax * (by - py) - ay * (bx - px) + (bx * py - px * by);
		if (determinant > 1E-10)
		{
			return TRI.LEFT;
		}
		if (determinant < -1E-10)
		{
			return TRI.RITE;
		}
		return TRI.ON;
	}

	/// <summary>
	/// Floored modulus, so the result takes the sign of ipart: 370 gives 10 and -10 gives 350 for
	/// ipart 360.
	/// </summary>
	public static double modf(double orig, double ipart)
	{
		double quotient = orig / ipart;
		return orig - Math.Floor(quotient) * ipart;
	}

	/// <summary>
	/// Sets ipart to the floor and returns the fraction, which is never negative: 12.75 gives 12
	/// and 0.75, and -1.25 gives -2 and 0.75.
	/// </summary>
	public static double modf(double orig, ref double ipart)
	{
		return orig - (ipart = Math.Floor(orig));
	}

	/// <summary>
	/// e.g. left 10 and right 50 give true, since right is clockwise of left by under 180; left 50
	/// and right 10 give false; equal bearings give true.
	/// </summary>
	public static bool degreesLeftOf(double left, double right)
	{
		double rightReversed = degrees(right + 180.0);
		if (!issamebearing(right, left) && right > left && right - left < 180.0)
		{
			return true;
		}
		if (!issamebearing(right, left) && right > left && right - left > 180.0)
		{
			return false;
		}
		if (!issamebearing(right, left) && left > right)
		{
			double leftFromReversed = left - rightReversed;
			if (!issamebearing(leftFromReversed, 180.0) && leftFromReversed > 180.0)
			{
				return false;
			}
			return left > rightReversed && !issamebearing(rightReversed, left);
		}
		return true;
	}

	public static bool arcs_Intersect(PointD centreA, PointD centreB, double r1, double r2, ref double ax, ref double ay, ref double bx, ref double by)
	{
		return arcs_Intersect(centreA.X, centreA.Y, centreB.X, centreB.Y, r1, r2, ref ax, ref ay, ref bx, ref by);
	}

	/// <summary>
	/// Gives both crossing points of two circles, or false with all four outputs at 999999999 when
	/// the circles miss or one lies strictly inside the other. alongDist is the distance from the
	/// first centre to the midpoint of the common chord, and halfChord is half that chord's length.
	/// The two points sit on either side of the line between the centres. e.g. centres (0,0) and
	/// (10,0) with radii 10: alongDist 5, halfChord 8.66, points (5,-8.66) and (5,8.66).
	/// </summary>
	public static bool arcs_Intersect(double x1, double y1, double x2, double y2, double r1, double r2, ref double ax, ref double ay, ref double bx, ref double by)
	{
		bool result = false;
		ax = (ay = (bx = (by = 999999999.0)));
		if (intersect(x1, y1, x2, y2, r1, r2))
		{
			double centreDist = distance(x1, y1, x2, y2);
			double radiusDiff = Math.Abs(r1 - r2);
			if (isequal(centreDist, radiusDiff) || centreDist > radiusDiff)
			{
				result = true;
				double dist = distance(x1, y1, x2, y2);
				double distSq = dist * dist;
				double r1Sq = r1 * r1;
				double r2Sq = r2 * r2;
				double alongDist = (distSq - r2Sq + r1Sq) / (2.0 * dist);
				double halfChord = Math.Sqrt(Math.Max(0.0, r1Sq - alongDist * alongDist));
				double alongRatio = alongDist / dist;
				double halfChordRatio = halfChord / dist;
				double dx = x2 - x1;
				double dy = y2 - y1;
				double chordMidX = x1 + alongRatio * dx;
				double chordMidY = y1 + alongRatio * dy;
				dx *= halfChordRatio;
				dy *= halfChordRatio;
				ax = chordMidX + dy;
				ay = chordMidY - dx;
				bx = chordMidX - dy;
				by = chordMidY + dx;
			}
		}
		return result;
	}

	/// <summary>
	/// Compares squared distances so no root is taken; touching circles count.
	/// </summary>
	private static bool intersect(double x1, double y1, double x2, double y2, double r1, double r2)
	{
		double distSq = lay_distance(x1, y1, x2, y2);
		double radiusSumSq = (r1 + r2) * (r1 + r2);
		return isequal(distSq, radiusSumSq) || distSq < radiusSumSq;
	}

	private static double lay_distance(double x1, double y1, double x2, double y2)
	{
		double dx = x2 - x1;
		double dy = y2 - y1;
		return dx * dx + dy * dy;
	}

	/// <summary>
	/// Strictly inside: a point on the circle, within 1E-07 on the squared distances, is excluded.
	/// </summary>
	private static bool point_in_circle(double px, double py, double cx, double cy, double radius)
	{
		double distSq = lay_distance(px, py, cx, cy);
		double radiusSq = radius * radius;
		return !isequal(distSq, radiusSq) && distSq < radiusSq;
	}

	private static bool point_on_circle(double px, double py, double cx, double cy, double radius)
	{
		double distSq = lay_distance(px, py, cx, cy);
		double radiusSq = radius * radius;
		return isequal(distSq, radiusSq);
	}

	/// <summary>
	/// Checks only the foot's distance along the line, allowing 0.005 beyond each end; the
	/// perpendicular offset is not tested.
	/// </summary>
	public static bool point_on_line(PointD pt, PointD from, PointD to)
	{
		double dstFromStart = 0.0;
		double dstLength = 0.0;
		double lineBrg = 0.0;
		perpoffs(pt, from, to, ref dstFromStart, ref dstLength, ref lineBrg);
		if (dstFromStart > -0.005 && dstFromStart < dstLength + 0.005)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// With pointMustExist false the line is treated as extended. If both ends of the line then see
	/// the chosen point within 25 degrees of each other, the point lies off the segment in one
	/// direction, and the search is rerun with nearest false.
	/// </summary>
	public static bool line_arc_intersection_point_on_line(PointD[] line, PointD[] arc, PointD interPoint, bool pointMustExist, bool nearest)
	{
		if (line_arc_intersection_nearest_point(line, arc, interPoint, nearest, !pointMustExist))
		{
			if (!pointMustExist)
			{
				double startBrg = bearing(line[0], interPoint);
				double endBrg = bearing(line[1], interPoint);
				if (delta_brg(startBrg, endBrg) < 25.0)
				{
					return line_arc_intersection_nearest_point(line, arc, interPoint, nearest: false, !pointMustExist);
				}
			}
			return true;
		}
		return false;
	}

	public static bool line_arc_intersection_nearest_point_extend_line(PointD from, PointD to, PointD centre, double radius, PointD interPoint)
	{
		return line_arc_intersection_nearest_point(from, to, centre, radius, interPoint, nearest: true);
	}

	public static bool line_arc_intersection_farthest_point_extend_line(PointD from, PointD to, PointD centre, double radius, PointD interPoint)
	{
		return line_arc_intersection_nearest_point(from, to, centre, radius, interPoint, nearest: false);
	}

	/// <summary>
	/// The arc's radius is the distance from its start to the centre at index 2. A single
	/// intersection is returned directly. With two, an extended line chooses by distance to
	/// interPoint's incoming value, nearest or farthest as asked. Otherwise a point must lie on the
	/// segment and within the arc's sweep. If both points are valid the choice is again by
	/// distance, and index 1 is taken whenever the first point is not valid.
	/// </summary>
	public static bool line_arc_intersection_nearest_point(PointD[] line, PointD[] arc, PointD interPoint, bool nearest, bool extendLine)
	{
		double radius = distance(arc[0], arc[2]);
		PointD[] intersections = arc_line_intersection_points_to_array(line[0], line[1], arc[2], radius, 0.005);
		if (intersections != null && intersections.Length == 1)
		{
			interPoint.Copy(intersections[0]);
			return true;
		}
		if (intersections != null && intersections.Length == 2)
		{
			bool pickByDistance = false;
			int chosenIndex = 0;
			if (extendLine)
			{
				pickByDistance = true;
			}
			else
			{
				bool firstValid = false;
				bool secondValid = false;
				if (point_on_line(intersections[0], line[0], line[1]) && arc_point_is_within_included_angle(arc[0].ToPointW(), arc[1].ToPointW(), arc[2].ToPointW(), intersections[0].ToPointW()))
				{
					firstValid = true;
				}
				if (point_on_line(intersections[1], line[0], line[1]) && arc_point_is_within_included_angle(arc[0].ToPointW(), arc[1].ToPointW(), arc[2].ToPointW(), intersections[1].ToPointW()))
				{
					secondValid = true;
				}
				if (firstValid && secondValid)
				{
					pickByDistance = true;
				}
				else if (firstValid)
				{
					chosenIndex = 0;
				}
				else
				{
					chosenIndex = 1;
				}
			}
			if (pickByDistance)
			{
				chosenIndex = ((!(distance(intersections[0], interPoint) < distance(intersections[1], interPoint))) ? (nearest ? 1 : 0) : (nearest ? 0 : 1));
			}
			interPoint.Copy(intersections[chosenIndex]);
			return true;
		}
		return false;
	}

	/// <summary>
	/// With two crossings, nearest picks index 1, the point with the smaller line parameter, met
	/// first walking from from toward to; no distance is measured. Null arguments or an exception
	/// give false.
	/// </summary>
	public static bool line_arc_intersection_nearest_point(PointD from, PointD to, PointD centre, double radius, PointD interPoint, bool nearest)
	{
		if (from == null || to == null || centre == null || interPoint == null)
		{
			return false;
		}
		try
		{
			PointD[] intersections = arc_line_intersection_points_to_array(from.X, from.Y, to.X, to.Y, centre.X, centre.Y, radius, 0.005);
			if (intersections == null)
			{
				return false;
			}
			if (intersections.Length == 1)
			{
				interPoint.Copy(intersections[0]);
				return true;
			}
			if (intersections.Length == 2)
			{
				int chosenIndex = (nearest ? 1 : 0);
				interPoint.Copy(intersections[chosenIndex]);
				return true;
			}
			return false;
		}
		catch
		{
			return false;
		}
	}

	/// <summary>
	/// Calls arc_arc_intersection with the centres and radii in matching order, returning both
	/// crossings or null.
	/// </summary>
	public static PointD[] arc_arc_intersection_points_to_array(PointD cent1, PointD cent2, double radius1, double radius2, double tangentRange)
	{
		double x = 0.0;
		double y = 0.0;
		double x2 = 0.0;
		double y2 = 0.0;
		if (arc_arc_intersection(radius2, radius1, cent1.X, cent1.Y, cent2.X, cent2.Y, ref x, ref y, ref x2, ref y2))
		{
			return new PointD[2]
			{
				new PointD(x, y),
				new PointD(x2, y2)
			};
		}
		return null;
	}

	public static PointD[] arc_line_intersection_points_to_array(PointD from, PointD to, PointD centre, double radius, double tangentRange)
	{
		return arc_line_intersection_points_to_array(from.X, from.Y, to.X, to.Y, centre.X, centre.Y, radius, tangentRange);
	}

	/// <summary>
	/// Turns the count from arc_line_intersection_point into an array of one or two points, or null
	/// when there are none.
	/// </summary>
	public static PointD[] arc_line_intersection_points_to_array(double x1, double y1, double x2, double y2, double cx, double cy, double radius, double tangentRange)
	{
		double ax = 0.0;
		double ay = 0.0;
		double bx = 0.0;
		double by = 0.0;
		switch (arc_line_intersection_point(x1, y1, x2, y2, cx, cy, radius, ref ax, ref ay, ref bx, ref by, tangentRange))
		{
		case 1:
			return new PointD[1]
			{
				new PointD(ax, ay)
			};
		case 2:
			return new PointD[2]
			{
				new PointD(ax, ay),
				new PointD(bx, by)
			};
		default:
			return null;
		}
	}

	/// <summary>
	/// Drops each point that is off the segment, within 0.001, and counts it down. A slot that is
	/// set to 999999999 has been removed.
	/// tangentRange defaults to 0.005, the tolerance the other callers pass.
	/// </summary>
	public static bool arc_line_intersection_points_internal_to_line(double x1, double y1, double x2, double y2, double cx, double cy, double radius, ref double ax, ref double ay, ref double bx, ref double by, double tangentRange = 0.005)
	{
		int pointCount = arc_line_intersection_point(x1, y1, x2, y2, cx, cy, radius, ref ax, ref ay, ref bx, ref by, tangentRange);
		if (pointCount > 0 && Tools.InRange(ax) && !IsPointOnLine(x1, y1, x2, y2, ax, ay))
		{
			ax = (ay = 999999999.0);
			pointCount--;
		}
		if (pointCount > 0 && Tools.InRange(bx) && !IsPointOnLine(x1, y1, x2, y2, bx, by))
		{
			bx = (by = 999999999.0);
			pointCount--;
		}
		return pointCount > 0;
	}

	/// <summary>
	/// Substitutes the line P = P1 + t(P2 - P1) into the circle equation, giving quadA t² + quadB t
	/// + quadC = 0; the roots place the crossings on the infinite line. e.g. line (-20,0) to
	/// (20,0), centre (0,0), radius 10: quadA 1600, quadB -1600, quadC 300 and discriminant 640000,
	/// giving t 0.75 at (10,0) and t 0.25 at (-10,0).
	/// </summary>
	public static int arc_line_intersection_point(double x1, double y1, double x2, double y2, double cx, double cy, double radius, ref double ax, ref double ay, ref double bx, ref double by, double tangentRange)
	{
		double dx = x2 - x1;
		double dy = y2 - y1;
		double quadA = dx * dx + dy * dy;
		double quadB = 2.0 * (dx * (x1 - cx) + dy * (y1 - cy));
		double quadC = (x1 - cx) * (x1 - cx) + (y1 - cy) * (y1 - cy) - radius * radius;
		double discriminant = quadB * quadB - 4.0 * quadA * quadC;
		// A degenerate segment or a clear miss falls back to checking whether either end lies on
		// the circle within tangentRange; if one does, that end is returned as the single point.
		if (quadA <= 1E-07 || (discriminant < 0.0 && !iszero(discriminant)))
		{
			ax = (ay = 999999999.0);
			bx = (by = 999999999.0);
			double endToCentre = distance(x1, y1, cx, cy);
			if (isequal(radius, endToCentre, tangentRange))
			{
				ax = x1;
				ay = y1;
				return 1;
			}
			endToCentre = distance(x2, y2, cx, cy);
			if (isequal(radius, endToCentre, tangentRange))
			{
				ax = x2;
				ay = y2;
				return 1;
			}
			return 0;
		}
		if (iszero(discriminant))
		{
			double tangentRoot = (0.0 - quadB) / (2.0 * quadA);
			ax = x1 + tangentRoot * dx;
			ay = y1 + tangentRoot * dy;
			bx = (by = 999999999.0);
			return 1;
		}
		double root = (0.0 - quadB + Math.Sqrt(discriminant)) / (2.0 * quadA);
		ax = x1 + root * dx;
		ay = y1 + root * dy;
		root = (0.0 - quadB - Math.Sqrt(discriminant)) / (2.0 * quadA);
		bx = x1 + root * dx;
		by = y1 + root * dy;
		// Two crossings closer together than tangentRange are merged into their midpoint and
		// reported as one.
		if (distance(ax, ay, bx, by) < tangentRange)
		{
			midpoint(ax, ay, bx, by, ref ax, ref ay);
			bx = (by = 999999999.0);
			return 1;
		}
		return 2;
	}

	/// <summary>
	/// Takes the segment point nearest the centre and scales its offset from the centre out to the
	/// radius, placing it on the circle.
	/// </summary>
	private static void closest_point_on_circle_from_segment(double cx, double cy, double radius, double x1, double y1, double x2, double y2, ref double nx, ref double ny)
	{
		nx = (ny = 0.0);
		closest_point_on_segment_from_point(x1, y1, x2, y2, cx, cy, ref nx, ref ny);
		double radiusRatio = radius / distance(cx, cy, nx, ny);
		nx = cx + radiusRatio * (nx - cx);
		ny = cy + radiusRatio * (ny - cy);
	}

	/// <summary>
	/// Projects onto the infinite line: fraction is the dot product over the squared length and is
	/// not clamped.
	/// </summary>
	private static void closest_point_on_line_from_point(double x1, double y1, double x2, double y2, double px, double py, ref double nx, ref double ny)
	{
		double dx = x2 - x1;
		double dy = y2 - y1;
		double toPointX = px - x1;
		double toPointY = py - y1;
		double dot = dx * toPointX + dy * toPointY;
		double lengthSq = dx * dx + dy * dy;
		double fraction = dot / lengthSq;
		nx = x1 + fraction * dx;
		ny = y1 + fraction * dy;
	}

	/// <summary>
	/// Moves from src toward dest by dist, scaling by dist over the separation; project_point_t
	/// takes that fraction directly.
	/// </summary>
	private static void project_point(double srcx, double srcy, double destx, double desty, double dist, ref double nx, ref double ny)
	{
		project_point_t(srcx, srcy, destx, desty, dist / distance(srcx, srcy, destx, desty), ref nx, ref ny);
	}

	private static void project_point_t(double srcx, double srcy, double destx, double desty, double t, ref double nx, ref double ny)
	{
		nx = srcx + t * (destx - srcx);
		ny = srcy + t * (desty - srcy);
	}

	/// <summary>
	/// Like closest_point_on_line_from_point, but clamped: a dot product at or below zero gives the
	/// start, and one at or past the squared length gives the end. e.g. segment (0,0)-(10,0) and
	/// point (15,3) give (10,0).
	/// </summary>
	private static void closest_point_on_segment_from_point(double x1, double y1, double x2, double y2, double px, double py, ref double nx, ref double ny)
	{
		double dx = x2 - x1;
		double dy = y2 - y1;
		double toPointX = px - x1;
		double toPointY = py - y1;
		double dot = dx * toPointX + dy * toPointY;
		if (iszero(dot) || dot < 0.0)
		{
			nx = x1;
			ny = y1;
			return;
		}
		double lengthSq = dx * dx + dy * dy;
		if (isequal(lengthSq, dot) || lengthSq < dot)
		{
			nx = x2;
			ny = y2;
			return;
		}
		double fraction = dot / lengthSq;
		nx = x1 + fraction * dx;
		ny = y1 + fraction * dy;
	}

	/// <summary>
	/// Rejects triangles with any side shorter than 0.005. Otherwise each edge's orientation2 sign
	/// says which side the point is on. Opposite signs on any two edges mean the point is outside,
	/// and a 0 (within 0.0005 of an edge line) is allowed as long as the other signs agree.
	/// </summary>
	public static bool point_in_triangle(double px, double py, double x1, double y1, double x2, double y2, double x3, double y3)
	{
		double side12 = distance(x1 - x2, y1 - y2);
		double side23 = distance(x2 - x3, y2 - y3);
		double side31 = distance(x3 - x1, y3 - y1);
		if (side12 < 0.005 || side23 < 0.005 || side31 < 0.005)
		{
			return false;
		}
		int orient12 = orientation2(x1, y1, x2, y2, px, py);
		int orient23 = orientation2(x2, y2, x3, y3, px, py);
		if (orient12 * orient23 == -1)
		{
			return false;
		}
		int orient31 = orientation2(x3, y3, x1, y1, px, py);
		if (orient12 == orient31 || orient31 == 0)
		{
			return true;
		}
		if (orient12 == 0)
		{
			return orient23 * orient31 >= 0;
		}
		if (orient23 == 0)
		{
			return !(orient12 * orient31 < 0);
		}
		return false;
	}

	/// <summary>
	/// Side of the point relative to x1,y1 to x2,y2: 1 for left, -1 for right, 0 within 1E-07;
	/// orientation2 is the same with a 0.0005 band.
	/// </summary>
	private static int orientation(double x1, double y1, double x2, double y2, double px, double py)
	{
		double cross = (x2 - x1) * (py - y1) - (px - x1) * (y2 - y1);
		if (!iszero(cross) && cross > 0.0)
		{
			return 1;
		}
		if (!iszero(cross) && cross < 0.0)
		{
			return -1;
		}
		return 0;
	}

	private static int orientation2(double x1, double y1, double x2, double y2, double px, double py)
	{
		double cross = (x2 - x1) * (py - y1) - (px - x1) * (y2 - y1);
		if (cross > 0.0005)
		{
			return 1;
		}
		if (cross < -0.0005)
		{
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// Each plane is n·p = k. dir = n1 × n2 runs along the line where the planes meet, and adding
	/// dir·p = 0 as a third equation picks the point on that line nearest the origin. The fourth
	/// row only makes the system 4 by 4 and fixes the last component at 1. All four constants are
	/// set after Random, so none of its values remain. On return nx2, ny2 and nz2 hold the line
	/// direction.
	/// </summary>
	public static GeneralMatrix PlaneIntersect(ref double nx1, ref double ny1, ref double nz1, ref double k1, ref double nx2, ref double ny2, ref double nz2, ref double k2)
	{
		double dirX = ny1 * nz2 - nz1 * ny2;
		double dirY = nz1 * nx2 - nx1 * nz2;
		double dirZ = nx1 * ny2 - ny1 * nx2;
		GeneralMatrix coefficients = new GeneralMatrix(new double[4][]
		{
			new double[4] { nx1, ny1, nz1, 0.0 },
			new double[4] { nx2, ny2, nz2, 0.0 },
			new double[4] { dirX, dirY, dirZ, 0.0 },
			new double[4] { 0.0, 0.0, 0.0, 1.0 }
		});
		GeneralMatrix constants = GeneralMatrix.Random(4, 1);
		constants.SetElement(0, 0, k1);
		constants.SetElement(1, 0, k2);
		constants.SetElement(2, 0, 0.0);
		constants.SetElement(3, 0, 1.0);
		GeneralMatrix result = coefficients.Solve(constants);
		nx2 = dirX;
		ny2 = dirY;
		nz2 = dirZ;
		return result;
	}

	/// <summary>
	/// crossX, crossY and crossZ form the cross product of the first two rows' leading three columns. The
	/// result is row 2 dotted with it, divided by row 3 dotted with it. A zero divisor gives
	/// infinity or NaN.
	/// </summary>
	public static double ThreeDLineIntersect(GeneralMatrix A)
	{
		double crossX = A.GetElement(1, 2) * A.GetElement(0, 1) - A.GetElement(0, 2) * A.GetElement(1, 1);
		double crossY = A.GetElement(0, 2) * A.GetElement(1, 0) - A.GetElement(0, 0) * A.GetElement(1, 2);
		double crossZ = A.GetElement(0, 0) * A.GetElement(1, 1) - A.GetElement(0, 1) * A.GetElement(1, 0);
		double numerator = A.GetElement(2, 0) * crossX + A.GetElement(2, 1) * crossY + A.GetElement(2, 2) * crossZ;
		double divisor = A.GetElement(3, 0) * crossX + A.GetElement(3, 1) * crossY + A.GetElement(3, 2) * crossZ;
		return numerator / divisor;
	}
}
