// Stand-in for the netDxf library (no package registry here serves it): only the members the Utility program calls.
using System.Collections.Generic;

namespace netDxf.Entities
{
    /// <summary>
    /// One loop of a hatch boundary, made of the given entities (closed polylines are written).
    /// </summary>
    public class HatchBoundaryPath
    {
        public HatchBoundaryPath(IEnumerable<EntityObject> edges)
        {
            Edges = new List<EntityObject>(edges);
        }

        public List<EntityObject> Edges { get; }
    }
}
