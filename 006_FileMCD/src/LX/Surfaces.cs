/*
 * Holds the file's Surface elements in document order, together with the optional name and desc
 * attributes of the enclosing element.
 */
using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// The surfaces of a LandXML file.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public class Surfaces
    {
        [XmlElement("Surface")]
        public Surface[] Surface { get; set; }

        [XmlAttribute]
        public string name { get; set; }

        [XmlAttribute]
        public string desc { get; set; }
    }
}
