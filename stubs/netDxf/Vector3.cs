// Stand-in for the netDxf library (no package registry here serves it): only the members the Utility program calls.
namespace netDxf
{
    /// <summary>
    /// A point or direction in space.
    /// </summary>
    public struct Vector3
    {
        public Vector3(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public static Vector3 operator -(Vector3 u, Vector3 v) => new Vector3(u.X - v.X, u.Y - v.Y, u.Z - v.Z);

        public static Vector3 CrossProduct(Vector3 u, Vector3 v) =>
            new Vector3(u.Y * v.Z - u.Z * v.Y, u.Z * v.X - u.X * v.Z, u.X * v.Y - u.Y * v.X);
    }
}
