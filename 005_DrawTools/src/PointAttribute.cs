/*
 * Holds a point's number with its easting and northing from a PointD; points compare by number
 * alone, and ToString gives "number:easting:northing" with three decimals.
 */
using JaltaRa;
using File_MCD;
using CommonSettings;


namespace DrawTools
{
    public class PointAttribute
    {
        public uint ptno;
        public float h;
        public double e;
        public double n;

        public PointAttribute(uint pt, PointD xy)
        {
            ptno = pt;
            e = xy.X;
            n = xy.Y;

        }
        public bool IsSamePoint(PointAttribute data)
        {
            return data.ptno == ptno;
        }
        public override string ToString()
        {
            return ptno.ToString() + ":" + e.ToString("0.000") + ":" + n.ToString("0.000");
        }
    }

}
