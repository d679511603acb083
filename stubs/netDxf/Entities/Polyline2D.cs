// Stand-in for the netDxf library (no package registry here serves it): only the members the Utility program calls.
using System.Collections.Generic;

namespace netDxf.Entities
{
    /// <summary>
    /// A light-weight polyline (LWPOLYLINE): vertices in the plane at height Elevation.
    /// </summary>
    public class Polyline2D : EntityObject
    {
        public Polyline2D() : base("LWPOLYLINE")
        {
        }

        public List<Polyline2DVertex> Vertexes { get; } = new List<Polyline2DVertex>();

        public bool IsClosed { get; set; }

        public double Elevation { get; set; }
    }
}
