/*
 * Stores a 2D path of vertices, each with a parallel VectorPathFNode that records whether the
 * piece is a line or an arc. It builds, reshapes and measures the path. Vertices first go into
 * growable lists while the Points array is null. TransferTemporaryObjects, AddNodes or CopyPath
 * then move the class into fixed arrays, and most methods branch on which of the two stores is
 * live. Line segments can be split to a maximum length. Paths can be rotated, reversed with arc
 * directions flipped, and chained from loose segments. The class also computes perimeter, extents,
 * signed area and centroid.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace JaltaRa
{
    public class VectorPathFBase
    {

       
        public int UID = -1;
        public int ParentID = -1;
        /// <summary>
        /// Set by GetVertex when makeCurrent is true and by ReversePath. GetVertex sets it to null
        /// whenever the index is out of range, even when makeCurrent is false.
        /// </summary>
        public VectorPathFNode CurrentNode = null;
        public bool ExtensionsUsed = false;
        /// <summary>
        /// Assigned only by the offset constructor in this class.
        /// </summary>
        public bool NoArcsFlag = false;

        public bool DisplayOnly = false;

        /// <summary>
        /// Filled by FindCentroid or FindRegularCentroid. RotatePath(double) recomputes it with
        /// FindCentroid before rotating about it.
        /// </summary>
        public PointF Centroid = new PointF();
        
        /// <summary>
        /// No method in this class writes this field. SignedPolygonArea and FindCentroid each
        /// declare a local named area that hides it.
        /// </summary>
        public double area = 0;
        
        /// <summary>
        /// Holds a result only after SetPerimeter has run. ToString calls SetPerimeter each time,
        /// so the value it prints is current.
        /// </summary>
        private double perimeter = 0;
        /// <summary>
        /// Zero, the default, turns off segment splitting in the private AddLineSegments. It is set
        /// only by CopyPath(path, longest).
        /// </summary>
        private double LineMaxLength = 0;
        /// <summary>
        /// Toggled by ReversePath only when the offset is not ignored, so two such reversals return
        /// it to its first value.
        /// </summary>
        public bool IsReversed = false;

        /// <summary>
        /// One-shot guard: RotatePath sets it and then refuses further rotations. Nothing in this
        /// class clears it, so a caller must reset the public flag to rotate again.
        /// </summary>
        public bool isRotated = false;

        // point array
        private PointF[] Points = null;
        // nodes array
        private VectorPathFNode[] Nodes = null;

         // Adding new points and nodes
        private System.Collections.Generic.List<PointF> tempPoints = null;
		/// <summary>
		/// List-mode storage, used while Points is null. Every add, insert and remove touches both
		/// lists at the same index, so tempNodes[i] always describes tempPoints[i].
		/// </summary>
		private System.Collections.Generic.List<VectorPathFNode> tempNodes = null;

        

        /// <summary>
        /// Reports the array length once the arrays exist and are non-empty, and otherwise the list
        /// length. Slots cleared to null by RemoveAt or RemoveAllAfterPoint still count, because
        /// those methods do not shrink the arrays.
        /// </summary>
        public int Count
        {
            get
            {
                if (Points != null && Points.Length > 0)
                {
                    return Points.Length;
                }
                if (tempPoints != null && tempPoints.Count > 0)
                {
                    return tempPoints.Count;
                }

                return 0;
            }
        }
       
        public bool PriorArc
        {
            get
            {
                return false;
            }

        }

        /// <summary>
        /// Bounding box read by GetRectangleLocation and GetRectangleSize. These values stay 0
        /// until UpdateExtents runs, and they are not refreshed when points change.
        /// </summary>
        private double mine=0.0, minn=0.0, maxe=0.0, maxn=0.0;
        /// <summary>
        /// Needs at least three points and compares the first vertex with the last using PointF's
        /// == operator. A polygon built with a repeated closing vertex therefore reports closed.
        /// </summary>
        public bool IsClosed
        {
            get
            {                
                if (Count > 2)
                {
                    if (Points != null)
                    {
                        return Points[0] == Points[Count - 1];
                    }
                    if (tempPoints != null)
                    {
                        return tempPoints[0] == tempPoints[tempPoints.Count - 1];
                    }                    
                }

                return false;
            }
        }

        /// <summary>
        /// Keeps three decimals as an integer. For example, a reference of 2.5 gives
        /// Math.Round(2.5, 3) * 1000 = 2500.
        /// </summary>
        public int ReferenceNumberInt
        {
            get
            {
                return (int)(Math.Round(reference, 3) * 1000.00);
            }
        }

        /// <summary>
        /// Set only by the (refno, uid) constructor.
        /// </summary>
        private double reference = 0.0;
        public double ReferenceNumber
        {
            get
            {
                return reference;
            }

        }
        
        /// <summary>
        /// The private AddLineSegments rejects any segment longer than this and adds nothing.
        /// </summary>
        private double MaxDistance = 99999.99;

      
        /// <summary>
        /// Starts in list mode with empty lists, so nodes can be appended at once.
        /// </summary>
        public VectorPathFBase()
        {
            StartTemporaryObjects();
        }
        private bool OffsetPositive = true;
        private double Offset = 0.0;
        /// <summary>
        /// The offset is stored negated. With createdByOffset 2.5, Offset becomes -2.5 and
        /// OffsetPositive is true. The -0.0005 tolerance makes tiny negatives such as -0.0001 count
        /// as positive.
        /// </summary>
        public VectorPathFBase(double createdByOffset, bool noarcs, int uid, bool Extensions)
        {
            ExtensionsUsed = Extensions;

            if (createdByOffset > -0.0005)
            {
                OffsetPositive = true;
            }
            else
            {
                OffsetPositive = false;
            }
            Offset = createdByOffset * -1.00;
            NoArcsFlag = noarcs;
            UID = uid;
            StartTemporaryObjects();
        }
        public VectorPathFBase(double refno, int uid)
        {
            reference = refno;
            UID = uid;
            StartTemporaryObjects();
        }
        /// <summary>
        /// A false argument does nothing.
        /// </summary>
        public void Dispose(bool dispose)
        {
            if (dispose)
            {
                Dispose();
            }

        }
        public void Dispose()
        {
            Clear();
        }
        /// <summary>
        /// After Clear, both the arrays and the lists are null. StartTemporaryObjects must run
        /// again before AddNode can append in list mode, because that path calls tempPoints.Add
        /// directly.
        /// </summary>
        public virtual void Clear()
        {
            Points = null;
            Nodes = null;
            ClearTemp();
        }
        /// <summary>
        /// Empties the lists before dropping them, so any other holder of the same list objects
        /// also sees them emptied.
        /// </summary>
        public virtual void ClearTemp()
        {
            if (tempPoints != null)
            {
                tempPoints.Clear();
            }
            if (tempNodes != null)
            {
                tempNodes.Clear();
            }

            tempPoints = null;
            tempNodes = null;

        }

        
        /// <summary>
        /// ClearTemp always leaves both lists null, so both allocations below always run and any
        /// pending list contents are discarded. Points is not touched. If arrays already exist,
        /// AddNode keeps writing to them and ignores the new lists.
        /// </summary>
        public void StartTemporaryObjects()
        {
            // for adding objects before they are created...
            ClearTemp();

            if (tempPoints == null)
            {
                tempPoints = new System.Collections.Generic.List<PointF>(64);

            }
            if (tempNodes == null)
            {
                tempNodes = new System.Collections.Generic.List<VectorPathFNode>(64);

            }

        }

        
        /// <summary>
        /// Intended for list mode. With Points null, AddNodes creates arrays of exactly the list
        /// length and the loop copies both lists slot for slot. The lists are then dropped, which
        /// switches the class to array mode. With empty lists it only drops them and creates no
        /// arrays.
        /// </summary>
        public void TransferTemporaryObjects()
        {
            if (tempPoints != null && tempPoints.Count > 0)
            {
                AddNodes(tempPoints.Count);
                for (int cnt = 0; cnt < tempPoints.Count; cnt++)
                {
                    Points[cnt] = tempPoints[cnt];
                    Nodes[cnt] = tempNodes[cnt];
                }
            }

            ClearTemp();
        }

        
        /// <summary>
        /// In list mode SetPerimeter returns early, so Len shows 0.00. OFF shows the stored,
        /// negated offset.
        /// </summary>
        public override string ToString()
        {
            if (Count > 0)
            {
                SetPerimeter();
                return "Count: " + Count.ToString() + " OFF: " + Offset.ToString("0.00") + " Len: " + perimeter.ToString("0.00") + " " + UID.ToString();
            }
            return "empty " + UID.ToString();
        }

        
        /// <summary>
        /// Appends to the current content rather than clearing it. The first source vertex is added
        /// as-is. Each later vertex is reached through AddLineSegments from the previous one, so
        /// any piece longer than longest is split. The source must already be in array mode,
        /// because only path.Points is read.
        /// </summary>
        public void CopyPath(VectorPathFBase path,double longest)
        {
            LineMaxLength = longest;
            float fe, fn;
            fe = fn = 0.0f;

            for (int j = 0; j < path.Points.Length; j++)
            {
               

                if (j != 0)
                {
                    AddLineSegments(fe, fn, path.Points[j].X, path.Points[j].Y, false);
                }
                else
                {
                    AddNode(path.Points[j]);
                }
                fe = path.Points[j].X;
                fn = path.Points[j].Y;
            }

        }
        
        /// <summary>
        /// Replaces this path with new PointF and VectorPathFNode objects built by the copy
        /// constructors. The path ends in array mode, because Clear drops the lists and the new
        /// arrays are assigned directly. The arrays are sized by path.Count, and they are filled
        /// only from the source arrays.
        /// </summary>
        public void CopyPath(VectorPathFBase path)
        {
            Clear();

            PointF[] outPoints = new PointF[path.Count];
            VectorPathFNode[] outNodes = new VectorPathFNode[path.Count];
           
            if (path.Points != null)
            {
                for (int i = 0; i < path.Points.Length; i++)
                {
                    outPoints[i] = new PointF(path.Points[i]);

                }
            }
            if (path.Nodes != null)
            {
                for (int i = 0; i < path.Nodes.Length; i++)
                {
                    outNodes[i] = new VectorPathFNode(path.Nodes[i]);

                }
            }
            Points = outPoints;
            Nodes = outNodes;

        }

        /// <summary>
        /// With extensions on, index 1 and the given last index count as extension vertices. With
        /// extensions off, no index does.
        /// </summary>
        private bool IsExtension(int nextix, int lastix)
        {
            if (ExtensionsUsed)
            {
                if (nextix == 1)
                {
                    return true;
                }

                if (nextix == lastix)
                {
                    return true;
                }
            }
            return false;
        }

        
        /// <summary>
        /// Index 0 matters only in array mode. In list mode AddNode appends whatever ix is.
        /// </summary>
        public void AddNode(PointF point)
        {
           
            AddNode(0, point);
        }
        
        public void AddNode(int ix, PointF point)
        {

            AddNode(ix, point, new VectorPathFNode());
        }

        
        public void AddNode(int ix, PointF point, bool ext)
        {
            
            AddNode(ix, point, new VectorPathFNode());
        }
        
        /// <summary>
        /// In list mode the point and node are appended and ix is ignored. In array mode slot ix
        /// must already exist, for example through AddNodes(int), and whatever was there is
        /// overwritten.
        /// </summary>
        public void AddNode(int ix, PointF point, VectorPathFNode node)
        {
            if (Points == null)
            {
                tempPoints.Add(point);
                tempNodes.Add(node);
            }
            else
            {
           
                Points[ix] = point;
                Nodes[ix] = node;
            }

        }
        
        /// <summary>
        /// In array mode the arrays grow by one null slot at the end, and the tail is shifted up by
        /// one. For example, with length 4 and ix 1, the arrays become length 5, elements 1..3 move
        /// to 2..4, and the new point goes into slot 1.
        /// </summary>
        public void InsertNode(int ix, PointF point, VectorPathFNode node)
        {
            if (Points == null)
            {
                tempPoints.Insert(ix, point);
                tempNodes.Insert(ix, node);
            }
            else
            {
                AddNodes(1);
                Array.Copy(Points, ix, Points, ix + 1, Points.Length - 1 - ix);
                Array.Copy(Nodes, ix, Nodes, ix + 1, Nodes.Length - 1 - ix);
                Points[ix] = point;
                Nodes[ix] = node;
            }

        }

        
        /// <summary>
        /// Converts list mode to arrays first, then grows by data.Count and fills the new slots
        /// from start onward, each with a fresh node. Each item is cast to PointF by the foreach,
        /// so a non-PointF element throws InvalidCastException.
        /// </summary>
        public void AddNodes(ArrayList data)
        {
            if (data != null)
            {                
                int start = Count;                
                if (Points == null)
                {
                    TransferTemporaryObjects();
                }
                AddNodes(data.Count);
                foreach (PointF pt in data)
                {
                    AddNode(start++, pt);
                }                
            }
        }
        
        /// <summary>
        /// Reallocates both arrays number slots longer and copies the old entries. The new slots
        /// stay null until AddNode fills them. The locals named tempPoints and tempNodes are new
        /// arrays and leave the list fields untouched.
        /// </summary>
        public void AddNodes(int number)
        {
            int ix = number;
           
           if (Points != null)
            {
                ix += Points.Length;
            }
           
            // These locals hide the list fields of the same names.
            PointF[] tempPoints = new PointF[ix];
            VectorPathFNode[] tempNodes = new VectorPathFNode[ix];
            if (Points != null)
            {
                for (int i = 0; i < Points.Length; i++)
                {
                    tempPoints[i] = Points[i];
                    tempNodes[i] = Nodes[i];
                }

            }

            Points = tempPoints;
            Nodes = tempNodes;
        }
        
        /// <summary>
        /// Uses only the first two points. On an empty path pts[0] is added first, so the segment
        /// has a start vertex. The return value is the number of points added after the start, and
        /// it is 0 for null or for fewer than two points.
        /// </summary>
        public int AddLineSegments(PointF[] pts)
		{
			if (pts != null)
			{
				
                if (pts.Length > 1)
                {
                    if(Count == 0)
                    {
                        AddNode(pts[0]);
                    }
                    return AddLineSegments(pts[0].X, pts[0].Y, pts[1].X, pts[1].Y);
                }
                
            }
            return 0;
        }

        
        public int AddLineSegments(PointF from, PointF to, bool extensions)
        {
            return AddLineSegments(from.X, from.Y, to.X, to.Y, extensions);
        }
        
        /// <summary>
        /// Adds the segment only if one end matches the current last vertex, and adds it in the
        /// direction that continues the path. If the last vertex equals pts[1], the segment is
        /// walked from pts[1] to pts[0]. Returns false, with nothing added, when neither end
        /// touches. An empty path is seeded with pts[0].
        /// </summary>
        public bool AddContiguoseLineSegment(PointF[] pts)
        {
            if (Count == 0)
            {
                AddNode(pts[0]);
                AddLineSegments(pts[0].X, pts[0].Y, pts[1].X, pts[1].Y);
                return true;
            }
            else
            {
                PointF lastPoint = GetVertex(Count - 1);
                if (lastPoint.IsEqual(pts[0]))
                {

                    AddLineSegments(pts[0].X, pts[0].Y, pts[1].X, pts[1].Y);
                    return true;

                }
                else if (lastPoint.IsEqual(pts[1]))
                {
                    AddLineSegments(pts[1].X, pts[1].Y, pts[0].X, pts[0].Y);
                    return true;

                }


            }
            return false;
        }

        
		/// <summary>
		/// pts is laid out as x1, y1, x2, y2. The return value is the count from AddLineSegments.
		/// </summary>
		public int AddNearestLineSegment(float[] pts)
		{
			
			if (Count == 0)
			{
				return AddLineSegments(pts[0], pts[1], pts[2], pts[3]);

			}
			else
			{
				PointF lastPoint = GetVertex(Count - 1);

				double dp1 = SurveyMaths.distance(lastPoint.X,lastPoint.Y, pts[0], pts[1]);
                double dp2 = SurveyMaths.distance(lastPoint.X, lastPoint.Y, pts[2], pts[3]);

                // Takes the nearer end of the segment as the start point, which puts the farther
                // end after the start.
                if (dp1 < dp2)
				{
					return AddLineSegments(pts[0], pts[1], pts[2], pts[3]);
				}
				else
				{
					return AddLineSegments(pts[2], pts[3], pts[0], pts[1]);
				}
			}
		}
        
        /// <summary>
        /// In list mode, entries after ix are removed until Count equals ix + 1. In array mode, the
        /// slots after ix are set to null but the array length and Count do not change, which is
        /// why ix is advanced by hand.
        /// </summary>
        public void RemoveAllAfterPoint(int ix)
        {
            ix++;
            while (ix < Count)
            {
                if (Points == null) { 

                    tempPoints.RemoveAt(ix);
                    tempNodes.RemoveAt(ix);
                }
                else
                {
                    //point at ix is still to be processed so it can be left intact
                    Points[ix] = null;
                    Nodes[ix] = null;
                    ix++;
                }
            }

            
        }
        
        /// <summary>
        /// In list mode later entries shift down by one. In array mode the slot becomes null and
        /// later indexes stay where they are.
        /// </summary>
        public void RemoveAt(int ix)
        {
            if (ix < Count)
            {
                if (Points == null)
                {
                    
                    tempPoints.RemoveAt(ix);
                    tempNodes.RemoveAt(ix);
                }
                else
                {
                    Points[ix] = null;
                    Nodes[ix] = null;

                }
            }
        }
        
		/// <summary>
		/// coords is x1, y1, x2, y2. When the last vertex equals the first endpoint, the second
		/// endpoint moves into the first pair. The second pair is always overwritten with ieast and
		/// inorth. For example, with the last vertex (5,5), coords (5,5,8,8) and (9,9) given,
		/// coords becomes (8,8,9,9) and the method returns true. Without a match it becomes
		/// (5,5,9,9) and returns false.
		/// </summary>
		public bool FindAndSetContiguoseLineEnd(float[] coords, float ieast, float inorth)
		{
            bool ret = false;

            if (Count != 0)
            {
                PointF lastPoint = GetVertex(Count - 1);

                if (lastPoint.IsEqual(coords[0], coords[1]))
                {
                    ret = true;
                    coords[0] = coords[2];
                    coords[1] = coords[3];
                }
            }
            coords[2] = ieast;
            coords[3] = inorth;
            return ret;
        }

        
		public int AddLineSegments(float fe, float fn, float te, float tn)
		{
			return AddLineSegments(fe, fn, te, tn, false);
		}

        
        /// <summary>
        /// Adds the points that lie after the start point, never the start itself. The path's last
        /// vertex is expected to be the start already. Returns the number of points added, or 0
        /// when the segment is longer than MaxDistance.
        /// </summary>
        private int AddLineSegments(float fe, float fn, float te, float tn, bool extensions)
        {
            double dst = 0.0;
            double brg = 0.0;

            ArrayList lens = new ArrayList();

            SurveyMaths.polar(te, tn, fe, fn, ref brg, ref dst);
            if (dst > MaxDistance)
            {
                return 0;
            }


            double xe = 0.0;
            double yn = 0.0;

            // work out line lengths
            if (!SurveyMaths.iszero(LineMaxLength) && dst > LineMaxLength)
            {
                // Intermediate points are placed every LineMaxLength from the start while more
                // than 1.5 times that length remains, so the final piece is between 0.5 and 1.5
                // lengths long. For example, with a maximum of 10 and a length of 34, points are
                // added at 10 and 20, 14 remains, and then the end point is added, giving 3
                // points.
                double warning = LineMaxLength * 1.5;
                double running = 0.0;
                while (dst > warning)
                {
                    running += LineMaxLength;
                    xe = fe;
                    yn = fn;
                    SurveyMaths.coordAddition(brg, running, ref xe, ref yn);
                    dst -= LineMaxLength;
                    lens.Add(new PointF(xe,yn));
                }

            }
            lens.Add(new PointF(te, tn));
            int count = 0;
            // In list mode AddNode appends, so count only tracks position. In array mode the
            // arrays grow by lens.Count first and the new points fill the slots from the old end
            // onward.
            if (Points == null)
            {
                count = tempPoints.Count;
            }
            else if (Points != null)
            {
                count = Count;
                AddNodes(lens.Count);
            }

            foreach (PointF pt in lens)
            {
                AddNode(count, pt, extensions);
                count++;
            }

            return lens.Count;
        }

        
		/// <summary>
		/// Removes the last vertex and its node. Array mode shrinks both arrays by one. In list
		/// mode an empty path gives index -1, and List.RemoveAt throws for that index.
		/// </summary>
		public void RemoveNode()
		{
            if (Points == null)
            {
                int i = tempPoints.Count - 1;
               
                tempPoints.RemoveAt(i);
                tempNodes.RemoveAt(i);
            }
            else
            {

                int i = Points.Length - 1;
                if (i > -1)
                {
                    // remove last pt
                    Points[i] = null;
                    Nodes[i] = null;
                    // resize array
                    Array.Resize(ref Points, i);
                    Array.Resize(ref Nodes, i);
                }
            }
		}

        /// <summary>
        /// Converts to Base.Drawing.PointF from the arrays only. It returns null in list mode.
        /// </summary>
        public Base.Drawing.PointF[] ToArray()
        {
            if (Points != null)
            {
                Base.Drawing.PointF[] ret = new Base.Drawing.PointF[Points.Length];
                int x = 0;
                for (int i = 0; i < Points.Length; i++)
                {
                    ret[x] = new Base.Drawing.PointF(Points[i].X, Points[i].Y);
                    x++;
                }
                return ret;
            }
            return null;
        }

        
        /// <summary>
        /// Rotates about the area centroid from FindCentroid, not the vertex average.
        /// </summary>
        public void RotatePath(double degrees)
        {
            FindCentroid();
            PointF cen = new PointF(Centroid);
            RotatePath(degrees,cen);
        }
        
        /// <summary>
        /// Points are transformed in place, in whichever store is live. For arc nodes the arc
        /// centre is transformed too, so arcs keep their shape.
        /// </summary>
        public void RotatePath(double degrees, PointF centre)
        {
            if (SurveyMaths.issamebearing(degrees,0.00))
            {
                //platforms ignore values close to zero... Matrix class will ignore degrees testing here if removed
                return;
            }

            if (isRotated == true)
            {
                return;
            }

            isRotated = true;
            Base.MatrixManager mtr = Base.Platform.GetMatrixManager(centre.X, centre.Y, degrees, true);


            if (Points != null)
            {
                for (int i = 0; i < Points.Length; i++)
                {
                    Points[i].Transform(mtr);
                    VectorPathFNode node = Nodes[i];
                    if (node.IsArc == true)
                    {
                        node.CenterPointF.Transform(mtr);
                    }
                }
            }
            else if (tempPoints != null)
            {
                for (int i = 0; i < tempPoints.Count; i++)
                {
                    tempPoints[i].Transform(mtr);
                    VectorPathFNode node = tempNodes[i];
                    if (node.IsArc == true)
                    {
                        node.CenterPointF.Transform(mtr);
                    }
                }
            }

        }

        // returns ok map id as master flips path
        public void ReversePath()
        {
            // Passes IgnoreOffset as true, so Offset and IsReversed stay unchanged.
            ReversePath(0, true);
        }
        
        public int ReversePath(int currentVertex)
        {
            return ReversePath(currentVertex, false);
        }
       
        /// <summary>
        /// Needs array mode, because it walks Points directly. The node objects are reused and
        /// their arc types are changed in place, while the arrays are rebuilt in reverse order.
        /// </summary>
        public int ReversePath(int currentVertex, bool IgnoreOffset)
        {
            // The vertex that sat at currentVertex ends up here. For example, with Count 5 and
            // currentVertex 1, the result is 3.
            int master_map_line_id = Count - 1 - currentVertex;
            // do arrays
            PointF[] outPoints = new PointF[Count];
            VectorPathFNode[] outNodes = new VectorPathFNode[Count];

            int old = 0;
            for (int i = Points.Length-1; i > -1; i--)
            {                
                VectorPathFNode node = Nodes[i];

                // Arc nodes swap type 2 with 3 and type 4 with 5, so each arc keeps its turning
                // sense when walked backwards. Other types are unchanged.
                if (node.IsArc == true)
                {
                    //note:
                    // if the next extnode after this returned value is a 3 or a 5 then we add an extra vertex to this point
                    // master map will do 360 arcs by flipping the following point R / L

                    if (node.Type == '2')
                    {
                        node.Type = '3';
                        //flipping arc is ok for arcs 180 or less as we reverse endpoints
                        // for over arc we need an extra vertex as we create a full 360 arc vertex if the the next point is a '3' type final vertex
                    }
                    else if (node.Type == '3')
                    {
                        node.Type = '2';
                        
                    }
                    else if (node.Type == '4')
                    {
                        node.Type = '5';
                        
                    }
                    else if (node.Type == '5')
                    {
                        node.Type = '4';

                    }
                    
                }

                outPoints[old] = Points[i];
                outNodes[old] = node;
                old++;
            }

            Points = outPoints;
            Nodes = outNodes;


            CurrentNode = Nodes[master_map_line_id];
            if (!IgnoreOffset)
            {
                // Flips the side of the offset to match the new direction of travel.
                IsReversed = IsReversed == true ? false : true;

                Offset *= -1.00;
            }
            return master_map_line_id;

               

        }

        
        /// <summary>
        /// Walks from the last vertex back to the first. Each index i below the last adds the piece
        /// from vertex i to vertex i+1, and Nodes[i] decides whether that piece is a line or an
        /// arc. Works only in array mode and leaves 0 for fewer than two points.
        /// </summary>
        public void SetPerimeter()
        {
            perimeter = 0.0;
            if (Points == null || Points.Length < 2)
            {
                return;
            }
            PointF prior = new PointF();
            int count = 0;
            for (int i = Points.Length - 1; i > -1; i--)
            {
                PointF pt = Points[i];
                VectorPathFNode node = Nodes[i];
                if (node.IsArc)
                {
                    // estimate length
                    double dst2 = 0.00;
                    double dst1 = 0.00;
                    float brg1 = 0.0f;
                    float brg2 = 0.0f;

                    SurveyMaths.polar(prior, pt, ref brg1, ref dst2);
                    bool zero = false;
                    if (SurveyMaths.iszero(dst2))
                    {
                        zero = true;
                    }
                    SurveyMaths.polar(prior, node.CenterPointF, ref brg1, ref dst1);
                    SurveyMaths.polar(pt, node.CenterPointF, ref brg2, ref dst2);


                    // The radius is the mean of the two end-to-centre distances. When the two ends
                    // coincide, the arc is taken as a full circle using the first distance alone.
                    double nwarc_radius = ((dst1+dst2) / 2.00);
                    if (zero)
                    {
                        nwarc_radius = dst1;
                    }
                    

                    double baseArcBearing2R = brg1 - brg2;
                    if (baseArcBearing2R < 0.00)
                    {
                        baseArcBearing2R += 360.00;
                    }
                    // Arc length from the swept angle in degrees, wrapped into 0 to 360. For
                    // example, 90 degrees at radius 10 gives 90 * 2 * π * 10 / 360 ≈ 15.71.
                    double nwperrad = (baseArcBearing2R * 2.00) * Math.PI * nwarc_radius / 360.00;
                    if (zero)
                    {
                        nwperrad = dst1 * 2.00 * Math.PI;
                    }

                    perimeter += nwperrad;

                }

                else if (count > 0)
                {
                    // The straight-line length is added only once prior holds a real vertex. That
                    // happens from the second vertex visited onward.
                    perimeter += prior.Length(pt);
                }
                
                count++;
                prior = pt;
            }
        }

        
        public bool IsClear()
        {
            if (Count == 0)
            {
                return true;
            }
            return false;
        }

        
        /// <summary>
        /// Checks only the upper bound and reads the node array.
        /// </summary>
        public bool IsLine(int entityindex)
        {
            if(entityindex < Count)
            {
                return Nodes[entityindex].IsLine;
            }
            return false;
        }

        
        /// <summary>
        /// Out-of-range indexes are first wrapped by ResolveVertex. An index that is still out of
        /// range returns null.
        /// </summary>
        public VectorPathFNode GetVertexNode(int index)
        {
            if (index < 0 || index >= Count)
            {
                index = ResolveVertex(index);
            }

            if (index > -1 && index < Count)
            {
                if (Nodes != null)
                {
                    return Nodes[index];
                }
                else if (tempNodes != null)
                {

                    return tempNodes[index];
                }
            }
            return null;
        }
      
        public PointF GetVertex(int index)
        {
            return GetVertex(index,false);
        }
        
        /// <summary>
        /// Starts offset steps away and keeps stepping by one in the sign of offset (offset &lt; 1
        /// counts as backward) until it finds a vertex that differs from the current one. Indexes
        /// wrap through ResolveVertex. Unlike the PointF overload of ResolveVertex, this loop has
        /// no step limit. newIndex receives the index of the vertex returned.
        /// </summary>
        public PointF GetNextUniqueVertex(int currentindex, int offset, ref int newIndex)
        {
            PointF pt1 = GetVertex(currentindex);
            
            int newix = ResolveVertex(currentindex + offset);
            
            PointF pt2 = GetVertex(newix);
            //Pain in the ass. Convert errors and also crosspoints on last to first line. can cause repeated points in polygons, node index is on the second of the pair.

            // add offset to remove duplicates
            while (pt1.IsEqual(pt2))
            { 
                newix += offset < 1 ? -1 : 1;
                pt2 = GetVertex(newix = ResolveVertex(newix));
            }
            newIndex = newix;
            return pt2;
        }
        
        /// <summary>
        /// Returns a new PointF constructed from the stored vertex. For an out-of-range index it
        /// returns a default PointF and clears CurrentNode.
        /// </summary>
        public PointF GetVertex(int index, bool makeCurrent)
        {
            if (index > -1 && index < Count)
            {
                if (Points != null)
                {
                    if (makeCurrent)
                    {
                        CurrentNode = Nodes[index];
                    }
                    return new PointF(Points[index]);
                }
                else if (tempPoints != null)
                {
                    if (makeCurrent)
                    {
                        CurrentNode = tempNodes[index];
                    }
                    return new PointF(tempPoints[index]);
                }
            }
            CurrentNode = null;
            return new PointF();
        }
       
        
        public bool IsVertex(int index)
        {
            if (index > -1 && index < Count)
            {

                return true;
            
            }
            return false;
 
        }
       
        /// <summary>
        /// Wraps only once and reads Points.Length, so it needs array mode. On a closed five-point
        /// path, -1 gives 4 and 6 gives 1. On an open path, negative indexes come back unchanged,
        /// while indexes past the end still wrap.
        /// </summary>
        public int ResolveVertex(int index)
        {
            if (IsClosed)
            {
                if (index < 0)
                {
                    return Points.Length + index;
                }
                if (index >= Points.Length)
                {
                    return index - Points.Length;
                }
            }
            else
            {
                if (index >= Points.Length)
                {
                    return index - Points.Length;
                }
            }   
            return index;
        }

        /// <summary>
        /// Skips vertices equal to CurrentPoint by moving shift at a time. It gives up after six
        /// moves and returns the last index even if it still matches.
        /// </summary>
        public int ResolveVertex(PointF CurrentPoint, int index, int shift)
        {
            int count = 0;
            int newix = index;
            if (IsVertex(newix) == false)
            {
                newix = ResolveVertex(newix);
            }
            PointF pt2 = GetVertex(newix);
            //Pain in the ass. Convert errors and also crosspoints on last to first line. can cause repeated points in polygons, node index is on the second of the pair.

            // add offset to remove duplicates
            while (pt2.IsEqual(CurrentPoint))
            {
                newix = ResolveVertex(newix + shift);
                pt2 = GetVertex(newix);
                count++;
                if (count > 5)
                {
                    break;
                }
            }
            return newix;
        }

       
        /// <summary>
        /// Returns '1' when the index is out of range or no nodes exist. The parameterless overload
        /// asks about the last vertex.
        /// </summary>
        public char GetEntityType(int entityIndex)
        {
            if (Nodes != null)
            {
                if (entityIndex > -1 && entityIndex < Count)
                {                    
                    return Nodes[entityIndex].Type;
                }
            }
            else if (tempNodes != null)
            {
                if (entityIndex > -1 && entityIndex < Count)
                {
                    return tempNodes[entityIndex].Type;
                }
            }
            return '1';
        }
      
        public char GetEntityType()
        {
            return GetEntityType(Count-1);
        }
       
        /// <summary>
        /// Meaningful only after UpdateExtents. Location is the minimum corner and size is the
        /// width and height.
        /// </summary>
        public PointF GetRectangleLocation()
        {
            return new PointF(mine, minn);
        }
       
        public PointF GetRectangleSize()
        {
            return new PointF(maxe - mine, maxn - minn);
        }
       
        public double CurrentOffset()
        {
            return Offset;
        }
        
        /// <summary>
        /// Gives dst the sign that matches the offset side. A zero offset always gives a positive
        /// result. A positive Offset keeps dst's sign. A negative Offset flips it. For example,
        /// with Offset -2.5, 3 becomes -3 and -3 becomes 3. Values within 0.0005 below zero count
        /// as non-negative.
        /// </summary>
        public double GetSignedOffset(double dst)
        {
            if (SurveyMaths.iszero(Offset))
            {
                return Math.Abs(dst);
            }
            else if (Offset > 0.00)
            {
                if (dst > -0.0005)
                {
                    return Math.Abs(dst);
                }
                else
                {
                    return Math.Abs(dst)*-1.00;
                }
            }
            else
            {
                if (dst < -0.0005)
                {
                    return Math.Abs(dst);
                }
                else
                {
                    return Math.Abs(dst)*-1.00;
                }
            }
        }
        
        public void UpdateExtents()
        {
            if (Count > 0)
            {                
                // Inverted sentinel extents let the first point set all four bounds. An empty path
                // gets an all-zero box instead.
                SetExtents(99999999.99, -99999999.99, 99999999.99, -99999999.99);
                if (Points != null)
                {
                    for (int i = 0; i < Points.Length; i++)
                    {

                        CheckExtents(Points[i].X, Points[i].Y);

                    }
                }
                else if (tempPoints != null)
                {
                    for (int i = 0; i < tempPoints.Count; i++)
                    {
                        PointF pt = tempPoints[i];
                        CheckExtents(pt.X, pt.Y);
                    }
                }
            }
            else
            {
                SetExtents(0.0, 0.0, 0.0, 0.0);
            }
        }

        
        private void CheckExtents(double east, double north)
        {
            if (mine > east)
            {
                mine = east;
            }

            if (maxe < east)
            {
                maxe = east;
            }

            if (minn > north)
            {
                minn = north;
            }

            if (maxn < north)
            {
                maxn = north;
            }
        }
       
        /// <summary>
        /// The argument order is min east, max east, min north, max north, which is not the field
        /// order.
        /// </summary>
        private void SetExtents(double minein, double maxein, double minnin, double maxnin)
        {
            maxe = maxein;
            mine = minein;
            maxn = maxnin;
            minn = minnin;
        }
        
        public float PolygonArea()
        {
            return Math.Abs(SignedPolygonArea());
        }
        /// <summary>
        /// Trapezoid sum over consecutive vertices with no closing edge, so the path should repeat
        /// its first vertex at the end. For the unit square (0,0),(1,0),(1,1),(0,1),(0,0), only the
        /// third term is non-zero: (0-1)*(1+1)/2 = -1. The sign shows the vertex order.
        /// </summary>
        public float SignedPolygonArea()
        {
          
            int n = Count - 1;
            double area = 0.00;
            for(int i = 0;i < n;i++)
            {
                if (Points != null)
                {
                    area += ((Points[i + 1].X - Points[i].X) * (Points[i + 1].Y + Points[i].Y) / 2.0f);
                }
                else if (tempPoints != null)
                {
                    area += ((tempPoints[i + 1].X - tempPoints[i].X) * (tempPoints[i + 1].Y + tempPoints[i].Y) / 2.0f);
                }
            }
            return (float)area;
        }
        /// <summary>
        /// The plain mean of the vertices, leaving out the repeated closing vertex when the path is
        /// closed. With one vertex or none the centroid becomes (0,0). The sums use decimal.
        /// </summary>
        public void FindRegularCentroid()
        {
            decimal X = 0;
            decimal Y = 0;
            int nbPoints = IsClosed ? Count - 1: Count;
            if (nbPoints > 1)
            {
                if (Points != null)
                {
                    for (int i = 0; i < nbPoints; i++)
                    {
                        X += (decimal)Points[i].X;
                        Y += (decimal)Points[i].Y;
                    }
                }
                else if (tempPoints!=null)
                {
                    for (int i = 0; i < nbPoints; i++)
                    {
                        X += (decimal)tempPoints[i].X;
                        Y += (decimal)tempPoints[i].Y;                        
                    }
                }
                X = X / nbPoints;
                Y = Y / nbPoints;
            }
            Centroid.Copy((float)X, (float)Y);          
        }
        /// <summary>
        /// Polygon centroid from the cross-product sums divided by six times the unsigned area. For
        /// the unit square (0,0),(1,0),(1,1),(0,1),(0,0), cx = cy = 3, the area is 1, and the
        /// centroid is (0.5, 0.5). When the area is near zero the raw sums are kept undivided.
        /// </summary>
        public void FindCentroid()
        {

            int n = Count - 1;
            double cx = 0.00;
            double cy = 0.00;

            if (Points != null)
            {
                for (int i = 0; i < n; i++)
                {

                    double d = (Points[i].X * Points[i + 1].Y - Points[i + 1].X * Points[i].Y);
                    cx += (Points[i].X + Points[i + 1].X) * d;
                    cy += (Points[i].Y + Points[i + 1].Y) * d;
                }
            }
            else if (tempPoints!=null)
            {
                for (int i = 0; i < n; i++)
                {
                    double d = (tempPoints[i].X * tempPoints[i + 1].Y - tempPoints[i + 1].X * tempPoints[i].Y);
                    cx += (tempPoints[i].X + tempPoints[i + 1].X) * d;
                    cy += (tempPoints[i].Y + tempPoints[i + 1].Y) * d;                    
                }
            }

            double area = PolygonArea();
          
            if (!SurveyMaths.iszero(area))
            {
                cx /= (6.0 * area);
                cy /= (6.0 * area);
            }
            // The area is unsigned, so the opposite vertex order yields negated sums. Flipping
            // both coordinates when cx is negative undoes that for shapes whose centroid has
            // positive X.
            if (cx < 0.00)
            {
                cx = -cx;
                cy = -cy;
            }
            Centroid.Copy((float)cx, (float)cy);
        }
        
        public void GetExtents()
        {
        }
        
        /// <summary>
        /// Chains loose segments into one path and removes each one it uses from lines, so the
        /// segments that do not connect are left behind. Returns an empty path when lines is empty.
        /// The returned path is still in list mode.
        /// </summary>
        public static VectorPathFBase GetPathFromEntitiesArray(ArrayList lines,Dictionary<PointF,int> pointHitsToStart)
        {
            VectorPathFBase edge = new VectorPathFBase();
            int count = 0;

            int node_start = 0;
            
            bool reverse = false;
            int ctr = 0;
                // Starts from the first segment that has an end point with a count of 1. If that
                // end is Point2, the segment is walked reversed. When no such end exists, it
                // starts from segment 0 unreversed.
                foreach (LineSegmentF segs in lines)
                {
                   
                    if (pointHitsToStart.ContainsKey(segs.Point1) && pointHitsToStart[segs.Point1] == 1)
                    {
                        node_start = ctr;
                        break;
                    }
                if (pointHitsToStart.ContainsKey(segs.Point2) && pointHitsToStart[segs.Point2] == 1)
                {
                    node_start = ctr;
                    reverse = true;
                    break;
                }

                ctr++;
                }

               
                    

            bool found_item;
            // The first pass places the start segment. Each later pass rescans from the beginning
            // for any segment touching the last vertex. Scanning stops after a pass attaches
            // nothing.
            do
            {
                found_item = false;
                for (int i = 0; i < lines.Count; i++)
                {
                    if (count == 0)
                    {
                        LineSegmentF line = (LineSegmentF)lines[node_start];
                        PointF[] pts = line.GetAllPoints(reverse);


                        edge.AddNode(pts[0]);
                        edge.AddNode(pts[1]);
                        count++;
                        found_item = true;
                        lines.RemoveAt(node_start);
                        break;
                    }
                    else
                    {
                        LineSegmentF line = (LineSegmentF)lines[i];
                        PointF[] pts = line.GetAllPoints();
                        

                        if (edge.AddContiguoseLineSegment(pts))
                            {
                                count++;
                                found_item = true;
                            }
                        if (found_item)
                        {
                                lines.RemoveAt(i);
                                break;
                        }
                        
                    }

                     
                }
            }
            while (found_item);

            return edge;
        }
        
        /// <summary>
        /// Divides the summed segment lengths by the vertex count rather than the segment count,
        /// then by 5. For example, three vertices with segments of 10 and 20 give 30 / 3 / 5 = 2.
        /// An empty path gives 0.0 / 0, which is NaN.
        /// </summary>
        public double GetBestAverageOfSegmentsForSmoothing()
        {
            double longest = -9999.0;
            double aggregate = 0.0;
            List<PointF> verts = new List<PointF>();
            for(int i = 0;i < Count;i++)
            {
                verts.Add(GetVertex(i));
                if (i > 0)
                {
                    double dst = verts[i - 1].Length(verts[i]);
                    if (dst > longest)
                    {
                        longest = dst;
                    }
                    aggregate += dst;
                }
                
            }
            aggregate /= Count;

            return aggregate/5.0;
        }
        /// <summary>
        /// Inserts the midpoint between verts[index-1] and verts[index] into both the path and
        /// verts, so verts must list the same vertices as the path. Returns 1 when a point is
        /// inserted and 0 for an index outside 1..Count-1.
        /// </summary>
        private int SplitSegment(int index,List<PointF> verts)
        {
            if (index > 0 && index < verts.Count)
            {
                float bearing = 0.0f;
                double dist = 0.0;
                SurveyMaths.polar(verts[index], verts[index - 1], ref bearing, ref dist);
                PointF mid = new PointF(verts[index - 1]);
                SurveyMaths.traverse(bearing, dist/2.00,mid);
                InsertNode(index, mid, new VectorPathFNode());
                verts.Insert(index, mid);
                return 1;
            }
            return 0;
        }
        
        public void Dump()
        {
        }
    }
}
