/*
 * Holds the unit attributes of a LandXML Metric element as enum values for XmlSerializer. Only
 * heightUnit has a Specified companion. Every other unit is therefore always written, and when it
 * is absent on read it keeps its enum's zero value.
 */
using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// Metric units.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public class Metric
    {
        [XmlAttribute]
        public metArea areaUnit { get; set; }

        [XmlAttribute]
        public metLinear linearUnit { get; set; }

        [XmlAttribute]
        public metVolume volumeUnit { get; set; }

        [XmlAttribute]
        public metTemperature temperatureUnit { get; set; }

        [XmlAttribute]
        public metPressure pressureUnit { get; set; }

        [XmlAttribute]
        public metDiameter diameterUnit { get; set; }

        [XmlAttribute]
        public metWidth widthUnit { get; set; }

        [XmlAttribute]
        public metHeight heightUnit { get; set; }

        /// <summary>
        /// XmlSerializer writes heightUnit only when this is true, and sets it true when the
        /// attribute is read.
        /// </summary>
        [XmlIgnore]
        public bool heightUnitSpecified { get; set; }

        [XmlAttribute]
        public metVelocity velocityUnit { get; set; }

        [XmlAttribute]
        public metFlow flowUnit { get; set; }

        [XmlAttribute]
        public angularType angularUnit { get; set; }

        [XmlAttribute]
        public angularType directionUnit { get; set; }

        [XmlAttribute]
        public latLongAngularType latLongAngularUnit { get; set; }

        /// <summary>
        /// With no Specified flag, a file that lacks elevationUnit reads as meter, the first
        /// elevationType member.
        /// </summary>
        [XmlAttribute]
        public elevationType elevationUnit { get; set; }
    }
}
