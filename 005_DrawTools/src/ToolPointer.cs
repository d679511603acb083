/*
 * Implements the pointer tool that selects, moves and resizes entities, and also serves zoom-box,
 * pan, zoom-scale and message-window commands chosen by the Ex string. A press records the touch
 * state and sets up either a resize/move of selected objects or a click selection. Dragging with
 * the left button moves or resizes through selectMgr, or stretches a net rectangle. Release then
 * finishes the move and either zooms to the rectangle, selects inside it, or resets the selection.
 * selectMgr holds the selection state shared by the mouse handlers and the entity-selection
 * overrides. ToggleSwitch routes context-menu commands to image in-place editing or forwards them
 * as commands.
 */
using System;
using Base.Drawing;
using ControlBase;
using DrawTools.App;
using JaltaRa;

namespace DrawTools
{
    public class ToolPointer : ToolObject
    {
        /// <summary>
        /// Shared by all mouse handlers and by the GetSelectedEntity, SelectEntity and key
        /// overrides.
        /// </summary>
        protected SelectReSizeMoveManager selectMgr = new SelectReSizeMoveManager();
        private int postCommandCount;
        /// <summary>
        /// The last command name forwarded from the context menu. The same name is not forwarded
        /// twice in a row until this is cleared after an in-place edit resets the tool.
        /// </summary>
        private string lastCommand = "";
        private int postCommandLimit = 2;

        /// <summary>
        /// The caller supplies the command string and tool type, so one class serves several
        /// commands.
        /// </summary>
        public ToolPointer(AppManager Appin, string data, int type) : base(Appin)
        {
            Ex = data;
            ToolType = type;
            PointerClass = true;
            ShowPointerContextMenu = true;
            AllowObjectSelectionMenu = true;
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);
            // Zoom box and pan close by themselves after one use.
            if (Ex == "CommandZoomBox" || Ex == "CommandPan")
            {
                AutoClose = true;
            }
            drawArea.ShowSelectAllContextSelection = true;
            drawArea.OnBringToFront();
        }

        public override bool ToolCancel(DrawAreaControl drawArea)
        {
            base.ToolCancel(drawArea);
            // The message-window variant closes its input form, or asks it to delete itself while
            // the application is closing tools. It returns without touching the selection.
            if (Ex == "MessageWindow")
            {
                if (ValidInputForm())
                {
                    if (!App.ToolClosingNow)
                    {
                        InputForm.Close();
                    }
                    else
                    {
                        InputForm.SendCommand("InputForm.Delete");
                    }
                }
                return true;
            }
            // Holding only Control keeps the current selection when the tool ends.
            if (drawArea.GetModifierKeys() != Base.Keys.Control)
            {
                drawArea.LayerMng.UnSelectAll(true);
            }
            if (!drawArea.DcmMng.PaintMng.SuspendViewRefresh)
            {
                drawArea.PostCommandReDrawAllDelay();
            }
            return true;
        }

        public override bool ToggleSwitch(DrawAreaControl drawArea, string functionName)
        {
            Type resetEntityType = null;
            bool resetToolAfter = false;
            if (ShowPointerContextMenu)
            {
                switch (functionName)
                {
                    case "Image.ResetImage":
                    case "Image.ResetScale":
                    case "Image.LockImage":
                    case "Image.UnlockImage":
                    case "Image.ToggleTransparent":
                    case "30.ResetImage":
                    case "32.ResetScale":
                    case "34.LockImage":
                    case "34.UnlockImage":
                    case "25.ToggleTransparent":
                        // Both naming forms of the image commands are handled by in-place editing
                        // on DrawImage entities.
                        resetEntityType = typeof(DrawImage);
                        break;
                    // These names get no special handling and go straight to the base toggle
                    // below.
                    case "20.Clear.Path":
                    case "Click.Select.All":
                    case "After.RebuildAll":
                        break;
                    default:
                        // Names that Utility.ContextSelectionString rejects are forwarded with
                        // SendCommand, except when they repeat the last forwarded name.
                        if (!Utility.ContextSelectionString(functionName))
                        {
                            if (lastCommand != functionName)
                            {
                                this.postCommandCount = 0;
                                this.lastCommand = functionName;
                                if (this.postCommandCount < this.postCommandLimit)
                                {
                                    this.SendCommand(drawArea, functionName);
                                    resetToolAfter = false;
                                }
                                else
                                {
                                    drawArea.ToolCancel();
                                }
                            }
                        }
                        break;
                }
                if (resetEntityType != null)
                {
                    // In-place editing reports whether the tool should reset. A false result for
                    // an image command shows the missing-image balloon.
                    resetToolAfter = drawArea.LayerMng.UpdateInPlaceEditing(drawArea, resetEntityType, functionName);
                    if (!resetToolAfter && resetEntityType == typeof(DrawImage))
                    {
                        drawArea.Owner.ShowBalloon("mc.Image.Missing.Error");
                    }
                }
            }
            // The base toggle runs for every name, after the handling above.
            bool buttonPressed = base.ToggleSwitch(drawArea, functionName);
            if (resetToolAfter)
            {
                this.postCommandCount = 0;
                this.lastCommand = "";
                if (!drawArea.IsDgs)
                {
                    drawArea.StatusMessageSelectionCount();
                    drawArea.PostCommandRebuildDelay();
                }
            }
            return buttonPressed;
        }

        public override void OnMouseDown(DrawAreaControl drawArea, MouseEventArgs e)
        {
            // Events while pointer actions are disabled, and events not flagged as a mouse press,
            // go to the base handler only.
            if (!AllowToolPointerMouseActions || !e.IsMouseDown)
            {
                base.OnMouseDown(drawArea, e);
                return;
            }
            // A press during panning is ignored entirely.
            if (drawArea.DcmMng.PanMng.PanningInProgressMouseorCutter)
            {
                return;
            }
            drawArea.SaveLargeJobCursor(true);
            drawArea.ClearNetRectangle(false);
            // A move started from the menu keeps the current selection instead of clearing it.
            if (!drawArea.DcmMng.StartMoveMenu)
            {
                selectMgr.Clear(selectionObjects);
            }
            drawArea.DcmMng.SetTouch(e.Location, true, drawArea.GetModifierKeys(), e.IsMouseDown);
            // With Control held, the resize/move setup is skipped so the click changes the
            // selection instead.
            if (Ex != "CommandZoomBox" && !drawArea.DcmMng.Touch.ControlKey)
            {
                selectMgr.ResizeMoveSelectedObjectSetup(drawArea);
            }
            _ = drawArea.SelectionCount;
            // Click selection is done when no resize/move mode was set and Shift is not held, or
            // whenever Control is held, but never in zoom-box mode.
            if (Ex != "CommandZoomBox" && ((selectMgr.SelectMode == SelectionByMouseMode.None && !drawArea.DcmMng.Touch.ShiftKey) || drawArea.DcmMng.Touch.ControlKey))
            {
                selectMgr.ResetSelections = EntitySelectionByMouse(drawArea, drawArea.DcmMng);
            }
            selectMgr.CheckForNetSelection(drawArea, true);
            // Both points start at the press position. OnMouseMove measures each drag step from
            // lastPoint and passes startPoint as the origin.
            lastPoint.Copy(drawArea.DcmMng.Touch.WorldPoint);
            startPoint.Copy(drawArea.DcmMng.Touch.WorldPoint);
            drawArea.SendCommandMessage("View.Capture");
            SetCursor(drawArea);
        }

        public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
        {
            base.OnMouseMove(drawArea, e);
            if (Ex == "CommandPan" || !AllowToolPointerMouseActions)
            {
                return;
            }
            SetCursor(drawArea);
            PointD curPoint = drawArea.BackTrackMouseD(e.Location, drawArea.IsDgs, true);
            // With no button held, lastPoint follows the cursor so the first drag delta starts
            // from the current position.
            if (e.Button == MouseButtons.None)
            {
                lastPoint.Copy(curPoint);
            }
            if (e.Button == MouseButtons.Left)
            {
                drawArea.logl("Mouse Left Move");
                // When a net selection starts during the drag, the origin moves to the current
                // point.
                if (selectMgr.CheckForNetSelection(drawArea, mouseDownOnly: false))
                {
                    startPoint.Copy(curPoint);
                }
                if (drawArea.DcmMng.StartMoveMenu)
                {
                    selectMgr.MoveByMenu = true;
                    selectMgr.SelectMode = SelectionByMouseMode.Move;
                }
                // The delta is the step since the last move event. For example, lastPoint (10,5)
                // and curPoint (12,4) pass (2,-1).
                selectMgr.ResizeMoveSelectedObjectNow(drawArea, startPoint, lastPoint, curPoint.X - lastPoint.X, curPoint.Y - lastPoint.Y);
                lastPoint.Copy(curPoint);
                if (selectMgr.SelectMode == SelectionByMouseMode.NetSelection)
                {
                    // The rectangle spans from the press point to the current point.
                    drawArea.SetNetRectangle(drawArea.DcmMng.Touch.WorldPoint, lastPoint);
                }
            }
        }

        public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
        {
            // Only the move-by-menu flags are cleared while a console is opening or pointer
            // actions are off.
            if (drawArea.IsDgsConsoleOpenInProgress || !AllowToolPointerMouseActions)
            {
                drawArea.DcmMng.StartMoveMenu = (selectMgr.MoveByMenu = false);
                base.OnMouseUp(drawArea, e);
                return;
            }
            bool isPointSelect = IsParentPointSelection();
            _ = drawArea.TheLayers.Count;
            PointD endPoint = drawArea.BackTrackMouseD(e.Location);
            selectMgr.MoveSizeObjects(drawArea, endPoint);
            DeleteGuidePoint();
            // A release that ends a net rectangle either zooms to it or selects inside it, then
            // leaves net mode.
            if (selectMgr.SelectMode == SelectionByMouseMode.NetSelection && drawArea.IsValid("NetRectangle"))
            {
                if (Ex == "CommandZoomBox")
                {
                    drawArea.ZoomToNetRectangle();
                }
                else
                {
                    // Without Control, the selection count is cleared so the rectangle replaces
                    // the selection rather than adding to it.
                    if (drawArea.GetModifierKeys() != Base.Keys.Control)
                    {
                        drawArea.SelectionCount = 0;
                    }
                    if (drawArea.SelectInWorldRectangle())
                    {
                        drawArea.PostCommandReDrawAllDelay();
                    }
                    if (isPointSelect)
                    {
                        // ToolPointSelection relays only points; other parent point selections
                        // relay all entities.
                        RelaySelections(drawArea, (GetType() == typeof(ToolPointSelection)) ? "points" : "all");
                    }
                }
                selectMgr.SelectMode = SelectionByMouseMode.None;
                drawArea.DrawNetRectangle = false;
            }
            else
            {
                if (drawArea.DcmMng.SnapMng.SkipMouseClick)
                {
                    drawArea.DcmMng.SnapMng.SkipMouseClick = false;
                }
                // A plain click that requested a reset clears post-back state and the recent
                // entry, and asks for the bitmaps to be rebuilt.
                if (selectMgr.ResetSelections)
                {
                    selectMgr.ResetOnMouseUp();
                    drawArea.PostBackMng.ClearAll();
                    drawArea.PostBackMng.ClearPrior();
                    drawArea.LayerMng.ResetRecentEntry();
                    drawArea.DcmMng.PaintMng.ReBuildBitmapsRequested = true;
                    drawArea.StatusMessageSelectionCount();
                }
            }
            selectMgr.FinishResize();
            drawArea.SetCapture(false);
            // Zoom box ends the tool after one rectangle. Zoom scale skips the click bookkeeping
            // below.
            if (Ex == "CommandZoomBox")
            {
                PostCancel(drawArea);
            }
            else
            {
                if (!(Ex == "CommandZoomScale"))
                {
                    lastPoint = drawArea.DcmMng.ScreenToWorldD(e.Location.X, e.Location.Y);
                    // Double clicks are detected through SnapMng on release and routed to the base
                    // handler, because this class's own double-click override does nothing.
                    if (drawArea.DcmMng.SnapMng.MouseDouble)
                    {
                        base.OnMouseDoubleClick(drawArea, e);
                        drawArea.DcmMng.SetPaintMngDrawAll();
                    }
                    else
                    {
                        drawArea.StatusMessageSelectionCount();
                        drawArea.ViewRefresh();
                    }
                }
            }
            drawArea.DcmMng.StartMoveMenu = (selectMgr.MoveByMenu = false);
        }

        public override void OnMouseDoubleClick(DrawAreaControl drawArea, MouseEventArgs e)
        {
        }

        public override void OnMouseContext(DrawAreaControl drawArea, MouseEventArgs e)
        {
            base.OnMouseContext(drawArea, e);
            ClearContextKeys(drawArea);
        }

        public override void OnSelectionContext(DrawAreaControl drawArea, MouseEventArgs e)
        {
            if (drawArea.ToolGetActive().AllowObjectSelectionMenu)
            {
                drawArea.ShowContextSelectionList = true;
                // Tool types 50 and 26 show the selection list without the select-all entry.
                if (drawArea.ToolGetActive().ToolType != 50 && drawArea.ToolGetActive().ToolType != 26)
                {
                    drawArea.ShowSelectAllContextSelection = true;
                }
                base.OnSelectionContext(drawArea, e);
                drawArea.ShowContextSelectionList = false;
            }
        }

        public override Entity GetSelectedEntity(int ix, Type typeOf, ref bool flipNow)
        {
            return selectMgr.GetSelectedEntity(ix, typeOf, ref flipNow);
        }

        public override bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint)
        {
            // When pointer actions are off, or tool type 26 is active with point snapping, the
            // entity is relayed instead of selected, and false is returned.
            if (!AllowToolPointerMouseActions || (drawArea.ToolGetActive().ToolType == 26 && SnapPoint == SnapTypeAllowed.PointSnap))
            {
                RelayObjectSelection(drawArea, obj);
                return false;
            }
            return selectMgr.SelectEntity(drawArea, obj, select, clickPoint);
        }

        public override void SetSelectedEntityKey(string key)
        {
            selectMgr.LastKey = key;
        }

        public override string GetSelectedEntityKey()
        {
            return selectMgr.LastKey;
        }

        private bool IsParentPointSelection()
        {
            // True only for tool type 48 with a valid input form whose extra data at index 1 is
            // "true", ignoring case.
            if (ToolType == 48 && ValidInputForm() && InputForm.GetExtraData(1).ToLower() == "true")
            {
                return true;
            }
            return false;
        }
    }
}
