/*
 * Records a line between two point numbers with its distance, the side it lies on and a hit flag.
 */
namespace CommonSettings.Annotation
{
  public class LineGroup
  {
    public uint onPointNo;
    public uint offPointNo;
    public double distance;
    public char side;
    public bool hit;

    public LineGroup(uint on, uint off, double dist, double distanceFromLine)
    {
      onPointNo = on;
      offPointNo = off;
      distance = dist;
      // Offsets beyond 0.0015 either way pick 'r' when positive and 'l' when negative; anything
      // else, including exactly 0.0015, gives 'o'.
      if (distanceFromLine > 0.0015)
        side = 'r';
      else if (distanceFromLine < -0.0015)
        side = 'l';
      else
        side = 'o';
    }

    public override string ToString()
    {
      return onPointNo.ToString() + "-" + offPointNo.ToString() + " " + distance.ToString() + " " + side.ToString() + " " + hit.ToString();
    }
  }
}
