/*
 * Computes a new survey point where two bearing lines meet, one through each of two chosen points,
 * and stores it in the drawing. The four input steps are point one, bearing one, point two and
 * bearing two. Mouse clicks fill them from snapped points or existing lines, and the input form
 * can also supply them. GetInputData parses the fields into the bearing fields, CalculateNewPoints
 * intersects the rays from clickPointNos[0] and clickPointNos[1], and NewEntity stores the result
 * under an undo transaction. TrackerReset reuses the same calculation to preview the intersection
 * and both bearing lines.
 */
using System;
using Base;
using Base.Drawing;
using ControlBase.CaldeLin;
using JaltaRa;
using File_MCD;

namespace DrawTools
{
    internal class ToolBearingIntersect : ToolLine
    {
        /// <summary>
        /// Bearing through the first point. It is set by parsing the second form field, or directly
        /// from a line clicked at step 2, and read by CalculateNewPoints and TrackerReset.
        /// </summary>
        private double bearing1;
        /// <summary>
        /// Bearing through the second point. It is set by parsing the fourth form field, or
        /// directly from a line clicked at step 4.
        /// </summary>
        private double bearing2;

        public ToolBearingIntersect(DrawTools.App.AppManager Appin) : base(Appin)
        {

        }

        /// <summary>
        /// Ex and ToolType keep the caller's data and form type; ToolStart passes ToolType to the
        /// form factory when it builds the input form.
        /// </summary>
        public ToolBearingIntersect(DrawTools.App.AppManager Appin, string data, int type)
           : base(Appin)
        {
            Ex = data;
            ToolType = type;
        }

        /// <summary>
        /// Four steps match the four input fields. Grid snap is off, so clicks resolve only to
        /// points and lines.
        /// </summary>
        public override void Initial()
        {
            base.Initial();
            Steps = 4;
            AddFirstMenuName("Draw.2LineIntersection");
            AllowNewPoint = false;
            SnapGrid = SnapTypeAllowed.NoSnap;
            UseExtendedDataEntry = true;
            AllowObjectSelectionMenu = true;
        }

        /// <summary>
        /// The input form is created only if none is valid. The two switches are added only when
        /// the list is empty, so restarting the tool does not add them twice.
        /// </summary>
        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);
            PointData.DefaultCode = "OFFSET";
            if (!ValidInputForm())
            {
                InputForm = drawArea.FormFactory.CreateForm(ToolType);
            }
            InputShow();
            if (Switches.Count == 0)
            {
                AddFormSwitch(drawArea, "07.Auto.Store");
                AddFormSwitch(drawArea, "50.Enter.Point.Attributes");
            }
            ToolSetFocus(drawArea);
            InputForm.SendCommand("InputForm.InputChangedSendMessage");
        }

        /// <summary>
        /// Field layout: data[0] is the command text, then point one, bearing one, point two and
        /// bearing two at indexes 1 to 4. j is incremented as each field is read, so on an
        /// exception j - 1 is the index of the failing field. For example, a bad bearing one leaves
        /// j at 3 and reports field 2. Setting j to 99 marks a full parse, and only then is the
        /// input added to the complete list.
        /// </summary>
        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            bool result = false;
            InputComplete = true;
            int j = 1;
            try
            {
                PointValidation(drawArea, 0, data[j++]);
                bearing1 = App.PgmSet.BearingValue(data[j++]);
                PointValidation(drawArea, 1, data[j++]);
                bearing2 = App.PgmSet.BearingValue(data[j++]);
                j = 99;
            }
            catch (Exception ex)
            {
                ToolError(j - 1, ex.Message);
            }
            finally
            {
                if (j >= 99)
                {
                    result = AddToInputCompleteList(data);
                }
            }
            // A rejected input drops the partial point data. The tracker is refreshed in both
            // cases so the preview matches the fields.
            if (!InputComplete)
            {
                ClearLastPointData();
            }
            TrackerReset(drawArea);
            return result;
        }

        /// <summary>
        /// Runs only for commands containing "NewPoint", and only when the fields parse and the
        /// input is complete. The intersection is computed with update set to true, so a
        /// parallel-bearing failure is shown as a message rather than only on the status line.
        /// </summary>
        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool complete = false;
            string[] inputdata = new string[10];
            if (data[0].Contains("NewPoint"))
            {
                if (GetInputData(drawArea, data) && InputComplete)
                {
                    NewEntityBase newEntity = GetPointEntryData(drawArea, data);
                    if (newEntity.JumpToToolBar)
                    {
                        return false;
                    }
                    PointD newPoint = new PointD();
                    double dist = 0.0;
                    MCfilept fpt = null;
                    MCfilept topt = null;
                    if (CalculateNewPoints(drawArea, newPoint, ref fpt, ref topt, ref dist, true))
                    {
                        long layer = 0;
                        // A nonzero number means a point already exists at these coordinates. It
                        // is replaced only when the entry data allows overwriting, and its layer
                        // is looked up so the replacement keeps it.
                        uint dupNo = drawArea.MCDMng.FindMCPoint(newPoint.X, newPoint.Y);
                        if (dupNo == 0 || newEntity.OverWrite())
                        {
                            using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), data[0]))
                            {
                                if (dupNo != 0)
                                {
                                    layer = drawArea.LayerMng.FindLayer(dupNo);
                                }

                                // The height is taken from the first point. The distance is
                                // negated because CalculateNewPoints places the new point by
                                // subtracting the bearing-one offset from that point.
                                newEntity.CalculateHeight(drawArea, fpt, dist * -1.0);
                                dupNo = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, newPoint.X, newPoint.Y, newEntity, layer);
                                UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                            }
                            ClearStatusMessage(drawArea);
                        }
                        else
                        {
                            DisplayStatusMessage(drawArea, "mc.Point.Exists", App.PgmSet.IntegerText(dupNo));
                        }

                        // After a store, focus returns to the first field and CurrentStep is set
                        // to 1 in the same call, ready for the next intersection.
                        if (ValidInputForm())
                        {
                            InputSetStoreComplete(true);
                            InputSetFocusToControl(CurrentStep = 1);
                        }
                        complete = true;
                    }
                }
            }
            // Guides and last point data are cleared whatever the outcome, including when nothing
            // was stored.
            TrackerClearGuideEntities(drawArea);
            ClearLastPointData();
            return complete;
        }

        /// <summary>
        /// fpt and topt are filled from clickPointNos even when the result is false; TrackerReset
        /// relies on that to draw the bearing lines without an intersection. polar turns the vector
        /// from the first point to the second into the two values brgint needs, and brgint returns
        /// -1 for parallel bearings. Otherwise rd3 is the distance along bearing one, and the point
        /// is fpt minus the coord offset for that bearing and distance. update picks a displayed
        /// message for a store and only a status message for the preview.
        /// </summary>
        public bool CalculateNewPoints(DrawAreaControl drawArea, PointD newPointD, ref MCfilept fpt, ref MCfilept topt, ref double dst, bool update)
        {
            bool result = false;
            fpt = drawArea.mcd.GetFilePoint(clickPointNos[0]);
            topt = drawArea.mcd.GetFilePoint(clickPointNos[1]);
            double rd = 0;
            double rd2 = 0;
            double rd3 = 0;
            double rd4 = 0;
            if (fpt != null && topt != null)
            {
                SurveyMaths.polar(topt.east - fpt.east, topt.north - fpt.north, ref rd, ref rd2);
                if (SurveyMaths.brgint(bearing1, bearing2, rd, rd2, ref rd3, ref rd4) == -1)
                {
                    if (update)
                    {                     
                        DisplayMessage(drawArea, "mc.Error.ParallelBearings");
                    }
                    else
                    {
                        drawArea.StatusMessage("mc.Error.ParallelBearings");
                    }
                }
                else
                {
                    dst = rd3;
                    result = true;
                    double a = 0;
                    double b = 0;
                    SurveyMaths.coord(bearing1, rd3, ref a, ref b);
                    newPointD.X = fpt.east - a;
                    newPointD.Y = fpt.north - b;
                }
            }
            return result;
        }

        /// <summary>
        /// Redraws the preview. It draws a cross at the intersection when one exists, then each
        /// bearing as a line through its point reaching five viewport widths either side. For
        /// example, with a view 200 units wide, the line through the first point runs 1000 units
        /// each way.
        /// </summary>
        public override void TrackerReset(DrawAreaControl drawArea)
        {
            PointD newPointD = new PointD();
            double dst = 0.0;
            MCfilept fpt = null;
            MCfilept topt = null;
            double w = drawArea.DcmMng.WorldViewPortWidth;

            base.TrackerReset(drawArea);
            if (!InputComplete)
            {
                ClearLastPointData();
            }
            if (CalculateNewPoints(drawArea, newPointD, ref fpt, ref topt, ref dst, false))
            {
                TrackerDrawCross(drawArea, newPointD);
            }

            // Each end is the coord offset for plus or minus five viewport widths added to the
            // point's coordinates. Handles 1 and 2 receive the two ends.
            PointW w2 = new PointW();
            if (fpt != null)
            {
                w2.Reset();
                SurveyMaths.coord(bearing1, w * 5.0, ref w2.e, ref w2.n);
                w2.e += fpt.east;
                w2.n += fpt.north;
                PointD lpt2 = w2.ToPointD();
                w2.Reset();
                SurveyMaths.coord(bearing1, w * -5.0, ref w2.e, ref w2.n);
                w2.e += fpt.east;
                w2.n += fpt.north;
                PointD lptb = w2.ToPointD();
                TrackerDrawLine(drawArea, 1, lpt2);
                TrackerDrawLine(drawArea, 2, lptb);
            }
            CurrentEntity = null;
            if (topt != null)
            {
                w2.Reset();
                SurveyMaths.coord(bearing2, w * 5.0, ref w2.e, ref w2.n);
                w2.e += topt.east;
                w2.n += topt.north;
                PointD lpt3 = w2.ToPointD();
                w2.Reset();
                SurveyMaths.coord(bearing2, w * -5.0, ref w2.e, ref w2.n);
                w2.e += topt.east;
                w2.n += topt.north;
                PointD lptc = w2.ToPointD();
                TrackerDrawLine(drawArea, 1, lpt3);
                TrackerDrawLine(drawArea, 2, lptc);
            }
        }

        /// <summary>
        /// Fills the field for the current step from the click. At a point step, a snapped point
        /// fills the point field. If no point is hit but a line is, the line's start after
        /// CheckDirection becomes the point, its bearing fills the following bearing field, and
        /// NextStep moves past that field. At bearing steps only a line is accepted, and its
        /// bearing is written straight into bearing1 or bearing2 as well as into the form.
        /// </summary>
        public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
        {
            PointD snap = drawArea.BackTrackMouseD(e.Location);
            PointI here = new PointI(e.Location);
            double searchdist, brg;
            searchdist = brg = 0.0;
            string[] data = new string[10];
            SetCurrentEditControl(0, true);
            if (CurrentStep == 1)
            {
                clickPointNos[0] = SnapGuidePoint(drawArea, here, ref snap, false, true);
                if (!BreakCurrentAction)
                {
                    if (ValidOrNewPointSelected(drawArea, clickPointNos[0]))
                    {
                        drawArea.LayerMng.SelectPoint(clickPointNos[0]);
                        data[0] = App.PgmSet.IntegerText(clickPointNos[0]);
                        AddToInputCompleteList(CurrentStep, data[0]);
                    }
                    else
                    {
                        Entity line = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
                        if (line != null)
                        {
                            uint from = line.GetPointNo(0);
                            uint to = line.GetPointNo(1);
                            // from, to and brg are passed by reference, so the point and bearing
                            // used below are the ones CheckDirection returns for this click
                            // position.
                            CheckDirection(drawArea,snap, ref from, ref to, ref brg, ref searchdist);
                            clickPointNos[0] = from;
                            data[0] = App.PgmSet.IntegerText(from);
                            data[1] = App.PgmSet.BearingText(brg);
                            AddToInputCompleteList(CurrentStep, data[1]);
                            NextStep();
                        }
                        else if (NoValidOrNewPointSelected(drawArea, clickPointNos[0]))
                        {
                            InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");
                        }
                    }
                }
            }
            else if (CurrentStep == 2)
            {
                Entity line = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
                if (line != null)
                {
                    bearing1 = 0.0;
                    uint from = line.GetPointNo(0);
                    uint to = line.GetPointNo(1);
                    CheckDirection(drawArea,snap, ref from, ref to, ref bearing1, ref searchdist);
                    data[1] = App.PgmSet.BearingText(bearing1);
                    AddToInputCompleteList(CurrentStep, data[1]);
                }
                else
                {
                    InputDataKey = DisplayMessage(drawArea, "mc.Error.LineNotFound");
                }
            }
            else if (CurrentStep == 3)
            {
                clickPointNos[1] = SnapGuidePoint(drawArea, here, ref snap, false);
                if (!BreakCurrentAction)
                {
                    if (ValidOrNewPointSelected(drawArea, clickPointNos[1]))
                    {
                        drawArea.LayerMng.SelectPoint(clickPointNos[1]);
                        data[2] = App.PgmSet.IntegerText(clickPointNos[1]);
                        AddToInputCompleteList(CurrentStep, data[2]);
                    }
                    else
                    {
                        Entity line = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
                        if (line != null)
                        {
                            uint from = line.GetPointNo(0);
                            uint to = line.GetPointNo(1);
                            CheckDirection(drawArea,snap, ref from, ref to, ref brg, ref searchdist);
                            clickPointNos[1] = from;
                            data[2] = App.PgmSet.IntegerText(from);
                            data[3] = App.PgmSet.BearingText(brg);
                            NextStep();
                        }
                        else if (NoValidOrNewPointSelected(drawArea, clickPointNos[1]))
                        {
                            InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");
                        }
                    }
                }
            }
            else if (CurrentStep == 4)
            {
                Entity line = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
                if (line != null)
                {
                    bearing2 = 0.0;
                    uint from = line.GetPointNo(0);
                    uint to = line.GetPointNo(1);
                    CheckDirection(drawArea,snap, ref from, ref to, ref bearing2, ref searchdist);
                    data[3] = App.PgmSet.BearingText(bearing2);
                    AddToInputCompleteList(CurrentStep, data[3]);
                }
                else
                {
                    InputDataKey = DisplayMessage(drawArea, "mc.Error.LineNotFound");
                }
            }

            // The form is filled only when the action was not broken off and InputDataKey is not
            // below zero. Without auto-store the tool advances one step; after a line click at a
            // point step, this is the second advance.
            if (!BreakCurrentAction && ValidInputForm() && InputDataKey > -1)
            {
                InputSetData(data);
                if (!ToolAutoStore(drawArea))
                {
                    NextStep();
                }
                InputSetFocusToControl(false);
            }
            TrackerReset(drawArea);
            ActivateInputForm(drawArea);
        }

        /// <summary>
        /// The step follows the focused form control, so focus moved by the keyboard also changes
        /// what the mouse snaps to. The point steps snap to points and lines; the bearing steps
        /// snap to lines only.
        /// </summary>
        public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
        {
            PointD snap = drawArea.BackTrackMouseD(e.Location);
            PointI here = new PointI(e.Location);
            CurrentStep = CurrentEditControl();
            if (CurrentStep == 1)
            {
                SnapPoint = DrawTools.SnapTypeAllowed.PointAndLineSnap;
            }
            else if (CurrentStep == 2)
            {
                SnapPoint = DrawTools.SnapTypeAllowed.LineSnap;
            }
            else if (CurrentStep == 3)
            {
                SnapPoint = DrawTools.SnapTypeAllowed.PointAndLineSnap;
            }
            else if (CurrentStep == 4)
            {
                SnapPoint = DrawTools.SnapTypeAllowed.LineSnap;
            }
            // The preview is rebuilt here only when no guide entities exist, so it is not
            // recomputed on every move.
            if (drawArea.GuideMng.Count == 0)
            {
                TrackerReset(drawArea);
            }
            SnapGuidePoint(drawArea, here, ref snap);
            base.OnMouseMoveTool(drawArea, e);
        }
    }
}
