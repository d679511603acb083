/*
 * Describes a line or arc between two point numbers, with a centre point, an annotation code, an
 * entity id and a command string, plus tests for how two segments join.
 */
namespace CommonSettings.Annotation
{
  public class LineSegment
  {
    public uint from;
    public uint topt;
    public uint centre;
    public char anno;
    public long entityID;
    public string command;

    public LineSegment(uint fromPointNo, uint toPointNo, uint centrePointNo, char annoCode)
    {
      from = fromPointNo;
      topt = toPointNo;
      centre = centrePointNo;
      anno = annoCode;
      entityID = 0L;
    }

    public LineSegment(
      uint fromPointNo,
      uint toPointNo,
      uint centrePointNo,
      char annoCode,
      long id)
    {
      from = fromPointNo;
      topt = toPointNo;
      centre = centrePointNo;
      anno = annoCode;
      entityID = id;
    }

    public bool ConnectsTo(LineSegment match)
    {
      // True when the segments share any end point in either direction.
      return match.from == from || match.from == topt || match.topt == topt || match.topt == from;
    }

    public bool IsSequencedTo(LineSegment match)
    {
      // True only for a head-to-tail join, such as 1-2 followed by 2-3.
      return match.from == topt || match.topt == from;
    }

    public void FlipEnds()
    {
      // Swaps the ends and leaves the centre unchanged.
      uint oldFrom = from;
      from = topt;
      topt = oldFrom;
    }

    public override string ToString()
    {
      return from.ToString() + "-" + topt.ToString() + " " + anno.ToString() + " " + command;
    }
  }
}
