/*
 * Traces chains of connected lines and two-point arcs in the drawing's visible layers, where
 * connection means a shared point number, and measures distances along them. The Find methods fill
 * pathObjectList and StartPoint/EndPoint by walking from a start point, choosing among the
 * entities at each junction by distance and bearing to a click location. The closed-path walk
 * backtracks through the nodes map, while FindAllRelatedEntites collects everything connected.
 * LoadPathEntityList turns the ordered entities into cached MCpathEntity geometry that the
 * chainage and direction methods read. The search helpers share hitids, hitPoints and commonobjs
 * as scratch state, so one instance runs one search at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;


using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

using JaltaRa;

using File_MCD;

namespace DrawTools
{
    [ComVisible(false)]
    public class MCpath : IDisposable
    {
        /// <summary>
        /// Holds the ordered entities of the current path. Each Find call refills it, and the
        /// chainage and reverse methods read it in this order.
        /// </summary>
        private ArrayList pathObjectList = new ArrayList(512);
        /// <summary>
        /// Caches MCpathEntity geometry built from pathObjectList. It is rebuilt only when empty,
        /// so anything that changes pathObjectList or its order must clear it, as Clear and
        /// ReversePath do.
        /// </summary>
        private ArrayList pathEntityList = new ArrayList();

        /// <summary>
        /// Backtracking record of the closed-path walk, keyed by step number. Each string has one
        /// character per candidate at that step: 'X' for taken or ruled out, '1' for still to try.
        /// </summary>
        private Dictionary<int, string> nodes = new Dictionary<int, string>();
        /// <summary>
        /// Point numbers of the path ends. 0 means unset, which IsPath, IsOpen and IsClosed depend
        /// on.
        /// </summary>
        public uint StartPoint;
        public uint EndPoint;
        /// <summary>
        /// Total set by GetTotalChainage. The other chainage methods use locals of the same name
        /// instead.
        /// </summary>
        private double chainage;

        /// <summary>
        /// Entity IDs already used or ruled out in the current search, which LoadRelatedObjects
        /// skips. SortedList.Add throws on a repeated key, so each ID must be added only once
        /// between clears.
        /// </summary>
        private SortedList hitids;
        /// <summary>
        /// Point numbers already expanded by LoadRelatedObjects. Only FindAllRelatedWorker reads
        /// it, through GetNextPoint, to pick the next point to expand.
        /// </summary>
        private SortedList hitPoints;
        /// <summary>
        /// Candidate entities meeting the current point, refilled at every step of a walk.
        /// </summary>
        private ArrayList commonobjs;

        public MCpath()
        {
            hitids = new SortedList(512);
            hitPoints = new SortedList(512);
            commonobjs = new ArrayList(16);

            Clear();
        }
        #region IDisposable Members

        public void Dispose()
        {

        }
        #endregion
        /// <summary>
        /// Resets the path but not the search scratch lists, which each worker clears itself.
        /// </summary>
        private void Clear()
        {
            nodes.Clear();
            pathEntityList.Clear();
            if (pathObjectList != null)
                pathObjectList.Clear();

            StartPoint = 0;
            EndPoint = 0;
        }

        public int Count
        {
            get
            {
                if (pathObjectList != null)
                    return pathObjectList.Count;

                return 0;
            }
        }

        public bool IsClosed
        {
            get
            {
                // A closed path starts and ends on the same nonzero point.
                return ((StartPoint != 0) && StartPoint == EndPoint);
            }
        }

        public bool IsOpen
        {
            get
            {
                return ((StartPoint != 0) && (EndPoint != 0) && (StartPoint != EndPoint));
            }
        }

        public ArrayList PathObjects
        {
            get
            {
                return pathObjectList;
            }
        }

        public bool IsPath
        {
            get
            {                
                // The chainage and reverse methods return early unless this holds, so a failed
                // closed search, which clears the path, leaves them with nothing to do.
                return ((pathObjectList.Count > 0) && StartPoint != 0 && EndPoint != 0);
            }
        }

        /// <summary>
        /// Chainage of a click is the sum of the full lengths of the segments before the matched
        /// one plus the distance along that segment. For example, with lengths {10, 5, 8}, index 2
        /// and chain 3, the result is 10 + 5 + 3 = 18. lengths must come from GetTotalChainage on
        /// the same path order.
        /// </summary>
        private double GetChainage(DrawAreaControl drawArea, PointW location, double[] lengths)
        {
            if (!IsPath)
                return 0.0;

            LoadPathEntityList(drawArea);

            double chainage = 0.0;

            int index = -1;
            double chain = GetChainage(drawArea, location.e, location.n, ref index);
            // The index stays -1 when no segment qualifies, and chain is then 0. A click on a
            // segment's end point returns the next index with chain 0, so the whole of that
            // segment is counted.
            if (index > -1)
            {
                for (int i = 0; i < lengths.Length; i++)
                {
                    if (i >= index)
                        break;

                    chainage += lengths[i];
                }

            }

            chainage += chain;
            return chainage;
        }

        /// <summary>
        /// Fills lengths with one length per MCpathEntity in path order and returns their sum, also
        /// storing it in the chainage field. The array needs at least one slot per entity.
        /// </summary>
        public double GetTotalChainage(DrawAreaControl drawArea, double[] lengths)
        {
            chainage = 0.0;
            LoadPathEntityList(drawArea);

            double pe = 0, pn = 0, fe = 0, fn = 0, lc = 0, lb = 0;            
            bool first = true;
            int index = 0;

            foreach (MCpathEntity entity in pathEntityList)
            {
                if (entity.IsLine)
                {
                    if (first)
                    {
                        pe = entity.apt.east;
                        pn = entity.apt.north;
                        first = false;
                    }
                    else
                    {
                        fe = entity.apt.east;
                        fn = entity.apt.north;
                        pe = fe;
                        pn = fn;
                    }


                    fe = entity.bpt.east;
                    fn = entity.bpt.north;

                    // polar converts the east and north difference into a bearing (lc) and a
                    // distance (lb). Only the distance, the straight length from apt to bpt, is
                    // kept.
                    JaltaRa.SurveyMaths.polar(fe - pe, fn - pn, ref lc, ref lb);

                    lengths[index] = lb;
                    chainage += lb;
                }
                else
                {
                    double brg1 = 0, brg2 = 0, radius = 0, angle = 0;

                    if (first)
                    {
                        pe = entity.apt.east;
                        pn = entity.apt.north;
                        fe = entity.bpt.east;
                        fn = entity.bpt.north;

                        JaltaRa.SurveyMaths.polar(pe - fe, pn - fn, ref lc, ref lb);
                        bool issame = JaltaRa.SurveyMaths.iszero(lb);

                        // Bearings from the centre to each end give the swept angle. The radius
                        // used is the one measured to bpt.
                        JaltaRa.SurveyMaths.polar(pe - entity.cpt.east, pn - entity.cpt.north, ref brg1, ref radius);
                        JaltaRa.SurveyMaths.polar(entity.bpt.east - entity.cpt.east, entity.bpt.north - entity.cpt.north, ref brg2, ref radius);
                        // The subtraction order follows the arc direction, so the swept angle is
                        // measured the way the arc turns.
                        if (entity.IsCCW)
                            angle = JaltaRa.SurveyMaths.degrees(brg1 - brg2);
                        else
                            angle = JaltaRa.SurveyMaths.degrees(brg2 - brg1);

                        // Arc length is the swept fraction of the circumference. For example, a
                        // radius of 10 and 90 degrees gives 2π·10/4 ≈ 15.71.
                        lb = (angle * 2 * Math.PI * radius / 360);

                        // When both ends coincide the chord is zero and the arc is taken as a full
                        // circle, so radius 10 gives about 62.83.
                        if (issame)
                            lb = ((double)radius) * 2 * Math.PI;

                        lengths[index] = lb;
                        chainage += lb;
                        first = false;
                    }
                    else
                    {
                        fe = entity.apt.east;
                        fn = entity.apt.north;
                        pe = fe;
                        pn = fn;

                        JaltaRa.SurveyMaths.polar(pe - entity.cpt.east, pn - entity.cpt.north, ref brg1, ref radius);
                        JaltaRa.SurveyMaths.polar(entity.bpt.east - entity.cpt.east, entity.bpt.north - entity.cpt.north, ref brg2, ref radius);
                        if (entity.IsCCW)
                            angle = JaltaRa.SurveyMaths.degrees(brg1 - brg2);
                        else
                            angle = JaltaRa.SurveyMaths.degrees(brg2 - brg1);

                        fe = entity.bpt.east;
                        fn = entity.bpt.north;

                        JaltaRa.SurveyMaths.polar(pe - fe, pn - fn, ref lc, ref lb);
                        bool issame = JaltaRa.SurveyMaths.iszero(lb);
                        lb = (angle * 2 * Math.PI * radius / 360);

                        if (issame)
                            lb = ((double)radius) * 2 * Math.PI;

                        lengths[index] = lb;
                        chainage += lb;
                    }

                }

                pe = fe;
                pn = fn;
                index++;
            }

            return chainage;
        }
        /// <summary>
        /// Picks the segment the point lies nearest to and returns the distance along it. The
        /// segment index goes out by ref and is left untouched if nothing qualifies. pe holds the
        /// best distance found so far, so a later segment replaces an earlier one only if it is at
        /// least as close.
        /// </summary>
        public double GetChainage(DrawAreaControl drawArea, double ieast, double inorth, ref int perpendicularSegmentIndex)
        {
            double πr = 0, πb = 0, fr = 0;
            // The large start value lets the first qualifying segment always win.
            double pe = 9.9999999999e+8;


            LoadPathEntityList(drawArea);

            double rperp = 0;
            int index = 0;
            int max = pathEntityList.Count;
            double chainage = 0;

            #region
            foreach (MCpathEntity entity in pathEntityList)
            {
                // A point on a segment's start returns that segment with chainage 0. A point on
                // its end returns the next index, so the caller counts the whole segment.
                if (SurveyMaths.issamepoint(entity.apt.east, ieast) && SurveyMaths.issamepoint(entity.apt.north, inorth))
                {
                    perpendicularSegmentIndex = index;
                    chainage = 0.0;
                    break;
                }
                else if (SurveyMaths.issamepoint(entity.bpt.east, ieast) && SurveyMaths.issamepoint(entity.bpt.north, inorth))
                {
                    perpendicularSegmentIndex = index + 1;
                    chainage = 0.0;
                    break;
                }

                bool isWithin = false;
                bool isEntity = false;
                double crosec = 0;
                {
                    if (entity.IsLine)
                    {
                        isEntity = true;

                        double lc = 0, lb = 0;

                        crosec = SurveyMaths.perpoffs(ieast, inorth, entity.apt.east, entity.apt.north, entity.bpt.east, entity.bpt.north, ref lc, ref lb, ref rperp);
                        // The point counts as beside the line when its along-line distance lies
                        // within the segment, with 0.0005 of slack at each end.
                        if ((lc <= (lb + .0005)) && (lc > -0.0005))
                        {
                            isWithin = true;

                            if (SurveyMaths.ispointlessthanorequalto(Math.Abs(crosec), pe))
                            {
                                perpendicularSegmentIndex = index; //begining segment
                                chainage = lc;
                            }
                        }

                    }
                    else
                    {
                        isEntity = true;
                        double brg2 = 0, arad = 0, lc = 0, lb = 0;
                        crosec = SurveyMaths.PerpendicularOffsetArc(ieast, inorth, entity.apt.ToPointD(), entity.bpt.ToPointD(), entity.cpt.ToPointD(), ref lc, ref lb, ref arad, ref brg2);
                        // For arcs, a positive lc or lb from PerpendicularOffsetArc is treated as
                        // the point falling beside the arc.
                        if ((lc > 0) || (lb > 0))
                        {
                            isWithin = true;

                            if (SurveyMaths.ispointlessthanorequalto(Math.Abs(crosec), pe))
                            {
                                perpendicularSegmentIndex = index; //begining segment.
                                chainage = lc;
                            }
                        }

                    }


                    if (isEntity)
                    {
                        crosec = Math.Abs(crosec);

                        SurveyMaths.polar(entity.apt.east - ieast, entity.apt.north - inorth, ref rperp, ref πr);
                        SurveyMaths.polar(entity.bpt.east - ieast, entity.bpt.north - inorth, ref rperp, ref πb);
                        SurveyMaths.polar(entity.apt.east - entity.bpt.east, entity.apt.north - entity.bpt.north, ref rperp, ref fr);

                        // Tightens pe to the nearer end-point distance, or to the perpendicular
                        // offset when the point is beside the segment and that is smaller.
                        if ((πr < pe) || (πb < pe) || (isWithin && crosec < pe))
                        {
                            pe = (πr < πb ? πr : πb);

                            if (isWithin && crosec < pe)
                                pe = crosec;

                            if ((index == 0) || (index == (max - 1)))
                            {
                                if (!SurveyMaths.ispointlessthanorequalto(fr, πr))
                                    SurveyMaths.ispointlessthanorequalto(fr, πb);
                            }
                        }
                    }
                }
                index++;
            }

            return chainage;

            #endregion
        }

        /// <summary>
        /// Reverses the path when the click lies in its second half, so chainage starts from the
        /// end nearer the click. For example, with a total of 40 and a click at 25, the path is
        /// reversed.
        /// </summary>
        public void SetDirectionFromClickPoint(DrawAreaControl drawArea, PointW location)
        {
            if (!IsPath)
                return;

            LoadPathEntityList(drawArea);

            //needed to determine chainage orientation.
            double[] lengths = new double[pathObjectList.Count];
            double totalLength = GetTotalChainage(drawArea, lengths);

            double chainage = GetChainage(drawArea, location, lengths);

            if (chainage >= (totalLength / 2))
                ReversePath(drawArea);
        }

        /// <summary>
        /// Walks pathObjectList from StartPoint, and FollowPath advances startPoint to each
        /// entity's far end. Entities for which FollowPath returns false are left out, so the cache
        /// can be shorter than pathObjectList.
        /// </summary>
        public void LoadPathEntityList(DrawAreaControl drawArea)
        {
            if (pathEntityList.Count == 0)
            {                
                uint startPoint = StartPoint;

                uint[] pointList = new uint[3]; //A, B, C
                char chType = Tool.LINE;

                foreach (Entity entity in pathObjectList)
                {
                    if (entity.FollowPath(ref startPoint, pointList, ref chType))
                    {
                        // pointList is reused for every entity, so MCpathEntity must take its
                        // values at construction.
                        MCpathEntity pathEntity = new MCpathEntity(drawArea.MCDMng, pointList, chType);
                        pathEntityList.Add(pathEntity);
                    }
                }

            }
        }

        /// <summary>
        /// Swaps the ends, reverses the object order and rebuilds the geometry cache to match.
        /// </summary>
        public void ReversePath(DrawAreaControl drawArea)
        {
            if (!IsPath)
                return;

            uint tempStart = StartPoint;
            StartPoint = EndPoint;
            EndPoint = tempStart;
            pathObjectList.Reverse();

            pathEntityList.Clear();
            LoadPathEntityList(drawArea);
        }
        /// <summary>
        /// Asks for successively nearest points, passing those found so far, for up to 256 tries.
        /// It accepts the first point that ends a line or arc and whose straight line to the click
        /// crosses no other line or arc.
        /// </summary>
        public uint FindStartPoint(DrawAreaControl db, PointW location)
        {
            int max = 256;
            int found = 0;
            uint[] ptno = new uint[max];
            for (int i = 0; i < max; i++)
            {
                ptno[i] = db.MCDMng.FindNearestMCPoint(location.e, location.n, true, ptno);
                if ((db.LayerMng.FindEntityEndPoint(ptno[i], typeof(DrawLine)) != null)
                  || (db.LayerMng.FindEntityEndPoint(ptno[i], typeof(Draw2PointArc)) != null))
                {
                    MCfilept pt = db.mcd.GetFilePoint(ptno[i]);
                    if (pt != null)
                    {
                        if (!IntersectsWith(db, ptno[i], pt.east, pt.north, location.e, location.n))
                        {
                            found = i;
                            break;
                        }
                    }
                }

                //Stop once the search returns the same point again.
                if (i > 0 && ptno[i] == ptno[i - 1])
                {
                    found = i;
                    break;
                }
            }

            // When nothing is accepted within 256 tries, found stays 0 and the very nearest point
            // is returned.
            return ptno[found];
        }

        /// <summary>
        /// Uses the start point's own location as the click location, and returns null when the
        /// point number does not exist.
        /// </summary>
        public ArrayList FindOpenPath(DrawAreaControl db, uint startptno)
        {
            MCfilept filept = db.MCDMng.GetFilePoint(startptno);
            if (filept != null)
                return FindPathWorker(db, ref startptno, filept.GetPointW(), false, false, false);
            return null;
        }

        public ArrayList FindOpenPath(DrawAreaControl db, uint startptno, PointW clickLocation)
        {                        
            return FindPathWorker(db, ref startptno, clickLocation, false, false, false);
        }
        /// <summary>
        /// Collects every line and arc connected to the start point through shared end points, in
        /// discovery order, rather than a single chain.
        /// </summary>
        public ArrayList FindAllRelatedEntites(DrawAreaControl db, uint startptno, PointW clickLocation)
        {
            return FindAllRelatedWorker(db, startptno, clickLocation, false, true);
        }

        /// <summary>
        /// Returns an empty list unless a loop back to a start point is found. startptno is updated
        /// to the end the loop was traced from.
        /// </summary>
        public ArrayList FindClosedPath(DrawAreaControl db, ref uint startptno, PointW clickLocation)
        {
            return FindPathWorker(db, ref startptno, clickLocation, true, false, false);
        }

        /// <summary>
        /// Also requires the click to lie inside the loop before accepting it.
        /// </summary>
        public ArrayList FindClosedPathMustBeInside(DrawAreaControl db, ref uint startptno, PointW clickLocation)
        {
            return FindPathWorker(db, ref startptno, clickLocation, true, false, true);
        }

        /// <summary>
        /// Flood fill: expands one point at a time, and every unused line or arc meeting it is
        /// appended to pathObjectList. The next point is an unexpanded end of the newest entities,
        /// or failing that of any entity found so far. The loop ends when GetNextPoint returns 0.
        /// </summary>
        private ArrayList FindAllRelatedWorker(DrawAreaControl db, uint startptno, PointW clickLocation, bool closed, bool allEntities)
        {           
            Clear();
            uint firstpt = startptno;
            long prevfed = -1;

            if (db.mcd.GetFilePoint(startptno) != null)
            {
                Entity pathObject = db.LayerMng.FindNearestLineArcEntity(startptno, clickLocation);
                if (pathObject != null)
                {
                    hitids.Clear();
                    prevfed = pathObject.ID;
                    LoadRelatedObjects(prevfed, pathObject, allEntities);
                }

                StartPoint = startptno;
                firstpt = startptno;

                // Clears the scratch lists before the flood starts, so the entities seeded above
                // do not carry over.
                hitids.Clear();
                hitPoints.Clear();
                commonobjs.Clear();
                pathObjectList.Clear();

                do
                {
                    commonobjs.Clear();
                    LoadRelatedObjects(db, firstpt, allEntities);
                    firstpt = 0;
                    if (commonobjs.Count > 0)
                    {
                        firstpt = GetNextPoint(commonobjs);
                    }

                    if (firstpt == 0)
                    {
                        firstpt = GetNextPoint(pathObjectList);
                    }
                    
                } while (firstpt != 0);
            }

            return pathObjectList;
        }
        /// <summary>
        /// Returns the first end point, start before end, not yet expanded, or 0 when every end has
        /// been expanded.
        /// </summary>
        private uint GetNextPoint(ArrayList entities)
        {
            foreach (Entity entity in entities)
            {
                uint start = 0;
                uint end = 0;

                entity.GetMCPointNos(ref start, ref end);

                if (!hitPoints.ContainsKey(start))
                    return start;

                if (!hitPoints.ContainsKey(end))
                    return end;
            }

            return 0;
        }
        /// <summary>
        /// Seeds the walk with the entity nearest the click at the start point. If that fails to
        /// give an open path or a loop back to the start, the walk is retried from the entity's
        /// other end, with startptno reporting the end used.
        /// </summary>
        private ArrayList FindPathWorker(DrawAreaControl db, ref uint startptno, PointW clickLocation, bool closed, bool allEntities, bool doInsideTest)
        {
            Clear();

            if (db.mcd.GetFilePoint(startptno) != null)
            {
                Entity pathObject = db.LayerMng.FindNearestLineArcEntity(startptno, clickLocation);

                if (pathObject != null)
                {
                    uint firstpt = startptno;
                    uint[] incoming = pathObject.GetAllPointNos();
                    int direction = 1;

                    // direction 0 means the start point is the entity's first point, so the retry
                    // begins at its last point: index 2 for an arc, 1 for a line.
                    if (startptno == incoming[0])
                        direction = 0;

                    FindPathWorker(db, firstpt, clickLocation, closed, allEntities, pathObject, doInsideTest);

                    if ((this.pathObjectList != null) && (this.pathObjectList.Count > 0))
                    {
                        // An open search accepts the first result. A closed one needs EndPoint
                        // back on the start.
                        if (this.EndPoint == firstpt || !closed)
                        {
                            startptno = firstpt;
                            return pathObjectList;
                        }
                    }

                    if (direction == 0)
                        firstpt = incoming[pathObject is Draw2PointArc ? 2 : 1];
                    else
                        firstpt = incoming[0];

                    // The inner worker calls Clear, so this attempt replaces the first one's
                    // result.
                    FindPathWorker(db, firstpt, clickLocation, closed, allEntities, pathObject, doInsideTest);

                    startptno = firstpt;
                }
                else
                    return FindPathWorker(db, startptno, clickLocation, closed, allEntities, null, doInsideTest);

            }

            return pathObjectList;
        }

        /// <summary>
        /// Depth-first walk with replay backtracking. Each attempt restarts at the start point and
        /// recomputes earlier steps by the same rules, reaching step s along the same route before
        /// switching to an untried candidate recorded in nodes. r is the current step, s the step
        /// to branch at, and n counts steps across all attempts, capped at pathLength.
        /// </summary>
        private ArrayList FindPathWorker(DrawAreaControl db, uint startptno, PointW clickLocation, bool closed, bool allEntities, Entity startObject, bool doInsideTest)
        {
            Clear();

            int r = 1;
            int s = 1;
            int n = 0;
            int pathLength = 20000;

            int objectSearchCount = 0;

            uint firstpt = startptno;

            bool end = false;
            bool firstLoop = true;
            long prevfed = -1;

            nodes.Clear();
            if (startObject != null)
                prevfed = startObject.ID;


            // Allows up to 10 attempts. Success adds 9999 to the counter to leave the loop.
            while (objectSearchCount < 10)
            {
                StartPoint = startptno;
                firstpt = startptno;

                // The previous attempt ended at its own branch step, so the branch point moves one
                // step back.
                if (r == s && s > 1)
                    s--;

                objectSearchCount++;

                r = 1;
                hitids.Clear();
                commonobjs.Clear();
                pathObjectList.Clear();

                bool notend = true;
                bool adjoining = false;
                uint lastpt = startptno;
                Entity nextPathObject = null;
                int entitiesCount = 1;
                end = false;
                bool dead = false;


                int candidate = 0;
                double min = 9.99999999e8;
                double brg2 = 0;

                while (notend)
                {
                    if (s < 1 || end)
                    {
                        break;
                    }

                    commonobjs.Clear();
                    adjoining = false;
                    // The first step offers only the seed entity, so the walk leaves along the
                    // clicked entity.
                    if (firstLoop && startObject != null)
                    {
                        LoadRelatedObjects(prevfed, startObject, allEntities);
                    }
                    else
                    {
                        //Get next set of anchor candidates anchored on same point.
                        LoadRelatedObjects(db, firstpt, allEntities);
                    }
                    firstLoop = false;
                    candidate = 0;
                    if (commonobjs.Count > 1)
                    {
                        min = 9.99999999e8;

                        // At the start point, the chosen entity is the one whose far end is
                        // nearest the click with a sightline to the click that crosses no other
                        // line or arc. Elsewhere, FindAdjoiningBearing chooses the turn toward the
                        // click.
                        if (lastpt == startptno)
                        {
                            double trad = 0.0;
                            uint test = 0;
                            int index = 0;
                            foreach (Entity ppath in commonobjs)
                            {
                                test = ppath.GetNextPointNo(firstpt);
                                MCfilept pt2 = db.mcd.GetFilePoint(test);
                                if (pt2 != null)
                                {
                                    if (!IntersectsWith(db, test, pt2.east, pt2.north, clickLocation.e, clickLocation.n))
                                    {
                                        JaltaRa.SurveyMaths.polar(pt2.east - clickLocation.e, pt2.north - clickLocation.n, ref brg2, ref trad);
                                        if (trad < min)
                                        {
                                            min = trad;
                                            candidate = index;
                                        }
                                    }
                                }
                                index++;
                            }
                        }
                        else
                        {
                            candidate = FindAdjoiningBearing(db, commonobjs, firstpt, lastpt, clickLocation.e, clickLocation.n);
                        }

                    }

                    #region

                    bool createNode = false;
                    if (nodes.ContainsKey(r))
                    {
                        if (r == s)
                        {
                            string str = nodes[r];
                            // At the branch step, a single candidate or no '1' left means this
                            // branch is exhausted. The walk then moves the branch point back and
                            // ends the attempt.
                            if (commonobjs.Count == 1 || !str.Contains("1"))
                            {
                                s--;
                                end = true;
                                continue;
                            }
                            else
                            {
                                int iod = -1;
                                int cou = 0;
                                foreach (char ch in str)
                                {
                                    if (ch != 'X')
                                    {
                                        iod = cou;
                                        break;
                                    }
                                    cou++;
                                }

                                if (iod > -1)
                                {
                                    if (candidate != iod)
                                    {
                                        if (iod < commonobjs.Count)
                                            candidate = iod;
                                    }
                                    // Takes the first untried candidate and marks it 'X' so the
                                    // next attempt moves on to a different one.
                                    nodes[r] = str.Substring(0, iod) + "X" + str.Substring(iod + 1);

                                }
                            }

                        }
                    }
                    else
                    {
                        // First arrival at this step makes it the newest branch point and records
                        // every candidate as untried except the one chosen.
                        s = r;
                        createNode = true;
                        int numberofcandidates = commonobjs.Count;

                        if (numberofcandidates == 1)
                            nodes.Add(r, "X");
                        else
                        {

                            StringBuilder sb = new StringBuilder();

                            for (int j = 0; j < numberofcandidates; j++)
                            {
                                if (j == candidate)
                                    sb.Append("X");
                                else
                                    sb.Append("1");
                            }

                            nodes.Add(r, sb.ToString());
                        }
                    }
                    #endregion

                    if (commonobjs.Count > candidate)
                    {
                        nextPathObject = (Entity)commonobjs[candidate];
                        // On the first departure from the start with several choices, only the
                        // chosen entity is marked used, so the other entities at the start stay
                        // available for closing the loop.
                        if ((lastpt == startptno) && (commonobjs.Count > 1) && !dead)
                        {
                            hitids.Clear();
                            if (!hitids.ContainsKey(nextPathObject.ID))
                                hitids.Add(nextPathObject.ID, true);

                            dead = true;

                            if (pathObjectList.Count == 1 && entitiesCount == 1)
                                entitiesCount = commonobjs.Count;
                        }

                        bool continueTest = true;

                        //Test that entity is not a closing entity.  
                        if (!(nextPathObject.GetType() == typeof(Draw2PointArc)))
                        {
                            uint start1 = 0, end1 = 0;
                            nextPathObject.GetMCPointNos(ref start1, ref end1);

                            foreach (Entity po in pathObjectList)
                            {
                                uint start2 = 0, end2 = 0;
                                po.GetMCPointNos(ref start2, ref end2);

                                // A line with the same two end points as an entity already in the
                                // path, in either order, duplicates it and is not added. Arcs are
                                // exempt, because two arcs can share end points with different
                                // shapes.
                                if ((start2 == start1 && end2 == end1) || (start2 == end1 && end2 == start1))
                                {
                                    continueTest = false;
                                }

                                if (!continueTest)
                                {
                                    // If this step's node was just created, the duplicate is
                                    // marked used and the node dropped. r is stepped back so that
                                    // the increment below repeats the same step number.
                                    if (createNode)
                                    {
                                        if (!hitids.ContainsKey(nextPathObject.ID))
                                            hitids.Add(nextPathObject.ID, true);

                                        nodes.Remove(r);
                                        r--;
                                        break;
                                    }
                                    else
                                        break;
                                }


                            }
                        }

                            if (continueTest)
                            {
                                lastpt = firstpt;
                                pathObjectList.Add(nextPathObject);
                                // Moves to the entity's far end. lastpt keeps the point just left
                                // for the bearing test and the closure check.
                                firstpt = nextPathObject.GetNextPointNo(firstpt);
                            }

                    }
                    else
                    {
                        // No candidates remain at this point, so the attempt ends at a dead end.
                        end = true;
                        continue;
                    }

                    r = r + 1;
                    n = n + 1;
                    if (!allEntities)
                    {
                        // A closure needs at least two entities. It is either a return to the
                        // start point or a step back to the point just left.
                        if (!adjoining && pathObjectList.Count >= 2)
                        {
                            bool set = false;
                            if (firstpt == startptno)
                            {
                                EndPoint = startptno;
                                set = true;
                            }
                            else if (firstpt == lastpt)
                            {
                                EndPoint = lastpt;
                                set = true;
                            }


                            if (set)
                            {
                                #region
                                uint start_point = startptno;
                                DrawPath path = new DrawPath(true);
                                int nt = 0;
                                foreach (Entity po in pathObjectList)
                                {
                                    // Orients each entity from the running start point. The
                                    // returned direction decides whether an arc is added as
                                    // clockwise or anticlockwise.
                                    bool isforward = po.SetContiguoseStringFromTo(ref start_point, null);

                                    char chType = Tool.LINE;

                                    if (po.GetType() == typeof(Draw2PointArc))
                                        chType = isforward ? Tool.CW : Tool.CCW;
                                    path.AddDrawEntity(po, chType, ref nt, isforward);
                                }

                                // Without the inside test, any closure is accepted. With it, the
                                // loop must contain the click point.
                                if (!doInsideTest || path.IsInside(clickLocation.e, clickLocation.n))
                                {
                                    objectSearchCount = objectSearchCount + 9999;

                                    break;
                                }

                                #endregion

                            }
                        }
                    }
                    if (n > pathLength)
                    {
                        break;
                    }

                }

                // An open search, or one that hit the step cap, stops after one attempt and
                // records the last point reached as EndPoint.
                if (!closed || n > pathLength)
                {
                    EndPoint = firstpt;
                    break;
                }
            }

            hitids.Clear();
            commonobjs.Clear();

            if (EndPoint == 0 && firstpt != 0)
                EndPoint = firstpt;


            // A closed search that did not end on its start point returns an empty path.
            if (closed)
            {
                if (pathObjectList != null && pathObjectList.Count > 0)
                {
                    if (EndPoint != StartPoint)
                    {
                        Clear();
                    }
                }
            }

            return pathObjectList;
        }


        /// <summary>
        /// Seeds the candidates with one entity. hitids must not already hold its ID, because
        /// SortedList.Add throws on a duplicate key, so callers clear hitids first.
        /// </summary>
        private void LoadRelatedObjects(long id, Entity Object, bool allEntities)
        {
            hitids.Add(id, true);
            commonobjs.Add(Object);
            if (allEntities)
                pathObjectList.Add(Object);
        }

        /// <summary>
        /// Adds every unused, valid DrawLine or Draw2PointArc on a visible, undeleted layer that
        /// ends at the point. The exact type check excludes subclasses.
        /// </summary>
        private void LoadRelatedObjects(DrawAreaControl db, uint lastfpt, bool allEntities)
        {
            if (!hitPoints.ContainsKey(lastfpt))
                hitPoints.Add(lastfpt, true);

            foreach (Layer layer in db.TheLayers)
            {
                if (layer.Deleted || !layer.IsVisible)
                    continue;

                foreach (Entity entity in layer.Items)
                {
                    if (entity.Deleted)
                        continue;

                    if (!(entity.GetType() == typeof(DrawLine) || entity.GetType() == typeof(Draw2PointArc)))
                        continue;

                    if (hitids.ContainsKey(entity.ID))
                        continue;

                    if (entity.IsValid() && entity.ContainsEndPoint(lastfpt))
                    {
                        bool add = true;
                        uint s1 = 0, e1 = 0, s2 = 0, e2 = 0;
                        entity.GetMCPointNos(ref s1, ref e1);
                        foreach (Entity ename in commonobjs)
                        {
                            ename.GetMCPointNos(ref s2, ref e2);

                            // An entity with the same end points as a candidate already gathered
                            // is marked used but not offered, so such duplicates never reappear.
                            if (s2 == s1 && e2 == e1 || s2 == e1 && e2 == s1)
                            {
                                add = false;
                                hitids.Add(entity.ID, true);
                                break;
                            }
                        }

                        if (add)
                        {
                            hitids.Add(entity.ID, true);
                            commonobjs.Add(entity);

                            if (allEntities)
                                pathObjectList.Add(entity);
                        }
                    }

                }
            }

        }

        /// <summary>
        /// Chooses among candidates at lastfpt, having arrived from prevlastfpt, by turning toward
        /// the click point (x, y). If the chosen candidate's far end has a blocked sightline to the
        /// click, the first candidate with a clear sightline is returned instead. Returns 0 when
        /// either point is missing.
        /// </summary>
        public int FindAdjoiningBearing(DrawAreaControl db, ArrayList commonobjs, uint lastfpt, uint prevlastfpt, double x, double y)
        {
            double dst = 0, ang = 0, brg2 = 0;
            int candid = 0;
            uint testpt = 0;
            bool[] cp = new bool[commonobjs.Count];
            MCfilept fptlast = db.mcd.GetFilePoint(lastfpt);

            MCfilept fptprevlast = db.mcd.GetFilePoint(prevlastfpt);
            if (fptlast != null && fptprevlast != null)
            {
                foreach (Entity po in commonobjs)
                {
                    testpt = po.GetNextPointNo(lastfpt);
                    MCfilept fpttest = db.mcd.GetFilePoint(testpt);
                    if (fpttest != null)
                    {
                        // cp records, per candidate, whether the straight line from its far end to
                        // the click crosses other geometry.
                        cp[candid] = IntersectsWith(db, testpt, fpttest.east, fpttest.north, x, y);
                        candid++;
                    }

                }
                candid = 0;

                double rad = 0.0;

                // ang is the bearing from the current point to the click, and brg2 the bearing
                // back along the incoming entity.
                JaltaRa.SurveyMaths.polar(x - fptlast.east, y - fptlast.north, ref ang, ref dst);
                JaltaRa.SurveyMaths.polar(fptprevlast.east - fptlast.east, fptprevlast.north - fptlast.north, ref brg2, ref rad);

                double[] balob = new double[commonobjs.Count];

                foreach (Entity po in commonobjs)
                {
                    testpt = po.GetNextPointNo(lastfpt);
                    MCfilept fpttest = db.mcd.GetFilePoint(testpt);
                    if (fpttest != null)
                    {
                        JaltaRa.SurveyMaths.polar(fpttest.east - fptlast.east, fpttest.north - fptlast.north, ref balob[candid], ref rad);
                        candid++;
                    }

                }

                int j = FindAdjoiningBearing(balob, ang, brg2);
                candid = 0;
                if (cp[j])
                {
                    foreach (bool b in cp)
                    {
                        if (!b)
                            return candid;

                        candid++;
                    }
                }
                return j;
            }
            return 0;
        }

        /// <summary>
        /// Keeps candidates lying on the opposite side of the click from the incoming back bearing
        /// and takes the one closest to the click. For example, with back bearing 0, click 90 and
        /// candidates {45, 135}, t becomes -1 and index 1 (135, 45 degrees from the click) is
        /// chosen. Returns 0 if none qualify.
        /// </summary>
        public int FindAdjoiningBearing(double[] brgs, double clickbrg, double lastbrg)
        {
            int candid = 0;
            double[] dimg = new double[brgs.Length];
            int[] dimc = new int[brgs.Length];

            double rdone = 0;
            // t flips the sense of the back bearing's turn toward the click. A tie (0) is treated
            // like anticlockwise and gives t = 1.
            int t = CompareBearing(lastbrg, clickbrg, ref rdone);
            if (t == 1)
                t = -1;
            else
                t = 1;

            for (int i = 0; i < brgs.Length; i++)
            {
                dimc[i] = CompareBearing(brgs[i], clickbrg, ref dimg[i]);
            }

            double min = 9999.0;
            for (int i = 0; i < brgs.Length; i++)
            {
                if (t == dimc[i] && dimg[i] < min)
                {
                    min = dimg[i];
                    candid = i;
                }
            }

            return candid;
        }

        /// <summary>
        /// Returns 1 when brg2 lies less than 180 degrees clockwise of brg1, and -1 otherwise, with
        /// deltaangle set to the turn in that direction. For example, 90 to 225 gives 1 and 135,
        /// while 10 to 350 gives -1 and 20. Equal bearings return 0 and leave deltaangle unchanged.
        /// </summary>
        public int CompareBearing(double brg1, double brg2, ref double deltaangle)
        {
            int delta = 0;
            if (JaltaRa.SurveyMaths.isequal(brg1, brg2))
                return 0;

            double opposite = SurveyMaths.degrees(brg1 + 180.0);
            if (brg2 > brg1)  //90 < 225
            {
                if ((brg2 - brg1) < 180.0)
                {
                    delta = 1;  //clockwise
                    deltaangle = brg2 - brg1;
                }
                else
                {

                    delta = -1; //anticlockwse
                    deltaangle = 180.0 + (180 - (brg2 - brg1));
                }
            }
            else //225 > 90
            {
                if ((brg1 - brg2) < 180.0)
                {
                    delta = -1;
                    deltaangle = brg1 - brg2;
                }
                else
                {
                    delta = 1;
                    deltaangle = 180.0 + (180 - (brg1 - brg2));
                }
            }

            return delta;
        }
 
        /// <summary>
        /// Reports whether the straight segment crosses any visible, undeleted line or arc.
        /// </summary>
        public bool IntersectsWith(DrawAreaControl db, uint ptno, double frome, double fromn, double toe, double ton)
        {
            foreach (Layer layer in db.TheLayers)
            {
                if (layer.Deleted || !layer.IsVisible) continue;

                foreach (Entity entity in layer.Items)
                {
                    if (entity == null) continue;

                    if (entity.Deleted) continue;

                    if ((entity.GetType() == typeof(DrawLine) || entity.GetType() == typeof(Draw2PointArc)))
                    {
                        // Entities ending at ptno are ignored, so the ones meeting the tested
                        // point itself never count as a crossing.
                        if (!entity.ContainsEndPoint(ptno))
                        {
                            if (entity.IntersectsWith(frome, fromn, toe, ton))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
    }
}
