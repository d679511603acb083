/*
 * Links a from, to and centre point triple to a drawn entity id and the id of its annotation text.
 */
namespace CommonSettings.Annotation
{
  public class LinkedPair
  {
    public uint From;
    public uint To;
    public uint Centre;
    public long EntityId;
    public long AnnotationId;

    public LinkedPair(
      uint fromPointNo,
      uint toPointNo,
      uint centrePointNo,
      long entityid,
      long textid)
    {
      From = fromPointNo;
      To = toPointNo;
      Centre = centrePointNo;
      EntityId = entityid;
      AnnotationId = textid;
    }

    public bool SamePoints(uint[] data)
    {
      // Expects at least three entries, in the order from, to, centre.
      return data[0] == From && data[1] == To && data[2] == Centre;
    }

    public override string ToString()
    {
      return From.ToString() + "-" + To.ToString();
    }
  }
}
