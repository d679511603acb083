/*
 * Holds a path as parallel arrays of points and VectorPathNode entries, where the node at each
 * index describes the segment ending at that point as a line, an extension or an arc with a type
 * code and a centre. A path is built in two phases. CopyPath or StartTemporaryObjects opens
 * growable lists, and AddNode, AddLineSegments and AddArcSegments append to them while Points is
 * null. TransferTemporaryObjects then moves them into the arrays, can turn a closed path so it
 * starts near the origin, and numbers the nodes; once AddNodes has created the arrays, AddNode
 * writes by index instead. Queries then read the path (wrapped vertex access, nearest-vertex,
 * perpendicular and intersection searches, inside tests, area, centroid, extents, reversal and
 * rotation), while CurrentNode is shared state that GetVertex(index, true) sets, other GetVertex
 * calls clear, and Distance, GetPointAlongPath and GetClosePoint read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JaltaRa.Paths;

namespace JaltaRa
{
    /// <summary>
    /// Points use X as east and Y as north throughout, as the extent and compass code treats them.
    /// </summary>
    public class VectorPathBase
    {
        /// <summary>
        /// Node of the vertex last read through GetVertex(index, true), or the one ReversePath
        /// picks; any GetVertex call without makeCurrent resets it to null. Distance and
        /// GetPointAlongPath take their arc from it when toix is -1, so the order of calls matters.
        /// </summary>
        public VectorPathNode CurrentNode;
        public bool PriorArc { get { return false; } }
        /// <summary>
        /// Copied from the source path by CopyPath; when set, the first vertex and the first and
        /// last line segments get extension nodes (see IsExtension).
        /// </summary>
        public bool ExtensionsUsed = false;
        /// <summary>
        /// When false, an arc is stored as one arc node on its end point holding the centre; when
        /// true, AddArcSegments stores the chord points SurveyMaths.arc_segment returns for
        /// ArcSegmentCount instead.
        /// </summary>
        public bool NoArcsFlag = false;
        /// <summary>
        /// Read only by ToString, which prints DISPLAY or DESIGN from it.
        /// </summary>
        public bool DisplayOnly = false;

        public int UID = -1;
        public int ParentID = -1;
        /// <summary>
        /// Written by FindCentroid and FindRegularCentroid; RotatePath(degrees) recomputes it with
        /// FindCentroid before using it.
        /// </summary>
        public PointD Centroid = new PointD();
        /// <summary>
        /// Toggled by ReversePath only when the offset is not ignored, together with the sign of
        /// Offset.
        /// </summary>
        public bool IsReversed = false;
        /// <summary>
        /// Set by the first RotatePath call that passes the zero-angle test; later calls then
        /// return without transforming, and this class never clears it.
        /// </summary>
        public bool isRotated = false;

        /// <summary>
        /// Incremented at the start of each AddArcSegments call and stamped into every arc node
        /// that call creates, so the nodes of one arc share an ID; the first arc gets 1001.
        /// </summary>
        public int ArcID = 1000;
        public double area = 0;
        /// <summary>
        /// Cache filled by SetPerimeter; ToString recomputes it on each call.
        /// </summary>
        private double perimeter = 0;
        /// <summary>
        /// Split length for straight segments, taken from minStep in CopyPath; zero turns splitting
        /// off in AddLineSegments.
        /// </summary>
        private double LineMaxLength = 0;

        /// <summary>
        /// Fixed form of the path. Points and Nodes are parallel arrays of equal length; while they
        /// are null, AddNode appends to the build lists instead.
        /// </summary>
        private PointD[] Points = null;
        private VectorPathNode[] Nodes = null;
        public bool OffsetPositive = true;
        /// <summary>
        /// Straight segments longer than this are not added at all; AddLineSegments then returns 0.
        /// </summary>
        double MaxDistance = 99999.99;
        /// <summary>
        /// Build lists used while Points is null; created by StartTemporaryObjects, dropped by
        /// ClearTemp and by TransferTemporaryObjects after it copies them.
        /// </summary>
        private List<PointD> tempPoints = null;
        private List<VectorPathNode> tempNodes = null;

        /// <summary>
        /// Bounding box as of the last UpdateExtents call; GetRectangleLocation and
        /// GetRectangleSize read these without refreshing them.
        /// </summary>
        private double mine;
        private double minn;
        private double maxe;
        private double maxn;
        private double reference;
        /// <summary>
        /// Stored as the negated constructor argument; ReversePath flips its sign when the offset
        /// is not ignored.
        /// </summary>
        private double Offset;

        /// <summary>
        /// Chord count passed to SurveyMaths.arc_segment when NoArcsFlag is set; CopyPath resets it
        /// to 72.
        /// </summary>
        int ArcSegmentCount = 72;

        /// <summary>
        /// Rounds to three decimals and scales by 1000 before the cast, which truncates toward
        /// zero; e.g. 2.2504 rounds to 2.25 and yields 2250.
        /// </summary>
        public int ReferenceNumberInt { get { return (int)(Math.Round(reference, 3) * 1000); } }
        public double ReferenceNumber { get { return reference; } }

        public VectorPathBase()
        {
        }

        /// <summary>
        /// Zero counts as positive because of the -0.0001 tolerance, while Offset keeps the negated
        /// value; e.g. createdByOffset 2.5 gives OffsetPositive true and Offset -2.5.
        /// </summary>
        public VectorPathBase(double createdByOffset, bool noarcs, int uid, bool Extensions)
        {
            ExtensionsUsed = Extensions;
            OffsetPositive = createdByOffset > -0.0001;
            Offset = createdByOffset * -1;
            NoArcsFlag = noarcs;
            UID = uid;
        }

        /// <summary>
        /// Sets only the value behind ReferenceNumber and ReferenceNumberInt, plus the UID.
        /// </summary>
        public VectorPathBase(double refno, int uid)
        {
            reference = refno;
            UID = uid;
        }

        /// <summary>
        /// Both Dispose overloads only drop the path data through Clear; passing false does
        /// nothing.
        /// </summary>
        public void Dispose(bool dispose)
        {
            if (dispose)
                Dispose();
        }

        public void Dispose()
        {
            Clear();
        }

        /// <summary>
        /// Drops the arrays and the build lists, so Count becomes 0; both Dispose overloads route
        /// through it.
        /// </summary>
        public virtual void Clear()
        {
            Points = null;
            Nodes = null;
            ClearTemp();
        }

        /// <summary>
        /// Afterwards tempPoints and tempNodes are null, so AddNode on a path whose Points is also
        /// null fails until StartTemporaryObjects runs again.
        /// </summary>
        public virtual void ClearTemp()
        {
            if (tempPoints != null)
                tempPoints.Clear();
            if (tempNodes != null)
                tempNodes.Clear();
            tempPoints = null;
            tempNodes = null;
        }

        /// <summary>
        /// Prefers a non-empty Points array, falls back to a non-empty build list, else 0. After
        /// AddNodes has grown the arrays, slots not yet filled are counted too.
        /// </summary>
        public int Count { get { if (Points != null && Points.Length > 0) return Points.Length; if (tempPoints != null && tempPoints.Count > 0) return tempPoints.Count; return 0; } }

        /// <summary>
        /// Needs more than two points and the last equal to the first by PointD.IsEqual; e.g. a
        /// triangle stored as four points with the fourth repeating the first is closed.
        /// </summary>
        public bool IsClosed
        {
            get
            {
                if (Count > 2)
                {
                    if (Points != null)
                        return Points[0].IsEqual(Points[Count - 1]);
                    if (tempPoints != null)
                        return tempPoints[0].IsEqual(tempPoints[Count - 1]);
                }
                return false;
            }
        }

        /// <summary>
        /// Must run before a path is built from scratch: it discards any earlier build lists and
        /// makes new empty ones with room for 64 entries.
        /// </summary>
        public void StartTemporaryObjects()
        {
            ClearTemp();
            if (tempPoints == null) tempPoints = new List<PointD>(64);
            if (tempNodes == null) tempNodes = new List<VectorPathNode>(64);
        }

        /// <summary>
        /// Moves the build lists into the Points and Nodes arrays, numbering each node from
        /// NextLineSegmentID. Example: closed build points P0..P4 with P4 equal to P0 and a start
        /// found at index 2 give stPt 2 and endPt 3, so the copy order is P2, P3, P0, P1 and then a
        /// copy of P2 that closes the ring again.
        /// </summary>
        public void TransferTemporaryObjects(bool resetStartPoint)
        {
            // Nothing to move when the build lists are absent or empty; the arrays stay as they
            // are.
            if (tempPoints == null || tempPoints.Count == 0) return;

            PointD zero = new PointD(0, 0);
            int startIndex = -1;
            int stPt = 0;
            int endPt = tempPoints.Count - 1;
            // Local closed test on the build list; unlike the IsClosed property it does not
            // require more than two points.
            bool IsClosed = tempPoints[0].IsEqual(tempPoints[endPt]);
            // Start search: first a line vertex within 0.005 of (0, 0), and failing that a line
            // vertex whose Y is 0 within 0.005.
            if (resetStartPoint)
            {
                for (int i = 0; i < tempPoints.Count; i++)
                {
                    if (tempNodes[i].IsLine && tempPoints[i].Length(zero) < .005)
                    {
                        //record startPt
                        startIndex = i;
                        break;
                    }
                }
                if (startIndex == -1)
                {
                    for (int i = 0; i < tempPoints.Count; i++)
                    {
                        if (tempNodes[i].IsLine && SurveyMaths.isequal(tempPoints[i].Y, 0, .005))
                        {
                            //record startPt
                            startIndex = i;
                            break;
                        }
                    }

                }
            }
            // Rotation happens only for a closed path with a start found past index 0; endPt then
            // stops before the closing duplicate, so the wrap goes from the second-to-last point
            // back to index 0.
            if (startIndex > 0)
            {
                if (IsClosed)
                {
                    //start at the startPt
                    stPt = startIndex;
                    //adjust for closed geometry so start and end points are not the same
                    endPt = tempPoints.Count - 2;
                }
            }
            if (tempPoints != null)
            {
                if (tempPoints.Count > 0)
                {
                    // With Points still null this allocates arrays of exactly tempPoints.Count
                    // slots, which the loop fills from index 0.
                    AddNodes(tempPoints.Count);
                    int firstPt = stPt;
                    for (int i = 0; i < tempPoints.Count; i++)
                    {
                        PointD point = tempPoints[stPt];
                        VectorPathNode node = tempNodes[stPt];
                        // A rotated closed path ends on its start again, which is stored as a copy.
                        if (i > 0 && stPt == firstPt)
                        {
                            point = new PointD(point);
                            node = new VectorPathNode(node);
                        }
                        // Node IDs run on from the segmentID handed to CopyPath, one per vertex,
                        // so several paths copied with one shared counter get distinct IDs.
                        node.ID = NextLineSegmentID++;
                        Points[i] = point;
                        this.Nodes[i] = node;
                        ++stPt;
                        if (stPt > endPt)
                            stPt = 0;
                    }
                }
            }

            // The lists are dropped, so Count now comes from the arrays.
            ClearTemp();
        }

        /// <summary>
        /// Recomputes the perimeter on each call; output reads like "Count: 5 OFF: -2.50 Len: 40.00
        /// 7 DESIGN".
        /// </summary>
        public override string ToString()
        {
            if (Count > 0)
            {
                SetPerimeter();
                return "Count: " + Count.ToString() + " OFF: " + Offset.ToString("0.00") + " Len: " + perimeter.ToString("0.00") + " " + UID.ToString() + (DisplayOnly ? " DISPLAY" : " DESIGN");
            }
            else
                return "empty " + UID.ToString();
        }

        /// <summary>
        /// Copies with no line splitting and node IDs starting at 0.
        /// </summary>
        public void CopyPath(DrawPathBase path, bool resetStartPoint)
        {
            int segmentID = 0;
            CopyPath(path, 0, ref segmentID, resetStartPoint);
        }

        /// <summary>
        /// Replaces this path with entries built from the source arrays through the PointD and
        /// VectorPathNode copy constructors; the new arrays are sized by the source Count.
        /// </summary>
        public void CopyPath(VectorPathBase path)
        {
            Clear();
            PointD[] pts = new PointD[path.Count];
            VectorPathNode[] nodes = new VectorPathNode[path.Count];
            if (path.Points != null)
                for (int i = 0; i < path.Points.Length; i++)
                    pts[i] = new PointD(path.Points[i]);

            if (path.Nodes != null)
                for (int i = 0; i < path.Nodes.Length; i++)
                    nodes[i] = new VectorPathNode(path.Nodes[i]);
            Points = pts;
            Nodes = nodes;
        }

        /// <summary>
        /// Copies with optional line splitting at minStep, node IDs from 0 and no start rotation.
        /// </summary>
        public void CopyPath(DrawPathBase path, double minStep = 0.0)
        {
            int segmentID = 0;
            CopyPath(path, minStep, ref segmentID, false);
        }

        /// <summary>
        /// Next node ID handed out by TransferTemporaryObjects; seeded from CopyPath's segmentID
        /// and written back to it.
        /// </summary>
        int NextLineSegmentID = 0;
        /// <summary>
        /// Rebuilds this path from a DrawPathBase. Entities are walked in order while vix tracks
        /// the source vertex: a line uses one vertex, an arc two (its end, then its centre).
        /// Example: entities line, line, arc over vertices V0..V3 give start V0, a segment to V1,
        /// then an arc from V1 to V2 with centre V3; all go to the build lists before
        /// TransferTemporaryObjects fixes them.
        /// </summary>
        public void CopyPath(DrawPathBase path, double minStep, ref int segmentID, bool resetStartPoint)
        {
            ArcSegmentCount = 72;
            NextLineSegmentID = segmentID;
            LineMaxLength = minStep;
            ExtensionsUsed = path.TangentExtensionsUsed;
            // Arrays are dropped so every AddNode below appends to the fresh build lists.
            Points = null;
            Nodes = null;
            StartTemporaryObjects();
            if (path.Count > 0)
            {
                int last = path.Count - 1;
                // Counts vertices emitted so far; it is non-zero whenever an arc is reached, so
                // AddArcSegments never adds the arc start a second time here.
                int ptThreeArcCntr = 0;
                PointD prior = null;
                int vix = 0;
                for (int i = 0; i < path.CountEntities; i++)
                {
                    if (path.IsLine(i))
                    {
                        // The first line entity only supplies the start vertex; no segment leads
                        // to it.
                        if (ptThreeArcCntr == 0)
                        {
                            //first point
                            AddNode(0, path.GetVertex(vix), ExtensionsUsed);
                        }
                        else
                        {
                            // Splits at LineMaxLength when set and marks the segment as an
                            // extension when IsExtension says so.
                            AddLineSegments(
                                prior,
                                path.GetVertex(vix),
                                IsExtension(vix, last));
                        }
                        prior = path.GetVertex(vix);
                        ptThreeArcCntr++;
                    }
                    else
                    {
                        //arc
                        if (ptThreeArcCntr == 0)
                        {
                            //first point while in entity loop, starting with an arc
                            prior = path.GetVertex(vix);
                            // A path that opens with an arc has no separate start entity, so its
                            // first vertex is taken as the start and vix moves on to the arc end.
                            AddNode(0, prior, ExtensionsUsed);
                            ptThreeArcCntr++;
                            vix++;
                        }
                        // The arc is passed as start, end, centre; keepOrder true keeps the ends
                        // of a '3' arc in this order when NoArcsFlag densifies it.
                        AddArcSegments(path.GetEntityType(i), ptThreeArcCntr,
                            new PointD[] { prior, path.GetVertex(vix), path.GetVertex(vix + 1) }, minStep, true);
                        // The arc end becomes the start of the next segment; the extra vix++ steps
                        // over the centre vertex.
                        prior = path.GetVertex(vix);
                        vix++;
                        ptThreeArcCntr += 2;
                    }
                    vix++;
                }
            }
            // resetStartPoint may turn a closed result so it starts near the origin; segmentID
            // then receives the next free ID.
            TransferTemporaryObjects(resetStartPoint);
            segmentID = NextLineSegmentID;
        }

        /// <summary>
        /// True only with ExtensionsUsed and when the segment ends at source vertex 1 or at the
        /// last source vertex. Example: with five vertices, vix 1 and 4 give extensions, 2 and 3 do
        /// not.
        /// </summary>
        bool IsExtension(int nextix, int lastix)
        {
            if (ExtensionsUsed)
            {
                if (nextix == 1)
                    return true;
                if (nextix == lastix)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Appends the source vertices as plain nodes after any existing array entries. An empty
        /// path works too, because AddNodes allocates the arrays first; build lists are not
        /// consulted.
        /// </summary>
        public void CopyPathPoints(DrawPathBase path)
        {
            if (path.Count > 0)
            {
                int ptix = Points == null ? 0 : Points.Length;
                AddNodes(path.Count);
                for (int i = 0; i < path.Count; i++)
                {
                    AddNode(ptix, path.GetVertex(i));
                    ptix++;
                }
            }
        }

        /// <summary>
        /// These overloads differ only in the node they create: a default node, or one built with
        /// the extension flag.
        /// </summary>
        public void AddNode(int ix, PointW point) { AddNode(ix, new PointD(point)); }
        public void AddNode(PointD point) { AddNode(0, point); }
        public void AddNode(int ix, PointD point) { AddNode(ix, point, new VectorPathNode()); }
        public void AddNode(int ix, PointD point, bool extensionNode) { AddNode(ix, point, new VectorPathNode(extensionNode)); }

        public void AddArcNode(int ix, PointW point, char typeCode, PointD centre, bool midpoint)
        {
            AddArcNode(ix, new PointD(point), typeCode, centre, midpoint);
        }
        /// <summary>
        /// Arc nodes carry the type code, centre, midpoint flag and the current ArcID.
        /// </summary>
        public void AddArcNode(int ix, PointD point, char typeCode, PointD centre, bool midpoint)
        {
            VectorPathNode node = new VectorPathNode(typeCode, centre, midpoint, ArcID);
            AddNode(ix, point, node);
        }

        //core addnode
        public void AddNode(int ix, PointD point, VectorPathNode node)
        {
            // Build form (Points null) appends and ignores ix; array form writes slot ix, which
            // must already exist, so AddNodes has to grow the arrays first.
            if (this.Points == null)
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
        /// Appends the entries of data after the current Count; each entry must be a PointD or the
        /// foreach cast throws.
        /// </summary>
        public void AddNodes(ArrayList data)
        {
            if (data != null)
            {
                int next = Count;
                AddNodes(data.Count);
                foreach (PointD point in data)
                    AddNode(next++, point);
            }
        }

        /// <summary>
        /// Grows both arrays by number and keeps the existing entries; new slots stay null until
        /// AddNode fills them, though Count already includes them. Example: 3 points plus 2 gives
        /// length 5 with slots 3 and 4 null. With Points null this starts the array form with
        /// exactly number slots.
        /// </summary>
        public void AddNodes(int number)
        {
            int sized = number;
            if (Points != null)
                sized += Points.Length;

            PointD[] pts = new PointD[sized];
            VectorPathNode[] nodes = new VectorPathNode[sized];
            if (Points != null)
                for (int i = 0; i < Points.Length; i++)
                {
                    pts[i] = Points[i];
                    nodes[i] = Nodes[i];
                }
            Points = pts;
            Nodes = nodes;
        }

        /// <summary>
        /// Uses only the first two entries; on an empty path pts[0] is added first because the
        /// segment call adds only the points after its start. Returns how many points the segment
        /// added.
        /// </summary>
        public int AddLineSegments(PointD[] pts)
        {
            if (pts != null)
                if (pts.Length > 1)
                {
                    if (Count == 0)
                        AddNode(pts[0]);
                    return AddLineSegments(pts[0].X, pts[0].Y, pts[1].X, pts[1].Y);
                }
            return 0;
        }

        public int AddLineSegments(PointD from, PointD to, bool extensions)
        {
            return AddLineSegments(from.X, from.Y, to.X, to.Y, extensions);
        }

        /// <summary>
        /// pts holds two ends as east, north, east, north. On an empty path both are added in
        /// order. Otherwise, when the first pair equals the last vertex the second pair is
        /// appended, and in every other case the segment runs from the second pair to the first.
        /// </summary>
        public int AddContiguoseLineSegment(double[] pts)
        {
            if (Count == 0)
            {
                AddNode(new PointD(pts[0], pts[1]));
                return AddLineSegments(pts[0], pts[1], pts[2], pts[3]);
            }
            if (GetVertex(Count - 1).IsEqual(pts[0], pts[1]))
                return AddLineSegments(pts[0], pts[1], pts[2], pts[3]);
            return AddLineSegments(pts[2], pts[3], pts[0], pts[1]);
        }

        /// <summary>
        /// Appends the far end of the line: the end nearer the last vertex becomes the from point,
        /// which AddLineSegments does not add. On an empty path only the second pair is added.
        /// </summary>
        public int AddNearestLineSegment(double[] pts)
        {
            if (Count == 0)
                return AddLineSegments(pts[0], pts[1], pts[2], pts[3]);
            PointD last = GetVertex(Count - 1);
            if (SurveyMaths.distance(last, pts[0], pts[1]) < SurveyMaths.distance(last, pts[2], pts[3]))
                return AddLineSegments(pts[0], pts[1], pts[2], pts[3]);
            return AddLineSegments(pts[2], pts[3], pts[0], pts[1]);
        }

        /// <summary>
        /// Rewrites coords into the part of a line that runs to an intersection. If the last vertex
        /// equals the first end, the point numbers are swapped and the second end moves into
        /// coords[0] and coords[1]; otherwise the order is kept. Example: coords (0, 0, 10, 0),
        /// last vertex (0, 0) and intersection (6, 0) give coords (10, 0, 6, 0), ptnos {pt2, pt1}
        /// and true. On an empty path ptnos is left unchanged.
        /// </summary>
        public bool FindAndSetContiguoseLineEnd(double[] coords, uint[] ptnos, double ieast, double inorth, uint pt1, uint pt2)
        {
            bool flipped = false;
            if (Count != 0)
            {
                if (GetVertex(Count - 1).IsEqual(coords[0], coords[1]))
                {
                    flipped = true;
                    ptnos[0] = pt2;
                    ptnos[1] = pt1;
                    coords[0] = coords[2];
                    coords[1] = coords[3];
                }
                else
                {
                    ptnos[0] = pt1;
                    ptnos[1] = pt2;
                }
            }
            coords[2] = ieast;
            coords[3] = inorth;
            return flipped;
        }

        /// <summary>
        /// Public form; segments added here are never flagged as extensions.
        /// </summary>
        public int AddLineSegments(double fe, double fn, double te, double tn)
        {
            return AddLineSegments(fe, fn, te, tn, false);
        }

        /// <summary>
        /// Appends the points after the from point up to and including the to point; the from point
        /// itself is never added, so the caller must already have it as the last vertex. Returns
        /// the number of points added.
        /// </summary>
        private int AddLineSegments(double fe, double fn, double te, double tn, bool extensions)
        {
            double dist = 0;
            double brg = 0;
            ArrayList places = new ArrayList();
            // brg and dist describe the segment from the from point towards the to point;
            // coordAddition below steps along brg from the from point.
            SurveyMaths.polar(te, tn, fe, fn, ref brg, ref dist);
            if (dist > MaxDistance)
                return 0;
            double iE = 0, iN = 0;
            // A point goes in every LineMaxLength while more than 1.5 steps remain, so the last
            // piece lies between 0.5 and 1.5 steps. Example: LineMaxLength 10 and length 34 add
            // points at 10 and 20 and then the end, returning 3 with a final piece of 14.
            if (!SurveyMaths.iszero(LineMaxLength))
                if (dist > LineMaxLength)
                {
                    double half = LineMaxLength * 1.5;
                    double up = 0;
                    while (dist > half)
                    {
                        up += LineMaxLength;
                        iE = fe;//same
                        iN = fn;//same
                        SurveyMaths.coordAddition(brg, up, ref iE, ref iN);
                        dist -= LineMaxLength;
                        places.Add(new PointD(iE, iN));
                    }
                }
            places.Add(new PointD(te, tn));

            // Array form: the new points go after the current Count, so the index is read before
            // AddNodes grows the arrays.
            int firstix = 0;
            if (this.Points == null)
            {
                firstix = tempPoints.Count;
            }
            else//indexed as exists
                if (Points != null)
            {
                firstix = Count;
                AddNodes(places.Count);
            }
            foreach (PointD point in places)
            {
                AddNode(firstix, point, extensions);
                ++firstix;
            }

            return places.Count;
        }

        /// <summary>
        /// Picks the arc type from the click: '3' when the click is nearer the first end in coords,
        /// '2' otherwise, ties included.
        /// </summary>
        public int AddContiguoseArcSegment(PointD clickPoint, double[] coords, PointD centre)
        {
            if (SurveyMaths.distance(clickPoint, coords[2], coords[3]) > SurveyMaths.distance(clickPoint, coords[0], coords[1]))
                return AddContiguoseArcSegment(coords, '3', centre);
            return AddContiguoseArcSegment(coords, '2', centre);
        }

        /// <summary>
        /// coords holds the two arc ends, and the local Points array (start, end, centre) shadows
        /// the field. On an existing path the ends are swapped unless the first pair equals the
        /// last vertex, and passing Count as vertexIndex keeps AddArcSegments from adding the start
        /// again.
        /// </summary>
        public int AddContiguoseArcSegment(double[] coords, char typeCode, PointD centre)
        {
            PointD[] Points = new PointD[3];
            // On an empty path, the ends are taken in the given order.
            if (Count == 0)
            {
                Points[0] = new PointD(coords[0], coords[1]);
                Points[1] = new PointD(coords[2], coords[3]);
                Points[2] = centre;
                return AddArcSegments(typeCode, 0, Points, 0);
            }
            if (!GetVertex(Count - 1).IsEqual(coords[0], coords[1]))
            {
                Points[1] = new PointD(coords[0], coords[1]);
                Points[0] = new PointD(coords[2], coords[3]);
            }
            else
            {
                Points[0] = new PointD(coords[0], coords[1]);
                Points[1] = new PointD(coords[2], coords[3]);
            }
            Points[2] = centre;
            return AddArcSegments(typeCode, Count, Points, 0);
        }

        /// <summary>
        /// When the click is nearer points[0], the ends are swapped in the caller's own array and
        /// the arc is typed '3', else '2'. vertexIndex and minStep are not passed on; 0 goes
        /// instead, so the start node is added.
        /// </summary>
        public int AddArcSegments(PointD clickPoint, int vertexIndex, PointD[] points, double minStep)
        {
            if (SurveyMaths.distance(points[1], clickPoint) > SurveyMaths.distance(points[0], clickPoint))
            {
                PointD temp = new PointD(points[0]);
                points[0] = points[1];
                points[1] = temp;
                return AddArcSegments('3', 0, points, 0);
            }
            return AddArcSegments('2', 0, points, 0);
        }

        public int AddArcSegments(char typeCode, int vertexIndex, PointD[] points, double minStep)
        {
            return AddArcSegments(typeCode, vertexIndex, points, minStep, false);
        }

        /// <summary>
        /// points is start, end, centre. The return value is the next vertex index only in the
        /// NoArcsFlag branch, which increments it per added node; the single-arc branch returns
        /// vertexIndex unchanged. A vertexIndex of 0 also adds the start point as a plain node.
        /// </summary>
        public int AddArcSegments(char typeCode, int vertexIndex, PointD[] points, double minStep, bool keepOrder)
        {
            ArcID++;

            //always allow for cw arc definitions via 3 points, and acs entity import
            if (NoArcsFlag == false)
            {
                // Single-arc form: the arc node sits on the end point and keeps the centre for
                // later arc maths.
                if (vertexIndex == 0)
                    AddNode(vertexIndex, points[0]);
                AddArcNode(vertexIndex, points[1], typeCode, points[2], false);
            }
            else
            {
                ArrayList Points = null;
                PointW first = points[0].ToPointW();
                PointW second = points[1].ToPointW();
                // Without keepOrder a '3' arc has its ends swapped here and swapped again in the
                // '3' call below, so arc_segment gets points[0] then points[1]; with keepOrder it
                // gets points[1] then points[0]. A '2' arc passes points[0] then points[1] either
                // way.
                if (!keepOrder && typeCode == '3')
                {
                    first = points[1].ToPointW();
                    second = points[0].ToPointW();
                }
                if (typeCode == '3')
                    Points = SurveyMaths.arc_segment(ArcSegmentCount, second, first, points[2].ToPointW(),
                        typeCode);
                else
                    Points = SurveyMaths.arc_segment(ArcSegmentCount, first, second, points[2].ToPointW(),
                        typeCode);
                if (Points != null)
                {
                    if (Points.Count > 1)
                    {
                        // first, which may be the swapped end, becomes the start node when
                        // vertexIndex is 0.
                        if (vertexIndex == 0)
                            AddNode(vertexIndex++, first);
                        PointW pt = null;
                        // Every returned point but the last is added unless it equals first;
                        // points equal to neither end are flagged as midpoints.
                        if (Points.Count > 2)
                            for (int i = 0; i < Points.Count - 1; i++)
                            {
                                pt = (PointW)Points[i];
                                bool isfirst = pt.IsEqual(first);
                                bool issecond = pt.IsEqual(second);
                                bool endpt = isfirst || issecond;
                                if (!isfirst)
                                    AddArcNode(vertexIndex++, pt, typeCode, points[2], !endpt);
                            }
                        // The last returned point is added unless the final looped point already
                        // equals an end; with exactly two returned points pt stays null and the
                        // last one is added.
                        if (pt == null || (!pt.IsEqual(second) && !pt.IsEqual(first)))
                            AddArcNode(vertexIndex++, (PointW)Points[Points.Count - 1], typeCode, points[2], false);
                    }
                }
            }
            return vertexIndex;
        }

        /// <summary>
        /// Drops the last vertex. For fixed arrays the slot is nulled and the arrays are then cut
        /// to length ix, so Count goes down by one.
        /// </summary>
        public void RemoveNode()
        {
            if (Points != null || tempPoints != null)
            {
                int ix;
                if (Points == null)
                {
                    // Build form: the last entry leaves both lists together so they stay parallel.
                    ix = tempPoints.Count - 1;
                    tempPoints.RemoveAt(ix);
                    tempNodes.RemoveAt(ix);
                }
                else
                {
                    ix = Points.Length - 1;
                    if (ix > -1)
                    {
                        Points[ix] = null;
                        Nodes[ix] = null;
                        Array.Resize(ref Points, ix);
                        Array.Resize(ref Nodes, ix);
                    }
                }
            }
        }

        /// <summary>
        /// Rotates about the area centroid; FindCentroid overwrites Centroid as a side effect.
        /// </summary>
        public void RotatePath(double degrees)
        {
            FindCentroid();
            PointD centre = new PointD(Centroid);
            RotatePath(degrees, centre);
        }

        /// <summary>
        /// Rotates every point and every arc centre in place through one platform transform matrix
        /// about centre. An angle equal to 0 as a bearing, such as 360, is skipped, and only the
        /// first effective call on an object does anything because isRotated stays set.
        /// </summary>
        public void RotatePath(double degrees, PointD centre)
        {
            if (SurveyMaths.issamebearing(degrees, 0) || isRotated)
                return;
            isRotated = true;
            Base.MatrixManager TR = Base.Platform.GetMatrixManager(centre.X, centre.Y, degrees, true);

            // Array form when present, otherwise the build lists; arc centres move with the points
            // so later arc maths uses the new position.
            if (Points != null)
            {
                for (int i = 0; i < Points.Length; i++)
                {
                    Points[i].Transform(TR);
                    VectorPathNode nd = Nodes[i];
                    if (nd.IsArc)
                        nd.CenterPointD.Transform(TR);
                }
            }
            else
            {
                if (tempPoints != null)
                    for (int i = 0; i < tempPoints.Count; i++)
                    {
                        tempPoints[i].Transform(TR);
                        VectorPathNode nd = tempNodes[i];
                        if (nd.IsArc)
                            nd.CenterPointD.Transform(TR);
                    }
            }
        }

        /// <summary>
        /// Reverses without touching IsReversed or the offset sign.
        /// </summary>
        public void ReversePath()
        {
            ReversePath(0, true);
        }

        /// <summary>
        /// Reverses, flips IsReversed and the offset sign, and returns the new index of
        /// currentVertex.
        /// </summary>
        public int ReversePath(int currentVertex)
        {
            return ReversePath(currentVertex, false);
        }

        /// <summary>
        /// Builds new arrays in reverse order and returns the mirrored index of currentVertex, e.g.
        /// Count 5 and vertex 1 give 3, whose node becomes CurrentNode. Reads Points directly, so
        /// it needs the array form. Arc type codes are changed on the existing node objects: '2'
        /// and '3' swap, as do '4' and '5'.
        /// </summary>
        public int ReversePath(int currentVertex, bool IgnoreOffset)
        {
            int newCurrVert = Count - 1 - currentVertex;
            PointD[] pts = new PointD[Count];
            VectorPathNode[] nodes = new VectorPathNode[Count];
            int j = 0;
            for (int i = Points.Length - 1; i > -1; i--)
            {
                VectorPathNode vpn = Nodes[i];
                if (vpn.IsArc)//corrected implicit reverse arc type for 3pt, tp, pf entities
                {
                    if (vpn.Type == '2')
                        vpn.Type = '3';
                    else if (vpn.Type == '3')
                        vpn.Type = '2';
                    else if (vpn.Type == '4')
                        vpn.Type = '5';
                    else if (vpn.Type == '5')
                        vpn.Type = '4';
                }

                pts[j] = Points[i];
                nodes[j] = vpn;
                j++;
            }
            Points = pts;
            Nodes = nodes;
            CurrentNode = Nodes[newCurrVert];
            if (!IgnoreOffset)
            {
                IsReversed = !IsReversed;
                Offset *= -1;
            }
            return newCurrVert;
        }

        /// <summary>
        /// Sums the path length into the perimeter field, walking from the last point to the first;
        /// with fewer than two array points it stays 0.
        /// </summary>
        public void SetPerimeter()
        {
            perimeter = 0;
            if (Points == null || Points.Length < 2)
                return;
            PointD nv = new PointD();
            int i3 = 0;
            for (int i = Points.Length - 1; i > -1; i--)
            {
                PointD pp = Points[i];
                VectorPathNode nd = Nodes[i];
                if (nd.IsArc)
                {
                    double dist1 = 0;
                    double dist = 0;
                    double brg2 = 0;
                    double brg3 = 0;
                    SurveyMaths.polar(nv, pp, ref brg3, ref dist);
                    bool fir = SurveyMaths.iszero(dist);
                    SurveyMaths.polar(nv, nd.CenterPointD, ref brg3, ref dist);
                    SurveyMaths.polar(pp, nd.CenterPointD, ref brg2, ref dist1);
                    double rad = (dist + dist1) / 2;
                    if (fir) rad = dist;
                    // Sweep in degrees, wrapped into 0 to 360 (e.g. -30 becomes 330), turned into
                    // length as sweep × 2πr / 360, so 90 degrees on radius 10 gives about 15.71.
                    double arc = brg3 - brg2;
                    if (arc < 0) arc += 360;
                    double perimeter1 = arc * 2 * Math.PI * rad / 360;
                    if (fir) perimeter1 = dist * 2 * Math.PI;
                    perimeter += perimeter1;
                }
                else
                    if (i3 > 0)
                    perimeter += nv.Length(pp);
                i3++;
            }
        }

        public bool IsClear() { return this.Count == 0; }
        /// <summary>
        /// Reads the node array, so it needs the array form.
        /// </summary>
        public bool IsLine(int entityindex) { return entityindex < Count && Nodes[entityindex].IsLine; }

        /// <summary>
        /// Indices outside 0..Count-1 are wrapped once through ResolveVertex; e.g. on a closed
        /// five-point path -1 maps to 4, the copy of the start. Returns null when still out of
        /// range.
        /// </summary>
        public VectorPathNode GetVertexNode(int index)
        {
            if (index < 0 || index >= Count)
                index = ResolveVertex(index);
            if (index > -1 && index < Count)
            {
                if (Nodes != null)
                    return Nodes[index];
                if (tempNodes != null)
                    return tempNodes[index];
            }
            return null;
        }

        /// <summary>
        /// Plain reads clear CurrentNode.
        /// </summary>
        public PointD GetVertex(int index)
        {
            return GetVertex(index, false);
        }

        /// <summary>
        /// Each read clears CurrentNode, as GetVertex(int) does.
        /// </summary>
        public PointD[] GetVertex(int[] indexs)
        {
            PointD[] pts = new PointD[indexs.Length];
            int cntr = 0;
            foreach (int ix in indexs)
            {
                pts[cntr] = this.GetVertex(indexs[cntr]);
                cntr++;
            }
            return pts;
        }

        public VectorPathNode[] GetVertexNodes(int[] indexs)
        {
            return GetVertexNodes(indexs, true);
        }

        /// <summary>
        /// direction true returns the nodes at the given indices. direction false rebuilds them for
        /// a reversed walk: each arc node becomes a reversed copy, preceded by a default node when
        /// the previous entry was not an arc, and the index after it is skipped. Example: indices
        /// a, b (arc), c, d give node a, a default node, a reversed copy of b, then node d.
        /// </summary>
        public VectorPathNode[] GetVertexNodes(int[] indexs, bool direction)
        {
            VectorPathNode[] nodes = new VectorPathNode[indexs.Length];
            int i = 0;
            VectorPathNode node = null;
            if (direction)
            {
                foreach (int ix in indexs)
                {
                    nodes[i] = this.GetVertexNode(indexs[i]);
                    i++;
                }
            }
            else
            {
                bool lineAfterArc = true;
                for (int pos = 0; pos < indexs.Length; pos++)
                {
                    if (pos == 0)
                    {
                        nodes[i] = this.GetVertexNode(indexs[pos]);
                        i++;
                    }
                    else
                    {
                        node = this.GetVertexNode(indexs[pos]);
                        if (node.IsArc)
                        {
                            if (lineAfterArc)
                            {
                                nodes[i] = new VectorPathNode();
                                i++;
                            }
                            // The inserted default node can fill the result, in which case the
                            // reversed arc is left out.
                            if (i < nodes.Length)
                            {
                                nodes[i] = new VectorPathNode(node);
                                nodes[i].Reverse();
                                i++;
                            }
                            pos++;
                            lineAfterArc = false;
                        }
                        else
                        {
                            nodes[i] = this.GetVertexNode(indexs[pos]);
                            i++;
                            lineAfterArc = true;
                        }
                    }
                }
            }
            return nodes;
        }

        /// <summary>
        /// Starts at currentindex plus offset, then moves one vertex at a time, backwards when
        /// offset is below 1, until the vertex differs from the current one; newIndex receives its
        /// index. Example: closed path P0..P4 with P4 equal to P0, currentindex 0 and offset -1:
        /// index 4 matches P0, so P3 and index 3 are returned.
        /// </summary>
        public PointD GetNextUniqueVertex(int currentindex, int offset, ref int newIndex)
        {
            PointD current = GetVertex(currentindex);
            int ix = ResolveVertex(currentindex + offset);
            PointD vertex = GetVertex(ix);
            // Skips vertices equal to the current one, e.g. the closing duplicate. The search
            // stops after Count steps if every vertex is the same point.
            int steps = 0;
            while (current.IsEqual(vertex) && steps++ < Count)
            {
                ix = ix + (offset < 1 ? -1 : 1);
                vertex = GetVertex(ix = ResolveVertex(ix));
            }
            newIndex = ix;
            return vertex;
        }

        /// <summary>
        /// Returns a new PointD built from the stored point, from the arrays when present, else the
        /// build lists. makeCurrent stores the matching node in CurrentNode; an index out of range
        /// yields a default PointD and a null CurrentNode. No wrapping happens here.
        /// </summary>
        public PointD GetVertex(int index, bool makeCurrent)
        {
            if (!makeCurrent)
                CurrentNode = null;
            if (index > -1 && index < Count)
            {
                if (Points != null)
                {
                    if (makeCurrent)
                        CurrentNode = Nodes[index];
                    return new PointD(Points[index]);
                }
                if (tempPoints != null)
                {
                    if (makeCurrent)
                        CurrentNode = tempNodes[index];
                    return new PointD(tempPoints[index]);
                }
            }
            CurrentNode = null;
            return new PointD();
        }

        /// <summary>
        /// Range test only; negative or past-the-end indices are not wrapped.
        /// </summary>
        public bool IsVertex(int index)
        {
            if (index > -1 && index < Count)
                return true;
            return false;
        }

        /// <summary>
        /// Default window of four indices.
        /// </summary>
        public int[] ResolveVertexs(bool travelForward, int middleVert)
        {
            return ResolveVertexs(travelForward, middleVert, 4);
        }
        /// <summary>
        /// Returns indices around middleVert in travel order: [0] the neighbour behind, [1] the
        /// middle, [2] the neighbour ahead, then further ones ahead, each stepping past vertices
        /// equal to the point before it. Example on an open six-vertex path with distinct points
        /// and middle 2: forward gives 1, 2, 3, 4 and backward 3, 2, 1, 0. returnCount must be at
        /// least 3.
        /// </summary>
        public int[] ResolveVertexs(bool travelForward, int middleVert, int returnCount)
        {
            int[] indexes = new int[returnCount];

            int shift = travelForward ? 1 : -1;

            indexes[1] = ResolveVertex(middleVert);
            PointD pt = GetVertex(indexes[1]);

            indexes[0] = ResolveVertex(pt, indexes[1] + (travelForward ? -1 : 1), -1 * shift);
            indexes[2] = ResolveVertex(pt, indexes[1] + (travelForward ? 1 : -1), 1 * shift);

            int preLast = 0;
            int offset;
            for (int i = 3; i < returnCount; i++)
            {
                offset = i - 1;
                pt = GetVertex(indexes[i - 1]);
                indexes[i] = ResolveVertex(pt, indexes[1] + (travelForward ? 1 : -1) * offset, 1 * shift);
                // A -1, which an open path run past its start produces, is replaced by the last
                // valid index found, or 0 before any.
                if (indexes[i] == -1)
                    indexes[i] = preLast;
                else
                    preLast = indexes[i];
            }
            return indexes;
        }

        /// <summary>
        /// Wraps an index by one path length: closed paths wrap both ways, open paths only past the
        /// end and leave negatives as they are. One length is subtracted at most, and the closing
        /// duplicate is not skipped: on a closed five-point path 5 maps to 0 and -1 to 4. Reads
        /// Points, so it needs the array form.
        /// </summary>
        public int ResolveVertex(int index)
        {
            if (IsClosed)
            {
                if (index < 0)
                    return this.Points.Length + index;
                else if (index >= this.Points.Length)
                    return index - this.Points.Length;
            }
            else if (index >= Points.Length)
                return index - Points.Length;
            return index;
        }

        /// <summary>
        /// From index, wrapped if needed, moves by shift while the vertex equals CurrentPoint,
        /// giving up after six moves; the returned index may then still sit on an equal point.
        /// </summary>
        public int ResolveVertex(PointD CurrentPoint, int index, int shift)
        {
            int stop = 0;
            int ix = index;
            if (!IsVertex(ix))
                ix = ResolveVertex(ix);
            PointD vertex = GetVertex(ix);
            while (vertex.IsEqual(CurrentPoint))
            {
                ix = ResolveVertex(ix + shift);
                vertex = GetVertex(ix);
                stop++;
                if (stop > 5)
                    break;
            }
            return ix;
        }

        /// <summary>
        /// Out of range, or with no nodes, the result is '1', the code Distance and GetClosePoint
        /// start from for a segment without an arc.
        /// </summary>
        public char GetEntityType(int entityIndex)
        {
            if (Nodes != null)
            {
                if (entityIndex > -1 && entityIndex < Count)
                    return Nodes[entityIndex].Type;
            }
            else
            {
                if (tempNodes != null)
                    if (entityIndex > -1 && entityIndex < Count)
                        return tempNodes[entityIndex].Type;
            }
            return '1';
        }

        /// <summary>
        /// Type of the last vertex.
        /// </summary>
        public char GetEntityType()
        {
            return GetEntityType(this.Count - 1);
        }

        /// <summary>
        /// Box corner (min east, min north) from the last UpdateExtents.
        /// </summary>
        public PointD GetRectangleLocation()
        {
            return new PointD(mine, minn);
        }

        /// <summary>
        /// Width and height from the last UpdateExtents; e.g. extents 2..7 east and 1..5 north give
        /// (5, 4).
        /// </summary>
        public PointD GetRectangleSize()
        {
            return new PointD(maxe - mine, maxn - minn);
        }

        /// <summary>
        /// The stored value: the negated constructor argument, with its sign flipped by each
        /// counted ReversePath.
        /// </summary>
        public double CurrentOffset() { return this.Offset; }

        /// <summary>
        /// Strictly greater than zero, so an offset of 0 reports false.
        /// </summary>
        public bool IsOffsetPositive() { return Offset > 0; }

        /// <summary>
        /// Refreshes the box from the arrays or, failing those, the build lists. The ±99999999
        /// seeds let the first point set both minimum and maximum; an empty path gets a zero box.
        /// Example: points (2, 5) and (7, 1) give east 2..7 and north 1..5.
        /// </summary>
        public void UpdateExtents()
        {
            if (Count > 0)
            {
                SetExtents(99999999, -99999999, 99999999, -99999999);
                if (Points != null)
                {
                    for (int i = 0; i < Points.Length; i++)
                    {
                        CheckExtents(Points[i].X, Points[i].Y);
                    }
                }
                else
                {
                    if (tempPoints != null)
                    {
                        for (int i = 0; i < tempPoints.Count; i++)
                        {
                            PointD pt = tempPoints[i];
                            CheckExtents(pt.X, pt.Y);
                        }
                    }
                }
            }
            else
                SetExtents(0, 0, 0, 0);
        }

        /// <summary>
        /// Separate tests, so one point can update a minimum and a maximum together.
        /// </summary>
        private void CheckExtents(double east, double north)
        {
            if (mine > east)
                mine = east;
            if (maxe < east)
                maxe = east;
            if (minn > north)
                minn = north;
            if (maxn < north)
                maxn = north;
        }

        /// <summary>
        /// Arguments run min east, max east, min north, max north.
        /// </summary>
        private void SetExtents(double minein, double maxein, double minnin, double maxnin)
        {
            maxe = maxein;
            mine = minein;
            maxn = maxnin;
            minn = minnin;
        }

        /// <summary>
        /// Looks only at segment vert, which joins vertices vert and vert+1, and returns its length
        /// when IsSameBearing holds within 0.001; otherwise 0. Builds all segments on each call and
        /// needs the array form.
        /// </summary>
        public double GetLineSegmentLength(int vert, double bearing)
        {
            double length = 0;
            VectorPathSegment[] segs = GetVectorPathSegments();
            for (int i = 0; i < segs.Length; i++)
            {
                if (i == vert)
                    if (segs[i].IsSameBearing(bearing, 0.001))
                        length = segs[i].Length;
            }
            return length;
        }

        /// <summary>
        /// begin bearing,selected bearing,
        /// </summary>
        public double[] GetNearestLineBearingFromVertex(ref int vert, PointD from, PointD centrePoint, ref int id,
            bool lockedToVert, double maxDist)
        {
            // Scans eight vertices starting one behind vert and keeps two bearings: brg[0] from
            // the straight segment nearest to from, brg[1] from the next nearest whose bearing
            // differs from those kept in either direction. A distance within 0.005 of the current
            // best does not replace it. Afterwards vert and id move to the end of the best segment
            // nearer centrePoint, or to its other end when that vertex is an arc node.
            double[] brg = new double[2] { 0, 0 };
            double[] Mindist = new double[2] { 99999, 99999 };
            int[] targetVert = new int[2] { -1, -1 };

            double e1 = 0, n1 = 0;
            double dist = 0, tbrg = 0;

            // Forward window, e.g. vert 3 on a long open path with distinct points gives 2 through
            // 9, so seven consecutive segments are tested.
            int[] indexes = this.ResolveVertexs(true, vert, 8);
            PointD[] pts = this.GetVertex(indexes);
            for (int i = 0; i < indexes.Length; i++)
            {
                int from_ix = i - 1;
                int to_ix = i;
                if (i > 0)
                {
                    // The node at the later index describes the segment, so an arc there skips it.
                    // With lockedToVert, segments not touching vert are skipped the same way.
                    bool arcfound = this.GetVertexNode(indexes[to_ix]).IsArc;
                    if (lockedToVert && !arcfound)
                        if (indexes[from_ix] != vert && indexes[to_ix] != vert)
                            arcfound = true;

                    if (!arcfound)
                    {
                        // Unlocked, a segment counts only when from lies within maxDist of it;
                        // locked, the segments touching vert count regardless.
                        if (lockedToVert || SurveyMaths.perpoffs_or_point2point_distance(from, pts[from_ix], pts[to_ix]) < maxDist)
                        {
                            dist = Math.Abs(SurveyMaths.perpoffs(from, pts[from_ix], pts[to_ix], ref e1, ref n1, ref tbrg));
                            if (dist < Mindist[0] && !SurveyMaths.isequal(dist, Mindist[0], 0.005))
                                if (!SurveyMaths.issamebearingbothdirectionsDgs(brg[0], tbrg) || targetVert[0] == -1)
                                {
                                    // The old best moves to second place only when it beat the old
                                    // second; on the first hit both still hold the 99999 seed, so
                                    // nothing moves.
                                    if (Mindist[0] < Mindist[1])
                                    {
                                        brg[1] = brg[0];
                                        Mindist[1] = Mindist[0];
                                    }
                                    targetVert[0] = indexes[from_ix];
                                    targetVert[1] = indexes[to_ix];
                                    brg[0] = tbrg;
                                    Mindist[0] = dist;
                                    continue;
                                }
                            if (dist < Mindist[1] && !SurveyMaths.isequal(dist, Mindist[1], 0.005))
                                if (!SurveyMaths.issamebearingbothdirectionsDgs(brg[0], tbrg) &&
                                    !SurveyMaths.issamebearingbothdirectionsDgs(brg[1], tbrg))
                                {
                                    brg[1] = tbrg;
                                    Mindist[1] = dist;
                                }
                        }
                    }
                }
            }
            // If no line qualified, targetVert stays -1 and the bearings are returned as found.
            if (targetVert[0] == -1)
                return brg;
            // The best segment's end nearer centrePoint is taken; an arc node there sends it to
            // the other end, whose node supplies id.
            if (centrePoint.Length(GetVertex(targetVert[0])) < centrePoint.Length(GetVertex(targetVert[1])))
            {
                vert = targetVert[0];
                VectorPathNode node = GetVertexNode(vert);
                if (node.IsArc)
                {
                    vert = targetVert[1];
                    node = GetVertexNode(vert);
                }
                id = node.ID;
            }
            else
            {
                vert = targetVert[1];
                VectorPathNode node = GetVertexNode(vert);
                if (node.IsArc)
                {
                    vert = targetVert[0];
                    node = GetVertexNode(vert);
                }
                id = node.ID;
            }
            return brg;
        }

        /// <summary>
        /// Interior vertices give [vert-1, vert, vert+1]. On an open path vertex 0 gives its first
        /// segment and any other vertex its preceding one; on a closed path the ends give [last-1,
        /// last, 0, 1] across the join. Unused slots stay -1, and the closed case needs four slots.
        /// </summary>
        public void GetStartAndEndVertexOnBearing(int vert, double brg, ref int[] verts)
        {
            for (int i = 0; i < verts.Length; i++)
                verts[i] = -1;
            int last = Count - 1;
            if (vert > 0 && vert < last)
            {
                verts[0] = vert - 1;
                verts[1] = vert;
                verts[2] = vert + 1;
                return;
            }
            if (!IsClosed)
            {
                if (vert == 0)
                {
                    verts[0] = vert;
                    verts[1] = vert + 1;
                }
                else
                {
                    verts[0] = vert - 1;
                    verts[1] = vert;
                }
            }
            else
            {
                verts[0] = last - 1;
                verts[1] = last;
                verts[2] = 0;
                verts[3] = 1;
            }
        }

        /// <summary>
        /// toix -1 lets CurrentNode decide whether the segment is an arc.
        /// </summary>
        public double Distance(PointD from, PointD to)
        {
            return Distance(from, to.X, to.Y, -1);
        }
        public double Distance(PointD from, PointD to, int toix)
        {
            return Distance(from, to.X, to.Y, -1);
        }
        /// <summary>
        /// Length between two points along the current segment: arc length around the centre when
        /// an arc node applies, else straight distance. Coincident points, an empty path or a path
        /// without arrays give 0. With toix -1 the arc comes from CurrentNode, so it depends on the
        /// last GetVertex(index, true); with toix set, the node at toix, wrapped, decides.
        /// </summary>
        public double Distance(PointD from, double tox, double toy, int toix)
        {
            if (SurveyMaths.isequal(from.X, tox) && SurveyMaths.isequal(from.Y, toy))
                return 0;
            double dist = 0;
            if (this.Count == 0 || this.Points == null)
                return dist;
            char type = '1';
            PointD center = null;
            if (this.CurrentNode != null && toix == -1)
            {
                if (CurrentNode.IsArc)
                {
                    center = CurrentNode.CenterPointD;
                    type = CurrentNode.Type;
                }
            }
            else
             if (toix > -1)
            {
                VectorPathNode nd = GetVertexNode(toix);
                if (nd != null)
                    if (nd.IsArc)
                    {
                        center = nd.CenterPointD;
                        type = nd.Type;
                    }
            }
            if (center != null)
            {
                // A '2' arc is measured from from to to; other arc types with the ends swapped.
                if (type == '2')
                    return SurveyMaths.arc_length(from.X, from.Y, tox, toy, center.X, center.Y);
                else
                    return SurveyMaths.arc_length(tox, toy, from.X, from.Y, center.X, center.Y);
            }
            return SurveyMaths.distance(from.X, from.Y, tox, toy);
        }

        /// <summary>
        /// Finds the point distanceAlong from from towards to, along the arc or straight segment
        /// chosen as in Distance, and sets perpBrg. Equal ends or an empty path return a copy of
        /// from.
        /// </summary>
        public PointD GetPointAlongPath(PointD from, PointD to, int toix, double distanceAlong, ref double perpBrg)
        {
            PointD location = new PointD(from);
            if (from.IsEqual(to))
                return location;
            if (Count == 0)
                return location;
            char type = '1';
            PointD center = null;
            if (this.CurrentNode != null && toix == -1)
            {
                if (CurrentNode.IsArc)
                {
                    center = CurrentNode.CenterPointD;
                    type = CurrentNode.Type;
                }
            }
            else
         if (toix > -1)
            {
                VectorPathNode nd = GetVertexNode(toix);
                if (nd != null)
                    if (nd.IsArc)
                    {
                        center = nd.CenterPointD;
                        type = nd.Type;
                    }
            }
            if (center != null)
            {
                double radius = 0;
                double brg2 = 0;
                double brg3 = 0;
                // brg3 belongs to from and brg2 to to, and radius keeps the value from the second
                // call. location starts at the centre and arcSegmentPoint moves it; for '3' the
                // bearings are swapped and the flag is true.
                SurveyMaths.polar(from, center, ref brg3, ref radius);
                SurveyMaths.polar(to, center, ref brg2, ref radius);
                location.Copy(center);
                if (type == '3')
                    SurveyMaths.arcSegmentPoint(distanceAlong, radius, brg2, brg3, location, true);
                else
                    SurveyMaths.arcSegmentPoint(distanceAlong, radius, brg3, brg2, location, false);
                // perpBrg is the bearing between the centre and the new point, so it runs along
                // the radius.
                SurveyMaths.polar(center, location, ref perpBrg, ref radius);
            }
            else
            {
                double dist = 0;
                double brg = 0;
                // Straight case: location moves distanceAlong from from along the bearing towards
                // to, and perpBrg is that bearing plus 90 passed through SurveyMaths.degrees, e.g.
                // bearing 30 gives 120.
                SurveyMaths.polar(to, from, ref brg, ref dist);
                SurveyMaths.traverse(brg, distanceAlong, location);
                perpBrg = SurveyMaths.degrees(brg + 90);
            }
            return location;
        }


        /// <summary>
        /// True when any triangle edge crosses the path as IntersectAndCross decides; touching at
        /// shared ends does not count.
        /// </summary>
        public bool IntersectsTriangle(double p1e, double p1n, double p2e, double p2n, double p3e, double p3n)
        {
            if (this.IntersectAndCross(p1e, p1n, p2e, p2n))
                return true;
            if (this.IntersectAndCross(p1e, p1n, p3e, p3n))
                return true;
            if (this.IntersectAndCross(p2e, p2n, p3e, p3n))
                return true;
            return false;
        }

        public bool Intersects(PointD[] pts)
        {
            return Intersects(pts, false, null);
        }

        /// <summary>
        /// Two points form a line tested through IntersectsWorker; more form an ArcD tested against
        /// each straight segment, skipping this path's arc segments and those IsBadSegment rejects.
        /// Needs the array form, and nav when locked.
        /// </summary>
        public bool Intersects(PointD[] pts, bool locked, PathNavigator nav)
        {
            double dummye = 0;
            double dummyn = 0;
            if (pts.Length == 2)
                return Intersects(pts, ref dummye, ref dummyn, false, locked, nav) != -1;
            else
            {
                ArcD arc = new ArcD(pts);
                double fome = 0, fomn = 0;
                for (int i = 0; i < this.Points.Length; i++)
                {
                    if (i == 0)
                    {
                        fome = Points[i].X;
                        fomn = Points[i].Y;
                    }
                    else
                    {
                        double tome = Points[i].X;
                        double tomn = Points[i].Y;
                        if (IsBadSegment(i, fome, fomn, tome, tomn, locked, nav))
                        {
                            fome = tome;
                            fomn = tomn;
                        }
                        else
                            if (!GetVertexNode(i).IsArc)
                        {
                            if (locked)
                            {
                                // Locked: the segment is stretched 999999 along the locked bearing
                                // both ways, backwards from its start and forwards from its end,
                                // and the arc is tested against that long line.
                                double[] PT = new double[4] { fome, fomn, tome, tomn };
                                SurveyMaths.traverse(nav.LockedVertexBearing, -999999, ref PT[0], ref PT[1]);
                                SurveyMaths.traverse(nav.LockedVertexBearing, 999999, ref PT[2], ref PT[3]);
                                if (arc.Intersects(PT))
                                    return true;
                            }
                            else
                                if (arc.Intersects(fome, fomn, tome, tomn))
                                return true;
                            fome = tome;
                            fomn = tomn;
                        }
                        else
                        {
                            fome = tome;
                            fomn = tomn;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the end index of the first hit segment, or -1.
        /// </summary>
        public int Intersects(PointD[] pts, ref double ieast, ref double inorth, bool secondCut)
        {
            return IntersectsWorker(pts[0].X, pts[0].Y, pts[1].X, pts[1].Y, ref ieast, ref inorth, secondCut, false, null);
        }

        public int Intersects(PointD[] pts, ref double ieast, ref double inorth, bool secondCut, bool locked, PathNavigator nav)
        {
            return IntersectsWorker(pts[0].X, pts[0].Y, pts[1].X, pts[1].Y, ref ieast, ref inorth, secondCut, locked, nav);
        }

        /// <summary>
        /// Returns the end index of the first segment hit by the line from (frein, frnin) to
        /// (toein, tonin), or -1. The incoming ieast and inorth name a point to exclude: a line hit
        /// there is ignored. With secondCut the first line hit is passed over and a later one
        /// returned. Arc hits return at once without setting ieast or inorth.
        /// </summary>
        private int IntersectsWorker(double frein, double frnin, double toein, double tonin, ref double ieast, ref double inorth, bool secondCut, bool locked, PathNavigator nav)
        {
            double fome = 0, fomn = 0;
            bool hit2 = false;
            double altfre = ieast, altfrn = inorth;
            for (int i = 0; i < this.Points.Length; i++)
            {
                if (i == 0)
                {
                    fome = Points[i].X;
                    fomn = Points[i].Y;
                }
                else
                {
                    double tome = Points[i].X;
                    double tomn = Points[i].Y;
                    if (IsBadSegment(i, fome, fomn, tome, tomn, locked, nav))
                    {
                        fome = tome;
                        fomn = tomn;
                    }
                    else
                    {
                        VectorPathNode nd = Nodes[i];
                        if (nd.IsArc)
                        {
                            ArcD arc = nd.GetArcD(fome, fomn, tome, tomn);
                            if (arc.Intersects(frein, frnin, toein, tonin))
                                return i;
                        }
                        else
                        if (SurveyMaths.linesIntersect(frein, frnin, toein, tonin, fome, fomn, tome, tomn, ref ieast, ref inorth, true, false, false))
                        {
                            // The non-short-circuit | gives the same result as || here: proceed
                            // when secondCut is off or a first hit was already seen.
                            if (secondCut == false | hit2)
                            {
                                if (!SurveyMaths.issamepoint(altfre, ieast) || !SurveyMaths.issamepoint(altfrn, inorth))
                                    return i;
                            }
                            else
                                hit2 = true;
                        }
                        fome = tome;
                        fomn = tomn;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the extreme coordinate in one compass direction: largest X for E, smallest X for
        /// W, largest Y for N, smallest Y for S, with any other value treated as N. Straight
        /// vertices count as they are; arcs may contribute a point between their ends. An empty
        /// path gives 0, and the loop needs the array form.
        /// </summary>
        public double GetExtentsMinMax(SurveyMaths.CompassPoint compass)
        {
            double returnVal = 0;
            if (Count == 0)
                return returnVal;
            PointD location = new PointD();
            bool east = false;
            bool positive = true;
            switch (compass)
            {
                case SurveyMaths.CompassPoint.E:
                    east = true;
                    positive = true;
                    break;
                case SurveyMaths.CompassPoint.S:
                    positive = false;
                    break;
                case SurveyMaths.CompassPoint.W:
                    east = true;
                    positive = false;
                    break;
                default:
                case SurveyMaths.CompassPoint.N:
                    break;
            }
            // Seeds far on the opposite side so the first candidate replaces it, e.g. -999999 east
            // for E.
            if (east)
                location.Copy(positive ? -999999 : 999999, 0);
            else
                location.Copy(0, positive ? -999999 : 999999);
            int index = 0;
            PointD prior = null;
            for (int nix = 0; nix < Points.Length; nix++)
            {
                PointD point = Points[nix];
                VectorPathNode node = Nodes[nix];
                bool found = false;
                PointD temp = new PointD(0, 0);
                if (node.IsLine)
                {
                    found = true;
                    temp.Copy(point);
                }
                else
                    if (node.IsArc)
                {
                    double foundBrg = 0;
                    if (east)
                    {
                        if (positive)
                            foundBrg = 90;
                        else
                            foundBrg = 270;
                    }
                    else
                    {
                        if (positive)
                            foundBrg = 0;
                        else
                            foundBrg = 180;
                    }
                    double tempbrg = 0, far3N = 0, far3E = 0, far1N = 0, far1E = 0;
                    double rLen = 0;
                    SurveyMaths.polar(point, node.CenterPointD, ref tempbrg, ref rLen);
                    // Candidates come from arc_line_intersects with the compass bearing, the
                    // radius to this end point and the centre; they are used only when it returns
                    // 1, a previous point exists and a candidate lies on the arc between that
                    // point and this one.
                    int result = SurveyMaths.arc_line_intersects(foundBrg, rLen, node.CenterPointD.X,
                        node.CenterPointD.Y, node.CenterPointD.X, node.CenterPointD.Y,
                        ref far3E, ref far3N, ref far1E, ref far1N);
                    if (result == 1)
                        if (prior != null)
                        {
                            if (SurveyMaths.IsPointOnArc(prior, point, node.CenterPointD, far3E, far3N, node.IsCW))
                            {
                                found = true;
                                temp.Copy(far3E, far3N);
                            }
                            else
                                if (SurveyMaths.IsPointOnArc(prior, point, node.CenterPointD, far1E, far1N, node.IsCW))
                            {
                                found = true;
                                temp.Copy(far1E, far1N);
                            }
                        }
                    // Without a usable candidate the arc end point is compared instead.
                    if (!found)
                    {
                        found = true;
                        temp.Copy(point);
                    }
                }
                if (found)
                    //set returnval for cases where multiple extents on a curve are valid
                    if (east)
                    {
                        if (positive)
                        {
                            if (temp.X > location.X)
                            {
                                char type = node.Type;
                                location.Copy(temp);
                            }
                        }
                        else
                        {
                            if (temp.X < location.X)
                            {
                                char type = node.Type;
                                location.Copy(temp);
                            }
                        }
                    }
                    else
                    {
                        if (positive)
                        {
                            if (temp.Y > location.Y)
                            {
                                char type = node.Type;
                                location.Copy(temp);
                            }
                        }
                        else
                        {
                            if (temp.Y < location.Y)
                            {
                                char type = node.Type;
                                location.Copy(temp);
                            }
                        }
                    }
                prior = point;
                index++;
            }
            if (east)
                returnVal = location.X;
            else
                returnVal = location.Y;
            return returnVal;
        }

        /// <summary>
        /// Distance to the nearest vertex with no radius limit; 0 when the path has no array
        /// points.
        /// </summary>
        public double GetDistanceToVertex(PointD from)
        {
            int ix = GetNearestVertex(from, 0);
            if (ix != -1)
                return from.Length(GetVertex(ix));
            return 0;
        }

        public int GetNearestVertex(PointD from, double radius)
        {
            double closest = 9999999;
            return GetNearestVertex(from, radius, ref closest);
        }
        /// <summary>
        /// radius 0 accepts every vertex; otherwise 0.005 is added, so radius 1 accepts a vertex at
        /// 1.003. Only a strictly smaller distance replaces closest, so ties keep the earlier
        /// vertex and a closest passed in acts as a bound that one value can carry across several
        /// paths. Returns -1 when nothing beats it.
        /// </summary>
        public int GetNearestVertex(PointD from, double radius, ref double closest)
        {
            int whichVertex = -1;
            bool anyVertex = SurveyMaths.iszero(radius);
            if (Count == 0 || Points == null)
                return whichVertex;
            double distance = 0;
            radius += .005;
            for (int nix = 0; nix < this.Points.Length; nix++)
            {
                distance = SurveyMaths.distance(Points[nix], from);
                if (anyVertex || distance < radius)
                    if (SurveyMaths.islessthanandnotequal(distance, closest))
                    {
                        closest = distance;
                        whichVertex = nix;
                    }
            }
            return whichVertex;
        }

        /// <summary>
        /// True when the next three non-zero-length steps, starting at the vertex before vertex,
        /// all run north-south or east-west (bearing 0 or 90 either way). Repeated points are
        /// skipped by raising the limit and indices wrap through ResolveVertex, so on an
        /// axis-aligned rectangle every vertex passes.
        /// </summary>
        public bool IsOrtho(int vertex)
        {
            if (Count == 0 || Points == null)
                return false;
            double fe = 0, fn = 0, te = 0, tn = 0;
            int startVert = ResolveVertex(vertex - 1);
            int ix = startVert;
            // ResolveVertex(-1) stays -1 only on an open path; the start then moves to vertex 0,
            // where reading begins.
            if (startVert == -1)
            {
                startVert = 0;
                ix = 0;
            }
            int limiter = 3;
            int cntr = 0;
            while (cntr < limiter)
            {
                int ix1 = ResolveVertex(ix);
                te = Points[ix1].X;
                tn = Points[ix1].Y;
                if (ix == startVert)
                {
                    fe = te;
                    fn = tn;
                    ix++;
                }
                else
                if (SurveyMaths.issamepoint(fe, te) && SurveyMaths.issamepoint(fn, tn))
                {
                    limiter++;
                    ix++;
                }
                else
                    if (!SurveyMaths.issamebearingbothdirectionsDgs(SurveyMaths.bearing(fe, fn, te, tn), 0) &&
                    !SurveyMaths.issamebearingbothdirectionsDgs(SurveyMaths.bearing(fe, fn, te, tn), 90))
                    return false;
                else
                {
                    fe = te;
                    fn = tn;
                    cntr++;
                    ix++;
                }
            }
            return true;
        }

        /// <summary>
        /// Finds the path vertex nearest to either end of the probe line; ieast and inorth receive
        /// that probe end, not the vertex. Only end vertices of segments IsBadSegment accepts are
        /// compared, so index 0 itself is not. Example: probe ends (0, 0) and (10, 0) with a vertex
        /// at (9, 1) give that vertex's index, distance about 1.41 and (10, 0).
        /// </summary>
        public int GetNearestVertexByLineEnds(PointD[] pts, bool lockedVertex, PathNavigator nav, ref double distance, ref double ieast, ref double inorth)
        {
            PointD fromPt = pts[0];
            PointD toPt = pts[1];
            int returnVal = -1;
            distance = 999999;
            double dist;
            double fe = 0, fn = 0, te, tn;
            for (int i = 0; i < Points.Length; i++)
            {
                if (i == 0)
                {
                    fe = Points[i].X;
                    fn = Points[i].Y;
                }
                else
                {
                    te = Points[i].X;
                    tn = Points[i].Y;
                    if (IsBadSegment(i, fe, fn, te, tn, lockedVertex, nav))
                    {
                        fe = te;
                        fn = tn;
                    }
                    else
                    {
                        dist = SurveyMaths.distance(Points[i], fromPt);
                        if (SurveyMaths.islessthanandnotequal(dist, distance))
                        {
                            double distanceCF = Math.Abs(dist);
                            {
                                distance = distanceCF;
                                ieast = fromPt.X;
                                inorth = fromPt.Y;
                                returnVal = i;
                            }
                        }
                        dist = SurveyMaths.distance(Points[i], toPt);
                        if (SurveyMaths.islessthanandnotequal(dist, distance))
                        {
                            double distanceCF = Math.Abs(dist);
                            {
                                distance = distanceCF;
                                ieast = toPt.X;
                                inorth = toPt.Y;
                                returnVal = i;
                            }
                        }
                        fe = te;
                        fn = tn;
                    }
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Returns key and value strings for the UID and the point count, e.g. "UID:", "7",
        /// "Points:", "12"; needs the array form.
        /// </summary>
        public ArrayList GetPerpIntersectionDistancesToArray(PointD from)
        {
            ArrayList data = new ArrayList();
            AddItem(data, "UID", UID.ToString());
            AddItem(data, "Points", Points.Length.ToString());
            return data;
        }

        /// <summary>
        /// Adds two entries: the key followed by a colon, then the value.
        /// </summary>
        public void AddItem(ArrayList sd, string key, string item)
        {
            sd.Add(key + ":");
            sd.Add(item);
        }

        /// <summary>
        /// Distance only; the segment indices are discarded.
        /// </summary>
        public double GetDistanceFrom(PointD from)
        {
            int[] verts = new int[2];
            return GetDistanceFrom(from.X, from.Y, verts);
        }

        /// <summary>
        /// Feeds the vertices and then each non-zero-length segment to a PathIntersection seeded
        /// with 999999 and the query point, and returns its BestDistance. verts receives [i, i-1]
        /// whenever PerpOffset returns true, so it ends on the last segment that did. Returns 0
        /// without arrays.
        /// </summary>
        public double GetDistanceFrom(double frein, double frnin, int[] verts)
        {
            if (this.Points == null)
                return 0;
            PathIntersection intMng = new PathIntersection(999999, frein, frnin);
            double fe = 0, fn = 0, te, tn;
            intMng.Point2PointOffset(Points);
            for (int i = 0; i < this.Points.Length; i++)
            {
                if (i == 0)
                {
                    fe = Points[i].X;
                    fn = Points[i].Y;
                }
                else
                {
                    te = Points[i].X;
                    tn = Points[i].Y;
                    if (SurveyMaths.issamepoint(fe, te) && SurveyMaths.issamepoint(fn, tn))
                        continue;
                    if (intMng.PerpOffset(GetVertexNode(i), fe, fn, te, tn))
                    {
                        verts[0] = i;
                        verts[1] = i - 1;
                    }
                    fe = te;
                    fn = tn;
                }
            }
            return intMng.BestDistance;
        }

        /// <summary>
        /// False for a missing node as well as for a line.
        /// </summary>
        public bool IsNodeArc(int vertex)
        {
            VectorPathNode nd = GetVertexNode(vertex);
            if (nd != null)
                if (nd.IsArc)
                    return true;
            return false;
        }

        /// <summary>
        /// Returns the end index of the segment last accepted by the perpendicular search, or -1.
        /// </summary>
        public int GetPerpIntersectionVertex(PointD from)
        {
            double ieast = 0, inorth = 0, distance = 0, bearing = 0;
            return GetPerpIntersectionPoint(from, false, null, ref distance, ref ieast, ref inorth, ref bearing);
        }

        /// <summary>
        /// Returns the foot found on the path, or (0, 0) when no segment was accepted.
        /// </summary>
        public PointD GetPerpIntersectionPoint(PointD from)
        {
            double ieast = 0, inorth = 0, distance = 0, bearing = 0;
            GetPerpIntersectionPoint(from, false, null, ref distance, ref ieast, ref inorth, ref bearing);
            return new PointD(ieast, inorth);
        }

        /// <summary>
        /// Returns the manager's signed best distance; the ref locals are only scratch.
        /// </summary>
        public double GetPerpIntersectionDistance(PointD from)
        {
            PathIntersection intMng = new PathIntersection(999999, from.X, from.Y);
            double ieast = 0, inorth = 0, distance = 0, bearing = 0;
            GetPerpIntersectionPoint(from, false, null, ref ieast, ref inorth, ref distance, ref bearing, intMng);
            return intMng.BestDistanceSigned;
        }

        /// <summary>
        /// distance and bearing are preset here, but the call overwrites both from the intersection
        /// manager.
        /// </summary>
        public int GetPerpIntersectionVertex(PointD from, ref double distance, ref double bearing)
        {
            distance = 99999;
            double ieast = 0, inorth = 0;
            bearing = 0;
            return GetPerpIntersectionPoint(from, false, null, ref distance, ref ieast, ref inorth, ref bearing);
        }

        public int GetPerpIntersectionPoint(PointD from, bool lockedVertex, PathNavigator nav,
            ref double distance, ref double ieast, ref double inorth, ref double bearing)
        {
            PathIntersection intMng = new PathIntersection(999999, from.X, from.Y);

            return GetPerpIntersectionPoint(from, lockedVertex, nav, ref distance, ref ieast, ref inorth, ref bearing, intMng);
        }

        /// <summary>
        /// Walks consecutive array points and asks intMng whether each segment improves its best
        /// perpendicular hit; on a yes the foot goes into ieast and inorth and the segment's end
        /// index is kept. Zero-length and nav-rejected segments are skipped, as are arcs under a
        /// hard vertex lock. distance and bearing come from intMng at the end.
        /// </summary>
        public int GetPerpIntersectionPoint(PointD from, bool lockedVertex, PathNavigator nav,
            ref double distance, ref double ieast, ref double inorth, ref double bearing, PathIntersection intMng)
        {
            int returnVal = -1;
            double fe = 0, fn = 0, te, tn;
            for (int i = 0; i < this.Points.Length; i++)
            {
                if (i == 0)
                {
                    fe = Points[i].X;
                    fn = Points[i].Y;
                }
                else
                {
                    te = Points[i].X;
                    tn = Points[i].Y;
                    if (IsBadSegment(i, fe, fn, te, tn, lockedVertex, nav))
                    {
                        fe = te;
                        fn = tn;
                        continue;
                    }
                    VectorPathNode nd = GetVertexNode(i);
                    if (nd.IsArc && lockedVertex && nav.IsLockedVertexHard)
                    {
                        fe = te;
                        fn = tn;
                        continue;
                    }
                    //if the distance from the midpoint of a segment is less than the best, set my point
                    if (nd.IsArc)
                    {
                        ArcD arc = nd.GetArcD(fe, fn, te, tn);
                        if (intMng.PerpOffset(arc))
                        {
                            intMng.GetIntersectionPoint(arc, ref ieast, ref inorth);
                            returnVal = i;
                        }
                    }
                    else
                        if (intMng.PerpOffset(fe, fn, te, tn, lockedVertex))
                    {
                        intMng.GetIntersectionPoint(fe, fn, te, tn, ref ieast, ref inorth);
                        returnVal = i;
                        // Locked: nav also learns how far the foot lies from the segment midpoint.
                        if (lockedVertex)
                            nav.TargetMidpointOffsetDistance = SurveyMaths.midpoint(fe, fn, te, tn).Length(ieast, inorth);
                    }
                    fe = te;
                    fn = tn;
                }
            }
            distance = intMng.BestDistance;
            bearing = intMng.BestBearing;
            return returnVal;
        }

        /// <summary>
        /// Zero-length segments are always rejected; nav is asked only while the lock is active, so
        /// it may be null otherwise.
        /// </summary>
        private bool IsBadSegment(int pos, double fre, double frn, double toe, double ton, bool isLockActive, PathNavigator nav)
        {
            if (SurveyMaths.issamepoint(fre, toe) && SurveyMaths.issamepoint(frn, ton))
                return true;
            return isLockActive && nav.IsBadSegment(pos, fre, frn, toe, ton);
        }

        /// <summary>
        /// One segment per consecutive pair, Points.Length - 1 in all; segment j joins vertices j
        /// and j+1 and carries index j+1 and its node. Zero-length segments are kept. Example: four
        /// points give segments with indices 1, 2 and 3.
        /// </summary>
        public VectorPathSegment[] GetVectorPathSegments()
        {
            VectorPathSegment[] segments = new VectorPathSegment[Points.Length - 1];
            VectorPathNode node = null;
            double fe = 0, fn = 0, te, tn;
            int j = 0;
            for (int i = 0; i < this.Points.Length; i++)
            {
                if (i == 0)
                {
                    fe = Points[i].X;
                    fn = Points[i].Y;
                }
                else
                {
                    te = Points[i].X;
                    tn = Points[i].Y;
                    node = Nodes[i];
                    segments[j] = new VectorPathSegment(i, fe, fn, te, tn, node);
                    j++;
                    fe = te;
                    fn = tn;
                }
            }
            return segments;
        }

        /// <summary>
        /// Finds the straight segment nearest the probe line from pts[0] to pts[1], and the point
        /// on the probe that realises it; returns the segment's end index or -1. A crossing wins at
        /// once with distance 0. Otherwise segment ends are projected onto the probe and probe ends
        /// onto the segment, and only a strictly smaller absolute offset that is not equal within
        /// tolerance replaces the best.
        /// </summary>
        public int GetNearestVertexLinesOnly(PointD[] pts, bool lockedVertex, PathNavigator nav, ref double distance, ref double ieast, ref double inorth)
        {
            int returnVal = -1;
            double fe = 0, fn = 0, te, tn;
            double frein = pts[0].X;
            double frnin = pts[0].Y;
            double toein = pts[1].X;
            double tonin = pts[1].Y;
            double percent = 0, length = 0, bearing = 0, dist;
            bool intersectedAlready = lockedVertex;
            distance = 999999;
            for (int i = 0; i < Points.Length; i++)
            {
                if (i == 0)
                {
                    fe = Points[i].X;
                    fn = Points[i].Y;
                }
                else
                {
                    te = Points[i].X;
                    tn = Points[i].Y;
                    if (IsBadSegment(i, fe, fn, te, tn, lockedVertex, nav))
                    {
                        fe = te;
                        fn = tn;
                        continue;
                    }
                    if (GetVertexNode(i).IsLine)
                    {
                        if (SurveyMaths.linesIntersect(frein, frnin, toein, tonin, fe, fn, te, tn, ref ieast, ref inorth, true, false, intersectedAlready))
                        {
                            distance = 0;
                            return i;
                        }
                        // Offset of the segment start from the probe; percent is its distance
                        // along the probe, kept only within the probe length ±0.001, and the
                        // recorded point is found by walking percent along the probe bearing from
                        // pts[0].
                        dist = SurveyMaths.perpoffs(fe, fn, frein, frnin, toein, tonin, ref percent, ref length, ref bearing);
                        if (percent > (0 - .001) && percent < (length + .001))
                            if (Math.Abs(dist) < distance)
                         if (!SurveyMaths.isequal(Math.Abs(dist), distance))
                        {
                            distance = Math.Abs(dist);
                            ieast = frein;
                            inorth = frnin;
                            SurveyMaths.traverse(bearing, percent, ref ieast, ref inorth);
                            returnVal = i;
                        }
                        dist = SurveyMaths.perpoffs(te, tn, frein, frnin, toein, tonin, ref percent, ref length, ref bearing);
                        if (percent > (0 - .001) && percent < (length + .001))
                            if (Math.Abs(dist) < distance)
                         if (!SurveyMaths.isequal(Math.Abs(dist), distance))
                        {
                            distance = Math.Abs(dist);
                            ieast = frein;
                            inorth = frnin;
                            SurveyMaths.traverse(bearing, percent, ref ieast, ref inorth);
                            returnVal = i;
                        }
                        bool exit = false;
                        // Parallel lock: when both probe ends lie closer than the best and at the
                        // same offset from the segment within 0.005, the probe end nearer the
                        // segment midpoint is chosen, nav records its distance from that midpoint,
                        // and the projections below are skipped.
                        if (lockedVertex && nav.ParallelToLockedVertex)
                        {
                            dist = SurveyMaths.perpoffs(frein, frnin, fe, fn, te, tn, ref percent, ref length, ref bearing);
                            double d2 = SurveyMaths.perpoffs(toein, tonin, fe, fn, te, tn, ref percent, ref length, ref bearing);
                            if (Math.Abs(dist) < distance)
                                if (Math.Abs(d2) < distance)
                                    if (SurveyMaths.isequal(dist, d2, .005))
                                        if (Math.Abs(d2) < distance)
                                        {
                                            PointD msub = SurveyMaths.midpoint(fe, fn, te, tn);
                                            if (msub.Length(frein, frnin) < msub.Length(toein, tonin))
                                            {
                                                distance = Math.Abs(dist);
                                                ieast = frein;
                                                inorth = frnin;
                                                returnVal = i;
                                            }
                                            else
                                            {
                                                distance = Math.Abs(dist);
                                                ieast = toein;
                                                inorth = tonin;
                                                returnVal = i;
                                            }
                                            nav.TargetMidpointOffsetDistance = msub.Length(ieast, inorth);
                                            exit = true;
                                        }
                        }
                        if (!exit)
                        {
                            dist = SurveyMaths.perpoffs(frein, frnin, fe, fn, te, tn, ref percent, ref length, ref bearing);
                            // Probe ends projected onto the segment; under a lock, a foot beyond
                            // the segment ends still counts.
                            if ((percent > (0 - .001) && percent < (length + .001)) || lockedVertex)
                                if (Math.Abs(dist) < distance)
                            if (!SurveyMaths.isequal(Math.Abs(dist), distance))
                            {
                                distance = Math.Abs(dist);
                                ieast = frein;
                                inorth = frnin;
                                returnVal = i;
                            }
                            dist = SurveyMaths.perpoffs(toein, tonin, fe, fn, te, tn, ref percent, ref length, ref bearing);
                            if ((percent > (0 - .001) && percent < (length + .001)) || lockedVertex)
                                if (Math.Abs(dist) < distance)
                            if (!SurveyMaths.isequal(Math.Abs(dist), distance))
                            {
                                distance = Math.Abs(dist);
                                ieast = toein;
                                inorth = tonin;
                                returnVal = i;
                            }
                        }
                    }
                    fe = te;
                    fn = tn;
                }
            }
            return returnVal;
        }

        /// <summary>
        /// True only for a crossing with some stored segment that shares no end with the line,
        /// passes IsPointMoving against all four ends and is not parallel. Segments are taken as
        /// straight between stored points, arc nodes included.
        /// </summary>
        public bool IntersectAndCross(double frein, double frnin, double toein, double tonin)
        {
            //Test line against all of path, including crossing
            bool returnVal = false;
            if (Count == 0 || Points == null)
                return returnVal;
            double fe = 0, fn = 0, te, tn;
            double ieast = 0, inorth = 0;
            for (int i = 0; i < this.Points.Length; i++)
            {
                if (i == 0)
                {
                    fe = Points[i].X;
                    fn = Points[i].Y;
                }
                else
                {
                    te = Points[i].X;
                    tn = Points[i].Y;
                    bool sharedEnd =
                        (SurveyMaths.issamepoint(fe, frein) && SurveyMaths.issamepoint(fn, frnin)) ||
                        (SurveyMaths.issamepoint(te, toein) && SurveyMaths.issamepoint(tn, tonin)) ||
                        (SurveyMaths.issamepoint(fe, toein) && SurveyMaths.issamepoint(fn, tonin)) ||
                        (SurveyMaths.issamepoint(te, frein) && SurveyMaths.issamepoint(tn, frnin));
                    if (!sharedEnd)
                        if (SurveyMaths.linesIntersect(frein, frnin, toein, tonin, fe, fn, te, tn, ref ieast, ref inorth, true, false, false))
                            if (SurveyMaths.IsPointMoving(ieast, inorth, fe, fn))
                                if (SurveyMaths.IsPointMoving(ieast, inorth, te, tn))
                                    if (SurveyMaths.IsPointMoving(ieast, inorth, frein, frnin))
                                        if (SurveyMaths.IsPointMoving(ieast, inorth, toein, tonin))
                                            if (!SurveyMaths.ParallelLines(frein, frnin, toein, tonin, fe, fn, te, tn))
                                                return true;
                    fe = te;
                    fn = tn;
                }
            }
            return returnVal;
        }

        /// <summary>
        /// True only when every point of this path lies inside target; the loop stops at the first
        /// point outside.
        /// </summary>
        public bool IsInside(DrawPathBase target)
        {
            if (Count == 0 || Points == null)
                return false;
            int stat = 0;
            int fail = 0;
            for (int i = 0; i < this.Points.Length; i++)
            {
                if (target.IsInside(Points[i]))
                    stat++;
                else
                    fail++;
                if (fail > 0)
                    break;
            }
            return (fail == 0);
        }

        public bool IsInside(PointD target)
        {
            return IsInside(target.X, target.Y, true);
        }
        public bool IsInside(double x, double y)
        {
            return IsInside(x, y, true);
        }

        /// <summary>
        /// Winding-number test over consecutive stored points, arcs taken as chords, with no
        /// closing edge added, so a closed test needs the last point to repeat the first. A point
        /// on any segment returns allowEdges at once. Example: square (0, 0), (1, 0), (1, 1), (0,
        /// 1), (0, 0): (0.5, 0.5) has non-zero winding and is inside, while (1, 0.5) lies on an
        /// edge.
        /// </summary>
        public bool IsInside(double x, double y, bool allowEdges)
        {
            if (Count == 0 || Points == null)
                return false;
            double x1 = 0, y1 = 0, x2, y2;
            int wn = 0;
            for (int i = 0; i < this.Points.Length; i++)
            {
                if (i == 0)
                {
                    x1 = Points[i].X;
                    y1 = Points[i].Y;
                }
                else
                {
                    x2 = Points[i].X;
                    y2 = Points[i].Y;
                    if (SurveyMaths.is_point_on_line(x, y, x1, y1, x2, y2)) return allowEdges;
                    wn += SurveyMaths.isLeft_On_Right_of_line(x1, y1, x2, y2, x, y);
                    x1 = x2;
                    y1 = y2;
                }
            }
            if (wn != 0)
                return true;
            return false;
        }

        /// <summary>
        /// Works out where the path would close, starting interPoint at the last vertex. The first
        /// segment (vertices 0 and 1) and the last are passed with their arc type and centre, each
        /// read by GetVertex(..., true) after a plain GetVertex has cleared CurrentNode, so that
        /// read order matters. doubleTangent is set when the first segment is an arc and cleared
        /// only when the last is an arc of another type; while set, true is returned without
        /// calling SurveyMaths.GetClosePoint.
        /// </summary>
        public bool GetClosePoint(ref PointD interPoint, ref bool doubleTangent)
        {
            doubleTangent = false;
            interPoint.Copy(GetVertex(Count - 1));
            char type1 = '1';
            char type2 = '1';
            int tempix = Count - 1;
            PointD[] seg1 = new PointD[3];
            PointD[] seg2 = new PointD[3];
            seg1[0] = GetVertex(0);
            seg1[1] = GetVertex(1, true);
            if (CurrentNode.IsArc)
            {
                type1 = CurrentNode.Type;
                seg1[2] = CurrentNode.CenterPointD;
                doubleTangent = true;
            }
            seg2[0] = GetVertex(tempix - 1);
            seg2[1] = GetVertex(tempix, true);
            if (CurrentNode.IsArc)
            {
                type2 = CurrentNode.Type;
                seg2[2] = CurrentNode.CenterPointD;
                if (doubleTangent && type1 != type2)
                    doubleTangent = false;
            }
            if (doubleTangent)
                return true;
            return SurveyMaths.GetClosePoint(interPoint, seg1, type1, seg2, type2);
        }

        /// <summary>
        /// Needs more than three vertices and a closing point within five times the larger side of
        /// the bounding box from the first vertex; e.g. a 10 by 4 box allows 50. A kept
        /// doubleTangent accepts at once. Refreshes the extents as a side effect.
        /// </summary>
        public bool ClosePossible()
        {
            if (Count > 3)
            {
                UpdateExtents();
                double ew = Math.Abs(maxe - mine);
                double ns = Math.Abs(maxn - minn);
                double size = ew > ns ? ew : ns;
                PointD closingPoint = new PointD();
                bool doubleTangent = false;
                if (GetClosePoint(ref closingPoint, ref doubleTangent))
                {
                    if (doubleTangent)
                        return true;
                    if (SurveyMaths.distance(closingPoint, GetVertex(0)) < size * 5)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Absolute value of SignedPolygonArea, so winding does not matter.
        /// </summary>
        public float PolygonArea()
        {
            return Math.Abs(SignedPolygonArea());
        }

        /// <summary>
        /// Trapezoid sum over consecutive points with no closing edge, so it expects the last point
        /// to repeat the first. With X east and Y north, the square (0, 0), (1, 0), (1, 1), (0, 1),
        /// (0, 0) gives -1: counter-clockwise is negative, clockwise positive. The float result
        /// keeps about seven significant digits.
        /// </summary>
        public float SignedPolygonArea()
        {
            double area = 0;
            int i;
            int n;

            n = this.Count - 1;
            for (i = 0; i < n; i++)
            {
                if (Points != null)
                    area += (Points[i + 1].X - Points[i].X) * (Points[i + 1].Y + Points[i].Y) / 2;
                else
                {
                    if (tempPoints != null)
                        area += ((tempPoints[i + 1].X - tempPoints[i].X) *
                            (tempPoints[i + 1].Y + tempPoints[i].Y) / 2);
                }
            }
            return (float)area;
        }

        /// <summary>
        /// Plain average of the vertices, leaving out the closing duplicate on a closed path,
        /// summed in decimal. Example: closed square (0, 0), (2, 0), (2, 2), (0, 2), (0, 0)
        /// averages four points to (1, 1). One vertex or none gives (0, 0).
        /// </summary>
        public void FindRegularCentroid()
        {
            decimal cx, cy;
            cx = 0; cy = 0;
            int limiter = IsClosed ? Count - 1 : Count;
            if (limiter > 1)
            {
                if (Points != null)
                {
                    for (int i = 0; i < limiter; i++)
                    {
                        cx += (decimal)Points[i].X;
                        cy += (decimal)Points[i].Y;
                    }
                }
                else
                {
                    if (tempPoints != null)
                    {
                        for (int i = 0; i < limiter; i++)
                        {
                            cx += (decimal)tempPoints[i].X;
                            cy += (decimal)tempPoints[i].Y;
                        }
                    }
                }
                cx /= limiter;
                cy /= limiter;
            }
            Centroid.Copy((double)cx, (double)cy);
        }

        /// <summary>
        /// Area-weighted polygon centroid using the shoelace terms. Dividing by the unsigned area
        /// makes the sign depend on winding, which is why cx and cy are negated together when the
        /// winding gives a negative shoelace area. Zero area leaves the raw sums.
        /// </summary>
        public void FindCentroid()
        {
            // Example: the square (0, 0), (2, 0), (2, 2), (0, 2), (0, 0) sums cx and cy to 24
            // each, the area is 4, so dividing by 24 gives (1, 1), and the signed area -4 leaves
            // it as is. Listed clockwise, the sums are -24, the signed area is +4, and the
            // negation brings the result back to (1, 1).
            int limit = Count - 1;
            double cx = 0, cy = 0, temp;
            if (Points != null)
            {
                for (int i = 0; i < limit; i++)
                {
                    temp = Points[i].X * Points[i + 1].Y - Points[i + 1].X * Points[i].Y;
                    cx += (Points[i].X + Points[i + 1].X) * temp;
                    cy += (Points[i].Y + Points[i + 1].Y) * temp;
                }
            }
            else
            {
                if (tempPoints != null)
                {
                    for (int i = 0; i < limit; i++)
                    {
                        temp = tempPoints[i].X * tempPoints[i + 1].Y - tempPoints[i + 1].X * tempPoints[i].Y;
                        cx += (tempPoints[i].X + tempPoints[i + 1].X) * temp;
                        cy += (tempPoints[i].Y + tempPoints[i + 1].Y) * temp;
                    }
                }
            }
            double area = PolygonArea();
            if (!SurveyMaths.iszero(area))
            {
                cx /= (6 * area);
                cy /= (6 * area);
            }

            if (SignedPolygonArea() > 0.0)
            {
                cx = -cx;
                cy = -cy;
            }
            Centroid.Copy(cx, cy);
        }

        public void GetExtents()
        {
        }

        public void Dump()
        {
        }
    }
}
