/*
 * Holds a point as e and n coordinates plus an optional value, which stays 0 with the two-argument
 * constructor; ToPointD drops the value.
 */
using JaltaRa;

namespace DrawTools {
  [System.Runtime.InteropServices.ComVisibleAttribute(false)]
  public class PointListValue {
    public double e;
    public double n;
    public double val;
    public PointListValue( double ee, double nn ) {
      this.e = ee;
      this.n = nn;
    }
    public PointListValue( double ee, double nn, double valin ) {
      this.e   = ee;
      this.n   = nn;
      this.val = valin;
    }
    public PointD ToPointD() {
      return new PointD( e, n );
    }

  } // end class PointListValue
}
