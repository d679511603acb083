using System;

namespace JaltaRa.GPS
{
    /// <summary>
    /// Holds one parsed GPGGA sentence (the main 3D fix). A field that fails to parse leaves its
    /// value null or 0 instead of throwing.
    /// </summary>
    public class GPGGA : object
    {
        private Coordinate _position;
        private double _altitude;

        public GPGGA()
        {
        }

        /// <summary>
        /// Accepts a standard NMEA GPGGA sentence and parses it into the GPGGA object
        /// </summary>
        /// <param name="NMEAsentence">NMEA-0183 formatted GPGGA sentence</param>
        public GPGGA(string NMEAsentence)
        {
            try
            {
                string[] values = NMEAsentence.Split(',');
                /* 
                 *|     1      2       3 4        5 6 7  8   9     10 11   12 13 14
                 *| $GPGGA,123519,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,*47
                 *|
                 *| 1) Time (UTC)
                 *| 2) Latitude
                 *| 3) N or S
                 *| 4) Longitude
                 *| 5) E or W
                 *| 6) Fix quality
                 *| 7) Number of satellites in use
                 *| 8) Horizontal dilution of precision
                 *| 9) Altitude above mean sea level
                 *| 10) M (metres)
                 *| 11) Height of geoid above WGS84 ellipsoid
                 *| 12) M (metres)
                 *| 13) Age of DGPS data
                 *| 14) DGPS station ID
                */
                try
                {
                    // Longitude (fields 4 and 5) is passed before latitude (fields 2 and 3).
                    _position = new Coordinate(GPSHandler.GPSToDecimalDegrees(values[4], values[5]), GPSHandler.GPSToDecimalDegrees(values[2], values[3]));
                }
                catch
                {
                    _position = null;
                }

                // A blank or bad altitude gives 0.
                GPSHandler.dblTryParse(values[9], out _altitude);
            }
            catch
            {
            }
        }

        /// <summary>
        ///  The position at the time of fix.
        /// </summary>
        public Coordinate Position
        {
            get { return _position; }
        }

        /// <summary>
        /// Altitude above mean sea level, in metres.
        /// </summary>
        public double Altitude
        {
            get { return _altitude; }
        }
    }
}
