/*
 * Sends drawing of crosses, lines, arcs, symbols, images, text and paths either to a
 * GraphicsObject (screen, bitmap or plot device) or to a DXFManager for DXF output. World
 * east/north coordinates are turned into device, screen or bitmap positions by a
 * DrawControlManager, whose PlotActive, Rotation and related flags, together with BitmapNotScreen,
 * pick the conversion. Symbols flow from DrawPointSymbol to the DrawSymbolComponent overloads,
 * which pick a clipped or unclipped DXF route or on-screen drawing through DrawLineWorker and
 * DrawArc. On-screen arcs reduce to a bounding rectangle plus start and sweep angles from
 * GetGDIArc. Large plotted images are split into tiles by DrawImageWorker. DXF polylines need
 * flags set on the DXFManager before the entity list draws, and DXFCompletePolyline afterwards.
 */
using System;
using Base;
using Base.Controls;
using Base.Drawing;
using Base.Images;
using CommonSettings;
using DrawTools;
using File_MCD;
using JaltaRa;
using PointF = Base.Drawing.PointF;

namespace DrawTools
{
    /// <summary>
    /// Extension of DrawTools routines to include some overlapping cad functions
    /// </summary>
    public static class DrawingToolsEx
    {

        #region Draw Cross
        /// <summary>
        /// Draws a plus-shaped marker centred on a world point. When plotting, the centre goes to
        /// float device coordinates and the arms turn with the view rotation; otherwise the centre
        /// is snapped to integer screen or bitmap pixels and the arms stay axis-aligned. Any
        /// exception from conversion or drawing is swallowed, so a failing marker leaves nothing
        /// drawn and the caller carries on.
        /// </summary>
        public static void DrawPointCross(
                                          GraphicsObject g,
                                          DrawControlManager dcm,
                                          int pen,
                                          PointD center,
                                          float crossHalfLength,
                                          bool BitmapNotScreen)
        {
            try
            {
                if (dcm.PlotActive)
                {
                    // Float device coordinates keep the cross centred to sub-pixel precision on
                    // the plot device.
                    PointF pt = dcm.WorldToDeviceF2(center.X, center.Y);

                    // A zero rotation falls through to the plain axis-aligned arms and skips the
                    // trigonometry.
                    if (!SurveyMaths.iszero(dcm.Rotation))
                    {

                        // draw line in rotated frame
                        double east=0;
                        double north=0;
                        double east1=0;
                        double north1=0;
                        // SurveyMaths.coord turns a bearing and a distance into east/north offsets
                        // through its ref arguments. The same bearing with the negated half length
                        // gives the opposite end, so the two calls yield both ends of one arm
                        // through the centre.
                        SurveyMaths.coord(SurveyMaths.degrees(90 - dcm.Rotation), crossHalfLength, ref east, ref north);
                        SurveyMaths.coord(SurveyMaths.degrees(90 - dcm.Rotation), -crossHalfLength, ref east1, ref north1);

                        g.DrawLine(pen, pt.X + (float)east, pt.Y + (float)north, pt.X + (float)east1, pt.Y + (float)north1);

                        // The offsets are zeroed before the second arm because coord writes its
                        // results through ref parameters.
                        east = north = 0;
                        east1 = north1 = 0;
                        // The second arm uses bearing -Rotation instead of 90 - Rotation, a
                        // quarter turn from the first, so the two arms stay perpendicular. For
                        // example, with Rotation 30 the arms lie on bearings 60 and -30, each
                        // passed through SurveyMaths.degrees.
                        SurveyMaths.coord(SurveyMaths.degrees(-dcm.Rotation), crossHalfLength, ref east, ref north);
                        SurveyMaths.coord(SurveyMaths.degrees(-dcm.Rotation), -crossHalfLength, ref east1, ref north1);
                        g.DrawLine(pen, pt.X + (float)east, pt.Y + (float)north, pt.X + (float)east1, pt.Y + (float)north1);
                    }
                    else
                    {
                        // Unrotated plot: one vertical and one horizontal arm, each twice the half
                        // length.
                        g.DrawLine(pen, pt.X, pt.Y - crossHalfLength, pt.X, pt.Y + crossHalfLength);
                        g.DrawLine(pen, pt.X - crossHalfLength, pt.Y, pt.X + crossHalfLength, pt.Y);
                    }
                }
                else
                {
                    // WorldToScreenOrBitmap returns integer pixels for the bitmap or the screen,
                    // as chosen by BitmapNotScreen.
                    PointI pt = dcm.WorldToScreenOrBitmap(center.X, center.Y, BitmapNotScreen);
                    // For half lengths under one pixel, only a one-pixel vertical stub from (x, y)
                    // to (x, y + 1) is drawn, so the mark keeps a minimum size. A half length of
                    // 0.4, for example, gives that stub instead of a 0.8-pixel cross.
                    if (crossHalfLength < 1.0f)
                    {
                        g.DrawLine(pen, pt.X, pt.Y, pt.X, pt.Y + 1);
                    }
                    else
                    {
                        // global Gdi
                        g.DrawLine(pen, pt.X, pt.Y - crossHalfLength, pt.X, pt.Y + crossHalfLength);
                        g.DrawLine(pen, pt.X - crossHalfLength, pt.Y, pt.X + crossHalfLength, pt.Y);
                    }
                }
            }
            catch { }
        }
        #endregion


        #region Graphics DrawLine
        /// <summary>
        /// Writes one segment straight to the DXF output together with ez and nz, without clipping.
        /// A segment that belongs to a symbol is skipped when symbols are exported as blocks.
        /// </summary>
        public static void DrawLine(DXFManager dxf,
                                      GraphicsObject e,
                                      DrawControlManager dcm,
                                      int pen,
                                      double ef,
                                      double nf,
                                      double et,
                                      double nt,
                                      float ez,
                                      float nz,
                                      bool fromSymbol,
                                      bool BitmapNotScreen)
        {

            // This is false only when both fromSymbol and DXF_Symbol_As_Block are true; every
            // other combination writes the line.
            if (!(fromSymbol && dxf.PlotSettings.DXF_Symbol_As_Block))
                dxf.DxfLine(ef, nf, et, nt, ez, nz);

        }

        /// <summary>
        /// Writes a run of consecutive points as clipped DXF segments. Each pair (k - 1, k) goes to
        /// linecutspoly, which may adjust the endpoints through ref and fills pts. Only when it
        /// returns true with at least two points are the first two written. Fewer than two input
        /// points write nothing, because the loop starts at index 1.
        /// </summary>
        public static void DrawLine(DXFManager dxf,
                                  GraphicsObject e,
                                  DrawControlManager dcm,
                                  int pen,
                                  PointD[] ptsc,
                                  float ez,
                                  float nz,
                                  bool fromSymbol,
                                  bool BitmapNotScreen)
        {

            // One list serves every segment. The Clear at the end of each pass stops points from
            // one segment being read as the next segment's endpoints.
            var pts = new System.Collections.ArrayList();
            for (int k = 1; k < ptsc.Length; k++)
            {
                double easting1 = ptsc[k - 1].X;
                double northing1 = ptsc[k - 1].Y;
                double easting2 = ptsc[k].X;
                double northing2 = ptsc[k].Y;

                // A false result leaves the segment unwritten.
                if (dxf.linecutspoly(pts, ref easting1, ref northing1, ref easting2, ref northing2))
                {
                    if (pts.Count >= 2)
                    {
                        // Entries are cast to WorldPoint, so any other type in the list throws
                        // InvalidCastException; points after the second are not read.
                        WorldPoint p1 = (WorldPoint)pts[0];
                        WorldPoint p2 = (WorldPoint)pts[1];
                        if (!(fromSymbol && dxf.PlotSettings.DXF_Symbol_As_Block))
                            dxf.DxfLine(p1.e, p1.n, p2.e, p2.n, ez, nz);

                    }
                }
                pts.Clear();
            }
        }


        /// <summary>
        /// Unpacks both PointD values and forwards them to the double overload.
        /// </summary>
        public static void DrawLineWorker(GraphicsObject g,
                                          DrawControlManager dcm,
                                          int pen,
                                          PointD fr, PointD to,
                                          bool BitmapNotScreen)
        {
            DrawLineWorker(g, dcm, pen, fr.X, fr.Y, to.X, to.Y, BitmapNotScreen);
        }

        /// <summary>
        /// Converts world endpoints to pixels and draws the line; used by symbols and wide lines.
        /// If the graphics object draws a rotated world, both endpoints are first rotated in place.
        /// These are by-value parameters, so the caller's values do not change. Each point is then
        /// converted to device or screen coordinates and drawn as floats.
        /// </summary>
        public static void DrawLineWorker(GraphicsObject g,
                                          DrawControlManager dcm,
                                          int pen,
                                          double ef,
                                          double nf,
                                          double et,
                                          double nt,
                                          bool BitmapNotScreen)
        {
            if (g.IsDrawRotateWorld)
            {
                g.RotateWorldCoordinates(ref ef, ref nf);
                g.RotateWorldCoordinates(ref et, ref nt);
            }

            PointF p1 = dcm.WorldToDeviceOrScreen(ef, nf, BitmapNotScreen);
            PointF p2 = dcm.WorldToDeviceOrScreen(et, nt, BitmapNotScreen);

            DrawLineWorker(g, pen, p1.X, p1.Y, p2.X, p2.Y);

        }

        /// <summary>
        /// The lowest-level overload. Despite the e/n names, the coordinates here are already
        /// device or screen floats. The int pen is passed through unchanged.
        /// </summary>
        public static void DrawLineWorker(GraphicsObject g,
                                            int pen,
                                            float ef,
                                            float nf,
                                            float et,
                                            float nt)
        {


            g.DrawLine(pen, ef, nf, et, nt);

        }

        /// <summary>
        /// Same as the int-pen overload but takes a Pen object. The pen is not disposed here, so it
        /// stays owned by the caller.
        /// </summary>
        public static void DrawLineWorker(GraphicsObject g,
                                    Pen pen,
                                    float ef,
                                    float nf,
                                    float et,
                                    float nt)
        {


            g.DrawLine(pen, ef, nf, et, nt);

        }

        /// <summary>
        /// Draws a thick line as two thin parallel lines, each offset by ScaledShiftWorld to either
        /// side of the segment in world units; the centre line itself is not drawn. Both copies go
        /// through DrawLineWorker, so rotation and device conversion apply to each. For a segment
        /// 10 long with a shift of 0.5, the result is two 10-unit lines lying 1.0 apart.
        /// </summary>
        public static void DrawLineWorkerExtraWide(GraphicsObject g,
                                                    DrawControlManager dcm,
                                                    int pen,
                                                    double ef,
                                                    double nf,
                                                    double et,
                                                    double nt,
                                                    bool BitmapNotScreen)

        {
            // The s-prefixed copies hold the shifted endpoints, so ef and nf remain available as
            // the restart point for the second line.
            double az = 0.0, d = 0.0;
            var shift = dcm.ScaledShiftWorld;
            var sef = ef;
            var snf = nf;
            var set = et;
            var snt = nt;

            // polar gives the segment's bearing az and its length d from the east and north
            // differences.
            SurveyMaths.polar(set - sef, snt - snf, ref az, ref d);
            // Moving the start by shift along az + 90 steps it sideways, perpendicular to the
            // segment.
            SurveyMaths.traverse(az + 90.0, shift, ref sef, ref snf);

            // The shifted end comes from traversing out of the shifted start along az for d, so
            // the offset line keeps the original length and direction.
            set = sef;
            snt = snf;
            SurveyMaths.traverse(az, d, ref set, ref snt);

            DrawLineWorker(g, dcm, pen, sef, snf, set, snt, BitmapNotScreen);
            // Restores the unshifted start before building the line on the other side.
            sef = ef;
            snf = nf;

            // A negative distance along az + 90 moves the same amount to the opposite side.
            SurveyMaths.traverse(az + 90.0, shift * -1.0, ref sef, ref snf);

            set = sef;
            snt = snf;
            SurveyMaths.traverse(az, d, ref set, ref snt);

            DrawLineWorker(g, dcm, pen, sef, snf, set, snt, BitmapNotScreen);
        }

        #endregion

        #region Graphics DrawArc

        /// <summary>
        /// Unpacks the from, to and centre PointD values into the double version.
        /// </summary>
        public static void DrawArc(GraphicsObject g,
                                     DrawControlManager dcm,
                                     int pen,
                                     PointD fpt, PointD tpt, PointD cpt,
                                     bool filled,
                                     bool BitmapNotScreen)
        {
            DrawArc(g, dcm, pen, fpt.X, fpt.Y, tpt.X, tpt.Y, cpt.X, cpt.Y, filled, BitmapNotScreen);
        }

        /// <summary>
        /// Draws a circular arc, or a filled disc, from world from/to points around a world centre
        /// using an int pen. Points are rotated first when the graphics object draws a rotated
        /// world. GetGDIArc then turns them into a bounding rectangle plus GDI start and sweep
        /// angles. A zero width or height, which GetGDIArc returns for a zero radius or an unusable
        /// size, draws nothing. Drawing exceptions are swallowed.
        /// </summary>
        public static void DrawArc(GraphicsObject g,
                                     DrawControlManager dcm,
                                     int pen,
                                     double fX, double fY, double tX, double tY, double cX, double cY,
                                     bool filled,
                                     bool BitmapNotScreen)
        {

            // Rotation runs before GetGDIArc, so the angles and the rectangle are worked out from
            // the rotated positions.
            if (g.IsDrawRotateWorld)
            {
                g.RotateWorldCoordinates(ref fX, ref fY);
                g.RotateWorldCoordinates(ref tX, ref tY);
                g.RotateWorldCoordinates(ref cX, ref cY);
            }

            double start = 0.0;
            double sweep = 0.0;

            RectangleF rectangle = GetGDIArc(dcm, fX, fY, tX, tY, cX, cY, ref start, ref sweep, BitmapNotScreen);
            if (SurveyMaths.iszero(rectangle.Height) || SurveyMaths.iszero(rectangle.Width))
            {
                return;
            }

            try
            {
                // A filled call draws the whole ellipse in the rectangle and ignores start and
                // sweep, so it always gives a full disc.
                if (filled)
                {
                    g.FillEllipse(pen, rectangle);
                }
                else
                {
                    g.DrawArc(pen, rectangle, (float)start, (float)sweep);
                }
            }
            catch { }
        }

        /// <summary>
        /// Unpacks the PointD values into the Pen-object double version.
        /// </summary>
        public static void DrawArc(GraphicsObject g,
                                     DrawControlManager dcm,
                                     Base.Drawing.Pen pen,
                                     PointD fpt, PointD tpt, PointD cpt,
                                     bool filled,
                                     bool BitmapNotScreen)
        {
            DrawArc(g, dcm, pen, fpt.X, fpt.Y, tpt.X, tpt.Y, cpt.X, cpt.Y, filled, BitmapNotScreen);
        }

        /// <summary>
        /// Pen-object version of the arc routine. It has no world-rotation step, and it returns
        /// early on a null pen as well as on an empty rectangle.
        /// </summary>
        public static void DrawArc(GraphicsObject g,
                                     DrawControlManager dcm,
                                     Base.Drawing.Pen pen,
                                     double fX, double fY, double tX, double tY, double cX, double cY,
                                     bool filled,
                                     bool BitmapNotScreen)
        {

            double start = 0.0;
            double sweep = 0.0;

            RectangleF rectangle = GetGDIArc(dcm, fX, fY, tX, tY, cX, cY, ref start, ref sweep, BitmapNotScreen);
            if ((pen == null) || SurveyMaths.iszero(rectangle.Height) || SurveyMaths.iszero(rectangle.Width)) { return; }

            try
            {
                if (filled) g.FillEllipse(pen, rectangle);
                else g.DrawArc(pen, rectangle, (float)start, (float)sweep);
            }
            catch { }
        }

        /// <summary>
        /// Works out the GDI bounding rectangle and angles for an arc with first point (e1, n1),
        /// second point (e2, n2) and centre (e3, n3). The radius used is the distance from the
        /// second point to the centre, because the second polar call overwrites dist1. start and
        /// sweep are returned through ref.
        /// </summary>
        public static RectangleF GetGDIArc(DrawControlManager dcm,
                                                double e1, double n1,
                                                double e2, double n2,
                                                double e3, double n3,
                                                ref double start, ref double sweep,
                                                bool BitmapNotScreen)
        {

            double azimuth = 0.0, dist1 = 0.0;
            // This call sets start to the polar bearing between the first point and the centre;
            // its distance is replaced by the next call.
            SurveyMaths.polar(e1, n1, e3, n3, ref start, ref dist1);
            SurveyMaths.polar(e2, n2, e3, n3, ref azimuth, ref dist1);

            // A zero radius cannot define a circle, so an empty rectangle comes back and callers
            // draw nothing.
            if (SurveyMaths.iszero(dist1))
            {
                return new RectangleF();
            }

            // set the startpoint for rotation in GDI orientation +ve acw from GDI  45:30< 0:00
            start = SurveyMaths.degrees(start - 90.0);
            // Both bearings move by 90 degrees into the GDI angle frame described above and are
            // folded by SurveyMaths.degrees.
            azimuth = SurveyMaths.degrees(azimuth - 90.0);

            // Coincident from and to points mean a full circle: a sweep of 360 starting at 270.
            if (SurveyMaths.isequal(e1, n1, e2, n2))
            {
                sweep = 360d;
                start = 270d;
            }
            else
            {
                // On a plot, the view rotation is taken off both angles so the arc turns with the
                // rotated plot.
                if (dcm.PlotActive)
                {
                    start = SurveyMaths.degrees(start - dcm.Rotation);
                    azimuth = SurveyMaths.degrees(azimuth - dcm.Rotation);
                }

                // These three steps set start to the second point's angle and sweep to the
                // remainder of the turn. Worked example: start 30 and azimuth 120 give sweep 90,
                // then start becomes 120, then sweep becomes 270, so the arc runs 270 degrees from
                // 120.
                sweep = SurveyMaths.degrees(azimuth - start);
                start = SurveyMaths.degrees(sweep + start);
                sweep = SurveyMaths.degrees(360 - sweep);
            }

            float X = 0f;
            float Y = 0f;
            float w = 0f;
            float h = 0f;
            // Fixed plots and console drawing keep the rectangle in world units, as the square
            // around the centre. For example, centre (100, 50) with radius 5 gives X 95, Y 45 and
            // a size of 10 by 10.
            if (dcm.FixedPlotOrDraw || dcm.DrawConsoleNow)
            {
                X = (float)(e3 - dist1);
                Y = (float)(n3 - dist1);
                w = (float)(dist1 * 2);
                h = w;
            }
            else if (dcm.PlotActive)
            {
                // Plot output converts the centre to device floats and the radius to a device
                // width, which gives a square around the device centre.
                PointF p1 = dcm.WorldToDeviceF2(e3, n3);
                float w1 = dcm.WorldToDeviceWidth(dist1);
                X = p1.X - w1;
                Y = p1.Y - w1;
                w = w1 * 2;
                h = w;
            }
            else
            {


                var n11 = dcm.WorldToScreenOrBitmap(e3 - dist1, n3 + dist1, BitmapNotScreen);
                var n12 = dcm.WorldToScreenOrBitmap(e3 + dist1, n3 - dist1, BitmapNotScreen);
                // Screen or bitmap output maps the corners (e3 - dist1, n3 + dist1) and (e3 +
                // dist1, n3 - dist1). The first sets the position, and the absolute differences
                // set width and height, so the direction of either axis does not affect the size.
                var n21 = dcm.WorldToScreenOrBitmapF2(e3 - dist1, n3 + dist1, BitmapNotScreen, dcm.DrawConsoleNow);
                var n22 = dcm.WorldToScreenOrBitmapF2(e3 + dist1, n3 - dist1, BitmapNotScreen, dcm.DrawConsoleNow);
                X = n21.X;
                Y = n21.Y;
                w = Math.Abs(n22.X - n21.X);
                h = Math.Abs(n22.Y - n21.Y);
            }
            // Single.MinValue is the most negative float, so these checks reject infinities and
            // NaN (NaN fails every comparison) and return an empty rectangle instead.
            if ((w > Single.MinValue && w < Single.MaxValue) && (h > Single.MinValue && h < Single.MaxValue))
            {

                return new RectangleF(X, Y, w, h);
            }
            return new RectangleF();

        }

        #endregion

        #region DxfArc
        /// <summary>
        /// Writes a DXF arc from explicit from, to and centre coordinates, unclipped, together with
        /// the DXF_Extents_Zero_Base setting. Symbol arcs are skipped when symbols are exported as
        /// blocks.
        /// </summary>
        public static void DrawArc(DXFManager dxf,
                                      GraphicsObject e,
                                      DrawControlManager dcm,
                                      int pen,
                                      double ef,
                                      double nf,
                                      double et,
                                      double nt,
                                      double ec,
                                      double nc,
                                      bool fromPointSymbol)
        {

            if (!(fromPointSymbol && dxf.PlotSettings.DXF_Symbol_As_Block))
                dxf.DxfArc(ef, nf, et, nt, ec, nc, dxf.PlotSettings.DXF_Extents_Zero_Base);

        }

        /// <summary>
        /// Clipped DXF arc. ptsc must hold at least three points: from, to and a third point, which
        /// is the centre when called from DrawSymbolComponent. Fewer points throw
        /// IndexOutOfRangeException. arccutspoly receives the to point before the from point and
        /// fills pts. Each completed pair of entries becomes one DXF arc around the third point.
        /// </summary>
        public static void DrawArc(DXFManager dxf,
                                      GraphicsObject e,
                                      DrawControlManager dcm,
                                      int pen,
                                      PointD[] ptsc,
                                      bool fromSymbol,
                                      float ez,
                                      float nz)
        {


            if (!(fromSymbol && dxf.PlotSettings.DXF_Symbol_As_Block))
            {

                var pts = new System.Collections.ArrayList();

                double easting = ptsc[0].X;
                double northing = ptsc[0].Y;

                double easting2 = ptsc[1].X;
                double northing2 = ptsc[1].Y;

                double eastingmid = ptsc[2].X;
                double northingmid = ptsc[2].Y;

                double ang = 0.0;
                dxf.arccutspoly(pts, easting2, northing2, easting, northing, eastingmid, northingmid, ref ang);

                PointD fromp = null;
                PointD top = null;

                // Even indexes hold a piece's first point and odd indexes its second. An odd count
                // leaves the last point unpaired and unwritten. For example, four entries give two
                // arcs: [0]-[1] and [2]-[3].
                for (int k = 0; k < pts.Count; k++)
                {
                    if (k % 2 == 0)
                    {
                        fromp = ((PointListValue)pts[k]).ToPointD();
                    }
                    else
                    {
                        top = ((PointListValue)pts[k]).ToPointD();
                        // Each arc is written from top back to fromp, the reverse of list order,
                        // matching the to-before-from order handed to arccutspoly.
                        dxf.DxfArc(top.X, top.Y, fromp.X, fromp.Y, eastingmid, northingmid, ez, nz);
                    }
                }
            }

        }
        #endregion

        #region Graphics Bezier

        /// <summary>
        /// Draws a cubic Bezier on the graphics object. The PointD values are narrowed to float and
        /// used as they are, with no world-to-device conversion, so callers pass device
        /// coordinates.
        /// </summary>
        public static void DrawBezier(
                                        GraphicsObject g,
                                        int pen,
                                        PointD p1,
                                        PointD p2,
                                        PointD p3,
                                        PointD p4
                                           )
        {

            g.DrawBezier(pen, new PointF((float)p1.X, (float)p1.Y), new PointF((float)p2.X, (float)p2.Y), new PointF((float)p3.X, (float)p3.Y), new PointF((float)p4.X, (float)p4.Y));
        }

        #endregion

        #region Graphics DrawPolygon

        /// <summary>
        /// Sends an entity list to DXF as one polyline, recording whether it is closed and its
        /// vertex entity types. The order matters: the DXFManager flags are set first, then the
        /// list draws itself through that manager, then DXFCompletePolyline finishes the entity.
        /// </summary>
        public static void DrawPolyline(
            LayerEntityList currentGraphicsList,
            DXFManager dxf,
            GraphicsObject g,
            DrawControlManager dcm,
            bool closed,
            string vertexEntityTypes,
            bool bitmapNotScreen)
        {

            dxf.StartPolylineNow = true;
            dxf.CurrentTarget = DXFManager.EntityTarget.DxfPolyline;
            dxf.PolylineClosed = closed;
            dxf.VertexTypes = vertexEntityTypes;
            currentGraphicsList.Draw(dxf, g, dcm, bitmapNotScreen);

            dxf.DXFCompletePolyline();
        }

        /// <summary>
        /// Returns the graphics object's own success flag for the fill.
        /// </summary>
        public static bool FillPolygon(
                                        GraphicsObject g,
                                        Base.Drawing.Color fillColor,
                                        PointF[] pts)
        {
            return g.FillPolygon(fillColor, pts);
        }


        public static void DrawPolygon(
                                        GraphicsObject g,
                                        int pen,
                                        PointF[] pts)
        {

            g.DrawPolygon(pen, pts);
        }

        /// <summary>
        /// Draws a smooth curve through device points, using the control manager's SmoothingFactor
        /// as the tension; closed joins the last point back to the first.
        /// </summary>
        public static bool DrawCurve(
                                     GraphicsObject g,
                                     DrawControlManager dcm,
                                     int pen,
                                     PointF[] pts,
                                     bool closed)
        {
            return g.DrawCurve(pen, pts, (float)dcm.SmoothingFactor, closed);

        }

        /*-----------------------------------------------------------------------------*/
        public static void TransformPointsToPaper(int cnt, PointD[] ptsc, JaltaRa.PointF borderShift, double visibleClipHeight, double flip)
        {
            // Converts the first cnt points in place, so cnt above the array length throws. X is
            // divided by 0.0254 and shifted by the border. Y is divided in the same way,
            // multiplied by flip (a value of -1 mirrors it), then shifted by the visible clip
            // height and the border. For example, X 0.254 with a border shift of 5 becomes 15.
            for (int k = 0; k < cnt; k++)
            {
                // convert to paper mm
                ptsc[k].X = ptsc[k].X / 0.0254 + borderShift.X;
                ptsc[k].Y = ptsc[k].Y / 0.0254 * flip + visibleClipHeight + borderShift.Y;

            }
        }
        /*-----------------------------------------------------------------------------*/
        public static void DrawTextToBorder(GraphicsObject graphic, Pen wmPen, DrawText tx, PointF insertPointf, float ht)
        {
            // A text rotation of exactly 90 maps to 0. Any other rotation is moved by -90 and
            // folded by SurveyMaths.degrees, so 120, for example, becomes 30.
            float rot = 0.0f;
            if (!SurveyMaths.isequal(tx.Rotation, 90.0))
            {
                rot = (float)SurveyMaths.degrees(tx.Rotation - 90.0);
            }

            graphic.DrawTextToBorder(wmPen, tx.TheDisplayText, tx.GetFontManager(), insertPointf, ht, rot, tx.Hollow, tx.FormatStyle);

        }
        #endregion

        #region DXF Point Symbols

        /// <summary>
        /// Draws a symbol built from line and arc pieces at a world point, either to DXF or to the
        /// screen. It returns false only when sym is null. Each piece's offsets come from the
        /// symbol, scaled by GetSymbolScaleFactor, and are added to the insertion point.
        /// </summary>
        public static bool DrawPointSymbol(
                                            DXFManager dxf,
                                            GraphicsObject e,
                                            DrawControlManager dcm,
                                            int pen,
                                            MCsymbol sym,
                                            string code,
                                            PointD fpt,
                                            bool fromPoint,
                                            bool BitmapNotScreen)
        {

            bool success = false;

            if (sym != null)
            {
                double easting = fpt.X;
                double northing = fpt.Y;
                float scaleFactor = SymbolManager.GetSymbolScaleFactor(dcm, sym.scale, code);

                // One six-float buffer is shared by all pieces. Lines read slots 0-3 (from and to
                // offsets), and arcs read slots 0-5 with the centre in 4 and 5. Each piece
                // overwrites the previous piece's values.
                float[] buffer = new float[6];

                double ef = 0.0;
                double nf = 0.0;
                double et = 0.0;
                double nt = 0.0;

                double ec = 0.0;
                double nc = 0.0;

                bool drawRotWorld = false;

                // When a point symbol goes to DXF unblocked, unrotated and not to file, the
                // insertion point gets the world rotation here, and each piece endpoint is later
                // converted with WorldToDevice. The flag carries this choice into both loops.
                if (dxf != null && fromPoint && !dxf.PlotSettings.DXF_Symbol_As_Block && !dxf.PlotSettings.DXF_Symbol_Rotate && !dxf.PlotSettings.DXF_Export_To_File)
                {
                    drawRotWorld = true;
                    dcm.WorldRotationOnly(ref easting, ref northing);
                }

                foreach (MClinesym line in sym.lines)
                {
                    line.GetPointsF(buffer, scaleFactor);

                    ef = easting + buffer[0];
                    nf = northing + buffer[1];

                    et = easting + buffer[2];
                    nt = northing + buffer[3];

                    if (drawRotWorld)
                    {
                        dcm.WorldToDevice(ref ef, ref nf, false);
                        dcm.WorldToDevice(ref et, ref nt, false);
                    }

                    // dxf may be null, in which case DrawSymbolComponent draws on the graphics
                    // object instead.
                    DrawSymbolComponent(dxf, e, dcm, pen, ef, nf, et, nt, fromPoint, BitmapNotScreen);

                }


                foreach (MCarcsym arc in sym.arcs)
                {
                    arc.GetPointsFArray(buffer, scaleFactor);
                    ef = easting + buffer[0];
                    nf = northing + buffer[1];

                    et = easting + buffer[2];
                    nt = northing + buffer[3];

                    ec = easting + buffer[4];
                    nc = northing + buffer[5];

                    if (drawRotWorld)
                    {
                        dcm.WorldToDevice(ref ef, ref nf, false);
                        dcm.WorldToDevice(ref et, ref nt, false);
                        dcm.WorldToDevice(ref ec, ref nc, false);
                    }

                    DrawSymbolComponent(dxf, e, dcm, pen, ef, nf, et, nt, ec, nc, fromPoint, BitmapNotScreen);
                }
                // success is set even when the symbol has no lines or arcs.
                success = true;
            }

            return success;

        }


        /// <summary>
        /// Routes one symbol line. Without DXF it draws on the graphics object through
        /// DrawLineWorker. With zero-base DXF extents, the raw coordinates are written unclipped.
        /// Otherwise the two points are transformed by the control manager and then clipped and
        /// written by the point-array DrawLine. The transform is skipped for point symbols that are
        /// neither blocks nor rotated.
        /// </summary>
        public static void DrawSymbolComponent(DXFManager dxf,
                                                  GraphicsObject e,
                                                  DrawControlManager dcm,
                                                  int pen,
                                                  double ef,
                                                  double nf,
                                                  double et,
                                                  double nt,
                                                  bool pointsymbol,
                                                  bool BitmapNotScreen)
        {

            if (dxf != null)
            {

                if (dxf.PlotSettings.DXF_Extents_Zero_Base)
                {
                    DrawLine(dxf, e, dcm, pen, ef, nf, et, nt, 0, 0, pointsymbol, BitmapNotScreen);
                    return;
                }

                PointD[] ptsc = new PointD[2] { new PointD(ef, nf), new PointD(et, nt) };
                bool addedPoint = true;

                if (pointsymbol && !dxf.PlotSettings.DXF_Symbol_As_Block && !dxf.PlotSettings.DXF_Symbol_Rotate)
                {
                    // this will be drawn via a rotated dxf point
                    addedPoint = false;
                }

                if (addedPoint)
                {

                    // TransformPoints changes the array entries in place before they are clipped.
                    dcm.TransformPoints(ptsc);
                }
                DrawLine(dxf, e, dcm, pen, ptsc, 0, 0, pointsymbol, BitmapNotScreen);
            }
            else
            {
                DrawLineWorker(e, dcm, pen, ef, nf, et, nt, BitmapNotScreen);
            }

        }


        /// <summary>
        /// Arc counterpart of the line router, with a centre point, following the same three
        /// routes. On screen the arc is always drawn unfilled.
        /// </summary>
        public static void DrawSymbolComponent(DXFManager dxf,
                                                  GraphicsObject e,
                                                  DrawControlManager dcm,
                                                  int pen,
                                                  double ef,
                                                  double nf,
                                                  double et,
                                                  double nt,
                                                  double ec, double nc,
                                                  bool pointsymbol,
                                                  bool BitmapNotScreen)
        {

            if (dxf != null)
            {

                if (dxf.PlotSettings.DXF_Extents_Zero_Base)
                {
                    DrawArc(dxf, e, dcm, pen, ef, nf, et, nt, ec, nc, pointsymbol);
                    return;
                }

                PointD[] ptsc = new PointD[3] { new PointD(ef, nf), new PointD(et, nt), new PointD(ec, nc) };
                bool addPoint = true;

                if (pointsymbol && !dxf.PlotSettings.DXF_Symbol_As_Block && !dxf.PlotSettings.DXF_Symbol_Rotate)
                {
                    // this will be drawn via a rotated dxf point
                    addPoint = false;
                }

                if (addPoint)
                {

                    dcm.TransformPoints(ptsc);
                }

                // The array is in from, to, centre order, which is the order the clipped DrawArc
                // reads.
                DrawArc(dxf, e, dcm, pen, ptsc, pointsymbol, 0, 0);
            }
            else
            {
                DrawArc(e, dcm, pen, ef, nf, et, nt, ec, nc, false, BitmapNotScreen);
            }

        }

        #endregion

        #region GraphicsDrawRectangle
        /// <summary>
        /// Fills or outlines an integer rectangle in a single colour.
        /// </summary>
        public static void DrawRectangle(
                                        GraphicsObject g,
                                        Base.Drawing.Color color,
                                        Rectangle rect,
                                        bool fill
                                        )
        {
            if (fill)
                g.FillRectangle(color, rect);
            else
            {
                g.DrawRectangle(color, rect.X, rect.Y, rect.Width, rect.Height);
            }
        }

        /// <summary>
        /// Outlines the rectangle and crosses it with both diagonals in the same colour. The
        /// temporary pen from Base.Platform.GetPen is disposed by the using block.
        /// </summary>
        public static void DrawRectangleLock(
                                                Base.Drawing.GraphicsObject g,
                                                Base.Drawing.Color color,
                                                Rectangle rect)
        {
            g.DrawRectangle(color, rect.X, rect.Y, rect.Width, rect.Height);
            using (Pen pen = Base.Platform.GetPen(color))
            {
                g.DrawLine(pen, rect.X, rect.Y, rect.X + rect.Width, rect.Y + rect.Height);
                g.DrawLine(pen, rect.X, rect.Y + rect.Height, rect.X + rect.Width, rect.Y);

            }

        }

        public static void DrawRectangle(
                                        GraphicsObject g,
                                        int pen,
                                        float ef,
                                        float nf,
                                        float width,
                                        float height
                                        )
        {

            g.DrawRectangle(pen, ef, nf, width, height);

        }

        public static void DrawRectangle(
                                        GraphicsObject g,
                                        int pen,
                                        Rectangle rect
                                        )
        {

            g.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);

        }

        public static void FillRectangle(
                                        GraphicsObject g,
                                        Base.Drawing.Color color,
                                        RectangleF rect
                                        )
        {
            g.FillRectangle(color, rect);

        }

        public static void DrawRectangle(
                                        GraphicsObject g,
                                        int pen,
                                        RectangleF rect
                                        )
        {

            g.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);

        }

        /// <summary>
        /// Resolves the background setting to a colour. The first colour is white on dark
        /// backgrounds and black otherwise; the background itself is passed as the second.
        /// </summary>
        public static void DrawFocusRectangle(GraphicsObject g,
                                            Rectangle rect,
                                            MCColor background,
                                            CurrentSettings pgmset)
        {

            Base.Drawing.Color colour = pgmset.GetColourSettings.GetBaseColor(background);
            DrawFocusRectangle(g, rect, colour.IsDark() ? Color.White : Color.Black, colour);

        }

        public static void DrawFocusRectangle(GraphicsObject g,
                                            Rectangle rect,
                                            Base.Drawing.Color c1,
                                            Base.Drawing.Color c2)
        {
            g.DrawFocusRectangle(rect, c1, c2);

        }
        #endregion

        #region PrepareGraphics and ClearGraphics  etc

        /// <summary>
        /// pixelOrInch defaults to true.
        /// </summary>
        public static void PrepareGraphics(GraphicsObject g)
        {
            PrepareGraphics(g, true);
        }

        public static void PrepareGraphics(GraphicsObject g, bool pixelOrInch)
        {
            g.PrepareGraphics(pixelOrInch);
        }

        /// <summary>
        /// pixelOrInch defaults to true; the graphics are prepared before the clear.
        /// </summary>
        public static void PrepareGraphicsAndClear(GraphicsObject g, Base.Drawing.Color c1)
        {
            PrepareGraphicsAndClear(g, true, c1);
        }

        public static void PrepareGraphicsAndClear(GraphicsObject g, bool pixelOrInch, Base.Drawing.Color c1)
        {
            g.PrepareGraphics(pixelOrInch);
            g.DrawClear(c1);
        }

        public static void DrawClear(GraphicsObject g, Base.Drawing.Color c1)
        {
            g.DrawClear(c1);
        }

        #endregion

        #region DrawGraphicsImage
        /// <summary>
        /// Draws the bitmap unscaled at the control manager's pan or view start point.
        /// </summary>
        public static void DrawImage(
                                       GraphicsObject g,
                                       BitmapObject bitmap,
                                       DrawControlManager DcmMng
                                       )
        {

            DrawImageUnscaled(g, bitmap, DcmMng.GetPanOrViewStart());

        }
        /// <summary>
        /// transObject is passed on only when it is non-null; otherwise the overload without it is
        /// used.
        /// </summary>
        public static void DrawImage(
                                      GraphicsObject g,
                                      BitmapObject bitmap,
                                      int ef,
                                      int nf,
                                      int width,
                                      int height,
                                      object transObject)
        {

            if (transObject != null)
                g.DrawImage(bitmap, ef, nf, width, height, transObject);
            else
                g.DrawImage(bitmap, ef, nf, width, height);

        }

        /// <summary>
        /// destPointsF, as built by DrawImageWorker, holds the top-left, top-right and bottom-left
        /// corners of the destination. srcRec selects the part of the bitmap drawn there.
        /// </summary>
        public static void DrawImage(
                                     GraphicsObject g,
                                     BitmapObject bitmap,
                                     PointF[] destPointsF,
                                     RectangleF srcRec,
                                     object transObject)
        {
            g.DrawImage(bitmap, destPointsF, srcRec, transObject);

        }

        public static void DrawImage(
                                      GraphicsObject g,
                                      BitmapObject bitmap,
                                      float ef,
                                      float nf,
                                      float width,
                                      float height)
        {

            g.DrawImage(bitmap, ef, nf, width, height);
        }

        public static void DrawImageUnscaled(
                                              GraphicsObject g,
                                              BitmapObject bitmap)
        {
            DrawImageUnscaled(g, bitmap, 0, 0);
        }

        public static void DrawImageUnscaled(
                                              GraphicsObject g,
                                              BitmapObject bitmap,
                                              int x, int y)
        {

            g.DrawImageUnscaled(bitmap, x, y);
        }

        public static void DrawImageUnscaled(
                                              GraphicsObject g,
                                              BitmapObject bitmap,
                                              Point point)
        {

            g.DrawImageUnscaled(bitmap, point.X, point.Y);

        }

        public static void DrawImageUnscaled(
                                              GraphicsObject g,
                                              BitmapObject bitmap,
                                              PointI point)
        {

            g.DrawImageUnscaled(bitmap, point.X, point.Y);
        }

        public static void DrawImageUnscaled(
                                              GraphicsObject g,
                                              BitmapObject bitmap,
                                              Rectangle destRect)
        {

            g.DrawImageUnscaled(bitmap, destRect);

        }

        /// <summary>
        /// The Rectangle overload stretches the bitmap to fill destRect through DrawImageStretched,
        /// while the RectangleF overload below uses DrawImage.
        /// </summary>
        public static void DrawImage(
                                      GraphicsObject g,
                                      BitmapObject bitmap,
                                      Rectangle destRect
                                      )
        {
            g.DrawImageStretched(bitmap, destRect.X, destRect.Y, destRect.Width, destRect.Height);
        }

        public static void DrawImage(
                                      GraphicsObject g,
                                      BitmapObject bitmap,
                                      RectangleF destRect
                                      )
        {

            g.DrawImage(bitmap, destRect.X, destRect.Y, destRect.Width, destRect.Height);

        }

        /// <summary>
        /// Draws the bitmap from the origin, sized width by height.
        /// </summary>
        public static void DrawImage(
                                            GraphicsObject g,
                                            BitmapObject bitmap,
                                            int width,
                                            int height)
        {
            g.DrawImage(bitmap, 0f, 0f, width, height);
        }

        public static void DrawImage(GraphicsObject g,
                                                    BitmapObject bitmap,
                                                    int x, int y, int destWidth, int destHeight)
        {
            g.DrawImageStretched(bitmap, x, y, destWidth, destHeight);

        }

        /// <summary>
        /// Stretches the source part (X, Y, width, height) into the destination rectangle.
        /// </summary>
        public static void DrawImage(GraphicsObject g,
                                                                BitmapObject bitmap,
                                                                int destX,
                                                                int destY,
                                                                int destWidth,
                                                                int destHeight,
                                                                int X,
                                                                int Y,
                                                                int width,
                                                                int height)
        {
            g.DrawImageStretched(bitmap, destX, destY, destWidth, destHeight, X, Y, width, height);

        }

        /// <summary>
        /// Draws a bitmap onto a canvas rectangle in a single call or in tiles. When not plotting,
        /// or in console mode, it draws once: either the whole image or only the part under
        /// targetRect. When plotting a large image, it splits both axes into the same number of
        /// tiles and draws the tiles that touch the target or canvas. trans is passed to every draw
        /// call, and a null image draws nothing.
        /// </summary>
        public static void DrawImageWorker(
                                       GraphicsObject g,
                                       BitmapObject image,
                                       RectangleF canvasRect,
                                       object trans,
                                       PointF[] canvasSizePts,
                                       RectangleF targetRect,
                                       float splitfactor,
                                       float rot,
                                       PointF centre,
                                       bool plotNow,
                                       bool console)
        {

            if (image == null)
                return;

            // Tile size in pixels is 400 when plotting and 500 otherwise. The divisors use integer
            // division plus one; for example, a 1200-pixel-wide image when plotting gives 1200 /
            // 400 + 1 = 4.
            int sz = plotNow ? 400 : 500;
            int szX = image.Width;
            int szY = image.Height;

            float xDivisor = (szX / sz) + 1;
            float yDivisor = (szY / sz) + 1;

            // Outside plotting, tiling is switched off, so the single-draw branch below runs.
            if (!plotNow)
                xDivisor = yDivisor = 1f;

            if ((xDivisor == 1f && yDivisor == 1f) || console)
            {
                // If the canvas fits inside the target, or in console mode, the whole image maps
                // onto the canvas's top-left, top-right and bottom-left corners.
                if (console || (canvasRect.Width <= targetRect.Width && canvasRect.Height <= targetRect.Height))
                {

                    PointF[] pt = new PointF[]{
                        new PointF(canvasRect.X,
                            canvasRect.Y)
                        ,new PointF(canvasRect.X+canvasRect.Width,
                            canvasRect.Y)
                        ,new PointF(canvasRect.X,
                            canvasRect.Y+canvasRect.Height)
                       };

                    DrawImagePartWorker(g, image, pt,
                        new RectangleF(0, 0,
                            image.Width, image.Height),
                        trans);
                }
                else
                {

                    // do the larger scaled drawing bitmaps and the subsections with the image
                    // to be drawn from the partial form of the image in a positive (no rotating)
                    // image mode

                    var factorx = canvasRect.Width / image.Width;
                    // factorx and factory are canvas units per image pixel, so wpi and hpi are the
                    // target's size in image pixels. For example, a 2000-wide canvas for a
                    // 1000-pixel image gives a factor of 2, and a 400-wide target then covers 200
                    // pixels.
                    var factory = canvasRect.Height / image.Height;


                    var wpi = targetRect.Width / factorx;
                    var hpi = targetRect.Height / factory;

                    // The source offset scales the negated canvas origin into image pixels and
                    // adds one. For example, canvas X -200 with factor 2 gives 101.
                    var offset = new PointF(1 - (float)(canvasRect.X / factorx),
                            1 - (float)(canvasRect.Y / factory));



                    // Unrotated: the source part maps straight onto the target's corners.
                    if (SurveyMaths.iszero(rot))
                    {


                        var targetpts = new PointF[]{
                            new PointF(targetRect.X,
                                targetRect.Y)
                            ,new PointF(targetRect.X+targetRect.Width,
                                targetRect.Y)
                            ,new PointF(targetRect.X,
                                targetRect.Y+targetRect.Height)
                           };


                        DrawImagePartWorker(g, image,
                            targetpts
                            , new RectangleF(offset.X,
                                            offset.Y,
                                            wpi,
                                            hpi),
                            trans);
                    }
                    else
                    {

                        // With rotation, the destination widens by half the target size on each
                        // side, doubling it, and the source part widens by half its own size on
                        // each side to match. For example, a 100 by 80 target at (0, 0) gives a
                        // destination running from (-50, -40) to (150, 120).
                        var dW = targetRect.Width / 2;
                        var dH = targetRect.Height / 2;

                        var targetpts = new PointF[]{
                            new PointF(targetRect.X-dW,
                                targetRect.Y-dH)
                            ,new PointF(targetRect.X+targetRect.Width+dW,
                                targetRect.Y-dH)
                            ,new PointF(targetRect.X-dW,
                                targetRect.Y+targetRect.Height+dH)
                           };

                        var dW2 = wpi / 2;
                        var dH2 = hpi / 2;

                        PointF r0 = new PointF(canvasRect.X, canvasRect.Y);

                        var offset2 = new PointF(1 - (float)(r0.X / factorx),
                                    1 - (float)(r0.Y / factory));


                        DrawImagePartWorker(g, image,
                            targetpts
                            , new RectangleF(offset2.X - dW2,
                                            offset2.Y - dH2,
                                            wpi + dW2 * 2,
                                            hpi + dH2 * 2),
                            trans);



                    }
                }
                return;
            }


            // Tiled path: pts holds the canvas's top-left, top-right and bottom-left corners, and
            // the tile sizes below divide these spans.
            PointF[] pts = new PointF[]{
                            new PointF(canvasRect.X,
                                canvasRect.Y)
                            ,new PointF(canvasRect.X+canvasRect.Width,
                                canvasRect.Y)
                            ,new PointF(canvasRect.X,
                                canvasRect.Y+canvasRect.Height)
                        };


            // Both axes use the larger divisor, so the tiles form an n-by-n grid.
            if (yDivisor > xDivisor)
                xDivisor = yDivisor;

            // splitfactor scales the grid. Above 30 nothing is drawn at all; above 8 the count is
            // capped at 8, then truncated to a whole number. For example, 6 with splitfactor 1.5
            // gives 9, capped to 8, and 6 with 0.75 gives 4.5, truncated to 4.
            xDivisor *= splitfactor;

            if (xDivisor > 30f)
                return;

            if (xDivisor > 8f)
                xDivisor = 8f;

            xDivisor = (int)xDivisor;

            // These are the source tile size in image pixels and the destination tile size in
            // canvas units. For example, a 2000 by 900 image on a 4000 by 1800 canvas with 6 tiles
            // gives source tiles of about 333 by 150 and destination tiles of about 667 by 300.
            float szXX = szX / xDivisor;
            float szWW = (pts[1].X - pts[0].X) / xDivisor; ;

            float szYY = szY / xDivisor;

            float szHH = (pts[2].Y - pts[0].Y) / xDivisor;

            double ang = 0;
            double dist = 0;
            double dang = 0;
            double ddist = 0;
            // i walks columns and j walks rows; each tile's source offset and destination origin
            // step by one tile size.
            for (int i = 0; i < xDivisor; i++)
            {

                // along row
                for (int j = 0; j < xDivisor; j++)
                {
                    PointF offset = new PointF((float)(i * szXX), (float)(j * szYY));

                    float worldx = (pts[0].X + i * szWW);
                    float worldy = (pts[0].Y + j * szHH);

                    PointF[] gdiDrawPts = new PointF[]{
                        new PointF(worldx ,
                                    worldy)
                        ,new PointF(worldx +szWW,
                                    worldy)
                        ,new PointF(worldx ,
                                    worldy +szHH)
                       };

                    bool draw = false;

                    // Unrotated tiles are drawn when a sample point near the middle, the top-right
                    // corner or the bottom-left corner lies in targetRect, or when the tile
                    // rectangle intersects it.
                    if (SurveyMaths.iszero(rot))
                    {
                        draw = targetRect.Contains(worldx + szWW * 0.5f,
                                                    worldy + szWW * 0.5f)

                        || targetRect.Contains(worldx + szWW,
                                                    worldy)

                        || targetRect.Contains(worldx,
                                                    worldy + szHH);
                        if (!draw)
                        {
                            draw = targetRect.IntersectsWith(new RectangleF(worldx, worldy, szWW, szHH));
                        }

                    }
                    else
                    {
                        SurveyMaths.polar(worldx, worldy,
                                        centre.X, centre.Y,
                                        ref ang, ref dist);
                        // rot the point
                        PointF onBase = new PointF(centre.X, centre.Y);
                        SurveyMaths.coord(ang + rot, dist, ref dang, ref ddist);
                        onBase.X += (float)dang;
                        onBase.Y += (float)ddist;
                        draw = targetRect.Contains(onBase.X + szWW * 0.5f,
                                                    onBase.Y + szWW * 0.5f)

                        || targetRect.Contains(onBase.X + szWW,
                                                    onBase.Y)

                        || targetRect.Contains(onBase.X,
                                                    onBase.Y + szHH);

                        draw = true;

                    }

                    //
                    // rough clip check rectangle of shrinking bitmaps to bounds of view
                    // ie. clip
                    if (!draw)
                    {

                        // Tiles still not chosen are drawn if their edges cross the canvasSizePts
                        // outline.
                        draw = SurveyMaths.linesIntersect(gdiDrawPts, canvasSizePts);
                    }


                    if (draw)
                    {
                        DrawImagePartWorker(g, image, gdiDrawPts,
                            new RectangleF(offset.X, offset.Y,
                            szXX, szYY),
                            trans);
                    }
                }
            }
        }


        /// <summary>
        /// Draws one part of an image. With no destination points, the image is drawn into srcRec
        /// itself through the RectangleF overload. Otherwise the srcRec part is mapped onto the
        /// three destination points.
        /// </summary>
        public static void DrawImagePartWorker(GraphicsObject g,
                                       BitmapObject image,
                                       PointF[] destPointsF,
                                       RectangleF srcRec,
                                       object trans)
        {
            // for this to work the source rectangle must have the same AR as the dest rectangle

            if (destPointsF == null)
            {
                DrawImage(g, image, srcRec);
            }
            else
            {

                DrawImage(g, image, destPointsF, srcRec, trans);

            }
        }
        #endregion

        #region DrawRotate

        /// <summary>
        /// Starts a rotated drawing block about srcPoint; pair each call with DrawRotateFinal once
        /// the rotated content is drawn.
        /// </summary>
        public static void DrawRotateInitial(GraphicsObject g, float rotation, PointF srcPoint)
        {
            g.DrawRotateInitial(rotation, srcPoint);
        }

        public static void DrawRotateFinal(GraphicsObject g)
        {
            g.DrawRotateFinal();
        }

        /// <summary>
        /// Rotates a point about a centre by an angle in degrees, using the standard rotation
        /// matrix. In a y-down device frame, a positive angle turns the point clockwise on screen.
        /// For example, (2, 1) about (1, 1) by 90 degrees gives (1, 2).
        /// </summary>
        public static PointF RotatePoint(PointF pointToRotate,
                                        PointF centerPoint, double angleInDegrees)
        {
            double angleInRadians = angleInDegrees * (Math.PI / 180d);
            double cosTheta = Math.Cos(angleInRadians);
            double sinTheta = Math.Sin(angleInRadians);
            return
            new PointF
            {
                X =
                        (float)
                        (cosTheta *
                            (pointToRotate.X - centerPoint.X) -
                        sinTheta *
                            (pointToRotate.Y - centerPoint.Y) +
                        centerPoint.X),
                Y =
                        (float)
                        (sinTheta *
                            (pointToRotate.X - centerPoint.X) +
                        cosTheta *
                            (pointToRotate.Y - centerPoint.Y) +
                        centerPoint.Y)
            };

        }
        #endregion

        #region Graphics Draw DrawText

        public static void DrawText(
                                        GraphicsObject g,
                                        string textString,
                                        int width,
                                        int height
                                        )
        {
            // The background is a fixed grey parsed from the RGB string.
            int[] rgbb = CStools.GetRGB("170,170,170");     // CstatusBack
            g.DrawText(rgbb, textString, width, height);

        }

        public static SizeF MeasureString(
                                         GraphicsObject g,
                                         string txtText,
                                         Base.Drawing.FontManager fontMng,
                                         int fontIndex)
        {
            return g.MeasureString(txtText, fontMng, fontIndex);
        }

        /// <summary>
        /// Same as the overload below, with a rotation of 0.
        /// </summary>
        public static void DrawText(GraphicsObject g,
                                        string txtText,
                                        Base.Drawing.FontManager fontMng,
                                        int fontIndex,
                                        int pen,
                                        float height,
                                        float x, float y,
                                        bool invertColor)
        {
            g.DrawText(txtText, fontMng, fontIndex, pen, height, x, y, invertColor, 0);
        }

        public static void DrawText(GraphicsObject g,
                                        string txtText,
                                        Base.Drawing.FontManager fontMng,
                                        int fontIndex,
                                        int pen,
                                        float height,
                                        float x, float y,
                                        bool invertColor, float rot)
        {
            g.DrawText(txtText, fontMng, fontIndex, pen, height, x, y, invertColor, rot);
        }

        public static void DrawTextInRectangle(
                                                GraphicsObject g,
                                                string txtText,
                                                string font,
                                                int pen,
                                                Rectangle rect,
                                                bool bold)
        {
            g.DrawTextInRectangle(txtText, font, pen, rect, bold);
        }

        #endregion

        #region DrawPath
        public static void PathReset(GraphicsPathObject gpath)
        {
            gpath.Reset();
        }
        public static void PathRotate(GraphicsPathObject gpath, PointF center, float rotation)
        {
            gpath.Rotate(center, rotation);
        }
        public static void PathAddRectangle(GraphicsPathObject gpath, RectangleF rect)
        {
            gpath.AddRectangle(rect);
        }

        /// <summary>
        /// Passes a null StringFormat to AddText.
        /// </summary>
        public static void PathAddString(GraphicsPathObject gpath, string txtText, Base.Drawing.FontManager fontMng, int fontIndex, float height, PointF center)
        {
            gpath.AddText(txtText, fontMng, fontIndex, height, center, null);
        }

        public static void PathAddString(GraphicsPathObject gpath, string txtText, Base.Drawing.FontManager fontMng, int fontIndex, float height, PointF center, StringFormat format)
        {
            gpath.AddText(txtText, fontMng, fontIndex, height, center, format);

        }

        // Option with 2 1st use colour index the another a colour object
        public static void DrawPath(GraphicsObject g, GraphicsPathObject gpath, int pen)
        {
            g.DrawPath(gpath, pen);
        }
        public static void DrawPath(GraphicsObject g, GraphicsPathObject gpath, Base.Drawing.Color colorIn)
        {
            g.DrawPath(gpath, colorIn);
        }
        public static void DrawFillPath(GraphicsObject g, GraphicsPathObject gpath, Base.Drawing.Color colorIn)
        {
            g.DrawFillPath(gpath, colorIn);
        }
        /// <summary>
        /// The fill takes a colour, so the pen index is resolved to its colour first.
        /// </summary>
        public static void DrawFillPath(GraphicsObject g, GraphicsPathObject gpath, int penIx)
        {
            Base.Drawing.Color color = g.GetPenColor(penIx);
            g.DrawFillPath(gpath, color);
        }


        public static void DrawFillPath(GraphicsObject g,
                                        GraphicsPathObject gpath,
                                        int pen,
                                        PointF center, float rotation)
        {
            g.DrawFillPath(gpath, pen, center, rotation);
        }

        /// <summary>
        /// Converts pts in place; destDevice is passed through to the graphics object's conversion.
        /// </summary>
        public static void TransformPoints(GraphicsObject g, PointF[] pts, bool destDevice)
        {
            g.TransformPoints(pts, destDevice);


        }

        public static void ResetClip(GraphicsObject g)
        {
            g.ResetClip();
        }
        /// <summary>
        /// Sets the clip to the path and returns the path's bounds, giving callers the extent of
        /// the clipped area.
        /// </summary>
        public static RectangleF SetClip(GraphicsObject g, GraphicsPathObject clipPath)
        {
            g.SetClip(clipPath);
            return clipPath.GetBounds();
        }
        /// <summary>
        /// Builds a temporary path from the points and their type bytes only to read its bounds;
        /// the using block disposes it before the copied rectangle is returned.
        /// </summary>
        public static RectangleF PathGetBounds(PointF[] pts, byte[] type)
        {
            RectangleF rect;
            using (GraphicsPathObject graphicsPath = Base.Platform.GetGraphicsPath(pts, type))
            {
                rect = new RectangleF(graphicsPath.GetBounds().X,
                                    graphicsPath.GetBounds().Y,
                                    graphicsPath.GetBounds().Width,
                                    graphicsPath.GetBounds().Height);
            }
            return rect;

        }

        /// <summary>
        /// Copies the path's bounds into a new rectangle, calling GetBounds once per field.
        /// </summary>
        public static RectangleF PathGetBounds(GraphicsPathObject clipPath)
        {
            return new RectangleF(clipPath.GetBounds().X,
                                    clipPath.GetBounds().Y,
                                    clipPath.GetBounds().Width,
                                    clipPath.GetBounds().Height);

        }

        #endregion

    }

}
