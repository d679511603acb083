using System.Collections;
using System.Collections.Generic;

namespace JaltaRa
{
    /// <summary>
    /// A straight line between two device points, as handed to VectorPathFBase.GetPathFromEntitiesArray
    /// to be chained into paths.
    /// </summary>
    public class LineSegmentF
    {
        public PointF Point1;
        public PointF Point2;

        public LineSegmentF(Base.Drawing.PointF from, Base.Drawing.PointF to)
        {
            Point1 = new PointF(from.X, from.Y);
            Point2 = new PointF(to.X, to.Y);
        }

        public PointF[] GetAllPoints()
        {
            return GetAllPoints(false);
        }

        /// <summary>
        /// Copies of the two ends, Point2 first when reverse is set.
        /// </summary>
        public PointF[] GetAllPoints(bool reverse)
        {
            if (reverse)
            {
                return new PointF[] { new PointF(Point2), new PointF(Point1) };
            }
            return new PointF[] { new PointF(Point1), new PointF(Point2) };
        }

        /// <summary>
        /// Counts how many segment ends fall on each point. An end with one hit is a free end of a
        /// chain; a joint between two segments has two.
        /// </summary>
        public static Dictionary<PointF, int> GetHitCountFromSegmentList(ArrayList segments)
        {
            Dictionary<PointF, int> hits = new Dictionary<PointF, int>();
            foreach (LineSegmentF seg in segments)
            {
                foreach (PointF pt in new PointF[] { seg.Point1, seg.Point2 })
                {
                    int count;
                    hits.TryGetValue(pt, out count);
                    hits[pt] = count + 1;
                }
            }
            return hits;
        }
    }
}
