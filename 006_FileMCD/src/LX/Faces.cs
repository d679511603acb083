using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// The faces of a surface definition.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public class Faces
    {
        [XmlElement("F")]
        public F[] F { get; set; }

        [XmlAttribute]
        public string name { get; set; }
    }
}
