/*
 * Moves, rotates and scales the selected entities with a transform matrix. The matrix is built
 * either from four picked points or from two points plus a typed rotation and scale. GetInputData
 * reads point numbers 0 to 3, scale, rotation and two flags, builds the shared matrix and writes
 * back the scale and rotation it actually produced. NewEntity validates again and passes the
 * matrix to TransformEntities. The mouse handlers fill the point fields in turn. In steps 2 and 4
 * a rubber-band line runs from pts[0] or pts[2], which ptsFrom keeps.
 */
using System;
using JaltaRa;
using Base;
using Base.Drawing;
using File_MCD;

namespace DrawTools
{
    class ToolTransformEntity : ToolLine
    {
        /// <summary>
        /// Typed value at first, then replaced by the scale calc_transform returns.
        /// </summary>
        double scale = 0;
        /// <summary>
        /// Typed rotation, replaced by the transform's rotation converted with SurveyMaths.degrees.
        /// </summary>
        double rotation = 0;
        bool unityScale = false;
        bool includeText = false;
        /// <summary>
        /// Point numbers in form order, cleared once a matrix is built from them.
        /// </summary>
        uint[] pts = new uint[4];
        /// <summary>
        /// pts[0] and pts[2], kept as the anchors for the rubber-band lines in steps 2 and 4.
        /// </summary>
        uint[] ptsFrom = new uint[2];
        /// <summary>
        /// Point numbers used for the last built matrix; a difference from pts triggers a rebuild.
        /// </summary>
        uint[] priorpts = new uint[4];
        /// <summary>
        /// Shared by GetInputData, which builds it, and NewEntity, which applies it.
        /// </summary>
        Base.MatrixManager matrix = Base.Platform.GetMatrixManager();

        public ToolTransformEntity(App.AppManager Appin)
            : base(Appin)
        {
            Initial(Appin);
        }

        public ToolTransformEntity(App.AppManager Appin, string data, int type)
            : base(Appin)
        {
            Initial(Appin);
            Ex = data;
            ToolType = type;
        }

        /// <summary>
        /// Allows nine steps; OnMouseUp wraps step 9 back to 1.
        /// </summary>
        public override void Initial()
        {
            base.Initial();
            Steps = 9;
            AddFirstMenuName("Change.Transform");
            AllowNewPoint = false;
            SnapPoint = SnapTypeAllowed.PointSnap;
            SnapGrid = SnapTypeAllowed.NoSnap;
            AllowObjectSelectionMenu = true;
            UseExtendedDataEntry = false;
        }

        /// <summary>
        /// The form is made only for "Transform". It defaults to the selection when points, images
        /// or text are selected.
        /// </summary>
        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);
            if ((Ex == "Transform") && !ValidInputForm())
            {
                InputForm = drawArea.FormFactory.CreateForm(ToolType);
                InputForm.SendCommand("InputForm.StoreLocked.True");
                InputForm.SendCommand("LockActive.True");
                if (drawArea.LayerMng.IsEntitySelected(typeof(DrawPoint)) || drawArea.LayerMng.IsEntitySelected(typeof(DrawImage)) || drawArea.LayerMng.IsEntitySelected(typeof(DrawText)))
                {
                    InputForm.SendCommand("InputForm.DefaultToSelected.True");
                }
            }
            InputShow();
            ToolSetFocus(drawArea);
        }

        /// <summary>
        /// Launches Processor for changes in Input data.
        /// </summary>
        /// <param name="drawArea">Draw area.</param>
        /// <param name="data">Data.</param>
        public override bool InputChanged(DrawAreaControl drawArea, string[] data)
        {
            bool ret = false;
            if (GetInputData(drawArea, data))
            {
                ret = true;
            }
            return ret;
        }
        /// <summary>
        /// Validates Input data changes.
        /// </summary>
        /// <param name="data">Data.</param>
        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            bool ret = false;
            bool changed = false;
            int k = 1;
            try
            {
                pts[0] = PointValidation(drawArea, 0, data[k++]);
                pts[1] = PointValidation(drawArea, 1, data[k++]);
                pts[2] = PointValidation(drawArea, 2, data[k++]);
                pts[3] = PointValidation(drawArea, 3, data[k++]);
                changed = !Utility.ArrayContentsEqual(pts, priorpts);
                if (changed || InputForm.IsValid("StoreLocked"))
                {
                    try
                    {
                        scale = App.PgmSet.NumberValue(data[k++]);
                    }
                    catch
                    {
                    }
                    try
                    {
                        rotation = App.PgmSet.BearingValue(data[k++]);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    scale = App.PgmSet.NumberValue(data[k++]);
                    rotation = App.PgmSet.BearingValue(data[k++]);
                }
                unityScale = CommonSettings.CurrentSettings.BooleanValue(data[k++]);
                includeText = CommonSettings.CurrentSettings.BooleanValue(data[k++]);
                k = 99;
            }
            catch (Exception ex)
            {
                if (ValidInputForm()) InputForm.SendCommand("InputForm.StoreLocked.True");
                ToolError(k - 1, ex.Message);
            }
            finally
            {
                // The calculation runs only after every field parsed.
                if (k >= 99 /* Previous step worked if k = 99 */)
                {
                    ptsFrom[0] = pts[0];
                    ptsFrom[1] = pts[2];
                    bool locked = InputForm.IsValid("StoreLocked");
                    bool success = true;
                    MCfilept[] fePoint = new MCfilept[4];
                    for (int i = 0; i < pts.Length; i++)
                    {
                        fePoint[i] = drawArea.mcd.GetFilePoint(pts[i]);
                        if (fePoint[i] == null)
                        {
                            success = false;
                        }
                    }
                    // With points 0 and 2 present and 1 and 3 missing, the typed rotation and
                    // scale are used. Four points that compare equal also fall back to that mode
                    // instead of the four-point fit.
                    bool allthesame = false;
                    if (!success)
                    {
                        if ((fePoint[0] != null) && (fePoint[2] != null) && (fePoint[1] == null) && (fePoint[3] == null))
                        {
                            allthesame = true;
                        }
                    }
                    else if ((fePoint[0] == fePoint[1]) && (fePoint[0] == fePoint[2]) && (fePoint[0] == fePoint[3]))
                    {
                        allthesame = true;
                        success = false;
                    }
                    double drot = matrix.tes;
                    double dsc = matrix.tscale;
                    // "InputChanged2" forces a rebuild even when the point numbers did not change.
                    if (data[0] == "InputChanged2")
                    {
                        changed = true;
                    }
                    if (changed || InputForm.IsValid("StoreLocked"))
                    {
                        if (ValidInputForm() && !InputForm.IsValid("StoreLocked"))
                        {
                            InputForm.SendCommand("InputForm.StoreLocked.True");
                        }
                        if (success || allthesame)
                        {
                            if (success)
                            {
                                matrix.SetAllPoints(new double[8] { fePoint[0].east, fePoint[0].north, fePoint[1].east, fePoint[1].north, fePoint[2].east, fePoint[2].north, fePoint[3].east, fePoint[3].north });
                            }
                            else if (allthesame)
                            {
                                matrix.SetRotationAndScale(new double[4] { fePoint[0].east, fePoint[0].north, fePoint[2].east, fePoint[2].north }, rotation, scale);
                            }
                            Utility.ArrayCopy(pts, priorpts);
                            Utility.ArrayClear(pts);
                            // The typed rotation and scale go in as preferences. calc_transform
                            // returns the scale and gives back the rotation in drot, which is
                            // converted with SurveyMaths.degrees before it is stored and shown.
                            drot = rotation;				// Prefered rotation
                            dsc = scale;					// Prefered scales
                            matrix.tscale = scale = matrix.calc_transform(ref drot, ref dsc);	// Return actual scales, and rotation
                            matrix.rotation = rotation = SurveyMaths.degrees(drot);
                            string[] ansvalues = new string[10];
                            ansvalues[4] = App.PgmSet.NumberText(scale, 8);
                            ansvalues[5] = App.PgmSet.BearingText(rotation);
                            if (ValidInputForm())
                            {
                                // Scale is enabled for the update and disabled again when unity
                                // scale is set.
                                InputForm.SetExtraData("EnableScale");
                                InputForm.SendCommand("InputForm.StoreLocked.False");
                                InputSetData(ansvalues);
                                if (unityScale)
                                    InputForm.SetExtraData("DisableScale");
                                if (locked)
                                {
                                    InputSetFocusToControl(false);
                                }
                            }
                        }
                        else if ((pts[0] != 0) || (pts[2] != 0))
                        {
                            FocusOnError = false;
                            ToolError(5, "Not Enough Data for Calculations");
                        }
                    }
                    else if (!InputForm.IsValid("StoreLocked") && (success || allthesame))
                    {
                        if (matrix.tscale.ToString() != scale.ToString() ||
                            !SurveyMaths.issamebearing(matrix.rotation, SurveyMaths.degrees(rotation)))
                        {
                            matrix.SetRotationAndScale(new double[4] { fePoint[0].east, fePoint[0].north, fePoint[2].east, fePoint[2].north }, rotation, scale);
                            drot = rotation;				// Prefered rotation
                            dsc = scale;					// Prefered scales
                            matrix.tscale = matrix.calc_transform(ref drot, ref dsc);	// Return actual scales, and rotation
                        }
                    }
                    // True whenever every field parsed, even if no matrix was built.
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Applies the matrix only for the "Transform" message after fresh validation. A positive
        /// result rebuilds the view and closes the form. Otherwise the form is relocked and a
        /// selection-not-found message is shown.
        /// </summary>
        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool ret = false;
            int OK = 0;
            // Validate Data.
            if (data[0] == "Transform" && GetInputData(drawArea, data))
            {
                OK = TransformEntities(drawArea, matrix, data[0], unityScale, includeText, 0d);
            }
            if (OK > 0)
            {
                drawArea.PostCommandRebuild();
                if (ValidInputForm())
                {
                    InputForm.Close();
                }
                ret = true;
            }
            else
            {
                if (ValidInputForm())
                    InputForm.SendCommand("InputForm.StoreLocked.True");
                DisplayMessage(drawArea, "mc.Error.SelectionNotFound");
            }
            return ret;
        }

        /// <summary>
        /// Steps 1, 3 and 9 snap a from point, and step 9 wraps back to step 1. Steps 2 and 4 snap
        /// a to point. Keys 1 to 4 write the snapped number into form slot InputDataKey - 1; for
        /// example, key 3 fills slot 2, which is the second from point.
        /// </summary>
        public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
        {
            PointD mousePosi = drawArea.BackTrackMouseD(e.Location);
            PointI iPos = new PointI(e.Location);
            uint ptno = 0;
            string[] ansvalues = new string[10];

            SetCurrentEditControl();
            if (CurrentStep == 1 || CurrentStep == 9 || CurrentStep == 3)
            {
                clickPointNos[0] = 0;
                ptno = clickPointNos[0] = SnapGuidePoint(drawArea, iPos, ref mousePosi);
                if (!BreakCurrentAction)
                {
                    if (clickPointNos[0] == 0)
                    {
                        InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");
                    }
                    else if (CurrentStep == 9)
                    {
                        InputDataKey = CurrentStep = 1;
                    }
                }
            }
            else if (CurrentStep == 2 || CurrentStep == 4)
            {
                ptno = clickPointNos[1] = SnapGuidePoint(drawArea, iPos, ref mousePosi);
                if (!BreakCurrentAction && clickPointNos[1] == 0)
                {
                    InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");
                    DestroyCurrentEntity();
                }
            }
            if (!BreakCurrentAction)
            {
                if (ValidInputForm() && InputDataKey > 0 && InputDataKey < 5)
                {
                    ansvalues[InputDataKey - 1] = App.PgmSet.IntegerText(ptno);
                    NextStep();
                    InputDataKey = CurrentStep;
                    InputSetData(ansvalues);
                    RefreshInputForm = true;
                }
                if (RefreshInputForm)
                {
                    // Key 5, reached after the fourth point, calls ToolCancel before the redraw.
                    if (InputDataKey == 5)
                    {
                        ToolCancel(drawArea);
                    }
                    base.ToolReDraw(drawArea);
                    if (ValidInputForm())
                        InputSetFocusToControl(InputDataKey);
                    ToolReDraw(drawArea);
                }
            }
            // Reset on every release so a broken action does not carry into the next click.
            BreakCurrentAction = false;
        }

        /// <summary>
        /// In steps 2 and 4 the rubber band starts at the from point of that pair, ptsFrom[0] or
        /// ptsFrom[1]. In other steps any line is removed and only point snapping is shown.
        /// </summary>
        public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
        {
            SetCursor(drawArea);
            SnapGrid = SnapTypeAllowed.NoSnap;
            PointD mousePosi = drawArea.BackTrackMouseD(e.Location);
            PointI iPos = new PointI(e.Location);
            CurrentStep = CurrentEditControl();
            if (CurrentStep == 2 || CurrentStep == 4)
            {
                if (CurrentStep == 2)
                {
                    clickPointNos[0] = ptsFrom[0];
                }
                else if (CurrentStep == 4)
                {
                    clickPointNos[0] = ptsFrom[1];
                }
                if (CurrentEntity == null)
                {
                    if (clickPointNos[0] > 0)
                    {
                        MCfilept fePoint = drawArea.mcd.GetFilePoint(clickPointNos[0]);
                        if (fePoint != null && fePoint.IsValid())
                            startPoint.Copy(fePoint.GetPointD());
                        TrackerUpdate(drawArea, 1, startPoint, clickPointNos[0], false);
                    }
                }
                else
                {
                    uint prior = CurrentEntity.GetPointNo(LINE_FROM);
                    if (prior != clickPointNos[0] && prior != this.App.PgmSet.NEWPOINT && clickPointNos[0] != 0)
                    {
                        MCfilept fePoint = drawArea.mcd.GetFilePoint(clickPointNos[0]);
                        if (fePoint != null)
                            CurrentEntity.SetPoint(LINE_FROM, clickPointNos[0], fePoint);
                    }
                }
                if (CurrentEntity != null)
                {
                    SnapGuidePoint(drawArea, CurrentEntity, ToPointHandleLine, iPos, ref mousePosi);
                }
                else
                {
                    SnapGuidePoint(drawArea, iPos, ref mousePosi);
                }
            }
            else
            {
                DestroyCurrentEntity();
                SnapGuidePoint(drawArea, iPos, ref mousePosi);
            }
            drawArea.ViewRefresh();
        }
    }
}
