using JaltaRa;
using Base.Drawing;


namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TrackerQueryArc : TrackerLine
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TrackerQueryArc()
            : base()
        {
        }

        /// <summary>
        /// Construct a tracker for dashed lines
        /// </summary>
        /// <param name="dashed">true if a dashed line is required</param>
        public TrackerQueryArc(bool dashed)
            : base(dashed)
        {
        }

        /// <summary>
        /// Read the selected arc, update the DGS readout and draw the radius guide.
        /// </summary>
        /// <param name="drawArea">DrawAreaControl object the tracker is attached to.</param>
        /// <returns>true if no errors</returns>
        public override bool CheckDirectionAndAddGuides(DrawAreaControl drawArea)
        {
            // A selected arc must already be in CurrentEntity; the cast below assumes it is a
            // Draw2PointArc.
            if (CurrentEntity == null)
            {
                return false;
            }

            DrawTools.App.AppManager app = drawArea.GetApp();

            Draw2PointArc currArc = (Draw2PointArc)CurrentEntity;
            uint fnF = currArc.GetPointNo(Tool.ARC_FROM);
            uint fnC = currArc.GetPointNo(Tool.ARC_CENTRE);
            uint fnT = currArc.GetPointNo(Tool.ARC_TO);
            // The order is from, to, centre, and ArcD below expects the points in that order.
            File_MCD.MCfilept[] fpA = drawArea.mcd.GetFilePointsValidOnly(new uint[] { fnF, fnT, fnC });
            if (fpA == null)
            {
                return false;
            }

            ArcD mArc = new ArcD(fpA[0].GetPointD(), fpA[1].GetPointD(), fpA[2].GetPointD());

            double arcGPS2CGradius = mArc.ArcRadius;

            if (app.IsDGS)
            {
                drawArea.DgsMng.DGSReadoutQB = mArc.ChordBearing;
                // A full circle reports its diameter; an arc reports its radius.
                drawArea.DgsMng.DGSReadoutQD = mArc.IsCircle
                    ? arcGPS2CGradius * 2   // diameter for full circle
                    : arcGPS2CGradius;
                // QXYZ = centre point Z
                drawArea.DgsMng.SetReadoutQDXYZ(fpA[2].GetPointD(), fpA[2].IsHeightValid(app.PgmSet.NULLHeightWorld) ? fpA[2].height : 0);

                drawArea.PostBackMng.Add(new string[] { mArc.IsCircle ? "Last.Circle" : "Last.Arc", File_MCD.TextXML.CreateName(new uint[] { fnF, fnT, fnC }) }, true);
            }

            if (DrawnEntity == null)
            {
                PointD uc = new PointD(fpA[2].GetPointD());
                PointD ru = new PointD(fpA[2].GetPointD());
                // The radius guide points from the chord midpoint through the centre. The label
                // sits half a radius out from the centre; for a radius of 10 it is 5 units along
                // that bearing.
                double rb = SurveyMaths.bearing(new PointD(fpA[0].GetPointD().MidPoint(fpA[1].GetPointD())), uc);
                SurveyMaths.traverse(rb, arcGPS2CGradius / 2, ru);
                PointD[] ptDarr = TrackerBase.SplitLineForText(rb, arcGPS2CGradius, fpA[2].GetPointD());
                DrawnEntity = new DrawLine(drawArea, ptDarr[0], ptDarr[1]);
                DrawnEntity.AddNewGuideObject();
                DrawnEntity = new DrawLine(drawArea, ptDarr[2], ptDarr[3]);
                DrawnEntity.AddNewGuideObject();
                DrawnEntity = new DrawText(drawArea, ru, Utility.TrimLabelText(app.PgmSet.DistanceText(arcGPS2CGradius), app.PgmSet.DecimalPointCharacter), 8f);
                DrawnEntity.AddNewGuideObject();
            }
            return true;
        }

        /// <summary>
        /// Clear the guide entities and reset the tracker.
        /// </summary>
        /// <param name="drawArea"></param>
        public override void TrackerReset(DrawAreaControl drawArea)
        {
            TrackerClearGuideEntities(drawArea);
            base.TrackerReset(drawArea);
        }

    }
}
