namespace File_MCD.SVG
{
    /// <summary>
    /// Represents an "image" element (x, y, width, height, xlink:href).
    /// </summary>
    public class SvgImage : SvgElement
    {
        public SvgImage(SvgDoc doc)
            : base(doc)
        {
            this.m_sElementName = "image";
            this.m_ElementType = _SvgElementType.typeImage;
        }
    }
}
