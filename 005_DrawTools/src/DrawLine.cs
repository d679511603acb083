/*
 * Models a straight line between two numbered survey points, stored in slots 0 (start) and 1
 * (end), and lets it be drawn, hit-tested, culled and queried. Constructors set up the drawing
 * context with Settings. They then place the two end coordinates through the protected Invalidate
 * overloads, which add both points and refresh, and may attach point numbers with SetPointNo.
 * Drawing trims each end by the symbol offsets from CutLineAtSymbol and tries a styled line type
 * before falling back to a plain line. Geometry queries mostly use either GetPointD or the file
 * points fetched from mcdMng by point number.
 */
using System;
using JaltaRa;
using DrawTools;
using File_MCD;
using Base.Drawing;
using Base;

namespace DrawTools
{
    public class DrawLine : Entity
    {
        /// <summary>
        /// Snapshot of each end's point number and position, filled by ExplodeAttributes;
        /// GetPointNo reads from it only while AttributesExploded is set.
        /// </summary>
        protected PointAttribute[] pointAttrs;

        public DrawLine() : base()
        {

        }
        public DrawLine(DrawAreaControl data)
            : base()
        {
            Settings(data);
        }

        public DrawLine(DrawAreaControl data, LayerManager layMng, MCDManager mcdMng)
            : base()
        {
            Settings(data, layMng, mcdMng);
        }

        public DrawLine(DrawAreaControl drawarea, PointD from, PointD to)
        {
            PointD startpnt = new PointD(from);
            PointD endpnt = new PointD(to);

            Settings(drawarea);
            this.Invalidate(startpnt, endpnt);
        }

        /// <summary>
        /// Builds a short starter line from a screen position: the end is placed 5 pixels right and
        /// 5 down in screen space, so (100,200) gives ends at (100,200) and (105,205), each
        /// converted to world coordinates.
        /// </summary>
        public DrawLine(DrawAreaControl drawarea, int x1, int y1)
        {
            PointD startpnt = drawarea.DcmMng.ScreenToWorldD(new PointI(x1, y1));
            PointD endpnt = drawarea.DcmMng.ScreenToWorldD(new PointI(x1+5, y1+5 ));
            Settings(drawarea);
            this.Invalidate(startpnt, endpnt);
        }

        public DrawLine(DrawAreaControl drawarea, double frome, double fromn, double toe, double ton)
        {
            Settings(drawarea);
            this.Invalidate(frome, fromn, toe, ton);
        }

        /// <summary>
        /// pts must hold at least two entries; pts[0] becomes the start point number and pts[1] the
        /// end.
        /// </summary>
        public DrawLine(DrawAreaControl drawarea, double frome, double fromn, double toe, double ton, uint[] pts)
        {
            Settings(drawarea);
            this.Invalidate(frome, fromn, toe, ton);
            SetPointNo(0, pts[0]);
            SetPointNo(1, pts[1]);
        }

        /// <summary>
        /// Only point numbers are attached here; no coordinates are added before Invalidate.
        /// </summary>
        public DrawLine(DrawAreaControl drawarea, uint[] pts)
        {
            Settings(drawarea);
            this.Invalidate();
            SetPointNo(0, pts[0]);
            SetPointNo(1, pts[1]);
        }

        public DrawLine(DrawAreaControl drawarea, PointD from, PointD to, uint[] pts)
        {
            Settings(drawarea);
            this.Invalidate(from.X, from.Y, to.X, to.Y);
            SetPointNo(0, pts[0]);
            SetPointNo(1, pts[1]);
        }

        /// <summary>
        /// Builds the line from a start coordinate plus a bearing and distance rather than an end
        /// coordinate.
        /// </summary>
        public DrawLine(DrawAreaControl drawarea, double frome, double fromn, double brg, double dist, bool traverse) 

        {
            double east = 0.0;
            double north = 0.0;
            // SurveyMaths.coord fills east and north with the offset for the bearing and distance;
            // adding the start coordinate below turns that offset into the absolute end position.
            SurveyMaths.coord(brg, dist, ref east, ref north);
            east += frome;
            north += fromn;
            Settings(drawarea);
            this.Invalidate(frome, fromn, east, north);
        }

        /// <summary>
        /// Copies an existing line into a new one owned by parent; Settings and Initialize run
        /// before CopyTo so the copied state is not overwritten by the defaults.
        /// </summary>
        public DrawLine(DrawAreaControl parent, DrawLine data)
        {
            this.Settings(parent);
            this.Initialize();
            data.CopyTo(this);
            this.Invalidate();
        }

        /// <summary>
        /// Appends each point number after the base text, separated by spaces, for example a base
        /// string followed by " 12 13".
        /// </summary>
        public override string ToString()
        {
            string s = base.ToString();
            uint[] ptnos = this.GetAllPointNos();
            foreach (uint ptno in ptnos)
            {
                s += " " + ptno.ToString();
            }
            return s;
        }

        /// <summary>
        /// The array is filled before the base call, so it already holds both ends whenever
        /// GetPointNo reads it in exploded mode.
        /// </summary>
        public override void ExplodeAttributes()
        {
            pointAttrs = new PointAttribute[]
            {
                new PointAttribute(this.GetPointNo(0), this.GetPointD(0)),
                new PointAttribute(this.GetPointNo(1), this.GetPointD(1))
            };
            base.ExplodeAttributes();
        }

        public override uint GetPointNo(int ix)
        {
            if (this.AttributesExploded) return pointAttrs[ix].ptno;
            else return base.GetPointNo(ix);
        }

        #region INormalDrawing Members

        /// <summary>
        /// Screen drawing: start and end are pulled inward by the symbol offsets, so with start
        /// (0,0), end (10,0) and both east offsets 1 the drawn segment runs from (1,0) to (9,0).
        /// The offsets stay zero when symbols are not plotted.
        /// </summary>
        public override void Draw(GraphicsObject g, DrawControlManager dcm, int pen, bool BitmapNotScreen)
        {
            PointD startp = GetPointD(0);
            PointD endp = GetPointD(1);
            double fromOffset_east = 0.0;
            double fromOffset_north = 0.0;
            double endOffset_east = 0.0;
            double endOffset_north = 0.0;
            if (dcm.PlotOrDrawSymbol)
                CutLineAtSymbol(dcm, startp, endp, ref fromOffset_east, ref fromOffset_north, ref endOffset_east, ref endOffset_north);
            fromOffset_east += startp.X;
            fromOffset_north += startp.Y;
            endOffset_east = endp.X - endOffset_east;
            endOffset_north = endp.Y - endOffset_north;

            // Nothing is drawn unless both trimmed ends pass Tools.InRange.
            if (Tools.InRange(fromOffset_east, fromOffset_north) && Tools.InRange(endOffset_east, endOffset_north))
            {
                bool ret = false;
                // A styled line type is attempted only for unselected lines with a positive
                // linetype, line styles enabled and a dac available; ret stays false otherwise.
                if ((this.linetype > 0) && (!this.Selected) && dcm.PlotOrDrawLineStyle && dac != null)
                {
                    ret = dac.SymMng.DrawLinetype(null, g, dcm, pen, fromOffset_east, fromOffset_north,
                        endOffset_east, endOffset_north, false, linetype, BitmapNotScreen);
                }

                // A false ret, either because no styled draw was attempted or because DrawLinetype
                // reported false, falls back to a plain line.
                if (!ret)
                {
                    DrawingToolsEx.DrawLineWorker(g, dcm, pen, fromOffset_east, fromOffset_north,
                        endOffset_east, endOffset_north, BitmapNotScreen);

                    // A second, wider stroke marks the line while hovered, or while selected when
                    // extra-wide selection drawing is on.
                    if (this.Hovering || (dcm.IsDGSExtraWideDraw && this.Selected)) DrawingToolsEx.DrawLineWorkerExtraWide(g, dcm, pen, fromOffset_east, fromOffset_north,
                        endOffset_east, endOffset_north, BitmapNotScreen);
                }
            }
        }

        /// <summary>
        /// DXF/plot drawing; unlike screen drawing, selection does not suppress the line type, and
        /// exporting to file skips both symbol trimming and line types.
        /// </summary>
        public override void Draw(DXFManager dxf, GraphicsObject e, DrawControlManager dcm, int pen, bool BitmapNotScreen)
        {
            PointD startp = GetPointD(0);
            PointD endp = GetPointD(1);
            float startpAtt = 0.0f;
            float endpAtt = 0.0f;
            double fromOffset_east = 0.0;
            double fromOffset_north = 0.0;
            double endOffset_east = 0.0;
            double endOffset_north = 0.0;

            // Per-point float attributes for each end are read only when LineType2D is off;
            // otherwise both stay 0.
            if (!dxf.PlotSettings.LineType2D)
            {
                this.mcdMng.GetPointAttribute(this.GetPointNo(0), ref startpAtt);
                this.mcdMng.GetPointAttribute(this.GetPointNo(1), ref endpAtt);
            }

            if (dcm.PlotOrDrawSymbol && !dxf.PlotSettings.DXF_Export_To_File)
                CutLineAtSymbol(dcm, startp, endp, ref fromOffset_east, ref fromOffset_north, ref endOffset_east, ref endOffset_north);
            fromOffset_east += startp.X;
            fromOffset_north += startp.Y;
            endOffset_east = endp.X - endOffset_east;
            endOffset_north = endp.Y - endOffset_north;

            bool ret = false;
            if ((this.linetype > 0) && dcm.PlotOrDrawLineStyle && !dxf.PlotSettings.DXF_Export_To_File && dac != null)
            {
                ret = dac.SymMng.DrawLinetype(dxf, e, dcm, pen, fromOffset_east, fromOffset_north,
                    endOffset_east, endOffset_north, false, linetype, BitmapNotScreen);
            }

            if (!ret)
            {
                // With zero-based extents the raw, untrimmed endpoints go straight to DrawLine;
                // otherwise the trimmed points are first passed through dcm.TransformPoints.
                if (dxf.PlotSettings.DXF_Extents_Zero_Base)
                {
                    DrawingToolsEx.DrawLine(dxf, e, dcm, pen, startp.X, startp.Y, endp.X, endp.Y, startpAtt, endpAtt, false, BitmapNotScreen);
                }
                else
                {
                    PointD[] points = { new PointD(fromOffset_east, fromOffset_north), new PointD(endOffset_east, endOffset_north) };
                    dcm.TransformPoints(points);

                    DrawingToolsEx.DrawLine(dxf, e, dcm, pen, points, startpAtt, endpAtt, false, BitmapNotScreen);
                }
            }
        }

        /// <summary>
        /// Returns the opposite end to lastfpt; a number matching neither end yields the start
        /// point number.
        /// </summary>
        public override uint GetNextPointNo(uint lastfpt)
        {
            if (this.GetPointNo(0) == lastfpt) return this.GetPointNo(1);
            else return this.GetPointNo(0);
        }


        /// <summary>
        /// A point number of 0 at either end makes the line invalid even if the base checks pass.
        /// </summary>
        public override bool IsValid()
        {
            uint[] ptnos = GetAllPointNos();
            return base.IsValid() && ptnos[0] != 0 && ptnos[1] != 0;
        }

        /// <summary>
        /// Post-back data is the tag "Last.Line" followed by a name built from both point numbers.
        /// </summary>
        public override string[] GetPostBackData()
        {
            uint[] ptnos = GetAllPointNos();
            return new string[] { "Last.Line", TextXML.CreateName(ptnos) };
        }

        /// <summary>
        /// Uses the parameterless constructor, so no Settings call is made; every field the copy
        /// needs must come through CopyTo.
        /// </summary>
        public override Entity Clone()
        {
            DrawLine ent = new DrawLine();
            this.CopyTo(ent);
            return ent;
        }


        #endregion

        #region IActiveDrawing Members

        /// <summary>
        /// Three handles: 1 and 2 are the ends and 3 is the midpoint.
        /// </summary>
        public override int HandleCount
        {
            get { return 3; }
        }

        /// <summary>
        /// Any handle number other than 1 or 2, including 3 or out-of-range values, returns the
        /// midpoint.
        /// </summary>
        public override PointD GetHandleD(int handleNumber)
        {
            if (handleNumber == 1)
                return this.GetPointD(0);
            else if (handleNumber == 2)
                return this.GetPointD(1);
            return SurveyMaths.midpoint(this.GetPointD(0), this.GetPointD(1));
        }

        /// <summary>
        /// Returns a handle number above 0 when a selected line's handle is hit, 0 when the segment
        /// crosses the touch polygon, and -1 for a miss or when either manager or the touch area is
        /// missing.
        /// </summary>
        public override int HitTest(DrawControlManager dcmMng)
        {
            if (this.Selected)
            {
                int hit = base.HitTest(dcmMng);
                if (hit > 0) return hit;
            }

            if (this.mcdMng == null || dcmMng == null || dcmMng.Touch == null) return -1;
            MCfilept startp = this.mcdMng.GetFilePoint(this.GetPointNo(0));
            MCfilept endp = this.mcdMng.GetFilePoint(this.GetPointNo(1));
            if (GeometryTools.LineCutsPoly(dcmMng.Touch.Poly, startp, endp)) return 0;
            return -1;
        }

        /// <summary>
        /// Culling errs towards drawing: an invalid viewport polygon or a missing endpoint counts
        /// as visible.
        /// </summary>
        public override bool InCurrentViewPort(DrawControlManager dcm)
        {
            if (!dcm.IsViewPortPolygonValid) return true;

            PointD startPt = this.GetPointD(0);
            PointD endPt = this.GetPointD(1);
            if (ReferenceEquals(startPt, null) || ReferenceEquals(endPt, null)) return true;

            // A line with both ends outside still counts as visible when it crosses the viewport,
            // for example a long line spanning the whole view.
            return (GeometryTools.PointsInRectangle(dcm.ViewPortPolygonSides, startPt) ||
                GeometryTools.PointsInRectangle(dcm.ViewPortPolygonSides, endPt) ||
                GeometryTools.LineCutsPoly(dcm.ViewPortPolygonSides, startPt, endPt));
        }

        /// <summary>
        /// Same test as above but against file points looked up by point number, so a line with no
        /// mcdMng is treated as not visible.
        /// </summary>
        public override bool InCurrentViewPort(WorldPoint[] polygonSides, bool BitmapNotScreen)
        {
            if (this.mcdMng == null) return false;

            bool inView = false;
            MCfilept startPt = this.mcdMng.GetFilePoint(this.GetPointNo(0));
            MCfilept endPt = this.mcdMng.GetFilePoint(this.GetPointNo(1));
            if (ReferenceEquals(startPt, null) || ReferenceEquals(endPt, null)) return true;

            if (GeometryTools.PointsInRectangle(polygonSides, startPt)) inView = true;
            else if (GeometryTools.PointsInRectangle(polygonSides, endPt)) inView = true;
            else inView = GeometryTools.LineCutsPoly(polygonSides, startPt, endPt);

            return inView;
        }

        protected override bool PointInObject(PointI point)
        {
            return base.PointInObject(point);
        }

        public override double GetLength()
        {
            return SurveyMaths.distance(this.GetPointD(0), this.GetPointD(1));
        }

        /// <summary>
        /// Perpendicular distance applies only when coff falls in the span from just below zero to
        /// loff, with a 0.0005 tolerance either side. Otherwise the nearer end's straight-line
        /// distance is returned.
        /// </summary>
        public override double GetDistanceFrom(PointD here)
        {
            PointD from = this.GetPointD(Tool.LINE_FROM);
            PointD to = this.GetPointD(Tool.LINE_TO);
            double coff = 0.0;
            double loff = 0.0;
            double roff = 0.0;
            double perpdist = SurveyMaths.perpoffs(here.X, here.Y, from.X, from.Y, to.X, to.Y, ref coff, ref loff, ref roff);
            // The tolerance means a coff of -0.0004 still counts as inside the span and uses the
            // perpendicular distance.
            if ((coff <= loff + 0.0005) && (coff > -0.0005)) return Math.Abs(perpdist);

            double theirdist = here.Length(from);
            double ourdist = here.Length(to);
            // theirdist is the distance to the start and ourdist to the end; the smaller one wins.
            if (ourdist < theirdist) return ourdist;
            return theirdist;
        }

        /// <summary>
        /// True when either end lies inside poly or the segment crosses it, so partial overlap
        /// counts.
        /// </summary>
        public override bool IntersectsWith(Rectangle rectangle, WorldPoint[] poly)
        {
            if (this.mcdMng == null) return false;
            MCfilept startp = this.mcdMng.GetFilePoint(this.GetPointNo(0));
            MCfilept endp = this.mcdMng.GetFilePoint(this.GetPointNo(1));
            if (GeometryTools.PointsInRectangle(poly, startp) || GeometryTools.PointsInRectangle(poly, endp)) return true;
            return GeometryTools.LineCutsPoly(poly, startp, endp);
        }

        /// <summary>
        /// Tests the stored segment against the given segment; missing file points or no mcdMng
        /// give false.
        /// </summary>
        public override bool IntersectsWith(double frome, double fromn, double toe, double ton)
        {

            if (this.mcdMng == null) return false;
            MCfilept startp = this.mcdMng.GetFilePoint(this.GetPointNo(0));
            MCfilept endp = this.mcdMng.GetFilePoint(this.GetPointNo(1));
            double xout = 0.0, yout = 0.0;
            if (startp == null || endp == null) return false;
            return SurveyMaths.linesIntersect(startp.east, startp.north, endp.east, endp.north, frome, fromn, toe, ton, ref xout, ref yout, false, false, false);
        }

        /// <summary>
        /// Unlike IntersectsWith, both ends must lie inside poly.
        /// </summary>
        public override bool WithinRectangle(Rectangle rectangle, WorldPoint[] poly)
        {
            if (this.mcdMng == null) return false;
            MCfilept startp = this.mcdMng.GetFilePoint(this.GetPointNo(0));
            MCfilept endp = this.mcdMng.GetFilePoint(this.GetPointNo(1));

            return (GeometryTools.PointsInRectangle(poly, startp) && GeometryTools.PointsInRectangle(poly, endp));
        }

        public override bool ContainsPoint(uint pointno)
        {
            return (this.GetPointNo(0) == pointno || this.GetPointNo(1) == pointno);
        }

        /// <summary>
        /// For a two-point line every point is an end point, so this matches ContainsPoint.
        /// </summary>
        public override bool ContainsEndPoint(uint pointno)
        {
            return (this.GetPointNo(0) == pointno || this.GetPointNo(1) == pointno);
        }

        /// <summary>
        /// Only the end slot (1) is compared; the start point number does not match.
        /// </summary>
        public override bool EndPointEquals(uint pointno)
        {
            return (this.GetPointNo(1) == pointno);
        }

        public override uint[] GetEndPointNos()
        {
            return new uint[] { this.GetPointNo(0), this.GetPointNo(1) };
        }

        /// <summary>
        /// Handles 1 and 2 move a single end and show a cross; any other handle shows the move-all
        /// cursor.
        /// </summary>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            switch (handleNumber)
            {
                case 1:
                case 2:
                    return Platform.GetCursor(CursorType.CROSS);
                default:
                    return Platform.GetCursor(CursorType.SIZEALL);
            }
        }

        #endregion

        /// <summary>
        /// Stores the ends in slots 0 and 1 before refreshing, so the refresh sees both positions.
        /// </summary>
        protected void Invalidate(PointD startpnt, PointD endpnt)
        {
            this.AddPoint(0, startpnt);
            this.AddPoint(1, endpnt);
            this.Invalidate();
        }

        protected void Invalidate(double frome, double fromn, double toe, double ton)
        {
            this.Invalidate(new PointD(frome,fromn), new PointD(toe,ton));
        }

        /// <summary>
        /// Works out which end of the line lies nearer to toPoint and the line's bearing from start
        /// to end.
        /// </summary>
        public void ExtendLineToPoint(JaltaRa.PointD toPoint)
        {
            JaltaRa.PointD from = this.GetPointD(Tool.LINE_FROM);
            JaltaRa.PointD to = this.GetPointD(Tool.LINE_TO);
            double fromLength = toPoint.Length(from);
            double toLength = toPoint.Length(to);
            // closer stays 1 when the start is at least as near as the end, so a tie favours the
            // start; it becomes 2 only when the end is strictly nearer.
            int closer = 1;
            if (toLength < fromLength) closer = 2;
            double b = JaltaRa.SurveyMaths.bearing(from, to);
            if (closer == 1)
                JaltaRa.SurveyMaths.traverse(b, fromLength * 3.0, from);
            else JaltaRa.SurveyMaths.traverse(b, -fromLength * 3.0, to);
        }
    }
}
