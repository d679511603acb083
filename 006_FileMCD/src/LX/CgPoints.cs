/*
 * Maps a LandXML CgPoints group for XmlSerializer. Points, nested groups and features are each
 * written as repeated child elements, with no wrapper element around them.
 */
using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// A group of CgPoint, possibly holding further groups.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public class CgPoints
    {
        [XmlElement("CgPoint")]
        public CgPoint[] CgPoint { get; set; }

        /// <summary>
        /// Still reads and writes elements named CgPoints; the attribute, not the property name,
        /// sets the XML name.
        /// </summary>
        [XmlElement("CgPoints")]
        public CgPoints[] CgPoints1 { get; set; }

        [XmlElement("Feature")]
        public Feature[] Feature { get; set; }

        [XmlAttribute]
        public string name { get; set; }

        [XmlAttribute]
        public string desc { get; set; }

        [XmlAttribute]
        public string code { get; set; }

        [XmlAttribute]
        public stateType state { get; set; }

        /// <summary>
        /// When false, state is left out of the output.
        /// </summary>
        [XmlIgnore]
        public bool stateSpecified { get; set; }
    }
}
