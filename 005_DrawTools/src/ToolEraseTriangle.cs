using DrawTools.App;
using Base.Drawing;
using JaltaRa;

namespace DrawTools
{
	/// <summary>
	/// Erase triangle tool
	/// </summary>
	class ToolEraseTriangle : ToolObject
	{
		#region variables
		/// <summary>
		/// The three vertex point numbers of the triangle to remove. The order matters for
		/// FindAllTriangles and RemoveTriangle.
		/// </summary>
		uint[] ptnos = new uint[3];
		/// <summary>
		/// When true, the nearest-triangle search is limited to edge triangles, as set by the
		/// form's EdgeOnly extra data.
		/// </summary>
		bool edgeOnly = true;
		#endregion
		#region constructors
		public ToolEraseTriangle(AppManager Appin)
			: base(Appin)
		{
		}
		#endregion
		#region Public methods
        /// <summary>
        /// set toolname, steps, IsDGS and snap definitions.
        /// </summary>
        public override void Initial()
		{
			AddFirstMenuName("Erase.Triangle");
			// This fixed tool type selects the input form that FormFactory creates in ToolStart.
			ToolType = 51;
			Steps = 3;
			SnapPoint = SnapTypeAllowed.PointSnap;
			SnapGrid = SnapTypeAllowed.GridSnap;
			UseExtendedDataEntry = false;
			AllowObjectSelectionMenu = true;
			base.Initial();
		}
		public override void ToolStart(string func, DrawAreaControl drawArea)
		{
			base.ToolStart(func, drawArea);

			if (!ValidInputForm())
			{
				InputForm = drawArea.FormFactory.CreateForm(ToolType);
			}
			InputShow();
			// add switches
			if (Switches.Count == 0)
			{
				AddFormSwitch(drawArea, "07.Auto.Store");
			}
			// set focus
			base.ToolSetFocus(drawArea);
		}
		public override void ToolReDraw(DrawAreaControl dac)
		{
			TrackerReset(dac);
			base.ToolReDraw(dac);
		}
		public override bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint)
		{
			bool selected = false;
			// Selection is passed on to the base, and false is always returned, so a picked object
			// never completes this tool.
			RelayObjectSelection(drawArea, obj);
			return selected;
		}
		/// <summary>
		/// Process input form data sent from current editor
		/// </summary>
		/// <param name="drawArea">The active drawing area</param>
		/// <param name="data">The form data</param>
		/// <returns>Ok (true) or error (false)</returns>
		public override bool GetInputData(DrawAreaControl drawArea, string[] data)
		{
			bool valid = false;
			int i = 1;
			// enforce anticlockwise direction
			if (CurrentEntity != null)
			{
				// The second and third tracker points are swapped so that the triangle vertices
				// are traversed anticlockwise.
				CurrentEntity.GetTrackerData(clickPointNos, trackerPoints);
				PointD ert = new PointD(trackerPoints[1]);
				trackerPoints[1].Copy(trackerPoints[2]);
				trackerPoints[2].Copy(ert);
			}
			try
			{
				// data... three triangle points, edge only flag
				ptnos[0] = PointValidation(drawArea, 0, data[i++]);
				ptnos[1] = PointValidation(drawArea, 1, data[i++]);
				ptnos[2] = PointValidation(drawArea, 2, data[i++]);
				// data[4] is the edge-only flag. The three fields before it are point numbers, and
				// the first bad one throws and is reported by index.
				edgeOnly = CommonSettings.CurrentSettings.BooleanValue(data[i++]);
				i = 99;
			}
			catch (System.Exception e)
			{
				ToolError(i - 1, e.Message);
			}
			finally
			{
				if (i >= 99)
				{
					valid = true;
				}
			}
			return valid;
		}
		/// <summary>
		/// Process input form data sent from current editor for refreshing the tracker/preview
		/// </summary>
		/// <param name="drawArea">The active drawing area</param>
		/// <param name="data">The form data</param>
		/// <returns>Ok (true) or error (false)</returns>
		public override bool InputChanged(DrawAreaControl drawArea, string[] data)
		{
			bool valid = false;
			// While the form is being edited live, errors should not take the focus away from the
			// field being typed in.
			FocusOnError = false;
			if (GetInputData(drawArea, data))
			{
				valid = true;
			}
			return valid;
		}
		/// <summary>
		/// Handle form input or tracker completion
		/// </summary>
		/// <param name="drawArea">The active drawing area</param>
		/// <param name="data">The form data</param>
		/// <returns>Ok (true) or error (false)</returns>
		public override bool NewEntity(DrawAreaControl drawArea, string[] data)
		{
			bool valid = false;
			ToolErrorFlag = false;
			if (GetInputData(drawArea, data))
			{
                int tricount = drawArea.FindAllTriangles(ptnos);
				// Removal goes ahead only when exactly one triangle matches. No match or several
				// matches (with duplicate triangles) are each reported and nothing is removed.
				if (tricount == 0)
				{
					DisplayMessage(drawArea, "mc.Error.Triangle.Remove.110.Error");
					valid = false;
				}
				else if (tricount > 1)
				{
					DisplayMessage(drawArea, "mc.Error.Triangle.Remove.100.Error");
					valid = false;
				}
                else
                {
                    drawArea.RemoveTriangle(ptnos);
                    drawArea.StatusMessage("mc.Error.Triangle.Removed");
                    valid = true;
                }
            }
            if (valid)
            {
                // The terrain model is rebuilt with a delay after the removal, not at once.
                drawArea.PostCommandRebuildDelay();
                drawArea.StatusMessage("mc.Error.Triangle.Removed.Ok");
            }
            return valid;
		}
		public override void TrackerReset(DrawAreaControl drawArea)
		{
			// clear dynamic entities
			DestroyCurrentEntity();
			CurrentStep = 1;
			// Array.Initialize does nothing on a uint array, so ptnos keeps its values until the
			// next parse overwrites them.
			ptnos.Initialize();
			Tool.ClearStatusMessage(drawArea);
		}
		/// <summary>
		/// Not used
		/// </summary>
		/// <param name="drawArea"></param>
		/// <param name="handle"></param>
		/// <param name="clickPoint"></param>
		/// <param name="snapptno"></param>
		public override void TrackerUpdate(DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno)
		{
		}
		/// <summary>
		/// Set control focus to respective widget by index
		/// Respond to current action with next action or process input
		/// </summary>
		/// <param name="drawArea">The active drawing area</param>
		/// <param name="e">Mouse position, modifier keys and clicks</param>
		public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
		{
			PointD cPoint = drawArea.BackTrackMouseD(e.Location);
			PointI cPointi = new PointI(e.Location);
			SetCurrentEditControl();
			string[] fields = new string[10];
			uint ptno = SnapGuidePoint(drawArea, cPointi, ref cPoint, false); 
			if (!BreakCurrentAction)
			{
				// A click that snaps to no point picks the triangle under the cursor. A snapped
				// point fills the field for the current vertex instead.
				if (ptno == 0)
				{
					cPoint = SnapClickPoint(drawArea, cPoint);
					PointW ptw = new PointW(cPoint);
					string s = InputForm.GetExtraData("EdgeOnly");
					edgeOnly = s.ToLower().Contains("true");
					// This local ptnos hides the field. The found vertices only reach the field
					// through the form fields and GetInputData.
					uint[] ptnos = drawArea.MCDMng.FindNearestTriangle(ptw.e, ptw.n, true, edgeOnly);
					if (ptnos != null && ptnos.Length == 3)
					{
						drawArea.LayerMng.UnSelectAll();
						drawArea.LayerMng.SelectObject(ptnos[0]);
						drawArea.LayerMng.SelectObject(ptnos[1]);
						drawArea.LayerMng.SelectObject(ptnos[2]);
						fields[0] = App.PgmSet.IntegerText(ptnos[0]);
						fields[1] = App.PgmSet.IntegerText(ptnos[1]);
						fields[2] = App.PgmSet.IntegerText(ptnos[2]);
						InputSetData(fields);
						// All three vertices are now filled, so the tool moves to the last step
						// before trying auto-store.
						CurrentStep = 3;
						if (!ToolAutoStore(drawArea))
						{
							NextStep();
						}
						InputSetFocusToControl(1);
	                }
	                else
					{
						DisplayMessage(drawArea, "mc.Error.Triangle.NotFound");
					}
				}
				else
				{
					if (ptno != 0)
					{
						TrackerUpdate(drawArea, CurrentStep, cPoint, ptno);
						if (ValidInputForm())
						{
							fields[CurrentStep - 1] = App.PgmSet.IntegerText(ptno);
							InputSetData(fields);
							if (!ToolAutoStore(drawArea))
							{
								NextStep();
							}
							InputSetFocusToControl(false);
						}
					}
				}
			}
			ActivateInputForm(drawArea);
			base.OnMouseUp(drawArea, e);
		}
		/// <summary>
		/// Process mouse movement for current action
		/// </summary>
		/// <param name="drawArea">The active drawing area</param>
		/// <param name="e">Mouse position</param>
		public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
		{
			PointD mPoint = drawArea.BackTrackMouseD(e.Location);
			PointI mPointi = new PointI(e.Location);
			SnapGuidePoint(drawArea, mPointi, ref mPoint);
            base.OnMouseMove(drawArea, e);
		}
		#endregion
	}
}
