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
    /// Class to provide the functions required to create the intersection points of two arcs.
    /// </summary>
    class ToolArcArcIntersection : ToolObject
    {
        /// <summary>
        /// Radii of the two arcs, in input-field order: distance1 is the radius about
        /// clickPointNos[0] and distance2 the radius about clickPointNos[1].
        /// </summary>
        double distance1,  distance2;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="Appin">The application manager.</param>
        /// <param name="data">ToolBar function identifier.</param>
        /// <param name="type">Tool type.</param>
        public ToolArcArcIntersection(AppManager Appin, String data, int type)
            : base(Appin)
        {
            Ex = data;
            ToolType = type;

            // Four input fields in a fixed order: centre A, radius A, centre B, radius B.
            // CurrentStep numbers these fields from 1, and the mouse and snap handling below
            // depends on that order.
            Steps = 4;
            AddFirstMenuName("Arc.2ArcIntersection");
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
            PointData.DefaultCode = "DSTINT";
            if (!ValidInputForm())
            {
                InputForm = drawArea.FormFactory.CreateForm(ToolType);
            }

            InputShow();
            // Switches persist across activations, so they are added only on the first start;
            // adding them again would duplicate them on the form.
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
                // d is advanced before each parse, so when a field throws, d - 1 is the index of
                // that field and ToolError can point at it.
                clickPointNos[0] = PointValidation(drawArea, 0, data[d++]);

                distance1 = App.PgmSet.DistanceValue(data[d++]);

                clickPointNos[1] = PointValidation(drawArea, 1, data[d++]);

                distance2 = App.PgmSet.DistanceValue(data[d++]);

                // Reaching 99 marks that every field parsed. The finally block keys off this
                // value, because it also runs after an exception.
                d = 99;
            }
            //
            //error in the input
            //
            catch (System.Exception xc)
            {
                // The error is reported but not rethrown, so GetInputData returns false for bad
                // input.
                ToolError(d - 1, xc.Message);
            }
            //
            //check the result if sucessful
            //
            finally
            {
                if (d >= 99)
                {
                    // Both centres must be set, both radii non-zero and the two centres different.
                    // Two arcs about the same centre give no single pair of crossing points.
                    if (clickPointNos[0] > 0 && clickPointNos[1] > 0 && !SurveyMaths.iszero(distance1)
                            && !SurveyMaths.iszero(distance2) && clickPointNos[0] != clickPointNos[1])
                    {
                        ret = true;
                    }

                    // update the tracker if data input
                    // used
                    if (data[0].Contains("Input"))
                    {
                        // Handle 3 redraws the whole preview from the stored fields, so typed
                        // input shows as arcs and crosses without a mouse move.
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
            // This array stays empty. Sending it to the form after a store clears the fields ready
            // for the next intersection.
            String[] outputData = new String[10];

            if (data[0].Contains("NewPoint"))
            {
                if (GetInputData(drawArea, data))
                {
                    //
                    //create the object
                    //
                    bool created = false;
                    //get the arc centre points
                    MCfilept centreA = drawArea.mcd.GetFilePoint(clickPointNos[0]);
                    MCfilept centreB = drawArea.mcd.GetFilePoint(clickPointNos[1]);
                    double P1a = 0, P1b = 0, P2a = 0, P2b = 0;
                    if(centreA != null && centreB != null)
                    {
                        // Calling arcs_intersect a second time with the radii and centres swapped
                        // yields the other crossing point. The tracker preview makes the same pair
                        // of calls, so both must change together if either changes.
                        int i = SurveyMaths.arcs_intersect(distance2, distance1, centreA.east, centreA.north,
                                                            centreB.east, centreB.north, ref P1a, ref P1b);
                        // A zero result means no crossing, for example when the gap between the
                        // centres exceeds the sum of the radii. No point is stored in that case.
                        if (i == 0)
                        {
                            DisplayMessage(drawArea, "mc.Error.No.Intersection.DD");
                        }
                        else
                        {
                            int ii = SurveyMaths.arcs_intersect(distance1, distance2, centreB.east, centreB.north,
                                                                centreA.east, centreA.north, ref P2a, ref P2b);
                            if(ii == 0)
                            {
                                DisplayMessage(drawArea, "mc.Error.No.Intersection.DD");
                            }
                            else
                            {
                                created = true;
                            }
                        }
                    }
                    //
                    //check for overwrite or if the point already exists
                    //
                    if (created)
                    {
                        NewEntityBase pointdata = GetPointEntryData(drawArea, data);
                        // The point attribute entry sent the user back to the tool bar, so nothing
                        // is stored on this pass.
                        if (pointdata.JumpToToolBar)
                        {
                            return false;
                        }

                        uint ptnoA = drawArea.MCDMng.FindMCPoint(P1a, P1b);
                        uint ptnoB = drawArea.MCDMng.FindMCPoint(P2a, P2b);
                        long layer = 0;

                        // The points are written when at least one position has no existing point,
                        // or when the user allows overwriting. If both positions are already
                        // occupied and overwrite is refused, nothing is written and only the
                        // status messages below appear.
                        if (ptnoA == 0 || ptnoB == 0 || pointdata.OverWrite())
                        {
                            //
                            //add the undo commands to the undo manager and start the transaction to record the commands
                            //
                            using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), data[0]))
                            {
                                // An existing point at the position keeps its layer. Otherwise
                                // layer 0 is passed.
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
                            // After a store the tool goes back to the first field, ready for the
                            // next pair of arcs.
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
            // These locals hide the fields distance1 and distance2, so the fields are written only
            // through this. below.
            double bearing, distance, bearing1, bearing2, distance1, distance2;
            bearing = distance = bearing1 = bearing2 = distance1 = distance2 = 0;

            MCfilept fromPt = null, toPt = null, cenPt = null;
            // Only a complete arc counts, with from, to and centre points all found.
            if (drawArea.mcd.GetMCPointVertices(ptnos, ref fromPt, ref toPt, ref cenPt) == 3)
            {
                Entity entity = drawArea.LayerMng.FindEntity(ptnos[0], ptnos[1], typeof(Draw2PointArc));
                if (entity != null)
                {
                    drawArea.UnSelectAll(); //unselect any selected objects thatwere previously selected
                    drawArea.LayerMng.SelectObject(entity, true);    
                    // Chord bearing from the start point to the end point. A zero result is used
                    // below to pick a single radius.
                    SurveyMaths.polar(toPt.east - fromPt.east, toPt.north - fromPt.north, ref distance, ref bearing);
                    bool bearingZero = SurveyMaths.iszero(bearing);
                    // polar is called here with bearing and distance in swapped ref positions
                    // compared with the call above. Only the distance1 and distance2 values are
                    // used afterwards.
                    SurveyMaths.polar(fromPt.east - cenPt.east, 
                                        fromPt.north - cenPt.north, ref bearing1, ref distance1);
                    SurveyMaths.polar(toPt.east - cenPt.east, toPt.north - cenPt.north, ref bearing2, ref distance2);

                    //note distance one should be same as disttance two
                    double dist = (distance1 + distance2) / 2;
                    if (bearingZero)
                        dist = distance1;

                    dataout[0] = dataout[1] = dataout[2] = dataout[3] = "";
                    // The radius goes into the field for the current step, which is index 1 on
                    // step 2 and index 3 on step 4.
                    dataout[CurrentStep - 1] = App.PgmSet.DistanceTextLong(dist);
                    if(CurrentStep == 2)
                    {
                        this.distance1 = dist;
                    }
                    else if(CurrentStep == 4)
                    {
                        this.distance2 = dist;
                    }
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
            TrackerReset(drawArea);
            SetCurrentEditControl(1, true);

            // Steps 1 and 3 pick the centre points by point snap. Steps 2 and 4 take a radius from
            // a picked arc.
            if(CurrentStep == 1 || CurrentStep == 3)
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
                        if(CurrentStep == 1)
                        {
                            clickPointNos[0] = ptno;
                            outputData[0] = App.PgmSet.IntegerText(ptno);
                        }
                        if (CurrentStep == 3)
                        {
                            clickPointNos[1] = ptno;
                            outputData[2] = App.PgmSet.IntegerText(ptno);
                        }
                    }
                }
            }
            else if (CurrentStep == 2 || CurrentStep == 4)
            {
                uint[] ptnos = new uint[3];
                Entity entity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(Draw2PointArc));
                if (entity != null)
                {
                    ptnos[0] = entity.GetPointNo(Tool.ARC_FROM);
                    ptnos[1] = entity.GetPointNo(Tool.ARC_TO);
                    ptnos[2] = entity.GetPointNo(Tool.ARC_CENTRE);
                }
                // With no arc picked, ptnos stays all zero, so the vertex lookup fails and the
                // not-found message appears.
                if (!LoadPointDetails(drawArea, ptnos, outputData))
                {
                    InputDataKey = DisplayMessage(drawArea, "mc.Error.ArcNotFound01");
                }
            }

            if (ValidInputForm())
            {
                if (!BreakCurrentAction)
                {
                    // A negative InputDataKey means an error message was shown above, so the form
                    // is left unchanged.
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

            // The step follows the focused form field, so the snap mode matches whatever field the
            // user is filling in.
            CurrentStep = CurrentEditControl();

            if (CurrentStep == 1)
            {
                SnapPoint = SnapTypeAllowed.PointSnap;
                SnapGrid = SnapTypeAllowed.NoSnap;
            }
            else if (CurrentStep == 2)
            {
                SnapPoint = SnapTypeAllowed.ArcSnap;
                SnapGrid = SnapTypeAllowed.NoSnap;
            }
            else if(CurrentStep == 3)
            {
                SnapPoint = SnapTypeAllowed.PointSnap;
                SnapGrid = SnapTypeAllowed.NoSnap;
            }
            else if (CurrentStep == 4)
            {
                SnapPoint = SnapTypeAllowed.ArcSnap;
                SnapGrid = SnapTypeAllowed.NoSnap;
            }

            // The preview is rebuilt on every move unless an entity is currently being tracked.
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
        /// Update the tracking arcs and intersections as the mouse moves.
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
            if (handle == 3)
            {
                TrackerReset(drawArea);
                //check that the accurate details are present
                MCfilept ptA = drawArea.mcd.GetFilePoint(clickPointNos[0]);
                MCfilept ptC = drawArea.mcd.GetFilePoint(clickPointNos[1]);
                // Either centre alone is enough to preview its arc. The crosses need both centres
                // and both radii.
                if (ptA != null || ptC != null)
                {
                    draw = true;
                }
                if (draw)
                {
                    double east = 0, north = 0;
                    PointD arcCentre = new PointD();

                    if (ptA != null)
                    {
                        if (!SurveyMaths.iszero(distance1))
                        {
                            // This gives an offset of the radius length on bearing 0 from the
                            // centre. The arc tracker is then driven through handles 1, 3 and 2
                            // with that point and the centre.
                            SurveyMaths.coord(0, distance1, ref east, ref north);
                            arcCentre.Copy(east, north);
                            arcCentre.X = arcCentre.X + ptA.east;
                            arcCentre.Y = arcCentre.Y + ptA.north;
                            PointD ptT = new PointD(ptA.east, ptA.north);
                            TrackerDraw2PointArc(drawArea, 1, arcCentre, 0);
                            TrackerDraw2PointArc(drawArea, 3, ptT, 0);
                            TrackerDraw2PointArc(drawArea, 2, arcCentre, 0);
                            //for visibility for setting accurate
                            CurrentEntity = null;
                        }
                    }

                    east = 0; 
                    north = 0;
                    if(ptC != null)
                    {
                        if (!SurveyMaths.iszero(distance2))
                        {
                            SurveyMaths.coord(0, distance2, ref east, ref north);
                            arcCentre.Copy(east, north);
                            arcCentre.X = arcCentre.X + ptC.east;
                            arcCentre.Y = arcCentre.Y + ptC.north;
                            PointD ptT = new PointD(ptC.east, ptC.north);
                            TrackerDraw2PointArc(drawArea, 1, arcCentre, 0);
                            TrackerDraw2PointArc(drawArea, 3, ptT, 0);
                            TrackerDraw2PointArc(drawArea, 2, arcCentre, 0);
                        }
                    }

                    double P1a = 0, P1b = 0, P2a = 0, P2b = 0;
                    if(ptA != null && ptC != null && !SurveyMaths.iszero(distance1) && !SurveyMaths.iszero(distance2))
                    {
                        int i = SurveyMaths.arcs_intersect(distance2, distance1, ptA.east, ptA.north, ptC.east, ptC.north,
                                                            ref P1a, ref P1b);
                        if (i != 0)
                        {
                            int ii = SurveyMaths.arcs_intersect(distance1, distance2, ptC.east, ptC.north,
                                                                    ptA.east, ptA.north, ref P2a, ref P2b);
                            if (ii != 0)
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
}
