/*
 * Pairs a legacy bearing row's start value with its rounding step.
 */
namespace CommonSettings.Annotation
{
  public class BearingSetting
  {
    public double start;
    public double rounding;

    public BearingSetting(double val, double rnd)
    {
      start = val;
      rounding = rnd;
    }
  }
}
