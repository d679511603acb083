namespace Scryber.OpenType.SubTables
{
    using System;
    using System.Runtime.InteropServices;

    /* Spec: http://developer.apple.com/fonts/ttrefman/RM06/Chap6cmap.html */

    /// <summary>
    ///     Specifies the Unicode encoding used for character mappings.
    /// </summary>
    [ComVisible(false)]
    public enum UnicodeCharacterEncodings : ushort
    {
        /// <summary>
        /// The default semantics. Used only when TrueType has been built on a non-Unicode 
        /// char set. Often found in TrueType fonts.
        /// </summary>
        Default = 0x0000,
            
        /// <summary>
        /// Version 1.1 semantics.
        /// </summary>
        Version_11 = 0x0001,
            
        /// <summary>
        /// ISO 10646 1993 semantics (deprecated).
        /// </summary>
        ISO10646 = 0x0002,
            
        /// <summary>
        /// Unicode 2.0 or later semantics (non-BMP characters allowed).
        /// </summary>
        Unicode_20 = 0x0003
    }

    /* Spec: http://msdn.microsoft.com/en-us/library/ms927181.aspx */

    /// <summary>
    ///     Specifies kerning format handling instructions.
    /// </summary>
    [ComVisible(false)]
    public enum KerningFormat : byte
    {
        /// <summary>
        /// Kerning values are provided that specify horizontal distance to move glyphs
        /// closer together unless they would this produce a touching condition.
        /// </summary>
        Format0 = 0x00,

        /// <summary>
        /// A sparse array.
        /// </summary>
        Format3 = 0x04,
    }
}
