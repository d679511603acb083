/*
 * Pastes the clipboard at a picked point, as one text entity or, when the string loads as LandXML,
 * as merged survey data. ToolStart adds the stamp and cancel switches and a paste tracker, and
 * cancels at once when the tracker has no guide entities. A press creates a zero-length line at
 * the snapped point, moves update the tracker preview, and the release snaps again and calls
 * NewEntity, which pastes inside one undo step.
 */
using CommonSettings;
using Base;
using File_MCD;
using ControlBase.CaldeLin;
using Base.Controls;
using Base.Drawing;
using PlatformBase;
using Base.Dialogs;
using JaltaRa;
using File_MCD.LX;
using DrawTools.App;

namespace DrawTools
{
	internal class ToolModalEditPaste : ToolObject
	{
		private SnapResults snapResult;
		public ToolModalEditPaste(AppManager Appin) : base(Appin)
		{
			this.snapResult = new SnapResults(Appin);
		}

		public override void Initial()
		{
			base.InternalFlag = true;
			base.Steps = 2;
			base.ToolType = 90;
			base.UseExtendedDataEntry = false;
			base.SnapPoint = SnapTypeAllowed.PointSnap;
			base.SnapGrid = SnapTypeAllowed.GridSnap;
			base.ControlKeyInUse = true;
			base.AutoClose = true;
			AddFirstMenuName("Entity.Paste");
			base.Initial();
		}
		public override void ToolStart(string func, DrawAreaControl drawArea)
		{
			base.ToolStart(func, drawArea);
			// Switches and tracker are added only on the first start, so a restart keeps their
			// current state.
			if (base.Switches.Count == 0)
			{
				base.AddFormSwitch(drawArea, "80.EditPaste.Stamp");
				base.AddFormSwitch(drawArea, "90.Cancel.Tool.EditPaste");
			}
			if (base.Tracker == null)
			{
				base.AddTracker(new TrackerPasteData());
			}
			base.TrackersStart(drawArea);
			base.ToolSetFocus(drawArea);
			// TrackersStart must run first so the guide entities can be counted; with none there
			// is nothing to paste, so the tool reports it and cancels.
			if (base.Tracker.GuideEntities.Count == 0)
			{
				drawArea.Owner.ShowBalloon("mc.EditPaste.No.Valid.Text");
				drawArea.ViewRefresh();
				drawArea.ToolCancel(false);
				drawArea.StatusMessage();
				return;
			}
			drawArea.StatusMessage("mc.EditPaste.Tip01.Text");
			drawArea.PostCommand("Redraw.All", 100);
		}

		public override void TrackerReset(DrawAreaControl drawArea)
		{
			this.DestroyCurrentEntity();
			base.TrackerReset(drawArea);
		}

		public override bool NewEntity(DrawAreaControl drawArea, string[] data)
		{
			// Both the line from OnMouseDown and a non-empty clipboard string are needed; either
			// missing returns false without touching the drawing or the undo history.
			if (base.CurrentEntity == null)
			{
				return false;
			}
			string clipString = drawArea.ClipMng.GetClipString();
			if (string.IsNullOrEmpty(clipString))
			{
				return false;
			}
			// Everything up to CommitAndUnlock is one undo step labelled with data[0], so a paste
			// undoes as a whole.
			using (ControlBase.CaldeLin.UndoRedoManager.StartAndLock(drawArea.DrawingLock(), data[0]))
			{
				PointD handleD = base.CurrentEntity.GetHandleD(1);
				uint nextAvailablePointNo = drawArea.mcd.GetNextAvailablePointNo();
				long id = drawArea.ActiveLayerID();
				LandXMLManager lXM = new LandXMLManager(this.App.PgmSet, _mcd: true);
				LandXML landXML = null;
				if (lXM != null)
				{
					landXML = lXM.OpenLandXMLString(clipString);
				}
				if (landXML == null)
				{
					DrawText drawText = new DrawText(drawArea, handleD.X, handleD.Y, clipString, 2.5f, 90f, "Bottom Left");
					drawText.Invalidate(drawArea);
					drawText.AddObjectToDrawingAndMC(drawArea.LayerMng.GetLayerByID(id));
				}
				else
				{
					CommonSettings.ProgramSettings pgmSet = this.App.PgmSet;
					MCD mCD = new MCD(pgmSet, false, false);
					lXM.SetMcd(mCD);
					mCD.SetLXData(landXML);
					// The vector is origin minus the tracker's bottom-left extent, moving that
					// corner onto the line's point; extents at (100, 200) and a point at (150,
					// 260) give (50, 60).
					PointD origin = base.CurrentEntity.GetPointD(Tool.POINT);
					PointD point = new PointD(Tracker.ExtentsBL);
					point.X = (point.X - origin.X) * -1.0;
					point.Y = (point.Y - origin.Y) * -1.0;
					lXM.SetVector(point);
					lXM.ClearVectors();
					lXM.pointDuplicateData.ConfigureCutPasteXML(drawArea.mcd.GetNextAvailablePointNo(), pgmSet.NULLHeightWorld, pgmSet.DefaultStringPointCode);
					lXM.pointDuplicateData.CurrentLayerid = id;
					lXM.pointDuplicateData.SourceOfData = NewPointDataSource.KeepClipboardData;
					lXM.pointDuplicateData.AllowDuplicates = false;
					lXM.pointDuplicateData.AllowDuplicateLinesByLayer = false;
					Project project = landXML.GetProject();
					// Data with the copy or cut description keeps all its codes and merges into
					// the drawing; other LandXML gets the cross point code and has its codes
					// turned into layers and line or arc work.
					if (project.desc == "valroNia.Edit.Copy" || project.desc == "valroNia.Edit.Cut")
					{
						lXM.pointDuplicateData.CodeToLayer = false;
						lXM.pointDuplicateData.CodeToLineArc = false;
						lXM.pointDuplicateData.CodePreserveAll = true;
						lXM.pointDuplicateData.TargetOfData = NewPointDataTarget.MergeToDrawing;
					}
					else 
					{
						lXM.pointDuplicateData.DefaultCode = MC_Constants.DGS_CODE_POINT_CROSS;
						lXM.pointDuplicateData.CodeToLayer = true;
						lXM.pointDuplicateData.CodeToLineArc = true;
					}
					PrintFieldFile fieldFile = null;
					drawArea.FileMng.OpenMergeFile_LandXML(drawArea, lXM, landXML, ref fieldFile);
				}
				ControlBase.CaldeLin.UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
				drawArea.LayerMng.SetCurrentLayer(id);
			}
			this.DestroyCurrentEntity();
			// In DGS mode the tool ends after one paste; otherwise it ends unless the stamp switch
			// is present and true or Control is held at release, which allows repeated pastes.
			if (base.IsDGS)
			{
				drawArea.ToolCancel(false);
				drawArea.PostCommandRebuildDelay();
			}
			else
			{
				drawArea.PostCommandRebuild();
				if (!base.Switches.ContainsKey("80.EditPaste.Stamp") || !base.Switches["80.EditPaste.Stamp"])
				{
					if (drawArea.GetModifierKeys() != CmdKeysMC.Control)
					{
						drawArea.ToolCancel(false);
					}
				}
			}
			return true;
		}

		public override void OnMouseDown(DrawAreaControl drawArea, MouseEventArgs e)
		{
			int num = 2;
			PointD pointD = drawArea.BackTrackMouseD(e.Location);
			// A return of 0 means no drawing point was snapped, so SnapClickPoint supplies the
			// click point; pointD is passed by ref and may already be moved.
			uint num2 = drawArea.SnapToMCPoint(ref pointD);
			snapResult.Clear(pointD);
			if (num2 == 0)
			{
				snapResult.ClickPoint = SnapClickPoint(drawArea, snapResult);
			}
			if (num <= 0)
			{
				return;
			}
			DestroyCurrentEntity();
			// This line anchors the paste; OnMouseUp and NewEntity do nothing without it.
			base.CurrentEntity = new DrawLine(drawArea, snapResult.ClickPoint, snapResult.ClickPoint);
		}

		public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
		{
			if (base.CurrentEntity == null)
			{
				return;
			}
			if (e.Button == MouseButtonsDnD.Left || base.IsDGS)
			{
				PointD pointD = drawArea.BackTrackOnMouseUpD(e.Location);
				PointI pntGrid = drawArea.BackTrackOnMouseUp(e.Location);
				snapResult.Clear(pointD);
				FindSnapFirstPoint(drawArea, snapResult, false);
				SnapGuidePoint(drawArea, base.CurrentEntity, 1, pntGrid, snapResult);
				NewEntity(drawArea, new string[1]
				{
					"Edit.Paste"
				});
				base.OnMouseUp(drawArea, e);
			}
		}

		public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
		{
			SetCursor(drawArea);
			bool isMouseDown = e.IsMouseDown;
			base.ToolSnap = DrawAreaControl.DrawToolSnapType.NoSnap;
			PointD pointDScreen = drawArea.BackTrackMouseD(e.Location, true, !isMouseDown);
			PointI pointIScreen = drawArea.BackTrackMouse(e.Location, true, !e.IsMouseDown);
			snapResult.Clear(pointDScreen);
			FindSnapFirstPoint(drawArea, snapResult, false);
			// The condition groups as (line present and left button held) or DGS mode; only then
			// is the guide snapped relative to handle 1 of the line.
			if (base.CurrentEntity != null && e.Button == MouseButtonsDnD.Left || base.IsDGS)
			{
				SnapGuidePoint(drawArea, base.CurrentEntity, 1, pointIScreen, snapResult);
			}
			else
			{
				SnapGuidePoint(drawArea, pointIScreen, snapResult);
			}
			Tracker.TrackerUpdate(drawArea, 0, snapResult.ClickPoint.X, snapResult.ClickPoint.Y);
			base.OnMouseMove(drawArea, e);
		}
	}
}
