/*
 * Adds point numbers to a path node: one for the end point and, through the arc constructor, one
 * for the centre. Both are parsed from strings by StringTools.ToUInt32 and stay 0 when not
 * supplied.
 */
namespace JaltaRa
{
    public class DrawPathPointNode : DrawPathNode
    {
        public uint PointNo = 0;
        public uint PointNoCentre = 0;

        public DrawPathPointNode()
        {}
        public DrawPathPointNode(char typeCode, double x, double y, string ptno)
            : base(typeCode, x, y)
        {
            PointNo = StringTools.ToUInt32(ptno);
        }
        public DrawPathPointNode(string typeCode,
                            double x, double y, double cx, double cy,
                            string ptno, string ptnoCent)
            : base(typeCode, x, y, cx, cy)
        {
            PointNo = StringTools.ToUInt32(ptno);
            PointNoCentre = StringTools.ToUInt32(ptnoCent);
        }
        /// <summary>
        /// Sets the number before the coordinates, and leaves the centre number and the arc centre
        /// unchanged.
        /// </summary>
        public void SetCoords(PointD data, uint ptno)
        {
            PointNo = ptno;
            SetCoords(data);
        }
        /// <summary>
        /// Prefixes the point and centre numbers to the base text, then adds the bad-node marker
        /// when flagged.
        /// </summary>
        public override string ToString()
        {
            return "P: " + PointNo.ToString()
                + " Cen: " + PointNoCentre.ToString() +" "+ base.ToString()
                + (BadNode ? "-Bad.Node" : "");
        }
    }
}
