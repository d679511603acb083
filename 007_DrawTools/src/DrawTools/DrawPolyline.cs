/*
 * Draws and edits a polyline entity whose vertices are the inherited Points list, and those
 * vertices are also its handles (handle n is Points[n-1]). Draw converts the world vertices to
 * screen or bitmap coordinates. It then renders either a Bezier spline through them or straight
 * segments with an optional closing segment, and can add a filled polygon. MoveHandleTo and Move
 * delegate to the base line, then set Dirty and call Invalidate. PerpendicularOffset builds this
 * polyline's vertices as a parallel copy of another entity's points by sliding a three-index
 * window along them.
 */
using Base;
using Base.Drawing;
using JaltaRa;
using System;
using System.Linq;
using PointF = Base.Drawing.PointF;
namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DrawPolyline : DrawLine
    {
        /// <summary>
        /// The shape flags go back through the constructor, CopyTo copies the inherited state, and
        /// fillColor is copied by hand because no constructor takes it.
        /// </summary>
        public override Entity Clone()
        {
            DrawPolyline entityNew = new DrawPolyline(dac, closed, drawFrame, filled, smooth);
            CopyTo(entityNew);
            entityNew.fillColor = fillColor;
            return entityNew;
        }

        #region Private Members
        /// <summary>
        /// Flags read by Draw: smooth selects the Bezier branch, and on the other branch drawFrame
        /// gates the straight segments and closed adds a last-to-first segment; filled paints the
        /// polygon on either branch.
        /// </summary>
        private bool closed = false;
        private bool filled = false;
        private bool smooth = false;
        private bool drawFrame = true;
        /// <summary>
        /// Replaced through SetFillColor, and copied by Clone.
        /// </summary>
        private Color fillColor = Color.Blue;
        #endregion

        #region Constructors
        public DrawPolyline(DrawAreaControl drawarea)
        {
            Settings(drawarea);
        }

        public DrawPolyline(DrawAreaControl drawarea, bool closed, bool drawframe, bool filled, bool smooth)
        {
            Settings(drawarea);
            this.closed = closed;
            this.drawFrame = drawframe;
            this.filled = filled;
            this.smooth = smooth;
        }

        /// <summary>
        /// Starts with two vertices, from at index 0 and to at index 1, then calls Invalidate.
        /// </summary>
        public DrawPolyline(DrawAreaControl drawarea, PointD from, PointD to, bool closed, bool drawframe, bool filled, bool smooth)
        {
            Settings(drawarea);

            this.closed = closed;
            this.drawFrame = drawframe;
            this.filled = filled;
            this.smooth = smooth;

            this.AddPoint(0, new PointD(from));
            this.AddPoint(1, new PointD(to));
            this.Invalidate();
        }
        #endregion Constructors
        #region Public Methods

        public override void Draw(GraphicsObject g, DrawControlManager dcm, int pen, bool BitmapNotScreen)
        {
            try
            {
                // The vertices are snapshot once, and cnt is the last index, so cnt > 0 needs at
                // least two vertices; with fewer, nothing is drawn, not even the fill.
                PointD[] cpLa = this.Points.ToArray();
                int cnt = cpLa.Length - 1;
                if (cnt > 0)
                {
                    if (this.smooth)
                    {
                        // Integer screen or bitmap positions of every vertex, widened to doubles,
                        // because the control points are computed in output space.
                        PointD[] S = new PointD[this.Points.Count];
                        int iii = 0;
                        foreach (PointD pt in cpLa)
                        {
                            PointI p = dcm.WorldToScreenOrBitmap(pt.X, pt.Y, BitmapNotScreen);
                            S[iii] = new PointD(p.X, p.Y);
                            iii++;
                        }
                        PointD[] firstControlPoints;
                        PointD[] secondControlPoints;
                        BezierSpline.GetCurveControlPoints(S, out firstControlPoints, out secondControlPoints);
                        // draw the curve
                        cnt = firstControlPoints.Length;
                        // One cubic per first control point, joining S[k] to S[k+1] with the k-th
                        // pair of control points; closed and drawFrame are not read on this
                        // branch.
                        for (int k = 0; k < cnt; k++)
                        {
                            DrawingToolsEx.DrawBezier(g, pen, S[k], firstControlPoints[k], secondControlPoints[k], S[k + 1]);
                        }
                    }
                    else
                        if(drawFrame)
                        {
                        for (int k = 0; k < cnt; k++)
                        {
                            DrawingToolsEx.DrawLineWorker(g, dcm, pen, cpLa[k], cpLa[k + 1], BitmapNotScreen);
                        }
                        // Because cnt is the last index, the closing segment joins Points[0] to
                        // the final vertex.
                        if (closed == true)
                        {
                            DrawingToolsEx.DrawLineWorker(g, dcm, pen, this.Points[0], this.Points[cnt], BitmapNotScreen);
                        }
                    }
                    if (filled == true)
                    {
                        if (cpLa.Length > 0)
                        {
                            // One slot more than the vertex count so the first vertex can be
                            // repeated at the end; with three vertices p holds four points and
                            // p[3] equals p[0].
                            PointF[] p = new PointF[cpLa.Length + 1];
                            int il;
                            for (il = 0; il < cpLa.Length; il++)
                            {
                                p[il] = dcm.WorldToScreenOrBitmapF2(cpLa[il].X, cpLa[il].Y, BitmapNotScreen, false);
                            }
                            // After the loop il equals cpLa.Length, which is the extra slot.
                            p[il] = dcm.WorldToScreenOrBitmapF2(cpLa[0].X, cpLa[0].Y, BitmapNotScreen, false);

                            DrawingToolsEx.FillPolygon(g, this.fillColor, p);

                        }
                    }
                }
            }
            catch
            {
                // Any exception while drawing is swallowed, and an entity whose LayerID is -1 is
                // also hidden and deleted.
                if (LayerID == -1)
                {
                    this.Visible = false;
                    this.Delete();

                }
            }

        }

        public override void SetFillColor(int[] rgb)
        {
            // rgb must hold at least three entries, read as red, green and blue in that order.
            fillColor = Color.FromArgb(rgb[0], rgb[1], rgb[2]);
        }

        public override int HandleCount
        {
            get
            {
                // One handle per vertex, numbered from 1.
                return Points.Count;
            }
        }

        public override PointD GetHandleD(int handleNumber)
        {
            // Out-of-range numbers are clamped to 1..Count instead of rejected; with four
            // vertices, 0 yields Points[0] and 7 yields Points[3].
            if (handleNumber < 1)
                handleNumber = 1;


            if (handleNumber > Points.Count)
                handleNumber = Points.Count;


            return Points[handleNumber - 1];
        }

        public override Cursor GetHandleCursor(int handleNumber)
        {

            return Platform.GetCursor(CursorType.Default);
        }

        public override void MoveHandleTo(PointD Point, int handleNumber)
        {
            // Uses the same clamping as GetHandleD before the base class moves the vertex.
            if (handleNumber < 1)
                handleNumber = 1;


            if (handleNumber > Points.Count)
                handleNumber = Points.Count;

            base.MoveHandleTo(Point, handleNumber);
            Dirty = true;
            this.Invalidate();
        }

        public override void Move(double deltaX, double deltaY)
        {
            base.Move(deltaX, deltaY);
            Dirty = true;
            this.Invalidate();
        }

        /// <summary>
        /// Sums Anchor.Length(point) over each consecutive pair, so n vertices give n-1 terms and
        /// an empty or one-vertex list returns 0; no closing segment is added even when closed is
        /// set.
        /// </summary>
        public override double GetLength()
        {
            double length = 0.0;

            int Count = Points.Count;
            PointD Anchor = null;

            int iii = 0;
            foreach (PointD point in Points)
            {
                if (iii == 0)
                    Anchor = point;
                else
                {
                    length = length + Anchor.Length(point);
                    Anchor = point;
                }

                iii++;
            }
            return length;
        }

        public override void PerpendicularOffset(Entity fromEntity, double offset)
        {
            // Indices of three consecutive source points; the window shifts by one after every
            // pass with i >= 2, so pass i (from 2 on) sees i-2, i-1 and i.
            int[] point = new int[] { 0, 1, 2 };
            double bAB = 0;
            double bBC = 0;
            double bP = 0;
            double d = 0;
            double b = 0;
            double o = 0;
            var pFrom = new PointD();
            var points = fromEntity.GetAllPoints();
            var countTotal = points.Length;
            var logicalMax = countTotal - 1;

            for (int i = 0; i < countTotal; i++)
            {
                #region MiddlePoints
                if (i != 0)
                {
                    if (i == 1)
                    {
                        // Pass 1 handles the first segment: the start vertex moves offset along
                        // bearing bAB + 90 and is stored at index 0.
                        SurveyMaths.polar(points[point[0]], points[point[1]], ref bAB, ref b);
                        pFrom.Copy(points[point[0]]);
                        {
                            double bearing = SurveyMaths.degrees(bAB + 90);
                            SurveyMaths.traverse(bearing, offset, pFrom);
                            AddPoint(point[0], pFrom);
                        }
                    }
                    else
                    {
                        SurveyMaths.polar(points[point[0]], points[point[1]], ref bAB, ref b);
                        SurveyMaths.polar(points[point[1]], points[point[2]], ref bBC, ref b);

                        pFrom.Copy(points[point[1]]);
                        // The corner bearing is the plain average of the two segment bearings; for
                        // example, bAB 0 and bBC 90 give 45, so the vertex moves along bearing
                        // 135.
                        double dBisector = (bAB / 2.0) + (bBC / 2.0);
                        var da = dBisector;
                        var db = bAB;
                        var dc = bBC;

                        double bearing = SurveyMaths.degrees(dBisector + 90);

                        // The corner distance is offset / cos(bisector - bAB), so the shifted
                        // vertex stays offset away from both segments; a 45 degree difference with
                        // offset 1 gives about 1.414. A cosine near zero makes bP huge, and the
                        // method then returns, keeping only the vertices added so far.
                        bP = System.Math.Cos(SurveyMaths.degtorad(dBisector - bAB));
                        bP = offset / bP;

                        if (System.Math.Abs(bP) > 999999)
                            return;// do not calc or add a bad vertex

                        SurveyMaths.traverse(bearing, bP, pFrom);

                        AddPoint(point[1], pFrom);
                    }
                }
                #endregion
                #region EndPoint
                // With only two source points, the last segment is points 0 and 1. Otherwise
                // window entries 1 and 2 are, by this pass, the last two indices. For four points,
                // pass 1 adds index 0, pass 2 adds 1, and pass 3 adds 2 and then the end point 3.
                if (i == logicalMax)
                {
                    if (logicalMax == 1)
                    {
                        SurveyMaths.polar(points[point[0]], points[point[1]], ref bAB, ref b);

                        pFrom.Copy(points[point[1]]);
                        {
                            double bearing = SurveyMaths.degrees(bAB + 90);
                            SurveyMaths.traverse(bearing, offset, pFrom);
                            AddPoint(point[1], pFrom);
                        }
                    }
                    else
                    {
                        SurveyMaths.polar(points[point[1]], points[point[2]], ref bAB, ref b);
                        pFrom.Copy(points[point[2]]);
                        {
                            double bearing = SurveyMaths.degrees(bAB + 90);
                            SurveyMaths.traverse(bearing, offset, pFrom);
                            AddPoint(point[2], pFrom);
                        }
                    }
                }
                #endregion
                // The shift starts only on the third pass because passes 0, 1 and 2 all need the
                // initial window.
                if (i >= 2)
                {
                    for (int k = 0; k < point.Length; k++)
                    {
                        ++point[k];
                    }
                }
            }
        }

        #endregion
    }
}
