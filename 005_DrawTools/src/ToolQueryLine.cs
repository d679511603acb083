/*
 * Reports the bearing, distance and layers between two points, plus the grade when heights allow.
 * The points come from two mouse picks, from typed numbers checked by GetInputData, or from
 * selecting a DrawLine. When the first pick snaps to no point, the pick falls back to snapping to
 * a line. LoadPointDetails does the measuring and fills the form slots. The fields remember the
 * last line picked, so its layer can be reported, and the last logged measurement, so the next one
 * can be compared with it. TrackerUpdate and OnMouseMove keep a rubber-band line between the
 * chosen points.
 */
using System;
using Base;
using File_MCD;
using JaltaRa;

namespace DrawTools
{
    /// <summary>
    /// clickPointNos[0] and [1] hold the from and to point numbers. The step in use is taken from
    /// the form's active edit control rather than counted against Steps.
    /// </summary>
    class ToolQueryLine : ToolObject
    {
        /// <summary>
        /// Layer and end point numbers of the last line picked by selection or by snapping, stored
        /// in the line's own order. CheckDirection may swap clickPointNos after these are stored,
        /// which is why LoadPointDetails matches the pair in either order.
        /// </summary>
        private string lineLayer;
        private uint lineFrom;
        private uint lineTo;

        /// <summary>
        /// saveix is zero until a baseline measurement has been stored, and is reset by cancel or a
        /// ClearInput command. saveb and saved hold the previous bearing and distance at index 0,
        /// the values each comparison log line measures against.
        /// </summary>
        private int saveix;
        private double[] saveb = new double[2];
        private double[] saved = new double[2];

        /// <summary>
        /// data sets the Ex mode string. Only "Query" mode creates an input form and steps through
        /// the picks.
        /// </summary>
        public ToolQueryLine(DrawTools.App.AppManager Appin, string data, int type) : base(Appin)
        {
            Ex = data;
            ToolType = type;
        }

        public override void Initial()
        {
            Steps = 99;
            AddFirstMenuName("Query.Line");
            // Point snapping is the starting mode. OnMouseMove switches it per step.
            SnapPoint = SnapTypeAllowed.PointSnap;
            AllowNewPoint = false;
            QueryTool = true;
            AllowObjectSelectionMenu = true;
            base.Initial();
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);
            {
                // A missing form is created only in Query mode, but the setup below runs whenever
                // any valid form exists.
                if (!ValidInputForm() && Ex == "Query")
                {
                    InputForm = drawArea.FormFactory.CreateForm(ToolType);
                }
                if (ValidInputForm())
                {
                    InputShow();
                    AddFormSwitch(drawArea, "10.Output.Message.Log", true);
                    AddFormSwitch(drawArea, "10.Comparision.Output.Message.Log", true);
                    AddFormSwitch(drawArea, "12.Show.Feet", true);
                    AddFormSwitch(drawArea, "12.Show.Links", true);
                    AddFormSwitch(drawArea, "Menu_Context_50.xml");
                    ToolSetFocus(drawArea);
                    // After the switches are registered and focus is set, the form is asked to
                    // send a message when its input changes.
                    InputForm.SendCommand("InputForm.InputChangedSendMessage");
                }
            }
        }

        public override bool ToolCancel(DrawAreaControl drawArea)
        {
            base.ToolCancel(drawArea);
            // Cancelling restarts the comparison chain, so the next logged line is stored as a new
            // baseline rather than compared.
            saveix = 0;
            // A full small redraw is requested only when a first point was chosen and a tracker
            // line exists.
            if ((clickPointNos[0] > 0 && CurrentEntity != null))
            {
                drawArea.ReDrawAllSmall();
            }
            ToolSetFocusLost(drawArea);
            return true;
        }

        public override void ToolSetFocus(DrawAreaControl dac)
        {
            base.ToolSetFocus(dac);
        }

        public override void ToolSetFocusLost(DrawAreaControl dac)
        {
            base.ToolSetFocusLost(dac);
            TrackerReset(dac);
        }

        public override bool InputChanged(DrawAreaControl drawArea, string[] data)
        {
            bool used = false;
            // Errors raised while parsing edited input do not move focus.
            FocusOnError = false;
            if (GetInputData(drawArea, data))
            {
                used = true;
            }
            // ClearInput resets the comparison baseline after the input has been parsed.
            if ((data[0] == "ClearInput"))
            {
                saveix = 0;
            }
            return used;
        }

        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            bool ret = false;
            int ptr = 1;
            // clickPointNos and trackerPoints are refreshed from the current tracker entity before
            // the typed fields are validated.
            if ((CurrentEntity != null))
            {
                CurrentEntity.GetTrackerData(clickPointNos, trackerPoints);
            }
            try
            {
                // data[1] and data[2] are the from and to fields. ptr++ advances before
                // validation, so ToolError gets the index of the failing field, and 99 marks
                // success. The return value of PointValidation is not assigned here.
                this.PointValidation(drawArea, 0, data[ptr++]);
                this.PointValidation(drawArea, 1, data[ptr++]);
                ptr = 99;
            }
            catch (Exception Ex)
            {
                this.ToolError(ptr - 1, Ex.Message);
            }
            finally
            {
                if ((ptr >= 99))
                {
                    // An InputChangedStart message is accepted without changing steps. Otherwise
                    // the step saved in LastCurrentStep is restored. In Query mode, a first point
                    // without a second advances to step two, and in any other case a command
                    // containing QueryLine destroys the tracker line.
                    if (data[0] != "InputChangedStart")
                    {
                        this.CurrentStep = this.LastCurrentStep;
                        if (Ex == "Query")
                        {
                            if ((clickPointNos[0] > 0 && clickPointNos[1] == 0))
                            {
                                this.NextStep();
                            }
                            else
                            {
                                if ((data[0].Contains("QueryLine")))
                                {
                                    DestroyCurrentEntity();
                                }
                            }
                        }
                    }
                    ret = true;
                }
            }
            return ret;
        }

        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool ret = false;
            string[] dataout = new string[10];
            // No command name is checked. Any input that validates is measured, and true is
            // returned.
            if (GetInputData(drawArea, data))
            {
                MCfilept pt1 = drawArea.mcd.GetFilePoint(clickPointNos[0]);
                MCfilept pt2 = drawArea.mcd.GetFilePoint(clickPointNos[1]);
                // A DrawLine is built between the two file points only when no tracker line exists
                // and both points were found.
                if (((CurrentEntity == null) && (pt1 != null) && (pt2 != null)))
                {
                    CurrentEntity = new DrawLine(drawArea);
                    CurrentEntity.SetPoint(Tool.LINE_FROM, clickPointNos[0], pt1);
                    CurrentEntity.SetPoint(Tool.LINE_TO, clickPointNos[1], pt2);
                    CurrentEntity.Invalidate();
                    CurrentEntity.AddNewGuideObject();
                }
                // LoadPointDetails runs with display on, so the query is logged. TrackerReset then
                // clears the guide entities and the current entity.
                LoadPointDetails(drawArea, clickPointNos[0], clickPointNos[1], dataout, true);
                TrackerReset(drawArea);
                if (ValidInputForm())
                {
                    InputSetData(dataout);
                    InputSetStoreComplete(true);
                    InputSetFocusToControl(1);
                }
                // CurrentStep is set back to 1, the first-point step that OnMouseUp handles.
                CurrentStep = 1;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Returns true when either point is a valid file point, so a single valid end still
        /// counts. The bearing, distance, layer text and log need both ends; k counts the valid
        /// ones.
        /// </summary>
        private bool LoadPointDetails(DrawAreaControl drawArea, uint ptno, uint ptnoto, string[] dataout, bool display)
        {
            bool ret = false;
            int k = 0;
            string fromLayer = "";
            string toLayer = "";
            double Bearing = 0;
            double Distance = 0;
            MCfilept pt1 = drawArea.mcd.GetFilePoint(ptno);
            if (((pt1 != null)))
            {
                if (((pt1.IsValid())))
                {
                    k = k + 1;
                    dataout[0] = ptno.ToString();
                    fromLayer = drawArea.LayerMng.GetLayerName(drawArea.LayerMng.FindLayer(ptno));
                    ret = true;
                    // trackerPoints receives each valid end's position, index 0 for the from point
                    // and 1 for the to point.
                    trackerPoints[0] = pt1.GetPointD();
                }
            }
            MCfilept pt2 = drawArea.mcd.GetFilePoint(ptnoto);
            if (((pt2 != null)))
            {
                if (((pt2.IsValid())))
                {
                    k = k + 1;
                    dataout[1] = ptnoto.ToString();
                    toLayer = drawArea.LayerMng.GetLayerName(drawArea.LayerMng.FindLayer(ptnoto));
                    ret = true;
                    trackerPoints[1] = pt2.GetPointD();
                }
            }
            if ((k == 2))
            {
                // polar takes the east and north differences from the from point to the to point,
                // and returns the bearing and distance through its ref arguments.
                SurveyMaths.polar(pt2.east - pt1.east, pt2.north - pt1.north, ref Bearing, ref Distance);
                dataout[2] = this.App.PgmSet.BearingText(Bearing);
                dataout[3] = GetFormattedDistance(Distance);
                // Layer text in slot 4. When the queried pair is the last picked line's ends in
                // either order, the line's layer is shown, with the point layers appended if
                // either differs: a line on Roads between points on Roads and Kerbs gives "Roads,
                // Pts: Roads, Kerbs". Otherwise one name is shown when both points share a layer,
                // or both names joined by a comma.
                if ((!string.IsNullOrEmpty(lineLayer)))
                {
                    if (((this.lineFrom == this.clickPointNos[0] & this.lineTo == this.clickPointNos[1]) | (this.lineFrom == this.clickPointNos[1] & this.lineTo == this.clickPointNos[0])))
                    {
                        dataout[4] = lineLayer;
                        if (!(fromLayer == lineLayer) | !(toLayer == lineLayer))
                        {
                            dataout[4] = dataout[4] + (", Pts: " + (fromLayer + (", " + toLayer)));
                        }
                    }
                    else if ((fromLayer == toLayer))
                    {
                        dataout[4] = fromLayer;
                    }
                    else
                    {
                        dataout[4] = fromLayer + (", " + toLayer);
                    }
                }
                else if ((fromLayer == toLayer))
                {
                    dataout[4] = fromLayer;
                }
                else
                {
                    dataout[4] = fromLayer + (", " + toLayer);
                }
                if (display)
                {
                    // Log text is built when either switch is on, but it is written to the job log
                    // only under the main switch. The comparison switch alone still stores the
                    // baseline and writes the comparison line.
                    if ((GetSwitch("10.Output.Message.Log") || GetSwitch("10.Comparision.Output.Message.Log")))
                    {
                        string ss = "";
                        string mess = "";
                        // Grade is rise over horizontal distance as a percent: a 1.5 rise over 30
                        // gives 0.05, which "{0:###.#}%" formats as "5%". Grade is added only when
                        // both points pass IsHeightValid against the null-height setting;
                        // otherwise the Log10 text without grade is used.
                        if (((pt2.IsHeightValid(this.App.PgmSet.NULLHeightWorld) && pt1.IsHeightValid(this.App.PgmSet.NULLHeightWorld))))
                        {
                            double gPerc = (pt2.height - pt1.height) / Distance;
                            ss = string.Format("{0:###.#}%", gPerc * 100);
                        }
                        if (string.IsNullOrEmpty(ss))
                        {
                            mess = string.Format(ResourcesBase.PDN_Resources.GetString("mc.Query.Line.Log10.Text"), this.App.PgmSet.IntegerText(clickPointNos[0]) + "/" + this.App.PgmSet.IntegerText(clickPointNos[1]), dataout[2], dataout[3]);
                        }
                        else
                        {
                            mess = string.Format(ResourcesBase.PDN_Resources.GetString("mc.Query.Line.Log20.Text"), this.App.PgmSet.IntegerText(clickPointNos[0]) + "/" + this.App.PgmSet.IntegerText(clickPointNos[1]), dataout[2], dataout[3], ss);
                        }
                        if ((GetSwitch("10.Output.Message.Log")))
                        {
                            drawArea.JobLogMng.WriteTabbedDateLine(mess);
                        }
                        // The bearing difference is passed through SurveyMaths.degrees, ddiff is
                        // the previous distance minus the current one, and frac is current over
                        // previous. For a previous 100.000 and a current 99.950 this gives 0.050
                        // and 0.9995. The current values then become the baseline.
                        if ((saveix > 0))
                        {
                            if ((GetSwitch("10.Comparision.Output.Message.Log")))
                            {
                                double idiff = SurveyMaths.degrees(Bearing - saveb[0]);
                                double ddiff = saved[0] - Distance;
                                double frac = Distance / saved[0];
                                mess = string.Format(ResourcesBase.PDN_Resources.GetString("mc.Query.Line.Comp.Log.Text"), this.App.PgmSet.BearingText(idiff), this.App.PgmSet.DistanceText(ddiff), this.App.PgmSet.NumberText(frac, 8));
                                drawArea.JobLogMng.WriteTabbedDateLine(mess);
                                saveb[0] = Bearing;
                                saved[0] = Distance;
                            }
                        }
                        else
                        {
                            // The first measurement after a reset only becomes the baseline, and
                            // nothing is compared.
                            saveb[0] = Bearing;
                            saved[0] = Distance;
                            saveix = saveix + 1;
                        }
                        // The console is started after any query that reaches the log branch.
                        this.PostCommand(drawArea, "Start.Console.True");
                    }
                }
            }
            return ret;
        }

        public override void TrackerReset(DrawAreaControl drawArea)
        {
            // Guide entities are cleared before the current tracker line is destroyed.
            TrackerClearGuideEntities(drawArea);
            DestroyCurrentEntity();
        }

        public override void TrackerUpdate(DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno)
        {
            // Handle 3 anchors the from end at the stored first point: startPoint and clickPoint
            // take its position, and it is then treated as handle 1. Handle 2 moves clickPoint
            // onto the to point. Handles 1 and 2 map to point-number slots 0 and 1.
            if ((handle == 3))
            {
                if ((clickPointNos[0] > 0))
                {
                    MCfilept pt1 = drawArea.mcd.GetFilePoint(clickPointNos[0]);
                    if (((pt1 != null)))
                    {
                        if (((pt1.IsValid())))
                        {
                            startPoint.Copy(pt1.GetPointD());
                            clickPoint.Copy(startPoint);
                        }
                    }
                }
                handle = 1;
            }
            else if ((handle == 2))
            {
                MCfilept pt2 = drawArea.mcd.GetFilePoint(clickPointNos[1]);
                if (((pt2 != null)))
                {
                    if (((pt2.IsValid())))
                    {
                        PointD  endPoint = pt2.GetPointD();
                        clickPoint.Copy(endPoint);
                    }
                }
            }
            if ((CurrentEntity == null))
            {
                // A zero-length DrawLine at clickPoint is created when no tracker line exists, so
                // the handle move below has an entity to act on.
                CurrentEntity = new DrawLine(drawArea, clickPoint, clickPoint);
                CurrentEntity.AddNewGuideObject();
            }
            CurrentEntity.SetPointNo(handle - 1, handle == 1 ? clickPointNos[0] : clickPointNos[1]);
            CurrentEntity.MoveHandleTo(clickPoint, handle);
            // When the cursor snapped to a point number that has a DrawPoint entity, that number
            // replaces the handle's point number. The point is selected only if its LayerID is
            // above 0.
            if ((snapptno > 0))
            {
                Entity obj = drawArea.LayerMng.FindEntity(snapptno, typeof(DrawPoint));
                if ((obj != null))
                {
                    if (obj.LayerID > 0)
                    {
                        drawArea.LayerMng.SelectObject(obj);
                    }
                    CurrentEntity.SetPointNo(handle - 1, snapptno);
                }
            }
        }

        public override bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint)
        {
            bool ret = false;
            string[] dataout = new string[32];
            // Only the exact DrawLine type is handled here. Other entities are passed on through
            // RelayObjectSelection.
            if ((obj.GetType() == typeof(DrawLine)))
            {
                DrawLine drawLine = (DrawLine)obj;
                // The line's layer and own end order are stored before CheckDirection, using
                // IsDGS, may reorder clickPointNos by ref.
                lineLayer = drawArea.LayerMng.GetLayerName(obj.LayerID);
                lineFrom = clickPointNos[0] = drawLine.GetPointNo(Tool.LINE_FROM);
                lineTo = clickPointNos[1] = drawLine.GetPointNo(Tool.LINE_TO);
                CheckDirection(drawArea, ref clickPointNos[0], ref clickPointNos[1], this.IsDGS);
                // Display is on, so selecting a line logs it and may compare it with the previous
                // query. Returns false on every path.
                if (LoadPointDetails(drawArea, clickPointNos[0], clickPointNos[1], dataout, true))
                {
                    if ((this.ValidInputForm()))
                    {
                        InputSetData(dataout);
                        InputSetFocusToControl(1);
                        return ret;
                    }
                }
            }
            else
            {
                RelayObjectSelection(drawArea, obj);
            }
            return ret;
        }

        public override void OnMouseUp(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
            PointD clickPoint = drawArea.BackTrackMouseD(e.Location);
            PointI screenPoint = new PointI(e.Location);
            // The tracker is cleared before every pick, and the current edit control is set to 2
            // first.
            TrackerReset(drawArea);
            string[] dataout = new string[10];
            bool notfound = false;
            SetCurrentEditControl(2, true);
            if ((CurrentStep == 1))
            {
                // Step 1: a snapped point number starts a rubber-band line at the click and
                // advances to step two. Slots 2–4 read "null" until the second point is known.
                clickPointNos[0] = SnapGuidePoint(drawArea, screenPoint, ref clickPoint, false, true);
                if ((!(this.BreakCurrentAction)))
                {
                    if ((clickPointNos[0] != 0))
                    {
                        startPoint.Copy(clickPoint);
                        CurrentEntity = new DrawLine(drawArea, clickPoint, clickPoint);
                        CurrentEntity.AddNewGuideObject();
                        dataout[0] = this.App.PgmSet.IntegerText(clickPointNos[0]);
                        dataout[2] = "null";
                        dataout[3] = "null";
                        dataout[4] = "null";
                        NextStep();
                    }
                    else if ((clickPointNos[0] == 0))
                    {
                        // No point under the cursor, so a line is tried instead. A hit fills both
                        // ends and remembers the line for the layer report. The ends are then
                        // ordered by the click position and measured at once with logging.
                        // InputDataKey 1 sends focus to the first field.
                        Entity obj = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
                        if ((obj != null))
                        {
                            drawArea.LayerMng.SelectObject(obj);
                            GuideEntitySelected = true;
                            clickPointNos[0] = obj.GetPointNo(0);
                            clickPointNos[1] = obj.GetPointNo(1);
                            lineLayer = drawArea.LayerMng.GetLayerName(obj.LayerID);
                            lineFrom = clickPointNos[0];
                            lineTo = clickPointNos[1];
                            CheckDirection(drawArea, clickPoint, ref clickPointNos[0], ref clickPointNos[1]);
                            InputDataKey = 1;
                            if ((!LoadPointDetails(drawArea, clickPointNos[0], clickPointNos[1], dataout, true)))
                            {
                                notfound = true;
                            }
                        }
                        else
                        {
                            notfound = true;
                        }
                        // Either no line or a failed measurement shows an error and stores its
                        // returned key. A negative key skips the form data and moves focus off the
                        // controls.
                        if (notfound)
                        {
                            InputDataKey = DisplayMessage(drawArea, ResourcesBase.PDN_Resources.GetString("mc.Error.Point.Line.NotFound"));
                        }
                    }
                    if ((this.ValidInputForm()))
                    {
                        if ((this.InputDataKey > -1))
                        {
                            this.InputSetData(dataout);
                            InputSetFocusToControl(InputDataKey);
                        }
                        else
                        {
                            this.InputSetFocusToControl(false);
                        }
                    }
                }
            }
            else if ((CurrentStep == 2))
            {
                clickPointNos[1] = SnapGuidePoint(drawArea, screenPoint, ref clickPoint, false, true);
                if ((!(this.BreakCurrentAction)))
                {
                    // Step 2: the second pick is measured without logging. A zero point number
                    // short-circuits the check and shows the point-not-found message.
                    if ((clickPointNos[1] == 0 || !this.LoadPointDetails(drawArea, clickPointNos[0], clickPointNos[1], dataout, false)))
                    {
                        InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");
                    }
                    if ((this.ValidInputForm()))
                    {
                        if (this.InputDataKey > -1)
                        {
                            // With a usable key, the tracker's to end moves to the click, both
                            // numbers are written with IntegerText, and the form is told to Store.
                            if ((CurrentEntity != null))
                            {
                                CurrentEntity.MoveHandleTo(clickPoint, Tool.ToPointHandleLine);
                            }
                            dataout[0] = this.App.PgmSet.IntegerText(clickPointNos[0]);
                            dataout[1] = this.App.PgmSet.IntegerText(clickPointNos[1]);
                            this.InputSetData(dataout);
                            this.InputForm.SendCommand("InputForm.Store");
                            // startPoint takes the click position only while Start is false.
                            if ((!(this.Start)))
                            {
                                this.startPoint.Copy(clickPoint);
                            }
                        }
                        this.InputSetFocusToControl(false);
                        // CurrentEntity is set to null after each second pick when a form exists.
                        this.CurrentEntity=null;
                    }
                }
            }
            base.OnMouseUp(drawArea, e);
        }

        public override void OnMouseMove(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
            PointD clickPoint = drawArea.BackTrackMouseD(e.Location);
            PointI screenPoint = new PointI(e.Location);
            // The active edit control sets the step on each move, and step 2 means the to point is
            // being chosen.
            this.CurrentStep = CurrentEditControl();
            CurrentEditControl();
            if ((this.CurrentStep == 2))
            {
                this.SnapPoint = SnapTypeAllowed.PointSnap;
                if ((CurrentEntity == null))
                {
                    // With no tracker line, TrackerUpdate with handle 3 rebuilds it from the first
                    // point's position.
                    this.TrackerUpdate(drawArea, 3, startPoint, clickPointNos[0]);
                }
                else
                {
                    uint fpno = CurrentEntity.GetPointNo(Tool.LINE_FROM);
                    // If the tracker's from point number differs from clickPointNos[0], is not the
                    // NEWPOINT value and a first point is set, the from end is moved onto that
                    // file point.
                    if ((fpno != clickPointNos[0] && fpno != this.App.PgmSet.NEWPOINT && clickPointNos[0] > 0))
                    {
                        MCfilept pt1 = drawArea.mcd.GetFilePoint(clickPointNos[0]);
                        if (((pt1 != null)))
                        {
                            CurrentEntity.SetPoint(Tool.LINE_FROM, clickPointNos[0], pt1);
                        }
                    }
                }
                // Snapping is applied to the to handle of the tracker line.
                this.SnapGuidePoint(drawArea, CurrentEntity, Tool.ToPointHandleLine, screenPoint, ref clickPoint);
            }
            else
            {
                // Outside step 2, a missing tracker line is rebuilt from both stored points, first
                // the from end and then the to end. Snapping then allows both points and lines.
                if ((CurrentEntity == null) && clickPointNos[0] > 0 && clickPointNos[1] > 0)
                {
                    this.TrackerUpdate(drawArea, 3, startPoint, clickPointNos[0]);
                    this.TrackerUpdate(drawArea, 2, startPoint, clickPointNos[1]);
                }
                this.SnapPoint = SnapTypeAllowed.PointAndLineSnap;
                this.SnapGuidePoint(drawArea, screenPoint, ref clickPoint);
            }
            base.OnMouseMove(drawArea, e);
        }
    }
}
