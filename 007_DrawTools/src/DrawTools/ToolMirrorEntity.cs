/*
 * A mirror tool that reflects the selected entities about an axis given by two point numbers,
 * moving them or, when addEntities is set, adding mirrored copies. The axis comes from clicking a
 * line (its two end points), from clicking two points, or from the form fields checked in
 * GetInputData. MirrorSelectionWorker reads clickPointNos and runs the mirror inside one undo
 * transaction. In DGS mode no form is shown: picking a line in OnMouseUp calls StorePreload, which
 * completes the selection, mirrors and closes the tool in a single click.
 */
using System;
using File_MCD;
using JaltaRa;
using ControlBase.ExtensionMethods;
using System.Linq;
using Base.Drawing;
using ControlBase.CaldeLin;

namespace DrawTools
{
    /// <summary>
    /// Two steps: step 1 takes the axis start (or a whole line) and step 2 takes the axis end.
    /// </summary>
    internal class ToolMirrorEntity : ToolObject
    {
        /// <summary>
        /// True makes mirrored copies; it is set from "Change.MirrorCopy" in DGS mode or from the
        /// third form field.
        /// </summary>
        bool addEntities = false;

        public ToolMirrorEntity(DrawTools.App.AppManager Appin, string data, int type)
            : base(Appin)
        {
            this.Ex = data;
            this.ToolType = type;
        }

        public override void Initial()
        {
            Steps = 2;
            this.AllowNewPoint = false;
            this.UseExtendedDataEntry = false;
            this.AllowObjectSelectionMenu = true;
            base.Initial();
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            // Setup is skipped when a DGS run is already in progress, so re-entering DGS keeps the
            // current state. The flag is raised at the end in every case.
            if (!this.ToolInProgressDGS || !IsDGS)
            {
                base.ToolStart(func, drawArea);

                if (!this.IsDGS)
                {
                    AddAdditionalMenuName("Change.Mirror");

                    if (!ValidInputForm())
                        InputForm = drawArea.FormFactory.CreateForm(ToolType);

                    this.InputForm.SendCommand("InputForm.StoreLocked.True");
                    this.InputForm.SendCommand("InputForm.LockActive.True");
                    // With points, images or text selected, the form defaults to using the
                    // existing selection.
                    if (drawArea.LayerMng.IsEntitySelected(typeof(DrawPoint)) ||
                        drawArea.LayerMng.IsEntitySelected(typeof(DrawImage)) ||
                        drawArea.LayerMng.IsEntitySelected(typeof(DrawText)))
                    {
                        this.InputForm.SendCommand("InputForm.DefaultToSelected.True");
                    }

                    InputShow();
                }
                else
                {
                    // In DGS mode there is no form, so copy versus move comes from the function
                    // name.
                    this.addEntities = (func == "Change.MirrorCopy");
                }

                var cnt = Switches.Count;

                // store any selected lines on console entry
                if (drawArea.LayerMng.IsSingleTypeSelection() && drawArea.LayerMng.IsEntitySelected(typeof(DrawLine)))
                {
                    // Replays a left click at the last click point, so an existing line selection
                    // is handled by OnMouseUp exactly like a picked line.
                    PointI point = drawArea.DcmMng.LastClickPoint;
                    this.OnMouseUp(drawArea, new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0));
                }

                if (IsDGS)
                {
                    if (CurrentStep == 1)
                    {
                        // An empty DGS selection sets the tip shown when the tool closes.
                        if ((drawArea.TheLayers.GetSelectionCount() == 0))
                        {
                            MessageOnToolClose = "DGS.Select.Tip";
                        }
                        drawArea.ShowBalloon("DGS.Select.Line");
                        drawArea.ViewRefresh();
                    }
                }
                else
                {
                    this.ToolSetFocus(drawArea);
                    this.InputForm.SendCommand("InputForm.InputChangedSendMessage");
                }
            }
            this.ToolInProgressDGS = true;
        }

        public override bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint)
        {
            // Selection is passed on to the relay and false is returned, so the base handling is
            // not reported as done.
            RelayObjectSelection(drawArea, obj);
            return false;
        }

        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            bool ret = false;
            uint[] inPoints = new uint[2];
            // Any tracker from a previous click is cleared before the fields are read.
            this.TrackerReset(drawArea);
            int i = 1;
            try
            {
                // Fields 1 and 2 are axis point numbers and field 3 is the copy flag. A parse
                // failure reports field i - 1, for example field 2 when the second point fails.
                inPoints[0] = this.PointValidation(drawArea, (int)0, data[i++]);
                inPoints[1] = this.PointValidation(drawArea, (int)1, data[i++]);
                this.addEntities = CommonSettings.CurrentSettings.BooleanValue(data[i++]);
                i = 99;
            }
            catch (Exception ex)
            {
                this.ToolError(i - 1, ex.Message);
            }
            finally
            {
                if (i >= 99)
                {
                    if (this.ValidInputForm())
                    {
                        if ((!InputForm.IsValid("StoreLocked")))
                            InputForm.SendCommand("InputForm.StoreLocked.True");
                    }
                    // Storing is unlocked only when both numbers resolve to file points.
                    bool valid = true;
                    if (drawArea.mcd.GetFilePoint(inPoints[0]) == null) valid = false;
                    if (drawArea.mcd.GetFilePoint(inPoints[1]) == null) valid = false;
                    if (ValidInputForm())
                    {
                        InputForm.SendCommand("InputForm.StoreLocked." + (valid ? "False" : "True"));
                        InputSetFocusToControl(false);
                    }
                    ret = valid;
                }
            }
            return ret;
        }

        private void MirrorSelectionWorker(DrawAreaControl drawArea)
        {
            ControlBase.ListEntityBase entityList = null;

            // Both axis points must exist in the file; otherwise nothing is selected, mirrored or
            // rebuilt.
            NewEntityBase newEntity = GetPointEntryData(drawArea, new string[] { "" });
            MCfilept fp1 = drawArea.mcd.GetFilePoint(clickPointNos[0]);
            MCfilept fp2 = drawArea.mcd.GetFilePoint(clickPointNos[1]);
            if ((fp1 != null && fp2 != null))
            {
                if (ValidInputForm())
                    entityList = (ControlBase.ListEntityBase)InputForm.GetListEntity("PointSelection");
                // Builds the range selection from the form's "PointSelection" list, tagged
                // "mirror" when copying.
                if (entityList != null)
                    drawArea.CreateRangeSelection(entityList, true, false, false, (this.addEntities ? "mirror" : ""));

                JaltaRa.PointD pts1 = fp1.GetPointD();
                JaltaRa.PointD pts2 = fp2.GetPointD();

                newEntity.DefaultCode = (drawArea.IsDGSMeltaDexOnly) ? File_MCD.MC_Constants.DGS_CODE_JOIN_ANY : this.App.PgmSet.GetToolSettings.DefaultPointCode;

                // A result of 0 cancels the undo step, so a mirror that changed nothing leaves no
                // undo entry; any other count commits it.
                using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Mirror.Entity"))
                {
                    if (CreateMirrorEntities(drawArea, this.addEntities, false, false, pts1, pts2, newEntity) == 0)
                    {
                        UndoRedoManager.CancelAndUnlock(drawArea.DrawingUnLock());
                    }
                    else
                    {
                        UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                    }
                }
                drawArea.LayerMng.UnSelectAll(true);
                if (IsDGS)
                {
                    drawArea.CommandRemoveAnnotation();
                }
                // The selection is cleared and a delayed rebuild requested after every mirror, in
                // both modes.
                drawArea.PostCommandRebuildDelay();
            }
        }

        public void StorePreload(DrawAreaControl drawArea)
        {
            // Step 0 means nothing is in progress, so there is nothing to store.
            if (CurrentStep == 0)
            {
                return;
            }

            // allLines stays true only when the selection holds no lines, arcs or points, and
            // selected points are collected in AptBag. For example, only the axis line selected
            // gives allLines false and 0 points, so all is selected. A line plus three points
            // keeps the selection.
            bool allLines = true;
            System.Collections.ArrayList AptBag = new System.Collections.ArrayList(256);
            var all = drawArea.LayerMng.GetAllSelectedEntities();
            if (all != null)
            {
                foreach (Entity item in all)
                {
                    if (item is DrawLine)
                    {
                        allLines = false;
                    }
                    else if (item is Draw2PointArc)
                    {
                        allLines = false;
                    }
                    else if (item is DrawPoint)
                    {
                        allLines = false;
                        AptBag.Add(item.GetPointD(0));
                    }
                }
            }
            if ((allLines) || (AptBag.Count <= 2))
                drawArea.LayerMng.SelectAll();

            MirrorSelectionWorker(drawArea);

            // The tool is cancelled and the console selection reset after every preload, so DGS
            // finishes in one action.
            drawArea.ToolCancel();
            drawArea.ResetAfterConsoleSelection();
        }

        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool valid = false;
            string[] inPoints = new string[10];

            // Only commands starting with "NewPoint" are handled; the mirror runs through
            // MirrorSelectionWorker when parsing succeeds, and the returned value stays false.
            if ((data[0].StartsWith("NewPoint")))
            {
                if (GetInputData(drawArea, data))
                    MirrorSelectionWorker(drawArea);
            }
            return valid;
        }

        public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
        {
            PointD snap = drawArea.BackTrackOnMouseUpD(e.Location);
            PointI screenPoint = drawArea.BackTrackOnMouseUp(e.Location);
            string[] sqlData = new string[12];
            bool allowSwitch = false;

            this.SetCurrentEditControl(2, true);
            if (CurrentStep == 1)
            {
                // -1 marks that no line was taken; the point-pick branch below checks it.
                InputDataKey = -1;

                clickPointNos[0] = SnapGuidePoint(drawArea, screenPoint, ref snap, false, true);
                // In DGS mode, or when no point was hit, a line is snapped to. Its end points
                // become the axis, and CheckDirection may swap them based on the click location.
                // In DGS mode StorePreload then finishes the whole operation.
                if (IsDGS || NoPointSelected(clickPointNos[0]))
                {
                    Entity entity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
                    if (entity != null)
                    {
                        clickPointNos[0] = entity.GetPointNo(0);
                        clickPointNos[1] = entity.GetPointNo(1);
                        Start = false;
                        InputDataKey = 2;
                        CheckDirection(drawArea, snap, ref clickPointNos[0], ref clickPointNos[1]);
                        sqlData[0] = App.PgmSet.IntegerText(clickPointNos[0]);
                        sqlData[1] = App.PgmSet.IntegerText(clickPointNos[1]);
                        allowSwitch = true;
                        if (IsDGS)
                        {
                            StorePreload(drawArea);
                        }
                    }
                }
                if ((InputDataKey == -1 && ValidOrNewPointSelected(drawArea, clickPointNos[0])))
                {
                    // Point number 0 stands for a new point, so the click location is snapped and
                    // used instead.
                    if (clickPointNos[0] == 0)
                    {
                        snap = SnapClickPoint(drawArea, snap);
                        TrackerUpdate(drawArea, CurrentStep, snap, clickPointNos[0]);
                    }
                    startPoint.Copy(snap);
                    InputDataKey = CurrentStep = 2;
                    sqlData[0] = App.PgmSet.IntegerText(clickPointNos[0]);
                }
                if (NoValidOrNewPointSelected(drawArea, clickPointNos[0]))
                {
                    // The message call returns -1 and may set RefreshInputForm, which stops the
                    // form update below.
                    InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound", -1, ref RefreshInputForm);
                }
                if (ValidInputForm())
                    if (!BreakCurrentAction && InputDataKey > -1)
                    {
                        InputSetData(sqlData);
                        // When a whole line gave both axis points, the tool moves straight past
                        // step 2.
                        if (allowSwitch)
                        {
                            NextStep();
                        }
                        InputSetFocusToControl(false);
                    }
            }
            else if (CurrentStep == 2)
            {
                // Step 2 takes only the axis end; a number of 0 again means the snapped click
                // location.
                clickPointNos[1] = SnapGuidePoint(drawArea, screenPoint, ref snap, false, true);
                if (ValidOrNewPointSelected(drawArea, clickPointNos[1]))
                {
                    if (clickPointNos[1] == 0)
                    {
                        snap = SnapClickPoint(drawArea, snap);
                    }
                    TrackerUpdate(drawArea, CurrentStep, snap, clickPointNos[1]);
                    Start = true;
                }
                if ((NoValidOrNewPointSelected(drawArea, clickPointNos[1])))
                {
                    InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound", -1, ref RefreshInputForm);
                    if (RefreshInputForm)
                    {
                        // When the form is to be refreshed after an error, the tracking entity is
                        // destroyed.
                        DestroyCurrentEntity();
                    }
                }
                if (ValidInputForm())
                    if (InputDataKey > -1)
                    {
                        if (!BreakCurrentAction)
                        {
                            sqlData[0] = App.PgmSet.IntegerText(clickPointNos[0]);
                            sqlData[1] = App.PgmSet.IntegerText(clickPointNos[1]);
                            InputSetData(sqlData);
                            // With an empty Ex the form stores at once and startPoint moves to
                            // this click; otherwise the tool advances a step.
                            if (string.IsNullOrEmpty(Ex))
                            {
                                InputForm.SendCommand("InputForm.Store");
                                startPoint.Copy(snap);
                            }
                            else
                            {
                                Start = NextStep();
                                InputSetFocusToControl(false);
                            }
                        }
                    }
            }
            // Tracker and guides are cleared after each click.
            TrackerReset(drawArea);
            ActivateInputForm(drawArea);
        }

        public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
        {
            // The step follows the focused form control, so editing a field changes what the mouse
            // snaps to.
            this.CurrentStep = CurrentEditControl();
            bool mouseDownDrag = (e.Button == MouseButtons.Left);
            PointD snap = drawArea.BackTrackMouseD(e.Location, true, !mouseDownDrag);
            PointI screenPoint = drawArea.BackTrackMouse(e.Location, e.IsMouseUsed, !e.IsMouseDown);
            int guideCount = drawArea.GuideMng.Count;

            if (CurrentStep == 1 || IsDGS)
            {
                // Step 1 (or DGS) snaps to features, plus lines outside DGS, so a line can be
                // picked; step 2 snaps to points only.
                SnapPoint = (IsDGS) ? SnapTypeAllowed.FeatureSnap : SnapTypeAllowed.FeatureSnap | SnapTypeAllowed.LineSnap;
                SnapGrid = SnapTypeAllowed.NoSnap;
            }
            else if (this.CurrentStep == 2)
            {
                SnapPoint = SnapTypeAllowed.PointSnap;
                SnapGrid = SnapTypeAllowed.NoSnap;
            }

            if (this.CurrentStep == 2)
            {
                // In step 2 a rubber line is drawn from the first axis point to the cursor.
                TrackerDrawLineMouseMove(drawArea, screenPoint, ref snap, clickPointNos[0], clickPointNos[1]);
            }
            else
            {
                if (guideCount == 0)
                    TrackerUpdate(drawArea, 3, new PointD(), 0, false);
                SnapGuidePoint(drawArea, screenPoint, ref snap);
            }
            base.OnMouseMove(drawArea, e);
        }

        public override void TrackerReset(DrawAreaControl drawArea)
        {
            // Resetting removes both the tracking entity and the guides.
            this.DestroyCurrentEntity();
            TrackerClearGuideEntities(drawArea);
        }

        /// <summary>
        /// Empty body: for this tool the five-argument tracker update does nothing.
        /// </summary>
        public override void TrackerUpdate(DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno, bool select)
        {
        }
    }
}
