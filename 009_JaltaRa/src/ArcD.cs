using System;

namespace JaltaRa
{
    /// <summary>
    /// A circular arc in world coordinates, running anticlockwise from FromPointD to ToPointD around
    /// CentrePointD (the order VectorPathNode.GetArcD and VectorPathSegment.ToArcD hand in: a
    /// clockwise arc comes with its ends swapped). Equal ends make a full circle. Bearings are
    /// clockwise from grid north, as everywhere in SurveyMaths.
    /// </summary>
    public class ArcD
    {
        public PointD FromPointD;
        public PointD ToPointD;
        public PointD CentrePointD;

        public ArcD(PointD from, PointD to, PointD centre)
        {
            FromPointD = new PointD(from);
            ToPointD = new PointD(to);
            CentrePointD = new PointD(centre);
        }

        /// <summary>
        /// pts holds from, to and centre.
        /// </summary>
        public ArcD(PointD[] pts)
            : this(pts[0], pts[1], pts[2])
        {
        }

        public ArcD(double fe, double fn, double te, double tn, double ce, double cn)
        {
            FromPointD = new PointD(fe, fn);
            ToPointD = new PointD(te, tn);
            CentrePointD = new PointD(ce, cn);
        }

        /// <summary>
        /// coords holds from east, from north, to east, to north, centre east, centre north.
        /// </summary>
        public ArcD(double[] coords)
            : this(coords[0], coords[1], coords[2], coords[3], coords[4], coords[5])
        {
        }

        public PointW CentrePointW
        {
            get { return new PointW(CentrePointD); }
        }

        /// <summary>
        /// Distance from the centre to the from point.
        /// </summary>
        public double ArcRadius
        {
            get { return SurveyMaths.distance(CentrePointD, FromPointD); }
        }

        /// <summary>
        /// Bearing from the centre to the from point.
        /// </summary>
        public double FromPointBearing
        {
            get { return SurveyMaths.bearing(FromPointD, CentrePointD); }
        }

        /// <summary>
        /// Bearing from the centre to the to point.
        /// </summary>
        public double ToPointBearing
        {
            get { return SurveyMaths.bearing(ToPointD, CentrePointD); }
        }

        public bool IsCircle
        {
            get { return FromPointD.IsEqual(ToPointD); }
        }

        public double ChordBearing
        {
            get { return SurveyMaths.bearing(ToPointD, FromPointD); }
        }

        public double ChordLength
        {
            get { return SurveyMaths.distance(FromPointD, ToPointD); }
        }

        /// <summary>
        /// Length along the curve; a full circle gives the circumference.
        /// </summary>
        public double ArcLength
        {
            get { return SurveyMaths.arc_length(ArcRadius, FromPointBearing, ToPointBearing); }
        }

        /// <summary>
        /// The point on the curve halfway between the ends.
        /// </summary>
        public PointD GetMidPoint()
        {
            PointD mid = new PointD(CentrePointD);
            SurveyMaths.traverse(SurveyMaths.degrees(SurveyMaths.arc_mid_bearing(FromPointBearing, ToPointBearing)), ArcRadius, mid);
            return mid;
        }

        /// <summary>
        /// True when the bearing from the centre to point lies within the swept angle (ends
        /// included); a full circle includes every bearing.
        /// </summary>
        public bool IsIncludedAngle(PointD point)
        {
            if (IsCircle)
            {
                return true;
            }
            return SurveyMaths.included_angle(FromPointBearing, ToPointBearing, SurveyMaths.bearing(point, CentrePointD)) == 1;
        }

        /// <summary>
        /// Radial offset of (e, n) from the curve: its distance from the centre less the radius,
        /// positive outside.
        /// </summary>
        public double GetOffsetDistance(double e, double n)
        {
            return SurveyMaths.distance(CentrePointD, e, n) - ArcRadius;
        }

        /// <summary>
        /// Within the swept angle (within set true) the radial offset, positive outside; beyond it
        /// (within false) the distance to the nearer end.
        /// </summary>
        public double GetOffsetDistanceWithin(PointD point, ref bool within)
        {
            within = IsIncludedAngle(point);
            if (within)
            {
                return GetOffsetDistance(point.X, point.Y);
            }
            return point.Length(NearestPoint(point));
        }

        /// <summary>
        /// The nearest point of the arc: the foot on the curve when point is within the swept
        /// angle, else the nearer end.
        /// </summary>
        public PointD NearestPoint(PointD point)
        {
            if (IsIncludedAngle(point))
            {
                PointD foot = new PointD(CentrePointD);
                SurveyMaths.traverse(SurveyMaths.bearing(point, CentrePointD), ArcRadius, foot);
                return foot;
            }
            if (point.Length(FromPointD) <= point.Length(ToPointD))
            {
                return new PointD(FromPointD);
            }
            return new PointD(ToPointD);
        }

        public bool IsPointOnArc(PointD point)
        {
            return SurveyMaths.IsPointOnArc(FromPointD, ToPointD, CentrePointD, point, false);
        }

        /// <summary>
        /// As IsPointOnArc(point), with grace as the radial tolerance.
        /// </summary>
        public bool IsPointOnArc(PointD point, float grace)
        {
            double resX = 0.0;
            double resY = 0.0;
            return SurveyMaths.IsPointOnArc(FromPointD, ToPointD, CentrePointD, point.X, point.Y, grace, ref resX, ref resY);
        }

        /// <summary>
        /// The point distance along the curve from the from point, or back from the to point when
        /// reverse is set.
        /// </summary>
        public PointD GetSegmentPoint(double distance, bool reverse)
        {
            PointD pt = new PointD(CentrePointD);
            SurveyMaths.arcSegmentPoint(distance, ArcRadius, FromPointBearing, ToPointBearing, pt, reverse);
            return pt;
        }

        /// <summary>
        /// pts holds from east, from north, to east, to north of a line segment.
        /// </summary>
        public bool Intersects(double[] pts)
        {
            return Intersects(pts[0], pts[1], pts[2], pts[3]);
        }

        /// <summary>
        /// True when the segment (fe, fn) to (te, tn) crosses or touches the curve within the
        /// swept angle.
        /// </summary>
        public bool Intersects(double fe, double fn, double te, double tn)
        {
            double ax = 0.0, ay = 0.0, bx = 0.0, by = 0.0;
            if (!SurveyMaths.arc_line_intersection_points_internal_to_line(fe, fn, te, tn, CentrePointD.X, CentrePointD.Y, ArcRadius, ref ax, ref ay, ref bx, ref by, 0.001))
            {
                return false;
            }
            // A dropped or unused slot holds DOUBLE_HIGH_VALUE.
            if (!SurveyMaths.isequal(ax, SurveyMaths.DOUBLE_HIGH_VALUE) && IsIncludedAngle(new PointD(ax, ay)))
            {
                return true;
            }
            return !SurveyMaths.isequal(bx, SurveyMaths.DOUBLE_HIGH_VALUE) && IsIncludedAngle(new PointD(bx, by));
        }
    }
}
