/*
 * Collects raw NMEA text lines in NMEAStrings, and GetPositionData pulls the first
 * checksum-checked sentence from each, updates one parser object per sentence type and derives a
 * fix status. GPGLL sentences from that pass are also kept in GPGLLArray. ConvertGPSPosition then
 * projects them one by one through ConvertGPSPositionItem into UTM easting and northing on the
 * GRS80 ellipsoid, and averages the results. The projection reads the shared position field, so
 * GetPositionData must run before ConvertGPSPosition for the latest fixes to be used. The
 * remaining classes are plain holders for status, position, velocity, time and satellite values.
 */
using System;
using System.Collections;
using System.Linq;
using System.Runtime.InteropServices;

namespace JaltaRa.GPS
{
    // Summary:
    //     GPS data parsed from NMEA sentences, and compatibility constants.
    [System.Runtime.InteropServices.ComVisible(false)]
    public class GPSData
    {
        /// <summary>
        /// Unique API version number
        /// </summary>
        public const int gpsAPIVersion = 3;

        // Summary:
        //     An invalid space vehicle ID number.
        public const Int32 gpsInvalidSVID = 255;
        // Summary:
        //     Semi circle to degree conversion = (180 / 2^31) degrees/data
        public const Double semiToDeg = 8.3819031715393066E-08;
        // Summary:
        //     SV ephemeris masks.
        public const Int32 gpsSatEphMask = 1;
        /// <summary>
        /// The ephemeris masks are distinct single bits (1, 2, 4, 8), so one status value can
        /// combine them with bitwise OR and each can be tested with AND.
        /// </summary>
        public const Int32 gpsSatDifMask = 2;
        public const Int32 gpsSatUsedMask = 4;
        public const Int32 gpsSatRisingMask = 8;
        /// <summary>
        /// Running total of GPGLL sentences seen. GetPositionData adds to it on every pass and
        /// nothing here resets it, unlike GPGLLArray, which is cleared on each pass.
        /// </summary>
        public int PositionCount;

        public GPRMC GPRMC;
        public GPGGA GPGGA;
        public GPGSV GPGSV;
        public GPGSA GPGSA;
        public GPGLL GPGLL;
        public PGRME PGRME;
        /// <summary>
        /// GPGLL fixes collected by the most recent GetPositionData pass, in arrival order.
        /// ConvertGPSPosition averages over exactly these.
        /// </summary>
        public ArrayList GPGLLArray;
        /// <summary>
        /// Raw input lines that the caller fills before calling GetPositionData. 128 is only the
        /// starting capacity, and this class never clears the list.
        /// </summary>
        public ArrayList NMEAStrings = new ArrayList(128);
        public GPSStatusDataType status = new GPSStatusDataType();
        public GPSPositionDataType position = new GPSPositionDataType();
        public GPSVelocityDataType velocity = new GPSVelocityDataType();
        public GPSTimeDataType time = new GPSTimeDataType();

        /// <summary>
        /// Starts every parser as an empty instance, so GetPositionData can read GPGLL.DataValid
        /// and GPGSA.FixMode, and ConvertGPSPosition can read GPGGA.Altitude, before any such
        /// sentence has arrived.
        /// </summary>
        public GPSData()
        {
            GPRMC = new GPRMC();
            GPGGA = new GPGGA();
            GPGLL = new GPGLL();
            GPGSA = new GPGSA();
            GPGSV = new GPGSV();
            PGRME = new PGRME();
            GPGLLArray = new ArrayList();

        }

        public bool GetPositionData(string func)
        {
            bool bHaveValidData = false;
            bool bGetGPGLLList = false;
            // Only this pass's GPGLL fixes are kept. The other parsers keep their last value until
            // a newer sentence of the same type replaces them.
            GPGLLArray.Clear();
            foreach (string strNmeaData in NMEAStrings)
            {
                if (!string.IsNullOrEmpty(strNmeaData))
                {
                    // Each list entry yields at most its first sentence, because GetNmeaString
                    // drops any later '$' sentence in the same entry.
                    string strNmeaItem = GetNmeaString(strNmeaData);
                    if (!string.IsNullOrEmpty(strNmeaItem))
                    {
                        switch (GPSHandler.GetEventtype(strNmeaItem))
                        {
                            case GPSEventType.TimeOut:
                            case GPSEventType.Unknown:
                                break;
                            case GPSEventType.GPRMC:
                                {
                                    GPRMC = new GPRMC(strNmeaItem);
                                    break;
                                }
                            case GPSEventType.GPGGA:
                                {
                                    GPGGA = new GPGGA(strNmeaItem);
                                    break;
                                }
                            case GPSEventType.GPGLL:
                                {
                                    GPGLL = new GPGLL(strNmeaItem);
                                    PositionCount++;
                                    GPGLLArray.Add(GPGLL);
                                    bGetGPGLLList = true;
                                    break;
                                }
                            case GPSEventType.GPGSA:
                                {
                                    GPGSA = new GPGSA(strNmeaItem);
                                    break;
                                }
                            case GPSEventType.GPGSV:
                                {
                                    // Satellites-in-view data spans several sentences, so GPGSV is
                                    // appended to rather than replaced.
                                    GPGSV.AddSentence(strNmeaItem);
                                    break;
                                }
                            case GPSEventType.PGRME:
                                {
                                    PGRME = new PGRME(strNmeaItem);
                                    break;
                                }
                        }
                    }
                }
            }
            status.fix = GPSFixT8.gpsFixUnusable;
            // GPGLL.DataValid may come from a sentence read in an earlier pass, since GPGLL is
            // only replaced when a new one arrives.
            if ((GPGLL.DataValid) || bGetGPGLLList)
            {
                if (GPGSA.FixMode == GPS.GPGSA.GSAFixModeEnum._2D)
                {
                    status.fix = GPSFixT8.gpsFix2D;
                }
                else if (GPGSA.FixMode == GPS.GPGSA.GSAFixModeEnum._3D)
                {
                    status.fix = GPSFixT8.gpsFix3D;
                }
                // Any GPGLL in this pass makes the data count as valid, even when GPGSA reports
                // neither a 2D nor a 3D fix.
                if ((status.fix != 0) || bGetGPGLLList)
                {
                    bHaveValidData = true;
                }
            }
            // For a "rover" caller, any non-empty input list counts as success even without a
            // usable fix, so that caller has to check status.fix itself.
            if ((!bHaveValidData) && (func == "rover") && (NMEAStrings.Count > 0))
            {
                return true;
            }
            return bHaveValidData;
        }

        /// <summary>
        /// 取出字串中第一段NMEA語句並檢查其校驗碼
        /// </summary>
        /// <param name="strNMEA">nmea字串</param>
        /// <returns>通過檢查的NMEA語句，否則為null</returns>
        public string GetNmeaString(string strNMEA)
        {
            // Line breaks are removed first, so an entry split across lines still yields one
            // sentence. GetPositionData only passes non-empty entries here.
            strNMEA = strNMEA.Replace("\n", "").Replace("\r", "");
            int nFindIndex = strNMEA.IndexOf("$");
            string strNmea = "";

            if (nFindIndex == -1) return null;
            if (nFindIndex == strNMEA.Length - 2) return null;
            // The sentence runs to the next '$' or to the end of the text, so "$A*hh$B*hh" gives
            // "$A*hh".
            int nFindIndexEnd = strNMEA.IndexOf("$", nFindIndex + 1);
            if (nFindIndexEnd == -1) nFindIndexEnd = strNMEA.Length;
            if (nFindIndexEnd > -1)
            {
                strNmea = strNMEA.Substring(nFindIndex, nFindIndexEnd - nFindIndex).Trim();
                if (strNmea.StartsWith("$"))
                {
                    if (CheckSentence(strNmea))
                    {
                        return strNmea;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Verifies the NMEA checksum: the XOR of every character strictly between '$' and '*',
        /// written as two uppercase hex digits, must equal the two characters after '*'. For body
        /// "AB", 0x41 XOR 0x42 = 0x03, so "*03" passes, while lowercase hex digits never match. A
        /// sentence with no '*', or with fewer than two characters after it, skips the check and is
        /// accepted.
        /// </summary>
        private bool CheckSentence(string strSentence)
        {
            int intBeIndex = strSentence.IndexOf('$');
            int intEdIndex = strSentence.IndexOf('*');
            if (intBeIndex < intEdIndex && intEdIndex + 3 <= strSentence.Length)
            {
                System.Byte byteResult = 0;
                for (int i = intBeIndex + 1; i < intEdIndex; i++)
                {
                    byteResult ^= (byte)strSentence[i];
                }
                if (byteResult.ToString("X2") == strSentence.Substring(intEdIndex + 1, 2))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Projects every fix in GPGLLArray and returns the mean easting E, the mean northing N and
        /// the number of fixes. It returns 0 and leaves E and N untouched when the list is empty or
        /// any fix has zero latitude and longitude. NS and EW are only passed through. For example,
        /// two fixes with eastings 500010 and 500020 give E = 500015 and a return of 2.
        /// </summary>
        public int ConvertGPSPosition(ref double E, ref double N, ref char NS, ref char EW)
        {
            int returnvalue = 0;

            if (GPGLLArray.Count == 0) return returnvalue;

            double[] dsumE = new double[GPGLLArray.Count];
            double[] dsumN = new double[GPGLLArray.Count];
            // position is reused as the input to ConvertGPSPositionItem, so after the loop it
            // holds the last fix's latitude and longitude together with GPGGA's altitude.
            position.altMSL = GPGGA.Altitude;
            int nCount = 0;
            foreach (GPGLL gpGLL in GPGLLArray)
            {
                position.lat = gpGLL.Position.Latitude;
                position.lon = gpGLL.Position.Longitude;
                dsumE[nCount] = 0;
                dsumN[nCount] = 0;
                if (ConvertGPSPositionItem(ref dsumE[nCount], ref dsumN[nCount], ref NS, ref EW) == 0)
                {
                    return returnvalue;
                }
                nCount++;
            }
            double dTotalE = 0;
            double dTotalN = 0;
            double dCount = GPGLLArray.Count;
            if ((GPGLLArray.Count == 1))
            {
                E = dsumE[0];
                N = dsumN[0];
            }
            else
            {
                for (int i = 0; i < GPGLLArray.Count; i++)
                {
                    dTotalE += dsumE[i];
                    dTotalN += dsumN[i];
                }
                E = (dTotalE / dCount);
                N = (dTotalN / dCount);
            }
            return GPGLLArray.Count;
        }
        /// <summary>
        /// 經緯度轉換為UTM(六度分帶)座標
        /// </summary>
        /// <param name="E">轉換的x座標值</param>
        /// <param name="N">轉換的y座標值</param>
        public int ConvertGPSPositionItem(ref double E, ref double N, ref char NS, ref char EW)
        {
            int returnvalue = 0;

            if ((SurveyMaths.iszero(position.lon)) && (SurveyMaths.iszero(position.lat))) return returnvalue;

            //橢球大半徑a
            double a = 6378137.0;
            //橢球短半徑b
            double b = 0.0;
            //橢球扁率
            double f = 298.257222101;
            //橢球的偏心率
            double sigma = 0.0;
            double _n = 0.0;
            //中央經線尺度比
            double r = 0.9996;
            // x方向加常數
            double e0 = 500000.0;
            double m0 = 10000000.0;
            double x = 0.0;
            double lat2 = position.lat * (Math.PI / 180.0);
            double lon2 = position.lon;

            // Finds the central meridian of the zone. For lon 121.5: tmp = -58.5 + 360 = 301.5,
            // then 301.5 / 6 + 1 = 51.25, whole part 51, so lon0 = 51 * 6 - 183 = 123.
            double tmp = lon2 - 180.0;
            if (tmp < 0)
            {
                tmp += 360;
            }
            tmp = tmp / 6.0 + 1;
            double intpart = 0.0;
            SurveyMaths.modf(tmp, ref intpart);
            tmp = intpart * 6.0 - 183.0;
            double lon0 = tmp;
            // Latitude is folded to its absolute value so the series works as in the northern
            // hemisphere. The m0 step below applies the hemisphere.
            if (lat2 < 0) lat2 = lat2 * -1;
            if (lon2 < 0) lon2 = lon2 * -1;
            // f holds the inverse flattening up to this point. Together with a, these are the
            // GRS80 ellipsoid values, and sigma is the first eccentricity.
            f = 1 / f;
            b = a - a * f;
            sigma = Math.Sqrt((a * a - b * b) / (a * a));
            // A, C, D and Ecoef are series coefficients in the eccentricity, giving S as the
            // meridian arc length from the equator to lat2.
            double A = 1 - sigma * sigma / 4.0 - 3.0 * Math.Pow(sigma, 4.0) / 64 - 5.0 * Math.Pow(sigma, 6.0) / 256.0;
            double C = 0.375 * (Math.Pow(sigma, 2.0) + (Math.Pow(sigma, 4.0) / 4.0) + 15 * Math.Pow(sigma, 6.0) / 128.0);
            double D = 0.05859375 * (Math.Pow(sigma, 4.0) + 3.0 * Math.Pow(sigma, 6.0) / 4.0);
            double Ecoef = (35 * Math.Pow(sigma, 6.0)) / 3072.0;
            double S = a * (A * lat2 - C * Math.Sin(2.0 * lat2) + D * Math.Sin(4.0 * lat2) - Ecoef * Math.Sin(6.0 * lat2));
            // M and _n are the meridian and prime-vertical radii of curvature at lat2. t is their
            // ratio and q = tan(lat2).
            double M = a * (1.0 - Math.Pow(sigma, 2.0)) / (Math.Pow(1.0 - Math.Pow(sigma, 2.0) * Math.Pow(Math.Sin(lat2), 2.0), 1.5));
            _n = a / (Math.Sqrt(1.0 - Math.Pow(sigma, 2.0) * Math.Pow(Math.Sin(lat2), 2.0)));
            double t = _n / M;
            double q = Math.Tan(lat2);
            // l keeps the sign of the offset from the central meridian, so points west of lon0 get
            // eastings below 500,000. At l = 0, E is exactly 500,000.
            double l = (position.lon - lon0) * System.Math.PI / 180.0;
            double A1 = Math.Pow(l, 2.0) / 6.0 * Math.Pow(Math.Cos(lat2), 2.0) * (t - Math.Pow(q, 2.0));
            double A2 = (Math.Pow(l, 4.0) / 120.0 * Math.Pow(Math.Cos(lat2), 4.0) * (4.0 * Math.Pow(t, 3.0) * (1.0 - 6.0 * Math.Pow(q, 2.0)) + Math.Pow(t, 2.0) * (1.0 + 8.0 * Math.Pow(q, 2.0)) - 2.0 * t * Math.Pow(q, 2.0) + Math.Pow(q, 4.0)));
            double A3 = Math.Pow(l, 6.0) / 5040.0 * Math.Pow(Math.Cos(lat2), 6.0) * (61.0 - 479.0 * Math.Pow(q, 2.0) + 179.0 * Math.Pow(q, 4.0) - Math.Pow(q, 6.0));
            x = r * _n * l * Math.Cos(lat2) * (1.0 + A1 + A2 + A3) + e0;
            E = x;
            // y, B2, B3 and B4 are the longitude-difference terms of the northing series. They are
            // added to the arc length S before scaling by r.
            double y = (Math.Pow(l, 2.0) / 2.0 * _n * Math.Sin(lat2) * Math.Cos(lat2));
            double B2 = Math.Pow(l, 4.0) / 24.0 * _n * Math.Sin(lat2) * Math.Pow(Math.Cos(lat2), 3.0) * (4.0 * Math.Pow(t, 2.0) + t - Math.Pow(q, 2.0));
            double B3 = Math.Pow(l, 6.0) / 720.0 * _n * Math.Sin(lat2) * Math.Pow(Math.Cos(lat2), 5.0) * (8.0 * Math.Pow(t, 4.0) * (11.0 - 24.0 * Math.Pow(q, 2.0)) - 28.0 * Math.Pow(t, 3.0) * (1 - 6.0 * Math.Pow(q, 2.0)) + Math.Pow(t, 2.0) * (1.0 - 32.0 * Math.Pow(q, 2.0)) - t * 2.0 * Math.Pow(q, 2.0) + Math.Pow(q, 4.0));
            double B4 = (Math.Pow(l, 8.0) / 40320.0 * _n * Math.Sin(lat2) * Math.Pow(Math.Cos(lat2), 7.0) * (1385.0 - 3111.0 * Math.Pow(q, 2.0) + 543.0 * Math.Pow(q, 4.0) - Math.Pow(q, 6.0)));
            double y2 = r * (S + y + B2 + B3 + B4);
            // With l = 0 and lat 0, S and every series term are zero, so N comes out as exactly 0;
            // southern latitudes are measured down from m0 = 10,000,000.
            x = position.lat < 0 ? m0 - y2 : y2;
            N = x;
            returnvalue = 1;
            return returnvalue;
        }
    }

    /// <summary>
    /// Plain per-satellite record with no behaviour, and every field starts at zero.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class GPSSatDataType
    {
        // Summary:
        //     Satellite's ID.
        public Int16 svid;
        // Summary:
        //     Satellite's status.
        public Int16 status;
        // Summary:
        //     Satellite's signal to noise ratio.
        public Int16 snr;
        // Summary:
        //     Satellite's azimuth.
        public Double azimuth;
        // Summary:
        //     Satellite's elevation.
        public Double elevation;

    }

    // Summary:
    //     GPS status.
    [System.Runtime.InteropServices.ComVisible(false)]
    public class GPSStatusDataType
    {
        // Summary:
        //     GPS mode
        public GPSModeT8 mode;
        // Summary:
        //     GPS fix
        public GPSFixT8 fix;
        // Summary:
        //     filler
        public UInt16 filler2;
        // Summary:
        //     Spherical error probable.
        public Double epe;
        // Summary:
        //     Horizontal error
        public Double eph;
        // Summary:
        //     Vertical error
        public Double epv;

    }

    // Summary:
    //     GPS position.
    [System.Runtime.InteropServices.ComVisible(false)]
    public class GPSPositionDataType
    {
        // Summary:
        //     Latitude of current position(in degrees).
        public Double lat;
        // Summary:
        //     Longitude of current position(in degrees).
        public Double lon;
        // Summary:
        //     Altitude above/below mean sea level(in meters).
        public Double altMSL;
        // Summary:
        //     Altitude above/below height of WGS84 reference ellipsoid(in meters).
        public Double altWGS84;
    }

    // Summary:
    //     GPS velocity.
    [System.Runtime.InteropServices.ComVisible(false)]
    public class GPSVelocityDataType
    {
        // Summary:
        //     Velocity east(in meters per second).
        public Double east;
        // Summary:
        //     Velocity north(in meters per second).
        public Double north;
        // Summary:
        //     Velocity up(meters per second).
        public Double up;
        // Summary:
        //     Track(degrees true).
        public Double track;
        // Summary:
        //     Speed
        public Double speed;

        /// <summary>
        /// Every component starts at 0.0 until a caller assigns it.
        /// </summary>
        public GPSVelocityDataType()
        {
        }
    }

    // Summary:
    //     GPS time.
    [System.Runtime.InteropServices.ComVisible(false)]
    public class GPSTimeDataType
    {
        // Summary:
        //     Seconds.
        public UInt32 seconds;
        // Summary:
        //     Fractional seconds.
        public UInt32 fracSeconds;

        /// <summary>
        /// seconds and fracSeconds both start at zero.
        /// </summary>
        public GPSTimeDataType()
        {
        }
    }
}
