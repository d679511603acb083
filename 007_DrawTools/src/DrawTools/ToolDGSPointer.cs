/*
 * Drives an interactive cut path from the pointer. When cutting is active, mouse moves feed world
 * points into a single mill or lathe cut-path tracker, which adds guides and updates the distance
 * and bearing readouts; otherwise the tool acts like the base pointer and posts "10.Cut.Active"
 * once the manager reports cutting. ToggleSwitch turns string commands into state changes on the
 * shared cutactive flag and Tracker, then runs one common restart sequence. Tracker resets go
 * through ResetAllTrackerData, which either resets the tracker in place or clears the trackers,
 * depending on the command name.
 */
using System;
using Base.Drawing;
using System.IO;
using JaltaRa;

namespace DrawTools
{
    /// <summary>
    /// A custom tool class for moving geometry objects.
    /// </summary>
    class ToolDGSPointer : ToolPointer
    {
        PointI lastScreenPoint = new PointI();
        /// <summary>
        /// Last world position handed to the tracker. OnMouseMove only feeds a new point once the
        /// cursor is more than 0.001 world units from it, and OnMouseUp overwrites it with the
        /// release position.
        /// </summary>
        PointD lastWorldPoint = new PointD();
        /// <summary>
        /// Local cut-mode flag, copied from the manager in ToolStart and afterwards changed only by
        /// ToggleSwitch commands; it decides whether mouse movement drives the tracker.
        /// </summary>
        bool cutactive = false;
        int minDistance;
        /// <summary>
        /// Seed size in screen units; SetSeed converts it to minDistanceWorld at the current view
        /// scale.
        /// </summary>
        int minDistanceSeed = 1;
        double minDistanceWorld;

        // Constructor setup the tool.
        public ToolDGSPointer(App.AppManager Appin, string data, int type)
                : base(Appin, data,type)
        {
            // The pointer context menu and object selection menu are suppressed, and the tracker
            // is not reset on every redraw, so a cut path in progress survives repaints.
            ShowPointerContextMenu = false;
            AllowObjectSelectionMenu = false;
            PointerClass = true;
            ResetTrackerOnReDraw = false;
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);
            // Re-sync with the manager on every start, because otherwise cutactive only changes
            // through ToggleSwitch commands.
            cutactive = drawArea.DgsMng.IsCutActive;
            // Turn off object snap
            SnapPoint = SnapTypeAllowed.NoSnap;
            SnapOther = SnapTypeAllowed.NoSnap;
        }


        public override void ToolReDraw(DrawAreaControl dac)
        {
            // Recomputes the seed before drawing, so a zoom that changes its world width clears
            // guides built at the old scale.
            SetSeed(dac);

            if (dac.DgsMng != null)
            {
                // The cutter screen width is refreshed on each redraw so it follows the current
                // view scaling.
                dac.DgsMng.SetMandrelCutterScreenWidth(dac.DcmMng);
            }
            base.ToolReDraw(dac);
        }

        /// <summary>
        /// Tool has been cancelled show tool remove them self.
        /// </summary>
        /// <param name="drawArea"> Current draw area.</param>
        /// <param name="func"> Reason for the cancel.</param>
        /// <returns>Boolean keepTool Indication if the tool wants to stay selected.</returns>
        public override bool ToolCancel(DrawAreaControl drawArea, string func)
        {
            // While console menu "Menu.600" is current, the cancel is handled here and the tool
            // always stays selected. "Messages" zeroes both readouts and posts a path clear;
            // "NewFile" makes sure a tracker exists and resets it; any other reason returns true
            // with no action.
            if (drawArea.CurrentConsoleMenuIs("Menu.600"))
            {
                Boolean Ok = true;
                if (func == "Messages")
                {
                    drawArea.DgsMng.DGSReadoutQB = 0;
                    drawArea.DgsMng.DGSReadoutQD = 0;
                    drawArea.PostCommand("20.Clear.Path", true);
                }
                else
                if (func == "NewFile")
                {
                    StartCutTracker(drawArea);
                    Tracker.TrackerReset(drawArea, func);
                }
                return Ok;
            }
            return base.ToolCancel(drawArea, func);
        }


        public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
        {
            // The base class gets the first chance at the command; if it handles it, none of the
            // cut logic below runs.
            bool ok = base.ToggleSwitch(drawArea, data);
            bool ChangeToPan = false;
            bool allowCommandPost = false;
            bool RestoreReadouts = false;
            drawArea.GetApp().PgmSet.ThrowException();
            if (ok)
            {
                return ok;
            }
            // Each branch only sets flags; the shared restart block after the branches does the
            // actual switch into cut mode when ChangeToPan and cutactive are both true.
            try
            {
                ChangeToPan = false;
                allowCommandPost = false;
                // A full reset or the end of opening leaves cut mode, so the restart block below
                // is skipped because cutactive is false.
                if (data == "Reset.All" || data == "DGS.Open.End")
                {
                    cutactive = false;
                    TrackerReset(drawArea);
                    Start = true;
                }
                else if (data == "Cut.Force.Move")
                {
                    // Makes the next OnMouseMove rebuild guides even when the pointer has not
                    // moved.
                    if (Tracker != null)
                    {
                        Tracker.ForceMouseMove = true;
                        drawArea.PostCommandReDrawAll(false, true);
                    }
                }
                else if (data == "15.Cut.Inactive")
                {
                    cutactive = false;
                    this.App.PgmSet.GetViewSettings.DrawText = true;
                    ChangeToPan = true;
                }
                else
                    if ((data == "Menu.600.428" || data == "10.Cut.Active") && drawArea.DgsMng.IsDROMode())
                    {
                    cutactive = true;
                    this.App.PgmSet.GetViewSettings.DrawText = false;
                    ChangeToPan = true;
                }
                else if (drawArea.CurrentConsoleMenuIs("Menu.600"))
                {
                    // StartCutTracker only creates a tracker when none exists, so "20.Clear.Path"
                    // does not replace an existing one.
                    if (Tracker == null || data == "20.Clear.Path")
                    {
                        StartCutTracker(drawArea);
                    }
                    allowCommandPost = true;
                    switch (data)
                    {
                        case "Menu.800.832":
                            ChangeToPan = true;
                            break;
                        case "10.Cut.Active":
                            cutactive = true;
                            ChangeToPan = true;
                            this.App.PgmSet.GetViewSettings.DrawText = false ;
                            this.App.PgmSet.GetViewSettings.Draw2dCross = false;
                            break;
                        case "20.Clear.Path":
                        case "Menu.600.428":
                        case "Redraw.All.SetState":
                            // Readouts are saved here and restored in the restart block after the
                            // synthetic mouse down, which would otherwise overwrite them.
                            drawArea.DgsMng.SaveCutReadouts();
                            drawArea.ToolMng.ClearSelectedToolKey(data);
                            RestoreReadouts = ChangeToPan = true;
                            drawArea.ToggleEvent(data);
                            drawArea.DcmMng.PanResetDGS();
                            // "Redraw.All.SetState" posts no command and restarts only if cutting
                            // was not already on; for example, with cutactive already true,
                            // ChangeToPan becomes false and the cut keeps its current state.
                            if (data == "Redraw.All.SetState")
                            {
                                allowCommandPost = false;
                                ChangeToPan = !cutactive;
                            }
                            cutactive = true;
                            // ChangeToPan is always true for "Menu.600.428" at this point, so this
                            // resets the tracker in place for that command only.
                            if (ChangeToPan && data == "Menu.600.428")
                            {
                                TrackerReset(drawArea, data);
                            }
                            break;
                        // Resets the tracker under a name that ResetAllTrackerData skips, leaving
                        // the tracker data as it is; no rebuild is posted.
                        case "20.Clear.Path.Trackers":
                            ChangeToPan = allowCommandPost = false;
                            TrackerReset(drawArea, data);
                            break;
                        case "30.Reset.Or.Redraw":
                            drawArea.ToolMng.ClearSelectedToolKey(data);
                            RestoreReadouts = ChangeToPan = true;
                            TrackerReset(drawArea, "Menu.600.428");
                            break;
                        case "SetGuidePathOrderOnMouseDown":
                        case "SetGuidePathOrderOnMouseDown.Long":
                        case "SetGuidePathOrderOnMouseDown.Auto":
                            if (Tracker != null)
                            {
                                // An auto reorder is skipped while a forced move is still pending;
                                // manual clicks turn off auto clicking in the manager.
                                if (Tracker.ForceMouseMove && data.Contains("Auto"))
                                {
                                    break;
                                }
                                else
                                {
                                    if (!data.Contains("Auto"))
                                    {
                                        drawArea.DgsMng.SetData("allow.auto.click", false);
                                    }
                                }
                                // Index 4 holds the left-click position stored by OnMouseUp; the
                                // auto variant reads index 5 instead.
                                PointD P = Tracker.GetTrackerPoint(data.Contains("Auto") ? 5 : 4);
                                if (!data.Contains("Auto"))
                                {
                                    // ".Long" is not in ResetAllTrackerData's in-place list, so it
                                    // goes through ClearTrackers, which is why Tracker is tested
                                    // again before use.
                                    TrackerReset(drawArea, data);
                                }
                                if (Tracker != null && Tracker.SetGuidePathOrderOnMouseDown(drawArea, P,
                                                    drawArea.DcmMng.GetWorldFingerSnapHandleWidth(), data))
                                {
                                    // Forcing a move lets the next OnMouseMove produce a new guide
                                    // point for the new order.
                                    Tracker.ForceMouseMove = true;  //set it so it will generate a new guide point
                                    drawArea.PostCommandReDrawAll(false, true);
                                }
                                else
                                {
                                    allowCommandPost = false;
                                }
                                TrackerRestoreGuideEntities(drawArea);
                            }
                            else
                            {
                                // With no tracker the command is refused and the restart block is
                                // bypassed.
                                return false;
                            }
                            break;
                        default:
                            allowCommandPost = false;
                            break;
                    }
                    // A rebuild is posted here only when the restart block will not run, because
                    // that block posts its own.
                    if (allowCommandPost && !ChangeToPan)
                    {
                        drawArea.PostCommandRebuildDelay();
                    }
                }
                // Restart sequence: reset the tracker, then feed a buttonless mouse down at the
                // display centre so the base tool starts again from a known point, and then
                // restore any readouts saved above.
                if (ChangeToPan && cutactive)
                {
                    Start = true;
                    SetSeed(drawArea);
                    TrackerReset(drawArea, "ToggleSwitch");
                    OnMouseDown(drawArea, new MouseEventArgs(MouseButtons.None, 0,
                                                                    drawArea.DcmMng.DisplayXCentre,
                                                                    drawArea.DcmMng.DisplayYCentre,
                                                                    0));
                    if (RestoreReadouts)
                    {
                        drawArea.DgsMng.RestoreCutReadouts();
                    }
                    drawArea.MouseRefreshRequired = true;
                    if (drawArea.DgsMng.ReStartTool(this.App.PgmSet, false))
                    {
                        drawArea.DcmMng.PaintMng.SetConsoleBuildRequestedDelayUntilAfterRebuild();
                    }
                    drawArea.DcmMng.PaintMng.SetConsoleBuildRequestedDelayUntilAfterRebuild();
                    drawArea.PostCommandRebuildDelay();
                }
            }
            catch (Exception ex)
            {
                // Errors are reported with the command text, and the base result is still
                // returned.
                this.App.UnhandledException(ex, "ToolDGSPointer.ToggleSwitch( data= " + data + ")");
            }
            return ok;
        }
        /// <summary>
        /// Keeps at most one cut tracker; the mill or lathe variant is chosen from the machine type
        /// at the time it is created.
        /// </summary>
        private void StartCutTracker(DrawAreaControl drawArea)
        {
            if (Tracker == null)
            {
                if (drawArea.DcmMng.DGS.IsDGSMill)
                {
                    AddTracker(new TrackerCutPathMill());
                }
                else
                {
                    AddTracker(new TrackerCutPathLathe());
                }
            }
        }

        /// <summary>
        /// Left empty so that no trackers are created when the tool starts; the cut tracker is
        /// created lazily by StartCutTracker.
        /// </summary>
        public override void TrackersStart(DrawAreaControl drawArea)
        {
        }
        public override void TrackerReset(DrawAreaControl drawArea)
        {
            // Both overloads run the local tracker cleanup before the base reset.
            ResetAllTrackerData(drawArea, "");
            base.TrackerReset(drawArea);
        }

        public override void TrackerReset(DrawAreaControl drawArea, string func)
        {
            ResetAllTrackerData(drawArea, func);
            base.TrackerReset(drawArea, func);
        }

        /// <summary>
        /// Three outcomes for an existing tracker: "20.Clear.Path.Trackers" leaves it untouched,
        /// the listed interactive commands reset it in place, and any other name (including "" from
        /// the one-argument overload) clears all trackers.
        /// </summary>
        private void ResetAllTrackerData(DrawAreaControl drawArea, string func)
        {
            try
            {
                if (Tracker != null)
                {
                    this.App.PgmSet.ConsoleMng.WriteLineAlways("ResetAllTrackerData(drawArea, " + func);
                    if (func == "20.Clear.Path.Trackers")
                    {
                    }
                    else
                        if (func == "MouseDownCut" || func == "ClearButton" || func == "ProcessButtonClick"
                                            || func == "ToggleSwitch" || func == "SetGuidePathOrderOnMouseDown" || func == "Menu.600.428")
                        {
                            if (Tracker != null)
                            {
                                Tracker.TrackerReset(drawArea, func);
                            }
                        }
                        else
                        {
                            ClearTrackers();
                        }
                }

            }
            catch (Exception ex)
            {
               this.App.UnhandledException(ex, "ResetAllTrackerData-ToolDGSPointer");
            }
            // Guide entities are cleared on every call, even with no tracker or after an
            // exception.
            drawArea.GuideMng.ClearGuideEntities();
        }

        public override void OnMouseDown(DrawAreaControl drawArea, MouseEventArgs e)
        {
            base.OnMouseDown(drawArea, e);
        }

        public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
        {
            PointD m;
            // When not cutting, a finished zoom rectangle is handled as a zoom and the cut logic
            // is skipped.
            if (!cutactive && drawArea.ZoomToNetRectangle())
            {
                drawArea.DrawNetRectangle = false;
                OnMouseMove(drawArea, e);
                base.OnMouseUp(drawArea, e);
                return;
            }
            if (cutactive)
            {
                drawArea.DrawNetRectangle = false;
            }
            m = drawArea.BackTrackMouseD(e.Location);
            // A long press only triggers a redraw with mouse move; it never records a cut point.
            if (e.LongPress)
            {
                drawArea.PostCommandReDrawAllMouseMove();
            }
            else
                if (Tracker != null || cutactive)
                {
                    if (cutactive && Tracker == null)
                    {
                        StartCutTracker(drawArea);
                    }
                    // A left click stores the cut start at tracker index 4, then posts the reorder
                    // command with a delay, so ToggleSwitch processes it after this event.
                    if (cutactive && e.Button == MouseButtons.Left)
                    {
                        PointD m1 = drawArea.BackTrackMouseD(e.Location, true, true);
                        StartCutTracker(drawArea);
                        Tracker.SetTrackerPoint(4, m1);
                        drawArea.PostCommand("SetGuidePathOrderOnMouseDown" + (e.LongPress ? ".Long" : ""),100);
                    }
                    // Leaving cut mode discards any tracker state left from a previous cut.
                    if (!cutactive && Tracker != null)
                    {
                        Tracker.TrackerReset(drawArea);
                    }
                }
            // Recorded for every release that reaches here, so the next move compares against the
            // release point.
            lastScreenPoint.X = e.X;
            lastScreenPoint.Y = e.Y;
            lastWorldPoint.Copy(m);
            base.OnMouseUp(drawArea, e);
        }

        public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
        {
            // Reopens the cut draw trace when the manager reports a new menu while tracing.
            if (drawArea.DgsMng.IsNewMenu && drawArea.DgsMng.IsCutDrawTrace())
            {
                drawArea.DgsMng.CommandPostOpenCutDrawTrace(drawArea);
            }
            // Unless cutting is on, a tracker exists and the event is flagged as mandrel, the move
            // goes to the base pointer. That path either counts a pending console paint or, if the
            // manager says cutting is on but this tool is not set up for it, posts
            // "10.Cut.Active".
            if (!(cutactive && Tracker != null && e.IsDGSMandrel))
            {
                base.OnMouseMove(drawArea, e);
                if (drawArea.DcmMng.PaintMng.IsConsolePaintRequired)
                {
                    drawArea.DcmMng.PaintMng.ConsolePaintCount++;
                }
                else
                    if (drawArea.DgsMng.IsCutActive)
                    {
                        if (!cutactive || Tracker == null)
                        {
                            drawArea.PostCommandDelay("10.Cut.Active");
                        }
                    }
                drawArea.ViewRefresh();
                return;
            }
            SetCursor(drawArea);

            //mouse position in world coordinate
            PointD m = drawArea.BackTrackMouseD(e.Location,false,false);
            PointI MScr = new PointI(e.Location);
            bool redraw = false;
            if (cutactive)
            {
                if (e.IsDGSMandrel)
                {
                    // With no current entity, a fresh polyline is started at the cursor;
                    // SnapGuidePoint may then move m, through ref, onto a snap point for the start
                    // of the cut.
                    if (Tracker.CurrentEntity == null)
                    {
                        //must destroy the Tracker Before it is recreated
                        Tracker.DestroyDrawnEntity();
                        Tracker.DestroyCurrentEntity();
                        Tracker.CurrentEntity = new DrawPolyline(drawArea, m, m, false, false, false, true);
                        //go get a new seed to find snap point for start of cut
                        SetSeed(drawArea);
                        SnapGuidePoint(drawArea, Tracker.CurrentEntity, 1, MScr, ref m);
                        if (GuidePoint != null && GuidePoint.Visible)
                        {
                            GuidePoint.Visible = false;
                        }
                    }
                    // Movement under 0.001 world units is ignored and lastWorldPoint stays put.
                    // For example, going from (10,10) to (10,10.0005) is skipped, but small steps
                    // add up until the total distance from the stored point exceeds the threshold.
                    if (m.Length(lastWorldPoint) > 0.001)
                    {
                        drawArea.DgsMng.DrawSelectedFirstDuringCutting = true;
                        lastWorldPoint.Copy(m);
                        Tracker.SetTrackerPoint(0, m);
                        // The view is refreshed only if adding guides actually painted something,
                        // which shows up as a change in the paint trace count.
                        int ptc = drawArea.PaintTraceCnt;
                        if (Tracker.CheckDirectionAndAddGuides(drawArea))
                        {
                            drawArea.DgsMng.DGSReadoutQD = Tracker.DistanceReadout;
                            drawArea.DgsMng.DGSReadoutQB = Tracker.BearingReadout;
                            if (ptc != drawArea.PaintTraceCnt) redraw = true;
                        }
                    }
                    else
                        if (Tracker.ForceMouseMove)
                        {
                            Tracker.CheckDirectionAndAddGuidesForced(drawArea);
                            Tracker.ForceMouseMove = false;
                            redraw = true;
                            drawArea.DgsMng.DGSReadoutQD = Tracker.DistanceReadout;
                            drawArea.DgsMng.DGSReadoutQB = Tracker.BearingReadout;
                            Tracker.SetTrackerPoint(0, m);
                        }
                }
                if (!redraw)
                {
                    // Lets the manager request a refresh when the tracker did not.
                    redraw = drawArea.DgsMng.IsData("redraw.now");
                }
            }
            if (redraw)
            {
                drawArea.ViewRefresh();
            }
        }

        /// <summary>
        /// Recomputes the world width of the seed; when it differs from the previous value, as
        /// after a zoom, existing tracker guides are cleared because they were built for the old
        /// scale.
        /// </summary>
        private void SetSeed(DrawAreaControl drawArea)
        {
            double minDistanceWorldOld = minDistanceWorld;
            minDistance = minDistanceSeed;
            minDistanceWorld = drawArea.DcmMng.ScreenToWorldWidth(minDistance);
            if (Tracker != null && !SurveyMaths.isequal (minDistanceWorldOld,minDistanceWorld))
            {
                Tracker.TrackerClearGuideEntities();
            }
        }
    }
}
