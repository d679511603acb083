/*
 * Groups PlanFeature and Feature children into two separate arrays. On write, all PlanFeature
 * elements come before all Feature elements, because property order sets element order.
 */
using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// A group of plan features.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public class PlanFeatures
    {
        [XmlElement("PlanFeature")]
        public PlanFeature[] PlanFeature { get; set; }

        [XmlElement("Feature")]
        public Feature[] Feature { get; set; }

        [XmlAttribute]
        public string name { get; set; }

        [XmlAttribute]
        public string desc { get; set; }
    }
}
