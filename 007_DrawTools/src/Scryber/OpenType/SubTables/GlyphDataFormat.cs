namespace Scryber.OpenType.SubTables
{
    /* Spec: http://developer.apple.com/fonts/ttrefman/RM06/Chap6loca.html */

    /// <summary>
    ///     Specifies the location of glyphs. Describes where each glyph list can be found 
    ///     in the glyph data table.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum GlyphDataFormat : ushort
    {
        /// <summary>
        /// 32-bit offsets are specified in version fields of 1.0 and higher of "head" table.
        /// </summary>
        Current = 0
    }
}
