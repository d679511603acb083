using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// Quality of a GPS position.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public class GPSQCInfoLevel1
    {
        [XmlAttribute]
        public GPSSolutionTypeEnum GPSSolnType { get; set; }
    }
}
