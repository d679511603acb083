/*
 * Offsets a chosen base line, arc or internal-layer string sideways by a left and a right
 * distance, creating new points and entities on each side whose offset is nonzero. The base comes
 * from an entity selected before the tool starts (ToolStart), from clicks (OnMouseUp), or from
 * typed point numbers that GetInputData reads from the input form. OnMouseUp can also set each
 * side's offset by clicking a location. NewEntity is the store path: it parses the form again
 * through GetInputData and then, inside one undo group, runs CalcNewPoint, which picks the line,
 * arc or path branch from selectedEntity. clickPointNos, inputOffsets, inputDeltas and
 * selectedEntity are shared state written by the input methods and read by CalcNewPoint, so they
 * must be filled before a store.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using JaltaRa;
using File_MCD;
using Base.Drawing;
using DrawTools.App;

namespace DrawTools
{
    internal class ToolOffsetParallelString : ToolObject
    {
        /// <summary>
        /// Entity whose type decides the branch in CalcNewPoint. Null means the two point numbers
        /// are offset as a plain line. Step 2 clears it, so a second point given by hand always
        /// takes the line branch.
        /// </summary>
        Entity selectedEntity;
        /// <summary>
        /// True when CheckDirection reversed an arc's ends during a pick. CalcNewPoint swaps the
        /// ends back, and NewEntityArcSegment uses this flag to choose which side gets the larger
        /// radius.
        /// </summary>
        bool arcSelectedClockwise;
        /// <summary>
        /// Offset distance per side. An entry that SurveyMaths.iszero accepts makes CalcNewPoint
        /// skip that side entirely.
        /// </summary>
        double[] inputOffsets = new double[2];
        /// <summary>
        /// Height change per side, passed to CalculateHeight for every new point on that side.
        /// </summary>
        float[] inputDeltas = new float[2];
        /// <summary>
        /// Whether each delta field held any text, kept apart from its parsed value and handed to
        /// the path branch through SetOffset.
        /// </summary>
        bool[] inputDeltasValid = new bool[2];
        /// <summary>
        /// Preview entities that TrackerReset disposes.
        /// </summary>
        ArrayList trackerEntities = new ArrayList();

        public ToolOffsetParallelString(AppManager Appin, string data, int type) : base(Appin)
        {
	        Ex = data;
	        ToolType = type; 
        }
        public override void Initial()
        {
            // Six input steps in the order GetInputData reads them: from point, to point, then an
            // offset and a height delta for each side.
            Steps = 6;
	        AddFirstMenuName("Draw.OffsetParallelString");
	        AllowNewPoint = false;
	        UseExtendedDataEntry = true;
	        AllowObjectSelectionMenu = true;
            // GetInputData requires only the first two click point slots to be nonzero. Slot 2
            // holds an arc centre and is not checked.
            ValidClickPoints = 2;

	        base.Initial();
        }
        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
	        base.ToolStart(func, drawArea);
	        PointData.DefaultCode = "OFFSET";

	        // The form is created from ToolType only when no valid one exists, so it is reused
	        // across starts.
	        if (!ValidInputForm()) InputForm = drawArea.FormFactory.CreateForm(ToolType);
	        InputShow();
            
            // Switches are added only on the first start. The initial state of Create String comes
            // from the settings that ToolCancel writes back.
            if (Switches.Count == 0)
            {
                AddFormSwitch(drawArea, "07.Auto.Store");
                AddFormSwitch(drawArea, "20.Lock.Distance");
                AddFormSwitch(drawArea, "50.Enter.Point.Attributes");
                AddFormSwitch(drawArea, "60.Create.String", App.PgmSet.GetToolSettings.StringParallelOffset);
            }

	        ToolSetFocus(drawArea);
	        selectedEntity = null;

		    // Setup for lock
		    if (GetSwitch("20.Lock.Distance"))
            {
                // With the lock on, Steps drops from six to three, so only the point fields and
                // the first offset field are stepped through and the held offsets are reused for
                // every new base.
                InputForm.SetExtraData("20.Lock.Distance", new string[] { "False" });
        	    Steps = 3;
            }

	        // Update input from any selected entity - may need to reverse directions
            selectedEntity = drawArea.LayerMng.GetSelectedEntity();

	        // A selection made before the tool started fills the two point fields and moves focus
	        // to step 1.
	        if (selectedEntity != null)
            {
                string[] msg = new string[10];
                Layer layer = drawArea.LayerMng.GetLayerByID(selectedEntity.LayerID);

                if (layer != null)
                {
                    // All three slots are zeroed first. An entity that is not an internal layer,
                    // an arc or a line leaves slot 0 at zero, so the fields are not filled. For a
                    // line, slot 2 stays zero.
                    clickPointNos[0] = clickPointNos[1] = clickPointNos[2] = 0;
                    // For an internal layer, the string's start and end points stand in as the
                    // base ends.
                    if (layer.LayerInternal)
                        layer.GetStartEndPoints(false, ref clickPointNos[0], ref clickPointNos[1]);
                    else if (selectedEntity.GetType() == typeof(Draw2PointArc))
                    {
	                    // For an arc the end points are GetPointNo(0) and GetPointNo(2) and the
	                    // centre is GetPointNo(1). The centre goes into slot 2, which the arc code
	                    // reads as its centre. The ends are in stored order, so the arc is not
	                    // taken as clockwise, whatever an earlier pick left.
	                    clickPointNos[0] = selectedEntity.GetPointNo(0);
		                clickPointNos[1] = selectedEntity.GetPointNo(2);
                        clickPointNos[2] = selectedEntity.GetPointNo(1);
                        arcSelectedClockwise = false;
                    }
                    else if (selectedEntity.GetType() == typeof(DrawLine))
                    {
	                    clickPointNos[0] = selectedEntity.GetPointNo(0);
		                clickPointNos[1] = selectedEntity.GetPointNo(1);
                    }

		            msg[0] = App.PgmSet.IntegerText((long)clickPointNos[0]);
		            msg[1] = App.PgmSet.IntegerText((long)clickPointNos[1]);
                }

		        // CurrentStep is set to 1 inside the call.
		        if (clickPointNos[0] != 0) InputSetDataAndFocus(msg, CurrentStep = 1, -1);
	        }
        }
        public override bool ToolCancel(DrawAreaControl drawArea)
        {
	        // Saved so the next ToolStart that builds the switches starts Create String in the
	        // same state.
	        App.PgmSet.GetToolSettings.StringParallelOffset = Switches["60.Create.String"];
	        return base.ToolCancel(drawArea);
        }
        public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
        {
	        if (data == "20.Lock.Distance")
	        {
                // The form is told the switch state, and Steps flips between three and six,
                // matching what ToolStart does when the lock is on at start.
                InputForm.SetExtraData(data, new string[] { GetSwitch(data).ToString() });
            
                if (Steps == 3) Steps = 6;
		            else Steps = 3;
	        }
	        return base.ToggleSwitch(drawArea, data);
        }
        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
	        bool retval = false;
	        // q is the index of the next form field. data[0] carries the command, so the fields
	        // start at 1. Setting q to 99 after the last field marks full success, so the finally
	        // block validates only when every field parsed. After an exception, ToolError is given
	        // q-1.
	        int q = 1;

        	TrackerReset(drawArea);
	        try
            {
		        clickPointNos[0] = PointValidation(drawArea, 0, data[q++]);
		        clickPointNos[1] = PointValidation(drawArea, 1, data[q++]);

		        inputOffsets[LEFT] = App.PgmSet.DistanceValue(data[q++]);
		        inputDeltas[LEFT] = (float)App.PgmSet.DistanceValue(data[q]);
                // An empty field is recorded separately, so the path branch can tell a blank delta
                // from an entered one.
                inputDeltasValid[LEFT] = !System.String.IsNullOrEmpty(data[q]);
                q++;

		        inputOffsets[RIGHT] = App.PgmSet.DistanceValue(data[q++]);
		        inputDeltas[RIGHT] = (float)App.PgmSet.DistanceValue(data[q]);
                inputDeltasValid[RIGHT] = !System.String.IsNullOrEmpty(data[q]);
                q++;

                q = 99;
	        }
	        catch (Exception Ex){ ToolError(q-1, Ex.Message); }
	        finally
	        {
		        if (q >= 99)
		        {
			        retval = true;
			        // A zero point number means the point was not found. Both ends must be set
			        // before the input counts as valid.
			        for (int c = 0; c < ValidClickPoints; c++)
			            if (clickPointNos[c] == 0) retval = false;  // point is not valid

                    // Handle 3 is the only handle TrackerUpdate acts on.
                    TrackerUpdate(drawArea, 3, new PointD(), clickPointNos[0], false);
			        drawArea.ViewRefresh();
		        }
	        }
	        return retval;
        }
        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
	        bool retval = false;

	        // Only a NewLine command stores, and only when the form parses with both base points
	        // valid.
	        if (data[0].Contains("NewLine") && GetInputData(drawArea, data))
	        {
                NewEntityBase thisPoint = GetPointEntryData(drawArea, data);
                // Returns without storing anything.
                if (thisPoint.JumpToToolBar) return false;

                // All points and entities for both sides go into one undo group named
                // ParallelString. They are committed before the drawing lock is released.
                using (ControlBase.CaldeLin.UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "ParallelString"))
                {
                    ArrayList coords = new ArrayList();
                    CalcNewPoint(drawArea, coords, true, thisPoint);
                    ControlBase.CaldeLin.UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                }
		        Tool.ClearStatusMessage(drawArea);
                retval = true;
		        // Without the lock, focus returns to step 3, the first offset field, so another
		        // offset can be stored against the same base. With the lock, focus returns to step
		        // 1 so the next base can be picked.
		        if (!GetSwitch("20.Lock.Distance")) CurrentStep = 3;
		            else CurrentStep = 1;

		        if (ValidInputForm())
		        {
    			    InputSetStoreComplete(true);
			        InputSetFocusToControl(false);
			        drawArea.ViewRefresh();
		        }
	        }
	        return retval;
        }
        private bool CalcNewPoint(DrawAreaControl drawArea, ArrayList coords, bool updateNow, NewEntityBase thisPoint)
        {
            bool pointsMoved = false, retval = false;

	        double brg = 0;
	        double dst = 0;
	        int lid = 0;
            Type entType = typeof(DrawLine);
            Layer layer = null;

	        if (!updateNow) return true;

	        ClearLastPointData();
            // With nothing selected, entType stays DrawLine and the two click points are offset as
            // a straight line.
            if (selectedEntity != null)
            {
                layer = drawArea.LayerMng.GetLayerByID(selectedEntity.LayerID);
                // An internal layer is offset as a whole path, whatever type the picked entity
                // has.
                if (layer != null && layer.LayerInternal)
                    entType = typeof(Layer);
                else
                    entType = selectedEntity.GetType();
            }

            if (entType == typeof(DrawLine))
	        {
		        MCfilept fpt = drawArea.mcd.GetFilePoint(clickPointNos[0]);
                MCfilept topt = drawArea.mcd.GetFilePoint(clickPointNos[1]);

		        if (fpt != null && topt != null)
		        {
			        // Bearing and distance from fpt to topt. For example, fpt (0,0) and topt
			        // (10,0) give dst 10, which each side's copy reuses as its length.
			        SurveyMaths.polar(topt.east-fpt.east, topt.north-fpt.north, ref brg, ref dst);

			        // first left offset line
			        if (!SurveyMaths.iszero(inputOffsets[LEFT]))
			            NewEntityLineSegment(drawArea, thisPoint, inputOffsets[LEFT], inputDeltas[LEFT], brg, dst, fpt, topt, true, lid, coords, updateNow);

			        // then right offset line
			        if (!SurveyMaths.iszero(inputOffsets[RIGHT]))
			            NewEntityLineSegment(drawArea, thisPoint, inputOffsets[RIGHT], inputDeltas[RIGHT], brg, dst, fpt, topt, false, lid, coords, updateNow);
		        }
	        }
	        else if (entType == typeof(Draw2PointArc))
	        {
		        // A clockwise pick holds the arc's ends in reverse, so they are swapped back here:
		        // fpt and topt are always the stored start and end.
		        MCfilept fpt = drawArea.mcd.GetFilePoint(clickPointNos[arcSelectedClockwise ? 1 : 0]);
                MCfilept topt = drawArea.mcd.GetFilePoint(clickPointNos[arcSelectedClockwise ? 0 : 1]);
                // The centre is always read from slot 2, which ToolStart and the arc pick in
                // OnMouseUp fill.
                MCfilept cpt = drawArea.mcd.GetFilePoint(clickPointNos[2]);
	
		        if (fpt != null && topt != null && cpt != null)
		        {
			        // first left offset line
			        if (!SurveyMaths.iszero(inputOffsets[LEFT]))
			             NewEntityArcSegment(drawArea, thisPoint, inputOffsets[LEFT], inputDeltas[LEFT], brg, dst, fpt, topt, cpt, true, lid, coords, updateNow);

			        // then right offset line
			        if (!SurveyMaths.iszero(inputOffsets[RIGHT]))
			            NewEntityArcSegment(drawArea, thisPoint, inputOffsets[RIGHT], inputDeltas[RIGHT], brg, dst, fpt, topt, cpt, false, lid, coords, updateNow);
		        }
	        }
            else if (entType == typeof(Layer))
            {
                // The Create String switch turns on the crossing cleanup below.
                bool cleanup = Switches["60.Create.String"];
                DrawPath orgPath = new DrawPath(layer);
                orgPath.AddTangentExtensions();

                PointEntryHalfAngle options = new PointEntryHalfAngle(thisPoint);

                // s indexes inputOffsets directly, so the two passes are the two sides, and each
                // builds its own newPath.
                for (int s = 0; s < 2; s++)
                {
                    DrawPath newPath = new DrawPath();

                    if (!SurveyMaths.iszero(inputOffsets[s]))
                    {
                        // SetOffset receives the side index with both delta arrays and their
                        // validity flags, so options carries the side's height rules into the
                        // segment steps.
                        options.SetOffset(s, inputOffsets[s], inputDeltas, inputDeltasValid);

                        // Each pass loads segment pair i into options. Step1 decides whether an
                        // entity is made and whether it is an arc. Step2 adds that entity, ending
                        // at the world point options.newte/newtn, which FindAddNewWorldPoint finds
                        // or adds. The loop stops two short of the extended path's entity count.
                        for (int i = 0; i < orgPath.CountEntities-2; i++)
                        {
                            bool isArcEntity = false;
                            orgPath.GetSegmentPairs(i, options);

                            if (options.CreateHalfAngleEntityStep1(drawArea, newPath, ref isArcEntity))
                                options.CreateHalfAngleEntityStep2(drawArea, newPath,
                                    FindAddNewWorldPoint(drawArea, drawArea.MCDMng, options.newte, options.newtn, options, 0), isArcEntity);
                        }
                        // Set for any side with a nonzero offset, even if no segment was made, so
                        // RebuildAll is posted.
                        pointsMoved = true;

                        // A zero StartPointNo means the new path has no start point, and the
                        // cleanup is skipped.
                        if (cleanup && newPath.StartPointNo != 0)
                        {
                            bool segmentsRemoved = false;

                            // Each pass deletes the path's entities from both the layer manager
                            // and the MCD manager, adds a point at the first crossing, and removes
                            // the segments between the two crossing indices. If a removal fails,
                            // the loop ends.
                            while (newPath.CheckForCrossingSegments())
                            {
                                SortedList<long, Entity> removedEntities = newPath.DeleteAllEntities(drawArea.LayerMng);
                                drawArea.MCDMng.DeleteEntities(drawArea.LayerMng, removedEntities, false);

                                PointD crossingPoint = new PointD();
                               int newEidNdx = 0;
                                int startEidNdx = newPath.GetFirstCrossingPoint(crossingPoint, ref newEidNdx);
                                uint newPointNo = NewPointEntity(drawArea, thisPoint, crossingPoint, lid);

                                if (!newPath.RemoveSegments(startEidNdx, newEidNdx, crossingPoint, newPointNo))
                                    break;

                                segmentsRemoved = true;
                            }

                            // The trimmed path becomes a new standard string only when something
                            // was cut, and the balloon tells the user.
                            if (segmentsRemoved)
                            {
                                drawArea.LayerMng.CreateNewStandardString(drawArea, newPath, true);
                                drawArea.Owner.ShowBalloon("mc.String.Crossing.Segments");
                            }
                        }
                    }
                }
            }

            // RebuildAll is posted once, after both sides, rather than per entity.
            if (pointsMoved)
                PostCommand(drawArea, "RebuildAll");

	        return retval;
        }
        private uint NewPointEntity(DrawAreaControl drawArea, NewEntityBase thisPoint, PointD crossingPoint, int lid)
        {
	        // CalcNewPoint passes lid as 0 for every point it adds.
	        return FindAddNewWorldPoint(drawArea, drawArea.MCDMng,
                crossingPoint.X, crossingPoint.Y, thisPoint, lid);
        }
        private void NewEntityLineSegment(DrawAreaControl drawArea, NewEntityBase thisPoint, double shiftDistance, float heightDelta, double brg, double dst, MCfilept fpt, MCfilept topt, bool left, int lid, ArrayList coords, bool updateNow)
        {
	        // The start moves from fpt by shiftDistance at right angles to the bearing: brg−90 for
	        // left, brg+90 for right. The end is then placed dst along brg from that start, so the
	        // copy keeps the base's length and direction. With fpt (0,0), topt (10,0) and an
	        // offset of 2, both new ends sit 2 off the base and 10 apart.
	        double newe = fpt.east, newn = fpt.north;
	        SurveyMaths.traverse(left ? brg - 90 : brg + 90, shiftDistance, ref newe, ref newn);
	        double newrt_e = newe, newrt_n = newn;
	        SurveyMaths.traverse(brg, dst, ref newrt_e, ref newrt_n);

	        DrawLine line = new DrawLine(drawArea, newe, newn, newrt_e, newrt_n);

	        if (updateNow)
	        {
		        // Heights are set on thisPoint just before each point is found or added: from fpt
		        // for the start and from topt for the end, each shifted by the side's delta.
		        thisPoint.CalculateHeight(drawArea, fpt, shiftDistance, heightDelta);
		        uint pointNo1 = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, newe, newn, thisPoint, lid);

		        thisPoint.Reset(false, true);
		        thisPoint.CalculateHeight(drawArea, topt, shiftDistance, heightDelta);
		        uint pointNo2 = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, newrt_e, newrt_n, thisPoint, lid);

                // The new line joins the two point numbers just found or added.
                CreateNewUniqueLine(line, pointNo1, pointNo2);
	        }
	        else coords.Add(line);
        }
        private void NewEntityArcSegment(DrawAreaControl drawArea, NewEntityBase thisPoint, double shiftDistance, float heightDelta, double brg, double dst, MCfilept fpt, MCfilept topt, MCfilept cpt, bool left, int lid, ArrayList coords, bool updateNow)
        {
	        double ro1 = 0, ro2 = 0, th = 0;
            // polar returns the bearing first and the distance second, as in the line branch. So
            // ro1 and ro2 are bearings from the centre to each end, and th ends up as the distance
            // from the centre to topt, which serves as the radius for both new ends.
            SurveyMaths.polar(fpt.east-cpt.east, fpt.north-cpt.north, ref ro1, ref th);
            SurveyMaths.polar(topt.east-cpt.east, topt.north-cpt.north, ref ro2, ref th);
	        double offsetAngle = SurveyMaths.arc_length(th, ro1, ro2);
	        double newe = cpt.east, newn = cpt.north;
	        double newrt_e = cpt.east, newrt_n = cpt.north;
	        // sign sets which side grows. For radius 20, shift 2 and a pick that was not clockwise
	        // (sign −1), left uses radius 18 and right uses 22. A clockwise pick gives the
	        // reverse.
	        int sign = arcSelectedClockwise ? 1 : -1;

            if (left)
	        {
                // Each new end lies on the ray from the centre through the matching old end, at
                // the changed radius. newrt_* is the fpt end and newe/newn is the topt end.
                SurveyMaths.traverse(ro1, th+(shiftDistance*sign), ref newrt_e, ref newrt_n);
                SurveyMaths.traverse(ro2, th+(shiftDistance*sign), ref newe, ref newn);
	        }
	        else
	        {
                SurveyMaths.traverse(ro1, th-(shiftDistance*sign), ref newrt_e, ref newrt_n);
                SurveyMaths.traverse(ro2, th-(shiftDistance*sign), ref newe, ref newn);
	        }

            // The new arc keeps the original centre cpt, so it stays concentric with the base.
            Draw2PointArc arc = new Draw2PointArc(drawArea, newrt_e, newrt_n, newe, newn, cpt.east, cpt.north);

	        if (updateNow)
	        {
		        // CalcNewPoint has already put a clockwise arc's ends back in stored order, so each
		        // new point takes its height from the original point at the same end.
		        thisPoint.CalculateHeight(drawArea, fpt, shiftDistance, heightDelta);

		        uint pointNo1 = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, newrt_e, newrt_n, thisPoint, lid);
		        thisPoint.Reset(false, true);

		        thisPoint.CalculateHeight(drawArea, topt, shiftDistance, heightDelta);

		        uint pointNo2 = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, newe, newn, thisPoint, lid);

                // The centre point number clickPointNos[2] is passed, so the new arc shares the
                // base arc's centre point.
                CreateNewUniqueLine(arc, pointNo1, pointNo2, clickPointNos[2]);
	        }
	        else coords.Add(arc);
        }
        public override void OnMouseUp(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
	        PointD clickPoint = drawArea.BackTrackMouseD(e.Location);
            PointI displayPoint = new PointI(e.Location);
            string[] text = new string[10];
	        double lne = 0, lnn = 0;

            SetCurrentEditControl(-1);
	        TrackerReset(drawArea);

            // Step 1 picks the base. A snapped point fills the first field only. Otherwise a line,
            // then an arc, is snapped and selected, and its two ends fill the first two fields.
            if (CurrentStep == 1)
	        {
		        TrackerReset(drawArea);
                // Clears any second point left from an earlier pick, so an old end is not reused
                // with a new first point.
                clickPointNos[1] = 0;
    	        clickPointNos[0] = SnapGuidePoint(drawArea, displayPoint, ref clickPoint, false, true);

       	        if (!BreakCurrentAction)
                {
		            Entity entity = null;

                    if (clickPointNos[0] != 0)
	                {
			            text[CurrentStep-1] = App.PgmSet.IntegerText((long)clickPointNos[0]);
			            InputDataKey = 0;
			            NextStep();
			            InputSetDataAndFocus(text, CurrentStep, -1);
	                }
                    else
	                {
			            entity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
			            if (entity != null)
			            {
				            selectedEntity = entity;
				            clickPointNos[0] = entity.GetPointNo(0);
				            clickPointNos[1] = entity.GetPointNo(1);

				            // CheckDirection may swap the two ends according to the click
				            // location, which decides which side counts as left.
				            CheckDirection(drawArea, clickPoint, ref clickPointNos[0], ref clickPointNos[1], ref lne, ref lnn);
				            text[CurrentStep-1] = App.PgmSet.IntegerText((long)clickPointNos[0]);
				            text[CurrentStep] = App.PgmSet.IntegerText((long)clickPointNos[1]);

					        InputDataKey = 0;
			            }

			            if (entity == null)
                        {
				            entity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(Draw2PointArc));

				            if (entity != null)
				            {
					            selectedEntity = entity;
					            clickPointNos[0] = entity.GetPointNo(0);
					            clickPointNos[1] = entity.GetPointNo(2);
					            clickPointNos[2] = entity.GetPointNo(1);

					            CheckDirection(drawArea, clickPoint, ref clickPointNos[0], ref clickPointNos[1], ref lne, ref lnn);
					            // If slot 1 no longer holds the stored end, CheckDirection swapped
					            // the ends, and the arc is marked clockwise.
					            arcSelectedClockwise = clickPointNos[1] != entity.GetPointNo(2);
					            text[CurrentStep-1] = App.PgmSet.IntegerText((long)clickPointNos[0]);
					            text[CurrentStep] = App.PgmSet.IntegerText((long)clickPointNos[1]);

						        InputDataKey = 0;

				            }
			            }
	                }

		            // Neither a point nor an entity was found, so an error is shown.
		            if (entity == null && clickPointNos[0] == 0)
			            InputDataKey = DisplayMessage(drawArea, "mc.Error.ParallelString");
		            else if (entity != null)
		            {
				        // Exception for selecting an internal layer - must use start/end points
				        // There is no point entry possible when using the internal layers
				        Layer layer = drawArea.LayerMng.GetLayerByID(entity.LayerID);
				        // An internal layer overrides the picked entity's ends with the layer's
				        // start and end points.
				        if (layer != null && layer.LayerInternal)
				        {
					        layer.GetStartEndPoints(false, ref clickPointNos[0], ref clickPointNos[1]);
					        text[0] = App.PgmSet.IntegerText((long)clickPointNos[0]);
					        text[1] = App.PgmSet.IntegerText((long)clickPointNos[1]);
				        }

			            NextStep();  // to keep sync with auto store
                        // The second call skips the to-point field, which the entity already
                        // filled, leaving focus on step 3, the first offset.
                        NextStep();
			            InputSetDataAndFocus(text, CurrentStep, -1);
			            // With the lock on, the held offsets are stored immediately. A failed
			            // store restarts at step 1.
			            if (GetSwitch("20.Lock.Distance"))
			            {
				            InputSetDataAndFocus(text, CurrentStep, -1);
				            if (!ToolAutoStore(drawArea)) CurrentStep = 1;
			            }
		            }
   	            }
	        }
	        else if (CurrentStep == 2)
        	{
		        // A second point given by hand makes the base just two points, so the entity is
		        // dropped and CalcNewPoint uses the line branch.
		        selectedEntity = null;
		        clickPointNos[1] = SnapGuidePoint(drawArea, displayPoint, ref clickPoint, false);

		        if (ValidOrNewPointSelected(drawArea, clickPointNos[1]))
		        {
		            TrackerUpdate(drawArea, CurrentStep, clickPoint, clickPointNos[1]);
			        text[CurrentStep-1] = App.PgmSet.IntegerText((long)clickPointNos[1]);
			        InputDataKey = 0;
			        NextStep();
			        InputSetDataAndFocus(text, CurrentStep, -1);
		        }
		        // On a missing point a message is shown, and RefreshInputForm decides whether the
		        // current entity is destroyed.
		        if (NoValidOrNewPointSelected(drawArea, clickPointNos[1]))
		        {
			        InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound", -1, ref RefreshInputForm);
			        if (RefreshInputForm) DestroyCurrentEntity();
		        }
		        else if (GetSwitch("20.Lock.Distance"))
		        {
			        InputSetDataAndFocus(text, CurrentStep, -1);
			        if (!ToolAutoStore(drawArea)) CurrentStep = 1;
		        }
	        }
	        else if (CurrentStep == 3 || CurrentStep == 5)
	        {
		        // The snapped point is used only for its location, never stored as a base point.
		        uint pointNoUnused = SnapGuidePoint(drawArea, displayPoint, ref clickPoint, false);
		        if (!BreakCurrentAction)
                {
			        MCfilept gpt = drawArea.mcd.GetFilePoint(clickPointNos[0]);
			        MCfilept topt = drawArea.mcd.GetFilePoint(clickPointNos[1]);
			        double sx = 0, sy = 0;
			        double ang = 0;

                    // lne and lnn receive the world coordinates of the snap or click.
                    GetSnapWorldCoordinates(drawArea, pointNoUnused, clickPoint, ref lne, ref lnn);

			        // Offset point is selected by the user
			        // Calculate the new offset distance/direction based on ratios
			        // from the guide and to drawing line being inserted

			        if (ValidInputForm() && gpt != null && topt != null)
			        {
				        drawArea.LayerMng.SelectPoint(pointNoUnused);
				        // The offset is the perpendicular distance from that location to the line
				        // through the two base points, which is also used for an arc. Step 3 fills
				        // index 0 and step 5 fills index 1.
				        double dst = GeometryTools.PerpendicularOffset(lne, lnn, gpt, topt, ref sx, ref sy, ref ang);
				        text[CurrentStep-1] = App.PgmSet.DistanceTextLong(dst);

				        if (CurrentStep == 3) inputOffsets[0] = dst;
				        if (CurrentStep == 5) inputOffsets[1] = dst;

				        // If auto store does not take the input, the tool advances to the
				        // following delta field.
				        if (!ToolAutoStore(drawArea)) NextStep();
				        InputDataKey = 0;
			        }
    		    }
	        }

	        ActivateInputForm(drawArea);
        }
        public override void OnMouseMove(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
            PointD clickPoint = drawArea.BackTrackMouseD(e.Location);
            PointI displayPoint = new PointI(e.Location);

	        // The step follows the focused control, so moving between fields changes the snap
	        // mode.
	        CurrentStep = CurrentEditControl();
	        // With the lock on, fields past step 2 are not stepped through, so focus is forced
	        // back to step 1.
	        if (GetSwitch("20.Lock.Distance") && CurrentStep > 2 && ValidInputForm())
	        {
		        InputSetFocusToControl(CurrentStep = 1);
	        }
	
	        // Reset snaps for current step
	        if (CurrentStep == 1)
	        {
		        // Step 1 also snaps to lines, so OnMouseUp can select a base line or arc.
		        SnapPoint = SnapTypeAllowed.PointAndAllLinesSnap;
		        SnapGrid = SnapTypeAllowed.NoSnap;
	        }
	        else if (CurrentStep == 2)
	        {
		        SnapPoint = SnapTypeAllowed.PointSnap;
		        SnapGrid = SnapTypeAllowed.NoSnap;
	        }
	        else if (CurrentStep == 3 || CurrentStep == 5)
	        {
		        // Offset steps allow grid snap as well, since any location can set a distance.
		        SnapPoint = SnapTypeAllowed.PointSnap;
		        SnapGrid = SnapTypeAllowed.GridSnap;
	        }
	        else
	        {
		        // The delta steps (4 and 6) take no snapping.
		        SnapPoint = SnapTypeAllowed.NoSnap;
		        SnapGrid = SnapTypeAllowed.NoSnap;
	        }

	        SnapGuidePoint(drawArea, displayPoint, ref clickPoint);
	        base.OnMouseMove(drawArea, e);
        }
        public override void TrackerReset(DrawAreaControl drawArea)
        {
	        // Disposes every tracker entity whose Final() is true, then destroys the current
	        // entity and clears the guides.
	        if (trackerEntities != null)
                foreach (Entity ent in trackerEntities)
                    if (ent != null && ent.Final()) ent.Dispose();

	        DestroyCurrentEntity();
	        drawArea.GuideMng.ClearGuideEntities();
        }
        public override void TrackerUpdate(DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno, bool select)
        {
	        // Only handle 3 builds a preview. Entities returned in coords become guide objects and
	        // are kept in trackerEntities for TrackerReset.
	        if (handle == 3)
	        {
		        TrackerReset(drawArea);
                ArrayList coords = new ArrayList();

                if (CalcNewPoint(drawArea, coords, false, null))
                  foreach (Entity entity in coords)
                  {
                      entity.AddNewGuideObject();
                      trackerEntities.Add(entity); 
                  }
	        }
        }
    }
}
