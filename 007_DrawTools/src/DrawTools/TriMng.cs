/*
 * Builds triangulated surfaces (TINs) from survey points, draws their triangle edges and contour
 * lines, and computes merged-surface areas and cut-and-fill volumes between a natural ("ns") and a
 * design ("ds") surface. Points, heights and triangle lists come from the shared MCD data and the
 * surface objects. mcData.CurrentSurfaceTriangleMng is set before one surface's coordinates are
 * read and set back to null afterwards, so calls that read coordinates depend on that order.
 * Breaklines go from breakline layers through AddBreaklineJob into breakLinesJob, are checked for
 * crossings by BuildBreakLinesJob, remapped per surface by DuplicateBreaklines and handed to
 * triList for triangulation. A volume run calls CreatePath for both surfaces, then
 * CreateMergePath, MergeSurfaces and VolumeCalcCutFill, while BuildContoursDisplay turns a
 * triangle list into edges and contour segments on the layers.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using JaltaRa;
using File_MCD;
using ResourcesBase;
using Base;

namespace DrawTools
{
    /// <summary>
    /// One instance holds the contour intervals, the display layers, the job breakline list, the
    /// triangulator and the surface outline paths. Results of one call, such as PathMerge or
    /// breakLinesJob, are inputs to later calls on the same instance.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TriMng
    {
        /// <summary>
        /// GetBoundaryPath appends text here for an unusable boundary layer, and BuildContours
        /// passes it to GetUniqueBoundaryLayer. Nothing in this class clears it, so messages from
        /// successive builds pile up until a caller resets it.
        /// </summary>
        public StringBuilder TriangleMessages = new StringBuilder();
        /// <summary>
        /// Triangulator reused by every build. BuildContours clears it before each Delaun,
        /// MergeSurfaces and Pathway point it at other triangle lists with SetList, and Final
        /// clears it.
        /// </summary>
        TriangleVEList triList = new TriangleVEList();
        /// <summary>
        /// Set only by the layer-taking constructor. BuildContoursDisplay writes triangle edges to
        /// triLayer, and CreateContourEntity writes contour lines to majorLayer or minorLayer.
        /// </summary>
        Layer minorLayer;
        Layer majorLayer;
        Layer triLayer;
        /// <summary>
        /// When false, BuildContoursDisplay skips on-screen contour generation; DXF contour export
        /// still runs when the plot settings ask for it.
        /// </summary>
        bool cont_on = true;
        bool tri_on = true;
        /// <summary>
        /// Minor and major contour intervals in drawing units. Start rounds cont_maj to a whole
        /// multiple of cont_min, so every major level is also a minor level.
        /// </summary>
        double cont_min;
        double cont_maj;

        /// <summary>
        /// Set to true by CreatePath for a surface whose boundary flag is set, and not reset
        /// anywhere in this class. Once set, GetMergeResults leaves out the merged-area and
        /// percentage lines.
        /// </summary>
        bool boundaryUsed = false;

        DrawAreaControl _drawArea;
        DrawTools.App.AppManager App;
        /// <summary>
        /// Shared point and triangle store taken from the draw area. Most coordinate lookups go
        /// through it and depend on whichever CurrentSurfaceTriangleMng is set at the time.
        /// </summary>
        File_MCD.MCD mcData;

        /// <summary>
        /// TriangleLine entries for the breaklines of all in-use surfaces, each tagged with the
        /// surface whose points contain both ends. AddBreaklineJob fills it, BuildBreakLinesJob
        /// sorts it, and it is passed to triList.Pathway.
        /// </summary>
        ArrayList breakLinesJob;// MC_Surface.JobSurfaces.BreakLines
        /// <summary>
        /// Filled by VolumeCalcCutFill with two tripointsall entries per triangle, the "ns" one
        /// followed by the "ds" one. Even indexes are therefore natural views and odd indexes
        /// design views.
        /// </summary>
        public ArrayList VolTriList; // Dual Surface pairs of vertex
        /// <summary>
        /// Replaced in Start and refilled by Duplicates(surfaceName); GetDuplicates hands out this
        /// same list object.
        /// </summary>
        ArrayList duplicateContourablePoints;// MC_Surface.JobSurfaces.Contourable_Vertex_Data

        /// <summary>
        /// Created fresh in Start and emptied in Final.
        /// </summary>
        public ArrayList volumeNaturalSurfaceBreaklines;

        /// <summary>
        /// CreatePath sets the natural and design outlines, and CreateMergePath sets the merged
        /// one. All three stay null until those calls run, and GetMergeResults counts a null
        /// outline as zero area.
        /// </summary>
        DrawPath PathNatural = null;
        DrawPath PathDesign = null;
        DrawPath PathMerge = null;

        public TriMng(DrawAreaControl db, Layer min, Layer maj, Layer tri, MCSurface currentSurface)
        {
            _drawArea = db;
            App = db.GetApp();
            minorLayer = min;
            majorLayer = maj;
            triLayer = tri;
            mcData = _drawArea.mcd;

            // The surface steps are divided by MILLIMETRE_CONVERT before use, so cont_min and
            // cont_maj end up in draw-area units. The surface's DrawContours and DrawTriangles
            // flags become cont_on and tri_on.
            Start(currentSurface.MinorContourStep / db.MILLIMETRE_CONVERT, currentSurface.MajorContourStep / db.MILLIMETRE_CONVERT, currentSurface.DrawContours, currentSurface.DrawTriangles);
        }

        // Overload for Merging Surfaces
        public TriMng(DrawAreaControl db, double min, double maj, bool contOn, bool triOn)
        {
            // min and maj reach Start without any unit conversion. The three layer fields stay
            // null on an instance built this way.
            _drawArea = db;
            App = db.GetApp();
            mcData = _drawArea.mcd;

            Start(min, maj, contOn, triOn);
        }

        /// <summary>
        /// Initializes the Contours and Triangles Data
        /// </summary>
        /// <param name="min">The min.</param>
        /// <param name="maj">The maj.</param>
        /// <param name="contOn">if set to <c>true</c> [cont on].</param>
        /// <param name="triOn">if set to <c>true</c> [tri on].</param>
        public void Start(double min, double maj, bool contOn, bool triOn)
        {
            // The ratio maj / min is truncated, or rounded when it lies within iszero of a whole
            // number. With min 0.5 and maj 2.2 the ratio is 4.4, i is 4, and cont_maj becomes 2.0.
            // With maj 1.4999999 the ratio is just under 3; if iszero accepts that gap, it rounds
            // to 3 and gives 1.5. A zero minor interval leaves the major one as given. A major
            // step below the minor one gives i = 0 and cont_maj = 0.
            cont_min = min;
            cont_maj = maj;
            if (!SurveyMaths.iszero(cont_min))
            {
                double cont = cont_maj / cont_min;
                int i = (int)cont;
                if (SurveyMaths.iszero(cont - Math.Round(cont)))
                {
                    i = (int)Math.Round(cont);
                }
                cont_maj = cont_min * i;
            }
            cont_on = contOn;
            tri_on = triOn;

            // The lists are replaced rather than cleared. A list obtained earlier through
            // GetDuplicates or volumeNaturalSurfaceBreaklines stops tracking this instance once
            // Start runs again.
            duplicateContourablePoints = new ArrayList();
            breakLinesJob = new ArrayList();
            volumeNaturalSurfaceBreaklines = new ArrayList();
        }

        /// <summary>
        /// Finals this instance.
        /// </summary>
        public void Final()
        {
            // Empties the working lists so a finished instance no longer holds point and breakline
            // data. The fields stay non-null, so later adds still work, and Start can reinitialise
            // everything.
            if (duplicateContourablePoints != null)
            {
                duplicateContourablePoints.Clear();
            }
            if (breakLinesJob != null)
            {
                breakLinesJob.Clear();
            }
            if (volumeNaturalSurfaceBreaklines != null)
            {
                volumeNaturalSurfaceBreaklines.Clear();
            }
            if (triList != null)
            {
                triList.Clear();
            }
        }

        //----------------------------------------------------------------------------------------------------
        // VOLUME CALCULATIONS                                                                               -
        //----------------------------------------------------------------------------------------------------

        /// <summary>
        /// Creates a path to show the combined (overlapping) areas for the two surfaces
        /// </summary>
        public void CreateMergePath()
        {
            // Does nothing unless both outlines exist and have vertices. In that case PathMerge
            // keeps its previous value, which is null on a fresh instance.
            if (PathNatural != null && PathNatural.Count > 0 && PathDesign != null && PathDesign.Count > 0)
            {
                // When no edges cross, the outlines are either nested or apart. If the natural
                // outline lies inside the design one, it is the common area. Otherwise the design
                // outline is used; this branch also covers design-inside-natural and two outlines
                // that do not touch.
                if (!PathNatural.Intersects(PathDesign, true))
                {
                    if (PathNatural.IsInside(PathDesign))
                    {
                        PathMerge = PathNatural;
                    }
                    else
                    {
                        PathMerge = PathDesign;
                    }
                }
                else
                {
                    // Create a points list for the merged path
                    PathNatural.DTM_MergeCommonVertexs(PathDesign);
                    PathDesign.DTM_MergeCommonVertexs(PathNatural);

                    // Both outlines have just received vertices where the other crosses them, so
                    // the subsets extracted here share their crossing vertices. The pieces are
                    // joined, natural first, and GetMergedPathCoordsList returns them as one flat
                    // list of alternating x and y values.
                    ArrayList listnp = PathNatural.DTM_SubSet(PathDesign);
                    ArrayList listdp = PathDesign.DTM_SubSet(PathNatural);

                    ArrayList listm = new ArrayList();
                    foreach (Object obj in listnp)
                    {
                        listm.Add(obj);
                    }
                    foreach (Object obj in listdp)
                    {
                        listm.Add(obj);
                    }

                    //Remove sequential duplicate points (also termination duplicates)

                    ArrayList points = DrawPath.GetMergedPathCoordsList(listm);

                    PathMerge = new DrawPath();
                    // Walks the flat list two entries at a time, one vertex per pair. Merged
                    // vertices get point number 0 because they are not tied to a survey point.
                    for (int i = 0; i < points.Count; i += 2)
                    {
                        double x = (double)points[i];
                        double y = (double)points[i + 1];
                        PathMerge.AddPathCoordinate(0, x, y);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the merge results.
        /// </summary>
        /// <returns></returns>
        public string[] GetMergeResults()
        {
            // The area of a missing outline stays 0 in areadata.
            string[] results = null;

            double[] areadata = new double[3];
            if (PathNatural != null)
            {
                areadata[0] = PathNatural.GetArea();
            }
            if (PathDesign != null)
            {
                areadata[1] = PathDesign.GetArea();
            }
            if (PathMerge != null)
            {
                areadata[2] = PathMerge.GetArea();

            }

            // If the merged area equals the design area within 0.5, the merge covers the whole
            // design outline and null is returned. For example, design 1000.3 and merged 1000.0
            // give null, so callers must handle a null array.
            if (SurveyMaths.isequal(areadata[1], areadata[2], 0.5))
            {
                return null;
            }

            int cnt = 0;
            // Ten slots fit the longest case: three header lines, three merged-area lines and four
            // closing lines. With boundaryUsed set, only seven are filled and the last three
            // entries stay null.
            results = new string[10];
            results[cnt++] = "========================================== ";
            results[cnt++] = String.Format(PDN_Resources.GetString("Volume.Results.Line200"), App.PgmSet.AreaText(areadata[0]));
            results[cnt++] = String.Format(PDN_Resources.GetString("Volume.Results.Line210"), App.PgmSet.AreaText(areadata[1]));
            if (!boundaryUsed)
            {
                results[cnt++] = String.Format(PDN_Resources.GetString("Volume.Results.Line220"), App.PgmSet.AreaText(areadata[2]));

                // Percentage of the design area covered by the merge: a merged area of 750 over a
                // design area of 1000 gives 75.0.
                double percent = (areadata[2] / areadata[1]) * 100.0;
                results[cnt++] = "========================================== ";
                results[cnt++] = String.Format(PDN_Resources.GetString("Volume.Results.Line230"), App.PgmSet.NumberText(percent, 1));
            }
            results[cnt++] = "========================================== ";
            results[cnt++] = " ";
            results[cnt++] = PDN_Resources.GetString("Volume.Results.Line240");
            results[cnt++] = " ";

            return results;
        }

        /// <summary>
        /// Creates the path.
        /// </summary>
        /// <param name="currentSurface">The surface.</param>
        /// <param name="type">The PathType</param>
        public void CreatePath(MCSurface currentSurface, string type)
        {
            // Only the types "ns" and "ds" are stored; any other type builds a path that is thrown
            // away at the end.
            DrawPath path = new DrawPath(type);
            if (currentSurface.BoundaryFlag)
            {
                boundaryUsed = true;
            }

            // The surface's boundary point manager must be current while edge points are resolved,
            // because boundary points are looked up through it. This call is paired with
            // ResetCurrentSurfaceTriangleMng after the loop.
            _drawArea.MCDMng.SetCurrentSurfaceTriangleMng(currentSurface.GetTriangleBoundaryPointManager());
            ArrayList boundaryList = currentSurface.GetEdgeLineList();
            // The surface's edge lines become an ordered list of point numbers. Points whose
            // coordinates cannot be read are left out of the outline.
            ArrayList edgePoints = DrawPath.GetPathPointsList(boundaryList);
            double easting = 0.0;
            double northing = 0.0;

            if(edgePoints != null && edgePoints.Count > 0)
            {
                foreach (uint ptno in edgePoints)
                {
                    if (mcData.GetTriangleCoordinate(ptno, ref easting, ref northing))
                    {
                        path.AddPathCoordinate(ptno, easting, northing);
                    }
                }
                // The first edge point is appended again, so the outline ends where it starts and
                // forms a closed ring for area and inside tests.
                uint ptnoI = (uint)edgePoints[0];
                if (mcData.GetTriangleCoordinate(ptnoI, ref easting, ref northing))
                {
                    path.AddPathCoordinate(ptnoI, easting, northing);
                }
            }

            _drawArea.MCDMng.ResetCurrentSurfaceTriangleMng();

            if (type == "ns")
            {
                PathNatural = path;
            }
            else if (type == "ds")
            {
                PathDesign = path;
            }
        }

        /// <summary>
        /// Returns the live list filled by the last Duplicates(surfaceName) call, not a copy.
        /// </summary>
        public ArrayList GetDuplicates()
        {
            return duplicateContourablePoints;
        }

        /// <summary>
        /// Returns an empty list when no merged outline exists, so callers can iterate without a
        /// null check.
        /// </summary>
        public ArrayList GetMergePathLines()
        {
            if (PathMerge != null)
            {
                return PathMerge.GetPathLines(_drawArea);
            }
            return (new ArrayList());
        }

        /// <summary>
        /// Recalculates the surface render data for merged volume results - this still applies ONLY to the TINs!
        /// </summary>
        /// <param name="pointsdata">The pointsdata set for the surface.</param>
        /// <param name="breakLinesSurface">The points and heights in the triangle point file for the surface</param>
        public void BuildBreakLinesSurface(ArrayList breakLinesData, ArrayList pointData, string surfaceName)
        {
            //_breakLinesData point numbers for the TIN list and surface name
            // add each line to breakline list from breakline data array - if the points exist in the point data
            if (_drawArea.TheLayers != null && pointData != null)
            {
                //For each Layer
                foreach (Layer lay in _drawArea.TheLayers)
                {
                    //If breakline
                    if (!lay.Deleted && lay.MCBreakline)
                    {
                        // For each line in the layer...
                        foreach (Entity e in lay.Items)
                        {
                            // Adds each plain, undeleted line on an undeleted breakline layer to
                            // breakLinesData when both its point numbers occur in pointData.
                            // ArrayList.BinarySearch needs pointData sorted ascending and holding
                            // the same boxed type that GetPointNo returns. Otherwise points can be
                            // missed, or the comparison can throw.
                            DrawLine line = e as DrawLine;
                            // The exact type test excludes classes derived from DrawLine, so only
                            // plain two-point lines become breaklines.
                            if (line != null && !line.Deleted && line.GetType() == typeof(DrawLine))  // Only Lines for now!
                            {
                                // Find the points on the line in the PointData
                                // Attempt to add to Break Lines Data
                                if (pointData.BinarySearch(line.GetPointNo(0)) > -1 && pointData.BinarySearch(line.GetPointNo(1)) > -1)
                                {
                                    // AddBreakLine drops zero-length, heightless and duplicate
                                    // lines, so repeated calls for the same surface do not grow
                                    // the list.
                                    AddBreakLine(breakLinesData, line.GetPointNo(0), line.GetPointNo(1), surfaceName);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the break lines job. Creating the jobs breakLinData binary search array based on the overall breaklines list.
        /// </summary>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        public bool BuildBreakLinesJob(ref int count)
        {
            // After minmax, fromeast and tonorth hold the lower and upper northing of line01.
            // det1, det2 and deto hold the side tests for each pair.
            double fromeast = 0;
            double tonorth = 0;
            int det1 = 0;
            int det2 = 0;
            int deto = 0;
            // Clears the selection first so that, on return, only the lines found crossing are
            // selected.
            _drawArea.LayerMng.UnSelectAll();

            if (_drawArea.TheLayers != null)
            {
                //For each Layer
                foreach (Layer lay in _drawArea.TheLayers)
                {
                    //If breakline
                    if (!lay.Deleted && lay.MCBreakline)
                    {
                        // For each line in the layer...
                        foreach (Entity e in lay.Items)
                        {
                            DrawLine line = e as DrawLine;
                            if (line != null && !line.Deleted && line.GetType() == typeof(DrawLine))  // Only Lines for now!
                            {
                                // A line enters breakLinesJob only if both ends have heights, it
                                // is not already present by coordinates, and both ends lie on one
                                // in-use surface.
                                AddBreaklineJob(line.GetPointNo(0), line.GetPointNo(1));
                            }
                        }
                    }
                }
            }

            if (breakLinesJob.Count > 0)
            {
                // The pair scan below stops once line02.freast reaches line01.toeast, so it
                // depends on the order duplicateCompare gives the list.
                breakLinesJob.Sort(new duplicateCompare());
            }

            count = 0;
            int tot1 = breakLinesJob.Count;
            ArrayList jobSurfaceData = _drawArea.MCDMng.GetJobSurfaces();
            //For each Surface in Job
            foreach (MCSurface surface in jobSurfaceData)
            {
                // Only test those that are also checked and shown
                if (surface.InUse)
                {
                    TriangleLine line01 = null;
                    TriangleLine line02 = null;

                    //Pairs of breaklines
                    int t1 = tot1 - 1;
                    // line01 is taken only from indexes below tot1 - 1, leaving at least one later
                    // entry as a possible partner; with fewer than two lines the outer loop does
                    // not run. seared counts how many same-surface lines were found for the
                    // current pair.
                    int seared = 0;  // Matching pair found
                    // Each pass of the outer loop moves t to the next line of the current surface.
                    // The inner loop then pairs that line01 with each later line of the same
                    // surface.
                    for (int t = 0; t < t1; )
                    {
                        seared = 0;
                        while (t < t1)
                        {
                            line01 = (TriangleLine)breakLinesJob[t++];  // Get a line
                            if (line01.surfaceName == surface.Name)
                            {
                                seared++;
                                break;
                            }
                        }
                        // No further line of this surface remains, so the scan for this surface
                        // ends.
                        if (seared == 0)
                        {
                            break;
                        }

                        // Define a min max range for the line01
                        minmax(line01.frnorth, line01.tonorth, ref fromeast, ref tonorth);

                        // The search for line02 starts just after line01, so each unordered pair
                        // is tested once. seared reaches 2 only when a same-surface partner
                        // exists.
                        int t2 = t;
                        while (t2 < tot1)
                        {
                            line02 = (TriangleLine)breakLinesJob[t2++];  // Get the next line
                            if (line02.surfaceName == surface.Name)
                            {
                                seared++;
                                break;
                            }
                        }

                        // Pairs are tested while line02 starts west of line01's end easting; once
                        // a partner starts at or east of it, the rest are skipped for this line01.
                        // Inside, line02 is rejected when both its northings are at or above
                        // line01's upper northing, or both at or below its lower northing.
                        while (seared == 2 && line01.toeast > line02.freast && !SurveyMaths.issamepoint(line01.toeast, line02.freast))
                        {
                            //If the lines are not the same - check their from/to points are not the same
                            if (line01.from == line02.from && line01.topt == line02.topt
                                || line01.topt == line02.from && line01.from == line02.topt)
                            {
                                // Two entries with the same end numbers, in either direction, end
                                // the scan for this line01 altogether, not only for this pair.
                                break;
                            }

                            // Min Max range test ****************************************
                            if (!(SurveyMaths.ispointgreaterthanorequalto(line02.frnorth, tonorth) && SurveyMaths.ispointgreaterthanorequalto(line02.tonorth, tonorth))
                                && !(SurveyMaths.ispointlessthanorequalto(line02.frnorth, fromeast) && SurveyMaths.ispointlessthanorequalto(line02.tonorth, fromeast)))
                            {
                                //***********************************************************

                                // Test if the line intersects with the list line (cross = 2)
                                det1 = SurveyMaths.det(line01.freast, line01.frnorth, line01.toeast, line01.tonorth, line02.freast, line02.frnorth);
                                det2 = SurveyMaths.det(line01.freast, line01.frnorth, line01.toeast, line01.tonorth, line02.toeast, line02.tonorth);
                                // If the side results for line02's two ends sum to zero, the same
                                // test is repeated with the roles swapped. Only pairs passing both
                                // go on to linesIntersectAndCross.
                                if (det1 + det2 == 0)
                                {
                                    deto = SurveyMaths.det(line02.freast, line02.frnorth, line02.toeast, line02.tonorth, line01.freast, line01.frnorth);
                                    det2 = SurveyMaths.det(line02.freast, line02.frnorth, line02.toeast, line02.tonorth, line01.toeast, line01.tonorth);
                                    if (deto + det2 == 0)
                                    {
                                        // Check if the two lines intersect one cross every other - we only what a very small number of intersections
                                        // near the end mattching 
                                        if (SurveyMaths.linesIntersectAndCross(line02.freast, line02.frnorth, line02.toeast, line02.tonorth,
                                                                    line01.freast, line01.frnorth, line01.toeast, line01.tonorth))
                                        {
                                            // A crossing pair is counted and both drawing lines
                                            // are selected. Each is looked up in both point orders
                                            // because the line may have been drawn in either
                                            // direction.
                                            count++;
                                            Entity line = _drawArea.LayerMng.FindEntity(line02.from, line02.topt, typeof(DrawLine));
                                            if (line == null)
                                            {
                                                line = _drawArea.LayerMng.FindEntity(line02.topt, line02.from, typeof(DrawLine));
                                            }
                                            if (line != null)
                                            {
                                                _drawArea.LayerMng.SelectObject(line);
                                            }
                                            line = _drawArea.LayerMng.FindEntity(line01.from, line01.topt, typeof(DrawLine));
                                            if (line == null)
                                            {
                                                line = _drawArea.LayerMng.FindEntity(line01.topt, line01.from, typeof(DrawLine));
                                            }
                                            if (line != null)
                                            {
                                                _drawArea.LayerMng.SelectObject(line);
                                            }
                                        }
                                    }
                                }
                            }

                            // Pairs level
                            if (t2 >= tot1)
                            {
                                // No later candidates remain for this line01, so the scan moves to
                                // the next line01.
                                break;
                            }

                            // Minor incr
                            while (t2 < tot1)
                            {
                                // Advances line02 to the next line of the same surface; the while
                                // condition above then decides whether to test it.
                                line02 = (TriangleLine)breakLinesJob[t2++];  // Get a line
                                if (line02.surfaceName == surface.Name)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // Returns true when no crossings were found. When crossings exist, the view is redrawn
            // so the selected lines show, and count gives the number of crossing pairs.
            int ret = (count > 0) ? 0 : 1;
            if (ret == 0)
            {
                // If crosses are found this leaves the line, selected to be deleted afterwards
                _drawArea.ReDrawAll();
            }
            return (ret != 0);
        }


        /// <summary>
        /// Defines and adds a breakline based on pointnumbers
        /// </summary>
        /// <param name="from">The from.</param>
        /// <param name="tono">The tono.</param>
        public void AddBreakLine(ArrayList breakLinesData, uint from, uint tono, string surfaceName)
        {
            // A line whose two ends have the same point number is ignored.
            if (from == tono)
            {
                return;
            }
            double fromeast = 0;
            double fromnorth = 0;
            double toeast = 0;
            double tonorth = 0;
            bool fromHeightSet = false;
            bool toHeightSet = false;

            // Both ends must resolve to coordinates with heights set; otherwise nothing is added.
            if (mcData.GetTriangleCoordinate(from, ref fromeast, ref fromnorth, ref fromHeightSet)
                && mcData.GetTriangleCoordinate(tono, ref toeast, ref tonorth, ref toHeightSet))
            {
                if (!fromHeightSet || !toHeightSet)
                {
                    return;
                }
                // Deniel Duplicates
                int i = 0;
                TriangleLine _line = null;

                // Linear duplicate check by coordinates in either direction, so two lines with
                // different point numbers at the same positions count as one. Each add costs one
                // pass over the list.
                for (i = 0; i < breakLinesData.Count; i++)
                {
                    _line = (TriangleLine)breakLinesData[i];
                    if (_line.IsSameFromPointCoords(fromeast, fromnorth) && _line.IsSameToPointCoords(toeast, tonorth) ||
                        _line.IsSameFromPointCoords(toeast, tonorth) && _line.IsSameToPointCoords(fromeast, fromnorth))
                    {
                        return;
                    }
                }

                // The new line keeps the given point numbers and the coordinates just read, tagged
                // with surfaceName.
                TriangleLine _newline = new TriangleLine(from, tono, fromeast, fromnorth, toeast, tonorth, surfaceName);
                breakLinesData.Add(_newline);
            }
        }

        /// <summary>
        /// Defines and adds a breakline based on pointnumbers
        /// </summary>
        /// <param name="from">The from.</param>
        /// <param name="tono">The tono.</param>
        public void AddBreaklineJob(uint from, uint tono)
        {
            // Runs the same checks as AddBreakLine, but against breakLinesJob, and then searches
            // for the owning surface.
            if (from == tono)
            {
                return;
            }

            double fromeast = 0;
            double fromnorth = 0;
            double toeast = 0;
            double tonorth = 0;
            bool fromHeightSet = false;
            bool toHeightSet = false;

            if (mcData.GetTriangleCoordinate(from, ref fromeast, ref fromnorth, ref fromHeightSet)
                && mcData.GetTriangleCoordinate(tono, ref toeast, ref tonorth, ref toHeightSet))
            {
                if (!fromHeightSet || !toHeightSet)
                {
                    return;
                }

                // Deniel Duplicates
                int i = 0;
                TriangleLine _line = null;

                for (i = 0; i < breakLinesJob.Count; i++)
                {
                    _line = (TriangleLine)breakLinesJob[i];
                    if (_line.IsSameFromPointCoords(fromeast, fromnorth) && _line.IsSameToPointCoords(toeast, tonorth) ||
                        _line.IsSameFromPointCoords(toeast, tonorth) && _line.IsSameToPointCoords(fromeast, fromnorth))
                    {
                        return;
                    }
                }
                // The line is tagged with the first in-use surface whose triangle points contain
                // both ends; BinarySearch assumes that list is sorted. If no surface holds both
                // ends, the line is dropped.
                string surfaceName = null;
                ArrayList jobSurfaceData = _drawArea.MCDMng.GetJobSurfaces();
                //For each Surface in Job
                foreach (MCSurface surface in jobSurfaceData)
                {
                    // Only test those that are also checked and shown
                    if (surface.InUse)
                    {
                        ArrayList points = surface.GetTrianglePoints();
                        if (points.BinarySearch(from) > -1 && points.BinarySearch(tono) > -1)
                        {
                            surfaceName = surface.Name;
                            break;
                        }
                    }
                }

                if (!String.IsNullOrEmpty(surfaceName))
                {
                    breakLinesJob.Add(new TriangleLine(from, tono, fromeast, fromnorth, toeast, tonorth, surfaceName));
                }
            }
        }

        /// <summary>
        /// Duplicates the breaklines for the surface data in order to be sent to the external for render.
        /// MC_TriangleServer.loadTriangleData();
        /// MC_TriangleServer.loadTriangleDataHeights() ;
        /// </summary>
        /// <param name="pointsdata">The pointsdata set for the surface.</param>
        /// <param name="breakLinesSurface">The points and heights in the triangle point file for the surface</param>
        public void DuplicateBreaklines(ArrayList pointsdata, ArrayList breakLinesSurface, string surfaceName)
        {
            // For each job breakline, the surface points are scanned once. fromEasting and
            // toNorthing record that the line's own numbers exist in this surface. fromPtNo and
            // toPtNo record a surface point with a different number at the same coordinates.
            // Because of the else-if chain, a point matched by number is not also tested by
            // coordinates.
            int count = breakLinesJob.Count;
            TriangleLine breakLine;
            for (int i = 0; i < count; i++)
            {
                bool fromEasting = false;
                bool toNorthing = false;
                uint fromPtNo = 0;
                uint toPtNo = 0;
                breakLine = (TriangleLine)breakLinesJob[i];
                for (int j = 0; j < pointsdata.Count; j++)
                {
                    TrianglePoint point = (TrianglePoint)pointsdata[j];
                    if (breakLine.from == point.num)
                    {
                        fromEasting = true;
                    }
                    else if (breakLine.topt == point.num)
                    {
                        toNorthing = true;
                    }
                    else if (breakLine.IsSameFromPointCoords(point.x, point.y))
                    {
                        fromPtNo = point.num;
                    }
                    else if (breakLine.IsSameToPointCoords(point.x, point.y))
                    {
                        toPtNo = point.num;
                    }
                }

                // Make a new breaklinejob
                if (!fromEasting || !toNorthing)
                {
                    double fromeast = 0;
                    double fromnorth = 0;
                    double toeast = 0;
                    double tonorth = 0;

                    uint from = 0;
                    uint tono = 0;

                    if (fromPtNo != 0 && toPtNo != 0)
                    {
                        // new coords for the one BreakLine
                        from = fromPtNo;
                        mcData.GetTriangleCoordinate(fromPtNo, ref fromeast, ref fromnorth);
                        tono = toPtNo;
                        mcData.GetTriangleCoordinate(toPtNo, ref toeast, ref tonorth);
                    }
                    else if (fromPtNo != 0)
                    {
                        // new coords for the one BreakLine
                        from = fromPtNo;
                        mcData.GetTriangleCoordinate(fromPtNo, ref fromeast, ref fromnorth);

                        // When only the start is matched by coordinates, the other end is topt if
                        // that number is in the surface, and from otherwise.
                        if (toNorthing)
                        {
                            tono = breakLine.topt;
                            mcData.GetTriangleCoordinate(breakLine.topt, ref toeast, ref tonorth);
                        }
                        else
                        {
                            tono = breakLine.from;
                            mcData.GetTriangleCoordinate(breakLine.from, ref toeast, ref tonorth);
                        }
                    }
                    else if (toPtNo != 0)
                    {
                        // When only the end is matched by coordinates, the start is topt if that
                        // number is in the surface, and from otherwise.
                        if (toNorthing)
                        {
                            from = breakLine.topt;
                            mcData.GetTriangleCoordinate(breakLine.topt, ref fromeast, ref fromnorth);
                        }
                        else
                        {
                            from = breakLine.from;
                            mcData.GetTriangleCoordinate(breakLine.from, ref fromeast, ref fromnorth);
                        }
                        tono = toPtNo;
                        mcData.GetTriangleCoordinate(toPtNo, ref toeast, ref tonorth);
                    }

                    // Point number 0 marks an end that could not be resolved, so a line is added
                    // only when both ends were found. Heights are not checked here, unlike in
                    // AddBreakLine.
                    if (from != 0 && tono != 0)
                    {
                        breakLinesSurface.Add(new TriangleLine(from, tono, fromeast, fromnorth, toeast, tonorth, surfaceName));
                    }
                }
            }
        }


        //----------------------------------------------------------------------------------------------------
        // SURFACE EDIT STUFF                                                                                 -
        //----------------------------------------------------------------------------------------------------

        /// <summary>
        /// Duplicateses the contourable points in the the surface point layers.
        /// </summary>
        /// <returns>If no duplicates found</returns>
        public bool Duplicates()
        {
            // Checks each in-use surface in turn and stops at the first one reporting a duplicate,
            // so the result is true when an in-use surface has one. A surface not in use leaves
            // the previous value unchanged.
            bool error = false;
            ArrayList jobSurfaceData = _drawArea.MCDMng.GetJobSurfacesReadOnly();
            foreach (MCSurface surface in jobSurfaceData)
            {
                // Only do those that are also checked and shown
                if (surface.InUse)
                {
                    // Each call reloads duplicateContourablePoints, so after the loop it holds the
                    // points of the last surface checked.
                    error = Duplicates(surface.Name);
                }
                if (error)
                {
                    break;
                }
            }
            return error;
        }

        /// <summary>
        /// Duplicateses the contourable points in the the surface point layers.
        /// </summary>
        /// <returns>If no duplicates found</returns>
        public bool Duplicates(string surfaceName)
        {
            bool error = false;
            // Entries are compared by GetString(index), with index fixed at 4.
            int index = 4;

            // Cleared before refilling so points from an earlier surface are not mixed in.
            duplicateContourablePoints.Clear();
            _drawArea.MCDMng.GetDuplicateContourablePoints(ref duplicateContourablePoints, surfaceName);
            // Sort the duplic array list for easy searching
            if (duplicateContourablePoints.Count > 1)
            {
                // The neighbour test below finds equal keys only if the sort places them next to
                // each other. A true result means a duplicate key was found; an empty or
                // single-entry list returns false.
                duplicateContourablePoints.Sort(new duplicateCompare());
            }
            for (int i = 1; i < duplicateContourablePoints.Count; i++)
            {
                duplic d2 = (duplic)duplicateContourablePoints[i - 1];
                duplic d1 = (duplic)duplicateContourablePoints[i];
                if (d2.GetString(index) == d1.GetString(index))
                {
                    error = true;
                    break;
                }
            }
            return error;
        }
        /// <summary>
        /// Volumes the calc01 surfaces.
        /// </summary>
        /// <param name="VertexEdgeexList">The vertex edgeex list.</param>
        /// <param name="results">The results.</param>
        /// <returns></returns>
        public bool VolumeCalc01(ArrayList VertexEdgeexList, string[] results, string surfaceName, string surfaceData)
        {
            // error is never set below, so the method returns false in every case. results needs
            // at least three entries.
            bool error = false;
            double e = 0;
            double n = 0;
            double e01 = 0;
            double n01 = 0;
            double e02 = 0;
            double n02 = 0;
            float h = 0;
            float h01 = 0;
            float h02 = 0;
            double plen = 0;
            double dist = 0;
            double zoff = 0;
            double ee = 0;
            double nn = 0;
            double avgdist = 0;
            double volume = 0;
            double volumen = 0;

            foreach (VertexEdge ve in VertexEdgeexList)
            {
                if (!ve.IsValid())
                {
                    continue;
                }

                // Skips any triangle with a vertex that cannot be read or a height equal to the
                // null-height marker.
                if (!mcData.GetTriangleCoordinate(ve.v[0], ref e, ref n, ref h, false)
                    || !mcData.GetTriangleCoordinate(ve.v[1], ref e01, ref n01, ref h01, false)
                    || !mcData.GetTriangleCoordinate(ve.v[2], ref e02, ref n02, ref h02, false)
                    || SurveyMaths.issamepoint(h, App.PgmSet.NULLHeightWorld)
                    || SurveyMaths.issamepoint(h01, App.PgmSet.NULLHeightWorld)
                    || SurveyMaths.issamepoint(h02, App.PgmSet.NULLHeightWorld))
                {
                    continue;
                }

                // Squared length of the base edge v0–v1. A zero base leaves no line to measure the
                // perpendicular from, so the triangle is skipped.
                plen = (e01 - e) * (e01 - e) + (n01 - n) * (n01 - n);
                if (SurveyMaths.iszero(plen))
                {
                    continue;
                }
                plen = Math.Sqrt(plen);
                // line_formula gives the base line's coefficients and perp_offset gives v2's
                // distance from it, so plen × dist / 2 is the plan area. Example with no unit
                // conversion: v0 (0,0) h 3, v1 (4,0) h 3, v2 (0,3) h 6. Then plen is 4, dist 3,
                // area 6, and volume 6 × (3 + 3 + 6) / 3 = 24.
                zoff = SurveyMaths.line_formula(e, n, e01, n01, ref ee, ref nn);
                dist = (float)Math.Abs(SurveyMaths.perp_offset(ee, nn, zoff, e02, n02));
                avgdist = (App.PgmSet.ConvertDistanceToUser(plen) * App.PgmSet.ConvertDistanceToUser(dist) / 2.0);
                // volumen sums the plan areas, and volume sums each area times the mean vertex
                // height. Both are converted to user distance units before summing.
                volumen += avgdist;
                volume += (avgdist) * App.PgmSet.ConvertDistanceToUser(h + h01 + h02) / 3.0;

            }

            // results[0] names the surface, results[1] holds the volume and results[2] the plan
            // area, each followed by its unit text.
            results[0] = String.Format(PDN_Resources.GetString("Volume.Results.Line05"), (surfaceName + " (" + surfaceData + ")"));
            results[1] = String.Format(PDN_Resources.GetString("Volume.Results.Line10"), App.PgmSet.AreaText(volume) + " " + _drawArea.NameMng.GetNameString("Units.Volume." + App.PgmSet.DistanceUnitTextKey));
            results[2] = String.Format(PDN_Resources.GetString("Volume.Results.Line20"), App.PgmSet.AreaText(volumen) + " " + _drawArea.NameMng.GetNameString("Units.Area." + App.PgmSet.DistanceUnitTextKey));

            return error;
        }

        /// <summary>
        /// Deletes points from the vol_arraylist for volumes calc if only in one triangle.
        /// </summary>
        /// <param name="VertexEdgeexList">The vertex edgeex list.</param>
        /// <param name="volpoints">The volume points list.</param>
        public void RemoveVolumePoints(ArrayList VertexEdgeexList, ArrayList volpoints)
        {
            // Keeps a point only if some valid triangle contains it; erased is set when such a
            // triangle is found. Example: volpoints [3, 7, 9] with triangles using only 3 and 9
            // becomes [3, 9].
            if (VertexEdgeexList.Count > 0 && volpoints.Count > 0)
            {
                for (int j = 0; j < volpoints.Count; j++)
                {
                    bool erased = false;
                    for (int i = 0; i < VertexEdgeexList.Count; i++)
                    {
                        VertexEdge vv = (VertexEdge)VertexEdgeexList[i];
                        if (!vv.IsValid())
                        {
                            continue;
                        }

                        if (vv.Contains((uint)volpoints[j]))
                        {
                            erased = true;
                            break;
                        }
                    }
                    if (!erased)
                    {
                        // Stepping j back after RemoveAt makes the entry that moved into slot j
                        // get tested as well.
                        volpoints.RemoveAt(j);
                        j--;
                    }
                }
            }
        }

        /// <summary>
        /// Merges the points from the boundary vollist for volumes calc
        /// </summary>
        /// <param name="boundary">The boundary.</param>
        /// <param name="volpoints">The volume points list.</param>
        public void MergeVolumePoints(Dictionary<uint, TrianglePointHeight> boundary, ArrayList volpoints)
        {
            // With an empty boundary, volpoints is left exactly as it was, without sorting.
            if (boundary.Count > 0)
            {
                foreach (uint key in boundary.Keys)
                {
                    // The point number comes from each entry's num, not from the dictionary key.
                    volpoints.Add(boundary[key].num);
                }

                // Sorting brings equal numbers together so one pass removes the repeats. Example:
                // [9, 5] plus boundary numbers 9 and 12 gives [5, 9, 9, 12] and then [5, 9, 12].
                // The sort needs every entry to be a uint.
                if (volpoints.Count > 1)
                {
                    // Sort volpoints and delete dups
                    volpoints.Sort();
                    for (int i = 0; i < volpoints.Count - 1; i++)
                    {
                        unchecked
                        {
                            if ((uint)volpoints[i] == (uint)volpoints[i + 1])
                            {
                                // delete the second one and move back up to make sure
                                volpoints.RemoveAt(i + 1);
                                // Stepping i back re-compares the same position, so three equal
                                // entries in a row collapse to one.
                                i--;
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Command_M0s the merge.
        /// </summary>
        /// <param name="surfaceNs">The two surfaces to merge.</param>
        /// <param name="surfaceDs">The surface design.</param>
        /// <param name="volume">if set to <c>true</c> [volume].</param>
        /// <param name="results">The results.</param>
        public string[] MergeSurfaces(MCSurface surfaceNs, MCSurface surfaceDs, bool volume, SurfaceMergeTypes mergeType)
        {
            // Collects design point numbers that fall outside the natural surface and are MC
            // points; they are listed in the returned messages.
            ArrayList erasedList = new ArrayList();
            // MergeVolumePoints and RemoveVolumePoints change these lists in place below.
            ArrayList mergePointsNs = surfaceNs.GetTrianglePoints();  // Make copy if pointsdata
            ArrayList mergePointsDs = surfaceDs.GetTrianglePoints();  // Make copy if pointsdata
            ArrayList mergeEvsNs = surfaceNs.GetTriangleEdgeVertexList();
            ArrayList mergeEvsDs = surfaceDs.GetTriangleEdgeVertexList();

            Dictionary<uint, TrianglePointHeight> boundaryNs = surfaceNs.GetTriangleBoundaryPoints();
            Dictionary<uint, TrianglePointHeight> boundaryDs = surfaceDs.GetTriangleBoundaryPoints();

            MergeVolumePoints(boundaryNs, mergePointsNs); // Merges the boundary points into the mergepointsns
            MergeVolumePoints(boundaryDs, mergePointsDs);// Merges the boundary points into the mergepointsds
            // Only a design surface with a boundary has its points cut back to those used by its
            // valid triangles.
            if (surfaceDs.IsBoundarySet())
            {
                RemoveVolumePoints(mergeEvsDs, mergePointsDs);
            }

            // maxheightdiffs holds easting, northing and the largest absolute height difference
            // found. The difference starts below any real value, so the first valid pair replaces
            // it. If no pair is found, the message reports the start values.
            double[] maxheightdiffs = new double[3];
            maxheightdiffs[2] = -9999999.0;
            double easting = 0;
            double northing = 0;
            uint intersectpt = 0;

            // Assign Ns as read for the surface terrain
            mcData.CurrentSurfaceTriangleMng = surfaceNs.GetTriangleBoundaryPointManager();

            // The natural surface's manager is current here, so its coordinates and boundary
            // heights are read through it.
            foreach (uint ptno in mergePointsNs)
            {
                float heightNs = 0;
                if (!mcData.GetTriangleCoordinate(ptno, ref easting, ref northing, ref heightNs, false))
                {
                    continue;
                }
                bool addpoint = false;
                // Natural points that are also boundary points take the heightDs value stored in
                // their boundary entry.
                if (boundaryNs.ContainsKey(ptno))
                {
                    heightNs = boundaryNs[ptno].heightDs;
                }
                // Reads the design height at the same position. intersectpt receives the design
                // point number when the position matches a design vertex, and 0 otherwise.
                float heightDs = GetPointHeightFromDTM(surfaceDs, easting, northing, ref intersectpt, false);

                // get the difference in heights and store on the fly
                if (!SurveyMaths.issamepoint(heightDs, App.PgmSet.NULLHeightWorld) && !SurveyMaths.issamepoint(heightNs, App.PgmSet.NULLHeightWorld))
                {
                    double d = Math.Abs(heightNs - heightDs);
                    if (maxheightdiffs[2] < d)
                    {
                        maxheightdiffs[2] = d;
                        maxheightdiffs[0] = easting;
                        maxheightdiffs[1] = northing;
                    }
                }

                // A shear merge keeps a natural point where the design has a height, or keeps
                // every natural point when volume is false. Other merge types keep it where the
                // design has no height or the two heights agree, so natural points with
                // disagreeing heights are dropped.
                if (mergeType == SurfaceMergeTypes.MergeShearBoundary)
                {
                    if (!SurveyMaths.issamepoint(heightDs, App.PgmSet.NULLHeightWorld) || !volume)
                    {
                        // Adds a point if its NS and not in Ds or is not a volume
                        _drawArea.MCDMng.AddTrianglePoint(ptno);
                        addpoint = true;
                    }
                }
                else if (SurveyMaths.issamepoint(heightDs, App.PgmSet.NULLHeightWorld) || SurveyMaths.issamepoint(heightDs, heightNs))
                {
                    // for fill - if the point exists in Ds and they are the same or null in NS or it not NULL in both
                    // then this add this point
                    addpoint = true;
                    _drawArea.MCDMng.AddTrianglePoint(ptno);
                }
                TrianglePointHeight tph;
                // In shear mode each kept point also gets a merged height record. Where the design
                // height is null, the natural height stands in for it.
                if (mergeType == SurfaceMergeTypes.MergeShearBoundary & addpoint)
                {
                    tph = new TrianglePointHeight(ptno, easting, northing, heightNs, SurveyMaths.issamepoint(heightDs, App.PgmSet.NULLHeightWorld) ? heightNs : heightDs);
                    mcData.AddMergedTrianglePointHeight(tph);
                }
            }

            // Assign Ds as read for the surface terrain
            mcData.CurrentSurfaceTriangleMng = surfaceDs.GetTriangleBoundaryPointManager();
            // The design surface's manager is now current while its points are read.
            foreach (uint ptno in mergePointsDs)
            {
                float heightDs = 0;
                if (!mcData.GetTriangleCoordinate(ptno, ref easting, ref northing, ref heightDs, false))
                {
                    continue;
                }
                if (boundaryDs.ContainsKey(ptno))
                {
                    heightDs = boundaryDs[ptno].heightDs;
                }
                // A blend merge adds every design point without comparing heights.
                if (mergeType == SurfaceMergeTypes.MergeBlendBoundary)
                {
                    // Just add the rest
                    _drawArea.MCDMng.AddTrianglePoint(ptno);
                    continue;
                }
                float heightNs = GetPointHeightFromDTM(surfaceNs, easting, northing, ref intersectpt, true);
                // A design point is added unless it lies on a natural vertex with the same height.
                if (intersectpt == 0 || !SurveyMaths.issamepoint(heightNs, heightDs))
                {
                    double d;
                    // get the difference in heights and store on the fly
                    if (!SurveyMaths.issamepoint(heightNs, App.PgmSet.NULLHeightWorld) && !SurveyMaths.issamepoint(heightDs, App.PgmSet.NULLHeightWorld))
                    {
                        d = Math.Abs(heightDs - heightNs);
                        if (maxheightdiffs[2] < d)
                        {
                            maxheightdiffs[2] = d;
                            maxheightdiffs[0] = easting;
                            maxheightdiffs[1] = northing;
                        }
                    }

                    // A null natural height means the design point lies outside the natural
                    // triangles; MC points in that position are reported.
                    if (SurveyMaths.issamepoint(heightNs, App.PgmSet.NULLHeightWorld))
                    {
                        if (mcData.IsMCPoint(ptno))
                        {
                            erasedList.Add(ptno);
                        }
                    }
                    _drawArea.MCDMng.AddTrianglePoint(ptno);

                    TrianglePointHeight tph = new TrianglePointHeight(ptno, easting, northing, heightNs, heightDs);
                    mcData.AddMergedTrianglePointHeight(tph);
                }
            }

            // Spare Renumber Pts
            SortedList<uint, uint> replacements = _drawArea.MCDMng.RemoveMergeDuplicateTrianglePoints();
            uint oldpt;
            uint newpt;
            // RemoveMergeDuplicateTrianglePoints maps removed numbers to kept ones. Both triangle
            // lists are renamed so their triangles keep pointing at surviving points. Each mapping
            // costs one pass over both lists.
            foreach (uint key in replacements.Keys)
            {
                oldpt = key;
                newpt = replacements[key];
                for (int i = 0; i < mergeEvsDs.Count; i++)
                {
                    VertexEdge ve = (VertexEdge)mergeEvsDs[i];
                    ve.RenamePoint(oldpt, newpt);
                }
                for (int i = 0; i < mergeEvsNs.Count; i++)
                {
                    VertexEdge ve = (VertexEdge)mergeEvsNs[i];
                    ve.RenamePoint(oldpt, newpt);
                }
            }

            // Reset so later reads do not go through a single surface's manager.
            mcData.CurrentSurfaceTriangleMng = null;

            // Messages
            string[] results = null;
            int i_ = 0;
            if (erasedList.Count > 0)
            {
                // Without reported points, exactly three lines are written. With n points the
                // lines used are 3 + 2 + n/6 (integer) + 1 + 2, which n + 8 always covers; unused
                // entries remain null.
                results = new string[erasedList.Count + 8];
            }
            else
            {
                results = new string[3];
            }
            string HeightMismatch = @PDN_Resources.GetString("Volume.Results.Line300");
            results[i_++] = ".";

            // EastFirst decides whether easting or northing is printed first in the
            // height-mismatch line.
            if (App.PgmSet.EastFirst)
            {
                results[i_++] = String.Format(HeightMismatch, App.PgmSet.DistanceText(maxheightdiffs[2]), App.PgmSet.CoordinateText(maxheightdiffs[0]), App.PgmSet.CoordinateText(maxheightdiffs[1]));
            }
            else
            {
                results[i_++] = String.Format(HeightMismatch, App.PgmSet.DistanceText(maxheightdiffs[2]), App.PgmSet.CoordinateText(maxheightdiffs[1]), App.PgmSet.CoordinateText(maxheightdiffs[0]));
            }

            results[i_++] = ".";

            if (erasedList.Count > 0)
            {
                results[i_++] = PDN_Resources.GetString("Volume.BadResults.100");
                results[i_++] = ".";
                StringBuilder builder = new StringBuilder();
                int c = 0;
                // Point numbers are written six per line, and the sixth number in a group flushes
                // the line without a trailing comma. Example: seven numbers give "1, 2, 3, 4, 5,
                // 6" and then "7, " from the final flush. A multiple of six leaves an empty final
                // line.
                foreach (uint id in erasedList)
                {
                    builder.Append(id.ToString());
                    c++;
                    if (c > 5)
                    {
                        results[i_++] = builder.ToString();
                        builder.Length = 0;
                        c = 0;
                    }
                    else
                    {
                        builder.Append(", ");
                    }
                }
                results[i_++] = builder.ToString();
                builder.Length = 0;

                results[i_++] = ".";
                results[i_++] = PDN_Resources.GetString("Volume.BadResults.150");
            }


            // A shear merge for a volume then trims the merged point list to the area where both
            // surfaces apply.
            if (mergeType == SurfaceMergeTypes.MergeShearBoundary && volume)
            {
                // Clean the results of any mergepoint that are outside the boundaryNs and still null
                ArrayList removelist = new ArrayList();
                // Points are removed from the list that GetTrianglePoints returns. Design boundary
                // points stay; a point goes when it is not on a design vertex and the design has
                // no height there.
                ArrayList msPoints = _drawArea.MCDMng.GetTrianglePoints();
                foreach (uint ptno in msPoints)
                {
                    if (!mcData.GetTriangleCoordinate(ptno, ref easting, ref northing))
                    {
                        // just in case
                        continue;
                    }
                    if (boundaryDs.ContainsKey(ptno))
                    {
                        continue;
                    }
                    float heightDs = GetPointHeightFromDTM(surfaceDs, easting, northing, ref intersectpt, false);
                    if (intersectpt != 0 || !SurveyMaths.issamepoint(heightDs, App.PgmSet.NULLHeightWorld))
                    {
                        continue;
                    }
                    removelist.Add(ptno);
                }
                // If we have no triangle points
                foreach (uint id in removelist)
                {
                    // Removal runs after the scan because foreach does not allow the list to
                    // change while it is being enumerated.
                    msPoints.Remove(id);
                }
                removelist.Clear();

                // Trims further by each surface's boundary layer and then by the merged outline. A
                // null PathMerge makes that last call return without change.
                if (surfaceNs.IsBoundarySet())
                {
                    RemovePointsOutsideABoundary(surfaceNs, msPoints);
                }
                if (surfaceDs.IsBoundarySet())
                {
                    RemovePointsOutsideABoundary(surfaceDs, msPoints);
                }
                RemovePointsOutsideABoundary(PathMerge, msPoints);

                //------------------------------------------------------------------
                // Below is experimental stuff - Perimeter points for Blend surface
                //------------------------------------------------------------------

                uint newPtNo = _drawArea.MCDMng.GetNextNewTrianglePointNumber();
                double x = 0; double y = 0;
                TrianglePointHeight [] tph1 = new TrianglePointHeight[3];
                TrianglePointHeight [] tph2 = new TrianglePointHeight[3];

                // for each ds triangle
                for (int i = 0; i < mergeEvsDs.Count; i++)
                {
                    // Every valid design triangle edge is tested against every valid natural
                    // triangle edge, so the work grows with the product of the two triangle
                    // counts.
                    VertexEdge vv = (VertexEdge)mergeEvsDs[i];
                    if (!vv.IsValid())
                    {
                        continue;
                    }
                    tph1[0] = _drawArea.MCDMng.GetTrianglePointHeight(vv.v[0]);
                    tph1[1] = _drawArea.MCDMng.GetTrianglePointHeight(vv.v[1]);
                    tph1[2] = _drawArea.MCDMng.GetTrianglePointHeight(vv.v[2]);
                    if (tph1[0] == null || tph1[1] == null || tph1[2] == null)
                    {
                        continue;
                    }

                    // for each point in ds triangle
                    for (int j = 0; j < 3; j++)
                    {
                        int j1 = j;
                        // j2 wraps so the third edge runs from vertex 2 back to vertex 0.
                        int j2 = (j + 1) % 3;

                        // for each ns triangle
                        for (int k = 0; k < mergeEvsNs.Count; k++)
                        {
                            VertexEdge ve = (VertexEdge)mergeEvsNs[k];
                            if (!ve.IsValid())
                            {
                                continue;
                            }
                            tph2[0] = _drawArea.MCDMng.GetTrianglePointHeight(ve.v[0]);
                            tph2[1] = _drawArea.MCDMng.GetTrianglePointHeight(ve.v[1]);
                            tph2[2] = _drawArea.MCDMng.GetTrianglePointHeight(ve.v[2]);
                            if (tph2[0] == null || tph2[1] == null || tph2[2] == null)
                            {
                                continue;
                            }

                            // for each point in ns triangle
                            for (int l = 0; l < 3; l++)
                            {
                                // l2 wraps the same way. Edges sharing an end position are skipped
                                // below, since their meeting point is an existing vertex.
                                int l1 = l;
                                int l2 = (l + 1) % 3;

                                // We have an ns and ds triangle line combinations (no duplicate points)
                                // Then test for line intersection with
                                if (SurveyMaths.issamepoint(tph1[j1].x, tph2[l1].x) && SurveyMaths.issamepoint(tph1[j1].y, tph2[l1].y))
                                {
                                    continue;
                                }
                                if (SurveyMaths.issamepoint(tph1[j2].x, tph2[l2].x) && SurveyMaths.issamepoint(tph1[j2].y, tph2[l2].y))
                                {
                                    continue;
                                }
                                if (SurveyMaths.issamepoint(tph1[j1].x, tph2[l2].x) && SurveyMaths.issamepoint(tph1[j1].y, tph2[l2].y))
                                {
                                    continue;
                                }
                                if (SurveyMaths.issamepoint(tph1[j2].x, tph2[l1].x) && SurveyMaths.issamepoint(tph1[j2].y, tph2[l1].y))
                                {
                                    continue;
                                }

                                if (SurveyMaths.linesIntersect(tph1[j1].x, tph1[j1].y, tph1[j2].x, tph1[j2].y,
                                                tph2[l1].x, tph2[l1].y, tph2[l2].x, tph2[l2].y,
                                                ref x, ref y, true, false, false))
                                {
                                    // At the crossing, the design height is interpolated along the
                                    // design edge and the natural height along the natural edge.
                                    // Example: design edge from (0,0) with heightDs 10 to (10,0)
                                    // with heightDs 20, crossed at (4,0). Then leg1 is 10, bodt 4,
                                    // slope 1, and heightDs 14. A zero-length edge leaves that
                                    // height at 0.
                                    double slp = 0; double leg1 = 0; double leg2 = 0;
                                    float heightNs = 0f; float heightDs = 0f;
                                    double bodt = 0;

                                    // Use the longest side for lenth and heights 01 - 02
                                    SurveyMaths.polar(tph1[j2].x - tph1[j1].x, tph1[j2].y - tph1[j1].y, ref slp, ref leg1);
                                    SurveyMaths.polar(tph1[j1].x - x, tph1[j1].y - y, ref slp, ref bodt);
                                    if (!SurveyMaths.iszero(leg1))
                                    {
                                        slp = (tph1[j2].heightDs - tph1[j1].heightDs) / leg1;
                                        heightDs = tph1[j1].heightDs + (float)(slp * bodt);
                                    }

                                    SurveyMaths.polar(tph2[l2].x - tph2[l1].x, tph2[l2].y - tph2[l1].y, ref slp, ref leg2);
                                    SurveyMaths.polar(tph2[l1].x - x, tph2[l1].y - y, ref slp, ref bodt);
                                    if (!SurveyMaths.iszero(leg2))
                                    {
                                        slp = (tph2[l2].heightNs - tph2[l1].heightNs) / leg2;
                                        heightNs = tph2[l1].heightNs + (float)(slp * bodt);
                                    }

                                    // If u already have a point there - use that point number 
                                    uint pointNo = _drawArea.MCDMng.FindMergedTrianglePoint(x, y);
                                    // An existing merged point at the same position keeps its
                                    // number. Otherwise the next new number, counted upward from
                                    // GetNextNewTrianglePointNumber, is used and the counter
                                    // advances.
                                    if (pointNo == 0)
                                    {
                                        pointNo = newPtNo;
                                        _drawArea.MCDMng.AddTrianglePoint(newPtNo);
                                        newPtNo++;
                                    }

                                    TrianglePointHeight tph = new TrianglePointHeight(pointNo, x, y, heightNs, heightDs);
                                    _drawArea.mcd.AddMergedTrianglePointHeight(tph);
                                }
                            }
                        }
                    }
                }

            }

            int count = 0;
            // Breaklines are collected and checked for crossings over all in-use surfaces; the
            // result and count are not used here.
            BuildBreakLinesJob(ref count);

            // With no manager current, the merged point set is triangulated next with no surface
            // name. It is clipped by the design boundary only in a volume run where the design has
            // a boundary.
            mcData.CurrentSurfaceTriangleMng = null;

            // BUild and Delaun the network
            BuildContours(null, volume && surfaceDs.IsBoundarySet() ? surfaceDs.BoundaryData : null);

            if (mergeType == SurfaceMergeTypes.MergeBlendBoundary)
            {
                // A blend merge marks breaklines whose ends are not both merged points as skipped.
                MarkInvalidBreaklines(_drawArea.MCDMng.GetTrianglePoints(null));
            }

            StringBuilder pathwayMsg = new StringBuilder();
            // The pathway message is not returned to the caller.
            triList.Pathway(mcData, null, breakLinesJob, pathwayMsg);

            mcData.CurrentSurfaceTriangleMng = null;

            // Removes triangles outside the design boundary from the merged triangle list.
            if (surfaceDs.IsBoundarySet())
            {
                VectorPathBase vp = GetBoundaryPath(_drawArea, surfaceDs.BoundaryData);
                if (vp != null)
                {
                    triList.SetList(mcData.GetTriangleEdgeVertexList());
                    triList.RemoveTrianglesOutsidePath(mcData, vp, true);
                }
            }
            return results;
        }

        /// <summary>
        /// Creates the volume TIN
        /// </summary>
        /// <param name="surfaceAA">The natural surface.</param>
        /// <param name="surfaceBB">The new surface.</param>
        public void CreateVolumeBreaklines(MCSurface surfaceAA, MCSurface surfaceBB)
        {
            // For each edge of each natural triangle, collects the new volume points (those not in
            // the file) that lie on that edge, together with the edge's own surface points. These
            // are then joined in order into breaklines through AddBreaklineJob.
            ArrayList triangleEvs = surfaceAA.GetTriangleEdgeVertexList();
            ArrayList evsBB = surfaceBB.GetTriangleEdgeVertexList();
            // build line cross array here
            ArrayList bbperpoint = new ArrayList();
            // Get new points
            Dictionary<uint, TrianglePointHeight> points = _drawArea.MCDMng.GetTriangleVolumePoints();

            TrianglePointHeight[] tph = new TrianglePointHeight[3];
            MCfilept[] pt = new MCfilept[3];

            // For each existing NS triangle
            for (int i = 0; i < triangleEvs.Count; i++)
            {
                VertexEdge ve = (VertexEdge)triangleEvs[i];
                if (!ve.IsValid())
                {
                    continue;
                }

                // Skips triangles with a vertex missing from the file.
                pt[0] = _drawArea.mcd.GetFilePoint(ve.v[0]);
                pt[1] = _drawArea.mcd.GetFilePoint(ve.v[1]);
                pt[2] = _drawArea.mcd.GetFilePoint(ve.v[2]);

                if (pt[0] == null)
                {
                    continue;
                }
                if (pt[1] == null)
                {
                    continue;
                }
                if (pt[2] == null)
                {
                    continue;
                }

                // For each pair in triangle
                for (int j = 0; j < 3; j++)
                {
                    int p1 = j;
                    // p2 wraps so the three edges are 0–1, 1–2 and 2–0.
                    int p2 = (j + 1) % 3;
                    if (bbperpoint.Count > 0)
                    {
                        bbperpoint.Clear();
                    }

                    // For each NewVolumePoint
                    foreach (uint ptno in points.Keys)
                    {
                        tph[0] = points[ptno];
                        // Points already in the file are not new, so they are not added here.
                        if (_drawArea.mcd.GetFilePoint(ptno) != null)
                        {
                            continue;
                        }

                        // A point counts as on the edge when its perpendicular offset is zero by
                        // issamepoint and poffset lies between -0.0005 and distsq + 0.0005.
                        double poffset = 0; double distsq = 0; double pperp = 0;
                        // If in line point and not a triangle point
                        if (SurveyMaths.issamepoint(SurveyMaths.perpoffs(tph[0].x, tph[0].y, pt[p1].east, pt[p1].north, pt[p2].east, pt[p2].north,
                                        ref poffset, ref distsq, ref pperp), 0.0)
                                        && poffset > -0.0005 && poffset <= (distsq + 0.0005))
                        {
                            bbperpoint.Add(ptno);
                        }
                    }

                    // If we have any BB Points in the NS pair line add the points in order
                    if (bbperpoint.Count > 0)
                    {
                        // The edge's end points join the group only when they are triangle points
                        // of the current surface.
                        if (mcData.SurfaceMng.HasTrianglePoint(ve.v[p1]))
                        {
                            bbperpoint.Add(ve.v[p1]);
                        }
                        if (mcData.SurfaceMng.HasTrianglePoint(ve.v[p2]))
                        {
                            bbperpoint.Add(ve.v[p2]);
                        }

                        uint ept;
                        uint ent;
                        ArrayList groupsptNs = new ArrayList();
                        ArrayList groupsptDs = new ArrayList();
                        // Each round picks the top point (ept) and the low point (ent) from the
                        // remaining points, as chosen by FindTheBreaklineEndPoints. Tops collect
                        // in groupsptNs and lows in groupsptDs. A single leftover point joins the
                        // tops, and a round without both ends stops the grouping.
                        while (bbperpoint.Count > 0)
                        {
                            double te = -999999999.0; double tn = -999999999.0;
                            double be = 999999999.0; double bn = 999999999.0;
                            ept = 0; ent = 0;

                            foreach (uint id in bbperpoint)
                            {
                                // Find the start and end points
                                FindTheBreaklineEndPoints(id, ref te, ref tn, ref be, ref bn, ref ept, ref ent);
                            }

                            // if we dont get beginning and end stop here - Its not a valid grouping
                            if (ept == 0 || ent == 0)
                            {
                                break;			// its all wrong
                            }

                            groupsptNs.Add(ept);
                            groupsptDs.Add(ent);

                            bbperpoint.Remove(ept);
                            bbperpoint.Remove(ent);

                            if (bbperpoint.Count == 1)
                            {
                                // need to add the other point in the pair, at the end
                                groupsptNs.Add(bbperpoint[0]);
                                break;
                            }
                        }

                        // Arrange to be in order and add break lines
                        if (groupsptNs.Count > 0)
                        {
                            // The chain is the tops in the order found, followed by the lows in
                            // reverse, and each consecutive pair becomes a breakline. Example:
                            // rounds giving top A and low B, then top C and low D, produce A, C,
                            // D, B and the lines A–C, C–D and D–B.
                            ArrayList orderedGr = new ArrayList();

                            foreach (uint id in groupsptNs)
                            {
                                orderedGr.Add(id);
                            }
                            int lastOrd = groupsptDs.Count - 1;
                            for (; lastOrd > -1; lastOrd--)
                            {
                                orderedGr.Add(groupsptDs[lastOrd]);
                            }
                            int lastOrd2 = orderedGr.Count - 1;

                            for (lastOrd = 0; lastOrd < lastOrd2; lastOrd++)
                            {
                                AddBreaklineJob((uint)orderedGr[lastOrd], (uint)orderedGr[lastOrd + 1]);
                            }
                        }
                    }
                }

            }
        }
        /// <summary>
        /// Finds the breakline end points.
        /// </summary>
        /// <param name="ptno">The pointnumber.</param>
        /// <param name="topEast">The top east.</param>
        /// <param name="topNorth">The top north.</param>
        /// <param name="lowEast">The low east.</param>
        /// <param name="lowNorth">The low north.</param>
        /// <param name="topPointNo">The top point no.</param>
        /// <param name="lowPointNo">The low point no.</param>
        private void FindTheBreaklineEndPoints(uint ptno, ref double topEast, ref double topNorth, ref double lowEast, ref double lowNorth, ref uint topPointNo, ref uint lowPointNo)
        {
            // If the point's coordinates cannot be read, all the ref values are left untouched.
            double eDbl = 0;
            double nDbl = 0;
            if (mcData.GetTriangleCoordinate(ptno, ref eDbl, ref nDbl))
            {
                int exitcode = 0;
                // A point becomes the top when both its easting and northing are at least the
                // current top's. It becomes the low when both are at most the current low's. The
                // caller's start values make the first point both.
                if (SurveyMaths.ispointgreaterthanorequalto(eDbl, topEast) && SurveyMaths.ispointgreaterthanorequalto(nDbl, topNorth))
                {
                    topEast = eDbl;
                    topNorth = nDbl;
                    topPointNo = ptno;
                    exitcode++;
                }
                if (SurveyMaths.ispointlessthanorequalto(eDbl, lowEast) && SurveyMaths.ispointlessthanorequalto(nDbl, lowNorth))
                {
                    lowEast = eDbl;
                    lowNorth = nDbl;
                    lowPointNo = ptno;
                    exitcode++;
                }
                // When neither test passes, easting alone decides. Example: after (5,5) and (1,1),
                // the point (3,9) passes neither test. Its easting 3 is neither at least 5 nor at
                // most 1, so the ends stay (5,5) and (1,1).
                if (exitcode == 0)
                {
                    if (SurveyMaths.ispointgreaterthanorequalto(eDbl, topEast))
                    {
                        topEast = eDbl;
                        topNorth = nDbl;
                        topPointNo = ptno;
                    }
                    if (SurveyMaths.ispointlessthanorequalto(eDbl, lowEast))
                    {
                        lowEast = eDbl;
                        lowNorth = nDbl;
                        lowPointNo = ptno;
                    }
                }
            }
        }

        /// <summary>
        /// Marks the invalid break lines
        /// </summary>
        /// <param name="pointsData">The points data.</param>
        public void MarkInvalidBreaklines(ArrayList pointsData)
        {
            // Each breakline is checked against the whole point list, so the cost is lines times
            // points. SkipLine is only ever set here, never cleared.
            if (breakLinesJob != null)
            {
                for (int i = 0; i < breakLinesJob.Count; i++)
                {
                    // For each breaklines surface
                    TriangleLine breakLine = (TriangleLine)breakLinesJob[i];
                    bool fromEasting = false;
                    bool toNorthing = false;
                    for (int j = 0; j < pointsData.Count; j++)
                    {
                        // If the breaklines point is not in the surface
                        uint ptno = (uint)pointsData[j];
                        if (breakLine.from == ptno)
                        {
                            fromEasting = true;
                        }
                        else if (breakLine.topt == ptno)
                        {
                            toNorthing = true;
                        }
                    }
                    // A breakline is only valid if it has both point numbers
                    if (!fromEasting || !toNorthing)
                    {
                        breakLine.SkipLine = true;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the contours.
        /// </summary>
        /// <returns>1 - OK</returns>
        public int BuildContours()
        {
            // Builds contours for every in-use surface; DtmActive stays false until the end.
            // Return codes: 1 for success, -1 for too few points or no spread (the loop carries
            // on), -2 when triangulation threw, -3 when the height prompt was declined.
            int ret = 1;
            // will not display unless set back to true
            _drawArea.DtmActive = false;

            ArrayList jobSurfaceData = _drawArea.MCDMng.GetJobSurfaces();
            //For each Surface in Job
            foreach (MCSurface surface in jobSurfaceData) 
            {
                // Only do those that are also checked and shown
                if (surface.InUse)
                {
                    // Surfaces from an external source keep their triangles and only have deleted
                    // ones removed.
                    if (surface.ExternalSource)
                    {
                        surface.RemoveDeletedTriangles();
                        ret = 1;
                    }
                    else
                    {
                        ret = BuildContours(surface.Name, null);
                        surface.RemoveDeletedTriangles();
                    }

                    // Build a boundary if necessary for Traingles Only surfaces
                    if (ret == 1 && surface.IsBoundarySet())
                    {
                        // A boundary surface is rebuilt in stages. The boundary layer is checked,
                        // the triangles are pathway-marked, and BuildBoundaryArrays adds boundary
                        // points and breaklines. The triangle list is then cleared and
                        // triangulated again with the boundary.
                        ret = _drawArea.LayerMng.GetUniqueBoundaryLayer(surface.BoundaryData, TriangleMessages);
                        if (ret == 1)
                        {
                            Pathway(false); // External Triangles only here at this time
                            ret = BuildBoundaryArrays(surface);
                            if (ret == 1)
                            {
                                surface.GetTriangleEdgeVertexList().Clear();
                                ret = BuildContours(surface.Name, surface.IsBoundarySet() ? surface.BoundaryData : null);
                                surface.RemoveDeletedTriangles();
                            }
                        }
                    }
                    // Reset after each surface because BuildContours(name, boundary) sets the
                    // manager without resetting it.
                    mcData.CurrentSurfaceTriangleMng = null;
                }

                // ret keeps its value for a surface not in use. Any value other than 1 or -1 stops
                // the loop.
                if (ret != 1 && ret != -1)
                {
                    break;
                }
            }
            // DtmActive depends only on the last ret, so a -1 from an earlier surface followed by
            // success still enables the display.
            if (ret == 1)
            {
                _drawArea.DtmActive = true;
            }
            mcData.CurrentSurfaceTriangleMng = null;
            return ret;
        }

        /// <summary>
        /// Builds the contours.
        /// </summary>
        /// <returns>1 - OK</returns>
        public int BuildContours(string surfaceName, string boundary)
        {
            int ret = 1;
            // mm collects the plan extent and height range of the contourable points returned for
            // the surface.
            TinNetworkLimits mm = new TinNetworkLimits();

            ArrayList points = new ArrayList();
            MCSurface surface = _drawArea.MCDMng.GetSurface(surfaceName);
            _drawArea.mcd.GetContourableTrianglePoints(surfaceName, ref points, ref mm);
            if (surface != null)
            {
                // The manager is set only when the surface is found, and it is left set on return;
                // callers reset it.
                _drawArea.mcd.CurrentSurfaceTriangleMng = surface.GetTriangleBoundaryPointManager();
            }
            // Breakline-layer lines whose ends are surface points are added to the surface's
            // breaklines. Job breaklines are then remapped onto this surface's point numbers.
            BuildBreakLinesSurface(_drawArea.MCDMng.GetBreakLines(surfaceName), _drawArea.MCDMng.GetTrianglePoints(surfaceName), surfaceName);
            if (!String.IsNullOrEmpty(surfaceName))
            {
                DuplicateBreaklines(points, _drawArea.MCDMng.GetBreakLines(surfaceName), surfaceName);
            }

            // Fewer than three points cannot form a triangle, so -1 is returned without
            // triangulating.
            if (points.Count < 3)
            {
                ret = -1;
            }
            else
            {
                if (!String.IsNullOrEmpty(surfaceName))
                {
                    // A height range above 500 asks the user whether to continue, and declining
                    // returns -3. Merged builds with no surface name skip the prompt.
                    double hgtDif = Math.Abs(mm.max_height - mm.min_height);

                    if (hgtDif > 500 && !Base.MessageBox.AskYesNo(PDN_Resources.GetString("mc.Error.Triangle.Height.Text")
                        + " " + App.PgmSet.HeightText(hgtDif)))
                    {
                        ret = -3;
                    }
                }
                //Main Trangulation Section

                if (ret == 1)
                {
                    // dmax is the larger of the two plan extents; for example, an extent of 300 by
                    // 120 gives 300.
                    if ((mm.xmax - mm.xmin) > (mm.ymax - mm.ymin))
                    {
                        mm.dmax = mm.xmax - mm.xmin;
                    }
                    else
                    {
                        mm.dmax = mm.ymax - mm.ymin;
                    }

                    // Returns -1 when all points sit at one position.
                    if (SurveyMaths.iszero(mm.xmax - mm.xmin) && SurveyMaths.iszero(mm.ymax - mm.ymin))
                    {
                        ret = -1;
                    }
                }
            }

            if (ret == 1)
            {
                // vp is null when no boundary name is given, or when the layer is missing or open;
                // in the latter cases a message is appended.
                VectorPathBase vp = GetBoundaryPath(_drawArea, boundary);

                triList.NormaliseNetwork(points, mm);
                // Any exception from the triangulator is turned into -2.
                try
                {
                    triList.Clear();
                    triList.Delaun(mcData, points, surfaceName, vp);
                }
                catch
                { 
                    ret = -2; 
                }
            }
            return ret;
        }

        /// <summary>
        /// Builds the boundary vectorpoints from master file read of external triangles
        /// </summary>
        /// <returns>1 - OK</returns>
        public int BuildBoundaryArrays(MCSurface surface)
        {
            // ret is never changed below, so 1 is returned in every case. A surface without a
            // boundary, or with a missing boundary layer, is left unchanged.
            int ret = 1;
            if (surface.IsBoundarySet())
            {
                Layer lay = _drawArea.TheLayers.GetInternalLayerbyName(surface.BoundaryData);
                if (lay != null)
                {
                    // New point numbers start at the next free triangle number and advance past
                    // each created point.
                    uint newPtno = _drawArea.MCDMng.GetNextNewTrianglePointNumber();
                    ArrayList boundaryPts = GetVectorPointsForBoundary(surface, lay, ref newPtno);

                    ArrayList evs = surface.GetTriangleEdgeVertexList();
                    ArrayList breakLines = surface.GetBreakLines();

                    double x = 0; double y = 0;
                    MCfilept[] tripts = new MCfilept[3];
                    double e1 = 0; double n1 = 0;
                    float h1 = 0f;
                    double e = 0; double n = 0;
                    float h = 0f;
                    int i = 0;
                    uint test = 0;
                    ArrayList newList = new ArrayList();
                    VectorPathBase boundaryPath = null;

                    // Walks the boundary vertices in order, with e1, n1 and h1 holding the
                    // previous one. A vertex inside the surface is stored as a boundary point with
                    // heightNs 0 and heightDs set to its interpolated height. Inside means its
                    // height was found, it is not on a vertex, and it is not yet a boundary point.
                    foreach (uint ptno in boundaryPts)
                    {
                        if (mcData.GetTriangleCoordinate(ptno, ref e, ref n))
                        {
                            h = GetPointHeightFromDTM(surface, e, n, ref test, false);
                            if (test == 0 && !SurveyMaths.issamepoint(h, App.PgmSet.NULLHeightWorld) && !surface.HasTriangleBoundaryPoint(ptno))
                            {
                                surface.AddTriangleBoundaryPoint(new TrianglePointHeight(ptno, e, n, 0f, h));
                                newList.Add(ptno);
                            }

                            // The first vertex that resolves starts the outline. Each later one
                            // first adds its segment's crossings with triangle edges and then
                            // itself.
                            if (i == 0)
                            {
                                boundaryPath = new VectorPathBase();
                                boundaryPath.StartTemporaryObjects();
                                boundaryPath.AddNode(new PointD(e, n));
                            }
                            else
                            {
                                for (int j = 0; j < evs.Count; j++)
                                {
                                    VertexEdge vv = (VertexEdge)evs[j];
                                    if (!vv.IsValid())
                                    {
                                        continue;
                                    }
                                    tripts[0] = _drawArea.mcd.GetFilePoint(vv.v[0]);
                                    tripts[1] = _drawArea.mcd.GetFilePoint(vv.v[1]);
                                    tripts[2] = _drawArea.mcd.GetFilePoint(vv.v[2]);

                                    if (tripts[0] == null)
                                    {
                                        continue;
                                    }
                                    if (tripts[1] == null)
                                    {
                                        continue;
                                    }
                                    if (tripts[2] == null)
                                    {
                                        continue;
                                    }

                                    for (int k = 0; k < 3; k++)
                                    {
                                        int k1 = k;
                                        int k2 = (k + 1) % 3;

                                        // Triangle edges that share a position with the boundary
                                        // segment are skipped.
                                        if (SurveyMaths.issamepoint(e1, tripts[k1].east) && SurveyMaths.issamepoint(n1, tripts[k1].north))
                                        {
                                            continue;
                                        }
                                        if (SurveyMaths.issamepoint(e, tripts[k2].east) && SurveyMaths.issamepoint(n, tripts[k2].north))
                                        {
                                            continue;
                                        }
                                        if (SurveyMaths.issamepoint(e1, tripts[k2].east) && SurveyMaths.issamepoint(n1, tripts[k2].north))
                                        {
                                            continue;
                                        }
                                        if (SurveyMaths.issamepoint(e, tripts[k1].east) && SurveyMaths.issamepoint(n, tripts[k1].north))
                                        {
                                            continue;
                                        }

                                        if (SurveyMaths.linesIntersect(e1, n1, e, n,
                                                tripts[k1].east, tripts[k1].north, tripts[k2].east, tripts[k2].north,
                                                ref x, ref y, true, false, false))
                                        {
                                            double slp = 0; double leg1 = 0; double leg1o = 0;
                                            float hgt1 = 0f;

                                            // The crossing height comes from the surface. Where
                                            // that is null, it is interpolated along the boundary
                                            // segment when both end heights exist. Example:
                                            // previous vertex height 10 at (0,0), current height
                                            // 20 at (10,0), crossing at (3,0). Then leg1 is 10,
                                            // leg1o 3, and the height 13.
                                            SurveyMaths.polar(e - e1, n - n1, ref slp, ref leg1);
                                            SurveyMaths.polar(e1 - x, n1 - y, ref slp, ref leg1o);
                                            hgt1 = GetPointHeightFromDTM(surface, x, y, ref test, false);
                                            if (SurveyMaths.issamepoint(hgt1, App.PgmSet.NULLHeightWorld))
                                            {
                                                if (!SurveyMaths.iszero(leg1) && !SurveyMaths.issamepoint(h, App.PgmSet.NULLHeightWorld) && !SurveyMaths.issamepoint(h1, App.PgmSet.NULLHeightWorld))
                                                {
                                                    slp = (h - h1) / leg1;
                                                    hgt1 = h1 + (float)(slp * leg1o);
                                                }
                                            }
                                            // AddTriangleBoundaryPoint returns the number it used,
                                            // so the counter moves on by one per crossing.
                                            newPtno = AddTriangleBoundaryPoint(surface, newPtno, x, y, hgt1);
                                            newPtno++;
                                            boundaryPath.AddNode(new PointD(x, y)); // Not needed now but will add breaklines
                                        }
                                    }
                                }

                                boundaryPath.AddNode(new PointD(e, n));
                            }
                            i++;
                            e1 = e;
                            n1 = n;
                            h1 = h;
                        }
                    }
                    // Outline segments become surface breaklines wherever both ends match a
                    // triangle point.
                    if (boundaryPath != null)
                    {
                        AddBoundaryLinesToBreaklines(breakLines, boundaryPath, surface.Name);
                    }

                    // Triangle points outside the boundary layer are dropped from the list that
                    // GetTrianglePoints returns. The new inside boundary points are then added.
                    ArrayList outside = new ArrayList();
                    ArrayList tripoints = surface.GetTrianglePoints();  // Make copy if pointsdata
                    DrawPath path = new DrawPath(lay, true);
                    foreach (uint id in tripoints)
                    {
                        if (!mcData.GetTriangleCoordinate(id, ref e, ref n))
                        {
                            continue;
                        }
                        if (!path.IsInside(e, n))
                        {
                            outside.Add(id);
                        }
                    }
                    foreach (uint id in outside)
                    {
                        tripoints.Remove(id);
                    }
                    foreach (uint id in newList)
                    {
                        surface.AddFastTrianglePoint(id);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Adds the triangle boundary point.
        /// </summary>
        /// <param name="surface">The surface.</param>
        /// <param name="pointNo">The point no.</param>
        /// <param name="easting">The easting.</param>
        /// <param name="northing">The northing.</param>
        /// <param name="height">The height.</param>
        /// <returns></returns>
        private uint AddTriangleBoundaryPoint(MCSurface surface, uint pointNo, double easting, double northing, float height)
        {
            // Registers the number with the manager and stores a boundary entry whose natural and
            // design heights are the same value. The number is returned unchanged, and the caller
            // advances it.
            _drawArea.MCDMng.AddTrianglePoint(pointNo);
            surface.AddTriangleBoundaryPoint(new TrianglePointHeight(pointNo, easting, northing, height, height));
            return pointNo;
        }

        /// <summary>
        /// Adds the boundary lines to breaklines list - to assist in merge or datum shift results
        /// </summary>
        /// <param name="breakLinesData">The break lines data.</param>
        /// <param name="path">The boundary path.</param>
        private void AddBoundaryLinesToBreaklines(ArrayList breakLinesData, VectorPathBase path, string name)
        {
            // Consecutive outline vertices are looked up by position and joined into breaklines,
            // with 0 meaning no triangle point there. from takes tono's value even when it is 0,
            // so a missing vertex drops both segments touching it. For A, missing B, C, no line is
            // added at all.
            uint from = 0;
            uint tono = 0;
            int count = path.Count;
            for (int i = 0; i < count; i++)
            {
                if (i == 0)
                {
                    PointD p1 = path.GetVertex(i);
                    from = mcData.FindTrianglePoint(p1.X, p1.Y);
                }
                else
                {
                    PointD p1 = path.GetVertex(i);
                    tono = mcData.FindTrianglePoint(p1.X, p1.Y);
                    if (from != 0 && tono != 0 && from != tono)
                    {
                        AddBreakLine(breakLinesData, from, tono, name);
                    }
                    from = tono;
                }
            }
        }

        /// <summary>
        /// Gets the boundary path.
        /// </summary>
        /// <param name="_drawArea">The _draw area.</param>
        /// <param name="boundary">The boundary.</param>
        /// <returns></returns>
        public VectorPathBase GetBoundaryPath(DrawAreaControl _drawArea, string boundary)
        {
            // The parameter shadows the field of the same name. An empty name returns null
            // quietly; a missing or open layer returns null and appends a message to
            // TriangleMessages.
            VectorPathBase path = null;
            if (!String.IsNullOrEmpty(boundary))
            {
                Layer lay = _drawArea.TheLayers.GetInternalLayerbyName(boundary);
                if (lay == null || !lay.IsClosedString())
                {
                    TriangleMessages.Append(PDN_Resources.GetString("mc.Boundary.Invalid"));
                    TriangleMessages.Append(" " + boundary);
                }
                else
                {
                    DrawPath dpath = new DrawPath(lay, true);
                    path = new VectorPathBase();
                    path.CopyPath(dpath, 0.5);
                }
            }
            return path;
        }

        /// <summary>
        /// Gets the vector points for boundary taking into consideration any existing vertex points and creates new vertex points
        /// </summary>
        /// <param name="lay">The lay.</param>
        /// <param name="newPtno">New point start number.</param>
        /// <returns></returns>
        public ArrayList GetVectorPointsForBoundary(MCSurface surface, Layer lay, ref uint newPtno)
        {
            // Each path vertex's point number is parsed from its string form. A number without
            // triangle coordinates is replaced by a new boundary point at the vertex position.
            ArrayList points = new ArrayList();
            DrawPath dpath = new DrawPath(lay, true);
            float lastHgt = 0f;
            ArrayList vpaths = dpath.GetPathPoints();
            for (int i = 0; i < vpaths.Count; i++)
            {
                uint ptno = Utility.ToUInt32((string)vpaths[i]);
                double ex = 0;
                double nr = 0;
                if (!mcData.GetTriangleCoordinate(ptno, ref ex, ref nr))
                {
                    PointD p1 = dpath.GetVertex(i);
                    // An invalid surface height falls back to the last valid one, which starts at
                    // 0. Example: a vertex interpolating to 12.5 gets 12.5, and a following vertex
                    // outside the surface also gets 12.5.
                    float hgt = GetPointHeightFromDTM(surface, p1);
                    if (App.PgmSet.IsValidHeight(hgt))
                    {
                        lastHgt = hgt;
                    }
                    newPtno = AddTriangleBoundaryPoint(surface, newPtno, p1.X, p1.Y, lastHgt);
                    points.Add(newPtno);
                    newPtno++;
                    continue;
                }
                points.Add(ptno);
            }
            return points;
        }

        /// <summary>
        /// Removes any points outside the specified MCBoundary.
        /// </summary>
        /// <param name="msPoints">The TIN points.</param>
        public void RemovePointsOutsideABoundary(MCSurface surfaceAA, ArrayList mergedPoints)
        {
            // Nothing is removed when the surface's boundary layer is not found.
            DrawPath dpath = null;
            Layer lay = null;
            lay = _drawArea.TheLayers.GetInternalLayerbyName(surfaceAA.BoundaryData);
            if (lay != null)
            {
                dpath = new DrawPath(lay, true);
            }
            if (dpath != null)
            {
                RemovePointsOutsideABoundary(dpath, mergedPoints);
            }
        }


        /// <summary>
        /// Removes any points outside the specified layer path.
        /// </summary>
        /// <param name="layerPath">The path.</param>
        /// <param name="mergedPoints">The list of merged points.</param>
        public void RemovePointsOutsideABoundary(DrawPath layerPath, ArrayList mergedPoints)
        {
            // Removes points outside layerPath; points without coordinates are kept. Removal runs
            // after the scan because foreach does not allow the enumerated list to change.
            ArrayList removelist = new ArrayList();
            double easting = 0; double northing = 0;
            if (mergedPoints == null || layerPath == null)
            {
                return;
            }
            foreach (uint id in mergedPoints)
            {
                if (!mcData.GetTriangleCoordinate(id, ref easting, ref northing))
                {
                    continue;
                }
                if (!layerPath.IsInside(easting, northing))
                {
                    removelist.Add(id);
                }
            }
            foreach (uint id in removelist)
            {
                mergedPoints.Remove(id);
            }
            removelist.Clear();
        }

        /// <summary>
        /// Remove any triangles in the data file with a long side
        /// </summary>
        /// <param name="edges">legth allowed ex 500m</param>
        /// <returns>1 OK</returns>
        public int DeleteLongEdgeTriangles(double edges)
        {
            // Starts a removal from each triangle in the manager's list, and returns 1 in every
            // case.
            ArrayList evs = _drawArea.MCDMng.GetTriangleEdgeVertexList();
            // Assign the read for the surface terrain
            if (evs != null)
            {
                for (int i = 0; i < evs.Count; i++)
                {
                    deleteSingleLongEdgeTriangle(ref i, evs, edges);
                }
            }
            return 1;
        }


        /// <summary>
        /// Only edges whose e entry is 0 are measured. The first triangle found with such an edge
        /// longer than edgeLength is removed through RemoveTriangle, and the scan restarts from the
        /// beginning. This repeats until a full scan removes nothing. The method returns 1 in every
        /// case.
        /// </summary>
        public int DeleteLongEdgeTriangles(string surface, double edgeLength)
        {
            ArrayList evs = null;
            ArrayList surfaceData = _drawArea.MCDMng.GetJobSurfaces();
            foreach(MCSurface sur in surfaceData){
                if(sur.Name == surface){
                    evs = sur.GetTriangleEdgeVertexList();
                    bool scanAgain = false;
                    while (evs != null)
                    {
                        // Delete any triangles with long edges
                        scanAgain = false;
                        for (int i = 0; i < evs.Count; i++)
                        {
                            VertexEdge vv = (VertexEdge)evs[i];
                            if (!vv.IsValid())
                            {
                                continue;
                            }
                            double e1 = 0;
                            double e2 = 0;
                            double n1 = 0;
                            double n2 = 0;
                            for (int j = 0; j < 3; j++)
                            {
                                if (vv.e[j] != 0 ||
                                    !mcData.GetTriangleCoordinate(vv.v[j], ref e1, ref n1) ||
                                    !mcData.GetTriangleCoordinate(vv.v[(j + 1) % 3], ref e2, ref n2))
                                {
                                    continue;
                                }
                                double slp = 0; double l2 = 0;
                                SurveyMaths.polar(e2 - e1, n2 - n1, ref slp, ref l2);
                                if (l2 > edgeLength)
                                {
                                    sur.RemoveTriangle(vv.v);
                                    scanAgain = true;
                                    break;
                                }
                            }
                            if (scanAgain)
                            {
                                break;
                            }
                        }
                        if (!scanAgain)
                        {
                            break;
                        }
                    }
                }
            }
            return 1;
        }


        /// <summary>
        /// Of the specific TIN triangle determines if any surounding triangles have an edge over the TIN limit and if so deletes it
        /// </summary>
        /// <param name="loop">The start triangle.</param>
        /// <param name="evs">The triangle vertex edges.</param>
        /// <param name="edge">The length in world grid.</param>
        /// <returns>Anything other than Zero shouild Error</returns>
        private int deleteSingleLongEdgeTriangle(ref int loop, ArrayList evs, double edge)
        {
            // A triangle with an unlinked edge longer than the limit is invalidated by zeroing
            // v[0]. Each neighbour across its other two edges has its link back to this triangle
            // set to 0 and is then tested itself, so removal spreads inward while long outer edges
            // keep appearing.
            if (evs != null && evs.Count > loop)
            {
                VertexEdge vv = (VertexEdge)evs[loop];
                if (vv.IsValid())
                {
                    double e1 = 0;
                    double e2 = 0;
                    double n1 = 0;
                    double n2 = 0;
                    for (int i = 0; i < 3; i++)
                    {
                        if (vv.e[i] != 0 ||
                            !mcData.GetTriangleCoordinate(vv.v[i], ref e1, ref n1) ||
                            !mcData.GetTriangleCoordinate(vv.v[(i + 1) % 3], ref e2, ref n2))
                        {
                            continue;
                        }
                        double slp = 0; double l2 = 0;
                        SurveyMaths.polar(e2 - e1, n2 - n1, ref slp, ref l2);
                        if (l2 > edge)
                        {
                            vv.v[0] = 0;
                            // other two edges come next
                            if (vv.e[(i + 1) % 3] != 0)
                            {
                                // e values are 1-based indexes into evs. Example: a triangle at
                                // index 4 (stored as 5) with a neighbour entry of 8 reaches
                                // evs[7]. The entry there equal to 5 is cleared, and the method
                                // recurses with loop 7.
                                VertexEdge vv2 = (VertexEdge)evs[(int)vv.e[(i + 1) % 3] - 1];
                                int j = 0;
                                for (; j < 3 && vv2.e[j] != loop + 1; j++) ;
                                if (j < 3)
                                {
                                    vv2.e[j] = 0;
                                }
                                int loop2 = (((int)vv.e[(i + 1) % 3]) - 1);
                                deleteSingleLongEdgeTriangle(ref loop2, evs, edge);
                            }
                            if (vv.e[(i + 2) % 3] != 0)
                            {
                                VertexEdge vv2 = (VertexEdge)evs[(int)vv.e[(i + 2) % 3] - 1];
                                int j = 0;
                                for (; j < 3 && vv2.e[j] != loop + 1; j++) ;
                                if (j < 3)
                                {
                                    vv2.e[j] = 0;
                                }
                                int loop2 = (((int)vv.e[(i + 2) % 3]) - 1);
                                deleteSingleLongEdgeTriangle(ref loop2, evs, edge);
                            }
                        }
                    }
                }
            }
            // Returns 0 in every case.
            return 0;
        }

        /// <summary>
        /// Peforms the actual pathway to mark the points in the external file as to whether they are in a boundary or not
        /// </summary>
        /// <returns>TRUE if OK.</returns>
        public bool Pathway(bool boundaryCheck)
        {
            // Runs the pathway marking for each in-use surface, using that surface's manager and
            // the job breaklines, and optionally clips triangles to the surface boundary. It stops
            // at the first surface returning false; with no surface in use, the result is true.
            bool wasbad = true;
            StringBuilder pathwayMsg = new StringBuilder();
            ArrayList surfaceData = _drawArea.MCDMng.GetJobSurfacesReadOnly();
            foreach (MCSurface surface in surfaceData)
            {
                // Only test those that are also checked and shown
                if (surface.InUse)
                {
                    MCSurface surSurf = _drawArea.MCDMng.GetSurface(surface.Name);
                    mcData.CurrentSurfaceTriangleMng = surSurf.GetTriangleBoundaryPointManager();
                    wasbad = triList.Pathway(mcData, surface.Name, breakLinesJob, pathwayMsg);
                    if (boundaryCheck && surSurf.IsBoundarySet())
                    {
                        VectorPathBase path = GetBoundaryPath(_drawArea, surSurf.BoundaryData);
                        if (path != null)
                        {
                            triList.SetList(surSurf.GetTriangleEdgeVertexList());
                            triList.RemoveTrianglesOutsidePath(mcData, path, true);
                            // Pointing triList at a new empty list detaches it from the surface's
                            // triangle list, so later triList calls do not change it.
                            triList.SetList(new ArrayList());
                        }
                    }
                }

                if (!wasbad)
                {
                    break;
                }
            }

            // Reset so later coordinate reads do not use the last surface's manager.
            mcData.CurrentSurfaceTriangleMng = null;
            return wasbad;
        }

        /// <summary>
        /// Gets the height of the point from DTM Based on the TIN height from the mcd file to interpolate
        /// </summary>
        /// <param name="surface">The surface.</param>
        /// <param name="vertex">The vertex.</param>
        /// <returns></returns>
        public float GetPointHeightFromDTM(MCSurface surface, PointD vertex)
        {
            // Shorthand that discards the matched vertex number.
            uint test = 0;
            return GetPointHeightFromDTM(surface, vertex.X, vertex.Y, ref test, false);
        }

        /// <summary>
        /// Gets the height of the point from DTM Based on the TIN height from the mcd file to interpolate
        /// </summary>
        /// <param name="surface">The surface.</param>
        /// <param name="easting">The easting.</param>
        /// <param name="northing">The northing.</param>
        /// <param name="commonPoint">The common point.</param>
        /// <param name="createBreaklines">if set to <c>true</c> [create breaklines].</param>
        /// <returns></returns>
        public float GetPointHeightFromDTM(MCSurface surface, double east, double north, ref uint commonPoint, bool createBreaklines)
        {
            // Scans the surface's triangles in list order and returns on the first match. A vertex
            // at the position gives that vertex's height and sets commonPoint. A position on an
            // edge is interpolated along that edge, and a position inside a triangle uses its
            // plane. With no match, the null-height marker is returned with commonPoint 0.
            ArrayList evsData = surface.GetTriangleEdgeVertexList();
            TriangleDataManager tdm = surface.GetTriangleBoundaryPointManager();
            UInt32 pt01, pt02, pt03; pt03 = 0; pt02 = pt03; pt01 = pt02;
            double e1, n1, e2, n2, e3, n3;
            e3 = 0; n3 = e3; n2 = n3; e2 = n2; n1 = e2; e1 = n1;
            float h1, h2, h3, height;
            h3 = 0; h2 = h3; h1 = h2;
            height = (float)App.PgmSet.NULLHeightWorld; commonPoint = 0;
            bool ondivide = false;
            foreach (VertexEdge vv in evsData)
            {
                if (!vv.IsValid(ref pt01, ref pt02, ref pt03))
                {
                    continue;
                }
                if (!mcData.GetSurfaceTriangleCoordinate(pt01, ref e1, ref n1, ref h1, tdm))
                {
                    continue;
                }
                // Vertices are read and tested one at a time, so a triangle whose later vertex
                // cannot be read can still yield an earlier vertex's height.
                if (!SurveyMaths.IsPointMoving(e1, n1, east, north))
                {
                    height = h1;
                    commonPoint = pt01;
                    break;
                }
                if (!mcData.GetSurfaceTriangleCoordinate(pt02, ref e2, ref n2, ref h2, tdm))
                {
                    continue;
                }
                if (!SurveyMaths.IsPointMoving(e2, n2, east, north))
                {
                    height = h2;
                    commonPoint = pt02;
                    break;
                }
                if (!mcData.GetSurfaceTriangleCoordinate(pt03, ref e3, ref n3, ref h3, tdm))
                {
                    continue;
                }
                if (!SurveyMaths.IsPointMoving(e3, n3, east, north))
                {
                    height = h3;
                    commonPoint = pt03;
                    break;
                }

                double incrm = 0; double len = 0; double xoffset = 0;
                // Example: h1 10, h2 14, len 4 and xoffset 1 give a slope of 1 and a height of 11.
                // The ±0.005 slack lets positions just past an edge's ends still count.
                if (SurveyMaths.isontriangleedge(SurveyMaths.perpoffs(east, north, e1, n1, e2, n2, ref xoffset, ref len, ref incrm), 0.0)
                    && xoffset > -0.005 && xoffset <= (len + 0.005))
                {
                    double slp = (h2 - h1) / len;
                    height = h1 + (float)(slp * xoffset);
                    break;
                }
                if (SurveyMaths.isontriangleedge(SurveyMaths.perpoffs(east, north, e2, n2, e3, n3, ref xoffset, ref len, ref incrm), 0.0)
                    && xoffset > -0.005 && xoffset <= (len + 0.005))
                {
                    double slp = (h3 - h2) / len;
                    height = h2 + (float)(slp * xoffset);
                    break;
                }
                if (SurveyMaths.isontriangleedge(SurveyMaths.perpoffs(east, north, e3, n3, e1, n1, ref xoffset, ref len, ref incrm), 0.0)
                    && xoffset > -0.005 && xoffset <= (len + 0.005))
                {
                    double slp = (h1 - h3) / len;
                    height = h3 + (float)(slp * xoffset);
                    break;
                }

                if (SurveyMaths.point_in_triangle(east, north, e1, n1, e2, n2, e3, n3))
                {
                    ondivide = true;
                    break;
                }
            }

            // As a last effort
            if (ondivide)
            {
                // The height comes from the plane through the three vertices: with unit normal n,
                // n·p = n·pt1 is solved for z. Example: vertices (0,0,0), (1,0,0) and (0,1,1) give
                // normal (0,-0.707,0.707), and at (0.2,0.5) the height is 0.5. When n.Z is zero,
                // the numerator is returned without division.
                Vector3 pt1 = new Vector3(e1, n1, (double)h1);
                Vector3 pt2 = new Vector3(e2, n2, (double)h2);
                Vector3 pt3 = new Vector3(e3, n3, (double)h3);
                Vector3 v1 = new Vector3(pt2 - pt1);
                Vector3 v2 = new Vector3(pt3 - pt1);
                Vector3 normPt = new Vector3(v1.CrossProduct(v2));
                if (!normPt.IsMagnitudeZero)
                {
                    normPt.Normalize();
                    if (SurveyMaths.iszero(normPt.Z))
                    {
                        height = (float)(normPt.X * pt1.X + normPt.Y * pt1.Y + normPt.Z * pt1.Z - (normPt.X * east) - (normPt.Y * north));
                    }
                    else
                    {
                        height = (float)(normPt.X * pt1.X + normPt.Y * pt1.Y + normPt.Z * pt1.Z - (normPt.X * east) - (normPt.Y * north))
                            / ((float)normPt.Z);
                    }
                }
            }
            return height;
        }


        //----------------------------------------------------------------------------------------------------
        // Display Stuff:  we want axis at real grid points from now                                         -
        //----------------------------------------------------------------------------------------------------

        /// <summary>
        /// Builds the contours display.
        /// </summary>
        /// <param name="sc">The sc.</param>
        /// <param name="dxf">The DXF.</param>
        /// <param name="triangleVertexEdgeexList">The triangle vertex edgeex list.</param>
        /// <param name="triangleBoundaryPoints">The triangle boundary points.</param>
        public void BuildContoursDisplay(String layerName, SmoothContours sc, DXFManager dxf, ArrayList triangleVertexEdgeexList, Dictionary<uint, TrianglePointHeight> triangleBoundaryPoints)
        {
            // A triangle is used only when all three heights are non-null. Boundary points take
            // their coordinates from the dictionary and other points from mcData.
            // triangleBoundaryPoints must not be null.
            if (triangleVertexEdgeexList == null)
            {
                return;
            }

            // DXF export of the wireframe and contours follows the plot settings; with no DXF
            // manager, both stay off.
            bool dxfwire = false;
            bool dxfcontour = false;
            if (dxf != null)
            {
                dxfwire = dxf.PlotSettings.DXF_WireFrame_Triangles;
                dxfcontour = dxf.PlotSettings.DXF_ContourLines;
            }
            uint pt1No, pt2No, pt3No;
            pt3No = 0; pt2No = pt3No; pt1No = pt2No;
            double e1, n1, e2, n2, e3, n3;
            e3 = 0; n3 = e3; n2 = n3; e2 = n2; n1 = e2; e1 = n1;
            float h1, h2, h3;
            h1 = 0f; h2 = h1; h3 = h2;
            float min = 10000000f; float max = -10000;

            int cntr = 0;
            triLayer.GraphicEntities.SetUniqueLines();

            foreach (VertexEdge ve in triangleVertexEdgeexList)
            {
                if (!ve.IsValid(ref pt1No, ref pt2No, ref pt3No))
                {
                    continue;
                }

                int trichk = 0;
                if (triangleBoundaryPoints.ContainsKey(pt1No))
                {
                    triangleBoundaryPoints[pt1No].GetTriangleCoordinate(ref e1, ref n1, ref h1, false);
                }
                else
                {
                    mcData.GetTriangleCoordinate(pt1No, ref e1, ref n1, ref h1, false);
                }
                if (!SurveyMaths.issamepoint(h1, App.PgmSet.NULLHeightWorld))
                {
                    trichk++;
                }

                if (triangleBoundaryPoints.ContainsKey(pt2No))
                {
                    triangleBoundaryPoints[pt2No].GetTriangleCoordinate(ref e2, ref n2, ref h2, false);
                }
                else
                {
                    mcData.GetTriangleCoordinate(pt2No, ref e2, ref n2, ref h2, false);
                }
                if (!SurveyMaths.issamepoint(h2, App.PgmSet.NULLHeightWorld))
                {
                    trichk++;
                }

                if (triangleBoundaryPoints.ContainsKey(pt3No))
                {
                    triangleBoundaryPoints[pt3No].GetTriangleCoordinate(ref e3, ref n3, ref h3, false);
                }
                else
                {
                    mcData.GetTriangleCoordinate(pt3No, ref e3, ref n3, ref h3, false);
                }
                if (!SurveyMaths.issamepoint(h3, App.PgmSet.NULLHeightWorld))
                {
                    trichk++;
                }

                if (trichk != 3)
                {
                    continue;
                }

                // Triangles
                long[] coords = Utility.GetLongCoordArray(e1, n1, e2, n2, e3, n3);
                // Each triangle adds its three edges to triLayer; coords holds the three vertices
                // as consecutive coordinate pairs.
                triLayer.AddUniqueLine(coords[0], coords[1], coords[2], coords[3]);
                triLayer.AddUniqueLine(coords[2], coords[3], coords[4], coords[5]);
                triLayer.AddUniqueLine(coords[4], coords[5], coords[0], coords[1]);

                if (dxfwire && dxf != null)
                {
                    dxf.DXFContWire(layerName, e1, n1, e2, n2, e3, n3, h1, h2, h3);
                }

                // Contours are skipped unless DXF contour export is on, or cont_on is set and no
                // DXF manager was given. Example: cont_on true with a DXF manager whose contour
                // export is off produces no contours.
                if (!dxfcontour && (!cont_on || dxf != null))
                {
                    continue;
                }

                // Three swaps order the vertices so that h1 ≥ h2 ≥ h3, carrying their coordinates
                // along.
                if (h1 < h2)
                {
                    swap(ref e1, ref e2);
                    swap(ref n1, ref n2);
                    float hs = h1; h1 = h2; h2 = hs;
                }
                if (h1 < h3)
                {
                    swap(ref e1, ref e3);
                    swap(ref n1, ref n3);
                    float hs = h1; h1 = h3; h3 = hs;
                }
                if (h2 < h3)
                {
                    swap(ref e2, ref e3);
                    swap(ref n2, ref n3);
                    float hs = h2; h2 = h3; h3 = hs;
                }
                if (h1 > max)
                {
                    max = h1;
                }
                if (h3 < min)
                {
                    min = h3;
                }

                // Contours
                double dist = (e1 - e2) * (e1 - e2) + (n1 - n2) * (n1 - n2);
                // A triangle with two vertices at the same plan position is skipped.
                if (SurveyMaths.iszero(dist))
                {
                    continue;
                }
                double dist12 = Math.Sqrt(dist);

                dist = (e1 - e3) * (e1 - e3) + (n1 - n3) * (n1 - n3);
                if (SurveyMaths.iszero(dist))
                {
                    continue;
                }
                double dist13 = Math.Sqrt(dist);

                dist = (e2 - e3) * (e2 - e3) + (n2 - n3) * (n2 - n3);
                if (SurveyMaths.iszero(dist))
                {
                    continue;
                }
                double dist23 = Math.Sqrt(dist);

                // With all three sides non-zero, countSetHeights reaches 3. d12, d13 and d23 are
                // then the height change per unit length along each side.
                double d12 = 0; double d13 = 0; double d23 = 0;
                int countSetHeights = 0;
                if (!SurveyMaths.iszero(dist12))
                {
                    d12 = (h1 - h2) / dist12;
                    countSetHeights++;
                }
                if (!SurveyMaths.iszero(dist13))
                {
                    d13 = (h1 - h3) / dist13;
                    countSetHeights++;
                }
                if (!SurveyMaths.iszero(dist23))
                {
                    d23 = (h2 - h3) / dist23;
                    countSetHeights++;
                }

                //Now for both the heights that are different from the contour start point
                double h_diff = h1 - SurveyMaths.modf(h1, cont_min);
                // h_diff starts at h1 minus SurveyMaths.modf(h1, cont_min), which is the highest
                // level at or below h1 when modf gives the remainder. Example: h1 12.3, h2 10.7,
                // h3 9.2, cont_min 1. Levels 12 and 11 cut sides 1–2 and 1–3, level 10 cuts sides
                // 2–3 and 1–3, and 9 is below h3.
                while (h_diff > h2)
                {
                    if (countSetHeights < 3)
                    {
                        break;
                    }

                    // The position along side 1–2 is h1 minus the level, divided by the slope.
                    // Example: e1 0, e2 10, h1 12.3, h2 10.7 give d12 = 0.16. Level 12 then gives
                    // a leg of 1.875 and x = 1.875.
                    double leg_d1 = (h1 - h_diff) / d12;
                    double xoffset = e1 - (e1 - e2) * leg_d1 / dist12;
                    double yoffset = n1 - (n1 - n2) * leg_d1 / dist12;

                    double leg_d2 = (h1 - h_diff) / d13;
                    double xend = e1 - (e1 - e3) * leg_d2 / dist13;
                    double yend = n1 - (n1 - n3) * leg_d2 / dist13;

                    cntr += CreateContourEntity(sc, dxf, h_diff, xoffset, yoffset, xend, yend);
                    h_diff -= cont_min;
                }

                while (h_diff > h3)
                {
                    // Levels between h2 and h3 join side 2–3 to side 1–3, and h_diff carries on
                    // from the first loop.
                    if (countSetHeights == 3)
                    {
                        double leg_d1 = (h2 - h_diff) / d23;
                        double xoffset = e2 - (e2 - e3) * leg_d1 / dist23;
                        double yoffset = n2 - (n2 - n3) * leg_d1 / dist23;

                        double leg_d2 = (h1 - h_diff) / d13;
                        double xend = e1 - (e1 - e3) * leg_d2 / dist13;
                        double yend = n1 - (n1 - n3) * leg_d2 / dist13;

                        cntr += CreateContourEntity(sc, dxf, h_diff, xoffset, yoffset, xend, yend);
                        h_diff -= cont_min;
                        continue;
                    }
                    break;
                }// END OF WHILE
            }
        }


        /// <summary>
        /// Creates the contour entity.
        /// </summary>
        /// <param name="dxf">The DXF.</param>
        /// <param name="cont">The cont.</param>
        /// <param name="es">The es.</param>
        /// <param name="ns">The ns.</param>
        /// <param name="ef">The ef.</param>
        /// <param name="nf">The nf.</param>
        /// <returns></returns>
        private int CreateContourEntity(SmoothContours sc, DXFManager dxf, double cont, double es, double ns, double ef, double nf)
        {
            // We add to layers as part of the baseDrawAreaControl constructor
            int cntr = 0;
            // A level is major when its remainder by cont_maj is within 0.0005 of 0 or of
            // cont_maj; the second case catches remainders just under a full step. Example: with
            // cont_maj 5, level 15 is major and 14 is minor.
            double con = Math.Abs(SurveyMaths.modf(cont, cont_maj));
            bool th = SurveyMaths.isequal(con, 0.0, 0.0005) || SurveyMaths.isequal(con, cont_maj, 0.0005);
            // With a DXF manager the segment goes only to DXF. Otherwise it goes to the smoother,
            // when one is given, and as a DrawLine to the major or minor layer.
            if (dxf != null)
            {
                dxf.ContourLine(sc, th, cont, es, ns, ef, nf);
            }
            else
            {
                // Smooth them separately to the display below
                if (sc != null)
                {
                    sc.AddContourSegment(th, cont, es, ns, ef, nf);
                }

                Entity newEntity = new DrawLine(_drawArea, es, ns, ef, nf);
                // Zero-length segments are not added. The method returns 1 when a line was added
                // and 0 otherwise.
                if (!SurveyMaths.iszero(newEntity.GetLength()))
                {
                    newEntity.Front = true;
                    if (th)
                    {
                        majorLayer.AddEntityToEnd(newEntity);
                    }
                    else
                    {
                        minorLayer.AddEntityToEnd(newEntity);
                    }
                    cntr++;
                }
            }
            return cntr;
        }


        //----------------------------------------------------------------------------------------------------
        // Basic Data Managment - Duplicated in MCD file load                                                -
        //----------------------------------------------------------------------------------------------------

        /// <summary>
        /// Swaps the specified x.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        public static void swap(ref double x, ref double y)
        {
            // Exchanges two doubles in place; BuildContoursDisplay uses it to reorder vertex
            // coordinates.
            double t = x; x = y; y = t;
        }

        /// <summary>
        /// Minmaxes the specified x.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="min">The min.</param>
        /// <param name="max">The max.</param>
        public static void minmax(double x, double y, ref double min, ref double max)
        {
            // Puts the smaller value in min and the larger in max: minmax(7, 3) gives 3 and 7, and
            // equal values fill both.
            if (x >= y)
            {
                min = y; max = x;
            }
            else
            {
                min = x; max = y;
            }
        }

        #region Volume Calc Stuff

        /// <summary>
        /// Removes duplicates from the merged trinagle list based on averaged area.
        /// </summary>
        /// <param name="mergedVertexEdgeexData">The merged vertex edgeex data.</param>
        /// <returns>Anything other than Zero shouild Error</returns>
        public int RemoveDuplicateVolumeTriangles(ArrayList mergedVertexEdgeexData)
        {
            // Returns 0 in every case. A valid triangle is removed when a vertex has no height
            // record or its area is zero by iszero; invalid entries are kept.
            int ret = 0;
            // New we delete any extraneous fairly useless triangles left over from the common points based on a real average of the areas
            // Any that average zero will be left in place for the moment
            // Accumulate new triangle data here
            ArrayList triangles = new ArrayList();

            for (int i = 0; i < mergedVertexEdgeexData.Count; i++)
            {
                VertexEdge ve = (VertexEdge)mergedVertexEdgeexData[i];
                if (!ve.IsValid())
                {
                    continue;
                }
                bool draw = false;
                TrianglePointHeight point1 = _drawArea.MCDMng.GetTrianglePointHeight(ve.v[0]);
                TrianglePointHeight point2 = _drawArea.MCDMng.GetTrianglePointHeight(ve.v[1]);
                TrianglePointHeight point3 = _drawArea.MCDMng.GetTrianglePointHeight(ve.v[2]);
                if (point3 != null && point1 != null && point2 != null)
                {
                    tripointsall subsetTri = new tripointsall(point1, point2, point3, "ns");
                    if (!SurveyMaths.iszero(subsetTri.Area()))
                    {
                        triangles.Add(subsetTri);
                        draw = true;
                    }
                }
                if (!draw)
                {
                    // Stepping i back after RemoveAt tests the entry that moved into slot i.
                    mergedVertexEdgeexData.RemoveAt(i);
                    i--;
                }
            }

            return ret;

        }

        /// <summary>
        /// Volume Message results cut and fill
        /// </summary>
        /// <returns></returns>
        public string[] VolumeCalcCutFill()
        {
            // The ten-slot array is replaced by the volume manager's results through the ref
            // parameter.
            string[] results = new string[10];
            VolumeCalcCutFill(_drawArea.MCDMng.GetTriangleEdgeVertexList(null), ref results);
            return results;
        }

        /// <summary>
        /// Cut and Fill Volumes
        /// </summary>
        /// <param name="mergedVertexEdgeexData">The merged vertex edgeex data.</param>
        /// <param name="results">The results.</param>
        /// <returns>Anything other than Zero shouild Error</returns>
        public bool VolumeCalcCutFill(ArrayList mergedVertexEdgeexData, ref string[] results)
        {
            // cancel is never set below, so false is returned in every case.
            bool cancel = false;
            // Pruning first removes valid triangles with a missing vertex record; the loop below
            // would otherwise reject those with an exception.
            RemoveDuplicateVolumeTriangles(mergedVertexEdgeexData);
            VolTriList = new ArrayList();
            VolumeManager volman = new VolumeManager(_drawArea);

            for (int i = 0; i < mergedVertexEdgeexData.Count; i++)
            {
                VertexEdge ve = (VertexEdge)mergedVertexEdgeexData[i];
                if (!ve.IsValid())
                {
                    continue;
                }
                TrianglePointHeight point1 = _drawArea.MCDMng.GetTrianglePointHeight(ve.v[0]);
                TrianglePointHeight point2 = _drawArea.MCDMng.GetTrianglePointHeight(ve.v[1]);
                TrianglePointHeight point3 = _drawArea.MCDMng.GetTrianglePointHeight(ve.v[2]);
                if (point3 != null && point1 != null && point2 != null)
                {
                    tripointsall subsetNT = new tripointsall(point1, point2, point3, "ns");
                    // Each triangle adds its "ns" view and then its "ds" view, so the loop below
                    // reads them as consecutive pairs.
                    VolTriList.Add(subsetNT);
                    tripointsall subsetDT = new tripointsall(point1, point2, point3, "ds");
                    VolTriList.Add(subsetDT);
                }
                else
                {
                    throw (new Exception("Tri vertex missing. tri.VolumeCalcCutFill"));
                }
            }

            tripointsall NS;
            tripointsall DS;

            int i1 = 0;
            while (i1 < VolTriList.Count)
            {
                NS = (tripointsall)VolTriList[i1++];
                DS = (tripointsall)VolTriList[i1++];
                // When the two surfaces cross inside the triangle, the volume is split along the
                // crossing line. Otherwise one prism between the natural and design heights at the
                // three vertices is measured.
                if (NS.Overlaps(DS))
                {
                    double nx1 = 0; double ny1 = 0; double nz1 = 0;
                    double nx2 = 0; double ny2 = 0; double nz2 = 0;
                    double D1; double D2;

                    // Areas having common points normals and planes - this is defunct really
                    volman.SetParentArea(NS.ae, NS.an, NS.be, NS.bn, NS.ce, NS.cn);
                    // Each plane is written as n·p = D, where n is the cross product of edges AB
                    // and AC and D = n·A.
                    PlaneNormal(ref nx1, ref ny1, ref nz1, NS.be - NS.ae, NS.bn - NS.an, NS.bh - NS.ah, NS.ce - NS.ae, NS.cn - NS.an, NS.ch - NS.ah);
                    D1 = (nx1 * NS.ae + ny1 * NS.an + nz1 * NS.ah);
                    PlaneNormal(ref nx2, ref ny2, ref nz2, DS.be - DS.ae, DS.bn - DS.an, DS.bh - DS.ah, DS.ce - DS.ae, DS.cn - DS.an, DS.ch - DS.ah);
                    D2 = (nx2 * DS.ae + ny2 * DS.an + nz2 * DS.ah);

                    // Find intersection using cross product of normals (n2 X n1)
                    try
                    {
                        // The intersection matrix rows hold a segment's two ends, the point from
                        // PlaneIntersect and the design normal. The factor returned places the
                        // crossing at sect − fac × (nx2, ny2, nz2).
                        GeneralMatrix sect = SurveyMaths.PlaneIntersect(ref nx1, ref ny1, ref nz1, ref D1, ref nx2, ref ny2, ref nz2, ref D2);
                        GeneralMatrix intrinsects = new GeneralMatrix(new double[][]{
									new double[]{NS.ae, NS.an, NS.ah},
									new double[]{NS.be, NS.bn, NS.bh},
									new double[]{sect.GetElement(0, 0), sect.GetElement(1, 0), sect.GetElement(2, 0)},
									new double[]{nx2, ny2, nz2}});
                        double fac = SurveyMaths.ThreeDLineIntersect(intrinsects);

                        // check if the common a to b line is crossing the line intersect for either triangle - so not parallel tops and bottoms
                        double x0 = sect.GetElement(0, 0) - fac * nx2; double y0 = sect.GetElement(1, 0) - fac * ny2; double z0 = sect.GetElement(2, 0) - fac * nz2;
                        bool badAB = false;
                        // badAB is set when z0 lies between the heights of A and B, in either
                        // order.
                        if ((SurveyMaths.ispointgreaterthanorequalto(z0, NS.ah) && SurveyMaths.ispointgreaterthanorequalto(NS.bh, z0))
                            || (SurveyMaths.ispointgreaterthanorequalto(NS.ah, z0) && SurveyMaths.ispointgreaterthanorequalto(z0, NS.bh)))
                        {
                            badAB = true;
                        }

                        // Row 1 is replaced by C to test side AC. Then row 0 becomes B while row 1
                        // is still C, which tests side BC, so the order of these replacements
                        // matters.
                        intrinsects.SetElement(1, 0, NS.ce);
                        intrinsects.SetElement(1, 1, NS.cn);
                        intrinsects.SetElement(1, 2, NS.ch);
                        fac = SurveyMaths.ThreeDLineIntersect(intrinsects);
                        double x1 = sect.GetElement(0, 0) - fac * nx2; double y1 = sect.GetElement(1, 0) - fac * ny2; double z1 = sect.GetElement(2, 0) - fac * nz2;
                        bool badAC = false;
                        if ((SurveyMaths.ispointgreaterthanorequalto(z1, NS.ah) && SurveyMaths.ispointgreaterthanorequalto(NS.ch, z1))
                            || (SurveyMaths.ispointgreaterthanorequalto(NS.ah, z1) && SurveyMaths.ispointgreaterthanorequalto(z1, NS.ch)))
                        {
                            badAC = true;
                        }

                        intrinsects.SetElement(0, 0, NS.be);
                        intrinsects.SetElement(0, 1, NS.bn);
                        intrinsects.SetElement(0, 2, NS.bh);
                        fac = SurveyMaths.ThreeDLineIntersect(intrinsects);
                        double x2 = sect.GetElement(0, 0) - fac * nx2; double y2 = sect.GetElement(1, 0) - fac * ny2; double z2 = sect.GetElement(2, 0) - fac * nz2;
                        bool badBC = false;

                        if ((SurveyMaths.ispointgreaterthanorequalto(z2, NS.bh) && SurveyMaths.ispointgreaterthanorequalto(NS.ch, z2))
                            || (SurveyMaths.ispointgreaterthanorequalto(NS.bh, z2) && SurveyMaths.ispointgreaterthanorequalto(z2, NS.ch)))
                        {
                            badBC = true;
                        }

                        // Two flagged sides that share a vertex isolate that vertex. Its piece is
                        // a triangle to the two crossing points, and the rest is split into two
                        // triangles. Crossing points use the same height as top and bottom. Any
                        // other combination is treated as C isolated, using the AC and BC
                        // crossings.
                        if (badAB && badAC)
                        {
                            volman.CalculateVolume(NS.ae, NS.an, NS.ah, DS.ah, x0, y0, z0, z0, x1, y1, z1, z1);
                            volman.CalculateVolume(NS.be, NS.bn, NS.bh, DS.bh, x0, y0, z0, z0, x1, y1, z1, z1);
                            volman.CalculateVolume(NS.be, NS.bn, NS.bh, DS.bh, NS.ce, NS.cn, NS.ch, DS.ch, x1, y1, z1, z1);
                        }
                        else if (badAB && badBC)
                        {
                            volman.CalculateVolume(NS.be, NS.bn, NS.bh, DS.bh, x0, y0, z0, z0, x2, y2, z2, z2);
                            volman.CalculateVolume(NS.ae, NS.an, NS.ah, DS.ah, x0, y0, z0, z0, x2, y2, z2, z2);
                            volman.CalculateVolume(NS.ae, NS.an, NS.ah, DS.ah, NS.ce, NS.cn, NS.ch, DS.ch, x2, y2, z2, z2);
                        }
                        else
                        {
                            volman.CalculateVolume(NS.ce, NS.cn, NS.ch, DS.ch, x1, y1, z1, z1, x2, y2, z2, z2);
                            volman.CalculateVolume(NS.be, NS.bn, NS.bh, DS.bh, x1, y1, z1, z1, x2, y2, z2, z2);
                            volman.CalculateVolume(NS.be, NS.bn, NS.bh, DS.bh, NS.ae, NS.an, NS.ah, DS.ah, x1, y1, z1, z1);
                        }
                    }
                    catch
                    {
                        // If solving the planes or lines throws, the triangle is rejected and both
                        // views are dumped.
                        volman.RejectTriangle();
                        NS.Dump();
                        DS.Dump();
                    }
                }
                else
                {
                    volman.SetParentArea(NS.ae, NS.an, NS.be, NS.bn, NS.ce, NS.cn);
                    volman.CalculateVolume(NS.ae, NS.an, NS.ah, DS.ah, NS.be, NS.bn, NS.bh, DS.bh, NS.ce, NS.cn, NS.ch, DS.ch);
                }
            }

            // The volume manager's totals replace the caller's array.
            results = volman.GetResults();

            return cancel;
        }

        /// <summary>
        /// Planeheights the specified e.
        /// </summary>
        /// <param name="e">The e.</param>
        /// <param name="n">The n.</param>
        /// <param name="nx">The nx.</param>
        /// <param name="ny">The ny.</param>
        /// <param name="nz">The nz.</param>
        /// <param name="k">The k.</param>
        /// <returns></returns>
        public static double planeheight(double e, double n, double nx, double ny, double nz, double k)
        {
            // Solves nx·e + ny·n + nz·z = k for z. Example: normal (0,0,1) with k 5 gives 5 at any
            // position. An nz of 0 yields an infinite or NaN value rather than an exception.
            return (k - e * nx - n * ny) / nz;
        }

        /// <summary>
        /// Planenormals the specified nx.
        /// </summary>
        /// <param name="nx">the x.</param>
        /// <param name="ny">the y.</param>
        /// <param name="nz">the z.</param>
        /// <param name="ax">The ax.</param>
        /// <param name="ay">The ay.</param>
        /// <param name="az">The az.</param>
        /// <param name="bx">The bx.</param>
        /// <param name="by">The by.</param>
        /// <param name="bz">The bz.</param>
        public static void PlaneNormal(ref double nx, ref double ny, ref double nz, double ax, double ay, double az, double bx, double by, double bz)
        {
            //Find the normal
            nx = ay * bz - az * by;
            // nx, ny and nz together form the cross product a × b. Example: a (1,0,0) and b
            // (0,1,0) give (0,0,1), and parallel vectors give (0,0,0).
            ny = az * bx - ax * bz;
            nz = ax * by - ay * bx;
        }
        #endregion
    }
}
