/*
 * Measures the area and perimeter enclosed by a chain of points, lines and arcs. Each pick,
 * whether a mouse click, a typed set of point numbers or a segment of a path found by SearchPath,
 * ends in LoadPointDetails. That method classifies the pick as a point, line or arc by which
 * clickPointNos are valid, and feeds it into the shared GeometryAreaCalc until the calculator
 * reports the outline finished. The calculator's startPointNo marks a measurement in progress, and
 * zero means the next pick begins a new one. On finishing, the area and perimeter are shown,
 * logged and kept as text, so that ToggleSwitch can write them into the job summary.
 */
using ControlBase.CaldeLin;
using CommonSettings;
using DrawTools.App;
using File_MCD;
using ResourcesBase;
using JaltaRa;
using System.Collections;

using MouseEventArgs = Base.Drawing.MouseEventArgs;



namespace DrawTools
{
    class ToolQueryArea : ToolObject
    {

        // Calculations
        #region

        private bool pathSearch;
        
        #endregion 



        // Searching for path by Area
        #region

        private uint[] testPointNos = new uint[4];
        /// <summary>
        /// Copy of testPointNos taken at the start of each mouse release. It lets the continuity
        /// check compare the new segment's ends with the previous pick's ends.
        /// </summary>
        private uint[] prevClickPointNos = new uint[4];
        /// <summary>
        /// Area of the previous finished measurement. It is shown in slot 5 next to a new result
        /// and compared with calcs.area in OnMouseMove.
        /// </summary>
        private double lastarea;
        /// <summary>
        /// These are set only when a measurement finishes and are emptied by ToolStart.
        /// ToggleSwitch writes them to the job summary only when both are non-empty.
        /// </summary>
        private string areaText = "";
        private string perimeterText = "";

        #endregion

        /// <summary>
        /// Set by NewEntity after a typed entry succeeds. The next LoadPointDetails call reads it
        /// to set the to and centre slots to "null", then resets it.
        /// </summary>
        private bool clearInput;
        /// <summary>
        /// Shared accumulator for the current outline; every pick adds its point, line or arc to
        /// it.
        /// </summary>
        private GeometryAreaCalc calcs = new GeometryAreaCalc();
        
        //Constructurs
        public ToolQueryArea(AppManager Appin, string data, int type) : base(Appin) 
        {
            Ex = data;
            ToolType = type;
        }   


        // Tool Settings
        public override void Initial()
        {
            Steps = 4; 
            AddFirstMenuName("Query.Area");
            SnapPoint = SnapTypeAllowed.PointAndAllLinesSnap;
            SnapGrid = SnapTypeAllowed.NoSnap;     
            AllowNewPoint = false; 
            QueryTool = true;   
            AllowObjectSelectionMenu = true;
            // Limits the continuity check in OnMouseUp to the from and to slots.
            ValidClickPoints = 2;
            base.Initial();
        }




        // Standard Functions
        #region

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);
            areaText = "";
            perimeterText = "";
            if (!ValidInputForm())
            {
                InputForm = drawArea.FormFactory.CreateForm(ToolType);
            }
            InputShow();

            base.ToolSetFocus(drawArea);
            AddFormSwitch(drawArea, "05.Clear.Entries");
        }

        public override bool ToolCancel(DrawAreaControl drawArea)
        {
            base.ToolCancel(drawArea);
            ToolSetFocusLost(drawArea);
            return true;
        }

        public override bool ClearInput(DrawAreaControl drawArea, string[] data)
        {
            base.ClearInput(drawArea, data);
            // Zeroing all three point arrays and unselecting everything drops the picks of a
            // partial outline.
            ClearPointNumbers();
            drawArea.LayerMng.UnSelectAll();
            drawArea.PostCommandRebuild();
            return false;
        }

        private void ClearPointNumbers()
        {
            // The loop bound comes from testPointNos (four entries), so clickPointNos must hold at
            // least four entries.
            for (int i = 0; i < testPointNos.Length; i++)
            {
                testPointNos[i] =
                    prevClickPointNos[i] =
                    clickPointNos[i] = 0;
            }
        }

        public override void ToolSetFocus(DrawAreaControl dac)
        {
            base.ToolSetFocus(dac);
            Start = true;
        }

        public override void ToolSetFocusLost(DrawAreaControl dac)
        {
            base.ToolSetFocusLost(dac);
            DestroyCurrentEntity();
            TrackerClearGuideEntities(dac);
        }


        public override bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint)
        {
            bool SelectionMade = false;
            RelayObjectSelection(drawArea, obj);            
            return SelectionMade;
        }

        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            // clearInput is reset before parsing, so only a NewEntity call that follows a good
            // parse can set it.
            bool validData = clearInput = false;
            // Captured before the start field is read. It is true only when no measurement is
            // under way and path search is on.
            bool setPathSearch = (calcs.startPointNo == 0 && pathSearch);
            int field = 1;
            try
            {
                // data is offset by one from the form slots. data[1] to data[3] are from, to and
                // centre, data[4] (the area slot) is skipped, and data[5] is the start point.
                clickPointNos[0] = PointValidation(drawArea, 0, data[(field++)]);
                clickPointNos[1] = PointValidation(drawArea, 1, data[(field++)]);
                clickPointNos[2] = PointValidation(drawArea, 2, data[(field++)]);
                field++;
                // The start field is read straight into calcs, so typed input can change which
                // measurement is in progress.
                calcs.startPointNo = (uint)App.PgmSet.IntegerValue(data[(field++)]);
                field = 99;
            }
            catch (System.Exception excep)
            {
                ToolError(field - 1, excep.Message);
            }
            finally
            {
                if (field >= 99)
                {
                    // An empty first point means no typed segment. validData is false, so
                    // NewEntity goes no further, and path search is switched on.
                    validData = clickPointNos[0] != 0;
                    pathSearch = !validData;

                    // No start point means a new measurement. The calculator is cleared, and the
                    // typed from point, if any, becomes the start shown in slot 4, with slot 5
                    // showing the previous area.
                    if (calcs.startPointNo == 0)
                    {
                        string[] dataout = new string[10];
                        calcs.Clear();
                        if (clickPointNos[0] != 0)
                        {
                            calcs.startPointNo = clickPointNos[0];
                            dataout[4] = App.PgmSet.IntegerText(calcs.startPointNo);
                        }
                        dataout[3] = "null";

                        dataout[5] = App.PgmSet.AreaText(lastarea);
                        InputSetData(dataout);
                        TrackerClearGuideEntities(drawArea);
                    }
                    else
                    {
                        // With a start point present, path search returns to its earlier state. If
                        // that state was on, the start point just parsed is dropped back to 0.
                        pathSearch = setPathSearch;
                        if (pathSearch) calcs.startPointNo = 0;
                    }
                }
            }
            return validData;
        }


        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool createnow = false;
            // Only the Query command is handled.
            if (data[0] == "Query")
            {
                string[] dataout = new string[10];
                if (GetInputData(drawArea, data))
                {
                    // The last click point is used only for guide snapping; the segment itself
                    // comes from the clickPointNos that GetInputData filled.
                    createnow = LoadPointDetails(drawArea, drawArea.DcmMng.LastClickPoint, dataout);
                    if (((ValidInputForm()) & createnow))
                    {
                        InputForm.SetExtraData("Perimeter", new string[] { perimeterText });

                        InputSetData(dataout);
                        InputSetStoreComplete(true);
                        InputSetFocusToControl(CurrentStep = 1);

                        // Tells the next LoadPointDetails call to set the to and centre slots to
                        // "null".
                        clearInput = true;
                    }
                }
            }
                return createnow;
        }

        #endregion



        // Button M/U/D and Mouse
        // More Options
        #region
        public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
        {
           
            // Writes the last finished measurement into the job summary inside one undo step, and
            // creates new job settings when none exist. Every switch name, this one included, is
            // still passed to the base handler.
            if (data == "Update.Job.Summary.Area" )
            {
                if (!string.IsNullOrEmpty(areaText) && !string.IsNullOrEmpty(perimeterText))
                {

                    using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Job.Summary.Update"))
                    {
                        CommonSettings.CurrentSettingsJob job = null; 
                        if (!drawArea.NameMng.GetJobSummary(drawArea.MCDMng, ref job))
                        {
                            job = drawArea.NameMng.GetNewJobSettings();
                        }
                        else
                        {
                            job.NewJob = false;
                            job.InJobFile = true;
                        }

                        job.LotArea = areaText;
                        job.LotPerimeter = perimeterText;

                        drawArea.SaveJobSummary(job);
                        UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                    }

                }

               
            }
            return base.ToggleSwitch(drawArea, data);
        }
        /// <summary>
        /// Classifies the pick by which of the first three clickPointNos are valid. A valid from
        /// point alone gives a point; a valid to point gives a line, or a point when both numbers
        /// match; and a valid centre together with a valid to point gives an arc. Example: 5, 6, 0
        /// is a line, 5, 6, 9 with 9 valid is an arc, and 5, 5, 0 is a point.
        /// </summary>
        private bool LoadPointDetails(DrawAreaControl drawArea, JaltaRa.PointI screenPoint, string[] dataout)
        {

            bool result = false;
           
            int foundPoints = 0;
            int fieldtotest = 0;
            System.Type type = null;

            uint start = 0;
            uint end = 0;
            uint centre = 0;


            MCfilept pointtest = drawArea.mcd.GetFilePoint(clickPointNos[fieldtotest]);

            if ((pointtest != null) && pointtest.IsValid())
            {
                foundPoints++;
                // testPointNos keeps the valid numbers, and OnMouseUp copies them into
                // prevClickPointNos for the next continuity check.
                testPointNos[fieldtotest] = start = clickPointNos[fieldtotest];
                dataout[fieldtotest] = App.PgmSet.IntegerText(clickPointNos[fieldtotest]);
                type = typeof(DrawPoint);
            }

            fieldtotest++;
            MCfilept pointtest1 = drawArea.mcd.GetFilePoint(clickPointNos[fieldtotest]);
            if ((pointtest1 != null) && pointtest1.IsValid())
            {
                foundPoints++;
                testPointNos[fieldtotest] = end = clickPointNos[fieldtotest];
                dataout[fieldtotest] = App.PgmSet.IntegerText(clickPointNos[fieldtotest]);

                if (clickPointNos[0] == clickPointNos[1])
                {
                    type = typeof(DrawPoint);
                }
                else
                {
                    type = typeof(DrawLine);
                }
            }

            fieldtotest++;
            MCfilept pointtest2 = drawArea.mcd.GetFilePoint(clickPointNos[fieldtotest]);
            if ((pointtest2 != null) && pointtest2.IsValid())
            {
                foundPoints++;
                testPointNos[fieldtotest] = centre = clickPointNos[fieldtotest];
                dataout[fieldtotest] = App.PgmSet.IntegerText(clickPointNos[fieldtotest]);
                // A valid centre overrides the line type when the to point is also valid.
                if ((pointtest1 != null) && pointtest1.IsValid())
                {
                    type = typeof(Draw2PointArc);
                }
            }

            fieldtotest++;


            bool FinishedNow = false;
            // Becomes End when the arc is found only with its ends reversed. AddArc and
            // CreateArcTracker then take the points in the other order.
            string arcend = "Start";
            if (type != null)
            {

                if (type == typeof(DrawPoint))
                {
                    Entity ent = drawArea.LayerMng.FindEntity(clickPointNos[0], type);
                    if (ent != null)
                    {

                        drawArea.LayerMng.SelectObject(ent);

                        // Guides from an earlier outline are cleared when calcs.IsStart accepts
                        // this pick's from point.
                        if (calcs.IsStart(start))
                        {
                            drawArea.GuideMng.ClearGuideEntities();
                        }
                        // A true result finishes the measurement below. It is also kept in
                        // FinishedByMouseClick, which SearchPath reads.
                        FinishedNow = calcs.FinishedByMouseClick = calcs.AddPoint(pointtest);
                    }
                }
                else if (type == typeof(DrawLine))
                {
                    Entity ent = drawArea.LayerMng.FindEntity(clickPointNos[0], clickPointNos[1], type);

                    // The line is tried in both point orders, so a line stored from 6 to 5 is
                    // still found for 5, 6. A line that is not found at all is still added to the
                    // calculation.
                    if (ent == null)
                    {
                        ent = drawArea.LayerMng.FindEntity(clickPointNos[1], clickPointNos[0], type);
                    }

                    
                    if (ent != null)
                    {
                       
                        drawArea.LayerMng.SelectObject(ent);
                    }

                    if (calcs.IsStart(start))
                    {
                        drawArea.GuideMng.ClearGuideEntities();
                    }
                    FinishedNow = calcs.FinishedByMouseClick = calcs.AddLine(pointtest, pointtest1);

                }
                else if (type == typeof(Draw2PointArc))
                {
                    Entity ent = drawArea.LayerMng.FindEntity(clickPointNos[0], clickPointNos[1],  type);

                    // A reversed match is also accepted for arcs, and it flips arcend so the
                    // direction is kept.
                    if (ent == null)
                    {
                        ent = drawArea.LayerMng.FindEntity(clickPointNos[1], clickPointNos[0], type);
                        arcend = "End";
                    }

                    

                    if (ent != null)
                    {
                       
                        drawArea.LayerMng.SelectObject(ent);
                    }

                    if (calcs.IsStart(start))
                    {
                        drawArea.GuideMng.ClearGuideEntities();
                    }
                    FinishedNow = calcs.FinishedByMouseClick = calcs.AddArc(pointtest, pointtest1, pointtest2, (arcend == "Start"));

                }

                if (FinishedNow)
                {
                    if (type == typeof(Draw2PointArc))
                    {
                        CreateArcTracker(drawArea, new JaltaRa.PointD(pointtest.east, pointtest.north), new JaltaRa.PointD(pointtest1.east, pointtest1.north), new JaltaRa.PointD(pointtest2.east, pointtest2.north), arcend);
                    }
                    else
                    {


                        // For a closing line or point, guides are snapped at calcs.fre/frn and at
                        // calcs.starte/startn, with a tracker started between them.
                        SnapGuidePoint(drawArea, CurrentEntity, 2, screenPoint, calcs.fre, calcs.frn);
                        TrackerStart(drawArea, calcs.fre, calcs.frn);
                        SnapGuidePoint(drawArea, CurrentEntity, 2, screenPoint, calcs.starte, calcs.startn);
                    }

                    calcs.FinishNow();

                    dataout[3] = App.PgmSet.AreaText(calcs.area);
                    // The previous area goes into slot 5 before lastarea is updated. Example:
                    // finishing 120 after 0 shows 120 and 0; finishing 80 next shows 80 and 120.
                    dataout[5] = App.PgmSet.AreaText(lastarea);
                    lastarea = calcs.area;
                    // Zeroing startPointNo ends the measurement, so the next pick starts a new
                    // one, and path search is turned back on.
                    calcs.startPointNo = 0;

                    // When IsDGS is set, the area is shown in a balloon and the tool is cancelled
                    // at once.
                    if (IsDGS)
                    {
                        drawArea.ShowBalloon(string.Format("Area {0}", App.PgmSet.AreaText(calcs.area)));
                        drawArea.ToolCancel();
                    }
                    pathSearch = true;
                    CurrentEntity = null;

                }
                else // showing the totals. 
                {
                    // While the outline is open, the area slot stays "null" and only the running
                    // perimeter is reported below.
                    dataout[3] = "null";
                    if (type == typeof(Draw2PointArc))
                    {
                        CreateArcTracker(drawArea, new JaltaRa.PointD(pointtest.east, pointtest.north), new JaltaRa.PointD(pointtest1.east, pointtest1.north), new JaltaRa.PointD(pointtest2.east, pointtest2.north), arcend);
                    }

                    // A segment that begins at the measurement's start point also gets a tracker
                    // from the start, so the first segment shows both ends.
                    if (start == calcs.startPointNo)
                    {
                        if (type != typeof(Draw2PointArc))
                        {
                            TrackerStart(drawArea, calcs.starte, calcs.startn);
                            SnapGuidePoint(drawArea, CurrentEntity, 2, screenPoint, calcs.fre, calcs.frn);
                        }
                        TrackerStart(drawArea, calcs.fre, calcs.frn);
                    }
                    else
                    {
                        SnapGuidePoint(drawArea, CurrentEntity, 2, screenPoint, calcs.fre, calcs.frn);
                        TrackerStart(drawArea, calcs.fre, calcs.frn);
                    }
                }

                if (clearInput)
                {
                    dataout[1] = dataout[2] = "null";
                }

                if (ValidInputForm())
                {
                    InputSetData(dataout);
                    InputSetFocusToControl(CurrentStep = 1);
                }

                if (FinishedNow)
                {
                    // The texts are kept for ToggleSwitch before the calculator is cleared at the
                    // end of this block.
                    perimeterText = App.PgmSet.DistanceText(calcs.perimeter);
                    areaText = App.PgmSet.AreaText(calcs.area);

                    if (ValidInputForm())
                    {
                        InputForm.SetExtraData("Perimeter", new string[] { perimeterText });
                    }
                    

                    drawArea.StatusMessage("mc.Area.Calc.Perimeter.Text", perimeterText);
                    string logtext = string.Format(PDN_Resources.GetString("mc.Area.Calc.AreaLog.Text"), areaText, perimeterText);
                    drawArea.JobLogMng.WriteTabbedDateLine(logtext);
                    drawArea.StartConsole(false);
                    calcs.Clear();
                }
                else
                {
                    drawArea.StatusMessage("mc.Area.Calc.Distance.Text", App.PgmSet.DistanceText(calcs.perimeter));
                }
                clearInput = false;
            }

            return result;
            
        }
        #endregion


        // Tracker
        // Snapping and Tracking
        #region
         public override uint SnapGuidePoint(DrawAreaControl drawArea, Entity obj, int handle, JaltaRa.PointI screenPoint, double x, double y)
         {
            JaltaRa.PointD point = new PointD(x, y);
            uint SnappedPoint = SnapGuidePoint(drawArea, obj, handle, screenPoint, ref point, true);
            if (obj != null) obj.CopyTo(GuideEntities.LastEntity);
            obj = null;
            return  SnappedPoint;
        }

        
        public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
        {

            PointD point = drawArea.BackTrackMouseD(e.Location);
            PointI screenPoint = new PointI(e.Location);
            string[] dataout = new string[10];

            bool selected = false;

            // The point slots start as "null", so any slot a pick does not fill is sent to the
            // form as "null".
            dataout[0] = dataout[1] = dataout[2] = "null";
            SetCurrentEditControl(-1, true);

            // reset the field
            for (int i = 0; i < testPointNos.Length; i++)
            {
                // The previous pick's valid points are kept before clickPointNos is cleared for
                // this click.
                prevClickPointNos[i] = testPointNos[i];
                clickPointNos[i] = 0;
            }

            bool forceSearch = false;
            // Under IsDGS, every click goes straight to a path search from step 1, with no
            // measurement under way.
            if (IsDGS)
            {
                CurrentStep = 1;
                pathSearch = forceSearch = true;
                calcs.startPointNo = 0;
            }

            if (CurrentStep == 1 | forceSearch)
            {
                // In step 1 a snapped point becomes the from point; otherwise the click looks for
                // an arc or line.
                uint snappedPointNo = SnapGuidePoint(drawArea, screenPoint, ref point, false);

                if (BreakCurrentAction)
                {
                    // You clicked on a point that is not visible
                }
                else if (snappedPointNo != 0 && !forceSearch)
                {
                    clickPointNos[0] = snappedPointNo;
                    dataout[0] = App.PgmSet.IntegerText(clickPointNos[0]);
                    // Key 4 makes the block at the end of this method store the form after this
                    // pick.
                    InputDataKey = 4;
                }
                else
                {
                    // Without a snapped point, or during a forced search, the click tries an arc
                    // first and then a line.
                    Entity ent = drawArea.LayerMng.SnapToAndSelectEntity(typeof(Draw2PointArc));

                    if (ent != null)
                    {
                        selected = true; // potential line best guess.
                        // The arc's points 0 and 2 are its ends and point 1 fills the centre slot.
                        // The ends are passed by ref with the click position so CheckDirection can
                        // set their order.
                        uint start = ent.GetPointNo(0);
                        uint end = ent.GetPointNo(2);

                        CheckDirection(drawArea, point, ref start, ref end);
                        clickPointNos[0] = start;
                        clickPointNos[1] = end;
                        clickPointNos[2] = ent.GetPointNo(1);

                        dataout[0] = App.PgmSet.IntegerText(clickPointNos[0]);
                        dataout[1] = App.PgmSet.IntegerText(clickPointNos[1]);
                        dataout[2] = App.PgmSet.IntegerText(clickPointNos[2]);

                        InputDataKey = 4;
                        clearInput = false;
                    }
                    else
                    {
                       Entity ent1 = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
                        if (ent1 != null)
                        {
                            selected = true; // potential line best guess.
                            uint start = ent1.GetPointNo(0);
                            uint end = ent1.GetPointNo(1);

                            CheckDirection(drawArea, point, ref start, ref end);
                            clickPointNos[0] = start;
                            clickPointNos[1] = end;

                            dataout[0] = App.PgmSet.IntegerText(clickPointNos[0]);
                            dataout[1] = App.PgmSet.IntegerText(clickPointNos[1]);
                            dataout[2] = "null";

                            InputDataKey = 4;
                            clearInput = false;
                        }
                    }

                    if (selected && calcs.startPointNo != 0)
                    {
                        bool endline = true;
                        int tot = 0;
                        for (int i = 0; i < this.ValidClickPoints; i++)
                        {
                            for (int j = 0; j < this.ValidClickPoints; j++)
                            {
                                if (prevClickPointNos[j] == clickPointNos[i] && prevClickPointNos[j] != 0)
                                {
                                    tot++;
                                    endline = false;
                                }
                            }
                        }

                        if (endline)
                        {
                            InputDataKey = DisplayMessage(drawArea, "mc.Error.Lines.Broken.Text", 4);
                        }
                    }

                    // Path search runs after an arc or line pick while the flag is on, and also
                    // when nothing was picked.
                    if (pathSearch) SearchPath(drawArea, new PointW(point), screenPoint, dataout);
                }
            }

            else if (CurrentStep == 2)
            {
                // Steps 2 and 3 fill the to and centre slots from a snapped point and advance the
                // step.
                uint snappedPointNo = SnapGuidePoint(drawArea, screenPoint, ref point, false);

                if (BreakCurrentAction)
                {
                    // You clicked on a point that is not visible
                }
                else if (snappedPointNo != 0)
                {
                    dataout[1] = App.PgmSet.IntegerText(snappedPointNo);
                 
                    clickPointNos[1] = snappedPointNo;
                    NextStep();
                    InputDataKey = CurrentStep;
                }
                else
                {
                    InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");
                }
            }
            else if (CurrentStep == 3)
            {
                uint snappedPointNo = SnapGuidePoint(drawArea, screenPoint, ref point, false);

                if (BreakCurrentAction)
                {
                    // You clicked on a point that is not visible
                }
                else if (snappedPointNo != 0)
                {
                    dataout[2] = App.PgmSet.IntegerText(snappedPointNo);
                    clickPointNos[2] = snappedPointNo;
                    NextStep();
                    InputDataKey = CurrentStep;
                }
                else
                {
                    InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");
                }

            }


            if (ValidInputForm() && !BreakCurrentAction && InputDataKey > -1)
            {
                // With no measurement under way, this pick's from point starts a new one and is
                // shown in slot 4.
                if (calcs.startPointNo == 0)
                {
                    calcs.Clear();
                    dataout[3] = "null";
                    dataout[4] = App.PgmSet.IntegerText(clickPointNos[0]);
                    calcs.startPointNo = clickPointNos[0];
                }

                InputSetData(dataout);
                if (InputDataKey == 4) InputForm.SendCommand("InputForm.Store");
                InputSetFocusToControl(CurrentStep = 1);


                
            }

            ActivateInputForm(drawArea);
            base.OnMouseUp(drawArea, e);
        }

        /// <summary>
        /// Finds the closed path of lines and arcs around the click and selects its entities. It
        /// then replays each entity through LoadPointDetails, so the calculator builds the area
        /// segment by segment, and finally shows the path's end and start points in the form.
        /// </summary>
        private void SearchPath(DrawAreaControl drawArea, JaltaRa.PointW here, JaltaRa.PointI screenPoint, string[] dataout)
        {
            // The existing selection is dropped first; a full repaint is requested only when
            // something was actually unselected.
            if (drawArea.LayerMng.UnSelectAll() > 0) drawArea.DcmMng.PaintMng.RebuildAllRequested = true;
            MCpath mcd_path = new MCpath();
            uint nextPointNo = mcd_path.FindStartPoint(drawArea, here);

            // nextPointNo is passed by ref, and its value after this call becomes the
            // measurement's start.
            ArrayList returnList = mcd_path.FindClosedPathMustBeInside(drawArea, ref nextPointNo, here);

            if (returnList != null && returnList.Count > 0)
            {
                TrackerClearGuideEntities(drawArea);
                foreach (Entity entity in returnList)
                {
                    
                    drawArea.LayerMng.SelectObject(entity);
                }

                calcs.startPointNo = nextPointNo;
                // prevPoint is carried by ref through every SetContiguoseStringFromTo call, which
                // fills clickPointNos for that entity.
                uint prevPoint = nextPointNo;


                calcs.Clear();

                foreach (Entity ent1 in returnList)
                {
                    if (ent1.GetType() == typeof(DrawLine))
                    {
                        ent1.SetContiguoseStringFromTo(ref prevPoint, clickPointNos);
                        // Lines have no centre. Zeroing slot 2 stops a centre left from an earlier
                        // arc from turning this line into an arc in LoadPointDetails.
                        clickPointNos[2] = 0;
                        LoadPointDetails(drawArea, screenPoint, dataout);

                    }
                    else if (ent1.GetType() == typeof(Draw2PointArc))
                    {
                        ent1.SetContiguoseStringFromTo(ref prevPoint, clickPointNos);
                        // For an arc, point 1 goes into the centre slot, which makes
                        // LoadPointDetails classify it as an arc.
                        clickPointNos[2] = ent1.GetPointNo(1);
                        LoadPointDetails(drawArea, screenPoint, dataout);
                    }
                }

                if (ValidInputForm())
                {
                    dataout[0] = App.PgmSet.IntegerText(mcd_path.EndPoint);
                    dataout[1] = "null";
                    dataout[2] = "null";
                    dataout[3] = mcd_path.IsOpen ? "null" : "";
                    dataout[4] = App.PgmSet.IntegerText(mcd_path.StartPoint);

                    InputSetData(dataout);
                    InputSetStoreComplete(true);
                    InputSetFocusToControl(CurrentStep = 1);
                    // -1 keeps the final block of OnMouseUp from rewriting the form after this
                    // update.
                    InputDataKey = -1;


                }

                if (calcs.FinishedByMouseClick && IsDGS)
                {
                    // the measurement is on screen - so closethe form and cancel the tool to get the user out of the tool.
                   drawArea.ToolCancel("force");

                        drawArea.SelectConsoleButton("Menu.500.457", false);
                  
                   

                }

                
            }
        }
        public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
        {
            PointD point = drawArea.BackTrackMouseD(e.Location);
            PointI screenPoint = new PointI(e.Location);


            // If the guide manager was emptied while this tool still holds guide copies,
            // TrackerStart re-adds them.
            if (GuideEntities.Count > 0 && drawArea.GuideMng.Count == 0)
            {

                TrackerStart(drawArea, calcs.fre, calcs.frn);
            }


            // The current entity follows the mouse only while one exists and the area differs from
            // the last finished area; otherwise plain snapping runs.
            if ((CurrentEntity != null) && !SurveyMaths.isequal(lastarea, calcs.area))
            {
                SnapGuidePoint(drawArea, CurrentEntity, 2, screenPoint, ref point);
            }
            else
            {
                SnapGuidePoint(drawArea, screenPoint, ref point);
            }


            base.OnMouseMove(drawArea, e);
        }
        /// <summary>
        /// Only the current entity is dropped; guide entities are left in place.
        /// </summary>
        public override void TrackerReset(DrawAreaControl drawArea)
        {
            DestroyCurrentEntity();
        }


        /// <summary>
        /// Re-adds the saved guide copies when the guide manager has been emptied. Otherwise, while
        /// a measurement is under way, it starts a zero-length line at the given point as the
        /// current entity and keeps a clone in GuideEntities.
        /// </summary>
        private void TrackerStart(DrawAreaControl drawArea, double frome, double fromn)
        {

            if (GuideEntities.Count > 0 && drawArea.GuideMng.Count == 0)
            {
                foreach (Entity guide in GuideEntities)
                {
                    guide.AddNewGuideObject();
                }
            }
            else if (calcs.startPointNo != 0)
            {
                CurrentEntity = new DrawLine(drawArea, frome, fromn, frome, fromn);
                CurrentEntity.AddNewGuideObject();
                GuideEntities.Add(CurrentEntity.Clone());
            }
        }


        /// <summary>
        /// Builds an arc guide from three handle calls: handle 1 takes the start, 3 the centre and
        /// 2 the end, with from and to swapped when arcend is End. Clone needs CurrentEntity to
        /// have been set by those calls. Clearing it afterwards stops OnMouseMove from snapping the
        /// finished arc.
        /// </summary>
        private void CreateArcTracker(DrawAreaControl drawArea, JaltaRa.PointD fromD, JaltaRa.PointD toD, JaltaRa.PointD centreD, string arcend)
        {
            if (CurrentEntity != null && CurrentEntity.Final())
            {
                CurrentEntity.Dispose();
            }

            CurrentEntity = null;

            TrackerDraw2PointArc(drawArea, 1, arcend == "Start" ? fromD : toD, 0);
            TrackerDraw2PointArc(drawArea, 3, centreD, 0);
            TrackerDraw2PointArc(drawArea, 2, arcend == "Start" ? toD : fromD, 0);
            GuideEntities.Add(CurrentEntity.Clone());
            CurrentEntity = null;
        }



        #endregion
    }
}
