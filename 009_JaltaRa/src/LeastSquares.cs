/*
 * Gathers easting/northing pairs, stored as separate decimal[2] arrays in pointArray, plus an
 * independent list of heights, and fits them three ways: a straight line by LinearRegression, a
 * quadratic y = a·x² + b·x + c through aTerm/bTerm/cTerm, and a circle through CircleFitByTaubin,
 * which writes Center and Radius. ScalePoints() can subtract one common leading-digit shift from
 * every stored point in place, and its two overloads then move result coordinates into that
 * shifted frame or back out of it. SwingLine rotates the stored points about a start point, and
 * ExtendLineForDataSet lengthens a line so that it spans them. GetMean returns the centroid and
 * writes the spread summary into Stats.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace JaltaRa
{
    /// <summary>
    /// Summary description for LeastSquares.
    /// </summary>
    public class LeastSquares
    {
        /// <summary>
        /// Counts AddPoints calls. It is the divisor in LinearRegression and getYMean and the
        /// subject of the three-point guards, while GetMean and CircleFitByTaubin use
        /// pointArray.Count instead.
        /// </summary>
        private int numOfEntries;
        /// <summary>
        /// Each entry is a decimal[2] of {easting, northing}. SwingLine and ScalePoints() change
        /// these arrays in place, so later fits see the changed values.
        /// </summary>
        private ArrayList pointArray = new ArrayList();
        private decimal[] pointpair;
        /// <summary>
        /// Holds the shift that ScalePoints() subtracted. A zero in either part means no shift, and
        /// the two coordinate overloads then do nothing.
        /// </summary>
        private decimal[] pointpairshift;
        private decimal[] pointpairCM;
        private ArrayList cmArray = new ArrayList();
        /// <summary>
        /// Read only by GetMean, which reports the max−min range when there are at least two
        /// heights.
        /// </summary>
        private List<float> pointHeightList = new List<float>();
        public PointD Center;
        public double Radius;
        public string Stats = "";

        /// <summary>
        /// Basic Constructor
        /// </summary>
        public LeastSquares()
        {
            numOfEntries = 0;
            pointpair = new decimal[2];
            pointpairshift = new decimal[2];
        }

        /// <summary>
        /// Add an easting and northing pair to the linear regression array
        /// </summary>
        /// <param name="xy"></param>
        public void AddPoints(PointD xy)
        {
            AddPoints(xy.X, xy.Y);
        }

        /// <summary>
        /// Add an easting and northing pair to the linear regression array
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void AddPoints(double x, double y)
        {
            // A fresh array for each point keeps stored entries from sharing one array, since they
            // are kept by reference.
            pointpair = new decimal[2];
            numOfEntries++;

            // Convert.ToDecimal throws OverflowException for NaN, infinities or values beyond
            // decimal's range.
            pointpair[0] = Convert.ToDecimal(x);
            pointpair[1] = Convert.ToDecimal(y);
            pointArray.Add(pointpair);
        }

        public void AddPointHeight(float hgt)
        {
            pointHeightList.Add(hgt);
        }

        /// <summary>
        /// SwingLine coordinates off the startPoint
        /// Use for fitting a Line
        /// </summary>
        /// <param name="swing">Bearing of swing</param>
        /// <param name="fe">Start E-ordinate</param>
        /// <param name="fn">Start N-ordinate</param>
        public void SwingLine(double swing, double fe, double fn)
        {
            // polar's first output is used as a bearing and its second as a distance from (fe,
            // fn). Traversing at bearing − swing rotates each point about the start point, and
            // points where traverse returns false are left as they were.
            foreach (decimal[] item in pointArray)
            {
                double e1 = 0;
                double n1 = 0;
                double e2 = 0, n2 = 0;
                SurveyMaths.polar((double)item[0], (double)item[1], fe, fn, ref e1, ref n1);
                if (SurveyMaths.traverse(e1 - swing, n1, ref e2, ref n2))
                {
                    item[0] = (decimal)(fe + e2);
                    item[1] = (decimal)(fn + n2);
                }
            }
        }

        /// <summary>
        /// Fits N = a + b·E by ordinary least squares on mean-centred values, b = Σ(dE·dN)/Σ(dE²)
        /// and a = meanN − b·meanE. For (0,1),(1,3),(2,5): E=1, N=3, XX=2, XY=4, so b=2 and a=1. If
        /// every easting is equal, XX is zero and the decimal division throws
        /// DivideByZeroException.
        /// </summary>
        public void LinearRegression(ref decimal a, ref decimal b)
        {
            if (numOfEntries < 3)
                throw new InvalidOperationException("Insufficient pairs of co-ordinates");
            decimal E = 0;
            decimal N = 0;
            foreach (decimal[] item in pointArray)
            {
                E += item[0];
                N += item[1];
            }
            E = E / numOfEntries;
            N = N / numOfEntries;
            pointpairCM = new decimal[2];
            foreach (decimal[] item in pointArray)
            {
                pointpairCM[0] = Convert.ToDecimal(item[0] - E);
                pointpairCM[1] = Convert.ToDecimal(item[1] - N);
                cmArray.Add(pointpairCM);
            }
            decimal XX = 0;
            decimal XY = 0;
            foreach (decimal[] item in pointArray)
            {
                XX += ((item[0] - E) * (item[0] - E));
                XY += ((item[0] - E) * (item[1] - N));
            }
            b = XY / XX;
            a = N - (b * E);
        }

        /// <summary>
        /// Extends line to just capture the data set
        /// </summary>
        public void ExtendLineForDataSet(ref double fe, ref double fn, ref double te, ref double tn)
        {
            double pe = 0, pn = 0, offs = 0;
            // The bearing is taken once, so every extension below moves an end along the same
            // line.
            double brg = SurveyMaths.bearing(te, tn, fe, fn);

            foreach (decimal[] item in pointArray)
            {
                // pe is treated as the distance along the line from (fe, fn) and pn as the line's
                // length, as the in-range test shows. A point within 0.001 of the current extent
                // is skipped. A negative pe moves the start point back by pe, and a pe past the
                // end moves the end point on by pe − pn. Because the ends are passed by ref, later
                // points are measured against the already extended line.
                SurveyMaths.perpoffs((double)item[0], (double)item[1], fe, fn, te, tn, ref pe, ref pn, ref offs);
                if ((pe > -0.001) && (pe < pn + 0.001)) continue;
                if (pe < 0)
                    SurveyMaths.coordAddition(brg, pe, ref fe, ref fn);
                else
                    SurveyMaths.coordAddition(brg, pe - pn, ref te, ref tn);
            }
        }

        /// <summary>
        /// A shift is applied only if every point's easting gives the same non-zero GetShift value,
        /// and likewise every northing. The first mismatch or zero resets the shift to 0 and stops
        /// the scan. An empty set gives no shift.
        /// </summary>
        public void ScalePoints()
        {
            long sh = 0;
            long nh = 0;
            foreach (decimal[] item in pointArray)
            {
                if (sh == 0)
                {
                    sh = GetShift((long)item[0]);
                    if (sh == 0) break;
                }
                else
                {
                    long sh1 = GetShift((long)item[0]);
                    if ((sh1 == 0) || (sh1 != sh))
                    {
                        sh = 0;
                        break;
                    }
                }

                if (nh == 0)
                {
                    nh = GetShift((long)item[1]);
                    if (nh == 0)
                        break;
                }
                else
                {
                    long sn1 = GetShift((long)item[1]);
                    if ((sn1 == 0) || (sn1 != nh))
                    {
                        nh = 0;
                        break;
                    }
                }
            }

            if ((sh != 0) && (nh != 0))
            {
                // The shift is recorded before it is applied so that the overloads below can
                // convert fitted results back to the original frame.
                pointpairshift[0] = sh;
                pointpairshift[1] = nh;
                foreach (decimal[] item in pointArray)
                {
                    item[0] = item[0] - pointpairshift[0];
                    item[1] = item[1] - pointpairshift[1];
                }
            }
        }

        /// <summary>
        /// With movetozero true, subtracts the recorded shift to move a coordinate into the shifted
        /// frame; with false, adds it back.
        /// </summary>
        public void ScalePoints(ref double fe, ref double fn, bool movetozero)
        {
            if (SurveyMaths.iszero(pointpairshift[0]) || SurveyMaths.iszero(pointpairshift[1])) return;

            if (movetozero)
            {
                fe -= (double)pointpairshift[0];
                fn -= (double)pointpairshift[1];
            }
            else
            {
                fe += (double)pointpairshift[0];
                fn += (double)pointpairshift[1];
            }
        }

        public void ScalePoints(PointD fen, bool movetozero)
        {
            if (SurveyMaths.iszero(pointpairshift[0]) || SurveyMaths.iszero(pointpairshift[1])) return;

            if (movetozero)
            {
                // Changes fen's own X and Y instead of returning a new point.
                fen.X -= (double)pointpairshift[0];
                fen.Y -= (double)pointpairshift[1];
            }
            else
            {
                fen.X += (double)pointpairshift[0];
                fen.Y += (double)pointpairshift[1];
            }
        }

        /// <summary>
        /// A 7-digit value keeps its first four digits: 1234567 gives "1234"+"000" = 1234000. A
        /// 6-digit value keeps three: 456789 gives 456000. Anything else, including negatives and
        /// values under 100,000, returns 0, which callers take as no shift.
        /// </summary>
        private long GetShift(long coord)
        {
            long coordd = coord / 1000000;
            if ((coordd > 0) && (coordd < 10))
                return long.Parse(coord.ToString().Substring(0, 4) + "000");

            coordd = coord / 100000;
            if ((coordd > 0) && (coordd < 10))
                return long.Parse(coord.ToString().Substring(0, 3) + "000");

            return 0;
        }

        /// <summary>
        /// Solves the 3×3 normal equations of y = a·x² + b·x + c by Cramer's rule. Here k=Σx⁴,
        /// j=Σx³, i=Σx², n=Σx, d=count, t=Σx²y, s=Σxy and q=Σy. The denominator is
        /// det[[k,j,i],[j,i,n],[i,n,d]], and a's numerator replaces the first column with (t,s,q).
        /// For (0,1),(1,2),(2,5) this yields a=1, b=0, c=1.
        /// </summary>
        private decimal deciATerm()
        {
            if (numOfEntries < 3)
                throw new InvalidOperationException("Insufficient pairs of co-ordinates");
            decimal k = getSxy(4, 0);
            decimal j = getSxy(3, 0);
            decimal i = getSxy(2, 0);
            decimal n = getSxy(1, 0);
            decimal d = numOfEntries;

            decimal t = getSxy(2, 1);
            decimal s = getSxy(1, 1);
            decimal q = getSxy(0, 1);

            decimal denominator = (k * ((i * d) - (n * n))) - (j * ((j * d) - (n * i))) + (i * ((j * n) - (i * i)));
            // Only this term checks the determinant. deciBTerm and deciCTerm divide directly and
            // throw DivideByZeroException in the same case, such as when all x values are equal.
            if (denominator == decimal.Zero)
                throw new InvalidOperationException("Divide by Zero attempted");

            return ((t * ((i * d) - (n * n))) - (s * ((j * d) - (n * i))) + (q * ((j * n) - (i * i)))) / denominator;
        }

        public double aTerm()
        {
            // Converting decimal to double can lose digits.
            return Convert.ToDouble(deciATerm());
        }

        /// <summary>
        /// Same determinant, with the second column replaced by (t,s,q).
        /// </summary>
        private decimal deciBTerm()
        {
            if (numOfEntries < 3)
                throw new InvalidOperationException("Insufficient pairs of co-ordinates");
            decimal k = getSxy(4, 0);
            decimal j = getSxy(3, 0);
            decimal i = getSxy(2, 0);
            decimal n = getSxy(1, 0);
            decimal d = numOfEntries;

            decimal t = getSxy(2, 1);
            decimal s = getSxy(1, 1);
            decimal q = getSxy(0, 1);

            return ((k * ((s * d) - (q * n))) - (j * ((t * d) - (q * i))) + (i * ((t * n) - (s * i)))) / ((k * ((i * d) - (n * n))) - (j * ((j * d) - (n * i))) + (i * ((j * n) - (i * i))));
        }

        public double bTerm()
        {
            return Convert.ToDouble(deciBTerm());
        }

        /// <summary>
        /// Same determinant, with the third column replaced by (t,s,q).
        /// </summary>
        private decimal deciCTerm()
        {
            if (numOfEntries < 3)
                throw new InvalidOperationException("Insufficient pairs of co-ordinates");
            decimal k = getSxy(4, 0);
            decimal j = getSxy(3, 0);
            decimal i = getSxy(2, 0);
            decimal n = getSxy(1, 0);
            decimal d = numOfEntries;

            decimal t = getSxy(2, 1);
            decimal s = getSxy(1, 1);
            decimal q = getSxy(0, 1);

            return ((k * ((i * q) - (n * s))) - (j * ((j * q) - (n * t))) + (i * ((j * s) - (i * t)))) / ((k * ((i * d) - (n * n))) - (j * ((j * d) - (n * i))) + (i * ((j * n) - (i * i))));
        }

        public double cTerm()
        {
            return Convert.ToDouble(deciCTerm());
        }

        public double rSquare()
        {
            if (numOfEntries < 3)
                throw new InvalidOperationException("Insufficient pairs of co-ordinates");
            // R² = 1 − SSerr/SStot. If all northings are equal, SStot is zero and this throws
            // DivideByZeroException.
            return Convert.ToDouble(decimal.One - (getSSerr() / getSStot()));
        }

        /// <summary>
        /// Returns Σ xᵖ·yᑫ by repeated multiplication; (0,0) returns the point count. With eastings
        /// near 1,000,000, x⁴ is about 1e24, against decimal's maximum of about 7.9e28.
        /// </summary>
        private decimal getSxy(int xPower, int yPower)
        {
            decimal result = new decimal();
            foreach (decimal[] item in pointArray)
            {
                decimal xResult = decimal.One;
                for (int i = 0; i < xPower; i++)
                    xResult *= item[0];
                decimal yResult = decimal.One;
                for (int i = 0; i < yPower; i++)
                    yResult *= item[1];
                result = result + (xResult * yResult);
            }
            return result;
        }

        private decimal getYMean()
        {
            decimal result = new decimal();
            foreach (decimal[] item in pointArray)
            {
                result = result + item[1];
            }
            return result / numOfEntries;
        }

        private decimal getSStot()
        {
            decimal result = new decimal();
            foreach (decimal[] item in pointArray)
            {
                result = result + ((item[1] - getYMean()) * (item[1] - getYMean()));
            }
            return result;
        }

        private decimal getSSerr()
        {
            decimal result = new decimal();
            foreach (decimal[] item in pointArray)
            {
                // Each predicted value recomputes all three coefficients, and so every power sum,
                // over the whole point set.
                result = result + ((item[1] - getPredictedY(item[0])) * (item[1] - getPredictedY(item[0])));
            }
            return result;
        }

        private decimal getPredictedY(decimal x)
        {
            // Evaluates the quadratic from the three Cramer terms at x.
            return (deciATerm() * x * x) + (deciBTerm() * x) + deciCTerm();
        }

        /// <summary>
        /// returns the mean of the added points
        /// </summary>
        /// <returns>PointD</returns>
        public PointD GetMean()
        {
            // Stats is written here as a side effect, and CircleFitByTaubin depends on this too.
            // With no points the division is skipped and (0,0) is returned.
            Stats = "(GetMean())";
            decimal e = 0;
            decimal n = 0;
            int cnt = pointArray.Count;
            foreach (decimal[] item in pointArray)
            {
                e += item[0];
                n += item[1];
            }
            if (cnt > 0)
            {
                e /= cnt;
                n /= cnt;
            }
            PointD mp = new PointD((double)e, (double)n);

            // far ends as the largest horizontal distance from the mean to any point.
            double far = 0;
            foreach (decimal[] item in pointArray)
            {
                double d = SurveyMaths.distance(e, n, item[0], item[1]);
                if (d > far) far = d;
            }

            string z = "No Heights.";
            if (pointHeightList.Count > 1)
            {
                float laf = -9999;
                float nef = 9999;
                foreach (float f in pointHeightList)
                {
                    if (f < nef)
                        nef = f;
                    if (f > laf)
                        laf = f;
                }
                z = String.Format(" MAX-Vert: {0:0.000}", Math.Round((double)(laf - nef), 3));
            }

            Stats = "  MAX-Horz: " + far.ToString("0.000") + ", " + z;

            return mp;
        }

        /// <summary>
        /// Least Squares Circle fit (Taubin method)
        /// </summary>
        public void CircleFitByTaubin()
        {
            // Moves the points to their centroid, builds second- to fourth-order moments, finds
            // the root of Taubin's cubic by Newton steps from x=0, then solves for the centre
            // offset. With no points, the divisions by n give NaN results rather than an
            // exception.
            int n = pointArray.Count;
            PointD mean = GetMean();

            // Compute the centred moments
            double Mxx = 0, Myy = 0, Mxy = 0, Mxz = 0, Myz = 0, Mzz = 0, xi, yi, zi;
            for (int i = 0; i < n; i++)
            {
                decimal[] dd = (decimal[])pointArray[i];
                xi = ((double)dd[0] - mean.X);
                yi = ((double)dd[1] - mean.Y);
                zi = xi * xi + yi * yi;
                Mxy += xi * yi;
                Mxx += xi * xi;
                Myy += yi * yi;
                Mxz += xi * zi;
                Myz += yi * zi;
                Mzz += zi * zi;
            }
            Mxx /= n;
            Myy /= n;
            Mxy /= n;
            Mxz /= n;
            Myz /= n;
            Mzz /= n;

            // Computing the coefficients of the characteristic polynomial
            double Mz = Mxx + Myy, Cov_xy = Mxx * Myy - Mxy * Mxy;
            double A3 = 4d * Mz;
            double A2 = -3d * Mz * Mz - Mzz;
            double A1 = Mzz * Mz + 4d * Cov_xy * Mz - Mxz * Mxz - Myz * Myz - Mz * Mz * Mz;
            double A0 = Mxz * Mxz * Myy + Myz * Myz * Mxx - Mzz * Cov_xy - 2d * Mxz * Myz * Mxy + Mz * Mz * Cov_xy;
            double A22 = A2 + A2, A33 = A3 + A3 + A3;
            double Y, YP, Dy, x = 0, epsilon = 1E-12;
            // Starting Y this large makes the first growth check pass.
            Y = 1E20;

            // Solving the characteristic polynomial
            int iterMax = 20;
            // At most 19 Newton steps. If |Y| grows, the root is reset to 0 and the loop stops. A
            // relative step below 1e-12 counts as convergence, and negative roots are clamped to
            // 0.
            for (int a = 1; a < iterMax; a++)
            {
                YP = Y;
                Y = A0 + (x * (A1 + x * (A2 + x * A3)));
                if (Math.Abs(Y) > Math.Abs(YP))
                {
                    x = 0;
                    break;
                }
                Dy = A1 + (x * (A22 + x * A33));
                double x0 = x;
                x = x0 - Y / Dy;
                if (Math.Abs((x - x0) / x) < epsilon)
                    break;
                if (a >= iterMax)
                    x = 0;
                if (x < 0)
                    x = 0;
            }

            // computing the circle parameters
            double DET = x * x - x * Mz + Cov_xy;
            PointD Cent = new PointD((Mxz * (Myy - x) - Myz * Mxy) / DET / 2d, (Myz * (Mxx - x) - Mxz * Mxy) / DET / 2d);
            Center = new PointD(Cent);
            // Only the copy is moved back by the mean. Radius below uses the centred Cent, so it
            // must not read Center.
            Center.Offset(mean.X, mean.Y);
            Radius = Math.Sqrt(Cent.X * Cent.X + Cent.Y * Cent.Y + Mz);
        }
    }
}
