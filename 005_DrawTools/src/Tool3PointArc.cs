/*
 * Draws an arc through three points, which the user picks with the mouse and snapping or types as
 * point numbers into an input form. Initial sets up the tool, ToolStart installs one arc tracker,
 * the input form and its switches, OnMouseMove snaps and previews, and OnMouseUp writes each
 * picked point number into ptnos through TrackerUpdate for the current step. Once all three are
 * known, StoreLine builds the arc inside an undo/redo lock. It is reached either from a DGS click
 * that moves CurrentStep past 3 or from NewEntity after the form entries pass validation. ptnos
 * and CurrentStep are shared by all handlers and are zeroed again by TrackerReset.
 */
using ControlBase.CaldeLin;
using DrawTools.App;
using System;
using System.Collections.Concurrent;
using File_MCD;
using MouseEventArgs = Base.Drawing.MouseEventArgs;
using JaltaRa;

namespace DrawTools
{
    /// <summary>
    /// 3-PointArc Plugin Class
    /// </summary>
    /// 
    internal class Tool3PointArc : ToolObject
    {
        /// <summary>
        /// snapResult: holds the snap result of the current mouse action.
        /// ptnos: size 3, holds the point numbers of the three arc points.
        /// </summary>
        private SnapResults snapResult;
        /// <summary>
        /// Indexed by step minus one. Zero means no point has been chosen for that step:
        /// GetInputData previews only when all three are non-zero, and TrackerReset zeroes them.
        /// </summary>
        private uint[] ptnos = new uint[3];
        /// <summary>
        /// Created only in OnMouseMove under DGS while the DGS mouse is not in use. It is reset and
        /// set to null when the mouse comes into use or the tool is cancelled.
        /// </summary>
        private ViewPromptManager promptMgr;
        /// <summary>
        /// Cleared in OnMouseUp when BreakCurrentAction is set, and set again by GetInputData or by
        /// a click that is handled. OnMouseMove previews the arc at step 3 only while it is true.
        /// </summary>
        private Boolean allowMouseMove = true;

        /// <summary>
        /// Constructor Tool3PointArc
        /// </summary>
        /// <param name="Appin"> AppManager</param>
        public Tool3PointArc(AppManager Appin) : base(Appin)
        {

        }

        /// <summary>
        /// Set base Settings
        /// </summary>
        ///
        public override void Initial()
        {
            AddFirstMenuName("Arc.3Point");
            ToolType = (int)DrawToolType.Arc3Point;
            // Three steps, matching the three slots of ptnos and the CurrentStep > 3 test in
            // OnMouseUp that triggers storing.
            Steps = 3;

            SnapPoint = SnapTypeAllowed.PointSnap;
            SnapGrid = SnapTypeAllowed.GridSnap;
            UseExtendedDataEntry = true;
            AllowObjectSelectionMenu = true;
            ResetTrackerOnReDraw = false;
            AllowNewPoint = true;

            // ToolCancel clears this dictionary, so Initial must have run before any cancel.
            SnapCanditates = new PointNoConcurrentDictionary(); // Snap points to guide points.
            // Shared by both mouse handlers. Each handler clears it with the new position before
            // snapping, so no result carries over between events.
            snapResult = new SnapResults(App, true);

            base.Initial();
        }

        ///<summary>
        /// ToolStart
        ///</summary>
        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            // A second start while a DGS arc is in progress is ignored, so the trackers and point
            // data are not wiped partway through; the flag is set at the end of this method.
            if (ToolInProgressDGS && IsDGS)
            {
                return;
            }

            base.ToolStart(func, drawArea);

            // Existing trackers are removed first, so Tracker refers to the single arc tracker
            // added next.
            ClearTrackers();
            AddTracker(new TrackerArc3Point());
            TrackersStart(drawArea);

            PointData.Initial("3PTARC");

            if (!IsDGS)
            {
                // The form is created only when there is no valid one; otherwise the existing form
                // is shown again.
                if (!ValidInputForm())
                {
                    InputForm = drawArea.FormFactory.CreateForm(ToolType);
                }
                InputShow();
            }

            // Switches are added only on the first start; later starts keep the existing ones and
            // their state.
            if (Switches.Count == 0)
            {
                AddFormSwitch(drawArea, "05.Allow.New.Points", IsDGS);
                AddFormSwitch(drawArea, "07.Auto.Store");
                AddFormSwitch(drawArea, "50.Enter.Point.Attributes");
            }

            ToolSetFocus(drawArea);

            // DGS...
            if (IsDGS)
            {
                if (drawArea.IsDGSMeltaDexOnly)
                {
                    PointData.SetFieldCodeLayer(drawArea, MC_Constants.DGS_CODE_JOIN_ANY);
                }

                // Without the DGS mouse, a mouse-up built from event args with -1 is processed at
                // once. With the mouse, the next real mouse-up is suppressed instead.
                if (!drawArea.IsDGSMouseInUse)
                {
                    OnMouseUp(drawArea, drawArea.DcmMng.GetMouseOrMandrelEventArgs(-1));
                }
                else
                {
                    drawArea.DcmMng.SuppressNextMouseUp = true;
                }
            }

            ToolInProgressDGS = true;
        }

        public override bool ToolCancel(DrawAreaControl drawArea, string func)
        {
            // Clears the prompts this tool put on the console layer before the base cancel runs.
            if (promptMgr != null)
            {
                promptMgr.ResetConsoleLayer(drawArea);
                promptMgr = null;
            }

            if (IsDGS)
            {
                // A DGS cancel without the mouse first processes one more mouse-up from the
                // current event args.
                if (!drawArea.IsDGSMouseInUse) // DGS-Cut
                {
                    OnMouseUp(drawArea, drawArea.DcmMng.GetMouseOrMandrelEventArgs());
                }

                drawArea.PostCommandReDrawAllDelay();
            }
            else
            {
                ToolSetFocusLost(drawArea);
            }

            // Start is set, the tracker destroyed and the snap candidates cleared, so the next run
            // begins with no tracker and no candidates.
            Start = true;
            TrackerDestroy();
            SnapCanditates.Clear();

            return base.ToolCancel(drawArea, func);
        }

        public override void ToolReDraw(DrawAreaControl drawArea)
        {
            // In MeltaDex-only mode, new points are forced on for both the tool and the program
            // settings on every redraw.
            if (drawArea.IsDGSMeltaDexOnly)
            {
                AllowNewPoint = App.PgmSet.AllowNewPoint = true;
            }

            // ResetTrackerOnReDraw is false, so the drawn arc and its guide entities are restored
            // here after each repaint.
            if (Tracker != null)
            {
                Tracker.TrackerRestoreDrawnGuideEntity(drawArea);
                Tracker.TrackerRestoreGuideEntities(drawArea, true);
            }

            base.ToolReDraw(drawArea);
        }

        public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
        {
            // The base class handles the switch first. For the two menu ids below, a mouse-up is
            // also processed and the console prompts are reset.
            bool done = base.ToggleSwitch(drawArea, data);

            if (data == "Menu.900.901" || data == "Menu.900.902")
            {
                OnMouseUp(drawArea, drawArea.DcmMng.GetMouseOrMandrelEventArgs(-1));
                if (promptMgr != null)
                {
                    promptMgr.ResetConsoleLayer(drawArea);
                }
            }

            return done;
        }

        public override bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint)
        {
            // The selection is passed on, and false is returned whatever was clicked.
            RelayObjectSelection(drawArea, obj);
            return false;
        }

        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            bool done = false;
            // data[0] carries the action text and data[1..3] the three point entries. Because c++
            // runs before PointValidation, c - 1 names the failing entry: if the second entry
            // throws, c is 3 and ToolError receives 2.
            int c = 1;

            allowMouseMove = true;

            // Relies on ToolStart having installed the tracker.
            Tracker.GetTrackerData();

            try
            {
                ptnos[0] = PointValidation(drawArea, 0, data[c++]);
                ptnos[1] = PointValidation(drawArea, 1, data[c++]);
                ptnos[2] = PointValidation(drawArea, 2, data[c++]);

                // Sentinel value showing that all three entries validated; the finally block turns
                // it into the result.
                c = 99;
            }
            catch (Exception e)
            {
                ToolError((c - 1), e.Message);
            }
            finally
            {
                if (c >= 99)
                {
                    done = true;
                }
                // During live editing, the preview arc and guides are drawn only when all three
                // slots hold non-zero point numbers.
                if (data[0].Contains("InputChanged"))
                { 
                    if (ptnos[0] != 0 && ptnos[1] != 0 && ptnos[2] != 0) 
                    {
                        Tracker.SetTrackerPoints(ptnos, trackerPoints, IsNewPointSelected(drawArea));
                        Tracker.TrackerDraw3PointArcAtInput(drawArea);
                        Tracker.CheckDirectionAndAddGuides(drawArea);
                    }
                }
                // The view is refreshed whether or not validation succeeded.
                drawArea.ViewRefresh();
            }
            return done;
        }

        public override bool InputChanged(DrawAreaControl drawArea, string[] data)
        {
            // Live edits go through the same parsing path as NewEntity, with FocusOnError turned
            // off first.
            FocusOnError = false;
            return GetInputData(drawArea, data);
        }

        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool done = false;
            string[] inputData = new string[10];

            // Storing needs all three entries to be valid and an arc entity on the tracker;
            // otherwise nothing changes and false is returned.
            if (GetInputData(drawArea, data) && Tracker.CurrentEntity != null)
            {
                NewEntityBase thisPoint = GetPointEntryData(drawArea, data);
                // When point entry asks to jump to the toolbar, the method returns without storing
                // or resetting anything.
                if (thisPoint.JumpToToolBar) {
                    return false;
                }

                // Both done and Start take StoreLine's result.
                done = Start = StoreLine(drawArea, data[0], thisPoint);
                if (ValidInputForm())
                {
                    // The three point fields are set to the text "null", and focus moves to the
                    // first control ready for the next arc.
                    inputData[0] = "null";
                    inputData[1] = "null";
                    inputData[2] = "null";
                    InputSetData(inputData);
                    InputSetFocusToControl(1);
                    InputSetStoreComplete(true);
                }

                // StoreLine has just set CurrentStep to 1, so this reset zeroes ptnos and clears
                // the tracker.
                TrackerReset(drawArea);
                TrackerClearGuideEntities(drawArea);

                drawArea.PostCommandReDrawAllDelay();
            }
            
            return done;
        }

        private Boolean StoreLine(DrawAreaControl drawArea, string func, NewEntityBase thisPoint)
        {
            bool done = false;

            if (Tracker.CurrentEntity != null)
            {
                // Point numbers and world points are copied from the tracker entity before that
                // entity is destroyed below.
                uint[] tempPointNos = { Tracker.CurrentEntity.GetValidPointNo(0), Tracker.CurrentEntity.GetValidPointNo(1), Tracker.CurrentEntity.GetValidPointNo(2) };
                PointW[] tempPointW = { Tracker.CurrentEntity.GetPointW(0), Tracker.CurrentEntity.GetPointW(1), Tracker.CurrentEntity.GetPointW(2) };
                // Nothing is created if any two of the three world points are equal. For example,
                // with point 0 equal to point 2 the arc is skipped, but done is still true and the
                // step is reset.
                if (!(tempPointW[0].IsEqual(tempPointW[1]) || tempPointW[0].IsEqual(tempPointW[2]) || tempPointW[1].IsEqual(tempPointW[2])))
                {
                    // The drawing is locked and an undo step named by func is opened.
                    // CommitAndUnlock at the end of the block commits everything created inside it
                    // as one step.
                    using (ControlBase.CaldeLin.UndoRedoManager.StartAndLock(drawArea.DrawingLock(), func))
                    {
                        // The conversion uses the copied numbers and points; only afterwards is
                        // the tracker entity destroyed and the new arc created from the same
                        // arrays.
                        ConvertArc3PointToArc2Point(drawArea, tempPointNos, tempPointW);
                        Tracker.DestroyCurrentEntity();

                        // Create a new curve .......
                        CreateNewArc(drawArea, drawArea.LayerMng, drawArea.MCDMng, tempPointNos, tempPointW, thisPoint);

                        ShowNewPointMessage(drawArea, thisPoint);

                        // In MeltaDex-only mode, a string is also created automatically from the
                        // first point of the last entity created.
                        if (drawArea.IsDGSMeltaDexOnly && LastEntity != null)
                        {
                            drawArea.LayerMng.CreateStringAutomatically(drawArea, LastEntity.GetPointD(0), LastEntity.GetPointNo(0), CopyClickPointNumbers());
                        }

                        ControlBase.CaldeLin.UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                    }
                }
                done = true;

            }
            // The step returns to 1 whether or not an arc was stored. Under DGS the whole tool is
            // then cancelled and the selection cleared.
            CurrentStep = 1;
            if (IsDGS)
            {
                drawArea.ToolCancel();
                drawArea.LayerMng.UnSelectAll();
            }
            else
            {
                drawArea.PostCommandReDrawAllDelay();
            }

            return done;
        }

        public override void TrackerReset(DrawAreaControl drawArea)
        {
            // Nothing to reset before ToolStart has installed a tracker.
            if (Tracker == null)
                return;

            // Resets happen only at step 1 or earlier; during steps 2 and 3 the partly picked
            // points are kept.
            if (CurrentStep <= 1)
            {
                Tracker.TrackerReset(drawArea);
                CurrentStep = 1;
                for (int i = 0; i < ptnos.Length; i++)
                    ptnos[i] = 0;
                Tool.ClearStatusMessage(drawArea);
            }
        }

        public override void TrackerUpdate(DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno)
        {
            this.Tracker.TrackerUpdate(drawArea, handle, clickPoint, snapptno);
            // handle is the 1-based step, so step 1 writes ptnos[0]. A snap number of 0 marks the
            // slot as a new point.
            this.ptnos[handle - 1] = snapptno;

            // Special case for GUI
            if ((IsNewPointSelected(drawArea) && ptnos[handle - 1] == 0) ||
                  ptnos[handle - 1] == this.App.PgmSet.NEWPOINT)
            {
                // Outside DGS, a help status message is shown when the slot will become a new
                // point: either nothing was snapped while new points are allowed, or the slot
                // holds the NEWPOINT value.
                if (!IsDGS)
                {
                    Tool.DisplayStatusMessage(drawArea, "Help.Next.New.Point.No");
                }
            }
        }

        ///<summary>
        /// Take the current click position and update the current action.
        /// 
        /// Inputs:
        ///   e.IsMouseUsed = false, if units with no mouse.
        ///   e.Location = the description of the mouse position.
        ///   e.IsMouseDown  = true, if the mouse is down and not moved, just has been pushed down.
        ///                    false, if the mouse has been clicked and released.
        /// Outputs:
        ///   Database, Draw View, Relevent curves, selected entities, etc.
        ///</summary>
        public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
        {
            // Under DGS, released events from a real mouse, and events with neither the DGS mouse
            // nor the mandrel, go only to the base handler.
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

            // Both the double and the integer positions are taken; snapResult is reset around the
            // double one.
            PointD clickPointD = drawArea.BackTrackOnMouseUpD(e.Location, e.IsMouseDown);
            PointI clickPointI = drawArea.BackTrackOnMouseUp(e.Location, e.IsMouseDown);
            snapResult.Clear(clickPointD);

            if (IsDGS)
            {
                // Under DGS, when no click point number exists yet and there is no arc entity,
                // picking restarts at step 1.
                if (clickPointNos[0] == 0 && Tracker.CurrentEntity == null)
                {
                    CurrentStep = 1;
                }
            }
            else
            {
                SetCurrentEditControl();
            }

            // need to know if the mouse is inside the draw area for GUI
            // need to know if the mouse is inside the mandrel for DGS
            // and not over the Ribbon Bar.
            uint snapPointNo = SnapGuidePoint(drawArea, clickPointI, snapResult, false);

            if (!BreakCurrentAction)
            {
                // The click counts only when it snapped to an existing point or new points are
                // allowed; otherwise a point-not-found message is shown.
                if (snapPointNo != 0 || IsNewPointSelected(drawArea))
                {
                    // With no snap, the initial point is located when new points are allowed, and
                    // the click takes the snapped position. snapPointNo stays 0, so the slot marks
                    // a new point.
                    if (snapPointNo == 0)
                    {
                        if (IsNewPointSelected(drawArea))
                        {
                            FindSnapFirstPoint(drawArea, snapResult); // find the intial point for Arc3
                        }
                        clickPointD = SnapClickPoint(drawArea, snapResult);
                    }

                    TrackerUpdate(drawArea, CurrentStep, snapResult.ClickPoint, snapPointNo);

                    // A cross is drawn at unsnapped clicks on steps 1 and 2 only.
                    if (snapPointNo == 0 && CurrentStep != 3)
                    {
                        this.Tracker.TrackerUpdateDrawCross(drawArea, snapResult.ClickPoint, null, true);
                    }

                    // DGS Support..
                    if (IsDGS)
                    {
                        if (promptMgr != null)
                        {
                            promptMgr.ResetConsoleLayer(drawArea);
                        }

                        // Under DGS, each accepted click advances the step. The third click makes
                        // it 4, which stores the arc, and StoreLine returns the step to 1.
                        CurrentStep++;

                        if (CurrentStep > 3)
                        {
                            StoreLine(drawArea, "NewArc", PointData);
                        }
                    }
                    // Input Form support...
                    else if (ValidInputForm())
                    {
                        // Only the entry for the current step is filled, the rest stay null. For
                        // example, at step 2 with ptnos[1] = 57, inputData[1] becomes "57" as
                        // formatted by IntegerText.
                        string[] inputData = new string[10];

                        if (CurrentStep == 1)
                        {
                            inputData[0] = this.App.PgmSet.IntegerText(ptnos[0]);
                        }
                        else if (CurrentStep == 2)
                        {
                            inputData[1] = this.App.PgmSet.IntegerText(ptnos[1]);
                        }
                        else if (CurrentStep == 3)
                            inputData[2] = this.App.PgmSet.IntegerText(ptnos[2]);

                        InputSetData(inputData);

                        // The form moves to the next step only when auto-store did not already
                        // store the arc.
                        if (!ToolAutoStore(drawArea))
                        {
                            NextStep();
                        }

                        InputSetFocusToControl(false);
                        allowMouseMove = true;
                    }
                }
                else
                {
                    InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");
                }
            }
            else
            {
                // Turns off the step-3 mouse-move preview until the next form input or handled
                // click.
                allowMouseMove = false;
            }

            base.OnMouseUp(drawArea, e);
        }

        ///<summary>
        /// Track mouse movement.
        /// Inputs:
        ///   e.IsMouseUsed = false, if units with no mouse.
        ///   e.Location = the description of the mouse position.
        ///   e.IsMouseDown  = true, if the mouse is down and not moved, just has been pushed down.
        ///                    false, if the mouse has been clicked and released.
        /// Outputs:
        ///   Database, Draw View, Relevent curves, selected entities, etc.
        ///</summary>
        public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
        {
            // Snap type is reset for every move.
            ToolSnap = DrawAreaControl.DrawToolSnapType.NoSnap;

            // DGS - Prompt...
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

                // While the DGS mouse is in use, any console prompts are removed. Otherwise a
                // prompt manager is created once with entities 4 and 5 added, and a changed
                // console count clears the current prompt so it gets re-added.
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
                    // Add window movement to prompts...
                    if (promptMgr == null)
                    {
                        promptMgr = new ViewPromptManagerArc3Point(DGSToolPrompt.ArcDraw);
                        promptMgr.Start(drawArea);

                        currentConsoleLayerNo = promptMgr.CurrentConsoleLayerNo;
                        promptMgr.AddEntity(drawArea, null, 4);
                        promptMgr.AddEntity(drawArea, null, 5);
                    }
                    else if (promptMgr.HasConsoleBeenChanged(drawArea.LayerMng.GetConsoleLayerCount(promptMgr.CurrentConsoleLayerNo)))
                    {
                        promptMgr.CurrentPrompt = DGSToolPrompt.NoPrompt;
                    }

                    // Prompt entity 4 is shown at step 2 and entity 5 at any other step.
                    if (promptMgr.CurrentPrompt == DGSToolPrompt.NoPrompt)
                    {
                        if (CurrentStep == 2)
                        {
                            promptMgr.AddToConsoleLayer(drawArea, 4);
                        }
                        else
                        {
                            promptMgr.AddToConsoleLayer(drawArea, 5);
                        }
                    }
                }
            }

            ToolSnap = DrawAreaControl.DrawToolSnapType.NoSnap;
            PointD clickPointD = drawArea.BackTrackMouseD(e.Location, true, !e.IsMouseDown);
            PointI clickPointI = drawArea.BackTrackMouse(e.Location, true, !e.IsMouseDown);

            snapResult.Clear(clickPointD);

            if (IsDGS && !e.IsMouseDown && e.IsMouseUsed)
            {
                base.OnMouseMove(drawArea, e);
                return;
            }

            // Update and repaint...
            if (!LastClickPoint.IsEqual(e.Location.X, e.Location.Y) || drawArea.MouseRefreshRequired)
            {
                // Work is done only when the position moved or a refresh is required. Outside DGS,
                // the step follows whichever form control is being edited.
                if (!IsDGS)
                {
                    CurrentStep = CurrentEditControl();
                }

                // Update if the 3-pt info was changed...

                if (CurrentStep == 3 && allowMouseMove)
                {
                    // At step 3 the arc preview is drawn if none exists yet, then snapping follows
                    // that entity for the step and its guides are updated.
                    if (this.Tracker.CurrentEntity == null)
                        this.Tracker.TrackerDraw3PointArcAtInput(drawArea);

                    if (IsNewPointSelected(drawArea))
                    {
                        FindSnapFirstPoint(drawArea, snapResult);
                    }

                    if (this.Tracker.CurrentEntity != null)
                    {
                        SnapGuidePoint(drawArea, this.Tracker.CurrentEntity, CurrentStep, clickPointI, snapResult);
                        this.Tracker.CheckDirectionAndAddGuides(drawArea);
                    }
                    else
                    {
                        SnapGuidePoint(drawArea, clickPointI, snapResult);
                    }
                }
                else
                {
                    // Before step 3, or while the preview is blocked, only plain snapping runs,
                    // with the initial point found first when new points are allowed.
                    if (IsNewPointSelected(drawArea))
                    {
                        FindSnapFirstPoint(drawArea, snapResult);
                    }

                    SnapGuidePoint(drawArea, clickPointI, snapResult);
                }
            }
            else if (e.IsMouseDown)
            {
                // The position did not change, but the button is down, so snapping is refreshed
                // anyway.
                SnapGuidePoint(drawArea, clickPointI, snapResult);
            }

            // The base handler runs at the end of every path that did not return early.
            base.OnMouseMove(drawArea, e);
        }

    }   // public class Tool3PointArc

}  // namespace
