/*
 * Holds an insertion point with a scale on each axis and a rotation; the scales default to 1 and
 * the rotation to 0.
 */
using System;

namespace File_MCD
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AnaliticalInsert : AnaliticalShape
    {
        public AnaliticalPoint Point;
        public double Sx1 = 1, Sy1 = 1, Sz1 = 1, Rot = 0; // Scale and rotation parameters

        public AnaliticalInsert() { }
        public AnaliticalInsert(
            double x1, double y1, double z1,
            double sx1, double sy1, double sz1,
            double rot)
        {
            Point = new AnaliticalPoint(x1, y1, z1);
            // Scales are stored without their sign, so an input of -2 is kept as 2.
            Sx1 = Math.Abs(sx1);
            Sy1 = Math.Abs(sy1);
            Sz1 = Math.Abs(sz1);
            Rot = rot;
        }
    }
}
