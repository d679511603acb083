/*
 * Builds and removes text annotations on line strings, driven by command names. Annotation
 * settings are read from the annotation file into annoData and rebuilt only when they are not yet
 * loaded or the command name changes. AnnotationTool instances then create annotations, either for
 * a whole new layer (AnnotateStringLayer) or for lists gathered by AnnotationListManager
 * (UpdateAnnotation through SetEntityAnnotation). When a tool collects table rows into a DrawPath,
 * CreateAnnotationTable turns them into a new polyline layer with its texts. IsDGS, set by
 * SetEntities, only reaches annoData when the data is next rebuilt.
 */
#region using directives

using System;
using System.Collections;
using System.Collections.Generic;

using CommonSettings.Annotation;

#endregion

namespace DrawTools
{
    using File_MCD;

	[System.Runtime.InteropServices.ComVisible(false)]
	public class AnnotationManager : IDisposable
	{
		#region Variables

		/// <summary>
		/// Resolved once in either constructor from dac; every load reads this same path.
		/// </summary>
		private string annoFilename = "";
		/// <summary>
		/// Taken from dac in the first constructor, supplied by the caller in the second.
		/// </summary>
		private LayerManager LayerMng;
		private DrawAreaControl dac;
        private CommonSettings.CurrentSettings PgmSet;

        /// <summary>
        /// Non-null after any load attempt, even a failed one; annoDataLoaded says whether it can
        /// be used.
        /// </summary>
        private CommonSettings.Annotation.AnnotationData annoData = null;
		/// <summary>
		/// Cached between Vertex calls; set to null by Finish, by a data rebuild and by
		/// AnnotateStringLayer's load path when it rebuilds.
		/// </summary>
		private AnnotationTool annotateVertexTool = null;

		/// <summary>
		/// When either of these is set, Count reports 1 instead of the selection count.
		/// </summary>
		private Entity modifyStringEntity = null;
		private Entity modifyEntity = null;
        /// <summary>
        /// Used as a set of point numbers (uint key, value always true) that UpdateAnnotation
        /// refills and passes to related-entity updates.
        /// </summary>
        private SortedList PointsUpdated = new SortedList();

		/// <summary>
		/// True only when LoadAnnotationFile succeeded; while false, every annotation step returns
		/// early.
		/// </summary>
		private bool annoDataLoaded = false;
		/// <summary>
		/// Command name annoData was built for; a different name forces a rebuild.
		/// </summary>
		private string annoDataFunc = "";
        private double jobScale = 1.0;

		/// <summary>
		/// Only the second constructor sets this; otherwise it stays false for every tool this
		/// class creates.
		/// </summary>
		private bool DGSToolInsertMode = false;
		private bool IsDGS = false;

		#endregion Variables

		#region Constructor

		/// <summary>
		/// Layer manager and text scale both come from dac; insert mode stays false.
		/// </summary>
		public AnnotationManager( DrawAreaControl dacin )
		{
			dac = dacin;
			LayerMng = dac.LayerMng;
			PgmSet = dac.GetApp().PgmSet;

			jobScale = dac.GetFixedTextScale();
			annoFilename = dac.GetMCFileName(File_MCD.MC_Constants.FileNameAnnotate);
		}

		/// <summary>
		/// Caller supplies the layer manager, insert mode and scale instead of reading them from
		/// dac.
		/// </summary>
		public AnnotationManager( DrawAreaControl dacin, LayerManager LayerMngIn, bool ToolInsert, double scale )
		{
			dac = dacin;
			LayerMng = LayerMngIn;
			PgmSet = dac.GetApp().PgmSet;
			
			jobScale = scale;
			DGSToolInsertMode = ToolInsert;

			annoFilename = dac.GetMCFileName(File_MCD.MC_Constants.FileNameAnnotate);
		}

        #endregion Constructor

        #region Destructor

        /// <summary>
        /// Only drops cached annotation data and the point set; dac and LayerMng are left as they
        /// are.
        /// </summary>
        public void Dispose()
        {
            Clear();
        }

        #endregion Destructor

        #region Clear

        public void Clear()
        {
            ClearAnnoData();
            if (PointsUpdated != null)
                PointsUpdated.Clear();
        }

        /// <summary>
        /// Setting the flag false makes the next LoadAnnoData re-read the annotation file, whatever
        /// the command name.
        /// </summary>
        public void ClearAnnoData()
        {
            annoDataLoaded = false;
            annoData = null;
        }

        #endregion Clear

        #region Load

        /// <summary>
        /// Loads with an empty command name and no reversal, so a later call with a real command
        /// name rebuilds the data.
        /// </summary>
        public void LoadAnnoData()
        {
            LoadAnnoData("", false, false);
        }

        public void LoadAnnoData( string MngFunc, bool revBrg, bool revSide )
        {
            // The file is read once per load cycle, and again when the command name changes. Other
            // later calls only reset the reversal flags on the existing data, so a changed annotation
            // file is not seen until ClearAnnoData runs or the command changes.
            if (!annoDataLoaded || annoDataFunc != MngFunc)
            {
                annotateVertexTool = null;
                // Reversal flags, a scaled pixel value from the document manager, IsDGS and the
                // command name are fixed into the data here; later calls only change the flags.
                annoData = new CommonSettings.Annotation.AnnotationData(revBrg, revSide, dac.DcmMng.GetScaledPixels(96), IsDGS, MngFunc);
                annoDataFunc = MngFunc;
                // A failed load leaves the flag false, so the next call tries the file again.
                annoDataLoaded = annoData.LoadAnnotationFile(annoFilename);
            }
            else
            {
                if (annoData != null)
                    annoData.SetCurrentCommandAndSides(revBrg, revSide);
            }
        }

        #endregion Load

        #region Count

        /// <summary>
        /// Number of targets for the current operation: one explicit entity or string, else the
        /// current selection size.
        /// </summary>
        public int Count
        {
            get
            {
                if (modifyStringEntity != null || modifyEntity != null)
                    return 1;
                else
                    return LayerMng.SelectionCountStatic;
            }
        }

        #endregion Count

        #region Set and Finsh

        /// <summary>
        /// Clearing the cached tool makes the next Vertex annotation build a fresh one; with dgs
        /// the selection made by SetEntities is undone.
        /// </summary>
        public void Finish( bool dgs )
        {
            annotateVertexTool = null;
            if (dgs)
                LayerMng.UnSelectAll();
        }

        /// <summary>
        /// With dgs every entity is selected, so Count then returns the full selection unless an
        /// entity is passed in.
        /// </summary>
        public void SetEntities( Entity modifyStringEntityIn, Entity modifyEntityIn, bool dgs )
        {
            modifyStringEntity = modifyStringEntityIn;
            modifyEntity = modifyEntityIn;
            
            IsDGS = dgs;
            if (dgs)
                LayerMng.SelectAll();
        }

        #endregion Set and Finsh

        #region Annotate System

        /// <summary> Create System Annotations for a New String
        /// </summary>
        /// <param name="NewInternalLayer"></param>
        /// <returns>boolean</returns>
        public bool AnnotateStringLayer( Layer NewInternalLayer )
        {
            DrawPath pathData;

            // Uses the empty command name, so data loaded for a specific command is rebuilt here.
            LoadAnnoData();

            if (!annoDataLoaded)
                return false;

            // A new tool for each call, separate from the cached vertex tool.
            AnnotationTool AnnotatesVertexToolSystem = new AnnotationTool(dac, LayerMng, annoData, PgmSet.GetPlotSettings, null);
            AnnotatesVertexToolSystem.SetScaleAndRotationAnnotate(jobScale, DGSToolInsertMode, 0);
            AnnotatesVertexToolSystem.LoadStartPositions(false);

            try
            {
                PointRangeManager PointRangeMngSystem = new PointRangeManager(NewInternalLayer, dac, false);
                // Existing linked texts for the layer's annotation pairs are removed first so
                // annotating the layer again does not duplicate them.
                LayerMng.DeleteLinkedTextEntities(PointRangeMngSystem.GetAnnotationPairs());
                pathData = new DrawPath("ANNOTABLE", "Table");
                AnnotatesVertexToolSystem.StartStringTable(pathData);
                AnnotatesVertexToolSystem.CreateAnnotations(PointRangeMngSystem);
                // A table layer is made only when the layer has points and the tool added rows to
                // pathData.
                if (PointRangeMngSystem.Count > 0 && pathData.Count > 0)
                    CreateAnnotationTable(pathData);
            }
            catch (Exception exc)
            {
                // Errors are reported and give false; otherwise the result is true even if nothing
                // was annotated.
                App.ProgramException.UnhandledException(exc, true);
                return false;
            }
            return true;
        }

        #endregion Annotate System

        #region Annotate API

        public int UpdateAnnotation( string Ex )
        {
            int Length = 0;
            AnnotationListManager AnnotatesListForMngAPI = new AnnotationListManager(Ex, false, true);
            ArrayList allLineEntities = LayerMng.GetAllUniqueLineEntities(false);

            // Length is the value from LoadAnnotationLists and is what the caller gets back,
            // except for Delete.
            Length = LayerMng.LoadAnnotationLists(AnnotatesListForMngAPI, null, false, allLineEntities);

            // The point set is rebuilt from this command's list, feeding the Renumber, Reverse and
            // Update branches.
            ClearPointsUpdated();
            AnnotatesListForMngAPI.CopyPointsUpdated(PointsUpdated);

            // Unknown command names change nothing and still return Length.
            switch (Ex)
            {
                case "Draw.Annotate.DGS":
                case "Draw.Annotate.DGS.Lathe.Symbol":
                case "10.Change.Annotate.Create":
                    // Deleting before creating replaces the existing annotations instead of
                    // stacking new ones on them.
                    SetEntityAnnotation("Delete", AnnotatesListForMngAPI);
                    SetEntityAnnotation("Create", AnnotatesListForMngAPI);
                    // The lathe pass runs only when the app reports IsDGSMeltaDexOnly and the
                    // command is not the lathe symbol command.
                    if (Ex != "Draw.Annotate.DGS.Lathe.Symbol" && dac.GetApp().IsDGSMeltaDexOnly)
                    {
                        AnnotationListManager AnnotatesForLathe = new AnnotationListManager(Ex, true, false);

                        if (Ex == "Draw.Annotate.DGS")
                        {
                            // For the plain DGS command the centerline layer is left out of the
                            // lathe search, if that layer exists.
                            Layer layerToSkip = LayerMng.GetLayerByName(MC_Constants.DGS_LAYER_CENTERLINE);
                            if (layerToSkip != null)
                            {
                                AnnotatesForLathe.AddLayersToSkip(new long[] { layerToSkip.ID });
                            }
                        }
                        LineSegment PrevLS;

                        // Each pass takes one previous item, annotates the lathe segments found
                        // for it, then removes it with RemoveSingleItem, which is how the loop
                        // moves toward an empty list.
                        while (AnnotatesListForMngAPI.Length > 0)
                        {
                            AnnotatesListForMngAPI.AddPreviousItem();
                            PrevLS = AnnotatesListForMngAPI.GetPreviousItem();

                            LayerMng.LoadAnnotationLists(AnnotatesForLathe, PrevLS, true, allLineEntities);
                            if (AnnotatesListForMngAPI.Length > 0 && AnnotatesForLathe.Length > 0)
                            {
                                if (Ex != "Draw.Annotate.DGS")
                                    AnnotatesForLathe.SortItems();      // not needed for DGS

                                foreach (LineSegment Bench in AnnotatesForLathe.GetItems())
                                {
                                    // Each segment is set as the previous line segment and
                                    // annotated as Vertex with the cached tool, then
                                    // MovePreviousItemDown runs before the next segment.
                                    AnnotatesListForMngAPI.AddPreviousLineSegment(Bench);
                                    SetEntityAnnotation("Vertex", AnnotatesListForMngAPI);
                                    AnnotatesListForMngAPI.MovePreviousItemDown();
                                }
                            }

                            // For DGS the lathe list is kept across passes, so segments loaded
                            // earlier stay in it; other commands start each pass with it empty.
                            if (Ex != "Draw.Annotate.DGS")  
                                AnnotatesForLathe.Clear();

                            AnnotatesListForMngAPI.ClearPreviousItemsList();
                            AnnotatesListForMngAPI.RemoveSingleItem(PrevLS);
                        }  
                    }
                    break;
                case "30.Change.Annotate.Delete":
                    SetEntityAnnotation("Delete", AnnotatesListForMngAPI);
                    // Delete always returns 0, whatever was loaded.
                    Length = 0;
                    break;
                case "50.Change.Annotate.Unlink":
                    SetEntityAnnotation("Unlink", AnnotatesListForMngAPI);
                    break;
                case "55.Change.Annotate.Renumber":
                    // Renumbering posts the command name back and refreshes related entities; no
                    // annotations are deleted or created here.
                    dac.SetPostBackData(new string[] { Ex });
                    dac.UpdateRelatedEntities(PointsUpdated);
                    break;

                case "40.Change.Annotate.Reverse.Bearing":
                case "42.Change.Annotate.Reverse.Sides":
                case "44.Change.Annotate.Reverse.Both":

                    bool revBalloon = false;
                    bool revSides = false;

                    // Example: Reverse.Both sets both flags, Reverse.Bearing only revBalloon,
                    // Reverse.Sides only revSides.
                    if (Ex == "40.Change.Annotate.Reverse.Bearing" || Ex == "44.Change.Annotate.Reverse.Both")
                        revBalloon = true;
                    if (Ex == "42.Change.Annotate.Reverse.Sides" || Ex == "44.Change.Annotate.Reverse.Both")
                        revSides = true;

                    List<LineSegment> futureLineSegments = dac.UpdateRelatedEntities(PointsUpdated, true, revBalloon, revSides, PgmSet.TextScaleUp);

                    // Segments returned by the related-entity update are dropped from the list, so
                    // only the remaining ones are deleted and recreated with the reversal flags.
                    AnnotatesListForMngAPI.RemoveItems(futureLineSegments);
                    if (AnnotatesListForMngAPI.Length > 0)
                    {
                        SetEntityAnnotation("Delete", AnnotatesListForMngAPI);
                        SetEntityAnnotation("Create", AnnotatesListForMngAPI, revBalloon, revSides);
                    }
                    break;
                case "20.Change.Annotate.Update":
                    dac.UpdateRelatedEntities(PointsUpdated, true);
                    break;
                default:
                    break;
            }

            return Length;
        }

        internal void SetEntityAnnotation( string func, AnnotationListManager annoListMgr )
        {
            SetEntityAnnotation(func, annoListMgr, false, false);
        }

        /// <summary>
        /// Loads data for the list's command name with the given flags; if loading fails the call
        /// does nothing.
        /// </summary>
        protected virtual void SetEntityAnnotation( string func, AnnotationListManager annoListMgr, bool revB, bool revS )
        {
            LoadAnnoData(annoListMgr.Function, revB, revS);
            if (!annoDataLoaded)
                return;

            switch (func)
            {
                case "Vertex":
                    // The vertex tool is kept between calls so the lathe loop can reuse it. It is
                    // reset by Finish and when the data is rebuilt.
                    if (annotateVertexTool == null)
                        annotateVertexTool = new AnnotationTool(dac, LayerMng, annoData, PgmSet.GetPlotSettings, null);
                    annotateVertexTool.SetScaleAndRotationAnnotate(jobScale, DGSToolInsertMode, 0);
                    annotateVertexTool.LoadStartPositions(false);

                    try
                    {
                        // Vertex works on the list's previous items, while Create below works on
                        // its main items.
                        annotateVertexTool.CreateAnnotations(annoListMgr.GetPreviousItems(), "Vertex");
                    }
                    catch (Exception exc)
                    {
                        // The error is reported and not rethrown, so the lathe loop in
                        // UpdateAnnotation carries on with the next segment.
                        App.ProgramException.UnhandledException(exc, true);
                    }
                    break;
                case "Create":
                    AnnotationTool AnnotatesTool = new AnnotationTool(dac, LayerMng, annoData, PgmSet.GetPlotSettings, null);
                    AnnotatesTool.SetScaleAndRotationAnnotate(jobScale, DGSToolInsertMode, 0);
                    AnnotatesTool.LoadStartPositions(false);

                    try
                    {
                        DrawPath pathData = new DrawPath("ANNOTABLE", "Table");
                        AnnotatesTool.StartStringTable(pathData);
                        AnnotatesTool.CreateAnnotations(annoListMgr.GetItems(), "Create");
                        if (pathData.Count > 0)
                            CreateAnnotationTable(pathData);
                    }
                    catch (Exception exc)
                    {
                        App.ProgramException.UnhandledException(exc, true);
                    }
                    break;
                // Update is accepted but does nothing.
                case "Update":
                    break;
                case "Delete":
                    // Under IsDGSMeltaDexOnly all annotation layers are cleared first, and deleted
                    // entities are removed only when that cleared at least one.
                    if (dac.GetApp().IsDGSMeltaDexOnly)
                    {
                        if (LayerMng.ClearAllAnnotationLayers() > 0)
                            dac.RemoveDeletedEntities(true);
                    }
                    LayerMng.DeleteLinkedTextEntities(annoListMgr.GetPairs());
                    break;
                case "Unlink":
                    // Unlink keeps the texts but breaks their link to the list's pairs.
                    LayerMng.UnlinkTextEntities(annoListMgr.GetPairs());
                    break;
            }
        }

        /// <summary>
        /// Makes a polyline layer named from pathData, builds its string from the path, then adds
        /// every collected text entity to that layer.
        /// </summary>
        public void CreateAnnotationTable( DrawPath pathData )
        {
            double lengthPixels = 0.0;
            double annoSpace = 0.0;
            bool undo = false;

            Layer NewTableLayer = LayerMng.TheLayers.CreateNewLayerTypePolyline(pathData.LayerName);
            string NewString = LayerMng.CreateNewString(dac, NewTableLayer, pathData, undo, ref lengthPixels, ref annoSpace);
            NewTableLayer.SetAttributes(pathData.StringName, pathData.StringType, pathData.LayerName, NewString);
            foreach (Entity entity in pathData.TextEntitiesList)
            {
                NewTableLayer.CreateInternalText(entity);
            }
        }

        #region Points

        public void ClearPointsUpdated()
        {
            PointsUpdated.Clear();
        }

        /// <summary>
        /// Returns true only for a new point; adding 5 twice gives true, then false, and leaves one
        /// entry.
        /// </summary>
        public bool AddPointsUpdated( uint point )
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

        #endregion Annotate API

    }
}
