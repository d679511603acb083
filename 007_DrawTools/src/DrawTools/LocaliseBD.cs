/*
 * Defines a holder for four double values (LBrg, LDst, GBrg, GDst) and a coordinate record struct.
 * The class gets all four values together in its constructor and exposes each one through a
 * read/write property. The struct's fields are filled with zero or empty defaults by a static
 * factory.
 */
namespace DrawTools
{
  //=================================================================
  //      Local coordinates support class
  //=================================================================
  [System.Runtime.InteropServices.ComVisibleAttribute(false)]
  public class LocaliseBD
  {
    private double lbrg;
    private double ldst;
    private double gbrg;
    private double gdst;

    /// <summary>
    /// Stores all four values as given, with no checking or normalising of the numbers.
    /// </summary>
    public LocaliseBD(double lbrg, double ldst, double gbrg, double gdst)
    {
      // constructor
      this.lbrg=lbrg;
      this.ldst=ldst;
      this.gbrg=gbrg;
      this.gdst=gdst;
    }

    public double LBrg
    {
        get { return lbrg; }
        set { lbrg = value; }
    }

      public double LDst
      {
          get { return ldst; }
          set { ldst = value; }
      }

      public double GBrg
      {
          get { return gbrg; }
          set { gbrg = value; }
      }

      public double GDst
      {
          get { return gdst; }
          set { gdst = value; }
      }
  }



  // coordinate record structure
  struct CoordinateStruct
  {
    internal int ptno ;
    internal double e ;
    internal double n ;
    internal double h ;
    internal string code ;
    internal double brg ;
    internal double dst ;

    /// <summary>
    /// A default(CoordinateStruct) leaves code null, but the record returned here has code set to
    /// an empty string. Every numeric field is zero, including ptno.
    /// </summary>
    internal static CoordinateStruct NewCoordinateStruct()
    {
      // constructor
      CoordinateStruct tmpCoordinateStruct = new CoordinateStruct();
      tmpCoordinateStruct.ptno = 0;
      tmpCoordinateStruct.e = 0.0;
      tmpCoordinateStruct.n = 0.0;
      tmpCoordinateStruct.h = 0.0;
      tmpCoordinateStruct.code = "";
      tmpCoordinateStruct.brg = 0.0;
      tmpCoordinateStruct.dst = 0.0;
      return tmpCoordinateStruct;
    }
  }
}
