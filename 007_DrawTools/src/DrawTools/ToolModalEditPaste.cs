/*
 * A modal paste tool: a paste tracker previews the clipboard content at the pointer, and releasing
 * the left mouse button (or any button in DGS mode) places it there. On mouse down a zero-length
 * line is created at the click point, and on mouse up its handle 1 is snapped to the release
 * point. NewEntity then reads the clipboard string and tries to parse it as LandXML. Parsed data
 * is merged, shifted so its bottom-left lands on the pointer; anything else is placed as plain
 * text. All of this runs inside one locked undo step, and afterwards the tool closes unless the
 * stamp switch is on or Control is held.
 */
using JaltaRa;
using DrawTools;
using File_MCD;
using File_MCD.LX;

namespace DrawTools
{
    internal class ToolModalEditPaste : ToolObject
    {
        /// <summary>
        /// Shared by all the mouse handlers, and cleared with the current position at the start of
        /// each event.
        /// </summary>
        private SnapResults snapResult;

        public ToolModalEditPaste(DrawTools.App.AppManager Appin) : base(Appin)
        {
            snapResult = new SnapResults(Appin);
        }

        public override void Initial()
        {
            InternalFlag = true;
            Steps = 2;
            ToolType = 90;
            UseExtendedDataEntry = false;
            SnapPoint = SnapTypeAllowed.PointSnap;
            SnapGrid = SnapTypeAllowed.GridSnap;
            ControlKeyInUse = true;
            base.AutoClose = true;
            AddFirstMenuName("Entity.Paste");
            base.Initial();
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);

            // Switches persist on this tool object, so the stamp and cancel switches are added
            // only on the first start.
            if (Switches.Count == 0)
            {
                AddFormSwitch(drawArea, "80.EditPaste.Stamp");
                AddFormSwitch(drawArea, "90.Cancel.Tool.EditPaste");
            }

            // The paste tracker is created once and reused on later starts.
            if (Tracker == null)
            {
                AddTracker(new DrawTools.TrackerPasteData());

            }

            TrackersStart(drawArea);

            ToolSetFocus(drawArea);
            // A tracker with no guide entities means there is nothing valid to paste, so the tool
            // cancels right away after showing a balloon.
            if (Tracker.GuideEntities.Count == 0)
            {
                drawArea.Owner.ShowBalloon("mc.EditPaste.No.Valid.Text");
                drawArea.ViewRefresh();
                drawArea.ToolCancel(false);
                drawArea.StatusMessage();

            }
            else
            {
                drawArea.StatusMessage("mc.EditPaste.Tip01.Text");
                drawArea.PostCommand("Redraw.All", 100);
            }
        }

        public override void TrackerReset(DrawAreaControl drawArea)
        {
            DestroyCurrentEntity();
            base.TrackerReset(drawArea);
        }

        /// <summary>
        /// Returns false when no line has been started or the clipboard string is null or empty.
        /// Otherwise it pastes, closes the undo step and returns true.
        /// </summary>
        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            if (CurrentEntity == null)
            {
                return false;
            }

            string cstr = drawArea.ClipMng.GetClipString();
            if (string.IsNullOrEmpty(cstr))
            {
                return false;
            }

            // The undo step is named by data[0], which is "Edit.Paste" when called from OnMouseUp,
            // and the drawing stays locked until CommitAndUnlock below.
            using (ControlBase.CaldeLin.UndoRedoManager.StartAndLock(drawArea.DrawingLock(), data[0]))
            {
                PointD pc = CurrentEntity.GetHandleD(1);//at origin of pasted box


                uint ptno = drawArea.mcd.GetNextAvailablePointNo();

                long lid = drawArea.ActiveLayerID();

                LandXMLManager reader = new LandXMLManager(App.PgmSet, true);
                LandXML landXmlData = null;
                if (reader != null)
                {
                    landXmlData = reader.OpenLandXMLString(cstr);
                }

                // When the clipboard is not LandXML, the raw string becomes one text entity at
                // handle 1, with size 2.5, rotation 90 and a bottom-left anchor, on the active
                // layer.
                if (landXmlData == null)
                {
                    DrawText dt = new DrawText(drawArea, pc.X, pc.Y, cstr, 2.5f, 90f, "Bottom Left");
                    dt.Invalidate(drawArea);
                    dt.AddObjectToDrawingAndMC(drawArea.LayerMng.GetLayerByID(lid));
                }
                else
                {
                    MCD cutPasteData = new MCD(App.PgmSet, false, false);


                    reader.SetMcd(cutPasteData);//need mcd in landxml file
                    cutPasteData.SetLXData(landXmlData);
                    // The shift is the pointer minus the tracker extents' bottom-left. For
                    // example, extents at (100,200) and pointer at (150,260) give (50,60), which
                    // moves the pasted bottom-left onto the pointer.
                    PointD delta = CurrentEntity.GetPointD(Tool.POINT);//at pointer
                    PointD ptE = new PointD(Tracker.ExtentsBL);
                    ptE.X = (ptE.X - delta.X) * -1;
                    ptE.Y = (ptE.Y - delta.Y) * -1;
                    reader.SetVector(ptE);
                    reader.ClearVectors();
                    // Numbering for the pasted points starts from the next free point number in
                    // the target drawing at this moment.
                    reader.pointDuplicateData.ConfigureCutPasteXML(drawArea.mcd.GetNextAvailablePointNo(),
                                                    App.PgmSet.NULLHeightWorld,
                                                    App.PgmSet.DefaultStringPointCode);

                    reader.pointDuplicateData.CurrentLayerid = lid;
                    reader.pointDuplicateData.SourceOfData = NewPointDataSource.LandXML;
                    reader.pointDuplicateData.AllowDuplicates = false;
                    reader.pointDuplicateData.AllowDuplicateLinesByLayer = false;

                    File_MCD.LX.Project lxProject = landXmlData.GetProject();
                    // Data copied or cut by this program keeps its codes as they are and adds
                    // points only. Other LandXML uses its codes to assign layers and build lines
                    // and arcs, with the cross point code as the default.
                    if (lxProject.desc == "valroNia.Edit.Copy" || lxProject.desc == "valroNia.Edit.Cut")
                    {
                        reader.pointDuplicateData.CodeToLayer = false;
                        reader.pointDuplicateData.CodeToLineArc = false;
                        reader.pointDuplicateData.CodePreserveAll = true;
                        reader.pointDuplicateData.TargetOfData = NewPointDataTarget.PointsOnly;
                    }
                    else
                    {
                        reader.pointDuplicateData.DefaultCode = MC_Constants.DGS_CODE_POINT_CROSS;
                        reader.pointDuplicateData.CodeToLayer = true;
                        reader.pointDuplicateData.CodeToLineArc = true;
                    }

                    PrintFieldFile fieldFile = null;
                    drawArea.FileMng.OpenMergeFile_LandXML(drawArea, reader, landXmlData, ref fieldFile);
                }

                // The commit happens before the using block disposes the lock. The layer captured
                // before the merge is then made current again.
                ControlBase.CaldeLin.UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                drawArea.LayerMng.SetCurrentLayer(lid);
            }//dispose caldelin


            // The temporary line is discarded whether the paste produced text or merged data.
            DestroyCurrentEntity();

            // In DGS mode the tool always closes after a single paste and uses the delayed
            // rebuild.
            if (IsDGS)
            {
                drawArea.ToolCancel(false);
                drawArea.PostCommandRebuildDelay();
            }
            else
            {
                drawArea.PostCommandRebuild();
                // The tool closes when the stamp switch is missing or off, unless Control is held.
                if (!Switches.ContainsKey("80.EditPaste.Stamp") || !Switches["80.EditPaste.Stamp"])
                {
                    if (drawArea.GetModifierKeys() != Base.Keys.Control) //cntrl held down for repeated pastes
                    {
                        drawArea.ToolCancel(false);
                    }
                }
            }

            return true;
        }

        public override void OnMouseDown(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
            // pointSel is a constant 2, so the line below is always recreated on every mouse down.
            const int pointSel = 2;

            PointD winD = drawArea.BackTrackMouseD(e.Location);
            uint snapType = drawArea.SnapToMCPoint(ref winD);

            snapResult.Clear(winD);
            // A snap type of 0 means no point was snapped, so the click point comes from the
            // tool's own snap instead.
            if (snapType == 0u)
            {
                snapResult.ClickPoint = SnapClickPoint(drawArea, snapResult);
            }

            if (pointSel > 0)
            {
                DestroyCurrentEntity();
                // Both ends start at the click point; OnMouseUp moves handle 1, and NewEntity
                // reads it as the paste origin.
                CurrentEntity = new DrawLine(drawArea, snapResult.ClickPoint, snapResult.ClickPoint);
            }
        }

        public override void OnMouseUp(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
            if (CurrentEntity != null)
            {
                if (e.Button == Base.Drawing.MouseButtons.Left || IsDGS)
                {
                    PointD winD = drawArea.BackTrackOnMouseUpD(e.Location);
                    PointI winI = drawArea.BackTrackOnMouseUp(e.Location);

                    snapResult.Clear(winD);

                    FindSnapFirstPoint(drawArea, snapResult, false); // off for one point.

                    // Handle 1 is snapped to the release point before NewEntity reads it.
                    SnapGuidePoint(drawArea, CurrentEntity, 1, winI, snapResult);
                    NewEntity(drawArea, new string[] { "Edit.Paste" });
                    base.OnMouseUp(drawArea, e);

                }
            }
        }

        public override void OnMouseMove(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
            SetCursor(drawArea);
            bool mouseDown = e.IsMouseDown;

            ToolSnap = DrawAreaControl.DrawToolSnapType.NoSnap;

            PointD winD = drawArea.BackTrackMouseD(e.Location, true, !mouseDown);
            PointI winI = drawArea.BackTrackMouse(e.Location, true, !e.IsMouseDown);

            snapResult.Clear(winD);
            FindSnapFirstPoint(drawArea, snapResult, false); // off for one point.

            // While dragging with the left button after a line exists, or in DGS mode, snapping is
            // done relative to that line's handle 1.
            if ((CurrentEntity != null && e.Button == Base.Drawing.MouseButtons.Left) || IsDGS)
            {
                SnapGuidePoint(drawArea, CurrentEntity, 1, winI, snapResult);
            }
            else
            {
                SnapGuidePoint(drawArea, winI, snapResult);
            }

            // The paste preview follows the snapped point, not the raw cursor.
            Tracker.TrackerUpdate(drawArea, 0, snapResult.ClickPoint.X, snapResult.ClickPoint.Y);

            base.OnMouseMove(drawArea, e);
        }
    }
}
