/*
 * Mirrors the selected drawing entities across a line given by two file points, either moving them
 * or adding mirrored copies. Outside DGS mode, the two point numbers and the copy flag come from
 * an input form filled by clicks or typing, and NewEntity mirrors after GetInputData confirms both
 * points exist. In DGS mode there is no form: clicking a line takes its two end points and
 * StorePreload mirrors at once. MirrorSelectionWorker does the mirroring inside one undo step,
 * which is cancelled when nothing was created.
 */
using Base;
using ControlBase;
using ControlBase.CaldeLin;
using DrawTools.App;
using File_MCD;
using JaltaRa;
using System;
using System.Collections;
using Base.Drawing;

namespace DrawTools
{
    class ToolMirrorEntity : ToolObject
    {
        /// <summary>
        /// True for Mirror Copy; read from data[3], or in DGS mode set from the function name.
        /// </summary>
        private bool addEntities;
        public ToolMirrorEntity(AppManager Appin, string data, int type)
           : base(Appin)
        {
            Ex = data;

            ToolType = type;
        }

        public override void Initial()
        {
            // Step 1 takes the first point of the mirror line and step 2 the second.
            Steps = 2;
            AllowNewPoint = false;
            UseExtendedDataEntry = false;
            AllowObjectSelectionMenu = true;
            base.Initial();
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            // In DGS mode the setup runs only once while the tool stays in progress, because the
            // flag is set at the end.
            if (!ToolInProgressDGS || !IsDGS)
            {
                base.ToolStart(func, drawArea);
                if (!IsDGS)
                {
                    AddAdditionalMenuName("Change.Mirror");
                    if (!ValidInputForm())
                        InputForm = drawArea.FormFactory.CreateForm(ToolType);
                    // The form starts with Copy ticked for Mirror Copy (function 1).
                    InputForm.SetExtraData("CurrentFunction." + (func == "Change.MirrorCopy" ? "1" : "0"));
                    InputForm.SendCommand("InputForm.StoreLocked.True");
                    InputForm.SendCommand("InputForm.LockActive.True");
                    // Starting with a point, image or text selected makes the form default to the
                    // selected entities.
                    if (drawArea.LayerMng.IsEntitySelected(typeof(DrawPoint))
                        || drawArea.LayerMng.IsEntitySelected(typeof(DrawImage))
                        || drawArea.LayerMng.IsEntitySelected(typeof(DrawText)))
                    {
                        InputForm.SendCommand("InputForm.DefaultToSelected.True");
                    }
                    InputShow();
                }
                else
                {
                    addEntities = func == "Change.MirrorCopy";
                }

                // When only lines are selected, a left click is replayed at the last click point
                // so OnMouseUp can take that line as the mirror line.
                if (drawArea.LayerMng.IsSingleTypeSelection()
                    && drawArea.LayerMng.IsEntitySelected(typeof(DrawLine)))
                {
                    PointI point = drawArea.DcmMng.LastClickPoint;
                    OnMouseUp(drawArea, new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0));
                }
                if (IsDGS)
                {
                    if (CurrentStep == 1)
                    {
                        // With nothing selected, the select tip is kept to be shown when the tool
                        // closes.
                        if (drawArea.TheLayers.GetSelectionCount() == 0)
                        {
                            MessageOnToolClose = "DGS.Select.Tip";
                        }
                        drawArea.ShowBalloon("DGS.Select.Line");
                        drawArea.ViewRefresh();
                    }
                }
                else
                {
                    ToolSetFocus(drawArea);
                    InputForm.SendCommand("InputForm.InputChangedSendMessage");
                }
            }
            ToolInProgressDGS = true;
        }

        /// <summary>
        /// Selections are passed on, not handled here.
        /// </summary>
        public override bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint)
        {
            RelayObjectSelection(drawArea, obj);
            return false;
        }

        /// <summary>
        /// Reads the two point numbers and the copy flag from data[1] to data[3]. Store is unlocked
        /// and true is returned only when the read finished and both numbers name existing file
        /// points; a read error reports the failing field and returns false.
        /// </summary>
        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            bool ret = false;
            uint[] datanos = new uint[2];

            // Clears any guide line before re-reading.
            TrackerReset(drawArea);

            int dataIndex = 1;
            try
            {
                datanos[0] = PointValidation(drawArea, 0, data[dataIndex++]);
                datanos[1] = PointValidation(drawArea, 1, data[dataIndex++]);
                addEntities = CommonSettings.CurrentSettings.BooleanValue(data[dataIndex++]);

                dataIndex = 99;

            }
            catch (Exception ex)
            {
                ToolError(dataIndex - 1, ex.Message);
            }
            finally
            {
                if (dataIndex >= 99)
                {
                    if (ValidInputForm() && !InputForm.IsValid("StoreLocked"))
                        InputForm.SendCommand("InputForm.StoreLocked.True");

                    // check if the points exist
                    bool valid = true;
                    if (drawArea.mcd.GetFilePoint(datanos[0]) == null)
                        valid = false;
                    if (drawArea.mcd.GetFilePoint(datanos[1]) == null)
                        valid = false;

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

        /// <summary>
        /// Mirrors across the line from clickPointNos[0] to clickPointNos[1], and does nothing
        /// unless both are file points. Entities in the form's PointSelection list are passed to
        /// CreateRangeSelection first.
        /// </summary>
        private void MirrorSelectionWorker(DrawAreaControl drawArea)
        {
            NewEntityBase newEntityStore = GetPointEntryData(drawArea, new string[] { "" });

            MCfilept pt1 = drawArea.mcd.GetFilePoint(clickPointNos[0]);
            MCfilept pt2 = drawArea.mcd.GetFilePoint(clickPointNos[1]);
            if (pt1 != null && pt2 != null)
            {
                // handle selected points
                ListEntityBase points = null;
                if (ValidInputForm())
                    points = (ListEntityBase)InputForm.GetListEntity("PointSelection");
                if (points != null)
                {
                    // points are selected directly
                    drawArea.CreateRangeSelection(points, true, false, false, "mirror");
                }
                PointD p1 = pt1.GetPointD();
                PointD p2 = pt2.GetPointD();
                // New points get the DGS join code when the drawing is DGS-only, otherwise the
                // default point code from the tool settings.
                newEntityStore.DefaultCode = drawArea.IsDGSMeltaDexOnly ? MC_Constants.DGS_CODE_JOIN_ANY : App.PgmSet.GetToolSettings.DefaultPointCode;

                // The drawing stays locked for the whole mirror; a zero count cancels the undo
                // step so no empty step is recorded, otherwise it is committed.
                using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Mirror.Entity"))
                {
                    int count = CreateMirrorEntities(drawArea, addEntities, false, false, p1, p2, newEntityStore);
                    if (count == 0)
                        UndoRedoManager.CancelAndUnlock(drawArea.DrawingUnLock());
                    else
                        UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                }
                drawArea.LayerMng.UnSelectAll(true);
                if (IsDGS)
                {
                    drawArea.CommandRemoveAnnotation();
                }
                drawArea.PostCommandRebuildDelay();
            }
        }

        /// <summary>
        /// Used in DGS mode right after a line is clicked. It gathers end points of selected lines,
        /// arcs and points; with none, or at most two, everything is selected, so when only the
        /// clicked mirror line (two end points) is selected, the whole drawing is mirrored. The
        /// tool is then cancelled.
        /// </summary>
        public void StorePreload(DrawAreaControl drawArea)
        {
            // Step 0 mirrors nothing.
            if (CurrentStep == 0)
                return;

            bool selectall = true;
            ArrayList points = new ArrayList(256);

            ArrayList all = drawArea.LayerMng.GetAllSelectedEntities();
            if (all != null)
                foreach (Entity element in all)
                {
                    // shouldn't be any points currently selected, but ...
                    if (element is DrawLine || element is Draw2PointArc || element is DrawPoint)
                    {
                        selectall = false;
                        points.Add(element.GetPointD(0));
                        // Lines and arcs add two end points, a point adds one.
                        if (!(element is DrawPoint))
                            points.Add(element.GetPointD(1));
                    }

                }
            if (selectall || points.Count <= 2)
                drawArea.LayerMng.SelectAll();
            MirrorSelectionWorker(drawArea);

            drawArea.ToolCancel();
            drawArea.ResetAfterConsoleSelection();
        }

        /// <summary>
        /// Only commands starting with "NewPoint" mirror, and only after GetInputData succeeds; the
        /// result is false in every case.
        /// </summary>
        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool ret = false;

            if (data[0].StartsWith("NewPoint"))
            {
                if (GetInputData(drawArea, data))
                {
                    MirrorSelectionWorker(drawArea);
                }
            }

            return ret;
        }

        /// <summary>
        /// Step 1 takes the first point, or a whole line: in DGS mode, or when no point was hit,
        /// the line under the cursor gives both end points. Step 2 takes the second point, then
        /// stores at once when the function is empty or moves on otherwise. Guides are reset after
        /// every click.
        /// </summary>
        public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
        {
            PointD docPoint = drawArea.BackTrackOnMouseUpD(e.Location);
            PointI screenPoint = drawArea.BackTrackOnMouseUp(e.Location);
            string[] results = new string[12];
            bool loaddghline = false;

            SetCurrentEditControl(2);
            if (CurrentStep == 1)
            {
                InputDataKey = -1;
                // InputDataKey -1 marks that nothing has been taken from this click yet.
                clickPointNos[0] = SnapGuidePoint(drawArea, screenPoint, ref docPoint, false, true);
                if (IsDGS || NoPointSelected(clickPointNos[0]))
                {
                    Entity entity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
                    if (entity != null)
                    {
                        clickPointNos[0] = entity.GetPointNo(0);
                        clickPointNos[1] = entity.GetPointNo(1);
                        Start = false;
                        InputDataKey = 2;
                        // CheckDirection may swap the two numbers depending on where the line was
                        // clicked.
                        CheckDirection(drawArea, docPoint, ref clickPointNos[0], ref clickPointNos[1]);
                        results[0] = App.PgmSet.IntegerText(clickPointNos[0]);
                        results[1] = App.PgmSet.IntegerText(clickPointNos[1]);
                        loaddghline = true;
                        if (IsDGS)
                        {
                            StorePreload(drawArea);
                        }
                    }
                }
                if (InputDataKey == -1 && ValidOrNewPointSelected(drawArea, clickPointNos[0]))
                {
                    // A snapped number of 0 still passes ValidOrNewPointSelected; the click
                    // position is then snapped and tracked before becoming the start point.
                    if (clickPointNos[0] == 0)
                    {
                        docPoint = SnapClickPoint(drawArea, docPoint);
                        TrackerUpdate(drawArea, CurrentStep, docPoint, clickPointNos[0]);
                    }
                    startPoint.Copy(docPoint);
                    CurrentStep = InputDataKey = 2;
                    results[0] = App.PgmSet.IntegerText(clickPointNos[0]);
                }
                // An unknown point shows a message, and its return becomes the data key that gates
                // the form update below.
                if (NoValidOrNewPointSelected(drawArea, clickPointNos[0]))
                    InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound", -1, ref RefreshInputForm);

                if (ValidInputForm() && !BreakCurrentAction && InputDataKey > -1)
                {
                    InputSetData(results);
                    // A line click has already set both points, so the form moves past the second
                    // field.
                    if (loaddghline)
                    {
                        NextStep();
                    }
                    InputSetFocusToControl(false);
                }
            }
            else if (CurrentStep == 2)
            {
                clickPointNos[1] = SnapGuidePoint(drawArea, screenPoint, ref docPoint, false, true);
                if (ValidOrNewPointSelected(drawArea, clickPointNos[1]))
                {
                    if (clickPointNos[1] == 0)
                        docPoint = SnapClickPoint(drawArea, docPoint);
                    TrackerUpdate(drawArea, CurrentStep, docPoint, clickPointNos[1]);
                    Start = true;
                }
                if (NoValidOrNewPointSelected(drawArea, clickPointNos[1]))
                {
                    InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound", -1, ref RefreshInputForm);
                    if (RefreshInputForm)
                        DestroyCurrentEntity();
                }

                if (ValidInputForm() && InputDataKey > -1 && !BreakCurrentAction)
                {
                    results[0] = App.PgmSet.IntegerText(clickPointNos[0]);
                    results[1] = App.PgmSet.IntegerText(clickPointNos[1]);
                    InputSetData(results);

                    // An empty function stores right away and takes this click as the start point
                    // for the next mirror.
                    if (string.IsNullOrEmpty(Ex))
                    {
                        InputForm.SendCommand("InputForm.Store");
                        startPoint.Copy(docPoint);
                    }
                    else
                    {
                        Start = NextStep();
                        InputSetFocusToControl(false);
                    }
                }
            }
            // cleanup
            TrackerReset(drawArea);
            ActivateInputForm(drawArea);
        }

        /// <summary>
        /// The step follows the form's focused field. DGS mode snaps to lines, otherwise to points;
        /// in step 2, a rubber line is drawn from the first point to the cursor.
        /// </summary>
        public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
        {
            CurrentStep = CurrentEditControl();
            bool outdoor = e.Button == MouseButtons.Left;
            PointD docPoint = drawArea.BackTrackMouseD(e.Location, true, !outdoor);
            PointI screenPoint = drawArea.BackTrackMouse(e.Location, e.IsMouseUsed, !e.IsMouseDown);

            int count = drawArea.GuideMng.Count;
            if (CurrentStep == 1 || IsDGS)
            {
                SnapPoint = IsDGS ? SnapTypeAllowed.LineSnap : SnapTypeAllowed.PointSnap;
                SnapGrid = SnapTypeAllowed.NoSnap;
            }
            else if (CurrentStep == 2)
            {
                SnapPoint = SnapTypeAllowed.PointSnap;
                SnapGrid = SnapTypeAllowed.NoSnap;
            }
            if (CurrentStep == 2)
            {
                TrackerDrawLineMouseMove(drawArea, screenPoint, ref docPoint, clickPointNos[0], clickPointNos[1]);
            }
            else
            {
                if (count == 0)
                    TrackerUpdate(drawArea, 3, new PointD(), 0, false);
                SnapGuidePoint(drawArea, screenPoint, ref docPoint);
            }
            base.OnMouseMove(drawArea, e);
        }

        /// <summary>
        /// Removes the current line and all guide entities; called at the start of GetInputData and
        /// after each click.
        /// </summary>
        public override void TrackerReset(DrawAreaControl drawArea)
        {
            DestroyCurrentEntity();
            TrackerClearGuideEntities(drawArea);
        }

        /// <summary>
        /// Empty, so five-argument tracker updates, such as the handle-3 call in OnMouseMove,
        /// change nothing in this tool.
        /// </summary>
        public override void TrackerUpdate(DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno, bool select)
        {
        }
    }
}
