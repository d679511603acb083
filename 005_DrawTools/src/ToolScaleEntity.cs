/*
 * Scales selected drawing entities about a base point by a typed factor. A click in step 1 either
 * snaps to a point number or, with point snapping off, records a free click in trackerPoints[0]
 * and sets snapClickAvailable. GetInputData reads the form fields, resolves the base point from
 * the point number or that click, and loads the scale into matrix. NewEntity then selects the
 * entities named in the form and transforms them with matrix inside one undo step. ToolStart
 * resets matrix and the free-click flag, so each run needs its own base point.
 */
using System;
using Base;
using Base.Drawing;
using JaltaRa;
using ControlBase;
using ControlBase.CaldeLin;

using CommonSettings;
using ResourcesBase;
using File_MCD;

namespace DrawTools
{
    class ToolScaleEntity : ToolLine
    {
        double scaleInput;              // Input dialog controls for Change|Scale command
        bool pointSnap;
        bool includeText;
        /// <summary>
        /// Set when a non-snapped click has been accepted as the base point. GetInputData uses
        /// trackerPoints[0] only while this is true.
        /// </summary>
        bool snapClickAvailable;
        /// <summary>
        /// Only pts[0], the base point number, is filled. After a successful read it is copied to
        /// priorpts and cleared.
        /// </summary>
        uint[] pts = new uint[4];
        uint[] priorpts = new uint[4];

        MatrixManager matrix = Platform.GetMatrixManager();
        
        public ToolScaleEntity(DrawTools.App.AppManager Appin) : base(Appin) { }

        public ToolScaleEntity(DrawTools.App.AppManager Appin, string data, int type) : base(Appin)
        {
            Ex = data;
            ToolType = type;
        }

        public override void Initial()
        {
            base.Initial();
            this.Steps = 3;
            AddFirstMenuName("Change.Scale");
            AllowNewPoint = false;
            SnapPoint = SnapTypeAllowed.PointSnap;
            SnapGrid = SnapTypeAllowed.NoSnap;
            AllowObjectSelectionMenu = true;
            UseExtendedDataEntry = false;
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);

            // The form is created only when none is valid. DefaultToSelected is sent when a point,
            // image or text entity is already selected.
            if (Ex == "Scale" && !ValidInputForm())
            {
                InputForm = drawArea.FormFactory.CreateForm(this.ToolType);
                InputForm.SendCommand("InputForm.StoreLocked.True");
                InputForm.SendCommand("InputForm.LockActive.True");

                if (drawArea.LayerMng.IsEntitySelected(typeof(DrawPoint)) ||
                    drawArea.LayerMng.IsEntitySelected(typeof(DrawImage)) ||
                    drawArea.LayerMng.IsEntitySelected(typeof(DrawText)))
                    InputForm.SendCommand("InputForm.DefaultToSelected.True");
            }

            // Clears any scale from an earlier run and forgets any previous free click.
            matrix.Reset();
            snapClickAvailable = false;
            this.ToolShowFocusRefresh(drawArea);
        }

        public override void ToolReDraw(DrawAreaControl dac)
        {
            base.ToolReDraw(dac);

            // A zero tracker point means no base point has been set yet, so no cross is drawn.
            if (!trackerPoints[0].IsZero())
            {
                CurrentEntity = null;
                TrackerDrawCross(dac, trackerPoints[0], false);
                CurrentEntity = null;
            }
        }

        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            bool finished = false;
            // Field 0 holds the command key, so input fields start at index 1. Each data[i++] has
            // already advanced i when its parse throws, so i - 1 names the failing field. For
            // example, a bad scale in data[2] leaves i at 3, and the error goes to field 2.
            int i = 1;

            try
            {
                pts[0] = PointValidation(drawArea, 0, data[i++]);
                scaleInput = this.App.PgmSet.NumberValue(data[i++]);
                includeText = CommonSettings.CurrentSettings.BooleanValue(data[i++]);
                pointSnap = CommonSettings.CurrentSettings.BooleanValue(data[i++]);

                // 99 marks that every field parsed, and the finally block acts only in that case.
                i = 99;
            }
            catch (Exception e)
            {
                if (ValidInputForm())
                    InputForm.SendCommand("InputForm.StoreLocked.True");
                ToolError(i - 1, e.Message);
            }
            finally
            {
                if (i >= 99)
                {
                    MCfilept point;
                    bool rc = true;

                    if (ValidInputForm())
                        InputForm.SendCommand("InputForm.StoreLocked.True");

                    double east = 0; double north = 0;
                    // A point number that names a file point takes priority. The free click is
                    // used only when it does not.
                    point = drawArea.mcd.GetFilePoint(pts[0]);
                    if (point != null)
                    {
                        east = point.east;
                        north = point.north;
                    }
                    else if (point == null && snapClickAvailable)
                    {
                        east = trackerPoints[0].X;
                        north = trackerPoints[0].Y;
                    }

                    // Fails when there is no base point at all, or when SurveyMaths.iszero counts
                    // the scale as zero, which would collapse everything onto the base point.
                    if ((point == null && !snapClickAvailable) || SurveyMaths.iszero(scaleInput))
                        rc = false;

                    if (rc)
                    {
                        // The tracker is moved to the resolved base point so that ToolReDraw draws
                        // the cross there.
                        trackerPoints[0].Copy(east, north);
                        matrix.SetScale(east, north, scaleInput);

                        // Store input and clear while Repeat valid
                        Utility.ArrayCopy(pts, priorpts);
                        Utility.ArrayClear(pts);
                    }

                    if (ValidInputForm())
                    {
                        // StoreLocked is left True after a failure and set to False after success.
                        InputForm.SendCommand("InputForm.StoreLocked." + (!rc ? "True" : "False"));
                        InputSetFocusToControl(false);
                    }
                    finished = rc;
                }
            }
            return finished;
        }

        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool rc = false;
            int cnt = 0;

            // GetInputData must succeed first, because it sets includeText and the matrix used
            // below.
            if (data[0] == "Scale" && GetInputData(drawArea, data))
            {
                ListEntityBase set = (ListEntityBase)InputForm.GetListEntity("PointSelection");
                // CreateRangeSelection selects the entities in the form's point selection,
                // including text only when includeText is set. A count of zero leaves rc false.
                if (set != null &&
                    drawArea.CreateRangeSelection(set, includeText) > 0)
                {
                    if (App.IsDGSMeltaDexOnly)
                        drawArea.LayerMng.UnSelectZeroPoint(drawArea.MCDMng);

                    rc = true;
                    // The transform and the update of related entities run between StartAndLock
                    // and CommitAndUnlock, so they form one undo step named by the command key.
                    using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), data[0]))
                    {
                        ClearPointsUpdated();
                        // PointsUpdated is cleared first and filled by the transform. It is then
                        // passed on so that entities depending on moved points are updated.
                        cnt += drawArea.LayerMng.TransformSelectedObjects(matrix, PointsUpdated, drawArea.DocMng.GetValidFullFileName());
                        drawArea.UpdateRelatedEntities(PointsUpdated);
                        UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                    }
                }
            }

            // Any run that transformed nothing, including one with failed input, keeps the form
            // and shows the selection error. Success rebuilds the drawing and closes the form.
            if (cnt > 0)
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
            return rc;
        }

        public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
        {
            PointD worldPoint = drawArea.BackTrackMouseD(e.Location);
            PointI screenPoint = new PointI(e.Location);
            uint ptno = 0;
            string[] dataout = new string[10];

            SetCurrentEditControl();
            // Only step 1, the base point, takes a click. The scale is typed.
            if (CurrentStep == 1)
            {
                clickPointNos[0] = 0;
                // Slot 0 is reset before snapping so that a stale number is not left when nothing
                // snaps.
                ptno = clickPointNos[0] = SnapGuidePoint(drawArea, screenPoint, ref worldPoint, false);
                if (!BreakCurrentAction)
                {
                    if (clickPointNos[0] == 0)
                    {
                        // With point snapping off, a click away from any point becomes the base
                        // point, and its field gets the text "null" in place of a number. With
                        // snapping on, such a click is refused with an error.
                        if (!pointSnap)
                        {
                            snapClickAvailable = true;
                            trackerPoints[0].Copy(worldPoint);
                            dataout[CurrentStep - 1] = "null";
                        }
                        else
                            InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");
                    }
                    else
                        dataout[CurrentStep - 1] = this.App.PgmSet.IntegerText(ptno);
                }
            }

            if (!BreakCurrentAction)
            {
                // Advances only while InputDataKey is 1 to 4, then moves the form to the new step
                // and fills in the clicked value.
                if (ValidInputForm() && InputDataKey > 0 && InputDataKey < 5)
                {
                    NextStep();
                    InputDataKey = CurrentStep;
                    InputSetData(dataout);
                }

                if (RefreshInputForm)
                {
                    // Step 2 is the scale field, typed not clicked: this cancel clears only the
                    // click tracker and guides; the form and the clicked base point stay.
                    if (InputDataKey == 2)
                        ToolCancel(drawArea);

                    base.ToolReDraw(drawArea);
                    if (ValidInputForm())
                        InputSetFocusToControl(InputDataKey);
                }

                ToolReDraw(drawArea);

            }
            // Reset here so that the next click is processed normally.
            BreakCurrentAction = false;

        }

        public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
        {
            SetCursor(drawArea);
            SnapGrid = SnapTypeAllowed.NoSnap;
            PointD worldPoint = drawArea.BackTrackMouseD(e.Location);
            PointI screenPoint = new PointI(e.Location);
            // The step follows the form's active control, so moving between fields changes what
            // the next click does.
            CurrentStep = CurrentEditControl();

            DestroyCurrentEntity();
            SnapGuidePoint(drawArea, screenPoint, ref worldPoint);
            drawArea.ViewRefreshRequired = true;
            drawArea.ViewRefresh();
        }
    }
}
