/*
 * Maps one RawObservation: an optional TargetPoint child, an optional OffsetVals child, Feature
 * children in Items, and the measurement attributes. Each angle and distance carries a Specified
 * flag, so a missing reading can be told apart from a zero one.
 */
using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// A total station observation.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public class RawObservation
    {
        [XmlElement("TargetPoint")]
        public PointType TargetPoint { get; set; }

        [XmlElement("OffsetVals")]
        public OffsetVals OffsetVals { get; set; }

        [XmlElement("Feature", typeof(Feature))]
        public object[] Items { get; set; }

        /// <summary>
        /// purpose and targetHeight have no Specified flag. They are always written, and when
        /// absent they read back as the enum's zero value or 0.0.
        /// </summary>
        [XmlAttribute]
        public purposeType purpose { get; set; }

        [XmlAttribute]
        public string setupID { get; set; }

        [XmlAttribute]
        public double targetHeight { get; set; }

        [XmlAttribute]
        public double horizAngle { get; set; }

        /// <summary>
        /// XmlSerializer writes horizAngle only when this is true.
        /// </summary>
        [XmlIgnore]
        public bool horizAngleSpecified { get; set; }

        [XmlAttribute]
        public double zenithAngle { get; set; }

        [XmlIgnore]
        public bool zenithAngleSpecified { get; set; }

        [XmlAttribute]
        public double slopeDistance { get; set; }

        [XmlIgnore]
        public bool slopeDistanceSpecified { get; set; }

        [XmlAttribute]
        public double horizDistance { get; set; }

        [XmlIgnore]
        public bool horizDistanceSpecified { get; set; }

        [XmlAttribute]
        public double vertDistance { get; set; }

        [XmlIgnore]
        public bool vertDistanceSpecified { get; set; }
    }
}
