// Stand-in for the netDxf library (no package registry here serves it): only the members the Utility program calls.
namespace netDxf.Entities
{
    /// <summary>
    /// Angles are in degrees, anticlockwise from the X axis, and the arc runs anticlockwise from start to end.
    /// </summary>
    public class Arc : EntityObject
    {
        public Arc(Vector3 center, double radius, double startAngle, double endAngle) : base("ARC")
        {
            Center = center;
            Radius = radius;
            StartAngle = startAngle;
            EndAngle = endAngle;
        }

        public Vector3 Center { get; set; }

        public double Radius { get; set; }

        public double StartAngle { get; set; }

        public double EndAngle { get; set; }
    }
}
