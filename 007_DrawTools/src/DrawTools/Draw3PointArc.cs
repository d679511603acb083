/*
 * Creates a three-point arc whose stored points are a start, a nearby end and the point halfway
 * between them. DrawArc.DrawWorker treats ArcType 3 as "slot 1 lies on the arc" and computes the
 * real centre when drawing.
 */
using File_MCD;
using JaltaRa;
using Base;

namespace DrawTools
{
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public class Draw3PointArc : DrawArc
	{
		public Draw3PointArc()
		{
		}

        /// <summary>
        /// Creates a 3 point arc whose end point is a small change from the start point
        /// and whose mid point lies half way between them.
        /// </summary>
        public Draw3PointArc(DrawAreaControl drawarea, PointD from)
            : base()
        {
            dac = drawarea;
            // Scaling by 1.01 leaves zero coordinates unchanged. From (0,0), "to" equals "from"
            // and the arc has no length.
            PointD to = new PointD(from.X * 1.01, from.Y * 1.01); // small change
            PointD mid = SurveyMaths.midpoint(from,to);

            ArcType = 3;
            Invalidate(from,to,mid);
        }

        public override Entity Clone()
        {
            Draw3PointArc clone = new Draw3PointArc();
            CopyTo(clone);
            clone.ArcType = ArcType;
            return clone;
        }
	}
}
