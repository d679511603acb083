/*
 * Trims or extends a picked line or arc, either to a boundary given as a point, a line or an arc,
 * or to a typed length; in its one-step split mode it breaks selected lines and arcs where they
 * cross. Mouse clicks in OnMouseUp and form fields read by GetInputData fill the shared
 * point-number arrays, the mode flag and the length field. ProcessNewInputData then works out the
 * new end point. It either draws a guide through TrackerUpdate or, when storing, hands that end to
 * TrimExtendLineArc inside an undo step. NewEntity runs GetInputData before the storing pass, so
 * the stored result uses the current field values.
 */
using System;
using System.Collections.Generic;
using Base;
using File_MCD;
using JaltaRa;
using CaldeLin = ControlBase.CaldeLin;
using Drawing = Base.Drawing;

namespace DrawTools
{
    /// <summary>
    /// Steps is 8 for trim/extend, 2 for the string command and 1 for split. With one step no form
    /// is used, and ToolStart runs the split on the current selection at once.
    /// </summary>
    internal class ToolTrimExtend : ToolObject
    {
        /// <summary>
        /// True when the new end is found from a boundary (form controls 4 to 6). False when the
        /// new end is set by the distance held in length. GetInputData reads it from the form's
        /// flag field on each pass.
        /// </summary>
        private bool intersectionFlag = true;
        /// <summary>
        /// While true, failed-intersection messages are held back during previews;
        /// ProcessNewInputData shows them only when storing or when this is false. Picking a
        /// boundary arc at step 4 clears it, and every mouse-up and every ProcessNewInputData call
        /// sets it back.
        /// </summary>
        private bool holdError = true;
        /// <summary>
        /// When true, ProcessNewInputData searches for an arc between the two picked ends to fill
        /// the centre slot clickPointNos[2]. Picking a whole line or arc clears it, because the
        /// centre is then already known. GetInputData sets it again when the picked ends change or
        /// all three slots are zero.
        /// </summary>
        private bool findArc = true;

        /// <summary>
        /// Boundary point numbers: [0] a single point or the first end, [1] the second end, [2] an
        /// arc centre. ProcessNewInputData treats an unfound point at [1] as a point boundary and
        /// an unfound point at [2] as a line boundary.
        /// </summary>
        private uint[] clickPointNosI = new uint[4];
        /// <summary>
        /// Reset to new PointI values after each successful store in NewEntity.
        /// </summary>
        private PointI[] clickPoints = new PointI[2];
        /// <summary>
        /// Guide line or arc made by TrackerUpdate for the preview; TrackerReset disposes it before
        /// the next one is made.
        /// </summary>
        private Entity CurrentLineEntity;
        private const int left = 0;
        private const int right = 1;
        private bool fromEntityArc;
        /// <summary>
        /// Distance typed for length mode, read only on GetInputData's second pass. Several methods
        /// have a local also called length, so there this field is reached as this.length.
        /// </summary>
        private double length;
        /// <summary>
        /// Copy of the click location taken at step 1.
        /// </summary>
        private PointD entitySelectionPoint = new PointD();
        /// <summary>
        /// Set from CheckDirection when a whole arc is picked at step 1. When true, the arc's ends
        /// are swapped in arc-length sums, the angle step in length mode is added instead of
        /// subtracted, and the guide arc runs from the new end to the first point.
        /// </summary>
        private bool arcSelectedClockwise;
        /// <summary>
        /// Set when a boundary arc is picked at step 4. It is true when CheckDirection leaves
        /// something other than the arc's end point in clickPointNosI[1].
        /// </summary>
        private bool arcSelectedClockwiseI;

        /// <summary>
        /// Ex holds the command text that Initial uses to choose the mode; type is passed to the
        /// form factory in ToolStart.
        /// </summary>
        public ToolTrimExtend(App.AppManager Appin, string data, int type) : base(Appin)
        {
            Ex = data;
            ToolType = type;
        }

        public override void Initial()
        {
            // Eight steps match the trim/extend form: two ends, the boundary flag, three boundary
            // points, a second flag and the length. The split and string commands override this
            // count.
            Steps = 8;
            if (Ex == "05.Change.Geometry.Split")
            {
                AddFirstMenuName("Split.Geometry");
                Steps = 1;
            }
            else if (Ex == "10.Change.Geometry.String")
            {
                // Two steps are still more than one, so the string command takes the form path in
                // ToolStart.
                AddFirstMenuName("String.Geometry");
                Steps = 2;
            }
            else
            {
                // Any command text other than "Line" gets the arc menu name; both use the
                // eight-step form.
                if (Ex == "Line")
                {
                    AddFirstMenuName("Draw.TrimExtend");
                }
                else
                {
                    AddFirstMenuName("Arc.TrimExtend");
                }
            }
            UseExtendedDataEntry = true;
            AllowObjectSelectionMenu = true;
            base.Initial();
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);

            // Clears the code a stored point would take; TrimExtendLineArc later sets it from the
            // second end point of the trimmed entity.
            PointData.DefaultCode = "";
            if (Steps > 1)
            {
                // The form is made only once and reused when the tool starts again.
                if (!ValidInputForm())
                {
                    InputForm = drawArea.FormFactory.CreateForm(ToolType);
                }

                InputShow();

                // Switches are added only when none exist, so a restart does not add them twice;
                // OnMouseUp reads the Auto Store switch from step 4 on.
                if (Switches.Count == 0)
                {
                    AddFormSwitch(drawArea, "07.Auto.Store");
                    AddFormSwitch(drawArea, "50.Enter.Point.Attributes");
                }

                base.ToolSetFocus(drawArea);
            }
            else
            {
                // In split mode with nothing selected the tool just stays started; with a
                // selection the split runs at once and the tool is cancelled afterwards.
                if (drawArea.TheLayers.GetSelectionCount() != 0)
                {
                    StorePreload(drawArea, 90.0);
                }
            }
        }

        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            bool retValue = false;

            // currentField walks the data array. Index 0 is a marker such as "InputChanged", 1 and
            // 2 are the entity's ends, 3 is the boundary flag, 4 to 6 are the boundary points, 7
            // is the second flag and 8 is the length.
            int currentField = 1;

            bool arc = false;
            // Ends before parsing, compared afterwards to decide whether the arc centre must be
            // looked up again.
            uint previousFirst = clickPointNos[0];
            uint previousSecond = clickPointNos[1];

            // There are two passes. The first reads only the two flags and enables or disables
            // their controls, so control state follows the flags even when a point fails
            // validation. The second validates the points and reads the length.
            for (int k = 0; k < 2; k++)
            {
                currentField = 1;
                try
                {
                    if (k == 1)
                    {
                        PointValidation(drawArea, 0, data[currentField++]);
                        PointValidation(drawArea, 1, data[currentField++]);
                    }
                    else
                    {
                        // The first pass skips the two end fields.
                        currentField += 2;
                    }

                    // The flag enables or disables the three boundary point controls that follow
                    // it.
                    intersectionFlag = CommonSettings.CurrentSettings.BooleanValue(data[currentField++]);

                    InputForm.EnableControl(currentField, 0, intersectionFlag);
                    InputForm.EnableControl(currentField + 1, 0, intersectionFlag);
                    InputForm.EnableControl(currentField + 2, 0, intersectionFlag);

                    if (intersectionFlag && k == 1)
                    {
                        clickPointNosI[0] = PointValidation(drawArea, 0, data[currentField++], clickPointNosI);
                        clickPointNosI[1] = PointValidation(drawArea, 1, data[currentField++], clickPointNosI);
                        clickPointNosI[2] = PointValidation(drawArea, 2, data[currentField++], clickPointNosI);
                    }
                    else
                    {
                        currentField += 3;
                    }

                    // The second flag only enables or disables control 8, the length field.
                    arc = CommonSettings.CurrentSettings.BooleanValue(data[currentField++]);

                    InputForm.EnableControl(currentField, 0, arc);
                    if (k == 1)
                    {
                        length = App.PgmSet.DistanceValue(data[currentField++]);
                    }
                    else
                    {
                        currentField++;
                    }

                    // 99 marks a pass that read every field; finally checks for it, so a pass that
                    // threw is never scored.
                    currentField = 99;
                }
                catch (Exception ex)
                {
                    // currentField was already advanced past the field being read, so currentField
                    // - 1 points the error at that field.
                    ToolError(currentField - 1, ex.Message);
                }
                finally
                {
                    // The scoring below runs only after a clean second pass.
                    if (k == 1 && (currentField >= 99))
                    {
                        // If either end changed, the centre lookup must run again; it also reruns
                        // when all three slots are zero.
                        if ((previousFirst != clickPointNos[0]) || (previousSecond != clickPointNos[1]))
                        {
                            findArc = true;
                        }
                        else
                        {
                            if ((clickPointNos[0] == 0) && (clickPointNos[1] == 0) && (clickPointNos[2] == 0))
                            {
                                findArc = true;
                            }
                        }

                        // Ready to store only when both ends are set and either the first boundary
                        // point is set (boundary mode) or the length is non-zero (length mode).
                        // For example, length mode with length 0 returns false.
                        retValue = true;
                        for (int p = 0; p < 2; p++)
                        {
                            if ((clickPointNos[p] == 0))
                            {
                                retValue = false;
                            }
                        }
                        if (intersectionFlag)
                        {
                            if ((clickPointNosI[0] == 0))
                            {
                                retValue = false;
                            }
                        }
                        else
                        {
                            if (SurveyMaths.iszero(length))
                            {
                                retValue = false;
                            }
                        }
                    }
                }
            }

            // For a live edit, focus leaves the two flag controls (3 and 7) for the control after
            // each, and a preview runs whose result replaces the validation result.
            if ((data[0] == "InputChanged"))
            {
                if (CurrentEditControl() == 3)
                {
                    InputSetFocusToControl(4);
                }
                else if (CurrentEditControl() == 7)
                {
                    InputSetFocusToControl(8);
                }

                // The preview does not store, so newdata and nextstep are discarded.
                string[] newdata = new string[10];
                int nextstep = 0;
                retValue = ProcessNewInputData(drawArea, data, ref newdata, ref nextstep, false);
                drawArea.ViewRefresh();
            }

            return retValue;
        }

        private void StorePreload(DrawAreaControl drawArea, double rot)
        {
            if (IsDGS || !App.IsDGSValronia)
            {
                //	Find Vertices for slected lines and arcs
                drawArea.LayerMng.TheLayers.SelectRelatedPoints(drawArea.LayerMng);
            }
            // Sixteen empty fields are passed as entry data to the split methods, since split mode
            // has no form.
            string[] data = new string[] { "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

            System.Collections.ArrayList selectedEntityList = drawArea.LayerMng.GetAllSelectedLineArcEntities();
            // IDs of entities already used as the split entity, so no entity is split from twice
            // across rounds.
            var handledEntityList = new SortedList<long, bool>();
            bool operationsComplete;
            bool found = true;
            // Each round re-reads the selection, because a split deletes two entities and makes
            // new ones. The loop stops after a round in which no unhandled line or arc was tried
            // against another line or arc.
            do
            {
                operationsComplete = false;
                selectedEntityList = drawArea.LayerMng.GetAllSelectedLineArcEntities();
                if (selectedEntityList != null)
                {
                    // Every entity in the list is used in turn as the split entity.
                    for (int e1 = 0; e1 < selectedEntityList.Count; e1++)
                    {
                        Entity splitEntity = (Entity)selectedEntityList[e1];
                        int e2 = 0;
                        found = false;
                        // An entity already handled is skipped; the first time it is seen, it is
                        // marked before any split is tried.
                        if (!handledEntityList.ContainsKey(splitEntity.ID))
                        {
                            handledEntityList.Add(splitEntity.ID, true);
                            while ((e2 < selectedEntityList.Count) && !found)
                            {
                                var crossingEntity = (Entity)selectedEntityList[e2];
                                // A split earlier in this scan can dispose the split entity, so
                                // the scan stops once it is no longer valid.
                                if (!splitEntity.IsValid())
                                {
                                    break;
                                }
                                // An entity is never tested against itself, and crossing entities
                                // that are no longer valid are skipped.
                                if (crossingEntity.IsValid() && (splitEntity.ID != crossingEntity.ID))
                                {
                                    if ((splitEntity is DrawLine || splitEntity is Draw2PointArc) &&
                                        (crossingEntity is DrawLine || crossingEntity is Draw2PointArc))
                                    {
                                        // Set for any line/arc pair tried, whether or not a split
                                        // was made, so another round follows.
                                        operationsComplete = true;
                                        if ((splitEntity is DrawLine))
                                        {
                                            // A line is split against a line or an arc; an arc
                                            // only against a line, and a pair of arcs is left as
                                            // it is.
                                            CreateNewLineEntity(drawArea, splitEntity, crossingEntity, data);
                                        }
                                        else if ((splitEntity is Draw2PointArc) && (crossingEntity is DrawLine))
                                        {
                                            CreateNewArcEntity(drawArea, splitEntity, crossingEntity, data);
                                        }
                                    }
                                }
                                e2++;
                            }
                        }
                    }
                }
            }
            while (operationsComplete == true);

            // Clears the selection under the drawing lock, then ends the tool and schedules a
            // rebuild.
            drawArea.DrawingLock();
            drawArea.LayerMng.UnSelectAll(true);
            drawArea.DrawingUnLock();
            drawArea.ToolCancel();
            drawArea.ResetAfterConsoleSelection();
            drawArea.PostCommandRebuildDelay();
            return;
        }

        /// <summary>
        /// Splits a line, and the line or arc that crosses it, at their crossing. Returns false
        /// when there is no crossing or the crossing falls on an existing end point.
        /// </summary>
        private bool CreateNewLineEntity(DrawAreaControl drawArea, Entity splitEnt, Entity crossEnt, string[] data)
        {
            // Both old entities go in this list and are removed together near the end of the undo
            // step.
            var EntitiesToDeleteList = new SortedList<long, Entity>();

            // Point numbers in entity order. For an arc, index 1 is the centre and 0 and 2 are the
            // ends, as the ArcD and Draw2PointArc calls below use them.
            uint[] clckPtNos = splitEnt.GetAllPointNos();
            uint[] clckPtNosC = crossEnt.GetAllPointNos();

            MCfilept[] mcdPts = new MCfilept[clckPtNos.Length];
            MCfilept[] mcdCPts = new MCfilept[clckPtNosC.Length];

            PointD[] coords = new PointD[clckPtNos.Length];
            PointD[] ccoords = new PointD[clckPtNosC.Length];
            double crossRadius = 0.0;
            bool isArcCross = false;
            double angle = 0;
            double length = 0;
            NewEntityBase thisPoint = null;

            bool retValue = false;
            fromEntityArc = false;

            bool found = GeometryTools.GetFilePoints(drawArea.MCDMng, mcdPts, clckPtNos);
            if (found)
            {
                GeometryTools.GetPointVectors(mcdPts, coords);
            }

            bool foundC = GeometryTools.GetFilePoints(drawArea.MCDMng, mcdCPts, clckPtNosC);
            if (foundC)
            {
                GeometryTools.GetPointVectors(mcdCPts, ccoords);

                // The crossing entity is an arc when it has a third point; its radius is the
                // distance from the centre to the start.
                isArcCross = (mcdCPts.Length > 2) && (mcdCPts[2] != null);
                if (isArcCross)
                {
                    crossRadius = SurveyMaths.distance(ccoords[1], ccoords[0]);
                }
            }

            // If either entity's points are missing from the file, the split ends with no change.
            if (!found || !foundC)
            {
                return false;
            }

            // thisPoint supplies LastLayer for the new line pieces and takes the height
            // calculation for the crossing.
            thisPoint = GetPointEntryData(drawArea, data);

            if (isArcCross)
            {
                PointD point = new PointD();
                // The nearest circle intersection is tried first; if it is not on the arc's span
                // and the line, the other root is tried.
                if (SurveyMaths.line_arc_intersection_nearest_point(coords[0], coords[1], ccoords[1], crossRadius, point, true))
                {
                    // Start, end and centre give the arc's span for the on-arc test.
                    ArcD ArcCheck = new ArcD(ccoords[0], ccoords[2], ccoords[1]);
                    if (!ArcCheck.IsPointOnArc(point) || !SurveyMaths.is_point_on_line(point, coords[0], coords[1]))
                    {
                        SurveyMaths.line_arc_intersection_nearest_point(coords[0], coords[1], ccoords[1], crossRadius, point, false);
                    }

                    // The split goes ahead only when the chosen root lies on both the arc and the
                    // line segment.
                    if (ArcCheck.IsPointOnArc(point) && SurveyMaths.is_point_on_line(point, coords[0], coords[1]))
                    {
                        double E = point.X;
                        double N = point.Y;
                        // A crossing at an end of the line or of the arc would make a zero-length
                        // piece, so nothing is split.
                        if (mcdPts[0].IsSamePoint(E, N) || mcdPts[1].IsSamePoint(E, N)
                            || mcdCPts[0].IsSamePoint(E, N) || mcdCPts[2].IsSamePoint(E, N))
                        {
                            return false;
                        }
                        // The line is trimmed to the part from its first end to the crossing.
                        double[] newCoords = new double[] { mcdPts[0].east, mcdPts[0].north, E, N };
                        // Distance along the line from its first end to the crossing, used for the
                        // height; ends (0,0) and (10,0) crossed at (4,0) give 4.
                        SurveyMaths.polar(newCoords[2] - newCoords[0], newCoords[3] - newCoords[1], ref angle, ref length);
                        thisPoint.CalculateHeight(drawArea, mcdPts[0], mcdPts[1], length);
                        // TrimExtendLineArc works on these ends. Every new piece below is joined
                        // at clickPointNos[1] as it stands after that call.
                        clickPointNos[0] = mcdPts[0].ptno;
                        clickPointNos[1] = mcdPts[1].ptno;
                        using (CaldeLin.UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Trim/Extend"))
                        {
                            TrimExtendLineArc(drawArea, data, newCoords, mcdPts[1].code, false, false, thisPoint);
                            Entity newLineEntity = new DrawLine(drawArea, mcdPts[1].east, mcdPts[1].north, E, N);
                            CreateNewUniqueLine(newLineEntity, mcdPts[1].ptno, clickPointNos[1], thisPoint.LastLayer);
                            // The arc is split at the crossing too, as its own turn no longer
                            // finds the line.
                            newLineEntity = new Draw2PointArc(drawArea, mcdCPts[0].east, mcdCPts[0].north, E, N, mcdCPts[1].east, mcdCPts[1].north);
                            CreateNewUniqueLine(newLineEntity, mcdCPts[0].ptno, clickPointNos[1], mcdCPts[1].ptno, crossEnt.LayerID, Tool.CCW);
                            newLineEntity = new Draw2PointArc(drawArea, E, N, mcdCPts[2].east, mcdCPts[2].north, mcdCPts[1].east, mcdCPts[1].north);
                            CreateNewUniqueLine(newLineEntity, clickPointNos[1], mcdCPts[2].ptno, mcdCPts[1].ptno, crossEnt.LayerID, Tool.CCW);

                            // Old entities are disposed when Final allows it, then removed by
                            // type, one call for lines and one for arcs.
                            EntitiesToDeleteList.Add(splitEnt.ID, splitEnt);
                            if (splitEnt.Final())
                            {
                                splitEnt.Dispose();
                            }
                            EntitiesToDeleteList.Add(crossEnt.ID, crossEnt);
                            if (crossEnt.Final())
                            {
                                crossEnt.Dispose();
                            }
                            drawArea.MCDMng.DeleteEntities(drawArea.LayerMng, EntitiesToDeleteList, false, typeof(DrawLine));
                            drawArea.MCDMng.DeleteEntities(drawArea.LayerMng, EntitiesToDeleteList, false, typeof(Draw2PointArc));

                            // Committing closes the undo step, so the whole split undoes as one
                            // action.
                            CaldeLin.UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                        }
                    }
                }
            }
            else
            {
                double resultEast = 0.0;
                double resultNorth = 0.0;
                bool intersects = false;
                // Crossing of the two lines; with no crossing there is nothing to split.
                if (SurveyMaths.linesIntersect(mcdPts[0].east, mcdPts[0].north, mcdPts[1].east, mcdPts[1].north,
                            mcdCPts[0].east, mcdCPts[0].north, mcdCPts[1].east, mcdCPts[1].north,
                            ref resultEast, ref resultNorth, true, false, false))
                {
                    // An existing file point within 0.005 of the crossing, or an end of either
                    // line there, stops the split, so no duplicate point or zero-length piece is
                    // made.
                    uint point = drawArea.MCDMng.FindMCPoint(new PointDuplicates(0.005), resultEast, resultNorth);
                    if (point != 0 ||
                        mcdPts[0].IsSamePoint(resultEast, resultNorth) ||
                        mcdPts[1].IsSamePoint(resultEast, resultNorth) ||
                        mcdCPts[0].IsSamePoint(resultEast, resultNorth) ||
                        mcdCPts[1].IsSamePoint(resultEast, resultNorth))
                    { return false; }
                    intersects = true;
                }
                else
                { return false; }

                if (intersects)
                {
                    drawArea.MCDMng.FindMCPoint(new PointDuplicates(0.005), resultEast, resultNorth);
                    // Crossing coordinates outside the valid range are not stored.
                    if (Utility.InRange(resultEast) && Utility.InRange(resultNorth))
                    {
                        double[] newCoords = new double[] { mcdPts[0].east, mcdPts[0].north, resultEast, resultNorth };
                        SurveyMaths.polar(newCoords[2] - newCoords[0], newCoords[3] - newCoords[1], ref angle, ref length);
                        thisPoint.CalculateHeight(drawArea, mcdPts[0], mcdPts[1], length);

                        clickPointNos[0] = mcdPts[0].ptno;
                        clickPointNos[1] = mcdPts[1].ptno;
                        using (CaldeLin.UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Trim/Extend"))
                        {
                            // The trimmed line keeps its first end to the crossing, and three new
                            // lines run from the other three ends to it, giving four lines that
                            // meet at one point.
                            TrimExtendLineArc(drawArea, data, newCoords, mcdPts[1].code, false, false, thisPoint);
                            Entity newLineEntity = new DrawLine(drawArea, mcdPts[1].east, mcdPts[1].north, resultEast, resultNorth);
                            CreateNewUniqueLine(newLineEntity, mcdPts[1].ptno, clickPointNos[1], thisPoint.LastLayer);
                            newLineEntity = new DrawLine(drawArea, mcdCPts[0].east, mcdCPts[0].north, resultEast, resultNorth);
                            CreateNewUniqueLine(newLineEntity, mcdCPts[0].ptno, clickPointNos[1], thisPoint.LastLayer);
                            newLineEntity = new DrawLine(drawArea, mcdCPts[1].east, mcdCPts[1].north, resultEast, resultNorth);
                            CreateNewUniqueLine(newLineEntity, mcdCPts[1].ptno, clickPointNos[1], thisPoint.LastLayer);

                            EntitiesToDeleteList.Add(crossEnt.ID, crossEnt);
                            if (crossEnt.Final())
                            {
                                crossEnt.Dispose();
                            }
                            EntitiesToDeleteList.Add(splitEnt.ID, splitEnt);
                            if (splitEnt.Final())
                            {
                                splitEnt.Dispose();
                            }
                            drawArea.MCDMng.DeleteEntities(drawArea.LayerMng, EntitiesToDeleteList, false, typeof(DrawLine));

                            CaldeLin.UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                        }
                    }

                    retValue = true;
                }
            }

            return retValue;
        }

        /// <summary>
        /// Splits an arc, and the line that crosses it, at their crossing. Returns false when the
        /// split entity is not an arc, there is no crossing, or the crossing falls on an end
        /// point.
        /// </summary>
        private bool CreateNewArcEntity(DrawAreaControl drawArea, Entity splitEnt, Entity crossEnt, string[] data)
        {
            var EntitiesToDeleteList = new SortedList<long, Entity>();

            uint[] clckPtNos = splitEnt.GetAllPointNos();
            uint[] clckPtNosC = crossEnt.GetAllPointNos();

            MCfilept[] mcdPts = new MCfilept[clckPtNos.Length];
            MCfilept[] mcdCPts = new MCfilept[clckPtNosC.Length];

            PointD[] coords = new PointD[clckPtNos.Length];
            PointD[] ccoords = new PointD[clckPtNosC.Length];
            double radius = 0.0, linearLength = 0.0, angle = 0;
            NewEntityBase thisPoint = null;

            bool retValue = false;
            fromEntityArc = false;

            bool found = GeometryTools.GetFilePoints(drawArea.MCDMng, mcdPts, clckPtNos);
            if (found)
            {
                GeometryTools.GetPointVectors(mcdPts, coords);

                // Only an entity with a third point, an arc, can be split here; its radius is the
                // distance from the centre to the end.
                fromEntityArc = (mcdPts[2] != null);
                if (fromEntityArc)
                {
                    radius = SurveyMaths.distance(coords[1], coords[2]);
                }
            }

            bool foundC = GeometryTools.GetFilePoints(drawArea.MCDMng, mcdCPts, clckPtNosC);
            if (foundC)
            {
                GeometryTools.GetPointVectors(mcdCPts, ccoords);
            }

            if (!found || !foundC || !fromEntityArc)
            {
                return false;
            }

            thisPoint = GetPointEntryData(drawArea, data);

            PointD point = new PointD();
            // Nearest root of the crossing line with the arc's full circle; ends and span are
            // checked below.
            retValue = SurveyMaths.line_arc_intersection_nearest_point(ccoords[0], ccoords[1], coords[1], radius, point, true);

            // A crossing on an end of either entity stops the split before the far root is tried.
            if (!retValue || mcdPts[0].IsSamePoint(point) || mcdPts[2].IsSamePoint(point)
                || mcdCPts[0].IsSamePoint(point) || mcdCPts[1].IsSamePoint(point))
            {
                return false;
            }

            // The nearest root is off the arc's span or the line, so the far root is tried.
            if (retValue && (!SurveyMaths.IsPointOnArc(coords[0].ToPointW(), coords[2].ToPointW(), coords[1].ToPointW(), point.X, point.Y)
                || !SurveyMaths.is_point_on_line(point, ccoords[0], ccoords[1])))
            {
                retValue = SurveyMaths.line_arc_intersection_nearest_point(ccoords[0], ccoords[1], coords[1], radius, point, false);
                if (!retValue || mcdPts[0].IsSamePoint(point) || mcdPts[2].IsSamePoint(point)
                    || mcdCPts[0].IsSamePoint(point) || mcdCPts[1].IsSamePoint(point))
                {
                    return false;
                }
            }

            // The split goes ahead only when the point is in range and lies on both the line
            // segment and the arc's span.
            if (retValue && Utility.InRange(point.X) && Utility.InRange(point.Y) && SurveyMaths.is_point_on_line(point, ccoords[0], ccoords[1])
                && SurveyMaths.IsPointOnArc(coords[0].ToPointW(), coords[2].ToPointW(), coords[1].ToPointW(), point.X, point.Y))
            {
                // The crossing line is trimmed from its first end to the crossing; its height uses
                // the distance along it.
                double[] newCoords = new double[] { mcdCPts[0].east, mcdCPts[0].north, point.X, point.Y };
                SurveyMaths.polar(newCoords[2] - newCoords[0], newCoords[3] - newCoords[1], ref angle, ref linearLength);
                thisPoint.CalculateHeight(drawArea, mcdCPts[0], mcdCPts[1], linearLength);

                clickPointNos[0] = mcdCPts[0].ptno;
                clickPointNos[1] = mcdCPts[1].ptno;
                using (CaldeLin.UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Trim/Extend"))
                {
                    TrimExtendLineArc(drawArea, data, newCoords, mcdCPts[1].code, false, false, thisPoint);
                    // The rest of the crossing line, and the arc in two parts, each run from an
                    // end to the crossing.
                    Entity newEntity = new DrawLine(drawArea, mcdCPts[1].east, mcdCPts[1].north, point.X, point.Y);
                    CreateNewUniqueLine(newEntity, mcdCPts[1].ptno, clickPointNos[1], thisPoint.LastLayer);
                    newEntity = new Draw2PointArc(drawArea, mcdPts[0].east, mcdPts[0].north, point.X, point.Y, mcdPts[1].east, mcdPts[1].north);
                    // Arc pieces keep the arc's layer and centre, while the line piece goes on
                    // thisPoint.LastLayer.
                    CreateNewUniqueLine(newEntity, mcdPts[0].ptno, clickPointNos[1], mcdPts[1].ptno, splitEnt.LayerID, Tool.CCW);
                    newEntity = new Draw2PointArc(drawArea, point.X, point.Y, mcdPts[2].east, mcdPts[2].north, mcdPts[1].east, mcdPts[1].north);
                    CreateNewUniqueLine(newEntity, clickPointNos[1], mcdPts[2].ptno, mcdPts[1].ptno, splitEnt.LayerID, Tool.CCW);

                    // The old line and arc are dropped by type inside the same undo step.
                    EntitiesToDeleteList.Add(crossEnt.ID, crossEnt);
                    if (crossEnt.Final())
                    {
                        crossEnt.Dispose();
                    }
                    EntitiesToDeleteList.Add(splitEnt.ID, splitEnt);
                    if (splitEnt.Final())
                    {
                        splitEnt.Dispose();
                    }
                    drawArea.MCDMng.DeleteEntities(drawArea.LayerMng, EntitiesToDeleteList, false, typeof(DrawLine));
                    drawArea.MCDMng.DeleteEntities(drawArea.LayerMng, EntitiesToDeleteList, false, typeof(Draw2PointArc));

                    CaldeLin.UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                }
            }

            return retValue;
        }

        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool retValue = false;
            string[] newdata = new string[10];
            // nextstep starts at 1, so after a store the form returns to the first control.
            int nextstep = 1;

            // Fields are parsed first, so the storing pass sees current point numbers and length.
            if (GetInputData(drawArea, data))
            {
                retValue = ProcessNewInputData(drawArea, data, ref newdata, ref nextstep, true);
            }

            // After a store the form is marked complete and refilled with the data
            // TrimExtendLineArc wrote into newdata; guides and status text are cleared.
            if (retValue)
            {
                clickPoints[0] = new PointI();
                clickPoints[1] = new PointI();
                if (ValidInputForm())
                {
                    InputSetStoreComplete(true);
                    CurrentStep = nextstep;
                    InputSetFocusToControl(CurrentStep);
                    InputSetData(newdata);
                }
                TrackerClearGuideEntities(drawArea);
                Tool.ClearStatusMessage(drawArea);
            }

            return retValue;
        }

        /// <summary>
        /// Works out the new end of the picked line or arc for the current mode. With store false
        /// it only draws a guide through TrackerUpdate; with store true it sets heights and calls
        /// TrimExtendLineArc, which fills dataout. Returns false when points are missing, the entry
        /// asks to jump to the toolbar, or some intersections fail.
        /// </summary>
        private bool ProcessNewInputData(DrawAreaControl drawArea, string[] data, ref string[] dataout, ref int nextstep, bool store)
        {
            bool retValue = true;

            PointD point;

            // Old guides are cleared first, so a case that fails leaves nothing drawn.
            TrackerReset(drawArea);

            MCfilept[] mcdPts = new MCfilept[clickPointNos.Length];
            MCfilept[] mcdPtsI = new MCfilept[clickPointNos.Length];

            PointD[] coords = new PointD[clickPointNos.Length];
            PointD[] coordsI = new PointD[clickPointNos.Length];

            double radius = 0.0;
            double crossRadius = 0.0;
            double angle = 0, length = 0;
            NewEntityBase thisPoint = null;

            fromEntityArc = false;
            // An arc is looked up in both point orders. If one joins the two ends, its centre
            // fills slot 2; otherwise slot 2 is cleared.
            if (findArc && clickPointNos[0] != 0 && clickPointNos[1] != 0)
            {
                Entity similarEntity = null;
                similarEntity = drawArea.LayerMng.FindEntity(clickPointNos[0], clickPointNos[1], typeof(Draw2PointArc));
                if (similarEntity == null)
                {
                    similarEntity = drawArea.LayerMng.FindEntity(clickPointNos[1], clickPointNos[0], typeof(Draw2PointArc));
                }

                if (similarEntity != null)
                {
                    fromEntityArc = true;
                    clickPointNos[2] = similarEntity.GetPointNo(Tool.ARC_CENTRE);
                }
                else
                {
                    clickPointNos[2] = 0;
                }
            }

            if (!IsClickPointArrayValid())
            {
                return false;
            }

            retValue = GeometryTools.GetFilePoints(drawArea.MCDMng, mcdPts, clickPointNos);
            if (retValue)
            {
                GeometryTools.GetPointVectors(mcdPts, coords);

                // fromEntityArc is derived again from whether the centre point was found, so it
                // matches the file whatever was set before.
                fromEntityArc = (mcdPts[2] != null);
                if (fromEntityArc)
                {
                    radius = SurveyMaths.distance(coords[1], coords[2]);
                }
            }

            if (retValue && store)
            {
                thisPoint = GetPointEntryData(drawArea, data);
                // Storing stops here if the entry data asks to go to the toolbar.
                if (thisPoint.JumpToToolBar)
                {
                    return false;
                }
            }

            if (retValue && intersectionFlag)
            {
                retValue = GeometryTools.GetFilePoints(drawArea.MCDMng, mcdPtsI, clickPointNosI);
                if (retValue)
                {
                    GeometryTools.GetPointVectors(mcdPtsI, coordsI);
                    // Boundary mode needs at least the first boundary point.
                    retValue = mcdPtsI[0] != null;
                }

                if (retValue && fromEntityArc)
                {
                    // Arc to a point: the new end is the centre moved by the radius along the
                    // bearing that polar gives for the boundary point and the centre.
                    if (mcdPtsI[1] == null)
                    {
                        double cross = 0, tangent = 0, northing = 0, angle2 = 0, angleCross = 0, junk = 0;
                        SurveyMaths.polar(coordsI[0], coords[2], ref angle, ref northing);
                        SurveyMaths.polar(coords[0], coords[2], ref angleCross, ref angle2);
                        northing = northing - angle2;
                        // Angle swept between the new bearing and the start's bearing, wrapped
                        // into (0, 360]. For example, start bearing 90 and boundary bearing 30
                        // give 60, which on radius 10 is 60/360 × 2π × 10 ≈ 10.47.
                        double checkAngle = angleCross - angle;
                        if (checkAngle <= 0)
                            checkAngle += 360;
                        double checkDist = (checkAngle / 360) * 2 * Math.PI * angle2;
                        // A clockwise pick uses the rest of the circle: 300° on radius 10 gives
                        // about 52.36.
                        if (arcSelectedClockwise)
                        {
                            checkDist = (360 - checkAngle) / 360 * 2 * Math.PI * angle2;
                        }
                        // Radius taken again, from the arc's second end to the centre.
                        SurveyMaths.polar(coords[1], coords[2], ref junk, ref angle2);
                        SurveyMaths.coord(angle, angle2, ref cross, ref tangent);
                        // Local left and right hide the class constants; swapping them measures
                        // the whole arc in the pick's direction.
                        int left = 0, right = 1;
                        if (arcSelectedClockwise)
                        {
                            left = 1;
                            right = 0;
                        }
                        double crossLen = SurveyMaths.arc_length(mcdPts[left].east, mcdPts[left].north, mcdPts[right].east, mcdPts[right].north, mcdPts[2].east, mcdPts[2].north);
                        
                        var newX = cross + mcdPts[2].east;
                        var newY = tangent + mcdPts[2].north;
                        double[] dataline = new double[] { mcdPts[0].east, mcdPts[0].north, newX, newY };
                        if (store)
                        {
                            // CalculateHeight is called with the new position, then with the arc's
                            // ends, the distance along the arc to the new end and the whole arc
                            // length.
                            thisPoint.CalculateHeight(drawArea, newX, newY);
                            thisPoint.CalculateHeight(drawArea, mcdPts[0], mcdPts[1], checkDist, crossLen);
                            TrimExtendLineArc(drawArea, dataout, dataline, mcdPts[1].code, fromEntityArc, arcSelectedClockwise, thisPoint);
                        }
                        else
                        {
                            TrackerUpdate(drawArea, 2, newX, newY);
                        }
                        
                        nextstep = 1;
                    }
                    else if (mcdPtsI[2] == null)
                    {
                        // Arc to a line: the boundary line, extended, is crossed with the arc's
                        // circle; point2 starts at the second boundary point and receives the
                        // crossing.
                        PointD point2 = new PointD(coordsI[1]);
                        crossRadius = SurveyMaths.distance(coords[2], coords[0]);
                        if (!SurveyMaths.line_arc_intersection_nearest_point_extend_line(coordsI[0], coordsI[1], coords[2], crossRadius, point2))
                        {
                            // A preview with holdError set stays silent. Storing, or the preview
                            // right after a boundary arc pick, shows the message, and only then is
                            // the result false.
                            if (store || !holdError)
                            {
                                MessageBox.Show(string.Format(ResourcesBase.PDN_Resources.GetString("mc.Error.Line.Arc.Intersect")));
                                retValue = false;
                                holdError = true;
                            }
                        }
                        else
                        {
                            double intersectEast = point2.X;
                            double intersectNorth = point2.Y;

                            // Index sets swap for a clockwise pick, so both arc lengths run in the
                            // arc's own direction: counterclockwise from start to crossing,
                            // clockwise from crossing to start.
                            int left = 0, right = 1, leftI = 0, rightI = 1, leftII = 2, rightII = 3;
                            if (arcSelectedClockwise)
                            {
                                left = 1;
                                right = 0;
                                leftI = 2;
                                rightI = 3;
                                leftII = 0;
                                rightII = 1;
                            }
                            double[] dataline = new double[] { mcdPts[0].east, mcdPts[0].north, intersectEast, intersectNorth };
                            double newCrossLen = SurveyMaths.arc_length(mcdPts[left].east, mcdPts[left].north, mcdPts[right].east, mcdPts[right].north, mcdPts[2].east, mcdPts[2].north);
                            double newConnectLen = SurveyMaths.arc_length(dataline[leftI], dataline[rightI],
                                dataline[leftII], dataline[rightII], mcdPts[2].east, mcdPts[2].north);
                            if (store)
                            {
                                thisPoint.CalculateHeight(drawArea, mcdPts[0], mcdPts[1], newConnectLen, newCrossLen);
                                TrimExtendLineArc(drawArea, dataout, dataline, mcdPts[1].code, fromEntityArc, arcSelectedClockwise, thisPoint);
                            }
                            else
                            {
                                TrackerUpdate(drawArea, 2, dataline[2], dataline[3]);
                            }
                            nextstep = 1;
                        }
                    }
                    else
                    {
                        // Arc to an arc: the two circles are crossed using their centres and the
                        // second output of each polar call, the distance from each centre to its
                        // arc's second end.
                        double inBearing1 = 0, inBearing2 = 0, result1 = 0;
                        SurveyMaths.polar(mcdPts[1].east - mcdPts[2].east, mcdPts[1].north - mcdPts[2].north, ref result1, ref inBearing1);
                        SurveyMaths.polar(mcdPtsI[1].east - mcdPtsI[2].east, mcdPtsI[1].north - mcdPtsI[2].north, ref result1, ref inBearing2);
                        double ccEast = 0, ccNorth = 0, ccEast2 = 0, ccNorth2 = 0;
                        // No crossing always fails, but the message shows only when storing or
                        // when holdError is clear.
                        if (!SurveyMaths.arcs_Intersect(mcdPts[2].east, mcdPts[2].north, mcdPtsI[2].east, mcdPtsI[2].north, inBearing1, inBearing2, ref ccEast, ref ccNorth, ref ccEast2, ref ccNorth2))
                        {
                            if (store || !holdError)
                            {
                                MessageBox.Show(string.Format(ResourcesBase.PDN_Resources.GetString("mc.Error.Line.Arc.Intersect")));
                            }
                            retValue = false;
                        }
                        else
                        {
                            if (Utility.IsValidCoords(ccEast, ccNorth, ccEast2, ccNorth2))
                            {
                                double backBearing = 0, backBearing2 = 0;
                                double desiredEast = ccEast;
                                double desiredNorth = ccNorth;
                                // The second polar output gives the distance from the arc's second
                                // end to each crossing, and the nearer crossing is kept; distances
                                // 3 and 8 keep the first.
                                SurveyMaths.polar(mcdPts[1].east - ccEast, mcdPts[1].north - ccNorth, ref result1, ref backBearing);
                                SurveyMaths.polar(mcdPts[1].east - ccEast2, mcdPts[1].north - ccNorth2, ref result1, ref backBearing2);
                                if (backBearing > backBearing2)
                                {
                                    desiredEast = ccEast2;
                                    desiredNorth = ccNorth2;
                                }

                                double[] dataline = new double[] { mcdPts[0].east, mcdPts[0].north, desiredEast, desiredNorth };

                                int left = 0, right = 1, leftI = 0, rightI = 1, leftII = 2, rightII = 3;
                                if (arcSelectedClockwise)
                                {
                                    left = 1;
                                    right = 0;
                                    leftI = 2;
                                    rightI = 3;
                                    leftII = 0;
                                    rightII = 1;
                                }
                                double newCrossLen = SurveyMaths.arc_length(mcdPts[left].east, mcdPts[left].north, mcdPts[right].east, mcdPts[right].north, mcdPts[2].east, mcdPts[2].north);
                                double newConnectLen = SurveyMaths.arc_length(dataline[leftI], dataline[rightI],
                                    dataline[leftII], dataline[rightII], mcdPts[2].east, mcdPts[2].north);
                                if (store)
                                {
                                    thisPoint.CalculateHeight(drawArea, dataline[2], dataline[3]);
                                    thisPoint.CalculateHeight(drawArea, mcdPts[0], mcdPts[1], newConnectLen, newCrossLen);

                                    TrimExtendLineArc(drawArea, dataout, dataline, mcdPts[1].code, fromEntityArc, arcSelectedClockwise, thisPoint);
                                }
                                else
                                {
                                    TrackerUpdate(drawArea, 2, desiredEast, desiredNorth);
                                }
                            }
                        }
                    }
                }
                else if (retValue && !fromEntityArc)
                {
                    // Line trims need both ends read from the file.
                    if ((coords[0] != null && coords[1] != null))
                    {
                        if (mcdPtsI[1] == null)
                        {
                            // Line bearing from the first end to the second. The perpendicular
                            // foot of the boundary point gives intersectEast, which is used as the
                            // distance along the line from the first end.
                            SurveyMaths.polar(mcdPts[1].east - mcdPts[0].east, mcdPts[1].north - mcdPts[0].north, ref angle, ref length);
                            double pAngle = 0;
                            double intersectEast = 0, intersectNorth = 0;
                            GeometryTools.PerpendicularOffset(mcdPtsI[0], mcdPts[0], mcdPts[1], ref intersectEast, ref intersectNorth, ref pAngle);
                            double projectEast = mcdPts[0].east;
                            double projectNorth = mcdPts[0].north;
                            // The new end lies that distance along the line from the first end, so
                            // a point beside the extension extends the line and a point beside its
                            // middle trims it.
                            SurveyMaths.traverse(angle, intersectEast, ref projectEast, ref projectNorth);
                            double[] dataline = new double[] { mcdPts[0].east, mcdPts[0].north, projectEast, projectNorth };
                            if (store)
                            {
                                thisPoint.CalculateHeight(drawArea, mcdPts[0], mcdPts[1], intersectEast);
                                TrimExtendLineArc(drawArea, dataout, dataline, mcdPts[1].code, fromEntityArc, arcSelectedClockwise, thisPoint);
                            }
                            else
                            {
                                TrackerUpdate(drawArea, 1, projectEast, projectNorth);
                            }
                            nextstep = 1;
                        }
                        else if (mcdPtsI[2] == null)
                        {
                            double resultEast = 0.0, resultNorth = 0.0;
                            // Line to a line: the crossing of the picked line with the boundary
                            // line; with no crossing, or one out of range, nothing is drawn or
                            // stored.
                            if (SurveyMaths.linesIntersect(mcdPts[0].east, mcdPts[0].north, mcdPts[1].east, mcdPts[1].north,
                                mcdPtsI[0].east, mcdPtsI[0].north, mcdPtsI[1].east, mcdPtsI[1].north,
                                        ref resultEast, ref resultNorth, true, true, true))
                            {
                                if (Utility.InRange(resultEast) && Utility.InRange(resultNorth))
                                {
                                    double[] dataline = new double[] { mcdPts[0].east, mcdPts[0].north, resultEast, resultNorth };

                                    if (store)
                                    {
                                        SurveyMaths.polar(dataline[2] - dataline[0], dataline[3] - dataline[1], ref angle, ref length);
                                        thisPoint.CalculateHeight(drawArea, mcdPts[0], mcdPts[1], length);

                                        TrimExtendLineArc(drawArea, dataout, dataline, mcdPts[1].code, fromEntityArc, arcSelectedClockwise, thisPoint);
                                    }
                                    else
                                    {
                                        TrackerUpdate(drawArea, 1, resultEast, resultNorth);
                                    }
                                    nextstep = 1;
                                }
                            }
                        }
                        else
                        {
                            // Line to an arc: the picked line, extended, is crossed with the
                            // boundary arc's circle, whose radius runs from centre to start; point
                            // starts at the line's second end.
                            point = new PointD(coords[1]);
                            crossRadius = SurveyMaths.distance(coordsI[2], coordsI[0]);
                            if (!SurveyMaths.line_arc_intersection_nearest_point_extend_line(coords[0], coords[1], coordsI[2], crossRadius, point))
                            {
                                if (store || !holdError)
                                {
                                    MessageBox.Show(string.Format(ResourcesBase.PDN_Resources.GetString("mc.Error.Line.Arc.Intersect")));
                                    retValue = false;
                                    holdError = true;
                                }
                            }
                            else
                            {
                                double intersectEast = point.X;
                                double intersectNorth = point.Y;
                                double[] dataline = new double[] { mcdPts[0].east, mcdPts[0].north, intersectEast, intersectNorth };
                                if (store)
                                {
                                    SurveyMaths.polar(dataline[2] - dataline[0], dataline[3] - dataline[1], ref angle, ref length);
                                    thisPoint.CalculateHeight(drawArea, mcdPts[0], mcdPts[1], length);
                                    TrimExtendLineArc(drawArea, dataout, dataline, mcdPts[1].code, fromEntityArc, arcSelectedClockwise, thisPoint);
                                }
                                else
                                {
                                    TrackerUpdate(drawArea, 1, dataline[2], dataline[3]);
                                }
                                nextstep = 1;
                            }
                        }
                    }
                }
            }
            else if (retValue && !intersectionFlag)
            {
                // Length mode: the new end is this.length from the first end, along the line or
                // around the arc.
                if (fromEntityArc)
                {
                    double angleA = 0, angleB = 0, angleT = 0, angleR = 0;

                    // polar of each end relative to the centre gives its bearing and, in angleT,
                    // the radius.
                    SurveyMaths.polar(mcdPts[0].east - mcdPts[2].east, mcdPts[0].north - mcdPts[2].north, ref angleA, ref angleT);
                    SurveyMaths.polar(mcdPts[1].east - mcdPts[2].east, mcdPts[1].north - mcdPts[2].north, ref angleB, ref angleT);


                    double projectEast = mcdPts[2].east;
                    double projectNorth = mcdPts[2].north;

                    // Converts arc distance to swept angle in degrees: length 10 on radius 20 is
                    // 0.5 rad, about 28.65°.
                    angleR = this.length / angleT * 180 / Math.PI;

                    // A counterclockwise pick steps the bearing down from the start's and a
                    // clockwise pick steps it up; start bearing 90 gives 61.35 or 118.65.
                    if (!arcSelectedClockwise)
                    {
                        angle = angleA - angleR;
                    }
                    else
                    {
                        angle = angleA + angleR;
                    }

                    // Whole arc length, passed along with the distance for the height.
                    double entLength = SurveyMaths.arc_length(angleT, angleA, angleB);

                    // traverse moves from the centre by the radius on the new bearing, giving the
                    // point on the circle; if it fails, nothing is drawn or stored.
                    if (SurveyMaths.traverse(angle, angleT, ref projectEast, ref projectNorth))
                    {
                        double[] dataline = new double[] { mcdPts[0].east, mcdPts[0].north, projectEast, projectNorth };
                        if (store)
                        {
                            thisPoint.CalculateHeight(drawArea, projectEast, projectNorth);
                            thisPoint.CalculateHeight(drawArea, mcdPts[0], mcdPts[1], this.length, entLength);
                            TrimExtendLineArc(drawArea, dataout, dataline, mcdPts[1].code, fromEntityArc, arcSelectedClockwise, thisPoint);
                        }
                        else
                        {
                            TrackerUpdate(drawArea, 2, projectEast, projectNorth);
                        }
                    }

                    nextstep = 1;

                }
                else
                {
                    double cross = 0, tangent = 0;

                    // Straight line: the new end is this.length from the first end along its
                    // bearing. A 10 m line with length 15 is extended by 5; with length 6 it is
                    // trimmed by 4.
                    SurveyMaths.polar(mcdPts[1].east - mcdPts[0].east, mcdPts[1].north - mcdPts[0].north, ref angle, ref length);

                    SurveyMaths.coord(angle, this.length, ref cross, ref tangent);
                    double projectEast = mcdPts[0].east + cross;
                    double projectNorth = mcdPts[0].north + tangent;

                    double[] dataline = new double[] { mcdPts[0].east, mcdPts[0].north, projectEast, projectNorth };

                    if (store)
                    {
                        thisPoint.CalculateHeight(drawArea, mcdPts[0], mcdPts[1], this.length);
                        TrimExtendLineArc(drawArea, dataout, dataline, mcdPts[1].code, fromEntityArc, arcSelectedClockwise, thisPoint);
                    }
                    else
                    {
                        TrackerUpdate(drawArea, 1, projectEast, projectNorth);
                    }

                    nextstep = 1;
                }
            }

            // Reset so the next preview is silent again.
            holdError = true;
            return retValue;
        }

        /// <summary>
        /// Marks the entry as line or arc and its direction, makes code the default point code,
        /// then runs the base trim. If an undo command is already active, the base runs within it
        /// and false is returned. Otherwise it opens its own Trim/Extend step, commits and returns
        /// true on success, or cancels on failure, then redraws.
        /// </summary>
        public override bool TrimExtendLineArc(DrawAreaControl drawArea, string[] dataout, double[] coords, string code, bool isArc, bool arcSelectedClockwise, NewEntityBase thisPoint)
        {
            thisPoint.LineOrArc = !isArc;
            thisPoint.ArcReversed = arcSelectedClockwise;

            PointData.DefaultCode = code;

            bool retValue = false;

            if (CaldeLin.UndoRedoManager.IsCommandActive)
            {
                base.TrimExtendLineArc(drawArea, dataout, coords, code, isArc, arcSelectedClockwise, thisPoint);
            }
            else
            {
                using (CaldeLin.UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Trim/Extend"))
                {
                    if (base.TrimExtendLineArc(drawArea, dataout, coords, code, isArc, arcSelectedClockwise, thisPoint))
                    {
                        CaldeLin.UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                        retValue = true;
                    }
                    else
                    {
                        CaldeLin.UndoRedoManager.CancelAndUnlock(drawArea.DrawingUnLock());
                    }
                    drawArea.ReDrawAll();
                }
            }

            return retValue;
        }

        /// <summary>
        /// Passes the pick to RelayObjectSelection and always returns false.
        /// </summary>
        public override bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint)
        {
            bool retValue = false;
            RelayObjectSelection(drawArea, obj);
            return retValue;
        }

        /// <summary>
        /// Handles a click at the current step by filling point numbers and the matching fields and
        /// advancing steps. It then previews the result and, with Auto Store on from step 4, tries
        /// to store.
        /// </summary>
        public override void OnMouseUp(DrawAreaControl drawArea, Drawing.MouseEventArgs e)
        {
            PointD point = drawArea.BackTrackMouseD(e.Location);
            PointI locPoint = new PointI(e.Location);

            // Indexed by control: step N writes data[N - 1].
            string[] data = new string[10];

            SetCurrentEditControl(InputMessageBox.CommandNone);

            double angle = 0;
            double length = 0;

            holdError = true;
            if (CurrentStep == 1)
            {
                // Step 1 starts over, so old guides are cleared and the second-end and centre
                // slots are zeroed.
                TrackerReset(drawArea);

                entitySelectionPoint.Copy(point);

                clickPointNos[1] = 0;

                // A snapped point becomes the first end and the tool advances one step, to the
                // second end. With no point, a whole line or arc under the cursor is tried.
                clickPointNos[0] = SnapGuidePoint(drawArea, locPoint, ref point, false, true);
                clickPointNos[2] = 0;
                if (!BreakCurrentAction)
                {
                    if (clickPointNos[0] != 0)
                    {
                        data[CurrentStep - 1] = App.PgmSet.IntegerText(clickPointNos[0]);
                        InputDataKey = InputMessageBox.MsgStoreAllowed;
                        NextStep();
                        findArc = true;
                    }
                    else
                    {
                        var snappedEntity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
                        if ((snappedEntity != null))
                        {
                            clickPointNos[0] = snappedEntity.GetPointNo(0);
                            clickPointNos[1] = snappedEntity.GetPointNo(1);

                            // CheckDirection can swap the two ends by where the click fell. Both
                            // end fields are filled, and the second NextStep skips step 2.
                            CheckDirection(drawArea, point, ref clickPointNos[0], ref clickPointNos[1], ref angle, ref length);

                            data[CurrentStep - 1] = App.PgmSet.IntegerText(clickPointNos[0]);
                            data[CurrentStep] = App.PgmSet.IntegerText(clickPointNos[1]);
                            InputDataKey = InputMessageBox.MsgStoreAllowed;
                            fromEntityArc = false;
                            NextStep();
                            NextStep();
                            holdError = true;
                            // The ends come from the entity, so no arc lookup is needed.
                            findArc = false;
                        }
                        else
                        {
                            snappedEntity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(Draw2PointArc));
                            if ((snappedEntity != null))
                            {
                                clickPointNos[0] = snappedEntity.GetPointNo(0);
                                // Arc point 2 is its end and point 1 its centre, so the centre
                                // goes straight into slot 2.
                                clickPointNos[1] = snappedEntity.GetPointNo(2);
                                clickPointNos[2] = snappedEntity.GetPointNo(1);

                                // The result of CheckDirection is kept inverted as the clockwise
                                // flag used by the arc sums and the guide.
                                arcSelectedClockwise = !CheckDirection(drawArea, point, ref clickPointNos[0], ref clickPointNos[1], ref angle, ref length);

                                data[CurrentStep - 1] = App.PgmSet.IntegerText(clickPointNos[0]);
                                data[CurrentStep] = App.PgmSet.IntegerText(clickPointNos[1]);
                                InputDataKey = InputMessageBox.MsgStoreAllowed;
                                fromEntityArc = true;
                                findArc = false;
                                NextStep();
                                NextStep();
                                holdError = true;
                            }
                        }
                    }
                }
            }
            else if (CurrentStep == 2)
            {
                // Step 2 takes the second end as a single point; the centre slot is cleared until
                // findArc looks up an arc.
                clickPointNos[1] = SnapGuidePoint(drawArea, locPoint, ref point, false);
                clickPointNos[2] = 0;
                // A valid or new point becomes the second end; findArc is set so
                // ProcessNewInputData checks whether an arc joins the two ends.
                if (ValidOrNewPointSelected(drawArea, clickPointNos[1]))
                {
                    TrackerUpdate(drawArea, CurrentStep, point, clickPointNos[1]);
                    data[CurrentStep - 1] = App.PgmSet.IntegerText(clickPointNos[1]);
                    InputDataKey = InputMessageBox.MsgStoreAllowed;
                    fromEntityArc = false;
                    NextStep();
                    holdError = true;
                    findArc = true;
                }
                // With no point found, an error is shown, and if the form needs refreshing the
                // guide entity is destroyed.
                if (NoValidOrNewPointSelected(drawArea, clickPointNos[1]))
                {
                    InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound", InputMessageBox.CommandNone, ref RefreshInputForm);
                    if (RefreshInputForm)
                    {
                        DestroyCurrentEntity();
                    }
                }
            }
            else if (CurrentStep == 4)
            {
                clickPointNosI[0] = SnapGuidePoint(drawArea, locPoint, ref point, false);
                if (!BreakCurrentAction)
                {
                    if (clickPointNosI[0] != 0)
                    {
                        data[CurrentStep - 1] = App.PgmSet.IntegerText(clickPointNosI[0]);
                        // A single boundary point fills the next two fields with "null" and moves
                        // on to step 5.
                        data[CurrentStep + 1] = data[CurrentStep] = "null";
                        InputDataKey = InputMessageBox.MsgStoreAllowed;
                        NextStep();
                    }
                    else
                    {
                        // Otherwise a whole boundary line or arc fills two or three fields at once
                        // without moving the step.
                        var snappedEntity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
                        if ((snappedEntity != null))
                        {
                            clickPointNosI[0] = snappedEntity.GetPointNo(0);
                            clickPointNosI[1] = snappedEntity.GetPointNo(1);
                            clickPointNosI[2] = 0;

                            CheckDirection(drawArea, point, ref clickPointNosI[0], ref clickPointNosI[1], ref angle, ref length);

                            data[CurrentStep - 1] = App.PgmSet.IntegerText(clickPointNosI[0]);
                            data[CurrentStep] = App.PgmSet.IntegerText(clickPointNosI[1]);
                            data[CurrentStep + 1] = "null";
                            InputDataKey = InputMessageBox.MsgStoreAllowed;
                        }
                        else
                        {
                            snappedEntity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(Draw2PointArc));
                            if ((snappedEntity != null))
                            {
                                clickPointNosI[0] = snappedEntity.GetPointNo(0);
                                clickPointNosI[1] = snappedEntity.GetPointNo(2);
                                clickPointNosI[2] = snappedEntity.GetPointNo(1);

                                CheckDirection(drawArea, point, ref clickPointNosI[0], ref clickPointNosI[1], ref angle, ref length);
                                arcSelectedClockwiseI = !(clickPointNosI[1] == snappedEntity.GetPointNo(2));
                                data[CurrentStep - 1] = App.PgmSet.IntegerText(clickPointNosI[0]);
                                data[CurrentStep] = App.PgmSet.IntegerText(clickPointNosI[1]);
                                data[CurrentStep + 1] = App.PgmSet.IntegerText(clickPointNosI[2]);
                                InputDataKey = InputMessageBox.MsgStoreAllowed;
                                // Cleared so the preview after this click shows an intersection
                                // failure at once.
                                holdError = false;
                            }
                        }
                    }
                    // Nothing snapped at all, so point-not-found is shown.
                    if (clickPointNosI[0] == 0)
                    {
                        InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");
                    }
                }
            }
            else if (CurrentStep == 5)
            {
                // Step 5 fills the second boundary end and moves on to step 6.
                clickPointNosI[1] = SnapGuidePoint(drawArea, locPoint, ref point, false);
                if (!BreakCurrentAction)
                {
                    if (clickPointNosI[1] == 0)
                    {
                        InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");
                    }
                    else
                    {
                        data[CurrentStep - 1] = App.PgmSet.IntegerText(clickPointNosI[1]);
                        InputDataKey = InputMessageBox.MsgStoreAllowed;
                        NextStep();
                    }
                }
            }
            else if (CurrentStep == 6)
            {
                // Step 6 fills the boundary centre and does not advance.
                clickPointNosI[2] = SnapGuidePoint(drawArea, locPoint, ref point, false);
                if (!BreakCurrentAction)
                {
                    if (clickPointNosI[2] == 0)
                    {
                        InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");
                    }
                    else
                    {
                        data[CurrentStep - 1] = App.PgmSet.IntegerText(clickPointNosI[2]);
                        InputDataKey = InputMessageBox.MsgStoreAllowed;
                    }
                }
            }
            else if (CurrentStep == 8)
            {
                // Step 8 fills the length field from a picked entity: a line's length, or an arc's
                // length along its curve.
                var snappedEntity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
                if ((snappedEntity != null))
                {
                    uint ptno = snappedEntity.GetPointNo(0);
                    uint ptno2 = snappedEntity.GetPointNo(1);

                    CheckDirection(drawArea, point, ref ptno, ref ptno2, ref angle, ref length);

                    data[7] = App.PgmSet.DistanceTextLong(length);
                    InputDataKey = InputMessageBox.MsgStoreAllowed;
                }
                else
                {
                    snappedEntity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(Draw2PointArc));
                    if ((snappedEntity != null))
                    {
                        int tFound = 0;
                        MCfilept pt, pt2, pt3;
                        pt = drawArea.mcd.GetFilePoint(snappedEntity.GetPointNo(0));
                        if ((pt != null) && pt.IsValid())
                        {
                            tFound++;
                        }
                        pt2 = drawArea.mcd.GetFilePoint(snappedEntity.GetPointNo(2));
                        if ((pt2 != null) && pt2.IsValid())
                        {
                            tFound++;
                        }
                        pt3 = drawArea.mcd.GetFilePoint(snappedEntity.GetPointNo(1));
                        if ((pt3 != null) && pt3.IsValid())
                        {
                            tFound++;
                        }
                        // All three arc points must be in the file.
                        if (tFound == 3)
                        {
                            double foreBearing = 0, backBearing = 0, radius, chordBearing = 0, noOfSegs;

                            // A zero chord between the ends marks a full circle.
                            SurveyMaths.polar(pt2.east - pt.east, pt2.north - pt.north, ref angle, ref length);
                            bool arcTest = SurveyMaths.iszero(length);
                            // Bearings and distances of both ends from the centre. backBearing and
                            // length receive the distances, and their mean is the radius.
                            SurveyMaths.polar(pt.east - pt3.east, pt.north - pt3.north, ref foreBearing, ref backBearing);
                            SurveyMaths.polar(pt2.east - pt3.east, pt2.north - pt3.north, ref chordBearing, ref length);
                            radius = (backBearing + length) / 2;
                            if (arcTest)
                            {
                                radius = backBearing;
                            }
                            // Swept angle from the end bearing to the start bearing, wrapped into
                            // [0, 360). Bearings 90 and 0 give 90°, and on radius 10 an arc of 90
                            // × 2π × 10 / 360 ≈ 15.71.
                            noOfSegs = foreBearing - chordBearing;
                            if (noOfSegs < 0)
                            {
                                noOfSegs += 360;
                            }
                            double arclength = noOfSegs * 2 * Math.PI * radius / 360;
                            if (arcTest)
                            {
                                // A full circle is 2π × radius.
                                arclength = backBearing * 2 * Math.PI;
                            }

                            data[7] = App.PgmSet.DistanceTextLong(arclength);
                            InputDataKey = InputMessageBox.MsgStoreAllowed;
                        }
                    }
                }
            }

            // Only a click that filled a field goes on: it previews with store false, copies data
            // into the form, then sets the next step.
            if ((!BreakCurrentAction && ValidInputForm()) && (InputDataKey > InputMessageBox.CommandNone))
            {
                if (InputDataKey == InputMessageBox.MsgStoreAllowed)
                {
                    string[] dataout = new string[10];
                    int nextstep = 0;
                    ProcessNewInputData(drawArea, data, ref dataout, ref nextstep, false);
                }
                InputSetData(data);
                InputSetFocusToControl(false);
                // After the entity is picked (step 3), boundary mode goes to step 4 and length
                // mode to step 8.
                if (CurrentStep == 3)
                {
                    if (intersectionFlag)
                    {
                        CurrentStep = 4;
                    }
                    else
                    {
                        CurrentStep = 8;
                    }
                }
                else
                {
                    // Auto Store from step 4 on jumps to the last step and tries to store; on
                    // failure the step is put back and the view refreshed.
                    if (GetSwitch("07.Auto.Store") && (CurrentStep >= 4))
                    {
                        int tempStep = CurrentStep;
                        CurrentStep = Steps;

                        if (!ToolAutoStore(drawArea))
                        {
                            CurrentStep = tempStep;
                            drawArea.ViewRefresh();
                        }
                    }
                }
                InputSetFocusToControl(false);
            }
            BreakCurrentAction = false;
        }

        public override void OnMouseMove(DrawAreaControl drawArea, Drawing.MouseEventArgs e)
        {
            SetCursor(drawArea);
            PointD point = drawArea.BackTrackMouseD(e.Location);
            PointI locPoint = new PointI(e.Location);

            // The form's current control decides the step, so moving focus between fields changes
            // what the mouse snaps to.
            CurrentStep = CurrentEditControl();

            // Steps 1 and 4 snap to points and lines, steps 2, 5 and 6 to points only, and step 8
            // to lines only; other steps snap to nothing.
            if (CurrentStep == 1)
            {
                SnapGrid = SnapTypeAllowed.NoSnap;
                SnapPoint = SnapTypeAllowed.PointAndAllLinesSnap;
            }
            else if (CurrentStep == 2)
            {
                SnapGrid = SnapTypeAllowed.NoSnap;
                SnapPoint = SnapTypeAllowed.PointSnap;
                // With no guide entity, a rubber band is drawn from the first end. Otherwise the
                // guide's point 0 is set to the second end whenever its point 2 differs from it.
                if (CurrentEntity == null)
                {
                    if ((clickPointNos[0] >= 0))
                    {
                        MCfilept pt = drawArea.mcd.GetFilePoint(clickPointNos[0]);
                        if ((pt != null) && pt.IsValid())
                        {
                            startPoint.Copy(pt.GetPointD());
                        }
                    }
                    TrackerUpdate(drawArea, 1, startPoint, clickPointNos[0]);
                }
                else
                {
                    if ((CurrentEntity.GetPointNo(2) != clickPointNos[1]))
                    {
                        if ((clickPointNos[1] != 0))
                        {
                            MCfilept pt = drawArea.mcd.GetFilePoint(clickPointNos[1]);
                            if ((pt != null))
                            {
                                CurrentEntity.SetPoint(0, clickPointNos[1], pt);
                            }
                        }
                    }
                }
            }
            else if (CurrentStep == 4)
            {
                SnapGrid = SnapTypeAllowed.NoSnap;
                SnapPoint = SnapTypeAllowed.PointAndAllLinesSnap;
            }
            else if (CurrentStep == 5)
            {
                SnapGrid = SnapTypeAllowed.NoSnap;
                SnapPoint = SnapTypeAllowed.PointSnap;
            }
            else if (CurrentStep == 6)
            {
                SnapGrid = SnapTypeAllowed.NoSnap;
                SnapPoint = SnapTypeAllowed.PointSnap;
            }
            else if (CurrentStep == 8)
            {
                SnapGrid = SnapTypeAllowed.NoSnap;
                SnapPoint = SnapTypeAllowed.AllLinesSnap;
            }
            else
            {
                SnapGrid = SnapTypeAllowed.NoSnap;
                SnapPoint = SnapTypeAllowed.NoSnap;
            }

            // The guide is snapped only when some snap is allowed.
            if (SnapGrid != SnapTypeAllowed.NoSnap || SnapPoint != SnapTypeAllowed.NoSnap)
            {
                SnapGuidePoint(drawArea, CurrentEntity, 2, locPoint, ref point);
            }

            base.OnMouseMove(drawArea, e);
        }

        /// <summary>
        /// Removes the current entity, disposes the last guide line or arc when Final allows, and
        /// clears all guides; ProcessNewInputData calls it before each new preview.
        /// </summary>
        public override void TrackerReset(DrawAreaControl drawArea)
        {
            DestroyCurrentEntity();

            if (CurrentLineEntity != null && CurrentLineEntity.Final())
            { CurrentLineEntity.Dispose(); }
            CurrentLineEntity = null;

            drawArea.GuideMng.ClearGuideEntities();
        }

        /// <summary>
        /// Draws a guide from the first end, clickPointNos[0], to (x, y): a line for handle 1 or an
        /// arc around clickPointNos[2] for handle 2, plus a cross at (x, y). Nothing is drawn if
        /// the first end is not in the file, if (x, y) is out of range, or, for handle 2, if the
        /// centre is missing.
        /// </summary>
        public override void TrackerUpdate(DrawAreaControl drawArea, int handle, double x, double y)
        {
            MCfilept pt = drawArea.mcd.GetFilePoint(clickPointNos[0]);
            var point = new PointD(x,y);
            if ((pt != null) && Utility.InRange(point))
            {
                if (handle == 1) //Line
                {
                    CurrentLineEntity = new DrawLine(drawArea, pt.east, pt.north, x, y);
                    CurrentLineEntity.AddNewGuideObject();
                    TrackerDrawCross(drawArea, point, null, true);
                }
                else if (handle == 2) //Arc
                {
                    MCfilept pt2 = drawArea.mcd.GetFilePoint(clickPointNos[2]);
                    if (pt2 != null)
                    {
                        // A clockwise pick puts (x, y) first, so the guide arc runs the same way
                        // as the picked arc.
                        if (arcSelectedClockwise)
                        {
                            CurrentLineEntity = new Draw2PointArc(drawArea, x, y, pt.east, pt.north, pt2.east, pt2.north);
                        }
                        else
                        {
                            CurrentLineEntity = new Draw2PointArc(drawArea, pt.east, pt.north, x, y, pt2.east, pt2.north);
                        }
                        CurrentLineEntity.AddNewGuideObject();
                        TrackerDrawCross(drawArea, new PointD(x, y), null, true);
                    }
                }
            }
        }
    }
}
