/*
 * Turns buffered raw NMEA text into the newest parsed sentence objects, a fix status and an
 * averaged grid position. GetPositionData walks NMEAStrings and cleans and checksum-tests each
 * line through GetNmeaString and CheckSentence. It keeps the newest sentence of each kind and
 * gathers every GLL sentence into GPGLLArray. ConvertGPSPosition must run after it: it copies each
 * gathered latitude and longitude into the shared position field, and ConvertGPSPositionItem
 * projects that field to a transverse Mercator easting and northing before the results are
 * averaged. The remaining classes only hold status, position, velocity and time fields.
 */
using System;
using System.Collections;
using System.IO.Ports;

namespace JaltaRa.GPS
{
    public class GPSData
    {
        public const int gpsAPIVersion = 3;    // Major version, non breaking API changes increment minor. Major API changes increment major
        public const int gpsInvalidSVID = 255; // svid for empty channel
        /// <summary>
        /// One semicircle is 180/2^31 degrees, so 2^30 semicircles times this factor gives 90
        /// degrees.
        /// </summary>
        public const double semiToDeg = 180.0 / 2147483648.0; // semicircles to degrees

        /// <summary>
        /// Single-bit flags (1, 2, 4, 8) that can be combined; for example, ephemeris available
        /// plus used in solution is 1 | 4 = 5.
        /// </summary>
        public const int gpsSatEphMask = 1 << 0; // Ephemeris available
        public const int gpsSatDifMask = 1 << 1; // DGSP Correction available
        public const int gpsSatUsedMask = 1 << 2; // Used in solution
        public const int gpsSatRisingMask = 1 << 3; // Satellite is rising

        public GPSStatusDataType status = new GPSStatusDataType();
        public GPSPositionDataType position = new GPSPositionDataType();
        public GPSVelocityDataType velocity = new GPSVelocityDataType();
        public GPSTimeDataType time = new GPSTimeDataType();

        /// <summary>
        /// Raw lines scanned by GetPositionData, with an initial capacity of 128; GetPositionData
        /// only reads them and never clears the list.
        /// </summary>
        public ArrayList NMEAStrings = new ArrayList(128);
        /// <summary>
        /// Incremented once for each GLL sentence and never reset in this class, so it is a running
        /// total across calls.
        /// </summary>
        public int PositionCount;
        public GPRMC GPRMC;
        public GPGGA GPGGA;
        public GPGLL GPGLL;
        public GPGSA GPGSA;
        public GPGSV GPGSV;
        public PGRME PGRME;
        /// <summary>
        /// The GLL fixes from the latest GetPositionData call; ConvertGPSPosition averages exactly
        /// these.
        /// </summary>
        public ArrayList GPGLLArray;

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

        /// <summary>
        /// Returns true when a position is usable: at least one GLL sentence was seen, or the last
        /// GLL was valid and GSA reports a 2D or 3D fix. With func equal to "rover", it also
        /// returns true whenever any raw line exists, even if GPGLLArray is empty.
        /// </summary>
        public bool GetPositionData(string func)
        {
            bool isPosOK = false;
            bool isSignalOk = false;
            // Cleared so that ConvertGPSPosition averages only this pass's fixes; the single
            // sentence fields are not reset and keep earlier values if no new sentence arrives.
            this.GPGLLArray.Clear();

            foreach (string temp in this.NMEAStrings)
            {
                if (string.IsNullOrEmpty(temp))
                    continue;

                // Yields null for lines with no '$' or a bad checksum, and such lines are skipped.
                string str = this.GetNmeaString(temp);
                if (string.IsNullOrEmpty(str))
                    continue;
                GPSEventType eventType = GPSHandler.GetEventtype(str);

                switch (eventType)
                {
                    case GPSEventType.TimeOut:
                        continue;
                    case GPSEventType.Unknown:
                        continue;
                    case GPSEventType.GPRMC:
                        GPRMC = new GPRMC(str);
                        continue;
                    case GPSEventType.GPGGA:
                        GPGGA = new GPGGA(str);
                        continue;
                    case GPSEventType.GPGLL:
                        GPGLL = new GPGLL(str);
                        // Each GLL is kept both as the latest GPGLL and in the array, so several
                        // fixes in one buffer get averaged later.
                        PositionCount++;
                        GPGLLArray.Add(GPGLL);
                        isSignalOk = true;
                        continue;
                    case GPSEventType.GPGSA:
                        GPGSA = new GPGSA(str);
                        continue;
                    case GPSEventType.GPGSV:
                        // Satellite-in-view sentences are added to one object rather than
                        // replacing it, because their data spans several sentences.
                        GPGSV.AddSentence(str);
                        continue;
                    case GPSEventType.PGRME:
                        PGRME = new PGRME(str);
                        continue;
                    default:
                        continue;
                }
            }
            // Starts as unusable; it is upgraded only from the GSA fix mode, which may be left
            // over from an earlier call.
            status.fix = GPSFixT8.gpsFixUnusable;
            // GPGLL.DataValid may refer to a GLL parsed in a previous call, because that field is
            // not reset at the start.
            if (GPGLL.DataValid || isSignalOk)
            {
                if (this.GPGSA.FixMode == GPGSA.GSAFixModeEnum._2D)
                    status.fix = GPSFixT8.gpsFix2D;
                else if (this.GPGSA.FixMode == GPGSA.GSAFixModeEnum._3D)
                    status.fix = GPSFixT8.gpsFix3D;

                // Any GLL seen in this pass is enough, even when GSA reports no 2D or 3D fix.
                if (status.fix != GPSFixT8.gpsFixUnusable || isSignalOk)
                    isPosOK = true;
            }
            if (!isPosOK && func == "rover" && this.NMEAStrings.Count > 0)
                return true;
            else
                return isPosOK;
        }

        /// <summary>
        /// Strips CR and LF, then returns the text from the first '$' up to the next '$' or the
        /// end, trimmed. For example, "xx$GPGLL,...*hh$GPGGA" gives "$GPGLL,...*hh", and any later
        /// sentence on the same line is dropped.
        /// </summary>
        public string GetNmeaString(string strNMEA)
        {
            strNMEA = strNMEA.Replace("\n", "").Replace("\r", "");
            int startIndex = strNMEA.IndexOf("$");
            // Rejects a line with no '$', and one whose '$' is the second-to-last character,
            // leaving too little text for a sentence.
            if (startIndex < 0 || startIndex == strNMEA.Length - 2)
                return null;

            int endIndex = strNMEA.IndexOf("$", startIndex + 1);
            if (endIndex == -1)
                endIndex = strNMEA.Length;

            if (endIndex > -1)
            {
                string str = strNMEA.Substring(startIndex, endIndex - startIndex).Trim();
                if (!str.StartsWith("$") || !this.CheckSentence(str))
                    return null;
                else
                    return str;
            }
            else
                return null;
        }

        /// <summary>
        /// XORs every character strictly between '$' and '*' and compares the result, as two
        /// uppercase hex digits, with the two characters after '*'. For example, the body "AB"
        /// gives 0x41 ^ 0x42 = 0x03, so it needs "*03". The comparison is case-sensitive.
        /// </summary>
        private bool CheckSentence(string strSentence)
        {
            int startIndex = strSentence.IndexOf('$');
            int endIndex = strSentence.IndexOf('*');

            // A sentence with no '*', or with fewer than two characters after it, is accepted
            // without a check. For example, "$X*4" has its '*' at index 2, and 2 + 3 = 5 > 4.
            if (startIndex >= endIndex || endIndex + 3 > strSentence.Length)
                return true;

            byte chkSum = 0;
            for (int index = startIndex + 1; index < endIndex; index++)
                chkSum ^= (byte)strSentence[index];

            return chkSum.ToString("X2") == strSentence.Substring(endIndex + 1, 2);
        }

        // Converts the collected positions to grid easting/northing
        // and returns their average in E/N
        public int ConvertGPSPosition(ref double E, ref double N, ref char NS, ref char EW)
        {
            // Returns the number of fixes averaged, or 0 when there are none or a fix has zero
            // latitude and longitude; in that case E and N are left as passed in.
            int count = 0;
            //Check for a valid gps position
            if (this.GPGLLArray.Count == 0)
                return count;

            // Altitude comes from the latest GGA sentence, not from the GLL fixes.
            position.altMSL = GPGGA.Altitude;
            double[] arrEasting = new double[this.GPGLLArray.Count];
            double[] arrNorthing = new double[this.GPGLLArray.Count];
            int arrIndex = 0;
            foreach (GPGLL positionGPGLL1 in this.GPGLLArray)
            {
                this.position.lat = positionGPGLL1.Position.Latitude;
                this.position.lon = positionGPGLL1.Position.Longitude;
                arrEasting[arrIndex] = 0.0;
                arrNorthing[arrIndex] = 0.0;
                // ConvertGPSPositionItem reads this.position, so each fix must be copied into it
                // first; after the loop, position holds the last fix.
                if (this.ConvertGPSPositionItem(ref arrEasting[arrIndex], ref arrNorthing[arrIndex], ref NS, ref EW) == 0)
                    return count;
                ++arrIndex;
            }
            double valueEast = 0.0;
            double valueNorth = 0.0;
            double readingCount = this.GPGLLArray.Count;
            if (GPGLLArray.Count == 1)
            {
                E = arrEasting[0];
                N = arrNorthing[0];
            }
            else
            {
                for (int index = 0; index < this.GPGLLArray.Count; ++index)
                {
                    valueEast += arrEasting[index];
                    valueNorth += arrNorthing[index];
                }
                // Plain arithmetic mean; for example, eastings 100 and 102 give 101.
                E = valueEast / readingCount;
                N = valueNorth / readingCount;
            }
            return this.GPGLLArray.Count;
        }

        /// <summary>
        /// Projects this.position to a transverse Mercator easting and northing using scale kZero
        /// and a 500000 m false easting. It returns 0 only when latitude and longitude are both
        /// zero. It never assigns NS or EW.
        /// </summary>
        public int ConvertGPSPositionItem(ref double E, ref double N, ref char NS, ref char EW)
        {
            int num = 0;
            if (SurveyMaths.iszero(this.position.lon) && SurveyMaths.iszero(this.position.lat))
                return num;

            double semiMajAxis = 6378137d;
            double semiMinAxis = 0.0;
            double inverseFlat = 298.257222101;
            double first = 0.0;
            double radLat;
            double zone;
            double rho = 0.0;
            double nu;
            double psi;
            double tanLat;
            double dLonRad;
            double eastTerm2;
            double eastTerm4;
            double A2;
            double A4;
            double A6;
            double A8;
            double A10;
            double A12;
            double M;
            double falseEasting = 500000.0;
            double kZero = 0.9996;
            double meridianCoeff0;
            double meridianCoeff2;
            double meridianCoeff4;
            double meridianCoeff6;
            double X = 10000000d;
            double num17 = position.lat;
            radLat = num17 * (Math.PI / 180.0);
            double lonDeg = position.lon;

            // Longitude of the central meridian
            double lonCentralMeridian = (lonDeg - 180.0);
            if (lonCentralMeridian < 0.0)
                lonCentralMeridian += 360.0;
            zone = lonCentralMeridian / 6.0 + 1.0;
            double IntegralPart = 0.0;
            // The zone number is the integral part of the shifted longitude over 6 plus 1, and its
            // central meridian is zone*6 - 183. For example, lon 151.2 gives -28.8 + 360 = 331.2,
            // then 56.2, so zone 56 and meridian 153. Lon -0.5 gives 179.5, then 30.9, so meridian
            // -3.
            SurveyMaths.modf(zone, ref IntegralPart);

            // this will be the centeral meridian
            zone = IntegralPart * 6.0 - 183.0;

            // only positive thing
            if (radLat < 0.0D)
                radLat *= -1.0D;


            // The parameter is given as an inverse, so it is inverted here to the flattening
            // before the semi-minor axis is derived.
            inverseFlat = 1.0D / inverseFlat;
            semiMinAxis = semiMajAxis - semiMajAxis * inverseFlat;
            // first is the first eccentricity, sqrt((a² - b²)/a²), and the series terms below are
            // powers of it.
            first = Math.Sqrt((semiMajAxis * semiMajAxis - semiMinAxis * semiMinAxis) / (semiMajAxis * semiMajAxis));
            meridianCoeff0 = 1.0D - first * first / 4.0 - 3.0 * Math.Pow(first, 4.0) / 64.0 - 5.0 * Math.Pow(first, 6.0) / 256.0;
            meridianCoeff2 = 0.375 * (Math.Pow(first, 2.0) + Math.Pow(first, 4.0) / 4.0 + 15.0 * Math.Pow(first, 6.0) / 128.0);
            meridianCoeff4 = 0.05859375 * (Math.Pow(first, 4.0) + 3.0 * Math.Pow(first, 6.0) / 4.0);
            meridianCoeff6 = 35.0 * Math.Pow(first, 6.0) / 3072.0;
            // Meridian arc length from the equator to the absolute latitude, as a sine series in
            // multiples of the latitude.
            M = semiMajAxis * (meridianCoeff0 * radLat - meridianCoeff2 * Math.Sin(2.0 * radLat) + meridianCoeff4 * Math.Sin(4.0 * radLat) - meridianCoeff6 * Math.Sin(6.0 * radLat));
            // rho is the meridian radius of curvature and nu is the prime-vertical radius; psi =
            // nu/rho appears in the higher-order terms.
            rho = semiMajAxis * (1.0 - Math.Pow(first, 2.0)) / Math.Pow(1.0 - Math.Pow(first, 2.0) * Math.Pow(Math.Sin(radLat), 2.0), 1.5);
            nu = semiMajAxis / Math.Sqrt(1.0 - Math.Pow(first, 2.0) * Math.Pow(Math.Sin(radLat), 2.0));
            psi = nu / rho; tanLat = Math.Tan(radLat);
            // The longitude offset from the central meridian keeps its sign, so points west of the
            // meridian get an easting below 500000.
            dLonRad = (position.lon - zone) * Math.PI / 180.0;
            eastTerm2 = Math.Pow(dLonRad, 2.0) / 6.0 * Math.Pow(Math.Cos(radLat), 2.0) * (psi - Math.Pow(tanLat, 2.0));
            eastTerm4 = Math.Pow(dLonRad, 4.0) / 120.0 * Math.Pow(Math.Cos(radLat), 4.0) * (4.0 * Math.Pow(psi, 3.0) * (1.0 - 6.0 * Math.Pow(tanLat, 2.0)) + Math.Pow(psi, 2.0) * (1.0 + 8.0 * Math.Pow(tanLat, 2.0)) - psi * 2.0 * Math.Pow(tanLat, 2.0) + Math.Pow(tanLat, 4.0));
            double eastTerm6 = Math.Pow(dLonRad, 6.0) / 5040.0 * Math.Pow(Math.Cos(radLat), 6.0) * (61.0 - 479.0 * Math.Pow(tanLat, 2.0) + 179.0 * Math.Pow(tanLat, 4.0) - Math.Pow(tanLat, 6.0));
            A2 = kZero * nu * dLonRad * Math.Cos(radLat) * (1.0 + eastTerm2 + eastTerm4 + eastTerm6);
            A2 += falseEasting;
            E = A2;
            A4 = Math.Pow(dLonRad, 2.0) / 2.0 * nu * Math.Sin(radLat) * Math.Cos(radLat);
            A6 = Math.Pow(dLonRad, 4.0) / 24.0 * nu * Math.Sin(radLat) * Math.Pow(Math.Cos(radLat), 3.0) * (4.0 * Math.Pow(psi, 2.0) + psi - Math.Pow(tanLat, 2.0));
            A8 = Math.Pow(dLonRad, 6.0) / 720.0 * nu * Math.Sin(radLat) * Math.Pow(Math.Cos(radLat), 5.0) * (8.0 * Math.Pow(psi, 4.0) * (11.0 - 24.0 * Math.Pow(tanLat, 2.0)) - 28.0 * Math.Pow(psi, 3.0) * (1.0 - 6.0 * Math.Pow(tanLat, 2.0)) + Math.Pow(psi, 2.0) * (1.0 - 32.0 * Math.Pow(tanLat, 2.0)) - psi * (2.0 * Math.Pow(tanLat, 2.0)) + Math.Pow(tanLat, 4.0));
            A10 = Math.Pow(dLonRad, 8.0) / 40320.0 * nu * Math.Sin(radLat) * Math.Pow(Math.Cos(radLat), 7.0) * (1385.0 - 3111.0 * Math.Pow(tanLat, 2.0) + 543.0 * Math.Pow(tanLat, 4.0) - Math.Pow(tanLat, 6.0));
            // Northing series: the arc length plus terms in even powers of the longitude offset,
            // all scaled by kZero. Because radLat was made positive, this is the distance from the
            // equator.
            A12 = kZero * (M + A4 + A6 + A8 + A10);
            // In the southern hemisphere the northing is measured down from 10000000 m.
            num17 = position.lat < 0.0 ? X - A12 : A12;
            N = num17;
            return 1;
        }
    }

    /// <summary>
    /// A per-satellite record; status can hold the gpsSat*Mask bits.
    /// </summary>
    public class GPSSatDataType
    {
        public short svid;
        public short status;
        public short snr;
        public double azimuth;
        public double elevation;

        public GPSSatDataType()
        {
        }
    }

    /// <summary>
    /// fix is the only field written by the code here, in GetPositionData.
    /// </summary>
    public class GPSStatusDataType
    {
        public GPSModeT8 mode;
        public GPSFixT8 fix;
        public ushort filler2;
        public double epe;
        public double eph;
        public double epv;

        public GPSStatusDataType()
        {
        }
    }

    /// <summary>
    /// lat, lon and altMSL are written by ConvertGPSPosition.
    /// </summary>
    public class GPSPositionDataType
    {
        public double lat;
        public double lon;
        public double altMSL;
        public double altWGS84;

        public GPSPositionDataType()
        {
        }
    }

    /// <summary>
    /// Velocity fields, held without any processing here.
    /// </summary>
    public class GPSVelocityDataType
    {
        public double east;
        public double north;
        public double up;
        public double track;
        public double speed;

        public GPSVelocityDataType()
        {
        }
    }

    /// <summary>
    /// Time split into whole seconds and a fractional part.
    /// </summary>
    public class GPSTimeDataType
    {
        public uint seconds;
        public uint fracSeconds;

        public GPSTimeDataType()
        {
        }
    }
}
