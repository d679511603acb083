/*
 * Traces connected lines and two-point arcs in a drawing into an ordered chain between a start and
 * an end point number, and measures distances (chainages) along that chain. A search starts at a
 * point number and the line or arc nearest a click. It gathers every visible line or arc ending at
 * the current point, picks one by distance or bearing relative to the click, and steps to its far
 * end until the walk closes, dead-ends or reaches a step limit. For closed searches the fork
 * choices are kept per depth in the nodes map, so later attempts can try other branches. The
 * chosen entities sit in pathObjectList; LoadPathEntityList turns them once into segment objects,
 * which GetTotalChainage must measure into a lengths array before GetChainage can place a click on
 * the chain. FindAllRelatedEntites instead floods out to every line or arc connected to the start,
 * in the order found.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using File_MCD;
using JaltaRa;

namespace DrawTools
{
    public class MCpath : IDisposable
    {
        #region data
        /// <summary>
        /// Point number where the path begins; 0 means no path, and IsPath, IsOpen and IsClosed all
        /// treat 0 as unset. ReversePath swaps it with EndPoint.
        /// </summary>
        public uint StartPoint;
        /// <summary>
        /// Point number where the walk stopped; it equals StartPoint when the path closed on
        /// itself.
        /// </summary>
        public uint EndPoint;
        /// <summary>
        /// Fork memory for the closed-path search, keyed by depth (1 for the first step). Each
        /// string has one character per candidate entity at that depth: 'X' for a branch already
        /// taken or ruled out, '1' for one still to try. It survives across retries within one
        /// search and is emptied by Clear.
        /// </summary>
        Dictionary<int, string> nodes = new Dictionary<int, string>();
        ArrayList pathObjectList = new ArrayList(512);        // MC entities as defined in the MC file
        /// <summary>
        /// Built lazily by LoadPathEntityList and emptied whenever the path changes, so its indexes
        /// are the indexes used in the lengths array.
        /// </summary>
        ArrayList pathEntityList = new ArrayList();           // entities as defined in the MC file or divided into segments (lines and arcs)
        /// <summary>
        /// Only GetTotalChainage writes this total and returns it.
        /// </summary>
        double chainage = 0;
        /// <summary>
        /// IDs of entities already visited in the current walk, so LoadRelatedObjects does not
        /// offer them again. SortedList.Add throws on a duplicate key, which is why each Add here
        /// is either guarded by ContainsKey or preceded by a Clear.
        /// </summary>
        SortedList hitids;
        /// <summary>
        /// Point numbers already expanded by LoadRelatedObjects; GetNextPoint reads it to choose a
        /// point not yet visited. Only FindAllRelatedWorker clears it.
        /// </summary>
        SortedList hitPoints;
        /// <summary>
        /// Entities that share the current point, refilled by LoadRelatedObjects at each step;
        /// these are the candidates for the next step.
        /// </summary>
        ArrayList commonobjs;
        #endregion

        #region properties
        /// <summary>
        /// Number of entities in the chain, not of segments; 0 if the list is missing.
        /// </summary>
        public int Count
        {
            get
            {
                if (pathObjectList != null)
                {
                    return pathObjectList.Count;
                }
                return 0;
            }
        }
        /// <summary>
        /// A closed path ends on its own start point; a StartPoint of 0 never counts as closed.
        /// </summary>
        public bool IsClosed
        {
            get { return (this.StartPoint != 0 && this.StartPoint == this.EndPoint); }
        }
        public bool IsOpen
        {
            get { return (this.StartPoint != 0 && this.EndPoint != 0 && this.StartPoint != this.EndPoint); }
        }
        public ArrayList PathObjects
        {
            get { return pathObjectList; }
        }
        /// <summary>
        /// True only after a search that set both end points and kept at least one entity;
        /// FindAllRelatedEntites leaves EndPoint at 0, so its result never counts as a path.
        /// </summary>
        public bool IsPath
        {
            get { return (this.pathObjectList.Count > 0 && this.StartPoint != 0 && this.EndPoint != 0); }
        }

        #endregion

        #region construction
        /// <summary>
        /// Creates the visit tables and the candidate list, then starts with an empty path whose
        /// point numbers are both 0.
        /// </summary>
        public MCpath()
        {
            hitids = new SortedList(512);
            hitPoints = new SortedList(512);
            commonobjs = new ArrayList(16);
            Clear();
        }

        public void Dispose()
        {
        }
        #endregion

        #region public functions

        /// <summary>
        /// Resets the path, its segments and the fork memory. It leaves hitids and hitPoints
        /// alone, and callers clear those themselves.
        /// </summary>
        private void Clear()
        {
            nodes.Clear();
            // Emptying the segment cache here forces LoadPathEntityList to rebuild segments for
            // the next path.
            pathEntityList.Clear();
            if (pathObjectList != null)
                pathObjectList.Clear();
            this.StartPoint = 0;
            this.EndPoint = 0;
        }

        /// <summary>
        /// Places a location on the chain: finds the segment nearest the location and the distance
        /// along it, then adds the full length of every earlier segment. lengths must already hold
        /// per-segment lengths from GetTotalChainage. Example: lengths {10, 5, 8} with the nearest
        /// segment at index 2, 3 along it, gives 10 + 5 + 3 = 18. Returns 0 when there is no path.
        /// </summary>
        private double GetChainage(DrawAreaControl drawArea, PointW location, double[] lengths)
        {
            double retVal = 0, currretVal = 0;
            // get array of lengths in a path
            // get segment index
            // add length offset of previous segments
            if (!IsPath)
                return 0;
            LoadPathEntityList(drawArea);

            retVal = 0;

            int perpendicularSegmentIndex = -1;
            currretVal = GetChainage(drawArea, location.e, location.n, ref perpendicularSegmentIndex);
            // An index of -1 means no segment matched; the inner call then also returned 0, so the
            // result is 0.
            if (perpendicularSegmentIndex > -1)
            {
                for (int m = 0; m < lengths.Length; m++)
                {
                    // Only segments before the matched one contribute their whole length; an exact
                    // end-point match reports the next index, so the matched segment is counted in
                    // full with an offset of 0.
                    if (m >= perpendicularSegmentIndex) break;
                    retVal += lengths[m];
                }
            }
            retVal += currretVal;
            return retVal;
        }

        /// <summary>
        /// Measures each segment and writes its length into lengths at the segment's index,
        /// returning the sum. lengths needs room for every segment; SetDirectionFromClickPoint
        /// sizes it from pathObjectList.Count, which is never below the segment count because
        /// LoadPathEntityList adds at most one segment per entity. Lines use the straight distance
        /// between their ends; arcs use the angle swept at the centre.
        /// </summary>
        public double GetTotalChainage(DrawAreaControl drawArea, double[] lengths)
        {
            chainage = 0;
            // get array of lengths in a path
            // get segment index
            // add length offset of previous segments
            LoadPathEntityList(drawArea);

            double asta = 0, astn = 0;
            double ba = 0, bd = 0;
            double d = 0;
            double brg = 0;
            double startbrg = 0;

            bool isFirstPath = true;
            int segIndex = 0;
            foreach (MCpathEntity entity in pathEntityList)
            {
                if (entity.IsLine)
                {
                    // Both branches end up measuring from this entity's own start point, so each
                    // segment is measured on its own rather than from the previous segment's end.
                    if (isFirstPath)
                    {
                        asta = entity.apt.east;
                        astn = entity.apt.north;
                        isFirstPath = false;
                    }
                    else
                    {
                        ba = entity.apt.east;
                        bd = entity.apt.north;
                        asta = ba;
                        astn = bd;
                    }
                    ba = entity.bpt.east;
                    bd = entity.bpt.north;
                    // The second output of polar (d) becomes the segment length.
                    SurveyMaths.polar(ba - asta, bd - astn, ref brg, ref d);
                    lengths[segIndex] = d;
                    chainage += d;
                }
                else
                {
                    double cbrg = 0.0;
                    double endbrg = 0;
                    double rad1 = 0;
                    double ang = 0;
                    if (isFirstPath)
                    {
                        asta = entity.apt.east;
                        astn = entity.apt.north;
                        ba = entity.bpt.east;
                        bd = entity.bpt.north;
                        //current position
                        SurveyMaths.polar(asta - ba, astn - bd, ref brg, ref d);
                        // A zero chord means the arc starts and ends on the same point, and it is
                        // then measured as a full circle of 2πr.
                        bool isCord = SurveyMaths.iszero(d);
                        // The bearings from the centre to the arc's start and to its end give the
                        // swept angle; rad1 is left holding the centre-to-end distance, which
                        // serves as the radius.
                        SurveyMaths.polar(asta - entity.cpt.east, astn - entity.cpt.north, ref cbrg, ref rad1); // first is current position
                        SurveyMaths.polar(entity.bpt.east - entity.cpt.east, entity.bpt.north - entity.cpt.north, ref startbrg, ref rad1);
                        // The subtraction order follows the arc's direction, so the angle is
                        // measured the way the arc turns.
                        if (entity.IsCCW)
                        {
                            ang = SurveyMaths.degrees(cbrg - startbrg);
                        }
                        else
                        {
                            ang = SurveyMaths.degrees(startbrg - cbrg);
                        }
                        // Arc length is the swept fraction of the circumference, taking ang as
                        // degrees: a 90-degree arc of radius 10 gives 90 × 2π × 10 / 360 ≈ 15.71.
                        double arclength = ang * 2.0 * Math.PI * rad1 / 360.0;
                        if (isCord)
                        {
                            arclength = rad1 * 2.0 * Math.PI;
                        }
                        lengths[segIndex] = arclength;
                        chainage += arclength;
                        isFirstPath = false;
                    }
                    else
                    {
                        // Later arcs are measured in the same way as the first; only the order of
                        // the calls differs.
                        ba = entity.apt.east;
                        bd = entity.apt.north;
                        asta = ba;
                        astn = bd;
                        SurveyMaths.polar(asta - entity.cpt.east, astn - entity.cpt.north, ref cbrg, ref rad1);
                        SurveyMaths.polar(entity.bpt.east - entity.cpt.east, entity.bpt.north - entity.cpt.north, ref endbrg, ref rad1);
                        if (entity.IsCCW)
                        {
                            ang = SurveyMaths.degrees(cbrg - endbrg);
                        }
                        else
                        {
                            ang = SurveyMaths.degrees(endbrg - cbrg);
                        }
                        ba = entity.bpt.east;
                        bd = entity.bpt.north;
                        SurveyMaths.polar(asta - ba, astn - bd, ref brg, ref d);
                        bool isCord = SurveyMaths.iszero(d);
                        double arclength = ang * 2.0 * Math.PI * rad1 / 360.0;
                        if (isCord)
                        {
                            arclength = rad1 * 2.0 * Math.PI;
                        }
                        lengths[segIndex] = arclength;
                        chainage += arclength;
                    }
                }
                asta = ba;
                astn = bd;
                segIndex++;
            }

            return chainage;
        }

        //
        // Locate the nearest object to the east and north point location and return the chainage
        public double GetChainage(DrawAreaControl drawArea, double ieast, double inorth, ref int perpendicularSegmentIndex)
        {
            // Finds the segment the point lies on or nearest to, and how far along it the point
            // is. An exact match with a segment's start point gives that index and 0; a match with
            // its end point gives the next index and 0. Otherwise the last segment whose
            // perpendicular foot falls within it and whose offset is no more than the nearest
            // distance found so far wins, with its distance along. perpendicularSegmentIndex keeps
            // the caller's value if nothing matches.
            double retVal = 0;

            double fwdbrg = 0, bckbrg = 0;

            // nearestdist starts very large, so the first segment whose foot falls on it is always
            // taken.
            double a = 0, b = 0, perpoffs = 0, nearestdist = 9.9999999999e8;
            int i = 0;

            LoadPathEntityList(drawArea);

            foreach (MCpathEntity entity in pathEntityList)
            {
                if ((SurveyMaths.issamepoint(entity.apt.east, ieast) && SurveyMaths.issamepoint(entity.apt.north, inorth)))
                {
                    perpendicularSegmentIndex = i;
                    retVal = 0;
                    break;
                }
                else if ((SurveyMaths.issamepoint(entity.bpt.east, ieast) && SurveyMaths.issamepoint(entity.bpt.north, inorth)))
                {
                    perpendicularSegmentIndex = i + 1;
                    retVal = 0;
                    break;
                }
                else
                {
                    bool inperpendicular = false, isCalculated = false;
                    double offs = 0;
                    if (entity.IsLine)
                    {
                        isCalculated = true;
                        double t = 0, m = 0;
                        offs = SurveyMaths.perpoffs(ieast, inorth, entity.apt.east, entity.apt.north, entity.bpt.east, entity.bpt.north, ref t, ref m, ref perpoffs);
                        // t serves as the distance along the line and is compared with m, its
                        // length; the 0.0005 margin lets a point just past either end still count
                        // as on the segment.
                        if (t <= m + 0.0005 && t > -0.0005)
                        {
                            inperpendicular = true;
                            if (SurveyMaths.ispointlessthanorequalto(Math.Abs(offs), nearestdist))
                            {
                                perpendicularSegmentIndex = i;
                                retVal = t;
                            }
                        }
                    }
                    else
                    {
                        isCalculated = true;
                        double y0 = 0, y1 = 0, y2 = 0, y3 = 0;
                        offs = SurveyMaths.PerpendicularOffsetArc(ieast, inorth, entity.apt.ToPointD(), entity.bpt.ToPointD(), entity.cpt.ToPointD(), ref y2, ref y3, ref y0, ref y1);
                        // For arcs, y2 serves as the distance along the arc; a positive y2 or y3
                        // is treated as the foot falling on the arc.
                        if (y2 > 0 || y3 > 0)
                        {
                            inperpendicular = true;
                            if (SurveyMaths.ispointlessthanorequalto(Math.Abs(offs), nearestdist))
                            {
                                perpendicularSegmentIndex = i;
                                retVal = y2;
                            }
                        }
                    }
                    if (isCalculated)
                    {
                        offs = Math.Abs(offs);
                        SurveyMaths.polar(entity.apt.east - ieast, entity.apt.north - inorth, ref fwdbrg, ref a);
                        SurveyMaths.polar(entity.bpt.east - ieast, entity.bpt.north - inorth, ref bckbrg, ref b);

                        // nearestdist becomes the smallest of this segment's two end distances
                        // and, when the foot falls on it, its perpendicular offset; later segments
                        // must be at least this close to replace the choice.
                        if (a < nearestdist || b < nearestdist || (inperpendicular && offs < nearestdist))
                        {
                            nearestdist = a < b ? a : b;
                            if (inperpendicular && offs < nearestdist)
                            {
                                nearestdist = offs;
                            }
                        }
                    }
                }
                i++;
            }
            return retVal;
        }

        //
        // reverse the path if the click point is not closer to the start than to the end
        //
        public void SetDirectionFromClickPoint(DrawAreaControl drawArea, PointW location)
        {
            // GetTotalChainage must run first because it fills lengths for GetChainage. Example: a
            // total of 100 with the click at chainage 60 reverses the path, so the click then lies
            // at 40 from the new start.
            if (!this.IsPath)
                return;
            LoadPathEntityList(drawArea);
            // get array of lengths in a path
            // get segment index
            // add length offset of previous segments
            double[] lengths =
                new double[pathObjectList.Count];

            double totalchainage = GetTotalChainage(drawArea, lengths);
            double pointchainage = GetChainage(drawArea, location, lengths);

            if (!(pointchainage < (totalchainage / 2)))  // if not closer to start than end
                ReversePath(drawArea);
        }
        
        /// <summary>
        /// Builds the segments only while the list is empty, so it works as a cache; anything that
        /// reorders pathObjectList must empty pathEntityList first, as ReversePath and Clear do.
        /// startpointno is passed by reference from entity to entity, starting at StartPoint, and
        /// FollowPath fills points and elementType for one segment. An entity for which it returns
        /// false adds no segment, so segment indexes can lag behind entity indexes.
        /// </summary>
        public void LoadPathEntityList(DrawAreaControl drawArea)
        {
            if (this.pathEntityList.Count == 0)
            {
                uint startpointno = this.StartPoint;
                uint[] points = new uint[3];
                char elementType = Tool.LINE;



                foreach (Entity entity in pathObjectList)
                {
                    if (entity.FollowPath(ref startpointno, points, ref elementType))
                    {
                        MCpathEntity pe = new MCpathEntity(drawArea.MCDMng, points, elementType);
                        pathEntityList.Add(pe);
                    }
                }
                
            }
        }

        //
        // reverses the direction of a path
        //
        public void ReversePath(DrawAreaControl drawArea)
        {
            // Swapping the end points and reversing the entity order is not enough, because
            // segments hold start, end and turn direction; they are rebuilt from the reversed
            // list.
            if (!this.IsPath) return;
            uint ptNo = StartPoint;
            StartPoint = EndPoint;
            EndPoint = ptNo;
            pathObjectList.Reverse();
            pathEntityList.Clear();
            LoadPathEntityList(drawArea);
        }

        //------------------------------------------------------------------------------
        // FindStartPoint.  Step through the points nearest to the clicked location and
        //		return the first one that ends a line or arc and is reached from the
        //		clicked location without crossing another line or arc.
        //		Stops early when the same point is returned twice.
        //------------------------------------------------------------------------------
        public uint FindStartPoint(DrawAreaControl db, PointW location)
        {
            // Tries up to 256 nearest points in turn, passing ptnoarray as the skip list. A point
            // qualifies if it ends a DrawLine or Draw2PointArc, has file coordinates, and the
            // straight line from it to the click crosses no other line or arc. If none qualifies
            // within 256 tries, index stays 0 and the nearest point is returned anyway.
            int numberOfPoints = 256;
            int index = 0;
            uint[] ptnoarray = new uint[numberOfPoints];
            for (int i = 0; i < numberOfPoints; i++)
            {
                ptnoarray[i] = db.MCDMng.FindNearestMCPoint(location.e, location.n, true, ptnoarray/*skip*/);
                Entity lineEntity = db.LayerMng.FindEntityEndPoint(ptnoarray[i], typeof(DrawLine));
                Entity arcEntity = db.LayerMng.FindEntityEndPoint(ptnoarray[i], typeof(Draw2PointArc));
                if (lineEntity != null || arcEntity != null)
                {
                    MCfilept filept = db.mcd.GetFilePoint(ptnoarray[i]);
                    if (filept != null)
                    {
                        if (!this.IntersectsWith(db, ptnoarray[i], filept.east, filept.north, location.e, location.n))
                        {
                            index = i;
                            break;
                        }
                    }
                }
                // On a repeat the repeated number is returned even though it did not qualify.
                if (i > 0 && ptnoarray[i] == ptnoarray[i - 1])
                {
                    index = i;
                    break;
                }
            }

            return ptnoarray[index];
        }

        //
        // FindOpenPath - find the whole path from the start point no that is not closed
        //
        public ArrayList FindOpenPath(DrawAreaControl db, uint startptno)
        {
            // The start point's own coordinates stand in for the click location; returns null if
            // the point number has no file point.
            MCfilept filept = db.MCDMng.GetFilePoint(startptno);
            if (filept != null)
            {
                return FindPathWorker(db, ref startptno, filept.GetPointW(), false, false, false);
            }
            return null;
        }

        /// <summary>
        /// Same open search, but the click location steers the choice of first entity and of
        /// branches.
        /// </summary>
        public ArrayList FindOpenPath(DrawAreaControl db, uint startptno, PointW clickLocation)
        {
            return FindPathWorker(db, ref startptno, clickLocation, false, false, false);
        }

        /// <summary>
        /// Collects every line or arc connected to the start point, not an ordered path.
        /// </summary>
        public ArrayList FindAllRelatedEntites(DrawAreaControl db, uint startptno, PointW clickLocation)
        {
            return FindAllRelatedWorker(db, startptno, clickLocation, false, true);
        }

        /// <summary>
        /// startptno may come back set to the other end of the first entity when the walk only
        /// closed from that end.
        /// </summary>
        public ArrayList FindClosedPath(DrawAreaControl db, ref uint startptno, PointW clickLocation)
        {
            return FindPathWorker(db, ref startptno, clickLocation, true, false, false);
        }

        /// <summary>
        /// As FindClosedPath, but a closed loop is kept only if the click lies inside it; otherwise
        /// the walk continues looking for another closure.
        /// </summary>
        public ArrayList FindClosedPathMustBeInside(DrawAreaControl db, ref uint startptno, PointW clickLocation)
        {
            return FindPathWorker(db, ref startptno, clickLocation, true, false, true);
        }
        #endregion

        #region private helper functions

        /// <summary>
        /// Flood fill over the connections: each pass collects the unvisited lines and arcs ending
        /// at the current point into pathObjectList (allEntities is true from
        /// FindAllRelatedEntites), marks the point visited, and moves to an unvisited end point,
        /// first among the entities just found, then among everything collected. It stops when
        /// GetNextPoint returns 0; each point and each entity is taken at most once. EndPoint stays
        /// 0.
        /// </summary>
        ArrayList FindAllRelatedWorker(DrawAreaControl db, uint startptno, PointW clickLocation, bool closed, bool allEntities)
        {
            Clear();
            uint fptext = startptno;
            long stid = -1;
            if (db.mcd.GetFilePoint(startptno) != null)
            {
                Entity selentity = db.LayerMng.FindNearestLineArcEntity(startptno, clickLocation);
                if (selentity != null)
                {
                    hitids.Clear();
                    stid = selentity.ID;
                    LoadRelatedObjects(stid, selentity, allEntities);
                }
                this.StartPoint = startptno;
                fptext = startptno;
                hitids.Clear();
                hitPoints.Clear();
                commonobjs.Clear();
                pathObjectList.Clear();
                do
                {
                    commonobjs.Clear();
                    LoadRelatedObjects(db, fptext, allEntities);
                    fptext = 0;	// assume end of path for start
                    if (commonobjs.Count > 0)
                        fptext = GetNextPoint(commonobjs); // always return start of another entity
                    if (fptext == 0)
                        fptext = GetNextPoint(pathObjectList); // try again, but loop finding a common end point
                } while (fptext != 0);
            }
            return pathObjectList;
        }

        /// <summary>
        /// Returns the first end point not yet in hitPoints, checking each entity's start before
        /// its end, or 0 once all are visited; 0 thus means no more points, matching its use as
        /// unset for StartPoint.
        /// </summary>
        uint GetNextPoint(ArrayList entities)
        {
            foreach (Entity entity in entities)
            {
                uint ptStart = 0, ptEnd = 0;
                entity.GetMCPointNos(ref ptStart, ref ptEnd);
                if (!hitPoints.ContainsKey(ptStart))
                {
                    return ptStart;
                }
                else if (!hitPoints.ContainsKey(ptEnd))
                {
                    return ptEnd;
                }
            }
            return 0;
        }

        //----------------------------------------------------------------------------
        // FindPath
        //	1. Find beginning line or arc point nearest to the point given.
        //  2. Store entity into array.
        //  3. Procede until error, or a point is reach for a second time.
        //  In the case where the path forks, use a nervouse wreck (sediment) approach
        //	Use an explicit stack to unload recursion
        // next_start is the selected point - start_ptno is the real start of the path.
        // Many paths can be selected using this method, therefore if the path is not closed,
        // try the path from the other direction.
        //----------------------------------------------------------------------------
        ArrayList FindPathWorker(DrawAreaControl db, ref uint startptno, PointW clickLocation, bool closed, bool allEntities, bool doInsideTest)
        {
            // Walks first from the given start point. An open search takes any result; a closed
            // one takes only a walk that ended back at that start. Otherwise it walks again from
            // the other end of the selected entity and reports that end through startptno. If no
            // line or arc is near the click, a single walk is made without a first entity.
            Clear();

            if (db.mcd.GetFilePoint(startptno) != null)
            {
                Entity selentity = db.LayerMng.FindNearestLineArcEntity(startptno, clickLocation);
                if (selentity != null)
                {
                    uint actualStartptno = startptno;
                    uint[] ptnos = selentity.GetAllPointNos();
                    int mcdIndex = 1;
                    // mcdIndex 0 means the start is the selected entity's first point, so the
                    // retry uses its other end: index 2 of GetAllPointNos for an arc, index 1 for
                    // a line. Any other start retries from index 0.
                    if (startptno == ptnos[0])
                        mcdIndex = 0;
                    FindPathWorker(db, actualStartptno, clickLocation, closed, allEntities, selentity, doInsideTest);

                    if (pathObjectList != null && pathObjectList.Count > 0)
                    {
                        if (this.EndPoint == actualStartptno || !closed)
                        {
                            startptno = actualStartptno;
                            return pathObjectList;
                        }
                    }

                    if (mcdIndex == 0)
                        actualStartptno = (selentity is Draw2PointArc) ? ptnos[2] : ptnos[1];
                    else
                        actualStartptno = ptnos[0];
                    // This second result is returned whether or not it closed; a closed walk that
                    // failed comes back empty because the inner worker clears it.
                    FindPathWorker(db, actualStartptno, clickLocation, closed, allEntities, selentity, doInsideTest);
                    startptno = actualStartptno;
                }
                else
                {
                    return FindPathWorker(db, startptno, clickLocation, closed, allEntities, null, doInsideTest);
                }
            }
            return pathObjectList;
        }


        /// <summary>
        /// Maximum number of restarts of the walk in one closed search.
        /// </summary>
        const int RECURSION_LEVEL_TARGET = 10;

        //----------------------------------------------------------------------------
        // FindPath
        //	1. Find beginning line or arc point nearest to the point given.
        //  2. Store entity into array.
        //  3. Procede until error, or a point is reach for a second time.
        //  In the case where the path forks, use a nervouse wreck (sediment) approach
        //	Use an explicit stack to unload recursion
        // next_start is the selected point - start_ptno is the real start of the path.
        //
        // Many paths can be selected using this method, therefore if the path is not closed,
        // try the path from the other direction.
        //----------------------------------------------------------------------------
        ArrayList FindPathWorker(DrawAreaControl db, uint startptno, PointW clickLocation, bool closed, bool allEntities, Entity startObject, bool doInsideTest)
        {
            // Walks from startptno one entity at a time, each step taking one of the lines or arcs
            // ending at the current point and moving to its far end. An open search stops after
            // one walk. A closed search restarts up to RECURSION_LEVEL_TARGET times, replaying
            // earlier choices and trying an untried branch at level ll, until the walk returns to
            // the start and, with doInsideTest, encloses the click. Steps over all attempts are
            // capped at maxllcount.
            Clear();

            // lvl is the depth of the current step and ll the depth at which a different branch is
            // tried next; both start at 1.
            int lvl = 1, ll = 1, retrylimit = 0, maxllcount = 20000, totalProcessedCount = 0;
            uint stptno = startptno;
            bool breturn = false, brtn = true;
            long stid = -1;
            nodes.Clear();
            if (startObject != null)
                stid = startObject.ID;
            while (retrylimit < RECURSION_LEVEL_TARGET)
            {
                this.StartPoint = startptno;
                stptno = startptno;
                // When the last attempt ended right at level ll, that fork is treated as used up
                // and the next attempt backtracks one level.
                if (lvl == ll && ll > 1)
                    ll--;                // <- backtrack
                retrylimit++;
                lvl = 1;
                // Each attempt rebuilds the walk from scratch; only nodes, ll, brtn and the step
                // count carry over.
                hitids.Clear();
                commonobjs.Clear();
                pathObjectList.Clear();
                bool isFirst = true, isHit = false;
                uint last_fpt = startptno;
                Entity pe = null;
                int saveCommonObjectCount = 1;
                breturn = false;

                bool isNextStartPointFound = false;

                // isFirst never changes, so an attempt ends only through breturn, a closure or the
                // step limit.
                while (isFirst)
                {
                    if ((ll < 1) | breturn)
                        break;
                    commonobjs.Clear();
                    isHit = false;
                    // brtn is true only on the very first step of the whole search, so the
                    // selected entity is used only then; every later step, including the first
                    // step of each retry, gathers candidates from the current point.
                    if (brtn && startObject != null)
                    {
                        LoadRelatedObjects(stid, startObject, allEntities);
                    }
                    else
                        LoadRelatedObjects(db, stptno, allEntities);
                    brtn = false;

                    int commonObjectIndexToUse = 0;
                    if (commonobjs.Count > 1)
                    {
                        double x2 = 0;
                        double arrayMinDist = 999999999;
                        double bearing = 0;
                        uint otherStart = 0;
                        int i = 0;
                        // While the walk is still at the start, the candidate chosen is the one
                        // whose far point is nearest the click among those whose far point sees
                        // the click without crossing another line or arc. The variable named
                        // bearing receives polar's second output, the one GetTotalChainage uses as
                        // a distance. Further along, FindAdjoiningBearing chooses by direction.
                        if (last_fpt == startptno)
                        {
                            foreach (Entity object1 in commonobjs)
                            {
                                otherStart = object1.GetNextPointNo(stptno);
                                MCfilept filept = db.mcd.GetFilePoint(otherStart);
                                if (filept != null)
                                {
                                    // selected point - test other points distance from selected point
                                    if (!(IntersectsWith(db, otherStart, filept.east, filept.north, clickLocation.e, clickLocation.n)))
                                    {
                                        SurveyMaths.polar(filept.east - clickLocation.e, filept.north - clickLocation.n, ref x2, ref bearing);
                                        if (bearing < arrayMinDist)
                                        {
                                            arrayMinDist = bearing;
                                            commonObjectIndexToUse = i;
                                        }
                                    }
                                }
                                i++;
                            }
                        }
                        else
                        {
                            commonObjectIndexToUse = FindAdjoiningBearing(db, commonobjs, stptno/*other end of line*/, last_fpt, clickLocation.e, clickLocation.n);
                        }
                    }

                    bool startNewZoneperhaps = false;
                    // A level already in nodes was reached before. At level ll the first '1'
                    // branch is taken and marked 'X'; when no '1' remains, or only one candidate
                    // exists, ll moves up one and this attempt ends. At other levels the heuristic
                    // choice is replayed.
                    if (nodes.ContainsKey(lvl))
                    {
                        if (lvl == ll)
                        {
                            string cmp = nodes[lvl];
                            if (commonobjs.Count == 1 || cmp.Contains("1") == false)
                            {
                                ll -= 1;
                                breturn = true;
                                continue;
                            }
                            // Example: "X1X" gives selectedIndex 1 and is stored back as "XXX".
                            int selectedIndex = -1;
                            int i = 0;
                            foreach (char c in cmp)
                            {
                                if (c == 'X')
                                {
                                    i++;
                                    continue;
                                }
                                selectedIndex = i;
                                break;
                            }
                            if (selectedIndex > -1 && commonObjectIndexToUse != selectedIndex && selectedIndex < commonobjs.Count)
                                commonObjectIndexToUse = selectedIndex;
                            if (selectedIndex > -1)
                                nodes[lvl] = cmp.Substring(0, selectedIndex) + "X" + cmp.Substring(selectedIndex + 1);
                        }
                    }// nodes ContainsKey
                    else
                    {
                        // A new depth becomes the backtrack level; its string marks the chosen
                        // candidate 'X' and the others '1', so three candidates with index 1
                        // chosen give "1X1".
                        ll = lvl;
                        startNewZoneperhaps = true;
                        int commonobjcount = commonobjs.Count;
                        if (commonobjcount == 1)
                        {
                            nodes[lvl] = "X";
                        }
                        else
                        {
                            System.Text.StringBuilder line = new System.Text.StringBuilder();
                            for (int i = 0; i < commonobjcount; i++)
                            {
                                if (i == commonObjectIndexToUse)
                                    line.Append("X");
                                else
                                    line.Append("1");
                            }
                            nodes[lvl] = line.ToString();
                        }
                    } // nodes ContainsKey
                    if (commonobjs.Count > commonObjectIndexToUse)
                    {
                        pe = (Entity)commonobjs[commonObjectIndexToUse];

                        // At the first fork met while still at the start, the visited set is reset
                        // to hold only the chosen entity; this happens once per attempt.
                        if (last_fpt == startptno && commonobjs.Count > 1 && !isNextStartPointFound)
                        {
                            hitids.Clear();
                            if (!hitids.ContainsKey(pe.ID))
                                hitids.Add(pe.ID, true);
                            isNextStartPointFound = true;

                            if (pathObjectList.Count == 1 && saveCommonObjectCount == 1)
                            {
                                saveCommonObjectCount = commonobjs.Count;
                            }
                        }
                        bool valid = true;
                        // A line joining the same two points as an entity already in the path is
                        // rejected; arcs skip this check. If the level was new, the rejected
                        // entity is marked visited and the level is dropped, so after the
                        // increment below lvl returns to the same depth (5 becomes 4, then 5
                        // again).
                        if (pe.GetType() != typeof(Draw2PointArc))
                        {
                            uint pt1 = 0, pt2 = 0;
                            pe.GetMCPointNos(ref pt1, ref pt2);
                            foreach (Entity poe in pathObjectList)
                            {
                                uint pto1 = 0, pto2 = 0;
                                poe.GetMCPointNos(ref pto1, ref pto2);
                                if ((pt1 == pto1 && pt2 == pto2) ||
                                    (pt1 == pto2 && pt2 == pto1))
                                {
                                    valid = false;
                                    if (startNewZoneperhaps)
                                    {
                                        if (!hitids.ContainsKey(pe.ID))
                                            hitids.Add(pe.ID, true);
                                        nodes.Remove(lvl);
                                        lvl -= 1;
                                    }
                                    break;
                                }
                            }
                        }
                        if (valid == true)
                        {
                            // Remember the point just left, then move to the entity's other end.
                            last_fpt = stptno;
                            pathObjectList.Add(pe);
                            stptno = pe.GetNextPointNo(stptno);
                        }
                    }
                    else
                    {
                        // No candidate at this point: a dead end ends the attempt.
                        breturn = true;
                        continue;
                    }

                    lvl += 1;
                    totalProcessedCount++;
                    // With two or more entities in the path, the walk counts as closed when it is
                    // back at the start, or when the entity just added leads back to the point it
                    // was entered from.
                    if (!allEntities && isHit == false && pathObjectList.Count >= 2)
                    {
                        bool tester = false;
                        // test for a closed path: (closing the path)
                        if (stptno == startptno)
                        {
                            EndPoint = startptno;
                            tester = true;
                        }
                        else if (stptno == last_fpt)
                        {
                            EndPoint = last_fpt;
                            tester = true;
                        }
                        if (tester)
                        {
                            // For the inside test the entities are chained into a temporary
                            // DrawPath, each oriented to continue from fsptno; an arc whose order
                            // had to be swapped is added as CW, otherwise CCW.
                            uint fsptno = startptno;
                            DrawPath tempsd = new DrawPath(true);
                            int index = 0;
                            foreach (Entity entity in pathObjectList)
                            {
                                bool changedOrder = entity.SetContiguoseStringFromTo(ref fsptno, null);
                                char lineType = Tool.LINE;
                                if (entity.GetType() == typeof(Draw2PointArc))
                                {
                                    lineType = changedOrder ? Tool.CW : Tool.CCW;
                                }
                                tempsd.AddDrawEntity(entity, lineType, ref index, changedOrder);
                            }
                            // Without doInsideTest any closure is kept; with it, a loop that does
                            // not contain the click is passed over and the walk goes on.
                            if (!doInsideTest || tempsd.IsInside(clickLocation.e, clickLocation.n))
                            {
                                retrylimit += 9999;	// <- exit quickly - found path.
                                break;//EXIT
                            }
                        }
                    } //  !allEntities && !hit
                    // The step count is not reset between attempts, so this caps the whole search.
                    if (totalProcessedCount > maxllcount)
                    {
                        breturn = true;
                        break;
                    }
                } // while (first)

                // Open searches finish after one walk, with the last point reached as EndPoint;
                // closed searches go round again.
                if (closed == false || totalProcessedCount > maxllcount)
                {
                    EndPoint = stptno;
                    break;
                }
                breturn = true;
            }

            hitids.Clear();
            commonobjs.Clear();

            if (EndPoint == 0 && stptno != 0)
            {
                EndPoint = stptno;
            }

            // A closed search that did not end at its start returns an empty list with both point
            // numbers 0.
            if (closed && pathObjectList != null && pathObjectList.Count > 0 && this.EndPoint != this.StartPoint)
            {
                Clear();
            }

            return pathObjectList;
        }

        //
        // called for the selected line or arc
        //
        void LoadRelatedObjects(long id, Entity Object, bool allEntities)
        {
            // Seeds the candidates with the selected entity itself. hitids must not already hold
            // id, since SortedList.Add throws on a duplicate key; both callers clear it first.
            hitids.Add(id, true);
            commonobjs.Add(Object);
            if (allEntities)
            {
                pathObjectList.Add(Object);
            }
        }

        //
        // get a collection of all lines (objects) that have the specified point number as an end point
        //
        void LoadRelatedObjects(DrawAreaControl db, uint lastfpt, bool allEntities)
        {
            // Gathers each line or arc on a visible, non-deleted layer that is itself not deleted,
            // not yet visited, passes IsValid and has lastfpt as an end point. GetType is compared
            // exactly, so subclasses of DrawLine or Draw2PointArc are not matched. Each entity
            // taken is marked in hitids so later steps do not offer it again.
            if (!hitPoints.ContainsKey(lastfpt))
            {
                hitPoints.Add(lastfpt, true);
            }
            foreach (Layer layer in db.TheLayers)
            {
                if (!layer.Deleted && layer.IsVisible)
                {
                    foreach (Entity entity in layer.Items)
                    {
                        if (!entity.Deleted)
                        {
                            if (entity.GetType() == typeof(DrawLine) || entity.GetType() == typeof(Draw2PointArc))
                            {
                                if (!hitids.ContainsKey(entity.ID) && entity.IsValid() &&
                                    entity.ContainsEndPoint(lastfpt))
                                {
                                    // skip an entity with the same end points as one already collected
                                    bool isthere = false;
                                    uint mpt1 = 0, mpt2 = 0;
                                    entity.GetMCPointNos(ref mpt1, ref mpt2);
                                    foreach (Entity poe in commonobjs)
                                    {
                                        uint pto1 = 0, pto2 = 0;
                                        poe.GetMCPointNos(ref pto1, ref pto2);
                                        // A second entity between the same pair of points, in
                                        // either direction, is marked visited but not offered,
                                        // whether it is a line or an arc.
                                        if ((mpt1 == pto1 && mpt2 == pto2) ||
                                            (mpt1 == pto2 && mpt2 == pto1))
                                        {
                                            isthere = true;
                                            hitids.Add(entity.ID, true);
                                            break;
                                        }
                                    }
                                    if (!isthere)
                                    {
                                        hitids.Add(entity.ID, true);
                                        commonobjs.Add(entity);
                                        if (allEntities)
                                        {
                                            pathObjectList.Add(entity);
                                        }
                                    }
                                }
                            }
                        }
                    }//layer object count
                }
            }//layer count

        }

        //
        // draws a line from the last line's other point to the current line's other
        // point to an actually end
        // of line.  take these lines, store their angles, and find the one that is closest
        // to the original lines mouse.  Typically this would be 179-180 degrees.
        //
        // params:		commonobjs - the entities that share the point
        //              lastfpt - the point shared by the entities
        //              prevlastfpt - the point previously used to find this node (for a fork)
        //              x - the east of the point that the mouse has clicked on
        //              y - the north of the point that the mouse has clicked on
        //
        public int FindAdjoiningBearing(DrawAreaControl db, ArrayList commonobjs, uint lastfpt, uint prevlastfpt, double x, double y)
        {
            // Chooses among entities meeting at lastfpt when the walk came from prevlastfpt. Each
            // candidate whose far point cannot see the click without crossing another line or arc
            // is flagged; then the bearings from lastfpt to the click, back to prevlastfpt and to
            // each far point go to the bearing overload. A flagged pick is replaced by the first
            // unflagged candidate; if all are flagged the pick stands. Returns 0 when either point
            // has no file point.
            int index = 0;
            double mouse_forward = 0.0;
            double parent_forward = 0.0;
            double dis = 0.0;
            uint object_this_side;
            bool[] osd = new bool[commonobjs.Count];
            MCfilept startPoint = db.mcd.GetFilePoint(lastfpt);
            MCfilept toPoint = db.mcd.GetFilePoint(prevlastfpt);
            if (startPoint != null && toPoint != null)
            {
                foreach (Entity entity in commonobjs)
                {
                    object_this_side = entity.GetNextPointNo(lastfpt);
                    MCfilept objectPoint = db.mcd.GetFilePoint(object_this_side);
                    if (objectPoint != null)
                    {
                        // initialise to the case where it was a false alarm in the clickpoint being within a segment
                        osd[index] = IntersectsWith(db, object_this_side, objectPoint.east, objectPoint.north, x, y);
                        index++;
                    }
                }

                index = 0;
                SurveyMaths.polar(x - startPoint.east, y - startPoint.north, ref mouse_forward, ref dis);
                SurveyMaths.polar(toPoint.east - startPoint.east, toPoint.north - startPoint.north, ref parent_forward, ref dis);
                double[] dists = new double[commonobjs.Count];
                foreach (Entity entity in commonobjs)
                {
                    object_this_side = entity.GetNextPointNo(lastfpt);
                    MCfilept objectPoint = db.mcd.GetFilePoint(object_this_side);
                    if (objectPoint != null)
                    {
                        // dists receives polar's first output, the bearing, which is what the
                        // bearing overload expects.
                        SurveyMaths.polar(objectPoint.east - startPoint.east, objectPoint.north - startPoint.north, ref dists[index], ref dis);
                        index++;
                    }
                }

                int selected = FindAdjoiningBearing(dists, mouse_forward, parent_forward);
                index = 0;

                // if the selected entity is a false alarm, use the first entity that is not
                if (osd[selected] == true)
                {
                    foreach (bool b in osd)
                    {
                        if (!b)
                        {
                            return index;
                        }
                        index++;
                    }
                }

                return selected;
            } //only if valid pointer
            return 0;
        }

        //
        // return the index of the bearing closest to the click bearing on the side away from the last bearing
        //
        public int FindAdjoiningBearing(double[] brgs, double clickbrg, double lastbrg)
        {
            // mustbe is the side of the click bearing opposite to the previous entity; among
            // candidates on that side, the one closest in angle to the click wins. Example: last
            // 0, click 90 gives mustbe -1; candidates 45, 100 and 200 give 1, -1 and -1 with gaps
            // 45, 10 and 110, so 100 is picked. A candidate exactly on the click bearing gives 0
            // and is never picked; with no match, index 0 is returned.
            int index = 0;
            double[] threshDist = new double[brgs.Length];
            int[] results = new int[brgs.Length];
            double div = 0, mindist;

            int mustbe = CompareBearing(lastbrg, clickbrg, ref div);
            mustbe = (mustbe == 1) ? -1 : 1;

            for (int i = 0; i < brgs.Length; i++)
            {
                results[i] = CompareBearing(brgs[i], clickbrg, ref threshDist[i]);
            }
            mindist = 9999;
            for (int i = 0; i < brgs.Length; i++)
            {
                if (mustbe == results[i] && threshDist[i] < mindist)
                {
                    mindist = threshDist[i];
                    index = i;
                }
            }
            return index;
        }

        //
        // return 1 if brg2 lies clockwise of brg1 within 180 degrees, -1 if anticlockwise, 0 if equal;
        // deltaangle receives the angle between them
        //
        public int CompareBearing(double brg1, double brg2, ref double deltaangle)
        {
            // Bearings are compared in degrees around a 360 circle, the shorter way round.
            // Example: brg1 350 and brg2 10 have a raw gap of 340, which is at least 180, so the
            // result is 1 with deltaangle 20. When the two are equal, deltaangle is left
            // unchanged.
            int i = 0;
            if (SurveyMaths.isequal(brg1, brg2))
                i = 0;
            else
            {
                if (brg2 > brg1)
                {
                    if ((brg2 - brg1) < 180.0)
                    {
                        i = 1;
                        deltaangle = brg2 - brg1;
                    }
                    else
                    {
                        i = -1;
                        deltaangle = 180.0 + (180.0 - (brg2 - brg1));
                    }

                }
                else
                {
                    if ((brg1 - brg2) < 180.0)
                    {
                        i = -1;
                        deltaangle = brg1 - brg2;
                    }
                    else
                    {
                        i = 1;
                        deltaangle = 180 + (180.0 - (brg1 - brg2));
                    }
                }
            }
            return i;
        }

        /// <summary>
        /// Reports whether the straight segment between the two coordinates crosses any visible
        /// line or arc. Entities that have ptno as an end point are ignored, so the lines meeting
        /// at the point under test do not count as crossings.
        /// </summary>
        public bool IntersectsWith(DrawAreaControl db, uint ptno, double frome, double fromn, double toe, double ton)
        {
            foreach (Layer layer in db.TheLayers)
            {
                if (!layer.Deleted && layer.IsVisible)
                {
                    foreach (Entity entity in layer.Items)
                    {
                        if (entity != null && !entity.Deleted)
                        {
                            if (entity.GetType() == typeof(DrawLine) || entity.GetType() == typeof(Draw2PointArc))
                            {
                                if (!entity.ContainsEndPoint(ptno) && entity.IntersectsWith(frome, fromn, toe, ton))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }
        #endregion
    }

}
