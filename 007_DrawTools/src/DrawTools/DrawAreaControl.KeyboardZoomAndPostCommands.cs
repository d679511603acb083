/*
 * Handles keyboard, double-click and zoom input for the drawing area, runs undo and redo, and
 * queues or sends the command strings that drive redraws and rebuilds. Key and zoom handlers turn
 * input into command strings such as "Edit.Undo" or "Redraw.All". These go out synchronously
 * through SendCommandMessage or are queued through the PostCommand family, which wrap PostMng and
 * tag each message with ControlID. Zoom commands change the extents on DcmMng and
 * MCDMng.JobExtents, then call ScaleDrawArea and redraw. RebuildWorker rebuilds every display
 * entity from the MCD data inside AppManager.BuildSpinlock and the drawing lock, keeping the
 * selection and locked layers across the clear.
 */
using System;
using CommonSettings;
using JaltaRa;
using File_MCD;
using System.Collections.Generic;
using System.Collections;
using Base;
using System.Threading;
using ControlBase;
using ControlBase.CaldeLin;
using Base.Drawing;
using Base.Images;
using Base.Controls;
using CommonSettings.Files;
using DrawTools.App;

namespace DrawTools
{
    /// <summary>
    /// Summary description for DrawControl.
    /// </summary>
    public partial class DrawAreaControl : IDisposable
    {
        #region keyboard and key maps
        /// <summary>
        /// Returns at once in DGS mode. Otherwise only a left-button double-click acts: it raises
        /// the snap manager's MouseDouble flag and then forwards the event to the active tool.
        /// </summary>
        public virtual void DrawArea_OnMouseDoubleClick(object sender, Base.Drawing.MouseEventArgs e)
        {
            if (IsDgs)
            {
                return; //allow double click, dgs has its own handler
            }

            try
            {
                if (e.Button == Base.Drawing.MouseButtons.Left)
                {
                    // The flag is set before the tool handler runs, so the tool can already read
                    // it while it handles the double-click.
                    DcmMng.SnapMng.MouseDouble = true;
                    ToolGetActive().OnMouseDoubleClick(this, e);
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and handed to ProgramException, so it does not propagate
                // back into the mouse event dispatch.
                JobLogMng.WriteLine(true, "Function Error: " + ex.Message);
                ProgramException.UnhandledException(ex, true);
            }
        }

        /// <summary>
        /// Does nothing when there is no console button manager.
        /// </summary>
        public void SetConsoleButtonRedrawAllowed(bool allowRedrawOnClick)
        {
            if (CbmMng != null)
                CbmMng.SetConsoleButtonRedrawAllowed(allowRedrawOnClick);
        }

        public bool IsCurrentToolToBeStopped()
        {
            return false;
        }

        public string StartToolAfterMouseDown(bool fromToolStart)
        {
            return null;
        }

        public ConsoleButtonBar GetConsoleButtonBar()
        {
            return null;
        }
        public ConsoleButtonBar GetConsoleButtonBar(bool getSelections)
        {
            return null;
        }

        /// <summary>
        /// The first hidden button is looked up before CbmMng makes the bar's first button the
        /// opener, and the new image name is read from the first button after that call. The hidden
        /// button's image name and its ".11" variant are then aliased to the new name. For example,
        /// hidden "a" and new first "b" give "a"→"b" and "a.11"→"b.11". The size 10 and 11 bitmaps
        /// for the new name are copied from the "dgs" image set into the default set.
        /// </summary>
        public void RotateConsoleButtonBar(ConsoleButtonBar item)
        {
            ConsoleButton button = item.GetFirstButtonVisibleFalse();
            CbmMng.SetFirstButtonAsOpenerAfterRotateOfBar(item);

            string newMenuButtonImageFileName = item.GetFirstButton().GetFormattedFileName();

            App.Images.Items().SetImageAlias(button.GetFormattedFileName(), newMenuButtonImageFileName);
            App.Images.Items().SetImageAlias(button.GetFormattedFileName() + ".11", newMenuButtonImageFileName + ".11");

            BitmapObject otherBitmap = App.Images.Items("dgs").GetImageObject(newMenuButtonImageFileName, 10);
            BitmapObject otherBitmap11 = App.Images.Items("dgs").GetImageObject(newMenuButtonImageFileName, 11);
            App.Images.Items().SetImage(otherBitmap, newMenuButtonImageFileName, false);
            App.Images.Items().SetImage(otherBitmap11, newMenuButtonImageFileName + ".11", false);
        }

        /// <summary>
        /// Returns null when there is no console button manager; otherwise it returns that
        /// manager's translation of the numeric command.
        /// </summary>
        public string TranslateCommand(int command)
        {
            if (CbmMng == null)
                return null;

            return CbmMng.TranslateCommand(command);
        }

        /// <summary>
        /// Does nothing without a DGS manager. In the cut/draw/trace state it unlocks the console
        /// layer, asks the paint manager to hold the console build until the rebuild is done, and
        /// posts a rebuild. In any other state it force-restarts the current menu command.
        /// </summary>
        public void ProcessLongPress()
        {
            if (DgsMng != null)
            {
                if (DgsMng.IsCutDrawTrace())
                {
                    LayerMng.LockLayer(MC_Constants.ConsoleLayerName, false);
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
        /// Acts only when force is true; otherwise it returns false with no side effects. DgsMng
        /// must be non-null on the forced path.
        /// </summary>
        public bool CommandReStart(bool force)
        {
            if (force)
            {
                DcmMng.PaintMng.IsLoadingPause = false;
                DgsMng.MenuMng.ClearAll();
                // The cached image stored under the menu command's name is dropped, so the command
                // posted below can load it again.
                App.Images.Items().ClearImage(DgsMng.GetMenuCommand());

                // The menu command is queued 100 ms later rather than run inline, and the restart
                // counter is cleared once the restart is scheduled.
                PostCommand(DgsMng.GetMenuCommand(), 100);
                ReStartCount = 0;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Turns keys into calls to CommandKeyboardPanDGS with x, y and z amounts. The modifier
        /// test uses equality, so combined modifiers such as Control+Shift fall to the last branch.
        /// Control+arrow pans by 2 and passes true as the fourth argument. Shift multiplies the
        /// step by 10, and Page Up/Down move the third axis. Home, End and unknown keys do nothing.
        /// </summary>
        private void DrawArea_OnKeyPress_DGS_Touch_Keyboard(Keys ModifierKeys, Keys KeyCode)
        {
            int step = 2;

            if (ModifierKeys == Keys.Control)
            {
                switch (KeyCode)
                {
                    case Keys.Right: CommandKeyboardPanDGS(+step, 0, 0, true); break;
                    case Keys.Left: CommandKeyboardPanDGS(-step, 0, 0, true); break;
                    case Keys.Up: CommandKeyboardPanDGS(0, step, 0, true); break;
                    case Keys.Down: CommandKeyboardPanDGS(0, -step, 0, true); break;
                    default:
                    break;
                }
            }
            else if (ModifierKeys == Keys.Shift)
            {
                // Multiplier for the Shift branch: Shift+Right pans by 2 × 10 = 20 and Shift+Page
                // Up by +20 on the third axis.
                int offset = 10;

                switch (KeyCode)
                {
                    case Keys.Right: CommandKeyboardPanDGS(+step * offset, 0, 0); break;
                    case Keys.Left: CommandKeyboardPanDGS(-step * offset, 0, 0); break;
                    case Keys.Up: CommandKeyboardPanDGS(0, +step * offset, 0); break;
                    case Keys.Down: CommandKeyboardPanDGS(0, -step * offset, 0); break;
                    case Keys.Prior: CommandKeyboardPanDGS(0, 0, +step * offset); break;
                    case Keys.Next: CommandKeyboardPanDGS(0, 0, -step * offset); break;
                    case Keys.Home: break;
                    case Keys.End: break;
                    default:
                        break;
                }
            }
            else
            {
                // Panning without a modifier first clears the pan loop flag.
                DGSPanLoop = false;
                // The step is fixed before the switch runs. Pressing U, L or V therefore changes
                // the step only for later keys: with traceShiftKey set, the next arrow moves by 10
                // instead of 2.
                if (traceShiftKey)
                    step = step * 5;

                switch (KeyCode)
                {
                    // U toggles the larger step, L turns it on and V turns it off. None of these
                    // keys pans.
                    case Keys.U: traceShiftKey=!traceShiftKey; break;
                    case Keys.L: traceShiftKey = true; break;
                    case Keys.V: traceShiftKey = false; break;

                    // Arrow keys and W/A/D/X do the same thing. X, not S, pans down.
                    case Keys.Right:
                    case Keys.D: 
                        CommandKeyboardPanDGS(+step, 0, 0); break;
                    case Keys.Left: 
                    case Keys.A: 
                        CommandKeyboardPanDGS(-step, 0, 0); break;
                    case Keys.Up: 
                    case Keys.W: 
                        CommandKeyboardPanDGS(0, +step, 0); break;
                    case Keys.Down: 
                    case Keys.X: 
                        CommandKeyboardPanDGS(0, -step, 0); break;
                    case Keys.Prior: 
                        CommandKeyboardPanDGS(0, 0, +step); break;
                    case Keys.Next: 
                        CommandKeyboardPanDGS(0, 0, -step); break;
                    case Keys.Home: break;
                    case Keys.End: break;
                    default:
                    break;
                }
            }
        }

        /// <summary>
        /// Key-up is where panning and most Control shortcuts run. With App.IsKeyboardArrowShift
        /// set, every key-up goes through the pan handler first, and then the Control shortcuts are
        /// still checked. Most shortcuts send a command string synchronously. Ctrl+A and Ctrl+S act
        /// directly.
        /// </summary>
        public void DrawArea_OnKeyUp(object sender, Keys ModifierKeys, Keys KeyCode)
        {
            if (App.IsKeyboardArrowShift)
                DrawArea_OnKeyPress_DGS_Touch_Keyboard(ModifierKeys, KeyCode);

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
                    // Paste needs the pointer tool to be active. With another tool active the key
                    // is ignored silently. With the pointer tool but no clipboard data, it plays
                    // the error sound.
                    if (ToolMng.IsPointerActive)
                    {
                        if (ClipMng.IsClipDataAvailable)
                        {
                            SendCommandMessage("Edit.Paste");
                        }
                        else
                        {
                            Platform.PlaySystemSound("sndError");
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
                    // Select-all is done in place: select every entity, redraw, then report the
                    // new selection count in the status bar.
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
        /// Builds a "Menu.800.Key." command and posts it. Enter posts "Enter", and both Backspace
        /// and Escape post "Escape". Other keys use the Keys name with "_" in front when shift is
        /// set. For example, shift+A gives "Menu.800.Key._A" and an unshifted F1 gives
        /// "Menu.800.Key.F1".
        /// </summary>
        private void PostKeyboardKey(Keys KeyCode, bool shift)
        {
            string menu = "Menu.800.Key.";

            if (KeyCode == Keys.Enter)
                PostCommand(menu + "Enter");
            else if (KeyCode == Keys.Back)
                PostCommand(menu + "Escape");
            else if (KeyCode == Keys.Escape)
                PostCommand(menu + "Escape");
            else
                PostCommand(menu + (shift ? "_" : "") + KeyCode.ToString());
        }

        /// <summary>
        /// Copy and cut run on key-down, and only with the Control modifier alone. Any other
        /// modifier state goes to the function-key switch, so Shift+Escape still cancels.
        /// </summary>
        public void DrawArea_OnKeyDown(object sender, Keys ModifierKeys, Keys KeyCode)
        {
            if (ModifierKeys == Keys.Control)
            {
                if (KeyCode == Keys.C)
                {
                    // Copy and cut both need the pointer tool and an existing selection. With no
                    // selection they play the error sound, and with another tool they do nothing.
                    if (ToolMng.IsPointerActive)
                    {
                        if (LayerMng.IsSelected())
                        {
                            SendCommandMessage("Edit.Copy");
                        }
                        else
                        {
                            Platform.PlaySystemSound("sndError");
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
                        }
                        else
                        {
                            Platform.PlaySystemSound("sndError");
                        }
                    }
                }
            }
            else
            {
                switch (KeyCode)
                {
                    case Keys.Escape:
                    {
                        // While the point entry toolbar has focus, Escape is left alone here.
                        if (PointEntryToolBarHasFocus)
                        {
                            break;
                        }

                        // Escape first cancels any background worker through the owner. It then
                        // clears the selection if the pointer tool is active, or cancels the
                        // current tool otherwise, and in both cases it posts a rebuild.
                        Owner.SendCommand("CancelBackgroundWorker");

                        if (ToolMng.IsPointerActive)
                        {
                            UnSelectAll(true);
                        }
                        else
                        {
                            ToolCancel();
                        }
                        PostCommandRebuild();

                        break;
                    }
                    // Arrow keys are consumed with no action on key-down; panning by keyboard
                    // happens in DrawArea_OnKeyUp.
                    case Keys.Left:
                    case Keys.Up:
                    case Keys.Right:
                    case Keys.Down:
                    {
                        break;
                    }

                    case Keys.F1:
                    {
                        // Help opens the point entry topic while the point toolbar is shown, and
                        // the general contents otherwise.
                        if (ShowPointToolStrip)
                        {
                            Platform.ShowHelp(Owner, App.PgmSet.HelpFile, "022PointEntry.htm");
                        }
                        else
                        {
                            CommandHelpContents();
                        }
                        break;
                    }
                    case Keys.F5:
                    {
                        // F5 stops any zoom in progress, queues a rebuild and a delayed
                        // "Redraw.All", and also refreshes the view immediately so the screen
                        // updates before the queued work runs.
                        DcmMng.ZoomStop();
                        PostCommandRebuild();
                        PostCommand("Redraw.All", true);
                        ViewRefresh();
                        break;
                    }
                    case Keys.F7:
                    {
                        // F7 zooms in and F8 zooms out by one wheel step, with delta 1 in
                        // CommandZoom(bool, int).
                        CommandZoom(true, 1);
                        break;
                    }
                    case Keys.F8:
                    {
                        CommandZoom(false, 1);
                        break;
                    }
                    case Keys.F9:
                    {
                        CommandZoomBox();
                        break;
                    }
                    case Keys.F11:
                    {
                        SendCommandMessage("View.FullScreen");
                        PostCommandRebuild();
                        break;
                    }
                    // These function keys are listed so they end up in a case with no action.
                    case Keys.F2:
                    case Keys.F3:
                    case Keys.F4:
                    case Keys.F6:
                    case Keys.F10:
                    {
                        break;
                    }
                    case Keys.Delete:
                    {
                        // Delete goes straight to the selection delete command, whatever tool is
                        // active.
                        CommandDeleteSelection();
                        break;
                    }
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Only space and '(' are handled; every other character is ignored.
        /// </summary>
        public void DrawArea_OnKeyPress(object sender, Keys ModifierKeys, char KeyChar)
        {
            if (KeyChar == ' ')
            {
                SendCommandMessage("Focus.Last.Tool");
                return;
            }
            else if (KeyChar == '(')
            {
                SendCommandMessage("Redraw.All");
                return;
            }
        }
        #endregion

        /// <summary>
        /// Succeeds only when the selection holds the given entity type and contains only one type.
        /// It then adds the postback data of the entity returned by GetSelectedEntity and returns
        /// true. Otherwise it returns false and PostBackMng is left unchanged.
        /// </summary>
        public bool SetPostBackSelection(Type entityType)
        {
            if (LayerMng.IsEntitySelected(entityType) && LayerMng.IsSingleTypeSelection())
            {
                Entity selObj = LayerMng.GetSelectedEntity();
                PostBackMng.Add(selObj.GetPostBackData(), true);
                return true;
            }
            return false;
        }

        public void ResetGuideEntities()
        {
            GuideMng.ResetGuideEntities(DcmMng);
        }

         /// <summary>
         /// Turns DGS annotation off before undoing. If anything can be undone, it reads the name
         /// of the command about to be undone and then undoes it. With nothing to undo it plays the
         /// error sound and shows a balloon. Otherwise it cancels the active tool. The rebuild and
         /// console redraw are posted only when a command was undone.
         /// </summary>
         public void CommandUndo()
        {
             if (DcmMng.IsDGSAnnotationInUse)
             {
                 //the conditional drawing flags and statuses would need a lot of code change so 
                 //rather than simply reset flag I post a button press to switch off annotations.
                 CommandChangeAnnotation("Draw.Annotate.DGS", false);
             }
            // The tool name is read before the undo so the same tool can be posted again
            // afterwards.
            string currentTool = ToolGetActive().GetToolName();
            string undoableCommand = "";
            bool hadCommand = false;
            bool recoverLostImages = false;
            if (UndoRedoManager.CanUndo)
            {
                RefreshDrawAreaAfterSetState();
                // Only the first name the enumeration yields is used; the break stops after one
                // item. A "Transform" entry flags that the whole image cache is cleared
                // afterwards.
                foreach (string undoCommand in UndoRedoManager.UndoCommands)
                {
                    undoableCommand = undoCommand;
                    hadCommand = true;
                    recoverLostImages = undoCommand == "Transform";
                    break;
                }
                UndoRedoManager.Undo();
            }

            if (string.IsNullOrEmpty(undoableCommand))
            {
                undoableCommand = (DcmMng.IsDGS ? "DGS" : "mc") + ".Undo.Nothing.Todo";
                Platform.PlaySystemSound("sndError");
                 ShowBalloon(undoableCommand);
            }
            else
            {
                ToolGetActive().ToolCancel(this, "Undo");
            }
            StatusMessage("mc.UndoRedo.Undo.Message.Text", undoableCommand);
            // In DGS, when the active tool's name contains "Line", the tool is posted again 100 ms
            // later after a real undo.
            if (hadCommand && IsDgs && currentTool.Contains("Line"))
            {
                //for image editing - color lock state image
                PostCommand(currentTool,100);
            }
            if (recoverLostImages)
            {
                 App.Images.Items().Clear(true);
            }
            if (hadCommand)
            {
                PostCommandRebuildDelay();
                PostCommandReDrawAllConsoleDelay();
            }
         }

        /// <summary>
        /// Works like CommandUndo, with these differences. The tool name is read before annotation
        /// is switched off. No error sound plays when there is nothing to redo. The active tool is
        /// always cancelled. The rebuild and console redraw are posted whether or not a command was
        /// redone.
        /// </summary>
        public void CommandRedo()
        {
            string currentTool = ToolGetActive().GetToolName();
            if (DcmMng.IsDGSAnnotationInUse)
            {
                //the conditional drawing flags and statuses would need a lot of code change so 
                //rather than simply reset flag I post a button press to switch off annotations.
                CommandChangeAnnotation("Draw.Annotate.DGS", false);
            }
            string undoableCommand = "";
            bool hadCommand = false;
            bool recoverLostImages = false;

            if (UndoRedoManager.CanRedo)
            {
                RefreshDrawAreaAfterSetState();

                // Reads just the first pending redo name, which also sets the flags for re-posting
                // the tool and clearing the images.
                foreach (string undoCommand in UndoRedoManager.RedoCommands)
                {
                    undoableCommand = undoCommand;
                    hadCommand = true;
                    recoverLostImages = undoCommand == "Transform";
                    break;
                }
                UndoRedoManager.Redo();
            }

            if (string.IsNullOrEmpty(undoableCommand))
            {
                undoableCommand = (DcmMng.IsDGS ? "DGS" : "mc") + ".Redo.Nothing.Todo";
                ShowBalloon(undoableCommand);
            }
            StatusMessage("mc.UndoRedo.Redo.Message.Text", undoableCommand);
            ToolGetActive().ToolCancel(this, "Redo");
            if (hadCommand && IsDgs && currentTool.Contains("Line"))
            {
                //for image editing - color lock state image
                PostCommand(currentTool, 100);
            }
            if (recoverLostImages)
            {
                App.Images.Items().Clear(true);
            }
            PostCommandRebuildDelay();
            PostCommandReDrawAllConsoleDelay();
        }
        public void CommandViewSettings()
        {
            // Starts the view settings dialog as a modal tool.
            ToolStartModalToolWithForm("ViewSettings", 82);
        }
        public void CommandPopUpMenu(string cmd)
        {
        }
        public void CommandZoomBox()
        {
            // Zoom box starts a pointer tool registered under the name "CommandZoomBox".
            ToolExStart(new ToolPointer(App, "CommandZoomBox", 63)); 
        }

        /// <summary>
        /// Previous extents are saved only outside DGS and only when saveExtents is true. The loop
        /// rescales, then tries the zoom at the current percentage. While the zoom reports false,
        /// it moves the percentage index with SetZoomPercentageIndex(false) and tries again, for at
        /// most eleven passes (count 0 to 10).
        /// </summary>
        public void CommandZoomToCurrentPercentage(bool saveExtents)
        {
            if (!DcmMng.IsDGS &  saveExtents)
                DcmMng.SavePreviousExtents(MCDMng.JobExtents);
            int count = 0;
            do
            {
                ScaleDrawArea(new ZoomAttributes());
                if (CommandZoom(App.PgmSet.GetZoomPercentage(), false))
                    break;
                App.PgmSet.SetZoomPercentageIndex(false);
                count++;
            } while (count <= 10);
        }
        /// <summary>
        /// An active zoom rectangle tool is cancelled first. With saveNow the current extents are
        /// pushed so zoom-previous can return to them. The percentage is then applied to the job
        /// extents before the draw area is rescaled and redrawn.
        /// </summary>
        public bool CommandZoom(float percent, bool saveNow)
        {
            if (ToolMng.IsZoomRectangleActive)
            {
                ToolMng.ToolCancel(this);
            }

            if (saveNow)
            {
                DcmMng.SavePreviousExtents(MCDMng.JobExtents);
            }

            // set zoom percent and get new virtual extents
            DcmMng.SetZoomPercent(MCDMng.JobExtents, percent);

            ZoomAttributes zoomAmount = new ZoomAttributes();
            zoomAmount.SavePreviousNow = saveNow;

            ScaleDrawArea(zoomAmount);
            ReDrawAll();
            return true;
        }
        /// <summary>
        /// Pinch or wheel zoom in DGS. A negative delta zooms out, and its size is halved first.
        /// The method returns early without a DGS manager, when DGS allows no further zoom in that
        /// direction, or while drawing or building is locked. It also returns when the remaining
        /// delta is -1, 0 or 1.
        /// </summary>
        public void CommandZoomAndroid(int delta)
        {
            if (ToolMng.IsZoomRectangleActive)
            {
                ToolMng.ToolCancel(this);
            }

            bool isZoomOut = (delta < 0);
            // Integer division truncates toward zero: -3 becomes -1 and is dropped by the check
            // below, while -4 becomes -2 and goes on.
            if (isZoomOut)
                delta /= 2;
            if (DgsMng == null || !DgsMng.IsFurtherZoomAllowed(DcmMng, isZoomOut) || AppManager.IsDrawingOrBuildLocked())
                return;
            if (delta == 0 || delta == -1 || delta == 1)
                return;
            // Step = ZoomWheelStep × |delta| / 100000. For example, a setting of 120 with delta
            // 240 gives 120 × 240 / 100000 = 0.288.
            float step = (App.PgmSet.GetViewSettings.ZoomWheelStep * Math.Abs(delta) / 100000f);

            ZoomPanClearDGS();
            // The screen offset of five world units east is used only as a zero test: zooming in
            // is skipped when it rounds to zero.
            double Xshift = DcmMng.WorldToScreenEast(5);
            DcmMng.Dump();
            // Zooming out always proceeds. Zooming in needs the absolute scale above 0.005. The
            // sign passed to ZoomAttributes is positive for zoom-out here, with the
            // LastTouchPointWheel scale type.
            if (isZoomOut || Math.Abs(DcmMng.GetScale()) > .005)
            {
                if (isZoomOut || !SurveyMaths.iszero(Xshift))
                {
                    DcmMng.ZoomStart();
                    ScaleDrawArea(new ZoomAttributes(ZoomScaleType.LastTouchPointWheel, isZoomOut ? step : -step));
                }
                // After scaling, the mouse pan is ended, the DGS zoom percentage is recorded, and
                // the view is refreshed with a mouse refresh requested.
                CommandMousePan(false, false);
                SetDGSZoomPercent();
                ViewRefresh();
                MouseRefreshRequired = true;
                DcmMng.Dump();
            }
       }
        /// <summary>
        /// Step = ZoomWheelStep × delta / 1000, so a setting of 120 with delta 1 from F7/F8 gives
        /// 0.12. Zooming in needs the absolute scale above 0.005, and zooming out always proceeds.
        /// Here the step is positive for zoom-in, with the LastTouchPoint scale type. Any mouse pan
        /// is ended before a redraw is posted 20 ms later.
        /// </summary>
        public void CommandZoom(bool zoomin, int delta)
        {
            if (ToolMng.IsZoomRectangleActive)
            {
                ToolMng.ToolCancel(this);
            }

            float step = (float)(App.PgmSet.GetViewSettings.ZoomWheelStep * delta / 1000.0F);
            double panshiftInWorldCoords = 1.0;

            if (!zoomin || Math.Abs(DcmMng.GetScale()) > .005)
            {
                if (zoomin || !SurveyMaths.iszero(panshiftInWorldCoords))
                {
                    ScaleDrawArea(new ZoomAttributes(ZoomScaleType.LastTouchPoint, zoomin ? step : -step));
                }
                if (DcmMng.PanningByMouse)
                {
                    CommandMousePan(false, false);
                    DcmMng.PanEnd(true, false);
                }
                PostCommandReDrawAllDelay();
            }
        }
        
        private void SetDGSZoomPercent()
        {
            // Acts only in the cut/draw/trace state. The current zoom is snapped to the nearest
            // settings percentage, and that percentage is stored as the recent zoom level that
            // CommandZoomExtentsDGS reads back.
            if (DgsMng.IsCutDrawTrace())
            {
                //to recall the same zoom level from before mode shift
                float percent = App.PgmSet.SetZoomPercentageIndex(GetZoomPercent());
                DgsMng.SetRecentZoomLevel(percent);
                ToggleEvent("Cutter");  //to make sure xhair colour is right
            }
        }

        /// <summary>
        /// Clears DGS zoom state: it selects the "ZoomClear" console buttons, ends the mouse pan
        /// and resets the DGS focus point. DgsMng must be non-null; CommandZoomAndroid checks this
        /// before calling.
        /// </summary>
        private void ZoomPanClearDGS()
        {
            DgsMng.SelectConsoleButtons(this,"ZoomClear");
            CommandMousePan(false, false);
            DcmMng.SetDGSFocusPoint(true, false);
        }

        public void CommandZoomExtents()
        {
            CommandZoomExtents(true, "View.All");
        }
        public void CommandZoomExtentsDGS()
        {
            // The recent zoom level is truncated to an int. When it is 0, the extents use the DGS
            // extents percentage. Otherwise they use 100 percent, and a level from 6 to 9999 is
            // then zoomed to again without saving. For example, a level of 250 gives extents at
            // 100 and then CommandZoom(250, false). Text is excluded and images are included.
            int lastzoom = (int)(DgsMng.GetRecentZoomLevel());

            CommandZoomExtents(false, "View.All", lastzoom == 0 ? DgsMng.GetZoomExtentsPercentage() : 100, true);
            //set last zoom level
            if (lastzoom > 5 && lastzoom < 10000)
                CommandZoom(lastzoom, false);
        }
        public void CommandZoomExtents(bool includeTextAndImages)
        {
            CommandZoomExtents(includeTextAndImages, "View.All");
        }
        public void CommandZoomExtents(string cmd)
        {
            CommandZoomExtents(true,cmd);
        }
        public void CommandZoomExtents(bool includeTextAndImages, string cmd)
        {
            CommandZoomExtents(includeTextAndImages, cmd, 100, includeTextAndImages);
        }
        /// <summary>
        /// Pushes the last and previous extents first, resets the job extents to defaults and
        /// recomputes them from the content. It then fits them to the size of the
        /// "ToolStripContainer" view and scales the screen extents by sizePercent. The other
        /// overloads pass 100, which keeps the fitted size.
        /// </summary>
        public void CommandZoomExtents(bool includetext,string cmd, int sizePercent, bool includeImages)
        {
            DcmMng.SaveLastExtents(MCDMng.JobExtents);
            DcmMng.SavePreviousExtents(MCDMng.JobExtents);
            DcmMng.SavePreviousExtents(MCDMng.JobExtents);
            MCDMng.JobExtents.SetJobDefaults();
            UpdateExtents(includetext, includeImages);
            DcmMng.SetZoomExtents(MCDMng.JobExtents, Owner.GetViewSize("ToolStripContainer"), DcmMng.IsDGS);

            // In DGS the height is enlarged by a factor of 1.1 before the percentage is applied.
            if (App.IsDGS)
                MCDMng.JobExtents.InflateHeight(1.1, false);    //to account for DGS margin button bar
            MCDMng.JobExtents.SetScreenExtentsByPercentage(sizePercent);
            ScaleDrawArea(new ZoomAttributes());
            ReDrawAll(); 
        }
        /// <summary>
        /// Changes the item, then reads the setting back, so the toast shows the new state followed
        /// by " snap ON" or " snap OFF". Finally the matching console button is selected.
        /// </summary>
        public void CommandViewItemChangeDGS(string what, bool redraw)
        {
            CommandViewItemChange(what, redraw);
            bool visibleFlag = App.PgmSet.GetViewSetting(what);
            Owner.ShowBalloon(App.PgmSet.GetViewSettingToastText(what)+ (visibleFlag? " snap ON":" snap OFF"));
            
            SelectConsoleButton(what, false);
        }
        /// <summary>
        /// The setting is changed first, so the switch reads the updated flags. Contours and
        /// triangles both apply both surface flags to the system surface layers, and "Snap.Point"
        /// posts a follow-up command. Every item also cancels the current DGS function and clears
        /// the selection; DgsMng must be non-null. A rebuild is posted only when redraw is true.
        /// </summary>
        public void CommandViewItemChange(string what, bool redraw)
        {
            App.PgmSet.SetViewSetting(what);
            switch (what)
            {
                case "View.Contours":
                    LayerMng.SystemLayerSurfacesToggleVisible(
                        App.PgmSet.GetViewSettings.DrawContours, App.PgmSet.GetViewSettings.DrawTriangles);

                    break;
                case "View.Triangles":
                    LayerMng.SystemLayerSurfacesToggleVisible(
                        App.PgmSet.GetViewSettings.DrawContours, App.PgmSet.GetViewSettings.DrawTriangles);
                    break;
                case "Snap.Point":
                    PostCommand("05.Allow.New.Points");
                    break;
            }
            DgsMng.ToggleEvent("CancelFunction");
            LayerMng.UnSelectAll();
            if (redraw)
                PostCommandRebuildDelay();
        }
        public void CommandZoomPrevious()
        {
            // With a saved extent it is restored and the area rescaled; with none it plays the
            // error sound. ZoomDGS runs in both cases.
            if (DcmMng.GetPreviousExtentsCount() > 0)
            {
                DcmMng.RestorePreviousExtents(MCDMng.JobExtents);
                ScaleDrawArea(new ZoomAttributes());
            }
            else
            {
                Platform.PlaySystemSound("sndError");
            }

            ZoomDGS(false, true);
        }
        public void CommandPrintCoords()
        {
            SetCursor();
            PrintCoords docs = new PrintCoords();

            // If the document for the current path does not open, nothing is printed and no print
            // file is opened.
            if (docs.OpenDocument(Utility.GetCurrentPathFromDocMngFileName(this)))
            {
                docs.PrintSelected(true, App.PgmSet, LayerMng, MCDMng);
                docs.OpenPrintFile();
            }
        }

        /// <summary>
        /// Send calls go to PostMng synchronously and are dropped when PostMng is null. This
        /// overload and the two-argument one address this control's ControlID, and the
        /// three-argument one can target another parent id.
        /// </summary>
        public void SendMessage(int msgid)
        {
            if (PostMng != null)
                PostMng.SendMessage(msgid, null, ControlID);
        }
        public void SendMessage(int msgid,string args)
        {
            SendMessage(msgid, args, ControlID);
        }
        public void SendMessage(int msgid, string args, int parentid)
        {
            if (PostMng != null)
                PostMng.SendMessage(msgid, args, parentid);
        }

        /// <summary>
        /// Post calls queue through PostMng instead of sending. The millisecond overload goes
        /// through PostMng.PostCommand with ControlID first.
        /// </summary>
        public void PostMessage(int msgid)
        {
            if (PostMng != null)
                PostMng.PostMessage(msgid, ControlID);
        }
        public void PostMessage(int msgid, int millisecondDelay)
        {
            if (PostMng != null)
                PostMng.PostCommand(ControlID, msgid, millisecondDelay);
        }
        public void PostOrSendCommandCommand(string cmd)
        {
        }

        /// <summary>
        /// Command strings travel as the arguments of message id 0 to this control. Null or empty
        /// commands are ignored. Every keyboard shortcut that names a command uses this synchronous
        /// path.
        /// </summary>
        public void SendCommandMessage(string cmd)
        {
            if (!string.IsNullOrEmpty(cmd))
                SendMessage(0, cmd, ControlID);
        }
        public void SendCommandToParent(string cmd, string data)
        {
            // Goes to Owner directly rather than through PostMng, so it works even when PostMng is
            // null. Empty commands are skipped.
            if (!string.IsNullOrEmpty(cmd))
                Owner.SendCommand(cmd, data);
        }
        /// <summary>
        /// Queued with no delay. PostCommandDelay below queues the same call with the delay flag
        /// set and 0 ms. Both ignore empty commands and a null PostMng.
        /// </summary>
        public void PostCommand(string cmd)
        {
            if (!string.IsNullOrEmpty(cmd) && PostMng != null)
                PostMng.PostCommand(cmd, ControlID, false, 0);
        }
        public void PostCommandDelay(string cmd)
        {
            if (!string.IsNullOrEmpty(cmd) && PostMng != null)
                PostMng.PostCommand(cmd, ControlID, true, 0);
        }
        /// <summary>
        /// Passes the command through without an empty check; only a null PostMng stops it.
        /// </summary>
        public void PostCommand(string cmd, bool delay)
        {
            if (PostMng != null)
                PostMng.PostCommand(cmd, ControlID, delay, 0);
        }
        public void PostCommand(string cmd, int millisecondDelay)
        {
            if (PostMng != null)
                PostMng.PostCommand(cmd, ControlID, millisecondDelay!=0, millisecondDelay);
        }
        public void PostCommandObject(Object objectToPost)
        {
            PostCommandObject("", objectToPost, ControlID);
        }

        public void PostCommandObject(string command, Object objectToPost, int parentid)
        {
            if (PostMng != null)
            {
                // A RenameManager that is not yet marked as posted gets this control attached with
                // SetDac before it is queued.
                if (objectToPost is RenameManager)
                {
                    RenameManager rnm = (RenameManager)objectToPost;
                    if (!rnm.Posted)
                    {
                        rnm.SetDac(this, true);
                    }
                }
                // An empty command defaults to "Rename.Object", so the single-argument overload
                // always posts under that name.
                PostMng.PostCommandObject(string.IsNullOrEmpty(command) ? "Rename.Object" : command, objectToPost, parentid);
            }
        }

        public void PostCommandReDrawAllDelay()
        {
            // Queues "Redraw.All" 20 ms later without the text rebuild flag.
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

        public void PostCommandReDrawAllConsole(int delay)
        {
            // The paint step and the console-build request are set before posting, so they are
            // already in place when "Redraw.All.Console" is handled.
            DcmMng.PaintMng.SetPaintStep(PaintManager.PaintStep.PaintNewMenu);
            DcmMng.PaintMng.SetConsoleBuildRequested();
            PostCommand("Redraw.All.Console", delay);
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
        /// The menu command is queued at half the delay and the mouse-move redraw at the full
        /// delay, so the menu command is due first. With the default 100 that is 50 ms and 100 ms.
        /// A long press is processed afterwards.
        /// </summary>
        public void PostCommandReDrawAllMouseMove(int sleep)
        {
            PostCommand("Menu.600.428", sleep/2);
            PostCommand("Redraw.All.Mouse.Move", sleep);
            ProcessLongPress();
        }

        public void PostCommandReDrawAll(bool RebuildText, bool delay, int delayTime)
        {
            // The RebuildText flag is passed on to the paint manager's view refresh setting before
            // the redraw is queued.
            DcmMng.SetPaintMngAllowViewRefresh(RebuildText);

            if (delay)
            {
                PostCommand("Redraw.All", delayTime);
            }
            else
            {
                // Here delay is false, so the bool overload queues "Redraw.All" with no delay.
                PostCommand("Redraw.All", delay);
            }
            // The view is refreshed immediately, and the calling thread then sleeps 20 ms before
            // returning.
            ViewRefresh();

            Thread.Sleep(20);

        }

        public void PostCommandRebuild()
        {
            PostCommandRebuild(false);
        }
        public void PostCommandRebuildAndSave()
        {
            // Queues a rebuild with the console and then a delayed "Save.Settings".
            PostCommandRebuild(false);
            PostCommand("Save.Settings",true);

        }
        public void PostCommandRebuildDelay()
        {
            PostCommandRebuildDelay(10);
        }

        public void PostCommandRebuildDelayWithConsole()
        {
                DcmMng.PaintMng.SetConsoleBuildRequestedDelayUntilAfterRebuild();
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

        public void PostCommandRebuild(bool noConsole)
        {
            // With noConsole the "RebuildAllNoConsole" command is posted, otherwise "RebuildAll".
            PostCommand(noConsole? "RebuildAllNoConsole":"RebuildAll");
        }

        public void CommandRebuildNow()
        {
            // Runs a full rebuild inline on the calling thread: redraw on, no kept selection, no
            // audit, and the "After.RebuildAll" follow-up still posted.
            CommandRebuild("none", true, false, false, false);
        }

        public void CommandRebuild(string cmd)
        {
            CommandRebuild(cmd, true, false, false,false);
        }

        /// <summary>
        /// Entry point for a rebuild on a worker thread. It logs the build count, padded to three
        /// digits, and the thread id, then rebuilds with "DGS" as the command. ThreadAbortException
        /// is swallowed and any other failure goes to ThrowException. Only a successful rebuild
        /// marks the end of the rebuild thread and requests a mouse refresh.
        /// </summary>
        public void CommandRebuildBackWorker(string cmd, bool redraw, bool keepSelections, bool inLine)
        {
            bool ok = false;
            try
            {
                logl(" RB Worker STA: " + AppManager.BuildCount.ToString("000") +" "+ Thread.CurrentThread.ManagedThreadId);
                ok = CommandRebuild("DGS", redraw, keepSelections, false, inLine);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                ThrowException(e);
            }
            finally
            {
                if (ok)
                {
                    DcmMng.PaintMng.SetEndOfRebuildThread();
                    MouseRefreshRequired = true;
                }
            }

        }

        /// <summary>
        /// Rebuilds the entire JOB from the MCD database
        ///   from the data stored in the URD file and pointentry.mcd files
        /// </summary>
        /// <param name="cmd"></param>
        public bool CommandRebuild(string cmd, bool redraw, bool keepSelections, bool auditIds, bool Inline)
        {
            bool ok = false;
            try
            {
                // The paint manager is told to refresh the mouse after the rebuild, and
                // ReDrawActive stays true until the finally block.
                DcmMng.PaintMng.MouseRefreshAfterRebuild = true;

                SaveLargeJobCursor(false);

                ReDrawActive = true;

                // cmd must not be null. Any command containing "DGS", such as the worker's, stores
                // the console layer selection keys before the rebuild.
                if (cmd.Contains("DGS"))
                {
                    MCDMng.SetSelectionKeys(MC_Constants.ConsoleLayerName, ToolMng.SelectMng);
                }

                // Selections are kept when the caller asks for it or when the paint manager's
                // KeepSelections is set. The result is true only when RebuildWorker took the build
                // lock.
                ok = RebuildWorker(redraw, keepSelections || DcmMng.PaintMng.KeepSelections, auditIds, Inline);
                // The console is started only when already on the view's thread, never from a
                // worker.
                if (!ViewInvokeRequired())
                    StartConsole();

                // Postback ids cleared from the guide manager are selected again after the
                // rebuild.
                LayerMng.SelectObjectsOrLayers(GuideMng.GetClearPostBackIds());
            }
            catch (Exception ex)
            {
                JobLogMng.WriteLine(true, "ReBuild Failed: " + ex.Message);
                ProgramException.UnhandledException(ex, true);
            }
            finally
            {

                CommandRefreshTool();
                ReDrawActive = false;
                // Unless a bitmap rebuild is still running, the paint manager is set to draw
                // everything. The view is refreshed even when the rebuild failed.
                if (!DcmMng.IsPaintMngReBuildBitmapsInProgress())
                    DcmMng.SetPaintMngDrawAll();
                ViewRefresh();
            }

            return ok;
        }

        /// <summary>
        /// Only one rebuild runs at a time, through AppManager.BuildSpinlock, and the method
        /// returns whether that lock was taken. Inside the lock it clears the rebuild request,
        /// takes the drawing lock unless the caller holds it, and marks the build as locked. It
        /// then saves the selection and locked layers, clears all entities, and rebuilds display
        /// and surface entities. Finally it restores the selection and locked layers.
        /// </summary>
        public bool RebuildWorker(bool redraw, bool keepSelections, bool auditIds, bool inLine)
        {
            bool fromServerUpload = false;
            MouseRefreshRequired = false;
            bool locked = false;
            // Captured before the spinlock so the drawing lock is only taken and released here
            // when no caller already holds it. A worker's caller holds none: the lock held then is
            // the paint's, and ClearAll must not release the entities the paint is drawing.
            bool wasLocked = !ViewInvokeRequired() && AppManager.IsDrawingLocked();      //added for thread locking
            try
            {
                AppManager.BuildSpinlock.Enter(ref locked);
                if (locked)
                {
                    DcmMng.PaintMng.RebuildAllRequested = false;
                    if (!wasLocked)
                    {
                        DrawingLock();
                    }
                    AppManager.LockBuild(true);
                    SetDirtyFromLayers();   //to make sure all dirty entities are flagged in case this was called from elsewhere

                    // Selected ids are captured only when both redraw and keepSelections are true,
                    // and the locked layer ids always. Both are taken before ClearAll and applied
                    // again after the entities are rebuilt.
                    SortedList<long, bool> selecteds = null;
                    SortedList<long, bool> lockedLayers = null;

                    GuideMng.ClearPostbackGuideEntities(!DcmMng.IsDGS);

                    if (redraw & keepSelections)
                    {
                        selecteds = LayerMng.GetAllSelectedEntityIds();
                    }

                    lockedLayers = LayerMng.GetAllLockedLayerIds();
                    if (ShowMsgMng.IsMessageShown)
                        ShowMsgMng.ClearMessage(this);                      //added this to remove snap boxes before rebuild

                    // Drawing is stopped before the layers are cleared. StopDrawing is reset at
                    // the end even when the lock was not taken.
                    DcmMng.StopDrawing = true;
                    LayerMng.ClearAll(fromServerUpload);

                    // The current layer name is read from the MCD before the rebuild and applied
                    // to TheLayers once the entities exist again.
                    CurrentLayerString = MCDMng.GetCurrentLayer();

                    // The MCD highpoint is passed in and the value returned by the rebuild is
                    // stored back, before the next point number is set from it.
                    MCDMng.GetMcd().highpoint = ReBuildDisplayEntities(MCDMng.GetMcd().highpoint, DocMng.FileName, false, auditIds, fromServerUpload);
                    MCDMng.SetNextPointNo();
                    TheLayers.SetCurrentLayer(CurrentLayerString);

                    CommandRebuildSurfaceDisplayEntities();

                    if (keepSelections && selecteds != null)
                    {
                        // The last status message key is cleared before the saved selection is
                        // reapplied.
                        lastStatusMessageKey = "";
                        LayerMng.SelectObjects(selecteds);
                    }

                    if (lockedLayers.Count > 0)
                    {
                        LayerMng.LockLayers(lockedLayers, true);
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
                // Release runs in reverse order of acquisition: the build flag, then the drawing
                // lock only if it was taken here, then the spinlock.
                if (locked)
                {
                    AppManager.LockBuild(false);
                    if (!wasLocked)
                    {
                        DrawingUnLock();
                    }
                    AppManager.BuildSpinlock.Exit(false);
                }
            }
            if (locked)
            {
                // Inline callers skip the "After.RebuildAll" follow-up; others queue it 10 ms
                // later.
                if (!inLine)
                    PostCommand("After.RebuildAll", 10);
                MouseRefreshRequired = true;

                DcmMng.PaintMng.DelayedUntilAfterRebuild = false;
            }
            DcmMng.StopDrawing = false;
            return locked;
        }

        public void CommandRebuildSurfaceDisplayEntities()
        {
            // Surface entities are rebuilt from the current contour and triangle view flags, with
            // null passed for the first two arguments.
            ReBuildContourDisplayEntities(null, null, App.PgmSet.GetViewSettings.DrawContours, App.PgmSet.GetViewSettings.DrawTriangles);
        }

        public void CreateAndLoadConsoleMenu(string currentMenu)
        {
            // The DGS context menu is built only when a DGS manager exists and no mouse pan is in
            // progress.
            if (DgsMng != null)
                if (!DcmMng.PanningByMouse)
                    DgsMng.BuildContextMenu(this, currentMenu,false);

        }
    }
}
