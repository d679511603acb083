using System.Runtime.InteropServices;

namespace JaltaRa.GPS
{
    /// <summary>
    /// Fix Status Enumeration
    /// </summary>
    public enum GPSFixT8
    {
        /// <summary>
        /// Members are numbered in order from zero. gpsFixCount marks the end and is not a fix
        /// state.
        /// </summary>
        gpsFixUnusable = 0,
        gpsFixInvalid,
        gpsFix2D,
        gpsFix3D,
        gpsFix2DDiff,
        gpsFix3DDiff,
        gpsFixCount
    }

    /// <summary>
    /// Mode Status Enumeration
    /// </summary>
    public enum GPSModeT8
    {
        /// <summary>
        /// gpsModeCount marks the end and is not a mode.
        /// </summary>
        gpsModeOff = 0,
        gpsModeNormal,
        gpsModeBatSaver,
        gpsModeSim,
        gpsModeExternal,
        gpsModeCount
    }

    /// <summary>
    /// GPS Event Types enumeration. GPS Events are generated
    /// by the GPS Port Thread when requested by SetEvents().
    /// </summary>
    public enum GPSEventType
    {
        /// <summary>
        /// Values from GPRMC to PGRME match sentence types. The later members are port events
        /// rather than sentences.
        /// </summary>
        GPRMC = 0,                              // RMCInfo RMC
        GPGGA,                                  // FixInfo  GGA
        GPGSV,                                  // SatInfo SAT/VIW
        GPGSA,                                  // Skyview data
        GPGLL,
        PGRME,
        TimeOut,                                // GPS Device down
        Unknown,                                // unknown sentence
        FixLost,                                // Satellite Fix Lost
        FixAquired                              // Satellite Fix Found/Received
    }

    /// <summary>
    /// Notification for the GPS Library notification callback function. When a gpsLocationChange or
    /// gpsGGAChange notification is produced, call GPSLibGetFixData() to update the fix data. When a
    /// gpsStatusChange notification is produced or a gpsGGAChange notification with a Status value
    /// different than the last time they were read, call GPSLibGetStatusData() to get the updated data.
    /// NOTE: the gpsLocationChange notification may stop being issued if the update rate is set to a value lower
    ///       than the GGA rate.
    /// </summary>
    public enum GPSLibNotification
    {
        /// <summary>
        /// Order matters because the values are numbered from zero and consumers compare them as
        /// numbers.
        /// </summary>
        gpsLocationChange = 0,                  // New location information available
        gpsStatusChange,                        // GPS line status changed
        gpsLostFix,                             // Lost baseline fix
        gpsSatDataChange,                       // New Satellite data is available
        gpsModeChange,                          // GPS mode has changed
        gpsNeedInitialized,                     // Signal to initialize the GPS Line
        gpsDisplayLegalese                      // Message that the user has exceeded the trial use limitation
    };

    /// <summary>
    /// Result codes that are returned from API calls.
    /// </summary>
    public enum GPSLibResultCodes
    {
        /// <summary>
        /// gpsErrNone is 0, so any non-zero result counts as a failure.
        /// </summary>
        gpsErrNone = 0,                     	// No Error
        gpsErrNotOpen,                      	// GPS not open
        gpsErrStillOpen,                    	// GPS already open
        gpsErrMemory,                       	// Out of memory
        gpsErrNoData                           	// No GPS data available
    }
}
