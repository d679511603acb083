using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// The units of a LandXML file: Metric or Imperial.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public class Units
    {
        [XmlElement("Imperial", typeof(Imperial))]
        [XmlElement("Metric", typeof(Metric))]
        public object Item { get; set; }
    }
}
