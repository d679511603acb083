using System;

namespace JaltaRa
{
    /// <summary>
    /// Integer point in screen or device pixels; X runs right and Y runs down.
    /// </summary>
    public class PointI : IDisposable
    {
        public int X;
        public int Y;

        public PointI()
        {
            X = 0;
            Y = 0;
        }

        public PointI(int x, int y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Fractions are dropped toward zero: 3.9 becomes 3 and -3.9 becomes -3.
        /// </summary>
        public PointI(double x, double y)
        {
            X = (int)x;
            Y = (int)y;
        }

        public PointI(PointI data)
        {
            X = data.X;
            Y = data.Y;
        }

        public PointI(Base.Drawing.Point data)
        {
            X = data.X;
            Y = data.Y;
        }

        public bool IsZero()
        {
            return ((X == 0) && (Y == 0));
        }

        public bool IsEqual(int x, int y)
        {
            return ((X == x) && (Y == y));
        }

        public void Copy(PointI data)
        {
            X = data.X;
            Y = data.Y;
        }

        public void Copy(int x, int y)
        {
            X = x;
            Y = y;
        }

        public void Offset(int dx, int dy)
        {
            X += dx;
            Y += dy;
        }

        /// <summary>
        /// Each shift is truncated toward zero before it is added: 2.7 adds 2.
        /// </summary>
        public void Offset(double dx, double dy)
        {
            X += (int)dx;
            Y += (int)dy;
        }

        public void Offset(PointI data)
        {
            X += data.X;
            Y += data.Y;
        }

        public double Length(PointI data) // length of vector between two points
        {
            return SurveyMaths.distance(data.X - X, data.Y - Y);
        }

        public override string ToString()
        {
            return string.Format("{0}, {1}", X, Y);
        }

        /// <summary>
        /// Holds nothing to release; lets callers scope a point in a using block.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
