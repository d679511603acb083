using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// A surface point; faces refer to it by id.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public class P : PointType
    {
        [XmlAttribute]
        public string id { get; set; }
    }
}
