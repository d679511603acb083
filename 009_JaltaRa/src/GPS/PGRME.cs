using System;

namespace JaltaRa.GPS
{
    /// <summary>
    /// Holds estimated position errors. Each value is followed by its unit field, so the values sit
    /// at indexes 1, 3 and 5.
    /// </summary>
    public class PGRME : object
    {
        private double _estHorisontalError;
        private double _estVerticalError;
        private double _estSphericalError;

        public PGRME()
        {
        }

        /// <summary>
        /// Accepts a standard NMEA PGRME sentence and parses it into the PGRME object
        /// </summary>
        /// <param name="NMEAsentence">NMEA-0183 formatted PGRME sentence</param>
        public PGRME(string NMEAsentence)
        {
            try
            {
                // The checksum rides on the unit field after the last value, so values[5] parses
                // cleanly. A missing or bad field leaves 0, and a short sentence stops in the
                // catch with earlier values kept.
                string[] values = NMEAsentence.Split(',');

                /* 
                 *|  1   2 3    4 5    6
                 *| $PGRME,15.0,M,45.0,M,25.0,M*1C
                */

                GPSHandler.dblTryParse(values[1], out _estHorisontalError); // 15.0,M,
                GPSHandler.dblTryParse(values[3], out _estVerticalError); // 45.0,M,
                GPSHandler.dblTryParse(values[5], out _estSphericalError); // 25.0,M*1C                
            }
            catch
            {
            }
        }



        /// <summary>
        ///  The estimated horizontal position error.
        /// </summary>
        public double EstHorisontalError
        {
            get { return _estHorisontalError; }
        }



        public double EstVerticalError
        {
            get { return _estVerticalError; }
        }


        public double EstSphericalError
        {
            get { return _estSphericalError; }
        }
    }
}
