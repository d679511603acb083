/*
 * Stores a numbered point with e and n coordinates, compares points by number alone, and formats
 * them as colon-separated text.
 */
using System;
using System.Runtime.InteropServices;
using JaltaRa;

namespace DrawTools
{
    ///
    /// PointAttribute
    ///
    /// @brief
    /// A simple class to represent a point
    /// 
    [ComVisible(false)]
    public class PointAttribute
    {
        public UInt32 ptno;
        public float h;
        public double e, n;
        /// <summary>
        /// h is not set here and stays 0.
        /// </summary>
        public PointAttribute(UInt32 pt, PointD xy)
        {
            ptno = pt;
            e = xy.X;
            n = xy.Y;
        }
        public bool IsSamePoint(PointAttribute data)
        {
            // Coordinates are ignored, and a null argument throws.
            return data.ptno == ptno;
        }
        public override string ToString()
        {
            // Point 7 at (1.5, 2) gives "7:1.500:2.000" under a dot-decimal culture.
            return ptno.ToString() + ":" + e.ToString("0.000") + ":" + n.ToString("0.000");
        }
    }
}
