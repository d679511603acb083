/*
 * Draws an arc from three point entries. The third entry acts as the arc centre and the first two
 * lie on the arc. Entries come either from typed point numbers in the tool's input form or from
 * mouse clicks snapped to file points, or to new positions when those are allowed. Mouse-up fills
 * the form entry for the current step and advances the step, and mouse-move previews the arc once
 * the third step is reached. NewEntity revalidates all three entries, checks that both arc points
 * are equally far from the centre, stores the arc inside an undo transaction and then clears the
 * first two entries so the next arc can reuse the same centre.
 */
using System;
using ControlBase.CaldeLin;
using File_MCD;
using Base.Drawing;
using DrawTools.App;
using JaltaRa;

namespace DrawTools
{
    public class Tool2PointArc : ToolObject
    {
        /// <summary>
        /// Snap state for this tool. Each mouse-up and mouse-move clears it with the current mouse
        /// position, and snapping then fills it.
        /// </summary>
        private SnapResults snapResult = null;

        public Tool2PointArc(AppManager Appin)
            : base(Appin)
        {
            snapResult = new SnapResults(Appin);
        }

        /// <summary>
        /// Chains to the main constructor so the snap state exists, then stores the given data
        /// string in Ex and overrides ToolType.
        /// </summary>
        public Tool2PointArc(AppManager Appin, string data, int type) : this(Appin)
        {
            Ex = data;
            ToolType = type;
        }

        public override void Initial()
        {
            AddFirstMenuName("Arc.2Point");
            ToolType = (int)DrawToolType.Arc2Point; ;
            // Three steps: two points on the arc and then the centre, matching the three entries
            // that GetInputData validates.
            Steps = 3;

            SnapPoint = SnapTypeAllowed.PointSnap;
            SnapGrid = SnapTypeAllowed.GridSnap;
            UseExtendedDataEntry = true;
            AllowObjectSelectionMenu = true;
            AllowNewPoint = true;
            base.Initial();
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);

            PointData.DefaultCode = "2PTARC";

            if (!ValidInputForm())
            {
                InputForm = drawArea.FormFactory.CreateForm(ToolType);
            }
            InputShow();
            // Switches are only added while the list is empty, so a later restart of the same tool
            // object keeps the existing switches.
            if (Switches.Count == 0)
            {
                AddFormSwitch(drawArea, "05.Allow.New.Points");
                AddFormSwitch(drawArea, "07.Auto.Store");
                AddFormSwitch(drawArea, "50.Enter.Point.Attributes");
            }
            ToolSetFocus(drawArea);
        }
        /// <summary>
        /// Reads the tracker data first, then discards the current tracker entity, its guides and
        /// the status message before the base redraw.
        /// </summary>
        public override void ToolReDraw(DrawAreaControl dac)
        {
            this.GetTrackerData();
            this.TrackerReset(dac);
            base.ToolReDraw(dac);
        }

        /// <summary>
        /// Passes the picked entity to RelayObjectSelection and returns false whatever entity was
        /// picked.
        /// </summary>
        public override bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint)
        {
            bool RetVal = false;
            RelayObjectSelection(drawArea, obj);
            return RetVal;
        }

        /// <summary>
        /// data[0] carries the calling function name and data[1..3] the three point entries. sIndex
        /// is incremented while each argument is built, so when a validation throws, sIndex - 1 is
        /// the data index of the failed entry: a bad third point leaves sIndex at 4 and reports
        /// error 3. Reaching 99 marks that all three entries passed.
        /// </summary>
        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            bool RetVal = false;
            int sIndex = 1;
            this.GetTrackerData();
    
            try
            {
                PointValidation(drawArea, 0, data[sIndex++]);
                PointValidation(drawArea, 1, data[sIndex++]);
                PointValidation(drawArea, 2, data[sIndex++]);
                sIndex = 99;
            }
            catch (Exception ex)
            {
                ToolError(sIndex - 1, ex.Message);
            }
            finally
            {
                // The finally block runs on both paths. Only a fully validated set returns true,
                // and only calls whose function name contains InputChanged draw the preview arc
                // from the typed entries.
                if (sIndex >= 99) // validated
                {
                    RetVal = true;
                    if (data[0].Contains("InputChanged"))
                    {           // *** tool started from toolbar and uses keyboard input
                        TrackerDraw2PointArcAtInput(drawArea);
                        drawArea.ViewRefresh();
                    }
                }
            }
            return RetVal;
        }
        
      public override bool InputChanged(DrawAreaControl drawArea, string[] data)
        {
            // Keyboard edits revalidate every entry without moving focus to a failing entry.
            FocusOnError = false; // not allow focus if error, box focus is normally applied
            return GetInputData( drawArea,  data); 
        }
        
        /// <summary>
        /// Returns true only when the arc was stored. A validation failure, a jump back to the
        /// toolbar, or unequal radii leave it false.
        /// </summary>
        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool RetVal = false;
            ToolErrorFlag = false;
            if (GetInputData(drawArea, data))
            {
                bool storeline = true;
                NewEntityBase pointSettings = GetPointEntryData(drawArea,data) ; // include adding new points
                if (pointSettings.JumpToToolBar)
                {
                    return false;
                }
                else
                {
                    double x0 = 0, y0 = 0, x1 = 0, y1 = 0, x2 = 0, y2 = 0;
                    // Point 2 is read before point 1, and both arc points are then measured from
                    // point 2, which acts as the centre.
                    GetSnapWorldCoordinates(drawArea, clickPointNos[0], trackerPoints[0], ref x0, ref y0);
                    GetSnapWorldCoordinates(drawArea, clickPointNos[2], trackerPoints[2], ref x2, ref y2);
                    GetSnapWorldCoordinates(drawArea, clickPointNos[1], trackerPoints[1], ref x1, ref y1);
                    double angle_0_2 = 0, angle_1_2 = 0, dist_0_2 = 0, dist_1_2 = 0;
                    // polar turns each offset from the centre into an angle and a distance, and
                    // only the distances are compared. Example: centre (0,0), first point (10,0)
                    // and second point (0,10.001) give 10 and 10.001, a difference of 0.001, which
                    // is within 0.0015 and accepted.
                    SurveyMaths.polar(x0 - x2, y0 - y2, ref angle_0_2, ref dist_0_2);
                    SurveyMaths.polar(x1 - x2, y1 - y2, ref angle_1_2, ref dist_1_2);
                    if (Math.Abs(dist_0_2 - dist_1_2) > 0.0015)
                    {
                        ToolErrorFlag = true;
                        DisplayMessage(drawArea,"mc.Error.RadiusNotEqual");
                    }
                    // storeline is always true here, so storing depends only on ToolErrorFlag,
                    // which was cleared at the top of NewEntity.
                    if (storeline && !ToolErrorFlag)
                    {
                        // The arc is created inside a locked undo transaction named by data[0] and
                        // committed before the drawing lock is released.
                        using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), data[0]))
                        {
                            uint[] ptnos = new uint[3] { clickPointNos[0], clickPointNos[1], clickPointNos[2] };
                            PointW[] ptwpns = new PointW[3] { new PointW(x0, y0),
                            new PointW(x1, y1),
                            new PointW(x2, y2)
                            };
                            CreateNewArc(drawArea, drawArea.LayerMng, drawArea.MCDMng, ptnos, ptwpns, pointSettings);
                            UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                        }
                        RetVal = Start = true;
                        // After a store the two arc-point entries become "null" and their click
                        // numbers 0, while the centre entry keeps its point number. Focus returns
                        // to step 1, so the next arc shares the same centre.
                        if (this.ValidInputForm())
                        {
                            string[] pno = new string[10];
                            pno[0] = pno[1] = "null";
                            clickPointNos[0] = clickPointNos[1] = 0;
                            pno[2] = App.PgmSet.IntegerText(clickPointNos[2]);
                            InputSetData(pno);
                            InputSetFocusToControl(CurrentStep = 1);
                            InputSetStoreComplete(true);
                        }
                        TrackerReset(drawArea);
                    }
                }
            }
            return RetVal;
        }

        /// <summary>
        /// A snapped point number fills the form entry for the current step. With no snapped point
        /// the click is still accepted when new points are allowed; it then uses the snapped click
        /// position, and the entry gets the text for point number 0.
        /// </summary>
        public override void OnMouseUp(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
            PointD clickPoint = drawArea.BackTrackMouseD(e.Location);
            PointI rawMousePoint = new PointI(e.Location);
            snapResult.Clear(clickPoint);
            SetCurrentEditControl();
            uint snappoint = SnapGuidePoint(drawArea,rawMousePoint,snapResult, false);
               if (!BreakCurrentAction)
               {
                  if (snappoint != 0 || IsNewPointSelected(drawArea))
                  {
                    if (snappoint == 0)
                    {
                        if (IsNewPointSelected(drawArea))
                            FindSnapFirstPoint(drawArea, snapResult);
                        clickPoint = SnapClickPoint(drawArea, snapResult);
                    }
                    TrackerUpdate(drawArea, CurrentStep, snapResult.ClickPoint, snappoint);

                    // An unsnapped click on steps 1 or 2 is marked with a cross; a click on step 3
                    // gets no cross.
                    if(snappoint == 0 && CurrentStep != 3)
                        TrackerDrawCross(drawArea, snapResult.ClickPoint, null, true);  //  do not change the cursor to target as a tool tracker will make the cursor reappear
                    //
                    string[] pno = new string[10];
                        if (ValidInputForm())
                        {
                            pno[CurrentStep - 1] = App.PgmSet.IntegerText(snappoint);
                            InputSetData(pno);
                            // Step 3 never advances. The other steps advance unless ToolAutoStore
                            // stored the arc.
                            if (!ToolAutoStore(drawArea) && CurrentStep != 3)
                            {
                                NextStep();
                            }
                            InputSetFocusToControl(false);
                        }
                        else
                        {
                            drawArea.ViewRefresh();
                        }
                    }
                    else
                    {
                        // Without a snapped point and without new-point selection the click is
                        // rejected, and the message key is kept in InputDataKey.
                        InputDataKey = DisplayMessage(drawArea,"mc.Error.PointNotFound");
                    }
                }
            base.OnMouseUp(drawArea, e);
        }

        public override void OnMouseMove(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
            PointD clickpoint = drawArea.BackTrackMouseD(e.Location);
            PointI rawMousePoint = new PointI(e.Location);
            snapResult.Clear(clickpoint);
            // The step follows the focused input control, not a count of clicks.
            CurrentStep = CurrentEditControl();
            //MAGNETIC - SEARCH AREA CAN LIMIT FIND POINTS WHILE DRAWING ARC ETC.
            ToolSnap = DrawAreaControl.DrawToolSnapType.NoSnap;
            // At the centre step, while NextDelay holds, only the snap is refreshed. Otherwise the
            // preview arc is rebuilt if it is missing or deleted, and snapping uses handle 2 of
            // that preview entity. On step 1 the tracker is reset first, so no earlier preview
            // survives, and steps 1 and 2 snap only to the raw mouse position.
            if (CurrentStep == 3)
            {
                if (NextDelay())
                {
                    if (IsNewPointSelected(drawArea))
                    {
                        FindSnapFirstPoint(drawArea, snapResult);
                    }
                    else
                    {
                        SnapGuidePoint(drawArea, rawMousePoint, snapResult );
                    }
                }
                else
                {
                    if (CurrentEntity == null || CurrentEntity.Deleted)
                    {
                        TrackerDraw2PointArcAtInput(drawArea);
                    }
                    if (CurrentEntity != null)
                    {
                        CurrentEntity.Visible = true; // always required after NextDelay == true
                        if (IsNewPointSelected(drawArea))
                        {
                            FindSnapFirstPoint(drawArea, snapResult);
                        }
                        SnapGuidePoint(drawArea, CurrentEntity, 2, rawMousePoint , snapResult);
                    }
                }
            }
            else
            {   if (CurrentStep == 1)
                    TrackerReset(drawArea);
                SnapGuidePoint(drawArea, rawMousePoint, snapResult);
            }
            base.OnMouseMove(drawArea, e);
        }


        /// <summary>
        /// Drops the preview entity, its guide entities and the status message. NewEntity and step
        /// 1 of OnMouseMove use this to start a fresh arc.
        /// </summary>
        public override void TrackerReset(DrawAreaControl drawArea)
        {
            DestroyCurrentEntity();
            TrackerClearGuideEntities(drawArea);
            Tool.ClearStatusMessage(drawArea);
        }

        /// <summary>
        /// OnMouseUp passes the current step as the handle, so each click moves the tracker handle
        /// that belongs to that step.
        /// </summary>
        public override void TrackerUpdate(DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno)
        {
            TrackerDraw2PointArc(drawArea,handle, clickPoint, snapptno);
        }


    }
}
