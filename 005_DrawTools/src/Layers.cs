/*
 * Keeps the ordered layer list of one drawing area and routes drawing, lookup, selection,
 * visibility and activation through it. Most operations walk the private LayerConcurrentBag by
 * position and skip null slots, so list order sets both the draw order and what an index means.
 * The draw passes skip console layers unless the DrawControlManager allows them, and choose
 * visibility from IsVisible and IsGuide, or from MCPlot while plotting. Which layer is active
 * lives only in each layer's Active flag; ActiveLayerIndex derives a position from it, so code
 * that reorders layers must re-set it by ID. A cached dirty flag is raised lazily from the layers
 * and cleared only through SetDirty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


using CommonSettings.Annotation;
using File_MCD;
using JaltaRa;
using Settings = CommonSettings;

namespace DrawTools
{
    public class Layers : IDisposable, IEnumerable
    {
        /// <summary>
        /// Drawing area that owns these layers; draw passes set its PlotLayer to each layer before
        /// drawing it, and new IDs come from its mcd.
        /// </summary>
        public DrawAreaControl dac;
        /// <summary>
        /// Used to report exceptions caught by the draw passes.
        /// </summary>
        protected App.AppManager App;

        public enum LayerListType
        {
            /// <summary>
            /// Only EntityList lists have an active layer and a default BASE layer;
            /// ActiveLayerIndex and CreateDefaultLayerIfNotFound check for it.
            /// </summary>
            EntityList = 0,
            ConsoleList = 1,
            /// <summary>
            /// Shares the value 1 with ConsoleList, so comparing against either member gives the
            /// same result.
            /// </summary>
            SystemList = 1,
        }
        /// <summary>
        /// Defaults to EntityList, the 0 value.
        /// </summary>
        public LayerListType ListType = 0;

        public IEnumerator GetEnumerator()
        {
            // Enumerates the underlying list directly, so foreach over this object yields null
            // slots too; callers such as GetSelectionCount check for null themselves.
            return layerList.GetEnumerator();
        }
        public IEnumerable<Layer> ConsoleLayers
        {
            get { return layerList.ConsoleLayers; }
        }

        public Layer this[int index]
        {
            get
            {
                // Out-of-range indexes return null instead of throwing, which UnSelectAll depends
                // on.
                if (index < 0 || (index >= layerList.Count))
                    return null;

                return layerList[index];
            }
        }

        public Layer LastLayer
        {
            get
            {                
                if (layerList.Count == 0)
                    return null;
                return layerList.LastLayer;
            }
        }

        /// <summary>
        /// Cached flag: once any layer is found dirty it stays true until SetDirty(false) clears
        /// it.
        /// </summary>
        private bool _Dirty = false;
        public bool Dirty
        {
            get
            {
                // Layers are scanned only while the cache is false; the first dirty layer sets the
                // cache and ends the scan.
                if (!_Dirty)
                {
                    for (int i = 0; i < layerList.Count; ++i)
                    {
                        Layer l = GetLayerListLayer(i);
                        if (l != null && l.Dirty)
                        {
                            _Dirty = true;
                            break;
                        }
                    }
                }
                return _Dirty;
            }
        }

        /// <summary>
        /// Position of the first active layer, counted over non-null slots only, or -1 when the
        /// list is not an entity list.
        /// </summary>
        public int ActiveLayerIndex
        {
            get
            {
                if (ListType != LayerListType.EntityList)
                    return -1;

                int count = 0;
                for (int i = 0; i < layerList.Count; ++i)
                {
                    Layer t = GetLayerListLayer(i);
                    if (t != null)
                    {
                        if (t.Active) break;
                        count++;
                    }
                }
                // When no layer is active the loop counts every layer, and the result falls back
                // to 0. For example, three layers with none active give count 3, which equals
                // Count, so 0 is returned and the first layer is treated as active.
                if (count == layerList.Count)
                    count = 0;
                return count;
            }
        }

        /// <summary>
        /// Leaves dac and App null; drawing, ID assignment and error reporting need them, so
        /// ResetParentData or the two-argument constructor must supply them first.
        /// </summary>
        public Layers()
        {
        }
        public Layers(DrawAreaControl data, App.AppManager appin)
        {
            dac = data;
            App = appin;
        }
        /// <summary>
        /// Backing store; its position order is the draw order and the meaning of every int index
        /// in this class.
        /// </summary>
        private LayerConcurrentBag layerList = new LayerConcurrentBag();

        public void Dispose()
        {

            // Disposes each layer and then empties the list, so the object can still be used
            // afterwards as an empty list.
            if (layerList != null)
            {
                for (int i = 0; i < layerList.Count; ++i)
                {
                    Layer t = GetLayerListLayer(i);
                    if (t != null)
                    {
                        t.Dispose();
                    }
                }
                layerList.Clear();
            }
        }

        /// <summary>
        /// Returns null both for a null slot and for an index at or past Count. Callers pass only
        /// non-negative indexes, since a negative one would reach the list indexer.
        /// </summary>
        private Layer GetLayerListLayer(int ix)
        {
            if (layerList.Count > ix && layerList[ix] != null)
            {
                return layerList[ix];
            }
            return null;
        }

        /// <summary>
        /// Pattern overload: only the disposing path does work, and it delegates to the public
        /// Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Dispose();
            }
        }

        public int CountConsoleActive
        {
            get { return layerList.CountConsoleActive; }
        }

        /// <summary>
        /// True only when more than two console layers are active; for example a count of 3 gives
        /// true and 2 gives false.
        /// </summary>
        public bool IsSecondConsoleActive { get { return layerList.CountConsoleActive > 2; } }

        public int Count
        {
            get { return layerList.Count; }
        }

        /// <summary>
        /// Fast pass over every layer in list order. Console layers are skipped unless
        /// DrawConsoleNow is set. Normally a layer draws when visible and not a guide; while
        /// plotting, MCPlot alone decides, so a guide or hidden layer marked for plotting is drawn.
        /// The five content flags go unchanged to Layer.DrawFast.
        /// </summary>
        public void DrawOnce(Base.Drawing.GraphicsObject g, DrawControlManager dcm, bool text, bool images, bool linesAndImageText,
            bool polygons, bool BitmapNotScreen)
        {
            Layer t;
            for (int i = 0; i < layerList.Count; ++i)
            {
                t = GetLayerListLayer(i);
                if (t != null)
                {
                    if ((t is LayerTypeConsole) && !dcm.DrawConsoleNow)
                        continue;

                    dac.PlotLayer = t;
                    bool visible = t.IsVisible && !t.IsGuide;
                    if (dcm.PlotActive)
                        visible = t.MCPlot;
                    if (visible)
                        t.DrawFast(g, dcm, text, images, linesAndImageText, polygons, BitmapNotScreen);
                }
            }
        }
        /// <summary>
        /// Smooth pass: unlike DrawOnce it does not exclude guide layers. DrawSmoothContours is
        /// tried first, and only when it returns false is the layer drawn with DrawFast restricted
        /// to lines and image text. An exception stops the remaining layers and is shown through
        /// App.
        /// </summary>
        public void DrawSmooth(Base.Drawing.GraphicsObject g, DrawControlManager dcm, bool BitmapNotScreen)
        {
            Layer t;
            try
            {
                for (int i = 0; i < layerList.Count; ++i)
                {
                    t = GetLayerListLayer(i);
                    if (t != null)
                    {
                        if ((t is LayerTypeConsole) && !dcm.DrawConsoleNow)
                            continue;

                        dac.PlotLayer = t;
                        bool visible = t.IsVisible;
                        if (dcm.PlotActive)
                            visible = t.MCPlot;
                        // The negation turns a successful smooth contour draw into "already
                        // drawn", so DrawFast is skipped for that layer.
                        if (visible)
                            visible = !t.DrawSmoothContours(g, dcm, BitmapNotScreen);
                        if (visible)
                            t.DrawFast(g, dcm, false, false, true, false, BitmapNotScreen);                        
                    }
                }
            }
            catch (Exception ex)
            {
                App.Show(ex.Message);
            }
        }

        /// <summary>
        /// Images-only run of the main Draw. An OverflowException is dropped silently and other
        /// exceptions are shown; both end the pass at the failing layer.
        /// </summary>
        public void DrawImages(Base.Drawing.GraphicsObject g, DrawControlManager dcm,
            bool front, bool BitmapNotScreen)
        {
            try
            {
                Draw(g, dcm, front, false, true, BitmapNotScreen);
            }
            catch (OverflowException)
            {
            }
            catch (Exception ex)
            {
                App.Show(ex.Message);
            }
        }

        /// <summary>
        /// Text-only run of the main Draw; any exception ends the pass and is shown.
        /// </summary>
        public void DrawText(Base.Drawing.GraphicsObject g, DrawControlManager dcm, bool front, bool BitmapNotScreen)
        {
            try
            {
                Draw(g, dcm, front, true, false, BitmapNotScreen);
            }
            catch (Exception ex)
            {
                App.Show(ex.Message);
            }
        }

        /// <summary>
        /// Draws only visible guide layers, which the other passes leave out, and never while
        /// plotting. Guide layers always draw with front set and no text-only or image-only
        /// restriction.
        /// </summary>
        public void DrawGuideLayer(Base.Drawing.GraphicsObject g, DrawControlManager dcm, bool BitmapNotScreen)
        {
            if (dcm.PlotActive) return;

            Layer t;
            try
            {
                for (int i = 0; i < layerList.Count; ++i)
                {
                    t = GetLayerListLayer(i);
                    if (t != null)
                    {
                        if ((t is LayerTypeConsole) && !dcm.DrawConsoleNow)
                            continue;

                        if (t.IsVisible && t.IsGuide)
                        {
                            t.Draw(g, dcm, true, false, false, BitmapNotScreen);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                App.Show(ex.Message);
            }
        }
        /// <summary>
        /// Main Draw with front, text-only and images-only all false, so each visible layer draws
        /// its general content.
        /// </summary>
        public void DrawFilledLayers(Base.Drawing.GraphicsObject g, DrawControlManager dcm, bool BitmapNotScreen)
        {
            try
            {
                Draw(g, dcm, false, false, false, BitmapNotScreen);
            }
            catch (Exception ex)
            {
                App.Show(ex.Message);
            }
        }
 
        /// <summary>
        /// Fills every layer except skipped console layers, with no visibility or plot check, using
        /// the given colour around the centroid and rotation.
        /// </summary>
        public void DrawFilled(Base.Drawing.GraphicsObject g, DrawControlManager dcm, Base.Drawing.Color fillColor,
            PointD centroid, double rotation, bool BitmapNotScreen)
        {
            Layer t;
            try
            {
                for (int i = 0; i < layerList.Count; ++i)
                {
                    t = GetLayerListLayer(i);
                    if (t != null)
                    {
                        if ((t is LayerTypeConsole) && !dcm.DrawConsoleNow)
                            continue;

                        t.DrawFilled(g, dcm, fillColor, centroid, rotation, BitmapNotScreen);
                    }
                }
            }
            catch (Exception ex)
            {
                App.Show(ex.Message);
            }
        }
        /// <summary>
        /// Centroid and rotation variant: like DrawFilled it ignores visibility and plot flags and
        /// only skips console layers when they are not to be drawn.
        /// </summary>
        public void Draw(Base.Drawing.GraphicsObject g,
                DrawControlManager dcm, PointD centroid, double rotation, bool bitmapNotScreen)
        {
            Layer t;
            try
            {
                for (int i = 0; i < layerList.Count; ++i)
                {
                    t = GetLayerListLayer(i);
                    if (t != null)
                    {
                        if ((t is LayerTypeConsole) && !dcm.DrawConsoleNow)
                            continue;

                        t.Draw(g, dcm, centroid, rotation, bitmapNotScreen);
                    }
                }
            }
            catch (Exception ex)
            {
                App.Show(ex.Message);
            }
        }

        /// <summary>
        /// Shared worker for DrawImages, DrawText and DrawFilledLayers. It has no exception
        /// handling of its own, so errors reach those wrappers. The entity limit is ten times the
        /// Points setting; for example Points = 5000 allows 50000 entities per layer.
        /// </summary>
        public void Draw(Base.Drawing.GraphicsObject g,
            DrawControlManager dcm, bool front, bool textonly, bool imagesOnly, bool bitmapNotScreen)
        {
            bool visible = true;
            Layer t;
            int maxObjects = dcm.PgmSet.GetGeneralSettings.Points * 10;

            for (int i = 0; i < layerList.Count; ++i)
            {
                t = GetLayerListLayer(i);
                if (t != null)
                {
                    if ((t is LayerTypeConsole) && !dcm.DrawConsoleNow)
                        continue;

                    dac.PlotLayer = t;
                    visible = t.IsVisible && !t.IsGuide;
                    if (dcm.PlotActive)
                        visible = t.MCPlot;
                    if (visible)
                    {
                        // A layer over the limit is reported and then hidden by setting IsVisible
                        // to false, so later passes skip it until it is made visible again.
                        if (t.GraphicEntities.Count > maxObjects)
                        {
                            Base.MessageBox.Show(string.Format("Current layer: {0} contains {1} entities. Draw suspended. \r\nIncrease point size to draw. (Tools - Options - Points)",
                                t.LayerNameInternal, t.GraphicEntities.Count));
                            visible = t.IsVisible = false;
                        }
                        if (visible)
                        {
                            t.Draw(g, dcm, front, textonly, imagesOnly, bitmapNotScreen);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sums the element counts each layer's DrawSelected returns; recentCnt is shared by
        /// reference across all layers, so each layer continues the running value of the one
        /// before. Console layers are not filtered here.
        /// </summary>
        public int DrawSelected(Base.Drawing.GraphicsObject g,
            DrawControlManager dcm,
            ref int recentCnt, bool bitmapNotScreen)
        {
            int elementCount = 0;
            bool visible = true;
            foreach (Layer t in layerList.Layers)
            {
                if (t != null)
                {
                    visible = t.IsVisible;
                    if (dcm.PlotActive)
                        visible = t.MCPlot;
                    if (visible)
                    {
                        elementCount += t.DrawSelected(g, dcm, ref recentCnt, bitmapNotScreen);
                    }
                }
            }
            return elementCount;
        }

        /// <summary>
        /// DXF output: when the current plot has rotated table text, table layers are first rotated
        /// by the table rotation. A layer is written when it is marked for plotting, or for every
        /// layer when DXF_Save_As is set.
        /// </summary>
        public void Draw(DXFManager dxf, Base.Drawing.GraphicsObject g,
            DrawControlManager dcm, bool bitmapNotScreen)
        {
            if (dcm.CurrentPlot.IsTextRotated)
                RotateLayers(dcm, true, "table");

            foreach (Layer t in layerList.Layers)
            {
                if (t != null)
                    if (t.MCPlot || dcm.CurrentPlot.DXF_Save_As)
                    {
                        dac.PlotLayer = t;
                        t.Draw(dxf, g, dcm, bitmapNotScreen);
                    }
            }
        }

        /// <summary>
        /// Rotates each layer about the centroid of its contiguous line and arc path. With type
        /// "table" only valid internal table layers are touched; any other string rotates every
        /// layer.
        /// </summary>
        public void RotateLayers(DrawControlManager dcm, bool apply, string type)
        {
            JaltaRa.VectorPathBase vp;
            foreach (Layer t in layerList.Layers)
            {
                if (t != null)
                    if (type != "table" || (t.IsValidInternalLayer() && t.IsTable()))
                    {
                        vp = new VectorPathBase(0, true, 1, false);
                        vp.CopyPath(t.GetContiguosPathFromLinesArcs(true), false);
                        vp.FindRegularCentroid();

                        // Undo uses the complement: a TableTextRotation of 30 rotates by 30 when
                        // apply is true and by 330 when false, which returns points to their
                        // start.
                        t.RotateAllPoints(vp.Centroid, apply ? dcm.CurrentPlot.TableTextRotation : (360 - dcm.CurrentPlot.TableTextRotation));
                    }
            }
        }

        /// <summary>
        /// Clears and disposes every layer, empties the list and returns true when there were
        /// layers to remove.
        /// </summary>
        public bool Clear()
        {
            // Read before clearing because the dirty state comes from the layers; SetDirty
            // afterwards writes it back to the cached flag, since the list is then empty.
            bool dirty = this.Dirty;
            bool r = layerList.Count > 0;
            for (int ix = 0; ix < layerList.Count; ++ix)
            {
                Layer t = GetLayerListLayer(ix);
                if (t != null)
                {
                    t.GraphicEntities.Clear(true);
                    t.Dispose();
                }
            }
            layerList.Clear();
            SetDirty(dirty);

            return r;
        }

        /// <summary>
        /// Returns the position of the first layer with the ID, counted over non-null slots, or -1
        /// when the loop runs off the end without a match.
        /// </summary>
        public int Index(long id)
        {
            int counter = 0;

            for (int i = 0; i < layerList.Count; ++i)
            {
                Layer t = GetLayerListLayer(i);
                if (t != null)
                {
                    if (t.ID == id) break;
                    counter++;
                }
            }

            if (counter == layerList.Count) return -1;
            return counter;
        }

        /// <summary>
        /// Layer lookup by ID through Index; returns null when the ID is not present.
        /// </summary>
        public Layer GetLayer(long id)
        {
            int ix = Index(id);
            if (ix > -1 && ix < layerList.Count)
                return layerList[ix];
            return null;
        }

        /// <summary>
        /// Same lookup as GetLayer, returning the display LayerName or null.
        /// </summary>
        public string GetLayerName(long id)
        {
            int ix = Index(id);
            if (ix > -1 && ix < layerList.Count)
                return layerList[ix].LayerName;
            return null;
        }
        /// <summary>
        /// Collects every internal layer that matches the user name in either of two ways described
        /// at the condition below; returns an empty list for a null or empty name.
        /// </summary>
        public ArrayList GetAllInternalLayersbyName(string layerUserName)
        {
            ArrayList layers = new ArrayList();
            string realname = GetRealStringNameToLower(layerUserName);
            if (!string.IsNullOrEmpty(realname) && !string.IsNullOrEmpty(layerUserName))
            {
                for (int i = 0; i < layerList.Count; ++i)
                {
                    Layer l = GetLayerListLayer(i);
                    if (l != null && l != null && l.LayerInternal)
                    {
                        string n = l.GetAttribute("__PN__");
                        // First test: the layer's "__PN__" attribute equals, ignoring case, the
                        // part of the name before any colon. Second test: the whole user name
                        // equals GetFullStringName exactly and with case.
                        if (!string.IsNullOrEmpty(n) && realname == n.ToLower())
                        {
                            layers.Add(l);
                        }
                        else if (layerUserName == l.GetFullStringName())
                        {
                            layers.Add(l);
                        }
                    }
                }
            }
            return layers;
        }
        /// <summary>
        /// Same matching as GetAllInternalLayersbyName, but returns only the first internal layer
        /// that matches, or null.
        /// </summary>
        public Layer GetInternalLayerbyName(string layerUserName)
        {
            string realname = GetRealStringNameToLower(layerUserName);
            if (!string.IsNullOrEmpty(realname) && !string.IsNullOrEmpty(layerUserName))
            {
                for (int i = 0; i < layerList.Count; ++i)
                {
                    Layer l = GetLayerListLayer(i);
                    if (l != null && l != null && l.LayerInternal)
                    {
                        string n = l.GetAttribute("__PN__");
                        if (!string.IsNullOrEmpty(n) && realname == n.ToLower())
                        {
                            return l;
                        }
                        else if (layerUserName == l.GetFullStringName())
                        {
                            return l;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Takes the text before the first colon, trims it and lower-cases it; for example "Kerb :
        /// 3" gives "kerb". A name made only of spaces gives an empty string, which makes both
        /// callers return no match.
        /// </summary>
        private string GetRealStringNameToLower(string layerUserName)
        {
            if (!string.IsNullOrEmpty(layerUserName))
            {
                string realname;
                if (layerUserName.Contains(":"))
                    realname = layerUserName.Substring(0, layerUserName.IndexOf(":"));
                else
                    realname = layerUserName;

                return realname.Trim().ToLower();
            }
            return null;
        }

        /// <summary>
        /// Raw list index of the first layer whose internal name matches exactly, with case; -1
        /// when none matches or the name is empty.
        /// </summary>
        public int GetLayerIndex(string layername)
        {
            int ix = -1;
            if (!string.IsNullOrEmpty(layername))
            {
                for (int i = 0; i < layerList.Count;++i)
                {
                    Layer l = GetLayerListLayer(i);
                    if (l != null && layername == l.LayerNameInternal)
                    {
                        ix = i;
                        break;
                    }
                }
            }
            return ix;
        }
        /// <summary>
        /// True when no visible layer holds a non-deleted entity; hidden layers are ignored even if
        /// they contain entities.
        /// </summary>
        public bool IsEmpty()
        {
            for (int i = 0; i < layerList.Count; ++i)
            {
                Layer l = GetLayerListLayer(i);
                if (l != null && l.IsVisible)
                {
                    foreach (Entity e in l.Items)
                    {
                        if (!e.Deleted)
                            return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Matches by ID when layerid is non-negative; otherwise, or when no ID matches, it falls
        /// back to the case-insensitive name test.
        /// </summary>
        public bool IsLayer(long layerid, string name)
        {
            if (layerid >= 0)
            {
                for (int i = 0; i < layerList.Count; ++i)
                {
                    Layer l = GetLayerListLayer(i);
                    if (l != null && l.ID == layerid)
                        return true;
                }
            }
            if (IsLayer(name))
                return true;

            return false;
        }

        public bool IsLayer(string layername)
        {
            if (!string.IsNullOrEmpty(layername))
            {
                for (int i = 0; i < layerList.Count; ++i)
                {
                    Layer l = GetLayerListLayer(i);
                    if (l != null && string.Compare(layername, l.LayerNameInternal, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the annotation flag of the first layer with the ID; false for a negative or
        /// unknown ID.
        /// </summary>
        public bool IsLayerAnnotation(long layerid)
        {
            if (layerid >= 0)
            {
                for (int i = 0; i < layerList.Count; ++i)
                {
                    Layer l = GetLayerListLayer(i);
                    if (l != null && l.ID == layerid)
                        return l.LayerAnnotation;
                }
            }
            return false;
        }

        /// <summary>
        /// Case-insensitive lookup on the internal name that returns the first match or null.
        /// </summary>
        public Layer GetLayerByName(string layername)
        {
            Layer r = null;
            if (!string.IsNullOrEmpty(layername))
            {
                for (int i = 0; i < layerList.Count; ++i)
                {
                    Layer l = GetLayerListLayer(i);
                    if (l != null && string.Compare(layername, l.LayerNameInternal, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        r = l;
                        break;
                    }
                }
            }
            return r;
        }

        /// <summary>
        /// Adds the IDs of locked layers to the caller's list, which is not cleared; IDs already
        /// present are skipped.
        /// </summary>
        public void GetLockedLayerIDs(SortedList<long, bool> list)
        {
            for (int ix = 0; ix < layerList.Count; ++ix)
            {
                Layer l = GetLayerListLayer(ix);
                if (l != null && l.LayerLocked && !list.ContainsKey(l.ID))
                    list.Add(l.ID, true);
            }
        }
        /// <summary>
        /// Unlike GetLayerByName, this comparison is exact and case-sensitive; -1 when no layer
        /// matches.
        /// </summary>
        public long GetLayerID(string layername)
        {
            long r = -1;
            if (!string.IsNullOrEmpty(layername))
            {
                for (int i = 0; i < layerList.Count; ++i)
                {
                    Layer l = GetLayerListLayer(i);
                    if (l != null && l != null && layername == l.LayerNameInternal)
                    {
                        r = l.ID;
                        break;
                    }
                }
            }
            return r;
        }

        /// <summary>
        /// Adds the IDs of all layers whose internal name matches ignoring case, skipping IDs
        /// already in the list.
        /// </summary>
        public void GetAllLayerIdsByName(string layername, SortedList<long, bool> list)
        {
            if (!string.IsNullOrEmpty(layername))
            {
                for (int ix = 0; ix < layerList.Count; ++ix)
                {
                    Layer t = GetLayerListLayer(ix);
                    if (t != null && string.Compare(layername, t.LayerNameInternal, StringComparison.OrdinalIgnoreCase) == 0)
                        if (!list.ContainsKey(t.ID))
                            list.Add(t.ID, true);
                }
            }
        }

        /// <summary>
        /// Adds IDs of layers whose internal name starts with the prefix, leaving out names ending
        /// in excludeNo. StartsWith and EndsWith here are case-sensitive. For example, prefix
        /// "_MMAJ_" with excludeNo "2" keeps "_MMAJ_1" and drops "_MMAJ_2".
        /// </summary>
        public void GetAllLayerIdsByNamePrefix(string layername, SortedList<long, bool> list, string excludeNo)
        {
            if (!string.IsNullOrEmpty(layername))
            {
                for (int i = 0; i < layerList.Count; ++i)
                {
                    Layer t = GetLayerListLayer(i);
                    if (t != null && t.LayerNameInternal.StartsWith(layername))
                    {
                        if (!list.ContainsKey(t.ID))
                        {
                            if (string.IsNullOrEmpty(excludeNo) || !t.LayerNameInternal.EndsWith(excludeNo))
                                list.Add(t.ID, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Extends the current selection to related points. Selected lines and arcs are gathered
        /// first. With fewer than three of them, the points of every selected line and arc are
        /// selected. With any selection, the points of selected arcs are selected. For each
        /// selected line, every layer is searched for an arc that uses one of the line's points,
        /// and that arc's points are selected as well.
        /// </summary>
        public void SelectRelatedPoints(LayerManager layerMng)
        {
            ArrayList sel = new ArrayList();
            int tempSelection = 0;
            GetAllSelectedEntities(sel, true, ref tempSelection);
            if (sel != null)
            {
                if (sel.Count < 3)
                {
                    foreach (Entity c in sel)
                    {
                        if (c.GetType() == typeof(DrawLine) || c.GetType() == typeof(Draw2PointArc))
                        {
                            foreach (uint p in c.GetAllPointNos())
                            {
                                layerMng.SelectObject(p);
                            }
                        }
                    }
                }
                if (sel.Count > 0)
                {
                    foreach (Entity d in sel)
                    {
                        if (d.GetType() == typeof(Draw2PointArc))
                        {
                            foreach (uint p in d.GetAllPointNos())
                            {
                                layerMng.SelectObject(p);
                            }
                        }
                    }
                }
                if (sel.Count > 0)
                {
                    foreach (Entity l in sel)
                    {
                        if (l.GetType() == typeof(DrawLine))
                        {
                            long id = 0;
                            uint[] p = l.GetAllPointNos();

                            foreach (uint pn in p)
                            {
                                for (int ix = 0; ix < layerList.Count; ++ix)
                                {
                                    Layer t = GetLayerListLayer(ix);
                                    if (t != null)
                                    {
                                        // Search for an arc that holds point pn in any of its
                                        // point slots; id stays 0 for every call.
                                        Entity j = t.GraphicEntities.FindNextEntityInAnyPointSlot(pn, typeof(Draw2PointArc), id);
                                        if (j != null)
                                        {
                                            uint[] pz = j.GetAllPointNos();
                                            foreach (uint pn2 in pz)
                                            {
                                                layerMng.SelectObject(pn2);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Collects selected, non-deleted, non-temporary entities from valid user layers,
        /// optionally only lines and arcs. The counter is incremented, never reset, so the caller
        /// starts it. A null list only counts. The return value is the first match in list order,
        /// or null.
        /// </summary>
        public Entity GetAllSelectedEntities(ArrayList entities, bool linesarcsonly, ref int SelectionCountStatic)
        {
            Entity r = null;
            for (int ix = 0; ix < layerList.Count; ++ix)
            {
                Layer t = GetLayerListLayer(ix);
                if (t != null && t.IsValidUserLayer)
                {
                    foreach (Entity e in t.Items)
                    {
                        if (e.Selected
                            && !e.Deleted
                            && !e.TemporaryEntry
                            && (!linesarcsonly
                            || e.GetType() == typeof(DrawLine)
                            || e.GetType() == typeof(Draw2PointArc)))
                        {
                            SelectionCountStatic++;
                            if (r == null) r = e;

                            if (entities != null)
                                entities.Add(e);
                        }
                    }
                }
            }

            return r;
        }
        /// <summary>
        /// Changes the lock state of the first layer whose ID matches and whose state differs, then
        /// stops.
        /// </summary>
        public void LockLayer(long id, bool locked)
        {
            for (int ix = 0; ix < layerList.Count; ++ix)
            {
                Layer t = GetLayerListLayer(ix);
                if (t != null)
                {
                    if (t.ID == id && t.LayerLocked != locked)
                    {
                        t.LayerLocked = locked;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Inserts at the front, so the new layer is drawn first in every pass. An ID of 0 means
        /// unassigned and takes the next ID from the drawing area's mcd.
        /// </summary>
        public void Add(Layer obj)
        {
            if (obj.ID == 0)
                obj.ID = dac.mcd.NextLayerId();
            layerList.Insert(0, obj);
        }
        /// <summary>
        /// Appends at the back, so the layer is drawn last; ID 0 gets a new ID as in Add.
        /// </summary>
        public void Append(Layer obj)
        {
            if (obj.ID == 0)
                obj.ID = dac.mcd.NextLayerId();
            layerList.Add(obj);
        }
        /// <summary>
        /// Builds a hidden system layer named theName followed by the surface name and places it at
        /// the front. The three recognised prefixes take the surface's major contour, minor contour
        /// or triangle colour; any other name keeps the default colour.
        /// </summary>
        public Layer CreateNewSurfaceLayer(string theName, MCSurface surface)
        {
            Layer l = new Layer(theName + surface.Name, dac, App);
            l.IsVisible = false;
            Add(l);

            l.SystemFlag = true;
            switch (theName)
            {
                case "_MMAJ_":
                    l.MCColour = surface.MajorContourColour;
                    break;
                case "_MMIN_":
                    l.MCColour = surface.MinorContourColour;
                    break;
                case "_MTRI_":
                    l.MCColour = surface.TriangleColour;
                    break;
            }
            l.MCLinewidth = 0.1;
            l.SetPenThickness(1, false);
            // Replaces the ID that Add assigned with another new value from NextLayerId.
            l.ID = dac.mcd.NextLayerId();
            return l;
        }

        /// <summary>
        /// Moves a layer to the front by ID. Whether it was active is read before the move because
        /// ActiveLayerIndex is position-based; afterwards it is re-activated by ID. A layer already
        /// at position 0 is not moved.
        /// </summary>
        public void MoveLayerToTop(long id)
        {
            Layer l = GetLayer(id);

            if (l != null)
            {
                int ix = Index(id);
                bool isActive = ix == ActiveLayerIndex;

                if (ix != 0)
                {
                    layerList.RemoveAt(ix);
                    layerList.Insert(0, l);
                }

                if (isActive)
                    SetActiveLayerId(l.ID);
            }
        }
        /// <summary>
        /// Moves a layer to the back by ID, removing and appending it even when it is already last,
        /// and re-activates it by ID if it was active before.
        /// </summary>
        public void MoveLayerToBottom(long id)
        {
            Layer l = GetLayer(id);

            if (l != null)
            {
                int ix = Index(id);
                bool isActive = ix == ActiveLayerIndex;

                layerList.RemoveAt(ix);
                layerList.Add(l);

                if (isActive)
                    SetActiveLayerId(l.ID);
            }
        }
        /// <summary>
        /// Creates a layer of the requested type at the front; a null or unlisted type gives a
        /// plain Layer.
        /// </summary>
        public Layer CreateNewLayer(string theName, bool makeCurrent, Type layerType)
        {
            // When nothing is active ActiveLayerIndex returns 0 rather than -1 for an entity list,
            // so the first layer is the one that gets cleared here.
            if (makeCurrent && ActiveLayerIndex > -1 && layerList.Count > 0)
                layerList[ActiveLayerIndex].Active = false;

            Layer r;
            if (layerType != null && layerType == typeof(LayerTypeConsole))
                r = new LayerTypeConsole(theName, dac, App);
            else if (layerType != null && layerType == typeof(LayerTypeSystem))
                r = new LayerTypeSystem(theName, dac, App);
            else if (layerType != null && layerType == typeof(LayerTypePolyline))
                r = new LayerTypePolyline(theName, dac, App);
            else
                r = new Layer(theName, dac, App);

            r.Active = makeCurrent;
            Add(r);
            return r;
        }

        /// <summary>
        /// Creates a plain layer from a stored layer record, keeping the record's name and ID and
        /// inserting it at the front.
        /// </summary>
        public long CreateNewLayer(MClayer data)
        {
            return CreateNewLayerWorker(data, data.name, data.ID, typeof(Layer), false);
        }
        /// <summary>
        /// Creates a layer with no record to copy attributes from; nextid becomes the layer ID, and
        /// 0 lets Add or Append assign one.
        /// </summary>
        public long CreateNewLayer(string name, Type layerType, long nextid, bool last)
        {
            return CreateNewLayerWorker(null, name, nextid, layerType, last);
        }
        public long CreateNewLayer(MClayer data, Type layerType, bool last)
        {
            // The last argument decides whether the layer is appended at the back or inserted
            // at the front.
            return CreateNewLayerWorker(data, data.name, data.ID, layerType, last);
        }

        /// <summary>
        /// Builds the typed layer, copies attributes from data, then sets the ID before adding so
        /// that Add or Append assigns a new ID only when id is 0. Pen thickness is set last from
        /// the paper scale. Returns the final ID.
        /// </summary>
        private long CreateNewLayerWorker(MClayer data, string name, long id, Type layerType, bool last)
        {
            Layer l = null;
            if (layerType == typeof(LayerTypeConsole))
            {
                l = new LayerTypeConsole(name, dac, App);
            }
            else if (layerType == typeof(LayerTypePolyline))
            {
                l = new LayerTypePolyline(name, dac, App);
            }
            else if (layerType == typeof(LayerTypeSystem))
            {
                l = new LayerTypeSystem(name, dac, App);
            }
            else
            {
                l = new Layer(name, dac, App);
            }
            l.Active = false;
            {
                l.CopyAttributes(data);
                l.ID = id;
                if (last)
                    Append(l);
                else
                    Add(l);
            }
            l.SetPenThickness(dac.DcmMng.PaperScale, true, dac.IsDgs);
            return l.ID;
        }

        /// <summary>
        /// Creates a polyline layer with no fill colour, so LayerFilled becomes false.
        /// </summary>
        public Layer CreateNewLayerTypePolyline(string baseLayerName)
        {
            return CreateNewLayerTypePolyline(baseLayerName, null);
        }
        /// <summary>
        /// Creates an internal polyline layer under a base layer, creating the stored base layer
        /// first if it is missing. It then registers a matching stored layer record with the same
        /// name and ID, so the display list and stored data stay paired.
        /// </summary>
        public Layer CreateNewLayerTypePolyline(string baseLayerName, string fillColourRGB)
        {
            MClayer baselayer = dac.GetMCLayerByName(baseLayerName);
            if (baselayer == null)
            {
                long baseLayerId = dac.CreateNewLayerMCDAndDisplayList(LayerTypes.Display, baseLayerName, false, false, 15, true);
                baselayer = dac.GetMCLayer(baseLayerId);
            }

            // The name is "__PL__" followed by the next internal number padded to six digits; for
            // example 7 gives "__PL__000007". ID 0 makes Add assign a new ID.
            long newId = CreateNewLayerWorker(baselayer, string.Format("{0}{1:000000}", "__PL__", GetNextInternalLayerNumber()), 0, typeof(LayerTypePolyline), false);
            Layer l = GetLayer(newId);
            l.ResetParentData(dac);
            l.LayerInternal = true;
            l.ParentID = baselayer.ID;
            // Only whether a fill colour string was given is read here; a non-empty one marks the
            // layer as filled.
            l.LayerFilled = !string.IsNullOrEmpty(fillColourRGB);

            // Stored record copied from the base layer, then set on, non-system, and given this
            // layer's name, ID, parent and attribute.
            MClayer newLayer = MClayer.CreateMClayer(baselayer);
            newLayer.system = false;
            newLayer.on = 'Y';
            newLayer.name = l.LayerNameInternal;
            newLayer.ParentID = l.ParentID;
            newLayer.ID = l.ID;
            newLayer.parentname = baselayer.name;
            newLayer.attribute = (ushort)l.LayerAttribute;
            dac.MCDMng.AddMCLayer(newLayer.ID, newLayer);

            l.SetPenThickness(dac.DcmMng.PaperScale, true, dac.IsDgs);
            return l;
        }
        /// <summary>
        /// For entity lists only, makes sure a layer named BASE exists, matching the name ignoring
        /// case. Returns true when it created one.
        /// </summary>
        public bool CreateDefaultLayerIfNotFound(MCDManager McdMng, bool changeCurrent)
        {
            if (ListType != 0)
                return false;

            bool createLayer = true;
            string defaultLayerName = "BASE";

            for (int i = 0; i < layerList.Count; ++i)
            {
                Layer l = GetLayerListLayer(i);
                if (l != null)
                {
                    if (l.LayerNameInternal.ToUpper() == defaultLayerName)
                    {
                        createLayer = false;
                        break;
                    }
                }
            }
            if (createLayer)
            {
                // A stored BASE record already present keeps its ID; otherwise a new ID is drawn.
                // The new layer gets this value as both ID and ParentID.
                long layId = McdMng.GetMcd().NextLayerId();
                MClayer dupLayer = McdMng.GetLayer(defaultLayerName);
                if (dupLayer != null)
                {
                    layId = dupLayer.ID;  // preserve id, stored as parent_id in next created layer
                }
                Layer l = this.CreateNewLayer(defaultLayerName, changeCurrent, null);
                l.ID = l.ParentID = layId;
            }
            return createLayer;
        }

        /// <summary>
        /// Updates annotation entities in every layer first, then annotation text in a second full
        /// pass, so text is reset only after all entities have been.
        /// </summary>
        public void ResetAnnotationIDs(Dictionary<long, LinkedPair> annotationPairs)
        {
            for (int i = 0; i < layerList.Count; ++i)
            {
                Layer l = GetLayerListLayer(i);
                if (l != null)
                    l.ResetAnnotationEntity(annotationPairs);
            }
            ResetAnnotationTextEntity(annotationPairs);
        }
        public void ResetAnnotationTextEntity(Dictionary<long, CommonSettings.Annotation.LinkedPair> annotationPairs)
        {
            for (int i = 0; i < layerList.Count; ++i)
            {
                Layer l = GetLayerListLayer(i);
                if (l != null)
                    l.ResetAnnotationTextEntity(annotationPairs);
            }
        }

        /// <summary>
        /// Adds a linked pair for each non-deleted XML text that is a key annotation, keyed by the
        /// text's ID. Dictionary.Add throws when that ID is already in the caller's dictionary.
        /// </summary>
        public void GetAllTextAnnotationKeys(Dictionary<long, LinkedPair> annotationPairs)
        {
            foreach (Layer l in this)
            {
                if (l != null)
                    foreach (Entity e in l.Items)
                    {
                        if (!e.Deleted && e.GetType() == typeof(DrawText))
                        {
                            DrawText text = (DrawText)e;
                            if (text.IsXML)
                            {
                                TextXML txml = TextXML.GetTextXML(text.TheText);
                                if (txml != null)
                                    if (txml.IsKeyAnnotation())
                                        annotationPairs.Add(text.ID, txml.GetLinkedPair(text.ID));
                            }
                        }
                    }
            }
        }

        /// <summary>
        /// Clears the selection on the layer at ix; an out-of-range index does nothing because the
        /// indexer returns null.
        /// </summary>
        public void UnSelectAll(int ix, bool resetRecentEntry)
        {
            if (this[ix] != null && this[ix].GraphicEntities != null)
            {
                this[ix].GraphicEntities.UnSelectAll(resetRecentEntry);
            }
        }

        public void InactivateAllLayers()
        {
            for (int ix = 0; ix < layerList.Count; ++ix)
            {
                Layer t = GetLayerListLayer(ix);
                if (t != null)
                    t.Active = false;
            }
        }

        /// <summary>
        /// Changes the first layer whose display name matches ignoring case; hiding leaves the
        /// active layer visible.
        /// </summary>
        public void SetVisible(string name, bool visible)
        {
            for (int ix = 0; ix < layerList.Count; ++ix)
            {
                Layer t = GetLayerListLayer(ix);
                if (t != null && string.Equals(name, t.LayerName, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (visible)
                        MakeLayerVisible(ix);
                    else
                        MakeLayerInvisible(ix);
                    break;
                }
            }
        }

        /// <summary>
        /// names is a colon-delimited list such as ":ROADS:KERB:", and each name needs a colon on
        /// both sides to match. In test mode nothing changes: it returns true when a listed layer's
        /// visibility differs from the requested value, or when an unlisted layer is hidden.
        /// Otherwise only listed layers are changed and the result is false.
        /// </summary>
        public bool SetVisibleFromView(string names, bool visible, bool test)
        {
            for (int ix = 0; ix < layerList.Count; ++ix)
            {
                Layer t = GetLayerListLayer(ix);
                if (t != null)
                {
                    if (names.Contains(":" + t.LayerName + ":"))
                    {
                        if (test)
                        {
                            if (t.IsVisible != visible)
                                return true;
                        }
                        else if (visible)
                            MakeLayerVisible(ix);
                        else
                            MakeLayerInvisible(ix);
                    }
                    else
                        if (test)
                        if (!t.IsVisible)
                            return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Shows or hides every position; when hiding, the active layer stays visible.
        /// </summary>
        public void SetAllVisible(bool visible)
        {
            for (int ix = 0; ix < layerList.Count; ++ix)
            {
                if (visible)
                    MakeLayerVisible(ix);
                else
                    MakeLayerInvisible(ix);
            }
        }

        /// <summary>
        /// Ignores out-of-range positions and never hides the active layer.
        /// </summary>
        public void MakeLayerInvisible(int p)
        {
            if ((p > -1 && p < layerList.Count) && !(layerList[p].Active))
                if (layerList[p] != null)
                    layerList[p].IsVisible = false;
        }

        public void MakeLayerVisible(int p)
        {
            if (p > -1 && p < layerList.Count)
            {
                if (layerList[p] != null)
                    layerList[p].IsVisible = true;
            }
        }

        /// <summary>
        /// Does nothing when p is already active or the list has no active index (ListType not
        /// EntityList). The new active layer is also made visible. The dirty flag is set even when
        /// p is out of range.
        /// </summary>
        public void SetActiveLayer(int p)
        {
            if (ActiveLayerIndex == p || ActiveLayerIndex < 0)
                return;

            if (p > -1 && p < layerList.Count)
            {
                if (layerList[ActiveLayerIndex] != null)
                    layerList[ActiveLayerIndex].Active = false;
                if (layerList[p] != null)
                {
                    layerList[p].Active = true;
                    layerList[p].IsVisible = true;
                }
            }
            SetDirty(true);
        }

        /// <summary>
        /// An empty name means the current active layer's name. Every layer is deactivated, then
        /// every layer whose internal name matches ignoring case is activated and shown. With no
        /// match the first layer is activated and its display name is returned; otherwise the name
        /// is returned as passed.
        /// </summary>
        public string SetCurrentLayer(string name)
        {
            if (string.IsNullOrEmpty(name) && layerList.Count > ActiveLayerIndex && ActiveLayerIndex > -1)
            {
                Layer l = layerList[ActiveLayerIndex];
                if (l != null)
                    name = l.LayerName;
            }

            int cnt = 0;
            for (int i = 0; i < layerList.Count; ++i)
            {
                Layer l = layerList[i];
                if (l != null)
                {
                    l.Active = false;
                    string lnameSp = l.LayerNameInternal;
                    if (string.Compare(name, lnameSp, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        l.Active = true;
                        l.IsVisible = true;
                        cnt++;
                    }
                }
            }
            if (cnt == 0 && layerList.Count > 0)
            {
                Layer l = layerList[0];
                if (l != null)
                {
                    l.Active = true;
                    l.IsVisible = true;
                    name = l.LayerName;
                }
            }
            return name;
        }
        /// <summary>
        /// Activates and shows the layer with the ID and deactivates all others. With no match the
        /// first layer is activated instead and an error message is shown. Slots are used without a
        /// null check, unlike most methods here.
        /// </summary>
        public void SetActiveLayerId(long id)
        {
            int cnt = 0;
            for (int i = 0; i < layerList.Count; ++i)
            {
                layerList[i].Active = false;
                if (layerList[i].ID == id)
                {
                    layerList[i].Active = true;
                    layerList[i].IsVisible = true;
                    cnt++;
                }
            }
            if (cnt == 0)
            {
                layerList[0].Active = true;
                layerList[0].IsVisible = true;
                Base.MessageBox.Show("ERROR: Can't change the Active Layer");
            }
            SetDirty(true);
        }

        /// <summary>
        /// Writes the flag to every layer and to the cache; this is the only way to clear a cached
        /// true.
        /// </summary>
        public void SetDirty(bool data)
        {
            for (int i = 0; i < layerList.Count; ++i)
            {
                layerList[i].Dirty = data;
            }
            _Dirty = data;
        }

        public void DeleteLayer(int p)
        {
            DeleteLayer(p, false);
        }

        /// <summary>
        /// Refuses to delete the active layer or the only layer. Otherwise the layer's entities are
        /// cleared, released unless retainObjects is set, and the layer is marked Deleted but left
        /// in the list until RemoveDeletedLayer removes it.
        /// </summary>
        public void DeleteLayer(int p, bool retainObjects)
        {
            if (ActiveLayerIndex == p)
            {
                Base.MessageBox.Show("Cannot Remove the Active Layer");
            }
            else if (layerList.Count == 1)
            {
                Base.MessageBox.Show("There is only one layer in this drawing. You can't remove the active layer!");
            }
            else
            {
                Layer t = GetLayerListLayer(p);
                if (t != null)
                {
                    t.GraphicEntities.Clear(!retainObjects);
                    t.Deleted = true;
                }
            }
        }

        /// <summary>
        /// The name lookup is exact and case-sensitive through GetLayerIndex.
        /// </summary>
        public void DeleteLayer(string name)
        {
            int index = GetLayerIndex(name);
            if (index >= 0)
            {
                DeleteLayer(index);
            }
        }

        /// <summary>
        /// Disposes and removes the layer at the index whether or not it was marked Deleted.
        /// </summary>
        public void RemoveDeletedLayer(int index)
        {
            if (index >= 0 && index > -1 && index < layerList.Count)
            {
                Layer l = GetLayerListLayer(index);
                if (l != null)
                {
                    l.Dispose();
                    layerList.RemoveAt(index);
                }
            }
        }

        /// <summary>
        /// Returns one more than the highest number parsed from an internal layer name. A name that
        /// fails to parse adds one to the running value instead, so the result depends on order.
        /// For example, numbers 3 and 7 give 8; no internal layers give 1; 2 followed by an
        /// unparsable name gives 4.
        /// </summary>
        public int GetNextInternalLayerNumber()
        {
            int r = 0;
            for (int i = 0; i < layerList.Count; ++i)
            {
                if(layerList[i].LayerInternal)
                {
                    int intValue = 0;
                    var n = (MC_Constants.GetTextAttribute(layerList[i].LayerNameInternal));
                    try
                    {
                        intValue = int.Parse(n);
                    }
                    catch { r++; }
                    if (intValue > r)
                        r = intValue;
                }
            }
            return r + 1;
        }
        /// <summary>
        /// Sums selection counts over all layers except console layers.
        /// </summary>
        public int GetSelectionCount()
        {
            int r = 0;
            foreach (Layer t in this)
            {
                if (t != null && !(t is LayerTypeConsole))
                    r += t.GraphicEntities.SelectionCount;
            }
            return r;
        }

        /// <summary>
        /// Starts from the header's start extents and lets each visible, non-console, non-system
        /// layer widen them in place. If both flags are false the start extents are returned
        /// unchanged. The console test here matches the exact type only.
        /// </summary>
        public double[] GetImageTextExtents(bool includeText, bool includeImages)
        {
            double[] r = MCheader.GetStartExtents();

            if (includeText || includeImages)
                foreach (Layer t in this)
                {
                    if (t != null && t.GetType() != typeof(LayerTypeConsole) && !t.SystemFlag && t.IsVisible)
                    {
                        t.GraphicEntities.GetImageTextExtents(r, includeText, includeImages);
                    }
                }
            return r;
        }
        /// <summary>
        /// Sums the recent-entry counts each non-console layer reports; an exception is swallowed
        /// and the partial sum is returned.
        /// </summary>
        public int ResetRecentEntry()
        {
            int recentCount = 0;
            try
            {
                foreach (Layer t in this)
                {
                    if (t != null && !(t is LayerTypeConsole))
                    {
                        recentCount += t.ResetRecentEntry();
                    }
                }
            }
            catch { }
            return recentCount;
        }
        /// <summary>
        /// Each internal layer takes the attributes and ParentID of the first non-internal layer
        /// with the same display name, but keeps its own LayerAttribute. Filled layers then get
        /// ZOrder values in two bands, and the list is re-sorted by the bag's own Sort.
        /// </summary>
        public void SetInternalLayerAttributesFromParent()
        {
            int px = -2000;
            int nx = -1000;
            for (int i = 0; i < layerList.Count; ++i)
            {
                Layer l = GetLayerListLayer(i);
                if (l != null && l.LayerInternal)
                {
                    Layer thelayer = l;
                    string theName = thelayer.LayerName;
                    for (int j = 0; j < layerList.Count; ++j)
                    {
                        Layer m = GetLayerListLayer(j);
                        if (m != null && !m.LayerInternal)
                        {
                            if (m.LayerName == theName)
                            {
                                ushort store = (ushort)thelayer.LayerAttribute;
                                thelayer.CopyAttributes(m);
                                thelayer.ParentID = m.ParentID;
                                thelayer.LayerAttribute = (MC_Constants.LayerAttributeEnum)store;
                                break;
                            }
                        }
                    }
                    // Negative fills count down from -1000 and other fills from -2000; for example
                    // two plain fills and one negative fill get -2000, -2001 and -1000.
                    if (thelayer.LayerFilled)
                    {
                        if (thelayer.LayerFillNegative)
                            thelayer.ZOrder = nx--;
                        else
                            thelayer.ZOrder = px--;

                    }
                }
            }
            layerList.Sort();
        }
        /// <summary>
        /// Re-attaches the drawing area, ensures BASE exists and is made current, then resets every
        /// layer, including a BASE layer just created.
        /// </summary>
        public void ResetParentData(DrawAreaControl data)
        {
            this.dac = data;
            CreateDefaultLayerIfNotFound(data.MCDMng, true);
            for (int j = 0; j < Count; ++j)
            {
                this[j].ResetParentData(data);
            }

        }

        public void SetPenThickness(float penScale, bool dgs)
        {
            SetPenThickness(penScale, false, dgs);
        }
        public void SetPenThickness(float penScale, bool allpens, bool dgs)
        {
            for (int i = 0; i < Count; ++i)
            {
                this[i].SetPenThickness(penScale, allpens, dgs);
            }
        }

        /// <summary>
        /// Steps cyclically through table layer IDs in list order. A lastTableId of -1 matches the
        /// first entry. For example, with IDs 10, 20, 30: after 30 next gives 10; after 10 previous
        /// gives 30; -1 next gives 20. An unknown ID or no tables gives -1.
        /// </summary>
        internal long GetNextTableLayer(long lastTableId, bool next)
        {
            var e = GetAllTableLayerIds();

            for (int n = 0; n < e.Count; ++n)
            {
                if (e[n] == lastTableId || lastTableId == -1)
                {
                    if (next)
                    {
                        if (n + 1 >= e.Count)
                            return e[0];
                        else
                            return e[n + 1];

                    }
                    else
                    {
                        if (n - 1 < 0)
                            return e[e.Count - 1];
                        else
                            return e[n - 1];
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// IDs of internal table layers in list order, the order GetNextTableLayer cycles through.
        /// </summary>
        internal List<long> GetAllTableLayerIds()
        {
            var e = new List<long>();
            for (int i = 0; i < layerList.Count; ++i)
            {
                Layer t = GetLayerListLayer(i);
                if (t != null && t.LayerInternal && t.IsTable())
                {
                    e.Add(t.ID);
                }
            }
            return e;
        }

        /// <summary>
        /// Gathers the keys of non-deleted XML texts named "Monument" in table layers. The
        /// dictionary serves as a set: values are empty and repeated keys are kept once.
        /// </summary>
        internal Dictionary<string, string> GetAllLxMonumentKeys()
        {
            var e = new Dictionary<string, string>();

            var list = GetAllTableLayerIds();
            for (int i = 0; i < list.Count; ++i)
            {
                var layer = GetLayer(list[i]);
                if (layer != null)
                {
                    foreach (Entity it in layer.Items)
                    {
                        if (!it.Deleted && it.GetType() == typeof(DrawText))
                        {
                            var text = (DrawText)it;
                            if (text.IsXML)
                            {
                                var txml = TextXML.GetTextXML(text.TheText);
                                if (txml != null)
                                {
                                    if(txml.Name == "Monument")
                                    {
                                        if (!e.ContainsKey(txml.Key))
                                            e.Add(txml.Key, "");
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return e;
        }
        /// <summary>
        /// Same scan as GetAllLxMonumentKeys for XML texts named "CgPoint", returning the distinct
        /// keys with empty values.
        /// </summary>
        internal Dictionary<string, string> GetAllCgPointKeys()
        {
            var e = new Dictionary<string, string>();

            var list = GetAllTableLayerIds();
            for (int i = 0; i < list.Count; ++i)
            {
                var layer = GetLayer(list[i]);
                if (layer != null)
                {
                    foreach (Entity it in layer.Items)
                    {
                        if (!it.Deleted && it.GetType() == typeof(DrawText))
                        {
                            var text = (DrawText)it;
                            if (text.IsXML)
                            {
                                var txml = TextXML.GetTextXML(text.TheText);
                                if (txml != null)
                                {
                                    if (txml.Name == "CgPoint")
                                    {
                                        if (!e.ContainsKey(txml.Key))
                                            e.Add(txml.Key, "");
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return e;
        }
    }
}
