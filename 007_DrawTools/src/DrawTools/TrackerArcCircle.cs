/*
 * Tracks a circle picked as a start point and a centre, with a third point that can be placed by
 * offset. TrackerUpdate fills a Draw2PointArc from clicks or snapped point numbers.
 * TrackerOffsetPoint places a point by bearing and distance from the centre.
 * CheckDirectionAndAddGuides builds a Draw2PointArc guide around point 1, closes it onto its own
 * start so it draws a full circle, and hands it to GuideMng.
 */
using System.Runtime.InteropServices;
using JaltaRa;

namespace DrawTools
{
    [ComVisible(false)]
    public class TrackerArcCircle : TrackerBase
    {
        public TrackerArcCircle()
        {
        }

        public override void TrackerOffsetPoint(DrawAreaControl drawArea, int handle, double brg, double dist)
        {
            if (this.CurrentEntity == null || this.CurrentEntity.Deleted)
            {
                return;
            }

            // Only handle 1 is acted on. The new point is traversed from point 1 and written to
            // both handle 1 and handle 3, so the start and the third point coincide.
            if (handle == 1)
            {
                PointD pd = new PointD(this.CurrentEntity.GetPointW(1));
                SurveyMaths.traverse(brg, dist, pd);
                this.TrackerUpdate(drawArea, 1, pd, 0U);
                this.TrackerUpdate(drawArea, 3, pd, 0U);
            }
        }

        public override bool CheckDirectionAndAddGuides(DrawAreaControl drawArea)
        {
            bool result = false;

            if (this.CurrentEntity == null || this.CurrentEntity.Deleted)
            {
                return false;
            }

            PointW actualfrom = CurrentEntity.GetPointW(0);
            PointW actualto = CurrentEntity.GetPointW(1);
            PointW actualtoOffset = CurrentEntity.GetPointW(2);

            // Point 1 is the centre, so it must differ from both the start and point 2.
            if (actualto.IsEqual(actualtoOffset) || actualto.IsEqual(actualfrom))
            {
                return false;
            }

            double brg = 0;
            double dist = 0;

            PointD pdcen = new PointD(actualto);

            // This sets dist to the distance from the start to the centre, which is the radius
            // used for the readout when there is no offset.
            SurveyMaths.polar(actualfrom, actualto, ref brg, ref dist);

            if (DrawnEntity == null)
            {
                DrawnEntity = new DrawTools.Draw2PointArc(drawArea, CurrentEntity.GetPointD(Tool.ARC_FROM), CurrentEntity.GetPointD(Tool.ARC_TO), pdcen);
                DrawnEntity.AddNewGuideObject();
            }

            DrawnEntity.MoveHandleTo(CurrentEntity.GetPointD(Tool.ARC_FROM), 1);

            if (SurveyMaths.iszero(drawArea.DgsMng.GetOffset()))
            {
                // Putting the end handle on the start closes the arc into a full circle.
                DrawnEntity.MoveHandleTo(CurrentEntity.GetPointD(Tool.ARC_FROM), 3);
            }
            else
            {
                PointD pdto = new PointD(pdcen);
                // This gives the bearing from the centre to the start, with the radius in dist.
                // ArcReversed decides whether the offset is added or subtracted before the end
                // handle is walked out from the centre. For example, radius 5 and offset 1 on an
                // unreversed circle give 4 and a readout of 8.
                SurveyMaths.polar(CurrentEntity.GetPointD(Tool.ARC_FROM), pdto, ref brg, ref dist);

                if (ArcReversed)
                {
                    dist += drawArea.DgsMng.GetOffset();
                }
                else
                {
                    dist -= drawArea.DgsMng.GetOffset();
                }

                SurveyMaths.traverse(brg, dist, pdto);
                DrawnEntity.MoveHandleTo(pdto, 3);
            }

            DistanceReadout = dist * 2;

            drawArea.GuideMng.AddOrUpdateEntity(this.DrawnEntity);
            result = true;
            return result;
        }

        public override void TrackerUpdate(DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno)
        {
            int inde = handle;

            // With no click position, the snapped point's own coordinates are used. Nothing
            // happens if there is no snap number or no matching DrawPoint.
            if (clickPoint == null)
            {
                if (snapptno == 0)
                    return;

                Entity ent = drawArea.LayerMng.FindEntity(snapptno, typeof(DrawPoint));
                if (ent == null)
                    return;

                clickPoint = new PointD(ent.GetPointD(Tool.POINT));
            }

            if (this.CurrentEntity == null || this.CurrentEntity.Deleted)
            {
                this.DestroyCurrentEntity();
                // All three points start at the click, and later handle moves place them one by
                // one.
                this.CurrentEntity = new Draw2PointArc(drawArea, clickPoint, clickPoint, clickPoint);
                this.CurrentEntity.LayerID = -1;
            }
            if (inde > -1)
            {
                // Handles count from 1 while stored point numbers count from 0. The number set
                // here may be overwritten below by the selection branch or the NEWPOINT branch.
                this.CurrentEntity.SetPointNo(inde- 1, snapptno);
                this.CurrentEntity.MoveHandleTo(clickPoint, inde);

                if (snapptno > 0 && snapptno != this.App.PgmSet.NEWPOINT)
                {
                    Entity ent = drawArea.LayerMng.FindEntity(snapptno, typeof(DrawPoint));
                    
                    if (ent != null)
                    {
                        drawArea.LayerMng.SelectObject(ent);
                        this.CurrentEntity.SetPointNo(inde - 1, snapptno);
                    }
                }
                else if (this.App.PgmSet.AllowNewPoint)
                {
                    this.CurrentEntity.SetPointNo(handle - 1, this.App.PgmSet.NEWPOINT);
                }

                // Prompts for the next new point number whenever the point just placed will be
                // numbered as new.
                if ((this.App.PgmSet.AllowNewPoint && snapptno == 0) || snapptno == this.App.PgmSet.NEWPOINT)
                {
                    Tool.DisplayStatusMessage(drawArea, "Help.Next.New.Point.No");
                }
            }
        }
    }
}
