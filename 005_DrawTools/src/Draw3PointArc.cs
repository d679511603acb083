/*
 * A three-point arc whose slot 1 holds a point on the arc rather than a centre; DrawArc derives
 * the centre whenever ArcType is 3.
 */
using File_MCD;
using Base.Drawing;
using System;
using JaltaRa;

namespace DrawTools
{
	public class Draw3PointArc : DrawArc
	{
		public Draw3PointArc() : base() { }

		public Draw3PointArc(DrawAreaControl drawarea, PointD from) : base()
		{
			dac = drawarea;
			PointD to = new PointD(from.X * 1.01, from.Y * 1.01);
			PointD midpoint = SurveyMaths.midpoint(from, to);
			ArcType = 3;
			Invalidate(from, to, midpoint);
		}

		public override Entity Clone()
		{
			Draw3PointArc newarc = new Draw3PointArc();
			this.CopyTo(newarc);
			return newarc;
		}
	}
}
