namespace File_MCD
{
    /// <summary>
    /// Summary description for coords.
    /// </summary>
    public class coords
    {
        public double ax, ay;
        public double bx, by;
        public double cx, cy;
        public double px, py;
        public double qx, qy;

        public coords()
        {

        }
    }
}
