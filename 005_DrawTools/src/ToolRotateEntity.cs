/*
 * Rotates selected drawing entities about a centre point by an angle, using a transform matrix
 * from the platform. Outside IsDGS mode, a form supplies the centre point, angle, text option and
 * snap option. GetInputData validates them and sets the matrix, and NewEntity builds a range
 * selection and rotates it. Under IsDGS, StorePreload rotates the selection at once, by 90, by a
 * readout angle, or for RotateTo by an angle taken from a line picked in OnMouseUp.
 * RotateSelection applies every transform inside one undo transaction and updates related
 * entities.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using File_MCD;
using Base;
using JaltaRa;
using Base.Drawing;
using ControlBase;
using ControlBase.CaldeLin;
using CommonSettings;

namespace DrawTools
{

    /// <summary>
    /// Rotate Object.
    /// </summary>
    internal class ToolRotateEntity : ToolLine
    {
        /// <summary>
        /// Rotation angle, read from the form's bearing field or set directly by StorePreload.
        /// GetInputData treats an angle of zero as invalid.
        /// </summary>
        double rotateby;
        /// <summary>
        /// When false, a click with no point nearby is still accepted and gives the centre from the
        /// tracked position.
        /// </summary>
        bool pointSnap;
        bool includeText;
        /// <summary>
        /// Set when a click away from any point was accepted, which lets GetInputData use
        /// trackerPoints[0] as the centre.
        /// </summary>
        private bool snapClickAvailable;
        /// <summary>
        /// pts[0] holds the centre point number from the form. After a valid input it is copied to
        /// priorpts and then cleared.
        /// </summary>
        private uint[] pts = new uint[4];
        private uint[] priorpts = new uint[4];
        /// <summary>
        /// Shared transform that ToolStart resets and that GetInputData or StorePreload sets before
        /// RotateSelection applies it.
        /// </summary>
        private Base.MatrixManager matrix = Base.Platform.GetMatrixManager();
        /// <summary>
        /// Set to RotateTo when the tool starts from Draw.RotateTo under IsDGS, which makes
        /// OnMouseUp look for a line on the first click.
        /// </summary>
        private string function = "";

        /// <summary>
        /// ctor for Rotate Object.
        /// </summary>
        /// <param name="Appin">DrawTools.App.AppManager</param>
        public ToolRotateEntity(DrawTools.App.AppManager Appin)
            : base(Appin)
        {
            Initial(Appin);
        }
        /// <summary>
        /// ctor for Rotate Object.
        /// </summary>
        /// <param name="Appin">DrawTools.App.AppManager</param>
        /// <param name="data">tool key word</param>
        /// <param name="type">designates input data device</param>
        public ToolRotateEntity(DrawTools.App.AppManager Appin, string data, int type)
            : base(Appin)
        {
            Initial(Appin);
            Ex = data;
            ToolType = type;
        }

        /// <summary>
        /// Initialize in use
        /// </summary>
        public override void Initial()
        {
            // The base initialisation runs first, so these values override its defaults: three
            // steps, point snapping and no grid snap.
            base.Initial();
            Steps = 3;
            AllowNewPoint = false;
            SnapPoint = SnapTypeAllowed.PointSnap;
            SnapGrid = SnapTypeAllowed.NoSnap;
            AddFirstMenuName("Change.Rotate");
            AllowObjectSelectionMenu = true;
            UseExtendedDataEntry = false;
        }

        /// <summary>
        /// Process start of input for the tool.
        /// <para>-Request UI data from user.</para>
        /// </summary>
        /// <param name="func">tool key word</param>
        /// <param name="drawArea">DrawAreaControl view that tool is to use</param>
        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);
            // The matrix is cleared at every start, so no earlier rotation carries over.
            matrix.Reset();
            if (!IsDGS)
            {
                // The form is created only when Ex is Rotate, with Store locked until GetInputData
                // accepts the input. It defaults to the selection when points, images or text are
                // selected.
                if (Ex == "Rotate")
                {
                    if (!ValidInputForm())
                    {
                        InputForm = drawArea.FormFactory.CreateForm(ToolType);
                        InputForm.SendCommand("InputForm.StoreLocked.True");
                        InputForm.SendCommand("InputForm.LockActive.True");
                        if (drawArea.LayerMng.IsEntitySelected(typeof(DrawPoint)) ||
                            drawArea.LayerMng.IsEntitySelected(typeof(DrawImage)) ||
                            drawArea.LayerMng.IsEntitySelected(typeof(DrawText)))
                            InputForm.SendCommand("InputForm.DefaultToSelected.True");
                    }
                }

                snapClickAvailable = false;
                ToolShowFocusRefresh(drawArea);
            }
            else
            {
                // Under IsDGS, Change.Rotate rotates the selection by 90 at once, Draw.RotateBy
                // uses the DGSReadoutQB value, and Draw.RotateTo waits for a line pick. When
                // nothing is selected, a selection tip is stored to show when the tool closes.
                if (func == "Change.Rotate")
                {
                    if (drawArea.TheLayers.GetSelectionCount() == 0)
                        MessageOnToolClose = "DGS.Select.Tip";

                    StorePreload(drawArea, 90);
                }
                else
                {
                    if (func == "Draw.RotateTo")
                    {
                        CurrentStep = 1;
                        function = "RotateTo";
                        if (drawArea.TheLayers.GetSelectionCount() == 0)
                            MessageOnToolClose = "DGS.Select.Tip";
                        drawArea.ShowBalloon("DGS.Select.Line");
                        drawArea.PostCommandReDrawAll(20);
                    }
                    else
                    {
                        if (func == "Draw.RotateBy")
                        {
                            if (drawArea.TheLayers.GetSelectionCount() == 0)
                                MessageOnToolClose = "DGS.Select.Tip";
                            StorePreload(drawArea, drawArea.DgsMng.DGSReadoutQB);
                        }
                    }
                }
                // Line snapping lets the RotateTo click in OnMouseUp find a line.
                SnapPoint = SnapTypeAllowed.LineSnap;
            }
        }

        /// <summary>
        /// Redraw the current tool screen.
        /// </summary>
        /// <param name="dac">DrawAreaControl view that tool is to use</param>
        public override void ToolReDraw(DrawAreaControl dac)
        {
            base.ToolReDraw(dac);
            // Draws a cross at the stored centre; a zero point counts as no centre.
            if (!trackerPoints[0].IsZero())
            {
                CurrentEntity = null;
                TrackerDrawCross(dac, trackerPoints[0]);
                CurrentEntity = null;
            }
        }

        /// <summary>
        /// Cancel the current tool task.
        /// </summary>
        /// <param name="drawArea">DrawAreaControl view that tool is to use</param>
        /// <param name="func">origin of cancel request</param>
        public override bool ToolCancel(DrawAreaControl drawArea, string func)
        {
            return base.ToolCancel(drawArea, func);
        }

        /// <summary>
        /// Toggle the On Screen Switches
        /// </summary>
        /// <param name="drawArea">DrawAreaControl view that tool is to use</param>
        /// <param name="data">toggling input data</param>
        /// <returns>true if a valid switch input was determined</returns>
        public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
        {
            // A full redraw is posted before the base toggle handles the switch.
            PostReDrawAll(drawArea);
            return base.ToggleSwitch(drawArea, data);
        }

        /// <summary>
        /// Filter and process the input data.
        /// </summary>
        /// <param name="drawArea">DrawAreaControl view that tool is to use</param>
        /// <param name="data">from the InputForm.Stored string argument</param>
        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            bool result = false;
            int e = 1;
            try
            {
                // Fields are read in order: centre point number, bearing, include-text flag and
                // point-snap flag. A failure locks Store and reports the field at e - 1.
                pts[0] = PointValidation(drawArea, 0, data[e++]);
                rotateby = App.PgmSet.BearingValue(data[e++]);
                includeText = CurrentSettings.BooleanValue(data[e++]);
                pointSnap = CurrentSettings.BooleanValue(data[e++]);
                e = 99;
            }
            catch (Exception error)
            {
                if (ValidInputForm())
                    InputForm.SendCommand("InputForm.StoreLocked.True");

                ToolError(e - 1, error.Message);
            }
            finally
            {
                if (e >= 99)
                {
                    if (ValidInputForm() && !InputForm.IsValid("StoreLocked"))
                    {
                        InputForm.SendCommand("InputForm.StoreLocked.True");
                    }
                    bool isvalid = true;
                    double X = 0;
                    double Y = 0;
                    // The centre comes from the stored point if it exists, else from the clicked
                    // tracker position when a free click was accepted. No centre, or a zero angle,
                    // makes the input invalid. For example, a point at east 100, north 200 with
                    // angle 30 sets a rotation of 30 about (100, 200).
                    MCfilept ce = drawArea.mcd.GetFilePoint(pts[0]);
                    if (ce != null)
                    {
                        X = ce.east;
                        Y = ce.north;
                    }
                    // Added one click selection (the first point) and used Cross Snap if not Origin.
                    else if (ce == null && snapClickAvailable)
                    {
                        X = trackerPoints[0].X;
                        Y = trackerPoints[0].Y;
                    }

                    if ((ce == null && !snapClickAvailable) ||
                            SurveyMaths.iszero(rotateby) == true)
                    {
                        isvalid = false;
                    }

                    if (isvalid)
                    {
                        trackerPoints[0].Copy(X, Y);
                        matrix.SetRotation(X, Y, rotateby);
                        // After a valid input, the point numbers move to priorpts and pts is
                        // cleared for the next entry.
                        Utility.ArrayCopy(pts, priorpts);
                        Utility.ArrayClear(pts);
                    }

                    if (ValidInputForm())
                    {
                        // Store stays locked while the input is invalid and is unlocked once it is
                        // valid.
                        InputForm.SendCommand("InputForm.StoreLocked." + (!isvalid ? "True" : "False"));
                        InputSetFocusToControl(false);
                    }
                    result = isvalid;
                }
            }
            return result;
        }
        private void StorePreload(DrawAreaControl drawArea, double rot)
        {
            rotateby = rot;
            bool Something = true;
            // Related points are added to the selection unless IsDGS is false and
            // App.IsDGSValronia is true.
            if (IsDGS || !App.IsDGSValronia)
                drawArea.LayerMng.TheLayers.SelectRelatedPoints(drawArea.LayerMng);
            PointD rotatePoint = new PointD(0, 0);
            ArrayList points = new ArrayList(256);
            // Something stays true unless a line, arc or point is selected. Only selected points
            // contribute to the centre.
            ArrayList l = drawArea.LayerMng.GetAllSelectedEntities();
            if (l != null)
            {
                foreach (Entity o in l)
                {
                    if (o is DrawLine || o is Draw2PointArc || o is DrawPoint)
                    {
                        Something = false;
                        if (o is DrawPoint)
                        {
                            points.Add(o.GetPointD(0));
                        }
                    }
                }
            }
            DrawTools.App.AppManager.WaitIfDrawingOrBuildLocked();
            // With at least two selected points, the centre is the one MCheader reports for their
            // extents. Otherwise it is the pan manager's MandrelTargetPoint, and everything is
            // selected before rotating.
            if (!Something && points.Count > 1)
            {
                MCheader hd = new MCheader();
                hd.SetJobDefaults();
                foreach (PointD p in points)
                {
                    hd.CheckExtents(p);
                }
                hd.GetCentreWorld(rotatePoint);
            }
            else
            {
                rotatePoint.Copy(drawArea.DcmMng.PanMng.MandrelTargetPoint);
                drawArea.LayerMng.SelectAll();
            }
            // The rotation is applied at once. The selection is then cleared, the tool cancelled
            // and a delayed rebuild posted.
            matrix.SetRotation(rotatePoint.X, rotatePoint.Y, rotateby);
            int hit = 0;
            RotateSelection(drawArea, "Rotate", ref hit);
            drawArea.LayerMng.UnSelectAll(true);
            drawArea.DrawingUnLock();
            drawArea.ToolCancel();
            drawArea.ResetAfterConsoleSelection();
            drawArea.PostCommandRebuildDelay();
        }
        /// <summary>
        /// Valid input, create the object.
        /// </summary>
        /// <param name="drawArea">DrawAreaControl view that tool is to use</param>
        /// <param name="data">from the InputForm.Stored string argument</param>
        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool ret = false;
            int hit = 0;

            // Only a Rotate command with valid input goes further, and the range built from the
            // form's point selection must hold at least one entity before rotating.
            if (data[0] == "Rotate" && GetInputData(drawArea, data))
            {
                ListEntityBase lpt = (ListEntityBase)InputForm.GetListEntity("PointSelection");
                if (lpt != null)
                {
                    if (drawArea.CreateRangeSelection(lpt, includeText) > 0)
                        ret = RotateSelection(drawArea, data[0], ref hit);
                }
            }
            // Success is judged by hit: any transformed object triggers a rebuild and closes the
            // form. If none were transformed, Store is locked and a selection-not-found message is
            // shown.
            if (hit > 0)
            {
                drawArea.PostCommandRebuild();
                if (ValidInputForm())
                    InputForm.Close();
            }
            else
            {
                if (ValidInputForm())
                    InputForm.SendCommand("InputForm.StoreLocked.True");

                DisplayMessage(drawArea, "mc.Error.SelectionNotFound");
            }

            return ret;
        }

        private bool RotateSelection(DrawAreaControl drawArea, string func, ref int hit)
        {
            // Scale is forced to 1 so the matrix only rotates.
            matrix.tscale = 1;
            matrix.SetUnityScale(true);
            using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), func))
            {
                // When App.IsDGSMeltaDexOnly is true, the setup point is reset around the
                // transform, with true before it and false after it.
                if (App.IsDGSMeltaDexOnly)
                    drawArea.DrawingMng.ResetSetupPoint(drawArea, true, false);
                // PointsUpdated is cleared, then filled by the transform and used to update
                // entities related to the moved points. hit is passed by ref and accumulates the
                // number of transformed objects.
                this.ClearPointsUpdated();
                hit += drawArea.LayerMng.TransformSelectedObjects(matrix, PointsUpdated, drawArea.DocMng.GetValidFullFileName());
                drawArea.UpdateRelatedEntities(PointsUpdated);
                if (App.IsDGSMeltaDexOnly)
                    drawArea.DrawingMng.ResetSetupPoint(drawArea, false, false);
                UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
            }
            return true;
        }

        /// <summary>
        /// Handler for the MouseUp event.
        /// <para>-Request the next sub task input from the UI.</para>
        /// <para>-Redraw</para>
        /// </summary>
        /// <param name="drawArea">drawing canvas area</param>
        /// <param name="e">event structure</param>
        public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
        {
            PointD track = drawArea.BackTrackOnMouseUpD(e.Location, e.IsMouseDown);
            PointI screenPt = drawArea.BackTrackOnMouseUp(e.Location, e.IsMouseDown);
            uint firstNewPointNo = 0;
            string[] ids = new string[10];
            SetCurrentEditControl();

            if (CurrentStep == 1)
            {
                // Step 1 snaps the click to a point; a returned point number of zero means no
                // point was found.
                clickPointNos[0] = 0;
                firstNewPointNo = clickPointNos[0] = SnapGuidePoint(drawArea, screenPt, ref track, false);
                if (BreakCurrentAction == false)
                {
                    if (IsDGS && this.function == "RotateTo")
                    {
                        double ang = 0;
                        double dist = 0;
                        SortedList<long, bool> l = drawArea.LayerMng.GetAllSelectedEntityIds();
                        // RotateTo takes the picked line's end points and direction, folds the
                        // angle above 179.999 back by 180, and rotates by 90 - ang. For example,
                        // 30 gives 60, 120 gives -30 and 200 folds to 20, giving 70.
                        Entity e1 = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
                        if (e1 != null)
                        {
                            clickPointNos[0] = e1.GetPointNo(0);
                            clickPointNos[1] = e1.GetPointNo(1);
                            Start = false;
                            InputDataKey = 2;
                            CheckDirection(drawArea, track, ref clickPointNos[0], ref clickPointNos[1], ref ang, ref dist);
                            rotateby = 0;
                            if (ang > 179.999)
                            {
                                ang -= 180;
                            }
                            if (ang > -0.001 && ang < 90.001)
                                rotateby = 90 - ang;
                            else if (ang > 89.999 && ang < 180.001)
                                rotateby = -(ang - 90);
                            // The picked line stays selected only if it was already selected
                            // together with other entities. Otherwise it is deselected before
                            // StorePreload rotates the selection.
                            if (l != null && l.Count > 0 && !(l.Count == 1 && l.Keys[0] == e1.ID))
                            {
                                if (l.ContainsKey(e1.ID) == false)
                                    e1.Selected = false;
                            }
                            else
                            {
                                e1.Selected = false;
                            }
                            this.StorePreload(drawArea, rotateby);
                            return;
                        }
                    }
                    // When no point was found and pointSnap is off, the click position becomes the
                    // centre and snapClickAvailable lets GetInputData accept it. With pointSnap
                    // on, an error is shown instead.
                    if (clickPointNos[0] == 0)
                    {
                        if (pointSnap == false)
                        {
                            snapClickAvailable = true;
                            trackerPoints[0].Copy(track);
                            ids[CurrentStep - 1] = "null";
                        }
                        else
                        {
                            InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");
                        }
                    }
                    else
                    {
                        // The snapped point number is passed to the form as text in the slot for
                        // this step.
                        ids[CurrentStep - 1] = App.PgmSet.IntegerText(firstNewPointNo);
                    }
                }
            }

            if (BreakCurrentAction == false)
            {
                // For input keys 1 to 4, the step advances and the ids are pushed into the form.
                if (ValidInputForm() && InputDataKey > 0 && InputDataKey < 5)
                {
                    NextStep();
                    InputDataKey = CurrentStep;
                    InputSetData(ids);
                }

                if (RefreshInputForm)
                {
                    // When the form needs a refresh at key 2, the tool is cancelled before the
                    // redraw and the focus update.
                    if (InputDataKey == 2)
                        ToolCancel(drawArea);

                    base.ToolReDraw(drawArea);

                    if (ValidInputForm())
                        InputSetFocusToControl(InputDataKey);
                }

                ToolReDraw(drawArea);
            }
            // The break flag is reset after every release, so it affects only the current click.
            BreakCurrentAction = false;
        }

        /// <summary>
        /// Handler for the MouseMove event.
        /// <para>- At the first stage and while no persistant tracker point is stored, show the nearest point.</para>
        /// <para>-set new CurrentEntity and reDraw.</para>
        /// </summary>
        /// <param name="drawArea">drawing canvas area</param>
        /// <param name="e">event structure</param>
        public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
        {
            SetCursor(drawArea);
            SnapGrid = SnapTypeAllowed.NoSnap;
            PointD track = drawArea.BackTrackMouseD(e.Location, e.IsMouseUsed, !e.IsMouseDown);
            PointI screenPt = drawArea.BackTrackMouse(e.Location, e.IsMouseUsed, !e.IsMouseDown);

            // On every move, CurrentStep is taken from the form's current edit control, the
            // current entity is discarded, and the view is refreshed after snapping.
            CurrentStep = CurrentEditControl();
            DestroyCurrentEntity();
            SnapGuidePoint(drawArea, screenPt, ref track);
            drawArea.ViewRefreshRequired = true;
            drawArea.ViewRefresh();
        }
    }
}
