/*
 * Maps an instrument station. Its attributes carry the id, the station name, the instrument height
 * and the orientation and circle azimuths, and its mixed child elements sit in Items.
 */
using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// An instrument station and the observations made from it.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public class InstrumentSetup
    {
        /// <summary>
        /// A mixed, order-preserving list. XmlSerializer picks each element name from the runtime
        /// type, so a PointType entry is written as InstrumentPoint.
        /// </summary>
        [XmlElement("Backsight", typeof(Backsight))]
        [XmlElement("Feature", typeof(Feature))]
        [XmlElement("InstrumentPoint", typeof(PointType))]
        [XmlElement("RawObservation", typeof(RawObservation))]
        public object[] Items { get; set; }

        [XmlAttribute]
        public string id { get; set; }

        [XmlAttribute]
        public string stationName { get; set; }

        [XmlAttribute]
        public double instrumentHeight { get; set; }

        [XmlAttribute]
        public double orientationAzimuth { get; set; }

        [XmlAttribute]
        public double circleAzimuth { get; set; }
    }
}
