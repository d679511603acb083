namespace JaltaRa.GPS
{
    /// <summary>
    /// Defines the notification events available on the GPS object 
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum GPSLibNotification
    {
        /// <summary>
        /// Values follow declaration order from zero, so add new notifications only at the end.
        /// </summary>
        gpsLocationChange,
        gpsStatusChange,
        gpsLostFix,
        gpsSatDataChange,
        gpsModeChange,
        gpsNeedInitialized,
        gpsDisplayLegalese
    }
}
