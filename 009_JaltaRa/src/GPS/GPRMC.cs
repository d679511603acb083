using System;

namespace JaltaRa.GPS
{
    /// <summary>
    /// Holds one parsed GPRMC sentence (recommended minimum data). A field that fails to parse
    /// leaves its value null instead of throwing.
    /// </summary>
    public class GPRMC : object
    {
        private Coordinate _position;

        public GPRMC()
        {
        }

        /// <summary>
        /// Accepts a standard NMEA GPRMC sentence and parses it into the GPRMC object
        /// </summary>
        /// <param name="NMEAsentence">NMEA-0183 formatted GPRMC sentence</param>
        public GPRMC(string NMEAsentence)
        {
            try
            {
                string[] values = NMEAsentence.Split(',');
                /* 
                 *|     1      2 3       4 5        6 7     8     9      10    11
                 *| $GPRMC,123519,A,4807.038,N,01131.000,E,022.4,084.4,230394,003.1,W*6A
                 *|
                 *| 1) Time (UTC)
                 *| 2) Status A - data valid, V - navigation receiver warning
                 *| 3) Latitude
                 *| 4) N or S
                 *| 5) Longitude
                 *| 6) E or W
                 *| 7) Speed over ground, knots
                 *| 8) Track made good, degrees true
                 *| 9) Date, ddmmyy
                 *| 10) Magnetic variation, degrees
                 *| 11) E or W
                */
                try
                {
                    // Longitude (fields 5 and 6) is passed before latitude (fields 3 and 4).
                    _position = new Coordinate(GPSHandler.GPSToDecimalDegrees(values[5], values[6]), GPSHandler.GPSToDecimalDegrees(values[3], values[4]));
                }
                catch
                {
                    _position = null;
                }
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
    }
}
