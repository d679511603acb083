/*
 * Holds a 2D point with whole-number X and Y stored as long, plus constructors, copying, axis
 * access, distance and offset helpers. Double inputs are truncated toward zero, and the
 * constructors and Copy(double, double) also narrow through int, so values outside int range do
 * not survive. Methods that pick an axis use 1 for X and 2 for Y and throw for any other number.
 * Clone returns a PointI, not a PointL.
 */
using System;

namespace JaltaRa
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class PointL
    {
        public long X;
        public long Y;

        public PointL()
        {
            X = 0;
            Y = 0;
        }
        /// <summary>
        /// Casting to int first means a long beyond int range, such as 3000000000, does not come
        /// back unchanged.
        /// </summary>
        public PointL(long datae, long datan)
        {
            X = (int)datae;
            Y = (int)datan;
        }
        /// <summary>
        /// Casting truncates toward zero: (2.9, -2.7) gives (2, -2).
        /// </summary>
        public PointL(double datae, double datan)
        {
            X = (int)datae;
            Y = (int)datan;
        }
        /// <summary>
        /// Reads PointW's e and n as X and Y through Copy(double, double), so the same truncation
        /// applies.
        /// </summary>
        public PointL(PointW data)
        {
            Copy(data.e, data.n);
        }
        public PointL(PointL data)
        {
            X = data.X;
            Y = data.Y;
        }
        public PointL(PointI data)
        {
            X = data.X;
            Y = data.Y;
        }

        public bool IsZero()
        {
            return ((X == 0) && (Y == 0));
        }

        public bool IsEqual(long datae, long datan)
        {
            return ((X == datae) && (Y == datan));
        }

        public void Clear()
        {
            X = 0;
            Y = 0;
        }

        public void Copy(PointL data)
        {
            X = data.X;
            Y = data.Y;
        }

        public void Copy(double x, double y)
        {
            X = (int)x;
            Y = (int)y;
        }

        /// <summary>
        /// Copies only one coordinate from data and leaves the other unchanged; axis 1 is X and
        /// axis 2 is Y.
        /// </summary>
        public void Copy(int axis, PointL data)
        {
            if (axis == 1)
            {
                X = data.X;
                return;
            }
            if (axis == 2)
            {
                Y = data.Y;
                return;
            }
            throw new Exception("axis not supported: PointL.Copy(int, double)");
        }

        public PointI Clone()
        {
            return new PointI(X, Y);
        }

        public double GetAxis(int axis)
        {
            if (axis == 1)
            {
                return X;
            }
            else if (axis == 2)
            {
                return Y;
            }
            else
            {
                throw new Exception("axis not supported: (double) PointD.GetAxis(int)");
            }
        }

        public override string ToString()
        {
            return string.Format("CS.PointL: {0:0}, {1:0}", X, Y);
        }

        /// <summary>
        /// X * X + Y * Y is computed in long arithmetic before the square root, so (3, 4) gives 5.
        /// </summary>
        public double Length() // a vector length
        {
            return Math.Sqrt(X * X + Y * Y);
        }

        public double Length(double x, double y) // a vector length to point (x,y)
        {
            return SurveyMaths.distance(x - X, y - Y);
        }
        
        public double Length(PointW data) // a vector length to datae,datan
        {
            return SurveyMaths.distance(data.e - X, data.n - Y);
        }

        public double Length(PointD data) // length of vector between two points
        {
            return SurveyMaths.distance(data.X - X, data.Y - Y);
        }

        public void Offset(PointL data)
        {
            X += data.X;
            Y += data.Y;
        }

        public void Offset(long a, long b)
        {
            X += a;
            Y += b;
        }
                                
        /// <summary>
        /// The same truncated amount is added to both axes, and nothing changes when
        /// SurveyMaths.iszero reports zero; 2.9 adds 2 to each.
        /// </summary>
        public void Offset(double a)
        {
            if (!SurveyMaths.iszero(a))
            {
                X += (long)a;
                Y += (long)a;
            }
        }

        public void Offset(long a)
        {
            if (a != 0)
            {
                X += a;
                Y += a;
            }
        }

        public void Offset(int a)
        {
            Offset((long)a);
        }

        /// <summary>
        /// Each axis is tested and truncated on its own, so Offset(1.5, -0.5) adds 1 to X and 0 to
        /// Y.
        /// </summary>
        public void Offset(double a, double b)
        {
            if (!SurveyMaths.iszero(a))
            {
                X += (long)a;
            }
            if (!SurveyMaths.iszero(b))
            {
                Y += (long)b;
            }
        }

        /// <summary>
        /// Only the selected coordinate of data is added, truncated to long; axis 2 adds data.Y to
        /// Y and leaves X alone.
        /// </summary>
        public void Offset(int axis, PointD data)
        {
            if (axis == 1)
            {
                X += (long)data.X;
                return;
            }
            if (axis == 2)
            {
                Y += (long)data.Y;
                return;
            }
            throw new Exception("axis not supported: PointL.Offset(int, double)");
        }

    }
}
