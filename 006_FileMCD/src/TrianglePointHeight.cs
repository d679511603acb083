using System;
using JaltaRa;

namespace File_MCD
{
    /// <summary>
    /// A surface point with its natural (Ns) and design (Ds) surface heights. In sections num is
    /// the chainage in thousandths.
    /// </summary>
    public class TrianglePointHeight : TrianglePoint, IComparable
    {
        public float heightNs;
        public float heightDs;

        public TrianglePointHeight(uint num, double x, double y, float heightNs, float heightDs)
            : base(num, x, y, 0)
        {
            this.heightNs = heightNs;
            this.heightDs = heightDs;
        }

        /// <summary>
        /// A section point at the given chainage, with one height for both surfaces.
        /// </summary>
        public TrianglePointHeight(double chainage, double x, double y, float height)
            : this((uint)Math.Round(chainage * 1000.0), x, y, height, height)
        {
        }

        /// <summary>
        /// The position and the natural or design surface height.
        /// </summary>
        public void GetTriangleCoordinate(ref double east, ref double north, ref float height, bool naturalSurface)
        {
            east = x;
            north = y;
            height = naturalSurface ? heightNs : heightDs;
        }

        /// <summary>
        /// Orders by num, which puts section points in chainage order.
        /// </summary>
        public int CompareTo(object data)
        {
            return num.CompareTo(((TrianglePointHeight)data).num);
        }
    }
}
