/*
 * Measures a point's perpendicular offset from the line through two other points and draws guides
 * for it. CheckDirectionAndAddGuides takes the first two valid points as the line and the third as
 * the offset point, and gets the offset and the distances along the line from
 * GeometryTools.PerpendicularOffset. It draws two labelled lines: one along the line to the
 * intercept, and one from the intercept to the offset point. It also sets the DGS offset readout
 * and, when dataout is given, writes formatted distances into indexes 3 to 5. TrackerReset clears
 * the guides.
 */
using System;
using JaltaRa;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TrackerQueryPointOffset : TrackerLine
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TrackerQueryPointOffset()
            : base()
        {
        }

        /// <summary>
        /// Construct a tracker for dashed lines
        /// </summary>
        /// <param name="dashed">true if a dashed line is required</param>
        public TrackerQueryPointOffset(bool dashed)
            : base(dashed)
        {
        }

        /// <summary>
        /// Take the first two points as the line and the third point as the point offset from the line.
        /// </summary>
        /// <param name="drawArea">DrawAreaControl object the tracker is attached to.</param>
        /// <param name="ptnos">the three points array</param>
        /// <param name="dataout">formatted output string</param>
        /// <param name="stringLayerId">the string layer Id</param>
        /// <returns>true unless the points are not valid</returns>
        public override bool CheckDirectionAndAddGuides(DrawAreaControl drawArea, uint[] ptnos, string[] dataout, long stringLayerId, bool showFeet = false, bool showLinks = false)
        {
            App = drawArea.GetApp();
            // A non-null dataout marks a command call and must hold at least six entries for the
            // writes below.
            bool bIsCommandTracker = dataout != null;

            File_MCD.MCfilept[] clickfp = drawArea.mcd.GetFilePointsValidOnly(ptnos);
            // Only a null result returns false here.
            if (clickfp == null)
            {
                return false;
            }

            // Any exception thrown while computing or drawing is caught and ignored, and the
            // method still returns true.
            try
            {
                // DrawnEntity is left set after drawing, so while it is non-null later calls add
                // no further guides.
                if (DrawnEntity == null)
                {
                    if (bIsCommandTracker || App.IsDGS)
                    {

                        double Bearing = 0;
                        double SourceDistance = 0;
                        // The bearing between the two line points seeds Bearing, which
                        // PerpendicularOffset then receives by reference.
                        JaltaRa.SurveyMaths.polar(clickfp[1].GetPointD(),
                            clickfp[0].GetPointD(), ref Bearing, ref SourceDistance);

                        double distA = 0, distB = 0, distA_Partial = 0, offset;

                        offset = GeometryTools.PerpendicularOffset(clickfp[2], clickfp[0], clickfp[1], ref distA, ref distB, ref Bearing);
                        // distA_Partial is distB minus distA. With distA = 12 and distB = 20 it is
                        // 8, chainIndex stays 0 and the first guide starts at the first line
                        // point. With distB = 10 it is -2, and the guide starts at the second
                        // point.
                        distA_Partial = distB - distA;

                        PointD srcPD = new PointD(clickfp[0].GetPointD());
                        // srcPD is the intercept: the first line point traversed by distA along
                        // Bearing.
                        SurveyMaths.traverse(Bearing, distA, srcPD);

                        // bOffset is the bearing from the offset point to the intercept, used to
                        // lay out the offset guide from srcPD.
                        double bOffset = SurveyMaths.bearing(clickfp[2].GetPointD(), srcPD);
                        int chainIndex = ((distA_Partial < 0) ? 1 : 0);

                        // draw the line from start of chain to intercept
                        PointD[] ptDarr = TrackerBase.SplitLineForText(SurveyMaths.bearing(clickfp[chainIndex].GetPointD(), srcPD), distA, srcPD);
                        DrawnEntity = new DrawLine(drawArea, ptDarr[0], ptDarr[1]);
                        DrawnEntity.AddNewGuideObject();
                        DrawnEntity = new DrawLine(drawArea, ptDarr[2], ptDarr[3]);
                        DrawnEntity.AddNewGuideObject();
                        DrawnEntity = new DrawText(drawArea, clickfp[chainIndex].GetPointD().MidPoint(srcPD), Utility.TrimLabelText(App.PgmSet.DistanceText(Math.Abs(distA)), App.PgmSet.DecimalPointCharacter), 8.0F);
                        DrawnEntity.AddNewGuideObject();

                        // draw the line now at offset from the intercept to the point offset
                        ptDarr = TrackerBase.SplitLineForText(bOffset, offset, srcPD);
                        // The second pair of segments runs between the intercept and the offset
                        // point, labelled with the unsigned offset at their midpoint.
                        DrawnEntity = new DrawLine(drawArea, ptDarr[0], ptDarr[1]);
                        DrawnEntity.AddNewGuideObject();
                        DrawnEntity = new DrawLine(drawArea, ptDarr[2], ptDarr[3]);
                        DrawnEntity.AddNewGuideObject();
                        DrawnEntity = new DrawText(drawArea, clickfp[2].GetPointD().MidPoint(srcPD), Utility.TrimLabelText(App.PgmSet.DistanceText(Math.Abs(offset)), App.PgmSet.DecimalPointCharacter), 8.0F);
                        DrawnEntity.AddNewGuideObject();
                        // The DGS readout gets the unsigned offset whether or not dataout is
                        // given.
                        drawArea.DgsMng.DGSReadoutQDX = Math.Abs(offset);

                        if (bIsCommandTracker)
                        {
                            dataout[3] = GetFormattedDistance(offset, showFeet, showLinks);
                        }

                        Layer pL = null;
                        // A layer id of -1 skips the lookup and reports plain distances, as a
                        // missing or non-internal layer does.
                        if (stringLayerId != -1)
                        {
                            pL = drawArea.LayerMng.GetLayerByID(stringLayerId);
                        }
                        if (pL == null || !pL.LayerInternal)
                        {
                            if (bIsCommandTracker)
                            {
                                dataout[4] = GetFormattedDistance(distA, showFeet, showLinks);
                                dataout[5] = GetFormattedDistance(distA_Partial, showFeet, showLinks);
                            }
                        }
                        else
                        {
                            // For an internal layer, d1 and d2 are the string end distances of the
                            // two line points. at adds distA to d1 when d1 is smaller, else
                            // distA_Partial to d2, and dataout[5] shows dt minus at. With d1 = 5,
                            // d2 = 25 and distA = 12, at is 17.
                            double d1 = pL.DistanceToNearestEnd(ptnos[0]);
                            double d2 = pL.DistanceToNearestEnd(ptnos[1]);
                            double dt = pL.DistanceToNearestEnd(0);
                            double at = 0;

                            if (d1 < d2)
                            {
                                at = distA + d1;
                            }
                            else
                            {
                                at = distA_Partial + d2;
                            }

                            if (bIsCommandTracker)
                            {
                                string tcA = App.PgmSet.DistanceText(distA);
                                string tcB = App.PgmSet.DistanceText(distA_Partial);
                                dataout[4] = tcA + " : " + App.PgmSet.DistanceText(at);
                                dataout[5] = tcB + " : " + App.PgmSet.DistanceText(dt - at);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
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
