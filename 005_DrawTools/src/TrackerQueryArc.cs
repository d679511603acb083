/*
 * Measures the arc held in CurrentEntity. It looks up the arc's from, centre and to point numbers
 * among the valid file points and rebuilds the arc from them. In DGS mode it publishes the chord
 * bearing, the radius (or the diameter for a circle) and the centre coordinates, and posts back a
 * name for the arc or circle. If no guide has been drawn yet, it adds a radius dimension at the
 * centre: two line guides and a text guide with the formatted radius. TrackerReset clears the
 * guides before the base reset.
 */
using File_MCD;
using JaltaRa;
using Base.Drawing;
using DrawTools.Tools.SelectionCapture;
using Base.Tools.SelectionCapture;
using System;
using DrawTools.App;

namespace DrawTools
    {
    public class TrackerQueryArc : TrackerLine
        {

        public TrackerQueryArc()
            {
            }

        public TrackerQueryArc(bool dashed): base(dashed)
			{
			}

        public override bool CheckDirectionAndAddGuides(DrawAreaControl drawArea)
            {
	        if (CurrentEntity == null)
		        return false;
	        // A direct cast, so CurrentEntity must be a Draw2PointArc.
	        Draw2PointArc arc = (Draw2PointArc) CurrentEntity;

	        var app = drawArea.GetApp();

	        UInt32 from_pt = arc.GetPointNo(Tool.ARC_FROM);
	        UInt32 cen_pt = arc.GetPointNo(Tool.ARC_CENTRE);
	        UInt32 to_pt = arc.GetPointNo(Tool.ARC_TO);

	        // The numbers are requested as from, to, centre, and the code below uses pts[0],
	        // pts[1] and pts[2] in that order.
	        MCfilept[] pts = drawArea.mcd.GetFilePointsValidOnly(new UInt32[] { from_pt, to_pt, cen_pt });
	        if (pts == null)
		        return false;

	        ArcD _arc = new ArcD(pts[0].GetPointD(), pts[1].GetPointD(), pts[2].GetPointD());
	        double dRadius = _arc.ArcRadius;

	        if (app.IsDGS)
            {
		        drawArea.DgsMng.DGSReadoutQB = _arc.ChordBearing;
		        // A circle reports its diameter: a circle of radius 5 gives 10, while an arc of
		        // radius 5 gives 5.
		        drawArea.DgsMng.DGSReadoutQD = (_arc.IsCircle ? dRadius * 2 : dRadius);
                // The centre height is passed only if it is valid against NULLHeightWorld;
                // otherwise 0 is used.
                drawArea.DgsMng.SetReadoutQDXYZ(pts[2].GetPointD(), pts[2].IsHeightValid(app.PgmSet.NULLHeightWorld) ? pts[2].height :0f);
                drawArea.PostBackMng.Add(new string[] { _arc.IsCircle ? "Last.Circle" : "Last.Arc", TextXML.CreateName(from_pt, to_pt, cen_pt) }, true);
		    }

	        if (DrawnEntity == null)
		        {
                JaltaRa.PointD pto1 = new JaltaRa.PointD(pts[2].GetPointD());
                JaltaRa.PointD pto2 = new JaltaRa.PointD(pts[2].GetPointD());
                // The bearing runs from the chord midpoint to the centre; traverse then shifts
                // pto2 in place half a radius past the centre along it, to place the label.
                double dBearing = SurveyMaths.bearing(new JaltaRa.PointD(pts[0].GetPointD().MidPoint(pts[1].GetPointD())), pto1);
                SurveyMaths.traverse(dBearing, dRadius / 2, pto2);

                JaltaRa.PointD[] points = TrackerBase.SplitLineForText(dBearing, dRadius, pts[2].GetPointD());
                // DrawnEntity is reassigned for each guide, so only the text is kept; because it
                // is then non-null, later calls don't add the guides again.
                DrawnEntity = new DrawLine(drawArea, points[0], points[1]);
		        DrawnEntity.AddNewGuideObject();
                DrawnEntity = new DrawLine(drawArea, points[2], points[3]);
                DrawnEntity.AddNewGuideObject();
		        DrawnEntity = new DrawText(drawArea, pto2, Utility.TrimLabelText(app.PgmSet.DistanceText(dRadius), app.PgmSet.DecimalPointCharacter), 8.0f);
		        DrawnEntity.AddNewGuideObject();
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
