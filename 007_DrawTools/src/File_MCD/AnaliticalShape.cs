/*
 * Base type for drawing shapes that supplies do-nothing virtual defaults and two caches,
 * curvePoints and curveLines, for subclasses to fill. GetCurveLines turns whatever points a
 * subclass produces into consecutive line segments and keeps them until a subclass clears the
 * cache. Mirror only records a centre and which axis flags apply; the base transforms no point.
 */
using System;
using System.Collections.Generic;

namespace File_MCD
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AnaliticalShape
    {
        virtual public AnaliticalPoint[] GetCurvePoints()
        {
            return null;
        }

        /// <summary>
        /// Null means not yet built; a subclass whose source data change nulls both, as
        /// Spline.Define does.
        /// </summary>
        protected List<AnaliticalPoint> curvePoints = null;
        protected List<AnaliticalLine> curveLines = null;
        protected bool verticalMirror = false;
        protected bool horizontalMirror = false;

        protected double centerX = 0;
        protected double centerY = 0;

        public EntityCommon CommonData;

        /// <summary>
        /// Example: points A, B, C give lines A-B and B-C, and a single point gives none. Once
        /// built, the lines come from the cache on every later call.
        /// </summary>
        virtual public AnaliticalLine[] GetCurveLines()
        {
            if (curveLines != null)
                return curveLines.ToArray();
            List<AnaliticalPoint> points = curvePoints;
            if (points == null)
            {
                // Uses curvePoints when the override fills it as a side effect, otherwise the
                // returned array; no points at all give no lines.
                AnaliticalPoint[] returned = GetCurvePoints();
                points = curvePoints ?? (returned != null ? new List<AnaliticalPoint>(returned) : new List<AnaliticalPoint>());
            }
            curveLines = new List<AnaliticalLine>();
            for (int i = 0; i < points.Count - 1; i++)
            {
                curveLines.Add(new AnaliticalLine(points[i], points[i+1]));
            }
            return curveLines.ToArray();
        }

        virtual public bool IsDefined()
        {
            return false;
        }

        virtual public AnaliticalShape Scale(double factor)
        {
            return this;
        }

        virtual public AnaliticalShape MirrorY()
        {
            return this;
        }

        /// <summary>
        /// Appends to the point cache, creating it on first use; curveLines is left as it is, so
        /// lines built earlier stay cached.
        /// </summary>
        public void AddPoints(List<AnaliticalPoint> allPoints)
        {
            if (this.curvePoints == null)
                this.curvePoints = new List<AnaliticalPoint>();
            this.curvePoints.AddRange(allPoints);
        }

        virtual public double GetMinX()
        {
            return 0;
        }

        virtual public AnaliticalPoint GetFirstPoint()
        {
            return null;
        }

        virtual public AnaliticalPoint GetLastPoint()
        {
            return null;
        }

        virtual public void Reverse()
        {
        }

        /// <summary>
        /// Example: centre (0,0) with (0,5) shares x and sets verticalMirror, while (0,0) with
        /// (5,0) sets horizontalMirror. Equal points throw. The flags are only ever set here, never
        /// cleared.
        /// </summary>
        virtual public void Mirror(double centerX, double centerY, double x2, double y2)
        {
            this.centerX = centerX;
            this.centerY = centerY;
            if (centerX == x2 && centerY == y2)
                throw new ApplicationException("Cannot mirror around a point");
            if (centerX == x2)
                verticalMirror = true;
            if (centerY == y2)
                horizontalMirror = true;
        }
    }
}
