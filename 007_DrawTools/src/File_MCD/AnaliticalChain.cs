/*
 * Holds a numbered chain as an ordered list of control points whose last entry marks its end.
 */
using System.Collections.Generic;

namespace File_MCD
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AnaliticalChain : AnaliticalShape
    {
        public int Chain;
        public List<AnaliticalPoint> controlPoints = new List<AnaliticalPoint>();

        public AnaliticalChain(int chain) { this.Chain = chain; }

        /// <summary>
        /// Returns the stored instance, not a copy, or null when the list is empty.
        /// </summary>
        public override AnaliticalPoint GetLastPoint()
        {
            if (controlPoints.Count > 0)
                return controlPoints[controlPoints.Count - 1];
            else
                return null;
        }
    }
}
