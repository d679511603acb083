/*
 * Base class for arc entities, holding three points: slot 0 is the start, slot 1 is the centre
 * (or, for ArcType 3, a point on the arc), and slot 2 is the end. It draws to the screen and to
 * DXF/plot output, cutting the arc at symbols and switching to the symbol manager's linetype
 * drawing when a linetype applies. For hit testing, selection and chaining, it reads the start and
 * end point numbers and looks up their file points through mcdMng. Once attributes are exploded,
 * point numbers come from the pointAttrs snapshot rather than the base entity. IsValid rejects
 * arcs whose two radii differ or are zero.
 */
using File_MCD;
using JaltaRa;
using Base;

namespace DrawTools
{
    [global::System.Runtime.InteropServices.ComVisible(false)]
	public class DrawArc : Entity
	{
        /// <summary>
        /// Selects how slot 1 is read. 3 means a point on the arc; every other value treats slot 1
        /// as the centre.
        /// </summary>
        public int ArcType;
        protected bool filled = false;
        protected PointAttribute[] pointAttrs;
		
        public DrawArc() : base()
		{
		}

        // Screen draw
		public override void Draw(Base.Drawing.GraphicsObject g, DrawControlManager dcm, int pen, bool BitmapNotScreen)
		{
			// The slot 1 and slot 2 values are passed to DrawWorker in swapped positions.
			// DrawWorker therefore receives the start, the end (slot 2) and the centre (slot 1) in
			// its fpt, tpt, cpt order.
			PointD fpt = new PointD(GetPointD(0));
			PointD tpt = new PointD(GetPointD(1));
			PointD cpt = new PointD(GetPointD(2));
			DrawWorker(g, dcm, pen, fpt,cpt,tpt, BitmapNotScreen);
		}

        public override void Draw(DXFManager dxf, Base.Drawing.GraphicsObject e, DrawControlManager dcm, int pen, bool BitmapNotScreen)
        {
            // Here ToPoint holds slot 1 and CenterPoint holds slot 2. Every call below passes
            // start, slot 2, slot 1 in that order.
            PointD FromPoint = GetPointD(0);
            PointD ToPoint = GetPointD(1);
            PointD CenterPoint = GetPointD(2);
            float fromHeight = 0;
            float toHeight = 0;
            // Heights are used only for 3D output. They are taken only when both end points exist
            // in the file and both heights pass the program's validity test; otherwise both stay
            // 0.
            if (!dxf.PlotSettings.LineType2D)
            {
                // Only valid in 3D
                MCfilept ptf = this.mcdMng.GetFilePoint(this.GetPointNo(0));
                MCfilept ptt = this.mcdMng.GetFilePoint(this.GetPointNo(2));
                if ((ptf != null) && (ptt != null) && dcm.PgmSet.HeightValid(ptf.height) && dcm.PgmSet.HeightValid(ptt.height))
                {
                    fromHeight = ptf.height;
                    toHeight = ptt.height;
                }
            }
            // Handle symbols on lines
            if (dcm.PlotOrDrawSymbol && !dxf.PlotSettings.DXF_Export_To_File)
            {
                CutArcAtSymbol(dcm, ref FromPoint, ref CenterPoint, ref ToPoint);
            }
            if (this.linetype > 0 && dcm.PlotOrDrawLineStyle && !dxf.PlotSettings.DXF_Export_To_File)
            {
                // pen is point number created by symbology
                if (this.dac != null)
                {
                    dac.SymMng.DrawArcLinetype(dxf, e, dcm, pen, FromPoint, CenterPoint, ToPoint, false, linetype, BitmapNotScreen);
                }
            }
            else
            {
                if (dxf.PlotSettings.DXF_Export_To_File)
                {
                    dxf.DxfArc(FromPoint.X, FromPoint.Y, CenterPoint.X, CenterPoint.Y, ToPoint.X, ToPoint.Y, true);
                }
                else
                {
                    // The screen path copies the points before transforming them, so the entity's
                    // stored coordinates are not changed by dcm.TransformPoints.
                    PointD[] draworigpoints = new PointD[3];
                    draworigpoints[0] = new PointD(FromPoint);
                    draworigpoints[1] = new PointD(CenterPoint);
                    draworigpoints[2] = new PointD(ToPoint);
                    dcm.TransformPoints(draworigpoints);
                    DrawingToolsEx.DrawArc(dxf, e, dcm, pen, draworigpoints, false, fromHeight, toHeight);
                }
            }
        }

        public override void DrawWorker(Base.Drawing.GraphicsObject g, DrawControlManager dcm, int pen, PointD fpt, PointD tpt, PointD cpt, bool BitmapNotScreen)
        {
                        
            // For a three-point arc, cpt is a point on the arc, so the true centre is computed
            // from the three points and replaces cpt's X and Y. The Z result is ignored.
            if (ArcType == 3)
            {
                double cx = 0;
                double cy = 0;
                double cz = 0;
                SurveyMaths.centre(fpt, cpt, tpt, ref cx, ref cy, ref cz);
                cpt.X = cx;
                cpt.Y = cy;

            }
			// Handle symbols on lines
			if (dcm.PlotOrDrawSymbol)
			{
                CutArcAtSymbol(dcm, ref fpt, ref tpt, ref cpt);
			}
			// A selected arc is always drawn plainly, even when it has a linetype.
			if( linetype > 0 && !Selected && dcm.PlotOrDrawLineStyle)
			{
				// pen is point number created by symbology
				if (dac != null)
				{
					dac.SymMng.DrawArcLinetype(null, g, dcm, pen, fpt,tpt,cpt,false,linetype,BitmapNotScreen);
				}
			}
			else
			{
                DrawingToolsEx.DrawArc(g, dcm, pen, fpt, tpt, cpt, filled, BitmapNotScreen);
                if (this.Hovering)
                {
                    // The hover outline is a second arc drawn about the same centre. After the
                    // second polar call, bearing holds the end point's direction, and both offset
                    // points use that bearing plus ScaledShiftWorld at their own radius.
                    double rad1 = 0;
                    double rad2 = 0;
                    double bearing = 0;
                    double radoffset = dcm.ScaledShiftWorld;
                    SurveyMaths.polar(fpt.X - cpt.X, fpt.Y - cpt.Y, ref rad1, ref bearing);
                    SurveyMaths.polar(tpt.X - cpt.X, tpt.Y - cpt.Y, ref rad2, ref bearing);
                    double offsetfptX = cpt.X;
                    double offsetfptY = cpt.Y;
                    SurveyMaths.traverse(rad1, bearing + radoffset, ref offsetfptX, ref offsetfptY);
                    double offsettptX = cpt.X;
                    double offsettptY = cpt.Y;
                    SurveyMaths.traverse(rad2, bearing + radoffset, ref offsettptX, ref offsettptY);
                    DrawingToolsEx.DrawArc(g, dcm, pen, offsetfptX, offsetfptY, offsettptX, offsettptY, cpt.X, cpt.Y, filled, BitmapNotScreen);
                }
			}
        }

        public override void ExplodeAttributes()
        {
            // Captures the three point numbers and positions first, so GetPointNo has them to read
            // once AttributesExploded is true.
            pointAttrs = new PointAttribute[3] { new PointAttribute(GetPointNo(0), GetPointD(0)), new PointAttribute(GetPointNo(1), GetPointD(1)), new PointAttribute(GetPointNo(2), GetPointD(2)) };
            base.ExplodeAttributes();
        }

        public override uint GetPointNo(int ix)
        {
            if (this.AttributesExploded)
            {
                return pointAttrs[ix].ptno;
            }
            else
            {
                return base.GetPointNo(ix);
            }
        }

        public override uint GetNextPointNo(uint lastfpt)
        {
            // Walks a chain of entities: arriving at the start returns the end. Any other value,
            // including one that is not on the arc, returns the start.
            if (this.GetPointNo(0) == lastfpt)
            {
                return this.GetPointNo(2);
            }
            else
            {
                return this.GetPointNo(0);
            }
        }

        public override uint[] GetEndPointNos()
        {
            uint[] ep = { GetPointNo(0), GetPointNo(2) };
            return ep;
        }

		public override double GetLength()
		{
			return SurveyMaths.distance(GetPointD(0),GetPointD(1));
		}

		public override bool ContainsPoint(uint pointno)
		{
            return this.GetPointNo(0) == pointno || this.GetPointNo(1) == pointno || this.GetPointNo(2) == pointno;
		}

        public override bool ContainsEndPoint(uint pointno)
        {
            return this.GetPointNo(0) == pointno || this.GetPointNo(2) == pointno;
        }

        public override bool EndPointEquals(uint pointno)
        {
            // Only slot 2 (the end) is compared; the start is not.
            return this.GetPointNo(2) == pointno;
        }

        public override int HandleCount
		{
			get {return 4;}
		}

		/// <summary>
		/// Handles 1 to 3 map to point slots 0 to 2; for example, handle 2 returns slot 1. Handle 4
		/// asks GetArcHandle for the handle with index 0, built from the start, slot 1 and slot 2.
		/// </summary>
		public override PointD GetHandleD(int handleNumber)
		{
            if (handleNumber < 4)
            {
                return this.GetPointD(handleNumber - 1);
            }
            int mp = 1;

            if (handleNumber == 4)
            {
                mp = 0;
            }
            else
            {
                mp = handleNumber - 4;
            }
            PointD beg = this.GetPointD(0);
            PointD mid = this.GetPointD(1);
            PointD cen = this.GetPointD(2);
            return SurveyMaths.GetArcHandle(mp, beg, mid, cen);
		}

		public override int HitTest( DrawControlManager dcmMng )
		{
            if (Selected)
			{ 
				// On a selected arc, a grabbed handle takes priority over a hit on the arc itself.
				int handle = base.HitTest(dcmMng);
				if (handle > 0) 
					return(handle);
			}
			MCDManager mcdMng = this.mcdMng;
			if (mcdMng == null)
				return(-1);
            MCfilept fromP = mcdMng.GetFilePoint(this.GetPointNo(0));
            MCfilept cenP = mcdMng.GetFilePoint(this.GetPointNo(1));
            MCfilept toP = mcdMng.GetFilePoint(this.GetPointNo(2));
            // Returns 0 when the arc body crosses the touch polygon, and -1 for a miss or when
            // there is no MCD manager.
            if (GeometryTools.ArcCutsPoly(dcmMng.Touch.Poly, fromP, toP, cenP))
            {
                return 0;
            }
			return(-1);
		}

		protected override bool PointInObject( PointI point)
		{
			return(base.PointInObject(point));
		}

        public override bool IntersectsWith(Base.Drawing.Rectangle rectangle, Base.Drawing.WorldPoint[] poly)
        {
            bool inContained = false;
            MCfilept p3dFrom = mcdMng.GetFilePoint(this.GetPointNo(0));
            MCfilept p3dTo = mcdMng.GetFilePoint(this.GetPointNo(2));
            // Both end points inside the polygon count as an intersection. Otherwise the full arc,
            // including its centre, is tested for crossing the polygon.
            if (GeometryTools.PointsInRectangle(poly, p3dFrom) && GeometryTools.PointsInRectangle(poly, p3dTo))
            {
                inContained = true;
            }
            if (!inContained)
            {
                MCfilept p3dCentre = mcdMng.GetFilePoint(this.GetPointNo(1));
                return (GeometryTools.ArcCutsPoly(poly, p3dFrom, p3dTo, p3dCentre));
            }
            return inContained;
        }

        public override bool WithinRectangle(Base.Drawing.Rectangle rectangle, Base.Drawing.WorldPoint[] poly)
        {
            MCfilept p3dFrom = mcdMng.GetFilePoint(this.GetPointNo(0));
            MCfilept p3dTo = mcdMng.GetFilePoint(this.GetPointNo(2));
            // Only the end points are tested, so the curve's bulge may extend outside the area.
            return (GeometryTools.PointsInRectangle(poly, p3dFrom) && GeometryTools.PointsInRectangle(poly, p3dTo));
        }

        public override Base.Cursor GetHandleCursor(int handleNumber)
		{
			switch( handleNumber )
			{
                case 1:
                case 2:
                case 3:
                case 4:
                    return Platform.GetCursor(CursorType.SizeAll);
                default:
                    return Platform.GetCursor(CursorType.Default);
			}
		}

        /// <summary>
        /// Parameter order (start, end, mid) differs from slot order (start, mid, end). Callers
        /// must pass the centre or arc point last.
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
            double dir = 0;
            double dist = 0;
            double dist2 = 0;
            if (this.Points.Count == 0)
                return false;
            PointD[] apnts = { this.GetPointD(0), this.GetPointD(1), this.GetPointD(2) };
            // Both distances are measured to slot 1, so slot 1 is treated as the centre. For the
            // default arc (0,0)–(6,0) about (3,3), both distances are 4.24 and the arc is
            // accepted.
            SurveyMaths.polar(apnts[0], apnts[1], ref dir, ref dist);
            SurveyMaths.polar(apnts[2], apnts[1], ref dir, ref dist2);
            if (!(SurveyMaths.issamepoint(dist, dist2)) || SurveyMaths.iszero(dist))
            {
                // Log and abort
                if( dac != null )
                    dac.JobLogMng.WriteLine("Arc with unequal or zero radii. Points:" + this.ToString());
                return false;
            }
            return base.IsValid();
        }

        public override void Invalidate()
        {
            // Entities with LayerID -1 keep their current GeometryValid and are not checked.
            if (this.LayerID != -1)
            {
                this.GeometryValid = this.IsValid();
            }
        }

	}
}
