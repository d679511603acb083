/*
 * Cursor shapes as a platform-neutral enum, with upper-case and single-direction names added as
 * aliases.
 */
using System.Runtime.InteropServices;

namespace Base
{
    /// <summary>
    /// The cursors a platform cursor (WinCursor) can show.
    /// </summary>
    [ComVisible(false)]
    public enum CursorType
    {
        Default,
        Arrow,
        AppStarting,
        Cross,
        Hand,
        Help,
        HSplit,
        IBeam,
        No,
        SizeAll,
        SizeNESW,
        SizeNS,
        SizeNWSE,
        SizeWE,
        /// <summary>
        /// Each alias shares the value of an earlier member, so the two compare equal. Converting
        /// such a value back to a string may give either name.
        /// </summary>
        CROSS = Cross,
        SIZEALL = SizeAll,
        SizeN = SizeNS,
        SizeE = SizeWE,
        SizeNE = SizeNESW,
        SizeNW = SizeNWSE
    }
}
