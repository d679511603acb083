using System;
using JaltaRa;

namespace DrawTools
{
    /// <summary>
    /// The points where the cutter edges cross the target path during one tracking pass (at most
    /// the number of slots given, two for a cut through), the distance window a candidate offset
    /// must fall in, and whether the pass found the cutter undercutting the path.
    /// </summary>
    public class PositionManager
    {
        #region Class Data
        private readonly int size;
        private PointD[] cutPoints;
        private int[][] cutVertices;
        private int cuts = 0;
        private bool underCutFound = false;
        private bool underCutNow = false;
        private PointD centre = new PointD();
        /// <summary>
        /// Largest distance still accepted as an offset; set by Clear and narrowed as nearer
        /// offsets are taken.
        /// </summary>
        public double DistanceAway = CutPosition.HIGH_VALUE_OFFSET;
        #endregion

        public PositionManager(int slots)
        {
            size = Math.Max(slots, 1);
            ClearCuts();
        }

        #region Properties
        public int Cuts => cuts;
        public bool NoCuts => cuts == 0;
        public bool UnderCutNow => underCutNow;
        public bool IsCutPoint1Valid => cuts > 0 && cutPoints[0] != null && cutPoints[0].IsValidPoint();
        public bool IsCutPoint2Valid => cuts > 1 && cutPoints[1] != null && cutPoints[1].IsValidPoint();
        /// <summary>
        /// True when the two cuts lie on segments that share a vertex, so the cutter sits over
        /// that corner.
        /// </summary>
        public bool CommonVertex => GetCommonVertex() != -1;
        /// <summary>
        /// The point midway between the two cuts (the one cut, or the centre, when fewer).
        /// </summary>
        public PointD PerpOffsetPointD
        {
            get
            {
                if (cuts > 1)
                {
                    return cutPoints[0].MidPoint(cutPoints[1]);
                }
                return cuts == 1 ? new PointD(cutPoints[0]) : new PointD(centre);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Starts a new pass around the cutter centre; offsets further than the window are not
        /// accepted.
        /// </summary>
        public void Clear(PointD currentCentre, double window)
        {
            centre = currentCentre == null ? new PointD() : new PointD(currentCentre);
            DistanceAway = window;
            underCutFound = false;
            underCutNow = false;
            ClearCuts();
        }
        public void ClearCuts()
        {
            cutPoints = new PointD[size];
            cutVertices = new int[size][];
            for (int ix = 0; ix < size; ix++)
            {
                cutVertices[ix] = new int[2] { -1, -1 };
            }
            cuts = 0;
        }
        public void SetFirstCut(double x, double y)
        {
            ClearCuts();
            AddCut(new PointD(x, y), -1, -1);
        }
        public void SetSecondCut(double x, double y)
        {
            if (cuts > 1)
            {
                cuts = 1;
            }
            AddCut(new PointD(x, y), -1, -1);
        }
        public bool IsSameCut(int index, double x, double y)
        {
            if (index < 0 || index >= cuts || cutPoints[index] == null)
            {
                return false;
            }
            return cutPoints[index].Length(x, y) < 0.001;
        }
        public void SetCuts(PointD[] points)
        {
            ClearCuts();
            if (points == null)
            {
                return;
            }
            foreach (PointD pt in points)
            {
                AddCut(pt, -1, -1);
            }
        }
        /// <summary>
        /// Takes the crossing points of the given undercut positions, with their segments.
        /// </summary>
        public void SetCuts(CutPosition[] positions)
        {
            ClearCuts();
            if (positions == null)
            {
                return;
            }
            foreach (CutPosition pos in positions)
            {
                if (pos == null || pos.Cuts == 0)
                {
                    continue;
                }
                PointD[] pts = pos.GetCuts();
                for (int ix = 0; ix < pos.Cuts; ix++)
                {
                    AddCut(pts[ix], pos.VertexFr, pos.VertexTo);
                }
            }
        }
        public PointD[] GetCuts()
        {
            PointD[] rt = new PointD[cuts];
            Array.Copy(cutPoints, rt, cuts);
            return rt;
        }
        /// <summary>
        /// A distance is usable when it belongs to a found vertex and, unless the window check is
        /// turned off, lies inside the distance window.
        /// </summary>
        public bool IsDistanceValid(int vertex, double distance)
        {
            return IsDistanceValid(vertex, distance, true);
        }
        public bool IsDistanceValid(int vertex, double distance, bool checkWindow)
        {
            if (vertex == -1 || distance > 99990)
            {
                return false;
            }
            return !checkWindow || Math.Abs(distance) <= DistanceAway;
        }
        /// <summary>
        /// Records that an edge crosses the path.
        /// </summary>
        public void SetUnderCut(bool underCut)
        {
            underCutFound = underCutFound || underCut;
        }
        /// <summary>
        /// Records a distance; undercut distances are passed negated.
        /// </summary>
        public void SetUnderCut(double distance)
        {
            if (distance < -0.001)
            {
                underCutFound = true;
            }
        }
        /// <summary>
        /// Settles the pass once all edges are seen: an undercut was found, or the cutter crosses
        /// the path twice.
        /// </summary>
        public void SetUnderCut()
        {
            underCutNow = underCutFound || cuts >= 2;
        }
        private void AddCut(PointD pt, int vertexFr, int vertexTo)
        {
            if (pt == null || !pt.IsValidPoint() || cuts >= size)
            {
                return;
            }
            cutPoints[cuts] = new PointD(pt);
            cutVertices[cuts][0] = vertexFr;
            cutVertices[cuts][1] = vertexTo;
            cuts++;
        }
        private int GetCommonVertex()
        {
            if (cuts < 2)
            {
                return -1;
            }
            foreach (int a in cutVertices[0])
            {
                if (a != -1 && (a == cutVertices[1][0] || a == cutVertices[1][1]))
                {
                    return a;
                }
            }
            return -1;
        }
        #endregion
    }
}
