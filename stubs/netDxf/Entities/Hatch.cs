// Stand-in for the netDxf library (no package registry here serves it): only the members the Utility program calls.
using System.Collections.Generic;

namespace netDxf.Entities
{
    /// <summary>
    /// A filled area bounded by its boundary paths.
    /// </summary>
    public class Hatch : EntityObject
    {
        public Hatch(HatchPattern pattern, bool associative) : base("HATCH")
        {
            Pattern = pattern;
            Associative = associative;
        }

        public HatchPattern Pattern { get; }

        public bool Associative { get; }

        public List<HatchBoundaryPath> BoundaryPaths { get; } = new List<HatchBoundaryPath>();
    }
}
