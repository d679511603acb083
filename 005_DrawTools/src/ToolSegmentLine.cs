/*
 * Splits a straight line between two points into new points, by a distance or a count of portions;
 * in DGS mode, picked arcs are also passed to the same storing code. The line comes from two
 * picked points, a picked DrawLine, a single line already selected at start, or the link points
 * stored under "Last.Line". Preloaded lines, DGS picks and arc picks are stored at once by
 * StorePreload using remembered tool settings. Otherwise, GetInputData parses the form into the
 * shared distance and portions fields, TrackerUpdate previews them and NewEntity stores them.
 * CurrentStep follows the focused form field.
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
    internal class ToolSegmentLine : ToolObject
    {
        /// <summary>
        /// Count of portions. It is accepted only as 0 or as a whole number of at least 2, and only
        /// when distance is zero.
        /// </summary>
        private double portions;
        /// <summary>
        /// Distance between new points. It comes from the form, from a snapped line's length at
        /// step 3, or from the last segment distance in StorePreload.
        /// </summary>
        private double distance;
        public ToolSegmentLine(AppManager Appin, string data, int type)
            : base(Appin)
        {
            Ex = data;
            ToolType = type;
        }

        public override void Initial()
        {
            // Step 1 picks the first point or a whole line, step 2 the second point, and step 3
            // the distance, which can be snapped from a line's length.
            Steps = 3;
            AllowNewPoint = false;
            UseExtendedDataEntry = true;
            AllowObjectSelectionMenu = true;
            AddFirstMenuName("Draw.SegmentLine");
            base.Initial();
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            // In DGS mode the setup runs only once. The flag set at the end makes later DGS starts
            // skip it for as long as ToolInProgressDGS stays true.
            if (!(ToolInProgressDGS && IsDGS))
            {
                base.ToolStart(func, drawArea);
                PointData.DefaultCode = drawArea.IsDGSMeltaDexOnly ? "DGSPOINT" : "SEGMENT";
                // DGS mode works without an input form.
                if (!IsDGS)
                {
                    if (!ValidInputForm())
                    {
                        InputForm = drawArea.FormFactory.CreateForm(ToolType);
                    }
                    InputShow();
                }
                // Switches are added on the first start only; later starts just reset the distance
                // lock to off.
                if (Switches.Count == 0)
                {
                    AddFormSwitch(drawArea, "10.Distance.Snap");
                    AddFormSwitch(drawArea, "18.Lock.Distance", false);
                    AddFormSwitch(drawArea, "20.Fix.Start");
                    AddFormSwitch(drawArea, "50.Enter.Point.Attributes");
                }
                else
                {
                    UpdateFormSwitch(drawArea, "18.Lock.Distance", false);
                }
                // If exactly one kind of entity is selected and it is a DrawLine, a left click at
                // the last click point is replayed so that OnMouseUp picks that line at step 1.
                if (drawArea.LayerMng.IsSingleTypeSelection() && drawArea.LayerMng.IsEntitySelected(typeof(DrawLine)))
                {
                    PointI p = drawArea.DcmMng.LastClickPoint;
                    OnMouseUp(drawArea, new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
                }
                else if (drawArea.PostBackMng.ContainsData("Last.Line"))
                {
                    // Otherwise, link points stored under "Last.Line" become the click points and
                    // are segmented at once with the remembered settings.
                    SetClickPointNos(drawArea.PostBackMng.GetLinkPoints("Last.Line"));
                    StorePreload(drawArea);
                }

                if (IsDGS)
                {
                    // The balloon prompt appears only while the tool is waiting for the first
                    // pick.
                    if (CurrentStep == 1)
                    {
                        drawArea.Owner.ShowBalloon("DGS.Select.LineArc");
                        drawArea.ViewRefresh();
                    }
                    drawArea.PostCommandReDrawAllConsole(20);
                }
                else
                {
                    ToolSetFocus(drawArea);
                }
            }
            ToolInProgressDGS = true;
        }

        public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
        {
            // Every switch toggle posts a full redraw before the base class handles the toggle.
            PostReDrawAll(drawArea);
            return base.ToggleSwitch(drawArea, data);
        }

        public override bool ToolCancel(DrawAreaControl drawArea)
        {
            return base.ToolCancel(drawArea);
        }

        public override bool ToolCancel(DrawAreaControl drawArea, string func)
        {
            return base.ToolCancel(drawArea, func);
        }

        public override bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint)
        {
            // Clicked entities are passed on through RelayObjectSelection, and the method returns
            // false in every case.
            RelayObjectSelection(drawArea, obj);
            return false;
        }

        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            bool successful = false;
            // Stale preview crosses are cleared before parsing.
            TrackerReset(drawArea);
            // step starts at 1 because data[0] is the command text, and each read increments it
            // before parsing. So step - 1 in the catch names the failing field: 1 or 2 for the
            // points, 3 for distance, 4 for portions. Setting step to 99 marks a full parse.
            int step = 1;
            try
            {
                PointValidation(drawArea, 0, data[step++]);
                PointValidation(drawArea, 1, data[step++]);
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
                if (step >= 99)
                {
                    // When both values are non-zero, the error is reported on the distance field
                    // (3) without moving focus.
                    if (!SurveyMaths.iszero(distance) && !SurveyMaths.iszero(portions))
                    {
                        FocusOnError = false;
                        ToolError(3, PDN_Resources.GetString("mc.Error.Segment.Portion"));
                    }
                    else if (!(SurveyMaths.iszero(distance) && SurveyMaths.iszero(portions)))
                    {
                        // With exactly one value non-zero, portions must be 0 or a whole number of
                        // at least 2. Distance 5 with portions 0 passes all three tests. Portions
                        // 1, -3 or 4.5 (p = 4, fraction 0.5) raise the range error on field 4.
                        // When both are zero, successful stays false and no message is shown.
                        double p = (int)portions;
                        if (SurveyMaths.iszero(portions - 1.0) || portions < 0 || !SurveyMaths.iszero(portions - p))
                        {
                            ToolError(4, PDN_Resources.GetString("mc.Error.Segment.Portion.Range"));
                        }
                        else
                        {
                            InputComplete = true;
                            successful = true;
                        }
                    }
                }
                // This test sits outside the step check, but it needs successful, which only a
                // full parse can set.
                if (successful && data[0].Contains("Input"))
                {
                    TrackerUpdate(drawArea, 3, new PointD(), 0, false);
                    drawArea.ViewRefresh();
                }
            }

            return successful;
        }

        /// <summary>
        /// Segments the current click points at once, without the form, using the remembered
        /// setting that Ex selects: a segment count for the Segments entries or a segment distance
        /// for the Segment entries. A zero clickPointNos[2] means a line; otherwise it means the
        /// arc with that centre.
        /// </summary>
        public void StorePreload(DrawAreaControl drawArea)
        {
            // A CurrentStep of 0 skips everything, including clearing the post-back data.
            if (CurrentStep == 0)
                return;

            string[] dataout = new String[10];
            // The point-entry data is read from an array of ten null strings rather than from form
            // data.
            NewEntityBase pd = GetPointEntryData(drawArea, dataout);
            ArrayList xyValues = new ArrayList();
            distance = 0;
            portions = 0;
            if (Ex == "Menu.900.936" || Ex == "Draw.Segments")
            {
                portions = App.PgmSet.GetToolSettings.LastToolSegments;
            }
            if (Ex == "Menu.900.937" || Ex == "Draw.Segment")
            {
                distance = App.PgmSet.GetToolSettings.LastToolSegmentDistance;
            }
            // Points are calculated and stored only when one of the two remembered values is
            // non-zero; any other Ex value leaves both at zero.
            if (!(SurveyMaths.iszero(portions) && SurveyMaths.iszero(distance)))
            {
                if (clickPointNos[2] == 0)
                    CalcNewPointsSegmentLine(drawArea, xyValues, true, pd, distance, portions);
                else
                    CalcNewPointsSegmentArc(drawArea, xyValues, true, pd, distance, portions);
            }

            // After this, ContainsData("Last.Line") no longer finds the link points, so the next
            // start does not preload them again.
            drawArea.PostBackMng.ClearAll();
            drawArea.PostCommandRebuildDelay();
            if (IsDGS)
            {
                drawArea.ViewRefresh();
            }

            // The step returns to 1 after every preload that gets this far, whether or not points
            // were stored.
            CurrentStep = 1;
        }

        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool successful = false;

            string[] dataout = new String[10];
            // Only commands that start with "NewPoint" store points.
            if (data[0].StartsWith("NewPoint"))
            {
                if (GetInputData(drawArea, data))
                {
                    NewEntityBase pd = GetPointEntryData(drawArea, data);
                    if (pd.JumpToToolBar)
                    {
                        return false;
                    }
                    ArrayList xyValues = new ArrayList();
                    // Points are stored with pd's attributes; unlike in the arc tool, the click
                    // points are not moved afterwards.
                    if (CalcNewPointsSegmentLine(drawArea, xyValues, true, pd, distance, portions) == true)
                    {
                        // A loops value of 1 returns to step 3, the distance stage, and keeps the
                        // same line; any other value restarts at step 1.
                        if (loops == 1)
                            CurrentStep = 3;
                        else
                            CurrentStep = 1;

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

        public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
        {
            PointD clickPoint = drawArea.BackTrackOnMouseUpD(e.Location);
            PointI clickPointI = drawArea.BackTrackOnMouseUp(e.Location);
            string[] dataout = new String[12];
            bool attributes = false;

            SetCurrentEditControl(2, true);

            if (CurrentStep == 1)
            {
                // InputDataKey starts at -1 so the blocks below can tell whether a line, arc or
                // point has already been taken.
                InputDataKey = -1;
                clickPointNos[0] = SnapGuidePoint(drawArea, clickPointI, ref clickPoint, false, true);
                // A line or arc is searched for only in DGS mode or when no point was snapped.
                // Outside DGS, only a DrawLine is searched for.
                if (IsDGS || NoPointSelected(clickPointNos[0]))
                {
                    Entity obj = null;
                    if (IsDGS)
                    {
                        obj = drawArea.LayerMng.SnapToAndSelectLineOrArcEntity();
                    }
                    else
                    {
                        obj = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
                    }
                    if ((obj != null) && (obj.GetType() == typeof(DrawLine)))
                    {
                        clickPointNos[0] = obj.GetPointNo(0);
                        clickPointNos[1] = obj.GetPointNo(1);
                        // A zero centre marks the pick as a line, and StorePreload uses that to
                        // choose line rather than arc segmentation.
                        clickPointNos[2] = 0;
                        Start = false;
                        InputDataKey = CurrentStep = 2;
                        // CheckDirection gets the array elements by reference, so it can reorder
                        // the line's end points in clickPointNos before they are shown.
                        CheckDirection(drawArea, clickPoint, ref clickPointNos[0], ref clickPointNos[1]);
                        dataout[0] = App.PgmSet.IntegerText(clickPointNos[0]);
                        dataout[1] = App.PgmSet.IntegerText(clickPointNos[1]);
                        attributes = true;
                        if (IsDGS)
                        {
                            // In DGS mode the line is segmented straight away with the remembered
                            // settings.
                            StorePreload(drawArea);
                        }
                    }
                    else if ((obj != null) && (obj.GetType() == typeof(Draw2PointArc)))
                    {
                        clickPointNos[0] = obj.GetPointNo(Tool.ARC_FROM);
                        clickPointNos[1] = obj.GetPointNo(Tool.ARC_TO);
                        clickPointNos[2] = obj.GetPointNo(Tool.ARC_CENTRE);
                        Start = false;
                        InputDataKey = CurrentStep = 2;
                        attributes = true;
                        uint fromPointNo = clickPointNos[0];
                        uint toPointNo = clickPointNos[1];
                        // The arc's point numbers go to CheckDirection as copies, so only Reverse
                        // records the direction. An arc picked here goes straight to StorePreload.
                        Reverse = !CheckDirection(drawArea, clickPoint,
                            ref fromPointNo,
                            ref toPointNo);
                        StorePreload(drawArea);
                    }
                }
                // This is reached only when no line or arc was taken. A snapped point, or a new
                // point at a free location (number 0), becomes startPoint, and the tool moves to
                // step 2.
                if ((InputDataKey == -1) && ValidOrNewPointSelected(drawArea, clickPointNos[0]))
                {
                    // For a new point, the click is snapped and passed to the tracker before it is
                    // copied into startPoint.
                    if (clickPointNos[0] == 0)
                    {
                        clickPoint = SnapClickPoint(drawArea, clickPoint);
                        TrackerUpdate(drawArea, CurrentStep, clickPoint, clickPointNos[0]);
                    }
                    startPoint.Copy(clickPoint);
                    CurrentStep = InputDataKey = 2;
                    dataout[0] = App.PgmSet.IntegerText(clickPointNos[0]);
                }
                // The message names a missing line in DGS mode and a missing point otherwise.
                if (NoValidOrNewPointSelected(drawArea, clickPointNos[0]))
                {
                    if (IsDGS)
                    {
                        InputDataKey = DisplayMessage(drawArea, "mc.Error.LineNotFound01", -1, ref RefreshInputForm);
                    }
                    else
                    {
                        InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound", -1, ref RefreshInputForm);
                    }
                }
                if (ValidInputForm() && !BreakCurrentAction && InputDataKey > -1)
                {
                    InputSetData(dataout);
                    // After a line or arc pick, NextStep is called. If that lands on step 3 while
                    // the distance is locked, the step is put back to 1 for the next pick.
                    if (attributes)
                    {
                        NextStep();
                    }

                    if (CurrentStep == 3 && Switches["18.Lock.Distance"])
                    {
                        CurrentStep = 1;
                    }
                    InputSetFocusToControl(false);
                }
            }
            else if (CurrentStep == 2)
            {
                // Step 2 takes the second point, either snapped or new, and updates the tracker
                // with it.
                clickPointNos[1] = SnapGuidePoint(drawArea, clickPointI, ref clickPoint, false, true);
                if (ValidOrNewPointSelected(drawArea, clickPointNos[1]))
                {
                    if (clickPointNos[1] == 0)
                    {
                        clickPoint = SnapClickPoint(drawArea, clickPoint);
                    }
                    TrackerUpdate(drawArea, CurrentStep, clickPoint, clickPointNos[1]);
                    Start = true;
                }
                if (NoValidOrNewPointSelected(drawArea, clickPointNos[1]))
                {
                    InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound", -1, ref RefreshInputForm);
                    // If DisplayMessage set RefreshInputForm, the current tracker entity is
                    // destroyed.
                    if (RefreshInputForm)
                    {
                        DestroyCurrentEntity();
                    }
                }
                if (ValidInputForm() && InputDataKey > -1 && !BreakCurrentAction)
                {
                    dataout[0] = App.PgmSet.IntegerText(clickPointNos[0]);
                    dataout[1] = App.PgmSet.IntegerText(clickPointNos[1]);
                    InputSetData(dataout);
                    // With an empty Ex, the form is told to store at once, and the click point is
                    // kept as the next startPoint. Otherwise the form moves on through NextStep,
                    // whose result sets Start.
                    if (string.IsNullOrEmpty(Ex))
                    {
                        InputForm.SendCommand("InputForm.Store");
                        startPoint.Copy(clickPoint);
                    }
                    else
                    {
                        Start = NextStep();
                        InputSetFocusToControl(false);
                    }
                }
            }
            else if (CurrentStep == 3)
            {
                // Step 3 uses a picked line. With 10.Distance.Snap, the line's length fills the
                // distance field and the portions field is set to "null". Without it, the line
                // becomes the one to segment, and the tool goes back through step 2.
                uint snapptno = SnapGuidePoint(drawArea, clickPointI, ref clickPoint, false, true);
                if (!BreakCurrentAction)
                {
                    double dE = 0, dN = 0;
                    GetSnapWorldCoordinates(drawArea, snapptno, clickPoint, ref dE, ref dN);
                    Entity obj = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
                    if (obj != null)
                    {
                        if (GetSwitch("10.Distance.Snap"))
                        {
                            MCfilept fp2 = drawArea.mcd.GetFilePoint(obj.GetPointNo(0));
                            MCfilept fp1 = drawArea.mcd.GetFilePoint(obj.GetPointNo(1));
                            if (fp1 != null && fp2 != null)
                            {
                                // The length runs from the line's point 0 to point 1. It is stored
                                // in distance as well as in field 2, so the value is already set
                                // before the form is parsed again.
                                distance = GeometryTools.lineLength(fp2, fp1);
                                dataout[2] = App.PgmSet.DistanceTextLong(distance);
                                dataout[3] = "null";
                                if (ValidInputForm())
                                {
                                    InputSetDataAndFocus(dataout, CurrentStep, -1);
                                }
                            }
                        }
                        else
                        {
                            clickPointNos[0] = obj.GetPointNo(0);
                            clickPointNos[1] = obj.GetPointNo(1);
                            Start = false;
                            // InputDataKey and CurrentStep both become 2, and NextStep then moves
                            // on, the same as after a line pick at step 1.
                            InputDataKey = CurrentStep = 2;
                            CheckDirection(drawArea, clickPoint, ref clickPointNos[0], ref clickPointNos[1]);
                            dataout[0] = App.PgmSet.IntegerText(clickPointNos[0]);
                            dataout[1] = App.PgmSet.IntegerText(clickPointNos[1]);
                            NextStep();
                            if (ValidInputForm())
                            {
                                InputSetDataAndFocus(dataout, CurrentStep, -1);
                            }
                        }
                    }
                }
            }

            // Tracker guides are cleared after every click, whichever step handled it.
            TrackerReset(drawArea);

            ActivateInputForm(drawArea);
        }

        public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
        {
            CurrentStep = CurrentEditControl();

            // Holding the left button counts as autotracking, and its negation is passed to both
            // back-track calls.
            bool autotracking = e.Button == MouseButtons.Left;
            PointD clickPoint = drawArea.BackTrackMouseD(e.Location, true, !autotracking);
            PointI clickPointI = drawArea.BackTrackMouse(e.Location, true, !autotracking);

            int count = drawArea.GuideMng.Count;

            if (CurrentStep == 1)
            {
                SnapPoint = SnapTypeAllowed.PointAndLineSnap;
                SnapGrid = SnapTypeAllowed.NoSnap;
            }
            else if (CurrentStep == 2)
            {
                SnapPoint = SnapTypeAllowed.PointSnap;
                SnapGrid = SnapTypeAllowed.NoSnap;
            }
            else if (CurrentStep == 3)
            {
                // At step 3, 10.Distance.Snap limits snapping to lines so that a line's length can
                // be taken. Otherwise points and lines are snapped, and the grid setting is left
                // as it was.
                if (GetSwitch("10.Distance.Snap"))
                {
                    SnapPoint = SnapTypeAllowed.LineSnap;
                    SnapGrid = SnapTypeAllowed.NoSnap;
                }
                else
                {
                    SnapPoint = SnapTypeAllowed.PointAndLineSnap;
                }
            }
            else if (CurrentStep == 4)
            {
                SnapPoint = SnapGrid = SnapTypeAllowed.NoSnap;
            }

            // Step 2 draws a rubber line from the first point. The other steps redraw the preview
            // crosses when no guides are shown, then snap to a guide point.
            if (CurrentStep == 2)
            {
                TrackerDrawLineMouseMove(drawArea, clickPointI, ref clickPoint, clickPointNos[0], clickPointNos[1]);
            }
            else
            {
                if (count == 0)
                {
                    TrackerUpdate(drawArea, 3, new PointD(), 0, false);
                }
                SnapGuidePoint(drawArea, clickPointI, ref clickPoint);
            }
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
            // without storing.
            if (!IsDGS && handle == 3)
            {
                TrackerReset(drawArea);
                ArrayList xyValues = new ArrayList();
                if (CalcNewPointsSegmentLine(drawArea, xyValues, false, null, distance, portions))
                {
                    double E = 0;

                    double N = 0;

                    bool EN = false;
                    // Here xyValues is read as a flat list of doubles, east then north, unlike the
                    // PointD list the arc tool reads. EN flips after each value, and a cross is
                    // drawn once a north value is read. For example, [10, 20, 30, 40] gives
                    // crosses at (10, 20) and (30, 40), and an odd trailing value draws nothing.
                    foreach (double oo in xyValues)
                    {
                        if (EN)
                        {
                            N = oo;

                            PointD pt = new PointD(E, N);
                            TrackerDrawCross(drawArea, pt, null, true);
                        }
                        else
                        {
                            E = oo;
                        }
                        EN = !EN;
                    }
                }
            }
        }
    }
}
