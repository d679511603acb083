/*
 * A query that measures how a chosen offset point lies relative to a line given by a start and an
 * end point, without changing the drawing. Clicks in OnMouseUp, or typed point numbers parsed by
 * GetInputData, fill clickPointNos with the offset point at index 2 and the line points at 0 and
 * 1. LoadPointDetails then adds a query tracker that draws guides and shares the form's output
 * array. It can also write the result to the job log. NewEntity runs after typed entry and returns
 * the tool to step 1 for the next query.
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
    internal class ToolQueryOffset : ToolObject
    {

        public ToolQueryOffset(AppManager Appin) : base(Appin) { }
        public ToolQueryOffset(AppManager Appin, string data, int type) : base(Appin) { Ex = data; ToolType = type; }

        public override void Initial()
        {
			Steps = 3;
            // ToolType is fixed here, replacing the value given to the three-argument constructor.
            ToolType = 29;
            AddFirstMenuName("Query.Offset");
            SnapPoint = SnapTypeAllowed.PointSnap;
            SnapGrid = SnapTypeAllowed.NoSnap;
            AllowNewPoint = false;
            QueryTool = true;
            AllowObjectSelectionMenu = true;
            base.Initial();
        }

        public override bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint)
        {
            bool redrawAll = false;

            RelayObjectSelection(drawArea, obj);

            return redrawAll;
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);
            if (!ValidInputForm())
                InputForm = drawArea.FormFactory.CreateForm(ToolType);

            InputShow();

            // The switches are added on every start with a default of true: log output, and
            // showing results in feet and in links.
            AddFormSwitch(drawArea, "10.Output.Message.Log", true);
            AddFormSwitch(drawArea, "12.Show.Feet", true);
            AddFormSwitch(drawArea, "12.Show.Links", true);
            ToolSetFocus(drawArea);
            InputForm.SendCommand("InputForm.InputChangedSendMessage");
        }

        /// <summary>
        /// Always returns true, whatever the base cancel returns.
        /// </summary>
        public override bool ToolCancel(DrawAreaControl drawArea)
        {
            base.ToolCancel(drawArea);
            ToolSetFocusLost(drawArea);
            return true;
        }

        /// <summary>
        /// Losing focus also clears the guides and any status message left by the last query.
        /// </summary>
        public override void ToolSetFocusLost(DrawAreaControl dac)
        {
            base.ToolSetFocusLost(dac);
            TrackerReset(dac);
        }

        /// <summary>
        /// Form fields map as data[1] = offset point, data[2] = start point, data[3] = end point.
        /// After a full parse, the step moves to where input is still missing. A complete
        /// "QueryLine" entry drops the guide line instead. ToolError reports field index-1, the
        /// field whose read failed.
        /// </summary>
        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            bool redrawAll = false;
            int index = 0;
            GetTrackerData();
            index = 1;
            try
            {
                clickPointNos[2] = PointValidation(drawArea, 2, data[index++]);
                clickPointNos[0] = PointValidation(drawArea, 0, data[index++]);
                clickPointNos[1] = PointValidation(drawArea, 1, data[index++]);
                index = 99;
            }
            catch (Exception exp) { ToolError((index - 1), exp.Message); }
            finally
            {
                if (index >= 99)
                {
                    CurrentStep = LastCurrentStep;
                    redrawAll = AddToInputCompleteList(data);
                    // Example: offset 7, start 0 gives the next step; offset 7, start 3, end 0
                    // goes to step 3 to pick the end point.
                    if (clickPointNos[2] > 0 && clickPointNos[0] == 0)
                        NextStep();
                    else if (clickPointNos[2] > 0 && clickPointNos[0] > 0 && clickPointNos[1] == 0)
                        CurrentStep = 3;
                    else if (data[0].Contains("QueryLine"))
                        DestroyCurrentEntity();
                }
            }
            return redrawAll;
        }

        /// <summary>
        /// Runs the query for typed input and always leaves the tool at step 1, so the next query
        /// begins with a new offset point.
        /// </summary>
        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool redrawAll = false;
            string[] pointDetailsOut = new string[10];

            TrackerReset(drawArea);
            if (GetInputData(drawArea, data))
            {
                LoadPointDetails(drawArea, clickPointNos, pointDetailsOut);
                if (ValidInputForm())
                {
                    InputSetData(pointDetailsOut);
                    InputSetStoreComplete(true);
                    InputSetFocusToControl(1);
                }
                CurrentStep = 1;
                redrawAll = true;
            }
            return redrawAll;
        }

        /// <summary>
        /// Returns false when the point lookup returns null, which OnMouseUp treats as "point not
        /// found". With a null dataout it only checks the points. Otherwise it writes the three
        /// point numbers to entries 0 to 2 and adds the query tracker with that array. It then logs
        /// a line using entries 3 to 5 after the tracker call has had the array.
        /// </summary>
        private bool LoadPointDetails(DrawAreaControl drawArea, uint[] ptnos, string[] dataout)
        {
            bool readout = (dataout != null);
            MCfilept[] pfpt = drawArea.mcd.GetFilePointsValidOnly(ptnos);
            if (pfpt == null)
                return false;

            if (readout)
            {
                // The line is looked for in both directions so a drawn line is found whichever end
                // was picked first; its layer is passed on, or -1 when there is none.
                Entity entityfound = drawArea.LayerMng.FindEntity(ptnos[0], ptnos[1], typeof(DrawLine));
                if (entityfound == null)
                    entityfound = drawArea.LayerMng.FindEntity(ptnos[1], ptnos[0], typeof(DrawLine));

                dataout[0] = ptnos[2].ToString();
                dataout[1] = ptnos[0].ToString();
                dataout[2] = ptnos[1].ToString();
                drawArea.UnSelectAll();
                TrackerReset(drawArea);
                AddTracker(new TrackerQueryPointOffset(true));
                Tracker.CheckDirectionAndAddGuides(drawArea, ptnos, dataout, entityfound == null ? -1 : entityfound.LayerID, GetSwitch("12.Show.Feet"), GetSwitch("12.Show.Links"));
                if (GetSwitch("10.Output.Message.Log"))
                {
                    string message = string.Format(PDN_Resources.GetString("mc.Query.LineOffset.Log.Text"),
                        dataout[0], dataout[1] + "/" + dataout[2],
                        dataout[3], dataout[4], dataout[5]);
                    drawArea.JobLogMng.WriteTabbedDateLine(message);
                    drawArea.StartConsole();
                }
            }
            return true;
        }

        /// <summary>
        /// Unlike other tools, this reset does not call the base reset: it only drops the guide
        /// line and guides and clears the status message.
        /// </summary>
        public override void TrackerReset(DrawAreaControl drawArea)
        {
            DestroyCurrentEntity();
            TrackerClearGuideEntities(drawArea);
            Tool.ClearStatusMessage(drawArea);
        }

        /// <summary>
        /// Creates the guide line collapsed at clickPoint on first use. Handle 1 moves the from end
        /// and takes clickPointNos[0]; handle 2 moves the to end and takes clickPointNos[1]. A
        /// point snapped at the cursor replaces that point number.
        /// </summary>
        public override void TrackerUpdate(DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno)
        {
            if (CurrentEntity == null)
            {
                CurrentEntity = new DrawLine(drawArea, clickPoint, clickPoint);
            }
            CurrentEntity.AddNewGuideObject();
            CurrentEntity.SetPointNo(handle - 1, (handle == 1 ? clickPointNos[0] : clickPointNos[1]));
            CurrentEntity.MoveHandleTo(clickPoint, handle);
            if (drawArea.LayerMng.SelectPoint(snapptno))
                CurrentEntity.SetPointNo(handle - 1, snapptno);
        }

        public override void OnMouseUp(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
            PointD originalPoint = drawArea.BackTrackMouseD(e.Location);
            PointI offsetPoint = new PointI(e.Location);
            string[] pointDetailsOut = new string[10];
            bool lineFound = false;
            TrackerReset(drawArea);

            SetCurrentEditControl(2, true);

            if (CurrentStep == 1)
            {	// select offset point
                // Step 1 accepts only an existing point, since 0 means nothing was snapped.
                clickPointNos[2] = SnapGuidePoint(drawArea, offsetPoint, ref originalPoint, false);
                if (!BreakCurrentAction)
                {
                    if (clickPointNos[2] != 0)
                    {
                        drawArea.LayerMng.SelectPoint(clickPointNos[2]);
                        startPoint.Copy(originalPoint);
                        pointDetailsOut[0] = App.PgmSet.IntegerText(clickPointNos[2]);
                        NextStep();
                    }
                    else
                        InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");

                    // The literal "null" text clears the result fields 3 to 5 of the last query.
                    pointDetailsOut[3] = pointDetailsOut[4] = pointDetailsOut[5] = "null";
                    if (ValidInputForm() && InputDataKey > -1)
                    {
                        InputSetData(pointDetailsOut);
                        InputSetFocusToControl(InputDataKey);
                    }
                }
            }
            else if (CurrentStep == 2)
            {	// select start point / line
                // Step 2 takes either a start point, which starts a guide line and moves to step
                // 3, or, when no point is snapped, a whole line whose two points finish the query
                // at once.
                clickPointNos[0] = 0;
                clickPointNos[0] = SnapGuidePoint(drawArea, offsetPoint, ref originalPoint, false);
                if (!BreakCurrentAction)
                {
                    if (clickPointNos[0] != 0)
                    {
                        startPoint.Copy(originalPoint);
                        CurrentEntity = new DrawLine(drawArea, originalPoint, originalPoint);
                        CurrentEntity.AddNewGuideObject();
                        pointDetailsOut[1] = App.PgmSet.IntegerText(clickPointNos[0]);
                        pointDetailsOut[3] = pointDetailsOut[4] = pointDetailsOut[5] = "null";
                        NextStep();
                        // InputDataKey becomes the new step when it is assigned to CurrentStep in
                        // the focus call below.
                        InputDataKey = 3; // last input will be 3 to point 2
                    }
                    else if (clickPointNos[0] == 0)
                    {
                        Entity entity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
                        if (entity != null)
                        {
                            GuideEntitySelected = true;
                            clickPointNos[0] = entity.GetPointNo(0);
                            clickPointNos[1] = entity.GetPointNo(1);
                            CheckDirection(drawArea, originalPoint, ref clickPointNos[0], ref clickPointNos[1]);
                            InputDataKey = 1;
                            // A line whose points fail the lookup is reported as not found, and a
                            // miss with no line at all gets the same message.
                            if (!LoadPointDetails(drawArea, clickPointNos, pointDetailsOut))
                                lineFound = true;
                        }
                        else
                            lineFound = true;

                        if (lineFound)
                            InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");
                    }
                    if (ValidInputForm() && InputDataKey > -1)
                    {
                        InputSetData(pointDetailsOut);
                        InputSetFocusToControl((CurrentStep = InputDataKey));
                    }
                }
            }
            else if (CurrentStep == 3)
            {	// select end point
                // Step 3 completes the line with its end point, runs the query and asks the form
                // to store the entry.
                clickPointNos[1] = 0;
                clickPointNos[1] = SnapGuidePoint(drawArea, offsetPoint, ref originalPoint, false);
                if (!BreakCurrentAction)
                {
                    if (clickPointNos[1] == 0 || !LoadPointDetails(drawArea, clickPointNos, pointDetailsOut))
                        InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");

                    if (ValidInputForm() && InputDataKey > -1)
                    {
                        pointDetailsOut[1] = App.PgmSet.IntegerText(clickPointNos[0]);
                        pointDetailsOut[2] = App.PgmSet.IntegerText(clickPointNos[1]);
                        InputSetData(pointDetailsOut);
                        InputForm.SendCommand("InputForm.Store");
                    }
                }
            }
            ActivateInputForm(drawArea);

            base.OnMouseUp(drawArea, e);
        }

        public override void OnMouseMove(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
            PointD originalPoint = drawArea.BackTrackMouseD(e.Location);
            PointI offsetPoint = new PointI(e.Location);

            // The step follows the form's current edit control; step 2 allows line snapping so a
            // whole line can be picked.
            CurrentStep = CurrentEditControl();
            if (CurrentStep == 1)
            {	// select offset point 
                SnapPoint = SnapTypeAllowed.PointSnap;
                SnapGuidePoint(drawArea, offsetPoint, ref originalPoint);
            }
            else if (CurrentStep == 2)
            {	// select start point / line
                SnapPoint = SnapTypeAllowed.PointAndLineSnap;
                SnapGuidePoint(drawArea, offsetPoint, ref originalPoint);
            }
            else if (CurrentStep == 3)
            {	// select end point
                SnapPoint = SnapTypeAllowed.PointSnap;
                // Without a guide line, one is started from the start point's stored coordinates,
                // or from the last click position if that point cannot be read.
                if (CurrentEntity == null)
                {   if (clickPointNos[0] >= 0)
                    {
                        MCfilept fpf = drawArea.mcd.GetFilePoint(clickPointNos[0]);
                        if (fpf != null && fpf.IsValid())
                        {
                            startPoint.Copy(fpf.GetPointD());
                        }
                    }                
                    TrackerUpdate(drawArea, 1, startPoint, clickPointNos[0]);
                }
                else
                {
                    uint frompt = CurrentEntity.GetPointNo(Tool.LINE_FROM);
                    // An existing guide line is moved to a start point that was changed since it
                    // was drawn, unless its from end is a new point or no start point is set.
                    if (frompt != clickPointNos[0] && frompt != App.PgmSet.NEWPOINT && clickPointNos[0] != 0)
                    {
                        MCfilept fpf = drawArea.mcd.GetFilePoint(clickPointNos[0]);
                        if (fpf != null)
                        {
                            CurrentEntity.SetPoint(Tool.LINE_FROM, clickPointNos[0], fpf);
                        }
                    }
                }
                // Drags the guide line's to end to the cursor, snapping to points.
                SnapGuidePoint(drawArea, CurrentEntity, Tool.ToPointHandleLine, offsetPoint, ref originalPoint);
            }
            else
            {
                SnapPoint = SnapTypeAllowed.PointSnap;
                SnapGuidePoint(drawArea, offsetPoint, ref originalPoint);
            }

            base.OnMouseMove(drawArea, e);
        }
    }
}
