// Stand-in for the netDxf library (no package registry here serves it): only the members the Utility program calls.
namespace netDxf.Entities
{
    public class Line : EntityObject
    {
        public Line(Vector3 startPoint, Vector3 endPoint) : base("LINE")
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        public Vector3 StartPoint { get; set; }

        public Vector3 EndPoint { get; set; }
    }
}
