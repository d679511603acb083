using System;

namespace JaltaRa.GPS
{
    /// <summary>
    /// Holds one parsed GPGLL sentence. A field that fails to parse leaves its value null or false
    /// instead of throwing.
    /// </summary>
    public class GPGLL : object
    {
        private Coordinate _position;
        private Nullable<TimeSpan> _timeOfSolution;
        private bool _dataValid;

        public GPGLL()
        {
        }

        /// <summary>
        /// Accepts a standard NMEA GPGLL sentence and parses it into the GPGLL object
        /// </summary>
        /// <param name="NMEAsentence">NMEA-0183 formatted GPGLL sentence</param>
        public GPGLL(string NMEAsentence)
        {
            try
            {
                string[] values = NMEAsentence.Split(',');
                /* 
                 *|     1   2 3     4  5    6
                 *| $GPGLL,4916.45,N,12311.12,W,225444,A,*1D 
                 *|
                 *| 1) Latitude
                 *| 2) N or S (North or South)
                 *| 3) Longitude
                 *| 4) E or W (East or West)
                 *| 5) Time (UTC)
                 *| 6) Status A - data valid, V - data not valid
                */
                try
                {
                    // Longitude (fields 3 and 4) is passed before latitude (fields 1 and 2). An
                    // empty field gives 0 from GPSToDecimalDegrees, not an exception.
                    this._position = new Coordinate(GPSHandler.GPSToDecimalDegrees(values[3], values[4]), GPSHandler.GPSToDecimalDegrees(values[1], values[2]));
                }
                catch
                {
                    this._position = null;
                }

                try
                {
                    // Time is hhmmss, so "225444" gives 22:54:44. Fractional seconds such as
                    // "225444.00" are ignored.
                    _timeOfSolution = new TimeSpan(int.Parse(values[5].Substring(0, 2)), int.Parse(values[5].Substring(2, 2)), int.Parse(values[5].Substring(4, 2)));
                }
                catch
                {
                    _timeOfSolution = null;
                }

                // Only an exact "A" counts as valid. A sentence too short to reach this field ends
                // in the outer catch with DataValid false.
                this._dataValid = values[6] == "A"; // valid data

            } catch
            {

            }
            
        }

        /// <summary>
        ///  The current position at the last time of fix.
        /// </summary>
        public Coordinate Position
        {
            get { return _position; }
        }


        /// <summary>
        /// The last UTC time that a fix was calculated
        /// </summary>
        public Nullable<TimeSpan> TimeOfSolution
        {
            get { return _timeOfSolution; }
        }

        /// <summary>
        /// Indicates if the GPGLL data is valid (is equal to Status Active)
        /// </summary>
        public bool DataValid
        {
            get { return _dataValid; }
        }
    }
}
