namespace JaltaRa.DataRecorder
{
    /// <summary>
    /// Kind of measurement an observation holds
    /// </summary>
    public enum ObservationType
    {
        /// <summary>
        /// Zero is the default for an unset type.
        /// </summary>
        Unknown = 0,
        SlopeDistance,
        HorizontalDistance,
        Coordinate,
        /// <summary>
        /// A job record rather than a measurement; it never becomes a point.
        /// </summary>
        Jobs
    }
}
