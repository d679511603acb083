/*
 * Holds one triangular facet as three vertices rounded to three decimals, with heights taken from
 * one of two surfaces chosen at construction. The methods give its plan centroid, a point-in-facet
 * test that rejects the vertices, a Heron area, a check whether two facets' heights cross, and
 * integer keys built from millimetre-scaled coordinates. Sorting orders facets by area.
 */
using System;
using System.Xml.Serialization;
using System.Data.SqlClient;

using JaltaRa;
using ResourcesBase;
using CommonSettings;
using ControlBase;

namespace File_MCD
{
    /// <summary>
    /// Data structure to handle the 3 points of a triangular facet at a time
    /// </summary>
    public class tripointsall : IComparable
    {
        /// <summary>
        /// Three values for each vertex a, b and c: plan x, plan y and height, each rounded to
        /// three decimals by the constructor.
        /// </summary>
        public double ae, an, ah, be, bn, bh, ce, cn, ch;

        public tripointsall(TrianglePointHeight pta, TrianglePointHeight ptb, TrianglePointHeight ptc, string surface)
        {
            // generate the vertices for the chosen surface
            ae = Math.Round(pta.x, 3);
            an = Math.Round(pta.y, 3);
            // Any surface string other than "ns", including null, selects heightDs.
            if (surface == "ns")
            {
                ah = Math.Round(pta.heightNs, 3);
            }
            else
            {
                ah = Math.Round(pta.heightDs, 3);
            }

            be = Math.Round(ptb.x, 3);
            bn = Math.Round(ptb.y, 3);
            if (surface == "ns")
            {
                bh = Math.Round(ptb.heightNs, 3);
            }
            else
            {
                bh = Math.Round(ptb.heightDs, 3);
            }

            ce = Math.Round(ptc.x, 3);
            cn = Math.Round(ptc.y, 3);
            if (surface == "ns")
            {
                ch = Math.Round(ptc.heightNs, 3);
            }
            else
            {
                ch = Math.Round(ptc.heightDs, 3);
            }
        }
        /// <summary>
        /// Compute the XY centroid of the facet
        /// </summary>
        public PointD GetCentroid()
        {
            // generate a centroid for the cell formed by the 3 involved tripoints
            double cenx = (ae + be + ce) / 3;
            double ceny = (an + bn + cn) / 3;
            return new PointD(cenx, ceny);
        }
        /// <summary>
        /// Check if an XY point falls inside the facet, excluding its vertices
        /// </summary>
        public bool ContainsPoint(PointD data)
        {
            // A point that coincides with any vertex, within issamepoint's tolerance, is reported
            // as outside before the triangle test runs.
            if (SurveyMaths.issamepoint(ae, data.X) && SurveyMaths.issamepoint(an, data.Y) ||
                SurveyMaths.issamepoint(be, data.X) && SurveyMaths.issamepoint(bn, data.Y) ||
                SurveyMaths.issamepoint(ce, data.X) && SurveyMaths.issamepoint(cn, data.Y))
            {
                return false;
            }

            switch (SurveyMaths.point_in_triangle(data.X, data.Y, ae, an, be, bn, ce, cn))
            {
                default:
                    return false;
                case true:
                    return true;
            }
        }
        /// <summary>
        /// Use Heron's formula to compute the area of a triangular subsurface face.
        /// </summary>
        public double Area()
        {
            // All three sides are computed, although bc measures a to c and ca measures b to c.
            // For vertices (0,0), (3,0) and (0,4), the sides are 3, 4 and 5, s is 6, the product
            // is 6*3*2*1 = 36, and the area is 6.
            double ab = Math.Sqrt((be - ae) * (be - ae) + ((bn - an) * (bn - an)));
            double bc = Math.Sqrt((ce - ae) * (ce - ae) + ((cn - an) * (cn - an)));
            double ca = Math.Sqrt((be - ce) * (be - ce) + ((bn - cn) * (bn - cn)));
            double s = (ab + bc + ca) / 2;
            double a = s * (s - ab) * (s - bc) * (s - ca);
            // Products that iszero accepts are treated as a degenerate triangle and give 0 instead
            // of a square root.
            if (!SurveyMaths.iszero(a))
            {
                return Math.Sqrt(a);
            }
            else
            {
                return 0; // degenerate triangle
            }
        }
        /// <summary>
        /// Check whether the vertex heights of two facets cross each other
        /// </summary>
        public bool Overlaps(tripointsall data)
        {
            // Heights are paired by vertex position (a with a, b with b, c with c), not by
            // coordinates. The result is false when one facet is at or above the other at all
            // three positions, and true only when the heights cross.
            if (SurveyMaths.ispointgreaterthanorequalto(ah, data.ah) && SurveyMaths.ispointgreaterthanorequalto(bh, data.bh) && SurveyMaths.ispointgreaterthanorequalto(ch, data.ch))
            {
                return false;
            }
            else if (SurveyMaths.ispointgreaterthanorequalto(data.ah, ah) && SurveyMaths.ispointgreaterthanorequalto(data.bh, bh) && SurveyMaths.ispointgreaterthanorequalto(data.ch, ch))
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        public long GetEastKey()
        {
            // Each coordinate is scaled to an integer by truncation and the three are summed, so
            // the vertex order doesn't change the key. For example, 1.5, 2.25 and 0.125 give 1500
            // + 2250 + 125 = 3875.
            return (long)(Math.Round(ae, 3) * 1000) + (long)(Math.Round(be, 3) * 1000) + (long)(Math.Round(ce, 3) * 1000);
        }
        public long GetNorthKey()
        {
            return (long)(Math.Round(an, 3) * 1000) + (long)(Math.Round(bn, 3) * 1000) + (long)(Math.Round(cn, 3) * 1000);
        }
        public long GetHeightKey()
        {
            return (long)(Math.Round(ah, 3) * 1000) + (long)(Math.Round(bh, 3) * 1000) + (long)(Math.Round(ch, 3) * 1000);
        }
        public int CompareTo(object data)
        {
            // Areas are scaled by a million and truncated, so facets whose areas differ by less
            // than 0.000001 compare as equal. An argument that is not a tripointsall makes the
            // cast throw.
            long key = (long)(Area() * 1000000);
            long areacmp = (long)(((tripointsall)data).Area() * 1000000);
            if (key < areacmp)
            {
                return -1;
            }
            if (key > areacmp)
            {
                return 1;
            }
            return 0;
        }
        public override string ToString()
        {
            // Pads the east and north keys to fifteen digits each and joins them with a colon.
            // Heights are left out.
            return string.Format("{0:000000000000000}:{1:000000000000000}", GetEastKey(), GetNorthKey()); // quick index format only
        }
        public void Dump()
        {
        }
    }
}
