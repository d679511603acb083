/*
 * Enumerates GPS operating modes from zero; gpsModeCount takes the value five.
 */
namespace JaltaRa.GPS
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum GPSModeT8
    {
        gpsModeOff,
        gpsModeNormal,
        gpsModeBatSaver,
        gpsModeSim,
        gpsModeExternal,
        gpsModeCount
    }
}
