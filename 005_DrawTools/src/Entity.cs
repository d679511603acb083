/*
 * Defines the abstract base for every drawable feature: points, lines, two- and three-point arcs,
 * text and images. Each entity keeps four per-vertex collections indexed by the same vertex
 * position: coordinates, heights, symbol indexes and point numbers. A point number lets a missing
 * coordinate be read back from the file points. Settings or SetId must wire the entity to its draw
 * area control and managers before drawing, lookups or persistence, and Final detaches it again.
 * Drawing, hit testing and geometry are virtual with empty or neutral defaults. Persistence picks
 * the layer record call from the exact runtime type, and keeps the drawing layers and file layer
 * records in step through the AddObjectTo… and DeleteObjectFrom… families.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using Base.Drawing;
using JaltaRa;
using PointF = Base.Drawing.PointF;

namespace DrawTools {
    /// <summary>
    /// Summary description for Entity.
    /// </summary>
    [Serializable]
    public abstract class Entity : IComparable , IDisposable {        
        /// <summary>
        /// A value of -1 means no pen override; Settings resets it to -1 on every call, and
        /// ToString prints the current value.
        /// </summary>
        public int penOverride = -1;            //this should ideally be done with a collection of properties but for simplicity this is done.
        private bool _visible = true;           // default visibility is true
        /// <summary>
        /// Starts true, so an entity is locked unless something clears it; the setter only assigns
        /// when the value actually changes.
        /// </summary>
        private bool _Locked = true;            // false when drawing, true afterwards.
        public bool Front = true;               // is this record bring drawn in the forwards or backwards direction.
        public bool GeometryValid = true;       // is the feature valid geometry, (needed for split tool, sends message "not a valid split point")

        /// <summary>
        /// Index constants into the per-vertex collections: start and arcstart share slot 0,
        /// lineend and arcmidorcentre share slot 1, and arcend is slot 2, so a line's end and an
        /// arc's centre live at the same index.
        /// </summary>
        public const int start = 0;
        public const int lineend = 1;
        public const int arcstart = 0;
        public const int arcmidorcentre = 1;
        public const int arcend = 2;
        /// <summary>
        /// Passed to the default snap colour in DrawTracker for selected or querying trackers, and
        /// reset to 0 every time Selected is assigned.
        /// </summary>
        public int trackerOverrideColour;   //used when drawing trackers to indicate TAP error
        /// <summary>
        /// Only ordering uses this value: CompareTo sorts entities ascending by it, so higher
        /// values come later.
        /// </summary>
        private int _zOrder;                //z-order of tracker so that it can be drawn last ie. on top.

        private bool _selected;
        private bool _Hovering;
        /// <summary>
        /// Set to true whenever Selected or Hovering becomes true and never cleared in this class;
        /// while true, BitmapCoords reports false.
        /// </summary>
        public bool RecentEntry;            // recently hovered or selected
        public bool TemporaryEntry;         // Has the record yet to be added to the MCD data?
        public bool Dirty;                  // Has the record changed since the last Undo/Redo/Read MCD.

        public bool AttributesExploded;     // Has the spread out the attributes ie. annotation etc. Need for undo/redo to work as it can cause double ups.

        //used for changing tracker colour when highlignting a snap
        public int SnapType;
        /// <summary>
        /// Compared against 1-based handle numbers in DrawTracker; -1 means no particular handle is
        /// targeted.
        /// </summary>
        public int SnapHandle;
        /// <summary>
        /// AllowNew and QueryTracker together choose which colour branch DrawTracker uses for a
        /// handle that is not snapping.
        /// </summary>
        public bool AllowNew;           //is a new point / extension?
        public bool QueryTracker;           //is a querying a new point?
        /// <summary>
        /// Handed to the layer record's AddPoint when a DrawPoint is written by AddObjectToMCLayer.
        /// </summary>
        public bool UniqueAdd;
        public bool IsAligned;              // set by DGS align command.

        #region Parameters
        //Points, Heights
        protected EntityPointConcurrentBag Points;
        protected EntityHeightConcurrentBag Heights;
        protected EntitySymbolConcurrentBag Symbols;
        /// <summary>
        /// When a coordinate is missing from Points, GetPointD resolves the point number stored
        /// here through mcdMng, so an entity can hold only numbers and still report positions.
        /// </summary>
        protected EntityPointNoConcurrentBag PointNos;
        public bool Contourable = false;
        public string Code;                     //for csv import with code without symbol ie. fence post need a reference code.
        public int linetype = 0;                //line type for line string.
        /// <summary>
        /// dac, mcdMng, layerMng and PgmSet are null after Initialize and Final and are filled by
        /// Settings; many members dereference them unchecked, so Settings or SetId must come first,
        /// and IsValid reports false while any of them is null.
        /// </summary>
        protected DrawAreaControl dac;           //data area for each form
        protected MCDManager mcdMng;             //mcd ref for each form                                    
        protected LayerManager layerMng;            //layer mcd ref for each form
        protected CommonSettings.CurrentSettings PgmSet;         //program info for each form
        public long LayerID;                //layer information.
        /// <summary>
        /// Holds the handle number that is locked, or 0 for none; SetHandleLocked writes 1 or 2,
        /// deselecting resets it to 0, and a non-zero value makes DrawTracker draw even when the
        /// entity is not selected.
        /// </summary>
        public short LockHandle;                // current locked handle, 0-able to move, 1 handle 1 is locked, 2 handle 3 is locked
        #endregion
        #region MC Attributes

        /// <summary>
        /// Zero means no ID has been assigned yet; SetId fills it from the file's next ID, and the
        /// layer record add and remove calls use it as the record key.
        /// </summary>
        private long _ID;                                                       // Unique ID per record within the file (MC_CONSTANTS.BASE_FILEPT_ID)
        public long ID  {
            get { return _ID; }
            set { _ID = value; }
        }

        public bool Visible  {
            get { return _visible; }
            set {
                if ( _visible != value ) {
                    _visible = value;
                }
            }
        }

        public bool Locked  {
            get { return _Locked; }
            set {
                if ( _Locked != value ) {
                    _Locked = value;
                }
            }
        }
        private bool _deleted;
        /// <summary>
        /// Set by Delete, DeletePoint and AddNewGuideInitial, and by AddObjectToMCLayer when no
        /// file layer exists for the entity's layer; IsValid returns false and AddNewGuideObject
        /// stops while it is true.
        /// </summary>
        public bool Deleted  {
            get { return _deleted; }
            set {
                if ( _deleted != value ) {
                    _deleted = value;
                }
                if ( dac != null ) {
                    _deleted = value;
                }
            }
        }
        /// <summary>
        /// Zero means no link; Dispose reads it before deleting.
        /// </summary>
        private long _linkID = 0;
        public long LinkID  {
            get { return _linkID; }
            set {
                if ( _linkID != value ) {
                    _linkID = value;
                }
            }
        }
        private bool _selectInternalLayer = true;
        public bool SelectInternalLayer  {
            get { return _selectInternalLayer; }
            set {
                if ( _selectInternalLayer != value ) {
                    _selectInternalLayer = value;
                }
            }
        }

        /// <summary>
        /// Uses exact type equality, so only DrawLine maps to LINE and only Draw2PointArc maps to
        /// CCW; subclasses of either, and all other kinds including text and images, report PNT.
        /// </summary>
        public char EntityType {
            get {
                if ( GetType() == typeof( DrawLine ) ) {
                    return Tool.LINE;
                }
                if ( GetType() == typeof( Draw2PointArc ) ) {
                    return Tool.CCW;
                }
                return Tool.PNT;
            }
        }
        #endregion


        /// <summary>
        /// Initialize is virtual, so a derived override runs here before the derived constructor
        /// body has executed.
        /// </summary>
        public Entity() {
            Initialize();
        }

        /// <summary>
        /// Dispose releases nothing directly; it goes through the virtual Delete, which in this
        /// class only hides the entity and marks it deleted, while Clear and Final are what empty
        /// and detach it.
        /// </summary>
        public void Dispose() {
            if ( _linkID != 0 ) {
                Delete();
            }
            Delete();
        }

        /// <summary>
        /// Example: ID 42, deleted, no pen override gives "42 (Dead) PEN: -1".
        /// </summary>
        public override string ToString() {
            return ID.ToString() + ( Deleted ? " (Dead)" : "" ) + " PEN: " + penOverride.ToString();
        }

        /// <summary>
        /// Remove all resources used by an instance of a drawn object.
        /// </summary>
        public virtual void Delete() {
            // The base Delete only changes flags; the collections and manager references stay
            // intact, so a deleted entity can still be read or re-added.
            Visible = false;
            Deleted = true;
        }
        /// <summary>
        /// Length record specifically for lines and arcs.
        /// </summary>
        public virtual double GetLength() {
            // Lines and arcs supply real lengths; every other kind reports 0, as does the distance
            // query below.
            return 0;
        }
        public virtual double GetDistanceFrom( JaltaRa.PointD here ) {
            return 0;
        }
        /// <summary>
        /// The base only records that attributes were exploded; overrides that spread out
        /// annotation should still set this flag so undo and redo can tell it has been done.
        /// </summary>
        public virtual void ExplodeAttributes() {
            AttributesExploded = true;
        }

        public virtual void PerpendicularOffset( Entity fromEntity, double offset ) {
        }

        /// <summary>
        /// Returns a boolean specifying whether the entity is in a valid state.
        /// </summary>
        /// <returns></returns>
        public virtual bool IsValid() {                                        // Called when MCD Read to verify.  Must call initialized first for pgmset,dac,mcdmng etc...
            // Returns false until Settings has wired every manager, and after that reports only
            // whether the entity is deleted.
            if ( dac == null || PgmSet == null || mcdMng == null || layerMng == null ) {
                return false;
            }
            return ( !Deleted );
        }

        /// <summary>
        /// Returns false and leaves the collections untouched if the entity was never wired;
        /// otherwise it empties the collections and drops every manager reference, so Settings must
        /// run again before any drawing or lookup.
        /// </summary>
        public virtual bool Final() {
            if ( dac == null ) {
                return false;
            }
            Clear();
            // Need to null out internal attributes
            dac = null;
            mcdMng = null;
            layerMng = null;
            PgmSet = null;
            return true;
        }


        /// <summary>
        /// Initialize is called before begining a draw object in order to capture 
        /// the points in world coordinates.
        /// </summary>
        protected virtual void Initialize() {
            // Collections are created only when missing, so a repeated call keeps existing vertex
            // data, but the manager references are always cleared.
            if ( this.Points == null ) { this.Points = new EntityPointConcurrentBag(); }
            if ( this.Heights == null ) { this.Heights = new EntityHeightConcurrentBag(); }
            if ( this.Symbols == null ) { this.Symbols = new EntitySymbolConcurrentBag(); }
            if ( this.PointNos == null ) { this.PointNos = new EntityPointNoConcurrentBag(); }
            mcdMng = null;                                                      // mcdMng,layerMng,dac,PgmSet etc... are set in the Settings function always called before Drawing starts.
            dac = null;
            layerMng = null;
            PgmSet = null;
        }

        /// <summary>
        /// Selecting marks the entity as recently touched; deselecting releases any locked handle;
        /// both paths clear the snap override colour.
        /// </summary>
        public bool Selected {
            get { return _selected; }
            set {
                _selected = value;
                if ( _selected ) {
                    RecentEntry = true;
                } else {
                    LockHandle = 0;
                }
                trackerOverrideColour = 0; //clear old snap colours.
            }
        }
        /// <summary>
        /// True only for a settled entity that is not selected, not temporary and not recently
        /// hovered or selected.
        /// </summary>
        public bool BitmapCoords {
            get {
                return ( !Selected && !TemporaryEntry && !RecentEntry ); //need to use the bitmap for editing.
            }
        }

        public bool Hovering {
            get { return _Hovering; }
            set {
                _Hovering = value;
                if ( _Hovering ) {
                    RecentEntry = true;
                }
            }
        }

        public int ZOrder {                         // Z-Order of tracker for find 
            get { return _zOrder; }
            set {
                _zOrder = value;
            }
        }

        /// <summary>
        /// The base reports no handles, so the tracker loop, extents and hit test do nothing unless
        /// a derived class overrides this.
        /// </summary>
        public virtual int HandleCount {
            get { return 0; }
        }

        // Implement in child class
        public virtual void Draw( Base.Drawing.GraphicsObject g, DrawControlManager dcm, int pen ) {
            // The three-argument form always draws in bitmap coordinates by passing true.
            Draw( g, dcm, pen, true );

        }

        public virtual void Draw( GraphicsObject g, DrawControlManager dcm, int pen, bool BitmapNotScreen ) {}


        // Draws the draw object using the direct graphics
        public virtual void Draw( GraphicsObject g, DrawControlManager dcm, int pen, RectangleF rect, bool BitmapNotScreen ) {

        }   // end Draw(In schema coords)
        public virtual void Draw( DXFManager dxf, GraphicsObject e, DrawControlManager dcm, int pen, bool BitmapNotScreen ) {

        }   // end Draw




        // Draws the draw object using the passed graphics
        public virtual void DrawWorker( Base.Drawing.GraphicsObject g, DrawControlManager dcm, int pen, JaltaRa.PointD fpt, JaltaRa.PointD tpt, JaltaRa.PointD cpt, bool BitmapNotScreen ) {

        }   // end DrawWorker


        /// <summary>
        /// Draws point symbol regardless of point or line settings.
        /// </summary>
        /// <param name="g">Parent picturebox to draw too.</param>
        /// <param name="dcm">parent draw control manager.</param>
        /// <param name="pen">pen to draw with.</param>
        /// <param name="symix">index of symbol.</param>
        /// <param name="BitmapNotScreen">true if using bitmap coords.</param>
        public virtual void DrawSnapSymbol( Base.Drawing.GraphicsObject g, DrawControlManager dcm, int pen,int symix, bool BitmapNotScreen ) {
            // Pen or symbol -1 means unset and nothing is drawn; otherwise the symbol is placed at
            // vertex 0 through the symbol manager of dac, which must already be set.
            if ( pen == -1 || symix == -1 ) {  // pen or symbol are not set skip.
                return;
            }
            dac.SymMng.DrawPointSymbol( null, g, dcm, pen, symix, GetPointD( start ), BitmapNotScreen );
        }

        /// <summary>
        /// Overide for work on drawing trackers.
        /// Assume separate snap pen for all snap handles and specific colour for each handle.
        /// </summary>
        /// <param name="g">Graphics to draw the tacker on.</param>
        /// <param name="dcm"></param>

        
        // Draws a tracker for this object
        public virtual void DrawTracker(Base.Drawing.GraphicsObject g, DrawControlManager dcm, bool BitmapNotScreen) {
            // A tracker is drawn only when the entity is selected or has a locked handle.
            if ( !Selected && LockHandle == 0 ) { //may be 0,1,2
                return; // no need to draw a tracker.
            }
            // The colour variable is carried across loop iterations, so a handle that matches none
            // of the colour branches below keeps the previous handle's colour.
            Color color = dcm.SnapMng.GetDefaultSnapColor();
            // Handles are 1-based up to HandleCount, and the last handle is treated as the snap
            // handle.
            for ( short handle = 1 ; handle <= HandleCount ; handle++ ) {
                bool snapHandle = ( handle == HandleCount );
                bool drawSnap = ( QueryTracker && TemporaryEntry );
                Rectangle rect;
                // Only the last handle gets the enlarged snap rectangle, and only when a snap type
                // is set and SnapHandle is not -1.
                if ( snapHandle && SnapType != 0 && SnapHandle != -1 ) {// if snap type is set and selected to snap to.
                    rect = GetDrawnSnapHandleRectangle( handle, BitmapNotScreen); // If point or line tool enlarge handle.
                } else {
                    rect = GetDrawnHandleRectangle( handle, BitmapNotScreen );
                }
                // Because && binds tighter than ||, this reads as (SnapType 4 and SnapHandle is -1
                // or this handle) or (last handle and any snap type). Example: SnapType 4,
                // SnapHandle 2, three handles gives snap colour to handles 2 and 3, while handle 1
                // falls through to the default rules.
                if ( ( SnapType == 4 ) && ( SnapHandle == -1 || SnapHandle == handle ) || snapHandle && SnapType != 0 ) {
                    dcm.SnapMng.SetSnapColor( ref color, SnapType, AllowNew ); //special case for handle 1 of snap tracker as it can reverse
                } else if ( AllowNew && !QueryTracker ) { //use pentemp If ctrl then use rubber band white, otherwise use pen in use tracker.
                    dcm.SnapMng.SetDefaultSnapColor( ref color, true );
                } else if ( QueryTracker || ( Selected && !TemporaryEntry ) ) {
                    dcm.SnapMng.SetDefaultSnapColor( ref color, false,trackerOverrideColour );
                }
                // A temporary querying tracker first gets an unfilled snap-sized outline, and the
                // filled handle rectangle is then drawn over it.
                if ( drawSnap ) {
                    DrawingToolsEx.DrawRectangle( g, color, GetDrawnSnapHandleRectangle(handle,BitmapNotScreen), false);
                }
                DrawingToolsEx.DrawRectangle( g, color, rect, true );
                // A locked handle gets a red lock mark; lines also get a padlock image placed one
                // image size up and left of the handle.
                if ( IsHandleLocked( handle ) ) {
                    DrawingToolsEx.DrawRectangleLock( g, Base.Drawing.Color.Red, rect );
                    if ( this.GetType() == typeof(DrawLine)) {
                        try {
                            using (Base.Images.BitmapObject img = dac.GetApp().Images.Items( "dgs" ).GetImageObject( "Common.Padlock-3-48" )) {
                                rect.X -= img.Width;
                                rect.Y -= img.Height;
                                
                                // The three points give the destination upper-left, upper-right
                                // and lower-left corners, so the image is drawn unscaled at its
                                // own width and height.
                                PointF[] croods = new PointF[3];
                                croods[0] = new PointF( rect.X, rect.Y );
                                croods[1] = new PointF( rect.X + img.Width, rect.Y );
                                croods[2] = new PointF( rect.X, rect.Y + img.Height );

                                DrawingToolsEx.DrawImagePartWorker( g, img, croods,new RectangleF(0,0,img.Width,img.Height),null);
                            }
                            //draw padlock
                        } catch {
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Handle numbers are 1-based, so LockHandle 0 never matches a real handle.
        /// </summary>
        public virtual bool IsHandleLocked( short handleNo ) {
            return ( LockHandle == handleNo );
        }
        /// <summary>
        /// DrawPoint always locks handle 1. A DrawLine locks handle 1 when ptno is its first point
        /// number and handle 2 for any other value, even one not on the line. Any other type is
        /// left unchanged. Because `is` is used, subclasses match too. With no point numbers the
        /// array is three zeros, so ptno 0 locks handle 1.
        /// </summary>
        public virtual void SetHandleLocked( uint ptno) {
            if ( this is DrawPoint ) {
                LockHandle = 1;
                return; 
            }
            if ( this is DrawLine ) {
                uint[] pts = GetAllPointNos();
                if ( pts != null ) {
                    if ( pts[0] == ptno ) {
                        LockHandle = 1;
                        return;                        
                    } else {
                        LockHandle = 2;
                        return;
                    }                    
                }
            }
        }

        // Create a copy of an entity
        public virtual Entity Clone() {
            // Every concrete entity must override Clone; CopyTo is the helper for copying
            // attributes into the new instance.
            throw new Exception( "Error: DrawTools.Entity.Clone() is not overridden." );
        }

        /// <summary>
        /// Adjusts from and to, records if symbols left at from or to points. (lines)
        /// </summary>
        /// <param name="dcm">parent drawing control manager.</param>
        /// <param name="fpt">from point in world coordinates, can be altered to allow for symbol.</param>
        /// <param name="tpt">to point in world coordinates, can be altered to allow for symbol.</param>
        public void CutLineAtSymbol( DrawControlManager dcm, JaltaRa.PointD fpt, JaltaRa.PointD tpt ,ref double ef,ref double nf ,ref double et,ref double nt) {
            // Nothing is trimmed when the drawing control is DGS and only zero symbols are drawn.
            if ( dcm.IsDGS && DrawTools.App.AppManager.IsPointDrawZeroSymbolOnly ) {
                return;
            }
            // For each end that carries a symbol (index greater than 0) with a non-zero break
            // radius, the angle from polar on the two points and that radius go to coord, which
            // fills the matching ref pair; the points themselves are not altered.
            if ( GetSymbol( start ) > 0 ) {//from
                double radius = GetSymbolBreakRadius( dcm, start );
                if ( !radius.iszero() ) {
                    double ang = 0;
                    double dist = 0;
                    tpt.polar( fpt, ref ang, ref dist );
                    JaltaRa.SurveyMaths.coord( ang, radius, ref ef, ref nf );
                }
            }
            // The lineend test mirrors the start branch: the same polar call on fpt and tpt, with
            // the lineend break radius, and the result goes to et and nt instead.
            if ( GetSymbol( lineend ) > 0 ) {//to
                double radius = GetSymbolBreakRadius( dcm, lineend );
                if ( !radius.iszero() ) {
                    double ang = 0;
                    double dist = 0;
                    tpt.polar( fpt, ref ang, ref dist );
                    JaltaRa.SurveyMaths.coord( ang, radius, ref et, ref nt );
                }
            }
        }
        /// <summary>
        /// Adjusts arcs from,to and centre points, records if symbols left at from,mid or to points. (arcs)
        /// </summary>
        /// <param name="dcm">managed draw control ref.</param>
        /// <param name="fpt">from point</param>
        /// <param name="tpt">to point</param>
        /// <param name="cpt">cp</param>
        public void CutArcAtSymbol( DrawControlManager dcm, ref JaltaRa.PointD fpt, ref JaltaRa.PointD tpt, ref JaltaRa.PointD cpt ) {
            // As for lines, DGS drawing with zero-symbol-only points leaves the arc untouched.
            if ( dcm.IsDGS && DrawTools.App.AppManager.IsPointDrawZeroSymbolOnly )  {
                return;
            }

            // Trimming is considered only when a symbol sits at the arc start (slot 0) or arc end
            // (slot 2).
            if ( GetSymbol( start ) > 0 || GetSymbol( arcend ) > 0 ) { //symbols, work out radius and angle to fpt, tpt, or cpt
                double dangfc = 0, dangfco = 0, dangtc = 0, dangtco = 0, radius; //assume same side for from and to.
                double ef = 0, nf = 0, et = 0, nt = 0, eo = 0, no = 0;
                // Angle pairs for the from and to points relative to the centre; the later
                // acceptance tests compare candidates against these.
                JaltaRa.SurveyMaths.polar( fpt, cpt, ref dangfc, ref dangfco );
                JaltaRa.SurveyMaths.polar( tpt, cpt, ref dangtc, ref dangtco );

                int symfrom = GetSymbol( start );
                int symto = GetSymbol( start );
                // A full circle whose start carries a symbol is opened up: the break circle around
                // fpt meets the arc circle at two places, one becomes the new tpt and the other
                // the new fpt, leaving a gap at the symbol.
                if ( symfrom > 0 && fpt.IsEqual( tpt ) ) { //cuts circle in two.
                    radius = GetSymbolBreakRadius( dcm, start );
                    if ( !radius.iszero() ) {
                        JaltaRa.SurveyMaths.arc_arc_intersection( dangfco, radius, fpt.X, fpt.Y, cpt.X, cpt.Y, ref et, ref nt, ref ef, ref nf );
                        JaltaRa.SurveyMaths.polar( et - cpt.X, nt - cpt.Y, ref dangtco, ref dangtc );
                        tpt.X = et; tpt.Y = nt;
                        fpt.X = ef; fpt.Y = nf;
                    }
                } else {
                    // For a start symbol, the first intersection is accepted when included_angle
                    // reports 0 or its angle equals the from angle; otherwise the second
                    // intersection gets the same test, and if neither passes fpt stays where it
                    // was.
                    if ( symfrom > 0 ) {
                        radius = GetSymbolBreakRadius( dcm, start );
                        if ( !radius.iszero() ) {
                            JaltaRa.SurveyMaths.arc_arc_intersection( dangfco, radius, fpt.X, fpt.Y, cpt.X, cpt.Y, ref et, ref nt, ref ef, ref nf );
                            JaltaRa.SurveyMaths.polar( et - cpt.X, nt - cpt.Y, ref dangtco, ref dangtc );
                            if ( ( ( JaltaRa.SurveyMaths.included_angle( dangfc, dangtc, dangtco ) == 0 ) || dangfc.isequal( dangtc ) ) ) {
                                fpt.X = et; fpt.Y = nt;
                            } else {
                                JaltaRa.SurveyMaths.polar( ef - cpt.X, nf - cpt.Y, ref dangtco, ref dangtc );
                                if ( ( ( JaltaRa.SurveyMaths.included_angle( dangfc, dangtc, dangtco ) == 0 ) || dangfc.isequal( dangtc ) ) ) {
                                    fpt.X = ef; fpt.Y = nf;
                                }
                            }
                            // The from angles are recomputed from the possibly moved fpt so that
                            // the end-point test below measures against the trimmed start.
                            JaltaRa.SurveyMaths.polar( fpt, cpt, ref dangfc, ref dangfco );
                        }
                    }
                    // The end symbol is read from slot 2 here, and the same intersection and
                    // acceptance test is applied to tpt.
                    symto = GetSymbol( arcend );
                    if ( symto > 0 ) {
                        radius = GetSymbolBreakRadius( dcm, arcend );
                        if ( !radius.iszero() ) {
                            JaltaRa.SurveyMaths.arc_arc_intersection( dangfco, radius, tpt.X, tpt.Y, cpt.X, cpt.Y, ref et, ref nt, ref ef, ref nf );
                            JaltaRa.SurveyMaths.polar( et - cpt.X, nt - cpt.Y, ref dangtco, ref dangtc );
                            if ( ( ( JaltaRa.SurveyMaths.included_angle( dangfc, dangtc, dangtco ) == 0 ) || dangfc.isequal( dangtc ) ) ) {
                                tpt.X = et; tpt.Y = nt;
                            } else {
                                JaltaRa.SurveyMaths.polar( ef - cpt.X, nf - cpt.Y, ref dangtco, ref dangtc );
                                if ( ( ( JaltaRa.SurveyMaths.included_angle( dangfc, dangtc, dangtco ) == 0 ) || dangfc.isequal( dangtc ) ) ) {
                                    tpt.X = ef; tpt.Y = nf;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Releases unmanaged resources and performs and other cleaup operations before
        /// the instance is destroyed( explicit calling).
        /// </summary>
        /// <remarks>The default implementation removes all points from the points
        /// collection. Override this function to clean up such resources as
        /// brushes, fonts and pens in a derived (inheriting) class.</remarks>
        public virtual void Clear() {
            // Any exception while clearing is swallowed; the collections stay allocated, only
            // emptied.
            try {
                if ( Points != null ) {
                    Points.Clear();
                }
                if ( Heights != null ) {
                    Heights.Clear();
                }
                if ( Symbols != null ) {
                    Symbols.Clear();
                }
                if ( PointNos != null ) {
                    PointNos.Clear();
                }
            } catch {
            }
        }

        /// <summary>
        /// Returns a JaltaRa.PointD in world coordinates representing one of the
        /// drawing object's sizing handles. Handle numbers are 1 based. A value
        /// of 1 specifies the first handle.
        /// Override in derived classes if necessary.
        /// </summary>
        public virtual JaltaRa.PointD GetHandleD( int handleNumber ) {
            // Derived classes return real handle positions; the base places every handle at the
            // origin.
            return new JaltaRa.PointD( 0, 0 );
        }
        /// <summary>
        /// The base ignores the bitmap flag and forwards to the one-argument form, which returns
        /// the origin.
        /// </summary>
        public virtual JaltaRa.PointI GetScreenHandle( int handleNumber, bool bitmap ) {
            return GetScreenHandle( handleNumber );
        }

        public virtual JaltaRa.PointI GetScreenHandle( int handleNumber ) {            
            return new JaltaRa.PointI( 0, 0 );
        }

        /// <summary>
        /// Returns a rectangle representing the handle at the given world offset and handle size.
        /// </summary>
        public virtual Rectangle GetHandleRectangle( int handleNumber ) {
            // Always asks for bitmap coordinates, and requires dac and its draw control manager to
            // be set.
            JaltaRa.PointD handlePoint = GetHandleD( handleNumber );
            return dac.DcmMng.GetDrawnHandleRectangle( handlePoint, true ); //always bitmap;
        }

        /// <summary>
        /// Returns a rectangle representing the handle at the drawn coordinates
        /// Includes snap handle for current touch
        /// </summary>
        /// <param name="handleNumber">handle to test.</param>
        /// <returns>rectangle of the handle.</returns>
        public virtual Rectangle GetDrawnHandleRectangle( int handleNumber ) {      
            JaltaRa.PointD handlePoint = GetHandleD( handleNumber );
	        return dac.DcmMng.GetDrawnHandleRectangle( handlePoint, true );  //always bitmap;
        }

        /// <summary>
        /// Same as the overload above, but the caller chooses bitmap or screen coordinates.
        /// </summary>
        public virtual Rectangle GetDrawnHandleRectangle( int handleNumber, bool bitmapNotScreen ) {
            JaltaRa.PointD handlePoint = GetHandleD( handleNumber );
            return dac.DcmMng.GetDrawnHandleRectangle( handlePoint, bitmapNotScreen );  
        }

        /// <summary>
        /// This overload always uses screen coordinates (false), matching HitTest, which tests the
        /// touch point in screen space.
        /// </summary>
        public virtual Rectangle GetDrawnSnapHandleRectangle( int handleNumber ) {
            return GetDrawnSnapHandleRectangle( GetHandleD( handleNumber ), false );
        }
        public virtual Rectangle GetDrawnSnapHandleRectangle( int handleNumber, bool BitmapOrScreen ) {
            return GetDrawnSnapHandleRectangle( GetHandleD( handleNumber ), BitmapOrScreen );
        }
        /// <summary>
        /// Returns an empty default rectangle when the entity is not wired to a draw control
        /// manager, instead of throwing like the other handle rectangle methods.
        /// </summary>
        public virtual Rectangle GetDrawnSnapHandleRectangle( JaltaRa.PointD pointD, bool BitmapOrScreen ) {
            if ( dac != null && dac.DcmMng != null ) {
                return dac.DcmMng.GetDrawnSnapHandleRectangle( pointD, BitmapOrScreen );
            }
            return default( Rectangle ); 
        }

        
        /// <summary>
        /// Gets a width,height and 'LocateOffset' extents rectangle, 
        /// that can be used to determine the basics sizing.
        /// </summary>
        /// <returns>Rectangle based on the extents of the point collection.
        /// height is height of drawn text or point symbol so isn't really an accurate extents.</returns>
        public virtual RectangleF GetExtentsRectangleF() {
            // The min and max are seeded with ±999999 and widened by every handle. Example:
            // handles (10,20) and (30,5) give (10,5,20,15). With no handles the result keeps the
            // seeds: (999999,999999,-1999998,-1999998). Only an exact DrawImage asks for bitmap
            // handle coordinates.
            JaltaRa.PointI ptl = new JaltaRa.PointI( 999999, 999999 );
            JaltaRa.PointI pth = new JaltaRa.PointI( -999999, -999999 );
            for ( int i = 1; i <= HandleCount; i++ ) {
                JaltaRa.PointI handle = this.GetScreenHandle( i, GetType() == typeof( DrawImage ) );
                if ( handle.X < ptl.X ) ptl.X = handle.X;
                if ( handle.X > pth.X ) pth.X = handle.X;
                if ( handle.Y < ptl.Y ) ptl.Y = handle.Y;
                if ( handle.Y > pth.Y ) pth.Y = handle.Y;
            }
            return new RectangleF( ptl.X,
                                   ptl.Y,
                                   pth.X - ptl.X,
                                   pth.Y - ptl.Y
                                   );
        }

        /// <summary>
        /// Returns the first 1-based handle whose screen snap rectangle contains the touch point,
        /// so lower handle numbers win where rectangles overlap, and -1 when none does.
        /// </summary>
        public virtual int HitTest( DrawControlManager dcmMng ) {
            for ( int i = 1; i <= HandleCount; i++ ) {
                if ( GetDrawnSnapHandleRectangle( i ).Contains( dcmMng.Touch.ScreenPoint.X, dcmMng.Touch.ScreenPoint.Y ) ) {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Default implementation, no hit. Can be overridden in derived classes.
        /// </summary>
        /// <param name="point"></param>
        protected virtual bool PointInObject( JaltaRa.PointI point ) {
            return false;
        }
        /// <summary>
        /// Cursor to use when dragging tracker.
        /// </summary>
        /// <param name="handleNumber">Currently selected tracker number.</param>
        /// <returns>Cursor to use when dragging ( default is resizing nodesw).</returns>
        public virtual Base.Cursor GetHandleCursor( int handleNumber ) {
            return Base.Platform.GetCursor( Base.CursorType.SizeNWSE );
        }

        /// <summary>
        /// Testing whether intersects rectangle.
        /// </summary>
        /// <returns></returns>
        public virtual bool IntersectsWith( Rectangle rectangle, WorldPoint[] poly ) {
            return false;
        }
        /// <summary>
        /// An entity must first intersect; crossing mode then accepts it, a DrawPoint is always
        /// accepted, and otherwise it must also lie within the rectangle or polygon. With the base
        /// IntersectsWith returning false, the base always answers false.
        /// </summary>
        public virtual bool IntersectsWith( Rectangle rectangle, WorldPoint[] poly ,bool crossing) { //testing within another method
            if ( IntersectsWith( rectangle,poly ) ) {
                if ( crossing || GetType() == typeof( DrawPoint ) || WithinRectangle(rectangle,poly) ) {
                    return true;
                }
            }
            return false;
        }
        public virtual bool IntersectsWith( double frome, double fromn, double toe, double ton ) {
            return false;
        }
        /// <summary>
        /// Testing whether within rectangle.
        /// </summary>
        /// <returns></returns>
        public virtual bool WithinRectangle( Rectangle rectangle, WorldPoint[] poly ) {
            return false;
        }
        
        /// <summary>
        /// Is the point number one on this entity.
        /// </summary>
        /// <param name="pointno">point to find.</param>
        /// <returns>if this contains the point.</returns>
        public virtual bool ContainsPoint( uint pointno ) {
            // Searches all stored point numbers, not just the ends; empty or missing collections
            // answer false.
            return ( PointNos != null && PointNos.Count > 0 && PointNos.Contains( pointno ) );
        }

        /// <summary>
        /// Is this entities first or last point the one you are looking for.
        /// </summary>
        /// <param name="pointno">point to find.</param>
        /// <returns>if this contains the point as a start or end point.</returns>
        public virtual bool ContainsEndPoint( uint pointno ) {
            return false;
        }

        /// <summary>
        /// Is this entities first or last point the one you are looking for.
        /// </summary>
        /// <param name="pointno">point to find.</param>
        /// <returns>if this contains the point as a start or end point.</returns>
        public virtual bool EndPointEquals( uint pointno ) {
            return false;
        }

        /// <summary>
        /// When you havent got a clue with what point you are meeting up with, then return 0, 999999999 will mean not found e.g. wrong layer.
        /// </summary>
        /// <returns></returns>
        public virtual uint[] GetEndPointNos() {
            // The default is a one-element array holding 0, which marks the meeting point as
            // unknown.
            return new uint[1];
        }

        /// <summary>
        /// Applies the given transform to this Draw Object.
        /// </summary>
        /// <param name="matrix"></param>
        public virtual void Transform( Base.MatrixManager matrix ) {
            // Points are transformed in place and Invalidate runs once afterwards; nothing happens
            // when Points is null.
            if ( Points != null ) {
                foreach ( JaltaRa.PointD p in Points ) {
                    p.Transform( matrix );
                }
                Invalidate();
            }
        }
        /// <summary>
        /// Move test and move.
        /// </summary>

        public virtual void Move(double deltaX, double deltaY) {
	        // Same in-place pattern as Transform, offsetting every stored point by the deltas.
	        if ( Points != null ) {
                foreach ( JaltaRa.PointD p in Points ) {
			        p.Offset( deltaX, deltaY );
		        }
                Invalidate();
            }
        }
        /// <summary>
        /// Moves the handle specified by the given handle number to the given World Coordinate.
        /// </summary>		
        public virtual void MoveHandleTo( JaltaRa.PointD point, int handleNumber ) {
            // Handle n maps to vertex n - 1; AddPoint overwrites an existing vertex but appends at
            // the end when the index is past the last one. Example: handle 5 on a two-point entity
            // becomes the third point, not the fifth.
            AddPoint( handleNumber - 1, point );
            Invalidate();
        }

        public virtual void MoveHandleTo( double x, double y, int handleNumber ) {
            MoveHandleTo( new JaltaRa.PointD( x, y ), handleNumber );
        }

        /// <summary>
        /// Dump of items, for inspection.
        /// </summary>
        public virtual void Dump() {}

        /// <summary>
        /// Normalizes the coordinates so that a each coordinate is a positive value.
        /// </summary>
        public virtual void Normalize() {}

        /// <summary>
        /// Aligns graphic entities.
        /// </summary>
        /// <param name="alignmentType">alignment to perform.</param>
        public virtual void Align( DGSAlignment alignmentType ) {
            // The base only records that alignment happened; derived classes move the geometry.
            IsAligned = true;
        }
        /// <summary>
        /// Invalidates data area with blank entity.
        /// </summary>
        public virtual void Invalidate() {
        }
        /// <summary>
        /// Invalidates data area to be redrawn.
        /// </summary>
        public virtual void Invalidate( DrawAreaControl parent ) {
            // The parent is ignored; this simply forwards to the parameterless Invalidate, which
            // is empty in the base.
            Invalidate();
        }

        /// <summary>
        /// Attempts to update a feature directly in the MCD file.
        /// </summary>
        /// <param name="data">drawing are to update.</param>
        /// <param name="func">feature we are updating.</param>
        /// <returns>true if successful.</returns>
        public virtual bool UpdateInPlace( DrawAreaControl data, string func ) {
            return false;
        }

        /// <summary>
        /// Sets the id of this entity, from the mcd, or the control data if it doesnt exist or not set ID for
        /// entity to the next in the count.
        /// </summary>
        /// <param name="data">parent draw area control, to setting and manager.</param>
        public void SetId( DrawAreaControl data ) {
            // Settings runs again only when the entity is unwired or belongs to a different
            // control, and an existing non-zero ID is never replaced, so repeated calls are
            // harmless to the ID.
            if ( dac == null || dac.ControlID != data.ControlID ) { //new
                this.Settings( data );
            }
            if ( this.ID == 0 ) {
                this.ID = data.mcd.NextId();
            }
        }
        /// <summary>
        /// Sets values to be like parent draw area control
        /// so that it can use commands within this object.
        /// </summary>
        /// <param name="data"> parent drawing area control.</param>
        public virtual void Settings( DrawAreaControl data ) {
            // Every call resets the pen override and replaces dac, but the layer and file managers
            // are only taken when still null, so the first wiring wins unless one of the overloads
            // below overwrites them afterwards.
            penOverride = -1;
            dac = data; ;
             
            if ( layerMng == null ) {
                layerMng = data.LayerMng;
            }
            if ( mcdMng == null ) {
                mcdMng = data.MCDMng;
            }
            // The program settings are always refreshed from the application behind the control.
            PgmSet = data.GetApp().PgmSet;
        }
        /// <summary>
        /// Sets values to be like parent draw area control and mcd manager
        /// so that it can use commands within this object.
        /// </summary>
        /// <param name="data"> parent drawing area control.</param>
        /// <param name="parentMcdMng"> mcd manager.</param>
        public void Settings( DrawAreaControl data, MCDManager parentMcdMng ) {
            // The base Settings runs first, so the given file manager replaces whatever was there,
            // even an already set one.
            Settings( data );
            mcdMng = parentMcdMng;
        }
        /// <summary>
        /// Sets values to be like parent draw area control, mcd manager and layer manager
        /// so that it can use commands within this object.
        /// </summary>
        /// <param name="data">parent drawing are control</param>
        /// <param name="parentLayerMng">layer ref for this draw object</param>
        /// <param name="parentMcdMng">mcd manager</param>
        public void Settings( DrawAreaControl data, LayerManager parentLayerMng, MCDManager parentMcdMng ) {
            // As above, but both the file manager and the layer manager given here overwrite the
            // ones taken from the control.
            Settings( data );
            mcdMng = parentMcdMng;
            layerMng = parentLayerMng;
        }

        /// <summary>
        /// Called by fucntion to update from current selection.
        /// </summary>
        /// <param name="data"></param>
        public void Settings( Layer data ) {
            // A null layer is ignored; otherwise the entity takes the layer's line type and layer
            // ID.
            if ( data != null ) {
                linetype = data.MCLinetype;
                LayerID = data.ID;
            }
        }
        /// <summary>
        /// Copy attributes from one drawobject to other.
        /// Can be overridden but must call the base function.
        /// </summary>
        /// <param name="drawObject">Entity to copy clone of obj to.</param>
        public virtual void CopyTo( Entity drawObject ) {
            // Manager references are shared, not duplicated, and Selected goes through its setter,
            // so the target also gets the side effects on RecentEntry, LockHandle and the snap
            // override colour; ID, LayerID and the other flags are not copied.
            if ( drawObject != null ) {
                //copy attributes from this to another existing instance (deep copy)
                drawObject.dac = dac;
                drawObject.PgmSet = PgmSet;
                drawObject.mcdMng = mcdMng;
                drawObject.layerMng = layerMng;
                drawObject.Selected = Selected; //each object needs own point.
                drawObject.Contourable = Contourable;
                drawObject.Code = Code;
                drawObject.linetype = linetype;
                // The target's collections are emptied and then refilled by vertex index. Points
                // are copied into new objects, while heights, point numbers and symbols go through
                // the padding setters. Any exception stops the copy silently and can leave the
                // target only partly filled.
                try {
                    drawObject.Clear();
                    int ix = 0;
                    if ( Points != null && Points.Count > 0 ) {
                        foreach ( JaltaRa.PointD pt in Points ) {
                            drawObject.AddPoint( ix , new JaltaRa.PointD( pt.X, pt.Y ) );
                            ix++;
                        }
                        // The index is reset after each collection so every collection is written
                        // from vertex 0 again.
                        ix = 0;
                    }
                    if ( Heights != null && Heights.Count > 0 ) {
                        foreach ( float hgt in Heights ) {
                            drawObject.SetHeight( ix, (float)hgt );
                            ix++;
                        }
                        ix = 0;
                    }
                    if ( PointNos != null && PointNos.Count > 0 ) {
                        foreach ( uint ptno in PointNos ) {
                            drawObject.SetPointNo( ix, ptno );
                            ix++;
                        }
                        ix = 0;
                    }
                    if ( Symbols != null && Symbols.Count > 0 ) {
                        foreach ( int sym in Symbols ) {
                            drawObject.SetSymbol( ix, sym );
                            ix++;
                        }
                    }
                } catch {
                }
            }
        }

        #region IComparable Members

        /// <summary>
        /// Required for IComparable to be able to order on Z order.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo( object obj ) {
            // Sorts ascending by ZOrder; a null or non-Entity argument compares as equal. Example:
            // this at 3 against another at 5 gives -1.
            Entity a = obj as Entity;
            int retval = 0;
            if ( a != null ) {
                if ( a.ZOrder == this.ZOrder ) {
                    retval = 0;
                } else if ( a.ZOrder > this.ZOrder ) {
                    retval = -1;
                } else {
                    retval = 1;
                }
            }
            return retval;
        }

        #endregion
        
        #region Entity Interface
        /// <summary>
        /// Adds a point to the collection.
        /// </summary>		
        public void AddPoint( JaltaRa.PointD point ) {
            // Appends, because the index passed equals the current count.
            if ( Points != null ) {
                AddPoint( Points.Count, point );
            }
        }

        /// <summary>
        /// Adds a point to the collection or if a maximum amount of points allowed has been specified,
        /// adjusts the existing points so that the newly added point will be the last in the full collection
        /// and adjust the storage so that it will no longer exceed the maximum amount of points.		
        /// </summary>
        /// <param name="point"> 
        /// point to add.
        /// </param>
        /// <param name="maximumPoints"> 
        /// The total amount of point variables allowed.
        /// </param>
        public void AddPoint( JaltaRa.PointD point, int maximumPoints ) {
            // When the collection is full, every point is copied one slot toward the front, the
            // last slot is dropped and the new point appended. Example: maximum 3 holding A,B,C,
            // adding D gives B,C,C, then B,C, then B,C,D. Only one slot is dropped per call.
            if ( Points != null ) {
                if ( Points.Count >= maximumPoints ) {
                    for ( int n = 1; n < Points.Count; n++ )
                        Points[n - 1].Copy( Points[n] );

                    Points.RemoveAt( Points.Count - 1 );
                }
                Points.Add( new JaltaRa.PointD( point ) );
            }
        }

        /// <summary>
        /// Add/Updates a point/height/pointno from one index.
        /// </summary>
        /// <param name="ix">Index position of point.</param>
        /// <param name="data">Data to add/update.</param>
        public void AddPoint( int ix, JaltaRa.PointD data ) {
            // An existing vertex is overwritten through Copy, so holders of that point object see
            // the new values. An index past the end appends instead of padding: ix 5 on two points
            // becomes index 2.
            if ( Points != null ) {
                if ( Points.Count > ix ) {
                    Points[ix].Copy( data );
                } else {
                    Points.Add( new JaltaRa.PointD( data ) );
                }
            }
        }

        /// <summary>
        /// Remove point from point collection.  Used for END line extension with multiple end points.
        /// </summary>
        /// <param name="index"></param>
        public void RemovePoint( int index ) {
            if ( Points != null ) {
                // Only the coordinate is removed; heights, symbols and point numbers keep their
                // positions and no longer line up after this index.
                Points.RemoveAt( index );
            }
        }

        /// <summary>
        /// returns a PointW for the point at the index.
        /// </summary>
        /// <param name="ix"></param>
        /// <returns></returns>
        public JaltaRa.PointW GetPointW( int ix ) {
            // Wraps GetPointD, so it inherits its fallbacks to the file point or a default point.
            return new JaltaRa.PointW( GetPointD( ix ) );
        }

        /// <summary>
        /// returns an array of PointW given the count (maximum return), if no points are found, 
        /// or less points than required null is returned.
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        public JaltaRa.PointW[] GetPointWs(int count) {
            // Returns null when the entity reports fewer than count points. The count is fixed by
            // type for points, lines and arcs, so missing vertices come back as default points
            // instead of causing a null.
            if ( this.GetPointCount() < count ) { return null;}
            JaltaRa.PointW[] pts = new JaltaRa.PointW[count];
            for(int i = 0; i < count; i++ ) {
                pts[i] = GetPointW( i );
            }
            return pts;
        }

        /// <summary>
        /// returns an array of JaltaRa.PointD's given the count (maximum return), if no points are found, 
        /// or less points than required null is returned.
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        public JaltaRa.PointD[] GetPointDs(int count) {
            // Same rule as GetPointWs, returning the point objects that GetPointD yields.
            if ( this.GetPointCount() < count ) { return null;}
            JaltaRa.PointD[] pts = new JaltaRa.PointD[count];
            for(int i = 0; i < count; i++ ) {
                pts[i] = GetPointD( i );
            }
            return pts;
        }

        /// <summary>
        /// Exact types give fixed counts: DrawPoint 1, DrawLine 2, Draw2PointArc 3; every other
        /// type reports its stored point count, or 0 without a collection.
        /// </summary>
        public int GetPointCount() {
            if ( this.GetType() == typeof( DrawPoint ) ) {
                return 1;
            } else if ( this.GetType() == typeof( DrawLine ) ) {
                return 2;
            } else if ( this.GetType() == typeof( Draw2PointArc ) ) {
                return 3;
            } else if ( this.Points != null ) {
                return this.Points.Count;
            }
            return 0;
        }
        /// <summary>
        /// Returns a JaltaRa.PointD as represented by the index.
        /// Returns null if the point or point collection does not exist.
        /// Needed for contouring.
        /// </summary>
        /// <param name="ix"></param>
        /// <returns></returns>
        public JaltaRa.PointD GetPointD( int ix ) {
            // A negative index gives a fresh default point. A stored point is returned by
            // reference, so changing it changes the entity. Otherwise a non-zero point number is
            // resolved through mcdMng, which must be set. If both fail, a new default point is
            // returned.
            if ( ix < 0 ) { return new JaltaRa.PointD();}
            if ( this.Points != null && this.Points.Count > ix ) {
                var ptd = this.Points[ix];
                if(ptd != null) {
                    return ptd;
                }
            }
            if ( this.PointNos != null && this.PointNos.Count > ix ) {
                uint ptno = PointNos[ix];
                if ( ptno != 0 ) {
                    File_MCD.MCfilept hdr = mcdMng.GetFilePoint( ptno );
                    if ( hdr != null ) {
                        return hdr.GetPointD();
                    }
                }
            }
            return new JaltaRa.PointD(); //Note: Hack, as GetPointD on a JaltaRa.PointW will be in error.
        }

        /// <summary>
        /// The given default is returned whenever no height is stored at ix.
        /// </summary>
        public float GetHeight( int ix,float defaultHgt ) {
            if ( Heights != null && Heights.Count > ix ) {
                return (float)Heights[ix];
            } else {
                return defaultHgt;
            }
        }

        /// <summary>
        /// Gets a point number from the collection requested. If not found, returns 0;
        /// </summary>
        /// <param name="ix">index of point number to check</param>
        /// <returns>point number at index,default or 0 if not found.
        /// </returns>
        public uint GetValidPointNo( int ix ) {
            // Maps 999999999 to 0 and passes every other value through unchanged.
            uint ptno = GetPointNo( ix );
            if ( ptno == 999999999u ) {
                ptno = 0;
            }
            return ptno;
        }

        /// <summary>
        /// Returns the first point number.
        /// </summary>
        /// <param name="lastfpt"></param>
        /// <returns></returns>
        public virtual uint GetNextPointNo( uint lastfpt ) {
            // The base ignores lastfpt and always returns the first point number.
            return GetPointNo(0);
        }

        /// <summary>
        /// Gets a point number from the collection requested. If not found, returns 0;
        /// </summary>
        /// <param name="ix">index of point number to check</param>
        /// <returns>point number at index,default or 0 if not found.
        /// </returns>
        public virtual uint GetPointNo( int ix ) {
            // Indexes past the stored count, or a missing collection, give 0.
            uint result;
            if ( PointNos != null && PointNos.Count > ix ) {
                result = PointNos[ix];
            } else {
                result = 0;
            }
            return result;
        }

        public uint[] GetAllPointNos() {
            return GetAllPointNos(true);
        }
        /// <summary>
        /// When nothing is stored, zeroIfEmpty gives three zeros whatever the entity type;
        /// otherwise it gives null. Stored numbers are returned as a new array.
        /// </summary>
        public uint[] GetAllPointNos( bool zeroIfEmpty ) {
            if ( PointNos != null && PointNos.Count > 0 ) {
                return PointNos.ToArray();
            } else if ( zeroIfEmpty ) {
                return new uint[3];
            } else {
                return null;
            }
        }

        /// <summary>
        /// Stored point objects are returned by reference. With no stored points, the placeholder
        /// length follows the exact type: 1 for DrawPoint, 2 for DrawLine and 3 for every other
        /// type.
        /// </summary>
        public JaltaRa.PointD[] GetAllPoints() {
            if ( Points != null && Points.Count > 0 ) {
                JaltaRa.PointD[] pts = new JaltaRa.PointD[Points.Count];
                int ix=0;
                foreach ( JaltaRa.PointD pt in Points ) {
                    pts[ix++] = pt;
                }
                return pts;
            } else if ( GetType().Equals( typeof( DrawPoint ) ) ) {
                return new JaltaRa.PointD[] { new JaltaRa.PointD() };
            } else if ( GetType().Equals( typeof( DrawLine ) ) ) {
                return new JaltaRa.PointD[] { new JaltaRa.PointD(), new JaltaRa.PointD() };
            } else {
                return new JaltaRa.PointD[] { new JaltaRa.PointD(), new JaltaRa.PointD(), new JaltaRa.PointD() };
            }
        }
        /// <summary>
        /// Of type Draw2PointArc or DrawLine, this back ordered array is used for annotation segment generation only
        /// ie for annotation to follow along a line/arc segment.
        /// </summary>
        /// <returns></returns>
        public uint[] GetAnnotationPointNos() {
            // The result always has three slots. Stored start, centre, end is reordered to start,
            // end, centre; two numbers stay in order with a trailing 0; one number is followed by
            // two zeros. Example: [10,11,12] becomes [10,12,11].
            uint[] ptnos = new uint[3];
            if(PointNos != null && PointNos.Count > 0 ) {
                if(PointNos.Count > 2) {
                    ptnos[0] = PointNos[0];
                    ptnos[1] = PointNos[2];
                    ptnos[2] = PointNos[1];
                } else if(PointNos.Count > 1) {
                    ptnos[0] = PointNos[0];
                    ptnos[1] = PointNos[1];
                } else {
                    ptnos[0] = PointNos[0];
                }
            }
            return ptnos;
        }

        /// <summary>
        /// Is this line the one you are looking for?
        /// </summary>
        /// <param name="from">from point number.</param>
        /// <param name="to">to point number.</param>
        /// <returns>true if the from and to points are common in this object.</returns>
        public bool IsSameLine( uint from, uint to ) {
            // Direction does not matter: 5→6 matches a line stored as 6,5. Missing numbers read as
            // 0, so an entity without numbers matches the pair 0,0.
            if ( ( this.GetPointNo( 0 ) == from
                && this.GetPointNo( 1 ) == to )
              || ( this.GetPointNo( 1 ) == from
                && this.GetPointNo( 0 ) == to ) ) {
                return true;
            }
            return false;
        }

        public bool IsCircle() {
            // An exact Draw2PointArc whose start and end point numbers are equal counts as a full
            // circle, which includes an arc with no numbers, since both read 0.
            if ( this.GetType() == typeof(Draw2PointArc) &&
                    this.GetPointNo( 0 ) == this.GetPointNo( 2 ) ) {
                return true;
            }
            return false;
        }

        public bool IsPoint() {
            if ( this.GetType() == typeof(DrawPoint) ) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Is this arc the one you are looking for?
        /// </summary>
        /// <param name="from">from point number.</param>
        /// <param name="to">to point number.</param>
        /// <param name="centre">centre point number.</param>
        /// <returns>true if the from,to and centre points are common in this object.</returns>
        public bool IsSameArc( uint from, uint to, uint centre ) {
            // The centre in slot 1 must match exactly, while the ends may match in either
            // direction.
            if ( this.GetPointNo( 1 ) == centre ) {
                if ( ( this.GetPointNo( 0 ) == from
                  && this.GetPointNo( 2 ) == to )
                  || ( this.GetPointNo( 2 ) == from
                  && this.GetPointNo( 0 ) == to ) ) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Is this arc the one you are looking for?
        /// </summary>
        /// <param name="from">from point number.</param>
        /// <param name="to">to point number.</param>
        /// <param name="centre">centre point number.</param>
        /// <returns>true if the from,to and centre points are common in this object.</returns>
        public bool IsSameArc( JaltaRa.PointD from, JaltaRa.PointD to, JaltaRa.PointD centre, double margin ) {
            // Same rule as the overload above, but coordinates are compared within margin, and
            // they come from GetPointD, so file points are used where no coordinate is stored.
            if ( this.GetPointD( 1 ).IsEqual( centre, margin ) ) {
                if ( ( this.GetPointD( 0 ).IsEqual( from, margin )
                  && this.GetPointD( 2 ).IsEqual( to, margin ) )
                  || ( this.GetPointD( 2 ).IsEqual( from,margin )
                  && this.GetPointD( 0 ).IsEqual( to,margin ) ) ) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Update point, height and pointno collections depending on whether you have the required data.
        /// </summary>
        /// <param name="ix">Index of position in collections.</param>
        /// <param name="data">point number reference.</param>
        /// <param name="ptdata">Measured point reference for height and point. can be override to 0.</param>
        public void SetPoint( int ix, uint data, File_MCD.MCfilept ptdata) {
            // With a file point, the coordinate, number and height are all written at ix, though
            // the coordinate appends if ix is past the end. Without one, only the number is
            // written and GetPointD resolves the position later.
            if ( ptdata != null && Points != null ) {
                AddPoint( ix, ptdata.GetPointD() );
                SetPointNo( ix, data );
                SetHeight( ix, ptdata.height);
            } else {
                SetPointNo( ix, data );
            }
        }
        /// <summary>
        /// Update pointno collection to data, at ix.
        /// </summary>
        /// <param name="ix">position in collection to update.</param>
        /// <param name="data">point number to store.</param>
        public void SetPointNo( int ix, uint data ) {
            if ( PointNos != null ) {
                // Inserts or replaces the number at ix in the point number collection.
                PointNos.AddOrUpdate( ix, data );
            }
        }

        /// <summary>
        /// Update point collection to data, at ix.
        /// </summary>
        /// <param name="ix">position in collection to update.</param>
        /// <param name="data">PointD structure to store.</param>
        public void SetPoint( int ix, JaltaRa.PointD data ) {
            // Unlike AddPoint, this pads with default points so the data lands exactly at ix.
            // Example: ix 3 on one point adds three defaults, then copies into slot 3.
            if ( Points != null ) {
                while ( Points.Count <= ix ) {
                    Points.Add( new JaltaRa.PointD() );
                }
                Points[ix].Copy( data );
            }
        }

        /// <summary>
        /// Update point collection to data.
        /// </summary>
        /// <param name="point">pixel point data to update.</param>
        /// <param name="scale">scale of cell texts or point symbols to update.</param>
        public virtual void SetLocation(JaltaRa.PointI point, JaltaRa.PointD scale) {}

        /// <summary>
        /// Update height collection to data, at ix.
        /// </summary>
        /// <param name="ix">position in collection to update.</param>
        /// <param name="data">height value to store.</param>
        public void SetHeight( int ix, float data ) {
            // Gaps before ix are filled with 0. Example: ix 2 on an empty collection gives 0, 0,
            // data.
            if ( Heights != null ) {
                while ( Heights.Count <= ix ) {
                    Heights.Add( 0 );
                }
                Heights[ix] = data;
            }
        }

        /// <summary>
        /// Same as above, but gaps are filled with nullHeight, so filler heights can be told apart
        /// from a real 0.
        /// </summary>
        public void SetHeight( int ix, float data,float nullHeight ) {
            if ( Heights != null ) {
                while ( Heights.Count <= ix ) {
                    Heights.Add( nullHeight );
                }
                Heights[ix] = data;
            }
        }
        /// <summary>
        /// Update the cached variables of thie entity to indicate it is already stored temporarily or perhaps not.
        /// </summary>
        /// <param name="inCacheNow">true if the entity is in the cache bitmap.</param>
        public virtual void SetInCache(bool inCacheNow) {
        }
        
        /// <summary>
        /// Update code code for this Entity.  Find the matching point symbol and associated with 0 symbol.
        /// linetype can only be associated with Code.
        /// </summary>
        /// <param name="codein">code string value.</param>
        public void SetCode( string codein ) {
            // Requires mcdMng. The symbol at vertex 0 is replaced by whatever index the lookup
            // returns for the code.
            Code = codein;
            int sym = mcdMng.GetSymbolIndex( codein );
            SetSymbol( 0, sym);
        }

        /// <summary>
        /// Update symbol collection to data, at ix.
        /// </summary>
        /// <param name="ix">position in collection to update.</param>
        /// <param name="data">symbol index to set.</param>
        public void SetSymbol(int ix, int data) {
            // Gaps are filled with 0, which the symbol checks treat as no symbol, since they only
            // act on values greater than 0.
            if ( Symbols != null ) {
                while ( Symbols.Count <= ix ) {
                    Symbols.Add( 0 );
                }
                Symbols[ix] = data;
            }
        }
        /// <summary>
        /// Update symbol collection to data, at ix.
        /// </summary>
        /// <param name="ix">position in collection to update.</param>
        /// <returns>symbol index to set or 0 if not valid.</returns>
        public int GetSymbol( int ix ) {
            // Indexes past the end give 0, meaning no symbol.
            if ( Symbols != null && Symbols.Count > ix ) {
                return Symbols[ix];
            }
            return 0;
        }
        public virtual void SetFillColor( int[] rgb ) { }

        /// <summary>
        /// Move point to a specific offset in world coordinates.
        /// </summary>
        /// <param name="ix">Position in collection to modify.</param>
        /// <param name="deltaX">Difference in X value in world coords.</param>
        /// <param name="deltaY">Difference in Y value in world coords.</param>
        public void MovePoint( int ix, double deltaX, double deltaY ) {
            // The index is not range-checked here, and Dirty is set even when Points is null.
            if ( Points != null ) {
                JaltaRa.PointD i = Points[ix];
                if ( i != null ) {
                    i.Offset( deltaX, deltaY );
                }
            }
            Dirty = true;
        }

        /// <summary>
        /// Get snap data copy for this entity.
        /// </summary>
        /// <param name="clickPoints">Need storage by reference.</param>
        /// <param name="trackerPoints">Need storage by reference.</param>
        public void GetTrackerData( uint[] clickPoints, JaltaRa.PointD[] trackerPoints ) {
            // The caller must supply arrays with pre-created points, because each slot is filled
            // through Copy. An arc writes start, end and centre into slots 0, 1 and 2, swapping
            // its stored order. Other types copy the first clickPoints.Length vertices in order.
            if ( GetType().Equals( typeof( Draw2PointArc ) ) ) {
                trackerPoints[0].Copy( GetPointD( start ) ); clickPoints[0] = GetPointNo( start );
                trackerPoints[2].Copy( GetPointD( arcmidorcentre ) ); clickPoints[2] = GetPointNo( arcmidorcentre );
                trackerPoints[1].Copy( GetPointD( arcend ) ); clickPoints[1] = GetPointNo( arcend );
            } else {
                for ( int i = 0; i < clickPoints.Length; i++ ) {
                    trackerPoints[i].Copy( GetPointD( i ) ); clickPoints[i] = GetPointNo( i );
                }
            }
        }

        /// <summary>
        /// Get list of properties for this entity to edit.
        /// </summary>
        /// <returns>list of properties.</returns>
        public virtual ArrayList GetProperties() {
            // The base exposes no editable properties; derived classes add theirs.
            return new ArrayList();
        }

        public virtual string[] GetPostBackData() {
            return null;
        }
        #endregion

        /// <summary>
        /// Updates the in memory and on disk mcd structure for this draw object.
        /// </summary>
        /// <param name="layerID">ID of the mc layer.</param>
        public void UpdateMCEntity( long layerID ) {
            // The position returned when the record is removed is passed back when it is re-added,
            // so the record keeps its place in the layer.
            var lay = GetLayer( layerID );
            if ( lay != null ) {
                int pos = DeleteObjectFromMCLayer( lay );
                AddObjectToMCLayer( lay, pos );
            }
        }

        /// <summary>
        /// Adds this entity to the data area.
        /// </summary>
        /// <param name="frm">point 1 to check for duplicate</param>
        /// <param name="to">point 2 to check for duplicate</param>
        /// <param name="ce">point 3 to check for duplicate</param>
        /// <param name="layerid">current layer to add to</param>
        /// <param name="unSelectLayerBeforeAdd">whether to deselect everything on the layer, prior to adding this entity.</param>
        /// <param name="selectEntity">whether to select the entity after adding (avoid deselected).</param>
        /// <param name="allLayers">should it check the entire drawing area</param>
        /// <returns>If the line or arc is a dup or not</returns>
        public bool AddUniqueObjectToDrawing( uint frm, uint to, uint ce, long layerid, bool unSelectLayerBeforeAdd, bool selectEntity, bool allLayers ) {
            // Only lines and arcs can pass the duplicate check; any other type never becomes
            // valid, so it is never added and false is returned.
            bool valid = false;
            if ( this is DrawLine ) {
                if ( allLayers ) {
                    // With allLayers, one search covers every layer for an entity of the same type
                    // using these point numbers. Otherwise the current layer is searched in both
                    // directions, and for arcs the centre stays fixed in both searches.
                    if ( layerMng.FindEitherEntity( new uint[] { frm, to }, typeof( DrawLine ) ) == null ) {
                        valid = true;
                    }
                } else {
                    if ( ( layerMng.FindEntityCurrentLayer( frm, to, typeof( DrawLine ) ) == null )
                      && ( layerMng.FindEntityCurrentLayer( to, frm, typeof( DrawLine ) ) == null ) ) {
                        valid = true;
                    }
                }
            } else if ( this is Draw2PointArc ) {
                if ( allLayers ) {
                    if ( layerMng.FindEitherEntity( new uint[] { frm, to, ce }, typeof( Draw2PointArc ) ) == null ) {
                        valid = true;
                    }
                } else {
                    if ( ( layerMng.FindEntityCurrentLayer( frm, to, ce, typeof( Draw2PointArc ) ) == null )
                      && ( layerMng.FindEntityCurrentLayer( to, frm, ce, typeof( Draw2PointArc ) ) == null ) ) {
                        valid = true;
                    }
                }
            }
            // A unique entity gets its layer index resolved, is added to the drawing and then
            // written at the end of the file layer record.
            if ( valid ) {
                var layerx = layerMng.GetValidLayerIndex( layerid ); // find the layer in the case of import.
                this.AddNewObject( layerx, unSelectLayerBeforeAdd, selectEntity );
                this.AddObjectToMCLayer( layerx,-1 );
            }
            return valid;
        }

        /// <summary>
        /// Adds this entity to the data area.
        /// </summary>
        public void AddObjectToDrawingAndMC() {
            // The drawing layer is updated first, then the file layer record for the active layer.
            AddObjectToDrawing();
            AddObjectToMCLayer();
        }
        /// <summary>
        /// Adds this entity to the data area, and selects the object (mainly for one time new object creation).
        /// </summary>
        public void AddObjectToDrawing() {
            AddObjectToDrawing(true);
        }
        public void AddObjectToDrawing( bool select ) {
            // Goes to the active layer through AddNewObject, which already selects the entity; the
            // extra select here is the only difference made by the flag.
            Invalidate();
            AddNewObject( layerMng.ActiveLayerIndex() );
            if ( select ) {
                layerMng.SelectObject( this );
            }
        }
        /// <summary>
        /// Add a new guide object to the current draw area.
        /// order from 14 up up (14,15..), to be below the highest layer line.
        /// </summary>
        public void AddNewGuideObject() {
            // Solid guide by default.
            AddNewGuideObject( false );
        }

        /// <summary>
        /// Add a new guide object to the current draw area.
        /// New descending guide uses lower values. 6,5,4...
        /// only can be added from the mouse handler.
        /// </summary>
        public void AddNewGuideObject( bool dashed ) {
            // The entity must be wired to a control with a guide manager and pass
            // AddNewGuideInitial before the guide manager takes it.
            if ( dac != null && dac.GuideMng != null && AddNewGuideInitial() ) {
                if ( Deleted ) { return; }
                if ( dac != null ) { dac.GuideMng.AddEntityUnique( this, dashed ); }
            }
        }

        public bool AddNewGuideInitial() {
            // SetId is given dac, so dac must already be set. The entity is marked temporary and
            // undeleted, then rejected and marked deleted at the first coordinate that
            // Utility.InRange refuses.
            if ( this.ID == 0 ) {
                this.SetId( dac );
            }
            TemporaryEntry = true;
            Deleted = false;
            if ( Points != null ) {
                foreach ( JaltaRa.PointD pt in Points ) {
                    if ( !Utility.InRange( pt.X ) || !Utility.InRange( pt.Y ) ) {
                        Deleted = true;
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Not appended: ordinary layers get the entity at the start, then the file layer record
        /// gets it at the end.
        /// </summary>
        public void AddObjectToDrawingAndMC( Layer lay ) {
            AddObjectToDrawingAndMC( lay, false );
        }
        public void AddObjectToDrawingAndMC( Layer lay,bool append ) {
            AddObjectToDrawing( lay, append );
            AddObjectToMCLayer( lay,-1 );
        }

        public void AddObjectToDrawing( Layer lay ) {
            AddObjectToDrawing( lay, false );
        }
        /// <summary>
        /// Skips the deselect and the Dirty flag and always appends; dac must already be set,
        /// because Settings runs with it again.
        /// </summary>
        public void AddObjectToDrawingFast( Layer lay ) { // speedup from set up in cache,
            Settings( dac );
            Settings( lay );
            lay.AddEntityToEnd( this );            
        }

        public void AddObjectToDrawing( Layer lay, bool append ) {
            // Ordinary user layers are deselected first; system and internal layers keep their
            // selection.
            if ( !lay.SystemFlag && !lay.IsInternalLayer() ) {
                lay.GraphicEntities.UnSelectAll(false);
            }
            Settings( dac );
            Settings( lay );
            Dirty = true;
            // System layers, internal layers and append requests put the entity at the end without
            // selecting it; otherwise it goes to the start and becomes selected.
            if ( lay.SystemFlag | append || lay.IsInternalLayer() ) { //can occur when importing and undoing, things are added to the internal layer
                lay.AddEntityToEnd( this );
            } else {
                lay.AddEntityToStart( this );
                this.layerMng.SelectObject( this, true );
            }
        }

        /// <summary>
        /// Sets up the object with the same mcd,dac,settings etc as the dac.
        /// Adds the object to the passed layer.
        /// Can not be undone as it is not added to the undo/redo history.
        /// Used for temporary drawing. Does do dac.UnRegisterTextLike.
        /// unselcts the layer first.
        /// </summary>
        public void AddNewObject( int layerIX ) {
            // Both the unselect and the select flags are passed as true.
            AddNewObject( layerIX, true, true );
        }
        public void AddNewObject( int layerIX, bool unselect, bool selectEntity ) {
            unselect = false; // ?? causes problems with dbf get area
            if ( unselect ) {
                this.layerMng.TheLayers.UnSelectAll( layerIX ,false);
            }
            // Layer settings are applied before selecting so the selection sees the layer's ID and
            // line type, and the entity is then put at the start of the layer.
            Settings( this.layerMng.TheLayers[layerIX] );    //this now goes before selecting the layer.
            layerMng.SelectObject( this, selectEntity );
            Dirty = true;
            Layer lay = layerMng.TheLayers[layerIX];
            if ( lay != null ) {
                LayerID = lay.ID;
                lay.AddEntityToStart( this );
            }
        }

        public void FastAddNewObject( int layerIX ) {
            // Cache path: no selection, no Dirty flag, and the entity is appended at the end of
            // the layer; dac must already be set.
            Settings( dac ); //this is like the middle one of the triple, but with added this cleaned version, to be used in cache for the trigger (also get rid of that extra deselect.)
            Settings( layerMng.TheLayers[layerIX] );    //this now goes before selecting the layer.
            LayerID = layerMng.TheLayers[layerIX].ID;
            layerMng.TheLayers[layerIX].AddEntityToEnd( this );
        }
        /// <summary>
        /// Saves the point to the MCD points only (no MCD LAYER file connection)
        /// </summary>
        /// <param name="ix">Position point is stored in this object, in its point collection.</param>
        /// <param name="ptno">Unique point number, or 0 to have a new point number attached.</param>
        /// <param name="x">Easting world coordinates of this point.</param>
        /// <param name="y">Northing world coordinates of this point</param>
        /// <param name="z">Height world coordinates of this point</param>
        public int SaveMCPoint( int ix, uint ptno, double x, double y, float z ) {
            // The record carries the symbol at ix, the entity's code and contour flag. The number
            // that the file manager returns is stored at ix, so this must run before a layer
            // record that refers to point numbers. The method always returns 0.
            var record = File_MCD.MCfilept.CreateMCfilept( mcdMng.GetMcd().IsUndoRedo,x, y, z, Contourable, GetSymbol( ix ), Code );
            SetPointNo( ix, mcdMng.SaveMCPoint( ptno, record ) );
            Dirty = true;
			return 0;
        }

        /// <summary>
        /// Marks the entity as deleted and updates the mcd information to be marked as deleted.
        /// </summary>
        public void DeletePoint() {
            // Only the point number at index 0 is deleted from the file, and the entity's record
            // is then removed from every file layer.
            Deleted = true;
            mcdMng.DeletePoint( GetPointNo(0) );
            File_MCD.MClayer lay;
            long[] layerIDs = mcdMng.GetLayerKeys();
            for ( int a = 0; a < layerIDs.Length; a++ ) {
                lay = dac.GetMCLayer( layerIDs[a] );
                DeleteObjectFromMCLayer( lay );
            }
            //marking as deleted from the MCD is carried over to the save MCD
        }

        /// <summary>
        /// Adds the entity to the current MCD open entity memory layer, and the on disk MCD if required.
        /// </summary>
        public void AddObjectToMCLayer() {
            // Targets the active layer and appends.
            AddObjectToMCLayer( layerMng.TheLayers.ActiveLayerIndex, -1 );
        }
        /// <summary>
        /// Adds the entity to the current MCD open entity memory layer, and the on disk MCD if required.
        /// </summary>
        /// <param name="al">active layer to check for mc mapping.</param>
        /// <param name="pos"></param>
        public void AddObjectToMCLayer( int al, int pos ) {
            // Does nothing when layers are unavailable or the index is empty. When the layer has
            // no file layer, the entity is marked deleted instead of being written.
            if ( layerMng == null || layerMng.TheLayers == null ) { return; }
            Layer lay = layerMng.TheLayers[al];
            if ( lay == null ) { return; }
            var mc = GetLayer( lay.ID );
            if ( mc != null ) {
                AddObjectToMCLayer( mc, pos );
                return;
            }
            Deleted = true;
        }

        public void AddObjectToMCLayer( Layer lay ) {
            AddObjectToMCLayer( lay, -1 );
        }
        /// <summary>
        /// Same rule as above for a layer object: no matching file layer marks the entity deleted.
        /// </summary>
        public void AddObjectToMCLayer( Layer lay, int pos ) {
            var mc = GetLayer( lay.ID );
            if ( mc != null ) {
                AddObjectToMCLayer( mc, pos );
                return;
            }
            Deleted = true;
        }
        public void AddImageToMCLayer( File_MCD.MClayer lay, int pos ) {
            // Images are stored as text records with no font, and DeleteObjectFromMCLayer removes
            // them the same way; the cast throws for any other type.
            DrawImage drw = (DrawImage)this;
            JaltaRa.PointW pt = new JaltaRa.PointW(drw.InsertEast,drw.InsertNorth);
            lay.AddText( drw.ID, pos, pt.e, pt.n, drw.TheText, null, drw.Justify, drw.Height, drw.Rotation, (int)drw.TextType );
        }
        public void AddTextToMCLayer( File_MCD.MClayer lay, int pos ) {
            DrawText drw = (DrawText)this;
            JaltaRa.PointW pt = new JaltaRa.PointW(drw.InsertEast,drw.InsertNorth);
            lay.AddText( drw.ID, pos, pt.e, pt.n, drw.TheText, drw.TheBaseFont, drw.Justify, drw.Height, drw.Rotation, (int)drw.TextType );
        }
        /// <summary>
        /// Adds the entity to the mcd layer file passed, and the on disk MCD if required.
        /// </summary>
        /// <param name="lay">on disk file for the mcd being used.</param>
        public void AddObjectToMCLayer( File_MCD.MClayer lay ) {
            AddObjectToMCLayer( lay, -1 );
        }
        /// <summary>
        /// Adds the entity to the mcd layer file passed, and the on disk MCD if required.
        /// </summary>
        /// <param name="lay">on disk file for the mcd being used.</param>
        /// <param name="pos">where to add it in the list of existing.</param>
        public void AddObjectToMCLayer( File_MCD.MClayer lay ,int pos) {
            // Dispatch uses exact types, so a subclass falls through to the exception. Point
            // records ignore pos, both arc kinds store three point numbers in stored order, and a
            // null layer does nothing.
            if ( lay != null ) {
                if ( GetType().Equals( typeof( DrawPoint ) ) ) {
                    lay.AddPoint( ID, GetPointNo( 0 ), this.UniqueAdd );
                } else if ( GetType().Equals( typeof( DrawLine ) ) ) {
                    lay.AddLine( ID, pos, GetPointNo( 0 ), GetPointNo( 1 ) );                    
                } else if ( GetType().Equals( typeof( Draw2PointArc ) ) ) {
                    lay.AddArc( ID, pos, GetPointNo( 0 ), GetPointNo( 1 ), GetPointNo( 2 ) );
                } else if ( GetType().Equals( typeof( Draw3PointArc ) ) ) {
                    lay.AddArc( ID, pos, GetPointNo( 0 ), GetPointNo( 1 ), GetPointNo( 2 ) );
                } else if ( GetType().Equals( typeof( DrawText ) ) ) {
                    this.AddTextToMCLayer( lay,pos );
                } else if ( GetType().Equals( typeof( DrawImage ) ) ) {
                    this.AddImageToMCLayer( lay,pos );
                } else {
                    throw new Exception( "New Entity error: " + GetType().ToString() + " encountered in AddObjectToMCLayer." );
                }
            }
        }
        /// <summary>
        /// Removes the entity from the mcd layer with the ID passed.
        /// </summary>
        /// <param name="layerID">ID of the mc layer.</param>
        /// <returns>position it was removed from, or -1.</returns>
        public int DeleteObjectFromMCLayer(long layerID) {
            // Returns -1 when no file layer exists for the ID.
            var lay = GetLayer( layerID );
            if ( lay != null ) {
                return DeleteObjectFromMCLayer( lay );
            }
            return -1;
        }
        /// <summary>
        /// Mirrors the add dispatch, returning the position reported by the layer record, or -1 for
        /// a null layer; unknown types throw.
        /// </summary>
        public int DeleteObjectFromMCLayer( File_MCD.MClayer lay ) {
            if ( lay != null ) {
                if ( GetType().Equals( typeof( DrawPoint ) ) ) {
                    return lay.RemovePoint( ID );
                } else if ( GetType().Equals( typeof( DrawLine ) ) ) {
                    return lay.RemoveLine( ID );
                } else if ( GetType().Equals( typeof( Draw2PointArc ) ) ) {
                    return lay.RemoveArc( ID );
                } else if ( GetType().Equals( typeof( Draw3PointArc ) ) ) {
                    return lay.RemoveArc( ID );
                } else if ( GetType().Equals( typeof( DrawText ) ) ) {
                    return lay.RemoveText( ID );
                } else if ( GetType().Equals( typeof( DrawImage ) ) ) {
                    return lay.RemoveText( ID );
                } else {
                    throw new Exception( "New Entity " + GetType().ToString() + " encountered in DeleteObjectFromMCLayer." );
                }
            }
            return -1;
        }

        /// <summary>
        /// Get the on disk layer from the parent layer ID.
        /// </summary>
        /// <param name="layerID">parent layer ID to find</param>
        /// <returns>layer with parent ID, used for saving new user objects.</returns>
        protected File_MCD.MClayer GetLayer( long layerID ) {
            // Requires mcdMng to be wired.
            return mcdMng.GetLayer( layerID );
        }

        /// <summary>
        /// Both branches leave penOverride equal to newpen. Example: -1 with 5 gives 5, and 5 with
        /// 7 gives 7.
        /// </summary>
        public void SetPenOverride( int newpen ) {
            if ( this.penOverride == -1 ) {
                this.penOverride = newpen;
            }
            if ( this.penOverride != newpen ) {
                this.penOverride = newpen;
            }
        }

        public float GetSymbolBreakRadius(DrawControlManager dcm, int ix ) {
            // The radius depends on both the symbol and the point number at vertex ix; dac must be
            // set.
            return dac.SymMng.GetSymbolBreakRadius( dcm, GetSymbol( ix ), GetPointNo( ix ) ); 
        }

        /// <summary>
        /// Tests if the entity has points inside the polygon of worls coords passed.
        /// </summary>
        /// <param name="polygonSides"></param>
        /// <returns></returns>
        public virtual bool InCurrentViewPort( WorldPoint[] polygonSides, bool BitmapNotScreen ) {
            // The base treats every entity as visible so nothing is culled unless a derived class
            // decides otherwise.
            return true;
        }

        /// <summary>
        /// Tests if the entity has points inside the current view port.
        /// </summary>
        /// <param name="dcm"></param>
        /// <returns></returns>
        public virtual bool InCurrentViewPort( DrawControlManager dcm ) {
            return true;
        }

        public CommonSettings.Annotation.LineSegment GetAnnotationLineSegment() {
            if ( this.GetType().Equals( typeof( DrawLine ) ) ) {//line
                // A line segment carries its two point numbers with 0 as the third, plus 'n' and
                // the entity ID.
                return new CommonSettings.Annotation.LineSegment( GetPointNo( 0 ), GetPointNo( 1 ), 0, 'n',ID );
            }
            if ( this.GetType().Equals( typeof( Draw2PointArc ) ) ) { //arc
                // Arcs reorder stored start, centre, end to start, end, centre; every other type
                // gets null.
                return new CommonSettings.Annotation.LineSegment( GetPointNo( 0 ), GetPointNo( 2 ), GetPointNo( 1 ), 'n', ID );
            }
            return null;
        }

        public bool PlotAttributes(File_MCD.MC_Constants.LayerAttributeEnum attr) {
            // Returns false when there is no plot layer or the attribute is not one of the four
            // point flags.
            if ( dac != null && dac.PlotLayer != null ) {
                switch ( attr ) {
                    case File_MCD.MC_Constants.LayerAttributeEnum.NoPlotPointNo:
                        return dac.PlotLayer.NoPlotPointNo; 
                    case File_MCD.MC_Constants.LayerAttributeEnum.NoPlotPointCode:
                        return dac.PlotLayer.NoPlotPointCode; 
                    case File_MCD.MC_Constants.LayerAttributeEnum.NoPlotPointCross:
                        return dac.PlotLayer.NoPlotPointCross; 
                    case File_MCD.MC_Constants.LayerAttributeEnum.NoPlotPointHeight:
                        return dac.PlotLayer.NoPlotPointHeight; 
                    default:
                        return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Follows a path with the from point being lastptno.  If from is not equal then
        /// from and to are reversed.
        /// </summary>
        /// <param name="lastptno">current value will be +1 for found path</param>
        /// <param name="clickPointNos">click code 1</param>
        /// <returns></returns>
        public bool FollowPath( ref uint lastptno, uint[] clickPointNos, ref char entityType ) {
            // The far end is slot 2 for arcs and slot 1 otherwise; only lines and arcs are
            // followed, and any other type returns false with nothing changed.
            uint frFrom = GetPointNo( 0 );
            uint frTo = this.GetType() == typeof( Draw2PointArc ) ? GetPointNo( 2 ) : GetPointNo( 1 );

            if ( GetType() == typeof( DrawLine ) || GetType() == typeof( Draw2PointArc ) ) { //Line or Arc
                // Arriving at the far end walks the entity backwards: the click points become far
                // end then start, lastptno moves to the start, and the type is CW. Otherwise it is
                // walked forwards, lastptno moves to the far end, and the type is CCW.
                if ( lastptno == frTo ) {
                    if ( clickPointNos != null ) {
                        clickPointNos[start] = frTo;
                        clickPointNos[lineend] = frFrom;
                    }
                    lastptno = frFrom;
                    // entityType in the case of arcs is climbing, moving to spike.
                    entityType = Tool.CW;
                } else {
                    if ( clickPointNos != null ) {
                        clickPointNos[start] = frFrom;
                        clickPointNos[lineend] = frTo;
                    }
                    lastptno = frTo;
                    // entityType in the case of arcs is dropback, moving from spike.
                    entityType = Tool.CCW;
                }
                //arcs contain a spike i arcend == null otherwise it is spike.
                if ( clickPointNos != null && clickPointNos.Length > 2 ) {
                    clickPointNos[2] = 0;
                }
                if ( clickPointNos != null && clickPointNos.Length > 2 && GetType() == typeof( Draw2PointArc ) ) {
                    clickPointNos[2] = GetPointNo( 1 );
                } else {
                    entityType = Tool.LINE;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same orientation rule as FollowPath for any type, without touching slot 2. The returned
        /// flag, held in arc, is true only when the entity was walked from its far end back to its
        /// start.
        /// </summary>
        public bool SetContiguoseStringFromTo( ref uint lastptno, uint[] clickPointNos ) {
            bool arc = false;
            uint frFrom = GetPointNo( 0 );
            uint frTo = this.GetType() == typeof( Draw2PointArc ) ? GetPointNo( 2 ) : GetPointNo( 1 );

            if ( lastptno == frTo ) {
                if ( clickPointNos != null ) {
                    clickPointNos[start] = frTo;
                    clickPointNos[lineend] = frFrom;
                }
                lastptno = frFrom;
                arc = true;
            } else {
                if ( clickPointNos != null ) {
                    clickPointNos[start] = frFrom;
                    clickPointNos[lineend] = frTo;
                }
                lastptno = frTo;
            }
            return arc;
        }

        /// <summary>
        /// Get the start and to or end points of this line.
        /// </summary>
        /// <param name="frpt">first or begin</param>
        /// <param name="topt">end point</param>
        public void GetMCPointNos( ref uint frpt,ref uint topt ) {
            // The start always comes from slot 0. The end is slot 1 for lines, slot 2 for arcs,
            // and 0 for every other type.
            frpt = GetPointNo( 0 );
            if ( this.GetType() == typeof( DrawLine ) ) {
                topt = GetPointNo( 1 );
                return;
            } else if ( this.GetType() == typeof( Draw2PointArc ) ) {
                topt = GetPointNo( 2 );
                return;
            }
            topt = 0;
        }
        /// <summary>
        /// Get the start and to or end points of this line.
        /// </summary>
        /// <param name="frpt">first or begin</param>
        /// <param name="topt">end point</param>
        public void GetMCPointNos( ref uint frpt, ref uint topt,ref uint cept ) {
            // Both outputs are zeroed first, so a type that is neither line nor arc returns only
            // its first point number. Arcs also fill the centre from slot 1.
            topt = cept = 0;
            frpt = GetPointNo( 0 );
            if ( this.GetType() == typeof( DrawLine ) ) { //start and end
                topt = GetPointNo( 1 );
            } else if ( this.GetType() == typeof( Draw2PointArc ) ) { //start , center, end
                cept = GetPointNo( 1 );
                topt = GetPointNo( 2 );
            }
        }

        /// <summary>
        /// Get the point vertices for this line or arc.
        /// </summary>
        /// <param name="frpt">from vertices.</param>
        /// <param name="topt">end vertices, usually one for a line, or two for a arc for mid spike.</param>
        /// <param name="cept">center vertices for arc.</param>
        /// <param name="arc">is this item an arc.</param>
        /// <returns>true if found.</returns>
        public bool GetMCPointVertices( ref File_MCD.MCfilept frpt, ref File_MCD.MCfilept topt, ref File_MCD.MCfilept cept , bool arc ) {
            // The arc flag, not the runtime type, chooses whether a centre vertex is requested.
            if ( arc ) {
                return GetMCPointVertices( ref frpt, ref topt, ref cept );
            } else {             
                return GetMCPointVertices( ref frpt, ref topt );
            }
        }

        /// <summary>
        /// Get the point vertices for this line or arc. Line version only
        /// </summary>
        /// <param name="frpt">from vertices.</param>
        /// <param name="topt">end vertices, usually one for a line, or two for a arc for mid spike.</param>
        /// <returns>true if found.</returns>
        public bool GetMCPointVertices( ref File_MCD.MCfilept frpt, ref File_MCD.MCfilept topt ) {
            // Succeeds only when the file manager reports both end points found; dac serves as the
            // wiring check, though the lookup runs through mcdMng.
            int found = 0,needed=2;
            if ( dac != null ) {
                uint[] ptnos = null;
                if ( GetType() == typeof( DrawLine ) ) {
                    ptnos = new[] { GetPointNo( 0 ), GetPointNo( 1 ) };
                } else if ( GetType() == typeof( Draw2PointArc ) ) {
                    ptnos = new[] { GetPointNo( 0 ), GetPointNo( 2 ) };
                }
                found += mcdMng.GetMCPointVertices( ptnos, ref frpt , ref topt );
            }
            return ( found == needed );
        }
        /// <summary>
        /// Get the point vertices for this line or arc. Arc version only.
        /// </summary>
        /// <param name="frpt">from vertices.</param>
        /// <param name="topt">end vertices, usually one for a line, or two for a arc for mid spike.</param>
        /// <param name="cept">center vertices for arc.</param>
        /// <returns>true if found.</returns>
        public bool GetMCPointVertices( ref File_MCD.MCfilept frpt, ref File_MCD.MCfilept topt, ref File_MCD.MCfilept cept ) {
            // Arcs request start, end and centre in that order into frpt, topt and cept and need
            // all three. Lines need two. Any other type finds nothing and returns false.
            int found = 0, needed = 2;
            if ( dac != null ) {
                if ( GetType() == typeof( DrawLine ) ) {
                    found += mcdMng.GetMCPointVertices( new[] { GetPointNo( 0 ), GetPointNo( 1 ) }, ref frpt , ref topt );
                } else if ( GetType() == typeof( Draw2PointArc ) ) {
                    needed = 3;
                    found += mcdMng.GetMCPointVertices( new[] { GetPointNo( 0 ), GetPointNo( 2 ), GetPointNo( 1 ) }, ref frpt , ref topt ,ref cept );
                }
            }
            return ( found == needed );
        }

    }
}
