/*
 * Reads three estimated position errors (horizontal, vertical and spherical) from a
 * comma-separated PGRME sentence, taking them from fields 1, 3 and 5.
 */
using System;
using System.Runtime.InteropServices;

namespace JaltaRa.GPS
{
    [ComVisible(false)]
    public class PGRME
    {
        double _estHorisontalError;
        double _estVerticalError;
        double _estSphericalError;

        public PGRME()
        {
        }

        public PGRME(string NMEAsentence)
        {
            try
            {
                string[] gpsData = NMEAsentence.Split(new char[] { ',' });

                // Each field is parsed on its own and stays 0 if it is bad. A sentence too short
                // for a field throws to the catch, which keeps the values parsed before it.
                GPSHandler.dblTryParse(gpsData[1], out _estHorisontalError);
                GPSHandler.dblTryParse(gpsData[3], out _estVerticalError);
                GPSHandler.dblTryParse(gpsData[5], out _estSphericalError);
                
            }
            catch
            {

            }
        }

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
