// Stand-in for the netDxf library (no package registry here serves it): only the members the Utility program calls.
namespace netDxf.Header
{
    /// <summary>
    /// The HEADER section variables that are read and written.
    /// </summary>
    public class HeaderVariables
    {
        public DxfVersion AcadVer { get; set; } = DxfVersion.AutoCad2000;

        /// <summary>
        /// The current layer, $CLAYER.
        /// </summary>
        public string CLayer { get; set; } = "0";
    }
}
