using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// A label/value pair of a Feature.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public class Property
    {
        [XmlAttribute]
        public string label { get; set; }

        [XmlAttribute]
        public string value { get; set; }
    }
}
