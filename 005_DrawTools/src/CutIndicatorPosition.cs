using System;
using JaltaRa;
using JaltaRa.Paths;

namespace DrawTools
{
    /// <summary>
    /// Where the cut indicator points for the best cut position: the arrow bearing, the bearing
    /// of the path it follows, and the swing of the indicator from the arrow towards the side the
    /// path lies on (see CutPaintData.SetSwing, which draws the same swing).
    /// </summary>
    public class CutIndicatorPosition
    {
        #region Class Data
        public float ArrowAdjustment = 0;
        public float BearingTravel = 0;
        public float IndicatorSwingAngle = 0;
        public float SwingAngleInitial = 0;
        public bool SwingReversed = false;
        public bool TravelMatchsPath = true;
        public bool PathSegmentIsOnTheLeft = false;
        public bool IsUnderCutSegment = false;
        public bool TurnLockOrCrashActive = false;
        private double offsetDistance = 0;
        private bool swingSet = false;
        #endregion

        public CutIndicatorPosition(float swingDegrees, double offset, float arrowBearing, bool circularCutter, bool pathOffsetOutside, bool turnLockSet)
        {
            SetSwing(swingDegrees, true, pathOffsetOutside, turnLockSet);
            SetArrow(offset, arrowBearing, circularCutter);
        }

        #region Methods
        /// <summary>
        /// Sets the swing size and side. The indicator swings one way when travel runs with the
        /// path on an outside offset (or against it on an inside one) and the other way otherwise;
        /// while a turn lock is set the side already chosen is kept.
        /// </summary>
        public void SetSwing(float swingDegrees, bool travelMatchsPath, bool pathOffsetOutside, bool turnLockSet)
        {
            TravelMatchsPath = travelMatchsPath;
            SwingAngleInitial = swingDegrees;
            if (!turnLockSet || !swingSet)
            {
                SwingReversed = travelMatchsPath != pathOffsetOutside;
                swingSet = true;
            }
            IndicatorSwingAngle = SwingReversed ? -swingDegrees : swingDegrees;
        }
        /// <summary>
        /// Points the arrow along the given bearing for the given offset.
        /// </summary>
        public void SetArrow(double offset, float arrowBearing, bool circularCutter)
        {
            offsetDistance = offset;
            ArrowAdjustment = BearingTravel = SurveyMaths.degrees(arrowBearing);
        }
        /// <summary>
        /// Takes the travel bearing from the nearest path segment (the tangent for an arc) and
        /// lays the arrow along it when the cutter is within a step of the line, inside an arc,
        /// or held by a crash or turn lock.
        /// </summary>
        public void SetArrowBiasToLine(PointD offsetPoint, VectorPathSegment[] segments, float stepDistance, bool crashOrLockActive, bool insideArc, bool travelMatchsPath, bool arcTravelReversed)
        {
            if (segments == null || offsetPoint == null)
            {
                return;
            }
            VectorPathSegment segment = Array.Find(segments, s => s != null);
            if (segment == null)
            {
                return;
            }
            float segmentBearing;
            if (segment.IsArc)
            {
                // The tangent is square to the radius through the offset point; clockwise arcs run
                // 90 degrees round from it, anticlockwise ones 90 degrees back.
                double radial = SurveyMaths.bearing(segment.CePointD, offsetPoint);
                segmentBearing = (float)SurveyMaths.degrees(radial + (segment.IsCW ? 90 : -90));
                if (arcTravelReversed)
                {
                    segmentBearing = SurveyMaths.degrees(segmentBearing + 180f);
                }
            }
            else
            {
                segmentBearing = (float)SurveyMaths.degrees(segment.Bearing);
            }
            if (!travelMatchsPath)
            {
                segmentBearing = SurveyMaths.degrees(segmentBearing + 180f);
            }
            BearingTravel = segmentBearing;
            if (crashOrLockActive || insideArc || Math.Abs(segment.GetOffsetDistance(offsetPoint)) <= stepDistance)
            {
                ArrowAdjustment = segmentBearing;
            }
        }
        /// <summary>
        /// True when the indicator lies to the side of the arrow that the path is on: left of the
        /// arrow (anticlockwise) for a path on the left, right of it otherwise.
        /// </summary>
        public bool IsSwingCorrect(float arrowBearing, float indicatorBearing)
        {
            double swing = SurveyMaths.degrees((double)indicatorBearing - arrowBearing);
            if (swing > 180)
            {
                swing -= 360;
            }
            if (SurveyMaths.iszero(swing))
            {
                return true;
            }
            return PathSegmentIsOnTheLeft ? swing < 0 : swing > 0;
        }
        public void ReverseSwing()
        {
            SwingReversed = !SwingReversed;
            IndicatorSwingAngle = -IndicatorSwingAngle;
        }
        /// <summary>
        /// Whether the red side of the indicator shows on port: as asked when the path is on the
        /// left, the other way round when it is on the right.
        /// </summary>
        public bool GetCorrectIndicatorSetting(bool redOnPort)
        {
            return PathSegmentIsOnTheLeft ? redOnPort : !redOnPort;
        }
        public override string ToString()
        {
            return $"arrow {ArrowAdjustment:0.0} travel {BearingTravel:0.0} swing {IndicatorSwingAngle:0.0} offset {offsetDistance:0.000}";
        }
        #endregion
    }
}
