/*
 * Holds four doubles, set together by the constructor, that can each be read and written through
 * its own property (LBrg, LDst, GBrg, GDst) with no checking or conversion.
 */
using System;

namespace DrawTools
{
    /// <summary>
    /// Tuple used to avoid boxing
    /// </summary>
    public class LocaliseBD
    {
        private double lbrg, ldst, gbrg, gdst;

        public LocaliseBD(double lbrg, double ldst, double gbrg, double gdst)
        {
            this.lbrg = lbrg;
            this.ldst = ldst;
            this.gbrg = gbrg;
            this.gdst = gdst;
        }

        public double LBrg { get { return lbrg; } set { lbrg = value; } }

        public double LDst { get { return ldst; } set { ldst = value; } }

        public double GBrg { get { return gbrg; } set { gbrg = value; } }

        public double GDst { get { return gdst; } set { gdst = value; } }
    }
}
