/*
 * Collects annotation line segments for a set of drawing entities, along with the entity IDs,
 * point numbers and vertex keys touched along the way, and puts the segments in order so they can
 * be drawn. AddAnnotationEntity and AddRelatives fill the segment list, the ID set and the
 * updated-point set in one pass. AddRelativesIDs widens the ID set to lines and arcs that meet at
 * either end point. SortItems reorders the segments end to end, and SequenceItems flips the ends
 * of connected segments that IsSequencedTo rejects. A second list holds the segments marked as
 * previous, and IsVertexComplete checks a pair from it against keys stored by AddSegmentUpdated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JaltaRa;

using CommonSettings;

namespace DrawTools
{
    public class AnnotationListManager:IDisposable
    {
        /// <summary>
        /// Segments gathered so far, in insertion order until SortItems reorders them; GetItems
        /// hands out this same list.
        /// </summary>
        protected List<Annotation.LineSegment> AnnoLineSegments;
        /// <summary>
        /// Segments marked as previous by AddPreviousItem or AddPreviousLineSegment;
        /// IsVertexComplete() only looks at it when it holds exactly two.
        /// </summary>
        protected List<Annotation.LineSegment> PrevLineSegments;
        /// <summary>
        /// Set of entity IDs gathered so far; only the keys matter, and every value this class adds
        /// is true.
        /// </summary>
        protected Dictionary<long, bool> EntityLinkIds;
        /// <summary>
        /// Non-generic list keyed by uint point numbers; AddPointsUpdated keeps each point once.
        /// </summary>
        protected SortedList PointsUpdated;
        /// <summary>
        /// Vertex keys built from two segment strings and stored in both orders by
        /// AddSegmentUpdated; ClearAnnotationArrays does not empty it.
        /// </summary>
        protected SortedList<string, bool> SegmentsUpdated = new SortedList<string, bool>();
        /// <summary>
        /// Layer IDs to skip; AddLayersToSkip replaces it as a whole, and ClearAnnotationArrays
        /// leaves it untouched.
        /// </summary>
        protected SortedList<long, bool> LayersToSkip = new SortedList<long, bool>();
        private string _function = "";
        private bool _FamilyRequired = false;
        private bool _SelectedOnly = false;
        
        public string Function { get { return _function; } }
        public bool IsFamilyRequired { get { return _FamilyRequired; } }
        public bool IsSelectedItemOnly { get { return _SelectedOnly; } }

        public AnnotationListManager(string func, bool familyRequired, bool selectedOnly)
        {
            _function = func;
            _FamilyRequired = familyRequired;
            _SelectedOnly = selectedOnly;
            ClearAnnotationArrays();
        }

        public void Dispose()
        {
            // Dispose only empties the collections, so the manager can still be filled again
            // afterwards.
            Clear();
        }
              
        public int Length
        {
            get
            {
                if (AnnoLineSegments != null)
                    return AnnoLineSegments.Count;
                return 0;
            }
        }
        public void Clear()
        {
            ClearAnnotationArrays(false);
        }

        public void ClearAnnotationArrays()
        {
            ClearAnnotationArrays(true);
        }
        /// <summary>
        /// Empties the four working collections and creates any that are still null, so none of
        /// them is null after the constructor runs.
        /// </summary>
        public void ClearAnnotationArrays(bool create)
        {
            if (AnnoLineSegments != null)
                AnnoLineSegments.Clear();
            else
                AnnoLineSegments = new List<Annotation.LineSegment>();

            if (EntityLinkIds != null)
                EntityLinkIds.Clear();
            else
                EntityLinkIds = new Dictionary<long, bool>();

            if (PrevLineSegments != null)
                PrevLineSegments.Clear();
            else
                PrevLineSegments = new List<Annotation.LineSegment>();

            if (PointsUpdated != null)
                PointsUpdated.Clear();
            else
                PointsUpdated = new SortedList();
        }

        public bool SkipLayer(long id)
        {
            return LayersToSkip.ContainsKey(id);
        }
        /// <summary>
        /// Replaces the skip set rather than extending it, and repeated IDs are added once.
        /// Example: {4, 9, 4} leaves keys 4 and 9.
        /// </summary>
        public void AddLayersToSkip(long[] ids)
        {
            LayersToSkip.Clear();
            if (ids.Length > 0)
            {
                for (int i = 0; i < ids.Length; i++)
                {
                    if (!LayersToSkip.ContainsKey(ids[i]))
                        LayersToSkip.Add(ids[i],true);   
                }
            }
        }

        /// <summary>
        /// For each segment i, the first other segment j that connects to it without being in
        /// sequence has its ends flipped, and the search for i stops there, so each i flips at most
        /// one segment. Flips made for earlier segments are already in place when later ones are
        /// checked, because the list objects themselves change.
        /// </summary>
        public void SequenceItems()
        {
            //Need to arrange next lines for drawing.
            for (int i = 0; i < AnnoLineSegments.Count; i++)
            {
                Annotation.LineSegment line1 = AnnoLineSegments[i];
                for (int j = 0; j < AnnoLineSegments.Count; j++)
                {
                    if (i != j)
                    {
                        Annotation.LineSegment line2 = AnnoLineSegments[j];
                        if (line1.ConnectsTo(line2) && !line1.IsSequencedTo(line2))
                        {
                            line2.FlipEnds();
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reorders the segments into one end-to-end chain, starting from an open end when there is
        /// one; it never flips a segment's ends.
        /// </summary>
        public void SortItems()
        {
            // check each vertex included, first sort out the startpoints
            SortedList<uint, bool> vertices = new SortedList<uint, bool>();
            // A vertex seen once keeps true, and one seen again becomes false and stays false
            // however often it recurs, so true marks a chain end. Example: B(5-7) then A(3-5)
            // gives 5 false, and 3 and 7 true.
            for (int i = 0; i < AnnoLineSegments.Count; i++)
            {
                Annotation.LineSegment line = AnnoLineSegments[i];
                // The first segment adds its to point only when it differs from its from point,
                // because SortedList.Add throws on a duplicate key.
                if (vertices.Count == 0)
                {
                    vertices.Add(line.from, true);
                    if (line.from != line.topt)
                        vertices.Add(line.topt, true);
                }
                else
                {
                    if (vertices.ContainsKey(line.from))
                        vertices[line.from] = false;
                    else
                        vertices.Add(line.from, true);
                    if (vertices.ContainsKey(line.topt))
                        vertices[line.topt] = false;
                    else
                        vertices.Add(line.topt, true);
                }
            }

            uint startpoint = 0;
            uint nextpoint = 0;
            // Keys are visited in ascending order, so the lowest-numbered open end becomes the
            // start; in the example above that is 3, not 7.
            foreach(uint k in vertices.Keys)
            {
                if(vertices[k])
                {
                    startpoint = k;
                    break;
                }
            }

            // With no open end, as in a closed loop, the lowest vertex is used instead.
            if (startpoint == 0 && vertices.Count > 0)
                startpoint = vertices.Keys[0];

            // A start point of 0 also means none was found, so an empty list, or a chain whose
            // start is point 0, keeps its order.
            if (startpoint > 0)
            {
                ArrayList holdingList = new ArrayList();
                for (int i = 0; i < AnnoLineSegments.Count; i++)
                {
                    Annotation.LineSegment line = AnnoLineSegments[i];
                    // Only the first segment touching the start point is taken, and nextpoint
                    // becomes its far end.
                    if (line.from == startpoint || line.topt == startpoint)
                    {
                        holdingList.Add(line);
                        if(line.from == startpoint)
                        {
                            nextpoint = line.topt;
                            break;
                        }
                        else
                        {
                            nextpoint = line.from;
                            break;
                        }
                    }
                }

                // Each pass appends one segment that shares nextpoint and moves nextpoint to that
                // segment's other end.
                while (AnnoLineSegments.Count != holdingList.Count)
                {
                    bool found = false;
                    for (int i = 0; i < AnnoLineSegments.Count; i++)
                    {
                        Annotation.LineSegment line = AnnoLineSegments[i];
                        // Segments touching the start point are skipped, so the closing segment of
                        // a loop is never chained here. Example: A(1-2), B(2-3), C(3-1) starts at
                        // 1 with A and adds B, then finds nothing because C touches 1.
                        if (line.from != startpoint && line.topt != startpoint && !holdingList.Contains(line))
                        {
                            if (line.from == nextpoint || line.topt == nextpoint)
                            {
                                holdingList.Add(line);
                                if (line.from == nextpoint)
                                    nextpoint = line.topt;
                                else
                                    nextpoint = line.from;
                                found = true;
                                break;
                            }
                        }
                    }
                    // When the chain breaks, the loop stops; segments that were not reached are
                    // appended after the chain below.
                    if (!found)
                        break;
                }

                // Segments that were not reached, such as C above, keep their relative order at
                // the end, so the count is unchanged.
                foreach (Annotation.LineSegment seg in AnnoLineSegments)
                {
                    if (!holdingList.Contains(seg))
                        holdingList.Add(seg);
                }

                // The same list object is refilled, so a list obtained earlier from GetItems now
                // shows the new order.
                AnnoLineSegments.Clear();
                foreach (Annotation.LineSegment line in holdingList)
                {
                    AnnoLineSegments.Add(line);
                }
                holdingList.Clear();
            }
        }

        /// <summary>
        /// These getters return the live collections, so changes a caller makes are seen by this
        /// manager.
        /// </summary>
        public List<Annotation.LineSegment> GetItems()
        {
            return AnnoLineSegments;
        }
        public List<Annotation.LineSegment> GetPreviousItems()
        {
            return PrevLineSegments;
        }
        public SortedList GetPointsUpdated()
        {
            return PointsUpdated;
        }
        public Dictionary<long, bool> GetPairs()
        {
            return EntityLinkIds;
        }
        /// <summary>
        /// Returns the segment added last to the previous list, or null when that list is empty.
        /// </summary>
        public Annotation.LineSegment GetPreviousItem()
        {
            if (PrevLineSegments.Count > 0)
                return PrevLineSegments[PrevLineSegments.Count - 1];
            return null;
        }

        public bool IsVertexComplete(string combinedKey)
        {
            if (SegmentsUpdated.ContainsKey(combinedKey))
                return true;
            return false;
        }

        /// <summary>
        /// Only a pair of previous segments is checked; with any other count the vertex is treated
        /// as complete.
        /// </summary>
        public bool IsVertexComplete()
        {
            if (PrevLineSegments.Count == 2)
            {
                // get seg and segnext
                string key = PrevLineSegments[0].ToString() + PrevLineSegments[1].ToString();
                return IsVertexComplete(key);
            }
            return true;
        }

        /// <summary>
        /// Records the entity ID once and marks its from and to points, even when the entity gives
        /// no segment. Returns 1 if a segment was added and 0 otherwise.
        /// </summary>
        public int AddAnnotationEntity(Entity ent)
        {
            if(!EntityLinkIds.ContainsKey(ent.ID))
                EntityLinkIds.Add(ent.ID, true);

            Annotation.LineSegment lpos = ent.GetAnnotationLineSegment();
            AddPointsUpdated(ent.GetPointNo(Tool.LINE_FROM));
            AddPointsUpdated(ent.GetPointNo(Tool.LINE_TO));

            return AddLineSegment(lpos);
        }

        public void AddRelatives(LayerManager LayerMng, Entity ent)
        {
            // GetType is compared exactly, so only DrawLine and Draw2PointArc themselves are
            // handled, and any other entity adds nothing.
            if (ent.GetType() == typeof(DrawLine))
            {
                AddRelativesIDs(LayerMng, ent.GetPointNo(Tool.LINE_FROM), ent.GetPointNo(Tool.LINE_TO), 0, typeof(DrawLine));
                AddPointsUpdated(ent.GetPointNo(Tool.LINE_FROM));
                AddPointsUpdated(ent.GetPointNo(Tool.LINE_TO));
                AddLineSegment(ent.GetAnnotationLineSegment());
            }
            else if (ent.GetType() == typeof(Draw2PointArc))
            {
                // For an arc, the centre point is also marked as updated.
                AddRelativesIDs(LayerMng, ent.GetPointNo(Tool.ARC_FROM), ent.GetPointNo(Tool.ARC_TO), ent.GetPointNo(Tool.ARC_CENTRE), typeof(Draw2PointArc));
                AddPointsUpdated(ent.GetPointNo(Tool.ARC_FROM));
                AddPointsUpdated(ent.GetPointNo(Tool.ARC_TO));
                AddPointsUpdated(ent.GetPointNo(Tool.ARC_CENTRE));
                AddLineSegment(ent.GetAnnotationLineSegment());
            }
        }

        public void AddRelativesIDs(LayerManager LayerMng, uint frpt, uint topt, uint cept, Type type)
        {
            // Lines and arcs found at the from point and at the to point are all merged into the
            // one ID set.
            SortedList sld = LayerMng.FindAllEntities(frpt, 0, 0, typeof(DrawLine));
            SortedList sla = LayerMng.FindAllEntities(frpt, 0, 0, typeof(Draw2PointArc));
            SortedList std = LayerMng.FindAllEntities(topt, 0, 0, typeof(DrawLine));
            SortedList sta = LayerMng.FindAllEntities(topt, 0, 0, typeof(Draw2PointArc));

            foreach (long key in sld.Keys)
            {
                // Keys of zero or below are skipped, and IDs already present are not added twice.
                if (key > 0 && !EntityLinkIds.ContainsKey(key))
                    EntityLinkIds.Add(key, true);
            }
            foreach (long key in sla.Keys)
            {
                if (key > 0 && !EntityLinkIds.ContainsKey(key))
                    EntityLinkIds.Add(key, true);
            }
            foreach (long key in std.Keys)
            {
                if (key > 0 && !EntityLinkIds.ContainsKey(key))
                    EntityLinkIds.Add(key, true);
            }
            foreach (long key in sta.Keys)
            {
                if (key > 0 && !EntityLinkIds.ContainsKey(key))
                    EntityLinkIds.Add(key, true);
            }
        }

        /// <summary>
        /// Returns the number of segments added, 1 or 0; a segment already in the list is added
        /// again.
        /// </summary>
        public int AddLineSegment(Annotation.LineSegment lpos)
        {
            if (lpos != null)
            {
                AnnoLineSegments.Add(lpos);
                return 1;
            }

            return 0;
        }
        public int AddPreviousLineSegment(Annotation.LineSegment lpos)
        {
            if (lpos != null)
            {
                PrevLineSegments.Add(lpos);
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Stores the key in both orders so IsVertexComplete finds the pair whichever segment comes
        /// first. The checks avoid SortedList.Add throwing on a duplicate. Example: "a" and "b"
        /// store "ab" and "ba".
        /// </summary>
        public void AddSegmentUpdated(string seg1, string seg2)
        {
            if (!IsVertexComplete(seg1 + seg2))
                SegmentsUpdated.Add(seg1 + seg2, true);

            if (!IsVertexComplete(seg2 + seg1))
                SegmentsUpdated.Add(seg2 + seg1, true);
        }

        public void ClearPointsUpdated()
        {
            PointsUpdated.Clear();
        }

        /// <summary>
        /// Returns true only when the point was not already recorded.
        /// </summary>
        public bool AddPointsUpdated(uint point)
        {
            if (!PointsUpdated.ContainsKey(point))
            {
                PointsUpdated.Add(point, true);
                return true;
            }

            return false;
        }
        /// <summary>
        /// Merges into the caller's list and leaves the entries it already holds unchanged.
        /// </summary>
        public void CopyPointsUpdated(SortedList pointslist)
        {
            foreach (uint key in PointsUpdated.Keys)
            {
                if (!pointslist.ContainsKey(key))
                    pointslist.Add(key, true);
            }
        }

        /// <summary>
        /// Copies the newest current segment into the previous list; with no segments, nothing
        /// happens.
        /// </summary>
        public void AddPreviousItem()
        {
            if(AnnoLineSegments.Count > 0)
                PrevLineSegments.Add(AnnoLineSegments[AnnoLineSegments.Count - 1]);
        }
        /// <summary>
        /// Leaves the previous list holding only the newest current segment, or empty when there is
        /// none.
        /// </summary>
        public void MovePreviousItemDown()
        {
            PrevLineSegments.Clear();
            AddPreviousItem();
        }
        public void ClearPreviousItemsList()
        {
            PrevLineSegments.Clear();
        }

        /// <summary>
        /// Null or empty input is ignored, and each hit removes at most one segment.
        /// </summary>
        public void RemoveItems(List<Annotation.LineSegment> annoItemHitList)
        {
            if (annoItemHitList == null || annoItemHitList.Count == 0)
                return;

            foreach (Annotation.LineSegment Lpos in annoItemHitList)
            {
                RemoveSingleItem(Lpos);
            }
           
        }

        public void RemoveSingleItem(Annotation.LineSegment Lpos)
        {
            if (Lpos == null)
                return;

            for (int i = 0; i < AnnoLineSegments.Count; i++)
            {
                // Segments are matched by entityID, not by reference, and only the first match is
                // removed, so another segment with the same entityID stays.
                if (AnnoLineSegments[i].entityID == Lpos.entityID)
                {
                    AnnoLineSegments.RemoveAt(i);
                    break;
                }
            }
        }
    }
}
