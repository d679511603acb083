/*
 * Builds and edits a drawn path on top of DrawPathBase from drawing entities, whole layers, stored
 * point numbers or loose lists of lines and arcs. Entities enter through the AddDrawEntity
 * overloads, which read each entity's survey points and append them as coordinates or arcs. A
 * vertex index passed by reference lets the first call write the start point while later calls
 * only append. Arcs are kept as arc segments, split into parts, or turned into polyline points by
 * AddArcSegments, depending on NoArcsFlag, SplitArcsFlag and the arc-segment settings;
 * constructors set these before they add a layer. Other members walk the stored nodes to merge
 * collinear points, test overlap with a polygon, cut segments out at a cross point, delete
 * matching entities, compare closed point lists and emit lines, arrow heads or bearing and
 * distance text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JaltaRa;
using JaltaRa.Paths;

namespace DrawTools
{
    /// <summary>
    /// This class holds lists of different data fields used when drawing and moving lines.
    /// </summary>
    [Serializable()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DrawPath : DrawPathBase, IDisposable
    {
        public DrawPath()
        {
        }


        /// <summary>
        /// Copies identity and display settings from the key and clears NoArcsFlag, but adds no
        /// coordinates; the path stays empty until entities are added.
        /// </summary>
        public DrawPath(PathKey keydata)
        {
            this.NoArcsFlag = false;
            this.UID = keydata.UID;
            this.ParentID = keydata.ParentID;
            this.DisplayOnly = keydata.DisplayOnly;
            this.Offset = keydata.Offset;
            this.TangentExtensionsUsed = keydata.TangentExtensionsUsed;
        }

        public DrawPath(int id)
            : base(id)
        {
        }

        public DrawPath(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Only sets whether arcs are later flattened into points; GetPathFromEntitiesArray uses
        /// this before it chains entities in.
        /// </summary>
        public DrawPath(bool noarcs)
        {
            this.NoArcsFlag = noarcs;
        }

        public DrawPath(string name, string type)
            : base(name, type)
        {
            // The name and type are also kept in StringName and StringType, besides being passed
            // to the base constructor.
            this.StringName = name;
            this.StringType = type;
        }

        public DrawPath(uint start, string layer, string code)
            : base(start, layer, code)
        {
        }

        public DrawPath(Layer layer)
        {
            // Arcs stay as arc segments and the path is unfilled; the layer's lines and arcs are
            // then appended in item order.
            this.NoArcsFlag = false;
            this.Filled = false;
            AddLayer(layer);
        }

        public DrawPath(Layer layer, bool filled, double maxArcSegmentLength, bool joinSegments)
        {
            // NoArcsFlag is forced on here, so every arc in the layer is stored as a run of points
            // sized by maxArcSegmentLength.
            this.NoMidPointsFlag = joinSegments;
            this.NoArcsFlag = true;
            this.Filled = filled;
            // The smooth-arc setting must be in place before AddLayer, because AddArcSegments
            // reads DrawSmoothArcs and ArcSegmentLengthForSmoothEdge while the layer is added.
            this.SetSmoothArcs(maxArcSegmentLength);
            AddLayer(layer);
            // Each RemoveSegmentMidPoints call removes at most one collinear middle point, so it
            // is repeated until it reports that nothing was removed.
            if (this.NoMidPointsFlag) while (RemoveSegmentMidPoints()) { };
        }

        public DrawPath(Layer layer, bool noArcs, bool filled, int segments, bool joinSegments)
        {
            this.NoMidPointsFlag = joinSegments;
            this.NoArcsFlag = noArcs;
            this.Filled = filled;
            // A segments value of zero keeps whatever ArcSegmentCount the base already holds
            // instead of overwriting it.
            if (segments != 0) this.ArcSegmentCount = segments;
            AddLayer(layer);
            if (this.NoMidPointsFlag) while (RemoveSegmentMidPoints()) { };
        }

        public DrawPath(Layer layer, bool noArcs)
        {
            this.NoArcsFlag = noArcs;
            AddLayer(layer);
        }

        /// <summary>
        /// Builds a path from one entity, starting at vertex index zero so the start point is
        /// written; a Draw2PointArc uses the CW code and anything else the LINE code.
        /// </summary>
        public DrawPath(Entity entity)
        {
            char code = (char)Tool.LINE;
            int pathIndex = 0;
            // The type test is an exact match, so an entity of a class derived from Draw2PointArc
            // is still added with the LINE code.
            if (entity.GetType() == typeof(Draw2PointArc)) code = (char)Tool.CW;
            this.AddDrawEntity(entity, code, ref pathIndex, false);
        }

        /// <summary>
        /// Appends the layer's lines and arcs in item order, taking each entity's type code from
        /// the layer's vertex type string at the current vertex index.
        /// </summary>
        private void AddLayer(Layer layer)
        {
            // The type string holds one character per vertex; since AddDrawEntity advances
            // pathIndex by the number of vertices it adds, types[pathIndex] keeps lining up with
            // the next entity's first vertex.
            string types = layer.GetVertexEntityTypes();
            int pathIndex = 0;
            // When GraphicEntities is null nothing is added and the path stays empty.
            if (layer.GraphicEntities != null)
            {
                foreach (Entity entity in layer.Items)
                {
                    // Deleted entities are skipped, and once pathIndex reaches the end of the type
                    // string, no further entities are added even if more items remain.
                    if (!entity.Deleted)
                        if (pathIndex < types.Length)
                            if (entity.GetType() == typeof(DrawLine) || entity.GetType() == typeof(Draw2PointArc))
                            {
                                // Lines are never added reversed from here; direction comes only
                                // from the type character.
                                this.AddDrawEntity(entity, types[pathIndex], ref pathIndex, false);
                            }
                }
            }
        }

        /// <summary>
        /// Adds one entity for an externally tracked segment and stores the advanced vertex index
        /// back on that segment, so consecutive calls keep building on one path.
        /// </summary>
        public void AddDrawEntity(Entity entity, VectorPathSegmentAttribute currentSegment)
        {
            int pathIndex = currentSegment.VertexIndex;

            // The first entity must always add its start point, so it bypasses the bearing merge
            // below.
            if (pathIndex == 0)
            {
                //  Always expect first point.
                AddDrawEntity(entity, currentSegment.Type, ref pathIndex, currentSegment.ReverseSegment);
                currentSegment.VertexIndex = pathIndex;
                return;
            }

            // Arcs, segments that allow mid points, and a last item group of exactly three entries
            // are always added as new vertices rather than merged.
            if (currentSegment.AllowMidPoints || currentSegment.IsArc || pathDataItemCounts[pathDataItemCounts.Count - 1] == 3)
            {
                AddDrawEntity(entity, currentSegment.Type, ref pathIndex, currentSegment.ReverseSegment);
                currentSegment.VertexIndex = pathIndex;
                return;
            }

            File_MCD.MCfilept point_1 = null;
            File_MCD.MCfilept point_2 = null;
            File_MCD.MCfilept point_3 = null;

            if (entity.GetMCPointVertices(ref point_1, ref point_2, ref point_3))
            {
                // When the new line keeps the bearing of the previous segment, the last stored
                // coordinate is moved to this line's far end instead of adding a vertex, so a
                // straight run of lines stays a single segment and pathIndex does not advance.
                if (this.IsLastSegmentOnSameBearing(point_1.Bearing(point_2)))
                {
                    // For a reversed segment the far end is point_1, because the line is walked
                    // from point_2 toward point_1.
                    if (currentSegment.ReverseSegment)
                        UpdatePathCoordinate(point_1.ptno, point_1.east, point_1.north);
                    else
                        UpdatePathCoordinate(point_2.ptno, point_2.east, point_2.north);
                }
                else
                {
                    AddDrawEntity(entity, currentSegment.Type, ref pathIndex, currentSegment.ReverseSegment);
                }
            }
            // If the entity's vertices cannot be read, nothing is added and the stored index is
            // written back unchanged.
            currentSegment.VertexIndex = pathIndex;
        }

        public void AddDrawEntity(Entity entity, char typeCode, ref int vertexIndex, bool reverseLine)
        {
            this.AddDrawEntity(entity, typeCode, ref vertexIndex, reverseLine, false);
        }

        /// <summary>
        /// Appends a line or arc, writing the start coordinate and StartPointNo only when
        /// vertexIndex is zero, and leaves vertexIndex advanced past the vertices added. It is
        /// always incremented at least once, even when the entity's points cannot be read.
        /// </summary>
        public void AddDrawEntity(Entity entity, char typeCode, ref int vertexIndex, bool reverseLine, bool arcAsCircle)
        {
            File_MCD.MCfilept point_1 = null;
            File_MCD.MCfilept point_2 = null;
            File_MCD.MCfilept point_3 = null;

            if (entity.GetMCPointVertices(ref point_1, ref point_2, ref point_3))
            {
                if (entity.GetType() == typeof(Draw2PointArc))
                {
                    uint startPtno = point_1.ptno;
                    uint endPtno = point_2.ptno;
                    // Treated as a full circle, the arc ends back at its start point number.
                    if (arcAsCircle) endPtno = point_1.ptno;

                    if (!this.NoArcsFlag)
                    {
                        // The arc is split when splitting is requested, when
                        // point_1.IsPointMoving(point_2) is false, or when a full circle is asked
                        // for; otherwise it is stored as one arc segment.
                        if (this.SplitArcsFlag || !point_1.IsPointMoving(point_2) || arcAsCircle)
                        {
                            //  Split the arc into parts - 4 points are needed for a full circle.

                            int pointsCount = 2;
                            // Two parts are enough for an open arc, while four are needed for a
                            // full circle, as the comment above says.
                            if (!point_1.IsPointMoving(point_2) || arcAsCircle) pointsCount = 4;
                            JaltaRa.PointW[] points = new JaltaRa.PointW[] { point_1.GetPointW(), point_2.GetPointW(), point_3.GetPointW() };
                            // For a circle the end point passed to arc_segment is the start point,
                            // so the generated points go all the way round.
                            if (arcAsCircle) points[1] = points[0];
                            ArrayList arcPts = JaltaRa.SurveyMaths.arc_segment(pointsCount, points[0], points[1], points[2], typeCode);
                            if (arcPts != null)
                                if (arcPts.Count > 1)
                                {
                                    // For CCW the parts are added in order from point_1;
                                    // intermediate generated points carry point number zero
                                    // because they have no survey point. With four parts
                                    // vertexIndex goes up by three here and once more at the end
                                    // of the method.
                                    if (typeCode == (char)Tool.CCW)
                                    {
                                        this.StartPointNo = point_1.ptno;
                                        if (pointsCount == 2)
                                        {
                                            //  Start point always known.
                                            this.AddArcSegment(typeCode, vertexIndex, new uint[] { point_1.ptno, 0, point_3.ptno }, new JaltaRa.PointD[] { point_1.GetPointD(), ((JaltaRa.PointW)arcPts[1]).ToPointD(), point_3.GetPointD() });
                                            vertexIndex++;
                                            this.AddArcSegment(typeCode, vertexIndex, new uint[] { 0, endPtno, point_3.ptno }, new JaltaRa.PointD[] { ((JaltaRa.PointW)arcPts[1]).ToPointD(), point_2.GetPointD(), point_3.GetPointD() });
                                        }
                                        else if (pointsCount == 4)
                                        {
                                            //  Start point always known.
                                            this.AddArcSegment(typeCode, vertexIndex, new uint[] { point_1.ptno, 0, point_3.ptno }, new JaltaRa.PointD[] { point_1.GetPointD(), ((JaltaRa.PointW)arcPts[1]).ToPointD(), point_3.GetPointD() });
                                            vertexIndex++;
                                            this.AddArcSegment(typeCode, vertexIndex, new uint[] { 0, 0, point_3.ptno }, new JaltaRa.PointD[] { ((JaltaRa.PointW)arcPts[1]).ToPointD(), ((JaltaRa.PointW)arcPts[2]).ToPointD(), point_3.GetPointD() });
                                            vertexIndex++;
                                            this.AddArcSegment(typeCode, vertexIndex, new uint[] { 0, 0, point_3.ptno }, new JaltaRa.PointD[] { ((JaltaRa.PointW)arcPts[2]).ToPointD(), ((JaltaRa.PointW)arcPts[3]).ToPointD(), point_3.GetPointD() });
                                            vertexIndex++;
                                            // The final CCW part ends at points[1], which equals
                                            // points[0] when the arc is drawn as a circle.
                                            this.AddArcSegment(typeCode, vertexIndex, new uint[] { 0, endPtno, point_3.ptno }, new JaltaRa.PointD[] { ((JaltaRa.PointW)arcPts[3]).ToPointD(), points[1].ToPointD(), point_3.GetPointD() });
                                        }
                                    }
                                    else
                                    {
                                        // For other arc codes the parts go in reverse order, and
                                        // vertexIndex advances between them.
                                        this.AddArcSegment(typeCode, vertexIndex, new uint[] { 0, point_2.ptno, point_3.ptno }, new JaltaRa.PointD[] { ((JaltaRa.PointW)arcPts[1]).ToPointD(), point_2.GetPointD(), point_3.GetPointD() });
                                        // AddArcSegment treats a non-CCW ptnos array as (end,
                                        // start, centre), so this pair runs from point_2 to the
                                        // generated point and on to point_1, giving the walk
                                        // direction opposite to CCW.
                                        vertexIndex++;
                                        this.AddArcSegment(typeCode, vertexIndex, new uint[] { point_1.ptno, 0, point_3.ptno }, new JaltaRa.PointD[] { point_1.GetPointD(), ((JaltaRa.PointW)arcPts[1]).ToPointD(), point_3.GetPointD() });
                                    }
                                }
                        }
                        else
                        {
                            // Unsplit arcs go in as a single segment from point_1 to endPtno
                            // around point_3.
                            this.AddArcSegment(typeCode, vertexIndex, new uint[] { point_1.ptno, endPtno, point_3.ptno }, new JaltaRa.PointD[] { point_1.GetPointD(), point_2.GetPointD(), point_3.GetPointD() });
                        }
                    }
                    else
                    {
                        // With NoArcsFlag set, the arc becomes a polyline; for a circle both ends
                        // are point_1, so the points go all the way round.
                        if (arcAsCircle)
                        {
                            AddArcSegments(typeCode, vertexIndex, startPtno, endPtno, new JaltaRa.PointD[] { point_1.GetPointD(), point_1.GetPointD(), point_3.GetPointD() });
                        }
                        else
                        {
                            AddArcSegments(typeCode, vertexIndex, startPtno, endPtno, new JaltaRa.PointD[] { point_1.GetPointD(), point_2.GetPointD(), point_3.GetPointD() });
                        }
                    }
                }
                else
                {
                    // A reversed line is walked from point_2 to point_1, so point_2 becomes the
                    // start point when the path is empty.
                    if (reverseLine)
                    {
                        if (vertexIndex == 0)
                        {
                            this.StartPointNo = point_2.ptno;
                            this.AddPathCoordinate(point_2.ptno, point_2.east, point_2.north);
                        }
                        // A zero LineMaxLength stores the line as one coordinate; otherwise
                        // AddLineSegments splits it and vertexIndex grows by the count it returns.
                        if (SurveyMaths.iszero(LineMaxLength))
                            this.AddPathCoordinate(point_1.ptno, point_1.east, point_1.north);
                        else
                            vertexIndex += AddLineSegments(point_1.ptno, point_2.east, point_2.north, point_1.east, point_1.north);
                    }
                    else
                    {
                        if (vertexIndex == 0)
                        {
                            this.StartPointNo = point_1.ptno;
                            this.AddPathCoordinate(point_1.ptno, point_1.east, point_1.north);
                        }
                        if (SurveyMaths.iszero(LineMaxLength))
                            this.AddPathCoordinate(point_2.ptno, point_2.east, point_2.north);
                        else
                            vertexIndex += AddLineSegments(point_2.ptno, point_1.east, point_1.north, point_2.east, point_2.north);
                    }
                }
            }
            // Counts the vertex for this entity, so every call advances the index by at least one.
            vertexIndex++;
        }

        /// <summary>
        /// Flattens an arc into path coordinates from SurveyMaths.arc_segment. points holds start,
        /// end and centre, and only the first and last coordinates keep the start and end point
        /// numbers. vertexIndex is taken by value, so the caller's index is not changed here.
        /// </summary>
        public void AddArcSegments(char typeCode, int vertexIndex, uint start, uint end, PointD[] points)
        {
            ArrayList arcPts = null;
            // Smooth mode passes ArcSegmentLengthForSmoothEdge as well as ArcSegmentCount to
            // arc_segment; otherwise only the count is passed.
            if (this.DrawSmoothArcs)
            {
                arcPts = JaltaRa.SurveyMaths.arc_segment(this.ArcSegmentCount, this.ArcSegmentLengthForSmoothEdge, points[0].ToPointW(), points[1].ToPointW(), points[2].ToPointW(), typeCode);
            }
            else
            {
                arcPts = JaltaRa.SurveyMaths.arc_segment(this.ArcSegmentCount, points[0].ToPointW(), points[1].ToPointW(), points[2].ToPointW(), typeCode);
            }
            if (arcPts != null)
                if (arcPts.Count > 1)
                {
                    // Only an empty path gets a start coordinate: CCW starts at the arc start, any
                    // other code at the arc end, as the arc is walked backwards.
                    if (vertexIndex == 0)
                    {
                        if (typeCode == (char)Tool.CCW)
                        {
                            this.StartPointNo = start;
                            this.AddPathCoordinate(start, points[0].ToPointW());
                        }
                        else
                        {
                            this.StartPointNo = end;
                            this.AddPathCoordinate(end, points[1].ToPointW());
                        }
                    }
                    // Generated points other than the last are added with point number zero. For
                    // example, five returned points with a count other than 72 add arcPts[0] to
                    // arcPts[3] here and arcPts[4] below.
                    if (arcPts.Count > 2)
                    {
                        int firstValidIndex = 0;
                        // When ArcSegmentCount is 72, the first generated point is not added.
                        if (this.ArcSegmentCount == 72) firstValidIndex = 1;
                        for (int i = firstValidIndex; i < arcPts.Count - 1; i++)
                        {
                            this.AddPathCoordinate(0, (JaltaRa.PointW)arcPts[i]);
                        }
                    }
                    // The last generated point takes the numbered end for CCW and the numbered
                    // start otherwise, matching the direction chosen for the first coordinate.
                    this.AddPathCoordinate(typeCode == (char)Tool.CCW ? end : start, (JaltaRa.PointW)arcPts[arcPts.Count - 1]);
                }
        }

        /// <summary>
        /// Adds one arc part. ptnos and points are read as (start, end, centre) for CCW and as
        /// (end, start, centre) for any other code; index 2 is always the centre.
        /// </summary>
        public void AddArcSegment(char typeCode, int vertexIndex, uint[] ptnos, JaltaRa.PointD[] points)
        {
            // Only the first vertex of a path writes a start coordinate and StartPointNo; later
            // parts continue from the last stored point.
            if (vertexIndex == 0)
            {
                if (typeCode == (char)Tool.CCW)
                {
                    this.StartPointNo = ptnos[0];
                    AddPathCoordinate(ptnos[0], points[0]);
                }
                else
                {
                    this.StartPointNo = ptnos[1];
                    AddPathCoordinate(ptnos[1], points[1]);
                }
            }
            // The arc is stored by its end point and centre, with the type code as a one-character
            // string.
            if (typeCode == (char)Tool.CCW)
            {
                this.AddArc(ptnos[1], ptnos[2], typeCode.ToString(), points[1].X, points[1].Y, points[2].X, points[2].Y);
            }
            else
            {
                this.AddArc(ptnos[0], ptnos[2], typeCode.ToString(), points[0].X, points[0].Y, points[2].X, points[2].Y);
            }
        }

        public void AddText(Entity obj)
        {
            // The text list is created on first use, so a path with no text keeps it null.
            if (this.textEntities == null) this.textEntities = new ArrayList();
            this.textEntities.Add(obj);
        }

        /// <summary>
        /// Rebuilds coordinates from the stored item lists by looking up each numbered point in the
        /// MCD manager. For example, counts of 1 and 3 make i walk items 0 to 3 across both groups.
        /// </summary>
        public void LoadVertices(MCDManager mcdMng)
        {
            string typeCharCode = "0";
            int i = 0;
            double east = 0;
            double north = 0;
            // i runs across all groups, not per group, so items are read in the flat order they
            // were stored.
            for (int pathIndex = 0; pathIndex < this.pathDataItemCounts.Count; pathIndex++)
            for (int itemIndex = 0; itemIndex < Convert.ToInt32(this.pathDataItemCounts[pathIndex]); itemIndex++)
            {
                if (pathIndex == 0)
                {
                    typeCharCode = this.pathDataItems[i].ToString();
                }
                else
                {
                    typeCharCode = this.pathDataItems[i].ToString();
                }
                uint ptno = 0;
                // Only items that parse as a point number above zero are looked up; type codes and
                // zero entries are skipped, so the added coordinates can be fewer than the items.
                if (uint.TryParse(typeCharCode, out ptno) && ptno > 0)
                {
                    mcdMng.GetPointCoords(ptno, ref east, ref north);
                    AddSinglePathCoordinateOnly(east, north);
                }
                i++;
            }
        }

        /// <summary>
        /// Walks the stored coordinate lists and copies the first entry into pt2 and the third into
        /// pt1; both are locals, so the path is left as it was.
        /// </summary>
        public void ExpandCircle()
        {
            PointD pt1 = new PointD();
            PointD pt2 = new PointD();
            double north1 = 0;
            double north2 = 0;
            double east1 = 0;
            double east2 = 0;
            for (int pathIndex = 0; pathIndex < this.pathDataEasts.Count; pathIndex++)
            {
                if (pathIndex == 0)
                {
                    north1 = (double)this.pathDataEasts[pathIndex];
                    east1 = (double)this.pathDataNorths[pathIndex];
                }
                else
                {
                    north2 = (double)this.pathDataEasts[pathIndex];
                    east2 = (double)this.pathDataNorths[pathIndex];
                }

                if (pathIndex == 0)
                {
                    pt2.Copy(north1, east1);
                }
                else if (pathIndex == 2)
                {
                    pt1.Copy(north2, east2);
                }
            }
        }

        /// <summary>
        /// Finds the first straight vertex that lies on a line between its neighbours, removes it
        /// and returns true; returns false when none is found. Callers loop until false to remove
        /// every such point.
        /// </summary>
        public bool RemoveSegmentMidPoints()
        {
            int foundPosition = -1;

            DrawPathIterator iterator = new DrawPathIterator(this);

            DrawPathNode currNode = null;
            DrawPathNode prevNode = null;

            currNode = iterator.GetStartNode();

            PointD lastMidPoint = new PointD();
            // The state counts consecutive line nodes since the last arc or anchor; at 2, the
            // anchor, the previous node and the current node form a triple to test.
            int midSegmentState = 0;
            int midCount = 0;
            while (currNode != null)
            {
                // An arc breaks the run, so its endpoint becomes the new anchor and no triple
                // spans an arc.
                if (currNode.IsArc)
                {
                    midSegmentState = 0;
                }
                else if (midSegmentState == 2)
                {
                    if (prevNode != null)
                    {
                        // Example: line nodes at (0,0), (1,0) and (2,0) reach here at the third
                        // node with the anchor at (0,0); they test collinear and foundPosition
                        // becomes 1, the middle node.
                        if (SurveyMaths.is_ColinearSeldavex(prevNode.GetPointD(), lastMidPoint, currNode.GetPointD()))
                        {
                            foundPosition = midCount - 1;
                            break;
                        }
                        // Not collinear, so the anchor moves up to the previous node and the state
                        // returns to 1, becoming 2 after the increment below, ready for the next
                        // triple.
                        lastMidPoint.Copy(prevNode.GetPointD());
                        midSegmentState = 1;
                    }
                }
                if (midSegmentState == 0) lastMidPoint.Copy(currNode.GetPointD());
                midSegmentState++;

                prevNode = currNode;
                currNode = iterator.GetNextNode();
                midCount++;
            }

            // Only one node is removed per call, so the iterator never walks a list that has
            // changed under it.
            if (foundPosition != -1) this.RemoveAt(foundPosition);
            return foundPosition != -1;
        }

        /// <summary>
        /// Returns true as soon as any segment touches the polygon. A path with fewer than two
        /// nodes returns false.
        /// </summary>
        public bool IsPathCrossingRectangle(Base.Drawing.WorldPoint[] poly)
        {
            bool crossing = false;

            DrawPathIterator iterator = new DrawPathIterator(this);

            DrawPathNode prevNode = null;
            DrawPathNode currNode = iterator.GetStartNode();

            while (currNode != null)
            {
                if (prevNode != null)
                {
                    if (currNode.IsLine)
                    {
                        // A line counts as crossing if either end lies inside the polygon;
                        // otherwise its intersection with the polygon edges decides.
                        if (GeometryTools.PointsInRectangle(poly, prevNode.east, prevNode.north) || GeometryTools.PointsInRectangle(poly, currNode.east, currNode.north))
                            crossing = true;
                        else
                            crossing = GeometryTools.LineCutsPoly(poly, prevNode.east, prevNode.north, currNode.east, currNode.north);
                    }
                    else if (GeometryTools.PointsInRectangle(poly, prevNode.east, prevNode.north) || GeometryTools.PointsInRectangle(poly, currNode.east, currNode.north) || GeometryTools.PointsInRectangle(poly, currNode.ce, currNode.cn))
                    {
                        // For arcs, an endpoint or the arc centre inside the polygon counts as
                        // crossing without further testing.
                        crossing = true;
                    }
                    else if (currNode.IsCW)
                    {
                        // Clockwise arcs pass their endpoints to ArcCutsPoly in swapped order, so
                        // the arc test always gets the ends in one rotational direction.
                        crossing = GeometryTools.ArcCutsPoly(poly, currNode.east, currNode.north, prevNode.east, prevNode.north, currNode.ce, currNode.cn);
                    }
                    else
                    {
                        crossing = GeometryTools.ArcCutsPoly(poly, prevNode.east, prevNode.north, currNode.east, currNode.north, currNode.ce, currNode.cn);
                    }
                }
                // Stopping at the first hit keeps a later false result from overwriting it.
                if (crossing) break;

                prevNode = currNode;
                currNode = iterator.GetNextNode();
            }
            return crossing;
        }

        /// <summary>
        /// Set the stored coordinates from the MCD file.
        /// </summary>
        public bool LoadFoundPath(DrawAreaControl drawArea, ArrayList objs, uint startptno, uint[] clickPointNos)
        {
            // Null input returns false and leaves the path untouched; otherwise the path is
            // cleared and rebuilt, and the result is true whatever the entities yield.
            bool success = false;
            if (objs != null)
            {
                success = true;
                this.Clear();
                this.StartPointNo = startptno;
                uint ptno = startptno;
                char prevArcCode = (char)Tool.LINE;
                // FollowPath advances ptno and refills clickPointNos for each entity it accepts,
                // and LoadPointDetails then appends that entity from those numbers, so the click
                // array must hold at least two entries.
                foreach (object oo in objs)
                    if (((Entity)oo).FollowPath(ref ptno, clickPointNos, ref prevArcCode))
                    {
                        this.LoadPointDetails(drawArea, clickPointNos);
                    }

                // The resulting path ends are written back into the first two click slots for the
                // caller.
                clickPointNos[0] = this.StartPointNo;
                clickPointNos[1] = this.EndPointNo;
            }

            return success;
        }

        /// <summary>
        /// Appends one point, line or arc chosen from which click point numbers resolve to valid
        /// MCD points. The last valid one sets the type: the first gives a point, the second a line
        /// (or a point when both numbers match), the third an arc.
        /// </summary>
        public bool LoadPointDetails(DrawAreaControl drawArea, uint[] clickPointNos)
        {
            bool success = false;
            int vertexCount = 0;
            int pointNoCount = 0;
            Type entityType = null;
            double centralEast = 0;
            double centralNorth = 0;
            double currentEast = 0;
            double currentNorth = 0;
            uint pointNo1 = 0;
            uint pointNo2 = 0;

            File_MCD.MCfilept mcpt1 = drawArea.mcd.GetFilePoint(clickPointNos[pointNoCount]);
            if (mcpt1 != null && mcpt1.IsValid())
            {
                vertexCount++;
                pointNo1 = clickPointNos[pointNoCount];
                entityType = typeof(DrawPoint);
            }
            pointNoCount++;

            File_MCD.MCfilept mcpt2 = drawArea.mcd.GetFilePoint(clickPointNos[pointNoCount]);
            if (mcpt2 != null && mcpt2.IsValid())
            {
                vertexCount++;
                pointNo2 = clickPointNos[pointNoCount];
                // The same number in both slots means a single point, not a zero-length line.
                if (clickPointNos[0] == clickPointNos[1])
                    entityType = typeof(DrawPoint);
                else
                    entityType = typeof(DrawLine);
            }
            pointNoCount++;

            File_MCD.MCfilept mcpCentre = null;
            // The third slot, the arc centre, is read only when the array has more than two
            // entries.
            if (clickPointNos.Length > 2)
            {
                mcpCentre = drawArea.mcd.GetFilePoint(clickPointNos[pointNoCount]);
                if (mcpCentre != null && mcpCentre.IsValid())
                {
                    vertexCount++;
                    uint cent = clickPointNos[pointNoCount];
                    entityType = typeof(Draw2PointArc);
                }
            }
            pointNoCount++;

            bool priorArc = this.PriorArc;
            bool firstObject = this.Count == 0;

            if (entityType != null)
                if (entityType == typeof(DrawPoint))
                {
                    if (drawArea.LayerMng.FindEntity(clickPointNos[0], entityType) != null)
                    {
                        // A point is added only when the layer manager finds a matching point
                        // entity.
                        this.AddPoint(clickPointNos[0]);
                        this.AddSinglePathCoordinateOnly(mcpt1.GetPointW());
                    }
                }
                else if (entityType == typeof(DrawLine))
                {
                    drawArea.LayerMng.FindEitherEntity(clickPointNos[0], clickPointNos[1], entityType);
                    // The start point number is added only for the first object; later lines just
                    // add their end, since the start was added by the previous object.
                    if (this.Count == 0)
                        this.AddPoint(clickPointNos[0]);
                    this.AddPoint(clickPointNos[1]);
                    // When the path begins at this line's first point and nothing was there
                    // before, both ends get coordinates; otherwise only the far end is added.
                    if (this.StartPointNo == pointNo1 && firstObject)
                    {
                        this.AddSinglePathCoordinateOnly(mcpt1.GetPointW());
                        this.AddSinglePathCoordinateOnly(mcpt2.GetPointW());
                    }
                    else
                    {
                        this.AddSinglePathCoordinateOnly(mcpt2.GetPointW());
                    }
                }
                else if (entityType == typeof(Draw2PointArc))
                {
                    string beginAt = "Start";
                    // The arc is looked for with its ends in click order first, and then swapped,
                    // in which case the begin marker becomes End.
                    Entity aa = drawArea.LayerMng.FindEntity(clickPointNos[0], clickPointNos[1], clickPointNos[2], entityType);
                    if (aa == null)
                    {
                        aa = drawArea.LayerMng.FindEntity(clickPointNos[1], clickPointNos[0], clickPointNos[2], entityType);
                        beginAt = "End";
                    }
                    // The arc's start is added only when the path is still empty, so joined
                    // segments do not repeat the shared point.
                    if (aa != null && this.Count == 0)
                    {
                        this.AddPoint(clickPointNos[0]);
                        this.AddSinglePathCoordinateOnly(mcpt1.GetPointW());
                    }
                    if (this.StartPointNo == pointNo1 && firstObject)
                    {
                        currentEast = mcpt2.east;
                        currentNorth = mcpt2.north;
                    }
                    else
                    {
                        currentEast = mcpt2.east;
                        currentNorth = mcpt2.north;
                        uint lastptno = this.StartPointNo;
                    }
                    centralEast = currentEast;
                    centralNorth = currentNorth;

                    // The arc is stored to the second click point around the centre point, with
                    // the Start or End marker passed where the other callers pass the type code.
                    if (aa != null) this.AddArc(clickPointNos[1], clickPointNos[2], beginAt, centralEast, centralNorth, mcpCentre.east, mcpCentre.north);
                }
            return success;
        }

        #region Moving Specific Vertices

        /// <summary>
        /// Rebuilds the path with the nodes numbered strictly between segmentNumberFirst and
        /// segmentNumberNext left out, and the node at segmentNumberFirst moved to crossPoint with
        /// point number ptno. For example, with nodes 0 to 4, first 1 and next 3, node 1 becomes
        /// the cross point, node 2 is dropped and nodes 0, 3 and 4 are kept.
        /// </summary>
        public bool RemoveSegments(int segmentNumberFirst, int segmentNumberNext, PointD crossPoint, uint ptno)
        {
            List<DrawPathPointNode> nodes = this.GetAllNodes();
            DrawPathPointNode node = null;
            // The node list is taken before clearing, so the old vertices remain available for the
            // rebuild.
            this.Clear(false);


            int notDeleted = 0;
            int lastVertex = nodes.Count - 1;
            int numNodes = lastVertex + 1;
            int savedCount = nodes.Count; //  savedCount just used for loop control
            // When the first segment is the last vertex, the cross point replaces the path's start
            // coordinate instead.
            bool insertAtStart = segmentNumberFirst == lastVertex;
            bool reorderFlag = false;
            //  Include a check for the check being a arc but in the wrong segment.
            //  Deleted arcs can remain in path structures but if they get into a position where a line is
            //  expected this code will create an unwanted line from the end of the arc to the crosspoint.
            if (segmentNumberFirst == 2 && numNodes - segmentNumberNext == 1 && nodes[1].IsArc && nodes[0].IsLine && nodes[segmentNumberNext].IsLine)
            {
                // Example: five nodes with first 2 and next 4; the arc at index 1 is dropped, and
                // both node 0 and the new last node (index 3) move to the cross point, so the path
                // starts and ends there.
                nodes.RemoveAt(1);
                nodes[0].SetCoords(crossPoint, ptno);
                nodes[numNodes - 2].SetCoords(crossPoint, ptno);
                reorderFlag = true;
            }
            // Mirror case: the arc is the last node and is dropped, and the first node and the
            // node that becomes last both move to the cross point.
            if (segmentNumberFirst == 1 && numNodes - segmentNumberNext == 2 && nodes[lastVertex].IsArc && nodes[0].IsLine && nodes[numNodes - 2].IsLine)
            {
                nodes.RemoveAt(lastVertex);
                nodes[0].SetCoords(crossPoint, ptno);
                nodes[numNodes - 2].SetCoords(crossPoint, ptno);
                reorderFlag = true;
            }
            // After either case, the shortened list is re-added as is: the first node as a
            // coordinate, then arcs with their centres and lines as coordinates.
            if (reorderFlag)
            {
                for (int pos = 0; pos < nodes.Count; pos++)
                {
                    node = (DrawPathPointNode)nodes[pos];
                    if (pos == 0)
                    {
                        this.AddPathCoordinate(node.PointNo, node.east, node.north);
                    }
                    else if (node.IsArc)
                    {
                        AddArc(node.PointNo, node.PointNoCentre, node.SegmentType.ToString(), node.east, node.north, node.ce, node.cn);
                    }
                    else if (node.IsLine)
                    {
                        this.AddPathCoordinate(node.PointNo, node.east, node.north);
                    }
                }
                return true;
            }

            // savedCount is the node count before any removal; removals only happen in the branch
            // above, which has already returned.
            for (int pos = 0; pos < savedCount; pos++)
            {
                node = (DrawPathPointNode)nodes[pos];
                if (pos == 0)
                {
                    // notDeleted is left at zero for the start node, so segment numbers count from
                    // the first node after it.
                    if (insertAtStart)
                    {
                        this.AddPathCoordinate(ptno, crossPoint.X, crossPoint.Y);
                    }
                    else
                    {
                        this.AddPathCoordinate(node.PointNo, node.east, node.north);
                    }
                    continue;
                }
                else
                {
                    notDeleted++;
                }
                // Nodes between the two segment numbers are dropped.
                if (notDeleted > segmentNumberFirst && notDeleted < segmentNumberNext)
                {
                    continue;
                }
                // The node at segmentNumberFirst keeps its kind: a line becomes a plain
                // cross-point coordinate, and an arc keeps its centre but ends at the cross point.
                if (notDeleted == segmentNumberFirst)
                {
                    if (node.IsLine)
                    {
                        this.AddPathCoordinate(ptno, crossPoint.X, crossPoint.Y);
                    }
                    else
                    {
                        AddArc(ptno, node.PointNoCentre, node.SegmentType.ToString(), crossPoint.X, crossPoint.Y, node.ce, node.cn);
                    }
                }
                else if (node.IsArc)
                {
                    AddArc(node.PointNo, node.PointNoCentre, node.SegmentType.ToString(), node.east, node.north, node.ce, node.cn);
                }
                else if (node.IsLine)
                {
                    this.AddPathCoordinate(node.PointNo, node.east, node.north);
                }
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Deletes the lines and arcs that join each pair of consecutive path nodes and returns the
        /// deleted entities collected by the layer manager. An empty or single-node path deletes
        /// nothing.
        /// </summary>
        public SortedList<long, Entity> DeleteAllEntities(LayerManager layerManager)
        {
            SortedList<long, Entity> lines = new SortedList<long, Entity>();
            List<DrawPathPointNode> nodes = this.GetAllNodes();
            DrawPathPointNode node1 = null;
            DrawPathPointNode node2 = null;

            for (int nodeNum = 0; nodeNum < nodes.Count; nodeNum++)
            {
                node2 = (DrawPathPointNode)nodes[nodeNum];
                if (nodeNum == 0)
                {
                    //  Skip first point - paired in next loop.
                }
                else
                {
                    if (node2.IsArc)
                    {
                        // An arc node is matched by the previous node's point number, its own
                        // point number and its centre point number.
                        layerManager.DeleteArcs(node1.PointNo, node2.PointNo, node2.PointNoCentre, lines);
                    }
                    else if (node2.IsLine)
                    {
                        layerManager.DeleteLines(node1.PointNo, node2.PointNo, lines);
                    }
                }
                node1 = node2;
            }
            return lines;
        }

        /// <summary>
        /// Compares two point-number lists as the same closed path: first exactly, then rotated to
        /// start at pts[0], then as the reverse of that rotation. Example: {1,2,3,1} and {1,3,2,1}
        /// fail the first two tests but match reversed. Two empty arrays compare equal, and null or
        /// different lengths give false.
        /// </summary>
        public static bool IsClosedPathEqual(uint[] pts, uint[] pts2)
        {
            bool found = false;
            if (pts2 != null && pts != null && pts.Length == pts2.Length)
            {
                found = true;
                int i = 0;
                // pts[0] is read only after this exact comparison fails, which cannot happen for
                // two empty arrays, so an empty input never reaches it.
                for (i = 0; i < pts.Length; i++) if (pts[i] != pts2[i]) { found = false; break; };
                if (found) return found;
                found = false;

                uint start = pts[0];
                // A null result means pts[0] is not in pts2, so both remaining tests are skipped
                // and false is returned.
                uint[] shifted = ShiftPathStartPoint(pts2, start);

                if (shifted != null)
                {
                    found = true;
                    for (int j = 0; j < pts.Length; j++) if (pts[j] != shifted[j]) { found = false; break; };
                }
                if (found) return found;
                found = false;

                if (shifted != null)
                {
                    uint[] reversed = ReversePathPointList(shifted);
                    found = true;
                    for (int j = 0; j < pts.Length; j++) if (pts[j] != reversed[j]) { found = false; break; };
                }
            }
            return found;
        }

        /// <summary>
        /// This function returns a new array holding the point numbers in reverse order.
        /// </summary>
        public static uint[] ReversePathPointList(uint[] pts)
        {
            // An empty array gives an empty array.
            uint[] newpts = new uint[pts.Length];
            int j = 0;
            for (int i = pts.Length - 1; i > -1; i--) newpts[j++] = pts[i];
            return newpts;
        }

        /// <summary>
        /// This function returns a new array rotated so that it begins with the start point,
        /// or null if the start point is not found in the array.
        /// </summary>
        public static uint[] ShiftPathStartPoint(uint[] pts, uint start)
        {
            // Example: {5,7,9} with start 9 finds position 2; the copy rotates left to {7,9,5},
            // then to {9,5,7}, and stops. When the start is already first, an unrotated copy is
            // returned.
            uint[] newpts = null;
            int pos = -1;
            int j = 0;
            for (int i = 0; i < pts.Length; i++)
            {
                if (pts[i] == start)
                {
                    pos = i;
                    break;
                }
            }
            if (pos > -1)
            {
                newpts = new uint[pts.Length];
                j = 0;
                for (int i = 0; i < pts.Length; i++) newpts[j++] = pts[i];
                // The loop ends because the start value is known to be in the array, so enough
                // left rotations bring it to the front.
                while (pos != 0)
                {
                    uint first = newpts[0];
                    j = 0;
                    for (int i = 1; i < pts.Length; i++) newpts[j++] = newpts[i];
                    newpts[j] = first;
                    if (newpts[0] == start)
                    {
                        break;
                    }
                };
            }
            return newpts;
        }

        /// <summary>
        /// When the first entity ends at startPtno, its end numbers and coordinates are swapped in
        /// place, so the chained path begins at that point. This changes the caller's entity.
        /// </summary>
        public static DrawPath GetPathFromEntitiesArray(ArrayList lines, bool noarcs, uint startPtno)
        {
            if (lines.Count > 0)
            {
                Entity line = (Entity)lines[0];
                PointD[] points = line.GetAllPoints();
                uint[] pointNos = line.GetAllPointNos();
                // Only the first entity is checked, and the LINE_TO and LINE_FROM slots are used
                // whatever the entity's type.
                if (pointNos[Tool.LINE_TO] == startPtno)
                {
                    line.SetPointNo(Tool.LINE_TO, pointNos[Tool.LINE_FROM]);
                    line.SetPointNo(Tool.LINE_FROM, startPtno);
                    PointD swapPt = new PointD(points[Tool.LINE_TO]);
                    line.SetPoint(Tool.LINE_TO, points[Tool.LINE_FROM]);
                    line.SetPoint(Tool.LINE_FROM, swapPt);
                }
            }
            // The list is consumed by the chaining overload, so entities that are used are removed
            // from the caller's list.
            return GetPathFromEntitiesArray(lines, noarcs);
        }

        /// <summary>
        /// Chains loose lines and arcs into one path by scanning the list repeatedly: each pass
        /// appends the first entity that joins the current path, removes it from the list and
        /// starts again. Entities left in the list could not be joined.
        /// </summary>
        public static DrawPath GetPathFromEntitiesArray(ArrayList lines, bool noarcs)
        {
            DrawPath pathData = new DrawPath(noarcs);
            int pathLineNumber = 0;

            bool foundFlag = false;
            // A pass that appends nothing ends the loop. Each hit restarts the scan, so joining n
            // entities can take about n squared entity checks.
            do
            {
                foundFlag = false;
                for (int i = 0; i < lines.Count; i++)
                {
                    Entity entity = (Entity)lines[i];
                    PointD[] points = entity.GetAllPoints();
                    uint[] pointNos = entity.GetAllPointNos();

                    // While pathData.Count is zero, the first entity in the list is taken as the
                    // start, and it is removed even when it has too few points to add anything.
                    if (pathData.Count == 0)
                    {
                        if (lines[i] is Draw2PointArc)
                        {
                            if (points.Length > 0 && pointNos.Length > 0)
                            {
                                // A starting arc is added forward with the '2' code.
                                pathData.AddDrawEntity((Entity)lines[i], '2', ref pathLineNumber, false);
                            }
                        }
                        else if (lines[i] is DrawLine)
                        {
                            if (points.Length > 1 && pointNos.Length > 1)
                            {
                                pathData.AddPathCoordinate(pointNos[Tool.LINE_FROM], points[Tool.LINE_FROM]);
                                pathData.AddLineSegments(pointNos[Tool.LINE_TO], points[Tool.LINE_FROM], points[Tool.LINE_TO]);
                                pathLineNumber++;
                            }
                        }
                        // The first entity is always counted as found, so the outer loop runs
                        // again to look for entities that join it.
                        foundFlag = true;
                        lines.RemoveAt(i);
                        break;
                    }
                    else
                    {
                        if (lines[i] is Draw2PointArc)
                        {
                            if (points.Length > 2 && pointNos.Length > 2)
                            {
                                bool reverseFlag = false;
                                // The check reports through reverseFlag when the arc joins at its
                                // far end; the arc is then added reversed with the '3' code.
                                if (pathData.IsContiguosPathCoordinate(points[Tool.ARC_FROM], points[Tool.ARC_TO], ref reverseFlag))
                                {
                                    pathData.AddDrawEntity((Entity)lines[i], reverseFlag ? '3' : '2', ref pathLineNumber, reverseFlag);
                                    foundFlag = true;
                                }
                            }
                        }
                        else if (lines[i] is DrawLine)
                        {
                            // Lines are joined by AddContiguosPathCoordinate, which both tests for
                            // contact and appends; a false result leaves the path unchanged and
                            // the scan continues.
                            if (points.Length > 1 && pointNos.Length > 1)
                                if (pathData.AddContiguosPathCoordinate(pointNos[Tool.LINE_FROM], pointNos[Tool.LINE_TO], points[Tool.LINE_FROM], points[Tool.LINE_TO]))
                                {
                                    pathLineNumber++;
                                    foundFlag = true;
                                }
                        }
                        // The list is changed only after a successful join, and the for loop is
                        // left at once, so the removal never shifts an index still being used.
                        if (foundFlag)
                        {
                            lines.RemoveAt(i);
                            break;
                        }
                    }
                }
            } while (foundFlag);

            return pathData;
        }

        /// <summary>
        /// The results come back through data, since type1 and type2 are passed by reference into
        /// its fields.
        /// </summary>
        public void GetSegmentPairs(int beginHerePos, PointEntryHalfAngle data)
        {
            base.GetSegmentPairs(beginHerePos, data.fpt, data.cpt, data.ptnos, ref data.type1, ref data.type2);
        }


        /// <summary>
        /// Produces one row per path segment with the bearing, converted by dmsdg, and the
        /// distance, each to four decimals, separated by a tab and ending in CRLF.
        /// </summary>
        public string GetPathCloseDataAsCSV(DrawAreaControl drawArea)
        {
            ArrayList lines = this.GetPathLines(drawArea, false);
            PointD prevPoint = new PointD();
            double bear = 0.0;
            double dist = 0.0;
            // notFirst starts true, so the first line seeds prevPoint with its own start; each
            // later row then measures from the previous line's end.
            bool notFirst = true;
            System.Text.StringBuilder bld = new System.Text.StringBuilder();
            foreach (Entity line in lines)
            {
                if (notFirst)
                {
                    prevPoint.Copy(line.GetPointD(Tool.LINE_FROM));
                    notFirst = false;
                }
                PointD currPoint = line.GetPointD(Tool.LINE_TO);
                SurveyMaths.polar(currPoint, prevPoint, ref bear, ref dist);
                bld.Append(string.Format("{0:0.0000}\t{1:0.0000}\r\n", SurveyMaths.dmsdg(bear), dist));
                prevPoint.Copy(currPoint);
            }
            return bld.ToString();
        }

        /// <summary>
        /// Same as the two-argument overload without arrow heads.
        /// </summary>
        public ArrayList GetPathLines(DrawAreaControl drawArea)
        {
            return GetPathLines(drawArea, false);
        }

        /// <summary>
        /// Turns each consecutive pair of stored coordinates into a DrawLine, so n coordinates give
        /// n minus 1 lines. Arrow heads, when asked for, are added only on the first and last
        /// segments.
        /// </summary>
        public ArrayList GetPathLines(DrawAreaControl drawArea, bool includeArrows)
        {
            ArrayList lines = new ArrayList();
            //  Extract east & north from path data.
            double north1 = 0;
            double east1 = 0;
            double north2 = 0;
            double east2 = 0;
            double bearing = 0;
            double dist = 0;
            for (int pathIndex = 0; pathIndex < this.pathDataEasts.Count; pathIndex++)
            {
                if (pathIndex == 0)
                {
                    north1 = (double)this.pathDataEasts[pathIndex];
                    east1 = (double)this.pathDataNorths[pathIndex];
                }
                else 
                    {
                    DrawLine dl = null;
                    north2 = (double)this.pathDataEasts[pathIndex];
                    east2 = (double)this.pathDataNorths[pathIndex];

                    dl = new DrawLine(drawArea, north1, east1, north2, east2);
                    lines.Add(dl);
                    if (includeArrows)
                    {
                        double fraction = 0;
                        // The first segment gets its arrow a quarter of the way along and the last
                        // segment three quarters along; with only two coordinates, the single
                        // segment is the first one and gets 0.25.
                        if (pathIndex == 1) fraction = 0.25;
                        else if (pathIndex == this.pathDataEasts.Count - 1) fraction = 0.75;
                        if (!SurveyMaths.iszero(fraction))
                        {
                            // Arrow length is five times the scaled point-cross size, so it
                            // follows the display scale.
                            double calcLen = drawArea.DcmMng.ScaledPointCross * 5.0;
                            SurveyMaths.polar(north2 - north1, east2 - east1, ref bearing, ref dist);
                            double[] middlePoint = new double[2];
                            // Segments no longer than the arrow length keep the arrow at the
                            // segment start, because the offset stays zero before the start is
                            // added.
                            if (dist > calcLen) SurveyMaths.coord(bearing, dist * fraction, ref middlePoint[0], ref middlePoint[1]);
                            middlePoint[0] += north1;
                            middlePoint[1] += east1;
                            // The two heads are drawn at 15 degrees on each side of the segment
                            // bearing, with negative length so they point back along the segment.
                            dl = new DrawLine(drawArea, middlePoint[0], middlePoint[1], SurveyMaths.degrees(bearing - 15.0), calcLen * -1.0, true);
                            lines.Add(dl);
                            dl = new DrawLine(drawArea, middlePoint[0], middlePoint[1], SurveyMaths.degrees(bearing + 15.0), calcLen * -1.0, true);
                            lines.Add(dl);
                        }
                    }
                    north1 = north2;
                    east1 = east2;
                }
            }
            return lines;
        }

        /// <summary>
        /// The explicit interface method forwards to the class's own Dispose call.
        /// </summary>
        void IDisposable.Dispose()
        {
            this.Dispose();
        }
    }
}
