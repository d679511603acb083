/*
 * Tracks a polygon built click by click and draws a guide copy of it. TrackerUpdate starts a
 * DrawPolyline at the first click, appends a point when called with handle 0, and otherwise drags
 * the last point. CheckDirectionAndAddGuides mirrors the points, or their perpendicular offset,
 * onto a separate guide polyline. It also reports the bearing and length of the newest segment.
 */
using System.Runtime.InteropServices;
using JaltaRa;

namespace DrawTools
{
    [ComVisible(false)]
    public class TrackerPolygon : TrackerBase
    {
        public TrackerPolygon()
        {
        }

        public TrackerPolygon(bool filled)
        {
            this.Filled = filled;
        }

        public override bool CheckDirectionAndAddGuides(DrawAreaControl drawArea)
        {
            if (this.CurrentEntity == null)
            {
                return false;
            }

            bool added = false;

            PointD[] points = this.CurrentEntity.GetAllPoints();
            // These are the indices of the newest point and the one before it; the guide is
            // refreshed only when those two points differ.
            int li = points.Length - 1;
            int pi = points.Length - 2;

            PointW we = this.CurrentEntity.GetPointW(li);
            PointW ws = this.CurrentEntity.GetPointW(pi);

            if (!we.IsEqual(ws))
            {
                if (this.DrawnEntity == null)
                {
                    this.DrawnEntity = new
                        DrawTools.DrawPolyline
                        (drawArea,
                        CurrentEntity.GetPointD(0),
                        CurrentEntity.GetPointD(1),
                        true, true, true, false);

                    this.DrawnEntity.AddNewGuideObject();
                }
                else
                {
                    // A guide deleted since the last call is revived rather than rebuilt.
                    if (this.DrawnEntity.Deleted)
                    {
                        this.DrawnEntity.Deleted = false;
                    }
                }

                double perpDist = drawArea.DgsMng.GetOffset();

                if (!SurveyMaths.iszero(perpDist))
                {
                    this.DrawnEntity.PerpendicularOffset(this.CurrentEntity, perpDist);
                }
                else
                {
                    // Each picked point is passed to the guide together with its index in the
                    // picked polygon.
                    int i = 0;

                    foreach (PointD pd in points)
                    {
                        this.DrawnEntity.AddPoint(i, pd);
                        i++;
                    }
                }

                {
                    double brg = 0;
                    {
                        double dist = 0;

                        // polar takes the point to first, so the bearing and distance run from
                        // the point before to the newest one, along the last segment.
                        SurveyMaths.polar(we, ws, ref brg, ref dist);
                        this.BearingReadout = (float)brg;
                        this.DistanceReadout = dist;

                        this.DrawnEntity.Invalidate();
                        added = true;
                    }
                }
            }

            // This runs even when the last two points coincide, so the guide is re-added on every
            // check.
            if (this.DrawnEntity != null)
            {
                this.DrawnEntity.AddNewGuideObject();
            }
            return added;
        }

        public override void TrackerUpdate(DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno)
        {
            if (!this.IsValidCurrentEntity)
            {
                // The first click seeds both ends of the new polyline, and its snapped number is
                // stored under LINE_FROM.
                this.CurrentEntity = new DrawTools.DrawPolyline (drawArea, clickPoint, clickPoint, true, true, true, false);
                this.CurrentEntity.SetPointNo(Tool.LINE_FROM, snapptno);
                this.CurrentEntity.LayerID = -1;
            }
            else
            {
                // Handle 0 means a new vertex: the click is appended and its number is stored
                // under LINE_FROM.
                if (handle == 0)
                {
                    this.CurrentEntity.AddPoint(clickPoint);
                    this.CurrentEntity.SetPointNo(Tool.LINE_FROM, snapptno);
                }
                else
                {
                    // HandleCount serves as the last handle because handles count from 1.
                    int lpi = CurrentEntity.HandleCount; //last point index
                    this.CurrentEntity.MoveHandleTo(clickPoint, lpi);
                }
            }
        }
    }
}
