/*
 * Edits the drawing's named point selections through an input form. When started with LoadModal,
 * it instead shows the form as a modal dialog and hands the chosen selection name back to the draw
 * area. Form input flows through GetInputData into the ListPointSelection helper and
 * SelectionName. A Store command in NewEntity then rebuilds every point-selection layer from the
 * form's list inside one undo block. When the form's first extra data contains "true", clicks on
 * snapped points are relayed to the form as selections.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using Base.Drawing;
using Base.Messages;
using ControlBase;
using ControlBase.CaldeLin;
using JaltaRa;
using File_MCD;

namespace DrawTools {
	//---------------------------------------------------------------------------

	class ToolPointSelection : ToolPointer {
		/// <summary>
		/// Parses point strings from the form; rebuilt whenever a new form is created and on
		/// reload.
		/// </summary>
		private ListPointSelection pointListHelper;
		/// <summary>
		/// Name of the selection last read from the form; the modal run returns it when the dialog
		/// ends with OK.
		/// </summary>
		private string SelectionName = "";

		public ToolPointSelection(App.AppManager Appin, string data, int type) : base(Appin, data, type) {
			Ex = data;
			ToolType = type;
		}

		public override void Initial() {
			AddFirstMenuName("Edit.PointSelection");
			Steps = 99;
			SnapPoint = SnapTypeAllowed.PointAndAllLinesSnap;
			SnapGrid = SnapTypeAllowed.NoSnap;
			ShowPointerContextMenu = true;
			AllowObjectSelectionMenu = true;
			AllowToolPointerMouseActions = true; // DGS only
			ControlKeyInUse = true; // DGS only
			base.Initial();
		}

		public override void ToolStart(string func, DrawAreaControl drawArea) {
			base.ToolStart(func, drawArea);
			if((!ValidInputForm())) {
				InputForm = drawArea.FormFactory.CreateForm(ToolType);
				pointListHelper = new ListPointSelection(null, drawArea, 1, false, false);
			}
			InputForm.SendCommand("InputForm.InternalFlag.True");
			InputForm.SendCommand("InputForm.HandleMessages.True");
			// Modal run: the form is told which record to locate, and the tool returns right after
			// the dialog, with an empty string unless it ends in OK.
			if((Ex.Contains("LoadModal"))) {
				InputForm.SetExtraData("LocateRecord", new string[] { Ex });
				MessageResult done = InputForm.ShowViewDialog(drawArea.Owner);
				drawArea.CurrentModalToolReturnData = (done == MessageResult.OK ? SelectionName : "");
				return;
			}
			InputShow();
			// Switches are added only on the first start, so restarting does not duplicate them.
			if((Switches.Count == 0)) {
				AddFormSwitch(drawArea, "10.New");
				AddFormSwitch(drawArea, "12.New.Current.Selection");
				AddFormSwitch(drawArea, "20.Rename");
				AddFormSwitch(drawArea, "30.Delete");
				AddFormSwitch(drawArea, "40.Clear");
			}
			ToolSetFocus(drawArea);
		}

		/// <summary>
		/// Cancel only deletes the form and does not call the base cancel.
		/// </summary>
		public override bool ToolCancel(DrawAreaControl drawArea) {
			if((ValidInputForm()))
				InputForm.SendCommand("InputForm.Delete");
			return true;
		}

		public override void ToolReload(DrawAreaControl drawArea) {
			if((ValidInputForm())) {
				pointListHelper = new ListPointSelection(null, drawArea, 1, false, false);
				InputForm.SendCommand("InputForm.ReloadForm");
			}
		}

		public override void ToolReDraw(DrawAreaControl dac) {
			TrackerReset(dac);
			base.ToolReDraw(dac);
		}

		public override bool ToggleSwitch(DrawAreaControl drawArea, string data) {
			InternalFlag = false;
			bool done = false;
			// The pointer context menu is switched off while the base handles the switch and is
			// then restored; the string overload runs afterwards.
			if((ShowPointerContextMenu)) {
				ShowPointerContextMenu = false;
				done = base.ToggleSwitch(drawArea, data);
				ShowPointerContextMenu = true;
			} else
				done = base.ToggleSwitch(drawArea, data);
			ToggleSwitch(data);
			return done;
		}

		public override bool GetInputData(DrawAreaControl drawArea, string[] data) {
			bool done = false;
			// Fields start at data[2]: the point string, then the selection name. On failure the
			// failing index itself is passed to ToolError.
			int offset = 2;
			try {
				pointListHelper.PointStringStore(data[offset]);
				offset++;
				SelectionName = data[offset];
				offset++;
				offset = 99;
			} catch(Exception e) {
				ToolError(offset, e.Message);
			} finally {
				if(offset >= 99) {
					if((ValidInputForm())) {
						string[] tempData = new string[] { "update.user.input" };
						InputSetData(tempData);
						// On success the form is asked to update and the name is stored as the
						// previous point selection.
						App.PgmSet.GetViewSettings.PreviousPointSelection = SelectionName;
					}
					done = true;
				}
			}
			return done;
		}

		public override bool InputChanged(DrawAreaControl drawArea, string[] data) {
			bool done = false;
			FocusOnError = false;
			if(GetInputData(drawArea, data))
				done = true;
			return done;
		}

		public override bool NewEntity(DrawAreaControl drawArea, string[] data) {
			bool done = false;
			string[] commitData = new string[10];
			if((GetInputData(drawArea, data))) {
				// Store replaces all point-selection layers with one per form entry. Existing
				// entries whose name changed also queue a rename task, which is posted only if at
				// least one was added.
				if((data[0] == "Store")) {
					done = Start = true;
					if((ValidInputForm())) {
						RenameManager raMng = new RenameManager(drawArea);
						ArrayList tempArray = InputForm.GetArrayData("AllSelections");
						using(UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "PointSelectionUpdate")) {
							drawArea.LayerMng.DeleteAllPointSelectionLayers();
							foreach(ListPointSelection newListItem in tempArray) {
								if(!newListItem.IsNew && newListItem.OldEntityName != newListItem.ShortName)
									raMng.AddTask(newListItem.OldEntityName, newListItem.ShortName, "PointSelection", "Surface");
								drawArea.LayerMng.CreateNewPointSelectionLayer(newListItem);
							}
							if(raMng.Count() > 0)
								drawArea.PostCommandObject(raMng);
							UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
						}
					}
				}
				// After any successful parse, Store or not, the first two form fields reset to
				// "null" and focus returns to the first.
				done = Start = true;
				if((ValidInputForm())) {
					commitData[0] = "null";
					commitData[1] = "null";
					InputSetData(commitData);
					InputSetFocusToControl(1);
					InputSetStoreComplete(true);
				}
				TrackerReset(drawArea);
			}
			return done;
		}

		public override void TrackerReset(DrawAreaControl drawArea) {
			DestroyCurrentEntity();
			this.CurrentStep = 1;
			Tool.ClearStatusMessage(drawArea);
		}

		public override bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint) {
			if((ValidInputForm())) {
				string autoPoint = InputForm.GetExtraData(1);
				// Auto-point mode is on when the form's first extra data contains "true", compared
				// case-insensitively; selections then go to the form and the method returns false.
				if((!string.IsNullOrEmpty(autoPoint) && autoPoint.ToLower().Contains("true"))) {
					RelayObjectSelection(drawArea, obj);
					return false;
				}
			}
			return base.SelectEntity(drawArea, obj, select, clickPoint);
		}

		public override void OnMouseUp(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e) {
			PointD p1 = drawArea.BackTrackMouseD(e.Location);
			PointI mousePoint = new PointI(e.Location);
			if((ValidInputForm() && e.Button == Base.Drawing.MouseButtons.Left)) {
				string autoPoint = InputForm.GetExtraData(1);
				if((!string.IsNullOrEmpty(autoPoint) && autoPoint.ToLower().Contains("true"))) {
					// A left click in auto-point mode selects the entity of the snapped point, if
					// one is found.
					uint foundAGuidePoint = SnapGuidePoint(drawArea, mousePoint, ref p1);
					if((!BreakCurrentAction && foundAGuidePoint != 0)) {
						Entity currentEntity = drawArea.LayerMng.FindEntity(foundAGuidePoint);
						if((currentEntity != null))
							RelaySingleSelection(drawArea, currentEntity);
						BreakCurrentAction = false;
					}
				}
			}
			// BreakCurrentAction is cleared before the base handler in every case.
			BreakCurrentAction = false;
			base.OnMouseUp(drawArea, e);
		}

		public override void OnMouseMove(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e) {
			if((ValidInputForm())) {
				string autoPoint = InputForm.GetExtraData(1);
				// Point snapping is on only in auto-point mode.
				if((!string.IsNullOrEmpty(autoPoint) && autoPoint.ToLower().Contains("true")))
					SnapPoint = SnapTypeAllowed.PointSnap;
				else
					SnapPoint = SnapTypeAllowed.NoSnap;
			}
			SetCursor(drawArea);
			PointD p1 = drawArea.BackTrackMouseD(e.Location);
			PointI mousePoint = new PointI(e.Location);
			SnapGuidePoint(drawArea, mousePoint, ref p1);
			base.OnMouseMove(drawArea, e);
			// The view is refreshed on every move so the snap feedback stays current.
			drawArea.ViewRefresh();
		}
	}
}
