using System;
using System.Collections;
using System.Collections.Generic;
using CommonSettings.Annotation;
using DrawTools.App;
using File_MCD;

namespace DrawTools
{
    /// <summary>
    /// AnnotationManager - Manager class to handle all the annotations for the drawing area.
    /// 
    /// Interfaces with other library classes such as Settings (to initialize and manage the settings),
    /// and AnnotationsList.
    /// </summary>
    public class AnnotationManager : IDisposable
    {
        /// <summary>
        /// Owns no layers or drawing state of its own; every layer, selection and text change goes
        /// through LayerMng and dac, so both must outlive this manager.
        /// </summary>
        private LayerManager LayerMng;
        private DrawAreaControl dac;
        private CommonSettings.CurrentSettings PgmSet;

        private CommonSettings.Annotation.AnnotationData annoData;

        private AnnotationTool annotateVertexTool;

        private Entity modifyStringEntity;
        private Entity modifyEntity;

        /// <summary>
        /// True only after LoadAnnotationFile succeeded. While false, every annotate path returns
        /// early and nothing is changed in the drawing.
        /// </summary>
        private bool annoDataLoaded;

        private String annoFilename = "";
        private double jobScale;
        /// <summary>
        /// Keyed by point number with a dummy value, so each point appears at most once.
        /// UpdateAnnotation refills it from the list manager on every call.
        /// </summary>
        private SortedList PointsUpdated = new SortedList();

        private bool DGSToolInsertMode;
        private bool IsDGS;

        public AnnotationManager(DrawAreaControl dacin)
        {
            dac = dacin;
            LayerMng = dac.LayerMng;
            PgmSet = dac.GetApp().PgmSet;

            this.jobScale = dac.GetFixedTextScale();

            this.annoFilename = dac.GetMCFileName(File_MCD.MC_Constants.FileNameAnnotate);
        }

        /// <summary>
        /// This constructor takes the layer manager and scale from the caller instead of from dac,
        /// and is the only one that sets DGSToolInsertMode.
        /// </summary>
        public AnnotationManager(DrawAreaControl dacin, LayerManager LayerMngIn, bool ToolInsert, double scale)
        {
            this.dac = dacin;
            this.LayerMng = LayerMngIn;
            this.PgmSet = dac.GetApp().PgmSet;

            this.jobScale = scale;

            this.DGSToolInsertMode = ToolInsert;
            this.annoFilename = dac.GetMCFileName(File_MCD.MC_Constants.FileNameAnnotate);
        }

        public void Dispose()
        {
            Clear();
        }

        public void Clear()
        {
            ClearAnnoData();

            if (PointsUpdated != null)
                PointsUpdated.Clear();
        }

        public void ClearAnnoData()
        {
            annoDataLoaded = false;
            annoData = null;
        }

        public void LoadAnnoData()
        {
            LoadAnnoData("", false, false);
        }
        /// <summary>
        /// The file is read only on the first call; later calls just pass the new command and
        /// reverse flags to the loaded data. If the load fails, the next call tries again with a
        /// fresh AnnotationData.
        /// </summary>
        public void LoadAnnoData(string MngFunc, bool revBrg, bool revSide)
        {
            if (!annoDataLoaded)
            {
                // IsDGS is read here, so SetEntities must run before the first load for the DGS
                // setting to be used. Once the data has loaded, a later change to IsDGS has no
                // effect until ClearAnnoData is called.
                annoData = new AnnotationData(revBrg, revSide, dac.DcmMng.GetScaledPixels(96), IsDGS, MngFunc);
                annoDataLoaded = annoData.LoadAnnotationFile(annoFilename);
            }
            else
            {
                if (annoData != null)
                    annoData.SetCurrentCommandAndSides(revBrg, revSide);
            }
        }

        /// <summary>
        /// Count of Annotations.
        /// 
        /// If this is a ModifyString or ModifyPoint, the count is 1,
        /// otherwise it is the current selection count.
        /// </summary>
        public int Count
        {
            get
            {
                // A modify string or modify point has no selection behind it, so the count is
                // forced to 1 and callers still proceed.
                if ((modifyStringEntity != null || modifyEntity != null))
                    return 1;					// fake 1 selection because we don't have a string layer or surface point indicated
                return LayerMng.SelectionCountStatic;
            }
        }

        #region "Annotate Methods"

        /// <summary>
        /// Finish annotating: release the vertex annotation tool and, for DGS,
        /// unselect everything.
        /// </summary>
        public void Finish(bool dgs)
        {
            annotateVertexTool = null;

            if (dgs)
                LayerMng.UnSelectAll();
        }

        /// <summary>
        /// Set the Annotation data entities for modify point and modify string
        /// </summary>
        /// <param name="modifyStringEntityIn"></param>
        /// <param name="modifyEntityIn"></param>

        public void SetEntities(Entity modifyStringEntityIn, Entity modifyEntityIn, bool dgs)
        {
            this.modifyStringEntity = modifyStringEntityIn;
            this.modifyEntity = modifyEntityIn;
            IsDGS = dgs;

            // DGS annotates the whole drawing, so everything is selected here. Finish(true) undoes
            // this selection.
            if (dgs)
                LayerMng.SelectAll();
        }
        /// <summary>
        /// Annotate the Entities in the drawing with selection marks indicating the  dimension data
        /// </summary>
        /// <param name="NewInternalLayer"></param>
        public bool AnnotateStringLayer(Layer NewInternalLayer)
        {
            LoadAnnoData();
            if (!annoDataLoaded)
                return false;

            AnnotationTool t = new AnnotationTool(dac, LayerMng, annoData, PgmSet.GetPlotSettings);
            t.SetScaleAndRotationAnnotate(jobScale, DGSToolInsertMode, 0.0);
            t.LoadStartPositions(false);			// no unit change, and not from xml file
            try
            {
                PointRangeManager annoPr = new PointRangeManager(NewInternalLayer, dac, false);
                // Old linked labels for these pairs are deleted before new ones are created, so
                // running this again does not stack duplicate labels.
                LayerMng.DeleteLinkedTextEntities(annoPr.GetAnnotationPairs());
                DrawPath L = new DrawPath("ANNOTABLE", "Table");
                t.StartStringTable(L);
                t.CreateAnnotations(annoPr);

                // A table is built only when there were point pairs and the tool added at least
                // one entry to the table path.
                if (annoPr.Count > 0 && L.Count > 0)
                    CreateAnnotationTable(L);
            }
            catch (Exception ex)
            {
                ProgramException.UnhandledException(ex, true);
                return false;
            }
            return true;
        }



        /// <summary>
        /// Update the annotations of the selected line entities according to the given command.
        /// </summary>
        /// <param name="Ex"></param>
        /// <returns></returns>
        public int UpdateAnnotation(String Ex)
        {
            int result = 0;
            AnnotationListManager annoListMgr;
            AnnotationListManager prevAnnoListMgr;
            LineSegment theLine;
            ArrayList annotateEntities = null;

            // One list is gathered from all unique line entities and used by every command. The
            // points it touched are copied into PointsUpdated before the switch.
            annoListMgr = new AnnotationListManager(Ex, false, true);

            annotateEntities = LayerMng.GetAllUniqueLineEntities(false);
            result = LayerMng.LoadAnnotationLists(annoListMgr, null, false, annotateEntities);
            ClearPointsUpdated();
            annoListMgr.CopyPointsUpdated(PointsUpdated);

            switch (Ex)
            {
                case "Draw.Annotate.DGS":
                case "Draw.Annotate.DGS.Lathe.Symbol":
                case "10.Change.Annotate.Create":
                    // first delete then create
                    SetEntityAnnotation("Delete", annoListMgr);
                    SetEntityAnnotation("Create", annoListMgr);
                    // redo the vertex annotations connected to the annotation
                    // we need to get the previous entries (including the vertex annotations).  Then we reload
                    // the original annoListMgr class with the vertex annotations so that we can add the
                    // Previous point annotation from the new positions of the data.
                    if (Ex != "Draw.Annotate.DGS.Lathe.Symbol" && dac.GetApp().IsDGSMeltaDexOnly)
                    {
                        prevAnnoListMgr = new AnnotationListManager(Ex, true, false);
                        if (Ex == "Draw.Annotate.DGS")      // don't load the centerline which is the startPoint layer
                        {
                            // The centerline is the start point layer, so it is skipped. Otherwise
                            // it would be picked up as a previous segment for every line.
                            Layer lay = LayerMng.GetLayerByName(MC_Constants.DGS_LAYER_CENTERLINE);
                            if (lay != null)
                                prevAnnoListMgr.AddLayersToSkip(new long[] { lay.ID });
                        }
                        // Each pass removes theLine from annoListMgr, so the list shrinks by one
                        // per pass and the loop ends when it is empty.
                        while (annoListMgr.Length > 0)
                        {
                            annoListMgr.AddPreviousItem();
                            theLine = annoListMgr.GetPreviousItem();
                            LayerMng.LoadAnnotationLists(prevAnnoListMgr, theLine, true, annotateEntities);
                            // The length is checked again because AddPreviousItem may have changed
                            // the list. Vertex labels are made only when both lists still hold
                            // items.
                            if (annoListMgr.Length > 0 && prevAnnoListMgr.Length > 0)
                            {
                                if (Ex != "Draw.Annotate.DGS")
                                    prevAnnoListMgr.SortItems();   // first sort the entries by distance - cost is low because there are so few
                                foreach (LineSegment item in prevAnnoListMgr.GetItems())
                                {
                                    annoListMgr.AddPreviousLineSegment(item);
                                    // A vertex label is made per neighbouring segment, then the
                                    // previous item is moved down so the next segment pairs with
                                    // the right one.
                                    SetEntityAnnotation("Vertex", annoListMgr);
                                    annoListMgr.MovePreviousItemDown();
                                }
                            }
                            if (Ex != "Draw.Annotate.DGS")
                                prevAnnoListMgr.Clear();
                            annoListMgr.ClearPreviousItemsList();
                            annoListMgr.RemoveSingleItem(theLine);
                        }
                    }
                    break;
                case "20.Change.Annotate.Update":
                    dac.UpdateRelatedEntities(PointsUpdated, true);
                    break;
                case "30.Change.Annotate.Delete":
                    SetEntityAnnotation("Delete", annoListMgr);
                    // Delete reports 0 whatever count LoadAnnotationLists returned.
                    result = 0;
                    break;
                case "40.Change.Annotate.Reverse.Bearing":
                case "42.Change.Annotate.Reverse.Sides":
                case "44.Change.Annotate.Reverse.Both":
                    bool revBrg = false;
                    bool revSide = false;
                    // Reverse.Both sets both flags. Each other command sets just one.
                    if (Ex == "40.Change.Annotate.Reverse.Bearing" || Ex == "44.Change.Annotate.Reverse.Both")
                        revBrg = true;
                    if (Ex == "42.Change.Annotate.Reverse.Sides" || Ex == "44.Change.Annotate.Reverse.Both")
                        revSide = true;
                    List<LineSegment> processed = dac.UpdateRelatedEntities(PointsUpdated, true, revBrg, revSide, PgmSet.TextScaleUp);
                    // remove the ones we already updated
                    annoListMgr.RemoveItems(processed);
                    if (annoListMgr.Length > 0)
                    {
                        SetEntityAnnotation("Delete", annoListMgr);
                        // Only this path passes the reverse flags on. All other create calls go
                        // through the overload that sets both flags to false.
                        SetEntityAnnotation("Create", annoListMgr, revBrg, revSide);
                    }
                    break;
                case "50.Change.Annotate.Unlink":
                    SetEntityAnnotation("Unlink", annoListMgr);
                    break;
                case "55.Change.Annotate.Renumber":
                    // all we really do is update the Point Labels.
                    dac.SetPostBackData(new string[] { Ex });
                    dac.UpdateRelatedEntities(PointsUpdated);
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Called from UpdateAnnotation to run the actual commands to either Delete, Create, 
        /// Unlink annotation layers.
        /// </summary>
        /// <param name="func"></param>
        /// <param name="annoListMgr"></param>
        internal void SetEntityAnnotation(string func, AnnotationListManager annoListMgr)
        {
            SetEntityAnnotation(func, annoListMgr, false, false);
        }
        protected virtual void SetEntityAnnotation(string func, AnnotationListManager annoListMgr, bool revB, bool revS)
        {
            AnnotationTool annotate;

            // The list manager's function is passed on each time, so loaded data takes the current
            // command and sides even when it is reused.
            LoadAnnoData(annoListMgr.Function, revB, revS);

            if (!annoDataLoaded)
                return;
            switch (func)
            {
                case "Vertex":
                    // The vertex tool is created once and reused across every Vertex call in one
                    // update. Finish releases it. Scale and start positions are reset on each
                    // call.
                    if (annotateVertexTool == null)
                        annotateVertexTool = new AnnotationTool(dac, LayerMng, annoData, PgmSet.GetPlotSettings);
                    annotateVertexTool.SetScaleAndRotationAnnotate(jobScale, DGSToolInsertMode, 0.0);
                    annotateVertexTool.LoadStartPositions(false);		// no unit change, and not from xml file
                    try
                    {
                        annotateVertexTool.CreateAnnotations(annoListMgr.GetPreviousItems(), "Vertex");
                    }
                    catch (Exception ex)
                    {
                        ProgramException.UnhandledException(ex, true);
                    }
                    break;
                case "Create":
                    annotate = new AnnotationTool(dac, LayerMng, annoData, PgmSet.GetPlotSettings);
                    annotate.SetScaleAndRotationAnnotate(jobScale, DGSToolInsertMode, 0.0);
                    annotate.LoadStartPositions(false);		// no unit change, and not from xml file
                    try
                    {
                        DrawPath L = new DrawPath("ANNOTABLE", "Table");
                        annotate.StartStringTable(L);
                        annotate.CreateAnnotations(annoListMgr.GetItems(), "Create");
                        if (L.Count > 0)
                            CreateAnnotationTable(L);
                    }
                    catch (Exception ex)
                    {
                        ProgramException.UnhandledException(ex, true);
                    }
                    break;
                case "Update":
                    break;
                case "Delete":
                    // In DGS meltadex mode all annotation layers are cleared first. Deleted
                    // entities are removed only when at least one layer was cleared.
                    if (dac.GetApp().IsDGSMeltaDexOnly)
                    {
                        if (LayerMng.ClearAllAnnotationLayers() > 0)
                            dac.RemoveDeletedEntities(true);
                    }
                    LayerMng.DeleteLinkedTextEntities(annoListMgr.GetPairs());
                    break;
                case "Unlink":
                    LayerMng.UnlinkTextEntities(annoListMgr.GetPairs());
                    break;
            }
        }

        /// <summary>
        /// Create the Annotation Table for the Annotations created.
        /// </summary>
        /// <param name="pathData"></param>
        public void CreateAnnotationTable(DrawPath pathData)
        {
            Double dVol = 0.0;
            Double dArea = 0.0;
            Boolean DontUpdateSomeFields = false;

            // A new polyline layer is made on every call. Calling this twice for one path gives
            // two tables.
            Layer lay = LayerMng.TheLayers.CreateNewLayerTypePolyline(pathData.LayerName);
            String str = LayerMng.CreateNewString(dac, lay, pathData, DontUpdateSomeFields, ref dVol, ref dArea);
            lay.SetAttributes(
                pathData.StringName,
                pathData.StringType,
                pathData.LayerName,
                str);
            // The table's text goes onto the new layer as internal text, one item per entity
            // gathered in the path.
            foreach (Entity e in pathData.TextEntitiesList)
            {
                // Create the Internal Text Entity
                lay.CreateInternalText(e);
            }
        }

        public void ClearPointsUpdated()
        {
            PointsUpdated.Clear();
        }

        /// <summary>
        /// Returns false for a point already in the list, and the list is not changed in that case.
        /// </summary>
        public bool AddPointsUpdated(uint point)
        {
            if (!PointsUpdated.ContainsKey(point))
            {
                PointsUpdated.Add(point, true);
                return true;
            }
            else
                return false;
        }


        #endregion
    }
}
