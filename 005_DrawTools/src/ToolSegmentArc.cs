/*
 * Splits an existing two-point arc into new points, either by a distance along it or by a count of
 * portions, and can preview the points or store them. The user picks an arc at step 1 and may pick
 * a line or arc at step 4 to take a distance from it; OnMouseUp writes the picked point numbers
 * and distance into the input form. GetInputData parses the form's from, to, centre, distance and
 * portions fields into the shared distance and portions fields. TrackerUpdate uses those fields
 * for the cross preview and NewEntity uses them to store points. OnMouseMove resyncs CurrentStep
 * from the focused form control before choosing snap modes.
 */
using System;
using System.Collections;
using Base;
using Base.Drawing;
using File_MCD;
using ResourcesBase;
using JaltaRa;
using DrawTools.App;


namespace DrawTools
{
    internal class ToolSegmentArc : ToolObject
    {
        /// <summary>
        /// Count of portions from the form. Once GetInputData accepts it, it is either 0, when a
        /// distance is used instead, or a whole number of at least 2.
        /// </summary>
        private double portions;
        /// <summary>
        /// Distance between new points along the arc. It is parsed from the form or set to a picked
        /// arc's length by LoadPointDetails, and it is zero when portions are used instead.
        /// </summary>
        private double distance;

        public ToolSegmentArc(AppManager Appin, string data, int type)
            : base(Appin)
        {
            Ex = data;
            ToolType = type;
        }

        public override void Initial()
        {
            // Step 4 is the distance stage: OnMouseUp snaps to a line or arc there, and
            // LoadPointDetails writes into field CurrentStep - 1, which is index 3.
            Steps = 4;
            AddFirstMenuName("Arc.Segment");
            AllowNewPoint = false;
            UseExtendedDataEntry = true;
            AllowObjectSelectionMenu = true;
            base.Initial();
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);
            PointData.DefaultCode = "SEGARC";
            // A form is created only when no valid one exists, so restarting the tool reuses the
            // existing form.
            if (!ValidInputForm())
            {
                InputForm = drawArea.FormFactory.CreateForm(ToolType);
            }
            InputShow();
            // Switches are added on the first start only. Later starts keep the switch states,
            // except that the distance lock is reset to off.
            if (Switches.Count == 0)
            {
                AddFormSwitch(drawArea, "18.Lock.Distance", false);
                AddFormSwitch(drawArea, "20.Fix.Start");
                AddFormSwitch(drawArea, "50.Enter.Point.Attributes");
            }
            else
            {
                UpdateFormSwitch(drawArea, "18.Lock.Distance", false);
            }
            ToolSetFocus(drawArea);
            InputForm.SendCommand("InputForm.InputChangedSendMessage");
        }

        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            bool successful = false;

            // Old preview crosses are cleared before parsing, so a failed parse leaves no stale
            // preview behind.
            TrackerReset(drawArea);

            // step indexes data from 1 because data[0] holds the command text. Each read
            // increments step before the parse runs, so step - 1 in the catch is the index of the
            // field that threw. Setting step to 99 marks that all five fields parsed.
            int step = 1;
            try
            {
                clickPointNos[0] = PointValidation(drawArea, 0, data[step++]);
                clickPointNos[1] = PointValidation(drawArea, 1, data[step++]);
                clickPointNos[2] = PointValidation(drawArea, 2, data[step++]);
                distance = App.PgmSet.DistanceValue(data[step++]);
                portions = App.PgmSet.NumberValue(data[step++]);
                step = 99;
            }
            catch (Exception er)
            {
                ToolError(step - 1, er.Message);
            }
            finally
            {
                // The checks run only after a full parse. After an exception, step stays below 99
                // and successful stays false.
                if (step >= 99)
                {
                    successful = false;
                    // Distance and portions are alternatives. When both are non-zero, the error is
                    // reported against the distance field (4) without moving focus to it.
                    if (!SurveyMaths.iszero(distance) && !SurveyMaths.iszero(portions))
                    {
                        FocusOnError = false;
                        ToolError(4, PDN_Resources.GetString("mc.Error.Segment.Portion"));
                    }
                    else if (!(SurveyMaths.iszero(distance) && SurveyMaths.iszero(portions)))
                    {
                        // Here exactly one of the two is non-zero, and portions must be 0 or a
                        // whole number of at least 2. For portions 3.0, p is 3 and the fraction is
                        // zero, so the input is accepted. Portions of 2.5 (p = 2, fraction 0.5), 1
                        // or -2 give the range error on field 5. When both are zero, no error is
                        // set and the method returns false.
                        double p = (int)portions;
                        if (SurveyMaths.iszero(portions - 1.0) || portions < 0 || !SurveyMaths.iszero(portions - p))
                        {
                            ToolError(5, PDN_Resources.GetString("mc.Error.Segment.Portion.Range"));
                        }
                        else
                        {
                            InputComplete = true;
                            successful = true;
                        }
                    }
                    // The cross preview is redrawn only for accepted commands whose text contains
                    // "Input".
                    if (successful && data[0].Contains("Input"))
                    {
                        TrackerUpdate(drawArea, 3, new PointD(), 0, false);
                        drawArea.ViewRefresh();
                    }
                }
            }

            return successful;
        }

        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool successful = false;

            string[] dataout = new String[10];
            // Only commands containing "NewPoint" store points; any other command returns false
            // without parsing.
            if (data[0].Contains("NewPoint"))
            {
                if (GetInputData(drawArea, data))
                {
                    NewEntityBase pd = GetPointEntryData(drawArea, data);
                    // If the point-entry data asks to jump to the toolbar, the tool stops here
                    // without storing anything.
                    if (pd.JumpToToolBar)
                    {
                        return false;
                    }
                    ArrayList xyValues = new ArrayList();
                    // Passing true stores the points with pd's attributes, using the distance or
                    // portions that GetInputData accepted. The preview in TrackerUpdate calls the
                    // same method with false and no pd.
                    if (CalcNewPointsSegmentArc(drawArea, xyValues, true, pd, distance, portions) == true)
                    {
                        // Without the 20.Fix.Start switch, the arc's from point is replaced by
                        // lastPointNo so the next run continues from there; when Reverse is set,
                        // the to point is replaced instead.
                        if (!GetSwitch("20.Fix.Start"))
                        {
                            if (Reverse)
                                clickPointNos[1] = lastPointNo;
                            else
                                clickPointNos[0] = lastPointNo;
                        }

                        // A loops value of 1 returns to step 4, the distance stage; any other
                        // value moves to step 5.
                        if (loops == 1)
                            CurrentStep = 4;
                        else
                            CurrentStep = 5;

                        // The form is told that storing is complete and gets the current from and
                        // to point numbers back, which may have just been moved to lastPointNo.
                        if (ValidInputForm())
                        {
                            InputSetStoreComplete(true);
                            drawArea.GuideMng.ClearGuideEntities();
                            dataout[0] = App.PgmSet.IntegerText(clickPointNos[0]);
                            dataout[1] = App.PgmSet.IntegerText(clickPointNos[1]);
                            InputSetData(dataout);
                            InputSetFocusToControl(false);
                        }
                        TrackerClearGuideEntities(drawArea);
                        ClearStatusMessage(drawArea);
                        drawArea.PostCommandReDrawAllDelay();
                        successful = true;
                    }
                }
            }
            return successful;
        }

        /// <summary>
        /// Reads the from, to and centre points and goes on only when all three are found (count
        /// 3). If a Draw2PointArc joins the from and to points, it becomes the only selection and
        /// its three-point arc length becomes the distance. That distance is written to field
        /// CurrentStep - 1 after fields 0 to 3 are blanked. If no such arc exists, fields 3 to 7
        /// are set to "null". Returns true only when the arc was found.
        /// </summary>
        bool LoadPointDetails(DrawAreaControl drawArea, uint[] ptnos, string[] dataout)
        {
            bool OK = false;

            MCfilept fp0 = null, fp1 = null, fp2 = null;

            if (drawArea.mcd.GetMCPointVertices(ptnos, ref fp0, ref fp1, ref fp2) == 3)
            {
                Entity obj = drawArea.LayerMng.FindEntity(ptnos[0], ptnos[1],
                    typeof(Draw2PointArc));
                if (obj != null)
                {
                    drawArea.UnSelectAll();
                    drawArea.LayerMng.SelectObject(obj, true);
                    distance = SurveyMaths.arc_length(
                        fp0.east, fp0.north,
                        fp1.east, fp1.north,
                        fp2.east, fp2.north);
                    dataout[0] = dataout[1] = dataout[2] = dataout[3] = "";
                    dataout[CurrentStep - 1] = App.PgmSet.DistanceTextLong(distance);
                    OK = true;
                }
                else
                    dataout[3] = dataout[4] = dataout[5] = dataout[6] = dataout[7] = "null";
            }
            return OK;
        }

        public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
        {
            PointD clickPoint = drawArea.BackTrackMouseD(e.Location);
            PointI clickPointI = new PointI(e.Location);
            string[] dataout = new String[10];
            double dE = 0, dN = 0;

            SetCurrentEditControl(1, true);
            if (CurrentStep == 1)
            {
                // At step 1 only a Draw2PointArc can be picked. Its from, to and centre point
                // numbers become the first three click points.
                Entity obj = drawArea.LayerMng.SnapToAndSelectEntity(typeof(Draw2PointArc));
                if (obj != null)
                {
                    clickPointNos[0] = obj.GetPointNo(ARC_FROM);
                    clickPointNos[1] = obj.GetPointNo(ARC_TO);
                    clickPointNos[2] = obj.GetPointNo(ARC_CENTRE);
                    uint fromPointNo = clickPointNos[0];
                    uint toPointNo = clickPointNos[1];
                    // CheckDirection works on copies, so clickPointNos keeps the arc's own order.
                    // A false result sets Reverse, which is sent to the form further down.
                    Reverse = !CheckDirection(drawArea, clickPoint, ref fromPointNo, ref toPointNo);
                }
                else
                {
                    // InputDataKey takes the result of showing the error, and the check further
                    // down uses it to decide whether the form is updated.
                    InputDataKey = this.App.Show("mc.Error.ArcNotFound01");
                }
            }
            else if (CurrentStep == 4)
            {
                // At step 4 a picked line supplies the distance: the dN value returned by
                // CheckDirection is written to field 3.
                Entity obj = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
                if (obj != null)
                {
                    uint[] ptnos = new uint[2];
                    ptnos[0] = obj.GetPointNo(0);
                    ptnos[1] = obj.GetPointNo(1);
                    CheckDirection(drawArea, clickPoint, ref ptnos[0], ref ptnos[1], ref dE, ref dN);
                    dataout[3] = App.PgmSet.DistanceTextLong(dN);
                }
                else
                {
                    // When no line is found, an arc is tried. If no arc is found either, ptnos
                    // stays all zero. The line-not-found message is shown whenever
                    // LoadPointDetails returns false.
                    uint[] ptnos = new uint[3];
                    Entity arc = drawArea.LayerMng.SnapToAndSelectEntity(typeof(Draw2PointArc));
                    if (arc != null)
                    {
                        ptnos[0] = arc.GetPointNo(Tool.ARC_FROM);
                        ptnos[1] = arc.GetPointNo(Tool.ARC_TO);
                        ptnos[2] = arc.GetPointNo(Tool.ARC_CENTRE);
                    }
                    if (!LoadPointDetails(drawArea, ptnos, dataout))
                    {
                        InputDataKey = DisplayMessage(drawArea, "mc.Error.LineNotFound");
                    }
                }
            }
            // The form is updated only when it exists, the action was not broken off and
            // InputDataKey is not -1. The point fields are then rewritten from clickPointNos,
            // replacing the blanks that LoadPointDetails set.
            if (ValidInputForm() && !BreakCurrentAction)
            {
                if (InputDataKey > -1)
                {
                    Start = false;
                    dataout[0] = App.PgmSet.IntegerText(clickPointNos[0]);
                    dataout[1] = App.PgmSet.IntegerText(clickPointNos[1]);
                    dataout[2] = App.PgmSet.IntegerText(clickPointNos[2]);
                    // With the distance locked, the step goes back to 1 so another arc can be
                    // picked. Otherwise the step is set to 3, and NextStep runs if the form did
                    // not auto-store.
                    if (Switches["18.Lock.Distance"])
                    {
                        CurrentStep = 1;
                    }
                    else
                    {
                        CurrentStep = 3;
                    }
                    InputSetData(dataout);
                    if (!ToolAutoStore(drawArea))
                    {
                        NextStep();
                    }
                    InputForm.SendCommand("InputForm.SetReverse." + (Reverse ? "True" : "False"));
                }
                InputSetFocusToControl(false);
            }
            // Guides drawn for the pick are cleared before the form is reactivated.
            TrackerReset(drawArea);

            ActivateInputForm(drawArea);
        }

        public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
        {
            PointD clickPoint = drawArea.BackTrackMouseD(e.Location);
            PointI clickPointI = new PointI(e.Location);

            // The step is taken from the focused form control on every move, so moving focus
            // between fields changes the snap mode chosen below.
            CurrentStep = CurrentEditControl();

            int count = drawArea.GuideMng.Count;
            if (CurrentStep == 1)
            {
                SnapPoint = SnapTypeAllowed.PointAndArcSnap;
                SnapGrid = SnapTypeAllowed.NoSnap;
            }
            else if (CurrentStep == 2)
            {
                SnapPoint = SnapTypeAllowed.PointSnap;
                SnapGrid = SnapTypeAllowed.NoSnap;
            }
            else if (CurrentStep == 3)
            {
                SnapPoint = SnapTypeAllowed.PointSnap;
                SnapGrid = SnapTypeAllowed.NoSnap;
            }
            else if (CurrentStep == 4)
            {
                SnapPoint = SnapTypeAllowed.AllLinesSnap;
                SnapGrid = SnapTypeAllowed.NoSnap;
            }
            // When no guide entities are shown, the preview crosses are redrawn from the current
            // distance and portions.
            if (count == 0)
            {
                TrackerUpdate(drawArea, 3, new PointD(), 0, false);
            }
            SnapGuidePoint(drawArea, clickPointI, ref clickPoint);
            base.OnMouseMove(drawArea, e);
        }

        public override void TrackerReset(DrawAreaControl drawArea)
        {
            DestroyCurrentEntity();
            TrackerClearGuideEntities(drawArea);
        }
        public override void TrackerUpdate(DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno, bool select)
        {
            // Only handle 3 draws, and nothing is drawn in DGS mode. The points are calculated
            // without storing, and each PointD in xyValues is marked with a cross.
            if (!IsDGS && handle == 3)
            {
                TrackerReset(drawArea);
                ArrayList xyValues = new ArrayList();
                if (CalcNewPointsSegmentArc(drawArea, xyValues, false, null, distance, portions))
                {
                    foreach (PointD pt in xyValues)
                    {
                        TrackerDrawCross(drawArea, pt, null, true);
                    }
                }
            }
        }
    }
}
