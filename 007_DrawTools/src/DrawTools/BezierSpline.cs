using JaltaRa;

namespace DrawTools
{
    /// <summary>
    /// Smooth curve through a row of points, drawn as one cubic Bezier piece between each pair of
    /// neighbours. The control points make the curve and its first and second derivatives
    /// continuous at every inner point, with zero curvature at both ends (a natural spline).
    /// </summary>
    public static class BezierSpline
    {
        /// <summary>
        /// Works out both control points of every piece. The arrays hold one entry per piece,
        /// knots.Length - 1; piece i runs from knots[i] through firstControlPoints[i] and
        /// secondControlPoints[i] to knots[i + 1]. Fewer than two knots give empty arrays.
        /// </summary>
        public static void GetCurveControlPoints(PointD[] knots, out PointD[] firstControlPoints, out PointD[] secondControlPoints)
        {
            int n = knots == null ? 0 : knots.Length - 1;
            if (n < 1)
            {
                firstControlPoints = new PointD[0];
                secondControlPoints = new PointD[0];
                return;
            }
            firstControlPoints = new PointD[n];
            secondControlPoints = new PointD[n];
            if (n == 1)
            {
                // Two knots: the piece is the straight line, control points at its thirds.
                firstControlPoints[0] = new PointD((2 * knots[0].X + knots[1].X) / 3, (2 * knots[0].Y + knots[1].Y) / 3);
                secondControlPoints[0] = new PointD(2 * firstControlPoints[0].X - knots[0].X, 2 * firstControlPoints[0].Y - knots[0].Y);
                return;
            }

            double[] x = SolveFirstControlPoints(RightHandSide(knots, true));
            double[] y = SolveFirstControlPoints(RightHandSide(knots, false));
            for (int i = 0; i < n; i++)
            {
                firstControlPoints[i] = new PointD(x[i], y[i]);
                // The second control point mirrors the next piece's first one about the shared
                // knot; the last piece has no next one and takes the end condition instead.
                if (i < n - 1)
                    secondControlPoints[i] = new PointD(2 * knots[i + 1].X - x[i + 1], 2 * knots[i + 1].Y - y[i + 1]);
                else
                    secondControlPoints[i] = new PointD((knots[n].X + x[n - 1]) / 2, (knots[n].Y + y[n - 1]) / 2);
            }
        }

        private static double[] RightHandSide(PointD[] knots, bool useX)
        {
            int n = knots.Length - 1;
            double[] rhs = new double[n];
            for (int i = 0; i <= n; i++)
            {
                double v = useX ? knots[i].X : knots[i].Y;
                double next = i < n ? (useX ? knots[i + 1].X : knots[i + 1].Y) : 0;
                if (i == 0)
                    rhs[0] = v + 2 * next;
                else if (i < n - 1)
                    rhs[i] = 4 * v + 2 * next;
                else if (i == n - 1)
                    rhs[i] = (8 * v + next) / 2.0;
            }
            return rhs;
        }

        /// <summary>
        /// Solves the tridiagonal system (diagonal 2, 4 ... 4, 3.5; off-diagonals 1) for one
        /// coordinate of the first control points, by forward elimination and back substitution.
        /// </summary>
        private static double[] SolveFirstControlPoints(double[] rhs)
        {
            int n = rhs.Length;
            double[] result = new double[n];
            double[] factor = new double[n];
            double diagonal = 2.0;
            result[0] = rhs[0] / diagonal;
            for (int i = 1; i < n; i++)
            {
                factor[i] = 1 / diagonal;
                diagonal = (i < n - 1 ? 4.0 : 3.5) - factor[i];
                result[i] = (rhs[i] - result[i - 1]) / diagonal;
            }
            for (int i = 1; i < n; i++)
            {
                result[n - i - 1] -= factor[n - i] * result[n - i];
            }
            return result;
        }
    }
}
