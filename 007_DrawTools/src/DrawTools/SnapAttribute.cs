/*
 * Describes one snap candidate: a snap type plus whichever of a bearing, from/to/centre points or
 * a line-or-arc flag the chosen constructor fills. Each constructor sets only its own fields and
 * leaves the others null or zero. IsEqual relies on this to compare only what both sides carry.
 * SnapResults.AddSnap uses IsEqual to drop duplicate candidates.
 */
using JaltaRa;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class SnapAttribute
    {
        public JaltaRa.PointD FromPoint;
        public JaltaRa.PointD ToPoint;
        public JaltaRa.PointD CenterPoint;
        public bool FromLine;
        public float brg;
        public float distance;
        public DrawAreaControl.DrawToolSnapType SnapType;

        /// <summary>
        /// Bearing-only snap: all three points stay null, so IsEqual can match it only by bearing.
        /// </summary>
        public SnapAttribute(float bearing, bool lineorarc, DrawAreaControl.DrawToolSnapType type)
        {
            SnapType = type;
            brg=bearing;
            FromLine = lineorarc;
        }

        /// <summary>
        /// The double bearing is narrowed to float, the type of brg.
        /// </summary>
        public SnapAttribute(JaltaRa.PointD from, double bearing, DrawAreaControl.DrawToolSnapType type)
		{
			SnapType = type;
			brg = (float)bearing;
			FromPoint = new PointD(from);
		}

        public SnapAttribute(JaltaRa.PointD from, JaltaRa.PointD to, JaltaRa.PointD center)
        {
            SnapType = DrawAreaControl.DrawToolSnapType.ArcSnap;

            FromPoint = new PointD(from);
            ToPoint = new PointD(to);
            CenterPoint = new PointD(center);
        }

        public SnapAttribute(JaltaRa.PointD from, JaltaRa.PointD to)
		{
			FromPoint = new PointD(from);
			ToPoint = new PointD(to);
			SnapType = DrawAreaControl.DrawToolSnapType.LineSnap;
		}
      
        /// <summary>
        /// A type of 1 gives LineSnap, and any other value, including 0, gives AlignedSnap.
        /// </summary>
        public SnapAttribute(JaltaRa.PointD from, JaltaRa.PointD to, int type)
        {
            FromPoint = new PointD(from);
            ToPoint = new PointD(to);

            if(type == 1)
                SnapType = DrawAreaControl.DrawToolSnapType.LineSnap;
            else
                SnapType = DrawAreaControl.DrawToolSnapType.AlignedSnap;
        }
        public override string ToString()
        {
            return brg.ToString("0.000") + ":" + SnapType.ToString();
        }

        /// <summary>
        /// Different snap types never match. Otherwise it returns true on the first of: equal
        /// FromPoint, equal ToPoint, or the same bearing by SurveyMaths.issamebearing. A point is
        /// compared only when both sides have it set.
        /// </summary>
        public bool IsEqual(SnapAttribute data)
        {
            if(SnapType==data.SnapType)
            {
                if(FromPoint!=null && data.FromPoint!=null)
                {
                    if(FromPoint.IsEqual(data.FromPoint))
                        return true;
                }

                if(ToPoint!=null && data.ToPoint!=null)
                {
                    if(ToPoint.IsEqual(data.ToPoint))
                        return true;
                }

                if(SurveyMaths.issamebearing(brg, data.brg))
                    return true;
            }

            return false;
        }
    }
}
