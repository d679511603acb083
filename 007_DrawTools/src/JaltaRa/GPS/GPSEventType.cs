namespace JaltaRa.GPS
{
    /// <summary>
    /// Contains the available event types for a GPSDataChanged event
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum GPSEventType
    {
        /// <summary>
        /// Message type containing basic (2D) fix information. Not available on SiRF
        /// </summary>
        GPRMC,
        /// <summary>
        /// Message type containing the main 3D fix information
        /// </summary>
        GPGGA,
        /// <summary>
        /// Message type containing information about the visible GPS satellites
        /// </summary>
        GPGSV,
        /// <summary>
        /// Message type containing information about the active bearing satellites
        /// </summary>
        GPGSA,
        /// <summary>
        /// Message type containing the calculated position for the GPS receiver
        /// </summary>
        GPGLL,
        /// <summary>
        /// Message type containing the horizontal error dilution calculated by the driver
        /// </summary>
        PGRME,
        /// <summary>
        /// Indicates that the checking for new data has timed out
        /// </summary>
        TimeOut,
        /// <summary>
        /// Indicates that the type of data is not known
        /// </summary>
        Unknown,
        /// <summary>
        /// The GPS device has lost the fix it had on satellites
        /// </summary>
        FixLost,
        /// <summary>
        /// The GPS device has a fix on the required number of satellites to determine its position
        /// </summary>
        FixAquired
    }
}
