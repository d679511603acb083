// Stand-in for the netDxf library (no package registry here serves it): only the members the Utility program calls.
namespace netDxf.Header
{
    /// <summary>
    /// The AutoCAD release a DXF file was written for ($ACADVER). The callers compare the
    /// number with 13, so each value is its release's order number (AC1012 is release 13).
    /// </summary>
    public enum DxfVersion
    {
        Unknown = 0,
        AutoCad12 = 12,
        AutoCad13 = 13,
        AutoCad14 = 14,
        AutoCad2000 = 15,
        AutoCad2004 = 16,
        AutoCad2007 = 17,
        AutoCad2010 = 18,
        AutoCad2013 = 19,
        AutoCad2018 = 20
    }
}
