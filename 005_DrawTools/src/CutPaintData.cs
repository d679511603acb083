/*
 * Holds the values needed to paint a cutting arrow, its indicator and its scale, and carries them
 * from one paint cycle to the next. CopyTo moves a newly computed set into a receiving instance,
 * and the receiver keeps its own run counters. CopyTo also decides whether the receiver keeps its
 * swing side or has it recomputed by SetSwing, which uses CheckSwing to test the result. The
 * visibility properties combine the copied flags, and GetIndicatorRotation returns normalised
 * rotations by rotation type.
 */
using System.Linq;
using JaltaRa;

namespace DrawTools
{
    public class CutPaintData
    {
        /// <summary>
        /// Set by SetSwing to the path bearing plus the signed swing; GetIndicatorRotation
        /// normalises it in place before returning it.
        /// </summary>
        public float TargetRotationArrow;
        /// <summary>
        /// Set by SetSwing to the arrow rotation minus half the signed swing, so it lies halfway
        /// between the path bearing and the arrow.
        /// </summary>
        public float TargetRotationIndicator;
        public float TargetBearingScaleComponents;
        /// <summary>
        /// The bearing from nearest point to the cutting path.
        /// </summary>
        public float TargetPathBearing;
        /// <summary>
        /// Initial desired swing to avoid cutter over cutting work piece.
        /// </summary>
        public float SwingAngleInitial;
        public bool SwingReversed;
        public bool PathOffsetOutside;
        public bool IsUnderCutSegment;

        public bool CrashUnderCutNow;
        public bool IsScaleVisibleNow;
        public bool IsCrashArrowVisible;

        public bool IsIndicatorVisible;
        public bool IsCentreRingVisible;
        public bool IsCentreScaleVisible;
        public bool IsScaleGraduationVisible;

        /// <summary>
        /// Plus and minus scale never show together: both need the arrow and scale visible, and
        /// IsScaleOffsetPlusSide picks the side, which is false during a crash undercut or on an
        /// undercut segment.
        /// </summary>
        public bool IsScalePlusVisible { get { return IsArrowVisible && IsScaleVisibleNow && IsScaleOffsetPlusSide; } }
        public bool IsExtraCutDrawRequired { get { return IsArrowVisible && SameQuadCount < 2; } }
        public bool IsScaleMinusVisible { get { return IsArrowVisible && IsScaleVisibleNow && !IsScaleOffsetPlusSide; } }
        public bool IsScaleOffsetPlusSide { get { if (CrashUnderCutNow) { return false; } return !IsUnderCutSegment; } }

        public bool IndicatorRedOnPortSetting = true;
        /// <summary>
        /// Red indicator halves show only while the scale is hidden; IndicatorRedOnPortSetting
        /// picks minus when true and plus when false.
        /// </summary>
        public bool IsIndicatorRedPlusVisible { get { return IsArrowVisible && !IsScaleVisibleNow && !IndicatorRedOnPortSetting; } }
        public bool IsIndicatorRedMinusVisible { get { return IsArrowVisible && !IsScaleVisibleNow && IndicatorRedOnPortSetting; } }

        public bool IsArrowVisible = true;

        public bool RedrawNowArrow;
        public bool RedrawNowIndicator;
        public bool IsRedrawRequired { get { return IsArrowVisible && (RedrawNowArrow || RedrawNowIndicator); } }

        public float PreviousRotationArrow;
        private float PreviousRotationIndicator;

        private bool startup = true;
        private double indMinStep = 0.0;
        private int indStepsToTake = 1;

        /// <summary>
        /// Counts consecutive CopyTo calls whose path bearing stayed under 45 from the receiver's.
        /// It starts at -1, so the first copy leaves it at 0 either way.
        /// </summary>
        public int SameQuadCount = -1;
        /// <summary>
        /// Signed run of the receiver's undercut state: reset to 0 on a change, then -1 per
        /// undercut copy and +1 per normal copy, so three normal copies after a change give 1, 2,
        /// 3.
        /// </summary>
        public int UnderCutCount = -1;

        private int rejectCount = 0;

        public CutPaintData() { }

        public virtual void Clear() { }

        public virtual void Close()
        {
            Clear();
        }
   
        /// <summary>
        /// Copies all data required to Paint from one class to another
        /// </summary>
        /// <param name="data">New data class to copy to</param>
        /// <param name="circularCutterOnly">Reverse swing on underCut</param>
        /// <param name="bearingFromWork">Bearing from Work Area to System</param>
        public void CopyTo(CutPaintData data, bool circularCutterOnly, float bearingFromWork)
        {
            // Compared before any field is overwritten, so the receiver still holds the previous
            // cycle's values here.
            float spQ = SurveyMaths.delta_brg(TargetPathBearing, data.TargetPathBearing);
            if(spQ < 45) 
            {
                data.SameQuadCount++;
            }
            else
            {
                data.SameQuadCount = 0;
            }
 
            if (data.IsUnderCutSegment != IsUnderCutSegment)
            {
                data.UnderCutCount = 0;
            }
 
            bool reverseSwing = false;
            // A reversal needs a changed port setting or swing direction, an unchanged offset
            // side, more than five in-range copies, a visible indicator and an undercut run longer
            // than two either way.
            if (data.IndicatorRedOnPortSetting != IndicatorRedOnPortSetting || data.SwingReversed != SwingReversed)
            {
                if (data.PathOffsetOutside == PathOffsetOutside && data.SameQuadCount > 5 && IsIndicatorVisible) 
                {
                    if (data.UnderCutCount > 2 || data.UnderCutCount < -2)
                    {
                        reverseSwing = circularCutterOnly;
                        if (reverseSwing)
                        {
                            // rejectCount belongs to the source: it goes 1, 2, 3, 4 over four
                            // reversals in a row, then 4 > 3 refuses the fifth and restarts it.
                            if (rejectCount > 3)
                            {
                                rejectCount = 0;
                                reverseSwing = false;
                            }
                        }
                    }
                }
            }

            // Bearing and swing angle must reach the receiver before SetSwing, which reads them
            // from there.
            data.PathOffsetOutside = PathOffsetOutside;
            data.TargetPathBearing = TargetPathBearing;
            data.SwingAngleInitial = SwingAngleInitial;

            if (reverseSwing) { rejectCount++; }
            else { rejectCount = 0; }

            // On recompute the receiver keeps its own SwingReversed and port setting rather than
            // the source's; SetSwing starts from that direction and may flip it once. A circular
            // cutter also recomputes when the source's own swing fails CheckSwing.
            if (reverseSwing || (circularCutterOnly && !CheckSwing(this, bearingFromWork)))
            {
                SetSwing(data, bearingFromWork);
            }
            else
            {
                data.SwingReversed = SwingReversed;
                data.IndicatorRedOnPortSetting = IndicatorRedOnPortSetting;
                data.TargetRotationArrow = TargetRotationArrow;
                data.TargetRotationIndicator = TargetRotationIndicator;
            }
            
            data.TargetBearingScaleComponents = TargetBearingScaleComponents;
            
            data.IsUnderCutSegment = IsUnderCutSegment;
            data.UnderCutCount += data.IsUnderCutSegment ? -1 : 1; 
            data.CrashUnderCutNow = CrashUnderCutNow;
            data.IsScaleVisibleNow = IsScaleVisibleNow;

            data.RedrawNowArrow = RedrawNowArrow;
            data.RedrawNowIndicator = RedrawNowIndicator;
            data.IsArrowVisible = IsArrowVisible;
            data.IsCrashArrowVisible = IsCrashArrowVisible;

            data.IsIndicatorVisible = IsIndicatorVisible;
            data.IsCentreRingVisible = IsCentreRingVisible;
            data.IsCentreScaleVisible = IsCentreScaleVisible;
            data.IsScaleGraduationVisible = IsScaleGraduationVisible;
        }

        public bool CheckSwing(CutPaintData data, float bearingFromWork)
        {
            if (SurveyMaths.issamebearingbothdirections(data.TargetPathBearing, bearingFromWork))
            {
                return true;
            }

            float aswing = data.SwingAngleInitial;
            if (data.SwingReversed)
            {
                aswing *= -1;
            }

            // Path 10 with swing 30 gives 40, or 10 - 30 when reversed; the swing is rejected when
            // delta_brg from bearingFromWork to that bearing is under 90.
            float bearingPath = SurveyMaths.degrees(data.TargetPathBearing + aswing);

            if (SurveyMaths.delta_brg(bearingFromWork, bearingPath) < 90.0)
            {
                return false;
            }

            return true;
        }

        public void SetSwing(CutPaintData data, float bearingFromWork)
        {
            int cnt = 0;
            while (true)
            {
                float aswing = data.SwingAngleInitial;
                if (data.SwingReversed)
                {
                    aswing *= -1;
                }
                data.TargetRotationArrow = SurveyMaths.degrees(data.TargetPathBearing + aswing);
                data.TargetRotationIndicator = SurveyMaths.degrees(data.TargetRotationArrow - (aswing / 2));

                // Runs at most twice and keeps the flipped direction even if it also fails. For
                // example, path 100 and swing 20 give arrow 120 and indicator 110, or after the
                // flip arrow 80 and indicator 90.
                if (CheckSwing(data, bearingFromWork) || cnt > 0) { break; }

                data.SwingReversed = !data.SwingReversed;
                cnt++;
            }
        }

        public void SetIndicatorSwing(double step, int jumps) 
        {
            indMinStep = step;
            indStepsToTake = jumps;
        }

        public virtual float GetIndicatorRotation(CutIndicatorBase.RotationType typeOfIndicator)
        {
            float result = 0;
            switch (typeOfIndicator)
            {
                case CutIndicatorBase.RotationType.Arrow:
                    // The normalised value is written back and recorded as the previous rotation;
                    // an unmatched rotation type returns 0.
                    TargetRotationArrow = SurveyMaths.degrees(TargetRotationArrow);
                    result = PreviousRotationArrow = TargetRotationArrow ;
                    break;
                case CutIndicatorBase.RotationType.Indicator:
                    TargetRotationIndicator = SurveyMaths.degrees(TargetRotationIndicator);
                    result = PreviousRotationIndicator = TargetRotationIndicator ;
                    break;
            }
            // Cleared the first time both redraw flags are set together.
            if (startup && RedrawNowArrow && RedrawNowIndicator) 
            { 
                startup = false; 
            }
            return result;
        }
    }
}
