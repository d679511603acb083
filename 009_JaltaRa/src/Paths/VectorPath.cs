using System;
using System.Collections.Generic;
using System.Linq;

namespace JaltaRa.Paths
{
    /// <summary>
    /// Holds segments keyed by Pos in ascending order. The list exists only after Clear or Load has
    /// run, so a path made with the parameterless constructor needs Clear before GetVertexSegments.
    /// </summary>
    public class VectorPath
    {
        public int UID = -1;
        public int ParentID = -1;
        public bool Closed = false;
        public int LastPos = -1;
        private SortedList<int, VectorPathSegment> Segments = null;

        public bool PriorArc { get { return false; } }
        public int Count
        {
            get
            {
                // Count is 0 while no list exists.
                if (Segments != null && Segments.Keys.Count > 0)
                    return Segments.Keys.Count;
                return 0;
            }
        }

        public VectorPath() { }
        public VectorPath(VectorPathBase path)
        {
            this.UID = path.UID;
            this.Closed = path.IsClosed;
            // UID and Closed come from the source path. Load then rebuilds the list and LastPos.
            this.Load(path);
        }

        /// <summary>
        /// Creates the list when none exists, so Clear also serves as the initializer.
        /// </summary>
        public void Clear()
        {
            if (Segments != null)
                Segments.Clear();
            else
                Segments = new SortedList<int, VectorPathSegment>();
        }

        private void Load(VectorPathBase path)
        {
            VectorPathSegment[] segs = path.GetVectorPathSegments();
            Clear();

            // LastPos ends as the highest Pos seen, not the segment count, and stays -1 for an
            // empty path.
            LastPos = -1;
            foreach (var seg in segs)
            {
                if (seg.Pos > LastPos) LastPos = seg.Pos; //defines the number of last segment
                // For a duplicate Pos, the first segment loaded is kept.
                if (!Segments.ContainsKey(seg.Pos))
                    Segments.Add(seg.Pos, seg);
            }
        }

        /// <summary>
        /// The result runs parallel to indexs, with null where no segment has that Pos. On a closed
        /// path, index 0 maps to LastPos; for example, segments 1 to 5 give segment 5 for index 0.
        /// </summary>
        public VectorPathSegment[] GetVertexSegments(int[] indexs)
        {
            VectorPathSegment[] segs = new VectorPathSegment[indexs.Length];
            int s = 0;

            foreach (int i in indexs)
            {
                int j = i;
                if (j == 0 && Closed)
                    j = LastPos;
                if (Segments.ContainsKey(j))
                    segs[s] = Segments[j];
                s++;
            }
            return segs;

        }
    }

    /// <summary>
    /// Type codes are '1' for a line and any other character for an arc. '3' and '5' count as
    /// clockwise.
    /// </summary>
    public class VectorPathSegmentAttribute
    {
        public char Type = '1';
        public int VertexIndex = -1;
        public bool ReverseSegment = false;
        public bool AllowMidPoints = true;

        public VectorPathSegmentAttribute() { }
        public VectorPathSegmentAttribute(char typeCode)
        {
            Type = typeCode;
        }

        public override string ToString()
        {
            return VertexIndex.ToString() + " Type: " + (IsLine ? "Line" : "Arc") + " " + Type.ToString() + " REV: " + ReverseSegment.ToString();
        }

        /// <summary>
        /// Is the index zero
        /// </summary>
        public bool IsStart { 
            get { return VertexIndex == 0; }
        }

        /// <summary>
        /// Is the type 1
        /// </summary>
        public bool IsLine { 
            get { return Type == '1'; }
        }

        /// <summary>
        /// Is the type other than 1
        /// </summary>
        public bool IsArc
        {
            get { return Type != '1'; }

        }

        /// <summary>
        /// Is the type clockwise
        /// </summary>
        public bool IsCW
        {
            get { return Type == '3' || Type == '5'; }

        }
        /// <summary>
        /// Sets the inital segment attributes
        /// </summary>
        /// <param name="allowMidPoints">allow mid points</param>
        /// <param name="type">type of segment</param>
        public void Start(bool allowMidPoints, char type)
        {
            // Sets VertexIndex to 0 so IsStart becomes true.
            VertexIndex = 0;
            Type = type;
            ReverseSegment = false;
            AllowMidPoints = allowMidPoints;
        }

        /// <summary>
        /// Sets the next segment attributes
        /// </summary>
        /// <param name="reverse">reverse the direction</param>
        /// <param name="type">type of segment</param>
        public void SetNextSegment(bool reverse, char type)
        {
            // The type is stored first and then flipped when reverse is set, so the passed type is
            // kept reversed.
            Type = type;
            ReverseSegment = reverse;
            if (ReverseSegment)
                Reverse();
        }

        /// <summary>
        /// Changes 2 to 3 , 3 to 2, 4 to 5, 5 to 4
        /// </summary>
        public void Reverse()
        {
            if (IsArc)
                Type = (Type == '3') ? '2' : (Type == '2') ? '3' : (Type == '5') ? '4' : (Type == '4') ? '5' : Type;
        }
    }

    /// <summary>
    /// Pos is this segment's index and Pos2 the one before it. Type uses the same codes as
    /// VectorPathSegmentAttribute.
    /// </summary>
    public class VectorPathSegment
    {
        public int Pos = -1;
        public int Pos2 = -1;
        public int IDArc = -1;
        public char Type = '1';
        public PointD FrPointD;
        public PointD ToPointD;
        public PointD CePointD; // centre point used for drawing arcs
        public double Bearing;
        public double Length;
        public int ID;

        public VectorPathSegment() { }

        /// <summary>
        /// Segment between the from and to points
        /// </summary>
        /// <param name="pos">zero based index</param>
        /// <param name="fre">from Easting</param>
        /// <param name="frn">from Northing</param>
        /// <param name="toe">to Easting</param>
        /// <param name="ton">to Northing</param>
        /// <param name="data">node data, arc type and centre are copied</param>
        public VectorPathSegment(int pos, double fre, double frn, double toe, double ton, VectorPathNode data)
        {
            FrPointD = new PointD(fre, frn);
            ToPointD = new PointD(toe, ton);
            // Line segments keep Type '1' and no centre. Only arcs take the node's centre and
            // type.
            if (data.IsArc)
            {
                CePointD = new PointD(data.CenterPointD);
                Type = data.Type;
            }
            
            Pos = pos;
            Pos2 = pos-1;

            // The to-point is passed before the from-point. GetTraversePointFromStart uses the
            // same order, bearing(ToPointD, FrPointD), and traverses from FrPointD with the
            // result.
            Bearing = SurveyMaths.bearing(toe, ton, fre, frn);
            Length = SurveyMaths.distance(toe, ton, fre, frn);
        }
        /// <summary>
        /// arc segment
        /// </summary>
        /// <param name="typeCode">type of segment</param>
        /// <param name="centre">centre point</param>
        public VectorPathSegment(char typeCode, PointD centre, bool midPoint, int arcID)
        {
            Type = typeCode;
            CePointD = centre;
            IDArc = arcID;
        }

        public override string ToString()
        {
            return ID.ToString() + " " + Pos.ToString() + " Type: " + ((IsLine) ? "Line" : "Arc:" + Type.ToString())
                + " " + FrPointD.ToString() + " - " + ToPointD.ToString() +
                " " + Bearing.ToString("0.0") + " " + Length.ToString("0.00") + " " + GetRadius().ToString("0.00");
        }

        public ArcD ToArcD()
        {
            if (IsArc)
            {
                // Clockwise arcs hand the ends to ArcD in the opposite order. Lines return null,
                // so callers test IsArc first.
                if (IsCW)
                    return new ArcD(ToPointD, FrPointD, CePointD);
                else
                    return new ArcD(FrPointD, ToPointD, CePointD);
            }
            return null;
        }

        /// <summary>
        /// Is the segment a line
        /// </summary>
        public bool IsLine
        {
            get { return Type == '1'; }
        }

        /// <summary>
        /// Is the segment an arc 
        /// </summary>
        public bool IsArc
        {
            get { return Type != '1'; }
        }

        /// <summary>
        /// Is the segment a clockwise arc
        /// </summary>
        public bool IsCW
        {
            get { return Type == '3' || Type == '5'; }
        }

        /// <summary>
        /// Changes the segment type from clockwise to counter clockwise and vice versa
        /// </summary>
        public void Reverse()
        {
            if (IsArc)
                Type = (Type == '3') ? '2' : (Type == '2') ? '3' : (Type == '5') ? '4' : (Type == '4') ? '5' : Type;
        }

        /// <summary>
        /// Test if the bearings are the same within the grace range.
        /// </summary>
        /// <param name="brg"></param>
        /// <param name="extra"></param>
        public bool IsSameBearing(double brg, double extra)
        {
            return SurveyMaths.issamebearingbothdirections(brg, Bearing, extra);
        }

        /// <summary>
        /// Test if the given index is either the priorIndex or the pos
        /// </summary>
        /// <param name="vert"></param>
        public bool IsVertexUsed(int vert)
        {
            // Because the first constructor sets Pos2 = Pos - 1, this is true for Pos - 1, Pos and
            // Pos + 1. For example, Pos 4 matches 3, 4 and 5.
            if (Pos == vert || Pos2 == vert)
                return true;

            if (Pos2 + 1 == vert || Pos + 1 == vert)
                return true;

            return false;
        }

        /// <summary>
        /// Returns the distance between CenterPointD and FromPointD
        /// </summary>
        /// <returns>The radius, 0 if not an arc</returns>
        public double GetRadius()
        {
            if (IsArc && CePointD != null && FrPointD != null)
            {
                return SurveyMaths.distance(FrPointD, CePointD);
            }
            return 0;
        }

        /// <summary>
        /// Return the distance from the point to the arc or 
        /// if not an arc the shortest distance from the point to the line.
        /// </summary>
        /// <param name="fromOrTo">The point</param>
        public double GetOffsetDistance(PointD fromOrTo)
        {
            // The arc result is signed and measured against the whole circle. With radius 10, a
            // point 12 from the centre gives 2 and a point 7 from it gives -3.
            if (IsArc && CePointD != null)
                return (SurveyMaths.distance(fromOrTo, CePointD) - GetRadius());
            else
                return GetLineOnlyOffsetDistance(fromOrTo);
        }

        public double GetLineOnlyOffsetDistance(PointD fromOrTo)
        {
            double os = 0, distAB = 0, brgAB = 0;
            return SurveyMaths.perpoffs(fromOrTo, FrPointD, ToPointD, ref os, ref distAB, ref brgAB);
        }
        /// <summary>
        /// Test if given point is perpendicular to the line defined by the segment if not then
        /// how far outside the line is the point
        /// </summary>
        /// <param name="fromOrTo">The point</param>
        /// <param name="distOutsideEnds">0 or the distance outside the bounds of the line</param>
        /// <returns>true or false</returns>
        public bool IsPerpendicularTo(PointD fromOrTo, ref double distOutsideEnds)
        {
            double os = 0, distAB = 0, brgAB = 0;
            SurveyMaths.perpoffs(fromOrTo, FrPointD, ToPointD, ref os, ref distAB, ref brgAB);

            // os is compared with the line length distAB, allowing 5 mm at each end. For a 20 m
            // line, os = 20.004 is accepted, while os = 20.3 gives 0.3 outside and os = -1 gives
            // 1.
            bool output = os > -0.005 && os < distAB + 0.005;

            if (output)
            {
                distOutsideEnds = 0;
                return output;
            }
            
            if (os < 0)
                distOutsideEnds = Math.Abs(os);
            else
                distOutsideEnds = Math.Abs(os - distAB);

            return output;
        }

        /// <summary>
        /// Given a point (ofset the same as related segment) calulate the returned points on the path for a given distance
        /// </summary>
        /// <param name="distance">In metres</param>
        /// <param name="refPoint">The reference point.</param>
        /// <returns>The point on the curve or line</returns>
        public PointD GetTraversePointFromStart(float distance, PointD refPoint)
        {
            PointD[] pt = new PointD[2];

            double t;
            if (this.IsArc && this.CePointD != null)
            {
                ArcD arc = this.ToArcD();
                pt[0] = arc.GetSegmentPoint(distance, false);
                pt[1] = arc.GetSegmentPoint(distance, true);
            }
            else
            {
                t = SurveyMaths.bearing(ToPointD, FrPointD);
                pt[0] = new PointD();
                pt[0].Traverse(FrPointD, t, distance);
                pt[1] = new PointD();
                pt[1].Traverse(ToPointD, t, (-distance));
            }
            
            // Picks whichever candidate is nearer refPoint, measured either from the start or back
            // from the end. On a tie, pt[1] is returned.
            if (refPoint.Length(pt[0]) < refPoint.Length(pt[1]))
                return pt[0];
            
            return pt[1];
        }

        /// <summary>
        /// Get the closest point on the segment which is perpendicular to given point using shortest distance.
        /// </summary>
        /// <param name="fromOrTo">The point</param>
        /// <returns>The closest point</returns>
        public PointD GetOffsetPoint(PointD fromOrTo)
        {
            PointD pt = new PointD();
            if (IsArc && CePointD != null)
            {
                // Projects radially onto the full circle, so the point may lie outside the arc's
                // swept angle.
                double brg = SurveyMaths.bearing(fromOrTo, CePointD);
                pt.Traverse(CePointD, brg, GetRadius());
            }
            else
            {
                double os, distAB, brgAB;
                os = distAB = brgAB = 0;
                SurveyMaths.perpoffs(fromOrTo, FrPointD, ToPointD, ref os, ref distAB, ref brgAB);
                // For a line, a point beyond either end gives a point on the extension, not an end
                // point.
                pt.Traverse(FrPointD, brgAB, os);
            }
            return pt;
        }
        public PointD GetIntersectionPoint(PointD fromOrTo, double brg, ref bool intersect)
        {
            PointD pt = new PointD();
            if (IsArc && CePointD != null)
            {
                // The probe is one radius long. An arc crossing counts only when it lies within 5
                // degrees of brg from fromOrTo. Otherwise intersect stays false and pt is the
                // probe end.
                pt.Traverse(fromOrTo, brg, GetRadius());
                intersect = false; //this is a fudge
                PointD p= GetNearestArcLineIntersectionPoint(new PointD[] { fromOrTo, pt }, 0, fromOrTo);
                // check for closer intersection
                if (p != null && SurveyMaths.delta_brg(SurveyMaths.bearing(p, fromOrTo), brg) < 5)
                {
                    pt.Copy(p);
                    intersect = true;
                }
                
            }
            else
            {
                double x, y;
                x = y = 0;
                PointD[] l = new PointD[] { new PointD(fromOrTo), new PointD(fromOrTo), FrPointD, ToPointD };
                // The 99999-unit probe makes the bounded intersection test behave like a ray.
                // Segments farther away than that are not found.
                SurveyMaths.traverse(brg, 99999, l[1]);
                intersect = SurveyMaths.linesIntersectExtendNeither(l, ref x, ref y);
                if (intersect)
                    pt.Copy(x, y);
            }
            return pt;
        }
        /// <summary>
        /// Returns the distance from the centre to the given point, not the arc's own radius.
        /// </summary>
        public double GetRadius(PointD fromOrTo)
        {
            if (IsArc && CePointD != null)
            {
                return SurveyMaths.distance(fromOrTo, CePointD);
            }
            return 0;
        }

        public bool IsPointInArc(PointD refPoint, float grace)
        {
            PointD[] pt = new PointD[] { new PointD(this.CePointD), new PointD(refPoint) };
            PointD pi = GetNearestArcLineIntersectionPoint(pt, grace, refPoint);
            if (pi == null)
                return false;
            // The result is false when the radial line through refPoint meets no point on the arc
            // within grace. Otherwise it is true when refPoint lies less than one radius from that
            // crossing.
            return (pi.Length(refPoint) < pi.Length(this.CePointD));
        }

        public double GetNearestArcLinePointDistance(PointD from)
        {
            if (IsArc)
            {
                ArcD arc = ToArcD();
                return from.Length(arc.NearestPoint(from));
            }
            
            // For a line, this is the distance to the nearer end point, not to the perpendicular
            // foot.
            double toFr = SurveyMaths.distance(FrPointD, from);
            double toTo = SurveyMaths.distance(ToPointD, from);

            if (toFr < toTo) return toFr;

            return toTo;
        }
        public bool IsIntersecting(PointD from, double travelBearing, double grace)
        {
            bool intersect = false;
            PointD intPt = GetIntersectionPoint(from, travelBearing, ref intersect);
            if (intersect)
            { // do a check
                // For an arc, any reported intersection counts regardless of grace.
                if (this.IsArc) return true;

                double[] brg = new double[] { intPt.BearingFrom(FrPointD), intPt.BearingFrom(ToPointD) };
                // This is true when the bearings to intPt from the two ends differ by more than 5
                // degrees.
                bool differentLines = SurveyMaths.delta_brg(brg[0], brg[1]) > 5;
                // With a zero grace, only the bearing test decides. A negative grace also needs
                // intPt more than |grace| from both ends; for example, with -0.5 an end 0.3 away
                // gives false. A positive grace is true only within grace of an end.
                if (SurveyMaths.iszero(grace))
                    return (differentLines);
                else if (grace < -0.001)
                {
                    if (!differentLines) return false;

                    return (intPt.Length(FrPointD) > Math.Abs(grace) && intPt.Length(ToPointD) > Math.Abs(grace));
                }
                else if (intPt.Length(FrPointD) < grace || intPt.Length(ToPointD) < grace)
                {
                    return true;
                }
                
            }
            return false;
        }

        public double GetIntersectionDistance(PointD from, double travelBearing, double existingDistance)
        {
            bool intersect = false;
            PointD intPt = GetIntersectionPoint(from, travelBearing, ref intersect);
        
            // The result may be larger than existingDistance. The passed value comes back only
            // when there is no intersection.
            if (intersect)
            {
                return from.Length(intPt);
            }
            return existingDistance;
        }


        /// <summary>
        /// Tests if the point is moving towards the segment within delta 60 degrees.
        /// </summary>
        /// <param name="from">The point</param>
        /// <param name="travelBearing">The bearing towards travel</param>
        /// <returns>True if approaching the segment</returns>
        public bool IsApproaching(PointD from, double travelBearing)
        {
            // bearing(target, origin) gives the heading from origin, as used elsewhere in this
            // class. Either the nearest point or a forward intersection within 60 degrees of
            // travel counts as approaching.
            if (SurveyMaths.delta_brg(SurveyMaths.bearing(this.GetOffsetPoint(from), from), travelBearing) < 60)
            {
                return true;
            }
            else
            {
                bool intersect = false;
                PointD pt = GetIntersectionPoint(from, travelBearing, ref intersect);
                if (intersect && SurveyMaths.delta_brg(SurveyMaths.bearing(pt, from), travelBearing) < 60)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the nearest point on the arc to the line end, or null if the segment is a line.
        /// </summary>
        /// <param name="lineEnd">The line end.</param>
        /// <param name="refPoint">The reference point.</param>
        public PointD GetNearestArcLinePoint(PointD lineEnd, PointD refPoint)
        {
            if (IsArc)
            {
                ArcD arc = ToArcD();
                return arc.NearestPoint(lineEnd);
            }
            return null;
        }

        public bool IsIncludedAngle(PointD point)
        {
            return (IsArc && ToArcD().IsIncludedAngle(point));
        }

        /// <summary>
        /// Projects the two choords of the lineEnds to the arc or line
        /// and gets the intersections and then returns the nearest to the ref point
        /// </summary>
        /// <param name="lineEnds">The line ends.</param>
        /// <param name="grace">The grace.</param>
        /// <param name="refPoint">The reference point.</param>
        /// <param name="nearestDistance">The nearest distance.</param>
        public PointD GetNearestArcLinePoint(PointD[] lineEnds, float grace, PointD refPoint, ref double nearestDistance, bool allowAll = false)
        {
            // Returns null for lines. lineEnds needs at least two points, and nearestDistance is
            // written only when a candidate improves.
            PointD pt = null;
            if (IsArc)
            {

                ArcD arc = ToArcD();
                
                double closest = 99999;
                for (int i = 0; i < lineEnds.Length; i++)
                {
                    if (arc.IsIncludedAngle(lineEnds[i]))
                    {
                        // Inside the swept angle the distance is radial and signed, so an end
                        // inside the circle gives a negative value.
                        double dist = lineEnds[i].Length(arc.CentrePointD) - arc.ArcRadius;
                        if (dist < closest)
                        {
                            nearestDistance = closest = dist;
                            pt = lineEnds[i];
                        }
                    }
                    else
                    {
                        PointD p2 = arc.NearestPoint(lineEnds[i]);


                        double d2 = lineEnds[i].Length(p2);
                        if (d2 < closest)
                        {
                            nearestDistance = closest = d2;
                            pt = lineEnds[i];
                        }
                    }
                }
                double os, b2p, br2p;
                os = b2p = br2p = 0;

                // The distance from the centre to the chord line, less the radius, is negative
                // when the line passes inside the circle.
                double d1 = Math.Abs(SurveyMaths.perpoffs(arc.CentrePointD, lineEnds[0], lineEnds[1], ref os, ref b2p, ref br2p));
                d1 -= arc.ArcRadius;
                bool use_intersects = true;
                // The perpendicular foot is used only when it falls between the ends, beats the
                // best so far and lies within the swept angle. When used, the end-radius
                // intersections are skipped.
                if (os > -0.001 && os < b2p && d1 < closest)
                {
                    PointD p = new PointD(lineEnds[0]);
                    p.Traverse(br2p, os);
                    if (arc.IsIncludedAngle(p))
                    {                        
                        nearestDistance = d1;
                        pt = p;
                        use_intersects = false;
                    }
                }

                if (use_intersects)
                {
                    double x1, y1, x2, y2;
                    x1 = y1 = x2 = y2 = 0;
                    // Otherwise the chord is tested against the radius lines from the centre to
                    // each end of the arc.
                    if (SurveyMaths.linesIntersect(new PointD[] { this.CePointD, this.FrPointD, lineEnds[0], lineEnds[1] }, ref x1, ref y1, true, true, false))
                    {
                        d1 = arc.CentrePointD.Length(x1, y1);
                        d1 -= arc.ArcRadius;
                        if (d1 < closest)
                        {
                            nearestDistance = d1;
                            pt = new PointD(x1, y1);
                        }
                    }

                    if (SurveyMaths.linesIntersect(new PointD[] { this.CePointD, this.ToPointD, lineEnds[0], lineEnds[1] }, ref x2, ref y2, true, true, false))
                    {
                        d1 = arc.CentrePointD.Length(x2, y2);
                        d1 -= arc.ArcRadius;
                        if (d1 < closest)
                        {
                            nearestDistance = d1;
                            pt = new PointD(x2, y2);
                        }
                    }
                }

                // Unless allowAll is set, the chosen point must lie on the arc within grace, or
                // the result is null.
                if (!allowAll && pt != null && !arc.IsPointOnArc(pt, grace)) 
                    pt = null;
            }
            return pt;
        }

        /// <summary>
        /// Gets the nearest arc line intersection point.
        /// </summary>
        /// <param name="lineEnds">The line ends.</param>
        /// <param name="grace">The grace.</param>
        /// <param name="refPoint">The reference point.</param>
        public PointD GetNearestArcLineIntersectionPoint(PointD[] lineEnds, float grace, PointD refPoint)
        {
            PointD pt = null;
            if (IsArc)  // this is so we can ignore lines
            {
                ArcD arc = ToArcD();
                double distance = 99999;
            	// Of the circle crossings found, only those on the arc, exactly or within grace,
            	// are kept. The one nearest refPoint wins.
            	PointD[] pts = SurveyMaths.arc_line_intersection_points_to_array(lineEnds[0], lineEnds[1], CePointD, arc.ArcRadius, 0.001);
                if (pts != null)
                {
                    for (int i = 0; i < pts.Length; i++)
                    {
                        if (pts[i] != null)
                        {
                            if(arc.IsPointOnArc(pts[i], grace)  || arc.IsPointOnArc(pts[i]))
                            {
                                double d = refPoint.Length(pts[i]);
                                if (d < distance)
                                {
                                    if (pt == null)
                                        pt = new PointD(pts[i]);
                                    else
                                        pt.Copy(pts[i]);
                                    distance = d;
                                }
                            }
                        }
                    }
                }

            }
            return pt;
        }
    }
}
