/*
 * Builds long-section and cross-section profiles by walking a vector path over the in-use natural
 * surface triangulation, and provides two integer-keyed concurrent collections of paths.
 * SectionManager keeps the long-section path and a list of cross-section paths, and sets one of
 * them as the current path. For the current path it feeds chainage, position and height records
 * into a TriangleDataManager. Those records come from path vertices, optional fixed-interval
 * points and crossings of triangle edges. CreateCrossSectionPaths walks whichever path
 * LoadIntersectingPoints last made current, so that call must come first. ContourLine only holds
 * one contour segment's end coordinates and flags.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using File_MCD;
using JaltaRa;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;

namespace DrawTools
    {
    [ComVisible(false)]
    public class ContourLine
        {
        public int position;
        public float contht;
        public double ef;
        public double nf;
        public double et;
        public double nt;
        public bool major;
        public bool used;

        /// <summary>
        /// Stores the height as a float. Every new segment starts with used false and position 0.
        /// </summary>
        public ContourLine(bool major, double num, double e1, double n1, double e2, double n2)
            {
            this.major = major;
            this.contht = (float)num;
            this.ef = e1;
            this.nf = n1;
            this.et = e2;
            this.nt = n2;
            this.used = false;
            this.position = 0;
            }
        }
    [ComVisible(false)]
    public class SectionManager
        {
        #region Variables
        /// <summary>
        /// Supplies the file points (mcd), the surface list and the program settings used for
        /// surface lookup and intersection.
        /// </summary>
        DrawAreaControl dac = null;
        /// <summary>
        /// Collects the chainage/position/height records produced by LoadIntersectingPoints. It is
        /// cleared at the start of each load.
        /// </summary>
        TriangleDataManager triMng = new TriangleDataManager();
        VectorPathBase sectionPath = null;
        /// <summary>
        /// Set only by LoadIntersectingPoints. CreateCrossSectionPaths and the five-argument
        /// AddCrossSectionPath walk this path and need it to be non-null.
        /// </summary>
        VectorPathBase currentPath = null;
        /// <summary>
        /// Holds VectorPathBase items, each with a reference chainage. New paths are appended and
        /// never removed here.
        /// </summary>
        ArrayList crossSectionPaths = new ArrayList();
        /// <summary>
        /// Filled lazily by LoadSurfaces. It stays null when no in-use surface matches the
        /// configured name.
        /// </summary>
        MCSurface surfaceNs = null;
        #endregion

        #region Functions
        public SectionManager(DrawAreaControl drawArea) 
            {
            this.dac = drawArea;
            }

        public void SetLongSectionPath(VectorPathBase path)
            {
            this.sectionPath = path;
            }

        /// <summary>
        /// Places one three-point cross section at walkdst along the leg from `from` to `to` of the
        /// current path. The point on the leg and its bearing come from GetPointAlongPath, and the
        /// two outer points are traversed from it along that bearing. The section's reference is
        /// the leg's start chainage plus walkdst: a leg starting at 100 with walkdst 20 gives 120.
        /// </summary>
        public void AddCrossSectionPath(double segmentStartChainage, double walkdst, PointD from, PointD to, int ixsect, double[] offsets, bool rev) 
            {
            double bearing = 0;
            PointD ps = this.currentPath.GetPointAlongPath(from, to, ixsect, walkdst, ref bearing);
            // 1st and 3rd points are left and right respectively - must make appropriate (seating)
            // left = offset[0], right = offset[1]
            PointD p1 = new PointD(ps);
            SurveyMaths.traverse(bearing, -offsets[0], p1);  // left offset is -ve
            PointD p3 = new PointD(ps);
            SurveyMaths.traverse(bearing, offsets[1], p3);
            // order of points depends on direction of section (ie is reverse direction)
            if (rev)
                this.AddCrossSectionPath(segmentStartChainage + walkdst, new PointD[3] { p3, ps, p1 });
            else this.AddCrossSectionPath(segmentStartChainage + walkdst, new PointD[3] { p1, ps, p3 });
            }

        /// <summary>
        /// Ignores null or empty arrays. The second constructor argument is the list count plus
        /// one, so the first section added gets 1.
        /// </summary>
        public void AddCrossSectionPath(double refno, PointD[] points) 
            {
            if (points!=null && points.Length > 0)
                {
                VectorPathBase path = new VectorPathBase(refno, crossSectionPaths.Count + 1);
                path.AddNodes(points.Length);
                for (int i = 0; i < points.Length; i++) path.AddNode(i, points[i]); 
                this.crossSectionPaths.Add(path);
                }
            }

        /// <summary>
        /// Returns 0 when ix is at or beyond the number of cross sections, so 0 is also what an
        /// out-of-range request yields.
        /// </summary>
        public double GetReferenceChainage(int ix)
            {
            if (this.crossSectionPaths.Count > ix)
                {
                return ((VectorPathBase)this.crossSectionPaths[ix]).ReferenceNumber;
                }
            return 0;
            }        
            
        public void AddCrossSectionPath(VectorPathBase path)
            {
            this.crossSectionPaths.Add(path);
            }
            
        /// <summary>
        /// Passes straight to the triangle manager that LoadIntersectingPoints filled, so it is
        /// meaningful only after a load.
        /// </summary>
        public double SortPointsAndGetDatum(float nullHeight, ArrayList sortedItems) 
            {
            return triMng.SortPointsAndGetDatum(nullHeight, sortedItems);
            }

        /// <summary>
        /// When true, a path node flagged as a mid-point contributes no vertex height record;
        /// surface crossings on its legs are still found.
        /// </summary>
        const bool EXCLUDE_MID_POINTS_FOR_CROSS_SECS = true;
        /// <summary>
        /// Get the points ns datum height (if chosen) and find the intersection with path
        /// Triangles are processed by passing all their edges into a list of VertexEdge rectangles
        /// The rectangles are used to pass only the relevant triangles to the GetPointHeight function
        /// Rather than pass them all in (slow)
        /// </summary>
        /// <param name="crossSect">Is this intersect with a section</param>
        /// <param name="pathIndex">The index of the cross section to intersect</param>
        /// <param name="crossSeparation">Separation intervale (m) along the drawing path to compute heights and distances for (0=off)</param>
        public bool LoadIntersectingPoints(bool crossSect, int pathIndex, double crossSeparation)
        {
            // Never changed below, so the method returns true whenever it gets past the early
            // surface/empty-path check.
            bool flag = true;

            if (crossSect) currentPath = (VectorPathBase)this.crossSectionPaths[pathIndex];
            else currentPath = sectionPath;
            this.triMng.ClearTriangles();
            if (this.surfaceNs == null) LoadSurfaces();
            // False means either no natural surface is configured and in use, or the chosen path
            // has no vertices.
            if (this.surfaceNs == null || this.currentPath.Count == 0) return false;

            // Load the survey point if using a survey datum 
            TriMng tmng = new TriMng(dac, null, null, null, surfaceNs);
            surfaceNs.GetTrianglePoints(); //Lazy loading - we don't want to sit around for this if not needed
            ArrayList vertexEdgesNs = (ArrayList)surfaceNs.GetTriangleEdgeVertexList(); //lazy loading - https://docs.microsoft.com/en-us/dotnet/standard/collections/thread-safe/lazyinitializer

            PointD p = null;
            PointD lastp = null;
            float elevationAlongSection = 0;
            // x_dest is not reset per leg, so the interval runs continuously along the whole path.
            // With separation 10 and legs of 25 and 15, targets fall at 0, 10 and 20 on the first
            // leg and at 30 and 40 on the second.
            double distance = 0, x_dest = distance, x_src = distance;
            // Interval points are generated only for the long section and only when
            // crossSeparation is non-zero.
            bool cs = (!SurveyMaths.iszero(crossSeparation)) && (!crossSect);
            for (int i = 0; i < this.currentPath.Count; i++)
            {
                if (i > 0) lastp = p;
                p = currentPath.GetVertex(i, true);
                if (i > 0)
                {
                    x_src = distance;
                    // distance is the running chainage at vertex p. x_src keeps the chainage at
                    // lastp, the start of this leg.
                    distance += currentPath.Distance(lastp, p);
                }
                // Add this first/last point only if failed mid-point test
                if (!(EXCLUDE_MID_POINTS_FOR_CROSS_SECS && currentPath.CurrentNode.IsMidPoint))
                {
                    triMng.AddTrianglePointHeight(new TrianglePointHeight(
                        distance, p.X, p.Y, tmng.GetPointHeightFromDTM(surfaceNs, p)));
                }
                if (i > 0)
                {
                    //Find any intermediate points (using interval - along this leg)
                    if (cs) 
                    {
                        // Emits every target chainage within [x_src, distance] on this leg, using
                        // tolerant comparisons so a target exactly at a vertex is still reached.
                        while ((SurveyMaths.isequal(x_dest, x_src) || SurveyMaths.isgreaterthan(x_dest, x_src)) && (SurveyMaths.isequal(x_dest, distance) || SurveyMaths.islessthan(x_dest, distance)))
                        {
                            double walkdst = x_dest - x_src;
                            double bng = 0;
                            PointD ps = currentPath.GetPointAlongPath(lastp, p, i, walkdst, ref bng);
                            // A target landing exactly on a leg end is skipped because that
                            // vertex's own height record was already added above. In the example
                            // above, 0 and 40 are skipped this way.
                            if (!ps.IsEqual(lastp) && !ps.IsEqual(p)) triMng.AddTrianglePointHeight(new TrianglePointHeight(
                                x_dest, ps.X, ps.Y, tmng.GetPointHeightFromDTM(surfaceNs, ps)));
                            x_dest += crossSeparation;
                        }
                    }
                    //Now get the intersecting surface heights
                    MCfilept[] pts = new MCfilept[3];
                    // Every valid triangle is tested against the current leg. Triangles with any
                    // vertex missing from the file are skipped.
                    for (int j = 0; j < vertexEdgesNs.Count; j++)
                    {
                        VertexEdge ve = (VertexEdge)vertexEdgesNs[j];
                        if (ve.IsValid())
                        {
                            pts[0] = dac.mcd.GetFilePoint(ve.v[0]);
                            pts[1] = dac.mcd.GetFilePoint(ve.v[1]);
                            pts[2] = dac.mcd.GetFilePoint(ve.v[2]);
                            if (pts[0] != null && pts[1] != null && pts[2] != null)
                            {
                                for (int k = 0; k < 3; k++)
                                {
                                    int p1 = k;
                                    // Walks the three edges 0-1, 1-2 and 2-0 by wrapping the
                                    // second index with modulo 3.
                                    int p2 = (k + 1) % 3;
                                    double xx = 0, yy = 0;
                                    if (SurveyMaths.linesIntersect(
                                        lastp.X, lastp.Y, p.X, p.Y,
                                        pts[p1].east, pts[p1].north, pts[p2].east, pts[p2].north,
                                        ref xx, ref yy, true, false, false))
                                    {
                                        // Chainage of the crossing is the leg's start chainage
                                        // plus the distance from lastp to the crossing point.
                                        double x_here = currentPath.Distance(lastp, xx, yy, -1);
                                        double distance_here = x_src + x_here;
                                        double dseg1 = SurveyMaths.distance(pts[p2].east-pts[p1].east, pts[p2].north-pts[p1].north);
                                        // x_here is reused here as the distance from the edge's
                                        // first vertex to the crossing, for interpolating height
                                        // along the edge.
                                        x_here = SurveyMaths.distance(pts[p1].east - xx, pts[p1].north - yy);
                                        if (!SurveyMaths.iszero(dseg1)) 
                                        {
                                            // Heights are interpolated linearly along the triangle
                                            // edge. Example: edge length 10 from height 5 to 7,
                                            // crossing 4 from the first vertex, gives 5 + 0.2 × 4
                                            // = 5.8. A zero-length edge leaves
                                            // elevationAlongSection at its previous value.
                                            double slope1 = (pts[p2].height - pts[p1].height) / dseg1;
                                            elevationAlongSection = pts[p1].height + (float)(slope1 * x_here);
                                        }
                                        triMng.AddTrianglePointHeight(new TrianglePointHeight(
                                            distance_here, xx, yy, elevationAlongSection));
                                    }
                                }
                            }
                        }
                    }
                }

            }
            return flag;
        }


        /// <summary>
        /// Generates cross sections every `separation` along the current path, starting at
        /// startChainage, and appends them to any already in the list. separation must be greater
        /// than zero, since the interval loop advances only by it. Example: start 0, separation 20,
        /// path length 50 gives sections at 0, 20 and 40, then a final one at 50 because 60 − 20 ≠
        /// 50. The return value is the total number of cross sections held, not just the number
        /// added.
        /// </summary>
        public int CreateCrossSectionPaths(double startChainage, double separation, double offsetLeft, double offsetRight)
        {
            PointD p = null;
            PointD lastp = null;
            double distance = startChainage;
            double x_dest = startChainage, x_src = startChainage;
            for (int i = 0; i < this.currentPath.Count; i++)
            {
                if (i > 0) lastp = p;
                p = currentPath.GetVertex(i, true);
                if (i > 0)
                {
                    x_src = distance;
                    distance += currentPath.Distance(lastp, p);
                    // On anticlockwise arc legs, the left and right offsets are swapped and the
                    // point order is reversed in AddCrossSectionPath.
                    bool rev = (this.currentPath.CurrentNode.IsArc) && (!this.currentPath.CurrentNode.IsCW);
                    double[] offsets = new double[2] { rev ? offsetRight: offsetLeft , rev ? offsetLeft : offsetRight };
                    while ((SurveyMaths.isequal(x_dest, x_src) || SurveyMaths.isgreaterthan(x_dest, x_src)) && (SurveyMaths.isequal(x_dest, distance) || SurveyMaths.islessthan(x_dest, distance)))
                    {
                        double walkdst = x_dest - x_src;
                        AddCrossSectionPath(x_src, walkdst, lastp, p, i, offsets, rev);
                        x_dest += separation;
                    }
                    // The final vertex gets a section at the path's end unless the interval loop
                    // has already placed one there.
                    if (i == this.currentPath.Count - 1 && !SurveyMaths.isequal(x_dest - separation, distance)) 
                    {
                        // Walks the full leg length so the last section sits exactly on the final
                        // vertex.
                        double walkdst = this.currentPath.Distance(lastp, p);
                        AddCrossSectionPath(x_src, walkdst, lastp, p, i, offsets, rev);
                    }
                }

            }
            return this.crossSectionPaths.Count;
        }

        /// <summary>
        /// Clears any previous choice first, so a failed lookup leaves surfaceNs null.
        /// </summary>
        public void LoadSurfaces()
            {
            surfaceNs = null;
            string str = dac.GetApp().PgmSet.GetGeneralSettings.NATURAL_SURFACE;
            foreach (MCSurface s in dac.mcd.SurfaceData.SurfacesData)
                {
                // Only the surface name is upper-cased, so the setting value must already be upper
                // case to match. If several in-use surfaces match, the last one found wins.
                if (s.InUse) if (s.Name.ToUpper()== str) surfaceNs = s;
                }                
            }

        #endregion
        }


    [Serializable]
    [ComVisible(false)]
    public class VectorPathFConcurrentBag : IDisposable, IEnumerable
        {
        #region Fields
        /// <summary>
        /// Set by both Add overloads and reset by Clear. AddOrUpdate, the indexer setter and
        /// RemoveAt leave it unchanged.
        /// </summary>
        private bool _isDirty = false;
        private ConcurrentDictionary<int, VectorPathFBase> ArrayBag = new ConcurrentDictionary<int, VectorPathFBase>();
        #endregion

        #region (De)Constructors
        public VectorPathFConcurrentBag()
            {
            }

        /// <summary>
        /// Disposing only empties the dictionary; the bag can still be used afterwards.
        /// </summary>
        public void Dispose()
            {
            this.Clear(true);
            }

        // Protected implementation of Dispose pattern.
        protected virtual void Dispose(bool disposing)
            {
            // Only the disposing path does anything, and it goes through the public Dispose, which
            // clears the bag.
            if (!disposing)
                return;
            this.Dispose();
            }
        #endregion

        #region Properties
        public bool Dirty
            {
            get { return (this._isDirty); }
            }
        public System.Collections.IEnumerator GetEnumerator()
            {
            return ArrayBag.Values.GetEnumerator();
            }

        public int Count
            {
            get
                {
                return (this.ArrayBag.Count);
                }
            }

        /// <summary>
        /// Counts entries whose value is non-null, since null values can be stored through Add or
        /// AddOrUpdate.
        /// </summary>
        public int CountActive
            {
            get
                {
                int c = 0;
                foreach (var p in this.ArrayBag.Values) if (p != null) c++;
                return c;
                }
            }

        /// <summary>
        /// Reading a missing key gives null rather than throwing. Writing adds or replaces the
        /// entry at that key.
        /// </summary>
        public VectorPathFBase this[int index]
            {
            get
                {
                return this.GetPath(index);
                }
            set
                {
                this.AddOrUpdate(index, value);
                }
            }
        #endregion

        #region Methods
        /// <summary>
        /// Do not use this function to add items - use add/get listing functions
        /// </summary>
        public IEnumerable<VectorPathFBase> Items
            {
            get
                {
                foreach (VectorPathFBase item in ArrayBag.Values)
                    {
                    yield return item;
                    }
                }
            }
        public void CopyTo(VectorPathFBase[] array, int index)
            {
            this.ArrayBag.Values.CopyTo(array, index);
            }

        /// <summary>
        /// An empty bag yields three new default paths instead of an empty array.
        /// </summary>
        public VectorPathFBase[] ToArray()
            {
            if (this.Count == 0) return new VectorPathFBase[] { new VectorPathFBase(), new VectorPathFBase(), new VectorPathFBase() };

            //Prevent intermittent issues with this array being larger and smaller and overfilling, or larger and contained nulls
            int cnt = this.ArrayBag.Values.Count;
            VectorPathFBase[] array = new VectorPathFBase[cnt];

            // The count is read twice. If it changed in between, the array is returned with its
            // slots left null rather than being copied into.
            if (cnt == this.ArrayBag.Values.Count)
                this.ArrayBag.Values.CopyTo(array, 0);

            return array;
            }

        /// <summary>
        /// Returns null when the index has no entry, including when it was removed between the key
        /// check and the lookup.
        /// </summary>
        public VectorPathFBase GetPath(int index)
            {
            VectorPathFBase sec = null;

            if (this.ArrayBag.Keys.Contains(index))
                {
                this.ArrayBag.TryGetValue(index, out sec);
                return sec;
                }
            return sec;
            }

        /// <summary>
        /// Example: keys 0, 1 and 2, then RemoveAt(1), leave Count at 2. Key 2 is taken, so the new
        /// item goes to key 3.
        /// </summary>
        public void Add(VectorPathFBase item)
            {
            // The key starts at the current count; if that key already exists (after a RemoveAt)
            // the next free key is used.
            int ix = this.ArrayBag.Count;
            while (!this.ArrayBag.TryAdd(ix, item)) ix++;
            this._isDirty = true;
            }

        /// <summary>
        /// If the key already exists, TryAdd leaves the stored path unchanged, but Dirty is still
        /// set.
        /// </summary>
        public void Add(int ix, VectorPathFBase item)
            {
            this.ArrayBag.TryAdd(ix, item);
            this._isDirty = true;
            }

        public bool Clear()
            {
            return this.Clear(false);
            }

        /// <summary>
        /// The destroy flag has no effect on behaviour. The result is true when there was anything
        /// to clear.
        /// </summary>
        public bool Clear(bool destroy)
            {
            bool isDirty = this.ArrayBag.Count > 0;
            this.ArrayBag.Clear();
            this._isDirty = false;
            return (isDirty);
            }

        /// <summary>
        /// The update delegate ignores the old value and always stores obj, so the call adds or
        /// overwrites.
        /// </summary>
        public void AddOrUpdate(int index, VectorPathFBase obj)
            {
            this.ArrayBag.AddOrUpdate(index, obj,
                (k,v) => (v =obj));
            }

        /// <summary>
        /// Removing a missing key does nothing. Remaining keys keep their values, which leaves gaps
        /// that Add later steps over.
        /// </summary>
        public void RemoveAt(int index)
            {
            VectorPathFBase c;
            this.ArrayBag.TryRemove(index, out c);
            }
        #endregion


        }
    [Serializable]
    [ComVisible(false)]
    public class DrawPathConcurrentBag : IDisposable, IEnumerable
    {
        #region Fields
        /// <summary>
        /// Set by both Add overloads and cleared by Clear; replacements and removals do not change
        /// it.
        /// </summary>
        private bool _isDirty = false;
        private ConcurrentDictionary<int, DrawPath> ArrayBag = new ConcurrentDictionary<int, DrawPath>();
        #endregion

        #region (De)Constructors
        public DrawPathConcurrentBag()
        {
        }

        public void Dispose()
        {
            this.Clear(true);
        }

        // Protected implementation of Dispose pattern.
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;
            this.Dispose();
        }
        #endregion

        #region Properties
        public bool Dirty
        {
            get { return (this._isDirty); }
        }
        public System.Collections.IEnumerator GetEnumerator()
        {
            return ArrayBag.Values.GetEnumerator();
        }

        public int Count
        {
            get
            {
                return (this.ArrayBag.Count);
            }
        }

        /// <summary>
        /// Counts only non-null entries, so it can be lower than Count.
        /// </summary>
        public int CountActive
        {
            get
            {
                int c = 0;
                foreach (var p in this.ArrayBag.Values) if (p != null) c++;
                return c;
            }
        }

        public DrawPath this[int index]
        {
            get
            {
                return this.GetPath(index);
            }
            set
            {
                this.AddOrUpdate(index, value);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Do not use this function to add items - use add/get listing functions
        /// </summary>
        public IEnumerable<DrawPath> Items
        {
            get
            {
                foreach (DrawPath item in ArrayBag.Values)
                {
                    yield return item;
                }
            }
        }
        public void CopyTo(DrawPath[] array, int index)
        {
            this.ArrayBag.Values.CopyTo(array, index);
        }

        public DrawPath[] ToArray()
        {
            // Empty bags return three new default DrawPath objects rather than an empty array.
            if (this.Count == 0) return new DrawPath[] { new DrawPath(), new DrawPath(), new DrawPath() };

            //Prevent intermittent issues with this array being larger and smaller and overfilling, or larger and contained nulls
            int cnt = this.ArrayBag.Values.Count;
            DrawPath[] array = new DrawPath[cnt];

            // The copy happens only if the count is unchanged since the array was sized; otherwise
            // the array stays all null.
            if (cnt == this.ArrayBag.Values.Count)
                this.ArrayBag.Values.CopyTo(array, 0);

            return array;
        }

        /// <summary>
        /// Gives null for a key that is absent or removed concurrently.
        /// </summary>
        public DrawPath GetPath(int index)
        {
            DrawPath sec = null;

            if (this.ArrayBag.Keys.Contains(index))
            {
                this.ArrayBag.TryGetValue(index, out sec);
                return sec;
            }
            return sec;
        }

        public void Add(DrawPath item)
        {
            // The key starts at the current count; if that key already exists (after a RemoveAt)
            // the next free key is used.
            int ix = this.ArrayBag.Count;
            while (!this.ArrayBag.TryAdd(ix, item)) ix++;
            this._isDirty = true;
        }

        /// <summary>
        /// An existing key keeps its current value, yet Dirty is still set.
        /// </summary>
        public void Add(int ix, DrawPath item)
        {
            this.ArrayBag.TryAdd(ix, item);
            this._isDirty = true;
        }

        public bool Clear()
        {
            return this.Clear(false);
        }

        /// <summary>
        /// The destroy argument is unused. Returns whether the bag held any entries before
        /// clearing.
        /// </summary>
        public bool Clear(bool destroy)
        {
            bool isDirty = this.ArrayBag.Count > 0;
            this.ArrayBag.Clear();
            this._isDirty = false;
            return (isDirty);
        }

        /// <summary>
        /// Overwrites any existing value at index with obj.
        /// </summary>
        public void AddOrUpdate(int index, DrawPath obj)
        {
            this.ArrayBag.AddOrUpdate(index, obj,
                (k, v) => (v = obj));
        }

        /// <summary>
        /// Missing keys are ignored. The removed value is discarded without being disposed.
        /// </summary>
        public void RemoveAt(int index)
        {
            DrawPath c;
            this.ArrayBag.TryRemove(index, out c);
        }
        #endregion


    }
}
