using System;

namespace JaltaRa.GPS
{
    /// <summary>
    /// A position in signed decimal degrees: south latitudes and west longitudes are negative.
    /// </summary>
    public class Coordinate : object
    {
        private double _longitude;
        private double _latitude;

        /// <summary>
        /// Longitude comes first, as the sentence classes pass it.
        /// </summary>
        public Coordinate(double longitude, double latitude)
        {
            _longitude = longitude;
            _latitude = latitude;
        }

        public double Latitude
        {
            get { return _latitude; }
        }

        public double Longitude
        {
            get { return _longitude; }
        }
    }
}
