using CommonSettings;
using JaltaRa;
using System;
using System.Collections;
using System.Collections.Generic;
namespace DrawTools
{
    public class TrackerCutPathBase : TrackerBase
    {
        protected CutPathManager PathMng = new CutPathManager();
        protected CutIndicatorBase ciData;

        protected OffsetCalculator offsetData;

        /// <summary>
        /// -1 marks the values as not yet seen, so the first update always differs.
        /// </summary>
        private float lastBearing = -1;
        private double lastoffset = -1;
        private const int TrackerColourGrey = 3;

        private const int TrackerColour = 1;
        private const int TrackerColourRed = 102;
        private int hideOffsetCount;
        private uint highPoint;
        private bool SetTrackerStart = true;
        private JaltaRa.PointD lastCentrePoint = new JaltaRa.PointD();
        private JaltaRa.PointD lastClickPoint = new JaltaRa.PointD();
        private Entity[] LatheHotSpotEntities = new Entity[4];
        private long[] hotSpotIds = new long[4];
        private bool ForcedTrackerChange;

        public TrackerCutPathBase() : base(5) { }

        public CutPathBase CurrentTargetPath
        {
            get { return PathMng.CurrentTargetPath; }
        }

        public CutPathBase CurrentDrawnPath
        {
            get { return PathMng.CurrentDrawnPath; }
        }

        public override void Clear(bool disposing)
        {
            base.Clear(disposing);
            PathMng.Clear(disposing);
        }

        private void ClearAllPaths(DrawAreaControl drawArea)
        {
            PathMng.ResetDisplay();
            TrackerClearGuideEntities(drawArea);
        }

        public virtual double GetCurrentOffset(DrawAreaControl drawArea, JaltaRa.PointD centrePointD)
        {
            return 0;
        }

        public override void TrackerStart(DrawAreaControl drawArea, double offset, JaltaRa.PointD centrePointD)
        {

            base.TrackerStart(drawArea, offset, centrePointD);

            lastoffset = offset;
            SetTrackerStart = false;
            lastCentrePoint.Copy(centrePointD);

            TrackerStart(drawArea);
        }

        /// <summary>
        /// Sets an offset that real offsets never match, so the next update restarts. The last
        /// centre is kept.
        /// </summary>
        public void TrackerForceReStart()
        {
            // don't clear lastcentrepoint
            lastoffset = -100;
        }

        /// <summary>
        /// Rebuilds the cut indicator and target paths for the current cutter. Skipped when cutting
        /// is inactive or a start is already running, and guarded by the tracker lock against
        /// re-entry.
        /// </summary>
        public override void TrackerStart(DrawAreaControl drawArea)
        {
            App.PgmSet.ConsoleMng.WriteLineAlways("Cut: TrackerStart(DrawAreaControl drawArea)");
            base.TrackerStart(drawArea);

            if ( !drawArea.DgsMng.IsCutActive || IsTrackerLocked() )
                return;

            TrackerLock();
            hideOffsetCount = 100;
            ClearAllPaths(drawArea);
            CommonSettings.CSconstants.MachineType machType = CommonSettings.CSconstants.GetMachineType(drawArea.DgsMng.DGS.machineType);
            float ctrEdge = PathMng.SetCutEdges
                (drawArea.DgsMng.GetCurrentCutter(), machType, drawArea.DgsMng.GetOffset(), drawArea.DgsMng.GetDiameter());
            PathMng.ShowCutPath = drawArea.DcmMng.DGSDisplay.showCutPath;

            if ( PathMng.IsCutterCircular )
            {// Lathe only can apply here

                ciData = new CutIndicatorCircularCutter(App, machType)
                {
                    Diameter = (float)PathMng.GetDiameter()
                };

            }
            else
            {// Drill and Mills only here
                ciData = new CutIndicatorInsertOrBladeCutter(App, machType, ctrEdge)
                {
                    ViewRotation = App.CutRotationDegrees
                };
                this.ClearHotSpotGuideEntities();
            }

            PathMng.ClearLockedVertex(false);
            ciData.SetData("StepIndex", App.PgmSet.GetToolSettings.LastToolDGSSensitivityIndex);
            ciData.SetIndicatorSwing(drawArea.DcmMng.DGS.cutIndicatorMinStep, drawArea.DcmMng.DGS.cutIndicatorSteps);
            offsetData = new OffsetCalculator(ciData, PathMng);
            drawArea.DgsMng.SetCutIndicatorData(ciData);

            // get the furthest down hightlyEdgedpath
            highPoint = UInt32.MaxValue;
            // The search starts just under the uint maximum, leaving room below that value.
            highPoint -= 1000000;

            BearingReadout = 90;
            PathMng.TrackerStart(drawArea, ciData, lastoffset, ref highPoint);

            TrackerUnLock();

        }

        /// <summary>
        /// Recreates the polyline when it is missing or deleted. Handles are 1-based, point numbers
        /// are 0-based.
        /// </summary>
        public override void TrackerUpdate(DrawAreaControl drawArea, int handle, JaltaRa.PointD clickPoint, uint snapptno)
        {

            if ( this.CurrentEntity == null || this.CurrentEntity.Deleted )
            {
                this.DestroyCurrentEntity();
                this.CurrentEntity = new DrawPolyline(drawArea, false, true, false, false);
            }

            this.CurrentEntity.SetPointNo(handle - 1, snapptno);

            this.CurrentEntity.MoveHandleTo(clickPoint, handle);

            if ( snapptno > 0 )
                this.CurrentEntity.SetPointNo(handle - 1, snapptno);

        }

        /// <summary>
        /// Reset commands decide what is cleared. Most force a restart, "NewFile" also resets the
        /// path and circle counters, and only the listed commands clear the lock for the next pass.
        /// </summary>
        public override void TrackerReset(DrawAreaControl drawArea, string func)
        {
            TrackerClearGuideEntities();

            if ( String.IsNullOrEmpty(func) ||
                func == "SetGuidePathOrderOnMouseDown" ||
                func == "Menu.600.428" )
            {
                TrackerForceReStart();
            }
            else if ( func == "NewFile" )
            {
                TrackerForceReStart();
                highPoint = 0;
                circleStart = -1;
                circleCount = 0;
            }


            // If new serial is sent and user requests
            // a new path Must do this!
            // there is a reset on mouse down that conflicts with this but it
            // must be done on mouse down because it updates bearing
            // so it must go out before new serial comes in
            bool resetLockPathReset = func == "MouseDownCut" || func == "ProcessButtonClick" || func == "Menu.600.428";
            PathMng.ClearLockedVertex(resetLockPathReset);
            PathMng.ClearTempLockedVertex();

            // Non-short-circuit & is used, but ciData is never dereferenced unless it is non-null.
            if ( ciData != null & resetLockPathReset )
            {
                ciData.ClearLockedVertex(PathMng.IsLockedVertexSet, resetLockPathReset);
                ciData.SetInsertVector(PaintRefreshProfile.InsertSymbolType.None, 0, 0, false, false, null);
            }

            // Make sure this is done after ciData is cleared as it will set state for CustomCutting
            if ( func == "ClearButton" || func == "Menu.600.428" )
            {
                PathMng.ClearCircleSearch();
                PathMng.ClearLastTouch();
            }

            base.TrackerReset(drawArea, func);
        }

        /// <summary>
        /// Chooses a target from a click. A mill or drill takes a snapped line, then a circle,
        /// otherwise posts a clear. A lathe locks the nearest segment, falls back to a circle, or
        /// posts a reset. Auto-sense calls skip the clears and the rotation of the click point.
        /// </summary>
        public override bool SetGuidePathOrderOnMouseDown(DrawAreaControl drawArea, JaltaRa.PointD clickPoint, double fingerRadius, string func)
        {
            if ( ciData == null )
                return false;

            bool autoSense = func.Contains("Auto");
            if ( !autoSense )
            {
                ciData.ClearLockedVertex(true);
                PathMng.PathLocked = false;
                if ( drawArea.DgsMng.IsCutRotationActive )
                    clickPoint.Copy(drawArea.DcmMng.GetRotatedWorldPoint(clickPoint));
            }

            PathMng.ClearLockedVertex(true);
            PathMng.AllPathSearch = true;
            PathMng.ClearSelections(clickPoint);
            PathMng.LineSearchPoints = null;
            lastClickPoint.Copy(clickPoint);// used to check each original point has been checked for closeness
            int minPos = -1;

            if ( PathMng.IsLathe == false ) // Drill and Mill
            {
                // Converts clickPoint in place to screen coordinates for snapping, so later
                // world-coordinate uses see screen values.
                drawArea.DcmMng.WorldToScreen(clickPoint);
                Entity entity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
                if ( entity != null )
                {
                    drawArea.LayerMng.SelectObject(entity, false);
                    PathMng.SetLastTouch(entity);
                    SetTrackerStart = true;
                    SetTrackerPoint(0, PathMng.GetTouchClickPoint());
                    drawArea.PostCommand("MandrelRefreshNow", 100);
                    drawArea.PostCommand("clear.serial.idle", 50);
                    return true;
                }

                PathMng.LoadCircles(drawArea);
                if ( PathMng.SetNearestCircleOrArc(null, clickPoint, fingerRadius, true, false) )
                {
                    SetTrackerStart = true;
                    SetTrackerPoint(0, clickPoint);
                    drawArea.PostCommand("MandrelRefreshNow", 100);
                    drawArea.PostCommand("clear.serial.idle", 50);
                    return true;
                }
                if ( !autoSense )
                {
                    if ( PathMng.IsLastMillTouchSet() )
                        drawArea.PostCommand("Menu.600.428", 10);

                    drawArea.PostCommand("ClearButton", 50);
                    return true;
                }

                return false;
            }

            if ( ciData != null && ciData.IsLockedVertexAllowed(autoSense) )
            {
                if ( (minPos = LocatePathSegmentOnMouseDown(drawArea, clickPoint, fingerRadius)) > -1 )
                {
                    if ( !autoSense )
                        clickPoint.Copy(PathMng.GetBestClickPoint(minPos, clickPoint));
                    if ( PathMng.SetLockedVertexByMouse(minPos, clickPoint, func, fingerRadius) )
                    {
                        if ( ciData != null )
                            ciData.VertexLocked = PathMng.IsLockedVertexSet;
                        lastoffset = GetCurrentOffset(drawArea, null);
                        return true;
                    }
                    else
                    {
                        if ( PathMng.IsLathe && !autoSense )
                        {
                            PathMng.LoadCircles(drawArea);
                            if ( PathMng.SetNearestCircleOrArc(null, clickPoint, fingerRadius, true, false) )
                            {
                                SetTrackerStart = true;
                                SetTrackerPoint(0, clickPoint);
                                drawArea.PostCommand("MandrelRefreshNow", 100);
                                drawArea.PostCommand("clear.serial.idle", 50);
                                return true;
                            }
                        }
                        if ( !autoSense ) // clear the lastLockedvertexTouch
                        {
                            drawArea.PostCommand("Menu.600.428", 50);
                            return false;
                        }
                        return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Adds a point 0.01 behind the tracker along the last travel bearing (90 if none), so the
        /// next pass has a bearing without showing an extra offset arrow. ForcedTrackerChange
        /// suppresses lock changes during this pass.
        /// </summary>
        public override bool CheckDirectionAndAddGuidesForced(DrawAreaControl drawArea)
        {
            ForcedTrackerChange = true;
            bool resp = true;
            if ( this.CurrentEntity != null )
            {
                // Here we need to add a clearly obsurd distance so we can obtain the bearing arrow next time
                // We can't pass the usual 0.0 offset as it will cause an additional offset bearing arrow to display
                // during the direction change
                JaltaRa.PointD ptNext = this.GetTrackerPoint(0);
                ptNext.Traverse(this.ciData?.LastTravelBearing ?? 90, -0.01);
                this.CurrentEntity.AddPoint(ptNext,
                    PaintRefreshProfile.InsertSymbolType.Bearing);

                resp = CheckDirectionAndAddGuides(drawArea, this.GetTrackerPoint(0));
            }
            ForcedTrackerChange = false;
            return resp;
        }

        public override bool CheckDirectionAndAddGuides(DrawAreaControl drawArea)
        {
            return CheckDirectionAndAddGuides(drawArea, this.GetTrackerPoint(0));
        }

        /// <summary>
        /// With more than two points and no earlier clear, the tracker is forced to restart.
        /// </summary>
        public override bool CheckDirectionAndAddGuides(DrawAreaControl drawArea, JaltaRa.PointD lastPoint, bool firstClearIssued)
        {
            if ( CurrentEntity != null && CurrentEntity.GetPointCount() > 2 && !firstClearIssued )
                TrackerForceReStart();

            return CheckDirectionAndAddGuides(drawArea, lastPoint);
        }

        /// <summary>
        /// Runs once per cutter update. It restarts the tracker when the offset changes, adds the
        /// new point, derives the travel bearing from the last two bearing points, and finds the
        /// target vertex or circle. It then computes the crash, offset and bearing readouts and
        /// handles vertex locking. Returns false when there is nothing to track.
        /// </summary>
        public override bool CheckDirectionAndAddGuides(DrawAreaControl drawArea, JaltaRa.PointD lastPoint)
        {
            drawArea.GetApp().PgmSet.ThrowException();

            if ( drawArea.LayerMng.TheConsoleLayers.IsSecondConsoleActive )
                return false;

            double offset = GetCurrentOffset(drawArea, null);

            // Any offset change, a pending start, missing indicator data, or a manager that is not
            // ready rebuilds the paths before tracking.
            if ( !JaltaRa.SurveyMaths.isequal(offset, lastoffset) || SetTrackerStart || ciData == null
                || !PathMng.IsReadyToTrackPosition )
            {
                TrackerStart(drawArea, offset, lastCentrePoint);
            }

            if ( this.CurrentEntity == null || ciData == null )
                return false;

            if ( FirstTime == true )
            {
                ciData.SetState(CutState.ShowAll);
            }

            JaltaRa.PointD[] cnrs = null;
            try
            {
                if ( this.CurrentEntity != null )
                    this.CurrentEntity.AddPoint(lastPoint, PaintRefreshProfile.InsertSymbolType.Bearing);

                if ( this.CurrentEntity != null )
                    cnrs = this.CurrentEntity.GetPointDs(PaintRefreshProfile.InsertSymbolType.Bearing);
            }
            catch
            {
                cnrs = null;
            }

            // Fewer than the needed bearing points leaves nothing to measure. The cutter tracker
            // is still redrawn so the display does not blink.
            if ( cnrs == null )
            {
                // So that the cutter display does not appear periodically when all guides have been removed
                // if circle no find a path then the hotspot will be determined wityh this path
                if ( PathMng.IsTrackerOrBitmap && ShowCutterTracker(drawArea) )
                    TrackerRestoreGuideEntities(drawArea);

                return false;
            }

            if ( FirstTime == false )
            {
                ciData.SetState(CutState.HideAll);
            }
            else
            {
                FirstTime = false;
            }

            // Counts 100 updates after a start, then toggles the offset display once.
            if ( hideOffsetCount > 0 )
            {
                hideOffsetCount--;
                if ( hideOffsetCount == 0 )
                    drawArea.ToggleEvent("hide.offset");
            }

            double mag = 0;// the length
            float lwBearing = 0;

            float lastBearingReadout = BearingReadout;// save for check against locked vertex

            // Expects at least three bearing points. Element 2 is the current centre, and element
            // 1 is the previous point used for the travel bearing.
            ciData.CurrentCentre.Copy(cnrs[2]);
            ciData.CurrentOffset.Copy(cnrs[2]);
            ciData.CurrentDisplayPosition.Copy(
                drawArea.DcmMng.GetLastWorldCoordinatePosition());

            JaltaRa.SurveyMaths.polar(ciData.CurrentCentre, cnrs[1], ref lwBearing, ref mag);
            // A zero move distance gives no bearing, so the last travel bearing is reused.
            if ( !JaltaRa.SurveyMaths.iszero(mag) )
            {
                // special for Mill only - real turn arount cut path
                lwBearing = (float)PathMng.SaveLastNavBearing(lwBearing, ciData, mag);
            }
            else
            {
                if ( ciData != null )
                    lwBearing = ciData.LastTravelBearing;
            }

            // 29/10/2013 very important initial point
            // Once the vertex for this point of travel is found, no changes are allowed from
            // any other path
            ciData.VertexCurrent = -1;

            bool searchArcs = false;
            JaltaRa.PointD circleCentre = new JaltaRa.PointD();
            double LossOfCutAdjust = PathMng.GetDiameter();

            bool nextClearRequired = false;
            if ( drawArea.DgsMng.DGS.IsDGSMill ||
                    drawArea.DgsMng.DGS.IsDGSCutStation )
            {
                // Always do cutter tracker for Mill and Router
                if ( this.PathMng.IsTrackerOrBitmap && this.ShowCutterTracker(drawArea, ciData.CurrentCentre) )
                    nextClearRequired = true;

                // If the original DGS (470) adjust was set (did not recalculate the original path)
                // we can draw the Cut path as normal single line
                if ( drawArea.DcmMng.DGSDisplay.showCutPath && PathMng.IsCutterCircular )
                {
                    // The cut path is offset by the adjustment in the 0 direction from the centre,
                    // using half the diameter.
                    double adjusterVaue = ciData.AdjustCutPathDiameter(LossOfCutAdjust / 2);
                    if ( !JaltaRa.SurveyMaths.iszero(adjusterVaue) )
                    {
                        JaltaRa.PointD adjustedCutPathCentre = new JaltaRa.PointD(cnrs[2]);
                        JaltaRa.SurveyMaths.traverse(0, adjusterVaue, adjustedCutPathCentre);
                        ShowCutPath(drawArea, adjustedCutPathCentre, ciData.CurrentCentre);
                        nextClearRequired = true;
                    }
                }

                // Searching for the current arc, cir, loss of cut or not, need to be seen
                searchArcs = PathMng.SetNearestCircleOrArc(drawArea, circleCentre, ciData.CurrentCentre, 2);// 2016/01/07 fixes Mill journey circles
            }
            if ( nextClearRequired )
            {
                TrackerRestoreGuideEntities(drawArea);
            }

            ciData.VertexInitialP2P = LocateNearestPathVertex(drawArea, ciData.CurrentCentre, 0.0);
            PathMng.GetCorrectClosestVertexToCentrePoint(ciData);

            // Non-short-circuit | is used. A missing vertex, a circle hit or no target path all
            // hide the indicator and mark it too far away. A circle hit shows the circle bearing
            // and distance instead.
            if ( ciData.VertexCurrent == -1 | searchArcs | CurrentTargetPath == null )
            {
                ciData.SetState(CutState.HideAll);
                PathMng.ResetTarget();
                if ( searchArcs )
                {
                    TrackerClearGuideEntities();
                    ciData.SetState(CutState.ShowCircle);
                    JaltaRa.SurveyMaths.polar(ciData.CurrentCentre, circleCentre, ref BearingReadout, ref DistanceReadout);
                    DistanceReadout += PathMng.SecondOffset;
                    ciData.CentreCircleOffsetBearing = (float)BearingReadout;
                    ciData.CentreCircleOffsetDistance = (float)Math.Abs(DistanceReadout);
                }
                ciData.TooFarAway = true;
                if ( PathMng.RebuildTargetPathsRequired )
                    drawArea.PostCommand("Menu.600.428", 2000);
            }
            else if ( ciData.VertexCurrent > -1 )
            {
                ciData.SetInitialCrashTests();
                PathMng.SetStepWindow(ciData.StepDistanceWindow);

                // 25/10/2018 - moved here so can be used position to adjust locked vertex in Drill and Mill
                System.Collections.Generic.SortedList<int, CutPosition> cutterPositions = PathMng.GetCorrectedIntersectionPoints(ciData);

                ciData.SetDebug("poscnt", cutterPositions.Count.ToString());
                ciData.SetDebug("pos", ciData.VertexCurrent.ToString());

                CutPosition[] bestPositions = GetBestOffsetCrashPositions(cutterPositions);

                ciData.SetFirstCutPosition(bestPositions[0], PathMng);
                ciData.SetUnderCutPosition(cutterPositions); // this is just for marking adjust later

                lastBearing = lwBearing;
                ciData.SetInitialOffsetAndBearing(lwBearing);

                // A zero offset point after setup means no valid position, so the readout is shown
                // as too far away.
                if ( ciData.CurrentOffset.IsEqual(0, 0) )
                {
                    this.ciData.SetTooFarAway();
                    return false;
                }

                // Use the travel bearing we just calculated and also make sure in this special case of
                // we are dealing with held item and not a rotation item
                ciData.TempData.RedrawNowArrow = this.offsetData.SetTravelBearing(lwBearing, ciData.CurrentOffset, PathMng.Nav.VertexTravelForward);

                if ( CurrentTargetPath == null )
                    return false;

                // 13/09/2014 - override crash attempts are actually calculated at the first 
                // correct below - in IntersectionPointCircularCutterthe or IntersectionPointInsertBladeCutters
                ciData.SetCrashOverrideAttempt(bestPositions, PathMng);

                // because we do not have the complete algorithm to detect for the outer circumference as yet
                ciData.IsOffsetPathExternal = CurrentTargetPath.IsOffsetPositive();// 2016/02/18 - Lucky thecurrentoffset is always positive

                if ( this.PathMng.IsCutterCircular )// assuming subtype is a (circular) hole
                {
                    this.offsetData.IntersectionPointCircularCutter(drawArea, lastBearingReadout);
                }
                else
                {
                    this.offsetData.IntersectionPointInsertBladeCutter(drawArea, lastBearingReadout);
                }
                // end of changes

                // 30/05/2018 - I have observed this lastBarring calculation going wrong when we are using strie across material/
                if ( !this.PathMng.IsMill && this.PathMng.IsCutterCircular && !this.ForcedTrackerChange )
                    PathMng.SetLastBearingToWork(ciData.BearingToWork);

                // Adjust the locked geometry only if the updated position bearing is goog
                // The later line segments that do not resolve expected ortho, are ignored by this method by rule 101 and 103
                if ( !offsetData.RejectLineSegment )
                {
                    this.UpdateLockedGuideLineEntity(ciData.CurrentOffset);
                }

                // A best offset beyond 999 is treated as too far away.
                if ( ciData.GetBestOffsetDistance() > 999.0 )
                {
                    ciData.SetTooFarAway();
                    return false;
                }

                ciData.BestBearing.SetOrthoTravel((float)offsetData.GetBearingOrthoReadout());
                ciData.SetInsertVector(PaintRefreshProfile.InsertSymbolType.None,
                    0, 0, false, false, null);

                this.DistanceReadout = ciData.GetFinalSignedOffset();
                // A temporary lock is possible only when no hard lock is held.
                bool tempLocked = (!this.PathMng.IsLockedVertexSetHard && ciData.SetBearingLockIfNearby(DistanceReadout));

                if ( !PathMng.IsCutterCircular &&
                    ciData.IsDoubleUnderCutByInsertManager )
                {
                    // An insert-managed double undercut reports the undercut as a negative offset.
                    DistanceReadout = ciData.GetBestUnderCut * -1;
                    ciData.SetUnderCutCounter();
                }

                // Mill and Drill adjustement just to make the screen show a better change of rotation to drill
                if ( PathMng.IsCutterCircular && ciData.CrashArrowOverride )
                {
                    // used the actual circle bottom if crash to prevent the last loop slot seen on screen for lathe
                    offsetData.SetLastCutPointForDirectionChange(ciData.CrashArrowLeave);
                }
                // end of changes

                this.BearingReadout = (float)ciData.GetBearingReadout(PathMng);
                ciData.SetTargetFinalRotationAdjustment(DistanceReadout, BearingReadout, ciData.CurrentOffset,
                    PathMng.IsLockedVertexSet, PathMng.GetLockedVertexBearing());
                ciData.SetSegmentIsOnTheLeft(PathMng, DistanceReadout);


                bool bearingLocked =
                    PathMng.IsLockedVertexSet ||
                    ciData.IsTurnLockBearingSet ||
                    !ciData.IsBearingReadoutOrtho() ||
                    ciData.IsCrashArrowVisible;
                // we cannot call this method evne if PathMng.IsMill is false for drilling
                // 2016/02/21 better results for lathe if we keep box full blue at all time
                if ( !PathMng.IsCutterCircular )
                {
                    if ( PathMng.SetGuideBoxVisible(ciData.IsCrashApproaching(DistanceReadout), bearingLocked) )
                    {
                        this.AddHotSpotGuideEntities(drawArea, ciData);
                    }
                    else
                    {
                        this.DeleteHotSpotGuideEntities();// 07.05.2017 must be done asynchrounously so a final frame to go to layers is ensured
                    }
                }
                else if ( ciData.UnderCutNow && DistanceReadout > -0.001 )
                {
                    DistanceReadout *= -1;
                }

                if ( tempLocked )
                {
                    this.PathMng.SetTempLockedVertex(ciData);
                }
                else
                {
                    if ( ciData.IsTurnLockBearingSet )
                        ciData.ClearBestBearing(DistanceReadout, PathMng.LastTravelBearingAvg);

                    if ( !ciData.IsTurnLockBearingSet )
                        PathMng.ClearTempLockedVertex();
                }
                // all around check flipping excessive because we are miles away from target at max offset
                // Setting locked vertex if mouse move close to locked vertex as is immediate
                // response - no mouse click to trigger
                // 22/02/2016 optimised so we only request paths refresh when we are at least close to target

                if ( !PathMng.IsMill &&
                    !ForcedTrackerChange )
                {
                    bool clearAll = false;
                    if ( ciData.IndicatorVisible && PathMng.IsLockedVertexDoubleBearingVisible )
                    {
                        // 10/07/2017 bring this back to avoid double pass resulting in locked vertex errors
                        // Rotations can be extreme and the ones that follow are seeming wrong
                        if ( ciData.IsCrashApproaching(ciData.OffsetDistance * 3) )
                        {
                            if ( UpdateLockedGuideLineEntity(ciData.TargetPathBearing, true) )
                                drawArea.PostCommandReDrawAll(20);

                            PathMng.SetLockedVertexSingle(ciData.TargetPathBearing);
                        }
                        ciData.ClearCrashOverrideAttempt();
                    }
                    else if ( PathMng.IsLockedVertexSet && !PathMng.IsLockedVertexDoubleBearingVisible )
                    {
                        if ( PathMng.IsLockedVertexFinished(lwBearing, ciData) )
                        {
                            ciData.RedrawNowLockedVertex = false;
                            clearAll = true;
                        }
                        BearingReadout = (float)PathMng.GetLockedVertexBearing(BearingReadout);
                    }
                    else if ( PathMng.IsLockedVertexSet && ciData.IsDistanceIncreasing() )
                    {
                        // 03/11/2017 just clear lockedvertex and run next pass
                        ciData.ClearLockedVertex(true);
                        clearAll = PathMng.IsLockedVertexSet;
                    }

                    // A finished or receding lock is cleared. A hard lock goes through the clear
                    // command, a soft lock clears the trackers and the lock directly.
                    if ( clearAll )
                    {
                        if ( PathMng.IsLockedVertexSetHard )
                            drawArea.PostCommand("Menu.600.428", 100);
                        else
                        {
                            drawArea.PostCommand("20.Clear.Path.Trackers", 500);
                            PathMng.ClearLockedVertex(false);
                            ciData.ClearLockedVertex(PathMng.IsLockedVertexSet, false);
                        }
                    }
                }

                // end special fix changes
            }

            ciData.SetPaintData();

            return true;
        }

        /// <summary>
        /// Index 5 returns a copy of the current offset point instead of a stored tracker point.
        /// </summary>
        public override JaltaRa.PointD GetTrackerPoint(int ix)
        {
            if ( ix == 5 && ciData != null )
            {
                return new JaltaRa.PointD(ciData.CurrentOffset);
            }
            return base.GetTrackerPoint(ix);
        }

        /// <summary>
        /// Always returns two entries. Entry 0 is the primary crash: a perpendicular segment within
        /// 5 degrees of the target bearing is preferred, then a general-direction match, then an
        /// arc when inside an arc, then the first valid one. Entry 1 is the nearest intersection or
        /// arc crash on the other side, or null.
        /// </summary>
        private CutPosition[] GetBestOffsetCrashPositions(System.Collections.Generic.SortedList<int, CutPosition> cutPointPositionsByVertex)
        {
            if ( cutPointPositionsByVertex.Count == 0 )
                return new CutPosition[2]; // not unexpected as any no cutting hole is at zero offset

            if ( cutPointPositionsByVertex.Count == 1 )
                return new CutPosition[] { cutPointPositionsByVertex.Values[0], null };

            CutPosition[] retData = new CutPosition[2];

            // get the best two, just need inside crash but also the one that would allow travel if mouse on other side
            // guide box will flick around
            int crashPosition = -1;
            double closestToCentre = 99999.0;
            // to match perpendic travel closer to target bearing. if a double arrow does not appear
            // off a perpendicular segment we are better off waiting for the next segment as we are moving
            // in a direction that is not desired. We therefore msut match the lock logic with the nearnest
            // cutter crash
            foreach ( int key in cutPointPositionsByVertex.Keys )
            {
                CutPosition cutPos = cutPointPositionsByVertex[key];

                if ( cutPos.IsValid && !cutPos.IsIntersectionSegment && !cutPos.IsArc )
                {
                    // We want to know the closest crash and that the perpendicular bearing is within a travel direction
                    crashPosition = key;

                    // A perpendicular segment within 5 degrees ends the search. Any other plain
                    // segment is still remembered but the loop keeps looking.
                    if ( JaltaRa.SurveyMaths.issamebearing(ciData.TargetPathBearing, cutPos.BearingTravel, 5) &&
                        cutPos.IsSegmentPerpendicular )
                    {
                        // Skips over any segments that are closer but are not within travel angle for better crash
                        break;
                    }
                    continue;
                }

                if ( cutPos.IsValid && JaltaRa.SurveyMaths.issamebearingbothdirections(ciData.TargetPathBearing, cutPos.BearingTravel) )
                {
                    // if it is in the general direction we will use this as if it becomes locked, there will be no abrupt change
                    crashPosition = key;
                }

            }

            // If there is no crash position that perpendicular to travel, we will take the first crash 
            if ( crashPosition == -1 )
            {
                if ( PathMng.InsideArc )
                {
                    foreach ( int key in cutPointPositionsByVertex.Keys )
                    {
                        CutPosition cutPos = cutPointPositionsByVertex[key];
                        if ( cutPos.IsValid && cutPos.IsArc ) // Inside Arc check 2016/02/25
                        {
                            retData[0] = cutPos;
                            crashPosition = key;
                            break;
                        }
                    }
                }

                // The based crash test, most likely rule 1, we set the opposite probable mouse check
                if ( crashPosition == -1 )
                    foreach ( int key in cutPointPositionsByVertex.Keys )
                    {
                        CutPosition cutPos = cutPointPositionsByVertex[key];
                        if ( cutPos.IsValid )
                        {
                            retData[0] = cutPos;
                            break;
                        }
                    }
            }
            else // we found a position perpendicular to travel
                retData[0] = cutPointPositionsByVertex[crashPosition];


            // so the other position is the best next distance
            crashPosition = -1;
            foreach ( int key in cutPointPositionsByVertex.Keys )
            {
                CutPosition cutPos = cutPointPositionsByVertex[key];
                // 02/06/2020 - if there are two curcle intersections we cannnot have two positions that are simply counter
                // 11/02/2018 - remove this for Arcs so not to jam 
                //  though not totally appropriate as it takes the first crash only if the next segments are continous and not ortho
                if ( cutPos.IsArc && !ciData.IsCrashApproachingFar(cutPos.DistanceToVertices) )
                    continue;

                if ( cutPos.IsValid )
                {
                    // two problem areas when we allow arc search - a) a bearing match with a line is allowed causing jump to lock to a line. Fixed it by checking arc or line. - fixed
                    // 09/04/2018 this was checking for the opposite as did not work for single locked vertex reverse double bearing due to elimination of arc segment check 
                    if ( cutPos.IsIntersectionSegment || cutPos.IsArc )
                    {
                        // Takes intersection segments not parallel to the last travel within 2.5
                        // degrees, or arcs, or any candidate when the slot end is locked.
                        if ( !JaltaRa.SurveyMaths.issamebearingbothdirections(ciData.LastTravelBearing, cutPos.BearingTravel, 2.5) ||
                                cutPos.IsArc ||
                                ciData.LockSlotEndNow)
                        {// We want to find the closest crash and that within the allowed 10-170 angle still
                            if ( crashPosition == -1 )
                            {
                                closestToCentre = Math.Abs(cutPos.DistanceDirect);
                                crashPosition = key;
                            }
                            else if ( Math.Abs(cutPos.DistanceDirect) < closestToCentre )
                            {
                                // The 0.005 deducted from the stored distance adds hysteresis, so
                                // a later candidate must be clearly closer to replace the current
                                // one as the mouse moves.
                                closestToCentre = Math.Abs(cutPos.DistanceDirect) - 0.005; // small leeway to go with mouse move
                                crashPosition = key;
                            }
                        }
                    }
                }
            }

            if ( PathMng.IsCutterCircular )
            {
                if ( crashPosition != -1 )
                    retData[1] = cutPointPositionsByVertex[crashPosition];
            }
            else
            {
                // all & part locked booleans local here to passback onto PathMan 
                // guide box creation needs to also respond to part lock
                if ( crashPosition != -1 )
                    retData[1] = cutPointPositionsByVertex[crashPosition];

                if ( retData[1] != null )
                {
                    // 22/02/2016 - guide box stuff now issued in SetGuideBoxVisible RULES
                    // soon as we sense an opposite, we cancel the thought there is a double
                    if ( retData[1].IsArc )
                        retData[1].IsIntersectionSegment = true; // always on if arc
                    else if ( !retData[1].IsCrashApproaching(ciData.DistanceForCrashToBeDetectedEarly) )
                        retData[1] = null;
                    else if ( ciData.IsTurnLockBearingSet &&
                        JaltaRa.SurveyMaths.issamebearingbothdirections(retData[1].BearingTravel, ciData.TurnLockBearing, 5) )
                    {
                        // force switch to the first when turn lock and first just is the opposite
                        retData[0] = retData[1];
                        retData[1] = null;
                    }
                }
            }

            return retData;
        }

        private bool ShowCutterTracker(DrawAreaControl drawArea)
        {
            return ShowCutterTracker(drawArea, drawArea.DcmMng.PanMng.MandrelTargetPoint.Clone());
        }

        /// <summary>
        /// Returns false only when the manager gives no tracker entities. Each entity that is added
        /// also counts toward circleCount.
        /// </summary>
        private bool ShowCutterTracker(DrawAreaControl drawArea, JaltaRa.PointD currentCentre)
        {
            ArrayList addOns = PathMng.GetTrackerEntities(drawArea, currentCentre);
            if ( addOns == null )
                return false;

            if ( drawArea.DcmMng.DGSDisplay.showCutPath |
                addOns.Count > 0 )// place the centre point over it 230322
            {
                foreach ( Entity geo in addOns )
                {
                    circleCount++;
                    GuideEntities.Add(geo);
                }

                return true;
            }
            return true;
        }

        /// <summary>
        /// Adds a white arc for the cut path. Once circleCount reaches the limit, which shrinks as
        /// the mandrel width grows, the oldest arc at circleStart is removed so the trail keeps a
        /// fixed length.
        /// </summary>
        private void ShowCutPath(DrawAreaControl drawArea, JaltaRa.PointD from, JaltaRa.PointD currentCentre)
        {
            this.circleLimit = this.circleLimitStart;
            this.circleLimit -= drawArea.DgsMng.CurrentCutterMandrelScreenWidthAsPercentageOfScreen * 2;

            DrawnEntity = new Draw2PointArc(drawArea, from, from, currentCentre, true);
            DrawnEntity.SetId(drawArea);
            DrawnEntity.penOverride = 103; // white
            GuideEntities.Add(DrawnEntity);
            circleCount++;

            if ( circleStart == -1 )// 2016/01/06 first clear occuringright after manadandle arc circle moved here no arc clear for a while
            {
                circleStart = GuideEntities.Count - 1;
            }

            if ( circleCount >= circleLimit && circleStart > -1 && GuideEntities.Count > circleStart )
            {
                // If the slot at circleStart is not an arc, the index moves forward instead of
                // removing anything.
                if ( GuideEntities[circleStart].GetType().Equals(typeof(Draw2PointArc)) ) // seems to be possible something else is in the positioen
                {
                    Entity entity = GuideEntities[circleStart]  ;
                    if ( entity != null )
                    {
                        long id = entity.ID;
                        // Disposed only when Final() allows it, because several entities can share
                        // an ID. The ID is still cleared from the guide manager.
                        if ( entity.Final() ) // can be more than one entity with the same ID
                            entity.Dispose();

                        GuideEntities.RemoveAt(circleStart);
                        circleCount--;// not circleStart
                        drawArea.GuideMng.ClearGuideEntity(id);
                    }
                }
                else
                    circleStart++;
            }
        }

        /// <summary>
        /// Searches one path at offset/5, then offset/2, then the full offset. Example: offset 1.0
        /// tries 0.2, 0.5, 1.0. A zero offset gets only the first try. A match always locks the
        /// path when fewer than five guides exist.
        /// </summary>
        private int LocateNearestPathVertex(DrawAreaControl drawArea, CutPathBase currentBestPath, JaltaRa.PointD cent, double offset)
        {
            int retVertex = -1;
            bool orginal = SurveyMaths.iszero(offset);
            double smallerOffset = offset;
            if ( !orginal )
                smallerOffset = offset / 5;
            if ( (retVertex = currentBestPath.GetNearestVertex(cent, smallerOffset)) > -1 )
            {
                // At the first tier the path is made current only when the centre is within twice
                // the offset of a vertex.
                if ( !SurveyMaths.iszero(offset) && currentBestPath.GetDistanceToVertex(cent) < (offset * 2) )
                    SetCurrentPath(drawArea, currentBestPath, 11, smallerOffset, true);
            }
            else if ( !orginal )
            {
                double smallestOffset = offset / 2;
                if ( (retVertex = currentBestPath.GetNearestVertex(cent, smallestOffset)) > -1 )
                    SetCurrentPath(drawArea, currentBestPath, 12, smallestOffset, true);
                else
                {
                    if ( (retVertex = currentBestPath.GetNearestVertex(cent, offset)) > -1 )
                        SetCurrentPath(drawArea, currentBestPath, 13, offset, true);
                    else
                        retVertex = -1;
                }
            }

            if ( retVertex != -1 && GuideEntities.Count < 5 )
                SetCurrentPath(drawArea, currentBestPath, 14, offset, true);

            return retVertex;
        }

        /// <summary>
        /// Widens the search on a click. The first try uses half the finger radius, then two,
        /// three, up to ten times the radius. Example: radius 2 tries 1, 4, 6 ... 20. Stops at the
        /// first path that yields a vertex.
        /// </summary>
        private int LocatePathSegmentOnMouseDown(DrawAreaControl drewArea, JaltaRa.PointD cent, double offset)
        {
            int retVertex = -1;
            // first we will just try to see if a vertex is within 50% width snap of the mandrel
            double attemptOffset = offset;
            CutPathBase closestPath = PathMng.GetClosestPath(cent, false);
            if ( closestPath != null )
            {
                for ( int ix = 0; ix < 10; ix++ )
                {
                    // because currently we are considering the actual path on screen which will not always
                    // resolve, we will try one attempt at least tqo whole mandrels say to match a path on screen
                    // because we can only be certain if a fininte path on sreen whether it is actually beign 
                    // resolved
                    // the finalCutOffset includes holder and tool width and each increments by cutter track width
                    if (ix == 0) // just close to cutter path half track size
                        attemptOffset = offset - (offset/2);
                    else
                        attemptOffset = offset + (offset * ix);
                    if ((retVertex = LocateNearestPathVertex(drewArea, closestPath, cent, attemptOffset)) > -1)
                    {
                        SetCurrentPath(drewArea, closestPath, 1, attemptOffset);
                        break;
                    }
                }
            }

            return retVertex;
        }

        /// <summary>
        /// Finds the nearest vertex for the cutter centre. The locked path is tried first, and a
        /// mill releases the lock beyond two diameters. Otherwise the search widens in stages:
        /// closest path at a reduced offset, then any non-display path at offset/2, then at the
        /// full offset. Returns -1 when nothing matches.
        /// </summary>
        private int LocateNearestPathVertex(DrawAreaControl drewArea, JaltaRa.PointD cent, double offset)
        {
            bool allPathSearch = false;
            int retVertex = -1;
            if ( CurrentTargetPath == null )
            {
                allPathSearch = true;
                PathMng.PathLocked = false;
            }

            bool isO = JaltaRa.SurveyMaths.iszero(offset);
            // An offset below 0.0005 means the cutter is touching the path. The offset is then
            // negated, and later scaled by -1.5, so that the search runs on the inside path.
            bool isVSO = offset < 0.0005;
            if ( PathMng.PathLocked == true )
            {
                retVertex = LocateNearestPathVertex(drewArea, CurrentTargetPath, cent, offset);
                if ( retVertex < 0 )
                    PathMng.PathLocked = false;
                else if ( PathMng.IsMill )
                {
                    if ( CurrentTargetPath.GetDistanceFrom(cent) > PathMng.GetDiameter() * 2 )
                        PathMng.PathLocked = false;
                }
            }

            if ( PathMng.PathLocked == false )
            {
                // Now for double offset challenge it will remove offsets
                // for single path retest right at the very circumference
                double smallerOffset = offset;
                if ( isVSO )
                {// cutter touching path
                    smallerOffset *= (-1);
                }
                else
                {// Consider the cutter offset from centre line - this will make the guide box switch more precise
                 // when near circle or arc that there must be a path for both sets of offset vertices to match each
                 // other and be correct - works fine
                    if ( !isO )
                        smallerOffset = offset / 5;
                }
                CutPathBase currentBestPath = PathMng.GetClosestPath(cent, allPathSearch);
                if ( currentBestPath != null )
                {
                    if ( (retVertex = LocateNearestPathVertex(drewArea, currentBestPath, cent, smallerOffset)) > -1 )
                        SetCurrentPath(drewArea, currentBestPath, 1, smallerOffset);
                }
                else
                {
                    // Returns -1 at once when no path is targeted and no closest path exists.
                    if ( allPathSearch )
                        return -1;// No display path
                }

                if ( retVertex == -1 && !isO )// No actual path match so attempt an earlier match
                {
                    if ( isVSO )
                    {// we look for the inside path matching and then extend it
                        smallerOffset = offset * (-1.5);
                    }
                    else
                        smallerOffset = offset / 2;
                    foreach ( CutPathBase path in PathMng.TargetPaths )
                    {
                        if ( path.DisplayOnly )// for two fingered found earlier than a guide lock please
                            continue;
                        if ( (retVertex = path.GetNearestVertex(cent, smallerOffset)) > -1 )
                        {
                            SetCurrentPath(drewArea, path, 2, smallerOffset);
                            break;
                        }
                    }
                }

                if ( retVertex == -1 )
                {
                    // Path drawing has been forced because major change
                    // from the clear button the path has to be found at either 2 offsets from
                    // the match, any attempt at an average or similar marches results in bad results
                    // Find the path that it has the closest nearest vertex to the offset we were looking for
                    foreach ( CutPathBase path in PathMng.TargetPaths )
                    {
                        if ( path.DisplayOnly )// for two fingered found earlier not to ce confused
                            continue;
                        if ( (retVertex = path.GetNearestVertex(cent, offset)) > -1 )
                        {
                            SetCurrentPath(drewArea, path, 3, offset);
                            break;
                        }
                    }
                }
            }

            return retVertex;
        }

        /// <summary>
        /// The short overload always locks the path.
        /// </summary>
        private void SetCurrentPath(DrawAreaControl drewArea, CutPathBase path,
            int testNo, double offset)
        {
            SetCurrentPath(drewArea, path, testNo, offset, true);
        }

        private void SetCurrentPath(DrawAreaControl drewArea, CutPathBase path,
            int testNo, double offset, bool lockPath)
        {
            // Guide entities are rebuilt only when the target path changes, or when fewer than
            // five guides exist, which means they were probably cleared.
            if ( PathMng.ChangeTargetPath(path) || GuideEntities.Count < 5 )
            {
                if ( PathMng.ChangeDisplayPath(path) | lockPath )
                {
                    TrackerClearGuideEntities(drewArea);
                    // Uses the non-short-circuit |, so lockPath true always locks and redraws the
                    // path.
                    if ( PathMng.PathLocked | lockPath )
                    {
                        PathMng.PathLocked = lockPath;
                        CreatePathGuideEntities(drewArea, PathMng.CurrentDrawnPath, false);
                        TrackerRestoreGuideEntities(drewArea);
                    }
                }
            }
        }

        /// <summary>
        /// Draws one guide entity per vertex after the first, each from the previous vertex. Arcs
        /// use the fixed tracker colour, while lines use the lock-dependent colour.
        /// </summary>
        private void CreatePathGuideEntities(DrawAreaControl drewArea, CutPathBase centrepath, bool centroid)
        {
            JaltaRa.PointD p = new JaltaRa.PointD();
            int c = centrepath.Count;
            if ( c == 0 )
                return;

            bool first = true;
            int pen = GetColourGuideLine();
            for ( int ix = 0; ix < c; ix++ )
            {
                JaltaRa.VectorPathNode vpn = centrepath.GetVertexNode(ix);
                if ( !first )
                {
                    if ( !vpn.IsArc )
                        AddGuideLineEntity(drewArea, centrepath.GetVertex(ix - 1), centrepath.GetVertex(ix), pen);
                    else
                    {
                        AddGuideArcEntity(drewArea, centrepath.GetVertex(ix - 1), centrepath.GetVertex(ix), vpn.CenterPointD, vpn.IsCW, TrackerColour);
                    }
                }
                else
                {
                    first = false;
                    p.Copy(centrepath.GetVertex(ix));
                }
            }
        }

        private Entity AddGuideLineEntity(DrawAreaControl drewArea, JaltaRa.PointD pt1, JaltaRa.PointD pt2, int colour)
        {
            // Skips segments of 0.005 or shorter and returns null for them. Callers must handle
            // null.
            if ( pt1.Length(pt2) > 0.005 )
            {
                DrawLine l = new DrawLine(drewArea, pt1.X, pt1.Y, pt2.X, pt2.Y);
                l.SetId(drewArea);
                l.SetPenOverride(colour);
                GuideEntities.Add(l);
                return l;
            }
            return null;
        }

        /// <summary>
        /// Arc end points are swapped for clockwise arcs, so that the arc is always drawn from the
        /// same end. An arc matching the circle-search entity within 0.005 is shown red.
        /// </summary>
        private void AddGuideArcEntity(DrawAreaControl drewArea, JaltaRa.PointD pt1, JaltaRa.PointD pt2, JaltaRa.PointD pt3, bool isCw, int colour)
        {
            Draw2PointArc l = new Draw2PointArc(drewArea, isCw ? pt2 : pt1, isCw ? pt1 : pt2, pt3, false);
            l.SetId(drewArea);
            l.SetPenOverride(colour);
            if ( PathMng.CircleSearchEntityId != -1 )
            {
                Entity obj = drewArea.LayerMng.FindEntityByID(PathMng.CircleSearchEntityId);
                if ( obj != null &&
                    obj.IsSameArc(pt1, pt2, pt3, 0.005))
                {
                    l.SetPenOverride(TrackerColourRed);
                }
            }
            GuideEntities.Add(l);
        }

        /// <summary>
        /// The cutter is green when a vertex is locked, or when the guide box is not close to
        /// geometry and no undercut is active.
        /// </summary>
        private bool IsHotSpotGreen()
        {
            if ( PathMng.IsLockedVertexSet )
                return true;

            if ( !PathMng.IsGuideBoxCloseToGeometry(ciData.GetTrueOffset()) && !PathMng.UnderCutNow )
                return true;

            return false;

        }

        private bool IsCutterSleepingAndGreen()// if the cutter is not about to go red
        {
            if ( IsHotSpotGreen() )
                return true;
            return false;
        }

        /// <summary>
        /// Only drops the references and leaves the entities themselves in place. Used when a
        /// non-circular cutter starts.
        /// </summary>
        private void ClearHotSpotGuideEntities()
        {
            for ( int ix = 0; ix < LatheHotSpotEntities.Length; ix++ )
            {
                LatheHotSpotEntities[ix] = null;
            }
        }

        /// <summary>
        /// Marks each side deleted before disposing it, so that IsHotSpotGuideEntitityValid reports
        /// the box as invalid.
        /// </summary>
        private void DeleteHotSpotGuideEntities()
        {
            for ( int ix = 0; ix < LatheHotSpotEntities.Length; ix++ )
            {
                if ( LatheHotSpotEntities[ix] != null && !LatheHotSpotEntities[ix].Deleted )
                {
                    LatheHotSpotEntities[ix].Deleted = true;
                    LatheHotSpotEntities[ix].Dispose();
                    LatheHotSpotEntities[ix] = null;
                }
            }
        }

        private bool IsHotSpotGuideEntitityValid()
        {
            for ( int ix = 0; ix < LatheHotSpotEntities.Length; ix++ )
            {
                if ( LatheHotSpotEntities[ix] == null || LatheHotSpotEntities[ix].Deleted )
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Draws four closed sides: side ix runs from corner ix to corner ix+1, and the last side
        /// wraps back to corner 0. Expects cnrs to hold at least four points.
        /// </summary>
        private void CreateHotSpotGuideEntitities(DrawAreaControl drawArea, JaltaRa.PointD[] cnrs, int colour)
        {
            for ( int ix = 0; ix < LatheHotSpotEntities.Length; ix++ )
            {
                int endix = (ix == LatheHotSpotEntities.Length - 1) ? 0 : ix + 1;

                LatheHotSpotEntities[ix] =
                    this.AddGuideLineEntity(drawArea, cnrs[ix], cnrs[endix], colour);
                hotSpotIds[ix] = LatheHotSpotEntities[ix].ID;
            }
        }

        /// <summary>
        /// Requires all four entities to be live, which IsHotSpotGuideEntitityValid checks before
        /// this is called.
        /// </summary>
        private void UpdateHotSpotGuideEntitities(DrawAreaControl drawArea, JaltaRa.PointD[] cnrs, int colour)
        {
            for ( int ix = 0; ix < LatheHotSpotEntities.Length; ix++ )
            {
                int endix = (ix == LatheHotSpotEntities.Length - 1) ? 0 : ix + 1;

                LatheHotSpotEntities[ix].SetPoint(Tool.LINE_FROM, cnrs[ix]);
                LatheHotSpotEntities[ix].SetPoint(Tool.LINE_TO, cnrs[endix]);
                LatheHotSpotEntities[ix].SetPenOverride(colour);
            }
            return;
        }

        /// <summary>
        /// Red only for a hard locked vertex.
        /// </summary>
        private int GetColourGuideBox()
        {
            if ( PathMng.IsLockedVertexSetHard == false ) // that does not mean hard
            {
                return TrackerColour;
            }

            // the line is of a different global hue
            return TrackerColourRed;
        }
        /// <summary>
        /// The guide line is red for a hard lock or when a mill touch is set.
        /// </summary>
        private int GetColourGuideLine()
        {

            if ( PathMng.IsLockedVertexSetHard == false && !PathMng.IsLastMillTouchSet() )
            {
                return TrackerColour;
            }
            // the locked segment guideline is of a 
            // different global hue
            return TrackerColourRed;
        }
        /// <summary>
        /// Keeps the four-sided guide box in step with the cutter. It is deleted when too far away,
        /// rebuilt when any side is missing, and otherwise moved in place to avoid creating new
        /// entities each frame.
        /// </summary>
        private void AddHotSpotGuideEntities(DrawAreaControl drawArea, CutIndicatorBase ciData)
        {
            int colour = GetColourGuideBox();

            ciData.HotSpotGreen = IsCutterSleepingAndGreen();

            // Removes a box left over from the previous path after the user clicks onto another
            // path from a locked path.
            if ( ciData.TooFarAway && GuideEntities.Count != 0 && LatheHotSpotEntities[0] != null )// now the the expects all hotspots to update including the corners
            {// no earlier leftiover when clicking to another path from lockpath
                DeleteHotSpotGuideEntities();
            }
            else if ( !IsHotSpotGuideEntitityValid() || GuideEntities.Count == 0 )
            {// this is now the most cost effective
                CreateHotSpotGuideEntitities(drawArea, PathMng.GetGuideBoxCorners(ciData), colour);
            }
            else
            {
                UpdateHotSpotGuideEntitities(drawArea, PathMng.GetGuideBoxCorners(ciData), colour);
            }

        }

        /// <summary>
        /// Identifies hot-spot box lines by the IDs saved when they were created. Those IDs stay in
        /// hotSpotIds after the box is deleted.
        /// </summary>
        private bool IsHotSpotEntity(Entity obj)
        {
            for ( int ix = 0; ix < hotSpotIds.Length; ix++ )
            {
                if ( obj.ID == hotSpotIds[ix] )
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Deletes locked guide lines (pen 100 or lower and not grey) whose bearing no longer
        /// matches the current guide-line bearing in either direction. Hot-spot box lines are
        /// skipped. Returns true if any line was deleted.
        /// </summary>
        private bool UpdateLockedGuideLineEntity(float currentGuideLineBearing, bool deleteGuideLines)
        {
            int cnt = 0;
            // the check of two list deep is useless
            if ( GuideEntities.Count > 1 )
            {
                foreach ( Entity entity in GuideEntities )
                {
                    if ( IsHotSpotEntity(entity) )
                        continue;

                    // this incoming has been tested twice
                    if ( entity.GetType().Equals(typeof(DrawLine)) )
                    {
                        JaltaRa.PointD p1 = entity.GetPointD(0);
                        JaltaRa.PointD p2 = entity.GetPointD(1);

                        // 23/02/2016 - fixed this issue of two overrides at the same time
                        // model movement locks need the slowdown to occur
                        if ( (entity.penOverride <= 100 && PathMng.IsLockedSegment(entity.ID)) &&
                            !JaltaRa.SurveyMaths.issamebearingbothdirectionsDgs(currentGuideLineBearing, JaltaRa.SurveyMaths.bearing(p1, p2))
                            &&
                            entity.penOverride != TrackerColourGrey
                            )
                        {
                            // this is a previously locked mouse highlighted segment with a delayed opposite bearing
                            entity.Delete();
                            cnt++;
                        }

                    }
                }


            }
            return cnt > 0;
        }

        private void UpdateLockedGuideLineEntity(JaltaRa.PointD center)
        {
            // 02/12/2018 - dragged selection lock lines and double lock requests and this was triggered without check
            if ( PathMng.IsLockedVertexSet == false ||
                PathMng.IsLockedVertexDrawingFinished )
                return;

            JaltaRa.PointD LineOfResponsibilityPt1 = PathMng.GetLockedVertexPointD();
            if ( LineOfResponsibilityPt1 == null )
                return;

            bool isCutterCircular = PathMng.IsLathe && PathMng.IsCutterCircular;
            double perpi = 0, perpo = 0, perpe = 0; // perpi="parameter on infinite line from 0.0 to 1.0", perpo="offset from 1-2 line to 3", perpe="end condition"
            JaltaRa.PointD pt1 = null, pt2 = null;
            ArrayList lineEntities = new ArrayList();

            // With a single guide entity only its colour is refreshed, and no segment matching is
            // done.
            if ( GuideEntities.Count == 1 )
            {// just change colour, not likely to happen but done anyway 
                GuideEntities.LastEntity.penOverride = this.GetColourGuideLine();
                return;
            }
            else if ( GuideEntities.Count > 1 )
            {

                foreach ( Entity entity in GuideEntities )
                {
                    if ( IsHotSpotEntity(entity) )
                        continue;

                    // reset (unlock or lock) the colour over to match the global lock colour
                    // that must be initiated against declared right now variable 
                    // this incoming has been tested twice

                    if ( !entity.GetType().Equals(typeof(DrawLine)) )
                        continue;

                    pt1 = entity.GetPointD(0);
                    pt2 = entity.GetPointD(1);

                    // 2017/02/12 - seem to be here just for notification to the operator
                    // of unlocked line - magenta

                    // 2016/01/21
                    // We need to know if the locked point is both lines
                    // We then need to set the segment that is hit by the current mouse
                    // it could well be a change point 
                    if ( entity.penOverride > 100 )
                    {
                        if (
                            (System.Math.Abs(JaltaRa.SurveyMaths.perpoffs(center.X, center.Y, pt1.X, pt1.Y, pt2.X, pt2.Y,
                                ref perpi, ref perpo, ref perpe))) >
                            PathMng.GetDiameter() * 2)
                            entity.SetPenOverride(103); // white - perp stretch
                        else
                            entity.SetPenOverride(101); // 101= MagentaBright

                    }
                    else
                        entity.SetPenOverride(3);// DarkGoldenrod

                    // 2016/01/21 - fixed - above meant that NO segments were marked for locking
                    // The test here must always be distance so a 50% reset is required
                    // 29/01/2016 prod problem selecting two wrong segments because of bearing, 
                    // has to be distance alone and continuity
                    bool found = pt1.Length(LineOfResponsibilityPt1) < 0.005 || pt2.Length(LineOfResponsibilityPt1) < 0.005;
                    if ( !found ) // must have at least one end point (fuzzy match)
                        found = JaltaRa.SurveyMaths.is_point_on_line(LineOfResponsibilityPt1, pt1, pt2);

                    bool perpMatch = PathMng.LockedVertexMatchesSegment
                        (JaltaRa.SurveyMaths.bearing(pt1, pt2));
                    // A circular lathe cutter needs either a point match or a bearing match. Other
                    // cutters need both.
                    if ( (isCutterCircular && (found | perpMatch)) ||
                        (found && perpMatch) )
                        lineEntities.Add(entity);


                }

                // need to reduce the process by eliminate any segments that do not cross the mouse perpen to the actual locked vertex point
                ArrayList newSegments = new ArrayList();

                // Just needs one intersection as one of the above must cross
                foreach ( Entity dl in lineEntities )
                {
                    pt1 = dl.GetPointD(0);
                    pt2 = dl.GetPointD(1);

                    // 02/03/2016 must be from last screen clickPoint location we know it is blue at this stage
                    // sorted from the lowest to highest distance from the click point
                    newSegments.Add(String.Format("{0:0000000000}:{1:0000000000}",
                        (int)(Math.Abs(JaltaRa.SurveyMaths.perpoffs(lastClickPoint.X, lastClickPoint.Y, pt1.X, pt1.Y, pt2.X, pt2.Y,
                        ref perpi, ref perpo, ref perpe)) * 100),
                        dl.ID)); // has to be the unique trump card       
                }

                // An ordinal string sort here equals a numeric sort on distance only because both
                // fields are zero-padded to a fixed width.
                newSegments.Sort();

                if ( newSegments.Count > 0 )
                {
                    for ( int ix = 0; ix < newSegments.Count; ix++ )
                    {
                        // this loop just to mark the line the has the minimum distance from the click point
                        // the action code will pull apart any selections that are locked because an opposite is seen at
                        // that point of the segment
                        // So once line segment drawing finsihed don't allow animore to mess the pannoramic locked vertex grow
                        if ( PathMng.IsLockedVertexDrawingFinished )
                            break;

                        Entity entity = null;

                        // need to turn off all other segments once we have found the closest click point to the screen
                        string key =
                        newSegments[ix].ToString().Substring(11);
                        foreach ( Entity eo in GuideEntities )
                        {
                            if ( String.Format("{0:0000000000}", eo.ID) == key )
                            {
                                entity = eo;
                                break;
                            }
                        }

                        // reset (unlock or lock) the colour over to match the global lock colour
                        // that must be initiated against declared right now variable
                        entity.SetPenOverride(
                            this.GetColourGuideLine());// new method to alter locked or not with mousedown

                        // Segments already selected keep their selection state, but their colour
                        // is still refreshed above.
                        if ( entity.Selected )
                            continue;

                        if ( PathMng.IsLockedVertexSetHard )
                            entity.Selected = false;// new rule 15 makes red and changes CRITITAL entity variable
                        else
                            entity.Selected = true; // should mean the same thing if done on mouse down

                        // important check here for dragging line etc when mouse up event may have left PathMng.IsLockedSet false
                        // 31/10/2017 - appears to be a very high dependency on requiring the correct two-fingered object change
                        if ( PathMng.IsLockedVertexSet )
                        {
                            PathMng.SetLockedVertextCount(entity.ID);
                            ((DrawLine)entity).ExtendLineToPoint(center);
                        }
                    }
                }

            }

            return;
        }
    }
}
