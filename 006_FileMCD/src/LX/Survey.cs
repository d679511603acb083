/*
 * Keeps GPSPosition and InstrumentSetup children in one Items array in their interleaved document
 * order, so callers must test each item's type.
 */
using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// Survey observations.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public class Survey
    {
        [XmlElement("GPSPosition", typeof(GPSPosition))]
        [XmlElement("InstrumentSetup", typeof(InstrumentSetup))]
        public object[] Items { get; set; }
    }
}
