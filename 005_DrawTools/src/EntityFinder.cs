using System;
using System.Collections;
using System.Collections.Generic;
using JaltaRa;
using ControlBase;

namespace DrawTools
{
	/// <summary>
    /// SetoutData holds a point number with its sort key
    /// </summary>
	public class SetoutData : IComparable
	{
        public long SortKey;
        public uint Point;

        /// <summary>
        /// Orders only by SortKey; comparing with anything else reports equal rather than throwing.
        /// </summary>
        public int CompareTo(object obj)
        {
            // Make sure the object is of the type you are comparing
            if (obj is SetoutData)
            {
                SetoutData other = (SetoutData)obj; // Cast to your object type

                // Compare the properties and return a value
                return SortKey.CompareTo(other.SortKey);
            }
            return 0; // Return 0 if the object is not comparable
        }
    }

	/// <summary>
    /// EntityFinder collects entities near a snap location
    /// </summary>
	public class EntityFinder
	{
		long nearestID = -1;
		/// <summary>
		/// Start value for the nearest search; a candidate farther than this never becomes the
		/// nearest.
		/// </summary>
		double distanceAway = 999999999.0;
		ArrayList rt = new ArrayList();
        /// <summary>
        /// Maps distance in thousandths to entity ID, giving a distance-ordered list with no lost
        /// ties.
        /// </summary>
        SortedList<long,long> sequenceList = new SortedList<long,long>();
		
		/// <summary>
        /// Default Constructor
        /// </summary>
		public EntityFinder()
		{		
		}

        /// <summary>
        /// Check if the point are in range and update nearest entity
        /// </summary>
        /// <param name="obj">The point being retrieved</param>
        public bool AddNearestEntityOnArc(Entity obj, PointW snaplocation, double east, double north, PointW arcFrom, PointW arcTo, PointW arcCentre, bool internalIntersection)
        {
            if (Utility.InRange(east, north))
            {
                // Points inside the arc's swept angle are always accepted; points outside are
                // accepted only when internalIntersection is false.
                bool isWithin = SurveyMaths.arc_point_is_within_included_angle(arcFrom, arcTo, arcCentre, new PointW(east, north));
                if (isWithin)
                {
                    return AddNearestEntity(obj, snaplocation, east, north);
                }
                else if(!internalIntersection && !isWithin)
                {
                    return AddNearestEntity(obj, snaplocation, east, north);
                }
            }
            return false;
        }
        /// <summary>
        /// Check if the point are in range and update nearest entity
        /// </summary>
        /// <param name="obj">The point being retrieved</param>
        public bool AddNearestEntity(Entity obj, PointW snaplocation, double east, double north, PointW lineFrom, PointW lineTo)
        {
            // Hits that fall exactly on a line end are rejected, so endpoints do not count as
            // intersections.
            if (lineFrom.IsEqual(east, north) || lineTo.IsEqual(east, north))
            {
                return false;
            }
            return AddNearestEntity(obj, snaplocation, east, north);
        }
        /// <summary>
        /// Check if the point are in range and update nearest entity
        /// </summary>
        /// <param name="obj">The point being retrieved</param>
        public bool AddNearestEntity(Entity obj, PointW snaplocation, double east, double north)
        {
            if (Utility.InRange(east, north))
            {
                // Every in-range hit is kept, so the same entity can be recorded more than once.
                rt.Add(obj);
                double dist = SurveyMaths.distance(east - snaplocation.e, north - snaplocation.n);
                // The strict comparison keeps the first entity found when two are equally close.
                if (dist < distanceAway)
                {
                    distanceAway = dist;
                    nearestID = obj.ID;
                }
                // Distance is scaled to thousandths, so 1.2345 gives key 1234. Colliding keys are
                // bumped by one until a free slot is found, keeping every hit in order.
                long next = (long)(dist * 1000);
                while (true)
                {
                    if (!sequenceList.ContainsKey(next))
                    {
                        sequenceList.Add(next, obj.ID);
                        break;
                    }
                    next += 1;
                }
                return true;
            }
            return false;
        }

        public Entity GetNearestEntity()
        {
            if (rt.Count > 0)
            {
                // Falls back to the first hit if no stored entity has the nearest ID.
                foreach (Entity tryAgain in rt)
                    if (tryAgain.ID == nearestID)
                        return tryAgain;
                return (Entity)rt[0];
            }
            return null;
        }
        /// <summary>
        /// Returns entities in ascending distance, at most limit of them, or null when nothing was
        /// added. A limit of zero or less still returns the first match.
        /// </summary>
        public Entity[] GetAllEntities(int limit)
        {
            int completed = 0;
            if (sequenceList.Count > 0)
            {
                ArrayList mt = new ArrayList();
                foreach (long dist in sequenceList.Keys)
                {
                    long id = sequenceList[dist];
                    // An entity hit several times appears once per hit.
                    foreach (Entity tryAgain in rt)
                    {
                        if (id == tryAgain.ID)
                        {
                            mt.Add(tryAgain);
                            completed++;
                            break;
                        }
                    }
                    if (completed >= limit)
                        break;
                }
                int index = 0;
                Entity[] its = new Entity[mt.Count];
                foreach (Entity next in mt)
                {
                    its[index] = next;
                    index++;
                }
                return its;
            }
            return null;
        }
    }
}
