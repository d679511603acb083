/*
 * Loads a serialized job stream into the shared `mcd` model and turns its layers into display
 * layers. It also runs terrain triangulation, contour and surface-merge rebuilds and volume
 * reports, and it holds the save, DXF and build-version checks. `OpenFile_MCD` reads the header,
 * then points, then symbols, then layers, and then calls `ReBuildDisplayEntities`. That method
 * copies each file layer's lines, arcs, texts and points into `LayerMng` layers and counts entity
 * IDs through `SetIdData`. `CommandVolume` and `CommandMergeSurfaces` work on triangles built by
 * `CommandTerrainUpdate`. Commands that change the drawing pair `UndoRedoManager.StartAndLock`
 * with `DrawingLock()`, then `CommitAndUnlock` with `DrawingUnLock()`.
 */
using CommonSettings;
using CommonSettings.Files;
using ControlBase;
using ControlBase.CaldeLin;
using DrawTools.App;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
namespace DrawTools
{
	public partial class DrawAreaControl : IDisposable
	{
		/// <summary>
		/// Returns 0 on success, -1 when the header, point or symbol reading fails, and 1 when the
		/// model reports recovery mode. mergeWithExisting keeps the current layers. fastOpen skips
		/// the job log file, the display rebuild and the final merge log entry.
		/// </summary>
		public int OpenFile_MCD(SerializationEventArgs e, bool fastOpen, bool mergeWithExisting)
		{
			int result = 0;
			this.SetCursor();
			// Rewinds the stream so the header read starts at offset 0, whatever an earlier reader
			// left the position at.
			e.SerializationStream.Seek(0L, SeekOrigin.Begin);
			this.mcd = this.MCDMng.CreateMCD(e, mergeWithExisting);
			this.LayerMng.SetMCDMng(this.MCDMng);
			// On the non-DGS path the default layer is created after the optional clear. On the
			// DGS path it is created only when merging into existing layers.
			if (!this.IsDgs)
			{
				this.JobLogMng.StartLine(e.FileName + " Opening...");
				if (!mergeWithExisting)
				{
					this.LayerMng.ClearAll();
				}
				this.LayerMng.CreateDefaultLayer();
			}
			else
			{
				if (!mergeWithExisting)
				{
					this.LayerMng.ClearAll();
				}
				else
				{
					this.LayerMng.CreateDefaultLayer();
				}
			}
			// The header has to be read before anything else. If it fails, the method logs,
			// redraws and returns -1 before any point is read.
			e.ErrorCode = this.mcd.ReadMcdHead();
			if (this.mcd.FileError(e))
			{
				this.JobLogMng.WriteLine(true, e.FileName + " Unknown Error at Header Pos: " + e.pos.ToString());
				this.JobLogMng.WriteLine(this.mcd.LastErrorMessage);
				this.ReDrawAll();
				this.App.Show(" Job failed to open.");
				result = -1;
				return result;
			}
			// A zero file ID makes point numbering continue from the program's NextPointNumber
			// setting and sets NewToV50, which is cleared again once the open succeeds.
			if (this.mcd.fileID == 0L)
			{
				this.MCDMng.SetNextPointNo(this.App.PgmSet.NextPointNumber);
				this.mcd.NewToV50 = true;
			}
			this.MCDMng.SetFileID(false);
			if (!fastOpen)
			{
				this.FileMng.OpenJobLogFile(this.mcd, this.JobLogMng, this.DcmMng.Product);
			}
			// StopOnFileWarning gets the point count from the header and whether Control is held.
			// When it returns true, no points are read and the result becomes -1.
			e.Error = this.mcd.StopOnFileWarning("Points", (int)this.mcd.filesizepoints, this.GetModifierKeys() == Base.Keys.Control);
			if (!e.Error)
			{
				uint pointCount = this.mcd.filesizepoints;
				// Recovery allows 1000 more point records than the header states. The loop stops
				// at the first bad point, steps back over it and trims filesizepoints to its
				// index. Example: header 500, the loop allows up to 1500, a bad record at index
				// 512 sets filesizepoints to 512.
				if (e.RecoverFile)
				{
					pointCount += 1000u;
				}
				for (uint pointIndex = 0u; pointIndex < pointCount; pointIndex += 1u)
				{
					e.ErrorCode = this.mcd.ReadSinglePoint();
					if (e.RecoverFile)
					{
						if (pointCount > 300u)
						{
							e.Error = false;
						}
						if (this.mcd.StopOnBadPoint())
						{
							this.mcd.ReversePoint();
							this.mcd.filesizepoints = pointIndex;
							e.Error = false;
							break;
						}
					}
					// An exception from Add is logged with the stream position as a duplicate, and
					// reading goes on with the next record.
					try
					{
						this.mcd.MCpointlist.Add(this.mcd.ptno, this.mcd.currentPoint);
					}
					catch (Exception ex)
					{
						this.JobLogMng.WriteLine(string.Format("<GETPOINT> {0} Duplicate Point caught and ignored. POS= {1}", ex.GetType().Name, this.mcd.sea.pos));
					}
					// A positive error code ends the loop after the current point has already been
					// added.
					if (e.ErrorCode > 0)
					{
						break;
					}
				}
			}
			else
			{
				result = -1;
			}
			// Symbols are read only when point reading succeeded, but ResetAllPointSymbols and the
			// error check below run either way.
			if (result == 0)
			{
				e.ErrorCode = this.mcd.ReadAllSymbols();
			}
			this.mcd.ResetAllPointSymbols();
			// Layers are read only when no file error is pending. Otherwise the error text and
			// warning are logged and the result becomes -1.
			if (!this.mcd.FileError(e))
			{
				this.mcd.ReadLayerAndLayerData(e);
			}
			else
			{
				this.JobLogMng.WriteLine(true, e.FileName + " Unknown Error at Pos: " + e.pos.ToString());
				this.JobLogMng.WriteLine(this.mcd.LastErrorMessage);
				this.JobLogMng.WriteLine(this.mcd.LastErrorWarning);
				result = -1;
			}
			// Compares the parse position with the memory stream position. A nonzero difference is
			// logged as an incorrect length, but both branches clear e.Error, so failure is
			// reported only through the return value.
			long lengthDifference = this.mcd.sea.pos - this.mcd.mem.Position;
			if (result == 0 && lengthDifference == 0L)
			{
				e.Error = false;
			}
			else
			{
				this.JobLogMng.WriteLine(true, e.FileName + " File Length Incorrect: " + lengthDifference.ToString());
				this.JobLogMng.WriteLine(this.mcd.LastErrorWarning);
				e.Error = false;
			}
			this.mcd.ClearTemporaryLists();
			// Stays true in recovery mode. Otherwise it takes the value returned when the default
			// layer is created if missing, and it is later applied to the BASE layer's visibility.
			bool baseLayerVisible = true;
			// Recovery mode sets result to 1. That skips point verification and the whole
			// finishing block below, so the display is not rebuilt and the current layer is not
			// set here.
			if (this.mcd.RecoverFile)
			{
				result = 1;
				e.RecoverFile = true;
			}
			else
			{
				baseLayerVisible = this.MCDMng.CreateDefaultLayerIfNotFound(this.LayerMng);
				this.VerifyMCDPoints(e, true);
			}
			if (result == 0)
			{
				if (!e.Error)
				{
					this.CurrentLayerString = this.mcd.currentlayer;
					if (!fastOpen)
					{
						// The display rebuild returns the highest point number it met, which
						// becomes the model's highpoint.
						this.mcd.highpoint = this.ReBuildDisplayEntities(this.mcd.highpoint, e.FileName, true, true, true);
					}
					this.LayerMng.TheLayers.SetCurrentLayer(this.CurrentLayerString);
					this.MCDMng.SetNextPointNo();
				}
				// The document and layers are marked dirty only when the open was flagged for
				// recovery, so a normal open starts clean.
				e.Dirty = e.RecoverFile;
				this.LayerMng.TheLayers.SetDirty(e.Dirty);
				this.LayerMng.TheLayers.SetVisible("BASE", baseLayerVisible);
				this.mcd.NewToV50 = false;
				this.DcmMng.SetFocusPoint();
				if (!fastOpen)
				{
					this.JobLogMng.FinishFileOpenMerge(e.FileName, this.mcd.highpoint, this.MCDMng.GetNextPointNumber());
				}
			}
			return result;
		}

		/// <summary>
		/// Convenience overload that both shows and logs the merge summary.
		/// </summary>
		public void MergeResults(string file, string points, string range1, string range2)
		{
			this.MergeResults(file, points, range1, range2, true, true);
		}

		public void MergeResults(string file, string points, string range1, string range2, bool view, bool log)
		{
			// Does nothing when neither showing nor logging is asked for, and always does nothing
			// in DGS mode.
			if (!log && !view)
			{
				return;
			}
			if (this.IsDgs)
			{
				return;
			}
			// Allocates ten slots, but only the first four can be filled. The range lines stay
			// null when their range strings are empty.
			this.ModalToolData = new string[10];
			this.ModalToolData[0] = ResourcesBase.PDN_Resources.GetString("FrmAbout.Merge.Text1000") + " " + file;
			this.ModalToolData[1] = ResourcesBase.PDN_Resources.GetString("FrmAbout.Merge.Text1010") + " " + points;
			if (!string.IsNullOrEmpty(range1))
			{
				this.ModalToolData[2] = ResourcesBase.PDN_Resources.GetString("FrmAbout.Merge.Text1020") + " " + range1;
			}
			if (!string.IsNullOrEmpty(range2))
			{
				this.ModalToolData[3] = ResourcesBase.PDN_Resources.GetString("FrmAbout.Merge.Text1030") + " " + range2;
			}
			// The order is: post the delayed rebuild, register the modal tool, write the log, then
			// start the tool that reads ModalToolData.
			if (view)
			{
				this.PostCommandRebuildDelay();
			}
			if (view)
			{
				this.ToolMng.AddToolEx(new ToolModal(this.App, "About.Merge", 62));
			}
			if (log)
			{
				this.JobLogMng.WriteLines(this.ModalToolData);
			}
			if (view)
			{
				this.ToolStart("ModalToolData");
			}
		}

		/// <summary>
		/// For each system layer whose name passes IsLayerRangeName, each text's e field is set to
		/// the layer ID that LayerMng returns for the text's string.
		/// </summary>
		public void ReBuildSystemLayers()
		{
			foreach (File_MCD.MClayer layer in this.mcd.MClayerlist.Values)
			{
				if (layer.system && File_MCD.MC_Convert.IsLayerRangeName(layer.name, true))
				{
					foreach (File_MCD.MCtext text in layer.texts)
					{
						text.e = this.LayerMng.GetLayerID(text.str);
					}
				}
			}
		}

		/// <summary>
		/// Returns at once when there is no surface data and no DXF manager. Otherwise it finalizes
		/// the previous triangle manager and rebuilds the _MMIN_, _MMAJ_ and _MTRI_ system layers
		/// for every in-use surface. _CurrentTriangle ends up holding the manager of the last
		/// in-use surface.
		/// </summary>
		public void ReBuildContourDisplayEntities(SmoothContours sc, DXFManager dxf, bool displayContours, bool displayTriangles)
		{
			if (!this.mcd.IsSurfaceDataAvailable && dxf == null)
			{
				return;
			}
			if (this._CurrentTriangle != null)
			{
				this._CurrentTriangle.Final();
			}
			this._CurrentTriangle = null;
			bool mergeSurface;
			if (dxf != null)
			{
				mergeSurface = dxf.PlotSettings.PlotMergeSurface;
			}
			else
			{
				mergeSurface = false;
			}
			Layer minorLayer = null;
			Layer majorLayer = null;
			Layer triangleLayer = null;
			foreach (File_MCD.MCSurface surface in this.mcd.SurfaceData.SurfacesData)
			{
				if (surface.InUse)
				{
					// The three layers are deleted and recreated so that contours from an earlier
					// build do not remain.
					this.LayerMng.TheSystemLayers.DeleteLayer("_MMIN_" + surface.Name);
					this.LayerMng.TheSystemLayers.DeleteLayer("_MMAJ_" + surface.Name);
					this.LayerMng.TheSystemLayers.DeleteLayer("_MTRI_" + surface.Name);
					minorLayer = this.LayerMng.TheSystemLayers.CreateNewSurfaceLayer("_MMIN_", surface);
					majorLayer = this.LayerMng.TheSystemLayers.CreateNewSurfaceLayer("_MMAJ_", surface);
					triangleLayer = this.LayerMng.TheSystemLayers.CreateNewSurfaceLayer("_MTRI_", surface);
					this._CurrentTriangle = new TriMng(this, minorLayer, majorLayer, triangleLayer, surface);
					minorLayer.LayerSmooth = true;
					majorLayer.LayerSmooth = true;
					// When merged surfaces are plotted, null is passed in place of the DXF manager
					// so each surface is not written alone. The merged result is written
					// afterwards through CommandMergeSurfaces.
					this._CurrentTriangle.BuildContoursDisplay(surface.Name, sc, mergeSurface ? null : dxf, surface.GetTriangleEdgeVertexList(), surface.GetTriangleBoundaryPoints());
					// For screen output with a smoother, the smoother's PolyContour is run against
					// the major contour layer.
					if (sc != null && dxf == null)
					{
						sc.PolyContour(null, majorLayer);
					}
					// Visibility and plotting are set together, and each needs both the caller's
					// switch and the surface's own flag.
					minorLayer.IsVisible = (minorLayer.MCPlot = (displayContours && surface.DrawContours));
					majorLayer.IsVisible = (majorLayer.MCPlot = (displayContours && surface.DrawContours));
					triangleLayer.IsVisible = (triangleLayer.MCPlot = (displayTriangles && surface.DrawTriangles));
				}
			}
			// For DXF output the merge runs after all surfaces are built, and then the surface
			// system layers get their visibility back.
			if (dxf != null)
			{
				if (mergeSurface)
				{
					sc.Reset();
					this.CommandMergeSurfaces(sc, dxf.PlotSettings.SurfaceToMerge, dxf);
				}
				this.LayerMng.SystemLayerSurfacesRestoreVisible();
			}
		}

		public int FindAllTriangles(uint[] ptnos)
		{
			return this.mcd.FindAllTriangles(ptnos, true);
		}

		public bool RemoveTriangle(uint[] ptnos)
		{
			return this.mcd.RemoveTriangle(ptnos, true);
		}

		/// <summary>
		/// Matches the natural surface by the NATURAL_SURFACE setting, and the first in-use surface
		/// named designName, both without regard to case. The layers it draws into are found by
		/// NaturalSurfaceName.
		/// </summary>
		public void CommandMergeSurfaces(SmoothContours sc, string designName, DXFManager dxf)
		{
			File_MCD.MCSurface naturalSurface = null;
			File_MCD.MCSurface designSurface = null;
			string naturalSurfaceName = this.App.PgmSet.GetGeneralSettings.NATURAL_SURFACE;
			foreach (File_MCD.MCSurface surface in this.mcd.SurfaceData.SurfacesData)
			{
				if (surface.InUse)
				{
					if (string.Compare(surface.Name, naturalSurfaceName, StringComparison.OrdinalIgnoreCase) == 0)
					{
						naturalSurface = surface;
					}
					else
					{
						if (designSurface == null && string.Compare(surface.Name, designName, StringComparison.OrdinalIgnoreCase) == 0)
						{
							designSurface = surface;
						}
					}
				}
			}
			// Only with both surfaces present does it clear the natural surface's contour and
			// triangle layers, merge with a blended boundary, and build contours under designName
			// into those layers.
			if (designSurface != null && naturalSurface != null)
			{
				Layer minorLayer = this.LayerMng.TheSystemLayers[this.LayerMng.GetSystemLayerIndex("_MMIN_" + this.App.PgmSet.GetGeneralSettings.NaturalSurfaceName)];
				Layer majorLayer = this.LayerMng.TheSystemLayers[this.LayerMng.GetSystemLayerIndex("_MMAJ_" + this.App.PgmSet.GetGeneralSettings.NaturalSurfaceName)];
				Layer triangleLayer = this.LayerMng.TheSystemLayers[this.LayerMng.GetSystemLayerIndex("_MTRI_" + this.App.PgmSet.GetGeneralSettings.NaturalSurfaceName)];
				minorLayer.GraphicEntities.DeleteLineWorkAndText(false);
				majorLayer.GraphicEntities.DeleteLineWorkAndText(false);
				triangleLayer.GraphicEntities.DeleteLineWorkAndText(false);
				TriMng triMng = new TriMng(this, minorLayer, majorLayer, triangleLayer, naturalSurface);
				// Earlier merge or temporary triangles are cleared first so they are not mixed
				// into this merge.
				this.mcd.ClearMergeOrTempTriangles();
				triMng.MergeSurfaces(naturalSurface, designSurface, false, File_MCD.SurfaceMergeTypes.MergeBlendBoundary);
				this.mcd.SurfaceMng.MergeBoundaries(naturalSurface, designSurface);
				triMng.BuildContoursDisplay(designName, sc, dxf, this.mcd.SurfaceMng.GetTriangleEdgeVertexList(), this.mcd.SurfaceMng.GetTriangleBoundaryPoints());
				return;
			}
			// When either surface is missing, logs a line naming each surface followed by the
			// localized found or missing text.
			string foundText = ResourcesBase.PDN_Resources.GetString("mc.Names.Found");
			string missingText = ResourcesBase.PDN_Resources.GetString("mc.Names.Missing");
			string message = ResourcesBase.PDN_Resources.GetString("Surface.Merge.BadResults.100") + " " + this.App.PgmSet.GetGeneralSettings.NaturalSurfaceName + " " + ((naturalSurface != null) ? foundText : missingText) + " ," + designName + " " + ((designSurface != null) ? foundText : missingText);
			this.JobLogMng.WriteLine(message);
		}

		/// <summary>
		/// Runs a full update inside an undo transaction, with no named surface, no duplicate check
		/// and no long-edge deletion. It rebuilds and refreshes the view only when the update
		/// returned a positive result and breakline checking did not clear redrawNow.
		/// </summary>
		public void CommandTerrainUpdate()
		{
			bool redrawNow = true;
			int result = 0;
			using (UndoRedoManager.StartAndLock(this.DrawingLock(), "Terrain.Update"))
			{
				result = this.CommandTerrainUpdate(null, null, false, false, false, 0.0, ref redrawNow, false);
				UndoRedoManager.CommitAndUnlock(this.DrawingUnLock());
			}
			if (result > 0 && redrawNow)
			{
				this.CommandRebuildNow();
				this.ViewRefresh();
			}
		}

		/// <summary>
		/// The result starts at 0, is replaced by ShowAndLog's value when building the point list
		/// returns a message, and is incremented when no triangle messages were produced. When a
		/// surface name is given, that job surface is updated from the point selection first.
		/// </summary>
		public int CommandTerrainUpdate(string surface, string pointSelectionName, bool allPoints, bool checkDuplicates, bool deleteLongEdgeTriangles, double edgeLength, ref bool redrawnow, bool resetDeleted)
		{
			int result = 0;
			this.MCDMng.GetJobSurfacesReadOnly();
			if (!string.IsNullOrEmpty(surface))
			{
				this.MCDMng.UpdateJobSurface(surface, pointSelectionName, true, false, allPoints, resetDeleted, this.App.PgmSet.GetReleaseSettings.IsDemo());
			}
			TriMng triMng = new TriMng(this, 1.0, 5.0, true, true);
			this.SaveCursor();
			// Existing triangles are cleared before the point list is built, so triangles from the
			// previous run do not carry over.
			this.MCDMng.ClearTriangles();
			string pointListMessage = this.CreateTrianglePointList();
			if (!string.IsNullOrEmpty(pointListMessage))
			{
				result = this.App.ShowAndLog(pointListMessage);
			}
			bool hasDuplicates = false;
			if (checkDuplicates)
			{
				hasDuplicates = triMng.Duplicates();
			}
			// When duplicate points are found, no triangulation happens. A report of the
			// duplicates is printed to a file with the _DupPnt suffix and opened.
			if (hasDuplicates)
			{
				PrintBase printBase = new PrintBase();
				if (printBase.OpenDocument(Utility.GetCurrentPathFromDocMngFileName(this), "_DupPnt"))
				{
					printBase.PrintDuplicatePoints(triMng.GetDuplicates());
					printBase.OpenPrintFile();
				}
			}
			else
			{
				int breakLineErrors = 0;
				// When breaklines fail, the error count is shown, the selected coordinates are
				// printed to a _CrossBrk file, and redrawnow is cleared so the caller skips the
				// rebuild.
				if (!triMng.BuildBreakLinesJob(ref breakLineErrors))
				{
					Base.MessageBox.Show(string.Format(ResourcesBase.PDN_Resources.GetString("mc.Error.Breaklines.Text"), breakLineErrors));
					PrintCoords printCoords = new PrintCoords();
					if (printCoords.OpenDocument(Utility.GetCurrentPathFromDocMngFileName(this), "_CrossBrk"))
					{
						printCoords.PrintSelected(false, this.App.PgmSet, this.LayerMng, this.MCDMng);
						printCoords.OpenPrintFile();
					}
					redrawnow = false;
				}
				else
				{
					// BuildContours returns 1 on success. On -2 a triangle error is shown,
					// formatted with breakLineErrors. On -3, a cancellation, the partial triangles
					// are cleared. Any other value passes silently.
					int contourResult = triMng.BuildContours();
					if (contourResult != 1)
					{
						if (contourResult == -2)
						{
							Base.MessageBox.Show(string.Format(ResourcesBase.PDN_Resources.GetString("mc.Error.Triangles.Text"), breakLineErrors));
						}
						else
						{
							if (contourResult == -3)
							{
								Base.MessageBox.Show(ResourcesBase.PDN_Resources.GetString("mc.Error.Triangle.Cancel.Text"));
								this.MCDMng.ClearTriangles();
							}
						}
					}
					else
					{
						// Long edges are removed only when Pathway succeeds, the caller asked for
						// it, and edgeLength is not zero according to iszero.
						if (triMng.Pathway(true) && deleteLongEdgeTriangles && !JaltaRa.SurveyMaths.iszero(edgeLength))
						{
							triMng.DeleteLongEdgeTriangles(surface, edgeLength);
						}
					}
				}
			}
			// Any accumulated triangle message is shown, and it stops the result from being
			// incremented.
			if (triMng.TriangleMessages.Length > 0)
			{
				Base.MessageBox.Show(triMng.TriangleMessages.ToString());
			}
			else
			{
				result++;
			}
			// The triangle manager is finalized and the post-back guides are cleared on every
			// path.
			triMng.Final();
			this.PostBackMng.Clear();
			return result;
		}

		/// <summary>
		/// Returns true after showing a message when the school menu is enabled. Callers then
		/// abandon the command.
		/// </summary>
		public bool IsStudentCheck()
		{
			if (this.App.PgmSet.GetGeneralSettings.SchoolMenu)
			{
				Base.MessageBox.Show(ResourcesBase.PDN_Resources.GetString("mc.Student.Only.Text"));
				return true;
			}
			return false;
		}

		/// <summary>
		/// Checks run in order. The school menu allows saving at once. A key that is invalid, does
		/// not allow saving, or has expired refuses. Demo or unregistered use allows at most 100
		/// points: 100 saves and 101 is refused. A registered key allows saving.
		/// </summary>
		public bool IsSaveOkCheck()
		{
			if (this.App.PgmSet.GetGeneralSettings.SchoolMenu)
			{
				return true;
			}
			if (!this.ProfileMng.IsKeyValid)
			{
				Base.MessageBox.Show(ResourcesBase.PDN_Resources.GetString("mc.Demo.01.Text"));
				return false;
			}
			if (!this.ProfileMng.IsKeySaveAllowed || this.ProfileMng.IsKeyExpired)
			{
				Base.MessageBox.Show(ResourcesBase.PDN_Resources.GetString("mc.Demo.01.Text"));
				return false;
			}
			if (this.App.PgmSet.GetReleaseSettings.IsDemo() || !this.ProfileMng.IsKeyRego)
			{
				if (this.MCDMng.GetAllPoints(false).Count > 100)
				{
					Base.MessageBox.Show(ResourcesBase.PDN_Resources.GetString("mc.Demo.02.Text"));
					return false;
				}
				return true;
			}
			else
			{
				if (this.ProfileMng.IsKeyRego)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Starts terrain creation tool 38 unless the student check stops it.
		/// </summary>
		public void CommandTerrainCreate()
		{
			if (this.IsStudentCheck())
			{
				return;
			}
			this.ToolStart(38);
		}

		public void CommandTerrainSettings()
		{
			this.ToolStartModalToolWithForm("TerrainSettings", 72);
		}

		/// <summary>
		/// Uses the natural surface and the first other in-use surface, whatever its name, as the
		/// design surface. It triangulates with the design boundary lent to the natural surface,
		/// reports per-surface volumes and then cut and fill, and finally restores the boundary and
		/// triangulates again.
		/// </summary>
		public void CommandVolume()
		{
			this.SaveCursor();
			string savedBoundaryData = "";
			bool savedBoundaryFlag = false;
			ArrayList lines = new ArrayList();
			TriMng cutFillTriMng = null;
			File_MCD.MCSurface naturalSurface = null;
			File_MCD.MCSurface designSurface = null;
			string naturalSurfaceName = this.App.PgmSet.GetGeneralSettings.NATURAL_SURFACE;
			foreach (File_MCD.MCSurface surface in this.mcd.SurfaceData.SurfacesData)
			{
				if (surface.InUse)
				{
					if (surface.Name.Equals(naturalSurfaceName, StringComparison.InvariantCultureIgnoreCase))
					{
						naturalSurface = surface;
					}
					else
					{
						if (designSurface == null)
						{
							designSurface = surface;
						}
					}
				}
				// The search stops as soon as both surfaces are found, so later surfaces are not
				// considered.
				if (designSurface != null && naturalSurface != null)
				{
					break;
				}
			}
			// The natural surface's boundary is saved here and restored near the end, so the
			// closing terrain update rebuilds it with its own boundary.
			if (designSurface != null && naturalSurface != null)
			{
				savedBoundaryData = naturalSurface.BoundaryData;
				savedBoundaryFlag = naturalSurface.BoundaryFlag;
				naturalSurface.BoundaryFlag = designSurface.BoundaryFlag;
				naturalSurface.BoundaryData = designSurface.BoundaryData;
			}
			this.CommandTerrainUpdate();
			foreach (File_MCD.MCSurface surface in this.mcd.SurfaceData.SurfacesData)
			{
				if (surface.InUse)
				{
					if ((designSurface != null && surface.Name == designSurface.Name) || (naturalSurface != null && surface.Name == naturalSurface.Name))
					{
						TriMng surfaceTriMng = new TriMng(this, null, null, null, surface);
						string[] volumeResults = new string[5];
						// The description is the selection text or the localized "all" text. The
						// natural surface gets " ~~~ " appended, and a set boundary adds " Bound
						// by: " followed by its data.
						string description = surface.SelectionData;
						if (surface.AllData)
						{
							description = ResourcesBase.PDN_Resources.GetString("mc.Volume.Message.All.Text");
						}
						if (string.Compare(surface.Name, naturalSurfaceName, StringComparison.OrdinalIgnoreCase) == 0)
						{
							description += " ~~~ ";
						}
						if (surface.IsBoundarySet())
						{
							description = description + " Bound by: " + surface.BoundaryData;
						}
						// The surface's boundary point manager is set as current only around
						// VolumeCalc01. Up to five result strings come back; empty ones are
						// dropped and each surface ends with a blank line.
						this.MCDMng.SetCurrentSurfaceTriangleMng(surface.GetTriangleBoundaryPointManager());
						surfaceTriMng.VolumeCalc01(surface.GetTriangleEdgeVertexList(), volumeResults, surface.Name, description);
						for (int i = 0; i < volumeResults.Length; i++)
						{
							if (!string.IsNullOrEmpty(volumeResults[i]))
							{
								lines.Add(volumeResults[i]);
							}
						}
						lines.Add(" ");
						this.MCDMng.ResetCurrentSurfaceTriangleMng();
					}
				}
			}
			// The list is empty only when neither chosen surface was in use, and then a single "no
			// surface" message is shown.
			if (lines.Count == 0)
			{
				lines.Add(ResourcesBase.PDN_Resources.GetString("mc.Volume.No.Surface.Available"));
			}
			else
			{
				if (designSurface != null && naturalSurface != null)
				{
					// Cut and fill builds the ns and ds paths and their merge path, adds the merge
					// path lines as post-back guides, clears old merge triangles, then merges with
					// a shear boundary. The report order is cut/fill, then merge results, then
					// merged-surface results, each followed by a blank line.
					cutFillTriMng = new TriMng(this, null, null, null, naturalSurface);
					cutFillTriMng.CreatePath(naturalSurface, "ns");
					cutFillTriMng.CreatePath(designSurface, "ds");
					cutFillTriMng.CreateMergePath();
					string[] mergeResults = cutFillTriMng.GetMergeResults();
					this.GuideMng.AddPostBackGuideEntities(cutFillTriMng.GetMergePathLines());
					this.mcd.ClearMergeOrTempTriangles();
					string[] mergeSurfaceResults = cutFillTriMng.MergeSurfaces(naturalSurface, designSurface, true, File_MCD.SurfaceMergeTypes.MergeShearBoundary);
					string[] cutFillResults = cutFillTriMng.VolumeCalcCutFill();
					for (int j = 0; j < cutFillResults.Length; j++)
					{
						if (!string.IsNullOrEmpty(cutFillResults[j]))
						{
							lines.Add(cutFillResults[j]);
						}
					}
					lines.Add(" ");
					if (mergeResults != null)
					{
						for (int k = 0; k < mergeResults.Length; k++)
						{
							if (!string.IsNullOrEmpty(mergeResults[k]))
							{
								lines.Add(mergeResults[k]);
							}
						}
						lines.Add(" ");
					}
					if (mergeSurfaceResults != null)
					{
						for (int l = 0; l < mergeSurfaceResults.Length; l++)
						{
							if (!string.IsNullOrEmpty(mergeSurfaceResults[l]))
							{
								lines.Add(mergeSurfaceResults[l]);
							}
						}
						lines.Add(" ");
					}
				}
				else
				{
					lines.Add(ResourcesBase.PDN_Resources.GetString("mc.Volume.No.CutFill.Surface.Available"));
				}
			}
			// ModalToolData gets a copy of every collected line, because the modal tool and the
			// job log both read from it.
			this.ModalToolData = new string[lines.Count];
			for (int m = 0; m < lines.Count; m++)
			{
				this.ModalToolData[m] = (string)lines[m];
			}
			this.ToolMng.AddToolEx(new ToolModal(this.App, "About.Volume", 62));
			this.JobLogMng.WriteLines(this.ModalToolData);
			this.ReDrawAll();
			this.ToolStart("ModalToolData");
			this.ToolResetAllStdTools("Messages");
			this.ReDrawAll();
			this.ViewRefresh();
			// The borrowed boundary is put back before the second update, so the triangles left in
			// the model match the natural surface's own boundary.
			if (designSurface != null && naturalSurface != null)
			{
				naturalSurface.BoundaryFlag = savedBoundaryFlag;
				naturalSurface.BoundaryData = savedBoundaryData;
			}
			this.CommandTerrainUpdate();
		}

		/// <summary>
		/// Returns true when at least one entity was reordered. The status note appears only when
		/// more than one was moved.
		/// </summary>
		public bool CommandMoveBackFront(bool front)
		{
			int updated = this.LayerMng.UpdateInPlace(this, front);
			this.ViewRefresh();
			if (updated > 1)
			{
				this.StatusMessage("mc.Note.Back.Front");
			}
			return updated > 0;
		}

		/// <summary>
		/// Takes the File_MCD layers and turns them into Layer layers,
		/// and puts them into LayerManager.TheLayers.
		/// </summary>
		public uint ReBuildDisplayEntities(uint last, string fileName, bool UpdateNow, bool runAudit, bool buildConsole)
		{
			// Keeps the document's dirty state from before the rebuild. With no document manager
			// it is assumed dirty, so the final reset to clean is skipped.
			bool oWasDirty = true;
			if (this.DocMng != null)
			{
				oWasDirty = this.DocMng.Dirty;
			}
			// The job audit runs only while an undo command is active and the caller asked for it.
			if (UndoRedoManager.IsCommandActive & runAudit)
			{
				this.JobLogMng.WriteLine(this.MCDMng.AuditJobWorker(this.App.IsDGSMeltaDexOnly));
			}
			bool badLayerAttributes = false;
			Dictionary<long, CommonSettings.Annotation.LinkedPair> linkedPairs = new Dictionary<long, CommonSettings.Annotation.LinkedPair>(128);
			DGSAlignment alignment = null;
			uint highPoint = last;
			SortedList<long, int> ids = new SortedList<long, int>();
			// Layer keys are copied out first, and each key is checked again before lookup, so a
			// key no longer in the list is skipped instead of throwing.
			long[] layerIDs = new long[this.mcd.MClayerlist.Count];
			this.mcd.MClayerlist.Keys.CopyTo(layerIDs, 0);
			File_MCD.MClayer mcLayer = null;
			for (long index = 0L; index < layerIDs.Length; index += 1L)
			{
				mcLayer = null;
				if (this.mcd.MClayerlist.ContainsKey(layerIDs[index]))
				{
					mcLayer = this.mcd.MClayerlist[layerIDs[index]];
				}
				if (mcLayer != null)
				{
					// Console layers are built only when buildConsole is set.
					if (buildConsole || !mcLayer.IsConsoleLayer)
					{
						Layer layer = null;
						// A point is created visible when its layer is visible or when its layer
						// is the current one.
						bool isVisible = this.CurrentLayerString == mcLayer.name;
						// With an active command and UpdateNow set, a layer that fails its audit
						// is skipped entirely. The audit may set badLayerAttributes for the prompt
						// further down.
						if (UndoRedoManager.IsCommandActive & UpdateNow)
						{
							if (!mcLayer.AuditLayer(ref badLayerAttributes))
							{
								continue;
							}
						}
						// An existing display layer with the same name is reused, so entities are
						// appended to it rather than to a duplicate layer.
						if (!this.LayerMng.IsLayer(mcLayer.ID, mcLayer.name))
						{
							layer = this.LayerMng.CreateLayer(mcLayer);
						}
						else
						{
							layer = this.LayerMng.GetLayerByName(mcLayer.name);
						}
						if (layer != null)
						{
							// Each line, arc, text and added point has its ID counted in ids, so
							// repeats can be reported after the loop.
							foreach (File_MCD.MCline line in mcLayer.lines)
							{
								layer.AddEntityToEnd(this.LayerMng.CreateLine(line, mcLayer.system), mcLayer.ltype);
								this.SetIdData(ids, line.ID, false);
							}
							foreach (File_MCD.MCarc arc in mcLayer.arcs)
							{
								layer.AddEntityToEnd(this.LayerMng.CreateArc(arc), mcLayer.ltype);
								this.SetIdData(ids, arc.ID, false);
							}
							this.LayerMng.AddImagesAndText(mcLayer, layer, fileName, linkedPairs, UpdateNow, alignment, this.DcmMng);
							foreach (File_MCD.MCtext text in mcLayer.texts)
							{
								this.SetIdData(ids, text.ID, false);
							}
							foreach (File_MCD.MCpoint mcPoint in mcLayer.points)
							{
								Entity point = this.LayerMng.CreatePoint(mcPoint.ID, mcPoint.ptno, layer.IsVisible | isVisible);
								// highPoint tracks the largest point number, including points not
								// added to an internal layer. Example: last 100 with points 57 and
								// 240 gives 240.
								if (highPoint < mcPoint.ptno)
								{
									highPoint = mcPoint.ptno;
								}
								// Internal layers receive points only when they are annotation
								// layers, and those points are unlocked.
								if (!layer.IsInternalLayer() || layer.LayerAnnotation)
								{
									if (layer.LayerAnnotation)
									{
										point.Locked = false;
									}
									layer.AddEntityToEnd(point);
									this.SetIdData(ids, mcPoint.ID, false);
								}
							}
							layer.SortEntities();
							if (UpdateNow)
							{
								layer.AuditEntities();
							}
						}
					}
				}
			}
			this.LayerMng.TheLayers.SetInternalLayerAttributesFromParent();
			this.LayerMng.Dump();
			// Under an active command and UpdateNow, parent layer names and IDs and point
			// selection layer IDs are re-synced. If the audit found bad attributes and the user
			// agrees, attributes are reset in both the layer manager and the file model.
			if (UndoRedoManager.IsCommandActive & UpdateNow)
			{
				this.MCDMng.ResetParentLayerNameAndID(this.LayerMng);
				this.MCDMng.ResetPointSelectionLayerID(this.LayerMng);
				if (badLayerAttributes)
				{
					if (Base.MessageBox.AskYesNo(ResourcesBase.PDN_Resources.GetString("error.Layer.Attributes.Text.01") + "\n\n" + ResourcesBase.PDN_Resources.GetString("error.Layer.Attributes.Text.02")))
					{
						this.LayerMng.ResetLayerAttributes();
						this.mcd.ResetLayerAttributes();
					}
				}
			}
			this.LayerMng.TheLayers.SetCurrentLayer(this.CurrentLayerString);
			// Linked pairs gathered by AddImagesAndText re-link annotation IDs and are then
			// cleared.
			if (linkedPairs.Count > 0)
			{
				this.LayerMng.TheLayers.ResetAnnotationIDs(linkedPairs);
				linkedPairs.Clear();
			}
			if (UndoRedoManager.IsCommandActive)
			{
				this.LayerMng.CreateDefaultLayer();
			}
			this.LayerMng.SetPenThickness(this.DcmMng.PaperScale, true, this.IsDgs);
			this.ResetGuideEntities();
			if (!this.DcmMng.IsDGS)
			{
				this.NameMng.ResetCurrentJobSummary(this.MCDMng);
			}
			// A document that was clean before the rebuild has its layers marked clean again.
			if (!oWasDirty)
			{
				this.LayerMng.SetDirty(false);
			}
			if (UpdateNow)
			{
				this.PostCommandDelay("LogCurrentJob");
			}
			// The final stop call reports duplicate IDs, and a yes answer posts an audit of the
			// current job.
			if (this.SetIdData(ids, 0L, true))
			{
				this.PostCommand("Audit.Current.Job", true);
			}
			return highPoint;
		}

		/// <summary>
		/// Has two modes. With stop false it adds one to the count for idIn. With stop true it
		/// ignores idIn, counts the IDs seen more than once and asks the user, returning the
		/// answer, or false when there are none. Example: IDs 5, 7, 5 give {5:2, 7:1}, so one
		/// duplicate.
		/// </summary>
		private bool SetIdData(SortedList<long, int> ids, long idIn, bool stop)
		{
			if (!stop)
			{
				if (ids.ContainsKey(idIn))
				{
					ids[idIn]++;
				}
				else
				{
					ids.Add(idIn, 1);
				}
			}
			if (stop)
			{
				int duplicateCount = 0;
				foreach (long id in ids.Keys)
				{
					if (ids[id] > 1)
					{
						duplicateCount++;
					}
				}
				if (duplicateCount > 0)
				{
					return Base.MessageBox.AskYesNo(ResourcesBase.PDN_Resources.GetString("error.duplicate.id.text.01") + "\n\n" + ResourcesBase.PDN_Resources.GetString("error.duplicate.id.text.02") + " " + duplicateCount.ToString());
				}
			}
			return false;
		}

		/// <summary>
		/// Runs a full rebuild inside an "Audit.Job" undo transaction.
		/// </summary>
		public void AuditJob()
		{
			using (UndoRedoManager.StartAndLock(this.DrawingLock(), "Audit.Job"))
			{
				this.CommandRebuildNow();
				UndoRedoManager.CommitAndUnlock(this.DrawingUnLock());
			}
		}

		/// <summary>
		/// Audits system layers, logging the result, then normal layers. The next IDs are set one
		/// past the last ones found: last entity 420 and last layer 12 give 421 and 13. If either
		/// ID set is flagged bad, all IDs are renumbered.
		/// </summary>
		private void AuditJobWorker(bool isTouchMeltaDexDGS)
		{
			string baseLayerName = "";
			bool layerIDsBad = false;
			bool entityIDsBad = false;
			uint pointNumber = 0u;
			int entityCount = 0;
			this.JobLogMng.WriteLine(this.MCDMng.AuditSystemLayers());
			this.MCDMng.AuditNormalLayers(isTouchMeltaDexDGS);
			long lastLayerID = this.MCDMng.GetLastLayerID(ref layerIDsBad);
			long lastEntityID = this.MCDMng.GetLastEntityID(baseLayerName, ref entityIDsBad, ref pointNumber, ref entityCount);
			this.MCDMng.ResetIDs(lastEntityID + 1L, lastLayerID + 1L);
			if (layerIDsBad | entityIDsBad)
			{
				this.MCDMng.ResetAllIDs(layerIDsBad);
			}
		}

		/// <summary>
		/// Returns true only for a dirty document when the user answers Yes and IsSaveOkCheck
		/// passes. No clears the dirty flag and returns false. Cancel sets cancel. A Yes refused by
		/// the save check asks the question again.
		/// </summary>
		public bool SaveButCheckFirst(ref bool cancel)
		{
			cancel = false;
			if (this.DocMng.Dirty)
			{
				while (true)
				{
					Base.Messages.MessageResult messageResult = (Base.Messages.MessageResult)Base.MessageBox.AskYesNoCancel(ResourcesBase.PDN_Resources.GetString("mc.Save.Changes"));
					if (messageResult == Base.Messages.MessageResult.Cancel)
					{
						cancel = true;
						return false;
					}
					if (messageResult == Base.Messages.MessageResult.No)
					{
						this.DocMng.Dirty = false;
						return false;
					}
					if (messageResult == Base.Messages.MessageResult.Yes && this.IsSaveOkCheck())
					{
						return true;
					}
				}
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// The stream has to be prepared before the triangles are written and finalized after.
		/// </summary>
		public void SaveFile_TRI(SerializationEventArgs e)
		{
			this.mcd.PrepareFileStream(e);
			this.mcd.SaveTriangles(this.App.PgmSet);
			this.mcd.SaveFinal();
		}

		/// <summary>
		/// DGS jobs are audited before the lock and rebuilt inside it. A temporary draw control
		/// manager with DXF output and the current plot settings drives the writer. After
		/// unlocking, the surface display is rebuilt, the console restarts and a completion status
		/// is shown.
		/// </summary>
		public void SaveFile_DXF(SerializationEventArgs e)
		{
			if (this.DcmMng.IsDGS)
			{
				this.AuditJobPriorToSave();
			}
			this.DrawingLock();
			if (this.DcmMng.IsDGS)
			{
				this.RebuildWorker(false, false, true, true);
			}
			using (DrawControlManager drawControlManager = new DrawControlManager(this.App, this.Owner))
			{
				drawControlManager.DXFOutput = true;
				drawControlManager.CurrentPlot = new CurrentSettingsPlot(this.App.PgmSet.GetPlotSettings);
				using (DXFManager dXFManager = new DXFManager(this, drawControlManager))
				{
					dXFManager.SaveAsDXF(e, this.DcmMng.IsDGS);
					dXFManager.Close();
				}
			}
			this.DrawingUnLock();
			this.CommandRebuildSurfaceDisplayEntities();
			this.StartConsole();
			this.StatusMessage("mc.DXF.Save.Complete", e.FileName);
		}

		/// <summary>
		/// for valronia 6.
		/// checks whether the config file was saved by a previous version.
		/// </summary>
		public void VersionCheck(string major)
		{
			// Nothing happens without program settings. The warning appears only for major "6"
			// with the same config path as before, and a previous version whose first character
			// differs, or a previous build that is missing or under three characters. Example:
			// previous version "5.2" warns, and so does version "6.1" with build "12".
			if (this.App.PgmSet == null)
			{
				return;
			}
			bool sameConfigPath = this.App.PgmSet.GetGeneralSettings.IsConfigFilePathSameAsPrevious();
			ResourcesBase.PDN_Resources.GetString("Application.ProductName.Build.Images.Number");
			string previousProfileVersion = this.ProfileMng.GetPreviousProfileVersion();
			string previousProfileBuild = this.ProfileMng.GetPreviousProfileBuild();
			if (major == "6" && sameConfigPath)
			{
				if (previousProfileVersion.Length > 0)
				{
					if (previousProfileVersion.Substring(0, 1) != major.Substring(0, 1) || string.IsNullOrEmpty(previousProfileBuild) || previousProfileBuild.Length < 3)
					{
						this.JobLogMng.WriteLine("Your valroNia.Config.XML has been saved by a previous version. Start Tools > Options and set a new location for valronia.config.xml.");
						this.JobLogMng.WriteLine("If you share the same valroNia.Config.XML between V5 and V6 your registration settings will be lost.");
						Base.MessageBox.Show("Your valroNia.Config.XML has been saved by a previous version. Please use Menu: Tools > Options and review or set the location for valronia.config.xml. Using an older version of valronia (e.g. V5) may cause you to lose settings. (Check Messages for details.) ");
					}
				}
			}
		}

		/// <summary>
		/// Returns true when the images build number is above the previous profile build or the
		/// profile needs a region rebuild. On every call it also sets App.Region and the language
		/// code to the profile's region and reinitializes the resources.
		/// </summary>
		public bool VersionCheckImages()
		{
			string buildNumber = ResourcesBase.PDN_Resources.GetString("Application.ProductName.Build.Images.Number");
			string previousProfileBuild = this.ProfileMng.GetPreviousProfileBuild();
			uint currentBuild = Utility.ToUInt32(buildNumber);
			uint previousBuild = Utility.ToUInt32(previousProfileBuild);
			string region = this.ProfileMng.GetRegion();
			bool regionChanged;
			if (!string.IsNullOrEmpty(region))
			{
				regionChanged = (string.Compare(region, this.App.Region, StringComparison.OrdinalIgnoreCase) != 0);
			}
			else
			{
				regionChanged = false;
			}
			bool result = currentBuild > previousBuild || this.ProfileMng.IsGraphicRegionBuildRequired();
			ResourcesBase.PDN_Language.LanguageCode = (this.App.Region = region);
			ResourcesBase.PDN_Resources.Initialize();
			return result;
		}

		/// <summary>
		/// Returns true when the template build number is above the build stored in the previous
		/// profile.
		/// </summary>
		public bool VersionCheckTemplate()
		{
			string buildNumber = ResourcesBase.PDN_Resources.GetString("Application.ProductName.Build.Template.Number");
			string previousProfileBuild = this.ProfileMng.GetPreviousProfileBuild();
			uint currentBuild = Utility.ToUInt32(buildNumber);
			uint previousBuild = Utility.ToUInt32(previousProfileBuild);
			return currentBuild > previousBuild;
		}
	}
}
