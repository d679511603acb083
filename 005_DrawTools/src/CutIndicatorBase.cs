using CommonSettings;
using DrawTools.App;
using JaltaRa;
using JaltaRa.Paths;
using System;
using System.Collections;
using System.Collections.Generic;

namespace DrawTools
{
    public class CutIndicatorBase
    {
        /// <summary>
        /// Cutter diameter. It caps BearingVertexRange, and when above 0.001 on a non-circular
        /// cutter it tightens the approach test in SetCrashOverrideAttemptWorker.
        /// </summary>
        public float Diameter;
        public bool CurrentSegmentsOrtho;
        /// <summary>
        /// Staging copy of the paint values. SetPaintData fills it and then copies it into
        /// PaintData together with the chosen bearing, so drawing code reads only PaintData.
        /// </summary>
        public CutPaintData TempData = new CutPaintData();
        public float ConsoleScaleX = 1f;
        public float ConsoleScaleY = 1f;
        public JaltaRa.PointD CurrentDisplayPosition = new JaltaRa.PointD();
        public JaltaRa.PointD CurrentCentre = new JaltaRa.PointD();
        public JaltaRa.PointD CurrentOffset = new JaltaRa.PointD();
        /// <summary>
        /// Point handed to the insert manager when SetInsertVector stores or clears vectors. For
        /// step 1 it is also the origin of the bearing taken to CurrentCentre.
        /// </summary>
        public JaltaRa.PointD CutterOffsetPointD = new JaltaRa.PointD();
        public bool CurrentOffsetOnEdge = true;
        /// <summary>
        /// Tolerance for IsCloseToCurrentDisplayPosition, which accepts distances below 1.1 times
        /// this value (0.0055 with the default).
        /// </summary>
        protected float _radiusAdjustment = 0.005f;
        /// <summary>
        /// Running minimum of the direct distance. SetInitialOffsetAndBearing raises it to 9999999
        /// and SetDirectDistance only lowers it. GetBestOffsetDistance also uses it as the upper
        /// bound on the magnitude it returns.
        /// </summary>
        public double DistanceDirect;
        public bool IsOffsetPerpendicular;
        public bool IsOffsetPerpendicularAndCloseBy1;
        public bool IsOffsetPerpendicularAndCloseBy2;
        /// <summary>
        /// Circular cutters skip insert vectors entirely, raise their own crash override in
        /// SetLastBearingToWork, and use a shorter early-detection range at the coarsest steps.
        /// </summary>
        public bool IsCircularCutter;
        public bool IsSegmentOnTheLeft;
        public float BearingReadout;
        public float BearingToWork;
        /// <summary>
        /// While set, TurnLockBearing dominates the bearing and offset choices in GetBestBearing,
        /// GetBestOffsetDistance and SetTargetFinalRotationAdjustment. ClearLockedBearing resets
        /// it.
        /// </summary>
        public bool IsTurnLockBearingSet;
        /// <summary>
        /// SetTurnLockBearing writes it only after flipping it toward LastTravelBearing, so it
        /// holds a direction and not just a line.
        /// </summary>
        public float TurnLockBearing;
        public bool LockSlotEndNow;
        public bool LockArcNearby;
        /// <summary>
        /// Latest travel bearing. SetLastTravelBearing also folds it into LastTravelBearingAvg and
        /// into the steadiness count.
        /// </summary>
        public float LastTravelBearing;
        public float LastTravelBearingAvg;
        /// <summary>
        /// Last four travel bearings, oldest first, shifted along on each SetLastTravelBearing
        /// call. They start at zero, so the first averages are pulled toward zero.
        /// </summary>
        private float[] travels = new float[4];
        /// <summary>
        /// Number of consecutive readings within 5 degrees of the previous travel bearing. A change
        /// resets it to -3 and SetCrashOverride sets it to -5. SetCrashOverrideClear forces
        /// BestBearing to drop its crash approach only once this count exceeds 10.
        /// </summary>
        private int countSameTravelBearing;
        public float PathOffset;
        public bool PathPortOrStarboard;
        public bool ReversePlusOrMinus;
        public double BrgPortOrStarboard;
        public double BrgPortOrStarboardAtLastChange;
        public bool DoubleUnderCutOverride;
        public bool CrashArrowLeave;
        public bool CrashArrowOverride;
        public bool CrashArrowOverrideTooEarly;
        public bool CrashUnderCutNow;
        public double CrashDistanceOverride;
        public float CrashPriorBearingOverride;
        public float CrashBearingOverrideApproach;
        /// <summary>
        /// 999 marks no crash bearing, and SetInitialCrashTests restores that value through the
        /// property.
        /// </summary>
        protected float _crashBearingOverride = 999f;
        /// <summary>
        /// Vertex indexes start at -1 for none. GetBestVertex writes VertexCurrent, and
        /// IsLockedVertexContiguose compares against VertexInitialP2P.
        /// </summary>
        public int VertexFinal = -1;
        public int VertexInitial = -1;
        public int VertexCurrent = -1;
        public int VertexInitialP2P = -1;
        /// <summary>
        /// Slot 0 holds the last vertex accepted by GetBestVertex, and the matching slot of
        /// VertexHistoryCounts counts how often a vertex was accepted.
        /// </summary>
        public int[] VertexHistoryList = new int[2];
        public int[] VertexHistoryCounts = new int[2];
        /// <summary>
        /// Segment pair currently being approached. Null means no pair is tracked:
        /// SetCrashOverrideAttempt treats null as a fresh start, and SetCrashOverrideClear sets it
        /// back to null.
        /// </summary>
        public PositionChange NearestVertex;
        /// <summary>
        /// Created on demand by GetLockedVertexPositionClear. SetLockedVertexPositionReason
        /// dereferences it, so ClearLockedVertex(bool, bool) must have run first.
        /// </summary>
        public PositionChange LockedVertex;
        public CutIndicatorPosition BestSettingPos;
        public CutBearing BestBearing;
        public CutInsertPositionManager InsertMng;
        public bool HotSpotAllowed;
        public bool HotSpotGreen;
        public bool VertexLocked;
        protected bool _allowScaleOnZoomIn = true;
        public bool ArrowVisible = true;
        public bool IndicatorVisible = true;
        public bool TooFarAway;
        public bool ScaleVisible;
        public bool ScaleVisibleNow;
        public bool CrashArrowVisible;
        public bool CrashFarArrowVisible;
        public bool CrashSegmentLine;
        public double CrashFarOffset;
        public bool CentreRingVisible;
        public bool CentreScaleVisible;
        /// <summary>
        /// Tick counters indexed by the integer value of TickTimerType. IsTimerOver compares each
        /// counter with the same index of TicksEndPoint, which Clear fills from the app.
        /// </summary>
        public int[] SerialTicks = new int[4];
        public int[] TicksEndPoint = new int[4];
        public bool RedrawNowLockedVertex;
        public bool IsOffsetPathExternal;
        protected bool _underCutNow;
        protected bool _insideArcNow;
        public float ViewRotation;
        /// <summary>
        /// Holds 999 until a target bearing is set. SetTargetFinalRotationAdjustment is the main
        /// writer.
        /// </summary>
        protected float _targetPathBearing = 999f;
        public float TargetPathBearingSave;
        public float TargetPathBearingAc;
        /// <summary>
        /// Reset to 9999 in SetScaleBearingAndUnderCutPortOrStarboard whenever the locked heading
        /// direction is refreshed from vertForward.
        /// </summary>
        public float TargetRotationArrowTest = 9999f;
        /// <summary>
        /// Hysteresis counter for SetTargetFinalRotationAdjustment. It rises while readouts stay
        /// within 45 degrees of TargetPathBearingSave and falls below zero while they stay away.
        /// </summary>
        private int SameQuadCount;
        public float CentreCircleOffsetDistance;
        public float CentreCircleOffsetBearing;
        protected float PreviousTargetBearingScaleComponents;
        public float OffsetDistance;
        protected int travelChangeCnt;
        protected int travelLockClearCnt;
        protected int scaleJumpCounter;
        public float CrashOffsetDistance;
        public bool LockArrowToTargetAc;
        public float CrashTargetScreenShift;
        private float CrashTargetScreenShiftPrior;
        public float ScaleRotationGapDegrees;
        public float ScaleScreenShift;
        /// <summary>
        /// Segment slot whose perpendicular drives the painted bearing in SetPaintData. A value of
        /// -1 keeps TargetPathBearing instead.
        /// </summary>
        protected int segmentIndexDisplayed;
        protected bool pathOffsetOutside = true;
        protected bool savePathInSameDirectionAsHeading = true;
        protected bool pathInSameDirectionAsHeading = true;
        protected bool pathInSameDirectionAsHeadingLocked = true;
        /// <summary>
        /// Values for the two nearest path segments, all written together by SetSegmentOffsets.
        /// Slot 0 and slot 1 correspond across all six arrays.
        /// </summary>
        protected double[] SegmentOffsets = new double[2];
        protected float[] SegmentBearings = new float[2];
        protected float[] SegmentBearingsAc = new float[2];
        /// <summary>
        /// Segment type codes. Two '1' entries enable the special offset rules in
        /// IsBestOffsetDistanceValid and GetBestOffsetDistance, and '2' or '3' make
        /// GetBestBearingWorker lock the bearing.
        /// </summary>
        protected char[] SegmentTypes = new char[2] { '1', '1' };
        protected bool[] SegmentPerpendiculars = new bool[2];
        protected bool[] SegmentPerpendicularsNoLock = new bool[2];
        /// <summary>
        /// Offset recorded at the last Crash timer expiry inside IsHotSpotSleeping. It starts at
        /// (999, 999), so the first comparison normally finds a large distance.
        /// </summary>
        private JaltaRa.PointD HotSpotLocationPrevious = new JaltaRa.PointD(999L, 999L);
        private int[] unlockVertexCounts = new int[2];
        /// <summary>
        /// Bearing remembered by a soft ClearLockedVertex. Values above 999 mean none: 9999 at
        /// start and 10000 after a hard clear. With no bearing remembered, IsLockedVertexOnHold
        /// returns false.
        /// </summary>
        private double _lockedVertexBearingPrevious = 9999;
        /// <summary>
        /// Candidate path segments searched by GetCurrentSegments. It returns two consecutive
        /// entries, so it reads at least indexes 1 and 2.
        /// </summary>
        public JaltaRa.Paths.VectorPathSegment[] PathSegments;
        protected CommonSettings.CSconstants.MachineType _machineType;
        /// <summary>
        /// Counters behind GetStatsMessage. SetStats advances them and ClearStats zeroes them.
        /// </summary>
        private int StatsPaint;
        private int StatsCalcValid;
        private int StatsCalcBad;
        /// <summary>
        /// Index into cutSensitivitySteps. The default of 5 selects 0.1. SetData with the key
        /// StepIndex replaces any out-of-range value with 5.
        /// </summary>
        public int CutSensitivityStepIndex = 5;
        /// <summary>
        /// Step sizes ordered from fine to coarse. Every distance threshold in the class is a
        /// multiple of the selected entry.
        /// </summary>
        private float[] cutSensitivitySteps = new float[10]
        {
            0.01f,
            0.02f,
            0.03f,
            0.05f,
            0.07f,
            0.1f,
            0.25f,
            0.5f,
            1f,
            2f
        };
        /// <summary>
        /// Zoom value used by AdjustCutPathDiameter to pick a scale factor.
        /// </summary>
        public int CurrentZoomShown = 100;
        /// <summary>
        /// Bearing used for the crash arrow; 999 means unset.
        /// </summary>
        public float CrashBearingOverride
        {
            get
            {
                return this._crashBearingOverride;
            }
            set
            {
                this._crashBearingOverride = value;
                JaltaRa.SurveyMaths.iszero((double)this._crashBearingOverride);
            }
        }

        public double LockedVertexBearingPrevious
        {
            get
            {
                return this._lockedVertexBearingPrevious;
            }
            set
            {
                this._lockedVertexBearingPrevious = value;
            }
        }

        public bool UnderCutNow
        {
            get
            {
                return this._underCutNow;
            }
            set
            {
                this._underCutNow = value;
            }
        }

        public bool InsideArcNow
        {
            get
            {
                return this._insideArcNow;
            }
            set
            {
                this._insideArcNow = value;
            }
        }

        public float TargetPathBearing
        {
            get
            {
                return _targetPathBearing;
            }
            set
            {
                this._targetPathBearing = value;
                JaltaRa.SurveyMaths.iszero((double)this._targetPathBearing);
            }
        }

        public CutPaintData PaintData = new CutPaintData();

        /// <summary>
        /// Smaller of Diameter and a third of StepDistanceForCrash. At index 5,
        /// StepDistanceForCrash is 1.0, so a 0.5 diameter gives about 0.333.
        /// </summary>
        public float BearingVertexRange
        {
            get
            {
                return Math.Min(Diameter, StepDistanceForCrash / 3f);
            }
        }

        /// <summary>
        /// A valid crash offset that also passes IsCrashApproaching after being doubled, so it must
        /// lie within half the detection distance: below 0.6 at index 5.
        /// </summary>
        public bool IsCrashOffsetDistanceValidToSwingIndicator
        {
            get
            {
                return this.IsCrashOffsetDistanceValid && this.IsCrashApproaching((double)this.CrashOffsetDistance * 2.0);
            }
        }

        /// <summary>
        /// A circular cutter that is leaving a crash pair never has a valid offset. Otherwise the
        /// offset must be non-zero and within DistanceForCrashToBeDetected.
        /// </summary>
        public bool IsCrashOffsetDistanceValid
        {
            get
            {
                return !IsCircularCutter || !CrashArrowLeave ? (!JaltaRa.SurveyMaths.iszero((double)this.CrashOffsetDistance) && this.IsCrashApproaching((double)this.CrashOffsetDistance)) : false;
            }
        }

        public bool IsPathInSameDirectionAsHeading
        {
            get
            {
                return this.pathInSameDirectionAsHeading;
            }
        }

        public bool IsPathInSameDirectionAsHeadingLocked
        {
            get
            {
                return this.pathInSameDirectionAsHeadingLocked;
            }
        }

        /// <summary>
        /// Scales show only when all three flags hold: enabled, allowed at the current zoom, and
        /// switched on for now. SetState ShowIndicator and HideIndicator toggle the last flag.
        /// </summary>
        public bool IsScaleVisibleNow
        {
            get
            {
                return this.ScaleVisible && this._allowScaleOnZoomIn && this.ScaleVisibleNow;
            }
        }

        public bool IsOffsetVisibleNow
        {
            get
            {
                return this.IndicatorVisible || this.CentreRingVisible;
            }
        }

        public bool IsScaleGraduationVisible
        {
            get
            {
                return this.IndicatorVisible && this.IsScaleVisibleNow;
            }
        }

        public bool IsScaleOrIndicatorVisible
        {
            get
            {
                return this.IndicatorVisible || this.IsScaleVisibleNow;
            }
        }

        public bool IsCrashOffsetDistanceSet
        {
            get
            {
                return !JaltaRa.SurveyMaths.iszero((double)this.CrashOffsetDistance);
            }
        }

        /// <summary>
        /// True for a valid stored crash offset, or when BestBearing reports an approach of its
        /// own. SetTargetFinalRotationAdjustment uses it to route the readout through the crash
        /// bearing.
        /// </summary>
        public bool IsCrashDistanceSetOrApproaching
        {
            get
            {
                return this.IsCrashOffsetDistanceSet && this.IsCrashOffsetDistanceValid || this.BestBearing != null && this.BestBearing.IsValidCrashApproaching;
            }
        }

        public bool IsCrashArrowVisible
        {
            get
            {
                return this.IndicatorVisible && this.CrashArrowVisible;
            }
        }

        public bool IsRedrawRequired
        {
            get
            {
                return this.PaintData.IsRedrawRequired;
            }
        }

        /// <summary>
        /// Base step size; index 5 gives 0.1.
        /// </summary>
        public float StepDistance
        {
            get
            {
                return this.cutSensitivitySteps[this.CutSensitivityStepIndex];
            }
        }

        /// <summary>
        /// Six steps wide, but indexes 8 and 9 borrow index 6 (0.25), so the window stops growing
        /// at 1.5. Index 5 gives 0.6.
        /// </summary>
        public float StepDistanceWindow
        {
            get
            {
                return this.cutSensitivitySteps[this.CutSensitivityStepIndex < 8 ? this.CutSensitivityStepIndex : 6] * 6f;
            }
        }

        /// <summary>
        /// Twice the window: 1.2 at index 5, and 3.0 at indexes 8 and 9.
        /// </summary>
        public float DistanceForCrashToBeDetected
        {
            get
            {
                return this.StepDistanceWindow * 2f;
            }
        }

        /// <summary>
        /// The early range is six times the detection distance for steps under 0.025 and three
        /// times otherwise. The exception is steps of 0.99 or more on a circular cutter, which use
        /// 1.5 times. Index 5 gives 3.6, and index 8 on a circular cutter gives 4.5.
        /// </summary>
        public float DistanceForCrashToBeDetectedEarly
        {
            get
            {
                return StepDistance >= 0.025 ? (StepDistance >= 0.99 ? this.DistanceForCrashToBeDetected * (!IsCircularCutter ? 3f : 1.5f) : this.DistanceForCrashToBeDetected * 3f) : this.DistanceForCrashToBeDetected * 6f;
            }
        }

        /// <summary>
        /// Equals the step times (10 minus the index), times a factor: 2 below 0.99, 1 for the 1.0
        /// step, and 0.5 for the 2.0 step. Index 5 gives 0.1*5*2 = 1.0, index 8 gives 1*2*1 = 2.0,
        /// and index 9 gives 2*1*0.5 = 1.0.
        /// </summary>
        public float StepDistanceForCrash
        {
            get
            {
                return StepDistance >= 0.99 ? (!(StepDistance < 1.1) ? cutSensitivitySteps[CutSensitivityStepIndex] * (0.5f * (float)(cutSensitivitySteps.Length - CutSensitivityStepIndex)) : cutSensitivitySteps[CutSensitivityStepIndex] * (1f * (float)(cutSensitivitySteps.Length - CutSensitivityStepIndex))) : cutSensitivitySteps[CutSensitivityStepIndex] * (2f * (float)(cutSensitivitySteps.Length - CutSensitivityStepIndex));
            }
        }

        public bool IsMill
        {
            get
            {
                return this._machineType == CommonSettings.CSconstants.MachineType.Mill;
            }
        }

        public bool IsLathe
        {
            get
            {
                return this._machineType == CommonSettings.CSconstants.MachineType.Lathe;
            }
        }

        public bool IsCutStation
        {
            get
            {
                return this._machineType == CommonSettings.CSconstants.MachineType.CutStation;
            }
        }

        /// <summary>
        /// Calls the virtual Clear, so a derived override of Clear runs before the derived
        /// constructor body.
        /// </summary>
        public CutIndicatorBase(AppManager app)
        {
            this.Clear(app);
        }

        /// <summary>
        /// Fills TicksEndPoint from the app's timers. A null app leaves the limits untouched, which
        /// is what happens when Close calls it.
        /// </summary>
        public virtual void Clear(AppManager app)
        {
            if (app == null)
                return;
            app.GetTimers(this.TicksEndPoint);
        }

        public virtual void Close()
        {
            this.Clear(null);
        }

        public void SetDebug(string cmd, string data)
        {
        }

        /// <summary>
        /// True on every 500th counted paint, so a caller can show GetStatsMessage periodically.
        /// </summary>
        public bool IsStatsMessageAvailable()
        {
            return this.StatsPaint > 0 && this.StatsPaint % 500 == 0;
        }

        public string GetStatsMessage()
        {
            return string.Format("Paint: {0}, Calcs: {1}, Skips: {2}   ", StatsPaint, StatsCalcValid, StatsCalcBad);
        }

        public void ClearStats()
        {
            this.StatsPaint = 0;
            this.StatsCalcValid = 0;
            this.StatsCalcBad = 0;
        }

        /// <summary>
        /// Each flag bumps its own counter. SetPaintData counts a valid calculation, and
        /// SetTooFarAway counts a skipped one.
        /// </summary>
        public void SetStats(bool paint, bool ok, bool bad)
        {
            if (paint)
                ++this.StatsPaint;
            if (ok)
                ++this.StatsCalcValid;
            if (bad)
                ++this.StatsCalcBad;
        }

        /// <summary>
        /// set this once per time event from paint
        /// </summary>
        public void SetPaintData()
        {
            // The red-on-port setting applies only when the indicator is shown without the scale.
            // Otherwise, or when there is no BestSettingPos, it is false.
            if (this.IndicatorVisible && !this.IsScaleVisibleNow)
            {
                this.TempData.IndicatorRedOnPortSetting = this.BestSettingPos != null ? this.BestSettingPos.GetCorrectIndicatorSetting(true) : false;
            }
            else
            {
                this.TempData.IndicatorRedOnPortSetting = false;
            }
            // Swing values are copied only when a position exists. Without one, the previous swing
            // values stay in TempData.
            if (this.BestSettingPos != null)
            {
                this.TempData.IsUnderCutSegment = this.BestSettingPos.IsUnderCutSegment;
                this.TempData.SwingAngleInitial = this.BestSettingPos.SwingAngleInitial;
                this.TempData.SwingReversed = this.BestSettingPos.SwingReversed;
            }
            else
            {
                this.TempData.IsUnderCutSegment = false;
            }
            this.TempData.PathOffsetOutside = this.pathOffsetOutside;
            this.TempData.IsArrowVisible = this.ArrowVisible;
            this.TempData.IsScaleVisibleNow = this.IsScaleVisibleNow;
            this.TempData.IsCrashArrowVisible = this.IsCrashArrowVisible;
            this.TempData.IsIndicatorVisible = this.IndicatorVisible;
            this.TempData.IsCentreRingVisible = this.CentreRingVisible;
            this.TempData.IsCentreScaleVisible = this.CentreScaleVisible;
            this.TempData.IsScaleGraduationVisible = this.IsScaleGraduationVisible;
            // The painted bearing defaults to the target path bearing. Outside arcs it is replaced
            // by the perpendicular of the displayed segment.
            float brg = this.TargetPathBearing;
            if (this.segmentIndexDisplayed != -1 && !this.InsideArcNow)
            {
                float perpendicularAngle = 90f;
                // Offsets below -0.005 turn the other way. A segment at 30 degrees gives 120 for
                // an offset of 0.2, and -60 for an offset of -0.2; the result is then passed
                // through SurveyMaths.degrees.
                if (this.SegmentOffsets[this.segmentIndexDisplayed] < -0.005)
                    perpendicularAngle = -90f;
                brg = JaltaRa.SurveyMaths.degrees(this.SegmentBearings[this.segmentIndexDisplayed] + perpendicularAngle);
            }
            // Publishes the staged values to PaintData in one step, then counts a valid
            // calculation.
            this.TempData.CopyTo(this.PaintData, this.IsCircularCutter, brg);
            this.SetStats(false, true, false);
        }

        public void SetIndicatorSwing(double step, int jumps)
        {
            this.PaintData.SetIndicatorSwing(step, jumps);
        }

        public virtual void SetFirstCutPosition(CutPosition bestCutPos, CutPathManager pathMng)
        {
        }

        public virtual void SetUnderCutPosition(SortedList<int, CutPosition> cutPointPositionsByVertex)
        {
        }

        public virtual void SetCrashOverrideAttempt(CutPosition[] cutPosList, CutPathManager pathMng)
        {
        }

        public bool RejectBadPosition(PointD offsetPointD)
        {
            return false;
        }

        public void SetUnderCutCounter()
        {
            // With no insert manager nothing happens. Otherwise the double-undercut counter is
            // armed one past the manager's purge counter.
            if (this.InsertMng == null)
                return;
            this.InsertMng.UnderCutDoubleCounter = this.InsertMng.PurgeCounter;
            ++this.InsertMng.UnderCutDoubleCounter;
        }

        public double GetBestUnderCut
        {
            get
            {
                // Returns 0 without an insert manager. Otherwise it returns the manager's best
                // undercut for the last travel bearing.
                return this.InsertMng == null ? 0.0 : this.InsertMng.GetBestUnderCut(this.LastTravelBearing);
            }
        }

        public float BestBearingFromInsertManager
        {
            get
            {
                // Returns 99999 when there is no insert manager.
                return this.InsertMng == null ? 99999f : this.InsertMng.BestBearing;
            }
        }

        public bool IsDoubleUnderCutByInsertManager
        {
            get
            {
                // Requires a turn lock as well as the manager's own double-undercut verdict.
                return this.IsTurnLockBearingSet && this.InsertMng != null && this.InsertMng.IsDoubleUnderCut;
            }
        }

        public void SetInsertVectorUnderCut(int step, CutPosition pos)
        {
            if (this.InsertMng == null)
                return;
            // Passes the position's travel bearing, its point and CurrentCentre straight to the
            // manager, together with the position's undercut flag.
            this.InsertMng.SetInsertVectorUnderCut(step, (float)pos.BearingTravel, pos.GetPointD(), this.CurrentCentre, pos.IsUnderCutSegment);
        }

        public void SetCrashInsertVector(int step, CutPosition pos)
        {
            if (this.InsertMng == null)
                return;
            // Same as SetInsertVector(int, CutPosition), except that it flags the vector as a
            // crash segment. Both pass the vector from CurrentCentre to the position's point.
            this.SetInsertVector(step, pos.BearingTravel, pos.DistanceDirect, pos.IsUnderCutSegment, true, this.CurrentCentre.VectorTo(pos.GetPointD()));
        }

        public void SetInsertVector(int step, CutPosition pos)
        {
            if (this.InsertMng == null)
                return;
            this.SetInsertVector(step, pos.BearingTravel, pos.DistanceDirect, pos.IsUnderCutSegment, false, this.CurrentCentre.VectorTo(pos.GetPointD()));
        }

        public bool ChangeInsertPosition()
        {
            if (this.InsertMng == null)
                return false;
            bool changed = false;
            // The manager computes a new insert point from the current offset and any turn lock.
            // The point is copied into CurrentOffset in place, and the return value is whatever
            // the manager reports through the ref flag.
            this.CurrentOffset.Copy(this.InsertMng.GetNewInsertPosition(this.CurrentOffset, this.IsTurnLockBearingSet, this.TurnLockBearing, ref changed));
            return changed;
        }

        /// <summary>
        /// steps
        /// 0 /1/ auto or manual create initial point
        /// 5 = purge on test
        /// 6=clear points
        /// 99 init new
        /// </summary>
        /// <param name="step"></param>
        /// <param name="UnderCut"></param>
        public void SetInsertVector(int step = 0, float vectorSegment = 0f, double dist = 0.0, bool UnderCut = false, bool isCrashSegment = false, PointD vect = null)
        {
            // Circular cutters keep no insert vectors.
            if (IsCircularCutter)
                return;
            // Any step creates a manager when none exists, and step 99 replaces an existing one.
            // The CutPosition wrappers return early when the manager is null, so they never create
            // it.
            if (this.InsertMng == null || step == 99)
                this.InsertMng = new CutInsertPositionManager(2);
            if (step == 99)
                return;
            if (step == 0)
            {
                // Step 0 asks the manager for a slot for the cutter offset around CurrentCentre. A
                // negative slot means nothing is stored.
                int slot = this.InsertMng.SetInsertVector(step, this.CutterOffsetPointD, this.CurrentCentre);
                if (slot <= -1)
                    return;
                this.InsertMng.SetInsertVector(slot, this.CutterOffsetPointD, false);
            }
            else if (step == 1)
            {
                // Step 1 also records the attempt and passes the bearing from the cutter offset to
                // CurrentCentre along with the segment data. The returned slot then receives the
                // point with its undercut flag.
                this.InsertMng.SetAttempts(step);
                int slot = this.InsertMng.SetInsertVector(step, (float)JaltaRa.SurveyMaths.bearing(this.CutterOffsetPointD, this.CurrentCentre), vectorSegment, dist, isCrashSegment, vect);
                if (slot <= -1)
                    return;
                this.InsertMng.SetInsertVector(slot, this.CutterOffsetPointD, UnderCut);
            }
            else
            {
                // Steps other than 0, 1, 5, 6 and 99 change nothing, apart from creating a missing
                // manager.
                if (step == 5)
                {
                    this.InsertMng.Purge(step);
                    return;
                }

                if (step == 6)
                {
                    this.InsertMng.Clear(this.CutterOffsetPointD, (double)this.CrashOffsetDistance);
                    return;
                }
            }
        }

        /// <summary>
        /// From locked to current query
        /// </summary>
        /// <param name="locked"></param>
        /// <param name="hardClear"></param>
        public void ClearLockedVertex(bool locked, bool hardClear)
        {
            // Resets the remembered bearing first, then makes sure LockedVertex exists before its
            // fields are reset. In the reverse order, the first call would dereference null.
            this.ClearLockedVertex(hardClear);
            this.VertexLocked = locked;
            GetLockedVertexPositionClear();
            this.LockedVertex.CrashVertexPair = "";
            this.LockedVertex.Ticks = 0;
            this.RedrawNowLockedVertex = false;
        }

        /// <summary>
        /// From current to locked query
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool SetLockedVertexPositionReason(string data)
        {
            // Counts calls while a vertex is locked. It returns true only once the count passes
            // TicksEndPoint[3] and no segment lies within the crash detection distance. At index
            // 5, any segment offset under 1.2 makes it return false even after enough ticks.
            ++this.LockedVertex.Ticks;
            bool enoughTicks = this.LockedVertex.Ticks > this.TicksEndPoint[3];
            if (enoughTicks)
            {
                for (int index = 0; index < this.SegmentOffsets.Length; ++index)
                {
                    if (Math.Abs(this.SegmentOffsets[index]) < (double)this.DistanceForCrashToBeDetected)
                        return false;
                }
            }
            return enoughTicks;
        }

        /// <summary>
        /// From locked to current
        /// </summary>
        /// <returns></returns>
        public bool GetLockedVertexPositionClear()
        {
            // Always returns false; its only effect is to create a zero PositionChange when none
            // exists.
            if (this.LockedVertex != null)
                return false;
            this.LockedVertex = new PositionChange(0.0, 0.0);
            return false;
        }

        public void ClearLockedVertex(bool hardClear)
        {
            // A soft clear remembers the current travel bearing, so IsLockedVertexOnHold can
            // compare later travel with it. A hard clear stores 10000, which reads as none, and
            // zeroes both unlock counters.
            this.LockedVertexBearingPrevious = !hardClear ? (double)this.LastTravelBearing : 10000.0;
            if (!hardClear)
                return;
            this.unlockVertexCounts[0] = this.unlockVertexCounts[1] = 0;
        }

        public bool IsLockedVertexAllowed(bool auto)
        {
            // Manual requests are always allowed. Automatic ones are refused under a turn lock,
            // near an arc, or when a segment is perpendicular and close.
            return !auto || !(this.IsTurnLockBearingSet | this.LockArcNearby) && !this.IsSegmentPerpAndClose();
        }

        public bool IsSegmentPerpAndClose()
        {
            for (int index = 0; index < this.SegmentPerpendicularsNoLock.Length; ++index)
            {
                // Close means within eight steps, which is 0.8 at index 5. Both segments being
                // close at once also counts.
                if (this.SegmentPerpendicularsNoLock[index] && Math.Abs(this.SegmentOffsets[index]) < (double)this.StepDistance * 8.0)
                    return true;
                if (Math.Abs(this.SegmentOffsets[0]) < (double)this.StepDistance * 8.0 && Math.Abs(this.SegmentOffsets[1]) < (double)this.StepDistance * 8.0)
                    return true;
            }
            return false;
        }

        public bool IsLockedVertexOnHold()
        {
            // With no remembered bearing, nothing is on hold.
            if (this.LockedVertexBearingPrevious > 999.0)
                return false;
            // Travel on the remembered line in either direction keeps the hold. Travel in exactly
            // the same direction (within 0.01 degrees) counts into slot 0, and anything else on
            // the line counts into slot 1. Once both counts exceed 1, for example after two
            // forward and two reverse readings, the hold is released until a hard clear resets the
            // counts.
            bool sameBearing = JaltaRa.SurveyMaths.issamebearingbothdirections(this.LockedVertexBearingPrevious, (double)this.LastTravelBearing, 1.0);
            if (sameBearing)
            {
                if (JaltaRa.SurveyMaths.issamebearing(this.LockedVertexBearingPrevious, (double)this.LastTravelBearing, 0.01))
                    ++this.unlockVertexCounts[0];
                else
                    ++this.unlockVertexCounts[1];
                if (this.unlockVertexCounts[0] > 1 && this.unlockVertexCounts[1] > 1)
                    return false;
            }
            return sameBearing;
        }

        /// <summary>
        /// 90 degree corners give oscillation fo locked vertexes
        /// </summary>
        /// <param name="lockedVertex"></param>
        /// <returns></returns>
        public bool IsLockedVertexContiguose(int lockedVertex)
        {
            // Accepts VertexInitialP2P or either neighbour, so a lock that flips between adjacent
            // vertices still matches.
            return lockedVertex == this.VertexInitialP2P || lockedVertex == this.VertexInitialP2P + 1 || lockedVertex == this.VertexInitialP2P - 1;
        }

        public bool IsLockedVertexCurrent(int lockedVertex)
        {
            return lockedVertex == this.VertexCurrent;
        }

        public void SetSerialTicks()
        {
            // Advances the Crash and HotSpot counters together.
            this.SetSerialTicks(CommonSettings.CSconstants.TickTimerType.Crash);
            this.SetSerialTicks(CommonSettings.CSconstants.TickTimerType.HotSpot);
        }

        public void SetSerialTicks(CommonSettings.CSconstants.TickTimerType timerType)
        {
            ++this.SerialTicks[(int)timerType];
        }

        public void SetSerialTicksAll()
        {
            for (int index = 0; index < this.SerialTicks.Length; ++index)
                ++this.SerialTicks[index];
        }

        /// <summary>
        /// Reports elapsed only when the count exceeds its limit, and that same call restarts the
        /// count at zero. Each call that returns true therefore consumes that expiry.
        /// </summary>
        public bool IsTimerOver(CommonSettings.CSconstants.TickTimerType timerType)
        {
            if (this.SerialTicks[(int)timerType] <= this.TicksEndPoint[(int)timerType])
                return false;
            this.SerialTicks[(int)timerType] = 0;
            return true;
        }

        public void ClearSerialTicks(CommonSettings.CSconstants.TickTimerType timerType)
        {
            this.SerialTicks[(int)timerType] = 0;
        }

        public bool IsHotSpotSleeping()
        {
            // When hot spots are not allowed, it never sleeps.
            if (!this.HotSpotAllowed)
                return false;
            bool sleeping = false;
            // The check runs only when the Crash timer elapses. Sleeping means the hot spot is
            // green and the offset has moved less than 3.0 since the previous sample, and the
            // sample point is updated afterwards.
            if (this.IsTimerOver(CommonSettings.CSconstants.TickTimerType.Crash))
            {
                if (this.HotSpotGreen && this.CurrentOffset.Length(this.HotSpotLocationPrevious) < 3.0)
                    sleeping = true;
                this.ClearSerialTicks(CommonSettings.CSconstants.TickTimerType.HotSpot);
                this.HotSpotLocationPrevious.Copy(this.CurrentOffset);
            }
            return sleeping;
        }

        public double AdjustCutPathDiameter(double diameter)
        {
            // Scale factor by zoom band, checked from high to low. Zoom 100 falls through to 0.98,
            // zoom 1500 gives 1.0, zoom 5000 already matches the first band and gets 1.025, and
            // zoom 75 or less gives 0.975.
            if (this.CurrentZoomShown > 4000)
                return diameter * 1.025;
            if (this.CurrentZoomShown > 3000)
                return diameter * 1.02;
            if (this.CurrentZoomShown > 2000)
                return diameter * 1.015;
            if (this.CurrentZoomShown > 1000)
                return diameter * 1.0;
            if (this.CurrentZoomShown > 5000)
                return diameter * 0.99;
            if (this.CurrentZoomShown > 250)
                return diameter * 0.985;
            if (this.CurrentZoomShown > 125)
                return diameter * 0.985;
            if (this.CurrentZoomShown > 100)
                return diameter * 0.98;
            return this.CurrentZoomShown > 75 ? diameter * 0.98 : diameter * 0.975;
        }

        public void SetOffsetLocked(double offset, double bearing)
        {
            // Forced: replaces OffsetDistance unless the two magnitudes already match within
            // 0.001. The bearing is not stored.
            this.SetOffset((double)(float)offset, (float)bearing, true);
        }

        public void SetOffsetOnly(double offset, double bearing)
        {
            // Unforced: only an offset of smaller magnitude replaces OffsetDistance.
            this.SetOffset((double)(float)offset, (float)bearing, false);
        }

        public void SetOffsetCrashOnly(double offset, double bearing)
        {
            // With the base thresholds, an offset passes only when it lies within
            // DistanceForCrashToBeDetected, because the window is half that distance. A passing
            // offset is then forced in.
            if (!this.IsCrashApproaching(offset) && Math.Abs(offset) >= this.StepDistanceWindow)
                return;
            this.SetOffset(offset, (float)bearing, true);
        }

        private void SetOffset(double offset, float bearing, bool force)
        {
            this.SetOffset((float)offset, force);
        }

        public virtual void SetOffsetCrashOffset(
          double offset,
          double bearing,
          double crashOffset)
        {
            this.SetOffsetCrashOffset((float)offset, (float)bearing, (float)crashOffset);
        }

        public virtual void SetOffsetCrashOffset(float offset, float bearing, float crashOffset)
        {
            // The offset goes in unforced, but the crash offset always overwrites the stored one,
            // even with zero.
            this.SetOffset(offset, false);
            this.CrashOffsetDistance = crashOffset;
        }

        private bool SetOffset(float offset, bool force)
        {
            // Keeps the signed offset with the smallest magnitude seen. Starting from 0.4, a new
            // -0.3 replaces it, 0.5 replaces it only when forced, and 0.4005 is ignored either way
            // because it is equal within 0.001.
            if (JaltaRa.SurveyMaths.isequal((double)Math.Abs(offset), (double)Math.Abs(this.OffsetDistance), 0.001))
                return false;
            if (!force && !((double)Math.Abs(offset) < (double)Math.Abs(this.OffsetDistance)))
                return false;
            this.OffsetDistance = offset;
            return true;
        }

        public void SetInitialOffsetAndBearing(float bearing)
        {
            // Large starting values let the first real measurement win the minimum tests in
            // SetOffset and SetDirectDistance. Segment offsets of 9999 sit outside every proximity
            // threshold until SetSegmentOffsets writes real ones.
            this.OffsetDistance = 9999999f;
            this.DistanceDirect = 9999999.0;
            // A crash override in progress keeps its crash offset.
            if (!this.CrashArrowOverride)
                this.CrashOffsetDistance = 0.0f;
            for (int index = 0; index < this.SegmentOffsets.Length; ++index)
                this.SegmentOffsets[index] = 9999.0;
            for (int index = 0; index < this.SegmentPerpendiculars.Length; ++index)
                this.SegmentPerpendiculars[index] = false;
            for (int index = 0; index < this.SegmentPerpendicularsNoLock.Length; ++index)
                this.SegmentPerpendicularsNoLock[index] = false;
            // Creates BestBearing if missing, because later bearing code dereferences it without
            // checking.
            if (this.BestBearing == null)
                this.BestBearing = new CutBearing();
        }

        public void SetTooFarAway(float travelBearing)
        {
            // Resets the measurements and crash state, then hides every element and counts the
            // pass as skipped.
            this.SetInitialOffsetAndBearing(travelBearing);
            this.SetInitialCrashTests();
            this.SetTooFarAway();
        }

        public void SetTooFarAway()
        {
            this.TooFarAway = true;
            this.SetState(CutState.HideAll);
            this.LockArrowToTargetAc = false;
            this.PaintData.IsArrowVisible = false;
            this.SetStats(false, false, true);
        }

        public void SetDirectDistance(double dist1, double dist2)
        {
            // Keeps the minimum of the stored value and both candidates.
            if (dist1 < this.DistanceDirect)
                this.DistanceDirect = dist1;
            if (dist2 >= this.DistanceDirect)
                return;
            this.DistanceDirect = dist2;
        }

        /// <summary>
        /// From Current to Locked
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="betweenSegmentVerticesNow"></param>
        /// <param name="segment"></param>
        public virtual void SetOffsetCloseBy(double offset, bool betweenSegmentVerticesNow, int segment)
        {
            // Every call updates IsOffsetPerpendicular. Only segment 1 or 2 updates its own
            // close-by flag, using the early detection range.
            this.IsOffsetPerpendicular = betweenSegmentVerticesNow;
            if (segment == 1)
                this.IsOffsetPerpendicularAndCloseBy1 = this.IsOffsetPerpendicular && this.IsCloseBy(offset);
            if (segment != 2)
                return;
            this.IsOffsetPerpendicularAndCloseBy2 = this.IsOffsetPerpendicular && this.IsCloseBy(offset);
        }

        public virtual void SetSegmentIsOnTheLeft(CutPathManager pathMng, double offset)
        {
        }

        public double GetTrueOffset()
        {
            // Perpendicular offsets use the signed OffsetDistance; otherwise the unsigned direct
            // distance is returned.
            return this.IsOffsetPerpendicular ? this.OffsetDistance : this.DistanceDirect;
        }

        public void SetLastTravelBearing(float brg)
        {
            // Travel counts as steady within 5 degrees. Any larger change restarts the count at
            // -3, so 14 steady readings are needed to exceed 10.
            if (JaltaRa.SurveyMaths.issamebearing((double)brg, (double)this.LastTravelBearing, 5.0))
                ++this.countSameTravelBearing;
            else
                this.countSameTravelBearing = -3;
            this.LastTravelBearing = brg;
            // Plain mean of the last four readings plus the new one: 10, 12, 14 and 16 with a new
            // 18 average 14. On the first call, a reading of 20 averages with four zeros to give
            // 4.
            this.LastTravelBearingAvg = (this.travels[0] + this.travels[1] + this.travels[2] + this.travels[3] + brg) / 5f;
            this.travels[0] = this.travels[1];
            this.travels[1] = this.travels[2];
            this.travels[2] = this.travels[3];
            this.travels[3] = brg;
        }

        public void SetLastBearingToWork(
          float[] targetBearing,
          double[] offset,
          bool betweenFirst,
          bool betweenSecond)
        {
            int index = 0;
            bool[] alignedWithTravel = new bool[2];
            // A segment is aligned when its bearing lies within 10 degrees either side of the
            // travel bearing. segmentsAligned applies the same test between the two segments.
            alignedWithTravel[0] = (double)JaltaRa.SurveyMaths.delta_brg_signed(targetBearing[0], this.LastTravelBearing) > -10.0 && (double)JaltaRa.SurveyMaths.delta_brg_signed(targetBearing[0], this.LastTravelBearing) < 10.0;
            alignedWithTravel[1] = (double)JaltaRa.SurveyMaths.delta_brg_signed(targetBearing[1], this.LastTravelBearing) > -10.0 && (double)JaltaRa.SurveyMaths.delta_brg_signed(targetBearing[1], this.LastTravelBearing) < 10.0;
            bool segmentsAligned = (double)JaltaRa.SurveyMaths.delta_brg_signed(targetBearing[0], targetBearing[1]) > -10.0 && (double)JaltaRa.SurveyMaths.delta_brg_signed(targetBearing[0], targetBearing[1]) < 10.0;
            // Case where the point is between both segments' vertices and at least one segment is
            // not aligned. Segment 1 is chosen when segment 0 is aligned and segment 1 is in early
            // range. Segment 0 is chosen when segment 1 is aligned and segment 0 is in crash
            // range. Otherwise the nearer segment is chosen.
            if ((betweenFirst & betweenSecond) && (!alignedWithTravel[0] || !alignedWithTravel[1]))
            {
                if (alignedWithTravel[0] && this.IsCrashApproachingFar(offset[1]))
                {
                    index = 1;
                    if (this.IsCircularCutter)
                        this.SetCrashOverride(offset[1], "Circ", targetBearing[1]);
                }
                else if (alignedWithTravel[1] && this.IsCrashApproaching(offset[0]))
                    index = 0;
                else
                    index = Math.Abs(offset[0]) < Math.Abs(offset[1]) ? 0 : 1;
            }
            else if (betweenSecond)
            {
                // Only between segment 1's vertices: work toward segment 1.
                index = 1;
            }
            else if (betweenFirst && this.IsCrashApproaching(offset[1]) && !segmentsAligned)
            {
                // Only between segment 0's vertices, but segment 1 is in crash range and more than
                // 10 degrees off segment 0. Segment 1 is chosen, and circular cutters also raise a
                // crash override.
                index = 1;
                if (this.IsCircularCutter)
                    this.SetCrashOverride(offset[1], "circ", targetBearing[1]);
            }
            // The work bearing is perpendicular to the chosen segment. A bearing of 40 with an
            // offset of 0.3 gives -50 when travel follows the path and 130 when it does not,
            // before SurveyMaths.degrees is applied.
            this.BearingToWork = JaltaRa.SurveyMaths.degrees(targetBearing[index] + (float)((this.pathInSameDirectionAsHeading ? 1 : -1) * (offset[index] > 0.0 ? -90 : 90)));
        }

        /// <summary>From Locked to Current</summary>
        /// <param name="pathOffsetIsOutside"></param>
        /// <param name="directionMatchsPath"></param>
        /// <param name="vertForward"></param>
        /// <param name="lathe"></param>
        /// <param name="setPlusMinus"></param>
        public void SetScaleBearingAndUnderCutPortOrStarboard(
          bool pathOffsetIsOutside,
          bool directionMatchsPath,
          bool vertForward,
          bool lathe,
          bool setPlusMinus)
        {
            // Lathes always treat the offset as outside.
            this.pathOffsetOutside = lathe || pathOffsetIsOutside;
            this.SetTargetBearingScale(pathOffsetIsOutside, vertForward);
            // A turn lock freezes the readout and both direction flags.
            if (!this.IsTurnLockBearingSet)
            {
                this.BearingReadout = this.TargetPathBearing;
                // Inside an arc, both direction flags are forced true and the locked flag is not
                // taken from vertForward.
                if (this.InsideArcNow)
                {
                    this.pathInSameDirectionAsHeading = true;
                    this.pathInSameDirectionAsHeadingLocked = true;
                    setPlusMinus = false;
                }
                else
                    this.pathInSameDirectionAsHeading = directionMatchsPath;
                if (setPlusMinus)
                {
                    this.pathInSameDirectionAsHeadingLocked = vertForward;
                    this.TargetRotationArrowTest = 9999f;
                }
            }
            // The shift restarts at zero on each call, so a branch below must set it for the crash
            // arrow to move.
            this.CrashTargetScreenShift = 0.0f;
            // abest1 is the offset without any crash adjustment; abest2 is the offset that may use
            // the crash offset.
            double abest1 = Math.Abs(this.GetBestOffsetDistance(false));
            double abest2 = Math.Abs(this.GetBestOffsetDistance());
            bool crashOffsetValid = this.IsCrashOffsetDistanceValid;
            bool crashFarArrowVisible = this.CrashFarArrowVisible;
            // The base IsCrashNearAborted returns false. An override that aborts drops the crash
            // offset and falls into the far-arrow branch using the plain offset.
            if (this.IsCrashNearAborted(crashOffsetValid || this.IsTurnLockBearingSet))
            {
                this.CrashOffsetDistance = 0.0f;
                crashOffsetValid = false;
                this.CrashUnderCutNow = false;
                crashFarArrowVisible = true;
                abest2 = abest1;
            }
            if (crashOffsetValid)
            {
                // An offset beyond two steps shows the crash arrow when it is within
                // StepDistanceForCrash or under 12 steps, shifted 26 units per step. At a step of
                // 0.1, an offset of 0.5 gives 130 times ConsoleScaleY. Otherwise the arrow state
                // is left as it was, with zero shift.
                if (Math.Abs(abest2) > (double)this.StepDistance * 2.0)
                {
                    int crashSteps = (int)(abest2 / (double)this.StepDistance);
                    if (abest2 < (double)this.StepDistanceForCrash || crashSteps < 12)
                    {
                        this.SetState(CutState.ShowCrashArrow);
                        this.CrashTargetScreenShiftPrior = this.CrashTargetScreenShift = (float)(26.0 * (abest2 / (double)this.StepDistance) * (double)this.ConsoleScaleY);
                    }
                }
            }
            else if (crashFarArrowVisible && !JaltaRa.SurveyMaths.iszero(this.CrashFarOffset))
            {
                // The far-arrow shift uses the step count clamped to the range 7 to 20, at 15
                // units per step. At a step of 0.1, a far offset of 3.0 gives 300 and 0.3 gives
                // 105, both times ConsoleScaleY.
                int farSteps = (int)(Math.Abs(this.CrashFarOffset) / (double)this.StepDistance);
                if (farSteps > 20)
                    farSteps = 20;
                this.SetState(CutState.ShowCrashArrow);
                this.CrashTargetScreenShiftPrior = this.CrashTargetScreenShift = (float)(15 * (farSteps > 7 ? farSteps : 7) * (double)this.ConsoleScaleY);
            }
            else if (crashFarArrowVisible && !JaltaRa.SurveyMaths.iszero((double)this.CrashTargetScreenShiftPrior) && !this.IsTurnLockBearingSet)
            {
                // Without a new distance, the last shift is reused so the arrow holds its place,
                // unless a turn lock is set.
                this.SetState(CutState.ShowCrashArrow);
                this.CrashTargetScreenShift = this.CrashTargetScreenShiftPrior;
            }
            else
                this.SetState(CutState.HideCrashArrow);
            // With no crash offset and a double undercut, the rotation gap follows the manager's
            // best undercut instead.
            if (JaltaRa.SurveyMaths.iszero((double)this.CrashOffsetDistance) && this.IsDoubleUnderCutByInsertManager)
                abest2 = this.GetBestUnderCut;
            this.SetRotationGapAdjustment(abest2, (double)this.CrashOffsetDistance);
        }

        public virtual void SetTargetBearingScale(bool pathOffsetNegative, bool vertForward)
        {
        }

        public virtual bool IsCrashNearAborted(bool crashInProgress)
        {
            return false;
        }

        /// <summary>
        /// From current to locked set
        /// </summary>
        /// <param name="actualOffsetAbs"></param>
        /// <param name="crashOffsetDistance"></param>
        public virtual void SetRotationGapAdjustment(double actualOffsetAbs, double crashOffsetDistance)
        {
            // The gap stays at 72 degrees when the offset is eight or more steps away and no crash
            // offset is set; in that case both the indicator and the arrow are hidden.
            this.ScaleRotationGapDegrees = 72f;
            int steps = (int)(actualOffsetAbs / (double)this.StepDistance);
            if (actualOffsetAbs >= (double)this.StepDistance && steps >= 8 && JaltaRa.SurveyMaths.iszero(crashOffsetDistance))
            {
                this.SetState(CutState.HideIndicator);
                this.SetState(CutState.HideArrow);
            }
            else
            {
                // Otherwise each step adds 7 degrees of gap and 50 units of shift. At a step of
                // 0.1, an offset of 0.3 gives 21 degrees and 150 times ConsoleScaleY. With a crash
                // offset set, far offsets are not hidden and the gap can exceed 72.
                this.ScaleRotationGapDegrees = (float)(3.5 * actualOffsetAbs / (double)this.StepDistance * 2.0);
                this.ScaleScreenShift = (float)(50.0 * (actualOffsetAbs / (double)this.StepDistance) * (double)this.ConsoleScaleY);
                this.SetState(CutState.ShowArrow);
                // The arrow is shown from here on, but the indicator only within six steps. At six
                // steps or more, the indicator state is left unchanged.
                if (actualOffsetAbs >= (double)this.StepDistance * 6.0)
                    return;
                this.SetState(CutState.ShowIndicator);
            }
        }

        public virtual void SetTargetFinalRotationAdjustmentByCutter(bool crashInProgress)
        {
        }

        /// <summary>
        /// from locked to current
        /// </summary>
        /// <param name="actualOffset"></param>
        /// <param name="bearingtravelReadouts"></param>
        /// <param name="offsetPoint"></param>
        /// <param name="vertexLock"></param>
        /// <param name="lockedBearing"></param>
        public virtual void SetTargetFinalRotationAdjustment(
          double actualOffset,
          double bearingtravelReadouts,
          PointD offsetPoint,
          bool vertexLock,
          double lockedBearing)
        {
            // The readout starts from the travel-based bearing. Inside an arc, or while the arrow
            // is locked to the arc target, the arc bearing replaces it and any crash approach on
            // BestBearing is cleared.
            this.BearingReadout = (float)bearingtravelReadouts;
            if (this.BestBearing == null)
                this.BestBearing = new CutBearing();
            if (this.InsideArcNow || this.LockArrowToTargetAc)
            {
                this.BearingReadout = this.GetBearingMatchedToTravel(this.TargetPathBearingAc, true);
                this.BestBearing.ClearCrashApproach(this.BearingReadout);
            }
            // The centre circle takes the readout before normalisation and before any crash
            // adjustment.
            this.CentreCircleOffsetBearing = this.BearingReadout;
            this.CentreCircleOffsetDistance = (float)Math.Abs(this.OffsetDistance);
            this.BearingReadout = JaltaRa.SurveyMaths.degrees(this.BearingReadout);
            // Under a crash approach or a turn lock, BestBearing.SetCrashApproach produces the
            // readout. It is given the turn-lock bearing when one is set, otherwise the crash
            // override bearing, with the prior bearing as its second input. A crash flagged as too
            // early is skipped unless a turn lock holds.
            if (this.IsCrashDistanceSetOrApproaching && !this.CrashArrowOverrideTooEarly || this.IsTurnLockBearingSet)
                this.BearingReadout = this.BestBearing.SetCrashApproach(!this.IsTurnLockBearingSet ? this.CrashBearingOverride : this.TurnLockBearing, this.CrashPriorBearingOverride);
            else if (!this.InsideArcNow && !this.LockArrowToTargetAc)
                this.BearingReadout = this.GetBearingMatchedToTravel(this.GetBestBearing(this.BearingReadout), false);
            // Inside an arc, the arc bearing wins even over a turn lock.
            if (this.InsideArcNow && this.IsTurnLockBearingSet)
                this.BearingReadout = this.GetBearingMatchedToTravel(this.TargetPathBearingAc, true);

            JaltaRa.SurveyMaths.delta_brg(this.LastTravelBearingAvg, this.TargetPathBearingSave);
            // Hysteresis on the saved bearing: readouts within 45 degrees count up, the first miss
            // after a run of hits resets the count to 0, and further misses count down.
            bool nearSavedBearing = JaltaRa.SurveyMaths.delta_brg(this.BearingReadout, this.TargetPathBearingSave) < 45f;
            if (nearSavedBearing)
                ++this.SameQuadCount;
            else if (this.SameQuadCount > 0)
                this.SameQuadCount = 0;
            else
                --this.SameQuadCount;

            // The saved bearing moves only when the readout is near it, or after six misses in a
            // row (count below -5). An accepted far readout more than 120 degrees from average
            // travel is reversed first.
            if (nearSavedBearing || this.SameQuadCount > 0 || this.SameQuadCount < -5)
            {
                if (!nearSavedBearing && (double)JaltaRa.SurveyMaths.delta_brg(this.BearingReadout, this.LastTravelBearingAvg) > 120.0)
                    this.BearingReadout = JaltaRa.SurveyMaths.degrees(180f + this.BearingReadout);
                this.TargetPathBearing = this.TempData.TargetRotationArrow = this.TempData.TargetRotationIndicator = this.BearingReadout;
                this.TargetPathBearingSave = this.BearingReadout;
                if (this.SameQuadCount < 0)
                    this.SameQuadCount = 0;
            }
            else if (!nearSavedBearing && this.SameQuadCount > -5)
            {
                // Misses 1 to 4 steer the displayed rotation and TargetPathBearing but keep
                // TargetPathBearingSave; readouts more than 90 degrees off average travel are
                // reversed. The fifth miss (count -5) updates nothing.
                if ((double)JaltaRa.SurveyMaths.delta_brg(this.BearingReadout, this.LastTravelBearingAvg) > 90.0)
                    this.BearingReadout = JaltaRa.SurveyMaths.degrees(180f + this.BearingReadout);
                this.TempData.TargetRotationIndicator = this.BearingReadout;
                this.TempData.TargetRotationArrow = this.TempData.TargetRotationIndicator;
                this.TargetPathBearing = this.TempData.TargetRotationArrow;
            }
            // Outside the window (0.65 at index 5), the arrow simply follows average travel and
            // the setting position is not refreshed.
            if (!this.IsOffsetInWindow(actualOffset))
            {
                this.TempData.TargetRotationArrow = this.LastTravelBearingAvg;
            }
            else
            {
                // The base GetUnderCutOverride reports no undercut.
                bool reversedArc = false;
                bool underCut = this.GetUnderCutOverride(ref reversedArc);
                bool travelMatchsPath = true;
                if (this.BestSettingPos != null)
                {
                    // When the target and arc bearings share a line within 15 degrees, travel
                    // matches the path only if they point within 95 degrees of each other. Under a
                    // turn lock, the position's own verdict is kept.
                    travelMatchsPath = this.BestSettingPos.TravelMatchsPath;
                    if (!this.IsTurnLockBearingSet && JaltaRa.SurveyMaths.issamebearingbothdirections((double)this.TargetPathBearing, (double)this.TargetPathBearingAc, 15.0))
                        travelMatchsPath = (double)JaltaRa.SurveyMaths.delta_brg(this.TargetPathBearing, this.TargetPathBearingAc) < 95.0;
                    this.BestSettingPos.SetSwing(this.ScaleRotationGapDegrees, travelMatchsPath, this.pathOffsetOutside, this.IsTurnLockBearingSet);
                    this.BestSettingPos.SetArrow(actualOffset, this.TempData.TargetRotationArrow, this.IsCircularCutter);
                }
                else
                    this.BestSettingPos = new CutIndicatorPosition(this.ScaleRotationGapDegrees, actualOffset, this.TempData.TargetRotationArrow, this.IsCircularCutter, this.pathOffsetOutside, this.IsTurnLockBearingSet);
                this.BestSettingPos.IsUnderCutSegment = underCut;
                this.BestSettingPos.TurnLockOrCrashActive = this.IsTurnLockBearingSet || this.IsCrashDistanceSetOrApproaching;
                // Chooses the bearing for the segment lookup. When a turn lock's bearing matches
                // the current bearing, segment 0's bearing is used; otherwise
                // GetBestBearing(false) decides.
                float currentBearing = this.GetBestCurrentBearing(this.TargetPathBearingAc);
                if (this.IsTurnLockBearingSet && JaltaRa.SurveyMaths.issamebearing((double)currentBearing, (double)this.TurnLockBearing, 0.01))
                    currentBearing = this.SegmentBearings[0];
                else
                    currentBearing = this.GetBestBearing(false);
                // With a vertex lock and the arrow, arc and locked bearings all on one line within
                // 1 degree, the locked heading flag follows whether the arrow points the same way
                // as the arc.
                if (vertexLock && JaltaRa.SurveyMaths.issamebearingbothdirections((double)this.TempData.TargetRotationArrow, (double)this.TargetPathBearingAc, 1.0) && JaltaRa.SurveyMaths.issamebearingbothdirections(lockedBearing, (double)this.TargetPathBearingAc, 1.0))
                {
                    bool arrowAgainstArc = !JaltaRa.SurveyMaths.issamebearing((double)this.TempData.TargetRotationArrow, (double)this.TargetPathBearingAc, 1.0);
                    if (arrowAgainstArc && this.pathInSameDirectionAsHeadingLocked)
                        this.pathInSameDirectionAsHeadingLocked = false;
                    else if (!this.pathInSameDirectionAsHeadingLocked && !arrowAgainstArc)
                        this.pathInSameDirectionAsHeadingLocked = true;
                }
                // Biases the arrow toward the two consecutive segments found around the offset
                // point, then lets the cutter-specific hook adjust the rotation.
                this.BestSettingPos.SetArrowBiasToLine(offsetPoint, this.GetCurrentSegments(offsetPoint, currentBearing, vertexLock, lockedBearing), this.StepDistance, this.IsCrashOffsetDistanceValid || this.IsTurnLockBearingSet, this.InsideArcNow, travelMatchsPath, this.IsArcTravelReversed());
                this.SetTargetFinalRotationAdjustmentByCutter(this.IsCrashDistanceSetOrApproaching);
            }
        }

        public virtual bool IsArcTravelReversed()
        {
            return false;
        }

        public virtual bool IsOffsetInWindow(double offset)
        {
            // Window plus a 0.05 margin: 0.65 at index 5.
            return Math.Abs(offset) < (double)this.StepDistanceWindow + 0.05;
        }

        /// <summary>From current to locked</summary>
        /// <param name="brg"></param>
        /// <param name="brgAc"></param>
        /// <param name="offset"></param>
        /// <param name="type"></param>
        /// <param name="perp"></param>
        /// <param name="perpNoLock"></param>
        /// <param name="ix"></param>
        public void SetSegmentOffsets(float brg, float brgAc, double offset, char type, bool perp, bool perpNoLock, int ix)
        {
            // ix must be 0 or 1, since all six arrays hold two slots.
            this.SegmentBearingsAc[ix] = brgAc;
            this.SegmentBearings[ix] = brg;
            this.SegmentOffsets[ix] = offset;
            this.SegmentTypes[ix] = type;
            this.SegmentPerpendiculars[ix] = perp;
            this.SegmentPerpendicularsNoLock[ix] = perpNoLock;
        }

        public int GetBestVertex()
        {
            // Takes the new vertex when there is no history (-1), when it repeats the last one, or
            // when it jumps by more than one.
            if (this.VertexHistoryList[0] == -1 || this.VertexHistoryList[0] == this.VertexCurrent || Math.Abs(this.VertexCurrent - this.VertexHistoryList[0]) > 1)
                return this.SetVertexCurrent(this.VertexCurrent);
            // For adjacent vertices, a forward locked heading keeps the higher index and a reverse
            // heading the lower one. Going from history 4 to current 5 gives 5 forward and 4 in
            // reverse.
            if (!this.GetBestHeading())
                return this.VertexCurrent >= this.VertexHistoryList[0] ? this.SetVertexCurrent(this.VertexHistoryList[0]) : this.SetVertexCurrent(this.VertexCurrent);
            return this.VertexCurrent <= this.VertexHistoryList[0] ? this.SetVertexCurrent(this.VertexHistoryList[0]) : this.SetVertexCurrent(this.VertexCurrent);
        }

        private int SetVertexCurrent(int vert)
        {
            // Records the choice as history and counts it.
            this.VertexCurrent = this.VertexHistoryList[0] = vert;
            ++this.VertexHistoryCounts[0];
            return this.VertexCurrent;
        }

        public bool IsDoubleUnderCut(bool underCut)
        {
            // A double undercut needs both segment offsets negative, a circular cutter,
            // DistanceDirect under half the detection distance (0.6 at index 5), and segment 1 not
            // perpendicular.
            int negativeOffsetCount = 0;
            for (int index = 0; index < this.SegmentOffsets.Length; ++index)
                negativeOffsetCount += this.SegmentOffsets[index] < 0.0 ? 1 : 0;
            return underCut && this.IsCircularCutter && this.DistanceDirect * 2.0 < (double)this.DistanceForCrashToBeDetected && negativeOffsetCount == 2 && !this.SegmentPerpendiculars[1];
        }

        public bool IsBestOffsetDistanceValid()
        {
            double bestOffset = Math.Abs(this.GetBestOffsetDistance());
            // Case of two '1' segments that are not both perpendicular. A perpendicular segment
            // within half the detection distance validates at once. A best offset equal to a
            // non-perpendicular segment's offset invalidates, unless a crash offset is
            // approaching.
            if (SegmentTypes[0] == '1' && SegmentTypes[1] == '1' && (!this.SegmentPerpendiculars[0] || !this.SegmentPerpendiculars[1]))
            {
                for (int index = 0; index < this.SegmentOffsets.Length; ++index)
                {
                    if (this.SegmentPerpendiculars[index] && this.IsCrashApproaching(Math.Abs(this.SegmentOffsets[index]) * 2.0))
                        return true;
                }
                for (int index = 0; index < this.SegmentOffsets.Length; ++index)
                {
                    double segmentOffset = Math.Abs(this.SegmentOffsets[index]);
                    if (JaltaRa.SurveyMaths.isequal(bestOffset, segmentOffset, 0.01) && !this.SegmentPerpendiculars[index] && !this.IsCrashApproaching((double)this.CrashOffsetDistance))
                        return false;
                }
            }
            // Otherwise the best offset is valid when it lies within the detection distance.
            return this.IsCrashApproaching(bestOffset);
        }

        public virtual bool GetUnderCutOverride(ref bool reversedArc)
        {
            return false;
        }

        public bool IsLockedBearing(float brg)
        {
            return this.IsTurnLockBearingSet && JaltaRa.SurveyMaths.issamebearingbothdirections((double)brg, (double)this.TurnLockBearing, 1.0);
        }

        public virtual VectorPathSegment[] GetCurrentSegments(PointD offsetPoint, float currentBearing, bool lockedVertex, double lockedBearing)
        {
            int foundIndex = -1;
            int segmentIndex = 0;
            // With a vertex lock: take the first line segment on the current bearing within 5
            // degrees that is also in early range.
            if (lockedVertex)
            {
                foreach (VectorPathSegment pathSegment in this.PathSegments)
                {
                    if (pathSegment != null && pathSegment.IsLine && pathSegment.IsSameBearing((double)currentBearing, 5.0) && this.IsCrashApproachingFar(Math.Abs(pathSegment.GetOffsetDistance(offsetPoint))))
                    {
                        foundIndex = segmentIndex;
                        break;
                    }
                    ++segmentIndex;
                }
            }
            else if (this.InsideArcNow)
            {
                // Inside an arc: take the first segment whose included angle holds the point.
                foreach (VectorPathSegment pathSegment in this.PathSegments)
                {
                    if (pathSegment != null && pathSegment.IsIncludedAngle(offsetPoint))
                    {
                        foundIndex = segmentIndex;
                        break;
                    }
                    ++segmentIndex;
                }
            }
            else
            {
                // Crash line search. Index 0 wins when it qualifies and is not an arc. A later
                // segment wins when nothing has been found yet, or when it is nearer and is being
                // approached along LastTravelBearing.
                if (this.CrashSegmentLine)
                {
                    double nearestOffset = 99999.0;
                    foreach (VectorPathSegment pathSegment in this.PathSegments)
                    {
                        if (pathSegment != null && pathSegment.IsSameBearing((double)currentBearing, 5.0))
                        {
                            double segmentOffset = Math.Abs(pathSegment.GetOffsetDistance(offsetPoint));
                            if (this.IsCrashApproachingFar(segmentOffset) && (segmentIndex != 0 || !pathSegment.IsArc) && (segmentIndex == 0 || foundIndex == -1 || segmentOffset < nearestOffset && pathSegment.IsApproaching(offsetPoint, (double)this.LastTravelBearing)))
                            {
                                foundIndex = segmentIndex;
                                nearestOffset = segmentOffset;
                            }
                        }
                        ++segmentIndex;
                    }
                }
            }
            // If nothing is found, use the first non-arc segment, or segments 1 and 2 when every
            // segment is an arc or missing.
            if (foundIndex == -1)
            {
                segmentIndex = 0;
                foreach (VectorPathSegment pathSegment in this.PathSegments)
                {
                    if (pathSegment != null && !pathSegment.IsArc)
                    {
                        foundIndex = segmentIndex;
                        break;
                    }
                    ++segmentIndex;
                }
                if (foundIndex == -1)
                    return new VectorPathSegment[2]
                    {
                        this.PathSegments[1],
                        this.PathSegments[2]
                    };
            }
            // Returns the found segment and the next one; an index above 2 falls back to segments
            // 1 and 2. Found 1 gives [1],[2], and found 4 also gives [1],[2].
            return foundIndex > 2 ? new VectorPathSegment[2]
            {
                this.PathSegments[1],
                this.PathSegments[2]
            } : new VectorPathSegment[2]
            {
                this.PathSegments[foundIndex],
                this.PathSegments[foundIndex + 1]
            };
        }

        public virtual bool IsPositionCloseToVertex(PointD offsetPoint)
        {
            return false;
        }

        public virtual float GetCurrentSegmentBearingAc(ref char type)
        {
            // When exactly one segment is perpendicular, its bearing and type are returned.
            if (!this.SegmentPerpendiculars[0] || !this.SegmentPerpendiculars[1])
            {
                for (int index = 0; index < this.SegmentOffsets.Length; ++index)
                {
                    if (this.SegmentPerpendiculars[index])
                    {
                        type = this.SegmentTypes[index];
                        JaltaRa.SurveyMaths.issamebearing(0.0, (double)this.SegmentBearings[index], 1.0);
                        return this.SegmentBearings[index];
                    }
                }
            }
            // Otherwise the target bearing is returned, with the type of a segment matching it
            // within 0.01 degrees, or '9' when none matches.
            type = '9';
            for (int index = 0; index < this.SegmentBearings.Length; ++index)
            {
                if (JaltaRa.SurveyMaths.issamebearing((double)this.TargetPathBearing, (double)this.SegmentBearings[index], 0.01))
                {
                    type = this.SegmentTypes[index];
                    break;
                }
            }
            return this.TargetPathBearing;
        }

        public virtual float GetBestBearing(bool lockedVertexSet)
        {
            if (lockedVertexSet)
            {
                // With a locked vertex, a missing remembered bearing is seeded from
                // TurnLockBearing. The bearing is then matched to travel and snapped to a segment
                // line, giving 135 when no segment matches.
                if (this.LockedVertexBearingPrevious > 999.0)
                    this.LockedVertexBearingPrevious = (double)this.TurnLockBearing;
                return this.GetBearingMatchedToSegments(this.GetBearingMatchedToTravel((float)this.LockedVertexBearingPrevious));
            }
            if (this.IsTurnLockBearingSet)
                return this.GetBearingMatchedToTravel(this.TurnLockBearing);
            // The worker can set the turn-lock bearing, so a second call after a near-zero result
            // can return a different bearing.
            float brg = this.GetBestBearingWorker();
            if (JaltaRa.SurveyMaths.issamebearing((double)brg, 0.0, 1.0))
                brg = this.GetBestBearingWorker();
            return this.GetBearingMatchedToTravel(brg);
        }

        public virtual void SetSignedOffsetAndBearing(double offset, double bearing)
        {
        }

        public virtual double GetFinalSignedOffset()
        {
            return 0.0;
        }

        public float GetBearingMatchedToTravel(float brg)
        {
            return this.GetBearingMatchedToTravel(brg, this.InsideArcNow);
        }

        /// <summary>
        /// The base class returns the bearing unchanged; derived classes can override this to align
        /// it with travel.
        /// </summary>
        public virtual float GetBearingMatchedToTravel(float brg, bool lockToArc)
        {
            return brg;
        }

        public float GetBearingNotMatchedToSegments(float brg)
        {
            return this.GetBearingMatchedToSegmentsWorker(brg, false);
        }

        public float GetBearingMatchedToSegments(float brg)
        {
            return this.GetBearingMatchedToSegmentsWorker(brg, true);
        }

        public float GetBearingMatchedToSegmentsWorker(float brg, bool matched)
        {
            // Finds the first segment on the same line within 1 degree in either direction. With
            // matched set it returns that segment's exact bearing, otherwise the other segment's
            // bearing; with no match it returns 135.
            int matchIndex = -1;
            for (int index = 0; index < this.SegmentBearings.Length; ++index)
            {
                if (JaltaRa.SurveyMaths.issamebearingbothdirections((double)brg, (double)this.SegmentBearings[index], 1.0))
                {
                    matchIndex = index;
                    break;
                }
            }
            if (matchIndex == -1)
                return 135f;
            return matched ? this.SegmentBearings[matchIndex] : JaltaRa.SurveyMaths.degrees(matchIndex == 0 ? this.SegmentBearings[1] : this.SegmentBearings[0]);
        }

        public float GetBearingMatchedToReadout(float brg)
        {
            // Returns the readout or its reverse, whichever lies within 90 degrees of brg. A
            // readout of 10 with brg 200 gives 190.
            return JaltaRa.SurveyMaths.delta_brg(this.BearingReadout, brg) < 90.0 ? this.BearingReadout : JaltaRa.SurveyMaths.degrees(this.BearingReadout + 180f);
        }

        public virtual float GetBearingReadout(CutPathManager pathMng)
        {
            // A hard vertex lock takes the path manager's locked bearing. Otherwise GetBestBearing
            // decides, given the soft lock flag.
            return pathMng.IsLockedVertexSetHard ? (float)this.GetBearingMatchedToTravel((float)pathMng.GetLockedVertexBearing()) : this.GetBestBearing(pathMng.IsLockedVertexSet);
        }

        public virtual void ClearBestBearing(double offset, double travelAvg)
        {
        }

        protected void TryClearBestBearing()
        {
            // Under a turn lock each call counts up; once the count passes 2, the next call clears
            // the lock. With the lock held throughout, the fourth call clears it.
            if (this.travelLockClearCnt > 2)
                this.ClearLockedBearing();
            else if (this.IsTurnLockBearingSet)
                ++this.travelLockClearCnt;
        }

        public virtual void ClearLockedBearing()
        {
            this.IsTurnLockBearingSet = false;
            this.travelLockClearCnt = 0;
        }

        public virtual bool IsPositionOnExtents(PointD pos)
        {
            // A circular cutter is always on the extents. Otherwise X or Y must match the display
            // position within 0.01.
            return this.IsCircularCutter || JaltaRa.SurveyMaths.isequal(this.CurrentDisplayPosition.X, pos.X, 0.01) || JaltaRa.SurveyMaths.isequal(this.CurrentDisplayPosition.Y, pos.Y, 0.01);
        }

        protected void SetBestBearingCrash(float currentbrg)
        {
            // When currentbrg lies on a segment line, the turn-lock bearing becomes the other
            // segment's bearing. The lock flag itself is not changed.
            for (int index = 0; index < this.SegmentBearings.Length; ++index)
            {
                if (JaltaRa.SurveyMaths.issamebearingbothdirections((double)currentbrg, (double)this.SegmentBearings[index], 1.0))
                {
                    this.TurnLockBearing = this.SegmentBearings[index != 0 ? 0 : 1];
                    break;
                }
            }
        }

        protected void SetTurnLockBearing(float brg)
        {
            // A bearing already on the lock line is ignored. During a crash override, only a
            // bearing on the crash line is accepted.
            if (JaltaRa.SurveyMaths.issamebearingbothdirections((double)brg, (double)this.TurnLockBearing, 1.0))
                return;
            if (this.CrashArrowOverride)
            {
                if (!JaltaRa.SurveyMaths.issamebearingbothdirections((double)brg, (double)this.CrashBearingOverride, 1.0))
                    return;
                this.TurnLockBearing = this.GetTurnLockAdjusted(brg);
            }
            else
                this.TurnLockBearing = this.GetTurnLockAdjusted(brg);
        }

        protected float GetTurnLockAdjusted(float brg)
        {
            // Flips the bearing when it is more than 145 degrees from travel: travel 10 with brg
            // 200 gives 20.
            return JaltaRa.SurveyMaths.delta_brg(brg, this.LastTravelBearing) <= 145.0 ? brg : JaltaRa.SurveyMaths.degrees(180f + brg);
        }

        protected float GetBestBearingWorker()
        {
            // Segment types '2' and '3' lock straight to the current segment bearing.
            char type = '9';
            float currentSegmentBearingAc = this.GetCurrentSegmentBearingAc(ref type);
            if (type == '2' || type == '3')
            {
                this.SetTurnLockBearing(currentSegmentBearingAc);
            }
            else
            {
                // Without an active crash approach, segment 1 is preferred for a double undercut,
                // then a segment whose offset equals OffsetDistance within 0.005. These cases
                // update the lock and return the segment bearing directly.
                if ((this.CrashFarArrowVisible || !this.CrashArrowOverride) && !this.BestBearing.IsValidCrashApproaching)
                {
                    if (this.IsDoubleUnderCut())
                    {
                        this.SetTurnLockBearing(this.SegmentBearings[1]);
                        return this.SegmentBearings[1];
                    }
                    for (int index = 0; index < this.SegmentOffsets.Length; ++index)
                    {
                        if (JaltaRa.SurveyMaths.isequal(Math.Abs(this.SegmentOffsets[index]), (double)Math.Abs(this.OffsetDistance), 0.005))
                        {
                            this.SetTurnLockBearing(this.SegmentBearings[index]);
                            return this.SegmentBearings[index];
                        }
                    }
                }
                // Otherwise the lock follows GetBestBearing seeded with the target bearing.
                this.SetTurnLockBearing(this.GetBestBearing(this.TargetPathBearing));
            }

            // Returns the lock bearing only when IsTurnLockBearingSet; setting TurnLockBearing
            // alone does not change the result.
            return this.IsTurnLockBearingSet ? this.TurnLockBearing : this.TargetPathBearing;
        }

        public float GetBestBearing(float defaultBearing)
        {
            float val = defaultBearing;
            // BestBearing's choice is used, snapped to its segment, when it lies on a segment
            // line. Otherwise its crash approach is cleared and the fallbacks run in order: the
            // default if it lies on a line, then the first perpendicular segment, then segment 0.
            float best = this.BestBearing.GetBestBearing(defaultBearing);
            if (this.IsBearingInArray(best))
            {
                val = this.GetBearingMatchedToSegments(best);
                return val;
            }
            this.BestBearing.ClearCrashApproach(true);

            if (this.IsBearingInArray(defaultBearing))
                return defaultBearing;
            for (int index = 0; index < this.SegmentBearings.Length; ++index)
            {
                if (this.SegmentPerpendiculars[index])
                    return this.SegmentBearings[index];
            }
            val = this.SegmentBearings[0];
            // A segment 0 bearing above 1000 is treated as unset, and the default is returned
            // instead.
            if (val > 1000.0)
                return defaultBearing;
            return val;
        }

        public float GetBestCurrentBearing(float defaultBearing)
        {
            // A perpendicular segment wins first, then the default if it lies on a segment line,
            // otherwise segment 0.
            for (int index = 0; index < this.SegmentBearings.Length; ++index)
            {
                if (this.SegmentPerpendiculars[index])
                    return this.SegmentBearings[index];
            }
            return this.IsBearingInArray(defaultBearing) ? defaultBearing : this.SegmentBearings[0];
        }

        public bool IsBearingInArray(float brg)
        {
            for (int index = 0; index < this.SegmentBearings.Length; ++index)
            {
                if (JaltaRa.SurveyMaths.issamebearingbothdirections((double)brg, (double)this.SegmentBearings[index], 1.0))
                    return true;
            }
            return false;
        }

        public virtual bool IsDoubleUnderCut()
        {
            return false;
        }

        public bool GetBestHeading()
        {
            return this.pathInSameDirectionAsHeadingLocked;
        }

        public virtual bool IsDistanceIncreasing()
        {
            return false;
        }

        public virtual double GetBestOffsetDistance()
        {
            // The crash offset is used only outside arcs, with a valid crash override, and within
            // the window. A larger crash offset marks the override as too early and the plain
            // offset is used. At index 5, 0.4 is used and 0.9 is too early.
            bool crashOverrideActive = this.CrashArrowOverride && this.IsCrashOffsetDistanceValid;
            if (!crashOverrideActive || this.InsideArcNow)
                return this.GetBestOffsetDistance(false);
            double bestOffsetDistance = this.GetBestOffsetDistance(true);
            if (Math.Abs(bestOffsetDistance) <= (double)this.StepDistanceWindow)
                return bestOffsetDistance;
            if (crashOverrideActive)
                this.CrashArrowOverrideTooEarly = true;
            return this.GetBestOffsetDistance(false);
        }

        public virtual double GetSmallestOffsetDistance()
        {
            // Starts at six steps and shrinks to the smallest perpendicular segment offset below
            // that.
            double smallestOffset = (double)this.StepDistance * 6.0;
            for (int index = 0; index < this.SegmentOffsets.Length; ++index)
            {
                if (Math.Abs(this.SegmentOffsets[index]) < smallestOffset && this.SegmentPerpendiculars[index])
                    smallestOffset = Math.Abs(this.SegmentOffsets[index]);
            }
            return smallestOffset;
        }

        public virtual double GetBestOffsetDistance(bool crashActive)
        {
            // Under a turn lock, unless at a slot end, the signed offset of the segment on the
            // lock line is returned when it lies within the window.
            if (this.IsTurnLockBearingSet && !this.LockSlotEndNow)
            {
                for (int index = 0; index < this.SegmentBearings.Length; ++index)
                {
                    if (JaltaRa.SurveyMaths.issamebearingbothdirections((double)this.TurnLockBearing, (double)this.SegmentBearings[index], 1.0) && Math.Abs(this.SegmentOffsets[index]) < (double)this.StepDistanceWindow)
                        return this.SegmentOffsets[index];
                }
            }
            double bestOffsetDistance = (double)this.OffsetDistance;
            if (crashActive)
            {
                // In crash mode, the sign is taken from the segment whose offset magnitude matches
                // the crash offset within 0.001.
                bestOffsetDistance = (double)this.CrashOffsetDistance;
                for (int index = 0; index < this.SegmentOffsets.Length; ++index)
                {
                    if (JaltaRa.SurveyMaths.isequal(Math.Abs(this.SegmentOffsets[index]), (double)Math.Abs(this.CrashOffsetDistance), 0.001))
                        bestOffsetDistance = this.SegmentOffsets[index];
                }
            }
            else
            {
                // For two '1' segments that are not both perpendicular: the direct distance when
                // neither is perpendicular, otherwise the perpendicular segment's offset.
                if (SegmentTypes[0] == '1' && SegmentTypes[1] == '1' && (!this.SegmentPerpendiculars[0] || !this.SegmentPerpendiculars[1]))
                {
                    if (!this.SegmentPerpendiculars[0] && !this.SegmentPerpendiculars[1])
                        bestOffsetDistance = this.DistanceDirect;
                    else if (this.SegmentPerpendiculars[0])
                        bestOffsetDistance = this.SegmentOffsets[0];
                    else if (this.SegmentPerpendiculars[1])
                        bestOffsetDistance = this.SegmentOffsets[1];
                }
                // A perpendicular segment on the target line sets the result to the smaller of its
                // offset and OffsetDistance.
                for (int index = 0; index < this.SegmentBearings.Length; ++index)
                {
                    if (JaltaRa.SurveyMaths.issamebearingbothdirections((double)this.TargetPathBearing, (double)this.SegmentBearings[index], 1.0) && this.SegmentPerpendiculars[index])
                    {
                        bestOffsetDistance = Math.Abs(this.SegmentOffsets[index]) < Math.Abs((double)this.OffsetDistance) ? this.SegmentOffsets[index] : (double)this.OffsetDistance;
                        break;
                    }
                }
            }
            // Magnitudes above DistanceDirect become DistanceDirect, which drops the sign: -0.5
            // with a DistanceDirect of 0.3 returns 0.3.
            if (Math.Abs(bestOffsetDistance) > this.DistanceDirect)
                bestOffsetDistance = this.DistanceDirect;
            return bestOffsetDistance;
        }

        public virtual bool SetBearingLockIfNearby(double offset)
        {
            return false;
        }

        public virtual float GetIndicatorRotation(
          CutIndicatorBase.RotationType typeOfIndicator,
          bool rotateView)
        {
            // Takes the rotation from PaintData and, when asked, converts it into view terms.
            float rot = this.PaintData.GetIndicatorRotation(typeOfIndicator);
            if (rotateView)
                rot = this.GetTargetRotationOfView(rot);
            return rot;
        }

        public virtual float GetTargetScaleRotationOfView(float rot)
        {
            // With zero view rotation the bearing is kept; otherwise the view rotation plus 180 is
            // added.
            return !JaltaRa.SurveyMaths.iszero((double)this.ViewRotation) ? JaltaRa.SurveyMaths.degrees(rot + this.ViewRotation + 180f) : JaltaRa.SurveyMaths.degrees(rot);
        }

        public virtual float GetTargetRotationOfView(float rot)
        {
            // With zero view rotation, 90 is subtracted; otherwise the view rotation plus 90 is
            // added. A rotation of 30 gives -60, or 130 with a view rotation of 10, before
            // SurveyMaths.degrees is applied.
            return !JaltaRa.SurveyMaths.iszero((double)this.ViewRotation) ? JaltaRa.SurveyMaths.degrees(rot + this.ViewRotation + 90f) : JaltaRa.SurveyMaths.degrees(rot - 90f);
        }

        public virtual bool IsDirectionReversal(double bearing)
        {
            return !JaltaRa.SurveyMaths.WithinToleranceDegrees(155.0, bearing, (double)this.TargetPathBearing);
        }

        public bool IsAutoClickAvailable()
        {
            // IsHotSpotSleeping runs first on every call and can consume a Crash timer expiry. The
            // other checks run only when it reports sleeping.
            return this.IsHotSpotSleeping() && !this.VertexLocked && (!this.IsCircularCutter && !this.CrashArrowOverride) && !this.IsLockedVertexOnHold();
        }

        /// <summary>
        /// From Current
        /// </summary>
        public virtual void SetInitialCrashTests()
        {
            // A slot-end lock preserves the crash override state. LockSlotEndNow itself is
            // released only when no turn lock is set.
            if (!this.LockSlotEndNow)
            {
                this.CrashArrowOverride = false;
                this.CrashArrowOverrideTooEarly = false;
                this.CrashDistanceOverride = 0.0;
                this.CrashBearingOverride = 999f;
                this.CrashPriorBearingOverride = 0.0f;
                this.CrashFarArrowVisible = false;
                this.CrashSegmentLine = true;
                this.CrashFarOffset = 0.0;
                this.CrashOffsetDistance = 0.0f;
            }
            if (!this.IsTurnLockBearingSet)
                this.LockSlotEndNow = false;
            this.TooFarAway = false;
            this.IsOffsetPerpendicular = false;
        }

        public void ClearCrashOverrideAttempt()
        {
            this.SetCrashOverrideClear();
        }

        public virtual bool ClearCrashOverrideTestByCutter(CutPosition pos, PathNavigator nav)
        {
            return false;
        }

        public void SetCrashOverrideAttempt(CutPosition pos)
        {
            this.SetCrashOverrideAttempt(pos, null);
        }

        public void SetCrashOverrideAttempt(CutPosition pos, PathNavigator nav)
        {
            // The attempt is cleared when there is no position, the position is out of early
            // range, or it is not at an intersection. The derived cutter test can also clear it;
            // the base test returns false.
            if (pos == null || !pos.IsCrashApproaching((double)this.DistanceForCrashToBeDetectedEarly) || !pos.IsIntersectionSegment)
            {
                this.SetCrashOverrideClear();
            }
            else if (this.ClearCrashOverrideTestByCutter(pos, nav))
            {
                this.SetCrashOverrideClear();
            }
            else
            {
                // First sighting. A very close position (under two steps) under a turn lock is
                // ignored. Otherwise tracking starts, and only a position within crash range
                // raises the override.
                if (this.NearestVertex == null)
                {
                    if (Math.Abs(pos.DistanceDirect) < (double)this.StepDistance * 2.0 && this.IsTurnLockBearingSet)
                        return;
                    this.NearestVertex = new PositionChange(pos);
                    if (!this.IsCrashApproaching(pos.DistanceDirect))
                        return;
                    pos.SetApproach(true);
                    this.SetCrashOverrideAttemptWorker(pos);
                }
                else
                {
                    // A different segment pair, outside a slot-end lock. Out of early range forces
                    // a clear. Otherwise tracking switches to the new pair when it is not the
                    // released pair, or when it is the released pair and is being approached
                    // again.
                    if (!this.LockSlotEndNow && !this.NearestVertex.IsSameSegment(pos.VertexPair))
                    {
                        if (!pos.IsCrashApproaching(this.DistanceForCrashToBeDetectedEarly))
                            this.SetCrashOverrideClear(true);
                        else if (this.NearestVertex.CrashVertexReleasePair != pos.VertexPair || this.NearestVertex.CrashVertexReleasePair == pos.VertexPair && this.NearestVertex.IsApproaching(pos.DistanceDirect))
                        {
                            this.SetCrashOverride(pos.DistanceDirect, "chg", pos.BearingTravel);
                            this.NearestVertex.Update(pos);
                            this.NearestVertex.ClearReleasePair();
                        }
                    }
                    else
                    {
                        // Same pair: when approaching, or under a slot-end lock, the worker runs
                        // again.
                        bool approaching = this.NearestVertex.IsApproaching(pos.DistanceDirect);
                        pos.SetApproach(approaching);
                        if (pos.IsApproaching || this.LockSlotEndNow)
                        {
                            this.SetCrashOverrideAttemptWorker(pos);
                        }
                        else
                        {
                            // Moving away: while the Delay timer has not elapsed and no release
                            // pair is recorded, a leave override is raised; otherwise the pair is
                            // marked released.
                            this.SetSerialTicks(CommonSettings.CSconstants.TickTimerType.Delay);
                            if (!this.IsTimerOver(CommonSettings.CSconstants.TickTimerType.Delay) && this.NearestVertex.IsReleaseEmpty)
                                this.SetCrashOverride(pos.DistanceDirect, "leave", pos.BearingTravel);
                            else
                                this.NearestVertex.SetReleasePair();
                        }
                        // Stores the distance for the next approach comparison.
                        this.NearestVertex.UpdateDistanceDirect(pos.DistanceDirect);
                    }
                }
            }
        }

        /// <summary>From current to Locked</summary>
        /// <param name="pos"></param>
        private void SetCrashOverrideAttemptWorker(CutPosition pos)
        {
            // Non-circular cutters with a diameter must be within the detection distance divided
            // by 1.75: at index 5, 1.2 becomes about 0.686.
            this.CrashSegmentLine = !pos.IsArc;
            bool crashApproaching = this.IsCrashApproaching(pos.DistanceDirect);
            if (!this.IsCircularCutter && (double)this.Diameter > 0.001)
                crashApproaching = this.IsCrashApproaching(pos.DistanceDirect * 1.75);
            // Within range, a crash override is raised with this offset. Otherwise only the far
            // arrow is set, with the unsigned distance.
            if (crashApproaching)
            {
                this.SetCrashOverride(pos.DistanceDirect, "app", pos.BearingTravel);
                this.CrashOffsetDistance = (float)pos.DistanceDirect;
                this.CrashUnderCutNow = pos.IsUnderCutSegment;
            }
            else
            {
                this.CrashFarArrowVisible = true;
                this.CrashFarOffset = Math.Abs(pos.DistanceDirect);
                this.CrashUnderCutNow = false;
            }
            // Either outcome restarts the leave delay and forgets the release pair.
            this.ClearSerialTicks(CommonSettings.CSconstants.TickTimerType.Delay);
            this.NearestVertex.ClearReleasePair();
        }

        private void SetCrashOverrideClear()
        {
            this.SetCrashOverrideClear(false);
        }

        private void SetCrashOverrideClear(bool force)
        {
            // Does nothing while a slot end is locked. CrashArrowOverride stays set here;
            // SetInitialCrashTests clears it.
            if (this.LockSlotEndNow)
                return;
            this.CrashUnderCutNow = false;
            // When forced, or after more than 10 steady travel readings, BestBearing drops its
            // crash approach.
            this.BestBearing.ClearCrashApproach(force || this.countSameTravelBearing > 10);
            this.NearestVertex = null;
            this.LockArrowToTargetAc = false;
        }

        private void SetCrashOverride(double distance, string where, float bearing)
        {
            this.CrashArrowOverrideTooEarly = false;
            // Only the leave tag sets CrashArrowLeave, which invalidates the crash offset for
            // circular cutters.
            this.CrashArrowLeave = where.Contains("leave");
            this.CrashArrowOverride = true;
            this.CrashDistanceOverride = Math.Abs(distance);
            // Arc crashes with a zero bearing take the turn-lock bearing instead.
            if (!this.CrashSegmentLine && JaltaRa.SurveyMaths.iszero((double)bearing))
                bearing = this.TurnLockBearing;
            this.CrashBearingOverride = bearing;
            // Under a turn lock, a differing bearing updates the lock bearing and then releases
            // the lock.
            if (this.IsTurnLockBearingSet && !JaltaRa.SurveyMaths.issamebearing((double)bearing, (double)this.TurnLockBearing, 0.01))
            {
                this.SetTurnLockBearing(bearing);
                this.ClearLockedBearing();
            }
            // For line crashes, a bearing on segment 0's line is kept, with segment 1 as the prior
            // bearing. Any other bearing is replaced by segment 1's, with segment 0 as the prior.
            if (this.CrashSegmentLine)
            {
                if (JaltaRa.SurveyMaths.issamebearingbothdirections((double)CrashBearingOverride, (double)this.SegmentBearings[0], 1.0))
                    CrashPriorBearingOverride = SegmentBearings[1];
                else
                {
                    this.CrashPriorBearingOverride = this.SegmentBearings[0];
                    CrashBearingOverride = SegmentBearings[1];
                }
            }
            else
            {
                // For arc crashes, a bearing more than 110 degrees from travel is reversed.
                if ((double)JaltaRa.SurveyMaths.delta_brg(this.LastTravelBearing, this.CrashBearingOverride) > 110.0)
                    CrashBearingOverride = JaltaRa.SurveyMaths.degrees(CrashBearingOverride + 180f);
            }
            // Restarts the steadiness count at -5, so 16 steady readings are needed before
            // SetCrashOverrideClear forces a clear.
            this.countSameTravelBearing = -5;
        }

        public bool IsCrashApproaching()
        {
            // True when the override is active and still more than half the detection distance
            // away: over 0.6 at index 5.
            return this.CrashArrowOverride && Math.Abs(this.CrashDistanceOverride) > (double)this.DistanceForCrashToBeDetected / 2.0;
        }

        public bool IsBearingReadoutOrtho()
        {
            return JaltaRa.SurveyMaths.IsBearingOrtho((double)this.BearingReadout);
        }

        public virtual bool IsCloseBy(double distance)
        {
            // IsCloseBy and IsCrashApproachingFar share the early range; IsCrashApproaching uses
            // the tighter detection distance.
            return Math.Abs(distance) < (double)this.DistanceForCrashToBeDetectedEarly;
        }

        public virtual bool IsCrashApproaching(double distance)
        {
            // Core threshold for most crash tests: under 1.2 at index 5.
            return Math.Abs(distance) < (double)this.DistanceForCrashToBeDetected;
        }

        public virtual bool IsCrashApproachingFar(double distance)
        {
            return Math.Abs(distance) < (double)this.DistanceForCrashToBeDetectedEarly;
        }

        public virtual bool IsTurnLockPositionApproaching()
        {
            return true;
        }

        public virtual double GetCrashToBeDetectedEarlyAdjustedDistance()
        {
            return (double)this.DistanceForCrashToBeDetectedEarly;
        }

        public virtual bool IsCloseToCurrentDisplayPosition(double dist)
        {
            return dist < (double)this._radiusAdjustment * 1.1;
        }

        public virtual bool IsBearingLockInRange()
        {
            return false;
        }

        public virtual void SetState(CutState state)
        {
            // Most cases write a flag only when it changes. ShowCircle also hides the live scale,
            // ShowIndicator also turns the live scale on when scales are enabled, and
            // HideIndicator turns it off.
            switch (state)
            {
                case CutState.ShowAll:
                    this.IndicatorVisible = true;
                    this.ArrowVisible = true;
                    break;
                case CutState.ShowArrow:
                    if (this.ArrowVisible)
                        break;
                    this.ArrowVisible = true;
                    break;
                case CutState.ShowCrashArrow:
                    if (this.CrashArrowVisible)
                        break;
                    this.CrashArrowVisible = true;
                    break;
                case CutState.ShowCircle:
                    if (!this.CentreRingVisible)
                        this.CentreRingVisible = true;
                    if (!this.CentreScaleVisible)
                        this.CentreScaleVisible = true;
                    if (!this.ScaleVisibleNow)
                        break;
                    this.ScaleVisibleNow = false;
                    break;
                case CutState.ShowIndicator:
                    if (this.ScaleVisible && !this.ScaleVisibleNow)
                        this.ScaleVisibleNow = true;
                    if (this.IndicatorVisible)
                        break;
                    this.IndicatorVisible = true;
                    break;
                case CutState.ShowScales:
                    if (this.ScaleVisible)
                        break;
                    this.ScaleVisible = true;
                    break;
                // StopRedraw clears the redraw flags without touching visibility.
                case CutState.StopRedraw:
                    this.TempData.RedrawNowArrow = false;
                    this.TempData.RedrawNowIndicator = false;
                    this.RedrawNowLockedVertex = false;
                    break;
                case CutState.HideAll:
                    if (this.IndicatorVisible)
                        this.IndicatorVisible = false;
                    if (this.ArrowVisible)
                        this.ArrowVisible = false;
                    if (this.CrashArrowVisible)
                        this.CrashArrowVisible = false;
                    if (this.CentreRingVisible)
                        this.CentreRingVisible = false;
                    if (!this.CentreScaleVisible)
                        break;
                    this.CentreScaleVisible = false;
                    break;
                // HideCircle hides only the arrow, exactly like HideArrow.
                case CutState.HideArrow:
                case CutState.HideCircle:
                    if (!this.ArrowVisible)
                        break;
                    this.ArrowVisible = false;
                    break;
                case CutState.HideCrashArrow:
                    if (!this.CrashArrowVisible)
                        break;
                    this.CrashArrowVisible = false;
                    break;
                case CutState.HideIndicator:
                    if (this.IndicatorVisible)
                        this.IndicatorVisible = false;
                    if (!this.ScaleVisibleNow)
                        break;
                    this.ScaleVisibleNow = false;
                    break;
                // HideScales leaves ScaleVisibleNow set, but IsScaleVisibleNow still reads false.
                case CutState.HideScales:
                    if (this.ScaleVisible)
                        this.ScaleVisible = false;
                    break;
            }
        }

        public virtual void SetData(string func, string data)
        {
        }

        public virtual void SetData(string func, int data)
        {
            // Only the StepIndex key is handled.
            if (!(func == "StepIndex"))
                return;
            this.CutSensitivityStepIndex = data;
            // Out-of-range indexes fall back to 10 / 2 = 5, the 0.1 step.
            if (this.CutSensitivityStepIndex >= 0 && this.CutSensitivityStepIndex < this.cutSensitivitySteps.Length)
                return;
            this.CutSensitivityStepIndex = this.cutSensitivitySteps.Length / 2;
        }

        public virtual string GetData(string key)
        {
            return "";
        }

        public virtual bool IsData(string question)
        {
            return false;
        }

        public virtual bool IsData(string question, string key)
        {
            return false;
        }

        public virtual ArrayList GetArrayData(string key)
        {
            return null;
        }

        public virtual string IsExtraCutDrawRequired()
        {
            return "0";
        }

        /// <summary>
        /// Selects which rotation PaintData returns in GetIndicatorRotation.
        /// </summary>
        public enum RotationType
        {
            Arrow,
            Indicator,
        }
    }
}
