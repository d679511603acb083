// Stand-in for the netDxf library (no package registry here serves it): only the members the Utility program calls.
namespace netDxf.Entities
{
    /// <summary>
    /// Bulge is the tangent of a quarter of the included angle of the arc to the next vertex; 0 is straight.
    /// </summary>
    public class Polyline2DVertex
    {
        public Polyline2DVertex(double x, double y)
        {
            Position = new Vector2(x, y);
        }

        public Vector2 Position { get; set; }

        public double Bulge { get; set; }
    }
}
