/*
 * Draws a full circle from a centre point and a radius. Input comes either through the tool's
 * input form and the mouse, or, in DGS mode, from a mandrel or mouse event. Step 1 places the
 * centre and step 2 sets the radius or a point on the circle. A TrackerArcCircle tracker keeps the
 * preview, with handle 2 as the centre and handles 1 and 3 at the circle point. OnMouseUp,
 * OnMouseMove and GetInputData move these handles, and NewEntity or the DGS step 2 mouse-up calls
 * StoreLine, which adds or reuses file points and stores a Draw2PointArc whose two end points are
 * the same point. ptnos, radius and ptnoCentreLastNewEntity carry state between these calls.
 */
using ControlBase.CaldeLin;
using File_MCD;
using System;
using Base.Drawing;
using DrawTools.App;
using JaltaRa;

namespace DrawTools
{
    class ToolArcCircle : ToolObject
    {
        /// <summary>
        /// Point numbers for the centre (index 0) and the point on the circle (index 1). Clicks,
        /// typed input and StoreLine fill them.
        /// </summary>
        private uint[] ptnos = new uint[3] ;
        /// <summary>
        /// Centre point number of the most recently stored circle. ResetInputForm puts it back into
        /// the centre entry; it stays 0 until a circle is stored.
        /// </summary>
        private uint ptnoCentreLastNewEntity = 0;
        /// <summary>
        /// Radius from typed input or the last click. StoreLine rounds it to three decimals.
        /// </summary>
        private double radius = 0.0 ;
        private double lastradius = 0.0 ;
        private SnapResults snapResult = null ;
        /// <summary>
        /// Cleared when a mouse-up is broken off by BreakCurrentAction. While it is false, step 2
        /// mouse moves do not drag the radius; the next handled click or input change sets it
        /// again.
        /// </summary>
        private bool allowMouseMove = true;
        public ToolArcCircle(AppManager Appin)
            : base(Appin)
        {
            snapResult = new SnapResults(Appin, true);
        }

        public override void Initial()
        {
            AddFirstMenuName("Arc.Circle");
            ToolType = (int)DrawToolType.ArcCircle;
            // Two steps: centre, then radius.
            Steps = 2;
            SnapPoint = SnapTypeAllowed.PointSnap;
            SnapGrid = SnapTypeAllowed.GridSnap;
            UseExtendedDataEntry = true;
            AllowObjectSelectionMenu = true;
            AllowNewPoint = true;
            SnapCanditates = new PointNoConcurrentDictionary();
            base.Initial();
        }

        /// <summary>
        /// Outside DGS the setup runs on every start. In DGS only the first start runs it, because
        /// ToolInProgressDGS is set at the end and later starts skip the whole block.
        /// </summary>
        public override void ToolStart(string func,DrawAreaControl drawArea)
        {
            if(!ToolInProgressDGS || !IsDGS)
            {
                base.ToolStart(func, drawArea);
                PointData.DefaultCode = drawArea.IsDGSMeltaDexOnly ? "DGSCIRCLE" : "2PTARC";
                TrackerClearGuideEntities(drawArea);
                ClearTrackers();
                // Each start replaces any existing trackers with a single TrackerArcCircle.
                AddTracker(new TrackerArcCircle());
                TrackersStart(drawArea);
                if (!IsDGS && !ValidInputForm())
                {
                    InputForm = drawArea.FormFactory.CreateForm(ToolType);
                }
                InputShow();
                if (Switches.Count == 0)
                {
                    AddFormSwitch(drawArea, "05.Allow.New.Points", IsDGS);
                    AddFormSwitch(drawArea, "07.Auto.Store");
                    AddFormSwitch(drawArea, "10.Focus.On.Distance");
                    AddFormSwitch(drawArea, "50.Enter.Point.Attributes");
                }
                ToolSetFocus(drawArea);
                Tracker.DestroyCurrentEntity();
                // In DGS the tool starts at step 1 with no click points. When the DGS mouse is not
                // in use, a mouse-up built by GetMouseOrMandrelEventArgs(-1) places the centre at
                // once, and the tool moves to step 2.
                if (IsDGS)
                {
                    ResetTrackerOnReDraw = false;
                    CurrentStep = 1;
                    ClearClickPointNumbers();
                    if (drawArea.IsDGSMeltaDexOnly)
                    {
                        PointData.SetFieldCodeLayer(drawArea, File_MCD.MC_Constants.DGS_CODE_JOIN_ANY);
                    }
                    drawArea.PostCommand("SetConsoleReadoutsByTool.Start");
                    if (!drawArea.IsDGSMouseInUse)
                    {
                        OnMouseUp(drawArea, drawArea.DcmMng.GetMouseOrMandrelEventArgs(-1));
                        CurrentStep = 2;
                    }
                }
            }
            ToolInProgressDGS = true;
        }
        public override void ToolReDraw(DrawAreaControl drawArea)
        {
            // In DGS MeltaDex-only mode, new points are forced on for both the tool and the
            // program settings before the tracker's drawn and guide entities are restored.
            if(drawArea.IsDGSMeltaDexOnly)
            {
                AllowNewPoint = App.PgmSet.AllowNewPoint = true;
            }
            if (Tracker != null)
            {
                Tracker.TrackerRestoreDrawnGuideEntity(drawArea);
                Tracker.TrackerRestoreGuideEntities(drawArea, true);
            }
            base.ToolReDraw(drawArea);
        }
        public override bool ToolCancel(DrawAreaControl drawArea, string func)
        {
            // In DGS without the mouse, cancelling sends one more mandrel mouse-up. At step 2 with
            // a valid tracker entity, that mouse-up calls StoreLine, so the circle is stored
            // before the base cancel. Snap candidates are cleared on every cancel.
            if (IsDGS)
            {
                if(!drawArea.IsDGSMouseInUse)
                {
                    OnMouseUp(drawArea, drawArea.DcmMng.GetMouseOrMandrelEventArgs(-1));
                }
            }
            else
            {
                ToolSetFocusLost(drawArea);
            }
            SnapCanditates.Clear();
            return base.ToolCancel(drawArea, func);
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
        /// data[1] is the centre point entry and data[2] the radius text. radius is zeroed first,
        /// so a failed parse leaves no old radius. On an error, sIndex - 1 names the failed entry:
        /// 1 for the centre and 2 for the radius.
        /// </summary>
        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            bool RetVal = false;
            int sIndex = 1;
            radius = 0;
            allowMouseMove = true; //  *** always allow mouse move after an input data change
            Tracker.GetTrackerData();
            try
            {
                ptnos[0] = PointValidation(drawArea, 0, data[sIndex++]);
                radius = App.PgmSet.DistanceValue(data[sIndex++]);  // already validated
                sIndex = 99;
            }
            catch (Exception ex)
            {
                ToolError(sIndex - 1, ex.Message);
            }
            finally
            {
                if (sIndex >= 99) // validated
                {
                    RetVal = true;
                }
                // The preview is redrawn in finally even when validation failed, using whatever
                // ptnos[0] and radius hold at that point.
                if (data[0].Contains("Input"))
                {           // *** tool started from toolbar and uses keyboard input
                    // The preview is cleared when the centre entry is empty, or when no centre
                    // number was found and the click point is not NEWPOINT. Otherwise, with a
                    // nonzero radius, the centre is drawn and handle 1 is offset from it by the
                    // radius with angle argument 360.
                    if (string.IsNullOrEmpty(data[1]) || ptnos[0] == 0 && clickPointNos[0] != App.PgmSet.NEWPOINT)
                    {
                        Tracker.TrackerReset(drawArea);
                    }
                    else if (!SurveyMaths.iszero(radius))
                    {
                        TrackerUpdate(drawArea, 0, null, 0);
                        Tracker.TrackerOffsetPoint(drawArea, 1, 360, radius);
                        Tracker.CheckDirectionAndAddGuides(drawArea); // after point drawn
                    }
                    drawArea.ViewRefresh();
                }
                else if(ptnos[0] != 0) // started from mouse and new point selected from file database
                {
                    // OnMouseUp may have set radius to 0 and reset the tracker before the input data was obtained
                    Tracker.TrackerReset(drawArea);
                    if (!SurveyMaths.iszero(radius))
                    {
                        TrackerUpdate(drawArea, 0, null, 0);
                    }
                    drawArea.ViewRefresh();
                }
            }
            return RetVal;
        }

        /// <summary>
        /// After a successful store the form is refilled with the last centre and the current
        /// radius. With 10.Focus.On.Distance on, the tool advances a step; otherwise focus goes to
        /// the centre entry.
        /// </summary>
        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool RetVal = false;
            if (GetInputData(drawArea, data))
            {
                NewEntityBase pointSettings = GetPointEntryData(drawArea,data) ; // include adding new points
                if (pointSettings.JumpToToolBar)
                {
                    return false;
                }
                else
                {
                    RetVal = Start = StoreLine(drawArea, data[0], pointSettings);
                    if (RetVal && ValidInputForm())
                    {
                        InputSetStoreComplete(true);
                        ResetInputForm(drawArea);

                        if (GetSwitch("10.Focus.On.Distance"))
                        {
                            NextStep();
                            InputSetFocusToControl(false);
                        }
                        else
                        {
                            InputSetFocusToControl(1); // move to centre point ID
                        }
                    }
                }
            }
            return RetVal;
        }
        /// <summary>
        /// Stores the circle described by the tracker entity. Returns true once a valid tracker
        /// entity with a centre was found, even if the resulting arc proves invalid and the
        /// transaction is cancelled. The closing redraw, and in DGS with the mouse also the tool
        /// cancel, run in every case.
        /// </summary>
        private bool StoreLine(DrawAreaControl drawArea, string func, NewEntityBase thisPoint)
        {
            bool RetVal = false;
            if (Tracker.IsValidCurrentEntity)
            {
                Draw2PointArc objStore = null;
                PointD centrept = Tracker.CurrentEntity.GetPointD(Tool.ARC_CENTRE);
                if (centrept != null)
                {
                    RetVal = true;
                    using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), func))
                    {
                        PointD p0 = new PointD(centrept.X, centrept.Y);
                        // rad is radius rounded to three decimals, and the default circle point
                        // lies that far in +Y from the centre. Example: radius 12.34567 and centre
                        // (100, 200) give rad 12.346 and p1 (100, 212.346).
                        double rad = Math.Round(radius, 3);
                        PointD p1 = new PointD(centrept.X, centrept.Y + rad);
                        // A circle point number equal to the centre number is set to 0, so the
                        // centre is not reused as the circle point and cannot give a zero radius.
                        if(Tracker.CurrentEntity.GetValidPointNo(ARC_FROM) == Tracker.CurrentEntity.GetValidPointNo(ARC_CENTRE))
                        {
                            Tracker.CurrentEntity.SetPointNo(ARC_FROM, 0);
                        }
                        // In DGS a known circle point sets rad from its distance to the centre,
                        // but p1 is always placed rad in +X from the centre. For example, rad
                        // 12.346 at (100, 200) gives (112.346, 200) and a DGSReadoutQD of 24.692,
                        // the diameter.
                        if (IsDGS)
                        {
                            if (Tracker.CurrentEntity.GetValidPointNo(ARC_FROM) != 0)
                            {
                                p1 = Tracker.CurrentEntity.GetHandleD(1);
                                rad = Math.Round(SurveyMaths.distance(centrept, p1), 3) ;
                            }
                            p1 = new PointD(centrept.X + rad, centrept.Y);
                            drawArea.DgsMng.DGSReadoutQD = (double)(rad * 2.0f);
                        }
                        else if (Tracker.CurrentEntity.GetValidPointNo(ARC_FROM) != 0)
                        {
                            p1 = Tracker.CurrentEntity.GetHandleD(1);
                        }
                        // The same p1 is passed as both arc end points, with p0 as the centre.
                        objStore = new Draw2PointArc(drawArea, p1, p1, p0);
                        
                        long clayer = 0;
                        bool centreKnown = false;
                        // Unless the entry overwrites points, the tracker's centre number is
                        // reused. Otherwise, or when that number is 0, a point is found or added
                        // at tracker handle 2, with ArcCentrePointOrSkipHeight set only for that
                        // call, on the layer of any existing file point at that spot.
                        if (!thisPoint.OverWrite() )
                        {
                            ptnos[0] = Tracker.CurrentEntity.GetValidPointNo(ARC_CENTRE);
                            centreKnown = ptnos[0] != 0;
                        }
                        if (!centreKnown)
                        {
                            thisPoint.ArcCentrePointOrSkipHeight = true;
                            PointW snappt = new PointW(Tracker.CurrentEntity.GetHandleD(2));
                            uint ptnosnap = drawArea.MCDMng.FindMCPoint(snappt.e, snappt.n);
                            if (ptnosnap > 0)
                                clayer = drawArea.LayerMng.FindLayer(ptnosnap);
                            ptnos[0] = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, snappt.e, snappt.n, thisPoint, clayer);
                            thisPoint.ArcCentrePointOrSkipHeight = false;
                        }
                        // Kept for ResetInputForm so the next circle can start from this centre.
                        ptnoCentreLastNewEntity = ptnos[0];
                        bool arcPointKnown = false;
                        // The tracker's circle point number is reused only outside DGS and without
                        // overwrite. In every other case a point is found or added at objStore's
                        // handle 1.
                        if (!thisPoint.OverWrite() && !IsDGS)
                        {
                            ptnos[1] = Tracker.CurrentEntity.GetValidPointNo(ARC_FROM);
                            arcPointKnown = ptnos[1] != 0;
                        }
                        if (!arcPointKnown)
                        {
                            PointW arcpt = new PointW(objStore.GetHandleD(1));
                            uint ptnoArcPt = drawArea.MCDMng.FindMCPoint(arcpt.e, arcpt.n);
                            // If no existing file point is found here, clayer keeps the value from
                            // the centre lookup.
                            if (ptnoArcPt > 0)
                                clayer = drawArea.LayerMng.FindLayer(ptnoArcPt);

                            ptnos[1] = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, arcpt.e, arcpt.n, thisPoint, clayer);
                        }
                        // Point slots 0 and 2 both hold the circle point and slot 1 holds the
                        // centre.
                        objStore.SetPointNo(0, ptnos[1]);
                        objStore.SetPointNo(1, ptnos[0]);
                        objStore.SetPointNo(2, ptnos[1]);
                        objStore.Invalidate();
                        // Only a valid arc is added and committed. Otherwise the undo transaction
                        // is cancelled and nothing is stored.
                        if (objStore.IsValid())
                        {
                            objStore.AddObjectToDrawingAndMC();
                            // Posts Last.Circle with a name built from the circle point number
                            // (twice) and the centre point number.
                            drawArea.PostBackMng.Add(new[] { "Last.Circle", TextXML.CreateName(ptnos[1],ptnos[1], ptnos[0]) }, true);
                            ShowNewPointMessage(drawArea, thisPoint);
                            // In DGS the circle is also stored as a filled polygon string that
                            // starts at the circle point and follows one arc around the centre.
                            if(IsDGS)
                            {
                                DrawPath path = new DrawPath("", "Polygon");
                                path.Clear();
                                path.Filled = true;
                                path.StartPointNo = ptnos[1];
                                path.AddPoint(ptnos[1]);
                                path.AddArc(ptnos[1], ptnos[0], "A", p1.X, p1.Y, p0.X, p0.Y);
                                drawArea.LayerMng.CreateNewStandardString(drawArea, path, true);
                                lastradius = rad;
                            }
                            UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                        }
                        else
                        {
                            lastradius = 0.0;
                            UndoRedoManager.CancelAndUnlock(drawArea.DrawingUnLock());
                        }
                    }
                }
            }
            //
            if (IsDGS && drawArea.IsDGSMouseInUse)
            {
                // In DGS with the mouse in use, each store ends the tool and clears the selection.
                // In every other case it only schedules a delayed full redraw.
                drawArea.ToolCancel();
                drawArea.PostCommandReDrawAllDelay();
                drawArea.LayerMng.UnSelectAll();
            }
            else
            {
                drawArea.PostCommandReDrawAllDelay();
            }
            return RetVal;
        }

        /// <summary>
        /// Clears the tracker's current and drawn entities, its guides and the status message. Does
        /// nothing when no tracker is set.
        /// </summary>
        public override void TrackerReset(DrawAreaControl drawArea)
        {
            if (Tracker != null)
            {
                Tracker.DestroyCurrentEntity();
                Tracker.DestroyDrawnEntity();
                TrackerClearGuideEntities(drawArea);
                Tool.ClearStatusMessage(drawArea);
            }
        }
        
        public override void OnMouseUp(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {  
            // In DGS, a mouse-up that is not a press but was already used goes straight to the
            // base handler without snapping. So does one that comes neither from the DGS mouse nor
            // from the mandrel.
            if (IsDGS)
            {
                if (!e.IsMouseDown && e.IsMouseUsed)
                {
                    base.OnMouseUp(drawArea, e);
                    return;
                }
                if (!drawArea.IsDGSMouseInUse && !e.IsDGSMandrel)
                {
                    base.OnMouseUp(drawArea, e);
                    return;
                }
            }
            //
            PointD clickPoint = drawArea.BackTrackOnMouseUpD(e.Location,e.IsMouseDown);
            PointI rawMousePoint = drawArea.BackTrackOnMouseUp(e.Location,e.IsMouseDown); // *** for above line the project from pointD can only be used when there is zero offset
            snapResult.Clear(clickPoint);
            Entity snapent = null;
            SetCurrentEditControl();
            if (IsDGS)
            {
                // In DGS the step is not read from the form. It is step 1 until a centre click
                // point or a valid tracker entity exists, and step 2 after that.
                CurrentStep = clickPointNos[0] == 0 && !Tracker.IsValidCurrentEntity? 1 : 2;
            }
            uint snappoint = SnapGuidePoint(drawArea, rawMousePoint, snapResult, false);
            if (!BreakCurrentAction)
            {
               // With no snapped point the click is rejected unless new points are allowed. In
               // that case the snapped click position is used instead.
               if (snappoint == 0 && !IsNewPointSelected(drawArea))
               {
                  InputDataKey = DisplayMessage(drawArea,"mc.Error.PointNotFound");
               }
                else if (snappoint != 0 || IsNewPointSelected(drawArea))
                {
                    if (snappoint == 0)
                    {
                        if(IsNewPointSelected(drawArea))
                            FindSnapFirstPoint(drawArea, snapResult,true);
                        clickPoint = SnapClickPoint(drawArea, snapResult);
                    }
                    double x = 0;
                    double y = 0;
                    GetSnapWorldCoordinates(drawArea, snappoint, snapResult.ClickPoint, ref x, ref y);
                    // Step 1 clears all point numbers and restarts the tracker with only the
                    // centre handle 2. Step 2 moves the circle handles 1 and 3 to the click.
                    if (CurrentStep == 1)
                    {
                        ptnos[0] = ptnos[1] = ptnos[2] = 0;
                        TrackerReset(drawArea);
                        Tracker.TrackerUpdate(drawArea, 2, snapResult.ClickPoint, snappoint);
                        Tracker.TrackerUpdateDrawCross(drawArea, snapResult.ClickPoint, null, true);
                    }
                    else
                    {
                        TrackerUpdate(drawArea, 0, snapResult.ClickPoint, snappoint);
                    }
                    // A snapped number is recorded for this step: step 1 maps to the centre slot
                    // and step 2 to the circle-point slot.
                    if(snappoint != 0)
                        ptnos[CurrentStep - 1] = snappoint;
                    string[] pno = new string[10];

                    if (Tracker.IsValidCurrentEntity)
                    {
                        if (CurrentStep == 1)  // CURRENT STEP == 1 - uses input box to enter centre point
                        {
                            pno[0] = App.PgmSet.IntegerText(ptnos[0]);
                            if (clickPointNos[0] == 0)
                            {
                                TrackerDrawCross(drawArea, snapResult.ClickPoint, null, true); // mouse has moved so need to draw cross again
                            }
                        }
                        else if (CurrentStep == 2) // CURRENT STEP == 2 uses same window to get RADIUS - user can press Enter after data is input ( mouse moves not required )
                        {
                            // The radius comes from the first case that applies. A snapped file
                            // point gives its distance from the tracker centre and becomes the
                            // circle point, but only if both points exist and differ; otherwise
                            // the radius stays 0. An existing arc under the cursor gives the
                            // distance from its from-point to its centre. Otherwise the distance
                            // runs from the tracker entity's point 1 to the click coordinates x,
                            // y.
                            double dist = 0;
                            snapent = drawArea.LayerMng.SnapToAndSelectEntity(typeof(Draw2PointArc));
                            if (snappoint > 0) // snapped to mouse position
                            {
                                double angle = 0;
                                uint frpno = snappoint;
                                uint tpno = Tracker.CurrentEntity.GetPointNo(ARC_CENTRE);
                                MCfilept frpt = drawArea.mcd.GetFilePoint(frpno);
                                MCfilept topt = drawArea.mcd.GetFilePoint(tpno);
                                if (frpt != null && topt != null && frpt.ptno != topt.ptno)
                                {
                                    SurveyMaths.polar(frpt.east - topt.east, frpt.north - topt.north, ref angle, ref dist);
                                    Tracker.CurrentEntity.SetPointNo(ARC_FROM, snappoint);
                                    Tracker.CurrentEntity.SetPointNo(ARC_TO, snappoint);
                                }
                            }
                            else if (snapent != null)
                            {
                                double arcangle = 0;
                                MCfilept frpt = drawArea.mcd.GetFilePoint(snapent.GetPointNo(ARC_FROM));
                                MCfilept topt = drawArea.mcd.GetFilePoint(snapent.GetPointNo(ARC_CENTRE));
                                if (frpt != null && topt != null)
                                {
                                    SurveyMaths.polar(frpt.east - topt.east, frpt.north - topt.north, ref arcangle, ref dist);
                                }
                            }
                            else
                            {
                                double angle = 0;
                                double x2 = 0;
                                double y2 = 0;
                                GetSnapWorldCoordinates(drawArea, Tracker.CurrentEntity.GetPointNo(1), Tracker.CurrentEntity.GetPointD(1), ref x2, ref y2);
                                SurveyMaths.polar(x2, y2, x, y, ref angle, ref dist);
                            }
                            pno[1] = App.PgmSet.DistanceTextLong(dist);
                            radius = dist;
                            Tool.ClearStatusMessage(drawArea);
                        }
                        if (IsDGS)
                        {
                            drawArea.ViewRefresh();
                            // At step 2 in DGS, a zero radius falls back to half of
                            // LastDGSCircleDiameter when that is nonzero, for example 5.0 gives
                            // 2.5. The circle is then stored immediately.
                            if(CurrentStep == 2)
                            {
                                if(SurveyMaths.iszero(radius) && !SurveyMaths.iszero(App.PgmSet.GetToolSettings.LastDGSCircleDiameter))
                                {
                                    radius = App.PgmSet.GetToolSettings.LastDGSCircleDiameter / 2.0 ;
                                }
                                StoreLine(drawArea, "NewCircle", PointData);
                            }
                        }
                        else if (ValidInputForm())
                        {
                            InputSetData(pno);
                            // When ToolAutoStore returns true, 10.Focus.On.Distance sets the next
                            // step: 2 to go on entering radii around the same centre, 1 otherwise.
                            // The form is refilled first if that switch is on or no centre number
                            // is known.
                            if (!ToolAutoStore(drawArea))
                            {
                                NextStep();
                            }
                            else
                            {
                                if (Switches["10.Focus.On.Distance"] || ptnos[0] == 0)
                                {
                                    ResetInputForm(drawArea);
                                }
                                if (Switches["10.Focus.On.Distance"])
                                {
                                    CurrentStep = 2;
                                }
                                else
                                {
                                    CurrentStep = 1;
                                }
                            }
                            InputSetFocusToControl(false);
                        }
                    }
                    // Any handled click re-enables radius dragging; a broken-off click disables it
                    // until the next handled click or input change.
                    allowMouseMove = true ;
                }
            }
            else
            {
                allowMouseMove = false;
            }
            base.OnMouseUp(drawArea, e);
        }


        /// <summary>
        /// Refills the form with the last stored centre and the current radius and redraws only the
        /// centre handle, so the next circle starts at the same centre. Before any store,
        /// ptnoCentreLastNewEntity is 0.
        /// </summary>
        private void ResetInputForm(DrawAreaControl drawArea)
        {
            if (ValidInputForm())
            {
                string[] pno = new string[10];
                ptnos[0] = ptnoCentreLastNewEntity;
                pno[0] = App.PgmSet.IntegerText(ptnos[0]);
                pno[1] = App.PgmSet.DistanceTextLong(radius);

                InputSetData(pno);
                TrackerReset(drawArea);
                Tracker.TrackerUpdate(drawArea, 2, null, ptnos[0]);
            }
        }

        public override void OnMouseMove(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
 
            if (BreakCurrentAction)
                return;
            if (IsDGS)
            {
                if (!e.IsMouseDown && e.IsMouseUsed)
                {
                    base.OnMouseMove(drawArea, e);
                    return;
                }
                if (!drawArea.IsDGSMouseInUse && !e.IsDGSMandrel)
                {
                    base.OnMouseMove(drawArea, e);
                    return;
                }
            }
            bool fromMouseMove = (int)e.Button == 1048576;  // custom flag
            // fromLastPoint holds for the custom flag or when the wheel delta is 0. Both values
            // change how the cursor is projected back into the drawing.
            bool fromLastPoint = (fromMouseMove || e.Delta == 0);

            ToolSnap = DrawAreaControl.DrawToolSnapType.NoSnap;
            PointD clickpoint = drawArea.BackTrackMouseD(e.Location, fromLastPoint, !fromMouseMove);
            PointI rawMousePoint = drawArea.BackTrackMouse(e.Location, fromLastPoint, !fromMouseMove);
            snapResult.Clear(clickpoint);
            if (IsDGS)
            {
                if (!Tracker.IsValidCurrentEntity && clickPointNos[0] == 0)
                {
                    CurrentStep = 1;
                }
                else
                {
                    CurrentStep = 2;
                }
                // In DGS, an event with neither the flag nor a wheel delta only clears the snap
                // state.
                if (!fromMouseMove && e.Delta == 0)
                {
                    return;
                }
            }
            else
            {
                CurrentStep = CurrentEditControl();
            }
            // Step 2 drags the circle point: point and arc snapping are enabled and the tracker
            // follows the snapped position. DGS receives the full DistanceReadout, like the
            // diameter StoreLine writes, while the status line shows half of it as the radius.
            // Other steps, and paused dragging, snap to points only.
            if (CurrentStep == 2 && allowMouseMove)
            {
                SnapGrid = SnapTypeAllowed.GridSnap;
                SnapPoint = SnapTypeAllowed.PointAndArcSnap;
                if (IsNewPointSelected(drawArea))
                {
                    FindSnapFirstPoint(drawArea,snapResult, true);
                }
                SnapGuidePoint(drawArea, rawMousePoint, snapResult);
                TrackerUpdate(drawArea, 0, snapResult.ClickPoint, 0);
                if (IsDGS)
                {
                    drawArea.DgsMng.DGSReadoutQD = Tracker.DistanceReadout;
                }
                else
                {
                    Tool.DisplayStatusMessage(drawArea, "Status.Radius",App.PgmSet.DistanceText(Tracker.DistanceReadout / 2.0)) ;
                }
            }
            else
            {
                SnapPoint = SnapTypeAllowed.PointSnap;
                SnapGrid = SnapTypeAllowed.GridSnap;
                if (IsNewPointSelected(drawArea))
                {
                    FindSnapFirstPoint(drawArea, snapResult, true);
                }
                SnapGuidePoint(drawArea, rawMousePoint, snapResult);
            }
            base.OnMouseMove(drawArea, e);
        }

        /// <summary>
        /// A click position moves handles 1 and 3 and records the snapped number, or 0 if none, in
        /// ptnos[1]. Without a click position, handle 2 is placed at the centre point ptnos[0], or
        /// given null when no centre number is known. Guides are rebuilt after either update.
        /// </summary>
        public override void TrackerUpdate(DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno)
        {
            if (clickPoint != null)
            {
                Tracker.TrackerUpdate(drawArea, 1, clickPoint, snapptno);
                Tracker.TrackerUpdate(drawArea, 3, clickPoint, snapptno);
                ptnos[1] = snapptno;
            }
            else
            {
                if (ptnos[0] != 0)
                {
                    clickPoint = Tracker.GetPointD(drawArea, ptnos[0]);
                }
                Tracker.TrackerUpdate(drawArea, 2, clickPoint, ptnos[0]);
            }
            
            Tracker.CheckDirectionAndAddGuides(drawArea); // after point drawn

        }

    }
}
