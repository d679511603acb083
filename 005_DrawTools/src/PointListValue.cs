/*
 * Holds an e/n coordinate pair with an optional value, which stays 0 when omitted.
 */
using JaltaRa;
namespace DrawTools {
    public class PointListValue {
        public double e;
        public double n;
        public double val;
        public PointListValue(double ee, double nn) {
            e = ee;
            n = nn;
        }
        public PointListValue(double ee, double nn, double valin) {
            e = ee;
            n = nn;
            val = valin;
        }
        /// <summary>
        /// Keeps only e and n and drops val.
        /// </summary>
        public PointD ToPointD() { return new PointD(e, n); }
    }
}
