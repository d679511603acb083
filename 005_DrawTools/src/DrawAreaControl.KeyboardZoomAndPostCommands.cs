/*
 * Routes keyboard input, zoom requests, undo/redo and display rebuilds for the drawing area, and
 * wraps the post manager so that other code can send or queue named commands. Key handlers either
 * act at once (pan, select all, save) or turn a key into a command string that goes through
 * SendCommandMessage or PostCommand, which use PostMng and ControlID. Zoom methods change the job
 * extents held by MCDMng through DcmMng and then call ScaleDrawArea and a redraw. Rebuild requests
 * are posted as "RebuildAll" commands, and the work runs in CommandRebuild and RebuildWorker.
 * RebuildWorker holds AppManager's build spinlock, build lock and drawing lock while it clears and
 * rebuilds every display entity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Resources;
using System.Runtime;
using System.Security.Permissions;
using System.Threading;
using System.Xml.Schema;
using Base;
using Base.Interfaces;
using Base.Utilities;
using JaltaRa;
using File_MCD;
using CommonSettings.Utilities;
using CommonSettings;
using CommonSettings.Images;
using ControlBase;
using ControlBase.Components;
using ControlBase.CaldeLin;
using ControlManager;
using ControlManager.Settings;
using Detection;
using DrawTools.App;
using DrawTools.Utilities;

namespace DrawTools
{
	public partial class DrawAreaControl : IDisposable
    {
        /// <summary>
        /// Forwards the flag to CbmMng and does nothing when no CbmMng is set.
        /// </summary>
        public void SetConsoleButtonRedrawAllowed(bool allowRedrawOnClick)
        {
            if (CbmMng != null)
            {
                CbmMng.SetConsoleButtonRedrawAllowed(allowRedrawOnClick);
            }
        }
        public bool IsCurrentToolToBeStopped()
        {
            return false;
        }
        public string StartToolAfterMouseDown(bool fromToolStart)
        {
            string RVal = null;
            return RVal;
        }

        /// <summary>
        /// Same as the overload below with getSelections set to true.
        /// </summary>
        public CommonSettings.ConsoleButtonBar GetConsoleButtonBar()
        {
            return GetConsoleButtonBar(true);
        }

        public CommonSettings.ConsoleButtonBar GetConsoleButtonBar(bool getSelections)
        {

            return null;
        }

        /// <summary>
        /// Swaps the console button images after the bar is rotated. The hidden button's file name
        /// becomes an alias for the new first button's name, and the matching images are copied
        /// from the "dgs" image list into the default list.
        /// </summary>
        public void RotateConsoleButtonBar(CommonSettings.ConsoleButtonBar item)
        {
            // Read before SetFirstButtonAsOpenerAfterRotateOfBar runs, so it reflects the bar as
            // it was before that call. newAlias is read after the call.
            CommonSettings.ConsoleButton button = item.GetFirstButtonVisibleFalse();
            CbmMng.SetFirstButtonAsOpenerAfterRotateOfBar(item);
            string newAlias = item.GetFirstButton().GetFormattedFileName();
            // Two aliases are set, the plain name and the ".11" name, so each image variant of the
            // old button resolves to the new button's name.
            this.App.Images.Items().SetImageAlias(button.GetFormattedFileName(), newAlias);
            this.App.Images.Items().SetImageAlias(button.GetFormattedFileName() + ".11", newAlias + ".11");
            // The two fetched objects go back into the default list under newAlias and newAlias +
            // ".11", which matches the aliases set just above.
            Base.Images.BitmapObject newBmob = this.App.Images.Items("dgs").GetImageObject(newAlias, 10, 'A');
            Base.Images.BitmapObject newBmobDown = this.App.Images.Items("dgs").GetImageObject(newAlias, 11, 'A');
            this.App.Images.Items().SetImage(newBmob, newAlias, false);
            this.App.Images.Items().SetImage(newBmobDown, newAlias + ".11", false);
        }

        /// <summary>
        /// Returns null when no CbmMng exists, so callers must accept a null translation.
        /// </summary>
        public string TranslateCommand(int command)
        {
            if (CbmMng == null) {
                return null;
            } else {
                return CbmMng.TranslateCommand(command);
            }
        }

        #region "Process Events"

        #region touch_events
 
        /// <summary>
        /// Does nothing without DgsMng. In cut-draw-trace mode it unlocks the console layer, holds
        /// the console build until after a rebuild, and posts that rebuild. Otherwise it restarts
        /// the menu command through CommandReStart(true).
        /// </summary>
        public void ProcessLongPress()
        {
            if (DgsMng != null)
            {
                if (DgsMng.IsCutDrawTrace())
                {
                    LayerMng.LockLayer(File_MCD.MC_Constants.ConsoleLayerName, false);
                    DcmMng.PaintMng.SetConsoleBuildRequestedDelayUntilAfterRebuild();
                    PostCommandRebuildDelay(500);
                }
                else
                {
                    CommandReStart(true);
                }
            }
        }

        /// <summary>
        /// With force false nothing changes and false is returned. With force true it clears the
        /// loading pause and the menu, drops the cached image for the menu command, posts the
        /// command again 100 ms later and resets ReStartCount.
        /// </summary>
        public bool CommandReStart(bool force)
        {
            if (force)
            {
                DcmMng.PaintMng.IsLoadingPause = false;
                DgsMng.MenuMng.ClearAll();
                // The cached image is cleared before the repost, so the posted menu command does
                // not find the old image under its key.
                this.App.Images.Items().ClearImage(DgsMng.GetMenuCommand());
                this.PostCommand(DgsMng.GetMenuCommand(), 100);
                ReStartCount = 0;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Pans the DGS view from keys. The base step m is 2. Control+arrow pans by 2 and passes
        /// true as the fourth argument. Shift multiplies the step by 10, so Shift+Left pans -20,
        /// and PageUp/PageDown drive the third axis. Only an exact Control or exact Shift match
        /// selects those branches, so a combination such as Control+Shift falls into the unmodified
        /// branch.
        /// </summary>
        private void DrawArea_OnKeyPress_DGS_Touch_Keyboard(Keys ModifierKeys, Keys KeyCode)
        {
            int m = 2;
            if (ModifierKeys == Keys.Control)
            {
                switch (KeyCode)
                {
                    case Keys.Left:
                        CommandKeyboardPanDGS(-m, 0, 0, true);
                        break;
                    case Keys.Right:
                        CommandKeyboardPanDGS(m, 0, 0, true);
                        break;
                    case Keys.Up:
                        CommandKeyboardPanDGS(0, m, 0, true);
                        break;
                    case Keys.Down:
                        CommandKeyboardPanDGS(0, -m, 0, true);
                        break;
                }
            } else if (ModifierKeys == Keys.Shift)
            {
                int shcs = 10;
                switch (KeyCode)
                {
                    case Keys.Left:
                        CommandKeyboardPanDGS(-m * shcs, 0, 0);
                        break;
                    case Keys.Right:
                        CommandKeyboardPanDGS(m * shcs, 0, 0);
                        break;
                    case Keys.Up:
                        CommandKeyboardPanDGS(0, m * shcs, 0);
                        break;
                    case Keys.Down:
                        CommandKeyboardPanDGS(0, -m * shcs, 0);
                        break;
                    case Keys.PageUp:
                        CommandKeyboardPanDGS(0, 0, m * shcs);
                        break;
                    case Keys.PageDown:
                        CommandKeyboardPanDGS(0, 0, -m * shcs);
                        break;
                    case Keys.End:
                    case Keys.Home:
                        break;
                }
            }
            else
            {
                // Any unmodified key ends a running DGS pan loop before the key is handled.
                DGSPanLoop = false;
                if (traceShiftKey)
                {
                    // m is scaled before the switch runs, so toggling the trace mode with U, L or
                    // V changes the step only from the next key. For example, with traceShiftKey
                    // already true, D pans by 10.
                    m *= 5;
                }
                switch (KeyCode)
                {
                    case Keys.U:
                        traceShiftKey = !traceShiftKey;
                        break;
                    case Keys.L:
                        traceShiftKey = true;
                        break;
                    case Keys.V:
                        traceShiftKey = false;
                        break;
                    // Letter keys mirror the arrows (D right, A left, W up, X down). Up gives
                    // positive y and Down gives negative y.
                    case Keys.Right:
                    case Keys.D:
                        CommandKeyboardPanDGS(m, 0, 0);
                        break;
                    case Keys.Left:
                    case Keys.A:
                        CommandKeyboardPanDGS(-m, 0, 0);
                        break;
                    case Keys.Up:
                    case Keys.W:
                        CommandKeyboardPanDGS(0, m, 0);
                        break;
                    case Keys.Down:
                    case Keys.X:
                        CommandKeyboardPanDGS(0, -m, 0);
                        break;
                    case Keys.PageUp:
                        CommandKeyboardPanDGS(0, 0, m);
                        break;
                    case Keys.PageDown:
                        CommandKeyboardPanDGS(0, 0, -m);
                        break;
                    // Home and End are caught on purpose so they have no effect here.
                    case Keys.End:
                    case Keys.Home:
                        break;
                }
            }
        }

        #endregion

        /// <summary>
        /// When the arrow-shift setting is on, every key-up first goes through the touch-keyboard
        /// pan handler. The Control shortcuts below are then checked on their own, so one key-up
        /// can do both.
        /// </summary>
        public void DrawArea_OnKeyUp(object sender, Keys ModifierKeys, Keys KeyCode)
        {
            if (this.App.IsKeyboardArrowShift)
            {
                DrawArea_OnKeyPress_DGS_Touch_Keyboard(ModifierKeys, KeyCode);
            }

            if (ModifierKeys == Keys.Control)
            {
                if (KeyCode == Keys.Z)
                {
                    SendCommandMessage("Edit.Undo");
                }
                else if (KeyCode == Keys.Y)
                {
                    SendCommandMessage("Edit.Redo");
                }
                else if (KeyCode == Keys.P)
                {
                    SendCommandMessage("File.PrintCoords");
                }
                else if (KeyCode == Keys.O)
                {
                    SendCommandMessage("File.Open");
                }
                else if (KeyCode == Keys.V)
                {
                    // Ctrl+V acts only while the pointer tool is active. It pastes when clip data
                    // exists and plays the error sound otherwise. With any other tool the key is
                    // ignored silently.
                    if (ToolMng.IsPointerActive)
                    {
                        if (ClipMng.IsClipDataAvailable)
                        {
                            SendCommandMessage("Edit.Paste");
                        } else {
                            Base.Platform.PlaySystemSound("sndError");
                        }
                    }
                }
                else if (KeyCode == Keys.I)
                {
                    SendCommandMessage("Draw.Image");
                }
                else if (KeyCode == Keys.T)
                {
                    SendCommandMessage("Tools.Options");
                }
                else if (KeyCode == Keys.L)
                {
                    SendCommandMessage("Layer.Layers");
                }
                else if (KeyCode == Keys.W)
                {
                    SendCommandMessage("View.All");
                }
                else if (KeyCode == Keys.N)
                {
                    SendCommandMessage("File.New");
                }
                else if (KeyCode == Keys.A)
                {
                    // Select all is handled here rather than sent as a command: select, redraw,
                    // then update the status text with the selection count.
                    LayerMng.SelectAll();
                    ReDrawAll();
                    StatusMessageSelectionCount();
                }
                else if (KeyCode == Keys.S)
                {
                    CommandSave();
                }
                else if (KeyCode == Keys.F)
                {
                    SendCommandMessage("View.Scale");
                }
            }
        }

        /// <summary>
        /// Builds a "Menu.800.Key." command from a key. Back and Escape both map to "Escape", and
        /// other keys use the enum name with "_" added when shift is set. For example, Shift with
        /// Keys.A posts "Menu.800.Key._A" at once.
        /// </summary>
        private void PostKeyboardKey(Keys KeyCode, bool shift)
        {
            string RVal = "Menu.800.Key.";
            if (KeyCode == Keys.Enter)
            {
                PostCommand(RVal + "Enter");
                return;
            }
            if (KeyCode == Keys.Back)
            {
                PostCommand(RVal + "Escape");
                return;
            }
            if (KeyCode == Keys.Escape)
            {
                PostCommand(RVal + "Escape");
                return;
            }
            PostCommand(RVal + (shift ? "_" : "") + KeyCode.ToString());
        }

        /// <summary>
        /// Control+C and Control+X run only with the pointer tool active, and they need a selection
        /// or the error sound plays. Any other Control key does nothing on key-down. Keys without
        /// Control go to the switch whatever other modifiers are held.
        /// </summary>
        public void DrawArea_OnKeyDown(object sender, Keys ModifierKeys, Keys KeyCode)
        {
            if (ModifierKeys == Keys.Control)
            {
                if (KeyCode == Keys.C)
                {
                    if (ToolMng.IsPointerActive)
                    {
                        if (LayerMng.IsSelected())
                        {
                            SendCommandMessage("Edit.Copy");
                        } else {
                            Base.Platform.PlaySystemSound("sndError");
                        }
                    }
                }
                else if (KeyCode == Keys.X)
                {
                    if (ToolMng.IsPointerActive)
                    {
                        if (LayerMng.IsSelected())
                        {
                            SendCommandMessage("Edit.Cut");
                        } else {
                            Base.Platform.PlaySystemSound("sndError");
                        }
                    }
                }
            } else {
                switch (KeyCode)
                {
                    case Keys.Escape:    //  Cancel active tool
                        // Escape is left to the point entry toolbar while it has focus. Otherwise
                        // it asks the owner to cancel the background worker, then either clears
                        // the selection (pointer tool) or cancels the active tool, and posts a
                        // rebuild.
                        if (!PointEntryToolBarHasFocus)
                        {
                            Owner.SendCommand("CancelBackgroundWorker");
                            if (ToolMng.IsPointerActive)
                            {
                                UnSelectAll(true);
                            } else  {
                                ToolCancel();
                            }
                            PostCommandRebuild();
                        }
                        break;
                    case Keys.Delete:
                        CommandDeleteSelection();
                        break;
                    case Keys.F1:
                        // F1 opens the point entry help page while the point tool strip is shown,
                        // and the general help contents otherwise.
                        if (ShowPointToolStrip)
                        {
                            Platform.ShowHelp(this.Owner, this.App.PgmSet.HelpFile, "022PointEntry.htm");
                        }  else {
                            CommandHelpContents();
                        }
                        break;
                    case Keys.F5:
                        // F5 stops any zoom in progress, posts a rebuild and a delayed
                        // "Redraw.All", then refreshes the view at once.
                        DcmMng.ZoomStop();
                        PostCommandRebuild();
                        this.PostCommand("Redraw.All", true);
                        ViewRefresh();
                        break;
                    case Keys.F7:
                        // F7 zooms in and F8 zooms out, each by one wheel step through
                        // CommandZoom(bool, int).
                        CommandZoom(true, 1);
                        break;
                    case Keys.F8:
                        CommandZoom(false, 1);
                        break;
                    case Keys.F9:
                        CommandZoomBox();
                        break;
                    case Keys.F11:
                        SendCommandMessage("View.FullScreen");
                        PostCommandRebuild();
                        break;
                }
            }
        }

        /// <summary>
        /// Only the space key and '(' are handled, and modifiers are ignored.
        /// </summary>
        public void DrawArea_OnKeyPress(object sender, Keys ModifierKeys, char KeyChar)
        {
            if (KeyChar == ' ')
            {
                SendCommandMessage("Focus.Last.Tool"); }
            else if (KeyChar == '(') {
                SendCommandMessage("Redraw.All");
            }
        }
        /// <summary>
        /// Returns true only when the selection holds the given type and no other type. The
        /// selected entity's postback data is then queued. The cast throws if GetSelectedEntity
        /// returns something that is not an Entity.
        /// </summary>
        public bool SetPostBackSelection(Type entityType)
        {
            if ((LayerMng.IsEntitySelected(entityType)) && (LayerMng.IsSingleTypeSelection()))
            {
                Entity Etemp = (Entity)LayerMng.GetSelectedEntity();
                PostBackMng.Add(Etemp.GetPostBackData(), true);
                return true;
            }
            return false;
        }
        #endregion
        public void ResetGuideEntities()
        {
            GuideMng.ResetGuideEntities(this.DcmMng);
        }
        /// <summary>
        /// Turns DGS annotation off first when it is in use. The tool name is taken before the undo
        /// so that it can be restarted afterwards. The loop reads only the first entry of
        /// UndoCommands, to name the step and to spot a "Transform", and then Undo is called.
        /// </summary>
        public void CommandUndo()
        {
            if (this.DcmMng.IsDGSAnnotationInUse)
            {
                CommandChangeAnnotation("Draw.Annotate.DGS", false);
            }
            string currTool = ToolGetActive().GetToolName();
            string all = "";
            bool nonEmpty = false;
            bool isTransform = false;
            if (UndoRedoManager.CanUndo)
            {
                RefreshDrawAreaAfterSetState();
                foreach(string item in UndoRedoManager.UndoCommands)
                {
                    all = item;
                    nonEmpty = true;
                    isTransform = (item == "Transform");
                    break;
                }
                UndoRedoManager.Undo();
            }
            // An empty name means nothing was undone: play the error sound and show a balloon with
            // the DGS or mc text key. Otherwise cancel the active tool with "Undo".
            if (string.IsNullOrEmpty(all))
            {
                all = (this.DcmMng.IsDGS) ? "DGS.Undo.Nothing.Todo" : "mc.Undo.Nothing.Todo" ;
                Base.Platform.PlaySystemSound("sndError");
                this.ShowBalloon(all);
            } else {
                ToolGetActive().ToolCancel(this, "Undo");
            }
            StatusMessage("mc.UndoRedo.Undo.Message.Text", all);
            // In DGS, a tool whose name contains "Line" is posted again 100 ms after a successful
            // undo so that it continues.
            if (nonEmpty && this.IsDgs && (currTool.Contains("Line")))
            {
                PostCommand(currTool, 100);
            }
            // Undoing a transform clears every image in the default image list.
            if (isTransform)
            {
                this.App.Images.Items().Clear(true);
            }
            // Rebuild and console redraw are posted only when a step was undone.
            if (nonEmpty)
            {
                PostCommandRebuildDelay();
                PostCommandReDrawAllConsoleDelay();
            }
        }

        /// <summary>
        /// Works like CommandUndo, with these differences: no error sound when there is nothing to
        /// redo, the active tool is always cancelled, and the rebuild and console redraw are always
        /// posted.
        /// </summary>
        public void CommandRedo()
        {
            string currTool = ToolGetActive().GetToolName();
            if (this.DcmMng.IsDGSAnnotationInUse)
            {
                CommandChangeAnnotation("Draw.Annotate.DGS", false);
            }
            string all = "";
            bool nonEmpty = false;
            bool isTransform = false;
            if (UndoRedoManager.CanRedo)
            {
                RefreshDrawAreaAfterSetState();
                foreach(string item in UndoRedoManager.RedoCommands)
                {
                    all = item;
                    nonEmpty = true;
                    isTransform = (item == "Transform");
                    break;
                }
                UndoRedoManager.Redo();
            }
            if (string.IsNullOrEmpty(all))
            {
                all = (this.DcmMng.IsDGS) ? "DGS.Redo.Nothing.Todo" : "mc.Redo.Nothing.Todo";
                this.ShowBalloon(all);
            }
            StatusMessage("mc.UndoRedo.Redo.Message.Text", all);
            ToolGetActive().ToolCancel(this, "Redo");
            if (nonEmpty && this.IsDgs && (currTool.Contains("Line")))
            {
                PostCommand(currTool, 100);
            }
            if (isTransform)
            {
                this.App.Images.Items().Clear(true);
            }
            PostCommandRebuildDelay();
            PostCommandReDrawAllConsoleDelay();
        }

        public void CommandViewSettings()
        {
            ToolStartModalToolWithForm("ViewSettings", 82);
        }

        public void CommandPopUpMenu(string cmd)
        {
        }

        public void CommandZoomBox()
        {
            ToolExStart(new ToolPointer(this.App, "CommandZoomBox", 63));
        }

        /// <summary>
        /// Outside DGS, and only when saveExtents is true, the current extents are pushed before
        /// zooming. The loop tries the stored zoom percentage and steps the percentage index when
        /// CommandZoom reports failure, for at most 11 passes (c from 0 to 10).
        /// </summary>
        public void CommandZoomToCurrentPercentage(bool saveExtents)
        {
            if (!DcmMng.IsDGS & saveExtents) {
                DcmMng.SavePreviousExtents(MCDMng.JobExtents);
            }
            int c = 0;
            do
            {
                ScaleDrawArea(new ZoomAttributes());
                if (CommandZoom(this.App.PgmSet.GetZoomPercentage(), false))
                {
                    break;
                }
                this.App.PgmSet.SetZoomPercentageIndex(false);
                c++;
            } while (c <= 10);
        }

        /// <summary>
        /// Cancels a running zoom-rectangle tool first. When saveNow is true the extents are pushed
        /// here, and the flag also goes to ScaleDrawArea through SavePreviousNow. The zoom percent
        /// is then applied to the job extents, the area is rescaled and redrawn, and true is
        /// returned.
        /// </summary>
        public bool CommandZoom(float percent, bool saveNow)
        {
            if (ToolMng.IsZoomRectangleActive)
            {
                ToolMng.ToolCancel(this);
            }
            if (saveNow)
            {
                DcmMng.SavePreviousExtents(MCDMng.JobExtents);     // save now, only once
            }
            DcmMng.SetZoomPercent(MCDMng.JobExtents, percent);

            ZoomAttributes za = new ZoomAttributes();

            za.SavePreviousNow = saveNow;
            ScaleDrawArea(za);
            ReDrawAll();
            return true;
        }

        /// <summary>
        /// A negative delta means zoom in, and a zoom-in delta is halved with integer division. It
        /// returns early when DgsMng is missing or refuses further zoom, when drawing or build is
        /// locked, or when delta is -1, 0 or 1. After halving, zoom-in deltas of -1 to -3 are
        /// therefore dropped.
        /// </summary>
        public void CommandZoomAndroid(int delta)
        {
            if (ToolMng.IsZoomRectangleActive)
            {
                ToolMng.ToolCancel(this);
            }
            bool zoomin = (delta < 0);
            if (zoomin)
            {
                delta = delta / 2;
            }
            if (DgsMng == null || !DgsMng.IsFurtherZoomAllowed(DcmMng, zoomin))
            {
                return;
            }
            if (DrawTools.App.AppManager.IsDrawingOrBuildLocked())
            {
                return;
            }
            if ((delta == 0) || (delta == -1) || (delta == 1))
            {
                return;
            }
            // The zoom factor comes from the wheel step and the size of delta. For example, a step
            // of 120 and a delta of -240 (halved to -120) give 120 * 120 / 100000 = 0.144.
            float f = this.App.PgmSet.GetViewSettings.ZoomWheelStep * Math.Abs(delta) / 100000f;
            ZoomPanClearDGS();
            // Zooming out runs only when w is not zero according to SurveyMaths.iszero. Zooming in
            // does not check w.
            double w = this.DcmMng.WorldToScreenEast(5);

            DcmMng.Dump();
            // Once the absolute scale is at or below 0.005, a zoom-in request does nothing. No pan
            // end, zoom percent update or refresh happens in that case.
            if (zoomin && Math.Abs(DcmMng.GetScale()) <= 0.005f)
            {
                // limit to very close view for  android touch
            } else {
                if (zoomin || !JaltaRa.SurveyMaths.iszero(w))
                {
                    DcmMng.ZoomStart();
                    // Scales around the last touch point, with a positive factor to zoom in and a
                    // negative one to zoom out. The mouse pan is then ended and the DGS zoom
                    // percent is recorded.
                    ScaleDrawArea(new ZoomAttributes(ZoomScaleType.LastTouchPointWheel, zoomin ? f : -f));
                }
                CommandMousePan(false, false);
                SetDGSZoomPercent();
                ViewRefresh();
                MouseRefreshRequired = true;
                DcmMng.Dump();
            }
        }

        /// <summary>
        /// The factor is ZoomWheelStep * delta / 1000. For example, a step of 120 and a delta of 1
        /// give 0.12, which F7 uses as +0.12 and F8 as -0.12. Zooming in at an absolute scale of
        /// 0.005 or less is ignored.
        /// </summary>
        public void CommandZoom(bool zoomin, int delta)
        {
            if (ToolMng.IsZoomRectangleActive)
            {
                ToolMng.ToolCancel(this);
            }
            float f = this.App.PgmSet.GetViewSettings.ZoomWheelStep * delta / 1000f;
            double w = 1;

            if (zoomin && Math.Abs(DcmMng.GetScale()) <= 0.005f)
            {
                // limit to very close view for  android touch
            }
            else
            {
                if (zoomin || !JaltaRa.SurveyMaths.iszero(w))
                {
                    ScaleDrawArea(new ZoomAttributes(ZoomScaleType.LastTouchPoint, zoomin ? f : -f));
                }
                // A mouse pan in progress is closed after scaling, and a redraw is then posted
                // after 20 ms.
                if (DcmMng.PanningByMouse)
                {
                    CommandMousePan(false, false);
                    DcmMng.PanEnd(true, false);
                }
                this.PostCommandReDrawAllDelay();
            }
        }

        /// <summary>
        /// Only in cut-draw-trace mode: the current zoom percent is matched to a settings index,
        /// and the returned value is stored as DgsMng's recent zoom level, which
        /// CommandZoomExtentsDGS reads later.
        /// </summary>
        private void SetDGSZoomPercent()
        {
            if (this.DgsMng.IsCutDrawTrace())
            {
                float f = this.App.PgmSet.SetZoomPercentageIndex(GetZoomPercent());
                this.DgsMng.SetRecentZoomLevel(f);
                ToggleEvent("Cutter");
            }
        }

        /// <summary>
        /// Clears the DGS zoom console buttons, ends the mouse pan and resets the DGS focus point
        /// before a touch zoom.
        /// </summary>
        private void ZoomPanClearDGS()
        {
            DgsMng.SelectConsoleButtons(this, "ZoomClear");
            CommandMousePan(false, false);
            DcmMng.SetDGSFocusPoint(true, false);
        }

        public void CommandZoomExtents()
        {
            CommandZoomExtents(true, "View.All");
        }

        /// <summary>
        /// The recent zoom level is cut to an int. A value of 0 means none is stored, so the DGS
        /// extents percentage is used. Otherwise the view is fitted at 100 percent and then zoomed
        /// to the stored level if it lies strictly between 5 and 10000. For example, 250.7 fits at
        /// 100 and then zooms to 250.
        /// </summary>
        public void CommandZoomExtentsDGS()
        {
            int izoom = (int)DgsMng.GetRecentZoomLevel();
            CommandZoomExtents(false, "View.All", (izoom == 0) ? DgsMng.GetZoomExtentsPercentage() : 100, true);
            if (izoom > 5 && izoom < 10000)
            {
                CommandZoom(izoom, false);
            }
        }

        public void CommandZoomExtents(bool includeTextAndImages)
        {
            CommandZoomExtents(includeTextAndImages, "View.All");
        }

        public void CommandZoomExtents(string cmd)
        {
            CommandZoomExtents(true, cmd);
        }

        /// <summary>
        /// The overloads above end here with 100 percent, and this overload passes
        /// includeTextAndImages for both the text flag and the image flag.
        /// </summary>
        public void CommandZoomExtents(bool includeTextAndImages, string cmd)
        {
            CommandZoomExtents(includeTextAndImages, cmd, 100, includeTextAndImages);
        }

        /// <summary>
        /// Records the current extents, resets the job extents to defaults, and recomputes them
        /// from the content using the text and image flags. It then fits them to the
        /// "ToolStripContainer" view size and applies sizePercent before rescaling and redrawing.
        /// </summary>
        public void CommandZoomExtents(bool includetext, string cmd, int sizePercent, bool includeImages)
        {
            DcmMng.SaveLastExtents(MCDMng.JobExtents);
            DcmMng.SavePreviousExtents(MCDMng.JobExtents);
            DcmMng.SavePreviousExtents(MCDMng.JobExtents);
            MCDMng.JobExtents.SetJobDefaults();
            UpdateExtents(includetext, includeImages);
            DcmMng.SetZoomExtents(MCDMng.JobExtents, Owner.GetViewSize("ToolStripContainer"), DcmMng.IsDGS);
            // In DGS the fitted extents are made 1.1 times as high before the percentage is
            // applied.
            if (this.App.IsDGS)
            {
                MCDMng.JobExtents.InflateHeight(1.1, false);
            }
            MCDMng.JobExtents.SetScreenExtentsByPercentage(sizePercent);
            ScaleDrawArea(new ZoomAttributes());
            ReDrawAll();
        }

        /// <summary>
        /// Applies the view setting change, then reads the setting's new value to show an "ON" or
        /// "OFF" toast, and selects the matching console button.
        /// </summary>
        public void CommandViewItemChangeDGS(string what, bool redraw)
        {
            CommandViewItemChange(what, redraw);
            bool val = this.App.PgmSet.GetViewSetting(what);
            Owner.ShowBalloon(this.App.PgmSet.GetViewSettingToastText(what) + (val ? " snap ON" : " snap OFF"));
            SelectConsoleButton(what, false);
        }
        
        /// <summary>
        /// Stores the setting, then syncs side effects. Contours and triangles both update the
        /// surface layer visibility from both current flags, and Snap.Point posts
        /// "05.Allow.New.Points". Every change cancels the DGS function and clears the selection,
        /// so DgsMng must be set.
        /// </summary>
        public void CommandViewItemChange(string what, bool redraw)
        {
            this.App.PgmSet.SetViewSetting(what);
            switch (what)
            {
                case "View.Contours":
                case "View.Triangles":
                    LayerMng.SystemLayerSurfacesToggleVisible(this.App.PgmSet.GetViewSettings.DrawContours, this.App.PgmSet.GetViewSettings.DrawTriangles);
                    break;
                case "Snap.Point":
                    this.PostCommand("05.Allow.New.Points");
                    break;
                default:
                    break;
            }
            DgsMng.ToggleEvent("CancelFunction");
            LayerMng.UnSelectAll();
            if (redraw)
            {
                PostCommandRebuildDelay();
            }
        }

        /// <summary>
        /// Restores the last pushed extents when any exist and plays the error sound otherwise.
        /// ZoomDGS(false, true) runs in both cases.
        /// </summary>
        public void CommandZoomPrevious()
        {
            if (DcmMng.GetPreviousExtentsCount() > 0)
            {
                DcmMng.RestorePreviousExtents(MCDMng.JobExtents);
                ScaleDrawArea(new ZoomAttributes());
            }  else {
                Base.Platform.PlaySystemSound("sndError");
            }
            ZoomDGS(false, true);
        }

        public void CommandPrintCoords()
        {
            SetCursor();
            File_MCD.PrintCoords pc = new File_MCD.PrintCoords();
            // Prints and opens the output file only when the document opens for the current
            // drawing's path.
            if (pc.OpenDocument(Utility.GetCurrentPathFromDocMngFileName(this)))
            {
                pc.PrintSelected(true, this.App.PgmSet, LayerMng, MCDMng);
                pc.OpenPrintFile();
            }
        }

        /// <summary>
        /// All SendMessage and PostMessage overloads drop the message silently when PostMng is
        /// null. This overload sends null arguments under ControlID.
        /// </summary>
        public void SendMessage(int msgid)
        {
            if (PostMng != null)
            {
                PostMng.SendMessage(msgid, null, ControlID);
            }
        }

        public void SendMessage(int msgid, string args)
        {
            SendMessage(msgid, args, ControlID);
        }

        public void SendMessage(int msgid, string args, int parentid)
        {
            if (PostMng != null)
            {
                PostMng.SendMessage(msgid, args, parentid);
            }
        }

        public void PostMessage(int msgid)
        {
            if (PostMng != null)
            {
                PostMng.PostMessage(msgid, ControlID);
            }
        }

        /// <summary>
        /// A delayed message goes through PostMng.PostCommand with the control id first, an
        /// argument order unlike the string overloads.
        /// </summary>
        public void PostMessage(int msgid, int millisecondDelay)
        {
            if (PostMng != null)
            {
                PostMng.PostCommand(ControlID, msgid, millisecondDelay);
            }
        }

        public void PostOrSendCommandCommand(string cmd)
        {
        }
        /// <summary>
        /// Sends a named command as the arguments of message id 0 under this control's id. Null or
        /// empty names are ignored.
        /// </summary>
        public void SendCommandMessage(string cmd)
        {
			if (!(string.IsNullOrEmpty(cmd))) {
                SendMessage(0, cmd, ControlID); }
        }

        /// <summary>
        /// Goes straight to the owner rather than through PostMng. Only an empty or null command is
        /// skipped.
        /// </summary>
        public void SendCommandToParent(string cmd, string data)
        {
			if (!(string.IsNullOrEmpty(cmd))) {
                Owner.SendCommand(cmd, data);
            }
        }

        /// <summary>
        /// Queues at once with a 0 ms delay. The null and empty check applies here and in
        /// PostCommandDelay, but not in the bool and int overloads below.
        /// </summary>
        public void PostCommand(string cmd)
        {
			if ((!(string.IsNullOrEmpty(cmd))) & PostMng != null) {
                PostMng.PostCommand(cmd, ControlID, false, 0);
            }
        }

        /// <summary>
        /// Sets the delay flag with 0 ms, so how long the delay lasts is left to PostMng.
        /// </summary>
        public void PostCommandDelay(string cmd)
        {
			if ((!(string.IsNullOrEmpty(cmd))) & PostMng != null) {
                PostMng.PostCommand(cmd, ControlID, true, 0);
            }
        }

        public void PostCommand(string cmd, bool delay)
        {
            if (PostMng != null)
            {
                PostMng.PostCommand(cmd, ControlID, delay, 0);
            }
        }

        /// <summary>
        /// The delay flag comes from the milliseconds: 0 posts at once, and 100 posts delayed by
        /// 100 ms.
        /// </summary>
        public void PostCommand(string cmd, int millisecondDelay)
        {
            if (PostMng != null)
            {
                PostMng.PostCommand(cmd, ControlID, millisecondDelay != 0, millisecondDelay);
            }
        }

        public void PostCommandObject(object objectToPost)
        {
            PostCommandObject("", objectToPost, ControlID);
        }

        /// <summary>
        /// A RenameManager that has not been posted yet gets this control attached through SetDac
        /// before it is queued. An empty command defaults to "Rename.Object", which is always the
        /// case from the one-argument overload.
        /// </summary>
        public void PostCommandObject(string command, object objectToPost, int parentid)
        {
            if (PostMng != null)
            {
                // so you don't backtrace it to do it twice.
                if (objectToPost is RenameManager)
                {
                    RenameManager rm = (RenameManager)objectToPost;
                    if (!rm.Posted)
                    {
                        rm.SetDac(this, true);
                    }
                }
                PostMng.PostCommandObject(!(string.IsNullOrEmpty(command)) ? command : "Rename.Object", objectToPost, parentid);
            }
        }

        public void PostCommandReDrawAllDelay()
        {
            PostCommandReDrawAll(false, true, 20);
        }

        public void PostCommandReDrawAll(int delay)
        {
            PostCommandReDrawAll(false, true, delay);
        }

        public void PostCommandReDrawAllConsoleDelay()
        {
            PostCommandReDrawAllConsole(250);
        }
        /// <summary>
        /// Marks the paint manager for a new menu paint step and a console build before posting
        /// "Redraw.All.Console", so the delayed redraw finds both flags set.
        /// </summary>
        public void PostCommandReDrawAllConsole(int delay)
        {
            DcmMng.PaintMng.SetPaintStep(PaintManager.PaintStep.PaintNewMenu);
            DcmMng.PaintMng.SetConsoleBuildRequested();
            this.PostCommand("Redraw.All.Console", delay);
        }
        public void PostCommandReDrawAll(bool RebuildText, bool delay)
        {
            PostCommandReDrawAll(RebuildText, delay, 100);
        }

		public void PostCommandReDrawAllMouseMove()
        {
            PostCommandReDrawAllMouseMove(100);
        }
        /// <summary>
        /// Posts "Menu.600.428" at half the delay and the mouse-move redraw at the full delay, then
        /// runs ProcessLongPress at once. With sleep 100 these are 50 ms and 100 ms, and with sleep
        /// 1 the first post gets 0 and is not delayed.
        /// </summary>
        public void PostCommandReDrawAllMouseMove(int sleep)
        {
            this.PostCommand("Menu.600.428", sleep / 2);
            this.PostCommand("Redraw.All.Mouse.Move", sleep);
            ProcessLongPress();
        }
        /// <summary>
        /// RebuildText goes to the paint manager's view refresh flag. A delayed post uses
        /// delayTime, where 0 means no delay. Both paths refresh the view and then block the
        /// calling thread for 20 ms.
        /// </summary>
        public void PostCommandReDrawAll(bool RebuildText, bool delay, int delayTime)
        {
            DcmMng.SetPaintMngAllowViewRefresh(RebuildText);
            if (delay)
            {
                PostCommand("Redraw.All", delayTime);
            }
            else
            {
                this.PostCommand("Redraw.All", delay);
            }
            ViewRefresh();
            System.Threading.Thread.Sleep(20);
        }

        public void PostCommandRebuild()
        {
            PostCommandRebuild(false);
        }

        /// <summary>
        /// The settings save is posted with the delay flag after the rebuild command, so it is
        /// queued behind it.
        /// </summary>
        public void PostCommandRebuildAndSave()
        {
            PostCommandRebuild(false);
            PostCommand("Save.Settings", true);
        }

        public void PostCommandRebuildDelay()
        {
            PostCommandRebuildDelay(10);
        }

        /// <summary>
        /// The console build is held until the rebuild completes, then the rebuild is posted.
        /// </summary>
        public void PostCommandRebuildDelayWithConsole()
        {
            DcmMng.PaintMng.SetConsoleBuildRequestedDelayUntilAfterRebuild(); ;
            PostCommandRebuildDelay();
        }

        public void PostCommandRebuildDelay(int delay)
        {
            PostCommandRebuild(false);
        }

        public void CommandRefreshTool()
        {
            ToolMng.RefreshNow = true;
        }
        /// <summary>
        /// noConsole selects the "RebuildAllNoConsole" command over "RebuildAll".
        /// </summary>
        public void PostCommandRebuild(bool noConsole)
        {
            this.PostCommand(noConsole ? "RebuildAllNoConsole" : "RebuildAll");
        }
        /// <summary>
        /// Runs a rebuild now with redraw on and selections not kept. "none" does not contain
        /// "DGS", so console-layer selection keys are not saved.
        /// </summary>
        public void CommandRebuildNow()
        {
            CommandRebuild("none", true, false, false, false);
        }
        public void CommandRebuild(string cmd)
        {
            CommandRebuild(cmd, true, false, false, false);
        }

        /// <summary>
        /// Runs the rebuild with "DGS" as the command. Exceptions are passed to ThrowException. The
        /// end-of-rebuild signal and the mouse refresh happen only when RebuildWorker reports that
        /// it took the lock, so a throw or a rebuild that did not run skips them.
        /// </summary>
        public void CommandRebuildBackWorker(string cmd, bool redraw, bool keepSelections, bool inLine)
        {
            bool rebuildDone = false;
            try
            {
                logl(" RB Worker STA: " + AppManager.BuildCount.ToString("000") + " " + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString());
                rebuildDone = CommandRebuild("DGS", redraw, keepSelections, false, inLine);
            }
            catch (Exception ex)
            {
                ThrowException(ex, true);
            }
            finally
            {
                if (rebuildDone)
                {
                    DcmMng.PaintMng.SetEndOfRebuildThread();
                    MouseRefreshRequired = true;
                }
            }
        }
        /// <summary>
        /// A command containing "DGS" saves the console layer's selection keys into the tool's
        /// selection manager before the layers are cleared. Selections are kept if either the
        /// caller or the paint manager asks.
        /// </summary>
        public bool CommandRebuild(string cmd, bool redraw, bool keepSelections, bool auditIds, bool Inline)
        {
            bool result = false;
            try
            {
                DcmMng.PaintMng.MouseRefreshAfterRebuild = true;
                SaveLargeJobCursor(false);
                ReDrawActive = true;
                if (cmd.Contains("DGS"))
                {
                    MCDMng.SetSelectionKeys(File_MCD.MC_Constants.ConsoleLayerName, ToolMng.SelectMng);
                }
                result = RebuildWorker(redraw, keepSelections || DcmMng.PaintMng.KeepSelections, auditIds, Inline);
                // The console is started only when ViewInvokeRequired returns false. After the
                // rebuild, objects named by the guide postback ids are selected.
                if (!ViewInvokeRequired()) {
                    StartConsole();
                }
                LayerMng.SelectObjectsOrLayers(GuideMng.GetClearPostBackIds());
            }
	        catch (Exception exception)
            {
                JobLogMng.WriteLine(true, "ReBuild Failed: " + exception.Message);
                ProgramException.UnhandledException(exception, true);
            }
            finally
            {
                CommandRefreshTool();
                ReDrawActive = false;
                if (!DcmMng.IsPaintMngReBuildBitmapsInProgress())
                {
                    DcmMng.SetPaintMngDrawAll();
                }
                ViewRefresh();
            }
            return result; ;
        }

        /// <summary>
        /// Does the work only after entering AppManager's build spinlock, and returns whether it
        /// was taken. lockedDrawing is read first so that the drawing lock is taken, and later
        /// released, only when it was not already held.
        /// </summary>
        public bool RebuildWorker(bool redraw, bool keepSelections, bool auditIds, bool inLine)
        {
            bool allowRefresh = false;
            Boolean lockTaken = false;


            MouseRefreshRequired = false;
            bool lockedDrawing = AppManager.IsDrawingLocked();
            try
            {
                AppManager.BuildSpinlock.Enter(ref lockTaken);
                if (lockTaken)
                {
                DcmMng.PaintMng.RebuildAllRequested = false;
                if (!lockedDrawing)
                {
                    DrawingLock();
                }
                AppManager.LockBuild(true);
                SetDirtyFromLayers();

                // Selected ids are kept only when both redraw and keepSelections are set. Locked
                // layer ids are always kept, because ClearAll discards layer state.
                SortedList<long, bool> selectionIds = null;
                SortedList<long, bool> lockLayers = null;
                GuideMng.ClearPostbackGuideEntities(!DcmMng.IsDGS);
                if (redraw && keepSelections)
                {
                    selectionIds = LayerMng.GetAllSelectedEntityIds();
                }
                lockLayers = LayerMng.GetAllLockedLayerIds();
                if (ShowMsgMng.IsMessageShown)
                {
                    ShowMsgMng.ClearMessage(this);
                }
                // StopDrawing is set before the layers are cleared and is reset after the finally
                // block, even when the lock was not taken.
                DcmMng.StopDrawing = true;
                LayerMng.ClearAll(allowRefresh);
                CurrentLayerString = MCDMng.GetCurrentLayer();
                // Rebuilding the display entities returns the new high point, which is stored back
                // into the Mcd. The next point number is set from it afterwards.
                MCDMng.GetMcd().highpoint = ReBuildDisplayEntities(MCDMng.GetMcd().highpoint, DocMng.FileName, false, auditIds, allowRefresh);
                MCDMng.SetNextPointNo();
                // The current layer name is read from MCDMng before the rebuild and set again on
                // the rebuilt layers.
                TheLayers.SetCurrentLayer(CurrentLayerString);
                CommandRebuildSurfaceDisplayEntities();
                if (keepSelections && selectionIds != null)
                {
                    // The status message key is reset before the kept ids are selected again.
                    lastStatusMessageKey = "";
                    LayerMng.SelectObjects(selectionIds);
                }

                if (lockLayers.Count > 0)
                {
                    LayerMng.LockLayers(lockLayers,true);
                }
                }
            }
            catch (Exception ex)
            {
                this.App.UnhandledException(ex, "RebuildWorker");
                logl(" RebuildWorker ERROR: " + ex.ToString() + ex.StackTrace.ToString());
            }
	        finally
            {
                // Release happens only when the spinlock was taken: build lock, then the drawing
                // lock if this method acquired it, then the spinlock last, so a waiting rebuild
                // cannot take the locks before they are released here.
                if (lockTaken)
                {
                    AppManager.LockBuild(false);
                    if (!lockedDrawing)
                    {
                        DrawingUnLock();
                    }
                    AppManager.BuildSpinlock.Exit(false);
                }
            }

            // Unless running inline, "After.RebuildAll" is posted 10 ms later. Mouse refresh and
            // the cleared delay flag happen only after a rebuild that took the lock.
            if (lockTaken)
            {
                if (!inLine) { 
                    this.PostCommand("After.RebuildAll", 10);
                } 
                MouseRefreshRequired = true;
                DcmMng.PaintMng.DelayedUntilAfterRebuild = false;
            }
            DcmMng.StopDrawing = false;
            return lockTaken;
        }

        /// <summary>
        /// Rebuilds the contour and triangle display from the current view flags, with null for
        /// both other arguments.
        /// </summary>
        public void CommandRebuildSurfaceDisplayEntities()
        {
            ReBuildContourDisplayEntities(null, null, 
                this.App.PgmSet.GetViewSettings.DrawContours, 
                this.App.PgmSet.GetViewSettings.DrawTriangles);
        }

        public void CreateAndLoadConsoleMenu(string currentMenu)
        {
            // The console context menu is built only when DgsMng exists and no mouse pan is
            // running.
            if (DgsMng != null && ! DcmMng.PanningByMouse) {
                DgsMng.BuildContextMenu(this, currentMenu, false);
            }
        }

        public void CreateAndLoadConsoleMenuFromArray(KeyboardLayout layout)
        {
            // Creates the console menu entity from the layout on a grid sized to the console, then
            // selects it unless the layout says to skip selections.
            Entity en = LayerMng.CreateAndLoadConsoleMenuFromArray(layout, DgsMng.GetDGSGrid(DcmMng.ConsoleSize));
            SelectConsoleMenuItem(layout.SkipSelections, en);
        }
    }
}
