/*
 * Holds an arc in one of two forms: as numeric coordinates with a radius and angles, or as three
 * point numbers for its from, to and centre points.
 */
namespace File_MCD
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AnaliticalArc : AnaliticalShape
    {

        private double x1, y1, z1;
        public double Radius, StartAngle, EndAngle;
        public uint FromPoint, ToPoint, CentrePoint;

        public AnaliticalArc() { }
        public AnaliticalArc(
            double x1, double y1, double z1, double r,
            double sa, double ea)
        {
            this.x1 = x1;
            this.y1 = y1;
            this.z1 = z1;
            this.Radius = r;
            this.StartAngle = sa;
            this.EndAngle = ea;
        }
        public AnaliticalArc(uint fr, uint to, uint cent)
        {
            this.FromPoint = fr;
            this.ToPoint = to;
            this.CentrePoint = cent;
        }
        /// <summary>
        /// Builds a new point from the stored coordinates on each call; after the point-number
        /// constructor these are still zero.
        /// </summary>
        public AnaliticalPoint GetStartPoint()
        {
            return new AnaliticalPoint(x1, y1, z1);
        }
    }
}
