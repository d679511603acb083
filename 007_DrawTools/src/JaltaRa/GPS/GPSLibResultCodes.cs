namespace JaltaRa.GPS
{
    /// <summary>
    /// Lists the possible return codes for methods on the GPS object
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum GPSLibResultCodes
    {
        /// <summary>
        /// gpsErrNone is zero, so a default-initialized result code equals gpsErrNone.
        /// </summary>
        gpsErrNone, 
        gpsErrNotOpen,
        gpsErrStillOpen,
        gpsErrMemory,
        gpsErrNoData
    }
}
