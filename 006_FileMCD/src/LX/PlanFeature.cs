/*
 * Maps a LandXML PlanFeature, whose CoordGeom, Feature, FieldNote and Location children share one
 * Items array in document order.
 */
using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// A planimetric feature: its geometry, location and notes.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public class PlanFeature
    {
        /// <summary>
        /// Each item's runtime type decides its element name on write, so a PointType item always
        /// becomes Location. An item of a type not listed here makes XmlSerializer throw.
        /// </summary>
        [XmlElement("CoordGeom", typeof(CoordGeom))]
        [XmlElement("Feature", typeof(Feature))]
        [XmlElement("FieldNote", typeof(FieldNote))]
        [XmlElement("Location", typeof(PointType))]
        public object[] Items { get; set; }

        [XmlAttribute]
        public string name { get; set; }

        [XmlAttribute]
        public string desc { get; set; }

        [XmlAttribute]
        public string code { get; set; }

        [XmlAttribute]
        public stateType state { get; set; }

        [XmlIgnore]
        public bool stateSpecified { get; set; }
    }
}
