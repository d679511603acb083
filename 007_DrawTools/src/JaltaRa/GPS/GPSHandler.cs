/*
 * Shared parsing helpers for the GPS sentence classes, plus a classifier that tells which NMEA
 * sentence a line holds. All numeric parsing uses a fixed en-US number format, so '.' is read as
 * the decimal separator whatever the machine culture. Every helper returns 0 on empty or bad input
 * instead of throwing.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace JaltaRa.GPS
{
    [ComVisible(false)]
    public class GPSHandler
    {
        #region //- HELPER FUNCTIONS

        /// <summary>
        /// Converts NMEA degrees-and-minutes text to signed decimal degrees. The two digits before
        /// the '.' are whole minutes, everything before them is degrees, and the part from the '.'
        /// onward is the minute fraction. For example, "4807.038","N" gives 48 + (7 + 0.038)/60 =
        /// 48.1173, and "01131.000","W" gives -(11 + 31/60) = -11.5167. Text without a '.' makes
        /// Substring throw, and the method then returns 0.
        /// </summary>
        internal static double GPSToDecimalDegrees(string DM, string Dir)
        {
            try
            {
                if (string.IsNullOrEmpty(DM) || string.IsNullOrEmpty(Dir))
                    return 0;

                string decPlaces = DM.Substring(DM.IndexOf("."));
                double dp = double.Parse(DM.Substring(DM.IndexOf(".")), numberFormat_EnUS);
                string mins = DM.Substring(DM.IndexOf(".") - 2, 2);
                double m = double.Parse(DM.Substring(DM.IndexOf(".") - 2, 2), numberFormat_EnUS);
                string degs = DM.Substring(0, DM.IndexOf(".") - 2);
                double d = double.Parse(DM.Substring(0, DM.IndexOf(".") - 2), numberFormat_EnUS);

                // Only exactly "S" or "W" makes the value negative; any other direction text is
                // treated as north or east.
                if ((Dir == "S") || (Dir == "W"))
                    d = -(d + (m + dp) / 60);
                else
                    d = (d + (m + dp) / 60);

                return d;
            }
            catch
            {
                return 0; // return value is in DD format
            }
            
        }

        /// <summary>
        /// Works like double.TryParse with the en-US format; result is 0 whenever false is
        /// returned.
        /// </summary>
        static internal bool dblTryParse(string str, out double result)
        {
            result = 0;
            if (string.IsNullOrEmpty(str)) return false;
            try
            {
                result = double.Parse(str, numberFormat_EnUS);
                return true;
            }
            catch { }
            return false;
        }

        static internal bool intTryParse(string str, out int result)
        {
            result = 0;
            if (string.IsNullOrEmpty(str)) return false;
            try
            {
                result = int.Parse(str, numberFormat_EnUS);
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Returns 0 for empty or bad text, so a caller cannot tell a real 0 from a failure.
        /// </summary>
        static internal int intTryParse(string str)
        {
            if (string.IsNullOrEmpty(str)) return 0;
            try
            {
                return int.Parse(str, numberFormat_EnUS);
            }
            catch { }
            return 0;
        }

        
        /// <summary>
        /// Passing false ignores any user overrides of the culture, which keeps the separators
        /// fixed.
        /// </summary>
        static internal NumberFormatInfo numberFormat_EnUS = new CultureInfo("en-US", false).NumberFormat;

        #endregion
        //-----------------------------------

        public static GPSEventType GetEventtype(string strData)
        {
            if (string.IsNullOrEmpty(strData)) return GPSEventType.Unknown;

            if (strData.StartsWith("$" + GPSEventType.GPGGA.ToString()))
                return GPSEventType.GPGGA;

            if (strData.StartsWith("$" + GPSEventType.GPGLL.ToString()))
                return GPSEventType.GPGLL;

            if (strData.StartsWith("$" + GPSEventType.GPGSA.ToString()))
                return GPSEventType.GPGSA;

            if (strData.StartsWith("$" + GPSEventType.GPGSV.ToString()))
                return GPSEventType.GPGSV;

            if (strData.StartsWith("$" + GPSEventType.GPRMC.ToString()))
                return GPSEventType.GPRMC;

            if (strData.StartsWith("$" + GPSEventType.PGRME.ToString()))
                return GPSEventType.PGRME;

            return GPSEventType.Unknown;
        }
    }
}
