/*
 * Implements a freehand pencil that traces the pointer into a polyline and turns it into points,
 * lines and, optionally, a string. A press starts a new polyline in the tracker. Each move with
 * the left button held, or any move in DGS mode without the DGS mouse, either moves the trailing
 * handle or adds a vertex once the pointer has travelled the minimum step. In normal mode,
 * releasing the button calls NewEntity to commit the trace. In DGS mode, cancelling the tool
 * commits it instead. The step settings are loaded from the tool settings in ToolStart, changed
 * through the step dialog, and written back in ToolCancel.
 */
using System;
using CommonSettings;
using Base.Drawing;
using Base.Messages;
using JaltaRa;
using Base.Interfaces;
using ControlBase;
using ControlBase.CaldeLin;
using StringTools = JaltaRa.StringTools;

namespace DrawTools
{
    internal class ToolPencil : ToolObject
    {
        /// <summary>
        /// Step size in screen pixels, used when minDistanceSeedPointOrWorld is "POINT". The step
        /// dialog only accepts values from 3 to 499.
        /// </summary>
        private int minDistanceSeed = 50;

        /// <summary>
        /// Step size in world units, used when the mode is "WORLD". The step dialog only accepts
        /// values above zero.
        /// </summary>
        private double minDistanceSeedWorld = 2;

        /// <summary>
        /// Holds "POINT" or "WORLD" and decides which seed SetSeed treats as given; the other
        /// threshold is converted from it.
        /// </summary>
        private string minDistanceSeedPointOrWorld = "POINT";

        /// <summary>
        /// Screen-pixel threshold that SetSeed derives for the current view.
        /// </summary>
        private int minDistance;

        /// <summary>
        /// World-distance threshold that SetSeed derives alongside minDistance. OnMouseMove skips a
        /// vertex only while the pointer is inside both thresholds.
        /// </summary>
        private double minDistanceWorld;

        /// <summary>
        /// Screen position of the last accepted vertex. Step distances are measured from here, not
        /// from the previous mouse event.
        /// </summary>
        private PointI lastScreenPoint = new PointI();

        /// <summary>
        /// World position of the last accepted vertex. It also serves as the reference for the
        /// bearing readout.
        /// </summary>
        private PointD lastWorldPoint = new PointD();

        public ToolPencil(App.AppManager Appin) : base(Appin)
        {
        }

        public override void Initial()
        {
            AddFirstMenuName("Draw.Pencil");
            // ToolType also selects which form the step dialog in ToggleSwitch creates.
            ToolType = 23;
            SnapPoint = SnapTypeAllowed.PointSnap;
            SnapGrid = SnapTypeAllowed.NoSnap;
            UseExtendedDataEntry = true;
            AutoClose = true;
            base.Initial();
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            // Setup runs unless ToolInProgressDGS and IsDGS are both true. A repeated start in DGS
            // mode therefore only keeps the flag set and does not rebuild trackers or switches.
            if (!ToolInProgressDGS || !IsDGS)
            {
                base.ToolStart(func, drawArea);
                PointData.DefaultCode = "TEXT";
                CurrentSettingsTool toolSettings = App.PgmSet.GetToolSettings;
                ClearTrackers();
                AddTracker(new TrackerPolyline());
                TrackersStart(drawArea);
                // Settings are copied into the fields here, so changes made in the dialog persist
                // only through ToolCancel.
                minDistanceSeedPointOrWorld = (toolSettings.PencilStepPoint ? "POINT" : "WORLD");
                minDistanceSeed = toolSettings.PencilStepInPoints;
                minDistanceSeedWorld = toolSettings.PencilStepInWorld;
                // Switches are created only once, so a restart keeps the user's toggles. "Create
                // string" defaults to the saved choice and is forced on in DGS mode.
                if (Switches.Count == 0)
                {
                    AddFormSwitch(drawArea, "10.Pencil.Set.Step");
                    AddFormSwitch(drawArea, "50.Enter.Point.Attributes");
                    AddFormSwitch(drawArea, "60.Create.String", toolSettings.StringPencil || IsDGS);
                    AddFormSwitch(drawArea, "90.Cancel.Tool.Pencil");
                }
                ToolSetFocus(drawArea);
                // In DGS mode point snapping is turned off and the readouts are zeroed. If the DGS
                // mouse is not in use, a synthesized press from GetMouseOrMandrelEventArgs(-1)
                // starts the polyline immediately.
                if (IsDGS)
                {
                    SnapPoint = SnapTypeAllowed.NoSnap;
                    drawArea.DgsMng.DGSReadoutQD = 0.0;
                    drawArea.DgsMng.DGSReadoutQB = 0.0;
                    drawArea.DcmMng.MouseReset();
                    if (!ToolInProgressDGS)
                    {
                        long layer = drawArea.LayerMng.SelectConsoleButtonEntity("Menu.400.420", true);
                        drawArea.ToolMng.AddSelectedTool(layer, "Menu.400.420");
                    }
                    if (!drawArea.IsDGSMouseInUse)
                    {
                        OnMouseDown(drawArea, drawArea.DcmMng.GetMouseOrMandrelEventArgs(-1));
                    }
                    drawArea.PostCommand("SetConsoleReadoutsByTool.Start");
                    drawArea.ViewRefreshConsole();
                }
            }
            // The flag is set after setup so that the next start in DGS mode skips it.
            ToolInProgressDGS = true;
        }

        public override void ToolReDraw(DrawAreaControl drawArea)
        {
            // The thresholds are recomputed here because the screen/world conversion in SetSeed
            // depends on the current view.
            SetSeed(drawArea);
            if (drawArea.IsDGSMeltaDexOnly)
            {
                AllowNewPoint = (App.PgmSet.AllowNewPoint = true);
            }
            if (Tracker != null)
            {
                Tracker.TrackerRestoreDrawnGuideEntity(drawArea);
            }
            base.ToolReDraw(drawArea);
        }

        public override bool ToolCancel(DrawAreaControl drawArea, string func)
        {
            // DGS mode does not commit on mouse up, so a pending trace is turned into entities
            // here before the tool closes.
            if (IsDGS && Tracker.CurrentEntity != null)
            {
                NewEntity(drawArea, new string[]
                {
                    "NewPolyline"
                });
                drawArea.DcmMng.PaintMng.SetConsoleBuildRequested();
            }
            CurrentSettingsTool toolSettings = App.PgmSet.GetToolSettings;
            // The string switch, mode and both seeds are saved so the next ToolStart restores
            // them.
            if (Switches.ContainsKey("60.Create.String"))
            {
                toolSettings.StringPencil = Switches["60.Create.String"];
            }
            toolSettings.PencilStepPoint = (minDistanceSeedPointOrWorld == "POINT");
            toolSettings.PencilStepInPoints = minDistanceSeed;
            toolSettings.PencilStepInWorld = minDistanceSeedWorld;
            return base.ToolCancel(drawArea, func);
        }

        public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
        {
            // The base toggle runs first for every switch name; the cases below only add
            // behaviour.
            bool toggleIt = base.ToggleSwitch(drawArea, data);
            bool resetToolAfter = false;
            switch (data)
            {
                case "10.Pencil.Set.Step":
                    {
                        using (IViewForm theForm = drawArea.FormFactory.CreateForm(ToolType))
                        {
                            theForm.SendCommand("InputForm.InternalFlag.True");
                            theForm.SetExtraData("NewFormText", new string[]
                            {
                                data
                            });
                            theForm.SetExtraData("SetFieldCount.3");
                            theForm.SetExtraData("SetFields", new string[]
                            {
                                "Point.Spacing.Seed",
                                "World.Spacing.Seed",
                                "Point.Or.World"
                            });
                            // The values are given in the same order as the SetFields names. The
                            // response is read back at csv[1], csv[2] and csv[3] in that order.
                            theForm.SetData(new string[]
                            {
                                App.PgmSet.IntegerText(minDistanceSeed),
                                App.PgmSet.DistanceText(minDistanceSeedWorld),
                                minDistanceSeedPointOrWorld
                            }, -1);
                            // The dialog is shown again after each invalid entry. It stops when
                            // the entry is valid, the result is not OK, or the response is empty.
                            bool pointOrWorldError = true;
                            while (pointOrWorldError)
                            {
                                pointOrWorldError = false;
                                MessageResult dResult = theForm.ShowViewDialog(drawArea.Owner);
                                string response = drawArea.GetPreviousCommmandResponseString();
                                if (dResult == MessageResult.OK && !string.IsNullOrEmpty(response))
                                {
                                    string[] csv = StringTools.GetCommandStringArray(response);
                                    if (csv != null && csv.Length > 3)
                                    {
                                        string pointOrWorld = csv[3];
                                        // The mode comparison ignores case. For example, "world"
                                        // is accepted, while anything else shows the type error
                                        // and re-opens the dialog.
                                        if (pointOrWorld.ToUpper() != "POINT" && pointOrWorld.ToUpper() != "WORLD")
                                        {
                                            pointOrWorldError = true;
                                            DisplayMessage(drawArea, "mc.Error.Pencil.Type.Error");
                                        }
                                        else
                                        {
                                            if (pointOrWorld.ToUpper() == "POINT")
                                            {
                                                // A failed parse leaves 0, which fails the range
                                                // check. For example, 3 and 499 are accepted, but 2
                                                // and 500 show the point error.
                                                int point2 = 0;
                                                int.TryParse(csv[1], out point2);
                                                if (point2 > 2 && point2 < 500)
                                                {
                                                    minDistanceSeed = point2;
                                                    pointOrWorldError = false;
                                                }
                                                else
                                                {
                                                    DisplayMessage(drawArea, "mc.Error.Pencil.Point.Error");
                                                    pointOrWorldError = true;
                                                }
                                            }
                                            else
                                            {
                                                if (pointOrWorld.ToUpper() == "WORLD")
                                                {
                                                    // Only the seed for the chosen mode is changed; the
                                                    // other seed keeps its previous value.
                                                    double width = 0.0;
                                                    double.TryParse(csv[2], out width);
                                                    // Zero, negative or unparsable widths show the world
                                                    // error and loop.
                                                    if (width > 0.0)
                                                    {
                                                        minDistanceSeedWorld = App.PgmSet.DistanceValue(width.ToString());
                                                        pointOrWorldError = false;
                                                    }
                                                    else
                                                    {
                                                        DisplayMessage(drawArea, "mc.Error.Pencil.World.Error");
                                                        pointOrWorldError = true;
                                                    }
                                                }
                                            }
                                            if (!pointOrWorldError)
                                            {
                                                // The mode is stored upper-cased so that the exact
                                                // "POINT" comparisons in SetSeed and ToolCancel
                                                // match lower-case input.
                                                minDistanceSeedPointOrWorld = pointOrWorld.ToUpper();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        drawArea.ViewRefresh();
                        ToggleSwitch(data);
                        break;
                    }
                // Discards the trace without creating anything. The cancel and redraw are posted
                // below unless InternalFlag is set.
                case "90.Cancel.Tool.Pencil":
                    Tracker.DestroyCurrentEntity();
                    Tracker.DestroyDrawnEntity();
                    Start = true;
                    resetToolAfter = true;
                    break;
            }
            if (resetToolAfter && !InternalFlag)
            {
                PostCancel(drawArea);
                PostReDraw(drawArea);
            }
            return toggleIt;
        }

        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            Tracker.CurrentEntity.Invalidate();
            Tracker.CheckDirectionAndAddGuides(drawArea);
            // A trace needs more than two handles to be committed. Handles are read 1-based, and
            // segment i joins handles i+1 and i+2; for example, 4 handles give segments 1-2, 2-3
            // and 3-4.
            if (Tracker.DrawnEntity != null && Tracker.DrawnEntity.GetPointCount() > 2)
            {
                DrawLine newLine = null;
                PointW point = null;
                PointW lastPoint = null;
                int lineNo = 0;
                AttributeBarStoreCount = 0;
                NewEntityBase pt = GetPointEntryData(drawArea, data);
                // Returns before the tracker is cleared, so the trace survives while focus moves
                // to the data entry panel.
                if (pt.JumpToToolBar)
                {
                    drawArea.Owner.SendCommand("PanelDataEntry_Focus");
                    return false;
                }
                // All points, lines and the string are created inside one undo step.
                using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "newPolyline"))
                {
                    DrawPath standardString = new DrawPath("", "String");
                    standardString.Clear();
                    for (int i = 0; i < Tracker.DrawnEntity.GetPointCount() - 1; i++)
                    {
                        newLine = new DrawLine(drawArea, Tracker.DrawnEntity.GetHandleD(i + 1), Tracker.DrawnEntity.GetHandleD(i + 2));
                        if (i == 0)
                        {
                            lastPoint = new PointW(newLine.GetHandleD(FromPointHandleLine));
                            // On the first segment both ends are resolved to point numbers. Later
                            // segments resolve only the end, because the start is carried over
                            // from the previous end at the bottom of the loop.
                            clickPointNos[0] = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, lastPoint.e, lastPoint.n, pt, lineNo);
                            point = new PointW(newLine.GetHandleD(ToPointHandleLine));
                            clickPointNos[1] = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, point.e, point.n, pt, lineNo);
                            ptnoStart = clickPointNos[0];
                        }
                        else
                        {
                            point = new PointW(newLine.GetHandleD(ToPointHandleLine));
                            clickPointNos[1] = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, point.e, point.n, pt, lineNo);
                        }
                        // Consecutive handles that resolve to the same point number produce no
                        // line and no string entry.
                        if (clickPointNos[0] != clickPointNos[1])
                        {
                            CreateNewUniqueLine(newLine, clickPointNos[0], clickPointNos[1]);
                            // StartPointNo 0 marks an empty string, so the first real segment
                            // supplies both the start and its first point.
                            if (standardString.StartPointNo == 0u)
                            {
                                standardString.StartPointNo = clickPointNos[0];
                                standardString.AddPoint(clickPointNos[0]);
                            }
                            standardString.AddPoint(clickPointNos[1]);
                        }
                        clickPointNos[0] = clickPointNos[1];
                    }
                    if (Switches["60.Create.String"])
                    {
                        // The string is built from the same point numbers as the lines, in trace
                        // order.
                        drawArea.LayerMng.CreateNewStandardString(drawArea, standardString, !IsDGS);
                    }
                    UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                }
            }
            // This runs after a commit and also when the trace was too short, so a short trace is
            // silently dropped.
            Tracker.DestroyCurrentEntity();
            Tracker.DestroyDrawnEntity();
            drawArea.PostCommandRebuildDelay();
            Start = true;
            base.ToolCancel(drawArea);
            return true;
        }

        private void SetSeed(DrawAreaControl drawArea)
        {
            // For example, in POINT mode with a seed of 50, minDistance is 50 px and
            // minDistanceWorld is the world width of 50 px at the current zoom. In WORLD mode with
            // a seed of 2, minDistanceWorld is 2 and minDistance is its screen size.
            if (minDistanceSeedPointOrWorld == "POINT")
            {
                minDistance = minDistanceSeed;
                minDistanceWorld = drawArea.DcmMng.ScreenToWorldWidth(minDistance);
            }
            else
            {
                minDistance = drawArea.DcmMng.WorldToScreenEast(minDistanceSeedWorld);
                minDistanceWorld = minDistanceSeedWorld;
            }
        }

        public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
        {
            // Commit on release applies only outside DGS mode; DGS mode commits in ToolCancel.
            if (Tracker.CurrentEntity != null && !IsDGS)
            {
                NewEntity(drawArea, new string[]
                {
                    "NewPolyline"
                });
            }
            base.OnMouseUp(drawArea, e);
        }

        public override void OnMouseDown(DrawAreaControl drawArea, MouseEventArgs e)
        {
            // In DGS mode, a press is accepted only when the DGS mouse is in use or the event
            // comes from the mandrel.
            if (!IsDGS || drawArea.IsDGSMouseInUse || e.IsDGSMandrel)
            {
                PointD worldPoint = drawArea.BackTrackMouseD(e.Location, ismouse: true, !e.IsMouseDown);
                PointI screenPoint = drawArea.BackTrackMouse(e.Location, e.IsMouseUsed, !e.IsMouseDown);
                Tracker.DestroyDrawnEntity();
                Tracker.DestroyCurrentEntity();
                // The new polyline starts with two copies of the pressed point, and the second one
                // acts as the moving handle.
                Tracker.CurrentEntity = new DrawPolyline(drawArea, worldPoint, worldPoint, false, true, false, false);
                // The thresholds are refreshed at the start of each trace so the current zoom is
                // used.
                SetSeed(drawArea);
                SnapGuidePoint(drawArea, Tracker.CurrentEntity, 1, screenPoint, ref worldPoint);
                lastScreenPoint.X = e.X;
                lastScreenPoint.Y = e.Y;
                lastWorldPoint.Copy(worldPoint);
                // The move logic runs once immediately so that the readouts and guides start at
                // the press point.
                OnMouseMove(drawArea, e);
            }
        }

        public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
        {
            // Only the left button counts here, unlike e.IsMouseDown, which is used for the DGS
            // checks below.
            bool isMouseDown = e.Button == MouseButtons.Left;
            ToolSnap = DrawAreaControl.DrawToolSnapType.NoSnap;
            PointD worldPoint = drawArea.BackTrackMouseD(e.Location, ismouse: true, !isMouseDown);
            PointI screenPoint = drawArea.BackTrackMouse(e.Location, ismouse: true, !e.IsMouseDown);
            if (Tracker.CurrentEntity == null)
            {
                return;
            }

            if (IsDGS)
            {
                // In DGS mode, events with neither the left button nor a wheel delta are ignored.
                if (!isMouseDown && e.Delta == 0)
                {
                    return;
                }
                if (e.IsMouseDown && !drawArea.IsDGSMouseInUse)
                {
                    return;
                }
            }
            if (isMouseDown || (IsDGS && !drawArea.IsDGSMouseInUse))
            {
                double lastMouseBrg = 0.0;
                double lastMouseDist = 0.0;
                SurveyMaths.polar(worldPoint, lastWorldPoint, ref lastMouseBrg, ref lastMouseDist);
                // The screen distance is truncated to int. For example, with thresholds of 50 px
                // and 2 units, a move of 30 px and 1.5 units only drags the last handle, while 60
                // px or 2.5 units adds a vertex.
                if ((int)SurveyMaths.distance(e.Location.X, e.Location.Y, lastScreenPoint.X, lastScreenPoint.Y) < minDistance && lastMouseDist < minDistanceWorld)
                {
                    SnapGuidePoint(drawArea, Tracker.CurrentEntity, Tracker.CurrentEntity.HandleCount, screenPoint, ref worldPoint);
                }
                else
                {
                    // Adding a vertex resets both "last" positions, so the next step is measured
                    // from this vertex.
                    Tracker.CurrentEntity.AddPoint(worldPoint);
                    SnapGuidePoint(drawArea, Tracker.CurrentEntity, Tracker.CurrentEntity.HandleCount, screenPoint, ref worldPoint);
                    lastScreenPoint.X = e.X;
                    lastScreenPoint.Y = e.Y;
                    lastWorldPoint.Copy(worldPoint);
                }
                Tracker.CheckDirectionAndAddGuides(drawArea);
                // The readouts show the total traced length and the bearing from polar between the
                // cursor and the last accepted vertex, taken before any update.
                drawArea.DgsMng.DGSReadoutQD = Tracker.CurrentEntity.GetLength();
                drawArea.DgsMng.DGSReadoutQB = lastMouseBrg;
            }
            base.OnMouseMove(drawArea, e);
        }
    }
}
