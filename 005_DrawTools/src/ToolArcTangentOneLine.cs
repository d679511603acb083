/*
 * Runs an interactive drawing tool that chains arcs and straight lines, each starting at the end
 * of the previous segment and tangent to it. The starting direction comes from two picked or typed
 * point numbers, or from a picked line or arc entity. Continuing from an arc also needs that arc's
 * centre point number in clickPointNos[2] and its turning sense. GetInputData reads and checks the
 * form values, and CalcNewPoint turns them into start, end and centre coordinates. NewArc or
 * NewLine then stores points and the entity in one undo step and hands the new end pair back to
 * the form and the fields, so the next segment follows on. Mouse handlers fill the form by
 * snapping, and TrackerUpdate previews the next segment through the same CalcNewPoint path with
 * storing turned off.
 */
using ControlBase.CaldeLin;
using ResourcesBase;
using System;
using File_MCD;
using JaltaRa;
using Base.Drawing;
using static JaltaRa.SurveyMaths;
using System.Drawing;
using CommonSettings;
using Base;

namespace DrawTools
{
    /// <summary>
    /// Form values arrive as data[1] to data[8] in this order: first point, second point, arc flag,
    /// radius, arc length, delta, line flag and line length; data[0] carries the command name,
    /// which picks arc or line handling. fromEntityArc is true when the segment continues from an
    /// arc, so the direction comes from the centre in clickPointNos[2] rather than from the
    /// first-to-second bearing.
    /// </summary>
    class ToolArcTangentOneLine : ToolObject
    {
        // Two point arc data
        private bool fromEntityArc;
        /// <summary>
        /// Signed arc radius: its sign picks the side of the direction of travel on which the
        /// centre lies (a negative value sets arcLeft), and CalcNewPoint works with its absolute
        /// value after that; zero fails validation.
        /// </summary>
        private double radius;
        /// <summary>
        /// Arc length of the next arc; when non-zero it decides the sweep in NewArc and delta is
        /// not used.
        /// </summary>
        private double arclength;
        /// <summary>
        /// Length of a tangent line, measured from the second point.
        /// </summary>
        private double length;
        /// <summary>
        /// Sweep angle in degrees, used only when arclength is zero; a value above 360 is rejected
        /// by CheckNewArc.
        /// </summary>
        private double delta;
        /// <summary>
        /// Sense of the arc the next segment continues from, read from a picked arc in OnMouseUp or
        /// set from arcLeft when NewArc stores an arc.
        /// </summary>
        bool arcSelectedClockwise;

        /// <summary>
        /// Indexes into clickPointNos for the first and second point, also passed as entity point
        /// indexes.
        /// </summary>
        const int left = 0;
        const int right = 1;

        /// <summary>
        /// True while a rubber-band line follows the mouse from the first picked point during step
        /// 2; TrackerUpdate then draws that line instead of the segment preview.
        /// </summary>
        private bool TargetLineTracker;
        /// <summary>
        /// Chooses an arc (true) or a straight line (false) for the next segment, from the form's
        /// arc flag.
        /// </summary>
        private bool newEntityArc = true;
        /// <summary>
        /// Turning side found by the last CalcNewPoint run; TrackerUpdate reads it straight after
        /// that call to order the preview arc's handles.
        /// </summary>
        bool arcLeft = true;
        /// <summary>
        /// Keeps the form type so ToolStart can create the matching input form.
        /// </summary>
        public ToolArcTangentOneLine(DrawTools.App.AppManager Appin, string data, int type) : base(Appin)
        {
            Ex = data;
            ToolType = type;
        }

        private JaltaRa.PointI[] clickPoints = new JaltaRa.PointI[2];
        /// <summary>
        /// Form control to focus after a segment is stored: CalcNewPoint sets 5 (arc length) after
        /// an arc and 8 (line length) after a line, and NewEntity resets it to 1 first.
        /// </summary>
        private int nextstep = 1;

        //----------------------------------------------------------------
        // Routines that must be overriden from base array
        //----------------------------------------------------------------

        public override void Initial()
        {
            // Eight steps, one for each form value listed above the class.
            Steps = 8;
            AddFirstMenuName("Arc.TangentOneLine");
            UseExtendedDataEntry = true;
            AllowObjectSelectionMenu = true;
            base.Initial();
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            // An existing input form is reused and the point-attribute switch is added only when
            // none exists, so restarting the tool does not duplicate them.
            base.ToolStart(func, drawArea);
            PointData.DefaultCode = "ARCTAN";
            if (!ValidInputForm())
            {
                InputForm = drawArea.FormFactory.CreateForm(ToolType);
            }

            InputShow();

            if (Switches.Count == 0)
            {
                AddFormSwitch(drawArea, "50.Enter.Point.Attributes");
            }
            ToolSetFocus(drawArea);
            InputForm.SendCommand("InputForm.InputChangedSendMessage");
        }

        // Responds to a selection from the object selection list
        public override bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select,
                        JaltaRa.PointD clickPoint)
        {
            // The pick is passed on through RelayObjectSelection; the tool keeps no state of its
            // own for it.
            RelayObjectSelection(drawArea, obj);
            return false;
        }

        //-------------------------------------------------------
        // Routines to handle the form input data
        //-------------------------------------------------------
        public override bool InputChanged(DrawAreaControl drawArea, string[] data)
        {
            bool ret = false;

            // Returns whatever GetInputData decides, so a form change is accepted only when the
            // values are enough to build a segment.
            if (GetInputData(drawArea, data))
            {
                ret = true;
            }
            return ret;
        }

        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            // Runs twice over the same values: trial 0 reads only the two flags to enable or
            // disable their controls, and trial 1 also parses point numbers and distances into the
            // fields. pos follows the value being read, so a parse error is reported against its
            // control, and it is set to 99 only when every value was read. Returns true only when
            // trial 1 read everything and the values suffice for the chosen segment.
            bool ret = false;
            int pos = 1;
            bool enabled = false;

            // Clears any preview and rubber-band line before reading, so a failed read leaves
            // nothing stale on screen.
            TrackerReset(drawArea);
            for (int trial = 0; trial < 2; trial++)
            {
                pos = 1;

                try
                {
                    if (trial == 1)
                    {
                        // Numbers held before this read, kept for the comparison below.
                        uint from = clickPointNos[0], to = clickPointNos[1];
                        clickPointNos[0] = PointValidation(drawArea, left, data[pos++]);
                        clickPointNos[1] = PointValidation(drawArea, right, data[pos++]);
                        // Other point numbers than those of the arc picked or stored last leave
                        // that arc, so the segment continues from the typed points.
                        if (clickPointNos[0] != from || clickPointNos[1] != to)
                        {
                            clickPointNos[2] = 0;
                            fromEntityArc = false;
                        }
                    }
                    else
                    {
                        // Trial 0 skips the two point controls.
                        pos += 2;
                    }
                    newEntityArc = CurrentSettings.BooleanValue(data[pos++]);

                    // The radius, arc length and delta controls (the three after the arc flag) are
                    // enabled only in arc mode.
                    InputForm.EnableControl(pos, 0, newEntityArc);
                    InputForm.EnableControl(pos + 1, 0, newEntityArc);
                    InputForm.EnableControl(pos + 2, 0, newEntityArc);
                    if (newEntityArc && trial == 1)
                    {
                        radius = App.PgmSet.DistanceValue(data[pos++]);
                        arclength = App.PgmSet.DistanceValue(data[pos++]);
                        delta = App.PgmSet.BearingValue(data[pos++]);
                    }
                    else
                    {
                        pos += 3;
                    }
                    // Arc length and delta are alternatives; with both non-zero the read stops
                    // here and, since pos has moved past delta, the error lands on the delta
                    // control.
                    if (newEntityArc && (!iszero(arclength) && !iszero(delta)))
                    {
                        throw new Exception("Only one parameter is required");
                    }

                    // The line flag enables only the length control that follows it.
                    enabled = CurrentSettings.BooleanValue(data[pos++]);
                    InputForm.EnableControl(pos, 0, enabled);
                    if (trial == 1)
                    {
                        length = App.PgmSet.DistanceValue(data[pos++]);
                    }
                    else
                    {
                        pos++;
                    }
                    // Marks a complete read; any exception leaves pos short of 99.
                    pos = 99;
                }
                catch (Exception ex)
                {
                    // Each value is read with pos++ before the parse that may throw, so pos - 1
                    // names the failing control.
                    ToolError(pos - 1, ex.Message);
                }
                finally
                {
                    // This check runs after success and after an error alike, but counts only when
                    // trial 1 read every value.
                    if (pos >= 99 && trial == 1)
                    {
                        ret = true;
                        for (int ii = 0; ii < 2; ii++)
                        {
                            if (clickPointNos[ii] == 0)
                            {
                                ret = false;
                            }
                        }
                        if (newEntityArc)
                        {
                            // Example: radius 10 with arc length 0 and delta 0 fails; radius 10
                            // with delta 90 passes; radius 0 fails whatever else is set.
                            if (iszero(radius))
                            {
                                ret = false;
                            }
                            else if ((iszero(arclength) && iszero(delta)))
                            {
                                ret = false;
                            }
                        }
                        else
                        {
                            if (iszero(length))
                            {
                                ret = false;
                            }
                        }
                        if (ret)
                        {
                            // Only commands whose name contains "Input" redraw the preview here.
                            if (data[0].Contains("Input"))
                            {
                                TrackerUpdate(drawArea, 3, new PointD(), 0, false);
                            }
                        }
                    }
                }
            }
            // After the arc flag (control 3) or the line flag (control 7) changes, focus moves on
            // to the first value it enables.
            if (data[0] == "InputChanged")
            {
                if (CurrentEditControl() == 3)
                {
                    InputSetFocusToControl(4);
                }
                else if (CurrentEditControl() == 7)
                {
                    InputSetFocusToControl(8);
                }
            }

            return ret;
        }

        //-------------------------------------------------------
        // Routines to make a new entity
        //-------------------------------------------------------
        //
        // Creates a new entity, given the required input data
        // 
        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            // Stores one segment from the form values, then loads the form with the new end pair
            // through InFormData, so the next segment can follow straight away with focus on the
            // length value set in nextstep.
            bool ret = false;
            string[] InFormData = new string[10];
            nextstep = 1;
            if (GetInputData(drawArea, data))
            {
                NewEntityBase thisPoint = GetPointEntryData(drawArea, data);
                // A request to jump to the toolbar abandons the store before anything is
                // calculated.
                if (thisPoint.JumpToToolBar)
                {
                    return false;
                }

                if (thisPoint != null)
                {
                    // coords holds the start in [0] and [1], the end in [2] and [3] and the centre
                    // in [4] and [5], as east/north pairs.
                    double[] coords = new double[6];
                    ret = CalcNewPoint(drawArea, coords, true, thisPoint, data, InFormData);
                }
            }
            if (ret)
            {
                clickPoints[0] = new PointI();
                clickPoints[1] = new PointI();
                if (ValidInputForm())
                {
                    // The form is marked complete and refocused before the new end pair is loaded
                    // into it.
                    InputSetStoreComplete(true);
                    if (nextstep != 1)
                    {
                        InputSetFocusToControl(CurrentStep = nextstep);
                    }
                    InputSetData(InFormData);
                }

                Tool.ClearStatusMessage(drawArea);
            }
            return ret;
        }
        private bool CalcNewPoint(DrawAreaControl drawArea, double[] coords, bool updateNow,
            NewEntityBase thisPoint, string[] data, string[] dataout)
        {
            // Works out the next segment into coords and, when updateNow is true, stores it; with
            // updateNow false it only computes, which is how TrackerUpdate previews. fpts[0] and
            // fpts[1] are the first and second points, fpts[2] the centre of the arc being
            // continued, and the new segment always starts at fpts[1]. The command name in data[0]
            // and fromEntityArc pick one of four cases. Returns true only when a case completed,
            // so an unknown point or a failed CheckNewArc gives false.
            bool ret = true;
            bool completed = false;
            MCfilept[] fpts = new MCfilept[3];
            double brg1 = 0;
            double brg2 = 0;
            double brg = 0;
            double chord = 0;
            double localRadius = radius;

            // Both direction points must be found in the file; if either is not, no case runs.
            for (int ii = 0; ii < 2; ii++)
            {
                fpts[ii] = drawArea.mcd.GetFilePoint(clickPointNos[ii]);
                if (fpts[ii] == null)
                {
                    ret = false;
                }
            }
            // The centre is looked up only when a number is held; 0 means there is no arc to
            // continue from.
            if (clickPointNos[2] > 0)
            {
                fpts[2] = drawArea.mcd.GetFilePoint(clickPointNos[2]);
                if (fpts[2] == null)
                {
                    ret = false;
                }
            }

            // Continuing an arc needs its centre; without one no case runs.
            if (fromEntityArc && ret)
            {
                if (fpts[2] != null)
                {
                    polar(fpts[1].east - fpts[2].east, fpts[1].north - fpts[2].north, ref brg1, ref chord);
                }
                else
                {
                    ret = false;
                }
            }

            if (ret)
            {
                // Arc after a line or plain points: the arc is tangent to the bearing from the
                // first to the second point.
                if (ret && !fromEntityArc && data[0].Contains("NewArc"))
                {
                    // Calcuate the new arc
                    double eastChord = 0;
                    double northChord = 0;
                    if (updateNow)
                    {
                        // Add the start and new point to the prefs as defaults
                        thisPoint.DefaultCode = "ARCTAN";
                    }

                    // calculate the circle centre, start by getting the bearing from first to second point
                    polar(fpts[1].east - fpts[0].east, fpts[1].north - fpts[0].north, ref brg1, ref chord);
                    // brg1 is the direction of travel turned back by 90 degrees. Example: radius
                    // -10 sets arcLeft and puts the centre 10 along brg1 from the second point;
                    // radius 10 puts it 10 along the opposite bearing.
                    brg1 = degrees(brg1 - 90);
                    if (localRadius < 0)
                    {
                        arcLeft = true;
                        localRadius = -localRadius;
                    }
                    else
                    {
                        arcLeft = false;
                    }
                    // A negative distance reverses the bearing in coord, which is how one brg1
                    // serves both sides.
                    SurveyMaths.coord(brg1, arcLeft ? localRadius : -localRadius, ref eastChord, ref northChord);
                    coords[4] = fpts[1].east + eastChord;
                    coords[5] = fpts[1].north + northChord;

                    // Arc properties may be specified
                    double circleLength = localRadius * 2.0 * Math.PI;
                    // Rejects an arc length longer than the full circle or a delta over 360 before
                    // anything is drawn.
                    ret = CheckNewArc(drawArea, circleLength, updateNow);

                    if (ret)
                    {
                        // this always goes clockwise, but can start left or right goined the line
                        coords[0] = fpts[1].east;
                        coords[1] = fpts[1].north;
                        NewArc(drawArea, data, dataout, coords, circleLength, arcLeft, brg1,
                            thisPoint, fpts[1], updateNow, localRadius);
                        completed = true;
                        nextstep = 5;
                    }
                }
                else if (ret && fromEntityArc && data[0].Contains("NewArc"))
                {
                    // Calcuate the new arc
                    double eastChord = 0;
                    double northChord = 0;
                    double localbrg2 = 0;
                    if (updateNow)
                    {
                        // Add the start and new point to the prefs as defaults
                        thisPoint.DefaultCode = "ARCTAN";
                    }

                    // calculate the circle centre, start by getting the bearing from first to second point
                    polar(fpts[1].east - fpts[2].east, fpts[1].north - fpts[2].north, ref localbrg2, ref brg2);

                    // localbrg2 is the bearing from the old centre to the second point; brg2 only
                    // receives the distance. The two 90-degree turns below net to brg1 = localbrg2
                    // for a clockwise old arc and localbrg2 plus or minus 180 otherwise, whatever
                    // the sign, so only arcLeft and the radius sign differ between the inner
                    // cases.
                    if (arcSelectedClockwise)
                    {
                        if (localRadius < 0)
                        {
                            brg1 = degrees(localbrg2 + 90);
                        }
                        else
                        {
                            brg1 = degrees(localbrg2 - 90);
                        }
                        if (localRadius < 0)
                        {
                            brg1 = degrees(brg1 - 90);
                            arcLeft = true;
                            localRadius = -localRadius;
                        }
                        else
                        {
                            brg1 = degrees(brg1 + 90);
                            arcLeft = false;
                        }
                    }
                    else
                    {
                        if (localRadius < 0)
                        {
                            brg1 = degrees(localbrg2 - 90);
                        }
                        else
                        {
                            brg1 = degrees(localbrg2 + 90);
                        }
                        if (localRadius < 0)
                        {
                            brg1 = degrees(brg1 - 90);
                            arcLeft = true;
                            localRadius = -localRadius;
                        }
                        else
                        {
                            brg1 = degrees(brg1 + 90);
                            arcLeft = false;
                        }
                    }
                    // Example: after a clockwise old arc, radius 10 puts the new centre 10 from
                    // the second point towards the old centre and radius -10 puts it 10 away from
                    // it; an anticlockwise old arc reverses this.
                    SurveyMaths.coord(brg1, arcLeft ? localRadius : -localRadius, ref eastChord, ref northChord);
                    coords[4] = fpts[1].east + eastChord;
                    coords[5] = fpts[1].north + northChord;

                    // Arc properties may be specified
                    double circleLength = localRadius * 2.0 * Math.PI;
                    ret = CheckNewArc(drawArea, circleLength, updateNow);

                    if (ret)
                    {
                        // this always goes clockwise, but can start left or right goined the line
                        coords[0] = fpts[1].east;
                        coords[1] = fpts[1].north;
                        NewArc(drawArea, data, dataout, coords, circleLength, arcLeft, brg1,
                            thisPoint, fpts[1], updateNow, localRadius);
                        completed = true;
                        nextstep = 5;
                    }
                }
                else if (ret && fromEntityArc && data[0].Contains("NewLine"))
                {
                    // Calcuate the new line
                    double eastChord = 0;
                    double northChord = 0;
                    double localbrg2 = 0;
                    if (updateNow)
                    {
                        // Add the start and new point to the prefs as defaults
                        thisPoint.DefaultCode = "LINETAN";
                    }

                    // Get the bearing from the arc centre to the arc end point
                    polar(fpts[1].east - fpts[2].east, fpts[1].north - fpts[2].north, ref localbrg2, ref brg2);

                    // Line is tangent to arc, so adjust depending on which side it left or right on
                    double check = 1;
                    // The line runs at localbrg2 + 90 for a clockwise old arc and localbrg2 - 90
                    // otherwise, square to the radius at the second point, so it is tangent there.
                    if (arcSelectedClockwise)
                    {
                        brg1 = degrees(localbrg2 + 90);
                    }
                    else
                    {
                        brg1 = degrees(localbrg2 - 90);
                    }
                    SurveyMaths.coord(brg1, length * check, ref eastChord, ref northChord);
                    coords[2] = fpts[1].east + eastChord;
                    coords[3] = fpts[1].north + northChord;

                    if (ret)
                    {
                        coords[0] = fpts[1].east;
                        coords[1] = fpts[1].north;
                        // The chord is the length of the new line from the arc end point.
                        polar(coords[2] - fpts[1].east, coords[3] - fpts[1].north, ref brg1, ref chord);

                        // The height is worked out from the second point over the new line's
                        // length (chord) before the line is stored.
                        if (updateNow)
                        {
                            thisPoint.CalculateHeight(drawArea, fpts[1], chord);
                            NewLine(drawArea, data, dataout, coords, thisPoint);
                        }
                        completed = true;
                        nextstep = 8;
                    }
                }
                else if (ret && !fromEntityArc && data[0].Contains("NewLine"))
                {
                    // Calcuate the new line
                    double eastChord = 0;
                    double northChord = 0;
                    if (updateNow)
                    {
                        // Add the start and new point to the prefs as defaults
                        thisPoint.DefaultCode = "LINETAN";
                    }

                    // Keeps the first-to-second bearing and runs length beyond the second point.
                    // Example: points (0,0) and (0,5) with length 3 give the end (0,8).
                    polar(fpts[1].east - fpts[0].east, fpts[1].north - fpts[0].north, ref brg, ref chord);
                    SurveyMaths.coord(brg, length, ref eastChord, ref northChord);
                    coords[2] = fpts[1].east + eastChord;
                    coords[3] = fpts[1].north + northChord;

                    if (ret)
                    {
                        coords[0] = fpts[1].east;
                        coords[1] = fpts[1].north;
                        if (updateNow)
                        {
                            thisPoint.CalculateHeight(drawArea, fpts[1], chord);
                            NewLine(drawArea, data, dataout, coords, thisPoint);
                        }
                        completed = true;
                        nextstep = 8;
                    }
                }

            }
            return completed;
        }

        private bool CheckNewArc(DrawAreaControl drawArea, double circleLength, bool updateNow)
        {
            // Example: radius 10 gives a circle of about 62.83, so an arc length of 70 fails, and
            // so does a delta of 400. Arc length is tested first, so only one message appears, and
            // it is shown only when storing; a preview fails silently.
            bool ret = true;
            if (arclength > circleLength || delta > 360)
            {
                if (updateNow)
                {
                    string message = "";
                    if (arclength > circleLength)
                    {
                        message = string.Format(PDN_Resources.GetString("mc.Error.Arc.Length"), App.PgmSet.DistanceText(circleLength));
                    }
                    else
                    {
                        message = string.Format(PDN_Resources.GetString("mc.Error.Arc.Delta"), App.PgmSet.DistanceText(delta));
                    }
                    MessageBox.Show(message);
                }
                ret = false;
            }
            return ret;
        }
        private void NewArc(DrawAreaControl drawArea, string[] data, string[] dataout, double[] coords, double circleLength, bool arcLeft, double brg, NewEntityBase thisPoint,
            MCfilept frompt, bool updateNow, double localRadius)
        {
            // Completes the arc from the centre already in coords[4] and [5] and the start in
            // coords[0] and [1], writing the end into coords[2] and [3]. When updateNow is true it
            // also adds the centre and end points and the arc entity in one undo step, and hands
            // the end pair on for the next segment.
            double eastChord = 0;
            double northChord = 0;
            double localDelta = delta;
            double localLength = arclength;

            // The sweep comes from arc length when one is given, otherwise the arc length comes
            // from delta. Example: radius 10 (circle 62.83) with arc length 15.708 gives
            // localDelta 90; delta 45 with no arc length gives localLength 7.854.
            if (!iszero(arclength))
            {
                double ratio = arclength / circleLength;
                localDelta = 360.0 * ratio;
            }
            else
            {
                localLength = (localDelta / 360.0) * circleLength;
            }
            // brg is the bearing used to place the centre, so the bearing from centre to end is
            // the one to the start minus localDelta when arcLeft and plus it otherwise.
            SurveyMaths.coord(degrees(brg + (arcLeft ? -localDelta : localDelta)),
                arcLeft ? -localRadius : localRadius, ref eastChord, ref northChord);
            coords[2] = coords[4] + eastChord;
            coords[3] = coords[5] + northChord;

            if (updateNow)
            {
                using (var uStack = UndoRedoManager.StartAndLock(drawArea.DrawingLock(), data[0]))
                {
                    // The flag is set only around adding the centre point and cleared before the
                    // end point is added with a height.
                    thisPoint.ArcCentrePointOrSkipHeight = true;
                    uint newNo = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, coords[4], coords[5], thisPoint, 0);
                    thisPoint.ArcCentrePointOrSkipHeight = false;

                    // Kept at once as the centre for the next segment.
                    clickPointNos[2] = newNo;
                    // Calcuate the height and add the arc point
                    thisPoint.CalculateHeight(drawArea, frompt, localLength);
                    // The end point takes the height just calculated from the second point over
                    // the arc length localLength.
                    uint no1 = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, coords[2], coords[3], thisPoint, 0);

                    Draw2PointArc newArc = null;
                    // Point 0 is the start when arcLeft and the new end otherwise, and point 1 is
                    // always the centre; OnMouseUp reads a picked arc whose direction ends at
                    // point 2 as not clockwise, which matches this order and the
                    // arcSelectedClockwise set below.
                    if (arcLeft)
                    {
                        newArc = new Draw2PointArc(drawArea, coords[0], coords[1], coords[2],
                            coords[3], coords[4], coords[5]);
                        newArc.SetPointNo(left, clickPointNos[1]);
                        newArc.SetPointNo(right, newNo);
                        newArc.SetPointNo(2, no1);
                    }
                    else
                    {
                        newArc = new Draw2PointArc(drawArea, coords[2], coords[3], coords[0], coords[1],
                            coords[4], coords[5]);
                        newArc.SetPointNo(2, clickPointNos[1]);
                        newArc.SetPointNo(right, newNo);
                        newArc.SetPointNo(left, no1);
                    }

                    // Draw the arcs and points
                    newArc.AddObjectToDrawingAndMC();

                    // Prepare for the next arc
                    dataout[0] = App.PgmSet.IntegerText(clickPointNos[1]);
                    dataout[1] = App.PgmSet.IntegerText(no1);
                    // The arc just drawn becomes the source of the next segment. Its ends are
                    // stored in clickPointNos[0] and [1] as the form shows them, its centre in
                    // clickPointNos[2], and its sense is the opposite of arcLeft.
                    clickPointNos[0] = clickPointNos[1];
                    clickPointNos[1] = no1;
                    fromEntityArc = true;
                    arcSelectedClockwise = !arcLeft;
                    UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                }

                drawArea.PostCommandReDrawAllDelay();
            }

        }

        private void NewLine(DrawAreaControl drawArea, string[] data, string[] dataout, double[] coords, NewEntityBase thisPoint)
        {
            // Adds the end point and a line from the second point to it in one undo step. The new
            // pair goes to the form through dataout while clickPointNos[0] and [1] stay as they
            // were; clearing the centre and fromEntityArc makes the next segment continue as from
            // a line.
            using (var uStack = UndoRedoManager.StartAndLock(drawArea.DrawingLock(), data[0]))
            {
                uint newNo = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, coords[2], coords[3], thisPoint, 0);

                DrawLine newLine = null;
                newLine = new DrawLine(drawArea, coords[0], coords[1], coords[2], coords[3]);

                // The line is linked by number to the second point and the new end point.
                CreateNewUniqueLine(newLine, clickPointNos[1], newNo);

                // Prepare for the next arc
                dataout[0] = App.PgmSet.IntegerText(clickPointNos[1]);
                dataout[1] = App.PgmSet.IntegerText(newNo);
                clickPointNos[2] = 0;
                fromEntityArc = false;
                UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
            }
            drawArea.PostCommandReDrawAllDelay();
        }

        //--------------------------------------------------------
        // Routines that handle the mouse and provide tracking
        //--------------------------------------------------------
        //
        // Handler for the left mouse button release event
        // 	
        public override void OnMouseUp(DrawAreaControl drawArea,
            MouseEventArgs e)
        {
            // Fills the form from a click according to the step: step 1 picks a point or a whole
            // line or arc, step 2 the second point, and steps 4, 5 and 8 copy radius, arc length
            // or line length from a picked entity. InputsData uses zero-based form positions, so
            // step n writes index n - 1.
            PointD wpt = drawArea.BackTrackMouseD(e.Location);
            PointI ppt = new PointI(e.Location);
            string[] InputsData = new string[10];

            SetCurrentEditControl(-1, true);
            TrackerReset(drawArea);
            if (CurrentStep == 1)
            {
                // A direct point snap takes priority over entity snaps, and any held centre is
                // dropped.
                clickPointNos[left] = SnapGuidePoint(drawArea, ppt, ref wpt, false, true);
                clickPointNos[2] = 0;

                if (!BreakCurrentAction)
                {
                    if (clickPointNos[left] != 0)
                    {
                        // Snapped directly to a point, even if it is an unconnected line or arc end
                        InputsData[CurrentStep - 1] = App.PgmSet.IntegerText(clickPointNos[left]);
                        InputDataKey = 0;
                        fromEntityArc = false;
                        NextStep();
                        // From here mouse moves draw a rubber-band line from this point until the
                        // next TrackerReset.
                        TargetLineTracker = true;
                    }
                    else
                    {
                        Entity thisEntity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
                        if (thisEntity != null)
                        {
                            double brg = 0;
                            double dist = 0;
                            // Snapped to a entity, ensure the points are correct for an entity going right
                            clickPointNos[left] = thisEntity.GetPointNo(0);
                            clickPointNos[right] = thisEntity.GetPointNo(1);
                            clickPointNos[2] = 0;
                            CheckDirection(drawArea, wpt, ref clickPointNos[left], ref clickPointNos[right], ref brg, ref dist);

                            InputsData[CurrentStep - 1] = App.PgmSet.IntegerText(clickPointNos[left]);
                            InputsData[CurrentStep] = App.PgmSet.IntegerText(clickPointNos[right]);
                            InputDataKey = 0;
                            fromEntityArc = false;
                            NextStep();
                            NextStep();
                        }
                        else
                        {
                            thisEntity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(Draw2PointArc));
                            if (thisEntity != null)
                            {
                                double brg = 0;
                                double dist = 0;
                                // Snapped to a entity, ensure the points are correct for an entity going right
                                clickPointNos[left] = thisEntity.GetPointNo(0);
                                // For an arc, points 0 and 2 are the ends and point 1 the centre.
                                clickPointNos[right] = thisEntity.GetPointNo(2);
                                clickPointNos[2] = thisEntity.GetPointNo(1);
                                CheckDirection(drawArea, wpt, ref clickPointNos[left], ref clickPointNos[right], ref brg, ref dist);
                                // If the pair ends on point 2 the arc is taken as anticlockwise,
                                // otherwise as clockwise.
                                arcSelectedClockwise = (clickPointNos[right] == thisEntity.GetPointNo(2)) ? false : true;

                                InputsData[CurrentStep - 1] = App.PgmSet.IntegerText(clickPointNos[left]);
                                InputsData[CurrentStep] = App.PgmSet.IntegerText(clickPointNos[right]);
                                InputDataKey = 0;
                                fromEntityArc = true;
                                NextStep();
                                NextStep();
                            }
                        }
                    }
                }
            }
            else if (CurrentStep == 2)
            {
                // Step 2 snaps only to points; when none is found an error is shown and the step
                // stays.
                clickPointNos[right] = SnapGuidePoint(drawArea, ppt, ref wpt, false);
                if (!BreakCurrentAction)
                {
                    if (clickPointNos[right] == 0)
                    {
                        InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");
                    }
                    else
                    {
                        InputsData[CurrentStep - 1] = App.PgmSet.IntegerText(clickPointNos[right]);
                        InputDataKey = 0;
                        fromEntityArc = false;
                        NextStep();
                    }
                }
            }
            else if (CurrentStep == 4)
            {
                // Step 4 copies a picked arc's radius: CheckDirection returns the distance between
                // its point 0 and its centre (point 1) into radius, which is written to the radius
                // control (index 3).
                Entity thisEntity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(Draw2PointArc));
                if (thisEntity != null)
                {
                    double brg = 0;
                    uint pt1 = thisEntity.GetPointNo(0);
                    uint pt2 = thisEntity.GetPointNo(1);
                    // Snapped to a entity, ensure the points are correct for an entity going right
                    CheckDirection(drawArea, wpt, ref pt1, ref pt2, ref brg, ref radius);
                    InputsData[3] = App.PgmSet.DistanceTextLong(radius);
                    InputDataKey = 0;
                    NextStep();
                }
            }
            else if (CurrentStep == 5)
            {
                // Step 5 copies an arc length from a picked arc into the arc length control (index
                // 4); this step does not advance.
                Entity thisEntity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(Draw2PointArc));
                if (thisEntity != null)
                {
                    double dist = 0;
                    double brg1 = 0;
                    double chordLength = 0;
                    double brgend = 0;
                    double brgstart = 0;
                    MCfilept centre = null;
                    MCfilept start = null;
                    MCfilept end = null;
                    if (thisEntity.GetMCPointVertices(ref centre, ref start, ref end))
                    {
                        polar(start.east - centre.east, start.north - centre.north, ref brg1, ref chordLength);
                        // A start point lying on the centre is taken as a full circle, and the
                        // length becomes the circumference from the centre-to-end distance.
                        bool isCircle = iszero(chordLength);
                        polar(centre.east - end.east, centre.north - end.north, ref brgstart, ref dist);
                        polar(start.east - end.east, start.north - end.north, ref brgend, ref chordLength);
                        double av = ((dist + chordLength) / 2.0);
                        if (isCircle)
                        {
                            av = dist;
                        }
                        double angle = degrees(brgstart - brgend);
                        arclength = ((angle * 2.0 * Math.PI) * av) / 360.0;
                        if (isCircle)
                        {
                            arclength = dist * 2.0 * Math.PI;
                        }

                        InputsData[4] = App.PgmSet.DistanceTextLong(arclength);

                        InputDataKey = 0;
                    }
                }
			}
			else if (CurrentStep == 8)
			{
				// Step 8 copies a picked line's length into the length control (index 7); this
				// step does not advance.
				Entity thisEntity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
				if (thisEntity != null)
				{
					double brg = 0;
					uint pt1 = thisEntity.GetPointNo(0);
					uint pt2 = thisEntity.GetPointNo(1);
					// Snapped to a entity, ensure the points are correct for an entity going right
					CheckDirection(drawArea, wpt, ref pt1, ref pt2, ref brg, ref length);
					InputsData[7] = App.PgmSet.DistanceTextLong(length);
					InputDataKey = 0;
				}
			}

            if (ValidInputForm() && !BreakCurrentAction)
            {
                if (InputDataKey > -1)
                {
                    // Reaching step 3 after the point picks skips the arc flag: the step jumps to
                    // the radius (4) in arc mode or to the line length (8) in line mode.
                    InputSetData(InputsData);

                    // Move to the next set of data
                    if (CurrentStep == 3)
                    {
                        if (newEntityArc)
                        {
                            CurrentStep = 4;
                        }
                        else
                        {
                            CurrentStep = 8;
                        }
                    }
                }
                InputSetFocusToControl(false);
            }
            base.OnMouseUp(drawArea, e);
        }

        // Handler for mouse move events
        //
        public override void OnMouseMove(DrawAreaControl drawArea,
            MouseEventArgs e)
        {
            // CurrentStep follows whichever form control has focus, so snapping matches the value
            // being edited: points and lines for step 1, points for step 2, arcs for steps 4 and
            // 5, lines for step 8 and nothing otherwise.
            SetCursor(drawArea);

            PointD wpt = drawArea.BackTrackMouseD(e.Location);
            PointI ppt = new PointI(e.Location);
            CurrentStep = CurrentEditControl();
            if (CurrentStep == 1)
            {
                SnapGrid = SnapTypeAllowed.NoSnap;
                SnapPoint = SnapTypeAllowed.PointAndAllLinesSnap;
            }
            else if (CurrentStep == 2)
            {
                SnapGrid = SnapTypeAllowed.NoSnap;
                SnapPoint = SnapTypeAllowed.PointSnap;

                if (TargetLineTracker)
                {
                    // The rubber-band entity is created once, starting at the first point's
                    // position.
                    if (CurrentEntity == null)
                    {
                        if (clickPointNos[left] >= 0)
                        {
                            MCfilept pt = drawArea.mcd.GetFilePoint(clickPointNos[left]);
                            if ((pt != null) && pt.IsValid())
                            {
                                startPoint.Copy(pt.GetPointD());
                            }
                        }
                        TrackerUpdate(drawArea, 1, startPoint, clickPointNos[left]);
                    }
                    else if (CurrentEntity.GetPointNo(2) != clickPointNos[right] && clickPointNos[right] != 0)
                    {
                        MCfilept pt = drawArea.mcd.GetFilePoint(clickPointNos[right]);
                        if (pt != null)
                        {
                            CurrentEntity.SetPoint(0, clickPointNos[right], pt);
                        }
                    }
                }
            }
            else if (CurrentStep == 4 || CurrentStep == 5)
            {
                // The arcAlign;
                SnapGrid = SnapTypeAllowed.NoSnap;
                SnapPoint = SnapTypeAllowed.ArcSnap;
            }
            else if (CurrentStep == 8)
            {
                // The line align;
                SnapGrid = SnapTypeAllowed.NoSnap;
                SnapPoint = SnapTypeAllowed.LineSnap;
            }
            else
            {
                SnapGrid = SnapTypeAllowed.NoSnap;
                SnapPoint = SnapTypeAllowed.NoSnap;
            }
            // With no tracker entity the segment preview is redrawn on each mouse move.
            if (CurrentEntity == null || CurrentEntity.Deleted)
            {
                TrackerUpdate(drawArea, 3, new PointD(), 0, false);
            }

            if (TargetLineTracker)
            {
                SnapGuidePoint(drawArea, CurrentEntity, 1, ppt, ref wpt);
            }
            else
            {
                SnapGuidePoint(drawArea, ppt, ref wpt);
            }
            base.OnMouseMove(drawArea, e);
        }

        //---------------------------------------------------------
        // Preview drawing routines
        //---------------------------------------------------------
        /// <summary>
        ///       Remove feedback
        /// </summary>
        public override void TrackerReset(DrawAreaControl drawArea)
        {
            // Called at the start of each form read, click and preview redraw, so neither preview
            // nor rubber-band line outlives one event.
            TargetLineTracker = false;
            DestroyCurrentEntity();
            drawArea.GuideMng.ClearGuideEntities();
        }

        /// <summary>
        ///       Respond to tracking feedback
        /// </summary>
        public override void TrackerUpdate(DrawAreaControl drawArea, int handle,
            PointD clickPoint, uint snapptno, bool select)
        {
            // Show temporary feedback
            if ((handle == 3) && !TargetLineTracker)
            {
                // Handle 3 redraws the segment preview by running CalcNewPoint with updateNow
                // false and no point data, so nothing is stored and the output array stays
                // untouched; the command name set from newEntityArc picks the arc or line case.
                TrackerReset(drawArea);
                PointD pt1;
                PointD pt2;
                PointD pt3;
                double[] coords = new double[6];
                string[] nothing = new string[2];
                string[] nothing2 = new string[8];

                if (newEntityArc)
                {
                    nothing[0] = "NewArc";
                }
                else
                {
                    nothing[0] = "NewLine";
                }

                bool ret = CalcNewPoint(drawArea, coords, false, null, nothing, nothing2);

                if (ret && nothing[0] == "NewArc")
                {
                    // this always goes clockwise, but can start left or right goined the line
                    pt1 = new PointD(coords[0], coords[1]);
                    pt2 = new PointD(coords[4], coords[5]);
                    pt3 = new PointD(coords[2], coords[3]);

                    int start = 1;
                    int end = 2;

                    // The handle order matches how NewArc stores the arc: handle 1 is the start
                    // when arcLeft and the computed end otherwise, and handle 3 is the centre.
                    if (!arcLeft)
                    {
                        end = 1;
                        start = 2;

                        TrackerDraw2PointArc(drawArea, end, pt3, 0);
                        TrackerDraw2PointArc(drawArea, 3, pt2, 0);
                        TrackerDraw2PointArc(drawArea, start, pt1, 0);
                    }
                    else
                    {
                        TrackerDraw2PointArc(drawArea, start, pt1, 0);
                        TrackerDraw2PointArc(drawArea, 3, pt2, 0);
                        TrackerDraw2PointArc(drawArea, end, pt3, 0);
                    }
                }
                if (ret && nothing[0] == "NewLine")
                {
                    // this always goes clockwise, but can start left or right goined the line
                    pt3 = new PointD(coords[2], coords[3]);
                    pt1 = new PointD(coords[0], coords[1]);

                    // The line preview uses handle 1 for the start at the second point and handle
                    // 2 for the computed end.
                    TrackerDrawLine(drawArea, 1, pt1, 0, select, 0, 0);
                    TrackerDrawLine(drawArea, 2, pt3, 0, select, 0, 0);
                }
            }
            else if (TargetLineTracker)
            {
                // During step 2 the other handles move the rubber-band line.
                base.TrackerDrawLine(drawArea, handle, clickPoint);
            }
        }
    }
}
