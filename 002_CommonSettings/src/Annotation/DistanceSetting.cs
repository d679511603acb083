/*
 * Pairs a legacy distance row's start value with its rounding step.
 */
namespace CommonSettings.Annotation
{
  public class DistanceSetting
  {
    public double start;
    public double rounding;

    public DistanceSetting(double val, double rnd)
    {
      start = val;
      rounding = rnd;
    }
  }
}
