/*
 * Maps a LandXML Chain. XmlSerializer stores the element's text content, the point references, as
 * a string array, next to the name and desc attributes.
 */
using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// A chain of point references.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public class Chain
    {
        [XmlText]
        public string[] Text { get; set; }

        [XmlAttribute]
        public string name { get; set; }

        [XmlAttribute]
        public string desc { get; set; }
    }
}
