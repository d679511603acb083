/*
 * Static helpers for survey geometry: comparisons against a fixed tolerance of 1e-7, conversions
 * between degrees and radians, and polar, which turns easting and northing differences into a
 * distance and a bearing.
 */
using System;
        
namespace Base    {
    
    
    class   SurveyTools   
    {
        public const  double  EqualityTolerenceMinus  = -0.0000001;
        public const  double  EqualityTolerence =  0.0000001;
        public const  double  M_PI_2 = 1.5707963268; /* pi/2 */
        public const double  M_PI = 3.141592653589793; /* pi */
        public const double PI_DIV_180 = 0.0174532925199432957692222410004886124541;
        #region re-polar
        /// <summary>
        /// Gives a bearing in degrees in [0, 360): atan(e/n) lies between -90 and 90, 180 is added
        /// when n is negative and 360 when the result is still negative. For example, e = -1 and n
        /// = -1 give 45 + 180 = 225. When n is within tolerance of zero the bearing is 90 for
        /// positive e, and 270 otherwise, including when e is zero.
        /// </summary>
        public static void polar(double e, double n, ref double b, ref double d)
        {
            double x;
            d = Math.Sqrt(Math.Pow(e, 2.0)+Math.Pow(n, 2.0));
            if (!iszero(n))
                x = Math.Atan(e/n);
            else if (isgreaterthanzero(e))
                x = M_PI_2;
            else
                x = -M_PI_2;
            b = radtodeg(x);
            if (islessthanzero(n))
                b += 180.0;
            if (islessthanzero(b))
                b += 360.0;
        }
        /// <summary>
        /// Values within 1e-7 of zero count as zero, so for them islessthanzero and
        /// isgreaterthanzero both return false.
        /// </summary>
        public static bool isequal(double a, double b)
        {
            return Math.Abs(a - b) <= EqualityTolerence;
        }
        public static bool iszero(double a)
        {
            return a > EqualityTolerenceMinus && a < EqualityTolerence;
        }
        public static bool islessthanzero(double a)
        {
            return a < EqualityTolerenceMinus;
        }
        public static bool isgreaterthanzero(double a)
        {
            return a > EqualityTolerence;
        }
    #endregion
        #region functions
    public static double radtodeg(double rad)
    {
        return rad*180.0/M_PI;
    }

    //Convert degree/minute/second to decimal degree
    public static double decdeg(double d, double m, double s)
    {
        // For example, 10 degrees, 30 minutes and 36 seconds gives 10 + 0.5 + 0.01 = 10.51.
        return d+m/60.0+s/3600.0;
    }
    
    //Convert decimal degree to radian
    public static double degtorad(double deg)
    {
        return deg * PI_DIV_180;
    }
    
    //Calculate distance using easting and northing
    public static double distance(double e, double n)
    {
        return Math.Sqrt(Math.Pow(e, 2.0)+Math.Pow(n, 2.0));
    }
    #endregion

    }

}
