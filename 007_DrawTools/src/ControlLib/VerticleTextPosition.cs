/*
 * Enums for text display: ellipsis placement flags, scroll direction and vertical text position.
 */
using System;

// EllipsisFormat
// ScrollDirection
// VerticleTextPosition

namespace ControlLib
{
    /// <summary>
    /// Middle is 3, the same bits as End | Start, so a HasFlag test for End also matches Middle.
    /// </summary>
    [Flags]
    public enum EllipsisFormat
    {
        None = 0,
        End = 1,
        Start = 2,
        Middle = 3,
        Path = 4,
        Word = 8
    }

    public enum ScrollDirection
    {
        RightToLeft,
        LeftToRight,
        Bouncing
    }

    public enum VerticleTextPosition
    {
        Top,
        Center,
        Botom
    }
}
