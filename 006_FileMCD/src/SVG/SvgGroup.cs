/*
 * Defines the SVG group element, named g and typed as typeGroup, on SvgElement.
 */
namespace File_MCD.SVG
{
    public class SvgGroup : SvgElement
    {
        public SvgGroup(SvgDoc doc)
            : base(doc)
        {
            this.m_sElementName = "g";
            this.m_ElementType = _SvgElementType.typeGroup;//element type definition
        }


    }
}
