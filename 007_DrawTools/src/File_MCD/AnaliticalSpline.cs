/*
 * Evaluates a rational B-spline over a uniform integer knot vector and samples it into curve
 * points, using 1-based arrays throughout the numeric part. Callers set the degree, closure and
 * samples per control point with Define, add control points, then call GetCurvePoints, which
 * caches the samples in curvePoints until Define clears them. Reverse only flips a flag: the cache
 * stays in forward order and is reversed each time it is handed out, and the first and last point
 * queries swap ends. Closed curves repeat the first degree control points at the end.
 */
using System;
using System.Collections.Generic;

namespace File_MCD
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AnaliticalSpline:AnaliticalShape
    {
        private int degree;
        private List<AnaliticalPoint> controlPoints = new List<AnaliticalPoint>();
        private List<double> knots = new List<double>();
        private bool isClosed;
        private int splineSegments;
        /// <summary>
        /// Toggled by Reverse and read only when results are handed out; no stored list is ever
        /// reordered.
        /// </summary>
        private bool reversed;

        /// <summary>
        /// Degree must be 1 to 3, giving order 2 to 4. splineSegments is the sample count per
        /// control point and is not checked, so zero leaves IsDefined false.
        /// </summary>
        public void Define(int degree, bool isClosed, int splineSegments)
        {
            if (degree < 1 || degree > 3)
            {
                throw new ApplicationException("AnaliticalSpline: Invalid degree " + degree);
            }
            this.degree = degree;
            this.splineSegments = splineSegments;
            this.isClosed = isClosed;
            this.curvePoints = null;
            this.curveLines = null;
        }
        public override bool IsDefined()
        {
            return degree > 0 && splineSegments > 0;
        }

        public void AddControlPoint(AnaliticalPoint cp)
        {
            this.controlPoints.Add(cp);
        }

        public void AddKnot(double k)
        {
            this.knots.Add(k);
        }

        public override AnaliticalPoint[] GetCurvePoints()
        {
            // The cached list keeps forward order; the reversal works on a copy so the cache
            // itself stays unchanged.
            if (this.curvePoints != null)
            {
                AnaliticalPoint[] cached = this.curvePoints.ToArray();
                if (reversed)
                    Array.Reverse(cached);
                return cached;
            }
            this.curveLines = null;
            this.curvePoints = new List<AnaliticalPoint>(this.splineSegments);

            // Example: degree 3 needs at least 4 control points; the check counts the stored
            // points before the closing repeats are added.
            if (this.controlPoints.Count < this.degree + 1)
            {
                throw new ApplicationException("Spline: Not enaugh control points");
            }

            List<AnaliticalPoint> cPoints = new List<AnaliticalPoint>();
            cPoints.AddRange(this.controlPoints);

            // Example: degree 2 with points P0 to P3 gives P0 P1 P2 P3 P0 P1, so the evaluated
            // span wraps back to the start.
            if (isClosed)
            {
                for (int i = 0; i < this.degree; i++)
                {
                    cPoints.Add(this.controlPoints[i]);
                }
            }


            // Example: 6 points at 10 segments each give 60 samples. Each array is one element
            // larger than its contents because index 0 is unused.
            int resolution = cPoints.Count * this.splineSegments;
            double[] points = new double[cPoints.Count * 3 + 1];
            double[] weight = new double[cPoints.Count + 1];
            double[] output = new double[resolution * 3 + 1];

            // Control points are packed as x, y, z triples from index 1, with z forced to 0, so
            // only the plane is evaluated.
            int t = 1;
            for (int i = 0; i < cPoints.Count; i++)
            {
                points[t] = cPoints[i].x;
                points[t + 1] = cPoints[i].y;
                points[t + 2] = 0;
                t += 3;
            }

            for (int i = 1; i <= cPoints.Count; i++)
            {
                weight[i] = 1;
            }

            for (int i = 1; i <= 3 * resolution; i++)
            {
                output[i] = 0;
            }

            this.rbsplinu(cPoints.Count, this.degree + 1, resolution, points, weight, output, isClosed);

            // Starts at index 4, the second output triple, so one sample is dropped and 60 samples
            // yield 59 points. The z output is ignored, and x and y pass through float.
            for (int k = 1 * 3 + 1; k <= 3 * resolution; k += 3)
            {
                this.curvePoints.Add(new AnaliticalPoint((float)output[k], (float)output[k + 1]));
            }


            if (reversed)
            {
                List<AnaliticalPoint> rez = new List<AnaliticalPoint>();
                for (int i = 0; i < this.curvePoints.Count; i++)
                {
                    rez.Add(this.curvePoints[this.curvePoints.Count - i - 1]);
                }
                return rez.ToArray();
            }


            return this.curvePoints.ToArray();
        }

        public int CountControlPoints
        {
            get
            {
                return this.controlPoints.Count;
            }
        }

        public int CountKnots
        {
            get
            {
                return this.knots.Count;
            }
        }
        /// <summary>
        /// Bounds the curve by its control points rather than its curve points; with no control
        /// points it returns Int32.MaxValue.
        /// </summary>
        public override double GetMinX()
        {
            double rez = Int32.MaxValue;
            for (int i = 0; i < this.controlPoints.Count; i++)
            {
                if (this.controlPoints[i].x < rez)
                    rez = this.controlPoints[i].x;
            }
            return rez;
        }

        /// <summary>
        /// The end points come from the control points and swap when reversed; with an empty list
        /// the indexer throws.
        /// </summary>
        public override AnaliticalPoint GetFirstPoint()
        {
            int indx;
            if (reversed)
                indx = this.controlPoints.Count - 1;
            else
                indx = 0;
            return new AnaliticalPoint()
            {
                x = this.controlPoints[indx].x,
                y = this.controlPoints[indx].y
            };
        }

        public override AnaliticalPoint GetLastPoint()
        {
            int indx;
            if (reversed)
                indx = 0;
            else
                indx = this.controlPoints.Count - 1;
            return new AnaliticalPoint()
            {
                x = this.controlPoints[indx].x,
                y = this.controlPoints[indx].y
            };
        }

        public override void Reverse()
        {
            reversed = !reversed;
        }

        //This subroutine generates a rational B-spline curve using a uniform knot vector.
        #region rbsplinu

        private void rbsplinu(int npts, int order, int resolution, double[] b, double[] h, double[] p, bool isClosed)
        {
            // b holds the packed coordinates, h the weights, and p receives resolution triples;
            // npts and order already include the closing repeats.
            int nplusc = npts + order;
            int[] x = new int[nplusc + 1];
            double[] r = new double[npts + 1];
            int i;
            for (i = 0; i <= npts; i++)
            {
                r[i] = 0;
            }
            for (i = 0; i <= nplusc; i++)
            {
                x[i] = 0;
            }
            // Example: 6 points and order 3 give the knots 0, 1, ... 8 at indices 1 to 9.
            knotu(npts, order, x);
            double istep;
            double t;
            // A closed curve samples t only from order-1 to npts, the range where a uniform basis
            // sums to one: order 3 with 6 points gives 2 to 6. An open curve samples from 0 to the
            // last knot.
            if (isClosed)
            {
                t = order - 1;
                istep = ((double)npts - (order - 1)) / ((double)resolution - 1);
            }
            else
            {
                t = 0;
                istep = ((double)(x[nplusc]) / ((double)resolution - 1));
            }
            int j = 0;
            for (int k = 1; k <= resolution; k++)
            {
                // Snaps the final parameter onto the last knot so accumulated step error cannot
                // leave it just short; rbasis then handles that end exactly.
                if ((x[nplusc] - t) < 0.000005)
                {
                    t = x[nplusc];
                }
                rbasis(order, t, npts, x, h, r);
                // Each output coordinate is the basis-weighted sum of that coordinate over all
                // control points, stepping by 3 through b.
                for (int jcnt = 1; jcnt <= 3; jcnt++)
                {
                    int icnt = jcnt;
                    p[j + jcnt] = 0;
                    for (i = 1; i <= npts; i++)
                    {
                        double temp = r[i] * b[icnt];
                        p[j + jcnt] = p[j + jcnt] + temp;
                        icnt += 3;
                    }
                }
                j += 3;
                t = t + istep;
            }
        }

        /// <summary>
        /// Example: num 4 and order 3 give 0, 1, 2, 3, 4, 5, 6 at indices 1 to 7.
        /// </summary>
        private void knotu(int num, int order, int[] knotVector)
        {
            int nplusc = num + order;
            knotVector[1] = 0;
            for (int i = 2; i <= nplusc; i++)
            {
                knotVector[i] = i - 1;
            }
        }

        /// <summary>
        /// Builds an open uniform vector with order repeated values at each end: num 4 and order 3
        /// give 0, 0, 0, 1, 2, 2, 2.
        /// </summary>
        private void knot(int num, int order, int[] knotVector)
        {
            knotVector[1] = 0;
            for (int i = 2; i <= num + order; i++)
            {
                if ((i > order) && (i < num + 2))
                {
                    knotVector[i] = knotVector[i - 1] + 1;
                }
                else
                {
                    knotVector[i] = knotVector[i - 1];
                }
            }
        }
        /// <summary>
        /// Cox-de Boor recursion: order 1 marks the single span that holds t, then each pass raises
        /// the order, skipping zero terms, which also avoids dividing by an empty span where knots
        /// repeat.
        /// </summary>
        private void rbasis(int c, double t, int npts, int[] x, double[] h, double[] r)
        {
            int nplusc = npts + c;
            double[] temp = new double[nplusc + 1];

            for (int i = 1; i <= nplusc - 1; i++)
            {
                if ((t >= x[i]) && (t < x[i + 1]))
                {
                    temp[i] = 1;
                }
                else
                {
                    temp[i] = 0;
                }
            }
            int k;
            for (k = 2; k <= c; k++)
            {
                for (int i = 1; i <= nplusc - k; i++)
                {
                    double d;
                    if (temp[i] != 0)
                    {
                        d = ((t - x[i]) * temp[i]) / (x[i + k - 1] - x[i]);
                    }
                    else
                    {
                        d = 0;
                    }
                    double e;
                    if (temp[i + 1] != 0)
                    {
                        e = ((x[i + k] - t) * temp[i + 1]) / (x[i + k] - x[i + 1]);
                    }
                    else
                    {
                        e = 0;
                    }
                    temp[i] = d + e;
                }
            }
            // At the last knot no half-open span contains t, so the final basis function is set to
            // 1 directly.
            if (t == x[nplusc])
            {
                temp[npts] = 1;
            }
            // Divides by the weighted sum to form rational basis values; a zero sum gives all-zero
            // values, so that sample lands at the origin.
            double sum = 0;
            for (int i = 1; i <= npts; i++)
            {
                sum = sum + temp[i] * h[i];
            }
            for (int i = 1; i <= npts; i++)
            {
                if (sum != 0)
                {
                    r[i] = (temp[i] * h[i]) / sum;
                }
                else
                {
                    r[i] = 0;
                }
            }
        }
        #endregion

    }
}
