using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Base;
using Base.Drawing;
using JaltaRa;
using File_MCD;

namespace DrawTools
{
    /// <summary>
    /// The entities of one layer (or of the guide lines): the entity store of EntityConcurrentBag
    /// plus what a layer does with its entities - adding them with the layer's ID, drawing them
    /// with the layer's pens, selecting and deleting them.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class LayerEntityList : EntityConcurrentBag
    {
        #region Class Data
        /// <summary>
        /// Pen slots: the layer colour, the second colour and a thin dashed pen. With all pens the
        /// tracker colours are added: 3 dark goldenrod, 101 bright magenta, 102 red, 103 white.
        /// </summary>
        public const int PEN_COLOUR = 0;
        public const int PEN_COLOUR2 = 1;
        public const int PEN_THIN_DASH = 2;
        public const int PEN_GOLDENROD = 3;
        public const int PEN_MAGENTA = 101;
        public const int PEN_RED = 102;
        public const int PEN_WHITE = 103;

        private PenManager pens;
        private long layerID = 0;
        private long parentLayerID = 0;
        private HashSet<string> uniqueLines;
        #endregion

        public LayerEntityList()
        {
        }

        #region Properties
        public bool SystemFlag { get; set; }
        public long LayerID => layerID;
        public long ParentLayerID => parentLayerID;
        public int ThinPenDash => PEN_THIN_DASH;
        #endregion

        #region Adding
        public void AddEntityToEnd(DrawAreaControl dac, Entity obj)
        {
            if (Prepare(dac, obj))
            {
                Add(obj);
            }
        }
        public void AddEntityToEnd(DrawAreaControl dac, Entity obj, int lineType)
        {
            if (Prepare(dac, obj))
            {
                obj.linetype = lineType;
                Add(obj);
            }
        }
        /// <summary>
        /// Puts the entity first, ahead of the ones already held.
        /// </summary>
        public void AddEntityToStart(DrawAreaControl dac, Entity obj)
        {
            if (!Prepare(dac, obj))
            {
                return;
            }
            Entity[] col = ToArray();
            base.Clear();
            Add(obj);
            foreach (Entity entity in col)
            {
                Add(entity);
            }
        }
        /// <summary>
        /// Adds the entity unless one with its ID is already held.
        /// </summary>
        public void AddEntityUnique(DrawAreaControl dac, Entity obj)
        {
            if (obj == null || (obj.ID != 0 && ContainsEntityById(obj.ID)) || ToArray().Contains(obj))
            {
                return;
            }
            AddEntityToEnd(dac, obj);
        }
        /// <summary>
        /// Starts a run of AddUniqueLine calls with the lines already held.
        /// </summary>
        public void SetUniqueLines()
        {
            uniqueLines = new HashSet<string>();
            foreach (Entity entity in ToArray())
            {
                if (entity != null && !entity.Deleted && entity is DrawLine)
                {
                    PointD fr = entity.GetPointD(0);
                    PointD to = entity.GetPointD(1);
                    uniqueLines.Add(LineKey(Utility.ToLongDrawingUnit(fr.X), Utility.ToLongDrawingUnit(fr.Y), Utility.ToLongDrawingUnit(to.X), Utility.ToLongDrawingUnit(to.Y)));
                }
            }
        }
        /// <summary>
        /// Adds a line between two points given in drawing units (MC_DRAWING_CONVERT to the metre)
        /// unless the same line, either way round, was added already.
        /// </summary>
        public void AddUniqueLine(DrawAreaControl dac, long frome, long fromn, long toe, long ton)
        {
            if (uniqueLines == null)
            {
                SetUniqueLines();
            }
            if (!uniqueLines.Add(LineKey(frome, fromn, toe, ton)))
            {
                return;
            }
            double convert = MC_Constants.MC_DRAWING_CONVERT;
            AddEntityToEnd(dac, new DrawLine(dac, frome / convert, fromn / convert, toe / convert, ton / convert));
        }
        private static string LineKey(long frome, long fromn, long toe, long ton)
        {
            bool forward = frome < toe || (frome == toe && fromn <= ton);
            return forward ? $"{frome},{fromn},{toe},{ton}" : $"{toe},{ton},{frome},{fromn}";
        }
        /// <summary>
        /// Gives a new entity its ID and settings and puts it on this list's layer.
        /// </summary>
        private bool Prepare(DrawAreaControl dac, Entity obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (dac != null && obj.ID == 0)
            {
                obj.SetId(dac);
            }
            if (layerID != 0)
            {
                obj.LayerID = layerID;
            }
            Dirty = true;
            return true;
        }
        #endregion

        #region Layer IDs
        public void SetLayerID(long id)
        {
            SetLayerID(id, false);
        }
        /// <summary>
        /// Moves the entities of this list's layer to the new ID. With all set every entity takes
        /// it, also ones that came from other layers (as the guide list does).
        /// </summary>
        public void SetLayerID(long id, bool all)
        {
            foreach (Entity entity in ToArray())
            {
                if (entity != null && (all || entity.LayerID == 0 || entity.LayerID == layerID))
                {
                    entity.LayerID = id;
                }
            }
            layerID = id;
        }
        public void SetParentLayerID(long id)
        {
            parentLayerID = id;
        }
        #endregion

        #region Queries
        public bool ContainsArcs()
        {
            return ToArray().Any(e => e != null && !e.Deleted && (e is Draw2PointArc || e is Draw3PointArc));
        }
        /// <summary>
        /// True when a live line or arc on the same points as the given one is held.
        /// </summary>
        public bool ContainsLineOrArc(Entity obj)
        {
            if (obj == null)
            {
                return false;
            }
            foreach (Entity entity in ToArray())
            {
                if (entity == null || entity.Deleted || ReferenceEquals(entity, obj) || entity.GetType() != obj.GetType())
                {
                    continue;
                }
                if (obj is DrawLine && entity.IsSameLine(obj.GetPointNo(0), obj.GetPointNo(1)))
                {
                    return true;
                }
                if (obj is Draw2PointArc && entity.IsSameArc(obj.GetPointNo(0), obj.GetPointNo(1), obj.GetPointNo(2)))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// The console button image whose file key is the given file name.
        /// </summary>
        public DrawImage GetConsoleButton(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }
            string key = System.IO.Path.GetFileNameWithoutExtension(fileName);
            foreach (Entity entity in ToArray())
            {
                DrawImage image = entity as DrawImage;
                if (image == null || !image.IsValid() || !image.IsConsoleImage)
                {
                    continue;
                }
                if (string.Equals(image.ConsoleFileKey, key, StringComparison.OrdinalIgnoreCase))
                {
                    return image;
                }
            }
            return null;
        }
        /// <summary>
        /// Widens the extents (min east, max east, min north, max north) by the points of the
        /// visible text and/or image entities.
        /// </summary>
        public void GetImageTextExtents(double[] extents, bool includeText, bool includeImages)
        {
            foreach (Entity entity in ToArray())
            {
                if (entity == null || entity.Deleted || !entity.Visible)
                {
                    continue;
                }
                bool image = entity is DrawImage;
                bool text = !image && entity is DrawText;
                if (!(includeImages && image) && !(includeText && text))
                {
                    continue;
                }
                // Texts and images keep their place in InsertEast/InsertNorth, not in Points: their
                // world handles give it.
                DrawTextBase placed = (DrawTextBase)entity;
                for (int h = 1; h <= placed.HandleCount; h++)
                {
                    PointD pt = placed.GetWorldHandle(h);
                    extents[0] = Math.Min(extents[0], pt.X);
                    extents[1] = Math.Max(extents[1], pt.X);
                    extents[2] = Math.Min(extents[2], pt.Y);
                    extents[3] = Math.Max(extents[3], pt.Y);
                }
            }
        }
        #endregion

        #region Selection
        /// <summary>
        /// Selects every visible entity; images stay unselected while they are locked.
        /// </summary>
        public int SelectAll(bool lockImages)
        {
            int count = 0;
            foreach (Entity entity in ToArray())
            {
                if (entity == null || entity.Deleted || !entity.Visible || (lockImages && entity is DrawImage))
                {
                    continue;
                }
                entity.Selected = true;
                count++;
            }
            return count;
        }
        /// <summary>
        /// Selects the visible entities inside the rectangle (or, crossing, touching it). With the
        /// control key an entity already selected is unselected instead. Returns how many were
        /// selected.
        /// </summary>
        public int SelectInRectangle(Rectangle rectangle, bool crossing, WorldPoint[] worldRectangle, bool controlKeyPressed, bool lockImages)
        {
            int count = 0;
            foreach (Entity entity in ToArray())
            {
                if (entity == null || entity.Deleted || !entity.Visible || (lockImages && entity is DrawImage))
                {
                    continue;
                }
                bool hit = crossing ? entity.IntersectsWith(rectangle, worldRectangle) : entity.WithinRectangle(rectangle, worldRectangle);
                if (!hit)
                {
                    continue;
                }
                if (controlKeyPressed && entity.Selected)
                {
                    entity.Selected = false;
                }
                else
                {
                    entity.Selected = true;
                    count++;
                }
                entity.Invalidate();
            }
            return count;
        }
        public void InvalidateAll(DrawAreaControl dac, Type type)
        {
            foreach (Entity entity in ToArray())
            {
                if (entity != null && (type == null || entity.GetType() == type))
                {
                    entity.Invalidate(dac);
                }
            }
        }
        #endregion

        #region Deleting
        /// <summary>
        /// Marks every live line, arc and text deleted (points too when asked). Returns whether
        /// anything was deleted.
        /// </summary>
        public bool DeleteLineWorkAndText(bool includePoints)
        {
            bool deleted = false;
            foreach (Entity entity in ToArray())
            {
                if (entity == null || entity.Deleted || (!includePoints && entity is DrawPoint))
                {
                    continue;
                }
                MarkDeleted(entity);
                deleted = true;
            }
            return deleted;
        }
        /// <summary>
        /// Marks the selected lines, arcs and text deleted and adds their IDs to the list, so
        /// the annotations linked to them can go too.
        /// </summary>
        public bool DeleteLineWorkAndTextSelection(SortedList erasedIDs)
        {
            bool deleted = false;
            foreach (Entity entity in ToArray())
            {
                if (entity == null || entity.Deleted || !entity.Selected || entity is DrawPoint)
                {
                    continue;
                }
                MarkDeleted(entity);
                AddID(erasedIDs, entity);
                deleted = true;
            }
            return deleted;
        }
        /// <summary>
        /// Marks the selected points deleted unless their point number is still used by another
        /// entity (a key of notErasable), adding their IDs to erasedIDs. Returns count plus the
        /// number deleted.
        /// </summary>
        public int DeletePointSelection(SortedList notErasable, int count, SortedList erasedIDs, bool isValronia)
        {
            foreach (Entity entity in ToArray())
            {
                if (entity == null || entity.Deleted || !entity.Selected || !(entity is DrawPoint))
                {
                    continue;
                }
                if (notErasable != null && notErasable.ContainsKey(entity.GetPointNo(0)))
                {
                    continue;
                }
                MarkDeleted(entity);
                AddID(erasedIDs, entity);
                count++;
            }
            return count;
        }
        /// <summary>
        /// Marks the points of an annotation layer deleted (only the selected ones when asked) and
        /// collects their point numbers.
        /// </summary>
        public void DeleteTextPoints(bool selectedOnly, ArrayList points, CommonSettings.CurrentSettings pgmSet)
        {
            foreach (Entity entity in ToArray())
            {
                if (entity == null || entity.Deleted || !(entity is DrawPoint) || (selectedOnly && !entity.Selected))
                {
                    continue;
                }
                MarkDeleted(entity);
                if (points != null)
                {
                    points.Add(entity.GetPointNo(0));
                }
            }
        }
        private void MarkDeleted(Entity entity)
        {
            entity.Selected = false;
            entity.Deleted = true;
            Dirty = true;
        }
        private static void AddID(SortedList ids, Entity entity)
        {
            if (ids != null && !ids.ContainsKey(entity.ID))
            {
                ids.Add(entity.ID, entity);
            }
        }
        #endregion

        #region Ordering
        /// <summary>
        /// Orders the entities by ZOrder. A string (internal) layer sorts stably so that entities
        /// of equal ZOrder keep the string's order.
        /// </summary>
        public void Sort(bool keepOrder)
        {
            if (!keepOrder)
            {
                Sort();
                return;
            }
            Entity[] col = ToArray().Where(e => e != null).OrderBy(e => e.ZOrder).ToArray();
            base.Clear();
            foreach (Entity entity in col)
            {
                Add(entity);
            }
        }
        #endregion

        #region Pens and drawing
        /// <summary>
        /// Builds the layer's pens: its colour and second colour at the line width, and a thin
        /// dashed pen; with allPens also the tracker colours.
        /// </summary>
        public void SetPens(Color colour, Color colour2, float width, float thinWidth, bool allPens)
        {
            if (pens != null)
            {
                pens.Dispose();
            }
            pens = Platform.GetPenManager();
            SetPen(PEN_COLOUR, new Pen(colour, width));
            SetPen(PEN_COLOUR2, new Pen(colour2, width));
            SetPen(PEN_THIN_DASH, new Pen(colour, thinWidth, false, DashStyle.Dash));
            if (allPens)
            {
                SetPen(PEN_GOLDENROD, new Pen(Color.FromArgb(184, 134, 11), width));
                SetPen(PEN_MAGENTA, new Pen(Color.FromArgb(255, 0, 255), width));
                SetPen(PEN_RED, new Pen(Color.Red, width));
                SetPen(PEN_WHITE, new Pen(Color.White, width));
            }
        }
        private void SetPen(int key, Pen pen)
        {
            pens.SetPenList(key, pen);
            pens.Set(key, pen);
        }
        /// <summary>
        /// Hands the layer's pens to the graphics object (black ones until SetPens is called); the
        /// DXF writer draws with no graphics object.
        /// </summary>
        public void SetPens(GraphicsObject g)
        {
            if (pens == null)
            {
                SetPens(Color.Black, Color.Black, 1f, 1f, false);
            }
            if (g != null)
            {
                g.SetPens(pens);
            }
        }
        public int GetPenIndex(DrawControlManager dcm)
        {
            return PEN_COLOUR;
        }
        private int GetPen(Entity entity)
        {
            return entity.penOverride != -1 ? entity.penOverride : PEN_COLOUR;
        }
        /// <summary>
        /// Draws the live visible entities for export or print through the DXF writer.
        /// </summary>
        public void Draw(DXFManager dxf, GraphicsObject g, DrawControlManager dcm, bool bitmapNotScreen)
        {
            foreach (Entity entity in ToArray())
            {
                if (entity != null && !entity.Deleted && entity.Visible)
                {
                    entity.Draw(dxf, g, dcm, GetPen(entity), bitmapNotScreen);
                }
            }
        }
        /// <summary>
        /// Draws the entities brought to the front, or the others; text only or images only when
        /// asked.
        /// </summary>
        public void Draw(GraphicsObject g, DrawControlManager dcm, bool front, bool textOnly, bool imagesOnly, bool bitmapNotScreen)
        {
            foreach (Entity entity in ToArray())
            {
                if (entity == null || entity.Deleted || !entity.Visible || entity.Front != front)
                {
                    continue;
                }
                if ((textOnly && !(entity is DrawText)) || (imagesOnly && !(entity is DrawImage)))
                {
                    continue;
                }
                entity.Draw(g, dcm, GetPen(entity), bitmapNotScreen);
            }
        }
        /// <summary>
        /// Draws text when text is set, images when images is set, and line work when
        /// linesAndImageText is set.
        /// </summary>
        public void DrawFast(GraphicsObject g, DrawControlManager dcm, bool text, bool images, bool linesAndImageText, bool bitmapNotScreen)
        {
            // The guide list is drawn on the screen graphics, which holds no pens of its own: it
            // draws with the tracker pens ResetGuideEntities gave it.
            if (pens != null)
            {
                g.SetPens(pens);
            }
            foreach (Entity entity in ToArray())
            {
                if (entity == null || entity.Deleted || !entity.Visible)
                {
                    continue;
                }
                bool draw;
                if (entity is DrawImage)
                {
                    draw = images;
                }
                else if (entity is DrawText)
                {
                    draw = text;
                }
                else
                {
                    draw = linesAndImageText;
                }
                if (draw)
                {
                    entity.Draw(g, dcm, GetPen(entity), bitmapNotScreen);
                }
            }
        }
        /// <summary>
        /// Draws the selected (and hovered) entities with their trackers and counts the recent
        /// entries.
        /// Returns the number selected.
        /// </summary>
        public int DrawSelected(GraphicsObject g, DrawControlManager dcm, SymbolManager symMng, ref int recentCount, bool bitmapNotScreen)
        {
            int count = 0;
            foreach (Entity entity in ToArray())
            {
                if (entity == null || entity.Deleted || !entity.Visible)
                {
                    continue;
                }
                if (entity.RecentEntry)
                {
                    recentCount++;
                }
                if (entity.Selected || entity.Hovering)
                {
                    SetPens(g);
                    entity.Draw(g, dcm, GetPen(entity), bitmapNotScreen);
                    entity.DrawTracker(g, dcm, bitmapNotScreen);
                }
                if (entity.Selected)
                {
                    count++;
                }
            }
            return count;
        }
        /// <summary>
        /// Draws the path as a smoothed curve with the layer pen. False when the path is too short
        /// or the curve could not be drawn, so the caller draws the entities instead.
        /// </summary>
        public bool DrawCurve(GraphicsObject g, DrawControlManager dcm, DrawPath drawnPath, bool bitmapNotScreen)
        {
            if (drawnPath == null || drawnPath.Count < 3)
            {
                return false;
            }
            Base.Drawing.PointF[] pts = new Base.Drawing.PointF[drawnPath.Count];
            for (int i = 0; i < drawnPath.Count; i++)
            {
                pts[i] = dcm.WorldToDeviceOrScreen(drawnPath.GetVertex(i), bitmapNotScreen);
            }
            return DrawingToolsEx.DrawCurve(g, dcm, GetPenIndex(dcm), pts, drawnPath.IsClosed);
        }
        #endregion
    }
}
