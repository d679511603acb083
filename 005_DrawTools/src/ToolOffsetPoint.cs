/*
 * Places one or two new points at a set distance along a straight line, a two-point arc or an
 * internal-layer string, offset to its left and right. The two reference points, both offsets and
 * the distance come either from form fields or from mouse clicks that fill those fields one step
 * at a time. GetInputData parses the fields and resolves the reference entity through
 * SelectTargetEntity, and CalcNewPoint turns that state into coordinates. TrackerUpdate uses those
 * coordinates to draw preview crosses, and NewEntity adds the points inside an undo transaction.
 * The Lock.Distance and Lock.Offsets switches change how many steps are used and which step
 * follows a store.
 */
using DrawTools.App;
using Base.Drawing;
using System;
using File_MCD;
using JaltaRa;

namespace DrawTools
{
	/// <summary>
	/// Offset tool
	/// </summary>
	class ToolOffsetPoint : ToolObject
	{
		#region variables
		/// <summary>
		/// Distance along the reference from its first point; it comes from the last form field or
		/// from a step-5 click, and CalcNewPoint starts its remainder from it.
		/// </summary>
		double Distance;
		/// <summary>
		/// Offset sizes indexed by LEFT and RIGHT; clicks in steps 3 and 4 store the absolute
		/// perpendicular distance, so the side comes from the slot, not from the sign.
		/// </summary>
		double[] offsets = new double[2];
		/// <summary>
		/// True for a side whose form field is non-empty; only those sides are previewed and
		/// stored, and GetInputData fails when both are false.
		/// </summary>
		bool[] offsetsValid = new bool[2];
		/// <summary>
		/// Reference line, arc or string entity; when null, CalcNewPoint measures along the
		/// straight line between the two click points.
		/// </summary>
		Entity selectedEntity = null;
		/// <summary>
		/// Preview crosses in LEFT and RIGHT slots, created on the first TrackerUpdate and disposed
		/// by TrackerReset.
		/// </summary>
		Entity[] trackerEntities = null;
		/// <summary>
		/// Set by the arc click in OnMouseUp or by the string arc side in CalcNewPoint; when true,
		/// the roles of the first two arc points are swapped.
		/// </summary>
		bool arcSelectedClockwise = false;
		#endregion
		#region constructors
		/// <summary>
		/// Unlike most settings, which are fixed in Initial, the extra data and the tool type come
		/// from the caller.
		/// </summary>
		public ToolOffsetPoint(AppManager Appin, string data, int type)
			: base(Appin)
		{
			Ex = data;
			ToolType = type;
		}
		#endregion
		#region Public methods
		/// <summary>
		/// set toolname, steps, IsDGS and snap definitions.
		/// </summary>
		public override void Initial()
		{
			// Five steps match the five form fields after the command slot: start point, end
			// point, left offset, right offset and distance.
			Steps = 5;
			AddFirstMenuName("Draw.OffsetPoint");
			AllowNewPoint = false;
			UseExtendedDataEntry = true;
			AllowObjectSelectionMenu = true;
			ValidClickPoints = 2;
			base.Initial();
		}
		public override void ToolStart(string func, DrawAreaControl drawArea)
		{
			base.ToolStart(func, drawArea);
			// New points made by this tool take OFFSET as their default code.
			PointData.DefaultCode = "OFFSET";
            // When IsDGS is set, no form is created or shown, and the switch-driven form setup
            // further down is skipped as well.
            if (!IsDGS)
            {
                if (!ValidInputForm())
                {
                    InputForm = drawArea.FormFactory.CreateForm(ToolType);
                }
                // A pending line selection is offered back to the tool, and the form is told to
                // default to the selected entity.
                if (drawArea.SetPostBackSelection(typeof(DrawLine)))
                {
                    // default selected
                    InputForm.SendCommand("InputForm.DefaultToSelected.True");
                }
                InputShow();
            }
            // add switches
            if (Switches.Count == 0)
			{
				AddFormSwitch(drawArea, "07.Auto.Store");
				AddFormSwitch(drawArea, "15.String.Offset");
				AddFormSwitch(drawArea, "18.Lock.Offsets");
				AddFormSwitch(drawArea, "20.Lock.Distance");
				AddFormSwitch(drawArea, "50.Enter.Point.Attributes");
			}
			// set focus
			base.ToolSetFocus(drawArea);
			
			// Clears the entity left over from a previous run before any pre-selection below can
			// set a new one.
			selectedEntity = null;
            
            if (!IsDGS)
            {
                // Lock.Distance wins over Lock.Offsets and turns it off, so the two are never
                // active together; with only two steps, just the reference points are picked.
                if (GetSwitch("20.Lock.Distance"))
                {
                    if (GetSwitch("18.Lock.Offsets"))
                    {
                        Switches["18.Lock.Offsets"] = false;
                    }
                    InputForm.SetExtraData("20.Lock.Distance");
                    Steps = 2;
                }
                else if (GetSwitch("18.Lock.Offsets"))
                {
                    InputForm.SetExtraData("18.Lock.Offsets");
                }
                // A single selected line becomes the reference at once, so the user does not have
                // to click it again.
                if (drawArea.LayerMng.IsSingleTypeSelection() &&
                    drawArea.LayerMng.IsEntitySelected(typeof(DrawLine)))
                {
                    SelectEntity(drawArea, drawArea.LayerMng.GetSelectedEntity(), false, null);
                }
                // ensure values and input are refreshed
                InputForm.SendCommand("InputForm.InputChangedSendMessage");
            }
        }
        /// <summary>
        /// Toggle the switch and adjust form fields and handler (if applicable) accordingly
        /// </summary>
        /// <param name="drawArea">Active drawing area</param>
        /// <param name="data">toggle command data</param>
        /// <returns>Accepted (true) or unrecognized (false) toggle command</returns>
        public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
		{
			// Every case falls through to the base call, which records the toggle; the cases here
			// only adjust the form and the step count.
			switch (data)
			{
				case "18.Lock.Offsets": // lock offsets before selecting line string
					InputForm.SetExtraData(data);
					break;
				// Steps flips between 2 and 5 instead of being read from the switch, so it stays
				// correct only while Steps and the switch change together.
				case "20.Lock.Distance": // steps in 2, no offset selection, distance known, include any string entity
					InputForm.SetExtraData(data);
					if (Steps == 2)
					{
						Steps = 5;
					}
					else
					{
						Steps = 2;
					}
					break;
				// Relabels the distance field as Distance when measuring along a string and as
				// Chainage otherwise.
				case "15.String.Offset":
                    if (!ValidInputForm())
                    {
                        break;
                    }
					if (GetSwitch(data))
					{
						InputForm.SetExtraData("Distance.Name.Distance");
					}
					else
					{
						InputForm.SetExtraData("Distance.Name.Chainage");
					}
					break;
			}

			return base.ToggleSwitch(drawArea, data);
		}
		/// <summary>
		/// Check form input is valid and create tracker if necessary (streaming mode input from form)
		/// </summary>
		/// <param name="drawArea">Active drawing area</param>
		/// <param name="data">line offset input form data</param>
		/// <returns>Ok (true) or error (false)</returns>
		public override bool InputChanged(DrawAreaControl drawArea, string[] data)
		{
			bool valid = false;
			if (GetInputData(drawArea, data))
			{
				valid = true;
			}
			return valid;
		}
		/// <summary>
		/// Get data from input form
		/// </summary>
		/// <param name="drawArea">Active drawing area</param>
		/// <param name="data">input form fields</param>
		/// <returns>Ok (true) or error (false)</returns>
		public override bool GetInputData(DrawAreaControl drawArea, string[] data)
		{
			bool valid = false;
			// Clears the previous preview first, so a failed parse leaves no stale crosses on
			// screen.
			TrackerReset(drawArea);
			// data[0] carries the command text that is tested later for Store, Start, Input or
			// NewLine, so the fields start at index 1.
			int i = 1;
			try
			{
				// data... station, line start, line end, left, right
				PointValidation(drawArea, 0, data[i++], data[0]);
				PointValidation(drawArea, 1, data[i++], data[0]);
				// Emptiness is checked before parsing, so an empty field marks that side as not
				// wanted rather than as zero.
				offsetsValid[LEFT] = !String.IsNullOrEmpty(data[i]);
				offsets[LEFT] = App.PgmSet.DistanceValue(data[i++]);
				offsetsValid[RIGHT] = !String.IsNullOrEmpty(data[i]);
				offsets[RIGHT] = App.PgmSet.DistanceValue(data[i++]);
				Distance = App.PgmSet.DistanceValue(data[i++]);

				// The value 99 marks that every field parsed. If a parse throws, i has already
				// moved past the failing field, so i - 1 names it; a bad left offset leaves i at 4
				// and reports field 3.
				i = 99;
			}
			catch (Exception e)
			{
				ToolError(i - 1, e.Message);
			}
			finally
			{
				if (i >= 99)
				{					
					selectedEntity = null;
					valid = true;
					// At least one side offset is needed before anything can be stored or
					// previewed.
					if (!offsetsValid[LEFT] && !offsetsValid[RIGHT])
					{
						valid = false;
					}
					// The reference entity is looked up only when both point numbers are set, and
					// selectedEntity stays null otherwise.
					if (valid && clickPointNos[0] != 0 && clickPointNos[1] != 0)
					{
						SelectTargetEntity(drawArea);
					}
					// A failed Store shows an error. Any other command instead locks or unlocks
					// the form's store control according to the result so far.
					if (!valid && data[0].Contains("Store"))
					{
						DisplayMessage(drawArea, "mc.Error.Select.String.Text");
					}
					else
					{
						// locked
						InputForm.SendCommand("InputForm.StoreLocked." + (!valid ? "True" : "False"));
						if (data[0].Contains("Start"))
						{
							InputRefresh();
						}
						InputSetFocusToControl(false);
					}
					if (valid)
					{
						// Missing point numbers make the result false after the store lock was
						// already sent, so the form can be unlocked while this call still fails.
						if (clickPointNos[0] == 0 || clickPointNos[1] == 0)
						{
							valid = false;
						}
					}
					// The preview is drawn only for live Input commands, and every other outcome
					// clears it.
					if (valid && data[0].Contains("Input"))
					{
						TrackerUpdate(drawArea, 1, new PointD(), clickPointNos[0], false);
					}
					else
					{
						TrackerReset(drawArea);
					}
				}
			}
            // Set on every path, failure included, so the view refreshes after each form change.
            drawArea.MouseRefreshRequired = true;
            return valid;
		}
		/// <summary>
		/// Get data and reset for next action
		/// </summary>
		/// <param name="drawArea">Active drawing area</param>
		/// <param name="data">form data</param>
		/// <returns>Ok (true) or error (false)</returns>
		public override bool NewEntity(DrawAreaControl drawArea, string[] data)
		{
			bool valid = false;
            // Only a NewLine command stores points, and GetInputData runs again first so the
            // entity and offsets match the current fields.
            if (data[0].Contains("NewLine") && GetInputData(drawArea, data))
			{
				var formPointAttributes = GetPointEntryData(drawArea, data);
				// A request to jump to the toolbar abandons the store and returns false.
				if (formPointAttributes.JumpToToolBar)
				{
					return false;
				}
				float fromHeight = 0;
				float toHeight = 0;
				// Starts as the full distance; CalcNewPoint replaces it with the distance inside
				// the found segment only when it measures along a string.
				double setoutChainage = Distance;
				double setoutEast = 0;
				double setoutNorth = 0;
				double rightEast = 0;
				double rightNorth = 0;
				double setoutRadius = 0;
				int ent_no = 0;
				// Other entity types are not stored, and the method returns false for them.
				if (selectedEntity == null || selectedEntity.GetType() == typeof(DrawLine) || selectedEntity.GetType() == typeof(Draw2PointArc))
				{
					if (CalcNewPoint(drawArea, ref setoutEast, ref setoutNorth, ref rightEast, ref rightNorth, ref setoutRadius, ref setoutChainage, ref fromHeight, ref toHeight))
					{
                        // The drawing stays locked while both points are added, so the left and
                        // right points undo as a single action named after the command.
                        using (ControlBase.CaldeLin.UndoRedoManager.StartAndLock(drawArea.DrawingLock(), data[0] + ".Offset.Point"))
                        {
						    // Heights are graded between the two reference ends only when both
						    // heights are valid, using the chainage and the reference length from
						    // CalcNewPoint.
						    if (drawArea.mcd.HeightValid(fromHeight) && drawArea.mcd.HeightValid(toHeight))
						    {
							    formPointAttributes.CalculateHeightAtGrade(fromHeight, toHeight, setoutChainage, setoutRadius, 0f);
						    }
						    if (offsetsValid[LEFT])
						    {
							    FindAddNewWorldPoint(drawArea, drawArea.MCDMng, setoutEast, setoutNorth, formPointAttributes, ent_no);
							    formPointAttributes.Reset(false, true);
						    }
						    if (offsetsValid[RIGHT])
						    {
							    FindAddNewWorldPoint(drawArea, drawArea.MCDMng, rightEast, rightNorth, formPointAttributes, ent_no);
						    }
                            ControlBase.CaldeLin.UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                        }
                        Tool.ClearStatusMessage(drawArea);
						valid = true;
						// Sets the step after a store: Lock.Distance returns to picking a new
						// reference, Lock.Offsets asks only for a new distance, and otherwise the
						// offsets are entered again.
						if (GetSwitch("20.Lock.Distance"))
						{
							CurrentStep = 1;
						}
						else if (GetSwitch("18.Lock.Offsets"))
						{
							CurrentStep = 5;
						}
						else
						{
							CurrentStep = 3;
						}
                        if (ValidInputForm())
                        {
                            InputSetStoreComplete(true);
                            InputSetFocusToControl(false);
                        }
                        TrackerClearGuideEntities(drawArea);
					}
				}
			}
			return valid;
		}
		public void SelectTargetEntity(DrawAreaControl drawArea)
		{
			// The lookup is tried in both point orders so the entity is found whichever way it was
			// drawn.
			selectedEntity = drawArea.LayerMng.FindEntity(clickPointNos[0], clickPointNos[1]);
			if (selectedEntity == null)
			{
				selectedEntity = drawArea.LayerMng.FindEntity(clickPointNos[1], clickPointNos[0]);
			}
			// The string lookup is used only when String.Offset is on; if everything fails,
			// selectedEntity stays null and the straight-line case applies.
			if (selectedEntity == null && Switches["15.String.Offset"])
			{
				selectedEntity = drawArea.LayerMng.FindStringEntity(clickPointNos[0], clickPointNos[1]);
			}
		}
		/// <summary>
		/// Computes the left point into newfe/newfn and the right point into newte/newtn, plus the
		/// end heights for the grade. On an arc the same slots are used (see the
		/// traverses below). Returns false when the needed file points cannot be read.
		/// </summary>
		private bool CalcNewPoint(DrawAreaControl drawArea, ref double newfe, ref double newfn, ref double newte,
			ref double newtn, ref double arclength, ref double segmentDistance, ref float heightFrom, ref float heightTo)
		{
			bool result = false;
			double cb = 0, sideCB = 0;
			Layer internalLayer = null;
			// pt3 is used only in the arc case, as the point that the radial bearings start from.
			uint pt1 = clickPointNos[0], pt2 = clickPointNos[1], pt3 = clickPointNos[2];
			if (selectedEntity != null)
			{
				// Only an internal layer is kept, so lines on ordinary layers are handled by their
				// own entity type.
				internalLayer = drawArea.LayerMng.GetLayerByID(selectedEntity.LayerID);
				if (internalLayer != null && !internalLayer.LayerInternal)
				{
					internalLayer = null;
				}
			}
			double remainder = Distance;
			char arcside = LINE;
			if (internalLayer != null)
			{
				if (GetSwitch("15.String.Offset"))
				{
					internalLayer.DistanceToNearestEnd(0u);
					uint[] nearestvertexpair = null;
					double workremainder = remainder;
					// On return, workremainder holds the distance consumed by the segments before
					// the found one, so remainder becomes the distance within that segment.
					// Example: Distance 55 with 40 consumed by earlier segments leaves 15 along
					// the found segment.
					nearestvertexpair = internalLayer.FindClosestVertexPair(ref workremainder, ref arcside);
					if (nearestvertexpair != null)
					{
						pt1 = nearestvertexpair[0];
						pt2 = nearestvertexpair[1];
						pt3 = nearestvertexpair[2];
						remainder -= workremainder;
						segmentDistance = remainder;
						// A counterclockwise arc keeps the vertex order. A clockwise one swaps the
						// first two vertices so that pt1 and pt2 match the arc branch's swap.
						if (arcside == CCW)
						{
							arcSelectedClockwise = false;
						}
						else
						{
							if (arcside == CW)
							{
								pt1 = nearestvertexpair[1];
								pt2 = nearestvertexpair[0];
								arcSelectedClockwise = true;
							}
						}
					}
				}
				else
				{
					// Without String.Offset, an internal layer is ignored and the entity is
					// treated alone.
					internalLayer = null;
				}
			}
			if ((selectedEntity == null || // chainage across
					(internalLayer == null && selectedEntity.GetType() == typeof(DrawLine)) || //chainage ref entity type
					(internalLayer != null && arcside == LINE)))
			{
				MCfilept pt1f = drawArea.mcd.GetFilePoint(pt1);
				MCfilept pt2f = drawArea.mcd.GetFilePoint(pt2);
				if (pt1f != null && pt2f != null)
				{
					// chainage reference across grid
					SurveyMaths.polar(pt2f.east - pt1f.east, pt2f.north - pt1f.north, ref cb, ref arclength);
					// start point
					newfe = pt1f.east;
					newfn = pt1f.north;
					heightFrom = pt1f.height;
					// Moves from pt1 along the line by the remainder; a remainder of 30 on a
					// 100-long line gives the base point 30 from pt1.
					SurveyMaths.traverse(cb, remainder, ref newfe, ref newfn);
					// end point
					newte = newfe;
					newtn = newfn;
					heightTo = pt2f.height;
					// Bearings of minus and plus 90 put the two offsets on opposite sides, at
					// right angles to the line.
					SurveyMaths.traverse(cb - 90, offsets[LEFT], ref newfe, ref newfn);
					SurveyMaths.traverse(cb + 90, offsets[RIGHT], ref newte, ref newtn);
					result = true;
				}
			}
			else if ((internalLayer == null && selectedEntity.GetType() == typeof(Draw2PointArc)) ||
                  (internalLayer != null && arcside != LINE))
			{
				MCfilept ptc = null, pte = null, ptr;
				if (arcSelectedClockwise)
				{
					ptc = drawArea.mcd.GetFilePoint(pt2);
					pte = drawArea.mcd.GetFilePoint(pt1);
				}
				else
				{
					ptc = drawArea.mcd.GetFilePoint(pt1);
					pte = drawArea.mcd.GetFilePoint(pt2);
				}
				ptr = drawArea.mcd.GetFilePoint(pt3);
				if (ptc != null && pte != null && ptr != null)
				{
					double radius = 0;
					// centre to radial
					SurveyMaths.polar(ptc.east - ptr.east, ptc.north - ptr.north, ref cb, ref radius);
					// centre to arc pt
					SurveyMaths.polar(pte.east - ptr.east, pte.north - ptr.north, ref sideCB, ref radius);
					// arc length check
					arclength = SurveyMaths.arc_length(radius, cb, sideCB);
					// chainage remainder to angle
					double delta = remainder / radius * (180 / Math.PI);
					// new tangent bearing
					if (!arcSelectedClockwise)
					{
						// Counterclockwise travel turns back from the start bearing, while
						// clockwise travel turns forward from the end bearing. The end heights
						// follow the same order.
						cb = cb - delta;
						heightFrom = ptc.height;
						heightTo = pte.height;
					}
					else
					{
						cb = sideCB + delta;
						heightFrom = pte.height;
						heightTo = ptc.height;
					}
					// new chainage point
					newte = newfe = ptr.east;
					newtn = newfn = ptr.north;
					if (!arcSelectedClockwise)
					{
						// The radial bearing runs from the radius point outwards, so the left
						// offset shortens the radius for an anticlockwise arc and lengthens it for
						// a clockwise one. The left value is written into newfe here, the same
						// slot as the straight-line case.
						SurveyMaths.traverse(cb, radius - offsets[LEFT], ref newfe, ref newfn);
						SurveyMaths.traverse(cb, radius + offsets[RIGHT], ref newte, ref newtn);
						result = true;
					}
					else
					{
						SurveyMaths.traverse(cb, radius + offsets[LEFT], ref newfe, ref newfn);
						SurveyMaths.traverse(cb, radius - offsets[RIGHT], ref newte, ref newtn);
						result = true;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// reset tracker for next action.
		/// </summary>
		/// <param name="drawArea">Active drawing area</param>
		public override void TrackerReset(DrawAreaControl drawArea)
		{
			// Only crosses whose Final check passes are disposed. The array itself is kept for
			// reuse.
			if (trackerEntities != null)
			{
				foreach (Entity trackerEnt in trackerEntities)
				{
					if (trackerEnt != null && trackerEnt.Final())
					{
						trackerEnt.Dispose();
					}
				}
			}
			DestroyCurrentEntity();
			drawArea.GuideMng.ClearGuideEntities();
		}
		/// <summary>
		/// Update tracker with guide last to be assigned to clickPointNos[handle] if select is true
		/// </summary>
		/// <param name="drawArea">Active drawing area</param>
		/// <param name="handle">The point to be updated</param>
		/// <param name="clickPoint">The clicked location</param>
		/// <param name="snapptno">The snapped guide point number or 0</param>
		/// <param name="select">Store or tracking input form</param>
		public override void TrackerUpdate(DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno, bool select)
		{
			// The handle, click point and snap number are not read; the preview is always rebuilt
			// from the current tool state.
			if (trackerEntities == null)
			{
				trackerEntities = new Entity[2];
			}
			double newfe = 0, newfn = 0, newte = 0, newtn = 0, arclength = 0, remainder = 0;
			float fromHeight = 0, toHeight = 0;
			bool valid = CalcNewPoint(drawArea, ref newfe, ref newfn,
				ref newte, ref newtn, ref arclength, ref remainder, ref fromHeight, ref toHeight);
			// The reset comes after the calculation but runs whatever its result, so a failed
			// calculation still removes the old crosses.
			TrackerReset(drawArea);
			if (valid)
			{
				PointW pt = new PointW();
				if (offsetsValid[LEFT])
				{
					pt.e = newfe;
					pt.n = newfn;
					// CurrentEntity is cleared so TrackerDrawCross makes a new cross, which is
					// then kept in its side's slot.
					CurrentEntity = null;
					TrackerDrawCross(drawArea, pt.ToPointD());
					trackerEntities[LEFT] = CurrentEntity;
				}
				if (offsetsValid[RIGHT])
				{
					pt.e = newte;
					pt.n = newtn;
					CurrentEntity = null;
					TrackerDrawCross(drawArea, pt.ToPointD());
					trackerEntities[RIGHT] = CurrentEntity;
				}
			}
		}
		/// <summary>
		/// Process Mouse up message for current action
		/// </summary>
		/// <param name="drawArea">Active drawing area</param>
		/// <param name="e">Mouse position, modifier keys and clicks</param>
		public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
		{
			PointD cPoint = drawArea.BackTrackMouseD(e.Location);
			PointI cPointi = new PointI(e.Location);
			string[] fields = new string[10];
			SetCurrentEditControl(-1);
			TrackerReset(drawArea);
			double cb = 0;
			double sidecb = 0;
			if (CurrentStep == 1)
			{
				// Step 1 first tries a point. If none is hit, it tries a line and then an arc, and
				// the entity supplies both reference points at once.
				clickPointNos[0] = SnapGuidePoint(drawArea, cPointi, ref cPoint, false, true);
				if (!BreakCurrentAction)
				{
					if (clickPointNos[0] != 0)
					{
						fields[CurrentStep - 1] = App.PgmSet.IntegerText(clickPointNos[0]);
						InputDataKey = 0;
						NextStep();
						SelectTargetEntity(drawArea);
					}
					else
					{
						Entity ent = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
						if (ent != null)
						{
							selectedEntity = ent;
							clickPointNos[0] = ent.GetPointNo(0);
							clickPointNos[1] = ent.GetPointNo(1);
							// CheckDirection takes the end numbers by reference and may reorder
							// them from the click position.
							CheckDirection(drawArea, cPoint, ref clickPointNos[0], ref clickPointNos[1], ref cb, ref sidecb);
							fields[CurrentStep - 1] = App.PgmSet.IntegerText(clickPointNos[0]);
							fields[CurrentStep] = App.PgmSet.IntegerText(clickPointNos[1]);
							InputDataKey = 0;
							NextStep();
						}
						else
						{
							ent = drawArea.LayerMng.SnapToAndSelectEntity(typeof(Draw2PointArc));
							if (ent != null)
							{
								selectedEntity = ent;
								clickPointNos[0] = ent.GetPointNo(0);
								clickPointNos[1] = ent.GetPointNo(2);
								clickPointNos[2] = ent.GetPointNo(1);
								CheckDirection(drawArea, cPoint, ref clickPointNos[0], ref clickPointNos[1], ref cb, ref sidecb);
								// The arc counts as clockwise when the direction check moved the
								// arc's third stored point, index 2, out of the end slot.
								arcSelectedClockwise = !(clickPointNos[1] == ent.GetPointNo(2));
								fields[CurrentStep - 1] = App.PgmSet.IntegerText(clickPointNos[0]);
								fields[CurrentStep] = App.PgmSet.IntegerText(clickPointNos[1]);
								InputDataKey = 0;
								NextStep();
							}
						}
						if (ent != null)
						{
							if (GetSwitch("15.String.Offset"))
							{
								Layer ilayer = drawArea.LayerMng.GetLayerByID(ent.LayerID);
								if (ilayer != null && ilayer.LayerInternal)
								{
									// With String.Offset on and an internal layer, the whole
									// string's start and end points replace the clicked entity's
									// end points.
									ilayer.GetStartEndPoints(false, ref clickPointNos[0], ref clickPointNos[1]);
									fields[0] = App.PgmSet.IntegerText(clickPointNos[0]);
									fields[1] = App.PgmSet.IntegerText(clickPointNos[1]);
								}
							}
							if (GetSwitch("20.Lock.Distance"))
							{
								InputSetDataAndFocus(fields, CurrentStep, -1);
								if (!ToolAutoStore(drawArea))
								{
									CurrentStep = 1;
								}
							}
							else if (GetSwitch("18.Lock.Offsets"))
							{
								CurrentStep = 5;
							}
							else
							{
								// NextStep runs a second time here because the entity click
								// already supplied both reference points, so the end-point step is
								// passed over.
								NextStep();
							}
						}
					}
				}
			}
			else if (CurrentStep == 2)
			{
				// The old entity is cleared, so a new second point is checked against the entity
				// lookup again.
				selectedEntity = null;
				clickPointNos[1] = SnapGuidePoint(drawArea, cPointi, ref cPoint, false);
				if (!BreakCurrentAction)
				{
					if (ValidOrNewPointSelected(drawArea, clickPointNos[1]))
					{
						SelectTargetEntity(drawArea);
						TrackerUpdate(drawArea, CurrentStep, cPoint, clickPointNos[1]);
						fields[CurrentStep - 1] = App.PgmSet.IntegerText(clickPointNos[1]);
						InputDataKey = 0;
					}
					if (NoValidOrNewPointSelected(drawArea, clickPointNos[1]))
					{
						InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound", -1, ref RefreshInputForm);
						// When the message asks for the form to be refreshed, the partial tracker
						// is removed.
						if (RefreshInputForm)
						{
							DestroyCurrentEntity();
						}
					}
					else if (GetSwitch("20.Lock.Distance"))
					{
						InputSetDataAndFocus(fields, CurrentStep, -1);
						if (!ToolAutoStore(drawArea))
						{
							CurrentStep = 1;
						}
					}
					else if (GetSwitch("18.Lock.Offsets"))
					{
						CurrentStep = 5;
					}
					else
					{
						NextStep();
					}
				}
			}
			else if (CurrentStep == 3 || CurrentStep == 4)
			{
				uint ptno = SnapGuidePoint(drawArea, cPointi, ref cPoint, false);
				if (!BreakCurrentAction)
				{
					PointD ptLocation = new PointD();
					double andir = 0;
					GetSnapWorldCoordinates(drawArea, ptno, cPoint, ref ptLocation.X, ref ptLocation.Y);
					if (ValidInputForm())
					{
						drawArea.LayerMng.SelectPoint(ptno);
						// For a plain line without String.Offset, the offset is measured to the
						// infinite line through the two points, not to the drawn entity.
						bool infinite = (!GetSwitch("15.String.Offset") && selectedEntity != null &&
							selectedEntity.GetType() == typeof(DrawLine));
						double off = drawArea.LayerMng.GetPerpendicularOffset(clickPointNos[0], clickPointNos[1], ptLocation,
							(infinite ? null : selectedEntity), ref andir);
						if (CurrentStep == 3)
						{
							offsets[LEFT] = Math.Abs(off);
						}
						else
						{
							offsets[RIGHT] = Math.Abs(off);
						}
						fields[CurrentStep - 1] = App.PgmSet.DistanceTextLong(Math.Abs(off));
						InputSetDataAndFocus(fields, CurrentStep, -1);
						if (!ToolAutoStore(drawArea))
						{
							NextStep();
						}
						InputDataKey = 0;
					}
				}
			}
			else
			{
				// In step 5 a snapped point or a line sets the distance; the value written into
				// andir becomes Distance.
				uint ptno = SnapGuidePoint(drawArea, cPointi, ref cPoint, false);
				if (!BreakCurrentAction)
				{
					PointD ptLocation = new PointD();
					double andir = 0;
					Entity ent = null;
					if (ptno != 0)
					{
						GetSnapWorldCoordinates(drawArea, ptno, cPoint, ref ptLocation.X, ref ptLocation.Y);
						drawArea.LayerMng.SelectPoint(ptno);
						bool infinite = (!GetSwitch("15.String.Offset") && selectedEntity != null &&
							selectedEntity.GetType() == typeof(DrawLine));
						drawArea.LayerMng.GetPerpendicularOffset(clickPointNos[0], clickPointNos[1], ptLocation,
							(infinite ? null : selectedEntity), ref andir);
					}
					else
					{
						ent = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
						if (ent != null)
						{
							uint nel = ent.GetPointNo(0);
							uint nel1 = ent.GetPointNo(1);
							CheckDirection(drawArea, cPoint, ref nel, ref nel1, ref cb, ref andir);
						}
					}
					if (ptno != 0 || ent != null)
					{
						Distance = andir;
						fields[CurrentStep - 1] = App.PgmSet.DistanceTextLong(Distance);
						InputSetDataAndFocus(fields, CurrentStep, -1);
						ToolAutoStore(drawArea);
						InputDataKey = 0;
					}
				}
			}
			// A negative InputDataKey, as set by a displayed message, stops the fields from being
			// written back.
			if (ValidInputForm() && !BreakCurrentAction)
			{
				if (InputDataKey > -1)
				{
					InputSetDataAndFocus(fields, CurrentStep, -1);
				}
			}
			ActivateInputForm(drawArea);
		}
		/// <summary>
		/// Process Mouse Move message for current action
		/// </summary>
		/// <param name="drawArea">Active drawing area</param>
		/// <param name="e">Mouse position</param>
		public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
		{
			
			PointD mPoint = drawArea.BackTrackMouseD(e.Location);
			PointI mPointi = new PointI(e.Location);

			// The step follows the focused form control, so moving between fields changes the
			// snapping and the preview.
			CurrentStep = CurrentEditControl();
			// With Lock.Distance on, only the two reference steps are used, so focus returns to
			// the first field.
			if (GetSwitch("20.Lock.Distance") && CurrentStep > 2)
			{
				if (ValidInputForm())
				{
					InputSetFocusToControl(CurrentStep = 1);
				}				
			}
			// Grid snapping is allowed only while offsets are being picked in steps 3 and 4.
			SnapGrid = SnapTypeAllowed.NoSnap;
			if (CurrentStep == 1)
			{
				// Step 1 snaps to strings when String.Offset is on, and to arcs and lines
				// otherwise, matching the lookups in OnMouseUp.
				if (GetSwitch("15.String.Offset"))
				{
					SnapPoint = SnapTypeAllowed.PointAndStringSnap;
				}
				else
				{
					SnapPoint = SnapTypeAllowed.PointArcLineSnap;
				}
			}
			else if (CurrentStep == 2)
			{
				SnapPoint = SnapTypeAllowed.PointSnap;
			}
			else if (CurrentStep == 3 || CurrentStep == 4)
			{
				SnapPoint = SnapTypeAllowed.PointSnap;
				SnapGrid = SnapTypeAllowed.GridSnap;
			}
			else if (CurrentStep == 5)
			{
				SnapPoint = SnapTypeAllowed.PointAndLineSnap;
			}
			if (CurrentStep == 2)
			{
				// Step 2 draws a rubber-band line from the first reference point.
				TrackerDrawLineMouseMove(drawArea, mPointi, ref mPoint, clickPointNos[0], clickPointNos[1]);
			}
			else
			{
				// The preview is rebuilt only when it is missing or deleted, not on every mouse
				// move.
				if (CurrentEntity == null || CurrentEntity.Deleted)
				{
					TrackerUpdate(drawArea, 3, new PointD(), clickPointNos[0], false);
				}
			}
			SnapGuidePoint(drawArea, mPointi, ref mPoint);
			base.OnMouseMove(drawArea, e);
		}
		#endregion
	}
}
