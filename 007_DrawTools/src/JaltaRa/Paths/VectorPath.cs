/*
 * Holds a path's segments in a list sorted by each segment's Pos, filled from a VectorPathBase,
 * and returns the segments for a set of vertex positions. LastPos records the highest position
 * loaded. GetVertexSegments uses it so that on a closed path, index 0 maps to the final segment.
 * The segment list stays null until Clear or Load runs, and Count reports 0 until then.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using JaltaRa;

namespace JaltaRa.Paths
{
    [ComVisible(false)]
    public class VectorPath
    {
        public bool Closed;
        //======
		// lines, arcs and markers
        private SortedList<int, VectorPathSegment> Segments;
        //======
		//properties
		public bool PriorArc
		{
            get {
                return false;
            }
		}
		
		public int Count
		{
            get {if(Segments != null && Segments.Keys.Count > 0){return Segments.Keys.Count;} return 0;}
		}

        public int UID = -1;
        public int ParentID = -1; // link to parent polyline
        
        // everything up to and including this item
        public int LastPos = -1;
				
		
		//constructors
		public VectorPath()
		{
		}
		
		/// <summary>
		/// UID and Closed are copied before Load, because Load reads only the segments.
		/// </summary>
		public VectorPath(VectorPathBase path)
		{
			UID = path.UID;
            Closed = path.IsClosed;

			Load(path);
		}
		
		//methods
		public void Clear()
		{
			if (Segments!=null)
			{
				Segments.Clear();
			}
			else
                Segments = new SortedList<int, VectorPathSegment>();
		}
		
		private void Load(VectorPathBase path)
		{
            VectorPathSegment[] Lines = path.GetVectorPathSegments();
			
			Clear();
			
			LastPos = -1;
			
			// When positions repeat, the first segment is kept. LastPos still tracks the highest
			// Pos seen, and it stays -1 for an empty path.
			foreach(VectorPathSegment p in Lines)
			{
				if (p.Pos > LastPos)
				{
					LastPos = p.Pos;
				}
				if (!Segments.ContainsKey(p.Pos))
				{
                    Segments.Add(p.Pos, p);
				}
			}
		}
		
		
		/// <summary>
		/// Returns an array the same length as indexs, with null wherever no segment has that
		/// position. For example, on a closed path with LastPos 5, indexes {0, 2} return segments 5
		/// and 2.
		/// </summary>
		public VectorPathSegment[] GetVertexSegments(int[] indexs)
		{
		    VectorPathSegment[] results = new VectorPathSegment[indexs.Length];
			
			int j = 0;
			
			foreach(int i in indexs)
			{
				int id = i;
				// next item should be zero, but not on a circle
				if (id == 0 && Closed)
				{
					id = LastPos;
				}
				
				if (Segments.ContainsKey(id))
				{
					results[j] = Segments[id];
				}
				
				j++;
			}
			
			return results;
		}
	}
}
