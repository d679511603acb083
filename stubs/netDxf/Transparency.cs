// Stand-in for the netDxf library (no package registry here serves it): only the members the Utility program calls.
namespace netDxf
{
    /// <summary>
    /// Transparency in percent, 0 (opaque) to 90.
    /// </summary>
    public class Transparency
    {
        public Transparency(short value)
        {
            Value = value;
        }

        public short Value { get; }
    }
}
