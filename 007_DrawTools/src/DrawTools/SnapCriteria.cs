/*
 * Carries three snap flags; SelectNow defaults to true unless the one-argument constructor sets
 * it.
 */
using InRoads;

namespace DrawTools
{
  [System.Runtime.InteropServices.ComVisibleAttribute(false)]
  public class SnapCriteria
  {
    public bool AllowLocked;
      public bool ConsoleOnly;
      public bool SelectNow = true;

      public SnapCriteria()
    {
    }

    public SnapCriteria(bool sel)
    {
      SelectNow = sel;
    }
  }
}
