/*
 * Turns an SVG file into a tree of SvgElement objects. Each node holds its parent, its first child
 * and its next sibling, and the tree hangs under an SvgRoot. LoadFromFile parses the whole file
 * with XmlDocument, accepts it only when the root element is svg, copies the root's attributes and
 * then calls ReadChildren. ReadChildren recurses down every level, and CreateElement picks the
 * subclass for each element by its local name.
 */
using System;
using System.Xml;

namespace File_MCD.SVG
{
    /// <summary>
    /// An SVG document read into SvgElement objects. Elements the reader does not draw are kept
    /// as unsupported elements, so their children are still reached.
    /// </summary>
    public class SvgDoc
    {
        private SvgRoot m_root;

        public SvgDoc()
        {
            // The constructor builds an empty root, so GetSvgRoot never returns null, even before
            // a load.
            m_root = new SvgRoot(this);
        }

        public SvgRoot GetSvgRoot()
        {
            return m_root;
        }

        public bool LoadFromFile(string fileName)
        {
            using (XmlTextReader reader = new XmlTextReader(fileName))
            {
                return LoadFromFile(reader);
            }
        }

        public bool LoadFromFile(XmlTextReader reader)
        {
            // DTDs are skipped and no resolver is set, so no external entity or DTD is fetched
            // while parsing.
            reader.DtdProcessing = DtdProcessing.Ignore;
            reader.XmlResolver = null;
            XmlDocument xml = new XmlDocument();
            xml.XmlResolver = null;
            xml.Load(reader);
            // The root is replaced only after Load succeeds. A parse exception therefore leaves
            // the earlier tree in place, while a non-svg document leaves an empty root and returns
            // false.
            m_root = new SvgRoot(this);
            if (xml.DocumentElement == null || xml.DocumentElement.LocalName != "svg")
            {
                return false;
            }
            CopyAttributes(xml.DocumentElement, m_root);
            m_root.m_Child = ReadChildren(xml.DocumentElement, m_root);
            return true;
        }

        /// <summary>
        /// Builds the sibling chain for one node's element children, in document order, and returns
        /// its head; the result is null when the node has no element children. Text, comment and
        /// other non-element nodes are skipped.
        /// </summary>
        private SvgElement ReadChildren(XmlNode node, SvgElement parent)
        {
            SvgElement first = null;
            SvgElement last = null;
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                SvgElement ele = CreateElement(child.LocalName);
                CopyAttributes(child, ele);
                if (ele is SvgText || ele is SvgDesc)
                {
                    // InnerText joins the text of all descendants, so nested spans flatten into
                    // one value, while those children are still read below as elements.
                    ele.Value = child.InnerText;
                }
                ele.m_Parent = parent;
                ele.m_Child = ReadChildren(child, ele);
                if (first == null)
                {
                    first = ele;
                }
                else
                {
                    last.m_Next = ele;
                }
                last = ele;
            }
            return first;
        }

        /// <summary>
        /// Matches on the local name only, so a namespace prefix is ignored. The match is
        /// case-sensitive, and any unlisted name becomes a plain SvgElement.
        /// </summary>
        private SvgElement CreateElement(string name)
        {
            switch (name)
            {
                case "desc": return new SvgDesc(this);
                case "g": return new SvgGroup(this);
                case "line": return new SvgLine(this);
                case "rect": return new SvgRect(this);
                case "image": return new SvgImage(this);
                case "text": return new SvgText(this);
                default: return new SvgElement(this);
            }
        }

        private static void CopyAttributes(XmlNode node, SvgElement ele)
        {
            // Attributes is null only for non-element nodes; the guard leaves the element
            // unchanged.
            if (node.Attributes == null)
            {
                return;
            }
            foreach (XmlAttribute att in node.Attributes)
            {
                // xlink:href and href are both kept under "href".
                ele.SetAttribute(att.LocalName, att.Value);
            }
        }
    }
}
