// Stand-in for the netDxf library (no package registry here serves it): only the members the Utility program calls.
using System;

namespace netDxf
{
    /// <summary>
    /// A point or direction in the plane.
    /// </summary>
    public struct Vector2
    {
        public Vector2(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }

        public static Vector2 operator +(Vector2 u, Vector2 v) => new Vector2(u.X + v.X, u.Y + v.Y);

        public static Vector2 operator -(Vector2 u, Vector2 v) => new Vector2(u.X - v.X, u.Y - v.Y);

        public static Vector2 operator *(Vector2 u, double a) => new Vector2(u.X * a, u.Y * a);

        public static double DotProduct(Vector2 u, Vector2 v) => u.X * v.X + u.Y * v.Y;
    }
}
