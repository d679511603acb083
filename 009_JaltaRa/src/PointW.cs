/*
 * Holds a planar coordinate as an easting e and a northing n in doubles, built from integer,
 * double or other point types and converted back to PointD. Move, Copy and Reset change the
 * instance in place, while Clone, ToPointD and ToArray return new objects, so callers choose
 * between a shared point and an independent one. Equality, zero and validity tests check each axis
 * through SurveyMaths helpers or a distance.
 */
using System;

namespace JaltaRa
{
    public class PointW : IDisposable
    {
        /// <summary>
        /// Both fields are public and mutable, so any holder of the reference can change the point.
        /// </summary>
        public double e;
        public double n;

        //Initialise

        public PointW() => Reset();

        //initialise with long - utm compatible
        public PointW(long datae, long datan)
        {
            e = datae;
            n = datan;
        }

        //initialise with long and flag whether data is m or mm
        public PointW(long datae, long datan, string unit)
        {
            // Only the exact strings "metres" and "mm" are recognised, and the match is
            // case-sensitive; any other unit leaves both axes at 0.
            if (unit == "metres")
            {
                e = datae;
                n = datan;
            }
            else if (unit == "mm")
            {
                // The long is assigned to the double field before dividing, which keeps the
                // fraction: 1234567 mm becomes 1234.567, where long division would give 1234.
                e = datae;
                e = e / 1000;
                n = datan;
                n = n / 1000;
            }
        }
        //initialise with double
        public PointW(double datae, double datan)
        {
            e = datae;
            n = datan;
        }
        /// <summary>
        /// Copying from another point takes its values, so later moves of the source do not affect
        /// this point.
        /// </summary>
        public PointW(PointW data) => Copy(data);
        public PointW(PointD data) => Copy(data);

        public PointW(PointI data)
        {
            e = data.X;
            n = data.Y;
        }

        public PointW(PointF data)
        {
            e = data.X;
            n = data.Y;
        }

        public void Copy(double datae, double datan)
        {
            e = datae;
            n = datan;
        }

        public void Copy(PointD data)
        {
            e = data.X;
            n = data.Y;
        }

        public void Copy(PointW data)
        {
            e = data.e;
            n = data.n;
        }

        public void CopyTo(PointD data)
        {
            data.X = e;
            data.Y = n;
        }

        public void Move(double deltae, double deltan)
        {
            e += deltae;
            n += deltan;
        }

        public void Move(PointW delta) => Move(delta, false);

        /// <summary>
        /// With subtract true the delta is taken away, so (10,20) minus (3,5) gives (7,15); the
        /// plain overload adds.
        /// </summary>
        public void Move(PointW delta, bool subtract)
        {
            if (!subtract)
            {
                e += delta.e;
                n += delta.n;
            }
            else
            {
                e -= delta.e;
                n -= delta.n;
            }
        }

        public void Reset()
        {
            e = 0;
            n = 0;
        }

        public PointW Clone() => new PointW(e, n);

        /// <summary>
        /// Holds nothing to release; lets callers scope a point in a using block.
        /// </summary>
        public void Dispose()
        {
        }

        public PointD ToPointD() => new PointD(e, n);

        /// <summary>
        /// Each axis must pass SurveyMaths.issamepoint on its own, so a match on one axis alone is
        /// not equal.
        /// </summary>
        public bool IsEqual(PointW data) => SurveyMaths.issamepoint(e, data.e) && SurveyMaths.issamepoint(n, data.n);

        public bool IsEqual(double deltae, double deltan) => SurveyMaths.issamepoint(e, deltae) && SurveyMaths.issamepoint(n, deltan);

        public bool IsZero() => SurveyMaths.iszero(e) && SurveyMaths.iszero(n);

        /// <summary>
        /// Counts as invalid anywhere within 1 unit of PointD.InvalidPoint, as PointD.IsValidPoint.
        /// </summary>
        public bool IsValidPoint() => Length(PointD.HIGH_VALUE_OFFSET, PointD.HIGH_VALUE_OFFSET) > 1;

        //Get length of this vector from 0,0
        public double Length() => Math.Sqrt(e * e + n * n);

        //Get the length between this vector and some other vector.
        public double Length(double x, double y) => SurveyMaths.distance(x - e, y - n);

        public double Length(PointW data) => SurveyMaths.distance(data.e - e, data.n - n);

        public double Length(PointD data) => SurveyMaths.distance(data.X - e, data.Y - n);

        /// <summary>
        /// Rounding to 4 decimals is for display only; the stored values keep full precision, so
        /// two points that print the same may still differ.
        /// </summary>
        public override string ToString() => string.Format("e:{0}, n:{1}", Math.Round(e, 4), Math.Round(n, 4));

        /// <summary>
        /// Makes a deep copy: null input gives a one-element array holding a point at 0,0, and each
        /// null entry becomes a new point at 0,0, so the result never holds nulls.
        /// </summary>
        public static PointW[] ToArray(PointW[] data)
        {
            if (data == null) return new PointW[] { new PointW() };

            int i = 0;
            PointW[] ret = new PointW[data.Length];
            foreach (PointW pw in data)
            {
                if (pw != null)
                {
                    // data[i] is the same element as pw, because i advances once per pass of the
                    // loop.
                    ret[i] = new PointW(data[i]);
                }
                else
                {
                    ret[i] = new PointW();
                }

                i++;
            }
            return ret;
        }
    }
}
