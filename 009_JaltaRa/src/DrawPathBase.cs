/*
 * Keeps a surveying path of numbered points joined by straight lines and circular arcs, and
 * provides the building, editing and geometric queries that drawing code runs on it. The path
 * lives in three parallel stores: point-number strings with arc direction markers, one item count
 * per entity, and east and north coordinate lists. Builders append entities and hand out generated
 * point numbers whenever 0 is passed. Walkers such as Reverse, GetExtents and
 * CheckForCrossingSegments read the path back as nodes through DrawPathIterator. Removal and
 * insertion work on all stores by index, so the stores must be kept in step for an index to mean
 * the same entity in each.
 */
using Base;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace JaltaRa
{
    /// <summary>
    /// Entity layout: a line adds one item (its point number), a count of 1 and one coordinate. An
    /// arc added by AddArc adds three items (to point, centre point, then "A" or "C"), a count of 3
    /// and two coordinates (to point, then centre). AddArcCentrePoint adds two items with a count
    /// of 2 and no coordinate. AddPoint, and through it the start-point constructor, adds an item
    /// and a count but no coordinate. Indices into the three stores therefore agree only for paths
    /// built wholly from lines that carry coordinates.
    /// </summary>
    public class DrawPathBase
    {
        public bool SystemFlag;             // ungraded, unscaled for display
        public bool NoMidPointsFlag;        // for LT special handling
        public bool NoArcsFlag;
        public bool SplitArcsFlag;
        public bool TangentExtensionsUsed;
        public bool DrawSmoothArcs;
        /// <summary>
        /// Current area as last handed to AddArea; the value it replaces is pushed onto
        /// pathDataAreas so GoBack can restore it.
        /// </summary>
        public double area;
        public double lastarea;
        /// <summary>
        /// Current perimeter, kept the same way as area through AddPerimeter, pathDataPerimeters
        /// and GoBack.
        /// </summary>
        public double perimeter;
        /// <summary>
        /// Set together with DrawSmoothArcs by SetSmoothArcs.
        /// </summary>
        public double ArcSegmentLengthForSmoothEdge;
        /// <summary>
        /// Longest straight piece AddLineSegments leaves before it inserts intermediate points; a
        /// value that SurveyMaths.iszero treats as zero turns the splitting off.
        /// </summary>
        public double LineMaxLength;
        /// <summary>
        /// Only read by ToString here, where it is printed after "OFF:".
        /// </summary>
        public double Offset;
        /// <summary>
        /// Updated by AddCoordinate and restored by GoBack; AddPathCoordinate and the other
        /// builders leave lastEast and lastNorth unchanged.
        /// </summary>
        public double lastEast;
        public double lastNorth;
        /// <summary>
        /// Point number of the first item, with 0 meaning that no point has been added yet.
        /// AddPointNo fills it from the first point it sees and Clear resets it; IsClosed compares
        /// it with EndPointNo.
        /// </summary>
        public uint StartPointNo;
        public bool Filled = false;
        public bool DisplayOnly;
        public int UID;
        public int ParentID;
        /// <summary>
        /// May be null; TextEntitiesList then hands out a new empty list, so anything added to that
        /// list is not kept.
        /// </summary>
        protected ArrayList textEntities;
        //
        // Path implementation lists
        protected List<double> pathDataEasts = new List<double>();
        /// <summary>
        /// With pathDataEasts, holds one coordinate per line entity and two per arc (the to point,
        /// then the centre); both lists are indexed the same way and must stay the same length.
        /// </summary>
        protected List<double> pathDataNorths = new List<double>();
        /// <summary>
        /// Point numbers as strings, plus "A" or "C" after each arc's to and centre numbers. Count
        /// reports the size of this list, so Count counts items, not entities.
        /// </summary>
        protected ArrayList pathDataItems = new ArrayList();
        //
        // First store the number of points for
        //	each entity in the path (1 or 3).
        protected List<int> pathDataItemCounts = new List<int>();
        //
        // Now only for zoomed path
        protected List<double> pathDataAreas = new List<double>();
        /// <summary>
        /// With pathDataAreas, forms two stacks of earlier values: AddArea and AddPerimeter push
        /// onto them and GoBack pops one value from each, so their depth follows the number of
        /// those calls not yet undone.
        /// </summary>
        protected List<double> pathDataPerimeters = new List<double>();
        /// <summary>
        /// Holds positions recorded by SetBadNode, which stores Count, the number of items at that
        /// moment. GetPointNode matches them against entity positions and
        /// GetFirstBadNodeCrossingPoint against node positions. These agree with item positions
        /// only while every earlier entity is a single item.
        /// </summary>
        protected List<int> pathBadNodes = new List<int>();
        //
        // Off set path implementation
        protected uint highPoint;
        /// <summary>
        /// Ceiling for highPoint, the counter behind generated point numbers. The constructors
        /// start highPoint at UInt32.MaxValue minus 50000 and lower this ceiling by 10.
        /// GetIncrementNextHighPoint then returns 4294917296 up to 4294967286, which is 49,991
        /// numbers, and throws after that. Clear resets neither value.
        /// </summary>
        private readonly uint testhighpoint = 4294967295u; //An unsigned integer. (0 to 4,294,967,295)
        /// <summary>
        /// Reset to true at the start of each CheckForCrossingSegments walk and set false when that
        /// walk finds a crossing.
        /// </summary>
        public bool ValidOffsetPath = true;
        /// <summary>
        /// AddLineSegments refuses a segment longer than this and returns 0 without adding
        /// anything.
        /// </summary>
        public double MaxDistance = 1000000;

        //properties

        public bool PriorArc
        {
            get
            {
                // After AddArc or AddArcCentrePoint the last item is the "A" or "C" marker, so
                // this one item tells whether the latest entity was an arc; an empty path gives
                // false.
                if(pathDataItems.Count > 0)
                {
                    if((pathDataItems[pathDataItems.Count - 1].ToString() == "A") ||
                        (pathDataItems[pathDataItems.Count - 1].ToString() == "C"))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public int CountCoordinates
        {
            get
            {
                if(pathDataEasts.Count > 0)
                {
                    return pathDataEasts.Count;
                }
                else
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// Number of items, not entities, so an arc contributes three. AverageSegments,
        /// RemoveAllAfterPoint and GetBestAverageDistanceFromPath use it as the path length.
        /// </summary>
        public int Count
        {
            get
            {
                if(pathDataItems.Count > 0)
                {
                    return pathDataItems.Count;
                }
                else
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// Number of entities, one per entry in pathDataItemCounts.
        /// </summary>
        public int CountEntities
        {
            get
            {
                if(pathDataItemCounts.Count > 0)
                {
                    return pathDataItemCounts.Count;
                }
                else
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// Closure is decided on point numbers, not coordinates: the start number must equal the
        /// number EndPointNo finds at the end. A path holding only its start point therefore
        /// reports closed. IsClosedCoordinates gives the coordinate test.
        /// </summary>
        public bool IsClosed
        {
            get
            {
                if(pathDataItems.Count > 0)
                {
                    if(StartPointNo == EndPointNo)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True for a closed path that visits no point number twice apart from its start. Arc
        /// centre numbers are gathered first and left out of the duplicate test, so arcs sharing a
        /// centre do not count as a revisit. Example: items 10,11,12,10 give true; items
        /// 10,11,12,11,10 give false because 11 turns up twice.
        /// </summary>
        public bool IsClosedAndSimple
        {
            get
            {
                if(pathDataItems.Count > 0)
                {
                    if(StartPointNo == EndPointNo)
                    {
                        SortedList<uint, bool> testPoints = new SortedList<uint, bool>();
                        SortedList<string, bool> testEntities = new SortedList<string, bool>();

                        uint startpoint = StartPointNo;
                        string prevpoint = "";

                        //set the entity markers
                        foreach(string item in pathDataItems)
                        {
                            // prevpoint trails the last non-marker item, so when a marker arrives
                            // it holds that arc's centre number, which is the item just before the
                            // marker.
                            if(item == "A" || item == "C")
                            {
                                if(!testEntities.ContainsKey(prevpoint))
                                {
                                    testEntities.Add(prevpoint, true);
                                }
                            }
                            else
                                prevpoint = item;
                        }

                        // exclude the start/end and the entity markers
                        foreach(string item in pathDataItems)
                        {
                            if(!testEntities.ContainsKey(item))
                            {
                                // Items that convert to 0 or to the start number are skipped. The
                                // start sits at both ends of a closed path, so including it would
                                // always report a duplicate.
                                uint itemPnt = StringTools.ToUInt32(item);
                                if(itemPnt != 0 && itemPnt != startpoint)
                                {
                                    if(!testPoints.ContainsKey(itemPnt))
                                    {
                                        testPoints.Add(itemPnt, true);
                                    }
                                    else
                                    {
                                        // A second sighting of a number means the path passes back
                                        // through that point.
                                        return false;
                                    }
                                }
                            }
                        }
                        return true;
                    }
                }
                return false;
            }
        }


        /// <summary>
        /// Compares the first and last stored coordinates with SurveyMaths.issamepoint, so closure
        /// within that tolerance counts; fewer than two coordinates give false.
        /// </summary>
        public bool IsClosedCoordinates
        {
            get
            {
                double e1 = 0;
                double n1 = 0;
                double e2 = 0;
                double n2 = 0;

                if(pathDataEasts.Count > 1)
                {
                    e1 = (double) pathDataEasts[ 0];
                    n1 = (double) pathDataNorths[ 0];
                    e2 = (double) pathDataEasts[ pathDataEasts.Count - 1 ];
                    n2 = (double) pathDataNorths[ pathDataEasts.Count - 1 ];

                    if(SurveyMaths.issamepoint( e1, e2 ) && SurveyMaths.issamepoint( n1, n2 ))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Gives 0 on an empty path. Otherwise GetLastPointNo picks the end point number, stepping
        /// back past an arc's centre and marker.
        /// </summary>
        public uint EndPointNo
        {
            get
            {
                if(pathDataItems.Count > 0)
                {
                    return GetLastPointNo();
                }
                return 0;
            }
        }

        public ArrayList TextEntitiesList
        {
            get
            {
                if(textEntities != null)
                {
                    return textEntities;
                }
                else
                {
                    return new ArrayList();
                }
            }
        }

        public string LayerName = "";
        public string StringName = "";
        public string StringType = "String";
        /// <summary>
        /// Red, green and blue as comma-separated text.
        /// </summary>
        public string FillColourRGB = "128,128,128";
        public int ArcSegmentCount = 72;

        public DrawPathBase()
        {
            highPoint = UInt32.MaxValue;

            //
            // To allow for various ways of computing the point no,
            //	for example: Fr1000b, reduce the maxvalue by 50000
            //	and the local testmax by 10.

            highPoint -= 50000;
            testhighpoint -= 10;
        }

        /// <summary>
        /// Does the same numbering setup as the parameterless constructor, written out instead of
        /// chained; UID and ParentID both take the given id.
        /// </summary>
        public DrawPathBase(int IDin)
        {
            UID = IDin;
            ParentID = IDin;
            highPoint = UInt32.MaxValue;

            highPoint -= 50000;
            testhighpoint -= 10;
        }
        public DrawPathBase( string name) : this()
        {
            StringName = name;
        }
        public DrawPathBase( string name,string type) : this()
        {
            StringName = name;
            StringType = type;
        }

        /// <summary>
        /// The start point is added as an item with a count of 1 but no coordinate, so callers add
        /// coordinates separately. Setting StartPointNo before AddPoint makes AddPointNo store
        /// start as given. With start 0, StartPointNo stays 0, and AddPointNo generates a number
        /// and makes it the start.
        /// </summary>
        public DrawPathBase(uint start,string layer,string code) : this()
        {
            LayerName = layer;
            StringName = code;
            StartPointNo = start;
            AddPoint( start);
        }

        /// <summary>
        /// Disposes only when passed true.
        /// </summary>
        public void Dispose(bool dispose)
        {
            if(dispose)
            {
                Dispose();
            } 
        } 

        /// <summary>
        /// Clear(true) drops the list objects as well as their contents. After this, the builders,
        /// which add to those lists, throw NullReferenceException; calling Clear again is tolerated
        /// by its null checks.
        /// </summary>
        public void Dispose()
        {
            Clear(true);
        }

        //this wipes out the arrays but does nothing else
        public void Clear()
        {
            this.Clear(false);
        }
 
        /// <summary>
        /// Resets StartPointNo, area and perimeter and empties every store; with destroy the lists
        /// are also set to null. highPoint and pathBadNodes are left as they are, so generated
        /// numbers keep rising after a clear.
        /// </summary>
        public void Clear(bool destroy)
        {
            StartPointNo    = 0 ;
            area            = 0 ;
            perimeter       = 0 ;

            if(pathDataItems != null)
                pathDataItems.Clear();

            if(pathDataItemCounts != null)
                pathDataItemCounts.Clear();

            if(pathDataEasts != null)
                pathDataEasts.Clear();

            if(pathDataNorths != null)
                pathDataNorths.Clear();

            if(pathDataPerimeters != null)
                pathDataPerimeters.Clear();

            if(pathDataAreas != null)
                pathDataAreas.Clear();

            if(textEntities != null)
                textEntities.Clear();

            if(destroy)
            {
                pathDataItems       = null;
                pathDataItemCounts  = null;
                pathDataEasts       = null;
                pathDataNorths      = null;
                pathDataPerimeters  = null;
                pathDataAreas       = null;
                textEntities        = null;
            } 
        }

        public void Dump()
        {
        }

        /// <summary>
        /// Example: StringName "K1", start 5, end 9, Offset 0, ParentID and UID 3 give "K1, 5, 9
        /// OFF: 0 PID: 3 ID: 3"; without a name the leading "K1, " is dropped.
        /// </summary>
        public override string ToString()
        {
            string ret;

            ret = StartPointNo.ToString() + ", " +
                            EndPointNo.ToString() +
                            " OFF: " + Offset.ToString() +
                            " PID: " + ParentID.ToString() +
                            " ID: " + UID.ToString();
            
            if(string.IsNullOrEmpty(StringName) == true)
                return ret;

            return StringName + ", " + ret;
        }

        //
        // End Public Functions
        // ==============================================
        // Path implementation
        // ==============================================
        // Path implementation accessor functions
        //

        public void AddPointAndCoordinate(uint data, PointD coord)
        {
            // Adds a full line entity: one item, one coordinate and a count of 1.
            AddPathCoordinate(data, coord.X, coord.Y);
        }

        /// <summary>
        /// Adds an item and a count of 1 without a coordinate, which leaves the coordinate lists
        /// one entry short of the items.
        /// </summary>
        public void AddPoint(uint data)
        {
            AddPointNo(data);
            pathDataItemCounts.Add(1);
        }

        /// <summary>
        /// Does nothing when the last item already has the same text, so repeating the current end
        /// point does not create a zero-length line. Example: last item "42" and data 42 add
        /// nothing.
        /// </summary>
        public void AddPointUnique(uint data)
        {
            if(pathDataItems.Count != 0)
            {
                string last = pathDataItems[pathDataItems.Count -1].ToString();
                if(data.ToString() == last)
                    return;
            }
            AddPointNo(data);
            pathDataItemCounts.Add(1);
        }

        /// <summary>
        /// Adds two items, the centre number and arctype as given (not passed through
        /// TranslateType), under a single count of 2 and with no coordinate.
        /// </summary>
        public void AddArcCentrePoint(uint centrePointNo,string arctype)
        {
            AddPointNo(centrePointNo);
            pathDataItems.Add(arctype);
            pathDataItemCounts.Add(2);
        }

        /// <summary>
        /// Both numbers go through StringTools.ToUInt32 before the uint overload takes over.
        /// </summary>
        public void AddArc(string fromToPointNo,string centrePointNo,string start,double tx,double ty, double cx,double cy)
        {
            uint ifromToPointNo = StringTools.ToUInt32(fromToPointNo);
            uint icentrePointNo = StringTools.ToUInt32(centrePointNo);

            AddArc(ifromToPointNo,icentrePointNo, start, tx,ty,cx,cy);
        }

        /// <summary>
        /// Either number may be 0, in which case AddPointNo gives it a generated number. The item
        /// order to, centre, marker is what GetLastPointNo, GetNode, GetPointNode and GetEntityType
        /// read back.
        /// </summary>
        public void AddArc(uint fromToPointNo,uint centrePointNo,string start,double tx,double ty, double cx,double cy)
        {
            //
            // add the arc from and to point
            AddPointNo(fromToPointNo);
            //
            // add the arc centre point
            AddPointNo(centrePointNo);

            // TranslateType turns start into "A" or "C".
            pathDataItems.Add(TranslateType(start));
            pathDataItemCounts.Add(3);
            //
            // This function does not add the 'from' coordinate
            //	because we assume it is already defined
            //	by the previous point definition but then does
            //	add the arc 'to' coordinate and the arcs central
            //	point coordinate.
            //
            // Add 'to' coordinate.
            AddSinglePathCoordinateOnly(tx, ty);
            //
            // Now the Arcs central point coordinate
            AddSinglePathCoordinateOnly(cx,cy);
        }

        /// <summary>
        /// Each insert goes to the same position and pushes the earlier one right, so inserting
        /// type, then centre, then to leaves the order to, centre, type. pos serves as both item
        /// index and entity index, and the two agree only when every earlier entity is a single
        /// item; position 0 always qualifies. Point numbers are stored as given, and no coordinates
        /// are inserted.
        /// </summary>
        public void InsertArc(string fromToPointNo,string centrePointNo,string start,int pos)
        {
            pathDataItems.Insert(pos,TranslateType(start));
            pathDataItems.Insert(pos,centrePointNo);
            pathDataItems.Insert(pos,fromToPointNo);
            pathDataItemCounts.Insert(pos,3);
        }

        // This function simply adds a path point
        // coordinate that can be used for zoom
        // or maxdistance determination.
        public void AddCoordinate( double e, double n)
        {
            // Only the coordinate lists grow here; the new position is also kept in lastEast and
            // lastNorth.
            lastEast = e ;
            pathDataEasts.Add(lastEast);

            lastNorth = n ;
            pathDataNorths.Add(lastNorth);
        }

        //methods we are going to use

        public void AddPathCoordinate(uint ptno,PointW coords)
        {
            AddPathCoordinate(ptno,coords.e,coords.n);
        }

        public void AddPathCoordinate(uint ptno,PointD coords)
        {
            AddPathCoordinate(ptno,coords.X,coords.Y);
        }

        public void AddSinglePathCoordinateOnly(PointW coord)
        {
            AddSinglePathCoordinateOnly(coord.e,coord.n);
        }

        public void AddSinglePathCoordinateOnly(PointD coord)
        {
            AddSinglePathCoordinateOnly(coord.X, coord.Y);
        }
        public void AddSinglePathCoordinateOnly(double e,double n)
        {
            //
            // This function does not increment the 
            //	item or entity count. It is assumed
            //	that the count and related item are
            //	already part of the path and all the
            //	is required is for coordinates for
            //	which no path items exist.
            pathDataEasts.Add(e);
            pathDataNorths.Add(n);
        }

        /// <summary>
        /// Replaces the last item's text. After an arc that last item is its direction marker
        /// rather than a point number. An empty path is left unchanged.
        /// </summary>
        public void UpdatePointNo(uint ptno)
        {
            if(pathDataItems.Count > 0)
            {
                pathDataItems[ pathDataItems.Count - 1 ]  = ptno.ToString();
            }
        }

        /// <summary>
        /// The first point added sets StartPointNo, and 0 at any position is replaced by a number
        /// from GetIncrementNextHighPoint. Example: on an empty path with a fresh counter,
        /// AddPointNo(0) stores "4294917296" and makes it the start.
        /// </summary>
        public void AddPointNo(uint ptno)
        {
            if(StartPointNo == 0)
            {
                if(ptno == 0)
                {
                    StartPointNo = GetIncrementNextHighPoint();
                }
                else
                {
                    StartPointNo = ptno;
                }
                pathDataItems.Add(StartPointNo.ToString());
            }
            else if(ptno == 0)
            {
                pathDataItems.Add(GetIncrementNextHighPoint().ToString());
            }
            else
            {
                pathDataItems.Add(ptno.ToString());
            }
        }

        public void InsertPathCoordinate(uint ptno,double e,double n,int pos)
        {
            //
            // This function inserts a MapItem ( line or curve )
            //	into the internal path arrays by subordinate function
            //	calls to insert values into the Items ArrayList as
            //	well as the Double coordinate arrays. The inserrtion
            //	position is incremented by the degree of filling the
            //	MapItem makes (2 for line, 4 for curve).
            //
            // insert the 'to' point no
            InsertPoint(ptno,pos);
            // now we insert the 'to' coordinate
            pathDataEasts.Insert(pos,e);
            // pos is used unchanged for items, coordinates and counts alike. These line up only
            // when every entity before pos is a single-item line with one coordinate.
            pathDataNorths.Insert(pos,n);
            //
            // We also insert a line entity here
            // ready to be modified in line with
            // curve processing.
            pathDataItemCounts.Insert(pos,1);
        }

        /// <summary>
        /// Inserts an item only. 0 is replaced by a generated number, but StartPointNo is not
        /// touched here, even at position 0.
        /// </summary>
        public void InsertPoint(uint ptno,int pos)
        {
            if(ptno == 0)
            {
                pathDataItems.Insert( pos ,GetIncrementNextHighPoint().ToString());
            }
            else
            {
                pathDataItems.Insert( pos ,ptno.ToString());
            }
        }

        public int AddLineSegments( uint ptnoto, PointD from , PointD to )
        {
            return AddLineSegments( ptnoto,from.X,from.Y,to.X,to.Y);
        }

        /// <summary>
        /// Adds the end point te, tn and, when LineMaxLength is set, evenly spaced points before
        /// it, each with a generated number; the start point must already be on the path. Points go
        /// at LineMaxLength, 2×LineMaxLength and so on while more than 1.5×LineMaxLength remains,
        /// so after any split the last piece is over half and at most 1.5 times the limit. Example:
        /// limit 10 and length 32 give points at 10 and 20, a last piece of 12 and a return of 2;
        /// length 14 gives none.
        /// </summary>
        public int AddLineSegments(uint to,
                                    double fe, double fn,
                                    double te, double tn )
        {
            int ret = 0;

            double pdist = 0,
                pbear     = 0;

            // pbear and pdist come from SurveyMaths.polar on the two ends, and coordAddition later
            // steps along pbear from the from point, so the argument order here fixes which way
            // the points are laid.
            SurveyMaths.polar( te,tn,fe,fn, ref pbear,ref pdist);

            // A segment longer than MaxDistance is dropped whole, with no end point added. The 0
            // returned looks the same as a short segment that needed no splitting.
            if(pdist > MaxDistance)
            {
                return 0;
            }
            if(!SurveyMaths.iszero(LineMaxLength))
            {
                if(pdist > LineMaxLength)
                {
                    double d = LineMaxLength * 1.5;
                    double pd = 0;

                    double e = 0,
                        n = 0;

                    while(pdist > d)
                    {
                        pd += LineMaxLength;

                        e = fe;
                        n = fn;

                        SurveyMaths.coordAddition( pbear,pd, ref e,ref n);

                        pdist -= LineMaxLength;

                        AddPathCoordinate( 0,e , n);
                        ret++;
                    }
                }
            }
            AddPathCoordinate( to, te, tn );

            return ret;
        }

        /// <summary>
        /// Always adds exactly one midpoint with a generated number, then the end point, and
        /// returns 1. Example: from (0,0) to (10,0) the midpoint is placed 5 along the bearing. The
        /// start point must already be on the path.
        /// </summary>
        public int SplitLineSegment(uint to,
                                     double fe, double fn,
                                     double te, double tn)
        {
            int ret = 0;

            double pdist = 0,
                pbear     = 0;

            SurveyMaths.polar( te,tn,fe,fn, ref pbear,ref pdist);

            double d = pdist / 2d ;
            double mide = fe;
            double midn = fn;

            SurveyMaths.coordAddition( pbear, d, ref mide,ref midn);

            AddPathCoordinate( 0, mide, midn );
            ret++;

            AddPathCoordinate( to, te, tn );

            return ret;
        }

        /// <summary>
        /// Records Count, the number of items so far, as the bad position; pathBadNodes describes
        /// how it is matched later.
        /// </summary>
        public void SetBadNode()
        {
            pathBadNodes.Add(Count);
        }

        /// <summary>
        /// Moves the current end instead of adding a new one: the last item's text and the last
        /// coordinate are overwritten and the counts are untouched. Empty coordinate lists are left
        /// as they are.
        /// </summary>
        public void UpdatePathCoordinate( uint ptno,double e,double n )
        {
            //now we add the final coordinate or overwrite
            // the last one
            UpdatePointNo( ptno);
            if(pathDataEasts.Count > 0)
            {
                pathDataEasts[ pathDataEasts.Count - 1] = e;
            }
            if(pathDataNorths.Count > 0)
            {
                pathDataNorths[ pathDataNorths.Count - 1] = n;
            }
        }

        /// <summary>
        /// Standard line step used by most builders. It adds one item (0 becomes a generated
        /// number, and the first item sets StartPointNo), one coordinate and a count of 1, which
        /// keeps the three stores in step.
        /// </summary>
        public void AddPathCoordinate( uint ptno,double e,double n )
        {
            //now we add the final coordinate or overwrite
            // the last one
            AddPointNo( ptno);
            pathDataEasts.Add(e);
            pathDataNorths.Add(n);
            pathDataItemCounts.Add(1);
        }

        /// <summary>
        /// Compares the given bearing with the bearing between the last two stored coordinates,
        /// whatever entities they belong to; fewer than two coordinates give false.
        /// </summary>
        public bool IsLastSegmentOnSameBearing( double bearing)
        {
            if( pathDataEasts.Count > 1)
            {
                double bservedBearing = SurveyMaths.bearing( 
                        pathDataEasts[ pathDataEasts.Count - 1 ],
                        pathDataNorths[ pathDataNorths.Count - 1 ],
                        pathDataEasts[ pathDataEasts.Count - 2 ],
                        pathDataNorths[ pathDataNorths.Count - 2 ] );

                return SurveyMaths.issamebearingbothdirectionsDgs( bearing,bservedBearing );
            }
            return false;
        }

        /// <summary>
        /// Finds the path's end position and reports whether a new segment from→to joins there.
        /// from matching gives true with reversed false; only to matching gives true with reversed
        /// true; an empty path gives false.
        /// </summary>
        public bool IsContiguosPathCoordinate(PointD from, PointD to ,ref bool reversed)
        {
            reversed = false;

            double e = 0;
            double n = 0;

            if(pathDataEasts.Count > 0)
            {
                // A count other than 1 means the last entity stored two coordinates, the to point
                // and then the centre, so the end position is the one before last.
                if(pathDataItemCounts[ pathDataItemCounts.Count - 1] == 1)
                {
                    e = (double) pathDataEasts[ pathDataEasts.Count - 1];
                    n = (double) pathDataNorths[ pathDataNorths.Count - 1];
                }
                else
                {
                    e = (double) pathDataEasts[ pathDataEasts.Count - 2];
                    n = (double) pathDataNorths[ pathDataNorths.Count - 2];
                }

                if(SurveyMaths.issamepoint( from.X, e ) && SurveyMaths.issamepoint( from.Y, n ))
                {
                    return true;
                }

                if(SurveyMaths.issamepoint( to.X, e ) && SurveyMaths.issamepoint( to.Y, n ))
                {
                    reversed = true;
                    return true;
                }
            }
            return false;
        }

        // adds single path coordinate for connection with new path
        // ensuring they are contiguos. This is used with line look up
        // where new lines may have a better from point if they follow
        // on form existing lines.
        public bool AddContiguosPathCoordinate(uint ptnof,uint ptnot,PointD from, PointD to)
        {
            double e = 0;
            double n = 0;

            if(pathDataEasts.Count > 0)
            {
                if(pathDataItemCounts[ pathDataItemCounts.Count - 1] == 1)
                {
                    e = (double) pathDataEasts[ pathDataEasts.Count - 1];
                    n = (double) pathDataNorths[ pathDataNorths.Count - 1];
                }
                else
                {
                    e = (double) pathDataEasts[ pathDataEasts.Count - 2];
                    n = (double) pathDataNorths[ pathDataNorths.Count - 2];
                }

                // The end of the new segment that touches the path is already there, so only its
                // far end is appended: to with ptnot when from touches, or from with ptnof when to
                // touches. Example: a path ending at (5,5) with from (7,7) and to (5,5) appends
                // (7,7) numbered ptnof.
                if(SurveyMaths.issamepoint( from.X, e ) && SurveyMaths.issamepoint( from.Y, n ))
                {
                    AddPathCoordinate(ptnot, to.X,to.Y);
                    return true;
                }

                if(SurveyMaths.issamepoint( to.X, e ) && SurveyMaths.issamepoint( to.Y, n ))
                {
                    AddPathCoordinate(ptnof, from.X,from.Y);
                    return true;
                }
            }
            return false;
        }


        public void AddArea(double data)
        {
            //Save the last area for zooming
            //  purposes.
            pathDataAreas.Add(area);
            // we need to add this here because the draw
            // may be reversed and therefore need to be corrected
            area = data;
        }

        public void AddPerimeter(double data)
        {
            //Save the last perimeter for zooming
            //  purposes.
            pathDataPerimeters.Add(perimeter);
            // we need to add this here because the draw
            // may be reversed and therefore need to be corrected
            perimeter = data ;
        }

        /// <summary>
        /// Evens out vertex spacing in place, working on the path and on a local copy of its
        /// vertices. Vertices closer than a third of the average spacing to their predecessor are
        /// removed. A segment is then halved whenever its neighbour is under a fifth of its length,
        /// repeating until a pass makes no split or 52 passes have run. Vertices come from
        /// GetVertex for each of Count items, so this relies on items and coordinates lining up.
        /// </summary>
        public void AverageSegments()
        {
            // Ratio threshold in percent: a neighbour shorter than 20% of a segment triggers
            // halving that segment.
            double max_ratio_allowed = 20;
            double maxlen = -9999;
            double avlen = 0;
            double minlen = 0;

            List<PointD> verts = new List<PointD>();
            for(int ix = 0; ix < Count; ++ix)
            {
                verts.Add(GetVertex(ix));
                if(ix > 0)
                {
                    double len = verts[ix - 1].Length(verts[ix]);
                    if(len > maxlen)
                    {
                        maxlen = len;
                    }
                    avlen += len;
                }
            }
            // The total length is divided by Count, the number of vertices, not the number of
            // segments. Example: four vertices 10 apart give 30 / 4 = 7.5, so minlen is 2.5.
            avlen = avlen / Count;
            minlen = avlen / 3;
            //
            // First discard insigificant vertexs (too small)
            //
            List<PointD> verts2 = new List<PointD>();
            for(int ix = 0; ix < verts.Count; ++ix)
            {
                bool leave = false;
                if(ix > 0)
                {
                    // The distance is measured between consecutive original vertices, not to the
                    // last kept one, so every short step in a run is dropped.
                    double len = verts[ix - 1].Length(verts[ix]);
                    if(len < minlen)
                    {
                        // Removes from the path at its current index, which equals the number of
                        // vertices kept so far, while verts2 skips the vertex.
                        RemoveAt(verts2.Count);
                        leave = true;
                    }
                }
                if(!leave)
                { 
                    verts2.Add(verts[ix]);
                }
            }

            //
            // Then bisect segments overly long
            //
            bool open_path = true;
            bool closed_shape = false;
            // A closed shape of more than two kept vertices gets one extra comparison across its
            // closing vertex, set up inside the loop below.
            if(verts2.Count > 2)
            {
                if(IsClosedCoordinates)
                {
                    open_path = closed_shape = true;
                }
            }

            int segs = 2;
            int start = 0;

            // seglen is a two-slot sliding window over consecutive segment lengths. start stays 0,
            // so ratio[0] and ratio[1] describe the first and second segments of the window.
            double[] seglen = new double[segs];
            double[] ratio = new double[segs];
            int segn = 0;
            int count = 0;

            while(true)
            {
                int splits = 0;
                segn = 0;
                //
                // Chop segments in half twice
                //
                for(int ix = 0; ix < verts2.Count; ++ix)
                {
                    if(ix > 0)
                    {
                        seglen[ segn++ ] = verts2[ix - 1].Length(verts2[ix]);
                    }
                    if(segn == segs)
                    {
                        // Both ratios default to 100 (no split) and are computed only when the
                        // divisor is above .01. ratio[1] is the second length over the first and
                        // ratio[0] the first over the second, so at most one can fall under 20.
                        // Example: lengths 100 and 10 give ratio[1] = 10, so the 100 segment,
                        // which ends at ix-1, is halved into two 50s. After such a split the
                        // midpoint takes slot ix-1, so ix is advanced to stay on the same vertex.
                        ratio[start] = ratio[ start + 1 ] = 100;

                        if(seglen[ 0 ] > .01)
                        { 
                            ratio[ start + 1] = seglen[ 1 ] / seglen[ 0 ] * 100;
                        }
                        if(seglen[ 1 ] > .01)
                        { 
                            ratio[ start ] = seglen[ 0 ] / seglen[ 1 ] * 100;
                        }
                        if(ratio[start + 1] < max_ratio_allowed)
                        {
                            // got to split the two segments.

                            splits += SplitSegment(ix-1, ref verts2);
                            ++ix;//skip the new arc vertex
                        }
                        // Halves the window's second segment, which ends at ix, when the first
                        // segment is under a fifth of it.
                        if(ratio[start] < max_ratio_allowed)
                        {
                            // got to split the two segments.

                            splits += SplitSegment(ix, ref verts2);
                            ++ix;//skip the new arc vertex
                        }
                        // Once, after the fourth vertex, a copy of vertex 1 is appended to the
                        // local list only, so the closing segment of a closed shape is also
                        // compared with the first segment. The path itself does not get this
                        // vertex.
                        if(closed_shape && ix > 3)
                        {
                            verts2.Add(new PointD(verts2[1]));
                            closed_shape = false;
                        }

                        // Slides the window: the second length becomes the first, and the next
                        // segment fills slot 1.
                        seglen[ 0 ] = seglen[ 1 ];
                        --segn;
                    }
                }
                // count reaches 51 on the 52nd pass, which is the last pass allowed.
                if(splits == 0 || count > 50)
                {
                    break;
                }
                ++count;
            }

            // When the coordinates do not close but a later vertex equals the first, the path
            // doubles back onto its start, and everything after that vertex is removed.
            if(open_path && !IsClosedCoordinates)
            {
                PointD start_v = new PointD(verts2[0]);
                for(int ix = 1; ix < verts2.Count; ++ix)
                {
                    if(verts2[ix].IsEqual(start_v))
                    {
                        // it's a double back closing the shape

                        RemoveAllAfterPoint(ix);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Halves the segment ending at index by inserting its midpoint, with a generated number,
        /// into the path at index and into verts at the same index. Returns 1, or 0 when index is 0
        /// or past the end. index serves as both a vertex index and a path position, so this relies
        /// on items, counts and coordinates lining up.
        /// </summary>
        private int SplitSegment(int index, ref List<PointD> verts)
        {
/*
Schematic for splitting a segment.


                                                  A
                                               .  .  .
                   1
                        ******* 2              .  .  .
                                               .  .  .

                                               B      New point coords
                                             B + ((A - B) / 2)
*/
            if(index > 0 && index < verts.Count)
            {
                double bearing = 0,
                    distance = 0;

                SurveyMaths.polar(verts[index], verts[index-1] , ref bearing, ref distance);
                PointD p = new PointD(verts[index-1]);
                SurveyMaths.traverse(bearing, distance / 2.0, p);

                InsertPathCoordinate(0, p.X, p.Y, index);

                verts.Insert(index, p);
                return 1;
            }
            return 0;
        }


        /// <summary>
        /// Keeps positions 0 to ix and removes the rest one position at a time from items,
        /// coordinates and counts. Because Count is the item count, the loop ends once the items
        /// number ix + 1. Example: a line-only path of six entries with ix 2 keeps three items,
        /// three coordinates and three counts.
        /// </summary>
        public void RemoveAllAfterPoint(int ix)
        {
            ++ix;
            while(ix < Count)
            {
                if(pathDataItems.Count > ix)
                {
                    pathDataItems.RemoveAt(ix);
                }
                if(pathDataEasts.Count > ix)
                {
                    pathDataEasts.RemoveAt(ix);
                }
                if(pathDataNorths.Count > ix)
                {
                    pathDataNorths.RemoveAt(ix);
                }
                if(pathDataItemCounts.Count > ix)
                {
                    pathDataItemCounts.RemoveAt(ix);
                }
            }
        }

        /// <summary>
        /// Removes one position from items, coordinates and counts by the same index, each list
        /// only if it is long enough. Areas, perimeters and bad nodes are untouched, and nothing
        /// happens when ix is at or past Count.
        /// </summary>
        public void RemoveAt(int ix)
        {
            if(ix < Count)
            {
                if(pathDataItems.Count > ix)
                {
                    pathDataItems.RemoveAt(ix);
                }
                if(pathDataEasts.Count > ix)
                {
                    pathDataEasts.RemoveAt(ix);
                }
                if(pathDataNorths.Count > ix)
                {
                    pathDataNorths.RemoveAt(ix);
                }
                if(pathDataItemCounts.Count > ix)
                {
                    pathDataItemCounts.RemoveAt(ix);
                }
            }
        }

        public void SetSmoothArcs(double segmentLengthWorld)
        {
            DrawSmoothArcs = true;
            ArcSegmentLengthForSmoothEdge = segmentLengthWorld;
        }

        /// <summary>
        /// Shifts every stored coordinate, arc centres included, by the deltas. Point numbers are
        /// untouched, and a delta that SurveyMaths.iszero treats as zero skips its loop.
        /// </summary>
        public virtual void Move(double deltaX, double deltaY)
        {
            if(!SurveyMaths.iszero(deltaX))
            {
                for(int ix = 0; ix < pathDataEasts.Count; ++ix)
                {
                    pathDataEasts[ix] += deltaX;
                }
            }
            if(!SurveyMaths.iszero(deltaY))
            {
                for(int ix = 0; ix < pathDataNorths.Count; ++ix)
                {
                    pathDataNorths[ix] += deltaY;
                }
            }
        }

        /// <summary>
        /// Walks the path with DrawPathIterator from GetPointVertex(0) and returns its point nodes
        /// in path order. The first flag adds the first node and the prev check adds each later
        /// one, so each node appears once.
        /// </summary>
        public virtual List<DrawPathPointNode> GetAllNodes()
        {
            List<DrawPathPointNode> nodes = new List<DrawPathPointNode>();
            DrawPathIterator eval = new DrawPathIterator(this);
            DrawPathPointNode prev = null;
            DrawPathPointNode next = eval.GetPointVertex(0);
            bool first = true;

            while(next != null)
            {
                if(first)
                {
                    nodes.Add(next);
                    first = false;
                }
                if(prev != null)
                {
                    nodes.Add(next);
                }
                prev = next;
                next = eval.GetNextPointNode();
            }
            return nodes;
        }

        /// <summary>
        /// Rebuilds the path from its own nodes in reverse order. Each arc node carries the arc
        /// that ends at it; reversed, that arc ends at the node before it. So the arc node is held
        /// in arcNode, and its centre and reversed type are attached when the next node back is
        /// added. Example: P0, arc to P1 about C, line to P2 becomes P2, line to P1, arc to P0
        /// about C in the opposite direction. Clear resets StartPointNo, so the old end becomes the
        /// start.
        /// </summary>
        public virtual void Reverse()
        {
            List<DrawPathPointNode> nodeList = GetAllNodes();
            DrawPathPointNode node = null;

            // we will reconstruct the path differently

            Clear(false);

            int lastIndex = nodeList.Count - 1;

            DrawPathPointNode arcNode = null;

            for(int ix = lastIndex; ix > -1; --ix)
            {
                node = nodeList[ix];

                if(ix == lastIndex)
                {
                    AddPathCoordinate(node.PointNo, node.east, node.north);

                    if(node.IsArc)
                    {
                        arcNode = node;
                    }
                }
                else
                {
                    // An arc node met while another arc is pending closes the pending arc at this
                    // node and then becomes the new pending arc.
                    if(node.IsArc)
                    {
                        if(arcNode != null)
                        {
                            AddArc(node.PointNo, arcNode.PointNoCentre, arcNode.GetReverseArcType().ToString(),
                                    node.east, node.north, arcNode.ce, arcNode.cn);
                        }
                        else
                        {
                            AddPathCoordinate(node.PointNo, node.east, node.north);
                        }
                        arcNode = node;
                    }
                    else
                    {
                        // A pending arc is closed at this node. Without one, a node that is
                        // neither an arc nor a line is dropped.
                        if(arcNode != null)
                        {
                            AddArc(node.PointNo, arcNode.PointNoCentre, arcNode.GetReverseArcType().ToString(),
                                    node.east, node.north, arcNode.ce, arcNode.cn);
                            arcNode = null;
                        }
                        else if(node.IsLine)
                        {
                            AddPathCoordinate(node.PointNo, node.east, node.north);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the path with a new node before the start, steps - 1 intermediate nodes on each
        /// line, and a new node after the end. The bearing nsbear and the step nsdist / steps come
        /// from the first two nodes and are used for every line, measured from that line's previous
        /// node. Example: a first segment 30 long with steps 3 gives a step of 10 and two new nodes
        /// at 10 and 20. Paths of fewer than two nodes are left unchanged.
        /// </summary>
        public virtual void Expand(int steps, double extension)
        {
            double nsbear = 0;
            double nsdist = 0;

            List<DrawPathPointNode> nodeList = GetAllNodes();

            List<DrawPathPointNode> nodeListNew = new List<DrawPathPointNode>();

            DrawPathPointNode prev = null;
            DrawPathPointNode node = null;
            DrawPathPointNode newNode = null;

            PointD newPoint = null;

            if(nodeList.Count > 1)
            {
                nsbear = nodeList[1].GetBearing(nodeList[0]);
                nsdist = nodeList[1].GetDistance(nodeList[0]);
            }
            else
            {
                return;
            }

            double step = nsdist / steps;

            //insert new node at the beginning
            newNode = new DrawPathPointNode();
            newPoint = new PointD(nodeList[0].GetPointD());
            // Moving by minus extension places the new start behind the first node, opposite
            // nsbear.
            newPoint.Traverse(nsbear, extension * -1);
            newNode.SetCoords(newPoint, 0);
            nodeListNew.Add(newNode);

            //insert new nodes for the first line
            for(int ix = 0; ix < nodeList.Count; ++ix)
            {
                node = nodeList[ix];

                if(ix == 0)
                {
                    nodeListNew.Add(node);
                }
                else if(node.IsArc)
                {
                    nodeListNew.Add(node);
                }
                else
                {
                    for(int jx = 0; jx < steps - 1; ++jx)
                    {
                        newNode = new DrawPathPointNode();
                        newPoint = new PointD(prev.GetPointD());
                        newPoint.Traverse(nsbear, step * (jx + 1));
                        newNode.SetCoords(newPoint, 0);
                        nodeListNew.Add(newNode);
                    }
                    nodeListNew.Add(node);
                }
                prev = node;
            }

            //insert new node at the end
            newNode = new DrawPathPointNode();
            // The end node is placed extension beyond nodeList[1], the second node, along nsbear.
            newPoint = new PointD(nodeList[1].GetPointD());
            newPoint.Traverse(nsbear, extension);
            newNode.SetCoords(newPoint, 0);
            nodeListNew.Add(newNode);

            // we will reconstruct the path differently
            this.Clear(false);

            int ix_s = 0;//inclusively from the 0 point

            DrawPathPointNode arcNode = null;

            // Unlike Reverse, arcs keep their own centre and type because the order is unchanged;
            // arcNode is pending only when the first node is an arc.
            for(int ix = ix_s; ix < nodeListNew.Count; ++ix)
            {
                node = nodeListNew[ix];

                if(ix == ix_s)
                {
                    AddPathCoordinate(node.PointNo, node.east, node.north);
                    if(node.IsArc)
                    {
                        arcNode = node;
                    }
                }
                else
                {
                    if(node.IsArc)
                    {
                        AddArc(node.PointNo, node.PointNoCentre, node.SegmentType.ToString(),
                                node.east, node.north, node.ce, node.cn);
                        arcNode = null;
                    }
                    else
                    {
                        if(arcNode != null)
                        {
                            AddArc(node.PointNo, arcNode.PointNoCentre, arcNode.SegmentType.ToString(),
                                    node.east, node.north, arcNode.ce, arcNode.cn);
                            arcNode = null;
                        }
                        else if(node.IsLine)
                        {
                            AddPathCoordinate(node.PointNo, node.east, node.north);
                        }
                    }
                }
                prev = node;
            }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Two paths are equal when they have the same number of entities and every line of obj,
        /// given by consecutive line point numbers, exists in this path in either direction. Arc
        /// entities are skipped, and the line after an arc is paired with the last line point
        /// before that arc. Any object that is not a DrawPathBase gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if(obj is DrawPathBase other)
            {
                if(other.pathDataItemCounts.Count != this.pathDataItemCounts.Count)
                {
                    return false; //too many lines or arcs
                }

                string frPt = "";
                string toPt = "";

                //iterate over other and find the matching lines & arcs in this object
                int index = 0;
                for(int ix = 0; ix < other.pathDataItems.Count; ++ix)
                {
                    if(other.IsLine(index) == true)
                    {
                        toPt = other.pathDataItems[ix].ToString();
                        if(ix != 0)
                        {
                            if(FindLine(frPt, toPt) == false)
                            {
                                return false;
                            }
                        }
                        frPt = toPt;
                    }
                    else
                    {
                        //these were centre points in the array that are not evaluated
                        ix += 2;
                    }
                    ++index;
                }

            }                       
            return obj is DrawPathBase;
        }


        //check if a line characterised by its endpoints exists in this object

        public bool FindLine(string frPt, string toPt)
        {
            // Walks this path's lines the same way as Equals and matches frPt-toPt in either
            // direction; the first line item only seeds fr1. Example: path 1,2,3 finds ("3","2")
            // but not ("1","3").
            string fr1 = "";
            string to1 = "";

            int index = 0;
            for(int ix = 0; ix < pathDataItems.Count; ++ix)
            {
                if(IsLine(index) == true)
                {
                    to1 = pathDataItems[ix].ToString();
                    if(ix != 0)
                    {
                        if((frPt == fr1 && toPt == to1) ||  //in same direction
                            (frPt == to1 && toPt == fr1))   //in reverse direction
                        {
                            return true;
                        }
                    }
                    fr1 = to1;
                }
                else
                {
                    //these were centre points in the array that are not evaluated
                    ix += 2;
                }
                ++index;
            }
            return false;
        }

        /// <summary>
        /// Treats the path as empty when either the counts or the items are empty; GoBack relies on
        /// this to decide when to reset the path.
        /// </summary>
        public bool IsClear()
        {
            if(pathDataItemCounts.Count == 0 || pathDataItems.Count == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A count of exactly 1 marks a line; an index past the entities gives false.
        /// </summary>
        public bool IsLine(int entityindex)
        {
            if(entityindex < pathDataItemCounts.Count)
            {
                return pathDataItemCounts[ entityindex ].ToString() == "1";
            }
            return false;
        }

        /// <summary>
        /// Out-of-range indices give a new PointD from its parameterless constructor.
        /// </summary>
        public PointD GetVertex(int index)
        {
            if(index > -1 && index < pathDataEasts.Count)
            {
                return new PointD((double) pathDataEasts[index], (double) pathDataNorths[index] );
            }
            return new PointD();
        }

        /// <summary>
        /// Walks entities to the requested one, moving the item position by 1 for a line and 3 for
        /// an arc. Returns "" for an out-of-range index.
        /// </summary>
        public string GetVertexData(int index)
        {
            // Example: counts 1,3,1 with items 10, 11, 50, A, 12 give "10", "11" and "12" for
            // indices 0, 1 and 2, so an arc reports its to point.
            string description = "";
            if(index > -1 && index < pathDataItemCounts.Count)
            {
                int itemPos = 0;
                for(int ix = 0; ix <= index; ++ix)
                {
                    int count = pathDataItemCounts[ix];
                    description = (string) pathDataItems[itemPos];
                    if(count == 1)
                        itemPos++;// 1 count items
                    else if(count == 3)
                        itemPos += 3;// 3 count items
                }
            }
            return description;
        }

        public bool IsVertex(int index)
        {
            if(index > -1 && index < pathDataEasts.Count)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Wraps an index once around the coordinate list on closed paths. Example: with five
        /// coordinates, -1 gives 4, 5 gives 0 and 7 gives 2, while -6 gives -1. Open paths return
        /// the index unchanged.
        /// </summary>
        public int ResolveVertex(int index)
        {
            if(IsClosed)
            {
                if(index < 0)
                {
                    return pathDataEasts.Count + index;
                }
                else if(index >= pathDataEasts.Count)
                {
                    return index - pathDataEasts.Count;
                }
            }
            return index;
        }

        /// <summary>
        /// Sums counts up to and including the requested entity, so itemPos ends on that entity's
        /// last item, which for an arc is its marker. Example: counts 1,3 and entity 1 give itemPos
        /// -1 + 1 + 3 = 3. An index past the end lands on the last entity. Returns '2' for "A", '3'
        /// for "C" and '1' otherwise.
        /// </summary>
        public char GetEntityType(int entityIndex)
        {
            int itemPos = -1;
            int eix = 0;

            foreach(int count in pathDataItemCounts)
            {
                itemPos += count;
                eix++;

                if(eix > entityIndex)
                    break;
            }

            if(itemPos < pathDataItems.Count)
            {
                string itemCode = (string) pathDataItems[ itemPos ];

                if(itemCode == "A")
                    return '2'; // arc anticlockwise

                if(itemCode == "C")
                    return '3'; // arc clockwise
            }

            return '1'; //line
        }

        //
        // End Path implementation accessor functions
        // ==============================================

        //
        // Path implementation helper functions

        //
        // This function auto increments any non-existent
        //	point numbers. It also checks for overflow and
        //	throws an exception.

        private uint GetIncrementNextHighPoint()
        {
            // The check runs before the increment, so the last number handed out is testhighpoint
            // + 1, which is 4294967286 with the constructor values; the call after that throws.
            if(highPoint > testhighpoint)
            {
                throw(new Exception("High point in DrawPath exceeded"));
            }
            highPoint++;
            return highPoint ;
        }

        /// <summary>
        /// Joins the items with commas and adds a space after every sixth; arc centres and markers
        /// are included. Example: items 1 to 7 give "1,2,3,4,5,6, 7".
        /// </summary>
        public string GetControlPointText()
        {
            StringBuilder text = new StringBuilder();
            int linesOfRows = 0;
            int index = 0;
            foreach(string data in pathDataItems)
            {
                text.Append(data);
                index++;
                if(index < pathDataItems.Count)
                {
                    text.Append(",");
                }
                linesOfRows++;
                if(linesOfRows > 5)
                {
                    text.Append(" ");
                    linesOfRows = 0;
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// Applies the trapezoid rule over consecutive stored coordinates: each step adds (e2 -
        /// e1)(n2 + n1), and half the absolute total is returned. No closing edge is added, so only
        /// a path whose last coordinate repeats its first gives the enclosed area, and arc centres
        /// count as ordinary vertices. Example: (0,0),(10,0),(10,10),(0,10),(0,0) gives |-200| / 2
        /// = 100.
        /// </summary>
        public double GetArea()
        {
            int index = 0;
            double area = 0,
                east1 = 0,
                north1 = 0,
                east2 = 0,
                north2 = 0;

            foreach(double east in pathDataEasts)
            {
                if(index == 0)
                {
                    east1 = east;
                    north1 = (double) pathDataNorths[index];
                }
                else
                {
                    east2 = east;
                    north2 = (double) pathDataNorths[index];

                    area += (east2 - east1) * (north2 + north1);
                    east1 = east2;//the same points are used for 1 and 2 again
                    north1 = north2;
                }

                ++index;
            }
            area = area / 2.0;
            area = Math.Abs(area);

            return area;
        }


        /// <summary>
        /// Sums the straight distances between consecutive stored coordinates, treating arc centres
        /// as vertices and adding no closing edge.
        /// </summary>
        public double GetPerimeterLinesOnly()
        {
            int index = 0;
            double distance = 0,
                east1 = 0,
                north1 = 0,
                east2 = 0,
                north2 = 0;

            foreach(double east in pathDataEasts)
            {
                if(index == 0)
                {
                    east1 = east;
                    north1 = (double) pathDataNorths[index];
                }
                else
                {
                    east2 = east;
                    north2 = (double) pathDataNorths[index];
                    distance += SurveyMaths.distance(east1, north1, east2, north2);

                    east1 = east2;
                    north1 = north2;
                }

                ++index;
            }

            return distance;
        }
        /// <summary>
        /// Joins the items with del between them. Every item must be a string because the foreach
        /// casts each one. Example: "1","2","3" with '-' give "1-2-3".
        /// </summary>
        public static string GetPathPointsString(ArrayList stringArrayList,char del)
        {
            StringBuilder sb = new StringBuilder();

            foreach(string item in stringArrayList)
            {
                if(sb.Length > 0)
                {
                    sb.Append(del) ;
                }
                sb.Append(item) ;
            }
            return sb.ToString();
        }


        //
        // Get the path point string, ignoring the entity markers and the arcs
        // if an alternative start point is supplied then this substitutable for the
        // current closed path start.
        //
        public string GetPathPointsString(uint startPtClosedPath)
        {
            // Open paths, or a start of 0, give all items joined with '-', arc centres and markers
            // included.
            if(IsClosed == false || startPtClosedPath == 0)
            {
                return GetPathPointsString(pathDataItems,'-');
            }

            ArrayList ptsOut = new ArrayList();

            // The closing item repeats the start, so the walk stops before reaching it.
            int ptCount = pathDataItems.Count - 1; //remove end point

            //break into two parts
            ptsOut.Add(startPtClosedPath.ToString());

            int rupture = -1;

            // Pass 0 finds where the new start sits, pass 1 collects the items after it, and pass
            // 2 the items before it; with the start prepended and appended, this rotates the ring.
            // Example: items 10,11,12,13,10 and start 12 give "12-13-10-11-12". When the start is
            // not found, rupture stays -1 and every item but the last follows it.
            for(int pass = 0; pass < 3; ++pass)
            {
                int ix = 0;
                foreach(string item in pathDataItems)
                {
                    if(pass == 0)
                    {
                        if(string.Compare(item, startPtClosedPath.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            rupture = ix;
                            break;
                        }                           
                    }
                    else if(pass == 1)
                    {
                        if(ix > rupture)
                        {
                            ptsOut.Add(item);
                        }
                    }
                    else if(pass == 2)
                    {
                        if(ix < rupture)
                        {
                            ptsOut.Add(item);
                        }
                    }
                    ++ix;
                    if(ix == ptCount)
                        break;
                }
            }
            ptsOut.Add(startPtClosedPath.ToString());
            return GetPathPointsString(ptsOut,'-');
        }

        /// <summary>
        /// Returns a new list holding the same item strings, so changes to the list do not alter
        /// the path.
        /// </summary>
        public ArrayList GetPathPoints()
        {
            ArrayList stringArrayList = new ArrayList();
            foreach(string item in pathDataItems)
            {
                stringArrayList.Add(item);
            }
            return stringArrayList;
        }

        // Get the path point string, ignoring the entity markers
        public static ArrayList GetPathPointsList(ArrayList lines)
        {
            // Chains TriangleLine objects into one list of point numbers by following shared end
            // numbers in either direction, starting at the to point of lines[0]. Each step takes
            // the first line that touches the current end and that SamePoints does not match to
            // the line just followed, appends its other end unless it is already listed, and moves
            // there. The values are boxed uints, not strings.
            int len = 1;
            if(lines != null && lines.Count > 0)
            {
                len = lines.Count * 2;
            }

            SortedList used = new SortedList(len);

            ArrayList stringArrayList = new ArrayList(len);

            int count = 0;
            if(lines != null && lines.Count > 0)
            {
                uint testFr = ((TriangleLine) lines[0]).from;
                uint to = ((TriangleLine) lines[0]).topt;
                uint start = to;//the closure test point
                uint testTo = 0;

                int testCount = lines.Count * lines.Count + 1000;

                stringArrayList.Add(to);
                used.Add(to, false);
                do
                {
                    bool found = false;

                    foreach(TriangleLine line in lines)
                    {
                        if(line.SamePoints(testFr, to) == false)
                        {
                            if(to == line.from)
                            {
                                testTo = to;
                                if(used.ContainsKey(line.topt) == false)
                                {
                                    stringArrayList.Add(line.topt);
                                    used.Add(line.topt, false);
                                }
                                testFr = line.from;
                                to = line.topt;
                                found = true;
                                break;
                            }
                            else if(to == line.topt)
                            {
                                testTo = to;
                                if(used.ContainsKey(line.from) == false)
                                {
                                    stringArrayList.Add(line.from);
                                    used.Add(line.from, false);
                                }
                                testFr = line.topt;
                                to = line.from;
                                found = true;
                                break;
                            }
                        }
                    }
                    count++;
                    // testTo holds the end from before the step, so testTo == to only after
                    // following a line whose two ends have the same number. The walk also stops
                    // when no line touches, when it returns to the first point, or after
                    // lines.Count² + 1000 steps.
                    if(!found || to == start || (found && testTo == to))//closed shape or open and that is the end
                    {
                        break;//closed shape since we are back at our start or the path has broken
                    }
                }
                while(count <= testCount);
            }

            return stringArrayList;
        }

        //get the ordered line segments that make up a s closed shape
        public static ArrayList GetMergedPathCoordsList(ArrayList lines)
        {
            // Uses the same chaining as GetPathPointsList but works on coordinates and only
            // forward: a line is followed when its from coordinate matches the current end within
            // issamepoint. The result is a flat list of east, north pairs starting with the to
            // point of lines[0]. The walk ends when no line follows or the first point is reached
            // again.
            ArrayList vertexList = new ArrayList();
            if(lines.Count > 0)
            {
                double testfreast = ((TriangleLine) lines[0]).freast;
                double toeast = ((TriangleLine) lines[0]).toeast;
                double starteast = toeast;//the closure test east
                double testtoeast = 0;

                double testfrnorth = ((TriangleLine) lines[0]).frnorth;
                double tonorth = ((TriangleLine) lines[0]).tonorth;
                double startnorth = tonorth;//the closure test north
                double testtonorth = 0;

                vertexList.Add(toeast);
                vertexList.Add(tonorth);

                bool found;
                do
                {
                    found = false;

                    foreach(TriangleLine line in lines)
                    {
                        if(line.SamePoints(testfreast, testfrnorth, toeast, tonorth) == false &&
                            SurveyMaths.issamepoint(toeast, line.freast) && 
                            SurveyMaths.issamepoint(tonorth, line.frnorth))
                        {
                            testtoeast = toeast;
                            testtonorth = tonorth;
                            vertexList.Add(line.toeast);
                            vertexList.Add(line.tonorth);
                            testfreast = line.freast;
                            testfrnorth = line.frnorth;
                            toeast = line.toeast;
                            tonorth = line.tonorth;
                            found = true;
                            break;
                        }
                    }
                }
                while(found && ((SurveyMaths.issamepoint(toeast, starteast) && SurveyMaths.issamepoint(tonorth, startnorth)) == false));
            }

            return vertexList;
        }

        //this prepares the draw path for the draw cad command
        //we want entities of 4 nodes                            
        //{ 1,A,1,1 },
        //{ 1,1,A,1 }
        //{ 1,2,2,1 }
        //{ 2,1,2,1 }
        //{ 2,2,1,1 } 
        //{ 2,2,2,2 }
        public ArrayList GetDrawnEntities()
        {
            // Each string is "type,from,to,centre", with type and centre taken from the entity at
            // the to end and centre 0 for lines. Two entities give one string directly. Otherwise
            // windows of three entities come from GetSegmentPairs: the first window adds the
            // segment from entity 0 to 1, and every window adds the segment from its second entity
            // to its third. Example: line points 1,2,3,4 give "1,1,2,0", "1,2,3,0" and "1,3,4,0".
            // Fewer than two entities give an empty list.
            ArrayList pathSegments = new ArrayList();

            char fromType = '1';
            char toType = '1';

            if(CountEntities == 2 && pathDataItems.Count == 2)
            {
                pathSegments.Add("1," + pathDataItems[0].ToString() + "," + pathDataItems[1].ToString() + "," + "0");
            }
            else if(CountEntities == 2 && pathDataItems.Count > 2)
            {
                pathSegments.Add("2," + pathDataItems[0].ToString() + "," + pathDataItems[1].ToString() + "," + pathDataItems[2].ToString());
            }
            else
            {
                //only need 3 coords in the pairs
                PointW[] fpt = new PointW[3] { new PointW(), new PointW(), new PointW() };
                PointW[] cpt = new PointW[3] { new PointW(), new PointW(), new PointW() };

                for(int ix = 0; ix < CountEntities - 2; ++ix)//got to leave a trailing copy of the last for a closed path line
                {
                    // ptnos[0..2] take the three entities' point numbers and ptnos[3..5] their
                    // centre numbers, which stay 0 for lines.
                    uint[] ptnos = new uint[6];
                    GetSegmentPairs(ix, fpt, cpt, ptnos, ref fromType, ref toType);
                    StringBuilder seg = new StringBuilder();
                    //1,1,1,1             
                    if(ptnos != null && ptnos.Length > 5)
                    {
                        if(ix == 0)
                        {
                            seg.Append(fromType.ToString() + ",");//type is from for first segment
                            seg.Append(ptnos[0].ToString() + ",");
                            seg.Append(ptnos[1].ToString() + ",");
                            seg.Append(ptnos[4].ToString());
                            pathSegments.Add(seg.ToString());
                            seg.Length = 0;//clear it
                        }
                        seg.Append(toType.ToString() + ",");//type is to for second
                        seg.Append(ptnos[1].ToString() + ",");
                        seg.Append(ptnos[2].ToString() + ",");
                        seg.Append(ptnos[5].ToString());
                        pathSegments.Add(seg.ToString());
                    }
                }
            }
            return pathSegments;
        }

        /// <summary>
        /// Reads three consecutive entities starting at beginHerePos into fpt (point coordinates),
        /// cpt (arc centres, zero for lines) and ptnos. fromType and toType are set from the second
        /// and third entities ('1' for a line, '2' or '3' for an arc). fpt and cpt need three
        /// elements and ptnos six, and beginHerePos + 3 must not pass the entity count.
        /// </summary>
        public void GetSegmentPairs(int beginHerePos, PointW[] fpt, PointW[] cpt, uint[] ptnos, ref char fromType, ref char toType)
        {
            //create a new set of point pairs
            int startpos = beginHerePos;
            int endpos = startpos + 3;

            int coordpos = 0;
            int itempos = 0;

            //count up to the start node
            for(int fx = 0; fx < startpos; ++fx)
            {
                // Skipping earlier entities moves one coordinate per entity, plus one more
                // coordinate and two more items for each arc; the single item per entity is added
                // afterwards by itempos += startpos. Example: counts 1,3 with startpos 2 give
                // coordpos 3 and itempos 4.
                int count = pathDataItemCounts[ fx ];

                ++coordpos;
                if(count == 3)
                {
                    ++coordpos;
                    itempos += 2;
                }
            }

            int pix = 0;
            itempos += startpos;
            for(int ex = startpos; ex < endpos; ++ex)
            {
                int count = pathDataItemCounts[ ex ];
                char type = '1';

                ptnos[ pix ] = GetPointNo(itempos);

                if(count == 3)
                {
                    // For an arc the marker sits two items after the to point and the centre one
                    // item after it. itempos moves past both here, and the ++itempos below moves
                    // on to the next entity.
                    type = pathDataItems[ itempos + 2 ].ToString().ToCharArray()[ 0 ];
                    ptnos[ pix + 3 ] = GetPointNo(itempos + 1);
                    itempos += 2;
                }

                if(SurveyMaths.IsLine(type))
                {
                    if(coordpos < pathDataEasts.Count)
                    {
                        fpt[ pix ].Copy(pathDataEasts[ coordpos ], pathDataNorths[ coordpos ]);
                        cpt[ pix ].Copy(0, 0);
                        coordpos++;
                    }
                }
                else//arcs take an additional coordinate pair
                {
                    if(coordpos < pathDataEasts.Count - 1)
                    {
                        fpt[ pix ].Copy(pathDataEasts[ coordpos ], pathDataNorths[ coordpos ]);
                        ++coordpos;
                        cpt[ pix ].Copy(pathDataEasts[ coordpos ], pathDataNorths[ coordpos ]);
                        ++coordpos;
                    }
                    // The arc type becomes '3' when SurveyMaths.IsArcCW accepts the marker and '2'
                    // otherwise.
                    type = SurveyMaths.IsArcCW(type) ? '3' : '2';
                }
                // Only positions 1 and 2 feed the types, so the type of the window's first entity
                // is not reported.
                if(pix == 1)
                {
                    fromType = type;//keep the 'from' type
                }
                else if(pix == 2)
                {
                    toType = type;
                }
                ++itempos;
                ++pix;
            }
        }

        /// <summary>
        /// Appends every item, centres and markers included, to points, with a matching "L" to
        /// keys; both lists must already exist.
        /// </summary>
        public void GetPathTableKeys(ref ArrayList points, ref ArrayList keys)
        {
            foreach(string pointstring in pathDataItems)
            {
                keys.Add("L");//redundant
                points.Add(pointstring);
            }
        }

        /// <summary>
        /// Rotates every stored coordinate about centroid with the platform matrix manager. A
        /// rotation that SurveyMaths.issamebearing treats as 0 returns at once, and point numbers
        /// stay as they are.
        /// </summary>
        public void RotatePath(PointD centroid, double degrees )
        {
            if(SurveyMaths.issamebearing(degrees, 0))
            {
                return;
            }

            // Create a matrix manager with default settings
            MatrixManager mm = Platform.GetMatrixManager( centroid.X,centroid.Y,degrees);

            double e = 0,
                n = 0;

            if(pathDataEasts.Count > 0)
            {
                for(int ix = 0; ix < pathDataEasts.Count; ++ix)
                {
                    e = (double) pathDataEasts[ix];
                    n = (double) pathDataNorths[ix];
                    mm.TransformPoint(ref e,ref n);
                    pathDataEasts[ix] = e;
                    pathDataNorths[ix] = n;
                }
            }
        }

        /// <summary>
        /// Gives the mean distance from the point to its nearest few path nodes. Distances to every
        /// node the iterator yields are multiplied by 1000 and truncated to longs, then sorted, and
        /// the smallest (up to five, fewer when Count is under five) are averaged. Paths of fewer
        /// than three items return 0. Example: distances 1.2345, 2.0 and 3.5 become 1234, 2000 and
        /// 3500, and with three items 6734 / 3 truncates to 2244, giving 2.244.
        /// </summary>
        public double GetBestAverageDistanceFromPath(PointD from)
        {
            long result = 0;

            if(Count == 0 || Count < 3)
            {
                return result;
            }

            int cutoff = 5;

            if(Count < 5)
            {
                cutoff = Count;
            }
            List<long> distances = new List<long>(pathDataEasts.Count);

            DrawPathIterator iter = new DrawPathIterator(this);

            DrawPathNode prev = null;
            DrawPathNode next = iter.GetStartNode();

            bool first = true;
            while(next != null)
            {
                // prev's distance is added only for the first segment, and each segment then adds
                // its end node, so every node is counted once.
                if(prev != null)
                {
                    if(first)
                    {
                        distances.Add((long) (from.Length(prev.GetPointD()) * 1000));
                        first = false;
                    }
                    distances.Add((long) (from.Length(next.GetPointD()) * 1000));
                }

                prev = next;
                next = iter.GetNextNode();
            }
            distances.Sort();
            cutoff = Math.Min(cutoff, distances.Count);

            for(int ix = 0; ix < cutoff; ++ix)
            {
                result += distances[ix];
            }
            // result / cutoff is integer division done before the cast, so the mean is truncated
            // to whole thousandths.
            return (double) (result / cutoff) / 1000;
        }

        public bool Intersects(DrawPathBase target)
        {
            return Intersects(target, false);
        }

        /// <summary>
        /// Tests each straight step between consecutive stored coordinates of this path against
        /// target, with arc centres treated as vertices, and stops at the first hit. With
        /// CrossingOnly, target.IntersectAndCross also ignores steps that share an end with the
        /// tested step.
        /// </summary>
        public bool Intersects(DrawPathBase target, bool CrossingOnly)
        {
            double frpe = 0;
            double frpn = 0;
            double tope = 0;
            double topn = 0;

            for(int ix = 0; ix < pathDataEasts.Count; ++ix)
            {
                if(ix == 0)
                {
                    frpe = (double) pathDataEasts[ix];
                    frpn = (double) pathDataNorths[ix];
                }
                else
                {
                    tope = (double) pathDataEasts[ix];
                    topn = (double) pathDataNorths[ix];

                    if(CrossingOnly)
                    {
                        if(target.IntersectAndCross(frpe, frpn, tope, topn) == true)
                        {
                            return true;
                        }
                    }
                    else if(target.Intersects(frpe, frpn, tope, topn) == true)
                    {
                        return true;
                    }

                    frpe = tope;
                    frpn = topn;
                }
            }
            return false;
        }

        public bool Intersects(double frein, double frnin, double toein, double tonin)
        {
            double e = 0, n = 0;
            return Intersects(frein, frnin, toein, tonin, ref e, ref n, false);
        }

        /// <summary>
        /// With newCut false, the first intersection found returns true. With newCut true, an
        /// intersection at either end of the given segment sets ret but the search continues, and
        /// an intersection elsewhere returns at once. The result is true either way; newCut changes
        /// only where the loop stops.
        /// </summary>
        public bool Intersects(double frein, double frnin, double toein, double tonin, ref double ieast, ref double inorth, bool newCut)
        {

            bool ret = false;
            double frpe = 0;
            double frpn = 0;
            double tope = 0;
            double topn = 0;
            for(int ix = 0; ix < pathDataEasts.Count; ++ix)
            {
                if(ix == 0)
                {
                    frpe = (double) pathDataEasts[ix];
                    frpn = (double) pathDataNorths[ix];
                }
                else
                {
                    tope = (double) pathDataEasts[ix];
                    topn = (double) pathDataNorths[ix];

                    if(SurveyMaths.linesIntersect(frein, frnin,
                                                toein, tonin,
                                                frpe, frpn,
                                                tope, topn,
                                                ref ieast, ref inorth, true, false, false) == true)
                    {
                        if(newCut == false)
                        {
                            return true;
                        }
                        else
                        {
                            if((SurveyMaths.issamepoint(ieast, frein) && SurveyMaths.issamepoint(inorth, frnin)) ||
                                (SurveyMaths.issamepoint(ieast, toein) && SurveyMaths.issamepoint(inorth, tonin)))
                            {
                                ret = true;
                            }
                            else
                            {
                                return true;
                            }
                        }
                    }

                    frpe = tope;
                    frpn = topn;
                }
            }
            return ret;
        }

        /// <summary>
        /// Searches for the path point farthest from fromPointD beyond farthestDistance and returns
        /// that distance, or farthestDistance when nothing is farther. Lines test both ends. Arcs
        /// test centre distance plus radius, accepted only when arc_line_intersects reports 1 along
        /// exbearing. farthestPointD is updated in place through Copy. Example: a centre 10 away
        /// with radius 3 gives 13, and farthestPointD becomes the centre moved by the radius along
        /// that bearing.
        /// </summary>
        public double GetOutsidePoint(PointD fromPointD, ref PointD farthestPointD, double farthestDistance)
        {
            double use_distance = farthestDistance;
            double calc_distance = 0;

            DrawPathIterator iter = new DrawPathIterator(this);

            DrawPathNode prev = null;
            DrawPathNode next = iter.GetStartNode();

            while(next != null)
            {
                if(prev != null)
                {
                    if(next.IsLine)
                    {
                        if((calc_distance = SurveyMaths.distance(fromPointD, prev.GetPointD())) > use_distance)
                        {
                            use_distance = calc_distance;
                            farthestPointD.Copy(prev.GetPointD());
                        }
                        if((calc_distance = SurveyMaths.distance(fromPointD, next.GetPointD())) > use_distance)
                        {
                            use_distance = calc_distance;
                            farthestPointD.Copy(next.GetPointD());
                        }
                    }
                    else
                    {
                        calc_distance = SurveyMaths.distance(fromPointD, next.GetCentrePointD());
                        calc_distance = calc_distance + next.GetRadius();
                        double testpoint_east = 0;
                        double testpoint_north = 0;
                        double temp_a = 0;
                        double temp_b = 0;
                        double exbearing = SurveyMaths.bearing(fromPointD, next.GetCentrePointD());
                        if(calc_distance > use_distance &&
                            SurveyMaths.arc_line_intersects(exbearing, next.GetRadius(),
                                                        next.GetCentrePointD().X, next.GetCentrePointD().Y,
                                                        fromPointD.X, fromPointD.Y,
                                                        ref testpoint_east, ref testpoint_north,
                                                        ref temp_a, ref temp_b, false) == 1)
                        {
                            use_distance = calc_distance;

                            double bearing = SurveyMaths.bearing(fromPointD, next.GetCentrePointD());
                            PointD p = new PointD(next.GetCentrePointD());
                            SurveyMaths.traverse(bearing, next.GetRadius(), p);
                            farthestPointD.Copy(p);
                        }
                    }
                }
                prev = next;
                next = iter.GetNextNode();
            }
            return use_distance;
        }

        /// <summary>
        /// Walks to the last node and reports whether it is an arc; an empty path gives false.
        /// </summary>
        public bool IsPathEndAnArc()
        {
            DrawPathIterator iter = new DrawPathIterator(this);

            DrawPathNode prev = null;
            DrawPathNode next = iter.GetStartNode();

            while(next != null)
            {
                prev = next;
                next = iter.GetNextNode();
            }
            return prev != null && prev.IsArc ? true : false;
        }

        /// <summary>
        /// For each segment, points 1 unit to either side of its chord midpoint are laid off at
        /// right angles, and the lengths of the two trails of such points are summed separately.
        /// For a simple loop the inside trail is the shorter, so comparing distances[0] with
        /// distances[1] gives the winding, and a tie counts as anticlockwise. Example: a square of
        /// side 10 gives inside steps of about 5.66 and outside steps of about 8.49. Clockwise arcs
        /// swap which total their points feed.
        /// </summary>
        public bool IsPathWindingAntiClockwise()
        {
            double[] distances = new double[2] { 0, 0 };
            PointD[] coords = new PointD[2] { new PointD(), new PointD() };

            int count = 0;

            DrawPathIterator iter = new DrawPathIterator(this);

            DrawPathNode prev = null;
            DrawPathNode next = iter.GetStartNode();

            while(next != null)
            {
                if(prev != null)
                {
                    PointD frpt = prev.GetPointD();
                    PointD topt = next.GetPointD();

                    int linewind = 0;
                    int mildwind = 1;

                    if(next.IsLine == false && next.IsCW == true)
                    {
                        linewind = 1;
                        mildwind = 0;
                    }

                    PointD mid = frpt.MidPoint(topt);

                    double bearing = SurveyMaths.degrees(frpt.BearingFrom(topt) + 90);
                    mid.Traverse(bearing, 1);

                    // The first segment only seeds coords, so its points add no length.
                    if(count != 0)
                    {
                        distances[ linewind ] += mid.Length(coords[ linewind ]);
                    }
                    coords[ linewind ].Copy(mid);

                    mid.Traverse(bearing, -2);

                    if(count != 0)
                    {
                        distances[ mildwind ] += mid.Length(coords[ mildwind ]);
                    }
                    coords[ mildwind ].Copy(mid);

                    ++count;
                }
                prev = next;
                next = iter.GetNextNode();
            }

            if(distances[ 0 ] <= distances[ 1 ])
                return true;
            else
                return false;
        }

        public PointD[] GetExtents(double inflateFactor)
        {
            PointD[] extents = GetExtents();
             if(SurveyMaths.iszero(inflateFactor))
             {
                 return extents;
             }

            return extents;
        }

        /// <summary>
        /// Returns the lower-left and upper-right corners over every node, plus up to 72 points per
        /// arc from SurveyMaths.GetArcHandle so the arc's bulge is included; sampling stops at the
        /// first null handle. With fewer than two nodes the starting values remain, with the
        /// minimum (9999999, 9999999) above the maximum (-9999999, -9999999).
        /// </summary>
        public PointD[] GetExtents()
        {
            PointD[] extents = { new PointD(9999999, 9999999), new PointD(-9999999, -9999999) };

            DrawPathIterator iter = new DrawPathIterator(this);

            DrawPathNode prev = null;
            DrawPathNode next = iter.GetStartNode();

            while(next != null)
            {
                if(prev != null)
                {
                    if(prev.east < extents[ 0 ].X)
                        extents[ 0 ].X = prev.east;
                    if(prev.north < extents[ 0 ].Y)
                        extents[ 0 ].Y = prev.north;
                    if(next.east < extents[ 0 ].X)
                        extents[ 0 ].X = next.east;
                    if(next.north < extents[ 0 ].Y)
                        extents[ 0 ].Y = next.north;

                    if(prev.east > extents[ 1 ].X)
                        extents[ 1 ].X = prev.east;
                    if(prev.north > extents[ 1 ].Y)
                        extents[ 1 ].Y = prev.north;
                    if(next.east > extents[ 1 ].X)
                        extents[ 1 ].X = next.east;
                    if(next.north > extents[ 1 ].Y)
                        extents[ 1 ].Y = next.north;

                    if(next.IsArc)
                    {
                        for(int ix = 0; ix < 72; ++ix)
                        {
                            PointD handle = SurveyMaths.GetArcHandle(ix, prev.GetPointD(), next.GetPointD(), next.GetCentrePointD());
                            if(handle == null)
                            {
                                break;
                            }
                            if(handle.X < extents[ 0 ].X)
                                extents[ 0 ].X = handle.X;
                            if(handle.Y < extents[ 0 ].Y)
                                extents[ 0 ].Y = handle.Y;

                            if(handle.X > extents[ 1 ].X)
                                extents[ 1 ].X = handle.X;
                            if(handle.Y > extents[ 1 ].Y)
                                extents[ 1 ].Y = handle.Y;
                        }
                    }
                }

                prev = next;
                next = iter.GetNextNode();
            }
            return extents;
        }

        /// <summary>
        /// Finds the smallest gap between the circle (centre, radius) and the path, starting from
        /// nearestDistance, and returns it. For a line the gap is centre's perpendicular offset
        /// minus radius, used only when the foot falls on the segment within .001. For an arc it is
        /// the distance between centres minus both radii, used only when arc_line_intersects
        /// reports 1, and nearestPointD becomes centre moved by radius along the bearing to the
        /// arc's centre.
        /// </summary>
        public double GetNearestPerpsOffPointFromArc(PointD centre, double radius,
                                                ref PointD nearestPointD, ref PointD nearestPerpOffsetPointD,
                                                double nearestDistance)
        {
            double use_distance = nearestDistance;
            double calc_distance = 0;

            double distAlongA = 0;
            double distAlongB = 0;
            double bearing = 0;

            DrawPathIterator iter = new DrawPathIterator(this);

            DrawPathNode prev = null;
            DrawPathNode next = iter.GetStartNode();

            while(next != null)
            {
                if(prev != null)
                {
                    if(next.IsLine)
                    {
                        // we have to find the offset distance given offset point

                        calc_distance = Math.Abs( SurveyMaths.perpoffs(centre, prev.GetPointD(), next.GetPointD(),
                                                        ref distAlongA, ref distAlongB, ref bearing ));

                        calc_distance = calc_distance - radius;

                        if(distAlongA > -.001 && distAlongA < distAlongB + .001 && calc_distance < use_distance)
                        {
                            use_distance = calc_distance;

                            PointD pointA = new PointD(prev.GetPointD());
                            SurveyMaths.traverse(bearing, distAlongA, pointA);
                            
                            PointD pointB = new PointD(pointA);
                            SurveyMaths.traverse(bearing + 90, calc_distance, pointA);
                            SurveyMaths.traverse(bearing - 90, calc_distance, pointB);

                            if(SurveyMaths.distance(centre, pointA) < SurveyMaths.distance(centre, pointB))
                            {
                                nearestPointD.Copy(pointA);
                            }
                            else
                            {
                                nearestPointD.Copy(pointB);
                            }
                        }
                    }
                    else
                    {
                        calc_distance = SurveyMaths.distance(centre, next.GetCentrePointD());
                        calc_distance = calc_distance - radius;
                        calc_distance = calc_distance - next.GetRadius();
                        double testpoint_east = 0;
                        double testpoint_north = 0;
                        double temp_a = 0;
                        double temp_b = 0;
                        double exbearing = SurveyMaths.bearing(centre, next.GetCentrePointD());
                        if(calc_distance < use_distance &&
                            SurveyMaths.arc_line_intersects(exbearing, next.GetRadius(),
                                                        next.GetCentrePointD().X, next.GetCentrePointD().Y,
                                                        centre.X, centre.Y,
                                                        ref testpoint_east, ref testpoint_north,
                                                        ref temp_a, ref temp_b, false) == 1)
                        {
                            use_distance = calc_distance;

                            bearing = SurveyMaths.bearing(centre, next.GetCentrePointD());
                            PointD p = new PointD(centre);
                            SurveyMaths.traverse(bearing, radius, p);
                            nearestPointD.Copy(p);
                        }
                    }
                }
                prev = next;
                next = iter.GetNextNode();
            }
            return use_distance;
        }


        /// <summary>
        /// Returns the index of the stored coordinate nearest to from within radius + .005, arc
        /// centres included, or -1 when none is that close. Example: a radius of 1 accepts a
        /// coordinate 1.004 away.
        /// </summary>
        public int GetNearestVertex(PointD from, double radius)
        {
            int nearestPosition = -1;
            double nearestDistance = 9999999;
            double testpoint_east = 0;
            double testpoint_north = 0;
            double calc_distance = 0;

            radius = radius + .005;

            for(int ix = 0; ix < pathDataEasts.Count; ++ix)
            {
                testpoint_east = (double) pathDataEasts[ix];
                testpoint_north = (double) pathDataNorths[ix];

                double distance = SurveyMaths.distance(testpoint_east - from.X, testpoint_north - from.Y);
                calc_distance = distance;

                if(calc_distance < radius && calc_distance < nearestDistance)
                {
                    nearestDistance = calc_distance;
                    nearestPosition = ix;
                }
            }            
            return nearestPosition;
        }


        /// <summary>
        /// Works like Intersects, but path steps that share an end with the given segment, in
        /// either orientation, are skipped, so segments meeting end to end do not count. Returns
        /// true on the first other intersection.
        /// </summary>
        public bool IntersectAndCross(double frein, double frnin, double toein, double tonin)
        {
            bool ret = false;
            double frpe = 0;
            double frpn = 0;
            double tope = 0;
            double topn = 0;

            double ieast = 0; double inorth = 0;

            for(int ix = 0; ix < pathDataEasts.Count; ++ix)
            {
                if(ix == 0)
                {
                    frpe = (double) pathDataEasts[ix];
                    frpn = (double) pathDataNorths[ix];
                }
                else
                {
                    tope = (double) pathDataEasts[ix];
                    topn = (double) pathDataNorths[ix];

                    if(!(SurveyMaths.issamepoint(frpe, frein) && SurveyMaths.issamepoint(frpn, frnin)) &&
                        !(SurveyMaths.issamepoint(tope, toein) && SurveyMaths.issamepoint(topn, tonin)) &&
                        !(SurveyMaths.issamepoint(frpe, toein) && SurveyMaths.issamepoint(frpn, tonin)) &&
                        !(SurveyMaths.issamepoint(tope, frein) && SurveyMaths.issamepoint(topn, frnin)))
                    {
                        if(SurveyMaths.linesIntersect(frein, frnin,
                                                    toein, tonin,
                                                    frpe, frpn,
                                                    tope, topn,
                                                    ref ieast, ref inorth, true, false, false) == true)
                        {
                            return true;
                        }
                    }
                    frpe = tope;
                    frpn = topn;
                }
            }
            return ret;
        }

        // polygon level check
        public bool IsInside(DrawPathBase target)
        {
            // Gives true when every stored coordinate of this path lies inside target or on its
            // edges, stopping at the first point outside. An empty path gives true, and a target
            // with arcs makes target.IsInside throw.
            double east = 0;
            double north = 0;

            int numInside = 0;
            int numOutside = 0;
        
            for(int ix = 0; ix < pathDataEasts.Count; ++ix)
            {
                east = (double) pathDataEasts[ix];
                north = (double) pathDataNorths[ix];

                if(target.IsInside(east,north))
                {
                    numInside++;
                }
                else
                {
                    numOutside++;
                }
                if(numOutside > 0)
                {
                    break;
                }

            }   
    
            if(numOutside == 0)
            {
                return true;
            }

            return false;
        }

        //coord in target polygon
        public bool IsInside(PointD target)
        {
            return IsInside(target.X, target.Y, true);
        }
        //coord in target polygon
        public bool IsInside(double x, double y)
        {
            return IsInside(x, y, true);
        }
        //coord in target polygon
        public bool IsInside(double x, double y, bool allowEdges)
        {
            // Runs a winding-number test over the steps between consecutive stored coordinates,
            // and a nonzero sum means inside. A point on an edge returns allowEdges at once. The
            // ring is not closed automatically, so the last coordinate must repeat the first. Any
            // entity with a count other than 1 throws before testing starts.
            double frpe = 0;
            double frpn = 0;

            double tope = 0;
            double topn = 0;

            int windingNo = 0;

            //arcs not supported at the moment
            for(int ix1 = 0; ix1 < pathDataItemCounts.Count; ++ix1)
            {
                if(pathDataItemCounts[ ix1 ] != 1)
                {
                    throw(new Exception("Path function IsInside() called with arcs present"));
                }
            }

            for(int ix = 0; ix < pathDataEasts.Count; ++ix)
            {
                if(ix == 0)
                {
                    frpe = (double) pathDataEasts[ix];
                    frpn = (double) pathDataNorths[ix];
                }
                else
                {
                    tope = (double) pathDataEasts[ix];
                    topn = (double) pathDataNorths[ix];

                    // Check if point is on a line equal to a polygon edge
                    if(SurveyMaths.is_point_on_line(x, y, frpe, frpn, tope, topn))
                    {
                        return allowEdges;
                    }

                    windingNo += SurveyMaths.isLeft_On_Right_of_line(frpe, frpn, tope, topn, x, y);

                    frpe = tope;
                    frpn = topn;
                }
            }

            if(windingNo != 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Go back a single point.
        /// Note - this is for COGO editing
        /// </summary>
        //get rid of last path item, last arc point and entity counter
        public bool GoBack()
        {
            // Removes the last entity: its count, as many items as that count, one area and one
            // perimeter from their stacks, and its coordinates (one for a line, centre then to
            // point for an arc). Returns true when the path ends up empty and Clear has reset it,
            // false otherwise. Example: items 5,7,8,A with counts 1,3 go back to item 5 and its
            // coordinate, and a second call empties the path and returns true.
            bool isEmpty = true;

            if(pathDataItemCounts.Count > 0)
            {
                int count = pathDataItemCounts[ pathDataItemCounts.Count - 1 ];

                pathDataItemCounts.RemoveAt(pathDataItemCounts.Count - 1);

                isEmpty = false;

                for(int ix = 0; ix < count; ++ix)
                {
                    if(pathDataItems.Count > 0)
                    {
                        pathDataItems.RemoveAt(pathDataItems.Count - 1);
                    }
                }

                if(pathDataAreas.Count > 0)
                {
                    int index = pathDataAreas.Count - 1;
                    area = (double) pathDataAreas[ index ];
                    pathDataAreas.RemoveAt(index);
                }

                if(pathDataPerimeters.Count > 0)
                {
                    int index = pathDataPerimeters.Count - 1;
                    perimeter = (double) pathDataPerimeters[ index ];
                    pathDataPerimeters.RemoveAt(index);
                }

                if(count == 3 && pathDataEasts.Count > 0 && pathDataNorths.Count > 0)
                {
                    pathDataEasts.RemoveAt(pathDataEasts.Count - 1);
                    pathDataNorths.RemoveAt(pathDataNorths.Count - 1);
                }

                if(pathDataEasts.Count > 0)
                {
                    // The removed coordinate was the last one added, so the one before it
                    // becomes the last position again.
                    pathDataEasts.RemoveAt(pathDataEasts.Count - 1);
                    lastEast = pathDataEasts.Count > 0 ? (double) pathDataEasts[ pathDataEasts.Count - 1 ] : 0;
                }

                if(pathDataNorths.Count > 0)
                {
                    pathDataNorths.RemoveAt(pathDataNorths.Count - 1);
                    lastNorth = pathDataNorths.Count > 0 ? (double) pathDataNorths[ pathDataNorths.Count - 1 ] : 0;
                }
            }
            if(IsClear() == true)
            {
                Clear();
                isEmpty = true;
            }

            return isEmpty;
        } 

        //
        // ==============================================
        // Path implementation helper functions
        //

        private string TranslateType(string start)
        {
            // Example: "Start" and "2" give "A", "A" and "C" stay as they are, and any other text
            // such as "3" or "End" gives "C".
            if(start == "A" || start == "C")
            {
                return start; //from byte manager
            }

            if(start == "Start" || start == "2")
            {
                return "A";
            }

            return "C"; //anti==false
        }


        /// <summary>
        /// Returns 0 for an index past the end or for an item that is not a uint, such as an arc
        /// marker.
        /// </summary>
        private uint GetPointNo(int node)
        {
            if(pathDataItems.Count > node)
            {
                string point = (string) pathDataItems[ node ];

                uint pointNo = 0;

                if(UInt32.TryParse(point, out pointNo) == true)
                {
                    return pointNo;
                }
            }

            return 0;
        }
        /// <summary>
        /// When the last entity's count is not 1, steps back two items past the marker and centre
        /// to reach the arc's to point. Example: items 5,7,8,A give 7.
        /// </summary>
        private uint GetLastPointNo()
        {
            if(pathDataItemCounts.Count > 0)
            {
                int loc = pathDataItems.Count - 1;

                if(pathDataItemCounts[ pathDataItemCounts.Count - 1 ].ToString() != "1")
                {
                    loc = loc - 2;
                }

                string point = (string) pathDataItems[ loc ];

                uint pointNo = 0;

                if(UInt32.TryParse(point, out pointNo))
                {
                    return pointNo;
                }
            }

            return 0;
        }
        //
        // End Path implementation helper functions
        // ==============================================

        //
        // End Path Implementation
        // ==============================================

        public bool ContainsPoint(uint ptno)
        {
            // Matches numerically against every item, arc centres included; markers never parse as
            // numbers, so they never match.
            if(pathDataItems.Count > 0)
            {
                uint point = 0;

                foreach(string item in pathDataItems)
                {
                    if(UInt32.TryParse(item, out point) == true)
                    {
                        if(point == ptno)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        //
        // Could be either line or other path base (derived DrawPath or DrawPathArc?)
        //
        // Note: Should really be * DrawPath | DrawPath
        //


        public int DTM_MergeCommonVertexs(DrawPathBase target)
        {
            // Adds a vertex wherever one of this path's steps crosses target away from both step
            // ends, giving each new vertex a generated number and a count of 1. After each
            // insertion the scan restarts from the first step because indices have shifted; a
            // crossing that has already been split lies on a step end and is not found again. ix
            // is used for items and counts too, which line up with coordinates only on line-only
            // paths. Returns the number of vertices added.
            int ret = 0;

            bool found = true;

            double frpe = 0;
            double frpn = 0;
            double tope = 0;
            double topn = 0;

            while(found == true)
            {
                found = false;
                for(int ix = 0; ix < pathDataEasts.Count; ++ix)
                {
                    if(ix == 0)
                    {
                        frpe = (double) pathDataEasts[ix];
                        frpn = (double) pathDataNorths[ix];
                    }
                    else
                    {
                        tope = (double) pathDataEasts[ix];
                        topn = (double) pathDataNorths[ix];

                        double ieast = 0;
                        double inorth = 0;

                        if(target.Intersects(frpe, frpn, tope, topn, ref ieast, ref inorth, true))
                        {
                            if(!SurveyMaths.issamepoint(ieast, frpe) || !SurveyMaths.issamepoint(inorth, frpn))
                            {
                                if(!SurveyMaths.issamepoint(ieast, tope) || !SurveyMaths.issamepoint(inorth, topn))
                                {
                                    pathDataEasts.Insert(ix, ieast);
                                    pathDataNorths.Insert(ix, inorth);

                                    pathDataItems.Insert(ix, GetIncrementNextHighPoint().ToString());
                                    pathDataItemCounts.Insert(ix, 1);

                                    found = true;
                                    ret++;
                                    break;
                                }
                            }
                        }
                        frpe = tope;
                        frpn = topn;
                    }
                }
                // The loop stops after 50000 insertions; each insertion also uses up a generated
                // point number.
                if(ret > 50000)
                {
                    break;
                }
            }
            return ret;
        }


        // DTM routines
        public ArrayList DTM_SubSet(DrawPathBase target)
        {

            // Clips this path to the fence target and returns the inside pieces as TriangleLine
            // objects. A step with both ends inside is kept whole; inside to outside keeps start
            // to crossing; outside to inside keeps crossing to end. Both ends outside with a
            // crossing searches again with newCut and keeps the part between the two crossing
            // points. Pieces failing IsValid are dropped, and target.IsInside throws when the
            // fence has arcs.
            ArrayList lines = new ArrayList();

            double frpe1 = 0;
            double frpn1 = 0;
            double tope1 = 0;
            double topn1 = 0;


            bool isInsidePrev = false;
            bool isInsideThis = false;

            for(int ix = 0; ix < pathDataEasts.Count; ++ix)
            {
                if(ix == 0)
                {
                    frpe1 = (double) pathDataEasts[ix];
                    frpn1 = (double) pathDataNorths[ix];

                    isInsidePrev = target.IsInside(frpe1, frpn1); // is this point inside the fence?
                }
                else
                {
                    tope1 = (double) pathDataEasts[ix];
                    topn1 = (double) pathDataNorths[ix];

                    isInsideThis = target.IsInside(tope1, topn1); // is this point inside the fence?

                    double crossProdE = 0;
                    double crossProductN = 0;

                    bool intersects = target.Intersects(frpe1, frpn1, tope1, topn1,
                                                        ref crossProdE, ref crossProductN, false);

                    TriangleLine dtm_Line = null;

                    if(!intersects || (isInsidePrev && isInsideThis)) //lines already in the fence... ignore the intersects and create the line
                    {
                        if(isInsidePrev == true && isInsideThis == true)
                        {
                            dtm_Line = new TriangleLine(frpe1, frpn1, tope1, topn1);
                            if(dtm_Line.IsValid())//Length check for safety
                            {
                                lines.Add(dtm_Line);
                            }
                        }
                    }
                    else if(isInsidePrev == true)
                    {
                        dtm_Line = new TriangleLine(frpe1, frpn1, crossProdE, crossProductN);
                        if(dtm_Line.IsValid())//Length check for safety
                        {
                            lines.Add(dtm_Line);
                        }
                    }
                    else if(isInsideThis == true)
                    {
                        dtm_Line = new TriangleLine(crossProdE, crossProductN, tope1, topn1);
                        if(dtm_Line.IsValid())//Length check for safety
                        {
                            lines.Add(dtm_Line);
                        }
                    }
                    else
                    {
                        double oldCrossProductE = crossProdE;
                        double oldCrossProductN = crossProductN;

                        if(target.Intersects(frpe1, frpn1, tope1, topn1,
                                            ref crossProdE, ref crossProductN, true))
                        {
                            dtm_Line = new TriangleLine(oldCrossProductE, oldCrossProductN, crossProdE, crossProductN);
                            if(dtm_Line.IsValid())//Length check for safety
                            {
                                lines.Add(dtm_Line);
                            }
                        }
                    }

                    frpe1 = tope1;
                    frpn1 = topn1;

                    isInsidePrev = isInsideThis;
                }
            }
            return lines;
        }

        /// <summary>
        /// Returns the number of the first self-crossing segment, or 0; on a crossing, nextPos
        /// receives the segment it crosses and crossPoint the crossing point.
        /// </summary>
        public int GetFirstCrossingPoint(PointD crossPoint, ref int nextPos)
        {

            return CheckForCrossingSegments(crossPoint, 0, ref nextPos);
        }

        /// <summary>
        /// Checks only the first recorded bad node. At that node position, when the next segment is
        /// a line, tests whether the segment into the node crosses the segment after it. A crossing
        /// fills crossPoint and returns the node position; otherwise the result is -1. With no bad
        /// nodes, nextPos is returned as it was passed in.
        /// </summary>
        public int GetFirstBadNodeCrossingPoint(PointD crossPoint, ref int nextPos)
        {
            int lastPos = 0;
            int iterPos = -1;

            if(pathBadNodes.Count > 0)
            {
                iterPos = pathBadNodes[ 0 ];// we only look for one
            }

            if(iterPos > -1)
            {
                nextPos = -1;
                //
                DrawPathIterator iter = new DrawPathIterator(this);

                DrawPathNode prev = null;
                DrawPathNode curr = null;
                DrawPathNode next = iter.GetStartNode();

                DrawPathNode zero = next;

                {
                    while(next != null)
                    {
                        if(lastPos == 1)
                        {
                            zero = next;
                        }

                        if(curr != null && prev != null)
                        {
                            // Only the node at the recorded position is examined, and the walk
                            // stops there whatever the test finds, provided the next segment is a
                            // line.
                            if(lastPos == iterPos)
                            {
                                if(next.IsLine)
                                {
                                    DrawPathNode nextto = iter.GetNextNode();
                                    // At the end of the path, the segment after the node wraps to
                                    // the node held in zero, the one at position 1.
                                    if(nextto == null)
                                    {
                                        nextto = zero;
                                    }
                                    double testpointBadE = 0;
                                    double testpointBadN = 0;

                                    if(SurveyMaths.linesIntersect(prev.east, prev.north, curr.east, curr.north,
                                                                    next.east, next.north, nextto.east, nextto.north,
                                                                    ref testpointBadE, ref testpointBadN, true, true, true))
                                    {
                                        nextPos = lastPos;
                                        crossPoint.Copy(testpointBadE, testpointBadN);
                                    }
                                    break;
                                }
                            }
                        }

                        prev = curr;
                        curr = next;
                        next = iter.GetNextNode();

                        ++lastPos;
                    }
                }
            }

            return nextPos;
        }

        /// <summary>
        /// Gives true only when two or more bad nodes are recorded; RemoveBadNodes acts only then.
        /// </summary>
        public bool CheckForBadNodes()
        {
            if(pathBadNodes.Count > 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes the entry equal to pos and the entry after it, so bad nodes are dropped in
        /// pairs. Example: 3,7,9 with pos 7 leaves 3, and 3,7 with pos 7 also leaves 3; no match
        /// leaves the list as it is.
        /// </summary>
        public void RemoveBadNodes(int pos)
        {
            if(CheckForBadNodes())
            {
                int ix = 0;

                int testPos = -1;
                foreach(int iterPos in pathBadNodes)
                {
                    if(iterPos == pos)
                    {
                        testPos = ix;
                        break;
                    }
                    ++ix;
                }

                for(int jx = 0; jx < 2; ++ jx)
                { 
                    if(testPos > -1 && testPos < pathBadNodes.Count)
                    {
                        pathBadNodes.RemoveAt(testPos);
                    }
                }
            }
        }


        public bool CheckForCrossingSegments()
        {
            PointD reject = new PointD();
            int pos = 0;
            return CheckForCrossingSegments(reject, 0, ref pos) != 0;
        }

        /// <summary>
        /// Walks the path's segments, numbered from 1, and tests each against the whole path with
        /// LineCrossesPath or ArcCrossesPath. nextPos is set to the segment's own number before
        /// each test so the helpers skip it and its neighbours, and on a hit they overwrite it with
        /// the crossed segment's number. The first hit beyond startpos sets ValidOffsetPath false
        /// and returns its number; otherwise the result is 0.
        /// </summary>
        private int CheckForCrossingSegments(PointD crossPoint, int startpos, ref int nextPos)
        {
            int lastPos = 0;
            ValidOffsetPath = true;

            DrawPathIterator iter = new DrawPathIterator(this);

            DrawPathNode prev = null;
            DrawPathNode next = iter.GetStartNode();

            while(next != null)
            {
                if(prev != null)
                {
                    ++lastPos;
                    nextPos = lastPos;

                    if(next.IsLine)
                    {
                        double bearing = prev.GetBearing(next);
                        double length = prev.GetDistance(next);

                        if(LineCrossesPath(prev.east, prev.north, next.east, next.north, ref nextPos, crossPoint) == true &&
                            startpos < lastPos)
                        {
                            ValidOffsetPath = false;
                            break;
                        }
                    }
                    else
                    {
                        if(ArcCrossesPath(prev.east, prev.north, next.east, next.north,
                                       next.ce, next.cn, next.GetRadius(), next.IsCW,
                                       ref nextPos, crossPoint) && startpos < lastPos)
                        {
                            ValidOffsetPath = false;
                            break;
                        }
                    }
                }
                prev = next;
                next = iter.GetNextNode();
            }
            if(!ValidOffsetPath)
            {
                return lastPos;
            }

            return 0;
        }

        public bool IsBadNodes()
        {
            return pathBadNodes.Count > 0;
        }

        /// <summary>
        /// Builds the node for entity vertexPos from the coordinates at coordPos and the items at
        /// itemsPos, which the caller must keep in step. A line carries one coordinate and one
        /// point number. An arc reads its marker two items on and its centre from the next
        /// coordinate. Returns null when any position is out of range or an arc lacks its centre
        /// coordinate. BadNode is set when vertexPos is in pathBadNodes.
        /// </summary>
        public DrawPathPointNode GetPointNode(int vertexPos, int coordPos, int itemsPos)
        {
            DrawPathPointNode node = null;
            bool badnode = false;

            if(vertexPos < pathDataItemCounts.Count &&
                coordPos < pathDataEasts.Count &&
                itemsPos < pathDataItems.Count)//just in case
            {
                badnode = IsBadNodes() && pathBadNodes.Contains(vertexPos);

                if(pathDataItemCounts[ vertexPos ] == 1)//it's a line
                {
                    node = new DrawPathPointNode('1',
                                                (double)pathDataEasts[ coordPos ],
                                                (double)pathDataNorths[ coordPos ],
                                                pathDataItems[ itemsPos ].ToString() );
                }
                else
                {
                    if(coordPos + 1 < pathDataEasts.Count)//extra in the chain for arcs
                    {
                        node = new DrawPathPointNode(pathDataItems[ itemsPos + 2 ].ToString(),
                                                     (double)pathDataEasts[ coordPos ],//beginning of arc
                                                     (double)pathDataNorths[ coordPos ],
                                                     (double)pathDataEasts[ coordPos + 1 ],
                                                     (double)pathDataNorths[ coordPos + 1 ],
                                                     pathDataItems[ itemsPos ].ToString(),
                                                     pathDataItems[ itemsPos + 1 ].ToString()
                            );
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            else
            {
                return null;
            }
            if(node != null)
            {
                node.BadNode = badnode;
            }
            return node;
        }

        /// <summary>
        /// Works like GetPointNode but without point numbers or the bad-node flag.
        /// </summary>
        public DrawPathNode GetNode(int vertexPos, int coordPos, int itemsPos)
        {
            if(vertexPos < pathDataItemCounts.Count &&
                coordPos < pathDataEasts.Count &&
                itemsPos < pathDataItems.Count)//just in case
            {
                if(pathDataItemCounts[ vertexPos ] == 1)//it's a line
                {                 
                    return new DrawPathNode('1',
                                             (double)pathDataEasts[ coordPos ],
                                             (double)pathDataNorths[ coordPos ]);
                }
                else
                {
                    if(coordPos + 1 < pathDataEasts.Count)//extra in the chain for arcs
                    { 
                        return new DrawPathNode(pathDataItems[itemsPos + 2].ToString(),
                                                 (double) pathDataEasts[coordPos],//start of arc
                                                 (double) pathDataNorths[coordPos],
                                                 (double) pathDataEasts[coordPos + 1],
                                                 (double) pathDataNorths[coordPos + 1]);
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Tests the line fe,fn to te,tn against every path segment, numbered from 1, except
        /// crossPos and its two neighbours. Line segments identical to the line in either direction
        /// are skipped; other lines must cross according to linesIntersectAndCross. A hit fills
        /// crossPoint in place and sets crossPos to the crossed segment.
        /// </summary>
        protected bool LineCrossesPath(double fe,double fn,double te,  double tn, 
                                        ref int crossPos, PointD crossPoint)
        {
            DrawPathIterator iter = new DrawPathIterator(this);
            double bearing = SurveyMaths.bearing(te, tn, fe, fn);
            DrawPathNode prev = null;

            DrawPathNode next = iter.GetStartNode();
            int lastPos = 0;

            while(next != null)
            {
                if(prev != null)
                {
                    ++lastPos;

                    // Segment crossPos and its neighbours are skipped because they share end
                    // points with the tested line when that line is itself segment crossPos.
                    if(lastPos == crossPos || lastPos == crossPos - 1 || lastPos == crossPos + 1)
                    {
                        ;//test the next one
                    }
                    else
                    {
                        if(next.IsLine)
                        {
                            if(prev.IsEqual(fe, fn) == false || next.IsEqual(te, tn) == false)
                            {
                                if(next.IsEqual(fe, fn) == false || prev.IsEqual(te, tn) == false)
                                {
                                    double testpoint_east = 0;
                                    double testpoint_north = 0;

                                    if(SurveyMaths.linesIntersectAndCross(prev.east, prev.north, next.east, next.north,
                                                                            fe, fn, te, tn,
                                                                            ref testpoint_east, ref testpoint_north) == true)
                                    {
                                        crossPoint.Copy(testpoint_east, testpoint_north);
                                        crossPos = lastPos;
                                        return true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            double testpoint_east = 0;
                            double testpoint_north = 0;


                            double temp_a = 0;
                            double temp_b = 0;

                            // arc_line_intersects receives the arc's radius and centre and the
                            // line's bearing and start point. If either of its two points equals a
                            // line end, both points are rejected. Otherwise each point must lie on
                            // the line within .001 and on the arc to count.
                            if(SurveyMaths.arc_line_intersects(bearing, next.GetRadius(),
                                                               next.ce, next.cn,
                                                               fe, fn,
                                                               ref testpoint_east, ref testpoint_north,
                                                               ref temp_a, ref temp_b, false) == 1)//they have to meet inside
                            {
                                if(SurveyMaths.issamepoint(fe, testpoint_east) == false || SurveyMaths.issamepoint(fn, testpoint_north) == false)
                                {
                                    if(SurveyMaths.issamepoint(te, testpoint_east) == false || SurveyMaths.issamepoint(tn, testpoint_north) == false)
                                    {
                                        if(SurveyMaths.issamepoint(fe, temp_a) == false || SurveyMaths.issamepoint(fn, temp_b) == false)
                                        {
                                            if(SurveyMaths.issamepoint(te, temp_a) == false || SurveyMaths.issamepoint(tn, temp_b) == false)
                                            {
                                                if(SurveyMaths.IsPointOnLine(fe, fn, te, tn, testpoint_east, testpoint_north, 0.001, false/*false to limit segment*/) == true)
                                                {
                                                    if(SurveyMaths.IsPointOnArc(prev, next, testpoint_east, testpoint_north, 0.001,
                                                                                    ref testpoint_east, ref testpoint_north) == true)
                                                    { 
                                                        crossPoint.Copy(testpoint_east, testpoint_north);
                                                        crossPos = lastPos;
                                                        return true;
                                                    }
                                                }
                                                if(SurveyMaths.IsPointOnLine(fe, fn, te, tn, temp_a, temp_b, 0.001, false/*false to limit segment*/) == true)
                                                {
                                                    if(SurveyMaths.IsPointOnArc(prev, next, temp_a, temp_b, 0.001,
                                                                                    ref temp_a, ref temp_b) == true)
                                                    {
                                                        crossPoint.Copy(temp_a, temp_b);
                                                        crossPos = lastPos;
                                                        return true;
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

                prev = next;
                next = iter.GetNextNode();
            }

            return false;
        }

        /// <summary>
        /// Arc counterpart of LineCrossesPath, with the same segment numbering and skipping. The
        /// arc's from and to are swapped for clockwise arcs, so IsPointOnArc always receives them
        /// in one turning order. Against a line, the circle-line points are rejected if either
        /// meets a line end, and the second point is tried only when the first is not on the
        /// segment.
        /// </summary>
        protected bool ArcCrossesPath(double fe, double fn, double te, double tn,
                                    double ce, double cn, double radius, bool clockwise,
                                    ref int crossPos, PointD crossPoint)
        {
            PointD ArcTo = null;
            PointD ArcFr = null;
            PointD ArcCe = new PointD(ce, cn);

            if(clockwise)
            {
                ArcTo = new PointD(fe, fn);
                ArcFr = new PointD(te, tn);
            }
            else
            {
                ArcFr = new PointD(fe, fn);
                ArcTo = new PointD(te, tn);
            }

            DrawPathIterator iter = new DrawPathIterator(this);
            DrawPathNode prev = null;

            DrawPathNode next = iter.GetStartNode();
            int lastPos = 0;

            while(next != null)
            {
                if(prev != null)
                {
                    ++lastPos;

                    double testpoint_east = 0;
                    double testpoint_north = 0;

                    double temp_a = 0;
                    double temp_b = 0;

                    if(lastPos == crossPos || lastPos == crossPos - 1 || lastPos == crossPos + 1)
                    {
                        ;//test the next one
                    }
                    else
                    {
                        if(next.IsLine)
                        {
                            if(SurveyMaths.arc_line_intersects(next.GetBearing(prev), radius,
                                                            ce, cn,
                                                            prev.east, prev.north,
                                                            ref testpoint_east, ref testpoint_north,
                                                            ref temp_a, ref temp_b, false) == 1)//they have to meet inside
                            {
                                if(SurveyMaths.issamepoint(prev.east, testpoint_east) == false || SurveyMaths.issamepoint(prev.north, testpoint_north) == false)
                                {
                                    if(SurveyMaths.issamepoint(next.east, testpoint_east) == false || SurveyMaths.issamepoint(next.north, testpoint_north) == false)
                                    {
                                        if(SurveyMaths.issamepoint(prev.east, temp_a) == false || SurveyMaths.issamepoint(prev.north, temp_b) == false)
                                        {
                                            if(SurveyMaths.issamepoint(next.east, temp_a) == false || SurveyMaths.issamepoint(next.north, temp_b) == false)
                                            {
                                                if(SurveyMaths.IsPointOnLine(prev.east, prev.north, next.east, next.north, testpoint_east, testpoint_north, 0.001, false) == true)
                                                {
                                                    if(SurveyMaths.IsPointOnArc(ArcFr, ArcTo, ArcCe,
                                                                                testpoint_east, testpoint_north, 0.001,
                                                                                ref testpoint_east, ref testpoint_north) == true)
                                                    { 
                                                        crossPoint.Copy(testpoint_east, testpoint_north);
                                                        crossPos = lastPos;
                                                        return true;
                                                    }
                                                }
                                                else if(SurveyMaths.IsPointOnLine(prev.east, prev.north, next.east, next.north, temp_a, temp_b, 0.001, false) == true)
                                                {
                                                    if(SurveyMaths.IsPointOnArc(ArcFr, ArcTo, ArcCe,
                                                                                temp_a, temp_b, 0.001,
                                                                                ref temp_a, ref temp_b) == true)
                                                    { 
                                                        crossPoint.Copy(temp_a, temp_b);
                                                        crossPos = lastPos;
                                                        return true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            double pointio_east = 0;
                            double pointio_north = 0;

                            double pointjo_east = 0;
                            double pointjo_north = 0;

                            // arc_arc_intersection receives only the two radii and centres, so
                            // each of its two points is kept only when it lies on both arcs within
                            // .001.
                            if(SurveyMaths.arc_arc_intersection(radius, next.GetRadius(),
                                                             next.ce, next.cn,
                                                             ce, cn,
                                                             ref pointio_east, ref pointio_north,
                                                             ref pointjo_east, ref pointjo_north) == true)//they have to meet inside
                            {
                                double testpoint_east1 = 0;
                                double testpoint_north1 = 0;

                                if(SurveyMaths.IsPointOnArc(ArcFr, ArcTo, ArcCe,
                                                                pointio_east, pointio_north, 0.001,
                                                                ref pointio_east, ref pointio_north) == true)
                                {
                                    if(SurveyMaths.IsPointOnArc(prev, next,
                                                                pointio_east, pointio_north, 0.001,
                                                                ref testpoint_east1, ref testpoint_north1) == true)
                                    {
                                        crossPoint.Copy(pointio_east, pointio_north);
                                        crossPos = lastPos;
                                        return true;
                                    }
                                }
                                if(SurveyMaths.IsPointOnArc(ArcFr, ArcTo, ArcCe,
                                                                pointjo_east, pointjo_north, 0.001,
                                                                ref pointjo_east, ref pointjo_north) == true)
                                {
                                    if(SurveyMaths.IsPointOnArc(prev, next,
                                                                pointjo_east, pointjo_north, 0.001,
                                                                ref testpoint_east1, ref testpoint_north1) == true)
                                    {
                                        crossPoint.Copy(pointjo_east, pointjo_north);
                                        crossPos = lastPos;
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }

                prev = next;
                next = iter.GetNextNode();
            }

            return false;
        }

        public void AddTangentExtensions()
        {
            TangentExtensionsUsed = true;

            ArrayList pts = new ArrayList();

            //find the segments that cross the two verticals at the beginning and the end with tangents

            bool isClosed = IsClosed;

            double ee = 0, ne = 0, eb = 0, nb = 0;
            double ie = 0, ine = 0, ieb = 0, inb = 0;
            double rise = 0, run = 0;
            double arc3rdEast = 0, arc3rdNorth = 0;

            PointW npt = new PointW();//
            PointW opt = new PointW();//for arc's handles
            PointW pp1 = new PointW();
            PointW pp2 = new PointW();
            PointW a3 = new PointW();

            // testtype stays '1' unless the path is closed and its last entity is an arc;
            // testtype1 likewise unless it is closed and the entity at position 1 is an arc.
            // Together they choose between line and arc extensions at the end.
            char testtype = '1';//arc false arc true line
            char testtype1 = '1';//arc false arc true line

            // point numbers for the start and the end extensions
            string[] startPts = new string[3] { "0", "0", "0" };
            string[] endPts = new string[3] { "0", "0", "0" };

            int veastcount = pathDataEasts.Count;
            int locnum = pathDataItems.Count;
            int itemcount = pathDataItemCounts.Count;

            int eix = 0;//index in the east north coords
            int iix = 0;//index in the items

            char[] chartest = null;

            string testeiter = "0";
            string testiterop = "0";
            string testarc3rd = "0";//if it is an arc get the third point

            // eix and iix advance one coordinate and one item per entity, plus one more coordinate
            // and two more items for each arc. eb, nb track the previous point and ee, ne the
            // current one.
            for(int ix = 0; ix < pathDataItemCounts.Count; ++ix)
            {
                //get the data
                chartest = pathDataItems[ iix ].ToString().ToCharArray();

                if(ix == 0)//first one of the beginning two
                { 
                    eb = (double) pathDataEasts[ eix ];
                    nb = (double) pathDataNorths[ eix ];

                    testeiter = pathDataItems[ iix ].ToString();
                }
                else
                {
                    ee = (double) pathDataEasts[ eix ];
                    ne = (double) pathDataNorths[ eix ];
                    testiterop = pathDataItems[ iix ].ToString();
                }
                ++eix;
                ++iix;

                if(ix == 1)//first one of the beginning pair tangent only uses the first coord
                {
                    if(pathDataItemCounts[ ix ] == 1)//arc is false
                    {
                        if(isClosed)//use last segment for tangents and first for the new segment
                        {
                            pp1.Copy(ee, ne);// last segment
                            endPts[1] = testiterop;//save point numbers
                        }
                        else
                        {
                            run = ee - eb;// 
                            rise = ne - nb;// 

                            // For an open path, the first segment's run and rise go through
                            // SurveyMaths.polar and coord, and npt is the first point minus the
                            // result.
                            SurveyMaths.polar(run, rise, ref ieb, ref inb);//NB swap ieb/inb
                            SurveyMaths.coord(ieb, inb, ref ie, ref ine);

                            npt.Copy(eb - ie, nb - ine);
                        }
                    }
                    else if((pathDataItemCounts[ ix ] == 3) && (veastcount > eix))//arc is true
                    {
                        arc3rdEast = (double) pathDataEasts[ eix ];
                        arc3rdNorth = (double) pathDataNorths[ eix ];
                        testarc3rd = pathDataItems[ iix ].ToString();

                        ++eix;
                        ++iix;

                        chartest = pathDataItems[ iix ].ToString().ToCharArray();
                        ++iix;

                        if(isClosed)//use last segment for tangents and first for the new segment
                        {
                            pp1.Copy(ee, ne);
                            a3.Copy(arc3rdEast, arc3rdNorth);
                            testtype1 = chartest[ 0 ];

                            endPts[0] = testeiter;
                            endPts[1] = testiterop;
                            endPts[2] = testarc3rd;
                        }
                        else//draw arc away from line
                        {
                            // For an open path starting with an arc, npt is offset from the first
                            // point using the angle polar returns plus 90 and the length it
                            // returns, scaled by m, which is -1 for clockwise arcs.
                            double m = 1;
                            if(SurveyMaths.IsArcCW(chartest[ 0 ])) m = -1;

                            run = eb - arc3rdEast;
                            rise = nb - arc3rdNorth;
                            SurveyMaths.polar(run, rise, ref ieb, ref inb);
                            SurveyMaths.coord(ieb + 90, m * inb, ref ie, ref ine);

                            npt.Copy(eb + ie, nb + ine);
                        }
                    }
                }

                // At the last entity, a closed path sets npt to the previous point (the
                // second-to-last vertex), while an open path offsets pp1 from the last point in
                // the same way npt was offset from the first.
                if(ix == pathDataItemCounts.Count - 1)// second from the beginning of the endpairs
                {
                    if(pathDataItemCounts[ ix ] == 1)//arc is false so calc bearings at the end
                    {
                        if(isClosed)//use last segment for tangents and first for the new segment
                        {
                            npt.Copy(eb, nb);
                            startPts[0] = testeiter;
                        }
                        else
                        {
                            run = ee - eb;
                            rise = ne - nb;
                            SurveyMaths.polar(run, rise, ref ieb, ref inb);
                            SurveyMaths.coord(ieb, inb, ref ie, ref ine);

                            pp1.Copy(ee + ie, ne + ine);
                        }
                    }
                    else if((pathDataItemCounts[ ix ] == 3) && (veastcount > eix))//coordinates array greater than the index
                    {
                        arc3rdEast = (double) pathDataEasts[ eix ];
                        arc3rdNorth = (double) pathDataNorths[ eix ];
                        testarc3rd = pathDataItems[ iix ].ToString();
                        ++eix;
                        ++iix;

                        chartest = pathDataItems[ iix ].ToString().ToCharArray();
                        ++iix;

                        if(isClosed)//use last segment for tangents and first for the new segment
                        {
                            npt.Copy(eb, nb);
                            opt.Copy(ee, ne);
                            pp2.Copy(arc3rdEast, arc3rdNorth);
                            testtype = chartest[ 0 ];

                            startPts[0] = testeiter;
                            startPts[1] = testiterop;
                            startPts[2] = testarc3rd;
                        }
                        else//draw arc away from line
                        {
                            double m = 1;
                            if(SurveyMaths.IsArcCW(chartest[ 0 ])) m = -1;

                            run = ee - arc3rdEast;
                            rise = ne - arc3rdNorth;

                            SurveyMaths.polar(run, rise, ref ieb, ref inb);
                            //swaped ieb and inb for some reason the arc type is also swapped in the graph draw
                            SurveyMaths.coord(ieb - 90, m * inb, ref ie, ref ine);

                            pp1.Copy(ee + ie, ne + ine);
                        }
                    }
                }
                else if(ix > 1 && (pathDataItemCounts[ ix ] == 3))
                {
                    // A middle arc must still skip its centre coordinate and two items to keep eix
                    // and iix aligned.
                    ++eix;// skip the arc centre coordinate
                    iix += 2;
                }

                if(ix != 0)
                {
                    eb = ee;
                    nb = ne;

                    testeiter = testiterop;
                }
            }

            // Line case: a new start with a generated number is inserted before everything and
            // becomes StartPointNo.
            if(testtype == '1')//false
            {
                // Insert the new start node
                StartPointNo = GetIncrementNextHighPoint();
                InsertPathCoordinate(StartPointNo, npt.e, npt.n, 0);
            }
            else
            {
                // Arc case: the first entity is replaced by a copy of the closing arc. The
                // original first coordinate serves as that arc's to point, ahead of its centre
                // pp2. The new start line at position 0 takes the number of the point before that
                // arc.
                double leasting = pathDataEasts[ 0 ];
                double lnorthing = pathDataNorths[ 0 ];

                pathDataEasts.RemoveAt(0);
                pathDataNorths.RemoveAt(0);
                pathDataItemCounts.RemoveAt(0);
                pathDataItems.RemoveAt(0);

                InsertArc(startPts[ 1 ], startPts[ 2 ], testtype.ToString(), 0);

                pathDataEasts.Insert(0, pp2.e);
                pathDataNorths.Insert(0, pp2.n);

                pathDataEasts.Insert(0, leasting);
                pathDataNorths.Insert(0, lnorthing);

                StartPointNo = StringTools.ToUInt32(startPts[ 0 ]);
                InsertPathCoordinate(StartPointNo, npt.e, npt.n, 0);
            }

            // At the end, appends either a line to pp1 numbered endPts[1] or, for a closed path
            // whose first segment is an arc, a copy of that arc to pp1 about a3.
            if(testtype1 == '1')
            {
                AddPathCoordinate( StringTools.ToUInt32(endPts[ 1 ]), pp1.e, pp1.n);
            }
            else
            {
                AddArc(endPts[ 1 ], endPts[ 2 ], testtype1.ToString(), pp1.e, pp1.n, a3.e, a3.n);
            }
        }
    }
}
