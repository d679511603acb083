/*
 * Maps a LandXML Line element for XmlSerializer. The Start and End child elements become PointType
 * objects, and name and desc are read as plain string attributes.
 */
using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// A straight line of a coordinate geometry.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public class Line
    {
        [XmlElement("Start")]
        public PointType Start { get; set; }

        [XmlElement("End")]
        public PointType End { get; set; }

        [XmlAttribute]
        public string name { get; set; }

        [XmlAttribute]
        public string desc { get; set; }
    }
}
