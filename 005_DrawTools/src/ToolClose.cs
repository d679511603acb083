/*
 * Turns a table of bearing and distance legs into a traverse of survey lines that starts at a
 * chosen point, and reports how far the traverse misses a closing point. Two picked points and a
 * Bowditch flag come from the input form or from mouse clicks. While the user edits,
 * UpdateTrackers sums the legs into perim, deast and dnorth, draws them as guide lines, and sends
 * the misclosure bearing, distance and ratio back to the form. NewEntity then runs the same sums
 * again inside an undo block and creates the real points and lines, optionally spreading the
 * misclosure over the legs. SkipMessage is shared between these two paths.
 */
using System;
using System.Data;
using System.Collections;
using Base;
using Base.Drawing;
using JaltaRa;
using File_MCD;
using CommonSettings;
using ControlBase.CaldeLin;
using DrawTools.App;

namespace DrawTools
{
    /// <summary>
    /// Closing-traverse tool. clickPointNos[0] is the point the traverse starts from and
    /// clickPointNos[1] is the point it should close on.
    /// </summary>
    class ToolClose : ToolLine
    {
        /// <summary>
        /// Running totals over the parsed table rows: perim is the sum of leg distances, and deast
        /// and dnorth are the summed east and north components. UpdateTrackers and NewEntity both
        /// reset them before each pass.
        /// </summary>
        private double perim = 0.0;
        private double deast = 0;
        private double dnorth = 0;
        /// <summary>
        /// Form flag for the adjustment. Only the exact value "Y" turns on the proportional
        /// correction in NewEntity.
        /// </summary>
        private string bowditch;

        /// <summary>
        /// Point numbers seen on the last UpdateTrackers call, one per picked point.
        /// </summary>
        private uint[] priorpts = new uint[2];
        private double[][] coords = new double[][] { new double[2], new double[2], new double[2], new double[2] };

        public ToolClose(AppManager Appin) : base(Appin) { }
        public ToolClose(AppManager Appin, string data, int type) : base(Appin)
        {
            Ex = data;
            ToolType = type;
        }

        // Main Routines
        public override void Initial()
        {
            base.Initial();
            // Four steps, which OnMouseUp walks through: pick the start point, pick the closing
            // point, then two steps that are reached only by stepping forward.
            Steps = 4;
            AddFirstMenuName("Draw.Close");
            AllowNewPoint = false;
            SnapPoint = SnapTypeAllowed.PointSnap;
            SnapGrid = SnapTypeAllowed.NoSnap;
            AllowObjectSelectionMenu = true;
            UseExtendedDataEntry = true;
        }

        /// <summary>
        /// Creates the input form only for the "Draw.Close" command. After that, any valid form is
        /// shown, focused and seeded with the last point used as its start point.
        /// </summary>
        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);
            if (Ex == "Draw.Close" && !IsDGS && !ValidInputForm())
            {
                InputForm = drawArea.FormFactory.CreateForm(ToolType);
                InputForm.SendCommand("InputForm.StoreLocked.True");
                InputForm.SendCommand("InputForm.LockActive.True");
                InputForm.SendCommand("InputForm.HandleMessages.True");
            }
            if (!IsDGS && ValidInputForm())
            {
                // When points are already selected, the form takes them as its default input.
                if (drawArea.SetPostBackSelection(typeof(DrawPoint)))
                {
                    InputForm.SendCommand("InputForm.DefaultToSelected.True");
                }
                InputShow();
                // The attribute-entry switch is added only once, so restarting the tool does not
                // add it twice.
                if (Switches.Count == 0)
                {
                    AddFormSwitch(drawArea, "50.Enter.Point.Attributes");
                }
                ToolSetFocus(drawArea);
                LoadStartPoint(drawArea.PostBackMng.GetLinkPoints("Last.Point"));
            }
            InternalFlag = false;
        }

        /// <summary>
        /// On the "SelectionPathTextData" request, the response is cleared first so the caller gets
        /// an empty string whenever no path is found. Otherwise it gets the closing data, as CSV,
        /// of the connected path through the start point. The switch is then always passed on to
        /// the base class.
        /// </summary>
        public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
        {
            if (data == "SelectionPathTextData")
            {
                drawArea.SendMessageResponse = "";
                if (clickPointNos[0] != 0)
                {
                    File_MCD.MCfilept pt = drawArea.mcd.GetFilePoint(clickPointNos[0]);
                    if (pt != null)
                    {
                        uint pt1 = clickPointNos[0];
                        uint[] path = new uint[4];
                        // The path search starts in the middle at the start point's world
                        // position. It can update pt1 and fill path through the ref and array
                        // arguments.
                        ArrayList entities = GeometryTools.FindPathFromMiddle(drawArea, pt.GetPointW(), ref pt1, path);

                        if (entities != null && entities.Count > 0)
                        {
                            // The DrawPath is disposed as soon as its CSV text has been read.
                            using (DrawPath dp = DrawPath.GetPathFromEntitiesArray(entities, true, clickPointNos[0]))
                            {
                                drawArea.SendMessageResponse = (dp.GetPathCloseDataAsCSV(drawArea));
                            }
                        }
                    }
                }
            }
            return base.ToggleSwitch(drawArea, data);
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
        /// Reads three form fields in order: data[1] start point, data[2] closing point, data[3]
        /// Bowditch flag. data[0] holds the command name and is not read here.
        /// </summary>
        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            // Sets new valid input data from the Form in the local variables, shows a message on error.

            bool ret = false;
            int ptr = 1;
            try
            {
                // ptr++ runs before PointValidation is called, so if a field throws, ptr - 1 in
                // the catch is the index of the field that failed. For example, a bad closing
                // point leaves ptr at 3 and reports field 2.
                clickPointNos[0] = PointValidation(drawArea, 0, data[ptr++]);
                clickPointNos[1] = PointValidation(drawArea, 1, data[ptr++]);
                bowditch = data[ptr++];

                // The value 99 marks success. The finally block refreshes the trackers only when
                // this line was reached.
                ptr = 99; // no errors trapped !
            }
            catch (Exception e)
            {
                // Errors found during setting of input values 
                if (ValidInputForm())
                {
                    // The form stays locked after a bad entry, so the faulty value is not
                    // accepted.
                    InputForm.SendCommand("InputForm.StoreLocked.True");
                }
                ToolError(ptr - 1, e.Message);
            }
            finally
            {
                // Actions taken on any input value changes (But not if an error was found...)
                if (ptr >= 99 && ValidInputForm())
                {
                    UpdateTrackers(drawArea);
                    ret = true;
                }
            }
            return ret;
        }
        /// <summary>
        /// Redraws the guide traverse and recomputes the misclosure shown on the form. The start
        /// point must exist, but the closing point may be missing; in that case the traverse is
        /// measured back to its own start.
        /// </summary>
        private void UpdateTrackers(DrawAreaControl drawArea)
        {
            bool update = true;
            // Copies the current point numbers into priorpts for the next comparison.
            for (int i = 0; i < priorpts.Length; i++)
            {
                if (clickPointNos[i] != priorpts[i]) { update = true; }
                priorpts[i] = clickPointNos[i];
            }
            // The lock state is captured before this method changes it, so focus can be restored
            // at the end only if the form was locked on entry.
            bool locked = InputForm.IsValid("StoreLocked");
            // always clear the guide entities.
            TrackerClearGuideEntities(drawArea);
            // SkipMessage is a one-shot flag set by NewEntity after it creates lines. The next
            // call consumes it, so the guide lines are not drawn again while the command is
            // rebuilt.
            bool skip = SkipMessage;
            if (SkipMessage) { SkipMessage = !SkipMessage; }
            if (update || InputForm.IsValid("StoreLocked"))
            {
                if (!skip)
                {
                    // Any changes to input values, update back and forth
                    MCfilept[] pts = new MCfilept[2];
                    bool valid = true;

                    double bearing = 0, distance = 0, fromEast = 0, fromNorth = 0;


                    // The form is locked while the values are recalculated. It is unlocked again
                    // only if the result is valid.
                    InputForm.SendCommand("InputForm.StoreLocked.True");

                    // Get World Points and add to Tracker
                    for (int i = 0; i < priorpts.Length; i++)
                    {
                        pts[i] = drawArea.mcd.GetFilePoint(clickPointNos[i]);
                        if (pts[i] == null)
                        {
                            // Only a missing start point makes the result invalid. A missing
                            // closing point just gets no cross drawn.
                            if (i == 0) { valid = false; }
                        }
                        else
                        {
                            TrackerDrawCross(drawArea, pts[i].GetPointD());
                            if (i == 0)
                            {
                                fromEast = pts[i].east;
                                fromNorth = pts[i].north;
                            }
                        }
                    }
                    // check the grid data is valid, and if there's grid data, show the closure vector
                    if (valid && InputForm.SendCommand("InputForm.CheckTableData") != null)
                    {

                        try
                        {
                            // Rows that ParseDataRecord rejects are skipped: they add nothing to
                            // the totals and draw no guide line. Any exception while reading the
                            // table marks the result as invalid.
                            DataTable dataTable = InputGetDataTable();
                            perim = 0;
                            deast = 0;
                            dnorth = 0;

                            foreach (DataRow row in dataTable.Rows)
                            {
                                if (App.PgmSet.ParseDataRecord(dataTable, row, null, ref bearing, ref distance))
                                {
                                    double Je = 0, Jn = 0;

                                    // coord splits the leg into east and north components. Each
                                    // guide line starts where the previous one ended, so the guide
                                    // lines join end to end.
                                    SurveyMaths.coord(bearing, distance, ref Je, ref Jn);

                                    perim += distance;
                                    deast += Je;  // total arrival shift in direction of ArrPt
                                    dnorth += Jn; // total arrival shift in direction of ArrPt

                                    CurrentEntity = new DrawLine(drawArea, fromEast, fromNorth, fromEast + Je, fromNorth + Jn);
                                    CurrentEntity.AddNewGuideObject();
                                    fromEast += Je;
                                    fromNorth += Jn;
                                }
                            }
                            // Clearing CurrentEntity keeps the last guide line from being treated
                            // as the line in progress.
                            CurrentEntity = null; // to restart the drawing
                        }
                        catch
                        {
                            valid = false;
                        }


                    }
                    else
                    {
                        valid = false;
                        // The error is shown only once a start point has been entered, so an empty
                        // form raises no message.
                        if (clickPointNos[0] != 0)
                        {
                            FocusOnError = false;
                            ToolError(5, "Not Enough Data for Calculations");
                        }
                    }

                    // Update local variables
                    string[] calcs = new string[10];
                    // calcs slots 0 and 1 echo the point numbers. Slots 4, 5 and 6 carry the
                    // misclosure bearing, misclosure distance and precision ratio.
                    calcs[0] = App.PgmSet.IntegerText(clickPointNos[0]);
                    calcs[1] = App.PgmSet.IntegerText(clickPointNos[1]);
                    if (valid)
                    {
                        double dEast = 0;
                        double dNorth = 0;

                        // calculate distance between CloseFrom and CloseTo and pass adjustment factor to scale down error to arrive at ClosTo
                        if (pts[1] != null) { dEast = pts[1].east - pts[0].east; dNorth = pts[1].north - pts[0].north; }
                        // The misclosure is the actual offset from start to closing point minus
                        // the offset the legs add up to. Example: start (1000, 2000), close (1100,
                        // 2000), legs summing to (99.95, 0.02) give (0.05, -0.02), a distance of
                        // about 0.0539. With a perimeter of 100, the ratio in slot 6 is about
                        // 1857.
                        SurveyMaths.polar(dEast - deast, dNorth - dnorth, ref bearing, ref distance);
                        calcs[4] = App.PgmSet.BearingText(bearing);
                        calcs[5] = App.PgmSet.DistanceTextLong(distance);
                        calcs[6] = App.PgmSet.NumberText(perim / (distance), 9);
                        InputForm.SendCommand("InputForm.StoreLocked.False");
                    }
                    else
                    {
                        // The literal "null" is sent in place of the three results when there is
                        // nothing to show.
                        calcs[4] = "null";
                        calcs[5] = "null";
                        calcs[6] = "null";
                        InputForm.SendCommand("InputForm.StoreLocked.True");
                    }
                    if (ValidInputForm())
                    {
                        InputSetData(calcs);
                        // Focus is handed back to the form only if it was locked on entry and the
                        // tool is still picking points.
                        if (locked && CurrentStep < 3)
                        { InputSetFocusToControl(); }
                    }
                }
            }
        }

        /// <summary>
        /// Acts only on commands beginning with "NewClose". It re-reads the form, then inside one
        /// undo/redo block creates a point and a line for each parsed leg, chaining from the start
        /// point.
        /// </summary>
        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            // Should return true if the entity is succesfully created

            bool ret = false;

            string[] tmp = new string[10];
            int errState = 0;
            // Validate input...

            if (data[0].StartsWith("NewClose"))
            {
                if (GetInputData(drawArea, data))
                {
                    NewEntityBase newBase = GetPointEntryData(drawArea, data);
                    // return false if we're going to use the default data entry toolbar
                    if (newBase.JumpToToolBar) { return false; }

                    bool valid = true;

                    TrackerClearGuideEntities(drawArea);

                    //  Need both points to continue
                    MCfilept[] pt1 = new MCfilept[2];
                    double bearing = 0, distance = 0, fromEast = 0, fromNorth = 0;

                    // With no closing point, the closing point becomes the start point, so the
                    // traverse is treated as a loop back to its start.
                    if (clickPointNos[1] == 0) { clickPointNos[1] = clickPointNos[0]; } // fix for the entity grid

                    for (int i = 0; i < priorpts.Length; i++)
                    {
                        pt1[i] = drawArea.mcd.GetFilePoint(clickPointNos[i]);
                        if (pt1[i] == null) { valid = false; continue; }
                        if (i == 0)
                        {
                            fromEast = pt1[i].east;
                            fromNorth = pt1[i].north;
                        }
                    }

                    if (valid && newBase != null)
                    {
                        // New points created for the traverse get the code "CLOSE" by default.
                        newBase.DefaultCode = "CLOSE";

                        // All points and lines are created under one undo lock, so the whole
                        // traverse can be undone as one step.
                        using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), data[0]))
                        {
                                try
                                {
                                DataTable dataTable = InputGetDataTable();
                                double deltaEast = pt1[1].east - pt1[0].east;
                                double deltaNorth = pt1[1].north - pt1[0].north;
                                perim = 0;
                                deast = 0;
                                dnorth = 0;
                                int records = 0;
                                // First pass: totals only. The adjustment in the second pass needs
                                // the full perimeter and misclosure before any leg is placed.
                                // records counts only the rows that parsed, so it matches ptr in
                                // the second pass.
                                foreach (DataRow row in dataTable.Rows)
                                {
                                    if (App.PgmSet.ParseDataRecord(dataTable, row, null, ref bearing, ref distance))
                                    {
                                        double east1 = 0, north1 = 0;
                                        SurveyMaths.coord(bearing, distance, ref east1, ref north1);
                                        deast += east1;
                                        dnorth += north1;
                                        perim += distance;
                                        records++;
                                    }
                                }
                                int ptr = 0;
                                foreach (DataRow row in dataTable.Rows)
                                {
                                    if (App.PgmSet.ParseDataRecord(dataTable, row, null, ref bearing, ref distance))
                                    {
                                        if (bowditch == "Y")
                                        {
                                            // Bowditch correction, spread the closure error over each leg in proportion to its distance
                                            double east1 = 0.0;
                                            double north1 = 0.0;
                                            SurveyMaths.coord(bearing, distance, ref east1, ref north1);

                                            // Each leg gets a share of the misclosure in
                                            // proportion to its length. Example: misclosure east
                                            // 0.05, perimeter 100, a 40 m leg, so its east
                                            // component grows by 0.05 × 40 / 100 = 0.02.
                                            east1 = east1 + ((deltaEast - deast) * distance / perim);
                                            north1 = north1 + ((deltaNorth - dnorth) * distance / perim);

                                            // The corrected components are turned back into a
                                            // bearing and distance, which the traverse step below
                                            // uses.
                                            SurveyMaths.polar(east1, north1, ref bearing, ref distance);
                                        }

                                        double arrivalEast = fromEast;
                                        double arrivalNorth = fromNorth;

                                        uint arriveNo = 0;

                                        // Every leg gets a new or matched point except the last
                                        // leg of an adjusted traverse. That leg is sent to the
                                        // existing closing point, so rounding left in the
                                        // corrected sums cannot create a second point near it.
                                        if (false == ((bowditch == "Y") && ((ptr == (records - 1)))))
                                        {
                                            newBase.CalculateHeight(drawArea, arrivalEast, arrivalNorth);

                                            // calculate the traverse based on the input settings
                                            SurveyMaths.traverse(bearing, distance, ref arrivalEast, ref arrivalNorth);
                                            // FindAddNewWorldPoint either reuses a point at the
                                            // arrival position or adds one, and returns its
                                            // number.
                                            arriveNo = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, arrivalEast, arrivalNorth, newBase, 0);
                                        }
                                        else // the last leg of the adjusted traverse ends on the closing point
                                        {
                                            arriveNo = clickPointNos[1]; // point number to draw to.
                                            arrivalEast = pt1[1].east;
                                            arrivalNorth = pt1[1].north;
                                        }
                                        DrawLine newEntity = new DrawLine(drawArea, fromEast, fromNorth, arrivalEast, arrivalNorth);
                                        // After the line is created, clickPointNos[0] moves on to
                                        // the arrival point. The next leg chains from it, and once
                                        // the loop ends it holds the last point reached.
                                        CreateNewUniqueLine(newEntity, clickPointNos[0], arriveNo);
                                        clickPointNos[0] = arriveNo;
                                        fromEast = arrivalEast; // copy for next iteration of the loop
                                        fromNorth = arrivalNorth;// copy for next iteration of the loop
                                        ptr++; // used to mark the entry number so we can identify the last entry in the table
                                    }
                                }
                            }
                            catch 
                            {
                                // no processing for bad coordinates in this tool
                            }
                            UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                        }

                        ret = true;
                        TrackerClearGuideEntities(drawArea); // dont want the tracker lines anymore
                        // SkipMessage stops the next UpdateTrackers call from redrawing guide
                        // lines after the command is rebuilt.
                        SkipMessage = true; // don't want this to run again when the command is rebuilt
                    }
                }
            }

            if (errState > 0)
            {
                drawArea.PostCommandRebuild();
                if (ValidInputForm())
                {
                    InputForm.Close();
                }
            }
            else if (ValidInputForm())
            {
                // The form is locked again after every attempt, so it is ready for the next entry.
                InputForm.SendCommand("InputForm.StoreLocked.True");
            }
            return ret;
        }
        public override bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint)
        {
            // Function to handle / hijack the selection routine
            bool ret = false;

            // The selection is passed on to the form. This method always returns false.
            RelayObjectSelection(drawArea, obj);

            return ret;
        }

        // Mouse Handling Routines
        public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
        {
            // handle mouse input here ....
            PointD world = drawArea.BackTrackMouseD(e.Location);
            PointI screen = new PointI(e.Location);

            SetCurrentEditControl(); // sets values in CurrentEntity, CurentState & CurrentPointKey
            // Step 1 snaps the click to the start point and step 2 snaps it to the closing point.
            // A zero point number means no point was found there.
            if (CurrentStep == 1)
            {
                clickPointNos[0] = SnapGuidePoint(drawArea, screen, ref world);

                if (!BreakCurrentAction && clickPointNos[0] == 0u) { InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound"); }
            }
            else if (CurrentStep == 2)
            {
                clickPointNos[1] = SnapGuidePoint(drawArea, screen, ref world);

                if (!BreakCurrentAction && clickPointNos[1] == 0u)
                {
                    InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");
                    // A failed pick for the closing point also removes the line being drawn from
                    // the start point.
                    DestroyCurrentEntity();
                }
            }
            else { InputDataKey = -1; } // don't update the form - since we're not moving state


            // The form moves forward only when InputDataKey is between 1 and 4. From step 2 it
            // moves forward twice, skipping step 3, before the trackers are redrawn.
            if (ValidInputForm() && (InputDataKey > 0) && InputDataKey < 5)
            {
                if (CurrentStep == 2)
                {
                    NextStep();
                }
                NextStep();
                InputDataKey = CurrentStep;
                UpdateTrackers(drawArea);
            }
            ActivateInputForm(drawArea);
        }

        public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
        {
            SetCursor(drawArea);
            SnapGrid = SnapTypeAllowed.NoSnap; // Ensure No Snap Around Toggle.
            PointD world = drawArea.BackTrackMouseD(e.Location);
            PointI screen = new PointI(e.Location);

            // The current step is read from the form's focused control, so typing into a field
            // changes what the mouse picks.
            CurrentStep = CurrentEditControl();

            if (CurrentStep == 2)
            {
                // refresh while drawing line - check if points are OK
                if (CurrentEntity == null)
                {
                    // With no line in progress, a tracker is drawn from the start point's world
                    // position. The previous startPoint is kept if that point cannot be found or
                    // is not valid.
                    if (clickPointNos[0] > 0)
                    {
                        File_MCD.MCfilept pt1 = drawArea.mcd.GetFilePoint(clickPointNos[0]);
                        if (pt1 != null)
                        {
                            if (pt1.IsValid())  // use world location always, if valid
                            {
                                startPoint.Copy(pt1.GetPointD());
                            }
                        }
                        TrackerUpdate(drawArea, 1, startPoint, clickPointNos[0]);
                    }
                }
                else
                {
                    uint pt = CurrentEntity.GetPointNo(Tool.LINE_FROM);
                    // The line in progress is re-anchored only when the start point has changed,
                    // is not the new-point marker, and is set.
                    if ((pt != clickPointNos[0]) && (pt != App.PgmSet.NEWPOINT) && (clickPointNos[0] != 0))
                    { // update start point.
                        File_MCD.MCfilept pt1 = drawArea.mcd.GetFilePoint(clickPointNos[0]);
                        if (pt1 != null)
                        {
                            CurrentEntity.SetPoint(Tool.LINE_FROM, clickPointNos[0], pt1);
                        }
                    }
                }
                // Snapping the end of the line to the cursor gives the rubber-band effect while
                // the closing point is chosen.
                SnapGuidePoint(drawArea, CurrentEntity, ToPointHandleLine, screen, ref world);
                drawArea.ViewRefresh();
            }
            else if (CurrentStep == 1) // display will show selected item
            {
                DestroyCurrentEntity(); // clean up display
                SnapGuidePoint(drawArea, screen, ref world);
                drawArea.ViewRefresh(); // clean up display
            }

        }
    }
}
