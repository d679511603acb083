/*
 * Maps the LandXML Imperial units element, one enum attribute per kind of quantity. Only
 * heightUnit has a Specified flag. Every other unit is always written, as its enum's default value
 * when it was never set.
 */
using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// Imperial units.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public class Imperial
    {
        [XmlAttribute]
        public impArea areaUnit { get; set; }

        [XmlAttribute]
        public impLinear linearUnit { get; set; }

        [XmlAttribute]
        public impVolume volumeUnit { get; set; }

        [XmlAttribute]
        public impTemperature temperatureUnit { get; set; }

        [XmlAttribute]
        public impPressure pressureUnit { get; set; }

        [XmlAttribute]
        public impDiameter diameterUnit { get; set; }

        [XmlAttribute]
        public impWidth widthUnit { get; set; }

        [XmlAttribute]
        public impHeight heightUnit { get; set; }

        /// <summary>
        /// When false, heightUnit is omitted, and GetUnitsHeight returns linearUnit instead.
        /// </summary>
        [XmlIgnore]
        public bool heightUnitSpecified { get; set; }

        [XmlAttribute]
        public impVelocity velocityUnit { get; set; }

        [XmlAttribute]
        public impFlow flowUnit { get; set; }

        [XmlAttribute]
        public angularType angularUnit { get; set; }

        /// <summary>
        /// Uses the same angularType as angularUnit; CreateUnits copies angularUnit into it.
        /// </summary>
        [XmlAttribute]
        public angularType directionUnit { get; set; }

        [XmlAttribute]
        public latLongAngularType latLongAngularUnit { get; set; }

        [XmlAttribute]
        public elevationType elevationUnit { get; set; }
    }
}
