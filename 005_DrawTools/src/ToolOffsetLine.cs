/*
 * Builds a new line or arc parallel to an existing line or arc, at a signed distance from it. In
 * step 1 the user picks a point or clicks a line or arc. Step 2 takes the second point. Step 3
 * takes a typed distance, or a clicked point whose perpendicular distance becomes the offset; the
 * input form sends the same values through GetInputData. CalcNewPoint turns clickPointNos,
 * selectedEntity, arcSelectedClockwise and offset into the new end coordinates. Both the tracker
 * preview and NewEntity call it, so these fields must be set first. NewEntity adds the two new
 * points and the entity inside one undo lock.
 */
using JaltaRa;
using System;
using Base = ResourcesBase;
using File_MCD;
using Base_Drawing = Base.Drawing;

namespace DrawTools
{
   /// <summary>
   /// A Line Offset from another Line
   /// </summary>
    class ToolOffsetLine : ToolObject
    {
        /// <summary>
        /// Signed distance of the new entity. For a line it moves the ends along bearing plus 90;
        /// for an arc it is added to the radius when counter-clockwise and subtracted when
        /// clockwise. Zero turns off the preview, the auto-store after a pick and the mouse-move
        /// jump back to step 1.
        /// </summary>
        private double offset;
        /// <summary>
        /// Line or arc clicked in step 1. Null when the ends were picked as points, and
        /// CalcNewPoint and NewEntity then treat the pair as a line.
        /// </summary>
        private Entity selectedEntity;
        /// <summary>
        /// True when CheckDirection swapped the arc's ends, so clickPointNos[1] is no longer the
        /// arc's point 2.
        /// </summary>
        private bool arcSelectedClockwise;

        /// <summary>
        /// ToolStart passes ToolType to the form factory when it creates the input form.
        /// </summary>
        public ToolOffsetLine(DrawTools.App.AppManager Appin, string data, int type)
            : base(Appin)
        {
            Ex = data;
            ToolType = type;

        }

        public override void Initial()
        {
            // Three steps: first point or entity, second point, offset. ValidClickPoints of 3 is
            // also the number of data entries that GetInputData checks for blanks.
            Steps = 3;
            AddFirstMenuName("Draw.Offset");
            SnapPoint = SnapTypeAllowed.PointSnap;
            SnapGrid = SnapTypeAllowed.GridSnap;
            AllowNewPoint = false;
            UseExtendedDataEntry = true;
            AllowObjectSelectionMenu = true;
            ValidClickPoints = 3;
            base.Initial();
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);
            PointData.DefaultCode = "OFFSET";
            // Form work is skipped when IsDGS is set, both here and in the block after the
            // switches.
            if (!IsDGS)
            {
                if (!ValidInputForm())
                {
                    InputForm = drawArea.FormFactory.CreateForm(ToolType);
                }
                // When the draw area takes a line as post-back selection, the form is told to
                // default to the selected entity.
                if (drawArea.SetPostBackSelection(typeof(DrawLine)))
                {
                    InputForm.SendCommand("InputForm.DefaultToSelected.True");
                }
                InputShow();
            }
            // Switches are added only on the first start, so later starts keep the user's
            // settings; the skip-distance state is copied into the form's extra data under its own
            // key.
            if (Switches.Count == 0)
            {
                AddFormSwitch(drawArea, "07.Auto.Store");
                AddFormSwitch(drawArea, "21.Skip.Distance");
                AddFormSwitch(drawArea, "50.Enter.Point.Attributes");
                if (GetSwitch("21.Skip.Distance"))
                {
                    InputForm.SetExtraData("21.Skip.Distance", new string[] { "True" });
                }
            }
            base.ToolSetFocus(drawArea);
            if (!IsDGS)
            {
                // A lone selected line is taken as the source at once, so the user need not click
                // it in step 1.
                if (drawArea.LayerMng.IsSingleTypeSelection() &&
                    drawArea.LayerMng.IsEntitySelected(typeof(DrawLine)))
                {
                    SelectEntity(drawArea, drawArea.LayerMng.GetSelectedEntity(), false, null);
                }
                InputBringToFront();

                // Restores the last distance kept in the form under "Offset". Text that
                // DistanceValue rejects is ignored and the previous offset field value stays.
                string data = InputForm.GetExtraData("Offset");
                if (!string.IsNullOrEmpty(data))
                {
                    try
                    {
                        offset = App.PgmSet.DistanceValue(data);
                    }
                    catch { }
                }
               // Asks the form to report its current input, so parsing and preview run against
               // what the form already shows.
               InputForm.SendCommand("InputForm.InputChangedSendMessage");
            }
        }

        public override bool ToolCancel(DrawAreaControl drawArea)
        {
            // Drops the focus state before the base class cancels the tool.
            ToolSetFocusLost(drawArea);
            return base.ToolCancel(drawArea);
        }

        /// <summary>
        /// Returns what GetInputData returns, which is true only when both points and the distance
        /// parsed.
        /// </summary>
        public override bool InputChanged(DrawAreaControl drawArea, string[] data)
        {
            // input sent from input form
            if (GetInputData(drawArea, data))
            {
                return true;
            }
            return false;
        }

        public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
        {
            // Keeps the form's copy of the skip-distance switch in step with this tool, under the
            // same key that ToolStart sets.
            if (data == "21.Skip.Distance")
            {
                InputForm.SetExtraData(data, new string[] { GetSwitch(data).ToString() });
            }
            return base.ToggleSwitch(drawArea, data);
        }

        /// <summary>
        /// data[0] is the command text, data[1] the first point, data[2] the second point and
        /// data[3] the offset distance.
        /// </summary>
        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            bool status = false;
            bool allinput = true;
            
            // datastep moves past each entry as it is read, so after an exception datastep - 1 is
            // the index of the failing entry. For example, a bad distance in data[3] leaves
            // datastep at 4 and the error is reported for 3. The value 99 marks full success.
            int datastep = 1;
            // The old preview is cleared before parsing, so no stale lines stay on screen when the
            // input is invalid.
            TrackerReset(drawArea);
            try
            {
                PointValidation(drawArea, 0, data[datastep++], data[0]);
                PointValidation(drawArea, 1, data[datastep++], data[0]);
                offset = App.PgmSet.DistanceValue(data[datastep++]);
                datastep = 99;
            }
            catch (Exception e)
            {
                ToolError(datastep - 1, e.Message);
            }
            finally
            {
                // Runs only after full success. The loop checks data[0] to data[2]; the distance
                // is not checked. Status is true even when a point entry is blank, but the preview
                // is drawn only for form input with all three entries present.
                if (datastep >= 99)
                {
                    for (int n=0 ; n < ValidClickPoints; n++)
                    {
                        if (string.IsNullOrEmpty(data[n]))
                        {
                            allinput = false;
                        }
                    }
                    if (allinput && data[0].Contains("Input"))
                    {
                        PointD pt = new PointD();
                        // Handle 3 makes TrackerUpdate rebuild the preview from the stored point
                        // numbers and offset, so the empty point is not used there.
                        TrackerUpdate(drawArea, 3, pt, clickPointNos[0], false);
                    }
                    status = true;
                }
            }
            return status;
        }

        // Called to create entity based on data from input form.
        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool status = false;
            // Only "NewLine" commands create anything, and the points and distance are parsed
            // again first.
            if (data[0].Contains("NewLine") && GetInputData(drawArea, data))
            {
                NewEntityBase pointEntryData = GetPointEntryData(drawArea, data);
                // JumpToToolBar marks incomplete entry data, and in that case nothing is added.
                if (pointEntryData.JumpToToolBar)
                {
                    // Incomplete so don't store it.
                    return false;
                }

                double newfe = 0.0;
                double newfn = 0.0;
                double newte = 0.0;
                double newtn = 0.0;
                // Both new points are added with route number 0.
                long routenumber = 0;

                // When CalcNewPoint fails, because a point is missing or a traverse failed,
                // nothing is stored and false is returned.
                if (CalcNewPoint(drawArea, ref newfe, ref newfn, ref newte, ref newtn))
                {
                    string undomessage = " Offset Line";
                    if (selectedEntity != null && selectedEntity.GetType() == typeof(Draw2PointArc))
                    {
                        undomessage = " Offset Arc";
                    }

                    // Point creation and entity creation share one undo-redo lock, labelled with
                    // the command text plus the message. It is committed at the end of the block.
                    using (ControlBase.CaldeLin.UndoRedoManager.StartAndLock(drawArea.DrawingLock(),
                        data[0] + undomessage))
                    {
                        if (selectedEntity == null ||
                            selectedEntity.GetType() == typeof(DrawLine))
                        {
                            File_MCD.MCfilept fromPoint = drawArea.mcd.GetFilePoint(clickPointNos[0]);
                            File_MCD.MCfilept toPoint = drawArea.mcd.GetFilePoint(clickPointNos[1]);
                            DrawLine newLine = new DrawLine(drawArea, newfe, newfn, newte, newtn);
                            // The start height comes from the source from point and the offset.
                            // The entry data is reset between the two FindAddNewWorldPoint calls,
                            // before the end height is worked out from toPoint.
                            pointEntryData.CalculateHeight(drawArea, fromPoint, offset);
                            // addEast and addNorth hold the point numbers of the new start and
                            // end, not coordinates; CreateNewUniqueLine links them.
                            uint addEast = FindAddNewWorldPoint(drawArea, drawArea.MCDMng,
                                newfe, newfn, pointEntryData, routenumber);
                            pointEntryData.Reset(false, true);
                            pointEntryData.CalculateHeight(drawArea, toPoint, offset);
                            uint addNorth = FindAddNewWorldPoint(drawArea, drawArea.MCDMng,
                                newte, newtn, pointEntryData, routenumber);


                            CreateNewUniqueLine(newLine, addEast, addNorth);
                        }
                        else
                        if (selectedEntity.GetType() == typeof(Draw2PointArc))
                        {
                            // Here firstPoint and lastPoint follow clickPointNos[0] and [1], not
                            // the swapped order that CalcNewPoint uses for clockwise arcs.
                            File_MCD.MCfilept firstPoint = drawArea.mcd.GetFilePoint(clickPointNos[0]);
                            File_MCD.MCfilept lastPoint = drawArea.mcd.GetFilePoint(clickPointNos[1]);
                            File_MCD.MCfilept centrePoint = drawArea.mcd.GetFilePoint(clickPointNos[2]);

                            // The new arc keeps the source centre; only its radius differs.
                            Draw2PointArc newArc = new Draw2PointArc(drawArea, newfe, newfn, newte, newtn, centrePoint.east, centrePoint.north);

                            // For a clockwise arc, CalcNewPoint puts the new start on the bearing
                            // of clickPointNos[1], so the start height is taken from lastPoint.
                            // Each new end thus gets its height from the source end on the same
                            // bearing.
                            if (arcSelectedClockwise)
                            {
                                pointEntryData.CalculateHeight(drawArea, lastPoint, offset);
                            }
                            else
                            {
                                pointEntryData.CalculateHeight(drawArea, firstPoint, offset);
                            }
                            uint addEast = FindAddNewWorldPoint(drawArea, drawArea.MCDMng,
                                newfe, newfn, pointEntryData, routenumber);
                            pointEntryData.Reset(false, true);
                            if (arcSelectedClockwise)
                            {
                                 pointEntryData.CalculateHeight(drawArea, firstPoint, offset);
                            }
                            else
                            {
                                 pointEntryData.CalculateHeight(drawArea, lastPoint, offset);
                            }
                            uint addNorth = FindAddNewWorldPoint(drawArea, drawArea.MCDMng,
                                newte, newtn, pointEntryData, routenumber);
                            // The source centre's point number is passed, so the new arc uses the
                            // same centre point.
                            CreateNewUniqueLine(newArc, addEast, addNorth, clickPointNos[2]);

                        }
 
                        ControlBase.CaldeLin.UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                    }
                    // With skip-distance on, the tool goes back to step 1 and keeps the offset for
                    // the next pick; otherwise it is set to the last step.
                    if (!GetSwitch("21.Skip.Distance"))
                        CurrentStep = Steps;
                    else
                        CurrentStep = 1;
                    // Tells the form that the store finished and moves focus off the current
                    // control.
                    if (ValidInputForm())
                    {
                        InputSetStoreComplete(true);
                        InputSetFocusToControl(false);
                    }
                    Tool.ClearStatusMessage(drawArea);
                    TrackerClearGuideEntities(drawArea);
                    status = true;
                    NextStep();
                }
            }
            return status;
        }

        #region Tracker

        //Destroys any visual entities that the tool may have created
        public override void TrackerReset(DrawAreaControl drawArea)
        {
            // Called before every parse and every click, so only one preview exists at a time.
            DestroyCurrentEntity();
            TrackerClearGuideEntities(drawArea);
        }

        // Called as objects are selected
        public override void TrackerUpdate(DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno, bool select)
        {
            // Only handle 3 with a nonzero offset draws a preview; other calls do nothing here.
            if (!SurveyMaths.iszero(offset) && handle == 3)
            {
                double newfe = 0.0;
                double newfn = 0.0;
                double newte = 0.0;
                double newtn = 0.0;
                if (CalcNewPoint(drawArea, ref newfe, ref newfn, ref newte, ref newtn))
                {
                    // newfrom holds the new end and newto the new start.
                    PointD newfrom = new PointD(newte, newtn);
                    PointD newto = new PointD(newfe, newfn);
                    if (selectedEntity != null && selectedEntity.GetType() == typeof(Draw2PointArc))
                    {
                        // The arc preview draws the start as handle 1, the centre as handle 3 and
                        // the end as handle 2, each tied to its source point number.
                        TrackerDraw2PointArc(drawArea, 1, newto, clickPointNos[0]);
                        File_MCD.MCfilept centrePoint = drawArea.mcd.GetFilePoint(clickPointNos[2]);
                        // When the centre point is missing, the preview draws only the two ends.
                        if (centrePoint != null)
                        {
                          PointD centre = new PointD(centrePoint.east, centrePoint.north);
                          TrackerDraw2PointArc(drawArea, 3, centre, clickPointNos[2]);
                        }
                        TrackerDraw2PointArc(drawArea, 2, newfrom, clickPointNos[1]);
                    }
                    else
                    {
                        // The line preview draws both ends tied to the source points and marks
                        // each new end with a cross.
                        TrackerDrawLine(drawArea, 1, newto, snapptno, select, clickPointNos[0], clickPointNos[1]);
                        TrackerDrawLine(drawArea, 2, newfrom, snapptno, select, clickPointNos[0], clickPointNos[1]);

                        TrackerDrawCross(drawArea, newfrom, null, true);
                        TrackerDrawCross(drawArea, newto, null, true);
                    }
                    drawArea.ViewRefresh();
                }
            }
        }

        /// <summary>
        /// Returns false and leaves the outputs unchanged when a needed point is missing or a
        /// traverse fails.
        /// </summary>
        private bool CalcNewPoint(DrawAreaControl drawArea, ref double newfe, ref double newfn,
                ref double newte, ref double newtn)
        {
            bool status = false;
            double bearing = 0.0;
            double dist = 0.0;
            if (selectedEntity == null ||
               selectedEntity.GetType() == typeof(DrawLine))
            {
                // selected entity is a line
                File_MCD.MCfilept fromPoint = drawArea.mcd.GetFilePoint(clickPointNos[0]);
                File_MCD.MCfilept toPoint = drawArea.mcd.GetFilePoint(clickPointNos[1]);
                if (fromPoint != null && toPoint != null)
                {
                    //Calculate bearing and distance
                    SurveyMaths.polar((toPoint.east - fromPoint.east),
                            (toPoint.north - fromPoint.north),
                            ref bearing, ref dist);

                    //Calculate new start location
                    newfe = fromPoint.east;
                    newfn = fromPoint.north;
                    // Say polar gives bearing B and distance 50, with an offset of 5. The new
                    // start is the from point moved 5 along B+90, and the new end lies 50 along B
                    // from there. The result is parallel to the source and the same length.
                    if (SurveyMaths.traverse(bearing+90.0, offset, ref newfe, ref newfn))
                    {

                        newte = newfe;
                        newtn = newfn;
                        if (SurveyMaths.traverse(bearing, dist, ref newte, ref newtn))
                        {
                            status = true;
                        }
                    }
                }
            }
            else
            if (selectedEntity.GetType() == typeof(Draw2PointArc))
            {
                // Arc
                File_MCD.MCfilept firstPoint = null;
                File_MCD.MCfilept lastPoint = null;
                // For a clockwise arc the two ends swap roles, so the bearings below are taken as
                // if the arc ran counter-clockwise.
                if (arcSelectedClockwise)
                {
                    firstPoint = drawArea.mcd.GetFilePoint(clickPointNos[1]);
                    lastPoint = drawArea.mcd.GetFilePoint(clickPointNos[0]);
                }
                else
                {
                    firstPoint = drawArea.mcd.GetFilePoint(clickPointNos[0]);
                    lastPoint = drawArea.mcd.GetFilePoint(clickPointNos[1]);
                }
                File_MCD.MCfilept centrePoint = drawArea.mcd.GetFilePoint(clickPointNos[2]);
                // Unlike the line case, an arc also needs a nonzero offset, so a zero-offset arc
                // is never stored.
                if (firstPoint != null && lastPoint != null &&
                    centrePoint != null && !SurveyMaths.iszero(offset))
                {
                    //Calculate bearing and distance
                    double startbearing = 0.0;
                    double endbearing = 0.0;
                    double centredist = 0.0;
                    // centredist is overwritten by the second polar call, so the radius used is
                    // lastPoint's distance from the centre.
                    SurveyMaths.polar(firstPoint.east - centrePoint.east,
                            firstPoint.north - centrePoint.north,
                            ref startbearing, ref centredist);
                    SurveyMaths.polar(lastPoint.east - centrePoint.east,
                            lastPoint.north - centrePoint.north,
                            ref endbearing, ref centredist);

                    double ar = SurveyMaths.arc_length(centredist, startbearing, endbearing);

                    // Both new ends start at the centre and are then moved out along the source
                    // bearings by the new radius.
                    newte = newfe = centrePoint.east;
                    newtn = newfn = centrePoint.north;

                    // With a radius of 5 and an offset of 2, the new radius is 7 when
                    // counter-clockwise and 3 when clockwise.
                    if (!arcSelectedClockwise)
                    {
                        if (SurveyMaths.traverse(startbearing, centredist + offset, ref newfe, ref newfn) &&
                            SurveyMaths.traverse(endbearing, centredist + offset, ref newte, ref newtn))
                        {
                            status = true;
                        }
                    }
                    else
                    {
                        if (SurveyMaths.traverse(startbearing, centredist - offset, ref newfe, ref newfn) &&
                            SurveyMaths.traverse(endbearing, centredist - offset, ref newte, ref newtn))
                        {
                            status = true;
                        }
                    }
                }
            }
            return status;
        }


        #endregion

        #region Mouse

        public override void OnMouseUp(DrawAreaControl drawArea, Base_Drawing.MouseEventArgs e)
        {
            PointD clickPoint = drawArea.BackTrackMouseD(e.Location);
            PointI clickPointi = new PointI(e.Location);
            // pointdata is indexed by step minus one: [0] first point, [1] second point, [2]
            // offset text. It is sent to the form at the end.
            string[] pointdata = new string[10];

            SetCurrentEditControl(-1);
            // The preview is cleared on every click and rebuilt by the form or by the next mouse
            // move.
            TrackerReset(drawArea);

            double fe = 0.0;
            double fn = 0.0;

            if (CurrentStep == 1)
            {
                clickPointNos[0] = SnapGuidePoint(drawArea, clickPointi, ref clickPoint, false, true);
                if (!BreakCurrentAction)
                {
                    // Point number 0 means no point lay under the cursor. A line is then tried,
                    // then an arc.
                    if (clickPointNos[0] != 0)
                    {
                        pointdata[CurrentStep - 1] = App.PgmSet.IntegerText(clickPointNos[0]);
                        InputDataKey = 0;
                        NextStep();
                    }
                    else
                    {
                        // Find selectable Line
                        selectedEntity = null;
                        Entity lsel = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
                        if (lsel != null)
                        {
                            selectedEntity = lsel;
                            clickPointNos[0] = lsel.GetPointNo(0);
                            // CheckDirection below may swap the two point numbers using the click
                            // position, which sets the side and direction of the result.
                            clickPointNos[1] = lsel.GetPointNo(1);
                            //Check Counter Clockwise
                            CheckDirection(drawArea, clickPoint, ref clickPointNos[0], ref clickPointNos[1],
                                           ref fe, ref fn);
                            pointdata[CurrentStep - 1] = App.PgmSet.IntegerText(clickPointNos[0]);
                            pointdata[CurrentStep] = App.PgmSet.IntegerText(clickPointNos[1]);
                            InputDataKey = 0;
                            // Both ends are now known, so the second-point step is skipped.
                            NextStep();
                            NextStep();
                        }
                        else
                        {
                            lsel = drawArea.LayerMng.SnapToAndSelectEntity(typeof(Draw2PointArc));
                            if (lsel != null)
                            {
                                selectedEntity = lsel;
                                clickPointNos[0] = lsel.GetPointNo(0);
                                // The arc's point 1 is its centre and goes into clickPointNos[2];
                                // its point 2 is the other end.
                                clickPointNos[1] = lsel.GetPointNo(2);
                                clickPointNos[2] = lsel.GetPointNo(1);

                                CheckDirection(drawArea, clickPoint, ref clickPointNos[0], ref clickPointNos[1],
                                          ref fe, ref fn);
                                // Compared against the arc's own point 2, so a swap made by
                                // CheckDirection reads as clockwise.
                                arcSelectedClockwise = ! (clickPointNos[1] == lsel.GetPointNo(2));

                                pointdata[CurrentStep - 1] = App.PgmSet.IntegerText(clickPointNos[0]);
                                pointdata[CurrentStep] = App.PgmSet.IntegerText(clickPointNos[1]);
                                InputDataKey = 0;
                                NextStep();
                                NextStep();
                            }
                        }
                        // After an entity pick the form is filled. With skip-distance on and an
                        // offset already known, a successful auto-store sends the tool back to
                        // step 1 for the next pick.
                        if (lsel != null)
                        {
                            InputSetDataAndFocus(pointdata, CurrentStep, -1);
                            if (GetSwitch("21.Skip.Distance") && !SurveyMaths.iszero(offset)
                                && ToolAutoStore(drawArea))
                            {
                                    CurrentStep = 1;
                            }
                        }
                    }
                }
            }
            else if (CurrentStep == 2)
            {
                // Select second point or enter a point number
                clickPointNos[1] = SnapGuidePoint(drawArea, clickPointi, ref clickPoint, false);
                // With skip-distance and a known offset, the tool moves to step 3 and tries to
                // store at once; otherwise it stays for the distance only if auto-store did not
                // happen.
                if (ValidOrNewPointSelected(drawArea, clickPointNos[1]))
                {
                    pointdata[CurrentStep - 1] = App.PgmSet.IntegerText(clickPointNos[1]);
                    InputDataKey = 0;
                    InputSetDataAndFocus(pointdata, CurrentStep, -1);
                    if (GetSwitch("21.Skip.Distance") && !SurveyMaths.iszero(offset))
                    {
                        NextStep();
                        if (ToolAutoStore(drawArea))
                        {
                            CurrentStep = 1;
                        }
                    }
                    else
                    {
                        if (!ToolAutoStore(drawArea))
                            NextStep();
                    }
                }
                // Shows the point-not-found message when the snapped number matches no usable
                // point.
                if (NoValidOrNewPointSelected(drawArea, clickPointNos[1]))
                {
                    InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound", -1, ref RefreshInputForm);
                    if (RefreshInputForm)
                        DestroyCurrentEntity();
                }
            }
            else if (CurrentStep == 3)
            {
                // Select Offset Point
                uint snappt = SnapGuidePoint(drawArea, clickPointi, ref clickPoint, false);
                if (!BreakCurrentAction)
                {
                    double fex = 0.0;
                    double fey = 0.0;
                    // Uses the snapped point's coordinates, or the raw click position when nothing
                    // was snapped.
                    GetSnapWorldCoordinates(drawArea, snappt, clickPoint, ref fex, ref fey);
                    File_MCD.MCfilept firstPoint = drawArea.mcd.GetFilePoint(clickPointNos[0]);
                    File_MCD.MCfilept lastPoint = drawArea.mcd.GetFilePoint(clickPointNos[1]);
                    if (ValidInputForm() && firstPoint != null && lastPoint != null)
                    {
                        drawArea.LayerMng.SelectPoint(snappt);
                        double offsetleft = 0.0;
                        double newfe = 0.0;
                        double newfn = 0.0;
                        // The signed perpendicular distance of the clicked point from the line
                        // through the two picked points becomes the new offset.
                        offset = GeometryTools.PerpendicularOffset(fex, fey, firstPoint, lastPoint, ref newfe, ref newfn, ref offsetleft);
                        // Written back as distance text, so the form shows and can re-parse the
                        // clicked offset.
                        pointdata[CurrentStep - 1] = App.PgmSet.DistanceTextLong(offset);
                        InputSetDataAndFocus(pointdata, CurrentStep, -1);

                        if (!ToolAutoStore(drawArea))
                        {
                            NextStep();
                        }
                        InputDataKey = 0;
                    }
                }
            }
            // Data is sent only while InputDataKey is not negative; each successful branch above
            // sets it to 0.
            if (ValidInputForm() && !BreakCurrentAction)
                if (InputDataKey > -1)
                    InputSetDataAndFocus(pointdata, CurrentStep, -1);
            ActivateInputForm(drawArea);

        }

        public override void OnMouseMove(DrawAreaControl drawArea, Base_Drawing.MouseEventArgs e)
        {
            if (BreakCurrentAction)
            {
                return;
            }
            PointD clickPoint = drawArea.BackTrackMouseD(e.Location);
            PointI clickPointi = new PointI(e.Location);

            // The step follows the form's active control, so moving between form fields changes
            // what the mouse does.
            CurrentStep = CurrentEditControl();

            // With skip-distance on and an offset known, any later step jumps back to step 1, so
            // the user only needs to pick sources.
            if (!SurveyMaths.iszero(offset) && GetSwitch("21.Skip.Distance") && CurrentStep > 2 && ValidInputForm())
                InputSetFocusToControl(CurrentStep = 1);

            // Step 1 snaps to points, arcs and lines; step 2 snaps only to points; step 3 also
            // allows grid snap for the offset point.
            if (CurrentStep == 1)
            {
                SnapPoint = SnapTypeAllowed.PointArcLineSnap;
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
                SnapGrid = SnapTypeAllowed.GridSnap;
            }
            // Step 2 draws a rubber-band line from the first point. Other steps redraw the offset
            // preview when no live entity exists.
            if (CurrentStep == 2)
            {
                TrackerDrawLineMouseMove(drawArea, clickPointi, ref clickPoint, clickPointNos[0], clickPointNos[1]);
            }
            else
            {
                if (CurrentEntity == null || CurrentEntity.Deleted)
                {
                    PointD pt = new PointD();
                    TrackerUpdate(drawArea, 3, pt, clickPointNos[0], false);
                }
            }
            // Runs the snap search so the snap guide follows the cursor.
            SnapGuidePoint(drawArea, clickPointi, ref clickPoint);
            base.OnMouseMove(drawArea, e);
        }
        #endregion
    }
}
