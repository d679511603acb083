using JaltaRa.GPS;
using Xunit;

namespace Tests.JaltaRa
{
    /// <summary>
    /// NMEA sentences made by hand, fed to GPSData as the GPS driver feeds it (one sentence a line
    /// in NMEAStrings, then GetPositionData and ConvertGPSPosition, as the data recorder's GPS jobs do).
    /// </summary>
    public class GpsTests
    {
        // 33 51.408 S 151 12.918 E, 58.3 m above sea level; the same place as a GLL fix.
        const string Gga = "$GPGGA,101530,3351.408,S,15112.918,E,1,08,0.9,58.3,M,22.1,M,,*69";
        const string Gll = "$GPGLL,3351.408,S,15112.918,E,101530,A,A*52";
        // 48 07.038 N 11 31.000 W.
        const string Rmc = "$GPRMC,101530,A,4807.038,N,01131.000,W,022.4,084.4,230394,003.1,W*73";

        [Fact]
        public void SentencesGiveLatitudeLongitudeHeightAndGridPoint()
        {
            GPSData gps = new GPSData();
            gps.NMEAStrings.Add(Gga);
            gps.NMEAStrings.Add(Rmc);
            gps.NMEAStrings.Add(Gll);

            Assert.True(gps.GetPositionData("observe"));
            Assert.Equal(-33.8568, gps.GPGGA.Position.Latitude, 6);
            Assert.Equal(151.2153, gps.GPGGA.Position.Longitude, 6);
            Assert.Equal(58.3, gps.GPGGA.Altitude, 6);
            Assert.Equal(48.1173, gps.GPRMC.Position.Latitude, 6);
            Assert.Equal(-11.516667, gps.GPRMC.Position.Longitude, 6);

            // UTM zone 56 (central meridian 153 E), southern false northing.
            double east = 0, north = 0;
            char ns = ' ', ew = ' ';
            Assert.Equal(1, gps.ConvertGPSPosition(ref east, ref north, ref ns, ref ew));
            Assert.Equal(334900.570, east, 2);
            Assert.Equal(6252288.753, north, 2);
            Assert.Equal(58.3, gps.position.altMSL, 6);
        }

        /// <summary>
        /// West of Greenwich the easting still comes from the distance to the zone's central
        /// meridian: 33 27 S 70 40 W lies in zone 19 (central meridian 69 W), west of it.
        /// </summary>
        [Fact]
        public void WestLongitudeGivesGridPointInItsZone()
        {
            GPSData gps = new GPSData();
            gps.NMEAStrings.Add("$GPGLL,3327.000,S,07040.000,W,101530,A,A*48");
            Assert.True(gps.GetPositionData("observe"));

            double east = 0, north = 0;
            char ns = ' ', ew = ' ';
            Assert.Equal(1, gps.ConvertGPSPosition(ref east, ref north, ref ns, ref ew));
            Assert.Equal(345093.459, east, 2);
            Assert.Equal(6297582.109, north, 2);
        }

        /// <summary>
        /// North of the equator the northing is the distance from the equator, with no false
        /// northing: 48 07.038 N 11 31 E lies in zone 32 (central meridian 9 E).
        /// </summary>
        [Fact]
        public void NorthLatitudeGivesNorthingFromTheEquator()
        {
            GPSData gps = new GPSData();
            gps.NMEAStrings.Add("$GPGLL,4807.038,N,01131.000,E,101530,A,A*43");
            Assert.True(gps.GetPositionData("observe"));

            double east = 0, north = 0;
            char ns = ' ', ew = ' ';
            Assert.Equal(1, gps.ConvertGPSPosition(ref east, ref north, ref ns, ref ew));
            Assert.Equal(687299.575, east, 2);
            Assert.Equal(5332401.245, north, 1);
        }

        /// <summary>
        /// A sentence whose checksum does not match is dropped whole, so a garbled line gives no fix.
        /// </summary>
        [Fact]
        public void SentenceWithWrongChecksumIsDropped()
        {
            GPSData gps = new GPSData();
            gps.NMEAStrings.Add(Gll.Replace("*52", "*53"));
            gps.NMEAStrings.Add(Gga.Replace("58.3", "68.3"));

            Assert.False(gps.GetPositionData("observe"));
            Assert.Null(gps.GPGGA.Position);
        }
    }
}
