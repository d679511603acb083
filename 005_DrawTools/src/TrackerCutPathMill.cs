/*
 * Supplies the mill cut-path tracker's offset from the draw area's DgsMng calculated offset,
 * called with true; the new centre point is not used.
 */
using File_MCD;
using JaltaRa;
using Base.Drawing;

namespace DrawTools
    {
    public class TrackerCutPathMill : TrackerCutPathBase
        {
        public TrackerCutPathMill(): base()
            {
            }

        public override double GetCurrentOffset(DrawAreaControl drawArea, PointD newCentrePointD)
            {
            return drawArea.DgsMng.GetCalculatedOffset(true);
            }
        }
    }
