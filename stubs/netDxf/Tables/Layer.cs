// Stand-in for the netDxf library (no package registry here serves it): only the members the Utility program calls.
namespace netDxf.Tables
{
    /// <summary>
    /// An entry of the LAYER table.
    /// </summary>
    public class Layer
    {
        public Layer(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public AciColor Color { get; set; } = AciColor.White;

        public Lineweight Lineweight { get; set; } = Lineweight.Default;

        /// <summary>
        /// A layer that is off is stored with a negative colour.
        /// </summary>
        public bool IsVisible { get; set; } = true;

        public bool Plot { get; set; } = true;

        /// <summary>
        /// Null keeps the layer opaque and writes no transparency.
        /// </summary>
        public Transparency Transparency { get; set; }
    }
}
