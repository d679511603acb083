/*
 * Supplies the lathe cut-path tracker's offset by asking the draw area's DgsMng for its calculated
 * offset with true, ignoring the new centre point.
 */
using File_MCD;
using JaltaRa;
using Base.Drawing;

namespace DrawTools
    {
    public class TrackerCutPathLathe : TrackerCutPathBase
        {
        public TrackerCutPathLathe(): base()
            {
            }

        public override double GetCurrentOffset(DrawAreaControl drawArea, PointD newCentrePointD)
            {
            return drawArea.DgsMng.GetCalculatedOffset(true);
            }
        }
    }
