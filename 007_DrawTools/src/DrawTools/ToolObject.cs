/*
 * Gives drawing tools a shared base that ties each tool's lifecycle (start, focus, redraw,
 * restore, cancel) to an optional input form. The form is reached only through string commands and
 * extra-data keys on IViewForm and is guarded by ValidInputForm, so a missing or disposed form
 * turns those calls into no-ops. Switch state lives in the Switches dictionary and is pushed to
 * the form after changes, while CurrentStep and LastCurrentStep track which form control has
 * focus. Mouse positions pass through the snap finders, which write ToolSnap and a SnapResults
 * object. The creation methods then find or add numbered points in the MCD store and build lines,
 * arcs and circles from them, carrying chosen point numbers between steps in clickPointNos.
 * Drawing edits run between UndoRedoManager.StartAndLock and CommitAndUnlock or CancelAndUnlock,
 * and the same class also lays out plot-sheet outlines and applies readout edits to the last
 * point, line, arc or circle.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Data;

using JaltaRa;
using DrawTools;
using File_MCD;
using ResourcesBase;
using Base;
using Base.Drawing;
using ControlBase.CaldeLin;
namespace DrawTools
{
	/// <summary>
	/// ToolObject generic tool manager
	/// </summary>
	[ComVisible(false)]
	public abstract class ToolObject : Tool
	{

        /// <summary>
        /// The tool's input form. ValidInputForm treats null and a form that reports itself invalid
        /// alike, and DestroyInputForm sets this back to null.
        /// </summary>
        public Base.Interfaces.IViewForm  InputForm;

		public string saveText="";
		/// <summary>
		/// Number of the most recent point found or added by CalcNewPointsSegmentArc; it starts at
		/// click point 0 before any point is added.
		/// </summary>
		protected uint lastPointNo;
		/// <summary>
		/// Count of points the segment methods work with; each of them resets it to 1 and then
		/// derives it from its portions argument.
		/// </summary>
		protected int loops = 1;

        /// <summary>
        /// Snapped points are the candidates for Perpendicular Snapping. Are included into tool lifecycle.
        /// </summary>
        protected PointNoConcurrentDictionary SnapCanditates = null;

        /// <summary>
        /// Stamp for the next snap candidate. AddSnapCanditate hands it out and increments it, so a
        /// smaller stamp means an older candidate; starting at 1 keeps every stamp positive.
        /// </summary>
        protected int nextSnapCounter = 1;

		/// <summary>
		/// Holds no state of its own beyond the field initialisers; the app manager goes to Tool.
		/// </summary>
		public ToolObject(DrawTools.App.AppManager Appin) : base(Appin)
		{
		}

        public void AddFormSwitch(DrawAreaControl drawArea, string name)
        {
            // Adds an unchecked switch that is not a button.
            AddFormSwitch(drawArea, name, false, false);
        }

        public void AddFormSwitch(DrawAreaControl drawArea, string name, bool ischecked)
        {
            // Adds a switch with the given default that is not a button.
            AddFormSwitch(drawArea, name, ischecked, false);
        }

        public void AddFormSwitch(DrawAreaControl drawArea, List<ControlBase.ContextItem> data)
        {
            // Registers each context item as a switch keyed by its display text, with
            // contextKeyCheck as the default; none become buttons. ToggleSwitch can then react to
            // the chosen item.
            foreach(var rec in data)
            {
                AddFormSwitch(drawArea, rec.contextDisplayText, rec.contextKeyCheck, false);
            }
        }

        public void AddFormSwitch(DrawAreaControl drawArea, string name, bool ischecked, bool button)
        {
            // When a valid form is present, its current value for the name replaces ischecked as
            // the default. A key already in Switches keeps its stored value, so only the first add
            // decides the default; the button flag is also recorded only once. SyncroniseSwitch
            // then sends the switch's present state back to the form, so form and dictionary agree
            // after every add.
            bool status = ischecked;
            if(ValidInputForm())
            {
                status = InputForm.GetSwitch(name);
            }
            if (!Switches.ContainsKey(name))
            {
                Switches.Add(name, status);
            }
            if(button && !SwitchButtons.ContainsKey(name))
            {
                SwitchButtons.Add(name, true);
            }
            SyncroniseSwitch(drawArea, name);
        }

        public void UpdateFormSwitch(DrawAreaControl drawArea, string name, bool ischecked)
        {
            // Sets or inserts the value in Switches only. Unlike AddFormSwitch it neither reads
            // from nor writes to the form, so the form shows the new state only after a later
            // SyncroniseSwitch.
            if (!Switches.ContainsKey(name))
            {
                Switches.Add(name, ischecked);
                return;
            }
            Switches[name] = ischecked;
        }

        public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
        {
            // Handles a switch or context-menu command in three stages. First come form focus
            // requests and entity selection from the context menu, then the base toggle, and then,
            // unless InternalFlag is set, the resulting state is pushed to the form. Cancel
            // commands and the clear-entries command return early after their own handling. The
            // returned status is the base toggle result in every path.
            if (data == "Set.Focus")
            {
                if (ValidInputForm())
                {
                    // Set.Focus is passed to the form as extra data rather than handled as a
                    // selection.
                    InputForm.SetExtraData(data);
                }
            }
            else if (AllowObjectSelectionMenu && data != "Context.Clear.All")
            {
                if (data == "Click.Select.All")
                {
                    // Selects every object in selectionObjects. The existing selection is cleared
                    // first unless Control is held, so a Control-click adds to it.
                    if (drawArea.GetModifierKeys() != Keys.Control)
                    {
                        drawArea.UnSelectAll();
                    }
                    foreach (Entity en in selectionObjects)
                    {
                        SelectEntity(drawArea, en, true, null);
                    }
                }
                else if (selectionObjects != null)
                {
                    // Each entity's context string is rebuilt from its position ix, so the entity
                    // order of selectionObjects must match the order used when the menu items were
                    // added. The first entity whose string appears within data is selected, and
                    // the walk stops there.
                    StartContext();
                    int ix = 0;
                    foreach (Entity en in selectionObjects)
                    {
                        string datat = ContextMng.BuildContextString(drawArea, en, ix);
                        if (data.Contains(datat))
                        {
                            //select the entity
                            if (GetType() == typeof(ToolPointer) && drawArea.GetModifierKeys() != Keys.Control)
                                drawArea.UnSelectAll();

                            // Only an exact ToolPointer clears the earlier selection before this;
                            // other tools, including subclasses of ToolPointer, add to it.
                            SelectEntity(drawArea, en, true, null);
                            drawArea.ViewRefresh();
                            // When the snap manager has recorded a double click, the chosen entity
                            // is opened straight for editing.
                            if (drawArea.DcmMng.SnapMng.MouseDouble)
                            {
                                drawArea.CommandEdit(true, "");
                            }
                            break;
                        }
                        ix++;
                    }
                }
            }
            // The base toggle runs after the selection handling for every command, including
            // Set.Focus.
            bool status = base.ToggleSwitch(drawArea, data);

            //synchronise the switches
            if (!InternalFlag)
            {
                // Any command whose text contains Cancel ends here after PostCancel, so the form
                // is not updated for it.
                if (data.Contains("Cancel"))
                {
                    PostCancel(drawArea);
                    return status;
                }
                if (ValidInputForm())
                {
                    if (data == "05.Clear.Entries")
                    {
                        // The clear command is passed to the base toggle a second time, and then
                        // every input field on every page is cleared (function 0, page -1).
                        base.ToggleSwitch(drawArea, data);
                        InputClearInputFields(0, -1);
                        return status;
                    }
                    if (Switches.ContainsKey(data))
                    {
                        // A command that names a known switch has its stored value copied to the
                        // form.
                        InputForm.SetSwitch(data, Switches[data]);
                        return status;
                    }
                    if (InputForm.IsValid("AllowAllSwitches"))
                    {
                        // Unknown commands are switched on in the form only when the form reports
                        // AllowAllSwitches.
                        InputForm.SetSwitch(data, true);
                    }
                }
            }
            return status;
        }

        public override void SyncroniseSwitch(DrawAreaControl drawArea, string data)
        {
            // Null or empty names are ignored. After the base class syncs, the form receives a
            // SyncroniseSwitch extra-data pair: the name and "true" or "false" from GetSwitch.
            if (string.IsNullOrEmpty(data))
            {
                return;
            }
            base.SyncroniseSwitch(drawArea, data);
            if (ValidInputForm())
            {
                InputForm.SetExtraData("SyncroniseSwitch", new string[] { data, GetSwitch(data) ? "true" : "false" });
            }
        }

        public override System.Data.DataTable InputGetDataTable(string key)
        {
            // Asks the form for the object stored under Data.Table. followed by the key, or
            // Data.Table.Only when the key is null or empty. Returns null without a form or when
            // the stored object is not a DataTable.
            if (ValidInputForm())
            {
                object val = InputForm.GetExtraObjectData("Data.Table." + (string.IsNullOrEmpty(key) ? "Only" : key));
                if (val is System.Data.DataTable)
                {
                    return (System.Data.DataTable)val;
                }
            }
            return null;
        }

        public override ArrayList InputGetDataTableKeys(string tablekey, string rowkey)
        {
            // Collects the non-zero int values of column rowkey, boxed as long, from the table
            // named by tablekey. Deleted rows are skipped because reading their fields throws, and
            // DBNull or non-int values fail the type test. Example: rows holding 3, 0, DBNull and
            // a deleted 7 give a list containing only 3. rowkey must name an existing column, or
            // the indexer throws.
            ArrayList filterkeys = new ArrayList();
            if (ValidInputForm())
            {
                System.Data.DataTable dt = InputGetDataTable(tablekey);
                if (dt != null)
                {
                    foreach (System.Data.DataRow dr in dt.Rows)
                    {
                        if (dr.RowState != System.Data.DataRowState.Deleted &&
                            dr[rowkey] != null && dr[rowkey].GetType() == typeof(int))
                        {
                            int filtkey = (int)dr[rowkey];
                            if (filtkey != 0)
                            {
                                filterkeys.Add((long)filtkey);
                            }
                        }
                    }
                }
            }
            return filterkeys;
        }

        public override bool InputChanged(DrawAreaControl drawArea, string[] data)
        {
            // Refreshes CurrentStep from the control the form last focused before the base handles
            // the data, so base logic sees the current step. Null data skips both, and the result
            // is false in every case.
            bool advance = false;
            if (data != null)
            {

                CurrentStep = CurrentEditControl();

                base.InputChanged(drawArea, data);
            }
            return advance;
        }

        public override void InputClearInputFields(int func, int page)
        {
            // Forwards to the form; without a valid form nothing is cleared.
            if (ValidInputForm())
            {
                InputForm.ClearInputFields(func, page);
            }
        }

        public override void InputSetData(string[] data)
        {
            // Page -1 is passed on to the form unchanged as the page index.
            InputSetData(data, -1);
        }

        public override void InputSetData(string[] data, int pageix)
        {
            if (ValidInputForm())
            {
                InputForm.SetData(data, pageix);
            }
        }

        public override void InputSetDataAndFocus(string[] data, int ix, int pageix)
        {
            // Focus and the step bookkeeping change only when a valid form exists.
            // InputSetFocusToControl(int, int), by contrast, updates the steps even without one.
            if (ValidInputForm())
            {
                InputForm.SetData(data, pageix);
                InputSetFocusToControl(ix, pageix);
            }
        }

        public override void InputSetStoreComplete(bool complete)
        {
            // Completion resets LastCurrentStep to -1 even without a form, so the next
            // InputSetFocusToControl sees the step as changed and moves focus.
            if (complete)
            {
                LastCurrentStep = -1;
            }
            if (ValidInputForm())
            {
                if (complete)
                {
                    InputForm.SendCommand("InputForm.Complete.True");
                }
                else
                {
                    InputForm.SendCommand("InputForm.Complete.False");
                }
            }
        }

        public override void InputBringToFront()
        {
            if (ValidInputForm())
            {
                InputForm.SendCommand("InputForm.BringToFront");
            }
        }

        public override bool InputGetStoreComplete()
        {
            // False without a valid form; otherwise the form's own StoreComplete state.
            return ValidInputForm() && InputForm.IsValid("StoreComplete");
        }

        public override void InputShow()
        {
            if (ValidInputForm())
            {
                InputForm.SendCommand("InputForm.Show");
            }
        }

        public override void InputHide()
        {
            if (ValidInputForm())
            {
                InputForm.SendCommand("InputForm.Hide");
            }
        }

        public override void InputRefresh()
        {
            if (ValidInputForm())
            {
                InputForm.SendCommand("InputForm.RefreshInput");
            }
        }

        public override void InputSetFocusToControl(bool force = false)
        {
            // Does nothing while currentstepintable is set. When the step has changed since the
            // last focus, or force is set, focus first goes to a different control (2 when the
            // step is 1, otherwise 1) and then to the target, so the form sees a real move onto
            // it. The step is read into ix first because each focus call rewrites CurrentStep.
            // Example: CurrentStep 3 and LastCurrentStep 1 give focus to 1, then 3, leaving both
            // steps at 3.
            if(currentstepintable)
            {
                return;
            }
            int ix = CurrentStep;
            if (CurrentStep != LastCurrentStep || force)
            {
                if (ix == 1)
                {
                    InputSetFocusToControl(2, -1);
                }
                else
                {
                    InputSetFocusToControl(1, -1);
                }
            }
            InputSetFocusToControl(ix, -1);
        }

        public override void InputSetFocusToControl(int controlid)
        {
            // Unless controlid equals both CurrentStep and LastCurrentStep, focus first goes to -1
            // and then to controlid. With both steps already 2, a request for 2 skips the extra
            // move.
            if(controlid != CurrentStep  || controlid != LastCurrentStep)
            {
                InputSetFocusToControl(-1, -1);
            }
            InputSetFocusToControl(controlid, -1);
        }

        public override void InputSetFocusToControl(int controlid, int pageId)
        {
            // CurrentStep and LastCurrentStep are set to the id even without a form, so step
            // tracking goes on while the form is absent.
            if (ValidInputForm())
            {
                InputForm.SetFocus(controlid, pageId);
            }
            LastCurrentStep = CurrentStep = controlid;
        }

        public override void InputSetFocusToControl(int ix, string error, bool focusOnError, int page, bool activate)
        {
            // Passes the error text and page to the form. Unlike the other overloads, it leaves
            // CurrentStep and LastCurrentStep unchanged.
            if (ValidInputForm())
            {
                InputForm.SetFocus(ix, error, focusOnError, page, activate);
            }
        }

        public override void DestroyInputForm()
        {
            // The form is told to delete itself and is disposed; then pending UI events are pumped
            // and the thread sleeps 20 ms before going on. The field is nulled in every case, so
            // ValidInputForm returns false afterwards.
            if (ValidInputForm())
            {
                InputForm.SendCommand("InputForm.Delete");
                InputForm.Dispose();
                Platform.Execute(Task.DoEvents);
                System.Threading.Thread.Sleep(20);
            }
            InputForm = null;
        }

        public override bool ValidInputForm()
        {
            // A form that exists but reports itself invalid counts the same as no form.
            return InputForm != null && InputForm.IsValid();
        }

        public override void ActivateInputForm(DrawAreaControl drawArea)
        {
            // Does nothing for IsDGS tools. A pending BreakCurrentAction is consumed here: both it
            // and SkipMouseErrorMessage are cleared, and focus is not moved. Otherwise an optional
            // redraw runs through the base class, which skips this class's form refresh and
            // console menu reload, followed by focus on the current step and a mouse refresh
            // request.
            if (IsDGS)
            {
                return;
            }
            if (!BreakCurrentAction)
            {
                if (RefreshInputForm)
                {
                    //avoid recursion
					base.ToolReDraw(drawArea);
                }
                InputSetFocusToControl();
                drawArea.MouseRefreshRequired = true;
            }
            else
            {
                BreakCurrentAction = false;
                SkipMouseErrorMessage = false;
            }
        }

        public override bool ContainsHandle(IntPtr handle)
        {
            // The form's windows are checked when a valid form exists; only otherwise does the
            // base class decide.
            if (ValidInputForm())
            {
                return InputForm.ContainsHandle(handle);
            }
            return base.ContainsHandle(handle);
        }

        public override string FindButtonHit(int x, int y, char stripChar, int command)
        {
            // Null means no hit; without a valid form no button can be hit.
            if (ValidInputForm())
            {
                return InputForm.FindButtonHit(x, y, stripChar, command);
            }
            return null;
        }

		public override void ToolStartModal(string func, DrawAreaControl drawArea)
		{
            if (ValidInputForm()) //If a Modal Dialogue is showing, do not treat as a standard tool
			{
                Platform.PlaySystemSound("sndError");
				SendCommand(drawArea, "ResetCurrentTool");
			}
			else
			{
                // Uses base.ToolStart rather than this class's override, so Initial, tracker start
                // and the form focus reset of ToolStart(string, DrawAreaControl) do not run for a
                // modal start.
                base.ToolStart(func, drawArea);
				base.ToolStartModal(func, drawArea);
			}
		}

		public override void ToolStart(string func, DrawAreaControl drawArea, int lastTool)
		{
			// After Initial, the call goes on to the two-argument overload; lastTool is not passed
			// on.
			Initial(drawArea);
            ToolStart(func, drawArea);
		}

		public override void ToolStart(string func, DrawAreaControl drawArea)
		{
            // Order matters here. Initial runs first; then, for IsDGS tools that are not pointer,
            // keyboard or file tools, the menu name from StartToolAfterMouseDown is added; then
            // come trackers, cursor and cleared point data. InternalFlag is set, so ToggleSwitch
            // skips its form synchronisation. With a form, focus goes to control -1, which sets
            // CurrentStep and LastCurrentStep to -1; without one, FormIDCurrent is advanced.
            // InputFormFirstFocus makes the next ToolSetFocusNow do a full focus.
            Initial(drawArea);
            if (IsDGS && !IsPointer && !IsKeyboard && !IsFileOps)
            {
                AddAdditionalMenuName(drawArea.StartToolAfterMouseDown(true));
            }
            TrackersStart(drawArea);
			InternalFlag=true;
			SetCursor(drawArea);
			ClearLastPointData();
            ClearClickPointNumbers();
            if (ValidInputForm())
			{
				InputForm.SendCommand("InputForm.SetOpacity");
				InputSetFocusToControl(-1);
			}
			else
			{
				FormIDCurrent ++;
			}
            InputFormFirstFocus = true;
            base.ToolStart(func, drawArea);
		}

		public override void ToolShowFocusRefresh(DrawAreaControl drawArea)
		{
            // Acts only with a valid form: it shows the form, focuses the tool, brings the form
            // forward and asks it to send its input-changed message.
            if (ValidInputForm())
			{
                InputShow();
				ToolSetFocus(drawArea);
                InputBringToFront();
                InputForm.SendCommand("InputForm.InputChangedSendMessage");
			}
		}

        public override void ToolReload(DrawAreaControl drawArea)
        {
            // The form reload and tracker reset need a valid form; the base reload runs in either
            // case.
            if (ValidInputForm())
            {
                InputForm.SendCommand("InputForm.ReloadForm");
                TrackerReset(drawArea);
            }
            base.ToolReload(drawArea);
        }

		public override bool ToolCancel(DrawAreaControl drawArea)
		{
            // Guide entities and the mouse state are cleared before the base cancel.
            TrackerClearGuideEntities(drawArea);
            drawArea.DcmMng.MouseReset();
            return base.ToolCancel(drawArea);
		}

        public override bool ToolCancel(DrawAreaControl drawArea, string func)
		{
            // Undo and Redo leave form, tracker and cursor as they are. Any other func, including
            // null or empty, finalises and destroys the form and resets tracker and cursor. status
            // is true only when a form existed, and then all views are redrawn. Console button
            // redraw is re-enabled, and an idle console message is cleared, in every case.
            bool status = false;
            // A new or opened job keeps the tool and its form, with the tool's defaults set again.
            if (string.IsNullOrEmpty(func) || (func != "Undo" && func != "Redo" && func != "New" && func != "Open"))
            {
                if (ValidInputForm())
                {
                    status = true;
                    InputForm.SendCommand("InputForm.Final");
                }
                DestroyInputForm();
                TrackerReset(drawArea);
                SetCursor(drawArea);
            }
            else if (func == "New" || func == "Open")
            {
                ToolSetDefaults(drawArea);
            }
            drawArea.SetConsoleButtonRedrawAllowed(true);
            if (status)
            {
                PostReDrawAll(drawArea);
            }
            if (!drawArea.ShowMsgMng.IsMessageWaiting)
            {
                drawArea.ShowMsgMng.ClearMessage(drawArea);
            }
            return base.ToolCancel(drawArea, func);
		}

        public override bool ToolAutoStore(DrawAreaControl drawArea)
        {
            bool result = false;
            // Stores through the form only when the 07.Auto.Store switch is on, the last step is
            // active and a form exists. The result is whether the form then reports its store
            // complete.
            if (GetSwitch("07.Auto.Store") && CurrentStep == Steps && ValidInputForm())
            {
                InputForm.SendCommand("InputForm.Store");
                result = InputForm.IsValid("StoreComplete");
            }
            return result;
        }

		public override void ToolReDraw(DrawAreaControl dac)
		{
			dac.ShowMsgMng.ToolReDraw(dac); //Messages on console
			// The optional tracker reset happens before the base redraw.
			if (ResetTrackerOnReDraw)
			{
				TrackerReset(dac);
			}
			base.ToolReDraw(dac);
			// The form is refreshed only when the owner control needs no Invoke, that is on its
			// own UI thread.
			if (ValidInputForm() && !dac.Owner.InvokeRequired)
			{
				InputForm.SendCommand("InputForm.RefreshInput");
			}
            // ContextMenuStrip2 is hidden, and the console menu is rebuilt for this tool's menu
            // name unless the console layer is locked.
            dac.MenuFactory.SetVisibleStatus(ContextMenuStrip2, false);
            if (!dac.LayerMng.IsLayerLocked(MC_Constants.ConsoleLayerName))
            {
                dac.CreateAndLoadConsoleMenu(GetMenuName());
            }
		}

		public override void ToolSetFocus(DrawAreaControl drawArea)
		{
			// Passes firstTime true, so an IsDgs drawing area resets the tool's step and points.
			// The form is then asked for its input-changed message and brought forward before the
			// base focus.
			ToolSetFocusNow(drawArea, true);
			if (ValidInputForm())
			{
                InputForm.SendCommand("InputForm.InputChangedSendMessage");
                InputForm.SendCommand("InputForm.BringToFront");
			}
            base.ToolSetFocus(drawArea);
		}

		public override void ToolSetFocusStaticTool(DrawAreaControl drawArea)
		{
			// Passes firstTime false, so focus on a static tool never resets CurrentStep, click
			// points or the current entity.
			ToolSetFocusNow(drawArea, false);
            base.ToolSetFocusStaticTool(drawArea);
		}

        public override void ToolSetFocusLost(DrawAreaControl dac)
        {
            // The form's opacity changes only when the drawing area is not in a redraw.
            if (ValidInputForm() && !dac.ReDrawActive)
            {
                InputForm.SendCommand("InputForm.ChangeOpacity");
            }
            base.ToolSetFocusLost(dac);
        }

		public void ToolSetFocusNow(DrawAreaControl drawArea, bool firstTime)
		{
            // Clears snap state. With a valid form it then sets drive-tool opacity, resends the
            // 50.Enter.Point.Attributes switch, resets the tracker and moves focus when the step
            // changed or this is the first focus after ToolStart. The reset block below runs only
            // when the area IsDgs and firstTime is set.
            drawArea.DcmMng.SnapMng.Clear();
			if ( ValidInputForm() ) //Above line may destroy Form if in another thread, check
			{
                InputForm.SendCommand("InputForm.SetDriveToolOpacity");
				InputBringToFront();
                if (Switches.ContainsKey("50.Enter.Point.Attributes"))
                {
                    InputForm.SetExtraData("SyncroniseSwitch", new string[] { "50.Enter.Point.Attributes", Switches["50.Enter.Point.Attributes"] ? "true" : "false" });
                }
				TrackerReset(drawArea);
				drawArea.MouseRefreshRequired = true;
                // The first focus clears InputFormFirstFocus, so later calls move focus only when
                // CurrentStep differs from LastCurrentStep.
                if ((CurrentStep != LastCurrentStep) || InputFormFirstFocus)
                {
                    if (InputFormFirstFocus)
                    {
                        InputFormFirstFocus = false;
                        InputSetFocusToControl(-1);
                    }
                    InputSetFocusToControl(CurrentStep);
                }
			}
            // On a tool change the step goes back to 1, and click points and the current entity
            // are dropped. IsDGSMeltaDexOnly areas also allow new points and turn on
            // 60.Create.String, plus 05.Allow.New.Points when AllowNewPoint is set, each only if
            // that switch is registered.
            if (drawArea.IsDgs & firstTime) //reset on change of tool..
            {
                CurrentStep = 1;
				ClearClickPointNumbers();
                DestroyCurrentEntity();
                if (drawArea.IsDGSMeltaDexOnly)
                {
					this.App.PgmSet.AllowNewPoint=true;
					if(Switches.ContainsKey("60.Create.String"))
					{
						Switches["60.Create.String"]=true;
					}
					if(AllowNewPoint && Switches.ContainsKey("05.Allow.New.Points"))
					{
						Switches["05.Allow.New.Points"]=true;
					}
                }
			}
		}

        public override void ToolError (int key, string msg, int page)
		{
			// The base records the error first; the form then focuses control key on the given
			// page, shows msg and is activated. FocusOnError is one-shot and is reset after each
			// error.
			base.ToolError (key, msg, page);
            InputSetFocusToControl(key, msg, FocusOnError, page, true);
            FocusOnError = false;
		}

        public override void ToolHide()
        {
            // Base hide first; then the form is hidden when valid.
            base.ToolHide();
            if (ValidInputForm())
            {
                InputForm.SendCommand("InputForm.Hide");
            }
        }

		public override void ToolSetDefaults(DrawAreaControl dac)
		{
            // SetDefaultWaiting is cleared first and set again only when no form exists, marking
            // the defaults as still to be applied. With a form, only ToolType 5 has a defaults
            // name (point); its values are loaded into a 10-slot array and sent to the form. Other
            // tool types send nothing.
            SetDefaultWaiting = false;
            if (ValidInputForm())
			{
				string []dataout=new string[10];
				string snapStr=string.Empty;
                if (ToolType == 5)
				{
					snapStr="point";
				}
				if(!string.IsNullOrEmpty(snapStr))
				{
                    this.App.PgmSet.LoadDefaults(snapStr, dataout);
                    InputSetData(dataout);
				}
			}
            else
            {
                SetDefaultWaiting = true;
            }
		}

        public override void ToolRestore()
        {
            // A hidden form is shown and brought forward only on its own UI thread. A visible form
            // has its focus refreshed, which is skipped for modal tools. The form is checked again
            // after the 50 ms sleep, and a call from another thread is marshalled through Invoke.
            // Any exception during this is swallowed.
            base.ToolRestore();
            if (ValidInputForm())
            {
                if (!InputForm.IsValid("Visible"))
                {
                    if (!InputForm.InvokeRequired)
                    {
                        InputShow();
                        InputBringToFront();
                    }
                }
                else if (!(this is ToolModal) && !IsModal) //Recursion as SetFocus can show the Drive Form from a modal dialog
                {
                    try
                    {
                        if (ValidInputForm() && InputForm.IsValid()) //Above line may destroy Form if in another thread, check
                        {
                            System.Threading.Thread.Sleep(50);
							if(ValidInputForm() && InputForm.IsValid())//Above line may destroy Form if in another thread, check (again)
							{
								if(InputForm.InvokeRequired)
								{
                                    InputForm.Invoke(new DelegateCrossThread2(InputSetFocusToControl));
								}
								else
								{
                                    InputSetFocusToControl(false);
								}
							}
                        }
                    }
                    catch { }
                }
            }
        }

        public virtual void ToolResetConsoleMenu(DrawAreaControl drawArea, int layerNo, bool keepEntities)
        {
            // keepEntities resets the console layer; otherwise the layer is deleted. In both cases
            // the console layer is then unlocked.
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

		public void LoadStartPoint(uint[] pnts)
		{
            // Acts only when SnapPointAtToolStart is on, pnts is non-null and a form exists. The
            // first number becomes click point 0 and is shown in the first field, and the step
            // moves to 2 so the next input is the second point. pnts must hold at least one
            // element.
            if (!this.App.PgmSet.GetToolSettings.SnapPointAtToolStart)
            {
                return;
            }
			if( pnts!=null && ValidInputForm() )
			{
				// copy data into box
				clickPointNos[0]=pnts[0];
                CurrentStep = 2;
				InputSetData(new string[] {clickPointNos[0].ToString()});
				InputSetFocusToControl();
			}
		}

        public uint PointValidation(DrawAreaControl drawArea, int ix, string data)
        {
			// Validates into clickPointNos with the Input command.
			return PointValidation(drawArea, ix, data,clickPointNos, "Input");
        }

        public uint PointValidation(DrawAreaControl drawArea, int ix, string data, string command)
        {
			// Validates into clickPointNos with the given command.
			return PointValidation(drawArea, ix, data,clickPointNos, command);
        }

        public uint PointValidation(DrawAreaControl drawArea, int ix, string data, uint[] pointNos)
        {
            // Validates into the given array with the Input command.
            return PointValidation(drawArea, ix, data, pointNos, "Input");
        }

        public uint PointValidation(DrawAreaControl drawArea, int ix, string data, uint[] pointNos, string command)
        {
            // Parses data as an integer point number. A non-zero number that exists in the file
            // moves tracker point ix (and the tracker, when present) to its coordinates and stores
            // the number in pointNos[ix]; a number of 0 clears pointNos[ix]. A missing or invalid
            // point throws a localised error, except for commands containing Start or while
            // GetInputDataStartup is set, when pointNos[ix] is left unchanged. The parsed number
            // is returned in every case. Example: data 12 with point 12 on file sets pointNos[ix]
            // to 12 and returns 12.
            uint pointNo = (uint)this.App.PgmSet.IntegerValue(data);
            if (pointNo > 0)
            {
                MCfilept record = drawArea.mcd.GetFilePoint(pointNo);
                if (record == null || !record.IsValid())
                {
                    //exclude start of undo/redo lists from any restore related issues
                    if (!command.Contains("Start") && !GetInputDataStartup)
                    {
                        throw new Exception(PDN_Resources.GetString("mc.Error.PointNotFound"));
                    }
                }
                else
                {
                    JaltaRa.PointD pt1 = record.GetPointD();
                    trackerPoints[ix].Copy(pt1);
                    if (Tracker != null)
                    {
                        Tracker.SetTrackerPoint(ix, pt1);
                    }
                    pointNos[ix] = pointNo;
                }
            }
            else
            {
                pointNos[ix] = 0;
            }
            return pointNo;
        }

        public override bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint)
        {
            // Only an exact DrawLine is handled directly. Its from and to numbers go into click
            // points 0 and 1, and CheckDirection may swap them. With a form, both numbers are
            // written into the first two of 32 fields and focus moves to control 1. Any other
            // entity type goes to RelayObjectSelection. The result is false in every path.
            bool result = false;
            string []dataout = new string[32]; 
            if (obj.GetType() == typeof(DrawLine))
			{
				DrawLine l1 = (DrawLine)obj;
                clickPointNos[0] = l1.GetPointNo(LINE_FROM);
                clickPointNos[1] = l1.GetPointNo(LINE_TO);
				CheckDirection(drawArea, ref clickPointNos[0], ref clickPointNos[1]);//dgs always puts the northerly point on top/left
                dataout[0] = clickPointNos[0].ToString();
                dataout[1] = clickPointNos[1].ToString();
				if(ValidInputForm())
				{
                    InputSetData(dataout);
                    InputSetFocusToControl(1);
					return result;
				}
            }
            else
            {
                RelayObjectSelection(drawArea, obj);
            }
            return result;
		}

        public void SetCurrentEditControl()
        {
            // The overload call first sets InputDataKey to 0; it is then replaced by the resulting
            // step.
            SetCurrentEditControl(0, true);
            InputDataKey = CurrentStep;
        }

        public void SetCurrentEditControl(int currentDataKeyDefault)
        {
            SetCurrentEditControl(currentDataKeyDefault, true);
        }

        public void SetCurrentEditControl(int currentDataKeyDefault, bool refreshInputFormDefault)
        {
            // Non-IsDGS tools read the step from the form, and a step past Steps wraps to 1.
            // Example: with Steps 3, CurrentStep 2 and a form reporting 5, CurrentEditControl
            // gives 5, and the step then becomes 1 here.
            if (!IsDGS)
            {
                CurrentStep = CurrentEditControl();
            }
            if (CurrentStep > Steps )
            {
                CurrentStep = 1;
            }
            InputDataKey = currentDataKeyDefault;
            RefreshInputForm = refreshInputFormDefault;
        }

        public int CurrentEditControl()
        {
            // Reads the form's LastFocusedControlId entry for the current page, with pagekey in
            // two digits (page 2 gives LastFocusedControlId.02). An unparsable reply leaves 0,
            // which is returned as it is. Without a form, CurrentStep is used. If CurrentStep
            // already exceeds Steps, the result is Steps; a negative result becomes 1.
            int current = 1;
            if (ValidInputForm())
            {
                int.TryParse(InputForm.GetExtraData("LastFocusedControlId." + pagekey.ToString("00")), out current);
            }
            else
            {
                current = CurrentStep;
            }
            if (CurrentStep > Steps)
            {
                current = Steps;
            }
            else if (current < 0)
            {
                current = 1;
            }
            return current;
        }
        #region [ SNAP POINTS]
        public void GetSnapWorldCoordinates(DrawAreaControl drawArea, uint snapptno, PointD clickPoint, ref double worlde, ref double worldn)
        {
            // Uses the stored coordinates of snapptno when it is non-zero, not NEWPOINT and found
            // on file; otherwise the click point's X and Y are used.
            bool nsnap = false;
            if (snapptno != 0 && snapptno != this.App.PgmSet.NEWPOINT)
            {
                File_MCD.MCfilept record = drawArea.mcd.GetFilePoint(snapptno);
                if (record != null)
                {
                    worlde = record.east; worldn = record.north;
                    nsnap = true;
                }
            }
            if (!nsnap)
            {
                worlde = clickPoint.X; worldn = clickPoint.Y;
            }
        }
        #endregion

        public override string GetFormattedDistance(double distance)
        {
            // The feet-and-inches text takes precedence over links when both switches are on; with
            // neither, only the plain distance text is returned.
            string value = this.App.PgmSet.DistanceText(distance);
            if (GetSwitch("12.Show.Feet"))
            {
                return value + " " + this.App.PgmSet.DistanceTextFeetInchesEights(distance);
            }
            else if (GetSwitch("12.Show.Links"))
            {
                return value + " " + this.App.PgmSet.DistanceTextLinks(distance);
            }
            return value;
        }

        protected void SetDGSReadouts(DrawAreaControl drawArea, PointD lineStartPoint, PointD lineEndPoint)
        {
            // Only IsDGS tools update the readouts: bearing and distance from polar between the
            // two points, plus the absolute move values.
            if (IsDGS)
            {
                double brg = 0, dst = 0;
                SurveyMaths.polar(lineEndPoint, lineStartPoint, ref brg, ref dst);
                drawArea.DgsMng.SetReadoutBearingDistanceValues(brg, dst);
                drawArea.DgsMng.SetReadoutMoveAbsoluteValues(lineStartPoint, lineEndPoint);
            }
        }
		#region [GENERIC OBJECT TIMER]
        public override bool IsTimerActive()
        {
            // Objects of this class report no active timer.
            return false;
        }

		#endregion
        #region [MOUSE CONTEXT HANDLERS]
        public override void OnMouseContext(DrawAreaControl drawArea, MouseEventArgs e)
        {
            // Builds a context menu only when the active tool shows pointer menus. A single-type
            // selection gets image, text, point or generic entity items; text on an internal layer
            // gets layer items marked with that layer's table flag. A mixed selection gets layer
            // items. When no single entity is reported but entities are selected, selection items
            // are added, and an empty selection gets paste when the clipboard holds data. The menu
            // keys are then registered as switches. The base handler runs whether or not items
            // were added.
            if (drawArea.ToolGetActive().ShowPointerContextMenu)
            {
                StartContext();
                bool result = true;
                Entity selected = drawArea.LayerMng.GetSelectedEntity();
                if (selected != null && drawArea.LayerMng.IsSingleTypeSelection())
                {
                    if (selected.GetType() == typeof(DrawImage))
                    {
                        ContextMng.AddDrawImage((DrawImage)selected, drawArea.ClipMng.IsClipDataAvailable);
                    }
                    else if (selected.GetType() == typeof(DrawText))
                    {
                        Layer layer = drawArea.LayerMng.GetLayerByID(selected.LayerID);
                        if (layer.LayerInternal)
                        {
                            ContextMng.AddLayerInternal(drawArea.ClipMng.IsClipDataAvailable, layer.IsTable());
                        }
                        else
                        {
                            ContextMng.AddDrawText((DrawText)selected, drawArea.ClipMng.IsClipDataAvailable);
                        }
                    }
                    else if (drawArea.LayerMng.IsEntitySelected(typeof(DrawPoint)))
                    {
                        ContextMng.AddDrawPoint(drawArea.ClipMng.IsClipDataAvailable);
                    }
                    else
                    {
                        ContextMng.AddEntity(drawArea.ClipMng.IsClipDataAvailable);
                    }
                }
                else if (selected != null)
                {
                    Layer layer = drawArea.LayerMng.GetLayerByID(selected.LayerID);
                    if (layer.LayerInternal)
                    {
                        ContextMng.AddLayerInternal(drawArea.ClipMng.IsClipDataAvailable, false);
                    }
                    else
                    {
                        ContextMng.AddLayer(drawArea.ClipMng.IsClipDataAvailable);
                    }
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
                    result = false;
                }


                if (result)
                {
                    AddFormSwitch(drawArea, ContextMng.LoadContextKeys(drawArea, Switches));
                }
            }
            base.OnMouseContext(drawArea, e);
        }
        #endregion

        #region [ DRAWING SUPPORT ]

        #region [ES OBJECT SNAP]

        //ToolObject family
        protected bool IsOrthoSnapActive(DrawAreaControl drawArea, PointD lineStartPoint, double dst, ref double brg)
        {
            // With ortho snapping on, GetSnapBearing gives the nearest ortho bearing and a flag
            // saying whether brg is within tolerance. The snap is taken only when the snap manager
            // also finds it in range at factor 1.0, and then brg is replaced. Otherwise false is
            // returned and brg is left as it was.
            if (this.App.PgmSet.SnapOrtho)
            {
                bool brgSnap = false;
                double orthoBrg = this.App.PgmSet.GetSnapBearing(brg, CommonSettings.CSconstants.ORTHO_SNAP_BEARING_TOLERANCE, ref brgSnap);
                if (brgSnap && drawArea.DcmMng.IsSnapInRange(lineStartPoint, brg, orthoBrg, dst, 1.0))
                {
                    brg = orthoBrg;
                    return true;
                }
            }
            return false;
        }

        protected override void AddSnapCanditate(uint ptno)
        {
            // Does nothing until a subclass creates SnapCanditates. Entries map point numbers to
            // stamps. While more than 7 are held, the oldest entry whose stamp is below
            // nextSnapCounter minus 7 is removed, and the loop stops when none is that old. The
            // point is then added or restamped. Example: counter 20 and eight entries stamped 10
            // to 17 give an expiry of 13; stamp 10 is removed, the loop ends at 7 entries, and the
            // new point is added with stamp 20, leaving 8. Errors are written to the console, not
            // thrown.
            if (SnapCanditates == null)
            {
                return;
            }
            try
            {
                int expire = nextSnapCounter - 7;
                while (SnapCanditates.Count > 7)
                {
                    uint rem = 0;
                    int min = nextSnapCounter;
                    foreach (uint pno in SnapCanditates.Keys)
                    {
                        if (SnapCanditates[pno] < expire && SnapCanditates[pno] < min)
                        {
                            rem = pno;
                            min = SnapCanditates[pno];
                        }
                    }
                    if (rem == 0)
                    {
                        break;
                    }
                    SnapCanditates.Remove(rem);
                }
                if (!SnapCanditates.ContainsKey(ptno))
                {
                    SnapCanditates.Add(ptno, nextSnapCounter++);
                }
                else
                {
                    SnapCanditates[ptno] = nextSnapCounter++;
                }
            }
            catch(Exception err)
            {
                this.App.PgmSet.ConsoleMng.WriteLine(" Snap Error - AddSnapCanditate: "+err.Message);
            }
        }

        protected double FindSnapTangentFromArcOrLine(DrawAreaControl drawArea, PointD lineStartPoint, PointD lineEndPoint, double brg, double dst, double factor)
		{
			// Same search without a results object, so only ToolSnap and lineEndPoint report the
			// outcome.
			return FindSnapTangentFromArcOrLine(drawArea, lineStartPoint, lineEndPoint, brg, dst, factor, null);
		}

        protected double FindSnapTangentFromArcOrLine(DrawAreaControl drawArea, PointD lineStartPoint, PointD lineEndPoint, double brg, double dst, double factor, SnapResults snapRes)
        {
            // Tries each line or tangent bearing found near lineEndPoint within the inflated snap
            // handle. The user's bearing is pulled toward each one with the ortho tolerance times
            // factor truncated to int, so a factor of 1.5 acts as 1. A pull is accepted if it
            // lands on the snap bearing and is in range in either direction; a result more than 45
            // degrees from brg is turned by 180 degrees. The first acceptance wins: lineEndPoint
            // is rebuilt from lineStartPoint along that bearing at the original distance, and
            // ToolSnap becomes LineSnap or TangentSnap. The returned distance is dst unchanged.
            double distance = dst, beraing = brg, snapBrg = 0;
            ToolSnap = DrawAreaControl.DrawToolSnapType.NoSnap;
			Rectangle snapRect = drawArea.DcmMng.GetDrawnSnapHandleRectangleInflated(lineEndPoint);
            SnapAttribute[] snaps = drawArea.GetLineArcTangentBearings(lineStartPoint, lineEndPoint, snapRect);
            if (snaps != null && snaps.Length > 0)
            {
                bool snapped = false;
                bool fromLine = true;
                foreach (SnapAttribute snap in snaps)
                {
                    snapBrg = snap.brg;
                    beraing = this.App.PgmSet.GetSnapBearing(brg, snapBrg, CommonSettings.CSconstants.ORTHO_SNAP_BEARING_TOLERANCE * (int)factor);
                    if (SurveyMaths.issamebearing(snapBrg, beraing))
                    {
                        if (drawArea.DcmMng.IsSnapInRange(lineStartPoint, brg, beraing, dst, factor) ||
                            drawArea.DcmMng.IsSnapInRange(lineStartPoint, brg, SurveyMaths.degrees(beraing + 180), dst, factor))
                        {
                            snapped = true;
                            fromLine = snap.FromLine;
                            if (!SurveyMaths.WithinToleranceDegrees(45, beraing, brg))
                            {
                                beraing = SurveyMaths.degrees(beraing + 180);
                            }
                        }
                    }
                    if (snapped)
                    {
                        break;
                    }
                }
                if (snapped)
                {
                    lineEndPoint.Copy(lineStartPoint);
                    SurveyMaths.traverse(beraing, distance, lineEndPoint);
                    if (fromLine)
                    {
                        ToolSnap = DrawAreaControl.DrawToolSnapType.LineSnap;
                    }
                    else
                    {
                        ToolSnap = DrawAreaControl.DrawToolSnapType.TangentSnap;
                    }
                    lineEndPoint.Copy(lineStartPoint);
                    SurveyMaths.traverse(beraing, distance, lineEndPoint);
                    if (snapRes != null)
                    {
                        // When a results object is given, the snap and the moved end point are
                        // recorded in it.
                        snapRes.AddSnap(new SnapAttribute(lineStartPoint, beraing, ToolSnap));
                        snapRes.ClickPoint.Copy(lineEndPoint);
                    }
                }
            }
            return distance;

        }

        protected double FindSnapTangentToArc(DrawAreaControl drawArea, PointD lineStartPoint, PointD lineEndPoint,
            double brg, double dst, double factor, SnapResults snapRes)
        {
            // Saves ToolSnap and restores it when no arc snap is found, so an earlier snap
            // survives. For a point on an arc edge, the bearing is pulled toward the reverse of
            // the edge bearing endbrg and flipped 180 degrees when more than 45 degrees from brg.
            // A hit sets ArcSnap and Snapped on snapRes, which must then not be null. A miss
            // restores lineEndPoint from the copy taken on entry, undoing any change IsOnArcEdge
            // made to it. Returns dst unchanged.
            double distance = dst, beraing = brg, endbrg = 0;
            DrawAreaControl.DrawToolSnapType olds = ToolSnap;
            ToolSnap = DrawAreaControl.DrawToolSnapType.NoSnap;
            PointD endpoint = new PointD(lineEndPoint);
            if (drawArea.IsOnArcEdge(lineStartPoint, lineEndPoint, ref endbrg, false))
            {
                bool snapped = false;
                double tnt = SurveyMaths.degrees(endbrg - 180);
                beraing = this.App.PgmSet.GetSnapBearing(beraing, tnt, CommonSettings.CSconstants.ORTHO_SNAP_BEARING_TOLERANCE * (int)factor);
                if (SurveyMaths.issamebearing(tnt, beraing))
                {
                    snapped = true;
                    if (!SurveyMaths.WithinToleranceDegrees(45, beraing, brg))
                    {
                        beraing = SurveyMaths.degrees(beraing + 180);
                    }
                }
                if (snapped)
                {
                    ToolSnap = snapRes.ToolSnap = snapRes.ToolSnap = DrawAreaControl.DrawToolSnapType.ArcSnap;
                    snapRes.Snapped = true;
                }
                else
                {
                    lineEndPoint.Copy(endpoint);
                }
            }
            if (ToolSnap == DrawAreaControl.DrawToolSnapType.NoSnap)
            {
                ToolSnap = olds;
            }
            return distance;
        }

        protected bool FindSnapFirstPoint(DrawAreaControl drawArea, SnapResults snapRes)
        {
            // Ortho reference off, tracker updated.
            return FindSnapFirstPoint(drawArea, snapRes, false, true);
        }

        protected bool FindSnapFirstPoint(DrawAreaControl drawArea, SnapResults snapRes, bool orthoSnap)
        {
            // Tracker updated.
            return FindSnapFirstPoint(drawArea, snapRes, orthoSnap, true);
        }

        /// <summary>
        /// Snap to Mid Point, Segment near, Line, Ortho and Perpendicular
        /// </summary>
        protected bool FindSnapFirstPoint(DrawAreaControl drawArea, SnapResults snapRes, bool orthoSnap, bool updateTracker)
        {
            // Tries midpoint, line edge, arc edge, ortho and perpendicular snaps in that order,
            // each later kind only while snapRes is not yet marked Snapped. Ortho and
            // perpendicular results are moved points recorded in snapRes. The final point is
            // computed only when updateTracker is set. Returns true when any stage hit.
            bool snap = false;
            ToolSnap = DrawAreaControl.DrawToolSnapType.NoSnap;
            double len = drawArea.DcmMng.GetAdjustedSnapHandleWorldWidth();
            Rectangle snapRect = drawArea.DcmMng.GetDrawnSnapHandleRectangleInflated(snapRes.ClickPoint);
            if (this.App.PgmSet.GetViewSettings.SnapMid)
            {
                snap = drawArea.SnapToMidPoint(ref snapRes.ClickPoint, snapRect, snapRes.AllowArcCentres);
                if (snap)
                {
                    snapRes.Snapped = true;
                    ToolSnap = snapRes.ToolSnap = snapRes.ToolSnap = DrawAreaControl.DrawToolSnapType.MidpointSnap;
                }
            }
            snapRes.OrthoBearing = -1; //ortho procrastinates for last options due to performance - and ortho is won over referred lines.
            if (!snap && this.App.PgmSet.SnapLines)
            {
                snap = drawArea.SnapToLineEdges(snapRes, snapRect)!=0;
                if (snap)
                {
                    ToolSnap = snapRes.ToolSnap;
                }
            }
            // snap is re-read from the results, so the midpoint and line edge outcomes count only
            // through snapRes.Snapped.
            snap = snapRes.Snapped;
            //arcs next as perfomance is improved when not in line edge mode
            if (!snapRes.Snapped && this.App.PgmSet.SnapTangent && !this.App.PgmSet.SnapLines)
            {
                // A return of 2 from the edge search marks an arc hit. With orthoSnap set, the
                // start point is passed as the reference for the bearing.
                if (drawArea.SnapToLineEdges(ref snapRes.ClickPoint, snapRect, orthoSnap ? startPoint : null, snapRes.OrthoBearing) == 2)
                {
                    snap = true;
                    ToolSnap = DrawAreaControl.DrawToolSnapType.ArcSnap;
                }
            }
            bool hitPerp = false;
            bool hitOrtho = false;
            double orthod = 0;
            PointD trialPoint = new PointD(snapRes.ClickPoint);
            // trialPoint is reset to the click point before each try, so the tries do not build on
            // one another. The ultimate start point is tried first, then every snap candidate;
            // each hit adds its own snap, and the loop does not stop at the first one.
            if (!snapRes.Snapped && this.App.PgmSet.SnapOrtho)
            {
                if (snapRes.UseUltimateStartPoint)
                {
                    trialPoint.Copy(snapRes.ClickPoint);
                    double distance = drawArea.LayerMng.FindNearestPerpendicularPointDistance(len, ref trialPoint, ref hitOrtho, ref orthod,
                        snapRes.UltimateStartPoint.X, snapRes.UltimateStartPoint.Y);
                    if (hitOrtho)
                    {
                        ToolSnap = DrawAreaControl.DrawToolSnapType.OrthoSnap;
                        snapRes.Traverse(trialPoint, distance, orthod);
                        snapRes.AddSnap(new SnapAttribute(trialPoint, distance, ToolSnap));
                        snap = true;
                    }
                }
                if (SnapCanditates != null && SnapCanditates.Count > 0)
                {
                    foreach (uint ptno in SnapCanditates.Keys)
                    {
                        trialPoint.Copy(snapRes.ClickPoint);
                        double distance = drawArea.LayerMng.FindNearestPerpendicularPointDistance(len, ref trialPoint, ref hitOrtho, ref orthod, ptno);
                        if (hitOrtho)
                        {
                            ToolSnap = DrawAreaControl.DrawToolSnapType.OrthoSnap;
                            snapRes.Traverse(trialPoint, distance, orthod);
                            snapRes.AddSnap(new SnapAttribute(trialPoint, distance, ToolSnap));
                            snap = true;
                        }
                    }
                }
            }
            // Perpendicular snaps look for feet from the snap candidates. With no start point, or
            // when the foot coincides with it, the click point is moved straight to the foot.
            // Otherwise the final point is worked out from start, click and foot, and an ortho
            // snap on the start bearing may be added as well.
            if (!snapRes.Snapped && this.App.PgmSet.SnapPerp)
            {

                trialPoint.Copy(snapRes.ClickPoint);
                double distance = drawArea.LayerMng.FindNearestPerpendicularDistance(len, ref trialPoint, ref hitPerp, ref orthod, SnapCanditates);
                if (hitPerp)
                {
                    ToolSnap = DrawAreaControl.DrawToolSnapType.PerpendicularSnap;
                    double beraing = 0;
                    if (startPoint == null || trialPoint.IsEqual(startPoint))
                    {
                        snapRes.Traverse( trialPoint, distance, orthod);
                        snapRes.AddSnap(new SnapAttribute(trialPoint, distance, ToolSnap));
                    }
                    else
                    {
                        SurveyMaths.polar(snapRes.ClickPoint, startPoint, ref beraing, ref orthod);
                        snapRes.AddSnap(new SnapAttribute(trialPoint, distance, ToolSnap));
                        snapRes.CalculateFinalPoint(startPoint, snapRes.ClickPoint, trialPoint, distance, len);
                        if (this.App.PgmSet.SnapOrtho)
                        {
                            hitOrtho = IsOrthoSnapActive(drawArea, startPoint, orthod, ref beraing);
                            if (hitOrtho)
                            {
                                snapRes.AddSnap(new SnapAttribute(startPoint, beraing, DrawAreaControl.DrawToolSnapType.OrthoSnap));
                            }
                        }
                    }
                }
            }
            // With updateTracker set, the results' final point is computed, and ToolSnap follows
            // it when that succeeds.
            if (updateTracker && snapRes.CalculateFinalPoint(drawArea, true, updateTracker, len))
            {
                ToolSnap = snapRes.ToolSnap;
            }
            return snap || hitPerp || hitOrtho;
        }

        //LineObject support
        protected void FindSnapSecondPoint(DrawAreaControl drawArea, uint fromPointNo, JaltaRa.PointI screenPoint, SnapResults snapRes)
        {
            // Snaps are cleared on each call. Snapping runs only for IsDGS tools or when a new
            // point is selected. The start point comes from startPoint, replaced by the current
            // entity's first point when one exists. With a new point selected, first-point snaps,
            // then tangent snaps, then the private second-point snaps run, each only while nothing
            // has snapped. The tracker line is drawn whenever a current entity exists, snapped or
            // not.
            snapRes.ClearSnaps();
            double len = drawArea.DcmMng.GetAdjustedSnapHandleWorldWidth();
            if (IsDGS || IsNewPointSelected(drawArea))
            {
                // A new PointD is built, so the Copy below changes the results' start point and
                // not startPoint.
                snapRes.LineStartPoint = new PointD(startPoint);
                if (CurrentEntity != null)
                {
                    snapRes.LineStartPoint.Copy(CurrentEntity.GetPointD(0));
                }
                double brg = 0, dst = 0;
                SurveyMaths.polar(snapRes.ClickPoint, snapRes.LineStartPoint, ref brg, ref dst);
                if (IsNewPointSelected(drawArea))
                {
                    snapRes.OrthoBearing = -1;
                    FindSnapFirstPoint(drawArea, snapRes, false, false);
                    if (!snapRes.Snapped && this.App.PgmSet.SnapTangent)
                    {
                        FindSnapTangentFromArcOrLine(drawArea, snapRes.LineStartPoint, snapRes.ClickPoint, brg, dst, 1.0, snapRes);
                        if (!snapRes.IsSnapActive(DrawAreaControl.DrawToolSnapType.TangentSnap))
                        {
                            FindSnapTangentToArc(drawArea, snapRes.LineStartPoint, snapRes.ClickPoint, brg, dst, 1.0, snapRes);
                        }
                    }
                    if (!snapRes.Snapped)
                    {
                        if (this.App.PgmSet.SnapOrtho || this.App.PgmSet.SnapPerp || this.App.PgmSet.SnapLines)
                        {
                            FindSnapSecondPoint(drawArea, fromPointNo, snapRes);
                        }
                    }
                }
                // The final point is computed without a tracker update but with the third flag
                // true; ToolSnap follows the results when that succeeds.
                if (snapRes.CalculateFinalPoint(drawArea, false, true, len))
                {
                    ToolSnap = snapRes.ToolSnap;
                }
                SetDGSReadouts(drawArea, snapRes.LineStartPoint, snapRes.ClickPoint);
            }
            if (CurrentEntity != null)
            {
                TrackerDrawLineMouseMove(drawArea, screenPoint, ref snapRes.ClickPoint, fromPointNo, clickPointNos[1]);
            }
        }

        //LineObject support
        private double FindSnapSecondPoint(DrawAreaControl drawArea, uint fromPointNo, SnapResults snapRes)
        {
            // Works from the bearing and distance between the line start and the click. An ortho
            // bearing is tried first. Then a perpendicular to a line is sought, from start to
            // click and, if that misses, in the reverse direction; a perpendicular hit replaces
            // both bearing and distance. With line snapping on, FindSnapFirstPoint runs with the
            // chosen bearing as OrthoBearing. Unless a line snap takes over, an ortho or
            // perpendicular hit moves the click point from the start along that bearing and
            // distance. Returns the bearing used.
            double brg = 0, dst = 0, distance;
            bool snap = false, hitOrtho = false, hitPerp = false, lineSnap = false;
            SurveyMaths.polar(snapRes.ClickPoint, snapRes.LineStartPoint, ref brg, ref dst);
            double orthoBrg = brg;
            // The assignment inside the condition records the ortho result in hitOrtho.
            if (hitOrtho = IsOrthoSnapActive(drawArea, snapRes.LineStartPoint, dst, ref orthoBrg))
            {
                snapRes.AddSnap(new SnapAttribute(snapRes.LineStartPoint, orthoBrg, DrawAreaControl.DrawToolSnapType.OrthoSnap));
            }
            double orthodst = dst, portho = orthoBrg;
            double len = drawArea.DcmMng.GetAdjustedSnapHandleWorldWidth();
            if (this.App.PgmSet.SnapPerp)
            {
                distance = orthodst; portho=orthoBrg;
                distance = drawArea.LayerMng.FindNearestPerpDistanceToLine(fromPointNo, snapRes.LineStartPoint, snapRes.ClickPoint, len, ref hitPerp, ref portho, false);
                if (hitPerp)
                {
                    snapRes.AddSnap(new SnapAttribute(snapRes.LineStartPoint, portho, DrawAreaControl.DrawToolSnapType.PerpendicularSnap));
                    snap = hitOrtho = true;
                    orthodst = distance;
                    orthoBrg = portho;
                }
                else
                {
                    distance = drawArea.LayerMng.FindNearestPerpDistanceToLine(fromPointNo, snapRes.ClickPoint, snapRes.LineStartPoint, len, ref hitPerp, ref portho, true);
                    if (hitPerp)
                    {
                        snapRes.AddSnap(new SnapAttribute(snapRes.LineStartPoint, portho, DrawAreaControl.DrawToolSnapType.PerpendicularSnap));
                        snap = hitOrtho = true;
                        orthodst = distance;
                        orthoBrg = portho;
                    }
                }
            }
            if (this.App.PgmSet.SnapLines)
            {
                ToolSnap = DrawAreaControl.DrawToolSnapType.NoSnap;
                // The chosen bearing reaches the line-edge search through the results, as a float.
                snapRes.OrthoBearing = (float)orthoBrg;
                FindSnapFirstPoint(drawArea, snapRes, true, false);
                if (ToolSnap != DrawAreaControl.DrawToolSnapType.NoSnap)
                {
                    lineSnap = true;
                }
            }
            if ((hitOrtho || snap) && !lineSnap)
            {
                snapRes.Traverse( snapRes.LineStartPoint, orthoBrg, orthodst);
            }
            return orthoBrg;
        }
        /// <summary>
        /// Used during Trim/Extend
        /// </summary>
        public bool IsPointValidSelection(DrawAreaControl drawArea, uint ptno)
        {
            // Outside IsDGS, or for point 0, every point is accepted. In IsDGS a point found on
            // file at 0,0 is rejected, and an unknown number is accepted.
            if(IsDGS && ptno!=0)
            {
                MCfilept mcf = drawArea.MCDMng.GetFilePoint(ptno);
                if (mcf != null)
                {
                    if(mcf.IsSamePoint(0, 0))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        #endregion


        protected void ClearContextKeys(DrawAreaControl drawArea)
        {
            // Never creates a context manager; keys are cleared only when one already exists.
            if (StartContext(false))
            {
                ContextMng.ClearContextKeys(drawArea, Switches);
            }
        }

        protected void StartContext()
        {
            StartContext(true);
        }

        protected bool StartContext(bool force)
        {
            // Creates ContextMng on first use when force is set; returns whether one exists.
            if (ContextMng == null && force)
            {
                ContextMng = new ToolContextManager();
            }
            return ContextMng != null;
        }

        public override void OnSelectionContext(DrawAreaControl drawArea, MouseEventArgs e)
        {
            // Adds one item per selected entity, counting them in ix. The menu is shown only when
            // at least one item was added, 10 pixels right of the click. It goes through
            // base.OnMouseContext, so this class's pointer menu items are not added. ToggleSwitch
            // later rebuilds the item strings by walking selectionObjects with its own counter
            // from 0. Context keys are cleared once the menu call returns.
            StartContext();
            int ix = 0;
            ContextMng.AddContextItems(drawArea, selectionObjects.GetAllEntities(), ref ix);
            if (ix > 0)
            {
                SkipMouseErrorMessage = true;
                AddFormSwitch(drawArea, ContextMng.LoadContextKeys(drawArea, Switches));
                base.OnMouseContext(drawArea, new MouseEventArgs(e.Button, e.Clicks, e.X + 10, e.Y, e.Delta));
            }
            ClearContextKeys(drawArea);
        }

        public override void RelaySingleSelection(DrawAreaControl drawArea, Entity obj)
        {
            // Only a DrawPoint is relayed, as one-element arrays of its layer name and its point
            // number.
            if (ValidInputForm() && obj.GetType() == typeof(DrawPoint))
            {
                string[] layers = new string[] { drawArea.LayerMng.GetLayerName(obj.LayerID) };
                string[] points = new string[] { obj.GetPointNo(0).ToString() };
                InputForm.SetExtraData("Layers", layers);
                InputForm.SetExtraData("Points", points);
            }
        }

        public override void RelayObjectSelection(DrawAreaControl drawArea, Entity obj)
        {
            // Posts the point number as postback data and raises a mouse-up with no button at 0,0,
            // so the tool's OnMouseUp picks the number up as if the point had been clicked.
            if (obj.GetType() == typeof(DrawPoint))
            {
                drawArea.SetPostBackData(new string[] { "RelayObjectSelection", obj.GetPointNo(0).ToString() });
                this.OnMouseUp(drawArea, new MouseEventArgs(MouseButtons.None, 1, 0, 0, 0));
            }
        }

        public override void RelaySelections(DrawAreaControl drawArea, string what)
        {
            // Only all and points are relayed: the selected layer names, and the selected point
            // numbers as range strings. Those numbers are SortedList keys and so come in ascending
            // order. Any exception is swallowed.
            try
            {
                if (what == "all" || what == "points")
                {
                    if (ValidInputForm())
                    {
                        InputForm.SetExtraData("Layers", drawArea.LayerMng.GetSelectedLayerNames(what));
                        System.Collections.SortedList selection = drawArea.LayerMng.GetSelectedPointNumbers();
                        InputForm.SetExtraData("Points", Utility.GetPointNumberRangeStrings(selection.Keys.GetEnumerator()));
                    }
                }
            }
            catch
            {
            }
        }

		public override void TrackerUpdate(DrawAreaControl drawArea, PlotSheetTracker plot)
		{
			// Draws the plot layout as guide lines: one outline per sheet of a rows-by-cols grid,
			// offset by the overlap, optionally rotated about the plot origin, with an optional
			// north point on each sheet. The outline comes from the title block's window, a flat
			// list of east and north pairs. When that window is empty, it comes from the printer's
			// printable area or is a degenerate outline. Each sheet's first corner is added to
			// plot.origins as an east, north pair.
			CommonSettings.CurrentSettingsPlot settingsPlot = this.App.PgmSet.GetPlotSettings;
			CommonSettings.CurrentSettingsPrinter settingsPrinter = this.App.PgmSet.GetPrinterSettings;
			plot.origins.Clear();
			// Bounds start at opposite extremes, so the points replace them.
			double maxE = -99999999.0, maxN = -99999999.0
				, minE = 99999999.0, minN = 99999999.0
				, nx = 0, ny = 0, endx = 0, endy = 0, thisE = 0, thisN = 0;
			int nextE = 0;
			double scale = plot.scale;
			double dummyScale = 1;
			// Overlap is plot.lap divided by MILLIMETRE_CONVERT and multiplied by the plot scale,
			// putting it in the same units as the scaled sheet points.
			float overlap = (plot.lap / (float)drawArea.MILLIMETRE_CONVERT) * (float)plot.scale; //these should be absolute
            int windowPointsCount = 0;
            JaltaRa.PointW origin = new JaltaRa.PointW(plot.OriginPoint);
			TrackerReset(drawArea);
            if (ValidInputForm())
			{
                // Without a form, plot.ttl keeps whatever title block it already held.
                plot.ttl = (ListTitleBlock)InputForm.GetListEntity("TitleBlock");
			}
            if (plot.ttl != null)
            {
                // A title block whose key matches clearKey has its window cleared, so the outline
                // is rebuilt below from the printer or the extents. The whole area is always
                // rebuilt: its window kept from an earlier plot holds that plot's paper.
                if (plot.ttl.Key == plot.clearKey || plot.ttl.WholeArea)
                {
                    plot.ttl.WindowPoints.Clear();
                }
                else
                {
                    // A kept window is measured and shifted so that it starts at zero.
                    windowPointsCount = plot.ttl.WindowPoints.Count;
                    plot.ttl.ShiftToZeroOrigin();
                }
            }
            float rows, cols;
            if (windowPointsCount == 0)
			{
				if (plot.ttl != null && plot.ttl.WholeArea)
				{
                    plot.clearKey = 0; //As if the user cleared it, this makes it look like queued refresh.
                    plot.GetPrinterSettings(drawArea);
                    if (drawArea.PrintMng.plotError)
                    {
                        plot.cols = cols = 1; plot.rows = rows = 1;
                        plot.clearKey = 0;
                        windowPointsCount = 8; //four points
                        PointD[] twod = new PointD[windowPointsCount / 2];
                        for (int j = 0; j < twod.Length; j++)
                        {
                            twod[j] = new PointD();
                        }
                        for (int j = 0; j < twod.Length; j++)
                        {
                            plot.ttl.WindowPoints.Add(twod[j].X);
                            plot.ttl.WindowPoints.Add(twod[j].Y);
                        }
                    }
                    else
                    {
                        // The printable area's size fills corners 1 to 3, giving the order (0,0),
                        // (W,0), (W,H), (0,H), with width and height swapped for landscape.
                        // Example: a portrait width of 827 becomes 827 times 0.000254, about
                        // 0.21006, as the X of corners 1 and 2.
                        RectangleF rect = plot.printerPageSettings.PrintableArea;
                        windowPointsCount = 8; //four points
                        PointD[] twod = new PointD[windowPointsCount / 2];
                        for (int j = 0; j < twod.Length; j++)
                        {
                            twod[j] = new PointD();
                        }
                        if (settingsPrinter.IsLandscape)
                        {
                            twod[1].X = rect.Height; twod[2].X = rect.Height;
                            twod[2].Y = rect.Width; twod[3].Y = rect.Width;
                        }
                        else
                        {
                            twod[1].X = rect.Width; twod[2].X = rect.Width;
                            twod[2].Y = rect.Height; twod[3].Y = rect.Height;
                        }
                        dummyScale = 0.000254;
                        for (int j = 0; j < twod.Length; j++)
                        {
                            plot.ttl.WindowPoints.Add(twod[j].X * dummyScale);
                            plot.ttl.WindowPoints.Add(twod[j].Y * dummyScale);
                        }
                    }
				}
				else if (plot.ttl != null && plot.ttl.DXF_Extents)
				{
                    // DXF extents use a single sheet and four corners, all at 0,0.
                    plot.cols = cols = 1; plot.rows = rows = 1;
                    plot.clearKey = 0;
                    windowPointsCount = 8; //four points
                    PointD[] twod = new PointD[windowPointsCount / 2];
                    for (int j = 0; j < twod.Length; j++)
                    {
                        twod[j] = new PointD();
                    }
                    for (int j = 0; j < twod.Length; j++)
                    {
                        plot.ttl.WindowPoints.Add(twod[j].X);
                        plot.ttl.WindowPoints.Add(twod[j].Y);
                    }
				}
				else
				{
					// Any other title block, or none, raises an error; windowPointsCount stays 0,
					// so no outline is drawn.
					ToolError(1, PDN_Resources.GetString("mc.Error.Bad.Title.Block.Text"));
				}
			}
			if (windowPointsCount > 0) //Can be modified within ToolError above.
			{
                // In this method windowPointsCount becomes positive only in branches where
                // plot.ttl is non-null.
                plot.ttl.GreyScale = (plot.greyScale == "Y");
				plot.ttl.BlackWhite = (plot.bw == "Y");
                PointD[] twod = new PointD[windowPointsCount / 2];
                PointD[] twod0 = new PointD[windowPointsCount / 2];
				// Pairs are read as east at i-1 and north at i, and multiplied by the plot scale.
				// Example: scale 500 turns the pair (0.2, 0.1) into (100, 50).
				for (int i = 1; i < windowPointsCount; i += 2)
				{
					thisE= plot.ttl.WindowPoints[i - 1];
					thisN = plot.ttl.WindowPoints[i];
					PointD p2d = new PointD(thisE * scale, thisN * scale);
					twod[nextE] = p2d;
					nextE ++;
				}
				//scale affects points - rotation does not
                for (int j = 0; j < nextE; j++)
                {
                    // twod0 keeps an unrotated copy, and every sheet's corners are rebuilt from
                    // it.
                    twod0[j] = new PointD(twod[j].X, twod[j].Y);
                    thisE = twod[j].X;
                    thisN = twod[j].Y;
                    if (thisE > maxE) { maxE = thisE; }
                    else if (thisE < minE) { minE = thisE; }
                    if (thisN > maxN) { maxN = thisN; }
                    else if (thisN < minN) { minN = thisN; }
                }
				// Sheet width and height come from the spread of the scaled corners.
				plot.width = (float)(maxE - minE);
				plot.height = (float)(maxN - minN);
                Base.MatrixManager matrix = null;
                if (!SurveyMaths.iszero(plot.rotation))
                {
                    // The matrix is built only for a non-zero rotation, about 0,0.
                    matrix = Platform.GetMatrixManager(0, 0, plot.rotation, true);
                }
				for (int rowno = 0; rowno < (int)plot.rows; rowno ++)
				{
					for (int colno = 0; colno < (int)plot.cols; colno ++)
					{
						bool moveTo = false;
						if (!SurveyMaths.iszero(plot.rotation))
						{
                            // Rotation is applied to corners already shifted for this column and
                            // row, so the whole grid turns about the plot origin rather than each
                            // sheet about its own corner.
                            double[] points = new double[nextE * 2];
                            int h = 0;
                            for (int j = 0; j < nextE; j++)
                            {
                                points[h] = twod[j].X;
                                h++;
                                points[h] = twod[j].Y;
                                h++;
                            }
                            matrix.TransformPoints(ref points);
                            h = 0;
                            for (int j = 0; j < nextE; j++)
                            {
                                twod[j].X = points[h];
                                h++;
                                twod[j].Y = points[h];
                                h++;
                            }
                        }
                        // The first corner of each sheet, after rotation, is stored as that
                        // sheet's origin.
                        plot.origins.Add(origin.e + twod[0].X);
                        plot.origins.Add(origin.n + twod[0].Y);
                      
                        for(int j=0;j<nextE;j++)
                        {
                            if (moveTo)
                            {
                                nx = twod[j].X;
                                ny = twod[j].Y;
                                DrawLine guideLine = new DrawLine(drawArea, origin.e + thisE, origin.n + thisN, (origin.e + nx), (origin.n + ny));
                                guideLine.SetId(drawArea);
                                guideLine.AddNewGuideObject();
                                thisE = nx; thisN = ny;
                                if (j == nextE - 1)
                                {
                                    DrawLine guideLine2 = new DrawLine(drawArea, origin.e + thisE, origin.n + thisN, (origin.e + endx), (origin.n + endy));
                                    guideLine2.SetId(drawArea);
                                    guideLine2.AddNewGuideObject();

                                }
                            }
                            else
                            {
                                endx = thisE = twod[j].X;
                                endy = thisN = twod[j].Y;
                                moveTo = true;
                            }
                        }
						//print north point?
						if (settingsPlot.PlotNorthPoint)
						{
                            File_MCD.MCsymbolfile symNorthPoint = null;
                            // The title block's own symbol is used when that setting is on and the
                            // block has one. Otherwise the named symbol is used; it is cached in
                            // plot.NorthPoint and fetched again only when the configured name
                            // differs.
                            if (settingsPlot.NorthPointFromTitleBlock && plot.ttl.NorthPointSymbol != null)
                            {
                                symNorthPoint = plot.ttl.NorthPointSymbol;
                            }
                            else if (!settingsPlot.NorthPointFromTitleBlock)
                            {
                                if (plot.NorthPoint != null && settingsPlot.NorthPointName == plot.NorthPoint.name)
                                {
                                    symNorthPoint = plot.NorthPoint;
                                }
                                else if (!string.IsNullOrEmpty(settingsPlot.NorthPointName))
                                {
                                    symNorthPoint = plot.NorthPoint = drawArea.SymMng.GetSymbol(MC_Constants.SymbolType.Symbol, settingsPlot.NorthPointName);
                                }
                            }
                            if (symNorthPoint != null)
							{
								double e1, n1, be, br;
								// A reset measures the insert point against the plot origin,
								// removes the plot rotation from the bearing, and stores the
								// offset as fractions of sheet width and height in both the local
								// and the application settings. This happens once per reset.
								if (plot.resetNorthPoint)
								{
									e1 = 0; n1 = 0; be = 0; br = 0;
                                    SurveyMaths.polar(plot.northInsertPoint.X, plot.northInsertPoint.Y, origin.e, origin.n, ref be, ref br);
									be -= plot.rotation;
									SurveyMaths.coord(be, br, ref e1, ref n1);
                                    // 1 / (width / e) equals e / width; example: width 200 and e
                                    // 50 give 0.25.
                                    settingsPlot.SetNorthPointOffsetPercentage(1d / (plot.width / e1), 1d / (plot.height / n1));
                                    this.App.PgmSet.GetPlotSettings.SetNorthPointOffsetPercentage(settingsPlot.NorthPointOffsetE, settingsPlot.NorthPointOffsetN);
									plot.ttl.NorthPointLocation.Copy(0, 0); //centre of first plot
                                    plot.resetNorthPoint = false;
								}
                                // The stored fractions are turned back into an offset on this
                                // sheet's size.
                                double offsetE = plot.width * settingsPlot.NorthPointOffsetE;
                                double offsetN = plot.height * settingsPlot.NorthPointOffsetN;
                                // The DXF Extents sheet has no size (its window is four corners at
                                // 0,0): 0/0 would store NaN, so its fractions are kept as they are.
                                if (plot.width > 0 && plot.height > 0)
                                {
                                    settingsPlot.NorthPointOffsetE = 1d / (plot.width / offsetE);
                                    settingsPlot.NorthPointOffsetN = 1d / (plot.height / offsetN);
                                }
                                plot.ttl.NorthPointLocation.X = 0;
                                plot.ttl.NorthPointLocation.Y = 0;
								if (!SurveyMaths.iszero(plot.rotation))
								{
									// The offset is rotated and shifted with the sheet before the
									// plot origin is added.
									matrix.TransformPointsAndShift(ref offsetE, ref offsetN);
								}
                                offsetE += origin.e; offsetN += origin.n;
                                // Symbol parts are added as guide objects at the plot scale
                                // divided by MCD_MILLIMETRE_CONVERT.
                                foreach (Entity part in drawArea.SymMng.GetDrawnEntities(symNorthPoint, new JaltaRa.PointD(offsetE, offsetN), (float)(scale / CommonSettings.CSconstants.MCD_MILLIMETRE_CONVERT)))
								{
									part.SetId(drawArea);
									part.AddNewGuideObject();
								}
							}
						}
						//draw next plot
						for (int j = 0; j < nextE; j++)
						{
							// Next column: corners move east from the unrotated base by the sheet
							// width less overlap, times the column count. Example: width 100,
							// overlap 5 and column 0 give an offset of 95.
							twod[j].X = twod0[j].X + (float)(plot.width - overlap) * (colno + 1); twod[j].Y = twod0[j].Y;
						}
					}//next col
					for (int j = 0; j < nextE; j++)
					{
						// Next row: the base itself moves north by height less overlap, so rows
						// accumulate, and the working corners restart from it.
						twod0[j].Y += (float)(plot.height - overlap);
						twod[j].X = twod0[j].X; twod[j].Y = twod0[j].Y;
					}
				}//next row
                // Warns when the overlap, converted back to paper size, is larger than the sheet's
                // width or height.
                if (plot.lap / drawArea.MILLIMETRE_CONVERT > plot.width / plot.scale ||
                    plot.lap / 1000.0 > plot.height / plot.scale)
				{
					DisplayMessage(drawArea, "mc.Error.Invalid.Plot.Lap");
				}
			}
			base.TrackerUpdate(drawArea, plot); //set the scale to map
		}
        #region [FIND ADD NEW WORLD POINT]

        /// <summary>
        /// Used in poly, segment objects and so forth
        /// </summary>
        public uint FindAddNewWorldPoint(DrawAreaControl drawArea, MCDManager MCDMng, double x, double y, NewEntityBase pointData, long layid)
        {
            // Uses the drawing area's own layer manager.
            return FindAddNewWorldPoint(drawArea, drawArea.LayerMng, MCDMng, x, y, pointData, layid);
        }

		/// <summary>
		/// Reuses the point at x,y when one exists; otherwise adds a new one with pointData's
		/// height, symbol, code and layer. In toolbar mode with duplicates allowed, a found point
		/// is not reused: a new point is added with layer id 0, and a message names both numbers.
		/// New points bump PointHits and join NewPointText unless IgnoreNewPoint is set. Found
		/// points may have their attributes or number overwritten. IgnoreNewPoint is reset on every
		/// call, so it covers a single point. Example: NewPointText grows from empty to 101, then
		/// to 101, 102.
		/// </summary>
		public uint FindAddNewWorldPoint(DrawAreaControl drawArea, LayerManager LayerMng,MCDManager MCDMng, double x, double y, NewEntityBase pointData, long layid)
		{
			//if z is defaulted via factory it says it means use the toolbar settings
            if (pointData.UseToolBar)
            {
                // Toolbar height has to be known before the point is looked up and stored.
                pointData.CalculateHeight(drawArea, x, y);
            }
			
			//save point if new point
			uint nPointNo = MCDMng.FindMCPoint(x, y); //only if not displaced !
			bool resetLayerKeyOnDuplicate= false;
			uint overwritePoint=0;
			if(nPointNo != 0 && pointData.UseToolBar && pointData.AllowDuplicatePoints())
			{
				resetLayerKeyOnDuplicate=true;
				overwritePoint=nPointNo;
				nPointNo = 0;
				layid = 0;
			}
            if (nPointNo == 0)
            {
                // PointHits counts new points only; CalcNewPointsSegmentLine uses it to decide
                // whether to commit.
                pointData.PointHits ++;
                pointData.SymbolIndex = 0; //new settings from toolbar
                if(pointData.UseToolBar || pointData.UseFieldCodeLayer)
                {
                    pointData.AddUpdateSymbol(drawArea, MC_Constants.SymbolType.Symbol);
                }
                // A requested next point number is set before adding, so the new point takes that
                // number.
                if (pointData.NextPointNo != 0)
				{
                    MCDMng.SetNextMCPointNo(pointData.NextPointNo);
				}
				nPointNo = AddNewWorldPoint(drawArea, LayerMng, MCDMng, x, y, pointData.GetHeight(), 
                    pointData.IsContourable(), pointData.SymbolIndex, pointData.GetCode(), 
                    pointData.GetFieldCodeLayer(layid), 0, pointData.UnSelect, true);
				if(!IgnoreNewPoint)
				{
					if(string.IsNullOrEmpty(NewPointText))
					{
						NewPointText=nPointNo.ToString();
					}
					else
					{
						NewPointText+=", "+nPointNo.ToString();
					}
				}
			}
			else
			{
				//referenced points or snapped
                pointData.SetPointData(x, y);
                // The returned number can differ from the found one when the point is renumbered.
                nPointNo = UpdatePointAttributes(drawArea, LayerMng, MCDMng, nPointNo, pointData, layid);
			}			
			if(resetLayerKeyOnDuplicate)
			{
				string error = PDN_Resources.GetString( "mc.Error.PointExistsAlready.Stored.Part1");
				DisplayStatusMessage(drawArea, "mc.Error.PointExistsAlready.Stored.Part2", string.Format(error, nPointNo, overwritePoint), true);
			}
			IgnoreNewPoint=false;
			return nPointNo;
		}

		public uint AddNewWorldPoint(DrawAreaControl drawArea, LayerManager LayerMng, MCDManager MCDMng, double x, double y, float z ,bool cont, string code) 
		{
            // No symbol, layer 0, no fixed number, unselected, and added to its layer.
            return AddNewWorldPoint(drawArea, LayerMng, MCDMng, x, y, z, cont, 0, code, 0, 0, true, true);
		}

        public uint FindAddNewWorldPoint(DrawAreaControl drawArea, LayerManager LayerMng, MCDManager MCDMng, double x, double y, string code) 
		{
			// Height defaults to NULLHeightWorld, on layer 0.
			return FindAddNewWorldPoint(drawArea, LayerMng, MCDMng, x, y, this.App.PgmSet.NULLHeightWorld, code, 0);
		}

		protected uint FindAddNewWorldPoint(DrawAreaControl drawArea, LayerManager LayerMng, MCDManager MCDMng, double x, double y, string code, Int64 layerid) 
		{
			// Height defaults to NULLHeightWorld.
			return FindAddNewWorldPoint(drawArea, LayerMng, MCDMng, x, y, this.App.PgmSet.NULLHeightWorld, code, layerid);
		}

		protected uint FindAddNewWorldPoint(DrawAreaControl drawArea, LayerManager LayerMng, MCDManager MCDMng, double x, double y, float z, string code, Int64 layerid) 
		{
			// Not contourable.
			return FindAddNewWorldPoint(drawArea, LayerMng, MCDMng, x, y, z, false, code, layerid);
		}

		protected uint FindAddNewWorldPoint(DrawAreaControl drawArea, LayerManager LayerMng, MCDManager MCDMng, double x, double y, float z, bool cont, string code, Int64 layerid) 
		{
			// Reuses a point at x,y without touching its attributes; only missing points are
			// added.
			uint nPointNo = MCDMng.FindMCPoint(x, y); //only if not displaced !
			if(nPointNo==0)
			{
				nPointNo=AddNewWorldPoint(drawArea, LayerMng, MCDMng, x, y, z, cont, 0, code, layerid, 0, true, true);
			}
			return nPointNo;
		}

        protected uint AddNewWorldPoint(DrawAreaControl drawArea, LayerManager LayerMng, MCDManager MCDMng, double x, double y, float z, bool contour, int symbol
            , string code, NewEntityBase pointData)
        {
            // Writes contour, z and code into pointData's defaults, refreshes height and symbol
            // from the toolbar when it is in use, applies a requested next number, then adds the
            // point on the layer given by GetFieldCodeLayer(0).
            pointData.DefaultContourable = contour;
            pointData.DefaultHeight = z;
            pointData.DefaultCode = code;
            pointData.SymbolIndex = 0; //new settings from toolbar
            if(pointData.UseToolBar)
            {
                pointData.CalculateHeight(drawArea, x, y);
                pointData.AddUpdateSymbol(drawArea, MC_Constants.SymbolType.Symbol);
            }
            if (pointData.NextPointNo != 0)
            {
                MCDMng.SetNextMCPointNo(pointData.NextPointNo);
            }
            return AddNewWorldPoint(drawArea, LayerMng, MCDMng, x, y, pointData.GetHeight(),
                pointData.IsContourable(), pointData.SymbolIndex, pointData.GetCode(),
                pointData.GetFieldCodeLayer(0), 0, pointData.UnSelect, true);
        }

        protected uint AddNewWorldPoint(DrawAreaControl drawArea, LayerManager LayerMng, MCDManager MCDMng, double x, double y, float z, bool contour, int symbol
            , string code, Int64 lid, uint nextpoint, bool unselect, bool PtAndLayer)
		{
			// An empty code falls back to DefaultStringPointCode. The point is saved to the point
			// file with nextpoint before it is added to a layer. With PtAndLayer it joins the
			// layer chosen by GetValidLayerIndex and also the MC layer. Returns the number the
			// saved point holds.
			if(string.IsNullOrEmpty(code))
			{
				code = this.App.PgmSet.DefaultStringPointCode;
			}
			DrawPoint point = new DrawPoint(drawArea, LayerMng, MCDMng, x, y, z, contour, symbol, code);
            int layerIndex = LayerMng.GetValidLayerIndex(lid);
            point.SaveMCPoint(0, nextpoint, x, y, z);
			if(PtAndLayer)
			{
                point.AddNewObject(layerIndex, unselect, !IsDGS);
                //During Editing new points are added outside of this class - so they are added to MC layer here
                point.AddObjectToMCLayer(layerIndex, -1);
			}
			return point.GetPointNo(0);
		}

        protected uint FastAddNewWorldPoint(DrawAreaControl drawArea, LayerManager LayerMng, MCDManager MCDMng, double x, double y, float z, bool contour, int symbol
            , string code, Int64 lid, uint nextpoint, bool unselect, bool PtAndLayer)
        {
            // Works like AddNewWorldPoint but uses the lighter DrawPoint constructor and
            // FastAddNewObject, which takes no unselect flag.
            if (string.IsNullOrEmpty(code))
            {
                code = this.App.PgmSet.DefaultStringPointCode;
            }
            DrawPoint point = new DrawPoint(drawArea, x, y, z, contour, symbol, code);
            int layerIndex = LayerMng.GetValidLayerIndex(lid);
            point.SaveMCPoint(0, nextpoint, x, y, z);
            if (PtAndLayer)
            {
                point.FastAddNewObject(layerIndex);
                //During Editing new points are added outside of this class - so they are added to MC layer here
                point.AddObjectToMCLayer(layerIndex, -1);
            }
            return point.GetPointNo(0);
        }

        protected uint UpdatePointAttributes(DrawAreaControl drawArea, LayerManager LayerMng, MCDManager MCDMng
            , uint oldptno, NewEntityBase pointdata, Int64 lid)
		{
            // Without either overwrite flag, the old number is returned and nothing changes. A
            // renumber happens only with OverWritePoint and a NextPointNo, through
            // SetNextMCPointNo; MCPointUpdate then rebuilds the point. The new number is returned
            // even if MCPointUpdate found no entity.
            if (!pointdata.OverWritePoint() && !pointdata.OverWritePointAttributes())
            {
                return oldptno;
            }

			uint nPointNo = oldptno;
			if(pointdata.NextPointNo != 0  && pointdata.OverWritePoint())
			{
                nPointNo = MCDMng.SetNextMCPointNo(pointdata.NextPointNo);
            }
            MCPointUpdate(drawArea, LayerMng, MCDMng, pointdata, oldptno, nPointNo, lid);
            return nPointNo;
		}

		protected bool MCPointUpdate(DrawAreaControl drawArea, LayerManager LayerMng, MCDManager MCDMng
            , NewEntityBase pointdata
			, uint oldptno, uint ptno, Int64 lid)
		{
            // Needs the DrawPoint entity of oldptno; otherwise it returns false. When attributes
            // are not to be overwritten, the stored coordinates, height, contour flag, code and
            // symbol are first copied into pointdata. The old point is deleted, related entities
            // are moved and renumbered to ptno at pointdata's position, and the point is added
            // again with ptno as its fixed number.
            bool updated = false;
            Entity poldEntity = LayerMng.FindEntity(oldptno, typeof(DrawPoint));//Gets Just the point on that entity
            if(poldEntity !=null)
            {
                pointdata.SymbolIndex = 0;
                if (!pointdata.OverWritePointAttributes())
                {
                    MCfilept backup = MCDMng.GetFilePoint(oldptno);
                    if (backup != null)
                    {
                        pointdata.SetPointData(backup.east, backup.north, backup.height);
                        pointdata.Store("Contourable", backup.Contourable().ToString(System.Globalization.CultureInfo.InvariantCulture));
                        pointdata.Store("Code", backup.code);
                        pointdata.SymbolIndex = backup.circle;
                    }
                }
                poldEntity.DeletePoint();
                LayerMng.MoveRenumberPointAndRelatedEntities(oldptno, ptno, new PointD(pointdata.XY01, pointdata.XY02));
                if(pointdata.UseToolBar)
                {
                    pointdata.AddUpdateSymbol(drawArea, MC_Constants.SymbolType.Symbol);
                }
                ptno = AddNewWorldPoint(drawArea, LayerMng, MCDMng,
                    pointdata.XY01, pointdata.XY02, pointdata.GetHeight(), pointdata.IsContourable(), 
                    pointdata.SymbolIndex, pointdata.GetCode(), lid, ptno, pointdata.UnSelect, true);
                updated = true;
            }
			return updated;
		}
		protected bool CalcNewPointsSegmentLine(DrawAreaControl drawArea, ArrayList coords, bool updateNow, NewEntityBase thisPoint, double distance, double portions)
		{
			// Places points between click points 0 and 1 at a fixed distance, or in equal portions
			// when distance is zero. In portion mode the last point is skipped because it falls on
			// the end point. Example: 0,0 to 10,0 with 4 portions gives a 2.5 step and points at
			// 2.5, 5 and 7.5; distance 3 gives one point at 3. With updateNow the points are added
			// inside one undo step; otherwise coords receives east and north doubles. Returns
			// whether a step length was found.
			bool mode = false;
			bool poke = false;
			MCfilept mcfrom = drawArea.mcd.GetFilePoint(clickPointNos[0]);
			MCfilept mcto = drawArea.mcd.GetFilePoint(clickPointNos[1]);
			uint lastPt = clickPointNos[0], thisPt = clickPointNos[1];
			double tbrg = 0, tdst = 0;
			loops = 1;
			double srcE = 0, srcN = 0;
			if (mcfrom != null && mcto != null)
			{
				// poke stays false when either end point is missing, and then nothing is placed.
				SurveyMaths.polar(mcto.east - mcfrom.east, mcto.north - mcfrom.north, ref tbrg, ref tdst);
				srcE = mcfrom.east;
				srcN = mcfrom.north;
				poke = true;
			}
			uint tryNewPtNo = clickPointNos[0];
			double thisDistance = distance;
			if (SurveyMaths.iszero(thisDistance))
			{
				loops = (int)portions;
				thisDistance = tdst / loops;
			}
			if (!SurveyMaths.iszero(thisDistance))
			{
				mode = true;
			}
			if (mode && poke)
			{
				int cx = 0;
				if (loops > 1) { loops -= 1; } //last one is ignored
				if (updateNow)
				{
                    using (ControlBase.CaldeLin.UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "SegmentLine.NewPoint"))
                    {
                        thisPoint.PointHits = 0;
                        for (int i = cx; i < loops; i++)
                        {
                            // Each traverse advances srcE and srcN from the previous point, so the
                            // points accumulate along the bearing.
                            if (SurveyMaths.traverse(tbrg, thisDistance, ref srcE, ref srcN))
                            {
                                thisPoint.CalculateHeight(drawArea, srcE, srcN);
                                // The height is worked out from the location and then again from
                                // the two end points, at the step times (i + 1).
                                thisPoint.CalculateHeight(drawArea, mcfrom, mcto, thisDistance * (i + 1));
                                uint trialNewPt = drawArea.MCDMng.FindMCPoint(srcE, srcN);
                                // A location that already holds one of the end points is not added
                                // again.
                                if (trialNewPt != lastPt && trialNewPt != thisPt)
                                {
                                    trialNewPt = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, srcE, srcN, thisPoint, 0);
                                    thisPoint.Reset(false, true);
                                }
                                // With a single point and 20.Fix.Start off, click point 0 becomes
                                // the new point, so repeated calls walk along the line.
                                if (loops == 1)
                                {
                                    if (!GetSwitch("20.Fix.Start"))
                                    {
                                        clickPointNos[0] = trialNewPt;
                                    }
                                }
                                else if (i == loops && !GetSwitch("20.Fix.Start"))
                                {
                                    clickPointNos[0] = tryNewPtNo;
                                }
                                tryNewPtNo = trialNewPt;
                            }
                        }
                        // PointHits was zeroed before the loop; when no point was new, the undo
                        // step is cancelled instead of committed.
                        if (thisPoint.PointHits == 0)
                        {
                            UndoRedoManager.CancelAndUnlock(drawArea.DrawingUnLock());
                        }
                        else
                        {
                            UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                        }
                    }
				}
				else
				{
					for (int i = cx; i < loops; i++)
					{
						SurveyMaths.traverse(tbrg, thisDistance, ref srcE, ref srcN);
						coords.Add(srcE);
						coords.Add(srcN);
					}
				}
			}
			return mode;
		}

		protected bool CalcNewPointsSegmentArc(DrawAreaControl drawArea, ArrayList coords, bool updateNow, NewEntityBase thisPoint, double distance, double portions)
		{
			// Places points on the arc from click point 0 to click point 1 about centre click
			// point 2, with the radius measured from the centre to point 1. With distance zero,
			// portions sets loops, and points fall at distance plus k times (arc length minus
			// distance) / loops for k = 1 to loops - 1; example: arc length 12 with 4 portions
			// gives 3, 6 and 9. With distance set, one point falls at that arc length, its
			// direction set by Reverse. Preview adds PointD objects to coords, not doubles.
			bool mode = false;
			bool poke = false;
			MCfilept mcfrom = drawArea.mcd.GetFilePoint(clickPointNos[0]);
			MCfilept mcto = drawArea.mcd.GetFilePoint(clickPointNos[1]);
			MCfilept mccent= drawArea.mcd.GetFilePoint(clickPointNos[2]);
			double tbrg1 = 0, tbrg2=0,tdst=0; 
			loops = 1;
			double srcE = 0, srcN = 0;
			if (mcfrom != null && mcto != null && mccent != null)
			{
				SurveyMaths.polar(mcfrom.east-mccent.east, mcfrom.north-mccent.north, ref tbrg1, ref tdst);
				SurveyMaths.polar(mcto.east-mccent.east, mcto.north-mccent.north, ref tbrg2, ref tdst);
				srcE = mccent.east;
				srcN = mccent.north;
				poke = true;
			}
			lastPointNo=clickPointNos[0];
			if (SurveyMaths.iszero(distance))
			{
				loops = (int)portions;
			}
			// Portions of 1 with no distance leave mode false, and nothing is placed.
			if (!SurveyMaths.iszero(distance) || loops > 1)
			{
				mode = true;
			}
			if (mode && poke)
			{
				double arcLen = SurveyMaths.arc_length(tdst, tbrg1, tbrg2);
				double thisDistance = (arcLen - distance) / loops;
				double start= distance;
				if (updateNow)
				{
					thisPoint.Reset(false, true);
                    using (ControlBase.CaldeLin.UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Segment.Arc"))
                    {
                        if (loops > 1)
                        {
                            for (int i = 1; i < loops; i++)
                            {
                                srcE = mccent.east;
                                srcN = mccent.north;
                                start += thisDistance;
                                if (SurveyMaths.arcSegmentPoint(start, tdst, tbrg1, tbrg2, ref srcE, ref srcN, false))
                                {
                                    thisPoint.CalculateHeight(drawArea, srcE, srcN);
                                    // Reverse swaps which end the height is interpolated from.
                                    thisPoint.CalculateHeight(drawArea, Reverse ? mcto : mcfrom, Reverse ? mcfrom : mcto, start, arcLen);
                                    // lastPointNo ends as the last point found or added.
                                    lastPointNo = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, srcE, srcN, thisPoint, 0);
                                    thisPoint.Reset(false, true);
                                }
                            }
                        }
                        else
                        {
                            srcE = mccent.east;
                            srcN = mccent.north;
                            if (SurveyMaths.arcSegmentPoint(start, tdst, tbrg1, tbrg2, ref srcE, ref srcN, Reverse))
                            {
                                thisPoint.CalculateHeight(drawArea, srcE, srcN);
                                thisPoint.CalculateHeight(drawArea, Reverse ? mcto : mcfrom, Reverse ? mcfrom : mcto, start, arcLen);
                                lastPointNo = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, srcE, srcN, thisPoint, 0);
                            }
                        }
                        // The arc undo step is committed whether or not any point was new.
                        UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                    }
				}
				else
				{
					if (loops > 1)
					{
						for (int i = 1; i < loops; i++)
						{
							JaltaRa.PointD c = mccent.GetPointD();
							start += thisDistance;
							SurveyMaths.arcSegmentPoint(start, tdst, tbrg1, tbrg2, c, false);
							coords.Add(c);
						}
					}
					else
					{
						JaltaRa.PointD c = mccent.GetPointD();
						SurveyMaths.arcSegmentPoint(start, tdst, tbrg1, tbrg2, c, Reverse);
						coords.Add(c);
					}
				}
			}
			return mode;
		}

        protected int TransformEntities(DrawAreaControl drawArea, MatrixManager matrix, string func, bool unityScale, bool includeText=false
            , double shiftheight=0.0)
        {
            // Expects InputForm to be set, because its PointSelection list is read directly.
            // Nothing happens when the range selection is empty. Otherwise unity scale is applied
            // and the selection is transformed in one undo step named func. Changed points are
            // collected in PointsUpdated for the related entities, and a non-zero shiftheight then
            // applies a height move through MoveAllEntities. Returns the summed counts.
            int result = 0;
            ControlBase.ListEntityBase polyEntity = (ControlBase.ListEntityBase)InputForm.GetListEntity("PointSelection"); //Used by Move.   
            if (polyEntity != null && drawArea.CreateRangeSelection(polyEntity, includeText) > 0) //For Move
            {
                matrix.SetUnityScale(unityScale);
                using (ControlBase.CaldeLin.UndoRedoManager.StartAndLock(drawArea.DrawingLock(), func))
                {
					ClearPointsUpdated();
                    result += drawArea.LayerMng.TransformSelectedObjects(matrix, PointsUpdated, drawArea.DocMng.GetValidFullFileName());
                    drawArea.UpdateRelatedEntities(PointsUpdated);
                    if (!JaltaRa.SurveyMaths.iszero(shiftheight))
                    {
						ClearPointsUpdated();
                        drawArea.UpdateRelatedEntities(PointsUpdated);
                        result += drawArea.LayerMng.MoveAllEntities(PointsUpdated, true, 0, 0, shiftheight, true, false);
                    }
                    UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                }
            }
            return result;
        }

        public override int CreateMirrorEntities(DrawAreaControl drawArea, bool addEntitiesFlag, bool deleteSelectionFlag, bool deleteBaseLines, PointD BaseLineFr, PointD BaseLineTo, NewEntityBase thisPoint)
        {
            // In IsDGS with deleteSelectionFlag, the line on the click points is removed first.
            // With addEntitiesFlag, each selected line or arc on a valid user layer gets a
            // mirrored copy, with found or added points on its parent layer, counting 2 per line
            // and 3 per arc. With deleteBaseLines, a line whose end Ys match the base line is
            // deleted instead. Without addEntitiesFlag, the selection is mirrored in place.
            // IsDGSMeltaDexOnly areas then build strings automatically.
            uint[] ptnos = new uint[3];
			int count = 0;
            if (IsDGS && deleteSelectionFlag)
            {
				Entity oldent = drawArea.LayerMng.FindEitherEntity(clickPointNos, typeof(DrawLine));
                if (oldent != null)
                {
                    drawArea.MCDMng.DeleteEntity(drawArea.LayerMng, oldent);
                }
            }
            ClearPointsUpdated();
            if (addEntitiesFlag)
            {
                ArrayList selection = drawArea.LayerMng.GetAllSelectedEntities();
                if (selection != null)
                {
                    foreach (Entity ent in selection)
                    {
                        Int64 layid = drawArea.LayerMng.GetParentLayerID(ent.LayerID);
                        Layer alayer = drawArea.LayerMng.GetLayerByID(ent.LayerID);
						if(alayer!=null && alayer.IsValidUserLayer)
						{						
							if (ent is DrawLine)
							{
								// For a line the point numbers are from, then to.
								ptnos = ent.GetAllPointNos();
								MCfilept ptFr = drawArea.mcd.GetFilePoint(ptnos[0]);
								MCfilept ptTo = drawArea.mcd.GetFilePoint(ptnos[1]);
								if (ptFr != null && ptTo != null)
								{
									count += 2;
									PointD p1 = ptFr.GetPointD();
									PointD p2 = ptTo.GetPointD();
									if (deleteBaseLines && SurveyMaths.issamepoint(BaseLineFr.Y, p1.Y)
										&& SurveyMaths.issamepoint(BaseLineTo.Y, p2.Y))
									{
										ent.Deleted = true;
										drawArea.MCDMng.DeleteEntity(drawArea.LayerMng, ent);
									}
									else
									{
										p1.Mirror(BaseLineFr, BaseLineTo);
										p2.Mirror(BaseLineFr, BaseLineTo);
										DrawLine dline = new DrawLine(drawArea, p1.X, p1.Y, p2.X, p2.Y);
										uint ptfr = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, p1.X, p1.Y, thisPoint, layid);
                                        thisPoint.Reset(false, true);
										uint ptto = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, p2.X, p2.Y, thisPoint, layid);
										CreateNewUniqueLine(dline, ptfr, ptto);
									}
								}
							}
							else if (ent is Draw2PointArc)
							{
								// For an arc the numbers are from, centre, to.
								ptnos = ent.GetAllPointNos();
								MCfilept ptFr = drawArea.mcd.GetFilePoint(ptnos[0]);
								MCfilept ptTo = drawArea.mcd.GetFilePoint(ptnos[2]);
								MCfilept ptCen = drawArea.mcd.GetFilePoint(ptnos[1]);
								if (ptFr != null && ptTo != null && ptCen != null)
								{
									count += 3;
									PointD p1 = ptFr.GetPointD();
									PointD p2 = ptTo.GetPointD();
									PointD pc = ptCen.GetPointD();
									p1.Mirror(BaseLineFr, BaseLineTo);
									p2.Mirror(BaseLineFr, BaseLineTo);
									pc.Mirror(BaseLineFr, BaseLineTo);
									// From and to are passed swapped, matching the reversed
									// turning that a reflection gives.
									Draw2PointArc darc = new Draw2PointArc(drawArea, p2.X, p2.Y, p1.X, p1.Y, pc.X, pc.Y);
									uint ptfr = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, p1.X, p1.Y, thisPoint, layid);
                                    thisPoint.Reset(false, true);
									uint ptto = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, p2.X, p2.Y, thisPoint, layid);
                                    thisPoint.Reset(false, true);
									uint ptcen = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, pc.X, pc.Y, thisPoint, layid);
									CreateNewUniqueLine(darc, ptto, ptfr, ptcen);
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
			if(drawArea.IsDGSMeltaDexOnly)
			{
				drawArea.LayerMng.CreateStringAutomatically(drawArea, ptnos, CopyClickPointNumbers());
                drawArea.SetSquareCodes();
			}
            return count;
        }

		public bool CreateNewLine(DrawAreaControl drawArea, LayerManager LayerMng, MCDManager MCDMng, uint[] pts, PointW[] coords, NewEntityBase thisPoint)
		{
			// The current entity serves as the tracker.
			return CreateNewLine(drawArea, LayerMng, MCDMng, pts, coords, thisPoint, CurrentEntity);
		}

		public bool CreateNewLine(DrawAreaControl drawArea, LayerManager LayerMng, MCDManager MCDMng, uint[] pts, PointW[] coords, NewEntityBase thisPoint, Entity trackerEntity)
		{
            // Takes coordinates from the stored points for numbered ends. A new line is built when
            // a tracker entity exists, both numbers are 0, or an offset is set: ends numbered 0 or
            // NEWPOINT are marked new and take tracker handles 1 and 2. IsDGSMeltaDexOnly may fit
            // a double tangent, and a non-zero offset moves both ends sideways. New ends are found
            // or added and written to both pts and clickPointNos, and the line is created only
            // when both points exist. Returns whether the line is valid.
            bool[] isnew = {false, false};
			MCfilept mcf = null;
            MCfilept mct = MCDMng.GetFilePoint(pts[1]);
            if (pts[0] != 0 && pts[0] != this.App.PgmSet.NEWPOINT)
            {
                mcf = MCDMng.GetFilePoint(pts[0]);
                if (mcf != null)
                {
                    coords[0].Copy(mcf.east, mcf.north);
                }
            }
            if (pts[1] != 0 && pts[1] != this.App.PgmSet.NEWPOINT)
            {
                mct = MCDMng.GetFilePoint(pts[1]);
                if (mct != null)
                {
                    coords[1].Copy(mct.east, mct.north);
                }
            }
			//start new
			if (trackerEntity != null || ((pts[0] == 0 && pts[1] == 0) || !JaltaRa.SurveyMaths.iszero(thisPoint.Offset)))
			{
				int lp;
				for (lp = 0; lp < 2; lp++)
				{
					if (pts[lp] == 0 || pts[lp] == this.App.PgmSet.NEWPOINT) //straight new line, tracker available
					{
						if (trackerEntity != null)
						{
							coords[lp].Copy(trackerEntity.GetHandleD(lp + 1));
						}
						isnew[lp] = true;
					}
				}
                double brg = 0, nbrg = 0, dst = 0;
                PointD l1 = new PointD(coords[0]);
                PointD l2 = new PointD(coords[1]);
				JaltaRa.SurveyMaths.polar(l1, l2, ref brg, ref dst);
                SurveyMaths.polar(l2, l1, ref nbrg, ref dst);
                if (drawArea.IsDGSMeltaDexOnly)
                {
                    if (isnew[0] || isnew[1])
                    {
						//aim for double tangent - fix on one end when snapped on other first
						ToolSnap=DrawAreaControl.DrawToolSnapType.NoSnap;		
						// Tangent snaps are tried at each end with factor 10, the second only
						// after the first succeeds.
						FindSnapTangentFromArcOrLine(drawArea, coords[0].ToPointD(), coords[1].ToPointD(), brg, dst, 10);
						if(ToolSnap!=DrawAreaControl.DrawToolSnapType.NoSnap)
						{
							ToolSnap=DrawAreaControl.DrawToolSnapType.NoSnap;		
							FindSnapTangentFromArcOrLine(drawArea, coords[1].ToPointD(), coords[0].ToPointD(), nbrg, dst, 10);
							if(ToolSnap != DrawAreaControl.DrawToolSnapType.NoSnap)
							{
								MCfilept[] mcArc1 = MCDMng.GetArcFromPointOnEdge(coords[0].e, coords[0].n);
								MCfilept[] mcArc2 = MCDMng.GetArcFromPointOnEdge(coords[1].e, coords[1].n);
								// Both ends must lie on arcs that differ in their third element
								// before a tangent between the two arcs is worked out. Each radius
								// is the distance from the arc's first element to its third.
								if (mcArc1 != null && mcArc2 != null && mcArc1[2] != mcArc2[2])
								{
									PointW[] pre = PointW.ToArray(coords);
									GeometryTools.TangentBetweenTwoArcs(mcArc1[0].Distance(mcArc1[2]), mcArc2[0].Distance(mcArc2[2]),
										coords, pre, mcArc1, mcArc2);
									double fineSnap = drawArea.DcmMng.GetAdjustedSnapHandleWorldWidth()*4d;
									// The fit is accepted only when either end lies within four
									// snap handle widths between coords and pre; both ends then
									// become new points.
									if (coords[0].Length(pre[0]) < fineSnap || coords[1].Length(pre[1]) < fineSnap)
									{
										coords = PointW.ToArray(pre);
										GeometryTools.TangentBetweenTwoArcsFineAdjust(pre, 
											new ArcD(mcArc1[0].GetPointD(), mcArc1[1].GetPointD(), mcArc1[2].GetPointD()),
											new ArcD(mcArc2[0].GetPointD(), mcArc2[1].GetPointD(), mcArc2[2].GetPointD()));
										coords = PointW.ToArray(pre);
										drawArea.ShowBalloon("DGS.Line.Double.Tangent");
										isnew[0] = true;
										isnew[1] = true;
									}
                                }
							}

						}
                    }
                }
				if (!SurveyMaths.iszero(thisPoint.Offset))
				{
					// Offset moves both ends along the bearing plus 90 degrees.
					JaltaRa.SurveyMaths.traverse(brg + 90, thisPoint.Offset, l1);
					JaltaRa.SurveyMaths.traverse(brg + 90, thisPoint.Offset, l2);
					coords[0].Copy(l1); coords[1].Copy(l2);
				}
			}
			//end new
			for (int lp = 0; lp < 2; lp++)
			{
				if (isnew[lp])
				{
					pts[lp] = clickPointNos[lp] = FindAddNewWorldPoint(drawArea, LayerMng, MCDMng, coords[lp].e, coords[lp].n,
                        thisPoint, 0);
				}
			}
			mcf = MCDMng.GetFilePoint(pts[0]);
			mct = MCDMng.GetFilePoint(pts[1]);
			if (mcf != null && mct != null)
			{
				// Both points join the snap candidates before the line is built.
				AddSnapCanditate(pts);
				DrawLine dline = new DrawLine(drawArea, LayerMng, MCDMng);
				dline.SetPoint(LINE_FROM, pts[0], mcf);
				dline.SetPoint(LINE_TO, pts[1], mct);
				CreateNewUniqueLine(dline, pts[0], pts[1]);
				ShowNewPointMessage(drawArea, thisPoint);
                // IsDGS stores the new bearing and distance for the readouts; other tools leave
                // the new line selected.
                if (IsDGS)
                {
                    double brg = 0, dst = 0;
                    SurveyMaths.polar(coords[1], coords[0], ref brg, ref dst);
                    drawArea.DgsMng.DGSReadoutQB = brg;
                    drawArea.DgsMng.DGSReadoutQD = dst;
                }
                else
                {
                    dline.Selected = true;
                }
				return dline.IsValid();
			}
			return false;
		}

        public void ShowNewPointMessage(DrawAreaControl drawArea, NewEntityBase thisPoint)
        {
            // Shown only when new points are not allowed in entities by default, the tool is not
            // IsDGS, this is not a preview and there is text. A comma selects the plural message.
            // The text is cleared after showing, so each batch is reported once.
            if (!this.App.PgmSet.GetToolSettings.AllowNewPointsInEntitiesDefault && !IsDGS &&
                !thisPoint.PreviewMode && !string.IsNullOrEmpty(NewPointText))
            {
                bool errdummy = false;
                if (NewPointText.Contains(","))
                {
                    DisplayMessage(drawArea, string.Format(PDN_Resources.GetString("mc.Info.NewPoints.Text"), NewPointText),
                        -1, ref errdummy, false);
                }
                else
                {
                    DisplayMessage(drawArea, string.Format(PDN_Resources.GetString("mc.Info.NewPoint.Text"), NewPointText),
                        -1, ref errdummy, false);
                }
                NewPointText = "";
            }
        }

        public void ConvertArc3PointToArc2Point(DrawAreaControl drawArea, uint[] pts, PointW[] coords)
        {
            // Turns three picked points, pts[0] to pts[2] with the first and last as the arc ends,
            // into from, to and centre. SurveyMaths.centre of the three gives the centre. The
            // included_angle test decides whether the last or the first pick becomes from. pts[0]
            // and pts[1] take the end numbers in that order, and pts[2] is set to 0 so the centre
            // is created afresh.
            double x1 = 0, x2 = x1, x3 = x1, y1 = x1, y2 = x1, y3 = x1, xc = x1, yc = x1;
            GetSnapWorldCoordinates(drawArea, pts[0], coords[0].ToPointD(), ref x3, ref y3);
            GetSnapWorldCoordinates(drawArea, pts[1], coords[1].ToPointD(), ref x1, ref y1);
            GetSnapWorldCoordinates(drawArea, pts[2], coords[2].ToPointD(), ref x2, ref y2);
            double e = 0, n = 0; double z = 0;
            SurveyMaths.centre(x3, y3, x1, y1, x2, y2, ref e, ref n, ref z);
            yc = n; xc = e;
            double brg1=0, brg2 = 0, brg3 = 0, dst = 0;
            SurveyMaths.polar(x3-xc, y3-yc, ref brg1, ref dst);
            SurveyMaths.polar(x2-xc, y2-yc, ref brg2, ref dst);
            SurveyMaths.polar(x1-xc, y1-yc, ref brg3, ref dst);
            uint ptStart = pts[0]; uint ptEnd = pts[2];
            if (SurveyMaths.included_angle(brg1, brg2, brg3)==0)
            {
                coords[0].Copy(x2, y2);
                coords[1].Copy(x3, y3);
                coords[2].Copy(xc, yc);
                pts[0] = ptEnd; pts[1] = ptStart;
            }
            else
            {
                coords[0].Copy(x3, y3);
                coords[1].Copy(x2, y2);
                coords[2].Copy(xc, yc);
                pts[0] = ptStart; pts[1] = ptEnd;
            }
            pts[2] = 0;
        }

        public bool CreateNewArc(DrawAreaControl drawArea, LayerManager LayerMng, MCDManager MCDMng, uint[] pts, PointW[] coords, NewEntityBase thisPoint)
        {
            // A tracker's current entity takes precedence over CurrentEntity.
            Entity ent = CurrentEntity; if (Tracker != null) { ent = Tracker.CurrentEntity; }
            return CreateNewArc(drawArea, LayerMng, MCDMng, pts, coords, thisPoint, ent);
        }

        public bool CreateNewArc(DrawAreaControl drawArea, LayerManager LayerMng, MCDManager MCDMng, uint[] pts, PointW[] coords, NewEntityBase thisPoint, Entity ent)
		{
			// Valid numbers are stamped on the tracker entity. With an offset, both ends become
			// NEWPOINT and are moved along their bearings from the centre: the radius grows when
			// the arc is reversed or its ends coincide, and shrinks otherwise. Example: radius 10
			// with offset 2 gives 8, or 12. From, to and centre are then found or added, and the
			// arc is added only if valid.
			if (ent != null)
			{
                if (ValidPointSelected(pts[0]))
                {
                    ent.SetPointNo(ARC_FROM, pts[0]);
                }
                if (ValidPointSelected(pts[1]))
                {
                    ent.SetPointNo(ARC_TO, pts[1]);
                }
                if (ValidPointSelected(pts[2]))
                {
                    ent.SetPointNo(ARC_CENTRE, pts[2]);
                }
			}
            bool skipIsZero = coords[0].IsEqual(coords[1]);
            PointW fromPoint, toPoint;
            double dst = 0;
            if (!SurveyMaths.iszero(thisPoint.Offset))
            {
                pts[0] = this.App.PgmSet.NEWPOINT; 
                if (ent != null)
                {
                    ent.SetPointNo(ARC_FROM, pts[0]);
                }
                pts[1] = this.App.PgmSet.NEWPOINT; 
                if (ent != null)
                {
                    ent.SetPointNo(ARC_TO, pts[1]);
                }
                fromPoint = new PointW(coords[2]);
                toPoint = new PointW(coords[2]);
                double brg1 = 0, brg2 = 0;
                SurveyMaths.polar(coords[0], fromPoint, ref brg1, ref dst);
                SurveyMaths.polar(coords[1], fromPoint, ref brg2, ref dst);
                if(thisPoint.ArcReversed || skipIsZero)
                {
                    dst += thisPoint.Offset;
                }
                else
                {
                    dst -= thisPoint.Offset;
                }
                SurveyMaths.traverse(brg1, dst, fromPoint);
                SurveyMaths.traverse(brg2, dst, toPoint);
                coords[0].Copy(fromPoint);
                coords[1].Copy(toPoint);
            }
            long lid = 0;
			Draw2PointArc darc = new Draw2PointArc(drawArea, LayerMng, MCDMng,
                coords[0].e, coords[0].n, coords[1].e, coords[1].n, coords[2].e, coords[2].n);
            // Overwrite, or three zero numbers, makes all three points be found or added again.
            bool newPoolOfPoints = false;
            if(thisPoint.OverWrite())
            {
                newPoolOfPoints = true;
            }
            else if (pts[0] == 0 && pts[1] == 0 && pts[2] == 0)
            {
                newPoolOfPoints = true;
            }
            //save points if new point
            bool isUsed = false; uint trackerCheck;
            // A tracker slot holding no valid number also forces that point to be found or added.
            if (ent != null)
            {
                clickPointNos[0] = trackerCheck = ent.GetValidPointNo(0);
                isUsed = (trackerCheck == 0);
            }
			if (newPoolOfPoints || isUsed || pts[0] == 0 || pts[0] == this.App.PgmSet.NEWPOINT)
			{
				lid = 0;
                if (ent != null)
                {
                    coords[0].Copy(ent.GetHandleD(1));
                }
                // The new point takes the layer of any point already standing at these
                // coordinates.
                uint pix=MCDMng.FindMCPoint(coords[0].e, coords[0].n);
				if (pix != 0) 
				{ 
					lid = LayerMng.FindLayer(pix);
				}
                clickPointNos[0] = trackerCheck = FindAddNewWorldPoint(drawArea, LayerMng, MCDMng, coords[0].e, coords[0].n, 
                    thisPoint, lid);
                pts[0] = trackerCheck;
			}
            isUsed = false; 
            if(ent != null)
            {
                clickPointNos[1] = trackerCheck = ent.GetValidPointNo(2);
                isUsed = (trackerCheck == 0);
            }
			if (newPoolOfPoints || isUsed || pts[1] == 0 || pts[1] == this.App.PgmSet.NEWPOINT)
			{
				lid = 0;
                if (ent != null)
                {
                    coords[1].Copy(ent.GetHandleD(3));
                }
                uint pix=MCDMng.FindMCPoint(coords[1].e, coords[1].n);
				if (pix != 0) 
				{ 
					lid = LayerMng.FindLayer(pix);
				}
                clickPointNos[1] = trackerCheck = FindAddNewWorldPoint(drawArea, LayerMng, MCDMng, coords[1].e, coords[1].n, 
                    thisPoint, lid);
                pts[1] = trackerCheck;
			}
            isUsed = false; 
            if (ent != null)
            {
                clickPointNos[2] = trackerCheck = ent.GetValidPointNo(1);
                isUsed = (trackerCheck == 0);
            }
			if (newPoolOfPoints || isUsed || pts[2] == 0 || pts[2] == this.App.PgmSet.NEWPOINT)
			{
				lid = 0;
                // The centre point skips height and is kept out of NewPointText;
                // FindAddNewWorldPoint itself resets IgnoreNewPoint.
                thisPoint.ArcCentrePointOrSkipHeight = true; IgnoreNewPoint = true;
                if (ent != null)
                {
                    coords[2].Copy(ent.GetHandleD(2));
                }
                uint pix=MCDMng.FindMCPoint(coords[2].e, coords[2].n);
				if (pix != 0) 
				{ 
					lid = LayerMng.FindLayer(pix);
				}
                clickPointNos[2] = trackerCheck = FindAddNewWorldPoint(drawArea, LayerMng, MCDMng, coords[2].e, coords[2].n, 
                     thisPoint, lid);
                pts[2] = trackerCheck;
                thisPoint.ArcCentrePointOrSkipHeight = false;
			}
            // Arc slots are from, centre, to.
            darc.SetPointNo(0, pts[0]);
            darc.SetPointNo(1, pts[2]);
            darc.SetPointNo(2, pts[1]);
            if(darc.IsValid())
            {
				darc.AddObjectToDrawingAndMC();
				//store line number
				LastEntity = darc;
				return true;
			}
			return false;
		}

		public override bool TrimExtendLineArc(DrawAreaControl drawArea, string []dataout, double []coords, string code, bool isArc, bool arcSelectedClockwise, NewEntityBase thisPoint)
		{
			// coords hold the from east and north, then the to east and north. The new points go
			// on the layer of the selected point (click point 1 before 0), else on the active
			// layer. Work is done only with thisPoint set, and only when the point found at either
			// coordinate pair differs from the matching click point, or for any arc. An old entity
			// on an internal layer in a non-IsDGS tool gets a vertex instead of being replaced;
			// otherwise it is deleted after the new line or arc is created on its layer. Returns
			// whether work was done.
			bool hasEntity=false;
			SortedList<long, Entity> ents = new SortedList<long, Entity>();
			long addLayerID=drawArea.ActiveLayerID(), entLayerID= addLayerID;
			Entity selEntity=null;
            uint oldp2 = 0;
            if (clickPointNos[1] != 0)
            {
                selEntity=drawArea.LayerMng.FindEntity(clickPointNos[1], typeof(DrawPoint));
            }
            else if (clickPointNos[0] != 0)
            {
                selEntity=drawArea.LayerMng.FindEntity(clickPointNos[0], typeof(DrawPoint));
            }
			if(selEntity!=null)
			{
				addLayerID=selEntity.LayerID;
			}
			uint newPtNo = drawArea.MCDMng.FindMCPoint(coords[0], coords[1]);//Could be overlapping dupes
			oldp2 = drawArea.MCDMng.FindMCPoint(coords[2], coords[3]);//Could be overlapping dupes
			if ((newPtNo != clickPointNos[0] || oldp2 != clickPointNos[1] || isArc) && thisPoint != null)
			{
                thisPoint.DefaultCode = code;
				bool addEntity=true;
				uint ptfr = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, coords[0], coords[1], thisPoint, addLayerID);
				uint ptto = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, coords[2], coords[3], thisPoint, addLayerID);
				Entity oldLine = drawArea.LayerMng.FindEitherEntity(clickPointNos, isArc ? typeof(Draw2PointArc) : typeof(DrawLine));//Either are refs
				if(oldLine!=null)
				{
					Layer olayer = drawArea.LayerMng.GetLayerByID(oldLine.LayerID);
					if(olayer!=null && olayer.LayerInternal && !IsDGS)
					{
						addEntity=false;
						if (!isArc)
						{
							olayer.AddVertex(oldLine.GetAllPointNos(), ptto);
						}
						else
						{
							// For arcs the vertex is the to point when no point stood at the to
							// coordinates beforehand, and the from point otherwise.
							olayer.AddVertex(oldLine.GetAllPointNos(), oldp2==0?ptto:ptfr);
						}
					}
					else
					{
						thisPoint.LastLayer=entLayerID=oldLine.LayerID;
                        ents.Add(oldLine.ID, oldLine);
						if(oldLine.Final())
						{
							oldLine.Dispose();
						}
					}
				}
				if(addEntity)
				{
					Entity lineEnt=null;
					if (!isArc)
					{
						lineEnt = new DrawLine(drawArea, coords[0], coords[1], coords[2], coords[3]);
					}
					else
					{						
                        MCfilept p3 = drawArea.mcd.GetFilePoint(clickPointNos[2]);
                        if(p3!=null)
                        {
                            // Clockwise swaps the ends. The centre comes from click point 2, and
                            // no arc is built if that point is missing.
                            if (arcSelectedClockwise)
                            {
                                lineEnt = new Draw2PointArc(drawArea, coords[2], coords[3], coords[0], coords[1], p3.east, p3.north);
                            }
                            else
                            {
                                lineEnt = new Draw2PointArc(drawArea, coords[0], coords[1], coords[2], coords[3], p3.east, p3.north);
                            }
                        }
                    }
					if (lineEnt != null) 
					{		
						if (!isArc)
						{
							CreateNewUniqueLine(lineEnt, ptfr, ptto, entLayerID);
							clickPointNos[0] = ptfr;
							clickPointNos[1] = ptto;
						}
						else
						{
                            char dirc = arcSelectedClockwise ? CW : CCW;
                            CreateNewUniqueLine(lineEnt, ptfr, ptto, clickPointNos[2], entLayerID, dirc);
						}
						//always refresh outside of tool
						if (dataout!=null)
						{
							// dataout is optional; null skips writing the numbers.
							dataout[0]=this.App.PgmSet.IntegerText(ptfr);
							dataout[1]=this.App.PgmSet.IntegerText(ptto);
						}
						//remove old line with reference in mind then remove/de-reference old unused points
						if(oldLine!=null)
						{
							drawArea.MCDMng.DeleteEntities(drawArea.LayerMng, ents, false, oldLine.GetType());
						}
					}
				}
				hasEntity=true;
			}
			return hasEntity;
		}

		public override bool TrimExtendCircle(DrawAreaControl drawArea, double[] coords, string code, NewEntityBase thisPoint)
		{
			// coords hold the centre east and north, then a point on the circle. That point, found
			// or added on the selected point's layer, becomes both ends of a full
			// counter-clockwise arc whose centre number comes from click point 2. An old arc on an
			// internal layer in a non-IsDGS tool gets a vertex instead; otherwise it is deleted
			// after the new one is created. Returns whether thisPoint was set.
			bool hasEntity=false;
			SortedList<long, Entity> ents = new SortedList<long, Entity>();
			long addLayerID=drawArea.ActiveLayerID(), entLayerID= addLayerID;
			Entity selEntity=drawArea.LayerMng.FindEntity(clickPointNos[0], typeof(DrawPoint));
			if(selEntity!=null)
			{
				addLayerID=selEntity.LayerID;
			}
			uint newPtNo = drawArea.MCDMng.FindMCPoint(coords[2], coords[3]);
			if (thisPoint != null)
			{
                thisPoint.DefaultCode = code;
				bool addEntity=true;
				uint ptcentre = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, coords[2], coords[3], thisPoint, addLayerID);
				Entity oldLine = drawArea.LayerMng.FindEitherEntity(clickPointNos, typeof(Draw2PointArc));//Either are refs
				if(oldLine!=null)
				{
					Layer olayer = drawArea.LayerMng.GetLayerByID(oldLine.LayerID);
					if(olayer!=null && olayer.LayerInternal && !IsDGS)
					{
						addEntity=false;
						olayer.AddVertex(oldLine.GetAllPointNos(), ptcentre);
					}
					else
					{
						entLayerID=oldLine.LayerID;
						ents.Add(oldLine.ID, oldLine);
						if(oldLine.Final())
						{
							oldLine.Dispose();
						}
					}
				}
				if(addEntity)
				{
					Entity lineEnt = new Draw2PointArc(drawArea, coords[2], coords[3], coords[2], coords[3], coords[0], coords[1]);
					clickPointNos[0] = clickPointNos[1] = ptcentre;
                    CreateNewUniqueLine(lineEnt, ptcentre, ptcentre, clickPointNos[2], entLayerID, CCW);
					drawArea.MCDMng.DeleteEntities(drawArea.LayerMng, ents, false);
				}
				hasEntity=true;
			}
			return hasEntity;
		}

        protected void ChangeEntityNow(DrawAreaControl drawArea, string command, string pointString) 
		{
			// Applies a readout edit to the points in pointString, which are first copied to the
			// click points. Each editing branch runs in one named undo step. Only the line
			// distance and bearing branch sets changed, which triggers an annotation refresh.
			bool changed=false;
			uint[] selectedPoints = File_MCD.MCDtools.GetLinkPoints(pointString);
			if (selectedPoints != null)
			{
				double brg1 = 0, brg2 = 0, distance = 0;
                double xoffset = 0, yoffset = 0, cx = 0, cy = 0;
				MCfilept[] filept = new MCfilept[selectedPoints.Length];
				JaltaRa.PointD[] pts = new JaltaRa.PointD[selectedPoints.Length];
				if (GeometryTools.GetFilePoints(drawArea.MCDMng, filept, selectedPoints))
				{
					GeometryTools.GetPointVectors(filept, pts);
					CopyToClickPointNumbers(selectedPoints);
					if (command == "Last.Point.X" || command == "Last.Point.Y" ||
						command == "Last.Point.Z" || command == "Last.Point.Code")
					{
						using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Move-Update"))
						{
							if (command == "Last.Point.Code")
							{
                                // PointData is created here on demand.
                                if (PointData == null)
                                {
                                    PointData = new NewEntityBase(drawArea.GetApp().PgmSet);
                                }
								Entity entPoint = drawArea.LayerMng.FindEntity(filept[0].ptno);
                                if (entPoint != null)
                                {
                                    entPoint.SetCode(drawArea.DgsMng.EditMng.CurrentTextEntry);
                                    entPoint.SaveMCPoint(0, filept[0].ptno, filept[0].east, filept[0].north, entPoint.GetHeight(0, drawArea.DcmMng.PgmSet.NULLHeightWorld));
                                }
                                drawArea.DgsMng.EditMng.StoreEditData(drawArea.DgsMng.EditMng.CurrentTextEntry, 0);
                                PointData.Store("Code", drawArea.DgsMng.EditMng.CurrentTextEntry);
                                PointData.AddUpdateSymbol(drawArea, MC_Constants.SymbolType.Symbol, drawArea.DgsMng.EditMng.CurrentTextEntry);
                            }
							else if (command == "Last.Point.X")
							{
								// With a qdx.offset entry, the line after the Last.Line marker in
								// the postback list gives two points. The point is moved to the
								// foot of the perpendicular on that line, then QDX along the
								// bearing turned 90 degrees, to the left (minus 90) when the
								// signed offset is below -0.0005. Circles on the point move by the
								// same shift. Without the entry, QDX becomes the east value.
								if(drawArea.DgsMng.IsData("qdx.offset"))
								{
									string[] lines = drawArea.PostBackMng.GetAll();
									bool found = false;
									uint[] pointsbiw = null;
									foreach (string line in lines)
									{
										if (line == "Last.Line")
										{
											found = true;
										}
										else if(found)
										{
											pointsbiw = File_MCD.MCDtools.GetLinkPoints(line);	
											break;
										}
									}
									if(pointsbiw!=null && pointsbiw.Length==2)
									{
										MCfilept[] fp = new MCfilept[pointsbiw.Length];
										JaltaRa.PointD[] p = new JaltaRa.PointD[pointsbiw.Length];
										if (GeometryTools.GetFilePoints(drawArea.MCDMng, fp, pointsbiw))
										{
											GeometryTools.GetPointVectors(fp, p);
											double perpdist = 0; double fixbrg=0;
											bool left = false;
											double p1p3Distance = GeometryTools.PerpendicularOffset(pts[0].ToPointW(), p[0].ToPointW(), p[1].ToPointW(), ref perpdist, ref fixbrg, ref brg1);
											if(p1p3Distance < -0.0005) 
											{
												left=true;
											}
											JaltaRa.PointD pointEnd = new JaltaRa.PointD(p[0]);
											JaltaRa.SurveyMaths.traverse(brg1, perpdist, pointEnd);
											JaltaRa.SurveyMaths.traverse(brg1+(left?-90:90), drawArea.DgsMng.DGSReadoutQDX, pointEnd);
											JaltaRa.PointD offset = new JaltaRa.PointD(pointEnd.X-filept[0].east, pointEnd.Y-filept[0].north);
											filept[0].SetPosition(pointEnd);
											foreach (Entity ent in drawArea.LayerMng.GetAllCircles(filept[0].ptno))
											{
												MCfilept fpt = drawArea.MCDMng.GetFilePoint(ent.GetPointNo(0));
												if (fpt != null && fpt.IsValid())
												{
                                                    fpt.Offset(offset);
												}
											}
										}
									}
								}
								else
								{
									//east
									filept[0].east=drawArea.DgsMng.DGSReadoutQDX;
								}
							}
							else if (command == "Last.Point.Y")
							{
								//north
                                if (drawArea.DgsMng.DGS.IsDGSLathe)
                                {
                                    filept[0].north = drawArea.DgsMng.DGSReadoutQDY * -1d;
                                }
                                else
                                {
                                    filept[0].north = drawArea.DgsMng.DGSReadoutQDY;
                                }
							}
							else if (command == "Last.Point.Z")
							{
								//height
								filept[0].height=(float)(drawArea.DgsMng.DGSReadoutQDZ);
							}
                            if (drawArea.IsDGSMeltaDexOnly)
                            {
                                drawArea.SetSquareCodes();
                            }
                            drawArea.UpdateRelatedEntities(selectedPoints);
							UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
						}
					}
					else if (command == "Last.Rectangle.X" || command == "Last.Rectangle.Y"
						|| command == "Last.Rectangle.BearingFrom")
					{
						using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Move"))
						{
							// Only the first four points are repositioned after expanding or
							// rotating.
							if (command == "Last.Rectangle.X")
							{
                                GeometryTools.ExpandRectangle(pts, drawArea.DgsMng.DGSReadoutQDX, 0);
                            }
							if (command == "Last.Rectangle.Y")
							{
                                GeometryTools.ExpandRectangle(pts, 0, drawArea.DgsMng.DGSReadoutQDY);
							}
							if (command == "Last.Rectangle.BearingFrom")
							{
                                GeometryTools.RotateRectangle(pts, drawArea.DgsMng.DGSReadoutQB);
                            }
							int ctr = 0;
							foreach (JaltaRa.PointD p in pts)
							{
								if (ctr < 4)	{	filept[ctr].SetPosition(p);	}
								ctr++;
							}
                            if (drawArea.IsDGSMeltaDexOnly)
                            {
                                drawArea.SetSquareCodes();
                            }
                            drawArea.UpdateRelatedEntities(selectedPoints);
							UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
						}
					}
					else if (command == "Last.Line.Diameter")
					{
						// The difference is QDY less the absolute north of point 1, which both
						// modes use, and both points move north by it. Example: QDY 20 and an
						// absolute north of 8 lower both norths by 12.
						bool edit = drawArea.PostBackMng.GetModifier("Last.Line") == "Edit";
						int keyep=edit?1:0;
						int keyp2 = edit ? 0 : 1;
						uint[] ptnos = drawArea.PostBackMng.GetLinkPoints("Points");
						string code = filept[keyp2].code;
						uint ptFrom = filept[keyp2].ptno;
                        if (edit)
                        {
                            distance = drawArea.DgsMng.DGSReadoutQDY - System.Math.Abs(filept[keyep].north);
                        }
						else
						{
                            distance = drawArea.DgsMng.DGSReadoutQDY - System.Math.Abs(filept[keyp2].north);
						}
						using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Shift"))
						{
                            filept[0].north -= distance; filept[1].north -= distance;
							drawArea.PostBackMng.Add(new string[] {"Last.Line", File_MCD.TextXML.CreateName(clickPointNos[0], clickPointNos[1])}, true);
                            if (drawArea.IsDGSMeltaDexOnly)
                            {
                                drawArea.SetSquareCodes();
                            }
                            drawArea.UpdateRelatedEntities(selectedPoints);
							UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
						}
					}
					else if (command == "Last.Arc.Radius")
					{
						// Both ends move to LastToolRadius from centre point 2, along their
						// current bearings.
						SurveyMaths.polar(filept[0].east - filept[2].east, filept[0].north - filept[2].north, ref brg1, ref distance);
						SurveyMaths.polar(filept[1].east - filept[2].east, filept[1].north - filept[2].north, ref brg2, ref distance);
						double radi = this.App.PgmSet.GetToolSettings.LastToolRadius;
						SurveyMaths.coord(brg1, radi, ref xoffset, ref yoffset);
						SurveyMaths.coord(brg2, radi, ref cx, ref cy);
						using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Arc.Edit"))
						{
							filept[0].SetPosition(filept[2]);
							filept[0].Offset(xoffset, yoffset);
							filept[1].SetPosition(filept[2]);
							filept[1].Offset(cx, cy);
							drawArea.PostBackMng.Add(new string[] {"Last.Arc.Radius", File_MCD.TextXML.CreateName(clickPointNos[0], clickPointNos[1])}, true);
							UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
						}
					}
					else if (command == "Last.Circle.Diameter")
					{
						SurveyMaths.polar(filept[0].east - filept[2].east, filept[0].north - filept[2].north, ref brg1, ref distance);
						// The edge point is placed half of QD from the centre along its old
						// bearing, and the diameter is kept as the last circle diameter.
						// TrimExtendCircle rebuilds the circle, and the old edge point is deleted
						// if it is now unused.
						SurveyMaths.coord(brg1, drawArea.DgsMng.DGSReadoutQD / 2.0, ref xoffset, ref yoffset);
						this.App.PgmSet.GetToolSettings.LastDGSCircleDiameter = drawArea.DgsMng.DGSReadoutQD;
						double[] xy = {filept[2].east,filept[2].north, filept[2].east + xoffset, filept[2].north + yoffset};
						using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Trim.Extend"))
						{
                            TrimExtendCircle(drawArea, xy, filept[0].code, PointData);
							drawArea.MCDMng.DeletePointIfUnused(drawArea.LayerMng, filept[0].ptno);
							drawArea.PostBackMng.Add(new string[] {"Last.Circle", File_MCD.TextXML.CreateName(clickPointNos[0], clickPointNos[1])}, true);
                            if (drawArea.IsDGSMeltaDexOnly)
                            {
                                drawArea.SetSquareCodes();
                            }
                            drawArea.UpdateRelatedEntities(selectedPoints);
							UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
						}
					}
					else if (command == "Last.PCD.BearingFrom")
					{
						// Recreates the pattern on the arc through the selected points with the
						// last quantity and diameter, using QB as the angle and replacing existing
						// circles.
						Entity oldEnt = drawArea.LayerMng.FindEitherEntity(selectedPoints, typeof(Draw2PointArc));
						if(oldEnt!=null)
						{
                            CreatePCDEntities(drawArea, oldEnt, (int)this.App.PgmSet.GetToolSettings.LastPCDQuantity,
								this.App.PgmSet.GetToolSettings.LastPCDDiameter, drawArea.DgsMng.DGSReadoutQB, false);
							drawArea.PostBackMng.Add(new string[] {"Last.PCD.BearingFrom", File_MCD.TextXML.CreateName(selectedPoints)});							
						}
					}
					else if (command == "Last.Line.Distance" || command == "Last.Line.BearingFrom")
					{
						// Traced through, both edit and non-edit end with keySource 0 and
						// keyBalance 1, so the line is measured from point 0 to point 1. Example:
						// with length 5 and QD 8, edit mode moves the end by 3, while otherwise
						// the end is set 8 from the source. The bearing command keeps the length
						// and uses QB.
						bool zeroOffsetFrom = SurveyMaths.iszero(filept[0].north);
						bool zeroOffsetTo = SurveyMaths.iszero(filept[1].north);
						bool edit = drawArea.PostBackMng.GetModifier("Last.Line") == "Edit";
						uint[] ptnos = drawArea.PostBackMng.GetLinkPoints("Points");
						int keySource = edit ? 0 : 1;
						int keyBalance = edit ? 1 : 0;
						if (command == "Last.Line.BearingFrom" || command == "Last.Line.Distance")
						{
							if (!edit)
							{
								keySource = edit ? 1 : 0;
								keyBalance = edit ? 0 : 1;
							}
						}
						SurveyMaths.polar(filept[keyBalance].east - filept[keySource].east, filept[keyBalance].north - filept[keySource].north, ref brg1, ref distance);
						if (command == "Last.Line.Distance")
						{
							if (edit)
							{
								SurveyMaths.coord(brg1, drawArea.DgsMng.DGSReadoutQD - distance, ref xoffset, ref yoffset);
							}
							else
							{
								SurveyMaths.coord(brg1, drawArea.DgsMng.DGSReadoutQD, ref xoffset, ref yoffset);
							}
						}
						else if (command == "Last.Line.BearingFrom")
						{
							SurveyMaths.coord(SurveyMaths.degrees(drawArea.DgsMng.DGSReadoutQB), distance, ref xoffset, ref yoffset);
						}
                        double[] xy = { filept[keySource].east, filept[keySource].north, filept[keySource].east + xoffset, filept[keySource].north + yoffset };
						string cde = filept[keyBalance].code;
						uint oldp = filept[keyBalance].ptno;
						bool multiEdge = false;
						using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Trim.Extend"))
						{
							if (command == "Last.Line.Distance" && edit)
							{
								// Edit mode selects the click points and moves the entities by the
								// offset; a balloon appears when more than one entity moved.
								multiEdge = true;
								System.Collections.SortedList selection = new System.Collections.SortedList();
								drawArea.LayerMng.SelectPoint(clickPointNos[0], false);
                                drawArea.LayerMng.SelectPoint(clickPointNos[1], true);
                                drawArea.LayerMng.MoveAllEntities(selection, true, xoffset, yoffset, 0, false, true);
								drawArea.UpdateRelatedEntities(selection);
								if (selection.Count > 1) drawArea.ShowBalloon("DGS.Segment.Bulk.Change");
							}
							else
							{
								TrimExtendLineArc(drawArea, null, xy, cde, false, false, PointData);
							}
							// The old balance point is deleted only when unused, and not in
							// edit-distance mode.
							if (!multiEdge) drawArea.MCDMng.DeletePointIfUnused(drawArea.LayerMng, oldp);
							drawArea.PostBackMng.Add(new string[] {"Last.Line", File_MCD.TextXML.CreateName(clickPointNos[0], clickPointNos[1])}, true);
                            drawArea.UpdateRelatedEntities(selectedPoints);							
                            if (drawArea.IsDGSMeltaDexOnly)
                            {
                                drawArea.SetSquareCodes();
                            }
                            changed = true;
							UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
						}
						// Lathe areas warn when an end that sat on north 0 is now off it.
						if ((zeroOffsetFrom || zeroOffsetTo) && drawArea.IsDgs && drawArea.DgsMng.DGS.IsDGSLathe)
						{
							if (!edit)
							{
                                if (zeroOffsetFrom && !SurveyMaths.iszero(xy[1]))
                                {
                                    drawArea.ShowBalloon("DGS.Move.Off.Centre");
                                }
                                else if (zeroOffsetTo && !SurveyMaths.iszero(xy[3]))
							    {
                                    drawArea.ShowBalloon("DGS.Move.Off.Centre");
							    }
							}
							else if (zeroOffsetFrom && !SurveyMaths.iszero(xy[3]))
							{
                                drawArea.ShowBalloon("DGS.Move.Off.Centre");
							}
							else if (zeroOffsetTo && !SurveyMaths.iszero(xy[1]))
							{
                                drawArea.ShowBalloon("DGS.Move.Off.Centre");
							}
						}
					}
				}
			}
			if (changed && drawArea.DcmMng.IsDGSAnnotationInUse)
			{
				drawArea.CommandRefreshAnnotation();
			}
		}

		protected long GetAutoStringLayerID(DrawAreaControl drawArea, uint[] PointNos)
		{
			// Finds the arc (when the third number is set) or the line on the points. On an
			// internal layer with fewer than 250 geometries, the layer ID is returned; at 250 or
			// more, -1. Anything else gives 0. PointNos needs three elements.
			if (PointNos != null) 
			{
				Entity ent = null;
				if (PointNos[2] != 0)
				{
					ent = drawArea.LayerMng.FindEntity(PointNos[0], PointNos[1], PointNos[2], typeof(Draw2PointArc)); 
				}
				if (ent == null)
				{
					ent = drawArea.LayerMng.FindEntity(PointNos[0], PointNos[1], typeof(DrawLine));
				}
				if (ent != null)
				{
					Layer layeron = drawArea.LayerMng.GetLayerByID(ent.LayerID);
					if (layeron.LayerInternal)
					{
						if (layeron.GraphicEntities.CountGeometry < 250)
						{
							return layeron.ID;
						}
						else
						{
							return -1;
						}
					}
				}
			}
			return 0;
		}

		protected bool CreatePCDEntities(DrawAreaControl drawArea, Entity circleEntity, int quantity, double diameter, double angle, bool addnew)
		{
			// Returns false only for a null entity or missing points, and true otherwise, even
			// when nothing is created. The radius is half the diameter rounded to three places;
			// example: 12.3456 gives 6.173. Positions come from CreatePCDArcs and are used only
			// when there are at least two. Without addnew, circles whose points pass IsPointOnArc
			// at tolerance 0.005 are deleted along with both their points. Expects PointData to be
			// set.
			if (circleEntity == null)
			{
				return false;
			}
			uint[] ptnos = circleEntity.GetAllPointNos();
			int deletedCount = 0;
			ArrayList pcd = GeometryTools.CreatePCDArcs(drawArea.MCDMng, ptnos, quantity, angle);
			MCfilept p1 = drawArea.MCDMng.GetFilePoint(ptnos[0]);
			MCfilept p2 = drawArea.MCDMng.GetFilePoint(ptnos[1]);
            if (p1 == null || p2 == null)
            {
                return false;
            }
            double radius = System.Math.Round(diameter / 2, 3);
            uint[] outpts = new uint[2];
            double dummy = 0, node = 0;
			if (pcd.Count > 1)
			{
				using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Insert.PCD.Arcs"))
				{
					if (!addnew)
					{
						ArrayList alist = drawArea.MCDMng.GetAllCirclePoints();
						for (int i = 0; i < alist.Count - 1; i += 2)
						{
							uint p3 = (uint)alist[i];
							uint p4 = (uint)alist[i + 1];
							Entity entArc = drawArea.LayerMng.FindEitherEntity(p3, p3, p4, typeof(Draw2PointArc));//Either are refs
							if (entArc != null)
							{
								MCfilept p5 = drawArea.MCDMng.GetFilePoint(p4);
								if (p1 != null && p2 != null && p5 != null
									&& SurveyMaths.IsPointOnArc(p1.GetPointD(), p1.GetPointD(), p2.GetPointD(), p5.east, p5.north, 0.005, ref dummy, ref node))
								{
									drawArea.MCDMng.DeleteEntity(drawArea.LayerMng, entArc);
									drawArea.MCDMng.DeleteEntity(drawArea.LayerMng, p3);
									drawArea.MCDMng.DeleteEntity(drawArea.LayerMng, p4);
									deletedCount++;
								}
							}
						}
					}
					foreach (JaltaRa.PointD p in pcd)
					{
						JaltaRa.PointD end = new JaltaRa.PointD(p.X, p.Y);
						JaltaRa.PointD start = new JaltaRa.PointD(p.X, p.Y + radius);
						Draw2PointArc darc = new Draw2PointArc(drawArea, start, start, end);
                        PointData.DefaultCode = MC_Constants.DGS_CODE_JOIN_ANY;
                        // A centre point already there is reused, with its symbol updated to the
                        // join code; otherwise it is added with height skipped.
                        outpts[0] = drawArea.MCDMng.FindMCPoint(end.X, end.Y);
                        if (outpts[0] != 0)
                        {
                            drawArea.ResetPointSymbolUpdate(PointData.DefaultCode, outpts[0]);
                        }
                        else
                        {
                            PointData.ArcCentrePointOrSkipHeight = true;
                            outpts[0] = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, end.X, end.Y, 
                                PointData, 0);
                        }
                        PointData.DefaultCode = "TEXT";
                        PointData.ArcCentrePointOrSkipHeight = false;
						// The edge point sits one radius north of the centre, coded TEXT, and
						// fills both end slots of a full circle.
						outpts[1] = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, start.X, start.Y, 
                                PointData, 0);
						darc.SetPointNo(0, outpts[1]);
						darc.SetPointNo(1, outpts[0]);
						darc.SetPointNo(2, outpts[1]);
                        darc.Invalidate();
                        if(darc.IsValid())
                        {
							darc.AddObjectToDrawingAndMC();
						}
					}
					UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
				}
			}
			return true;
		}
        #endregion

        #endregion
	}
}
