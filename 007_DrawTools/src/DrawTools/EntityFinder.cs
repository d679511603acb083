//      NAME
//		    EntityFinder.CS - 
//  This class is used to identify entities for in range tests                    
//
using System.Collections;
using System.Collections.Generic;
using JaltaRa;

namespace DrawTools
{
	/// <summary>
	/// This class is used to identify entities for in range tests.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class EntityFinder
	{
		//the ID of the nearest Entity found
		private long nearestID = -1;

		//the shortest distance away of an Entity from the current
		//mouse position.
		private double distanceAway = 999999999.0;

		/// <summary>
		/// Every in range entity added, in the order added; may hold the same entity more than
		/// once.
		/// </summary>
		private ArrayList rt = new ArrayList();

		/// <summary>
		/// Sorted list of entities in sequence of distance from snap location.
		/// </summary>
		private SortedList<long, long> sequenceList = new SortedList<long,long>();

		public EntityFinder()
		{

		}

		// this function adds arcs
		public bool AddNearestEntityOnArc(Entity obj, PointW snaplocation,
        	double east, double north,  PointW arcFrom, PointW arcTo, PointW arcCentre, bool internalIntersection)
		{
			// Points out of range are ignored and false is returned.
			if (Utility.InRange(east, north))
			{
				// AT INTERSECTION - answer depends on internalIntersection
				bool pnt_is_within_arcROT = SurveyMaths.arc_point_is_within_included_angle(arcFrom, arcTo, arcCentre, new PointW(east, north));
				// Inside the arc's included angle the point is always added; outside it only when
				// internalIntersection is false.
				if (pnt_is_within_arcROT)
				{
					return AddNearestEntity(obj, snaplocation, east, north);
				}
				else if (! internalIntersection && ! pnt_is_within_arcROT)
				{
					// external intersections only, so add if point not within arc
					return AddNearestEntity(obj, snaplocation, east, north);
				}
			}
			return false;
		}
 		public bool AddNearestEntity(Entity obj, PointW snaplocation, double east, double north, PointW lineFrom, PointW lineTo)
		{
			// Exclude PI points since they intersect.
			if (lineFrom.IsEqual(east, north) || lineTo.IsEqual(east, north))
				return false;
			return AddNearestEntity(obj, snaplocation, east, north);
		}
        public bool AddNearestEntity(Entity obj, PointW snaplocation, double east, double north)
        {
            if (Utility.InRange(east, north))
            {
                rt.Add(obj);

                double dist = SurveyMaths.distance(east - snaplocation.e, north - snaplocation.n);

                //track the nearest
                if (dist < distanceAway)
                {
                    distanceAway = dist;
                    nearestID = obj.ID;
                }
                // add to sorted list of distances from start location
                // convert to int for the sort
                long key = (long)(dist * 1000);
                while (true)
                {
                    if (!sequenceList.ContainsKey(key))
                    {
                        sequenceList.Add(key, obj.ID);
                        break;
                    }
                    else
                        key++;
                }
                return true;
            }
            return false;
        }

		/// <summary>
		/// Returns the entity matching the nearest ID, falling back to the first added, or null
		/// when nothing was added.
		/// </summary>
		public Entity GetNearestEntity()
		{
			//find the nearest Entity
			if (rt.Count > 0)
			{
				foreach(Entity entity in rt)
				{
					if (entity.ID == nearestID)
						return entity;
				}
				// default is return first
				return (Entity)rt[0];
			}
			else
				return null;
		}

        //find all Entities within range
        public Entity[] GetAllEntities(int limit)
        {
             int items = 0;
          
            if (sequenceList.Count > 0)
            {
                // build an array of the nearest points in order - NOT more than limit
                ArrayList entities = new ArrayList();
                foreach (long key in sequenceList.Keys)
                {
                    long value = sequenceList[key];
                    // Matches by ID against the added entities, taking the first one with that ID.
                    foreach (Entity entity in rt)
                    {
                        if (value == entity.ID)
                        {
                            entities.Add(entity);
                            items++;
                            break;
                        }
                    }
                    if (items >= limit)
                        break;
                }
                // return array
                int i = 0;
                Entity[] sorted = new Entity[entities.Count];
                // retrieve array of entities
                foreach (Entity entity in entities)
                {
                    sorted[i] = entity;
                    i++;
                }
                return sorted;
            }
            return null;
        }
	}
}
