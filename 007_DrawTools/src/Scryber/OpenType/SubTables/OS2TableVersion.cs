namespace Scryber.OpenType.SubTables
{
    using System;
    using System.Runtime.InteropServices;

    /* Spec: http://msdn.microsoft.com/en-us/library/ms920544.aspx */

    /// <summary>
    ///     Specifies the font type and whether that font can be embedded.
    /// </summary>
    /// <remarks>
    ///     This table is required for TTF fonts.
    /// </remarks>
    [ComVisible(false)]
    public enum OS2TableVersion : ushort
    {
        /// <summary>
        /// Version 0 OS/2 tables are supported by TrueType rasterizer v 1.5+ 
        /// (Macintosh system software version 7.1 or later).
        /// </summary>
        TrueType15 = 0x0000,

        /// <summary>
        /// Values equal the OS/2 table version number stored in the font file, so members must keep
        /// these numbers and never be renumbered or reordered.
        /// </summary>
        TrueType166 = 0x0001,
        
        /// <summary>
        /// This table version is the recommended version to be used with OpenType fonts
        /// containing TrueType outlines.
        /// </summary>
        OpenType12 = 0x0002
    }
}
