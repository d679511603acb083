// Stand-in for the DelaunatorSharp library (no package registry here serves it): only the members the Utility program calls.
namespace DelaunatorSharp
{
    /// <summary>
    /// A point in the plane to be triangulated.
    /// </summary>
    public interface IPoint
    {
        double X { get; set; }
        double Y { get; set; }
    }
}
