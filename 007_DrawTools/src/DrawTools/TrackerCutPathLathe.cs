using JaltaRa;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TrackerCutPathLathe : TrackerCutPathBase
    {
        public TrackerCutPathLathe()
            : base()
        {
        }

        /// <summary>
        /// Get the offset calculated by the DGS manager.
        /// </summary>
        /// <param name="drawArea">DrawAreaControl object.</param>
        /// <returns>offset value</returns>
        public override double GetCurrentOffset(DrawAreaControl drawArea, JaltaRa.PointD newCentrePointD)
        {
            return drawArea.DgsMng.GetCalculatedOffset(true);
        }

    }
}
