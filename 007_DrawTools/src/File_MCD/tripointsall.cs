/*
 * Stores one triangle as vertices a, b and c, each with easting, northing and height rounded to
 * three decimals, and takes the height from either the ns or the ds value of the source points.
 * The class gives the centroid, a strict point-inside test, the area by Heron's formula, and
 * whether its vertex heights cross those of another triangle. Integer keys built from
 * millimetre-scaled sums do not depend on vertex order, and ToString joins the east and north
 * keys. Sorting compares triangles by area.
 */
using System;
using System.Windows.Forms;
using sfr = File_MCD.MCDReader;
namespace File_MCD
{
    /// <summary>
    /// Class for storing points from the tinData streams
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class tripointsall : IComparable
    {
        public double ae;
        public double an;
        public double ah;
        public double be;
        public double bn;
        public double bh;
        public double ce;
        public double cn;
        public double ch;

        public tripointsall(
            TrianglePointHeight pta,
            TrianglePointHeight ptb,
            TrianglePointHeight ptc,
            string surface)
        {
            ae = Math.Round(pta.x, 3);
            an = Math.Round(pta.y, 3);
            // Only the exact string "ns" selects heightNs; any other value, including null,
            // selects heightDs.
            if (surface == "ns")
                ah = Math.Round((double)pta.heightNs, 3);
            else
                ah = Math.Round((double)pta.heightDs, 3);

            be = Math.Round(ptb.x, 3);
            bn = Math.Round(ptb.y, 3);
            if (surface == "ns")
                bh = Math.Round((double)ptb.heightNs, 3);
            else
                bh = Math.Round((double)ptb.heightDs, 3);

            ce = Math.Round(ptc.x, 3);
            cn = Math.Round(ptc.y, 3);
            if (surface == "ns")
                ch = Math.Round((double)ptc.heightNs, 3);
            else
                ch = Math.Round((double)ptc.heightDs, 3);
        }
        public JaltaRa.PointD GetCentroid()
        {
            double cx = (ae + be + ce) / 3;
            double cy = (an + bn + cn) / 3;
            return new JaltaRa.PointD(cx, cy);
        }
        public bool ContainsPoint(JaltaRa.PointD data)
        {
            // A point that issamepoint matches to any vertex counts as outside, and the general
            // triangle test is not run.
            if (JaltaRa.SurveyMaths.issamepoint(ae, data.X) && JaltaRa.SurveyMaths.issamepoint(an, data.Y))
                return false;

            if (JaltaRa.SurveyMaths.issamepoint(be, data.X) && JaltaRa.SurveyMaths.issamepoint(bn, data.Y))
                return false;

            if (JaltaRa.SurveyMaths.issamepoint(ce, data.X) && JaltaRa.SurveyMaths.issamepoint(cn, data.Y))
                return false;

            return JaltaRa.SurveyMaths.point_in_triangle(
                data.X, data.Y, ae, an, be, bn, ce, cn);
        }
        public double Area()
        {
            // The side lengths feed Heron's formula: for a 3-4-5 triangle S is 6, the product
            // 6*3*2*1 is 36 and the area is 6.
            double ab = Math.Sqrt((be - ae) * (be - ae) + (bn - an) * (bn - an));
            double ac = Math.Sqrt((ce - ae) * (ce - ae) + (cn - an) * (cn - an));
            double bc = Math.Sqrt((be - ce) * (be - ce) + (bn - cn) * (bn - cn));
            double S = (ab + ac + bc) / 2;
            double ar = S * (S - ab) * (S - ac) * (S - bc);
            // Collinear vertices bring the product close to zero; when iszero accepts it, the area
            // is returned as exactly 0 and no square root is taken.
            if(JaltaRa.SurveyMaths.iszero(ar))
                return 0;

            return Math.Sqrt(ar);
        }
        public bool Overlaps(tripointsall data)
        {
            // Heights are compared vertex by vertex, a with a and so on, and the triangles do not
            // overlap when one is at or above the other at all three; heights (1,2,3) against
            // (2,1,3) give true, and equal heights give false.
            if (JaltaRa.SurveyMaths.ispointgreaterthanorequalto(ah, data.ah) &&
                JaltaRa.SurveyMaths.ispointgreaterthanorequalto(bh, data.bh) &&
                JaltaRa.SurveyMaths.ispointgreaterthanorequalto(ch, data.ch))
                return false;

            if (JaltaRa.SurveyMaths.ispointgreaterthanorequalto(data.ah, ah) &&
                JaltaRa.SurveyMaths.ispointgreaterthanorequalto(data.bh, bh) &&
                JaltaRa.SurveyMaths.ispointgreaterthanorequalto(data.ch, ch))
                return false;

            return true;
        }
        public long GetEastKey()
        {
            // The sum does not depend on vertex order: eastings 100.001, 200.002 and 300.003 give
            // 100001 + 200002 + 300003 = 600006.
            return ((long)(Math.Round(ae, 3) * 1000.0)
                + (long)(Math.Round(be, 3) * 1000.0)
                + (long)(Math.Round(ce, 3) * 1000.0));
        }
        public long GetNorthKey()
        {
            return ((long)(Math.Round(an, 3) * 1000.0)
                + (long)(Math.Round(bn, 3) * 1000.0)
                + (long)(Math.Round(cn, 3) * 1000.0));
        }
        public long GetHeightKey()
        {
            return ((long)(Math.Round(ah, 3) * 1000.0)
                + (long)(Math.Round(bh, 3) * 1000.0)
                + (long)(Math.Round(ch, 3) * 1000.0));
        }
        public int CompareTo(Object data)
        {
            // Areas are scaled by a million and truncated, so triangles whose areas differ by less
            // than that step compare equal; an argument that is not a tripointsall throws
            // InvalidCastException.
            long a = (long)(Area() * 1000000);
            long b = (long)(((tripointsall)data).Area() * 1000000);
            if (a < b)
                return -1;
            if (a > b)
                return 1;

            return 0;
        }
        public override string ToString()
        {
            // Each key is zero-padded to fifteen digits, so an east key of 600006 appears as
            // 000000000600006.
            return String.Format("{0:000000000000000}:{1:000000000000000}",
                GetEastKey(),
                GetNorthKey());
        }
        public void Dump()
        {

        }
    }

}
