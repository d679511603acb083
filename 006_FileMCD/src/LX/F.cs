using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// A surface face: the ids of its three points as text.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public class F
    {
        /// <summary>
        /// The neighbour faces as one text ("1 2 0"), kept whole in n[0].
        /// </summary>
        [XmlAttribute("n")]
        public string nText
        {
            get { return (n == null || n.Length == 0) ? null : string.Join(" ", n); }
            set { n = (value == null) ? null : new string[] { value }; }
        }

        [XmlIgnore]
        public string[] n { get; set; }

        [XmlText]
        public string[] Text { get; set; }
    }
}
