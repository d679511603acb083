/*
 * Holds one node of a float-coordinate path: a one-character type code, an optional centre point
 * and an extension flag. Code '1' marks a line and every other code an arc, with '3' and '5' the
 * clockwise arcs. The constructors and Copy give the node a PointF built from the source point
 * rather than storing the source object.
 */
namespace JaltaRa
{
    public class VectorPathFNode
    {
        public char Type = '1';
        public PointF CenterPointF = default;  // nullable Cartesian point
        public bool Extension = false; // whether the centreline is extended or not, this has meaning only when touching the end nodes  

        public VectorPathFNode()
        {
        }

        public VectorPathFNode(char typeCode, PointF centre)
        {
            Type = typeCode;
            CenterPointF = new PointF(centre);
        }

        public VectorPathFNode(VectorPathFNode data)
        {
            Copy(data);
        }

        public VectorPathFNode(char typeCode, PointF centre, bool ext)
        {
            Type = typeCode;
            CenterPointF = new PointF(centre);
            Extension = ext;
        }

        public void Copy(VectorPathFNode data)
        {
            Type = data.Type;
            Extension = data.Extension;
            // A null centre stays null, because the PointF constructor is only called when the
            // source centre is not null.
            if (data.CenterPointF == null)
                CenterPointF = null;
            else
                CenterPointF = new PointF(data.CenterPointF);
            
        }

        public override string ToString()
        {
            return " Type: " + (IsLine ? "Line" : "Arc") + " " + Type.ToString();
        }

        public bool IsLine
        {
            get
            {
                return Type == '1';
            }
        }

        public bool IsArc
        {
            get
            {
                return Type != '1';
            }
        }

        public bool IsCW
        {
            get
            {
                return Type == '3' || Type == '5';
            }
        }
    }
}
