namespace JaltaRa.DataRecorder
{
    /// <summary>
    /// Enumeration for the type of the observation record
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum ObservationType
    {
        /// <summary>
        /// The type of the observation is Unknown (and invalid)
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// The observation is of a slope distance
        /// </summary>
        SlopeDistance = 1,
        /// <summary>
        /// The observation is of a horizontal distance
        /// </summary>
        HorizontalDistance = 2,
        /// <summary>
        /// The observation is of a coordinate
        /// </summary>
        Coordinate =  3
    }
}
