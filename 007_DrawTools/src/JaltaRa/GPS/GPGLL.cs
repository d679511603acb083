/*
 * Parses one comma-separated NMEA GLL sentence into a position, a time of solution and a validity
 * flag, which are read back through get-only properties. Fields 1–2 (latitude and hemisphere) and
 * 3–4 (longitude and hemisphere) go through GPSHandler.GPSToDecimalDegrees, field 5 is read as
 * hhmmss, and field 6 is the status. Position and time are each parsed in their own try block, so
 * a bad field leaves only that value null.
 */
using System;
using System.Runtime.InteropServices;

namespace JaltaRa.GPS
{
    [ComVisible(false)]
    public class GPGLL
    {
        Coordinate _position;
        TimeSpan? _timeOfSolution;
        private bool _dataValid;

        /// <summary>
        /// Leaves Position and TimeOfSolution null and DataValid false.
        /// </summary>
        public GPGLL()
        {
        }

        public GPGLL(string NMEAsentence)
        {
            // A null sentence, or one with fewer than seven fields, ends up in the outer catch;
            // position and time may already be set by then, but DataValid stays false.
            try
            {
                string[] gpsData = NMEAsentence.Split(new char[] { ',' });

                try
                {
                    // The longitude pair is passed first and the latitude pair second. An empty
                    // field gives 0 rather than an exception, because GPSToDecimalDegrees returns
                    // 0 on bad input.
                    _position = new Coordinate(GPSHandler.GPSToDecimalDegrees(gpsData[3], gpsData[4]),
                                                GPSHandler.GPSToDecimalDegrees(gpsData[1], gpsData[2]));
                }
                catch
                {
                    _position = null;
                }

                try
                {
                    // Reads hhmmss, so "123519" gives 12:35:19. Any fractional seconds after the
                    // first six digits are ignored.
                    _timeOfSolution = new TimeSpan(
                                            int.Parse(gpsData[5].Substring(0, 2)),
                                            int.Parse(gpsData[5].Substring(2, 2)),
                                            int.Parse(gpsData[5].Substring(4, 2)));
                }
                catch
                {
                    _timeOfSolution = null;
                }

                // Only an exact "A" marks the data valid; any other status text leaves it false.
                _dataValid = (gpsData[6] == "A");
            }
            catch
            {

            }

        }


        public Coordinate Position
        {
            get { return _position; }
        }

        public TimeSpan? TimeOfSolution
        {
            get { return _timeOfSolution; }
        }

        public bool DataValid
        {
            get { return _dataValid; }
        }
    }
}
