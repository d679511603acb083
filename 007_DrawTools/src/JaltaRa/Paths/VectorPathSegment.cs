/*
 * Represents one segment of a vector path, either a straight line or a circular arc, and answers
 * geometry questions about it. Type '1' marks a line; any other code is an arc, and '3' and '5'
 * are clockwise. Most queries branch on IsArc. Lines are handled through SurveyMaths.perpoffs and
 * line intersection, while arcs use the centre and radius or an ArcD built by ToArcD. Several
 * methods build on one another: IsIntersecting, GetIntersectionDistance and IsApproaching call
 * GetIntersectionPoint, which uses GetNearestArcLineIntersectionPoint for arcs, as IsPointInArc
 * also does.
 */
using System;
using System.Runtime.InteropServices;

namespace JaltaRa.Paths
{
	[ComVisible(false)]
	public class VectorPathSegment
	{
		/// <summary>
		/// CePointD is set only for arcs. Lines built by the point constructor leave it null, and
		/// the arc constructor leaves FrPointD and ToPointD null.
		/// </summary>
		public PointD FrPointD;
		public PointD ToPointD;
		public PointD CePointD;
		
		/// <summary>
		/// Bearing and Length are computed only by the point constructor; the other constructors
		/// leave them 0.
		/// </summary>
		public double Bearing;
		public double Length;
		public int ID;
		
		//id type
		public char Type = '1';
		//id position in sort order
		public int Pos = -1;
		/// <summary>
		/// Once set, Pos2 is Pos - 1, so the segment is tied to the vertex before its own position;
		/// IsVertexUsed relies on this.
		/// </summary>
		public int Pos2 = -1;
		
		/// <summary>
		/// IDArc is set only by the arc constructor.
		/// </summary>
		public int IDArc = -1;

		// constructors
		public VectorPathSegment()
		{
		}
		
		/// <summary>
		/// data must not be null. Its centre and type code are copied only when it is an arc, so a
		/// line keeps Type '1'.
		/// </summary>
		public VectorPathSegment(int pos, double fre, double frn, double toe, double ton, VectorPathNode data)
		{
			FrPointD = new PointD(fre, frn);
			ToPointD = new PointD(toe, ton);
			
			if (data.IsArc)
			{
				CePointD = new PointD(data.CenterPointD);
				Type = data.Type;
			}
			
			Pos = pos;
			Pos2 = pos - 1;
			
			// Both calls take the to point first and the from point second.
			Bearing = SurveyMaths.bearing(toe, ton, fre, frn );
            Length = SurveyMaths.distance(toe, ton, fre, frn );
		}
		
		/// <summary>
		/// Sets only the type, centre and arc id. The from and to points stay null, so GetRadius
		/// returns 0 until they are assigned.
		/// </summary>
		public VectorPathSegment(char typeCode, PointD centre, bool midPoint, int arcID)
		{
			Type = typeCode;
			CePointD = centre;
			IDArc = arcID;
		}


		// return a printablestring
		
		public override string ToString()
		{
			// Lines print "Line", and arcs print "Arc:" followed by the type code. The radius
			// shown is 0 for lines.
			return (ID.ToString() + " " + Pos.ToString() + " " +
			        "Type: " + (this.IsLine ? "Line" : "Arc:" + ((char)Type).ToString()) + " " +
			        FrPointD.ToString() + " - " + ToPointD.ToString() + " "
			        + Bearing.ToString("0.0") + " " + Length.ToString("0.00")
			       + " " + this.GetRadius().ToString("0.00")
			       );
		}

        /// <summary>
        /// Returns null for lines. For the clockwise codes ('3' and '5'), the to and from points
        /// are swapped before the ArcD is built; other arc codes pass them in stored order.
        /// </summary>
        public JaltaRa.ArcD ToArcD()
        {
            if (IsArc)
            {
                if (!IsCW)
                    return new JaltaRa.ArcD(this.FrPointD, this.ToPointD, this.CePointD);

                return new JaltaRa.ArcD(this.ToPointD, this.FrPointD, this.CePointD);
            }

            return null;
        }
		
		// properties
		

		public bool IsLine
		{
			get { return (Type == '1'); }
		}
		
		public bool IsArc
		{
			get { return (Type != '1'); }
		}
		
		public bool IsCW
		{
			get { return (Type == '3' || Type == '5'); }
		}
		
		// methods
		
		public void Reverse()
		{
			// Only the direction code changes ('2' with '3', and '4' with '5'); FrPointD and
			// ToPointD are not swapped. Lines and any other arc codes stay as they are.
			if (IsArc)
			{
				Type = (Type == '3') ? '2' : (Type == '2') ? '3' : (Type == '5') ? '4' : (Type == '4') ? '5' : Type;
			}
		}

        public bool IsSameBearing(double brg, double extra)
		{
            return JaltaRa.SurveyMaths.issamebearingbothdirections(brg, this.Bearing, extra);
		}

        /// <summary>
        /// A vertex counts as used if it is Pos2, Pos or Pos + 1. For example, with Pos 4 (Pos2 3),
        /// vertices 3, 4 and 5 return true, while 2 and 6 return false.
        /// </summary>
        public bool IsVertexUsed(int vert)
        {
            if (Pos == vert || Pos2 == vert) { return true; }
            if (Pos2 + 1 == vert || Pos + 1 == vert) { return true; }

            return false;
        }




        /// <summary>
        /// GetRadius
        /// </summary>
        public double GetRadius()
        {
            // The radius is the distance from the start point to the centre. Lines, or a missing
            // centre or start point, give 0.
            if (IsArc && CePointD != null && FrPointD != null)
            {
                // get the arc radius
                return JaltaRa.SurveyMaths.distance(this.FrPointD, this.CePointD);
            }

            return 0;
        }

        /// <summary>
        /// GetOffsetDistance
        /// </summary>
        public double GetOffsetDistance(PointD fromOrTo)
        {
            // For arcs the result is signed: the distance to the centre minus the radius. With
            // radius 10, a point 12 from the centre gives 2, and a point 7 away gives -3. Lines,
            // and arcs with no centre, use the perpendicular offset instead.
            if (IsArc && CePointD != null)
            {
                return JaltaRa.SurveyMaths.distance(fromOrTo, CePointD) - this.GetRadius();
            }

            return GetLineOnlyOffsetDistance(fromOrTo);
        }

        /// <summary>
        /// GetLineOnlyOffsetDistance
        /// </summary>
        public double GetLineOnlyOffsetDistance(PointD fromOrTo)
        {
            // Only the value perpoffs returns is used; the three ref values are discarded.
            double d = 0.0;
            double ex = 0.0;
            double ny = 0.0;
            return JaltaRa.SurveyMaths.perpoffs(fromOrTo, this.FrPointD, this.ToPointD, ref d, ref ex, ref ny);
        }

        /// <summary>
        /// IsPerpendicular
        /// </summary>
        public bool IsPerpendicularTo(PointD fromOrTo, ref double distOutsideEnds)
        {
            // Returns true when the along-line distance from perpoffs lies within 0.005 of the
            // span from 0 to lineLength. Otherwise distOutsideEnds is set to how far past the
            // nearer end it falls. For example, with length 10, a distance of 12 gives 2 and -3
            // gives 3.
            double distance = 0.0;
            double lineLength = 0.0;
            double bearing = 0.0;
            JaltaRa.SurveyMaths.perpoffs(fromOrTo, this.FrPointD, this.ToPointD, ref distance, ref lineLength, ref bearing);

            bool isp = ((distance > -0.005) && (distance < (lineLength + 0.005)));

            if (isp)
            {
                distOutsideEnds = 0.0;
                return isp;
            }

            if (distance < 0)
                distOutsideEnds = System.Math.Abs(distance);
            else
                distOutsideEnds = System.Math.Abs(distance - lineLength);

            return isp;
        }

        /// <summary>
        /// Builds two candidate points, one measured from each end, and returns the one nearer
        /// refPoint, so refPoint decides which end the distance is counted from. On a tie, the
        /// second candidate wins.
        /// </summary>
        public PointD GetTraversePointFromStart(float distance, PointD refPoint)
        {
            PointD[] points = new PointD[2];

            if (IsArc && CePointD != null)
            {
                JaltaRa.ArcD arc = ToArcD();
                points[0] = arc.GetSegmentPoint(distance, false);
                points[1] = arc.GetSegmentPoint(distance, true);

                return (refPoint.Length(points[0]) < refPoint.Length(points[1]) ? points[0] : points[1]);
            }

            // For lines, the from-end candidate moves distance along this bearing, and the to-end
            // candidate moves the same distance back along it.
            double bearing = JaltaRa.SurveyMaths.bearing(this.ToPointD, this.FrPointD);

            points[0] = new PointD();
            points[0].Traverse(FrPointD, bearing, distance);
            points[1] = new PointD();
            points[1].Traverse(ToPointD, bearing, -distance);

            return (refPoint.Length(points[0]) < refPoint.Length(points[1]) ? points[0] : points[1]);
        }

        /// <summary>
        /// GetOffsetPoint
        /// </summary>
        public PointD GetOffsetPoint(PointD fromOrTo)
        {
            // For arcs, returns the point one radius from the centre along bearing(fromOrTo,
            // CePointD). For lines, returns the foot of the perpendicular, found by traversing the
            // along-line distance from FrPointD. Neither result is clamped to the segment's ends.
            PointD pt = new PointD();

            if (IsArc && CePointD != null)
            {
                pt.Traverse(CePointD, JaltaRa.SurveyMaths.bearing(fromOrTo, CePointD), GetRadius());
            }
            else
            {
                double distance = 0.0;
                double lineLength = 0.0;
                double bearing = 0.0;
                JaltaRa.SurveyMaths.perpoffs(fromOrTo, this.FrPointD, this.ToPointD, ref distance, ref lineLength, ref bearing);

                pt.Traverse(FrPointD, bearing, distance);
            }

            return pt;
        }


        /// <summary>
        /// GetIntersectPoint - this is an infinite projection
        /// </summary>
        public PointD GetIntersectionPoint(PointD fromOrTo, double brg, ref bool intersect)
        {
            PointD pt = new PointD();

            if (IsArc && CePointD != null)
            {
                // For arcs, a second point one radius along brg defines the line. The circle hit
                // nearest fromOrTo is taken with no grace, and it counts only if bearing(p,
                // fromOrTo) is within 5 of brg.
                pt.Traverse(fromOrTo, brg, GetRadius());

                intersect = false;

                PointD p = GetNearestArcLineIntersectionPoint(new PointD[] { fromOrTo, pt }, 0, fromOrTo);

                if(p != null)
                    if (JaltaRa.SurveyMaths.delta_brg(JaltaRa.SurveyMaths.bearing(p, fromOrTo), brg) < 5)
                    {
                        pt.Copy(p);
                        intersect = true;
                    }
            }
            else
            {
                double ex = 0.0;
                double ny = 0.0;

                // For lines, the ray runs from one copy of fromOrTo to a second copy moved 99999
                // along brg, so fromOrTo itself is not changed; neither the ray nor the segment is
                // extended.
                PointD[] points = new PointD[] { new PointD(fromOrTo), new PointD(fromOrTo), this.FrPointD, this.ToPointD };

                JaltaRa.SurveyMaths.traverse(brg, 99999, points[1]);

                intersect = JaltaRa.SurveyMaths.linesIntersectExtendNeither(points, ref ex, ref ny);

                if (intersect)
                    pt.Copy(ex, ny);
            }

            return pt;
        }

        /// <summary>
        /// Unlike GetRadius(), this returns the distance from the given point to the centre. It
        /// gives 0 for lines or when the centre is missing.
        /// </summary>
        public double GetRadius(PointD fromOrTo)
        {
            if (IsArc && CePointD != null)
            {
                // get the arc radius
                return JaltaRa.SurveyMaths.distance(fromOrTo, CePointD);
            }

            return 0;
        }

        /// <summary>
        /// Takes the line from the centre to refPoint and finds its arc hit nearest refPoint.
        /// Returns true when that hit is closer to refPoint than to the centre. With radius 10,
        /// refPoints 3 or 12 from the centre give hits 7 or 2 away, both under 10, so true; a
        /// refPoint 25 away gives 15, so false. No hit gives false.
        /// </summary>
        public bool IsPointInArc(PointD refPoint, float grace)
        {
            PointD[] lineEnds = new PointD[] { new PointD(CePointD), new PointD(refPoint) };

            PointD intsctPt = GetNearestArcLineIntersectionPoint(lineEnds, grace, refPoint);

            if (intsctPt == null) return false;

            return (intsctPt.Length(refPoint) < intsctPt.Length(CePointD));
           
        }

        /// <summary>
        /// Returns distance to end of Arc or whichever end of the Segment is closest 
        /// </summary>
        public double GetNearestArcLinePointDistance(PointD from)
        {
            if (this.IsArc)
            {
                JaltaRa.ArcD arc = ToArcD();

                return from.Length(arc.NearestPoint(from));
            }

            double f = JaltaRa.SurveyMaths.distance(this.FrPointD, from);
            double t = JaltaRa.SurveyMaths.distance(this.ToPointD, from);

            return (f < t ? f : t);
        }

        /// <summary>
        /// IsIntersecting
        /// </summary>
        public bool IsIntersecting(PointD from, double travelBearing, double grace)
        {
            bool bIntersects = false;

            PointD intPoint = GetIntersectionPoint(from, travelBearing, ref bIntersects);

            if (bIntersects)
            {
                if (IsArc) return true;

                double[] sBearings = new double[] { intPoint.BearingFrom(FrPointD), intPoint.BearingFrom(ToPointD) };

                bool inSegment = (JaltaRa.SurveyMaths.delta_brg(sBearings[0], sBearings[1]) > 5);

                if (JaltaRa.SurveyMaths.iszero(grace)) return inSegment;

                if (grace < -0.001)
                {
                    if (!inSegment) return inSegment;

                    return intPoint.Length(this.FrPointD) > System.Math.Abs(grace) && intPoint.Length(this.ToPointD) > System.Math.Abs(grace);
                }

                if (intPoint.Length(this.FrPointD) < grace || intPoint.Length(this.ToPointD) < grace) return true;
            }
            return false;
        }

        /// <summary>
        /// Returns existingDistance unchanged on a miss, so a caller can pass a running value
        /// through several segments.
        /// </summary>
        public double GetIntersectionDistance(PointD from, double travelBearing, double existingDistance)
        {
            bool bIntersects = false;

            PointD intPoint = GetIntersectionPoint(from, travelBearing, ref bIntersects);

            if (bIntersects)
            {
                return from.Length(intPoint);
            }

            return existingDistance;

        }

        /// <summary>
        /// IsApproaching
        /// </summary>
        public bool IsApproaching(PointD from, double travelBearing)
        {
            if (JaltaRa.SurveyMaths.delta_brg(JaltaRa.SurveyMaths.bearing(this.GetOffsetPoint(from), from), travelBearing) < 60)
            {
                return true;
            }

            bool bIntersects = false;

            PointD intPoint = GetIntersectionPoint(from, travelBearing, ref bIntersects);

            if (bIntersects)
            {
                if (JaltaRa.SurveyMaths.delta_brg(JaltaRa.SurveyMaths.bearing(intPoint, from), travelBearing) < 60)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// For arcs, returns the arc point nearest lineEnd; for lines, returns null.
        /// </summary>
        public PointD GetNearestArcLinePoint(PointD lineEnd, PointD refPoint)
        {
            if (IsArc)
            {
                JaltaRa.ArcD arc = this.ToArcD();

                return arc.NearestPoint(lineEnd);
            }

            return null;
        }

        /// <summary>
        /// Lines always give false; arcs defer to ArcD.IsIncludedAngle.
        /// </summary>
        public bool IsIncludedAngle(PointD point)
        {
            if (this.IsArc)
            {
                JaltaRa.ArcD arc = this.ToArcD();

                return arc.IsIncludedAngle(point);
            }

            return false;
        }

       
        /// <summary>
        /// For an arc, finds the point of the line lineEnds[0]–lineEnds[1] that comes nearest the
        /// arc. It tries the line ends, the foot of the perpendicular from the centre, and the
        /// line's crossings with the radii through FrPointD and ToPointD. nearestDistance receives
        /// the winning distance. Lines return null. Unless allowAll is set, a winner that is not on
        /// the arc within grace becomes null.
        /// </summary>
        public PointD GetNearestArcLinePoint(PointD[] lineEnds, float grace, PointD refPoint, ref double nearestDistance, bool allowAll = false)
        {
            PointD nearestPoint = null;

            if (IsArc)
            {
                JaltaRa.ArcD arc = this.ToArcD();
                
                // 99999 stands for "nothing found yet"; if no candidate beats it, nearestDistance
                // is left as passed in.
                double nearest = 99999;

                for (int i = 0; i < lineEnds.Length; i++)
                {
                    // An end within the arc's angle is scored by its signed radial gap (distance
                    // to the centre minus the radius), which is negative inside the circle; for
                    // example, radius 10 and an end 8 from the centre scores -2. Other ends are
                    // scored by the straight distance to the nearest arc point.
                    if (arc.IsIncludedAngle(lineEnds[i]))
                    {
                        double lineendDistance = lineEnds[i].Length(arc.CentrePointD) - arc.ArcRadius;

                        if (lineendDistance < nearest)
                        {
                            nearestDistance = nearest = lineendDistance;
                            nearestPoint = lineEnds[i];
                        }
                    }
                    else
                    {
                        PointD p = arc.NearestPoint(lineEnds[i]);

                        double d = lineEnds[i].Length(p);

                        if (d < nearest)
                        {
                            nearestDistance = nearest = d;
                            nearestPoint = lineEnds[i];
                        }
                    }
                }

                // intersecting point on line
                double dirn = 0;
                double dist = 0;
                double intsctD = 0;

                // The perpendicular offset of the centre from the line, minus the radius, is the
                // gap between line and circle; it goes negative when the line cuts the circle.
                double dist1 = System.Math.Abs(JaltaRa.SurveyMaths.perpoffs(arc.CentrePointD, lineEnds[0], lineEnds[1], ref dirn, ref dist, ref intsctD));
                dist1 -= arc.ArcRadius;

                bool gotIt = true;

                // The foot counts only if it falls between the line ends, beats the best end score
                // and lies inside the arc's angle. Once taken, the radius crossings below are
                // skipped.
                if ((dirn > -0.001) && dirn < dist)
                {
                    if (dist1 < nearest)
                    {
                        PointD p = new PointD(lineEnds[0]);
                        p.Traverse(intsctD, dirn);

                        if (arc.IsIncludedAngle(p))
                        {
                            nearestDistance = dist1;

                            nearestPoint = p;

                            gotIt = false;
                        }
                    }
                }

                if (gotIt) // not perpendicular Check intersections on Arc CW and CCW end points
                {
                    double ex = 0.0, ny = 0.0, wx = 0.0, sy = 0.0;

                    // The crossing with the radius through FrPointD is scored by its gap to the
                    // circle, against the best line-end score.
                    if (JaltaRa.SurveyMaths.linesIntersect(new PointD[] { CePointD, FrPointD, lineEnds[0], lineEnds[1] }, ref ex, ref ny, true, true, false))
                    {
                        dist1 = arc.CentrePointD.Length(ex, ny);
                        dist1 -= arc.ArcRadius;

                        if (dist1 < nearest)
                        {
                            nearestDistance = dist1;

                            nearestPoint = new PointD(ex, ny);
                        }
                    }

                    if (JaltaRa.SurveyMaths.linesIntersect(new PointD[] { CePointD, ToPointD, lineEnds[0], lineEnds[1] }, ref wx, ref sy, true, true, false))
                    {
                        dist1 = arc.CentrePointD.Length(wx, sy);
                            dist1 -= arc.ArcRadius;

                        if (dist1 < nearest)
                        {
                            nearestDistance = dist1;

                            nearestPoint = new PointD(wx, sy);
                        }
                    }
                }
                // allowAll skips the on-arc check, so the nearest candidate is returned even when
                // it lies off the arc.
                if (!allowAll && nearestPoint != null && !arc.IsPointOnArc(nearestPoint, grace))
                    nearestPoint = null;

                
            }

            return nearestPoint;
        }

        /// <summary>
        /// GetNearestArcLineIntersectionPoint - Arc and Line extended
        /// </summary>
        public PointD GetNearestArcLineIntersectionPoint(PointD[] lineEnds, float grace, PointD refPoint)
        {
            PointD nearestPoint = null;

            if (IsArc)
            {
                JaltaRa.ArcD arc = this.ToArcD();

                double nearestDistance = 99999;
                
                PointD[] results = JaltaRa.SurveyMaths.arc_line_intersection_points_to_array(lineEnds[0], lineEnds[1], this.CePointD, arc.ArcRadius, 0.001);
                
                if (results != null)
                {
                    for (int i = 0; i < results.Length; i++)
                    {
                        if (results[i] != null && (arc.IsPointOnArc(results[i], grace) || arc.IsPointOnArc(results[i])))
                        {
                            double dist = refPoint.Length(results[i]);

                            if (dist < nearestDistance)
                            {
                               
                                if (nearestPoint == null) nearestPoint = new PointD(results[i]);

                                else nearestPoint.Copy(results[i]);

                                nearestDistance = dist;
                            }
                        }
                    }
                }
            }

            return nearestPoint;
        }
	}
}
