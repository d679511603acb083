namespace DrawTools
{
    /// <summary>
    /// The snap kinds SnapManager keeps a pen, colour and cursor image for. An entity's SnapType
    /// holds (int)DrawAreaControl.DrawToolSnapType, so each value sits at the place of its
    /// DrawToolSnapType twin (MoveSnap = 4 is the grip being moved, FromReference), 12 in all.
    /// </summary>
    public enum SnapType
    {
        None = 0,
        SnapPoint = 1,
        GridSnap = 2,
        FileSnap = 3,
        FromReference = 4,
        Midpoint = 5,
        Tangent = 6,
        Perpendicular = 7,
        SegmentLine = 8,
        Segment = 9,
        Ortho = 10,
        Aligned = 11
    }
}
