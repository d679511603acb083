/*
 * Enumerates GPS fix states numbered from zero; gpsFixCount takes the value six.
 */
namespace JaltaRa.GPS
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum GPSFixT8
    {
        gpsFixUnusable,
        gpsFixInvalid,
        gpsFix2D,
        gpsFix3D,
        gpsFix2DDiff,
        gpsFix3DDiff,
        gpsFixCount
    }
}
