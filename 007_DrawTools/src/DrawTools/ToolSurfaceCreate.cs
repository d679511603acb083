using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Collections;
using File_MCD;
using Base;
using JaltaRa;
using DrawTools;
using DrawTools.App;
using ControlBase;
using ControlBase.CaldeLin;
using ResourcesBase;
using Keys = Base.Keys;
using MouseEventArgs = Base.Drawing.MouseEventArgs;
using MessageBox = Base.MessageBox;
using Base.Drawing;

namespace DrawTools
{
	class ToolSurfaceCreate : ToolLine
	{
		/// <summary>
		/// Name of the surface to build. A name that no job surface has yet leads to a prompt to
		/// create one.
		/// </summary>
		string surface = "";
		bool allContourablePointsCheck = false;
		string select;
		bool deleteLongEdgeTriangles = false;
		double edgeLength = 0;
		bool checkDuplicates = false;

		// mod 16-7-14 optimise terrian edit
		string prevSurfaceName = "";

		public ToolSurfaceCreate(DrawTools.App.AppManager Appin)
			: base(Appin)
		{
		}

		public ToolSurfaceCreate(DrawTools.App.AppManager Appin, string data, int type)
			: base(Appin)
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

			if (this.Ex == "Build")
			{
				drawArea.MCDMng.GetJobSurfacesReadOnly();

				if (!ValidInputForm())
				{
					InputForm = drawArea.FormFactory.CreateForm(ToolType);
				}
			}

			if (ValidInputForm())
			{
				InputShow();
				ToolSetFocus(drawArea);

				// mod 9-8-13 was getting comparable error on warning to ever hit ok, 
				// since mods to listarrayfile to migrate from edition 5; since cells changed at the outset, comparable to hit ok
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

		public override bool GetInputData(DrawAreaControl drawArea, string[] data)
		{
			bool result = false;
			int k = 1;
			try
			{
				surface = data[k++];
				allContourablePointsCheck = CommonSettings.CurrentSettings.BooleanValue(data[k++]);
				// The selection field is disabled while all contourable points are used.
				InputForm.EnableControl(k, -1, !allContourablePointsCheck);
				select = data[k++];
				deleteLongEdgeTriangles = CommonSettings.CurrentSettings.BooleanValue(data[k++]);
				// The edge length field is enabled only when long-edge triangles are deleted.
				InputForm.EnableControl(k, -1, deleteLongEdgeTriangles);
				edgeLength = this.App.PgmSet.DistanceValue(data[k++]);
				checkDuplicates = CommonSettings.CurrentSettings.BooleanValue(data[k++]);
				k = 99;
			}
			catch (Exception e)
			{
				ToolError(k - 1, e.Message);
			}
			finally
			{
				if (k >= 99)
				{
					string stat = "";
					// mod 5-4-14 to allow just new surfaces to be created
					bool allowNewSurfaces = true;

					result = true;

					// if user renames current surface, assume they intend to use new surface, else they could continue with orig
					if (!string.IsNullOrEmpty(surface))
					{
						bool resetDeleted = false;
						string selString = "";
						foreach (MCSurface surf in drawArea.MCDMng.GetJobSurfaces())
						{
							// Statistics are loaded once per name change. The check is
							// case-sensitive, while the existence check below ignores case.
							if (surf.Name == surface && prevSurfaceName != surface)
							{
								// mod 2-1-12
								stat = surf.GetStatistics(ref resetDeleted);
								// mod 16-7-14 optimise terrian edit
								prevSurfaceName = surface;
								selString = surf.SelectionData;
								surf.AllData = allContourablePointsCheck;
							}

							if (surf.Name.ToLower() == surface.ToLower())
							{
								allowNewSurfaces = false;		// if already a surface with the selected name don't waste the user's time creating a new one
							}
						}

						if (!string.IsNullOrEmpty(stat))
						{
							InputForm.SetExtraData("SurfaceStatistics", new String[] { stat });
							InputForm.SetExtraData("SetSelection", new String[] { selString });
							InputForm.SetExtraData("ResetDeleted", new String[] { resetDeleted.ToString() }); // mod 2-1-12 for reselect
						}

						// Only names that differ from every existing surface, ignoring case,
						// prompt for a new surface. Declining marks the surface field as an error.
						if (allowNewSurfaces)	// mod 22-4-16 for spike
						{
							if (MessageBox.AskYesNo(string.Format(PDN_Resources.GetString("Surface.New.Job.Surface.Text"), surface)))
							{
								drawArea.MCDMng.CreateNewJobSurface(surface);
							}
							else
							{
								result = ToolError(1, PDN_Resources.GetString("Help.FrmSurfaceCreate.comboBoxSurface.Text"));
							}
						}
					}


					// mod 20-11-12 allow all points to be used in surface calcs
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
			string[] strarray = new String[10];
			int trianglesCount = 0;
			bool resetCameraPan = true;

			if ((data[0] == "Build") && GetInputData(drawArea, data))
			{
				bool deletedFlag = false;
				int loopNo = 0;

				if (ValidInputForm())
				{
					// Read before the form is hidden, because hiding it may refresh the input.
					deletedFlag = (InputForm.GetExtraData("ResetDeleted") == "true");
					InputForm.SendCommand("InputForm.InternalFlag.True");
					InputForm.Hide();		// hide input form, because most often below results in pre-recalc queried , s.t. it performs a refreshinput
					drawArea.ViewRefresh();
				}

				// The whole build runs under one undo step and the drawing lock. The commit near
				// the end of this block releases that lock.
				using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Terrain.Create"))
				{
					drawArea.MCDMng.CreateSurfaceManagers(App.PgmSet);

					// mod 15-6-13 using terrain derived from all data should have selected all points in the area; 
					// however this doesnt do for terrain editing forms work on points selection at there inception, with only a few ; the selection magically updates as they increase
					if (allContourablePointsCheck)
					{
						// create selection named by surface suffix .DTM or .TIN
						// mod 20-3-14 make selection uppercase to comply with mcd naming 
						this.select = this.surface.ToUpper();

						drawArea.MCDMng.GetJobSurfacesReadOnly(ref loopNo);
						drawArea.MCDMng.ClearTriangles();
						// mod 1-7-15 performance optimisation at drawarea.insertsurfacetriangle
						drawArea.CreateTrianglePointList(this.select);

						// add selection with name to list...
						ListEntityBase selListEntity = new ListPointSelection(MC_Constants.LayerAllKey, drawArea);

						SortedList<uint, bool> pointsFound = new SortedList<uint, bool>(512);
						SortedList<long, bool> layersFound = new SortedList<long, bool>(64);
						
						// load up the entire list of points : dependent on global PtSelection tool -- run to pick range of points
						// mod 15-9-16
						if (drawArea.CreateRangeSelection(selListEntity, false, false, false) > 0)
						{
							foreach (Layer layer in drawArea.TheLayers)
							{
								if (!layer.Deleted)
								{
									foreach (Entity entity in layer.Items)
									{
										long layerId = layer.ID;

										if (entity.Selected && !entity.TemporaryEntry && !entity.Deleted
											&& entity is DrawPoint)
										{
											uint pointNo = entity.GetPointNo(0);
											MCfilept filept = drawArea.MCDMng.GetFilePoint(pointNo);
											if (filept	!= null
												&& filept.Contourable(App.PgmSet.NULLHeightWorld)
												&& !drawArea.MCDMng.HasTrianglePoint(pointNo))
											{
												if (!pointsFound.ContainsKey(pointNo))
												{
													pointsFound.Add(pointNo, false);
												}

												if (!layersFound.ContainsKey(layerId))
												{
													layersFound.Add(layerId, false);
												}
											}
										}
									}
								}
							}
						}

						// there needs to be at least 3 points to build a triangle ...
						if (pointsFound.Count > 3)
						{
							ListPointSelection plist = new ListPointSelection(drawArea.mcd.NextLayerId(), drawArea);
							ArrayList pstring = new ArrayList(pointsFound.Count + 16);
							foreach (UInt32 key in pointsFound.Keys)
							{
								pstring.Add(key);
							}

							// add up point numbers in layer selection...
							plist.SetPointsText(Utility.GetPointSelectionString(this.App.PgmSet, "", Utility.GetPointNumberRangeStrings(pstring)));

							// add up layers in layer selection...
							foreach (long key in layersFound.Keys)
							{
								plist.AddLayer(key);
							}

							plist.ShortName = this.select;

							// add selection to list of selections ...
							drawArea.LayerMng.CreateNewPointSelectionLayer(plist);
							drawArea.JobLogMng.WriteLine("New Point Selection; " + pointsFound.Count + " points in Surface: " + surface);
						}
						else
						{
							drawArea.JobLogMng.WriteLine("No new point Selection created for Surface: " + surface);
						}
					}

					// mod 16-7-14, pass specified param to terrainupdate, so that already loaded, doesnt reload each time in terrain update!
					trianglesCount += drawArea.CommandTerrainUpdate(this.surface, this.select, loopNo <= 1 && this.allContourablePointsCheck, this.checkDuplicates,
						this.deleteLongEdgeTriangles, this.edgeLength, ref resetCameraPan, deletedFlag);
					ArrayList surfaces = drawArea.MCDMng.GetJobSurfacesReadOnly(ref loopNo);
					// loopNo 1 means new surfaces, and those take the contour steps of the surface
					// in use.
					if (loopNo == 1)
					{
						// mod 25-11-13 to ensure new surfaces rebuild correct levels ..
						foreach (MCSurface surf in surfaces)
						{
							if (surf.InUse)
							{
								this.App.PgmSet.GetViewSettings.MinorContourStep = surf.MinorContourStep;
								this.App.PgmSet.GetViewSettings.MajorContourStep = surf.MajorContourStep;
							}
						}
					}

					UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
				}
			}

			if (ValidInputForm())
			{
				InputForm.Close();
			}

			// The view is rebuilt here only when the camera pan is to be reset.
			if (trianglesCount > 0)
			{
				if (resetCameraPan)
				{
					drawArea.CommandRebuildNow();
				}
				result = true;
			}
			else
			{
				// mod 23.3.17 since this generates surface.initialise.step, before the rebuildtin maths issue is resolved.
				ToolCancel(drawArea);
				drawArea.CommandRebuildNow();
			}

			return result;
		}

		public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
		{
		}

		public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
		{
			SnapGrid = SnapTypeAllowed.NoSnap;

			PointD spoint = drawArea.BackTrackMouseD(e.Location);
			PointI spointi = new PointI(e.Location);

			CurrentStep = CurrentEditControl();

			SnapGuidePoint(drawArea, spointi, ref spoint);

			// Refreshes the view on every mouse move.
			drawArea.ViewRefresh();
		}
	}
}
