namespace File_MCD.SVG
{
    /// <summary>
    /// Represents a "text" element; Value holds the string.
    /// </summary>
    public class SvgText : SvgElement
    {
        public SvgText(SvgDoc doc)
            : base(doc)
        {
            this.m_sElementName = "text";
            this.m_ElementType = _SvgElementType.typeText;
        }
    }
}
