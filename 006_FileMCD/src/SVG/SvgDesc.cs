namespace File_MCD.SVG
{
    /// <summary>
    /// Represents a "desc" element; Value holds the description.
    /// </summary>
    public class SvgDesc : SvgElement
    {
        public SvgDesc(SvgDoc doc)
            : base(doc)
        {
            this.m_sElementName = "desc";
            this.m_ElementType = _SvgElementType.typeDesc;
        }
    }
}
