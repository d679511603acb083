/*
 * Places survey points at set distances along a chosen line, two-point arc or string, each pushed
 * sideways by a left and/or right offset read row by row from the input form's table. The user
 * picks two point numbers or snaps to a line or arc in OnMouseUp, GetInputData checks them, and
 * SelectTargetEntity finds the entity joining them. Both preview (TrackerUpdate) and store
 * (NewEntity) run through the outer CalcNewPoint, which parses each table row into the distance
 * and offset fields and calls the inner CalcNewPoint for the geometry. Preview draws crosses,
 * while store adds world points inside one undo step that is kept only when points were added. The
 * selected entity, clicked point numbers, clockwise flag and per-row distance and offset fields
 * are shared state between these methods.
 */
using System;
using System.Collections;
using System.Data;
using ControlBase.CaldeLin;
using JaltaRa;
using Base.Drawing;
using File_MCD;

namespace DrawTools
{
    /// <summary>
    /// Batch offset-point tool; its geometry depends on clickPointNos (from, to, radius point) and
    /// on which entity, if any, is selected when a calculation runs.
    /// </summary>
    internal class ToolOffsetPointBatch : ToolObject
    {
        /// <summary>
        /// Line, arc or string member joining the two clicked points; null means the straight-line
        /// branch of the inner CalcNewPoint uses the point numbers alone.
        /// </summary>
        private Entity selectedEntity;
        /// <summary>
        /// Set when an arc is snapped in OnMouseUp or a string arc segment is found; decides which
        /// end the arc distance is measured from and which side is left.
        /// </summary>
        private bool arcSelectedClockwise;

        /// <summary>
        /// Distance of the table row being processed, written by the outer CalcNewPoint from column
        /// 0 and read by the inner one.
        /// </summary>
        private double distance;
        // 0left,1right
        private double[] offsets = new[] { 0.0d, 0.0d };
        /// <summary>
        /// Whether the row had a left or right offset value; a side without a value produces no
        /// point for that row.
        /// </summary>
        private bool[] offsetsValid = new[] { false, false };
        private double[][] coords = new[] { new[] { 0.0d, 0.0d }, new[] { 0.0d, 0.0d }, new[] { 0.0d, 0.0d }, new[] { 0.0d, 0.0d } };


        /// <summary>
        /// ToolType later picks which input form the form factory builds in ToolStart.
        /// </summary>
        public ToolOffsetPointBatch(App.AppManager Appin, string data, int type) : base(Appin)
        {
            Ex = data;
            ToolType = type;
        }

        /// <summary>
        /// Sets the tool's fixed step count, menu entry and default snapping before the base setup
        /// runs.
        /// </summary>
        public override void Initial()
        {
            //set steps required for a tool to complete, [0] is null
            Steps = 3;

            //Adds menu name into menu heirachy, [0] is first smenu item etc of mc.prompt
            AddFirstMenuName("Draw.OffsetPointBatch");

            // These snap settings are only the starting state; OnMouseMove swaps SnapPoint per
            // step and always forces grid snapping off.
            AllowNewPoint = false;
            SnapPoint = SnapTypeAllowed.PointAndAllLinesSnap;
            SnapGrid = SnapTypeAllowed.NoSnap;
            AllowObjectSelectionMenu = true;

            //let the drawareacontrol know we have extended elements
            UseExtendedDataEntry = true;

            base.Initial();
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {

            //start our tools access to the drawArea
            base.ToolStart(func, drawArea);

            //Create Input form if not done already
            if (!ValidInputForm())
            {
                // Built once and reused on later starts; ValidInputForm guards every later form
                // call in the tool.
                InputForm = drawArea.FormFactory.CreateForm(ToolType);
                // Store stays locked until GetInputData finds valid data and unlocks it.
                InputForm.SendCommand("InputForm.StoreLocked.True");
                InputForm.SendCommand("InputForm.LockActive.True");
                InputForm.SendCommand("InputForm.HandleMessages.True");
            }
            if (ValidInputForm())
            {
                InputShow();
                // Switches persist across tool starts, so the two toolbar switches are only added
                // the first time.
                if (Switches.Count == 0)
                {
                    AddFormSwitch(drawArea, "15.String.Offset");
                    AddFormSwitch(drawArea, "50.Enter.Point.Attributes");
                }
                base.ToolSetFocus(drawArea);

                // Drop any entity from a previous run so a stale selection is not used for the new
                // calculation.
                selectedEntity = null;

                // With string mode on the distance column is labelled as chainage along the whole
                // string; otherwise it is a plain distance along one line or arc.
                if (GetSwitch("15.String.Offset"))
                {
                    this.InputForm.SetExtraData("Distance.Name.Chainage");
                }
                else
                {
                    this.InputForm.SetExtraData("Distance.Name.Distance");
                }
            }
        }

        //Called when tool bar buttons are clicked, custom handling if needed
        public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
        {
            // The switch is read before base.ToggleSwitch below handles the click, so the label
            // chosen is the opposite of ToolStart's mapping for the current state, i.e. the label
            // for the state being switched to.
            if(data == "15.String.Offset" && this.ValidInputForm())
            {
                if (this.GetSwitch(data))
                {
                    this.InputForm.SetExtraData("Distance.Name.Distance");
                }
                else
                {
                    this.InputForm.SetExtraData("Distance.Name.Chainage");
                }
            }

            return base.ToggleSwitch(drawArea, data);
        }

        //Called when an object is selected
        public override bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint)
        {
            //Just relay to our common routine
            RelayObjectSelection(drawArea, obj);
            //Let MSDrawArea know we have handled this otherwise MSDrawArea will handle the process
            return false;
        }

        //Called from input form when user has changed input data after a tab event
        //It needs to check all the data as it could of been a default set of data when the form appears, without any tab being pressed
        //New point may be just the point number, no other information.
        //first value of data array will have data key, either 'Store' or 'Tab'
        public override bool InputChanged(DrawAreaControl drawArea, string[] data)
        {
            bool Valid = false;
            if (GetInputData(drawArea, data))
            {
                Valid = true;
            }
            return Valid;
        }

        //General input text from a form, it will be a distance on which to select point
        //first value of data array will have data key, either 'Store' or 'Tab'
        //when called from InputChanged the text can be numeric point no or could be for input form number change only
        //when called from the input form store data, it will be a point no
        //when called is the 2nd point being worked out, it could contain the string Point2
        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            // data[0] holds the key (Store, Tab, Start, Table), so the two point numbers start at
            // data[1].
            bool ValidData = false;
            int dataindex = 1;
            TrackerReset(drawArea);
            try
            {
                // The post-increment happens before PointValidation runs, so if the first field
                // throws dataindex is already 2 and ToolError gets 1, the index of the bad field;
                // 99 below marks that both passed.
                PointValidation(drawArea, 0, data[dataindex++]);
                PointValidation(drawArea, 1, data[dataindex++]);
                //Looks like all went well, so no exception so clear any error message.
                dataindex = 99;
            }
            catch (Exception ex)
            {
                if (ValidInputForm())
                    InputForm.SendCommand("InputForm.StoreLocked.True");

                // Locks Store again so a bad point number cannot be stored; the error goes to the
                // field at dataindex - 1.
                ToolError(dataindex - 1, ex.Message);
            }
            finally
            {
                // Only the success path, marked by the 99 sentinel, refreshes selection and
                // preview; after an exception the error state shown above is left as is.
                if (dataindex >= 99)
                {
                    if (ValidInputForm())
                    {

                        selectedEntity = null;
                        // With both point numbers set, the entity joining them is looked up; with
                        // either still zero there is nothing to look up yet, and the input counts
                        // as valid so typing can continue.
                        if (clickPointNos[0] != 0 && clickPointNos[1] != 0)
                        {
                            ValidData = SelectTargetEntity(drawArea);
                        }
                        else
                        {
                            ValidData = true;
                        }
                        // The error message is only shown on a Store attempt; on Tab the form just
                        // updates its lock state.
                        if (!ValidData && data[0].Contains("Store"))
                        {
                            DisplayMessage(drawArea, "mc.Error.Select.String.Text");
                        }
                        else
                        {
                            // Store is unlocked exactly when the data was found valid.
                            InputForm.SendCommand("InputForm.StoreLocked." + ((ValidData == false) ? "True" : "False"));

                            if (data[0].Contains("Start"))
                                InputRefresh();

                            // Records whether the change came from the table so later steps know
                            // the table, not a point field, has focus.
                            currentstepintable = data[0].Contains("Table");

                            InputSetFocusToControl(false);
                            TrackerClearGuideEntities(drawArea);
                            // Handle 3 makes TrackerUpdate recompute every table row and draw the
                            // offset points as preview crosses.
                            TrackerUpdate(drawArea, 3/*Tool.TextSelectIndex*/, new PointD(), clickPointNos[0], false);
                        }
                    }
                }
            }
            return ValidData;
        }

        //Called from input form to Store the current entity data.  If all ok then the currententity is added to the LayerManager
        //called also from DrawArea to store data ready for the next tool action
        //first value of data array will have data key, either 'Store' or 'Tab'
        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            // Stays false unless the points were calculated and stored, so a Tab key, bad input, a
            // toolbar jump or any exception all return false.
            bool functionReturnValue = false;
            string[] inputdata = new string[10];
            // Only a Store request writes points; other keys fall through and return false.
            if (data[0].Contains("Store"))
            {
                // Re-validates and re-selects the entity first, because the table or point fields
                // may have changed since the last Tab.
                if (GetInputData(drawArea, data))
                {
                    NewEntityBase thisPoint = GetPointEntryData(drawArea, data);

                    // The entry data asked to go to the toolbar instead of storing, so nothing is
                    // written.
                    if (thisPoint.JumpToToolBar == true)
                        return false;

                    // Any exception while writing points is swallowed here and the method returns
                    // false.
                    try
                    {
                        var coords = new System.Collections.ArrayList();
                        // updateNow true writes real points inside an undo step instead of only
                        // gathering preview coordinates.
                        if (CalcNewPoint(drawArea, coords, true, thisPoint))
                        {
                            Tool.ClearStatusMessage(drawArea);

                            functionReturnValue = true;
                            //initial step
                            CurrentStep = 1;
 
                            if (ValidInputForm())
                            {
                                InputSetStoreComplete(true);
                                InputSetFocusToControl(false);
                            }
                            // The preview crosses are cleared after storing since the points now
                            // exist in the drawing.
                            TrackerClearGuideEntities(drawArea);
                            drawArea.ViewRefresh();
                        }
                    }
                    catch { }
                }
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Walks every table row and turns it into offset points: with updateNow it adds world
        /// points and guide lines under one undo step, otherwise it appends east and north pairs to
        /// coords for the preview. The returned value reflects only the last row that parsed, not
        /// all rows.
        /// </summary>
        private Boolean CalcNewPoint(DrawAreaControl drawArea, System.Collections.ArrayList coords, Boolean updateNow, NewEntityBase thisPoint)
        {
            Boolean Valid = false;
            double newfe = 0.0d, newfn = 0.0d, newte = 0.0d, newtn = 0.0d, AreaResult = 0.0d;
            long PtNo = 0;
            double StringLength = 0.0d;
            Layer stringLayer = null;
            // Highlights the chosen entity and checks whether it sits in a string layer.
            if (selectedEntity != null)
            {
                selectedEntity.Selected = true;
                selectedEntity.Hovering = true;
                stringLayer = drawArea.LayerMng.GetLayerByID(selectedEntity.LayerID);
                if (stringLayer != null)
                {
                    // Only an internal layer is treated as a string; any other layer is dropped so
                    // the entity is handled as a single line or arc.
                    if (stringLayer.LayerInternal == false)
                    {
                        stringLayer = null;
                    }
                    else
                    {
                        // Total string length, passed to the inner CalcNewPoint alongside the
                        // layer.
                        StringLength = stringLayer.DistanceToNearestEnd(0);
                    }
                }
            }

            if (updateNow)
            {
                Valid = false;
                // All points from every row share one undo step and the drawing stays locked until
                // it is committed or cancelled below.
                using (var undo = UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Offset.Points.Batch"))
                {
                    // Zeroed so the check after the loop tells whether this batch added any
                    // points.
                    thisPoint.PointHits = 0;
                    System.Data.DataTable inputSheet = InputGetDataTable(null);

                    double[] columns = new double[16];
                    bool[] missing = new Boolean[16];
                    float fromheight = 0f, toheight = 0f;
                    double distanceFromStart = 0d;

                    foreach (System.Data.DataRow row in inputSheet.Rows)
                    {
                        double columnNo = 0d;
                        // Columns are row values by position: 0 distance, 1 left offset, 2 right
                        // offset; missing flags mark blank cells so one side can be skipped per
                        // row.
                        if (App.PgmSet.ParseDataRecord(inputSheet, row, null, ref columnNo, ref columns, ref missing))
                        {
                            distance = columns[0];
                            offsets[Tool.LEFT] = columns[1];
                            offsets[Tool.RIGHT] = columns[2];
                            offsetsValid[Tool.LEFT] = !missing[1];
                            offsetsValid[Tool.RIGHT] = !missing[2];

                            // Reset per row because the inner CalcNewPoint may overwrite it with
                            // the distance within a string segment, which is what the height
                            // calculation needs.
                            distanceFromStart = distance;

                            // Fills the left (newfe, newfn) and right (newte, newtn) positions,
                            // the line or arc length, and the end heights used for grading.
                            Valid = CalcNewPoint(drawArea, ref newfe, ref newfn, ref newte, ref newtn, ref AreaResult, ref distanceFromStart, ref fromheight, ref toheight, stringLayer, StringLength);
                            if (Valid)
                            {
                                // A height is only graded between the two end heights when both
                                // are valid; otherwise the point keeps whatever height thisPoint
                                // already had.
                                if (offsetsValid[Tool.LEFT])
                                {
                                    if (drawArea.mcd.HeightValid(fromheight) && drawArea.mcd.HeightValid(toheight))
                                    {
                                        thisPoint.CalculateHeightAtGrade(fromheight, toheight, distanceFromStart, AreaResult, 0f);
                                    }
                                    FindAddNewWorldPoint(drawArea, drawArea.MCDMng, newfe, newfn, thisPoint, PtNo);

                                    // With no right point this row, a guide line is still drawn
                                    // from the left point to the right-side position for the row.
                                    if (!offsetsValid[Tool.RIGHT])
                                    {
                                        CurrentEntity = new DrawLine(drawArea, newfe, newfn, newte, newtn);
                                        (CurrentEntity as DrawLine).AddNewGuideObject();
                                    }

                                    thisPoint.Reset(false, true);
                                }
                                // The right point gets the same height grading, and a guide line
                                // joins it to the left-side position.
                                if (offsetsValid[Tool.RIGHT])
                                {
                                    if (drawArea.mcd.HeightValid(fromheight) && drawArea.mcd.HeightValid(toheight))
                                    {
                                        thisPoint.CalculateHeightAtGrade(fromheight, toheight, distanceFromStart, AreaResult, 0f);
                                    }
                                    FindAddNewWorldPoint(drawArea, drawArea.MCDMng, newte, newtn, thisPoint, PtNo);

                                    CurrentEntity = new DrawLine(drawArea, newfe, newfn, newte, newtn);
                                    (CurrentEntity as DrawLine).AddNewGuideObject();
                                }
                                // Released so the next row or a tracker reset does not treat this
                                // row's guide line as the tool's current entity.
                                CurrentEntity = null;
                            }
                        }
                    }

                    // Commits only when at least one point was added; an empty or fully invalid
                    // table cancels the step and leaves the drawing unchanged.
                    if (thisPoint.PointHits > 0)
                    {
                        UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                    }
                    else
                    {
                        UndoRedoManager.CancelAndUnlock(drawArea.DrawingUnLock());
                    }
                }
            }
            else
            {
                // Preview path: same row parsing, but nothing is written and distanceFromStart is
                // not reset per row because heights are not needed.
                System.Data.DataTable inputSheet = InputGetDataTable(null);

                double[] columns = new double[16];
                bool[] missing = new Boolean[16];
                float fromheight = 0f, toheight = 0f;
                double distanceFromStart = 0d;

                foreach (System.Data.DataRow row in inputSheet.Rows)
                {
                    double columnNo = 0d;
                    if (App.PgmSet.ParseDataRecord(inputSheet, row, null, ref columnNo, ref columns, ref missing))
                    {
                        distance = columns[0];
                        offsets[Tool.LEFT] = columns[1];
                        offsets[Tool.RIGHT] = columns[2];
                        offsetsValid[Tool.LEFT] = !missing[1];
                        offsetsValid[Tool.RIGHT] = !missing[2];

                        // Coords are appended as flat east, north pairs, left first, which is the
                        // order TrackerUpdate reads them back in.
                        Valid = CalcNewPoint(drawArea, ref newfe, ref newfn, ref newte, ref newtn, ref AreaResult, ref distanceFromStart, ref fromheight, ref toheight, stringLayer, StringLength);
                        if (Valid)
                        {
                            if (offsetsValid[Tool.LEFT])
                            {
                                coords.Add(newfe);
                                coords.Add(newfn);
                            }
                            if (offsetsValid[Tool.RIGHT])
                            {
                                coords.Add(newte);
                                coords.Add(newtn);
                            }
                        }
                    }
                }
            }
            return Valid;
        }

        /// <summary>
        /// Works out one row's offset positions from the current distance and offsets fields. A
        /// straight segment is offset at right angles to the from-to direction; an arc segment is
        /// offset along the radial line from its centre. Returns false when any needed file point
        /// cannot be found.
        /// </summary>
        private Boolean CalcNewPoint(DrawAreaControl drawArea, ref double newfe, ref double newfn, ref double newte, ref double newtn, ref double arclength, ref double segmentDistance, ref float heightFrom, ref float heightTo, Layer stringLayer, double stringLength)
        {
            Boolean Valid = false;
            double angle = 0d, length = 0d;
            uint pt1No = 0, pt2No = 0, pt3No = 0;
            // Distances start as the row's full distance; in string mode this becomes the distance
            // within the found segment.
            double distanceFromStart = distance;

            // Defaults are the clicked points: [0] from, [1] to, [2] the arc's radius point.
            pt1No = clickPointNos[0];
            pt2No = clickPointNos[1];
            pt3No = clickPointNos[2];

            char arctype = Tool.LINE;
            // In string mode the vertices of the segment containing the distance replace the
            // clicked points.
            if (stringLayer != null)
            {
                if (GetSwitch("15.String.Offset"))
                {
                    uint[] clickStringPoints = null;
                    double distanceFromStart1 = distanceFromStart;
                    // Returns the segment's two end vertices and its radius point, and reports
                    // through arctype whether it is a line or which way the arc runs.
                    clickStringPoints = stringLayer.FindClosestVertexPair(ref distanceFromStart1, ref arctype);
                    if (clickStringPoints != null)
                    {
                        pt1No = clickStringPoints[0];
                        pt2No = clickStringPoints[1];
                        pt3No = clickStringPoints[2];
                        // Subtracting the value returned through distanceFromStart1 leaves the
                        // distance into the found segment, e.g. 125 with 100 returned leaves 25;
                        // segmentDistance passes it back for height grading.
                        distanceFromStart -= distanceFromStart1;
                        segmentDistance = distanceFromStart;
                        if (arctype == Tool.CCW)
                        {
                            arcSelectedClockwise = false;
                        }
                        else if (arctype == Tool.CW)
                        {
                            // Clockwise segments swap the two ends; the arc branch below swaps
                            // them again when it picks which end to measure from.
                            pt1No = clickStringPoints[1];
                            pt2No = clickStringPoints[0];
                            arcSelectedClockwise = true;
                        }
                    }
                }
                else
                {
                    // With string mode off the layer is ignored, so the selected entity alone
                    // decides between line and arc.
                    stringLayer = null;
                }
            }

            // Straight case: nothing selected, a plain selected line, or a string segment that is
            // a line.
            if ((selectedEntity == null) || (stringLayer == null && selectedEntity.GetType() == typeof(DrawLine)) || (stringLayer != null && arctype == Tool.LINE))
            {
                //Offset 'from' to 'end' by distance
                MCfilept p1 = drawArea.mcd.GetFilePoint(pt1No);//from
                MCfilept p2 = drawArea.mcd.GetFilePoint(pt2No);//to

                if (p1 != null && p2 != null)
                {
                    // Gives the direction and length from p1 to p2; the length becomes arclength
                    // for height grading.
                    SurveyMaths.polar(p2.east - p1.east, p2.north - p1.north, ref angle, ref length);

                    newfe = p1.east;
                    newfn = p1.north;
                    heightFrom = p1.height;
                    arclength = length;

                    // Steps the distance from p1 along the line to the base point; both sides
                    // start from that copy.
                    SurveyMaths.traverse(angle, distanceFromStart, ref newfe, ref newfn);


                    newte = newfe;
                    newtn = newfn;
                    heightTo = p2.height;

                    // Angles are in degrees; left is offset at angle minus 90 and right at angle
                    // plus 90, so with offsets 5 and 5 the two points sit 5 either side of the
                    // base point at right angles to the line.
                    SurveyMaths.traverse(angle - 90.0d, offsets[Tool.LEFT], ref newfe, ref newfn);
                    SurveyMaths.traverse(angle + 90.0d, offsets[Tool.RIGHT], ref newte, ref newtn);

                    Valid = true;
                }
            }
            else
            {
                // Arc case: a selected two-point arc, or a string segment reported as an arc.
                if((stringLayer == null && selectedEntity.GetType() == typeof(Draw2PointArc)) || (stringLayer != null && arctype != Tool.LINE))
                {
                    MCfilept p1 = null;
                    MCfilept p3 = null;
                    //offset 'start' to 'radius' by distance
                    if (arcSelectedClockwise)
                    {
                        p1 = drawArea.mcd.GetFilePoint(pt2No);//end
                        p3 = drawArea.mcd.GetFilePoint(pt1No);//from
                    }
                    else
                    {
                        p1 = drawArea.mcd.GetFilePoint(pt1No);//from
                        p3 = drawArea.mcd.GetFilePoint(pt2No);//end
                    }
                    MCfilept p2 = drawArea.mcd.GetFilePoint(pt3No);//radius

                    // p2 is the arc centre; any missing file point leaves the result invalid.
                    if (p1 != null && p3 != null && p2 != null)
                    {
                        double azimuthFromRadius1 = 0d;
                        double azimuthFromRadius2 = 0d;
                        double radius = 0d;
                        double azimuth = 0d;
                        // The radius from the first polar call is overwritten by the second, so
                        // the distance from the centre to p3 is the radius used below.
                        SurveyMaths.polar(p1.east - p2.east, p1.north - p2.north, ref azimuthFromRadius1, ref radius);
                        SurveyMaths.polar(p3.east - p2.east, p3.north - p2.north, ref azimuthFromRadius2, ref radius);
                        
                        // Full arc length between the two radial directions, used for grading
                        // heights along the arc.
                        arclength = SurveyMaths.arc_length(radius, azimuthFromRadius1, azimuthFromRadius2);

                        // Converts the distance along the arc to a swept angle in degrees, e.g.
                        // distance 10 on radius 20 is 0.5 rad, about 28.65 degrees.
                        azimuth = distanceFromStart / radius * (180.0d / Math.PI);
                        // Counter-clockwise arcs measure from p1, turning the radial direction
                        // back by the swept angle; clockwise arcs measure from p3, turning
                        // forward, with the end heights swapped to match.
                        if (!arcSelectedClockwise)
                        {
                            heightFrom = p1.height;
                            heightTo = p3.height;
                            angle = azimuthFromRadius1 - azimuth;
                        }
                        else
                        {
                            heightFrom = p3.height;
                            heightTo = p1.height;
                            angle = azimuthFromRadius2 + azimuth;
                        }
                        // Both points start at the centre and are stepped outward along the same
                        // radial direction.
                        newte = newfe = p2.east;
                        newtn = newfn = p2.north;

                        // On a counter-clockwise arc left lies toward the centre: radius 20 with
                        // left offset 2 puts the left point 18 from the centre and right offset 2
                        // puts the right point 22 out.
                        if (!arcSelectedClockwise)
                        {
                            SurveyMaths.traverse(angle, radius - offsets[Tool.LEFT], ref newfe, ref newfn);
                            SurveyMaths.traverse(angle, radius + offsets[Tool.RIGHT], ref newte, ref newtn);

                            Valid = true;
                        }
                        else
                        {
                            // On a clockwise arc the sides flip, so left moves away from the
                            // centre and right toward it.
                            SurveyMaths.traverse(angle, radius + offsets[Tool.LEFT], ref newfe, ref newfn);
                            SurveyMaths.traverse(angle, radius - offsets[Tool.RIGHT], ref newte, ref newtn);


                            Valid = true;
                        }
                    }
                }
            }
            return Valid;
        }

        /// <summary>
        /// Finds the entity joining the two clicked points in either order, falling back to a
        /// string member when string mode is on. Returns true whatever is found; a null result is
        /// handled by the straight-line case of the inner CalcNewPoint.
        /// </summary>
        public bool SelectTargetEntity(DrawAreaControl drawArea)
        {
            bool ValidData = true;
            selectedEntity = drawArea.LayerMng.FindEntity(clickPointNos[0], clickPointNos[1]);
            if (selectedEntity == null)
            {
                selectedEntity = drawArea.LayerMng.FindEntity(clickPointNos[1], clickPointNos[0]);
            }
            if (selectedEntity == null && GetSwitch("15.String.Offset"))
            {
                selectedEntity = drawArea.LayerMng.FindStringEntity(clickPointNos[0], clickPointNos[1]);
            }
            if(selectedEntity != null)
            {
                GetSwitch("15.String.Offset");
            }
            return ValidData;
        }
        /// <summary>
        /// Step 1 takes either a single point or a whole snapped line or arc, filling both point
        /// fields at once; step 2 takes the second point. The gathered point numbers are then
        /// pushed into the input form.
        /// </summary>
        public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
        {
            PointD clickPoint = drawArea.BackTrackMouseD(e.Location);
            PointI MousePoint = new PointI(e.Location);
            uint selectedPoint = 0;
            string[] inputdata = new string[10];
            double x = 0d;
            double y = 0d;
            SetCurrentEditControl(-1);
            TrackerReset(drawArea);
            // CurrentStep here is whatever the last OnMouseMove read from the form's focused
            // field.
            if (CurrentStep == 1)
            {
                //Select the first point
                selectedPoint = clickPointNos[0] = SnapGuidePoint(drawArea, MousePoint, ref clickPoint, false, true);

                if (!BreakCurrentAction)
                {
                    // A point hit fills only the first field and moves on to step 2.
                    if (selectedPoint != 0)
                    {
                        inputdata[CurrentStep - 1] = App.PgmSet.IntegerText(clickPointNos[0]);
                        InputDataKey = 0;
                        NextStep();
                        SelectTargetEntity(drawArea);
                    }
                    else
                    {
                        Entity stringEntity = null;
                        // No point under the cursor, so try a line; CheckDirection may swap the
                        // two point numbers according to where the line was clicked.
                        stringEntity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
                        if (stringEntity != null)
                        {
                            this.selectedEntity = stringEntity;
                            clickPointNos[0] = stringEntity.GetPointNo(0);
                            clickPointNos[1] = stringEntity.GetPointNo(1);

                            CheckDirection(drawArea, clickPoint, ref clickPointNos[0], ref clickPointNos[1], ref x, ref y);


                            inputdata[CurrentStep - 1] = App.PgmSet.IntegerText(clickPointNos[0]);
                            inputdata[CurrentStep] = App.PgmSet.IntegerText(clickPointNos[1]);
                            InputDataKey = 0;
                        }
                        else
                        {
                            // For an arc, point slots 0 and 2 are its ends and slot 1 its radius
                            // point, which goes into clickPointNos[2].
                            stringEntity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(Draw2PointArc));
                            if (stringEntity != null)
                            {
                                this.selectedEntity = stringEntity;
                                clickPointNos[0] = stringEntity.GetPointNo(0);
                                clickPointNos[1] = stringEntity.GetPointNo(2);
                                clickPointNos[2] = stringEntity.GetPointNo(1);

                                CheckDirection(drawArea, clickPoint, ref clickPointNos[0], ref clickPointNos[1], ref x, ref y);

                                // If CheckDirection left the arc's slot-2 end as the second point
                                // the arc runs counter-clockwise; if it swapped the ends it runs
                                // clockwise.
                                arcSelectedClockwise = (clickPointNos[1] == stringEntity.GetPointNo(2)) ? false : true;

                                inputdata[CurrentStep - 1] = App.PgmSet.IntegerText(clickPointNos[0]);
                                inputdata[CurrentStep] = App.PgmSet.IntegerText(clickPointNos[1]);
                                InputDataKey = 0;
                            }
                        }
                    }

                    Layer stringLayer = null;
                    // In string mode the clicked member stands for its whole string, so the
                    // string's start and end points replace the member's own.
                    if (this.selectedEntity != null)
                    {
                        if (GetSwitch("15.String.Offset"))
                        {
                            stringLayer = drawArea.LayerMng.GetLayerByID(selectedEntity.LayerID);
                            if (stringLayer != null)
                            {
                                if(stringLayer.LayerInternal == true)
                                {
                                    uint pt1No = 0;
                                    uint pt2No = 0;
                                    stringLayer.GetStartEndPoints(false, ref pt1No, ref pt2No);
                                    clickPointNos[0] = pt1No;
                                    clickPointNos[1] = pt2No;
                                    inputdata[CurrentStep - 1] = App.PgmSet.IntegerText(clickPointNos[0]);
                                    inputdata[CurrentStep] = App.PgmSet.IntegerText(clickPointNos[1]);
                                    InputDataKey = 0;
                                }
                            }
                        }
                    }

                    // Neither a point nor an entity was hit; the message's return value becomes
                    // the key that decides below whether the form is updated.
                    if ((selectedPoint == 0 && selectedEntity == null))
                    {
                        InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");
                    }
                }
            }
            else if (CurrentStep == 2)
            {
                //select the second point
                selectedPoint = clickPointNos[1] = SnapGuidePoint(drawArea, MousePoint, ref clickPoint, false);


                if (!BreakCurrentAction)
                {
                    // Only a snapped point can supply the second point; no entity fallback at this
                    // step.
                    if (selectedPoint == 0)
                    {
                        InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");
                    }
                    else
                    {
                        inputdata[CurrentStep - 1] = App.PgmSet.IntegerText(selectedPoint);
                        NextStep();
                        SelectTargetEntity(drawArea);
                    }
                }
            }
            else
            {
                // A click at any other step must not overwrite the form's fields.
                InputDataKey = -1;
            }

            // Form fields are only overwritten when a value was gathered and the action was not
            // broken off.
            if (ValidInputForm() && InputDataKey > -1 && !BreakCurrentAction)
            {
                InputSetData(inputdata);
                InputSetFocusToControl(false);
                RefreshInputForm = true;
            }

            ActivateInputForm(drawArea);
        }

        //handle mouse moves for snapping and guide objects
        public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
        {
            // Grid snapping is forced off on every move because only points, lines and arcs make
            // sense for this tool.
            SnapGrid = SnapTypeAllowed.NoSnap;
            PointD clickPoint = drawArea.BackTrackMouseD(e.Location);
            PointI MousePoint = new PointI(e.Location);
            // The step follows the form's focused field, so moving focus between fields changes
            // the snapping mode.
            CurrentStep = CurrentEditControl();
            // The second point must be a survey point; the first may also be a line or arc, and in
            // string mode any line.
            if (CurrentStep == 2)
            {
                SnapPoint = SnapTypeAllowed.PointSnap;
            }
            else if(CurrentStep == 1)
            {
                if(GetSwitch("15.String.Offset"))
                {
                    SnapPoint = SnapTypeAllowed.PointAndAllLinesSnap;
                }
                else
                {
                    SnapPoint = SnapTypeAllowed.PointArcLineSnap;
                }
            }
            // While picking the second point a rubber-band line is shown from the first point;
            // otherwise the offset preview is redrawn whenever no live entity is being drawn.
            if (CurrentStep == 2)
            {
                TrackerDrawLineMouseMove(drawArea, MousePoint, ref clickPoint, clickPointNos[0], clickPointNos[1]);
            }
            else if (CurrentEntity == null || CurrentEntity.Deleted)
            {
                TrackerUpdate(drawArea, 3 /*Tool.TextSelectIndex*/, new PointD(), clickPointNos[0], false);
            }

            //Auto snap
            SnapGuidePoint(drawArea, MousePoint, ref clickPoint);
            //Base handling display mouse world coordinates
            base.OnMouseMove(drawArea, e);
        }
        /// <summary>
        /// Clears both the tool's current entity and all preview guides so each redraw starts
        /// empty.
        /// </summary>
        public override void TrackerReset(DrawAreaControl drawArea)
        {
            DestroyCurrentEntity();
            TrackerClearGuideEntities(drawArea);
        }

        /// <summary>
        /// Only handle 3 is handled: it rebuilds the preview from the whole input table; any other
        /// handle does nothing.
        /// </summary>
        public override void TrackerUpdate(DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno, bool select)
        {
            if (handle == 3/*TextSelectIndex*/)
            {
                TrackerReset(drawArea);

                var coords = new System.Collections.ArrayList();
                if (CalcNewPoint(drawArea, coords, false, null))
                {
                    double coord1 = 0.0d;
                    double coord2 = 0.0d;

                    // Alternates between the east and north value of each pair, so a list of e1,
                    // n1, e2, n2 draws crosses at (e1, n1) and (e2, n2).
                    Boolean MorE = false;
                    foreach (double coord in coords)
                    {
                        if (MorE)
                        {
                            coord2 = coord;
                            TrackerDrawCross(drawArea, new PointD(coord1, coord2), null, true);
                        }
                        else
                        {
                            coord1 = coord;
                        }
                        MorE = !MorE;
                    }
                }
            }
        }
    }
}
