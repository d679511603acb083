/*
 * Represents one drawing layer. It owns a LayerEntityList of points, lines, arcs, texts and
 * images, and carries the layer's plot and display settings plus a bit-flag word of attributes.
 * Internal polyline layers keep their settings as hidden text entities whose text begins with a
 * key; GetAttribute reads them, and SetAttribute or CreateInternalText writes them. They also keep
 * a codes string with one direction code per line or arc segment. Many methods walk the entity
 * list in order and pair each line or arc with the next code, so list order and codes must stay in
 * step. String edits (add or remove vertex, join, reverse, split) delete the layer's linework,
 * rebuild it through CreateEntityAndAddToLayer and then write a fresh codes text. The drawing
 * control dac must be set before any edit, because new entities and store updates go through it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using CommonSettings;
using CommonSettings.Annotation;
using ControlBase;
using JaltaRa;
using File_MCD;
using Base;



namespace DrawTools

{
	/// <summary>
	/// Contains information about the layer.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
    public class Layer : IComparable, IDisposable
    {
        /// <summary>
        /// Backing store for both LayerNameInternal and LayerName. LayerName reads a text attribute
        /// instead when the layer is flagged internal, so the two can differ.
        /// </summary>
        private string _name = "";
        /// <summary>
        /// Once true it stays true in the Dirty getter until the setter clears it. The getter also
        /// copies in the entity list's own dirty flag.
        /// </summary>
        private bool _isDirty = false;
        private bool _visible = true;
        private bool _active = true;
        private long _ID = 0;
        private long _ParentID = 0;
        /// <summary>
        /// Primary and secondary colours are normally set together from the colour index through
        /// LayerColour. SetPenThickness hands both to the entity list as pen colours.
        /// </summary>
        private Base.Drawing.Color _Colour;
        private Base.Drawing.Color _Colour2;
        /// <summary>
        /// Backing for SystemFlag, whose setter also pushes the value into the entity list.
        /// SortEntities does nothing while it is set.
        /// </summary>
        private bool _System = false;
        private bool _Annotate = true;

        /// <summary>
        /// Colour index. Write it through MCColour so that Colour and Colour2 follow; writing this
        /// field directly leaves them unchanged.
        /// </summary>
        private int MCcolour = 2;
        private bool MCplot = true;
        private int MClinetype = 0;
        private double MClinewidth = 0.25;
        private bool MCbreakline = true;
        /// <summary>
        /// Splits live user layers into guides (true) and valid user layers (false). RejectLayer
        /// sets it and SetAnnotationLayer clears it.
        /// </summary>
        private bool MCrejectthislayer = false;

        /// <summary>
        /// DrawSmoothContours compares this with dcm.LastViewID. On any difference it empties the
        /// contour path cache and stores the new view id, so the cached screen-space paths are
        /// rebuilt once per view.
        /// </summary>
        long LastContourDrawViewId = -1; // indicates that the drawn paths haven't been drawn yet

        /// <summary>
        /// Cached world path shared by DrawFilled and DrawSmooth. Whichever method builds it first
        /// decides how it was made, and both reuse it until CreateInternalText disposes it; Move
        /// shifts it.
        /// </summary>
        private DrawPath drawnPath = null;

        /// <summary>
        /// Created on the first read of DrawnContourPathsF. Dispose clears and drops it, and the
        /// next read creates an empty one again.
        /// </summary>
        private VectorPathFConcurrentBag drawnPathsF = null;
	    public VectorPathFConcurrentBag DrawnContourPathsF
	    {
	        get
	        {
	            if (drawnPathsF == null)
	            {
                    drawnPathsF = new VectorPathFConcurrentBag();
	            }
	            return drawnPathsF;
	        }
	    }

        /// <summary>
        /// Read only by IsTopLayer and by ToString, which prints -TOP or -BTM.
        /// </summary>
        private bool _topLayer = true;
        public bool IsTopLayer
        {
            get { return _topLayer; }
            set { _topLayer = value; }
        }

        /// <summary>
        /// True for a live, non-system, non-console layer that has been rejected. For such a layer
        /// exactly one of IsGuide and IsValidUserLayer holds, decided by MCrejectthislayer. The
        /// console test compares the exact runtime type, so an instance of a subclass of
        /// LayerTypeConsole passes it.
        /// </summary>
        public bool IsGuide
        {
            get { return !Deleted && !_System && this.GetType() != typeof(LayerTypeConsole) && MCrejectthislayer; }
        }

        public bool IsValidUserLayer
        {
            get { return !Deleted && !_System && this.GetType() != typeof(LayerTypeConsole) && !MCrejectthislayer; }
        }

        public bool IsVisibleValidUserLayer
        {
            get { return IsValidUserLayer && IsVisible; }
        }

        /// <summary>
        /// Set by DeleteEntities and Explode. A deleted layer is neither a guide, a valid user
        /// layer nor available for selection.
        /// </summary>
        public bool Deleted = false;
        /// <summary>
        /// The only key CompareTo uses to order layers.
        /// </summary>
        public int ZOrder = 0;

        /// <summary>
        /// Whole attribute word. The boolean properties below each read or change one flag inside
        /// it.
        /// </summary>
        public MC_Constants.LayerAttributeEnum LayerAttribute
        {
            get { return _LayerAttribute; }
            set { _LayerAttribute = value; }
        }

        /// <summary>
        /// Pattern shared by the flag properties below: the getter is true only when every bit of
        /// the flag is set, and the setter ORs the flag in or masks it out, leaving the other flags
        /// as they were.
        /// </summary>
        public bool NoPlotPointNo
        {
            get { return (_LayerAttribute & MC_Constants.LayerAttributeEnum.NoPlotPointNo) == MC_Constants.LayerAttributeEnum.NoPlotPointNo; }
            set
            {
                if (value) { _LayerAttribute = _LayerAttribute | MC_Constants.LayerAttributeEnum.NoPlotPointNo; }
                else { _LayerAttribute = _LayerAttribute & ~MC_Constants.LayerAttributeEnum.NoPlotPointNo; }
            }
        }

        public bool NoPlotPointCross
        {
            get { return (_LayerAttribute & MC_Constants.LayerAttributeEnum.NoPlotPointCross) == MC_Constants.LayerAttributeEnum.NoPlotPointCross; }
            set
            {
                if (value) { _LayerAttribute = _LayerAttribute | MC_Constants.LayerAttributeEnum.NoPlotPointCross; }
                else { _LayerAttribute = _LayerAttribute & ~MC_Constants.LayerAttributeEnum.NoPlotPointCross; }
            }
        }

        public bool NoPlotPointHeight
        {
            get { return (_LayerAttribute & MC_Constants.LayerAttributeEnum.NoPlotPointHeight) == MC_Constants.LayerAttributeEnum.NoPlotPointHeight; }
            set
            {
                if (value) { _LayerAttribute = _LayerAttribute | MC_Constants.LayerAttributeEnum.NoPlotPointHeight; }
                else { _LayerAttribute = _LayerAttribute & ~MC_Constants.LayerAttributeEnum.NoPlotPointHeight; }
            }
        }

        public bool NoPlotPointCode
        {
            get { return (_LayerAttribute & MC_Constants.LayerAttributeEnum.NoPlotPointCode) == MC_Constants.LayerAttributeEnum.NoPlotPointCode; }
            set
            {
                if (value) { _LayerAttribute = _LayerAttribute | MC_Constants.LayerAttributeEnum.NoPlotPointCode; }
                else { _LayerAttribute = _LayerAttribute & ~MC_Constants.LayerAttributeEnum.NoPlotPointCode; }
            }
        }

        /// <summary>
        /// Only stored, copied and exported with the attribute word; no member of this class tests
        /// it.
        /// </summary>
        public bool LayerLocked
        {
            get { return (_LayerAttribute & MC_Constants.LayerAttributeEnum.LayerLocked) == MC_Constants.LayerAttributeEnum.LayerLocked; }
            set
            {
                if (value) { _LayerAttribute = _LayerAttribute | MC_Constants.LayerAttributeEnum.LayerLocked; }
                else { _LayerAttribute = _LayerAttribute & ~MC_Constants.LayerAttributeEnum.LayerLocked; }
            }
        }

        /// <summary>
        /// IsAvailableForSelection returns false while this is set, and GetListLayerData exports it
        /// as Frozen.
        /// </summary>
        public bool LayerFrozen
        {
            get { return (_LayerAttribute & MC_Constants.LayerAttributeEnum.LayerFrozen) == MC_Constants.LayerAttributeEnum.LayerFrozen; }
            set
            {
                if (value) { _LayerAttribute = _LayerAttribute | MC_Constants.LayerAttributeEnum.LayerFrozen; }
                else { _LayerAttribute = _LayerAttribute & ~MC_Constants.LayerAttributeEnum.LayerFrozen; }
            }
        }

        /// <summary>
        /// Decides whether LayerName returns the polyline attribute and whether SortEntities
        /// numbers segments first. IsInternalLayer also requires a polyline-style stored name.
        /// </summary>
        public bool LayerInternal
        {
            get { return (_LayerAttribute & MC_Constants.LayerAttributeEnum.LayerInternal) == MC_Constants.LayerAttributeEnum.LayerInternal; }
            set
            {
                if (value) { _LayerAttribute = _LayerAttribute | MC_Constants.LayerAttributeEnum.LayerInternal; }
                else { _LayerAttribute = _LayerAttribute & ~MC_Constants.LayerAttributeEnum.LayerInternal; }
            }
        }

        /// <summary>
        /// When set, the DXF Draw skips the merged-polyline path for internal layers and exports
        /// entity by entity. GetProperties reports it as layerannotation.
        /// </summary>
        public bool LayerAnnotation
        {
            get { return (_LayerAttribute & MC_Constants.LayerAttributeEnum.LayerAnnotation) == MC_Constants.LayerAttributeEnum.LayerAnnotation; }
            set
            {
                if (value) { _LayerAttribute = _LayerAttribute | MC_Constants.LayerAttributeEnum.LayerAnnotation; }
                else { _LayerAttribute = _LayerAttribute & ~MC_Constants.LayerAttributeEnum.LayerAnnotation; }
            }
        }

        /// <summary>
        /// Unlike the other flags, the getter needs the whole word to equal AllowAll, so any extra
        /// flag makes it false. Setting true discards every other flag; setting false clears only
        /// the bits that AllowAll has.
        /// </summary>
        public bool AllowAll
        {
            get { return (_LayerAttribute == MC_Constants.LayerAttributeEnum.AllowAll); }
            set
            {
                if (value) { _LayerAttribute = MC_Constants.LayerAttributeEnum.AllowAll; }
                else { _LayerAttribute = _LayerAttribute & ~MC_Constants.LayerAttributeEnum.AllowAll; }
            }
        }

        /// <summary>
        /// DrawFilled paints a fill only when this flag is set, the layer is a valid internal layer
        /// and the string is closed. SetAttributesFromTextAttributes resets it from the stored XML
        /// texts.
        /// </summary>
        public bool LayerFilled
        {
            get { return (_LayerAttribute & MC_Constants.LayerAttributeEnum.LayerFilled) == MC_Constants.LayerAttributeEnum.LayerFilled; }
            set
            {
                if (value) { _LayerAttribute = _LayerAttribute | MC_Constants.LayerAttributeEnum.LayerFilled; }
                else { _LayerAttribute = _LayerAttribute & ~MC_Constants.LayerAttributeEnum.LayerFilled; }
            }
        }

        /// <summary>
        /// Enables DrawSmooth and DrawSmoothContours in the drawing passes. Like LayerFilled, it is
        /// re-read from XML texts by SetAttributesFromTextAttributes.
        /// </summary>
        public bool LayerSmooth
        {
            get { return (_LayerAttribute & MC_Constants.LayerAttributeEnum.LayerSmooth) == MC_Constants.LayerAttributeEnum.LayerSmooth; }
            set
            {
                if (value) { _LayerAttribute = _LayerAttribute | MC_Constants.LayerAttributeEnum.LayerSmooth; }
                else { _LayerAttribute = _LayerAttribute & ~MC_Constants.LayerAttributeEnum.LayerSmooth; }
            }
        }

        /// <summary>
        /// Created by both named constructors but left null by the parameterless one. Several
        /// members check it for null, while others such as ID, Items, Draw and VertexCount use it
        /// directly, so assign GraphicEntities first when using that constructor.
        /// </summary>
        private LayerEntityList _entityList;

        /// <summary>
        /// Drawing control used to build new entities and to reach the point store (dac.mcd) and
        /// its manager (dac.MCDMng). ResetParentData replaces it.
        /// </summary>
        protected DrawAreaControl dac;
        /// <summary>
        /// Only the primary constructor assigns this. It supplies program settings, the image list
        /// and error logging.
        /// </summary>
        protected DrawTools.App.AppManager App;

        // these are for layer attributes, so that a layer can have special properties
        private MC_Constants.LayerAttributeEnum _LayerAttribute = MC_Constants.LayerAttributeEnum.AllowAll;

        /// <summary>
        /// Leaves the entity list and App null. ResetParentData can later attach a control and
        /// assign an ID.
        /// </summary>
        public Layer()
        {
            this.dac = null;
        }

        /// <summary>
        /// Primary Constructor
        /// </summary>
        /// <param name="name"></param>
        public Layer(string name, DrawAreaControl dacIn, DrawTools.App.AppManager appin)
        {
            dac = dacIn;
            App = appin;
            // Created before the property assignments below because the SystemFlag setter forwards
            // into the list.
            _entityList = new LayerEntityList();
            LayerName = name;
            SystemFlag = false;
            IsVisible = true;
            Active = false;
            MCPlot = true; // an assumption that the layer will have something to plot
            Annotate = true;
            MCBreakline = true;
            MClinewidth = 0.25;
            LayerAttribute = MC_Constants.LayerAttributeEnum.AllowAll;
            // Goes through MCColour, so Colour and Colour2 are filled from the default index as
            // well.
            this.MCColour = MC_Convert.GetDefaultRel3Colour();
        }


        /// <summary>
        /// Alternative Constructor
        /// </summary>
        /// <param name="name"></param>
        public Layer(ListLayer lay, DrawAreaControl dacIn)
        {
            // Copies only the name and a positive ID from the list record. App stays null, so
            // members that read App (filled drawing, CopyAttributesTo with a key, RadiusAllLines,
            // image transforms, statistic text updates) need a layer built by the primary
            // constructor.
            dac = dacIn;
            // Must exist before ID is assigned, because the ID setter writes the id into the list.
            _entityList = new LayerEntityList();
            LayerName = lay.LayerName;
            // Zero or negative ids are ignored. The ID setter also copies the value into ParentID
            // while ParentID is still 0.
            if (lay.ID > 0) { ID = lay.ID; }
            this.MCColour = MC_Convert.GetDefaultRel3Colour();
        }

        /// <summary>
        /// Disposes the entity list but keeps the reference. Clears and drops the contour cache,
        /// which DrawnContourPathsF recreates empty on the next read.
        /// </summary>
        public void Dispose()
        {
            if (_entityList != null)
            {
                _entityList.Dispose();
            }
            if (drawnPathsF != null)
            {
                drawnPathsF.Clear();
                drawnPathsF = null;
            }
        }//dispose

        /// <summary>
        /// Only the disposing path does any work, by calling Dispose().
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Dispose();
            }
        }

        /// <summary>
        /// Builds a one-line summary: name, a -TOP or -BTM marker, the ID, counts of live entities
        /// by exact type, and a selection count when any are selected. For a top layer named A with
        /// ID 5, three points and two lines, the result is "A-TOP 5 3 points, 2 lines/arcs ".
        /// </summary>
        public override string ToString()
        {

            int selCount = 0;
            string ts = _name;
            if (_name != LayerName) { ts = _name + "," + LayerName; }

            ts = _name + (IsTopLayer ? "-TOP " : "-BTM ") + ID.ToString();


            int points = 0;
            int linesArcs = 0;
            int images = 0;
            int texts = 0;

            if (_entityList != null)
            {
                // Iterates a snapshot taken by ToArray, so the list can change during the scan
                // without breaking the loop.
                foreach (Entity go in _entityList.ToArray())
                {
                    if (go != null && !go.Deleted && !go.Deleted)
                    {
                        if (go.Selected) { selCount++; }
                        // Exact type tests, so subclasses of these types are not counted. Lines
                        // and two-point arcs share one counter.
                        if (go.GetType() == typeof(DrawPoint)) { points++; }
                        else if (go.GetType() == typeof(DrawLine)) { linesArcs++; }
                        else if (go.GetType() == typeof(DrawImage)) { images++; }
                        else if (go.GetType() == typeof(DrawText)) { texts++; }
                        else if (go.GetType() == typeof(Draw2PointArc)) { linesArcs++; }
                    }
                }//foreach
            }//if list exists
            string selText = selCount > 0 ? " Sel: " + selCount.ToString() : "";
            // The shorter wordings apply only when there are no texts and no images. Otherwise the
            // output gives all four counts, or images and texts alone.
            if (texts == 0 && images == 0)
            {
                if (points == 0 && linesArcs == 0 && texts == 0)
                {
                    return ts + " Empty";
                }
                else if (linesArcs == 0)
                {
                    return ts + " " + points.ToString() + " points " + selText;
                }
                else if (points == 0 && linesArcs != 0)
                {
                    return ts + " " + linesArcs.ToString() + " lines/arcs " + selText;
                }
                return ts + " " + points.ToString() + " points, " + linesArcs.ToString() + " lines/arcs " + selText;
            }
            else
            {
                if (linesArcs == 0 && points == 0)
                {
                    return ts + " " + images.ToString() + " images " + texts.ToString() + " texts " + selText;
                }
                return ts + " " + points.ToString() + " points, " + linesArcs.ToString() + " lines/arcs " + images.ToString() + " images " + texts.ToString() + " texts " + selText;
            }
        }

        /// <summary>
        /// Setting the index also recomputes Colour and Colour2 through LayerColour, which leaves
        /// them unchanged for system layers.
        /// </summary>
        public int MCColour
        {
            get { return MCcolour; }
            set
            {
                MCcolour = value;
                LayerColour(MCcolour);
            }
        }

        public bool Annotate
        {
            get { return _Annotate; }
            set { _Annotate = value; }
        }

        /// <summary>
        /// The flag is mirrored into the entity list when one exists.
        /// </summary>
        public bool SystemFlag
        {
            get { return _System; }
            set
            {
                _System = value;
                if (_entityList != null) { _entityList.SystemFlag = value; }
            }
        }


        /// <summary>
        /// Reads the fill-type attribute text and is true when it contains "negative" in any letter
        /// case; a missing attribute gives false. DrawFilled then keeps the brush or plot colour
        /// instead of the stored RGB.
        /// </summary>
        public bool LayerFillNegative
        {
            get
            {
                string ltype = GetAttribute(MC_Constants.LAYER_FILLEDTYPE);
                if (string.IsNullOrEmpty(ltype)) { return false; }
                if (ltype.ToLower().Contains("negative")) { return true; }
                return false;
            }
        }

        public int MCLinetype
        {
            get { return MClinetype; }
            set { MClinetype = value; }
        }

        /// <summary>
        /// Raw stored name, bypassing the internal-layer lookup that LayerName does.
        /// </summary>
        public string LayerNameInternal
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// For internal layers the getter returns the polyline attribute text, which is null when
        /// no such text exists, while the setter always writes the stored name. Reading back after
        /// a set can therefore return something else.
        /// </summary>
        public string LayerName
        {
            get
            {
                if (LayerInternal)
                {
                    return GetAttribute(MC_Constants.LAYER_POLYLINE);
                }
                return _name;
            }
            set { _name = value; }
        }

        /// <summary>
        /// Replacing the list does not reapply the layer ID, parent ID or system flag to the new
        /// list.
        /// </summary>
        public LayerEntityList GraphicEntities
        {
            get { return _entityList; }
            set { _entityList = value; }
        }

        /// <summary>
        /// Enumerates the list's GraphicsListAll without a null check.
        /// </summary>
        public IEnumerable<Entity> Items
        {
            get { return _entityList.GraphicsListAll; }
        }

        public IEnumerable<Entity> Selection
        {
            get { return _entityList.Selection; }
        }

        public bool IsVisible
        {
            get { return _visible; }
            set { _visible = value; }
        }

        /// <summary>
        /// Exact type match, so a subclass of LayerTypeSystem is not treated as a system layer.
        /// LayerColour keeps existing colours only for that exact type.
        /// </summary>
        public bool IsSystemLayer
        {
            get { return (this.GetType() == typeof(LayerTypeSystem)); }
        }

        /// <summary>
        /// Checks only the deleted flag and the frozen attribute; visibility and the locked flag
        /// play no part.
        /// </summary>
        public bool IsAvailableForSelection
        {
            get { return !Deleted && !LayerFrozen; }
        }



        /// <summary>
        /// Writes the id into the entity list and also sets ParentID while it is still 0. For a new
        /// layer, setting ID to 12 makes ParentID 12; setting ID to 13 afterwards leaves ParentID
        /// at 12.
        /// </summary>
        public long ID
        {
            get { return _ID; }
            set
            {
                _ID = value;
                _entityList.SetLayerID(value);
                if (ParentID == 0) { ParentID = value; }
            }
        }

        /// <summary>
        /// Pushed into the entity list as well. Explode uses it to find the layer that receives
        /// this layer's entities.
        /// </summary>
        public long ParentID
        {
            get { return _ParentID; }
            set
            {
                _ParentID = value;
                _entityList.SetParentLayerID(value);
            }
        }

        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
            }
        }

        /// <summary>
        /// The getter latches: if the layer's own flag is false it copies in the list's flag, so
        /// once the list reports dirty the layer stays dirty until the setter clears both.
        /// </summary>
        public bool Dirty
        {
            get
            {
                if (_isDirty == false)
                {
                    _isDirty = _entityList.Dirty;
                }
                return _isDirty;
            }
            set
            {
                // Writes both flags whenever either differs from the new value, so setting false
                // also clears the list's flag.
                if (_isDirty != value || _entityList.Dirty != value)
                {
                    _entityList.Dirty = value;
                    _isDirty = value;
                }
            }
        }

        /// <summary>
        /// Used with Colour2 as pen colours by SetPenThickness. MCColour and SetSymbolPen overwrite
        /// it.
        /// </summary>
        public Base.Drawing.Color Colour
        {
            get { return _Colour; }
            set { _Colour = value; }
        }

        public Base.Drawing.Color Colour2
        {
            get { return _Colour2; }
            set { _Colour2 = value; }
        }

        public bool MCPlot
        {
            get { return MCplot; }
            set { MCplot = value; }
        }

        public bool MCBreakline
        {
            get { return MCbreakline; }
            set { MCbreakline = value; }
        }

        public double MCLinewidth
        {
            get { return MClinewidth; }
            set { MClinewidth = value; }
        }

        /// <summary>
        /// Draws all entities on the specifed layer to the device context.
        /// </summary>
        /// <param name="graph">The Graphics object representing the device context to draw to.</param>
        public void Draw(DXFManager dxf, Base.Drawing.GraphicsObject g, DrawControlManager dcm, bool bitmapNotScreen)
        {
            // Console layers are exported only when the manager asks for them now. Linework of
            // qualifying internal layers may go out as one DXF polyline; every other layer is
            // exported entity by entity.
            if (!dcm.DrawConsoleNow && this.GetType() == typeof(LayerTypeConsole)) { return; }

            _entityList.SetPens(g);
            // Each layer starts the exporter with its own name and line width, and with polyline
            // start, reversal and vertex codes cleared, so nothing carries over from the
            // previously exported layer.
            dxf.SetCurrentLayerName(LayerName, (float)MCLinewidth);
            dxf.StartPolylineNow = false;
            dxf.CurrentTarget = DXFManager.EntityTarget.None; // ensure reset - delegate functions will set
            dxf.ReverseVertex = false;
            dxf.VertexTypes = "";

            // Dont draw a line if the hit polyline has an end symbol - conflict in concept

            if (IsValidInternalLayer())
            {
                // Only internal layers with linetype 0 that are not annotation layers may be
                // merged into one polyline. All others fall through to per-entity export at the
                // end.
                if (MClinetype == 0 && !this.LayerAnnotation)
                {
                    // With zero-based extents, any arc forces per-entity export; otherwise the
                    // whole list is sent as one polyline without the cut checks below.
                    if (dxf.PlotSettings.DXF_Extents_Zero_Base)
                    {
                        if (_entityList.ContainsArcs())
                        {
                            _entityList.Draw(dxf, g, dcm, bitmapNotScreen);
                            return;
                        }
                        DrawingToolsEx.DrawPolyline(_entityList, dxf, g, dcm, IsClosedString(), GetVertexEntityTypes(), bitmapNotScreen);
                        return;
                    }

                    // drawnIDs stops an entity being checked twice. sle gathers the lines and arcs
                    // that passed the checks and is only counted, because the polyline itself is
                    // drawn from the whole list.
                    SortedList drawnIDs = new SortedList();
                    bool hasSymbolBreaks = false;
                    LayerEntityList sle = new LayerEntityList();
                    foreach (Entity o in _entityList.ToArray())
                    {
                        if (o != null && !o.Deleted)
                        {
                            if (o.GetType() == typeof(DrawLine) || o.GetType() == typeof(Draw2PointArc))
                            {
                                if (!o.Deleted && !drawnIDs.ContainsKey(o.ID))
                                {
                                    bool hasSymbolBreak = false;
                                    bool hasLine = true;
                                    ArrayList linelst = new ArrayList();

                                    drawnIDs.Add(o.ID, true);

                                    if (o.GetType() == typeof(DrawLine))
                                    {
                                        // An end symbol with a non-zero break radius means the
                                        // line is interrupted at that end, so it cannot be merged.
                                        if (dcm.PlotOrDrawSymbol)
                                        {
                                            if (o.GetSymbol(Tool.LINE_FROM) > 0 && (!SurveyMaths.iszero(o.GetSymbolBreakRadius(dcm, Tool.LINE_FROM)))) { hasSymbolBreak = true; }
                                            if (o.GetSymbol(Tool.LINE_TO) > 0 && (!SurveyMaths.iszero(o.GetSymbolBreakRadius(dcm, Tool.LINE_TO)))) { hasSymbolBreak = true; }
                                        }

                                        // Endpoints are transformed by the manager before being
                                        // handed by reference to linecutspoly. When it reports a
                                        // cut and returns at least two points, the line counts as
                                        // broken unless those points equal the transformed ends.
                                        PointD[] ptdata = new PointD[] { new PointD(o.GetPointD(Tool.LINE_FROM)), new PointD(o.GetPointD(Tool.LINE_TO)) };
                                        dcm.TransformPoints(ptdata);
                                        double fe = ptdata[0].X;
                                        double fn = ptdata[0].Y;
                                        double te = ptdata[1].X;
                                        double tn = ptdata[1].Y;

                                        if (dxf.linecutspoly(linelst, ref fe, ref fn, ref te, ref tn))
                                        {
                                            if (linelst.Count >= 2)
                                            {
                                                Base.Drawing.WorldPoint e1 = (Base.Drawing.WorldPoint)linelst[0];
                                                Base.Drawing.WorldPoint e2 = (Base.Drawing.WorldPoint)linelst[1];
                                                // If the first returned point pair differs from the
                                                // line's own ends, the line has been cut and cannot
                                                // join the polyline.
                                                if (!ptdata[0].IsEqual(e1.e, e1.n) || !ptdata[1].IsEqual(e2.e, e2.n)) { hasSymbolBreak = true; }
                                                else { hasLine = true; } //bug fix as was only able to arc over traverse lines previously 02/2015
                                            }
                                        }

                                    }
                                    else if (o.GetType() == typeof(Draw2PointArc))
                                    {
                                        // Same break-radius test for the arc's two ends.
                                        if (dcm.PlotOrDrawSymbol)
                                        {
                                            if (o.GetSymbol(Tool.ARC_FROM) > 0 && (!SurveyMaths.iszero(o.GetSymbolBreakRadius(dcm, Tool.ARC_FROM)))) { hasSymbolBreak = true; }
                                            if (o.GetSymbol(Tool.ARC_TO) > 0 && (!SurveyMaths.iszero(o.GetSymbolBreakRadius(dcm, Tool.ARC_TO)))) { hasSymbolBreak = true; }
                                        }
                                        PointD losp = o.GetPointD(Tool.ARC_FROM);
                                        PointD os1 = o.GetPointD(Tool.ARC_CENTRE);
                                        PointD oeip = o.GetPointD(Tool.ARC_TO);

                                        // Order is start, end, centre. arccutspoly below is given
                                        // the end point first and the start point second.
                                        PointD[] ptdata = new PointD[] { new PointD(losp), new PointD(oeip), new PointD(os1) };
                                        dcm.TransformPoints(ptdata);
                                        double fe = ptdata[0].X;
                                        double fn = ptdata[0].Y;
                                        double te = ptdata[1].X;
                                        double tn = ptdata[1].Y;
                                        double cc = ptdata[2].X;
                                        double cn = ptdata[2].Y;

                                        double angdone = 0;

                                        dxf.arccutspoly(linelst, te, tn, fe, fn, cc, cn, ref angdone);
                                        hasLine = false;
                                        PointD p = null;
                                        PointD p2 = null;

                                        // Entries pair up as the two ends of each returned piece.
                                        // A pair equal to the arc's ends, in either order, marks
                                        // the arc as whole; any other pair marks a break. With
                                        // pieces [from, to] hasLine becomes true; with [from, X]
                                        // hasSymbolBreak is set.
                                        for (int ii = 0; ii < linelst.Count; ii++)
                                        {
                                            if (ii % 2 == 0)
                                            {
                                                p = ((PointListValue)linelst[ii]).ToPointD();
                                            }
                                            else
                                            {
                                                p2 = ((PointListValue)linelst[ii]).ToPointD();
                                                if (!ptdata[0].IsEqual(p) || !ptdata[1].IsEqual(p2))
                                                {
                                                    if (!ptdata[0].IsEqual(p2) || !ptdata[1].IsEqual(p))
                                                    {
                                                        hasSymbolBreak = true;
                                                        continue;
                                                    }
                                                }
                                                hasLine = true;
                                            }
                                        }
                                    }

                                    linelst.Clear();
                                    // The non-short-circuit & evaluates both flags. The first
                                    // entity that is broken, or has no whole piece, stops the scan
                                    // and forces per-entity export.
                                    if (!hasSymbolBreak & hasLine)
                                    {
                                        sle.AddEntityToEnd(dac, o);
                                    }
                                    else
                                    {
                                        hasSymbolBreaks = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }//for each
                    // Any break, or fewer than two mergeable segments, sends the layer out entity
                    // by entity. Otherwise the full list is exported as one polyline with the
                    // closed flag and the vertex codes.
                    if (hasSymbolBreaks || sle.Count < 2)
                    {
                        _entityList.Draw(dxf, g, dcm, bitmapNotScreen);
                    }
                    else
                    {
                        DrawingToolsEx.DrawPolyline(_entityList, dxf, g, dcm, IsClosedString(), GetVertexEntityTypes(), bitmapNotScreen);
                    }
                    sle.Clear();
                    return;
                }
            } // has symbol

            // Reached by non-internal layers, by linetypes other than 0 and by annotation layers.
            _entityList.Draw(dxf, g, dcm, bitmapNotScreen);

        }//draw

        /// <summary>
        /// Draws all entities on the specifed layer to the device context.
        /// </summary>
        /// <param name="graph">The Graphics object representing the device context to draw to.</param>
        internal void Draw(Base.Drawing.GraphicsObject g, DrawControlManager dcm, bool front, bool textonly, bool imagesOnly, bool bitmapNotScreen)
        {
            // Screen drawing in passes. A full back pass (front false) paints fills, and a full
            // front pass may draw a smoothed curve in place of the entities. Text-only or
            // image-only passes draw just those kinds when the manager enables them.
            if (!dcm.DrawConsoleNow && this.GetType() == typeof(LayerTypeConsole))
            {
                return;
            }

            bool drawEntity = false;
            bool drawOutline = false;
            bool front2 = false;

            // A pass that is neither text-only nor image-only always draws. A restricted pass
            // draws only when the matching manager switch is on.
            if (!imagesOnly && !textonly) { drawEntity = true; }
            else
            {
                if (dcm.PlotOrDrawImages && imagesOnly) { drawEntity = true; }
                else if (dcm.PlotOrDrawText && textonly) { drawEntity = true; }
            }

            // Fills are painted only on a full pass with front false, before any entities of that
            // pass are drawn.
            if (!front && !textonly && !imagesOnly) { drawOutline = true; }
            if (drawOutline) { DrawFilled(g, dcm, bitmapNotScreen); }

            if (drawEntity)
            {
                // Smoothing is tried only on the full front pass. When DrawSmooth succeeds the
                // plain entities are not drawn; when it returns false they are.
                if (front && !textonly && !imagesOnly) { front2 = true; }
                if (this.LayerSmooth && front2) { drawEntity = !this.DrawSmooth(g, dcm, bitmapNotScreen); }
                if (drawEntity)
                {
                    _entityList.SetPens(g);
                    _entityList.Draw(g, dcm, front, textonly, imagesOnly, bitmapNotScreen);
                }
            }
        }

        internal void DrawFast(Base.Drawing.GraphicsObject g, DrawControlManager dcm, bool text, bool images, bool linesAndImageText, bool polygons, bool bitmapNotScreen)
        {
            // Faster drawing pass. Text or image passes go straight to the list, a polygon pass
            // lets DrawFilled decide whether entities still follow, and the rest may draw a
            // smoothed path instead of the entities.
            if (!dcm.DrawConsoleNow && this.GetType() == typeof(LayerTypeConsole)) { return; }
            // Exceptions are reported through App.ShowAndLog and not rethrown.
            try
            {
                bool drawEntity = true;

                // A text or image pass without linesAndImageText draws only through the list and
                // skips the rest of the method.
                if ((text || images) && !linesAndImageText)
                {
                    _entityList.DrawFast(g, dcm, text, images, linesAndImageText, bitmapNotScreen);
                    drawEntity = false;
                }
                else if (polygons) { drawEntity = this.DrawFilled(g, dcm, bitmapNotScreen); }

                if (drawEntity)
                {
                    // Internal strings with no selection, the smooth flag and more than 6 entities
                    // use DrawSmooth. Other smooth layers with nothing selected use contour
                    // smoothing when the manager's display option is on. Either success suppresses
                    // the plain entities.
                    if (this.IsValidInternalLayer() && _entityList.SelectionCount == 0 && this.LayerSmooth && _entityList.Count > 6)
                    {
                        drawEntity = !this.DrawSmooth(g, dcm, bitmapNotScreen);
                    }
                    else if (_entityList.SelectionCount == 0 && this.LayerSmooth && dcm.ContoursSmoothedDisplay)
                    {
                        drawEntity = !this.DrawSmoothContours(g, dcm, bitmapNotScreen);
                    }
                    if (drawEntity)
                    {
                        _entityList.SetPens(g);
                        _entityList.DrawFast(g, dcm, text, images, linesAndImageText, bitmapNotScreen);
                    }
                }
            }
            catch (Exception ex) { App.ShowAndLog(ex, "Layer.DrawFast"); }
        }

        /// <summary>
        /// Draws all entities on the specifed layer that are selected to the device context.
        /// </summary>
        /// <param name="graph">The Graphics object representing the device context to draw to.</param>
        internal int DrawSelected(Base.Drawing.GraphicsObject g, DrawControlManager dcm, bool bitmapNotScreen)
        {
            // Discards the recent-entity count the list reports.
            int recentCnt = 0;
            return _entityList.DrawSelected(g, dcm, dac.SymMng, ref recentCnt, bitmapNotScreen);
        }//DrawSelected

        /// <summary>
        /// Returns the list's result and passes back its count of recent entities through
        /// recentCnt.
        /// </summary>
        internal int DrawSelected(Base.Drawing.GraphicsObject g, DrawControlManager dcm, ref int recentCnt, bool bitmapNotScreen)
        {
            return _entityList.DrawSelected(g, dcm, dac.SymMng, ref recentCnt, bitmapNotScreen);
        }//DrawSelected

        /// <summary>
        /// Fills the layer's line-only path, rotated about centroid, with the given colour; paths
        /// of 2 or fewer vertices are skipped. The path is rebuilt on every call, and the cached
        /// drawnPath is not touched.
        /// </summary>
        public void DrawFilled(Base.Drawing.GraphicsObject g, DrawControlManager dcm, Base.Drawing.Color fillColor, PointD centroid, double rotation, bool bitmapNotScreen)
        {
            DrawPath drawnPathIn = this.GetContiguosPathFromLinesArcs(true);
            drawnPathIn.RotatePath(centroid, rotation);
            _entityList.SetPens(g);
            if (drawnPathIn.Count > 2)
            {
                DrawFilledPolygon(g, dcm, drawnPathIn, fillColor, bitmapNotScreen);
            }
        }

        /// <summary>
        /// Outlines the line-only path, rotated about centroid, as a polygon with the list's pen.
        /// Rotation and drawing are skipped for paths of 2 or fewer vertices.
        /// </summary>
        public void Draw(Base.Drawing.GraphicsObject g, DrawControlManager dcm, PointD centroid, double rotation, bool bitmapNotScreen)
        {
            _entityList.SetPens(g);
            DrawPath drawnPathIn = this.GetContiguosPathFromLinesArcs(true);
            if (drawnPathIn.Count > 2)
            {
                drawnPathIn.RotatePath(centroid, rotation);
                Base.Drawing.PointF[] pnts = new Base.Drawing.PointF[drawnPathIn.Count];
                for (int i = 0; i < drawnPathIn.Count; i++)
                {
                    pnts[i] = dcm.WorldToDeviceOrScreen(drawnPathIn.GetVertex(i), bitmapNotScreen);
                }
                DrawingToolsEx.DrawPolygon(g, this._entityList.GetPenIndex(dcm), pnts);

            }
        }

        /// <summary>
        /// Returns whether the caller should still draw the plain entities. The result is true when
        /// no fill applies (the layer is not a valid internal layer or has fewer than 3 segments)
        /// and false for a valid string that is not filled and closed. Otherwise it is whatever
        /// FillPolygon returns.
        /// </summary>
        private bool DrawFilled(Base.Drawing.GraphicsObject g, DrawControlManager dcm, bool bitmapNotScreen)
        {
            if (!IsValidInternalLayer() || this.VertexCount() < 3) { return true; }

            _entityList.SetPens(g);
            if (this.LayerFilled && this.IsValidInternalLayer() && this.IsClosedString())
            {
                // The path is built once with dcm.ScreenToWorldWidth(10), taken at the zoom of
                // that first draw. It is then reused until CreateInternalText disposes it.
                if (drawnPath == null)
                {
                    drawnPath = new DrawPath(this, this.LayerFilled, dcm.ScreenToWorldWidth(10), false);
                }

                if (drawnPath.Count > 2)
                {
                    // Colour order: the brush colour by default, white while plotting, and then,
                    // unless the fill type is negative, the RGB stored in the fill-colour
                    // attribute replaces either. White therefore survives only for negative fills
                    // on a plot.
                    Base.Drawing.Color fillColor = App.PgmSet.GetColourSettings.GetBaseColor(Base.MCColor.BrushColor);
                    string ltype = GetAttribute(MC_Constants.LAYER_FILLEDTYPE);
                    if (dcm.PlotActive) { fillColor = Base.Drawing.Color.White; }
                    if (!this.LayerFillNegative)
                    {
                        // The first three entries from GetRGB are used as red, green and blue.
                        int[] rgb = CStools.GetRGB(GetAttribute(MC_Constants.LAYER_FILLEDCOLOUR));
                        fillColor = Base.Drawing.Color.FromArgb(rgb[0], rgb[1], rgb[2]);
                    }

                    return DrawFilledPolygon(g, dcm, drawnPath, fillColor, bitmapNotScreen);
                }
            }
            return false;
        }

        /// <summary>
        /// Each vertex is rotated in world coordinates when the graphics object asks for it, then
        /// converted to device or screen points. The fill result is returned to the caller.
        /// </summary>
        private bool DrawFilledPolygon(Base.Drawing.GraphicsObject g, DrawControlManager dcm, DrawPath drawnPathIn, Base.Drawing.Color fillColor, bool bitmapNotScreen)
        {
            _entityList.SetPens(g);
            Base.Drawing.PointF[] pnts = new Base.Drawing.PointF[drawnPathIn.Count];
            for (int i = 0; i < drawnPathIn.Count; i++)
            {
                PointD ptd = drawnPathIn.GetVertex(i);
                double east = ptd.X;
                double north = ptd.Y;
                if (g.IsDrawRotateWorld) { g.RotateWorldCoordinates(ref east, ref north); }
                pnts[i] = dcm.WorldToDeviceOrScreen(east, north, bitmapNotScreen);
            }

            return DrawingToolsEx.FillPolygon(g, fillColor, pnts);
        }

        /// <summary>
        /// Returns true only when a smoothed curve was drawn; false sends the caller back to plain
        /// drawing. Smoothing needs the manager's permission, a non-triangle layer, and a valid
        /// internal string with no selection and at least 3 segments.
        /// </summary>
        private bool DrawSmooth(Base.Drawing.GraphicsObject g, DrawControlManager dcm, bool bitmapNotScreen)
        {
            _entityList.SetPens(g);
            if (!dcm.IsSmoothingOk) { return false; }
            if (MC_Constants.IsSystemLayerTriangles(this.LayerName)) { return false; }

            if (this.IsValidInternalLayer() && _entityList.SelectionCount == 0 && this.VertexCount() >= 3)
            {
                // If DrawFilled built the shared path first, that path is reused here without
                // averaging. When this method builds it, its segments are averaged.
                if (drawnPath == null)
                {
                    drawnPath = new DrawPath(this, true, this.LayerFilled, 1, false);
                    drawnPath.AverageSegments();
                }

                return _entityList.DrawCurve(g, dcm, drawnPath, bitmapNotScreen);
            }
            return false;
        }

        /// <summary>
        /// Draws the layer's lines as smoothed curves built in screen space. Returns false when
        /// smoothing is off, the layer is a triangle system layer or it holds more than 5000
        /// entities. Returns true whenever at least one cached path exists, and callers such as
        /// DrawFast then skip the plain entities, including any arcs, which this method never
        /// reads.
        /// </summary>
        public bool DrawSmoothContours(Base.Drawing.GraphicsObject g, DrawControlManager dcm, bool bitmapNotScreen)
        {
            if (MC_Constants.IsSystemLayerTriangles(this.LayerName)) { return false; }
            if (!dcm.IsSmoothingOk) { return false; }
            if (!dcm.PlotOrDrawSmoothContours) { return false; }
            if (_entityList.Count > 5000) { return false; }

            _entityList.SetPens(g);

            // A change of view id empties the cache, because the paths are held in device or
            // screen coordinates.
            if (dcm.LastViewID != LastContourDrawViewId)
            {
                this.DrawnContourPathsF.Clear();
                this.LastContourDrawViewId = dcm.LastViewID;
            }

            if (this.DrawnContourPathsF.Count == 0) // deferred ready for refresh
            {
                // Segments are converted to device or screen points. vertexHits counts how many
                // segment ends meet at each point and is passed to every path extraction.
                ArrayList segments = this.GetAllLinesOnlyToLineSegmentFArray(dcm, bitmapNotScreen);
                Dictionary<PointF, int> vertexHits = LineSegmentF.GetHitCountFromSegmentList(segments);
                // The loop ends only when GetPathFromEntitiesArray has removed every segment from
                // the list, so that method must consume at least one segment per call.
                while (segments.Count > 0)
                {

                    VectorPathFBase newPath =
                        VectorPathFBase.GetPathFromEntitiesArray(segments, vertexHits);

                    // Two-point paths are kept as straight pieces. Longer ones are copied using
                    // the averaging distance from GetBestAverageOfSegmentsForSmoothing. Paths with
                    // fewer than 2 points are dropped.
                    if (newPath.Count == 2)
                    {
                        newPath.TransferTemporaryObjects();
                        this.drawnPathsF.Add(newPath);
                    }
                    else if (newPath.Count > 2)
                    {
                        double firstdistance = newPath.GetBestAverageOfSegmentsForSmoothing();
                        newPath.TransferTemporaryObjects();

                        VectorPathFBase aPath = new VectorPathFBase();
                        this.drawnPathsF.Add(aPath);
                        aPath.CopyPath(newPath, firstdistance);
                        aPath.TransferTemporaryObjects();


                    }

                }//while

            }//if count == 0
            // Paths with more than 2 points are drawn as curves, closed when the path says so.
            // Two-point paths are drawn as plain lines.
            if (this.DrawnContourPathsF.Count > 0)
            {
                bool result = true;
                foreach (VectorPathFBase drawnPath in this.drawnPathsF.ToArray())
                {
                    if (drawnPath.Count > 2)
                    {
                        DrawingToolsEx.DrawCurve(g, dcm, _entityList.GetPenIndex(dcm), drawnPath.ToArray(), drawnPath.IsClosed);
                    }
                    else
                    {
                        PointF p1 = drawnPath.GetVertex(0);
                        PointF p2 = drawnPath.GetVertex(1);
                        DrawingToolsEx.DrawLineWorker(g, _entityList.GetPenIndex(dcm), p1.X, p1.Y, p2.X, p2.Y);
                    }
                }
                return result;
            }
            return false;
        }

        /// <summary>
        /// Packs the layer into a ListLayer record. The four point-plot flags are exported
        /// inverted, the attribute word is narrowed to ushort, and ValidLinetype is true for any
        /// non-zero linetype. CopyAttributes(ListLayer) reads the same fields back.
        /// </summary>
        public ListLayer GetListLayerData(string linetypename, bool offset)
        {
            return new ListLayer(ID, linetypename, offset)
            {
                LayerName = this.LayerName,
                Visible = this.IsVisible,
                Active = this.Active,
                Key = ID = ID,
                Colour = this.MCColour,
                Linetype = this.MCLinetype,
                Annotate = this.Annotate,
                Plot = this.MCPlot,
                Breakline = this.MCBreakline,
                Linewidth = this.MCLinewidth,
                LayerAttribute = (ushort)this.LayerAttribute,
                LayerColor = this.Colour,
                PlotPointNo = !this.NoPlotPointNo,
                PlotPointCross = !this.NoPlotPointCross,
                PlotPointHeight = !this.NoPlotPointHeight,
                PlotPointCode = !this.NoPlotPointCode,
                Frozen = this.LayerFrozen,
                ValidLinetype = (MCLinetype != 0)
            };
        }

        /// <summary>
        /// Same list as the three-argument overload, without polyline entries.
        /// </summary>
        public string[] GetProperties()
        {
            return GetProperties(false, null, null);
        }

        /// <summary>
        /// Returns an array containing properties of the selected entity.
        /// </summary>
        /// <param name="polyline">Flag indicating whether line is part of a polyline</param>
        /// <returns>Array containing properties of the selected entity.</returns>
        public string[] GetProperties(bool polyline, string type, string polyname)
        {
            // Builds alternating key and value strings. A layer named Roads with colour 3,
            // breakline, plot and annotate on, and no linestyle or flags yields name, Roads,
            // colour, 3, breakline, 1, plot, 1, annotation, 1.
            ArrayList properties = new ArrayList();

            properties.Add("name");
            properties.Add(this.LayerName.ToString());
            if (polyline)
            {
                properties.Add("polyline");
                properties.Add("1");
                properties.Add("polylinename");
                properties.Add(polyname);
                properties.Add("polylinetype");
                properties.Add(type);
            }
            properties.Add("colour");
            properties.Add(this.MCColour.ToString());

            if (dac != null && dac.MCDMng != null)
            {
                // Linestyles are looked up at MCLinetype - 1, so linetype 0 asks for index -1. The
                // entry is added only when a style comes back.
                MCsymbol mcl = dac.MCDMng.GetLinestyle(this.MCLinetype - 1);
                if (mcl != null)
                {
                    properties.Add("linestyle");
                    properties.Add(mcl.name);
                }
            }
            properties.Add("breakline");
            properties.Add(this.MCBreakline ? "1" : "0");
            properties.Add("plot");
            properties.Add(this.MCPlot ? "1" : "0");
            properties.Add("annotation");
            properties.Add(this.Annotate ? "1" : "0");
            // Point flags and the annotation flag appear only when set, always with the value "1".
            if (this.NoPlotPointCross)
            {
                properties.Add("noplotpointcross");
                properties.Add("1");
            }
            if (this.NoPlotPointCode)
            {
                properties.Add("noplotpointcode");
                properties.Add("1");
            }
            if (this.NoPlotPointHeight)
            {
                properties.Add("noplotpointheight");
                properties.Add("1");
            }
            if (this.NoPlotPointNo)
            {
                properties.Add("noplotpointnumber");
                properties.Add("1");
            }
            if (this.LayerAnnotation)
            {
                properties.Add("layerannotation");
                properties.Add("1");
            }
            // Copies the ArrayList into a string array in the same order.
            int i = 0;
            string[] ret = new string[properties.Count];

            foreach (string s in properties)
            {
                ret[i] = s;
                i++;
            }

            return ret;
        }//GetProperties

        /// <summary>
        /// System layers are left unsorted. Internal layers first get their segment order numbers
        /// from the codes through SetStartEndPoints; then the list is sorted with the internal
        /// flag.
        /// </summary>
        public void SortEntities()
        {
            if (SystemFlag) { return; }
            if (LayerInternal) //signals that this is an internal layer
            {
                SetStartEndPoints();
            }
            _entityList.Sort(LayerInternal);
        }//SortEntities

        /// <summary>
        /// An internal layer that fails IsValidInternalLayer(true) gets its name, type and polyline
        /// attributes written, with Table, Table and BASE for any that are blank. The base class
        /// always returns false there, so without an override every internal layer is written again
        /// on each audit.
        /// </summary>
        public void AuditEntities()
        {
            if (LayerInternal)
            {
                if (!IsValidInternalLayer(true))
                {
                    string[] values = new string[] {
                        GetAttribute(MC_Constants.LAYER_NAME),
                        GetAttribute(MC_Constants.LAYER_TYPE), 
                        GetAttribute(MC_Constants.LAYER_POLYLINE) };
                    if (string.IsNullOrEmpty(values[0])) { values[0] = "Table"; }
                    if (string.IsNullOrEmpty(values[1])) { values[1] = "Table"; }
                    if (string.IsNullOrEmpty(values[2])) { values[2] = "BASE"; }
                    // SetAttributes adds new texts and does not remove older ones with the same
                    // keys. GetAttribute returns the first match the list yields.
                    SetAttributes(values[0], values[1], values[2], "");
                }
            }
        }//AuditEntities

        /// <summary>
        /// Updates pens for linework only, not all pens.
        /// </summary>
        public void SetPenThickness(float penScale, bool dgs)
        {
            SetPenThickness(penScale, false, dgs);
        }

        /// <summary>
        /// Marks the layer as a guide: not plotted, not annotated, and counted by IsGuide instead
        /// of IsValidUserLayer.
        /// </summary>
        public void RejectLayer()
        {
            this.MCPlot = false;
            this.MCrejectthislayer = true;
            this.Annotate = false;
        }

        /// <summary>
        /// Both colours take the symbol colour, and every pen is updated.
        /// </summary>
        public void SetSymbolPen(Base.Drawing.Color col, float penScale, bool dgs)
        {
            this.Colour = col;
            this.Colour2 = col;
            SetPenThickness(penScale, true, dgs);
        }

        /// <summary>
        /// Picks a width multiplier, then sets the list's pens with width MClinewidth × penScale.
        /// With dgs and penScale 4 the multiplier is 3; with penScale 2 it is 1, even with dgs;
        /// with penScale 0.5 it is THIN_PEN_WIDTH × 0.5. A line width of 0.25 at penScale 2 gives a
        /// pen width of 0.5.
        /// </summary>
        public void SetPenThickness(float penScale, bool allpens, bool dgs)
        {
            float multiplier = CSconstants.THIN_PEN_WIDTH;
            if (dgs && penScale > 3)
            {
                multiplier = 3;
            }
            else if (penScale > 1)
            {
                multiplier = 1;
            }
            else { multiplier = multiplier * (float)penScale; }
            if (_entityList != null)
            {
                _entityList.SetPens(_Colour, this._Colour2, (float)(MClinewidth * penScale), multiplier, allpens);
            }
        }//setpenthickness


        /// <summary>
        /// Does nothing; the label passed in is ignored.
        /// </summary>
        public void Dump(string where) { }

        /// <summary>
        /// Method to allow copying of the intrinsic data of the layers
        /// including ID data, colour and so on for the data editing package
        /// </summary>
        /// <param name="data"></param>
        public void CopyAttributes(ListLayer data)
        {
            // ID is set first, which also pushes it into the entity list and may seed ParentID.
            // The whole attribute word is copied next, and the point-plot and frozen assignments
            // after it override those bits from the record's booleans.
            ID = data.ID;
            LayerName = data.LayerName;
            IsVisible = data.Visible;
            Active = data.Active;
            MCPlot = data.Plot;
            MCBreakline = data.Breakline;
            MCLinetype = data.Linetype;
            MCLinewidth = data.Linewidth;
            MCColour = data.Colour;
            LayerAttribute = (MC_Constants.LayerAttributeEnum)data.LayerAttribute;
            NoPlotPointCross = !data.PlotPointCross;
            NoPlotPointNo = !data.PlotPointNo;
            NoPlotPointHeight = !data.PlotPointHeight;
            NoPlotPointCode = !data.PlotPointCode;
            LayerFrozen = data.Frozen;
            Annotate = data.Annotate;
        }

        /// <summary>
        /// Copies display, plot and attribute settings, including the reject flag, but not the ID,
        /// name or active state.
        /// </summary>
        public void CopyAttributes(Layer data)
        {
            IsVisible = data.IsVisible;
            MCPlot = data.MCPlot;
            MCBreakline = data.MCBreakline;
            MCLinetype = data.MCLinetype;
            MCLinewidth = data.MCLinewidth;
            MCColour = data.MCColour;
            MCrejectthislayer = data.MCrejectthislayer;
            LayerAttribute = data.LayerAttribute;
            Annotate = data.Annotate;
        }

        //sets the MC layer colour action attribute - also set the Base color
        public void CopyAttributes(MClayer data)
        {
            int colour = 3;
            // A null record only resets the colour to the default index; all other settings stay
            // as they were.
            if (data != null)
            {
                MCLinetype = data.ltype;
                MCLinewidth = data.lwidth;
                // plot, on and breakline are stored as characters and read through
                // MCDtools.IsTrue. CopyAttributesTo writes them back as 'Y' or 'N'.
                MCPlot = MCDtools.IsTrue(data.plot);
                Annotate = data.annotate;
                IsVisible = MCDtools.IsTrue(data.on);
                MCBreakline = MCDtools.IsTrue(data.breakline);
                colour = data.colour;
                MCColour = colour;
                LayerAttribute = (MC_Constants.LayerAttributeEnum)data.attribute;
                MCrejectthislayer = data.RejectThisLayer;
            }
            else { MCColour = MC_Convert.GetDefaultRel3Colour(); }

        }//copy attributes

        /// <summary>
        /// Writes the stored name and the resolved LayerName separately, so for an internal layer
        /// the parent name is the polyline attribute.
        /// </summary>
        public void CopyAttributesTo(MClayer data)
        {
            data.name = this.LayerNameInternal;
            data.parentname = this.LayerName;
            data.colour = MCColour;
            data.ltype = MCLinetype;
            data.lwidth = MClinewidth;
            data.on = (IsVisible) ? 'Y' : 'N';
            data.plot = (MCplot) ? 'Y' : 'N';
            data.annotate = Annotate;
            data.breakline = (MCbreakline) ? 'Y' : 'N';
            data.attribute = (ushort)LayerAttribute;
            data.RejectThisLayer = this.MCrejectthislayer; 
        }

        /// <summary>
        /// Builds both colours from the index. System layers keep whatever colours they already
        /// have.
        /// </summary>
        private void LayerColour(int data)
        {
            if (!IsSystemLayer)
            {
                ListColour col = new ListColour(data);
                Colour = col.GetColour(data);
                Colour2 = col.GetColour(data);
            }
        }

        /// <summary>
        /// Returns 0 when there is no list.
        /// </summary>
        public int ResetRecentEntry()
        {
            if (_entityList != null)
            {
                return _entityList.ResetRecentEntry();
            }
            return 0;
        }

        public void UnSelectAll()
        {
            if (_entityList != null) { _entityList.UnSelectAll(); }
        }

        /// <summary>
        /// Re-attaches the layer and its entities to a drawing control. A layer with ID 0 gets the
        /// next id from the control's point store. When the control's NewToVersion50 flag is set,
        /// the attribute word is reset to AllowAll.
        /// </summary>
        public void ResetParentData(DrawAreaControl data)
        {
            dac = data;
            if(ID == 0)
            {
                ID = data.mcd.NextLayerId();
            }
            if (_entityList != null) { _entityList.ResetParentData(data); }
            if(data.NewToVersion50)
            {
                this.LayerAttribute = MC_Constants.LayerAttributeEnum.AllowAll;
            }
        }

        /// <summary>
        /// Clears the reject flag and makes the layer visible. Plot and annotate flags are left
        /// unchanged.
        /// </summary>
        public void SetAnnotationLayer()
        {
            this.MCrejectthislayer = false;
            this.IsVisible = true;
        }//setAnnotationLayer

        /// <summary>
        /// Hit-tests live, visible entities from the last in the list back to the first, so later
        /// entities are found first. With selectedObjects null the first hit is returned; otherwise
        /// every hit is added to the bag and null is returned.
        /// </summary>
        public Entity SnapToEntity(DrawControlManager dcmMng, Type type, EntitySelectionBag selectedObjects, SnapCriteria snap)
        {
            Entity[] entityArray = _entityList.GetAllEntities();
            for (int i = entityArray.Length - 1; i > -1; i--)
            {
                Entity obj = entityArray[i];
                if (obj != null && !obj.Deleted && obj.Visible)
                {
                    // With no type filter, hidden texts and locked images are also candidates,
                    // because the hidden and locked tests run only when their own type is
                    // requested.
                    if (type == null || obj.GetType() == type)
                    {
                        if (type != typeof(DrawText) || !((DrawText)obj).IsHidden)
                        {
                            // In console-only image mode, only console buttons and multi-touch
                            // images qualify. Otherwise locked images need snap.AllowLocked.
                            if (snap.ConsoleOnly && type == typeof(DrawImage))
                            {
                                DrawImage img = (DrawImage)obj;
                                if (img.GetImageType() != ImageType.ConsoleButton && !img.IsMultiTouch) { continue; }
                            }
                            else if (type == typeof(DrawImage))
                            {
                                if (((DrawImage)obj).IsLocked && !snap.AllowLocked) { continue; }
                            }
                            if (obj.HitTest(dcmMng) >= 0)
                            {
                                if (selectedObjects != null)
                                {
                                    selectedObjects.Add(obj);
                                }
                                else
                                {
                                    return obj;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Delegates to the entity list. Explode uses it to spot segments the target layer already
        /// holds.
        /// </summary>
        public bool ContainsLineOrArc(Entity obj)
        {
            return _entityList.ContainsLineOrArc(obj);
        }

        /// <summary>
        /// Uses the list's own selection count.
        /// </summary>
        public bool ContainsSelectedEntities()
        {
            return (_entityList.SelectionCount > 0);
        }

        /// <summary>
        /// Returns the first item's ID, or -1 for an empty layer.
        /// </summary>
        public Int64 GetFirstEntityId()
        {
            foreach (Entity ent in this.Items)
            {
                return ent.ID;
            }
            return -1;
        }

        public Entity GetFirstEntity()
        {
            foreach (Entity ent in this.Items)
            {
                return ent;
            }
            return null;
        }

        /// <summary>
        /// Writes the four basic attributes, then any fill data. A fill colour sets the filled flag
        /// and writes a plain colour text, an XML colour text (only when the fill type is empty or
        /// contains "positive") and an XML filled flag. A fill type is written both as plain text
        /// and as XML. The smooth flag is set on the layer but not stored as a text here.
        /// </summary>
        public void SetAttributes(string name, string type, string layer, string codes, string fillcolour, string filltype, bool smooth)
        {
            this.LayerSmooth = smooth;
            SetAttributes(name, type, layer, codes);

            if (!string.IsNullOrEmpty(fillcolour))
            {
                this.LayerFilled = true;
                CreateInternalText(MC_Constants.LAYER_FILLEDCOLOUR + fillcolour);
                if (string.IsNullOrEmpty(filltype) || (!string.IsNullOrEmpty(filltype) && filltype.ToLower().Contains("positive")))
                {
                    TextXML xml = new TextXML((int)CSconstants.KeyTypes.KeyFillColour, "Fill.RGB", fillcolour);
                    CreateInternalText(xml.GetStoredXMLData());
                }
                TextXML xml2 = new TextXML((int)CSconstants.KeyTypes.KeyFilledPolygon, "Filled", "true");
                CreateInternalText(xml2.GetStoredXMLData());
            }

            if (!string.IsNullOrEmpty(filltype))
            {
                CreateInternalText(MC_Constants.LAYER_FILLEDTYPE + filltype);
                TextXML xml = new TextXML((int)CSconstants.KeyTypes.KeyFillType, "Fill.Type", filltype);
                CreateInternalText(xml.GetStoredXMLData());
            }



        }

        /// <summary>
        /// Each attribute becomes a separate hidden text made of the key followed directly by the
        /// value. GetAttribute later finds it by that prefix.
        /// </summary>
        public void SetAttributes(string name, string type, string layer, string codes)
        {
            CreateInternalText(MC_Constants.LAYER_NAME + name);
            CreateInternalText(MC_Constants.LAYER_TYPE + type);
            CreateInternalText(MC_Constants.LAYER_POLYLINE + layer);
            CreateInternalText(MC_Constants.LAYER_CODES + codes);
        }

        /// <summary>
        /// Places the text at 0,0, hidden.
        /// </summary>
        public Entity CreateInternalText(string text)
        {
            return CreateInternalText(0, 0, text, false);
        }

        /// <summary>
        /// Places the text at the given position, hidden.
        /// </summary>
        public Entity CreateInternalText(double east, double north, string text)
        {
            return CreateInternalText(east, north, text, false);
        }

        /// <summary>
        /// Disposes the cached fill and smoothing path, which is rebuilt on the next draw. The new
        /// text uses height 2.5, rotation 90 and centred alignment, is hidden unless visible is
        /// true, and is added both to this layer and to the backing store.
        /// </summary>
        public Entity CreateInternalText(double east, double north, string text, bool visible)
        {
            if (this.drawnPath != null)
            {
                this.drawnPath.Dispose();
                this.drawnPath = null;
            }
            DrawText mct = new DrawText(dac, east, north, text, 2.5f, 90f, "Centre Centre");
            mct.SetFont(null, "", false, false, false, false);
            if (!visible) { mct.SetInvisible(); }
            mct.Invalidate(dac);
            mct.AddObjectToDrawingAndMC(this, true);
            return mct;
        }

        /// <summary>
        /// Copies only DrawText entities into this layer. Any other entity gives null, and nothing
        /// is added.
        /// </summary>
        public Entity CreateInternalText(Entity data)
        {
            if (data.GetType() == typeof(DrawText))
            {
                DrawText newEntity = new DrawText(dac, (DrawText)data);
                newEntity.AddObjectToDrawingAndMC(this, true);
                return newEntity;
            }
            return null;
        }

        /// <summary>
        /// Keeps only digits, '+', '-', dots and commas from the attribute text and parses the
        /// result with double.TryParse under the current culture. A missing attribute or failed
        /// parse gives 0. For "Width: 12m" the parsed string is "12".
        /// </summary>
        public double GetAttributeDouble(string key, int id)
        {
            string retText = GetAttribute(key, id);
            if (!string.IsNullOrEmpty(retText))
            {
                StringBuilder doubleNum = new StringBuilder();
                foreach (char chk in retText)
                {
                    if (char.IsDigit(chk) || chk == '+' || chk == '.' || chk == ',' || chk == '-')
                    {
                        doubleNum.Append(chk);
                    }
                }
                double ret = 0;
                if (double.TryParse(doubleNum.ToString(), out ret))
                {
                    return ret;
                }
            }

            return 0;
        }

        /// <summary>
        /// Full form, including the type.
        /// </summary>
        public string GetFullStringName() { return GetFullStringName(false); }

        /// <summary>
        /// Uses the name attribute when present, adding ": " and the type unless brief is set.
        /// Without a name it falls back to GetUniqueFullStringName. Name Kerb and type Line give
        /// "Kerb: Line".
        /// </summary>
        public string GetFullStringName(bool brief)
        {
            string name = GetAttribute(MC_Constants.LAYER_NAME);
            if (string.IsNullOrEmpty(name))
            {
                return GetUniqueFullStringName();
            }
            if (brief) { return name; }
            return name + ": " + GetAttribute(MC_Constants.LAYER_TYPE);
        }
        /// <summary>
        /// Builds a label from the internal name's text attribute, dropping a leading "000",
        /// together with the type and name attributes. With no name attribute the result is "type:
        /// internal"; otherwise it is "name: type (internal)".
        /// </summary>
        public string GetUniqueFullStringName()
        {
            string name = MC_Constants.GetTextAttribute(this.LayerNameInternal);
            if (name.StartsWith("000")) { name = name.Substring(3); }
            string type = GetAttribute(MC_Constants.LAYER_NAME);
            if (string.IsNullOrEmpty(type))
            {
                return GetAttribute(MC_Constants.LAYER_TYPE) + ": " + name;
            }
            return type + ": " + GetAttribute(MC_Constants.LAYER_TYPE) + " (" + name + ")";
        }

        /// <summary>
        /// Plain lookup with id 0.
        /// </summary>
        public string GetAttribute(string key)
        {
            return GetAttribute(key, 0);
        }

        /// <summary>
        /// Returns data from the first live text whose content starts with key. With id 0 it
        /// returns the display text. With a non-zero id, only TEXT_XML texts whose XML key equals
        /// id count. Returns null when nothing matches or the list is missing.
        /// </summary>
        public string GetAttribute(string key, int id)
        {
            if (_entityList != null)
            {
                foreach (Entity obj in _entityList.ToArray())
                {
                    if (obj != null && !obj.Deleted && obj.GetType() == typeof(DrawText))
                    {
                        DrawText txt = (DrawText)obj;
                        if (txt.TheText != null)
                        {
                            if (txt.TheText.StartsWith(key))
                            {
                                if (id != 0 && key == MC_Constants.TEXT_XML)
                                {
                                    TextXML xml = TextXML.GetTextXML(txt.TheText.Substring(key.Length));
                                    if (xml != null)
                                    {
                                        if (xml.KeyAsInt == id)
                                        {
                                            return xml.Dta;
                                        }
                                    }
                                }
                                else if (id == 0)
                                {
                                    return MC_Constants.GetDisplayText(txt.TheText, key);
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Plain write with id 0.
        /// </summary>
        public string SetAttribute(string key, string data)
        {
            return SetAttribute(key, data, 0);
        }

        /// <summary>
        /// Rewrites matching texts and saves each through the manager; always returns "". With id
        /// 0, every text that starts with key is rewritten, not just the first. With TEXT_XML and a
        /// non-zero id, only the XML entry with that key changes. A plain key with no match creates
        /// a new text, but an XML entry is never created here.
        /// </summary>
        public string SetAttribute(string key, string data, int id)
        {
            if (_entityList != null)
            {
                bool foundValid = false;
                foreach (Entity obj in _entityList.ToArray())
                {
                    if (obj != null && !obj.Deleted && obj.GetType() == typeof(DrawText) && !obj.Deleted)
                    {
                        DrawText txt = (DrawText)obj;
                        if (txt.TheText.StartsWith(key))
                        {
                            if (key == MC_Constants.TEXT_XML && id != 0)
                            {
                                TextXML xml = TextXML.GetTextXML(txt.TheText.Substring(key.Length));
                                if (xml != null)
                                {
                                    if (xml.KeyAsInt == id)
                                    {
                                        xml.Dta = data;
                                        txt.TheText = key + xml.GetXMLData();
                                        dac.MCDMng.UpdateText(txt);
                                    }
                                }
                            }
                            else if (id == 0)
                            {
                                txt.TheText = key + data;
                                foundValid = true;
                                dac.MCDMng.UpdateText(txt);
                            }
                        }
                    }
                }
                if (!foundValid && key != MC_Constants.TEXT_XML)
                {
                    CreateInternalText(key + data);
                }
            }
            return "";
        }

        /// <summary>
        /// Copies every live text that starts with key into newLayer, one line under another,
        /// starting one line below the position GetLastTextPosition gives for its XML texts. Line
        /// spacing is 3.5/1000 × TextScaleUp, so a scale of 1000 gives 3.5 units per line. Each
        /// copy is visible unless its source text is hidden.
        /// </summary>
        public void CopyAttributesTo(Layer newLayer, string key)
        {
            double east = 0;
            double north = 0;
            double floc = (double)(3.5f / 1000f) * App.PgmSet.TextScaleUp;
            newLayer.GetLastTextPosition(MC_Constants.TEXT_XML, ref east, ref north);
            north -= floc; //new line
            if (_entityList != null)
            {
                foreach (Entity obj in _entityList.ToArray())
                {
                    if (obj != null && !obj.Deleted && obj.GetType() == typeof(DrawText) && !obj.Deleted)
                    {
                        DrawText txt = (DrawText)obj;
                        if (txt.TheText.StartsWith(key))
                        {
                            newLayer.CreateInternalText(east, north, txt.TheText, !txt.IsHidden);
                            north -= floc; //new line
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes every matching text, with no exceptions.
        /// </summary>
        public void DeleteAllTextAttributes(string key)
        {
            DeleteAllTextAttributes(key, null);
        }

        /// <summary>
        /// Marks matching texts deleted and saves each change, skipping any whose ID is in
        /// existingIds. Pass null to delete them all.
        /// </summary>
        public void DeleteAllTextAttributes(string key, ArrayList existingIds)
        {
            if (_entityList != null)
            {
                foreach (Entity obj in _entityList.ToArray())
                {
                    if (obj != null && !obj.Deleted && obj.GetType() == typeof(DrawText) && !obj.Deleted)
                    {
                        DrawText txt = (DrawText)obj;
                        if (txt.TheText.StartsWith(key))
                        {
                            if (existingIds == null || (existingIds != null && !existingIds.Contains(txt.ID)))
                            {
                                txt.Deleted = true;
                                dac.MCDMng.UpdateText(txt);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Re-derives the filled, smooth, fill-colour and fill-type settings from the XML texts and
        /// brings the plain-text fill attributes into line with them. Table layers are skipped.
        /// Flags missing from the XML become false.
        /// </summary>
        public void SetAttributesFromTextAttributes()
        {
            if (IsTable()) { return; }
            if (_entityList != null)
            {
                DrawText txt = null;
                bool filled = false;
                // The plain attributes are read before the scan, so an old plain text can be
                // deleted when its XML counterpart no longer exists.
                string ff = this.GetAttribute(MC_Constants.LAYER_FILLEDCOLOUR);
                string fft = this.GetAttribute(MC_Constants.LAYER_FILLEDTYPE);
                string fillcol = null;
                string filltype = null;
                bool fillsmth = false;
                foreach (Entity obj in _entityList.ToArray())
                {
                    if (obj != null && !obj.Deleted && obj.GetType() == typeof(DrawText) && !obj.Deleted)
                    {
                        txt = (DrawText)obj;
                        if (txt.TheText.StartsWith(MC_Constants.TEXT_XML))
                        {
                            TextXML xml = TextXML.GetTextXML(txt.TheText.Substring(MC_Constants.TEXT_XML.Length));
                            if (xml != null)
                            {
                                if (xml.KeyAsInt == (int)CSconstants.KeyTypes.KeyFilledPolygon)
                                {
                                    filled = Utility.IsTrue(xml.Dta);
                                }
                                else if (xml.KeyAsInt == (int)CSconstants.KeyTypes.KeyFillColour)
                                {
                                    fillcol = xml.Dta;
                                }
                                else if (xml.KeyAsInt == (int)CSconstants.KeyTypes.KeyFillType)
                                {
                                    filltype = xml.Dta;
                                }
                                else if (xml.KeyAsInt == (int)CSconstants.KeyTypes.KeySmooth)
                                {
                                    fillsmth = Utility.IsTrue(xml.Dta);
                                }
                            }
                        }

                    }
                }
                this.LayerFilled = filled;
                this.LayerSmooth = fillsmth;
                // The plain colour text is deleted when only it exists, and set from the XML value
                // otherwise. The fill type follows the same rule below.
                if (!string.IsNullOrEmpty(fillcol) || !string.IsNullOrEmpty(ff))
                {
                    if (string.IsNullOrEmpty(fillcol))
                    {

                        DeleteTextAttributes(MC_Constants.LAYER_FILLEDCOLOUR, dac.MCDMng);
                    }
                    else
                    {
                        SetAttribute(MC_Constants.LAYER_FILLEDCOLOUR, fillcol);
                    }
                }
                if (!string.IsNullOrEmpty(filltype) || !string.IsNullOrEmpty(fft))
                {
                    if (string.IsNullOrEmpty(filltype))
                    {
                        DeleteTextAttributes(MC_Constants.LAYER_FILLEDTYPE, dac.MCDMng);
                    }
                    else
                    {
                        SetAttribute(MC_Constants.LAYER_FILLEDTYPE, filltype);
                    }
                }
            }
        }

        /// <summary>
        /// Writes edited table rows back to attribute texts. Each live row with a non-zero int id
        /// updates the matching text's XML name, data and key; the key goes through
        /// GetXmlKeyFromName unless the table is a polyline table. A visible cell containing "f" in
        /// any case hides the text, so "False" hides it and "True" shows it.
        /// </summary>
        public void SetAllTextAttributes(string key, System.Data.DataTable tdata,
            string idName, string attributeName, string contentName, string visibleName, string keyName,
            string tableType)
        {
            if (_entityList != null)
            {
                DrawText txt = null;
                foreach (System.Data.DataRow dr in tdata.Rows)
                {
                    // Rows whose id cell holds anything other than an int are skipped.
                    if (dr.RowState != System.Data.DataRowState.Deleted && dr[idName] != null && dr[idName].GetType() == typeof(int))
                    {
                        int id = (int)dr[idName];
                        if (id != 0)
                        {
                            foreach (Entity obj in _entityList.ToArray())
                            {
                                if (obj != null && !obj.Deleted && obj.GetType() == typeof(DrawText) && !obj.Deleted && obj.ID == id)
                                {
                                    txt = (DrawText)obj;
                                    if (txt.TheText.StartsWith(key))
                                    {
                                        TextXML xml = TextXML.GetTextXML(txt.TheText.Substring(key.Length));
                                        if (xml != null)
                                        {
                                            xml.Name = dr[attributeName].ToString();
                                            xml.Dta = dr[contentName].ToString();
                                            if (MC_Constants.IsPolylineTable(tableType))
                                            {
                                                xml.Key = dr[keyName].ToString();
                                            }
                                            else
                                            {
                                                xml.Key = CStools.GetXmlKeyFromName(dr[keyName].ToString());
                                            }
                                            txt.TheText = key + xml.GetXMLData();
                                        }
                                        if (dr[visibleName].ToString().ToLower().Contains("f")) { txt.SetInvisible(); }
                                        else { txt.SetVisible(); }
                                        dac.MCDMng.UpdateText(txt);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes the smallest east and the smallest north over XML texts independently, so the
        /// result need not be any one text's position. With no XML texts it stays at 9999999,
        /// 9999999.
        /// </summary>
        internal PointD GetTextTopLeftPoint()
        {
            PointD ret = new PointD(9999999, 9999999);
            foreach (DrawText txt in _entityList.GraphicsText)
            {
                if (txt.TheText.StartsWith(MC_Constants.TEXT_XML))
                {
                    if (txt.InsertEast < ret.X)
                    { ret.X = txt.InsertEast; }
                    if (txt.InsertNorth < ret.Y)
                    { ret.Y = txt.InsertNorth; }
                }
            }
            return ret;
        }

        /// <summary>
        /// Concatenates each text's edit string; returns null when the list is missing.
        /// </summary>
        public string GetAllTextAttributes(bool istable)
        {
            if (_entityList != null)
            {
                StringBuilder retSB = new StringBuilder();
                foreach (DrawText txt in _entityList.GraphicsText)
                {

                    retSB.Append(txt.GetAttributesForEdit(istable, false));
                }
                return retSB.ToString();
            }
            return null;
        }

        /// <summary>
        /// Like DeleteAllTextAttributes, but saves through the given manager, which must be
        /// non-null whenever a match is found.
        /// </summary>
        public void DeleteTextAttributes(string key, MCDManager mcd)
        {
            if (_entityList != null)
            {
                foreach (Entity obj in _entityList.ToArray())
                {
                    if (obj != null && !obj.Deleted && obj.GetType() == typeof(DrawText) && !obj.Deleted)
                    {
                        DrawText txt = (DrawText)obj;
                        if (txt.TheText.StartsWith(key))
                        {
                            txt.Deleted = true;
                            mcd.UpdateText(txt);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the secondary string as a comparison to all the entities held. If the string has been corrupted
        /// or does not accord to the actual layout, then the correct codes are derived from the layout of the
        /// entities in the layer and the layer string is updated to reflect the new order, overiding whatever has
        /// been in the string codes in the first place. So a string could theoretically be created without
        /// all the required entities set.
        /// </summary>
        public string GetVertexEntityTypes()
        {
            // Always rebuilds the codes from the entities and compares the result with the stored
            // codes.
            return GetVertexEntityTypes(true);
        }
        /// <summary>
        /// Returns codes rebuilt from entity order when the stored codes attribute is empty, or has
        /// a different length while the rebuilt string is non-empty. Otherwise it returns the
        /// stored codes, so a same-length but different stored string is kept. Lines always give
        /// Tool.LINE. An arc after the first segment gives Tool.CW when the previous end equals its
        /// point 2 (the next end is then point 0), else Tool.CCW.
        /// </summary>
        public string GetVertexEntityTypes(bool recreateIfDifferent)
        {
            string stringCodes = GetAttribute(MC_Constants.LAYER_CODES);
            if (recreateIfDifferent)
            {
                int eCnt = 0;
                uint toPt = 0;
                uint[] eptNos = new uint[2];
                char previousType = Tool.LINE;
                StringBuilder newTypes = new StringBuilder();
                if (_entityList != null)
                {
                    foreach (Entity obj in _entityList.ToArray())
                    {
                        if (obj != null && !obj.Deleted && !obj.Deleted)
                        {
                            // The first arc's code is deferred until the second segment is seen:
                            // if that segment starts at the arc's point 0 the arc gets Tool.CW,
                            // otherwise Tool.CCW. A layer whose only segment is an arc therefore
                            // rebuilds as an empty string.
                            if (eCnt == 1 && previousType != Tool.LINE)
                            {
                                if (obj.GetType() == typeof(DrawLine) || obj.GetType() == typeof(Draw2PointArc))
                                {
                                    if (obj.GetPointNo(0) == eptNos[0])
                                    {
                                        newTypes.Append(Tool.CW);
                                        toPt = eptNos[0];
                                    }
                                    else
                                    {
                                        newTypes.Append(Tool.CCW);
                                        toPt = eptNos[1];
                                    }
                                }
                            }
                            if (obj.GetType() == typeof(DrawLine))
                            {
                                newTypes.Append(Tool.LINE);
                                toPt = ((DrawLine)obj).GetPointNo(1);
                                eCnt++;
                            }
                            else if (obj.GetType() == typeof(Draw2PointArc))
                            {
                                if (eCnt == 0)
                                {
                                    previousType = Tool.CW;
                                    eptNos[0] = obj.GetPointNo(0);
                                    eptNos[1] = obj.GetPointNo(2);
                                }
                                else if (toPt == obj.GetPointNo(2))
                                {
                                    newTypes.Append(Tool.CW);
                                    toPt = obj.GetPointNo(0);
                                }
                                else
                                {
                                    newTypes.Append(Tool.CCW);
                                    toPt = obj.GetPointNo(2);
                                }
                                eCnt++;
                            }
                        }
                    }
                }
                if (string.IsNullOrEmpty(stringCodes) || ((newTypes.Length != stringCodes.Length) && newTypes.Length > 0))
                {
                    return newTypes.ToString();
                }
            }
            return stringCodes;
        }

        public void RemoveDeletedEntities()
        {
            if (_entityList != null)
            {
                _entityList.RemoveDeletedEntities();
            }
        }

        /// <summary>
        /// Shortest live line length, starting from 99999999. Arcs count only when the layer has no
        /// lines, and then the first arc's length is returned. With neither, the start value is
        /// returned.
        /// </summary>
        public double GetShortestLineLength()
        {
            int lineblock = 0;
            double v = 99999999d;
            foreach (Entity o in GetAllLinesOnlyArray())
            {
                if (o.GetType() == typeof(DrawLine))
                {
                    if (v > o.GetLength()) { v = o.GetLength(); }
                    lineblock++;
                }
            }

            //test for arcs - are only valid if the arc is the only entity

            if (lineblock == 0)
            {
                foreach (Entity o in GetAllLinesAndArcsArray())
                {
                    if (o.GetType() == typeof(Draw2PointArc))
                    {
                        return o.GetLength();
                    }
                }
            }

            return v;
        }

        /// <summary>
        /// Chains the layer's live lines and arcs into one path; noArcs is passed on to DrawPath.
        /// </summary>
        public DrawPath GetContiguosPathFromLinesArcs(bool noArcs)
        {
            return DrawPath.GetPathFromEntitiesArray(GetAllLinesAndArcsArray(), noArcs);
        }

        /// <summary>
        /// Replaces the layer's lines with filleted corners. The lines are chained into a path, a
        /// fillet arc of the given radius is added at each corner found, lines are drawn between
        /// successive arcs, and the original lines are removed from the store and disposed. Arcs
        /// already in the layer are not used.
        /// </summary>
        public void RadiusAllLines(ToolLine lineTool, Tool2PointArc arcTool, 
                                                        LayerManager layerMng, MCDManager mcdMng, double radius)
        {
            DrawPath mcp;
            int MAXARRAY = 3;
            MCfilept[] MCfilept = new MCfilept[MAXARRAY];  // (0, 1) are the two sold points and 3 is the end of the added array
            MCfilept toNoRadPt = null;

            double v1e, v1n, rade, radn, v2e, v2n;
            uint intptno = 0;
            PointW firstPoint = new PointW();
            uint lastptno = 0;
            PointW lastPoint = new PointW();

            // Only lines are chained. Their ids are kept so they can be removed once the new
            // entities exist.
            ArrayList lineData = GetAllLinesOnlyArray();  // fill the array
            ArrayList deletedIDs = new ArrayList();
            foreach (Entity ent in lineData) { deletedIDs.Add(ent.ID); }  // keep for deleting later
            mcp = DrawPath.GetPathFromEntitiesArray(lineData, false);

            NewEntityBase baseObj = new NewEntityBase(App.PgmSet);
            int maxValidCount = mcp.Count;

            bool isclosed = mcp.IsClosedCoordinates;
            // A closed path gets one extra pass whose third point is vertex 1 again, so the corner
            // where the path closes is filleted too. For vertices V0..V4 with V4 equal to V0, the
            // windows are (V0,V1,V2), (V1,V2,V3), (V2,V3,V4) and (V3,V4,V1), giving fillets at V1,
            // V2, V3 and V4.
            if (isclosed) { maxValidCount++; } // add an extra for closing the shape
            int tempcnt = 0;
            for (int i = 0; i < maxValidCount; i++)
            {
                if (i < mcp.Count)
                {
                    MCfilept[tempcnt] = mcdMng.GetFilePoint(mcp.GetVertexData(i));
                    if (i == 1) { toNoRadPt = MCfilept[tempcnt]; }
                }
                else
                {
                    MCfilept[tempcnt] = toNoRadPt;
                }
                tempcnt++;

                // With three points in hand the middle one is the corner; points holds the two
                // segments that share it.
                if (tempcnt == MAXARRAY)
                {
                    PointW[] points = new PointW[] {
                            MCfilept[0].GetPointW(),
                            MCfilept[1].GetPointW(),
                                MCfilept[1].GetPointW(),
                            MCfilept[2].GetPointW()
                    };

                    PointW rad1p = new PointW();
                    double dist1 = 0, ang1 = 0, bear1 = 0;
                    // When no fillet fits, the window moves on and no new entities are made for
                    // that corner.
                    if (GeometryTools.FilletBetweenTwoLines(radius, points, null, rad1p, ref dist1, ref ang1, ref bear1))
                    {

                        // The centre is found or added as a point coded CENT.
                        uint centptno = lineTool.FindAddNewWorldPoint(dac, layerMng, mcdMng, rad1p.e, rad1p.n, "CENT");

						v2e = rade = rad1p.e;
						v2n = radn = rad1p.n;
                        
                        // The tangent points come from stepping radius out from the centre along
                        // ang1 and along dist1, both returned by FilletBetweenTwoLines.
                        SurveyMaths.traverse(ang1, radius, ref v2e, ref v2n);

						v1e = rade;
						v1n = radn;

						SurveyMaths.traverse(dist1, radius, ref v1e, ref v1n);

						uint start = lineTool.FindAddNewWorldPoint(dac, layerMng, mcdMng, v1e, v1n, "");
						uint stop = lineTool.FindAddNewWorldPoint(dac, layerMng, mcdMng, v2e, v2n, "");
						PointW[] points2 = new PointW[3];
						points2[0] = new PointW(v1e, v1n);
						points2[1] = new PointW(v2e, v2n);
						points2[2] = new PointW(rade, radn);
						SurveyMaths.distance(points2[0], points2[1]);
						SurveyMaths.distance(points2[0], points2[2]);
						SurveyMaths.distance(points2[1], points2[2]);

                        uint[] ptNos = new uint[3] { start, stop, centptno };
                        arcTool.CreateNewArc(dac, layerMng, mcdMng, ptNos, points2, baseObj);

                        // The tangent point nearer the midpoint of the incoming segment is the
                        // arc's entry; the other is its exit.
                        PointW centmid = new PointW();
                        centmid.Copy(SurveyMaths.midpoint(points[0], points[1]));
                        double d1 = SurveyMaths.distance(points2[0], centmid),
                               d2 = SurveyMaths.distance(points2[1], centmid);

                        // The first arc stores its entry as the closing target and its exit as the
                        // last point. Each later arc gets a line from the previous exit to its own
                        // entry, and its exit becomes the new last point.
                        if (lastptno == 0)
                        {
                            if (d1 < d2)
                            {
                                intptno = ptNos[0];
                                firstPoint.Copy(points2[0]);
                                lastptno = ptNos[1];
                                lastPoint.Copy(points2[1]);
                            }
                            else
                            {
                                intptno = ptNos[1];
                                firstPoint.Copy(points2[1]);
                                lastptno = ptNos[0];
                                lastPoint.Copy(points2[0]);
                            }
                        }
                        else
                        {
                            if (d1 < d2)
                            {
                                lineTool.CreateNewLine(dac, layerMng, mcdMng, new uint[] { lastptno, ptNos[0] }, new PointW[] { lastPoint, points2[0] }, baseObj);
                                lastptno = ptNos[1];
                                lastPoint.Copy(points2[1]);
                            }
                            else
                            {
                                lineTool.CreateNewLine(dac, layerMng, mcdMng, new uint[] { lastptno, ptNos[1] }, new PointW[] { lastPoint, points2[1] }, baseObj);
                                lastptno = ptNos[0];
                                lastPoint.Copy(points2[0]);
                            }
                        }
                    }

                    // Slides the window one vertex along, keeping two points.
                    MCfilept[0] = MCfilept[1];
                    MCfilept[1] = MCfilept[2]; //will be the toNoRadPoint
                    tempcnt = 2;
                }//if enough data
            }//for 

            // Closed paths get a final line from the last exit back to the first arc's entry. Open
            // paths get no lines to their first or last vertex.
            if (isclosed && lastptno != 0)
            {
                lineTool.CreateNewLine(dac, layerMng, mcdMng, new uint[] { lastptno, intptno }, new PointW[] { lastPoint, firstPoint }, baseObj);
            }

            // The original lines are removed from the store's layer record. Their objects are
            // disposed when Final() returns true, and the layer's coordinates are then refreshed.
            MClayer lo = mcdMng.GetLayer(ID);
            if (lo != null)
            {
                foreach (long id in deletedIDs)
                {
                    lo.RemoveLine(id);
                    Entity obj = _entityList.GetEntityObjectByID(id);
                    if (obj != null)
                    {
                        if (obj.Final())
                        { obj.Dispose(); }
                    }
                } // delete entity objects - already removed from database
            }

            //redefine all the lines in the layer
            UpdateEntityCoordinates(mcdMng);
        }

        /// <summary>
        /// rotate all the points in the layer for symbols - careful - not for projects - may have other objects
        /// </summary>
        /// <param name="centre"></param>
        /// <param name="degrees"></param>
        public void RotateAllPoints(MCDManager mcdMng, PointD centre, double degrees)
        {
            // mcdMng.RotateAllPoints turns every point in the store, not only this layer's. Only
            // this layer's entities are refreshed afterwards.
            mcdMng.RotateAllPoints(centre, degrees);
            UpdateEntityCoordinates(mcdMng);
        }

        /// <summary>
        /// Does nothing when the angle is the same bearing as 0, such as 360. Otherwise it
        /// transforms each live entity with a rotation matrix about centre.
        /// </summary>
        public void RotateAllPoints(PointD centre, double degrees)
        {
            if (SurveyMaths.issamebearing(degrees, 0)) { return; }
            Base.MatrixManager matrix = Base.Platform.GetMatrixManager(centre.X, centre.Y, degrees, true);
#pragma warning disable
            foreach (Entity obj in _entityList.ToArray())
            {
                if (obj != null && !obj.Deleted) { obj.Transform(matrix); }
            }
#pragma warning restore
        }

        /// <summary>
        /// Transforms selected (or all) points, texts and images of a valid user layer and returns
        /// how many were changed; lines and arcs are not handled here. The caller shares
        /// pointsUpdated, so a point number used by several entities or layers is transformed only
        /// once.
        /// </summary>
        public int TransformSelectedObjects(MatrixManager matrix, MCDManager MCDMng, SortedList pointsUpdated, bool all, string jobFileName)
        {
            int cnt = 0;
            if (IsValidUserLayer)
            {
                foreach (Entity obj in _entityList.GraphicsListAllValid)
                {
                    if (obj != null && !obj.Deleted && (obj.Selected || all))
                    {
                        // Points change the stored file point, not the entity. Each point number
                        // is recorded before it is moved.
                        if (obj.GetType() == typeof(DrawPoint))
                        {
                            MCfilept pt = MCDMng.GetFilePoint(obj.GetPointNo(0));
                            if (pt != null && !pointsUpdated.ContainsKey(obj.GetPointNo(0)))
                            {
                                pointsUpdated.Add(obj.GetPointNo(0), true);
                                cnt++;
                                pt.Transform(matrix);
                                obj.Dirty = true;
                            }
                        }
                        else if (obj.GetType() == typeof(DrawText))
                        {
                            MCtext txt = MCDMng.GetText(ID, obj.ID);
                            if (txt != null)
                            {
                                cnt++;
                                txt.Transform(matrix);
                                obj.Dirty = true;
                            }
                        }
                        else if (obj.GetType() == typeof(DrawImage))
                        {
                            cnt++;
                            DrawImage img = (DrawImage)obj;
                            // The image is reloaded with rotation 0, then its rotation is restored
                            // before the matrix is applied and the image cache is cleared again.
                            // The moved image text is saved through the manager.
                            float temprot = img.Rotation;
                            img.Rotation = 0;
                            img.ClearImages(App.Images.Items());
                            string imagename = MCDtools.GetImageFileName(img.TheText);
                            img.SetPrimaryImage(App.Images.Items(), imagename, jobFileName);
                            img.Rotation = temprot;
                            img.Transform(matrix);
                            img.ClearImages(App.Images.Items());
                            MCDMng.UpdateMoveImageText(img);
                            obj.Dirty = true;
                        }
                    }
                }
            }
            return cnt;
        }

        /// <summary>
        /// Mirrors selected (or all) points, texts and images of a valid user layer across the line
        /// from–to, with the same once-per-point rule as TransformSelectedObjects. Arcs only swap
        /// their from and to point numbers, in both the store and the entity, and are not counted
        /// in the result.
        /// </summary>
        public int MirrorSelectedObjects(MCDManager MCDMng, SortedList pointsUpdated, bool all, PointD from, PointD to)
        {
            int cnt = 0;
            if (IsValidUserLayer)
            {
                foreach (Entity obj in _entityList.GraphicsListAllValid)
                {
                    if (obj != null && !obj.Deleted && (obj.Selected || all))
                    {
                        if (obj.GetType() == typeof(DrawPoint))
                        {
                            MCfilept pt = MCDMng.GetFilePoint(obj.GetPointNo(0));
                            if (pt != null && !pointsUpdated.ContainsKey(obj.GetPointNo(0)))
                            {
                                pointsUpdated.Add(obj.GetPointNo(0), true);
                                cnt++;
                                pt.Mirror(from, to);
                                obj.Dirty = true;
                            }
                        }
                        else if (obj.GetType() == typeof(DrawText))
                        {
                            MCtext txt = MCDMng.GetText(ID, obj.ID);
                            if (txt != null)
                            {
                                cnt++;
                                txt.Mirror(from, to);
                                obj.Dirty = true;
                            }
                        }
                        else if (obj.GetType() == typeof(DrawImage))
                        {
                            cnt++;
                            DrawImage img = (DrawImage)obj;
                            img.Mirror(from, to);
                            MCDMng.UpdateMoveImageText(img);
                            obj.Dirty = true;
                        }
                        else if (obj.GetType() == typeof(Draw2PointArc))
                        {
                            MCarc mcarc = MCDMng.GetArc(ID, obj.ID);
                            if (mcarc != null)
                            {
                                uint tempPointId = mcarc.from;
                                mcarc.from = mcarc.topt;
                                mcarc.topt = tempPointId;
                                tempPointId = obj.GetPointNo(0);
                                obj.SetPointNo(0, obj.GetPointNo(2));
                                obj.SetPointNo(2, tempPointId);
                            }
                        }
                    }
                }
            }
            return cnt;
        }

        /// <summary>
        /// Refreshes each live entity's first three coordinates from the point store. Missing or
        /// invalid points leave the old coordinate in place.
        /// </summary>
        public void UpdateEntityCoordinates(MCDManager mcdMng)
        {
            if (_entityList != null)
            {
                MCfilept mcp1 = null;
                MCfilept mcp2 = null;
                MCfilept mcp3 = null;
                foreach (Entity obj in _entityList.ToArray())
                {
                    if (obj != null && !obj.Deleted && !obj.Deleted)
                    {
                        int pointsCnt = obj.GetPointCount();
                        if (pointsCnt > 0)
                        {
                            mcp1 = mcdMng.GetFilePoint(obj.GetPointNo(0));
                            if (mcp1 != null)
                            { if (mcp1.IsValid()) { obj.AddPoint(0, mcp1.GetPointD()); } }
                        }
                        if (pointsCnt > 1)
                        {
                            mcp2 = mcdMng.GetFilePoint(obj.GetPointNo(1));
                            if (mcp2 != null)
                            { if (mcp2.IsValid()) { obj.AddPoint(1, mcp2.GetPointD()); } }
                        }
                        if (pointsCnt > 2)
                        {
                            mcp3 = mcdMng.GetFilePoint(obj.GetPointNo(2));
                            if (mcp3 != null)
                            { if (mcp3.IsValid()) { obj.AddPoint(2, mcp3.GetPointD()); } }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Marks every live entity deleted and purges the store once if any were marked. Then it
        /// hides the layer and marks it deleted; these layer flags change even when the list is
        /// missing.
        /// </summary>
        public void DeleteEntities(LayerManager layerMng, MCDManager mcdMng)
        {
            bool deletedAny = false;
            if (_entityList != null)
            {
                foreach (Entity obj in _entityList.ToArray())
                {
                    if (obj != null && !obj.Deleted && !obj.Deleted)
                    {
                        obj.Deleted = true;
                        deletedAny = true;
                    }
                }
                if (deletedAny) { mcdMng.RemoveDeletedEntities(layerMng, true); }
            }
            IsVisible = false;
            Deleted = true;
        }

        /// <summary>
        /// Moves the layer's content into the layer at ParentID and deletes this one. Hidden or
        /// invisible texts are deleted, and points move across. A line or arc that the target
        /// already holds is deleted rather than moved. Always returns true.
        /// </summary>
        public bool Explode(LayerManager layerMng, MCDManager mcdMng)
        {
            int secondLayerIndex = layerMng.LayerIndex(ParentID);
            if (_entityList != null)
            {
                foreach (Entity obj in _entityList.ToArray())
                {
                    if (obj != null && !obj.Deleted)
                    {
                        if (obj.GetType() == typeof(DrawText) && !obj.Deleted)
                        {
                            DrawText txt = (DrawText)obj;
                            if (!txt.Visible || txt.IsHidden)
                            {
                                txt.Deleted = true;
                            }
                        }
                        if (!obj.Deleted)
                        {
                            if (obj.GetType() == typeof(DrawPoint))
                            {
                                mcdMng.ChangeLayer(layerMng, obj, secondLayerIndex, false, false, false);
                            }
                            else // remove internal polylines
                            {
                                Layer secondNewLayer = layerMng.GetEntityLayerByIndex(secondLayerIndex);
                                if (secondNewLayer != null && secondNewLayer.ContainsLineOrArc(obj))
                                {
                                    obj.Deleted = true;
                                }
                                else
                                {
                                    mcdMng.ChangeLayer(layerMng, obj, secondLayerIndex, false, false);
                                }
                            }
                        }
                    }
                }//foreach entity in original layer
                mcdMng.RemoveDeletedEntities(layerMng, true);
            }
            IsVisible = false;
            Deleted = true;
            return true;
        }//explode

        /// <summary>
        /// Requires both the internal flag and a stored name that MC_Constants.IsPolyline accepts.
        /// </summary>
        public bool IsInternalLayer()
        {
            if (!LayerInternal) { return false; }
            if (MC_Constants.IsPolyline(LayerNameInternal)) { return true; }
            return false;
        }//IsInternalLayer

        /// <summary>
        /// Plain layers are never valid internal layers. Subclasses can override the flag form to
        /// enable polyline export, filling, smoothing and auditing.
        /// </summary>
        public virtual bool IsValidInternalLayer()
        {
            return IsValidInternalLayer(false);
        }

        /// <summary>
        /// mustHaveName is ignored here; AuditEntities passes true.
        /// </summary>
        public virtual bool IsValidInternalLayer(bool mustHaveName)
        {
            return false;
        }

        /// <summary>
        /// Decided by the type attribute. SetAttributesFromTextAttributes skips table layers.
        /// </summary>
        public bool IsTable()
        {
            return MC_Constants.IsPolylineTable(GetAttribute(MC_Constants.LAYER_TYPE));
        }

        /// <summary>
        /// Tries to get a decent position for text positioning, but just gets the next position
        /// below the midpoint of two internal entity ends.
        /// </summary>
        public void GetLastTextPosition(string key, ref double east, ref double north)
        {
            // Picks a position for a new attribute text. If key is given and visible texts start
            // with it, returns the largest east and smallest north among them. Otherwise returns
            // the mean of line ends and arc end points: for a line (0,0)–(10,0) and an arc from
            // (10,0) to (10,10) with a valid centre, the sums are 30 and 10 over 4 points, giving
            // (7.5, 2.5).
            east = -9999999.99; north = 9999999.99;
            if (_entityList != null)
            {
                bool foundPosition = false;
                if (!string.IsNullOrEmpty(key))
                {
                    foreach (Entity obj in _entityList.ToArray())
                    {
                        if (obj != null && !obj.Deleted && obj.GetType() == typeof(DrawText) && !obj.Deleted)
                        {
                            DrawText txt = (DrawText)obj;
                            if (txt.TheText.StartsWith(key) && txt.Visible)
                            {
                                PointW p = new PointW(txt.InsertEast, txt.InsertNorth);
                                if (p.e > east) { east = p.e; }
                                if (p.n < north) { north = p.n; }
                                foundPosition = true;
                            }
                        }
                    }
                }
                if (!foundPosition)
                {
                    MCfilept mcp1p = null;
                    MCfilept mcp2p = null;
                    MCfilept mcp3p = null;

                    // With no line or arc, 0,0 is returned. A missing list leaves the start values
                    // -9999999.99 and 9999999.99.
                    east = 0; north = 0;
                    double cnt = 0;

                    foreach (Entity obj in _entityList.ToArray())
                    {
                        int pcnt = 0;
                        {
                            if (obj != null && !obj.Deleted && !obj.Deleted)
                            {
                                if (obj.GetType() == typeof(DrawLine))
                                {
                                    DrawLine line = (DrawLine)obj;
                                    mcp1p = this.dac.mcd.GetFilePoint(line.GetPointNo(0));
                                    if (mcp1p != null) { if (mcp1p.IsValid()) { pcnt++; } }
                                    mcp2p = this.dac.mcd.GetFilePoint(line.GetPointNo(1));
                                    if (mcp2p != null) { if (mcp2p.IsValid()) { pcnt++; } }
                                    if (pcnt == 2)
                                    {
                                        east = east + mcp1p.east; east = east + mcp2p.east;
                                        north = north + mcp1p.north; north = north + mcp2p.north;
                                        cnt = cnt + pcnt;
                                    }
                                }
                                else if (obj.GetType() == typeof(Draw2PointArc))
                                {
                                    Draw2PointArc draw2Point = (Draw2PointArc)obj;
                                    mcp1p = this.dac.mcd.GetFilePoint(draw2Point.GetPointNo(0));
                                    if (mcp1p != null) { if (mcp1p.IsValid()) { pcnt++; } }
                                    mcp3p = this.dac.mcd.GetFilePoint(draw2Point.GetPointNo(1));
                                    if (mcp3p != null) { if (mcp3p.IsValid()) { pcnt++; } }//take the middle ground
                                    mcp2p = this.dac.mcd.GetFilePoint(draw2Point.GetPointNo(2));
                                    if (mcp2p != null) { if (mcp2p.IsValid()) { pcnt++; } }

                                    // All three arc points must be valid, but only the two ends
                                    // are summed, hence pcnt - 1.
                                    if (pcnt == 3)
                                    {
                                        east = east + mcp1p.east; ;
                                        east = east + mcp2p.east;
                                        north = north + mcp1p.north;
                                        north = north + mcp2p.north;
                                        cnt = cnt + pcnt -1;
                                    }//two of three points are needed
                                }
                            }
                        }
                    }

                    if (cnt > 0)
                    {
                        east = east / cnt;
                        north = north / cnt;
                    }
                }
            }
        }//get last text

        /// <summary>
        /// Numbers segments by their position in the codes: for code i, the first unnumbered entity
        /// of the matching kind gets ZOrder i + 1, with lines for Tool.LINE and arcs for any other
        /// code. Only entities with ZOrder 0 are considered, so callers reset them first, as
        /// ReverseString does. With codes Tool.LINE, Tool.CW, Tool.LINE and entities arc, line1,
        /// line2, line1 gets 1, the arc 2 and line2 3.
        /// </summary>
        public void SetStartEndPoints()
        {
            string types = GetVertexEntityTypes();
            if (_entityList != null && !string.IsNullOrEmpty(types) && types.Length > 0)
            {
                for (int i = 0; i < types.ToCharArray().Length; i++)
                {
                    foreach (Entity obj in _entityList.ToArray())
                    {
                        if (obj != null && !obj.Deleted && !obj.Deleted && obj.ZOrder == 0)
                        {
                            if (obj.GetType() == typeof(DrawLine))
                            {
                                if (types.ToCharArray()[i] != Tool.LINE) { continue; }
                                obj.ZOrder = i + 1;
                                break;
                            }
                            else if (obj.GetType() == typeof(Draw2PointArc))
                            {
                                if (types.ToCharArray()[i] != Tool.LINE)
                                {
                                    obj.ZOrder = i + 1;
                                    break;
                                }
                            }
                        }
                    }
                }//for
            }//if not null
        }//setstart end points

        /// <summary>
        /// Lines only, converted to device or screen points, for contour smoothing.
        /// </summary>
        public ArrayList GetAllLinesOnlyToLineSegmentFArray(DrawControlManager dcm, bool BitmapNotScreen)
        {
            ArrayList segments = new ArrayList();

            foreach (Entity obj in _entityList.ToArray())
            {
                if (obj != null && !obj.Deleted && obj.GetType() == typeof(DrawLine))
                {
                    segments.Add(
                       new LineSegmentF(
                           dcm.WorldToDeviceOrScreen(obj.GetPointD(Tool.LINE_FROM), BitmapNotScreen),
                           dcm.WorldToDeviceOrScreen(obj.GetPointD(Tool.LINE_TO), BitmapNotScreen)

                    ));
                }
            }
            return segments;
        }

        /// <summary>
        /// Live lines only, in list order; arcs are excluded.
        /// </summary>
        public ArrayList GetAllLinesOnlyArray()
        {
            ArrayList newArray = new ArrayList();
            foreach (Entity obj in _entityList.ToArray())
            {
                if (obj != null && !obj.Deleted && obj.GetType() == typeof(DrawLine))
                {
                    newArray.Add(obj);
                }
            }

            return newArray;
        }

        /// <summary>
        /// Live lines and arcs in list order, used by GetContiguosPathFromLinesArcs and
        /// GetShortestLineLength.
        /// </summary>
        public ArrayList GetAllLinesAndArcsArray()
        {
            ArrayList newArray = new ArrayList();
            foreach (Entity obj in _entityList.ToArray())
            {
                if (obj != null && !obj.Deleted)
                {
                    if (obj.GetType() == typeof(DrawLine) || obj.GetType() == typeof(Draw2PointArc))
                    {
                        newArray.Add(obj);
                    }
                }
            }

            return newArray;
        }//GetallLinesAndArcsArray

        /// <summary>
        /// Returns the vertex sequence from GetStartEndPoints: the first start, then each segment's
        /// end, so a closed string repeats its first point at the end.
        /// </summary>
        public UInt32[] GetAllPointsArray()
        {
            ArrayList pointVertices = new ArrayList(64);
            UInt32 startPoint = 0;
            UInt32 endPoint = 0;
            this.GetStartEndPoints(false, ref startPoint, ref endPoint, pointVertices);

            UInt32[] ret = new UInt32[pointVertices.Count];
            int icnt = 0;
            foreach (UInt32 u in pointVertices) { ret[icnt++] = u; }
            return ret;
        }

        /// <summary>
        /// Returns "start - end", or "null" when the layer has no codes.
        /// </summary>
        public string GetStartEndPoints()
        {
            uint start = 0;
            uint end = 0;
            return GetStartEndPoints(false, ref start, ref end);
        }

        /// <summary>
        /// Returns every segment start, arc centres in brackets, and the final end.
        /// </summary>
        public string GetAllStartEndPoints()
        {
            uint start = 0;
            uint end = 0;
            return GetStartEndPoints(true, ref start, ref end);
        }

        /// <summary>
        /// Closed when the first start equals the last end. A layer with no codes leaves both at 0
        /// and so also reports closed.
        /// </summary>
        public bool IsClosedString()
        {
            UInt32 start = 0;
            UInt32 end = 0;
            this.GetStartEndPoints(true, ref start, ref end);
            return (start == end);
        }

        /// <summary>
        /// Uses the start found by GetStartEndPoints, which stays 0 for a layer without codes.
        /// </summary>
        public bool IsStartPoint(uint point)
        {
            UInt32 start = 0;
            UInt32 end = 0;
            this.GetStartEndPoints(true, ref start, ref end);
            return (point == start);
        }

        public bool IsEndPoint(uint point)
        {
            UInt32 start = 0;
            UInt32 end = 0;
            this.GetStartEndPoints(true, ref start, ref end);
            return (point == end);
        }

        /// <summary>
        /// Overload that collects no vertex list.
        /// </summary>
        public string GetStartEndPoints(bool all, ref uint start, ref uint end)
        {
            return GetStartEndPoints(all, ref start, ref end, null);
        }

        /// <summary>
        /// Returns the start, then each segment end. With none found, the result is a single
        /// element holding 0 rather than an empty array.
        /// </summary>
        public UInt32[] GetVertexPoints()
        {
            ArrayList vertexPointData = new ArrayList();
            ArrayList centrePointData = new ArrayList();
            this.GetVertexPoints(vertexPointData, centrePointData);

            if (vertexPointData.Count > 0)
            {
                UInt32[] ret = new UInt32[vertexPointData.Count];
                int icnt = 0;
                foreach (UInt32 vtx in vertexPointData)
                {
                    ret[icnt++] = vtx;
                }
                return ret;
            }
            return new UInt32[1];
        }//Get vertex points

        public bool IsBrokenString()
        {
            string types = GetVertexEntityTypes();
            if (_entityList != null && !string.IsNullOrEmpty(types) && types.Length > 0)
            {
                uint frome1 = 0;
                uint fromn1 = 0;
                uint frome2 = 0;
                uint fromn2 = 0;
                uint frome1s = 0;
                uint fromn1s = 0;

                int acnt = 0;
                foreach (Entity obj in _entityList.ToArray())
                {
                    if (obj != null && !obj.Deleted)
                    {
                        // The previous segment's ends are saved before this entity overwrites
                        // them. Texts leave them unchanged, so the check below passes for texts.
                        frome1s = frome2;
                        fromn1s = fromn2;

                        if (obj.GetType() == typeof(DrawLine))
                        {
                            if (acnt < types.Length)
                            {
                                if (frome1 == 0)
                                {
                                    frome1 = obj.GetPointNo(0);
                                    fromn1 = obj.GetPointNo(1);
                                }
                                else
                                {
                                    frome2 = obj.GetPointNo(0);
                                    fromn2 = obj.GetPointNo(1);
                                }
                                acnt++;
                            }
                        }
                        else if (obj.GetType() == typeof(Draw2PointArc))
                        {
                            if (acnt < types.Length)
                            {
                                if (types[acnt] == '3')
                                {
                                    if (frome1 == 0)
                                    {
                                        frome1 = obj.GetPointNo(2);
                                        fromn1 = obj.GetPointNo(0);
                                    }
                                    else
                                    {
                                        frome2 = obj.GetPointNo(2);
                                        fromn2 = obj.GetPointNo(0);
                                    }
                                }
                                else
                                {
                                    if (frome1 == 0)
                                    {
                                        frome1 = obj.GetPointNo(0);
                                        fromn1 = obj.GetPointNo(2);
                                    }
                                    else
                                    {
                                        frome2 = obj.GetPointNo(0);
                                        fromn2 = obj.GetPointNo(2);
                                    }
                                }
                                acnt++;
                            }
                        }
                        if (acnt > 1)
                        {
                            if (frome2 != frome1s && fromn2 != frome1s &&
                                frome2 != fromn1s && fromn2 != fromn1s)
                            {
                                return true;
                            }
                        }
                        else
                        {
                            // After the first segment its ends are copied, so the second segment
                            // compares against them.
                            frome2 = frome1; //initialize for next iteration
                            fromn2 = fromn1; //ditto
                        }
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Gets an array listing of all the points in the string and the arcs using the points.
        /// the centre point is returned for support work only.
        /// </summary>
        /// <param name="vertexPointData">The array of points discovered</param>
        /// <param name="centrePointData">The list of centre arcs discovered</param>
        /// <returns></returns>
        public string GetVertexPoints(ArrayList vertexPointData, ArrayList centrePointData)
        {
            // Fills vertexPointData with the string's start and each segment's end in string
            // order, and centrePointData with each arc centre. Arcs with code '3' run from point 2
            // to point 0. Returns the codes used. Segments past the number of codes are ignored.
            string types = GetVertexEntityTypes();
            if (_entityList != null && !string.IsNullOrEmpty(types) && types.Length > 0)
            {
                uint start = 0;
                int acnt = 0;

                foreach (Entity obj in _entityList.ToArray())
                {
                    if (obj != null && !obj.Deleted)
                    {
                        if (obj.GetType() == typeof(DrawLine))
                        {
                            if (acnt < types.Length)
                            {
                                if (start == 0)
                                {
                                    start = obj.GetPointNo(0);
                                    vertexPointData.Add(obj.GetPointNo(0));
                                }
                                vertexPointData.Add(obj.GetPointNo(1));
                                acnt++;
                            }
                        }
                        else if (obj.GetType() == typeof(Draw2PointArc))
                        {
                            if (acnt < types.Length)
                            {
                                if (types[acnt] == '3')
                                {
                                    if (start == 0)
                                    {
                                        start = obj.GetPointNo(2);
                                        vertexPointData.Add(obj.GetPointNo(2));
                                    }
                                    centrePointData.Add(obj.GetPointNo(1));
                                    vertexPointData.Add(obj.GetPointNo(0));
                                }
                                else
                                {
                                    if (start == 0)
                                    {
                                        start = obj.GetPointNo(0);
                                        vertexPointData.Add(obj.GetPointNo(0));
                                    }
                                    centrePointData.Add(obj.GetPointNo(1));
                                    vertexPointData.Add(obj.GetPointNo(2));
                                }
                                acnt++;
                            }
                        }
                    }
                }
            }
            return types;
        }//getvertexpoints

        /// <summary>
        /// Gets the start and end addresses of the layer.
        /// </summary>
        /// <param name="all">Create a list based on the entities in the layer.</param>
        /// <param name="start">The starting point for the layer.</param>
        /// <param name="end">The end point of the layer.</param>
        /// <returns></returns>
        private string GetStartEndPoints(bool all, ref uint start, ref uint end, ArrayList pointData)
        {
            string types = GetVertexEntityTypes();
            StringBuilder points = new StringBuilder();
            if (_entityList != null && !string.IsNullOrEmpty(types) && types.Length > 0)
            {
                uint tempStart = 0;
                uint tempEnd = 0;
                int acnt = 0;

                foreach (Entity obj in _entityList.ToArray())
                {
                    if (obj != null && !obj.Deleted && !obj.Deleted)
                    {
                        if (obj.GetType() == typeof(DrawLine))
                        {
                            if (tempStart == 0)
                            {
                                tempStart = obj.GetPointNo(0);
                                if (pointData != null)
                                { pointData.Add(obj.GetPointNo(0)); }
                            }
                            tempEnd = obj.GetPointNo(1);
                            if (pointData != null)
                            { pointData.Add(obj.GetPointNo(1)); }

                            points.Append(obj.GetPointNo(0).ToString() + ", ");
                            acnt++;
                        }
                        else if (obj.GetType() == typeof(Draw2PointArc))
                        {
                            if (acnt < types.Length)
                            {
                                if (types[acnt] == '3')
                                {
                                    if (tempStart == 0)
                                    {
                                        tempStart = obj.GetPointNo(2);
                                        if (pointData != null)
                                        { pointData.Add(obj.GetPointNo(2)); }
                                    }
                                    tempEnd = obj.GetPointNo(0);
                                    if (pointData != null)
                                    { pointData.Add(obj.GetPointNo(0)); }

                                    points.Append(obj.GetPointNo(2).ToString() + ", ");
                                    points.Append("(" + obj.GetPointNo(1).ToString() + "), ");
                                }
                                else
                                {
                                    if (tempStart == 0)
                                    {
                                        tempStart = obj.GetPointNo(0);
                                        if (pointData != null)
                                        { pointData.Add(obj.GetPointNo(0)); }
                                    }
                                    tempEnd = obj.GetPointNo(2);
                                    if (pointData != null)
                                    { pointData.Add(obj.GetPointNo(2)); }

                                    points.Append(obj.GetPointNo(0).ToString() + ", ");
                                    points.Append("(" + obj.GetPointNo(1).ToString() + "), ");
                                }
                                acnt++;
                            }
                        }
                    }
                }
                start = tempStart;
                end = tempEnd;
                if (all) { return points.ToString() + tempEnd.ToString(); }
                return string.Format("{0} - {1}", tempStart, tempEnd);
            }
            return "null";
        }

        /// <summary>
        /// Returns a distance along the string based on proximity of a position to it. 
        /// </summary>
        /// <param name="cure">The point to search</param>
        /// <param name="curn">The point to search</param>
        /// <param name="fromCutLength">The closest distance from the "start" of the vertices that are closest</param>
        /// <param name="toCutLength">The closest distance from "the end" of the vertices that are closest</param>
        /// <param name="brg">The bearing from the closest vertex to the cutpoint</param>
        /// <param name="fromStart">The distance back from the actual start</param>
        /// <param name="toEnd">The distance to the end from the actual end</param>
        /// <returns>The actual perpendicular distance from the nearest line segment to the searched point</returns>
        public double PerpendicularOffset(double cure, double curn, 
                                                    ref double fromCutLength, ref double toCutLength, ref double brg,
                                                    ref double fromStart, ref double toEnd)
        {
            // Finds the nearest segment through FindClosestVertexPair, measures the perpendicular
            // offset to it and turns the foot into chainages along the string. fromStart is the
            // length up to the segment's first vertex plus fromCutLength, and toEnd is the full
            // length less fromStart. With a string of 100, a vertex at 40 and a cut 5 along,
            // fromStart is 45 and toEnd 55. brg is set only for lines.
            double perpDist = 0; // ret.. set at the beginning for clarity
            bool reversed = false; // for cnt < 0 as arc

            fromCutLength = 0;
            toCutLength = 0;
            brg = 0;
            fromStart = 0;
            toEnd = 0; //length from cutpoint (of the perpoffs) to the end of the vertices


            uint[] chainVertices = FindClosestVertexPair(cure, curn);

            if (chainVertices != null)
            {
                // A zero in either vertex leaves every output at 0.
                if (chainVertices[0] != 0 && chainVertices[1] != 0)
                {
                    Entity obj = _entityList.FindLineArcEntity(chainVertices[0], chainVertices[1]);
                    if (obj != null)
                    {
                        MCfilept mcp1, mcp2, mcp3;
                        mcp1 = null;
                        mcp2 = null;
                        mcp3 = null;

                        if (obj.GetMCPointVertices(ref mcp1, ref mcp2, ref mcp3))
                        {
                            if (mcp3 == null)
                            {
                                //line segment
                                perpDist = GeometryTools.PerpendicularOffset(cure, curn, mcp1, mcp2, ref fromCutLength, ref toCutLength, ref brg);
                            }
                            else
                            {
                                // The arc counts as reversed when the first vertex found is not
                                // its first stored point. In that case toCutLength is used for
                                // fromStart.
                                reversed = !(chainVertices[0] == mcp1.ptno);

                                double basisEast = 0, basisNorth = 0;
                                perpDist = GeometryTools.PerpendicularOffsetArc(cure, curn, mcp1, mcp2, mcp3, ref fromCutLength, ref toCutLength, ref basisEast, ref basisNorth);
                            }
                        }
                    }
                    double startDistance = this.DistanceToNearestEnd(chainVertices[0]); // start for the start vertex
                    double endDistance = this.DistanceToNearestEnd(chainVertices[1]); // start for the end vertex
                    // Point number 0 is what the two-argument CalculateStatistics passes, so this
                    // is measured the same way as the full string length.
                    double totalDistance = this.DistanceToNearestEnd(0); // for the full length of the segment

                    if (reversed)
                    {
                        fromStart = startDistance + toCutLength;
                        toEnd = totalDistance - fromStart;
                    }
                    else
                    {
                        if (startDistance <= endDistance) { fromStart = fromCutLength + startDistance; } else { fromStart = toCutLength + endDistance; }
                        fromStart = startDistance + fromCutLength;
                        toEnd = totalDistance - fromStart;
                    }
                }
            }

            return perpDist;
        }//perpendicular offset

        /// <summary>
        /// Get the distance from the start of the nearest vertex pair (opposite endpoints) to the 
        /// connected string start or end - used to calculate linear/areal referenced chainages
        /// De facto overload of CalculateStatistics
        /// </summary>
        /// <param name="vertexPointNo">The "nearest" endpoint vertex Id</param>
        /// <returns></returns>
        public double DistanceToNearestEnd(uint vertexPointNo)
        {
            // Returns the length up to vertexPointNo, because CalculateStatistics stops adding
            // segments as soon as AddLine or AddArc returns true for that point number. The area
            // is discarded.
            double temparea = 0;
            return CalculateStatistics(ref temparea, false, vertexPointNo);
        }

        /// <summary>
        /// calculate areas and lengths of a connected string (optionally with arcs)
        /// </summary>
        /// <param name="areaparm">the ref variable that returns the area of the string</param>
        /// <returns>the length of the string</returns>
        /// 
        public double CalculateStatistics(ref double areaparm, bool update)
        {
            // Measures the whole string by passing point number 0.
            return CalculateStatistics(ref areaparm, update, 0);
        }

        /// <summary>
        /// Overload of CalculateStatistics that allows for calculation of a chainage to a
        /// standard end points of a connected string polyline
        /// </summary>
        /// <param name="areaparm"></param>
        /// <param name="vertexPointNo"></param>
        /// <returns></returns>
        public double CalculateStatistics(ref double areaparm, bool update, uint vertexPointNo)
        {
            // Sums lines and arcs through GeometryAreaCalc, returns the perimeter and passes the
            // area back through areaparm. Arcs with code Tool.CCW are added forwards; others have
            // their two ends swapped first. With update set, the length and area texts found in
            // the layer are rewritten with unit names and saved; the area text only for a closed
            // string.
            GeometryAreaCalc calc = new GeometryAreaCalc();

            //for triangle areas - used for area and segment midpoint
            MCfilept mcp1 = null;
            MCfilept mcp2 = null;
            MCfilept mcp3 = null;

            DrawText areatxt = null;
            DrawText lengthtxt = null;
            
            string types = GetVertexEntityTypes();
            int vcnt = 0;
            if (_entityList != null && !string.IsNullOrEmpty(types))
            {
                foreach (Entity obj in _entityList.ToArray())
                {
                    if (obj != null && !obj.Deleted)
                    {
                        if (obj.GetType() == typeof(DrawLine))
                        {
                            // A line whose points cannot be read still takes a code position, so
                            // later arcs keep their codes in step.
                            if (obj.GetMCPointVertices(ref mcp1, ref mcp2)) { if (calc.AddLine(mcp1, mcp2, vertexPointNo)) { break; } }
                            vcnt++;
                        }
                        else if (obj.GetType() == typeof(Draw2PointArc))
                        {
                            if (vcnt < types.Length)
                            {
                                bool isForwardVertex = types[vcnt] == Tool.CCW;

                                bool gotpoints = false;

                                if (isForwardVertex)
                                {
                                    gotpoints = obj.GetMCPointVertices(ref mcp1, ref mcp2, ref mcp3);
                                }
                                else
                                {
                                    gotpoints = obj.GetMCPointVertices(ref mcp2, ref mcp1, ref mcp3);
                                }
                                if (gotpoints)
                                { if (calc.AddArc(mcp1, mcp2, mcp3, isForwardVertex, vertexPointNo)) { break; } }

                                vcnt++;
                            }
                        }
                        else if (obj.GetType() == typeof(DrawText)) //check for calculations - information texts
                        {
                            // Texts keyed as string area or string length are remembered for the
                            // update step below.
                            DrawText txt = (DrawText)obj;
                            if (txt.IsXML)
                            {
                                TextXML xml = TextXML.GetTextXML(txt.TheText);
                                if (xml != null)
                                {
                                    if (xml.KeyAsInt == (int)CSconstants.KeyTypes.KeyStringArea) { areatxt = txt; }
                                    else if (xml.KeyAsInt == (int)CSconstants.KeyTypes.KeyStringLength) { lengthtxt = txt; }
                                }
                            }
                        }
                    }
                }//foreach entity
            }//if entity list exists
            calc.FinishNow();

            // Each rewritten text keeps the position, height and rotation held for it in the
            // store, which are re-applied before saving.
            if (areatxt != null & update && IsClosedString())
            {
                areatxt.TheText = MC_Constants.TEXT_XML + TextXML.GetUpdatedXML("Contents", App.PgmSet.AreaText(calc.area) + " " + dac.NameMng.GetNameString("Units.Area." + App.PgmSet.DistanceUnitTextKey)
                    , areatxt.TheText.Substring(MC_Constants.TEXT_XML.Length));
                MCtext mctx = dac.mcd.GetText(ID, areatxt.ID);
                if (mctx != null) { areatxt.SetBaseData(dac, mctx.e, mctx.n, mctx.ht, mctx.rot); }
                dac.MCDMng.UpdateText(areatxt);
            }
            if (lengthtxt != null & update)
            {
                lengthtxt.TheText = MC_Constants.TEXT_XML + TextXML.GetUpdatedXML("Contents", App.PgmSet.DistanceText(calc.perimeter) + " " + dac.NameMng.GetNameString("Units.Distance." + App.PgmSet.DistanceUnitTextKey)
                    , lengthtxt.TheText.Substring(MC_Constants.TEXT_XML.Length));
                MCtext mctx = dac.mcd.GetText(ID, lengthtxt.ID);
                if (mctx != null) { lengthtxt.SetBaseData(dac, mctx.e, mctx.n, mctx.ht, mctx.rot); }
                dac.MCDMng.UpdateText(lengthtxt);
            }
            areaparm = calc.area;
            return calc.perimeter;
        }

        /// <summary>
        /// Moves every segment after the one that ends at splitPoint into newInternalLayer, then
        /// splits the codes at that place. With five codes and the split at the end of the third
        /// segment, this layer keeps three codes and the new layer gets two. If no segment ends at
        /// splitPoint, nothing moves, this layer's codes become empty and the new layer receives
        /// them all.
        /// </summary>
        public void SplitInternalEntities(Layer newInternalLayer, uint splitPoint)
        {
            string types = GetVertexEntityTypes();
            string newTypesForNewLayer = "";
            string oldTypes = "";
            int acnt = 0;
            int secondLayerIndex = this.dac.TheLayers.Index(newInternalLayer.ID);
            int vcnt = 0;
            bool insert = false;
            if (_entityList != null && !string.IsNullOrEmpty(types) && types.Length > 0)
            {
                foreach (Entity obj in _entityList.ToArray())
                {
                    if (obj != null && !obj.Deleted && !obj.Deleted)
                    {
                        if (obj.GetType() == typeof(DrawLine))
                        {
                            if (vcnt < types.Length)
                            {
                                if (insert)
                                {
                                    if (!obj.Deleted) { this.dac.MCDMng.ChangeLayer(this.dac.LayerMng, obj, secondLayerIndex, false, false); }
                                }
                                else
                                {
                                    if (obj.GetPointNo(1) == splitPoint)
                                    {
                                        insert = true;
                                        acnt = vcnt + 1;
                                    }
                                }
                                vcnt++;
                            }
                        }
                        else if (obj.GetType() == typeof(Draw2PointArc))
                        {
                            if (vcnt < types.Length)
                            {
                                // An arc's end point is point 2 for code '2' and point 0
                                // otherwise.
                                int sp = (types[vcnt] == '2' ? 2 : 0);
                                if (insert)
                                {
                                    if (!obj.Deleted) { this.dac.MCDMng.ChangeLayer(this.dac.LayerMng, obj, secondLayerIndex, false, false); }
                                }
                                else
                                {
                                    if (obj.GetPointNo(sp) == splitPoint)
                                    {
                                        insert = true;
                                        acnt = vcnt + 1;
                                    }
                                }
                                vcnt++;
                            }
                        }
                    }
                }
            }
            // Runs the store's purge before the new codes are written.
            this.dac.MCDMng.RemoveDeletedEntities(this.dac.LayerMng, true);
            oldTypes = types.Substring(0, acnt);
            newTypesForNewLayer = types.Substring(acnt);
            SetAttribute(MC_Constants.LAYER_CODES, oldTypes);
            newInternalLayer.SetAttribute(MC_Constants.LAYER_CODES, newTypesForNewLayer);
        }

        /// <summary>
        /// Walks the string summing segment lengths until the running total reaches distance, and
        /// returns that segment's point numbers; index 2 holds the centre of the last arc seen.
        /// distance is replaced by the chainage at that segment's start, and vertexType by its
        /// code, or by the last code when distance is past the end. Lines of 30 and 40 with
        /// distance 50 return the second line and set distance to 30. The layer must have at least
        /// one segment and codes.
        /// </summary>
        public uint[] FindClosestVertexPair(ref double distance, ref char vertexType)
        {
            uint[] vertexPoints = new uint[3]; //passback values - also is centre point for arcs - undefined for lines

            string stringCodes = GetVertexEntityTypes();
            int cnt = 0;
            int arraySize = stringCodes.Length;

            MCfilept mcp1 = null;
            MCfilept mcp2 = null;
            MCfilept mcp3 = null;

            double prevDist = 0;
            double basis = 0;
            double prevE = 0;
            double prevN = 0;
            double setDist = 0;
            double dif = 0;
            double newE = 0, newN = 0;
            bool first = true, found = false; // for cnt < 0 as arc

            if (_entityList != null && !string.IsNullOrEmpty(stringCodes) && stringCodes.Length > 0)
            {
                foreach (Entity obj in _entityList.ToArray())
                {
                    if (obj != null && !obj.Deleted && !obj.Deleted)
                    {
                        if (obj.GetType() == typeof(DrawLine))
                        {
                            if (cnt < stringCodes.Length)
                            {
                                if (obj.GetMCPointVertices(ref mcp1, ref mcp2))
                                {
                                    if (first)
                                    {
                                        prevE = mcp1.east;
                                        prevN = mcp1.north;
                                        first = false;
                                    }
                                    else
                                    {
                                        prevE = newE; // newE and newN are taken at the bottom of the loop
                                        prevN = newN;
                                    }
                                    newE = mcp2.east;
                                    newN = mcp2.north;

                                    // dif, added to the running total, is the segment length.
                                    SurveyMaths.polar(newE - prevE, newN - prevN, ref basis, ref dif);

                                    prevDist = setDist;
                                    setDist = setDist + dif;

                                    if (SurveyMaths.issamepoint(distance, setDist) || distance < setDist) //last 2 can't be equal
                                    {
                                        //  want the pair of points bounding the found position - vertices
                                        found = true;
                                        break;
                                    }
                                    prevE = newE;
                                    prevN = newN;
                                } // if get vertices
                                cnt++;
                            }//check points and codes
                        }

                        else if (obj.GetType() == typeof(Draw2PointArc))
                        {
                            if (cnt < stringCodes.Length)
                            {
                                if (obj.GetMCPointVertices(ref mcp1, ref mcp2, ref mcp3))
                                {
                                    if (first)  // true only with first call.
                                    {
                                        double detNat = 0, detRev = 0;
                                        double detDist = 0;
                                        prevE = mcp1.east;
                                        prevN = mcp1.north;
                                        newE = mcp2.east;
                                        newN = mcp2.north;
                                        SurveyMaths.polar(prevE - newE, prevN - newN, ref basis, ref dif);
                                        bool zeroDist = SurveyMaths.iszero(dif);

                                        SurveyMaths.polar(prevE - mcp3.east, prevN - mcp3.north, ref detNat, ref detDist);
                                        SurveyMaths.polar(mcp2.east - mcp3.east, mcp2.north - mcp3.north, ref detRev, ref detDist);
                                        double subang = (detNat - detRev);
                                        double subangdeg = SurveyMaths.degrees(subang);
                                        // Arc length is the subtended angle in degrees times
                                        // 2πr/360, where r is the distance from the centre to the
                                        // end; a quarter arc of radius 10 gives 15.708. Coincident
                                        // ends count as a full circle.
                                        double setDif = (subangdeg * 2 * Math.PI * detDist / 360);
                                        if (zeroDist) { setDif = (detDist * 2 * Math.PI); }
                                        prevDist = setDist;
                                        setDist = setDist + setDif; //initial value

                                        first = false;
                                    }
                                    else //faster
                                    {
                                        double detNat = 0, detRev = 0;
                                        double detDist = 0;
                                        prevE = mcp1.east;
                                        prevN = mcp1.north;
                                        SurveyMaths.polar(prevE - mcp3.east, prevN - mcp3.north, ref detNat, ref detDist);
                                        SurveyMaths.polar(mcp2.east - mcp3.east, mcp2.north - mcp3.north, ref detRev, ref detDist);
                                        double subang = (detNat - detRev);
                                        double subangdeg = SurveyMaths.degrees(subang);

                                        newE = mcp2.east;
                                        newN = mcp2.north;
                                        SurveyMaths.polar(prevE - newE, prevN - newN, ref basis, ref dif);

                                        bool zeroDist = SurveyMaths.iszero(dif);

                                        double setDif = (subangdeg * 2 * Math.PI * detDist / 360);
                                        if (zeroDist) { setDif = (detDist * 2 * Math.PI); }
                                        prevDist = setDist;
                                        setDist = setDist + setDif;
                                    }

                                    // For code Tool.CCW the arc's second point becomes the current
                                    // position, otherwise its first.
                                    if (stringCodes[cnt] == Tool.CCW) // reverse it for arcs
                                    {
                                        newE = mcp2.east;
                                        newN = mcp2.north;
                                    }
                                    else
                                    {
                                        newE = mcp1.east;
                                        newN = mcp1.north;
                                    }
                                    vertexPoints[2] = mcp3.ptno;
                                    if (SurveyMaths.issamepoint(distance, setDist) || distance < setDist)
                                    {
                                        found = true;
                                        break;
                                    }
                                    prevE = newE;
                                    prevN = newN;
                                }//if got data
                                cnt++;
                            }//check count
                        }


                    }
                }//foreach
            }
            vertexPoints[0] = mcp1.ptno;
            vertexPoints[1] = mcp2.ptno;


            distance = prevDist;
            if (found == true) { vertexType = stringCodes[cnt]; }
            else { vertexType = stringCodes[cnt - 1]; }
            return vertexPoints;
        }

        /// <summary>
        /// Must be a vertex point number - use FindclosestPair to get validpoint
        /// </summary>
        /// <param name="ptno"></param>
        /// <returns></returns>
        public uint[] FindClosestVertexPair(uint ptno)
        {
            // Looks up the point's coordinates and finds the nearest pair there. Returns null when
            // the point is not in the store.
            double ieast = 0;
            double inorth = 0;

            if (dac.mcd.GetMCPointCoordinates(ptno, ref ieast, ref inorth))
            {
                return this.FindClosestVertexPair(ieast, inorth);
            }
            return null;
        }

        /// <summary>
        /// returns ptnos for vertices that cut the lines within 0.0005m - for moving and repositioning
        /// </summary>
        /// <param name="ieast"></param>
        /// <param name="inorth"></param>
        /// <returns></returns>
        public uint[] FindClosestVertexPair(double ieast, double inorth)
        {
            // Finds the segment nearest to a position and returns its two point numbers. A
            // position on a segment end returns that segment at once. Otherwise the best distance
            // so far is the nearer end distance or, when the foot of the perpendicular falls on
            // the segment, the perpendicular distance. Tool.CW segments return their points in
            // reverse order. Segments past the number of codes are not examined.
            uint[] vertexPoints = new uint[2]; //passback values - not for arcs! - arcs suitable for moves only

            uint[] tempPts = new uint[2];
            string stringCodes = GetVertexEntityTypes();
            int cnt = 0;
            int arraySize = stringCodes.Length;

            MCfilept mcp1 = null;
            MCfilept mcp2 = null;
            MCfilept mcp3 = null;

            double basis = 0;

            double totedist = 999999999.99;

            if (_entityList != null)
            {
                foreach (Entity obj in _entityList.ToArray())
                {
                    if (obj != null && !obj.Deleted && !obj.Deleted && cnt < stringCodes.Length)
                    {
                        if (obj.GetMCPointVertices(ref mcp1, ref mcp2, ref mcp3)) //use mcp3 - always null for lines
                        {

                            //vertex match
                            if (SurveyMaths.issamepoint(mcp1.east, ieast) && SurveyMaths.issamepoint(mcp1.north, inorth) ||
                                SurveyMaths.issamepoint(mcp2.east, ieast) && SurveyMaths.issamepoint(mcp2.north, inorth))
                            {
                                //  want the pair of points bounding the found position - vertices
                                vertexPoints[0] = mcp1.ptno;
                                vertexPoints[1] = mcp2.ptno;
                                break;
                            }

                            bool does_perp_cut = false, is_line_test = false;
                            double dist = 0;

                            if (obj.GetType() == typeof(DrawLine))
                            {
                                is_line_test = true;

                                double offs_east = 0, offs_nort = 0;
                                dist = SurveyMaths.perpoffs(ieast, inorth,
                                                        mcp1.east, mcp1.north,
                                                        mcp2.east, mcp2.north,
                                                        ref offs_east, ref offs_nort,
                                                        ref basis);
                                // The foot counts as on the line when offs_east is above -0.0005
                                // and at most offs_nort + 0.0005, allowing 0.0005 at both ends.
                                if (offs_east <= (offs_nort + 0.0005) &&
                                    offs_east > (0 - 0.0005))
                                {
                                    does_perp_cut = true;
                                    if (SurveyMaths.ispointlessthanorequalto(dist, totedist))
                                    {
                                        tempPts[0] = mcp1.ptno;
                                        tempPts[1] = mcp2.ptno;
                                    }
                                }
                            }
                            else if (obj.GetType() == typeof(Draw2PointArc))
                            {
                                is_line_test = true;

                                double difEast = 0, difNorth = 0; // short distance and basis

                                double dist_dif = 0;
                                double cutfrom = 0;
                                double cutto = 0;

                                dist = GeometryTools.PerpendicularOffsetArc(ieast, inorth,
                                                        mcp1, mcp2, mcp3,
                                                        ref cutfrom, ref cutto,
                                                        ref difEast, ref difNorth);

                                // An arc counts as cut when either cut length is positive.
                                if (cutfrom > dist_dif || cutto > dist_dif)
                                {
                                    does_perp_cut = true;
                                    if (SurveyMaths.ispointlessthanorequalto(dist, totedist))
                                    {
                                        if (stringCodes[cnt] == Tool.CW)
                                        {
                                            tempPts[1] = mcp1.ptno;
                                            tempPts[0] = mcp2.ptno;
                                        }
                                        else
                                        {
                                            tempPts[0] = mcp1.ptno;
                                            tempPts[1] = mcp2.ptno;
                                        }
                                    }
                                }
                            }

                            if (is_line_test)
                            {
                                dist = Math.Abs(dist); // avert arc of big -ve arcds
                                double[] difd = new double[2];
                                double[] difb = new double[2];
                                double[] difds2 = new double[2];
                                double basis2 = 0;
                                SurveyMaths.polar(mcp1.east - ieast, mcp1.north - inorth, ref difb[0], ref difd[0]);
                                SurveyMaths.polar(mcp2.east - ieast, mcp2.north - inorth, ref difb[1], ref difd[1]);
                                SurveyMaths.polar(mcp1.east - mcp2.east, mcp1.north - mcp2.north, ref basis2, ref difds2[0]);

                                // A segment replaces the best so far when either end, or an
                                // on-segment perpendicular, is closer. totedist then becomes the
                                // nearer of those.
                                if (difd[0] < totedist || difd[1] < totedist || (does_perp_cut && dist < totedist))
                                {
                                    totedist = difd[0] < difd[1] ? difd[0] : difd[1];
                                    if (does_perp_cut && dist < totedist) { totedist = dist; }

                                    // The first and last segments always return their own ends. If
                                    // the segment is no longer than its distance to either query
                                    // end, both entries are set to the same point: the first entry
                                    // for the first segment, the second for the last.
                                    if (cnt == 0 || cnt == arraySize - 1) // end vertices fine adjustment too
                                    {
                                        vertexPoints[0] = mcp1.ptno;
                                        vertexPoints[1] = mcp2.ptno;
                                        if (stringCodes[cnt] == Tool.CW)
                                        {
                                            vertexPoints[1] = mcp1.ptno;
                                            vertexPoints[0] = mcp2.ptno;
                                        }
                                        if ((cnt == 0 || cnt == arraySize - 1) && (SurveyMaths.ispointlessthanorequalto(difds2[0], difd[0]) || SurveyMaths.ispointlessthanorequalto(difds2[0], difd[1])))
                                        {
                                            if (cnt == 0) { vertexPoints[1] = vertexPoints[0]; } //as if acute angle case - terminate at spike
                                            else { vertexPoints[0] = vertexPoints[1]; }
                                        }
                                    }
                                    else if (tempPts[0] == 0 && tempPts[1] == 0)
                                    {
                                        // Middle segments without a perpendicular cut use their
                                        // own ends. Those with one use the points saved by the cut
                                        // test, which are then cleared.
                                        if (stringCodes[cnt] == Tool.CW)
                                        {
                                            vertexPoints[1] = mcp1.ptno;
                                            vertexPoints[0] = mcp2.ptno;
                                        }
                                        else
                                        {
                                            vertexPoints[0] = mcp1.ptno;
                                            vertexPoints[1] = mcp2.ptno;
                                        }
                                    }
                                    else
                                    {
                                        vertexPoints[0] = tempPts[0];
                                        vertexPoints[1] = tempPts[1];
                                        tempPts[0] = 0;
                                        tempPts[1] = 0; // prepare for lower number segment
                                    }
                                }
                            }

                            cnt++;
                        }//if get vertices
                    }
                }
            }
            return vertexPoints;
        }

        /// <summary>
        /// Removes a node from a connected line string and resubmits the correct direction of the part that 
        /// has to be changed
        /// </summary>
        public uint[] RemoveVertex(UInt32 selectedVertex)
        {
            uint[] retPoints = new uint[2];

            StringBuilder newTypes = new StringBuilder();
            string stringCodes = GetVertexEntityTypes();
            int cnt = 0;

            uint startPoint = 0;
            char startType = Tool.LINE;
            uint endPoint = 0;
            char endType = Tool.LINE;

            uint startVertex = 0;
            uint endVertex = 0;
            GetStartEndPoints(false, ref startVertex, ref endVertex);

            bool closedString = startVertex == endVertex;
            bool closestartvertex = false;
            // In a closed string, removing the start vertex drops the first and last segments;
            // this flag changes how the bridge and codes are built.
            if (closedString) { closestartvertex = selectedVertex == startVertex; }

            ArrayList newLineData = new ArrayList();  // has the new values minus the bit of the string that needs deleting
            SortedList<long, Entity> deletedIDs = new SortedList<long, Entity>(); // keep for deleting later

            uint fromsv1 = 0;
            uint fromsn1 = 0; // centre of the bridging arc
            char fromsc1 = Tool.LINE;
            uint fromsv2 = 0;

            foreach (Entity ent in _entityList.ToArray())
            {
                if (ent != null && !ent.Deleted && !ent.Deleted)
                {
                    // Every live entity, including texts, is recorded for deletion from the store.
                    if (!deletedIDs.ContainsKey(ent.ID)) { deletedIDs.Add(ent.ID, ent); }
                    if (ent.GetType() == typeof(DrawLine))
                    {
                        if (cnt < stringCodes.Length)
                        {
                            if (ent.GetPointNo(0) != selectedVertex && ent.GetPointNo(1) != selectedVertex)
                            {
                                newLineData.Add(ent);
                                newTypes.Append(stringCodes[cnt]);
                            }
                            else
                            {
                                newTypes.Append("X");
                                uint pt3 = ent.GetPointNo(0) == selectedVertex ? ent.GetPointNo(1) : ent.GetPointNo(0);
                                if (startPoint == 0) { startType = Tool.LINE; startPoint = pt3; }
                                else if (endPoint == 0) { endType = Tool.LINE; endPoint = pt3; }
                            }
                            cnt++;
                        }
                    }
                    else if (ent.GetType() == typeof(Draw2PointArc))
                    {
                        if (cnt < stringCodes.Length)
                        {
                            if (stringCodes[cnt] == '3')
                            {
                                if (ent.GetPointNo(2) != selectedVertex && ent.GetPointNo(0) != selectedVertex)
                                {
                                    newLineData.Add(ent);
                                    newTypes.Append(stringCodes[cnt]);
                                }
                                else
                                {
                                    newTypes.Append("X");
                                    uint pt3 = ent.GetPointNo(0) == selectedVertex ? ent.GetPointNo(2) : ent.GetPointNo(0);
                                    if (startPoint == 0)
                                    {
                                        startType = Tool.CW;
                                        fromsv1 = ent.GetPointNo(1);
                                        startPoint = pt3;
                                    }
                                    else if (endPoint == 0)
                                    {
                                        endType = Tool.CW;
                                        fromsv2 = ent.GetPointNo(1);
                                        endPoint = pt3;
                                    }//if candidate is start or end points
                                }
                            }
                            else
                            {
                                if (ent.GetPointNo(0) != selectedVertex && ent.GetPointNo(2) != selectedVertex)
                                {
                                    newLineData.Add(ent);
                                    newTypes.Append(stringCodes[cnt]);
                                }
                                else
                                {
                                    newTypes.Append("X");
                                    uint pt3 = ent.GetPointNo(0) == selectedVertex ? ent.GetPointNo(2) : ent.GetPointNo(0);
                                    if (startPoint == 0)
                                    {
                                        startType = Tool.CCW;
                                        fromsv1 = ent.GetPointNo(1);
                                        startPoint = pt3;
                                    }
                                    else if (endPoint == 0)
                                    {
                                        endType = Tool.CCW;
                                        fromsv2 = ent.GetPointNo(1);
                                        endPoint = pt3;
                                    }//if candidate is start or end points
                                }
                            }
                            cnt++;
                        }
                    }

                    else
                    {
                        newLineData.Add(ent);
                    }
                }
            }

            bool createdLink = false;

            if (startType != endType || fromsv1 != fromsv2)
            {
                fromsc1 = Tool.LINE;
                fromsn1 = 0;
            }
            else
            {
                fromsc1 = startType;
                fromsn1 = fromsv1;
            }

            //closed string and the start OR end vertex is remove - both options deleted for
            //coding purposes - doesn't seem to be a default position

            if (newTypes.Length > 0)
            {
                // Entities are rebuilt only when a segment touched the vertex, but a codes text is
                // still added below.
                if (newTypes.ToString().Contains("X"))
                {
                    _entityList.DeleteLineWorkAndText(false);
                    dac.MCDMng.DeleteEntities(dac.LayerMng, deletedIDs, false);
                    int cntvertex = 0;
                    int lcnt = 0;
                    foreach (Entity ent in newLineData)
                    {
                        if (ent.GetType() == typeof(DrawText))
                        {
                            if (!((DrawText)ent).TheText.Contains(MC_Constants.LAYER_CODES))
                            {
                                CreateInternalText(ent);
                            }
                        }
                        else
                        {
                            // newTypes includes X positions, so a kept entity can land on an X.
                            // The bridge is then created just before it, at most once for a closed
                            // start vertex, and both positions are consumed.
                            char c = newTypes[lcnt];
                            if (c != 'X') { CreateEntityAndAddToLayer(ent, c); }
                            else
                            {
                                cntvertex++;
                                if (!closestartvertex || cntvertex <= 1)
                                {
                                    if (startPoint != 0 && endPoint != 0)
                                    {

                                        // Tool.CW bridges and closed-start bridges run from
                                        // endPoint to startPoint; others run from startPoint to
                                        // endPoint.
                                        if (fromsc1 == Tool.CW || closestartvertex)
                                        {
                                            CreateEntityAndAddToLayer(endPoint, startPoint, fromsn1, fromsc1);
                                        }
                                        else { CreateEntityAndAddToLayer(startPoint, endPoint, fromsn1, fromsc1); }

                                        createdLink = true;
                                        lcnt++;
                                    }
                                }//if arc is the temporary bridging arc

                                CreateEntityAndAddToLayer(ent, c);
                            }//if type is not created and must be left - ie not a bridge
                            lcnt++;
                        }//if entity is not a text to be discarded.
                    }//foreach entity in the new array.

                }

                RemoveDeletedEntities(); //for lines only as stands, this won't upset the layering


                // If no kept entity fell on the X pair, the bridge is appended after all other
                // entities.
                if (newTypes.ToString().Contains("XX") && !createdLink)
                {
                    CreateEntityAndAddToLayer(startPoint, endPoint, fromsn1, fromsc1);
                }


                string conts = "";
                // New codes: an XX pair becomes one bridge code. A closed start vertex puts the
                // bridge code first and drops the X marks. A leading or trailing X is dropped. Any
                // other X becomes the bridge code.
                if (newTypes.ToString().Contains("XX"))
                {
                    cnt = newTypes.ToString().IndexOf('X');
                    if (cnt == 0)
                    { conts = fromsc1.ToString() + newTypes.ToString().Substring(2); }
                    else if (cnt == newTypes.Length - 2)
                    { conts = newTypes.ToString().Substring(0, cnt) + fromsc1.ToString(); }
                    else
                    {
                        conts = newTypes.ToString().Substring(0, cnt) + fromsc1.ToString() + newTypes.ToString().Substring(cnt + 2);
                    }
                    retPoints[0] = startPoint;
                    retPoints[1] = endPoint;
                }
                else if (closestartvertex)  // close the od string and alter continuation string
                {
                    conts = fromsc1.ToString() + newTypes.ToString().Trim(new char[] { 'X' });
                    retPoints[0] = startPoint;
                    retPoints[1] = endPoint;
                }
                else if (newTypes[0] == 'X')
                {
                    conts = newTypes.ToString().Substring(1); //trim first char
                }
                else if (newTypes[newTypes.Length - 1] == 'X')
                {
                    conts = newTypes.ToString().Trim(new char[] { 'X' }); // trimend first characters as the string will be incorrect
                }
                else
                {
                    conts = newTypes.ToString().Replace('X', fromsc1);
                }

                CreateInternalText(MC_Constants.LAYER_CODES + conts);

                // When no bridge ends were set, the first non-zero far end is returned.
                if (retPoints[0] == 0)
                {
                    if (startPoint != 0) { retPoints[0] = startPoint; }
                    else if (endPoint != 0) { retPoints[0] = endPoint; }
                }
            }
            deletedIDs.Clear();
            newLineData.Clear();
            return retPoints;
        }

        /// <summary>
        /// Adds a vertex to the centre of a line to form two lines
        /// </summary>
        public void AddVertex(UInt32 newVertex)
        {
            // The nearest-pair search collapses both entries to one end point near the string's
            // ends, and AddVertex then treats the insert as an extension.
            uint[] newPoints = this.FindClosestVertexPair(newVertex);
            AddVertex(newPoints, newVertex);
        }
        public void AddVertex(uint[] vertices, UInt32 newVertex)
        {
            StringBuilder newTypes = new StringBuilder();
            ArrayList newLineData = new ArrayList();  // has the new values minus the bit of the string that needs deleting
            SortedList<long, Entity> deletedIDs = new SortedList<long, Entity>(); // keep for deleting later

            int cnt = 0;
            uint cutt = 0;
            char ctype = Tool.LINE;
            string stringCodes = GetVertexEntityTypes();


            bool ext = vertices[0] == vertices[1]; // extension case
            uint start_vertex = 0;
            int vcnt = 0;

            foreach (Entity ent in _entityList.ToArray())
            {
                if (ent != null && !ent.Deleted && !ent.Deleted)
                {
                    if (!deletedIDs.ContainsKey(ent.ID)) { deletedIDs.Add(ent.ID, ent); }
                    if (ent.GetType() == typeof(DrawLine))
                    {
                        if (cnt < stringCodes.Length)
                        {
                            if ((ent.GetPointNo(0) != vertices[0] && ent.GetPointNo(1) != vertices[1]) || ext)
                            {
                                newLineData.Add(ent);
                                newTypes.Append(stringCodes[cnt]);
                                vcnt++;
                            }
                            else { newTypes.Append("XX"); }

                            // In the extension case, start_vertex is set only when the first kept
                            // segment starts at vertices[0]; this decides whether the new line
                            // goes first or last.
                            if (ext && vcnt == 1)
                            {
                                if (ent.GetPointNo(0) == vertices[0])
                                {
                                    start_vertex = ent.GetPointNo(0);
                                }
                            }
                            cnt++;
                        }
                    }
                    else if (ent.GetType() == typeof(Draw2PointArc))
                    {
                        if (cnt < stringCodes.Length)
                        {
                            if (stringCodes[cnt] == '3')
                            {
                                if ((ent.GetPointNo(2) != vertices[0] && ent.GetPointNo(0) != vertices[1]) || ext)
                                {
                                    newLineData.Add(ent);
                                    newTypes.Append(stringCodes[cnt]);
                                    vcnt++;
                                }
                                else
                                {
                                    newTypes.Append("XX");
                                    ctype = Tool.CW;
                                    cutt = ent.GetPointNo(1);
                                }
                                if (ext && vcnt == 1)
                                {
                                    if (ent.GetPointNo(2) == vertices[0])
                                    {
                                        start_vertex = ent.GetPointNo(2);
                                    }
                                }
                            }
                            else
                            {
                                if ((ent.GetPointNo(0) != vertices[0] && ent.GetPointNo(2) != vertices[1]) || ext)
                                {
                                    newLineData.Add(ent);
                                    newTypes.Append(stringCodes[cnt]);
                                    vcnt++;
                                }
                                else
                                {
                                    newTypes.Append("XX");
                                    ctype = Tool.CCW;
                                    cutt = ent.GetPointNo(1);
                                }
                                if (ext && vcnt == 1)
                                {
                                    if (ent.GetPointNo(0) == vertices[0])
                                    {
                                        start_vertex = ent.GetPointNo(0);
                                    }
                                }
                            }
                            cnt++;
                        }
                    }
                    else
                    {
                        newLineData.Add(ent);
                    }
                }
            }
            if (newTypes.ToString().Contains("X") | ext)
            {
                uint new_next_vertex = 0;
                bool created_arc = false;

                _entityList.DeleteLineWorkAndText(false);
                dac.MCDMng.DeleteEntities(dac.LayerMng, deletedIDs, false);
                // The extension line at the start is created before the rebuilt segments, so it
                // comes first in the list.
                if (ext && start_vertex != 0)
                {

                    new_next_vertex = CreateEntityAndAddToLayer(newVertex, start_vertex, 0, Tool.LINE);
                }
                int lcnt = 0;
                foreach (Entity ent in newLineData)
                {
                    if (ent.GetType() == typeof(DrawText))
                    {
                        DrawText txt = (DrawText)ent;
                        if (string.IsNullOrEmpty(txt.TheText) || !txt.TheText.Contains(MC_Constants.LAYER_CODES))
                        {
                            CreateInternalText(ent);
                        }
                    }
                    else
                    {
                        char c = newTypes[lcnt++];
                        if (c != 'X') { new_next_vertex = CreateEntityAndAddToLayer(ent, c); }
                        else
                        {

                            // For Tool.CW the halves are newVertex→vertices[0] and
                            // vertices[1]→newVertex; otherwise they are vertices[0]→newVertex and
                            // newVertex→vertices[1].
                            if (ctype == Tool.CW)
                            {
                                CreateEntityAndAddToLayer(newVertex, vertices[0], cutt, ctype);
                                CreateEntityAndAddToLayer(vertices[1], newVertex, cutt, ctype);
                            }
                            else
                            {
                                CreateEntityAndAddToLayer(vertices[0], newVertex, cutt, ctype);
                                CreateEntityAndAddToLayer(newVertex, vertices[1], cutt, ctype);
                            }
                            new_next_vertex = CreateEntityAndAddToLayer(ent, c);
                            created_arc = true;
                            lcnt++;
                        }
                    }
                }
                this.RemoveDeletedEntities(); //for lines only as stands, this won't upset the layering

                // If no kept entity fell on the X marks, the two halves are appended at the end.
                if (newTypes.ToString().Contains("X") && !created_arc)
                {
                    CreateEntityAndAddToLayer(vertices[0], newVertex, cutt, ctype);
                    new_next_vertex = CreateEntityAndAddToLayer(newVertex, vertices[1], cutt, ctype);
                }
                // At the end, the extension line runs from the last created vertex to newVertex
                // and adds a Tool.LINE code.
                if (ext && start_vertex == 0)
                {
                    CreateEntityAndAddToLayer(new_next_vertex, newVertex, 0, Tool.LINE);
                    newTypes.Append(Tool.LINE);
                }
            }
            // X marks take ctype: Tool.LINE for a line, Tool.CW for an arc with code '3', and
            // Tool.CCW for other arcs. A start extension prefixes Tool.LINE.
            string conts = newTypes.ToString().Replace('X', ctype);
            if (ext && start_vertex != 0) { conts = Tool.LINE.ToString() + conts; }
            CreateInternalText(MC_Constants.LAYER_CODES + conts);
        }

        /// <summary>
        /// This and the wrappers below pass the layer's drawing control to the entity list.
        /// </summary>
        public void AddUniqueLine(long frome, long fromn, long toe, long ton)
        {
            _entityList.AddUniqueLine(dac, frome, fromn, toe, ton);
        }

        public void AddEntityToEnd(Entity obj, int lineType)
        {
            _entityList.AddEntityToEnd(dac, obj, lineType);
        }

        public void AddEntityToStart(Entity obj)
        {
            _entityList.AddEntityToStart(dac, obj);
        }

        public void AddEntityUnique(Entity obj)
        {
            _entityList.AddEntityUnique(dac, obj);
        }

        public void AddEntityToEnd(Entity obj)
        {
            _entityList.AddEntityToEnd(dac, obj);

        }

        public void JoinString(Entity toEntity)
        {
            uint toe = 0;
            uint ton = 0;
            char ctype = Tool.LINE;

            bool reverseFirst = false;
            bool reverseSecond = false;
            bool sameseg = false;
            if (toEntity.GetType() == typeof(Draw2PointArc))
            {
                toe = toEntity.GetPointNo(0);
                ton = toEntity.GetPointNo(2);
                ctype = Tool.CCW;
            }
            else if (toEntity.GetType() == typeof(DrawLine))
            {
                toe = toEntity.GetPointNo(0);
                ton = toEntity.GetPointNo(1);
            }
            // Entities with coincident ends or a zero end point are ignored.
            if (toe == ton || toe == 0 || ton == 0) { return; }
            uint start = 0;
            uint end = 0;
            this.GetStartEndPoints(false, ref start, ref end);

            char endType = Tool.CCW;
            uint[] vtxPoints = this.GetVertexPoints();
            // A matching pair in the vertex list means the entity duplicates a segment; the order
            // of the pair decides its code.
            for (int vi = 1; vi < vtxPoints.Length; vi++)
            {
                if ((vtxPoints[vi - 1] == toe && vtxPoints[vi] == ton) || (vtxPoints[vi - 1] == ton && vtxPoints[vi] == toe))
                {
                    sameseg = true;
                    if (vtxPoints[vi - 1] == ton && vtxPoints[vi] == toe)
                    {
                        endType = Tool.CW;
                    }
                    break;
                }
            }

            if (sameseg == false)
            {
                // Touching the start puts the new entity first. Touching neither end falls through
                // to appending at the end.
                if (start == toe || start == ton) { reverseFirst = true; }
                else if (end == toe || end == ton) { reverseFirst = false; }

                // An arc starts as Tool.CCW and becomes Tool.CW when its point 0 meets the start
                // or its point 2 meets the end. A line meeting those same conditions is flipped
                // through reverseSecond instead.
                if (ctype != Tool.LINE)
                {
                    if (reverseFirst)
                    {
                        if (start == toe) { ctype = Tool.CW; }
                    }
                    else if (end == ton) { ctype = Tool.CW; }
                }
                else
                {
                    if (reverseFirst)
                    {
                        if (start == toe) { reverseSecond = true; }
                    }
                    else if (end == ton) { reverseSecond = true; }
                }
            }
            StringBuilder newTypes = new StringBuilder();
            string stringCodes = GetVertexEntityTypes();

            int cnt = 0;
            ArrayList newLineData = new ArrayList();  // has the new values minus the bit of the string that needs deleting
            SortedList<long, Entity> deletedIDs = new SortedList<long, Entity>(); // keep for deleting later

            foreach (Entity ent in _entityList.ToArray())
            {
                if (ent != null && !ent.Deleted && !ent.Deleted)
                {
                    bool add = true;
                    bool validPoint = false;
                    // When replacing a duplicate, the matching segment is left out and marked X.
                    // Texts are kept but take no code position.
                    if (sameseg)
                    {
                        uint[] sp = ent.GetAllPointNos();
                        if (ent.GetType() == typeof(DrawLine))
                        {
                            validPoint = true;
                            if ((sp[0] == toe && sp[1] == ton) || (sp[0] == ton && sp[1] == toe))
                            {
                                add = false;
                            }
                        }
                        else if (ent.GetType() == typeof(Draw2PointArc))
                        {
                            validPoint = true;
                            if ((sp[0] == toe && sp[2] == ton) || (sp[0] == ton && sp[2] == toe))
                            {
                                add = false;
                            }
                        }
                    }
                    if (add)
                    {
                        if (cnt < stringCodes.Length && validPoint) { newTypes.Append(stringCodes[cnt]); }
                        newLineData.Add(ent);
                    }
                    else if (validPoint) { newTypes.Append("X"); }
                    if (validPoint) { cnt++; }

                    if (!deletedIDs.ContainsKey(ent.ID)) { deletedIDs.Add(ent.ID, ent); }
                    
                }
            }
            // Store deletion covers every live entity gathered above.
            _entityList.DeleteLineWorkAndText(false);
            dac.MCDMng.DeleteEntities(dac.LayerMng, deletedIDs, false);
            if (reverseFirst && !sameseg)
            {
                CreateEntityAndAddToLayer(toEntity, ctype, reverseSecond);
            }
            bool insertFirst = false;
            cnt = 0;
            foreach (Entity ent in newLineData)
            {
                if (ent.GetType() == typeof(DrawText))
                {

                    if (!((DrawText)ent).TheText.Contains(MC_Constants.LAYER_CODES))
                    {
                        CreateInternalText(ent);
                    }
                }
                else
                {
                    // A duplicate's replacement goes before the first kept segment whose index
                    // lands on an X in newTypes; if none does, it is added after the loop.
                    if (!sameseg) { CreateEntityAndAddToLayer(ent, ' '); }
                    else
                    {
                        uint[] sp = ent.GetAllPointNos();
                        uint frompt = 0;
                        if (newTypes[cnt] == 'X' && cnt == 0) // if first entity has the issue
                        { frompt = sp[0]; }
                        else if (!insertFirst && newTypes[cnt] == 'X')
                        {
                            frompt = sp[0];
                        }
                        if (frompt != 0 && !insertFirst)
                        {
                            CreateEntityAndAddToLayer(toEntity, endType);
                            insertFirst = true;
                        }
                        CreateEntityAndAddToLayer(ent, ' ');
                    }
                    cnt++;
                }
            }
            if (sameseg)
            {
                if (!insertFirst)
                {
                    CreateEntityAndAddToLayer(toEntity, endType);
                }
            }
            else if (!reverseFirst)
            {
                CreateEntityAndAddToLayer(toEntity, ctype, reverseSecond);
            }
            // A duplicate keeps its place with endType, a prepended entity puts its code first,
            // and an appended one puts it last.
            string conts;
            if (sameseg)
            {
                conts = newTypes.ToString().Replace('X', endType);
            }
            else if (reverseFirst)
            {
                conts = ctype.ToString() + stringCodes;
            }
            else
            {
                conts = stringCodes + ctype.ToString();
            }
            this.RemoveDeletedEntities(); //for lines only as stands, this won't upset the layering
            CreateInternalText(MC_Constants.LAYER_CODES + conts);
        }
        /// <summary>
        /// Joins toLayer's string onto the end of this one, reversing either string first so that
        /// this end meets the target's start. It then moves everything into this layer, writes the
        /// joined codes and deletes toLayer. Returns null when no reversal was needed, otherwise
        /// one of three text keys showing which strings were reversed.
        /// </summary>
        public string JoinString(Layer toLayer)
        {
            uint e1 = 0;
            uint n1 = 0;
            uint e2 = 0;
            uint n2 = 0;

            this.GetStartEndPoints(false, ref e1, ref n1);
            toLayer.GetStartEndPoints(false, ref e2, ref n2);

            bool reversethis = false;
            bool reversetarget = false;
            // If the ends meet, the target is reversed; if the starts meet, this string is
            // reversed; if this start meets the target end, both are reversed. If nothing meets,
            // both strings are joined as they stand.
            if (n1 != e2) //start to end
            {
                if (n1 == n2)
                {
                    reversetarget = true;
                }
                else if (e1 == e2)  //Case 4. this <- target
                {
                    reversethis = true;
                }
                else if (e1 == n2)
                {
                    reversethis = true;
                    reversetarget = true;
                }
            }

            string newTypes = null;
            if (reversethis)
            {
                newTypes = "mc.String.Join.Reverse.100.Text";
                this.ReverseString();
            }
            if (reversetarget)
            {
                if (newTypes == null) { newTypes = "mc.String.Join.Reverse.200.Text"; }
                else { newTypes = "mc.String.Join.Reverse.300.Text"; }
                toLayer.ReverseString();
            }

            //get the string codes as new vertices appear...
            string stringCodesl = GetVertexEntityTypes();
            string stringCodes = toLayer.GetVertexEntityTypes();

            ArrayList newLineData = new ArrayList();  // has the new values minus the bit of the string that needs deleting
            SortedList<long, Entity> deletedIDs = new SortedList<long, Entity>(); // keep for deleting later

            foreach (Entity ent in _entityList.ToArray())
            {
                if (ent != null && !ent.Deleted && !ent.Deleted)
                {
                    if (!deletedIDs.ContainsKey(ent.ID)) { deletedIDs.Add(ent.ID, ent); }
                    newLineData.Add(ent);
                }
            }

            // The target's polyline control texts are left out; every other live target entity is
            // moved.
            bool gotTexts = true;
            foreach (Entity ent in toLayer._entityList.GraphicsListAllValid)
            {
                if (ent != null && !ent.Deleted && !ent.Deleted)
                {
                    if (!deletedIDs.ContainsKey(ent.ID)) { deletedIDs.Add(ent.ID, ent); }
                    gotTexts = true;
                    if (ent.GetType() == typeof(DrawText) && MC_Constants.IsPolylineControlText(((DrawText)ent).TheText))
                    {
                        gotTexts = false;
                    }
                    if (gotTexts)
                    {
                        newLineData.Add(ent);
                    }
                }//for each entity
            }

            _entityList.DeleteLineWorkAndText(false);
            toLayer._entityList.DeleteLineWorkAndText(false);
            dac.MCDMng.DeleteEntities(dac.LayerMng, deletedIDs, false);

            foreach (Entity ent in newLineData)
            {
                if (ent.GetType() == typeof(DrawText))
                {

                    if (!((DrawText)ent).TheText.Contains(MC_Constants.LAYER_CODES))
                    {
                        CreateInternalText(ent);
                    }
                }
                else
                {
                    // All segments are recreated in this layer in order, this string first.
                    CreateEntityAndAddToLayer(ent, ' ');
                }
            }//for each string

            this.RemoveDeletedEntities(); //for lines only as stands, this won't upset the layering
            toLayer.RemoveDeletedEntities();

            string conts = stringCodesl + stringCodes;
            CreateInternalText(MC_Constants.LAYER_CODES + conts);

            dac.MCDMng.DeleteLayer(toLayer.ID, null);
            return newTypes;

        }

        /// <summary>
        /// Reverses the order of all the objects in the layer. Assumes validity of the string - use before a join and do not use
        /// on severely broken layers.
        /// </summary>
        public void ReverseString()
        {
            // Rebuilds the layer with entities in reverse order and lines flipped end for end. The
            // codes are reversed with '2' and '3' swapped, then order numbers are reset,
            // recomputed and sorted. Codes Tool.LINE, '2', '2' become '3', '3', Tool.LINE.
            string types = GetVertexEntityTypes();
            ArrayList newLineData = new ArrayList();  // has the new values minus the bit of the string that needs deleting
            SortedList<long, Entity> deletedIDs = new SortedList<long, Entity>(); // keep for deleting later
            foreach (Entity ent in _entityList.ToArray())
            {
                if (ent != null && !ent.Deleted && !ent.Deleted)
                {
                    if (!deletedIDs.ContainsKey(ent.ID)) { deletedIDs.Add(ent.ID, ent); }
                    newLineData.Add(ent);
                }
            }
            _entityList.DeleteLineWorkAndText(false);
            dac.MCDMng.DeleteEntities(dac.LayerMng, deletedIDs, false);

            for (int i = newLineData.Count - 1; i > -1; i--)
            {
                Entity ent = (Entity)newLineData[i];
                if (ent.GetType() == typeof(DrawText))
                {
                    if (!((DrawText)ent).TheText.Contains(MC_Constants.LAYER_CODES))
                    {
                        CreateInternalText(ent);
                    }
                }
                else { CreateEntityAndAddToLayer(ent, ' ', true); }
            }
            StringBuilder tempCodes = new StringBuilder();
            for (int i = types.Length - 1; i > -1; i--)
            {
                if (types[i] == '2')
                {
                    tempCodes.Append('3');
                }
                else if (types[i] == '3')
                {
                    tempCodes.Append('2');
                }
                else
                {
                    tempCodes.Append(types[i]);
                }
            }
            CreateInternalText(MC_Constants.LAYER_CODES + tempCodes.ToString());

            this.RemoveDeletedEntities(); //for lines only as stands, this won't upset the layering
            // ZOrder must be 0 before SetStartEndPoints, which numbers only unnumbered entities.
            foreach (Entity ent in _entityList.ToArray())
            {
                if (ent != null && !ent.Deleted) { ent.ZOrder = 0; }
            }
            SetStartEndPoints();
            _entityList.Sort(true);
        }//End of ReverseString

        /// <summary>
        /// Moves only the cached path, not the entities. Subclasses may override.
        /// </summary>
        public virtual void Move(double deltaX, double deltaY)
        {
            if (drawnPath != null)
            {
                drawnPath.Move(deltaX, deltaY);
            }
        }

        /// <summary>
        /// Counts selected live entities from a snapshot rather than using the list's
        /// SelectionCount.
        /// </summary>
        public int SelectionCount
        {
            get
            {
                int cnt = 0;
                foreach (Entity obj in _entityList.ToArray())
                {
                    if (obj != null && !obj.Deleted && obj.Selected) { cnt++; }
                }
                return cnt;
            }
        }

        /// <summary>
        /// Counts live lines and arcs, that is, segments; a closed triangle of three lines gives 3.
        /// </summary>
        public int VertexCount()
        {
            int cnt = 0;
            foreach (Entity ent in _entityList.ToArray())
            {
                if (ent != null && !ent.Deleted && !ent.Deleted)
                {
                    if (ent.GetType() == typeof(DrawLine)) { cnt++; }
                    else if (ent.GetType() == typeof(Draw2PointArc)) { cnt++; }
                }
            }
            return cnt;
        }

        /// <summary>
        /// Links each live text whose ID is a key in the map to that pair's entity id.
        /// </summary>
        public void ResetAnnotationTextEntity(Dictionary<long, LinkedPair> annotationPairs)
        {
            foreach (Entity ent in _entityList.ToArray())
            {
                if (ent != null && !ent.Deleted && !ent.Deleted && ent.GetType() == typeof(DrawText))
                {
                    if (annotationPairs.ContainsKey(ent.ID))
                    {
                        ent.LinkID = annotationPairs[ent.ID].EntityId;
                    }
                }
            }
        }

        /// <summary>
        /// Links each line or arc whose annotation points match a pair, in both directions. If
        /// several pairs match, the last one wins.
        /// </summary>
        public void ResetAnnotationEntity(Dictionary<long, LinkedPair> annotationPairs)
        {
            foreach (Entity ent in _entityList.ToArray())
            {
                if (ent != null && !ent.Deleted && !ent.Deleted)
                {
                    if (ent.GetType() == typeof(DrawLine) || ent.GetType() == typeof(Draw2PointArc))
                    {
                        uint[] apts = ent.GetAnnotationPointNos();
                        foreach (LinkedPair lp in annotationPairs.Values)
                        {
                            if (lp.SamePoints(apts))
                            {
                                ent.LinkID = lp.AnnotationId;
                                lp.EntityId = ent.ID;
                            }
                        }
                    }//if last point entity
                }
            }
        }

        /// <summary>
        /// Hands matching segments to the annotation list manager and returns the sum of what it
        /// reports. With null or short vertices every segment matches; equal vertices need one hit
        /// among the segment's annotation points, different ones need two. Vertices 4 and 7 match a
        /// segment on 4 and 7 but not one on 4 and 9. onlyLinked skips segments with LinkID 0.
        /// </summary>
        public int GetAnnotationEntities(AnnotationListManager annoListMgr, uint[] vertices, bool onlyLinked)
        {
            int cnt = 0;
            foreach (Entity obj in _entityList.ToArray())
            {
                if (obj != null && !obj.Deleted && !obj.Deleted)
                {
                    if (obj.GetType() == typeof(DrawLine) || obj.GetType() == typeof(Draw2PointArc))
                    {
                        if (obj.LinkID != 0 || !onlyLinked)
                        {
                            Entity onee = obj;
                            int assigned = 2;
                            int atCnt = 0;
                            if (vertices == null || vertices.Length < 2) { atCnt = 2; }
                            else
                            {
                                if (vertices[0] == vertices[1]) { assigned = 1; }

                                uint[] onept = onee.GetAnnotationPointNos();
                                for (int i = 0; i < onept.Length; i++)
                                {
                                    if (vertices[0] == onept[i]) { atCnt++; }
                                    else if (vertices[1] == onept[i]) { atCnt++; }
                                }
                            }
                            if (atCnt >= assigned)
                            {
                                cnt = cnt + annoListMgr.AddAnnotationEntity(obj);
                            }
                        }

                    }
                }
            }
            return cnt;
        }

        //If the file is too old to always have a line at the end, always create an alternate version that
        //does use an endpoint - this shouldn't corrupt the file further to the prior alignment problem

        private uint CreateEntityAndAddToLayer(Entity from, char type)
        {
            // Keeps the entity's direction.
            return CreateEntityAndAddToLayer(from, type, false);
        }

        /// <summary>
        /// Rebuilds an entity from its point numbers: arcs pass their ends (points 0 and 2) and
        /// their centre (point 1). reverse swaps the ends of lines only. The link id is carried
        /// over.
        /// </summary>
        private uint CreateEntityAndAddToLayer(Entity from, char type, bool reverse)
        {
            uint pt1 = from.GetPointNo(0);
            uint pt2 = 0;
            uint pt3 = 0;
            if (from.GetType() == typeof(Draw2PointArc))
            {
                pt2 = from.GetPointNo(2);
                pt3 = from.GetPointNo(1);
            }
            else
            {
                pt2 = from.GetPointNo(1);
            }
            if (reverse && from.GetType() == typeof(DrawLine))
            {
                return CreateEntityAndAddToLayer(pt2, pt1, pt3, type, from.LinkID);
            }
            else
            {
                return CreateEntityAndAddToLayer(pt1, pt2, pt3, type, from.LinkID);
            }
        }

        private uint CreateEntityAndAddToLayer(uint pt1, uint pt2, uint pt3, char type)
        {
            return CreateEntityAndAddToLayer(pt1, pt2, pt3, type, 0);
        }

        /// <summary>
        /// Creates a line when two of the points are valid in the store, an arc when all three are,
        /// and nothing otherwise. Returns pt1 for Tool.CW and pt2 for any other type, and callers
        /// chain this as the next vertex.
        /// </summary>
        private uint CreateEntityAndAddToLayer(uint pt1, uint pt2, uint pt3, char type, long linkID)
        {
            int vpts = 0;
            MCfilept pt1ep = dac.mcd.GetFilePoint(pt1);
            if (pt1ep != null) { if (pt1ep.IsValid()) { vpts++; } }
            MCfilept pt2ep = dac.mcd.GetFilePoint(pt2);
            if (pt2ep != null) { if (pt2ep.IsValid()) { vpts++; } }
            MCfilept pt3ep = null;
            if (pt3 != 0)
            {
                pt3ep = dac.mcd.GetFilePoint(pt3);
                if (pt3ep != null) { if (pt3ep.IsValid()) { vpts++; } }
            }
            if (vpts == 2)
            {
                DrawLine line = new DrawLine(dac, pt1ep.east, pt1ep.north, pt2ep.east, pt2ep.north);
                line.SetPointNo(0, pt1);
                line.SetPointNo(1, pt2);
                line.AddObjectToDrawingAndMC(this, true);
                line.LinkID = linkID;
            }
            else if (vpts == 3)
            {
                Draw2PointArc arc = new Draw2PointArc(dac, pt1ep.east, pt1ep.north, pt2ep.east, pt2ep.north, pt3ep.east, pt3ep.north);
                arc.SetPointNo(0, pt1);
                arc.SetPointNo(1, pt3);
                arc.SetPointNo(2, pt2);
                arc.AddObjectToDrawingAndMC(this, true);
                arc.LinkID = linkID;
            }

            if (type == Tool.CW) { return pt1; }
            return pt2;
        }

        /// <summary>
        /// Orders by ZOrder ascending. Anything that is not a Layer compares equal.
        /// </summary>
        public int CompareTo(Object obj)
        {
            Layer compareFrom = obj as Layer;
            int result = 0;
            if (compareFrom != null)
            {
                if (compareFrom.ZOrder == this.ZOrder) { return 0; }
                if (compareFrom.ZOrder > this.ZOrder) { result = -1; }
                else { result = 1; }
            }
            return result;
        }
    }//layer

}
