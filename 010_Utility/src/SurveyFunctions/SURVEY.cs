using System;
using System.Linq;

namespace SurveyFunctions
{
    class Survey
    {
        //Returns the Easting and Northing components of a vector of magnitude distance
        //and direction deg (decimal degrees from north.



        public static void coord(double deg, double dst, out double east, out double north)
        {
            // Bearing is clockwise from north, so sine gives the easting and cosine the northing.
            // Example: 90 degrees and 10 gives east 10, north 0.
            double az = (deg * 3.141592653589793) / 180.0;
            east = dst * Math.Sin(az);
            north = dst * Math.Cos(az);



        }

        //Returns the bearing and distance between from (e,n) to to (e,n)
        public static void polar(double e, double n, out double b, out double d)
        {
            // d is the length of the vector (e,n); b is its bearing in decimal degrees, 0 up to
            // but not including 360, clockwise from north.
            d = Math.Sqrt(Math.Pow(e, 2) + Math.Pow(n, 2));

            double az;
            // When n is zero the bearing is 90 or 270 degrees; (0,0) gives 270.
            if (n != 0.0)
            {
                az = Math.Atan(e / n);
            }
            else if (e > 0.0)
            {
                az = Math.PI / 2;
            }
            else
            {
                az = -Math.PI / 2;
            }

            b = (az * 180) / Math.PI;

            // Atan only covers -90..90 degrees, so southern vectors are turned by 180. Example:
            // (-1,-1) gives 45 then 225.
            if (n < 0) b = b + 180;

            // Brings negative bearings into range. Example: (-1,1) gives -45 then 315.
            if (b < 0) b = b + 360;
        }

        /// <summary>
        /// Returns false only when the bearing from the centre to point 2 lies strictly between the
        /// bearings to points 1 and 3, turning clockwise from point 1 (through north if need be).
        /// </summary>
        public static Boolean includedAngle(double e1, double n1, double e2, double n2, double e3, double n3, double ec, double nc)
        {
            double b1, d1, b2, d2, b3, d3;
            polar(e1 - ec, n1 - nc, out b1, out d1);
            polar(e2 - ec, n2 - nc, out b2, out d2);
            polar(e3 - ec, n3 - nc, out b3, out d3);

            if (b3 < b1) b3 += 360.0;
            if (b2 < b1) b2 += 360.0;
            if (b2 > b1 && b2 < b3) return false;
            return true;
        }
        // Converts degree and decimal format
        // Input format = ddmm.mss
        // Output format = decimal degrees

        public static double DecDeg(double Value)
        {
            double ddm;
            double m;
            double m1;
            double sec;
            double sec1;
            double sec2;
            double res;

            // Input ddd.mmss means 12.3045 is 12 degrees 30 minutes 45 seconds, giving about
            // 12.5125.
            res = Math.Truncate(Value);
            ddm = Value - Math.Truncate(res);
            ddm = ddm * 100;
            m = Math.Truncate(ddm);
            sec = ddm - Math.Truncate(m);
            sec = sec * 100;
            // Absorbs a seconds part just under 100 caused by float rounding, such as .xx9999,
            // into the next minute.
            if (sec > 99)
            {
                m += 1;
                sec = 0;
            }
            m1 = (m / 60);
            sec1 = (sec / 3600);
            sec2 = res + m1 + sec1;
            return sec2;
        }

        // Convert from decimal degrees to ddd.mmmsss
        // Input format = decimal degrees
        // Output Format = ddd.mmmsss
        public static double dms(double decdeg)
        {
            double d;
            double m;
            double s;
            double dms;
            // Packs the parts back as ddd.mmss. Example: 12.5125 gives 12, 30, 45, which becomes
            // 12.3045.
            dmssplit(Math.Abs(decdeg), out d, out m, out s);
            dms = d + m / 100.0 + s / 10000.0;
            return decdeg < 0 ? -dms : dms;
        }
        // Split decimal degrees into degrees, minutes and seconds
        // Input format = decimal degrees
        public static void dmssplit(double deg, out double d, out double m, out double s)
        {
            long gone;
            double frac;
            gone = (long)deg;
            frac = deg - gone;
            d = gone;
            // Minutes and seconds come from the absolute fraction, so a negative angle keeps its
            // sign only in d.
            m = Math.Abs(frac) * 60;
            gone = (long)m;
            frac = m - gone;
            m = gone;
            s = frac * 60;

            // Seconds over 59.5 are rounded up into the minutes, with the carry going on into
            // degrees and wrapping 360 to 0.
            if (s > 59.5)
            {
                s = 0;
                m = m + 1;
                if (m == 60)
                {
                    m = 0;
                    d = d + 1;
                    if (d == 360)
                    {
                        d = 0;
                    }
                }
            }
        }
        public static void midpoint(double e1, double n1, double e2, double n2, out double e3, out double n3)
        {
            e3 = (e1 + e2) / 2;
            n3 = (n1 + n2) / 2;
        }
        /// <summary>
        /// Sine rule: side opposite angle B = a * sin B / sin A, with angles in degrees. A of 0 or
        /// 180 divides by zero.
        /// </summary>
        public static double sinerule(double a, double A, double B)
        {
            return ((a * Math.Sin(B * Math.PI / 180.0)) / Math.Sin(A * Math.PI / 180.0));
        }
        public static void refraction(double va, double sd, double k, out double hd, out double vd)
        {
            double c = 0;
            if (k != 0)
            {
                // Correction in degrees that grows linearly with slope distance in kilometres and
                // the factor (1 - 2k). A k of zero skips it entirely.
                c = (16.1878041 * ((sd / 1000.0)) * (1 - (2 * k))) / 3600.0;
            }

            // va is taken as ddd.mmss. Angles between 180 and 360 get the correction added; the
            // rest have it subtracted.
            if (va > 180.0 && va < 360.0)
                coord(DecDeg(va) + c, sd, out hd, out vd);
            else
                coord(DecDeg(va) - c, sd, out hd, out vd);

        }

        public static void PlaneEquation(double ax, double ay, double az,
                                double bx, double by, double bz,
                                double cx, double cy, double cz,
                                double px, double py, out double pz
                                )

        {

            // Using simultaneous equations, determine the plane equation.
            double d;
            // constants a,b , c & d
            double a = ((by - ay) * (cz - az)) - ((cy - ay) * (bz - az));
            // (a,b,c) is the cross product of AB and AC, which is the plane normal.
            double b = ((bz - az) * (cx - ax)) - ((cz - az) * (bx - ax));
            double c = ((bx - ax) * (cy - ay)) - ((cx - ax) * (by - ay));
            d = -((a * ax) + (b * ay) + (c * az));
            // Solves the plane equation for z at (px,py). Collinear points, or a vertical plane,
            // give c of zero and divide by zero.
            pz = ((a * px) + (b * py) + d) / -c;

        }

        // test if integer 
        public static Boolean IsInteger(string code, out int result)
        {
            if (Int32.TryParse(code, out result) == true) return true;
            else return false;

        }
        // test if double number.
        public static Boolean IsNumber(string code, out double result)
        {

            if (double.TryParse(code, out result) == true) return true;
            else return false;
        }

        // used for determining the radius of an arc join 
        public static double radius(double prevBulge, double vector, out double angle)
        {
            // Bulge is taken in radians. angle is the base angle in degrees of the isosceles
            // triangle formed on the chord.
            angle = (180.0 - (57.29577951308232 * Math.Abs(prevBulge))) / 2;

            // Half the chord over the sine of half the included angle, which also holds for a
            // semicircle (angle 0), where the sine rule's two sines are both 0.
            return vector / (2.0 * Math.Sin(Math.Abs(prevBulge) / 2.0));

        }

    }
}
