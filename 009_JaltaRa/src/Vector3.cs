using System;

namespace JaltaRa
{
    /// <summary>
    /// 3D vector of doubles (east, north, height), used for the plane of a triangle.
    /// </summary>
    public class Vector3
    {
        public double X;
        public double Y;
        public double Z;

        public Vector3(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Vector3(Vector3 data)
        {
            X = data.X;
            Y = data.Y;
            Z = data.Z;
        }

        /// <summary>
        /// True when the length is zero within SurveyMaths.iszero, so Normalize would divide by
        /// zero.
        /// </summary>
        public bool IsMagnitudeZero
        {
            get { return SurveyMaths.iszero(Math.Sqrt(X * X + Y * Y + Z * Z)); }
        }

        /// <summary>
        /// Scales this vector in place to unit length.
        /// </summary>
        public void Normalize()
        {
            double length = Math.Sqrt(X * X + Y * Y + Z * Z);
            X /= length;
            Y /= length;
            Z /= length;
        }

        /// <summary>
        /// this x other, perpendicular to both: (1,0,0) x (0,1,0) gives (0,0,1).
        /// </summary>
        public Vector3 CrossProduct(Vector3 other)
        {
            return new Vector3(Y * other.Z - Z * other.Y, Z * other.X - X * other.Z, X * other.Y - Y * other.X);
        }

        public static Vector3 operator -(Vector3 v1, Vector3 v2)
        {
            return new Vector3(v1.X - v2.X, v1.Y - v2.Y, v1.Z - v2.Z);
        }
    }
}
