// Stand-in for the netDxf library (no package registry here serves it): only the members the Utility program calls.
using netDxf.Tables;

namespace netDxf.Entities
{
    /// <summary>
    /// Single-line text. Position is the insertion point for baseline-left text and the alignment
    /// point otherwise; Rotation is in degrees anticlockwise from the X axis.
    /// </summary>
    public class Text : EntityObject
    {
        public Text(string value, Vector3 position, double height, TextStyle style) : base("TEXT")
        {
            Value = value;
            Position = position;
            Height = height;
            Style = style;
        }

        public string Value { get; set; }

        public Vector3 Position { get; set; }

        public double Height { get; set; }

        public double Rotation { get; set; }

        public TextStyle Style { get; set; }

        public TextAlignment Alignment { get; set; } = TextAlignment.BaselineLeft;
    }
}
