/*
 * Draws a closed polygon one vertex per click and turns it into linked points, lines and,
 * optionally, a string. OnMouseUp fixes vertices in the tracker, and OnMouseMove drives the
 * rubber-band segment through TrackerUpdate, with snapping on both paths. NewEntity closes the
 * tracked outline and writes its segments under one undo step. ToolCancel calls it, so cancelling
 * with a tracker active still stores the shape. In DGS mode the tool also drives console prompts
 * and readouts, and it can place points from synthesized events when the DGS mouse is not in use.
 * snapResult, clickPointNos, promptMgr and the form switches are shared by all these handlers.
 */
using JaltaRa;
using System;
using DrawTools.App;
using CommonSettings;
using File_MCD;
using Base.Drawing;
using ControlBase.CaldeLin;

namespace DrawTools
{
    class ToolPolygon : ToolObject
    {
        /// <summary>
        /// Console prompt helper, used only in DGS mode. TrackerUpdate creates it lazily while the
        /// DGS mouse is not in use. It is reset and nulled once the mouse is in use, and again in
        /// ToolCancel.
        /// </summary>
        ViewPromptManager promptMgr;
        /// <summary>
        /// Reused snapping state. Each mouse handler and TrackerUpdate clears it with the new click
        /// point before snapping.
        /// </summary>
        private SnapResults snapResult;

        public ToolPolygon(AppManager Appin) : base(Appin)
        {
            snapResult = new SnapResults(Appin);
        }

        public override void Initial()
        {
            AddFirstMenuName("Draw.Polygon");
            ToolType =  (int)DrawToolType.Polygon;
            SnapPoint = SnapTypeAllowed.PointSnap;
            SnapGrid = SnapTypeAllowed.GridSnap;
            UseExtendedDataEntry = true;
            AllowObjectSelectionMenu = true;
            AutoClose = true;
            AllowNewPoint = true;
            SnapCanditates = new PointNoConcurrentDictionary();
            base.Initial();
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            // Outside DGS, setup runs on every start. In DGS it runs only for the first start,
            // because the flag is set at the end and blocks repeated setup until something clears
            // it.
            if (!ToolInProgressDGS || !IsDGS)
            {
                base.ToolStart(func, drawArea);
                // The default point code depends on whether only the MeltaDex DGS mode is active.
                this.PointData.DefaultCode = (drawArea.IsDGSMeltaDexOnly) ? "DGSLINE" : "LINEPT";
                ClearTrackers();
                AddTracker(new TrackerPolygon(drawArea.IsDGSMeltaDexOnly));
                TrackersStart(drawArea);

                if (String.IsNullOrEmpty(Ex) || IsDGS)
                {
                    // Switches are added only once, so on a restart they keep the user's last
                    // choices. "60.Create.String" starts from the saved StringPolygon setting,
                    // which NewEntity writes back.
                    if (Switches.Count == 0)
                    {
                        AddFormSwitch(drawArea, "05.Allow.New.Points");
                        AddFormSwitch(drawArea, "50.Enter.Point.Attributes");
                        AddFormSwitch(drawArea, "60.Create.String", App.PgmSet.GetToolSettings.StringPolygon);
                        AddFormSwitch(drawArea, "80.Close.Polygon");
                        AddFormSwitch(drawArea, "90.Cancel.Tool.Polygon");
                    }
                    ToolSetFocus(drawArea);
                }

                if (IsDGS)
                {
                    // The console button and its selected tool are registered only on the first
                    // DGS start.
                    if (!ToolInProgressDGS)
                    {
                        long buttonLayer = drawArea.LayerMng.SelectConsoleButtonEntity("Menu.500.410", true);
                        drawArea.ToolMng.AddSelectedTool(buttonLayer, "Menu.500.410");
                    }

                    ResetTrackerOnReDraw = false;
                    if (drawArea.IsDGSMeltaDexOnly)
                    {
                        AllowNewPoint = true;
                    }
                    drawArea.PostCommand("SetConsoleReadoutsByTool.Start");
                    // Without the DGS mouse, a synthesized mouse-up event from DcmMng places the
                    // first vertex at once, with no real click needed.
                    if (!drawArea.DcmMng.IsDGSMouseInUse)
                    {
                        OnMouseUp(drawArea, drawArea.DcmMng.GetMouseOrMandrelEventArgs(-1));
                    }
                }
            }
            ToolInProgressDGS = true;
        }

        public override void ToolReDraw(DrawAreaControl drawArea)
        {
            if (drawArea.IsDGSMeltaDexOnly)
            {
                // MeltaDex-only mode forces new-point creation on, both for this tool and in the
                // program settings.
                AllowNewPoint = App.PgmSet.AllowNewPoint = true;
            }
            if (Tracker != null)
            {
                Tracker.TrackerRestoreDrawnGuideEntity(drawArea);
            }
            base.ToolReDraw(drawArea);
        }

        public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
        {
            // The base class handles the switch toggle first. The cases below add tool-specific
            // effects, and the base result is returned unchanged.
            bool result = base.ToggleSwitch(drawArea, data);
            bool ReDrawAndButtonDown = false;

            switch (data)
            {
                case "80.Close.Polygon":
                    {
                        ReDrawAndButtonDown = true;
                        ToggleSwitch(data);
                        break;
                    }
                case "90.Cancel.Tool.Polygon":
                    {
                        // Cancelling drops the polygon being tracked without storing it and sets
                        // Start so the next click begins a new polygon.
                        Tracker.DestroyCurrentEntity();
                        Start = true;
                        ReDrawAndButtonDown = true;
                        break;
                    }
                case "Menu.900.901":
                    {
                        // Both console menu buttons deselect themselves, feed a synthesized
                        // mouse-up into the tool, and then rebuild the console and its prompt
                        // layer.
                        drawArea.SelectConsoleButton(data, false);
                        OnMouseUp(drawArea, drawArea.DcmMng.GetMouseOrMandrelEventArgs(-1));
                        drawArea.ReDrawAllConsole();
                        promptMgr.ResetConsoleLayer (drawArea);
                        drawArea.MouseRefreshRequired = true;
                        break;
                    }
                case "Menu.900.902":
                    {
                        drawArea.SelectConsoleButton(data, false);
                        OnMouseUp(drawArea, drawArea.DcmMng.GetMouseOrMandrelEventArgs(-1));
                        drawArea.ReDrawAllConsole();
                        promptMgr.ResetConsoleLayer(drawArea);
                        drawArea.MouseRefreshRequired = true;
                        break;
                    }
            }

            // Closing or cancelling posts a cancel and a redraw, but not while InternalFlag is
            // set.
            if (ReDrawAndButtonDown && !InternalFlag)
            {
                PostCancel(drawArea);
                PostReDraw(drawArea);
            }

            return result;
        }

        public override bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint)
        {
            bool result = false;

            // Clicked entities are only relayed on. The tool never reports a selection itself, so
            // the result is always false.
            RelayObjectSelection(drawArea, obj);

            return result;
        }

        public override bool ToolCancel(DrawAreaControl drawArea, string func)
        {
            if (promptMgr!= null)
            {
                promptMgr.ResetConsoleLayer(drawArea);
                promptMgr = null;
            }
            if (IsDGS)
            {
                drawArea.SelectConsoleButtonBarFirstButton(false);
            }
            // An active tracker is committed before the tracker is destroyed. Cancelling therefore
            // stores the polygon, with "NewPolygon" as the undo step name.
            if (IsTracker())
            {
                NewEntity( drawArea, new string[] { "NewPolygon" });
                drawArea.PostCommandReDrawAllDelay();
            }
            base.ToolCancel(drawArea, func);
            Start = true;

            TrackerDestroy();
            SnapCanditates.Clear();
            return true;
        }

        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool result = true;

            // More than three tracked points are required, so four points, one of them the
            // trailing one replaced below, yield at least a triangle.
            if (IsTracker() && Tracker.IsValidCurrentEntity)
            {
                if (Tracker.CurrentEntity.GetPointCount() > 3)
                {
                    AttributeBarStoreCount = 0;

                    NewEntityBase nb = GetPointEntryData(drawArea, data);
                    // When the entry data asks for the toolbar, focus moves to the data-entry
                    // panel and nothing is created.
                    if (nb.JumpToToolBar)
                    {
                        drawArea.Owner.SendCommand("PanelDataEntry_Focus");
                        return false;
                    }
                    // The point at HandleCount - 1 is removed and a copy of point 0 is appended,
                    // so the outline ends where it began. The point count stays the same, and the
                    // loop below draws count - 1 segments; for example, 4 points give 3 sides.
                    Tracker.CurrentEntity.RemovePoint(Tracker.CurrentEntity.HandleCount - 1);
                    Tracker.CurrentEntity.AddPoint(Tracker.CurrentEntity.GetPointD(0));

                    DrawLine dl = null;

                    nb.UnSelect = false;
                    using ( UndoRedoManager.StartAndLock( drawArea.DrawingLock(), data[0])) 
                    {
                        bool createString = Switches["60.Create.String"];

                        DrawPath DPath = new DrawPath("", "Polygon");

                        DPath.Clear();
                        DPath.Filled = Tracker.Filled;
                        PointW startPoint = new PointW();
                        PointW endPoint = new PointW();

                        int withCurve = 0;

                        // Segment i runs from handle i+1 to handle i+2. The first pass resolves
                        // both ends to world point numbers, finding existing points or adding new
                        // ones, and records ptnoStart. Later passes resolve only the far end and
                        // reuse the near end carried over in clickPointNos[0].
                        for (int i = 0; i < Tracker.CurrentEntity.GetPointCount() - 1; i++)
                        {
                            dl = new DrawLine(drawArea, Tracker.CurrentEntity.GetHandleD(i + 1), Tracker.CurrentEntity.GetHandleD(i + 2));

                            if (i == 0)
                            {
                                startPoint = new PointW(Tracker.CurrentEntity.GetHandleD(i + 1));
                                endPoint = new PointW(Tracker.CurrentEntity.GetHandleD(i + 2));
                                clickPointNos[0] = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, startPoint.e, startPoint.n, nb, withCurve);
                                clickPointNos[1] = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, endPoint.e, endPoint.n, nb, withCurve);
                                ptnoStart = clickPointNos[0];
                            }
                            else
                            {
                                endPoint = new PointW(Tracker.CurrentEntity.GetHandleD(i + 2));
                                clickPointNos[1] = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, endPoint.e, endPoint.n, nb, withCurve);
                            }

                            // When both ends resolve to the same point number, the zero-length
                            // side is skipped and no path point is added. The carried-over end
                            // still advances, so the next side starts from the shared point.
                            if (clickPointNos[0] != clickPointNos[1])
                            {
                                CreateNewUniqueLine(dl, clickPointNos[0], clickPointNos[1], nb.UnSelect, IsDGS);

                                // A StartPointNo of 0 means the path is still empty, so the first
                                // real segment adds both of its ends.
                                if (DPath.StartPointNo == 0)
                                {
                                    DPath.StartPointNo = clickPointNos[0];
                                    DPath.AddPoint(clickPointNos[0]);
                                }
                                DPath.AddPoint(clickPointNos[1]);
                            }

                            clickPointNos[0] = clickPointNos[1];
                        }

                        if (createString)
                        {
                            drawArea.LayerMng.CreateNewStandardString(drawArea, DPath, true);
                        }
                        UndoRedoManager.CommitAndUnlock( drawArea.DrawingUnLock());
                    }
                }
            }
            // Runs whether or not a polygon was made. It clears the start-point snap and saves the
            // string switch for the next session.
            snapResult.UseUltimateStartPoint = false;
            App.PgmSet.GetToolSettings.StringPolygon = Switches["60.Create.String"];
            return result;
        }

        public override void OnMouseUp(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
            uint snap = 0;
            int result = 2;
            int nOK = 2;
            // A MouseButtons.None event is treated as a synthesized point placement, like the ones
            // ToolStart and the console buttons send.
            bool Button0 = e.Button == Base.Drawing.MouseButtons.None;

            // In DGS mode, a used mouse with no press, or input that is neither the DGS mouse nor
            // the mandrel, goes to the base handler only.
            if (IsDGS)
            {
                if (!e.IsMouseDown && e.IsMouseUsed)
                {
                    base.OnMouseUp(drawArea, e);
                    return;
                }

                if (!drawArea.IsDGSMouseInUse && !e.IsDGSMandrel)
                {
                    base.OnMouseUp(drawArea, e);
                    return;
                }
            }

            if ( e.IsMouseDown || Button0)
            {
                PointD clickPoint = drawArea.BackTrackOnMouseUpD(e.Location, e.IsMouseDown);
                PointI screenPoint = drawArea.BackTrackOnMouseUp(e.Location, e.IsMouseDown);
                snapResult.Clear(clickPoint);

                // SnapToMCPoint returns 0 when no existing point is near. A nonzero value is the
                // snapped point number, and snapResult.ClickPoint is moved onto that point.
                snap = drawArea.SnapToMCPoint(ref snapResult.ClickPoint);

                bool createNewPoint = (snap == 0) ? IsNewPointSelected(drawArea) : false;    

                TrackerUpdate(drawArea, screenPoint, snapResult.ClickPoint, false, snap);
                base.OnMouseMove(drawArea, e);
                // Without a point snap, a new point may be allowed. In that case the click is
                // snapped to first-point candidates or to the grid. When new points are not
                // allowed, the message result decides whether to continue.
                if (snap == 0 && IsNewPointSelected(drawArea))
                {
                    FindSnapFirstPoint(drawArea, snapResult);
                    snapResult.ClickPoint = SnapClickPoint(drawArea, snapResult);
                }

                if (snap == 0 && !IsNewPointSelected(drawArea))
                {
                    nOK = DisplayMessage(drawArea, "mc.Error.PointNotFound");
                }

                if (nOK > 0)
                {
                    if (IsDGS)
                    {
                        drawArea.DgsMng.SetConsoleReadouts("Start", "ToolPolygonClear");
                    }

                    // Index 0 fixes the clicked vertex in the tracker.
                    Tracker.TrackerUpdate(drawArea, 0, snapResult.ClickPoint, snap);

                    if (!Button0)
                    {
                        snap = SnapGuidePoint(drawArea, Tracker.CurrentEntity, Tracker.CurrentEntity.HandleCount, screenPoint, snapResult, Button0);
                    }

                    // While the polygon has one or two points, its first point is kept as the
                    // ultimate start point for snapping. NewEntity clears that again.
                    if(Tracker.CurrentEntity.GetPointCount() == 1 || Tracker.CurrentEntity.GetPointCount() == 2)
                    {
                        snapResult.SetUltimateStartPoint(Tracker.CurrentEntity.GetPointD(0));
                    }

                    // When the action is broken or the snap message declines, the newest handle is
                    // removed again, undoing this click.
                    if (!this.BreakCurrentAction && DisplayMessageSnap(drawArea, snap, result) > 0)
                    {
                        Tracker.SetTrackerPoint(1, snapResult.ClickPoint, snap);
                    }
                    else
                    {
                        Tracker.CurrentEntity.RemovePoint(Tracker.CurrentEntity.HandleCount - 1);
                    }
                }
                base.OnMouseUp(drawArea, e);
            }
        }

        public override void OnMouseMove(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
            SetCursor(drawArea);
            ToolSnap = DrawAreaControl.DrawToolSnapType.NoSnap;

            PointD clickPoint = drawArea.BackTrackMouseD(e.Location, e.IsMouseUsed, !e.IsMouseDown);
            PointI screenPoint = drawArea.BackTrackMouse(e.Location, e.IsMouseUsed, !e.IsMouseDown);

            snapResult.Clear(clickPoint);

            // Unless a button is down or the mandrel is in use, and the DGS mouse or mandrel
            // supplies the input, the move only reaches the base handler.
            if (!e.IsMouseDown && !e.IsDGSMandrel)
            {
                base.OnMouseMove(drawArea, e);
                return;
            }

            if (!drawArea.DcmMng.IsDGSMouseInUse && !e.IsDGSMandrel)
            {
                base.OnMouseMove(drawArea, e);
                return;
            }

            if (TrackerUpdate(drawArea, screenPoint, snapResult.ClickPoint, e.IsMouseDown, 0))
            {
                base.OnMouseMove(drawArea, e);
            }
            else
            {
                base.OnMouseMove(drawArea, e);
            }
        }

        /// <summary>
        /// Updates the rubber-band segment and returns true in every case. DGS prompt handling
        /// comes first. Then come new-point snapping candidates measured from the last fixed
        /// vertex, then guide snapping. The moving end is tracker index 1, and distance and bearing
        /// readouts are pushed to the DGS manager.
        /// </summary>
        private bool TrackerUpdate(DrawAreaControl drawArea, PointI screenPoint, PointD clickPoint, bool mouseDown, uint ptno)
        {
            snapResult.Clear(clickPoint, IsDGS);
            if (IsDGS)
            {
                if (drawArea.IsDGSMouseInUse)
                {
                    if (promptMgr != null)
                    {
                        promptMgr.ResetConsoleLayer(drawArea);
                        promptMgr = null;
                    }
                }
                else
                {
                    if (promptMgr == null)
                    {
                        promptMgr = new ViewPromptManagerDrawPolygon( DGSToolPrompt.DrawPolygon);
                        promptMgr.Start(drawArea);
                        promptMgr.AddEntity(drawArea, null, 3);
                    }
                    else if (promptMgr.HasConsoleBeenChanged(drawArea.LayerMng.GetConsoleLayerCount(promptMgr.CurrentConsoleLayerNo)))
                    {
                        promptMgr.CurrentPrompt = DGSToolPrompt.NoPrompt;
                    }
                    if (promptMgr.CurrentPrompt == DGSToolPrompt.NoPrompt)
                    {
                        promptMgr.AddToConsoleLayer(drawArea, 3);
                    }
                }
            }

            if (IsNewPointSelected(drawArea))
            {
                int pointCount = 0;
                uint retPtNo = clickPointNos[0];

                if (Tracker.IsValidCurrentEntity)
                {
                    pointCount = Tracker.CurrentEntity.GetPointCount();
                    // With two or more points, the second-to-last point is the last fixed vertex.
                    // It becomes the reference start for snapping, and its LINE_FROM point number
                    // replaces the default.
                    if (pointCount > 1)
                    {
                        this.startPoint.Copy(Tracker.CurrentEntity.GetPointW(Tracker.CurrentEntity.GetPointCount() - 2));
                        retPtNo = Tracker.CurrentEntity.GetPointNo(Tool.LINE_FROM);
                    }
                }

                if (ptno == 0)
                {
                    if (pointCount == 0)
                    {
                        FindSnapFirstPoint(drawArea, snapResult);
                    }
                    else
                    {
                        ptno = SnapGuidePoint(drawArea, screenPoint, snapResult, false);
                        if (ptno == 0)
                        {
                            FindSnapSecondPoint(drawArea, retPtNo, screenPoint, snapResult);
                        }
                    }
                }
            }

            // If nothing has snapped yet, guide snapping falls back to the last click point held
            // by DcmMng.
            if (ptno == 0)
            {
                ptno = SnapGuidePoint(drawArea, drawArea.DcmMng.LastClickPoint, snapResult);
            }

            if (Tracker.IsValidCurrentEntity)
            {
                Tracker.TrackerUpdate( drawArea, 1, snapResult.ClickPoint, ptno);

                Tracker.CheckDirectionAndAddGuides(drawArea);

                drawArea.DgsMng.DGSReadoutQD = Tracker.DistanceReadout;
                drawArea.DgsMng.DGSReadoutQB = Tracker.BearingReadout;
            }

            return true;
        }
    }
}
