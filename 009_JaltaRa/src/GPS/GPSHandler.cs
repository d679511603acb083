/*
 * Static helpers shared by the NMEA sentence classes. They turn field text into numbers with a
 * fixed en-US format, convert latitude and longitude from degrees and decimal minutes to signed
 * decimal degrees, and classify a raw sentence by its prefix. Bad input gives a default value (0,
 * false or Unknown) instead of an exception, so GPGLL, GPGSV and PGRME can parse fields without
 * their own checks.
 */
using System;
using System.Globalization;


namespace JaltaRa.GPS
{
    public class GPSHandler : object
    {
        /// <summary>
        /// User overrides are turned off, so the decimal separator stays '.' whatever the device
        /// culture, and "4916.45" is never misread.
        /// </summary>
        internal static NumberFormatInfo numberFormat_EnUS = new CultureInfo("en-US", false).NumberFormat;

        /// <summary>
        /// Converts GPS geodetic degrees and decimal minutes
        /// to decimal degrees
        /// </summary>
        internal static double GPSToDecimalDegrees(string DM, string Dir)
        {
            // Handles both ddmm.mm and dddmm.mm, because the degrees are whatever comes before the
            // two minute digits. For example, "4916.45" with N gives 49 + 16.45/60 = 49.274167,
            // and "12311.12" with W gives -(123 + 11.12/60) = -123.185333.
            try
            {
                if (String.IsNullOrEmpty(DM) || String.IsNullOrEmpty(Dir))
                {
                    return 0;
                }

                DM.Substring(DM.IndexOf("."));
                // Despite its name, this holds the fractional minutes (the point and what follows
                // it), which are added to the whole minutes before dividing by 60.
                double seconds = double.Parse(DM.Substring(DM.IndexOf(".")), numberFormat_EnUS);
                DM.Substring(DM.IndexOf(".") - 2, 2);
                double Mins = double.Parse(DM.Substring(DM.IndexOf(".") - 2, 2), numberFormat_EnUS);
                DM.Substring(0, DM.IndexOf(".") - 2);
                double degs = double.Parse(DM.Substring(0, DM.IndexOf(".") - 2), numberFormat_EnUS);

                if (Dir == "S" || Dir == "W") // South or West are negative regions
                {
                    degs = ((0 - (degs + ((Mins + seconds) / 60))));
                }
                else
                {
                    degs = degs + ((Mins + seconds) / 60);
                }
                return degs;
            }
            catch
            {
                // Text with no point, or with fewer than two digits before it, makes Substring
                // throw and ends here as 0.
                return 0;
            }
        }

        public GPSHandler()
        {
        }

        /// <summary>
        /// Compares only the start of the text with "$" plus the enum name, so "$GPGLL,4916.45,..."
        /// gives GPGLL.
        /// </summary>
        public static GPSEventType GetEventtype(string strData)
        {
            if (string.IsNullOrEmpty(strData))
            {
                return GPSEventType.Unknown;
            }

            if (strData.StartsWith("$" + GPSEventType.GPGGA.ToString()))
            {
                return GPSEventType.GPGGA;
            }
            else if (strData.StartsWith("$" + GPSEventType.GPGLL.ToString()))
            {
                return GPSEventType.GPGLL;
            }
            else if (strData.StartsWith("$" + GPSEventType.GPGSA.ToString()))
            {
                return GPSEventType.GPGSA;
            }
            else if (strData.StartsWith("$" + GPSEventType.GPGSV.ToString()))
            {
                return GPSEventType.GPGSV;
            }
            else if (strData.StartsWith("$" + GPSEventType.GPRMC.ToString()))
            {
                return GPSEventType.GPRMC;
            }
            else if (strData.StartsWith("$" + GPSEventType.PGRME.ToString()))
            {
                return GPSEventType.PGRME;
            }
            else
            {
                return GPSEventType.Unknown;
            }
        }

        /// <summary>
        /// Result is set to 0 first, so the out value stays 0 for null, empty or unparsable text;
        /// the bool separates those cases from a real 0.
        /// </summary>
        internal static Boolean dblTryParse(string str, out double result)
        {
            result = 0;
            if (!String.IsNullOrEmpty(str))
            {
                try
                {
                    result = Double.Parse(str, numberFormat_EnUS);
                    return true;
                }
                catch
                {
                }
            }
            return false;
        }

        internal static Boolean intTryParse(string str, out int result)
        {
            result = 0;
            if (!String.IsNullOrEmpty(str))
            {
                try
                {
                    result = Int32.Parse(str, numberFormat_EnUS);
                    return true;
                }
                catch
                {
                }
            }
            return false;
        }

        /// <summary>
        /// Returns 0 both for "0" and on failure, and a decimal such as "12.5" also fails. GPGSV
        /// relies on this, because a missing message number becomes 0 and fails its less-than-1
        /// check.
        /// </summary>
        internal static int intTryParse(string str)
        {
            if (!String.IsNullOrEmpty(str))
            {
                try
                {
                    return Int32.Parse(str, numberFormat_EnUS);
                }
                catch
                {
                }
            }
            return 0;
        }

    }
}
