/*
 * Gives the shared point shape used for Start, End, Center, Location and target points. The
 * coordinates arrive as the element's text and are stored in Text as strings; nothing here parses
 * them. state, pointGeometry and DTMAttribute are written only when their Specified flags are
 * true.
 */
using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// A point: "north east [elevation]" as text, with its name, code and reference to a CgPoint.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public class PointType
    {
        [XmlAttribute]
        public string name { get; set; }

        [XmlAttribute]
        public string desc { get; set; }

        [XmlAttribute]
        public string code { get; set; }

        [XmlAttribute]
        public stateType state { get; set; }

        [XmlIgnore]
        public bool stateSpecified { get; set; }

        [XmlAttribute]
        public string pntRef { get; set; }

        [XmlAttribute]
        public pointGeometryType pointGeometry { get; set; }

        [XmlIgnore]
        public bool pointGeometrySpecified { get; set; }

        [XmlAttribute]
        public DTMAttributeType DTMAttribute { get; set; }

        [XmlIgnore]
        public bool DTMAttributeSpecified { get; set; }

        /// <summary>
        /// The coordinate text stays as strings, so any numeric parsing happens in the calling
        /// code.
        /// </summary>
        [XmlText]
        public string[] Text { get; set; }
    }
}
