/*
 * Shows a straight-line guide between two picked points, optionally shifted sideways.
 * TrackerUpdate keeps a DrawLine as the current entity, moves its handles to the clicks and stores
 * point numbers. CheckDirectionAndAddGuides copies the ends onto a separate DrawLine guide,
 * shifted at right angles by the current offset.
 */
using System.Linq;
using System.Runtime.InteropServices;
using JaltaRa;

namespace DrawTools
{
    [ComVisible(false)]
    public class TrackerLine : TrackerBase
    {
        /// <summary>
        /// Passed to AddNewGuideObject when the current line is created.
        /// </summary>
        private bool dashed;

        public TrackerLine()
        {
        }

        public TrackerLine(bool dashedIn)
        {
            this.dashed = dashedIn;
        }

        public override bool CheckDirectionAndAddGuides(DrawAreaControl drawArea)
        {
            if (this.CurrentEntity == null)
            {
                return false;
            }
            PointW ws = this.CurrentEntity.GetPointW(0);
            PointW we = this.CurrentEntity.GetPointW(1);

            // A zero-length line has no bearing, so no guide is drawn.
            if (ws.IsEqual(we))
            {
                return false;
            }
            double brg = 0;
            double dist = 0;

            int from = 0;
            int to = 1;

            if (this.DrawnEntity == null)
            {
                this.DrawnEntity = new
                    DrawTools.DrawLine
                    (drawArea,
                    CurrentEntity.GetPointD(from),
                    CurrentEntity.GetPointD(to));

                this.DrawnEntity.AddNewGuideObject();
            }

            double perpDist = drawArea.DgsMng.GetOffset();

            // With no offset, the guide simply repeats the picked ends.
            if (SurveyMaths.iszero(perpDist))
            {
                this.DrawnEntity.MoveHandleTo(CurrentEntity.GetPointD(from), 1);
                this.DrawnEntity.MoveHandleTo(CurrentEntity.GetPointD(to), 2);
            }
            else
            {
                PointD pdFrom = new PointD(CurrentEntity.GetPointD(Tool.LINE_FROM));
                PointD pdTo = new PointD(CurrentEntity.GetPointD(Tool.LINE_TO));

                // Both ends move the same distance along the bearing plus 90, so the guide stays
                // parallel to the picked line at a distance of perpDist.
                SurveyMaths.polar(pdFrom, pdTo, ref brg, ref dist);
                SurveyMaths.traverse(brg + 90, perpDist, pdFrom);
                this.DrawnEntity.MoveHandleTo(pdFrom, 1);

                SurveyMaths.traverse(brg + 90, perpDist, pdTo);
                this.DrawnEntity.MoveHandleTo(pdTo, 2);
            }

            DistanceReadout = dist;

            DrawnEntity.Invalidate();
            DrawnEntity.AddNewGuideObject();
            
            return true;
        }

        public override void TrackerUpdate(DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno)
        {
            // Anything other than an exact DrawLine, including a missing or deleted one, is
            // destroyed and replaced by a line with both ends at the click.
            if (this.CurrentEntity == null || this.CurrentEntity.Deleted || this.CurrentEntity.GetType() != typeof(DrawLine))
            {
                this.DestroyCurrentEntity();
                this.CurrentEntity = new DrawTools.DrawLine(drawArea, clickPoint, clickPoint);
                
                this.CurrentEntity.AddNewGuideObject(dashed);
            }

            // Handle 1 maps to point 0 and handle 2 to point 1. A snapped existing number is kept;
            // otherwise NEWPOINT is stored only when both the program settings and this tracker
            // allow new points.
            this.CurrentEntity.SetPointNo(handle - 1, snapptno);
            this.CurrentEntity.MoveHandleTo(clickPoint, handle);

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
