using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// The coordinate system; its content is not used.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public class CoordinateSystem
    {
        [XmlAttribute]
        public string name { get; set; }
    }
}
