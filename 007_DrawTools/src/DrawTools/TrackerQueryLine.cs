/*
 * Draws a query line between the first two valid points as guide entities: two line segments, with
 * the distance between the points shown as text at their midpoint. The split of the line comes
 * from SplitLineForText, using the bearing and distance of the points. TrackerReset clears these
 * guides.
 */
using DrawTools;
using File_MCD;
using JaltaRa;


namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class TrackerQueryLine : TrackerLine
    {
        public TrackerQueryLine()
        {
        }
        public TrackerQueryLine(bool dashed) : base(dashed)
        {
        }


        public override bool CheckDirectionAndAddGuides(DrawAreaControl drawArea, uint[] ptnos, string[] dataout,
                                                        long stringLayerId, bool showFeet = false, bool showLinks = false)
        {
            DrawTools.App.AppManager App = drawArea.GetApp();
            MCfilept[] pt = drawArea.mcd.GetFilePointsValidOnly(ptnos);
            // Fewer than two valid points returns false and draws nothing.
            if (pt == null || pt.Length < 2 || pt[0] == null || pt[1] == null)
            {
                return false;
            }

            bool isDgs = App.IsDGS;
            // DrawnEntity is cleared at the end of every call, so each successful call adds a new
            // set of guides.
            if (DrawnEntity == null)
            {
                double dist = SurveyMaths.distance(pt[0].GetPointD(), pt[1].GetPointD());
                PointD pt3BL = pt[0].GetPointD();
                // The bearing is taken from the second point back to the first, and the split
                // starts at the first point; elements 0–1 and 2–3 are used as the two segment
                // ends.
                PointD[] newPoints = SplitLineForText(SurveyMaths.bearing(pt[1].GetPointD(), pt3BL), dist, pt3BL);

                DrawnEntity = new DrawLine(drawArea, newPoints[0], newPoints[1]);
                DrawnEntity.AddNewGuideObject();

                DrawnEntity = new DrawLine(drawArea, newPoints[2], newPoints[3]);
                DrawnEntity.AddNewGuideObject();

                // The label is the distance formatted by the program settings, trimmed using the
                // decimal point character, at size 8.
                DrawnEntity = new DrawText(drawArea, pt[0].GetPointD().MidPoint(pt[1].GetPointD()),
                                                     Utility.TrimLabelText(App.PgmSet.DistanceText(dist), App.PgmSet.DecimalPointCharacter), 8f);
                DrawnEntity.AddNewGuideObject();
            }
            DrawnEntity = null;
            return true;
        }
        public override void TrackerReset(DrawAreaControl drawArea)
        {
            // Guides are cleared before the base reset runs.
            TrackerClearGuideEntities(drawArea);
            base.TrackerReset(drawArea);
        }
    }
}
