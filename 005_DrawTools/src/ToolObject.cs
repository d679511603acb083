/*
 * Provides the shared behaviour of drawing tools: it ties tool state (named switches, the current
 * input step and the click point numbers in clickPointNos) to an optional input form, which it
 * drives mostly through ValidInputForm checks and string commands. It also holds the snapping
 * logic that moves a mouse position onto mid points, line edges, tangents, arc edges and
 * perpendiculars, using a small recency-ordered set of snap candidate points. The find-or-add
 * point helpers look up a point by coordinates in the point file, update it, or create a numbered
 * point on a layer, and the entity builders create lines, arcs, mirrored, trimmed and pitch-circle
 * entities from those points. Edits that change the drawing run inside undo/redo transactions
 * opened with StartAndLock and closed with CommitAndUnlock or CancelAndUnlock. ChangeEntityNow
 * reapplies readout values to the last created entity, which it finds from a link point string.
 */
using ControlBase;
using ControlBase.CaldeLin;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using File_MCD;
using Base;
using Base.Drawing;
using Base.Interfaces;
using JaltaRa;
using ResourcesBase;
using System;
using System.Threading;
using CommonSettings;
using static File_MCD.MC_Constants;
using System.Linq;

namespace DrawTools
{
	/// <summary>
	/// Abstract layer between Tool and the concrete tools. Most overrides do their input form or
	/// tracker work and then call the base implementation. ToolCancel(drawArea) and ToolReDraw
	/// instead run some steps before the base call and some after it.
	/// </summary>
	public abstract class ToolObject : Tool
	{
		/// <summary>
		/// Null while the tool has no input form. DestroyInputForm sets it back to null. Most
		/// members test ValidInputForm before using it, but TransformEntities reads it directly and
		/// so needs a form to exist.
		/// </summary>
		public IViewForm InputForm = null;
		public string saveText = "";
		/// <summary>
		/// Set by CalcNewPointsSegmentArc, first to the first click point and then to each point
		/// number found or added along the arc.
		/// </summary>
		protected uint lastPointNo;
		/// <summary>
		/// Number of points the segment methods compute. Both CalcNewPointsSegmentLine and
		/// CalcNewPointsSegmentArc reset it to 1 before deriving it from portions.
		/// </summary>
		protected int loops = 1;
		/// <summary>
		/// Maps a point number to the counter value it was last added with. While it is null,
		/// AddSnapCanditate returns at once and FindSnapFirstPoint skips its per-candidate ortho
		/// search.
		/// </summary>
		protected PointNoConcurrentDictionary SnapCanditates = null;
		/// <summary>
		/// Age stamp for snap candidates. It starts at 1 and is increased after every add or
		/// refresh, so a smaller value means an older candidate.
		/// </summary>
		protected int nextSnapCounter = 1;

		public ToolObject(App.AppManager Appin)
			: base(Appin)
		{
		}

		/// <summary>
		/// Registers a plain switch that starts unchecked.
		/// </summary>
		public void AddFormSwitch(DrawAreaControl drawArea, string name)
		{
			AddFormSwitch(drawArea, name, false, false);
		}
		public void AddFormSwitch(DrawAreaControl drawArea, string name, bool ischecked)
		{
			AddFormSwitch(drawArea, name, ischecked, false);
		}
		/// <summary>
		/// Registers every context menu item as a switch, using its display text as the key and its
		/// key check as the initial state. The button flag is always false here.
		/// </summary>
		public void AddFormSwitch(DrawAreaControl drawArea, List<ControlBase.ContextItem> data)
		{
			foreach (var item in data)
				AddFormSwitch(drawArea, item.contextDisplayText, item.contextKeyCheck, false);
		}
		/// <summary>
		/// Registers a switch once and then pushes its value to the form. If the key already
		/// exists, the stored value is kept and ischecked is ignored, so calling this twice does
		/// not reset a switch.
		/// </summary>
		public void AddFormSwitch(DrawAreaControl drawArea, string name, bool ischecked, bool button)
		{
			bool ischeckedvalue = ischecked;

			// When a form is open, the value the form already holds for this name replaces the
			// passed default.
			if (ValidInputForm())
				ischeckedvalue = InputForm.GetSwitch(name);

			if (!this.Switches.ContainsKey(name))
				this.Switches.Add(name, ischeckedvalue);

			// A switch is also recorded as a button only when button is true. As with Switches,
			// the first registration wins.
			if (button && !this.SwitchButtons.ContainsKey(name))
				this.SwitchButtons.Add(name, true);

			// Runs on every call, including for an existing key, so the form always ends up
			// showing the stored value.
			SyncroniseSwitch(drawArea, name);
		}
		/// <summary>
		/// Unlike AddFormSwitch, this overwrites an existing value and does not notify the form.
		/// </summary>
		public void UpdateFormSwitch(DrawAreaControl drawArea, string name, bool ischecked)
		{
			if (!this.Switches.ContainsKey(name))
				this.Switches.Add(name, ischecked);
			else
				this.Switches[name] = ischecked;
		}
		/// <summary>
		/// Handles a switch key coming from a menu or the form. "Set.Focus" is passed to the form.
		/// Context menu picks select entities. The base toggle then runs. Unless InternalFlag is
		/// set, a key containing "Cancel" ends in PostCancel, the clear key empties every field,
		/// and any other key is copied to the form.
		/// </summary>
		public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
		{
			if (data == "Set.Focus")
			{
				if (ValidInputForm())
					InputForm.SetExtraData(data);
			}
			else
			{
				// "Context.Clear.All" is excluded here so that clearing the context menu never
				// selects anything.
				if (AllowObjectSelectionMenu && data != "Context.Clear.All")
				{
					if (data == "Click.Select.All")
					{
						// Holding Control adds the selection objects to the current selection. Any
						// other modifier state clears the current selection first.
						if (drawArea.GetModifierKeys() != eModifierKeys.Control)
							drawArea.UnSelectAll();

						foreach (Entity obj in selectionObjects)
							SelectEntity(drawArea, obj, true, null);
					}
					else
					{
						if (this.selectionObjects != null)
						{
							StartContext();

							// i must follow the same order used when the menu was built, because
							// BuildContextString includes the index. The first entity whose string
							// appears inside data is the one selected.
							int i = 0;
							foreach (Entity Object in this.selectionObjects)
							{
								string ContextDisplay = this.ContextMng.BuildContextString(drawArea, Object, i);
								if (data.Contains(ContextDisplay))
								{
									// Only the pointer tool clears the existing selection on a
									// single pick. Other tools add the picked entity to what is
									// already selected.
									if (GetType() == typeof(ToolPointer) && drawArea.GetModifierKeys() != eModifierKeys.Control)
										drawArea.UnSelectAll();

									SelectEntity(drawArea, Object, true, null);

									drawArea.ViewRefresh();

									// A double click on a menu entry also starts the edit command
									// for the selected entity.
									if (drawArea.DcmMng.SnapMng.MouseDouble)
										drawArea.CommandEdit(true, "");

									break;
								}
								i++;
							}
						}
					}
				}
			}

			// The base toggle always runs. Its result, which reports the shift key state, is what
			// this method returns on every path.
			bool shiftkeydown = base.ToggleSwitch(drawArea, data);

			if (!InternalFlag)
			{
				// This is a substring match, so any key that contains "Cancel" takes this path and
				// skips the form update.
				if (data.Contains("Cancel"))
				{
					PostCancel(drawArea);
					return shiftkeydown;
				}

				if (ValidInputForm())
				{
					// The clear key empties the fields on all pages (func 0, page -1) instead of
					// being sent to the form as a switch.
					if (data == "05.Clear.Entries")
					{
						base.ToggleSwitch(drawArea, data);
						InputClearInputFields(0, -1);
					}
					else
					{
						// A known switch sends its stored state. An unknown key is sent as true,
						// and only when the form reports "AllowAllSwitches" as valid.
						if (Switches.ContainsKey(data))
							InputForm.SetSwitch(data, Switches[data]);
						else
						{
							if (InputForm.IsValid("AllowAllSwitches"))
								InputForm.SetSwitch(data, true);
						}
					}
				}
			}

			return shiftkeydown;
		}
		/// <summary>
		/// Empty or null keys are ignored. Otherwise the form receives a "SyncroniseSwitch" pair
		/// holding the key and the text "true" or "false".
		/// </summary>
		public override void SyncroniseSwitch(DrawAreaControl drawArea, string data)
		{
			if (string.IsNullOrEmpty(data))
				return;

			base.SyncroniseSwitch(drawArea, data);

			if (ValidInputForm())
				InputForm.SetExtraData("SyncroniseSwitch", new string[] { data, GetSwitch(data) ? "true" : "false" });
		}
		public override DataTable InputGetDataTable(string key)
		{
			if (ValidInputForm())
			{
				// A null or empty key reads "Data.Table.Only"; any other key reads "Data.Table."
				// followed by the key. A result that is not a DataTable gives null.
				object table = InputForm.GetExtraObjectData("Data.Table." + (string.IsNullOrEmpty(key) ? "Only" : key));
				if (table is DataTable)
					return (DataTable)table;
			}
			return null;
		}
		/// <summary>
		/// Collects the non-zero int values of one column from the form's table, widened to long.
		/// Deleted rows are skipped, and so are values of other types such as DBNull. For example,
		/// rows holding 5, 0 and DBNull give [5L]. Without a form the list is empty.
		/// </summary>
		public override ArrayList InputGetDataTableKeys(string tablekey, string rowkey)
		{
			ArrayList keys = new ArrayList();

			if (ValidInputForm())
			{
				DataTable table = InputGetDataTable(tablekey);

				if (table != null)
				{
					foreach (DataRow row in table.Rows)
					{
						if (row.RowState != DataRowState.Deleted && row[rowkey] != null && row[rowkey].GetType() == typeof(int))
						{
							int key = (int)row[rowkey];
							if (key != 0)
								keys.Add((long)key);
						}
					}
				}
			}

			return keys;
		}
		/// <summary>
		/// Always returns false. When data is present, CurrentStep is first refreshed from the
		/// form's last focused control, so the base handler sees the step the user is typing in.
		/// </summary>
		public override bool InputChanged(DrawAreaControl drawArea, string[] data)
		{
			bool nextInput = false;

			if (data != null)
			{
				CurrentStep = CurrentEditControl();
				base.InputChanged(drawArea, data);
			}

			return nextInput;
		}
		public override void InputClearInputFields(int func, int page)
		{
			if (ValidInputForm())
				InputForm.ClearInputFields(func, page);
		}
		public override void InputSetData(string[] data)
		{
			InputSetData(data, -1);
		}
		/// <summary>
		/// A page index of -1 is what the single-argument overload passes, and the form receives it
		/// unchanged.
		/// </summary>
		public override void InputSetData(string[] data, int pageix)
		{
			if (ValidInputForm())
				InputForm.SetData(data, pageix);
		}
		/// <summary>
		/// Focus goes through InputSetFocusToControl(ix, pageix), so the step fields are updated as
		/// well. Nothing happens without a form.
		/// </summary>
		public override void InputSetDataAndFocus(string[] data, int ix, int pageix)
		{
			if (ValidInputForm())
			{
				InputForm.SetData(data, pageix);
				InputSetFocusToControl(ix, pageix);
			}
		}
		/// <summary>
		/// A completed store resets LastCurrentStep to -1. The next focus call then sees a change
		/// even when the step number is the same.
		/// </summary>
		public override void InputSetStoreComplete(bool complete)
		{
			if (complete == true)
				LastCurrentStep = -1;

			if (ValidInputForm())
			{
				if (complete == true)
					InputForm.SendCommand("InputForm.Complete.True");
				else
					InputForm.SendCommand("InputForm.Complete.False");
			}
		}
		public override void InputBringToFront()
		{
			if (ValidInputForm())
				InputForm.SendCommand("InputForm.BringToFront");
		}
		/// <summary>
		/// False when there is no form. Otherwise the form's "StoreComplete" state is returned.
		/// </summary>
		public override bool InputGetStoreComplete()
		{
			return ValidInputForm() && InputForm.IsValid("StoreComplete");
		}
		public override void InputShow()
		{
			if (ValidInputForm())
				InputForm.SendCommand("InputForm.Show");
		}
		public override void InputHide()
		{
			if (ValidInputForm())
				InputForm.SendCommand("InputForm.Hide");
		}
		public override void InputRefresh()
		{
			if (ValidInputForm())
				InputForm.SendCommand("InputForm.RefreshInput");
		}
		/// <summary>
		/// Does nothing while the current step is in a table. When the step changed or force is
		/// true, focus first moves to another control (2 when the step is 1, otherwise 1) and then
		/// to the step itself. For example, at step 1 the form focuses control 2 and then control
		/// 1, so the target always gains focus from a different control.
		/// </summary>
		public override void InputSetFocusToControl(bool force = false)
		{
			if (currentstepintable)
				return;

			int fcontrol = CurrentStep;

			if (CurrentStep != LastCurrentStep | force)
			{
				if (fcontrol == 1)
					InputSetFocusToControl(2, -1);
				else
					InputSetFocusToControl(1, -1);
			}
			InputSetFocusToControl(fcontrol, -1);
		}
		/// <summary>
		/// When controlid differs from either CurrentStep or LastCurrentStep, focus is first sent
		/// to -1. The control is then focused, which also records controlid as both step values.
		/// </summary>
		public override void InputSetFocusToControl(int controlid)
		{
			if (controlid != CurrentStep || controlid != LastCurrentStep)
			{
				InputSetFocusToControl(-1, -1);
			}
			InputSetFocusToControl(controlid, -1);
		}
		/// <summary>
		/// Both step fields are set even when no form exists, so step tracking continues without a
		/// form.
		/// </summary>
		public override void InputSetFocusToControl(int controlid, int pageId)
		{
			if (this.ValidInputForm())
			{
				InputForm.SetFocus(controlid, pageId);
			}
			//  Step number can go out of sync with the input control number in input pane. EG On a point up/dated while in input panel.
			LastCurrentStep = CurrentStep = controlid;
		}
		/// <summary>
		/// Focuses a control and shows an error text. Unlike the other overloads, this one leaves
		/// CurrentStep and LastCurrentStep unchanged.
		/// </summary>
		public override void InputSetFocusToControl(int ix, string error, bool focusOnError, int page, bool activate)
		{
			if (this.ValidInputForm())
				InputForm.SetFocus(ix, error, focusOnError, page, activate);
		}
		/// <summary>
		/// The delete command is sent before Dispose, and then the thread pauses briefly. The
		/// reference is nulled even when the form was already invalid, so later ValidInputForm
		/// calls return false.
		/// </summary>
		public override void DestroyInputForm()
		{
			if (ValidInputForm())
			{
				InputForm.SendCommand("InputForm.Delete");
				InputForm.Dispose();
				Platform.Execute(Task.ThreadSleep);
				Thread.Sleep(20);
			}
			InputForm = null;
		}
		public override bool ValidInputForm()
		{
			return this.InputForm is not null && InputForm.IsValid();
		}
		/// <summary>
		/// Tools with IsDGS set return at once. A pending BreakCurrentAction is used up here: the
		/// call clears it and SkipMouseErrorMessage and does not redraw or refocus.
		/// </summary>
		public override void ActivateInputForm(DrawAreaControl drawArea)
		{
			if (IsDGS)
				return;

			if (!BreakCurrentAction)
			{
				// The redraw happens only when RefreshInputForm is set. Focus is then restored
				// without forcing, so an unchanged step is not refocused.
				if (RefreshInputForm)
					base.ToolReDraw(drawArea);

				InputSetFocusToControl(false);
				drawArea.MouseRefreshRequired = true;
			}
			else
			{
				BreakCurrentAction = false;
				SkipMouseErrorMessage = false;
			}
		}
		/// <summary>
		/// With a form open, only the form is asked whether it owns the handle. The base is asked
		/// only when there is no form.
		/// </summary>
		public override bool ContainsHandle(nint handle)
		{
			if (ValidInputForm())
				return InputForm.ContainsHandle(handle);

			return base.ContainsHandle(handle);
		}
		public override string FindButtonHit(int x, int y, char stripChar, int command)
		{
			if (ValidInputForm())
				return InputForm.FindButtonHit(x, y, stripChar, command);

			return null;
		}
		/// <summary>
		/// A modal start is refused while a form is open: an error sound plays and the current tool
		/// is reset. Otherwise the normal start runs, followed by the base modal start.
		/// </summary>
		public override void ToolStartModal(string func, DrawAreaControl drawArea)
		{
			if (ValidInputForm())
			{
				Platform.PlaySystemSound("sndError");
				SendCommand(drawArea, "ResetCurrentTool");
			}
			else
			{
				base.ToolStart(func, drawArea);
				base.ToolStartModal(func, drawArea);
			}
		}
		/// <summary>
		/// lastTool is not passed on. Initial runs here and again inside the two-argument overload.
		/// </summary>
		public override void ToolStart(string func, DrawAreaControl drawArea, int lastTool)
		{
			Initial(drawArea);
			ToolStart(func, drawArea);
		}
		/// <summary>
		/// Start sequence. Trackers are started, InternalFlag is set, the cursor is set and the
		/// stored click data is cleared, and then the form is reset or a new form id is taken. The
		/// base start runs last.
		/// </summary>
		public override void ToolStart(string func, DrawAreaControl drawArea)
		{
			Initial(drawArea);

			// Only drawing tools with IsDGS get the extra menu name. Pointer, keyboard and file
			// tools are excluded.
			if (IsDGS && !IsPointer && !IsKeyboard && !IsFileOps)
				AddAdditionalMenuName(drawArea.StartToolAfterMouseDown(true));

			TrackersStart(drawArea);
			// While InternalFlag is set, ToggleSwitch skips its cancel, clear and form-mirroring
			// branch.
			InternalFlag = true;
			SetCursor(drawArea);
			ClearLastPointData();
			ClearClickPointNumbers();

			if (ValidInputForm())
			{
				InputForm.SendCommand("InputForm.SetOpacity");
				// Focusing -1 on an existing form resets its focus before the tool's first step is
				// focused.
				InputSetFocusToControl(-1);
			}
			else
				FormIDCurrent++;

			// Makes the next ToolSetFocusNow run its one-time focus reset.
			InputFormFirstFocus = true;

			base.ToolStart(func, drawArea);
		}
		/// <summary>
		/// Order matters here: the form is shown, the tool takes focus, the form is raised, and
		/// finally the form is asked to resend its input-changed message.
		/// </summary>
		public override void ToolShowFocusRefresh(DrawAreaControl drawArea)
		{
			if (this.ValidInputForm())
			{
				InputShow();
				ToolSetFocus(drawArea);
				InputBringToFront();
				InputForm.SendCommand("InputForm.InputChangedSendMessage");
			}
		}
		public override void ToolReload(DrawAreaControl drawArea)
		{
			// Reloading the form also resets the tracker, because its guides were built from the
			// earlier form values. The base reload runs in either case.
			if (ValidInputForm())
			{
				InputForm.SendCommand("InputForm.ReloadForm");
				TrackerReset(drawArea);
			}

			base.ToolReload(drawArea);
		}
		/// <summary>
		/// Guide entities and the mouse state are cleared before the base cancel.
		/// </summary>
		public override bool ToolCancel(DrawAreaControl drawArea)
		{
			TrackerClearGuideEntities(drawArea);
			drawArea.DcmMng.MouseReset();
			return base.ToolCancel(drawArea);
		}
		/// <summary>
		/// For "Undo" and "Redo" the form, tracker and cursor are left alone. Any other func,
		/// including null, finalises and destroys the form. A full redraw is queued only if a form
		/// had been open, and the message line is cleared only when no message is waiting.
		/// </summary>
		public override bool ToolCancel(DrawAreaControl drawArea, string func)
		{
			bool wasValid = false;

			if (string.IsNullOrEmpty(func) || (func != "Undo" && func != "Redo"))
			{
				if (ValidInputForm())
				{
					wasValid = true;
					InputForm.SendCommand("InputForm.Final");
				}

				DestroyInputForm();
				TrackerReset(drawArea);
				SetCursor(drawArea);
			}

			drawArea.SetConsoleButtonRedrawAllowed(true);

			if (wasValid)
				Tool.PostReDrawAll(drawArea);

			if (!drawArea.ShowMsgMng.IsMessageWaiting)
				drawArea.ShowMsgMng.ClearMessage(drawArea);

			return base.ToolCancel(drawArea, func);
		}
		/// <summary>
		/// Stores automatically only when the "07.Auto.Store" switch is on and the last step is
		/// active. The return value is the form's "StoreComplete" state after the store command,
		/// and false in every other case.
		/// </summary>
		public override bool ToolAutoStore(DrawAreaControl drawArea)
		{
			bool complete = false;

			if (GetSwitch("07.Auto.Store") && CurrentStep == Steps)
			{
				if (ValidInputForm())
				{
					InputForm.SendCommand("InputForm.Store");
					complete = InputForm.IsValid("StoreComplete");
				}
			}

			return complete;
		}
		/// <summary>
		/// Redraws the message area, optionally resets the tracker, and runs the base redraw. The
		/// form is refreshed only when called on its owner's thread. The second context menu is
		/// then hidden, and the console menu is rebuilt unless the console layer is locked.
		/// </summary>
		public override void ToolReDraw(DrawAreaControl dac)
		{
			dac.ShowMsgMng.ToolReDraw(dac);

			if (ResetTrackerOnReDraw)
				TrackerReset(dac);

			base.ToolReDraw(dac);

			if (this.ValidInputForm() && !dac.Owner.InvokeRequired)
				InputForm.SendCommand("InputForm.RefreshInput");

			dac.MenuFactory.SetVisibleStatus(ContextMenuStrip2, false);
			if (!dac.LayerMng.IsLayerLocked(MC_Constants.ConsoleLayerName))
				dac.CreateAndLoadConsoleMenu(GetMenuName());
		}
		/// <summary>
		/// Passes firstTime true, so a tool with drawArea.IsDgs set resets its sequence as well as
		/// refocusing the form.
		/// </summary>
		public override void ToolSetFocus(DrawAreaControl drawArea)
		{
			ToolSetFocusNow(drawArea, true);
			if (ValidInputForm())
			{
				InputForm.SendCommand("InputForm.InputChangedSendMessage");
				InputForm.SendCommand("InputForm.BringToFront");
			}
			base.ToolSetFocus(drawArea);
		}
		/// <summary>
		/// Passes firstTime false, so the sequence reset in ToolSetFocusNow is skipped.
		/// </summary>
		public override void ToolSetFocusStaticTool(DrawAreaControl drawArea)
		{
			ToolSetFocusNow(drawArea, false);
			base.ToolSetFocusStaticTool(drawArea);
		}
		/// <summary>
		/// The form's opacity changes on focus loss only when no redraw is in progress.
		/// </summary>
		public override void ToolSetFocusLost(DrawAreaControl dac)
		{
			if (ValidInputForm() && !dac.ReDrawActive)
				InputForm.SendCommand("InputForm.ChangeOpacity");

			base.ToolSetFocusLost(dac);
		}
		/// <summary>
		/// Clears any pending snap, then brings the form forward, syncs the point attributes switch
		/// if it is registered, and resets the tracker. The form refocuses only when the step
		/// changed or on the first focus after ToolStart. With firstTime set in a DGS drawing, the
		/// tool also restarts at step 1 with no click points and no current entity.
		/// </summary>
		public void ToolSetFocusNow(DrawAreaControl drawArea, bool firstTime)
		{
			drawArea.DcmMng.SnapMng.Clear();
			if (this.ValidInputForm())
			{
				InputForm.SendCommand("InputForm.SetDriveToolOpacity");
				InputBringToFront();

				if (Switches.ContainsKey("50.Enter.Point.Attributes"))
					InputForm.SetExtraData("SyncroniseSwitch", new string[] { "50.Enter.Point.Attributes", Switches["50.Enter.Point.Attributes"] ? "true" : "false" });

				TrackerReset(drawArea);
				drawArea.MouseRefreshRequired = true;

				// On the first focus, focus goes to -1 before the current step. Together with the
				// overload's own reset, this makes a fresh focus change on the step's control.
				if (CurrentStep != LastCurrentStep || InputFormFirstFocus)
				{
					if (InputFormFirstFocus)
					{
						InputFormFirstFocus = false;
						InputSetFocusToControl(-1);
					}
					InputSetFocusToControl(CurrentStep);
				}
			}

			// The single & evaluates both operands, with the same result as && for these two
			// bools.
			if (drawArea.IsDgs & firstTime)
			{
				CurrentStep = 1; //set start of dgs tool sequence
				ClearClickPointNumbers();
				DestroyCurrentEntity();

				if (drawArea.IsDGSMeltaDexOnly)
				{
					// In the MeltaDex-only mode new points are always allowed. The string switch
					// and, when AllowNewPoint is set, the new points switch are forced on, but
					// only if those keys are already registered.
					App.PgmSet.AllowNewPoint = true;
					if (Switches.ContainsKey("60.Create.String"))
						Switches["60.Create.String"] = true;
					if (AllowNewPoint && Switches.ContainsKey("05.Allow.New.Points"))
						Switches["05.Allow.New.Points"] = true;
				}
			}
		}
		/// <summary>
		/// Shows the error on control key and page. FocusOnError applies to this one error and is
		/// cleared afterwards.
		/// </summary>
		public override void ToolError(int key, string msg, int page)
		{
			base.ToolError(key, msg, page);
			InputSetFocusToControl(key, msg, FocusOnError, page, true);
			FocusOnError = false;
		}
		public override void ToolHide()
		{
			base.ToolHide();
			if (ValidInputForm())
				InputForm.SendCommand("InputForm.Hide");
		}
		/// <summary>
		/// Without a form, the defaults are flagged as waiting. With a form, only ToolType 5 loads
		/// the "point" defaults into a 10-slot array and sends them. Every other type clears the
		/// waiting flag and loads nothing.
		/// </summary>
		public override void ToolSetDefaults(DrawAreaControl dac)
		{
			SetDefaultWaiting = false;

			if (ValidInputForm())
			{
				string[] data = new string[10];
				string toolName = "";
				if (ToolType == 5)
					toolName = "point";

				if (!string.IsNullOrEmpty(toolName))
				{
					App.PgmSet.LoadDefaults(toolName, data);
					InputSetData(data);
				}
			}
			else
				SetDefaultWaiting = true;
		}
		/// <summary>
		/// Restores after the base. A hidden form is shown and raised, but only on its own thread.
		/// A visible form of a non-modal tool is refocused after a 50 ms pause, using Invoke when
		/// another thread owns it. Exceptions in that path are swallowed.
		/// </summary>
		public override void ToolRestore()
		{
			base.ToolRestore();
			if (this.ValidInputForm())
			{
				if (!InputForm.IsValid("Visible"))
				{
					if (!InputForm.InvokeRequired)
					{
						InputShow();
						InputBringToFront();
					}
				}
				else
				{
					if (this is not ToolModal && !IsModal)
					{
						try
						{
							if (ValidInputForm() && InputForm.IsValid())
							{
								// The form is checked again after the pause, because it can be
								// closed while the thread sleeps.
								Thread.Sleep(50);
								if (ValidInputForm() && InputForm.IsValid())
								{
									if (InputForm.InvokeRequired)
										InputForm.Invoke(new DelegateCrossThread2(InputSetFocusToControl));
									else
										InputSetFocusToControl(false);
								}
							}
						}
						catch { };
					}
				}
			}
		}
		/// <summary>
		/// keepEntities decides whether the console layer is reset or deleted. In both cases the
		/// layer named ConsoleLayerName is unlocked afterwards.
		/// </summary>
		public virtual void ToolResetConsoleMenu(DrawAreaControl drawArea, int layerNo, bool keepEntities)
		{
			if (keepEntities)
			{
				drawArea.LayerMng.ResetConsoleLayer(layerNo);
			}
			else
			{
				drawArea.LayerMng.DeleteConsoleLayer(layerNo);
			}

			drawArea.LayerMng.LockLayer(MC_Constants.ConsoleLayerName, false);
		}

		/// <summary>
		/// Does nothing unless SnapPointAtToolStart is set and a form is open. Only pnts[0] is
		/// used: it becomes the first click point, and step 2 is made current so the next input
		/// goes to the second control.
		/// </summary>
		public void LoadStartPoint(uint[] pnts)
		{
			if (App.PgmSet.GetToolSettings.SnapPointAtToolStart == false)
				return;

			if (pnts != null && this.ValidInputForm())
			{
				clickPointNos[0] = pnts[0];
				CurrentStep = 2;
				InputSetData([clickPointNos[0].ToString()]);
				InputSetFocusToControl(false);
			}
		}

		/// <summary>
		/// Uses clickPointNos and the "Input" command.
		/// </summary>
		public uint PointValidation(DrawAreaControl drawArea, int ix, string data)
		{
			return PointValidation(drawArea, ix, data, this.clickPointNos, "Input");
		}
		public uint PointValidation(DrawAreaControl drawArea, int ix, string data, string command)
		{
			return PointValidation(drawArea, ix, data, clickPointNos, command);
		}
		public uint PointValidation(DrawAreaControl drawArea, int ix, string data, uint[] pointNos)
		{
			return PointValidation(drawArea, ix, data, pointNos, "Input");
		}
		/// <summary>
		/// Parses data as a point number. A positive number that exists updates tracker point ix
		/// and stores the number in pointNos[ix]. A missing point throws the localized not-found
		/// error unless the command contains "Start" or GetInputDataStartup is set. Zero clears the
		/// slot. For example, "12" naming an existing point sets pointNos[ix] = 12 and returns 12.
		/// The parsed value is returned even when the point is missing.
		/// </summary>
		public uint PointValidation(DrawAreaControl drawArea, int ix, string data, uint[] pointNos, string command)
		{
			uint ptno = (uint)App.PgmSet.IntegerValue(data);
			if (ptno > 0)
			{
				MCfilept filePoint = drawArea.mcd.GetFilePoint(ptno);

				if (filePoint == null || !filePoint.IsValid())
				{
					// During startup, or for a "Start" command, a missing point is tolerated and
					// the slot keeps its previous value.
					if (!command.Contains("Start") && !GetInputDataStartup)
						throw new Exception(PDN_Resources.GetString("mc.Error.PointNotFound"));
				}
				else
				{
					PointD pnt = filePoint.GetPointD();
					trackerPoints[ix].Copy(pnt);

					if (Tracker != null)
						Tracker.SetTrackerPoint(ix, pnt);

					pointNos[ix] = ptno;
				}
			}
			else
				pointNos[ix] = 0;

			return ptno;
		}
		/// <summary>
		/// For a DrawLine, both end points go into clickPointNos and CheckDirection may swap them
		/// by reference. They are then sent to the form, which focuses step 1. Any other entity is
		/// passed to RelayObjectSelection. The method returns false on every path.
		/// </summary>
		public override bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint)
		{
			bool atStartSelectedArcEnd = false;
			string[] param = new string[32];

			if (obj.GetType() == typeof(DrawLine))
			{
				DrawLine line = (DrawLine)obj;
				clickPointNos[0] = line.GetPointNo(LINE_FROM);
				clickPointNos[1] = line.GetPointNo(LINE_TO);

				CheckDirection(drawArea, ref clickPointNos[0], ref clickPointNos[1]);

				param[0] = clickPointNos[0].ToString();
				param[1] = clickPointNos[1].ToString();

				if (ValidInputForm())
				{
					InputSetData(param);
					InputSetFocusToControl(1);
				}
			}
			else
				RelayObjectSelection(drawArea, obj);

			return atStartSelectedArcEnd;
		}
		/// <summary>
		/// The call below sets InputDataKey to 0, so it is overwritten here with the step just
		/// found.
		/// </summary>
		public void SetCurrentEditControl()
		{
			SetCurrentEditControl(0, true);
			InputDataKey = CurrentStep;
		}
		public void SetCurrentEditControl(int currentDataKeyDefault)
		{
			SetCurrentEditControl(currentDataKeyDefault, true);
		}
		/// <summary>
		/// Tools with IsDGS keep their own CurrentStep. Other tools read it from the form. A step
		/// past Steps wraps back to 1.
		/// </summary>
		public void SetCurrentEditControl(int currentDataKeyDefault, bool refreshInputFormDefault)
		{
			if (!IsDGS)
				CurrentStep = CurrentEditControl();

			if (CurrentStep > Steps)
				CurrentStep = 1;

			InputDataKey = currentDataKeyDefault;
			RefreshInputForm = refreshInputFormDefault;
		}
		/// <summary>
		/// Reads "LastFocusedControlId." plus the two-digit page key, for example ".03" for page 3.
		/// A failed parse leaves 0, which passes the &lt; 0 test. The cap tests CurrentStep, not
		/// ix: while CurrentStep exceeds Steps the result is Steps.
		/// </summary>
		public int CurrentEditControl()
		{
			int ix = 1;
			if (ValidInputForm())
			{
				Int32.TryParse(InputForm.GetExtraData("LastFocusedControlId." + pagekey.ToString("00")), out ix);
			}
			else
				ix = CurrentStep;

			if (CurrentStep > Steps)
				ix = Steps;
			else if (ix < 0)
				ix = 1;

			return ix;
		}
		/// <summary>
		/// Uses the snap point's coordinates when snapptno is a real point number that exists. A
		/// zero, NEWPOINT or missing point falls back to the click point. use_click_point is true
		/// when the snap point supplied the values.
		/// </summary>
		public void GetSnapWorldCoordinates(DrawAreaControl drawArea, uint snapptno, PointD clickPoint, ref double worlde, ref double worldn)
		{
			bool use_click_point = false;

			if (snapptno != 0 && snapptno != App.PgmSet.NEWPOINT)
			{
				File_MCD.MCfilept snapPoint = drawArea.mcd.GetFilePoint(snapptno);

				if (snapPoint != null)
				{
					worlde = snapPoint.east;
					worldn = snapPoint.north;
					use_click_point = true;
				}
			}

			if (!use_click_point)
			{
				worlde = clickPoint.X;
				worldn = clickPoint.Y;
			}
		}
		/// <summary>
		/// Appends feet, inches and eighths when "12.Show.Feet" is on, otherwise links when
		/// "12.Show.Links" is on. Feet take precedence when both are set.
		/// </summary>
		public override string GetFormattedDistance(double distance)
		{
			string sPts = App.PgmSet.DistanceText(distance);
			if (GetSwitch("12.Show.Feet"))
			{
				return sPts + " " + App.PgmSet.DistanceTextFeetInchesEights(distance);
			}
			else if (GetSwitch("12.Show.Links"))
			{
				return sPts + " " + App.PgmSet.DistanceTextLinks(distance);
			}
			return sPts;
		}

		/// <summary>
		/// Only tools with IsDGS update the readouts. polar is called with the end point first, and
		/// its bearing and distance go to the bearing/distance readout. Both points go to the
		/// absolute move readout.
		/// </summary>
		protected void SetDGSReadouts(DrawAreaControl drawArea, PointD lineStartPoint, PointD lineEndPoint)
		{
			if (IsDGS)
			{
				double qb = 0, qd = 0;
				SurveyMaths.polar(lineEndPoint, lineStartPoint, ref qb, ref qd);
				drawArea.DgsMng.SetReadoutBearingDistanceValues(qb, qd);
				drawArea.DgsMng.SetReadoutMoveAbsoluteValues(lineStartPoint, lineEndPoint);
			}
		}

		public override bool IsTimerActive()
		{
			return false;
		}
		/// <summary>
		/// Builds the context menu from the current selection, only when the active tool shows the
		/// pointer menu. A single-type selection gets a menu for its entity kind. A mixed selection
		/// gets a layer menu from the first selected entity's layer. Otherwise there is a selection
		/// menu, a paste menu, or no menu. The base handler always runs.
		/// </summary>
		public override void OnMouseContext(DrawAreaControl drawArea, MouseEventArgs e)
		{
			if (drawArea.ToolGetActive().ShowPointerContextMenu)
			{
				this.StartContext();

				bool valid = true;
				Entity obj = drawArea.LayerMng.GetSelectedEntity();

				if (obj != null && drawArea.LayerMng.IsSingleTypeSelection())
				{
					Type objType = obj.GetType();

					if (objType == typeof(DrawImage))
						this.ContextMng.AddDrawImage((DrawImage)obj, drawArea.ClipMng.IsClipDataAvailable);
					else if (objType == typeof(DrawText))
					{
						Layer layer = drawArea.LayerMng.GetLayerByID(obj.LayerID);

						// Text on an internal layer gets the internal layer menu, told whether
						// that layer is a table, instead of the text menu.
						if (layer.LayerInternal)
							this.ContextMng.AddLayerInternal(drawArea.ClipMng.IsClipDataAvailable, layer.IsTable());
						else
							this.ContextMng.AddDrawText((DrawText)obj, drawArea.ClipMng.IsClipDataAvailable);
					}
					else if (drawArea.LayerMng.IsEntitySelected(typeof(DrawPoint)))
						this.ContextMng.AddDrawPoint(drawArea.ClipMng.IsClipDataAvailable);
					else
						this.ContextMng.AddEntity(drawArea.ClipMng.IsClipDataAvailable);
				}
				else if (obj != null)
				{
					Layer layer = drawArea.LayerMng.GetLayerByID(obj.LayerID);

					if (layer.LayerInternal)
						ContextMng.AddLayerInternal(drawArea.ClipMng.IsClipDataAvailable, false);
					else
						ContextMng.AddLayer(drawArea.ClipMng.IsClipDataAvailable);
				}
				else if (drawArea.LayerMng.IsEntitySelected())
				{
					ContextMng.AddSelection(drawArea.ClipMng.IsClipDataAvailable);
				}
				else if (drawArea.ClipMng.IsClipDataAvailable)
				{
					ContextMng.AddPaste();
				}
				else
				{
					valid = false;
				}

				// Menu keys are registered as switches only when a menu was built.
				if (valid)
					AddFormSwitch(drawArea, ContextMng.LoadContextKeys(drawArea, this.Switches));
			}

			base.OnMouseContext(drawArea, e);
		}
		/// <summary>
		/// When SnapOrtho is on, brg is compared with the nearest ortho bearing within the
		/// tolerance. If that bearing is in range and the snap point lies within reach at distance
		/// dst, brg is replaced and true is returned. In every other case brg is unchanged.
		/// </summary>
		protected bool IsOrthoSnapActive(DrawAreaControl drawArea, PointD lineStartPoint, double dst, ref double brg)
		{
			if (App.PgmSet.SnapOrtho)
			{
				bool snaporthoinrange = false;
				double snapOrthoBearing = App.PgmSet.GetSnapBearing(brg, CSconstants.ORTHO_SNAP_BEARING_TOLERANCE, ref snaporthoinrange);

				if (snaporthoinrange && drawArea.DcmMng.IsSnapInRange(lineStartPoint, brg, snapOrthoBearing, dst))
				{
					brg = snapOrthoBearing;
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Removes old candidates before adding. While more than 7 entries remain, it removes the
		/// one with the smallest stamp among those older than nextSnapCounter - 7, and stops when
		/// none qualifies. With stamps 5, 9 and 14 at counter 20, 5 goes first and then 9. Since
		/// the removal runs before the add, a full set can hold 8 entries afterwards.
		/// </summary>
		protected override void AddSnapCanditate(uint ptno)
		{
			if (SnapCanditates == null)
				return;

			try
			{
				int nextoldest = nextSnapCounter - 7;
				while (SnapCanditates.Count > 7)
				{
					uint key = 0;
					int oldestValue = nextSnapCounter;
					foreach (uint pkey in SnapCanditates.Keys)
					{
						if (SnapCanditates[pkey] < nextoldest && SnapCanditates[pkey] < oldestValue)
						{
							key = pkey;
							oldestValue = SnapCanditates[pkey];
						}
					}
					if (key == 0)
						break;

					SnapCanditates.Remove(key);
				}

				// A point that is already present gets a fresh stamp, so re-adding it moves it to
				// the newest position.
				if (!SnapCanditates.ContainsKey(ptno))
					SnapCanditates.Add(ptno, nextSnapCounter++);
				else
					SnapCanditates[ptno] = nextSnapCounter++;
			}
			catch (Exception ex)
			{
				// Any exception is logged to the console and the candidate set stays as it was.
				App.PgmSet.ConsoleMng.WriteLine(" Snap Error - AddSnapCanditate: " + ex.Message);
			}
		}
		protected double FindSnapTangentFromArcOrLine(DrawAreaControl drawArea, PointD lineStartPoint, PointD lineEndPoint, double brg, double dst, double factor)
		{
			return FindSnapTangentFromArcOrLine(drawArea, lineStartPoint, lineEndPoint, brg, dst, factor, null);
		}
		/// <summary>
		/// For each tangent bearing found near the end point, the mouse bearing is snapped to it
		/// with a tolerance scaled by (int)factor: 1.0 gives one unit, 10.0 gives ten, 0.5 gives
		/// none. The first tangent that matches and is in range in either direction wins. Its
		/// bearing is turned 180 degrees when it is more than 45 degrees from the mouse bearing.
		/// The distance is returned unchanged.
		/// </summary>
		protected double FindSnapTangentFromArcOrLine(DrawAreaControl drawArea, PointD lineStartPoint, PointD lineEndPoint, double brg, double dst, double factor, SnapResults snapRes)
		{
			double tangentdst = dst;
			double tangentbrg = brg;
			double chkbrg = 0;
			// ToolSnap is cleared first, so after this call it shows only whether a tangent or
			// line snap was found.
			ToolSnap = DrawAreaControl.DrawToolSnapType.NoSnap;

			Base.Drawing.Rectangle handleRect = drawArea.DcmMng.GetDrawnSnapHandleRectangleInflated(lineEndPoint);

			SnapAttribute[] tangents = drawArea.GetLineArcTangentBearings(lineStartPoint, lineEndPoint, handleRect);

			if (tangents != null && tangents.Length > 0)
			{
				Boolean TngActive = false;
				bool fromline = true;

				foreach (SnapAttribute bt in tangents)
				{
					chkbrg = bt.brg;

					tangentbrg = App.PgmSet.GetSnapBearing(brg, chkbrg, CSconstants.ORTHO_SNAP_BEARING_TOLERANCE * (int)factor);

					if (SurveyMaths.issamebearing(chkbrg, tangentbrg))
					{
						if (drawArea.DcmMng.IsSnapInRange(lineStartPoint, brg, tangentbrg, dst, factor) || drawArea.DcmMng.IsSnapInRange(lineStartPoint, brg, SurveyMaths.degrees(tangentbrg + 180), dst, factor))
						{
							TngActive = true;
							fromline = bt.FromLine;
							if (!SurveyMaths.WithinToleranceDegrees(45, tangentbrg, brg))
								tangentbrg = SurveyMaths.degrees(tangentbrg + 180);
						}
					}

					if (TngActive)
						break;
				}

				if (TngActive)
				{
					// The end point is rebuilt in place from the start point along the tangent at
					// the original distance. Callers therefore see lineEndPoint move.
					lineEndPoint.Copy(lineStartPoint);
					SurveyMaths.traverse(tangentbrg, tangentdst, lineEndPoint);
					// A tangent taken from a line is reported as LineSnap, and one from an arc as
					// TangentSnap.
					if (fromline)
						ToolSnap = DrawAreaControl.DrawToolSnapType.LineSnap;
					else
						ToolSnap = DrawAreaControl.DrawToolSnapType.TangentSnap;

					lineEndPoint.Copy(lineStartPoint);
					SurveyMaths.traverse(tangentbrg, tangentdst, lineEndPoint);
					if (snapRes != null)
					{
						snapRes.AddSnap(new SnapAttribute(lineStartPoint, tangentbrg, ToolSnap));
						snapRes.ClickPoint.Copy(lineEndPoint);
					}
				}
			}
			return tangentdst;
		}

		/// <summary>
		/// Snaps the mouse bearing to the bearing opposite the arc edge bearing found at the end
		/// point, turning it 180 degrees when it is more than 45 degrees off. A match sets ArcSnap
		/// on both ToolSnap and snapRes, so snapRes must be non-null then. Without a match the end
		/// point is restored from its saved copy and the earlier ToolSnap is put back.
		/// </summary>
		protected double FindSnapTangentToArc(DrawAreaControl drawArea, PointD lineStartPoint, PointD lineEndPoint, double brg, double dst, double factor, SnapResults snapRes)
		{
			double dstafterArcTng = dst;
			double brgafterArcTng = brg;
			double arcchkbrg = 0;
			DrawAreaControl.DrawToolSnapType tmpToolSnap = ToolSnap;
			ToolSnap = DrawAreaControl.DrawToolSnapType.NoSnap;

			PointD savelineEndPoint = new PointD(lineEndPoint);
			if (drawArea.IsOnArcEdge(lineStartPoint, lineEndPoint, ref arcchkbrg, false))
			{
				bool TngActive = false;
				double BearingInOppPlace = SurveyMaths.degrees(arcchkbrg - 180.0);

				brgafterArcTng = App.PgmSet.GetSnapBearing(brgafterArcTng, BearingInOppPlace, CSconstants.ORTHO_SNAP_BEARING_TOLERANCE * (int)factor);

				if (SurveyMaths.issamebearing(BearingInOppPlace, brgafterArcTng))
				{
					TngActive = true;

					if (!SurveyMaths.WithinToleranceDegrees(45, brgafterArcTng, brg))
						brgafterArcTng = SurveyMaths.degrees(brgafterArcTng + 180);
				}

				if (TngActive)
				{
					snapRes.ToolSnap = ToolSnap = DrawAreaControl.DrawToolSnapType.ArcSnap;
					snapRes.Snapped = true;
				}
				else
				{
					lineEndPoint.Copy(savelineEndPoint);
				}
			}

			if (ToolSnap == DrawAreaControl.DrawToolSnapType.NoSnap)
				ToolSnap = tmpToolSnap;

			return dstafterArcTng;
		}

		protected bool FindSnapFirstPoint(DrawAreaControl drawArea, SnapResults snapRes)
		{
			return FindSnapFirstPoint(drawArea, snapRes, false);
		}
		protected bool FindSnapFirstPoint(DrawAreaControl drawArea, SnapResults snapRes, bool orthoSnap)
		{
			return FindSnapFirstPoint(drawArea, snapRes, orthoSnap, true);
		}

		/// <summary>
		/// Snap priority: mid point, then line edges, then tangent (only when line snapping is
		/// off), then ortho and perpendicular searches, each tried only while nothing has snapped
		/// yet. The final point is computed only when updateTracker is true. True means any snap or
		/// calculation succeeded.
		/// </summary>
		protected bool FindSnapFirstPoint(DrawAreaControl drawArea, SnapResults snapRes, bool orthoSnap, bool updateTracker)
		{
			bool snapped = false;

			ToolSnap = DrawAreaControl.DrawToolSnapType.NoSnap;
			double snapHandleDistance = drawArea.DcmMng.GetAdjustedSnapHandleWorldWidth();
			Base.Drawing.Rectangle handleRect = drawArea.DcmMng.GetDrawnSnapHandleRectangleInflated(snapRes.ClickPoint);

			if (App.PgmSet.GetViewSettings.SnapMid)
			{
				snapped = drawArea.SnapToMidPoint(ref snapRes.ClickPoint, handleRect, snapRes.AllowArcCentres);
				if (snapped)
				{
					snapRes.Snapped = true;
					snapRes.ToolSnap = ToolSnap = DrawAreaControl.DrawToolSnapType.MidSnap;
				}
			}

			// Reset to -1 here. FindSnapSecondPoint sets a real bearing before it calls with
			// orthoSnap true.
			snapRes.OrthoBearing = -1;
			if (!snapped && App.PgmSet.SnapLines)
			{
				// The assignment sits inside the condition: any non-zero result from
				// SnapToLineEdges counts as snapped.
				if (snapped = drawArea.SnapToLineEdges(snapRes, handleRect) != 0)
				{
					ToolSnap = snapRes.ToolSnap;
				}
			}

			//  snapped flag may be overwritten by snapLines above ... hence ... index
			snapped = snapRes.Snapped;

			// With orthoSnap set, startPoint constrains the edge search. A return value of 2 is
			// treated as an arc edge snap.
			if (!snapRes.Snapped && App.PgmSet.SnapTangent && !App.PgmSet.SnapLines)
			{
				if (drawArea.SnapToLineEdges(ref snapRes.ClickPoint, handleRect, orthoSnap ? startPoint : null, snapRes.OrthoBearing) == 2)
				{
					snapped = true;
					ToolSnap = DrawAreaControl.DrawToolSnapType.ArcSnap;
				}
			}

			bool calculated = false, validIntersection = false;
			double brgIntersection = 0;

			PointD perpPoint = new PointD(snapRes.ClickPoint);
			if (!snapRes.Snapped && App.PgmSet.SnapOrtho)
			{
				// When an ultimate start point is set, the click point is first tested for a
				// perpendicular from that point.
				if (snapRes.UseUltimateStartPoint)
				{
					perpPoint.Copy(snapRes.ClickPoint);
					double perpDistance = drawArea.LayerMng.FindNearestPerpendicularPointDistance(snapHandleDistance, ref perpPoint, ref validIntersection, ref brgIntersection, snapRes.UltimateStartPoint.X, snapRes.UltimateStartPoint.Y);

					if (validIntersection)
					{
						ToolSnap = DrawAreaControl.DrawToolSnapType.OrthoSnap;
						snapRes.Traverse(perpPoint, perpDistance, brgIntersection);
						snapRes.AddSnap(new SnapAttribute(perpPoint, perpDistance, ToolSnap));
						snapped = true;
					}
				}

				// Each candidate whose perpendicular gives a valid intersection adds its own snap
				// entry and traverse to snapRes. perpPoint is reset to the click point before each
				// try.
				if (SnapCanditates != null && SnapCanditates.Count > 0)
				{
					foreach (uint ptno in SnapCanditates.Keys)
					{
						perpPoint.Copy(snapRes.ClickPoint);
						double perpDistance = drawArea.LayerMng.FindNearestPerpendicularPointDistance(snapHandleDistance, ref perpPoint, ref validIntersection, ref brgIntersection, ptno);

						if (validIntersection)
						{
							ToolSnap = DrawAreaControl.DrawToolSnapType.OrthoSnap;
							snapRes.Traverse(perpPoint, perpDistance, brgIntersection);
							snapRes.AddSnap(new SnapAttribute(perpPoint, perpDistance, ToolSnap));
							snapped = true;
						}
					}
				}
			}

			if (!snapRes.Snapped && App.PgmSet.SnapPerp)
			{
				perpPoint.Copy(snapRes.ClickPoint);
				// Searches for the nearest perpendicular among the snap candidates within one snap
				// handle width.
				double dstPerpPoint = drawArea.LayerMng.FindNearestPerpendicularDistance(snapHandleDistance, ref perpPoint, ref calculated, ref brgIntersection, SnapCanditates);

				if (calculated)
				{
					ToolSnap = DrawAreaControl.DrawToolSnapType.PerpendicularSnap;

					double orthoBearing = 0;

					// With no start point, or a start point equal to the foot, the foot point
					// itself is used. Otherwise the final point is computed from the start point
					// through the foot, and an ortho snap from the start point may be added as
					// well.
					if (startPoint == null || perpPoint.IsEqual(startPoint))
					{
						snapRes.Traverse(perpPoint, dstPerpPoint, brgIntersection);
						snapRes.AddSnap(new SnapAttribute(perpPoint, dstPerpPoint, ToolSnap));
					}
					else
					{
						// polar writes the start-to-click distance into brgIntersection, and that
						// value is passed as the distance to IsOrthoSnapActive below.
						SurveyMaths.polar(snapRes.ClickPoint, startPoint, ref orthoBearing, ref brgIntersection);
						snapRes.AddSnap(new SnapAttribute(perpPoint, dstPerpPoint, ToolSnap));
						snapRes.CalculateFinalPoint(startPoint, snapRes.ClickPoint, perpPoint, dstPerpPoint, snapHandleDistance);

						if (App.PgmSet.SnapOrtho)
						{
							validIntersection = IsOrthoSnapActive(drawArea, startPoint, brgIntersection, ref orthoBearing);
							if (validIntersection)
							{
								snapRes.AddSnap(new SnapAttribute(startPoint, orthoBearing, DrawAreaControl.DrawToolSnapType.OrthoSnap));
							}
						}
					}
				}
			}

			// The final point is computed only when the tracker is to be updated. Its snap type
			// then becomes the tool's ToolSnap.
			if (updateTracker && snapRes.CalculateFinalPoint(drawArea, true, updateTracker, snapHandleDistance))
				ToolSnap = snapRes.ToolSnap;

			return snapped || calculated || validIntersection;
		}

		/// <summary>
		/// Clears earlier snaps and then works only for tools with IsDGS or when a new point is
		/// selected. The line starts at startPoint or at the current entity's first point. For a
		/// new point it tries first-point snaps, then tangent snaps, then the ortho/perp/line
		/// fallback. The final point and readouts are then updated, and the tracker line is drawn
		/// while an entity is being built.
		/// </summary>
		protected void FindSnapSecondPoint(DrawAreaControl drawArea, uint fromPointNo, PointI screenPoint, SnapResults snapRes)
		{
			snapRes.ClearSnaps();
			double snapHandleDistance = drawArea.DcmMng.GetAdjustedSnapHandleWorldWidth();

			if (IsDGS || IsNewPointSelected(drawArea))
			{
				// Copies startPoint, so the later Copy from the current entity does not change
				// startPoint.
				snapRes.LineStartPoint = new(startPoint); // initalise line from

				if (CurrentEntity != null)
					snapRes.LineStartPoint.Copy(CurrentEntity.GetPointD(0)); // get proper line from

				double bearing = 0;
				double distance = 0;

				SurveyMaths.polar(snapRes.ClickPoint, snapRes.LineStartPoint, ref bearing, ref distance);

				if (IsNewPointSelected(drawArea))
				{
					snapRes.OrthoBearing = -1;
					// updateTracker is false here, so the final point is computed once, below,
					// after all snap kinds have been tried.
					FindSnapFirstPoint(drawArea, snapRes, false, false);

					if (!snapRes.Snapped && App.PgmSet.SnapTangent)
					{
						FindSnapTangentFromArcOrLine(drawArea, snapRes.LineStartPoint, snapRes.ClickPoint, bearing, distance, 1.0, snapRes);

						// The arc edge test runs only when no tangent snap was recorded by the
						// line/arc tangent test.
						if (!snapRes.IsSnapActive(DrawAreaControl.DrawToolSnapType.TangentSnap))
							FindSnapTangentToArc(drawArea, snapRes.LineStartPoint, snapRes.ClickPoint, bearing, distance, 1.0, snapRes);
					}

					if (!snapRes.Snapped)
					{
						if (App.PgmSet.SnapOrtho || App.PgmSet.SnapPerp || App.PgmSet.SnapLines)
							FindSnapSecondPoint(drawArea, fromPointNo, snapRes);
					}
				}

				if (snapRes.CalculateFinalPoint(drawArea, false, true, snapHandleDistance))
					ToolSnap = snapRes.ToolSnap;

				SetDGSReadouts(drawArea, snapRes.LineStartPoint, snapRes.ClickPoint);
			}

			if (CurrentEntity != null)
				TrackerDrawLineMouseMove(drawArea, screenPoint, ref snapRes.ClickPoint, fromPointNo, clickPointNos[1]);

		}

		/// <summary>
		/// Bearing and distance run from the line start to the click point. An ortho match replaces
		/// the bearing. A perpendicular found with the normal point order, or failing that the
		/// reversed order, replaces both the bearing and the distance. If line snapping then places
		/// the point, the traverse is skipped. Returns the bearing used.
		/// </summary>
		private double FindSnapSecondPoint(DrawAreaControl drawArea, uint fromPointNo, SnapResults snapRes)
		{
			double bearing = 0;
			double distance = 0;
			bool snapped = false;
			bool calculated = false;
			bool validIntersection = false;

			SurveyMaths.polar(snapRes.ClickPoint, snapRes.LineStartPoint, ref bearing, ref distance);

			double fromLineBrg = bearing;

			if (validIntersection = IsOrthoSnapActive(drawArea, snapRes.LineStartPoint, distance, ref fromLineBrg))
				snapRes.AddSnap(new SnapAttribute(snapRes.LineStartPoint, fromLineBrg, DrawAreaControl.DrawToolSnapType.OrthoSnap));

			double dst = distance;
			double brg = bearing;

			double snapHandleDistance = drawArea.DcmMng.GetAdjustedSnapHandleWorldWidth();
			if (App.PgmSet.SnapPerp)
			{
				double currentdst = dst;
				double currentbrg = fromLineBrg;
				currentdst = drawArea.LayerMng.FindNearestPerpDistanceToLine(fromPointNo, snapRes.LineStartPoint, snapRes.ClickPoint, snapHandleDistance, ref calculated, ref currentbrg, false);
				if (calculated)
				{
					snapRes.AddSnap(new SnapAttribute(snapRes.LineStartPoint, currentbrg, DrawAreaControl.DrawToolSnapType.PerpendicularSnap));
					snapped = validIntersection = true;
					dst = currentdst;
					fromLineBrg = currentbrg;
				}
				else
				{
					currentdst = drawArea.LayerMng.FindNearestPerpDistanceToLine(fromPointNo, snapRes.ClickPoint, snapRes.LineStartPoint, snapHandleDistance, ref calculated, ref currentbrg, true);
					if (calculated)
					{
						snapRes.AddSnap(new SnapAttribute(snapRes.LineStartPoint, currentbrg, DrawAreaControl.DrawToolSnapType.PerpendicularSnap));
						snapped = validIntersection = true;
						dst = currentdst;
						fromLineBrg = currentbrg;
					}
				}
			}

			bool snaplines = false;
			if (App.PgmSet.SnapLines)
			{
				ToolSnap = DrawAreaControl.DrawToolSnapType.NoSnap;
				// The current bearing is passed on as OrthoBearing, so the edge search runs along
				// the constrained line.
				snapRes.OrthoBearing = (float)fromLineBrg;
				FindSnapFirstPoint(drawArea, snapRes, true, false);
				if (ToolSnap != DrawAreaControl.DrawToolSnapType.NoSnap)
					snaplines = true;
			}

			if ((snapped | validIntersection) && !snaplines)
			{
				// Moves the click point from the line start along the snapped bearing by the
				// snapped distance.
				snapRes.Traverse(snapRes.LineStartPoint, fromLineBrg, dst);
			}

			return fromLineBrg;
		}

		/// <summary>
		/// For tools with IsDGS, a point that sits at 0,0 is rejected. A missing point, point
		/// number 0 and all other tools give true.
		/// </summary>
		public bool IsPointValidSelection(DrawAreaControl drawArea, uint ptno)
		{
			if (IsDGS && ptno != 0)
			{
				MCfilept filept = drawArea.MCDMng.GetFilePoint(ptno);
				if (filept != null && filept.IsSamePoint(0, 0))
					return false;
			}

			return true;
		}

		/// <summary>
		/// Passes false, so no manager is created when none exists; in that case there are no keys
		/// to clear.
		/// </summary>
		protected void ClearContextKeys(DrawAreaControl drawArea)
		{
			if (StartContext(false))
				ContextMng.ClearContextKeys(drawArea, Switches);
		}
		protected void StartContext()
		{
			StartContext(true);
		}
		/// <summary>
		/// With force, the manager is created on first use. The result tells whether one exists.
		/// </summary>
		protected bool StartContext(bool force)
		{
			if (ContextMng == null && force)
				ContextMng = new ToolContextManager();

			return ContextMng != null;
		}

		/// <summary>
		/// Adds an item for every entity in selectionObjects. If any were added, mouse errors are
		/// suppressed, the keys are registered as switches, and the menu opens 10 pixels right of
		/// the click. The context keys are cleared on every path afterwards.
		/// </summary>
		public override void OnSelectionContext(DrawAreaControl drawArea, MouseEventArgs e)
		{
			this.StartContext();

			int numberAdded = 0;
			ContextMng.AddContextItems(drawArea, selectionObjects.GetAllEntities(), ref numberAdded);

			if (numberAdded > 0)
			{
				SkipMouseErrorMessage = true;
				AddFormSwitch(drawArea, ContextMng.LoadContextKeys(drawArea, Switches));
				base.OnMouseContext(drawArea, new MouseEventArgs(e.Button, e.Clicks, e.X + 10, e.Y, e.Delta));
			}

			ClearContextKeys(drawArea);
		}

		/// <summary>
		/// Only a DrawPoint is relayed to the form. Its layer name and point number are sent as
		/// one-element arrays.
		/// </summary>
		public override void RelaySingleSelection(DrawAreaControl drawArea, Entity obj)
		{
			if (ValidInputForm() && obj.GetType() == typeof(DrawPoint))
			{
				string[] layers = { drawArea.LayerMng.GetLayerName(obj.LayerID) };
				string[] points = { obj.GetPointNo(0).ToString() };

				InputForm.SetExtraData("Layers", layers);
				InputForm.SetExtraData("Points", points);
			}

		}
		/// <summary>
		/// A picked DrawPoint is posted as "RelayObjectSelection" data, and a mouse-up with no
		/// button at 0,0 is raised, so the tool processes the number through its own OnMouseUp.
		/// </summary>
		public override void RelayObjectSelection(DrawAreaControl drawArea, Entity obj)
		{
			if (obj.GetType() == typeof(DrawPoint))
			{
				drawArea.SetPostBackData(["RelayObjectSelection", obj.GetPointNo(0).ToString()]);
				OnMouseUp(drawArea, new MouseEventArgs(MouseButtons.None, 1, 0, 0, 0));
			}
		}
		/// <summary>
		/// Only "all" and "points" are relayed. Layer names and the selected point numbers go to
		/// the form, the numbers condensed into range strings. Exceptions are swallowed.
		/// </summary>
		public override void RelaySelections(DrawAreaControl drawArea, string what)
		{
			try
			{
				if (ValidInputForm() && (what == "all" || what == "points"))
				{
					InputForm.SetExtraData("Layers", drawArea.LayerMng.GetSelectedLayerNames(what));

					SortedList sl = drawArea.LayerMng.GetSelectedPointNumbers();
					InputForm.SetExtraData("Points", Utility.GetPointNumberRangeStrings(sl.Keys.GetEnumerator()));
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Rebuilds the guide preview of the plot sheet. It takes the title block frame or the
		/// printer area as the page outline, scales it by the plot scale and draws it as guide
		/// lines for every row and column of pages. Adjacent pages overlap by the lap. A north
		/// point symbol is drawn on each page, and each page origin is collected in plot.origins.
		/// </summary>
		public override void TrackerUpdate(DrawAreaControl drawArea, PlotSheetTracker plot)
		{
			CurrentSettingsPlot planSettings = App.PgmSet.GetPlotSettings; //Not to be confused with plot:PlotSheetTracker
			CurrentSettingsPrinter printSettings = App.PgmSet.GetPrinterSettings;

			plot.origins.Clear();
			// Sentinel extremes. Each frame vertex is compared against them to find the page width
			// and height.
			double MaxPageX = -99999999;
			double MaxPageY = -99999999;
			double MinPageX = 99999999;
			double MinPageY = 99999999;
			double startX = 0;
			double startY = 0;
			double lastPointX = 0;
			double lastPointY = 0;
			double originX = 0;
			double originY = 0;
			double paperScale = plot.scale;
			double worldScale = 1;
			// The lap is converted from paper units to world units by dividing by
			// MILLIMETRE_CONVERT and multiplying by the plot scale.
			float lapMeters = (plot.lap / (float)drawArea.MILLIMETRE_CONVERT) * (float)plot.scale;
			PointW tempPt = new(plot.OriginPoint);
			int numValidPoints = 0;
			int numWindowPoints = 0;
			TrackerReset(drawArea);

			if (ValidInputForm())
				plot.ttl = (ListTitleBlock)InputForm.GetListEntity("TitleBlock");

			if (plot.ttl != null)
			{
				// A title block whose key equals clearKey has its window points cleared, which
				// falls through to the whole-area or extents cases. Otherwise its frame is shifted
				// to start at zero.
				if (plot.ttl.Key == plot.clearKey)
				{
					plot.ttl.WindowPoints.Clear();
				}
				else
				{
					numWindowPoints = plot.ttl.WindowPoints.Count;
					plot.ttl.ShiftToZeroOrigin();
				}
			}

			if (numWindowPoints == 0) // use whole printer area or selected titleblock frame
			{
				if (plot.ttl != null && plot.ttl.WholeArea)
				{
					plot.clearKey = 0;
					plot.GetPrinterSettings(drawArea);

					if (drawArea.PrintMng.plotError) // virtual printer has runtime error of not longer plotting (using invalid printerPageSettings.PrintableArea)
					{
						plot.rows = plot.cols = 1;
						plot.clearKey = 0;
						// Four corners, each stored as an x and a y value in WindowPoints.
						numWindowPoints = 4 * 2;
						PointD[] pageCorners = new PointD[numWindowPoints / 2];
						// On a plot error the corners stay default-constructed, and a single page
						// is forced.
						for (int ix = 0; ix < pageCorners.Length; ix++)
							pageCorners[ix] = new PointD();
						for (int ix = 0; ix < pageCorners.Length; ix++)
						{
							plot.ttl.WindowPoints.Add(pageCorners[ix].X);
							plot.ttl.WindowPoints.Add(pageCorners[ix].Y);
						}
					}
					else
					{
						RectangleF tmpPrintArea = plot.printerPageSettings.PrintableArea;
						numWindowPoints = 4 * 2;
						PointD[] pageCorners = new PointD[numWindowPoints / 2];
						for (int ix = 0; ix < pageCorners.Length; ix++)
							pageCorners[ix] = new PointD();

						// In landscape the printable width and height are swapped. Corners are
						// stored in the order origin, along x, far corner, along y.
						if (printSettings.IsLandscape)
						{
							pageCorners[1].X = tmpPrintArea.Height;
							pageCorners[2].X = tmpPrintArea.Height;
							pageCorners[2].Y = tmpPrintArea.Width;
							pageCorners[3].Y = tmpPrintArea.Width;
						}
						else
						{
							pageCorners[1].X = tmpPrintArea.Width;
							pageCorners[2].X = tmpPrintArea.Width;
							pageCorners[2].Y = tmpPrintArea.Height;
							pageCorners[3].Y = tmpPrintArea.Height;
						}
						worldScale = 1.0 / 3937; //convert to meter
						for (int ix = 0; ix < pageCorners.Length; ix++)
						{
							plot.ttl.WindowPoints.Add(pageCorners[ix].X * worldScale);
							plot.ttl.WindowPoints.Add(pageCorners[ix].Y * worldScale);
						}
					}
				}
				else if (plot.ttl != null && plot.ttl.DXF_Extents)
				{
					plot.rows = plot.cols = 1;
					plot.clearKey = 0;
					numWindowPoints = 4 * 2;
					PointD[] pageCorners = new PointD[numWindowPoints / 2];
					for (int ix = 0; ix < pageCorners.Length; ix++)
						pageCorners[ix] = new PointD();
					for (int ix = 0; ix < pageCorners.Length; ix++)
					{
						plot.ttl.WindowPoints.Add(pageCorners[ix].X);
						plot.ttl.WindowPoints.Add(pageCorners[ix].Y);
					}
				}
				else
				{
					// Without a usable frame an error is shown and numWindowPoints stays 0, so no
					// frame is drawn.
					ToolError(1, PDN_Resources.GetString("mc.Error.Bad.Title.Block.Text"));
				}
			}

			if (numWindowPoints > 0) // draw print area frame
			{
				// The plot options hold "Y" for on. Any other value turns the option off.
				plot.ttl.GreyScale = (plot.greyScale == "Y");
				plot.ttl.BlackWhite = (plot.bw == "Y");

				PointD[] windowPoints = new PointD[numWindowPoints / 2];
				PointD[] rect = new PointD[numWindowPoints / 2];

				// WindowPoints holds x,y pairs, so odd index ix is a y value and ix - 1 is its x.
				// Each pair is scaled by the plot scale: with scale 500, the pair 0.2, 0 becomes
				// the vertex 100, 0.
				for (int ix = 1; ix < numWindowPoints; ix = ix + 2)
				{
					lastPointX = plot.ttl.WindowPoints[ix - 1];
					lastPointY = plot.ttl.WindowPoints[ix];
					PointD pnt = new(lastPointX * paperScale, lastPointY * paperScale);
					windowPoints[numValidPoints] = pnt;
					numValidPoints++;
				}

				for (int ix = 0; ix < numValidPoints; ix++)
				{
					// rect keeps the unrotated page corners that each page's position is worked
					// out from.
					rect[ix] = new PointD(windowPoints[ix].X, windowPoints[ix].Y);
					startX = windowPoints[ix].X;
					startY = windowPoints[ix].Y;

					if (startX > MaxPageX)
						MaxPageX = startX;
					else if (startX < MinPageX)
						MinPageX = startX;

					if (startY > MaxPageY)
						MaxPageY = startY;
					else if (startY < MinPageY)
						MinPageY = startY;
				}

				plot.width = (float)(MaxPageX - MinPageX);
				plot.height = (float)(MaxPageY - MinPageY);

				// A matrix is created only for a non-zero rotation, and each page's vertices are
				// rotated through it before drawing.
				MatrixManager matrix = null;
				if (!SurveyMaths.iszero(plot.rotation))
					matrix = Platform.GetMatrixManager(0, 0, plot.rotation);

				for (int ir = 0; ir < (int)plot.rows; ir++)
				{
					for (int icol = 0; icol < (int)plot.cols; icol++)
					{
						// Reset for each page: the first vertex becomes the origin, each later
						// vertex draws a guide line from the previous one, and the last vertex
						// also closes the outline.
						bool firstPt = false;
						if (!SurveyMaths.iszero(plot.rotation))
						{
							double[] tt = new double[numValidPoints * 2];
							int j = 0;
							for (int ix = 0; ix < numValidPoints; ix++)
							{
								tt[j] = windowPoints[ix].X;
								j++;
								tt[j] = windowPoints[ix].Y;
								j++;
							}

							matrix.TransformPoints(ref tt);

							j = 0;
							for (int ix = 0; ix < numValidPoints; ix++)
							{
								windowPoints[ix].X = tt[j];
								j++;
								windowPoints[ix].Y = tt[j];
								j++;
							}
						}

						// Each page adds its first vertex in world coordinates as an east,north
						// pair, so origins holds two values per page.
						plot.origins.Add(tempPt.e + windowPoints[0].X);
						plot.origins.Add(tempPt.n + windowPoints[0].Y);

						for (int ix = 0; ix < numValidPoints; ix++)
						{
							if (firstPt)
							{
								lastPointX = windowPoints[ix].X;
								lastPointY = windowPoints[ix].Y;

								DrawLine line = new(drawArea, tempPt.e + startX, tempPt.n + startY, tempPt.e + lastPointX, tempPt.n + lastPointY);
								line.SetId(drawArea);
								line.AddNewGuideObject();
								startX = lastPointX;
								startY = lastPointY;

								if (ix == numValidPoints - 1) //close page boundary
								{
									DrawLine line2 = new(drawArea, tempPt.e + startX, tempPt.n + startY, tempPt.e + originX, tempPt.n + originY);
									line2.SetId(drawArea);
									line2.AddNewGuideObject();
								}
							}
							else
							{
								originX = startX = windowPoints[ix].X;
								originY = startY = windowPoints[ix].Y;
								firstPt = true;
							}
						}

						if (planSettings.PlotNorthPoint == true)
						{
							// The symbol comes from the title block when the settings ask for that
							// and the title block has one. Otherwise the symbol named in the
							// settings is used, cached in plot.NorthPoint and fetched again only
							// when the name changes.
							MCsymbolfile symbol = null;

							if (planSettings.NorthPointFromTitleBlock && plot.ttl.NorthPointSymbol != null)
								symbol = plot.ttl.NorthPointSymbol;
							else if (!planSettings.NorthPointFromTitleBlock) // from settings or from title block file
							{
								if (plot.NorthPoint != null && planSettings.NorthPointName == plot.NorthPoint.name)
									symbol = plot.NorthPoint;
								else
								{
									if (!string.IsNullOrEmpty(planSettings.NorthPointName))
										symbol = plot.NorthPoint = drawArea.SymMng.GetSymbol(SymbolType.Point, planSettings.NorthPointName);
								}
							}

							if (symbol != null)
							{
								// After the north point has been moved, its offset from the plot
								// origin is turned back into fractions of the page size, with the
								// plot rotation removed. The fractions are stored in the settings
								// and the flag is cleared.
								if (plot.resetNorthPoint)
								{
									double cdE = 0, cdN = 0;
									double plotRotateBrg = 0, chkBrg = 0;
									SurveyMaths.polar(plot.northInsertPoint.X, plot.northInsertPoint.Y, tempPt.e, tempPt.n, ref plotRotateBrg, ref chkBrg);
									plotRotateBrg = plotRotateBrg - plot.rotation;
									SurveyMaths.coord(plotRotateBrg, chkBrg, ref cdE, ref cdN);
									planSettings.SetNorthPointOffsetPercentage(1.0 / (plot.width / cdE), 1.0 / (plot.height / cdN));
									this.App.PgmSet.GetPlotSettings.SetNorthPointOffsetPercentage(planSettings.NorthPointOffsetE, planSettings.NorthPointOffsetN);
									plot.ttl.NorthPointLocation.Copy(0, 0);
									plot.resetNorthPoint = false;
								}

								// Places the symbol at fractions of the page size. The next two
								// lines recompute the same fractions: with width 200 and offset
								// 0.25, chkE is 50 and 1 / (200 / 50) gives 0.25 again.
								double chkE = plot.width * planSettings.NorthPointOffsetE;
								double chkN = plot.height * planSettings.NorthPointOffsetN;

								planSettings.NorthPointOffsetE = 1.0 / (plot.width / chkE);
								planSettings.NorthPointOffsetN = 1.0 / (plot.height / chkN);

								plot.ttl.NorthPointLocation.X = 0;
								plot.ttl.NorthPointLocation.Y = 0;

								if (!SurveyMaths.iszero(plot.rotation))
									matrix.TransformPointsAndShift(ref chkE, ref chkN);

								chkE = chkE + tempPt.e;
								chkN = chkN + tempPt.n;

								// The symbol is drawn at the plot scale divided by
								// MCD_MILLIMETRE_CONVERT, and each of its parts is added as a
								// guide object.
								foreach (var symEnt in drawArea.SymMng.GetDrawnEntities(symbol, new PointD(chkE, chkN), (float)(paperScale / CSconstants.MCD_MILLIMETRE_CONVERT)))
								{
									symEnt.SetId(drawArea);
									symEnt.AddNewGuideObject();
								}
							}
						}

						// The next page in the row starts at the base corners shifted by (width -
						// lap) times the column count. With width 100 and lap 5 the pages start at
						// 0, 95 and 190.
						for (int ix = 0; ix < numValidPoints; ix++)
						{
							windowPoints[ix].X = rect[ix].X + (float)(plot.width - lapMeters) * (icol + 1);
							windowPoints[ix].Y = rect[ix].Y;
						}
					}

					// Each new row moves the base corners up by height minus lap, and the window
					// points restart from the first column.
					for (int ix = 0; ix < numValidPoints; ix++)
					{
						rect[ix].Y = rect[ix].Y + (float)(plot.height - lapMeters);
						windowPoints[ix].X = rect[ix].X;
						windowPoints[ix].Y = rect[ix].Y;
					}
				}

				// Warns when the lap is larger than a page in either direction.
				if (((plot.lap / drawArea.MILLIMETRE_CONVERT > plot.width / plot.scale) || (plot.lap / 1000.0 > plot.height / plot.scale)))
					DisplayMessage(drawArea, "mc.Error.Invalid.Plot.Lap");
			}

			base.TrackerUpdate(drawArea, plot);
		}

		public uint FindAddNewWorldPoint(DrawAreaControl drawArea, MCDManager MCDMng, double x, double y, NewEntityBase pointData, long layid)
		{
			return FindAddNewWorldPoint(drawArea, drawArea.LayerMng, MCDMng, x, y, pointData, layid);
		}

		/// <summary>
		/// Finds or creates the point at x,y using pointData. If a point already exists there and
		/// the toolbar allows duplicates, a new point is created on layer 0 instead and a message
		/// reports both numbers. An existing point is otherwise updated under pointData's overwrite
		/// rules. IgnoreNewPoint always ends cleared.
		/// </summary>
		public uint FindAddNewWorldPoint(DrawAreaControl drawArea, LayerManager LayerMng, MCDManager MCDMng, double x, double y, NewEntityBase pointData, long layid)
		{
			if (pointData.UseToolBar)
				pointData.CalculateHeight(drawArea, x, y);

			bool ptAlreadyExists = false;
			uint MCPointNumberOld = 0;
			uint point = MCDMng.FindMCPoint(x, y);
			if (point != 0 && pointData.UseToolBar && pointData.AllowDuplicatePoints())
			{
				ptAlreadyExists = true;
				MCPointNumberOld = point;
				point = 0;
				layid = 0;
			}

			if (point == 0)
			{
				// PointHits counts created points. The segment tools use a zero count to cancel
				// their undo transaction.
				pointData.PointHits++;
				pointData.SymbolIndex = 0;

				if (pointData.UseToolBar || pointData.UseFieldCodeLayer) //look up symbol in defined layer before AddPoint is called
					pointData.AddUpdateSymbol(drawArea, SymbolType.Point);

				// A preset next number makes the point file use it for the point about to be
				// added.
				if (pointData.NextPointNo != 0)
					MCDMng.SetNextMCPointNo(pointData.NextPointNo);

				point = AddNewWorldPoint(drawArea, LayerMng, MCDMng, x, y, pointData.GetHeight(), pointData.IsContourable(), pointData.SymbolIndex, pointData.GetCode(), pointData.GetFieldCodeLayer(layid), 0, pointData.UnSelect, true);

				// New point numbers are collected for ShowNewPointMessage. Successive additions
				// give "101", then "101, 102".
				if (!IgnoreNewPoint)
				{
					if (string.IsNullOrEmpty(NewPointText))
						NewPointText = point.ToString();
					else
						NewPointText = NewPointText + ", " + point.ToString();
				}
			}
			else
			{
				pointData.SetPointData(x, y);
				point = UpdatePointAttributes(drawArea, LayerMng, MCDMng, point, pointData, layid);
			}

			if (ptAlreadyExists)
			{
				string mess = PDN_Resources.GetString("mc.Error.PointExistsAlready.Stored.Part1");
				DisplayStatusMessage(drawArea, "mc.Error.PointExistsAlready.Stored.Part2", string.Format(mess, point, MCPointNumberOld), true);
			}

			IgnoreNewPoint = false;
			return point;
		}

		/// <summary>
		/// Adds a point with symbol 0, layer 0 and no preset number, selected state cleared, and
		/// placed on both the drawing and its layer.
		/// </summary>
		public uint AddNewWorldPoint(DrawAreaControl drawArea, LayerManager LayerMng, MCDManager MCDMng, double x, double y, float z, bool cont, string code)
		{
			return AddNewWorldPoint(drawArea, LayerMng, MCDMng, x, y, z, cont, 0, code, 0, 0, true, true);
		}

		public uint FindAddNewWorldPoint(DrawAreaControl drawArea, LayerManager LayerMng, MCDManager MCDMng, double x, double y, string code)
		{
			return FindAddNewWorldPoint(drawArea, LayerMng, MCDMng, x, y, App.PgmSet.NULLHeightWorld, code, 0);
		}

		protected uint FindAddNewWorldPoint(DrawAreaControl drawArea, LayerManager LayerMng, MCDManager MCDMng, double x, double y, string code, long layerid)
		{
			return FindAddNewWorldPoint(drawArea, LayerMng, MCDMng, x, y, App.PgmSet.NULLHeightWorld, code, layerid);
		}

		protected uint FindAddNewWorldPoint(DrawAreaControl drawArea, LayerManager LayerMng, MCDManager MCDMng, double x, double y, float z, string code, long layerid)
		{
			return FindAddNewWorldPoint(drawArea, LayerMng, MCDMng, x, y, z, false, code, layerid);
		}

		/// <summary>
		/// Returns an existing point at x,y unchanged. Only a missing point is created with the
		/// given height, code and layer, and it is not added to NewPointText.
		/// </summary>
		protected uint FindAddNewWorldPoint(DrawAreaControl drawArea, LayerManager LayerMng, MCDManager MCDMng, double x, double y, float z, bool cont, string code, long layerid)
		{
			uint point = MCDMng.FindMCPoint(x, y);
			if (point == 0)
				point = AddNewWorldPoint(drawArea, LayerMng, MCDMng, x, y, z, cont, 0, code, layerid, 0, true, true);

			return point;
		}

		/// <summary>
		/// Copies the contour flag, height and code into pointData as defaults, then adds the point
		/// with pointData's resolved values. The toolbar may change height and symbol, and the
		/// layer comes from GetFieldCodeLayer(0).
		/// </summary>
		protected uint AddNewWorldPoint(DrawAreaControl drawArea, LayerManager LayerMng, MCDManager MCDMng, double x, double y, float z, bool contour, int symbol, string code, NewEntityBase pointData)
		{
			pointData.DefaultContourable = contour;
			pointData.DefaultHeight = z;
			pointData.DefaultCode = code;
			pointData.SymbolIndex = 0;

			if (pointData.UseToolBar)
			{
				pointData.CalculateHeight(drawArea, x, y);
				pointData.AddUpdateSymbol(drawArea, SymbolType.Point);
			}

			if (pointData.NextPointNo != 0)
				MCDMng.SetNextMCPointNo(pointData.NextPointNo);

			return AddNewWorldPoint(drawArea, LayerMng, MCDMng, x, y, pointData.GetHeight(), pointData.IsContourable(), pointData.SymbolIndex, pointData.GetCode(), pointData.GetFieldCodeLayer(0), 0, pointData.UnSelect, true);
		}

		/// <summary>
		/// An empty code becomes the default string point code, and lid is turned into a valid
		/// layer index. When PtAndLayer is set, the point is added to the drawing and to its layer.
		/// Returns the number the point file assigned.
		/// </summary>
		protected uint AddNewWorldPoint(DrawAreaControl drawArea, LayerManager LayerMng, MCDManager MCDMng, double x, double y, float z, bool contour, int symbol, string code, long lid, uint nextpoint, bool unselect, bool PtAndLayer)
		{
			if (string.IsNullOrEmpty(code))
				code = App.PgmSet.DefaultStringPointCode;

			DrawPoint point = new DrawPoint(drawArea, LayerMng, MCDMng, x, y, z, contour, symbol, code);
			int layerIndex = LayerMng.GetValidLayerIndex(lid);

			point.SaveMCPoint(0, nextpoint, x, y, z);

			if (PtAndLayer)
			{
				point.AddNewObject(layerIndex, unselect, !IsDGS);
				point.AddObjectToMCLayer(layerIndex, -1);
			}

			return point.GetPointNo(0);
		}

		/// <summary>
		/// Same steps as AddNewWorldPoint, but the point is built without the layer and point
		/// managers and added through FastAddNewObject.
		/// </summary>
		protected uint FastAddNewWorldPoint(DrawAreaControl drawArea, LayerManager LayerMng, MCDManager MCDMng, double x, double y, float z, bool contour, int symbol, string code, long lid, uint nextpoint, bool unselect, bool PtAndLayer)
		{
			if (string.IsNullOrEmpty(code))
				code = App.PgmSet.DefaultStringPointCode;

			DrawPoint point = new DrawPoint(drawArea, x, y, z, contour, symbol, code);
			int layerIndex = LayerMng.GetValidLayerIndex(lid);

			point.SaveMCPoint(0, nextpoint, x, y, z);

			if (PtAndLayer)
			{
				point.FastAddNewObject(layerIndex);
				point.AddObjectToMCLayer(layerIndex, -1);
			}

			return point.GetPointNo(0);
		}

		/// <summary>
		/// With neither overwrite flag set, the point keeps its number and nothing changes.
		/// OverWritePoint together with a preset number renumbers the point to the number
		/// SetNextMCPointNo returns.
		/// </summary>
		protected uint UpdatePointAttributes(DrawAreaControl drawArea, LayerManager LayerMng, MCDManager MCDMng, uint oldptno, NewEntityBase pointdata, long lid)
		{
			if (!pointdata.OverWritePoint() && !pointdata.OverWritePointAttributes())
				return oldptno;

			uint ptno = oldptno;
			if (pointdata.NextPointNo != 0 && pointdata.OverWritePoint())
				ptno = MCDMng.SetNextMCPointNo(pointdata.NextPointNo);

			MCPointUpdate(drawArea, LayerMng, MCDMng, pointdata, oldptno, ptno, lid);

			return ptno;
		}
		/// <summary>
		/// Replaces the point at oldptno. If attributes are not being overwritten, its stored
		/// position, height, contour flag, code and symbol are copied into pointdata first, so only
		/// the number can change. The point is then deleted, its related entities are moved and
		/// renumbered, and it is re-added under ptno. Returns false when no DrawPoint has that
		/// number.
		/// </summary>
		protected bool MCPointUpdate(DrawAreaControl drawArea, LayerManager LayerMng, MCDManager MCDMng, NewEntityBase pointdata, uint oldptno, uint ptno, long lid)
		{
			bool Done = false;
			Entity pt = LayerMng.FindEntity(oldptno, typeof(DrawPoint));

			if (pt != null)
			{
				pointdata.SymbolIndex = 0;

				if (!pointdata.OverWritePointAttributes())
				{
					MCfilept proc_pt = MCDMng.GetFilePoint(oldptno);
					if (proc_pt != null)
					{
						pointdata.SetPointData(proc_pt.east, proc_pt.north, proc_pt.height);
						pointdata.Store("Contourable", proc_pt.Contourable().ToString(CultureInfo.InvariantCulture));
						pointdata.Store("Code", proc_pt.code);
						pointdata.SymbolIndex = proc_pt.circle;
					}
				}

				pt.DeletePoint();
				LayerMng.MoveRenumberPointAndRelatedEntities(oldptno, ptno, new PointD(pointdata.XY01, pointdata.XY02));

				if (pointdata.UseToolBar) //look up symbol in defined layer
					pointdata.AddUpdateSymbol(drawArea, SymbolType.Point);

				ptno = AddNewWorldPoint(drawArea, LayerMng, MCDMng, pointdata.XY01, pointdata.XY02, pointdata.GetHeight(), pointdata.IsContourable(), pointdata.SymbolIndex, pointdata.GetCode(), lid, ptno, pointdata.UnSelect, true);
				Done = true;
			}

			return Done;
		}

		/// <summary>
		/// Places points along the line from click point 0 to click point 1, either every distance
		/// or split into portions. With updateNow they are stored inside an undo transaction;
		/// otherwise their east,north values are appended to coords as separate doubles. Returns
		/// true whenever the step length is non-zero.
		/// </summary>
		protected bool CalcNewPointsSegmentLine(DrawAreaControl drawArea, ArrayList coords, bool updateNow, NewEntityBase thisPoint, double distance, double portions) // With heights samples
		{
			bool done = false;
			bool gotdata = false;

			MCfilept mcpt1 = drawArea.mcd.GetFilePoint(clickPointNos[0]);
			MCfilept mcpt2 = drawArea.mcd.GetFilePoint(clickPointNos[1]);

			uint lastPoint1 = clickPointNos[0];
			uint lastPoint2 = clickPointNos[1];

			double bearing = 0;
			double dst = 0;
			loops = 1;
			double tempE = 0;
			double tempN = 0;

			if (mcpt1 != null && mcpt2 != null)
			{
				SurveyMaths.polar(mcpt2.east - mcpt1.east, mcpt2.north - mcpt1.north, ref bearing, ref dst);

				tempE = mcpt1.east;
				tempN = mcpt1.north;
				gotdata = true;
			}

			uint lastPoint = clickPointNos[0];
			uint point;

			double distanceTemp = distance;

			//if distance = 0, then divide distance up by portions instead
			if (SurveyMaths.iszero(distanceTemp))
			{
				// With distance 0 the line is split evenly: length 100 with portions 4 gives a
				// step of 25. loops is then reduced below to 3, which places points at 25, 50 and
				// 75 and leaves out the end point.
				loops = (int)portions;
				distanceTemp = dst / loops;
			}

			if (!SurveyMaths.iszero(distanceTemp))
				done = true;

			if (done && gotdata)
			{
				int startAfterLoop = 0;

				if (loops > 1)
					loops--;

				if (updateNow)
				{
					using IDisposable undoRedo = UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "SegmentLine.NewPoint");

					thisPoint.PointHits = 0;
					for (int ix = startAfterLoop; ix < loops; ix++)
					{
						if (SurveyMaths.traverse(bearing, distanceTemp, ref tempE, ref tempN))
						{
							thisPoint.CalculateHeight(drawArea, tempE, tempN);
							thisPoint.CalculateHeight(drawArea, mcpt1, mcpt2, distanceTemp * (ix + 1));
							point = drawArea.MCDMng.FindMCPoint(tempE, tempN);
							// A point that coincides with either end point is not added again, and
							// its number is kept as found.
							if (point != lastPoint1 && point != lastPoint2)
							{
								point = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, tempE, tempN, thisPoint, 0);
								thisPoint.Reset(keepID: false);
							}

							// With a single point, click point 0 moves to the new point unless
							// "20.Fix.Start" is on, so the next call measures from there.
							if (loops == 1)
							{
								if (!GetSwitch("20.Fix.Start"))
								{
									clickPointNos[0] = point;
								}
							}
							else
							{
								if (ix == loops)
								{
									if (!GetSwitch("20.Fix.Start"))
									{
										clickPointNos[0] = lastPoint;
									}
								}
							}

							lastPoint = point;
						}
					}

					// The transaction is cancelled when no point was created, which leaves nothing
					// in the undo history.
					if (thisPoint.PointHits == 0)
						UndoRedoManager.CancelAndUnlock(drawArea.DrawingUnLock());
					else
						UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
				}
				else
				{
					for (int ix = startAfterLoop; ix < loops; ix++)
					{
						SurveyMaths.traverse(bearing, distanceTemp, ref tempE, ref tempN);
						coords.Add(tempE);
						coords.Add(tempN);
					}
				}
			}

			return done;
		}

		/// <summary>
		/// Places points along the arc from click point 0 to click point 1 about centre click point
		/// 2. With updateNow they are stored in an undo transaction; otherwise PointD objects are
		/// added to coords, unlike the line version's separate doubles. Returns true when distance
		/// is non-zero or portions is above 1.
		/// </summary>
		protected bool CalcNewPointsSegmentArc(DrawAreaControl drawArea, ArrayList coords, bool updateNow, NewEntityBase thisPoint, double distance, double portions)
		{
			bool done = false;
			bool gotdata = false;

			MCfilept mcpt1 = drawArea.mcd.GetFilePoint(clickPointNos[0]);
			MCfilept mcpt2 = drawArea.mcd.GetFilePoint(clickPointNos[1]);
			MCfilept mcpt3 = drawArea.mcd.GetFilePoint(clickPointNos[2]);

			double bearing1 = 0;
			double bearing2 = 0;
			double bearing = 0;
			loops = 1;
			double tempE = 0;
			double tempN = 0;

			if (mcpt1 != null && mcpt2 != null && mcpt3 != null)
			{
				// bearing1 and bearing2 are the bearings from the centre, and bearing receives the
				// distance output of polar, which is the radius.
				SurveyMaths.polar(mcpt1.east - mcpt3.east, mcpt1.north - mcpt3.north, ref bearing1, ref bearing);
				SurveyMaths.polar(mcpt2.east - mcpt3.east, mcpt2.north - mcpt3.north, ref bearing2, ref bearing);

				tempE = mcpt3.east;
				tempN = mcpt3.north;
				gotdata = true;
			}

			lastPointNo = clickPointNos[0];

			//if distance = 0, then divide distance up by portions instead
			if (SurveyMaths.iszero(distance))
			{
				loops = (int)portions;
			}

			if (!SurveyMaths.iszero(distance) || loops > 1)
				done = true;

			if (done && gotdata)
			{
				double arcLength = SurveyMaths.arc_length(bearing, bearing1, bearing2);
				// Points start at distance and advance by (arc length - distance) / loops. With
				// distance 0, arc length 90 and portions 3, the step is 30 and points fall at 30
				// and 60.
				double dstStep = (arcLength - distance) / loops;
				double dst = distance;

				if (updateNow)
				{
					thisPoint.Reset(keepID: false);
					using IDisposable undoRedo = UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Segment.Arc");

					if (loops > 1)
					{
						for (int ix = 1; ix < loops; ix++)
						{
							tempE = mcpt3.east;
							tempN = mcpt3.north;
							dst += dstStep;

							if (SurveyMaths.arcSegmentPoint(dst, bearing, bearing1, bearing2, ref tempE, ref tempN, false))
							{
								thisPoint.CalculateHeight(drawArea, tempE, tempN);
								// With Reverse, height interpolation runs from the arc's to end to
								// its from end.
								thisPoint.CalculateHeight(drawArea, Reverse ? mcpt2 : mcpt1, Reverse ? mcpt1 : mcpt2, dst, arcLength);
								lastPointNo = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, tempE, tempN, thisPoint, 0);
								thisPoint.Reset(keepID: false);
							}
						}
					}
					else
					{
						// A single point lies at distance along the arc, measured in the direction
						// Reverse selects.
						tempE = mcpt3.east;
						tempN = mcpt3.north;
						if (SurveyMaths.arcSegmentPoint(dst, bearing, bearing1, bearing2, ref tempE, ref tempN, Reverse))
						{
							thisPoint.CalculateHeight(drawArea, tempE, tempN);
							thisPoint.CalculateHeight(drawArea, Reverse ? mcpt2 : mcpt1, Reverse ? mcpt1 : mcpt2, dst, arcLength);
							lastPointNo = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, tempE, tempN, thisPoint, 0);
						}
					}

					// Unlike the line version, the transaction is always committed.
					UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
				}
				else
				{
					if (loops > 1)
					{
						for (int ix = 1; ix < loops; ix++)
						{
							PointD pnt = mcpt3.GetPointD();
							dst += dstStep;
							SurveyMaths.arcSegmentPoint(dst, bearing, bearing1, bearing2, pnt);
							coords.Add(pnt);
						}
					}
					else
					{
						PointD pnt = mcpt3.GetPointD();
						SurveyMaths.arcSegmentPoint(dst, bearing, bearing1, bearing2, pnt, Reverse);
						coords.Add(pnt);
					}
				}
			}

			return done;
		}

		/// <summary>
		/// Turns the form's point selection into a range selection and transforms it with matrix
		/// under one undo transaction. Related entities are then updated and an optional height
		/// shift is applied. Returns the number of objects changed, or 0 when the selection is
		/// missing or empty. It reads InputForm directly, so a form must exist.
		/// </summary>
		protected int TransformEntities(DrawAreaControl drawArea, MatrixManager matrix, string func, bool unityScale, bool includeText = false, double shiftheight = 0)
		{
			int count = 0;

			ListEntityBase listEnt = (ListEntityBase)InputForm.GetListEntity("PointSelection");

			if (listEnt != null && drawArea.CreateRangeSelection(listEnt, includeText) > 0)
			{
				matrix.SetUnityScale(unityScale);

				using IDisposable undoRedo = UndoRedoManager.StartAndLock(drawArea.DrawingLock(), func);

				ClearPointsUpdated();
				count += drawArea.LayerMng.TransformSelectedObjects(matrix, PointsUpdated, drawArea.DocMng.GetValidFullFileName());
				drawArea.UpdateRelatedEntities(PointsUpdated);

				if (!SurveyMaths.iszero(shiftheight)) //required for a opposite shift when scale and rotating points at different heights
				{
					ClearPointsUpdated();
					drawArea.UpdateRelatedEntities(PointsUpdated);
					count += drawArea.LayerMng.MoveAllEntities(PointsUpdated, true, 0, 0, shiftheight, true, false);
				}

				UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
			}

			return count;
		}

		/// <summary>
		/// Mirrors the selection about the base line. In the add path, each selected line or arc on
		/// a valid user layer is rebuilt from mirrored, found-or-added points, counting 2 per line
		/// and 3 per arc. Otherwise the layer manager mirrors the selection in place. In a DGS
		/// drawing, deleteSelectionFlag first removes the line at the click points.
		/// </summary>
		public override int CreateMirrorEntities(DrawAreaControl drawArea, bool addEntitiesFlag, bool deleteSelectionFlag, bool deleteBaseLines, PointD BaseLineFr, PointD BaseLineTo, NewEntityBase thisPoint)
		{
			uint[] pnts = new uint[3];
			int count = 0;

			if (IsDGS && deleteSelectionFlag)
			{
				Entity mirror_delete_obj = drawArea.LayerMng.FindEitherEntity(clickPointNos, typeof(DrawLine));

				if (mirror_delete_obj != null)
					drawArea.MCDMng.DeleteEntity(drawArea.LayerMng, mirror_delete_obj);
			}

			ClearPointsUpdated();

			if (addEntitiesFlag)
			{
				ArrayList Selobjs = drawArea.LayerMng.GetAllSelectedEntities();

				if (Selobjs != null)
				{
					foreach (Entity sE in Selobjs)
					{
						long layid = drawArea.LayerMng.GetParentLayerID(sE.LayerID);
						Layer layer = drawArea.LayerMng.GetLayerByID(sE.LayerID);

						// Entities on other layers are skipped and add nothing to the count.
						if (layer != null && layer.IsValidUserLayer)
						{
							if (sE is DrawLine)
							{
								pnts = sE.GetAllPointNos();
								MCfilept from = drawArea.mcd.GetFilePoint(pnts[0]);
								MCfilept to = drawArea.mcd.GetFilePoint(pnts[1]);
								if (from != null && to != null)
								{
									count += 2;
									PointD linefr = from.GetPointD();
									PointD lineto = to.GetPointD();
									// A line whose from and to y values match those of the base
									// line is taken to be the base line and is deleted instead of
									// mirrored.
									if (deleteBaseLines && SurveyMaths.issamepoint(BaseLineFr.Y, linefr.Y) && SurveyMaths.issamepoint(BaseLineTo.Y, lineto.Y))
									{
										sE.Deleted = true;
										drawArea.MCDMng.DeleteEntity(drawArea.LayerMng, sE);
									}
									else
									{
										//draw mirroing entites
										linefr.Mirror(BaseLineFr, BaseLineTo);
										lineto.Mirror(BaseLineFr, BaseLineTo);

										DrawLine newline = new(drawArea, linefr.X, linefr.Y, lineto.X, lineto.Y);

										uint fr = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, linefr.X, linefr.Y, thisPoint, layid);
										// pointData is reset between the two end points, so the
										// settings used for the first point do not carry over to
										// the second.
										thisPoint.Reset(keepID: false);
										uint to2 = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, lineto.X, lineto.Y, thisPoint, layid);

										CreateNewUniqueLine(newline, fr, to2);
									}
								}
							}
							else if (sE is Draw2PointArc)
							{
								pnts = sE.GetAllPointNos();
								MCfilept from = drawArea.mcd.GetFilePoint(pnts[0]);
								MCfilept to = drawArea.mcd.GetFilePoint(pnts[2]);
								MCfilept centre = drawArea.mcd.GetFilePoint(pnts[1]);

								if (from != null && to != null && centre != null)
								{
									count += 3;
									PointD arcfr = from.GetPointD();
									PointD arcto = to.GetPointD();
									PointD cen = centre.GetPointD();
									arcfr.Mirror(BaseLineFr, BaseLineTo);
									arcto.Mirror(BaseLineFr, BaseLineTo);
									cen.Mirror(BaseLineFr, BaseLineTo);
									// The new arc receives its ends swapped (to, then from),
									// because reflection reverses the arc's turning sense.
									Draw2PointArc newlinearc = new(drawArea, arcto.X, arcto.Y, arcfr.X, arcfr.Y, cen.X, cen.Y);

									uint fr = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, arcfr.X, arcfr.Y, thisPoint, layid);
									thisPoint.Reset(keepID: false);
									uint to2 = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, arcto.X, arcto.Y, thisPoint, layid);
									thisPoint.Reset(keepID: false);
									uint centreptno = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, cen.X, cen.Y, thisPoint, layid);

									CreateNewUniqueLine(newlinearc, to2, fr, centreptno);
								}
							}
						}
					}
				}
			}
			else
			{
				count += drawArea.LayerMng.MirrorSelectedObjects(PointsUpdated, true, BaseLineFr, BaseLineTo);
			}

			drawArea.UpdateRelatedEntities(PointsUpdated);

			// In the MeltaDex-only mode a string is built from the last arc or line point numbers
			// and the click points.
			if (drawArea.IsDGSMeltaDexOnly)
			{
				drawArea.LayerMng.CreateStringAutomatically(drawArea, pnts, CopyClickPointNumbers());
				drawArea.SetSquareCodes();
			}

			return count;
		}
		public bool CreateNewLine(DrawAreaControl drawArea, LayerManager LayerMng, MCDManager MCDMng, uint[] pts, PointW[] coords, NewEntityBase thisPoint)
		{
			return CreateNewLine(drawArea, LayerMng, MCDMng, pts, coords, thisPoint, CurrentEntity);
		}

		/// <summary>
		/// Builds a line from pts, or from coordinates where a number is 0 or NEWPOINT. Ends that
		/// need fixing take the tracker entity's handles and become found-or-added points. In the
		/// MeltaDex-only mode both ends may be moved onto a common tangent of two arcs. A non-zero
		/// offset shifts both ends sideways. Returns whether the created line is valid.
		/// </summary>
		public bool CreateNewLine(DrawAreaControl drawArea, LayerManager LayerMng, MCDManager MCDMng, uint[] pts, PointW[] coords, NewEntityBase thisPoint, Entity trackerEntity)
		{
			bool[] fixupdata = new bool[2]; // whether to fix up 1 = from - 2 = to
			MCfilept mcpt = null;
			MCfilept mcpt2 = MCDMng.GetFilePoint(pts[1]);

			// Real point numbers override the passed coordinates with the stored point positions.
			if (pts[0] != 0 && pts[0] != App.PgmSet.NEWPOINT)
			{
				mcpt = MCDMng.GetFilePoint(pts[0]);
				if (mcpt != null)
					coords[0].Copy(mcpt.east, mcpt.north);
			}
			if (pts[1] != 0 && pts[1] != App.PgmSet.NEWPOINT)
			{
				mcpt2 = MCDMng.GetFilePoint(pts[1]);
				if (mcpt2 != null)
					coords[1].Copy(mcpt2.east, mcpt2.north);
			}

			// Ends are fixed up only when there is a tracker entity, when both numbers are 0, or
			// when an offset is set.
			if (trackerEntity != null || ((pts[0] == 0 && pts[1] == 0 )|| !SurveyMaths.iszero(thisPoint.Offset)))
			{
				for (int ix = 0; ix < 2; ix++)
				{
					if (pts[ix] == 0 || pts[ix] == App.PgmSet.NEWPOINT)
					{
						if (trackerEntity != null)
							coords[ix].Copy(trackerEntity.GetHandleD(ix + 1));

						fixupdata[ix] = true;
					}
				}
				double oldlineBearingTo = 0;
				double oldlineBearingFrom = 0;
				double oldlineDistance = 0;
				PointD lineStartPoint = new(coords[0]);
				PointD lineEndPoint = new(coords[1]);

				SurveyMaths.polar(lineStartPoint, lineEndPoint, ref oldlineBearingTo, ref oldlineDistance);
				SurveyMaths.polar(lineEndPoint, lineStartPoint, ref oldlineBearingFrom, ref oldlineDistance);

				if (drawArea.IsDGSMeltaDexOnly)
				{
					if (fixupdata[0] || fixupdata[1])
					{
						ToolSnap = DrawAreaControl.DrawToolSnapType.NoSnap;
						// Both ends are tested for a tangent with ten times the usual tolerance.
						// The two-arc fit is tried only when both tests snap and the ends lie on
						// arcs with different centre points.
						FindSnapTangentFromArcOrLine(drawArea, coords[0].ToPointD(), coords[1].ToPointD(), oldlineBearingTo, oldlineDistance, 10.0);
						if (ToolSnap != DrawAreaControl.DrawToolSnapType.NoSnap)
						{
							ToolSnap = DrawAreaControl.DrawToolSnapType.NoSnap;
							FindSnapTangentFromArcOrLine(drawArea, coords[1].ToPointD(), coords[0].ToPointD(), oldlineBearingFrom, oldlineDistance, 10.0);

							if (ToolSnap != DrawAreaControl.DrawToolSnapType.NoSnap)
							{
								MCfilept[] From = MCDMng.GetArcFromPointOnEdge(coords[0].e, coords[0].n);
								MCfilept[] To = MCDMng.GetArcFromPointOnEdge(coords[1].e, coords[1].n);

								if (From is not null && To is not null && !ReferenceEquals(From[2], To[2]))
								{
									PointW[] save_coords = PointW.ToArray(coords);

									GeometryTools.TangentBetweenTwoArcs(From[0].Distance(From[2]), To[0].Distance(To[2]), coords, save_coords, From, To);

									// The fitted tangent is accepted only when one end moved by
									// less than four snap handle widths. Both ends are then
									// fine-adjusted and marked as new points.
									double handletolerance = drawArea.DcmMng.GetAdjustedSnapHandleWorldWidth() * 4;
									if ((coords[0].Length(save_coords[0]) < handletolerance) || (coords[1].Length(save_coords[1]) < handletolerance))
									{
										coords = PointW.ToArray(save_coords);
										GeometryTools.TangentBetweenTwoArcsFineAdjust(save_coords, new ArcD(From[0].GetPointD(), From[1].GetPointD(), From[2].GetPointD()), new ArcD(To[0].GetPointD(), To[1].GetPointD(), To[2].GetPointD()));
										coords = PointW.ToArray(save_coords);
										drawArea.ShowBalloon("DGS.Line.Double.Tangent");
										fixupdata[0] = true;
										fixupdata[1] = true;
									}
								}
							}
						}
					}
				}

				// Both ends are moved by the offset at the from-to bearing plus 90 degrees, so the
				// line shifts parallel to itself.
				if (!SurveyMaths.iszero(thisPoint.Offset))
				{
					SurveyMaths.traverse(oldlineBearingTo + 90, thisPoint.Offset, lineStartPoint);
					SurveyMaths.traverse(oldlineBearingTo + 90, thisPoint.Offset, lineEndPoint);
					coords[0].Copy(lineStartPoint);
					coords[1].Copy(lineEndPoint);
				}
			}

			for (int ix = 0; ix < 2; ix++)
			{
				// The chained assignment stores the new number in pts and in clickPointNos
				// together.
				if (fixupdata[ix])
					pts[ix] = clickPointNos[ix] = FindAddNewWorldPoint(drawArea, LayerMng, MCDMng, coords[ix].e, coords[ix].n, thisPoint, 0);
			}

			mcpt = MCDMng.GetFilePoint(pts[0]);
			mcpt2 = MCDMng.GetFilePoint(pts[1]);

			// No line is made unless both end points exist in the point file.
			if (mcpt != null && mcpt2 != null)
			{
				AddSnapCanditate(pts);

				DrawLine newline = new(drawArea, LayerMng, MCDMng);
				newline.SetPoint(LINE_FROM, pts[0], mcpt);
				newline.SetPoint(LINE_TO, pts[1], mcpt2);
				CreateNewUniqueLine(newline, pts[0], pts[1]);
				ShowNewPointMessage(drawArea, thisPoint);

				// A DGS tool shows the finished line's bearing and distance in its readouts; other
				// tools select the new line instead.
				if (IsDGS)
				{
					double oldlineBearingTo = 0;
					double oldlineDistance = 0;
					SurveyMaths.polar(coords[1], coords[0], ref oldlineBearingTo, ref oldlineDistance);
					drawArea.DgsMng.DGSReadoutQB = oldlineBearingTo;
					drawArea.DgsMng.DGSReadoutQD = oldlineDistance;
				}
				else
				{
					newline.Selected = true;
				}

				return newline.IsValid();
			}

			return false;
		}

		/// <summary>
		/// Reports the numbers collected in NewPointText and then empties it. Nothing is shown for
		/// DGS, in preview, or when new points in entities are allowed by default. A comma in the
		/// text picks the plural message.
		/// </summary>
		public void ShowNewPointMessage(DrawAreaControl drawArea, NewEntityBase thisPoint)
		{
			if (!App.PgmSet.GetToolSettings.AllowNewPointsInEntitiesDefault && !IsDGS && !thisPoint.PreviewMode)
			{
				if (!string.IsNullOrEmpty(NewPointText))
				{
					bool sound = false;

					if (NewPointText.Contains(","))
						DisplayMessage(drawArea, string.Format(PDN_Resources.GetString("mc.Info.NewPoints.Text"), NewPointText), -1, ref sound, false);
					else
						DisplayMessage(drawArea, string.Format(PDN_Resources.GetString("mc.Info.NewPoint.Text"), NewPointText), -1, ref sound, false);

					NewPointText = "";
				}
			}
		}

		/// <summary>
		/// Turns three points on an arc into from, to and centre. The centre comes from the circle
		/// through all three, and included_angle decides which end comes first. pts {10, 11, 12}
		/// becomes {10, 12, 0} or {12, 10, 0}. The middle point is dropped, and the centre has no
		/// number yet.
		/// </summary>
		public void ConvertArc3PointToArc2Point(DrawAreaControl drawArea, uint[] pts, PointW[] coords)
		{
			double fromLineE = 0, fromLineN = 0, toArcE = 0, toArcN = 0, toLineE = 0, toLineN = 0, cenE = 0, cenN = 0;

			// Each position comes from its point number when it exists, otherwise from the clicked
			// coordinate.
			GetSnapWorldCoordinates(drawArea, pts[0], coords[0].ToPointD(), ref fromLineE, ref fromLineN);
			GetSnapWorldCoordinates(drawArea, pts[1], coords[1].ToPointD(), ref toLineE, ref toLineN);
			GetSnapWorldCoordinates(drawArea, pts[2], coords[2].ToPointD(), ref toArcE, ref toArcN);

			double radius = 0;

			SurveyMaths.centre(fromLineE, fromLineN, toLineE, toLineN, toArcE, toArcN, ref cenE, ref cenN, ref radius);

			double brgFromArc = 0;
			double brgToArc = 0;
			double brgOnArc = 0;
			double dummy = 0;

			SurveyMaths.polar(fromLineE - cenE, fromLineN - cenN, ref brgFromArc, ref dummy);
			SurveyMaths.polar(toArcE - cenE, toArcN - cenN, ref brgToArc, ref dummy);
			SurveyMaths.polar(toLineE - cenE, toLineN - cenN, ref brgOnArc, ref dummy);

			uint tempFromPt = pts[0];
			uint tempToPt = pts[2];
			if (SurveyMaths.included_angle(brgFromArc, brgToArc, brgOnArc) == 0)
			{
				coords[0].Copy(toArcE, toArcN);
				coords[1].Copy(fromLineE, fromLineN);
				coords[2].Copy(cenE, cenN);
				pts[0] = tempToPt;
				pts[1] = tempFromPt;
			}
			else
			{
				coords[0].Copy(fromLineE, fromLineN);
				coords[1].Copy(toArcE, toArcN);
				coords[2].Copy(cenE, cenN);
				pts[0] = tempFromPt;
				pts[1] = tempToPt;
			}

			pts[2] = 0;
		}

		public bool CreateNewArc(DrawAreaControl drawArea, LayerManager LayerMng, MCDManager MCDMng, uint[] pts, PointW[] coords, NewEntityBase thisPoint)
		{
			// The tracker's current entity is preferred over the tool's own when a tracker exists.
			Entity tmpEnt = CurrentEntity;
			if (Tracker != null)
				tmpEnt = Tracker.CurrentEntity;

			return CreateNewArc(drawArea, LayerMng, MCDMng, pts, coords, thisPoint, tmpEnt);
		}
		/// <summary>
		/// Makes a two-point arc from, in order, ends 0 and 1 and centre 2. Each of the three is
		/// found or added again when an overwrite is asked for, when all three numbers are 0, when
		/// the entity has no valid point there, or when its number is 0 or NEWPOINT. An existing
		/// point at a location supplies the layer. Returns whether the arc was valid and added.
		/// </summary>
		public bool CreateNewArc(DrawAreaControl drawArea, LayerManager LayerMng, MCDManager MCDMng, uint[] pts, PointW[] coords, NewEntityBase thisPoint, Entity ent)
		{
			if (ent != null) //get distinct pnts
			{
				if (ValidPointSelected(pts[0]))
					ent.SetPointNo(ARC_FROM, pts[0]);

				if (ValidPointSelected(pts[1]))
					ent.SetPointNo(ARC_TO, pts[1]);

				if (ValidPointSelected(pts[2]))
					ent.SetPointNo(ARC_CENTRE, pts[2]);
			}
			// A start equal to the end marks a full circle, which changes the sign used for the
			// offset below.
			bool matchStartEnd = coords[0].IsEqual(coords[1]);

			if (!SurveyMaths.iszero(thisPoint.Offset)) //apply offset
			{
				// An offset always creates new end points, because the ends move away from their
				// stored points.
				pts[0] = App.PgmSet.NEWPOINT;
				if (ent != null)
					ent.SetPointNo(ARC_FROM, pts[0]);

				pts[1] = App.PgmSet.NEWPOINT;
				if (ent != null)
					ent.SetPointNo(ARC_TO, pts[1]);

				PointW arcCentreComputed = new(coords[2]);
				PointW arcToOffset = new(coords[2]);
				double brgFrom = 0;
				double brgTo = 0;
				double brgOnArc = 0;

				// polar's distance output, the radius, goes into brgOnArc, which is then adjusted
				// by the offset. With radius 10 and offset 2, a reversed arc or circle gets radius
				// 12 and any other arc gets 8.
				SurveyMaths.polar(coords[0], arcCentreComputed, ref brgFrom, ref brgOnArc);
				SurveyMaths.polar(coords[1], arcCentreComputed, ref brgTo, ref brgOnArc);

				if (thisPoint.ArcReversed | matchStartEnd)
					brgOnArc += thisPoint.Offset;
				else
					brgOnArc -= thisPoint.Offset;

				// The new ends lie from the centre at the adjusted radius, each along its own
				// end's bearing.
				SurveyMaths.traverse(brgFrom, brgOnArc, arcCentreComputed);
				SurveyMaths.traverse(brgTo, brgOnArc, arcToOffset);

				coords[0].Copy(arcCentreComputed);
				coords[1].Copy(arcToOffset);
			}
			long layid = 0;
			Draw2PointArc newArc = new(drawArea, LayerMng, MCDMng, coords[0].e, coords[0].n, coords[1].e, coords[1].n, coords[2].e, coords[2].n);

			bool refreshRequired = false;
			if (thisPoint.OverWrite())
			{
				refreshRequired = true;
			}
			else if (pts[0] == 0 && pts[1] == 0 && pts[2] == 0)
			{
				refreshRequired = true;
			}
			bool getarc1 = false;
			// This reads the entity's from point into clickPointNos[0] as a side effect. A zero
			// point forces the end to be rebuilt.
			if (ent != null)
				getarc1 = (clickPointNos[0] = ent.GetValidPointNo(0)) == 0;

			if (refreshRequired | getarc1 || pts[0] == 0 || pts[0] == App.PgmSet.NEWPOINT)
			{
				layid = 0;
				// The entity's handles are 1 for from, 3 for to and 2 for centre, and they supply
				// the coordinates whenever an end is rebuilt.
				if (ent != null)
					coords[0].Copy(ent.GetHandleD(1));

				uint HandlePoint = MCDMng.FindMCPoint(coords[0].e, coords[0].n);
				if (HandlePoint != 0)
					layid = LayerMng.FindLayer(HandlePoint);

				pts[0] = clickPointNos[0] = FindAddNewWorldPoint(drawArea, LayerMng, MCDMng, coords[0].e, coords[0].n, thisPoint, layid);
			}

			//  TO
			bool getarc2 = false;
			if (ent != null)
				getarc2 = (clickPointNos[1] = ent.GetValidPointNo(2)) == 0;

			if (refreshRequired | getarc2 || pts[1] == 0 || pts[1] == App.PgmSet.NEWPOINT)
			{
				layid = 0;
				if (ent != null)
					coords[1].Copy(ent.GetHandleD(3));

				uint HandlePoint = MCDMng.FindMCPoint(coords[1].e, coords[1].n);
				if (HandlePoint != 0)
					layid = LayerMng.FindLayer(HandlePoint);

				pts[1] = clickPointNos[1] = FindAddNewWorldPoint(drawArea, LayerMng, MCDMng, coords[1].e, coords[1].n, thisPoint, layid);
			}

			//  CENTRE
			bool gotarccentre = false;
			if (ent != null)
				gotarccentre = (clickPointNos[2] = ent.GetValidPointNo(1)) == 0;

			if (refreshRequired | gotarccentre || pts[2] == 0 || pts[2] == App.PgmSet.NEWPOINT)
			{
				layid = 0;
				thisPoint.ArcCentrePointOrSkipHeight = true; //Calc height is still done but not used
				// Setting IgnoreNewPoint keeps the centre number out of the new points message.
				IgnoreNewPoint = true;

				if (ent != null)
					coords[2].Copy(ent.GetHandleD(2));

				uint HandlePoint = MCDMng.FindMCPoint(coords[2].e, coords[2].n);
				if (HandlePoint != 0)
					layid = LayerMng.FindLayer(HandlePoint);

				pts[2] = clickPointNos[2] = FindAddNewWorldPoint(drawArea, LayerMng, MCDMng, coords[2].e, coords[2].n, thisPoint, layid);
				thisPoint.ArcCentrePointOrSkipHeight = false;
			}

			// The arc's point slots hold from, centre and to, in that order.
			newArc.SetPointNo(0, pts[0]);
			newArc.SetPointNo(1, pts[2]);
			newArc.SetPointNo(2, pts[1]);

			if (newArc.IsValid())
			{
				newArc.AddObjectToDrawingAndMC();
				LastEntity = newArc;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Replaces the line or arc at the click points with one running between the coordinate
		/// pairs coords[0..1] and coords[2..3]. On an internal layer, outside DGS, a vertex is
		/// added to the existing string instead. Returns true when a change was attempted, which
		/// needs thisPoint and either an arc or ends that differ from the click points.
		/// </summary>
		public override bool TrimExtendLineArc(DrawAreaControl drawArea, string[] dataout, double[] coords, string code, bool isArc, bool arcSelectedClockwise, NewEntityBase thisPoint)
		{
			bool replaced = false;
			SortedList<long, Entity> killObject = new();

			long layerid = drawArea.ActiveLayerID();
			long store_layerid = layerid;

			Entity ptEnt = null;
			uint itemprocessedTo = 0;

			// The new points take the layer of the point entity at click point 1, or failing that
			// click point 0, and otherwise the active layer.
			if (clickPointNos[1] != 0)
				ptEnt = drawArea.LayerMng.FindEntity(clickPointNos[1], typeof(DrawPoint));
			else if (clickPointNos[0] != 0)
				ptEnt = drawArea.LayerMng.FindEntity(clickPointNos[0], typeof(DrawPoint));

			if (ptEnt != null)
				layerid = ptEnt.LayerID;

			uint itemprocessedFrom = drawArea.MCDMng.FindMCPoint(coords[0], coords[1]);
			itemprocessedTo = drawArea.MCDMng.FindMCPoint(coords[2], coords[3]);
			if ((itemprocessedFrom != clickPointNos[0] || itemprocessedTo != clickPointNos[1] || isArc) && thisPoint != null)
			{
				thisPoint.DefaultCode = code;
				bool doAdd = true;
				uint fromPoint = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, coords[0], coords[1], thisPoint, layerid);
				uint toPoint = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, coords[2], coords[3], thisPoint, layerid);

				Entity replaceEnt = drawArea.LayerMng.FindEitherEntity(clickPointNos, isArc ? typeof(Draw2PointArc) : typeof(DrawLine));

				if (replaceEnt != null)
				{
					Layer layer = drawArea.LayerMng.GetLayerByID(replaceEnt.LayerID);

					if (layer != null && layer.LayerInternal && !IsDGS) // add point it to serveyed or drawing string
					{
						doAdd = false;
						if (!isArc)
							layer.AddVertex(replaceEnt.GetAllPointNos(), toPoint);
						else
						{
							// For an arc, the added vertex is the to point when its end had no
							// existing point, otherwise the from point.
							layer.AddVertex(replaceEnt.GetAllPointNos(), itemprocessedTo == 0 ? toPoint : fromPoint);
						}
					}
					else
					{
						// Replacing keeps the old entity's layer. The old entity is deleted only
						// after the new one has been created.
						thisPoint.LastLayer = store_layerid = replaceEnt.LayerID;

						killObject.Add(replaceEnt.ID, replaceEnt);

						if (replaceEnt.Final())
							replaceEnt.Dispose();
					}
				}

				if (doAdd)
				{
					Entity newObj = null;

					if (!isArc)
					{
						newObj = new DrawLine(drawArea, coords[0], coords[1], coords[2], coords[3]);
					}
					else
					{
						MCfilept filePoint = drawArea.mcd.GetFilePoint(clickPointNos[2]);

						if (filePoint != null)
						{
							// A clockwise selection swaps the end pairs so the arc is built from
							// coords[2..3] to coords[0..1].
							if (arcSelectedClockwise)
								newObj = new Draw2PointArc(drawArea, coords[2], coords[3], coords[0], coords[1], filePoint.east, filePoint.north);
							else
								newObj = new Draw2PointArc(drawArea, coords[0], coords[1], coords[2], coords[3], filePoint.east, filePoint.north);
						}
					}

					if (newObj != null)
					{
						if (isArc)
						{
							char dir = arcSelectedClockwise ? CW : CCW;
							CreateNewUniqueLine(newObj, fromPoint, toPoint, clickPointNos[2], store_layerid, dir); // order is important for last deleted
						}
						else
						{
							CreateNewUniqueLine(newObj, fromPoint, toPoint, store_layerid); // order is important for last deleted
							clickPointNos[0] = fromPoint;
							clickPointNos[1] = toPoint;
						}

						if (dataout != null)
						{
							dataout[0] = App.PgmSet.IntegerText(fromPoint);
							dataout[1] = App.PgmSet.IntegerText(toPoint);
						}

						if (replaceEnt != null)
							drawArea.MCDMng.DeleteEntities(drawArea.LayerMng, killObject, false, replaceEnt.GetType());
					}
				}

				replaced = true;
			}

			return replaced;
		}
		/// <summary>
		/// Rebuilds the circle at the click points with coords[0..1] as the centre and coords[2..3]
		/// as the point on its edge. The edge point is used as both ends, giving a full
		/// counter-clockwise circle about click point 2. On an internal layer, outside DGS, the
		/// edge point is added as a vertex instead. Returns true whenever thisPoint is non-null.
		/// </summary>
		public override bool TrimExtendCircle(DrawAreaControl drawArea, double[] coords, string code, NewEntityBase thisPoint)
		{
			bool replaced = false;
			SortedList<long, Entity> killObject = new();

			long layerid = drawArea.ActiveLayerID();
			long store_layerid = layerid;

			Entity ptEnt = drawArea.LayerMng.FindEntity(clickPointNos[0], typeof(DrawPoint));

			if (ptEnt != null)
				layerid = ptEnt.LayerID;

			drawArea.MCDMng.FindMCPoint(coords[2], coords[3]);
			if (thisPoint != null)
			{
				thisPoint.DefaultCode = code;
				bool doAdd = true;
				uint fromPoint = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, coords[2], coords[3], thisPoint, layerid);

				Entity replaceEnt = drawArea.LayerMng.FindEitherEntity(clickPointNos, typeof(Draw2PointArc));

				if (replaceEnt != null)
				{
					Layer layer = drawArea.LayerMng.GetLayerByID(replaceEnt.LayerID);

					if (layer != null && layer.LayerInternal && !IsDGS) // add point it to serveyed or drawing string
					{
						doAdd = false;
						layer.AddVertex(replaceEnt.GetAllPointNos(), fromPoint);
					}
					else
					{
						store_layerid = replaceEnt.LayerID;
						killObject.Add(replaceEnt.ID, replaceEnt);

						if (replaceEnt.Final())
							replaceEnt.Dispose();
					}
				}

				if (doAdd)
				{
					Entity newLine = new Draw2PointArc(drawArea, coords[2], coords[3], coords[2], coords[3], coords[0], coords[1]);
					// Both end click points become the single edge point.
					clickPointNos[0] = clickPointNos[1] = fromPoint;
					CreateNewUniqueLine(newLine, fromPoint, fromPoint, clickPointNos[2], store_layerid, DrawTools.Tool.CCW);

					drawArea.MCDMng.DeleteEntities(drawArea.LayerMng, killObject, false);
				}

				replaced = true;
			}

			return replaced;
		}

		/// <summary>
		/// Applies a DGS readout value to the last entity, named by the link points in pointString.
		/// Point and rectangle edits move stored points directly, line and circle edits rebuild
		/// entities by trimming or extending, and the PCD edit recreates the pattern. Each command
		/// runs in its own undo transaction. Nothing happens when the points cannot be resolved.
		/// </summary>
		protected void ChangeEntityNow(DrawAreaControl drawArea, string command, string pointString)
		{
			bool refreshPanel = false;
			uint[] linkpoints = MCDtools.GetLinkPoints(pointString);

			if (linkpoints != null)
			{
				double bearingLineTo = 0, bearingLineFrom = 0;
				double distanceLine1 = 0;
				double offset = 0, offsetAngle = 0, Polleast = 0, Pollnorth = 0;

				MCfilept[] linkfilept = new MCfilept[linkpoints.Length];
				PointD[] converted_pnts = new PointD[linkpoints.Length];

				if (GeometryTools.GetFilePoints(drawArea.MCDMng, linkfilept, linkpoints))
				{
					GeometryTools.GetPointVectors(linkfilept, converted_pnts);
					CopyToClickPointNumbers(linkpoints);

					if (command == "Last.Point.X" || command == "Last.Point.Y" || command == "Last.Point.Z" || command == "Last.Point.Code")
					{
						using IDisposable undoRedo = UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Move-Update");

						if (command == "Last.Point.Code")
						{
							// PointData is created on first use so that the code and symbol can be
							// stored.
							if (PointData == null)
								PointData = new(drawArea.GetApp().PgmSet);

							Entity point = drawArea.LayerMng.FindEntity(linkfilept[0].ptno); // need to update point code
							if (point != null)
							{
								point.SetCode(drawArea.DgsMng.EditMng.CurrentTextEntry);
								point.SaveMCPoint(0, linkfilept[0].ptno, linkfilept[0].east, linkfilept[0].north, point.GetHeight(0, drawArea.DcmMng.PgmSet.NULLHeightWorld));
							}

							drawArea.DgsMng.EditMng.StoreEditData(drawArea.DgsMng.EditMng.CurrentTextEntry, 0);
							PointData.Store("Code", drawArea.DgsMng.EditMng.CurrentTextEntry);
							PointData.AddUpdateSymbol(drawArea, SymbolType.Point, drawArea.DgsMng.EditMng.CurrentTextEntry);
						}
						else if (command == "Last.Point.X")
						{
							// With a qdx offset, the point is placed at the foot of its
							// perpendicular on the line that follows the "Last.Line" post-back
							// token, then moved sideways by the QDX readout. It stays on the same
							// side it was on; a signed offset below -0.0005 counts as left.
							if (drawArea.DgsMng.IsData("qdx.offset"))
							{
								string[] AllTokens = drawArea.PostBackMng.GetAll();
								bool getModiferNext = false;
								uint[] lastPts = null;

								foreach (string tokenString in AllTokens)
								{
									if (tokenString == "Last.Line") //currently DGS only
									{
										getModiferNext = true;
									}
									else if (getModiferNext)
									{
										lastPts = MCDtools.GetLinkPoints(tokenString);
										break;
									}
								}

								if (lastPts != null && lastPts.Length == 2)
								{
									MCfilept[] ptfiles = new MCfilept[lastPts.Length];
									PointD[] pntd = new PointD[lastPts.Length];

									if (GeometryTools.GetFilePoints(drawArea.MCDMng, ptfiles, lastPts))
									{
										GeometryTools.GetPointVectors(ptfiles, pntd);

										double dist = 0;
										double offset2 = 0;
										bool leftOffset = false;

										if (GeometryTools.PerpendicularOffset(converted_pnts[0].ToPointW(), pntd[0].ToPointW(), pntd[1].ToPointW(), ref dist, ref offset2, ref bearingLineFrom) < -0.0005)
											leftOffset = true;

										PointD newPnt = new(pntd[0]);

										SurveyMaths.traverse(bearingLineFrom, dist, newPnt);

										SurveyMaths.traverse(bearingLineFrom + (leftOffset ? -90 : 90), drawArea.DgsMng.DGSReadoutQDX, newPnt);

										PointD adjustBy = new(newPnt.X - linkfilept[0].east, newPnt.Y - linkfilept[0].north);

										//set the current point
										linkfilept[0].SetPosition(newPnt);

										// Each circle entity found for the moved point has its
										// point 0 shifted by the same amount.
										foreach (Entity eachItem in drawArea.LayerMng.GetAllCircles(linkfilept[0].ptno))
										{
											//fix up offset to circle centre
											var file = drawArea.MCDMng.GetFilePoint(eachItem.GetPointNo(0));
											if (file is not null && file.IsValid())
												file.Offset(adjustBy);
										}
									}
								}
							}
							else
							{
								linkfilept[0].east = drawArea.DgsMng.DGSReadoutQDX;
							}
						}
						else if (command == "Last.Point.Y")
						{
							// In lathe mode the stored north value is the negated Y readout.
							if (drawArea.DgsMng.DGS.IsDGSLathe)
								linkfilept[0].north = (drawArea.DgsMng.DGSReadoutQDY * -1);
							else
								linkfilept[0].north = drawArea.DgsMng.DGSReadoutQDY;
						}
						else if (command == "Last.Point.Z")
						{
							linkfilept[0].height = (float)drawArea.DgsMng.DGSReadoutQDZ;
						}

						if (drawArea.IsDGSMeltaDexOnly)
							drawArea.SetSquareCodes();

						drawArea.UpdateRelatedEntities(linkpoints);
						UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
					}
					else if (command == "Last.Rectangle.X" || command == "Last.Rectangle.Y" || command == "Last.Rectangle.BearingFrom")
					{
						using IDisposable undoRedo = UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Move");

						// Each rectangle command changes one dimension or the rotation. Only the
						// first four corners are written back to the stored points.
						if (command == "Last.Rectangle.X")
							GeometryTools.ExpandRectangle(converted_pnts, drawArea.DgsMng.DGSReadoutQDX, 0);

						if (command == "Last.Rectangle.Y")
							GeometryTools.ExpandRectangle(converted_pnts, 0, drawArea.DgsMng.DGSReadoutQDY);

						if (command == "Last.Rectangle.BearingFrom")
							GeometryTools.RotateRectangle(converted_pnts, drawArea.DgsMng.DGSReadoutQB);

						int jx = 0;
						foreach (PointD pnt in converted_pnts)
						{
							if (jx < 4)
								linkfilept[jx].SetPosition(pnt);

							jx++;
						}

						if (drawArea.IsDGSMeltaDexOnly)
							drawArea.SetSquareCodes();

						drawArea.UpdateRelatedEntities(linkpoints);
						UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
					}
					else if (command == "Last.Line.Diameter")
					{
						// The edit modifier picks which end's north sets the reference. Both ends
						// then shift by the same amount. With QDY 20 and a reference north of -8,
						// the offset is 12 and both north values drop by 12, so -8 becomes -20.
						bool editModified = drawArea.PostBackMng.GetModifier("Last.Line") == "Edit";
						int getHI = editModified ? 1 : 0;
						int getLO = editModified ? 0 : 1; // adjust this one

						drawArea.PostBackMng.GetLinkPoints("Points");

						if (editModified)
							offset = drawArea.DgsMng.DGSReadoutQDY - Math.Abs(linkfilept[getHI].north);
						else
							offset = drawArea.DgsMng.DGSReadoutQDY - Math.Abs(linkfilept[getLO].north);

						using IDisposable undoRedo = UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Shift");

						linkfilept[0].north -= offset;
						linkfilept[1].north -= offset;

						drawArea.PostBackMng.Add(["Last.Line", File_MCD.TextXML.CreateName(clickPointNos[0], clickPointNos[1])], true);

						if (drawArea.IsDGSMeltaDexOnly)
							drawArea.SetSquareCodes();

						drawArea.UpdateRelatedEntities(linkpoints);
						UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
					}
					else if (command == "Last.Arc.Radius")
					{
						// Moves both ends to LastToolRadius from the centre, keeping their
						// bearings. Here offset and offsetAngle hold the east and north parts for
						// the from end.
						SurveyMaths.polar(linkfilept[0].east - linkfilept[2].east, linkfilept[0].north - linkfilept[2].north, ref bearingLineTo, ref distanceLine1);
						SurveyMaths.polar(linkfilept[1].east - linkfilept[2].east, linkfilept[1].north - linkfilept[2].north, ref bearingLineFrom, ref distanceLine1);

						double radius = App.PgmSet.GetToolSettings.LastToolRadius;

						SurveyMaths.coord(bearingLineTo, radius, ref offset, ref offsetAngle);
						SurveyMaths.coord(bearingLineFrom, radius, ref Polleast, ref Pollnorth);

						using IDisposable undoRedoMove = UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Arc.Edit");

						linkfilept[0].SetPosition(linkfilept[2]);
						linkfilept[0].Offset(offset, offsetAngle);
						linkfilept[1].SetPosition(linkfilept[2]);
						linkfilept[1].Offset(Polleast, Pollnorth);

						drawArea.PostBackMng.Add(["Last.Arc.Radius", File_MCD.TextXML.CreateName(clickPointNos[0], clickPointNos[1])], true);
						UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
					}
					else if (command == "Last.Circle.Diameter")
					{
						SurveyMaths.polar(linkfilept[0].east - linkfilept[2].east, linkfilept[0].north - linkfilept[2].north, ref bearingLineTo, ref distanceLine1);
						// A line of half the QD readout from the centre, along the old edge
						// bearing, is passed to TrimExtendCircle. The old edge point is then
						// deleted if nothing uses it.
						SurveyMaths.coord(bearingLineTo, (drawArea.DgsMng.DGSReadoutQD / 2), ref offset, ref offsetAngle);
						App.PgmSet.GetToolSettings.LastDGSCircleDiameter = drawArea.DgsMng.DGSReadoutQD;

						double[] line = new double[] { linkfilept[2].east, linkfilept[2].north, linkfilept[2].east + offset, linkfilept[2].north + offsetAngle };

						using IDisposable undoRedoTandE = UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Trim.Extend");

						TrimExtendCircle(drawArea, line, linkfilept[0].code, PointData);
						drawArea.MCDMng.DeletePointIfUnused(drawArea.LayerMng, linkfilept[0].ptno);

						drawArea.PostBackMng.Add(["Last.Circle", File_MCD.TextXML.CreateName(clickPointNos[0], clickPointNos[1])], true);

						if (drawArea.IsDGSMeltaDexOnly)
							drawArea.SetSquareCodes();

						drawArea.UpdateRelatedEntities(linkpoints);
						UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
					}
					else if (command == "Last.PCD.BearingFrom")
					{
						Entity cir = drawArea.LayerMng.FindEitherEntity(linkpoints, typeof(Draw2PointArc));
						if (cir != null)
						{
							// Recreates the pattern on this circle with the stored quantity and
							// diameter at the QB readout bearing. Because addnew is false, earlier
							// circles are removed first.
							CreatePCDEntities(drawArea, cir, (int)App.PgmSet.GetToolSettings.LastPCDQuantity, App.PgmSet.GetToolSettings.LastPCDDiameter, drawArea.DgsMng.DGSReadoutQB, false);
							drawArea.PostBackMng.Add(["Last.PCD.BearingFrom", File_MCD.TextXML.CreateName(linkpoints)]);
						}
					}
					else if (command == "Last.Line.Distance" || command == "Last.Line.BearingFrom")
					{
						// Records which ends lay on north zero, for the lathe warning below.
						bool blankLine1 = SurveyMaths.iszero(linkfilept[0].north);
						bool blankLine2 = SurveyMaths.iszero(linkfilept[1].north);
						bool editModified = drawArea.PostBackMng.GetModifier("Last.Line") == "Edit";
						drawArea.PostBackMng.GetLinkPoints("Points");

						int stableLinkPoint = editModified ? 0 : 1;
						int editLinkPoint = editModified ? 1 : 0;

						// In both modifier cases this leaves point 0 as the fixed end and point 1
						// as the end being moved.
						if (command == "Last.Line.BearingFrom" || command == "Last.Line.Distance")
						{
							if (!editModified)
							{
								stableLinkPoint = editModified ? 1 : 0;
								editLinkPoint = editModified ? 0 : 1;
							}
						}

						SurveyMaths.polar(linkfilept[editLinkPoint].east - linkfilept[stableLinkPoint].east, linkfilept[editLinkPoint].north - linkfilept[stableLinkPoint].north, ref bearingLineTo, ref distanceLine1);

						// In edit mode, distance gives a move of QD minus the current length along
						// the line. Otherwise it gives a new end at QD from the fixed end. A
						// bearing change keeps the length and uses the QB bearing.
						if (command == "Last.Line.Distance")
						{
							if (editModified)
								SurveyMaths.coord(bearingLineTo, (drawArea.DgsMng.DGSReadoutQD - distanceLine1), ref offset, ref offsetAngle);
							else
								SurveyMaths.coord(bearingLineTo, drawArea.DgsMng.DGSReadoutQD, ref offset, ref offsetAngle);
						}
						else if (command == "Last.Line.BearingFrom")
						{
							SurveyMaths.coord(SurveyMaths.degrees(drawArea.DgsMng.DGSReadoutQB), distanceLine1, ref offset, ref offsetAngle);
						}

						double[] line = new double[] { linkfilept[stableLinkPoint].east, linkfilept[stableLinkPoint].north, linkfilept[stableLinkPoint].east + offset, linkfilept[stableLinkPoint].north + offsetAngle };
						string replaceCode = linkfilept[editLinkPoint].code;
						uint replacePoint = linkfilept[editLinkPoint].ptno;
						bool haveTopLefData1 = false;

						using IDisposable undoRedoTandE = UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Trim.Extend");

						// In edit mode only click point 1 is selected and the selection is moved
						// by the offset vector. A balloon is shown when more than one entity
						// moved.
						if (command == "Last.Line.Distance" & editModified)
						{
							haveTopLefData1 = true;
							SortedList sl = new();
							drawArea.LayerMng.SelectPoint(clickPointNos[0], false);
							drawArea.LayerMng.SelectPoint(clickPointNos[1], true);
							drawArea.LayerMng.MoveAllEntities(sl, true, offset, offsetAngle, 0, false, true);
							drawArea.UpdateRelatedEntities(sl);

							if (sl.Count > 1)
								drawArea.ShowBalloon("DGS.Segment.Bulk.Change");
						}
						else
						{
							// The other cases rebuild the line to the new end. The old end point
							// is deleted afterwards if nothing uses it.
							TrimExtendLineArc(drawArea, null, line, replaceCode, false, false, PointData);
						}

						if (!haveTopLefData1) // only delete the point if it has been replaced
							drawArea.MCDMng.DeletePointIfUnused(drawArea.LayerMng, replacePoint);

						drawArea.PostBackMng.Add(["Last.Line", File_MCD.TextXML.CreateName(clickPointNos[0], clickPointNos[1])], true);

						drawArea.UpdateRelatedEntities(linkpoints);

						if (drawArea.IsDGSMeltaDexOnly)
							drawArea.SetSquareCodes();

						refreshPanel = true;

						UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());

						// In lathe mode a balloon warns when an end that lay on north zero is now
						// off it.
						if ((blankLine1 | blankLine2) && drawArea.IsDgs && drawArea.DgsMng.DGS.IsDGSLathe)
						{
							if (!editModified)
							{
								if (blankLine1 && !SurveyMaths.iszero(line[1]))
									drawArea.ShowBalloon("DGS.Move.Off.Centre");
								else if (blankLine2 && !SurveyMaths.iszero(line[3]))
									drawArea.ShowBalloon("DGS.Move.Off.Centre");
							}
							else
							{
								if (blankLine1 && !SurveyMaths.iszero(line[3]))
									drawArea.ShowBalloon("DGS.Move.Off.Centre");
								else if (blankLine2 && !SurveyMaths.iszero(line[1]))
									drawArea.ShowBalloon("DGS.Move.Off.Centre");
							}
						}
					}
				}
			}

			// The annotation is refreshed only after a line distance or bearing edit.
			if (refreshPanel && drawArea.DcmMng.IsDGSAnnotationInUse)
				drawArea.CommandRefreshAnnotation();

			return;
		}

		/// <summary>
		/// Finds the string layer of the arc or line defined by PointNos. Returns that layer's id
		/// when it is internal and holds fewer than 250 geometries, -1 when it holds 250 or more,
		/// and 0 otherwise.
		/// </summary>
		protected long GetAutoStringLayerID(DrawAreaControl drawArea, uint[] PointNos)
		{
			if (PointNos != null)
			{
				Entity fromEntity = null;

				// A non-zero third number means an arc. If no arc is found, the first two numbers
				// are tried as a line.
				if (PointNos[2] != 0)
					fromEntity = drawArea.LayerMng.FindEntity(PointNos[0], PointNos[1], PointNos[2], typeof(Draw2PointArc));

				if (fromEntity == null)
					fromEntity = drawArea.LayerMng.FindEntity(PointNos[0], PointNos[1], typeof(DrawLine));

				if (fromEntity != null)
				{
					Layer layer = drawArea.LayerMng.GetLayerByID(fromEntity.LayerID);

					if (layer.LayerInternal)
					{
						if (layer.GraphicEntities.CountGeometry < 250)
							return layer.ID;
						else
							return -1;
					}
				}
			}

			return 0;
		}

		/// <summary>
		/// Creates quantity small circles of the given diameter on the circle entity. Point 0 of
		/// the circle is taken as its centre and point 1 as its edge. Returns false when the entity
		/// or either point is missing, and true otherwise, even when no circles are added.
		/// </summary>
		protected bool CreatePCDEntities(DrawAreaControl drawArea, Entity circleEntity, int quantity, double diameter, double angle, bool addnew)
		{
			if (circleEntity == null)
				return false;

			uint[] ptNosCircle = circleEntity.GetAllPointNos();
			int removePts = 0;

			ArrayList pointsPCD = GeometryTools.CreatePCDArcs(drawArea.MCDMng, ptNosCircle, quantity, angle);
			MCfilept fptCentre = drawArea.MCDMng.GetFilePoint(ptNosCircle[0]);
			MCfilept fptBack = drawArea.MCDMng.GetFilePoint(ptNosCircle[1]);

			if (fptCentre == null | fptBack is null)
				return false;

			// The radius is rounded to 3 decimals: a diameter of 5.0005 gives 2.5 after rounding.
			double radius = Math.Round(diameter / 2, 3);
			uint[] firsts = new uint[2];
			double bearingOnArc = 0;
			double distanceBackLine = 0;

			// Circles are added only when the pattern gives more than one position.
			if (pointsPCD.Count > 1)
			{
				using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Insert.PCD.Arcs"))
				{
					if (!addnew)
					{
						ArrayList pntPCD = drawArea.MCDMng.GetAllCirclePoints();
						// The circle points list holds pairs of edge point and centre point, so
						// the index moves in steps of two.
						for (int ix = 0; ix < pntPCD.Count - 1; ix += 2)
						{
							uint ptno = (uint)pntPCD[ix];
							uint ptCentre = (uint)pntPCD[ix + 1];

							Entity arcCircle = drawArea.LayerMng.FindEitherEntity(ptno, ptno, ptCentre, typeof(Draw2PointArc));

							if (arcCircle != null)
							{
								MCfilept arcCT = drawArea.MCDMng.GetFilePoint(ptCentre);
								// Any earlier circle whose centre lies on the pattern circle,
								// within 0.005, is deleted along with its two points.
								if (fptCentre != null && fptBack != null && arcCT != null && SurveyMaths.IsPointOnArc(fptCentre.GetPointD(), fptCentre.GetPointD(), fptBack.GetPointD(), arcCT.east, arcCT.north, 0.005, ref bearingOnArc, ref distanceBackLine))
								{
									drawArea.MCDMng.DeleteEntity(drawArea.LayerMng, arcCircle);
									drawArea.MCDMng.DeleteEntity(drawArea.LayerMng, ptno);
									drawArea.MCDMng.DeleteEntity(drawArea.LayerMng, ptCentre);
									removePts++;
								}
							}
						}
					}

					//Add start and end points with arcs
					foreach (PointD ptD in pointsPCD)
					{
						PointD ptCentre = new(ptD.X, ptD.Y);
						PointD ptEnd = new(ptD.X, ptD.Y + radius);

						Draw2PointArc newArc = new(drawArea, ptEnd, ptEnd, ptCentre);
						PointData.DefaultCode = MC_Constants.DGS_CODE_JOIN_ANY;
						// An existing point at the centre is reused and given the join code
						// symbol. Only a missing centre becomes a new point, flagged so that its
						// height is skipped.
						firsts[0] = drawArea.MCDMng.FindMCPoint(ptCentre.X, ptCentre.Y);
						if (firsts[0] != 0)
						{
							drawArea.ResetPointSymbolUpdate(PointData.DefaultCode, firsts[0]);
						}
						else
						{
							PointData.ArcCentrePointOrSkipHeight = true;
							firsts[0] = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, ptCentre.X, ptCentre.Y, PointData, 0);
						}

						// Edge points are stored with the code "TEXT". The centre flag is cleared
						// before they are added.
						PointData.DefaultCode = "TEXT";
						PointData.ArcCentrePointOrSkipHeight = false;
						firsts[1] = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, ptEnd.X, ptEnd.Y, PointData, 0);

						// Using the edge point as both ends makes a full circle.
						newArc.SetPointNo(0, firsts[1]);
						newArc.SetPointNo(1, firsts[0]); // Circle radius given here
						newArc.SetPointNo(2, firsts[1]);

						newArc.Invalidate();

						if (newArc.IsValid())
							newArc.AddObjectToDrawingAndMC();
					}

					UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
				}
			}

			return true;
		}
	}
}
