/*
 * Tracks a polyline and draws a guide version of it with a total-length readout.
 * CheckDirectionAndAddGuides copies the current entity's points, or their perpendicular offset,
 * onto a separate DrawPolyline guide that is created empty on first use. TrackerUpdate keeps the
 * current entity as a DrawLine, moves one handle to each click and stores that point's number.
 */
using System.Runtime.InteropServices;
using JaltaRa;

namespace DrawTools
{
    [ComVisible(false)]
    public class TrackerPolyline : TrackerBase
    {
        public TrackerPolyline()
        {
        }

        public override bool CheckDirectionAndAddGuides(DrawAreaControl drawArea)
        {
            if (this.CurrentEntity == null)
            {
                return false;
            }

            PointD[] points = this.CurrentEntity.GetAllPoints();
            int ci = points.Length - 2;
            int li = points.Length - 1;

            // With fewer than two points these indices go negative, so no guide is drawn.
            if (ci < 0 || li < 0)
            {
                return false;
            }

            PointW wc = this.CurrentEntity.GetPointW(ci);
            PointW wl = this.CurrentEntity.GetPointW(li);

            // Nothing is drawn while the last two points coincide.
            if (wc.IsEqual(wl))
            {
                return false;
            }

            if (this.DrawnEntity == null)
            {
                this.DrawnEntity = new DrawTools.DrawPolyline(drawArea,false, true, false, false);
                this.DrawnEntity.AddNewGuideObject();
            }

            double perpDist = drawArea.DgsMng.GetOffset();

            if (!SurveyMaths.iszero(perpDist))
            {
                this.DrawnEntity.PerpendicularOffset(this.CurrentEntity, perpDist);
            }
            else
            {
                int i = 0;

                foreach (PointD pd in points)
                {
                    this.DrawnEntity.AddPoint(i, pd);
                    i++;
                }
            }

            // The readout is the length of the guide, so with an offset it measures the shifted
            // path rather than the picked one.
            this.DistanceReadout = this.DrawnEntity.GetLength();
            this.DrawnEntity.Invalidate();
            this.DrawnEntity.AddNewGuideObject();
            return true;
        }

        public override void TrackerUpdate(DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno)
        {
            // Anything not exactly a DrawLine is destroyed and replaced with one whose ends both
            // start at the click.
            if (this.CurrentEntity == null || this.CurrentEntity.Deleted || this.CurrentEntity.GetType() != typeof(DrawLine))
            {
                this.DestroyCurrentEntity();
                this.CurrentEntity = new DrawTools.DrawLine(drawArea, clickPoint, clickPoint);

                this.CurrentEntity.AddNewGuideObject();
            }

            this.CurrentEntity.SetPointNo(handle - 1, snapptno);
            this.CurrentEntity.MoveHandleTo(clickPoint, handle);

            // A snapped existing number is kept; otherwise NEWPOINT is stored only when the
            // program settings and this tracker both allow new points.
            if (snapptno > 0 && snapptno != this.App.PgmSet.NEWPOINT)
            {
                this.CurrentEntity.SetPointNo(handle - 1, snapptno);
            }
            else if (this.App.PgmSet.AllowNewPoint && this.AllowNewPoint)
            {
                this.CurrentEntity.SetPointNo(handle - 1, this.App.PgmSet.NEWPOINT);
            }
        }
    }
}
