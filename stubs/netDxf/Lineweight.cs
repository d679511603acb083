// Stand-in for the netDxf library (no package registry here serves it): only the members the Utility program calls.
namespace netDxf
{
    /// <summary>
    /// Line weight in hundredths of a millimetre (DXF group 370); other values are held as their number.
    /// </summary>
    public enum Lineweight : short
    {
        Default = -3,
        ByBlock = -2,
        ByLayer = -1
    }
}
