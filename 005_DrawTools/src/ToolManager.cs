/*
 * Keeps one application's drawing tools in three structures. ToolsStd is a table of standard tools
 * indexed by tool type and built lazily on first request. ToolsEx holds extra tools stacked above
 * them. A history stack of tool types decides which tool becomes active after a cancel. ActiveTool
 * resolves to an extra tool when ToolsEx yields one, else to the standard tool for ActiveToolType.
 * StartAllTools is the only place here that creates the Pointer, NoTool and FileOperations tools,
 * which lookups fall back on. Starting a standard tool pushes its type onto the history,
 * ToolCancel pops it and restarts the tool now on top, and FocusStaticTool reorders the history
 * when an open tool is brought forward.
 */
using System;
using System.Collections;
using Base;
using DrawTools.App;
using CommonSettings;
using System.Collections.Concurrent;
using System.Threading;

namespace DrawTools
{
	public class ToolManager : IDisposable
    {
		/// <summary>
		/// Guards Dispose so that Close runs only once.
		/// </summary>
		private bool disposed;
		private AppManager App;
		private CurrentSettings pgmset;                     // global settings
		private ToolModalManager ToolModalMng;				// Modal Management
		public SelectedToolManager SelectMng;				// Selected Tool Management
		/// <summary>
		/// Keyed by the integer value of DrawToolType. LoadStandardTools creates every key with a
		/// null value, and a slot is filled only when its tool is built, so every loop here skips
		/// nulls.
		/// </summary>
		public ToolConcurrentDictionary ToolsStd;           // All tools in the ToolManager   
		/// <summary>
		/// Used like a stack by ToolCancel, which removes the entry at Count - 1 and then activates
		/// the type of LastTool.
		/// </summary>
		private ToolConcurrentBag ToolsEx;                  // ToolsEx is only for tools that are added to a Tool event.
        /// <summary>
        /// History of DrawToolType values with the current tool on top.
        /// ToolsFindActiveAndRemoveTool and ToolGoForwardActiveOnTop drop duplicates of the type
        /// they move, so that type ends up there only once.
        /// </summary>
        private Stack LastActiveTools;						// Stack
        /// <summary>
        /// Picks the standard tool that ActiveTool returns when ToolsEx yields no tool.
        /// </summary>
        public DrawToolType ActiveToolType;                 // The current active tool.
		/// <summary>
		/// Queued by callers and posted once at the end of the core ToolCancel, which then resets
		/// it to NoTool.
		/// </summary>
		public DrawToolType NextActiveToolType;              // The next active tool.
        /// <summary>
        /// StartAllTools, FocusStaticTool and ToolGoBack set it equal to ActiveToolType. ToolCancel
        /// copies it back when the last extra tool is gone.
        /// </summary>
        private DrawToolType LastActiveToolType;
        /// <summary>
        /// Set only while the core ToolCancel runs; while it is true, FocusStaticTool returns false
        /// at once.
        /// </summary>
        public bool ToolInternal;                           // To avoid recursive repeated calls befor the tool finishes.
        /// <summary>
        /// Set by GetStandardTool when it has to hand back the Pointer instead of the requested
        /// tool; cleared by ToolResetAll.
        /// </summary>
        public bool RefreshNow;
        /// <summary>
        /// False while StartAllTools replaces the base tools, true once they exist.
        /// </summary>
        public bool Started;								// Started All Tools
		/// <summary>
		/// Build guard for GetStandardTool: 0 when free, 1 while a tool is being built. It changes
		/// only through Interlocked.Exchange.
		/// </summary>
		private int haltCounter = 0;
		#region Properties
		/// <summary>
		/// Each read goes through GetActive, which may build a standard tool on first use, so this
		/// is more than a field read.
		/// </summary>
		public Tool ActiveTool
        {
            get
            {
                return this.GetActive(false);
            }
        }
        /// <summary>
        /// Counts entries in the tool history, not tools held.
        /// </summary>
        public int Count
        {
            get { return this.LastActiveTools.Count; }
        }
        /// <summary>
        /// Compares the type of ActiveTool, which is an extra tool whenever ToolsEx yields one. So
        /// an extra tool of another type makes this false even while ActiveToolType is Pointer.
        /// </summary>
        public bool IsPointerActive
        {
            get { return this.ActiveTool.ToolType == (int)DrawToolType.Pointer; }
        }
        public bool IsZoomRectangleActive
        {
	        // True only while the zoom box tool is active and at least one extra tool is held.
	        get { return this.ActiveTool.ToolType == (int)DrawToolType.PointerZoomBox && this.ToolsEx.Count > 0; }
        }
        public bool IsMessagesActive
        {
	        get { return this.ActiveTool.ToolType == (int)DrawToolType.MessageWindow; }
        }
		#endregion
		#region Initialize
		/// <summary>
		/// The settings, managers and collections must exist before LoadStandardTools fills
		/// ToolsStd with empty slots. No tool object is built here, since StartAllTools does that;
		/// 48 is only the initial capacity of the history stack.
		/// </summary>
		public ToolManager(AppManager Appin)
        {
	        this.App = Appin;
	        this.LastActiveTools = new Stack(48);
	        this.NextActiveToolType = DrawToolType.NoTool;
	        this.pgmset = Appin.PgmSet;
	        this.ToolModalMng = new ToolModalManager(Appin);
            this.ToolsStd = new ToolConcurrentDictionary();
            this.ToolsEx = new ToolConcurrentBag();
	        this.SelectMng = new SelectedToolManager(Appin);
            LoadStandardTools();
        }
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Close runs only on the first call that passes disposing true. The disposed flag is then
		/// set, so later calls do nothing.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				if (disposing)
				{
					this.Close();
				}
			}
			this.disposed = true;
		}
		/*Methods for the ToolManager:-
        *1)LoadStandardTools() loads all the 61 standard tools into ToolsStd Concurrent dictionary.
        *  Tool Type Block connect Tools to methods through the ToolsStd Dictionary Methods. 
        *  The standard tools if not instantiated early are instantiated in GetStandardTool.
        */
        public void LoadStandardTools()
        {
            // Every key from 0 up to and including the Chamfer value gets a null entry, so a tool
            // type above Chamfer has no slot.
            const int toolMax = (int)DrawToolType.Chamfer + 1;
            for (int i = 0; i < toolMax; i++)
                this.ToolsStd.AddOrUpdate(i, null);
        }
		public void Close()
		{
            // Any exception is swallowed, so Close never throws. A failure in an early step skips
            // the steps after it.
            try
            {
                this.ToolModalMng.Dispose();
                this.SelectMng.Dispose();
                this.Clear();
            }
            catch { }
		}
        public void Clear()
		{
            this.Clear(false);
		}
		public void Clear(bool flag1)
		{
            if (this.ToolsStd != null)
            {
                this.ToolsStd.Clear(true);
            }
            if (this.ToolsEx != null)
            {
                this.ToolsEx.Clear();
            }
		}
		public void CloseSelectedTool(DrawAreaControl drawarea, string key)
		{
            this.CloseSelectedTool(drawarea, key, key);
		}
		/// <summary>
		/// The key is cleared from the selection in every case. The active tool is cancelled only
		/// when one of its menu names contains the key, so any other key leaves it running.
		/// </summary>
		public void CloseSelectedTool(DrawAreaControl drawarea, string key, string translatedName)
		{
            this.SelectMng.ClearSelectedToolKey(key);
			if (this.ActiveTool.GetMenuNamesContain(key))
			{
                this.ToolCancel(drawarea);
			}
		}
		/// <summary>
		/// Only tools already built receive the data. A slot that is still null is skipped, so a
		/// tool built later by GetStandardTool does not get the data from this call.
		/// </summary>
		public void AddExtraToStandardTools(string data)
		{
            foreach (Tool item in ToolsStd.Items)
			{
				if (item == null)
				{
					continue;
				}
				item.AppendExtra(data);
			}
		}
		/// <summary>
		/// Like AddExtraToStandardTools, this reaches only tools already built.
		/// </summary>
		public void RemoveExtraToStandardTools(string data)
		{
            foreach (Tool item in ToolsStd.Items)
			{
				if (item == null)
				{
					continue;
				}
				item.RemoveExtra(data);
			}
		}
		#endregion
        #region KeyTracking
		/// <summary>
		/// Selection state lives in SelectMng; this region only forwards calls to it.
		/// </summary>
		public void AddSelectedTool(long id, string toolKey)
		{
            this.SelectMng.AddSelectedTool(id, toolKey);
		}
		public bool IsKeySelected(string key)
		{
			return this.SelectMng.IsKeySelected(key);
		}
		public void ClearAllToolKeys()
		{
            this.SelectMng.ClearAllToolKeys();
		}
		public void ClearSelectedToolKey(ArrayList keys)
		{
            this.SelectMng.ClearSelectedToolKey(keys);
		}
		public void ClearSelectedToolKey(string key)
		{
            this.SelectMng.ClearSelectedToolKey(key, false);
		}
		public void ClearSelectedToolKey(string key, bool wildcard)
		{
            this.SelectMng.ClearSelectedToolKey(key, wildcard);
		}
		public void RemoveSelectedToolKey(string key)
		{
            this.SelectMng.RemoveSelectedToolKey(key);
		}
		public void RemoveSelectedToolKey(long id, string key)
		{
			this.SelectMng.RemoveSelectedToolKey(id, key);
		}
		#endregion
		#region IsToolActive
		/// <summary>
		/// Recognises a single menu key, mapped to the Line tool. Any other key returns false
		/// whatever tool is active.
		/// </summary>
		public bool IsToolActive(string menuKey)
		{
			bool result;
			if (menuKey == "Menu.500.402")
			{
				result = (this.ActiveToolType == DrawToolType.Line);
				return result;
			}
		    result = false;
			return result;
		}
		/// <summary>
		/// Compares ActiveToolType only, so an open extra tool does not count.
		/// </summary>
		public bool IsToolActive(int toolTypeKey)
		{
			return (int)this.ActiveToolType == toolTypeKey;
		}
		#endregion
        /// <summary>
        /// Add Tools that are added to the tool event.
        /// </summary>
		public void AddToolEx(Tool data)
		{
            this.ToolsEx.Add(data);
		}
		#region SetDrawAreaReference
		/// <summary>
		/// Unlike GetStandardTool this never builds a tool. An empty slot yields the Pointer slot,
		/// which stays null until StartAllTools has run.
		/// </summary>
		public Tool ToolGetTool(int toolid)
        {
            if (this.ToolsStd[toolid] != null)
            {
                return this.ToolsStd[toolid];
            }
            else
            {
                return this.ToolsStd[(int)DrawToolType.Pointer];
            }
        }
        /// <summary>
        /// Calls Initial with the app on every tool already built. Empty slots are skipped.
        /// </summary>
        public void SetApp(AppManager app)
        {
            if (this.ToolsStd != null)
            {
                foreach (Tool item in this.ToolsStd.Items)
                {
                    if (item != null)
                    {
                        item.Initial(app);
                    }
                }
            }
        }
        /// <summary>
        /// Same walk as SetApp, passing the draw area to Initial instead.
        /// </summary>
        public void SetDrawArea(DrawAreaControl dac)
        {
            if (this.ToolsStd != null)
            {
                foreach (Tool item in this.ToolsStd.Items)
                {
                    if (item != null)
                    {
                        item.Initial(dac);
                    }
                }
            }
        }
		#endregion
		#region Start Tools
		/// <summary>
		/// Started is false while the three base tools are replaced. These three are made only here
		/// because StartStandardTool has no case for them. SetApp then initialises them along with
		/// any other tool already in ToolsStd.
		/// </summary>
		public void StartAllTools(DrawToolType startHere, AppManager app)
        {
            this.Started = false;
            this.ToolsStd.Reset();
            this.LastActiveToolType = this.ActiveToolType = startHere;
            this.ToolsStd[(int)DrawToolType.Pointer] = new ToolPointer(app, "CommandPointer", (int)DrawToolType.Pointer);
            this.ToolsStd[(int)DrawToolType.NoTool] = new ToolFileOperations(app, "NoTool", (int)DrawToolType.NoTool);
            this.ToolsStd[(int)DrawToolType.FileOperations] = new ToolFileOperations(app);
            SetApp(app);
            this.Started = true;
        }
		/// <summary>
		/// Builds one standard tool into its slot. Several types share a class and differ only in
		/// the name and type passed in. For example, ToolPoint serves Point, QueryPoint and
		/// ChangeAttributes, and ToolTrimExtend serves the line and arc variants.
		/// </summary>
		private void StartStandardTool(DrawToolType type)
		{
            switch (type)
			{
                case DrawToolType.LayerEdit:
                    this.ToolsStd[(int)DrawToolType.LayerEdit] = new ToolFileOperations(this.App, "LayerEdit", (int)DrawToolType.LayerEdit);
					break;
                case DrawToolType.ViewSave:
                    this.ToolsStd[(int)DrawToolType.ViewSave] = new ToolFileOperations(this.App, "ViewSave", (int)DrawToolType.ViewSave);
					break;
                case DrawToolType.Point:
                    this.ToolsStd[(int)DrawToolType.Point] = new ToolPoint(this.App, "NewPoint", (int)DrawToolType.Point );
					break;
                case DrawToolType.BearingIntersect:
                    this.ToolsStd[(int)DrawToolType.BearingIntersect] = new ToolBearingIntersect(this.App, "BrgInt", (int)DrawToolType.BearingIntersect);
					break;
                case DrawToolType.AngleDistance:
                    this.ToolsStd[(int)DrawToolType.AngleDistance] = new ToolAngleDistance(this.App, "Angle", (int)DrawToolType.AngleDistance);
					break;
                case DrawToolType.Rectangle:
                    this.ToolsStd[(int)DrawToolType.Rectangle] = new ToolRectangle(this.App);
					break;
                case DrawToolType.Line:
                    this.ToolsStd[(int)DrawToolType.Line] = new ToolLine(this.App, "", (int)DrawToolType.Line);
					break;
                case DrawToolType.OffsetLine:
                    this.ToolsStd[(int)DrawToolType.OffsetLine] = new ToolOffsetLine(this.App, "Offset", (int)DrawToolType.OffsetLine);
					break;
                case DrawToolType.Traverse:
                    this.ToolsStd[(int)DrawToolType.Traverse] = new ToolTraverse(this.App, "Traverse", (int)DrawToolType.Traverse);
					break;
                case DrawToolType.HalfAngle:
                    this.ToolsStd[(int)DrawToolType.HalfAngle] = new ToolHalfAngle(this.App, "HalfAngle", (int)DrawToolType.HalfAngle);
					break;
                case DrawToolType.SegmentLine:
                    this.ToolsStd[(int)DrawToolType.SegmentLine] = new ToolSegmentLine(this.App, "Segment", (int)DrawToolType.SegmentLine);
					break;
                case DrawToolType.Arc2Point:
                    this.ToolsStd[(int)DrawToolType.Arc2Point] = new Tool2PointArc(this.App);
					break;
                case DrawToolType.Arc3Point:
                    this.ToolsStd[(int)DrawToolType.Arc3Point] = new Tool3PointArc(this.App);
					break;
                case DrawToolType.ArcCircle:
                    this.ToolsStd[(int)DrawToolType.ArcCircle] = new ToolArcCircle(this.App);
					break;
                case DrawToolType.SegmentArc:
                    this.ToolsStd[(int)DrawToolType.SegmentArc] = new ToolSegmentArc(this.App, "Segment", (int)DrawToolType.SegmentArc);
					break;
				case DrawToolType.ArcTangent:
                    this.ToolsStd[(int)DrawToolType.ArcTangent] = new ToolArcTangent(this.App, "ArcTangent", (int)DrawToolType.ArcTangent);
					break; 
				case DrawToolType.ArcTangentOneLine:
                    this.ToolsStd[(int)DrawToolType.ArcTangentOneLine] = new ToolArcTangentOneLine(this.App, "ArcTangentOneLine", (int)DrawToolType.ArcTangentOneLine);
					break;  
				case DrawToolType.ArcLineIntersection:
                    this.ToolsStd[(int)DrawToolType.ArcLineIntersection] = new ToolArcLineIntersection(this.App, "ArcLine", (int)DrawToolType.ArcLineIntersection);
					break;
				case DrawToolType.ArcArcIntersection:
                    this.ToolsStd[(int)DrawToolType.ArcArcIntersection] = new ToolArcArcIntersection(this.App, "ArcArc", (int)DrawToolType.ArcArcIntersection);
					break;
                case DrawToolType.Polygon:
                    this.ToolsStd[(int)DrawToolType.Polygon] = new ToolPolygon(this.App);
					break;
                case DrawToolType.Pencil:
                    this.ToolsStd[(int)DrawToolType.Pencil] = new ToolPencil(this.App);
					break;
                case DrawToolType.Text:
                    this.ToolsStd[(int)DrawToolType.Text] = new ToolText(this.App);
					break;
                case DrawToolType.Image:
                    this.ToolsStd[(int)DrawToolType.Image] = new ToolImage(this.App);
					break;
                case DrawToolType.PointerZoomScale:
                    this.ToolsStd[(int)DrawToolType.PointerZoomScale] = new ToolZoomScale(this.App, "CommandZoomScale", (int)DrawToolType.PointerZoomScale);
					break;
                case DrawToolType.QueryPoint:
                    this.ToolsStd[(int)DrawToolType.QueryPoint] = new ToolPoint(this.App, "Query", (int)DrawToolType.QueryPoint);
					break;
                case DrawToolType.QueryLine:
                    this.ToolsStd[(int)DrawToolType.QueryLine] = new ToolQueryLine(this.App, "Query", (int)DrawToolType.QueryLine);
					break;
                case DrawToolType.QueryOffset:
                    this.ToolsStd[(int)DrawToolType.QueryOffset] = new ToolQueryOffset(this.App);
					break;
                case DrawToolType.QueryArc:
                    this.ToolsStd[(int)DrawToolType.QueryArc] = new ToolQueryArc(this.App, "Query", (int)DrawToolType.QueryArc);
					break;
                case DrawToolType.QueryArcOffset:
                    this.ToolsStd[(int)DrawToolType.QueryArcOffset] = new ToolQueryArcOffset(this.App, "QueryArcOffset", (int)DrawToolType.QueryArcOffset);
					break;
                case DrawToolType.QueryArea:
                    this.ToolsStd[(int)DrawToolType.QueryArea] = new ToolQueryArea(this.App, "Query", (int)DrawToolType.QueryArea);
					break;
                case DrawToolType.ShiftEntity:
                    this.ToolsStd[(int)DrawToolType.ShiftEntity] = new ToolMove(this.App, "Shift", (int)DrawToolType.ShiftEntity);
					break;
                case DrawToolType.Localisation:
                    this.ToolsStd[(int)DrawToolType.Localisation] = new ToolLocalisation(this.App, "Localisation", (int)DrawToolType.Localisation);
					break;
                case DrawToolType.TransformEntity:
                    this.ToolsStd[(int)DrawToolType.TransformEntity] = new ToolTransformEntity(this.App, "Transform", (int)DrawToolType.TransformEntity);
					break;
                case DrawToolType.ScaleEntity:
                    this.ToolsStd[(int)DrawToolType.ScaleEntity] = new ToolScaleEntity(this.App, "Scale", (int)DrawToolType.ScaleEntity);
					break;
                case DrawToolType.DrawClose:
                    this.ToolsStd[(int)DrawToolType.DrawClose] = new ToolClose(this.App, "Draw.Close", (int)DrawToolType.DrawClose);
					break;
                case DrawToolType.BuildContours:
                    this.ToolsStd[(int)DrawToolType.BuildContours] = new ToolSurfaceCreate(this.App, "Build", (int)DrawToolType.BuildContours);
					break;
                case DrawToolType.PlotWindow:
                    this.ToolsStd[(int)DrawToolType.PlotWindow] = new ToolPlotWindow(this.App, "Plot", (int)DrawToolType.PlotWindow);
					break;
                case DrawToolType.MessageWindow:
                    this.ToolsStd[(int)DrawToolType.MessageWindow] = new ToolMessages(this.App, "MessageWindow", (int)DrawToolType.MessageWindow);
					break;
                case DrawToolType.EraseObject:
                    this.ToolsStd[(int)DrawToolType.EraseObject] = new ToolEraseObject(this.App, "Erase", (int)DrawToolType.EraseObject);
					break;
                case DrawToolType.ChangeLayer:
                    this.ToolsStd[(int)DrawToolType.ChangeLayer] = new ToolChangeLayer(this.App, "Change", (int)DrawToolType.ChangeLayer);
					break;
                case DrawToolType.ChangeAttributes:
                    this.ToolsStd[(int)DrawToolType.ChangeAttributes] = new ToolPoint(this.App, "Attributes", (int)DrawToolType.ChangeAttributes);
					break;
                case DrawToolType.Setout:
                    this.ToolsStd[(int)DrawToolType.Setout] = new ToolSetout(this.App);
					break;
                case DrawToolType.LoadSavedViews:
                    this.ToolsStd[(int)DrawToolType.LoadSavedViews] = new ToolLoadSavedViews(this.App, "SavedViews", (int)DrawToolType.LoadSavedViews);
					break;
                case DrawToolType.TrimExtendLine:
                    this.ToolsStd[(int)DrawToolType.TrimExtendLine] = new ToolTrimExtend(this.App, "Line", (int)DrawToolType.TrimExtendLine);
					break;
                case DrawToolType.TrimExtendArc:
                    this.ToolsStd[(int)DrawToolType.TrimExtendArc] = new ToolTrimExtend(this.App, "Arc", (int)DrawToolType.TrimExtendArc);
					break;
                case DrawToolType.PointSelection:
                    this.ToolsStd[(int)DrawToolType.PointSelection] = new ToolPointSelection(this.App, "PointSelection", (int)DrawToolType.PointSelection);
					break;
                case DrawToolType.String:
                    this.ToolsStd[(int)DrawToolType.String] = new ToolString(this.App, "String", (int)DrawToolType.String);
					break;
                case DrawToolType.ToolsDataRecorder:
                    this.ToolsStd[(int)DrawToolType.ToolsDataRecorder] = new ToolDataRecorder(this.App, "DataRecorder", (int)DrawToolType.ToolsDataRecorder);
					break;
                case DrawToolType.EraseTriangle:
                    this.ToolsStd[(int)DrawToolType.EraseTriangle] = new ToolEraseTriangle(this.App);
					break;
                case DrawToolType.OffsetPoint:
                    this.ToolsStd[(int)DrawToolType.OffsetPoint] = new ToolOffsetPoint(this.App, "Offset", (int)DrawToolType.OffsetPoint);
					break;
                case DrawToolType.OffsetPointBatch:
                    this.ToolsStd[(int)DrawToolType.OffsetPointBatch] = new ToolOffsetPointBatch(this.App, "Offset.Batch", (int)DrawToolType.OffsetPointBatch);
					break;
                case DrawToolType.OffsetParallelString:
                    this.ToolsStd[(int)DrawToolType.OffsetParallelString] = new ToolOffsetParallelString(this.App, "Offset", (int)DrawToolType.OffsetParallelString);
					break;
                case DrawToolType.RotateEntity:
                    this.ToolsStd[(int)DrawToolType.RotateEntity] = new ToolRotateEntity(this.App, "Rotate", (int)DrawToolType.RotateEntity);
					break;
                case DrawToolType.ExportLandXML:
                    this.ToolsStd[(int)DrawToolType.ExportLandXML] = new ToolExportLandXML(this.App, "", (int)DrawToolType.ExportLandXML);
					break;
                case DrawToolType.SectionTool:
                    this.ToolsStd[(int)DrawToolType.SectionTool] = new ToolTerrainSection(this.App, "", (int)DrawToolType.SectionTool);
					break;
                case DrawToolType.ExportCSV:
                    this.ToolsStd[(int)DrawToolType.ExportCSV] = new ToolExportCSV(this.App, "", (int)DrawToolType.ExportCSV);
					break;
                case DrawToolType.MirrorEntity:
                    this.ToolsStd[(int)DrawToolType.MirrorEntity] = new ToolMirrorEntity(this.App, "", (int)DrawToolType.MirrorEntity);
					break;
                case DrawToolType.Chamfer:
                    this.ToolsStd[(int)DrawToolType.Chamfer] = new ToolChamfer(this.App, "", (int)DrawToolType.Chamfer);
					break;
				// Any type without a case throws, including Pointer, NoTool and FileOperations.
				// GetStandardTool still releases its guard in that case.
				default:
					throw new Exception("StartStandardTool Error");
			}
            // Initial runs once after the switch rather than in each case, so every newly built
            // tool is initialised with the stored App.
            this.ToolsStd[(int)type].Initial(this.App);
		}
		#endregion
		#region Modal Tools in ToolEx
		/// <summary>
		/// Returns false only when the tool reports CancelPressed. When CheckModalTool refuses, for
		/// example because a tool of the same type is already in ToolsEx, the tool is never
		/// started, but CancelPressed is still read.
		/// </summary>
		public bool StartModalToolWithForm(string func, int toolType, DrawAreaControl drawArea)
        {
            bool result = true;
            using (Tool data = this.ToolModalMng.StartModalTool(func, toolType))
            {
                if (CheckModalTool(data, false))
                {
                    this.ToolsEx.Add(data);
                    // This overload of StartTool leaves ActiveToolType unchanged.
                    StartTool(func, drawArea);
                }
                // Read before the explicit Dispose and the end of the using block.
                result = !data.CancelPressed;
                data.Dispose();
            }
            return result;
        }
		public void StartModalToolNoForm(string func, int toolType, DrawAreaControl drawArea)
		{
            this.StartModalToolNoForm(this.ToolModalMng.StartModalTool(func, toolType), drawArea);
		}
        /// <summary>
        /// Unlike the form variant, the tool is not disposed here and no result is returned. A
        /// refused tool is simply not added.
        /// </summary>
        public void StartModalToolNoForm(Tool tool, DrawAreaControl drawArea)
        {
            if (this.CheckModalTool(tool, false))
            {
                this.ToolsEx.Add(tool);
                StartTool("", drawArea);
            }
        }
		#endregion
		#region StartTool
		public void StartTool(int type, string func, DrawAreaControl drawArea, int closedTool)
		{
			this.StartTool(type, func, true, drawArea, closedTool);
		}
		/// <summary>
		/// An auto-closing active tool is cancelled first. A standard tool is then refused with a
		/// sound and a status message while extra tools are open and the active tool is modal.
		/// StartToolEx passes standardTool false and so skips this refusal.
		/// </summary>
		public void StartTool(int type, string func, bool standardTool, DrawAreaControl drawArea, int closedTool)
		{
			if (this.ActiveTool.AutoClose)
			{
				this.ToolCancel(drawArea);
			}
			if (this.ToolsEx.Count > 0 & standardTool && this.ActiveTool.IsModal)
			{
				Platform.PlaySystemSound("sndError");
				drawArea.StatusMessage("Close open tools first. (press Escape)");
				return;
			}
			// Set only after both checks pass, so a refused start leaves the active type as it
			// was.
			this.ActiveToolType = (DrawToolType)type;
			this.StartTool(func, drawArea, closedTool);
		}
        public void StartTool(string func, DrawAreaControl drawArea)
        {
            this.StartTool(func, drawArea, -1);
        }
        /// <summary>
        /// Starts the active tool: the newest extra tool, else ActiveToolType. A tool that is
        /// already in the history with its form open is only refocused on the next refresh, not
        /// restarted; one whose form was closed (a reset of all tools) starts again.
        /// </summary>
        public void StartTool(string func, DrawAreaControl drawArea, int closedTool)
        {
            // Autosave stays paused while file operations run. ToolCancel(type, drawArea) lifts
            // the pause when FileOperations is cancelled by type.
            if (this.ActiveToolType == DrawToolType.FileOperations)
            {
                this.App.PgmSet.PauseAutoSave = true;
            }
            try
            {
                // LastActiveToolsContains reports false for a one-entry history. So a tool that is
                // the only entry is restarted rather than refocused.
                if (this.LastActiveToolsContains((DrawToolType)this.ActiveTool.ToolType) && this.ActiveTool.ValidInputForm())
                {
                    drawArea.ToolSetFocusOnRefresh(true);
                }
                else
                {
                    this.ActiveTool.ToolStart(func, drawArea, closedTool);
                    // Only standard tools enter the history, since the push is skipped while extra
                    // tools exist. Removing first keeps the type once. Example: history top to
                    // bottom Point, Line; starting Line removes Line, giving Point, then pushes
                    // it, giving Line, Point.
                    if (this.ToolsEx.Count == 0)
                    {
                        this.ToolsFindActiveAndRemoveTool();
                        this.LastActiveTools.Push(this.ActiveToolType);
                    }
                }
                // Autosave is also paused for a modal tool when autosave prompts, or when the
                // document has no file name yet.
                if (((this.pgmset.GetGeneralSettings.AutoSave && 
                    this.pgmset.GetGeneralSettings.AutoSavePrompt ) || 
                    string.IsNullOrEmpty(drawArea.DocMng.FileName)) &&
                    this.ActiveTool.IsModal)
                {
                    this.App.PgmSet.PauseAutoSave = true;
                }
                // With extra tools present, a modal active tool is cancelled right after starting.
                // That cancel removes the newest extra tool and moves back.
                if (this.ToolsEx.Count > 0 && this.ActiveTool.IsModal)
                {
                    this.ToolCancel(drawArea);
                }
            }
            catch (Exception ex)
            {
                // Any failure is shown to the user and followed by a cancel, which moves back to
                // the previous tool.
                MessageBox.Show("ToolManager-StartTool: " + ex.Message);
                this.ToolCancel(drawArea);
            }
        }
		public void StartToolEx(Tool data, DrawAreaControl drawArea)
		{
            this.StartToolEx(data, drawArea, false);
		}
		/// <summary>
		/// forceUnique true lets a second tool of a type already held in ToolsEx be added.
		/// </summary>
		public void StartToolEx(Tool data, DrawAreaControl drawArea, bool forceUnique)
		{
			if (this.CheckModalTool(data, forceUnique))
			{
                this.ToolsEx.Add(data);
				this.StartTool(data.ToolType, "", false, drawArea, 0);
			}
		}
		/// <summary>
		/// Returns false when an extra tool of the same type exists and forceUnique is false. In
		/// the same pass, other extra tools whose form is no longer valid are marked Deleted and
		/// removed together. Example: ToolsEx holds type A (form open) and type B (form closed),
		/// and data has type A: the result is false and B is removed.
		/// </summary>
		public bool CheckModalTool(Tool data, bool forceUnique)
		{
			bool result = true;
			int count = 0;
            if (this.ToolsEx.Count > 0)
                foreach (Tool tool in this.ToolsEx.Items)
                {
                    if (tool.ToolType == data.ToolType && !forceUnique)
                    {
                        result = false;
                    }
                    else if (!tool.ValidInputForm())
                    {
                        tool.Deleted = true;
                        count++;
                    }
                }
            if (count > 0)
            {
                this.ToolsEx.RemoveDeleted();
            }
			return result;
		}
		#endregion
		#region FocusTool
		/// <summary>
		/// Toggles a tool while keeping the current one. An open tool of the type is closed,
		/// otherwise it is started, and focus then goes back to the tool that was active. When type
		/// is already active it is cancelled, and priortool then names that same cancelled type.
		/// </summary>
		public void FocusToolAndReturn(DrawToolType type, DrawAreaControl drawArea)
		{
            DrawToolType priortool = this.ActiveToolType;
            if (this.FocusStaticTool((int)type, drawArea))
			{
                this.ToolCancel(type, drawArea);
			}
			else
			{
				this.StartTool((int)type, "",  drawArea, 0);
			}
            this.FocusStaticTool((int)priortool, drawArea);
		}
        /// <summary>
        /// Returns false at once during a cancel, and true at once when type is already active,
        /// without touching focus. Otherwise the matching tool reports whether its form is open
        /// while every other tool loses focus. Only a standard match changes ActiveToolType. Either
        /// kind of match focuses ActiveTool and moves ActiveToolType to the top of the history.
        /// </summary>
        public bool FocusStaticTool(int type, DrawAreaControl drawArea)
        {
            bool validStaticTool = false;
            bool validExtraTool = false;
            if (this.ToolInternal)
            {
                return false;
            }
            if (type == (int)this.ActiveToolType)
            {
                this.LastActiveToolType = this.ActiveToolType;
                validStaticTool = true;
            }
            else
            {
                foreach (Tool tool in this.ToolsStd.Items)
                {
                    // Type 0 and types above NumberOfDrawStaticTools are neither focused nor
                    // unfocused here.
                    if (tool != null && tool.ToolType <= (int)DrawToolType.NumberOfDrawStaticTools && tool.ToolType != 0)
                    {
                        if (tool.ToolType == type)
                        {
                            validStaticTool = tool.ValidInputForm();
                        }
                        else
                        {
                            tool.ToolSetFocusLost(drawArea);
                        }
                    }
                }
                if (this.ToolsEx.Count > 0)
                    foreach (Tool tool in this.ToolsEx.Items)
                    {
                        if (tool.ToolType == type)
                        {
                            validExtraTool = tool.ValidInputForm();
                        }
                        else
                        {
                            tool.ToolSetFocusLost(drawArea);
                        }
                    }
                if (validStaticTool)
                {
                    this.ActiveToolType = (DrawToolType)type;
                    this.LastActiveToolType = this.ActiveToolType;
                }
                if (validStaticTool || validExtraTool)
                {
                    this.ActiveTool.ToolSetFocusStaticTool(drawArea);
                    this.ToolGoForwardActiveOnTop();
                }
            }
            return validStaticTool || validExtraTool;
        }
		#endregion
		#region Tool Control
		/// <summary>
		/// Resets trackers and drops every extra tool. With rebuildAll it also discards every
		/// standard tool, recreates the empty slots and rebuilds the base tools with Pointer
		/// active. The history stack is left as it is. Last, the active tool gets the "Reset.All"
		/// switch.
		/// </summary>
		public void ToolResetAll(DrawAreaControl drawArea, bool rebuildAll)
		{
            this.RefreshNow = false;
            foreach (Tool item in this.ToolsStd.Items)
            {
                if (item != null)
                    item.TrackerReset(drawArea);
            }
            this.ToolsEx.Clear(true);
			if (rebuildAll)
			{
                this.ToolsStd.Clear(true);
                this.LoadStandardTools();
                this.StartAllTools(DrawToolType.Pointer, drawArea.GetApp());
			}
            this.GetActive().ToggleSwitch(drawArea, "Reset.All");
		}
		/// <summary>
		/// Reloads every built standard tool and every extra tool. Nothing is rebuilt or removed.
		/// </summary>
		public void ToolReloadAll(DrawAreaControl drawArea)
		{
            foreach (Tool item in this.ToolsStd.Items)
            {
                if (item != null)
                    item.ToolReload(drawArea);
            }
            foreach (Tool item in this.ToolsEx.Items)
            {
                if (item != null)
                    item.ToolReload(drawArea);
            }
		}
		/// <summary>
		/// A nonzero type that is not active is first made active through ToolGoBack(type), which
		/// moves it to the top of the history. A type missing from the history is left alone and
		/// nothing is cancelled. Type 0 cancels whatever is active.
		/// </summary>
		public void ToolCancel(DrawToolType type, DrawAreaControl drawArea)
		{
            bool refresh = false;
            drawArea.CommandRefreshTool();
            if (this.ActiveToolType != type && type != 0)
			{
                refresh = this.ToolGoBack(type);
			}
            if (this.ActiveToolType == type || type == 0)
            {
                if (this.ActiveToolType == DrawToolType.FileOperations)
                {
                    this.App.PgmSet.PauseAutoSave = false;
                }
                this.ToolCancel(drawArea);
            }
            if (refresh)
			{
				drawArea.OnBringToFront();
			}
		}
		/// <summary>
		/// With the Pointer active and no extra tools there is nothing to cancel and true is
		/// returned. Otherwise panning is ended and the core cancel runs with refresh on.
		/// </summary>
		public bool ToolCancel(DrawAreaControl drawArea)
		{
            drawArea.CommandRefreshTool();
			if (this.ActiveToolType != DrawToolType.Pointer || this.ToolsEx.Count > 0)
			{
				drawArea.DcmMng.PanEnd(true, false);
                return this.ToolCancel(drawArea, true, "");
			}
			return true;
		}
        /// <summary>
        /// "force" repeats the cancel up to 10 times until the Pointer is active and returns the
        /// last result. Any other command cancels once. A refused "keyboard" cancel shows a
        /// translated balloon message.
        /// </summary>
        public bool ToolCancel(DrawAreaControl drawArea, string cancelCommand)
        {
            drawArea.CommandRefreshTool();
            bool result = false;
            int lp = 0;
            if (cancelCommand == "force")
            {
                while (!this.ActiveTool.IsPointer && lp < 10)
                {
                    result = this.ToolCancel(drawArea, true, cancelCommand);
                    lp++;
                }
            }
            else
            {
                result = this.ToolCancel(drawArea, true, cancelCommand);
            }

            if (!result && cancelCommand == "keyboard")
                drawArea.Owner.ShowBalloon(drawArea.DgsMng.TranslateBalloonMessage(cancelCommand));
            return result;
        }
		/// <summary>
		/// Cancels the active tool, moves to the previous one and restarts it. Returns false when
		/// the tool refuses to cancel or anything throws.
		/// </summary>
		public bool ToolCancel(DrawAreaControl drawArea, bool refresh, string cancelCommand)
		{
            bool result = false;
            // Captured before the cancel changes ActiveToolType. When file operations were active,
            // no tool is restarted at the end.
            bool fileSelectStarted = this.ActiveToolType == DrawToolType.FileOperations;
            drawArea.CommandRefreshTool();
            this.ToolInternal = true;
			try
			{
                result = true;
                // The Pointer is never asked to cancel and counts as cancelled.
                if (!this.ActiveTool.IsPointer)
                {
                    result = this.ActiveTool.ToolCancel(drawArea, cancelCommand);
                }
                if (result)
                {
                    drawArea.GuideMng.ClearPostbackGuideEntities(true);
                    // Without extra tools the active type leaves the history and the new top
                    // becomes active. ToolGoBack returns true, forcing a refresh, only when the
                    // history runs out and the Pointer takes over. Example: history Line, Point
                    // with Line active pops Line and activates Point, with no forced refresh.
                    if (this.ToolsEx.Count == 0)
                    {
                        if (this.ToolGoBack())
                        {
                            refresh = true;
                        }
                    }
                    else
                    {
                        // The newest extra tool is dropped. If another remains, its type becomes
                        // active; otherwise the history decides as above.
                        this.ToolsEx.RemoveAt(this.ToolsEx.Count - 1);
                        bool toolGoingBack = this.ToolsEx.Count > 0;
                        if (toolGoingBack)
                        {
                            Tool tool = this.ToolsEx.LastTool;
                            toolGoingBack = tool != null;
                            if (toolGoingBack)
                            {
                                this.ActiveToolType = (DrawToolType)tool.ToolType;
                            }
                        }
                        if (!toolGoingBack)
                        {
                            if (this.ToolGoBack())
                            {
                                refresh = true;
                            }
                            this.ActiveToolType = this.LastActiveToolType;
                        }
                    }
                    // Cleared before the next tool starts, so its focus requests are heard. A
                    // refused or failed cancel clears it after the try.
                    this.ToolInternal = false;
                    if (refresh)
                    {
                        drawArea.OnBringToFront();
                    }
                    // The message window is never left active after a cancel; the Pointer takes
                    // its place.
                    if (this.IsMessagesActive)
                    {
                        this.ActiveToolType = DrawToolType.Pointer;
                    }
                    // The tool now active is restarted with an empty func, so cancelling one tool
                    // resumes the one below it.
                    if (!fileSelectStarted)
                    {
                        this.ActiveTool.ToolStart("", drawArea);
                    }
                }
            }
            catch { result = false; }
            this.ToolInternal = false;
            // A queued next tool is posted as a "NextTool.<type>" command message (id 0) after the cancel
            // and then cleared, so it fires only once.
            if (NextActiveToolType != DrawToolType.NoTool)
            {
                string str = "NextTool." + NextActiveToolType.ToString();
                NextActiveToolType = DrawToolType.NoTool;
                this.App.PgmSet.SendMessage(0, str, drawArea.ControlID);
            }
			return result;
		}
		#endregion
		#region ToolCounter
		/// <summary>
		/// Walks ToolsStd itself rather than Items, skipping empty slots.
		/// </summary>
		public void HideTools()
		{
            foreach (Tool item in this.ToolsStd)
            {
                if (item != null)
                    item.ToolHide();
            }
		}
		/// <summary>
		/// Mirror of HideTools, calling ToolRestore on each built tool.
		/// </summary>
		public void RestoreTools()
		{
            if (this.ToolsStd != null)
            {
                foreach (Tool item in this.ToolsStd)
                {
                    if (item != null)
                        item.ToolRestore();
                }
            }
		}
		/// <summary>
		/// Cancels every built standard tool with func as the command. ActiveToolType and the
		/// history are not changed.
		/// </summary>
		public void ToolResetAllStdTools(string func, DrawAreaControl drawArea)
		{
            if (this.ToolsStd != null)
            {
                foreach (Tool item in this.ToolsStd)
                {
                    if (item != null)
                        item.ToolCancel(drawArea, func);
                }
            }
		}
		/// <summary>
		/// Each extra tool is cancelled, and then all of them are dropped whatever each cancel
		/// returned.
		/// </summary>
		public void ToolResetAllExtraTools(string func, DrawAreaControl drawArea)
		{
            if (this.ToolsEx != null)
            {
                foreach (Tool item in this.ToolsEx)
                {
                    if (item != null)
                        item.ToolCancel(drawArea, func);
                }
                this.ToolsEx.Clear();
            }
		}
        #endregion
        #region GetActiveTool
        public Tool GetActive()
		{
			return this.GetActive(false);
		}
        /// <summary>
        /// Aligns ActiveToolType with the tool ActiveTool returns, so an extra tool's type becomes
        /// the active type.
        /// </summary>
        public void ResetActiveTool()
        {
            this.ActiveToolType = (DrawToolType)this.ActiveTool.ToolType;
        }
		/// <summary>
		/// An extra tool from ToolsEx takes precedence. Otherwise the standard tool for
		/// ActiveToolType is returned, built on demand.
		/// </summary>
		public Tool GetActive(bool setstateofcontrols)
		{
			Tool tool = this.ToolsEx.GetActive();
			if (tool != null)
			{
				return tool;
			}
			return this.GetStandardTool((int)this.ActiveToolType);
		}
        /// <summary>
        /// Builds a standard tool the first time it is asked for. An already built tool returns at
        /// once without the guard. Otherwise the guard is swapped to 1: a previous value of 0 means
        /// this caller holds it, else it sleeps 20 ms and tries again, up to 20 times.
        /// </summary>
        public Tool GetStandardTool(int toolid)
        {
            if (this.ToolsStd[toolid] != null)
                return this.ToolsStd[toolid];
            for (int lp = 0; lp < 20; lp++) // force one tool instantiation at a time.
            {
                if (Interlocked.Exchange(ref haltCounter, 1) == 0)
                    break;
                Thread.Sleep(20);
            }
            try
            {
                // Checked again under the guard, so a tool built by another caller during the wait
                // is kept rather than replaced.
                if (this.ToolsStd[toolid] == null)
                    this.StartStandardTool((DrawToolType)toolid);
            }
            finally
            {
                // Releases the guard on every path, including when StartStandardTool throws for a
                // type without a construction case.
                Interlocked.Exchange(ref this.haltCounter, 0);
            }
            // If the slot is still empty, RefreshNow is set and the Pointer slot is returned
            // instead.
            if (this.ToolsStd[toolid] == null)
            {
                this.RefreshNow = true;
                return this.ToolsStd[(int)DrawToolType.Pointer];
            }
            return this.ToolsStd[toolid];
        }
		/// <summary>
		/// Reads LastTool rather than calling GetActive, so it never builds a tool.
		/// </summary>
		public int GetActiveToolType()
		{
			Tool tool = this.ToolsEx.LastTool;
			if (tool != null)
			{
				return tool.ToolType;
			}
			return (int)this.ActiveToolType;
		}
		#endregion
		#region Active
		/// <summary>
		/// Passes the active flag to every built standard tool and every extra tool.
		/// </summary>
		public void SetActive(bool active, DrawAreaControl drawArea)
        {
            ToolStack("");
            if (this.ToolsStd != null)
            {
				foreach (Tool item in this.ToolsStd.Items)
				{
					if (item != null)
					{
						item.SetActive(drawArea, active);
					}
				}
			}
			if (this.ToolsEx != null)
			{
				foreach (Tool item in this.ToolsEx.Items)
				{
					if (item != null)
					{
						item.SetActive(drawArea, active);
					}
				}
			}
		}
		#endregion
		#region Stack
		/// <summary>
		/// Searches only when the history has two or more entries. A single entry reports false
		/// even when it matches.
		/// </summary>
		public bool LastActiveToolsContains(DrawToolType tooltype)
		{
			if (this.LastActiveTools.Count > 1)
			{
                foreach (DrawToolType tool in this.LastActiveTools)
                    if (tool == tooltype)
						return true;
			}
			return false;
		}
        /// <summary>
        /// Stack enumeration runs from the top, so index 1 is the entry just below the current
        /// tool. With fewer than two entries ActiveToolType is returned.
        /// </summary>
        public DrawToolType GetPreviousTool()
        {
            DrawToolType type = this.ActiveToolType;
            if (this.LastActiveTools.Count > 1)
            {
                int index = 0;
                foreach (DrawToolType tool in this.LastActiveTools)
                {
                    if (index == 1)
                    {
                        type = tool;
                        break;
                    }
                    index++;
                }
            }
            return type;
        }
		private void ToolGoForwardActiveOnTop()
		{
			this.ToolGoForwardActiveOnTop(this.ActiveToolType);
		}
		/// <summary>
		/// Sets ActiveToolType and moves that type to the top, keeping the order of the others.
		/// Example: Line, Point, Text moving Text gives Text, Line, Point. The stack is untouched
		/// when it has fewer than two entries or the type is already on top. A type not in the
		/// history is simply pushed.
		/// </summary>
		private void ToolGoForwardActiveOnTop(DrawToolType tooltype)
		{
			this.ActiveToolType = tooltype;
			int id = (int)this.ActiveToolType;
			if (this.LastActiveTools.Count > 1 && id != (int)this.LastActiveTools.Peek())
			{
				int[] poppedTools = new int[this.LastActiveTools.Count];
				int toolCount = this.LastActiveTools.Count;
				for (int i = 0; i < toolCount; i++)
				{
					// Index 0 holds the old top, so pushing back from the last index restores the
					// original order.
					poppedTools[i] = (int)this.LastActiveTools.Pop();
				}
				for (int i = toolCount - 1; i > -1; i--)
				{
					if (poppedTools[i] != id)
					{
						this.LastActiveTools.Push((DrawToolType)poppedTools[i]);
					}
				}
				this.LastActiveTools.Push(this.ActiveToolType);
			}
		}
		/// <summary>
		/// Removes every entry equal to ActiveToolType and keeps the rest in order. 0 marks removed
		/// entries, so entries whose value is 0 are dropped as well.
		/// </summary>
		public void ToolsFindActiveAndRemoveTool()
		{
			if (this.LastActiveTools.Count > 0)
			{
				int[] poppedTools = new int[this.LastActiveTools.Count];
				int toolCount = this.LastActiveTools.Count;
				for (int i = 0; i < toolCount; i++)
				{
					poppedTools[i] = (int)this.LastActiveTools.Pop();
					if (poppedTools[i] == (int)this.ActiveToolType)
					{
						poppedTools[i] = 0;
					}
				}
				for (int i = toolCount - 1; i > -1; i--)
				{
					if (poppedTools[i] != 0)
					{
						LastActiveTools.Push((DrawToolType)poppedTools[i]);
					}        
				}
			}
		}
		public void ToolStack(string where)
		{
        }
		#endregion
		#region GoBack
        public bool ToolGoBack()
        {
            return ToolGoBack(DrawToolType.NoTool);
        }
        /// <summary>
        /// With a type given: returns false with no change when that type is not in the history,
        /// else moves it to the top and makes it active. Then the previously active type is popped
        /// if it is on top, and the new top becomes active. The result is true only when the
        /// history is empty and the Pointer takes over.
        /// </summary>
        public bool ToolGoBack(DrawToolType typeToFind)
        {
            bool result = true;
            int activeIndex = (int)this.ActiveToolType;
            if (typeToFind != DrawToolType.NoTool)
            {
                if (!this.LastActiveToolsContains(typeToFind))
                    return false;
                this.ToolGoForwardActiveOnTop(typeToFind);
            }
            if (this.LastActiveTools.Count > 0)
            {
                // activeIndex was read before ToolGoForwardActiveOnTop ran. When a found type
                // differs from the old active one, nothing is popped. Example: Line, Point, Text
                // with Line active and Text given becomes Text, Line, Point; Text becomes active
                // and false is returned.
                if (activeIndex == (int)this.LastActiveTools.Peek())
                    this.LastActiveTools.Pop();
                if (LastActiveTools.Count > 0)
                {
                    this.ActiveToolType = (DrawToolType)this.LastActiveTools.Peek();
                    result = false;
                }
                else
                {
                    this.ActiveToolType = DrawToolType.Pointer;
                }
            }
            else
            {
                this.ActiveToolType = DrawToolType.Pointer;
            }
            this.LastActiveToolType = ActiveToolType;
            return result;
        }
		#endregion
		#region AllList
		/// <summary>
		/// Asks every built standard tool to reset its window; extra tools are not included.
		/// </summary>
		public void ResetAllWindows()
		{
            foreach (Tool item in this.ToolsStd)
            {
                if (item != null)
                    item.ToolResetWindow();
            }
		}
        #endregion
    }
}
