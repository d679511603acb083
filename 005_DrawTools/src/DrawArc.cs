/*
 * A base arc entity that holds three points: slot 0 is the start and slot 2 the end. Slot 1 is the
 * centre for ArcType 2, or a point on the arc for ArcType 3. Screen drawing, DXF output and the
 * validity check first turn a type 3 middle point into the centre of the circle through all three
 * points, then pass start, end and centre on. Point numbers come from the entity until
 * ExplodeAttributes snapshots them. Selection tests read the numbered file points through mcdMng.
 */
using File_MCD;
using Base;
using Base.Drawing;
using JaltaRa;
using CommonSettings;

namespace DrawTools
{
	public class DrawArc : Entity
	{
		protected bool filled = false;
		public int ArcType;
		protected PointAttribute[] pointAttrs;

		public DrawArc() : base() { }

		public override void Draw(GraphicsObject g, DrawControlManager dcm, int pen, bool BitmapNotScreen)
		{
			// DrawWorker writes the derived centre into cpt for type 3 arcs, and CutArcAtSymbol
			// may change all three points, so new PointD objects are passed rather than the ones
			// GetPointD returns.
			PointD p1 = new PointD(GetPointD(0));
			PointD p2 = new PointD(GetPointD(1));
			PointD p3 = new PointD(GetPointD(2));
			DrawWorker(g, dcm, pen, p1, p3, p2, BitmapNotScreen);
		}

		public override void Draw(DXFManager dxf, GraphicsObject e, DrawControlManager dcm, int pen, bool BitmapNotScreen)
		{
			PointD p1 = GetPointD(0);
			PointD p2 = GetPointD(1);
			PointD p3 = GetPointD(2);
			float sh = 0, eh = 0;
			// End heights are used only when 2D line types are off and both end file points exist
			// with valid heights; otherwise both stay 0.
			if (!dxf.PlotSettings.LineType2D)
			{
				MCfilept mfs = mcdMng.GetFilePoint(GetPointNo(0));
				MCfilept mfe = mcdMng.GetFilePoint(GetPointNo(2));
				if ((mfs != null) && (mfe != null))
				{
					if ((dcm.PgmSet.HeightValid(mfs.height)) && (dcm.PgmSet.HeightValid(mfe.height)))
					{
						sh = mfs.height;
						eh = mfe.height;
					}
				}
			}
			if (ArcType == 3)
			{
				double x = 0, y = 0, r = 0;
				SurveyMaths.centre(p1, p2, p3, ref x, ref y, ref r);
				p2 = new PointD(p2);
				p2.X = x;
				p2.Y = y;
			}
			// Symbol cutting and line styles apply only to screen or plot output, not to DXF file
			// export.
			if ((dcm.PlotOrDrawSymbol) && (!dxf.PlotSettings.DXF_Export_To_File))
				CutArcAtSymbol(dcm, ref p1, ref p3, ref p2); 
			if ((linetype > 0) && (dcm.PlotOrDrawLineStyle) && (!dxf.PlotSettings.DXF_Export_To_File))
			{
				if (dac != null)
					dac.SymMng.DrawArcLinetype(dxf, e, dcm, pen, p1, p3, p2, false, linetype, BitmapNotScreen);
			}
			else
			{
				if (dxf.PlotSettings.DXF_Export_To_File)
					dxf.DxfArc(p1.X, p1.Y, p3.X, p3.Y, p2.X, p2.Y, true);
				else
				{
					PointD[] points = new PointD[] { new PointD(p1), new PointD(p3), new PointD(p2) };
					dcm.TransformPoints(points);
					DrawingToolsEx.DrawArc(dxf, e, dcm, pen, points, false, sh, eh);
				}
			}
		}

		public override void DrawWorker(GraphicsObject g, DrawControlManager dcm, int pen, PointD fpt, PointD tpt, PointD cpt, bool BitmapNotScreen)
		{
			if (ArcType == 3)
			{
				double x = 0, y = 0, r = 0;
				SurveyMaths.centre(fpt, cpt, tpt, ref x, ref y, ref r);
				cpt.X = x;
				cpt.Y = y;
			}
			if (dcm.PlotOrDrawSymbol)
				CutArcAtSymbol(dcm, ref fpt, ref tpt, ref cpt);
			
			// Selected arcs skip the line style and draw as a plain arc. The line-style path
			// returns early, which also skips the hover outline.
			if ((linetype > 0) && (!Selected) && (dcm.PlotOrDrawLineStyle))
			{
				if (dac != null)
					dac.SymMng.DrawArcLinetype(null, g, dcm, pen, fpt, tpt, cpt, false, linetype, BitmapNotScreen);
				return;
			}
			DrawingToolsEx.DrawArc(g, dcm, pen, fpt, tpt, cpt, filled, BitmapNotScreen);
			// Hovering draws a second arc offset outward by ScaledShiftWorld. The bearings from
			// the centre to each end are kept and the radius v, taken from the end point, is
			// extended; for example, radius 10 and shift 2 give an outline arc of radius 12.
			if (Hovering)
			{
				double h1 = 0, h2 = 0, v = 0;
				double shiftm = dcm.ScaledShiftWorld;
				SurveyMaths.polar(fpt.X - cpt.X, fpt.Y - cpt.Y, ref h1, ref v);
				SurveyMaths.polar(tpt.X - cpt.X, tpt.Y - cpt.Y, ref h2, ref v);
				double sx = cpt.X, sy = cpt.Y;
				SurveyMaths.traverse(h1, v + shiftm, ref sx, ref sy);
				double ex = cpt.X, ey = cpt.Y;
				SurveyMaths.traverse(h2, v + shiftm, ref ex, ref ey);
				DrawingToolsEx.DrawArc(g, dcm, pen, sx, sy, ex, ey, cpt.X, cpt.Y, filled, BitmapNotScreen);
			}
		}

		/// <summary>
		/// Snapshots each slot's point number and coordinates, so GetPointNo keeps returning them
		/// once AttributesExploded is set.
		/// </summary>
		public override void ExplodeAttributes()
		{
			pointAttrs = new PointAttribute[] { 
				new PointAttribute(GetPointNo(0), GetPointD(0)), 
				new PointAttribute(GetPointNo(1), GetPointD(1)), 
				new PointAttribute(GetPointNo(2), GetPointD(2)) };
			base.ExplodeAttributes();
		}

		public override uint GetPointNo(int ix)
		{
			if (AttributesExploded)
				return pointAttrs[ix].ptno;
			return base.GetPointNo(ix);
		}

		/// <summary>
		/// Walks a chain through the arc: arriving at the start leads to the end, and any other
		/// number, including the end, leads to the start.
		/// </summary>
		public override uint GetNextPointNo(uint lastfpt)
		{
			if (GetPointNo(0) == lastfpt)
				return GetPointNo(2);
			return GetPointNo(0);
		}

		public override uint[] GetEndPointNos()
		{
			return new uint[] { GetPointNo(0), GetPointNo(2) };
		}

		public override double GetLength()
		{
			return SurveyMaths.distance(GetPointD(0), GetPointD(1));
		}

		public override bool ContainsPoint(uint pointno)
		{
			return ((GetPointNo(0) == pointno) || (GetPointNo(1) == pointno) || (GetPointNo(2) == pointno));
		}

		public override bool ContainsEndPoint(uint pointno)
		{
			return ((GetPointNo(0) == pointno) || (GetPointNo(2) == pointno));
		}

		public override bool EndPointEquals(uint pointno)
		{
			return (GetPointNo(2) == pointno);
		}

		public override int HandleCount
		{
			get { return 4; }
		}

		/// <summary>
		/// Handles 1 to 3 map to slots 0 to 2. Handle 4 asks GetArcHandle for selector 0, and any
		/// higher number asks for selector handleNumber - 4.
		/// </summary>
		public override PointD GetHandleD(int handleNumber)
		{
			if (handleNumber < 4)
				return GetPointD(handleNumber - 1);
			int sel = 1;
			if (handleNumber == 4)
				sel = 0;
			else
				sel = handleNumber - 4;
			PointD p1 = GetPointD(0);
			PointD p2 = GetPointD(1);
			PointD p3 = GetPointD(2);
			return SurveyMaths.GetArcHandle(sel, p1, p2, p3);	
		}
		/// <summary>
		/// A handle hit on a selected arc (a result above 0) wins. Otherwise the arc's file points
		/// are tested against the touch polygon, giving 0 for a hit and -1 for a miss or when
		/// mcdMng is null.
		/// </summary>
		public override int HitTest(DrawControlManager dcmMng)
		{
			if (Selected)
			{
				int h = base.HitTest(dcmMng);
				if (h > 0)
					return h;
			}
			if (mcdMng == null)
				return -1;
			MCfilept from = mcdMng.GetFilePoint(GetPointNo(0));
			MCfilept mid = mcdMng.GetFilePoint(GetPointNo(1));
			MCfilept to = mcdMng.GetFilePoint(GetPointNo(2));
			bool hit = GeometryTools.ArcCutsPoly(dcmMng.Touch.Poly, from, to, mid);
            return hit ? 0 : -1;
		}
		protected override bool PointInObject(PointI point)
		{
			return base.PointInObject(point);
		}

		public override bool IntersectsWith(Base.Drawing.Rectangle rectangle, WorldPoint[] poly)
		{
			//must check for both handles in or on border of rectangle
			//or 
			// the arc cuts the edge of the rectangle
			bool pointSat = false;
			MCfilept from = mcdMng.GetFilePoint(GetPointNo(0));
			MCfilept to = mcdMng.GetFilePoint(GetPointNo(2));
			if (GeometryTools.PointsInRectangle(poly, from) && GeometryTools.PointsInRectangle(poly, to))
				pointSat = true;

			if (pointSat == false)
			{
				MCfilept mid = mcdMng.GetFilePoint(GetPointNo(1));
				return GeometryTools.ArcCutsPoly(poly, from, to, mid);
			}

			return pointSat;
		}

		public override bool WithinRectangle(Base.Drawing.Rectangle rectangle, WorldPoint[] poly)
		{
			MCfilept from = mcdMng.GetFilePoint(GetPointNo(0));
			MCfilept to = mcdMng.GetFilePoint(GetPointNo(2));
			return (GeometryTools.PointsInRectangle(poly, from) && GeometryTools.PointsInRectangle(poly, to));
		}

		public override Cursor GetHandleCursor(int handleNumber)
		{
			if ((handleNumber >= 1) && (handleNumber <= 4))
				return Platform.GetCursor(CursorType.Hand);
			else
				return Platform.GetCursor(CursorType.SizeAll);
		}

		/// <summary>
		/// The parameter order is start, end, middle, but the slot order is start, middle, end.
		/// </summary>
		protected virtual void Invalidate(PointD startpnt, PointD endpnt, PointD midpnt)
		{
			AddPoint(0, startpnt);
			AddPoint(1, midpnt);
			AddPoint(2, endpnt);
		}

		public override Entity Clone()
		{
			return null;
		}

		public override bool IsValid()
		{
			double h1 = 0;
			double v1 = 0;
			double v2 = 0;
			if (Points.Count == 0)
				return false;
			PointD[] p = new PointD[3] { GetPointD(0), GetPointD(1), GetPointD(2) };
			if (ArcType == 3)
			{
				double x = 0, y = 0, r = 0;
				SurveyMaths.centre(p[0], p[1], p[2], ref x, ref y, ref r);
				p[1] = new PointD(p[1]);
				p[1].X = x;
				p[1].Y = y;
			}
			SurveyMaths.polar(p[0], p[1], ref h1, ref v1);
			// Both ends are measured to the centre (slot 1, or for a three-point arc the centre
			// through all three points), so a valid arc needs equal, nonzero radii.
			SurveyMaths.polar(p[2], p[1], ref h1, ref v2);
			// For example, start (0,0), centre (3,3) and end (6,0) give radii of about 4.243 each
			// and pass; an end of (7,0) gives a radius of 5 and fails.
			if ((v1.issamepoint(v2) == false) || (v1.iszero()))
			{
				if (dac != null)
					dac.JobLogMng.WriteLine("Arc with unequal or zero radii. Points:" + this.ToString());
				return false;
			}
			return base.IsValid();
		}
		/// <summary>
		/// GeometryValid is recomputed only for entities on a layer; with LayerID -1 it keeps its
		/// previous value.
		/// </summary>
		public override void Invalidate()
		{
			if (LayerID != -1)
				GeometryValid = IsValid();
		}
	}
}
