/*
 * Finds the perpendicular offset of pts[2] from the line through pts[0] and pts[1]. polar gives
 * the line bearing, and PerpendicularOffset returns the offset and the distances along the line.
 * The foot pto1 is reached by traversing from pts[0] by the distance from start. Two dimensions
 * are drawn: the along-line distance to the foot and the offset from the foot to pts[2]. The
 * absolute offset goes to the DGS readout, and text goes to dataout[3..5]. Any exception is
 * swallowed and true is still returned. DrawnEntity is not cleared here, so the guides are drawn
 * once until reset.
 */
using File_MCD;
using JaltaRa;
using Base.Drawing;
using DrawTools.Tools.SelectionCapture;
using Base.Tools.SelectionCapture;
using System;

namespace DrawTools
    {
    public class TrackerQueryPointOffset : TrackerLine
        {
        public TrackerQueryPointOffset()
            {
            }

        public TrackerQueryPointOffset(bool dashed): base(dashed)
			{
			}

        public override bool CheckDirectionAndAddGuides(DrawAreaControl drawArea,
                                UInt32[] ptnos, string[] dataout,
                                Int64 stringLayerId, bool showFeet = false, bool showLinks = false)
            {
            App = drawArea.GetApp();

            bool bDataout = dataout != null;

	        MCfilept[] pts = drawArea.mcd.GetFilePointsValidOnly(ptnos);
	        if (pts == null)
		        return false;

	        try
                {
	        if (DrawnEntity == null && (bDataout || App.IsDGS))
		        {
		        double doBearing = 0.0;
		        double doTangentLength = 0.0;
                double doArcLengthFromStart = 0;
                double doArcLengthToEnd = 0;
                double arc_length = 0;

                // doBearing comes from polar on the two line points and is then passed by ref to
                // PerpendicularOffset.
                SurveyMaths.polar(pts[1].GetPointD(), pts[0].GetPointD(), ref doBearing, ref doTangentLength);
                Double stretch = GeometryTools.PerpendicularOffset(pts[2], pts[0], pts[1],
                        ref doArcLengthFromStart, ref doArcLengthToEnd,
                        ref doBearing);//Perpendicular offset
		        // The signed span between the two distances: for 10 to the end and 4 from the
		        // start it is 6.
		        arc_length = doArcLengthToEnd - doArcLengthFromStart;

		        PointD pto1 = new PointD(pts[0].GetPointD());
		        SurveyMaths.traverse(doBearing, doArcLengthFromStart, pto1);
		        double doArcBearing = SurveyMaths.bearing(pts[2].GetPointD(), pto1);

		        // A negative span measures the along-line label from pts[1] instead of pts[0].
		        int invertTanPoint = (arc_length < 0) ? 1 : 0;
                JaltaRa.PointD[] points = TrackerBase.SplitLineForText(SurveyMaths.bearing(pts[invertTanPoint].GetPointD(), pto1),
                                                                        doArcLengthFromStart, pto1);
				DrawnEntity = new DrawLine(drawArea, points[0], points[1]);
		        DrawnEntity.AddNewGuideObject();
		        DrawnEntity = new DrawLine(drawArea, points[2], points[3]);
		        DrawnEntity.AddNewGuideObject();
		        DrawnEntity = new DrawText(drawArea, pts[invertTanPoint].GetPointD().MidPoint(pto1), 
                        Utility.TrimLabelText(App.PgmSet.DistanceText(Math.Abs(doArcLengthFromStart)), App.PgmSet.DecimalPointCharacter), 8.0f);
		        DrawnEntity.AddNewGuideObject();

                points = TrackerBase.SplitLineForText(doArcBearing, stretch, pto1);
                DrawnEntity = new DrawLine(drawArea, points[0], points[1]);
                DrawnEntity.AddNewGuideObject();
                DrawnEntity = new DrawLine(drawArea, points[2], points[3]);
                DrawnEntity.AddNewGuideObject();
                DrawnEntity = new DrawText(drawArea, pts[2].GetPointD().MidPoint(pto1), 
                        Utility.TrimLabelText(App.PgmSet.DistanceText(Math.Abs(stretch)), App.PgmSet.DecimalPointCharacter), 8.0f);
                DrawnEntity.AddNewGuideObject();
                // The readout is set whether or not DGS mode is on.
                drawArea.DgsMng.DGSReadoutQDX = Math.Abs(stretch);

		        // A non-null dataout needs at least six elements, because indices 3 to 5 are
		        // written.
		        if (bDataout)
			        dataout[3] = GetFormattedDistance(stretch, showFeet, showLinks);

		        Layer layer = null;
                // -1 means no string layer, which takes the plain-distance branch.
                if (stringLayerId != -1)
			        layer = drawArea.LayerMng.GetLayerByID(stringLayerId);

		        if (layer == null || !layer.LayerInternal)
                    {
			        if (bDataout)
                        {
				        dataout[4] = GetFormattedDistance(doArcLengthFromStart, showFeet, showLinks);
				        dataout[5] = GetFormattedDistance(arc_length, showFeet, showLinks);
				        }
			        }
		        else
                    {
			        // l2 adds the length on the side of the nearer clicked point's end, and the
			        // second field shows the rest, l1 - l2.
			        double l3 = layer.DistanceToNearestEnd(ptnos[0]), l4 = layer.DistanceToNearestEnd(ptnos[1]), l1 = layer.DistanceToNearestEnd(0);
			        double l2 = 0;

			        if (l3 < l4)
				        l2 = doArcLengthFromStart + l3;
			        else
				        l2 = arc_length + l4;

			        if (bDataout)
                        {
			            string sf = App.PgmSet.DistanceText(doArcLengthFromStart);
			            string st = App.PgmSet.DistanceText(arc_length);

				        dataout[4] = sf + " : " + App.PgmSet.DistanceText(l2);
				        dataout[5] = st + " : " + App.PgmSet.DistanceText(l1 - l2);
				        }
			        }
		        }
	        } catch
                {
                }
	        return true;
	        }

        public override void TrackerReset(DrawAreaControl drawArea)
            {
            TrackerClearGuideEntities(drawArea);
            base.TrackerReset(drawArea);
            }
    }
    }
