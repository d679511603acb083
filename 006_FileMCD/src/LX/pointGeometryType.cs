using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// Geometry a point belongs to.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public enum pointGeometryType
    {
        point,
        line,
        curve,
        spiral,
        chain,
        polyline
    }
}
