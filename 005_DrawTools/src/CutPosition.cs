using System;
using JaltaRa;
using JaltaRa.Paths;

namespace DrawTools
{
    /// <summary>
    /// One place where the cutter meets the target path: the point on the path (X, Y), the path
    /// vertex and segment it belongs to, its signed distance from the cutter and the travel bearing
    /// along the segment. CutPathManager collects these per vertex; CutInsertPosition and
    /// CutTouchPosition build on it.
    /// </summary>
    public class CutPosition
    {
        #region Class Data
        /// <summary>
        /// Distance that stands for "no distance found yet"; any real offset is smaller.
        /// </summary>
        public static readonly double HIGH_VALUE_OFFSET = PointD.HIGH_VALUE_OFFSET;

        public double X = 0;
        public double Y = 0;
        public int Vertex = -1;
        public int VertexFr = -1;
        public int VertexTo = -1;
        public double DistanceDirect = HIGH_VALUE_OFFSET;
        public double DistanceToPath = HIGH_VALUE_OFFSET;
        public double DistanceToVertices = HIGH_VALUE_OFFSET;
        public double Length = 0;
        public float BearingTravel = 0;
        public float BearingSegment = 0;
        public bool IsArc = false;
        public bool IsIntersectionSegment = false;
        public bool IsSegmentPerpendicular = false;
        public bool IsUnderCutSegment = false;
        public int LogIX = 0;
        /// <summary>
        /// -1 marks an entry that must be reset; otherwise it holds the vertex the entry was made
        /// for.
        /// </summary>
        public int VertMustBeResetFlag = -1;

        private bool isValid = true;
        private bool isApproaching = false;
        private bool isPointToPoint = false;
        private int cuts = 0;
        private PointD[] cutPoints = new PointD[2];
        private PointD vertexPoint = null;
        #endregion

        #region constructors
        public CutPosition()
        {
        }
        /// <summary>
        /// A point-to-point position: the point on the cutter nearest a vertex, with its distance.
        /// </summary>
        public CutPosition(PointD pos, int vertex, double distance)
        {
            SetPosition(pos);
            Vertex = VertexFr = VertexTo = vertex;
            DistanceDirect = distance;
            isPointToPoint = true;
        }
        /// <summary>
        /// A position on a path segment, which runs from vertex Pos2 to vertex Pos.
        /// </summary>
        public CutPosition(VectorPathSegment segment)
        {
            Vertex = segment.Pos;
            VertexFr = segment.Pos2;
            VertexTo = segment.Pos;
            IsArc = segment.IsArc;
            BearingTravel = BearingSegment = (float)segment.Bearing;
            Length = segment.Length;
        }
        public CutPosition(double x, double y, int vertex, double distance, int vertexFr, int vertexTo)
        {
            SetPosition(x, y);
            Vertex = vertex;
            DistanceDirect = distance;
            VertexFr = vertexFr;
            VertexTo = vertexTo;
        }
        #endregion

        #region Properties
        public bool IsValid => isValid;
        public bool IsApproaching => isApproaching;
        public bool IsPointToPoint => isPointToPoint;
        /// <summary>
        /// Number of points where the cutter crosses the segment (0, 1 or 2).
        /// </summary>
        public int Cuts => cuts;
        /// <summary>
        /// The two vertices of the segment, lower first, so both travel directions give one key.
        /// </summary>
        public string VertexPair => Math.Min(VertexFr, VertexTo).ToString() + "-" + Math.Max(VertexFr, VertexTo).ToString();
        #endregion

        #region Methods
        public virtual PointD GetPointD()
        {
            return new PointD(X, Y);
        }
        public void SetPosition(PointD pos)
        {
            if (pos == null)
            {
                return;
            }
            X = pos.X;
            Y = pos.Y;
        }
        public void SetPosition(double x, double y)
        {
            X = x;
            Y = y;
        }
        public void SetVertexPoint(PointD vertex)
        {
            vertexPoint = vertex == null ? null : new PointD(vertex);
        }
        public void SetInvalid()
        {
            isValid = false;
        }
        public void SetApproach(bool approaching)
        {
            isApproaching = approaching;
        }
        /// <summary>
        /// True when the cutter is nearer the path than the given crash distance.
        /// </summary>
        public bool IsCrashApproaching(double crashDistance)
        {
            return Math.Abs(DistanceDirect) < crashDistance;
        }
        public bool IsVertexInSegment(int vertex)
        {
            return vertex == Vertex || vertex == VertexFr || vertex == VertexTo;
        }
        public bool IsSameSegment(int vertexFr, int vertexTo)
        {
            return (VertexFr == vertexFr && VertexTo == vertexTo) || (VertexFr == vertexTo && VertexTo == vertexFr);
        }
        public bool IsEqual(CutPosition other)
        {
            if (other == null)
            {
                return false;
            }
            return Vertex == other.Vertex
                && SurveyMaths.isequal(DistanceDirect, other.DistanceDirect, 0.001)
                && GetPointD().Length(other.GetPointD()) < 0.001;
        }
        /// <summary>
        /// The vertex to follow for this position: the current one while it belongs to the
        /// segment, else the segment vertex nearer the given point, else the position's vertex.
        /// </summary>
        public int BestVertex(PointD nearTo, int currentVertex)
        {
            if (currentVertex != -1 && IsVertexInSegment(currentVertex))
            {
                return currentVertex;
            }
            if (nearTo != null && vertexPoint != null && VertexFr != VertexTo)
            {
                return vertexPoint.Length(nearTo) <= GetPointD().Length(nearTo) ? Vertex : (Vertex == VertexTo ? VertexFr : VertexTo);
            }
            return Vertex != -1 ? Vertex : currentVertex;
        }
        public void ReverseBearing()
        {
            BearingTravel = SurveyMaths.degrees(BearingTravel + 180f);
        }
        /// <summary>
        /// A position beyond the path (negative distance) lies on an undercut segment.
        /// </summary>
        public void SetSegmentIsUnderCut()
        {
            IsUnderCutSegment = DistanceDirect < 0;
        }
        /// <summary>
        /// Keeps the valid crossing points and puts the position on them (the middle of two).
        /// </summary>
        public void SetCuts(PointD[] points)
        {
            cuts = 0;
            cutPoints = new PointD[2];
            if (points == null)
            {
                return;
            }
            foreach (PointD pt in points)
            {
                if (pt != null && pt.IsValidPoint() && cuts < 2)
                {
                    cutPoints[cuts++] = new PointD(pt);
                }
            }
            if (cuts == 1)
            {
                SetPosition(cutPoints[0]);
            }
            else if (cuts == 2)
            {
                SetPosition(cutPoints[0].MidPoint(cutPoints[1]));
            }
        }
        public PointD[] GetCuts()
        {
            return cutPoints;
        }
        /// <summary>
        /// Sets the segment length and the distance from the position to the nearer segment end.
        /// </summary>
        public void SetDistance(PointD fr, PointD to)
        {
            if (fr == null || to == null)
            {
                return;
            }
            Length = fr.Length(to);
            PointD pos = GetPointD();
            DistanceToVertices = Math.Min(pos.Length(fr), pos.Length(to));
        }
        public virtual void Clear()
        {
            X = Y = 0;
            Vertex = VertexFr = VertexTo = -1;
            DistanceDirect = DistanceToPath = DistanceToVertices = HIGH_VALUE_OFFSET;
            Length = 0;
            BearingTravel = BearingSegment = 0;
            IsArc = IsIntersectionSegment = IsSegmentPerpendicular = IsUnderCutSegment = false;
            LogIX = 0;
            VertMustBeResetFlag = -1;
            isValid = true;
            isApproaching = false;
            isPointToPoint = false;
            cuts = 0;
            cutPoints = new PointD[2];
            vertexPoint = null;
        }
        public override string ToString()
        {
            return $"{Vertex} ({VertexPair}) {X:0.000},{Y:0.000} d={DistanceDirect:0.000} b={BearingTravel:0.000}";
        }
        #endregion
    }
}
