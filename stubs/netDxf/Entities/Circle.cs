// Stand-in for the netDxf library (no package registry here serves it): only the members the Utility program calls.
namespace netDxf.Entities
{
    public class Circle : EntityObject
    {
        public Circle(Vector3 center, double radius) : base("CIRCLE")
        {
            Center = center;
            Radius = radius;
        }

        public Vector3 Center { get; set; }

        public double Radius { get; set; }
    }
}
