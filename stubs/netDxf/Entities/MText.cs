// Stand-in for the netDxf library (no package registry here serves it): only the members the Utility program calls.
using netDxf.Tables;

namespace netDxf.Entities
{
    /// <summary>
    /// Multiline text; paragraph breaks stay in Value as the DXF code \P.
    /// </summary>
    public class MText : EntityObject
    {
        public MText(string value, Vector3 position, double height, TextStyle style) : base("MTEXT")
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

        public MTextAttachmentPoint AttachmentPoint { get; set; } = MTextAttachmentPoint.TopLeft;
    }
}
