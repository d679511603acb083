/*
 * Maps a LandXML Backsight: the sighted point as a child element, with azimuth and circle reading
 * as attributes. Both doubles are always written and default to 0.
 */
using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// The backsight of an instrument setup.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public class Backsight
    {
        [XmlElement("BacksightPoint")]
        public PointType BacksightPoint { get; set; }

        [XmlAttribute]
        public double azimuth { get; set; }

        [XmlAttribute]
        public double circle { get; set; }
    }
}
