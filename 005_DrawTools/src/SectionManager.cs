/*
 * Builds long- and cross-section profiles against the natural surface. A long-section path is set
 * first; LoadIntersectingPoints then makes either it or one stored cross section the current path
 * and fills the triangle manager with chainage, position and height samples taken at vertices, at
 * optional regular spacing and wherever the path crosses a surface triangle edge.
 * CreateCrossSectionPaths and the station-based AddCrossSectionPath read the current path, so
 * LoadIntersectingPoints has to run before them. SortPointsAndGetDatum passes the collected
 * samples on for ordering and a datum height.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using File_MCD;
using JaltaRa;

namespace DrawTools
{
    public class SectionManager
    {
        #region Properties and Variables
           
        #region Properties

        private DrawAreaControl dac;

        /// <summary>
        /// Path of the long section, set by SetLongSectionPath and used when LoadIntersectingPoints
        /// is asked for a non-cross section.
        /// </summary>
        private VectorPathBase sectionPath;
        /// <summary>
        /// Path being sampled or walked; set only in LoadIntersectingPoints, and null before its
        /// first call.
        /// </summary>
        private VectorPathBase currentPath;
        /// <summary>
        /// Cross-section paths in the order added; a path's position here is the pathIndex
        /// LoadIntersectingPoints expects.
        /// </summary>
        private System.Collections.ArrayList crossSectionPaths = new System.Collections.ArrayList();

        /// <summary>
        /// The natural surface chosen by LoadSurfaces, or null when none matched.
        /// </summary>
        private MCSurface surfaceNs;

        /// <summary>
        /// Collects the height samples; emptied at the start of each LoadIntersectingPoints call.
        /// </summary>
        private TriangleDataManager triMng = new TriangleDataManager();
        
        #endregion
    
        #endregion
        #region Constructors and destructors
        
        public SectionManager(DrawAreaControl drawArea)
        {
            this.dac = drawArea;
        }

        #endregion
        #region Setup section paths
        
        public void SetLongSectionPath(VectorPathBase path)
        {
            this.sectionPath = path;
        }

        /// <summary>
        /// Finds the station walkdst along segment ixsect between from and to, with its bearing,
        /// then moves one copy of the station by the negated first offset and another by the second
        /// offset through SurveyMaths.traverse, and stores the three points under the station
        /// chainage.
        /// </summary>
        public void AddCrossSectionPath(double segmentStartChainage, double walkdst, PointD from, PointD to, int ixsect, double[] offsets, bool rev)
        {
            double brg = 0;
            PointD newpos = currentPath.GetPointAlongPath(from, to, ixsect, walkdst, ref brg);

            PointD newpos1 = new PointD(newpos);
            SurveyMaths.traverse(brg, offsets[0] * -1, newpos1);

            PointD newpos2 = new PointD(newpos);
            SurveyMaths.traverse(brg, offsets[1], newpos2);

            // With rev the order runs from the offsets[1] end through the station to the
            // offsets[0] end; otherwise it runs the opposite way.
            if (rev)
            {
                this.AddCrossSectionPath(segmentStartChainage + walkdst, new PointD[] { newpos2, newpos, newpos1 });
            }
            else
            {
                this.AddCrossSectionPath(segmentStartChainage + walkdst, new PointD[] { newpos1, newpos, newpos2 });
            }
        }

        /// <summary>
        /// The reference number becomes the path's chainage and Count+1 its number, so the third
        /// path added is numbered 3; a null or empty point array adds nothing.
        /// </summary>
        public void AddCrossSectionPath(double refno, PointD[] points)
        {
            if (points == null || points.Length == 0) { return; }

            VectorPathBase path = new VectorPathBase(refno, crossSectionPaths.Count + 1);

            path.AddNodes(points.Length);

            for (int i = 0; i < points.Length; i++)
            {
                path.AddNode(i, points[i]);
            }

            this.crossSectionPaths.Add(path);
        }

        public double GetReferenceChainage(int ix)
        {
            // Returns 0 for an index past the end, the same value as a section at chainage 0.
            if (crossSectionPaths.Count > ix)
            {
                return ((VectorPathBase)crossSectionPaths[ix]).ReferenceNumber;
            }

            return 0;
        }     

        public void AddCrossSectionPath(VectorPathBase path)
        {
            this.crossSectionPaths.Add(path);
        }

        #endregion
        #region Triangle Search

        /// <summary>
        /// Sorts the points and finds the datum height of the section
        /// </summary>
        /// <param name="nullHeight">surface height should never be this high</param>
        /// <returns>datum of the sorted points</returns>
        public double SortPointsAndGetDatum(float nullHeight, ArrayList sortedItems)
        {
            return triMng.SortPointsAndGetDatum(nullHeight, sortedItems);
        }

        /// <summary>
        /// Returns false when no natural surface is found or the chosen path has no vertices, and
        /// true otherwise; samples are added in walk order and are not sorted here.
        /// </summary>
        public bool LoadIntersectingPoints(bool crossSect, int pathIndex, double crossSeparation)
        {
            bool result = true;

            // find triangles that intersect with path and add to triangle points
            
            if (crossSect)
            {
                // pathIndex must be a valid position in crossSectionPaths.
                this.currentPath = (VectorPathBase)this.crossSectionPaths[pathIndex];
            }
            else
            {
                this.currentPath = this.sectionPath;
            }

            // Earlier samples are discarded even when the call goes on to return false.
            this.triMng.ClearTriangles();

            // The surface is looked up only once and reused on later calls until LoadSurfaces runs
            // again.
            if (surfaceNs == null) { LoadSurfaces(); }

            if (surfaceNs == null || currentPath.Count == 0) { return false; }

            TriMng triSearch = new TriMng(dac, null, null, null, surfaceNs);

            // get triangle edges for the surface
            surfaceNs.GetTrianglePoints();
            // Edge records of the surface triangles; each valid record names three file point
            // numbers looked up below.
            ArrayList buffer = surfaceNs.GetTriangleEdgeVertexList();
                        
            PointD item1 = null;
            PointD item2 = null;
            float itemZ = 0;                   

            // Chainage starts at 0 for every path here, unlike CreateCrossSectionPaths, which
            // starts from startChainage.
            double dist = 0; 
            double startDist = dist;
            double finish = dist;

            // Regular-spacing samples are taken only on the long section, and only when
            // crossSeparation is non-zero.
            bool extrapolate = !SurveyMaths.iszero(crossSeparation) && !crossSect;

            for (int j = 0; j < currentPath.Count; j++)
            {
                if (j > 0)
                {
                    // item2 becomes the previous vertex and item1 the current one, so each pass
                    // from j = 1 handles the segment from item2 to item1.
                    item2 = item1;
                }

                // get local survey data
                item1 = currentPath.GetVertex(j, true);

                if (j > 0)
                {
                    startDist = dist;
                    // startDist is the chainage at the segment start and dist at its end.
                    dist += currentPath.Distance(item2, item1);
                }

                // Vertices flagged as midpoints get no sample of their own but still advance the
                // chainage.
                if (!currentPath.CurrentNode.IsMidPoint)
                {
                    triMng.AddTrianglePointHeight(new TrianglePointHeight(
                        dist, item1.X, item1.Y, triSearch.GetPointHeightFromDTM(surfaceNs, item1)));
                }
                                                
                if (j > 0)
                {
                    // insert extra points along the segment every crossSeparation

                    if (extrapolate)
                    {
                        // finish is never reset between segments, so stations fall at multiples of
                        // crossSeparation from 0: with spacing 10 and segments 0 to 15 and 15 to
                        // 32, stations are 0, 10, 20 and 30.
                        while ((SurveyMaths.isequal(finish, startDist) || SurveyMaths.isgreaterthan(finish, startDist)) &&
                               (SurveyMaths.isequal(finish, dist) || SurveyMaths.islessthan(finish, dist)))
                        {
                            double walkdst2 = finish - startDist;
                            double brg2 = 0.0;

                            PointD newpos = currentPath.GetPointAlongPath(item2, item1, j, walkdst2, ref brg2);

                            // A station landing on a segment end point is dropped, since that
                            // vertex already has its own sample.
                            if (!newpos.IsEqual(item2) && !newpos.IsEqual(item1))
                            {
                                triMng.AddTrianglePointHeight(new TrianglePointHeight(
                                    finish, newpos.X, newpos.Y, triSearch.GetPointHeightFromDTM(surfaceNs, newpos)));
                            }

                            finish += crossSeparation;
                        }
                    }

                    // need to determine if path intersect with background triangle only to draw 
                    MCfilept[] ap = new MCfilept[3];

                    // Every triangle edge record is tested against every path segment, so the work
                    // grows with segments times triangles.
                    for (int ix = 0; ix < buffer.Count; ix++)
                    {
                        VertexEdge ve = (VertexEdge)buffer[ix]; 
                        
                        if (ve.IsValid())
                        {
                            ap[0] = dac.mcd.GetFilePoint(ve.v[0]);
                            ap[1] = dac.mcd.GetFilePoint(ve.v[1]);
                            ap[2] = dac.mcd.GetFilePoint(ve.v[2]);                            

                            // Triangles with any missing file point are skipped.
                            if (ap[0] != null && ap[1] != null && ap[2] != null)
                            {
                                for (int i = 0; i < 3; i++)
                                {
                                    int a = i;
                                    // b wraps to 0, so the edges tested are 0 to 1, 1 to 2 and 2
                                    // to 0.
                                    int b = (i + 1) % 3;
                                    double intEast=0, intNorth=0;

                                    // triangle edge intersects with path line, returns the east and north of the intersection
                                    if (SurveyMaths.linesIntersect(item2.X, item2.Y, item1.X, item1.Y, 
                                                                    ap[a].east, ap[a].north, ap[b].east, ap[b].north,                                                                   
                                                                         ref intEast, ref intNorth, true, false, false))
                                    {
                                        // we have an intersection
                                        double walkdst = currentPath.Distance(item2, intEast, intNorth, -1);
                                        // Crossing chainage is the segment start chainage plus the
                                        // distance along the path from item2 to the crossing.
                                        double chainage = startDist + walkdst;

                                        // find height

                                        double dist2 = SurveyMaths.distance((ap[b].east - ap[a].east), (ap[b].north - ap[a].north));
                                        // Height is interpolated linearly along the triangle edge:
                                        // an edge 10 long from height 100 to 104 has grade 0.4, so
                                        // a crossing 2.5 from ap[a] gets 101.
                                        walkdst = SurveyMaths.distance((ap[a].east - intEast), (ap[a].north - intNorth));
                                  
                                        if (!SurveyMaths.iszero(dist2))
                                        {
                                            double grade2 = (ap[b].height - ap[a].height) / dist2;
                    
                                            itemZ = ap[a].height + (float)(grade2 * walkdst);
                                        }

                                        triMng.AddTrianglePointHeight(new TrianglePointHeight(
                                            chainage, intEast, intNorth, itemZ));
                                    }                            
                                   
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Walks the current path from startChainage and adds a cross section every separation
        /// units plus one at the path end; the result counts all cross-section paths, including any
        /// added earlier.
        /// </summary>
        public int CreateCrossSectionPaths(double startChainage, double separation,
                                             double offsetLeft, double offsetRight)
        {
            PointD item1 = null;
            PointD item2 = null;

            double dist = startChainage;
            double startDist = startChainage;
            double finish = dist;
                     
            for (int j = 0; j < currentPath.Count; j++)
            {
                if (j > 0)
                {
                    item2 = item1;
                }

                // get local survey data 
                item1 = currentPath.GetVertex(j, true);

                if (j > 0)
                {
                    startDist = dist;
                    dist += currentPath.Distance(item2, item1);

                    // On arcs that are not clockwise, the left and right offsets swap places and
                    // rev reverses the point order of each section.
                    bool rev = currentPath.CurrentNode.IsArc && !currentPath.CurrentNode.IsCW;

                    double[] offsets = new double[] { rev ? offsetRight : offsetLeft,
                                                      rev ? offsetLeft : offsetRight };

                    // With startChainage 0, separation 20 and a single 50-long segment, sections
                    // fall at 0, 20 and 40, and the end check below adds one at 50; a zero
                    // separation skips these stations altogether.
                    while (!SurveyMaths.iszero(separation) &&
                           (SurveyMaths.isequal(finish, startDist) || SurveyMaths.isgreaterthan(finish, startDist)) &&
                           (SurveyMaths.isequal(finish, dist) || SurveyMaths.islessthan(finish, dist)))
                    {
                        double walkdst2 = finish - startDist;
                        AddCrossSectionPath(startDist, walkdst2, item2, item1, j, offsets, rev);
                        finish += separation;
                    }
                    
                    // The end of the last segment gets a section unless it already landed on a
                    // regular station.
                    if (j == currentPath.Count - 1 && !SurveyMaths.isequal(finish - separation, dist))
                    {
                        // Using the full segment length places this section at the final vertex,
                        // at chainage dist.
                        double walkdst2 = currentPath.Distance(item2, item1);
                        AddCrossSectionPath(startDist, walkdst2, item2, item1, j, offsets, rev);
                    }
                }
            }

            return crossSectionPaths.Count;
        }

        #endregion
        #region Surface

        /// <summary>
        /// Picks the in-use surface whose upper-cased name equals the NATURAL_SURFACE setting; the
        /// setting is not upper-cased itself, so it must already be upper case to match, and when
        /// several surfaces match the last one wins.
        /// </summary>
        public void LoadSurfaces()
        {
            surfaceNs = null;

            string nat_surface = dac.GetApp().PgmSet.GetGeneralSettings.NATURAL_SURFACE;

            foreach (MCSurface item in dac.mcd.SurfaceData.SurfacesData)
            {
                if (item.InUse == true)
                {
                    if (item.Name.ToUpper() == nat_surface)
                    {
                        surfaceNs = item;
                    }
                }
            }
        }

        #endregion
    }
    
}
