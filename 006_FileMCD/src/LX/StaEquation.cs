using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// A station equation; its content is not used.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public class StaEquation
    {
        [XmlAttribute]
        public string name { get; set; }
    }
}
