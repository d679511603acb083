/*
 * Adds the oID and pntSurv attributes to PointType for a LandXML CgPoint. pntSurv is written only
 * while pntSurvSpecified is true, and XmlSerializer sets that flag when reading.
 */
using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// A coordinate geometry point.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public class CgPoint : PointType
    {
        [XmlAttribute]
        public string oID { get; set; }

        [XmlAttribute]
        public survPntType pntSurv { get; set; }

        [XmlIgnore]
        public bool pntSurvSpecified { get; set; }
    }
}
