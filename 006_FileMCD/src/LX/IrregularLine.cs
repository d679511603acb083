/*
 * Maps a line through a list of points: Start and End elements, one point-list text element, and
 * name and desc attributes.
 */
using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// A line through a list of points.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public class IrregularLine
    {
        [XmlElement("Start")]
        public PointType Start { get; set; }

        [XmlElement("End")]
        public PointType End { get; set; }

        /// <summary>
        /// Both element names carry a string, so the type alone can't pick one. XmlSerializer uses
        /// ItemElementName to decide between PntList2D and PntList3D on writing, and fills it in on
        /// reading.
        /// </summary>
        [XmlElement("PntList2D", typeof(string))]
        [XmlElement("PntList3D", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }

        [XmlIgnore]
        public ItemChoiceType ItemElementName { get; set; }

        [XmlAttribute]
        public string name { get; set; }

        [XmlAttribute]
        public string desc { get; set; }
    }
}
