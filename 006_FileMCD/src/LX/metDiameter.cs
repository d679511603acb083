/*
 * Metric diameter units; XmlSerializer maps each member to and from its exact name in LandXML
 * text.
 */
using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// Metric diameter unit.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public enum metDiameter
    {
        millimeter,
        centimeter,
        meter,
        kilometer
    }
}
