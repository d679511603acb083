namespace JaltaRa
{
    /// <summary>
    /// Float 3D point or shift: X east, Y north, Z zed (height).
    /// </summary>
    public class PointF3D
    {
        public float X;
        public float Y;
        public float Z;

        public PointF3D(float east, float north, float zed)
        {
            X = east;
            Y = north;
            Z = zed;
        }
    }
}
