/*
 * Lists units for latitude and longitude angles, with the same members as angularType. XmlEnum
 * gives the two decimal members spaced XML text.
 */
using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// Latitude/longitude angle unit.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public enum latLongAngularType
    {
        radians,
        grads,
        [XmlEnum("decimal degrees")]
        decimaldegrees,
        [XmlEnum("decimal dd.mm.ss")]
        decimalddmmss
    }
}
