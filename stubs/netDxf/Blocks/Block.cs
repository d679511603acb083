// Stand-in for the netDxf library (no package registry here serves it): only the members the Utility program calls.
using System.Collections.Generic;
using netDxf.Entities;

namespace netDxf.Blocks
{
    /// <summary>
    /// A block of the BLOCKS section: its entities are drawn relative to Origin wherever it is inserted.
    /// </summary>
    public class Block
    {
        public Block(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public Vector3 Origin { get; set; }

        public List<EntityObject> Entities { get; } = new List<EntityObject>();

        public override string ToString() => Name;
    }
}
