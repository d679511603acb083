/*
 * Reports where a point lies relative to a two-point arc. The user either clicks a point and then
 * an arc, or types four point numbers (query point, arc from, arc to, arc centre) into the input
 * form. Both routes end in LoadPointDetails, which checks that the points exist, finds and selects
 * the arc, and passes the points and the output array to a TrackerQueryArcPointOffset tracker that
 * draws the guides. The arcSelectedClockwise flag carries the direction of a mouse pick from
 * OnMouseUp into LoadPointDetails so the arc's ends can be swapped. A job log line is written when
 * the log switch is on.
 */
using ControlBase.CaldeLin;
using DrawTools.App;
using JaltaRa;
using ResourcesBase;
using System;


using MouseEventArgs = Base.Drawing.MouseEventArgs;

namespace DrawTools
{
    class ToolQueryArcOffset : ToolObject
    {

        /// <summary>
        /// Set during step 2 of a mouse pick when CheckDirection returns false for the click
        /// position. While it is true, LoadPointDetails gives the tracker the arc's to point before
        /// its from point.
        /// </summary>
        private bool arcSelectedClockwise;

        public ToolQueryArcOffset(AppManager Appin, string data, int type)
            : base(Appin)
        {
            Ex = data;
            ToolType = type;
        }


        public override void Initial()
        {
            // Four steps match the four point fields that GetInputData validates.
            Steps = 4;
            AddFirstMenuName("Query.ArcOffset");
            AllowNewPoint = false;
            QueryTool = true;           
            AllowObjectSelectionMenu = true;
            base.Initial();
        }


        // Standard Functions
        #region

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);
            if (!ValidInputForm())
            {
                InputForm = drawArea.FormFactory.CreateForm(ToolType);
            }
            InputShow();

            // These switches are read back by name in LoadPointDetails. The log switch gates the
            // job log line, and the feet and links switches are passed to the tracker.
            AddFormSwitch(drawArea, "10.Output.Message.Log", true);
            AddFormSwitch(drawArea, "12.Show.Feet", true);
            AddFormSwitch(drawArea, "12.Show.Links", true);

            base.ToolSetFocus(drawArea);
            InputForm.SendCommand("InputForm.InputChangedSendMessage");
        }

        public override bool ToolCancel(DrawAreaControl drawArea)
        {
            base.ToolCancel(drawArea);
            ToolSetFocusLost(drawArea);
            return true;
        }
        public override void ToolReDraw(DrawAreaControl dac)
        {
            base.ToolReDraw(dac);
            if (ValidInputForm()) InputForm.SendCommand("InputForm.RefreshInput");
        }
        public override void ToolSetFocus(DrawAreaControl dac)
        {
            base.ToolSetFocus(dac);
            Start = true;
        }

        public override void ToolSetFocusLost(DrawAreaControl dac)
        {
            TrackerReset(dac);
            base.ToolSetFocusLost(dac);
        }


        public override bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint)
        {
            bool SelectionMade = false;
            // The pick is only relayed to the object selection handling, and false is returned
            // because this tool makes no selection of its own.
            RelayObjectSelection(drawArea, obj);

            return SelectionMade;
        }

        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            bool validData = false;
            TrackerReset(drawArea);

            // field starts at 1 because data[0] holds the command name that NewEntity tests for
            // "QueryArc", so data[1] to data[4] carry the four point numbers.
            int field = 1;
            try
            {
                // field is incremented before PointValidation runs. If the check of data[1]
                // throws, field is already 2 and ToolError gets 1, the index of the failing field;
                // each later field works the same way.
                PointValidation(drawArea, 0, data[(field++)]);
                PointValidation(drawArea, 1, data[(field++)]);
                PointValidation(drawArea, 2, data[(field++)]);
                PointValidation(drawArea, 3, data[(field++)]);
                // 99 marks that all four fields passed, and the finally block checks it so a
                // failed entry is never added to the completed input list.
                field = 99;

            }
            catch (System.Exception excep)
            {
                ToolError(field - 1, excep.Message);
            }
            finally
            {
                if (field >= 99)
                {
                    validData = AddToInputCompleteList(data);

                }
            }
            return validData;
        }


        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool result = false;
            // Ten slots cover indices 0 to 7, which LoadPointDetails writes.
            string[] dataout = new string[10];

            TrackerReset(drawArea);
            // Only the QueryArc command is handled; any other command returns false without
            // changing any state.
            if (data[0] == "QueryArc")
            {
                if (GetInputData(drawArea, data))
                {
                    result = LoadPointDetails(drawArea, dataout);
                    if (((ValidInputForm()) & result))
                    {
                        InputSetData(dataout);
                        InputSetStoreComplete(true);
                        // After a successful typed query, the form is marked complete and focus
                        // returns to the first field for the next query.
                        InputSetFocusToControl(CurrentStep = 1);
                    }

                    if (!result)
                    {
                        Base.MessageBox.Show(ResourcesBase.PDN_Resources.GetString("mc.Error.ArcNotFound01"));
                    }



                }
                // A clockwise mouse pick holds for its own query only; typed points keep their
                // given from and to order.
                arcSelectedClockwise = false;
            }
            return result;
            }
        #endregion


        // Button M/U/D and Mouse
        // More Options
        #region

        private bool LoadPointDetails(DrawAreaControl drawArea, string[] dataout)
        {
          
            this.App = drawArea.GetApp();
            int field = 0;
            // With a null dataout, the lookup and tracker still run, but every write to dataout
            // here and the log line are skipped.
            bool outputData = dataout != null;

            File_MCD.MCfilept[] pointvalids = drawArea.mcd.GetFilePointsValidOnly(clickPointNos);

            // Fewer than four valid points returns false before dataout is touched, so it keeps
            // whatever it held.
            if (pointvalids == null || pointvalids.Length < 4) return false;
            
            if (outputData)
            {
                // Slots 0 to 3 receive the query point, arc from, arc to and arc centre numbers,
                // in clickPointNos order.
                dataout[field] = App.PgmSet.IntegerText(clickPointNos[(field++)]);
                dataout[field] = App.PgmSet.IntegerText(clickPointNos[(field++)]);
                dataout[field] = App.PgmSet.IntegerText(clickPointNos[(field++)]);
                dataout[field] = App.PgmSet.IntegerText(clickPointNos[(field++)]);
            }
            
            // The arc is looked up by clickPointNos[1] then clickPointNos[2]; no lookup with the
            // ends reversed is made here.
            Entity ent = drawArea.LayerMng.FindEntity(clickPointNos[1], clickPointNos[2], typeof(Draw2PointArc));
            if (ent != null)
            {
                drawArea.LayerMng.SelectObject(ent);
                // Guides from any earlier query are cleared before the new tracker is added.
                TrackerReset(drawArea);
                AddTracker(new TrackerQueryArcPointOffset(true));

                if (arcSelectedClockwise)
                {
                    // Example: points 10, 21, 22, 30 become 10, 22, 21, 30. The arc's ends swap
                    // while the query point and centre keep their places, and dataout still holds
                    // the unswapped order written above.
                    uint[] reversedPointnos  = new uint[] { clickPointNos[0], clickPointNos[2], clickPointNos[1], clickPointNos[3] };
                    Tracker.CheckDirectionAndAddGuides(drawArea, reversedPointnos, dataout, ent == null? -1 : ent.LayerID,  GetSwitch("12.Show.Feet"), GetSwitch("12.Show.Links")); 
                }
                else
                {
                    Tracker.CheckDirectionAndAddGuides(drawArea, clickPointNos, dataout, ent == null ? -1 : ent.LayerID, GetSwitch("12.Show.Feet"), GetSwitch("12.Show.Links")); 
                }
                
                if (GetSwitch("10.Output.Message.Log") && outputData)
                {
                    // The log text takes the query point, the arc's three point numbers joined
                    // with slashes, and slots 4 to 6 as they stand after the tracker call.
                    string mystring = string.Format(ResourcesBase.PDN_Resources.GetString("mc.Query.ArcOffset.Log.Text"),
                                   dataout[0], dataout[1] + "/" + dataout[2] + "/" + dataout[3], dataout[4], dataout[5], dataout[6]);
                    drawArea.JobLogMng.WriteTabbedDateLine(mystring);

                    drawArea.StartConsole();
                }

                
                return true;
            }
            else if (outputData)
            {
                // When no arc matches, slots 3 to 7 are set to the text "null", which replaces the
                // centre number written above.
                dataout[3] =
                dataout[4] =
                dataout[5] =
                dataout[6] =
                dataout[7] = "null";
            }
            return false;
        }


        public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
        {
            PointD point = drawArea.BackTrackMouseD(e.Location);
            PointI screenPoint = new PointI(e.Location);

            // listboxstring's
            string[] dataout = new string[10];

            SetCurrentEditControl(0, true);
            TrackerReset(drawArea);

            if (CurrentStep == 1)
            {
                // Step 1 snaps to an existing point; a result of 0 means nothing was found.
                uint snappedPointNo = SnapGuidePoint(drawArea, screenPoint, ref point, false);

                if (BreakCurrentAction)
                {
                    // You clicked on a point that is not visible
                }
                else
                {
                    if (snappedPointNo == 0)
                    {
                        InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");
                    }
                    else
                    {
                        dataout[0] = App.PgmSet.IntegerText(snappedPointNo);                 
                    }

                    // The slot is written even when nothing snapped, so a failed pick leaves 0 in
                    // clickPointNos[0].
                    clickPointNos[0] = snappedPointNo;

                    // Slots 4 to 6, which the log line reads, are set to "null" whenever a query
                    // point is picked.
                    dataout[4] = dataout[5] = dataout[6] = "null";
                }
            }
            else if (CurrentStep == 2)
            {
                // Step 2 picks an arc entity, and its from, to and centre point numbers fill slots
                // 1 to 3.
                Entity ent = drawArea.LayerMng.SnapToAndSelectEntity(typeof(Draw2PointArc));

                if (ent != null)
                {
                    clickPointNos[1] = ent.GetPointNo(Tool.ARC_FROM);
                    clickPointNos[2] = ent.GetPointNo(Tool.ARC_TO);
                    clickPointNos[3] = ent.GetPointNo(Tool.ARC_CENTRE);

                    // The click position decides the direction. A false CheckDirection result for
                    // the from and to points sets the flag, so LoadPointDetails swaps them.
                    arcSelectedClockwise = !CheckDirection(drawArea, point, clickPointNos[1], clickPointNos[2]);


                }

                // LoadPointDetails runs even when no arc was snapped, using whatever slots 1 to 3
                // already hold. A failure shows the arc-not-found message.
                if (!LoadPointDetails(drawArea, dataout))
                {
                    InputDataKey = DisplayMessage(drawArea, "mc.Error.ArcNotFound01");
                } else
                {
                    // Jumping to step 4 skips the remaining point fields. The Store command below
                    // is sent only when CurrentStep has reached 5.
                    CurrentStep = 4;
                }

            }


            // A negative InputDataKey skips the step advance. Below, it also sends focus away from
            // the fields instead of to one.
            if (InputDataKey > -1)
            {
                NextStep();
                InputDataKey = CurrentStep;
            }

            if (ValidInputForm() && !BreakCurrentAction)
            {
                if (InputDataKey > -1)
                {
                    InputSetData(dataout);
                    if (CurrentStep == 5) InputForm.SendCommand("InputForm.Store");
                    InputSetFocusToControl(InputDataKey);
                   
                }
                else
                {
                    InputSetFocusToControl(false);
                }
            }
            base.OnMouseUp(drawArea, e);
        }

        public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
        {
            PointD point = drawArea.BackTrackMouseD(e.Location);
            PointI screenPoint = new PointI(e.Location);

            // The step follows whichever form field has focus, so moving focus in the form also
            // changes the snap mode.
            CurrentStep = CurrentEditControl();

            if (CurrentStep == 1)
            {
                SnapPoint = SnapTypeAllowed.PointSnap;
                SnapGrid = SnapTypeAllowed.NoSnap;
            }
            else if (CurrentStep == 2)
            {
                // Only step 2, the arc pick, also snaps to arcs. Every step snaps to points and
                // never to the grid.
                SnapPoint = SnapTypeAllowed.PointAndArcSnap;
                SnapGrid = SnapTypeAllowed.NoSnap;
            }
            else if (CurrentStep == 3)
            {
                SnapPoint = SnapTypeAllowed.PointSnap;
                SnapGrid = SnapTypeAllowed.NoSnap;
            }
            else if (CurrentStep == 4)
            {
                SnapPoint = SnapTypeAllowed.PointSnap;
                SnapGrid = SnapTypeAllowed.NoSnap;
            }

            SnapGuidePoint(drawArea, screenPoint, ref point);



            base.OnMouseMove(drawArea, e);
        }
        public override void TrackerReset(DrawAreaControl drawArea)
        {
            // Clears the current entity, the guides and the status message. GetInputData,
            // NewEntity, LoadPointDetails and OnMouseUp all call this before drawing new guides.
            DestroyCurrentEntity();
            TrackerClearGuideEntities(drawArea);
            Tool.ClearStatusMessage(drawArea);
        }


        #endregion



    }
}
