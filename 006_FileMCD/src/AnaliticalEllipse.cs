/*
 * Models an elliptical arc and turns it into points. Every point is worked out the same way:
 * centre plus majorRadius·cos and minorRadius·sin of an arc angle, then rotated about the centre
 * by angle, then passed through the inherited vertical and horizontal mirror flags in that order.
 * GetCurvePoints samples the whole sweep, while GetFirstPoint and GetLastPoint compute the two
 * ends exactly. GetMinX reads from the samples, and Reverse only flips the direction flag.
 */
using System;
using System.Collections.Generic;

namespace File_MCD
{
    public class AnaliticalEllipse : AnaliticalShape
    {
        private double majorRadius;
        private double minorRadius;
        private double angle;
        private double startAngle;
        private double endAngle;
        private bool reversed;
        /// <summary>
        /// Number of equal parametric steps over the sweep. It is 20 unless the full constructor or
        /// Define sets it.
        /// </summary>
        private int segments = 20;

        /// <summary>
        /// Leaves every field at its default, so radii and angles are zero and segments is 20 until
        /// Define is called.
        /// </summary>
        public AnaliticalEllipse()
        {
        }

        public AnaliticalEllipse(double centerX, double centerY, double majorRadius, double minorRadius,
                                 double angle, double startAngle, double endAngle, bool reversed, int segments)
        {
            Define(centerX, centerY, majorRadius, minorRadius, angle, startAngle, endAngle, reversed, segments);
        }

        /// <summary>
        /// Overwrites every ellipse field at once and leaves the inherited mirror flags as they
        /// are.
        /// </summary>
        public void Define(double centerX, double centerY, double majorRadius, double minorRadius,
                           double angle, double startAngle, double endAngle, bool reversed, int segments)
        {
            this.centerX = centerX;
            this.centerY = centerY;
            this.majorRadius = majorRadius;
            this.minorRadius = minorRadius;
            this.angle = angle;
            this.startAngle = startAngle;
            this.endAngle = endAngle;
            this.reversed = reversed;
            this.segments = segments;
        }

        /// <summary>
        /// Samples in equal parametric steps, traced: startAngle 0, endAngle π/2 and segments 2
        /// give step π/4 and points at 0 and π/4. The loop test is strict, so the sweep end (or
        /// startAngle when reversed) is not sampled. That end comes only from GetLastPoint.
        /// </summary>
        public override AnaliticalPoint[] GetCurvePoints()
        {
            List<AnaliticalPoint> points = new List<AnaliticalPoint>();
            // When endAngle is below startAngle the arc is taken to cross angle zero. A segments
            // value of zero gives an infinite step, which yields one point.
            double sweepEnd = this.endAngle < this.startAngle ? this.endAngle + 2 * Math.PI : this.endAngle;
            double step = (sweepEnd - this.startAngle) / this.segments;

            if (reversed)
            {
                for (double arcAngle = sweepEnd; arcAngle > startAngle; arcAngle -= step)
                {
                    // x takes majorRadius and y takes minorRadius before rotation, so at angle
                    // zero the major axis lies along x.
                    double x = (centerX + majorRadius * Math.Cos(arcAngle));
                    double y = (centerY + minorRadius * Math.Sin(arcAngle));
                    AnaliticalPoint p = new AnaliticalPoint(x, y);
                    // Curve points are rotated first and then mirrored, as in GetFirstPoint and
                    // GetLastPoint.
                    p = p.Rotate(centerX, centerY, angle);
                    if (verticalMirror)
                    {
                        p = p.VMirror(centerX);
                    }
                    if (horizontalMirror)
                    {
                        p = p.HMirror(centerY);
                    }
                    points.Add(p);
                }
            }
            else
            {
                for (double arcAngle = startAngle; arcAngle < sweepEnd; arcAngle += step)
                {
                    double x = (centerX + majorRadius * Math.Cos(arcAngle));
                    double y = (centerY + minorRadius * Math.Sin(arcAngle));
                    AnaliticalPoint p = new AnaliticalPoint(x, y);
                    p = p.Rotate(centerX, centerY, angle);
                    if (verticalMirror)
                    {
                        p = p.VMirror(centerX);
                    }
                    if (horizontalMirror)
                    {
                        p = p.HMirror(centerY);
                    }
                    points.Add(p);
                }
            }

            return points.ToArray();
        }

        /// <summary>
        /// Only the sampled points are compared, so the result can sit slightly right of the true
        /// leftmost point. When startAngle equals endAngle no point is sampled and double.MaxValue
        /// comes back.
        /// </summary>
        public override double GetMinX()
        {
            AnaliticalPoint[] points = this.GetCurvePoints();
            double minx = double.MaxValue;
            for (int i = 0; i < points.Length; i++)
            {
                if (minx > points[i].x)
                {
                    minx = points[i].x;
                }
            }
            return minx;
        }

        /// <summary>
        /// When reversed this uses the raw endAngle. It differs from the sweep end by at most a
        /// whole turn, so the point is the same.
        /// </summary>
        public override AnaliticalPoint GetFirstPoint()
        {
            double arcAngle;
            if (this.reversed)
                arcAngle = this.endAngle;
            else
                arcAngle = this.startAngle;
            AnaliticalPoint calcPoint = new AnaliticalPoint();
            calcPoint.x = (centerX + majorRadius * Math.Cos(arcAngle));
            calcPoint.y = (centerY + minorRadius * Math.Sin(arcAngle));
            calcPoint = calcPoint.Rotate(centerX, centerY, angle);
            if (verticalMirror)
            {
                calcPoint = calcPoint.VMirror(centerX);
            }
            if (horizontalMirror)
            {
                calcPoint = calcPoint.HMirror(centerY);
            }
            return calcPoint;
        }

        public override AnaliticalPoint GetLastPoint()
        {
            double arcAngle;
            if (this.reversed)
                arcAngle = this.startAngle;
            else
                arcAngle = this.endAngle;
            AnaliticalPoint calcPoint = new AnaliticalPoint();
            calcPoint.x = (centerX + majorRadius * Math.Cos(arcAngle));
            calcPoint.y = (centerY + minorRadius * Math.Sin(arcAngle));
            calcPoint = calcPoint.Rotate(centerX, centerY, angle);
            if (verticalMirror)
            {
                calcPoint = calcPoint.VMirror(centerX);
            }
            if (horizontalMirror)
            {
                calcPoint = calcPoint.HMirror(centerY);
            }
            return calcPoint;
        }

        /// <summary>
        /// The angles stay as they are, so the first and last points swap and GetCurvePoints walks
        /// the arc the other way.
        /// </summary>
        public override void Reverse()
        {
            this.reversed = !this.reversed;
        }

        public override void Mirror(double centerX, double centerY, double x2, double y2)
        {
            base.Mirror(centerX, centerY, x2, y2);
        }

    }
}
