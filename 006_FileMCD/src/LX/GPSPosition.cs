/*
 * Maps a GPS-measured position: the target point, first-level QC information and any attached
 * features, all as child elements.
 */
using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// A GPS measured position.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public class GPSPosition
    {
        [XmlElement("TargetPoint")]
        public PointType TargetPoint { get; set; }

        [XmlElement("GPSQCInfoLevel1")]
        public GPSQCInfoLevel1 GPSQCInfoLevel1 { get; set; }

        /// <summary>
        /// Holds only Feature elements, although it is typed as object[].
        /// </summary>
        [XmlElement("Feature", typeof(Feature))]
        public object[] Items { get; set; }
    }
}
