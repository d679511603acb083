/*
 * Measures how far a point lies off an arc and draws guides for it. CheckDirectionAndAddGuides
 * needs at least four valid point numbers and gets the perpendicular offset and the distances
 * along the arc from GeometryTools.PerpendicularOffsetArc. It then draws a labelled line from the
 * first point to the computed intercept and an arc guide through that intercept. When dataout is
 * given, it also writes formatted distances into it. The guides stay until TrackerReset clears
 * them.
 */
using System;
using JaltaRa;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TrackerQueryArcPointOffset : TrackerLine
    {
        public TrackerQueryArcPointOffset()
            : base()
        {
        }
        public TrackerQueryArcPointOffset(bool dashed)
            : base(dashed)
        {
        }
        public override bool CheckDirectionAndAddGuides(DrawAreaControl drawArea, uint[] ptnos, string[] dataout, long stringLayerId, bool showFeet = false, bool showLinks = false)
        {
            App = drawArea.GetApp();
            // A non-null dataout marks a command call. Results are written into it at indexes 4 to
            // 6, so it must hold at least seven entries.
            bool bIsCommandTracker = dataout != null;

            File_MCD.MCfilept[] clickfp = drawArea.mcd.GetFilePointsValidOnly(ptnos);
            // Fewer than four valid points returns false and draws nothing; points after the
            // fourth are not used.
            if (clickfp == null || clickfp.Length < 4)
            {
                return false;
            }

            if (DrawnEntity == null)
            {
                // Guides are drawn only for a command call or when App.IsDGS is set.
                if (bIsCommandTracker || App.IsDGS)
                {
                    double dist = 0;
                    double bearing_offset = 0;
                    double distA = 0, distB = 0;
                    double offset = GeometryTools.PerpendicularOffsetArc(clickfp[0], clickfp[1], clickfp[2], clickfp[3],
                        ref distA, ref distB, ref bearing_offset, ref dist);

                    // The values returned in bearing_offset and dist are shifted by the fourth
                    // point's east and north. From here on they are used as the easting and
                    // northing of the intercept point, traverse.
                    bearing_offset += clickfp[3].east;
                    dist += clickfp[3].north;

                    // When both distances along the arc are positive, the arc guide runs from the
                    // second point to the intercept; otherwise it runs from the intercept to the
                    // third point. The fourth point is the last coordinate pair in both cases.
                    bool getIntercept = (distA > 0 && distB > 0);
                    JaltaRa.PointD traverse = new JaltaRa.PointD(bearing_offset, dist);
                    // SplitLineForText gives two segments, ptDarr[0..1] and ptDarr[2..3], drawn as
                    // separate lines. The unsigned offset label goes at the midpoint of the first
                    // point and the intercept.
                    PointD[] ptDarr = TrackerBase.SplitLineForText(SurveyMaths.bearing(clickfp[0].east, clickfp[0].north, bearing_offset, dist), SurveyMaths.distance(clickfp[0].east, clickfp[0].north, bearing_offset, dist), traverse);
                    DrawnEntity = new DrawLine(drawArea, ptDarr[0], ptDarr[1]);
                    DrawnEntity.AddNewGuideObject();
                    DrawnEntity = new DrawLine(drawArea, ptDarr[2], ptDarr[3]);
                    DrawnEntity.AddNewGuideObject();

                    DrawnEntity = new DrawText(drawArea, clickfp[0].GetPointD().MidPoint(traverse), Utility.TrimLabelText(App.PgmSet.DistanceText(Math.Abs(offset)), App.PgmSet.DecimalPointCharacter), 8.0F);
                    DrawnEntity.AddNewGuideObject();

                    if (getIntercept)
                    {
                        CurrentEntity = new Draw2PointArc(drawArea, clickfp[1].east, clickfp[1].north, bearing_offset, dist, clickfp[3].east, clickfp[3].north);
                    }
                    else
                    {
                        CurrentEntity = new Draw2PointArc(drawArea, bearing_offset, dist, clickfp[2].east, clickfp[2].north, clickfp[3].east, clickfp[3].north);
                    }
                    CurrentEntity.AddNewGuideObject();

                    if (bIsCommandTracker)
                    {
                        dataout[4] = GetFormattedDistance(offset, showFeet, showLinks);
                    }

                    Layer pL = drawArea.LayerMng.GetLayerByID(stringLayerId);
                    // A missing or non-internal layer reports the plain distances. An internal
                    // layer adds chainages measured from the string end, using the base class's
                    // clickPointNos.
                    if (pL == null || !pL.LayerInternal)
                    {
                        if (bIsCommandTracker)
                        {
                            dataout[5] = GetFormattedDistance(distA, showFeet, showLinks);
                            dataout[6] = GetFormattedDistance(distB, showFeet, showLinks);
                        }
                    }
                    else
                    {
                        double d1 = pL.DistanceToNearestEnd(clickPointNos[1]);
                        double d2 = pL.DistanceToNearestEnd(clickPointNos[2]);
                        double dt = pL.DistanceToNearestEnd(0);
                        double at = 0;

                        // at is distA plus the second point's end distance when that one is
                        // smaller, else distB plus the third point's; dataout[6] shows dt - at.
                        // For example, d1 = 10, d2 = 30 and distA = 4 give at = 14, and dt = 50
                        // leaves 36.
                        if (d1 < d2)
                        {
                            at = distA + d1;
                        }
                        else
                        {
                            at = distB + d2;
                        }

                        if (bIsCommandTracker)
                        {
                            string tcA = App.PgmSet.DistanceText(distA);
                            string tcB = App.PgmSet.DistanceText(distB);
                            dataout[5] = tcA + " : " + App.PgmSet.DistanceText(at);
                            dataout[6] = tcB + " : " + App.PgmSet.DistanceText(dt - at);
                        }
                    }
                }
            }

            // Both are cleared after every call, so the next call draws another set of guides.
            // Guides already added remain until TrackerReset.
            this.CurrentEntity = null;
            this.DrawnEntity = null;

            return true;
        }

        /// <summary>
        /// Clear the guide entities and reset the tracker.
        /// </summary>
        /// <param name="drawArea"></param>
        public override void TrackerReset(DrawAreaControl drawArea)
        {
            // Removes the guides added by CheckDirectionAndAddGuides, then runs the base reset.
            TrackerClearGuideEntities(drawArea);
            base.TrackerReset(drawArea);
        }

    }
}
