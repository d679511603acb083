/*
 * Holds one node of a double-coordinate path, where code '1' marks a line and any other code an
 * arc, with '3' and '5' the clockwise arcs. Arc nodes carry a centre, which GetRadius measures
 * from and GetArcD needs. Reverse flips the turning direction, and Copy duplicates the node's
 * geometry, flags and ID.
 */
namespace JaltaRa
{
    public class VectorPathNode
    {
        public char Type = '1';
        public PointD CenterPointD = default;  // nullable Cartesian point
        public int IDArc = -1;  // needed for when this is an arc
        public double Bearing;
        public bool IsMidPoint = false;  // helps to bisect arcs into two segments
        public bool IsExtension = false; // whether the segment is extended
        public int ID;
        public long IDSource = -1;

        public VectorPathNode()
        {
        }

        public VectorPathNode(bool extension)
        {
            IsExtension = extension;
        }

        public VectorPathNode(VectorPathNode data)
        {
            Copy(data);
        }

        public VectorPathNode(char typeCode, PointD centre, bool midPoint, int arcID)
        {
            Type = typeCode;
            CenterPointD = centre;
            IsMidPoint = midPoint;
            IDArc = arcID;
        }

        public override string ToString()
        {
            return ID.ToString() + " Type: " + (IsLine ? "Line" : "Arc") + " " + Type.ToString();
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

        /// <summary>
        /// Swaps '3' and '2', and '5' and '4'; any other arc code becomes '3', and lines are left
        /// unchanged.
        /// </summary>
        public void Reverse()
        {
            if(IsArc)
            {
                if (Type == '3')
                    Type = '2';
                else if (Type == '5')
                    Type = '4';
                else if (Type == '4')
                    Type = '5';
                else
                    Type = '3';
            }
        }

        /// <summary>
        /// Returns the distance from the given end point to the centre, while a line, or a node
        /// with no centre, gives 0.0.
        /// </summary>
        public double GetRadius(PointD fromOrTo)
        {
            if (IsArc && CenterPointD != null)
                return SurveyMaths.distance(fromOrTo, CenterPointD);

            return 0.0;
        }

        /// <summary>
        /// IDArc and IDSource are not assigned here, so the target keeps its own values for them,
        /// which is -1 for a newly built node.
        /// </summary>
        public void Copy(VectorPathNode data)
        {
            Type = data.Type;
            if (data.CenterPointD == null)
                CenterPointD = null;
            else
                CenterPointD = new PointD(data.CenterPointD);
            Bearing = data.Bearing;
            IsMidPoint = data.IsMidPoint;
            IsExtension = data.IsExtension;
            ID = data.ID;
        }

        /// <summary>
        /// Builds the arc with its end points ordered by direction: a clockwise node puts the to
        /// point first, so a code '3' node from (0,0) to (10,0) around (5,0) gives the array {10,
        /// 0, 0, 0, 5, 0}. CenterPointD must be set, because both branches read its X and Y.
        /// </summary>
        public ArcD GetArcD(double fre, double frn, double toe, double ton)
        {
            double[] arresult = null;
            if (IsCW)
            {               
                arresult = new double[] { toe, ton, fre, frn, CenterPointD.X, CenterPointD.Y };
            }
            else
            {
                arresult = new double[] { fre, frn, toe, ton, CenterPointD.X, CenterPointD.Y };
            }
            return new ArcD(arresult);
        }
    }
}
