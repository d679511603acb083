using CommonSettings;
using System;
using static CommonSettings.CSconstants;
using DrawTools.App;
using System.Collections.Generic;
using JaltaRa.Paths;
using JaltaRa;

namespace DrawTools
{
    /// <summary>
    /// Indicator for a circular cutter. Inside an arc, the sign of the offset is smoothed across
    /// calls so it does not flicker near zero.
    /// </summary>
    public class CutIndicatorCircularCutter : CutIndicatorBase
    {
        /// <summary>
        /// The last signed offset is compared against the next call to detect large jumps.
        /// </summary>
        private double lastBestOffset;
        private int lastBestOffsetCounter;
        private bool reversedArc;
        private bool smallOffset;
        private int lastOffsetCntPos;
        private int lastOffsetCntNeg;
        private bool lastOnLeftPlus;
        private bool lastSignPlus = true;
        /// <summary>
        /// 999 lies outside 0 to 360 and marks that no test arrow bearing has been set yet.
        /// </summary>
        private float lastTestArrowBearing = 999f;

        public CutIndicatorCircularCutter(AppManager app, MachineType type) : base(app)
        {
            _machineType = type;
            IsCircularCutter = true;
            // Scale on zoom in is allowed only for mill machines.
            _allowScaleOnZoomIn = IsMill;
        }

        public override void SetSignedOffsetAndBearing(double offset, double bearing)
        {
        }

        /// <summary>
        /// Patched fix for the Sign of the offset of the indicator offset.
        /// </summary>
        public override double GetFinalSignedOffset()
        {
            DoubleUnderCutOverride = IsDoubleUnderCut();
            double bestOffset = GetBestOffsetDistance();
            reversedArc = false;
            // The first perpendicular non-straight segment decides whether the arc is reversed,
            // where '3' means reversed and '1' means straight.
            if (InsideArcNow)
            {
                for (int i = 0; i < SegmentBearings.Length; i++)
                {
                    if (SegmentPerpendiculars[i] && SegmentTypes[i] != '1')  //not straight line
                    {
                        reversedArc = SegmentTypes[i] == '3';
                        break;
                    }
                }
                // The sign is recomputed when the offset is near zero or when its size moves by
                // more than 0.03 from the last value, for example going from 0.10 to 0.05.
                if (Math.Abs(bestOffset) < 0.01 || Math.Abs(Math.Abs(lastBestOffset) - Math.Abs(bestOffset)) > 0.03)  //initial set or large change toward zero
                {
                    bestOffset = SetOffsetSign(bestOffset, reversedArc);  //this might be wrong sign, so needs correction
                    lastBestOffset = bestOffset;
                    lastBestOffsetCounter = 0;
                }
                else if (lastBestOffsetCounter < 6)
                {
                    bestOffset = SetOffsetSign(bestOffset, reversedArc);
                    lastBestOffset = bestOffset;
                    lastBestOffsetCounter++;
                    if (lastBestOffsetCounter > 2)       //fix first time thru
                    {
                        // Because the first condition already catches any counter above 2, the
                        // branch below is never reached.
                        lastSignPlus = lastBestOffset > -0.001;
                    }
                    else if (lastBestOffsetCounter > 3) //next time thru if changed again reset
                    {
                        bool tempSign = lastSignPlus;
                        lastSignPlus = lastBestOffset > -0.001;
                        if (tempSign != lastSignPlus)
                        {
                            lastBestOffsetCounter = 0;
                        }
                    }
                }
                else
                {
                    bestOffset = lastSignPlus ? Math.Abs(bestOffset) : Math.Abs(bestOffset) * -1;
                }
                // Negative offsets beyond -0.001 mark an undercut.
                _underCutNow = bestOffset < -0.001;
                SetSegmentIndexDisplayed(bestOffset);
                return bestOffset;
            }
            SetSegmentIndexDisplayed(bestOffset);
            // Outside an arc, the sign comes from the stored undercut state instead of from the
            // computed offset.
            return _underCutNow ? Math.Abs(bestOffset) * -1 : Math.Abs(bestOffset); //fix for failing to offset vert in wherelineonleft test
        }

        private void SetSegmentIndexDisplayed(double offset)
        {
            segmentIndexDisplayed = -1;
            for (int i = 0; i < SegmentOffsets.Length; i++)
            {
                // Records which segment produced this offset by comparing magnitudes only, or -1
                // when none matches.
                if (JaltaRa.SurveyMaths.isequal(Math.Abs(offset), Math.Abs(SegmentOffsets[i])))
                {
                    segmentIndexDisplayed = i;
                    break;
                }
            }
        }

        private double SetOffsetSign(double bestOffset, bool reversedArc)
        {
            // Each condition that is true flips the sign. The two arc branches together flip
            // whenever the path is not external, whatever the arc direction.
            if (!IsPathInSameDirectionAsHeadingLocked)
            {
                bestOffset *= -1;
            }
            if (reversedArc && !IsOffsetPathExternal)
            {
                bestOffset *= -1;
            }
            else if (!reversedArc && !IsOffsetPathExternal)
            {
                bestOffset *= -1;
            }
            return bestOffset;
        }

        /// <summary>
        /// For circular cutter we want to set a world space test toward the VertexCurrent so during the Crash the bearing will be benment by the VertexCurrent, if it is in range, to help it set the desired Arrow bearing ammendment
        /// </summary>
        /// <param name="offset"></param>
        /// <returns></returns>
        public override bool SetBearingLockIfNearby(double offset)
        {
            if (CrashArrowOverride)
            {
                bool LockOnVertexPreset = IsTurnLockBearingSet;
                // The lock is taken only on the change from unlocked to in range, so it is set
                // once per approach.
                bool LockOnVertex = Math.Abs(offset) < BearingVertexRange && IsBearingLockInRange();
                if (!LockOnVertexPreset && LockOnVertex)
                {
                    IsTurnLockBearingSet = true;
                    travelLockClearCnt = 0;
                    if (!IsBearingInArray(TurnLockBearing))
                    {
                        SetTurnLockBearing(GetBestBearingWorker());
                    }
                    // If travel already lies along the lock bearing in either direction, the crash
                    // bearing follows travel.
                    if (JaltaRa.SurveyMaths.issamebearingbothdirections(LastTravelBearing, TurnLockBearing, 1))
                    {
                        SetBestBearingCrash(LastTravelBearing);
                    }

                    // Returns true only when the first segment is straight and one of the first
                    // two segments is perpendicular.
                    if (SegmentPerpendiculars[0] || SegmentPerpendiculars[1])
                    {
                        if (SegmentTypes[0] == '1' && SegmentTypes[1] == '1')
                        {
                            return true;
                        }
                        else if (SegmentTypes[0] == '1' && SegmentTypes[1] == '2')
                        {
                            return true;
                        }
                        else if (SegmentTypes[0] == '1' && SegmentTypes[1] == '3')
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public override void ClearBestBearing(double offset, double travelAvg)
        {
            if (!IndicatorVisible)
            {
                // When the indicator is hidden, the best bearing is cleared once the position
                // leaves the vertex or no crash is approaching.
                if (!IsPositionCloseToVertex(CurrentOffset)
                    || !IsCrashApproaching(offset)
                    )
                {
                    TryClearBestBearing();
                }
            }
            else
            {
                if (!IsPositionCloseToVertex(CurrentOffset))
                {
                    TryClearBestBearing();
                }
                else if (!IsCrashApproaching(offset))
                {
                    TryClearBestBearing();
                }
                // A turn lock is released once travel lines up with it, within 1 degree now or
                // within 10 degrees on average.
                if (IsTurnLockBearingSet)
                {
                    if (JaltaRa.SurveyMaths.issamebearingbothdirections(LastTravelBearing, TurnLockBearing, 1))
                    {
                        TryClearBestBearing();
                        return;
                    }
                    else if (JaltaRa.SurveyMaths.issamebearingbothdirections(travelAvg, TurnLockBearing, 10))
                    {
                        TryClearBestBearing();
                        return;
                    }
                    else if (!CrashArrowVisible && !CrashArrowOverride)
                    {
                        if (!IsBearingInArray(TurnLockBearing))
                        {
                            TryClearBestBearing();
                            return;
                        }
                        else
                        {
                            float brgNotMatchToSegments = GetBearingNotMatchedToSegments(TurnLockBearing);
                            if (!JaltaRa.SurveyMaths.issamebearing(LastTravelBearing, brgNotMatchToSegments, 1)
                                && JaltaRa.SurveyMaths.issamebearingbothdirections(LastTravelBearing, brgNotMatchToSegments, 1)
                                && Math.Abs(offset) > this.StepDistance * 2) //Circular puts this away when straight line 90 degrees
                            {
                                ClearLockedBearing();
                                return;
                            }
                        }
                    }
                }
                else
                {
                    // The clear counter is reset whenever no turn lock is set.
                    travelLockClearCnt = 0;
                }
            }
        }

        public override bool IsPositionCloseToVertex(PointD offsetPoint)
        {
            foreach (VectorPathSegment seg in PathSegments)
            {
                if (seg == null)
                {
                    continue;
                }
                // Close to the vertex means any segment start point is within crash approach
                // distance. Null segments are skipped.
                double dist = offsetPoint.Length(seg.FrPointD);
                if (IsCrashApproaching(dist))
                {
                    return true;
                }
            }
            return false;
        }

        public override void SetUnderCutPosition(SortedList<int, CutPosition> cutPointPositionsByVertex)
        {
            foreach (int key in cutPointPositionsByVertex.Keys)
            {
                CutPosition cutPos = cutPointPositionsByVertex[key];
                // Only the first position that lies along the lock bearing sets the undercut
                // state.
                if (IsTurnLockBearingSet && JaltaRa.SurveyMaths.issamebearingbothdirections(cutPos.BearingTravel, TurnLockBearing, 1))
                {
                    UnderCutNow = cutPos.IsUnderCutSegment;
                    break;
                }
            }
        }

        public override void SetFirstCutPosition(CutPosition bestCutPos, CutPathManager pathMng)
        {
            InsideArcNow = pathMng.InsideArc;
            if (bestCutPos == null)
            {
                // With no best position, the undercut state is cleared on both the indicator and
                // the path manager.
                UnderCutNow = pathMng.UnderCutNow = false;
                return;
            }
            bool overrideApproach = CrashArrowOverride && IsCrashOffsetDistanceValid;
            // The undercut state is taken only from a position that lies along the lock bearing,
            // or along the target bearing when no lock is set. Arc positions never change it.
            if (InsideArcNow || (IsTurnLockBearingSet && !overrideApproach))
            {
                if (!JaltaRa.SurveyMaths.issamebearingbothdirections(bestCutPos.BearingTravel, TurnLockBearing, 1))
                {
                    return;
                }
            }
            else if (!IsTurnLockBearingSet && !JaltaRa.SurveyMaths.issamebearingbothdirections(bestCutPos.BearingTravel, TargetPathBearing, 1))
            {
                return;
            }

            if (!bestCutPos.IsArc)
            {
                UnderCutNow = pathMng.UnderCutNow = bestCutPos.IsUnderCutSegment;
            }
        }

        public override bool IsCrashNearAborted(bool crashInProgress)
        {
            // A crash is never aborted inside an arc or while a slot end is locked.
            if (InsideArcNow || LockSlotEndNow)
            {
                return false;
            }
            if (crashInProgress && CrashSegmentLine && CrashArrowOverride)
            {
                // A crash on a line is aborted once the best bearing turns more than 20 degrees
                // from the override bearing.
                return !JaltaRa.SurveyMaths.issamebearing(BestBearing == null ? TargetPathBearing : GetBestBearing(TargetPathBearing), CrashBearingOverride, 20);
            }
            else if (crashInProgress && !CrashSegmentLine && Math.Abs(GetBestOffsetDistance(true)) > StepDistanceWindow)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// For this cutter this test will be called from different places in code compared to standard when overriding on percent
        /// </summary>
        /// <param name="cutPosList">The current and previous test positions</param>
        /// <param name="pathMng">The path manager</param>
        public override void SetCrashOverrideAttempt(CutPosition[] cutPosList, CutPathManager pathMng)
        {
            InsideArcNow = pathMng.InsideArc;
            if (!InsideArcNow)
            {
                if (!pathMng.IsLockedAnythingSet)
                {
                    // The previous position is tested first, falling back to the current one.
                    CutPosition cposTest = cutPosList[1] ?? cutPosList[0];//previous one function and if no previous then current
                    SetCrashOverrideAttempt(cposTest);
                }
            }
            // The last vertex and offset are saved on every call, including inside an arc.
            pathMng.SaveLastNavVertex(VertexCurrent, CurrentOffset);
        }

        public override bool ClearCrashOverrideTestByCutter(CutPosition pos, JaltaRa.PathNavigator nav)
        {
            if (!LockSlotEndNow)
            {
                if (!pos.IsArc && JaltaRa.SurveyMaths.issamebearingbothdirections(pos.BearingTravel, TargetPathBearingAc, 1))
                {
                    return true;
                }
                else if (pos.IsArc)
                {
                    if (pos.IsSegmentPerpendicular)
                    {
                        if (!IsCrashApproaching(pos.DistanceToVertices))
                        {
                            return true;
                        }
                    }
                    if (JaltaRa.SurveyMaths.issamebearingbothdirections(pos.BearingSegment, TargetPathBearingAc, 5))
                    {
                        // An arc along the target bearing keeps the override only while it is
                        // within the early detection distance but not yet at the normal one.
                        if (pos.IsCrashApproaching(DistanceForCrashToBeDetectedEarly) && !pos.IsCrashApproaching(DistanceForCrashToBeDetected))
                        {
                            return false;
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        public override string IsExtraCutDrawRequired()
        {
            // Returns "1" to request the extra draw, and "0" otherwise.
            return ((!smallOffset || lastOffsetCntPos >= 3 || lastOffsetCntNeg >= 3) && !PaintData.IsExtraCutDrawRequired) ? "0" : "1";//Usually zero unless small offset to dip the cutter inside
        }

        public override void SetSegmentIsOnTheLeft(CutPathManager pathMng, double offset)
        {
            if (BestSettingPos == null)
            {
                return;
            }
            float brgAdj = TempData.TargetRotationArrow;
            // The arrow bearing is folded to the target bearing or to its reverse, whichever is
            // within 45 degrees. A perpendicular 90 degrees to the left is then tested, for
            // example target 30 gives 300.
            if (SurveyMaths.issamebearing(TempData.TargetRotationArrow, TargetPathBearingAc, 45))
            {
                brgAdj = TargetPathBearingAc;
            }
            else
            {
                brgAdj = SurveyMaths.degrees(TargetPathBearingAc + 180);
            }
            brgAdj = SurveyMaths.degrees(brgAdj - 90);
            lastTestArrowBearing = brgAdj;
            PointD[] pts = new PointD[2] { CurrentOffset, new PointD() };
            // The probe runs twice the offset plus 0.01, so a zero offset still gives a line that
            // can intersect.
            pts[1].Traverse(CurrentOffset, brgAdj, Math.Abs(offset * 2) + 0.01);
            BestSettingPos.PathSegmentIsOnTheLeft = IsSegmentOnTheLeft = pathMng.CurrentTargetPath.Intersects(pts);
            lastOnLeftPlus = offset > -0.001 ? IsSegmentOnTheLeft : !IsSegmentOnTheLeft;
        }

        public override void SetTargetFinalRotationAdjustmentByCutter(bool crashInProgress)
        {
            TempData.TargetPathBearing = BestSettingPos.BearingTravel;
            // The swing is reversed at most once. An angle above 24 degrees is accepted without
            // checking.
            for (int i = 0; i < 2; i++)//so we can test if the correction of 180 has worked
            {
                TempData.TargetRotationArrow = BestSettingPos.ArrowAdjustment;
                TempData.TargetRotationIndicator = (float)SurveyMaths.degrees(TempData.TargetRotationArrow + BestSettingPos.IndicatorSwingAngle);
                if (Math.Abs(BestSettingPos.IndicatorSwingAngle) > 24 || BestSettingPos.IsSwingCorrect(TempData.TargetRotationArrow, TempData.TargetRotationIndicator))
                {
                    break;
                }
                BestSettingPos.ReverseSwing();
            }
            savePathInSameDirectionAsHeading = pathInSameDirectionAsHeading;
            TargetRotationArrowTest = TempData.TargetRotationArrow;
        }

        public override bool GetUnderCutOverride(ref bool reversedArc)
        {
            bool result = _underCutNow;
            reversedArc = this.reversedArc; //Only one and set in bearing calculation
            // The bitwise | still calls IsDoubleUnderCut even when the undercut state is already
            // true.
            return IsDoubleUnderCut() | result || CrashUnderCutNow;
        }

        /// <summary>
        /// In multiple lines we want to be able to say we are totally offset even if we are at the bearing of the current line from a visual inspection of the entity data, this is basically if the cutter is on the line, the overcut has just began to hit the far side of the gap
        /// </summary>
        public override bool IsDoubleUnderCut()
        {
            return false;
        }

        /// <summary>
        /// if we need to hold on until we reach the vertex within a certain range
        /// for CC it's important to keep the lock until we get real close otherwise we swing adiacent ways around the vertex
        /// </summary>
        public override bool IsBearingLockInRange()
        {
            if (DistanceDirect < BearingVertexRange)
                return true;

            if (CrashArrowOverride && CrashDistanceOverride < BearingVertexRange)
                return true;

            return false;
        }

        /// <summary>
        /// Circular Cutter
        /// The bearing scale centre rotates on an arc rather than a vertex
        /// </summary>
        /// <param name="pathOffsetNegative"></param>
        /// <param name="vertForward"></param>
        public override void SetTargetBearingScale(bool pathOffsetNegative, bool vertForward)
        {
            if (!IsScaleVisibleNow)
            {
                return;
            }

            //motion along arc

            float pathOutside = pathOffsetOutside ? 90 : -90;
            if (IsTurnLockBearingSet)
            {
                TempData.TargetBearingScaleComponents = SurveyMaths.degrees(TurnLockBearing + pathOutside);
            }
            else
            {
                TempData.TargetBearingScaleComponents = SurveyMaths.degrees(TargetPathBearingAc + pathOutside);
            }

            if (InsideArcNow)
            {
                if (reversedArc) TempData.TargetBearingScaleComponents = (float)SurveyMaths.degrees(TempData.TargetBearingScaleComponents + 180);
            }

            PreviousTargetBearingScaleComponents = TempData.TargetBearingScaleComponents;

        }

        /// <summary>
        /// We return the bearing that we would expect in the next 0.01 of travel i.e. semantically it is most likely to be correct for a series of steps
        /// </summary>
        /// <param name="brg">The bearing which is a candidate for the arc direction</param>
        /// <param name="lockToArc">If set the target path bearing matched to the arc travel direction is returned</param>
        /// <returns>The bearing matched to the direction of travel</returns>
        private float GetBearingMatchedToTravelWorker(float brg, bool lockToArc)
        {
            if (lockToArc)
            {
                return IsArcTravelReversed() ? SurveyMaths.degrees(TargetPathBearing + 180) : TargetPathBearing;
            }
            if (JaltaRa.SurveyMaths.issamebearingbothdirections(LastTravelBearing, brg, 1))
            {
                return LastTravelBearing;
            }

            bool reversed = false;
            // Flips the candidate bearing when travel follows the target within 30 degrees but the
            // candidate is more than 95 degrees from it.
            if (JaltaRa.SurveyMaths.delta_brg(LastTravelBearing, TargetPathBearing) < 30 &&
                 JaltaRa.SurveyMaths.delta_brg(TargetPathBearing, brg) > 95)
            {
                reversed = true;
            }
            return reversed ? SurveyMaths.degrees(brg + 180f) : brg;
        }

        /// <summary>
        /// We get the bearing to be used which might be the previously matched TurnLockBearing or the Target Bearing by default
        /// </summary>
        /// <param name="pathMng"></param>
        /// <returns></returns>
        public override float GetBearingReadout(CutPathManager pathMng)
        {
            float brgReadout = 0;
            if (pathMng.IsLockedVertexSetHard)
            {
                brgReadout = (float)GetBearingMatchedToTravel((float)pathMng.GetLockedVertexBearing());
            }
            else
            {
                brgReadout = GetBestBearing(pathMng.IsLockedVertexSet);
            }
            return brgReadout;
        }

        /// <summary>
        /// Spell out the Indicator bearing rules because this is the most complex cutter
        /// </summary>
        /// <param name="brg">The incoming bearing</param>
        /// <returns>The bearing matched to the 'real' travel</returns>
        public override float GetBearingMatchedToTravel(float brg, bool lockToArc)
        {
            return GetBearingMatchedToTravelWorker(brg, lockToArc);
        }

        /// <summary>
        /// Is the arc travelling backwards, but accepting that sometimes it is and sometimes its not in testing, so we match to inside Vertex forward presets
        /// </summary>
        /// <returns></returns>
        public override bool IsArcTravelReversed()
        {
            if (!InsideArcNow)
            {
                return false;
            }
            // Travel counts as matched when it is at least 80 degrees from the target bearing. A
            // reversed arc inverts this.
            bool travelMatched = !(JaltaRa.SurveyMaths.delta_brg(LastTravelBearing, TargetPathBearingAc) < 80);
            return reversedArc ? !travelMatched : travelMatched;
        }
    }



}
