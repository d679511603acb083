/*
 * Finds the perpendicular offset from one point to an arc and draws it. It needs at least four
 * valid file points, which go to PerpendicularOffsetArc; that returns the signed offset, the arc
 * lengths from start and to end, and the foot values. Guides are drawn only when an output array
 * is given or DGS mode is on. They are the offset line with its absolute distance and an arc from
 * the foot to one end. Offset and along-arc distances are written to dataout[4..6]. CurrentEntity
 * and DrawnEntity are cleared at the end, so each call draws afresh.
 */
using System;
using File_MCD;
using JaltaRa;
using Base.Drawing;
using DrawTools.Tools.SelectionCapture;
using Base.Tools.SelectionCapture;
using Base.App;

namespace DrawTools
    {
    public class TrackerQueryArcPointOffset : TrackerLine
        {
        public TrackerQueryArcPointOffset()
            {
            }

        public TrackerQueryArcPointOffset(bool dashed): base(dashed)
			{
			}

        public override bool CheckDirectionAndAddGuides(DrawAreaControl drawArea,
                                UInt32[] ptnos, string[] dataout,
                                Int64 stringLayerId, bool showFeet = false, bool showLinks = false)
            {
        	App = drawArea.GetApp();

	        bool bDataout = dataout != null;

        	MCfilept[] pts = drawArea.mcd.GetFilePointsValidOnly(ptnos);
	        // Fewer than four valid points returns false and draws nothing.
	        if (pts == null || pts.Length < 4)
                {
		        return false;
		        }

        	if (DrawnEntity == null && (bDataout || App.IsDGS))
		        {
		        double doTangentLength = 0.0;
		        double doArcLength = 0.0;
                double doArcLengthFromStart = 0;
                double doArcLengthToEnd = 0;
                Double stretch = GeometryTools.PerpendicularOffsetArc(pts[0], pts[1], pts[2], pts[3], 
                        ref doArcLengthFromStart, ref doArcLengthToEnd,
                        ref doTangentLength, ref doArcLength);//Perpendicular offset

                // Adding pts[3]'s east and north turns the two outputs into the foot point's
                // coordinates, which are used as pofA below.
                doTangentLength += pts[3].east;
                doArcLength += pts[3].north;

                // When both lengths are positive, the arc guide runs from pts[1] to the foot;
                // otherwise it runs from the foot to pts[2], with pts[3] as the third point in
                // both cases.
                bool rev = doArcLengthFromStart > 0 && doArcLengthToEnd > 0;

                var pofA = new JaltaRa.PointD(doTangentLength, doArcLength);

                JaltaRa.PointD[] points = TrackerBase.SplitLineForText(SurveyMaths.bearing(pts[0].east, pts[0].north, doTangentLength, doArcLength),
                                                                                SurveyMaths.distance(pts[0].east, pts[0].north, doTangentLength, doArcLength), pofA);
		        DrawnEntity = new DrawLine(drawArea, points[0], points[1]);
		        DrawnEntity.AddNewGuideObject();
		        DrawnEntity = new DrawLine(drawArea, points[2], points[3]);
		        DrawnEntity.AddNewGuideObject();
		        DrawnEntity = new DrawText(drawArea, pts[0].GetPointD().MidPoint(pofA), 
		                Utility.TrimLabelText( App.PgmSet.DistanceText(Math.Abs(stretch)), App.PgmSet.DecimalPointCharacter), 8.0f);
		        DrawnEntity.AddNewGuideObject();

                if (rev)
		            CurrentEntity = new Draw2PointArc(drawArea, pts[1].east, pts[1].north, doTangentLength, doArcLength, pts[3].east, pts[3].north);
                else
                    CurrentEntity = new Draw2PointArc(drawArea, doTangentLength, doArcLength, pts[2].east, pts[2].north, pts[3].east, pts[3].north);
                CurrentEntity.AddNewGuideObject();

		        // A non-null dataout needs at least seven elements, because indices 4 to 6 are
		        // written.
		        if (bDataout)
			        dataout[4] = GetFormattedDistance(stretch, showFeet, showLinks);

                Layer layer = drawArea.LayerMng.GetLayerByID(stringLayerId);
		        // With no layer, or one that is not internal, the plain distances from start and
		        // to end are reported.
		        if (layer == null || !layer.LayerInternal)
                    {
			        if (bDataout)
                        {
				        dataout[5] = GetFormattedDistance(doArcLengthFromStart, showFeet, showLinks);
				        dataout[6] = GetFormattedDistance(doArcLengthToEnd, showFeet, showLinks);
				        }
			        }
                else
                    {
			        // clickPointNos comes from the base class. For example, with l3 = 2, l4 = 7
			        // and a length from start of 3, l2 is 5, and with l1 = 20 the second field
			        // shows 15.
			        double l3 = layer.DistanceToNearestEnd(clickPointNos[1]), l4 = layer.DistanceToNearestEnd(clickPointNos[2]), l1 = layer.DistanceToNearestEnd(0);
			        double l2 = 0;

			        if (l3 < l4)
				        l2 = doArcLengthFromStart + l3;
			        else
				        l2 = doArcLengthToEnd + l4;
			        if (bDataout)
                        {
                        string sf = App.PgmSet.DistanceText(doArcLengthFromStart);
                        string st = App.PgmSet.DistanceText(doArcLengthToEnd);

				        dataout[5] = sf + " : " + App.PgmSet.DistanceText(l2);
				        dataout[6] = st + " : " + App.PgmSet.DistanceText(l1 - l2);
				        }
			        }
		        }

	        // Cleared so that the next call computes and draws again rather than skipping the
	        // guides.
	        CurrentEntity = null;
	        DrawnEntity = null;
	        return true;
	        }

        public override void TrackerReset(DrawAreaControl drawArea)
            {
            TrackerClearGuideEntities(drawArea);
            base.TrackerReset(drawArea);
            }
    }
    }
