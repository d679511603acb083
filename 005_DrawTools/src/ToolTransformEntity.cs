/*
 * Transforms selected entities with a scale and rotation that the shared matrix manager works out
 * from point pairs. The four point numbers come from the form or from mouse clicks; GetInputData
 * reads them, chooses a full four-point fit or a two-point fit with the form's rotation and scale,
 * and sends the computed scale and rotation back to the form. NewEntity re-reads the form and
 * hands the matrix to TransformEntities. OnMouseUp and OnMouseMove step through the point fields
 * and draw rubber-band lines from each pair's first point.
 */
using System;
using Base;
using Base.Drawing;
using JaltaRa;
using File_MCD;
using CommonSettings;
using ControlBase.CaldeLin;
using DrawTools.App;

namespace DrawTools
{
    class ToolTransformEntity : ToolLine
    {
        /// <summary>
        /// Scale and rotation read from the form or computed by the matrix. After a fit, rotation
        /// holds the matrix angle converted by SurveyMaths.degrees.
        /// </summary>
        private double scale;
        private double rotation;
        private bool unityScale = false;
        private bool includeText = false;

        /// <summary>
        /// The four form point numbers. pts[0] and pts[2] are the first points of each pair and
        /// pts[1] and pts[3] their partners, as ptsFrom shows.
        /// </summary>
        private uint[] pts = new uint[4];
        /// <summary>
        /// Point numbers that the rubber-band lines start from: pts[0] for step 2 and pts[2] for
        /// step 4.
        /// </summary>
        private uint[] ptsFrom = new uint[2];
        /// <summary>
        /// The point numbers from the last successful fit, used to detect a change.
        /// </summary>
        private uint[] priorpts = new uint[4];

        /// <summary>
        /// The matrix state is kept across calls, and its previous tscale and tes seed each
        /// recalculation.
        /// </summary>
        private MatrixManager matrix = Platform.GetMatrixManager();

        public ToolTransformEntity(AppManager Appin) : base(Appin) { Initial(Appin); }
        public ToolTransformEntity(AppManager Appin, string data, int type) : base(Appin) { Initial(Appin); Ex = data; ToolType = type; }


        // Main Routines
        public override void Initial()
        {
            base.Initial();
            // Nine steps. OnMouseUp sends step 9 back to step 1, so picking can restart.
            Steps = 9;
            AddFirstMenuName("Change.Transform");
            AllowNewPoint = false;
            SnapPoint = SnapTypeAllowed.PointSnap;
            SnapGrid = SnapTypeAllowed.NoSnap;
            AllowObjectSelectionMenu = true;
            UseExtendedDataEntry = false;
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);
            if (Ex == "Transform" && !ValidInputForm())
            {
                InputForm = drawArea.FormFactory.CreateForm(ToolType);
                InputForm.SendCommand("InputForm.StoreLocked.True");
                InputForm.SendCommand("LockActive.True");
                // If points, images or text are already selected, the form defaults to the current
                // selection.
                if (drawArea.LayerMng.IsEntitySelected(typeof(DrawPoint))
                  || drawArea.LayerMng.IsEntitySelected(typeof(DrawImage))
                  || drawArea.LayerMng.IsEntitySelected(typeof(DrawText)))
                {
                    InputForm.SendCommand("InputForm.DefaultToSelected.True");
                }
            }
            InputShow();
            ToolSetFocus(drawArea);
        }
        // Inputs
        public override bool InputChanged(DrawAreaControl drawArea, string[] data)
        {
            // Handles inputs from the Forms - is only called if in the forms state
            bool ret = false;
            if (GetInputData(drawArea, data)) { ret = true; }
            return ret;
        }
        /// <summary>
        /// Reads data[1] to data[4] as point numbers, data[5] as scale, data[6] as rotation, and
        /// data[7] and data[8] as the unity-scale and include-text flags.
        /// </summary>
        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            // Sets new valid input data from the Form in the local variables, shows a message on error.

            bool ret = false;
            bool update = false;
            int ptr = 1;

            try
            {
                pts[0] = PointValidation(drawArea, 0, data[ptr++]);
                pts[1] = PointValidation(drawArea, 1, data[ptr++]);
                pts[2] = PointValidation(drawArea, 2, data[ptr++]);
                pts[3] = PointValidation(drawArea, 3, data[ptr++]);
                // update becomes true when any of the four point numbers differs from the last
                // fit.
                update = !Utility.ArrayContentsEqual(pts, priorpts);

                // if theres a no pair match, ignore
                if (update || InputForm.IsValid("StoreLocked"))
                {
                    // In this branch a bad scale or rotation is ignored, and the previous value is
                    // kept. ptr++ runs before the parse, so the later fields still line up.
                    try
                    {
                        scale = App.PgmSet.NumberValue(data[ptr++]);
                    }
                    catch { }
                    try
                    {
                        rotation = App.PgmSet.BearingValue(data[ptr++]);
                    }
                    catch { }
                }
                else
                {
                    // With no point change and the form unlocked, a bad scale or rotation throws,
                    // and the catch reports ptr - 1 as the failing field.
                    scale = App.PgmSet.NumberValue(data[ptr++]);
                    rotation = App.PgmSet.BearingValue(data[ptr++]);
                }
                unityScale = CommonSettings.CurrentSettings.BooleanValue(data[ptr++]);
                includeText = CommonSettings.CurrentSettings.BooleanValue(data[ptr++]);



                // The value 99 marks success. The finally block does its work only when this line
                // was reached.
                ptr = 99; // no errors trapped !
            }
            catch (Exception e)
            {
                // Errors found during setting of input values
                if (ValidInputForm())
                {
                    InputForm.SendCommand("InputForm.StoreLocked.True");
                }
                ToolError(ptr - 1, e.Message);
            }
            finally
            {
                // Actions taken on any input value changes (But not if an error was found...)
                if (ptr >= 99)
                {
                    ptsFrom[0] = pts[0];
                    ptsFrom[1] = pts[2];
                    bool locked = InputForm.IsValid("StoreLocked");
                    bool valid = true;
                    File_MCD.MCfilept[] pt1 = new MCfilept[4];

                    for (int i = 0; i < pts.Length; i++)
                    {
                        pt1[i] = drawArea.mcd.GetFilePoint(pts[i]);
                        if (pt1[i] == null) { valid = false; }
                    }
                    bool allowRot = false;
                    // Rotation-only mode: the first points of both pairs exist but their partners
                    // do not. The form's scale and rotation are then applied about those two
                    // points.
                    if (valid == false) // test for AB-CD-LinePair
                    {
                        if ((pt1[0] != null) && (pt1[2] != null) &&
                            (pt1[1] == null) && (pt1[3] == null)) { allowRot = true; }
                    }
                    else if ((pt1[0] == pt1[1]) && (pt1[0] == pt1[2]) && (pt1[0] == pt1[3])) // test for one point available
                    {
                        allowRot = true; valid = false;
                    }

                    // These start from the matrix's current values, so with nothing new to fit,
                    // the current transform is kept.
                    double newRotation = matrix.tes;
                    double newScale = matrix.tscale;

                    // The "InputChanged2" command forces a recalculation even when no point
                    // changed.
                    if (data[0] == "InputChanged2") { update = true; }

                    if (update || InputForm.IsValid("StoreLocked"))
                    {
                        if (ValidInputForm() && !InputForm.IsValid("StoreLocked"))
                        {
                            InputForm.SendCommand("InputForm.StoreLocked.True");
                        }
                        if (valid || allowRot)
                        {
                            if (valid)
                            {
                                // Full mode: the two pairs of world coordinates define the
                                // transform, and calc_transform works out scale and rotation from
                                // them.
                                matrix.SetAllPoints(new double[] { pt1[0].east, pt1[0].north, pt1[1].east, pt1[1].north, pt1[2].east, pt1[2].north, pt1[3].east, pt1[3].north });
                            }
                            else if (allowRot)
                            {
                                matrix.SetRotationAndScale(new double[] { pt1[0].east, pt1[0].north, pt1[2].east, pt1[2].north }, rotation, scale);
                            }
                            // The points are recorded as fitted, and pts is then cleared.
                            Utility.ArrayCopy(pts, priorpts);
                            Utility.ArrayClear(pts);

                            newRotation = rotation;
                            newScale = scale;
                            // calc_transform returns the scale and updates newRotation through its
                            // ref argument. Both values are written back to the matrix and to the
                            // tool's fields.
                            matrix.tscale = scale = matrix.calc_transform(ref newRotation, ref newScale);
                            matrix.rotation = rotation = SurveyMaths.degrees(newRotation);

                            string[] calcs = new string[10];
                            calcs[4] = App.PgmSet.NumberText(scale, 8);
                            calcs[5] = App.PgmSet.BearingText(rotation);
                            if (ValidInputForm())
                            {
                                // The scale field is enabled first and disabled again only when
                                // unity scale is ticked.
                                InputForm.SetExtraData("EnableScale");
                                InputForm.SendCommand("InputForm.StoreLocked.False");
                                InputSetData(calcs);
                                if (unityScale)
                                {
                                    InputForm.SetExtraData("DisableScale");
                                }
                                if (locked) { InputSetFocusToControl(); }
                            }
                        }
                        else
                        {
                            // The error is raised only once a first point has been entered, so an
                            // empty form gives no message.
                            if (pts[0] != 0 || pts[2] != 0)
                            {
                                FocusOnError = false;
                                ToolError(5, "Not Enough Data for Calculations");
                            }
                        }
                    }
                    else if (!InputForm.IsValid("StoreLocked") && (valid || allowRot))
                    {
                        // When the user edits scale or rotation on an unlocked form, the matrix is
                        // rebuilt from the two first points with those values. Scale is compared
                        // by its text form and rotation by issamebearing.
                        if ((matrix.tscale.ToString() != scale.ToString()) ||
                            (!SurveyMaths.issamebearing(matrix.rotation, SurveyMaths.degrees(rotation))))
                        {
                            matrix.SetRotationAndScale(new double[] { pt1[0].east, pt1[0].north, pt1[2].east, pt1[2].north }, rotation, scale);
                            newRotation = rotation;
                            newScale = scale;
                            matrix.tscale = matrix.calc_transform(ref newRotation, ref newScale);
                        }
                    }
                    ret = true;
                }
            }
            return ret;
        }
        /// <summary>
        /// Acts only on the "Transform" command. A positive result from TransformEntities counts as
        /// success: the command is rebuilt and the form closed. Zero keeps the form locked and
        /// shows the selection-not-found message.
        /// </summary>
        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            // Should return true if the entity is succesfully created

            bool ret = false;

            string[] calcs = new string[10];
            int errState = 0;

            if (data[0] == "Transform")
            {
                if (GetInputData(drawArea, data))
                { errState = TransformEntities(drawArea, matrix, data[0], this.unityScale, this.includeText); }
            }

            if (errState > 0)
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
                {
                    InputForm.SendCommand("InputForm.StoreLocked.True");
                }
                DisplayMessage(drawArea, "mc.Error.SelectionNotFound");
            }
            return ret;
        }
        // Mouse Handling Routines
        public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
        {
            // handle mouse input here ....
            PointD world = drawArea.BackTrackMouseD(e.Location);
            PointI screen = new PointI(e.Location);
            uint pt = 0;

            string[] calcs = new string[10];

            SetCurrentEditControl(); // sets values in CurrentEntity, CurentState & CurrentPointKey
            // Steps 1, 3 and 9 pick a first point of a pair, and steps 2 and 4 pick a partner
            // point. A pick at step 9 starts over at step 1.
            if (CurrentStep == 1 || CurrentStep == 9 || CurrentStep == 3)
            {
                clickPointNos[0] = 0;
                pt = clickPointNos[0] = SnapGuidePoint(drawArea, screen, ref world);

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
                pt = clickPointNos[1] = SnapGuidePoint(drawArea, screen, ref world);
                if (!BreakCurrentAction && clickPointNos[1] == 0)
                {
                    InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");
                    DestroyCurrentEntity();
                }
            }
            if (!BreakCurrentAction)
            {
                if (ValidInputForm() && (InputDataKey > 0) && InputDataKey < 5)
                {
                    // The picked number goes into the form field for the current key, so a pick at
                    // key 3 fills the second pair's first point.
                    calcs[InputDataKey - 1] = App.PgmSet.IntegerText(pt);
                    NextStep();
                    InputDataKey = CurrentStep;
                    InputSetData(calcs);
                    RefreshInputForm = true; // to update any controls.
                }
                if (RefreshInputForm) // to redraw the trackers if command is sucessful
                {
                    // Once the key moves past the last point field, to 5, the tool cancels.
                    if (InputDataKey == 5) { ToolCancel(drawArea); }
                    ToolReDraw(drawArea);
                    if (ValidInputForm())
                    {
                        InputSetFocusToControl(InputDataKey);
                    }
                    ToolReDraw(drawArea);
                }
            }
            // The break flag is cleared on every mouse-up, so it covers only one click.
            BreakCurrentAction = false;
        }

        public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
        {
            SetCursor(drawArea);
            SnapGrid = SnapTypeAllowed.NoSnap; // Ensure No Snap Around Toggle.
            PointD world = drawArea.BackTrackMouseD(e.Location);
            PointI screen = new PointI(e.Location);
            CurrentStep = CurrentEditControl();
            if (CurrentStep == 2 || CurrentStep == 4)
            {
                // The rubber-band line starts from the first point of the pair being completed.
                if (CurrentStep == 2) { clickPointNos[0] = ptsFrom[0]; }
                else if (CurrentStep == 4) { clickPointNos[0] = ptsFrom[1]; }
                if (CurrentEntity == null)
                {
                    if (clickPointNos[0] > 0)
                    {
                        File_MCD.MCfilept pt1 = drawArea.mcd.GetFilePoint(clickPointNos[0]);
                        if (pt1 != null)
                        {
                            if (pt1.IsValid())
                            {
                                startPoint.Copy(pt1.GetPointD());
                            }
                        }
                        // The final false argument is passed to TrackerUpdate; ToolClose calls it
                        // without that argument.
                        TrackerUpdate(drawArea, 1, startPoint, clickPointNos[0], false);
                    }
                }
                else
                {
                    uint pt = CurrentEntity.GetPointNo(LINE_FROM);
                    if ((pt != clickPointNos[0]) && (pt != App.PgmSet.NEWPOINT) && (clickPointNos[0] != 0))
                    { // update start point.
                        File_MCD.MCfilept pt1 = drawArea.mcd.GetFilePoint(clickPointNos[0]);
                        if (pt1 != null)
                        {
                            CurrentEntity.SetPoint(LINE_FROM, clickPointNos[0], pt1);
                        }
                    }
                }
                // Snapping uses the line handle only when a line is in progress, and plain point
                // snapping otherwise.
                if(CurrentEntity != null)
                {
                    SnapGuidePoint(drawArea, CurrentEntity, ToPointHandleLine, screen, ref world);
                }
                else { SnapGuidePoint(drawArea, screen, ref world); }
            }
            else
            {
                DestroyCurrentEntity(); // clean up display
                SnapGuidePoint(drawArea, screen, ref world);
            }
            drawArea.ViewRefresh(); // clean up display
        }
    }
}
