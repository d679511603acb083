/*
 * Holds the current grid alignment, window size and point as three public fields with no behavior.
 */
using JaltaRa;
using Base;
using Base.Drawing;

namespace DrawTools
  {
  [System.Runtime.InteropServices.ComVisible(false)]
  public class DGSAlignment
    {
    public DgsGridAlignment CurrentAlignment;
    public Size CurrentWindow;
    public PointD CurrentPoint=new PointD();

    }
  }
