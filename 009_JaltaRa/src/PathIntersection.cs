using JaltaRa.Paths;
using System;

namespace JaltaRa
{
    /// <summary>
    /// Class PathIntersection
    /// </summary>
    public class PathIntersection
    {
        private double intBestDistance;

        private PointD intCurrentBestPoint = new PointD();
        private PointD intCurrentPoint = new PointD();

        private PointD[] intPoints;
        private bool positiveOffset = true;

        private double intDistanceFrom;
        private double intSegmentLength;
        private double intBrgLineSegment;
        private float intBestBearing;
        private float overlapPercentage;
        private int intHitsBestOrLess;
        private int intHitsMoreThanBest;
        private bool includeRadius;
        private double arcRadius;

        public PathIntersection(double bestDst, double x, double y)
        {
            StartIntersection(bestDst, x, y);
        }

        public PathIntersection(double bestDst, double x, double y, double arcRadiusIn)
        {
            StartIntersection(bestDst, x, y);
            includeRadius = true;
            arcRadius = arcRadiusIn;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is intersection ready.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is intersection ready; otherwise, <c>false</c>.
        /// </value>
        public bool IsIntersectionReady
        {
            get { return intPoints != null && intPoints.Length > 1; }
        }

        /// <summary>
        /// Gets a value indicating whether [intersection impossible].
        /// </summary>
        /// <value>
        /// <c>true</c> if [intersection impossible]; otherwise, <c>false</c>.
        /// </value>
        public bool IsIntersectionImpossible => intHitsMoreThanBest == 0;

        /// <summary>
        /// Gets the intersection points.
        /// </summary>
        /// <value>
        /// The intersection points.
        /// </value>
        public PointD[] IntersectionPoints => intPoints;

        /// <summary>
        /// Gets a value indicating whether [positive offset].
        /// </summary>
        /// <value>
        /// <c>true</c> if [positive offset]; otherwise, <c>false</c>.
        /// </value>
        public bool PositiveOffset => positiveOffset;

        public double BestDistance => intBestDistance;

        public double BestDistanceSigned => positiveOffset ? intBestDistance : intBestDistance * -1;

        #region Intersection2D

        public float BestBearing => intBestBearing;

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public void Close()
        {
            Reset();
        }

        public void Reset()
        {
        }

        public override string ToString()
        {
            return " BestPt: " + intCurrentBestPoint.ToString();
        }

        /// <summary>
        /// Sets the intersection return point.
        /// </summary>
        /// <param name="bestPos">Best position.</param>
        public void SetIntersectionReturnPoint(PointD bestPos)
        {
            intCurrentBestPoint.Copy(bestPos);
        }

        public void SetIntersectionPoint(PointD pointD)
        {
            intCurrentPoint.Copy(pointD);
        }

        public void StartIntersection(double bestDst, double x, double y)
        {
            StartIntersection(bestDst, 0f);
            intCurrentPoint.Copy(x, y);
        }

        /// <summary>
        /// The overlap is a percentage of bestDst, turned into a distance. For example, bestDst 50
        /// and 10% allow the foot up to 5 beyond either end. Zero means the default tolerance of
        /// 0.001.
        /// </summary>
        public void StartIntersection(double bestDst, float overLapPercentageIn)
        {
            intBestDistance = bestDst;
            // overlapPercentage holds a distance, not a percentage, once this line has run.
            overlapPercentage = SurveyMaths.iszero(overLapPercentageIn) ? 0 : (float)bestDst * (overLapPercentageIn / 100.0f);
            intHitsBestOrLess = 0;
            intHitsMoreThanBest = 0;
        }

        /// <summary>
        /// Points to map.
        /// </summary>
        /// <param name="pathPoints">The path points.</param>
        public void Point2PointOffset(PointD[] pathPoints)
        {
            // Only the distance is updated; positiveOffset is forced to true, because a distance
            // between two points has no side.
            for (var i = 0; i < pathPoints.Length; i++)
            {
                var ptDist = pathPoints[i].Length(intCurrentPoint);
                if (ptDist < intBestDistance)
                {
                    intBestDistance = ptDist;
                }
                positiveOffset = true;
            }
        }

        /// <summary>
        /// Perpendiculars the offset.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="segment">The segment.</param>
        /// <returns></returns>
        public bool PerpOffset(PointD point, VectorPathSegment segment)
        {
            return PerpOffset(point, segment.FrPointD, segment.ToPointD);
        }

        /// <summary>
        /// Perpendiculars the offset.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="linePointDs">The line point ds.</param>
        /// <returns></returns>
        public bool PerpOffset(PointD point, PointD[] linePointDs)
        {
            return PerpOffset(point, linePointDs[0], linePointDs[1]);
        }

        /// <summary>
        /// Perpendiculars the offset.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="fromPoint">From point.</param>
        /// <param name="toPoint">To point.</param>
        /// <returns></returns>
        public bool PerpOffset(PointD point, PointD fromPoint, PointD toPoint)
        {
            var offsetDistance = SurveyMaths.perpoffs(point, fromPoint, toPoint, ref intDistanceFrom, ref intSegmentLength, ref intBrgLineSegment);
            // For an arc test point, the offset is measured to a circle of that radius around the
            // point rather than to the point itself.
            if (includeRadius) offsetDistance -= arcRadius;

            if (AcceptPerpendicularOffsetDistance(overlapPercentage))
            {
                // This counts every segment the foot lands on, even if it is not the nearest.
                // IsIntersectionImpossible depends on this count staying zero.
                intHitsMoreThanBest++;//this is for checking if line is inside polygon when you pass all coordinates through here
                if (Math.Abs(offsetDistance) < intBestDistance)
                {
                    intHitsBestOrLess++;
                    positiveOffset = offsetDistance > -0.0005;
                    intBestDistance = Math.Abs(offsetDistance);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Perpendiculars the offset.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="fre">From e.</param>
        /// <param name="frn">From n.</param>
        /// <param name="toe">To e.</param>
        /// <param name="ton">To n.</param>
        /// <returns></returns>
        public bool PerpOffset(VectorPathNode node, double fre, double frn, double toe, double ton)
        {
            if (!node.IsArc)
                return PerpOffset(fre, frn, toe, ton, false);
            else
                return PerpOffset(node.GetArcD(fre, frn, toe, ton));
        }

        /// <summary>
        /// Perpendiculars the offset.
        /// </summary>
        /// <param name="fre">From e.</param>
        /// <param name="frn">From n.</param>
        /// <param name="toe">To e.</param>
        /// <param name="ton">To n.</param>
        /// <param name="allowAll">Accept any position along the segment.</param>
        /// <returns></returns>
        public bool PerpOffset(double fre, double frn, double toe, double ton, bool allowAll)
        {
            var offsetDistance = SurveyMaths.perpoffs(intCurrentPoint.X, intCurrentPoint.Y, fre, frn, toe, ton,
                ref intDistanceFrom, ref intSegmentLength, ref intBrgLineSegment);

            if (includeRadius) offsetDistance -= arcRadius;

            if (AcceptPerpendicularOffsetDistance(overlapPercentage, allowAll))
            {
                intHitsMoreThanBest++;//this is for checking if line is inside polygon when you pass all coordinates through here
                if (Math.Abs(offsetDistance) < intBestDistance)
                {
                    intHitsBestOrLess++;
                    positiveOffset = offsetDistance > -0.0005;
                    intBestDistance = Math.Abs(offsetDistance);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Perpendiculars the offset.
        /// </summary>
        /// <param name="thisArc">This arc.</param>
        /// <returns></returns>
        public bool PerpOffset(ArcD thisArc)
        {
            if (thisArc.IsIncludedAngle(intCurrentPoint))
            {
                var offsetDistance = Math.Abs(thisArc.GetOffsetDistance(intCurrentPoint.X, intCurrentPoint.Y));
                if (includeRadius) offsetDistance -= arcRadius;
                if (offsetDistance < intBestDistance)
                {
                    intHitsBestOrLess++;
                    positiveOffset = offsetDistance > -0.0005;
                    intBestDistance = Math.Abs(offsetDistance);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True only when more than one candidate improved on the best distance, that is, when the
        /// best was replaced at least twice.
        /// </summary>
        public bool IsPerpOffsetDefinite()
        {
            if (intHitsBestOrLess > 1) return true;
            else return false;
        }

        private bool AcceptPerpendicularOffsetDistance(float extraCoverRequired)
        {
            return AcceptPerpendicularOffsetDistance(extraCoverRequired, false);
        }

        /// <summary>
        /// allowAll treats the segment as an infinite line. Otherwise, the foot's chainage from the
        /// start must lie within the segment, padded at both ends.
        /// </summary>
        private bool AcceptPerpendicularOffsetDistance(float extraCoverRequired, bool allowAll)
        {
            if (allowAll) return true;
            if (SurveyMaths.iszero(extraCoverRequired))
                return (intDistanceFrom > -0.001) && (intDistanceFrom < intSegmentLength + 0.001);
            return (intDistanceFrom > -extraCoverRequired) && (intDistanceFrom < intSegmentLength + extraCoverRequired);
        }

        /// <summary>
        /// Gets the intersection point.
        /// </summary>
        /// <param name="thisArc">This arc.</param>
        public void GetIntersectionPoint(ArcD thisArc, ref double ieast, ref double inorth)
        {
            var p1 = new PointD(thisArc.CentrePointD);
            double p1p2Brg = thisArc.CentrePointD.BearingFrom(intCurrentPoint);
            SurveyMaths.traverse(p1p2Brg, thisArc.ArcRadius * -1, p1);
            ieast = p1.X;
            inorth = p1.Y;
            intBestBearing = (float)SurveyMaths.degrees(p1p2Brg + 90.0);
        }

        /// <summary>
        /// Uses the chainage and bearing stored by the most recent PerpOffset call, so that call
        /// must be made first, on this same segment. toe and ton are not read.
        /// </summary>
        public void GetIntersectionPoint(double fre, double frn, double toe, double ton, ref double ieast, ref double inorth)
        {
            var p1 = new PointD(fre, frn); // p1 is the start of segment
            SurveyMaths.traverse(intBrgLineSegment, intDistanceFrom, p1);
            ieast = p1.X;
            inorth = p1.Y;
            intBestBearing = (float)intBrgLineSegment;
        }
        #endregion
    }
}
