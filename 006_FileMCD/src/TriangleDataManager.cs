using System;
using System.Collections;
using System.Collections.Generic;
using JaltaRa;

namespace File_MCD
{
    /// <summary>
    /// Holds survey points keyed by point number. Each key always equals the num of the point it
    /// maps to, because adding and renaming both key by num.
    /// </summary>
    public class TriangleDataManager : IDisposable
    {
        protected Dictionary<uint, TrianglePointHeight> MCtemp3Dpointlist;
        public uint NextPoint;
        /// <summary>
        /// Starts at the largest uint so that the first real point number compared against it is
        /// lower. Clear resets it to the same value.
        /// </summary>
        public uint lowpoint = 0xffffffff;
        public uint highpoint;

        public int Count => MCtemp3Dpointlist?.Count ?? 0;

        /// <summary>
        /// Constructor of the TriangleDataManager class 
        /// </summary>
        public TriangleDataManager()
        {
            Initial();
        }

        /// <summary>
        /// Initiate the lists and clears all data.
        /// </summary>
        public void Initial()
        {
            // Replaces the dictionary instead of clearing it, so a dictionary handed out earlier
            // by GetPointDictionary keeps its old contents.
            MCtemp3Dpointlist = new Dictionary<uint, TrianglePointHeight>(48);
        }

        /// <summary>
        /// Dispose of the TriangleDataManager class, cleaning up allocated resources.
        /// </summary>
        public void Dispose()
        {
            Final();
        }

        /// <summary>
        /// Dispose of the TriangleDataManager class, cleaning up allocated resources.
        /// </summary>
        public void Final()
        {
            ClearPointLists();
        }

        public virtual void ClearTriangles()
        {
            MCtemp3Dpointlist.Clear();
        }

        /// <summary>
        /// Cleans up all data in the lists
        /// </summary>
        public void Clear()
        {
            ClearTriangles();
            highpoint = 0;
            lowpoint = uint.MaxValue;
        }

        public void NewPointLists()
        {
            ClearPointLists();
        }

        public void ClearPointLists()
        {

        }

        #region Manipulate PointHeight

        /// <summary>
        /// Does nothing when oldpt is absent. If newpt already exists, that point is overwritten by
        /// the renamed one.
        /// </summary>
        public void RenameSurfacePoints(uint oldpt, uint newpt)
        {
            // search for oldpt
            if (MCtemp3Dpointlist != null
                && MCtemp3Dpointlist.Count > 0
                && MCtemp3Dpointlist.ContainsKey(oldpt))
            {
                // at oldpt
                // found it.
                TrianglePointHeight tri = GetTrianglePointHeight(oldpt);
                // The key has to be removed before num changes, because the dictionary is keyed by
                // the old number.
                MCtemp3Dpointlist.Remove(oldpt);
                tri.num = newpt;
                AddTrianglePointHeight(tri);
            }
        }

        /// <summary>
        /// Sort MCtemp3Dpointlist by point number (chainage order for sections), then return the height datum 
        /// </summary>
        /// <param name="nullHeight">Original TIN network nullheight</param>
        /// <param name="sortedItems">Array list to hold the sorted version of MCtemp3Dpointlist</param>
        /// <returns>The minimum height value in MCtemp3Dpointlist rounded down to the nearest integer</returns>
        public double SortPointsAndGetDatum(float nullHeight, ArrayList sortedItems)
        {
            // Points equal to nullHeight are left out of the range. If every point is null,
            // minHeight stays 9999999 and that sentinel becomes the datum.
            double maxHeight = 0;
            double minHeight = 9999999;

            foreach (var pt in MCtemp3Dpointlist.Keys)
            {
                float h = MCtemp3Dpointlist[pt].heightNs;
                if (!SurveyMaths.isequal(h, nullHeight))
                {
                    if (h < minHeight)
                        minHeight = h;

                    if (h > maxHeight)
                        maxHeight = h;
                }

                // Null-height points are still added to sortedItems, so only the datum ignores
                // them.
                sortedItems.Add(MCtemp3Dpointlist[pt]);
            }
            // Rounds half a unit below the minimum. For example, a minimum of 12.3 gives
            // Math.Round(11.8) = 12, and a minimum of 12.7 gives 12.2, which rounds to 12.
            double heightDatum = Math.Round((minHeight - 0.5), 0);
            sortedItems.Sort();
            return heightDatum;
        }

        public TrianglePointHeight GetTrianglePointHeight(uint point)
        {
            if (MCtemp3Dpointlist.ContainsKey(point))
                return MCtemp3Dpointlist[point];

            return null;
        }

        public uint FindTrianglePoint(double east, double north)
        {
            foreach (TrianglePointHeight tri in MCtemp3Dpointlist.Values)
            {
                if (tri.IsSameCoordinate(east, north))
                    return tri.num;
            }

            // Returns 0 when no point matches, so a point numbered 0 can't be told apart from a
            // miss.
            return 0;
        }

        public bool HasTrianglePoint(uint pt)
        {
            return MCtemp3Dpointlist.ContainsKey(pt);
        }

        /// <summary>
        /// Return the next point number to be added to the points list
        /// </summary>
        /// <param name="start">Start point number. Will be used if no number greater than start has been found</param>
        /// <returns>The next point number to be added to the points list</returns>
        public uint NextNewTrianglePointNumber(uint start)
        {
            uint highest = start;
            foreach (var pointNumber in MCtemp3Dpointlist.Keys)
            {
                if (pointNumber > highest)
                    highest = pointNumber;
            }
            // Leaves a gap of 1000 above the highest number in use, or above start if that is
            // higher. Numbers close to uint.MaxValue wrap around.
            return highest + 1000;
        }

        public void AddTrianglePointHeight(TrianglePointHeight pointHeight)
        {
            if (!MCtemp3Dpointlist.ContainsKey(pointHeight.num))
                MCtemp3Dpointlist.Add(pointHeight.num, pointHeight);
            else
                MCtemp3Dpointlist[pointHeight.num] = pointHeight;
        }

        public bool GetTriangleCoordinate(uint ptno, ref double east, ref double north, bool naturalsurface)
        {
            bool cont = true;
            // naturalsurface is ignored here. cont is a throwaway value for the overload that
            // doesn't return a height.
            return GetTriangleCoordinate(ptno, ref east, ref north, ref cont);
        }

        public bool GetTriangleCoordinate(uint ptno, ref double east, ref double north, ref float height, bool naturalsurface)
        {
            if (MCtemp3Dpointlist.ContainsKey(ptno))
            {
                east = MCtemp3Dpointlist[ptno].x;
                north = MCtemp3Dpointlist[ptno].y;
                if (naturalsurface)
                    height = MCtemp3Dpointlist[ptno].heightNs;
                else
                    height = MCtemp3Dpointlist[ptno].heightDs;

                return true;
            }
            return false;
        }

        public bool GetTriangleCoordinate(uint ptno, ref double east, ref double north, ref bool cont)
        {
            if (MCtemp3Dpointlist.ContainsKey(ptno))
            {
                east = MCtemp3Dpointlist[ptno].x;
                north = MCtemp3Dpointlist[ptno].y;
                cont = true;
                return true;
            }
            return false;
        }

        public Dictionary<uint, TrianglePointHeight> GetPointDictionary()
        {
            return MCtemp3Dpointlist;
        }

        public TrianglePointHeight GetTriangleVolumePoint(uint data)
        {
            if (MCtemp3Dpointlist.ContainsKey(data))
                return MCtemp3Dpointlist[data];

            return null;
        }

        /// <summary>
        /// Remove duplicate points from the surface TIN
        /// </summary>
        /// <param name="surfacepointlist">Surface points</param>
        /// <returns>Toplevel points that are removed</returns>
        public SortedList<uint, uint> RemoveDuplicates(SurfaceManager surfacepointlist)
        {
            //clean up surpoints
            SortedList<uint, uint> siv = new SortedList<uint, uint>();
            bool dup;
            // The scan restarts after each removal, because the dictionary can't be changed while
            // it is being enumerated. This costs O(n³) in the worst case.
            while (true)
            {
                uint duplicate_point = 0;
                foreach (uint point1 in MCtemp3Dpointlist.Keys)
                {
                    TrianglePointHeight pointHeight1 = MCtemp3Dpointlist[point1];
                    foreach (uint point2 in MCtemp3Dpointlist.Keys)
                    {
                        TrianglePointHeight pointHeight2 = MCtemp3Dpointlist[point2];
                        if (point2 == point1)
                            continue;

                        dup = false;
						double x1 = pointHeight1.x;
						double y1 = pointHeight1.y;
						double x2 = pointHeight2.x;
						double y2 = pointHeight2.y;
						if (! ( SurveyMaths.IsPointMoving(x1,y1,x2,y2) ) ) {
							dup = true;
						}

                        if (dup)
                        {
                            duplicate_point = point2;
                            // A point numbered 0 can never be recorded as a duplicate, because 0
                            // means "none found". If the same point appears twice, siv.Add throws.
                            siv.Add(duplicate_point, point1);
                            break;
                        }
                    }
                    if (duplicate_point != 0)
                        break;
                }
                if (duplicate_point == 0)
                    break;

                // Removes the point from the surface first, so both stores drop it together.
                surfacepointlist.RemoveTrianglePoint(duplicate_point);
                MCtemp3Dpointlist.Remove(duplicate_point);
            }
            return siv;
        }

        #endregion
    }
}
