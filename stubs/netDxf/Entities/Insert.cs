// Stand-in for the netDxf library (no package registry here serves it): only the members the Utility program calls.
using netDxf.Blocks;

namespace netDxf.Entities
{
    /// <summary>
    /// A block reference. Block is null when the file names a block it does not define.
    /// </summary>
    public class Insert : EntityObject
    {
        public Insert(Block block, Vector3 position) : base("INSERT")
        {
            Block = block;
            Position = position;
        }

        public Block Block { get; set; }

        public Vector3 Position { get; set; }

        public Vector3 Scale { get; set; } = new Vector3(1, 1, 1);
    }
}
