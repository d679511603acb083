/*
 * Maps a LandXML Parcel. Its Center, CoordGeom and nested Parcels children share one Items array
 * in document order, so callers must test each item's type. area and state are written only when
 * their Specified flags are true.
 */
using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// A parcel of land.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public class Parcel
    {
        /// <summary>
        /// The element name picks the type. A Center child reads as PointType, and a PointType item
        /// is written back as Center.
        /// </summary>
        [XmlElement("Center", typeof(PointType))]
        [XmlElement("CoordGeom", typeof(CoordGeom))]
        [XmlElement("Parcels", typeof(Parcels))]
        public object[] Items { get; set; }

        [XmlAttribute]
        public string name { get; set; }

        [XmlAttribute]
        public string desc { get; set; }

        [XmlAttribute]
        public double area { get; set; }

        [XmlIgnore]
        public bool areaSpecified { get; set; }

        [XmlAttribute]
        public string parcelType { get; set; }

        [XmlAttribute]
        public stateType state { get; set; }

        [XmlIgnore]
        public bool stateSpecified { get; set; }
    }
}
