/*
 * Answers a query about an existing two-point arc. The arc is chosen in one of three ways: by
 * snapping to it with the mouse, by selecting it as an object, or by typing its from, to and
 * centre point numbers, which GetInputData validates into clickPointNos. Each route then calls
 * LoadPointDetails. That method looks the arc up by its from and to points. When it is given an
 * output array, it selects the arc, binds a TrackerQueryArc to it and, in Query mode, fills the
 * form slots and optionally the job log. The Ex string decides whether the form, the switches and
 * the results are produced at all.
 */
using System;
using Base;
using File_MCD;
using JaltaRa;

namespace DrawTools
{
    /// <summary>
    /// A single-step query tool. clickPointNos holds the from, to and centre point numbers at
    /// indices 0, 1 and 2 in every method here.
    /// </summary>
    class ToolQueryArc : ToolObject
    {
        /// <summary>
        /// data becomes Ex, the mode string compared with "Query" throughout. type is the form type
        /// later passed to FormFactory.CreateForm.
        /// </summary>
        public ToolQueryArc(DrawTools.App.AppManager Appin,string data, int type):base( Appin)
        {
            Ex = data;
            ToolType = type;
        }

        public override void Initial()
        {
            // Sets up a one-step query that creates no new points and offers the object selection
            // menu. base.Initial runs after these flags are set.
            Steps = 1;
            AddFirstMenuName("Query.Arc");
            AllowNewPoint = false;
            QueryTool = true;
            AllowObjectSelectionMenu = true;
            base.Initial();
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);
            // Only in Query mode is a missing input form created and the log, context menu, feet
            // and links switches registered. Other modes skip all of this, including the focus
            // call.
            if (Ex == "Query")
            {
                if (!ValidInputForm())
                {
                    InputForm = drawArea.FormFactory.CreateForm(ToolType);
                }
                InputShow();
                AddFormSwitch(drawArea, "10.Output.Message.Log", true);
                AddFormSwitch(drawArea, "Menu_Context_50.xml");
                AddFormSwitch(drawArea, "12.Show.Feet", true);
                AddFormSwitch(drawArea, "12.Show.Links", true);
                base.ToolSetFocus(drawArea);
            }
        }

        public override bool ToolCancel(DrawAreaControl drawArea)
        {
            // Cancelling goes through ToolSetFocusLost, so the tracker entity is destroyed and the
            // status message cleared. The cancel is always reported as handled.
            base.ToolCancel(drawArea);
            ToolSetFocusLost(drawArea);
            return true;
        }

        public override void ToolReDraw(DrawAreaControl dac)
        {
            base.ToolReDraw(dac);
            {
                // After each redraw the form is asked to refresh its displayed input, but only
                // when a form exists.
                if (ValidInputForm())
                {
                    InputForm.SendCommand("InputForm.RefreshInput");
                }
            }
        }

        public override void ToolSetFocus(DrawAreaControl dac)
        {
            base.ToolSetFocus(dac);
            // Start is set on every focus gain. NewEntity sets the same flag, and OnMouseUp clears
            // it in Query mode.
            Start = true;
        }

        public override void ToolSetFocusLost(DrawAreaControl dac)
        {
            base.ToolSetFocusLost(dac);
            // Losing focus always runs this class's TrackerReset after the base handling.
            TrackerReset(dac);
        }

        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            bool ret = false;
            // ptr starts at 1 because data[0] carries the command name. Each data[ptr++] advances
            // ptr before PointValidation runs, so if validating data[2] throws, ptr is 3 and
            // ToolError receives 2, the index of the failing field. Setting ptr to 99 marks that
            // all three points passed.
            int ptr = 1;
            try
            {
                // data[1] is the from point, data[2] the to point and data[3] the centre, matching
                // the ARC_FROM, ARC_TO and ARC_CENTRE order used in SelectEntity.
                clickPointNos[0] = this.PointValidation(drawArea, 0, data[ptr++]);
                clickPointNos[1] = this.PointValidation(drawArea, 1, data[ptr++]);
                clickPointNos[2] = this.PointValidation(drawArea, 2, data[ptr++]);
                ptr = 99;
            }
            catch (Exception Ex)
            {
                this.ToolError(ptr - 1, Ex.Message);
            }
            finally
            {
                // The finally block checks the sentinel, so the input is queued as complete only
                // when every point validated. Any thrown error leaves ret false.
                if (ptr >= 99)
                {
                    ret = AddToInputCompleteList(data);
                }
            }
            return ret;
        }

        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool ret = false;
            string[] dataout = new string[10];
            // Acts only on the exact QueryArc command. Any other command returns false without
            // touching the form or the tracker.
            if ((data[0] == "QueryArc"))
            {
                if ((GetInputData(drawArea, data)))
                {
                    // dataout slots: 0–2 hold the point numbers, 3 the chord bearing, 4 the chord
                    // length, 5 the layer, 6 the radius and 7 the arc length.
                    ret = LoadPointDetails(drawArea, clickPointNos[0], clickPointNos[1], clickPointNos[2], dataout, true);
                    Start = true;
                    if (ValidInputForm())
                    {
                        InputSetData(dataout);
                        InputSetStoreComplete(true);
                        InputSetFocusToControl(1);
                    }
                    // The form is filled even when no arc matched, in which case slots 3–7 hold
                    // the text "null". The error message follows.
                    if (!ret)
                    {
                        global::Base.MessageBox.Show(ResourcesBase.PDN_Resources.GetString("mc.Error.ArcNotFound01"));
                    }
                    // The tracker arc is drawn from the typed input whether or not a matching arc
                    // entity was found.
                    this.TrackerDraw2PointArcAtInput(drawArea);
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns true only when the point lookup returns an array and a Draw2PointArc joining
        /// ptno to ptnoto exists. The centre number takes no part in the entity lookup. A null
        /// dataout turns the call into an existence check: the selection is cleared and the method
        /// returns before any tracker, selection or output work.
        /// </summary>
        private bool LoadPointDetails(DrawAreaControl drawArea, uint ptno, uint ptnoto, uint ptnomid, string[] dataout, bool display)
        {
            bool ret = false;
            // A null array from the point lookup ends the query as not found, before any entity
            // search.
            MCfilept[] pts = drawArea.mcd.GetFilePointsValidOnly(new uint[] { ptno, ptnoto, ptnomid });
            if ((pts == null))
            {
                return ret;
            }
            Entity o = drawArea.LayerMng.FindEntity(ptno, ptnoto, typeof(Draw2PointArc));
            if ((o != null))
            {
                drawArea.UnSelectAll();
                if ((dataout == null))
                {
                    return true;
                }
                // Point numbers are written with ToString here, while OnMouseUp writes the same
                // slots with IntegerText.
                dataout[1] = ptnoto.ToString();
                dataout[0] = ptno.ToString();
                dataout[2] = ptnomid.ToString();
                // The current tracker entity is destroyed before a new TrackerQueryArc is bound to
                // the found arc and its direction guides are added.
                TrackerReset(drawArea);
                AddTracker(new TrackerQueryArc(true));
                Tracker.CurrentEntity = o;
                Tracker.CheckDirectionAndAddGuides(drawArea);
                string layer = "";
                drawArea.LayerMng.SelectObject(o);
                if (Ex == "Query")
                {
                    layer = drawArea.LayerMng.GetLayerName(o.LayerID);
                    dataout[5] = layer;
                    // The chord and arc figures come from an ArcD built from the three file point
                    // positions, not from the entity. They are formatted with the program's
                    // bearing and distance settings.
                    ArcD ai = new ArcD(pts[0].GetPointD(), pts[1].GetPointD(), pts[2].GetPointD());
                    dataout[3] = this.App.PgmSet.BearingText(ai.ChordBearing);
                    dataout[4] = GetFormattedDistance(ai.ChordLength);
                    dataout[6] = GetFormattedDistance(ai.ArcRadius);
                    dataout[7] = GetFormattedDistance(ai.ArcLength);
                    // The log line needs both the log switch and display. The bitwise & evaluates
                    // both sides.
                    if ((GetSwitch("10.Output.Message.Log") & display))
                    {
                        string mess = string.Format(ResourcesBase.PDN_Resources.GetString("mc.Query.Arc.Log.Text"), this.App.PgmSet.IntegerText(clickPointNos[0]) + "/" + this.App.PgmSet.IntegerText(clickPointNos[1]) + "/" + this.App.PgmSet.IntegerText(ptnomid), dataout[3], dataout[4], dataout[6], dataout[7]);
                        drawArea.JobLogMng.WriteTabbedDateLine(mess);
                        drawArea.StartConsole();
                    }
                }
                return true;
            }
            else
            {
                // When no arc is found, the result slots 3–7 are set to the text "null" and slots
                // 0–2 are left as they were.
                if ((dataout != null))
                {
                    dataout[3] = dataout[4] = dataout[5] = dataout[6] = dataout[7] = "null";
                }
                return false;
            }
        }

        public override bool SelectEntity(DrawAreaControl drawArea, Entity objin, bool select, PointD clickPoint)
        {
            bool ret = false;
            string[] dataout = new string[32];
            // This is an exact type match, so subclasses of Draw2PointArc are relayed like any
            // other object.
            if ((objin.GetType() == typeof(Draw2PointArc)))
            {
                Draw2PointArc o = (Draw2PointArc)objin;
                clickPointNos[0] = o.GetPointNo(Tool.ARC_FROM);
                clickPointNos[2] = o.GetPointNo(Tool.ARC_CENTRE);
                clickPointNos[1] = o.GetPointNo(Tool.ARC_TO);
                // CheckDirection receives copies, so clickPointNos keeps the entity's own end
                // order. Only Reverse records the outcome of the direction check.
                uint p1 = clickPointNos[0];
                uint p2 = clickPointNos[1];
                Reverse = !CheckDirection(drawArea, ref p1, ref p2);
                if ((LoadPointDetails(drawArea, clickPointNos[0], clickPointNos[1], clickPointNos[2], dataout, true)))
                {
                    if ((ValidInputForm()))
                    {
                        InputSetData(dataout);
                        InputSetFocusToControl(1);
                        // Returns false on every path, including after a successful load.
                        return ret;
                    }
                }
            }
            else
            {
                RelayObjectSelection(drawArea, objin);
            }
            return ret;
        }

        public override void TrackerReset(DrawAreaControl drawArea)
        {
            // Destroys the current tracker entity and clears the status line for the draw area.
            DestroyCurrentEntity();
            Tool.ClearStatusMessage(drawArea);
        }

        public override void OnMouseUp(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
            PointD clickPoint = drawArea.BackTrackMouseD(e.Location);
            PointI screenPoint = new PointI(e.Location);
            string[] dataout = new string[10];
            SetCurrentEditControl(1, true);
            TrackerReset(drawArea);
            if (Ex == "Query")
            {
                // All three numbers are zeroed first, so a miss leaves 0 in every slot rather than
                // the previous arc's numbers.
                clickPointNos[0] = clickPointNos[1] = clickPointNos[2] = 0;
                Entity o = drawArea.LayerMng.SnapToAndSelectEntity(typeof(Draw2PointArc));
                if (o != null)
                {
                    clickPointNos[0] = o.GetPointNo(Tool.ARC_FROM);
                    clickPointNos[2] = o.GetPointNo(Tool.ARC_CENTRE);
                    clickPointNos[1] = o.GetPointNo(Tool.ARC_TO);
                }
                uint p1 = clickPointNos[0];
                uint p2 = clickPointNos[1];
                // Reverse is judged from the click position against the arc's from and to points.
                // Copies are passed so the stored order stays unchanged.
                Reverse = !this.CheckDirection(drawArea, clickPoint, ref p1, ref p2);
                // With a null dataout this is only an existence check, so nothing is logged or
                // filled here. A miss marks the input complete and stores the key returned by
                // DisplayMessage in InputDataKey, which gates the form update below.
                if (!this.LoadPointDetails(drawArea, clickPointNos[0], clickPointNos[1], clickPointNos[2], null, false))
                {
                    InputComplete = true;
                    InputDataKey = DisplayMessage(drawArea, "mc.Error.ArcNotFound01");
                }
            }
            if (Ex == "Query")
            {
                Start = false;
                dataout[0] = this.App.PgmSet.IntegerText(clickPointNos[0]);
                dataout[1] = this.App.PgmSet.IntegerText(clickPointNos[1]);
                dataout[2] = this.App.PgmSet.IntegerText(clickPointNos[2]);
            }
            // The form receives the numbers, a Store command and the reverse flag only when
            // InputDataKey is not negative. Focus leaves the edit controls in either case.
            if ((this.ValidInputForm() && !(this.BreakCurrentAction)))
            {
                if (this.InputDataKey > -1)
                {
                    this.InputSetData(dataout);
                    if (Ex == "Query")
                    {
                        this.InputForm.SendCommand("InputForm.Store");
                    }
                    this.InputForm.SendCommand("InputForm.SetReverse." + (this.Reverse ? "True" : "False"));
                }
                InputSetFocusToControl(false);
            }
            base.OnMouseUp(drawArea, e);
        }

        public override void OnMouseMove(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
            PointD clickPoint = drawArea.BackTrackMouseD(e.Location);
            PointI screenPoint = new PointI(e.Location);
            // The active edit control sets the step: control 1 snaps to points or arcs, 2 and 3 to
            // points only, and 4 to lines. Any other value keeps the previous snap settings.
            CurrentStep = CurrentEditControl();
            if ((CurrentStep == 1))
            {
                SnapPoint = SnapTypeAllowed.PointAndArcSnap;
                SnapGrid = SnapTypeAllowed.NoSnap;
            }
            else if ((CurrentStep == 2))
            {
                SnapPoint = SnapTypeAllowed.PointSnap;
                SnapGrid = SnapTypeAllowed.NoSnap;
            }
            else if ((CurrentStep == 3))
            {
                SnapPoint = SnapTypeAllowed.PointSnap;
                SnapGrid = SnapTypeAllowed.NoSnap;
            }
            else if ((CurrentStep == 4))
            {
                SnapPoint = SnapTypeAllowed.AllLinesSnap;
                SnapGrid = SnapTypeAllowed.NoSnap;
            }
            this.SnapGuidePoint(drawArea, screenPoint, ref clickPoint);
            // While no tracker entity exists and the typed input is complete, the tracker arc is
            // redrawn from that input on every move.
            if (this.CurrentEntity == null && this.IsInputComplete())
            {
                this.TrackerDraw2PointArcAtInput(drawArea);
            }
            base.OnMouseMove(drawArea, e);
        }
    }
}
