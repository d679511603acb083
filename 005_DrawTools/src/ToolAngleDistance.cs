/*
 * A tool that adds a point at a given angle and distance from a start point, measuring the angle
 * from the direction of a reference point, and draws a line from the start point to it. The start
 * and reference points come from clicks or typed point numbers, and picking a line supplies both
 * at once. The angle and distance are typed or measured by clicking in steps 3 and 4. GetInputData
 * parses the form into angle and distance, CalcNewPoint turns them into coordinates, and NewEntity
 * commits the point and line. After each commit the new point becomes the start and the old start
 * becomes the reference, so entries chain.
 */
using System;
using JaltaRa;
using File_MCD;
using Base.Drawing;
using ControlBase.CaldeLin;
using ResourcesBase;
using DrawTools.App;

namespace DrawTools
{
    internal class ToolAngleDistance : ToolObject
    {
        /// <summary>
        /// Working angle and distance used by CalcNewPoint; set either by parsing the form in
        /// GetInputData or by mouse picks in steps 3 and 4 of OnMouseUp.
        /// </summary>
        private double angle, distance;

        public ToolAngleDistance(AppManager Appin, string data, int type) : base(Appin)
        {
            Ex = data;
            ToolType = type;
        }

        public override void Initial()
        {
            SnapPoint = SnapTypeAllowed.PointSnap;
            SnapGrid = SnapTypeAllowed.GridSnap;
            // Four input steps: start point, reference point, angle, distance; OnMouseUp and
            // OnMouseMove branch on these values.
            Steps = 4;
            AddFirstMenuName("Draw.AngleDistance");
            AllowNewPoint = false;
            UseExtendedDataEntry = true;
            AllowObjectSelectionMenu = true;
            base.Initial();
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);
            PointData.DefaultCode = "ANGLE";
            if (!ValidInputForm())
                InputForm = drawArea.FormFactory.CreateForm(ToolType);

            InputShow();

            // Switches are added only while the list is empty, so starting the tool again does not
            // add a second copy of each switch.
            if (Switches.Count == 0)
            {
                AddFormSwitch(drawArea, "10.Focus.On.Distance");
                AddFormSwitch(drawArea, "50.Enter.Point.Attributes");
            }
            ToolSetFocus(drawArea);
            InputForm.SendCommand("InputForm.InputChangedSendMessage");
        }


        /// <summary>
        /// Focus is released before the base cancel runs.
        /// </summary>
        public override bool ToolCancel(DrawAreaControl drawArea)
        {
            ToolSetFocusLost(drawArea);
            return base.ToolCancel(drawArea);
        }

        /// <summary>
        /// Object selection is passed on to the shared relay, and the method always returns false,
        /// so a selection never asks for a full redraw.
        /// </summary>
        public override bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint)
        {
            bool redrawAll = false;

            RelayObjectSelection(drawArea, obj);

            return redrawAll;
        }

        /// <summary>
        /// Returns true only when the form data parsed completely, which asks the caller to redraw.
        /// </summary>
        public override bool InputChanged(DrawAreaControl drawArea, string[] data)
        {
            bool redrawAll = false;
            if (GetInputData(drawArea, data))
            {
                redrawAll = true;
            }
            return redrawAll;
        }

        /// <summary>
        /// Form layout read here: data[0] is the command text, data[1] and data[2] are the start
        /// and reference point numbers, data[3] the angle and data[4] the distance. index is raised
        /// to 99 only after all four reads succeed, and the finally block uses that as its success
        /// test.
        /// </summary>
        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            bool redrawAll = false;
            int index = 0;
            // The old preview is cleared first so a failed parse leaves nothing stale on screen.
            TrackerReset(drawArea);
            index = 1;
            try
            {
                // index is incremented before PointValidation runs, so if this call throws, index
                // is 2 and ToolError reports field 1, the field just read; a bad angle likewise
                // reports field 3.
                PointValidation(drawArea, 0, data[index++], data[0]);
                PointValidation(drawArea, 1, data[index++], data[0]);
                string strAngle = data[index++];
                angle = App.PgmSet.BearingValue(strAngle);
                // AngleInput is only updated after the first committed entry, and only when the
                // angle text is not empty; it is true when the trimmed text has any characters.
                if (!string.IsNullOrEmpty(strAngle) && !FirstInput)
					AngleInput = strAngle.Trim().Length > 0;

                distance = App.PgmSet.DistanceValue(data[index++]);

                index = 99;
            }
            catch (Exception exp) { ToolError((index - 1), exp.Message); }
            finally
			{
					if (index >= 99)
					{
						// The preview is redrawn only for "Input" commands and only once the
						// cursor has moved past the point fields, since the preview needs both
						// points.
						if (AddToInputCompleteList(data) && data[0].Contains("Input") && CurrentEditControl() > 1)
							TrackerUpdate(drawArea, 3, new PointD(), clickPointNos[0], false);
						redrawAll = true;
                }
            }
            return redrawAll;
        }

        /// <summary>
        /// Only "NewLine" commands whose data parses commit anything. The new point is found from
        /// the current start and reference points, added as a world point and joined to the start
        /// by a new line inside one undo step. The point numbers are then shifted so the next entry
        /// continues from the new point. FirstInput is cleared after any parsed NewLine command,
        /// even when nothing was added.
        /// </summary>
        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool redrawAll = false;
            string[] pointDetailsOut = new string[10];

            if (data[0].Contains("NewLine") && GetInputData(drawArea, data))
            {
                NewEntityBase pd = GetPointEntryData(drawArea, data);

                if (pd.JumpToToolBar)
                    return false;

                // CalcNewPoint fills these with the east and north of the new point; valid is
                // false when either point is missing or the traverse fails, and then nothing is
                // added.
                double newte = 0, newtn = 0;
                bool valid = CalcNewPoint(drawArea, ref newte, ref newtn);


// New Point
                MCfilept fpf = drawArea.mcd.GetFilePoint(clickPointNos[0]);
                if (valid && fpf != null && pd != null)
                {
                    // Height of the new point is worked out from the start point and the entered
                    // distance.
                    pd.CalculateHeight(drawArea, fpf, distance);
                    using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), data[0]))
                    {
                        DrawLine dl = new DrawLine(drawArea, fpf.east, fpf.north, newte, newtn);
                        // Returns the number of the point found or added at the computed
                        // coordinates, which the line then uses as its end.
                        uint pointNo = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, newte, newtn, pd, 0);
                        CreateNewUniqueLine(dl, clickPointNos[0], pointNo);
                        
                        // Chaining: with start 10 and reference 5, a new point N gives start N and
                        // reference 10 for the next entry, so the following angle is turned from
                        // the line just drawn.
                        clickPointNos[1] = clickPointNos[0];
                        clickPointNos[0] = pointNo;
                        UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                    }

// End Point
                    if (ValidInputForm())
                    {
                        Tool.ClearStatusMessage(drawArea);
                        InputSetStoreComplete(true);
                        drawArea.GuideMng.ClearGuideEntities();
                        pointDetailsOut[0] = App.PgmSet.IntegerText(clickPointNos[0]);
                        pointDetailsOut[1] = App.PgmSet.IntegerText(clickPointNos[1]);
                        InputSetData(pointDetailsOut);
                        // Focus goes to the distance field (control 4) when the switch is on,
                        // otherwise to the angle field (control 3), ready for the next chained
                        // entry.
                        InputSetFocusToControl(GetSwitch("10.Focus.On.Distance") ? 4 : 3);
                    }

                    TrackerClearGuideEntities(drawArea);
                    redrawAll = true;
                    if (!IsDGS)
                        drawArea.PostCommandReDrawAllDelay();
                }
                FirstInput = false;
            }
            return redrawAll;
        }

        public override void TrackerReset(DrawAreaControl drawArea)
        {
            DestroyCurrentEntity();
            TrackerClearGuideEntities(drawArea);
            base.TrackerReset(drawArea);
        }

        /// <summary>
        /// Handle 3 is the preview of the computed point. It calculates the point, writes it into
        /// clickPoint, draws the line from the start point and a cross at the result, then falls
        /// through as handle 2 so the shared line drawing ends at that point. Other handles go
        /// straight to the shared line drawing.
        /// </summary>
        public override void TrackerUpdate(DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno, bool select)
        {
            switch (handle)
            {
                case 3:
                    double te = 0, tn = 0;

                    // Without both points or with a failed traverse there is nothing to preview,
                    // so no line is drawn at all.
                    if (!(CalcNewPoint(drawArea, ref te, ref tn)))
                        return;
                    new PointW(te, tn).CopyTo(clickPoint);
                    handle = 2;
                    MCfilept fpf = drawArea.mcd.GetFilePoint(clickPointNos[0]);
                    if (fpf != null)
                    {
                        PointD pd = new PointD(fpf.east, fpf.north);
                        base.TrackerDrawLine(drawArea, 1, pd, clickPointNos[0], select, clickPointNos[0], clickPointNos[1]);
                        TrackerDrawCross(drawArea, clickPoint);
                    }
                    break;
            }
            base.TrackerDrawLine(drawArea, handle, clickPoint, snapptno, select, clickPointNos[0], clickPointNos[1]);
        }

        /// <summary>
        /// Finds the bearing from the start point (clickPointNos[0]) to the reference point
        /// (clickPointNos[1]), adds the entered angle and traverses the entered distance from the
        /// start point. The start point's coordinates seed newte and newtn, and traverse moves
        /// them. Returns false if either point is missing or the traverse reports failure.
        /// </summary>
        private bool CalcNewPoint(DrawAreaControl drawArea, ref double newte, ref double newtn)
        {
            bool valid = false;
            MCfilept fpf = drawArea.mcd.GetFilePoint(clickPointNos[0]);
            MCfilept tpf = drawArea.mcd.GetFilePoint(clickPointNos[1]);
            if (fpf != null && tpf != null)
            {
                double reverseAngle = 0, reverseBearing = 0;
                SurveyMaths.polar(tpf.east - fpf.east, tpf.north - fpf.north, ref reverseAngle, ref reverseBearing);
                newte = fpf.east; newtn = fpf.north;
                if (SurveyMaths.traverse(reverseAngle + angle, distance, ref newte, ref newtn))
                    valid = true;
            }
            return valid;
        }

        public override void OnMouseUp(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
            PointD originalPoint = drawArea.BackTrackMouseD(e.Location);
            PointI offsetPoint = new PointI(e.Location);
            string[] pointDetailsOut = new string[10];

            TrackerReset(drawArea);

            SetCurrentEditControl(2, true);

            // Step 1 takes a start point, or, when no point is snapped, a line whose two points
            // become start and reference, skipping straight to step 3.
            if (CurrentStep == 1)
            {	// select start point / line
                InputDataKey = -1;
                clickPointNos[0] = SnapGuidePoint(drawArea, offsetPoint, ref originalPoint, false, true);
                if (NoPointSelected(clickPointNos[0]))
                {
                    Entity entity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
                    if (entity != null)
                    {
                        clickPointNos[0] = entity.GetPointNo(0);
                        clickPointNos[1] = entity.GetPointNo(1);
                        Start = false;
                        InputDataKey = CurrentStep = 3;
                        // Orders the two line points according to where the line was clicked, so
                        // the click position decides which end is the start.
                        CheckDirection(drawArea, originalPoint, ref clickPointNos[0], ref clickPointNos[1]);
                        pointDetailsOut[0] = App.PgmSet.IntegerText(clickPointNos[0]);
                        pointDetailsOut[1] = App.PgmSet.IntegerText(clickPointNos[1]);
                    }
                }
                // Only runs when no line was taken above, since taking a line sets InputDataKey to
                // 3.
                if (InputDataKey == -1 && ValidOrNewPointSelected(drawArea, clickPointNos[0]))
                {  // valid or New point selected
                    // A point number of 0 means a new point at the click position rather than an
                    // existing one.
                    if (clickPointNos[0] == 0)
                    {
                        originalPoint = SnapClickPoint(drawArea, originalPoint);

                        TrackerUpdate(drawArea, CurrentStep, originalPoint, clickPointNos[0]);
                    }

                    Start = NextStep();
                    CurrentStep = InputDataKey = 2;
                    pointDetailsOut[0] = App.PgmSet.IntegerText(clickPointNos[0]);
                }
                // On a failed pick DisplayMessage supplies InputDataKey, and the form is only
                // updated below when that key is not negative.
                if (NoValidOrNewPointSelected(drawArea, clickPointNos[0]))
                    InputDataKey = DisplayMessage(drawArea, "mc.Error.Point.Line.NotFound");

                if (ValidInputForm() && InputDataKey > -1)
                {
                    if (InputDataKey == 3 && GetSwitch("10.Focus.On.Distance"))
                        Start = NextStep();   // as we are going to skip input step 2 need to move focus before SetData
                    InputSetData(pointDetailsOut);
                    InputSetFocusToControl(false);
                    TrackerReset(drawArea);
                }
            }
            else if (CurrentStep == 2)
            {	// select end point
                // Step 2 takes the reference point; after it, one NextStep reaches the angle
                // field, or two reach the distance field when the focus switch is on.
                clickPointNos[1] = SnapGuidePoint(drawArea, offsetPoint, ref originalPoint, false, true);
                if (ValidOrNewPointSelected(drawArea, clickPointNos[1]))
                {
                    if (clickPointNos[1] == 0)
                        originalPoint = SnapClickPoint(drawArea, originalPoint);
                    TrackerUpdate(drawArea, CurrentStep, originalPoint, clickPointNos[1]);
                }
                if (NoValidOrNewPointSelected(drawArea, clickPointNos[1]))
                {
                    // DisplayMessage also sets RefreshInputForm, and when it does the rubber-band
                    // line is dropped.
                    InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound", -1, ref RefreshInputForm);
                    if (RefreshInputForm)
                        DestroyCurrentEntity();
                }
                if (ValidInputForm() && InputDataKey > -1)
                {
                    pointDetailsOut[0] = App.PgmSet.IntegerText(clickPointNos[0]);
                    pointDetailsOut[1] = App.PgmSet.IntegerText(clickPointNos[1]);
                    InputSetData(pointDetailsOut);
                    Start = NextStep();
                    if (GetSwitch("10.Focus.On.Distance"))
                        Start = NextStep();
                    InputSetFocusToControl(false);
                    TrackerReset(drawArea);
                }
            }
            else if (CurrentStep == 3)
            {	// Check angle and distance
                // Step 3 measures the angle from a picked point or line instead of typing it.
                uint snapPtNo = SnapGuidePoint(drawArea, offsetPoint, ref originalPoint, false);
                if (!BreakCurrentAction)
                {
                    double snapWindowX = 0, snapWindowY = 0;
                    GetSnapWorldCoordinates(drawArea, snapPtNo, originalPoint, ref snapWindowX, ref snapWindowY);

                    MCfilept fpf = drawArea.mcd.GetFilePoint(clickPointNos[0]);
                    MCfilept tpf = drawArea.mcd.GetFilePoint(clickPointNos[1]);

                    if (ValidInputForm() && fpf != null && tpf != null)
                    {
                        double angle1 = 0, reverseAngle = 0, reverseBearing = 0;
                        // reverseAngle is the bearing between the two chosen points, the baseline
                        // the picked direction is measured against.
                        GeometryTools.polar(tpf, fpf, ref reverseAngle, ref reverseBearing);

                        Entity entity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
                        if (entity != null && snapPtNo == 0)
                        {
                            uint entityPt1 = entity.GetPointNo(0);
                            uint entityPt2 = entity.GetPointNo(1);
                            // A clicked line with no snapped point gives its direction, oriented
                            // by where it was clicked; otherwise the direction from the start
                            // point to the snapped or grid position is used.
                            CheckDirection(drawArea, originalPoint, ref entityPt1, ref entityPt2, ref angle1, ref reverseBearing);
                        }
                        else
                        {
                            drawArea.LayerMng.SelectPoint(snapPtNo);
                            GeometryTools.polar(snapWindowX, snapWindowY, fpf, ref angle1, ref reverseBearing);
                        }
                        // The difference between the picked direction and the baseline becomes the
                        // angle, is kept for CalcNewPoint and written to form field 2.
                        double deltaAngle = SurveyMaths.degrees(angle1 - reverseAngle);
                        angle = deltaAngle;
                        pointDetailsOut[2] = App.PgmSet.BearingText(deltaAngle);
                        InputSetData(pointDetailsOut);
                        Start = NextStep();
                        InputSetFocusToControl(false);
                        TrackerReset(drawArea);
                    }
                }
            }
            else if (CurrentStep == 4)
            {	// Check distance 
                // Step 4 measures the distance: the length of a clicked line when no point is
                // snapped, otherwise the distance from the start point to the snapped or grid
                // position.
                uint snapPtNo = SnapGuidePoint(drawArea, offsetPoint, ref originalPoint, false);
                if (!BreakCurrentAction)
                {
                    double snapWindowX = 0, snapWindowY = 0;
                    GetSnapWorldCoordinates(drawArea, snapPtNo, originalPoint, ref snapWindowX, ref snapWindowY);
                    Entity entity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
                    if (entity != null && snapPtNo == 0)
                    {
                        MCfilept fpf1 = drawArea.mcd.GetFilePoint(entity.GetPointNo(0));
                        MCfilept tpf1 = drawArea.mcd.GetFilePoint(entity.GetPointNo(1));
                        if (ValidInputForm() && tpf1 != null && fpf1 != null)
                        {
                            double distance1 = 0, reverseDistance = 0;
                            GeometryTools.polar(fpf1, tpf1, ref reverseDistance, ref distance1);

                            distance = distance1;
                            pointDetailsOut[3] = App.PgmSet.DistanceTextLong(distance1);
                            InputSetData(pointDetailsOut);
                            InputSetFocusToControl(false);
                            TrackerReset(drawArea);
                        }
                    }
                    else
                    {
                        MCfilept fpf1 = drawArea.mcd.GetFilePoint(clickPointNos[0]);
                        if (ValidInputForm() && fpf1 != null)
                        {
                            double distance1 = 0, reverseAngle1 = 0;
                            GeometryTools.polar(snapWindowX, snapWindowY, fpf1, ref reverseAngle1, ref distance1);
                            distance = distance1;
                            pointDetailsOut[3] = App.PgmSet.DistanceTextLong(distance1);
                            InputSetData(pointDetailsOut);
                            InputSetFocusToControl(false);
                            TrackerReset(drawArea);
                        }
                    }
                }
            }
            ActivateInputForm(drawArea);
        }

        public override void OnMouseMove(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
            if (BreakCurrentAction)
                return;

            PointD originalPoint = drawArea.BackTrackMouseD(e.Location);
            PointI offsetPoint = new PointI(e.Location);

            // The step is read back from the form's current edit control, so typing into a field
            // and moving the mouse stay in step with each other.
            CurrentStep = CurrentEditControl();
            if (CurrentStep == 1)
            {	// select start point 
                SnapPoint = SnapTypeAllowed.PointAndLineSnap;
                SnapGrid = SnapTypeAllowed.NoSnap;
            }
            else if (CurrentStep == 2)
            {	// select end point
                SnapPoint = SnapTypeAllowed.PointSnap;
                SnapGrid = SnapTypeAllowed.NoSnap;
            }
            else if (CurrentStep == 3)
            {	// select start/end point
                SnapPoint = SnapTypeAllowed.PointAndLineSnap;
                SnapGrid = SnapTypeAllowed.GridSnap;
            }
            else if (CurrentStep == 4)
            {	// select start/end point
                SnapPoint = SnapTypeAllowed.PointAndLineSnap;
                SnapGrid = SnapTypeAllowed.GridSnap;
            }

            // Step 2 rubber-bands a line from the start point to the cursor; steps 1, 3 and 4 show
            // the computed-point preview, which draws nothing until both points exist.
            if (CurrentStep == 2)
            {
                TrackerDrawLineMouseMove(drawArea, offsetPoint, ref originalPoint, clickPointNos[0], clickPointNos[1]);
            }
            else if (CurrentStep == 1 || CurrentStep > 2)
            {
                TrackerUpdate(drawArea, 3, new PointD(), clickPointNos[0], false);
            }

            SnapGuidePoint(drawArea, offsetPoint, ref originalPoint);

            base.OnMouseMove(drawArea, e);
        }
    }
}
