using System;
using System.Linq;

using JaltaRa;
using File_MCD;
using Base.Drawing;
using ControlBase.CaldeLin;
using Base;
using DrawTools.App;

namespace DrawTools
{
    /// <summary>
    /// Class to provide the functions required to create the intersection points of an arc and a line.
    /// </summary>
    class ToolArcLineIntersection : ToolObject
    {
        /// <summary>
        /// bearing is the line direction through clickPointNos[0]. distance is the radius of the
        /// arc about clickPointNos[1].
        /// </summary>
        double bearing, distance;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="Appin">The application manager.</param>
        /// <param name="data">ToolBar function identifier.</param>
        /// <param name="type">Tool type.</param>
        public ToolArcLineIntersection(AppManager Appin, String data, int type)
            : base(Appin)
        {
            Ex = data;
            ToolType = type;

            // Four input fields in order: line point, line bearing, arc centre, radius.
            // CurrentStep numbers these fields from 1.
            Steps = 4;
            AddFirstMenuName("Arc.ArcLineIntersection");
            AllowNewPoint = false;
            UseExtendedDataEntry = true;
            AllowObjectSelectionMenu = true;
        }
        /// <summary>
        /// Activate the tool.
        /// </summary>
        /// <param name="func">The specific function tool to use.</param>
        /// <param name="drawArea">The draw area control.</param>
        public override void ToolStart(String func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);

            // The default code given to the new points that this tool stores.
            PointData.DefaultCode = "BRGDSTINT";
            if (!ValidInputForm())
            {
                InputForm = drawArea.FormFactory.CreateForm(ToolType);
            }

            InputShow();
            // Switches persist across activations, so they are added only on the first start.
            if (Switches.Count == 0)
            {                
                AddFormSwitch(drawArea, "07.Auto.Store");
                AddFormSwitch(drawArea, "50.Enter.Point.Attributes");
            }
            base.ToolSetFocus(drawArea);

            //synchronise the tool bar form
            InputForm.SendCommand("InputForm.InputChangedSendMessage");
        }
       /// <summary>
        /// Call back function to process the right mouse menu selection.
        /// </summary>
        /// <param name="drawArea">The draw area control.</param>
        /// <param name="obj">The lon object.</param>
        /// <param name="select">The select state of the line.</param>
        /// <param name="clickPoint"></param>
       /// <returns>False.</returns>
        public override bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint)
        {
            RelayObjectSelection(drawArea, obj);
            return false;
        }
        /// <summary>
        /// Retrieve the input data from the tool bar or menu.
        /// </summary>
        /// <param name="drawArea">The draw area control.</param>
        /// <param name="data">The data from the tool bar form.</param>
        /// <returns>true - tool entry complete or false - tool entry not complete.</returns>
        public override bool GetInputData(DrawAreaControl drawArea, String[] data)
        {
            bool ret = false;
            TrackerReset(drawArea);

            //
            //check the input
            //

            int d = 1;
            try
            {
                // d indexes the field being parsed, so ToolError(d - 1) can name the field that
                // threw.
                clickPointNos[0] = PointValidation(drawArea, 0, data[d++]);

                bearing = App.PgmSet.BearingValue(data[d++]);

                clickPointNos[1] = PointValidation(drawArea, 1, data[d++]);

                distance = App.PgmSet.DistanceValue(data[d++]);

                // Reaching 99 marks that every field parsed. The finally block checks this because
                // it also runs after an exception.
                d = 99;
            }
            //
            //error in the input
            //
            catch (System.Exception xc)
            {
                ToolError(d - 1, xc.Message);
            }
            //
            //check the result if sucessful
            //
            finally
            {
                if (d >= 99)
                {
                    // The radius must be positive. The bearing is not checked, so a bearing of 0
                    // is accepted as north.
                    if (clickPointNos[0] > 0 && clickPointNos[1] > 0 && distance > 0)
                    {
                        InputComplete = ret = true;
                    }

                    // update the tracker if data input
                    // used
                    if (data[0].Contains("Input"))
                    {
                        // Handle 3 redraws the line, arc and crosses from the typed values.
                        TrackerUpdate(drawArea, 3, new PointD(), 0, false);
                        drawArea.ViewRefresh();
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Create the new object from the tool bar or menu data input.
        /// </summary>
        /// <param name="drawArea">The draw area control.</param>
        /// <param name="data">The input data from the tool bar.</param>
        /// <returns>True - successful or false - unsuccessful.</returns>
        public override bool NewEntity(DrawAreaControl drawArea, String[] data)
        {
            bool ret = false;
            // This array stays empty. Sending it after a store clears the form fields.
            String[] outputData = new String[10];

            if (data[0].Contains("NewPoint"))
            {
                if (GetInputData(drawArea, data))
                {
                    //
                    //create the object
                    //
                    bool created = false;
                    //get the line point and the arc centre point
                    MCfilept centre = drawArea.mcd.GetFilePoint(clickPointNos[0]);
                    // clickPointNos[1] is the arc centre and clickPointNos[0] is the point on the
                    // line.
                    MCfilept arcCentre = drawArea.mcd.GetFilePoint(clickPointNos[1]);
                    double P1a = 0, P1b = 0, P2a = 0, P2b = 0;
                    if(centre != null && arcCentre != null)
                    {
                        // A single call returns both crossings, and a zero result means the line
                        // misses the circle. The preview in TrackerUpdate uses the same argument
                        // order.
                        int i = SurveyMaths.arc_line_intersects(bearing, distance, arcCentre.east, arcCentre.north,
                                                                centre.east, centre.north, ref P1a, ref P1b, ref P2a, ref P2b);
                        if (i == 0)
                        {
                            DisplayMessage(drawArea, "mc.Error.No.Intersection.BD");
                        }
                        else
                        {
                            created = true;
                        }
                    }
                    //
                    //check for overwrite or if the point already exists
                    //
                    if (created)
                    {
                        NewEntityBase pointdata = GetPointEntryData(drawArea, data);
                        // The point attribute entry returned the user to the tool bar, so nothing
                        // is stored.
                        if (pointdata.JumpToToolBar)
                        {
                            return false;
                        }

                        uint ptnoA = drawArea.MCDMng.FindMCPoint(P1a, P1b);
                        uint ptnoB = drawArea.MCDMng.FindMCPoint(P2a, P2b);
                        long layer = 0;

                        // The points are written when either position is free or overwrite is
                        // allowed. If both positions are occupied and overwrite is refused,
                        // nothing is written.
                        if (ptnoA == 0 || ptnoB == 0 || pointdata.OverWrite())
                        {
                            //
                            //add the undo commands to the undo manager and start the transaction to record the commands
                            //
                            using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), data[0]))
                            {
                                if (ptnoA != 0)
                                    layer = drawArea.LayerMng.FindLayer(ptnoA);

                                FindAddNewWorldPoint(drawArea, drawArea.MCDMng, P1a, P1b, pointdata, layer);
                                //
                                // if there is not a point then add the intersection we've already calculated
                                //
                                layer = 0;
                                if (ptnoB != 0)
                                    layer = drawArea.LayerMng.FindLayer(ptnoB);
                                //
                                //create a new point and attributes
                                // do not change layer number
                                //
                                pointdata.Reset(false, true);
                                FindAddNewWorldPoint(drawArea, drawArea.MCDMng, P2a, P2b, pointdata, layer);
                                UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                            }
                            ClearStatusMessage(drawArea);
                        }
                        //
                        //notify the user the point exists
                        //
                        if (ptnoA != 0)
                        {
                            DisplayStatusMessage(drawArea, "mc.Point.Exists", App.PgmSet.IntegerText(ptnoA));
                        }
                        if (ptnoB != 0)
                        {
                            DisplayStatusMessage(drawArea, "mc.Point.Exists", App.PgmSet.IntegerText(ptnoB));
                        }
                        //
                        //increment the step
                        //
                        if (ValidInputForm())
                        {
                            InputSetStoreComplete(true);
                            InputSetData(outputData);
                            // Focus returns to the first field for the next intersection.
                            CurrentStep = 1;
                            InputSetFocusToControl(CurrentStep);
                        }

                        //
                        //clear the tracking for the next point
                        //
                        TrackerClearGuideEntities(drawArea);

                        ret = true;
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Load the arc radius from the picked arc into the input data.
        /// </summary>
        /// <param name="drawArea">The draw area control.</param>
        /// <param name="ptnos">The arc point numbers.</param>
        /// <param name="dataout">The output data for the tool bar.</param>
        private bool LoadPointDetails(DrawAreaControl drawArea, uint[] ptnos, String[] dataout)
        {
            bool ret = false;
            // These locals hide the fields bearing and distance. Only this.distance is set below.
            double bearing, distance, bearing1, bearing2, distance1, distance2;
            bearing = distance = bearing1 = bearing2 = distance1 = distance2 = 0;

            MCfilept fromPt = null, toPt = null, cenPt = null;
            if (drawArea.mcd.GetMCPointVertices(ptnos, ref fromPt, ref toPt, ref cenPt) == 3)
            {
                Entity entity = drawArea.LayerMng.FindEntity(ptnos[0], ptnos[1], typeof(Draw2PointArc));
                if (entity != null)
                {
                    drawArea.UnSelectAll(); //unselect any selected objects thatwere previously selected
                    drawArea.LayerMng.SelectObject(entity, true);    
                    SurveyMaths.polar(toPt.east - fromPt.east, toPt.north - fromPt.north, ref distance, ref bearing);
                    bool bearingZero = SurveyMaths.iszero(bearing);
                    SurveyMaths.polar(fromPt.east - cenPt.east, 
                                        fromPt.north - cenPt.north, ref bearing1, ref distance1);
                    SurveyMaths.polar(toPt.east - cenPt.east, toPt.north - cenPt.north, ref bearing2, ref distance2);

                    //note distance one should be same as disttance two
                    double dist = (distance1 + distance2) / 2;
                    // When the chord bearing is zero, the first end radius is used instead of the
                    // average.
                    if (bearingZero)
                        dist = distance1;

                    dataout[0] = dataout[1] = dataout[2] = dataout[3] = "";
                    this.distance = dist;
                    // Only step 4 reaches this method, so the radius lands in index 3.
                    dataout[CurrentStep - 1] = App.PgmSet.DistanceTextLong(this.distance);
                    ret = true;
                }
                else
                {
                    dataout[3] = dataout[4] = dataout[5] = dataout[6] = dataout[7] = "null";
                } 
            }
            return ret;
        }

        /// <summary>
        /// Process the right mouse up event calls the base class function allows base class to process.
        /// </summary>
        /// <param name="e">Details about the event.</param>
        public override void OnMouseUp(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
            PointD worldPosD = drawArea.BackTrackMouseD(e.Location);
            PointI worldPosI = new PointI(e.Location);
            String[] outputData = new String[10];
            double offset = 0;
            SetCurrentEditControl(1, true);

            // Step 1 accepts either a point or a line. Picking a line also fills in the bearing
            // and skips past step 2.
            if(CurrentStep == 1)
            {
                uint ptno = SnapGuidePoint(drawArea, worldPosI, ref worldPosD, false);
                if (!BreakCurrentAction)
                {
                    if (ptno == 0)
                    {
                        Entity entity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
                        if (entity != null)
                        {
                            uint ptno1 = entity.GetPointNo(0);
                            uint ptno2 = entity.GetPointNo(1);

                            //use direction which is more like line off the arc
                            CheckDirection(drawArea, worldPosD, ref ptno1, ref ptno2, ref bearing, ref offset);

                            clickPointNos[0] = ptno1;
                            outputData[0] = App.PgmSet.IntegerText(ptno1);
                            outputData[1] = App.PgmSet.BearingText(bearing);

                            //set up the next point in the line here to get the direction
                            NextStep();
                        }
                        else
                            InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");
                    }
                    else
                    {
                        clickPointNos[0] = ptno;
                        outputData[0] = App.PgmSet.IntegerText(ptno);
                    }
                }
            }
            else if(CurrentStep == 2)
            {
                Entity entity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
                if (entity != null)
                {
                    uint ptno1 = entity.GetPointNo(0);
                    uint ptno2 = entity.GetPointNo(1);
                    // On step 2 only the bearing is taken from the line. The line point set on
                    // step 1 stays unchanged.
                    CheckDirection(drawArea, worldPosD, ref ptno1, ref ptno2, ref bearing, ref offset);
                    outputData[1] = App.PgmSet.BearingText(bearing);
                }
                else
                {
                    InputDataKey = DisplayMessage(drawArea, "mc.Error.LineNotFound");
                }
            }
            else if (CurrentStep == 3)
            {
                uint ptno = SnapGuidePoint(drawArea, worldPosI, ref worldPosD, false);
                if (!BreakCurrentAction)
                {
                    if (ptno == 0)
                    {
                        InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");
                    }
                    else
                    {
                        clickPointNos[1] = ptno;
                        outputData[2] = App.PgmSet.IntegerText(ptno);
                    }
                }
            }
            else if (CurrentStep == 4)
            {
                uint[] ptnos = new uint[3];
                Entity entity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(Draw2PointArc));
                if (entity != null)
                {
                    ptnos[0] = entity.GetPointNo(Tool.ARC_FROM);
                    ptnos[1] = entity.GetPointNo(Tool.ARC_TO);
                    ptnos[2] = entity.GetPointNo(Tool.ARC_CENTRE);
                }
                // With no arc picked, ptnos stays all zero, so the lookup fails and the not-found
                // message appears.
                if (!LoadPointDetails(drawArea, ptnos, outputData))
                {
                    InputDataKey = DisplayMessage(drawArea, "mc.Error.ArcNotFound01");
                }
            }

            if (ValidInputForm())
            {
                if (!BreakCurrentAction)
                {
                    if (InputDataKey > -1)
                    {
                        InputSetData(outputData);
                        //autostore if the evaluate is correct
                        if (!ToolAutoStore(drawArea))
                        {
                            NextStep();
                        }

                        if (Reverse)
                            InputForm.SendCommand("InputForm.SetReverse.True");
                        else
                            InputForm.SendCommand("InputForm.SetReverse.False");
                    }
                    InputSetFocusToControl(false);
                }
            }
            // The preview is cleared after every click and rebuilt on the next mouse move.
            TrackerReset(drawArea);

            base.OnMouseUp(drawArea, e);
        }
        /// <summary>
        /// Set up the snap and tracker positioning.
        /// </summary>
        /// <param name="drawArea">The draw area control.</param>
        /// <param name="e">The mouse movement event data.</param>
        public override void OnMouseMove(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
            PointD worldPosD = drawArea.BackTrackMouseD(e.Location);
            PointI worldPosI = new PointI(e.Location);

            SnapGrid = SnapTypeAllowed.NoSnap;

            // The step follows the focused form field, so the snap mode matches the field being
            // filled.
            CurrentStep = CurrentEditControl();
            if (CurrentStep == 1)
            {
                SnapPoint = SnapTypeAllowed.PointAndLineSnap;
            }
            else if (CurrentStep == 2)
            {
                SnapPoint = SnapTypeAllowed.LineSnap;
            }
            else if(CurrentStep == 3)
            {
                SnapPoint = SnapTypeAllowed.PointSnap;
            }
            else if (CurrentStep == 4)
            {
                SnapPoint = SnapTypeAllowed.ArcSnap;
            }

            if (CurrentEntity == null || CurrentEntity.Deleted)
            { 
                TrackerUpdate(drawArea, 3, new PointD(), 0, false);
            }
            SnapGuidePoint(drawArea, worldPosI, ref worldPosD);
            base.OnMouseMove(drawArea, e);
        }
        /// <summary>
        /// Rest the tracking functions.
        /// </summary>
        /// <param name="drawArea">The draw area control.</param>
        public override void TrackerReset(DrawAreaControl drawArea)
        {
            DestroyCurrentEntity();
            drawArea.GuideMng.ClearGuideEntities();
        }
        /// <summary>
        /// Update the tracking arc, line and intersections as the mouse moves.
        /// </summary>
        /// <param name="drawArea"></param>
        /// <param name="handle"></param>
        /// <param name="clickPoint"></param>
        /// <param name="snapptno"></param>
        /// <param name="select"></param>
        public override void TrackerUpdate(DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno, bool select)
        {
            //
            // We want a continuously updating display
            // to track where the intersections would be created
            //
            bool draw = false;
            // The preview line reaches 5 viewport widths in each direction from the line point, so
            // it spans the view at the current zoom. For example, a 200 unit wide view gives 1000
            // units each way.
            double viewPortSize = drawArea.DcmMng.WorldViewPortWidth;
            if (handle == 3)
            {
                TrackerReset(drawArea);
                //check that the accurate details are present
                MCfilept ptA = drawArea.mcd.GetFilePoint(clickPointNos[0]);
                MCfilept ptTmp = drawArea.mcd.GetFilePoint(clickPointNos[1]);
                if (ptA != null || ptTmp != null)
                {
                    draw = true;
                }
                if (draw)
                {
                    PointW pt = new PointW();

                    if(ptTmp != null)
                    {
                        if (!SurveyMaths.iszero(distance))
                        {
                            // Arc preview: a point one radius away on bearing 0 from the centre,
                            // driven through handles 1, 3 and 2.
                            SurveyMaths.coord(0, distance, ref pt.e, ref pt.n);
                            pt.e = pt.e + ptTmp.east;
                            pt.n = pt.n + ptTmp.north;
                            PointW ptT = new PointW(ptTmp.east, ptTmp.north);
                            TrackerDraw2PointArc(drawArea, 1, pt.ToPointD(), 0);
                            TrackerDraw2PointArc(drawArea, 3, ptT.ToPointD(), 0);
                            TrackerDraw2PointArc(drawArea, 2, pt.ToPointD(), 0);
                            //for visibility for setting accurate
                            CurrentEntity = null;
                        }
                    }

                    if (ptA != null)
                    {
                        pt.Reset();
                        SurveyMaths.coord(bearing, viewPortSize * 5, ref pt.e, ref pt.n);
                        pt.e = pt.e + ptA.east;
                        pt.n = pt.n + ptA.north;
                        PointD pt1 = pt.ToPointD();
                        pt.Reset();
                        SurveyMaths.coord(bearing, viewPortSize * -5, ref pt.e, ref pt.n);
                        pt.e = pt.e + ptA.east;
                        pt.n = pt.n + ptA.north;
                        PointD pt2 = pt.ToPointD();
                        TrackerDrawLine(drawArea, 1, pt1);
                        TrackerDrawLine(drawArea, 2, pt2);
                    }
                    double P1a = 0, P1b = 0, P2a = 0, P2b = 0;
                    // The crosses are drawn only when both points exist. The radius is not
                    // rechecked here, so a zero radius is left to arc_line_intersects.
                    if(ptA != null && ptTmp != null)
                    {
                        int i = SurveyMaths.arc_line_intersects(bearing, distance, ptTmp.east, ptTmp.north, ptA.east, ptA.north,
                                                                ref P1a, ref P1b, ref P2a, ref P2b);
                        if (i != 0)
                        {
                            TrackerDrawCross(drawArea, new PointD(P1a, P1b));
                            TrackerDrawCross(drawArea, new PointD(P2a, P2b));
                        }
                    }
                }
            }
        } 
    }
}
