/*
 * Builds or updates a named terrain surface from a one-step form. GetInputData parses the form,
 * enables the dependent controls, and shows a surface's statistics when its name changes. It
 * offers to create a surface that does not exist. NewEntity revalidates, then works inside one
 * locked undo step: it sets up surface managers, and when all contourable points are wanted it
 * first gathers new ones into a point selection layer. It then runs the terrain update. The form
 * is closed afterwards and the drawing rebuilt.
 */
using System;
using File_MCD;
using Base.Drawing;
using JaltaRa;
using ControlBase;
using ControlBase.CaldeLin;
using ControlManager;
using ResourcesBase;
using CommonSettings;
using System.Collections;
using System.Collections.Generic;

namespace DrawTools
{
    class ToolSurfaceCreate : ToolLine
    {
        /// <summary>
        /// Form values stored by GetInputData and read by NewEntity.
        /// </summary>
        private string surface;
        private bool allContourablePointsCheck;
        private string select;
        private bool deleteLongEdgeTriangles;
        private double edgeLength;
        private bool checkDuplicates;
        /// <summary>
        /// Statistics load only when the entered name differs from this; ToolStart clears it.
        /// </summary>
        private string prevSurfaceName = "";

        public ToolSurfaceCreate(App.AppManager Appin) : base(Appin)
        {
        }

        public ToolSurfaceCreate(App.AppManager Appin, string data, int type) : base(Appin)
        {
            Ex = data;
            ToolType = type;
        }

        public override void Initial()
        {
            base.Initial();

			Steps = 1;
			AddFirstMenuName("Terrain.Create");
			UseExtendedDataEntry = false;
			AllowNewPoint = false;
			SnapPoint = SnapTypeAllowed.NoSnap;
			SnapGrid = SnapTypeAllowed.NoSnap;
		}

		public override void ToolStart(string func, DrawAreaControl drawArea)
		{
			base.ToolStart(func, drawArea);
			prevSurfaceName = "";
            
			if (Ex == "Build")
			{
			
				drawArea.MCDMng.GetJobSurfacesReadOnly();

				if (!ValidInputForm())
					InputForm = drawArea.FormFactory.CreateForm(ToolType);
			}

			if (ValidInputForm())
			{
				InputShow();
				ToolSetFocus(drawArea);
                // Makes the form report each change, so InputChanged reruns GetInputData as the
                // user edits.
                InputForm.SendCommand("InputForm.InputChangedSendMessage");
			}
		}

		public override bool InputChanged(DrawAreaControl drawArea, string[] data)
		{
			bool result = false;

			if (GetInputData(drawArea, data))
			{
				result = true;
			}

			return result;
		}

		/// <summary>
		/// Field order: data[1] surface, [2] all contourable points, [3] selection, [4] delete long
		/// edges, [5] edge length, [6] check duplicates. Each EnableControl runs after step has
		/// advanced, so it targets the next field: the selection is disabled when all points are
		/// used, and edge length is enabled only with long-edge deletion.
		/// </summary>
		public override bool GetInputData(DrawAreaControl drawArea, string[] data)
		{
			bool result = false;
			int step = 1;

			try
			{
				surface = data[step++];

				allContourablePointsCheck = CurrentSettings.BooleanValue(data[step++]);
				InputForm.EnableControl(step, -1, !allContourablePointsCheck);
				select = data[step++];
				deleteLongEdgeTriangles = CurrentSettings.BooleanValue(data[step++]);
				InputForm.EnableControl(step, -1, deleteLongEdgeTriangles);
				edgeLength = App.PgmSet.DistanceValue(data[step++]);
				checkDuplicates = CurrentSettings.BooleanValue(data[step++]);
				step = 99;
			}
			catch (Exception ex)
			{
				ToolError(step - 1, ex.Message);
			}
			finally
			{
				if (step >= 99)
				{
					string concat = "";
					bool newed = true;
					result = true;

					if (!string.IsNullOrEmpty(surface))
					{
						bool deleted = false;
						string selectionData = "";

						foreach (MCSurface s in drawArea.MCDMng.GetJobSurfaces())
						{
							// An exact name match loads statistics once per name change. The
							// case-insensitive match only decides whether the surface is new, so
							// "ground" against "GROUND" is not offered as new but loads no
							// statistics.
							if (s.Name == surface && prevSurfaceName != surface)
							{
								concat = s.GetStatistics(out deleted);
								prevSurfaceName = surface;
								selectionData = s.SelectionData;
								s.AllData = allContourablePointsCheck;
							}
							if (s.Name.ToLower() == surface.ToLower())
							{
								newed = false;
							}
						}

						if (!string.IsNullOrEmpty(concat))
						{
							InputForm.SetExtraData("SurfaceStatistics", new string[1] { concat });
							InputForm.SetExtraData("SetSelection", new string[1] { selectionData });
							InputForm.SetExtraData("ResetDeleted", new string[1] { deleted.ToString() });
						}

						// Declining creation fails validation on field 1.
						if (newed)
						{
							if (Base.MessageBox.AskYesNo(string.Format(PDN_Resources.GetString("Surface.New.Job.Surface.Text"), surface)))
							{
								drawArea.MCDMng.CreateNewJobSurface(surface);
							}
							else
							{
								result = ToolError(1, PDN_Resources.GetString("Help.FrmSurfaceCreate.comboBoxSurface.Text"));
							}
						}
					}

					// Without the all-points option, a selection is required, else field 3 fails.
					if (!allContourablePointsCheck && string.IsNullOrEmpty(select))
					{
						result = ToolError(3, PDN_Resources.GetString("mc.Error.Surface.Points.Error"));

					}
				}
			}

			return result;

		}

		public override bool NewEntity(DrawAreaControl drawArea, string[] data)
		{
			bool result = false;
			string[] newData = new string[10];
			int pointType = 0;
			bool refresh = true;

			if (data[0] == "Build" && GetInputData(drawArea, data))
			{
				bool resetDeleted = false;
				int surfaceCount = 0;

				if (ValidInputForm())
				{
					resetDeleted = InputForm.GetExtraData("ResetDeleted") == "true";
					InputForm.SendCommand("InputForm.InternalFlag.True");
					InputForm.Hide();
					drawArea.ViewRefresh();
				}

				// All surface changes form one undo step, committed when the block ends.
				using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Terrain.Create"))
				{
					drawArea.MCDMng.CreateSurfaceManagers(App.PgmSet);
					if (allContourablePointsCheck)
					{
						// The upper-cased surface name serves as the selection text and the new
						// layer's short name.
						select = surface.ToUpper();
						drawArea.MCDMng.GetJobSurfacesReadOnly(out surfaceCount);
						drawArea.MCDMng.ClearTriangles();
						drawArea.CreateTrianglePointList(select);
						ListEntityBase lbAll = new ListPointSelection(MC_Constants.LayerAllKey, drawArea);

						SortedList<uint, bool> sl = new SortedList<uint, bool>(512);
						SortedList<long, bool> layers = new SortedList<long, bool>(64);
						// Selects everything, then keeps selected, non-temporary, undeleted point
						// entities on live layers whose file point is contourable and not yet a
						// triangle point. The sorted lists drop repeated point numbers and layer
						// ids and keep points ascending.
						if (drawArea.CreateRangeSelection(lbAll, false, false, false) > 0)
						{
							foreach (Layer layer in drawArea.TheLayers)
							{
								if (!layer.Deleted)
								{
									foreach (Entity entity in layer.Items)
									{
										long id = layer.ID;
										if (entity.Selected && !entity.TemporaryEntry && !entity.Deleted && entity is DrawPoint)
										{
											uint pointNo = entity.GetPointNo(0);
											MCfilept fp = drawArea.MCDMng.GetFilePoint(pointNo);
											if (fp != null && fp.Contourable(App.PgmSet.NULLHeightWorld))
											{
												if (!drawArea.MCDMng.HasTrianglePoint(pointNo))
												{
													if (!sl.ContainsKey(pointNo))
													{
														sl.Add(pointNo, false);
													}
													if (!layers.ContainsKey(id))
													{
														layers.Add(id, false);
													}
												}
											}
										}
									}
								}
							}
						}
						// More than three points are needed for a new selection layer; with three,
						// only a log line is written.
						if (sl.Count > 3)
						{
							ListPointSelection lps = new ListPointSelection(drawArea.mcd.NextLayerId(), drawArea);
							System.Collections.ArrayList points = new System.Collections.ArrayList(sl.Count + 16);
							foreach (uint pointNo in sl.Keys)
							{
								points.Add(pointNo);
							}
							lps.SetPointsText(Utility.GetPointSelectionString(App.PgmSet, "", Utility.GetPointNumberRangeStrings(points)));
							foreach (long id in layers.Keys)
							{
								lps.AddLayer(id);
							}
							lps.ShortName = select;
							drawArea.LayerMng.CreateNewPointSelectionLayer(lps);
							drawArea.JobLogMng.WriteLine("New Point Selection; " + sl.Count + " points in Surface: " + surface);
						}
						else
						{
							drawArea.JobLogMng.WriteLine("No new point Selection created for Surface: " + surface);
						}
					}

					// The returned count decides success; refresh is set by the call and decides
					// whether the later rebuild happens.
					pointType += drawArea.CommandTerrainUpdate(surface, select, surfaceCount <= 1 && allContourablePointsCheck, checkDuplicates, deleteLongEdgeTriangles, edgeLength, ref refresh, resetDeleted);

					ArrayList all2 = drawArea.MCDMng.GetJobSurfacesReadOnly(out surfaceCount);
					// With exactly one surface, view contour steps are taken from a surface marked
					// in use.
					if (surfaceCount == 1)
					{
						
						foreach (MCSurface s in all2)
						{
							if (s.InUse)
							{
								App.PgmSet.GetViewSettings.MinorContourStep = s.MinorContourStep;
								App.PgmSet.GetViewSettings.MajorContourStep = s.MajorContourStep;
							}
						}
					}

					UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
				}
			}

			// The form is closed whether or not the build ran.
			if (ValidInputForm())
			{
				InputForm.Close();
			}

			// On failure the tool is cancelled and the drawing is still rebuilt.
			if (pointType > 0) //get out of here now if no valid data entered
			{
				if (refresh)
					drawArea.CommandRebuildNow();
				result = true;
			}
			else
			{
				ToolCancel(drawArea);
				drawArea.CommandRebuildNow();
			}

			return result;
		}

		public override void OnMouseUp(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
		{
            
		}

		public override void OnMouseMove(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
		{
			// Grid snapping is forced off on every move.
			SnapGrid = SnapTypeAllowed.NoSnap;
			PointD pt = drawArea.BackTrackMouseD(e.Location);
			PointI ptInt = new PointI(e.Location);

			CurrentStep = CurrentEditControl();
			SnapGuidePoint(drawArea, ptInt, ref pt);
			drawArea.ViewRefresh();
		}
	}
}
