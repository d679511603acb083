namespace File_MCD.SVG
{
    /// <summary>
    /// The "svg" root element; Width and Height are its size attributes as written.
    /// </summary>
    public class SvgRoot : SvgElement
    {
        public SvgRoot(SvgDoc doc)
            : base(doc)
        {
            this.m_sElementName = "svg";
            this.m_ElementType = _SvgElementType.typeSvg;
        }

        public string Width
        {
            get { return GetAttribute("width"); }
        }

        public string Height
        {
            get { return GetAttribute("height"); }
        }
    }
}
