/*
 * Builds a triangulated network over a point list and then edits it: NormaliseNetwork scales and
 * orders the points, Delaun inserts them one at a time into an enclosing triangle and flips edges
 * until each new point satisfies the Delaunay angle test, and RemoveTrianglesOutsidePath blanks
 * triangles that fall outside a boundary path. All triangles live in evs as VertexEdge records
 * numbered from 1, where triangle k is evs[k-1] and a neighbour number of 0 means no neighbour.
 * Delaun appends its result, with point indices turned into point numbers, to the list that mcd
 * returns for the surface. Pathway then works on that list and forces each breakline to become a
 * triangle edge by repeated diagonal swaps, looking up coordinates through mcd by point number.
 */
using System;
using System.Collections;
using System.Text;
using JaltaRa;

namespace File_MCD
{
    /// <summary>
    /// Summary description for TriangleVEList.
    /// </summary>
    public class TriangleVEList
    {
        /// <summary>
        /// Triangle k is held at index k-1; e[j] is the neighbour across the edge from v[j] to
        /// v[(j+1)%3], and 0 means that edge has no neighbour.
        /// </summary>
        private ArrayList evs;

        /// <summary>
        /// TriangleVEList constructor
        /// </summary>
        public TriangleVEList()
        {
            evs = new ArrayList();
        }

        public void Clear()
        {
            evs.Clear();
        }

        /// <summary>
        /// Stores the given list itself, so later changes made through this class show up in velist
        /// and the reverse.
        /// </summary>
        public void SetList(ArrayList velist)
        {
            evs = velist;
        }

        public void Add(VertexEdge ev)
        {
            evs.Add(ev);
        }

        /// <summary>
        /// Must run before Delaun, which expects points already scaled and sorted by bin.
        /// </summary>
        public void NormaliseNetwork(ArrayList points, TinNetworkLimits limit)
        {
            int ibin, jbin;
            int nbin;
            double xfac;
            double yfac;

            for (int i = 0; i < points.Count; i++)
            {
                TrianglePoint pnt;
                pnt = (TrianglePoint)points[i];
                // Shifts each point to the lower-left corner and divides by dmax; with xmin 1000
                // and dmax 50, x 1025 becomes 0.5.
                pnt.x = (pnt.x - limit.xmin) / limit.dmax;
                pnt.y = (pnt.y - limit.ymin) / limit.dmax;
            }

            // The grid has about the fourth root of the point count per side: 100 points give
            // 100^0.25 = 3.16, so 3 bins; any count from 1 to 15 gives a single bin.
            nbin = (int)Math.Pow(points.Count, 0.25);
            // The 1.01 factor keeps the point at xmax or ymax just under nbin, so jbin and ibin
            // stay in 0..nbin-1.
            xfac = nbin / ((limit.xmax - limit.xmin) * 1.01 / limit.dmax);
            yfac = nbin / ((limit.ymax - limit.ymin) * 1.01 / limit.dmax);

            for (int i = 0; i < points.Count; i++)
            {
                TrianglePoint pnt = (TrianglePoint)points[i];
                ibin = (int)((pnt.y) * yfac);
                jbin = (int)((pnt.x) * xfac);
                // Rows run in a snake order so that consecutive bin numbers are neighbouring
                // cells: with nbin 3, row 0 gives bins 1, 2, 3 left to right and row 1 gives 6, 5,
                // 4, so the cell above bin 3 is bin 4.
                if (ibin % 2 == 0)
                    pnt.bin = (ibin * nbin + jbin + 1);
                else
                    pnt.bin = ((ibin + 1) * nbin - jbin);
            }
            // The points are reordered in place, so any later index into points refers to this
            // sorted order.
            IComparer myComparer = new MCDtools.DuplicateCompare();
            points.Sort(myComparer);
        }

        /// <summary>
        /// Expects evs to be empty, because the first triangle is read back as triangle 1 at
        /// evs[0], and expects points sorted by NormaliseNetwork. Vertices are indices into points
        /// until the final step; the three enclosing points stay appended to points after return.
        /// Always returns 1.
        /// </summary>
        public int Delaun(MCD mcd, ArrayList points,
                          string SurfaceName,
                          VectorPathBase path)
        {
            //Points must be sorted with normalisation bins e.g. NormaliseNetwork(TinNetworkLimits limit)
            ArrayList list = mcd.GetTriangleEdgeVertexList(SurfaceName);

            uint numpt = (uint)points.Count;
            Stack st = new Stack(100);
            VertexEdge trino;
            uint n;
            int ycmp;
            uint point1, point2, point3;
            uint count = 1;

            TrianglePoint pnt;

            /* initialize the triangle list */
            pnt = new TrianglePoint(665533, -100, -100, 0);
            // The three enclosing points get indices numpt, numpt+1 and numpt+2, so any triangle
            // with a vertex index at or above numpt touches them and is dropped later.
            points.Add(pnt);
            pnt = new TrianglePoint(665534, 100, -100, 0);
            points.Add(pnt);
            pnt = new TrianglePoint(665535, 0, 100, 0);
            points.Add(pnt);
            point1 = numpt;
            point2 = numpt + 1;
            point3 = numpt + 2;
            trino = new VertexEdge();
            trino.e[0] = 0;
            trino.e[1] = 0;
            trino.e[2] = 0;
            trino.v[0] = point1;
            trino.v[1] = point2;
            trino.v[2] = point3;
            evs.Add(trino);

            // Each insertion turns one triangle into three, a net gain of two, so 1 + 2*numpt
            // slots hold every triangle that can be created.
            for (int i = 0; i < 2 * numpt; i++)
                evs.Add(new VertexEdge());

            uint curpnt = 0;
            for (int i = 0; i < numpt; i++)
            {
                pnt = (TrianglePoint)points[i];
                double xp = pnt.x;
                double yp = pnt.y;
                // The search starts at triangle count, the last one created; since the points are
                // sorted by bin, the next point is usually close to it and the walk stays short.
                n = (uint)triloc((int)count, xp, yp, points);
                trino = (VertexEdge)(evs[(int)n - 1]);
                // The three neighbours of triangle n are saved first because the split below
                // overwrites them.
                ycmp = (int)trino.e[0];
                uint oldvert = trino.e[1];
                uint vro = trino.e[2];
                point1 = trino.v[0];
                point2 = trino.v[1];
                point3 = trino.v[2];
                // Triangle n is reused as (new point, point1, point2), and the two slots after
                // count become (new point, point2, point3) and (new point, point3, point1). Every
                // new triangle keeps the new point at v[0], so e[1] is always the edge opposite
                // it, which the swap loop depends on.
                trino.v[0] = curpnt;
                trino.v[1] = point1;
                trino.v[2] = point2;
                trino.e[0] = count + 2;
                trino.e[1] = (uint)ycmp;
                trino.e[2] = count + 1;

                // Post-increment: evs[count] is the slot of triangle count+1, and after the
                // increment count names that triangle.
                trino = (VertexEdge)evs[(int)count++];
                trino.v[0] = curpnt;
                trino.v[1] = point2;
                trino.v[2] = point3;
                trino.e[0] = n;
                trino.e[1] = oldvert;
                trino.e[2] = count + 1;

                trino = (VertexEdge)evs[(int)count++];
                trino.v[0] = curpnt;
                trino.v[1] = point3;
                trino.v[2] = point1;
                trino.e[0] = count - 1;
                trino.e[1] = vro;
                trino.e[2] = n;
                // Only triangles whose outer edge has a neighbour are pushed, since an edge on the
                // hull has nothing to compare against.
                if (ycmp != 0)
                    st.Push(n);
                if (oldvert != 0)
                {
                    // oldvert and vro used to border triangle n; their back-pointers are moved to
                    // the new triangles that now own those edges.
                    trino = (VertexEdge)(evs[(int)oldvert - 1]);
                    trino.e[GetEdge(oldvert, n)] = count - 1;
                    st.Push(count - 1);
                }
                if (vro != 0)
                {
                    trino = (VertexEdge)(evs[(int)vro - 1]);
                    trino.e[GetEdge(vro, n)] = count;
                    st.Push(count);
                }
                // Each popped triangle is tested against the triangle across its edge opposite the
                // new point, and flips can push more triangles until no edge fails the test.
                while (st.Count > 0)
                {
                    uint oldtri = (uint)st.Pop();
                    trino = (VertexEdge)(evs[(int)oldtri - 1]);
                    uint vort = trino.e[1];
                    // whichedge is the slot in vort that points back to oldtri, so point1 and
                    // point2 are the shared edge and point3 is vort's far vertex.
                    uint whichedge = (uint)GetEdge(vort, oldtri);
                    uint w = (whichedge + 1) % 3;
                    uint u = (w + 1) % 3;
                    trino = (VertexEdge)(evs[(int)vort - 1]);
                    point1 = trino.v[(int)whichedge];
                    point2 = trino.v[(int)w];
                    point3 = trino.v[(int)u];
                    pnt = (TrianglePoint)points[(int)point1];
                    double x1 = pnt.x;
                    double y1 = pnt.y;
                    pnt = (TrianglePoint)points[(int)point2];
                    double x2 = pnt.x;
                    double y2 = pnt.y;
                    pnt = (TrianglePoint)points[(int)point3];
                    double x3 = pnt.x;
                    double y3 = pnt.y;
                    // A true result means the new point lies inside the circle through point1,
                    // point2 and point3, so the shared diagonal is replaced by one joining the new
                    // point and point3.
                    if (swapedge(x1, y1, x2, y2, x3, y3, xp, yp))
                    {
                        // After the flip oldtri is (new point, point2, point3) and vort is (new
                        // point, point3, point1); pov, ytu and roy are the outer neighbours that
                        // must be re-pointed to match.
                        trino = (VertexEdge)(evs[(int)vort - 1]);
                        uint pov = trino.e[(int)w];
                        uint ytu = trino.e[(int)u];
                        trino = (VertexEdge)(evs[(int)oldtri - 1]);
                        uint roy = trino.e[2];
                        trino.v[2] = point3;
                        trino.e[1] = pov;
                        trino.e[2] = vort;
                        trino = (VertexEdge)(evs[(int)vort - 1]);
                        trino.v[0] = curpnt;
                        trino.v[1] = point3;
                        trino.v[2] = point1;
                        trino.e[0] = oldtri;
                        trino.e[1] = ytu;
                        trino.e[2] = roy;

                        // oldtri now faces pov across its e[1] edge and vort faces ytu across its
                        // e[1] edge; each of these edges has to be tested again.
                        if (pov != 0)
                        {
                            trino = (VertexEdge)(evs[(int)pov - 1]);
                            trino.e[GetEdge(pov, vort)] = oldtri;
                            st.Push(oldtri);
                        }
                        if (ytu != 0)
                        {
                            st.Push(vort);
                        }
                        if (roy != 0)
                        {
                            trino = (VertexEdge)(evs[(int)roy - 1]);
                            trino.e[GetEdge(roy, oldtri)] = vort;
                        }
                    }
                }
                curpnt++;
            }

            uint tri = 1;
            // Finds the first triangle that uses an enclosing point and clears the links its
            // neighbours hold to it; if none exists, tri ends at count + 1.
            for (; tri <= count; tri++)
            {
                trino = (VertexEdge)evs[(int)tri - 1];
                if ((trino.v[0] >= numpt) || (trino.v[1] >= numpt) ||
                  (trino.v[2] >= numpt))
                {
                    curpnt = 0;
                    while (curpnt < 3)
                    {
                        ycmp = (int)trino.e[(int)curpnt];
                        if (ycmp != 0)
                        {
                            ((VertexEdge)(evs[ycmp - 1])).e[GetEdge((uint)ycmp, tri)] = 0;
                        }
                        curpnt++;
                    }
                    break;
                }
            }

            /* Remove invalid triangles */
            uint next = tri + 1;
            // Compacts the array: triangles before the first removed one stay where they are, and
            // every later kept triangle moves down to slot count, with its neighbours'
            // back-pointers renumbered to match.
            uint ending = count;
            // count now counts kept triangles; it is raised before each copy, so the first kept
            // triangle found later takes number tri.
            count = tri - 1;
            for (tri = next; tri <= ending; tri++)
            {
                trino = (VertexEdge)evs[(int)tri - 1];
                if ((trino.v[0] >= numpt) || (trino.v[1] >= numpt) ||
                  (trino.v[2] >= numpt))
                {
                    curpnt = 0;
                    while (curpnt < 3)
                    {
                        ycmp = (int)trino.e[(int)curpnt];
                        if (ycmp != 0)
                        {
                            ((VertexEdge)(evs[ycmp - 1])).e[GetEdge((uint)ycmp, tri)] = 0;
                        }
                        curpnt++;
                    }
                }
                else
                {
                    // A kept triangle that comes before a removed one still holds the removed
                    // number until the removed one is reached, whose pass then clears that slot
                    // through the updated back-pointer.
                    count++;
                    curpnt = 0;
                    while (curpnt < 3)
                    {
                        ycmp = (int)trino.e[(int)curpnt];
                        VertexEdge target = (VertexEdge)(evs[(int)count - 1]);
                        target.e[(int)curpnt] = (uint)ycmp;
                        target.v[(int)curpnt] = trino.v[(int)curpnt];
                        if (ycmp != 0)
                        {
                            ((VertexEdge)(evs[ycmp - 1])).e[GetEdge((uint)ycmp, tri)] = count;
                        }
                        curpnt++;
                    }
                }
            }

            // Only the first count slots are searched; slots after count hold stale records and
            // are skipped.
            if (path != null)
                RemoveTrianglesOutsidePath(mcd, points, path, count, false);

            // Converts point indices to point numbers for the mcd list; neighbour numbers are
            // copied as they are.
            for (int i = 0; i < count; i++)
            {
                trino = (VertexEdge)(evs[i]);
                VertexEdge temptrino = new VertexEdge();
                if (trino.IsValid())
                {
                    pnt = (TrianglePoint)points[(int)trino.v[0]];
                    temptrino.v[0] = pnt.num;
                    pnt = (TrianglePoint)points[(int)trino.v[1]];
                    temptrino.v[1] = pnt.num;
                    pnt = (TrianglePoint)points[(int)trino.v[2]];
                    temptrino.v[2] = pnt.num;
                }
                temptrino.e[0] = trino.e[0];
                temptrino.e[1] = trino.e[1];
                temptrino.e[2] = trino.e[2];
                // A triangle with no neighbours at all is stored with zero vertices, the same as
                // one blanked by the path check.
                if ((trino.e[0] == 0) && (trino.e[1] == 0) && (trino.e[2] == 0))
                    temptrino.v[0] = temptrino.v[1] = temptrino.v[2] = 0;
                list.Add(temptrino);
            }
            return 1;
        }

        /// <summary>
        /// Checks every triangle in evs and treats the v values as point numbers, because no points
        /// list is given.
        /// </summary>
        public void RemoveTrianglesOutsidePath(MCD mcd, VectorPathBase path, bool forceCentroidIn)
        {
            RemoveTrianglesOutsidePath(mcd, null, path, 0, forceCentroidIn);
        }

        /// <summary>
        /// Blanks triangles that lie wholly outside path; triangle numbers are not compacted, so
        /// blanked triangles stay in evs as records with no vertices or neighbours.
        /// </summary>
        public void RemoveTrianglesOutsidePath(MCD mcd, ArrayList points,
                          VectorPathBase path, uint numtri, bool forceCentroidIn)
        {
            VertexEdge trino;
            TrianglePoint pnt = null;
            uint point;
            double x1 = 0, y1 = 0, x2 = 0, y2 = 0, x3 = 0, y3 = 0;
            // numtri 0 means every slot in evs.
            if (numtri == 0)
                numtri = (uint)evs.Count;
            for (int i = 1; i <= numtri; i++)
            {
                trino = (VertexEdge)evs[i - 1];
                if (trino.IsValid())
                {
                    // With a points list, v holds indices, which are turned into point numbers
                    // before mcd supplies coordinates; a triangle whose coordinates cannot be
                    // found is kept.
                    if (points != null)
                    {
                        pnt = (TrianglePoint)points[(int)trino.v[0]];
                        if (!mcd.GetTriangleCoordinate(pnt.num, ref x1, ref y1))
                            continue;
                        pnt = (TrianglePoint)points[(int)trino.v[1]];
                        if (!mcd.GetTriangleCoordinate(pnt.num, ref x2, ref y2))
                            continue;
                        pnt = (TrianglePoint)points[(int)trino.v[2]];
                        if (!mcd.GetTriangleCoordinate(pnt.num, ref x3, ref y3))
                            continue;
                    }
                    else
                    {
                        if (!mcd.GetTriangleCoordinate(trino.v[0], ref x1, ref y1))
                            continue;
                        if (!mcd.GetTriangleCoordinate(trino.v[1], ref x2, ref y2))
                            continue;
                        if (!mcd.GetTriangleCoordinate(trino.v[2], ref x3, ref y3))
                            continue;
                    }
                    bool outside = false;
                    // With forceCentroidIn the centroid alone decides; otherwise a triangle counts
                    // as outside only if all three vertices and its centroid are outside.
                    if (forceCentroidIn)
                    {
                        if (!path.IsInside((x1 + x2 + x3) / 3.0, (y1 + y2 + y3) / 3.0, false))
                            outside = true;
                    }
                    else
                    {
                        if (!path.IsInside(x1, y1, false) &&
                            !path.IsInside(x2, y2, false) &&
                            !path.IsInside(x3, y3, false) &&
                            !path.IsInside((x1 + x2 + x3) / 3.0, (y1 + y2 + y3) / 3.0, false))
                            outside = true;
                    }
                    if (outside)
                    {
                        // A triangle that the path crosses is kept even if none of its tested
                        // points lies inside.
                        if (!path.IntersectsTriangle(x1, y1, x2, y2, x3, y3))
                        {
                            // The triangle's own vertices and links are cleared and each
                            // neighbour's link back to it is set to 0, so the mesh stays
                            // consistent.
                            trino.v[0] = trino.v[1] = trino.v[2] = 0;
                            for (int j = 0; j < 3; j++)
                            {
                                point = trino.e[j];
                                trino.e[j] = 0;
                                if (point != 0)
                                {
                                    ((VertexEdge)(evs[(int)point - 1])).e[GetEdge(point, (uint)i)] = 0;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks from triangle numtri toward xp,yp and returns the triangle that contains it, or 0
        /// if the walk leaves the mesh, comes back to its start or takes more steps than there are
        /// triangles.
        /// </summary>
        public int triloc(int numtri, double xp, double yp, ArrayList points)
        {
            uint point1, point2;
            TrianglePoint pnt1, pnt2;
            VertexEdge trino;
            uint count = (uint)numtri;
            uint oldcount = (uint)numtri;
            int loopcounter = 0;
            if (evs != null)
                loopcounter = evs.Count;
            int safecount = 0;
            bool loop = true;
            while (loop && loopcounter > 0)
            {
                loop = false;
                trino = (VertexEdge)(evs[(int)oldcount - 1]);
                if (trino.IsValid())
                {
                    for (int p = 0; p < 3; p++)
                    {
                        point1 = trino.v[p];
                        point2 = trino.v[(p + 1) % 3];
                        pnt1 = (TrianglePoint)points[(int)point1];
                        pnt2 = (TrianglePoint)points[(int)point2];
                        // True when xp,yp lies strictly to the right of the edge from pnt1 to
                        // pnt2; for a counter-clockwise triangle such as the enclosing one, that
                        // means outside, so the walk crosses to the neighbour e[p]. A point
                        // exactly on an edge counts as inside.
                        if (((pnt1.y - yp) * (pnt2.x - xp)) > ((pnt1.x - xp) * (pnt2.y - yp)))
                        {
                            oldcount = trino.e[p];
                            if ((oldcount == 0) || (oldcount == count) || (safecount > loopcounter))
                            {
                                return 0;
                            }
                            safecount++;
                            loop = true;
                            break;
                        }
                    }
                }
            }
            // If no edge sends the walk on, or the current triangle fails IsValid, the current
            // triangle is returned.
            return ((int)oldcount);
        }

        /// <summary>
        /// Compares the angle at point3 with the angle at xp,yp across the diagonal from point1 to
        /// point2; the diagonal is swapped when the two angles add up to more than 180 degrees.
        /// </summary>
        public bool swapedge(double x1, double y1, double x2, double y2, double x3, double y3, double xp, double yp)
        {
            double dx1 = x1 - x3;
            double dy1 = y1 - y3;
            double dx2 = x2 - x3;
            double dy2 = y2 - y3;
            double dx3 = x1 - xp;
            double dy3 = y1 - yp;
            double dx4 = x2 - xp;
            double dy4 = y2 - yp;
            double dot1 = dx1 * dx2 + dy1 * dy2;
            double dot2 = dx4 * dx3 + dy3 * dy4;
            double df;
            double dc;
            // Both dot products non-negative means both angles are at most 90 degrees, so their
            // sum cannot pass 180.
            if ((dot1 >= 0) && (dot2 >= 0))
                return (false);
            // Both angles obtuse means their sum is over 180.
            if ((dot1 < 0) && (dot2 < 0))
                return (true);
            // In the mixed case, sin(a+b) = sin a cos b + cos a sin b, built from cross and dot
            // products, is negative exactly when a+b passes 180.
            df = dx1 * dy2 - dx2 * dy1;
            dc = dx4 * dy3 - dx3 * dy4;
            if (((df * dot2) + (dc * dot1)) < 0)
                return (true);
            else
                return (false);
        }

        /// <summary>
        /// Returns the slot in triangle trino whose neighbour is adjustedTriNo; not finding it also
        /// gives 0, which looks the same as slot 0.
        /// </summary>
        public int GetEdge(uint trino, uint adjustedTriNo)
        {
            VertexEdge trin;
            if (evs != null)
            {
                // With trino 0, trino - 1 wraps to uint.MaxValue, so this test fails and 0 is
                // returned.
                if (evs.Count > (trino - 1))
                {
                    trin = (VertexEdge)(evs[(int)trino - 1]);
                    for (int i = 0; i < 3; i++)
                    {
                        if (trin.e[i] == adjustedTriNo)
                        {
                            return (i);
                        }
                    }
                }
            }
            return (0);
        }

        /// <summary>
        /// Makes each breakline an edge of the mcd triangle list, whose vertices are point numbers.
        /// A line whose end points already share a triangle is skipped; otherwise the triangle
        /// around from that the line crosses is handed to fix_tri. Always returns true; a line that
        /// needs more than 1000 steps stops the whole run and adds a message.
        /// </summary>
        public bool Pathway(MCD mcd, string surfaceName,
                            ArrayList breakLinesJob, // when surfaceName is null
                            StringBuilder messages)
        {
            // Read trino(list of all triangles) (MCD.TriangleManager.GetTriangleEdgeVertexList[surfName])
            //      and break-lines/avoidance-zones (MCD.TriangleManager.GetBreakLines[surfName])
            // For each break-line, do the following:
            //   a) Check whether any triangle edge matches breakline
            //   b) If not, find closest triangle.
            //   c) Go and split triangle until break-line matches triangle edge

            bool usingTriangles = true;
            bool reset = false;
            ArrayList trino = mcd.GetTriangleEdgeVertexList(surfaceName);
            ArrayList breaklines = null;
            ArrayList bta = new ArrayList();

            btri bt = null;
            VertexEdge trvt;
            uint fr, tp, i, k;
            uint from = 0;
            uint topt = 0;
            uint next = 1;
            double fx = 0;
            double fy = 0;
            double tx = 0;
            double ty = 0;
            double triPtAx = 0;
            double triPtAy = 0;
            double triPtBx = 0;
            double triPtBy = 0;
            int det1, det2;
            uint trlen;
            int lineIsEdge = 0;
            int pect = 0;
            int rscnt = 0;
            int counter;

            // A null or empty surfaceName uses breakLinesJob, but the SkipLine flags are reset
            // below only when surfaceName is null.
            if (!String.IsNullOrEmpty(surfaceName))
            {
                breaklines = mcd.GetBreakLines(surfaceName);
            }
            else
                breaklines = breakLinesJob;

            if (breaklines != null)
            {
                counter = breaklines.Count;
                for (i = 0; i < counter; i++)
                {
                    TriangleLine line = (TriangleLine)breaklines[(int)i];
                    if (line.SkipLine)
                    {
                        //Do not do Pathway, the line probably lies outside the surface.
                        continue;
                    }
                    from = line.from;
                    topt = line.topt;
                    next = fr = 1;
                    trlen = (uint)trino.Count;
                    lineIsEdge = pect = 0;
                    // Scans every triangle: if from and topt share a triangle the line is already
                    // an edge; otherwise each triangle around from is collected with its two other
                    // vertices.
                    for (tp = 1; tp <= trlen; tp++)
                    {
                        trvt = (VertexEdge)(trino[pect++]);
                        if (trvt.IsValid())
                        {
                            for (k = 0; k < 3; k++)
                            {
                                if (from == trvt.v[k])
                                {
                                    if (topt == trvt.v[(k + 1) % 3] || topt == trvt.v[(k + 2) % 3])
                                        lineIsEdge = 1;
                                    if (lineIsEdge == 0)
                                    {
                                        bt = new btri();
                                        fr++;
                                        bt.tri = tp;
                                        bt.pta = trvt.v[(k + 1) % 3];
                                        bt.ptb = trvt.v[(k + 2) % 3];
                                        bta.Add(bt);
                                    }
                                }
                                if (lineIsEdge == 1)
                                    break;
                            }
                        }
                        if (lineIsEdge == 1)
                            break;
                    }
                    if (lineIsEdge == 0)
                    {
                        if (!mcd.GetTriangleCoordinate(from, ref fx, ref fy) ||
                            !mcd.GetTriangleCoordinate(topt, ref tx, ref ty))
                        {
                            bta.Clear();
                            continue;
                        }

                        // fr started at 1 and was raised once for each collected triangle, so
                        // after this step it equals the number of entries in bta.
                        fr--;
                        rscnt = 0;
                        for (k = 0; k < fr; k++)
                        {
                            bt = (btri)bta[(int)k];
                            if (mcd.GetTriangleCoordinate(bt.pta, ref triPtAx, ref triPtAy))
                            {
                                // A collected triangle is chosen when pta and ptb get different
                                // det results against the line from–topt, neither being TRI.ON,
                                // and from and topt also get different results against pta–ptb.
                                det1 = SurveyMaths.det(fx, fy, tx, ty, triPtAx, triPtAy);
                                if (mcd.GetTriangleCoordinate(bt.ptb, ref triPtBx, ref triPtBy))
                                {
                                    det2 = SurveyMaths.det(fx, fy, tx, ty, triPtBx, triPtBy);
                                    if ((det1 != SurveyMaths.TRI.ON) && (det2 != SurveyMaths.TRI.ON) && (det1 != det2))
                                    {
                                        det1 = SurveyMaths.det(triPtAx, triPtAy, triPtBx, triPtBy, fx, fy);
                                        det2 = SurveyMaths.det(triPtAx, triPtAy, triPtBx, triPtBy, tx, ty);
                                        if (det1 != det2)
                                            rscnt = 1;
                                    }
                                    if (rscnt == 1)
                                        break;
                                }
                            }
                        }
                    }
                    if (lineIsEdge == 0 && rscnt == 1)
                    {
                        int count = 0;
                        // count is set to 0 before each line, so the 1000-step limit applies to
                        // each line on its own.
                        fix_tri(mcd, bt, trino, from, topt, ref count);
                        if (count > 1000)
                        {
                            reset = true;
                            break;
                        }
                    }
                    bta.Clear();
                }
                // Only the job list passed in has its flags cleared, so it can be used again.
                if (surfaceName == null)
                {
                    for (int j = 0; j < breaklines.Count; j++)
                    {
                        ((TriangleLine)breaklines[j]).SkipLine = false;
                    }
                }
            }

            if (reset)
            {
                if (surfaceName == null)
                    messages.Append("A breakline in the combined model has been rejected.");
                else
                    messages.Append("A breakline in the " + surfaceName + " model has been rejected.");
                // from and topt still hold the line that was stopped, because the loop breaks
                // before reading another line.
                messages.Append(" Line: " + from.ToString() + " - " + topt.ToString() + " (Calculation cancelled!)");
            }

            return (usingTriangles);
        }

        /// <summary>
        /// Swaps diagonals one after another until the line from from to topt is an edge, using the
        /// edge pta–ptb of bt.tri that the line crosses. Returns 0 when done and 1 on any failure;
        /// count is shared through every recursive call and caps the work at 1000 steps.
        /// </summary>
        private int fix_tri(MCD mcData, btri bt, ArrayList evs, uint from, uint topt, ref int count)
        {
            btri new_bt = new btri();
            coords cd = new coords();
            uint curr, opp, var;
            uint t1 = 0, t2 = 0;
            uint trino = 0;
            double pofs = 0, qofs = 0;
            if (!mcData.GetTriangleCoordinate(topt, ref cd.bx, ref cd.by))
                return (1);
            if (count > 1000)
                return (1);
            count++;
            curr = 0;
            // Stops when the vertex reached across the crossed edge is topt itself.
            while (curr != topt)
            {
                // opp is the vertex of triangle trino, which lies across edge pta–ptb from bt.tri.
                opp = findopp(evs, bt, from, ref trino);
                if (trino == 0)
                    return (1);
                if (!mcData.GetTriangleCoordinate(from, ref cd.ax, ref cd.ay))
                    return (1);
                if (!mcData.GetTriangleCoordinate(opp, ref cd.cx, ref cd.cy))
                    return (1);
                if (!mcData.GetTriangleCoordinate(bt.pta, ref cd.px, ref cd.py))
                    return (1);
                if (!mcData.GetTriangleCoordinate(bt.ptb, ref cd.qx, ref cd.qy))
                    return (1);
                if (parallel(cd))
                    return (1);
                // When pta and ptb lie on the same side of the line from–opp, the quadrilateral
                // cannot take that diagonal, so a swap is first made from pta or ptb.
                if (invisible(cd, ref pofs, ref qofs) == 1)
                {
                    new_bt.tri = trino;
                    // The vertex farther from the line from–opp, by more than 0.0005, stays with
                    // opp as the edge to cross, and the other vertex becomes the start of the
                    // inner call.
                    if (Math.Abs(pofs) - Math.Abs(qofs) > 0.0005)
                    {
                        new_bt.pta = bt.pta;
                        new_bt.ptb = opp;
                        var = bt.ptb;
                    }
                    else
                    {
                        new_bt.pta = opp;
                        new_bt.ptb = bt.ptb;
                        var = bt.pta;
                    }
                    // The inner call works toward topt from var; after it returns the loop runs
                    // again with the same bt.
                    if (fix_tri(mcData, new_bt, evs, var, topt, ref count) == 1)
                        return (1);
                }
                else
                {
                    count++;
                    if (count > 1000)
                        return (1);
                    curr = opp;
                    // Swaps the diagonal between trino and its neighbour, then picks the triangle
                    // whose edge the line crosses next; the value swapbrk returns is replaced by
                    // findopp on the next pass.
                    opp = swapbrk(evs, trino, curr, ref t1, ref t2);
                    bt = find_break_tri(curr, t1, t2, cd, evs, bt);
                }
            }
            return (0);
        }

        /// <summary>
        /// In triangle trino, the edge opposite v2 is shared with neighbour t1; the diagonal is
        /// replaced by one from v2 to opp, the far vertex of t1. Both triangle numbers are kept, t1
        /// and t2 come back as the two triangles after the swap, and returns 0 when trino, t1 or
        /// evs is missing.
        /// </summary>
        private uint swapbrk(ArrayList evs, uint trino, uint v2, ref uint t1, ref uint t2)
        {
            VertexEdge trvt;
            uint i;
            uint t, v1, t1_0, t2_0, t2_1, t2_2, opp;

            if (trino == 0 || evs == null)
                return 0;

            if (evs.Count <= (trino - 1))
                return 0;

            opp = 0;
            trvt = (VertexEdge)(evs[(int)trino - 1]);
            for (i = 0; i < 3; i++)
            {
                if (trvt.v[i] == v2)
                {
                    break;
                }
            }
            v1 = trvt.v[(i + 1) % 3];
            t = trvt.v[(i + 2) % 3];
            // t1_0, t1 and t2_0 are trino's neighbours across v2–v1, v1–t and t–v2, saved before
            // the records are rewritten.
            t1_0 = trvt.e[i % 3];
            t1 = trvt.e[(i + 1) % 3];
            t2_0 = trvt.e[(i + 2) % 3];
            if (t1 == 0)
                return (0);
            trvt = (VertexEdge)(evs[(int)t1 - 1]);
            for (i = 0; i < 3; i++)
            {
                if (trvt.v[i] == t)
                    break;
            }
            // In t1 the shared edge runs from t to v1, so the vertex after v1 is the one opposite
            // it.
            opp = trvt.v[(i + 2) % 3];
            t2 = trvt.e[i % 3];
            t2_1 = trvt.e[(i + 1) % 3];
            t2_2 = trvt.e[(i + 2) % 3];
            // t1 becomes (t, v2, opp), and its new middle edge is the new diagonal it shares with
            // t2.
            trvt.v[0] = t;
            trvt.v[1] = v2;
            trvt.v[2] = opp;
            trvt.e[0] = t2_0;
            trvt.e[1] = t2;
            trvt.e[2] = t2_2;
            // If t1 has no neighbour across t–v1, only t1 has been rewritten when this returns.
            if (t2 == 0)
                return (opp);
            trvt = (VertexEdge)(evs[(int)t2 - 1]);
            // t2 becomes (v2, v1, opp) and its last edge, opp–v2, is the diagonal shared with t1.
            trvt.v[0] = v2;
            trvt.v[1] = v1;
            trvt.v[2] = opp;
            trvt.e[0] = t1_0;
            trvt.e[1] = t2_1;
            trvt.e[2] = t1;
            /* update opposite triangles */
            if (t2_0 != 0)
            {
                // Each outer neighbour finds its link by the vertex that starts the shared edge on
                // its side and is re-pointed to whichever of t1 or t2 now owns that edge.
                trvt = (VertexEdge)(evs[(int)t2_0 - 1]);
                for (i = 0; i < 3; i++)
                {
                    if ((int)trvt.v[i] == v2)
                    {
                        trvt.e[i] = t1;
                        break;
                    }
                }
            }
            if (t1_0 != 0)
            {
                trvt = (VertexEdge)(evs[(int)t1_0 - 1]);
                for (i = 0; i < 3; i++)
                {
                    if (trvt.v[i] == v1)
                    {
                        trvt.e[i] = t2;
                        break;
                    }
                }
            }
            if (t2_1 != 0)
            {
                trvt = (VertexEdge)(evs[(int)t2_1 - 1]);
                for (i = 0; i < 3; i++)
                {
                    if (trvt.v[i] == opp)
                    {
                        trvt.e[i] = t2;
                        break;
                    }
                }
            }
            if (t2_2 != 0)
            {
                trvt = (VertexEdge)(evs[(int)t2_2 - 1]);
                for (i = 0; i < 3; i++)
                {
                    if (trvt.v[i] == t)
                    {
                        trvt.e[i] = t1;
                        break;
                    }
                }
            }
            return (opp);
        }

        /// <summary>
        /// Returns the vertex across edge pta–ptb from from, and sets trino to the triangle that
        /// holds it; trino stays unchanged when from is not in bt.tri.
        /// </summary>
        private uint findopp(ArrayList evs, btri bt, uint from, ref uint trino)
        {
            VertexEdge trt;
            uint i;
            int trn = (int)bt.tri - 1;

            if (trn < evs.Count && trn > -1)
            {
                trt = (VertexEdge)(evs[trn]);
                if (trt.IsValid())
                {
                    for (i = 0; i < 3; i++)
                    {
                        // The neighbour across v[i+1]–v[i+2] is the one facing from's opposite
                        // edge.
                        if (from == trt.v[i])
                            trino = trt.e[(i + 1) % 3];
                    }
                    trn = (int)trino - 1;
                    if (trn < evs.Count && trn > -1)
                    {
                        trt = (VertexEdge)(evs[trn]);
                        for (i = 0; i < 3; i++)
                        {
                            if (bt.pta != trt.v[i] && bt.ptb != trt.v[i])
                                return (trt.v[i]);
                        }
                    }
                }
            }
            // 1 is returned as the fallback when nothing is found; fix_tri uses trino 0, not this
            // value, to detect failure.
            return (1);
        }

        private bool parallel(coords cd)
        {
            return (false);
        }

        /// <summary>
        /// Returns 1 when the product of the two offsets from the line through a and c exceeds
        /// 0.0005, that is when both have the same sign and are not both close to zero.
        /// </summary>
        private int invisible(coords cd, ref double pofs, ref double qofs)
        {
            double a = 0, b = 0, c = 0;
            c = SurveyMaths.line_formula(cd.ax, cd.ay, cd.cx, cd.cy, ref a, ref b);
            pofs = SurveyMaths.perp_offset(a, b, c, cd.px, cd.py);
            qofs = SurveyMaths.perp_offset(a, b, c, cd.qx, cd.qy);
            if ((pofs * qofs) > 0.0005)
                return (1);
            return (0);
        }

        /// <summary>
        /// Finds the next edge to cross after a swap: of pta and ptb, the one whose det result
        /// against the line from–topt differs from opp's stays, and opp becomes the new pta. cd and
        /// bt are changed in place, so the caller's copies move on too.
        /// </summary>
        private btri find_break_tri(uint next, uint t1, uint t2, coords cd, ArrayList evs, btri bt)
        {
            int itmp = SurveyMaths.det(cd.ax, cd.ay, cd.bx, cd.by, cd.cx, cd.cy);
            uint i;
            VertexEdge trt;
            int otmp = SurveyMaths.det(cd.ax, cd.ay, cd.bx, cd.by, cd.px, cd.py);
            uint var;
            // When pta is kept, its coordinates move into q so that cd.p and cd.q stay in step
            // with bt.pta and bt.ptb.
            if (itmp != otmp)
            {
                var = bt.pta;
                cd.qx = cd.px;
                cd.qy = cd.py;
            }
            else
                var = bt.ptb;
            cd.px = cd.cx;
            cd.py = cd.cy;
            bt.pta = next;
            bt.ptb = var;
            // Takes t1 if it has next and var as an edge; otherwise t2 is used without checking
            // it.
            trt = (VertexEdge)(evs[((int)t1) - 1]);
            for (i = 0; i < 3; i++)
            {
                if (next == trt.v[i])
                {
                    if (var == trt.v[(i + 1) % 3] || var == trt.v[(i + 2) % 3])
                    {
                        bt.tri = t1;
                        return (bt);
                    }
                }
            }
            bt.tri = t2;
            return (bt);
        }
    }
}
