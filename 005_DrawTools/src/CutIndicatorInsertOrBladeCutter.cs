/*
 * Steers an insert or blade cutter indicator: offsets, bearing locks near vertices, crash override
 * attempts, under-cut state and which side the path segment lies on. TurnLockPosition is shared
 * state; IsPositionCloseToVertex creates and updates it, IsTurnLockPositionApproaching reads it,
 * and ClearLockedBearing resets it, so the approach test depends on vertex checks having run
 * first. CutInsertPosition and CutTouchPosition extend CutPosition. The first keeps the bearings
 * to an insert edge and along a segment, with counters that make up a tally. The second keeps a
 * touch midpoint whose reported point is nudged to one side by a cycling count.
 */
using System;
using System.Collections.Concurrent;
using JaltaRa;
using JaltaRa.Paths;
using DrawTools.App;

using CommonSettings;
using static CommonSettings.CSconstants;

using File_MCD;



namespace DrawTools
{
    /// <summary>
    /// A non-circular cutter indicator whose size comes from the radius adjustment it is built
    /// with, rather than from a circular cutter diameter.
    /// </summary>
    public class CutIndicatorInsertOrBladeCutter : CutIndicatorBase
    {
        #region Class Data
        private bool lastOnLeftPlus = false;
        /// <summary>
        /// The previous DistanceDirect seen by IsDistanceIncreasing, kept as a float so each call
        /// compares against the last one.
        /// </summary>
        private float lastDistanceDirect = 0;
        /// <summary>
        /// Holds 999 until SetSegmentIsOnTheLeft records the perpendicular bearing it probed with.
        /// </summary>
        private float lastTestArrowBearing = 999;
        /// <summary>
        /// Null until IsPositionCloseToVertex finds a vertex within crash-approach distance; while
        /// null, IsTurnLockPositionApproaching reports true.
        /// </summary>
        private CutPosition TurnLockPosition = null;
        #endregion

        #region constructors
        /// <summary>
        /// The diameter is twice the radius adjustment, so 0.5 gives 1.0, and scaling on zoom-in is
        /// turned off for this cutter.
        /// </summary>
        public CutIndicatorInsertOrBladeCutter(AppManager app, CSconstants.MachineType type, float radiusAdjust)
            : base(app)
        {
            _machineType = type;
            _radiusAdjustment = radiusAdjust;
            Diameter = radiusAdjust * 2;
            IsCircularCutter = false;
            _allowScaleOnZoomIn = false;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Clamps the offset so it never exceeds DistanceDirect: with DistanceDirect 2, an offset
        /// of 3 becomes 2, while 1.5 or any negative value passes through unchanged.
        /// </summary>
        public override void SetSignedOffsetAndBearing(double offset, double bearing)
        {
            if (offset < DistanceDirect)
            {
                SetOffsetOnly(offset, bearing);
                return;
            }
            else
            {
                SetOffsetOnly(DistanceDirect, bearing);
                return;
            }
        }

        /// <summary>
        /// The sign comes from _underCutNow, not from the best offset's own sign. A best offset of
        /// -0.4 returns 0.4 unless under-cut is active, then -0.4. The negative test (below -0.001)
        /// only feeds the double under-cut check.
        /// </summary>
        public override double GetFinalSignedOffset()
        {
            double dblOffset = GetBestOffsetDistance();
            DoubleUnderCutOverride = IsDoubleUnderCut(dblOffset < -0.001);
            if (_underCutNow == false) return Math.Abs(dblOffset);
            return Math.Abs(dblOffset) * -1.0;
        }

        /// <summary>
        /// The lock is set at most once until cleared, and only when a crash override is active on
        /// a segment line, the offset and distances are inside the bearing and early-crash ranges.
        /// Setting the lock can still return false; true additionally needs a perpendicular segment
        /// with both segment types '1'.
        /// </summary>
        public override bool SetBearingLockIfNearby(double offset) 
        {

            if (CrashArrowOverride && CrashSegmentLine)
            {
                if (IsTurnLockBearingSet == false)
                {
                    if (Math.Abs(offset) < this.BearingVertexRange)
                    {
                        if (IsBearingLockInRange())
                        {
                            if (DistanceDirect < DistanceForCrashToBeDetectedEarly)
                            {
                                IsTurnLockBearingSet = true;
                                this.travelLockClearCnt = 0;

                                // A lock bearing not among the known bearings is replaced with the
                                // best bearing before it is used.
                                if (!IsBearingInArray(TurnLockBearing))
                                {
                                    SetTurnLockBearing(GetBestBearingWorker());
                                }
                                // When travel already runs along the lock bearing within 1 degree,
                                // in either direction, the crash bearing takes the travel bearing.
                                if (SurveyMaths.issamebearingbothdirections(LastTravelBearing, (float)TurnLockBearing, 1))
                                {
                                    SetBestBearingCrash(LastTravelBearing);
                                }
                                if (SegmentPerpendiculars[0] || SegmentPerpendiculars[1])
                                {
                                    if (SegmentTypes[0] == '1' && SegmentTypes[1] == '1')
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// While the indicator is hidden, the bearing survives only if the cutter is near a vertex,
        /// a crash is approaching and the lock position is still getting closer. While it is shown,
        /// it is cleared if the lock position recedes, if travel matches the lock within 1 degree
        /// or the average within 10 degrees, or if no crash arrow is in play and neither position
        /// is near a vertex.
        /// </summary>
        public override void ClearBestBearing(double offset, double travelAvg)
        {
            if (IndicatorVisible == false)
            {
                // IsPositionCloseToVertex also refreshes TurnLockPosition, so this call feeds the
                // approach test that follows it.
                if (IsPositionCloseToVertex(CurrentOffset) && IsCrashApproaching(offset) && IsTurnLockPositionApproaching())
                {
                    return;
                }
                TryClearBestBearing();
                return;
            }

            if (!IsTurnLockPositionApproaching()) TryClearBestBearing();

            if (SurveyMaths.issamebearingbothdirections(LastTravelBearing, (float)TurnLockBearing, 1))
            {
                TryClearBestBearing();
            }
            else if (SurveyMaths.issamebearingbothdirections(travelAvg, (float)TurnLockBearing, 10))
            {
                TryClearBestBearing();
            }
            else if (CrashArrowVisible == false && CrashArrowOverride == false)
            {
                if (!(IsPositionCloseToVertex(CurrentOffset) || IsPositionCloseToVertex(CurrentDisplayPosition)))
                {
                    TryClearBestBearing();
                }

            }

            // The clear-count only resets once the lock is actually gone, which
            // TryClearBestBearing may or may not have done.
            if (IsTurnLockBearingSet == false) travelLockClearCnt = 0;
            
        }

        public override void ClearLockedBearing()
        {
            // Dropping the position first makes the next vertex approach start with a new distance
            // history.
            TurnLockPosition = null;
            base.ClearLockedBearing();
        }

        public override bool IsTurnLockPositionApproaching()
        {
            if (TurnLockPosition == null) return true;
            return TurnLockPosition.IsApproaching;
        }

        /// <summary>
        /// Returns on the first segment start point within crash-approach distance. That point's
        /// distance is compared with the stored one. Previous 0.50 and now 0.45 counts as
        /// approaching, now 0.52 does not, and 0.5005 still counts because of the 0.001 allowance.
        /// </summary>
        public override bool IsPositionCloseToVertex(PointD offsetPoint)
        {
            foreach (VectorPathSegment path in PathSegments)
            {
                if (path == null) continue;

                double dist = offsetPoint.Length(path.FrPointD);
                if (IsCrashApproaching(dist))
                {
                    if (TurnLockPosition == null)
                    {
                        TurnLockPosition = new CutPosition(path.FrPointD, 1, dist);
                    }
                    else
                    {
                        TurnLockPosition.SetApproach(dist < TurnLockPosition.DistanceDirect + 0.001);
                        TurnLockPosition.DistanceDirect = dist;
                    }
                    return true;
                }
            }
            return false;
        }

        public override void SetFirstCutPosition(CutPosition bestCutPos, CutPathManager pathMng)
        {
            // A null best position leaves every value untouched.
            if (bestCutPos == null) return;
            // CurrentOffset is filled before the bearing lookup because that lookup is given
            // CurrentOffset.
            CurrentOffset.Copy(bestCutPos.GetPointD());
            InsideArcNow = pathMng.InsideArc;
            TargetPathBearingAc = pathMng.GetCorrectBearingAC(CurrentOffset, bestCutPos.Vertex, bestCutPos.BearingTravel);
        }
        /// <summary>
        /// Expects at least two entries. The second candidate is tried first, against the
        /// early-detection distance. Otherwise the first is tried, if it is an intersection or
        /// under-cut segment. crashTest then decides between clearing the attempt and recording
        /// insert vectors from the current offset.
        /// </summary>
        public override void SetCrashOverrideAttempt(CutPosition[] cutPosList, CutPathManager pathMng)
        {
            DoubleUnderCutOverride = false;
            UnderCutNow = pathMng.UnderCutNow;
            if (cutPosList[0] != null && cutPosList[1] != null)
            {
                DoubleUnderCutOverride = cutPosList[0].IsUnderCutSegment && cutPosList[1].IsUnderCutSegment;
            }
            bool crashTest = (cutPosList[1] != null && cutPosList[1].IsCrashApproaching(this.DistanceForCrashToBeDetectedEarly));

            if (crashTest && pathMng.IsLockedVertexCrashAllowed)
            {
                SetCrashOverrideAttempt(cutPosList[1], pathMng.Nav);
                // The offset only snaps onto the candidate and picks its nearest vertex inside the
                // closer, non-early crash distance.
                if (this.CrashArrowOverride && cutPosList[1].IsCrashApproaching(this.DistanceForCrashToBeDetected))
                {
                    CurrentOffset.Copy(cutPosList[1].GetPointD());
                    VertexCurrent = pathMng.CurrentTargetPath.GetNearestVertex(CurrentOffset, 0);
                }
            }
            else if (cutPosList[0] != null)
            {
                if (cutPosList[0].IsIntersectionSegment || cutPosList[0].IsUnderCutSegment)
                {
                    if (pathMng.IsLockedVertexCrashAllowed)
                    {
                        SetCrashOverrideAttempt(cutPosList[0], pathMng.Nav);
                        crashTest = this.CrashArrowOverride;
                        if (crashTest)
                        {
                            UnderCutNow = cutPosList[0].IsUnderCutSegment;
                        }
                    }
                }
                // Keeps the current vertex one that belongs to the first candidate's segment.
                if (!cutPosList[0].IsVertexInSegment(this.VertexCurrent))
                {
                    this.VertexCurrent = cutPosList[0].BestVertex(null, VertexCurrent);
                }
            }

            if (crashTest == false)
            {
                ClearCrashOverrideAttempt();
            }
            else
            {
                CutterOffsetPointD.Copy(CurrentOffset);
                if (cutPosList[1] != null)
                {
                    SetCrashInsertVector(1, cutPosList[1]);
                }
                if (cutPosList[0] != null)
                {
                    SetCrashInsertVector(1, cutPosList[0]);
                }
            }
            // With no crash, the manager's under-cut state is applied again after any changes made
            // above.
            if (pathMng.UnderCutNow && crashTest == false)
            {
                UnderCutNow = pathMng.UnderCutNow;
            }
        }
        /// <summary>
        /// True only when a locked vertex exists and the position lies within crash-approach
        /// distance of it; without a navigator or lock it is false.
        /// </summary>
        public override bool ClearCrashOverrideTestByCutter(CutPosition pos, PathNavigator nav)
        {
            if (nav != null && nav.IsLockedVertexSet)
            {
                return IsCrashApproaching(nav.LockedVertexPoint.Length(pos.GetPointD()));
            }
            return false;
        }
        /// <summary>
        /// A shrinking distance (0.9 after 1.0) returns false; an equal or larger one is stored and
        /// returns true unless a third of the best offset or of the direct distance is already
        /// within crash range.
        /// </summary>
        public override bool IsDistanceIncreasing()
        {
            if (DistanceDirect < lastDistanceDirect)
            {
                lastDistanceDirect = (float)DistanceDirect;
                return false;
            }
            lastDistanceDirect = (float)DistanceDirect;
            if (IsCrashApproaching(GetBestOffsetDistance() / 3) == true) return false;
            if (IsCrashApproaching(DistanceDirect / 3) == true) return false;
            return true;
        }

        public override bool IsOffsetInWindow(double offset)
        {
            // The window is 1.5 times the step window and strict: with a step window of 2,
            // |offset| must be below 3.
            return (Math.Abs(offset) < StepDistanceWindow * 1.5);
        }
        /// <summary>
        /// The ref argument is left unchanged; any of double under-cut, current under-cut or crash
        /// under-cut gives true.
        /// </summary>
        public override bool GetUnderCutOverride(ref bool reversedArc)
        {
            bool cutNow = _underCutNow;
            return IsDoubleUnderCut() || cutNow || CrashUnderCutNow;
        }

        /// <summary>
        /// Tries the current swing, and if it is not correct reverses it and tries once more. If
        /// both fail, ReverseSwing has run twice and TempData keeps the second attempt's values.
        /// </summary>
        public override void SetTargetFinalRotationAdjustmentByCutter(bool crashInProgress)
        {
            TempData.TargetPathBearing = BestSettingPos.BearingTravel;

            for (int i = 0; i < 2; i++)
            {
                TempData.TargetRotationArrow = BestSettingPos.ArrowAdjustment;
                TempData.TargetRotationIndicator = SurveyMaths.degrees(TempData.TargetRotationArrow + BestSettingPos.IndicatorSwingAngle);
                if (BestSettingPos.IsSwingCorrect(TempData.TargetRotationArrow, TempData.TargetRotationIndicator))  return;
                BestSettingPos.ReverseSwing();
            }
        }
        /// <summary>
        /// With a radius adjustment of 0.5, an early distance of 2 gives 2.5, but 0.3 gives 0.3 +
        /// 1.0 diameter = 1.3.
        /// </summary>
        public override double GetCrashToBeDetectedEarlyAdjustedDistance()
        {
            if (DistanceForCrashToBeDetectedEarly > _radiusAdjustment)
            {
                return DistanceForCrashToBeDetectedEarly + _radiusAdjustment;
            }
            return DistanceForCrashToBeDetectedEarly + Diameter;

        }
        /// <summary>
        /// In range when close to the vertex directly, when an active override's crash distance is
        /// inside the vertex range, or when that crash distance is under two diameters.
        /// </summary>
        public override bool IsBearingLockInRange()
        {
            if (DistanceDirect < this.BearingVertexRange) return true;
            if (CrashArrowOverride && this.CrashDistanceOverride < BearingVertexRange) return true;
            return this.CrashDistanceOverride < Diameter * 2;
        }
        public override float GetBearingReadout(CutPathManager pathMng)
        {
            float val = 0;
            // A hard lock reports the locked vertex bearing turned to match travel; otherwise the
            // best bearing is used, told whether any lock is set.
            if (pathMng.IsLockedVertexSetHard)
            {
                val = (float)GetBearingMatchedToTravel((float)pathMng.GetLockedVertexBearing());
            }
            else
            {
                val = GetBestBearing(pathMng.IsLockedVertexSet);
            }
            return val;
        }

        /// <summary>
        /// A bearing within 1 degree of travel, either way round, returns travel itself. It is
        /// flipped by 180 only when travel is within 30 degrees of the target path while the
        /// bearing is over 95 degrees from it, so 200 becomes degrees(380).
        /// </summary>
        private float GetBearingMatchedToTravelWorker(float brg, bool lockToArc)
        {
            if (SurveyMaths.issamebearingbothdirections(LastTravelBearing, brg, 1))
            {
                return LastTravelBearing;
            }
            bool revArc = false;
            if (SurveyMaths.delta_brg(LastTravelBearing, TargetPathBearing) < 30 && SurveyMaths.delta_brg(TargetPathBearing, brg) > 95)
            {
                revArc = true;
            }

            if (!revArc)
            {
                return brg;
            }

            return SurveyMaths.degrees(brg + 180);
        }

        public override float GetBearingMatchedToTravel(float brg, bool lockToArc)
        {
            return GetBearingMatchedToTravelWorker(brg, lockToArc);
        }
        /// <summary>
        /// Picks the alignment bearing in the direction within 45 degrees of the arrow rotation,
        /// turns it 90 degrees and casts a probe from CurrentOffset. The side is "left" when the
        /// probe meets the locked vertex line or the target path. For negative offsets
        /// lastOnLeftPlus stores the opposite.
        /// </summary>
        public override void SetSegmentIsOnTheLeft(CutPathManager pathMng, double offset)
        {
            if (BestSettingPos == null) return;
            float alignToBrg = TargetPathBearingAc;
            if (pathMng.IsLockedVertexSet)
            {
                alignToBrg = (float)pathMng.GetLockedVertexBearing();
            }
            float testBrg = TempData.TargetRotationArrow; //compare rotation rule
            if (SurveyMaths.issamebearing(TempData.TargetRotationArrow, alignToBrg, 45))
            {
                testBrg = alignToBrg;
            }
            else
            {
                testBrg = SurveyMaths.degrees(alignToBrg + 180);
            }
            testBrg = SurveyMaths.degrees(testBrg - 90);// determine if bearing is left or right
            lastTestArrowBearing = testBrg;
            if (pathMng.IsLockedVertexSet)
            {
                PointD[] pd = new PointD[4];
                pd[0] = CurrentOffset;
                pd[1] = new PointD();
                pd[2] = pathMng.Nav.LockedVertexPoint;
                pd[3] = new PointD();

                // The probe reaches twice the offset, and the extra 0.01 keeps it non-zero when
                // the offset is 0.
                pd[1].Traverse(CurrentOffset, testBrg, Math.Abs(offset * 2) + 0.01);
                // A 9999-long segment from the locked vertex along its bearing lets the finite
                // intersection test behave like a ray test.
                pd[3].Traverse(pathMng.Nav.LockedVertexPoint, pathMng.GetLockedVertexBearing(), 9999);

                double asegt = 0, bsegt = 0;
                bool isect = SurveyMaths.linesIntersect(pd, ref asegt, ref bsegt, false, false, true);
                BestSettingPos.PathSegmentIsOnTheLeft = IsSegmentOnTheLeft = isect;
            }
            else
            {
                PointD[] pd = new PointD[2];
                pd[0] = CurrentOffset;
                pd[1] = new PointD();
                pd[1].Traverse(CurrentOffset, testBrg, Math.Abs(offset * 2) + 0.01);
                BestSettingPos.PathSegmentIsOnTheLeft = IsSegmentOnTheLeft = pathMng.CurrentTargetPath.Intersects(pd);
            }
            lastOnLeftPlus = offset > -0.001 ? IsSegmentOnTheLeft : !IsSegmentOnTheLeft;
        }
        #endregion
    }

    /// <summary>
    /// Keeps the bearing to the insert edge, the segment bearing, a clamped distance and counters.
    /// UpdateTally counts updates since the last full vector update.
    /// </summary>
    public class CutInsertPosition : CutPosition
    {
        public int VectorTravelCount = 0;
        public int UpdateAttempts = 0;
        public long ID = 0;
        private float brgToInsertEdge = 0;
        private PointD vectorToInsertEdge = new PointD();

        public CutInsertPosition(long id) : base()
        {
            ID = id;
        }
        public CutInsertPosition(PointD pos, long id) : base()
        {
            ID = id;
        }

        /// <summary>
        /// Clear sets the ID to 99999, so cleared positions read as empty; IDs up to 1000 do not.
        /// </summary>
        public bool IsEmpty => ID > 1000;
        /// <summary>
        /// UpdateVectorToEdge sets BearingTravel to 999999, so this stays true until UpdateVectors
        /// supplies a segment bearing.
        /// </summary>
        public bool IsWaitingForLineSegmentBearing => BearingTravel > 999;
        /// <summary>
        /// After UpdateVectors with 5 updates, the tally is 0; two edge-only updates make it 7 - 5
        /// = 2, and each SetAttempts call lowers it by one.
        /// </summary>
        public int UpdateTally => VectorTravelCount - UpdateAttempts;
        public bool IsSameVectorToEdge(float vector)
        {
            return SurveyMaths.issamebearingbothdirections(brgToInsertEdge, vector);
        }
        public bool IsSameVectorSegment(float vector)
        {
            return SurveyMaths.issamebearingbothdirections(BearingTravel, vector);
        }
        public bool IsSameVectors(float vectorEdge, float vectorSegment)
        {
            return SurveyMaths.issamebearingbothdirections(brgToInsertEdge, vectorEdge)
                && SurveyMaths.issamebearingbothdirections(BearingTravel, vectorSegment);
        }
        public void UpdateVectorTravelCount()
        {
            VectorTravelCount++;
        }

        /// <summary>
        /// Records only the edge vector and marks the segment bearing as pending, counting one
        /// update.
        /// </summary>
        public void UpdateVectorToEdge(float vectorBrg, PointD vector)
        {
            BearingTravel = 999999;
            brgToInsertEdge = vectorBrg;
            vectorToInsertEdge.Copy(vector);
            VectorTravelCount++;
        }
        /// <summary>
        /// Syncs attempts to the count, so the tally drops to 0, and caps the distance: 12.3 is
        /// stored as 9.999.
        /// </summary>
        public void UpdateVectors(float vectorEdge, float vectorSegment, double dist, PointD vectToEdge = null)
        {
            brgToInsertEdge = vectorEdge;
            BearingTravel = vectorSegment;
            if (vectToEdge != null)
            {
                vectorToInsertEdge.Copy(vectToEdge);
            }
            VectorTravelCount++;
            UpdateAttempts = VectorTravelCount;
            DistanceDirect = DistanceToPath = dist;
            if (DistanceToPath > 9.999)
            {
                DistanceDirect = DistanceToPath = 9.999;
            }
        }
        /// <summary>
        /// The ID of 99999 makes IsEmpty true after clearing.
        /// </summary>
        public override void Clear()
        {
            ID = 99999;
            brgToInsertEdge = 0;
            BearingTravel = 0;
            VectorTravelCount = 0;
            UpdateAttempts = 0;
            base.Clear();
        }
        public override string ToString()
        {
            return $"{BearingTravel.ToString("000.000")}-{brgToInsertEdge.ToString("000.000")} {UpdateTally.ToString("0000")} {vectorToInsertEdge?.ToString()} {base.ToString()}";
        }
        public override PointD GetPointD()
        {
            return new PointD(X, Y);
        }

        /// <summary>
        /// Parallel bearings in either direction give 0 rather than a near-180 difference.
        /// </summary>
        public float GetDeltaSegment(float travelBrg)
        {
            if (SurveyMaths.issamebearingbothdirections(BearingTravel, travelBrg)) return 0;
            return SurveyMaths.delta_brg(BearingTravel, travelBrg);

        }
        public void UpdateTouchPoints(PointD fr, PointD to)
        {
            SetPosition(fr.MidPoint(to));
        }

        /// <summary>
        /// Adds one attempt, whatever step is passed.
        /// </summary>
        internal void SetAttempts(int step)
        {
            UpdateAttempts++;
        }
    }

    /// <summary>
    /// A touch midpoint whose reported point sits 0.05 to one side of the touch line, with the side
    /// chosen by TouchCount.
    /// </summary>
    public class CutTouchPosition : CutPosition
    {
        public int TouchCount = 0;
        public long ID = 0;
        private double brg = 0;
        public bool IsPathMember = true;
        /// <summary>
        /// Arc touches start their cycle at 3.
        /// </summary>
        public CutTouchPosition(long id, bool arc) : base()
        {
            TouchCount = 3;
            ID = id;
            IsArc = arc;
        }
        public CutTouchPosition(PointD pos, long id) : base()
        {
            TouchCount = 1;
            ID = id;
        }

        /// <summary>
        /// The point moves across the stored line bearing: +0.05 for counts 1 and 3, -0.05 for 4, 5
        /// or any other count.
        /// </summary>
        public override PointD GetPointD()
        {
            PointD point = new PointD(X, Y);
            point.Traverse(SurveyMaths.degrees(brg + 90), TouchCount == 1 || TouchCount == 3 ? .05 : -.05);
            return point;
        }
        /// <summary>
        /// Stores the midpoint and the line bearing that GetPointD offsets across.
        /// </summary>
        public void UpdateTouchPoints(PointD fr, PointD to)
        {
            SetPosition(fr.MidPoint(to));
            brg = fr.BearingFrom(to);
        }

        /// <summary>
        /// Arcs cycle 3, 4, 5 and back to 3, with any other count restarting at 3; other touches
        /// toggle 4 to 3 and send anything else, such as 1, to 4.
        /// </summary>
        public void UpdateTouch()
        {
            if (IsArc == true)
            {
                if (TouchCount == 3)
                {
                    TouchCount = 4;
                    return;
                }
                else if (TouchCount == 4)
                {
                    TouchCount = 5;
                    return;
                }
                TouchCount = 3;
                return;
            }
            TouchCount = TouchCount == 4 ? 3 : 4;
        }
    }
}
