/*
 * Two comparers order points by x alone or by y alone, for sorting through
 * IComparer<AnaliticalPoint>, for example with List.Sort; points that tie on that axis compare
 * equal.
 */
using System;

namespace File_MCD
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AnaliticalPointXComparator:System.Collections.Generic.IComparer<AnaliticalPoint>
    {
        /// <summary>
        /// Implemented explicitly, so it is reachable only through the interface; a null argument
        /// throws NullReferenceException.
        /// </summary>
        int System.Collections.Generic.IComparer<AnaliticalPoint>.Compare(AnaliticalPoint x, AnaliticalPoint y)
        {
            return x.x.CompareTo(y.x);
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class AnaliticalPointYComparator:System.Collections.Generic.IComparer<AnaliticalPoint>
    {
        int System.Collections.Generic.IComparer<AnaliticalPoint>.Compare(AnaliticalPoint x, AnaliticalPoint y)
        {
            return x.y.CompareTo(y.y);
        }
    }

}
