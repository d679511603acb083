// Stand-in for the netDxf library (no package registry here serves it): only the members the Utility program calls.
namespace netDxf.Entities
{
    public class HatchPattern
    {
        public HatchPattern(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public static HatchPattern Solid => new HatchPattern("SOLID");
    }
}
