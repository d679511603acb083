// Stand-in for the netDxf library (no package registry here serves it): only the members the Utility program calls.
namespace netDxf
{
    /// <summary>
    /// An AutoCAD Color Index (1 to 255; 0 is ByBlock and 256 ByLayer), DXF group 62.
    /// </summary>
    public class AciColor
    {
        public AciColor(short index)
        {
            Index = index;
        }

        public short Index { get; }

        public static AciColor Green => new AciColor(3);

        public static AciColor White => new AciColor(7);
    }
}
