namespace DrawTools
{
    /// <summary>
    /// Numbers the cut tracker hands on while it paints: the insert step it records and the
    /// count of recent centre points it keeps to derive the travel bearing.
    /// </summary>
    public static class PaintRefreshProfile
    {
        public static class InsertSymbolType
        {
            /// <summary>
            /// Insert step 0: record the cutter's contact at the current offset point.
            /// </summary>
            public const int None = 0;
            /// <summary>
            /// Three centre points: [2] is the current centre, [1] the one before it.
            /// </summary>
            public const int Bearing = 3;
        }
    }
}
