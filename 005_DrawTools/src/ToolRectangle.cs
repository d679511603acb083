/*
 * Draws an axis-aligned rectangle from two opposite corners and stores it as four lines between
 * world points, with an optional string. The first corner comes from OnMouseDown outside DGS, or
 * from the first OnMouseUp in DGS. Either way it anchors a DrawRectangle at StartPointWorld.
 * OnMouseMove resizes that entity through SizeRectangle. The next mouse-up sizes it to the release
 * point and commits it through NewEntity. In DGS, ToolCancel commits too. StartPointWorld,
 * LastPointWorld and CurrentEntity carry the state between these calls.
 */
using JaltaRa;
using File_MCD;
using System;
using DrawTools.App;
using CommonSettings;
using Base.Drawing;
using ResourcesBase;
using ControlBase.CaldeLin;

namespace DrawTools
{
    class ToolRectangle : ToolObject
    {
        /// <summary>
        /// Anchor corner, fixed by the first click. Every resize measures from it.
        /// </summary>
        JaltaRa.PointD StartPointWorld = new JaltaRa.PointD();
        /// <summary>
        /// Corner last passed to SizeRectangle. ToolReDraw uses it to restore the rectangle's size
        /// when it differs from the anchor.
        /// </summary>
        JaltaRa.PointD LastPointWorld = new JaltaRa.PointD();
        /// <summary>
        /// Two-corner buffer, refilled by GetRectangleExtents on each resize.
        /// </summary>
        JaltaRa.PointD[] extentPoints = new JaltaRa.PointD[2] { new PointD(), new PointD() };
        /// <summary>
        /// Only a DGS start sets this to true. NewEntity copies it into the path's Filled flag.
        /// </summary>
        private bool filled;
        private SnapResults snapResult;

        public ToolRectangle(AppManager Appin) : base(Appin)
        {
            snapResult = new SnapResults(Appin);
        }

        public override void Initial()
        {
            InternalFlag = true;
            Steps = 2;
            ToolType = (int)DrawToolType.Rectangle;
            AddFirstMenuName("Draw.Rectangle");
            UseExtendedDataEntry = true;
            SnapPoint = SnapTypeAllowed.PointSnap;
            SnapGrid = SnapTypeAllowed.GridSnap;
            AllowNewPoint = true;
            AutoClose = true;
            SnapCanditates = new PointNoConcurrentDictionary();
            base.Initial();
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            // Outside DGS, setup runs on every start. In DGS it runs only for the first start,
            // since the flag set at the end blocks repeats.
            if (!ToolInProgressDGS || !IsDGS)
            {
                base.ToolStart(func, drawArea);
                PointData.Initial("TEXT");

                if (Switches.Count == 0)
                {
                    AddFormSwitch(drawArea, "05.Allow.New.Points");
                    AddFormSwitch(drawArea, "50.Enter.Point.Attributes");
                    AddFormSwitch(drawArea, "60.Create.String", App.PgmSet.GetToolSettings.StringRectangle);
                    AddFormSwitch(drawArea, "90.Cancel.Tool.Rectangle");
                }
                ToolSetFocus(drawArea);

                if (IsDGS)
                {
                    if (drawArea.IsDGSMeltaDexOnly)
                    {
                        PointData.SetFieldCodeLayer(drawArea, MC_Constants.DGS_CODE_JOIN_SQUARE);
                    }
                    ResetTrackerOnReDraw = false;
                    drawArea.PostCommand("SetConsoleReadoutsByTool.Start");

                    // Without the DGS mouse, a synthesized mouse-up places the first corner at
                    // once. With the DGS mouse in use, its next mouse-up is suppressed instead, so
                    // the start itself does not count as a click.
                    if (!drawArea.DcmMng.IsDGSMouseInUse)
                    {
                        OnMouseUp(drawArea, drawArea.DcmMng.GetMouseOrMandrelEventArgs(-1));
                    }
                    else
                    {
                        drawArea.DcmMng.SuppressNextMouseUp = true;
                    }
                    filled = true;
                }
            }
            ToolInProgressDGS = true;
        }

        public override bool ToolCancel(DrawAreaControl drawArea, string func)
        {
            if (IsDGS)
            {
                // In DGS with the DGS mouse not in use, cancelling commits the rectangle being
                // drawn, and NewEntity returns early when there is none.
                if (!drawArea.IsDGSMouseInUse)
                {
                    NewEntity(drawArea, new string[] { "New.Rectangle" });
                }
            }
            // The switch is saved only when present, because switches are created only in
            // ToolStart.
            if (Switches.ContainsKey("60.Create.String"))
            {
                this.App.PgmSet.GetToolSettings.StringRectangle = Switches["60.Create.String"];
            }
            SnapCanditates.Clear();
            return base.ToolCancel(drawArea, func);
        }

        public override void ToolReDraw(DrawAreaControl drawArea)
        {
            if (drawArea.IsDGSMeltaDexOnly)
            {
                AllowNewPoint = App.PgmSet.AllowNewPoint = true;
            }
            // A redraw rebuilds the guide object and, if the rectangle has size, resizes it to the
            // last corner.
            if (CurrentEntity != null)
            {
                CurrentEntity.AddNewGuideObject();
                if (!StartPointWorld.IsEqual(LastPointWorld))
                {
                    SizeRectangle(drawArea, LastPointWorld);
                }
            }

            base.ToolReDraw(drawArea);
        }

        public override void TrackerReset(DrawAreaControl drawArea)
        {
            // The rectangle entity is destroyed before the base reset runs.
            DestroyCurrentEntity();
            base.TrackerReset(drawArea);
        }

        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            // Returns false when nothing is being drawn. Otherwise the result is always true, even
            // when no geometry is made.
            if (CurrentEntity == null) return false;

            // The drawn entity is marked deleted, so it does not stay in the drawing as a shape of
            // its own.
            CurrentEntity.Deleted = true;

            // Handles 1 and 5 are the opposite corners that SizeRectangle sets. If they are equal,
            // the click had no size and nothing is written.
            if (!CurrentEntity.GetHandleD(1).IsEqual(CurrentEntity.GetHandleD(5)))
            {
                int withCurve = 0;
                bool stringOK = false;
                AttributeBarStoreCount = 0;

                NewEntityBase nb = GetPointEntryData(drawArea, data);
                if (nb.JumpToToolBar)
                {
                    drawArea.Owner.SendCommand("PanelDataEntry_Focus");
                    return false;
                }

                DrawPath DPath = new DrawPath("", "Polygon");

                nb.UnSelect = false;
                using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), data[0] ))
                {
                    bool createString = Switches["60.Create.String"];

                    DPath.Clear();
                    DPath.Filled = filled;
                    // The sides run 1→3, 3→5, 5→7, 7→1. Each new side reuses the previous far-end
                    // point number as its near end.
                    DrawLine dl = new DrawLine(drawArea, CurrentEntity.GetHandleD(1), CurrentEntity.GetHandleD(3));

                    PointW handlePoint1 = new PointW(CurrentEntity.GetHandleD(1));
                    PointW handlePoint2 = new PointW(CurrentEntity.GetHandleD(3));

                    clickPointNos[0] = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, handlePoint1.e, handlePoint1.n, nb, withCurve);
                    clickPointNos[1] = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, handlePoint2.e, handlePoint2.n, nb, withCurve);
                    ptnoStart = clickPointNos[0];

                    DPath.StartPointNo = ptnoStart;
                    // AddPointUnique drops repeated point numbers. If corners resolve to the same
                    // point, the path comes out shorter.
                    DPath.AddPointUnique(clickPointNos[0]);
                    DPath.AddPointUnique(clickPointNos[1]);
                    CreateNewUniqueLine(dl, clickPointNos[0], clickPointNos[1], nb.UnSelect, IsDGS);

                    dl = new DrawLine(drawArea, CurrentEntity.GetHandleD(3), CurrentEntity.GetHandleD(5));
                    handlePoint2 = new PointW(CurrentEntity.GetHandleD(5));
                    clickPointNos[0] = clickPointNos[1];
                    clickPointNos[1] =  FindAddNewWorldPoint(drawArea, drawArea.MCDMng, handlePoint2.e, handlePoint2.n, nb, withCurve);
                    DPath.AddPointUnique(clickPointNos[1]);
                    CreateNewUniqueLine(dl, clickPointNos[0], clickPointNos[1], nb.UnSelect, IsDGS);

                    dl = new DrawLine(drawArea, CurrentEntity.GetHandleD(5), CurrentEntity.GetHandleD(7));
                    handlePoint2 = new PointW(CurrentEntity.GetHandleD(7));
                    clickPointNos[0] = clickPointNos[1];
                    clickPointNos[1] =  FindAddNewWorldPoint(drawArea, drawArea.MCDMng, handlePoint2.e, handlePoint2.n, nb, withCurve);
                    DPath.AddPointUnique(clickPointNos[1]);
                    CreateNewUniqueLine(dl, clickPointNos[0], clickPointNos[1], nb.UnSelect, IsDGS);

                    // The closing side ends on ptnoStart itself rather than a new lookup. The ring
                    // closes on the exact starting point, added with AddPoint so it is not dropped
                    // as a duplicate.
                    dl = new DrawLine(drawArea, CurrentEntity.GetHandleD(7), CurrentEntity.GetHandleD(1));
                    clickPointNos[0] = clickPointNos[1];
                    clickPointNos[1] = ptnoStart;
                    DPath.AddPoint(clickPointNos[1]);
                    CreateNewUniqueLine(dl, clickPointNos[0], clickPointNos[1], nb.UnSelect, IsDGS);

                    // Four distinct corners give the path 1,3,5,7,1, a count of 5, so a string can
                    // be made. Merged corners can drop the count to 3 or less, and then no string
                    // is created.
                    if (DPath.Count > 3)
                    {
                        stringOK = true;
                    }

                    if (createString && stringOK)
                    {
                        drawArea.LayerMng.CreateNewStandardString(drawArea, DPath, false);
                    }
                    UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                }

               DestroyCurrentEntity();

                if (IsDGS)
                {
                    // After a DGS commit, the path's point list is posted back as
                    // "Last.Rectangle", starting from the point found at the anchor. The bearing
                    // readout is set and the tool is cancelled.
                    if (stringOK)
                    {
                        drawArea.PostBackMng.Add(new string[] { "Last.Rectangle", DPath.GetPathPointsString(drawArea.MCDMng.FindMCPoint(StartPointWorld)) }, true);
                        drawArea.DgsMng.DGSReadoutQB = 360.0;
                    }
                    drawArea.ToolCancel();
                    drawArea.PostCommandReDrawAllDelay();
                }
                else
                {
                    drawArea.PostCommandReDrawAllDelay();
                }
            }
            return true;
        }

        public override void OnMouseDown(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
            if ( !IsDGS)
            {
                int nOK = 2;

                StartPointWorld.Copy(drawArea.BackTrackMouseD(e.Location));
                uint snap = drawArea.SnapToMCPoint(ref StartPointWorld);

                // Without a point snap, the anchor is snapped to the grid or candidates only if
                // both the program setting and this tool allow new points. Otherwise nOK becomes 0
                // and no rectangle is started.
                if (snap == 0 && App.PgmSet.AllowNewPoint && AllowNewPoint)
                {
                    StartPointWorld.Copy(SnapClickPoint(drawArea, StartPointWorld));
                }

                if (snap == 0)
                {
                    if (!App.PgmSet.AllowNewPoint || !AllowNewPoint)
                    {
                        nOK = 0;
                    }
                }

                if (nOK > 0)
                {
                    // The rectangle starts with zero size at the anchor and is added to the
                    // drawing so moves can resize it.
                    CurrentEntity = new DrawRectangle(drawArea, StartPointWorld, drawArea.DcmMng.WorldToBitmap(StartPointWorld), 0, 0);
                    CurrentEntity.AddObjectToDrawing();
                }
            }
            else
            {
                base.OnMouseDown(drawArea, e);
            }
        }

        public override void OnMouseUp(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
            
            int nOK = 1;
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
            if (IsDGS)
            {
                // In DGS, step 1 means no start point and no entity yet, so this mouse-up places
                // the first corner. Any other state is step 2, which finishes the rectangle.
                CurrentStep = (clickPointNos[0] == 0 && CurrentEntity == null) ? 1 : 2;
            }
            else
            {
                SetCurrentEditControl(2, true);
            }
            PointD clickPoint = drawArea.BackTrackOnMouseUpD(e.Location, e.IsMouseDown);
            PointI screenPoint = drawArea.BackTrackOnMouseUp(e.Location, e.IsMouseDown);
            snapResult.Clear(clickPoint);

            uint snap = drawArea.SnapToMCPoint(ref snapResult.ClickPoint);
            if (snap == 0 && IsNewPointSelected(drawArea))
            {
                if (!FindSnapFirstPoint(drawArea, snapResult))
                {
                    clickPoint = SnapClickPoint(drawArea, snapResult);
                }
            }
            if (snap == 0 && !IsNewPointSelected(drawArea))
            {
                nOK = DisplayMessage(drawArea, "mc.Error.PointNotFound");
            }
            // In the first DGS step, both the anchor and the last corner are set to the click, so
            // ToolReDraw sees no size yet.
            if (CurrentStep == 1 && IsDGS)
            {
                StartPointWorld.Copy(snapResult.ClickPoint);
                LastPointWorld.Copy(snapResult.ClickPoint);
                if (nOK > 0)
                {
                    CurrentEntity = new DrawRectangle(drawArea, StartPointWorld, drawArea.DcmMng.WorldToBitmap(StartPointWorld), 0, 0);
                    CurrentEntity.AddObjectToDrawing();
                    TrackerDrawCross(drawArea, StartPointWorld, null, true);

                    drawArea.PostCommandReDrawAll(false, true, 50);
                    drawArea.ViewRefresh();
                }
            }
            else
            {
                if (CurrentEntity != null)
                {
                    // Outside DGS, only a left-button release finishes the rectangle. An unsnapped
                    // release with no new points allowed shows the message and discards the
                    // rectangle.
                    if ((e.Button == Base.Drawing.MouseButtons.Left ) || IsDGS)
                    {
                        if (snap == 0 && !IsNewPointSelected(drawArea))
                        {
                            nOK = DisplayMessage(drawArea, "mc.Error.PointNotFound");
                            DestroyCurrentEntity();
                        }
                        if (nOK > 0)
                        {
                            if (CurrentEntity != null)
                            {
                                // The rectangle is sized to the release point before NewEntity
                                // reads its handles.
                                SizeRectangle(drawArea, snapResult.ClickPoint);
                                NewEntity(drawArea, new string[] { "NewLine" });
                            }
                        }
                        base.OnMouseUp(drawArea, e);
                    }
                }
            }
        }

        public override void OnMouseMove(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
            SetCursor(drawArea);
            // While the DGS mouse is in use, a move counts as dragging even with no button down.
            bool down = e.IsMouseDown || drawArea.DcmMng.IsDGSMouseInUse;
            if (IsDGS)
            {
                if (!e.IsMouseDown && e.IsMouseUsed)
                {
                    base.OnMouseMove(drawArea, e);
                    return;
                }
                if (!drawArea.IsDGSMouseInUse && !e.IsDGSMandrel)
                {
                    base.OnMouseMove(drawArea, e);
                    return;
                }
            }
            ToolSnap = DrawAreaControl.DrawToolSnapType.NoSnap;
            PointD clickPoint = drawArea.BackTrackMouseD(e.Location, down, !e.IsMouseDown);
            PointI screenPoint = drawArea.BackTrackMouse(e.Location, down, !e.IsMouseDown);

            snapResult.Clear(clickPoint);
            uint snap = SnapGuidePoint(drawArea, screenPoint, snapResult);

            if (snap == 0 && IsNewPointSelected(drawArea))
            {
                FindSnapFirstPoint(drawArea, snapResult);
            }

            if (CurrentEntity != null)
            {
                // Each move resizes the rectangle to the snapped cursor position.
                SizeRectangle(drawArea, snapResult.ClickPoint);
            }
            snap = SnapGuidePoint(drawArea, screenPoint, snapResult);
            base.OnMouseMove(drawArea, e);
        }

        /// <summary>
        /// Turns the anchor and the given point into two extent corners, moves handles 1 and 5 onto
        /// them, and records the point as LastPointWorld. For example, anchor (0,0) and point
        /// (10,5) span a 10 by 5 rectangle. Without an entity, only LastPointWorld changes.
        /// </summary>
        private void SizeRectangle(DrawAreaControl drawArea, PointD clickPoint)
        {
            GeometryTools.GetRectangleExtents(extentPoints, StartPointWorld, clickPoint);
            if (CurrentEntity != null)
            {
                CurrentEntity.MoveHandleTo(extentPoints[0], 1);
                CurrentEntity.MoveHandleTo(extentPoints[1], 5);
            }
            LastPointWorld.Copy(clickPoint);
        }
    }
}
