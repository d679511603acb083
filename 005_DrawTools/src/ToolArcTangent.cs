/*
 * Builds a circular arc of a given radius that is tangent to two lines. The input can come from a
 * form, from mouse clicks or, in DGS mode, from a previously picked arc. Input is a radius plus
 * four point numbers in clickPointNos: the first pair ends one line and the second pair ends the
 * other. The click positions on each line are kept in clickPoints. Mouse handlers fill these step
 * by step, GetInputData parses and checks them, and NewEntity or the DGS click path passes them to
 * StoreLine. StoreLine runs CalcNewPoint inside an undo transaction, and TrackerUpdate runs the
 * same calculation without storing, to draw a preview.
 */
using System;
using System.Collections;

using ControlBase.CaldeLin;
using File_MCD;

using JaltaRa;
using DrawTools.App;

namespace DrawTools
{
    class ToolArcTangent : ToolObject
    {
        /// <summary>
        /// Fillet radius. Zero blocks both storing in GetInputData and previewing in TrackerUpdate.
        /// In DGS mode it starts from the last tool radius setting.
        /// </summary>
        double radius;
        /// <summary>
        /// World positions where the user clicked on the first and second line, passed to
        /// FilletBetweenTwoLines. Both are replaced with new points after an arc is committed.
        /// </summary>
        PointD[] clickPoints = new PointD[2] { new PointD(), new PointD() };

        public ToolArcTangent(AppManager Appin, string data, int type)
            : base(Appin)
        {
            Ex = data;
            ToolType = type;
            // Five input steps: step 1 is the radius and steps 2 to 5 are the four line end point
            // numbers. Step n writes form field n-1 and, from step 2 on, clickPointNos[n-2].
            Steps = 5;
            AddFirstMenuName("Arc.TangentTwoLine");
            UseExtendedDataEntry = true;
            AllowObjectSelectionMenu = true;
            ValidClickPoints = 4;
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);

            // MeltaDex-only DGS drawings get their own default point code. The same code is passed
            // to TrimExtendLineArc when the lines are trimmed.
            PointData.DefaultCode = drawArea.IsDGSMeltaDexOnly ? "DGSARCTAN" : "ARCTAN";

            if (!IsDGS && !ValidInputForm())
                InputForm = drawArea.FormFactory.CreateForm(ToolType);
            ClearLastPointData();
            ClearClickPointNumbers();
            InputShow();
            // Switches are added only once per tool instance. The trim and one-touch switches get
            // IsDGS as their extra argument.
            if (Switches.Count == 0)
            {
                AddFormSwitch(drawArea, "07.Auto.Store");
                AddFormSwitch(drawArea, "20.Trim.To.Radius", IsDGS);
                AddFormSwitch(drawArea, "25.One.Touch.Select", IsDGS);
                AddFormSwitch(drawArea, "50.Enter.Point.Attributes");
            }

            // Form mode ends here after requesting an input-changed message; everything below runs
            // only in DGS mode.
            if (!IsDGS)
            {
                ToolSetFocus(drawArea);
                InputForm.SendCommand("InputForm.InputChangedSendMessage");
                return;
            }

            drawArea.DgsMng.KeyboardPostCommand = "";
            drawArea.SetDGSMouseUse(true);
            // Seed the radius from the last tool radius and show it in the DGS readout.
            radius = App.PgmSet.GetToolSettings.LastToolRadius;
            drawArea.DgsMng.DGSReadoutQD = radius;

            // When an arc was handed over under "Last.Arc", its link points are used to find two
            // lines tangent to it and rebuild the fillet at once. The tool is then cancelled
            // whatever the outcome.
            if (drawArea.PostBackMng.ContainsData("Last.Arc"))
            {
                uint[] selectedPointNo = drawArea.PostBackMng.GetLinkPoints("Last.Arc");
                CurrentStep = FindOneTouchArc(drawArea, selectedPointNo);
                // FindOneTouchArc returns 5 only when a line pair was found and clickPointNos
                // filled. Passing selectedPointNo to StoreLine makes it delete the arc through
                // those points before the new one is kept.
                if (CurrentStep != 5)
                    InputDataKey = DisplayMessage(drawArea, "mc.Error.LineNotFound02");
                else if (StoreLine(drawArea, "NewArc", PointData, false, selectedPointNo))
                {
                    drawArea.PostCommandReDrawAllDelay();
                    drawArea.PostBackMng.ClearAll();
                }
                drawArea.ToolCancel();
            }
            else
            {
                // Without a hand-over the DGS flow starts at step 2, skipping the radius step
                // because the radius comes from the settings.
                CurrentStep = 2;
                drawArea.ViewRefresh();
                PostReDrawAll(drawArea);
            }
        }

        public override bool ToolCancel(DrawAreaControl drawArea)
        {
            // DGS mode restores mouse use, clears console button selections and schedules a
            // rebuild. Form mode only releases focus. The base cancel runs in both cases.
            if (IsDGS)
            {
                drawArea.SetDGSMouseUse(true);
                drawArea.ClearConsoleButtonSelections();
                drawArea.PostCommandRebuildDelay();
            }
            else
                ToolSetFocusLost(drawArea);
            return base.ToolCancel(drawArea);
        }

        public override Boolean SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint)
        {
            // Picked objects are passed to RelayObjectSelection; the method itself always returns
            // false.
            RelayObjectSelection(drawArea, obj);
            return false;
        }

        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            bool Done = false;
            // i indexes data and is advanced by each read, so after an exception i-1 is the index
            // of the failing field; 99 marks a full parse. Example: if PointValidation on data[3]
            // throws, i is already 4 and ToolError gets 3.
            int i = 1;

            // Any preview from earlier input is discarded before parsing.
            TrackerReset(drawArea);
            try
            {
                radius = App.PgmSet.DistanceValue(data[i++]);
                PointValidation(drawArea, 0, data[i++]);
                PointValidation(drawArea, 1, data[i++]);
                PointValidation(drawArea, 2, data[i++]);
                PointValidation(drawArea, 3, data[i++]);
                i = 99;
            }
            catch (Exception ex)
            {
                ToolError(i - 1, ex.Message);
            }
            finally
            {
                // The completeness check runs in finally but only after a full parse; a failed
                // parse leaves Done false.
                if (i >= 99)
                {
                    Done = true;
                    // All four point numbers and the radius must be non-zero, otherwise the data
                    // counts as incomplete.
                    for (int c = 0; c < ValidClickPoints; ++c)
                    {
                        if (clickPointNos[c] == 0)
                            Done = false;
                    }
                    if (SurveyMaths.iszero(radius))
                        Done = false;
                    // For commands containing "Input", complete data also redraws the preview
                    // through handle 3.
                    if (Done && data[0].Contains("Input"))
                        TrackerUpdate(drawArea, 3, new PointD(), 0, false);
                }
            }

            return Done;
        }

        // This is called when the new entity is to be created
        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            Boolean Done = false;

            // Only "NewArc" commands with complete input reach the store. GetPointEntryData
            // supplies the point attributes, and a redirect to the toolbar aborts the store.
            if (data[0].Contains("NewArc") && GetInputData(drawArea, data))
            {
                NewEntityBase thisPoint = GetPointEntryData(drawArea, data);
                if (thisPoint.JumpToToolBar)
                    return false;
                StoreLine(drawArea, data[0], thisPoint, true);
            }
            return Done;
        }

        /// <summary>
        /// Shortcut overload: stores with the tool's PointData and asks for a rebuild afterwards.
        /// </summary>
        private bool StoreLine(DrawAreaControl drawArea, string func)
        {
            return StoreLine(drawArea, func, PointData, true);
        }

        /// <summary>
        /// Fetches the four line end points, then creates the arc inside an undo transaction. pnts,
        /// when given, is used to find an arc to delete and, in DGS mode, the auto string layer.
        /// Returns false when a point is missing, the fillet cannot be computed or the layer lookup
        /// gives -1; the last two cancel the transaction.
        /// </summary>
        private bool StoreLine(DrawAreaControl drawArea, string func, NewEntityBase thisPoint, bool redraw, uint[] pnts = null)
        {
            bool Done = true;
            // Four slots, one per line end point, matching ValidClickPoints.
            MCfilept[] fpt = new MCfilept[4];

            for (int c = 0; c < ValidClickPoints; ++c)
            {
                fpt[c] = drawArea.mcd.GetFilePoint(clickPointNos[c]);
                if (fpt[c] == null)
                    Done = false;
            }

            // A missing point or null entry data skips the whole store, including the step reset
            // below.
            if (Done && thisPoint != null)
            {
                using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), func))
                {
                    double feast = 0, fnorth = 0, teast = 0, tnorth = 0, ctre = 0, ctrn = 0;
                    long autoLayer = 0;

                    // In DGS mode a layer ID is looked up from pnts. A value of -1 aborts the
                    // store, and 0 means no layer is deleted afterwards.
                    if (IsDGS) autoLayer = GetAutoStringLayerID(drawArea, pnts);
                    Done = CalcNewPoint(drawArea, fpt, ref feast, ref fnorth, ref teast, ref tnorth, ref ctre, ref ctrn, true, thisPoint);
                    if (Done && autoLayer != -1)
                    {
                        clickPoints[0] = new PointD();
                        clickPoints[1] = new PointD();
                        if (pnts != null) // remove the old arc line based on arc line points
                            drawArea.MCDMng.DeleteEntity(drawArea.LayerMng, drawArea.LayerMng.FindEntity(pnts[0], pnts[1], pnts[2], typeof(Draw2PointArc)));
                        // MeltaDex-only mode builds a string automatically from the first line
                        // point and, if that returns null, from the second. It then deletes the
                        // layer found earlier when its ID is non-zero.
                        if (drawArea.IsDGSMeltaDexOnly)
                        {
                            if (drawArea.LayerMng.CreateStringAutomatically(drawArea, fpt[0].GetPointD(), fpt[0].ptno, CopyClickPointNumbers()) == null)
                                drawArea.LayerMng.CreateStringAutomatically(drawArea, fpt[1].GetPointD(), fpt[1].ptno, CopyClickPointNumbers());
                            drawArea.SetSquareCodes();
                            if (autoLayer != 0)
                                drawArea.MCDMng.DeleteLayer(autoLayer, null);
                        }
                        UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                    }
                    else
                        UndoRedoManager.CancelAndUnlock(drawArea.DrawingUnLock());
                }
                // The tool returns to step 2 so the next pair of lines can be picked. In form mode
                // the form is also marked stored and focus moves to that field.
                if (IsDGS)
                    CurrentStep = 2;
                else if (ValidInputForm())
                {
                    InputSetStoreComplete(true);
                    InputSetFocusToControl(CurrentStep = 2);
                    ClearStatusMessage(drawArea);
                }
                if (Done)
                {
                    // Successful stores schedule a rebuild when redraw is requested or in DGS
                    // mode, and a redraw-all otherwise.
                    if (redraw || IsDGS)
                        drawArea.PostCommandRebuildDelay();
                    else
                        drawArea.PostCommandReDrawAllDelay();
                }
            }

            return Done;
        }

        /// <summary>
        /// Computes the fillet centre (ctre, ctrn) and the tangent points (feast, fnorth) and
        /// (teast, tnorth) from the four line points, the radius and clickPoints. With updateNow
        /// false only the coordinates are returned. With it true the points and arc are stored, the
        /// lines are optionally trimmed, and thisPoint must be non-null. A FilletBetweenTwoLines
        /// failure returns false and is reported only when storing.
        /// </summary>
        private bool CalcNewPoint(DrawAreaControl drawArea, MCfilept[] fpt, ref double feast, ref double fnorth, ref double teast, ref double tnorth, ref double ctre, ref double ctrn, bool updateNow, NewEntityBase thisPoint)
        {
            bool Done = false;

            // inPoints[0] and [1] are the first line, inPoints[2] and [3] the second.
            PointW[] inPoints = new PointW[4] { fpt[0].GetPointW(), fpt[1].GetPointW(), fpt[2].GetPointW(), fpt[3].GetPointW() };
            PointW result = new PointW();
            double startBearing = 0.0, endBearing = 0.0, betweenBearing = 0.0;
            if (GeometryTools.FilletBetweenTwoLines(radius, inPoints, clickPoints, result, ref startBearing, ref endBearing, ref betweenBearing))
            {
                ArrayList pntsToRemove = new System.Collections.ArrayList();

                Done = true;
                int c = 0;
                uint assignStorePointNo = 0;
                ctre = result.e; ctrn = result.n;
                if (updateNow)
                {
                    // The flag is raised only while the centre point is stored, then lowered so
                    // the tangent points are stored without it.
                    thisPoint.ArcCentrePointOrSkipHeight = true;
                    assignStorePointNo = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, result.e, result.n, thisPoint, c); // set center point
                    thisPoint.ArcCentrePointOrSkipHeight = false;
                }
                teast = ctre; tnorth = ctrn;
                feast = ctre; fnorth = ctrn;
                // Each tangent point lies one radius from the centre: the start along
                // startBearing, the end along endBearing.
                SurveyMaths.traverse(startBearing, radius, ref feast, ref fnorth);
                SurveyMaths.traverse(endBearing, radius, ref teast, ref tnorth);
                if (updateNow)
                {
                    bool create = true;
                    uint startpt = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, feast, fnorth, thisPoint, c);
                    uint endpt = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, teast, tnorth, thisPoint, c);
                    Draw2PointArc newObject = new Draw2PointArc(drawArea, feast, fnorth, teast, tnorth, ctre, ctrn);
                    // Arc point slots are 0 start, 1 centre, 2 end.
                    newObject.SetPointNo(0, startpt);
                    newObject.SetPointNo(1, assignStorePointNo);
                    newObject.SetPointNo(2, endpt);
                    newObject.AddObjectToDrawing(); // keep new arc even if we get an error

                    // Trim Newly created arc to lines 
                    if (Switches["20.Trim.To.Radius"])
                    {
                        // If both lines belong to the same internal layer, the arc can later be
                        // joined into that layer's string.
                        Layer ln1Lay = drawArea.LayerMng.GetInternalLayerByEntity(new uint[] { fpt[0].ptno, fpt[1].ptno }, typeof(DrawLine));
                        Layer ln2Lay = drawArea.LayerMng.GetInternalLayerByEntity(new uint[] { fpt[2].ptno, fpt[3].ptno }, typeof(DrawLine));
                        bool sameInternalLayers = (ln1Lay != null && ln2Lay != null && ln1Lay.ID == ln2Lay.ID && ln1Lay.LayerInternal);
                        long internalLayerID = sameInternalLayers ? ln1Lay.ID : 0;
                        // All four original end points are queued for CleanUpPoints after the
                        // trim.
                        pntsToRemove.Add(fpt[0].ptno);
                        pntsToRemove.Add(fpt[1].ptno);
                        pntsToRemove.Add(fpt[2].ptno);
                        pntsToRemove.Add(fpt[3].ptno);

                        PointW[] NewlinePointsBackward = new PointW[2] { new PointW(feast, fnorth), new PointW(teast, tnorth) };

                        double bearing = 0.0;
                        double dist = 0.0;
                        double height_change = 0.0;
                        double perp1 = SurveyMaths.perpoffs(feast, fnorth, fpt[0].east, fpt[0].north, fpt[1].east, fpt[1].north, ref bearing, ref dist, ref height_change);
                        double perp2 = SurveyMaths.perpoffs(feast, fnorth, fpt[2].east, fpt[2].north, fpt[3].east, fpt[3].north, ref bearing, ref dist, ref height_change);
                        int closestEntityStartPoint = (Math.Abs(perp1) < Math.Abs(perp2)) ? 0 : 1;
                        PointW arcToLineIntersection = new PointW();
                        // Intersection point of the two input lines, used to tell each line's near
                        // end from its far end.
                        SurveyMaths.linesIntersect(inPoints, arcToLineIntersection, true, true, true);

                        // update clickPoint ptno if needed
                        int intersectorIndex1Ln1 = 0;
                        int intersectorIndex1Ln2 = 2;

                        if (SurveyMaths.distance(inPoints[1], arcToLineIntersection) > SurveyMaths.distance(inPoints[0], arcToLineIntersection))
                        {
                            uint temp = clickPointNos[0]; clickPointNos[0] = clickPointNos[1]; clickPointNos[1] = temp;
                            intersectorIndex1Ln1 = 1;
                        }
                        if (SurveyMaths.distance(inPoints[3], arcToLineIntersection) > SurveyMaths.distance(inPoints[2], arcToLineIntersection))
                        {
                            intersectorIndex1Ln2 = 3;
                        }

                        // Trim data is the kept end point followed by this line's tangent point.
                        double[] newBackData = new double[] {  fpt[intersectorIndex1Ln1].east, fpt[intersectorIndex1Ln1].north,
                                                NewlinePointsBackward[closestEntityStartPoint].e,   // backward start
                                                NewlinePointsBackward[closestEntityStartPoint].n,
                                              };

                        TrimExtendLineArc(drawArea, null, newBackData, PointData.DefaultCode, false, false, thisPoint);


                        // The other tangent point belongs to the second line.
                        closestEntityStartPoint = (closestEntityStartPoint == 0) ? 1 : 0;
                        double[] newForData = new double[] {  fpt[intersectorIndex1Ln2].east, fpt[intersectorIndex1Ln2].north,
                                                NewlinePointsBackward[closestEntityStartPoint].e,
                                                NewlinePointsBackward[closestEntityStartPoint].n,
                                              };
                        // clickPointNos[0] and [1] are set to the second line's points, kept end
                        // first, before its trim. This matches the swap done for the first line
                        // and overwrites that line's numbers.
                        if (intersectorIndex1Ln2 == 2)
                        {
                            clickPointNos[0] = clickPointNos[2];
                            clickPointNos[1] = clickPointNos[3];
                        }
                        else
                        {
                            clickPointNos[0] = clickPointNos[3];
                            clickPointNos[1] = clickPointNos[2];
                        }
                        TrimExtendLineArc(drawArea, null, newForData, PointData.DefaultCode, false, false, thisPoint);


                        // With a shared internal layer and a stored point at the old corner, the
                        // corner vertex is removed and the arc is joined into the string instead
                        // of being stored on its own.
                        if (sameInternalLayers)
                        {
                            // join new line to start and end point of one other line (if possible)
                            Layer newlyjoind = drawArea.LayerMng.GetLayerByID(internalLayerID);
                            uint intersectPointNo = drawArea.MCDMng.FindMCPoint(arcToLineIntersection.e, arcToLineIntersection.n);
                            if (intersectPointNo != 0 && newlyjoind != null)
                            {
                                ln1Lay.RemoveVertex(intersectPointNo);  // remove point where they met
                                ln1Lay.JoinString(newObject);
                                newObject.Deleted = true;
                                create = false;
                            }
                        }
                    }
                    // The arc is already in the drawing; here it is also added to the MC layer
                    // unless it was joined above.
                    if (create)
                        newObject.AddObjectToMCLayer(); // store new arc
                    drawArea.LayerMng.CleanUpPoints(drawArea.MCDMng, pntsToRemove);
                }
            }
            else if (updateNow)
                DisplayMessage(drawArea, "mc.Error.ParallelBearings");

            return Done;
        }
        /// <summary>
        /// Removes the preview entity and all guide entities.
        /// </summary>
        public override void TrackerReset(DrawAreaControl drawArea)
        {
            DestroyCurrentEntity();
            drawArea.GuideMng.ClearGuideEntities();
        }

        public override void TrackerUpdate(DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno, bool select)
        {
            // Previews only for handle 3 and a non-zero radius.
            if (!SurveyMaths.iszero(radius))
                if (handle == 3
                 )
                {
                    double feast = 0, fnorth = 0, teast = 0, tnorth = 0, ctre = 0, ctrn = 0;
                    bool Done = true;
                    MCfilept[] fpt = new MCfilept[4];

                    TrackerReset(drawArea);

                    // Any missing line point suppresses the preview.
                    for (int c = 0; c < ValidClickPoints; ++c)
                    {
                        fpt[c] = drawArea.mcd.GetFilePoint(clickPointNos[c]);
                        if (fpt[c] == null)
                            Done = false;
                    }

                    if (Done)
                    {
                        // With updateNow false and null entry data, nothing is stored and no error
                        // message is shown.
                        Done = CalcNewPoint(drawArea, fpt, ref feast, ref fnorth, ref teast, ref tnorth, ref ctre, ref ctrn, false, null);
                        if (Done)
                        {
                            // Handles 1, 3 and 2 receive the start, centre and end points.
                            TrackerDraw2PointArc(drawArea, 1, new PointD(feast, fnorth), 0);
                            TrackerDraw2PointArc(drawArea, 3, new PointD(ctre, ctrn), 0);
                            TrackerDraw2PointArc(drawArea, 2, new PointD(teast, tnorth), 0);
                        }
                    }
                }
        }

        #region One touch functionality

        /// <summary>
        /// Turns a found pair (0) into step 5 and any failure into step 2.
        /// </summary>
        private int FindOneTouchArc(DrawAreaControl drawArea, uint[] selectedPointNo)
        {
            return (FindOneTouchEntities(drawArea, null, selectedPointNo) != 0) ? 2 : 5;
        }

        /// <summary>
        /// Finds two lines from picked point numbers and copies their end points into clickPointNos
        /// and, when dataout is given, into fields 1 to 4. With more than two numbers, the first
        /// line through each of the first two points is taken, and both must be tangent to the arc
        /// through the first three points. With one or two numbers, the lines through the first
        /// point are used, or those through the second when fewer than two are found. Returns 0 and
        /// sets CurrentStep to 5 on success, otherwise -1.
        /// </summary>
        private int FindOneTouchEntities(DrawAreaControl drawArea, string[] dataout, uint[] selectedPointNo)
        {
            ArrayList selectedEntities = null;
            if (selectedPointNo != null)
            {
                if (selectedPointNo.Length > 2)
                {
                    ArrayList ents1 = drawArea.LayerMng.FindAllEntities(selectedPointNo[0], typeof(DrawLine));
                    ArrayList ents2 = drawArea.LayerMng.FindAllEntities(selectedPointNo[1], typeof(DrawLine));
                    if (ents1 != null && ents1.Count > 0 && ents2 != null && ents2.Count > 0)
                    {
                        selectedEntities = new ArrayList(2); selectedEntities.Add(ents1[0]); selectedEntities.Add(ents2[0]);
                        MCfilept[] fpt = new MCfilept[selectedPointNo.Length];
                        bool Done = true;
                        // Every point must exist, otherwise the search fails.
                        for (int c = 0; (c < selectedPointNo.Length); ++c)
                        {
                            fpt[c] = drawArea.mcd.GetFilePoint(selectedPointNo[c]);
                            if (fpt[c] == null)
                                Done = false;
                        }
                        if (!Done)
                            return -1;

                        ArcD selectingArc = new ArcD(fpt[0].GetPointD(), fpt[1].GetPointD(), fpt[2].GetPointD());
                        if (!GeometryTools.IsLineLineArcIntersectionBothTangents(selectedEntities, selectingArc))
                            return -1;
                    }
                }
                else
                {
                    if (selectedPointNo.Length >= 1)
                        selectedEntities = drawArea.LayerMng.FindAllEntities(selectedPointNo[0], typeof(DrawLine));
                    if (selectedPointNo.Length == 2)
                    {
                        if (selectedEntities == null || selectedEntities.Count < 2)
                        {
                            selectedEntities = drawArea.LayerMng.FindAllEntities(selectedPointNo[1], typeof(DrawLine));
                        }
                    }
                }
            }

            // Only the first two lines found are used; point 0 and point 1 of each line become one
            // pair.
            if (selectedEntities != null && selectedEntities.Count > 1)
            {
                Entity firstLine = (Entity)selectedEntities[0];
                Entity secondLine = (Entity)selectedEntities[1];
                if (dataout != null)
                    dataout[1] = this.App.PgmSet.IntegerText(firstLine.GetPointNo(0));
                clickPointNos[0] = firstLine.GetPointNo(0);
                if (dataout != null)
                    dataout[2] = this.App.PgmSet.IntegerText(firstLine.GetPointNo(1));
                clickPointNos[1] = firstLine.GetPointNo(1);
                if (dataout != null)
                    dataout[3] = this.App.PgmSet.IntegerText(secondLine.GetPointNo(0));
                clickPointNos[2] = secondLine.GetPointNo(0);
                if (dataout != null)
                    dataout[4] = this.App.PgmSet.IntegerText(secondLine.GetPointNo(1));
                clickPointNos[3] = secondLine.GetPointNo(1);
                CurrentStep = 5;
                return 0;
            }
            return -1;
        }


        #endregion 

        /// <summary>
        /// Handles a click for the current step. Step 1 snaps to a line and writes the radius from
        /// CheckDirection into field 0. Steps 2 to 5 snap to a point, or at steps 2 and 4 to a
        /// line, and fill the point fields; at step 2 the one-touch switch can fill all four at
        /// once. DGS mode stores once step 5 is reached, and form mode pushes the fields and either
        /// auto-stores or advances.
        /// </summary>
        public override void OnMouseUp(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
            //Mouse e location should be world coord
            PointD clickedPoint = drawArea.BackTrackOnMouseUpD(e.Location, true);
            PointI screenPoint = new PointI(e.Location);
            uint snappt = 0;
            string[] clickData = new string[10];
            double zeroOffset = 0.0;
            uint[] selectedPointNos = null;


            TrackerReset(drawArea);
            SetCurrentEditControl(-1, true);

            if (CurrentStep == 1)
            {
                Entity selectedLine = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
                if (selectedLine != null)
                {
                    selectedPointNos = selectedLine.GetAllPointNos();
                    CheckDirection(drawArea, clickedPoint, ref selectedPointNos, ref zeroOffset, ref radius);
                    clickData[CurrentStep - 1] = App.PgmSet.DistanceTextLong(radius);
                    InputDataKey = 0;
                }
                else
                    InputDataKey = DisplayMessage(drawArea, "mc.Error.LineNotFound01");
            }
            else if (CurrentStep >= 2 && (CurrentStep <= 5))
            {
                snappt = SnapGuidePoint(drawArea, screenPoint, ref clickedPoint, false, true);
                if (!BreakCurrentAction)
                {
                    if (snappt != 0)
                    {
                        // find arc extremities
                        if (Switches["25.One.Touch.Select"] && CurrentStep == 2)
                            InputDataKey = FindOneTouchEntities(drawArea, clickData, new uint[] { snappt });

                        // A negative key means one-touch did not fill the fields, so only the
                        // snapped point is recorded. Example: step 3 writes field 2 and
                        // clickPointNos[1].
                        if (InputDataKey < 0)
                        {
                            clickData[CurrentStep - 1] = App.PgmSet.IntegerText(snappt);
                            clickPointNos[CurrentStep - 2] = snappt;
                            InputDataKey = 0;
                        }
                    }
                    else if (CurrentStep == 2 || CurrentStep == 4)
                    {
                        // With no point snapped, a picked line supplies both of its end points.
                        Entity obj = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));

                        // One-touch from a line: CheckDirection orders the line's points by the
                        // click, then lines through them are searched. On success snappt is set so
                        // no error is shown.
                        if (obj != null && CurrentStep == 2 && Switches["25.One.Touch.Select"])
                        {
                            selectedPointNos = obj.GetAllPointNos();
                            CheckDirection(drawArea, clickedPoint, ref selectedPointNos);
                            InputDataKey = FindOneTouchEntities(drawArea, clickData, selectedPointNos);
                            if (InputDataKey == 0)
                                snappt = clickPointNos[0];
                        }

                        // Otherwise the line fills a whole pair: clickPointNos 0 and 1 at step 2,
                        // or 2 and 3 at step 4, with the click kept in clickPoints for the fillet.
                        // Both fields are written, and NextStep here plus the one below skips the
                        // second end point's step.
                        if (obj != null && InputDataKey == -1)
                        {
                            int p1 = 0, p2 = 1;
                            if (CurrentStep == 2)
                                clickPoints[0].Copy(clickedPoint);
                            else if (CurrentStep == 4)
                            {
                                clickPoints[1].Copy(clickedPoint);
                                p1 = 2;
                                p2 = 3;
                            }

                            clickPointNos[p1] = obj.GetPointNo(0);
                            clickPointNos[p2] = obj.GetPointNo(1);
                            snappt = clickPointNos[p1];

                            CheckDirection(drawArea, clickedPoint, ref clickPointNos[p1], ref clickPointNos[p2]);
                            clickData[CurrentStep - 1] = App.PgmSet.IntegerText(clickPointNos[p1]);
                            clickData[CurrentStep] = App.PgmSet.IntegerText(clickPointNos[p2]);
                            InputDataKey = 0;
                            NextStep();
                        }
                    }
                    // No snapped point and no usable line reports a missing point.
                    if (snappt == 0)
                        InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");
                }
            }
            if (IsDGS)
            {
                // DGS stores as soon as all four points are in, passing clickPointNos so StoreLine
                // can look up an arc and layer from them.
                if (CurrentStep == 5)
                    StoreLine(drawArea, "NewArc", PointData, true, clickPointNos);
            }
            else
            if (ValidInputForm() && !BreakCurrentAction)
            {
                // Form mode accepts the click only when no error key was set. A successful auto
                // store takes the place of advancing.
                if (InputDataKey > -1)
                {
                    InputSetData(clickData);
                    if (!ToolAutoStore(drawArea))
                        NextStep();
                }
                InputSetFocusToControl(false);
            }
            base.OnMouseUp(drawArea, e);
        }

        /// <summary>
        /// Reads the active step from the form and sets snapping for it: step 1 snaps to lines,
        /// steps 2 and 4 to points or lines, and steps 3 and 5 to points. Grid snapping is always
        /// off. The preview is redrawn whenever no live preview entity exists.
        /// </summary>
        public override void OnMouseMove(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
            bool mouseLeftPressed = e.Button == Base.Drawing.MouseButtons.Left;

            //Mouse e location should be world coord
            PointD clickedPoint = drawArea.BackTrackMouseD(e.Location, true, !mouseLeftPressed);
            PointI screenPoint = drawArea.BackTrackMouse(e.Location, true, !mouseLeftPressed);

            CurrentStep = CurrentEditControl();
            if (CurrentStep == 1)
            {
                SnapGrid = SnapTypeAllowed.NoSnap;
                SnapPoint = (SnapTypeAllowed.LineSnap);
            }
            else if (CurrentStep == 2)
            {
                SnapGrid = SnapTypeAllowed.NoSnap;
                SnapPoint = (SnapTypeAllowed.PointAndLineSnap);
            }
            else if (CurrentStep == 3)
            {
                SnapGrid = SnapTypeAllowed.NoSnap;
                SnapPoint = (SnapTypeAllowed.PointSnap);
            }
            else if (CurrentStep == 4)
            {
                SnapGrid = SnapTypeAllowed.NoSnap;
                SnapPoint = (SnapTypeAllowed.PointAndLineSnap);
            }
            else if (CurrentStep == 5)
            {
                SnapGrid = SnapTypeAllowed.NoSnap;
                SnapPoint = (SnapTypeAllowed.PointSnap);
            }

            if (CurrentEntity == null || CurrentEntity.Deleted)
                TrackerUpdate(drawArea, 3, new PointD(), clickPointNos[0], false);

            SnapGuidePoint(drawArea, screenPoint, ref clickedPoint);
            base.OnMouseMove(drawArea, e);
        }
    }
}
