/*
 * Moves selected drawing entities by an east, north and height shift. The shift comes either from
 * values typed into an input form or from two clicked points. In form mode, OnMouseUp collects a
 * first and a second point and LoadDeltaDetails turns them into deltas shown in the form. The
 * user's input then comes back through GetInputData, and NewEntity applies the move to a range
 * selection inside an undo block. In DGS mode there is no form: ToolStart primes the first click,
 * the second snapped click calls NewEntity directly and the tool then cancels itself. The delta
 * fields are shared between LoadDeltaDetails, GetInputData and NewEntity.
 */
using System;
using Base.Drawing;
using JaltaRa;
using File_MCD;
using ControlBase;
using ControlBase.CaldeLin;
using CommonSettings;

namespace DrawTools {
	//---------------------------------------------------------------------------

	class ToolMove : ToolLine {
		/// <summary>
		/// Easting shift applied by NewEntity, set from form input or, in DGS mode, from the point
		/// difference computed in LoadDeltaDetails.
		/// </summary>
		private double east;
		private double north;
		/// <summary>
		/// Height shift; in the form path a zero value leaves heights unchanged, and in DGS mode it
		/// is always forced to zero.
		/// </summary>
		private float height;
		/// <summary>
		/// Passed to CreateRangeSelection in the form path to decide whether text is included in
		/// the move.
		/// </summary>
		private bool modifyText;
		/// <summary>
		/// When true, a click that snaps to no point is rejected with a PointNotFound message
		/// instead of using the raw cursor location.
		/// </summary>
		private bool snapToPoint;
		/// <summary>
		/// Point selection last read from the form; ClearInput uses its name to restore the form's
		/// choice.
		/// </summary>
		private ListEntityBase currentPointSelection;

		public ToolMove(App.AppManager Appin) : base(Appin) { }
		public ToolMove(App.AppManager Appin, string data, int type) : this(Appin) {
			Ex = data;
			ToolType = type;
		}

		public override void Initial() {
			base.Initial();
			Steps = 4;
			AddFirstMenuName("Change.Datum");
			AllowNewPoint = false;
			SnapPoint = SnapTypeAllowed.PointSnap;
			SnapGrid = SnapTypeAllowed.NoSnap;
			AllowObjectSelectionMenu = true;
			UseExtendedDataEntry = false;
		}

		public override void ToolStart(string func, DrawAreaControl drawArea) {
			base.ToolStart(func, drawArea);
			// Only the Shift variant builds its own form, and only outside DGS; when points,
			// images or text are already selected the form is told to default to them.
			if((Ex == "Shift")) {
				if((!ValidInputForm() && !IsDGS)) {
					InputForm = drawArea.FormFactory.CreateForm(ToolType);
					if((drawArea.LayerMng.IsEntitySelected(typeof(DrawPoint)) || drawArea.LayerMng.IsEntitySelected(typeof(DrawImage)) || drawArea.LayerMng.IsEntitySelected(typeof(DrawText))))
						InputForm.SendCommand("InputForm.DefaultToSelected.True");
				}
			}
			// Deltas are zeroed on each start so a previous move's shift is not reused.
			east = 0;
			north = 0;
			height = 0;
			if(ValidInputForm()) {
				InputShow();
				ToolSetFocus(drawArea);
			} else if(IsDGS) {
				TrackerReset(drawArea);
				ResetTrackerOnReDraw = false;
				// If the DGS mouse is in use the next mouse-up is suppressed; otherwise a
				// synthesized mouse-up runs OnMouseUp now so the first move point is recorded at
				// start.
				if(drawArea.IsDGSMouseInUse)
					drawArea.DcmMng.SuppressNextMouseUp = true; //careful!
				else
					OnMouseUp(drawArea, drawArea.DcmMng.GetMouseOrMandrelEventArgs(-1));
				// Only points, images, lines, arcs and text can be moved in DGS; with none of
				// these selected the tool shows an error and cancels both itself and the draw
				// area's tool.
				if((drawArea.LayerMng.IsEntitySelected(typeof(DrawPoint)) || drawArea.LayerMng.IsEntitySelected(typeof(DrawImage)) || drawArea.LayerMng.IsEntitySelected(typeof(DrawLine)) || drawArea.LayerMng.IsEntitySelected(typeof(Draw2PointArc)) || drawArea.LayerMng.IsEntitySelected(typeof(DrawText)))) {
					drawArea.Owner.ShowBalloon("DGS.Move.From");
					drawArea.ToggleEvent("start.move");
				} else {
					drawArea.Owner.ShowBalloon("DGS.Copy.First.Error");
					ToolCancel(drawArea);
					drawArea.ToolCancel();
				}
			}
		}

		public override bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint) {
			// Clicking an object only relays it as a selection; the method always reports false.
			bool Done = false;
			RelayObjectSelection(drawArea, obj);
			return Done;
		}

		public override bool ToolCancel(DrawAreaControl drawArea, string func) {
			// In DGS, unless the DGS mouse is active, a right-button mouse-up at the display
			// centre is sent through OnMouseUp before the base cancel runs.
			if((IsDGS && !drawArea.IsDGSMouseInUse))
				OnMouseUp(drawArea, new Base.Drawing.MouseEventArgs(Base.Drawing.MouseButtons.Right, 0, drawArea.DcmMng.DisplayXCentre, drawArea.DcmMng.DisplayYCentre, 0));
			return base.ToolCancel(drawArea, func);
		}

		public override bool ClearInput(DrawAreaControl drawArea, string[] data) {
			CurrentStep = 1;
			Start = true;
			// The selection name is read before base.ClearInput and sent back to the form
			// afterwards, so the reset keeps the chosen point selection.
			string currentName = "";
			if((currentPointSelection != null))
				currentName = currentPointSelection.LongName;
			base.ClearInput(drawArea, data);
			if(ValidInputForm() && !string.IsNullOrEmpty(currentName))
				InputForm.SetExtraData("PointSelection", new string[] { currentName });
			return true;
		}

		public override bool InputChanged(DrawAreaControl drawArea, string[] data) {
			bool done = false;
			if((GetInputData(drawArea, data)))
				done = true;
			return done;
		}

		public override bool GetInputData(DrawAreaControl drawArea, string[] data) {
			bool done = false;
			// offset tracks the data index being parsed; on failure offset-1 is the zero-based
			// field passed to ToolError, so a bad height at data[3] reports field 2. Setting it to
			// 99 marks success for the finally block.
			int offset = 1;
			try {
				// DGS takes east and north from LoadDeltaDetails, so here it only fixes height at
				// zero and turns on text moving and point snapping.
				if(IsDGS) {
					height = 0;
					modifyText = true;
					snapToPoint = true;
				} else {
					east = App.PgmSet.DistanceValue(data[offset]); // 1
					offset++;
					north = App.PgmSet.DistanceValue(data[offset]); // 2
					offset++;
					height = (float)App.PgmSet.DistanceValue(data[offset]); // 3
					offset++;
					modifyText = CommonSettings.CurrentSettings.BooleanValue(data[offset]); // 4
					offset++;
					snapToPoint = CommonSettings.CurrentSettings.BooleanValue(data[offset]); // 5
					offset++;
				}
				offset = 99;
			} catch(Exception e) {
				ToolError(offset - 1, e.Message);
			} finally {
				// The point selection is refreshed only after a fully successful parse.
				if(offset >= 99) {
					done = true;
					if((ValidInputForm())) {
						ListEntityBase newPointSelection = null;
						object tempListEntry = InputForm.GetListEntity("PointSelection");
						if((tempListEntry != null))
							newPointSelection = (ListEntityBase)tempListEntry;
						currentPointSelection = newPointSelection;
					}
				}
			}
			return done;
		}

		public override bool NewEntity(DrawAreaControl drawArea, string[] data) {
			bool done = false;
			int count = 0;
			// Only the Shift command moves anything; any other data[0] leaves count at zero and
			// ends in the SelectionNotFound message.
			if((data[0] == "Shift")) {
				if((GetInputData(drawArea, data))) {
					done = false;
					ClearPointsUpdated();
					if(IsDGS) {
						// With DGS meltadex only, related points are selected before the undo block
						// starts, so the move includes them.
						if(App.IsDGSMeltaDexOnly)
							drawArea.LayerMng.TheLayers.SelectRelatedPoints(drawArea.LayerMng);
						using(UndoRedoManager.StartAndLock(drawArea.DrawingLock(), data[0])) {
							if(App.IsDGSMeltaDexOnly)
								drawArea.DrawingMng.ResetSetupPoint(drawArea, true, false);
							// DGS moves the current selection when there is one, with zero height
							// and no height change; the last flag differs from the form path
							// below.
							count = drawArea.LayerMng.MoveAllEntities(PointsUpdated, (drawArea.SelectionCount > 0), east, north, 0, false, true);
							drawArea.UpdateRelatedEntities(PointsUpdated);
							if(App.IsDGSMeltaDexOnly)
								drawArea.DrawingMng.DgsResetSetupPoint(drawArea);
							UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
						}
					} else {
						// Read fresh from the form rather than from the field; when it is null or
						// CreateRangeSelection selects nothing, count stays zero.
						ListEntityBase currentPointSelection = (ListEntityBase)InputForm.GetListEntity("PointSelection");
						if((currentPointSelection != null))
							if(drawArea.CreateRangeSelection(currentPointSelection, modifyText) > 0)
								using(UndoRedoManager.StartAndLock(drawArea.DrawingLock(), data[0])) {
									// Heights are modified only for a non-zero height shift, so a
									// zero height keeps existing heights.
									bool modifyHeights = !SurveyMaths.iszero(height);
									count = drawArea.LayerMng.MoveAllEntities(PointsUpdated, true, east, north, height, modifyHeights, false);
									drawArea.UpdateRelatedEntities(PointsUpdated);
									UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
								}
					}
				}
			}
			// count is the number of entities moved; any move marks the layers dirty, queues a
			// rebuild and closes the form.
			if((count > 0)) {
				done = true;
				drawArea.TheLayers.SetDirty(true);
				drawArea.PostCommandRebuildDelay();
				if((ValidInputForm()))
					InputForm.Close();
			} else
				DisplayMessage(drawArea, "mc.Error.SelectionNotFound");
			// DGS runs are one-shot and end after every attempt, whether or not anything moved.
			if(IsDGS)
				drawArea.ToolCancel();
			return done;
		}

		/// <summary>
		/// Computes the shift from the first click to the second and writes it as display text into
		/// dataout[0..2]. Each end uses the file point when its click snapped to a point number,
		/// otherwise the tracker location with no valid height. Example: a first point at E 100.0,
		/// N 200.0 and a second at E 103.5, N 198.0 give east 3.5 and north -2.0. The height text
		/// is "null" unless both ends are file points with valid heights. It always returns true.
		/// </summary>
		private bool LoadDeltaDetails(DrawAreaControl drawArea, string[] dataout) {
			bool[] validHeights = new bool[2];
			double[] eastings = new double[2];
			double[] northings = new double[2];
			double[] heights = new double[2];
			MCfilept mcPoint1, mcPoint2;
			mcPoint1 = mcPoint2 = null;
			if((clickPointNos[0] != 0))
				mcPoint1 = drawArea.mcd.GetFilePoint(clickPointNos[0]);
			if((clickPointNos[1] != 0))
				mcPoint2 = drawArea.mcd.GetFilePoint(clickPointNos[1]);
			if((mcPoint1 == null)) {
				PointW trackerPt1 = new PointW(trackerPoints[0]);
				eastings[0] = trackerPt1.e;
				northings[0] = trackerPt1.n;
			} else {
				eastings[0] = mcPoint1.east;
				northings[0] = mcPoint1.north;
				heights[0] = mcPoint1.height;
				validHeights[0] = drawArea.mcd.HeightValid(mcPoint1);
			}
			if((mcPoint2 == null)) {
				PointW trackerPt2 = new PointW(trackerPoints[1]);
				eastings[1] = trackerPt2.e;
				northings[1] = trackerPt2.n;
			} else {
				eastings[1] = mcPoint2.east;
				northings[1] = mcPoint2.north;
				heights[1] = mcPoint2.height;
				validHeights[1] = drawArea.mcd.HeightValid(mcPoint2);
			}
			east = eastings[1] - eastings[0];
			north = northings[1] - northings[0];
			double heightDifference = heights[1] - heights[0];
			dataout[0] = App.PgmSet.DistanceTextLong(east);
			dataout[1] = App.PgmSet.DistanceTextLong(north);
			if((validHeights[0] && validHeights[1]))
				dataout[2] = App.PgmSet.HeightText(heightDifference);
			else
				dataout[2] = "null";
			return true;
		}

		public override void OnMouseUp(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e) {
			PointD p1 = drawArea.BackTrackMouseD(e.Location);
			PointI mousePoint = new PointI(e.Location);
			string[] dataout = new string[10];
			// In DGS the step comes from state: no first point number and no tracker entity means
			// the first click, otherwise the second.
			if(IsDGS)
				CurrentStep = ((clickPointNos[0] == 0 && CurrentEntity == null) ? 1 : 2);
			else
				SetCurrentEditControl(2);
			if((CurrentStep != 2)) {
				CurrentStep = 1;
				// First click: any old second point is cleared and the first one is snapped.
				clickPointNos[1] = 0;
				clickPointNos[0] = SnapGuidePoint(drawArea, mousePoint, ref p1);
				// InputDataKey -1 means no form control receives focus at the end of this handler.
				InputDataKey = -1;
				if((!BreakCurrentAction)) {
					if((clickPointNos[0] == 0 && snapToPoint)) {
						InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");
					} else {
						// The snapped number is saved around TrackerReset and restored after it,
						// so the first point number is kept.
						uint tempNo = clickPointNos[0];
						TrackerReset(drawArea);
						clickPointNos[0] = tempNo;
						startPoint.Copy(p1);
						trackerPoints[0].Copy(p1);
						if((IsDGS)) {
							TrackerUpdate(drawArea, CurrentStep, p1, clickPointNos[0]);
							drawArea.Owner.ShowBalloon("DGS.Move.To");
						}
						NextStep();
						InputDataKey = CurrentStep;
					}
				}
			} else if((CurrentStep == 2)) {
				clickPointNos[1] = SnapGuidePoint(drawArea, mousePoint, ref p1);
				if((!BreakCurrentAction)) {
					if((clickPointNos[1] == 0 && snapToPoint)) {
						InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");
						DestroyCurrentEntity();
					} else {
						trackerPoints[1].Copy(p1);
					}
					// In DGS a snapped second point applies the move at once via NewEntity; in
					// form mode the deltas go into the form for the user to confirm, with focus
					// set back to the first field.
					if(IsDGS && clickPointNos[1] != 0) {
						if(LoadDeltaDetails(drawArea, dataout)) {
							NewEntity(drawArea, new string[] { "Shift" });
							TrackerReset(drawArea);
						}
					} else if((ValidInputForm() && InputDataKey > -1)) {
						if(LoadDeltaDetails(drawArea, dataout)) {
							TrackerDrawLineMouseMove(drawArea, mousePoint, ref p1, clickPointNos[0], clickPointNos[1]);
							InputSetData(dataout);
							InputDataKey = 1;
						}
					}
				}
			}

			if((!BreakCurrentAction && ValidInputForm() && InputDataKey > -1))
				InputSetFocusToControl(InputDataKey);

			ActivateInputForm(drawArea);
		}

		public override void OnMouseMove(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e) {
			CurrentStep = CurrentEditControl();
			SnapGrid = SnapTypeAllowed.NoSnap;
			if((BreakCurrentAction))
				return;
			PointD p1 = drawArea.BackTrackMouseD(e.Location);
			PointI mousePoint = new PointI(e.Location);
			if(IsDGS) {
				// Same step rule as OnMouseUp, so the rubber band follows the cursor once a first
				// point exists.
				if(CurrentEntity == null && clickPointNos[0] == 0)
					CurrentStep = 1;
				else
					CurrentStep = 2;
			} else {
				CurrentStep = CurrentEditControl();
			}
			if((CurrentStep == 2)) {
				// With no live tracker line, one is first drawn from startPoint so the following
				// call can stretch it to the cursor.
				if((CurrentEntity == null || CurrentEntity.Deleted)) {
					PointD tempPt = new PointD(startPoint);
					TrackerDrawLineMouseMove(drawArea, mousePoint, ref tempPt, clickPointNos[0], clickPointNos[1]);
				}
				TrackerDrawLineMouseMove(drawArea, mousePoint, ref p1, clickPointNos[0], clickPointNos[1]);
				// The DGS readout shows the bearing and distance between the tracker line's two
				// points.
				if((IsDGS)) {
					double angleToX = 0;
					double dist = 0;
					SurveyMaths.polar(CurrentEntity.GetPointD(0), CurrentEntity.GetPointD(1), ref angleToX, ref dist);
					drawArea.DgsMng.DGSReadoutQB = angleToX;
					drawArea.DgsMng.DGSReadoutQD = dist;
				}
			} else {
				// Before the first point exists, the mouse move only snaps for hover feedback.
				SnapGuidePoint(drawArea, mousePoint, ref p1);
			}
			base.OnMouseMove(drawArea, e);
		}
	}
}
