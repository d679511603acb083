/*
 * Metric area units that XmlSerializer reads and writes by member name under the LandXML schema
 * namespace.
 */
using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// Metric area unit.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public enum metArea
    {
        hectare,
        squareMeter,
        squareMillimeter,
        squareCentimeter
    }
}
