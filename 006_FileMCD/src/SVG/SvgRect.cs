namespace File_MCD.SVG
{
    /// <summary>
    /// Represents a "rect" element (x, y, width, height).
    /// </summary>
    public class SvgRect : SvgElement
    {
        public SvgRect(SvgDoc doc)
            : base(doc)
        {
            this.m_sElementName = "rect";
            this.m_ElementType = _SvgElementType.typeRect;
        }
    }
}
