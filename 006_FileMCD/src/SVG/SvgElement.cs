using System;
using System.Collections.Generic;

namespace File_MCD.SVG
{
    /// <summary>
    /// One element of an SVG document: its name, type, attributes and text, linked to its first
    /// child and next sibling as the reader walks them.
    /// </summary>
    public class SvgElement
    {
        public enum _SvgElementType
        {
            typeUnsupported,
            typeSvg,
            typeDesc,
            typeText,
            typeGroup,
            typeRect,
            typeCircle,
            typeEllipse,
            typeLine,
            typeImage
        }

        protected SvgDoc m_doc;
        protected string m_sElementName = "unsupported";
        protected _SvgElementType m_ElementType = _SvgElementType.typeUnsupported;
        protected Dictionary<string, string> m_Attributes = new Dictionary<string, string>();

        internal SvgElement m_Parent;
        internal SvgElement m_Child;
        internal SvgElement m_Next;

        public SvgElement(SvgDoc doc)
        {
            m_doc = doc;
        }

        /// <summary>
        /// The text held by the element (a text's string, a desc's description).
        /// </summary>
        public string Value { get; set; }

        public SvgElement getChild()
        {
            return m_Child;
        }

        public SvgElement getNext()
        {
            return m_Next;
        }

        public SvgElement getParent()
        {
            return m_Parent;
        }

        public _SvgElementType getElementType()
        {
            return m_ElementType;
        }

        public string getElementName()
        {
            return m_sElementName;
        }

        /// <summary>
        /// The attribute's value, or "" when the element has none.
        /// </summary>
        public string GetAttribute(string name)
        {
            string value;
            return m_Attributes.TryGetValue(name, out value) ? value : "";
        }

        public void SetAttribute(string name, string value)
        {
            m_Attributes[name] = value;
        }

        /// <summary>
        /// An element marked with a "product" attribute belongs to that product only; unmarked
        /// elements, and any element when no product is asked for, match.
        /// </summary>
        public bool IsProductMatching(string product)
        {
            string own = GetAttribute("product");
            if (string.IsNullOrEmpty(product) || string.IsNullOrEmpty(own))
            {
                return true;
            }
            return string.Compare(own, product, StringComparison.OrdinalIgnoreCase) == 0;
        }
    }
}
