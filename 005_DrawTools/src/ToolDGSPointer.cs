/*
 * Pointer tool that switches between normal pointer behaviour and a cut mode in which mouse input
 * drives a cut-path tracker (mill or lathe, chosen from DcmMng.DGS). The cutactive flag decides
 * the mode: ToggleSwitch sets it from command strings, creates or resets the tracker, and restarts
 * the cut session with a synthetic mouse-down at the display centre. In cut mode a left mouse-up
 * stores a snap-free point in tracker slot 4 and posts a SetGuidePathOrderOnMouseDown command,
 * which ToggleSwitch later handles by passing that point to the tracker. Mouse moves feed tracker
 * slot 0 and copy the tracker's distance and bearing readouts into DgsMng. SetSeed turns a
 * one-pixel minimum distance into world units and clears guide entities whenever that width
 * changes.
 */
using System;
using System.Linq;
using Base.Drawing;
using Base.Data;
using Base.Enums;
using Base;
using DrawTools.App;
using Base.ToolTips;
using Base.Parts;
using JaltaRa;

namespace DrawTools
{
    internal class ToolDGSPointer : ToolPointer
    {

        /// <summary>
        /// Cut mode flag for this tool; synced from DgsMng.IsCutActive in ToolStart and switched by
        /// ToggleSwitch. It decides whether mouse events reach the tracker or the base pointer.
        /// </summary>
        bool cutactive = false;

        /// <summary>
        /// Last mouse-up position. OnMouseMove also updates lastWorldPoint and compares against it
        /// to skip moves smaller than 0.001 world units.
        /// </summary>
        PointI lastScreenPoint = new PointI();
        PointD lastWorldPoint = new PointD();

        /// <summary>
        /// Set by SetSeed: minDistance takes the seed of 1 pixel, and minDistanceWorld holds that
        /// width in world units for the current zoom.
        /// </summary>
        int minDistance;
        double minDistanceWorld;
        int minDistanceSeed = 1;

        /// <summary>
        /// Disables the pointer context menu and the object selection menu, and keeps the tracker
        /// alive across redraws instead of resetting it.
        /// </summary>
        public ToolDGSPointer(AppManager Appin, string data, int type) : base(Appin, data, type)
        {
            ShowPointerContextMenu = false; ;
            AllowObjectSelectionMenu = false;
            PointerClass = true;
            ResetTrackerOnReDraw = false;
        }


        /// <summary>
        /// Takes the cut state from DgsMng and turns off point and other snapping; mouse-up later
        /// asks BackTrackMouseD for a snap-free point explicitly.
        /// </summary>
        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);
            cutactive = drawArea.DgsMng.IsCutActive;
            SnapPoint = SnapTypeAllowed.NoSnap;
            SnapOther = SnapTypeAllowed.NoSnap;
        }


        public override void ToolReDraw(DrawAreaControl dac)
        {
            // Seed first, so a zoom change clears stale guide entities before the base redraw
            // paints them.
            SetSeed(dac);

            if (dac.DgsMng != null)
            {
                dac.DgsMng.SetMandrelCutterScreenWidth(dac.DcmMng);
            }
            base.ToolReDraw(dac);
        }

        public override bool ToolCancel(DrawAreaControl drawArea, string func)
        {
            // While console menu Menu.600 is current the cancel is consumed for every func
            // (returns true). Only "Messages" and "NewFile" do work here; other menus fall through
            // to the base tool.
            if (drawArea.CurrentConsoleMenuIs("Menu.600"))
            {
                if (func == "Messages")
                {
                    // Zero the distance and bearing readouts before posting the path clear.
                    drawArea.DgsMng.DGSReadoutQB = 0;
                    drawArea.DgsMng.DGSReadoutQD = 0;
                    drawArea.PostCommand("20.Clear.Path", true);
                }
                else if(func == "NewFile")
                {
                    StartCutTracker(drawArea);
                    Tracker.TrackerReset(drawArea, func);
                }
                return true;
            }
            return base.ToolCancel(drawArea, func);
        }

        public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
        {
            // The base tool gets first chance; the command is only interpreted here when the base
            // returns false, and the base result is returned unchanged.
            bool ret = base.ToggleSwitch(drawArea, data);

            drawArea.GetApp().PgmSet.ThrowException();

            if (!ret)
            {
                try
                {

                    // readouts asks for the cut-session restart at the end of this method;
                    // setallow additionally restores the readouts saved by SaveCutReadouts.
                    bool readouts = false;
                    bool setallow = false;
                    // Reset with no func goes through the "" path of ResetAllTrackerData, which
                    // clears all trackers rather than resetting them in place.
                    if (data == "Reset.All" || data == "DGS.Open.End")
                    {
                        cutactive = false;
                        TrackerReset(drawArea);

                        Start = true;
                    }
                    else if (data == "Cut.Force.Move")
                    {
                        if(Tracker != null)
                        {
                            Tracker.ForceMouseMove = true;
                            drawArea.PostCommandReDrawAll(false, true);
                        }
                    }
                    else if (data == "15.Cut.Inactive")
                    {
                        cutactive = false;
                        this.App.PgmSet.GetViewSettings.DrawText = true;

                        readouts = true;
                    }
                    else if ((data == "Menu.600.428" || data == "10.Cut.Active") && drawArea.DgsMng.IsDROMode())
                    {
                        cutactive = true;
                        this.App.PgmSet.GetViewSettings.DrawText = false;

                        readouts = true;
                    }
                    else if (drawArea.CurrentConsoleMenuIs("Menu.600"))
                    {
                        // Make sure a tracker exists before any menu command uses it;
                        // StartCutTracker does nothing when one is already present.
                        if (Tracker == null || data == "20.Clear.Path")
                        {
                            StartCutTracker(drawArea);
                        }
                        // Whether to post a delayed rebuild; it is only posted when readouts is
                        // false, because the restart block at the end posts its own rebuild.
                        bool isconsolebuild = true;

                        switch (data)
                        {
                            case "Menu.800.832":
                                readouts = true;
                                break;

                            case "10.Cut.Active":
                                cutactive = true;
                                readouts = true;
                                this.App.PgmSet.GetViewSettings.DrawText = false;
                                this.App.PgmSet.GetViewSettings.Draw2dCross = false;
                                break;

                            case "20.Clear.Path.Trackers":
                                // Func "20.Clear.Path.Trackers" makes ResetAllTrackerData leave
                                // the trackers untouched; only guide entities are cleared.
                                readouts = false;
                                isconsolebuild = false;
                                TrackerReset(drawArea, data);
                                break;

                            case "20.Clear.Path":
                            case "Menu.600.428":
                            case "Redraw.All.SetState":

                                // Readouts are saved before ToggleEvent and the pan reset so the
                                // restart block can restore them (setallow).
                                drawArea.DgsMng.SaveCutReadouts();
                                drawArea.ToolMng.ClearSelectedToolKey(data);
                                setallow = readouts = true;
                                drawArea.ToggleEvent(data);
                                drawArea.DcmMng.PanResetDGS();

                                // A redraw only restarts the cut session when cut mode was off
                                // beforehand; cutactive is forced on afterwards, so a repeated
                                // redraw does not restart again.
                                if (data == "Redraw.All.SetState")
                                {
                                    isconsolebuild = false;
                                    readouts = !cutactive;
                                }
                                cutactive = true;

                                // "Menu.600.428" is one of the funcs ResetAllTrackerData resets in
                                // place rather than clearing.
                                if (readouts && data == "Menu.600.428")
                                {
                                    TrackerReset(drawArea, data);
                                }

                                break;

                            // Same in-place reset as Menu.600.428, but nothing is saved first, so
                            // RestoreCutReadouts brings back whatever was saved last.
                            case "30.Reset.Or.Redraw":
                                drawArea.ToolMng.ClearSelectedToolKey(data);
                                setallow = readouts = true;
                                TrackerReset(drawArea, "Menu.600.428");
                                break;

                            case "SetGuidePathOrderOnMouseDown":
                            case "SetGuidePathOrderOnMouseDown.Long":
                            case "SetGuidePathOrderOnMouseDown.Auto":

                                // The ordering command needs a tracker; without one the toggle
                                // reports not handled.
                                if (Tracker == null)
                                {
                                    return false;
                                }

                                // An Auto click is dropped while a forced move is still waiting
                                // for OnMouseMove to process it.
                                if (Tracker.ForceMouseMove && data.Contains("Auto"))
                                {
                                    break;
                                }

                                if (!data.Contains("Auto"))
                                {
                                    drawArea.DgsMng.SetData("allow.auto.click", false);
                                }

                                // Auto reads tracker slot 5, manual clicks read slot 4, which
                                // OnMouseUp fills with the snap-free click point. The point is
                                // read before the reset below.
                                PointD worldPoint = Tracker.GetTrackerPoint(data.Contains("Auto")? 5: 4);

                                // Only manual clicks reset the tracker. The ".Long" func is not in
                                // ResetAllTrackerData's in-place list, so it clears the trackers,
                                // which is why Tracker is checked again below.
                                if (!data.Contains("Auto"))
                                {
                                    TrackerReset(drawArea, data);
                                }

                                // On success a forced mouse move is queued so the next OnMouseMove
                                // recomputes guides and readouts at the current pointer.
                                if (Tracker != null && Tracker.SetGuidePathOrderOnMouseDown(drawArea, worldPoint, drawArea.DcmMng.GetWorldFingerSnapHandleWidth(), data))
                                {
                                    Tracker.ForceMouseMove = true;
                                    drawArea.PostCommandReDrawAll(false, true);
                                }
                                else
                                {
                                    isconsolebuild = false;     // no change to console or path so stop re-build
                                }

                                // Runs whether or not the ordering changed.
                                TrackerRestoreGuideEntities(drawArea);

                                break;

                            default:
                                isconsolebuild = false;
                                break;
                        }

                        if (isconsolebuild && !readouts)
                        {
                            drawArea.PostCommandRebuildDelay();
                        }
                    }

                    // Restarts the cut session: reseed, reset the tracker in place, then send a
                    // buttonless mouse-down at the display centre so the base pointer starts from
                    // a known point.
                    if (readouts && cutactive)
                    {
                        Start = true;
                        SetSeed(drawArea);

                        TrackerReset(drawArea, "ToggleSwitch");

                        OnMouseDown(drawArea, new MouseEventArgs(MouseButtons.None, 0, drawArea.DcmMng.DisplayXCentre, drawArea.DcmMng.DisplayYCentre, 0));

                        if (setallow)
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
                    // Errors are reported with the command string; the base result is still
                    // returned.
                    App.UnhandledException(ex, "ToolDGSPointer.ToggleSwitch( data= " + data + ")");
                }
            }
            return ret;
        }

        /// <summary>
        /// Creates the tracker only when none exists, a mill tracker when DGS is a mill and a lathe
        /// tracker otherwise.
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
        /// Empty override, so base tracker start-up does not run; the cut tracker is created on
        /// demand by StartCutTracker.
        /// </summary>
        public override void TrackersStart(DrawAreaControl drawArea)
        {

        }


        /// <summary>
        /// Both overloads clear this tool's tracker data and guide entities before the base reset
        /// runs.
        /// </summary>
        public override void TrackerReset(DrawAreaControl drawArea)
        {
            ResetAllTrackerData(drawArea, "");

            base.TrackerReset(drawArea);
        }

        public override void TrackerReset(DrawAreaControl drawArea, string func)
        {
            ResetAllTrackerData(drawArea, func);

            base.TrackerReset(drawArea, func);
        }

        /// <summary>
        /// Three outcomes by func: "20.Clear.Path.Trackers" keeps the trackers, the listed click
        /// and menu funcs reset the existing tracker in place, and any other func (including "")
        /// clears all trackers. Guide entities are cleared in every case, including when no tracker
        /// exists or an exception was reported.
        /// </summary>
        private void ResetAllTrackerData(DrawAreaControl drawArea, string func)
        {
            try
            {
                if (Tracker != null)
                {
                    this.App.PgmSet.ConsoleMng.WriteLineAlways("ResetAllTrackerData(drawArea, " + func);

                    if (func != "20.Clear.Path.Trackers")
                    {

                        if (func == "MouseDownCut" || func == "ClearButton" || func == "ProcessButtonClick" || func == "ToggleSwitch" || func == "SetGuidePathOrderOnMouseDown" || func == "Menu.600.428")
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
            }
            catch (Exception ex)
            {
                App.UnhandledException(ex, "ResetAllTrackerData-ToolDGSPointer");
            }
            drawArea.GuideMng.ClearGuideEntities();
        }

        public override void OnMouseDown(DrawAreaControl drawArea, MouseEventArgs e)
        {
            base.OnMouseDown(drawArea, e);
        }

        /// <summary>
        /// Outside cut mode, a finished net-rectangle zoom ends handling here after updating the
        /// pointer position; the last-point fields are not updated on that path.
        /// </summary>
        public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
        {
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

            PointD worldPoint = drawArea.BackTrackMouseD(e.Location);

            // A long press only requests a redraw with mouse move; no tracker point is set.
            if (e.LongPress)
            {
                drawArea.PostCommandReDrawAllMouseMove();
            }
            else if (Tracker != null || cutactive)
            {
                if (cutactive && Tracker == null)
                {
                    StartCutTracker(drawArea);
                }

                if (cutactive && e.Button == MouseButtons.Left)
                {
                    // The snap-free click point goes into slot 4, and the ordering command is
                    // posted with a delay of 100 so ToggleSwitch handles it after this event
                    // completes.
                    PointD worldPointSnapOff = drawArea.BackTrackMouseD(e.Location, true, true);
                    StartCutTracker(drawArea);
                    Tracker.SetTrackerPoint(4, worldPointSnapOff);
                    drawArea.PostCommand("SetGuidePathOrderOnMouseDown" + (e.LongPress? ".Long": ""), 100);
                }


                // Outside cut mode, a click resets any leftover tracker.
                if (!cutactive && Tracker != null)
                {
                    Tracker.TrackerReset(drawArea);
                }
            }

            lastScreenPoint.X = e.X;
            lastScreenPoint.Y = e.Y;
            lastWorldPoint.Copy(worldPoint);

            base.OnMouseUp(drawArea, e);
        }

        /// <summary>
        /// Mouse moves reach the tracker only when cut mode is on, a tracker exists and the event
        /// is flagged as coming from the mandrel; every other move goes to the base pointer.
        /// </summary>
        public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
        {

            // When DgsMng reports the new menu with cut draw trace, a command to open the trace is
            // posted.
            if (drawArea.DgsMng.IsNewMenu && drawArea.DgsMng.IsCutDrawTrace())
            {
                drawArea.DgsMng.CommandPostOpenCutDrawTrace(drawArea);
            }

            if (!cutactive || Tracker == null || !e.IsDGSMandrel)
            {
                base.OnMouseMove(drawArea, e);

                // While a console paint is pending the move is only counted. Otherwise, if DgsMng
                // says cutting is active but this tool is not synced (flag off or no tracker),
                // "10.Cut.Active" is posted to bring it back into cut mode.
                if (drawArea.DcmMng.PaintMng.IsConsolePaintRequired)
                {
                    drawArea.DcmMng.PaintMng.ConsolePaintCount++;
                }
                else if (drawArea.DgsMng.IsCutActive )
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
            PointD worldPoint = drawArea.BackTrackMouseD(e.Location,false, false);

            PointI screenPoint = new PointI(e.Location);

            bool refresh = false;

            if (cutactive)
            {
                if (e.IsDGSMandrel)
                {

                    // No current entity yet: a polyline is started with both ends at the pointer,
                    // the guide point is snapped to it and its marker hidden.
                    if (Tracker.CurrentEntity == null)
                    {
                        Tracker.DestroyDrawnEntity();
                        Tracker.DestroyCurrentEntity();
                        Tracker.CurrentEntity = new DrawPolyline(drawArea, worldPoint, worldPoint, false, false, false, true);

                        SetSeed(drawArea);
                        SnapGuidePoint(drawArea, Tracker.CurrentEntity, 1, screenPoint, ref worldPoint);
                        if (GuidePoint != null && GuidePoint.Visible)
                        {
                            GuidePoint.Visible = false;
                        }
                    }

                    // Moves of 0.001 world units or less are ignored; for example a move from (10,
                    // 10) to (10, 10.0005) leaves the tracker alone unless a forced move is
                    // pending.
                    if (worldPoint.Length(lastWorldPoint) > 0.001)
                    {
                        drawArea.DgsMng.DrawSelectedFirstDuringCutting = true;
                        lastWorldPoint.Copy(worldPoint);

                        // Slot 0 carries the live pointer position for the tracker's direction
                        // checks.
                        Tracker.SetTrackerPoint(0, worldPoint);

                        int tracecnt = drawArea.PaintTraceCnt;

                        // Readouts are copied only when the check reports a change, and the view
                        // refreshes only if the paint trace count changed during that check.
                        if (Tracker.CheckDirectionAndAddGuides(drawArea))
                        {
                            drawArea.DgsMng.DGSReadoutQD = Tracker.DistanceReadout;
                            drawArea.DgsMng.DGSReadoutQB = Tracker.BearingReadout;

                            if (tracecnt != drawArea.PaintTraceCnt)
                            {
                                refresh = true;
                            }
                        }
                    }
                    else if (Tracker.ForceMouseMove)
                    {
                        // A forced move reruns the guide check without movement, clears the flag,
                        // and always refreshes.
                        Tracker.CheckDirectionAndAddGuidesForced(drawArea);
                        Tracker.ForceMouseMove = false;
                        refresh = true;
                        drawArea.DgsMng.DGSReadoutQD = Tracker.DistanceReadout;
                        drawArea.DgsMng.DGSReadoutQB = Tracker.BearingReadout;
                        Tracker.SetTrackerPoint(0, worldPoint);
                    }
                }
                if (!refresh)
                {
                    // With nothing else changed, the "redraw.now" data flag in DgsMng can still
                    // force a refresh.
                    refresh = drawArea.DgsMng.IsData("redraw.now");
                }
            }
            if (refresh )
            {
                drawArea.ViewRefresh();
            }

        }

        /// <summary>
        /// Converts the pixel seed into world units. For example, if a zoom changes
        /// ScreenToWorldWidth(1) from 0.02 to 0.01, the guide entities of an existing tracker are
        /// cleared. On the first call old is 0, so any nonzero width clears them.
        /// </summary>
        private void SetSeed(DrawAreaControl drawArea)
        {
            double old = minDistanceWorld;
            minDistance = minDistanceSeed;
            minDistanceWorld = drawArea.DcmMng.ScreenToWorldWidth(minDistance);

            if (Tracker != null && !SurveyMaths.isequal(old, minDistanceWorld))
            {
                Tracker.TrackerClearGuideEntities();
            }
        }

    }
}
