/*
 * Builds and edits a survey drawing path made of point-numbered coordinates and arcs. Constructors
 * and AddLayer walk drawing entities (lines and two-point arcs) and pass them to AddDrawEntity,
 * which turns each into path coordinates or arc pieces through the base class's AddPathCoordinate,
 * AddArc and AddLineSegments. Those calls advance a shared vertex index; a value of 0 marks the
 * first vertex, which also seeds StartPointNo. Flags set before entities are added (NoArcsFlag,
 * NoMidPointsFlag, ArcSegmentCount, SplitArcsFlag) decide whether arcs stay whole, are split into
 * pieces or are densified into points, and RemoveSegmentMidPoints then merges colinear points.
 * Other members walk the built path with DrawPathIterator or GetAllNodes to test it against a
 * rectangle, clip segments, delete matching layer entities, or emit lines and bearing/distance
 * text, while static helpers compare cyclic point-number lists and chain loose entities into one
 * contiguous path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Xml;
using System.Xml.Serialization;

using File_MCD;
using Base.Drawing;
using JaltaRa;
using JaltaRa.Paths;

namespace DrawTools
{
    /// <summary>
    /// XmlRoot with an empty Namespace makes the serialized root element carry no XML namespace.
    /// </summary>
    [Serializable()]
    [System.Xml.Serialization.XmlRoot(Namespace = "")]
    public class DrawPath : DrawPathBase, IDisposable
    {
        public DrawPath() : base() { }
        /// <summary>
        /// Copies identity, display and offset settings from the key and keeps arcs as arcs by
        /// clearing NoArcsFlag; no geometry is added here.
        /// </summary>
        public DrawPath(PathKey keydata) : base() 
        {
            this.NoArcsFlag = false;
            this.UID = keydata.UID;
            this.ParentID = keydata.ParentID;
            this.DisplayOnly = keydata.DisplayOnly;
            this.Offset = keydata.Offset;
            this.TangentExtensionsUsed = keydata.TangentExtensionsUsed;
        }
        public DrawPath(int id) : base(id) { }
        public DrawPath(string name) : base(name) { }
        /// <summary>
        /// Empty path whose NoArcsFlag decides, for later AddDrawEntity calls, whether two-point
        /// arcs stay arcs or become straight coordinates through AddArcSegments;
        /// GetPathFromEntitiesArray builds its result through this constructor.
        /// </summary>
        public DrawPath(bool noarcs)
            : base()
        {
            NoArcsFlag = noarcs;
        }
        /// <summary>
        /// Passes name and type to the base and also stores them in StringName and StringType.
        /// </summary>
        public DrawPath(string name, string type) : base(name, type) { this.StringName = name; this.StringType = type; }
        public DrawPath(uint start, string layer, string code) : base(start, layer, code) { }
        /// <summary>
        /// Loads a layer's lines and arcs with arcs kept and the path unfilled; the flags are set
        /// before AddLayer because AddDrawEntity reads them while each entity is added.
        /// </summary>
        public DrawPath(Layer layer)
            : base()
        {
            NoArcsFlag = false;
            Filled = false;
            AddLayer(layer);
        }
        /// <summary>
        /// Densifies every arc into coordinates because NoArcsFlag is true; SetSmoothArcs runs
        /// before AddLayer so its setting is in place when AddArcSegments segments the arcs.
        /// </summary>
        public DrawPath(Layer layer, bool filled, double maxArcSegmentLength, bool joinSegments)
            : base()
        {
            this.NoMidPointsFlag = joinSegments;
            this.NoArcsFlag = true;
            this.Filled = filled;
            SetSmoothArcs(maxArcSegmentLength);
            AddLayer(layer);
            // RemoveSegmentMidPoints drops one colinear middle point per call and returns true, so
            // the empty loop repeats until a full scan finds no colinear triple.
            if (this.NoMidPointsFlag)
                while (RemoveSegmentMidPoints()) // remove unnecessary points added when radii was stepped
                    ;            
        }
        /// <summary>
        /// Same as the smooth-arc constructor but with a fixed piece count and a choice of keeping
        /// arcs; segments of 0 leaves ArcSegmentCount at its existing value.
        /// </summary>
        public DrawPath(Layer layer, bool noArcs, bool filled, int segments, bool joinSegments)
        : base()
        {
            this.NoMidPointsFlag = joinSegments;
            this.NoArcsFlag = noArcs;
            this.Filled = filled;
            if (segments != 0)
                this.ArcSegmentCount = segments;

            AddLayer(layer);

            if (this.NoMidPointsFlag)
            {
                while (RemoveSegmentMidPoints()) // remove unnecessary points added when radii was stepped
                    ;
            }
        }
        public DrawPath(Layer layer, bool noArcs)
            : base()
        {
            NoArcsFlag = noArcs;
            AddLayer(layer);
        }
        /// <summary>
        /// Wraps one entity; a Draw2PointArc is added with Tool.CW as its type code and anything
        /// else with Tool.LINE, starting at vertex 0 so the entity's first end seeds the path.
        /// </summary>
        public DrawPath(DrawTools.Entity entity) : base()
        {
            char lastPathType = Tool.LINE;
            int vertexIndex = 0;
            if (entity.GetType() == typeof(Draw2PointArc))
                lastPathType = Tool.CW;

            AddDrawEntity(entity, lastPathType, ref vertexIndex, false);
        }
        /// <summary>
        /// Adds a layer's entities in Items order, each with the type character that
        /// GetVertexEntityTypes gives for its position.
        /// </summary>
        private void AddLayer(Layer layer)
        {

            // vertexTypes is indexed by entityIndex, the count of lines and arcs taken so far, so
            // its characters must follow the same order as those entities in layer.Items.
            String vertexTypes = layer.GetVertexEntityTypes();
            int vertexIndex = 0;
            int entityIndex = 0;
            if (layer.GraphicEntities != null)
            {
                foreach (DrawTools.Entity entity in layer.Items)
                {
                    // so far only lines and 2 point 2 point arcs supported.
                    if (!entity.Deleted && entityIndex < vertexTypes.Length) // could have a point or text label in the layer
                    {
                        // Only non-deleted DrawLine and Draw2PointArc entities consume a type
                        // character; other entities, and any beyond vertexTypes' length, are
                        // skipped without advancing entityIndex.
                        if (entity.GetType() == typeof(DrawLine) || entity.GetType() == typeof(Draw2PointArc))
                        {
                            AddDrawEntity(entity, vertexTypes[entityIndex], ref vertexIndex, false);
                            entityIndex++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds an entity under a segment attribute that carries the type, direction and running
        /// vertex index between calls; vertexIndex is a local copy written back to currentSegment
        /// after each branch.
        /// </summary>
        public void AddDrawEntity(Entity entity, VectorPathSegmentAttribute currentSegment)
        {
            int vertexIndex = currentSegment.VertexIndex;
            // we always need a segment for the first point
            if (vertexIndex == 0)
            {
                // The first vertex is always added as its own entry because it also seeds the
                // path's start point.
                AddDrawEntity(entity, currentSegment.Type, ref vertexIndex, currentSegment.ReverseSegment, false);
                currentSegment.VertexIndex = vertexIndex;
            }
            else
            {
                // The entity becomes its own vertex when mid points are allowed, it is an arc, or
                // the last entry of pathDataItemCounts is 3; otherwise a line may be merged into
                // the previous segment.
                if (currentSegment.AllowMidPoints || currentSegment.IsArc || this.pathDataItemCounts[pathDataItemCounts.Count - 1] == 3)
                {
                    AddDrawEntity(entity, currentSegment.Type, ref vertexIndex, currentSegment.ReverseSegment, false);
                    currentSegment.VertexIndex = vertexIndex;
                }
                else
                {
                    MCfilept firstPoint = null;
                    MCfilept lastPoint = null;
                    MCfilept extra = null;
                    // When the entity's vertices cannot be read nothing is added and VertexIndex
                    // is written back unchanged.
                    if (entity.GetMCPointVertices(ref firstPoint, ref lastPoint, ref extra))
                    {
                        double ca = firstPoint.Bearing(lastPoint);
                        // ca is the bearing from the line's first point to its last; when the
                        // previous segment runs on the same bearing, the last coordinate is moved
                        // to the new far end (firstPoint when reversed, since the line is then
                        // walked backwards) and vertexIndex is not advanced, so two colinear lines
                        // become one.
                        if (IsLastSegmentOnSameBearing(ca))
                        {
                            // replace last line 
                            if (currentSegment.ReverseSegment)
                                base.UpdatePathCoordinate(firstPoint.ptno, firstPoint.east, firstPoint.north);
                            else
                                base.UpdatePathCoordinate(lastPoint.ptno, lastPoint.east, lastPoint.north);
                        }
                        else
                        {
                            AddDrawEntity(entity, currentSegment.Type, ref vertexIndex, currentSegment.ReverseSegment, false);
                        }
                    }
                    currentSegment.VertexIndex = vertexIndex;
                }
            }
        }
        /// <summary>
        /// Forwards with arcAsCircle false.
        /// </summary>
        public void AddDrawEntity(Entity entity, char typeCode, ref int vertexIndex, bool reverseLine)
        {
            AddDrawEntity(entity, typeCode, ref vertexIndex, reverseLine, false);
        }
        /// <summary>
        /// Converts one line or two-point arc into path data: arcs are kept whole, split into two
        /// or four arc pieces, or densified into coordinates depending on the flags; lines add
        /// their far end, plus their near end when vertexIndex is 0, with reverseLine choosing
        /// which end is near.
        /// </summary>
        public void AddDrawEntity(Entity entity, char typeCode, ref int vertexIndex, bool reverseLine, bool arcAsCircle)
        {
            MCfilept firstPoint = null;
            MCfilept lastPoint = null;
            MCfilept extra = null;
            if (entity.GetMCPointVertices(ref firstPoint, ref lastPoint, ref extra))
            {
                if (entity.GetType() == typeof(Draw2PointArc))
                {
                    // With arcAsCircle the end point number is the start's, so the arc closes on
                    // itself.
                    UInt32 startPtno = firstPoint.ptno;
                    UInt32 endPtno = lastPoint.ptno;
                    if (arcAsCircle)
                        endPtno = firstPoint.ptno;

                    if (!NoArcsFlag)
                    {
                        // The arc is cut into arc pieces when SplitArcsFlag is set, when
                        // IsPointMoving returns false for its two ends, or for a circle; otherwise
                        // it is added whole in the else branch.
                        if ((SplitArcsFlag || !firstPoint.IsPointMoving(lastPoint)) || arcAsCircle) // not a arcv flag point
                        {
                            // Four pieces for a circle or when IsPointMoving is false, two
                            // otherwise; the code then reads coords[1] up to coords[step-1] as the
                            // split points between pieces.
                            int step = 2;
                            if (!firstPoint.IsPointMoving(lastPoint) || arcAsCircle)
                                step = 4;

                            JaltaRa.PointW[] pointArray = new JaltaRa.PointW[3];
                            pointArray[0] = firstPoint.GetPointW();
                            pointArray[1] = lastPoint.GetPointW();
                            pointArray[2] = extra.GetPointW();
                            // For a circle the end coordinate is replaced by the start, matching
                            // endPtno.
                            if (arcAsCircle)
                                pointArray[1] = pointArray[0];
                            ArrayList coords = JaltaRa.SurveyMaths.arc_segment(step, pointArray[0], pointArray[1], pointArray[2], typeCode);
                            // segment it ourself, as xyarc might remove points if they are close to each other
                            if (coords != null && coords.Count > 1)
                            {
                                // Counter-clockwise pieces are added start-first: the first piece
                                // carries the start point number, the last carries endPtno, and
                                // the computed split points carry 0 because they have no point
                                // number; the centre extra.ptno goes with every piece.
                                if (typeCode == Tool.CCW)
                                {
                                    this.StartPointNo = firstPoint.ptno;
                                    if (step == 2)
                                    {
                                        this.AddArcSegment(typeCode, vertexIndex, new UInt32[] { firstPoint.ptno, 0, extra.ptno },
                                                            new JaltaRa.PointD[] { firstPoint.GetPointD(), ((PointW)coords[1]).ToPointD(), extra.GetPointD() });
                                        vertexIndex++;
                                        this.AddArcSegment(typeCode, vertexIndex, new UInt32[] { 0, endPtno, extra.ptno },
                                                            new JaltaRa.PointD[] { ((PointW)coords[1]).ToPointD(), lastPoint.GetPointD(), extra.GetPointD() });
                                    }
                                    else if (step == 4)
                                    {
                                        this.AddArcSegment(typeCode, vertexIndex, new UInt32[] { firstPoint.ptno, 0, extra.ptno },
                                                            new JaltaRa.PointD[] { firstPoint.GetPointD(), ((PointW)coords[1]).ToPointD(), extra.GetPointD() });
                                        vertexIndex++;
                                        this.AddArcSegment(typeCode, vertexIndex, new UInt32[] { 0, 0, extra.ptno },
                                                            new JaltaRa.PointD[] { ((PointW)coords[1]).ToPointD(), ((PointW)coords[2]).ToPointD(), extra.GetPointD() });
                                        vertexIndex++;
                                        this.AddArcSegment(typeCode, vertexIndex, new UInt32[] { 0, 0, extra.ptno },
                                                            new JaltaRa.PointD[] { ((PointW)coords[2]).ToPointD(), ((PointW)coords[3]).ToPointD(), extra.GetPointD() });
                                        vertexIndex++;
                                        // The last piece ends at pointArray[1], which for a circle
                                        // is the start coordinate, so the closing piece returns to
                                        // where the arc began.
                                        this.AddArcSegment(typeCode, vertexIndex, new UInt32[] { 0, endPtno, extra.ptno },
                                                            new JaltaRa.PointD[] { ((PointW)coords[3]).ToPointD(), pointArray[1].ToPointD(), extra.GetPointD() });
                                    }
                                }
                                else
                                {
                                        // The index is advanced between pieces. Pieces are added
                                        // end-first, using the step 2 or step 4 points; coords
                                        // run from the end point here.
                                    if (step == 2)
                                    {
                                        // Each piece is given as {from, to, centre}; for clockwise
                                        // codes AddArcSegment seeds vertex 0 from the to-point and
                                        // draws to the from-point, so for step 2 the path runs
                                        // lastPoint, coords[1], firstPoint, and for step 4
                                        // lastPoint, coords[1], coords[2], coords[3], firstPoint.
                                        AddArcSegment(typeCode, vertexIndex, new UInt32[] { 0, lastPoint.ptno, extra.ptno },
                                                            new JaltaRa.PointD[] { ((PointW)coords[1]).ToPointD(), lastPoint.GetPointD(), extra.GetPointD() });
                                        vertexIndex++;
                                        AddArcSegment(typeCode, vertexIndex, new UInt32[] { firstPoint.ptno, 0, extra.ptno },
                                                            new JaltaRa.PointD[] { firstPoint.GetPointD(), ((PointW)coords[1]).ToPointD(), extra.GetPointD() });
                                    }
                                    else if (step == 4)
                                    {
                                        AddArcSegment(typeCode, vertexIndex, new UInt32[] { 0, lastPoint.ptno, extra.ptno },
                                                            new JaltaRa.PointD[] { ((PointW)coords[1]).ToPointD(), lastPoint.GetPointD(), extra.GetPointD() });
                                        vertexIndex++;
                                        AddArcSegment(typeCode, vertexIndex, new UInt32[] { 0, 0, extra.ptno },
                                                            new JaltaRa.PointD[] { ((PointW)coords[2]).ToPointD(), ((PointW)coords[1]).ToPointD(), extra.GetPointD() });
                                        vertexIndex++;
                                        AddArcSegment(typeCode, vertexIndex, new UInt32[] { 0, 0, extra.ptno },
                                                            new JaltaRa.PointD[] { ((PointW)coords[3]).ToPointD(), ((PointW)coords[2]).ToPointD(), extra.GetPointD() });
                                        vertexIndex++;
                                        AddArcSegment(typeCode, vertexIndex, new UInt32[] { firstPoint.ptno, 0, extra.ptno },
                                                            new JaltaRa.PointD[] { firstPoint.GetPointD(), ((PointW)coords[3]).ToPointD(), extra.GetPointD() });
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The whole arc becomes one piece from the first point to endPtno
                            // about the centre point extra.
                            AddArcSegment(typeCode, vertexIndex, new UInt32[] { firstPoint.ptno, endPtno, extra.ptno },
                                                    new JaltaRa.PointD[] { firstPoint.GetPointD(), lastPoint.GetPointD(), extra.GetPointD() });
                        }
                    }
                    else
                    {
                        // With NoArcsFlag the arc is replaced by straight coordinates from
                        // AddArcSegments; a circle passes its start coordinate twice so the
                        // densified points come back to it.
                        if (arcAsCircle)
                            AddArcSegments(typeCode, vertexIndex, startPtno, endPtno, new JaltaRa.PointD[] { firstPoint.GetPointD(), firstPoint.GetPointD(), extra.GetPointD() });
                        else
                            AddArcSegments(typeCode, vertexIndex, startPtno, endPtno, new JaltaRa.PointD[] { firstPoint.GetPointD(), lastPoint.GetPointD(), extra.GetPointD() });
                    }
                }
                else if (reverseLine)
                {
                    // Reversed line: the path runs from lastPoint to firstPoint, so on the first
                    // vertex lastPoint seeds the path and StartPointNo.
                    if (vertexIndex == 0)
                    {
                        this.StartPointNo = lastPoint.ptno;
                        AddPathCoordinate(lastPoint.ptno, lastPoint.east, lastPoint.north);
                    }
                    // When LineMaxLength is zero the far end is added in one step; otherwise
                    // AddLineSegments adds the line in pieces and its return value is added to
                    // vertexIndex.
                    if (JaltaRa.SurveyMaths.iszero(LineMaxLength))
                    {
                        this.AddPathCoordinate(firstPoint.ptno, firstPoint.east, firstPoint.north);
                    }
                    else
                    {
                        vertexIndex += AddLineSegments(firstPoint.ptno, lastPoint.east, lastPoint.north, firstPoint.east, firstPoint.north);
                    }
                }
                else
                {
                    // Forward line: on the first vertex firstPoint seeds the path and
                    // StartPointNo, then lastPoint is added as the far end, directly or through
                    // AddLineSegments.
                    if (vertexIndex == 0)
                    {
                        this.StartPointNo = firstPoint.ptno;
                        AddPathCoordinate(firstPoint.ptno, firstPoint.east, firstPoint.north);
                    }
                    if (JaltaRa.SurveyMaths.iszero(LineMaxLength))
                    {
                        this.AddPathCoordinate(lastPoint.ptno, lastPoint.east, lastPoint.north);
                    }
                    else
                    {
                        vertexIndex += AddLineSegments(lastPoint.ptno, firstPoint.east, firstPoint.north, lastPoint.east, lastPoint.north);
                    }
                }
            }
            // Runs on every call, including when the vertices could not be read, so every entity
            // moves the index past 0 and only the first call seeds the path.
            vertexIndex++; // just increment it without capibility check
        }
        /// <summary>
        /// Densifies an arc into straight coordinates; points holds {start, end, centre}, start and
        /// end are their point numbers, and only the two ends carry point numbers.
        /// </summary>
        public void AddArcSegments(char typeCode, int vertexIndex, UInt32 start, UInt32 end, JaltaRa.PointD[] points)
        {
            ArrayList coords = null;
            // DrawSmoothArcs picks the arc_segment overload that also takes
            // ArcSegmentLengthForSmoothEdge; either way coords is the list of points along the arc
            // in the order they are added.
            if (this.DrawSmoothArcs )
                coords = JaltaRa.SurveyMaths.arc_segment(ArcSegmentCount, 
                                            ArcSegmentLengthForSmoothEdge, points[0].ToPointW(), points[1].ToPointW(), points[2].ToPointW(), typeCode);
            else
                coords = JaltaRa.SurveyMaths.arc_segment(ArcSegmentCount, points[0].ToPointW(), points[1].ToPointW(), points[2].ToPointW(), typeCode);

            if (coords != null && coords.Count > 1)
            {
                // On the first vertex the path is seeded with the end the walk begins at:
                // points[0] with start for counter-clockwise, points[1] with end otherwise, since
                // non-counter-clockwise arcs are walked from their end back to their start.
                if (vertexIndex == 0)
                {   // First segment of the path
                    if (typeCode == Tool.CCW)
                    {
                        // use ptnos for start and end
                        this.StartPointNo = start;
                        AddPathCoordinate(start, points[0].ToPointW()); // use pt 0 as a starting pt
                    }
                    else
                    {
                        // use ptnos for start and end
                        this.StartPointNo = end;
                        AddPathCoordinate(end, points[1].ToPointW()); // use pt 1 as a starting pt
                    }
                }
                // Only the points before the last are added here, with point number 0; the last
                // coordinate is added separately so it can carry a point number.
                if (coords.Count > 2) // we have at least 1 point to add
                {
                    int start_index = 0;
                    // With 72 pieces the loop begins at coords[1]; with any other count coords[0]
                    // is added as well.
                    if (ArcSegmentCount == 72)
                        start_index = 1;

                    for (int i = start_index; i < coords.Count - 1; i++) // don't add the last because that is the end point
                        AddPathCoordinate(0, (PointW)coords[i]);
                }
                // The final coordinate gets the point number of the end the walk finishes at: end
                // for counter-clockwise, start otherwise.
                AddPathCoordinate(typeCode == Tool.CCW ? end : start, (JaltaRa.PointW)coords[coords.Count - 1]);
            }
        }
        /// <summary>
        /// Adds one arc piece where ptnos and points hold {from, to, centre}; counter-clockwise
        /// pieces are drawn to points[1], other codes to points[0], always about points[2] with
        /// ptnos[2]. Example: a clockwise piece {A, B, C} at vertex 0 seeds B, then draws an arc to
        /// A about C.
        /// </summary>
        public void AddArcSegment(char typeCode, int vertexIndex, UInt32[] ptnos, JaltaRa.PointD[] points)
        {

            if (vertexIndex == 0)
            {   // First segment of the path
                if (typeCode == Tool.CCW)
                {
                    // use ptnos for start and end
                    this.StartPointNo = ptnos[0];
                    AddPathCoordinate(ptnos[0], points[0]); // use pt 0 as a starting pt
                }
                else
                {
                    // use ptnos for start and end
                    this.StartPointNo = ptnos[1];
                    AddPathCoordinate(ptnos[1], points[1]); // use pt 1 as a starting pt
                }
            }
            if (typeCode == Tool.CCW)
                AddArc(ptnos[1], ptnos[2], typeCode.ToString(), points[1].X, points[1].Y, points[2].X, points[2].Y);
            else
                AddArc(ptnos[0], ptnos[2], typeCode.ToString(), points[0].X, points[0].Y, points[2].X, points[2].Y);
        }
        /// <summary>
        /// textEntities is created on first use; entities are appended in call order with no
        /// duplicate check.
        /// </summary>
        public void AddText(Entity obj)
        {
            if (textEntities == null)
                textEntities = new ArrayList();
            textEntities.Add(obj);
        }

        /// <summary>
        /// Rebuilds the coordinate lists from point numbers held in pathDataItems. It reads every
        /// item of each entry in pathDataItemCounts. Items that do not parse as a positive number, such
        /// as 0 for an unnumbered split point, add no coordinate.
        /// </summary>
        public void LoadVertices(MCDManager mcdMng)
        {
            string sta = "0";
            int idx = 0;
            double east = 0.0;
            double north = 0.0;
            // idx is one cursor across all entries, so the counts in pathDataItemCounts must add
            // up to no more than the number of items in pathDataItems.
            for (int i = 0; i < pathDataItemCounts.Count; i++)
            for (int j = 0; j < pathDataItemCounts[i]; j++)
            {
                pathDataItems[idx].ToString().ToCharArray();
                if (i == 0)
                    sta = pathDataItems[idx].ToString();
                else
                {
                    sta = pathDataItems[idx].ToString();
                }
                UInt32 result = 0;
                if (UInt32.TryParse(sta, out result) && result > 0)
                {
                    // Each positive point number appends one coordinate looked up from mcdMng by
                    // that number.
                    mcdMng.GetPointCoords(result, ref east, ref north);
                    base.AddSinglePathCoordinateOnly(east, north);
                }
                idx++;
            }
        }

        public void ExpandCircle()
        {
            JaltaRa.PointD cord2 = new PointD();
            JaltaRa.PointD cord1 = new PointD();
            double east1 = 0, north1 = 0;
            double east2 = 0, north2 = 0;
            for (int i = 0; i < pathDataEasts.Count; i++)
            {
                if (i == 0)
                {
                    east1 = (double)pathDataEasts[i];
                    north1 = (double)pathDataNorths[i];
                }
                else
                {
                    east2 = (double)pathDataEasts[i];
                    north2 = (double)pathDataNorths[i];
                }

                if (i == 0)
                {
                    cord1.Copy(east1, north1);
                }
                else if (i == 2)
                {
                    cord2.Copy(east2, north2);
                }

            }
        }

        /// <summary>
        /// Finds the first point that is colinear with its neighbours, removes it and returns true;
        /// returns false when a full scan finds none. It keeps a three-point window (priorPoint,
        /// prior, node) that arcs restart.
        /// </summary>
        public bool RemoveSegmentMidPoints()
        {
            int startPos = -1;
            DrawPathIterator it = new DrawPathIterator(this);

            DrawPathNode node = null;
            DrawPathNode prior = null;

            node = it.GetStartNode();
            PointD priorPoint = new PointD();
            int step = 0;
            int steps = 0;
            while (node != null)
            {
                // An arc restarts the window, so no colinear test spans an arc; the arc's own
                // point becomes the first point of the next window.
                if (node.IsArc)
                    step = 0; // An arc was found like a checkpoint
                else if (step == 2 && prior != null)
                {
                    // Tests the middle point prior against the earlier point priorPoint and the
                    // current node; if the three are colinear the middle one adds nothing to the
                    // shape.
                    if(SurveyMaths.is_ColinearDgs(prior.GetPointD(), priorPoint, node.GetPointD()))
                    {
                        // steps counts the nodes passed before this one, so steps-1 is the
                        // position of the middle node. Example: nodes 0, 1 and 2 colinear gives
                        // steps 2 and removes position 1.
                        startPos = steps-1;
                        break;
                    }
                    else
                    {
                        // Not colinear: the window slides by one, prior becomes the first point,
                        // and step is set so it reaches 2 again for the next node.
                        priorPoint.Copy(prior.GetPointD());
                        step = 1;
                    }
                }
                if (step == 0)
                    priorPoint.Copy(node.GetPointD());

                step++;

                prior = node;
                node = it.GetNextNode();
                steps++;
            }
            // Only one point is removed per call, so callers loop until false is returned.
            if (startPos != -1)
                RemoveAt(startPos);

            return !(startPos == -1);
        }
        /// <summary>
        /// Reports whether any segment of the path touches the polygon poly, walking consecutive
        /// node pairs with DrawPathIterator.
        /// </summary>
        public bool IsPathCrossingRectangle(WorldPoint[] poly)
        {
            bool found = false;

            DrawPathIterator it = new DrawPathIterator(this);

            DrawPathNode node = null;
            DrawPathNode prior = null;

            node = it.GetStartNode();
            while (node != null)
            {
                if (prior != null)
                {
                    if(node.IsLine)
                    {
                        // A line counts when either end lies inside poly or LineCutsPoly reports
                        // that it crosses an edge.
                        if (GeometryTools.PointsInRectangle(poly, prior.east, prior.north) ||
                            GeometryTools.PointsInRectangle(poly, node.east, node.north))
                        {
                            found = true;
                        }
                        else
                            found = GeometryTools.LineCutsPoly(poly, prior.east, prior.north, node.east, node.north);
                    }                    
                    else
                    {
                        // An arc also counts when its centre (ce, cn) lies inside poly, checked
                        // before the ArcCutsPoly test.
                        if (GeometryTools.PointsInRectangle(poly, prior.east, prior.north) ||
                            GeometryTools.PointsInRectangle(poly, node.east, node.north) ||
                            GeometryTools.PointsInRectangle(poly, node.ce, node.cn))
                        {
                            found = true;
                        }
                        else
                        {
                            // For clockwise arcs the ends are passed as node then prior, the
                            // reverse of the order used for other arcs.
                            if (node.IsCW)
                                found = GeometryTools.ArcCutsPoly(poly,
                                    node.east, node.north,
                                    prior.east, prior.north,
                                    node.ce, node.cn);
                            else
                                found = GeometryTools.ArcCutsPoly(poly,
                                    prior.east, prior.north,
                                    node.east, node.north,
                                    node.ce, node.cn);
                        }
                    }
                }
                // Stops at the first segment that hits; an empty or single-node path returns false
                // because no pair is tested.
                if (found)
                    break;
                prior = node;
                node = it.GetNextNode();
            }

            return found;
        }

        /// <summary>
        /// Rebuilds the path from entities found along a route starting at startptno; returns false
        /// and leaves the path untouched when objs is null, otherwise clears it and returns true.
        /// </summary>
        public bool LoadFoundPath(DrawAreaControl drawArea, ArrayList objs, uint startptno, uint[] clickPointNos)
        {
            bool startPointFound = false;
            if (objs != null)
            {
                startPointFound = true;
                this.Clear();
                this.StartPointNo = startptno;
                uint curStartPt = startptno;
                char dir = Tool.LINE;
                foreach (Entity obj in objs)
                {
                    // FollowPath gets curStartPt and dir by reference along with the clickPointNos
                    // array; when it returns true, LoadPointDetails appends a point, line or arc
                    // from the numbers in clickPointNos.
                    if (obj.FollowPath(ref curStartPt, clickPointNos, ref dir))
                    {
                        LoadPointDetails(drawArea, clickPointNos);
                    }
                }
                // After all entities the array is reused to hand back the path's start and end
                // point numbers, so it needs at least two slots.
                clickPointNos[0] = this.StartPointNo;
                clickPointNos[1] = this.EndPointNo;
            }

            return startPointFound;
        }

        /// <summary>
        /// Appends one point, line or arc from up to three point numbers in clickPointNos, looking
        /// each up in drawArea.mcd and matching entities through drawArea.LayerMng; clickPointNos
        /// needs at least two entries.
        /// </summary>
        public bool LoadPointDetails(DrawAreaControl drawArea, uint[] clickPointNos)
        {
            bool retVal = false;
            int numberOfPtSelectedInFile = 0;
            int missedIteraitons = 0;
            Type type = null;
            double dummyX=0, dummyY=0;
            double stepX=0, stepY=0;
            uint clickpoint1Ptno = 0;
            // missedIteraitons is a running index into clickPointNos: 0, then 1, then 2.
            MCfilept point1 = drawArea.mcd.GetFilePoint(clickPointNos[missedIteraitons]);
            // The type follows the last valid point read: a valid first point alone gives
            // DrawPoint, a valid second gives DrawLine, or DrawPoint when both numbers are equal,
            // and a valid third gives Draw2PointArc.
            if (point1 != null && point1.IsValid())
            {
                numberOfPtSelectedInFile++;
                clickpoint1Ptno = clickPointNos[missedIteraitons];
                type = typeof(DrawPoint);
            }
            missedIteraitons++;
            uint clickpointEndPtno = 0;
            MCfilept pointEnd = drawArea.mcd.GetFilePoint(clickPointNos[missedIteraitons]);
            if (pointEnd != null && pointEnd.IsValid())
            {
                numberOfPtSelectedInFile++;
                clickpointEndPtno = clickPointNos[missedIteraitons];
                if (clickPointNos[0] == clickPointNos[1]) // single line with same points make it a single point
                {
                    type = typeof(DrawPoint);
                }
                else
                    type = typeof(DrawLine);
            }
            missedIteraitons++;
            MCfilept point3 = null;
            // The third number is read only when the array has more than two entries.
            if (clickPointNos.Length > 2)
            {
                point3 = drawArea.mcd.GetFilePoint(clickPointNos[missedIteraitons]);
                if (point3 != null && point3.IsValid())
                {
                    numberOfPtSelectedInFile++;
                    uint clickPointNum3 = clickPointNos[missedIteraitons];
                    type = typeof(Draw2PointArc);
                }
            }
            missedIteraitons++;
            bool priorCentrePt = this.PriorArc;
            // firstPointCenterPoint records whether the path was empty before this call, which
            // decides below whether the first point's coordinate is added.
            bool firstPointCenterPoint = this.Count == 0;

            if (type != null)
            {
                if (type == typeof(DrawPoint))
                {
                    // A single point is added only when a matching DrawPoint entity exists on the
                    // layers, and the method then returns at once.
                    Entity obProposed = drawArea.LayerMng.FindEntity(clickPointNos[0], type);
                    if (obProposed != null)
                    {
                        this.AddPoint(clickPointNos[0]);
                        base.AddSinglePathCoordinateOnly(point1.GetPointW());
                        return retVal;
                    }
                }
                else if (type == typeof(DrawLine))
                {
                    drawArea.LayerMng.FindEitherEntity(clickPointNos[0], clickPointNos[1], type);
                    // The first point number is added only to an empty path; later lines share
                    // their start with the previous step's end.
                    if (this.Count == 0)
                        this.AddPoint(clickPointNos[0]);
                    this.AddPoint(clickPointNos[1]);
                    // Both coordinates are added when this line starts the path at StartPointNo on
                    // an empty path; otherwise only the end coordinate, as the start is already in
                    // the path.
                    if (clickpoint1Ptno == this.StartPointNo && firstPointCenterPoint)
                    {
                        base.AddSinglePathCoordinateOnly(point1.GetPointW());
                        base.AddSinglePathCoordinateOnly(pointEnd.GetPointW());
                    }
                    else
                    {
                        base.AddSinglePathCoordinateOnly(pointEnd.GetPointW());
                    }
                }
                else if (type == typeof(Draw2PointArc))
                {
                    string dir = "Start";
                    // The arc is looked up with its ends as given, then with them swapped; dir
                    // records which lookup was used and is passed to AddArc as its type text.
                    Entity obProposed = drawArea.LayerMng.FindEntity(clickPointNos[0], clickPointNos[1], clickPointNos[2], type);
                    if (obProposed == null)
                    {
                        obProposed = drawArea.LayerMng.FindEntity(clickPointNos[1], clickPointNos[0], clickPointNos[2], type);
                        dir = "End";
                    }
                    // An empty path is seeded with the first point before the arc is added.
                    if (obProposed != null && this.Count == 0)
                    {
                        this.AddPoint(clickPointNos[0]);
                        base.AddSinglePathCoordinateOnly(point1.GetPointW());
                    }
                    if (clickpoint1Ptno == this.StartPointNo && firstPointCenterPoint)
                    {
                        stepX = pointEnd.east;
                        stepY = pointEnd.north;
                        dummyX = stepX;
                        dummyY = stepY;
                    }
                    else
                    {
                        // its reversed backwards...we need to use the next point coordinates for the center of the arc
                        stepX = pointEnd.east;
                        stepY = pointEnd.north;
                        dummyX = stepX;
                        dummyY = stepY;
                    }
                    // The arc is added only when one of the lookups found an entity; it ends at
                    // clickPointNos[1] at pointEnd's coordinates, with clickPointNos[2] and point3
                    // as its centre.
                    if (obProposed != null)
                        base.AddArc(clickPointNos[1], clickPointNos[2], dir, dummyX, dummyY, point3.east, point3.north);
                }
            }
            return retVal;
        }
        /// <summary>
        /// Rebuilds the path with segments segmentNumberFirst up to just before segmentNumberNext
        /// cut out, joining the gap at crossPoint with point number ptno; two line-arc-line shapes
        /// are handled by dropping the arc. Always returns true.
        /// </summary>
        public bool RemoveSegments(int segmentNumberFirst, int segmentNumberNext, PointD crossPoint, uint ptno)
        {
            // The nodes are taken before Clear(false) empties the path, and the path is then
            // rebuilt from them.
            List<DrawPathPointNode> nodes = this.GetAllNodes();
            DrawPathPointNode node = null;
            
            this.Clear(false);
            
            int step = 0;
            // With N nodes there are N-1 segments numbered 1 to N-1, node i ending segment i, and
            // max is N.
            int remainingSegments = nodes.Count - 1; // the starting node is part of a segment
            int max = remainingSegments + 1;
            int total = nodes.Count;
            
            // When the first selected segment is the last one, the cut wraps past the start, so
            // the start coordinate itself is replaced by crossPoint.
            bool firstSegment = segmentNumberFirst == remainingSegments;
            
            // handle a special case where the middle segment gets clipped out
            bool specialCase = false;
            // there is a spike, remove it
            if (segmentNumberFirst == 2 && (max - segmentNumberNext) == 1 && nodes[1].IsArc && nodes[0].IsLine && nodes[segmentNumberNext].IsLine)
            {
                // Spike: segments 2 and N-1 are selected with an arc at node 1 between lines;
                // after the arc is dropped, index remainingSegments-1 is the last node, and it and
                // the start node are moved to crossPoint so the path opens and closes there.
                nodes.RemoveAt(1); // remove the arc, the first and last are lines
                nodes[0].SetCoords(crossPoint, ptno);
                nodes[remainingSegments - 1].SetCoords(crossPoint, ptno);
                specialCase = true;
            }
            // there is a dagger, remove it
            if (segmentNumberFirst == 1 && (max - segmentNumberNext) == 2
            && nodes[remainingSegments].IsArc
            && nodes[0].IsLine && nodes[remainingSegments-1].IsLine)
            {
                // Dagger: segments 1 and N-2 are selected with an arc as the last node; removing
                // it leaves index remainingSegments-1 as the last node, and it and the start node
                // are moved to crossPoint.
                nodes.RemoveAt(remainingSegments); // remove the arc, the first and last are lines
                nodes[0].SetCoords(crossPoint, ptno);
                nodes[remainingSegments - 1].SetCoords(crossPoint, ptno);
                specialCase = true;
            }
            // In both special cases every remaining node is copied as a line or arc and the
            // general clipping is skipped.
            if (specialCase)
            {
                for(int i = 0; i < nodes.Count; i++)
                {
                    node = nodes[i];
                    if (i == 0)
                    {
                        this.AddPathCoordinate(node.PointNo, node.east, node.north);
                    }
                    else if (node.IsArc)
                        AddArc(node.PointNo, node.PointNoCentre, node.SegmentType.ToString(), node.east, node.north, node.ce, node.cn);
                    else if(node.IsLine)
                        AddPathCoordinate(node.PointNo, node.east, node.north);
                }
                return true;
            }
            // Example with 5 nodes, segmentNumberFirst 1 and segmentNumberNext 3: node 0 is
            // copied, node 1 becomes crossPoint, node 2 is skipped, nodes 3 and 4 are copied,
            // giving node0, cross, node3, node4.
            for (int i = 0; i < total; i++)
            {
                node = nodes[i];
                if (i == 0)
                {
                    if (firstSegment)
                        this.AddPathCoordinate(ptno, crossPoint.X, crossPoint.Y);
                    else
                        this.AddPathCoordinate(node.PointNo, node.east, node.north);
                }
                else
                {
                    // step is the segment number node i ends; at segmentNumberFirst a line ends at
                    // crossPoint, and an arc keeps its centre but now ends at crossPoint with
                    // point number ptno.
                    step++;
                    // is this the start of the selected segment
                    if (step > segmentNumberFirst && step < segmentNumberNext)
                    {
                        // ignore points in between
                    }
                    else if (step == segmentNumberFirst)
                    {
                        // have to interpolate the selected point in the segment
                        if (node.IsLine)
                            AddPathCoordinate(ptno, crossPoint.X, crossPoint.Y);
                        else
                            AddArc(ptno, node.PointNoCentre, node.SegmentType.ToString(), crossPoint.X, crossPoint.Y, node.ce, node.cn);
                    }
                    else
                    {
                        // just carry on
                        if (node.IsArc)
                            AddArc(node.PointNo, node.PointNoCentre, node.SegmentType.ToString(), node.east, node.north, node.ce, node.cn);
                        else if (node.IsLine)
                            AddPathCoordinate(node.PointNo, node.east, node.north);
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Removes from the layers every line and arc that matches a segment of this path and
        /// returns the removed entities keyed as the layer manager stores them.
        /// </summary>
        public SortedList<long, Entity> DeleteAllEntities(LayerManager layerManager)
        {
            SortedList<long, Entity> deleted = new SortedList<long, Entity>();
            List<DrawPathPointNode> nodes = this.GetAllNodes();
            DrawPathPointNode prior = null;
            DrawPathPointNode node = null;
            for (int i = 0; i  < nodes.Count; i++)
            {
                node = nodes[i];
                if (i != 0)
                {
                    // Each segment is matched by the prior node's point number and this node's,
                    // plus the centre number for arcs; deleted is passed along to receive what is
                    // removed.
                    if(node.IsArc)
                        layerManager.DeleteArcs(prior.PointNo, node.PointNo, node.PointNoCentre, deleted);
                    else if(node.IsLine)
                        layerManager.DeleteLines(prior.PointNo, node.PointNo, deleted);
                }
                prior = node;
            }
            return deleted;
        }
        /// <summary>
        /// Treats both arrays as closed cycles and matches them when equal as given, when pts2
        /// rotated to start at pts[0] equals pts, or when that rotation reversed and rotated again
        /// equals pts; arrays of different length, or a null array, never match.
        /// </summary>
        public static bool IsClosedPathEqual(uint[] pts, uint[] pts2) // check if 2 paths are equal. the points can be aligned and offset and reversed to match
        {
            bool isEqual = false;
            if (pts2 != null && pts != null && pts.Length == pts2.Length)
            {
                isEqual = true; // preset it as the 2 are the same in array size and pts

                // are they identical
                for (int i = 0; i < pts.Length; i++)
                {
                    if (pts[i] != pts2[i])
                    {
                        isEqual = false;
                        break;
                    }
                }
                if (isEqual)
                    return isEqual;

                // now shift the
                isEqual = false;
                // Rotates pts2 to start at pts[0]; the result is null when pts[0] is not in pts2,
                // and then neither later test can match.
                UInt32 point = pts[0]; // shift to put what we have as our 1st point as the first.
                uint[] shifted = ShiftPathStartPoint(pts2, point);
                if (shifted != null)
                {
                    isEqual = true;
                    for (int i = 0; i < pts.Length; i++)
                    {
                        if (pts[i] != shifted[i])
                        {
                            isEqual = false;
                            break;
                        }
                    }
                }
                if (isEqual)
                    return isEqual;

                isEqual = false;
                // Example: pts {1,2,3} and pts2 {3,2,1}: the rotation {1,3,2} fails, reversing
                // gives {2,3,1}, and rotating that to start at 1 gives {1,2,3}, which matches.
                if (shifted != null) // we should flip i around and compare
                {
                    // The reversed array is shifted again so that it starts at the shared start
                    // point.
                    uint[] shiftedRev = ShiftPathStartPoint(ReversePathPointList(shifted), point);
                    isEqual = true;
                    for (int i = 0; i < pts.Length; i++)
                    {
                        if (pts[i] != shiftedRev[i])
                        {
                            isEqual = false;
                            break;
                        }
                    }
                }

            }
            return isEqual;
        }
        /// <summary>
        /// Returns a rotated copy starting at the first occurrence of start, or null when start is
        /// absent; pts is not changed.
        /// </summary>
        public static uint[] ShiftPathStartPoint(uint[] pts, uint start) // The closed path is cyclic, the path can be shifted to start at any point and still the same.
        {
            uint[] shiftedPts = null;
            int idx = -1;
            int index = 0;
            for (int i = 0; i < pts.Length; i++)
            {
                if (pts[i] == start)
                {
                    idx = i;
                    break;
                }
            }
            if (idx > -1)
            {
                shiftedPts = new uint[pts.Length];
                index = 0;
                for (int i = 0; i < pts.Length; i++)
                    shiftedPts[index++] = pts[i];
                // Rotates left one place per pass until start is first, which ends because start
                // is in the array. Example: {5,7,9} with start 9 becomes {7,9,5}, then {9,5,7}.
                while (idx != 0) // shift to our spot
                {
                    index = 0;
                    uint first = shiftedPts[0];
                    for (int i = 1; i < pts.Length; i++)
                        shiftedPts[index++] = shiftedPts[i];
                    shiftedPts[index] = first;
                    if (shiftedPts[0] == start)
                        idx = 0;
                }
            }
            return shiftedPts;
        }
        /// <summary>
        /// Returns a new array in reverse order; pts is left unchanged.
        /// </summary>
        public static uint[] ReversePathPointList(uint[] pts)
        {
            uint[] reversedPts = new uint[pts.Length];
            int index = 0;
            for (int i = pts.Length - 1; i > -1; i--)
                reversedPts[index++] = pts[i];
            return reversedPts;
        }

        // we want to start a path at a given node. 
        // find the given node along a list of the sides of a closed path.
        // reverse the side if it shows up as node 1. 
        // Base points are added to the unclosed path so multiple paths are not added.
        public static DrawPath GetPathFromEntitiesArray(ArrayList lines, bool noarcs, uint startPtno)
        {
            // Start the path at a give point
            if(lines.Count > 0)
            {
                // Only lines[0] is checked; if its to-point is startPtno, its point numbers and
                // coordinates are swapped in place, changing the caller's entity, so it runs from
                // startPtno and is the first side drawn.
                Entity currentEnty = (Entity)lines[0];
                PointD[] pts = currentEnty.GetAllPoints();
                uint[] ptNos = currentEnty.GetAllPointNos();
                if (ptNos[Tool.LINE_TO] == startPtno)
                {
                    currentEnty.SetPointNo(Tool.LINE_TO, ptNos[Tool.LINE_FROM]);
                    currentEnty.SetPointNo(Tool.LINE_FROM, startPtno);
                    // tmp holds a copy of the old to-point while the two coordinates are swapped.
                    PointD tmp = new PointD(pts[Tool.LINE_TO]);
                    currentEnty.SetPoint(Tool.LINE_TO, pts[Tool.LINE_FROM]);
                    currentEnty.SetPoint(Tool.LINE_FROM, tmp);
                }
            }
            return GetPathFromEntitiesArray(lines, noarcs);
        }
        // Build a path from a list of the sides of a closed path.
        // reverse if it being added from the second node. 
        // Base points are added to the unclosed path so multiple paths are not added.
        public static DrawPath GetPathFromEntitiesArray(ArrayList lines, bool noarcs)
        {
            // lines is consumed: each entity added to the path is removed from it, so any entities
            // left on return did not connect to the growing path.
            DrawPath pathData = new DrawPath(noarcs);
            int currentVertexIndex = 0;
            bool found;
            // Each pass adds at most one entity and restarts the scan from index 0, and the loop
            // ends after a pass where nothing connects, so n entities take up to n passes of up to
            // n checks.
            do
            {
                found = false;
                for (int i = 0; i < lines.Count; i++)
                {
                    Entity currentEnty = (Entity)lines[i];
                    PointD[] pts = currentEnty.GetAllPoints();
                    uint[] ptNos = currentEnty.GetAllPointNos();

                    // The first entity in the list seeds the path and is removed even when it has
                    // too few points to add anything.
                    if (pathData.Count == 0) // draws this side first
                    {
                        if ((Entity)lines[i] is Draw2PointArc)
                        {
                            if (pts.Length != 0 && ptNos.Length != 0)
                            {
                                // An arc seed is added with type code '2' at vertex 0.
                                pathData.AddDrawEntity((Entity)lines[i], '2', ref currentVertexIndex, false);
                            }
                        }
                        else if ((Entity)lines[i] is DrawLine)
                        {
                            if (pts.Length > 1 && ptNos.Length > 1)
                            {
                                // A line seed adds its from-point, then its to-point through
                                // AddLineSegments, and advances the vertex index once.
                                pathData.AddPathCoordinate(ptNos[Tool.LINE_FROM], pts[Tool.LINE_FROM]);
                                pathData.AddLineSegments(ptNos[Tool.LINE_TO], pts[Tool.LINE_FROM], pts[Tool.LINE_TO]);
                                currentVertexIndex++;
                            }
                        }
                        found = true;
                        lines.RemoveAt(i);
                        break;
                    }
                    else if ((Entity)lines[i] is Draw2PointArc)
                    {
                        if (pts.Length > 2 && ptNos.Length > 2)
                        {
                            bool reverseArc = false;
                            // IsContiguosPathCoordinate decides whether the arc joins the path and
                            // sets reverseArc; a reversed arc is added with type code '3' and
                            // reverseLine set.
                            if (pathData.IsContiguosPathCoordinate(pts[Tool.ARC_FROM], pts[Tool.ARC_TO], ref reverseArc)) // if both points in the pair is present then its contiguous
                            {
                                pathData.AddDrawEntity((Entity)lines[i], reverseArc ? '3' : '2', ref currentVertexIndex, reverseArc);
                                found = true;
                            }
                        }
                    }
                    else if ((Entity)lines[i] is DrawLine)
                    {
                        // No other call here adds the line, so a line is added, if at all, by
                        // AddContiguosPathCoordinate itself; a true result counts as one new
                        // vertex.
                        if (pts.Length > 1 && ptNos.Length > 1)
                            if (pathData.AddContiguosPathCoordinate(ptNos[Tool.LINE_FROM], ptNos[Tool.LINE_TO], pts[Tool.LINE_FROM], pts[Tool.LINE_TO]))
                            {
                                currentVertexIndex++;
                                found = true;
                            }
                    }
                    if (found)
                    {
                        lines.RemoveAt(i);
                        break;
                    }
                }
            } while (found); // loop while we can find contiguous point, so that a coorect path is built
            return pathData;
        }

        // Get the point ptnos and coordinates, and used them to look into the file and get the point codes and flags
        public void GetSegmentPairs(int beginHerePos, PointEntryHalfAngle data)
        {
            // data's fpt, cpt and ptnos are passed through, and type1 and type2 by reference so
            // the base call can fill them in data.
            base.GetSegmentPairs(beginHerePos, data.fpt, data.cpt, data.ptnos, ref data.type1, ref data.type2);
        }

        /// <summary>
        /// Returns one text line per path segment holding the bearing and the distance, separated
        /// by a tab and ended with CR LF, both to four decimals.
        /// </summary>
        public  string GetPathCloseDataAsCSV(DrawAreaControl drawArea)
        {
            ArrayList lines = GetPathLines(drawArea);
            PointD prev = new PointD();
            double bearing = 0, distance = 0;
            bool firstTime = true;
            StringBuilder distBrng = new StringBuilder();
            foreach (Entity entity in lines)
            {
                if (firstTime)
                {
                    // Only the first line's from-point is read; after that each leg starts at the
                    // previous to-point, so the legs follow the chain of to-points.
                    prev.Copy(entity.GetPointD(Tool.LINE_FROM));
                    firstTime = false;
                }
                PointD next = entity.GetPointD(Tool.LINE_TO);
                // polar is given next then prev, and the bearing goes through dmsdg before
                // formatting; a leg of distance 12.5 prints its distance as 12.5000.
                JaltaRa.SurveyMaths.polar(next, prev, ref bearing, ref distance);
                distBrng.Append(string.Format("{0:0.0000}\t{1:0.0000}\r\n", JaltaRa.SurveyMaths.dmsdg(bearing), distance));
                prev.Copy(next);
            }
            return distBrng.ToString();
        }

        public ArrayList GetPathLines(DrawAreaControl drawArea)
        {
            return GetPathLines(drawArea, false);
        }
        /// <summary>
        /// Turns each consecutive pair of stored coordinates into one DrawLine, so n coordinates
        /// give n-1 lines; with includeArrows the first and last segments also get a two-line arrow
        /// mark.
        /// </summary>
        public ArrayList GetPathLines(DrawAreaControl drawArea, bool includeArrows)
        {
            ArrayList tmpObjs = new ArrayList();

            double prevEast = 0, prevNorth = 0;
            double east = 0, north = 0;
            double bearing = 0, distance = 0;
            double dummyX = 0, dummyY = 0;
            double stepX = 0, stepY = 0;
            for (int i = 0; i < pathDataEasts.Count; i++)
            {
                if (i == 0)
                {
                    prevEast = (double)pathDataEasts[i];
                    prevNorth = (double)pathDataNorths[i];
                }
                else
                {
                    east = (double)pathDataEasts[i];
                    north = (double)pathDataNorths[i];
                    DrawLine line = new DrawLine(drawArea, prevEast, prevNorth, east, north);
                    tmpObjs.Add(line);
                    if (includeArrows)
                    {
                        double percent = 0;
                        // The first segment gets its arrow at 25% of its length and the last at
                        // 75%; with a single segment i is 1 and it gets 25%, and middle segments
                        // keep percent 0 and get none.
                        if (i == 1) // first segment is crammed at its end
                            percent = 0.25;
                        else if (i == pathDataEasts.Count -1) // last segment is crammed at its start
                            percent = 0.75;
                        if (!JaltaRa.SurveyMaths.iszero(percent))
                        {
                            // markDim is five times the scaled point-cross size; it sets the arrow
                            // length and the minimum segment length for moving the arrow along the
                            // segment.
                            double markDim = (double)drawArea.DcmMng.ScaledPointCross * 5;
                            JaltaRa.SurveyMaths.polar(east - prevEast, north - prevNorth, ref bearing, ref distance);
                            stepX = 0;
                            stepY = 0;
                            // When the segment is not longer than markDim the offset stays zero
                            // and the arrow is still added, at the segment's start. Example: a
                            // 100-unit first segment with markDim 2 puts the arrow 25 units from
                            // its start.
                            if (distance > markDim) // only draw a flag arrow if there is room
                            {
                                JaltaRa.SurveyMaths.coord(bearing, distance * percent, ref stepX, ref stepY);
                            }
                            dummyX = stepX + prevEast;
                            dummyY = stepY + prevNorth;
                            // Two lines are added from the arrow point at the bearing minus 15 and
                            // plus 15, each with length -markDim.
                            line = new DrawLine(drawArea, dummyX, dummyY, JaltaRa.SurveyMaths.degrees(bearing - 15), markDim * -1, true);
                            tmpObjs.Add(line);
                            line = new DrawLine(drawArea, dummyX, dummyY, JaltaRa.SurveyMaths.degrees(bearing + 15), markDim * -1, true);
                            tmpObjs.Add(line);
                        }
                    }
                    prevEast = east;
                    prevNorth = north;
                }
            }
            return tmpObjs;
        }
        #region IDisposable Members

        /// <summary>
        /// Explicit interface implementation, so it is reached only through an IDisposable
        /// reference, such as a using statement; it passes straight to base.Dispose().
        /// </summary>
        void IDisposable.Dispose()
        {
            base.Dispose();
        }

        #endregion
    }
}
