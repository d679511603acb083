/*
 * Shows a live guide for an arc picked through three points. TrackerUpdate builds a Draw3PointArc
 * from the clicks and stores a snapped or new point number for each handle.
 * CheckDirectionAndAddGuides then fits a circle through the three points and orders the ends. It
 * drives a separate Draw2PointArc guide whose handles are start, centre and end, pulling them
 * toward or away from the centre by the current offset. With DrawArcAsCircle set, the end handle
 * goes back onto the start radial, so the guide draws a full circle and the readout is its
 * diameter.
 */
using System.Linq;
using System.Runtime.InteropServices;
using JaltaRa;

namespace DrawTools
{
    [ComVisible(false)]
    public class TrackerArc3Point : TrackerBase
    {
        /// <summary>
        /// When true, the guide's end handle sits on the same radial as its start, which closes the
        /// guide into a full circle instead of the picked arc.
        /// </summary>
        public bool DrawArcAsCircle = false;

        public TrackerArc3Point()
        {
        }

        public TrackerArc3Point(bool circle)
        {
            this.DrawArcAsCircle = circle;
        }

        public override bool CheckDirectionAndAddGuides(DrawAreaControl drawArea)
        {
            if (this.CurrentEntity == null)
            {
                return false;
            }

            PointW ws = this.CurrentEntity.GetPointW(0);
            PointW wct = this.CurrentEntity.GetPointW(1);
            PointW wtg = this.CurrentEntity.GetPointW(2);

            // centre needs three distinct points, so if point 1 matches either other point no
            // circle is fitted and no guide is drawn.
            if (wct.IsEqual(wtg) || wct.IsEqual(ws))
            {
                return false;
            }

            double e = 0;
            double n = 0;
            double radius = 0;

            SurveyMaths.centre(ws.e, ws.n, wct.e, wct.n, wtg.e, wtg.n, ref e, ref n, ref radius);
            
            PointW wcen = new PointW(e, n);
            PointD pdcen = new PointD(wcen);

            double sE = 0;
            double sN = 0;
            double stE = 0;
            double gE = 0;

            // These give the bearings from the centre to points 0, 2 and 1. Every distance output
            // lands in sN, so afterwards sN holds the distance from the centre to point 1, which
            // is the radius.
            SurveyMaths.polar(ws.e - wcen.e, ws.n - wcen.n, ref sE, ref sN);
            SurveyMaths.polar(wtg.e - wcen.e, wtg.n - wcen.n, ref stE, ref sN);
            SurveyMaths.polar(wct.e - wcen.e, wct.n - wcen.n, ref gE, ref sN);

            int from = 0;

            int tog = 2;

            this.ArcReversed = false;

            // A zero from included_angle for these bearings swaps the ends, so the guide runs from
            // point 2 to point 0. ArcReversed records the swap and sets the sign of the offset
            // below.
            if (SurveyMaths.included_angle(sE, stE, gE) == 0)
            {
                from = 2;
                tog = 0;
                this.ArcReversed = true;
            }

            if (DrawnEntity == null)
            {
                // The guide is built once and reused on later calls; after that only its handles
                // move.
                DrawnEntity = new DrawTools.Draw2PointArc(drawArea, CurrentEntity.GetPointD(from), CurrentEntity.GetPointD(tog), pdcen);
                DrawnEntity.AddNewGuideObject();
            }
            DrawnEntity.MoveHandleTo(CurrentEntity.GetPointD(from), 1);
            DrawnEntity.MoveHandleTo(pdcen, 2);

            double perpDist = drawArea.DgsMng.GetOffset();

            if (this.DrawArcAsCircle)
            {
                // With no offset, sN still holds the radius from the polar calls above, so the
                // readout below is the plain diameter.
                if (SurveyMaths.iszero(perpDist))
                {
                    DrawnEntity.MoveHandleTo(CurrentEntity.GetPointD(from), 3);
                }
                else
                {
                    PointD pdto = new PointD(pdcen);
                    // This puts the bearing from the centre to the start in sE and the radius in
                    // sN, and traverse then walks that bearing from a copy of the centre. For
                    // example, radius 10 and offset 2 on an unreversed arc give 8, so handle 3
                    // lands 8 from the centre and the readout is 16.
                    SurveyMaths.polar(CurrentEntity.GetPointD(from), pdto, ref sE, ref sN);

                    if (this.ArcReversed)
                    {
                        sN += perpDist;
                    }
                    else
                    {
                        sN -= perpDist;
                    }

                    SurveyMaths.traverse(sE, sN, pdto);
                    DrawnEntity.MoveHandleTo(pdto, 3);
                }

                DistanceReadout = sN * 2;
            }
            else
            {
                if (SurveyMaths.iszero(perpDist))
                {
                    DrawnEntity.MoveHandleTo(CurrentEntity.GetPointD(tog), 3);
                    double d = 0;
                    // The bearing between the two ordered ends is reported as BearingReadout, and
                    // the distance is discarded.
                    SurveyMaths.polar(CurrentEntity.GetPointD(from), CurrentEntity.GetPointD(tog), ref this.BearingReadout, ref d);
                }
                else
                {
                    // Each end is projected from the centre along its own radial to the adjusted
                    // radius, so the guide stays concentric with the picked arc.
                    PointD pdfrom = new PointD(pdcen);
                    SurveyMaths.polar(CurrentEntity.GetPointD(from), pdfrom, ref sE, ref sN);

                    PointD pdto = new PointD(pdcen);
                    SurveyMaths.polar(CurrentEntity.GetPointD(tog), pdto, ref stE, ref sN);

                    if (this.ArcReversed)
                    {
                        sN += drawArea.DgsMng.GetOffset();
                    }
                    else
                    {
                        sN -= drawArea.DgsMng.GetOffset();
                    }

                    SurveyMaths.traverse(sE, sN, pdfrom);
                    SurveyMaths.traverse(stE, sN, pdto);

                    DrawnEntity.MoveHandleTo(pdfrom, 1);
                    DrawnEntity.MoveHandleTo(pdto, 3);
                }
                
                DistanceReadout = sN * 2;
            }

            this.DrawnEntity.Invalidate();

            TrackerRestoreDrawnGuideEntity(drawArea);

            return true;
        }

        public override void TrackerUpdate(DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno)
        {
            // A missing or deleted arc is replaced by a new Draw3PointArc seeded at the click,
            // with LayerID set to -1.
            if (this.CurrentEntity == null || this.CurrentEntity.Deleted)
            {
                this.CurrentEntity = new Draw3PointArc(drawArea, clickPoint);
                this.CurrentEntity.LayerID = -1;
            }

            this.CurrentEntity.MoveHandleTo(clickPoint, handle);

            switch (handle)
            {
                case 2:
                    // Placing handle 2 sets Delay to 5; handles 1 and 3 change nothing here.
                    this.Delay = 5;
                    break;

                case 1:
                    break;

                case 3:
                    break;
            }

            // Handles count from 1 while point numbers are stored from 0, hence handle - 1. A snap
            // to an existing point number selects that DrawPoint and stores its number; otherwise
            // NEWPOINT is stored when new points are allowed.
            if (snapptno > 0 && snapptno != this.App.PgmSet.NEWPOINT)
            {
                Entity ent = drawArea.LayerMng.FindEntity(snapptno, typeof(DrawPoint));

                if (ent != null)
                {
                    drawArea.LayerMng.SelectObject(ent);
                    this.CurrentEntity.SetPointNo(handle - 1, snapptno);
                }
            }
            else if (this.App.PgmSet.AllowNewPoint)
            {
                this.CurrentEntity.SetPointNo(handle - 1, this.App.PgmSet.NEWPOINT);
            }
        }
    }
}
