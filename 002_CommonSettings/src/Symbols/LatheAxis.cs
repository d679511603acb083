namespace CommonSettings.Symbols
{
    /// <summary>
    /// Numbered from 1, like Axis.
    /// </summary>
    public enum LatheAxis
    {
        X_Z_Length = 1,
        /// <summary>
        /// Y
        /// </summary>
        Y_Diameter = 2,
        Z_Z2_Extra = 3,
        /// <summary>
        /// The short names some callers use.
        /// </summary>
        X = X_Z_Length,
        Y = Y_Diameter,
        Z = Z_Z2_Extra,
    }
}
