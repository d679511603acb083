// Stand-in for the netDxf library (no package registry here serves it): only the members the Utility program calls.
namespace netDxf.Entities
{
    public class Point : EntityObject
    {
        public Point(Vector3 position) : base("POINT")
        {
            Position = position;
        }

        public Vector3 Position { get; set; }
    }
}
