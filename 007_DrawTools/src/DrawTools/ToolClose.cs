/*
 * Works out how far a traverse misses its target and can draw it into the drawing. The traverse
 * runs from a start point to an optional end point, using course and distance legs typed into a
 * form table. GetInputData reads the two point numbers and the Bowditch flag, then calls
 * UpdateTrackers. UpdateTrackers draws guide lines for each leg, sums the legs, and writes the
 * misclosure bearing, distance and ratio back to the form. NewEntity reads the table twice, first
 * for totals and then to create points and lines, and can spread the misclosure over the legs. The
 * fields perim, deast, dnorth, priorpts and SkipMessage carry state between these calls.
 */
using System;
using System.Data;
using Base.Drawing;
using DataTable = System.Data.DataTable;
using DataColumn = System.Data.DataColumn;
using DataRow = System.Data.DataRow;
using JaltaRa;
using Base;
using File_MCD;

namespace DrawTools
{
    class ToolClose : ToolLine
    {
        /// <summary>
        /// Sum of all parsed leg distances, rebuilt on each calculation and used as the misclosure
        /// ratio's numerator and the Bowditch divisor.
        /// </summary>
        double perim;
        /// <summary>
        /// Sum of the leg easting components; the target offset minus this gives the easting
        /// misclosure.
        /// </summary>
        double deast;
        /// <summary>
        /// Sum of the leg northing components, used with deast to form the misclosure vector.
        /// </summary>
        double dnorth;
        /// <summary>
        /// Raw form text; NewEntity adjusts legs only when it equals "Y" exactly.
        /// </summary>
        string bowditch;
        /// <summary>
        /// Start and end point numbers as last seen by UpdateTrackers, copied from clickPointNos on
        /// every call.
        /// </summary>
        uint[] priorpts = new uint[2];
        double[][] coords = new double[][] {new double[2], new double[2], new double[2], new double[2]};

        public ToolClose(App.AppManager Appin)
            : base(Appin)
        {
        }

        /// <summary>
        /// Ex holds the command name that ToolStart compares with "Draw.Close" before it creates a
        /// form, and ToolType picks the form the factory builds.
        /// </summary>
        public ToolClose(App.AppManager Appin, string data, int type)
            : base(Appin)
        {
            Ex = data;
            ToolType = type;
        }
        /// <summary>
        /// Allows four steps and snapping to existing points only; new points and grid snapping are
        /// turned off for picking.
        /// </summary>
        public override void Initial()
        {
            base.Initial();
            Steps = 4;
            AddFirstMenuName("Draw.Close");
            AllowNewPoint = false;
            SnapPoint = SnapTypeAllowed.PointSnap;
            SnapGrid = SnapTypeAllowed.NoSnap;
            AllowObjectSelectionMenu = true;
            UseExtendedDataEntry = true;
        }

        /// <summary>
        /// Creates the form only for the "Draw.Close" command when IsDGS is false and no valid form
        /// exists. It starts locked so nothing can be stored until a calculation succeeds.
        /// </summary>
        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);
            if ((Ex == "Draw.Close") && !IsDGS && !ValidInputForm())
            {
                InputForm = drawArea.FormFactory.CreateForm(ToolType);
                InputForm.SendCommand("InputForm.StoreLocked.True");
                InputForm.SendCommand("InputForm.LockActive.True");
                InputForm.SendCommand("InputForm.HandleMessages.True");
            }
            if (!IsDGS && ValidInputForm())
            {
                if (drawArea.SetPostBackSelection(typeof(DrawPoint)))
                {
                    InputForm.SendCommand("InputForm.DefaultToSelected.True");
                }
                InputShow();
                // The attribute switch is added once per form, so restarting the tool does not add
                // it twice.
                if (Switches.Count == 0)
                {
                    AddFormSwitch(drawArea, "50.Enter.Point.Attributes");
                }
                ToolSetFocus(drawArea);
                // Seeds the start point from the "Last.Point" link so the traverse can carry on
                // from the previous work.
                LoadStartPoint(drawArea.PostBackMng.GetLinkPoints("Last.Point"));
            }
            InternalFlag = false;
        }

        /// <summary>
        /// For "SelectionPathTextData", walks the path through the picked start point and returns
        /// its closure data as CSV in SendMessageResponse. Every other request goes straight to the
        /// base class.
        /// </summary>
        public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
        {
            if (data == "SelectionPathTextData")
            {
                // Cleared first, so the reply is empty whenever there is no start point, no file
                // point or no path.
                drawArea.SendMessageResponse = "";
                if (clickPointNos[0] != 0)
                {
                    MCfilept fePoint = drawArea.mcd.GetFilePoint(clickPointNos[0]);
                    if (fePoint != null)
                    {
                        uint first = clickPointNos[0];
                        uint[] used = new uint[4];
                        System.Collections.ArrayList arr = GeometryTools.FindPathFromMiddle(drawArea, fePoint.GetPointW(), ref first, used);
                        if (arr != null && arr.Count > 0)
                        {
                            // The path is disposed as soon as its CSV text has been read.
                            using (DrawPath aPath = DrawPath.GetPathFromEntitiesArray(arr, true, clickPointNos[0]))
                            {
                                drawArea.SendMessageResponse = aPath.GetPathCloseDataAsCSV(drawArea);
                            }
                        }
                    }
                }
            }
            return base.ToggleSwitch(drawArea, data);
        }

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
            int k = 1;
            try
            {
                clickPointNos[0] = PointValidation(drawArea, 0, data[k++]);
                clickPointNos[1] = PointValidation(drawArea, 1, data[k++]);
                bowditch = data[k++];
                // The value 99 marks a full parse for the finally block.
                k = 99;
            }
            catch (Exception ex)
            {
                if (ValidInputForm()) InputForm.SendCommand("InputForm.StoreLocked.True");
                ToolError(k - 1, ex.Message);
            }
            finally
            {
                // Trackers and results are refreshed only when all three fields were read and a
                // form exists.
                if (k >= 99 /* Previous step worked if k = 99 */ && ValidInputForm())
                {
                    UpdateTrackers(drawArea);
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Redraws guide crosses and leg lines, then computes the misclosure. It fills form slots 0
        /// and 1 with the point numbers and slots 4 to 6 with bearing, distance and perimeter
        /// ratio, or "null" when the calculation fails. Only a success unlocks storing.
        /// </summary>
        void UpdateTrackers(DrawAreaControl drawArea)
        {
            bool changed = true;
            for (int i = 0; i < priorpts.Length; i++)
            {
                if (clickPointNos[i] != priorpts[i])
                {
                    changed = true;
                }
                priorpts[i] = clickPointNos[i];
            }
            bool locked = InputForm.IsValid("StoreLocked");
            TrackerClearGuideEntities(drawArea);
            // A pending SkipMessage is used up here; its value on entry is tested below.
            bool skip = SkipMessage;
            // The skip is set by NewEntity after creating entities. It suppresses one
            // recalculation, because clickPointNos[0] then holds the last created point rather
            // than the start point.
            if (SkipMessage)
            {
                SkipMessage = !SkipMessage;
            }
            if (changed || InputForm.IsValid("StoreLocked"))
            {
                if (!skip)
                {
                    MCfilept[] fePoint = new MCfilept[2];
                    bool success = true;
                    double course = 0;
                    double dist = 0;
                    double east = 0;
                    double north = 0;
                    InputForm.SendCommand("InputForm.StoreLocked.True");
                    for (int i = 0; i < priorpts.Length; i++)
                    {
                        fePoint[i] = drawArea.mcd.GetFilePoint(clickPointNos[i]);
                        if (fePoint[i] == null)
                        {
                            // Only a missing start point fails the calculation. A missing end
                            // point is allowed and means the traverse must return to the start.
                            if (i == 0)
                            {
                                success = false;
                            }
                        }
                        else
                        {
                            TrackerDrawCross(drawArea, fePoint[i].GetPointD(), null, true);
                            if (i == 0)
                            {
                                east = fePoint[i].east;
                                north = fePoint[i].north;
                            }
                        }
                    }
                    // The form's table check must return non-null before any leg is read;
                    // otherwise the else branch reports missing data.
                    if (success && null != InputForm.SendCommand("InputForm.CheckTableData"))
                    {
                        try
                        {
                            DataTable dt = InputGetDataTable(null);
                            perim = dist = 0;
                            deast = dnorth = 0;
                            // Each parsed row becomes easting and northing components from course
                            // and distance. A guide line is drawn from the running position, which
                            // then moves on. For example, starting at (1000, 2000), a leg with
                            // components (30, 40) draws a line to (1030, 2040).
                            foreach (DataRow dataRow in dt.Rows)
                            {
                                if (App.PgmSet.ParseDataRecord(dt, dataRow, null, ref course, ref dist))
                                {
                                    double braw_easting = 0, braw_northing = 0;
                                    SurveyMaths.coord(course, dist, ref braw_easting, ref braw_northing);
                                    perim += dist;
                                    deast += braw_easting;
                                    dnorth += braw_northing;
                                    CurrentEntity = new DrawLine(drawArea, east, north, east + braw_easting, north + braw_northing);
                                    CurrentEntity.AddNewGuideObject();
                                    east += braw_easting;
                                    north += braw_northing;
                                }
                            }
                            // Cleared so the last guide line is not left as the tool's current
                            // entity.
                            CurrentEntity = null;
                        }
                        catch
                        {
                            // Any exception while reading the table turns the results into "null"
                            // and keeps storing locked.
                            success = false;
                        }
                    }
                    else
                    {
                        success = false;
                        // The error is raised only once a start point is entered, so an empty form
                        // shows no message.
                        if (clickPointNos[0] != 0)
                        {
                            FocusOnError = false;
                            ToolError(5, "Not Enough Data for Calculations");
                        }
                    }
                    string[] ansvalues = new string[10];
                    ansvalues[0] = App.PgmSet.IntegerText(clickPointNos[0]);
                    ansvalues[1] = App.PgmSet.IntegerText(clickPointNos[1]);
                    if (success)
                    {
                        double ndist = 0;
                        double neast = 0;
                        // The target offset is end point minus start point, or (0, 0) when no end
                        // point resolves, which makes the traverse a closed loop.
                        if (fePoint[1] != null)
                        {
                            neast = fePoint[1].east - fePoint[0].east;
                            ndist = fePoint[1].north - fePoint[0].north;
                        }
                        // The misclosure is the target offset minus the summed legs. For example,
                        // legs summing to (30, 40) against a target of (30, 40.05) give a
                        // misclosure distance of 0.05.
                        SurveyMaths.polar(neast - deast, ndist - dnorth, ref course, ref dist);
                        ansvalues[4] = App.PgmSet.BearingText(course);
                        ansvalues[5] = App.PgmSet.DistanceTextLong(dist);
                        // Perimeter over misclosure distance. A 1000 perimeter with a 0.05
                        // misclosure gives 20000.
                        ansvalues[6] = App.PgmSet.NumberText(perim / dist, 9);
                        InputForm.SendCommand("InputForm.StoreLocked.False");
                    }
                    else
                    {
                        ansvalues[4] = "null";
                        ansvalues[5] = "null";
                        ansvalues[6] = "null";
                        InputForm.SendCommand("InputForm.StoreLocked.True");
                    }
                    if (ValidInputForm())
                    {
                        InputSetData(ansvalues);
                        // Focus returns to a control only when the form was locked on entry and
                        // the tool is still before step 3.
                        if (locked && CurrentStep < 3)
                        {
                            InputSetFocusToControl(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only runs for messages starting with "NewClose" whose fields validate. The first pass
        /// over the table collects the totals needed for adjustment. The second pass creates a
        /// point per leg, chained by lines from the start point, all inside one undo step.
        /// </summary>
        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool ret = false;
            int OK = 0;
            // Validate Data.
            if (data[0].StartsWith("NewClose") && GetInputData(drawArea, data))
            {
                NewEntityBase pointEntryData = GetPointEntryData(drawArea, data);
                if (pointEntryData.JumpToToolBar)
                {
                    // A request to jump to the toolbar stops here, before anything is created.
                    return false;
                }
                bool success = true;
                TrackerClearGuideEntities(drawArea);
                MCfilept[] fePoint = new MCfilept[2];
                double course = 0;
                double dist = 0;
                double east = 0;
                double north = 0;
                // Without an end point the traverse closes back onto the start point.
                if (clickPointNos[1] == 0)
                {
                    clickPointNos[1] = clickPointNos[0];
                }
                // Unlike the tracker update, creation needs both points to resolve.
                for (int i = 0; i < priorpts.Length; i++)
                {
                    fePoint[i] = drawArea.mcd.GetFilePoint(clickPointNos[i]);
                    if (fePoint[i] == null)
                    {
                        success = false;
                    }
                    else if (i == 0)
                    {
                        east = fePoint[i].east;
                        north = fePoint[i].north;
                    }
                }
                if (success && pointEntryData != null)
                {
                    // New points made by this tool get the code "CLOSE".
                    pointEntryData.DefaultCode = "CLOSE";
                    // The drawing lock and undo step wrap all creation. The commit after the catch
                    // runs even if creation throws part-way.
                    using (ControlBase.CaldeLin.UndoRedoManager.StartAndLock(drawArea.DrawingLock(), data[0]))
                    {
                        try
                        {
                            DataTable dt = InputGetDataTable(null);
                            double neast = fePoint[1].east - fePoint[0].east;
                            double nnorth = fePoint[1].north - fePoint[0].north;
                            perim = dist = 0;
                            deast = dnorth = 0;
                            int legCount = 0;
                            // The first pass only sums legs so that perim and the misclosure are
                            // known before any leg is adjusted.
                            foreach (DataRow dataRow in dt.Rows)
                            {
                                if (App.PgmSet.ParseDataRecord(dt, dataRow, null, ref course, ref dist))
                                {
                                    double braw_easting = 0, braw_northing = 0;
                                    SurveyMaths.coord(course, dist, ref braw_easting, ref braw_northing);
                                    deast += braw_easting;
                                    dnorth += braw_northing;
                                    perim += dist;
                                    ++legCount;
                                }
                            }
                            {
                                int legIndex = 0;
                                foreach (DataRow dataRow in dt.Rows)
                                {
                                    if (App.PgmSet.ParseDataRecord(dt, dataRow, null, ref course, ref dist))
                                    {
                                        double braw_easting, braw_northing;
                                        // Bowditch adjustment gives each leg a share of the
                                        // misclosure in proportion to its length, then converts
                                        // back to course and distance. For example, an easting
                                        // misclosure of 0.10, a perimeter of 500 and a leg of 100
                                        // add 0.02 to that leg's easting.
                                        if (bowditch == "Y")
                                        {
                                            braw_easting = 0;
                                            braw_northing = 0;
                                            SurveyMaths.coord(course, dist, ref braw_easting, ref braw_northing);
                                            braw_easting += (neast - deast) * dist / perim;
                                            braw_northing += (nnorth - dnorth) * dist / perim;
                                            SurveyMaths.polar(braw_easting, braw_northing, ref course, ref dist);
                                        }
                                        double startEast = east;
                                        double startNorth = north;
                                        uint startNo = 0;
                                        // With Bowditch on, the last leg ends exactly on the
                                        // existing end point instead of creating a new one. Every
                                        // other leg computes a height, moves by course and
                                        // distance, and finds or adds a point there.
                                        if (!((legIndex == legCount - 1) && (bowditch == "Y")))
                                        {
                                            pointEntryData.CalculateHeight(drawArea, startEast, startNorth);
                                            SurveyMaths.traverse(course, dist, ref startEast, ref startNorth);
                                            startNo = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, startEast, startNorth, pointEntryData, 0);
                                        }
                                        else
                                        {
                                            startNo = clickPointNos[1];
                                            startEast = fePoint[1].east;
                                            startNorth = fePoint[1].north;
                                        }
                                        DrawLine dl = new DrawLine(drawArea, east, north, startEast, startNorth);
                                        CreateNewUniqueLine(dl, clickPointNos[0], startNo);
                                        // The start point number is moved on so the next line
                                        // starts from the point just placed.
                                        clickPointNos[0] = startNo;
                                        east = startEast;
                                        north = startNorth;
                                        legIndex++;
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                        ControlBase.CaldeLin.UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                    }
                    ret = true;
                    TrackerClearGuideEntities(drawArea);
                    // Makes the next UpdateTrackers skip its calculation, since clickPointNos[0]
                    // now names the last created point.
                    SkipMessage = true;
                }
            }
            if (OK > 0)
            {
                drawArea.PostCommandRebuild();
                if (ValidInputForm())
                {
                    InputForm.Close();
                }
            }
            else
            {
                if (ValidInputForm())
                    InputForm.SendCommand("InputForm.StoreLocked.True");
            }
            return ret;
        }
        /// <summary>
        /// Passes the selection to the form and always returns false.
        /// </summary>
        public override bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint)
        {
            bool ret = false;
            RelayObjectSelection(drawArea, obj);
            return ret;
        }

        /// <summary>
        /// Step 1 snaps the start point and step 2 the end point. A failed snap shows a message
        /// whose result becomes InputDataKey. Any other step sets the key to -1.
        /// </summary>
        public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
        {
            PointD mousePosi = drawArea.BackTrackMouseD(e.Location);
            PointI iPos = new PointI(e.Location);

            SetCurrentEditControl();
            if (CurrentStep == 1)
            {
                clickPointNos[0] = SnapGuidePoint(drawArea, iPos, ref mousePosi);
                if (!BreakCurrentAction && clickPointNos[0] == 0)
                {
                    InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");
                }
            }
            else if (CurrentStep == 2)
            {
                clickPointNos[1] = SnapGuidePoint(drawArea, iPos, ref mousePosi);
                if (!BreakCurrentAction && clickPointNos[1] == 0)
                {
                    InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");
                    DestroyCurrentEntity();
                }
            }
            else
                InputDataKey = -1;
            if (ValidInputForm() && InputDataKey > 0 && InputDataKey < 5)
            {
                // After the end point the tool moves on two steps rather than one.
                if (CurrentStep == 2)
                {
                    NextStep();
                }
                NextStep();
                InputDataKey = CurrentStep;
                // Recomputes the misclosure at once with the newly picked point.
                UpdateTrackers(drawArea);
            }
            ActivateInputForm(drawArea);
        }

        /// <summary>
        /// The step comes from the form's active control. In step 2 a rubber-band line follows the
        /// mouse from the start point. In step 1 any line is removed and only point snapping is
        /// shown.
        /// </summary>
        public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
        {
            SetCursor(drawArea);
            SnapGrid = SnapTypeAllowed.NoSnap;
            PointD mousePosi = drawArea.BackTrackMouseD(e.Location);
            PointI iPos = new PointI(e.Location);
            CurrentStep = CurrentEditControl();
            if (CurrentStep == 2)
            {
                if (CurrentEntity != null)
                {
                    uint prior = CurrentEntity.GetPointNo(LINE_FROM);
                    // The line's from end is moved only when the start point has changed, is not
                    // the new-point marker, and is set.
                    if (prior != clickPointNos[0] && prior != this.App.PgmSet.NEWPOINT && clickPointNos[0] != 0)
                    {
                        MCfilept fePoint = drawArea.mcd.GetFilePoint(clickPointNos[0]);
                        if (fePoint != null)
                            CurrentEntity.SetPoint(LINE_FROM, clickPointNos[0], fePoint);
                    }
                }
                else if (clickPointNos[0] > 0)
                {
                    MCfilept fePoint = drawArea.mcd.GetFilePoint(clickPointNos[0]);
                    if (fePoint != null && fePoint.IsValid())
                        startPoint.Copy(fePoint.GetPointD());
                    TrackerUpdate(drawArea, 1, startPoint, clickPointNos[0]);
                }
                SnapGuidePoint(drawArea, CurrentEntity, ToPointHandleLine, iPos, ref mousePosi);
                drawArea.ViewRefresh();
            }
            else if (CurrentStep == 1)
            {
                DestroyCurrentEntity();
                SnapGuidePoint(drawArea, iPos, ref mousePosi);
                drawArea.ViewRefresh();
            }
        }
    }
}
