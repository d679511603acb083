using System;

namespace JaltaRa
{
    /// <summary>
    /// Float point for device drawing and float paths (VectorPathFBase). Not Base.Drawing.PointF:
    /// this one is a class, so a node can hold null for "no centre", and two points with the same
    /// X and Y are equal, so it can key a Dictionary of vertex hits.
    /// </summary>
    public class PointF
    {
        public float X;
        public float Y;

        public PointF()
        {
            X = 0;
            Y = 0;
        }

        /// <summary>
        /// Doubles are narrowed to float, about 7 significant digits.
        /// </summary>
        public PointF(double x, double y)
        {
            X = (float)x;
            Y = (float)y;
        }

        public PointF(PointF data)
        {
            X = data.X;
            Y = data.Y;
        }

        public void Copy(float x, float y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Same point within 1E-07 on each axis (SurveyMaths.isequal).
        /// </summary>
        public bool IsEqual(PointF data)
        {
            return SurveyMaths.isequal(this, data);
        }

        public bool IsEqual(float x, float y)
        {
            return SurveyMaths.isequal(X, Y, x, y);
        }

        /// <summary>
        /// Distance from this point to data.
        /// </summary>
        public double Length(PointF data)
        {
            return SurveyMaths.distance(data.X - X, data.Y - Y);
        }

        /// <summary>
        /// Transforms in place through the matrix, passing X and Y by ref.
        /// </summary>
        public void Transform(Base.MatrixManager matrix)
        {
            matrix.TransformPointsAndShift(ref X, ref Y);
        }

        public override bool Equals(object obj)
        {
            PointF data = obj as PointF;
            return (data != null) && (X == data.X) && (Y == data.Y);
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ (Y.GetHashCode() * 397);
        }

        public override string ToString()
        {
            return string.Format("{0}, {1}", X, Y);
        }
    }
}
