/*
 * Covers saving the job file and exporting LandXML, layer and annotation upkeep after point edits,
 * symbol and centre-line rebuilds, selection and snapping, collecting surface triangle points, and
 * thin wrappers over the tool manager. Most members hand their work to LayerMng, MCDMng, DcmMng or
 * ToolMng and add only ordering, guards and undo grouping. Edits that change the drawing run
 * between UndoRedoManager.StartAndLock with DrawingLock and CommitAndUnlock with DrawingUnLock, so
 * they form one undo step. PostBackMng is shared between selection, snapping and annotation and is
 * read and cleared by several of these methods. Saving depends on a fixed order: audit, verify
 * layers and points, write, log, then rebuild.
 */
using Base;
using Base.Drawing;
using Base.IO;
using Base.Utils;
using CommonSettings;
using CommonSettings.Annotation;
using CommonSettings.AutoSave;
using CommonSettings.Files;
using CommonSettings.Measure;
using CommonSettings.Options;
using ControlBase;
using ControlBase.CaldeLin;
using DrawTools;
using DrawTools.App;
using DrawTools.Bitmaps;
using File_MCD;
using File_MCD.LX;
using ResourcesBase;
using JaltaRa;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace DrawTools
{
    public partial class DrawAreaControl : IDisposable
    {
        #region File_MCD.MCD

        #region Save File_MCD.MCD

        /// <summary>
        /// Rejects a fixed set of console, centre-line, annotation and view/keyboard layers,
        /// optionally empties the centre-line layer, and removes duplicate points. If an undo
        /// command is already open, the work joins it. Otherwise the method opens its own locked
        /// undo step, commits it, and then clears recent undo history.
        /// </summary>
        public void AuditJobPriorToSave(bool clearCenter)
        {
            // The view/keyboard name format is filled with 1 to 4, which gives four numbered layer
            // names alongside the fixed ones.
            string[] layers = { MC_Constants.ConsoleLayerName, MC_Constants.DGS_LAYER_CENTERLINE, "ANNO", "ANNOBRG", "ANNODST", string.Format(MC_Constants.ViewOrKeyboardLayerName, 1), string.Format(MC_Constants.ViewOrKeyboardLayerName, 2), string.Format(MC_Constants.ViewOrKeyboardLayerName, 3), string.Format(MC_Constants.ViewOrKeyboardLayerName, 4), MC_Constants.DGS_LAYER_CENTERLINE };
            if (UndoRedoManager.IsCommandActive)
            {
                // An undo command is already running, so the same steps run inside it instead of
                // starting a nested one.
                MCDMng.RejectLayer(layers);
                if (clearCenter)
                {
                    ClearCenterLineLayer();
                }
                MCDMng.RemoveDuplicatePoints(DcmMng.IsDGS);
            }
            else
            {
                using (UndoRedoManager.StartAndLock(DrawingLock(), "DGS.Reject.Layers"))
                {
                    MCDMng.RejectLayer(layers);
                    if (clearCenter)
                    {
                        ClearCenterLineLayer();
                    }
                    MCDMng.RemoveDuplicatePoints(DcmMng.IsDGS);
                    // The commit happens inside the using block, so it runs before the object
                    // returned by StartAndLock is disposed.
                    UndoRedoManager.CommitAndUnlock(DrawingUnLock());
                }
                // Recent history is cleared only on this branch. When the audit joined an outer
                // command, that history is left alone.
                UndoRedoManager.ClearRecentHistory();
            }
        }

        /// <summary>
        /// Writes the job in a fixed order: DGS audit, layer check, point check, stream setup,
        /// extents update, main write, job log, dirty flag reset, then an optional rebuild and a
        /// preview image or last-path record. Either verify step can set e.Error, and then the
        /// method returns before any stream is prepared. Their bool results only decide whether a
        /// rebuild follows the write.
        /// </summary>
        public void SaveFile_MCD(SerializationEventArgs e)
        {
            bool rebuild = false;
            bool updatePTL = false;

            // The audit runs before verification, so rejected layers and duplicate points are
            // already gone when layers and points are checked.
            if (DcmMng.IsDGS)
            {
                AuditJobPriorToSave();
            }

            rebuild = VerifyMCDLayers(e);
            if (e.Error)
            {
                return;
            }

            updatePTL = VerifyMCDPoints(e);
            if (e.Error)
            {
                return;
            }

            mcd.PrepareFileStream(e);
            // Current extents are stored here and restored near the end. The extents recalculated
            // for the file therefore do not leave the view changed.
            DcmMng.SavePreviousExtents(MCDMng.JobExtents);
            UpdateExtents(true); // update MCD.ExtentsRect
            Layer activeLayer = TheLayers[TheLayers.ActiveLayerIndex];
            // The print scale returned by the first write stage is passed on to the job log file
            // below.
            int printScale = MCDMng.SaveMCDFile_Initial(this.App.PgmSet.MCD_RELEASE, activeLayer.LayerName, e);
            MCDMng.SaveMCDFile_Main();
            FileMng.SaveJobLogFile(mcd, JobLogMng, true, printScale, false, "valronia");
            JobLogMng.WriteLine(System.DateTime.Now.ToString() + " " + PDN_Resources.GetString("Save.Message.1000") + " " + e.FileName);
            // The document is marked clean only after the main write and the log have both run.
            SetDocDirtyFromLayers(false, true);

            // The non-short-circuit | evaluates both flags. A single rebuild covers either
            // request.
            if (updatePTL | rebuild)
            {
                CommandRebuildNow();
            }

            // Non-DGS jobs get a preview image exported under the saved file name, while DGS jobs
            // only record the path as the last file used.
            if (!IsDgs)
            {
                CommandExportImage("preview", e.FileName);
            }
            else
            {
                DgsMng.DGS.SetLastFilePath(e.FileName);
            }
            // Restores the extents saved before UpdateExtents, then re-applies the zoom scale to
            // the current screen.
            DcmMng.RestorePreviousExtents(MCDMng.JobExtents);
            ZoomScaleCurrentScreen();
        }
        #endregion

        #region Save File_MCD.LandXML
        /// <summary>
        /// Builds a LandXML document with application details taken from NameMng strings and a
        /// project named after the file. FileMng fills the content from this drawing and the chosen
        /// parcel and surface options, and the manager writes the file. Selection is cleared
        /// afterwards, and the return value is the manager's save result.
        /// </summary>
        public bool SaveLandXML(string fileName, string desc, bool useparcel, bool surfaces)
        {
            SetCursor();
            LandXML xmldoc = new LandXML(this.App.PgmSet);
            LandXMLManager man = new LandXMLManager(this.App.PgmSet);
            if (xmldoc != null && man != null)
            {
                xmldoc.CreateApplication(NameMng.GetNameString("Company.Name"), NameMng.GetNameString("Company.Website"), NameMng.GetNameString("Company.Contact"), NameMng.GetNameString("Company.Contact.Email"));
                // The project name is the file name without folder or extension, so "site1.xml"
                // becomes "site1".
                xmldoc.CreateProject(System.IO.Path.GetFileNameWithoutExtension(fileName), desc);
                xmldoc.CreateUnits();
                FileMng.SaveFile_LandXML(this, man, xmldoc, useparcel, surfaces);
                bool saveResult = man.SaveLandXML(xmldoc, fileName);
                LayerMng.UnSelectAll();
                return saveResult;
            }
            return false;
        }
        #endregion
        #endregion
        #region Layers

        /// <summary>
        /// Get the index of the current active layer.
        /// </summary>
        public int ActiveLayerIndex()
        {
            return LayerMng.ActiveLayerIndex();
        }

        /// <summary>
        /// Get the ID of the current active layer.
        /// </summary>
        public long ActiveLayerID()
        {
            return LayerMng.ActiveLayerID();
        }

        /// <summary>
        /// Get the index of a specified layer in the layers collection.
        /// </summary>
        public int LayerIndex(long id)
        {
            return LayerMng.LayerIndex(id);
        }

        /// <summary>
        /// Return the first MClayer that has the name name.
        /// </summary>
        public MClayer GetMCLayerByName(string name)
        {
            return MCDMng.GetMCLayerByName(name);
        }
        public MClayer GetMCLayerByName(string name, long id)
        {
            return MCDMng.GetMCLayerByName(name, id);
        }

        /// <summary>
        /// Return the MClayer that has the ID id.
        /// </summary>
        public MClayer GetMCLayer(long id)
        {
            return MCDMng.GetLayer(id);
        }

        /// <summary>
        /// Delete all graphic entities on the active layer.
        /// </summary>
        public void ClearCurrentLayer()
        {
            // The existing selection is cleared first, so DeleteSelection removes only what was
            // just selected on the active layer. The LockImages setting is passed to SelectAll.
            LayerMng.UnSelectAll();
            LayerMng.TheLayers[ActiveLayerIndex()].GraphicEntities.SelectAll(this.App.PgmSet.LockImages);
            DeleteSelection();
        }
        /// <summary>
        /// Wraps the single code in an array and passes no id buffer, so the result is the layer id
        /// for that one code.
        /// </summary>
        public long CreateGetNewLayerFromCode(string code)
        {
            return CreateGetNewLayerFromCode(new string[] { code }, null);
        }
        /// <summary>
        /// First checks whether every code already maps to a layer with an ID above zero. If so,
        /// nothing is created: with ids null it returns the last code's layer id, otherwise it
        /// returns ids[0] with all entries filled. Example: codes {"A","B"} on existing layers 5
        /// and 9 return 9 without ids, or 5 with ids {5,9}. If any code has no layer, a second pass
        /// gets or creates a layer for every code and returns the last one. An empty codes array
        /// with ids null returns -1.
        /// </summary>
        public long CreateGetNewLayerFromCode(string[] codes, long[] ids)
        {
            long layerid = 0;
            int ix = 0;
            bool allCreated = true;
            long existinglayerid = -1;
            foreach (string code in codes)
            {
                // The code is turned into a layer name by SymMng, and an ID above zero means such
                // a layer exists.
                existinglayerid = LayerMng.GetLayerID(SymMng.GetLayerNameFromCode(code));
                if (existinglayerid > 0)
                {
                    if (ids != null)
                    {
                        ids[ix] = existinglayerid;
                    }
                }
                else
                {
                    allCreated = false;
                    // The first missing layer stops the check. The second pass below then fills
                    // every ids entry again, including the ones already set.
                    break;
                } ix++;
            }
            if (allCreated)
            {
                if (ids == null)
                {
                    return existinglayerid;
                }
                else
                {
                    return ids[0];
                }
            }
            // The attribute variables are declared outside the loop and passed by ref. Whatever
            // GetCodeAttributes leaves in them for one code is therefore the starting value for
            // the next code.
            ListCodeSelectionManager m_ListCodeSelectionManager = ListCodeSelectionManager.CreateListCodeSelectionManager(this);
            PointEditorTool m_Tool = new PointEditorTool(this, m_ListCodeSelectionManager);
            string layerPrefix = "BASE";
            string suffix = "";
            bool continuous = false;
            bool annotate = false;
            int coloridx = 1;
            ix = 0;
            foreach (string code in codes)
            {
                m_ListCodeSelectionManager.GetCodeAttributes(code, ref layerPrefix, ref suffix, ref continuous, ref annotate, ref coloridx);
                // Each code's prefix, suffix, annotate flag and colour index are handed to the
                // point editor tool, which returns the layer id used for that code.
                layerid = m_Tool.GetCreateLayer(LayerMng, MCDMng, layerPrefix, annotate, coloridx, suffix);
                if (ids != null)
                {
                    ids[ix] = layerid;
                }
                ix++;
            }
            return layerid;
        }
        public long CreateNewLayerMCDAndDisplayList(LayerTypes type, string name, bool pointsAndLayers, bool breakline, int colour, bool annotate)
        {
            return MCDMng.CreateNewLayerMCDAndDisplayList(LayerMng, type, name, pointsAndLayers, breakline, colour, annotate);
        }

        /// <summary>
        /// Moves the entity's layer under the layer at position newix by setting its ParentID. The
        /// internal layer structure is then copied into the MCD data. A rebuild runs only when
        /// select is true, and the result is always true.
        /// </summary>
        public bool ChangeInternalLayer(Entity currentEntity, int newix, bool select)
        {
            bool ok = true;
            Layer currentLayer = LayerMng.GetLayerByID(currentEntity.LayerID);
            Layer newLayer = LayerMng.TheLayers[newix];
            currentLayer.ParentID = newLayer.ID;
            MCDMng.CopyLayersInternal(LayerMng);
            if (select)
            {
                CommandRebuildNow();
            }
            return ok;
        }

        public void RemoveDeletedEntities()
        {
            MCDMng.RemoveDeletedEntities(LayerMng, false);
        }
        /// <summary>
        /// forceDelete is passed straight to MCDMng. The parameterless overload passes false.
        /// </summary>
        public void RemoveDeletedEntities(bool forceDelete)
        {
            MCDMng.RemoveDeletedEntities(LayerMng, forceDelete);
        }
        public void ResetInternalLayers()
        {
            MCDMng.ResetInternalLayers(LayerMng);
        }
        /// <summary>
        /// The undo step is opened only when ClearAllAnnotationLayers reports a non-zero result.
        /// Purging deleted entities with force and resetting internal layers then happen as one
        /// undoable action.
        /// </summary>
        public void RemoveAllAnnotations()
        {
            if (LayerMng.ClearAllAnnotationLayers() != 0)
            {
                using (UndoRedoManager.StartAndLock(DrawingLock(), "Remove.Annotations"))
                {
                    RemoveDeletedEntities(true);
                    ResetInternalLayers();
                    UndoRedoManager.CommitAndUnlock(DrawingUnLock());
                }
            }
        }

        #endregion
        #region Popup DataEntry

        /// <summary>
        /// Pops the newest entry from DataEntryStripOut, so entries come back last in, first out,
        /// and returns null when the list is empty. A non-zero NextPointNo on the entry becomes the
        /// job's next available point number before the entry is handed back with JumpToToolBar set
        /// to jumpnow.
        /// </summary>
        public NewEntityBase GetNextDataEntryOut(bool jumpnow)
        {
            NewEntityBase newEntity = null;
            if (this.DataEntryStripOut.Count > 0)
            {
                int ix = this.DataEntryStripOut.Count - 1;
                newEntity = (NewEntityBase)DataEntryStripOut[ix];
                DataEntryStripOut.RemoveAt(ix);
                if (newEntity.NextPointNo != 0)
                {
                    this.mcd.SetNextAvailablePointNo(newEntity.NextPointNo);
                }
                newEntity.JumpToToolBar = jumpnow;
            }
            return newEntity;
        }
        #endregion

        #region Annotations
        /// <summary>
        /// Point numbers go into a SortedList keyed by number, with a value of true. Duplicates are
        /// skipped because SortedList.Add rejects a repeated key. For example, {7,3,7} becomes keys
        /// 3 and 7.
        /// </summary>
        public List<LineSegment> UpdateRelatedEntities(uint[] pts)
        {
            SortedList points = new SortedList();
            foreach (uint p in pts)
            {
                if (!points.ContainsKey(p))
                {
                    points.Add(p, true);
                }
            }
            // Uses the defaults: no whole line or arc, no reverse, no switch, and the text scale
            // setting truncated to int.
            return UpdateRelatedEntities(points, false, false, false, (int)this.App.PgmSet.TextScaleUp);
        }
        public List<LineSegment> UpdateRelatedEntities(SortedList points)
        {
            return UpdateRelatedEntities(points, false, false, false, (int)this.App.PgmSet.TextScaleUp);
        }
        public List<LineSegment> UpdateRelatedEntities(SortedList points, bool wholeLineArc)
        {
            return UpdateRelatedEntities(points, wholeLineArc, false, false, (int)this.App.PgmSet.TextScaleUp);
        }
        /// <summary>
        /// Function removes and renames annotations
        /// </summary>
        /// <param name="points">Points in the drawing</param>
        /// <param name="wholeLineArc">will amend annotation ids to at least include the whole line or arc - used by edit lines</param>
        /// <param name="textScale"></param>
        /// <returns></returns>
        public List<LineSegment> UpdateRelatedEntities(SortedList points, bool wholeLineArc, bool AnnoReverse, bool AnnoSwitch, int textScale)
        {
            // A null or empty point list returns null, not an empty list. Callers must test for
            // null before using the result.
            if (points == null || points.Keys.Count == 0)
            {
                return null;
            }

            //Changed - to save having to clean up duff ids after edit line for example
            //We using the whole linesegment, rather than just single point ids
            List<LineSegment> segmentsForUpdate = LayerMng.GetAnnotationSegments(points, wholeLineArc);
            // Segments containing the points are taken whole. When wholeLineArc is set, the
            // annotation ids at least cover the full line or arc.
            if (segmentsForUpdate.Count > 0)
            {
                // Annotations are rebuilt only when the job's annotation file loads. If it does
                // not load, the segments are still returned and the statistics below are still
                // recalculated.
                AnnotationData ann = new AnnotationData(AnnoReverse, AnnoSwitch, DcmMng.GetScaledPixels(96), DcmMng.IsDGS, "Update");
                if (ann.LoadAnnotationFile(GetMCFileName(File_MCD.MC_Constants.FileNameAnnotate)))
                {
                    AnnotationTool a1 = new AnnotationTool(this, LayerMng, ann, this.App.PgmSet.GetPlotSettings, null);
                    a1.SetScaleAndRotationAnnotate((double)textScale);
                    a1.LoadStartPositions(false);
                    // The label defaults to "Update" unless PostBackMng holds data, in which case
                    // its first entry is used. PostBackMng is cleared either way, so a posted
                    // label applies to this one call only.
                    string postAnnotationLabel = "Update";
                    if (PostBackMng.Count() > 0)
                    {
                        postAnnotationLabel = PostBackMng.GetAt(0);
                    }
                    PostBackMng.Clear();
                    a1.CreateAnnotations(segmentsForUpdate, postAnnotationLabel);
                }
            }
            // Statistics are recalculated for every internal layer that the given points touch,
            // whether or not any annotation was rebuilt.
            SortedList internalLayers = new SortedList();
            LayerMng.GetInternalLayersHit(internalLayers, points);
            LayerMng.CalculateStatistics(internalLayers);
            return segmentsForUpdate;
        }
        #endregion
        #region Symbols Management
        /// <summary>
        /// Gets or creates the layer for the symbol code, registers the symbol in the drawing to
        /// get its colour index, and sets the symbol on the file point if it exists. The point is
        /// moved to the symbol's layer even when no file point was found. The method returns that
        /// layer's id.
        /// </summary>
        public long ResetPointSymbolUpdate(string symbol, uint ptno)
        {
            long newlayerid = CreateGetNewLayerFromCode(symbol);
            int colorIndex = MCDMng.Add_Point_Symbol_To_Drawing(symbol);
            File_MCD.MCfilept point = MCDMng.GetFilePoint(ptno);
            if (point != null)
            {
                point.SetSymbol(symbol, colorIndex);
            }
            MCDMng.ChangeLayer(ptno, newlayerid);
            return newlayerid;
        }
        /// <summary>
        /// ptno is first set to the next available point number. The point is then added at
        /// location with the null height and the symbol's colour index. If the layer lookup returns
        /// null, no point is added, but ptno still holds the number that was read.
        /// </summary>
        public long ResetPointSymbolAddNew(string symbol, PointD location, ref uint ptno)
        {
            long newlayerid = CreateGetNewLayerFromCode(symbol);
            int colorIndex = MCDMng.Add_Point_Symbol_To_Drawing(symbol);
            ptno = MCDMng.GetNextAvailablePointNo();
            File_MCD.MClayer layer = MCDMng.GetLayer(newlayerid);
            if (layer != null)
            {
                mcd.AddMCPoint(ref ptno, layer, location.X, location.Y, this.App.PgmSet.NULLHeightWorld, false, colorIndex, symbol);
            }
            return newlayerid;
        }

        /// <summary>
        /// Returns null when no layer has the centre-line name. Otherwise all point numbers
        /// reported as rejected in the job are deleted and the layer is cleared, and the same layer
        /// object is returned.
        /// </summary>
        public MClayer ClearCenterLineLayer()
        {
            MClayer cl = MCDMng.GetMCLayerByName(MC_Constants.DGS_LAYER_CENTERLINE);
            if (cl != null)
            {//There should only be one centerline layer!
                SortedList rejected = new SortedList();
                MCDMng.GetRejectedPointNos(rejected);
                MCDMng.DeletePoints(rejected);
                cl.Clear();
            }
            return cl;
        }
        /// <summary>
        /// Builds a five-point reference line on the centre-line layer, with points at east offsets
        /// start + i * interval: -1000, -600, -200, 200 and 600. A point already found at each
        /// offset is reused, and otherwise a new centre-line symbol point is added at that east
        /// offset and the given north. Consecutive points are joined with lines. The default next
        /// point number is set to 10000 for these points and then restored from the value saved
        /// first.
        /// </summary>
        public void ResetReferenceLine(double east, double north)
        {
            uint ptNo = MCDMng.GetNextAvailablePointNo();
            MCDMng.SetNextDefaultPointNo(10000);
            long layerID = 0;
            string code = MC_Constants.DGS_CODE_CENTERLINE;
            MClayer cl = ClearCenterLineLayer();
            if (cl != null)
            {
                layerID = cl.ID;
            }
            uint previous = 0;
            uint current = 0;//zero = undefined
            int start = -1000;//First pilion
            int interval = 400;//Interval between pilions
            bool first = true;
            // Each pass either finds or adds one point. current is 0 only if neither the search
            // nor the add produced a number.
            for (int i = 0; i < 5; i++)
            {
                double dEast = start + i * interval;
                current = MCDMng.FindMCPointInternal(dEast, 0);
                if (current == 0)
                {
                    layerID = ResetPointSymbolAddNew(code, new PointD(dEast, north), ref current);
                }
                // The first point has nothing to join to, so lines start from the second pass.
                // Each pass sets previous to the point just handled.
                if (first)
                {
                    first = false;
                }
                else
                {
                    // When the centre-line layer did not exist at the start and no point has been
                    // added yet, the layer id is looked up again by the code name.
                    if (layerID == 0)
                    {
                        cl = MCDMng.GetMCLayerByName(code);
                        if (cl != null)
                        {
                            layerID = cl.ID;
                        }
                    }
                    // A line needs a known layer and two different, defined end points. If the
                    // same point is found twice, no line is added.
                    if (layerID != 0 && previous != current && previous != 0)
                    {
                        if (cl == null)
                        { cl = MCDMng.GetLayer(layerID); }
                        if (cl != null)
                        {
                            cl.AddNewLine(MCDMng.GetMcd().NextId(), -1, previous, current, true);
                        }
                    }
                }
                previous = current;
            }
            // The rebuilt line is placed at the bottom of the layer order, and the console and
            // centre-line layers are rejected.
            LayerMng.MoveLayerToBottom(layerID);
            RejectLayer(new string[] { MC_Constants.ConsoleLayerName, MC_Constants.DGS_LAYER_CENTERLINE });
            MCDMng.SetNextDefaultPointNo(ptNo);
        }
        #endregion
        #region Miscellaneous

        public void UnSelectAll()
        {
            UnSelectAll(false);
        }
        /// <summary>
        /// ForceDraw useful to ensure the names path is removed immediately.
        /// </summary>
        /// <param name="force"></param>
        public void UnSelectAll(bool force)
        {
            if (force || this.SelectionCount > 0)
            {
                LayerMng.UnSelectAll(false);
                this.SelectionCount = 0;
                // DGS mode also clears the edit manager's selection and sends "hide.all". Tool
                // keys are cleared only when the plan editor is the active tool.
                if (IsDgs)
                {
                    DgsMng.EditMng.UnSelectAll(this);
                    DgsMng.ToggleEvent("hide.all");
                    if (ToolMng.GetActiveToolType() == (int)DrawToolType.DGSPlanEditor)
                    {
                        ToolMng.ClearAllToolKeys();
                    }
                }
            }
            PostBackMng.ClearAll();
        }
        /// <summary>
        /// Works only when a net rectangle with positive width is being drawn. The rectangle is
        /// converted to an adjusted viewport and world polygon, crossing mode is passed through,
        /// and the last flag is true when the modifier keys equal 131072. Returns true if at least
        /// one item was selected.
        /// </summary>
        public bool SelectInWorldRectangle()
        {
            int itemsSelected = 0;
            if (NetRectangle.Width > 0 && DrawNetRectangle)
            {
                itemsSelected = LayerMng.SelectInWorldRectangle(DcmMng.GetAdjustedViewPort(NetRectangle), DcmMng.GetWorldPolygonSides(NetRectangle), NetRectangleCrossing, ((int)GetModifierKeys() == 131072));
            }
            return itemsSelected > 0;
        }

        /// <summary>
        /// Without the isBoth modifier and with select false, everything is unselected and then obj
        /// is selected, so the click replaces the selection. Otherwise an object that is already
        /// selected is unselected when select is false or isBoth is held, and stays selected when
        /// select is true without isBoth. The return value says whether obj was selected before the
        /// click on that second path, and it is false on the replacing path.
        /// </summary>
        public virtual bool SelectByMousePointer(Entity obj, bool select)
        {
            bool alreadySelected = false;
            Keys m = GetModifierKeys();
            bool isAdd = ((int)m == 65536);
            bool isBoth = ((int)m == 131072);
            if (!isBoth && !select)
            {
                LayerMng.UnSelectAll(false);
                PostBackMng.ClearAll();
            }
            else if (obj.Selected)
            {
                alreadySelected = true;
            }
            if (!alreadySelected)
            {
                LayerMng.SelectObject(obj, true, true);
            }
            else if (!select || isBoth)
            {
                LayerMng.UnselectObject(obj, true);
            }

            // The size-all cursor is shown when the isAdd modifier is held or the object is not
            // locked.
            if (isAdd || !(bool)obj.Locked)
            {
                SetCursorSizeAll();
            }
            // LastSelectedObject is updated only when obj ends up selected.
            if ((bool)obj.Selected)
            {
                LastSelectedObject = obj;
            }
            return alreadySelected;
        }

        /// <summary>
        /// _LastSnap is reset to NoSnap on every call. Only the grid snap, and only when DrawGrid
        /// is on, can change it through the ref argument. With the grid off, the click point is
        /// returned unchanged.
        /// </summary>
        public PointD SnapClickPoint(PointD clickPoint)
        {
            _LastSnap = DrawToolSnapType.NoSnap;
            PointD snapPoint = clickPoint;
            if (this.App.PgmSet.DrawGrid)
            {
                snapPoint = DcmMng.SnapClickPointToGrid(clickPoint, ref _LastSnap);
            }
            return snapPoint;
        }

        public uint SnapToMCPoint(ref PointD lastPoint)
        {
            // The snap area is the snap handle rectangle drawn around lastPoint.
            return SnapToMCPoint(ref lastPoint, DcmMng.GetDrawnSnapHandleRectangle(lastPoint));
        }

        public SortedList SnapToAllMCPoints(PointD lastPoint, Base.Drawing.Rectangle snaprect)
        {
            SortedList points = DcmMng.SnapToAllMCPoints(mcd, lastPoint, snaprect, false);
            // LastSnap becomes PointSnap whenever a list comes back, even an empty one. A null
            // result leaves LastSnap as it was.
            if (points != null)
            {
                this.LastSnap = DrawToolSnapType.PointSnap;
            }
            return points;
        }
        public bool SnapToMidPoint(ref PointD lastPoint, Base.Drawing.Rectangle snaprect, bool allowArcCentres)
        {
            return DcmMng.SnapToMidPoint(mcd, ref lastPoint, snaprect, allowArcCentres);
        }

        /// <summary>
        /// 1 = none 2 = line 3 = arc
        /// </summary>
        /// <param name="snapResult"></param>
        /// <param name="snaprect"></param>
        /// <returns></returns>
        public int SnapToLineEdges(SnapResults snapResult, Base.Drawing.Rectangle snaprect)
        {
            return DcmMng.SnapToLineEdges(mcd, snapResult, snaprect);
        }
        public int SnapToLineEdges(ref PointD lastPoint, Base.Drawing.Rectangle snaprect, PointD startPoint, double orthoBrg)
        {
            return DcmMng.SnapToLineEdges(mcd, ref lastPoint, snaprect, startPoint, orthoBrg);
        }

        public SnapAttribute[] GetLineArcTangentBearings(PointD firstPoint, PointD lastPoint, Base.Drawing.Rectangle snaprect)
        {
            return DcmMng.GetLineArcTangentBearings(mcd, firstPoint, lastPoint, snaprect);
        }
        public bool IsOnArcEdge(PointD firstPoint, PointD lastPoint, ref double tangentBrg, bool IsStartPoint)
        {
            return DcmMng.IsOnArcEdge(mcd, firstPoint, lastPoint, ref tangentBrg, IsStartPoint);
        }

        /// <summary>
        /// When PostBackMng carries "RelayObjectSelection", the point number at index 1 of that
        /// data selects the point and sets lastPoint. The post-back data is then cleared, the snap
        /// rectangle is ignored, and LastSnap is not changed. Otherwise a normal spatial snap runs,
        /// and a result above 0 sets LastSnap to PointSnap, while 0 means no point was found.
        /// </summary>
        public uint SnapToMCPoint(ref PointD lastPoint, Base.Drawing.Rectangle snaprect)
        {
            uint ptNo = 0;
            if (PostBackMng.ContainsData("RelayObjectSelection"))
            {
                ptNo = MCDMng.GetFilePoint(PostBackMng.GetUInt32At(1), ref lastPoint);
                PostBackMng.Clear();
            }
            else
            {
                ptNo = DcmMng.SnapToMCPoint(mcd, ref lastPoint, snaprect, true);
                if (ptNo > 0)
                {
                    this.LastSnap = DrawToolSnapType.PointSnap;
                }
            }
            return ptNo;
        }
        public int CreateRangeSelection(ListEntityBase le, bool includeText)
        {
            // Defaults to redraw on, no unique strings and empty view options.
            return CreateRangeSelection(le, includeText, true, false, "");
        }
        public int CreateRangeSelection(ListEntityBase le, bool includeText, bool redraw, bool uniqueString)
        {
            return CreateRangeSelection(le, includeText, redraw, uniqueString, "");
        }
        /// <summary>
        /// Selects the points, and annotates
        /// </summary>
        /// <param name="le"></param>
        /// <param name="includeText">true to include text layer</param>
        /// <param name="redraw">true to redraw view</param>
        /// <param name="uniqueString"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        public int CreateRangeSelection(ListEntityBase le, bool includeText, bool redraw, bool uniqueString, string options)
        {
            // The manager is chosen by key: visible, all or current-selection keys get a matching
            // special manager, and then system layers are searched before ordinary layers. For an
            // ordinary layer, the third constructor argument is the inverse of uniqueString, which
            // is also set on UniqueStrings. A key matching none of these selects nothing and
            // returns 0.
            PointRangeManager ranger = null;
            long key = le.Key;
            // The entry's short name is recorded as the previous point selection before the key is
            // checked, so it is stored even when the key matches nothing.
            this.App.PgmSet.GetViewSettings.PreviousPointSelection = le.ShortName;
            if (key == MC_Constants.LayerVisibleKey)
            {
                ranger = new PointRangeManager(MC_Constants.LayerVisibleKey, this, false);
            }
            else if (key == MC_Constants.LayerAllKey)
            {
                ranger = new PointRangeManager(MC_Constants.LayerAllKey, this, false);
            }
            else if (key == MC_Constants.LayerCurrentSelectionKey)
            {
                ranger = new PointRangeManager(MC_Constants.LayerCurrentSelectionKey, this, false);
            }
            else
            {
                int ix = TheSystemLayers.Index(key);
                if (ix > -1)
                {
                    ranger = new PointRangeManager(TheSystemLayers[ix], this);
                }
                else
                {
                    ix = TheLayers.Index(key);
                    if (ix > -1)
                    {
                        ranger = new PointRangeManager(TheLayers[ix], this, !uniqueString);
                        ranger.UniqueStrings = uniqueString;
                    }
                }
            }
            if (ranger != null)
            {
                ranger.SetViewOptions(options);
                ranger.SelectAll(includeText, redraw);
            }
            if (ranger != null && ranger.Count > 0)
            {
                return ranger.Count;
            }
            return 0;
        }
        public double GetPointHeightFromDTM(double e, double n)
        {
            String surface = this.App.PgmSet.GetGeneralSettings.NATURAL_SURFACE;
            foreach (MCSurface s in mcd.SurfaceData.SurfacesData)
            {
                // The surface named by the NATURAL_SURFACE setting is matched ignoring case. Only
                // the first surface with that name is examined: if it is not in use or no current
                // triangulation exists, the loop stops and the null height is returned.
                if (String.Compare(s.Name, surface, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    uint dontLookInStringString = 0;
                    if (!s.InUse || _CurrentTriangle == null)
                    {
                        break;
                    }
                    return _CurrentTriangle.GetPointHeightFromDTM(s, e, n, ref dontLookInStringString, false);
                }
            }
            return this.App.PgmSet.NULLHeightWorld;
        }

        public string CreateTrianglePointList()
        {
            // Passing null means no surface is excluded.
            return CreateTrianglePointList(null);
        }
        /// <summary>
        /// Include all normal surface data, breakline points, and the unlocked polygons
        /// </summary>
        /// <returns></returns>
        public string CreateTrianglePointList(string surfaceToExclude)
        {
            StringBuilder surfaceErrors = new StringBuilder();
            ListPointSelectionEntityManager m_Strings = new ListPointSelectionEntityManager(this);
            m_Strings.LoadList("Extras.Strings");
            foreach (MCSurface s in mcd.SurfaceData.SurfacesData)
            {
                if (s.InUse && !s.ExternalSource)
                {
                    // The excluded name is compared ignoring case under the current culture.
                    if (string.IsNullOrEmpty(surfaceToExclude) || !s.Name.Equals(surfaceToExclude, StringComparison.CurrentCultureIgnoreCase))
                    {
                        int count = 0;
                        int ix = m_Strings.FindName(s.SelectionData);
                        // A selection name missing from the "Extras.Strings" list is an error only
                        // for surfaces that do not use all data. All-data surfaces use an
                        // all-layers point selection instead.
                        if (ix == -1 && !s.AllData)
                        {
                            surfaceErrors.Append("\"" + s.SelectionData + "\" " + PDN_Resources.GetString("mc.Surface.Selection.Error.100"));
                        }
                        else
                        {//Parse safely, just like CalculateAreas
                            ListEntityBase le = null;

                            if (s.AllData)
                            {
                                le = new ListPointSelection(MC_Constants.LayerAllKey, this);
                            }
                            else
                            {
                                le = m_Strings.TheList[ix];
                            }
                            if (le == null)
                            {
                                surfaceErrors.Append(s.SelectionData + " " + PDN_Resources.GetString("mc.Surface.Selection.Error.150"));
                            }
                            else if (CreateRangeSelection(le, false, false, false) > 0)
                            {
                                foreach (Layer layer in TheLayers)
                                {
                                    if (layer.Deleted)
                                    {
                                        continue;
                                    }
                                    foreach (Entity e in layer.Items)
                                    {
                                        if (!e.Selected || e.TemporaryEntry || e.Deleted || !(e is DrawPoint))
                                        {
                                            continue;
                                        }
                                        // Only the first point number of each entity is used for
                                        // the lookup and for both triangle lists.
                                        MCfilept point = mcd.GetFilePoint(e.GetPointNo(0));
                                        if (point != null && point.Contourable(this.App.PgmSet.NULLHeightWorld))
                                        {
                                            MCDMng.AddTrianglePoint(e.GetPointNo(0));
                                            s.AddFastTrianglePoint(e.GetPointNo(0));
                                            count++;
                                        }
                                    }
                                }
                            }

                            // A triangle needs three points, so any surface with fewer is switched
                            // off and reported. This includes a surface whose selection entry was
                            // null, because its count stays at 0.
                            if (count < 3)
                            {//Turn off this surface
                                surfaceErrors.Append(string.Format(PDN_Resources.GetString("mc.Error.Triangles.Text"), s.Name));
                                surfaceErrors.Append("\n");
                                s.InUse = false;
                            }
                            else
                            {
                                JobLogMng.WriteLine(count.ToString("0:0000") + " points in surface: " + s.Name);
                            }
                        }
                    }
                }
            }
            return surfaceErrors.ToString();
        }
        #region Tools
        public void SetToolsOptions()
        {
            // Runs the full options update as not being at program open, then resizes the drawing
            // area.
            SetToolsOptions(false);
            SizeDrawArea(true);
        }

        public void SetToolsOptions(bool programOpen)
        {
            // Resets the lowest point number and applies DcmMng's tool options. Its DGS object is
            // copied into DgsMng when that manager exists. The current profile is updated only
            // after program open and when the file system is in use, and the owner is then sent
            // "SetToolsOptions".
            this.App.PgmSet.ResetLowestPointNumber();
            DcmMng.SetToolsOptions(NameMng);
            if (DgsMng != null)
            {
                DgsMng.DGS = DcmMng.DGS;
            }
            if (!programOpen && this.App.PgmSet.UseFileSystem)
            {
                ProfileMng.UpdateCurrentProfile(false, false);
            }
            this.Owner.SendCommand("SetToolsOptions");
        }

        public void ToolStartModalToolNoForm(string function, int toolType)
        {
            // Like most tool wrappers below, this does nothing unless both Owner and ToolMng are
            // set, and no error is raised when either is missing.
            if (Owner != null && ToolMng != null)
            {
                ToolMng.StartModalToolNoForm(function, toolType, this);
            }
        }
        public void ToolStartModalToolNoForm(Tool tool)
        {
            if (Owner != null && ToolMng != null)
            {
                ToolMng.StartModalToolNoForm(tool, this);
            }
        }

        public bool ToolStartModalToolWithForm(string function, int toolType)
        {
            if (Owner != null && ToolMng != null)
            {
                return ToolMng.StartModalToolWithForm(function, toolType, this);
            }
            return false;
        }

        public void ToolExStart(Tool exTool)
        {
            if (Owner != null && ToolMng != null)
            {
                ToolMng.StartToolEx(exTool, this, this.IsDgs);
            }
        }
        /// <summary>
        /// Called after the form has loaded to add extra non persisted tools.
        /// </summary>
        /// <param name="exTool"></param>
        public void ToolStart(Tool exTool)
        {
            // Registers the tool as an extra tool and then starts a tool with an empty function
            // name.
            if (Owner != null && ToolMng != null)
            {
                ToolMng.AddToolEx(exTool);
                ToolMng.StartTool("", this);
            }
        }

        public void ToolResetActiveTool()
        {
            if (Owner != null && ToolMng != null)
            {
                ToolMng.ResetActiveTool();
            }
        }

        public void ToolStart(int type)
        {
            // In DGS mode the DGS manager first receives the "Start.Tool" switch. The tool is then
            // started with an empty function.
            if (DcmMng.IsDGS && DgsMng != null)
            {
                DgsMng.ToggleSwitch(this, "Start.Tool");
            }
            ToolStart(type, "");
        }
        /// <summary>
        /// Start the tool of the given type with the given function.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="func"></param>
        public void ToolStart(int type, string func)
        {
            bool hasMoreData = true;
            int requestFocus = 0;
            // requestFocus is passed as 0 to StartTool.
            if (Owner != null && ToolMng != null)
            {
                if (hasMoreData)
                {
                    ToolMng.StartTool(type, func, this, requestFocus);
                }
                else
                {
                    ToolMng.ClearSelectedToolKey(func);
                }
            }
        }
        public void ToolStart(string func)
        {
            if (Owner != null && ToolMng != null)
            {
                ToolMng.StartTool(func, this);
            }
        }
        public void ToolCancel()
        {
            ToolCancel(true);
        }
        public void ToolCancel(bool refresh)
        {
            if (Owner != null && ToolMng != null)
            {
                ToolMng.ToolCancel(this, refresh, null);
            }
        }
        public void ToolCancel(DrawToolType type)
        {
            if (Owner != null && ToolMng != null)
            {
                ToolMng.ToolCancel(type, this);
            }
        }
        public bool ToolCancel(string command)
        {
            if (Owner != null && ToolMng != null)
            {
                return ToolMng.ToolCancel(this, command);
            }
            return false;
        }
        public void ToolFocusAndReturn(DrawToolType type)
        {
            if (Owner != null && ToolMng != null)
            {
                // After focusing the given tool type, tool type 4 is started if the pointer tool
                // is active.
                ToolMng.FocusToolAndReturn(type, this);
                if (ToolMng.IsPointerActive)
                {
                    this.ToolStart(4);
                }
            }
        }
        public void ShowBalloon(string text)
        {
            this.Owner.ShowBalloon(text, null);
        }

        public void ShowBalloon(string text, bool delay)
        {
            // With delay, the text is posted as a "ShowBalloon." command with a delay value of 300
            // instead of being shown now.
            if (delay)
            {
                this.PostCommand("ShowBalloon." + text, 300);
            }
            else
            {
                this.Owner.ShowBalloon(text, null);
            }
        }

        public void ShowBalloon(string text, Object[] data)
        {
            this.Owner.ShowBalloon(text, data);
        }
        /// <summary>
        /// Get the currently active tool or the pointer tool.
        /// </summary>
        /// <returns>Tool</returns>
        public Tool ToolGetActive()
        {
            if (Owner != null && ToolMng != null)
            {
                return ToolMng.GetActive();
            }
            // Without an owner or tool manager, a new ToolPointer instance is returned on each
            // call.
            return new ToolPointer(this.App, "", 0);
        }
        public Tool ToolGetActive(bool SetStateOfControls)
        {
            if (Owner != null && ToolMng != null)
            {
                Tool t = ToolMng.GetActive(SetStateOfControls);
                // If no tool is active while the active type is Pointer, all tools are started for
                // the pointer type and the active tool is queried again.
                if (t == null && (int)ToolMng.ActiveToolType == (int)DrawToolType.Pointer)
                {
                    ToolMng.StartAllTools(DrawToolType.Pointer, this.GetApp());
                    return ToolMng.GetActive(SetStateOfControls);
                }
                return t;
            }
            return new ToolPointer(this.App, "", 0);
        }

        public Tool ToolGetTool(int toolid)
        {
            return ToolMng.ToolGetTool(toolid);
        }
        /// <summary>
        /// Make the text box on the click coordinate show the input focus and set the focus to it.
        /// </summary>
        public void ToolFocusStaticTool(int toolid)
        {
            if (Owner != null && ToolMng != null)
            {
                ToolMng.FocusStaticTool(toolid, this);
            }
        }
        /// <summary>
        /// Set the focus to the tool that requested it and cancel the request.
        /// </summary>
        /// <param name="force">Force the focus to be given to the active tool whether it requested it or not.</param>
        public void ToolSetFocusOnRefresh(bool force)
        {
            // Because | binds tighter than &&, this reads as Owner and ToolMng set and (RefreshNow
            // or force). Focus, redraw and the "InputFocus" post happen only if the active tool
            // allows focus to be set.
            if (Owner != null && ToolMng != null && ToolMng.RefreshNow | force)
            {
                Tool t = ToolGetActive();
                if (t.IsToolSetFocusAllowed)
                {
                    t.ToolSetFocus(this);
                    t.ToolReDraw(this);
                    this.PostCommand("InputFocus", true);
                }
            }
        }
        /// <summary>Returns the index of the 0,1,2 child tool..</summary>
        public int ToolGetActiveType()
        {
            return ToolMng.GetActiveToolType();
        }
        public void ToolsSetActive(bool active)
        {
            if (Owner != null && ToolMng != null)
            {
                ToolMng.SetActive(active, this);
            }
        }
        public void ToolsHide()
        {
            if (Owner != null && ToolMng != null)
            {
                ToolMng.HideTools();
            }
        }
        public void ToolResetAllStdTools(string func)
        {
            if (Owner != null && ToolMng != null)
            {
                ToolMng.ToolResetAllStdTools(func, this);
            }
        }
        public void ToolResetAllExtraTools(string func)
        {
            if (Owner != null && ToolMng != null)
            {
                ToolMng.ToolResetAllExtraTools(func, this);
            }
        }
        #endregion

        /// <summary>
        /// Show a file selector dialog box and return the filename.
        /// </summary>
        public string SelectImagePath()
        {
            return DocMng.SelectImagePath();
        }
        /// <summary>
        /// Show a file selector dialog box and return the filename.
        /// </summary>
        /// <param name="input">Whether the file to be selected is an input or output file.</param>
        public string SelectConfigFile(bool input)
        {
            return DocMng.SelectConfigFile(input);
        }
        public void StartConsole()
        {
            StartConsole(true);
        }

        /// <summary>
        /// Start the console form.
        /// </summary>
        /// <param name="clearStatus">Whether to clear the current status</param>
        public void StartConsole(bool clearStatus)
        {
            // A warning count above zero always produces the review status message with the count.
            // Otherwise the status is cleared only when clearStatus is true. The job log is then
            // started and the message checker tool is redrawn if it exists.
            if (JobLogMng.WarningCount > 0)
            {
                StatusMessage("Error.Review.Messages", JobLogMng.WarningCount.ToString());
            }
            else if (clearStatus)
            {
                StatusMessage();
            }
            JobLogMng.Start();
            Tool t = ToolGetTool((int)DrawToolType.MessageChecker);
            if (t != null)
            {
                t.ToolReDraw(this);
            }
        }
        public void SaveLargeJobCursor(bool busy)
        {
            // The busy cursor is changed only outside DGS mode and only for a loaded job that is
            // not small.
            if (!IsDgs)
            {
                if (mcd != null && !mcd.IsSmallJob())
                {
                    SetCursor(busy);
                }
            }
        }

        public void SetTrackerRedraw(bool required)
        {
            // A redraw request is ignored while a pan is in progress. Clearing the flag is always
            // applied.
            if (required)
            {
                if (!this.DcmMng.PanMng.PanningNowInProgress())
                {
                    this.ViewRefreshRequired = required;
                }
            }
            else
            {
                this.ViewRefreshRequired = required;
            }
        }

        public bool SetStateOfControls()
        {
            // Returns false when the control is closing, when the tools-not-available check
            // reports true, or when another caller holds the set-state lock.
            if (closingNow || SetStateOfControls(SetState.ToolsNotAvailable))
            {
                return false;
            }

            if (AppManager.IsSetStateLocked())
            {
                return false;
            }
            // The lock is released on both return paths below, so a rebuild that returns true
            // early leaves the later stages for a later call.
            AppManager.LockSetState(true);

            if (SetStateOfControls(SetState.RebuildLayersOrBitmaps))
            {
                AppManager.LockSetState(false);
                return true;
            }

            // Delayed commands and refresh run before the printer test. The lock is released
            // before the start message is shown.
            SetStateOfControls(SetState.PostDelayedCommandsAndRefresh);
            SetStateOfControls(SetState.PrinterTest);
            AppManager.LockSetState(false);
            this.App.ShowStartMessage();
            return true;
        }
        #endregion
    }
}
