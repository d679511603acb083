namespace File_MCD.SVG
{
    /// <summary>
    /// Represents a "line" element (x1, y1, x2, y2).
    /// </summary>
    public class SvgLine : SvgElement
    {
        public SvgLine(SvgDoc doc)
            : base(doc)
        {
            this.m_sElementName = "line";
            this.m_ElementType = _SvgElementType.typeLine;
        }
    }
}
