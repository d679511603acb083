/*
 * Holds the triangulation data for one surface: a set of point numbers used by its triangles, a
 * list of VertexEdge triangle edges, and boundary point heights kept by a TriangleDataManager.
 * Callers fill it through the Add methods, read it back through the getters and counts, save the
 * edge list as text and renumber points inside the edges. Clear and ClearTriangles empty all three
 * stores together. Dispose empties them and then drops every reference. After that only Clear,
 * Dispose and UpdateMCDTrianglePointNumbers run without a NullReferenceException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using CommonSettings;
using File_MCD;

namespace File_MCD
{
    public class SurfaceManager : IDisposable
    {
        private CurrentSettings PgmSet;
        private MCD mcData;
        /// <summary>
        /// Used as a set: keys are point numbers and each value is true, so GetTrianglePoints
        /// returns them in ascending order.
        /// </summary>
        private SortedList MCtrianglePoints;
        private ArrayList MCtriangleEdgeVertexList;
        private TriangleDataManager MCtriangleBoundaryPoints;

        public SurfaceManager(CurrentSettings set, MCD mcdin)
        {
            PgmSet = set;
            mcData = mcdin;
            MCtrianglePoints = new SortedList(48);
            MCtriangleEdgeVertexList = new ArrayList(16);
            MCtriangleBoundaryPoints = new TriangleDataManager();
        }

        public void Dispose()
        {
            this.Clear();
            this.PgmSet = null;
            this.mcData = null;
            this.MCtrianglePoints = null;
            this.MCtriangleEdgeVertexList = null;
            this.MCtriangleBoundaryPoints = null;
        }
        /// <summary>
        /// Clear the external triangles for this surface
        /// </summary>
        public void Clear()
        {
            // The null checks let Clear run after Dispose, including a second Dispose.
            if (MCtrianglePoints != null)
            {
                MCtrianglePoints.Clear();
            }
            if (MCtriangleEdgeVertexList != null)
            {
                MCtriangleEdgeVertexList.Clear();
            }
            if (MCtriangleBoundaryPoints != null)
            {
                MCtriangleBoundaryPoints.Clear();
            }
        }

        /// <summary>
        /// Clear the external triangles for this surface
        /// </summary>
        public void ClearTriangles()
        {
            // Unlike Clear, this has no null checks, so it must not be called after Dispose.
            MCtrianglePoints.Clear();
            MCtriangleEdgeVertexList.Clear();
            MCtriangleBoundaryPoints.Clear();
        }
        /// <summary>
        /// Return the number of triangle edges in this surface
        /// </summary>
        /// <returns></returns>
        public int EdgeVertexCount()
        {
            return MCtriangleEdgeVertexList.Count;
        }
        /// <summary>
        /// Return the number of triangle points in this surface
        /// </summary>
        /// <returns></returns>
        public int TrianglePointCount()
        {
            return MCtrianglePoints.Count;
        }


        public ArrayList GetTriangleEdgeVertexList()
        {
            // Returns the live list, not a copy, so a caller that changes it changes this
            // surface's edges.
            return MCtriangleEdgeVertexList;
        }

        public ArrayList GetTrianglePoints()
        {
            // Builds a new list of the point numbers in ascending order; changing it does not
            // affect the stored set.
            return new ArrayList(MCtrianglePoints.Keys);
        }
        public Dictionary<uint, TrianglePointHeight> GetTriangleBoundaryPoints()
        {
            return this.MCtriangleBoundaryPoints.GetPointDictionary();
        }

        /// <summary>
        /// Merge the boundary points for the North surface with the boundary points for the  south surface
        /// </summary>
        /// <param name="surfaceNs"></param>
        /// <param name="surfaceDs"></param>
        public void MergeBoundaries(MCSurface surfaceNs, MCSurface surfaceDs)
        {
            Dictionary<uint, TrianglePointHeight> north = surfaceNs.GetTriangleBoundaryPoints();
            Dictionary<uint, TrianglePointHeight> south = surfaceDs.GetTriangleBoundaryPoints();
            // North boundary points are added before south ones. A point present in both passes
            // through AddTrianglePointHeight twice, and what happens then is up to
            // TriangleDataManager.
            foreach (uint pt in north.Keys)
            {
                this.MCtriangleBoundaryPoints.AddTrianglePointHeight(north[pt]);
            }
            foreach (uint pt in south.Keys)
            {
                this.MCtriangleBoundaryPoints.AddTrianglePointHeight(south[pt]);
            }
        }

        public void AddTrianglePoint(uint data)
        {
            // Adding a point that is already present, or removing one that is missing, does
            // nothing.
            if (!MCtrianglePoints.ContainsKey(data))
            {
                MCtrianglePoints.Add(data, true);
            }
        }
        public void RemoveTrianglePoint(uint data)
        {
            if (MCtrianglePoints.ContainsKey(data))
            {
                MCtrianglePoints.Remove(data);
            }
        }
        public bool HasTrianglePoint(uint data)
        {
            return MCtrianglePoints.ContainsKey(data);
        }
        public void AddTriangleBoundaryPoint(TrianglePointHeight pointHeight)
        {
            this.MCtriangleBoundaryPoints.AddTrianglePointHeight(pointHeight);
        }
        /// <summary>
        /// Added a triangle on this surface to the triangle vertex list
        /// </summary>
        /// <param name="tri"></param>
        public void AddEdgeVertex(VertexEdge tri)
        {
            MCtriangleEdgeVertexList.Add(tri);
        }

        /// <summary>
        /// Save the triangle edges into the text writer memtwtr
        /// </summary>
        /// <param name="memtwtr"></param>
         public void SaveEdgeVertexList(TextWriter memtwtr)
        {
            // The count line comes first so a reader knows how many edge records follow.
            memtwtr.WriteLine(MCtriangleEdgeVertexList.Count);
            foreach (VertexEdge item in MCtriangleEdgeVertexList)
			{
                item.Save(memtwtr);
			}
        }

        public void UpdateMCDTrianglePointNumbers(uint oldptno, uint newptno)
        {
            // With no edges there is nothing to rename; the null test also lets this run after
            // Dispose.
            if (this.MCtriangleEdgeVertexList == null || this.MCtriangleEdgeVertexList.Count == 0)
            {
                return;
            }
            // rename any triangle points of the surfaces
            if (oldptno != newptno && oldptno != 0 && newptno != 0)
            {
                // Renaming is skipped when the old and new numbers match or either is 0. Otherwise
                // every edge is called, for example with RenamePoint(12, 40).
                for (int i = 0; i < this.MCtriangleEdgeVertexList.Count; i++)
                {
                    (this.MCtriangleEdgeVertexList[i] as VertexEdge).RenamePoint(oldptno, newptno);
                }
            }
        }
    }
}
