/*
 * Lists elevation units. meter is the zero value, so it is what an absent elevationUnit reads as.
 */
using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// Elevation unit.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public enum elevationType
    {
        meter,
        kilometer,
        feet,
        miles
    }
}
